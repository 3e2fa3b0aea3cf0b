using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls.Plots
{
    /// <summary>
    /// Options of the plot CSV exports: whether the recording and distance lines are written
    /// below the plot names.
    /// </summary>
    public class ExportMetadataDlg : Form
    {
        private IContainer components = null;
        private CheckBox chkMetadata;
        private Button buttonOK;
        private Button buttonCancel;

        public ExportMetadataDlg(AppSettingsShared appSettingsShared, bool touchUIMode)
        {
            InitializeComponent();
            if (touchUIMode)
            {
                // Touch layout: everything is scaled up for fingers.
                this.Font = new Font(this.Font.FontFamily, 14f);
                this.Scale(new SizeF(2f, 2f));
            }
        }

        public void SetOptions(AppSettingsShared appSettingsShared)
        {
            chkMetadata.Checked = appSettingsShared.ExportPlotMetadata;
        }

        public void GetOptions(AppSettingsShared appSettingsShared)
        {
            appSettingsShared.ExportPlotMetadata = chkMetadata.Checked;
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
            this.chkMetadata = new CheckBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // chkMetadata
            // 
            this.chkMetadata.AutoSize = true;
            this.chkMetadata.Location = new Point(12, 15);
            this.chkMetadata.Name = "chkMetadata";
            this.chkMetadata.TabIndex = 0;
            this.chkMetadata.Text = "Include recording and distance information";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(126, 50);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(215, 50);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            // 
            // ExportMetadataDlg
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLightLight;
            this.ClientSize = new Size(302, 85);
            this.Controls.Add(this.chkMetadata);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportMetadataDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Export Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
