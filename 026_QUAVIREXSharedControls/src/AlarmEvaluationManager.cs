using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;

using ImageAccess;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Calculations;
using QUAVIREX.Calculations.MotionMap;
using QUAVIREX.Common;
using QUAVIREX.Segmentation;

using LorraRex;
using enCalculationType = QUAVIREX.AutoAssetAlarm.enCalculationType;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Class to manage alarm evaluation.
    /// </summary>
    public class AlarmEvaluationManager
    {
        #region Constants

        public static string ALL_OBJECTS = "All Objects";

        static AlarmEvaluationManager _instance = null;

        static string BASIS_REGION_EXTENSION = ".mbr";

        #endregion

        #region Members

        QUAVIREX_log _logger;

        AppSettingsShared _appSettingsShared;

        ImageFileAccess _imageFileAccess = null;

        RecordingProperties _recProps = null;

        enUnitSystem _unitSystem;
        enUnitMode[] _unitModes;

        bool _processing = false;

        public QUAVIREX.AutoAssetAlarm.AutoAssetAlarm _autoAssetAlarm = null;

        SegmentedObjectManager _som = null;

        byte[] _regionMask = null;
        string _regionFilename = null;
        bool _useRegion = false;

        ArrayFileAccess _afa = null;
        string _directoryName;
        string _subDirectoryName;
        string _recordingPath;
        string _recordingName;

        #endregion

        #region Methods

        void UpdateMapDistances(TensorMotionMapManaged tmm)
        {
            if (tmm != null && _recProps != null)
            {
                // Get the segmented object manager
                if (_som == null)
                {
                    _som = SegmentedObjectManager.Instance;
                }

                // Get distances
                float dist;
                if (_recProps.DistanceUnits == enDistanceUnits.Feet)
                {
                    // Feet are converted to metres: 10 ft becomes 3.048 m.
                    dist = (float)(_recProps.Distance * 0.3048);
                }
                else
                {
                    dist = (float)_recProps.Distance;
                }

                // The image size comes from the current map, so _autoAssetAlarm must be set first,
                // otherwise the size is 0 by 0.
                Mat distanceMat = SegmentedObject.CalculateDistanceImage(_som.SegmentedObjects, dist, this.Width, this.Height);
                tmm.SetDistanceImage(distanceMat);
            }
        }

        #endregion

        #region Properties

        public static AlarmEvaluationManager Instance
        {
            get
            {
                // Lazy singleton with no locking. It is meant to be used from the UI thread.
                if (_instance == null)
                {
                    _instance = new AlarmEvaluationManager();
                }
                return _instance;
            }
        }

        public static void Release()
        {
            if (_instance != null)
            {
                // Reset clears the recording, region and alarm state before the instance is
                // dropped.
                _instance.Reset();
                _instance = null;
            }
        }

        /// <summary>
        /// Gets and sets application settings that are used by all pages.
        /// </summary>
        public AppSettingsShared AppSettingsShared
        {
            get { return _appSettingsShared; }
            set
            {
                _appSettingsShared = value;
                // _appSettingsShared must not be null here. The middle unit mode depends on the
                // unit system.
                _unitSystem = _appSettingsShared.UnitSystem;
                _unitModes = new enUnitMode[] { _appSettingsShared.UnitModeDisplacement,
                                                (_unitSystem == enUnitSystem.US_Customary) ? enUnitMode.PerSecond : enUnitMode.PerSecondSquared,
                                                _appSettingsShared.UnitModeAcceleration };
            }
        }
        public QUAVIREX_log Logger
        {
            get { return _logger; }
        }

        /// <summary>
        /// Gets the image width.
        /// </summary>
        public int Width
        {
            get
            {
                if (_autoAssetAlarm == null)
                {
                    return 0;
                }
                return _autoAssetAlarm.Map.Width;
            }
        }

        /// <summary>
        /// Gets the image height.
        /// </summary>
        public int Height
        {
            get
            {
                if (_autoAssetAlarm == null)
                {
                    return 0;
                }
                return _autoAssetAlarm.Map.Height;
            }
        }

        /// <summary>
        /// Returns the number of frequency bins.
        /// </summary>
        public int FrequencyBins
        {
            get
            {
                if (_autoAssetAlarm == null)
                {
                    return 0;
                }
                return _autoAssetAlarm.Map.FreqBins();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Private constructor.
        /// </summary>
        AlarmEvaluationManager()
        {
            Reset();
        }

        #endregion

        #region Methods

        /// <summary>
		/// Initializes the manager.
		/// </summary>
		/// <param name="logger"></param>
		/// <param name="appSettingsShared"></param>
        public void Initialize(QUAVIREX_log logger, AppSettingsShared appSettingsShared)
        {
            _logger = logger;
            _appSettingsShared = appSettingsShared;
            // Same unit-mode setup as in the AppSettingsShared setter, and it needs a non-null
            // settings object.
            _unitSystem = _appSettingsShared.UnitSystem;
            _unitModes = new enUnitMode[] { _appSettingsShared.UnitModeDisplacement,
                                            (_unitSystem == enUnitSystem.US_Customary) ? enUnitMode.PerSecond : enUnitMode.PerSecondSquared,
                                            _appSettingsShared.UnitModeAcceleration };
        }

        /// <summary>
        /// Resets the class.
        /// </summary>
        public void Reset()
        {
            _regionMask = null;
            _regionFilename = null;
            _recProps = null;
            _imageFileAccess = null;
            _autoAssetAlarm = null;
        }

        /// <summary>
        /// Sets the recording image files and properties for analysis.
        /// </summary>
        /// <param name="imageFileAccess">Image data for the current recording</param>
        /// <param name="recProps">Properties for the current recording</param>
        public void SetRecording(ImageFileAccess imageFileAccess, RecordingProperties recProps)
        {
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
        }

        /// <summary>
        /// Calculate the alarm basis and save its map and flow files.
        /// </summary>
        /// <returns>True if alarm basis has been defined by user</returns>
        public bool CalculateBasis()
        {
            // Do nothing if information required for the calculation is not available.
            if (_imageFileAccess == null || _recProps == null)
            {
                return false;
            }

            // Clear the cached region
            _regionFilename = null;
            _regionMask = null;

            // An existing basis is reused. While a calculation is running, a second request
            // returns false instead of starting another one.
            if (_autoAssetAlarm != null)
            {
                // Disable behavior that recalculates the map that is causing problems and having the user hit STA N times. 
                if (_processing)
                {
                    // Yes - we are already processing. Therefore, not a Calculate Alarm Basis case.
                    return false;
                }
                else
                {
                    return true;
                }
            }

            // Ok - We are not processing and do not have a valid _autoAssetAlarm. 
            // Perform a map calc.

            _processing = true;

            // Use 1 reading
            int numFrames = (int)Math.Ceiling((float)_recProps.Framerate * 1f);
            if (numFrames > _recProps.TotalNumImages)
            {
                numFrames = (int)_recProps.TotalNumImages;
            }

            DateTime readTime;
            Bitmap img;
            // The first frame is read twice. The second read supplies binVals for the
            // AutoAssetAlarm.
            _imageFileAccess.ReadImage(0, _recProps, true, out readTime, out img);
            byte[] binVals;
            ushort[] vals;
            _imageFileAccess.ReadImage(0, _recProps, out readTime, out vals, true, out binVals, false, false);

            _autoAssetAlarm = new QUAVIREX.AutoAssetAlarm.AutoAssetAlarm(binVals, _recProps, enObjectFindType.None, 0, numFrames);

            CalculateAlarmBasis basisDialog = new CalculateAlarmBasis(_logger, true);
            // This blocks until the dialog hides. The .smm and .sfl files are loaded instead of
            // computed if both already exist.
            basisDialog.Process(_imageFileAccess, _recProps, _autoAssetAlarm.Map);

            // Signal that processing is complete
            _processing = false;

            // An error or a closed dialog discards the new basis, so the next call computes it
            // again.
            if (basisDialog.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                string folder = _imageFileAccess.GetDivFilesDirectory();

                string f = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".smm"));
                string iM = Path.Combine(folder, f);

                string f1 = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".sfl"));
                string iF = Path.Combine(folder, f1);

                // Map and flow are saved under the same names that CalculateAlarmBasis loads from,
                // so a later run can skip the calculation.
                _autoAssetAlarm.Map.SaveMap(iM);
                _autoAssetAlarm.Map.SaveFlow(iF);

                return true;
            }
            else
            {
                _autoAssetAlarm = null;
                return false;
            }
        }
        /// <summary>
        /// Gets a flag indicating if there is already a basis file present.
        /// </summary>
        public bool BasisFileExists
        {
            get
            {
                if (_imageFileAccess == null)
                {
                    return false;
                }
                // This checks the .smm map file, the same one that CalculateBasis saves and
                // DeleteBasisFiles removes.
                string folder = _imageFileAccess.GetDivFilesDirectory();
                string filename = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".smm"));
                return File.Exists(Path.Combine(folder, filename));
            }
        }

        /// <summary>
        /// Gets a flag indicating if there is already a basis.
        /// </summary>
        public bool HaveBasis
        {
            // A basis also needs its map file on disk, not just an object in memory.
            get { return _autoAssetAlarm != null && _autoAssetAlarm.Map != null && BasisFileExists; }
        }

        /// <summary>
        /// Delete file containing alarm basis data.
        /// </summary>
        public void DeleteBasisFiles()
        {
            // Set up a destination path for the map calculation results.
            string folder = _imageFileAccess.GetDivFilesDirectory();

            string f = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".smm"));
            string iM = Path.Combine(folder, f);

            string f1 = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".sfl"));
            string iF = Path.Combine(folder, f1);

            if (File.Exists(iM))
            {
                File.Delete(iM);
            }

            if (File.Exists(iF))
            {
                File.Delete(iF);
            }
        }

        /// <summary>
        /// Formats the map colorized image
        /// </summary>
        /// <returns>Returns the map as a bitmap image</returns>
        public Bitmap FormMap(enMapType mapType, MotionMapPrefs prefs)
        {
            if (_autoAssetAlarm == null)
            {
                return null;
            }

            // Transparency is a percentage. At 25, alpha is 0.75 * 255 = 191.25.
            double alpha = ((100 - prefs.Transparency) / 100.0) * 255.0;

            // Only RawMap is supported. Any other type throws.
            if (mapType != enMapType.RawMap)
            {
                throw new Exception("AlarmEvaluationManager.FormMap - invalid mapType");
            }

            // Calculate map alarms that are requested by the user in the menu.
            List<ObjectAlarm> alarms = GetSelectedAlarms(prefs);

            SegmentationStyle s = new SegmentationStyle();

            // Create base images
            Mat map = new Mat((int)_recProps.Height, (int)_recProps.Width, DepthType.Cv8U, 3);
            map.SetTo(new MCvScalar(0, 0, 0));

            Mat combinedMask = new Mat((int)_recProps.Height, (int)_recProps.Width, DepthType.Cv8U, 1);
            combinedMask.SetTo(new MCvScalar(0));

            // Set map distances for distance-related calculations
            UpdateMapDistances(_autoAssetAlarm.Map);

            // Iterate over the alarms
            for (int i = 0; i < alarms.Count; i++)
            {
                ObjectAlarm alarm = alarms[i];
                (AlarmType, float, AlarmMeasurement) r = alarm.CalculateAlarm(_autoAssetAlarm.Map);

                // Set the color of the thresholded regions
                if (r.Item1 == AlarmType.Fault)
                {
                    // Red if in fault
                    s.Color = new Bgr(0.0, 0.0, 255.0);
                }
                else if (r.Item1 == AlarmType.Alert)
                {
                    // Yellow if alert
                    s.Color = new Bgr(0.0, 255.0, 255);
                }
                else if (r.Item1 == AlarmType.OK)
                {
                    // Green if OK
                    s.Color = new Bgr(0.0, 255.0, 0.0);
                }
                else
                {
                    // Blue if none
                    s.Color = new Bgr(225.0, 105.0, 65.0);
                };

                // Create a single threholded mask over all items
                Mat objMask = SegmentationPredictor.BitmapToMatMask(alarm.Prediction.Mask);

                // Format segmentation image
                map = SegmentationPredictor.DrawSegmentation(map, objMask, s);

                // Create an aggregation over all object masks
                combinedMask += objMask;
                // The threshold keeps the aggregate at 0 or 1 so that overlapping masks do not add
                // up above 1 before they are scaled by alpha.
                CvInvoke.Threshold(combinedMask, combinedMask, 0, 1, ThresholdType.Binary);
            };

            // Combine the segmented image (non-destructive) to the data, channel per channel
            VectorOfMat s3 = new VectorOfMat();
            CvInvoke.Split(map, s3);

            // Convert to mask to 8bit
            Mat combinedMask8bit = new Mat();
            combinedMask.ConvertTo(combinedMask8bit, DepthType.Cv8U, 1, 0);

            // Multiply mask by transparency alpha
            CvInvoke.Multiply(combinedMask8bit, new ScalarArray(alpha), combinedMask8bit);

            // Store the mask as the output
            VectorOfMat s4 = new VectorOfMat();

            for (int i = 0; i < 3; i++)
            {
                Mat channel = new Mat();
                s3[i].ConvertTo(channel, DepthType.Cv8U, 1, 0);
                s4.Push(channel);
            };
            // The fourth channel is the alpha, so the result is a BGRA image.
            s4.Push(combinedMask8bit);


            // Merge the channels into a single 8-bit multi-channel image
            Mat u = new Mat();
            CvInvoke.Merge(s4, u);

            Bitmap l = u.ToBitmap();
            return l;
        }
        /// <summary>
        /// Create a list of objects to alarm
        /// </summary>
        /// <param name="prefs">Map preferences</param>
        /// <returns>A list of <see cref="ObjectAlarm"/> objects containing the alarms to evaluate.</returns>
        public List<ObjectAlarm> GetSelectedAlarms(MotionMapPrefs prefs)
        {
            // Any alarm definition is valid because we only use the measurement and class fields

            // Store alarms to evaluate
            List<ObjectAlarm> alarms = new List<ObjectAlarm>();

            // Check for specific area or evaluate them all
            string activeArea = prefs.ActiveArea;
            // Any area name other than ALL_OBJECTS restricts the list to objects with that exact
            // name.
            bool filteringSegmentedObjects = (activeArea == ALL_OBJECTS) ? false : true;

            // Create object alarms and precaculate the alarm evaluations
            MeasurementType alarm1MaskMapmode_spect = MeasurementType.Velocity;
            if (_appSettingsShared.UnitsSpectrum == enAmplitudeUnits.Displacement)
            {
                alarm1MaskMapmode_spect = MeasurementType.Displacement;
            }

            MeasurementType waveformUnits = MeasurementType.Velocity;
            if (_appSettingsShared.UnitsWaveform == enAmplitudeUnits.Displacement)
            {
                waveformUnits = MeasurementType.Displacement;
            }

            DirectionType dir = DirectionType.Magnitude;
            // Spatial filtering, grid and composite are fixed and not taken from prefs.
            SpatialFilteringType spa = SpatialFilteringType.GridAveraging;  // Always use spatial averaging because user can't see it written
            int grid = 3;                                                   // Always use 1/3
            CompositeType com = CompositeType.Root30Median;                 // Always use Root3_Median
            float bandFilter = 0;
            int freqMin = -1, freqMax = -1;

            if (_som == null)
            {
                _som = SegmentedObjectManager.Instance;
            }

            foreach (SegmentedObject p in _som.SegmentedObjects)
            {
                // We want to evaluable either: 
                // (a) any area (no grouping) or
                // (b) only the user selected item
                if ((!filteringSegmentedObjects) || ((filteringSegmentedObjects) && (activeArea == p.Name)))
                {
                    // Create a new alarm factory
                    var alarm = new ObjectAlarm((int)p.ID, p.Name, p.Predictions.First());

                    // Pipes get only a pipe alarm, and only in the file-values and flow modes. In
                    // the other modes no alarm is added for them.
                    if (p.AssetType == enAssetType.Pipe)
                    {
                        if (prefs.AlarmEvalParamType == enAlarmEvalParamType.UseFileValues ||
                            prefs.AlarmEvalParamType == enAlarmEvalParamType.Flow)
                        {
                            alarm.NewPipeAlarm();
                            alarms.Add(alarm);
                        }
                    }
                    else
                    {
                        // For the spectrum

                        if (prefs.AlarmEvalParamType == enAlarmEvalParamType.UseFileValues ||
                            prefs.AlarmEvalParamType == enAlarmEvalParamType.SpectrumPeak)
                        {
                            float alertThreshold;
                            // The spectrum limits follow the spectrum amplitude setting, and the
                            // waveform limits below follow the waveform setting.
                            if (alarm1MaskMapmode_spect == MeasurementType.Displacement)
                            {
                                alertThreshold = (float)p.AlarmLimits_SpecDisp.Alert;
                            }
                            else
                            {
                                alertThreshold = (float)p.AlarmLimits_SpecVel.Alert;
                            }
                            alarm.NewAlarm(AlarmType.Alert, alarm1MaskMapmode_spect, dir,
                                           enCalculationType.AverageMaxInClass, alertThreshold,
                                           spa, grid, com, bandFilter, freqMin, freqMax);
                        }
                        if (prefs.AlarmEvalParamType == enAlarmEvalParamType.UseFileValues ||
                            prefs.AlarmEvalParamType == enAlarmEvalParamType.WaveformPeak)
                        {
                            float alertThreshold;
                            if (waveformUnits == MeasurementType.Displacement)
                            {
                                alertThreshold = (float)p.AlarmLimits_WfrmDisp.Alert;
                            }
                            else
                            {
                                alertThreshold = (float)p.AlarmLimits_WfrmVel.Alert;
                            }
                            alarm.NewAlarm(AlarmType.Alert, waveformUnits, dir,
                                           enCalculationType.Peak, alertThreshold,
                                           spa, grid, com, bandFilter, freqMin, freqMax);
                        }

                        // Fault thresholds
                        if (prefs.AlarmEvalParamType == enAlarmEvalParamType.UseFileValues ||
                            prefs.AlarmEvalParamType == enAlarmEvalParamType.SpectrumPeak)
                        {
                            float faultThreshold;
                            if (alarm1MaskMapmode_spect == MeasurementType.Displacement)
                            {
                                faultThreshold = (float)p.AlarmLimits_SpecDisp.Fault;
                            }
                            else
                            {
                                faultThreshold = (float)p.AlarmLimits_SpecVel.Fault;
                            }
                            alarm.NewAlarm(AlarmType.Fault, alarm1MaskMapmode_spect, dir,
                                           enCalculationType.AverageMaxInClass, faultThreshold,
                                           spa, grid, com, bandFilter, freqMin, freqMax);
                        }
                        if (prefs.AlarmEvalParamType == enAlarmEvalParamType.UseFileValues ||
                            prefs.AlarmEvalParamType == enAlarmEvalParamType.WaveformPeak)
                        {
                            float faultThreshold;
                            if (waveformUnits == MeasurementType.Displacement)
                            {
                                faultThreshold = (float)p.AlarmLimits_WfrmDisp.Fault;
                            }
                            else
                            {
                                faultThreshold = (float)p.AlarmLimits_WfrmVel.Fault;
                            }
                            alarm.NewAlarm(AlarmType.Fault, waveformUnits, dir,
                                           enCalculationType.Peak, faultThreshold,
                                           spa, grid, com, bandFilter, freqMin, freqMax);
                        }

                        // Non-pipe objects are always added, even when the mode adds no thresholds
                        // to them.
                        alarms.Add(alarm);
                    }
                }
            }

            return alarms;
        }

        #endregion

    }
}
