namespace QUAVIREX.Shared.Controls
{
    partial class ManageMultipleLicenseDlg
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
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.radioButtonMotionAmplification = new System.Windows.Forms.RadioButton();
            this.radioButtonStandAloneMotionMonitor = new System.Windows.Forms.RadioButton();
            this.labelMALicenseStatus = new System.Windows.Forms.Label();
            this.labelSALicenseStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(293, 225);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(212, 225);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(18, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(350, 30);
            this.label1.TabIndex = 2;
            this.label1.Text = "Motion Monitor and Motion Explorer can be enabled with two different license types.  Please select a license type to manage:";
            // 
            // radioButtonMotionAmplification
            // 
            this.radioButtonMotionAmplification.AutoSize = true;
            this.radioButtonMotionAmplification.Checked = true;
            this.radioButtonMotionAmplification.Location = new System.Drawing.Point(38, 55);
            this.radioButtonMotionAmplification.Name = "radioButtonMotionAmplification";
            this.radioButtonMotionAmplification.Size = new System.Drawing.Size(157, 17);
            this.radioButtonMotionAmplification.TabIndex = 3;
            this.radioButtonMotionAmplification.TabStop = true;
            this.radioButtonMotionAmplification.Text = "Motion Amplfication License";
            this.radioButtonMotionAmplification.UseVisualStyleBackColor = true;
            // 
            // radioButtonStandAloneMotionMonitor
            // 
            this.radioButtonStandAloneMotionMonitor.AutoSize = true;
            this.radioButtonStandAloneMotionMonitor.Location = new System.Drawing.Point(38, 141);
            this.radioButtonStandAloneMotionMonitor.Name = "radioButtonStandAloneMotionMonitor";
            this.radioButtonStandAloneMotionMonitor.Size = new System.Drawing.Size(196, 17);
            this.radioButtonStandAloneMotionMonitor.TabIndex = 4;
            this.radioButtonStandAloneMotionMonitor.Text = "Stand Alone Motion Monitor License";
            this.radioButtonStandAloneMotionMonitor.UseVisualStyleBackColor = true;
            // 
            // labelMALicenseStatus
            // 
            this.labelMALicenseStatus.AutoSize = true;
            this.labelMALicenseStatus.Location = new System.Drawing.Point(58, 76);
            this.labelMALicenseStatus.Name = "labelMALicenseStatus";
            this.labelMALicenseStatus.Size = new System.Drawing.Size(13, 13);
            this.labelMALicenseStatus.TabIndex = 7;
            this.labelMALicenseStatus.Text = "?";
            // 
            // labelSALicenseStatus
            // 
            this.labelSALicenseStatus.AutoSize = true;
            this.labelSALicenseStatus.Location = new System.Drawing.Point(58, 162);
            this.labelSALicenseStatus.Name = "labelSALicenseStatus";
            this.labelSALicenseStatus.Size = new System.Drawing.Size(13, 13);
            this.labelSALicenseStatus.TabIndex = 8;
            this.labelSALicenseStatus.Text = "?";
            // 
            // ManageMultipleLicenseDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(380, 257);
            this.Controls.Add(this.labelSALicenseStatus);
            this.Controls.Add(this.labelMALicenseStatus);
            this.Controls.Add(this.radioButtonStandAloneMotionMonitor);
            this.Controls.Add(this.radioButtonMotionAmplification);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ManageMultipleLicenseDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Multiple License Management";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioButtonMotionAmplification;
        private System.Windows.Forms.RadioButton radioButtonStandAloneMotionMonitor;
        private System.Windows.Forms.Label labelMALicenseStatus;
        private System.Windows.Forms.Label labelSALicenseStatus;
    }
}
