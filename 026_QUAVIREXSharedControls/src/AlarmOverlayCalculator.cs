/*
 * Wraps an alarm evaluation manager in a single shared instance that turns a recording into an
 * alarm overlay bitmap and passes preference and settings changes on to listeners. Initialize must
 * run first, because it creates the motion-map preferences that InitializeCalcs reads and
 * BuildOverlay needs. InitializeCalcs then checks the recording, binds it to the manager and sets
 * the initialized flag. BuildOverlay and CalculateBasis bind the same recording again before every
 * calculation. Reset and Release drop the manager and the initialized state but keep the
 * preferences.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ImageAccess;

using QUAVIREX.Common;
using QUAVIREX.Calculations;
using QUAVIREX.Calculations.MotionMap;

using LorraRex;

using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

namespace QUAVIREX.Shared.Controls
{
    public class AlarmOverlayCalculator
    {
        public delegate bool FeatureActiveDelegate();
        public delegate void ChangeHandler(object sender);
        public delegate void AlarmOverlayPrefsChangedHandler(object sender, bool forceRecalc);

        /// <summary>
        /// Raised by NotifyPrefsChanged right after PrefsChanged, with the same recalc flag.
        /// </summary>
        public event AlarmOverlayPrefsChangedHandler AlarmOverlayPrefsChanged = null;
        public event AlarmOverlayPrefsChangedHandler PrefsChanged = null;    // called when *_PrefsChanged is fired by the _mPrf object
        /// <summary>
        /// Raised only by ForceAlarmOverlayRecalculation; this class calculates nothing itself when
        /// the event fires.
        /// </summary>
        public event ChangeHandler Recalculate = null;
        public event ChangeHandler MapChanged = null;       // called when new overlay is calculated                
        public event ChangeHandler SettingsChanged = null;  // called when user settings change             

        private QUAVIREX_log _logger = null;
        private AppSettingsShared _appSettingsShared;

        // Motion Map Engine Objects
        private AlarmEvaluationManager _aem = null;
        /// <summary>
        /// Created once in Initialize from the shared settings' defaults and kept through Reset, so
        /// preference values and their PrefsChanged subscription survive a change of recording.
        /// </summary>
        private MotionMapPrefs _mPrf = null;
        PeakUtil _pkUtil;

        private int _width = 0;
        private int _height = 0;
        private enMotMapMode _mapMode = enMotMapMode.Full;

        private RecordingProperties _recProps = null;

        private ImageFileAccess _imageFileAccess = null;
        private string _recordingFile = null;
        private Form _owner;
        /// <summary>
        /// Set only at the end of a successful InitializeCalcs; Reset and every call to
        /// InitializeCalcs clear it first.
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// Supplied by the host; IsAlarmOverlayActive reports false while it is null.
        /// </summary>
        private FeatureActiveDelegate _getAlarmOverlayActive = null;

        // Singleton implementation
        private static AlarmOverlayCalculator _instance = null;
        public static AlarmOverlayCalculator Instance
        {
            get
            {
                // Created on first access; after Release the next access builds a fresh instance
                // that has no preferences until Initialize runs again.
                if (_instance == null)
                {
                    _instance = new AlarmOverlayCalculator();
                }
                return _instance;
            }
        }

        public static void Release()
        {
            if (_instance != null)
            {
                // Reset runs first, so the manager is reset before the instance is dropped.
                _instance.Reset();
                _instance = null;
            }
        }
        //======

        private AlarmOverlayCalculator()
        {
            Reset();
        }

        public bool Initialized
        {
            get
            {
                return _initialized;
            }
        }
        public bool InitializeCalcs(Form owner, string recordingFile, ImageFileAccess imageFileAccess, RecordingProperties recProps)
        {
            // Cleared up front, so any early return below leaves the calculator unusable until a
            // later call succeeds.
            _initialized = false;
            // A null, empty or missing recording file fails before any stored state is touched.
            if (recordingFile == null || recordingFile.Length <= 0 || File.Exists(recordingFile) == false)
            {
                return false;
            }

            if (imageFileAccess == null || recProps == null)
            {
                return false;
            }

            // Stored before the change check because Reset does not clear these two fields, so
            // they survive the Reset below.
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;

            // Only a different file or a different frame size resets; for example, the same file
            // with width going from 640 to 1280 resets, while repeating an identical call keeps
            // the current manager.
            if (_recordingFile != recordingFile || _width != recProps.Width || _height != recProps.Height)
            {
                // information has changed, reset the instance and setup the new data
                this.Reset();
            }

            _recordingFile = recordingFile;
            _width = recProps.Width;
            _height = recProps.Height;
            // Reads the preferences object, so Initialize must have run before this call;
            // otherwise Preferences is null and this line throws NullReferenceException.
            _mapMode = Preferences.MapMode;
            _owner = owner;

            // Reset leaves _aem null, so the manager is fetched again and initialized with the
            // logger and settings stored by Initialize.
            if (_aem == null)
            {
                _aem = AlarmEvaluationManager.Instance;
                _aem.Initialize(_logger, _appSettingsShared);
            }

            // The recording is handed to the manager even when nothing changed.
            _aem.SetRecording(_imageFileAccess, _recProps);

            _initialized = true;
            return true;
        }

        public void Reset()
        {
            _initialized = false;
            _recordingFile = null;

            _width = 0;
            _height = 0;
            _mapMode = enMotMapMode.Full;

            // The manager is reset before the reference is released; the next caller that needs it
            // fetches and initializes it again.
            if (_aem != null)
            {
                _aem.Reset();
            }
            _aem = null;
            _initialized = false;
        }

        public FeatureActiveDelegate GetAlarmOverlayActiveHandler
        {
            get
            {
                return this._getAlarmOverlayActive;
            }

            set
            {
                this._getAlarmOverlayActive = value;
            }
        }

        public bool IsAlarmOverlayActive
        {
            get
            {
                if (this._getAlarmOverlayActive == null)
                {
                    return false;
                }
                return this._getAlarmOverlayActive();
            }
        }

        public void Initialize(QUAVIREX_log logger, AppSettingsShared appSettingsShared)
        {
            _logger = logger;
            // Helpers and preferences are built only on the first call; later calls update the
            // logger and settings fields but keep the existing objects and their event
            // subscription.
            if (_pkUtil == null)
            {
                _pkUtil = new PeakUtil(_logger);
            }

            _appSettingsShared = appSettingsShared;

            if (_mPrf == null)
            {
                // use the default prefs in this calculator object
                _mPrf = new MotionMapPrefs(_logger,
                    _appSettingsShared.DefaultMotMapSpecType, _appSettingsShared.DefaultFilterSpecType, 
                    _appSettingsShared.UnitsSpectrum, enAlarmEvalParamType.All);
                _mPrf.Intensity = 50;
                // Subscribed only here, and only once, because _mPrf is created only once.
                _mPrf.PrefsChanged += new MotionMapPrefs.PrefsChangedHandler(_mPrf_PrefsChanged);
            }

            if (_aem == null)
            {
                _aem = AlarmEvaluationManager.Instance;
                _aem.Initialize(_logger, _appSettingsShared);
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
            set
            {
                _appSettingsShared = value;
                // The new settings go to the manager if it exists; preferences already built from
                // the old defaults are not rebuilt.
                if (_aem != null)
                {
                    _aem.AppSettingsShared = _appSettingsShared;
                }
                NotifySettingsChanged();
            }
        }
        private void NotifySettingsChanged()
        {
            this.SettingsChanged?.Invoke(this);
        }

        /// <summary>
        /// Forwards the preference object's recalc flag unchanged to both public events.
        /// </summary>
        private void _mPrf_PrefsChanged(object sender, bool recalc)
        {
            NotifyPrefsChanged(recalc);
        }

        public void ForcePrefsChanged()
        {
            // Passes recalc as false, so listeners learn that preferences changed without being
            // asked to force a recalculation.
            NotifyPrefsChanged();
        }

        private void NotifyPrefsChanged(bool recalc = false)
        {
            // PrefsChanged always fires before AlarmOverlayPrefsChanged, and both receive the same
            // flag.
            this.PrefsChanged?.Invoke(this, recalc);
            this.AlarmOverlayPrefsChanged?.Invoke(this, recalc);
        }

        public MotionMapPrefs Preferences
        {
            get
            {
                return _mPrf;
            }
        }

        public Bitmap BuildOverlay(bool forFilt = false, bool forceRecalc = false, HideMapOverlayDelegate hmod = null, MotionMapLongCalcNotification longCalcNotification = null)
        {
            // Unlike CalculateBasis, a missing recording or missing preferences gives null here
            // instead of an exception.
            if (!_initialized || _mPrf == null)
            {
                return null;
            }

            if (_aem == null)
            {
                _aem = AlarmEvaluationManager.Instance;
                _aem.Initialize(_logger, _appSettingsShared);
            }
            _aem.SetRecording(_imageFileAccess, _recProps);
            // The overlay is formed only when the basis is available; a failed basis returns null
            // without raising MapChanged.
            if (_aem.CalculateBasis())
            {
                Bitmap bmp = _aem.FormMap(enMapType.Alarm, _mPrf);
                // Fires whenever a basis was available, even if the formed bitmap turns out to be
                // null.
                MapChanged?.Invoke(this);
                if (bmp != null)
                {
                    // Returns a copy, so the caller owns a bitmap separate from the one returned
                    // by the manager.
                    return new Bitmap(bmp);
                }
            }

            return null;
        }
        public bool CalculateBasis()
        {
            // Throws instead of returning false, so a missing recording is reported differently
            // from a basis calculation that returns false.
            if (!_initialized || _imageFileAccess == null || _recProps == null)
            {
                throw new Exception("MotionMapCalculator.CalculateBasis - No recording specified");
            }

            if (_aem == null)
            {
                _aem = AlarmEvaluationManager.Instance;
                _aem.Initialize(_logger, _appSettingsShared);
            }

            _aem.SetRecording(_imageFileAccess, _recProps);
            return _aem.CalculateBasis();
        }

        public bool HaveBasis
        {
            get
            {
                if (_aem != null)
                {
                    return _aem.HaveBasis;
                }
                return false;
            }
        }

        public bool BasisFileExists
        {
            get
            {
                // False when no manager exists, without asking the manager anything.
                if (_aem == null || !_aem.BasisFileExists)
                {
                    return false;
                }
                return true;
            }
        }

        public void DeleteBasisFiles()
        {
            // Calls the manager directly, so _aem must exist; it is null after Reset until
            // Initialize, InitializeCalcs or a calculation fetches it again.
            _aem.DeleteBasisFiles();
        }

        public void ForceAlarmOverlayRecalculation()
        {
            // Without a recording file the event is not raised at all.
            if (_recordingFile == null || _recordingFile.Length <= 0)
            {
                return;
            }

            Recalculate?.Invoke(this);
        }

        public int SpectrumLength
        {
            get
            {
                if (_aem == null)
                {
                    return 0;
                }
                return _aem.FrequencyBins;
            }
        }

        public Bitmap UpdateCurrentOverlay()
        {
            // BuildOverlay may already have raised MapChanged, and it is raised again here
            // whatever the result, null included.
            Bitmap bmp = this.BuildOverlay();
            // notify listeners
            MapChanged?.Invoke(this);
            return bmp;
        }
    }
}
