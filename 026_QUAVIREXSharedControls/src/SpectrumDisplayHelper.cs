using DevExpress.XtraCharts;
using QUAVIREX.Common;
using System;

namespace QUAVIREX.Shared.Controls
{
	public static class SpectrumDisplayHelper
	{
		public static void UpdateUnitLabels(ChartControl chartControl, enUnitSystem unitSystem, enAmplitudeUnits ampUnits, enUnitMode[] unitModes)
		{
			// Charts 260 pixels high or shorter get the narrow form of the unit string; "???" is
			// passed for when no string can be built.
			bool narrow = (chartControl.Height <= 260);
			string unitStr = QUAVIREX.Calculations.SpectrumHelper.SpecAmplUnitString(ampUnits, unitSystem, unitModes, narrow, "???");

			((((chartControl.Diagram as XYDiagram).AxisY).Title) as AxisTitle).Text = unitStr;
		}
		public static void UpdateUnitLabels(QuavirexPlotXY plot, enUnitSystem unitSystem, enAmplitudeUnits ampUnits, enUnitMode[] unitModes)
		{
			bool narrow = (plot.Height <= 260);
			string unitStr = QUAVIREX.Calculations.SpectrumHelper.SpecAmplUnitString(ampUnits, unitSystem, unitModes, narrow, "???");

			plot.YAxisLabel = unitStr;
		}

		#region Peak Hold fns
		/// <summary>
		/// Finds a spectral peak near bin iP1, or iP2 when it is valid and fract is over 0.5, by
		/// fitting a parabola through three bins. It returns false, with all outputs zero, when the
		/// bin is at an edge or no peak is found.
		/// </summary>
		public static bool LocatePeak(int iSet, int iP1, int iP2, float fract, double deltaFreq, double frqMin, int numPnts, GetDataPointDelegate gdp,
			out double pkFrq, out double pkAmp, out double lfFrq, out double lfAmp, out double rtFrq, out double rtAmp)
		{
			pkFrq = 0.0;
			pkAmp = 0.0;
			lfFrq = 0.0;
			lfAmp = 0.0;
			rtFrq = 0.0;
			rtAmp = 0.0;

			int p = iP1;
			if ((iP2 >= 0) && ((double)fract > 0.5))
				p = iP2;
			// Check if p falls within the proper range. This check will only fail
			// if the spectrum array passed in iArray[] is corupted
			// (it was too small or data is corrupt).
			if ((p < 1) || (p > (numPnts - 2))) return false;
			// m and n are the neighbours of p; the range check above keeps both inside
			// 0..numPnts-1.
			int m = p - 1;
			int n = p + 1;
			object[] gdpReturn = null;
			gdpReturn = gdp(iSet, p);
			double yMx = DrawingMath.ToDouble(gdpReturn[1]);
			gdpReturn = gdp(iSet, m);
			double yMin = DrawingMath.ToDouble(gdpReturn[1]);
			gdpReturn = gdp(iSet, n);
			double yRt = DrawingMath.ToDouble(gdpReturn[1]);

			// A local minimum has no peak to fit.
			if ((yMx < yMin) && (yMx < yRt))
				return false;

			// On a slope the peak lies one bin toward the higher neighbour, so p is moved there
			// and the three values are read again.
			if ((yMx > yMin) && (yMx < yRt) || ((yMx < yMin) && (yMx > yRt)))
			{
				// Peak is in the wrong bin.
				// Mimicking BBasic code, this function adjusts p by one
				// if yMyin <  yMiddle < yMax (moves to the bin on the high side)
				// or by minus one if the reverse is true.
				//
				if ((yMx > yMin) && (yMx < yRt))
					p++;
				else
					p--;

				// Reset n and m based on p.
				m = p - 1;
				n = p + 1;
				// Check if p falls within the proper range. This check will only fail
				// if the spectrum array passed in iArray[] is corupted
				// (it was too small or data is corrupt).
				if ((m < 1) || (n >= numPnts)) return false;
				gdpReturn = gdp(iSet, p);
				yMx = DrawingMath.ToDouble(gdpReturn[1]);
				gdpReturn = gdp(iSet, m);
				yMin = DrawingMath.ToDouble(gdpReturn[1]);
				gdpReturn = gdp(iSet, n);
				yRt = DrawingMath.ToDouble(gdpReturn[1]);
				if ((yMin < yMx) && (yMx < yRt))
					return false;	// Three consecutive minimums in a row which isn't saying much for Rotordynamics!
				if ((yMin > yMx) && (yMx > yRt))
					return false;	// Three consectutive maximums in a row which isn't saying much for Rotordynamics!
			}
			// Parabolic vertex offset; e.g. yMin=2, yMx=4, yRt=3 gives p + 1/6.
			double exactPk = p + (yRt - yMin) / (2.0 * (2.0 * yMx - yMin - yRt));
			// A vertex outside the three bins means the fit is not usable.
			if (!((exactPk >= m) && (exactPk <= n))) return false;

			pkFrq = exactPk * deltaFreq + frqMin;

			// Kept at 1 so the fitted amplitude is not scaled here.
			double w = 1.0; // Amplitude compensation applied separately now

			// Fit parabola on top of 3 lowest sizes of highest tone to find actual peak
			pkAmp = yMx + 0.5 * (2.0 * yMx - yMin - yRt) * w * (exactPk - p) * (exactPk - p);

			// Get the individual lower and upper frequency points
			int indexLower = (int)Math.Truncate(exactPk);
			int indexUpper = indexLower + 1;

			lfFrq = indexLower * deltaFreq + frqMin;
			gdpReturn = gdp(iSet, indexLower);
			lfAmp = DrawingMath.ToDouble(gdpReturn[1]);

			rtFrq = indexUpper * deltaFreq + frqMin;
			gdpReturn = gdp(iSet, indexUpper);
			rtAmp = DrawingMath.ToDouble(gdpReturn[1]);
			return true;
		}
		#endregion

		#region Overall calc
			
		/// <summary>
		/// Values of 0.01 or less get three decimals so small overalls are not shown as 0.00.
		/// </summary>
		public static string GenerateOverallFormatString(float overall)
		{
			return (overall > .01f)? "0.00":"0.000";
		}
		#endregion

	}
}
