using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// A waveform plot without region, overlay or hierarchy support: one trace of evenly spaced
	/// samples against time, for reports and simple dialogs.
	/// </summary>
	public class WaveformPlotSimple : UserControl
	{
		private QuavirexPlotXY plot;

		public WaveformPlotSimple()
		{
			plot = new QuavirexPlotXY();
			plot.Name = "plot";
			plot.Dock = DockStyle.Fill;
			Controls.Add(plot);

			plot.BeginUpdate();
			QuavirexPlotSetup.SetupWaveformPlot(plot, null);
			plot.EndUpdate();
		}

		/// <summary>
		/// Shows the samples, sample n at n * deltaTime seconds. Without autoscale the amplitude
		/// axis keeps its current range.
		/// </summary>
		public void DisplayData(float[] data, double deltaTime, string amplitudeLabel, bool autoScale = true)
		{
			Data1Num wfrm = new Data1Num();
			wfrm.Populate(data.Length, data, (float)deltaTime, 0f);

			plot.BeginUpdate();
			plot.YAxisLabel = amplitudeLabel;
			plot.SetData(wfrm, null, amplitudeLabel, string.Empty, Color.Empty, false);
			plot.XAxis.SetAutoScale(false);
			if (autoScale)
				plot.YAxis.SetAutoScale(false);
			plot.EndUpdate();
		}

		public void ClearData()
		{
			plot.ClearData(true);
		}

		/// <summary> The plot as it is drawn now, at the control's size. </summary>
		public Bitmap GetBitmap()
		{
			return plot.GetPlotBitmap();
		}
	}
}
