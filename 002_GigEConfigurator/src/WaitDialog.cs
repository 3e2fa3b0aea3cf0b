using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace GigEConfigurator
{
    /// <summary>
    /// "Please wait" box shown on its own thread while the caller blocks; it closes once the
    /// caller sets Exit.
    /// </summary>
    public class WaitDialog : Form
    {
        #region Variables
        private Label labelWait;
        private volatile bool m_exit = false;
        #endregion

        public WaitDialog()
        {
            InitializeComponent();
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.labelWait = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelWait
            // 
            this.labelWait.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelWait.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.labelWait.Name = "labelWait";
            this.labelWait.Text = "Please wait...";
            this.labelWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // WaitDialog
            // 
            this.ClientSize = new System.Drawing.Size(260, 80);
            this.ControlBox = false;
            this.Controls.Add(this.labelWait);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "WaitDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Please Wait";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Set by the waiting caller when its work is done.
        /// </summary>
        public bool Exit
        {
            get { return m_exit; }
            set { m_exit = value; }
        }

        /// <summary>
        /// Thread entry: shows the box and keeps it painted until Exit is set.
        /// </summary>
        public void ShowModeless()
        {
            Show();
            while (!m_exit)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Close();
        }
    }
}
