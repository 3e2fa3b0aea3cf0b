/*
 * Provides a plain popup form for plots. Title just reads and writes the form's Text. The designer
 * setup removes the minimize and maximize boxes, hides the icon, sets a 1000 by 500 minimum size
 * and leaves placement to the caller.
 */
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public class PopupPlotDlg : Form
    {
        private System.ComponentModel.IContainer components;

        public PopupPlotDlg()
        {
            InitializeComponent();
        }
        public string Title
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PopupPlotDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(984, 461);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1000, 500);
            this.Name = "PopupPlotDlg";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Popup Plot";
            this.ResumeLayout(false);

        }
    }
}
