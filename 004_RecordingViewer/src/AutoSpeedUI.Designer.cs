namespace RecordingViewer
{
    partial class AutoSpeedUI
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.panelInputs = new System.Windows.Forms.Panel();
            this.textBoxTurningSpeedRPM = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxSpeedCalcTime = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.buttonCalculateSpeed = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.listViewObjects = new System.Windows.Forms.ListView();
            this.label26 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.textBoxResolution = new System.Windows.Forms.TextBox();
            this.textBoxLowLimit = new System.Windows.Forms.TextBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label11 = new System.Windows.Forms.Label();
            this.buttonFindObjects = new System.Windows.Forms.Button();
            this.textBoxObjSegTime = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxDirection = new System.Windows.Forms.ComboBox();
            this.label17 = new System.Windows.Forms.Label();
            this.panelTransSlider = new System.Windows.Forms.Panel();
            this.panelInputLabel = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.tabControlPlots = new System.Windows.Forms.TabControl();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.spectrumPlotSimple1 = new QUAVIREX.Shared.Controls.SpectrumPlotSimple();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.panelWaveformPlots = new System.Windows.Forms.Panel();
            this.waveformPlotSimple1 = new QUAVIREX.Shared.Controls.WaveformPlotSimple();
            this.panel6 = new System.Windows.Forms.Panel();
            this.tabControlImage = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.panelImageControl = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelInputs.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelInputLabel.SuspendLayout();
            this.tabControlPlots.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.panelWaveformPlots.SuspendLayout();
            this.tabControlImage.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panelImageControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContainer.Panel1.Controls.Add(this.panelInputs);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContainer.Panel2.Controls.Add(this.tabControlPlots);
            this.splitContainer.Panel2.Controls.Add(this.tabControlImage);
            this.splitContainer.Size = new System.Drawing.Size(1026, 859);
            this.splitContainer.SplitterDistance = 230;
            this.splitContainer.TabIndex = 0;
            // 
            // panelInputs
            // 
            this.panelInputs.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelInputs.Controls.Add(this.textBoxTurningSpeedRPM);
            this.panelInputs.Controls.Add(this.label5);
            this.panelInputs.Controls.Add(this.textBoxSpeedCalcTime);
            this.panelInputs.Controls.Add(this.label6);
            this.panelInputs.Controls.Add(this.buttonCalculateSpeed);
            this.panelInputs.Controls.Add(this.panel2);
            this.panelInputs.Controls.Add(this.listViewObjects);
            this.panelInputs.Controls.Add(this.label26);
            this.panelInputs.Controls.Add(this.label25);
            this.panelInputs.Controls.Add(this.textBoxResolution);
            this.panelInputs.Controls.Add(this.textBoxLowLimit);
            this.panelInputs.Controls.Add(this.panel4);
            this.panelInputs.Controls.Add(this.buttonFindObjects);
            this.panelInputs.Controls.Add(this.textBoxObjSegTime);
            this.panelInputs.Controls.Add(this.label3);
            this.panelInputs.Controls.Add(this.panel1);
            this.panelInputs.Controls.Add(this.comboBoxDirection);
            this.panelInputs.Controls.Add(this.label17);
            this.panelInputs.Controls.Add(this.panelTransSlider);
            this.panelInputs.Controls.Add(this.panelInputLabel);
            this.panelInputs.Location = new System.Drawing.Point(0, 0);
            this.panelInputs.Name = "panelInputs";
            this.panelInputs.Size = new System.Drawing.Size(228, 921);
            this.panelInputs.TabIndex = 3;
            // 
            // textBoxTurningSpeedRPM
            // 
            this.textBoxTurningSpeedRPM.Location = new System.Drawing.Point(128, 369);
            this.textBoxTurningSpeedRPM.Name = "textBoxTurningSpeedRPM";
            this.textBoxTurningSpeedRPM.ReadOnly = true;
            this.textBoxTurningSpeedRPM.Size = new System.Drawing.Size(85, 20);
            this.textBoxTurningSpeedRPM.TabIndex = 241;
            this.textBoxTurningSpeedRPM.Text = "0";
            this.textBoxTurningSpeedRPM.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 372);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(113, 13);
            this.label5.TabIndex = 240;
            this.label5.Text = "Turning Speed (RPM):";
            // 
            // textBoxSpeedCalcTime
            // 
            this.textBoxSpeedCalcTime.Location = new System.Drawing.Point(129, 337);
            this.textBoxSpeedCalcTime.Name = "textBoxSpeedCalcTime";
            this.textBoxSpeedCalcTime.ReadOnly = true;
            this.textBoxSpeedCalcTime.Size = new System.Drawing.Size(85, 20);
            this.textBoxSpeedCalcTime.TabIndex = 239;
            this.textBoxSpeedCalcTime.Text = "0";
            this.textBoxSpeedCalcTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 340);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(88, 13);
            this.label6.TabIndex = 238;
            this.label6.Text = "Calculation Time:";
            // 
            // buttonCalculateSpeed
            // 
            this.buttonCalculateSpeed.Location = new System.Drawing.Point(68, 395);
            this.buttonCalculateSpeed.Name = "buttonCalculateSpeed";
            this.buttonCalculateSpeed.Size = new System.Drawing.Size(66, 22);
            this.buttonCalculateSpeed.TabIndex = 237;
            this.buttonCalculateSpeed.Text = "Calculate";
            this.buttonCalculateSpeed.UseVisualStyleBackColor = true;
            this.buttonCalculateSpeed.Click += new System.EventHandler(this.buttonCalculateSpeed_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel2.Controls.Add(this.label2);
            this.panel2.Location = new System.Drawing.Point(0, 304);
            this.panel2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(228, 25);
            this.panel2.TabIndex = 236;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label2.Location = new System.Drawing.Point(5, 5);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(174, 20);
            this.label2.TabIndex = 57;
            this.label2.Text = "Estimate Turning Speed";
            // 
            // listViewObjects
            // 
            this.listViewObjects.HideSelection = false;
            this.listViewObjects.Location = new System.Drawing.Point(6, 203);
            this.listViewObjects.MultiSelect = false;
            this.listViewObjects.Name = "listViewObjects";
            this.listViewObjects.Size = new System.Drawing.Size(176, 93);
            this.listViewObjects.TabIndex = 235;
            this.listViewObjects.UseCompatibleStateImageBehavior = false;
            this.listViewObjects.ItemActivate += new System.EventHandler(this.listViewObjects_ItemActivate);
            this.listViewObjects.SelectedIndexChanged += new System.EventHandler(this.listViewObjects_SelectedIndexChanged);
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(126, 761);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(54, 13);
            this.label26.TabIndex = 233;
            this.label26.Text = "Res. (Hz);";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(5, 760);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(76, 13);
            this.label25.TabIndex = 232;
            this.label25.Text = "Low Limit (Hz):";
            // 
            // textBoxResolution
            // 
            this.textBoxResolution.Location = new System.Drawing.Point(186, 757);
            this.textBoxResolution.Name = "textBoxResolution";
            this.textBoxResolution.ReadOnly = true;
            this.textBoxResolution.Size = new System.Drawing.Size(37, 20);
            this.textBoxResolution.TabIndex = 231;
            this.textBoxResolution.Text = "0";
            this.textBoxResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxLowLimit
            // 
            this.textBoxLowLimit.Location = new System.Drawing.Point(87, 758);
            this.textBoxLowLimit.Name = "textBoxLowLimit";
            this.textBoxLowLimit.Size = new System.Drawing.Size(38, 20);
            this.textBoxLowLimit.TabIndex = 230;
            this.textBoxLowLimit.Text = "1";
            this.textBoxLowLimit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel4.Controls.Add(this.label11);
            this.panel4.Location = new System.Drawing.Point(0, 730);
            this.panel4.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(228, 25);
            this.panel4.TabIndex = 214;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label11.Location = new System.Drawing.Point(5, 5);
            this.label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(165, 20);
            this.label11.TabIndex = 57;
            this.label11.Text = "Algorithm Parameters";
            // 
            // buttonFindObjects
            // 
            this.buttonFindObjects.Location = new System.Drawing.Point(8, 175);
            this.buttonFindObjects.Name = "buttonFindObjects";
            this.buttonFindObjects.Size = new System.Drawing.Size(66, 22);
            this.buttonFindObjects.TabIndex = 209;
            this.buttonFindObjects.Text = "Find";
            this.buttonFindObjects.UseVisualStyleBackColor = true;
            this.buttonFindObjects.Click += new System.EventHandler(this.buttonFindObjects_Click);
            // 
            // textBoxObjSegTime
            // 
            this.textBoxObjSegTime.Location = new System.Drawing.Point(97, 143);
            this.textBoxObjSegTime.Name = "textBoxObjSegTime";
            this.textBoxObjSegTime.ReadOnly = true;
            this.textBoxObjSegTime.Size = new System.Drawing.Size(85, 20);
            this.textBoxObjSegTime.TabIndex = 208;
            this.textBoxObjSegTime.Text = "0";
            this.textBoxObjSegTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 146);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 13);
            this.label3.TabIndex = 207;
            this.label3.Text = "Calculation Time:";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(0, 110);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(228, 25);
            this.panel1.TabIndex = 205;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.Location = new System.Drawing.Point(5, 5);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 20);
            this.label1.TabIndex = 57;
            this.label1.Text = "Segmented Objects";
            // 
            // comboBoxDirection
            // 
            this.comboBoxDirection.FormattingEnabled = true;
            this.comboBoxDirection.Items.AddRange(new object[] {
            "All",
            "X",
            "Y"});
            this.comboBoxDirection.Location = new System.Drawing.Point(128, 30);
            this.comboBoxDirection.Name = "comboBoxDirection";
            this.comboBoxDirection.Size = new System.Drawing.Size(86, 21);
            this.comboBoxDirection.TabIndex = 186;
            this.comboBoxDirection.SelectedIndexChanged += new System.EventHandler(this.comboBoxDirection_SelectedIndexChanged);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(6, 33);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(52, 13);
            this.label17.TabIndex = 185;
            this.label17.Text = "Direction:";
            // 
            // panelTransSlider
            // 
            this.panelTransSlider.Location = new System.Drawing.Point(189, 135);
            this.panelTransSlider.Name = "panelTransSlider";
            this.panelTransSlider.Size = new System.Drawing.Size(25, 161);
            this.panelTransSlider.TabIndex = 172;
            // 
            // panelInputLabel
            // 
            this.panelInputLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelInputLabel.Controls.Add(this.label4);
            this.panelInputLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelInputLabel.Location = new System.Drawing.Point(0, 0);
            this.panelInputLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelInputLabel.Name = "panelInputLabel";
            this.panelInputLabel.Size = new System.Drawing.Size(228, 25);
            this.panelInputLabel.TabIndex = 83;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label4.Location = new System.Drawing.Point(4, 2);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(143, 20);
            this.label4.TabIndex = 57;
            this.label4.Text = "Measurement Type";
            // 
            // tabControlPlots
            // 
            this.tabControlPlots.Controls.Add(this.tabPage4);
            this.tabControlPlots.Controls.Add(this.tabPage3);
            this.tabControlPlots.Location = new System.Drawing.Point(3, 609);
            this.tabControlPlots.Name = "tabControlPlots";
            this.tabControlPlots.SelectedIndex = 0;
            this.tabControlPlots.Size = new System.Drawing.Size(777, 242);
            this.tabControlPlots.TabIndex = 168;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.spectrumPlotSimple1);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(769, 216);
            this.tabPage4.TabIndex = 1;
            this.tabPage4.Text = "Spectrum";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // spectrumPlotSimple1
            // 
            this.spectrumPlotSimple1.Location = new System.Drawing.Point(6, 6);
            this.spectrumPlotSimple1.Name = "spectrumPlotSimple1";
            this.spectrumPlotSimple1.Size = new System.Drawing.Size(757, 204);
            this.spectrumPlotSimple1.TabIndex = 0;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.panelWaveformPlots);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(769, 216);
            this.tabPage3.TabIndex = 0;
            this.tabPage3.Text = "Waveform";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // panelWaveformPlots
            // 
            this.panelWaveformPlots.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelWaveformPlots.Controls.Add(this.waveformPlotSimple1);
            this.panelWaveformPlots.Controls.Add(this.panel6);
            this.panelWaveformPlots.Location = new System.Drawing.Point(3, 4);
            this.panelWaveformPlots.Name = "panelWaveformPlots";
            this.panelWaveformPlots.Size = new System.Drawing.Size(756, 212);
            this.panelWaveformPlots.TabIndex = 4;
            // 
            // waveformPlotSimple1
            // 
            this.waveformPlotSimple1.Location = new System.Drawing.Point(3, 2);
            this.waveformPlotSimple1.Name = "waveformPlotSimple1";
            this.waveformPlotSimple1.Size = new System.Drawing.Size(757, 204);
            this.waveformPlotSimple1.TabIndex = 168;
            this.waveformPlotSimple1.Load += new System.EventHandler(this.waveformPlotSimple1_Load);
            // 
            // panel6
            // 
            this.panel6.Location = new System.Drawing.Point(0, 590);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(754, 149);
            this.panel6.TabIndex = 167;
            // 
            // tabControlImage
            // 
            this.tabControlImage.Controls.Add(this.tabPage1);
            this.tabControlImage.Controls.Add(this.tabPage2);
            this.tabControlImage.Location = new System.Drawing.Point(3, 3);
            this.tabControlImage.Name = "tabControlImage";
            this.tabControlImage.SelectedIndex = 0;
            this.tabControlImage.Size = new System.Drawing.Size(777, 600);
            this.tabControlImage.TabIndex = 208;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.panelImageControl);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(769, 574);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Image";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // panelImageControl
            // 
            this.panelImageControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImageControl.Controls.Add(this.panel3);
            this.panelImageControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelImageControl.Location = new System.Drawing.Point(3, 3);
            this.panelImageControl.Name = "panelImageControl";
            this.panelImageControl.Size = new System.Drawing.Size(763, 568);
            this.panelImageControl.TabIndex = 3;
            this.panelImageControl.Resize += new System.EventHandler(this.panelImageControl_Resize);
            // 
            // panel3
            // 
            this.panel3.Location = new System.Drawing.Point(0, 590);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(754, 149);
            this.panel3.TabIndex = 167;
            // 
            // tabPage2
            // 
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(769, 574);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Features";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // AutoSpeedUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(1026, 859);
            this.Controls.Add(this.splitContainer);
            this.MinimumSize = new System.Drawing.Size(500, 500);
            this.Name = "AutoSpeedUI";
            this.Text = "Automatic Speed Estimation";
            this.VisibleChanged += new System.EventHandler(this.MotionMap_VisibleChanged);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panelInputs.ResumeLayout(false);
            this.panelInputs.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelInputLabel.ResumeLayout(false);
            this.panelInputLabel.PerformLayout();
            this.tabControlPlots.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.panelWaveformPlots.ResumeLayout(false);
            this.tabControlImage.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.panelImageControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.Panel panelInputs;
        private System.Windows.Forms.Panel panelInputLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panelImageControl;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panelTransSlider;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ComboBox comboBoxDirection;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonFindObjects;
        private System.Windows.Forms.TextBox textBoxObjSegTime;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Panel panelWaveformPlots;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox textBoxResolution;
        private System.Windows.Forms.TextBox textBoxLowLimit;
        private System.Windows.Forms.TabControl tabControlImage;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ListView listViewObjects;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonCalculateSpeed;
        private System.Windows.Forms.TabControl tabControlPlots;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabPage tabPage4;
        private QUAVIREX.Shared.Controls.WaveformPlotSimple waveformPlotSimple1;
        private QUAVIREX.Shared.Controls.SpectrumPlotSimple spectrumPlotSimple1;
        private System.Windows.Forms.TextBox textBoxSpeedCalcTime;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBoxTurningSpeedRPM;
        private System.Windows.Forms.Label label5;
    }
}
