using System;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// The plotted samples of one waveform, evenly spaced in time from FirstTime.
	/// </summary>
	public class ExportContainer_Waveform : ExportContainer_Base
	{
		private float[] _amplitudeData;
		private double _deltaTime;
		private double _firstTime;
		private enDirection _direction;

		public ExportContainer_Waveform(IPlotManager pltMgr, enFreqUnits freqUnits, float distance, string distanceUnit, float[] amplitudeData,
			double deltaTime, double firstTime, enDirection direction, string units, string plotName, bool isHistorical)
			: base(pltMgr, freqUnits, distance, distanceUnit, units, plotName, isHistorical)
		{
			_amplitudeData = amplitudeData;
			_deltaTime = deltaTime;
			_firstTime = firstTime;
			_direction = direction;
		}

		public float[] AmplitudeData { get { return _amplitudeData; } }
		public double DeltaTime { get { return _deltaTime; } }
		public double FirstTime { get { return _firstTime; } }
	}
}
