namespace QUAVIREX.CameraControls
{
    partial class IrisHSFirmwareUpdateProgressDlg
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel layoutPanel;
        private System.Windows.Forms.TextBox textMessage1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.ProgressBar progressBarDownload;
        private System.Windows.Forms.Label labelDownload;
        private System.Windows.Forms.Label labelInstalling;
        private System.Windows.Forms.ProgressBar progressBarInstalling;
        private System.Windows.Forms.Panel pnlFocus;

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
            this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.textMessage1 = new System.Windows.Forms.TextBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.progressBarDownload = new System.Windows.Forms.ProgressBar();
            this.labelDownload = new System.Windows.Forms.Label();
            this.labelInstalling = new System.Windows.Forms.Label();
            this.progressBarInstalling = new System.Windows.Forms.ProgressBar();
            this.pnlFocus = new System.Windows.Forms.Panel();
            this.layoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // layoutPanel
            // 
            this.layoutPanel.ColumnCount = 1;
            this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutPanel.Controls.Add(this.textMessage1, 0, 0);
            this.layoutPanel.Controls.Add(this.labelDownload, 0, 1);
            this.layoutPanel.Controls.Add(this.progressBarDownload, 0, 2);
            this.layoutPanel.Controls.Add(this.labelInstalling, 0, 3);
            this.layoutPanel.Controls.Add(this.progressBarInstalling, 0, 4);
            this.layoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutPanel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.layoutPanel.Location = new System.Drawing.Point(0, 0);
            this.layoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.layoutPanel.Name = "layoutPanel";
            this.layoutPanel.Padding = new System.Windows.Forms.Padding(12);
            this.layoutPanel.RowCount = 5;
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.TabIndex = 0;
            // 
            // textMessage1
            // 
            this.textMessage1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textMessage1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textMessage1.Location = new System.Drawing.Point(15, 15);
            this.textMessage1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.textMessage1.Multiline = true;
            this.textMessage1.Name = "textMessage1";
            this.textMessage1.ReadOnly = true;
            this.textMessage1.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.textMessage1.MinimumSize = new System.Drawing.Size(0, 34);
            this.textMessage1.Size = new System.Drawing.Size(330, 34);
            this.textMessage1.TabIndex = 1;
            this.textMessage1.TabStop = false;
            this.textMessage1.Text = "Leave your computer connected to your Iris MA camera\r\nand to the internet until th" +
    "e update has been completed.  ";
            this.textMessage1.WordWrap = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AccessibleName = "";
            this.buttonCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Enabled = false;
            this.buttonCancel.Location = new System.Drawing.Point(0, 0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(1, 1);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.TabStop = false;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Visible = false;
            // 
            // progressBarDownload
            // 
            this.progressBarDownload.AccessibleName = "Downloading Update From Server";
            this.progressBarDownload.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBarDownload.Location = new System.Drawing.Point(15, 75);
            this.progressBarDownload.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.progressBarDownload.Maximum = 100;
            this.progressBarDownload.Name = "progressBarDownload";
            this.progressBarDownload.Size = new System.Drawing.Size(330, 23);
            this.progressBarDownload.TabIndex = 3;
            this.progressBarDownload.TabStop = false;
            // 
            // labelDownload
            // 
            this.labelDownload.AutoSize = false;
            this.labelDownload.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDownload.Location = new System.Drawing.Point(15, 57);
            this.labelDownload.Margin = new System.Windows.Forms.Padding(0);
            this.labelDownload.MinimumSize = new System.Drawing.Size(0, 21);
            this.labelDownload.Name = "labelDownload";
            this.labelDownload.Size = new System.Drawing.Size(330, 21);
            this.labelDownload.TabIndex = 4;
            this.labelDownload.Text = "Downloading Update From Server";
            this.labelDownload.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelInstalling
            // 
            this.labelInstalling.AutoSize = false;
            this.labelInstalling.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelInstalling.Location = new System.Drawing.Point(15, 106);
            this.labelInstalling.Margin = new System.Windows.Forms.Padding(0);
            this.labelInstalling.MinimumSize = new System.Drawing.Size(0, 21);
            this.labelInstalling.Name = "labelInstalling";
            this.labelInstalling.Size = new System.Drawing.Size(330, 21);
            this.labelInstalling.TabIndex = 5;
            this.labelInstalling.Text = "Installing Update On Camera";
            this.labelInstalling.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBarInstalling
            // 
            this.progressBarInstalling.AccessibleName = "Installing Update On Camera";
            this.progressBarInstalling.Dock = System.Windows.Forms.DockStyle.Top;
            this.progressBarInstalling.Location = new System.Drawing.Point(15, 132);
            this.progressBarInstalling.Margin = new System.Windows.Forms.Padding(0);
            this.progressBarInstalling.Maximum = 100;
            this.progressBarInstalling.Name = "progressBarInstalling";
            this.progressBarInstalling.Size = new System.Drawing.Size(330, 23);
            this.progressBarInstalling.TabIndex = 6;
            this.progressBarInstalling.TabStop = false;
            // 
            // pnlFocus
            // 
            this.pnlFocus.AccessibleName = "";
            this.pnlFocus.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.pnlFocus.Enabled = false;
            this.pnlFocus.Location = new System.Drawing.Point(0, 0);
            this.pnlFocus.Name = "pnlFocus";
            this.pnlFocus.Size = new System.Drawing.Size(1, 1);
            this.pnlFocus.TabIndex = 7;
            this.pnlFocus.TabStop = false;
            this.pnlFocus.Visible = false;
            // 
            // IrisHSFirmwareUpdateProgressDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(360, 210);
            this.Controls.Add(this.pnlFocus);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.layoutPanel);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IrisHSFirmwareUpdateProgressDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Updating Iris MA Camera Firmware";
            this.layoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IrisHSFirmwareUpdateProgressDlg_FormClosing);
        }
    }
}
