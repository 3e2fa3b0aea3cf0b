namespace RecordingViewer
{
    partial class Displacement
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
            DevExpress.XtraCharts.Series series2 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView2 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.XYDiagram xyDiagram2 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series3 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView3 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.XYDiagram xyDiagram3 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series4 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView4 = new DevExpress.XtraCharts.LineSeriesView();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.textBoxImgIdx = new System.Windows.Forms.TextBox();
            this.labelIdxLabel = new System.Windows.Forms.Label();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonPrev = new System.Windows.Forms.Button();
            this.panelROI = new System.Windows.Forms.Panel();
            this.pictureBoxROIDest = new System.Windows.Forms.PictureBox();
            this.panelROIHeader = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.pictureBoxROISource = new System.Windows.Forms.PictureBox();
            this.panelInputs = new System.Windows.Forms.Panel();
            this.checkBoxTensorFlow = new System.Windows.Forms.CheckBox();
            this.checkAddFeatureLocation = new System.Windows.Forms.CheckBox();
            this.checkMeasureReads = new System.Windows.Forms.CheckBox();
            this.checkAdjustDC = new System.Windows.Forms.CheckBox();
            this.textBoxPixelSize = new System.Windows.Forms.TextBox();
            this.textBoxDistance = new System.Windows.Forms.TextBox();
            this.textBoxFocalLength = new System.Windows.Forms.TextBox();
            this.textBoxFrameRate = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.labelDistance = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.comboDisplayUnits = new System.Windows.Forms.ComboBox();
            this.comboBoxComparison = new System.Windows.Forms.ComboBox();
            this.comboBoxFeatureType = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.textMaxPyramidLevels = new System.Windows.Forms.TextBox();
            this.textSearchWindowSize = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.panelInputLabel = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.textFlowEpsilon = new System.Windows.Forms.TextBox();
            this.textMaxIterations = new System.Windows.Forms.TextBox();
            this.textNumFeat = new System.Windows.Forms.TextBox();
            this.labelFlowEpsilon = new System.Windows.Forms.Label();
            this.labelNumIterations = new System.Windows.Forms.Label();
            this.labelNumFeatures = new System.Windows.Forms.Label();
            this.labelComparison = new System.Windows.Forms.Label();
            this.panelImageControl = new System.Windows.Forms.Panel();
            this.panelError = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.panelDispY = new System.Windows.Forms.Panel();
            this.buttonDisplaySpecY = new System.Windows.Forms.Button();
            this.buttonExportSpecY = new System.Windows.Forms.Button();
            this.labelPkPkY = new System.Windows.Forms.Label();
            this.labelDispPkY = new System.Windows.Forms.Label();
            this.buttonExportY = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.panelDispX = new System.Windows.Forms.Panel();
            this.buttonDisplaySpecX = new System.Windows.Forms.Button();
            this.buttonExportSpecX = new System.Windows.Forms.Button();
            this.labelPkPkX = new System.Windows.Forms.Label();
            this.labelDispPkX = new System.Windows.Forms.Label();
            this.buttonExportX = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.chartError = new DevExpress.XtraCharts.ChartControl();
            this.chartDisplacementY = new DevExpress.XtraCharts.ChartControl();
            this.chartDisplacementX = new DevExpress.XtraCharts.ChartControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelROI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROIDest)).BeginInit();
            this.panelROIHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROISource)).BeginInit();
            this.panelInputs.SuspendLayout();
            this.panelInputLabel.SuspendLayout();
            this.panelError.SuspendLayout();
            this.panelDispY.SuspendLayout();
            this.panelDispX.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementX)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContainer.Panel1.Controls.Add(this.textBoxImgIdx);
            this.splitContainer.Panel1.Controls.Add(this.labelIdxLabel);
            this.splitContainer.Panel1.Controls.Add(this.buttonNext);
            this.splitContainer.Panel1.Controls.Add(this.buttonPrev);
            this.splitContainer.Panel1.Controls.Add(this.panelROI);
            this.splitContainer.Panel1.Controls.Add(this.panelInputs);
            this.splitContainer.Panel1.Controls.Add(this.panelImageControl);
            this.splitContainer.Panel1.Resize += new System.EventHandler(this.splitContainer_Panel1_Resize);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContainer.Panel2.Controls.Add(this.panelError);
            this.splitContainer.Panel2.Controls.Add(this.panelDispY);
            this.splitContainer.Panel2.Controls.Add(this.panelDispX);
            this.splitContainer.Panel2.Controls.Add(this.chartError);
            this.splitContainer.Panel2.Controls.Add(this.chartDisplacementY);
            this.splitContainer.Panel2.Controls.Add(this.chartDisplacementX);
            this.splitContainer.Panel2.Resize += new System.EventHandler(this.splitContainer_Panel2_Resize);
            this.splitContainer.Size = new System.Drawing.Size(1312, 1052);
            this.splitContainer.SplitterDistance = 484;
            this.splitContainer.SplitterWidth = 5;
            this.splitContainer.TabIndex = 0;
            // 
            // textBoxImgIdx
            // 
            this.textBoxImgIdx.Location = new System.Drawing.Point(393, 283);
            this.textBoxImgIdx.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxImgIdx.Name = "textBoxImgIdx";
            this.textBoxImgIdx.Size = new System.Drawing.Size(68, 22);
            this.textBoxImgIdx.TabIndex = 91;
            this.textBoxImgIdx.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBoxImgIdx_KeyDown);
            // 
            // labelIdxLabel
            // 
            this.labelIdxLabel.AutoSize = true;
            this.labelIdxLabel.Location = new System.Drawing.Point(341, 288);
            this.labelIdxLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelIdxLabel.Name = "labelIdxLabel";
            this.labelIdxLabel.Size = new System.Drawing.Size(42, 16);
            this.labelIdxLabel.TabIndex = 90;
            this.labelIdxLabel.Text = "Index:";
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(245, 282);
            this.buttonNext.Margin = new System.Windows.Forms.Padding(4);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(33, 28);
            this.buttonNext.TabIndex = 89;
            this.buttonNext.Text = ">";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonPrev
            // 
            this.buttonPrev.Location = new System.Drawing.Point(192, 282);
            this.buttonPrev.Margin = new System.Windows.Forms.Padding(4);
            this.buttonPrev.Name = "buttonPrev";
            this.buttonPrev.Size = new System.Drawing.Size(33, 28);
            this.buttonPrev.TabIndex = 88;
            this.buttonPrev.Text = "<";
            this.buttonPrev.UseVisualStyleBackColor = true;
            this.buttonPrev.Click += new System.EventHandler(this.buttonPrev_Click);
            // 
            // panelROI
            // 
            this.panelROI.Controls.Add(this.pictureBoxROIDest);
            this.panelROI.Controls.Add(this.panelROIHeader);
            this.panelROI.Controls.Add(this.pictureBoxROISource);
            this.panelROI.Location = new System.Drawing.Point(3, 588);
            this.panelROI.Margin = new System.Windows.Forms.Padding(4);
            this.panelROI.Name = "panelROI";
            this.panelROI.Size = new System.Drawing.Size(481, 463);
            this.panelROI.TabIndex = 4;
            // 
            // pictureBoxROIDest
            // 
            this.pictureBoxROIDest.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxROIDest.Location = new System.Drawing.Point(247, 31);
            this.pictureBoxROIDest.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBoxROIDest.Name = "pictureBoxROIDest";
            this.pictureBoxROIDest.Size = new System.Drawing.Size(235, 430);
            this.pictureBoxROIDest.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxROIDest.TabIndex = 85;
            this.pictureBoxROIDest.TabStop = false;
            // 
            // panelROIHeader
            // 
            this.panelROIHeader.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelROIHeader.Controls.Add(this.label5);
            this.panelROIHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelROIHeader.Location = new System.Drawing.Point(0, 0);
            this.panelROIHeader.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.panelROIHeader.Name = "panelROIHeader";
            this.panelROIHeader.Size = new System.Drawing.Size(481, 31);
            this.panelROIHeader.TabIndex = 84;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label5.Location = new System.Drawing.Point(5, 2);
            this.label5.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(44, 25);
            this.label5.TabIndex = 57;
            this.label5.Text = "ROI";
            // 
            // pictureBoxROISource
            // 
            this.pictureBoxROISource.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxROISource.Location = new System.Drawing.Point(1, 31);
            this.pictureBoxROISource.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBoxROISource.Name = "pictureBoxROISource";
            this.pictureBoxROISource.Size = new System.Drawing.Size(247, 430);
            this.pictureBoxROISource.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxROISource.TabIndex = 2;
            this.pictureBoxROISource.TabStop = false;
            // 
            // panelInputs
            // 
            this.panelInputs.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelInputs.Controls.Add(this.checkBoxTensorFlow);
            this.panelInputs.Controls.Add(this.checkAddFeatureLocation);
            this.panelInputs.Controls.Add(this.checkMeasureReads);
            this.panelInputs.Controls.Add(this.checkAdjustDC);
            this.panelInputs.Controls.Add(this.textBoxPixelSize);
            this.panelInputs.Controls.Add(this.textBoxDistance);
            this.panelInputs.Controls.Add(this.textBoxFocalLength);
            this.panelInputs.Controls.Add(this.textBoxFrameRate);
            this.panelInputs.Controls.Add(this.label16);
            this.panelInputs.Controls.Add(this.labelDistance);
            this.panelInputs.Controls.Add(this.label14);
            this.panelInputs.Controls.Add(this.label12);
            this.panelInputs.Controls.Add(this.label13);
            this.panelInputs.Controls.Add(this.comboDisplayUnits);
            this.panelInputs.Controls.Add(this.comboBoxComparison);
            this.panelInputs.Controls.Add(this.comboBoxFeatureType);
            this.panelInputs.Controls.Add(this.label10);
            this.panelInputs.Controls.Add(this.textMaxPyramidLevels);
            this.panelInputs.Controls.Add(this.textSearchWindowSize);
            this.panelInputs.Controls.Add(this.label9);
            this.panelInputs.Controls.Add(this.label8);
            this.panelInputs.Controls.Add(this.buttonRefresh);
            this.panelInputs.Controls.Add(this.label7);
            this.panelInputs.Controls.Add(this.label6);
            this.panelInputs.Controls.Add(this.panelInputLabel);
            this.panelInputs.Controls.Add(this.textFlowEpsilon);
            this.panelInputs.Controls.Add(this.textMaxIterations);
            this.panelInputs.Controls.Add(this.textNumFeat);
            this.panelInputs.Controls.Add(this.labelFlowEpsilon);
            this.panelInputs.Controls.Add(this.labelNumIterations);
            this.panelInputs.Controls.Add(this.labelNumFeatures);
            this.panelInputs.Controls.Add(this.labelComparison);
            this.panelInputs.Location = new System.Drawing.Point(0, 314);
            this.panelInputs.Margin = new System.Windows.Forms.Padding(4);
            this.panelInputs.Name = "panelInputs";
            this.panelInputs.Size = new System.Drawing.Size(481, 276);
            this.panelInputs.TabIndex = 3;
            this.panelInputs.Resize += new System.EventHandler(this.panelInputs_Resize);
            // 
            // checkBoxTensorFlow
            // 
            this.checkBoxTensorFlow.AutoSize = true;
            this.checkBoxTensorFlow.Location = new System.Drawing.Point(132, 226);
            this.checkBoxTensorFlow.Margin = new System.Windows.Forms.Padding(4);
            this.checkBoxTensorFlow.Name = "checkBoxTensorFlow";
            this.checkBoxTensorFlow.Size = new System.Drawing.Size(122, 20);
            this.checkBoxTensorFlow.TabIndex = 108;
            this.checkBoxTensorFlow.Text = "Tensor (SLOW)";
            this.checkBoxTensorFlow.UseVisualStyleBackColor = true;
            // 
            // checkAddFeatureLocation
            // 
            this.checkAddFeatureLocation.AutoSize = true;
            this.checkAddFeatureLocation.Location = new System.Drawing.Point(12, 252);
            this.checkAddFeatureLocation.Margin = new System.Windows.Forms.Padding(4);
            this.checkAddFeatureLocation.Name = "checkAddFeatureLocation";
            this.checkAddFeatureLocation.Size = new System.Drawing.Size(157, 20);
            this.checkAddFeatureLocation.TabIndex = 107;
            this.checkAddFeatureLocation.Text = "Add Feature Location";
            this.checkAddFeatureLocation.UseVisualStyleBackColor = true;
            // 
            // checkMeasureReads
            // 
            this.checkMeasureReads.AutoSize = true;
            this.checkMeasureReads.Location = new System.Drawing.Point(200, 252);
            this.checkMeasureReads.Margin = new System.Windows.Forms.Padding(4);
            this.checkMeasureReads.Name = "checkMeasureReads";
            this.checkMeasureReads.Size = new System.Drawing.Size(140, 20);
            this.checkMeasureReads.TabIndex = 109;
            this.checkMeasureReads.Text = "Log Read Speeds";
            this.checkMeasureReads.UseVisualStyleBackColor = true;
            // 
            // checkAdjustDC
            // 
            this.checkAdjustDC.AutoSize = true;
            this.checkAdjustDC.Checked = true;
            this.checkAdjustDC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkAdjustDC.Location = new System.Drawing.Point(12, 226);
            this.checkAdjustDC.Margin = new System.Windows.Forms.Padding(4);
            this.checkAdjustDC.Name = "checkAdjustDC";
            this.checkAdjustDC.Size = new System.Drawing.Size(88, 20);
            this.checkAdjustDC.TabIndex = 106;
            this.checkAdjustDC.Text = "Adjust DC";
            this.checkAdjustDC.UseVisualStyleBackColor = true;
            // 
            // textBoxPixelSize
            // 
            this.textBoxPixelSize.Location = new System.Drawing.Point(132, 118);
            this.textBoxPixelSize.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxPixelSize.Name = "textBoxPixelSize";
            this.textBoxPixelSize.Size = new System.Drawing.Size(92, 22);
            this.textBoxPixelSize.TabIndex = 105;
            this.textBoxPixelSize.Text = "?";
            this.textBoxPixelSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxDistance
            // 
            this.textBoxDistance.Location = new System.Drawing.Point(132, 91);
            this.textBoxDistance.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxDistance.Name = "textBoxDistance";
            this.textBoxDistance.Size = new System.Drawing.Size(92, 22);
            this.textBoxDistance.TabIndex = 104;
            this.textBoxDistance.Text = "?";
            this.textBoxDistance.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxFocalLength
            // 
            this.textBoxFocalLength.Location = new System.Drawing.Point(132, 64);
            this.textBoxFocalLength.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxFocalLength.Name = "textBoxFocalLength";
            this.textBoxFocalLength.Size = new System.Drawing.Size(92, 22);
            this.textBoxFocalLength.TabIndex = 103;
            this.textBoxFocalLength.Text = "?";
            this.textBoxFocalLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxFrameRate
            // 
            this.textBoxFrameRate.Location = new System.Drawing.Point(132, 38);
            this.textBoxFrameRate.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxFrameRate.Name = "textBoxFrameRate";
            this.textBoxFrameRate.Size = new System.Drawing.Size(92, 22);
            this.textBoxFrameRate.TabIndex = 102;
            this.textBoxFrameRate.Text = "?";
            this.textBoxFrameRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(11, 118);
            this.label16.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(68, 16);
            this.label16.TabIndex = 101;
            this.label16.Text = "Pixel Size:";
            // 
            // labelDistance
            // 
            this.labelDistance.AutoSize = true;
            this.labelDistance.Location = new System.Drawing.Point(11, 94);
            this.labelDistance.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDistance.Name = "labelDistance";
            this.labelDistance.Size = new System.Drawing.Size(80, 16);
            this.labelDistance.TabIndex = 100;
            this.labelDistance.Text = "Distance (ft):";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(9, 69);
            this.label14.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(87, 16);
            this.label14.TabIndex = 99;
            this.label14.Text = "Focal Length:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(9, 43);
            this.label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(81, 16);
            this.label12.TabIndex = 98;
            this.label12.Text = "Frame Rate:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(259, 206);
            this.label13.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(89, 16);
            this.label13.TabIndex = 96;
            this.label13.Text = "Display Units:";
            // 
            // comboDisplayUnits
            // 
            this.comboDisplayUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboDisplayUnits.FormattingEnabled = true;
            this.comboDisplayUnits.Items.AddRange(new object[] {
            "Mils",
            "Pixels"});
            this.comboDisplayUnits.Location = new System.Drawing.Point(380, 202);
            this.comboDisplayUnits.Margin = new System.Windows.Forms.Padding(4);
            this.comboDisplayUnits.Name = "comboDisplayUnits";
            this.comboDisplayUnits.Size = new System.Drawing.Size(91, 24);
            this.comboDisplayUnits.TabIndex = 95;
            // 
            // comboBoxComparison
            // 
            this.comboBoxComparison.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxComparison.FormattingEnabled = true;
            this.comboBoxComparison.Items.AddRange(new object[] {
            "Reference",
            "Previous"});
            this.comboBoxComparison.Location = new System.Drawing.Point(380, 172);
            this.comboBoxComparison.Margin = new System.Windows.Forms.Padding(4);
            this.comboBoxComparison.Name = "comboBoxComparison";
            this.comboBoxComparison.Size = new System.Drawing.Size(91, 24);
            this.comboBoxComparison.TabIndex = 94;
            // 
            // comboBoxFeatureType
            // 
            this.comboBoxFeatureType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFeatureType.FormattingEnabled = true;
            this.comboBoxFeatureType.Items.AddRange(new object[] {
            "Best Features",
            "Best Single Corner",
            "Best Corners",
            "Horizontal Edges",
            "Vertical Edges"});
            this.comboBoxFeatureType.Location = new System.Drawing.Point(132, 165);
            this.comboBoxFeatureType.Margin = new System.Windows.Forms.Padding(4);
            this.comboBoxFeatureType.Name = "comboBoxFeatureType";
            this.comboBoxFeatureType.Size = new System.Drawing.Size(92, 24);
            this.comboBoxFeatureType.TabIndex = 93;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(28, 169);
            this.label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(91, 16);
            this.label10.TabIndex = 92;
            this.label10.Text = "Feature Type:";
            // 
            // textMaxPyramidLevels
            // 
            this.textMaxPyramidLevels.Location = new System.Drawing.Point(380, 144);
            this.textMaxPyramidLevels.Margin = new System.Windows.Forms.Padding(4);
            this.textMaxPyramidLevels.Name = "textMaxPyramidLevels";
            this.textMaxPyramidLevels.Size = new System.Drawing.Size(91, 22);
            this.textMaxPyramidLevels.TabIndex = 91;
            this.textMaxPyramidLevels.Text = "4";
            this.textMaxPyramidLevels.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textSearchWindowSize
            // 
            this.textSearchWindowSize.Location = new System.Drawing.Point(380, 117);
            this.textSearchWindowSize.Margin = new System.Windows.Forms.Padding(4);
            this.textSearchWindowSize.Name = "textSearchWindowSize";
            this.textSearchWindowSize.Size = new System.Drawing.Size(91, 22);
            this.textSearchWindowSize.TabIndex = 90;
            this.textSearchWindowSize.Text = "15";
            this.textSearchWindowSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(257, 149);
            this.label9.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(78, 16);
            this.label9.TabIndex = 89;
            this.label9.Text = "Max Levels:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(257, 121);
            this.label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(104, 16);
            this.label8.TabIndex = 88;
            this.label8.Text = "Search Window:";
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Location = new System.Drawing.Point(345, 239);
            this.buttonRefresh.Margin = new System.Windows.Forms.Padding(4);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(127, 28);
            this.buttonRefresh.TabIndex = 87;
            this.buttonRefresh.Text = "Recalculate";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(240, 42);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(89, 16);
            this.label7.TabIndex = 86;
            this.label7.Text = "Optical Flow...";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 146);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(123, 16);
            this.label6.TabIndex = 85;
            this.label6.Text = "Feature Extraction...";
            // 
            // panelInputLabel
            // 
            this.panelInputLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelInputLabel.Controls.Add(this.label4);
            this.panelInputLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelInputLabel.Location = new System.Drawing.Point(0, 0);
            this.panelInputLabel.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.panelInputLabel.Name = "panelInputLabel";
            this.panelInputLabel.Size = new System.Drawing.Size(481, 31);
            this.panelInputLabel.TabIndex = 83;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label4.Location = new System.Drawing.Point(5, 2);
            this.label4.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(146, 25);
            this.label4.TabIndex = 57;
            this.label4.Text = "Input Variables";
            // 
            // textFlowEpsilon
            // 
            this.textFlowEpsilon.Location = new System.Drawing.Point(380, 90);
            this.textFlowEpsilon.Margin = new System.Windows.Forms.Padding(4);
            this.textFlowEpsilon.Name = "textFlowEpsilon";
            this.textFlowEpsilon.Size = new System.Drawing.Size(91, 22);
            this.textFlowEpsilon.TabIndex = 7;
            this.textFlowEpsilon.Text = "0.000001";
            this.textFlowEpsilon.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textMaxIterations
            // 
            this.textMaxIterations.Location = new System.Drawing.Point(380, 62);
            this.textMaxIterations.Margin = new System.Windows.Forms.Padding(4);
            this.textMaxIterations.Name = "textMaxIterations";
            this.textMaxIterations.Size = new System.Drawing.Size(91, 22);
            this.textMaxIterations.TabIndex = 6;
            this.textMaxIterations.Text = "200";
            this.textMaxIterations.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textNumFeat
            // 
            this.textNumFeat.Location = new System.Drawing.Point(132, 194);
            this.textNumFeat.Margin = new System.Windows.Forms.Padding(4);
            this.textNumFeat.Name = "textNumFeat";
            this.textNumFeat.Size = new System.Drawing.Size(92, 22);
            this.textNumFeat.TabIndex = 5;
            this.textNumFeat.Text = "10";
            this.textNumFeat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelFlowEpsilon
            // 
            this.labelFlowEpsilon.AutoSize = true;
            this.labelFlowEpsilon.Location = new System.Drawing.Point(257, 94);
            this.labelFlowEpsilon.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFlowEpsilon.Name = "labelFlowEpsilon";
            this.labelFlowEpsilon.Size = new System.Drawing.Size(110, 16);
            this.labelFlowEpsilon.TabIndex = 3;
            this.labelFlowEpsilon.Text = "Epsilon for Calcs:";
            // 
            // labelNumIterations
            // 
            this.labelNumIterations.AutoSize = true;
            this.labelNumIterations.Location = new System.Drawing.Point(257, 65);
            this.labelNumIterations.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelNumIterations.Name = "labelNumIterations";
            this.labelNumIterations.Size = new System.Drawing.Size(92, 16);
            this.labelNumIterations.TabIndex = 2;
            this.labelNumIterations.Text = "Max Iterations:";
            // 
            // labelNumFeatures
            // 
            this.labelNumFeatures.AutoSize = true;
            this.labelNumFeatures.Location = new System.Drawing.Point(27, 197);
            this.labelNumFeatures.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelNumFeatures.Name = "labelNumFeatures";
            this.labelNumFeatures.Size = new System.Drawing.Size(94, 16);
            this.labelNumFeatures.TabIndex = 1;
            this.labelNumFeatures.Text = "Num Features:";
            // 
            // labelComparison
            // 
            this.labelComparison.AutoSize = true;
            this.labelComparison.Location = new System.Drawing.Point(257, 177);
            this.labelComparison.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelComparison.Name = "labelComparison";
            this.labelComparison.Size = new System.Drawing.Size(83, 16);
            this.labelComparison.TabIndex = 0;
            this.labelComparison.Text = "Comparison:";
            // 
            // panelImageControl
            // 
            this.panelImageControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImageControl.Location = new System.Drawing.Point(13, 2);
            this.panelImageControl.Margin = new System.Windows.Forms.Padding(4);
            this.panelImageControl.Name = "panelImageControl";
            this.panelImageControl.Size = new System.Drawing.Size(449, 277);
            this.panelImageControl.TabIndex = 2;
            // 
            // panelError
            // 
            this.panelError.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelError.Controls.Add(this.label3);
            this.panelError.Location = new System.Drawing.Point(0, 519);
            this.panelError.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.panelError.Name = "panelError";
            this.panelError.Size = new System.Drawing.Size(817, 31);
            this.panelError.TabIndex = 80;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label3.Location = new System.Drawing.Point(5, 2);
            this.label3.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(161, 25);
            this.label3.TabIndex = 57;
            this.label3.Text = "Error (Avg, Max)";
            // 
            // panelDispY
            // 
            this.panelDispY.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelDispY.Controls.Add(this.buttonDisplaySpecY);
            this.panelDispY.Controls.Add(this.buttonExportSpecY);
            this.panelDispY.Controls.Add(this.labelPkPkY);
            this.panelDispY.Controls.Add(this.labelDispPkY);
            this.panelDispY.Controls.Add(this.buttonExportY);
            this.panelDispY.Controls.Add(this.label1);
            this.panelDispY.Location = new System.Drawing.Point(0, 266);
            this.panelDispY.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.panelDispY.Name = "panelDispY";
            this.panelDispY.Size = new System.Drawing.Size(823, 31);
            this.panelDispY.TabIndex = 79;
            // 
            // buttonDisplaySpecY
            // 
            this.buttonDisplaySpecY.Location = new System.Drawing.Point(397, 2);
            this.buttonDisplaySpecY.Margin = new System.Windows.Forms.Padding(4);
            this.buttonDisplaySpecY.Name = "buttonDisplaySpecY";
            this.buttonDisplaySpecY.Size = new System.Drawing.Size(111, 27);
            this.buttonDisplaySpecY.TabIndex = 97;
            this.buttonDisplaySpecY.Text = "Display Spec";
            this.buttonDisplaySpecY.UseVisualStyleBackColor = true;
            this.buttonDisplaySpecY.Click += new System.EventHandler(this.buttonDisplaySpecY_Click);
            // 
            // buttonExportSpecY
            // 
            this.buttonExportSpecY.Location = new System.Drawing.Point(715, 2);
            this.buttonExportSpecY.Margin = new System.Windows.Forms.Padding(4);
            this.buttonExportSpecY.Name = "buttonExportSpecY";
            this.buttonExportSpecY.Size = new System.Drawing.Size(101, 27);
            this.buttonExportSpecY.TabIndex = 96;
            this.buttonExportSpecY.Text = "Export Spec";
            this.buttonExportSpecY.UseVisualStyleBackColor = true;
            this.buttonExportSpecY.Click += new System.EventHandler(this.buttonExportSpecY_Click);
            // 
            // labelPkPkY
            // 
            this.labelPkPkY.AutoSize = true;
            this.labelPkPkY.Location = new System.Drawing.Point(575, 9);
            this.labelPkPkY.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelPkPkY.Name = "labelPkPkY";
            this.labelPkPkY.Size = new System.Drawing.Size(14, 16);
            this.labelPkPkY.TabIndex = 95;
            this.labelPkPkY.Text = "?";
            // 
            // labelDispPkY
            // 
            this.labelDispPkY.AutoSize = true;
            this.labelDispPkY.Location = new System.Drawing.Point(516, 9);
            this.labelDispPkY.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDispPkY.Name = "labelDispPkY";
            this.labelDispPkY.Size = new System.Drawing.Size(45, 16);
            this.labelDispPkY.TabIndex = 94;
            this.labelDispPkY.Text = "Pk-pk:";
            // 
            // buttonExportY
            // 
            this.buttonExportY.Location = new System.Drawing.Point(612, 2);
            this.buttonExportY.Margin = new System.Windows.Forms.Padding(4);
            this.buttonExportY.Name = "buttonExportY";
            this.buttonExportY.Size = new System.Drawing.Size(99, 27);
            this.buttonExportY.TabIndex = 60;
            this.buttonExportY.Text = "Export Wfrm";
            this.buttonExportY.UseVisualStyleBackColor = true;
            this.buttonExportY.Click += new System.EventHandler(this.buttonExportY_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.Location = new System.Drawing.Point(5, 2);
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(24, 25);
            this.label1.TabIndex = 57;
            this.label1.Text = "Y";
            // 
            // panelDispX
            // 
            this.panelDispX.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelDispX.Controls.Add(this.buttonDisplaySpecX);
            this.panelDispX.Controls.Add(this.buttonExportSpecX);
            this.panelDispX.Controls.Add(this.labelPkPkX);
            this.panelDispX.Controls.Add(this.labelDispPkX);
            this.panelDispX.Controls.Add(this.buttonExportX);
            this.panelDispX.Controls.Add(this.label2);
            this.panelDispX.Location = new System.Drawing.Point(0, 0);
            this.panelDispX.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.panelDispX.Name = "panelDispX";
            this.panelDispX.Size = new System.Drawing.Size(823, 31);
            this.panelDispX.TabIndex = 78;
            // 
            // buttonDisplaySpecX
            // 
            this.buttonDisplaySpecX.Location = new System.Drawing.Point(397, 2);
            this.buttonDisplaySpecX.Margin = new System.Windows.Forms.Padding(4);
            this.buttonDisplaySpecX.Name = "buttonDisplaySpecX";
            this.buttonDisplaySpecX.Size = new System.Drawing.Size(111, 27);
            this.buttonDisplaySpecX.TabIndex = 96;
            this.buttonDisplaySpecX.Text = "Display Spec";
            this.buttonDisplaySpecX.UseVisualStyleBackColor = true;
            this.buttonDisplaySpecX.Click += new System.EventHandler(this.buttonDisplaySpecX_Click);
            // 
            // buttonExportSpecX
            // 
            this.buttonExportSpecX.Location = new System.Drawing.Point(716, 2);
            this.buttonExportSpecX.Margin = new System.Windows.Forms.Padding(4);
            this.buttonExportSpecX.Name = "buttonExportSpecX";
            this.buttonExportSpecX.Size = new System.Drawing.Size(101, 27);
            this.buttonExportSpecX.TabIndex = 95;
            this.buttonExportSpecX.Text = "Export Spec";
            this.buttonExportSpecX.UseVisualStyleBackColor = true;
            this.buttonExportSpecX.Click += new System.EventHandler(this.buttonExportSpecX_Click);
            // 
            // labelPkPkX
            // 
            this.labelPkPkX.AutoSize = true;
            this.labelPkPkX.Location = new System.Drawing.Point(575, 7);
            this.labelPkPkX.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelPkPkX.Name = "labelPkPkX";
            this.labelPkPkX.Size = new System.Drawing.Size(14, 16);
            this.labelPkPkX.TabIndex = 94;
            this.labelPkPkX.Text = "?";
            // 
            // labelDispPkX
            // 
            this.labelDispPkX.AutoSize = true;
            this.labelDispPkX.Location = new System.Drawing.Point(516, 7);
            this.labelDispPkX.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDispPkX.Name = "labelDispPkX";
            this.labelDispPkX.Size = new System.Drawing.Size(45, 16);
            this.labelDispPkX.TabIndex = 93;
            this.labelDispPkX.Text = "Pk-pk:";
            // 
            // buttonExportX
            // 
            this.buttonExportX.Location = new System.Drawing.Point(611, 2);
            this.buttonExportX.Margin = new System.Windows.Forms.Padding(4);
            this.buttonExportX.Name = "buttonExportX";
            this.buttonExportX.Size = new System.Drawing.Size(101, 27);
            this.buttonExportX.TabIndex = 59;
            this.buttonExportX.Text = "Export Wfrm";
            this.buttonExportX.UseVisualStyleBackColor = true;
            this.buttonExportX.Click += new System.EventHandler(this.buttonExportX_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label2.Location = new System.Drawing.Point(5, 2);
            this.label2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(24, 25);
            this.label2.TabIndex = 57;
            this.label2.Text = "X";
            // 
            // chartError
            // 
            xyDiagram1.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram1.AxisY.VisibleInPanesSerializable = "-1";
            this.chartError.Diagram = xyDiagram1;
            this.chartError.Legend.Name = "Default Legend";
            this.chartError.Location = new System.Drawing.Point(29, 551);
            this.chartError.Margin = new System.Windows.Forms.Padding(4);
            this.chartError.Name = "chartError";
            series1.Name = "Series 1";
            series1.ShowInLegend = false;
            series1.View = lineSeriesView1;
            series2.Name = "Series 2";
            series2.ShowInLegend = false;
            series2.View = lineSeriesView2;
            this.chartError.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
            series1,
            series2};
            this.chartError.Size = new System.Drawing.Size(788, 247);
            this.chartError.TabIndex = 3;
            // 
            // chartDisplacementY
            // 
            xyDiagram2.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram2.AxisY.Title.Text = "Display Units";
            xyDiagram2.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            xyDiagram2.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram2.EnableAxisXScrolling = true;
            xyDiagram2.EnableAxisXZooming = true;
            xyDiagram2.EnableAxisYScrolling = true;
            xyDiagram2.EnableAxisYZooming = true;
            this.chartDisplacementY.Diagram = xyDiagram2;
            this.chartDisplacementY.Legend.Name = "Default Legend";
            this.chartDisplacementY.Location = new System.Drawing.Point(28, 295);
            this.chartDisplacementY.Margin = new System.Windows.Forms.Padding(4);
            this.chartDisplacementY.Name = "chartDisplacementY";
            series3.Name = "Series 1";
            series3.ShowInLegend = false;
            series3.View = lineSeriesView3;
            this.chartDisplacementY.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
            series3};
            this.chartDisplacementY.Size = new System.Drawing.Size(791, 212);
            this.chartDisplacementY.TabIndex = 2;
            // 
            // chartDisplacementX
            // 
            xyDiagram3.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram3.AxisY.Title.Text = "Display Units";
            xyDiagram3.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            xyDiagram3.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram3.EnableAxisXScrolling = true;
            xyDiagram3.EnableAxisXZooming = true;
            xyDiagram3.EnableAxisYScrolling = true;
            xyDiagram3.EnableAxisYZooming = true;
            this.chartDisplacementX.Diagram = xyDiagram3;
            this.chartDisplacementX.Legend.Name = "Default Legend";
            this.chartDisplacementX.Location = new System.Drawing.Point(31, 31);
            this.chartDisplacementX.Margin = new System.Windows.Forms.Padding(4);
            this.chartDisplacementX.Name = "chartDisplacementX";
            series4.Name = "Series 1";
            series4.ShowInLegend = false;
            series4.View = lineSeriesView4;
            this.chartDisplacementX.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
            series4};
            this.chartDisplacementX.Size = new System.Drawing.Size(791, 225);
            this.chartDisplacementX.TabIndex = 1;
            // 
            // Displacement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(1312, 1052);
            this.Controls.Add(this.splitContainer);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Displacement";
            this.Text = "Displacement";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panelROI.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROIDest)).EndInit();
            this.panelROIHeader.ResumeLayout(false);
            this.panelROIHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROISource)).EndInit();
            this.panelInputs.ResumeLayout(false);
            this.panelInputs.PerformLayout();
            this.panelInputLabel.ResumeLayout(false);
            this.panelInputLabel.PerformLayout();
            this.panelError.ResumeLayout(false);
            this.panelError.PerformLayout();
            this.panelDispY.ResumeLayout(false);
            this.panelDispY.PerformLayout();
            this.panelDispX.ResumeLayout(false);
            this.panelDispX.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementX)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer;
        private DevExpress.XtraCharts.ChartControl chartDisplacementX;
        private DevExpress.XtraCharts.ChartControl chartDisplacementY;
        private System.Windows.Forms.Panel panelError;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panelDispY;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelDispX;
        private System.Windows.Forms.Label label2;
        private DevExpress.XtraCharts.ChartControl chartError;
        private System.Windows.Forms.Panel panelInputs;
        private System.Windows.Forms.Panel panelImageControl;
        private System.Windows.Forms.Button buttonExportY;
        private System.Windows.Forms.Button buttonExportX;
        private System.Windows.Forms.Panel panelROI;
        private System.Windows.Forms.Panel panelROIHeader;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox pictureBoxROISource;
        private System.Windows.Forms.Panel panelInputLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textFlowEpsilon;
        private System.Windows.Forms.TextBox textMaxIterations;
        private System.Windows.Forms.TextBox textNumFeat;
        private System.Windows.Forms.Label labelFlowEpsilon;
        private System.Windows.Forms.Label labelNumIterations;
        private System.Windows.Forms.Label labelNumFeatures;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button buttonRefresh;
        private System.Windows.Forms.TextBox textMaxPyramidLevels;
        private System.Windows.Forms.TextBox textSearchWindowSize;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox comboBoxFeatureType;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboBoxComparison;
        private System.Windows.Forms.Label labelComparison;
        private System.Windows.Forms.Label labelPkPkY;
        private System.Windows.Forms.Label labelDispPkY;
        private System.Windows.Forms.Label labelPkPkX;
        private System.Windows.Forms.Label labelDispPkX;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox comboDisplayUnits;
        private System.Windows.Forms.TextBox textBoxDistance;
        private System.Windows.Forms.TextBox textBoxFocalLength;
        private System.Windows.Forms.TextBox textBoxFrameRate;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label labelDistance;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox textBoxPixelSize;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonPrev;
        private System.Windows.Forms.Label labelIdxLabel;
        private System.Windows.Forms.TextBox textBoxImgIdx;
        private System.Windows.Forms.PictureBox pictureBoxROIDest;
        private System.Windows.Forms.Button buttonExportSpecY;
        private System.Windows.Forms.Button buttonExportSpecX;
        private System.Windows.Forms.CheckBox checkAdjustDC;
        private System.Windows.Forms.CheckBox checkAddFeatureLocation;
        private System.Windows.Forms.CheckBox checkBoxTensorFlow;
        private System.Windows.Forms.CheckBox checkMeasureReads;
        private System.Windows.Forms.Button buttonDisplaySpecX;
        private System.Windows.Forms.Button buttonDisplaySpecY;
    }
}
