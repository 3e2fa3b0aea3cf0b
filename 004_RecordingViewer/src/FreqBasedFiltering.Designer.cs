namespace RecordingViewer;

partial class FreqBasedFiltering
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

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        this.splitContainer = new System.Windows.Forms.SplitContainer();
        this.panelOutput = new System.Windows.Forms.Panel();
        this.label3 = new System.Windows.Forms.Label();
        this.textBoxOutputFile = new System.Windows.Forms.TextBox();
        this.buttonSave = new System.Windows.Forms.Button();
        this.panel3 = new System.Windows.Forms.Panel();
        this.label10 = new System.Windows.Forms.Label();
        this.panelWfrmDisplay = new System.Windows.Forms.Panel();
        this.buttonDown = new System.Windows.Forms.Button();
        this.buttonUp = new System.Windows.Forms.Button();
        this.buttonRight = new System.Windows.Forms.Button();
        this.buttonLeft = new System.Windows.Forms.Button();
        this.textBoxWfrmY = new System.Windows.Forms.TextBox();
        this.textBoxWfrmX = new System.Windows.Forms.TextBox();
        this.label5 = new System.Windows.Forms.Label();
        this.label7 = new System.Windows.Forms.Label();
        this.buttonDisplayWfrm = new System.Windows.Forms.Button();
        this.panel2 = new System.Windows.Forms.Panel();
        this.label8 = new System.Windows.Forms.Label();
        this.panelPlaybackControls = new System.Windows.Forms.Panel();
        this.labelPlaybackPosition = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.textBoxPlaybackSpeed = new System.Windows.Forms.TextBox();
        this.label1 = new System.Windows.Forms.Label();
        this.buttonRestart = new System.Windows.Forms.Button();
        this.buttonPause = new System.Windows.Forms.Button();
        this.buttonPlay = new System.Windows.Forms.Button();
        this.panelPlaybackControlsLabel = new System.Windows.Forms.Panel();
        this.label6 = new System.Windows.Forms.Label();
        this.panelInputs = new System.Windows.Forms.Panel();
        this.textFilterWidth = new System.Windows.Forms.TextBox();
        this.label9 = new System.Windows.Forms.Label();
        this.comboFilterType = new System.Windows.Forms.ComboBox();
        this.textBoxFilterFreq = new System.Windows.Forms.TextBox();
        this.textBoxAmpFactor = new System.Windows.Forms.TextBox();
        this.labelFilterFreq = new System.Windows.Forms.Label();
        this.label14 = new System.Windows.Forms.Label();
        this.label12 = new System.Windows.Forms.Label();
        this.buttonRecalculate = new System.Windows.Forms.Button();
        this.panelInputLabel = new System.Windows.Forms.Panel();
        this.label4 = new System.Windows.Forms.Label();
        this.panelImageControl = new System.Windows.Forms.Panel();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
        this.splitContainer.Panel1.SuspendLayout();
        this.splitContainer.Panel2.SuspendLayout();
        this.splitContainer.SuspendLayout();
        this.panelOutput.SuspendLayout();
        this.panel3.SuspendLayout();
        this.panelWfrmDisplay.SuspendLayout();
        this.panel2.SuspendLayout();
        this.panelPlaybackControls.SuspendLayout();
        this.panelPlaybackControlsLabel.SuspendLayout();
        this.panelInputs.SuspendLayout();
        this.panelInputLabel.SuspendLayout();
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
        this.splitContainer.Panel1.Controls.Add(this.panelOutput);
        this.splitContainer.Panel1.Controls.Add(this.panelWfrmDisplay);
        this.splitContainer.Panel1.Controls.Add(this.panelPlaybackControls);
        this.splitContainer.Panel1.Controls.Add(this.panelInputs);
        // 
        // splitContainer.Panel2
        // 
        this.splitContainer.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.splitContainer.Panel2.Controls.Add(this.panelImageControl);
        this.splitContainer.Size = new System.Drawing.Size(984, 775);
        this.splitContainer.SplitterDistance = 300;
        this.splitContainer.TabIndex = 0;
        // 
        // panelOutput
        // 
        this.panelOutput.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.panelOutput.Controls.Add(this.label3);
        this.panelOutput.Controls.Add(this.textBoxOutputFile);
        this.panelOutput.Controls.Add(this.buttonSave);
        this.panelOutput.Controls.Add(this.panel3);
        this.panelOutput.Location = new System.Drawing.Point(2, 399);
        this.panelOutput.Name = "panelOutput";
        this.panelOutput.Size = new System.Drawing.Size(297, 118);
        this.panelOutput.TabIndex = 116;
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(15, 47);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(52, 13);
        this.label3.TabIndex = 109;
        this.label3.Text = "Filename:";
        // 
        // textBoxOutputFile
        // 
        this.textBoxOutputFile.Location = new System.Drawing.Point(86, 44);
        this.textBoxOutputFile.Name = "textBoxOutputFile";
        this.textBoxOutputFile.Size = new System.Drawing.Size(190, 20);
        this.textBoxOutputFile.TabIndex = 108;
        this.textBoxOutputFile.Text = "?";
        this.textBoxOutputFile.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        // 
        // buttonSave
        // 
        this.buttonSave.Location = new System.Drawing.Point(212, 82);
        this.buttonSave.Name = "buttonSave";
        this.buttonSave.Size = new System.Drawing.Size(65, 23);
        this.buttonSave.TabIndex = 89;
        this.buttonSave.Text = "Save";
        this.buttonSave.UseVisualStyleBackColor = true;
        this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
        // 
        // panel3
        // 
        this.panel3.BackColor = System.Drawing.SystemColors.ControlLight;
        this.panel3.Controls.Add(this.label10);
        this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
        this.panel3.Location = new System.Drawing.Point(0, 0);
        this.panel3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        this.panel3.Name = "panel3";
        this.panel3.Size = new System.Drawing.Size(297, 25);
        this.panel3.TabIndex = 83;
        // 
        // label10
        // 
        this.label10.AutoSize = true;
        this.label10.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label10.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
        this.label10.Location = new System.Drawing.Point(4, 2);
        this.label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.label10.Name = "label10";
        this.label10.Size = new System.Drawing.Size(87, 20);
        this.label10.TabIndex = 57;
        this.label10.Text = "Output File";
        // 
        // panelWfrmDisplay
        // 
        this.panelWfrmDisplay.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.panelWfrmDisplay.Controls.Add(this.buttonDown);
        this.panelWfrmDisplay.Controls.Add(this.buttonUp);
        this.panelWfrmDisplay.Controls.Add(this.buttonRight);
        this.panelWfrmDisplay.Controls.Add(this.buttonLeft);
        this.panelWfrmDisplay.Controls.Add(this.textBoxWfrmY);
        this.panelWfrmDisplay.Controls.Add(this.textBoxWfrmX);
        this.panelWfrmDisplay.Controls.Add(this.label5);
        this.panelWfrmDisplay.Controls.Add(this.label7);
        this.panelWfrmDisplay.Controls.Add(this.buttonDisplayWfrm);
        this.panelWfrmDisplay.Controls.Add(this.panel2);
        this.panelWfrmDisplay.Location = new System.Drawing.Point(2, 282);
        this.panelWfrmDisplay.Name = "panelWfrmDisplay";
        this.panelWfrmDisplay.Size = new System.Drawing.Size(297, 118);
        this.panelWfrmDisplay.TabIndex = 111;
        // 
        // buttonDown
        // 
        this.buttonDown.Location = new System.Drawing.Point(124, 75);
        this.buttonDown.Name = "buttonDown";
        this.buttonDown.Size = new System.Drawing.Size(23, 23);
        this.buttonDown.TabIndex = 114;
        this.buttonDown.Text = "D";
        this.buttonDown.UseVisualStyleBackColor = true;
        this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
        // 
        // buttonUp
        // 
        this.buttonUp.Location = new System.Drawing.Point(123, 44);
        this.buttonUp.Name = "buttonUp";
        this.buttonUp.Size = new System.Drawing.Size(23, 23);
        this.buttonUp.TabIndex = 113;
        this.buttonUp.Text = "U";
        this.buttonUp.UseVisualStyleBackColor = true;
        this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
        // 
        // buttonRight
        // 
        this.buttonRight.Location = new System.Drawing.Point(149, 59);
        this.buttonRight.Name = "buttonRight";
        this.buttonRight.Size = new System.Drawing.Size(23, 23);
        this.buttonRight.TabIndex = 112;
        this.buttonRight.Text = "R";
        this.buttonRight.UseVisualStyleBackColor = true;
        this.buttonRight.Click += new System.EventHandler(this.buttonRight_Click);
        // 
        // buttonLeft
        // 
        this.buttonLeft.Location = new System.Drawing.Point(98, 62);
        this.buttonLeft.Name = "buttonLeft";
        this.buttonLeft.Size = new System.Drawing.Size(23, 23);
        this.buttonLeft.TabIndex = 111;
        this.buttonLeft.Text = "L";
        this.buttonLeft.UseVisualStyleBackColor = true;
        this.buttonLeft.Click += new System.EventHandler(this.buttonLeft_Click);
        // 
        // textBoxWfrmY
        // 
        this.textBoxWfrmY.Location = new System.Drawing.Point(43, 78);
        this.textBoxWfrmY.Name = "textBoxWfrmY";
        this.textBoxWfrmY.Size = new System.Drawing.Size(42, 20);
        this.textBoxWfrmY.TabIndex = 110;
        this.textBoxWfrmY.Text = "0";
        this.textBoxWfrmY.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        this.textBoxWfrmY.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxWfrmY_KeyPress);
        this.textBoxWfrmY.Leave += new System.EventHandler(this.textBoxWfrmY_Leave);
        // 
        // textBoxWfrmX
        // 
        this.textBoxWfrmX.Location = new System.Drawing.Point(43, 44);
        this.textBoxWfrmX.Name = "textBoxWfrmX";
        this.textBoxWfrmX.Size = new System.Drawing.Size(42, 20);
        this.textBoxWfrmX.TabIndex = 109;
        this.textBoxWfrmX.Text = "0";
        this.textBoxWfrmX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        this.textBoxWfrmX.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxWfrmX_KeyPress);
        this.textBoxWfrmX.Leave += new System.EventHandler(this.textBoxWfrmX_Leave);
        // 
        // label5
        // 
        this.label5.AutoSize = true;
        this.label5.Location = new System.Drawing.Point(14, 82);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(17, 13);
        this.label5.TabIndex = 108;
        this.label5.Text = "Y:";
        // 
        // label7
        // 
        this.label7.AutoSize = true;
        this.label7.Location = new System.Drawing.Point(14, 48);
        this.label7.Name = "label7";
        this.label7.Size = new System.Drawing.Size(17, 13);
        this.label7.TabIndex = 102;
        this.label7.Text = "X:";
        // 
        // buttonDisplayWfrm
        // 
        this.buttonDisplayWfrm.Location = new System.Drawing.Point(187, 59);
        this.buttonDisplayWfrm.Name = "buttonDisplayWfrm";
        this.buttonDisplayWfrm.Size = new System.Drawing.Size(65, 23);
        this.buttonDisplayWfrm.TabIndex = 89;
        this.buttonDisplayWfrm.Text = "Display";
        this.buttonDisplayWfrm.UseVisualStyleBackColor = true;
        this.buttonDisplayWfrm.Click += new System.EventHandler(this.buttonDisplayWfrm_Click);
        // 
        // panel2
        // 
        this.panel2.BackColor = System.Drawing.SystemColors.ControlLight;
        this.panel2.Controls.Add(this.label8);
        this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
        this.panel2.Location = new System.Drawing.Point(0, 0);
        this.panel2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        this.panel2.Name = "panel2";
        this.panel2.Size = new System.Drawing.Size(297, 25);
        this.panel2.TabIndex = 83;
        // 
        // label8
        // 
        this.label8.AutoSize = true;
        this.label8.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label8.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
        this.label8.Location = new System.Drawing.Point(4, 2);
        this.label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.label8.Name = "label8";
        this.label8.Size = new System.Drawing.Size(139, 20);
        this.label8.TabIndex = 57;
        this.label8.Text = "Filtered Waveform";
        // 
        // panelPlaybackControls
        // 
        this.panelPlaybackControls.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.panelPlaybackControls.Controls.Add(this.labelPlaybackPosition);
        this.panelPlaybackControls.Controls.Add(this.label2);
        this.panelPlaybackControls.Controls.Add(this.textBoxPlaybackSpeed);
        this.panelPlaybackControls.Controls.Add(this.label1);
        this.panelPlaybackControls.Controls.Add(this.buttonRestart);
        this.panelPlaybackControls.Controls.Add(this.buttonPause);
        this.panelPlaybackControls.Controls.Add(this.buttonPlay);
        this.panelPlaybackControls.Controls.Add(this.panelPlaybackControlsLabel);
        this.panelPlaybackControls.Location = new System.Drawing.Point(1, 151);
        this.panelPlaybackControls.Name = "panelPlaybackControls";
        this.panelPlaybackControls.Size = new System.Drawing.Size(297, 132);
        this.panelPlaybackControls.TabIndex = 4;
        // 
        // labelPlaybackPosition
        // 
        this.labelPlaybackPosition.AutoSize = true;
        this.labelPlaybackPosition.Location = new System.Drawing.Point(249, 68);
        this.labelPlaybackPosition.Name = "labelPlaybackPosition";
        this.labelPlaybackPosition.Size = new System.Drawing.Size(13, 13);
        this.labelPlaybackPosition.TabIndex = 109;
        this.labelPlaybackPosition.Text = "0";
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(14, 68);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(41, 13);
        this.label2.TabIndex = 108;
        this.label2.Text = "Speed:";
        // 
        // textBoxPlaybackSpeed
        // 
        this.textBoxPlaybackSpeed.Enabled = false;
        this.textBoxPlaybackSpeed.Location = new System.Drawing.Point(142, 39);
        this.textBoxPlaybackSpeed.Name = "textBoxPlaybackSpeed";
        this.textBoxPlaybackSpeed.Size = new System.Drawing.Size(123, 20);
        this.textBoxPlaybackSpeed.TabIndex = 107;
        this.textBoxPlaybackSpeed.Text = "?";
        this.textBoxPlaybackSpeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(14, 43);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(41, 13);
        this.label1.TabIndex = 102;
        this.label1.Text = "Speed:";
        // 
        // buttonRestart
        // 
        this.buttonRestart.Location = new System.Drawing.Point(212, 96);
        this.buttonRestart.Name = "buttonRestart";
        this.buttonRestart.Size = new System.Drawing.Size(65, 23);
        this.buttonRestart.TabIndex = 89;
        this.buttonRestart.Text = "Restart";
        this.buttonRestart.UseVisualStyleBackColor = true;
        // 
        // buttonPause
        // 
        this.buttonPause.Location = new System.Drawing.Point(113, 96);
        this.buttonPause.Name = "buttonPause";
        this.buttonPause.Size = new System.Drawing.Size(65, 23);
        this.buttonPause.TabIndex = 88;
        this.buttonPause.Text = "Pause";
        this.buttonPause.UseVisualStyleBackColor = true;
        this.buttonPause.Click += new System.EventHandler(this.buttonPause_Click);
        // 
        // buttonPlay
        // 
        this.buttonPlay.Location = new System.Drawing.Point(17, 96);
        this.buttonPlay.Name = "buttonPlay";
        this.buttonPlay.Size = new System.Drawing.Size(65, 23);
        this.buttonPlay.TabIndex = 87;
        this.buttonPlay.Text = "Play";
        this.buttonPlay.UseVisualStyleBackColor = true;
        this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click);
        // 
        // panelPlaybackControlsLabel
        // 
        this.panelPlaybackControlsLabel.BackColor = System.Drawing.SystemColors.ControlLight;
        this.panelPlaybackControlsLabel.Controls.Add(this.label6);
        this.panelPlaybackControlsLabel.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelPlaybackControlsLabel.Location = new System.Drawing.Point(0, 0);
        this.panelPlaybackControlsLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        this.panelPlaybackControlsLabel.Name = "panelPlaybackControlsLabel";
        this.panelPlaybackControlsLabel.Size = new System.Drawing.Size(297, 25);
        this.panelPlaybackControlsLabel.TabIndex = 83;
        // 
        // label6
        // 
        this.label6.AutoSize = true;
        this.label6.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label6.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
        this.label6.Location = new System.Drawing.Point(4, 2);
        this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.label6.Name = "label6";
        this.label6.Size = new System.Drawing.Size(133, 20);
        this.label6.TabIndex = 57;
        this.label6.Text = "Playback Controls";
        // 
        // panelInputs
        // 
        this.panelInputs.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.panelInputs.Controls.Add(this.textFilterWidth);
        this.panelInputs.Controls.Add(this.label9);
        this.panelInputs.Controls.Add(this.comboFilterType);
        this.panelInputs.Controls.Add(this.textBoxFilterFreq);
        this.panelInputs.Controls.Add(this.textBoxAmpFactor);
        this.panelInputs.Controls.Add(this.labelFilterFreq);
        this.panelInputs.Controls.Add(this.label14);
        this.panelInputs.Controls.Add(this.label12);
        this.panelInputs.Controls.Add(this.buttonRecalculate);
        this.panelInputs.Controls.Add(this.panelInputLabel);
        this.panelInputs.Location = new System.Drawing.Point(0, 0);
        this.panelInputs.Name = "panelInputs";
        this.panelInputs.Size = new System.Drawing.Size(298, 150);
        this.panelInputs.TabIndex = 3;
        // 
        // textFilterWidth
        // 
        this.textFilterWidth.Location = new System.Drawing.Point(102, 106);
        this.textFilterWidth.Name = "textFilterWidth";
        this.textFilterWidth.Size = new System.Drawing.Size(89, 20);
        this.textFilterWidth.TabIndex = 108;
        this.textFilterWidth.Text = "3";
        this.textFilterWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        // 
        // label9
        // 
        this.label9.AutoSize = true;
        this.label9.Location = new System.Drawing.Point(15, 110);
        this.label9.Name = "label9";
        this.label9.Size = new System.Drawing.Size(82, 13);
        this.label9.TabIndex = 107;
        this.label9.Text = "Filter Width(Hz):";
        // 
        // comboFilterType
        // 
        this.comboFilterType.FormattingEnabled = true;
        this.comboFilterType.Items.AddRange(new object[] {
        "None",
        "Bandpass",
        "Lowpass",
        "Highpass",
        "Bandstop (notch)"});
        this.comboFilterType.Location = new System.Drawing.Point(102, 56);
        this.comboFilterType.Name = "comboFilterType";
        this.comboFilterType.Size = new System.Drawing.Size(89, 21);
        this.comboFilterType.TabIndex = 106;
        // 
        // textBoxFilterFreq
        // 
        this.textBoxFilterFreq.Location = new System.Drawing.Point(102, 80);
        this.textBoxFilterFreq.Name = "textBoxFilterFreq";
        this.textBoxFilterFreq.Size = new System.Drawing.Size(89, 20);
        this.textBoxFilterFreq.TabIndex = 104;
        this.textBoxFilterFreq.Text = "20";
        this.textBoxFilterFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        // 
        // textBoxAmpFactor
        // 
        this.textBoxAmpFactor.Location = new System.Drawing.Point(102, 32);
        this.textBoxAmpFactor.Name = "textBoxAmpFactor";
        this.textBoxAmpFactor.Size = new System.Drawing.Size(89, 20);
        this.textBoxAmpFactor.TabIndex = 102;
        this.textBoxAmpFactor.Text = "10";
        this.textBoxAmpFactor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        // 
        // labelFilterFreq
        // 
        this.labelFilterFreq.AutoSize = true;
        this.labelFilterFreq.Location = new System.Drawing.Point(15, 84);
        this.labelFilterFreq.Name = "labelFilterFreq";
        this.labelFilterFreq.Size = new System.Drawing.Size(75, 13);
        this.labelFilterFreq.TabIndex = 100;
        this.labelFilterFreq.Text = "Filter Freq(Hz):";
        // 
        // label14
        // 
        this.label14.AutoSize = true;
        this.label14.Location = new System.Drawing.Point(15, 60);
        this.label14.Name = "label14";
        this.label14.Size = new System.Drawing.Size(59, 13);
        this.label14.TabIndex = 99;
        this.label14.Text = "Filter Type:";
        // 
        // label12
        // 
        this.label12.AutoSize = true;
        this.label12.Location = new System.Drawing.Point(15, 36);
        this.label12.Name = "label12";
        this.label12.Size = new System.Drawing.Size(64, 13);
        this.label12.TabIndex = 98;
        this.label12.Text = "Amp Factor:";
        // 
        // buttonRecalculate
        // 
        this.buttonRecalculate.Location = new System.Drawing.Point(201, 104);
        this.buttonRecalculate.Name = "buttonRecalculate";
        this.buttonRecalculate.Size = new System.Drawing.Size(77, 22);
        this.buttonRecalculate.TabIndex = 87;
        this.buttonRecalculate.Text = "Calculate";
        this.buttonRecalculate.UseVisualStyleBackColor = true;
        this.buttonRecalculate.Click += new System.EventHandler(this.buttonRecalculate_Click);
        // 
        // panelInputLabel
        // 
        this.panelInputLabel.BackColor = System.Drawing.SystemColors.ControlLight;
        this.panelInputLabel.Controls.Add(this.label4);
        this.panelInputLabel.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelInputLabel.Location = new System.Drawing.Point(0, 0);
        this.panelInputLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        this.panelInputLabel.Name = "panelInputLabel";
        this.panelInputLabel.Size = new System.Drawing.Size(298, 25);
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
        this.label4.Size = new System.Drawing.Size(114, 20);
        this.label4.TabIndex = 57;
        this.label4.Text = "Input Variables";
        // 
        // panelImageControl
        // 
        this.panelImageControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.panelImageControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelImageControl.Location = new System.Drawing.Point(0, 0);
        this.panelImageControl.Name = "panelImageControl";
        this.panelImageControl.Size = new System.Drawing.Size(680, 775);
        this.panelImageControl.TabIndex = 3;
        this.panelImageControl.Resize += new System.EventHandler(this.panelImageControl_Resize);
        // 
        // FreqBasedFiltering
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        this.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.ClientSize = new System.Drawing.Size(984, 775);
        this.Controls.Add(this.splitContainer);
        this.MinimumSize = new System.Drawing.Size(500, 500);
        this.Name = "FreqBasedFiltering";
        this.Text = "Filtering";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Filtering_FormClosing);
        this.splitContainer.Panel1.ResumeLayout(false);
        this.splitContainer.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
        this.splitContainer.ResumeLayout(false);
        this.panelOutput.ResumeLayout(false);
        this.panelOutput.PerformLayout();
        this.panel3.ResumeLayout(false);
        this.panel3.PerformLayout();
        this.panelWfrmDisplay.ResumeLayout(false);
        this.panelWfrmDisplay.PerformLayout();
        this.panel2.ResumeLayout(false);
        this.panel2.PerformLayout();
        this.panelPlaybackControls.ResumeLayout(false);
        this.panelPlaybackControls.PerformLayout();
        this.panelPlaybackControlsLabel.ResumeLayout(false);
        this.panelPlaybackControlsLabel.PerformLayout();
        this.panelInputs.ResumeLayout(false);
        this.panelInputs.PerformLayout();
        this.panelInputLabel.ResumeLayout(false);
        this.panelInputLabel.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.SplitContainer splitContainer;
    private System.Windows.Forms.Panel panelInputs;
    private System.Windows.Forms.Panel panelInputLabel;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Button buttonRecalculate;
    private System.Windows.Forms.TextBox textBoxFilterFreq;
    private System.Windows.Forms.TextBox textBoxAmpFactor;
    private System.Windows.Forms.Label labelFilterFreq;
    private System.Windows.Forms.Label label14;
    private System.Windows.Forms.Label label12;
    private System.Windows.Forms.Panel panelPlaybackControls;
    private System.Windows.Forms.TextBox textBoxPlaybackSpeed;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button buttonRestart;
    private System.Windows.Forms.Button buttonPause;
    private System.Windows.Forms.Button buttonPlay;
    private System.Windows.Forms.Panel panelPlaybackControlsLabel;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Panel panelImageControl;
    private System.Windows.Forms.ComboBox comboFilterType;
    private System.Windows.Forms.Label labelPlaybackPosition;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Panel panelWfrmDisplay;
    private System.Windows.Forms.Button buttonDown;
    private System.Windows.Forms.Button buttonUp;
    private System.Windows.Forms.Button buttonRight;
    private System.Windows.Forms.Button buttonLeft;
    private System.Windows.Forms.TextBox textBoxWfrmY;
    private System.Windows.Forms.TextBox textBoxWfrmX;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Button buttonDisplayWfrm;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Panel panelOutput;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox textBoxOutputFile;
    private System.Windows.Forms.Button buttonSave;
    private System.Windows.Forms.Panel panel3;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.TextBox textFilterWidth;
    private System.Windows.Forms.Label label9;
}
