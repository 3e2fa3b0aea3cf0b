/*
 * Bundles the export and attach callbacks with the shared settings so they can be handed to a plot
 * as one object; PathPlotContainer passes one of these to each new PathPlot. Everything is fixed
 * by the constructor and exposed read-only, except the navigation-context callback. That callback
 * is not a constructor argument, so it stays null until assigned through its setter.
 */
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	public class PlotDelegateContainer
	{
		private ExportWaveformDelegate _ewd;
		private ExportSpectrumDelegate _esd;
		private ExportOrbitDelegate _eod;
		private ExportTransientDelegate _etd;
		private ExportPathDelegate _epd;
		private ExportDifferenceDelegate _edd;
		private ExportTrendDelegate _etr;
		private AttachWaveformDelegate _awd;
		private AttachPathDelegate _apd;
		private AttachSpectrumDelegate _asd;

		GetNavigationContextDelegate _gncd;

		AppSettingsShared _appSettingsShared;

		/// <summary>
		/// Callers must match this parameter order exactly. The trend export delegate comes after
		/// the three attach delegates, not next to the other export delegates.
		/// </summary>
		public PlotDelegateContainer(ExportWaveformDelegate ewd,
									 ExportSpectrumDelegate esd,
									 ExportOrbitDelegate eod,
									 ExportTransientDelegate etd,
									 ExportPathDelegate epd,
									 ExportDifferenceDelegate edd,
									 AttachWaveformDelegate awd,
									 AttachPathDelegate apd,
									 AttachSpectrumDelegate asd,
									 ExportTrendDelegate etr,
									AppSettingsShared appSettingsShared)
		{
			_ewd = ewd;
			_esd = esd;
			_eod = eod;
			_etd = etd;
			_epd = epd;
			_edd = edd;
			_etr = etr;
			_awd = awd;
			_apd = apd;
			_asd = asd;

			_appSettingsShared = appSettingsShared;

		}

		public ExportWaveformDelegate ExportWaveform { get { return _ewd; } }
		public ExportSpectrumDelegate ExportSpectrum { get { return _esd; } }
		public ExportOrbitDelegate ExportOrbit { get { return _eod; } }
		public ExportTransientDelegate ExportTransient { get { return _etd; } }
		public ExportPathDelegate ExportPath { get { return _epd; } }
		public ExportDifferenceDelegate ExportDifference { get { return _edd; } }
		public ExportTrendDelegate ExportTrend { get { return _etr; } }
		public AttachWaveformDelegate AttachWaveform { get { return _awd; } }
		public AttachPathDelegate AttachPath { get { return _apd; } }
		public AttachSpectrumDelegate AttachSpectrum { get { return _asd; } }
		public GetNavigationContextDelegate GetNavigationContext { get { return _gncd; } set {_gncd = value; } }
		public AppSettingsShared SharedPrefs { get { return _appSettingsShared; } }
	}
}
