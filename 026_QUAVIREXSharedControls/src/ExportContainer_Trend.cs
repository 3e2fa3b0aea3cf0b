using System;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// The plotted points of one trend: value n was taken at Times[n].
	/// </summary>
	public class ExportContainer_Trend : ExportContainer_Base
	{
		private float[] _amplitudeData;
		private DateTime[] _times;

		public ExportContainer_Trend(IPlotManager pltMgr, enFreqUnits freqUnits, float distance, string distanceUnit, float[] amplitudeData, DateTime[] times,
			string units, string plotName, bool isHistorical)
			: base(pltMgr, freqUnits, distance, distanceUnit, units, plotName, isHistorical)
		{
			_amplitudeData = amplitudeData;
			_times = times;
		}
	}
}
