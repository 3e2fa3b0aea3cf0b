/*
 * Small tool window that plots a histogram and summarises its largest bin. The constructor creates
 * the plot, docks it into the designer panel and configures it inside a BeginUpdate/EndUpdate
 * pair. LoadHistogram then hands the bins to the plot, widens the Y axis to the data maximum and
 * writes a text line comparing the largest bin with a pixel total.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
    public class BandCheckResultsPopup : Form
    {
        private QuavirexPlotXY _plot;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlHistogram;
        private System.Windows.Forms.Label lblResults;

        public BandCheckResultsPopup()
        {
            InitializeComponent();

            _plot = new QuavirexPlotXY();
            this.pnlHistogram.Controls.Add(_plot);
            _plot.Dock = DockStyle.Fill;

            _plot.BeginUpdate();
            QuavirexPlotSetup.SetupXYPlot(_plot);
            _plot.YAxis.DisableContextMenuFeature(Axis.ContextMenuFeatures.Style);
            _plot.LineWidth = 0;
            _plot.LineColor = Color.FromArgb((int)79, (int)129, (int)189);
            _plot.CursorMode = PlotCursorMode.Rectangle;
            _plot.IncludedValsInAutoscaleYAxisToXAxisRange = true;
            _plot.AutoScaleYAxisToXAxisRange = true;
            _plot.XAxisLabel = "";
            _plot.YAxisLabel = "";
            _plot.EndUpdate();
        }

        public void LoadHistogram(int pixels, float[] histogram)
        {
            Data1Num newData = new Data1Num();
            newData.Populate(histogram.Length, histogram);
            _plot.SetData(newData);

            Object min, max;
            newData.GetDataLimits(1, out min, out max);
            double maxY = DrawingMath.ToDouble(max);
            // Including the maximum from the data limits in the Y axis range keeps the tallest bin
            // within the axis.
            _plot.YAxis.IncludeInRange(maxY, true, true);

            // The search starts from 0, so an empty or all-negative histogram reports a maximum of
            // 0.
            float maxPercent = 0;
            for(int ndx=0; ndx < histogram.Length; ndx++)
            {
                if (histogram[ndx] > maxPercent) maxPercent = histogram[ndx];
            }

            // For example, a largest bin of 250 with 1000 pixels reads "max = 250 / 1000
            // (25.00%)". The division is done in float, so a pixel count of 0 gives Infinity or
            // NaN instead of throwing.
            lblResults.Text = String.Format("max = {0} / {1} ({2:f2}%)", maxPercent, pixels, 100*maxPercent/pixels);
        }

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
            this.pnlHistogram = new System.Windows.Forms.Panel();
            this.lblResults = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pnlHistogram
            // 
            this.pnlHistogram.Location = new System.Drawing.Point(67, 54);
            this.pnlHistogram.Name = "pnlHistogram";
            this.pnlHistogram.Size = new System.Drawing.Size(401, 164);
            this.pnlHistogram.TabIndex = 0;
            // 
            // lblResults
            // 
            this.lblResults.Location = new System.Drawing.Point(12, 9);
            this.lblResults.Name = "lblResults";
            this.lblResults.Size = new System.Drawing.Size(509, 23);
            this.lblResults.TabIndex = 1;
            this.lblResults.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // BandCheckResultsPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(533, 276);
            this.Controls.Add(this.lblResults);
            this.Controls.Add(this.pnlHistogram);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BandCheckResultsPopup";
            this.Text = "Band Check Results";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
