/*
 * Holds motion-map display preferences: palette, percentage limits, fill flags, intensity,
 * autoscale distribution settings and frequency mode. It raises events when these change and saves
 * them to, or loads them from, versioned XML. Setters mark _prefsChanged and call
 * NotifyPrefsChanged, which fires PrefsChanged and, when frequency mode or frequency moved since
 * the last report, FreqChanged. While AccumulateChanges is on, notifications are held back.
 * Autoscale limits for Overall and Frequency maps arrive through SetAutoscaleLimits, and
 * CurrentMapType selects which set the limit, slider and percentage getters return.
 */
using QUAVIREX.Common;
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace QUAVIREX.Shared.Controls
{
    public class MotionMapPrefs_Uncal
    {
        /// <summary>
        /// Written into the XML. CoreFromXml rejects any higher version and branches on lower ones
        /// to read only the elements that version contained.
        /// </summary>
        protected static int version = 6;
        private LorraRex.QUAVIREX_log _logger;
        private MotionMapCalculator_Uncal _mmc;

        private QUAVIREX.Common.enMotMapSpecType _motMapSpecType;
        private QUAVIREX.Common.enMotMapSpecType _filterSpecType;

        private string _paletteName;

        private float _lowLimit;
        private float _highLimit;
        private bool _fillBelow;
        private bool _fillAbove;
        private bool _showTransparency;
        private int _intensity;
        /// <summary>
        /// Cached 0–255 alpha derived from _intensity; null means the Opacity getter recomputes it
        /// on the next read.
        /// </summary>
        private int? _opacity;

        /// <summary>
        /// When true, CoreToXml also writes the mode, map type, frequency and autoscale fields, and
        /// CoreFromXml reads them back.
        /// </summary>
        private bool _persistState;

        private enMotMapMode _mode;
        private enContourType _mapType;
        private float _freq;
        private float _displayFreq;
        private bool _autoscale;
        /// <summary>
        /// The ...Ovl fields here are read when _mapType is Overall and the ...Frq fields when it
        /// is Frequency; any other map type makes those getters return -1.
        /// </summary>
        private float _pctAsOvl;
        private float _pctAsFrq;
        private float _pctSldOvl;
        private float _pctSldFrq;
        /// <summary>
        /// -1 marks a limit or slider range as not yet supplied. ResetScale ignores any high limit
        /// below 0.01, so the limits stay unchanged until SetAutoscaleLimits provides real values.
        /// </summary>
        private float _asLimitOvl;
        private float _asLimitFrq;
        private float _sldRngOvl;
        private float _sldRngFrq;
        /// <summary>
        /// User limits are kept as fractions of the autoscale high limit so they follow it when it
        /// changes. The defaults 1 and 0 reproduce the full autoscale range.
        /// </summary>
        private float _highFractAsLim;
        private float _lowFractAsLim;
        /// <summary>
        /// Set by each setter that changes a value and cleared when NotifyPrefsChanged actually
        /// fires.
        /// </summary>
        private bool _prefsChanged;

        private bool _accumulate;

        public delegate void PrefsChangedHandler(object sender, bool recalc);
        public event PrefsChangedHandler PrefsChanged;
        public delegate void RangeChangedHandler(object sender);
        public event RangeChangedHandler RangeChanged;
        public delegate void FreqChangedHandler(object sender, float freq, bool freqActive, bool mapActive);
        public event FreqChangedHandler FreqChanged;
        public delegate void ExternFreqChangeHandler(object sender);
        public event ExternFreqChangeHandler ExternFreqChange;

        /// <summary>
        /// Opacity is interpolated between these two fractions by intensity before scaling to 255.
        /// </summary>
        private const float MIN_MOTMAP_OPACITY = 0.0f;
        private const float MAX_MOTMAP_OPACITY = 1.0f;

        /// <summary>
        /// Starts with autoscale on, full intensity, both fill flags set, no frequency and an
        /// Unknown map type. Until the map type and autoscale limits are set, the per-map-type
        /// getters return -1.
        /// </summary>
        public MotionMapPrefs_Uncal(LorraRex.QUAVIREX_log logger, QUAVIREX.Common.enMotMapSpecType defMotMapSpecType, QUAVIREX.Common.enMotMapSpecType defFiltSpecType, MotionMapCalculator_Uncal mmc)
        {
            this._logger = logger;
            this._mmc = mmc;

            this._motMapSpecType = defMotMapSpecType;
            this._filterSpecType = defFiltSpecType;
            this._paletteName = string.Empty;

            // The int cast drops any fractional part of the container's default percentages before
            // they are stored as floats.
            this._lowLimit = (int)MotionMapThresholdContainer_Uncal.DEFAULT_MIN_PERCENT;
            this._highLimit = (int)MotionMapThresholdContainer_Uncal.DEFAULT_MAX_PERCENT;
            this._fillBelow = true;
            this._fillAbove = true;
            this._intensity = 100;
            // Left null so that the first Opacity read computes it from the intensity.
            this._opacity = null;
            this._showTransparency = true;

            this._autoscale = true;
            this._pctAsOvl = 1.0f;
            this._pctAsFrq = 0.02f;
            this._pctSldOvl = 0.5f;
            this._pctSldFrq = 0.01f;
            this._asLimitOvl = -1.0f;
            this._asLimitFrq = -1.0f;
            this._sldRngOvl = -1.0f;
            this._sldRngFrq = -1.0f;
            this._highFractAsLim = 1.0f;
            this._lowFractAsLim = 0.0f;

            this._mode = enMotMapMode.Full;
            this._mapType = enContourType.Unknown;
            this._freq = -1.0f;
            this._displayFreq = -1.0f;
        }

        public bool PersistState
        {
            get { return this._persistState; }
            set { this._persistState = value; }
        }

        /// <summary>
        /// While true, NotifyPrefsChanged returns early but setters still mark _prefsChanged.
        /// Switching back to false sends one PrefsChanged if anything changed meanwhile, and that
        /// flush passes recalc false even when MapMode or Frequency were among the changes.
        /// </summary>
        public bool AccumulateChanges
        {
            get { return this._accumulate; }
            set
            {
                if (this._accumulate != value)
                {
                    this._accumulate = value;

                    if (!this._accumulate)
                    { this.NotifyPrefsChanged(false); }
                }
            }
        }

        public QUAVIREX.Common.enMotMapSpecType MotMapSpecType
        {
            get { return this._motMapSpecType; }
            set
            {
                if (this._motMapSpecType != value)
                {
                    this._motMapSpecType = value;
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(false);
                }
            }
        }

        public QUAVIREX.Common.enMotMapSpecType FilterSpecType
        {
            get { return this._filterSpecType; }
            set
            {
                if (this._filterSpecType != value)
                {
                    this._filterSpecType = value;
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(false);
                }
            }
        }

        public string PaletteName
        {
            get { return this._paletteName; }
            set
            {
                if (this._paletteName != value)
                {
                    this._paletteName = value;
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(false);
                }
            }
        }

        /// <summary>
        /// Any low limit other than AutoscaleLimitLow (always 0) turns autoscale off, and autoscale
        /// is not turned back on here. With an autoscale high of 40, setting 10 stores a low
        /// fraction of 0.25. That fraction is skipped when the autoscale high is not positive, for
        /// example while it is still -1.
        /// </summary>
        public float LowLimit
        {
            get { return this._lowLimit; }
            set
            {
                if (this._lowLimit != value)
                {
                    this._lowLimit = value;
                    if (this._lowLimit != this.AutoscaleLimitLow)
                    { this._autoscale = false; }
                    if (this.AutoscaleLimitHigh > 0.0f)
                    { this._lowFractAsLim = this._lowLimit / this.AutoscaleLimitHigh; }
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(false);
                }
            }
        }
        /// <summary>
        /// Mirrors LowLimit. With an autoscale high of 40, setting 30 stores 0.75, so
        /// UserScaleLimitHigh later gives 30, or 45 if the autoscale high becomes 60.
        /// </summary>
        public float HighLimit
        {
            get { return this._highLimit; }
            set
            {
                if (this._highLimit != value)
                {
                    this._highLimit = value;
                    if (this._highLimit != this.AutoscaleLimitHigh)
                    { this._autoscale = false; }
                    if (this.AutoscaleLimitHigh > 0.0f)
                    { this._highFractAsLim = this._highLimit / this.AutoscaleLimitHigh; }
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(false);
                }
            }
        }

        public bool FillBelow
        {
            get { return this._fillBelow; }
            set
            {
                if (this._fillBelow != value)
                {
                    this._fillBelow = value;
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(false);
                }
            }
        }
        public bool FillAbove
        {
            get { return this._fillAbove; }
            set
            {
                if (this._fillAbove != value)
                {
                    this._fillAbove = value;
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(false);
                }
            }
        }

        /// <summary>
        /// Replaces all four percentages and resets the limits and slider ranges to -1 without
        /// raising any event. ResetScale then does nothing until SetAutoscaleLimits supplies new
        /// limits.
        /// </summary>
        public void SetDistributionPercentages(float asOvl, float asFrq, float sldOvl, float sldFrq)
        {
            this._pctAsOvl = asOvl;
            this._pctAsFrq = asFrq;
            this._pctSldOvl = sldOvl;
            this._pctSldFrq = sldFrq;
            this._asLimitOvl = -1.0f;
            this._asLimitFrq = -1.0f;
            this._sldRngOvl = -1.0f;
            this._sldRngFrq = -1.0f;
        }

        public void GetDistributionPercentages(out float asOvl, out float asFrq, out float sldOvl, out float sldFrq)
        {
            asOvl = this._pctAsOvl;
            asFrq = this._pctAsFrq;
            sldOvl = this._pctSldOvl;
            sldFrq = this._pctSldFrq;
        }

        /// <summary>
        /// The setter raises no event, but changing it switches which Ovl or Frq value every
        /// per-map-type getter returns.
        /// </summary>
        public QUAVIREX.Shared.Controls.enContourType CurrentMapType
        {
            get { return this._mapType; }
            set { this._mapType = value; }
        }


        /// <summary>
        /// -1 for any map type other than Overall or Frequency.
        /// </summary>
        public float AutoscaleLimitHigh
        {
            get
            {
                float high = -1.0f;

                if (this._mapType == QUAVIREX.Shared.Controls.enContourType.Overall)
                { high = this._asLimitOvl; }
                else if (this._mapType == QUAVIREX.Shared.Controls.enContourType.Frequency)
                { high = this._asLimitFrq; }

                return high;
            }
        }
        public float AutoscaleLimitLow
        {
            get { return 0.0f; }
        }

        /// <summary>
        /// Autoscale high times the stored fraction; the -1 placeholder yields a negative result
        /// that ResetScale rejects.
        /// </summary>
        public float UserScaleLimitHigh
        {
            get
            {
                return this.AutoscaleLimitHigh * this._highFractAsLim;
            }
        }
        public float UserScaleLimitLow
        {
            get
            {
                return this.AutoscaleLimitHigh * this._lowFractAsLim;
            }
        }

        /// <summary>
        /// Autoscale on returns the autoscale range; autoscale off returns the user limits rescaled
        /// from their stored fractions.
        /// </summary>
        public float CurrentLimitHigh
        {
            get
            {
                if (!this._autoscale)
                { return this.UserScaleLimitHigh; }

                return this.AutoscaleLimitHigh;
            }
        }
        public float CurrentLimitLow
        {
            get
            {
                if (!this._autoscale)
                { return this.UserScaleLimitLow; }

                return this.AutoscaleLimitLow;
            }
        }

        public float SliderRange
        {
            get
            {
                float range = -1.0f;

                if (this._mapType == QUAVIREX.Shared.Controls.enContourType.Overall)
                { range = this._sldRngOvl; }
                else if (this._mapType == QUAVIREX.Shared.Controls.enContourType.Frequency)
                { range = this._sldRngFrq; }
                return range;
            }
        }
        /// <summary>
        /// Divides by 100, so an unset range of -1 gives -0.01.
        /// </summary>
        public float SliderRangeFract
        {
            get
            {
                return this.SliderRange / 100.0f;
            }
        }

        public float AutoscalePct
        {
            get
            {
                float pct = -1.0f;

                if (this._mapType == QUAVIREX.Shared.Controls.enContourType.Overall)
                { pct = this._pctAsOvl; }
                else if (this._mapType == QUAVIREX.Shared.Controls.enContourType.Frequency)
                { pct = this._pctAsFrq; }

                return pct;
            }
        }

        public float SliderPct
        {
            get
            {
                float pct = -1.0f;

                if (this._mapType == QUAVIREX.Shared.Controls.enContourType.Overall)
                { pct = this._pctSldOvl; }
                else if (this._mapType == QUAVIREX.Shared.Controls.enContourType.Frequency)
                { pct = this._pctSldFrq; }

                return pct;
            }
        }

        /// <summary>
        /// Rejects NaN or infinite input with false and stores nothing. Otherwise it updates each
        /// value that differs and returns whether any did, so false also means "no change".
        /// </summary>
        public bool SetAutoscaleLimits(float asLimOvl, float asLimFrq, float sldRngOvl, float sldRngFrq)
        {
            if (float.IsNaN(asLimOvl) || float.IsInfinity(asLimOvl) ||
                    float.IsNaN(asLimFrq) || float.IsInfinity(asLimFrq) ||
                    float.IsNaN(sldRngOvl) || float.IsInfinity(sldRngOvl) ||
                    float.IsNaN(sldRngFrq) || float.IsInfinity(sldRngFrq))
            {
                return false;
            }

            bool changed = false;

            if (this._asLimitOvl != asLimOvl)
            {
                this._asLimitOvl = asLimOvl;
                changed = true; ;
            }

            if (this._asLimitFrq != asLimFrq)
            {
                this._asLimitFrq = asLimFrq;
                changed = true;
            }

            if (this._sldRngOvl != sldRngOvl)
            {
                this._sldRngOvl = sldRngOvl;
                changed = true;
            }

            if (this._sldRngFrq != sldRngFrq)
            {
                this._sldRngFrq = sldRngFrq;
                changed = true;
            }

            if (changed)
            {
                // Limits are reset before RangeChanged so listeners read the new values.
                // PrefsChanged follows, unless changes are being accumulated.
                this.ResetScale();
                if (this.RangeChanged != null)
                { this.RangeChanged(this); }
                this._prefsChanged = true;
                this.NotifyPrefsChanged(false);
            }

            return changed;
        }

        /// <summary>
        /// Uses the autoscale or user limits according to _autoscale and raises no events; callers
        /// notify. Example: autoscale on, Overall map, _asLimitOvl 50 gives high 50 and low 0.
        /// </summary>
        public void ResetScale()
        {
            float high = this._autoscale ? this.AutoscaleLimitHigh : this.UserScaleLimitHigh;
            float low = this._autoscale ? this.AutoscaleLimitLow : this.UserScaleLimitLow;

            // Skips invalid ranges, which covers the -1 placeholders and a low not below the high,
            // leaving the current limits in place.
            if (high < 0.01f || low < 0.0f || low >= high)
            { return; }

            if (this._highLimit != high)
            { this._highLimit = high; }
            if (this._lowLimit != low)
            { this._lowLimit = low; }
        }

        /// <summary>
        /// Turning autoscale on snaps the limits to the autoscale range; turning it off keeps the
        /// current limits.
        /// </summary>
        public bool Autoscale
        {
            get { return this._autoscale; }
            set
            {
                if (this._autoscale != value)
                {
                    this._autoscale = value;
                    if (this._autoscale)
                    { this.ResetScale(); }
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(false);
                }
            }
        }

        public bool ShowTransparency
        {
            get { return this._showTransparency; }
            set
            {
                if (this._showTransparency != value)
                {
                    this._showTransparency = value;
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(false);
                }
            }
        }

        public int Intensity
        {
            get { return this._intensity; }
            set
            {
                if (this._intensity != value)
                {
                    this._intensity = value;
                    // Clearing the cache makes the next Opacity read reflect the new intensity.
                    this._opacity = null;
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(false);
                }
            }
        }
        /// <summary>
        /// Complement of Intensity: setting 30 stores an intensity of 70 through the Intensity
        /// setter, with its notification.
        /// </summary>
        public int Transparency
        {
            get { return 100 - this.Intensity; }
            set { this.Intensity = 100 - value; }
        }
        public int MaxOpacity
        {
            get { return 255; }
        }
        /// <summary>
        /// Example: intensity 50 gives 0.5 × 255 = 127.5, which Math.Round rounds to the even 128;
        /// intensity 100 gives 255. Results above 255 are capped.
        /// </summary>
        public int Opacity
        {
            get
            {
                if (!this._opacity.HasValue)
                {
                    float opfract = MotionMapPrefs_Uncal.MIN_MOTMAP_OPACITY + this._intensity / 100.0f * (MotionMapPrefs_Uncal.MAX_MOTMAP_OPACITY - MotionMapPrefs_Uncal.MIN_MOTMAP_OPACITY);
                    this._opacity = (int)Math.Round((double)(255.0f * opfract));
                    if (this._opacity > 255)
                    { this._opacity = 255; }
                }
                return this._opacity.Value;
            }
        }

        /// <summary>
        /// Notifies with recalc true, which listeners receive as the second PrefsChanged argument.
        /// </summary>
        public enMotMapMode MapMode
        {
            get { return this._mode; }
            set
            {
                if (this._mode != value)
                {
                    this._mode = value;
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(true);
                }
            }
        }

        public float Frequency
        {
            get { return this._freq; }
            set
            {
                if (this._freq != value)
                {
                    this._freq = value;
                    this._prefsChanged = true;
                    this.NotifyPrefsChanged(true);
                }

            }
        }

        /// <summary>
        /// Stored only; it raises no event and is not written to XML.
        /// </summary>
        public float DisplayFrequency
        {
            get { return this._displayFreq; }
            set { this._displayFreq = value; }
        }
        /// <summary>
        /// Last values reported through FreqChanged, so that event fires only when frequency mode
        /// or frequency actually differ.
        /// </summary>
        float _prevFreq = -1.0f;
        bool _prevModeFreq;
        private void NotifyPrefsChanged(bool recalc = false)
        {
            if (this._accumulate)
            { return; }

            // Non-short-circuit OR; a recalc request fires even without a marked change.
            if (this._prefsChanged | recalc)
            {
                this._prefsChanged = false;
                if (this.PrefsChanged != null)
                { this.PrefsChanged(this, recalc); }
                bool modeFreq = (this._mode == enMotMapMode.Frequency);
                // Compares against the last report, not against the previous setter value, so
                // several changes between reports collapse into one.
                if (modeFreq != this._prevModeFreq || this._freq != this._prevFreq)
                {
                    this.FreqChanged?.Invoke(this, this._freq, modeFreq, this._mmc.IsMotionMapActive);
                    this._prevModeFreq = modeFreq;
                    this._prevFreq = this._freq;
                }
            }
        }

        public void GetFreqStatus(out float freq, out bool freqActive, out bool mapActive)
        {
            freq = this._freq;
            freqActive = (this._mode == enMotMapMode.Frequency);
            mapActive = this._mmc.IsMotionMapActive;
        }

        /// <summary>
        /// Reports the current state unconditionally and leaves the last-reported values untouched.
        /// </summary>
        public void NotifyMMapOn()
        {
            this.FreqChanged?.Invoke(this, this._freq, (this._mode == enMotMapMode.Frequency), this._mmc.IsMotionMapActive);
        }
        /// <summary>
        /// Reports the last-reported frequency with both flags false.
        /// </summary>
        public void NotifyMMapOff()
        {
            this.FreqChanged?.Invoke(this, this._prevFreq, false, false);
        }
        /// <summary>
        /// Writes the fields directly instead of through the setters, so _prefsChanged is not
        /// marked. The recalc flag still forces a notification unless accumulating, and
        /// ExternFreqChange fires in every case.
        /// </summary>
        public void SelectMapFrequency(float freq)
        {
            this._freq = freq;
            this._mode = enMotMapMode.Frequency;
            this.NotifyPrefsChanged(true);
            this.ExternFreqChange?.Invoke(this);
        }

        /// <summary>
        /// Serializes through CoreToXml into an in-memory string.
        /// </summary>
        public string ToXml()
        {
            StringBuilder sb = new StringBuilder();
            using (System.IO.StringWriter sw = new System.IO.StringWriter(sb))
            {
                using (XmlTextWriter xw = new XmlTextWriter(sw))
                {
                    this.CoreToXml(xw);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Null or empty input is ignored. Exceptions from CoreFromXml propagate, and fields read
        /// before the failure keep their new values. After a load, one PrefsChanged is sent unless
        /// changes are being accumulated.
        /// </summary>
        public void FromXml(string blob)
        {
            if (blob != null && blob.Length > 0)
            {
                using (System.IO.StringReader sr = new System.IO.StringReader(blob))
                {
                    using (XmlTextReader xr = new XmlTextReader(sr))
                    {
                        this.CoreFromXml(xr);
                    }
                }
                this._prefsChanged = true;
                this.NotifyPrefsChanged(false);
            }
        }

        /// <summary>
        /// Writes elements in the exact order CoreFromXml reads them, because the reader matches
        /// element names in sequence. Numbers use the current culture's formatting, and that
        /// culture's name is recorded so the reader can parse with it.
        /// </summary>
        public void CoreToXml(XmlTextWriter xw)
        {
            try
            {
                xw.WriteStartElement("MotionMapPrefs");
                xw.WriteElementString("version", MotionMapPrefs_Uncal.version.ToString());
                xw.WriteElementString("cultureName", System.Globalization.CultureInfo.CurrentCulture.Name);

                xw.WriteElementString("lowLimit", this._lowLimit.ToString());
                xw.WriteElementString("highLimit", this._highLimit.ToString());
                xw.WriteElementString("fillBelow", this._fillBelow.ToString());
                xw.WriteElementString("fillAbove", this._fillAbove.ToString());

                xw.WriteElementString("intensity", this._intensity.ToString());
                // The _showTransparency flag is stored under the element name showIntensity, which
                // CoreFromXml reads back into the same field.
                xw.WriteElementString("showIntensity", this._showTransparency.ToString());

                xw.WriteElementString("paletteName", this._paletteName);

                xw.WriteElementString("motMapSpecType", ((int)this._motMapSpecType).ToString());
                xw.WriteElementString("filterSpecType", ((int)this._filterSpecType).ToString());

                xw.WriteElementString("persistState", this._persistState.ToString());

                // Runtime state is written only when persistence is enabled, and CoreFromXml
                // expects these elements exactly then.
                if (this._persistState)
                {
                    xw.WriteElementString("mode", ((int)this._mode).ToString());
                    xw.WriteElementString("mapType", ((int)this._mapType).ToString());
                    xw.WriteElementString("freq", this._freq.ToString());

                    xw.WriteElementString("autoscale", this._autoscale.ToString());
                    xw.WriteElementString("pctAsOvl", this._pctAsOvl.ToString());
                    xw.WriteElementString("pctAsFrq", this._pctAsFrq.ToString());
                    xw.WriteElementString("pctSldOvl", this._pctSldOvl.ToString());
                    xw.WriteElementString("pctSldFrq", this._pctSldFrq.ToString());
                    xw.WriteElementString("asLimitOvl", this._asLimitOvl.ToString());
                    xw.WriteElementString("asLimitFrq", this._asLimitFrq.ToString());
                    xw.WriteElementString("sldRngOvl", this._sldRngOvl.ToString());
                    xw.WriteElementString("sldRngFrq", this._sldRngFrq.ToString());
                    xw.WriteElementString("highFractAsLim", this._highFractAsLim.ToString());
                    xw.WriteElementString("lowFractAsLim", this._lowFractAsLim.ToString());
                }

                xw.WriteEndElement();
            }
            catch (Exception ex)
            {
                // Any writer failure is rethrown wrapped, with the original as the inner
                // exception.
                throw new Exception("Exception in MotionMapPrefs_Uncal.CoreToXml: ", ex);
            }
        }

        /// <summary>
        /// Reads elements in a fixed order with ReadElementString, so a missing, extra or misnamed
        /// element throws, and the exception is wrapped. Fields assigned before the failure keep
        /// their new values.
        /// </summary>
        public void CoreFromXml(XmlTextReader xr)
        {
            try
            {
                xr.Read();

                if (!xr.IsStartElement("MotionMapPrefs"))
                { throw new Exception("MotionMapPrefs StartElement not found"); }

                xr.ReadStartElement("MotionMapPrefs");

                int verRead = int.Parse(xr.ReadElementString("version"));                                     // get the version
                if (verRead > MotionMapPrefs_Uncal.version)
                { throw new Exception("Invalid MotionMapPrefs version"); }

                // Numbers are parsed with the culture recorded at save time, so a decimal comma
                // written under one culture still parses elsewhere.
                System.Globalization.CultureInfo finfo = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
                string cultureName = xr.ReadElementString("cultureName");
                if (cultureName != finfo.Name)
                { finfo = new System.Globalization.CultureInfo(cultureName); }

                // Versions up to 3 stored a color mode instead of a palette name: 0 maps to
                // Rainbow and any other value maps to Threshold.
                if (verRead <= 3)
                {
                    int i = int.Parse(xr.ReadElementString("colorMode"));                                       // get colorMode
                    if (i == 0)
                    { this._paletteName = "Rainbow"; }
                    else
                    { this._paletteName = "Threshold"; }
                }

                // Before version 3 the limits were integers, parsed here with the current culture.
                if (verRead < 3)
                {
                    this._lowLimit = int.Parse(xr.ReadElementString("lowLimit"));                               // get lowLimit
                    this._highLimit = int.Parse(xr.ReadElementString("highLimit"));                             // get highLimit
                }
                else
                {
                    this._lowLimit = float.Parse(xr.ReadElementString("lowLimit"), System.Globalization.NumberStyles.Any, finfo); // get lowLimit
                    this._highLimit = float.Parse(xr.ReadElementString("highLimit"), System.Globalization.NumberStyles.Any, finfo); // get highLimit
                }
                this._fillBelow = bool.Parse(xr.ReadElementString("fillBelow"));                                // get fillBelow
                this._fillAbove = bool.Parse(xr.ReadElementString("fillAbove"));                                // get fillAbove
                if (verRead <= 3)
                {
                    xr.ReadElementString("useDistrib");                                                        // ignore useDistrib
                    xr.ReadElementString("threshold");                                                         // ignore threshold
                }
                this._intensity = int.Parse(xr.ReadElementString("intensity"));                                 // get intensity
                // Clears the cached opacity so it is recomputed from the loaded intensity.
                this._opacity = null;
                if (verRead >= 2)
                { this._showTransparency = bool.Parse(xr.ReadElementString("showIntensity")); }                 // get showIntensity
                // Only version 3 wrote rangeFract; it is read and discarded to keep the reader in
                // step.
                if (verRead == 3)
                { xr.ReadElementString("rangeFract"); }                                                         // ignore rangeFract

                if (verRead >= 4)
                { this._paletteName = xr.ReadElementString("paletteName"); }                                    // get paletteName

                // Files before version 5 reset both spec types to enum value 0 instead of keeping
                // the constructor defaults.
                if (verRead >= 5)
                {
                    this._motMapSpecType = (QUAVIREX.Common.enMotMapSpecType)int.Parse(xr.ReadElementString("motMapSpecType")); // get motMapSpecType
                    this._filterSpecType = (QUAVIREX.Common.enMotMapSpecType)int.Parse(xr.ReadElementString("filterSpecType")); // get filterSpecType
                }
                else
                {
                    this._motMapSpecType = (QUAVIREX.Common.enMotMapSpecType)0;
                    this._filterSpecType = (QUAVIREX.Common.enMotMapSpecType)0;
                }

                // Before version 6, or when persistence was off, mode, map type, frequency and
                // autoscale fields keep their current in-memory values.
                this._persistState = false;
                if (verRead >= 6)
                {
                    this._persistState = bool.Parse(xr.ReadElementString("persistState"));
                    if (this._persistState)
                    {
                        // Integer values are cast to the enums without range checks.
                        this._mode = (QUAVIREX.Shared.Controls.enMotMapMode)int.Parse(xr.ReadElementString("mode"));
                        this._mapType = (QUAVIREX.Shared.Controls.enContourType)int.Parse(xr.ReadElementString("mapType"));
                        this._freq = float.Parse(xr.ReadElementString("freq"), System.Globalization.NumberStyles.Any, finfo);
                        this._autoscale = bool.Parse(xr.ReadElementString("autoscale"));
                        this._pctAsOvl = float.Parse(xr.ReadElementString("pctAsOvl"), System.Globalization.NumberStyles.Any, finfo);
                        this._pctAsFrq = float.Parse(xr.ReadElementString("pctAsFrq"), System.Globalization.NumberStyles.Any, finfo);
                        this._pctSldOvl = float.Parse(xr.ReadElementString("pctSldOvl"), System.Globalization.NumberStyles.Any, finfo);
                        this._pctSldFrq = float.Parse(xr.ReadElementString("pctSldFrq"), System.Globalization.NumberStyles.Any, finfo);
                        this._asLimitOvl = float.Parse(xr.ReadElementString("asLimitOvl"), System.Globalization.NumberStyles.Any, finfo);
                        this._asLimitFrq = float.Parse(xr.ReadElementString("asLimitFrq"), System.Globalization.NumberStyles.Any, finfo);
                        this._sldRngOvl = float.Parse(xr.ReadElementString("sldRngOvl"), System.Globalization.NumberStyles.Any, finfo);
                        this._sldRngFrq = float.Parse(xr.ReadElementString("sldRngFrq"), System.Globalization.NumberStyles.Any, finfo);
                        this._highFractAsLim = float.Parse(xr.ReadElementString("highFractAsLim"), System.Globalization.NumberStyles.Any, finfo);
                        this._lowFractAsLim = float.Parse(xr.ReadElementString("lowFractAsLim"), System.Globalization.NumberStyles.Any, finfo);
                    }
                }

                // Consumes the closing MotionMapPrefs tag; it throws if unread elements remain
                // before it.
                xr.ReadEndElement();
            }
            catch (Exception ex)
            {
                throw new Exception("Exception in MotionMapPrefs_Uncal.CoreFromXml: ", ex);
            }
        }
    }
}
