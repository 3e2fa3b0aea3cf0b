using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using QUAVIREX.Licensing;
using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
    /// <summary>
    /// Help > License Information: the licence's status as the licence manager reports it (id,
    /// state, support expiration) and which of the suite's components it enables. Manage License
    /// opens the licence manager's own dialog and shows the status it leaves.
    /// </summary>
    public class LicenseInfoDlg : Form
    {
        private readonly MotionAmplificationLicenseManager _licenseManager;
        private TextBox textBoxStatus;
        private ListView listViewComponents;
        private Button buttonManage;
        private Button buttonOK;

        public LicenseInfoDlg(ImageProvider imageProvider, MotionAmplificationLicenseManager licenseManager, Form owner)
        {
            InitializeComponent();
            _licenseManager = licenseManager;
            Owner = owner;
            ShowStatus();
        }

        private void ShowStatus()
        {
            textBoxStatus.Text = _licenseManager.GenerateLicenseStatusString(out List<string> components, out List<bool> enabled, out int licenseId);
            listViewComponents.Items.Clear();
            for (int i = 0; i < components.Count; i++)
            {
                listViewComponents.Items.Add(new ListViewItem(new string[] { components[i], enabled[i] ? "Enabled" : "Disabled" }));
            }
        }

        private void buttonManage_Click(object sender, EventArgs e)
        {
            _licenseManager.ManageLicense();
            ShowStatus();
        }

        private void InitializeComponent()
        {
            this.textBoxStatus = new TextBox();
            this.listViewComponents = new ListView();
            this.buttonManage = new Button();
            this.buttonOK = new Button();
            this.SuspendLayout();

            // textBoxStatus
            this.textBoxStatus.Location = new Point(12, 12);
            this.textBoxStatus.Multiline = true;
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.ReadOnly = true;
            this.textBoxStatus.Size = new Size(360, 70);

            // listViewComponents
            this.listViewComponents.Columns.Add("Component", 230);
            this.listViewComponents.Columns.Add("State", 100);
            this.listViewComponents.FullRowSelect = true;
            this.listViewComponents.Location = new Point(12, 90);
            this.listViewComponents.Name = "listViewComponents";
            this.listViewComponents.Size = new Size(360, 200);
            this.listViewComponents.View = View.Details;

            // buttonManage
            this.buttonManage.Location = new Point(12, 300);
            this.buttonManage.Name = "buttonManage";
            this.buttonManage.Size = new Size(110, 23);
            this.buttonManage.Text = "Manage License...";
            this.buttonManage.Click += new EventHandler(this.buttonManage_Click);

            // buttonOK
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(297, 300);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";

            // LicenseInfoDlg
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 335);
            this.Controls.Add(this.textBoxStatus);
            this.Controls.Add(this.listViewComponents);
            this.Controls.Add(this.buttonManage);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseInfoDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "License Information";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
