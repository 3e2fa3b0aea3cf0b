namespace RecordingViewer
{
    partial class SpeedFind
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
            DevExpress.XtraCharts.Series series3 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView3 = new DevExpress.XtraCharts.LineSeriesView();
            this.labelX = new System.Windows.Forms.Label();
            this.textBoxLocX = new System.Windows.Forms.TextBox();
            this.textBoxLocY = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chartWaveform = new DevExpress.XtraCharts.ChartControl();
            this.buttonDisplay = new System.Windows.Forms.Button();
            this.pictureBoxImage = new System.Windows.Forms.PictureBox();
            this.chartSpectrum = new DevExpress.XtraCharts.ChartControl();
            this.buttonUp = new System.Windows.Forms.Button();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonLeft = new System.Windows.Forms.Button();
            this.buttonRight = new System.Windows.Forms.Button();
            this.listBoxCoords = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxRadius = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.labelWfrm = new System.Windows.Forms.Label();
            this.labelSpec = new System.Windows.Forms.Label();
            this.labelLoc = new System.Windows.Forms.Label();
            this.labelLocSpeed = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.chartWaveform)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartSpectrum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView3)).BeginInit();
            this.SuspendLayout();
            // 
            // labelX
            // 
            this.labelX.AutoSize = true;
            this.labelX.Location = new System.Drawing.Point(10, 144);
            this.labelX.Name = "labelX";
            this.labelX.Size = new System.Drawing.Size(17, 13);
            this.labelX.TabIndex = 0;
            this.labelX.Text = "X:";
            // 
            // textBoxLocX
            // 
            this.textBoxLocX.Location = new System.Drawing.Point(43, 141);
            this.textBoxLocX.Name = "textBoxLocX";
            this.textBoxLocX.Size = new System.Drawing.Size(53, 20);
            this.textBoxLocX.TabIndex = 1;
            this.textBoxLocX.Text = "0";
            this.textBoxLocX.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxLoc_KeyPress);
            // 
            // textBoxLocY
            // 
            this.textBoxLocY.Location = new System.Drawing.Point(43, 167);
            this.textBoxLocY.Name = "textBoxLocY";
            this.textBoxLocY.Size = new System.Drawing.Size(53, 20);
            this.textBoxLocY.TabIndex = 3;
            this.textBoxLocY.Text = "0";
            this.textBoxLocY.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxLoc_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 170);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(17, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Y:";
            // 
            // chartWaveform
            // 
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
            this.chartWaveform.Location = new System.Drawing.Point(11, 287);
            this.chartWaveform.Name = "chartWaveform";
            series1.Name = "Series 1";
            series1.ShowInLegend = false;
            series1.View = lineSeriesView1;
            this.chartWaveform.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series1};
            this.chartWaveform.Size = new System.Drawing.Size(477, 380);
            this.chartWaveform.TabIndex = 4;
            // 
            // buttonDisplay
            // 
            this.buttonDisplay.Location = new System.Drawing.Point(57, 239);
            this.buttonDisplay.Name = "buttonDisplay";
            this.buttonDisplay.Size = new System.Drawing.Size(75, 23);
            this.buttonDisplay.TabIndex = 5;
            this.buttonDisplay.Text = "Display";
            this.buttonDisplay.UseVisualStyleBackColor = true;
            this.buttonDisplay.Click += new System.EventHandler(this.buttonDisplay_Click);
            // 
            // pictureBoxImage
            // 
            this.pictureBoxImage.Location = new System.Drawing.Point(199, 7);
            this.pictureBoxImage.Name = "pictureBoxImage";
            this.pictureBoxImage.Size = new System.Drawing.Size(746, 248);
            this.pictureBoxImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxImage.TabIndex = 6;
            this.pictureBoxImage.TabStop = false;
            this.pictureBoxImage.Click += new System.EventHandler(this.pictureBoxImage_Click);
            // 
            // chartSpectrum
            // 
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
            this.chartSpectrum.Location = new System.Drawing.Point(495, 287);
            this.chartSpectrum.Name = "chartSpectrum";
            series2.Name = "Series 1";
            series2.ShowInLegend = false;
            series2.View = lineSeriesView2;
            series3.Name = "Series 2";
            series3.View = lineSeriesView3;
            this.chartSpectrum.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series2,
        series3};
            this.chartSpectrum.Size = new System.Drawing.Size(447, 380);
            this.chartSpectrum.TabIndex = 8;
            // 
            // buttonUp
            // 
            this.buttonUp.Location = new System.Drawing.Point(124, 133);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(22, 22);
            this.buttonUp.TabIndex = 9;
            this.buttonUp.Text = "U";
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new System.EventHandler(this.buttonDirection_Click);
            // 
            // buttonDown
            // 
            this.buttonDown.Location = new System.Drawing.Point(124, 175);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(22, 22);
            this.buttonDown.TabIndex = 10;
            this.buttonDown.Text = "D";
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new System.EventHandler(this.buttonDirection_Click);
            // 
            // buttonLeft
            // 
            this.buttonLeft.Location = new System.Drawing.Point(103, 154);
            this.buttonLeft.Name = "buttonLeft";
            this.buttonLeft.Size = new System.Drawing.Size(22, 22);
            this.buttonLeft.TabIndex = 11;
            this.buttonLeft.Text = "L";
            this.buttonLeft.UseVisualStyleBackColor = true;
            this.buttonLeft.Click += new System.EventHandler(this.buttonDirection_Click);
            // 
            // buttonRight
            // 
            this.buttonRight.Location = new System.Drawing.Point(145, 154);
            this.buttonRight.Name = "buttonRight";
            this.buttonRight.Size = new System.Drawing.Size(22, 22);
            this.buttonRight.TabIndex = 12;
            this.buttonRight.Text = "R";
            this.buttonRight.UseVisualStyleBackColor = true;
            this.buttonRight.Click += new System.EventHandler(this.buttonDirection_Click);
            // 
            // listBoxCoords
            // 
            this.listBoxCoords.FormattingEnabled = true;
            this.listBoxCoords.Location = new System.Drawing.Point(23, 27);
            this.listBoxCoords.Name = "listBoxCoords";
            this.listBoxCoords.Size = new System.Drawing.Size(120, 95);
            this.listBoxCoords.TabIndex = 13;
            this.listBoxCoords.SelectedIndexChanged += new System.EventHandler(this.listBoxCoords_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(116, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = "Imported Coordinates...";
            // 
            // textBoxRadius
            // 
            this.textBoxRadius.Location = new System.Drawing.Point(69, 211);
            this.textBoxRadius.Name = "textBoxRadius";
            this.textBoxRadius.Size = new System.Drawing.Size(53, 20);
            this.textBoxRadius.TabIndex = 16;
            this.textBoxRadius.Text = "2";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 214);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(43, 13);
            this.label3.TabIndex = 15;
            this.label3.Text = "Radius:";
            // 
            // labelWfrm
            // 
            this.labelWfrm.AutoSize = true;
            this.labelWfrm.Location = new System.Drawing.Point(11, 271);
            this.labelWfrm.Name = "labelWfrm";
            this.labelWfrm.Size = new System.Drawing.Size(41, 13);
            this.labelWfrm.TabIndex = 17;
            this.labelWfrm.Text = "Wfrm...";
            // 
            // labelSpec
            // 
            this.labelSpec.AutoSize = true;
            this.labelSpec.Location = new System.Drawing.Point(492, 271);
            this.labelSpec.Name = "labelSpec";
            this.labelSpec.Size = new System.Drawing.Size(63, 13);
            this.labelSpec.TabIndex = 18;
            this.labelSpec.Text = "Avg Spec...";
            // 
            // labelLoc
            // 
            this.labelLoc.AutoSize = true;
            this.labelLoc.Location = new System.Drawing.Point(788, 271);
            this.labelLoc.Name = "labelLoc";
            this.labelLoc.Size = new System.Drawing.Size(62, 13);
            this.labelLoc.TabIndex = 19;
            this.labelLoc.Text = "Loc Speed:";
            // 
            // labelLocSpeed
            // 
            this.labelLocSpeed.AutoSize = true;
            this.labelLocSpeed.Location = new System.Drawing.Point(857, 271);
            this.labelLocSpeed.Name = "labelLocSpeed";
            this.labelLocSpeed.Size = new System.Drawing.Size(13, 13);
            this.labelLocSpeed.TabIndex = 20;
            this.labelLocSpeed.Text = "?";
            // 
            // SpeedFind
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(957, 675);
            this.Controls.Add(this.labelLocSpeed);
            this.Controls.Add(this.labelLoc);
            this.Controls.Add(this.labelSpec);
            this.Controls.Add(this.labelWfrm);
            this.Controls.Add(this.textBoxRadius);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.listBoxCoords);
            this.Controls.Add(this.buttonRight);
            this.Controls.Add(this.buttonLeft);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.chartSpectrum);
            this.Controls.Add(this.pictureBoxImage);
            this.Controls.Add(this.buttonDisplay);
            this.Controls.Add(this.chartWaveform);
            this.Controls.Add(this.textBoxLocY);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxLocX);
            this.Controls.Add(this.labelX);
            this.Name = "SpeedFind";
            this.Text = "PixelDisplay";
            this.Resize += new System.EventHandler(this.SpeedFind_Resize);
            ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartWaveform)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartSpectrum)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelX;
        private System.Windows.Forms.TextBox textBoxLocX;
        private System.Windows.Forms.TextBox textBoxLocY;
        private System.Windows.Forms.Label label1;
        private DevExpress.XtraCharts.ChartControl chartWaveform;
        private System.Windows.Forms.Button buttonDisplay;
        private System.Windows.Forms.PictureBox pictureBoxImage;
        private DevExpress.XtraCharts.ChartControl chartSpectrum;
        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonLeft;
        private System.Windows.Forms.Button buttonRight;
        private System.Windows.Forms.ListBox listBoxCoords;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxRadius;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelWfrm;
        private System.Windows.Forms.Label labelSpec;
        private System.Windows.Forms.Label labelLoc;
        private System.Windows.Forms.Label labelLocSpeed;
    }
}
