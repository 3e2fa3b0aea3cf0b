using System;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// The plotted lines of one spectrum: line n lies at MinFrq + n * DeltaFrq (Hz).
	/// </summary>
	public class ExportContainer_Spectrum : ExportContainer_Base
	{
		private float[] _amplitudeData;
		private double _deltaFrq;
		private double _minFrq;
		private double _overall;
		private enDirection _direction;

		public ExportContainer_Spectrum(IPlotManager pltMgr, enFreqUnits freqUnits, float distance, string distanceUnit, float[] amplitudeData,
			double deltaFrq, double minFrq, double overall, enDirection direction, string units, string plotName, bool isHistorical)
			: base(pltMgr, freqUnits, distance, distanceUnit, units, plotName, isHistorical)
		{
			_amplitudeData = amplitudeData;
			_deltaFrq = deltaFrq;
			_minFrq = minFrq;
			_overall = overall;
			_direction = direction;
		}

		public float[] AmplitudeData { get { return _amplitudeData; } }
		public double DeltaFrq { get { return _deltaFrq; } }
		public double MinFrq { get { return _minFrq; } }
	}
}
