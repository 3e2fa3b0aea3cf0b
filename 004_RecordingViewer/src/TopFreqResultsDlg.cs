/*
 * Dialog that plots an amplitude spectrum and lists its strongest peaks. SetData drops the first
 * two bins, rescales the rest to a percentage of their maximum and draws them against frequency on
 * the chart's single series. It then fills the list box with the peaks that stand clearly above
 * the mean level. The resize handler keeps the chart, list and OK button placed relative to the
 * client area.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using DevExpress.XtraCharts;

namespace RecordingViewer
{
	/// <summary>
	/// Summary description for TopFreqResultsDlg.
	/// </summary>
	public class TopFreqResultsDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button1;
		private DevExpress.XtraCharts.ChartControl chartControl1;
		private System.Windows.Forms.ListBox listBoxResults;
		
		public TopFreqResultsDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			(((XYDiagram)chartControl1.Diagram).AxisX).Title.Text = "Freq (Hz)";
			(((XYDiagram)chartControl1.Diagram).AxisY).Title.Text = "Amplitude";

			// Running the resize layout once here replaces the designer sizes, so the first layout
			// follows the same formula as later resizes.
			TopFreqResultsDlg_Resize( this, null );
		}

        public void SetData( double[] arData, double deltaFreq)
        {
            // Bins 0 and 1 are skipped. arData needs at least three values, since Max throws
            // InvalidOperationException on an empty copy.
            double[] arData2 = new double[arData.Length - 2];
            Array.Copy(arData, 2, arData2, 0, arData.Length - 2);

            double maxAmp   = arData2.Max();
            float[] arData3 = new float[arData2.Length];

            DevExpress.XtraCharts.Series sRes = chartControl1.Series[0];
            sRes.Points.Clear();

            for (int i = 2; i < arData.Length; i++)
            {
                // 100% max
                arData3[i - 2] = (float)((arData[i] / maxAmp) * 100.0f);
                // For example, with deltaFreq 10 and arData {9, 9, 2, 4, 1}, bins 2 to 4 plot at
                // 20, 30 and 40 Hz as 50, 100 and 25 percent.
                float freq    = (float)(i * deltaFreq);

                sRes.Points.Add(new SeriesPoint(freq, new double[] { arData3[i - 2] }));
            }

            double fAverage = arData3.Average();

            QUAVIREX.Calculations.PeakUtil peakUtil = new QUAVIREX.Calculations.PeakUtil(null);
            // PeakList works on the shifted array, whose first value is bin 2, as on the chart's
            // frequency axis.
            QUAVIREX.Calculations.Peak[] peaks = peakUtil.PeakList(10, arData3, (float)deltaFreq, (float)(2 * deltaFreq));

            this.listBoxResults.Items.Clear();
            // convert to freq
            for (int i = 0; i < peaks.Length; i++)
            {
                QUAVIREX.Calculations.Peak peak = peaks[i];
                float fLevelPerc = peak.Amplitude;

                // Only peaks above 110 percent of the mean level are listed. In the example above
                // the mean is about 58.3, so the threshold is about 64.2 and only the 100 percent
                // point can pass. The printed number is the peak's index in peaks, so gaps appear
                // where peaks are filtered out.
                if (fLevelPerc > fAverage * 1.1)
                {
                    float fFreq = (float)peak.Coordinate;

                    string str2 = i.ToString() +") " + fFreq.ToString("0.00") + " Hz  (" + fLevelPerc.ToString("0.00") + ")";
                    this.listBoxResults.Items.Add(str2);
                }
            }
        }

		private void TopFreqResultsDlg_Resize(object sender, System.EventArgs e)
		{
			int sep = 10;

			// The chart keeps 150 + 3*sep pixels to its right for the list and margins. At the
			// default 800 by 450 client size the chart becomes 620 by 380, the list moves to x
			// 642, and the button moves to (700, 410).
			this.chartControl1.Size = new System.Drawing.Size(this.ClientSize.Width - 150 - sep*3, this.ClientSize.Height - 70);
			
			this.listBoxResults.Size = new System.Drawing.Size(this.listBoxResults.Width, this.ClientSize.Height - 70);
			this.listBoxResults.Location = new System.Drawing.Point(
				this.chartControl1.Location.X + this.chartControl1.Width + sep, this.listBoxResults.Location.Y);

			this.button1.Location = new System.Drawing.Point(this.ClientSize.Width - 100, this.ClientSize.Height - 40);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            DevExpress.XtraCharts.XYDiagram xyDiagram2 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series2 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView2 = new DevExpress.XtraCharts.LineSeriesView();
            this.button1 = new System.Windows.Forms.Button();
            this.chartControl1 = new DevExpress.XtraCharts.ChartControl();
            this.listBoxResults = new System.Windows.Forms.ListBox();
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).BeginInit();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(713, 415);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // chartControl1
            // 
            this.chartControl1.DataBindings = null;
            xyDiagram2.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram2.AxisY.VisibleInPanesSerializable = "-1";
            this.chartControl1.Diagram = xyDiagram2;
            this.chartControl1.Legend.Name = "Default Legend";
            this.chartControl1.Legend.Visibility = DevExpress.Utils.DefaultBoolean.True;
            this.chartControl1.Location = new System.Drawing.Point(12, 12);
            this.chartControl1.Name = "chartControl1";
            series2.Name = "Series 1";
            series2.View = lineSeriesView2;
            this.chartControl1.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series2};
            this.chartControl1.Size = new System.Drawing.Size(612, 397);
            this.chartControl1.TabIndex = 1;
            // 
            // listBoxResults
            // 
            this.listBoxResults.FormattingEnabled = true;
            this.listBoxResults.Location = new System.Drawing.Point(630, 12);
            this.listBoxResults.Name = "listBoxResults";
            this.listBoxResults.Size = new System.Drawing.Size(153, 394);
            this.listBoxResults.TabIndex = 2;
            // 
            // TopFreqResultsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.listBoxResults);
            this.Controls.Add(this.chartControl1);
            this.Controls.Add(this.button1);
            this.Name = "TopFreqResultsDlg";
            this.Text = "TopFreqResultsDlg";
            this.Resize += new System.EventHandler(this.TopFreqResultsDlg_Resize);
            ((System.ComponentModel.ISupportInitialize)(xyDiagram2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).EndInit();
            this.ResumeLayout(false);
		}
		#endregion
		#endregion

	}
}
