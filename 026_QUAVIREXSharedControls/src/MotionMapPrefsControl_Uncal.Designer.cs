namespace QUAVIREX.Shared.Controls
{
    partial class MotionMapPrefsControl_Uncal
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlTransparencySlider;
        private System.Windows.Forms.Label lblTransparency;
        private System.Windows.Forms.Panel pnlLimitSlider;
        private System.Windows.Forms.Label lblLimits;
        private System.Windows.Forms.Panel pnlSpectrum;
        private System.Windows.Forms.CheckBox chkShowFreq;
        private System.Windows.Forms.Label lblFreq;
        private System.Windows.Forms.Panel pnlFreq;
        private System.Windows.Forms.CheckBox chkAutoscale;
        private System.Windows.Forms.GroupBox grpMode;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbPalette;
        private System.Windows.Forms.Label lblMode;
        private System.Windows.Forms.ComboBox cmbMode;
        private System.Windows.Forms.Label lblDefRegs;
        private System.Windows.Forms.Button btnDefRegs;
        private System.Windows.Forms.ComboBox cmbHdrFreq;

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
            this.lblTransparency = new System.Windows.Forms.Label();
            this.pnlTransparencySlider = new System.Windows.Forms.Panel();
            this.pnlLimitSlider = new System.Windows.Forms.Panel();
            this.lblLimits = new System.Windows.Forms.Label();
            this.pnlSpectrum = new System.Windows.Forms.Panel();
            this.chkShowFreq = new System.Windows.Forms.CheckBox();
            this.lblFreq = new System.Windows.Forms.Label();
            this.pnlFreq = new System.Windows.Forms.Panel();
            this.chkAutoscale = new System.Windows.Forms.CheckBox();
            this.grpMode = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbPalette = new System.Windows.Forms.ComboBox();
            this.lblMode = new System.Windows.Forms.Label();
            this.cmbMode = new System.Windows.Forms.ComboBox();
            this.lblDefRegs = new System.Windows.Forms.Label();
            this.btnDefRegs = new System.Windows.Forms.Button();
            this.cmbHdrFreq = new System.Windows.Forms.ComboBox();
            this.grpMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTransparency
            // 
            this.lblTransparency.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblTransparency.Location = new System.Drawing.Point(566, 31);
            this.lblTransparency.Name = "lblTransparency";
            this.lblTransparency.Size = new System.Drawing.Size(74, 13);
            this.lblTransparency.TabIndex = 12;
            this.lblTransparency.Text = "Transparency";
            this.lblTransparency.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlTransparencySlider
            // 
            this.pnlTransparencySlider.Location = new System.Drawing.Point(589, 54);
            this.pnlTransparencySlider.Name = "pnlTransparencySlider";
            this.pnlTransparencySlider.Size = new System.Drawing.Size(22, 224);
            this.pnlTransparencySlider.TabIndex = 3;
            this.pnlTransparencySlider.TabStop = true;
            // 
            // pnlLimitSlider
            // 
            this.pnlLimitSlider.Location = new System.Drawing.Point(518, 54);
            this.pnlLimitSlider.Name = "pnlLimitSlider";
            this.pnlLimitSlider.Size = new System.Drawing.Size(22, 224);
            this.pnlLimitSlider.TabIndex = 1;
            this.pnlLimitSlider.TabStop = true;
            // 
            // lblLimits
            // 
            this.lblLimits.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblLimits.Location = new System.Drawing.Point(500, 31);
            this.lblLimits.Name = "lblLimits";
            this.lblLimits.Size = new System.Drawing.Size(58, 13);
            this.lblLimits.TabIndex = 10;
            this.lblLimits.Text = "Limits";
            this.lblLimits.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlSpectrum
            // 
            this.pnlSpectrum.Location = new System.Drawing.Point(0, 52);
            this.pnlSpectrum.Name = "pnlSpectrum";
            this.pnlSpectrum.Size = new System.Drawing.Size(491, 260);
            this.pnlSpectrum.TabIndex = 5;
            // 
            // chkShowFreq
            // 
            this.chkShowFreq.AutoSize = true;
            this.chkShowFreq.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkShowFreq.Location = new System.Drawing.Point(6, 5);
            this.chkShowFreq.Name = "chkShowFreq";
            this.chkShowFreq.Size = new System.Drawing.Size(247, 17);
            this.chkShowFreq.TabIndex = 6;
            this.chkShowFreq.Text = "Display frequency specific motion contours";
            this.chkShowFreq.UseVisualStyleBackColor = true;
            this.chkShowFreq.CheckedChanged += new System.EventHandler(this.chkShowFreq_CheckedChanged);
            // 
            // lblFreq
            // 
            this.lblFreq.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblFreq.Location = new System.Drawing.Point(219, 30);
            this.lblFreq.Name = "lblFreq";
            this.lblFreq.Size = new System.Drawing.Size(194, 15);
            this.lblFreq.TabIndex = 8;
            this.lblFreq.Text = "Frequency of Interest:";
            this.lblFreq.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlFreq
            // 
            this.pnlFreq.Location = new System.Drawing.Point(425, 24);
            this.pnlFreq.Name = "pnlFreq";
            this.pnlFreq.Size = new System.Drawing.Size(66, 27);
            this.pnlFreq.TabIndex = 7;
            // 
            // chkAutoscale
            // 
            this.chkAutoscale.AutoSize = true;
            this.chkAutoscale.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkAutoscale.Location = new System.Drawing.Point(529, 5);
            this.chkAutoscale.Name = "chkAutoscale";
            this.chkAutoscale.Size = new System.Drawing.Size(76, 17);
            this.chkAutoscale.TabIndex = 0;
            this.chkAutoscale.Text = "Autoscale";
            this.chkAutoscale.UseVisualStyleBackColor = true;
            this.chkAutoscale.CheckedChanged += new System.EventHandler(this.chkAutoscale_CheckedChanged);
            // 
            // grpMode
            // 
            this.grpMode.Controls.Add(this.label1);
            this.grpMode.Controls.Add(this.cmbPalette);
            this.grpMode.Location = new System.Drawing.Point(494, 284);
            this.grpMode.Name = "grpMode";
            this.grpMode.Size = new System.Drawing.Size(147, 63);
            this.grpMode.TabIndex = 4;
            this.grpMode.TabStop = false;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.label1.Location = new System.Drawing.Point(3, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(142, 20);
            this.label1.TabIndex = 9;
            this.label1.Text = "Palette:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cmbPalette
            // 
            this.cmbPalette.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPalette.FormattingEnabled = true;
            this.cmbPalette.Location = new System.Drawing.Point(14, 31);
            this.cmbPalette.Name = "cmbPalette";
            this.cmbPalette.Size = new System.Drawing.Size(121, 21);
            this.cmbPalette.TabIndex = 0;
            this.cmbPalette.SelectedIndexChanged += new System.EventHandler(this.cmbPalette_SelectedIndexChanged);
            // 
            // lblMode
            // 
            this.lblMode.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblMode.Location = new System.Drawing.Point(18, 30);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new System.Drawing.Size(59, 15);
            this.lblMode.TabIndex = 13;
            this.lblMode.Text = "Spectrum:";
            this.lblMode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbMode
            // 
            this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMode.FormattingEnabled = true;
            this.cmbMode.Items.AddRange(new object[] {
            "Average",
            "Peak"});
            this.cmbMode.Location = new System.Drawing.Point(83, 27);
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.Size = new System.Drawing.Size(109, 21);
            this.cmbMode.TabIndex = 10;
            this.cmbMode.SelectedIndexChanged += new System.EventHandler(this.cmbMode_SelectedIndexChanged);
            // 
            // lblDefRegs
            // 
            this.lblDefRegs.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblDefRegs.Location = new System.Drawing.Point(116, 319);
            this.lblDefRegs.Name = "lblDefRegs";
            this.lblDefRegs.Size = new System.Drawing.Size(236, 19);
            this.lblDefRegs.TabIndex = 15;
            this.lblDefRegs.Text = "Define Regions for Spectrum Calculations:";
            this.lblDefRegs.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnDefRegs
            // 
            this.btnDefRegs.Location = new System.Drawing.Point(359, 316);
            this.btnDefRegs.Name = "btnDefRegs";
            this.btnDefRegs.Size = new System.Drawing.Size(25, 25);
            this.btnDefRegs.TabIndex = 16;
            this.btnDefRegs.Text = "...";
            this.btnDefRegs.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnDefRegs.UseVisualStyleBackColor = true;
            this.btnDefRegs.Click += new System.EventHandler(this.btnDefRegs_Click);
            // 
            // cmbHdrFreq
            // 
            this.cmbHdrFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbHdrFreq.FormattingEnabled = true;
            this.cmbHdrFreq.Location = new System.Drawing.Point(417, 28);
            this.cmbHdrFreq.Name = "cmbHdrFreq";
            this.cmbHdrFreq.Size = new System.Drawing.Size(74, 21);
            this.cmbHdrFreq.TabIndex = 31;
            this.cmbHdrFreq.SelectedIndexChanged += new System.EventHandler(this.cmbHdrFreq_SelectedIndexChanged);
            // 
            // MotionMapPrefsControl_Uncal
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(642, 346);
            this.Controls.Add(this.cmbHdrFreq);
            this.Controls.Add(this.btnDefRegs);
            this.Controls.Add(this.lblDefRegs);
            this.Controls.Add(this.cmbMode);
            this.Controls.Add(this.lblMode);
            this.Controls.Add(this.lblTransparency);
            this.Controls.Add(this.grpMode);
            this.Controls.Add(this.pnlTransparencySlider);
            this.Controls.Add(this.chkAutoscale);
            this.Controls.Add(this.pnlLimitSlider);
            this.Controls.Add(this.pnlFreq);
            this.Controls.Add(this.lblFreq);
            this.Controls.Add(this.chkShowFreq);
            this.Controls.Add(this.pnlSpectrum);
            this.Controls.Add(this.lblLimits);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MotionMapPrefsControl_Uncal";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Motion Map";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MotionMapPrefsControl_FormClosing);
            this.Shown += new System.EventHandler(this.MotionMapPrefsControl_Shown);
            this.VisibleChanged += new System.EventHandler(this.MotionMapPrefsControl_VisibleChanged);
            this.grpMode.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private void InitializeComponentTouchUI()
        {
            this.lblTransparency = new System.Windows.Forms.Label();
            this.pnlTransparencySlider = new System.Windows.Forms.Panel();
            this.pnlLimitSlider = new System.Windows.Forms.Panel();
            this.lblLimits = new System.Windows.Forms.Label();
            this.pnlSpectrum = new System.Windows.Forms.Panel();
            this.chkShowFreq = new System.Windows.Forms.CheckBox();
            this.lblFreq = new System.Windows.Forms.Label();
            this.pnlFreq = new System.Windows.Forms.Panel();
            this.cmbHdrFreq = new System.Windows.Forms.ComboBox();
            this.chkAutoscale = new System.Windows.Forms.CheckBox();
            this.grpMode = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbPalette = new System.Windows.Forms.ComboBox();
            this.lblMode = new System.Windows.Forms.Label();
            this.cmbMode = new System.Windows.Forms.ComboBox();
            this.lblDefRegs = new System.Windows.Forms.Label();
            this.btnDefRegs = new System.Windows.Forms.Button();
            this.grpMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTransparency
            // 
            this.lblTransparency.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblTransparency.Location = new System.Drawing.Point(937, 42);
            this.lblTransparency.Name = "lblTransparency";
            this.lblTransparency.Size = new System.Drawing.Size(125, 33);
            this.lblTransparency.TabIndex = 12;
            this.lblTransparency.Text = "Transparency";
            this.lblTransparency.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlTransparencySlider
            // 
            this.pnlTransparencySlider.Location = new System.Drawing.Point(976, 78);
            this.pnlTransparencySlider.Name = "pnlTransparencySlider";
            this.pnlTransparencySlider.Size = new System.Drawing.Size(42, 356);
            this.pnlTransparencySlider.TabIndex = 3;
            this.pnlTransparencySlider.TabStop = true;
            // 
            // pnlLimitSlider
            // 
            this.pnlLimitSlider.Location = new System.Drawing.Point(871, 78);
            this.pnlLimitSlider.Name = "pnlLimitSlider";
            this.pnlLimitSlider.Size = new System.Drawing.Size(42, 356);
            this.pnlLimitSlider.TabIndex = 1;
            this.pnlLimitSlider.TabStop = true;
            // 
            // lblLimits
            // 
            this.lblLimits.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblLimits.Location = new System.Drawing.Point(852, 41);
            this.lblLimits.Name = "lblLimits";
            this.lblLimits.Size = new System.Drawing.Size(79, 33);
            this.lblLimits.TabIndex = 10;
            this.lblLimits.Text = "Limits";
            this.lblLimits.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlSpectrum
            // 
            this.pnlSpectrum.Location = new System.Drawing.Point(6, 80);
            this.pnlSpectrum.Name = "pnlSpectrum";
            this.pnlSpectrum.Size = new System.Drawing.Size(819, 390);
            this.pnlSpectrum.TabIndex = 5;
            // 
            // chkShowFreq
            // 
            this.chkShowFreq.AutoSize = true;
            this.chkShowFreq.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.chkShowFreq.Location = new System.Drawing.Point(6, 5);
            this.chkShowFreq.Name = "chkShowFreq";
            this.chkShowFreq.Size = new System.Drawing.Size(393, 29);
            this.chkShowFreq.TabIndex = 6;
            this.chkShowFreq.Text = "Display frequency specific motion contours";
            this.chkShowFreq.UseVisualStyleBackColor = true;
            this.chkShowFreq.CheckedChanged += new System.EventHandler(this.chkShowFreq_CheckedChanged);
            // 
            // lblFreq
            // 
            this.lblFreq.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblFreq.Location = new System.Drawing.Point(337, 43);
            this.lblFreq.Name = "lblFreq";
            this.lblFreq.Size = new System.Drawing.Size(349, 34);
            this.lblFreq.TabIndex = 8;
            this.lblFreq.Text = "Frequency of Interest:";
            this.lblFreq.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlFreq
            // 
            this.pnlFreq.Location = new System.Drawing.Point(692, 42);
            this.pnlFreq.Name = "pnlFreq";
            this.pnlFreq.Size = new System.Drawing.Size(133, 33);
            this.pnlFreq.TabIndex = 7;
            // 
            // cmbHdrFreq
            // 
            this.cmbHdrFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbHdrFreq.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.cmbHdrFreq.FormattingEnabled = true;
            this.cmbHdrFreq.Location = new System.Drawing.Point(692, 42);
            this.cmbHdrFreq.Name = "cmbHdrFreq";
            this.cmbHdrFreq.Size = new System.Drawing.Size(130, 33);
            this.cmbHdrFreq.TabIndex = 31;
            this.cmbHdrFreq.SelectedIndexChanged += new System.EventHandler(this.cmbHdrFreq_SelectedIndexChanged);
            // 
            // chkAutoscale
            // 
            this.chkAutoscale.AutoSize = true;
            this.chkAutoscale.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.chkAutoscale.Location = new System.Drawing.Point(529, 5);
            this.chkAutoscale.Name = "chkAutoscale";
            this.chkAutoscale.Size = new System.Drawing.Size(113, 29);
            this.chkAutoscale.TabIndex = 0;
            this.chkAutoscale.Text = "Autoscale";
            this.chkAutoscale.UseVisualStyleBackColor = true;
            this.chkAutoscale.CheckedChanged += new System.EventHandler(this.chkAutoscale_CheckedChanged);
            // 
            // grpMode
            // 
            this.grpMode.Controls.Add(this.label1);
            this.grpMode.Controls.Add(this.cmbPalette);
            this.grpMode.Location = new System.Drawing.Point(831, 440);
            this.grpMode.Name = "grpMode";
            this.grpMode.Size = new System.Drawing.Size(230, 74);
            this.grpMode.TabIndex = 4;
            this.grpMode.TabStop = false;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.label1.Location = new System.Drawing.Point(44, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(142, 20);
            this.label1.TabIndex = 9;
            this.label1.Text = "Palette:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cmbPalette
            // 
            this.cmbPalette.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPalette.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.cmbPalette.FormattingEnabled = true;
            this.cmbPalette.Location = new System.Drawing.Point(6, 35);
            this.cmbPalette.Name = "cmbPalette";
            this.cmbPalette.Size = new System.Drawing.Size(217, 33);
            this.cmbPalette.TabIndex = 0;
            this.cmbPalette.SelectedIndexChanged += new System.EventHandler(this.cmbPalette_SelectedIndexChanged);
            // 
            // lblMode
            // 
            this.lblMode.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblMode.Location = new System.Drawing.Point(18, 39);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new System.Drawing.Size(102, 34);
            this.lblMode.TabIndex = 13;
            this.lblMode.Text = "Spectrum:";
            this.lblMode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbMode
            // 
            this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMode.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.cmbMode.FormattingEnabled = true;
            this.cmbMode.Items.AddRange(new object[] {
            "Average",
            "Peak"});
            this.cmbMode.Location = new System.Drawing.Point(123, 41);
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.Size = new System.Drawing.Size(109, 33);
            this.cmbMode.TabIndex = 10;
            this.cmbMode.SelectedIndexChanged += new System.EventHandler(this.cmbMode_SelectedIndexChanged);
            // 
            // lblDefRegs
            // 
            this.lblDefRegs.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblDefRegs.Location = new System.Drawing.Point(234, 483);
            this.lblDefRegs.Name = "lblDefRegs";
            this.lblDefRegs.Size = new System.Drawing.Size(378, 28);
            this.lblDefRegs.TabIndex = 18;
            this.lblDefRegs.Text = "Define Regions for Spectrum Calculations:";
            this.lblDefRegs.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnDefRegs
            // 
            this.btnDefRegs.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.btnDefRegs.Location = new System.Drawing.Point(619, 482);
            this.btnDefRegs.Name = "btnDefRegs";
            this.btnDefRegs.Size = new System.Drawing.Size(36, 31);
            this.btnDefRegs.TabIndex = 19;
            this.btnDefRegs.Text = "...";
            this.btnDefRegs.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnDefRegs.UseVisualStyleBackColor = true;
            this.btnDefRegs.Click += new System.EventHandler(this.btnDefRegs_Click);
            // 
            // MotionMapPrefsControl_Uncal
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(1066, 526);
            this.Controls.Add(this.cmbHdrFreq);
            this.Controls.Add(this.btnDefRegs);
            this.Controls.Add(this.lblDefRegs);
            this.Controls.Add(this.cmbMode);
            this.Controls.Add(this.lblMode);
            this.Controls.Add(this.lblTransparency);
            this.Controls.Add(this.grpMode);
            this.Controls.Add(this.pnlTransparencySlider);
            this.Controls.Add(this.chkAutoscale);
            this.Controls.Add(this.pnlLimitSlider);
            this.Controls.Add(this.pnlFreq);
            this.Controls.Add(this.lblFreq);
            this.Controls.Add(this.chkShowFreq);
            this.Controls.Add(this.pnlSpectrum);
            this.Controls.Add(this.lblLimits);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MotionMapPrefsControl_Uncal";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Motion Map";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MotionMapPrefsControl_FormClosing);
            this.Shown += new System.EventHandler(this.MotionMapPrefsControl_Shown);
            this.VisibleChanged += new System.EventHandler(this.MotionMapPrefsControl_VisibleChanged);
            this.grpMode.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
