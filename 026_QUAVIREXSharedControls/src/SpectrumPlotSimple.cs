using System;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// A spectrum plot without region, overlay or hierarchy support: one trace of evenly spaced
	/// frequency lines, for reports and simple dialogs.
	/// </summary>
	public class SpectrumPlotSimple : UserControl
	{
		private QuavirexPlotXY plot;

		public SpectrumPlotSimple()
		{
			plot = new QuavirexPlotXY();
			plot.Name = "plot";
			plot.Dock = DockStyle.Fill;
			Controls.Add(plot);

			plot.BeginUpdate();
			QuavirexPlotSetup.SetupSpectrumPlot(plot, null);
			plot.EndUpdate();
		}

		/// <summary>
		/// Shows the lines, line n at n * deltaFreq Hz; the frequency axis reads in the given units
		/// (CPM is Hz times 60).
		/// </summary>
		public void DisplayData(float[] data, float deltaFreq, string amplitudeLabel, enFreqUnits freqUnits)
		{
			Data1Num spec = new Data1Num();
			spec.Populate(data.Length, data, deltaFreq, 0f);

			plot.BeginUpdate();
			plot.YAxisLabel = amplitudeLabel;
			((FrequencyAxis)plot.XAxis).FrequencyDisplay = (freqUnits == enFreqUnits.CPM) ? FrequencyAxis.FrequencyUnits.Cpm : FrequencyAxis.FrequencyUnits.Hz;
			plot.SetData(spec, null, amplitudeLabel, string.Empty, Color.Empty, false);
			plot.XAxis.SetAutoScale(false);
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
