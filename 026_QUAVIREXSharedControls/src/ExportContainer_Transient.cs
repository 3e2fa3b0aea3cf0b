using System;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// The plotted transient waveform and its smoothed trace, sample n of both at n * DeltaTime.
	/// </summary>
	public class ExportContainer_Transient : ExportContainer_Base
	{
		private float[] _amplitudeData;
		private float[] _smoothedData;
		private double _deltaTime;
		private enDirection _direction;

		public ExportContainer_Transient(IPlotManager pltMgr, enFreqUnits freqUnits, float distance, string distanceUnit, float[] amplitudeData, float[] smoothedData,
			double deltaTime, enDirection direction, string units, string plotName)
			: base(pltMgr, freqUnits, distance, distanceUnit, units, plotName, false)
		{
			_amplitudeData = amplitudeData;
			_smoothedData = smoothedData;
			_deltaTime = deltaTime;
			_direction = direction;
		}
	}
}
