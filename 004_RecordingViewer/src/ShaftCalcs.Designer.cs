namespace RecordingViewer
{
    partial class ShaftCalcs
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
            DevExpress.XtraCharts.XYDiagram xyDiagram1 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series1 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView1 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.Series series2 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView2 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.XYDiagram xyDiagram2 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series3 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView3 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.Series series4 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.PointSeriesView pointSeriesView1 = new DevExpress.XtraCharts.PointSeriesView();
            DevExpress.XtraCharts.Series series5 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView4 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.Series series6 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView5 = new DevExpress.XtraCharts.LineSeriesView();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.textBoxImgIdx = new System.Windows.Forms.TextBox();
            this.labelIdxLabel = new System.Windows.Forms.Label();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonPrev = new System.Windows.Forms.Button();
            this.panelROI = new System.Windows.Forms.Panel();
            this.pictureBoxDestComp = new System.Windows.Forms.PictureBox();
            this.pictureBoxROISourceUnscaled = new System.Windows.Forms.PictureBox();
            this.pictureBoxROIDestRef = new System.Windows.Forms.PictureBox();
            this.panelROIHeader = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.pictureBoxROISource = new System.Windows.Forms.PictureBox();
            this.panelInputs = new System.Windows.Forms.Panel();
            this.checkBoxAdjThreshold = new System.Windows.Forms.CheckBox();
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
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.panelInputLabel = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.textNumFeat = new System.Windows.Forms.TextBox();
            this.labelNumFeatures = new System.Windows.Forms.Label();
            this.labelComparison = new System.Windows.Forms.Label();
            this.panelImageControl = new System.Windows.Forms.Panel();
            this.panelError = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.panelDispLine = new System.Windows.Forms.Panel();
            this.labelPkPkLine = new System.Windows.Forms.Label();
            this.labelDispPkY = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panelDispY = new System.Windows.Forms.Panel();
            this.buttonExportSpecY = new System.Windows.Forms.Button();
            this.buttonExportY = new System.Windows.Forms.Button();
            this.labelPkPkY = new System.Windows.Forms.Label();
            this.labelDispPkX = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.chartError = new DevExpress.XtraCharts.ChartControl();
            this.chartDisplacementLine = new DevExpress.XtraCharts.ChartControl();
            this.chartDisplacementY = new DevExpress.XtraCharts.ChartControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelROI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDestComp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROISourceUnscaled)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROIDestRef)).BeginInit();
            this.panelROIHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROISource)).BeginInit();
            this.panelInputs.SuspendLayout();
            this.panelInputLabel.SuspendLayout();
            this.panelError.SuspendLayout();
            this.panelDispLine.SuspendLayout();
            this.panelDispY.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView5)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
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
            this.splitContainer.Panel2.Controls.Add(this.panelDispLine);
            this.splitContainer.Panel2.Controls.Add(this.panelDispY);
            this.splitContainer.Panel2.Controls.Add(this.chartError);
            this.splitContainer.Panel2.Controls.Add(this.chartDisplacementLine);
            this.splitContainer.Panel2.Controls.Add(this.chartDisplacementY);
            this.splitContainer.Panel2.Resize += new System.EventHandler(this.splitContainer_Panel2_Resize);
            this.splitContainer.Size = new System.Drawing.Size(1120, 855);
            this.splitContainer.SplitterDistance = 413;
            this.splitContainer.TabIndex = 0;
            // 
            // textBoxImgIdx
            // 
            this.textBoxImgIdx.Location = new System.Drawing.Point(295, 230);
            this.textBoxImgIdx.Name = "textBoxImgIdx";
            this.textBoxImgIdx.Size = new System.Drawing.Size(52, 20);
            this.textBoxImgIdx.TabIndex = 91;
            this.textBoxImgIdx.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBoxImgIdx_KeyDown);
            // 
            // labelIdxLabel
            // 
            this.labelIdxLabel.AutoSize = true;
            this.labelIdxLabel.Location = new System.Drawing.Point(256, 234);
            this.labelIdxLabel.Name = "labelIdxLabel";
            this.labelIdxLabel.Size = new System.Drawing.Size(36, 13);
            this.labelIdxLabel.TabIndex = 90;
            this.labelIdxLabel.Text = "Index:";
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(184, 229);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(25, 23);
            this.buttonNext.TabIndex = 89;
            this.buttonNext.Text = ">";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonPrev
            // 
            this.buttonPrev.Location = new System.Drawing.Point(144, 229);
            this.buttonPrev.Name = "buttonPrev";
            this.buttonPrev.Size = new System.Drawing.Size(25, 23);
            this.buttonPrev.TabIndex = 88;
            this.buttonPrev.Text = "<";
            this.buttonPrev.UseVisualStyleBackColor = true;
            this.buttonPrev.Click += new System.EventHandler(this.buttonPrev_Click);
            // 
            // panelROI
            // 
            this.panelROI.Controls.Add(this.pictureBoxDestComp);
            this.panelROI.Controls.Add(this.pictureBoxROISourceUnscaled);
            this.panelROI.Controls.Add(this.pictureBoxROIDestRef);
            this.panelROI.Controls.Add(this.panelROIHeader);
            this.panelROI.Controls.Add(this.pictureBoxROISource);
            this.panelROI.Location = new System.Drawing.Point(2, 478);
            this.panelROI.Name = "panelROI";
            this.panelROI.Size = new System.Drawing.Size(408, 376);
            this.panelROI.TabIndex = 4;
            // 
            // pictureBoxDestComp
            // 
            this.pictureBoxDestComp.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxDestComp.Location = new System.Drawing.Point(201, 192);
            this.pictureBoxDestComp.Name = "pictureBoxDestComp";
            this.pictureBoxDestComp.Size = new System.Drawing.Size(195, 183);
            this.pictureBoxDestComp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxDestComp.TabIndex = 87;
            this.pictureBoxDestComp.TabStop = false;
            // 
            // pictureBoxROISourceUnscaled
            // 
            this.pictureBoxROISourceUnscaled.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxROISourceUnscaled.Location = new System.Drawing.Point(201, 25);
            this.pictureBoxROISourceUnscaled.Name = "pictureBoxROISourceUnscaled";
            this.pictureBoxROISourceUnscaled.Size = new System.Drawing.Size(204, 167);
            this.pictureBoxROISourceUnscaled.TabIndex = 86;
            this.pictureBoxROISourceUnscaled.TabStop = false;
            // 
            // pictureBoxROIDestRef
            // 
            this.pictureBoxROIDestRef.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxROIDestRef.Location = new System.Drawing.Point(1, 191);
            this.pictureBoxROIDestRef.Name = "pictureBoxROIDestRef";
            this.pictureBoxROIDestRef.Size = new System.Drawing.Size(195, 183);
            this.pictureBoxROIDestRef.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxROIDestRef.TabIndex = 85;
            this.pictureBoxROIDestRef.TabStop = false;
            // 
            // panelROIHeader
            // 
            this.panelROIHeader.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelROIHeader.Controls.Add(this.label5);
            this.panelROIHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelROIHeader.Location = new System.Drawing.Point(0, 0);
            this.panelROIHeader.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelROIHeader.Name = "panelROIHeader";
            this.panelROIHeader.Size = new System.Drawing.Size(408, 25);
            this.panelROIHeader.TabIndex = 84;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label5.Location = new System.Drawing.Point(4, 2);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 20);
            this.label5.TabIndex = 57;
            this.label5.Text = "ROI";
            // 
            // pictureBoxROISource
            // 
            this.pictureBoxROISource.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxROISource.Location = new System.Drawing.Point(1, 25);
            this.pictureBoxROISource.Name = "pictureBoxROISource";
            this.pictureBoxROISource.Size = new System.Drawing.Size(195, 167);
            this.pictureBoxROISource.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxROISource.TabIndex = 2;
            this.pictureBoxROISource.TabStop = false;
            // 
            // panelInputs
            // 
            this.panelInputs.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelInputs.Controls.Add(this.checkBoxAdjThreshold);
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
            this.panelInputs.Controls.Add(this.buttonRefresh);
            this.panelInputs.Controls.Add(this.label7);
            this.panelInputs.Controls.Add(this.label6);
            this.panelInputs.Controls.Add(this.panelInputLabel);
            this.panelInputs.Controls.Add(this.textNumFeat);
            this.panelInputs.Controls.Add(this.labelNumFeatures);
            this.panelInputs.Controls.Add(this.labelComparison);
            this.panelInputs.Location = new System.Drawing.Point(0, 255);
            this.panelInputs.Name = "panelInputs";
            this.panelInputs.Size = new System.Drawing.Size(410, 224);
            this.panelInputs.TabIndex = 3;
            this.panelInputs.Resize += new System.EventHandler(this.panelInputs_Resize);
            // 
            // checkBoxAdjThreshold
            // 
            this.checkBoxAdjThreshold.AutoSize = true;
            this.checkBoxAdjThreshold.Location = new System.Drawing.Point(204, 99);
            this.checkBoxAdjThreshold.Name = "checkBoxAdjThreshold";
            this.checkBoxAdjThreshold.Size = new System.Drawing.Size(105, 17);
            this.checkBoxAdjThreshold.TabIndex = 106;
            this.checkBoxAdjThreshold.Text = "Adjust Threshold";
            this.checkBoxAdjThreshold.UseVisualStyleBackColor = true;
            // 
            // textBoxPixelSize
            // 
            this.textBoxPixelSize.Location = new System.Drawing.Point(105, 96);
            this.textBoxPixelSize.Name = "textBoxPixelSize";
            this.textBoxPixelSize.Size = new System.Drawing.Size(70, 20);
            this.textBoxPixelSize.TabIndex = 105;
            this.textBoxPixelSize.Text = "?";
            this.textBoxPixelSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxDistance
            // 
            this.textBoxDistance.Location = new System.Drawing.Point(105, 74);
            this.textBoxDistance.Name = "textBoxDistance";
            this.textBoxDistance.Size = new System.Drawing.Size(70, 20);
            this.textBoxDistance.TabIndex = 104;
            this.textBoxDistance.Text = "?";
            this.textBoxDistance.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxFocalLength
            // 
            this.textBoxFocalLength.Location = new System.Drawing.Point(105, 52);
            this.textBoxFocalLength.Name = "textBoxFocalLength";
            this.textBoxFocalLength.Size = new System.Drawing.Size(70, 20);
            this.textBoxFocalLength.TabIndex = 103;
            this.textBoxFocalLength.Text = "?";
            this.textBoxFocalLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxFrameRate
            // 
            this.textBoxFrameRate.Location = new System.Drawing.Point(105, 31);
            this.textBoxFrameRate.Name = "textBoxFrameRate";
            this.textBoxFrameRate.Size = new System.Drawing.Size(70, 20);
            this.textBoxFrameRate.TabIndex = 102;
            this.textBoxFrameRate.Text = "?";
            this.textBoxFrameRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(8, 96);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(55, 13);
            this.label16.TabIndex = 101;
            this.label16.Text = "Pixel Size:";
            // 
            // labelDistance
            // 
            this.labelDistance.AutoSize = true;
            this.labelDistance.Location = new System.Drawing.Point(8, 76);
            this.labelDistance.Name = "labelDistance";
            this.labelDistance.Size = new System.Drawing.Size(67, 13);
            this.labelDistance.TabIndex = 100;
            this.labelDistance.Text = "Distance (ft):";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(7, 56);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(72, 13);
            this.label14.TabIndex = 99;
            this.label14.Text = "Focal Length:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(7, 35);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(65, 13);
            this.label12.TabIndex = 98;
            this.label12.Text = "Frame Rate:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(201, 78);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(71, 13);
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
            this.comboDisplayUnits.Location = new System.Drawing.Point(327, 75);
            this.comboDisplayUnits.Name = "comboDisplayUnits";
            this.comboDisplayUnits.Size = new System.Drawing.Size(69, 21);
            this.comboDisplayUnits.TabIndex = 95;
            // 
            // comboBoxComparison
            // 
            this.comboBoxComparison.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxComparison.Enabled = false;
            this.comboBoxComparison.FormattingEnabled = true;
            this.comboBoxComparison.Items.AddRange(new object[] {
            "Reference",
            "Previous"});
            this.comboBoxComparison.Location = new System.Drawing.Point(327, 51);
            this.comboBoxComparison.Name = "comboBoxComparison";
            this.comboBoxComparison.Size = new System.Drawing.Size(69, 21);
            this.comboBoxComparison.TabIndex = 94;
            // 
            // comboBoxFeatureType
            // 
            this.comboBoxFeatureType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFeatureType.FormattingEnabled = true;
            this.comboBoxFeatureType.Items.AddRange(new object[] {
            "Horizontal Edges",
            "Vertical Edges"});
            this.comboBoxFeatureType.Location = new System.Drawing.Point(105, 134);
            this.comboBoxFeatureType.Name = "comboBoxFeatureType";
            this.comboBoxFeatureType.Size = new System.Drawing.Size(70, 21);
            this.comboBoxFeatureType.TabIndex = 93;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(21, 137);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(73, 13);
            this.label10.TabIndex = 92;
            this.label10.Text = "Feature Type:";
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Location = new System.Drawing.Point(301, 156);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(95, 23);
            this.buttonRefresh.TabIndex = 87;
            this.buttonRefresh.Text = "Recalculate";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(200, 34);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(74, 13);
            this.label7.TabIndex = 86;
            this.label7.Text = "Optical Flow...";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(7, 119);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(102, 13);
            this.label6.TabIndex = 85;
            this.label6.Text = "Feature Extraction...";
            // 
            // panelInputLabel
            // 
            this.panelInputLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelInputLabel.Controls.Add(this.label4);
            this.panelInputLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelInputLabel.Location = new System.Drawing.Point(0, 0);
            this.panelInputLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelInputLabel.Name = "panelInputLabel";
            this.panelInputLabel.Size = new System.Drawing.Size(410, 25);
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
            // textNumFeat
            // 
            this.textNumFeat.Location = new System.Drawing.Point(105, 158);
            this.textNumFeat.Name = "textNumFeat";
            this.textNumFeat.Size = new System.Drawing.Size(70, 20);
            this.textNumFeat.TabIndex = 5;
            this.textNumFeat.Text = "10";
            this.textNumFeat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelNumFeatures
            // 
            this.labelNumFeatures.AutoSize = true;
            this.labelNumFeatures.Location = new System.Drawing.Point(20, 160);
            this.labelNumFeatures.Name = "labelNumFeatures";
            this.labelNumFeatures.Size = new System.Drawing.Size(76, 13);
            this.labelNumFeatures.TabIndex = 1;
            this.labelNumFeatures.Text = "Num Features:";
            // 
            // labelComparison
            // 
            this.labelComparison.AutoSize = true;
            this.labelComparison.Location = new System.Drawing.Point(213, 55);
            this.labelComparison.Name = "labelComparison";
            this.labelComparison.Size = new System.Drawing.Size(65, 13);
            this.labelComparison.TabIndex = 0;
            this.labelComparison.Text = "Comparison:";
            // 
            // panelImageControl
            // 
            this.panelImageControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImageControl.Location = new System.Drawing.Point(10, 2);
            this.panelImageControl.Name = "panelImageControl";
            this.panelImageControl.Size = new System.Drawing.Size(337, 225);
            this.panelImageControl.TabIndex = 2;
            // 
            // panelError
            // 
            this.panelError.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelError.Controls.Add(this.label3);
            this.panelError.Location = new System.Drawing.Point(0, 422);
            this.panelError.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelError.Name = "panelError";
            this.panelError.Size = new System.Drawing.Size(699, 25);
            this.panelError.TabIndex = 80;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label3.Location = new System.Drawing.Point(4, 2);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(126, 20);
            this.label3.TabIndex = 57;
            this.label3.Text = "Error (Avg, Max)";
            // 
            // panelDispLine
            // 
            this.panelDispLine.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelDispLine.Controls.Add(this.labelPkPkLine);
            this.panelDispLine.Controls.Add(this.labelDispPkY);
            this.panelDispLine.Controls.Add(this.label1);
            this.panelDispLine.Location = new System.Drawing.Point(0, 216);
            this.panelDispLine.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelDispLine.Name = "panelDispLine";
            this.panelDispLine.Size = new System.Drawing.Size(699, 25);
            this.panelDispLine.TabIndex = 79;
            // 
            // labelPkPkLine
            // 
            this.labelPkPkLine.AutoSize = true;
            this.labelPkPkLine.Location = new System.Drawing.Point(588, 7);
            this.labelPkPkLine.Name = "labelPkPkLine";
            this.labelPkPkLine.Size = new System.Drawing.Size(13, 13);
            this.labelPkPkLine.TabIndex = 95;
            this.labelPkPkLine.Text = "?";
            // 
            // labelDispPkY
            // 
            this.labelDispPkY.AutoSize = true;
            this.labelDispPkY.Location = new System.Drawing.Point(544, 7);
            this.labelDispPkY.Name = "labelDispPkY";
            this.labelDispPkY.Size = new System.Drawing.Size(38, 13);
            this.labelDispPkY.TabIndex = 94;
            this.labelDispPkY.Text = "Pk-pk:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.Location = new System.Drawing.Point(4, 2);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 20);
            this.label1.TabIndex = 57;
            this.label1.Text = "Line Values";
            // 
            // panelDispY
            // 
            this.panelDispY.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelDispY.Controls.Add(this.buttonExportSpecY);
            this.panelDispY.Controls.Add(this.buttonExportY);
            this.panelDispY.Controls.Add(this.labelPkPkY);
            this.panelDispY.Controls.Add(this.labelDispPkX);
            this.panelDispY.Controls.Add(this.label2);
            this.panelDispY.Location = new System.Drawing.Point(0, 0);
            this.panelDispY.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelDispY.Name = "panelDispY";
            this.panelDispY.Size = new System.Drawing.Size(699, 25);
            this.panelDispY.TabIndex = 78;
            // 
            // buttonExportSpecY
            // 
            this.buttonExportSpecY.Location = new System.Drawing.Point(535, 2);
            this.buttonExportSpecY.Name = "buttonExportSpecY";
            this.buttonExportSpecY.Size = new System.Drawing.Size(76, 22);
            this.buttonExportSpecY.TabIndex = 97;
            this.buttonExportSpecY.Text = "Export Spec";
            this.buttonExportSpecY.UseVisualStyleBackColor = true;
            this.buttonExportSpecY.Click += new System.EventHandler(this.buttonExportSpecY_Click);
            // 
            // buttonExportY
            // 
            this.buttonExportY.Location = new System.Drawing.Point(458, 2);
            this.buttonExportY.Name = "buttonExportY";
            this.buttonExportY.Size = new System.Drawing.Size(74, 22);
            this.buttonExportY.TabIndex = 95;
            this.buttonExportY.Text = "Export Wfrm";
            this.buttonExportY.UseVisualStyleBackColor = true;
            this.buttonExportY.Click += new System.EventHandler(this.buttonExportY_Click);
            // 
            // labelPkPkY
            // 
            this.labelPkPkY.AutoSize = true;
            this.labelPkPkY.Location = new System.Drawing.Point(431, 6);
            this.labelPkPkY.Name = "labelPkPkY";
            this.labelPkPkY.Size = new System.Drawing.Size(13, 13);
            this.labelPkPkY.TabIndex = 94;
            this.labelPkPkY.Text = "?";
            // 
            // labelDispPkX
            // 
            this.labelDispPkX.AutoSize = true;
            this.labelDispPkX.Location = new System.Drawing.Point(387, 6);
            this.labelDispPkX.Name = "labelDispPkX";
            this.labelDispPkX.Size = new System.Drawing.Size(38, 13);
            this.labelDispPkX.TabIndex = 93;
            this.labelDispPkX.Text = "Pk-pk:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label2.Location = new System.Drawing.Point(4, 2);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(18, 20);
            this.label2.TabIndex = 57;
            this.label2.Text = "Y";
            // 
            // chartError
            // 
            this.chartError.DataBindings = null;
            xyDiagram1.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram1.AxisY.VisibleInPanesSerializable = "-1";
            this.chartError.Diagram = xyDiagram1;
            this.chartError.Legend.Name = "Default Legend";
            this.chartError.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
            this.chartError.Location = new System.Drawing.Point(22, 448);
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
            this.chartError.Size = new System.Drawing.Size(669, 201);
            this.chartError.TabIndex = 3;
            // 
            // chartDisplacementLine
            // 
            this.chartDisplacementLine.DataBindings = null;
            this.chartDisplacementLine.Legend.Name = "Default Legend";
            this.chartDisplacementLine.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
            this.chartDisplacementLine.Location = new System.Drawing.Point(21, 240);
            this.chartDisplacementLine.Name = "chartDisplacementLine";
            this.chartDisplacementLine.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.chartDisplacementLine.Size = new System.Drawing.Size(679, 172);
            this.chartDisplacementLine.TabIndex = 2;
            // 
            // chartDisplacementY
            // 
            this.chartDisplacementY.DataBindings = null;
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
            this.chartDisplacementY.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
            this.chartDisplacementY.Location = new System.Drawing.Point(18, 25);
            this.chartDisplacementY.Name = "chartDisplacementY";
            series3.Name = "Series 1";
            series3.ShowInLegend = false;
            series3.View = lineSeriesView3;
            series4.Name = "Series 2";
            series4.View = pointSeriesView1;
            series5.Name = "Series 3";
            series5.View = lineSeriesView4;
            series6.Name = "Series 4";
            series6.View = lineSeriesView5;
            this.chartDisplacementY.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
            series3,
            series4,
            series5,
            series6};
            this.chartDisplacementY.Size = new System.Drawing.Size(668, 183);
            this.chartDisplacementY.TabIndex = 1;
            // 
            // ShaftCalcs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(1120, 855);
            this.Controls.Add(this.splitContainer);
            this.Name = "ShaftCalcs";
            this.Text = "Displacement";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panelROI.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDestComp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROISourceUnscaled)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROIDestRef)).EndInit();
            this.panelROIHeader.ResumeLayout(false);
            this.panelROIHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROISource)).EndInit();
            this.panelInputs.ResumeLayout(false);
            this.panelInputs.PerformLayout();
            this.panelInputLabel.ResumeLayout(false);
            this.panelInputLabel.PerformLayout();
            this.panelError.ResumeLayout(false);
            this.panelError.PerformLayout();
            this.panelDispLine.ResumeLayout(false);
            this.panelDispLine.PerformLayout();
            this.panelDispY.ResumeLayout(false);
            this.panelDispY.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementY)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer;
        private DevExpress.XtraCharts.ChartControl chartDisplacementY;
        private DevExpress.XtraCharts.ChartControl chartDisplacementLine;
        private System.Windows.Forms.Panel panelError;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panelDispLine;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelDispY;
        private System.Windows.Forms.Label label2;
        private DevExpress.XtraCharts.ChartControl chartError;
        private System.Windows.Forms.Panel panelInputs;
        private System.Windows.Forms.Panel panelImageControl;
        private System.Windows.Forms.Panel panelROI;
        private System.Windows.Forms.Panel panelROIHeader;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox pictureBoxROISource;
        private System.Windows.Forms.Panel panelInputLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textNumFeat;
        private System.Windows.Forms.Label labelNumFeatures;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button buttonRefresh;
        private System.Windows.Forms.ComboBox comboBoxFeatureType;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboBoxComparison;
        private System.Windows.Forms.Label labelComparison;
        private System.Windows.Forms.Label labelPkPkLine;
        private System.Windows.Forms.Label labelDispPkY;
        private System.Windows.Forms.Label labelPkPkY;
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
        private System.Windows.Forms.PictureBox pictureBoxROIDestRef;
        private System.Windows.Forms.Button buttonExportSpecY;
        private System.Windows.Forms.Button buttonExportY;
        private System.Windows.Forms.PictureBox pictureBoxROISourceUnscaled;
        private System.Windows.Forms.CheckBox checkBoxAdjThreshold;
        private System.Windows.Forms.PictureBox pictureBoxDestComp;
    }
}
