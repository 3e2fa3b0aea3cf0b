using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using ModalAnalysis.Properties;
using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
    /// <summary>
    /// Help > About Modal Amplified: the program's name, version and build date.
    /// </summary>
    public class AppInfoDlg : Form
    {
        private Label labelTitle;
        private Label labelVersion;
        private Button buttonOK;

        public AppInfoDlg(ImageProvider imageProvider)
        {
            InitializeComponent();
            Assembly program = typeof(AppInfoDlg).Assembly;
            labelTitle.Text = Resources.ID_BaseAppTitle;
            labelVersion.Text = "Version " + program.GetName().Version + Environment.NewLine
                + "Built " + File.GetLastWriteTime(program.Location).ToShortDateString() + Environment.NewLine
                + "Copyright © QUAVIREX";
        }

        private void InitializeComponent()
        {
            this.labelTitle = new Label();
            this.labelVersion = new Label();
            this.buttonOK = new Button();
            this.SuspendLayout();

            // labelTitle
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
            this.labelTitle.Location = new Point(12, 12);
            this.labelTitle.Name = "labelTitle";

            // labelVersion
            this.labelVersion.Location = new Point(12, 42);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new Size(280, 50);

            // buttonOK
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(217, 100);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";

            // AppInfoDlg
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(304, 135);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AppInfoDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About Modal Amplified";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
