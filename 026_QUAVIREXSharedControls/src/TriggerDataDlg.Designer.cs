namespace QUAVIREX.Shared.Controls
{
    partial class TriggerDataDlg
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
            this.panelSpec = new System.Windows.Forms.Panel();
            this.panelTitleInner = new System.Windows.Forms.Panel();
            this.pictureBoxItem = new System.Windows.Forms.PictureBox();
            this.labelName = new System.Windows.Forms.Label();
            this.panelProperties = new System.Windows.Forms.Panel();
            this.labelDate = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelType = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelDivider = new System.Windows.Forms.Label();
            this.panelWfrm = new System.Windows.Forms.Panel();
            this.panelSensorSelector = new System.Windows.Forms.Panel();
            this.comboBoxSensor = new System.Windows.Forms.ComboBox();
            this.labelSensor = new System.Windows.Forms.Label();
            this.panelTitleInner.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxItem)).BeginInit();
            this.panelProperties.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.panelSensorSelector.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelSpec
            // 
            this.panelSpec.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panelSpec.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSpec.Location = new System.Drawing.Point(0, 347);
            this.panelSpec.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panelSpec.Name = "panelSpec";
            this.panelSpec.Size = new System.Drawing.Size(933, 196);
            this.panelSpec.TabIndex = 6;
            // 
            // panelTitleInner
            // 
            this.panelTitleInner.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelTitleInner.Controls.Add(this.pictureBoxItem);
            this.panelTitleInner.Controls.Add(this.labelName);
            this.panelTitleInner.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTitleInner.Location = new System.Drawing.Point(0, 0);
            this.panelTitleInner.Margin = new System.Windows.Forms.Padding(6, 9, 6, 9);
            this.panelTitleInner.Name = "panelTitleInner";
            this.panelTitleInner.Size = new System.Drawing.Size(933, 45);
            this.panelTitleInner.TabIndex = 83;
            // 
            // pictureBoxItem
            // 
            this.pictureBoxItem.BackColor = System.Drawing.SystemColors.ControlLight;
            this.pictureBoxItem.Location = new System.Drawing.Point(5, 6);
            this.pictureBoxItem.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.pictureBoxItem.Name = "pictureBoxItem";
            this.pictureBoxItem.Size = new System.Drawing.Size(35, 34);
            this.pictureBoxItem.TabIndex = 59;
            this.pictureBoxItem.TabStop = false;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.labelName.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelName.Location = new System.Drawing.Point(50, 11);
            this.labelName.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(15, 19);
            this.labelName.TabIndex = 58;
            this.labelName.Text = "?";
            // 
            // panelProperties
            // 
            this.panelProperties.Controls.Add(this.labelDate);
            this.panelProperties.Controls.Add(this.label3);
            this.panelProperties.Controls.Add(this.labelType);
            this.panelProperties.Controls.Add(this.label1);
            this.panelProperties.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelProperties.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelProperties.Location = new System.Drawing.Point(0, 80);
            this.panelProperties.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panelProperties.Name = "panelProperties";
            this.panelProperties.Size = new System.Drawing.Size(933, 26);
            this.panelProperties.TabIndex = 85;
            // 
            // labelDate
            // 
            this.labelDate.AutoSize = true;
            this.labelDate.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelDate.Location = new System.Drawing.Point(102, 6);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(14, 17);
            this.labelDate.TabIndex = 13;
            this.labelDate.Text = "?";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.label3.Location = new System.Drawing.Point(12, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(84, 17);
            this.label3.TabIndex = 12;
            this.label3.Text = "Trigger Date:";
            // 
            // labelType
            // 
            this.labelType.AutoSize = true;
            this.labelType.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelType.Location = new System.Drawing.Point(344, 6);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(14, 17);
            this.labelType.TabIndex = 11;
            this.labelType.Text = "?";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.label1.Location = new System.Drawing.Point(300, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 17);
            this.label1.TabIndex = 8;
            this.label1.Text = "Type:";
            // 
            // panelBottom
            // 
            this.panelBottom.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelBottom.Controls.Add(this.buttonOK);
            this.panelBottom.Controls.Add(this.labelDivider);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelBottom.Location = new System.Drawing.Point(0, 543);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(933, 40);
            this.panelBottom.TabIndex = 86;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(840, 9);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(87, 26);
            this.buttonOK.TabIndex = 15;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // labelDivider
            // 
            this.labelDivider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelDivider.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelDivider.Location = new System.Drawing.Point(0, 4);
            this.labelDivider.Name = "labelDivider";
            this.labelDivider.Size = new System.Drawing.Size(935, 2);
            this.labelDivider.TabIndex = 14;
            // 
            // panelWfrm
            // 
            this.panelWfrm.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelWfrm.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelWfrm.Location = new System.Drawing.Point(0, 106);
            this.panelWfrm.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panelWfrm.Name = "panelWfrm";
            this.panelWfrm.Size = new System.Drawing.Size(933, 241);
            this.panelWfrm.TabIndex = 5;
            // 
            // panelSensorSelector
            // 
            this.panelSensorSelector.Controls.Add(this.comboBoxSensor);
            this.panelSensorSelector.Controls.Add(this.labelSensor);
            this.panelSensorSelector.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSensorSelector.Location = new System.Drawing.Point(0, 45);
            this.panelSensorSelector.Name = "panelSensorSelector";
            this.panelSensorSelector.Size = new System.Drawing.Size(933, 35);
            this.panelSensorSelector.TabIndex = 87;
            // 
            // comboBoxSensor
            // 
            this.comboBoxSensor.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.comboBoxSensor.FormattingEnabled = true;
            this.comboBoxSensor.Items.AddRange(new object[] {
            "Hourly",
            "Daily",
            "Weekly",
            "Monthly",
            "Non-recurring"});
            this.comboBoxSensor.Location = new System.Drawing.Point(136, 6);
            this.comboBoxSensor.Name = "comboBoxSensor";
            this.comboBoxSensor.Size = new System.Drawing.Size(190, 25);
            this.comboBoxSensor.TabIndex = 31;
            this.comboBoxSensor.SelectedIndexChanged += new System.EventHandler(this.comboBoxTrigger_SelectedIndexChanged);
            this.comboBoxSensor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyDown);
            this.comboBoxSensor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.On_KeyPress);
            // 
            // labelSensor
            // 
            this.labelSensor.AutoSize = true;
            this.labelSensor.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelSensor.Location = new System.Drawing.Point(12, 9);
            this.labelSensor.Name = "labelSensor";
            this.labelSensor.Size = new System.Drawing.Size(118, 17);
            this.labelSensor.TabIndex = 30;
            this.labelSensor.Text = "Associated Sensor:";
            // 
            // TriggerDataDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(933, 586);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.panelSpec);
            this.Controls.Add(this.panelWfrm);
            this.Controls.Add(this.panelProperties);
            this.Controls.Add(this.panelSensorSelector);
            this.Controls.Add(this.panelTitleInner);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TriggerDataDlg";
            this.Text = "Trigger Information";
            this.Load += new System.EventHandler(this.TriggerDataDlg_Load);
            this.Resize += new System.EventHandler(this.TriggerDataDlg_Resize);
            this.panelTitleInner.ResumeLayout(false);
            this.panelTitleInner.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxItem)).EndInit();
            this.panelProperties.ResumeLayout(false);
            this.panelProperties.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            this.panelSensorSelector.ResumeLayout(false);
            this.panelSensorSelector.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelSpec;
        private System.Windows.Forms.Panel panelTitleInner;
        private System.Windows.Forms.PictureBox pictureBoxItem;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Panel panelProperties;
        private System.Windows.Forms.Label labelType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelDate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelDivider;
        private System.Windows.Forms.Panel panelWfrm;
        private System.Windows.Forms.Panel panelSensorSelector;
        private System.Windows.Forms.ComboBox comboBoxSensor;
        private System.Windows.Forms.Label labelSensor;
    }
}
