/*
 * Resizable tool window that shows text in a rich text box, with the caption and the box exposed
 * to callers through Title and Content. When NeverClose is set, a user's close becomes a hide, so
 * the same instance and its text can be shown again.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Summary description for RtdInfoDlg.
    /// </summary>
    public class RtdInfoDlg : Form
    {
        bool _neverClose;

        private System.ComponentModel.IContainer components = null;
        private RichTextBox rtbInfo;

        public RtdInfoDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps straight onto the form caption.
        /// </summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public RichTextBox Content
        {
            get { return rtbInfo; }
        }

        public bool NeverClose
        {
            get { return _neverClose; }
            set { _neverClose = value; }
        }

        private void RtdInfoDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            // Only user closes are turned into a hide; closes from code or an application exit go
            // ahead, leaving the form to be disposed.
            if ((_neverClose == true) && (e.CloseReason == CloseReason.UserClosing))
            {
                e.Cancel = true;
                Hide();
            }
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            rtbInfo = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // rtbInfo
            // 
            rtbInfo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            rtbInfo.Location = new System.Drawing.Point(12, 12);
            rtbInfo.Name = "rtbInfo";
            rtbInfo.Size = new System.Drawing.Size(464, 341);
            rtbInfo.TabIndex = 0;
            rtbInfo.Text = "";
            // 
            // RtdInfoDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(488, 365);
            this.Controls.Add(rtbInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "RtdInfoDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Title Goes Here";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RtdInfoDlg_FormClosing);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
