namespace RecordingViewer
{
    partial class MotionMap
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
            this.components = new System.ComponentModel.Container();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.panelInputs = new System.Windows.Forms.Panel();
            this.checkBoxFillAbove = new System.Windows.Forms.CheckBox();
            this.comboBoxComposite = new System.Windows.Forms.ComboBox();
            this.label23 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.textBoxMedianFilterTaps = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.textBoxPhaseBitMask = new System.Windows.Forms.TextBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.checkBoxExclusion = new System.Windows.Forms.CheckBox();
            this.textBoxPasses = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.checkBoxFillBelow = new System.Windows.Forms.CheckBox();
            this.label20 = new System.Windows.Forms.Label();
            this.panelGammaSlider = new System.Windows.Forms.Panel();
            this.label19 = new System.Windows.Forms.Label();
            this.textBoxSpatialSigma = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.textBoxMaxEigenRatio = new System.Windows.Forms.TextBox();
            this.comboBoxDirection = new System.Windows.Forms.ComboBox();
            this.label17 = new System.Windows.Forms.Label();
            this.textBoxMinEigen = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.textBoxDownLevels = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.label10 = new System.Windows.Forms.Label();
            this.checkBoxViewPhase = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.panelLimitLowSlider = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.panelTransSlider = new System.Windows.Forms.Panel();
            this.panelLimitSlider = new System.Windows.Forms.Panel();
            this.textBoxSetFrequency = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.buttonSetFrequency = new System.Windows.Forms.Button();
            this.comboBoxSpectrumMode = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxMeasurementType = new System.Windows.Forms.ComboBox();
            this.checkBoxBlur = new System.Windows.Forms.CheckBox();
            this.textBoxSigma = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.textBoxKernalSize = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.pictureBoxColors = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxMapType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.buttonRecalculate = new System.Windows.Forms.Button();
            this.panelInputLabel = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.spectrumPlotSimple1 = new global::RecordingViewer.SpectrumPlotMM();
            this.panelImageControl = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelInputs.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxColors)).BeginInit();
            this.panel1.SuspendLayout();
            this.panelInputLabel.SuspendLayout();
            this.panel4.SuspendLayout();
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
            this.splitContainer.Panel2.Controls.Add(this.panel4);
            this.splitContainer.Panel2.Controls.Add(this.panelImageControl);
            this.splitContainer.Size = new System.Drawing.Size(1026, 841);
            this.splitContainer.SplitterDistance = 230;
            this.splitContainer.TabIndex = 0;
            // 
            // panelInputs
            // 
            this.panelInputs.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelInputs.Controls.Add(this.checkBoxFillAbove);
            this.panelInputs.Controls.Add(this.comboBoxComposite);
            this.panelInputs.Controls.Add(this.label23);
            this.panelInputs.Controls.Add(this.label22);
            this.panelInputs.Controls.Add(this.textBoxMedianFilterTaps);
            this.panelInputs.Controls.Add(this.label21);
            this.panelInputs.Controls.Add(this.textBoxPhaseBitMask);
            this.panelInputs.Controls.Add(this.buttonSave);
            this.panelInputs.Controls.Add(this.checkBoxExclusion);
            this.panelInputs.Controls.Add(this.textBoxPasses);
            this.panelInputs.Controls.Add(this.label16);
            this.panelInputs.Controls.Add(this.checkBoxFillBelow);
            this.panelInputs.Controls.Add(this.label20);
            this.panelInputs.Controls.Add(this.panelGammaSlider);
            this.panelInputs.Controls.Add(this.label19);
            this.panelInputs.Controls.Add(this.textBoxSpatialSigma);
            this.panelInputs.Controls.Add(this.label18);
            this.panelInputs.Controls.Add(this.textBoxMaxEigenRatio);
            this.panelInputs.Controls.Add(this.comboBoxDirection);
            this.panelInputs.Controls.Add(this.label17);
            this.panelInputs.Controls.Add(this.textBoxMinEigen);
            this.panelInputs.Controls.Add(this.label14);
            this.panelInputs.Controls.Add(this.textBoxDownLevels);
            this.panelInputs.Controls.Add(this.label11);
            this.panelInputs.Controls.Add(this.panel5);
            this.panelInputs.Controls.Add(this.checkBoxViewPhase);
            this.panelInputs.Controls.Add(this.label9);
            this.panelInputs.Controls.Add(this.panelLimitLowSlider);
            this.panelInputs.Controls.Add(this.label8);
            this.panelInputs.Controls.Add(this.label7);
            this.panelInputs.Controls.Add(this.panelTransSlider);
            this.panelInputs.Controls.Add(this.panelLimitSlider);
            this.panelInputs.Controls.Add(this.textBoxSetFrequency);
            this.panelInputs.Controls.Add(this.label6);
            this.panelInputs.Controls.Add(this.buttonSetFrequency);
            this.panelInputs.Controls.Add(this.comboBoxSpectrumMode);
            this.panelInputs.Controls.Add(this.label5);
            this.panelInputs.Controls.Add(this.panel2);
            this.panelInputs.Controls.Add(this.comboBoxMeasurementType);
            this.panelInputs.Controls.Add(this.checkBoxBlur);
            this.panelInputs.Controls.Add(this.textBoxSigma);
            this.panelInputs.Controls.Add(this.label15);
            this.panelInputs.Controls.Add(this.textBoxKernalSize);
            this.panelInputs.Controls.Add(this.label13);
            this.panelInputs.Controls.Add(this.pictureBoxColors);
            this.panelInputs.Controls.Add(this.panel1);
            this.panelInputs.Controls.Add(this.comboBoxMapType);
            this.panelInputs.Controls.Add(this.label1);
            this.panelInputs.Controls.Add(this.label12);
            this.panelInputs.Controls.Add(this.buttonRecalculate);
            this.panelInputs.Controls.Add(this.panelInputLabel);
            this.panelInputs.Location = new System.Drawing.Point(0, 0);
            this.panelInputs.Name = "panelInputs";
            this.panelInputs.Size = new System.Drawing.Size(228, 921);
            this.panelInputs.TabIndex = 3;
            // 
            // checkBoxFillAbove
            // 
            this.checkBoxFillAbove.AutoSize = true;
            this.checkBoxFillAbove.Checked = true;
            this.checkBoxFillAbove.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFillAbove.Location = new System.Drawing.Point(116, 165);
            this.checkBoxFillAbove.Name = "checkBoxFillAbove";
            this.checkBoxFillAbove.Size = new System.Drawing.Size(72, 17);
            this.checkBoxFillAbove.TabIndex = 204;
            this.checkBoxFillAbove.Text = "Fill Above";
            this.checkBoxFillAbove.UseVisualStyleBackColor = true;
            this.checkBoxFillAbove.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            this.checkBoxFillAbove.MouseCaptureChanged += new System.EventHandler(this.checkBoxFillAbove_MouseCaptureChanged);
            // 
            // comboBoxComposite
            // 
            this.comboBoxComposite.FormattingEnabled = true;
            this.comboBoxComposite.Items.AddRange(new object[] {
            "Disabled",
            "Enabled"});
            this.comboBoxComposite.Location = new System.Drawing.Point(128, 114);
            this.comboBoxComposite.Name = "comboBoxComposite";
            this.comboBoxComposite.Size = new System.Drawing.Size(86, 21);
            this.comboBoxComposite.TabIndex = 203;
            this.comboBoxComposite.SelectedIndexChanged += new System.EventHandler(this.comboBoxComposite_SelectedIndexChanged);
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(5, 116);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(59, 13);
            this.label23.TabIndex = 202;
            this.label23.Text = "Composite:";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(6, 754);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(91, 13);
            this.label22.TabIndex = 201;
            this.label22.Text = "Median Filt. Taps:";
            // 
            // textBoxMedianFilterTaps
            // 
            this.textBoxMedianFilterTaps.Location = new System.Drawing.Point(132, 751);
            this.textBoxMedianFilterTaps.Name = "textBoxMedianFilterTaps";
            this.textBoxMedianFilterTaps.Size = new System.Drawing.Size(85, 20);
            this.textBoxMedianFilterTaps.TabIndex = 200;
            this.textBoxMedianFilterTaps.Text = "3";
            this.textBoxMedianFilterTaps.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxMedianFilterTaps.TextChanged += new System.EventHandler(this.textBoxMedianFilterTaps_TextChanged);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(11, 446);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(65, 13);
            this.label21.TabIndex = 199;
            this.label21.Text = "16-bit Mask:";
            // 
            // textBoxPhaseBitMask
            // 
            this.textBoxPhaseBitMask.Location = new System.Drawing.Point(78, 443);
            this.textBoxPhaseBitMask.Name = "textBoxPhaseBitMask";
            this.textBoxPhaseBitMask.Size = new System.Drawing.Size(63, 20);
            this.textBoxPhaseBitMask.TabIndex = 198;
            this.textBoxPhaseBitMask.Text = "0";
            this.textBoxPhaseBitMask.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxPhaseBitMask.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxPhaseBitMask_KeyDown);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(39, 141);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(66, 22);
            this.buttonSave.TabIndex = 197;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // checkBoxExclusion
            // 
            this.checkBoxExclusion.AutoSize = true;
            this.checkBoxExclusion.Location = new System.Drawing.Point(17, 560);
            this.checkBoxExclusion.Name = "checkBoxExclusion";
            this.checkBoxExclusion.Size = new System.Drawing.Size(95, 17);
            this.checkBoxExclusion.TabIndex = 196;
            this.checkBoxExclusion.Text = "Test Exclusion";
            this.checkBoxExclusion.UseVisualStyleBackColor = true;
            this.checkBoxExclusion.MouseCaptureChanged += new System.EventHandler(this.checkBoxExclusion_MouseCaptureChanged);
            // 
            // textBoxPasses
            // 
            this.textBoxPasses.Location = new System.Drawing.Point(132, 725);
            this.textBoxPasses.Name = "textBoxPasses";
            this.textBoxPasses.Size = new System.Drawing.Size(85, 20);
            this.textBoxPasses.TabIndex = 195;
            this.textBoxPasses.Text = "2";
            this.textBoxPasses.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxPasses.TextChanged += new System.EventHandler(this.textBoxPasses_TextChanged);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(6, 728);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(99, 13);
            this.label16.TabIndex = 194;
            this.label16.Text = "Calculation Passes:";
            // 
            // checkBoxFillBelow
            // 
            this.checkBoxFillBelow.AutoSize = true;
            this.checkBoxFillBelow.Checked = true;
            this.checkBoxFillBelow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFillBelow.Location = new System.Drawing.Point(23, 165);
            this.checkBoxFillBelow.Name = "checkBoxFillBelow";
            this.checkBoxFillBelow.Size = new System.Drawing.Size(70, 17);
            this.checkBoxFillBelow.TabIndex = 193;
            this.checkBoxFillBelow.Text = "Fill Below";
            this.checkBoxFillBelow.UseVisualStyleBackColor = true;
            this.checkBoxFillBelow.MouseCaptureChanged += new System.EventHandler(this.checkBoxFillBelow_MouseCaptureChanged);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(113, 185);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(43, 13);
            this.label20.TabIndex = 192;
            this.label20.Text = "Gamma";
            // 
            // panelGammaSlider
            // 
            this.panelGammaSlider.Location = new System.Drawing.Point(116, 211);
            this.panelGammaSlider.Name = "panelGammaSlider";
            this.panelGammaSlider.Size = new System.Drawing.Size(25, 161);
            this.panelGammaSlider.TabIndex = 191;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(6, 702);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(106, 13);
            this.label19.TabIndex = 190;
            this.label19.Text = "Flow Window Sigma:";
            // 
            // textBoxSpatialSigma
            // 
            this.textBoxSpatialSigma.Location = new System.Drawing.Point(132, 699);
            this.textBoxSpatialSigma.Name = "textBoxSpatialSigma";
            this.textBoxSpatialSigma.Size = new System.Drawing.Size(85, 20);
            this.textBoxSpatialSigma.TabIndex = 189;
            this.textBoxSpatialSigma.Text = "0.0";
            this.textBoxSpatialSigma.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxSpatialSigma.TextChanged += new System.EventHandler(this.textBoxSpatialSigma_TextChanged);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(6, 679);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(91, 13);
            this.label18.TabIndex = 188;
            this.label18.Text = "Max. Eigen Ratio:";
            // 
            // textBoxMaxEigenRatio
            // 
            this.textBoxMaxEigenRatio.Location = new System.Drawing.Point(132, 676);
            this.textBoxMaxEigenRatio.Name = "textBoxMaxEigenRatio";
            this.textBoxMaxEigenRatio.Size = new System.Drawing.Size(85, 20);
            this.textBoxMaxEigenRatio.TabIndex = 187;
            this.textBoxMaxEigenRatio.Text = "100.0";
            this.textBoxMaxEigenRatio.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxMaxEigenRatio.TextChanged += new System.EventHandler(this.textBoxMaxEigenRatio_TextChanged);
            // 
            // comboBoxDirection
            // 
            this.comboBoxDirection.FormattingEnabled = true;
            this.comboBoxDirection.Items.AddRange(new object[] {
            "All",
            "X",
            "Y"});
            this.comboBoxDirection.Location = new System.Drawing.Point(128, 86);
            this.comboBoxDirection.Name = "comboBoxDirection";
            this.comboBoxDirection.Size = new System.Drawing.Size(86, 21);
            this.comboBoxDirection.TabIndex = 186;
            this.comboBoxDirection.SelectedIndexChanged += new System.EventHandler(this.comboBoxDirection_SelectedIndexChanged);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(3, 90);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(52, 13);
            this.label17.TabIndex = 185;
            this.label17.Text = "Direction:";
            // 
            // textBoxMinEigen
            // 
            this.textBoxMinEigen.Location = new System.Drawing.Point(132, 650);
            this.textBoxMinEigen.Name = "textBoxMinEigen";
            this.textBoxMinEigen.Size = new System.Drawing.Size(85, 20);
            this.textBoxMinEigen.TabIndex = 182;
            this.textBoxMinEigen.Text = "0.00005";
            this.textBoxMinEigen.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxMinEigen.TextChanged += new System.EventHandler(this.textBoxMinEigen_TextChanged);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(6, 653);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(95, 13);
            this.label14.TabIndex = 181;
            this.label14.Text = "Min. Eigen Values:";
            // 
            // textBoxDownLevels
            // 
            this.textBoxDownLevels.Location = new System.Drawing.Point(132, 624);
            this.textBoxDownLevels.Name = "textBoxDownLevels";
            this.textBoxDownLevels.Size = new System.Drawing.Size(85, 20);
            this.textBoxDownLevels.TabIndex = 180;
            this.textBoxDownLevels.Text = "5";
            this.textBoxDownLevels.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxDownLevels.TextChanged += new System.EventHandler(this.textBoxDownLevels_TextChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(6, 627);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(105, 13);
            this.label11.TabIndex = 179;
            this.label11.Text = "Downsample Levels:";
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel5.Controls.Add(this.label10);
            this.panel5.Location = new System.Drawing.Point(0, 591);
            this.panel5.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(228, 25);
            this.panel5.TabIndex = 178;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label10.Location = new System.Drawing.Point(5, 5);
            this.label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(165, 20);
            this.label10.TabIndex = 57;
            this.label10.Text = "Algorithm Parameters";
            // 
            // checkBoxViewPhase
            // 
            this.checkBoxViewPhase.AutoSize = true;
            this.checkBoxViewPhase.Location = new System.Drawing.Point(15, 413);
            this.checkBoxViewPhase.Name = "checkBoxViewPhase";
            this.checkBoxViewPhase.Size = new System.Drawing.Size(82, 17);
            this.checkBoxViewPhase.TabIndex = 177;
            this.checkBoxViewPhase.Text = "View Phase";
            this.checkBoxViewPhase.UseVisualStyleBackColor = true;
            this.checkBoxViewPhase.MouseCaptureChanged += new System.EventHandler(this.checkBoxViewPhase_MouseCaptureChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(11, 185);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(36, 13);
            this.label9.TabIndex = 176;
            this.label9.Text = "Lower";
            // 
            // panelLimitLowSlider
            // 
            this.panelLimitLowSlider.Location = new System.Drawing.Point(17, 211);
            this.panelLimitLowSlider.Name = "panelLimitLowSlider";
            this.panelLimitLowSlider.Size = new System.Drawing.Size(26, 161);
            this.panelLimitLowSlider.TabIndex = 175;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(153, 185);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(72, 13);
            this.label8.TabIndex = 174;
            this.label8.Text = "Transparency";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(61, 185);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(36, 13);
            this.label7.TabIndex = 173;
            this.label7.Text = "Upper";
            // 
            // panelTransSlider
            // 
            this.panelTransSlider.Location = new System.Drawing.Point(166, 211);
            this.panelTransSlider.Name = "panelTransSlider";
            this.panelTransSlider.Size = new System.Drawing.Size(25, 161);
            this.panelTransSlider.TabIndex = 172;
            // 
            // panelLimitSlider
            // 
            this.panelLimitSlider.Location = new System.Drawing.Point(63, 211);
            this.panelLimitSlider.Name = "panelLimitSlider";
            this.panelLimitSlider.Size = new System.Drawing.Size(25, 161);
            this.panelLimitSlider.TabIndex = 171;
            // 
            // textBoxSetFrequency
            // 
            this.textBoxSetFrequency.Location = new System.Drawing.Point(130, 531);
            this.textBoxSetFrequency.Name = "textBoxSetFrequency";
            this.textBoxSetFrequency.Size = new System.Drawing.Size(85, 20);
            this.textBoxSetFrequency.TabIndex = 170;
            this.textBoxSetFrequency.Text = "0";
            this.textBoxSetFrequency.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxSetFrequency.TextChanged += new System.EventHandler(this.textBoxSetFrequency_TextChanged);
            this.textBoxSetFrequency.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSetFrequency_KeyDown);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(14, 534);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(60, 13);
            this.label6.TabIndex = 169;
            this.label6.Text = "Frequency:";
            // 
            // buttonSetFrequency
            // 
            this.buttonSetFrequency.Location = new System.Drawing.Point(129, 557);
            this.buttonSetFrequency.Name = "buttonSetFrequency";
            this.buttonSetFrequency.Size = new System.Drawing.Size(86, 26);
            this.buttonSetFrequency.TabIndex = 168;
            this.buttonSetFrequency.Text = "Set Frequency";
            this.buttonSetFrequency.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonSetFrequency.UseVisualStyleBackColor = true;
            this.buttonSetFrequency.Click += new System.EventHandler(this.buttonSetFrequency_Click);
            // 
            // comboBoxSpectrumMode
            // 
            this.comboBoxSpectrumMode.FormattingEnabled = true;
            this.comboBoxSpectrumMode.Items.AddRange(new object[] {
            "Average",
            "Maximum",
            "StdDev"});
            this.comboBoxSpectrumMode.Location = new System.Drawing.Point(131, 504);
            this.comboBoxSpectrumMode.Name = "comboBoxSpectrumMode";
            this.comboBoxSpectrumMode.Size = new System.Drawing.Size(86, 21);
            this.comboBoxSpectrumMode.TabIndex = 167;
            this.comboBoxSpectrumMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxSpectrumMode_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 507);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(37, 13);
            this.label5.TabIndex = 166;
            this.label5.Text = "Mode:";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel2.Controls.Add(this.label3);
            this.panel2.Location = new System.Drawing.Point(0, 380);
            this.panel2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(228, 25);
            this.panel2.TabIndex = 165;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label3.Location = new System.Drawing.Point(8, 0);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(85, 20);
            this.label3.TabIndex = 57;
            this.label3.Text = "Phase Map";
            // 
            // comboBoxMeasurementType
            // 
            this.comboBoxMeasurementType.Enabled = false;
            this.comboBoxMeasurementType.FormattingEnabled = true;
            this.comboBoxMeasurementType.Items.AddRange(new object[] {
            "Displacement",
            "Velocity"});
            this.comboBoxMeasurementType.Location = new System.Drawing.Point(128, 59);
            this.comboBoxMeasurementType.Name = "comboBoxMeasurementType";
            this.comboBoxMeasurementType.Size = new System.Drawing.Size(86, 21);
            this.comboBoxMeasurementType.TabIndex = 164;
            this.comboBoxMeasurementType.SelectedIndexChanged += new System.EventHandler(this.comboBoxMeasurementType_SelectedIndexChanged);
            // 
            // checkBoxBlur
            // 
            this.checkBoxBlur.AutoSize = true;
            this.checkBoxBlur.Checked = true;
            this.checkBoxBlur.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxBlur.Location = new System.Drawing.Point(12, 775);
            this.checkBoxBlur.Name = "checkBoxBlur";
            this.checkBoxBlur.Size = new System.Drawing.Size(87, 17);
            this.checkBoxBlur.TabIndex = 150;
            this.checkBoxBlur.Text = "Blur Gradient";
            this.checkBoxBlur.UseVisualStyleBackColor = true;
            this.checkBoxBlur.MouseCaptureChanged += new System.EventHandler(this.checkBoxBlur_MouseCaptureChanged);
            // 
            // textBoxSigma
            // 
            this.textBoxSigma.Location = new System.Drawing.Point(132, 818);
            this.textBoxSigma.Name = "textBoxSigma";
            this.textBoxSigma.Size = new System.Drawing.Size(85, 20);
            this.textBoxSigma.TabIndex = 149;
            this.textBoxSigma.Text = "9";
            this.textBoxSigma.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 821);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(39, 13);
            this.label15.TabIndex = 148;
            this.label15.Text = "Sigma:";
            // 
            // textBoxKernalSize
            // 
            this.textBoxKernalSize.Location = new System.Drawing.Point(132, 792);
            this.textBoxKernalSize.Name = "textBoxKernalSize";
            this.textBoxKernalSize.Size = new System.Drawing.Size(85, 20);
            this.textBoxKernalSize.TabIndex = 147;
            this.textBoxKernalSize.Text = "31";
            this.textBoxKernalSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 795);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(63, 13);
            this.label13.TabIndex = 146;
            this.label13.Text = "Kernel Size:";
            // 
            // pictureBoxColors
            // 
            this.pictureBoxColors.Location = new System.Drawing.Point(156, 413);
            this.pictureBoxColors.Name = "pictureBoxColors";
            this.pictureBoxColors.Size = new System.Drawing.Size(50, 50);
            this.pictureBoxColors.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxColors.TabIndex = 143;
            this.pictureBoxColors.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel1.Controls.Add(this.label2);
            this.panel1.Location = new System.Drawing.Point(0, 471);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(228, 25);
            this.panel1.TabIndex = 113;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label2.Location = new System.Drawing.Point(4, 2);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(137, 20);
            this.label2.TabIndex = 57;
            this.label2.Text = "Spectrum Settings";
            // 
            // comboBoxMapType
            // 
            this.comboBoxMapType.FormattingEnabled = true;
            this.comboBoxMapType.Items.AddRange(new object[] {
            "Legacy",
            "Calibrated"});
            this.comboBoxMapType.Location = new System.Drawing.Point(127, 33);
            this.comboBoxMapType.Name = "comboBoxMapType";
            this.comboBoxMapType.Size = new System.Drawing.Size(86, 21);
            this.comboBoxMapType.TabIndex = 111;
            this.comboBoxMapType.SelectedIndexChanged += new System.EventHandler(this.comboBoxMapType_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 36);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 13);
            this.label1.TabIndex = 110;
            this.label1.Text = "Map Type:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(3, 62);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(74, 13);
            this.label12.TabIndex = 98;
            this.label12.Text = "Measurement:";
            // 
            // buttonRecalculate
            // 
            this.buttonRecalculate.Location = new System.Drawing.Point(128, 141);
            this.buttonRecalculate.Name = "buttonRecalculate";
            this.buttonRecalculate.Size = new System.Drawing.Size(66, 22);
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
            this.label4.Size = new System.Drawing.Size(95, 20);
            this.label4.TabIndex = 57;
            this.label4.Text = "Motion Map";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.spectrumPlotSimple1);
            this.panel4.Location = new System.Drawing.Point(12, 583);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(768, 225);
            this.panel4.TabIndex = 4;
            // 
            // spectrumPlotSimple1
            // 
            this.spectrumPlotSimple1.Location = new System.Drawing.Point(13, 13);
            this.spectrumPlotSimple1.Name = "spectrumPlotSimple1";
            this.spectrumPlotSimple1.SelectedFrequency = 0D;
            this.spectrumPlotSimple1.Size = new System.Drawing.Size(738, 203);
            this.spectrumPlotSimple1.TabIndex = 166;
            this.spectrumPlotSimple1.Load += new System.EventHandler(this.spectrumPlotSimple1_Load);
            // 
            // panelImageControl
            // 
            this.panelImageControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImageControl.Controls.Add(this.panel3);
            this.panelImageControl.Location = new System.Drawing.Point(12, 11);
            this.panelImageControl.Name = "panelImageControl";
            this.panelImageControl.Size = new System.Drawing.Size(768, 566);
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
            // MotionMap
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(1026, 841);
            this.Controls.Add(this.splitContainer);
            this.MinimumSize = new System.Drawing.Size(500, 500);
            this.Name = "MotionMap";
            this.Text = "Motion Map";
            this.VisibleChanged += new System.EventHandler(this.MotionMap_VisibleChanged);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panelInputs.ResumeLayout(false);
            this.panelInputs.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxColors)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelInputLabel.ResumeLayout(false);
            this.panelInputLabel.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panelImageControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.Panel panelInputs;
        private System.Windows.Forms.Panel panelInputLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button buttonRecalculate;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Panel panelImageControl;
        private System.Windows.Forms.ComboBox comboBoxMapType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBoxColors;
        private System.Windows.Forms.TextBox textBoxSigma;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox textBoxKernalSize;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.CheckBox checkBoxBlur;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxMeasurementType;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label3;
        private SpectrumPlotMM spectrumPlotSimple1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxSpectrumMode;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button buttonSetFrequency;
        private System.Windows.Forms.TextBox textBoxSetFrequency;
        private System.Windows.Forms.Panel panelLimitSlider;
        private System.Windows.Forms.Panel panelTransSlider;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panelLimitLowSlider;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox checkBoxViewPhase;
        private System.Windows.Forms.TextBox textBoxDownLevels;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox textBoxMinEigen;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ComboBox comboBoxDirection;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox textBoxMaxEigenRatio;
        private System.Windows.Forms.TextBox textBoxSpatialSigma;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Panel panelGammaSlider;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.CheckBox checkBoxFillBelow;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox textBoxPasses;
        private System.Windows.Forms.CheckBox checkBoxExclusion;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.TextBox textBoxPhaseBitMask;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.TextBox textBoxMedianFilterTaps;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.ComboBox comboBoxComposite;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.CheckBox checkBoxFillAbove;
    }
}
