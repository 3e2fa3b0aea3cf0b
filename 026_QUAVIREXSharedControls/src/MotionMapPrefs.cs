using System;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using System.IO;
using System.Globalization;

using QUAVIREX;
using QUAVIREX.Common;
using QUAVIREX.Calculations;

namespace QUAVIREX.Shared.Controls
{
//! Class to hold preferences specific to the motion map
public class MotionMapPrefs
{
	//! Determine if the state should be persisted
	public bool PersistState {
		get {return _persistState;}
		set {_persistState = value;}
		}
		
	/// <summary>
	/// While true, NotifyPrefsChanged returns at once and only _prefsChanged records that something
	/// changed; switching it back to false flushes one PrefsChanged event for all accumulated
	/// setter calls.
	/// </summary>
	public bool AccumulateChanges {
		get {return _accumulate;}
		set {
			if (_accumulate != value) {
				_accumulate = value;
				// When this flag is set to false, fire a 'PrefsChanged' event
				// in case there are some accumulated changes
				if (! _accumulate)	NotifyPrefsChanged();
				}
			}
		}

	//! Retrieve the motion map amplitude units as an enMotMapAmplitudUnits value
	public enMotMapAmplitudeUnits MotMapAmplUnits {
		get {return _motMapAmplUnits;}
		set {
			if (_motMapAmplUnits != value) {
				_motMapAmplUnits = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}

	//! Retrieve the motion map directionality as an enMotMapDirectionality value
	public enMotMapDirectionality MotMapDirection {
		get {return _motMapDirection;}
		set {
			if (_motMapDirection != value) {
				_motMapDirection = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}

	//! Retrieve the motion map spectral type as an enMotMapSpecType value
	public enMotMapSpecType MotMapSpecType {
		get {return _motMapSpecType;}
		set {
			if (_motMapSpecType != value) {
				_motMapSpecType = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}
		
	//! Retrieve the motion map spectral type string for use in the UI
	public string MotMapSpecTypeString {
		get {
			switch (_motMapSpecType) {
				case enMotMapSpecType.StdDev	: return SPEC_TYPE_STDDEV;
				case enMotMapSpecType.Average	: return SPEC_TYPE_AVERAGE;
				case enMotMapSpecType.Peak		: return SPEC_TYPE_PEAK;
				default: break;
				}
			// Only the three listed spec types have a UI string; any other value, e.g. from
			// restored XML, throws.
			throw new Exception("MotMapPrefs.MotMapSpecTypeString - invalid _motMapSpecType");
			}
		}
		
	//! Convert a spec type UI string to a enMotMapSpecType value
	public enMotMapSpecType MotMapSpecTypeFromString (string str)
	{
		// Exact, case-sensitive match against the UI constants; null or unknown text throws.
		if (str == SPEC_TYPE_STDDEV) return enMotMapSpecType.StdDev;
		else if (str == SPEC_TYPE_AVERAGE) return enMotMapSpecType.Average;
		else if (str == SPEC_TYPE_PEAK) return enMotMapSpecType.Peak;
		throw new Exception("MotMapPrefs.MotMapSpecTypeFromString - unrecognized string '" + str + "'");
		}
		
	//! Retrieve the phase map amplitude units as an enMotMapAmplitudUnits value
	public enMotMapAmplitudeUnits PhsMapAmplUnits {
		get {return _phsMapAmplUnits;}
		set {
			if (_phsMapAmplUnits != value) {
				_phsMapAmplUnits = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}

	//! Retrieve the phase map directionality as an enPhsMapDirectionality value
	public enMotMapDirectionality PhsMapDirection {
		get {return _phsMapDirection;}
		set {
			if (_phsMapDirection != value) {
				_phsMapDirection = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}

	//! Retrieve the phase map spectral type as an enPhsMapSpecType value
	public enMotMapSpecType PhsMapSpecType {
		get {return _phsMapSpecType;}
		set {
			if (_phsMapSpecType != value) {
				_phsMapSpecType = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}
		
	//! Retrieve the motion map spectral type string for use in the UI
	public string PhsMapSpecTypeString {
		get {
			// Phase maps offer no Std Dev, so a phase spec type of StdDev throws here even though
			// the setter and the constructor default accept it.
			switch (_phsMapSpecType) {
				case enMotMapSpecType.Average	: return SPEC_TYPE_AVERAGE;
				case enMotMapSpecType.Peak		: return SPEC_TYPE_PEAK;
				default: break;
				}
			throw new Exception("MotMapPrefs.PhsMapSpecTypeString - invalid _phsMapSpecType");
			}
		}
		
	//! Retrieve the alarm eval param type as an enAlarmEvalParamType value
	public enAlarmEvalParamType AlarmEvalParamType {
		get {return _alarmEvalParamType;}
		set {
			if (_alarmEvalParamType != value) {
				_alarmEvalParamType = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}
		
		//! Retrieve the spectrum type string for use in the UI
		public string AlarmEvalParamTypeString {
			get {
				switch (_alarmEvalParamType) {
					case enAlarmEvalParamType.EvaluateAll		: return ALARM_EVAL_TYPE_ALL;
					case enAlarmEvalParamType.SpecOverall		: return ALARM_EVAL_TYPE_SPEC_OVERALL;
					case enAlarmEvalParamType.WfrmMaxPk			: return ALARM_EVAL_TYPE_WFRM_MAX_PK;
					case enAlarmEvalParamType.PipingEI3160	: return ALARM_EVAL_TYPE_PIPING_EI3160;
					default: break;
					}
				throw new Exception("MotMapPrefs.AlarmEvalParamTypeString - invalid _alarmEvalParamType");
				}
			}
			
		//! Convert a spec type UI string to a enMotMapSpecType value
		public enAlarmEvalParamType AlarmEvalParamTypeFromString (string str)
		{
			// Inverse of AlarmEvalParamTypeString; the four strings must stay in step with that
			// switch.
			if (str == ALARM_EVAL_TYPE_ALL) return enAlarmEvalParamType.EvaluateAll;
			else if (str == ALARM_EVAL_TYPE_SPEC_OVERALL) return enAlarmEvalParamType.SpecOverall;
			else if (str == ALARM_EVAL_TYPE_WFRM_MAX_PK) return enAlarmEvalParamType.WfrmMaxPk;
			else if (str == ALARM_EVAL_TYPE_PIPING_EI3160) return enAlarmEvalParamType.PipingEI3160;
			throw new Exception("MotMapPrefs.AlarmEvalParamTypeFromString - unrecognized string '" + str + "'");
			}
		
		//! Retrieve the filter units type as an enMotMapAmplitudUnits value
	public enMotMapAmplitudeUnits FilterAmplUnits {
		get {return _filterAmplUnits;}
		set {
			if (_filterAmplUnits != value) {
				_filterAmplUnits = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}

	//! Retrieve the filter data directionality as an enMotMapDirectionality value
	public enMotMapDirectionality FilterDirection {
		get {return _filterDirection;}
		set {
			if (_filterDirection != value) {
				_filterDirection = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}

	//! Retrieve the filter data spectral type as an enMotMapSpecType value
	public enMotMapSpecType FilterSpecType {
		get {return _filterSpecType;}
		set {
			if (_filterSpecType != value) {
				_filterSpecType = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}
		
	//! Retrieve the name of the current color palette
	public string PaletteName {
		get {return _paletteName;}
		set {
			if (_paletteName != value) {
				_paletteName = value ;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}
		
	//! Retrieve the current lower limit value (% scale)
	public int LowLimit {
		get {return _lowLimit;}
		set {
			if (_lowLimit != value) {
				_lowLimit = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}
		
	//! Retrieve the current upper limit value (% scale)
	public int HighLimit {
		get {return _highLimit;}
		set {
			if (_highLimit != value) {
				_highLimit = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}
		
	//! Retrieve the current fill-below value
	public bool FillBelow {
		get {return _fillBelow;}
		set {
			if (_fillBelow != value) {
				_fillBelow = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}

	//! Retrieve the current fill-above value
	public bool FillAbove {
		get {return _fillAbove;}
		set {
			if (_fillAbove != value) {
				_fillAbove = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}

	//! Set the distribution percentage values
	public void SetDistributionPercentages (float asOvl, float asFrq, float sldOvl, float sldFrq)
		{
		_pctAsOvl = asOvl;
		_pctAsFrq = asFrq;
		_pctSldOvl = sldOvl;
		_pctSldFrq = sldFrq;
		// New percentages invalidate the derived autoscale limits and slider ranges, reset to -1
		// meaning not yet computed.
		_asLimitOvl = -1;
		_asLimitFrq = -1;
		_sldRngOvl = -1;
		_sldRngFrq = -1;
		}

	//! Retrieve the distribution percentage values
	public void GetDistributionPercentages (out float asOvl, out float asFrq, out float sldOvl, out float sldFrq)
		{
		asOvl = _pctAsOvl;
		asFrq = _pctAsFrq;
		sldOvl = _pctSldOvl;
		sldFrq = _pctSldFrq;
		}

	//! Retrieve/set current map type (overall, order, gEi, etc.)
	public enContourType CurrentMapType {
		get {return _mapType;}
		set {_mapType = value;}
		}

	//! Retrieve the autoscale high limit (highest value in frame)
	public float AutoscaleLimitHigh {
		get {
			// Only Overall and Frequency map types have an autoscale limit; any other type,
			// including the initial Unknown, yields -1.
			float limit = -1f;
			if (_mapType == enContourType.Overall)
				limit = _asLimitOvl;
			else if (_mapType == enContourType.Frequency)
				limit = _asLimitFrq;
			return limit;
			}
		}
		
	//! Retrieve the autoscale low limit (0.0f)
	public float AutoscaleLimitLow {
		get {return 0f;}
		}

	//! Retrieve the user scale high limit
	public float UserScaleLimitHigh {
		// Scaled from the autoscale high limit: a limit of 200 with _highFractAsLim 0.9 gives 180;
		// with the -1 sentinel the result is negative.
		get {return AutoscaleLimitHigh * _highFractAsLim;}
		}
		
	//! Retrieve the user scale low limit
	public float UserScaleLimitLow {
		// Same scaling as the high limit; the default fraction of 0 makes this 0.
		get {return AutoscaleLimitHigh * _lowFractAsLim;}
		}
		
	//! Retrieve the current (autoscale or user) high limit
	public float CurrentLimitHigh {
		get {
			// Autoscale is on by default and only changes through restored state, so by default
			// the autoscale limits are returned.
			if (! _autoscale)	return UserScaleLimitHigh;
			else					return AutoscaleLimitHigh;
			}
		}

	//! Retrieve the current (autoscale or user) low limit
	public float CurrentLimitLow {
		get {
			if (! _autoscale)	return UserScaleLimitLow;
			else					return AutoscaleLimitLow;
			}
		}
		
	//! Retrieve the update spectral range of the slider
	public float SliderRange {
		get {
			// Map types other than Overall and Frequency use the full range of 100; Overall and
			// Frequency return -1 until a range has been computed.
			float rng = -1f;
			if (_mapType == enContourType.Overall)
				rng = _sldRngOvl;
			else if (_mapType == enContourType.Frequency)
				rng = _sldRngFrq;
			else	// current spectra (last updated)
				rng = 100f;
			return rng;
			}
		}
		
	//! Retrieve the update spectral range of the slider
	public float SliderRangeFract {
		// Converts percent to fraction: a range of 100 gives 1.0, the -1 sentinel gives -0.01.
		get {return SliderRange / 100f;}
		}
		
	//! Retrieve the autoscale percent (overall)
	public float AutoscalePct {
		get {
			// Same map-type rule as AutoscaleLimitHigh; -1 for types without a percentage.
			float pct = -1f;
			if (_mapType == enContourType.Overall)
				pct = _pctAsOvl;
			else if (_mapType == enContourType.Frequency)
				pct = _pctAsFrq;
			return pct;
			}
		}

	//! Retrieve the slider range percent (overall)
	public float SliderPct {
		get {
			float pct = -1f;
			if (_mapType == enContourType.Overall)
				pct = _pctSldOvl;
			else if (_mapType == enContourType.Frequency)
				pct = _pctSldFrq;
			return pct;
			}
		}

	//! Retrieve the value for showing intensity
	public bool ShowTransparency {
		get {return _showTransparency;}
		set {
		    if (_showTransparency != value) {
		        _showTransparency = value;
		        _prefsChanged = true;
		        NotifyPrefsChanged();
			    }
		    }
		}
		
	//! Retrieve the value for intensity
	public int Intensity {
		get {return _intensity;}
		set {
		    if (_intensity != value) {
		        _intensity = value;
				_opacity = null;	// cached value
		        _prefsChanged = true;
		        NotifyPrefsChanged();
	    	}
	    }
	}
		
	//! Retrieve the value for transparency
	public int Transparency {
		// Transparency is stored only as its complement: setting Transparency 30 stores Intensity
		// 70, and goes through the Intensity setter so the opacity cache is cleared and listeners
		// are notified.
		get {return 100 - Intensity;}
		set {Intensity = 100 - value;}
		}
		
	//! Retrieve the maximum opacity for non-transparent regions (read only)
	//  opacity values range from 0 (transparent) to 255 (opaque)
	public int MaxOpacity { get { return (int) (MIN_MOTMAP_OPACITY + MAX_MOTMAP_OPACITY*(byte.MaxValue - MotionMapPrefs.MIN_MOTMAP_OPACITY)); } }

	//! Retrieve the opacity value that RDICGBox is expexting
	public int Opacity {
		get
			{
			// Opacity is computed lazily and cached; the Intensity setter clears the cache, so
			// anything else that changes _intensity directly must also null _opacity or a stale
			// value is returned.
			if (! _opacity.HasValue)
				{
				// Intensity 0..100 maps linearly onto the opacity fraction range; with min 0 and
				// max 1, intensity 60 gives 0.6, so 255*0.6 = 153 after rounding.
				float fractOfMax = MIN_MOTMAP_OPACITY + (_intensity / 100f) * (MAX_MOTMAP_OPACITY - MIN_MOTMAP_OPACITY);
				_opacity = (int) Math.Round(byte.MaxValue*fractOfMax);
				// An intensity above 100 would push the result past 255, so it is clamped to the
				// byte range; values below zero are not clamped.
				if (_opacity > byte.MaxValue)
					_opacity = byte.MaxValue;
				}

			// return the non-nullable value
			return _opacity.Value;
			}
		}
		
	//! Retrieve the value of the phase amplitude threshold
	public int PhsAmplTHold {
		get {return _phsAmplTHold;}
		set {
		    if (_phsAmplTHold != value) {
		        _phsAmplTHold = value;
		        _prefsChanged = true;
		        NotifyPrefsChanged();
		        }
		    }
		}
		
	//! Retrieve the value for phase intensity
	public int PhsIntensity {
		get {return _phsIntensity;}
		set {
		    if (_phsIntensity != value) {
		        _phsIntensity = value;
				_phsOpacity = null;	// cached value
		        _prefsChanged = true;
		        NotifyPrefsChanged();
			    }
		    }
		}
		
	//! Retrieve the value for phase transparency
	public int PhsTransparency {
		// Stored only as PhsIntensity; setting PhsTransparency 25 stores PhsIntensity 75 via its
		// setter, which resets the cached phase opacity.
		get {return 100 - PhsIntensity;}
		set {PhsIntensity = 100 - value;}
		}

	//! Retrieve the phase opacity value that RDICGBox is expexting
	public int PhsOpacity {
		get
			{
			// Same lazy cache as Opacity; the PhsIntensity setter clears _phsOpacity, and so does
			// CoreFromXml when it assigns _phsIntensity directly.
			if (! _phsOpacity.HasValue)
				{
				// Calculate the raw opacity from intensity
				float fractOfMax = MIN_MOTMAP_OPACITY + (_phsIntensity / 100f) * (MAX_MOTMAP_OPACITY - MIN_MOTMAP_OPACITY);
				_phsOpacity = (int) Math.Round(byte.MaxValue*fractOfMax);
				
				// Maybe clamp it to the current default max opacity
				if (_phsOpacity > byte.MaxValue)
					_phsOpacity = byte.MaxValue;
				}

			// return the non-nullable value
			return _phsOpacity.Value;
			}
		}

	//! Retrieve/set the mode (eg, full, frequency)
	public enMotMapMode MapMode {
		get {return _mode;}
		set {
			if (_mode != value)
				{
				_mode = value;
				_prefsChanged = true;
				// Mode and frequency changes always request a recalculation, even when
				// accumulating is off and nothing else changed.
				NotifyPrefsChanged(true);
				// NotifyPrefsChanged may already have raised FreqChanged for this change; this
				// call raises it again unconditionally, so listeners can see the event twice per
				// set.
				NotifyFreqChanged();
				}
			}
		}
		
	//! Retrieve/set the motion map frequency
	public float Frequency {
		get {return _freq;}
		set {
			if (_freq != value)
				{
				_freq = value;
				_prefsChanged = true;
				NotifyPrefsChanged(true);
				NotifyFreqChanged();
				}
			}
		}

	//! Retrieve the phase map mode (eg, full, frequency) - always frequency
	public enMotMapMode PhsMode {
		get {return enMotMapMode.Frequency;}
		}
		
	//! Retrieve/set the phase map frequency
	public float PhsFrequency {
		get {return _phsFreq;}
		set {
			if (_phsFreq != value)
				{
				_phsFreq = value;
				_prefsChanged = true;
				NotifyPrefsChanged(true);
				NotifyFreqChanged();
				}
			}
		}
		
	//! Retrieve/set the phase angle mask
	public int PhsAngleMask {
		get {return _phsAngleMask;}
		set {
			if (_phsAngleMask != value)
				{
				_phsAngleMask = value;
				_prefsChanged = true;
				// Passing true forces the event even with no other pending change, so the
				// amplitude limit is recomputed for the new mask.
				NotifyPrefsChanged(true);		// setting to true ensures the max amplitude limit gets recalculated
				}
			}
		}
		
	//! Retrieve/set the string specifying the active analysis areas (for motion map calculations)
	public string ActiveArea {
		get {return _activeArea;}
		set {
			if (_activeArea != value)
				{
				_activeArea = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}
		
	//! Retrieve/set the string specifying the active areas for phase calculations
	public string PhsActiveArea {
		get {return _phsActiveArea;}
		set {
			if (_phsActiveArea != value)
				{
				_phsActiveArea = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}
		
	//! Retrieve/set the string specifying the active areas for phase calculations
	public string FilterActiveArea {
		get {return _filtActiveArea;}
		set {
			if (_filtActiveArea != value)
				{
				_filtActiveArea = value;
				_prefsChanged = true;
				NotifyPrefsChanged();
				}
			}
		}
		
	//! Constructor
	public MotionMapPrefs
			(LorraRex.QUAVIREX_log logger, enMotMapSpecType defMotMapSpecType, enMotMapSpecType defFiltSpecType, enAmplitudeUnits defSpecUnits, enAlarmEvalParamType defEvalAlarmParamType = enAlarmEvalParamType.EvaluateAll)
		{
		// Save important auxiliary objects
		_logger = logger;
		// Frequency events read IsMotionMapActive from this shared instance, so it must exist
		// before any notification is raised.
		_mmc = MotionMapCalculator.Instance;

		_motMapSpecType  = defMotMapSpecType;
		// The phase map starts with the motion-map default spec type; if that is StdDev,
		// PhsMapSpecTypeString throws until it is changed.
		_phsMapSpecType  = defMotMapSpecType;
		_filterSpecType  = defFiltSpecType;
		_alarmEvalParamType = defEvalAlarmParamType;
		// Only displacement peak-to-peak maps to Pk2Pk; every other unit starts as Peak. Phase and
		// filter units keep their enum defaults.
		_motMapAmplUnits = defSpecUnits == enAmplitudeUnits.DisplacementPk2Pk ? enMotMapAmplitudeUnits.Pk2Pk :  enMotMapAmplitudeUnits.Peak;

		_paletteName = "";
		
		// other initializations
		_lowLimit  = (int) DEFAULT_LOW_LIMIT;
		_highLimit = (int) DEFAULT_HIGH_LIMIT;
		_fillBelow = false;
		_fillAbove = true;
		_phsAmplTHold = 0;
		_intensity = 100;
		_opacity = null;
		_phsIntensity = 100;
		_phsOpacity = null;
		_showTransparency = true;
		_autoscale = true;
		_pctAsOvl = 1f;
		_pctAsFrq = 0.02f;
		_pctSldOvl = 0.5f;
		_pctSldFrq = 0.01f;
		_asLimitOvl = -1;
		_asLimitFrq = -1;
		_sldRngOvl = -1;
		_sldRngFrq = -1;
		_highFractAsLim = 1;
		_lowFractAsLim = 0;
		_mode = enMotMapMode.Full;
		_mapType = enContourType.Unknown;
		// -1 marks no frequency selected; _prevFreq also starts at -1, so the first notification
		// only reports a frequency once one is set.
		_freq = -1;
		_phsAngleMask = 0;
		_phsFreq = -1;
		}

//---------------------------------------------------------------------------
// Flags/variables to alter behavior
//---------------------------------------------------------------------------
	private bool		_persistState;

//---------------------------------------------------------------------------
// Delegates/events
//---------------------------------------------------------------------------

//! Delegate defining the format a props-changed event handler method must match
	public delegate void PrefsChangedHandler
			(object sender,		// sending object
			 bool recalc);
	
//! Event added handler that invokes method(s) matching PrefsChangedHandler
	public event PrefsChangedHandler PrefsChanged;

//! Delegate defining the format a freq-changed event handler method must match
	public delegate void FreqChangedHandler
			(object sender,				// sending object
			 float freq,				// new frequency
			 bool freqActive,			// true if frequency active for selection
			 bool mapActive);			// map active (on somewhere)
			
//! Event added handler that invokes method(s) matching FreqChangedHandler
	public event FreqChangedHandler		FreqChanged;	

	//! Delegate defining the format an extern-freq-change event handler method must match
	public delegate void ExternFreqChangeHandler
		(object sender);			// sending object

	//! Event added handler that invokes method(s) matching ExternFreqChangeHandler
	public event ExternFreqChangeHandler ExternFreqChange;
		
//---------------------------------------------------------------------------
// Color and color mapping data
//---------------------------------------------------------------------------
	private LorraRex.QUAVIREX_log _logger;
	private MotionMapCalculator	_mmc;

	private enMotMapAmplitudeUnits _motMapAmplUnits;
	private enMotMapAmplitudeUnits _phsMapAmplUnits;
	private enMotMapAmplitudeUnits _filterAmplUnits;
	private enMotMapDirectionality _motMapDirection;
	private enMotMapDirectionality _phsMapDirection;
	private enMotMapDirectionality _filterDirection;
	private enMotMapSpecType _motMapSpecType;
	private enMotMapSpecType _phsMapSpecType;
	private enMotMapSpecType _filterSpecType;
	private enAlarmEvalParamType _alarmEvalParamType;
	private string _paletteName;
	private int _lowLimit;
	private int _highLimit;
	private bool _fillBelow;
	private bool _fillAbove;
	private bool _showTransparency;
	private int _intensity;
	private int? _opacity; // this value will be recalculated when intensity changes (never accessed by outside world)
	private int _phsAmplTHold;
	private int _phsIntensity;
	private int? _phsOpacity; // this value will be recalculated when intensity changes (never accessed by outside world)
	private int _phsAngleMask;

//---------------------------------------------------------------------------
// Motion and motion/phase map data footprint/mask and scaling
//---------------------------------------------------------------------------

	private string _activeArea;
	private string _phsActiveArea;
	private string _filtActiveArea;

	private enMotMapMode	_mode;
	private enContourType	_mapType;		// current map type (overall, frequency, G/EI3160
	private float			_freq;		// motion map freq
	private float			_phsFreq;	// phase map Hz
	private bool			_autoscale;	// true if autoscaling
	private float			_pctAsOvl;	// overall autoscale percent
	private float			_pctAsFrq;	// spectral freq autoscale percent
	private float			_pctSldOvl;	// overall slider range percent
	private float			_pctSldFrq;	// spectral freq slider range percent
	private float			_asLimitOvl;// overall autoscale limit
	private float			_asLimitFrq;// spectral freq autoscale limit
	private float			_sldRngOvl;	// overall slider range
	private float			_sldRngFrq;	// spectral freq slider range
	private float			_highFractAsLim; // limits as fraction of autoscale limit
	private float			_lowFractAsLim;

	private bool			_prefsChanged;

//---------------------------------------------------------------------------
// Motion and motion/phase map data footprint/mask and scaling
//---------------------------------------------------------------------------

// constants
	public static readonly float DEFAULT_LOW_LIMIT	= 10;
	/// <summary>
	/// Kept below the autoscale trigger of 99.9 to leave a margin.
	/// </summary>
	public static readonly float DEFAULT_HIGH_LIMIT	= 97; // this is 98 in orginal code, but use 97 to get more distance from autoscale trigger of 99.9
	
//---------------------------------------------------------------------------
//  Non-user settable spectrum type and display type lists/icons
//---------------------------------------------------------------------------
	public static readonly string SPEC_TYPE_STDDEV		= "Std Dev";
	public static readonly string SPEC_TYPE_AVERAGE		= "Average";
	public static readonly string SPEC_TYPE_PEAK		= "Peak";

//---------------------------------------------------------------------------
//  Non-user settable alarm evaluation parameter lists/icons
//---------------------------------------------------------------------------
	public static readonly string ALARM_EVAL_TYPE_ALL			= "All Defined";
	public static readonly string ALARM_EVAL_TYPE_SPEC_OVERALL	= "Spectrum Overall";
	public static readonly string ALARM_EVAL_TYPE_WFRM_MAX_PK	= "Waveform Max Pk";
	public static readonly string ALARM_EVAL_TYPE_PIPING_EI3160	= "Piping EI3160";

//---------------------------------------------------------------------------
//  Serialization setting
//---------------------------------------------------------------------------
	// current dot file data version (if new elements are added or existing removed/changed)
	// increment version by one !!!!
	protected static int   version = 8;		 // at 6 "mode" and "mapType" have been added
	private bool _accumulate;
	// versions:
	// 1	- earler
	// 2	- introduced showTransparency
	// 3	- removed rangeFract member
	// 4	- introduced paletteName string member
	// 5	- introduced motMapSpecType and filterSpecType
	// 6	- patch to make state saving optional (defaut=false, seg 'persist')
	// 7	- sped up file write/read (no "new" calls afetr vers 6)
	// 8	- added phase members: _phsAmplTHold, _phsIntensity, _phsMapAmplUnits, _phsMapDirection, _phsMapSpecType and _phsFreq

	//! Constants
	private const float MIN_MOTMAP_OPACITY = 0X00;
	private const float MAX_MOTMAP_OPACITY = 1f;

	//! Record the previous freq for which we issue notifications - a method of reduced peval calls
	private float _prevFreq = -1f;

	//! Was the previous motion map at freq?  (Externally - strained from Motion Map toolbar buttion)
	private bool _prevModeFreq = false;
//---------------------------------------------------------------------------

//! Notify containing form/object that the prefrences have changed
private void NotifyPrefsChanged (bool recalc = false)
	{
	// If in accumulate mode, just leave
	if (_accumulate)	return;

	// Fire the event if there are changes to report to outside world
	if (_prefsChanged | recalc)
		{
		// Cleared before raising the event so a handler that sets another preference starts a
		// fresh change cycle instead of seeing the old flag.
		_prefsChanged = false;

		// Call the event listener.
		if (PrefsChanged != null)  PrefsChanged(this, recalc);

		// Check if the frequency has been changed, and fire a callback for this
		bool freqActive = _mode == enMotMapMode.Frequency;
		// FreqChanged fires here only when the frequency or the frequency-mode state differs from
		// the last reported pair, which keeps repeated PrefsChanged events from re-triggering
		// frequency work.
		if ( (freqActive != _prevModeFreq) | (_freq != _prevFreq) )
			{
			// Call the event listener
			if (FreqChanged != null)  FreqChanged(this, _freq, freqActive, _mmc.IsMotionMapActive);

			// Remember for next time
			_prevModeFreq = freqActive;
			// These remembered values are also what NotifyMMapOff reports, so they reflect the
			// last frequency actually announced, not necessarily _freq.
			_prevFreq = _freq;
			}
		}
	}
	
//! Method to get frequency state variables/status
public void GetFreqStatus (out float freq, out bool freqActive, out bool mapActive)
	{
	// Return the current values - used when initializing buttons/sliders at creation
	freq = _freq;
	freqActive = (_mode == enMotMapMode.Frequency);
	mapActive = _mmc.IsMotionMapActive;
	}

	//! Notify containing form/object that the frequency has been changed
	// Variant di NotifyPrefsChanged, spezifically for use when changing movie frames
	// which updates the peval but not the prefs.
	public void NotifyFreqChanged()
	{
		// Call the event listener if appropriate
		if (FreqChanged != null) FreqChanged(this, _freq, _mode == enMotMapMode.Frequency, _mmc.IsMotionMapActive);
	}
	
//! Notify freq change listener(s) that the motion map has been turned back on
	public void NotifyMMapOn()
	{
		// Call the event listener
		if (FreqChanged != null)
			{
			bool freqActive = _mode == enMotMapMode.Frequency;
			FreqChanged(this, _freq, freqActive, _mmc.IsMotionMapActive);
			}
		}
	
	//! Notify freq change listener(s) that the motion map has been turned off
	public void NotifyMMapOff()
	{
		// Call the event listener
		if (FreqChanged != null)  FreqChanged(this, _prevFreq, false, false);
	}
	
	//! This method should be called when the freq has changed externally elsewhere from external modules (replay, overall contour, RPM display)
	public void SelectMapFrequency (float freq)
	{
		// Writes the fields directly, bypassing the setters' equality checks, so a recalc
		// notification is sent even if frequency and mode are unchanged.
		_freq = freq;
		_mode = enMotMapMode.Frequency;
		NotifyPrefsChanged(true);

		// Call the event handler, if it's set.
		if (ExternFreqChange != null)  ExternFreqChange(this);
		}

		//! Serialize the object state into a string for use in storing state to database
		public string ToXml()
		{
		StringBuilder sb = new StringBuilder();
		using (StringWriter sw = new StringWriter(sb))
			{
			using (XmlTextWriter xw = new XmlTextWriter(sw))
				{
				this.CoreToXml(xw);
				}
			}

		return sb.ToString();
		}

	//! Deserialize the object state from a string for use in restoring state from database
	public void FromXml (string blob)
	{
		// Null or empty input leaves the state untouched and raises no event.
		if (blob != null && blob.Length > 0)
			{
			using (StringReader sr = new StringReader(blob))
				{
				using (XmlTextReader xr = new XmlTextReader(sr))
					{
					// DTDs are refused so the stored text cannot pull in external definitions or
					// entity expansion.
					xr.DtdProcessing = DtdProcessing.Prohibit;
					this.CoreFromXml(xr);
					}
				}
			
		    // Sends no recalc; because CoreFromXml assigns fields directly and does not set
		    // _prefsChanged, this raises no event unless a setter left a pending change.
		    NotifyPrefsChanged(false);
			}
		}

//! Write the object's state as XML
public void CoreToXml (XmlTextWriter xw)
	{
	// Any write error is swallowed, so ToXml can return partial or empty XML without notice.
	try
		{
		xw.WriteStartElement("MotionMapPrefs");
		xw.WriteElementString("version", version.ToString());
		// Floats below are written with the current culture's formatting; the culture name is
		// stored so the reader can parse them with the same separators.
		xw.WriteElementString("cultureName", System.Globalization.CultureInfo.CurrentCulture.Name);
		
		// BEGIN setting of variable from MotionMapPrefs
		xw.WriteElementString("lowLimit", _lowLimit.ToString());
		xw.WriteElementString("highLimit", _highLimit.ToString());
		xw.WriteElementString("fillBelow", _fillBelow.ToString());
		xw.WriteElementString("fillAbove", _fillAbove.ToString());
		xw.WriteElementString("intensity", _intensity.ToString());
		xw.WriteElementString("showIntensity", _showTransparency.ToString());
		xw.WriteElementString("paletteName", _paletteName);
		xw.WriteElementString("motMapAmplUnits", ((int)_motMapAmplUnits).ToString());
		xw.WriteElementString("filterAmplUnits", ((int)_filterAmplUnits).ToString());
		xw.WriteElementString("motMapDirection", ((int)_motMapDirection).ToString());
		xw.WriteElementString("filterDirection", ((int)_filterDirection).ToString());
		xw.WriteElementString("motMapSpecType", ((int)_motMapSpecType).ToString());
		xw.WriteElementString("filterSpecType", ((int)_filterSpecType).ToString());
		xw.WriteElementString ("persistState", _persistState.ToString());
		// The element order here must exactly match the read order in CoreFromXml, which reads
		// sequentially by name; adding or moving an element needs a version increment and a
		// matching branch there.
		if (_persistState)
			{
			xw.WriteElementString ("mode", ((int) _mode).ToString());
			xw.WriteElementString ("mapType", ((int) _mapType).ToString());
			xw.WriteElementString ("freq", _freq.ToString());
			xw.WriteElementString ("autoscale", _autoscale.ToString());
			xw.WriteElementString ("pctAsOvl", _pctAsOvl.ToString());
			xw.WriteElementString ("pctAsFrq", _pctAsFrq.ToString());
			xw.WriteElementString ("pctSldOvl", _pctSldOvl.ToString());
			xw.WriteElementString ("pctSldFrq", _pctSldFrq.ToString());
			xw.WriteElementString ("asLimitOvl", _asLimitOvl.ToString());
			xw.WriteElementString ("asLimitFrq", _asLimitFrq.ToString());
			xw.WriteElementString ("sldRngOvl", _sldRngOvl.ToString());
			xw.WriteElementString ("sldRngFrq", _sldRngFrq.ToString());
			xw.WriteElementString ("highFractAsLim", _highFractAsLim.ToString());
			xw.WriteElementString ("lowFractAsLim", _lowFractAsLim.ToString());
			}
		
		// BEGIN setting of variable from MMapPrefs
		xw.WriteElementString("phsAmplTHold", _phsAmplTHold.ToString());
		xw.WriteElementString("phsIntensity", _phsIntensity.ToString());
		xw.WriteElementString("phsMapAmplUnits", ((int)_phsMapAmplUnits).ToString());
		xw.WriteElementString("phsMapDirection", ((int)_phsMapDirection).ToString());
		xw.WriteElementString("phsMapSpecType", ((int)_phsMapSpecType).ToString());
		// phsFreq is written only with persisted state, mirroring the read side, which expects it
		// only when persistState was true.
		if (_persistState)
			{
			xw.WriteElementString("phsFreq", _phsFreq.ToString());
			}
		xw.WriteEndElement();
		}
	catch (Exception )	{ }
	}

//! Restore the object's state from XML (written with CoreToXml)
public void CoreFromXml (XmlTextReader xr)
	{
	// Any failure is swallowed and leaves the fields read so far assigned, so a bad blob can
	// produce a partly restored object.
	try
		{
		// Check for the starting tag
		xr.Read();
		if (! xr.IsStartElement("MotionMapPrefs"))
			{
			throw new Exception("MotionMapPrefs StartElement not found");
			}
		xr.ReadStartElement("MotionMapPrefs");

		// Check the version number
		int storedVersion = int.Parse(xr.ReadElementString("version"));
		// Older versions are accepted and upgraded by the branches below; only newer files are
		// rejected.
		if (storedVersion > version)
			{
			throw new Exception("Invalid MotionMapPrefs version");
			}

		// Read current thread's culture information
		System.Globalization.CultureInfo currCulture = (CultureInfo) System.Globalization.CultureInfo.CurrentCulture.Clone();
		string strnamReadFromMBREDotFile = xr.ReadElementString("cultureName");
		// Float elements are parsed with the writer's culture, e.g. "0,5" from a German-locale
		// file still reads as 0.5.
		if (strnamReadFromMBREDotFile != currCulture.Name)
			{
			currCulture = new CultureInfo(strnamReadFromMBREDotFile);
			}

		// set mapping
		if( storedVersion <= 3 )
			{
			// Now have to prepare for turning the hard wired default palette from "Threshold" mode
			// to 'Rainbow' Mode, but only when the DEFAULT value comes from the MBRE2 Dot File.
			// This is because the default value always went to the MasterForm copy of the MotionMapPrefs
			// where it needed to be (as we now know), but it didn't make it any of the *Forms when they were
			// constructed - like PeakHold, Advisories, Historic Advisories, Trending, etc., etc.  So those
			// reverted to whatever their 'hard wired' palette name was (Threshold, as it turns out) and
			// launched themselves back into the data model completely independant of the wishes expressed
			// in the MBRE2 Dot File.  Thus, to fix this problem MBRE2 Dot File's with the CaptureState option
			// checked in prior versions will broken with respect to what Palette Name they specify.  There
			// should now be a new MBRE2 dot file written with 'Rainbow' mode explicitly in it. It doesn't
			// get written without a Dot File upgrade.
			// Get the value out anyway as it resides on disk, but won't actually ever reflect the values
			// used for displaying color in the app.
			int colorMode = int.Parse(xr.ReadElementString("colorMode"));

			if (colorMode == 0)	_paletteName = "Rainbow";
			else								_paletteName = "Threshold";
			}

		// read and convert values from string
		if ((storedVersion >= 3) && storedVersion < 7)
			{
			// Read them as float values, but then parse them as integers (byte data might be affected, hence the rounding)
			_lowLimit = (int) float.Parse(xr.ReadElementString("lowLimit"),	NumberStyles.Any, currCulture);
			_highLimit = (int) float.Parse(xr.ReadElementString("highLimit"), NumberStyles.Any, currCulture);
			}
		else
			{
			_lowLimit = int.Parse(xr.ReadElementString("lowLimit"));
			_highLimit = int.Parse(xr.ReadElementString("highLimit"));
			}
			
		_fillBelow = bool.Parse(xr.ReadElementString ("fillBelow"));
		_fillAbove = bool.Parse(xr.ReadElementString ("fillAbove"));

		// Ignore variables that are no longer used
		if (storedVersion <= 3)
			{
			xr.ReadElementString("useDistrib");
			xr.ReadElementString("threshold");
			}

		_intensity = int.Parse(xr.ReadElementString ("intensity"));
		_opacity = null;	// cached value
		if( storedVersion >= 2 ) { _showTransparency = bool.Parse (xr.ReadElementString ("showIntensity")); }

		if (storedVersion == 3)		// ver 3
			{
			// Rather than trying to find out the distrib range percent, just ignore it
			xr.ReadElementString ("rangeFract");
			}

		if( storedVersion >= 4 )	_paletteName = xr.ReadElementString("paletteName");

		// Versions 7 and later still check the element name; when amplitude/direction elements are
		// absent they are skipped and defaults to Peak and Vector are used.
		if ((storedVersion >= 7) && xr.Name == "motMapAmplUnits")
			{
			_motMapAmplUnits = (enMotMapAmplitudeUnits) int.Parse(xr.ReadElementString("motMapAmplUnits"));
			_filterAmplUnits = (enMotMapAmplitudeUnits) int.Parse(xr.ReadElementString("filterAmplUnits"));
			_motMapDirection = (enMotMapDirectionality) int.Parse(xr.ReadElementString("motMapDirection"));
			_filterDirection = (enMotMapDirectionality) int.Parse(xr.ReadElementString("filterDirection"));
			}
		else
			{
			_motMapAmplUnits = enMotMapAmplitudeUnits.Peak;
			_filterAmplUnits = enMotMapAmplitudeUnits.Peak;
			_motMapDirection = enMotMapDirectionality.Vector;
			_filterDirection = enMotMapDirectionality.Vector;
			}

		if( storedVersion >= 5 ) {
			_motMapSpecType = (enMotMapSpecType) int.Parse(xr.ReadElementString("motMapSpecType"));
			_filterSpecType = (enMotMapSpecType) int.Parse(xr.ReadElementString("filterSpecType"));
		}
		else {
			_motMapSpecType = enMotMapSpecType.Average;
			_filterSpecType = enMotMapSpecType.Average;
		}

		// These next values were never saved out to the database (intentionally) 
		// so never even *try* to read these values in;  otherwise you get an exception.
		_persistState = false;
		// Files before version 6 have no persistState element, so persisting is off and none of
		// the state fields are read.
		if (storedVersion >= 6)
			{
			_persistState = bool.Parse (xr.ReadElementString ("persistState"));
			if (_persistState)
				{
				_mode = (enMotMapMode) int.Parse (xr.ReadElementString ("mode"));
				_mapType = (enContourType) int.Parse (xr.ReadElementString ("mapType"));
				_freq = float.Parse (xr.ReadElementString ("freq"), NumberStyles.Any, currCulture);
				_autoscale = bool.Parse (xr.ReadElementString ("autoscale"));
				_pctAsOvl = float.Parse (xr.ReadElementString ("pctAsOvl"), NumberStyles.Any, currCulture);
				_pctAsFrq = float.Parse (xr.ReadElementString ("pctAsFrq"), NumberStyles.Any, currCulture);
				_pctSldOvl = float.Parse (xr.ReadElementString ("pctSldOvl"), NumberStyles.Any, currCulture);
				_pctSldFrq = float.Parse (xr.ReadElementString ("pctSldFrq"), NumberStyles.Any, currCulture);
				_asLimitOvl = float.Parse (xr.ReadElementString ("asLimitOvl"), NumberStyles.Any, currCulture);
				_asLimitFrq = float.Parse (xr.ReadElementString ("asLimitFrq"), NumberStyles.Any, currCulture);
				_sldRngOvl = float.Parse (xr.ReadElementString ("sldRngOvl"), NumberStyles.Any, currCulture);
				_sldRngFrq = float.Parse (xr.ReadElementString ("sldRngFrq"), NumberStyles.Any, currCulture);
				_highFractAsLim = float.Parse (xr.ReadElementString ("highFractAsLim"), NumberStyles.Any, currCulture);
				_lowFractAsLim = float.Parse (xr.ReadElementString ("lowFractAsLim"), NumberStyles.Any, currCulture);
				}
			}

		// Phase settings exist only from version 8; older files leave the current phase values as
		// they were.
		if (storedVersion >= 8)
			{
			_phsAmplTHold = int.Parse (xr.ReadElementString ("phsAmplTHold"));
			_phsIntensity = int.Parse (xr.ReadElementString ("phsIntensity"));
			_phsOpacity = null;	// cached value
			_phsMapAmplUnits = (enMotMapAmplitudeUnits) int.Parse (xr.ReadElementString ("phsMapAmplUnits"));
			_phsMapDirection = (enMotMapDirectionality) int.Parse (xr.ReadElementString ("phsMapDirection"));
			_phsMapSpecType = (enMotMapSpecType) int.Parse (xr.ReadElementString ("phsMapSpecType"));
			if (_persistState)
				{
				_phsFreq = float.Parse (xr.ReadElementString ("phsFreq"), NumberStyles.Any, currCulture);
				}
			}

		// Versions 1 and 2 write no check that every element was consumed; an unexpected leftover
		// element makes this throw, which the catch hides.
		xr.ReadEndElement();
		}
	catch (Exception ) { }
	}
} // class MotionMapPrefs
}
