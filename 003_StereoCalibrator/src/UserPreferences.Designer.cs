namespace StereoCalibrator
{
    partial class UserPreferences
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelImageStorate = new System.Windows.Forms.Panel();
            this.labelImageStorage = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelRootFolder = new System.Windows.Forms.Label();
            this.textBoxRootFolder = new System.Windows.Forms.TextBox();
            this.buttonRootBrowse = new System.Windows.Forms.Button();
            this.panelImageStorate.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelImageStorate
            // 
            this.panelImageStorate.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelImageStorate.Controls.Add(this.labelImageStorage);
            this.panelImageStorate.Location = new System.Drawing.Point(12, 18);
            this.panelImageStorate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelImageStorate.Name = "panelImageStorate";
            this.panelImageStorate.Size = new System.Drawing.Size(525, 35);
            this.panelImageStorate.TabIndex = 66;
            // 
            // labelImageStorage
            // 
            this.labelImageStorage.AutoSize = true;
            this.labelImageStorage.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold);
            this.labelImageStorage.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelImageStorage.Location = new System.Drawing.Point(4, 8);
            this.labelImageStorage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelImageStorage.Name = "labelImageStorage";
            this.labelImageStorage.Size = new System.Drawing.Size(117, 18);
            this.labelImageStorage.TabIndex = 57;
            this.labelImageStorage.Text = "Image Storage";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(437, 131);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 35);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(327, 131);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(100, 35);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // labelRootFolder
            // 
            this.labelRootFolder.AutoSize = true;
            this.labelRootFolder.Location = new System.Drawing.Point(24, 77);
            this.labelRootFolder.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelRootFolder.Name = "labelRootFolder";
            this.labelRootFolder.Size = new System.Drawing.Size(88, 20);
            this.labelRootFolder.TabIndex = 70;
            this.labelRootFolder.Text = "Root folder:";
            // 
            // textBoxRootFolder
            // 
            this.textBoxRootFolder.Location = new System.Drawing.Point(124, 71);
            this.textBoxRootFolder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxRootFolder.Name = "textBoxRootFolder";
            this.textBoxRootFolder.Size = new System.Drawing.Size(301, 27);
            this.textBoxRootFolder.TabIndex = 1;
            // 
            // buttonRootBrowse
            // 
            this.buttonRootBrowse.Location = new System.Drawing.Point(437, 69);
            this.buttonRootBrowse.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonRootBrowse.Name = "buttonRootBrowse";
            this.buttonRootBrowse.Size = new System.Drawing.Size(100, 35);
            this.buttonRootBrowse.TabIndex = 2;
            this.buttonRootBrowse.Text = "Browse...";
            this.buttonRootBrowse.UseVisualStyleBackColor = false;
            this.buttonRootBrowse.Click += new System.EventHandler(this.buttonRootBrowse_Click);
            // 
            // UserPreferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(553, 185);
            this.Controls.Add(this.buttonRootBrowse);
            this.Controls.Add(this.textBoxRootFolder);
            this.Controls.Add(this.labelRootFolder);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.panelImageStorate);
            this.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserPreferences";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Stereo Calibration Options";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserPreferences_FormClosing);
            this.Load += new System.EventHandler(this.UserPreferences_Load);
            this.panelImageStorate.ResumeLayout(false);
            this.panelImageStorate.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panelImageStorate;
        private System.Windows.Forms.Label labelImageStorage;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelRootFolder;
        private System.Windows.Forms.TextBox textBoxRootFolder;
        private System.Windows.Forms.Button buttonRootBrowse;
    }
}
