namespace QUAVIREX.Shared.Controls
{
    partial class AlarmLimitEditor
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.labelType = new System.Windows.Forms.Label();
            this.labelSpeed = new System.Windows.Forms.Label();
            this.labelVibCat = new System.Windows.Forms.Label();
            this.labelSpec = new System.Windows.Forms.Label();
            this.labelWfrm = new System.Windows.Forms.Label();
            this.labelSpecDisp = new System.Windows.Forms.Label();
            this.labelSpecVel = new System.Windows.Forms.Label();
            this.labelWfrmVel = new System.Windows.Forms.Label();
            this.labelWfrmDisp = new System.Windows.Forms.Label();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.comboBoxVibCat = new System.Windows.Forms.ComboBox();
            this.labelSpecAlert = new System.Windows.Forms.Label();
            this.labelSpecFault = new System.Windows.Forms.Label();
            this.labelWfrmFault = new System.Windows.Forms.Label();
            this.labelWfrmAlert = new System.Windows.Forms.Label();
            this.buttonCalcAlarms = new System.Windows.Forms.Button();
            this.comboBoxBearingType = new System.Windows.Forms.ComboBox();
            this.labelBearingType = new System.Windows.Forms.Label();
            this.labelPipingMsg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelType
            // 
            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(5, 11);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(34, 13);
            this.labelType.TabIndex = 0;
            this.labelType.Text = "Type:";
            // 
            // labelSpeed
            // 
            this.labelSpeed.AutoSize = true;
            this.labelSpeed.Location = new System.Drawing.Point(5, 43);
            this.labelSpeed.Name = "labelSpeed";
            this.labelSpeed.Size = new System.Drawing.Size(41, 13);
            this.labelSpeed.TabIndex = 1;
            this.labelSpeed.Text = "Speed:";
            // 
            // labelVibCat
            // 
            this.labelVibCat.AutoSize = true;
            this.labelVibCat.Location = new System.Drawing.Point(5, 107);
            this.labelVibCat.Name = "labelVibCat";
            this.labelVibCat.Size = new System.Drawing.Size(96, 13);
            this.labelVibCat.TabIndex = 2;
            this.labelVibCat.Text = "Vibration Category:";
            // 
            // labelSpec
            // 
            this.labelSpec.AutoSize = true;
            this.labelSpec.Location = new System.Drawing.Point(239, 11);
            this.labelSpec.Name = "labelSpec";
            this.labelSpec.Size = new System.Drawing.Size(129, 13);
            this.labelSpec.TabIndex = 3;
            this.labelSpec.Text = "Spectrum Digital Overall...";
            // 
            // labelWfrm
            // 
            this.labelWfrm.AutoSize = true;
            this.labelWfrm.Location = new System.Drawing.Point(239, 107);
            this.labelWfrm.Name = "labelWfrm";
            this.labelWfrm.Size = new System.Drawing.Size(104, 13);
            this.labelWfrm.TabIndex = 4;
            this.labelWfrm.Text = "Waveform Max Pk...";
            // 
            // labelSpecDisp
            // 
            this.labelSpecDisp.AutoSize = true;
            this.labelSpecDisp.Location = new System.Drawing.Point(255, 43);
            this.labelSpecDisp.Name = "labelSpecDisp";
            this.labelSpecDisp.Size = new System.Drawing.Size(86, 13);
            this.labelSpecDisp.TabIndex = 5;
            this.labelSpecDisp.Text = "Displacement (?)";
            // 
            // labelSpecVel
            // 
            this.labelSpecVel.AutoSize = true;
            this.labelSpecVel.Location = new System.Drawing.Point(255, 75);
            this.labelSpecVel.Name = "labelSpecVel";
            this.labelSpecVel.Size = new System.Drawing.Size(59, 13);
            this.labelSpecVel.TabIndex = 6;
            this.labelSpecVel.Text = "Velocity (?)";
            // 
            // labelWfrmVel
            // 
            this.labelWfrmVel.AutoSize = true;
            this.labelWfrmVel.Location = new System.Drawing.Point(255, 171);
            this.labelWfrmVel.Name = "labelWfrmVel";
            this.labelWfrmVel.Size = new System.Drawing.Size(59, 13);
            this.labelWfrmVel.TabIndex = 8;
            this.labelWfrmVel.Text = "Velocity (?)";
            // 
            // labelWfrmDisp
            // 
            this.labelWfrmDisp.AutoSize = true;
            this.labelWfrmDisp.Location = new System.Drawing.Point(255, 139);
            this.labelWfrmDisp.Name = "labelWfrmDisp";
            this.labelWfrmDisp.Size = new System.Drawing.Size(86, 13);
            this.labelWfrmDisp.TabIndex = 7;
            this.labelWfrmDisp.Text = "Displacement (?)";
            // 
            // comboBoxType
            // 
            this.comboBoxType.FormattingEnabled = true;
            this.comboBoxType.Items.AddRange(new object[] {
            "Motor",
            "Pump",
            "Pipe",
            "Unknown"});
            this.comboBoxType.Location = new System.Drawing.Point(108, 8);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Size = new System.Drawing.Size(97, 21);
            this.comboBoxType.TabIndex = 9;
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
            this.comboBoxType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ComboBox_KeyDown);
            this.comboBoxType.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ComboBox_KeyPress);
            // 
            // comboBoxVibCat
            // 
            this.comboBoxVibCat.FormattingEnabled = true;
            this.comboBoxVibCat.Items.AddRange(new object[] {
            "Smooth",
            "Moderate",
            "Rough"});
            this.comboBoxVibCat.Location = new System.Drawing.Point(108, 104);
            this.comboBoxVibCat.Name = "comboBoxVibCat";
            this.comboBoxVibCat.Size = new System.Drawing.Size(97, 21);
            this.comboBoxVibCat.TabIndex = 10;
            this.comboBoxVibCat.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ComboBox_KeyDown);
            this.comboBoxVibCat.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ComboBox_KeyPress);
            // 
            // labelSpecAlert
            // 
            this.labelSpecAlert.AutoSize = true;
            this.labelSpecAlert.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSpecAlert.Location = new System.Drawing.Point(413, 11);
            this.labelSpecAlert.Name = "labelSpecAlert";
            this.labelSpecAlert.Size = new System.Drawing.Size(28, 13);
            this.labelSpecAlert.TabIndex = 11;
            this.labelSpecAlert.Text = "Alert";
            // 
            // labelSpecFault
            // 
            this.labelSpecFault.AutoSize = true;
            this.labelSpecFault.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSpecFault.Location = new System.Drawing.Point(474, 11);
            this.labelSpecFault.Name = "labelSpecFault";
            this.labelSpecFault.Size = new System.Drawing.Size(30, 13);
            this.labelSpecFault.TabIndex = 12;
            this.labelSpecFault.Text = "Fault";
            // 
            // labelWfrmFault
            // 
            this.labelWfrmFault.AutoSize = true;
            this.labelWfrmFault.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelWfrmFault.Location = new System.Drawing.Point(474, 107);
            this.labelWfrmFault.Name = "labelWfrmFault";
            this.labelWfrmFault.Size = new System.Drawing.Size(30, 13);
            this.labelWfrmFault.TabIndex = 14;
            this.labelWfrmFault.Text = "Fault";
            // 
            // labelWfrmAlert
            // 
            this.labelWfrmAlert.AutoSize = true;
            this.labelWfrmAlert.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelWfrmAlert.Location = new System.Drawing.Point(413, 107);
            this.labelWfrmAlert.Name = "labelWfrmAlert";
            this.labelWfrmAlert.Size = new System.Drawing.Size(28, 13);
            this.labelWfrmAlert.TabIndex = 13;
            this.labelWfrmAlert.Text = "Alert";
            // 
            // buttonCalcAlarms
            // 
            this.buttonCalcAlarms.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonCalcAlarms.Location = new System.Drawing.Point(108, 136);
            this.buttonCalcAlarms.Name = "buttonCalcAlarms";
            this.buttonCalcAlarms.Size = new System.Drawing.Size(97, 23);
            this.buttonCalcAlarms.TabIndex = 15;
            this.buttonCalcAlarms.Text = "Calculate";
            this.buttonCalcAlarms.UseVisualStyleBackColor = false;
            this.buttonCalcAlarms.Click += new System.EventHandler(this.buttonCalcAlarms_Click);
            // 
            // comboBoxBearingType
            // 
            this.comboBoxBearingType.FormattingEnabled = true;
            this.comboBoxBearingType.Items.AddRange(new object[] {
            "Rolling Element",
            "Sleeve"});
            this.comboBoxBearingType.Location = new System.Drawing.Point(108, 72);
            this.comboBoxBearingType.Name = "comboBoxBearingType";
            this.comboBoxBearingType.Size = new System.Drawing.Size(97, 21);
            this.comboBoxBearingType.TabIndex = 17;
            this.comboBoxBearingType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ComboBox_KeyDown);
            this.comboBoxBearingType.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ComboBox_KeyPress);
            // 
            // labelBearingType
            // 
            this.labelBearingType.AutoSize = true;
            this.labelBearingType.Location = new System.Drawing.Point(5, 75);
            this.labelBearingType.Name = "labelBearingType";
            this.labelBearingType.Size = new System.Drawing.Size(73, 13);
            this.labelBearingType.TabIndex = 16;
            this.labelBearingType.Text = "Bearing Type:";
            // 
            // labelPipingMsg
            // 
            this.labelPipingMsg.Location = new System.Drawing.Point(268, 63);
            this.labelPipingMsg.Name = "labelPipingMsg";
            this.labelPipingMsg.Size = new System.Drawing.Size(208, 71);
            this.labelPipingMsg.TabIndex = 18;
            this.labelPipingMsg.Text = "Piping alarm thresholds are defined according to Energy Institute 3160 standard (2nd Edition).";
            this.labelPipingMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPipingMsg.Visible = false;
            // 
            // AlarmLimitEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelPipingMsg);
            this.Controls.Add(this.comboBoxBearingType);
            this.Controls.Add(this.labelBearingType);
            this.Controls.Add(this.buttonCalcAlarms);
            this.Controls.Add(this.labelWfrmFault);
            this.Controls.Add(this.labelWfrmAlert);
            this.Controls.Add(this.labelSpecFault);
            this.Controls.Add(this.labelSpecAlert);
            this.Controls.Add(this.comboBoxVibCat);
            this.Controls.Add(this.comboBoxType);
            this.Controls.Add(this.labelWfrmVel);
            this.Controls.Add(this.labelWfrmDisp);
            this.Controls.Add(this.labelSpecVel);
            this.Controls.Add(this.labelSpecDisp);
            this.Controls.Add(this.labelWfrm);
            this.Controls.Add(this.labelSpec);
            this.Controls.Add(this.labelVibCat);
            this.Controls.Add(this.labelSpeed);
            this.Controls.Add(this.labelType);
            this.Name = "AlarmLimitEditor";
            this.Size = new System.Drawing.Size(655, 233);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void InitializeComponentTouchUI()
        {
            this.labelType = new System.Windows.Forms.Label();
            this.labelSpeed = new System.Windows.Forms.Label();
            this.labelVibCat = new System.Windows.Forms.Label();
            this.labelSpec = new System.Windows.Forms.Label();
            this.labelWfrm = new System.Windows.Forms.Label();
            this.labelSpecDisp = new System.Windows.Forms.Label();
            this.labelSpecVel = new System.Windows.Forms.Label();
            this.labelWfrmVel = new System.Windows.Forms.Label();
            this.labelWfrmDisp = new System.Windows.Forms.Label();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.comboBoxVibCat = new System.Windows.Forms.ComboBox();
            this.labelSpecAlert = new System.Windows.Forms.Label();
            this.labelSpecFault = new System.Windows.Forms.Label();
            this.labelWfrmFault = new System.Windows.Forms.Label();
            this.labelWfrmAlert = new System.Windows.Forms.Label();
            this.buttonCalcAlarms = new System.Windows.Forms.Button();
            this.comboBoxBearingType = new System.Windows.Forms.ComboBox();
            this.labelBearingType = new System.Windows.Forms.Label();
            this.labelPipingMsg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelType
            // 
            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(9, 20);
            this.labelType.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(58, 24);
            this.labelType.TabIndex = 0;
            this.labelType.Text = "Type:";
            // 
            // labelSpeed
            // 
            this.labelSpeed.AutoSize = true;
            this.labelSpeed.Location = new System.Drawing.Point(9, 64);
            this.labelSpeed.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelSpeed.Name = "labelSpeed";
            this.labelSpeed.Size = new System.Drawing.Size(71, 24);
            this.labelSpeed.TabIndex = 1;
            this.labelSpeed.Text = "Speed:";
            // 
            // labelVibCat
            // 
            this.labelVibCat.AutoSize = true;
            this.labelVibCat.Location = new System.Drawing.Point(9, 153);
            this.labelVibCat.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelVibCat.Name = "labelVibCat";
            this.labelVibCat.Size = new System.Drawing.Size(169, 24);
            this.labelVibCat.TabIndex = 2;
            this.labelVibCat.Text = "Vibration Category:";
            // 
            // labelSpec
            // 
            this.labelSpec.AutoSize = true;
            this.labelSpec.Location = new System.Drawing.Point(438, 20);
            this.labelSpec.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelSpec.Name = "labelSpec";
            this.labelSpec.Size = new System.Drawing.Size(225, 24);
            this.labelSpec.TabIndex = 3;
            this.labelSpec.Text = "Spectrum Digital Overall...";
            // 
            // labelWfrm
            // 
            this.labelWfrm.AutoSize = true;
            this.labelWfrm.Location = new System.Drawing.Point(438, 153);
            this.labelWfrm.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelWfrm.Name = "labelWfrm";
            this.labelWfrm.Size = new System.Drawing.Size(177, 24);
            this.labelWfrm.TabIndex = 4;
            this.labelWfrm.Text = "Waveform Max Pk...";
            // 
            // labelSpecDisp
            // 
            this.labelSpecDisp.AutoSize = true;
            this.labelSpecDisp.Location = new System.Drawing.Point(468, 64);
            this.labelSpecDisp.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelSpecDisp.Name = "labelSpecDisp";
            this.labelSpecDisp.Size = new System.Drawing.Size(151, 24);
            this.labelSpecDisp.TabIndex = 5;
            this.labelSpecDisp.Text = "Displacement (?)";
            // 
            // labelSpecVel
            // 
            this.labelSpecVel.AutoSize = true;
            this.labelSpecVel.Location = new System.Drawing.Point(468, 108);
            this.labelSpecVel.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelSpecVel.Name = "labelSpecVel";
            this.labelSpecVel.Size = new System.Drawing.Size(103, 24);
            this.labelSpecVel.TabIndex = 6;
            this.labelSpecVel.Text = "Velocity (?)";
            // 
            // labelWfrmVel
            // 
            this.labelWfrmVel.AutoSize = true;
            this.labelWfrmVel.Location = new System.Drawing.Point(468, 241);
            this.labelWfrmVel.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelWfrmVel.Name = "labelWfrmVel";
            this.labelWfrmVel.Size = new System.Drawing.Size(103, 24);
            this.labelWfrmVel.TabIndex = 8;
            this.labelWfrmVel.Text = "Velocity (?)";
            // 
            // labelWfrmDisp
            // 
            this.labelWfrmDisp.AutoSize = true;
            this.labelWfrmDisp.Location = new System.Drawing.Point(468, 197);
            this.labelWfrmDisp.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelWfrmDisp.Name = "labelWfrmDisp";
            this.labelWfrmDisp.Size = new System.Drawing.Size(151, 24);
            this.labelWfrmDisp.TabIndex = 7;
            this.labelWfrmDisp.Text = "Displacement (?)";
            // 
            // comboBoxType
            // 
            this.comboBoxType.FormattingEnabled = true;
            this.comboBoxType.Items.AddRange(new object[] {
            "Motor",
            "Pump",
            "Pipe",
            "Unknown"});
            this.comboBoxType.Location = new System.Drawing.Point(198, 15);
            this.comboBoxType.Margin = new System.Windows.Forms.Padding(6);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Size = new System.Drawing.Size(174, 32);
            this.comboBoxType.TabIndex = 9;
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
            this.comboBoxType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ComboBox_KeyDown);
            this.comboBoxType.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ComboBox_KeyPress);
            // 
            // comboBoxVibCat
            // 
            this.comboBoxVibCat.FormattingEnabled = true;
            this.comboBoxVibCat.Items.AddRange(new object[] {
            "Smooth",
            "Moderate",
            "Rough"});
            this.comboBoxVibCat.Location = new System.Drawing.Point(198, 147);
            this.comboBoxVibCat.Margin = new System.Windows.Forms.Padding(6);
            this.comboBoxVibCat.Name = "comboBoxVibCat";
            this.comboBoxVibCat.Size = new System.Drawing.Size(174, 32);
            this.comboBoxVibCat.TabIndex = 10;
            this.comboBoxVibCat.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ComboBox_KeyDown);
            this.comboBoxVibCat.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ComboBox_KeyPress);
            // 
            // labelSpecAlert
            // 
            this.labelSpecAlert.AutoSize = true;
            this.labelSpecAlert.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSpecAlert.Location = new System.Drawing.Point(757, 20);
            this.labelSpecAlert.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelSpecAlert.Name = "labelSpecAlert";
            this.labelSpecAlert.Size = new System.Drawing.Size(48, 24);
            this.labelSpecAlert.TabIndex = 11;
            this.labelSpecAlert.Text = "Alert";
            // 
            // labelSpecFault
            // 
            this.labelSpecFault.AutoSize = true;
            this.labelSpecFault.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSpecFault.Location = new System.Drawing.Point(869, 20);
            this.labelSpecFault.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelSpecFault.Name = "labelSpecFault";
            this.labelSpecFault.Size = new System.Drawing.Size(51, 24);
            this.labelSpecFault.TabIndex = 12;
            this.labelSpecFault.Text = "Fault";
            // 
            // labelWfrmFault
            // 
            this.labelWfrmFault.AutoSize = true;
            this.labelWfrmFault.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelWfrmFault.Location = new System.Drawing.Point(869, 153);
            this.labelWfrmFault.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelWfrmFault.Name = "labelWfrmFault";
            this.labelWfrmFault.Size = new System.Drawing.Size(51, 24);
            this.labelWfrmFault.TabIndex = 14;
            this.labelWfrmFault.Text = "Fault";
            // 
            // labelWfrmAlert
            // 
            this.labelWfrmAlert.AutoSize = true;
            this.labelWfrmAlert.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelWfrmAlert.Location = new System.Drawing.Point(757, 153);
            this.labelWfrmAlert.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelWfrmAlert.Name = "labelWfrmAlert";
            this.labelWfrmAlert.Size = new System.Drawing.Size(48, 24);
            this.labelWfrmAlert.TabIndex = 13;
            this.labelWfrmAlert.Text = "Alert";
            // 
            // buttonCalcAlarms
            // 
            this.buttonCalcAlarms.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonCalcAlarms.Location = new System.Drawing.Point(198, 191);
            this.buttonCalcAlarms.Margin = new System.Windows.Forms.Padding(6);
            this.buttonCalcAlarms.Name = "buttonCalcAlarms";
            this.buttonCalcAlarms.Size = new System.Drawing.Size(178, 42);
            this.buttonCalcAlarms.TabIndex = 15;
            this.buttonCalcAlarms.Text = "Calculate";
            this.buttonCalcAlarms.UseVisualStyleBackColor = false;
            this.buttonCalcAlarms.Click += new System.EventHandler(this.buttonCalcAlarms_Click);
            // 
            // comboBoxBearingType
            // 
            this.comboBoxBearingType.FormattingEnabled = true;
            this.comboBoxBearingType.Items.AddRange(new object[] {
            "Rolling Element",
            "Sleeve"});
            this.comboBoxBearingType.Location = new System.Drawing.Point(198, 103);
            this.comboBoxBearingType.Margin = new System.Windows.Forms.Padding(6);
            this.comboBoxBearingType.Name = "comboBoxBearingType";
            this.comboBoxBearingType.Size = new System.Drawing.Size(174, 32);
            this.comboBoxBearingType.TabIndex = 17;
            this.comboBoxBearingType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ComboBox_KeyDown);
            this.comboBoxBearingType.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ComboBox_KeyPress);
            // 
            // labelBearingType
            // 
            this.labelBearingType.AutoSize = true;
            this.labelBearingType.Location = new System.Drawing.Point(9, 108);
            this.labelBearingType.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelBearingType.Name = "labelBearingType";
            this.labelBearingType.Size = new System.Drawing.Size(128, 24);
            this.labelBearingType.TabIndex = 16;
            this.labelBearingType.Text = "Bearing Type:";
            // 
            // labelPipingMsg
            // 
            this.labelPipingMsg.Location = new System.Drawing.Point(491, 84);
            this.labelPipingMsg.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelPipingMsg.Name = "labelPipingMsg";
            this.labelPipingMsg.Size = new System.Drawing.Size(381, 131);
            this.labelPipingMsg.TabIndex = 18;
            this.labelPipingMsg.Text = "Piping alarm thresholds are defined according to Energy Institute 3160 standard (2nd Edition).";
            this.labelPipingMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPipingMsg.Visible = false;
            // 
            // AlarmLimitEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelPipingMsg);
            this.Controls.Add(this.comboBoxBearingType);
            this.Controls.Add(this.labelBearingType);
            this.Controls.Add(this.buttonCalcAlarms);
            this.Controls.Add(this.labelWfrmFault);
            this.Controls.Add(this.labelWfrmAlert);
            this.Controls.Add(this.labelSpecFault);
            this.Controls.Add(this.labelSpecAlert);
            this.Controls.Add(this.comboBoxVibCat);
            this.Controls.Add(this.comboBoxType);
            this.Controls.Add(this.labelWfrmVel);
            this.Controls.Add(this.labelWfrmDisp);
            this.Controls.Add(this.labelSpecVel);
            this.Controls.Add(this.labelSpecDisp);
            this.Controls.Add(this.labelWfrm);
            this.Controls.Add(this.labelSpec);
            this.Controls.Add(this.labelVibCat);
            this.Controls.Add(this.labelSpeed);
            this.Controls.Add(this.labelType);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "AlarmLimitEditor";
            this.Size = new System.Drawing.Size(1201, 290);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelType;
        private System.Windows.Forms.Label labelSpeed;
        private System.Windows.Forms.Label labelVibCat;
        private System.Windows.Forms.Label labelSpec;
        private System.Windows.Forms.Label labelWfrm;
        private System.Windows.Forms.Label labelSpecDisp;
        private System.Windows.Forms.Label labelSpecVel;
        private System.Windows.Forms.Label labelWfrmVel;
        private System.Windows.Forms.Label labelWfrmDisp;
        private System.Windows.Forms.ComboBox comboBoxType;
        private System.Windows.Forms.ComboBox comboBoxVibCat;
        private System.Windows.Forms.Label labelSpecAlert;
        private System.Windows.Forms.Label labelSpecFault;
        private System.Windows.Forms.Label labelWfrmFault;
        private System.Windows.Forms.Label labelWfrmAlert;
        private System.Windows.Forms.Button buttonCalcAlarms;
        private System.Windows.Forms.ComboBox comboBoxBearingType;
        private System.Windows.Forms.Label labelBearingType;
        private System.Windows.Forms.Label labelPipingMsg;
    }
}
