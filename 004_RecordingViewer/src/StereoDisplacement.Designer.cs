namespace RecordingViewer
{
    partial class StereoDisplacement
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
            DevExpress.XtraCharts.XYDiagram xyDiagram1 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series1 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView1 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.XYDiagram xyDiagram2 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series2 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView2 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.XYDiagram xyDiagram3 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series3 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView3 = new DevExpress.XtraCharts.LineSeriesView();
            this.buttonLeftFile = new System.Windows.Forms.Button();
            this.textBoxLeftFile = new System.Windows.Forms.TextBox();
            this.labelLeft = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxRightFile = new System.Windows.Forms.TextBox();
            this.buttonRightFile = new System.Windows.Forms.Button();
            this.labelFramerate = new System.Windows.Forms.Label();
            this.labelFrames = new System.Windows.Forms.Label();
            this.labelFramesLeft = new System.Windows.Forms.Label();
            this.labelFramesRight = new System.Windows.Forms.Label();
            this.labelFramerateLeft = new System.Windows.Forms.Label();
            this.labelFramerateRight = new System.Windows.Forms.Label();
            this.panelImageControlLeft = new System.Windows.Forms.Panel();
            this.panelImageControlRight = new System.Windows.Forms.Panel();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.chartDispXLeft = new DevExpress.XtraCharts.ChartControl();
            this.panelRight = new System.Windows.Forms.Panel();
            this.chartDispXRight = new DevExpress.XtraCharts.ChartControl();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.panelDisparity = new System.Windows.Forms.Panel();
            this.chartDisparity = new DevExpress.XtraCharts.ChartControl();
            this.pictureBoxRoiLeft = new System.Windows.Forms.PictureBox();
            this.pictureBoxRoiRight = new System.Windows.Forms.PictureBox();
            this.label7 = new System.Windows.Forms.Label();
            this.comboDisplayUnits = new System.Windows.Forms.ComboBox();
            this.comboBoxWaveSpectrum = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxStereoDistance = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxDistanceRatio = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.checkBoxCorrection = new System.Windows.Forms.CheckBox();
            this.numUserFramerate = new System.Windows.Forms.NumericUpDown();
            this.numFocalLength = new System.Windows.Forms.NumericUpDown();
            this.numDistance = new System.Windows.Forms.NumericUpDown();
            this.numPixelSize = new System.Windows.Forms.NumericUpDown();
            this.numBaseline = new System.Windows.Forms.NumericUpDown();
            this.button1 = new System.Windows.Forms.Button();
            this.numXoffset = new System.Windows.Forms.NumericUpDown();
            this.numYoffset = new System.Windows.Forms.NumericUpDown();
            this.checkBoxManual = new System.Windows.Forms.CheckBox();
            this.panelLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartDispXLeft)).BeginInit();
            this.panelRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartDispXRight)).BeginInit();
            this.panelDisparity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisparity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRoiLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRoiRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUserFramerate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFocalLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDistance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPixelSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBaseline)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXoffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYoffset)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonLeftFile
            // 
            this.buttonLeftFile.Location = new System.Drawing.Point(181, 12);
            this.buttonLeftFile.Name = "buttonLeftFile";
            this.buttonLeftFile.Size = new System.Drawing.Size(27, 23);
            this.buttonLeftFile.TabIndex = 0;
            this.buttonLeftFile.Text = "...";
            this.buttonLeftFile.UseVisualStyleBackColor = false;
            this.buttonLeftFile.Click += new System.EventHandler(this.buttonLeftFile_Click);
            // 
            // textBoxLeftFile
            // 
            this.textBoxLeftFile.Location = new System.Drawing.Point(75, 14);
            this.textBoxLeftFile.Name = "textBoxLeftFile";
            this.textBoxLeftFile.Size = new System.Drawing.Size(100, 20);
            this.textBoxLeftFile.TabIndex = 1;
            // 
            // labelLeft
            // 
            this.labelLeft.AutoSize = true;
            this.labelLeft.Location = new System.Drawing.Point(38, 17);
            this.labelLeft.Name = "labelLeft";
            this.labelLeft.Size = new System.Drawing.Size(31, 13);
            this.labelLeft.TabIndex = 2;
            this.labelLeft.Text = "Left  ";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(214, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Right ";
            // 
            // textBoxRightFile
            // 
            this.textBoxRightFile.Location = new System.Drawing.Point(255, 14);
            this.textBoxRightFile.Name = "textBoxRightFile";
            this.textBoxRightFile.Size = new System.Drawing.Size(100, 20);
            this.textBoxRightFile.TabIndex = 4;
            // 
            // buttonRightFile
            // 
            this.buttonRightFile.Location = new System.Drawing.Point(361, 12);
            this.buttonRightFile.Name = "buttonRightFile";
            this.buttonRightFile.Size = new System.Drawing.Size(27, 23);
            this.buttonRightFile.TabIndex = 3;
            this.buttonRightFile.Text = "...";
            this.buttonRightFile.UseVisualStyleBackColor = false;
            this.buttonRightFile.Click += new System.EventHandler(this.buttonRightFile_Click);
            // 
            // labelFramerate
            // 
            this.labelFramerate.AutoSize = true;
            this.labelFramerate.Location = new System.Drawing.Point(12, 63);
            this.labelFramerate.Name = "labelFramerate";
            this.labelFramerate.Size = new System.Drawing.Size(57, 13);
            this.labelFramerate.TabIndex = 6;
            this.labelFramerate.Text = "Framerate:";
            // 
            // labelFrames
            // 
            this.labelFrames.AutoSize = true;
            this.labelFrames.Location = new System.Drawing.Point(12, 40);
            this.labelFrames.Name = "labelFrames";
            this.labelFrames.Size = new System.Drawing.Size(44, 13);
            this.labelFrames.TabIndex = 7;
            this.labelFrames.Text = "Frames:";
            // 
            // labelFramesLeft
            // 
            this.labelFramesLeft.AutoSize = true;
            this.labelFramesLeft.Location = new System.Drawing.Point(112, 40);
            this.labelFramesLeft.Name = "labelFramesLeft";
            this.labelFramesLeft.Size = new System.Drawing.Size(13, 13);
            this.labelFramesLeft.TabIndex = 8;
            this.labelFramesLeft.Text = "0";
            // 
            // labelFramesRight
            // 
            this.labelFramesRight.AutoSize = true;
            this.labelFramesRight.Location = new System.Drawing.Point(294, 40);
            this.labelFramesRight.Name = "labelFramesRight";
            this.labelFramesRight.Size = new System.Drawing.Size(13, 13);
            this.labelFramesRight.TabIndex = 9;
            this.labelFramesRight.Text = "0";
            // 
            // labelFramerateLeft
            // 
            this.labelFramerateLeft.AutoSize = true;
            this.labelFramerateLeft.Location = new System.Drawing.Point(112, 63);
            this.labelFramerateLeft.Name = "labelFramerateLeft";
            this.labelFramerateLeft.Size = new System.Drawing.Size(13, 13);
            this.labelFramerateLeft.TabIndex = 10;
            this.labelFramerateLeft.Text = "0";
            // 
            // labelFramerateRight
            // 
            this.labelFramerateRight.AutoSize = true;
            this.labelFramerateRight.Location = new System.Drawing.Point(294, 63);
            this.labelFramerateRight.Name = "labelFramerateRight";
            this.labelFramerateRight.Size = new System.Drawing.Size(13, 13);
            this.labelFramerateRight.TabIndex = 11;
            this.labelFramerateRight.Text = "0";
            // 
            // panelImageControlLeft
            // 
            this.panelImageControlLeft.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImageControlLeft.Location = new System.Drawing.Point(12, 94);
            this.panelImageControlLeft.Name = "panelImageControlLeft";
            this.panelImageControlLeft.Size = new System.Drawing.Size(400, 250);
            this.panelImageControlLeft.TabIndex = 12;
            // 
            // panelImageControlRight
            // 
            this.panelImageControlRight.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImageControlRight.Location = new System.Drawing.Point(12, 350);
            this.panelImageControlRight.Name = "panelImageControlRight";
            this.panelImageControlRight.Size = new System.Drawing.Size(400, 250);
            this.panelImageControlRight.TabIndex = 13;
            // 
            // panelLeft
            // 
            this.panelLeft.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelLeft.Controls.Add(this.chartDispXLeft);
            this.panelLeft.Location = new System.Drawing.Point(418, 94);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(700, 250);
            this.panelLeft.TabIndex = 14;
            // 
            // chartDispXLeft
            // 
            this.chartDispXLeft.DataBindings = null;
            xyDiagram1.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram1.AxisY.Title.Text = "pixels";
            xyDiagram1.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            xyDiagram1.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram1.EnableAxisXScrolling = true;
            xyDiagram1.EnableAxisXZooming = true;
            xyDiagram1.EnableAxisYScrolling = true;
            xyDiagram1.EnableAxisYZooming = true;
            this.chartDispXLeft.Diagram = xyDiagram1;
            this.chartDispXLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartDispXLeft.Legend.Name = "Default Legend";
            this.chartDispXLeft.Location = new System.Drawing.Point(0, 0);
            this.chartDispXLeft.Name = "chartDisplacementX";
            series1.Name = "Series 1";
            series1.ShowInLegend = false;
            series1.View = lineSeriesView1;
            this.chartDispXLeft.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series1};
            this.chartDispXLeft.Size = new System.Drawing.Size(700, 250);
            this.chartDispXLeft.TabIndex = 1;
            // 
            // panelRight
            // 
            this.panelRight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRight.Controls.Add(this.chartDispXRight);
            this.panelRight.Location = new System.Drawing.Point(418, 350);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(700, 250);
            this.panelRight.TabIndex = 15;
            // 
            // chartDispXRight
            // 
            this.chartDispXRight.DataBindings = null;
            xyDiagram2.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram2.AxisY.Title.Text = "pixels";
            xyDiagram2.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            xyDiagram2.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram2.EnableAxisXScrolling = true;
            xyDiagram2.EnableAxisXZooming = true;
            xyDiagram2.EnableAxisYScrolling = true;
            xyDiagram2.EnableAxisYZooming = true;
            this.chartDispXRight.Diagram = xyDiagram2;
            this.chartDispXRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartDispXRight.Legend.Name = "Default Legend";
            this.chartDispXRight.Location = new System.Drawing.Point(0, 0);
            this.chartDispXRight.Name = "chartDisplacementX";
            series2.Name = "Series 1";
            series2.ShowInLegend = false;
            series2.View = lineSeriesView2;
            this.chartDispXRight.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series2};
            this.chartDispXRight.Size = new System.Drawing.Size(700, 250);
            this.chartDispXRight.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(415, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "Framerate:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(415, 43);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(97, 13);
            this.label3.TabIndex = 18;
            this.label3.Text = "Focal Length (mm):";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(574, 17);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(69, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "Distance (m):";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(574, 46);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(76, 13);
            this.label5.TabIndex = 22;
            this.label5.Text = "Pixel size (um):";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(709, 17);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(75, 13);
            this.label6.TabIndex = 24;
            this.label6.Text = "Baseline (mm):";
            // 
            // panelDisparity
            // 
            this.panelDisparity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDisparity.Controls.Add(this.chartDisparity);
            this.panelDisparity.Location = new System.Drawing.Point(418, 606);
            this.panelDisparity.Name = "panelDisparity";
            this.panelDisparity.Size = new System.Drawing.Size(700, 250);
            this.panelDisparity.TabIndex = 26;
            // 
            // chartDisparity
            // 
            this.chartDisparity.DataBindings = null;
            xyDiagram3.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram3.AxisY.Title.Text = "pixels";
            xyDiagram3.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            xyDiagram3.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram3.EnableAxisXScrolling = true;
            xyDiagram3.EnableAxisXZooming = true;
            xyDiagram3.EnableAxisYScrolling = true;
            xyDiagram3.EnableAxisYZooming = true;
            this.chartDisparity.Diagram = xyDiagram3;
            this.chartDisparity.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartDisparity.Legend.Name = "Default Legend";
            this.chartDisparity.Location = new System.Drawing.Point(0, 0);
            this.chartDisparity.Name = "chartDisplacementX";
            series3.Name = "Series 1";
            series3.ShowInLegend = false;
            series3.View = lineSeriesView3;
            this.chartDisparity.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series3};
            this.chartDisparity.Size = new System.Drawing.Size(700, 250);
            this.chartDisparity.TabIndex = 3;
            // 
            // pictureBoxRoiLeft
            // 
            this.pictureBoxRoiLeft.Location = new System.Drawing.Point(15, 606);
            this.pictureBoxRoiLeft.Name = "pictureBoxRoiLeft";
            this.pictureBoxRoiLeft.Size = new System.Drawing.Size(196, 196);
            this.pictureBoxRoiLeft.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxRoiLeft.TabIndex = 27;
            this.pictureBoxRoiLeft.TabStop = false;
            // 
            // pictureBoxRoiRight
            // 
            this.pictureBoxRoiRight.Location = new System.Drawing.Point(212, 606);
            this.pictureBoxRoiRight.Name = "pictureBoxRoiRight";
            this.pictureBoxRoiRight.Size = new System.Drawing.Size(196, 196);
            this.pictureBoxRoiRight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxRoiRight.TabIndex = 28;
            this.pictureBoxRoiRight.TabStop = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(709, 46);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(34, 13);
            this.label7.TabIndex = 29;
            this.label7.Text = "Units:";
            // 
            // comboDisplayUnits
            // 
            this.comboDisplayUnits.FormattingEnabled = true;
            this.comboDisplayUnits.Location = new System.Drawing.Point(782, 42);
            this.comboDisplayUnits.Name = "comboDisplayUnits";
            this.comboDisplayUnits.Size = new System.Drawing.Size(121, 21);
            this.comboDisplayUnits.TabIndex = 30;
            // 
            // comboBoxWaveSpectrum
            // 
            this.comboBoxWaveSpectrum.FormattingEnabled = true;
            this.comboBoxWaveSpectrum.Location = new System.Drawing.Point(782, 69);
            this.comboBoxWaveSpectrum.Name = "comboBoxWaveSpectrum";
            this.comboBoxWaveSpectrum.Size = new System.Drawing.Size(121, 21);
            this.comboBoxWaveSpectrum.TabIndex = 31;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(709, 72);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(55, 13);
            this.label8.TabIndex = 32;
            this.label8.Text = "Plot Type:";
            // 
            // textBoxStereoDistance
            // 
            this.textBoxStereoDistance.Enabled = false;
            this.textBoxStereoDistance.Location = new System.Drawing.Point(1022, 14);
            this.textBoxStereoDistance.Name = "textBoxStereoDistance";
            this.textBoxStereoDistance.Size = new System.Drawing.Size(56, 20);
            this.textBoxStereoDistance.TabIndex = 34;
            this.textBoxStereoDistance.Text = "0";
            this.textBoxStereoDistance.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(909, 17);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(83, 13);
            this.label9.TabIndex = 33;
            this.label9.Text = "Stereo Distance";
            // 
            // textBoxDistanceRatio
            // 
            this.textBoxDistanceRatio.Enabled = false;
            this.textBoxDistanceRatio.Location = new System.Drawing.Point(1022, 37);
            this.textBoxDistanceRatio.Name = "textBoxDistanceRatio";
            this.textBoxDistanceRatio.Size = new System.Drawing.Size(56, 20);
            this.textBoxDistanceRatio.TabIndex = 36;
            this.textBoxDistanceRatio.Text = "0";
            this.textBoxDistanceRatio.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(909, 40);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(107, 13);
            this.label10.TabIndex = 35;
            this.label10.Text = "Measured/Computed";
            // 
            // checkBoxCorrection
            // 
            this.checkBoxCorrection.AutoSize = true;
            this.checkBoxCorrection.Checked = true;
            this.checkBoxCorrection.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxCorrection.Location = new System.Drawing.Point(912, 69);
            this.checkBoxCorrection.Name = "checkBoxCorrection";
            this.checkBoxCorrection.Size = new System.Drawing.Size(103, 17);
            this.checkBoxCorrection.TabIndex = 38;
            this.checkBoxCorrection.Text = "Apply Correction";
            this.checkBoxCorrection.UseVisualStyleBackColor = true;
            this.checkBoxCorrection.CheckedChanged += new System.EventHandler(this.checkBoxCorrection_CheckedChanged);
            // 
            // numUserFramerate
            // 
            this.numUserFramerate.DecimalPlaces = 2;
            this.numUserFramerate.Location = new System.Drawing.Point(512, 14);
            this.numUserFramerate.Maximum = new decimal(new int[] {
            1200,
            0,
            0,
            0});
            this.numUserFramerate.Name = "numUserFramerate";
            this.numUserFramerate.Size = new System.Drawing.Size(56, 20);
            this.numUserFramerate.TabIndex = 40;
            this.numUserFramerate.Value = new decimal(new int[] {
            1200,
            0,
            0,
            65536});
            // 
            // numFocalLength
            // 
            this.numFocalLength.DecimalPlaces = 2;
            this.numFocalLength.Location = new System.Drawing.Point(512, 42);
            this.numFocalLength.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numFocalLength.Name = "numFocalLength";
            this.numFocalLength.Size = new System.Drawing.Size(56, 20);
            this.numFocalLength.TabIndex = 41;
            this.numFocalLength.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // numDistance
            // 
            this.numDistance.DecimalPlaces = 2;
            this.numDistance.Location = new System.Drawing.Point(649, 14);
            this.numDistance.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numDistance.Name = "numDistance";
            this.numDistance.Size = new System.Drawing.Size(56, 20);
            this.numDistance.TabIndex = 42;
            this.numDistance.Value = new decimal(new int[] {
            100,
            0,
            0,
            131072});
            // 
            // numPixelSize
            // 
            this.numPixelSize.DecimalPlaces = 2;
            this.numPixelSize.Location = new System.Drawing.Point(649, 42);
            this.numPixelSize.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numPixelSize.Name = "numPixelSize";
            this.numPixelSize.Size = new System.Drawing.Size(56, 20);
            this.numPixelSize.TabIndex = 43;
            this.numPixelSize.Value = new decimal(new int[] {
            586,
            0,
            0,
            131072});
            // 
            // numBaseline
            // 
            this.numBaseline.DecimalPlaces = 2;
            this.numBaseline.Location = new System.Drawing.Point(790, 15);
            this.numBaseline.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numBaseline.Name = "numBaseline";
            this.numBaseline.Size = new System.Drawing.Size(56, 20);
            this.numBaseline.TabIndex = 44;
            this.numBaseline.Value = new decimal(new int[] {
            101,
            0,
            0,
            0});
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(418, 69);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 45;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // numXoffset
            // 
            this.numXoffset.DecimalPlaces = 2;
            this.numXoffset.Location = new System.Drawing.Point(512, 69);
            this.numXoffset.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.numXoffset.Minimum = new decimal(new int[] {
            2000,
            0,
            0,
            -2147483648});
            this.numXoffset.Name = "numXoffset";
            this.numXoffset.Size = new System.Drawing.Size(56, 20);
            this.numXoffset.TabIndex = 46;
            this.numXoffset.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // numYoffset
            // 
            this.numYoffset.DecimalPlaces = 2;
            this.numYoffset.Location = new System.Drawing.Point(577, 68);
            this.numYoffset.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.numYoffset.Minimum = new decimal(new int[] {
            2000,
            0,
            0,
            -2147483648});
            this.numYoffset.Name = "numYoffset";
            this.numYoffset.Size = new System.Drawing.Size(56, 20);
            this.numYoffset.TabIndex = 47;
            this.numYoffset.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // checkBoxManual
            // 
            this.checkBoxManual.AutoSize = true;
            this.checkBoxManual.Checked = true;
            this.checkBoxManual.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxManual.Location = new System.Drawing.Point(1022, 68);
            this.checkBoxManual.Name = "checkBoxManual";
            this.checkBoxManual.Size = new System.Drawing.Size(101, 17);
            this.checkBoxManual.TabIndex = 48;
            this.checkBoxManual.Text = "Manual Position";
            this.checkBoxManual.UseVisualStyleBackColor = true;
            // 
            // StereoDisplacement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1169, 902);
            this.Controls.Add(this.checkBoxManual);
            this.Controls.Add(this.numYoffset);
            this.Controls.Add(this.numXoffset);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.numBaseline);
            this.Controls.Add(this.numPixelSize);
            this.Controls.Add(this.numDistance);
            this.Controls.Add(this.numFocalLength);
            this.Controls.Add(this.numUserFramerate);
            this.Controls.Add(this.checkBoxCorrection);
            this.Controls.Add(this.textBoxDistanceRatio);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.textBoxStereoDistance);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.comboBoxWaveSpectrum);
            this.Controls.Add(this.comboDisplayUnits);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.pictureBoxRoiRight);
            this.Controls.Add(this.pictureBoxRoiLeft);
            this.Controls.Add(this.panelDisparity);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelImageControlRight);
            this.Controls.Add(this.panelImageControlLeft);
            this.Controls.Add(this.labelFramerateRight);
            this.Controls.Add(this.labelFramerateLeft);
            this.Controls.Add(this.labelFramesRight);
            this.Controls.Add(this.labelFramesLeft);
            this.Controls.Add(this.labelFrames);
            this.Controls.Add(this.labelFramerate);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxRightFile);
            this.Controls.Add(this.buttonRightFile);
            this.Controls.Add(this.labelLeft);
            this.Controls.Add(this.textBoxLeftFile);
            this.Controls.Add(this.buttonLeftFile);
            this.MinimumSize = new System.Drawing.Size(1185, 900);
            this.Name = "StereoDisplacement";
            this.Text = "StereoDisplacement";
            this.panelLeft.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chartDispXLeft)).EndInit();
            this.panelRight.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chartDispXRight)).EndInit();
            this.panelDisparity.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chartDisparity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRoiLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRoiRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUserFramerate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFocalLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDistance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPixelSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBaseline)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXoffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYoffset)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonLeftFile;
        private System.Windows.Forms.TextBox textBoxLeftFile;
        private System.Windows.Forms.Label labelLeft;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxRightFile;
        private System.Windows.Forms.Button buttonRightFile;
        private System.Windows.Forms.Label labelFramerate;
        private System.Windows.Forms.Label labelFrames;
        private System.Windows.Forms.Label labelFramesLeft;
        private System.Windows.Forms.Label labelFramesRight;
        private System.Windows.Forms.Label labelFramerateLeft;
        private System.Windows.Forms.Label labelFramerateRight;
        private System.Windows.Forms.Panel panelImageControlLeft;
        private System.Windows.Forms.Panel panelImageControlRight;
        private DevExpress.XtraCharts.ChartControl chartDispXLeft;
        private DevExpress.XtraCharts.ChartControl chartDispXRight;
        private DevExpress.XtraCharts.ChartControl chartDisparity;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.Panel panelDisparity;
        private System.Windows.Forms.PictureBox pictureBoxRoiLeft;
        private System.Windows.Forms.PictureBox pictureBoxRoiRight;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox comboDisplayUnits;
        private System.Windows.Forms.ComboBox comboBoxWaveSpectrum;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBoxStereoDistance;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox textBoxDistanceRatio;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox checkBoxCorrection;
        private System.Windows.Forms.NumericUpDown numUserFramerate;
        private System.Windows.Forms.NumericUpDown numFocalLength;
        private System.Windows.Forms.NumericUpDown numDistance;
        private System.Windows.Forms.NumericUpDown numPixelSize;
        private System.Windows.Forms.NumericUpDown numBaseline;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.NumericUpDown numXoffset;
        private System.Windows.Forms.NumericUpDown numYoffset;
        private System.Windows.Forms.CheckBox checkBoxManual;
    }
}
