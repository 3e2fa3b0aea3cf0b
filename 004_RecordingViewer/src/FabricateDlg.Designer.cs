namespace RecordingViewer
{
    partial class FabricateDlg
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
            this.labelX = new System.Windows.Forms.Label();
            this.textBoxLocX = new System.Windows.Forms.TextBox();
            this.textBoxLocY = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chartWaveform = new DevExpress.XtraCharts.ChartControl();
            this.buttonDisplay = new System.Windows.Forms.Button();
            this.pictureBoxImage = new System.Windows.Forms.PictureBox();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.chartSpectrum = new DevExpress.XtraCharts.ChartControl();
            this.labelFreq = new System.Windows.Forms.Label();
            this.textBoxFreq = new System.Windows.Forms.TextBox();
            this.buttonFab = new System.Windows.Forms.Button();
            this.buttonMinusX = new System.Windows.Forms.Button();
            this.buttonMinusY = new System.Windows.Forms.Button();
            this.buttonPlusX = new System.Windows.Forms.Button();
            this.buttonPlusY = new System.Windows.Forms.Button();
            this.textBoxFactor = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxNewName = new System.Windows.Forms.TextBox();
            this.buttonAddFreq = new System.Windows.Forms.Button();
            this.listBoxFreqs = new System.Windows.Forms.ListBox();
            this.labelIncludedFreqs = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxCycles = new System.Windows.Forms.TextBox();
            this.comboBoxFilterType = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.labelFreqLow = new System.Windows.Forms.Label();
            this.textBoxFreqLow = new System.Windows.Forms.TextBox();
            this.textBoxFreqHigh = new System.Windows.Forms.TextBox();
            this.labelFreqHigh = new System.Windows.Forms.Label();
            this.labelFreqInfo = new System.Windows.Forms.Label();
            this.checkBoxSimple = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.chartWaveform)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartSpectrum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView3)).BeginInit();
            this.SuspendLayout();
            // 
            // labelX
            // 
            this.labelX.AutoSize = true;
            this.labelX.Location = new System.Drawing.Point(16, 13);
            this.labelX.Name = "labelX";
            this.labelX.Size = new System.Drawing.Size(38, 13);
            this.labelX.TabIndex = 0;
            this.labelX.Text = "Loc X:";
            // 
            // textBoxLocX
            // 
            this.textBoxLocX.Location = new System.Drawing.Point(93, 10);
            this.textBoxLocX.Name = "textBoxLocX";
            this.textBoxLocX.Size = new System.Drawing.Size(48, 20);
            this.textBoxLocX.TabIndex = 1;
            this.textBoxLocX.Text = "0";
            // 
            // textBoxLocY
            // 
            this.textBoxLocY.Location = new System.Drawing.Point(93, 33);
            this.textBoxLocY.Name = "textBoxLocY";
            this.textBoxLocY.Size = new System.Drawing.Size(48, 20);
            this.textBoxLocY.TabIndex = 3;
            this.textBoxLocY.Text = "0";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 36);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Loc Y:";
            // 
            // chartWaveform
            // 
            this.chartWaveform.DataBindings = null;
            xyDiagram1.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram1.AxisY.Title.Text = "Display Units";
            xyDiagram1.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram1.EnableAxisXScrolling = true;
            xyDiagram1.EnableAxisXZooming = true;
            xyDiagram1.EnableAxisYScrolling = true;
            xyDiagram1.EnableAxisYZooming = true;
            this.chartWaveform.Diagram = xyDiagram1;
            this.chartWaveform.Legend.Name = "Default Legend";
            this.chartWaveform.Legend.TextVisible = false;
            this.chartWaveform.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
            this.chartWaveform.Location = new System.Drawing.Point(12, 282);
            this.chartWaveform.Name = "chartWaveform";
            series1.Name = "Series 1";
            series1.ShowInLegend = false;
            series1.View = lineSeriesView1;
            series2.Name = "Series 2";
            series2.ShowInLegend = false;
            series2.View = lineSeriesView2;
            this.chartWaveform.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series1,
        series2};
            this.chartWaveform.Size = new System.Drawing.Size(538, 380);
            this.chartWaveform.TabIndex = 4;
            // 
            // buttonDisplay
            // 
            this.buttonDisplay.Location = new System.Drawing.Point(78, 79);
            this.buttonDisplay.Name = "buttonDisplay";
            this.buttonDisplay.Size = new System.Drawing.Size(80, 23);
            this.buttonDisplay.TabIndex = 5;
            this.buttonDisplay.Text = "Display Wfrm";
            this.buttonDisplay.UseVisualStyleBackColor = true;
            this.buttonDisplay.Click += new System.EventHandler(this.buttonDisplay_Click);
            // 
            // pictureBoxImage
            // 
            this.pictureBoxImage.Location = new System.Drawing.Point(379, 16);
            this.pictureBoxImage.Name = "pictureBoxImage";
            this.pictureBoxImage.Size = new System.Drawing.Size(673, 248);
            this.pictureBoxImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxImage.TabIndex = 6;
            this.pictureBoxImage.TabStop = false;
            this.pictureBoxImage.Click += new System.EventHandler(this.pictureBoxImage_Click);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Location = new System.Drawing.Point(78, 55);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(80, 23);
            this.buttonUpdate.TabIndex = 7;
            this.buttonUpdate.Text = "Update";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // chartSpectrum
            // 
            this.chartSpectrum.DataBindings = null;
            xyDiagram2.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram2.AxisY.Title.Text = "Display Units";
            xyDiagram2.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram2.EnableAxisXScrolling = true;
            xyDiagram2.EnableAxisXZooming = true;
            xyDiagram2.EnableAxisYScrolling = true;
            xyDiagram2.EnableAxisYZooming = true;
            this.chartSpectrum.Diagram = xyDiagram2;
            this.chartSpectrum.Legend.Name = "Default Legend";
            this.chartSpectrum.Legend.TextVisible = false;
            this.chartSpectrum.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
            this.chartSpectrum.Location = new System.Drawing.Point(556, 282);
            this.chartSpectrum.Name = "chartSpectrum";
            series3.Name = "Series 1";
            series3.ShowInLegend = false;
            series3.View = lineSeriesView3;
            this.chartSpectrum.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series3};
            this.chartSpectrum.Size = new System.Drawing.Size(498, 380);
            this.chartSpectrum.TabIndex = 8;
            // 
            // labelFreq
            // 
            this.labelFreq.AutoSize = true;
            this.labelFreq.Location = new System.Drawing.Point(250, 70);
            this.labelFreq.Name = "labelFreq";
            this.labelFreq.Size = new System.Drawing.Size(60, 13);
            this.labelFreq.TabIndex = 9;
            this.labelFreq.Text = "Frequency:";
            // 
            // textBoxFreq
            // 
            this.textBoxFreq.Location = new System.Drawing.Point(315, 67);
            this.textBoxFreq.Name = "textBoxFreq";
            this.textBoxFreq.Size = new System.Drawing.Size(45, 20);
            this.textBoxFreq.TabIndex = 10;
            this.textBoxFreq.Text = "0";
            // 
            // buttonFab
            // 
            this.buttonFab.Location = new System.Drawing.Point(218, 237);
            this.buttonFab.Name = "buttonFab";
            this.buttonFab.Size = new System.Drawing.Size(80, 23);
            this.buttonFab.TabIndex = 11;
            this.buttonFab.Text = "Create";
            this.buttonFab.UseVisualStyleBackColor = true;
            this.buttonFab.Click += new System.EventHandler(this.buttonFab_Click);
            // 
            // buttonMinusX
            // 
            this.buttonMinusX.Location = new System.Drawing.Point(69, 10);
            this.buttonMinusX.Name = "buttonMinusX";
            this.buttonMinusX.Size = new System.Drawing.Size(20, 20);
            this.buttonMinusX.TabIndex = 12;
            this.buttonMinusX.Text = "-";
            this.buttonMinusX.UseVisualStyleBackColor = true;
            this.buttonMinusX.Click += new System.EventHandler(this.buttonMinusX_Click);
            // 
            // buttonMinusY
            // 
            this.buttonMinusY.Location = new System.Drawing.Point(69, 33);
            this.buttonMinusY.Name = "buttonMinusY";
            this.buttonMinusY.Size = new System.Drawing.Size(20, 20);
            this.buttonMinusY.TabIndex = 13;
            this.buttonMinusY.Text = "-";
            this.buttonMinusY.UseVisualStyleBackColor = true;
            this.buttonMinusY.Click += new System.EventHandler(this.buttonMinusY_Click);
            // 
            // buttonPlusX
            // 
            this.buttonPlusX.Location = new System.Drawing.Point(144, 10);
            this.buttonPlusX.Name = "buttonPlusX";
            this.buttonPlusX.Size = new System.Drawing.Size(20, 20);
            this.buttonPlusX.TabIndex = 14;
            this.buttonPlusX.Text = "+";
            this.buttonPlusX.UseVisualStyleBackColor = true;
            this.buttonPlusX.Click += new System.EventHandler(this.buttonPlusX_Click);
            // 
            // buttonPlusY
            // 
            this.buttonPlusY.Location = new System.Drawing.Point(144, 33);
            this.buttonPlusY.Name = "buttonPlusY";
            this.buttonPlusY.Size = new System.Drawing.Size(20, 20);
            this.buttonPlusY.TabIndex = 15;
            this.buttonPlusY.Text = "+";
            this.buttonPlusY.UseVisualStyleBackColor = true;
            this.buttonPlusY.Click += new System.EventHandler(this.buttonPlusY_Click);
            // 
            // textBoxFactor
            // 
            this.textBoxFactor.Location = new System.Drawing.Point(93, 133);
            this.textBoxFactor.Name = "textBoxFactor";
            this.textBoxFactor.Size = new System.Drawing.Size(65, 20);
            this.textBoxFactor.TabIndex = 17;
            this.textBoxFactor.Text = "5";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(31, 136);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(40, 13);
            this.label4.TabIndex = 18;
            this.label4.Text = "Factor:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(16, 241);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(63, 13);
            this.label5.TabIndex = 20;
            this.label5.Text = "New Name:";
            // 
            // textBoxNewName
            // 
            this.textBoxNewName.Location = new System.Drawing.Point(93, 239);
            this.textBoxNewName.Name = "textBoxNewName";
            this.textBoxNewName.Size = new System.Drawing.Size(119, 20);
            this.textBoxNewName.TabIndex = 21;
            this.textBoxNewName.Text = "?";
            // 
            // buttonAddFreq
            // 
            this.buttonAddFreq.Location = new System.Drawing.Point(315, 92);
            this.buttonAddFreq.Name = "buttonAddFreq";
            this.buttonAddFreq.Size = new System.Drawing.Size(45, 23);
            this.buttonAddFreq.TabIndex = 22;
            this.buttonAddFreq.Text = "Add";
            this.buttonAddFreq.UseVisualStyleBackColor = true;
            this.buttonAddFreq.Click += new System.EventHandler(this.buttonAddFreq_Click);
            // 
            // listBoxFreqs
            // 
            this.listBoxFreqs.FormattingEnabled = true;
            this.listBoxFreqs.Location = new System.Drawing.Point(280, 145);
            this.listBoxFreqs.Name = "listBoxFreqs";
            this.listBoxFreqs.Size = new System.Drawing.Size(80, 69);
            this.listBoxFreqs.TabIndex = 23;
            // 
            // labelIncludedFreqs
            // 
            this.labelIncludedFreqs.AutoSize = true;
            this.labelIncludedFreqs.Location = new System.Drawing.Point(251, 125);
            this.labelIncludedFreqs.Name = "labelIncludedFreqs";
            this.labelIncludedFreqs.Size = new System.Drawing.Size(86, 13);
            this.labelIncludedFreqs.TabIndex = 24;
            this.labelIncludedFreqs.Text = "Included Freqs...";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(31, 159);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(41, 13);
            this.label7.TabIndex = 26;
            this.label7.Text = "Cycles:";
            // 
            // textBoxCycles
            // 
            this.textBoxCycles.Location = new System.Drawing.Point(93, 156);
            this.textBoxCycles.Name = "textBoxCycles";
            this.textBoxCycles.Size = new System.Drawing.Size(65, 20);
            this.textBoxCycles.TabIndex = 25;
            this.textBoxCycles.Text = "3";
            // 
            // comboBoxFilterType
            // 
            this.comboBoxFilterType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFilterType.FormattingEnabled = true;
            this.comboBoxFilterType.Items.AddRange(new object[] {
            "Specific Freq(s)",
            "Bandpass",
            "Bandstop",
            "Highpass",
            "Lowpass"});
            this.comboBoxFilterType.Location = new System.Drawing.Point(254, 37);
            this.comboBoxFilterType.Name = "comboBoxFilterType";
            this.comboBoxFilterType.Size = new System.Drawing.Size(106, 21);
            this.comboBoxFilterType.TabIndex = 32;
            this.comboBoxFilterType.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilterType_SelectedIndexChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(238, 19);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(59, 13);
            this.label9.TabIndex = 33;
            this.label9.Text = "Filter Type:";
            // 
            // labelFreqLow
            // 
            this.labelFreqLow.AutoSize = true;
            this.labelFreqLow.Location = new System.Drawing.Point(249, 70);
            this.labelFreqLow.Name = "labelFreqLow";
            this.labelFreqLow.Size = new System.Drawing.Size(54, 13);
            this.labelFreqLow.TabIndex = 34;
            this.labelFreqLow.Text = "Freq Low:";
            // 
            // textBoxFreqLow
            // 
            this.textBoxFreqLow.Location = new System.Drawing.Point(315, 67);
            this.textBoxFreqLow.Name = "textBoxFreqLow";
            this.textBoxFreqLow.Size = new System.Drawing.Size(45, 20);
            this.textBoxFreqLow.TabIndex = 35;
            this.textBoxFreqLow.Text = "0";
            // 
            // textBoxFreqHigh
            // 
            this.textBoxFreqHigh.Location = new System.Drawing.Point(315, 94);
            this.textBoxFreqHigh.Name = "textBoxFreqHigh";
            this.textBoxFreqHigh.Size = new System.Drawing.Size(45, 20);
            this.textBoxFreqHigh.TabIndex = 37;
            this.textBoxFreqHigh.Text = "0";
            // 
            // labelFreqHigh
            // 
            this.labelFreqHigh.AutoSize = true;
            this.labelFreqHigh.Location = new System.Drawing.Point(249, 97);
            this.labelFreqHigh.Name = "labelFreqHigh";
            this.labelFreqHigh.Size = new System.Drawing.Size(56, 13);
            this.labelFreqHigh.TabIndex = 36;
            this.labelFreqHigh.Text = "Freq High:";
            // 
            // labelFreqInfo
            // 
            this.labelFreqInfo.AutoSize = true;
            this.labelFreqInfo.Location = new System.Drawing.Point(246, 125);
            this.labelFreqInfo.Name = "labelFreqInfo";
            this.labelFreqInfo.Size = new System.Drawing.Size(133, 13);
            this.labelFreqInfo.TabIndex = 38;
            this.labelFreqInfo.Text = "(Specified Freqs Excluded)";
            // 
            // checkBoxSimple
            // 
            this.checkBoxSimple.AutoSize = true;
            this.checkBoxSimple.Location = new System.Drawing.Point(16, 112);
            this.checkBoxSimple.Name = "checkBoxSimple";
            this.checkBoxSimple.Size = new System.Drawing.Size(146, 17);
            this.checkBoxSimple.TabIndex = 39;
            this.checkBoxSimple.Text = "Match Original Recording";
            this.checkBoxSimple.UseVisualStyleBackColor = true;
            this.checkBoxSimple.CheckedChanged += new System.EventHandler(this.checkBoxSimple_CheckedChanged);
            // 
            // FabricateDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1067, 675);
            this.Controls.Add(this.checkBoxSimple);
            this.Controls.Add(this.labelFreqInfo);
            this.Controls.Add(this.textBoxFreqHigh);
            this.Controls.Add(this.labelFreqHigh);
            this.Controls.Add(this.textBoxFreqLow);
            this.Controls.Add(this.labelFreqLow);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.comboBoxFilterType);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.textBoxCycles);
            this.Controls.Add(this.labelIncludedFreqs);
            this.Controls.Add(this.listBoxFreqs);
            this.Controls.Add(this.buttonAddFreq);
            this.Controls.Add(this.textBoxNewName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBoxFactor);
            this.Controls.Add(this.buttonPlusY);
            this.Controls.Add(this.buttonPlusX);
            this.Controls.Add(this.buttonMinusY);
            this.Controls.Add(this.buttonMinusX);
            this.Controls.Add(this.buttonFab);
            this.Controls.Add(this.textBoxFreq);
            this.Controls.Add(this.labelFreq);
            this.Controls.Add(this.chartSpectrum);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.pictureBoxImage);
            this.Controls.Add(this.buttonDisplay);
            this.Controls.Add(this.chartWaveform);
            this.Controls.Add(this.textBoxLocY);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxLocX);
            this.Controls.Add(this.labelX);
            this.MinimumSize = new System.Drawing.Size(973, 714);
            this.Name = "FabricateDlg";
            this.Text = "HDR";
            this.Resize += new System.EventHandler(this.PixelDisplay_Resize);
            ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartWaveform)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartSpectrum)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelX;
        private System.Windows.Forms.TextBox textBoxLocX;
        private System.Windows.Forms.TextBox textBoxLocY;
        private System.Windows.Forms.Label label1;
        private DevExpress.XtraCharts.ChartControl chartWaveform;
        private System.Windows.Forms.Button buttonDisplay;
        private System.Windows.Forms.PictureBox pictureBoxImage;
        private System.Windows.Forms.Button buttonUpdate;
        private DevExpress.XtraCharts.ChartControl chartSpectrum;
        private System.Windows.Forms.Label labelFreq;
        private System.Windows.Forms.TextBox textBoxFreq;
        private System.Windows.Forms.Button buttonFab;
        private System.Windows.Forms.Button buttonMinusX;
        private System.Windows.Forms.Button buttonMinusY;
        private System.Windows.Forms.Button buttonPlusX;
        private System.Windows.Forms.Button buttonPlusY;
        private System.Windows.Forms.TextBox textBoxFactor;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxNewName;
        private System.Windows.Forms.Button buttonAddFreq;
        private System.Windows.Forms.ListBox listBoxFreqs;
        private System.Windows.Forms.Label labelIncludedFreqs;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBoxCycles;
        private System.Windows.Forms.ComboBox comboBoxFilterType;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label labelFreqLow;
        private System.Windows.Forms.TextBox textBoxFreqLow;
        private System.Windows.Forms.TextBox textBoxFreqHigh;
        private System.Windows.Forms.Label labelFreqHigh;
        private System.Windows.Forms.Label labelFreqInfo;
        private System.Windows.Forms.CheckBox checkBoxSimple;
    }
}
