namespace RecordingViewer
{
    partial class FilteredWfrmDisplay
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DevExpress.XtraCharts.ChartControl chartControlWfrm;
        private DevExpress.XtraCharts.ChartControl chartControlSpec;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraCharts.XYDiagram xyDiagram1 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series3 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView1 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.Series series4 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView2 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.XYDiagram xyDiagram2 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series9 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView3 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.Series series10 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView4 = new DevExpress.XtraCharts.LineSeriesView();
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            chartControlWfrm = new DevExpress.XtraCharts.ChartControl();
            chartControlSpec = new DevExpress.XtraCharts.ChartControl();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)chartControlWfrm).BeginInit();
            ((System.ComponentModel.ISupportInitialize)xyDiagram1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)series3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lineSeriesView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)series4).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lineSeriesView2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chartControlSpec).BeginInit();
            ((System.ComponentModel.ISupportInitialize)xyDiagram2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)series9).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lineSeriesView3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)series10).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lineSeriesView4).BeginInit();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer1.Enabled = false;
            splitContainer1.Location = new System.Drawing.Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(chartControlWfrm);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(chartControlSpec);
            splitContainer1.Size = new System.Drawing.Size(884, 461);
            splitContainer1.SplitterDistance = 224;
            splitContainer1.TabIndex = 1;
            splitContainer1.Resize += splitContainer1_Resize;
            // 
            // chartControlWfrm
            // 
            chartControlWfrm.DataBindings = null;
            xyDiagram1.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram1.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram1.EnableAxisXScrolling = true;
            xyDiagram1.EnableAxisXZooming = true;
            xyDiagram1.EnableAxisYScrolling = true;
            xyDiagram1.EnableAxisYZooming = true;
            chartControlWfrm.Diagram = xyDiagram1;
            chartControlWfrm.Dock = System.Windows.Forms.DockStyle.Fill;
            chartControlWfrm.Legend.Name = "Default Legend";
            chartControlWfrm.Location = new System.Drawing.Point(0, 0);
            chartControlWfrm.Name = "chartControlWfrm";
            series3.Name = "Original";
            series3.View = lineSeriesView1;
            series4.Name = "Filtered";
            series4.View = lineSeriesView2;
            chartControlWfrm.SeriesSerializable = new DevExpress.XtraCharts.Series[] { series3, series4 };
            chartControlWfrm.Size = new System.Drawing.Size(884, 224);
            chartControlWfrm.TabIndex = 1;
            // 
            // chartControlSpec
            // 
            chartControlSpec.DataBindings = null;
            xyDiagram2.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram2.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram2.EnableAxisXScrolling = true;
            xyDiagram2.EnableAxisXZooming = true;
            xyDiagram2.EnableAxisYScrolling = true;
            xyDiagram2.EnableAxisYZooming = true;
            chartControlSpec.Diagram = xyDiagram2;
            chartControlSpec.Dock = System.Windows.Forms.DockStyle.Fill;
            chartControlSpec.Legend.Name = "Default Legend";
            chartControlSpec.Location = new System.Drawing.Point(0, 0);
            chartControlSpec.Name = "chartControlSpec";
            series9.Name = "Original";
            series9.View = lineSeriesView3;
            series10.Name = "Filtered";
            series10.View = lineSeriesView4;
            chartControlSpec.SeriesSerializable = new DevExpress.XtraCharts.Series[] { series9, series10 };
            chartControlSpec.Size = new System.Drawing.Size(884, 233);
            chartControlSpec.TabIndex = 2;
            // 
            // FilteredWfrmDisplay
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(884, 461);
            Controls.Add(splitContainer1);
            Name = "FilteredWfrmDisplay";
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Text = "Filtered Waveform Display";
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)xyDiagram1).EndInit();
            ((System.ComponentModel.ISupportInitialize)lineSeriesView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)series3).EndInit();
            ((System.ComponentModel.ISupportInitialize)lineSeriesView2).EndInit();
            ((System.ComponentModel.ISupportInitialize)series4).EndInit();
            ((System.ComponentModel.ISupportInitialize)chartControlWfrm).EndInit();
            ((System.ComponentModel.ISupportInitialize)xyDiagram2).EndInit();
            ((System.ComponentModel.ISupportInitialize)lineSeriesView3).EndInit();
            ((System.ComponentModel.ISupportInitialize)series9).EndInit();
            ((System.ComponentModel.ISupportInitialize)lineSeriesView4).EndInit();
            ((System.ComponentModel.ISupportInitialize)series10).EndInit();
            ((System.ComponentModel.ISupportInitialize)chartControlSpec).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
