using System;
using System.Collections.Generic;
using System.Text;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// What every plot hands to a CSV export: the plot's name, its amplitude units and where the data
	/// came from (recording, distance to the target). The derived containers add the plotted values.
	/// </summary>
	public abstract class ExportContainer_Base
	{
		protected IPlotManager _pltMgr;
		protected enFreqUnits _freqUnits;
		protected float _distance;
		protected string _distanceUnit;
		protected string _units;
		protected string _plotName;
		protected bool _isHistorical;
		protected string _recordingName;
		protected DateTime _recordingTime;

		protected ExportContainer_Base(IPlotManager pltMgr, enFreqUnits freqUnits, float distance, string distanceUnit, string units, string plotName, bool isHistorical)
		{
			_pltMgr = pltMgr;
			_freqUnits = freqUnits;
			_distance = distance;
			_distanceUnit = distanceUnit;
			_units = units;
			_plotName = plotName;
			_isHistorical = isHistorical;

			// The recording is taken now: by the time the file is written another one may be open.
			Hierarchy.Recording rec = (pltMgr != null) ? pltMgr.CurrentRecording : null;
			_recordingName = (rec != null) ? rec.Name : string.Empty;
			_recordingTime = (rec != null) ? rec.TriggerDateTime : DateTime.MinValue;
		}

		public string PlotName { get { return _plotName; } }
		public string Units { get { return _units; } }
		public float Distance { get { return _distance; } }
		public string DistanceUnit { get { return _distanceUnit; } }
		public string RecordingName { get { return _recordingName; } }
		public DateTime RecordingTime { get { return _recordingTime; } }

		/// <summary>
		/// Writes the metadata lines below the plot names, one block of columns per plot: label, value
		/// and the spacer (orbit plots take one more column, for their second axis). Nothing is written
		/// when the settings turn metadata off.
		/// </summary>
		public static void AppendMetadata(AppSettingsShared settings, StringBuilder sb, List<ExportContainer_Base> list, string listSep, bool isOrbit)
		{
			if (!settings.ExportPlotMetadata)
				return;

			string pad = isOrbit ? listSep + listSep : listSep;
			string recLine = string.Empty;
			string timeLine = string.Empty;
			string distLine = string.Empty;
			for (int i = 0; i < list.Count; i++)
			{
				ExportContainer_Base ec = list[i];
				recLine += "Recording" + listSep + ec.RecordingName + pad;
				timeLine += "Recorded" + listSep + (ec.RecordingTime == DateTime.MinValue ? string.Empty : ec.RecordingTime.ToString("yyyy-MM-dd HH:mm:ss")) + pad;
				distLine += "Distance" + listSep + ec.Distance.ToString("0.000") + " " + ec.DistanceUnit + pad;
			}
			sb.AppendLine(recLine);
			sb.AppendLine(timeLine);
			sb.AppendLine(distLine);
		}
	}
}
