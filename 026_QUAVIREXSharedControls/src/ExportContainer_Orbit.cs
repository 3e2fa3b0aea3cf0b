using System;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// The two plotted waveforms of an orbit, sample n of both at FirstTime + n * DeltaTime.
	/// </summary>
	public class ExportContainer_Orbit : ExportContainer_Base
	{
		private float[] _amplitudeDataX;
		private float[] _amplitudeDataY;
		private double _deltaTime;
		private double _firstTime;
		private enDirectionCombination _direction;

		public ExportContainer_Orbit(IPlotManager pltMgr, enFreqUnits freqUnits, float distance, string distanceUnit, float[] amplitudeDataX, float[] amplitudeDataY,
			double deltaTime, double firstTime, enDirectionCombination direction, string units, string plotName, bool isHistorical)
			: base(pltMgr, freqUnits, distance, distanceUnit, units, plotName, isHistorical)
		{
			_amplitudeDataX = amplitudeDataX;
			_amplitudeDataY = amplitudeDataY;
			_deltaTime = deltaTime;
			_firstTime = firstTime;
			_direction = direction;
		}

		public float[] AmplitudeDataX { get { return _amplitudeDataX; } }
		public float[] AmplitudeDataY { get { return _amplitudeDataY; } }
		public double DeltaTime { get { return _deltaTime; } }
		public double FirstTime { get { return _firstTime; } }
		public enDirectionCombination Direction { get { return _direction; } }
	}
}
