/*
 * Coordinates motion-map work for one recording through a single shared instance that wraps the
 * MapManager singleton and holds the preferences, the palettes and the bound recording. A host
 * first calls Initialize to supply the logger and settings, which creates the palettes and
 * preferences. It then calls InitializeCalcs to bind a recording, and after that CalculateBasis,
 * BuildOverlay and the spectrum and measurement calls, which mostly delegate to the manager.
 * Changes to the recording, settings, palette or preferences are announced through events instead
 * of being pushed to callers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;
using QUAVIREX.Common;
using ImageAccess;
using QUAVIREX.Calculations;

using Emgu.CV;
using System.IO;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Alteridem.WinTouch;

namespace QUAVIREX.Shared.Controls
{
    public class MotionMapCalculator
    {
        //This class follows the Singleton pattern - there is one instance, we'll guarantee it with this

        #region Delegates and events

        public delegate void MotionMapPrefsChangedHandler(object sender, bool forceRecalc);
        public delegate void ChangeHandler(object sender);

        /// <summary>
        /// NotifyPrefsChanged raises PrefsChanged and then MotionMapPrefsChanged with the same
        /// recalc flag. SetFreqDisplayInfo raises MotionMapPrefsChanged on its own.
        /// </summary>
        public event MotionMapPrefsChangedHandler MotionMapPrefsChanged;
        public event MotionMapPrefsChangedHandler PrefsChanged;
        /// <summary>
        /// Raised at the end of every Reset, including the one run by the private constructor and
        /// the one run by Release.
        /// </summary>
        public event ChangeHandler SpectChanged;
        /// <summary>
        /// Raised only by ForceMotionMapRecalculation while a recording file is bound. This class
        /// does no recalculation of its own in response.
        /// </summary>
        public event ChangeHandler Recalculate;

        /// <summary>
        /// Raised by ResetBarBitmaps once the cached bar bitmaps have been dropped.
        /// </summary>
        public event ChangeHandler BarBitmapsChanged;
        /// <summary>
        /// Raised by SetPalette once for each palette whose name matches.
        /// </summary>
        public event ChangeHandler PaletteChanged;
        public event ChangeHandler CalcsCompleted;
        /// <summary>
        /// BuildOverlay raises this after FormMap even when the result is null.
        /// UpdateCurrentOverlay raises it a second time.
        /// </summary>
        public event ChangeHandler MapChanged;

        /// <summary>
        /// Raised whenever the AppSettingsShared setter is assigned, even if the value is the same.
        /// </summary>
        public event ChangeHandler SettingsChanged;

        #endregion

        #region Singleton

        /// <summary>
        /// Created lazily by Instance and cleared by Release.
        /// </summary>
        private static MotionMapCalculator _instance;

        public static MotionMapCalculator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MotionMapCalculator();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Reset also resets and drops the MapManager and raises SpectChanged. The next access to
        /// Instance builds a new object with no palettes or preferences, so Initialize has to be
        /// called again.
        /// </summary>
        public static void Release()
        {
            if (_instance != null)
            {
                _instance.Reset();
                _instance = null;
            }
        }

        private MotionMapCalculator()
        {
            Reset();
        }

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// True only after InitializeCalcs succeeds. Reset clears it.
        /// </summary>
        public bool Initialized
        {
            get
            {
                return _initialized;
            }
        }

        /// <summary>
        /// Initialize checks the recording to see if the existing motion map data
        /// can still be used.  If that's not possible, new overlay will need to be
        /// calculated.
        /// </summary>
        /// <param name="owner">Owning form.</param>
        /// <param name="recordingFile">Fully corrected path to recording file.</param>
        /// <param name="imageFileAccess">Currently open recording.</param>
        /// <param name="recProps">Properties of the current recording.</param>
        /// <returns>Returns true if the recording could be set up for calculation; otherwise false.</returns>
        public bool InitializeCalcs(Form owner, 
            string recordingFile, ImageFileAccess imageFileAccess, RecordingProperties recProps)
        {
            // Cleared first so that any failed check below leaves the calculator unbound.
            _initialized = false;

            if (recordingFile == null || recordingFile.Length <= 0 || !File.Exists(recordingFile))
            {
                return false;
            }

            if (imageFileAccess == null || recProps == null)
            {
                return false;
            }

            _imageFileAccess = imageFileAccess;
            _recProps = recProps;

            // The old state is thrown away only when the file, the frame size, the distance, the
            // units or the focal length differ. Rebinding the same file with the same optics keeps
            // the existing manager and its basis.
            if (_recordingFile != recordingFile
                || _width != recProps.Width || _height != recProps.Height
                || _distance != recProps.Distance || _distanceUnits != recProps.DistanceUnits
                || _focalLength != recProps.FocalLength)
            {
                Reset();
            }

            // These values are stored after the comparison so that the next call compares against
            // this recording.
            _recordingFile = recordingFile;
            _width = recProps.Width;
            _height = recProps.Height;
            _distance = recProps.Distance;
            _distanceUnits = recProps.DistanceUnits;
            _focalLength = recProps.FocalLength;

            // Initialize must already have created the preferences, or Preferences is null here.
            _mapMode = Preferences.MapMode;

            _owner = owner;

            // Reset above may have dropped the manager, so a new one is obtained and initialized
            // with the current logger and settings.
            if (_mm == null)
            {
                _mm = MapManager.Instance;
                _mm.Initialize(_logger, _appSettingsShared);
            }

            _mm.SetRecording(_imageFileAccess, _recProps);

            _initialized = true;

            return true;
        }

        /// <summary>
        /// Clears the recording identity, the threshold containers, the peak data and the frequency
        /// index, and resets and drops the manager. It leaves the palettes, preferences, logger,
        /// settings, _recProps and _imageFileAccess in place.
        /// </summary>
        public void Reset()
        {
            _initialized = false;
            _recordingFile = null;
            _width = 0;
            _height = 0;
            _mapMode = enMotMapMode.Full;

            _mmtcActive = null;
            _mmtcOverall = null;
            _mmtcFreq = null;
            _mmtcLinear = null;
            _mmtcDistr = null;

            if (_mm != null)
            {
                _mm.Reset();
            }
            _mm = null;

            _pkList = null;
            _pkOccPct = null;
            _idxFreq = -1;

            _initialized = false;

            this.SpectChanged?.Invoke(this);
        }

        /// <summary>
        /// A negative index returns -1 without consulting the manager. Any other index needs a
        /// manager, so InitializeCalcs must have run.
        /// </summary>
        public float IndexToFrequency(int freqIndex)
        {
            if (freqIndex < 0)
            {
                return -1;
            }

            return _mm.IndexToFrequency(freqIndex);
        }

        /// <summary>
        /// A negative frequency returns -1 without consulting the manager, which keeps the -1
        /// round-trip with IndexToFrequency.
        /// </summary>
        public int FrequencyToIndex(float frequency)
        {
            if (frequency < 0)
            {
                return -1;
            }

            return _mm.FrequencyToIndex(frequency);
        }


        #endregion

        #region Public properties and methods


        /// <summary>
        /// The host supplies this callback to say whether the motion-map feature is currently
        /// active.
        /// </summary>
        public delegate bool FeatureActiveDelegate();
        FeatureActiveDelegate _getMotMapActive;
        public FeatureActiveDelegate GetMotionMapActiveHandler
        {
            get
            {
                return _getMotMapActive;
            }

            set
            {
                _getMotMapActive = value;
            }
        }
        
        /// <summary>
        /// Returns false when no callback has been assigned.
        /// </summary>
        public bool IsMotionMapActive
        {
            get
            {
                if (_getMotMapActive != null)
                {
                    return _getMotMapActive();
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Each helper is created only when still null, so repeated calls keep the existing
        /// palettes, preferences and manager. The logger and settings fields are replaced on every
        /// call.
        /// </summary>
        public void Initialize(LorraRex.QUAVIREX_log logger, AppSettingsShared appSettingsShared)
        {
            _logger = logger;

            if (_pkUtil == null)
            {
                _pkUtil = new PeakUtil(_logger);
            }

            if (_mPlt == null)
            {
                // Creating the standard and threshold (mask) display options here:
                _paletteList = new List<MotionMapPalette>
                {
                    new MotionMapPalette_Rainbow(_logger, this),
                    new MotionMapPalette_Ironbow(_logger, this),
                    new MotionMapPalette_Threshold(_logger, this),
                };
                // The first entry in the list, Rainbow, is the default palette.
                _mPlt = _paletteList[0];
            }

            // This assignment must come before the preferences are built, because their
            // constructor reads its defaults from these settings, which must therefore be non-null
            // on the first call.
            _appSettingsShared = appSettingsShared;

            if (_mPrf == null)
            {
                _mPrf = new MotionMapPrefs(_logger,
                                _appSettingsShared.DefaultMotMapSpecType,
                                _appSettingsShared.DefaultFilterSpecType,
                                _appSettingsShared.UnitsSpectrum);
                // Preference changes are forwarded to both prefs events through
                // NotifyPrefsChanged.
                _mPrf.PrefsChanged += _mPrf_PrefsChanged;
            }

            if (_mm == null)
            {
                _mm = MapManager.Instance;
                _mm.Initialize(_logger, _appSettingsShared);
            }
        }

        public QUAVIREX_log Logger
        {
            get
            {
                return _logger;
            }
        }

        public AppSettingsShared AppSettingsShared
        {
            get
            {
                return _appSettingsShared;
            }

            // The new settings are pushed into an existing manager. If there is no manager, the
            // next one gets them when it is initialized.
            set
            {
                _appSettingsShared = value;
                if (_mm != null)
                {
                    _mm.AppSettingsShared = _appSettingsShared;
                }

                NotifySettingsChanged();
            }
        }

        private void NotifySettingsChanged()
        {
            this.SettingsChanged?.Invoke(this);
        }


        /// <summary>
        /// The recalc flag from the preferences is passed on unchanged.
        /// </summary>
        private void _mPrf_PrefsChanged(object sender, bool recalc)
        {
            NotifyPrefsChanged(recalc);
        }

        /// <summary>
        /// Lets a caller force both prefs events with recalc set to false.
        /// </summary>
        public void ForcePrefsChanged()
        {
            NotifyPrefsChanged(false);
        }

        private void NotifyPrefsChanged(bool recalc = false)
        {
            PrefsChanged?.Invoke(this, recalc);
            MotionMapPrefsChanged?.Invoke(this, recalc);
        }

        public MotionMapPrefs Preferences
        {
            get
            {
                return _mPrf;
            }
        }

        public MotionMapPalette Palette
        {
            get
            {
                return _mPlt;
            }
        }

        /// <summary>
        /// For access to the list of supported data display palettes.
        /// </summary>
        public List<MotionMapPalette> AvailablePalettes
        {
            get
            {
                return _paletteList;
            }
        }

        /// <summary>
        /// Does a linear scan by exact name. With no match, nothing changes and no event is raised.
        /// With duplicate names, each match is applied and announced in turn, and the last one
        /// wins. The cached bar bitmaps are not cleared here.
        /// </summary>
        public void SetPalette(string paletteName)
        {
            foreach (MotionMapPalette pltItem in _paletteList)
            {
                if (pltItem.Name == paletteName)
                {
                    _mPlt = pltItem;
                    if (_mm != null)
                    {
                        // The manager is updated before the event is raised, so handlers already
                        // see the new palette in use.
                        _mm.UpdateMotMapPalette(_mPlt);
                    }
                    PaletteChanged?.Invoke(this);
                }
            }
        }

        public void SetFreqDisplayInfo(FrequencyAxis.FrequencyUnits units, double rpm)
        {
            // The event is raised only when the units or the RPM actually change. Calling again
            // with equal values does nothing.
            if (units != _freqUnits || _dataRpm != rpm)
            {
                _freqUnits = units;
                _dataRpm = rpm;
                MotionMapPrefsChanged?.Invoke(this, false);
            }
        }

        /// <summary>
        /// BuildOverlay reads these two fields to label the frequency shown on the map.
        /// </summary>
        private FrequencyAxis.FrequencyUnits _freqUnits;
        private double _dataRpm;


        /// <summary>
        /// Returns null if the calculator is not bound, if the palette or preferences are missing,
        /// if the basis calculation fails, or if FormMap gives no bitmap. Otherwise it returns a
        /// new bitmap with a caption for the mode drawn near its bottom-left corner.
        /// </summary>
        public Bitmap BuildOverlay(bool forFilt = false, bool forceRecalc = false,
            HideMapOverlayDelegate hmod = null, MotionMapLongCalcNotification longCalcNotification = null)
        {
            if (!_initialized || _mPlt == null || _mPrf == null)
            {
                return null;
            }

            _mmtcActive = null;

            // Reset may have dropped the manager since InitializeCalcs, so it is obtained again
            // and rebound to the current recording.
            if (_mm == null)
            {
                _mm = MapManager.Instance;
                _mm.Initialize(_logger, _appSettingsShared);
            }

            _mm.SetRecording(_imageFileAccess, _recProps);

            // The caller is notified before a basis calculation that may take long, but only when
            // no basis exists yet.
            if (!_mm.HaveBasis)
            {
                //Cannot build overlay until motion map basis (spectra) is calculated
                longCalcNotification?.Invoke();
            }

            if (_mm.CalculateBasis(_mPlt))
            {
                Bitmap overlayBmp;

                overlayBmp = _mm.FormMap(QUAVIREX.Shared.Controls.enMapType.Gradient,
                                        _mPrf, null, 0);

                MapChanged?.Invoke(this);
                if (overlayBmp != null)
                {
                    // The text is drawn onto this copy, not onto the bitmap returned by FormMap.
                    Bitmap newMap = new Bitmap(overlayBmp);
                    string measStr = string.Empty;

                    if (_mPrf.MapMode == enMotMapMode.Frequency)
                    {
                        // Write frequency into map image:
                        double dsply_freq = _mPrf.Frequency;
                        string nmSx = "Hz";
                        // Orders divides Hz by revolutions per second. For example, 30 Hz at 1800
                        // RPM is 30 / 30, which gives 1.00 Orders. An RPM of zero or less throws
                        // instead of dividing.
                        if (_freqUnits == FrequencyAxis.FrequencyUnits.Orders)
                        {
                            nmSx = "Orders";
                            if (_dataRpm <= 0)
                            {
                                throw new System.Exception("MotionMapCalculator.BuildOverlay - RPM not defined for Orders display");
                            }
                            dsply_freq = dsply_freq / (_dataRpm / 60);
                        }
                        // CPM multiplies by 60. For example, 12.5 Hz becomes 750.00 CPM.
                        if (_freqUnits == FrequencyAxis.FrequencyUnits.Cpm)
                        {
                            nmSx = "CPM";
                            dsply_freq = dsply_freq * 60;
                        }

                        measStr = string.Format("Frequency: {0:f2} {1}", dsply_freq, nmSx);
                    }
                    else
                    {
                        measStr = "Overall";
                    }

                    using (Graphics gr = Graphics.FromImage(newMap))
                    {
                        // The font size scales with the map height and has a floor of 7. A map
                        // 1080 pixels high gets 24, while one 200 pixels high would get 4.4, which
                        // is raised to 7.
                        float fSize = newMap.Height / 45f;
                        if (fSize < 7.0)
                        {
                            fSize = 7;
                        }
                        System.Drawing.Font fnt = new Font("Segoe UI", fSize);

                        Size szTxt = TextRenderer.MeasureText("X", fnt);
                        // The left margin is one "X" wide, and the text top sits one and a half
                        // text heights above the bottom edge.
                        Point textTopLeft = new Point(szTxt.Width, newMap.Height - (3 * szTxt.Height / 2));

                        // The black pass is drawn first and the white pass one pixel up and left
                        // on top of it. The dark shadow keeps the caption readable over any
                        // palette color.
                        TextRenderer.DrawText(gr, measStr, fnt, textTopLeft, Color.Black);
                        textTopLeft.Offset(-1, -1);
                        TextRenderer.DrawText(gr, measStr, fnt, textTopLeft, Color.White);
                    }

                    return newMap;
                }
            }

            return null;
        }



        /// <summary>
        /// Unlike BuildOverlay, this throws rather than returning false when no recording is bound.
        /// The basis is calculated without a palette, and forceCalc is passed through.
        /// </summary>
        public bool CalculateBasis(bool forceCalc = false)
        {
            if (!_initialized || _imageFileAccess == null || _recProps == null)
            {
                throw new Exception("MotionMapCalculator.CalculateBasis - No recording specified");
            }

            if (_mm == null)
            {
                _mm = MapManager.Instance;
                _mm.Initialize(_logger, _appSettingsShared);
            }

            _mm.SetRecording(_imageFileAccess, _recProps);
            bool bCalcOk = _mm.CalculateBasis(null, forceCalc);
            
            return bCalcOk;
        }

        /// <summary>
        /// Does nothing until a basis exists. It converts the preferred frequency to a bin and,
        /// when forced or when a non-empty peak list sits beside an out-of-range bin, moves to the
        /// strongest bin. It then writes the chosen bin back as the preferred frequency.
        /// </summary>
        public void SetDefaultFrequency(bool force = false)
        {
            if (_mm != null && _mm.HaveBasis)
            {
                _idxFreq = this.FrequencyToIndex(this.Preferences.Frequency);

                if (force ||
                    ((_pkList != null && _pkList.Length != 0) 
                    && (_idxFreq < 0 || _idxFreq >= _mm.FrequencyBins)))
                {
                    float[] spec = _mm.GetActiveSpectrum(this.Preferences.MotMapSpecType, 
                        this.Preferences.MotMapAmplUnits, this.Preferences.MotMapDirection, null);
                    int idx = -1;
                    float max = float.MinValue;
                    // Bins 0 and 1 are skipped, and ties keep the first maximum. For example, a
                    // spectrum of [9, 8, 3, 5, 4] selects bin 3. A spectrum of two or fewer bins
                    // leaves the index from FrequencyToIndex unchanged.
                    for (int ii = 2; ii < spec.Length; ii++)
                    {
                        if (spec[ii] > max)
                        {
                            max = spec[ii];
                            idx = ii;
                        }
                        _idxFreq = idx;
                    }
                }

                // Only the upper bound is clamped. A negative frequency gives index -1, which
                // IndexToFrequency turns back into -1.
                if (_idxFreq >= _mm.FrequencyBins)
                {
                    _idxFreq = _mm.FrequencyBins - 1;
                }
                Preferences.Frequency = IndexToFrequency(_idxFreq);
           }
        }

        /// <summary>
        /// Returns false when there is no manager, for example after Reset.
        /// </summary>
        public bool HaveBasis
        {
            get
            {
                if (_mm == null)
                {
                    return false;
                }

                return _mm.HaveBasis;
            }
        }

        public bool BasisFileExists
        {
            get
            {
                if (_mm == null || !_mm.BasisFileExists)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool RegionDefined
        {
            get
            {
                if (_mm == null)
                {
                    return false;
                }

                return _mm.RegionDefined;
            }
        }

        /// <summary>
        /// The mask is not kept here. It is dropped when there is no manager, so it has to be
        /// applied again after Reset and rebinding.
        /// </summary>
        public void UpdateRegionMask(byte[] regMask)
        {
            if (_mm != null)
            {
                _mm.UpdateRegionMask(regMask);
            }
        }

        /// <summary>
        /// Returns silently when no recording is bound, for example before InitializeCalcs or after
        /// Reset.
        /// </summary>
        public void ForceMotionMapRecalculation()
        {
            if (_recordingFile == null || _recordingFile.Length <= 0)
            {
                return;
            }
            else
            {
                this.Recalculate?.Invoke(this);
            }
        }

        /// <summary>
        /// Return the Units that would be used for the Active Spectrum
        /// </summary>
        public string GetActiveSpectrumUnitString(
            enMotMapSpecType specType,
            enMotMapAmplitudeUnits mapAmplUnits,
            enMotMapDirectionality mapDirection,
            bool bShort)
        {
            // Amplitude units D map to base units AU and every other value maps to AC. The unit
            // system and modes come from the shared settings, which must be set.
            return SpectrumHelper.SpecAmplUnitString(
                mapAmplUnits == enMotMapAmplitudeUnits.D
                ? enAmplitudeUnits.AU
                : enAmplitudeUnits.AC,
                 _appSettingsShared.UnitSystem,
                _appSettingsShared.UnitModes, bShort, string.Empty);
        }
        public float[] GetActiveSpectrum(
            enMotMapSpecType specType,
            enMotMapAmplitudeUnits mapAmplUnits,
            enMotMapDirectionality mapDirection,
            string activeArea,
            bool forFiltering)
        {
            // Needs a manager, so InitializeCalcs must have run. A null spectrum is returned as it
            // is.
            float[] retSpec = _mm.GetActiveSpectrum(specType, mapAmplUnits, mapDirection, activeArea);

            if (retSpec == null)
            {
                return retSpec;
            }

            // For units D, each value in the returned array is halved in place, so 0.8 becomes
            // 0.4.
            if (mapAmplUnits == enMotMapAmplitudeUnits.D)
            {
                for (int ii = 0; ii < retSpec.Length; ii++)
                {
                    retSpec[ii] /= 2f;
                }
            }

            // Spectra for filtering get only the halving and skip the display-unit conversion
            // below.
            if (forFiltering)
            {
                return retSpec;
            }

            enAmplitudeUnits baseUnits = mapAmplUnits == enMotMapAmplitudeUnits.D
                ? enAmplitudeUnits.AU
                : enAmplitudeUnits.AC;

            AmpDisplayUnit multiplier = default(AmpDisplayUnit);

            // The conversion uses the manager's bin width and the shared unit settings, with the
            // same base units given as both input and output.
            float[] specOut = SpectrumHelper.ConvertSpecForDisplay(retSpec, DeltaFreq,
                _appSettingsShared.UnitModes, baseUnits,
                baseUnits, _appSettingsShared.UnitSystem,
                false, out multiplier);

            string unitStr = SpectrumHelper.SpecAmplUnitString(baseUnits,
                _appSettingsShared.UnitSystem,
                _appSettingsShared.UnitModes, true, string.Empty);

            return specOut;
        }

        /// <summary>
        /// Returns 0 when there is no manager. Otherwise it is the manager's bin count, which
        /// SetDefaultFrequency also uses as its upper bound.
        /// </summary>
        public int SpectrumLength
        {
            get
            {
                if (_mm == null)
                {
                    return 0;
                }

                return _mm.FrequencyBins;
            }
        }

        /// <summary>
        /// Returns 0 when there is no manager. GetActiveSpectrum uses this as the bin width for its
        /// display conversion.
        /// </summary>
        public float DeltaFreq
        {
            get
            {
                if (_mm == null)
                {
                    return 0;
                }

                return _mm.DeltaFreq;
            }
        }

        /// <summary>
        /// MapChanged is raised here even if BuildOverlay returned null early. When BuildOverlay
        /// succeeds, handlers see it twice.
        /// </summary>
        public Bitmap UpdateCurrentOverlay()
        {
            Bitmap ovl = BuildOverlay();
            MapChanged?.Invoke(this);
            return ovl; 
        }

        /// <summary>
        /// Reads the last bound recording's properties, which Reset does not clear. Before any
        /// binding they are null.
        /// </summary>
        public double AssetSpeed
        {
            get
            {
                return _recProps.AssetSpeed;
            }
        }

        /// <summary>
        /// Drops the cached bars so that the next Get call rebuilds them from the current palette.
        /// </summary>
        public void ResetBarBitmaps()
        {
            _horzBar = null;
            _vertBar = null;
            BarBitmapsChanged?.Invoke(this);
        }

        public RecordingProperties RecordingProperties
        {
            get
            {
                return _recProps;
            }
        }

        public Mat GetInclusionMask(string activeArea)
        {
            return _mm.FormInclusionMask(activeArea);
        }

        public float PixelMeasurement(uint binIdx,
            enMotMapAmplitudeUnits amplUnit,
            enMotMapDirectionality direction,
            float pixelFrac,
            Mat inclusionMat)
        {
            return _mm.PixelMeasurement(binIdx, amplUnit, direction, pixelFrac, inclusionMat);
        }

        public float CompositeMeasurement(enMotMapSpecType type, enMotMapAmplitudeUnits amplUnit,
            enMotMapDirectionality direction, float pixelFrac, Mat inclusionMat)
        {
            return _mm.CompositeMeasurement(type, amplUnit, direction, pixelFrac, inclusionMat);
        }

        /// <summary>
        /// The unit system comes from the manager, not from the shared settings held here.
        /// </summary>
        public enUnitSystem UnitSystem
        {
            get
            {
                return _mm.UnitSystem;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Maps each threshold value to an ARGB color through the current palette and wraps the
        /// colors in a 32-bit bitmap of the container's size. Returns null when there is no
        /// container or palette, or when the palette rejects the container.
        /// </summary>
        private Bitmap BuildGradient(MotionMapThresholdContainer mmtc)
        {
            if (mmtc == null || _mPlt == null)
            {
                return null;
            }

            this.ResetBarBitmaps();   //Make the slider color palettes refresh

            int pixelCount = mmtc.Width * mmtc.Height;
            if (!_mPlt.SetRenderParameters(mmtc))
            {
                return null;
            }

            int[,] outInt = new int[mmtc.Height, mmtc.Width];

            for (int ii = 0; ii < pixelCount; ii++)
            {
                // The data is row-major. With a width of 4, index 6 is x = 2, y = 1.
                int xx = ii % mmtc.Width;
                int yy = ii / mmtc.Width;
                outInt[yy, xx] = _mPlt.ValueToColor(mmtc.Data[ii]).ToArgb();
            }

            // The array is pinned so the wrapping bitmap can read it directly, with a stride of 4
            // bytes per pixel. The copy is made before Free because the wrapper still points at
            // the pinned memory, while the copy owns its own pixels.
            GCHandle pinnedArray = GCHandle.Alloc(outInt, GCHandleType.Pinned);
            IntPtr pointer = pinnedArray.AddrOfPinnedObject();
            Bitmap retBmp = new Bitmap(mmtc.Width, mmtc.Height, 4 * mmtc.Width, PixelFormat.Format32bppArgb, pointer);
            Bitmap copy = new Bitmap(retBmp);
            pinnedArray.Free();
            return copy;
        }

        /// <summary>
        /// This bar is built on the first request and then reused. Later calls return it whatever
        /// slider they pass, until ResetBarBitmaps clears it.
        /// </summary>
        Bitmap _horzBar;
        public Bitmap GetHorizontalBarBitmap(PaletteSlider slider)
        {
            if (_horzBar == null)
            {
                _horzBar = _mPlt.GetHorizontalBarBitmap(slider);
            }

            return _horzBar;
        }

        /// <summary>
        /// Like the horizontal bar, this is cached and is cleared only by ResetBarBitmaps.
        /// </summary>
        Bitmap _vertBar;
        public Bitmap GetVerticalBarBitmap(PaletteSlider slider)
        {
            if (_vertBar == null)
            {
                _vertBar = _mPlt.GetVerticalBarBitmap(slider);
            }

            return _vertBar;
        }

        #endregion

        #region Private constants

        const int BLUR_KERNEL_SIZE = 80;
        const double BLUR_SIGMA = 7;
        const double DRAWN_FEATURE_PERCENT = 0.025;
        const double RAD_TO_DEG = 57.29577951308232;

        #endregion

        #region Private members

        private QUAVIREX_log _logger;
        AppSettingsShared _appSettingsShared;

        /// <summary>
        /// The multi-valued calculation object.  Manages the burden of 
        /// calculating the full set of patterns for the map.
        /// </summary>
        private MapManager _mm;
        private PeakUtil _pkUtil;
        /// <summary>
        /// SetDefaultFrequency checks this list, and Reset sets it to null.
        /// </summary>
        private Peak[] _pkList;
        private float[] _pkOccPct;

        private MotionMapPrefs _mPrf;

        private MotionMapPalette _mPlt;
        private List<MotionMapPalette> _paletteList;

        /// <summary>
        /// These are the geometry and optics of the last bound recording. InitializeCalcs compares
        /// them with the incoming values to decide whether to reset.
        /// </summary>
        private int _width;
        private int _height;

        private double _distance;
        private enDistanceUnits _distanceUnits;

        private double _focalLength;

        private enMotMapMode _mapMode;

        private RecordingProperties _recProps;
        private ImageFileAccess _imageFileAccess;
        private double _diskSpaceLimit;
        private string _recordingFile;

        private System.Windows.Forms.Form _owner;

        private bool _initialized;

        private MotionMapThresholdContainer _mmtcActive;

        private MotionMapThresholdContainer _mmtcOverall;

        /// <summary>
        /// Holds the frequency bin chosen by SetDefaultFrequency. Reset sets it to -1.
        /// </summary>
        private int _idxFreq;
        private MotionMapThresholdContainer _mmtcFreq;
        private MotionMapThresholdContainer _mmtcLinear;
        private MotionMapThresholdContainer _mmtcDistr;

        #endregion

    }
}
