using System;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// The two plotted components of a transmission path, sample n of both at n * DeltaTime.
	/// </summary>
	public class ExportContainer_TransPath : ExportContainer_Base
	{
		private float[] _amplitudeDataX;
		private float[] _amplitudeDataY;
		private double _deltaTime;
		private enDirection _direction;

		public ExportContainer_TransPath(IPlotManager pltMgr, enFreqUnits freqUnits, float distance, string distanceUnit, float[] amplitudeDataX, float[] amplitudeDataY,
			double deltaTime, enDirection direction, string units, string plotName, bool isHistorical)
			: base(pltMgr, freqUnits, distance, distanceUnit, units, plotName, isHistorical)
		{
			_amplitudeDataX = amplitudeDataX;
			_amplitudeDataY = amplitudeDataY;
			_deltaTime = deltaTime;
			_direction = direction;
		}
	}
}
