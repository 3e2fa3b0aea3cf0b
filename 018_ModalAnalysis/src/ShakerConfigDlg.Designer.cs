namespace ModalAnalysis
{
    partial class ShakerConfigDlg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelExitationFile = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.textExitationFile = new System.Windows.Forms.TextBox();
            this.buttonExitationFile = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelTriggerLevel = new System.Windows.Forms.Panel();
            this.panelSensitivity = new System.Windows.Forms.Panel();
            this.labelTriggerLevel = new System.Windows.Forms.Label();
            this.labelSensitivity = new System.Windows.Forms.Label();
            this.comboBoxExcitationFile = new System.Windows.Forms.ComboBox();
            this.checkBoxUserDefined = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // labelExitationFile
            // 
            this.labelExitationFile.AutoSize = true;
            this.labelExitationFile.Location = new System.Drawing.Point(13, 64);
            this.labelExitationFile.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelExitationFile.Name = "labelExitationFile";
            this.labelExitationFile.Size = new System.Drawing.Size(83, 17);
            this.labelExitationFile.TabIndex = 61;
            this.labelExitationFile.Text = "Exitation File:";
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(305, 119);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 27);
            this.buttonCancel.TabIndex = 69;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(224, 119);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 27);
            this.buttonOK.TabIndex = 70;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // textExitationFile
            // 
            this.textExitationFile.Location = new System.Drawing.Point(157, 61);
            this.textExitationFile.Margin = new System.Windows.Forms.Padding(4);
            this.textExitationFile.Name = "textExitationFile";
            this.textExitationFile.Size = new System.Drawing.Size(174, 25);
            this.textExitationFile.TabIndex = 72;
            // 
            // buttonExitationFile
            // 
            this.buttonExitationFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonExitationFile.Location = new System.Drawing.Point(336, 61);
            this.buttonExitationFile.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonExitationFile.Name = "buttonExitationFile";
            this.buttonExitationFile.Size = new System.Drawing.Size(41, 23);
            this.buttonExitationFile.TabIndex = 71;
            this.buttonExitationFile.Text = "...";
            this.buttonExitationFile.UseVisualStyleBackColor = true;
            this.buttonExitationFile.Click += new System.EventHandler(this.buttonExitationFile_Click);
            // 
            // panelTriggerLevel
            // 
            this.panelTriggerLevel.Location = new System.Drawing.Point(157, 31);
            this.panelTriggerLevel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelTriggerLevel.Name = "panelTriggerLevel";
            this.panelTriggerLevel.Size = new System.Drawing.Size(220, 23);
            this.panelTriggerLevel.TabIndex = 78;
            // 
            // panelSensitivity
            // 
            this.panelSensitivity.Location = new System.Drawing.Point(157, 4);
            this.panelSensitivity.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelSensitivity.Name = "panelSensitivity";
            this.panelSensitivity.Size = new System.Drawing.Size(220, 23);
            this.panelSensitivity.TabIndex = 76;
            // 
            // labelTriggerLevel
            // 
            this.labelTriggerLevel.AutoSize = true;
            this.labelTriggerLevel.Location = new System.Drawing.Point(13, 35);
            this.labelTriggerLevel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelTriggerLevel.Name = "labelTriggerLevel";
            this.labelTriggerLevel.Size = new System.Drawing.Size(113, 17);
            this.labelTriggerLevel.TabIndex = 74;
            this.labelTriggerLevel.Text = "Trigger Level (lbf):";
            // 
            // labelSensitivity
            // 
            this.labelSensitivity.AutoSize = true;
            this.labelSensitivity.Location = new System.Drawing.Point(13, 8);
            this.labelSensitivity.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSensitivity.Name = "labelSensitivity";
            this.labelSensitivity.Size = new System.Drawing.Size(118, 17);
            this.labelSensitivity.TabIndex = 75;
            this.labelSensitivity.Text = "Sensitivity (mV/lbf):";
            // 
            // comboBoxExcitationFile
            // 
            this.comboBoxExcitationFile.FormattingEnabled = true;
            this.comboBoxExcitationFile.Location = new System.Drawing.Point(157, 61);
            this.comboBoxExcitationFile.Margin = new System.Windows.Forms.Padding(4);
            this.comboBoxExcitationFile.Name = "comboBoxExcitationFile";
            this.comboBoxExcitationFile.Size = new System.Drawing.Size(174, 25);
            this.comboBoxExcitationFile.TabIndex = 83;
            this.comboBoxExcitationFile.SelectedIndexChanged += new System.EventHandler(this.comboBoxExcitationFile_SelectedIndexChanged);
            // 
            // checkBoxUserDefined
            // 
            this.checkBoxUserDefined.AutoSize = true;
            this.checkBoxUserDefined.Location = new System.Drawing.Point(199, 93);
            this.checkBoxUserDefined.Name = "checkBoxUserDefined";
            this.checkBoxUserDefined.Size = new System.Drawing.Size(103, 21);
            this.checkBoxUserDefined.TabIndex = 84;
            this.checkBoxUserDefined.Text = "User Defined";
            this.checkBoxUserDefined.UseVisualStyleBackColor = true;
            this.checkBoxUserDefined.CheckedChanged += new System.EventHandler(this.checkBoxUserDefined_CheckedChanged);
            // 
            // ShakerConfigDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(392, 156);
            this.Controls.Add(this.checkBoxUserDefined);
            this.Controls.Add(this.comboBoxExcitationFile);
            this.Controls.Add(this.panelTriggerLevel);
            this.Controls.Add(this.panelSensitivity);
            this.Controls.Add(this.labelTriggerLevel);
            this.Controls.Add(this.labelSensitivity);
            this.Controls.Add(this.textExitationFile);
            this.Controls.Add(this.buttonExitationFile);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelExitationFile);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShakerConfigDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Shaker Input Configuration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ShakerConfigDlg_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelExitationFile;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TextBox textExitationFile;
        private System.Windows.Forms.Button buttonExitationFile;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel panelTriggerLevel;
        private System.Windows.Forms.Panel panelSensitivity;
        private System.Windows.Forms.Label labelTriggerLevel;
        private System.Windows.Forms.Label labelSensitivity;
        private System.Windows.Forms.ComboBox comboBoxExcitationFile;
        private System.Windows.Forms.CheckBox checkBoxUserDefined;
    }
}
