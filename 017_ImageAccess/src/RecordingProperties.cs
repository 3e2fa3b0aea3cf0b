using System;
using System.Collections.Generic;
using System.Drawing;
using QUAVIREX.Common;

namespace ImageAccess
{
    /// <summary>
    /// Description of the conditions under which a recording was shot.
    /// </summary>
    public class RecordingProperties
    {
        #region Constructors

        /// <summary>
        /// Parameters with defaults cover fields added in later header versions, so callers built
        /// against older signatures still compile. The recording gets a fresh ID, which is also its
        /// original ID, and an empty collected version. Note that SetCameraModelProperties can
        /// throw for an unrecognised Phantom, Photron or iX model.
        /// </summary>
        public RecordingProperties(ushort width, ushort height,              // lower-case are properties from older collected files
            ushort left, ushort top,
            double framerate,
            double fmax,
            double gain,
            double shutter,
            double brightness,
            enImageFormat imageFormat,
            string driverName,
            string firmwareBuildTime,
            string firmwareVersion,
            uint iidcVersion,
            string modelName,
            string sensorInfo,
            string sensorResolution,
            string serialNumber,
            double focalLength,
            double distance,
            enDistanceUnits distanceUnits,
            byte distanceCalculated,                // was Version 1.1 'measuringMode'
            enLightingType lightingType,            // was Version 2.8 'cameraMode'
            enAcquisitionMode acqMode,              // was Version 2.8 'syncMode'
            enAcquisitionType acquisitionType,      // was V3.2 'syncMode'
            string userDesc,
            double lineFreq,
            byte stabilized,
            enFrameOrientation frameOrientationRequested,
            enFrameOrientation frameOrientationApplied,
            double actualFramerate,                 // The actual rate the camera was acquiring at.
            enAnalogGain analogGain,                // Analog Gain Option (EFS camera)
            enBinning binning,                      // Binning  Option (EFS camera)
            enAcquisitionDevice acquisitionDevice,  // Source/Destination device
            double assetSpeed = 0,                  // rev/min
            double strobeFreq = 0,
            double strobeCycles = 0,
            double degPerFrame = 0,
            double secPerFrame = 0,
            enTimeUnit frameTimeUnit = enTimeUnit.Unknown,
            uint   ltmDuration = 0,
            byte varFramerate = 0,
            double efsShutterMin = 0,
            int stMasterIndex = 0,
            int stLeftIndex = 0,
            string stSerialNumber = null,
            double stBaseline = 0,
            Nullable<System.Drawing.Rectangle> stOverlapRonL = null,
            enELensType eLensType = enELensType.Unknown,
            float eLensAperture = 0,
            float eLensFocus = 0,
            float eLensZoom = 0,
            string eLensModel = null
            )
        {
            // New properties (set default values for these to get a short description)
            _width = width;
            _height = height;
            _left = left;
            _top = top;
            _framerate = framerate;
            _fmax = fmax;
            _gain = gain;
            _shutter = shutter;
            _brightness = brightness;
            _imageFormat = imageFormat;
            _driverName = driverName;
            _firmwareBuildTime = firmwareBuildTime;
            _firmwareVersion = firmwareVersion;
            _iidcVersion = iidcVersion;
            _modelName = modelName;
            _sensorInfo = sensorInfo;
            _sensorResolution = sensorResolution;
            _serialNumber = serialNumber;
            _focalLength = focalLength;
            _distance = distance;
            _distanceUnits = distanceUnits;
            _distanceCalculated = distanceCalculated;
            _lightingType = lightingType;
            _acqMode = acqMode;
            _acquisitionType = acquisitionType;
            _userDesc = userDesc;
            _lineFreq = lineFreq;
            _stabilized = stabilized;
            _frameOrientationRequested = frameOrientationRequested;
            _frameOrientationApplied = frameOrientationApplied;
            // An empty string marks a recording created here rather than loaded from a collected
            // file.
            _collectedVersion = String.Empty;   // this is not filled, since this is indicates a recording that we have collected (it was collected by 'this' version)
            _numFiltersApplied = 0;
            _listFilters = new List<FilterDefinition>();
            // A new recording is its own origin; the parent ID stays Guid.Empty.
            _recordingID = Guid.NewGuid();
            _originalRecordingID = _recordingID;
            _actualFramerate = actualFramerate;
            _analogGain = analogGain;
            _binning = binning;
            _assetSpeed = assetSpeed;
            _strobeFreq = strobeFreq;
            _strobeCycles = strobeCycles;
            _degPerFrame = degPerFrame;
            _secPerFrame = secPerFrame;
            _frameTimeUnit = frameTimeUnit;
            _ltmDuration = ltmDuration;
            _varFramerate = varFramerate;
            _efsShutterMin = efsShutterMin;
            _stMasterIdx = stMasterIndex;
            _stLeftIdx = stLeftIndex;
            _stSerialNumber = stSerialNumber;
            _stBaseline = stBaseline;
            _stOlapRonL = stOverlapRonL;
            _changedVals = (byte)enChangedHeaderValues.None;
            _acquisitionDevice = acquisitionDevice;
            _totalNumImages = 0;
            _preTriggerImages = 0;
            _timerDelay = 0;
            // -1 means no previous value has been recorded yet (see the FocalLength setter).
            _prevDistance = -1;
            _prevFocalLength = -1;
            _prevAssetSpeed = -1;
            _anSettings = new LorraRex.AnalysisSettings();
            _eLensType = eLensType;
            _eLensModel = eLensModel;
            _eLensAperture = eLensAperture;
            _eLensFocus = eLensFocus;
            _eLensZoom = eLensZoom;
            _structVersion = RecordingProperties.CURRENT_STRUCT_VERSION;
            _capFormat = 0;
            _capFileLocation = 0;

            // Make sure that we have the right camera model...
            SetCameraModelProperties();
        }

        // Loads recording properties from a header file
        public RecordingProperties(HeaderFileInfo hfi)
        {
            _width = hfi.imageWidth;
            _height = hfi.imageHeight;
            _left = hfi.imageLeft;
            _top = hfi.imageTop;
            _framerate = hfi.framerate;
            _fmax = hfi.fmax;
            _gain = hfi.gain;
            _shutter = hfi.shutter;
            // dBrightness is used only when positive; zero or negative falls back to the integer
            // brightness field.
            _brightness = (hfi.dBrightness > 0) ? hfi.dBrightness : hfi.brightness;   // Need to do this because the 'dBrightness' is not always filled...
            _imageFormat = hfi.imageFormat;
            _driverName = hfi.driverName;
            _firmwareBuildTime = hfi.firmwareBuildTime;
            _firmwareVersion = hfi.firmwareVersion;
            _iidcVersion = hfi.iidcVersion;
            _modelName = hfi.modelName;
            _sensorInfo = hfi.sensorInfo;
            _sensorResolution = hfi.sensorResolution;
            _serialNumber = hfi.serialNumberString;
            _focalLength = hfi.focalLength;
            _distance = hfi.distance;
            _distanceUnits = hfi.distanceUnits;
            _distanceCalculated = hfi.distanceCalculated;
            _acqMode = hfi.acquisitionMode;
            _acquisitionType = hfi.acquisitionType;
            _lightingType = hfi.lightingType;
            _userDesc = hfi.userDesc;            
            _totalNumImages = hfi.totalNumImages;
            _preTriggerImages = hfi.preTriggerImages;
            _lineFreq = hfi.lineFreq;
            _collectedVersion = hfi.collectedFileVersion;
            _stabilized = hfi.stabilized;
            _frameOrientationRequested = hfi.frameOrientationRequested;
            _frameOrientationApplied = hfi.frameOrientationApplied;
            _recordingID = hfi.recordingID;
            _originalRecordingID = hfi.orignalRecordingID;
            _parentRecordingID = hfi.parentRecordingID;
            _prevFocalLength = hfi.prevFocalLength;
            _prevDistance = hfi.prevDistance;
            _prevAssetSpeed = hfi.prevSpeed;
            _numFiltersApplied = hfi.filterCount;
            _listFilters = new List<FilterDefinition>();
            // hfi.appliedFilters must hold at least filterCount entries, otherwise indexing
            // throws.
            for (int i = 0; i < _numFiltersApplied; i++)
            {
                FilterDefStruct fds = hfi.appliedFilters[i];
                FilterDefinition fd = new FilterDefinition(fds.filterType, fds.lowCutoff, fds.highCutoff);
                _listFilters.Add(fd);
            }
            _actualFramerate = hfi.actualFramerate;
            _analogGain = hfi.analogGain;
            _binning = hfi.binning;
            _assetSpeed = hfi.assetSpeed;
            _strobeFreq = hfi.strobeFreq;
            _strobeCycles = hfi.strobeCycles;
            _degPerFrame = hfi.degPerFrame;
            _secPerFrame = hfi.secPerFrame;
            _frameTimeUnit = hfi.frameTimeUnit;
            _ltmDuration = hfi.ltmDuration;
            _varFramerate = hfi.varFramerate;
            _efsShutterMin = hfi.efsShutterMin;
            _stMasterIdx = hfi.stMasterIdx;
            _stLeftIdx = hfi.stLeftIdx;
            _stSerialNumber = hfi.stSerialNumberString;
            _stBaseline = hfi.stBaseline;
            // The header stores the overlap as an array, which is converted back to a Rectangle
            // here.
            _stOlapRonL = ImageFileAccess.ArrayToRectangle(hfi.stOlapRonL);
            _timerDelay = hfi.timerDelay;
            _changedVals = hfi.changedVals;
            _eLensType = hfi.eLensType;
            _eLensAperture = hfi.eLensAperture;
            _eLensFocus = hfi.eLensFocus;
            _eLensZoom = hfi.eLensZoom;
            _eLensModel = hfi.eLensModel;
            _structVersion = hfi.structVersion;
            _capFormat = hfi.capFormat;
            _capFileLocation = hfi.capFileLocation;

            // Make sure that we have the right camera model...
            SetCameraModelProperties();

            _acquisitionDevice = hfi.acquisitionDevice;

            // A zero focal length, distance or line frequency in an older header is replaced by a
            // usable default (25, 1.0, 60). This keeps the stereo maths and distance display from
            // dividing by or showing 0.
            if (_focalLength == 0)
                _focalLength = 25.0;
            if (_distance == 0)
                _distance = 1.0;
            if (_lineFreq == 0)
                _lineFreq = 60.0;

            // Files without a collected version get the fixed label "B1.2", so CollectedVersion is
            // never empty for a loaded header.
            if (_collectedVersion == String.Empty)
                _collectedVersion = "B1.2";     // made-up version number for files of unknown version

            _anSettings = new LorraRex.AnalysisSettings();
        }

        // Used to get a copy of a RecordingProperties structure
        public RecordingProperties(RecordingProperties rp, Nullable<enAcquisitionType> overrideType = null)
        {
            // New properties
            _width = rp.Width;
            _height = rp.Height;
            _left = rp.Left;
            _top = rp.Top;
            _framerate = rp.Framerate;
            _fmax = rp.Fmax;
            _gain = rp.Gain;
            _shutter = rp.Shutter;
            _brightness = rp.Brightness;
            _imageFormat = rp.ImageFormat;
            _driverName = rp.DriverName;
            _firmwareBuildTime = rp.FirmwareBuildTime;
            _firmwareVersion = rp.FirmwareVersion;
            _iidcVersion = rp.IidcVersion;
            _modelName = rp.ModelName;
            // The camera model and pixel size are copied, not recomputed, so the copy never
            // re-runs the model lookup and cannot throw on an unknown model.
            _cameraModel = rp.CameraModel;
            _sensorInfo = rp.SensorInfo;
            _sensorResolution = rp.SensorResolution;
            _serialNumber = rp.SerialNumber;
            _focalLength = rp.FocalLength;
            _distance = rp.Distance;
            _distanceUnits = rp.DistanceUnits;
            _distanceCalculated = rp._distanceCalculated;
            _userDesc = rp.UserDescription;
            _totalNumImages = rp.TotalNumImages;
            _preTriggerImages = rp.PreTriggerImages;
            _pixelSize = rp.PixelSize;
            _lightingType = rp.LightingType;
            _acqMode = rp.AcquisitionMode;
            // A supplied override replaces the source's acquisition type. This is how recordings
            // that cannot be recognised as stereo from the header are re-typed; IsStereo and the
            // other type tests then follow the override.
            if (overrideType != null)
            {
                _acquisitionType = (enAcquisitionType)overrideType;    // While this is required by IIT, we want to override if there is an override provided
            }
            else
            {
                _acquisitionType = rp.AcquisitionType;
            }
            _lineFreq = rp.LineFreq;
            _collectedVersion = rp.CollectedVersion;
            _stabilized = rp.Stabilized;
            _frameOrientationRequested = rp.FrameOrientationRequested;
            _frameOrientationApplied = rp.FrameOrientationApplied;
            _numFiltersApplied = rp.NumFiltersApplied;
            _prevFocalLength = rp._prevFocalLength;
            _prevDistance = rp._prevDistance;
            _prevAssetSpeed = rp._prevAssetSpeed;

            _recordingID = Guid.NewGuid();   // this is a new recording
            _originalRecordingID = rp.OriginalRecordingID;
            _parentRecordingID = rp.RecordingId;

            _listFilters = new List<FilterDefinition>();
            // Each filter is copied into a new FilterDefinition so the two objects do not share
            // filter instances. The source list must hold at least NumFiltersApplied items.
            for (int i = 0; i < _numFiltersApplied; i++)
            {
                FilterDefinition def = rp.AppliedFilters[i];
                FilterDefinition fd = new FilterDefinition(def.Type, def.LowCutoff, def.HighCutoff);
                _listFilters.Add(fd);
            }
            _actualFramerate = rp._actualFramerate;
            _analogGain = rp._analogGain;
            _binning = rp._binning;
            _assetSpeed = rp._assetSpeed;
            _strobeFreq = rp._strobeFreq;
            _strobeCycles = rp._strobeCycles;
            _degPerFrame = rp._degPerFrame;
            _secPerFrame = rp._secPerFrame;
            _frameTimeUnit = rp._frameTimeUnit;
            _ltmDuration = rp._ltmDuration;
            _varFramerate = rp._varFramerate;
            _efsShutterMin = rp._efsShutterMin;
            _stMasterIdx = rp._stMasterIdx;
            _stLeftIdx = rp._stLeftIdx;
            _stSerialNumber = rp._stSerialNumber;
            _stBaseline = rp._stBaseline;
            _stOlapRonL = rp._stOlapRonL;
            _timerDelay = rp._timerDelay;
            _changedVals = rp._changedVals;
            _acquisitionDevice = rp._acquisitionDevice;
            _eLensType = rp._eLensType;
            _eLensModel = rp._eLensModel;
            _eLensAperture = rp._eLensAperture;
            _eLensFocus = rp._eLensFocus;
            _eLensZoom = rp._eLensZoom;
            _structVersion = rp._structVersion;
            _capFormat = rp._capFormat;
            _capFileLocation = rp._capFileLocation;
            // The analysis settings are copied, so later edits to one object do not affect the
            // other.
            _anSettings = new LorraRex.AnalysisSettings(rp._anSettings);
        }

        #endregion

        #region public members

        public bool IsBayerImages
        {
            get { return ((_cameraModel == enCameraModel.v639_Bayer) || (_cameraModel == enCameraModel.SimulCapBayer)); }
        }

        /// <summary>
        /// 'true' if we are dealing with an EVT stereo image recording. This is defined as use of the 5.86um pixel pitch,
        /// where the right image is the mirror image of the left image and uses the FrameOrientationApplied to mirror the right image.
        /// If the recording was shot using a custom EVT IIT program or Simultaneum EVT the
        /// acquisition type will be Stereo or Stereo_Tmprl.  Otherwise, we do not know for certain that we have a stereo image
        /// (we could have two mono camera recording or something else), but we will assume that if it is not an Iris M or Edge/PanTilt that
        /// it is an EVT Simulcap recording.
        /// In the case of IrisMCM, IrisCM or Edge/PanTilt recordings, the code reformulates their RecordingProperties with an 'acquisitionType' override.
        /// </summary>
        public bool IsStereo
        {
            get { return ((_acquisitionType == enAcquisitionType.Stereo) || (_acquisitionType == enAcquisitionType.Stereo_Tmprl)); }
        }

        /// <summary>
        /// 'true' if the recording was shot on a modal device
        /// </summary>
        public bool IsModal
        {
            get
            {
                return ((_acquisitionDevice == enAcquisitionDevice.ModalM) ||
                        (_acquisitionDevice == enAcquisitionDevice.ModalMX) ||
                        (_acquisitionDevice == enAcquisitionDevice.ModalMA));
            }
        }

        /// <summary>
        /// Code to determine enCameraModel from a string ModelName (which comes from the header data)
        /// The 'model' string could be determined actually from the model name, but since is so SDK
        /// specific at the moment it is more straight-forward to get it when the SDK connection is made
        /// and translated in the Symphony SDK Adapter into a 'model'.
        /// This information is only needed to keep track of device calibrations (which cameras we have
        /// performed a standard calibration on).
        /// </summary>
        private void SetCameraModelProperties()
        {
            // Order matters here because Contains matches substrings. "BFS-U3-32S4M-BD" must be
            // tested before the plain "32S4M", otherwise it would be classified as Triton_Tmprl
            // instead of Triton. A null _modelName throws here, so every constructor must supply a
            // non-null model name.
            if (_modelName.Contains("23S6M"))
            {
                _cameraModel = enCameraModel.v639;
                _pixelSize = 5.91833;       // um
            }
            else if (_modelName.Contains("BFS-U3-32S4M-BD"))
            {
                _cameraModel = enCameraModel.Triton;
                _pixelSize = 3.45;          // um
            }
            else if (_modelName.Contains("BFS-U3-16S2M-BD"))
            {
                _cameraModel = enCameraModel.Mako;
                _pixelSize = 3.45;          // um
            }
            else if (_modelName.Contains("32S4M"))
            {
                _cameraModel = enCameraModel.Triton_Tmprl;
                _pixelSize = 3.45;          // um
            }
            else if (_modelName.Contains("23S6C"))
            {
                _cameraModel = enCameraModel.v639_Bayer;
                _pixelSize = 5.91833;       // um        
            }
            else if (_modelName.Contains("13S2M"))
            {
                _cameraModel = enCameraModel.IrisM_TMPRL;
                _pixelSize = 3.75;          // um
            }
            else if (_modelName.Contains("51S5M"))
            {
                _cameraModel = enCameraModel.IrisCM;
                _pixelSize = 3.45;          // um        
            }
            else if (_modelName.Contains("IL5Q") || _modelName.Contains("IL5") || _modelName.Contains("TS5") || _modelName.Contains("HS5"))
            {
                // "IL5Q" has to be tested before "IL5", because every IL5Q name also contains
                // "IL5" and would otherwise become IrisM.
                if(_modelName.Contains("IL5Q"))
                    _cameraModel = enCameraModel.IrisMCM;
                else if(_modelName.Contains("IL5"))
                    _cameraModel = enCameraModel.IrisM;
                else if(_modelName.Contains("TS5"))
                    _cameraModel = enCameraModel.IrisMPanTilt;
                else if(_modelName.Contains("HS5"))
                    _cameraModel = enCameraModel.IrisMX;

                // For these models the pixel size scales with binning. Quad gives 20 um, Double
                // gives 10 um, and any other binning gives 5 um. _binning must therefore be set
                // before this method runs, which all constructors do.
                double BASE = 5.0; // um

                // Iris M and MCM are different based on binning
                if (_binning == enBinning.Quad)
                {        
                    _pixelSize = BASE * 4; // um
                }
                else if (_binning == enBinning.Double)
                {
                    _pixelSize = BASE * 2; // um
                }
                else
                {
                    _pixelSize = BASE;    // um
                }
            }
            else if (_modelName.Contains("Phantom"))
            {
                // An unrecognised Phantom or Photron model name throws from the helper. Because
                // this method runs inside the constructors, the whole RecordingProperties
                // construction fails for such a name.
                _cameraModel = enCameraModel.Phantom;
                _pixelSize = GetPixelSizeForPhantomCamera(_modelName);
            }
            else if (_modelName.Contains("Photron"))
            {
                _cameraModel = enCameraModel.Photron;
                _pixelSize = GetPixelSizeForPhotronCamera(_modelName);
            }
            else if (_modelName.Contains("iX"))
            {
                // This test runs after the Phantom and Photron tests, so a name containing both
                // one of those words and "iX" is classified by the earlier test.
                _cameraModel = enCameraModel.IXCameraBase;
                _pixelSize = GetPixelSizeForIXCamera(_modelName);
            }
            else if (_modelName.Contains("A1920"))
            {
                // An A1920 name matching none of the three sub-strings leaves _cameraModel and
                // _pixelSize at their defaults (the first enum value and 0). In the copy
                // constructor they keep the values already copied from the source.
                if (_modelName.Contains("155um"))
                {
                    _cameraModel = enCameraModel.SimulCapMono;
                    _pixelSize = 5.91833;
                }
                else if (_modelName.Contains("155uc"))
                {
                    _cameraModel = enCameraModel.SimulCapBayer;
                    _pixelSize = 5.91833;
                }
                else if (_modelName.Contains("165g5m"))
                {
                    _cameraModel = enCameraModel.Alpix;
                    _pixelSize = 3.45;          // um
                }
            }
            else if (_modelName.StartsWith("PL-D753MU-AF16", StringComparison.OrdinalIgnoreCase))
            {
                _cameraModel = enCameraModel.PulnixMono;
                _pixelSize = 4.5;    //µm
            }
            else if (_modelName.StartsWith("PL-D753MU-BL-AF", StringComparison.OrdinalIgnoreCase))
            {
                _cameraModel = enCameraModel.PulnixRapidBlink;
                _pixelSize = 4.5;
            }
            else if (_modelName.StartsWith("PL-D753MU-T", StringComparison.OrdinalIgnoreCase))
            {
                _cameraModel = enCameraModel.Turbulence;
                _pixelSize = 4.5;
            }
            else if (_modelName.StartsWith("PL-X957MG-BL", StringComparison.OrdinalIgnoreCase))
            {
                _cameraModel = enCameraModel.MM210;
                _pixelSize = 4.5;
            }
            else if (_modelName.Contains("HS7"))
            {
                _cameraModel = enCameraModel.Hubble500;
                _pixelSize = 10;
            }
            else if (_modelName.Contains("IL3") || _modelName.Contains("IL4") || _modelName.Contains("TS3") || _modelName.Contains("TS4"))
            {
                if(_modelName.Contains("IL3"))
                    _cameraModel = enCameraModel.IrisRT;
                else if(_modelName.Contains("IL4"))
                    _cameraModel = enCameraModel.IrisRX;
                else if(_modelName.Contains("TS3"))
                    _cameraModel = enCameraModel.IrisRTPanTilt;
                else if(_modelName.Contains("TS4"))
                    _cameraModel = enCameraModel.IrisRXPanTilt;

                _pixelSize = 14; //um
            }
        }

        // Returns a set of RecordingProperties that are used as initial default recording properties...
        public static RecordingProperties GetDefaultRecordingProperties(double gain)
        {
            // All sizes, rates and lens values are zero and the strings are empty. The empty model
            // name matches no branch in SetCameraModelProperties, so the camera model and pixel
            // size stay at their defaults.
            return new RecordingProperties(0, 0,
                0, 0,
                0, 0,
                gain,
                0,
                0,
                enImageFormat.Y8,
                string.Empty,
                string.Empty,
                string.Empty,
                0,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                0,
                0,
                enDistanceUnits.Inches,
                0,
                enLightingType.None,
                enAcquisitionMode.FreeRun,
                enAcquisitionType.FreeRunning,
                string.Empty,
                0,
                0,
                enFrameOrientation.Normal,
                enFrameOrientation.Normal,
                0,
                enAnalogGain.Standard,
                enBinning.Disable,
                enAcquisitionDevice.IrisM);
        }

        /// <summary>
        /// Get the pixel size given the IIT/Phantom/Nikon device's model ID string and binning
        /// </summary>
        /// <param name="model">The string returned in IRecordingDevice::get_IITModelID</param>
        /// <param name="binning"></param>
        /// <returns></returns>
        public static double GetPixelSizeForCameraModel(string model, enBinning binning)
        {
            // Unlike SetCameraModelProperties, this covers fewer models and never throws for an
            // unmatched name, which returns 0. The exceptions are Phantom and Photron names, whose
            // helpers throw when the exact model is unknown.
            double pixelSize = 0;

            if (model.Contains("23S6M"))
            {
                return 5.91833;       // um
            }
            else if (model.Contains("32S4M"))
            {
                return 3.45;          // um
            }
            else if (model.Contains("23S6C"))
            {
                return 5.91833;       // um   
            }
            else if (model.Contains("13S2M"))
            {
                return 3.75;          // um
            }
            else if (model.Contains("51S5M"))
            {
                return 3.45;          // um   
            }
            else if (model.Contains("IL5Q") || model.Contains("HS5"))
            {
                // Only Double binning changes the result here (10 um); every other binning,
                // including Quad, gives 5 um.
                if (binning == enBinning.Double)
                {
                    return 10;        // um                    
                }
                else
                {
                    return 5;         // um
                }
            }
            else if (model.Contains("Phantom"))
            {
                return GetPixelSizeForPhantomCamera(model);
            }
            else if (model.Contains("Photron"))
            {
                return GetPixelSizeForPhotronCamera(model);
            }
            else if (model.Contains("A1920"))
            {
                return 5.91833;
            }
            else if (model.StartsWith("PL-D753MU-AF16", StringComparison.OrdinalIgnoreCase))
            {
                return 4.5;    //µm
            }
            else if (model.StartsWith("PL-D753MU-BL-AF", StringComparison.OrdinalIgnoreCase))
            {
                return 4.5;
            }
            else if (model.StartsWith("PL-D753MU-T", StringComparison.OrdinalIgnoreCase))
            {
                return 4.5;
            }

            return pixelSize;
        }

        /// <summary>
        /// Get the Phantom's pixel size
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static double GetPixelSizeForPhantomCamera(string model)
        {
            // Matching uses exact, case-sensitive equality, so any extra text or a differently
            // cased name falls through to the exception.
            if (model == "Phantom VEO 1310" ||
                model == "Phantom VEO 1310L" ||
                model == "Phantom VEO 1310S")
            {
                return 18; //um
            }
            else if (model == "Phantom v2640" ||
                model == "Phantom v1840")
            {
                return 13.5; //um
            }
            else if (model == "Phantom v1612" ||
                model == "Phantom v2512" ||
                model == "Phantom v2012" ||
                model == "Phantom v1212")
            {
                return 28; //um
            }
            else if (model == "Phantom VEO 410L" ||
                model == "Phantom VEO 410S" ||
                model == "Phantom VEO 710L" ||
                model == "Phantom VEO 710S" || 
                model == "Phantom Miro R311" || 
                model == "Phantom VEO-E 310L" ||
                model == "Phantom VEO 410" ||
                model == "Phantom VEO 710" ||
                model == "Phantom v411")
            {
                return 20; //um
            }
            else if (model == "Phantom Miro C110" || 
                model == "Phantom Miro C210" ||
                model == "Phantom Miro C201J")
            {
                return 5.6; //um
            }
            else if (model == "Phantom VEO 440L" || 
                model == "Phantom VEO 440S" ||
                model == "Phantom VEO 640L" ||
                model == "Phantom VEO 640S" ||
                model == "Phantom Miro 341" ||
                model == "Phantom Miro C320" ||
                model == "Phantom VEO-E 340L" ||
                model == "Phantom Miro R321S" ||
                model == "Phantom VEO 440" ||
                model == "Phantom VEO 640")
            {
                return 10; //um
            }
            else if (model == "Phantom Miro N5")
            {
                return 23.04; //um
            }
            else if (model == "Phantom T-4040")
            {
                return 9.27; //um
            }
            else
            {
                throw new Exception("RecordingProperties.GetPixelSizeForPhantomCamera - Unrecognized Phantom camera model");
            }
        }

        /// <summary>
        /// Get the Photron's pixel size
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static double GetPixelSizeForPhotronCamera(string model)
        {
            if (model == "Photron FASTCAM Nova S6" ||
                model == "Photron FASTCAM Nova S9" ||
                model == "Photron FASTCAM Nova S12" ||
                model == "Photron FASTCAM Nova S16" ||
                model == "Photron FASTCAM Nova SA-Z" ||
                model == "Photron FASTCAM Mini AX50" ||
                model == "Photron FASTCAM Nova SA-X2" ||
                model == "Photron FASTCAM Mini AX100" ||
                model == "Photron FASTCAM Mini AX200")
            {
                return 20; //um
            }
            else if (model == "Photron FASTCAM Mini UX50" ||
                model == "Photron FASTCAM Mini WX50" ||
                model == "Photron FASTCAM Mini UX100" ||
                model == "Photron FASTCAM Mini WX100" ||
                model == "Photron FASTCAM Multi")
            {
                return 10; //um
            }
            else if (model == "Photron FASTCAM Mini CX" ||
                model == "Photron FASTCAM MH6")
            {
                return 6.6; //um
            }
            else
            {
                throw new Exception("RecordingProperties.GetPixelSizeForPhotronCamera - Unrecognized Photron camera model");
            }
        }

        /// <summary>
        /// Get the IX's pixel size
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static double GetPixelSizeForIXCamera(string model)
        {
            if (model == "iX iSPEED 726")
            {
                return 13.5; //um
            }
            else
            {
                throw new Exception("RecordingProperties.GetPixelSizeForIXCamera - Unrecognized IX camera model");
            }
        }
        #endregion

        #region properties

        /// <summary>
        /// Width in pixels of the recording that is being played back.
        /// </summary>
        public ushort Width
        {
            set { _width = value; }
            get { return _width; }
        }

        public ushort DisplayWidth
        {
            // Stereo recordings report the size of the overlap rectangle. If it was never set this
            // is Rectangle.Empty, so the display size becomes 0.
            get { return IsStereo ? (ushort)StereoOverlapRonL.Width : _width; }
        }
        public ushort DisplayHeight
        {
            get { return IsStereo ? (ushort)StereoOverlapRonL.Height : _height; }
        }

        /// <summary>
        /// Height in pixels of the recording that is being played back.
        /// </summary>
        public ushort Height
        {
            set { _height = value; }
            get { return _height; }
        }

        /// <summary>
        /// Left of the recording (relative to the sensor left)
        /// </summary>
        public ushort Left
        {
            set { _left = value; }
            get { return _left; }
        }

        /// <summary>
        /// Top of the recording (relative to the sensor top)
        /// </summary>
        public ushort Top
        {
            set { _top = value; }
            get { return _top; }
        }

        /// <summary>
        /// Framerate at which the recording was collected.
        /// </summary>
        public double Framerate
        {
            set { _framerate = value; }
            get { return _framerate; }
        }

        /// <summary>
        /// Maximum frame rate for the given width and height.
        /// </summary>
        public double Fmax
        {
            set { _fmax = value; }
            get { return _fmax; }
        }

        /// <summary>
        /// Gain of the camera during the recording.
        /// </summary>
        public double Gain
        {
            get { return _gain; }
        }

        /// <summary>
        /// Shutter (exposure) of the camera in μsec.
        /// </summary>
        public double Shutter
        {
            get { return _shutter; }
        }

        /// <summary>
        /// Brightness of the camera in the recording.
        /// </summary>
        public double Brightness
        {
            get { return _brightness; }
            set { _brightness = value; }
        }

        /// <summary>
        /// Image format (RGB, Y8, or Y16) that the recording was shot in.
        /// </summary>
        public enImageFormat ImageFormat
        {
            get { return _imageFormat; }
            set { _imageFormat = value; }
        }

        /// <summary>
        /// A string describing the driver (IIDC driver, not Symphony SDK driver) used to shoot the
        /// recording.  Available in Collected V1.1 files only.
        /// </summary>
        public string DriverName
        {
            get { return _driverName; }
        }

        /// <summary>
        /// A string containing the firmware build time of the camera used to shoot the recording.
        /// Available in Collected V1.1 files only.
        /// </summary>
        public string FirmwareBuildTime
        {
            get { return _firmwareBuildTime; }
        }

        /// <summary>
        /// A string containing the firmware version number of the camera used to shoot the recording.
        /// Available in Collected V1.1 files only.
        /// </summary>
        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
        }

        /// <summary>
        /// The IIDC version number number of the camera used to shoot the recording.
        /// Available in Collected V1.1 files only.
        /// </summary>
        public uint IidcVersion
        {
            get { return _iidcVersion; }
        }

        /// <summary>
        /// A string containing the model name of the camera used to shoot the recording.
        /// Available in Collected V1.1 files only.
        /// </summary>
        public string ModelName
        {
            get { return _modelName; }
        }

        public enCameraModel CameraModel
        {
            get { return _cameraModel; }
        }
        
        /// <summary>
        /// A string containing some information about the imaging device's sensor.
        /// Available in Collected V1.1 files only.
        /// </summary>
        public string SensorInfo
        {
            get { return _sensorInfo; }
        }
        
        /// <summary>
        /// The resolution of the sensor, in the format <width><space><x><space><height>
        /// Available in Collected V1.1 files only.
        /// </summary>
        public string SensorResolution
        {
            get { return _sensorResolution; }
        }

        /// <summary>
        /// The serial number of the camera used to play back the recording.
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
        }

        /// <summary>
        /// The focal length of the lens during the recording.
        /// </summary>
        public double FocalLength
        {
            // Only the first edit since the last reset records the previous value; -1 marks "no
            // previous value". Setting the same value again changes nothing and sets no flag.
            set
            {
                if (_focalLength != value)
                {
                    if (_prevFocalLength < 0)
                        _prevFocalLength = _focalLength;

                    _focalLength = value;

                    _changedVals |= (byte)enChangedHeaderValues.FocalLength;
                }
            }
            get { return _focalLength; }
        }

        /// <summary>
        /// The distance from the imaging device to the event area that was being
        /// monitored during recording.
        /// </summary>
        public double Distance
        {
            set
            {
                if (_distance != value)
                {
                    // The -1 sentinel works because a genuine distance is never negative. The
                    // header constructor also replaces 0 with 1.0.
                    if (_prevDistance < 0)
                        _prevDistance = _distance;

                    _distance = value;

                    _changedVals |= (byte)enChangedHeaderValues.Distance;
                }
            }
            get { return _distance; }
        }

        /// <summary>
        /// Indicates whether the distance specified in the Distance property was actually entered
        /// by the end user (value = 0) or determined automatically from the recording (value = 1).
        /// </summary>
        public byte DistanceCalculated
        {
            set
            {
                if (_distanceCalculated != value)
                {
                    _distanceCalculated = value;

                    // A change to DistanceCalculated sets the Distance flag, because both describe
                    // the same header distance.
                    _changedVals |= (byte)enChangedHeaderValues.Distance;
                }
            }
            get { return _distanceCalculated; }
        }

        public bool IsDistanceCalculated
        {
            set
            {
                // Any true maps to 1 and false to 0. The getter treats any non-zero byte as true,
                // so header values other than 1 still read as calculated.
                byte val = (byte)((value == true) ? 1 : 0);
                if (_distanceCalculated != val)
                {
                    _distanceCalculated = val;

                    _changedVals |= (byte)enChangedHeaderValues.Distance;
                }
            }
            get { return _distanceCalculated != 0; }
        }

        /// <summary>
        /// The speed at which the asset being monitored was being moved (rotated, actually).
        /// Should only be available on collected files version 3.1 or higher.
        /// </summary>
        public double AssetSpeed
        {
            set
            {
                if (_assetSpeed != value)
                {
                    if (_prevAssetSpeed < 0)
                        _prevAssetSpeed = _assetSpeed;

                    _assetSpeed = value;

                    _changedVals |= (byte)enChangedHeaderValues.AssetSpeed;
                }
            }
            get { return _assetSpeed; }
        }

        /// <summary>
        /// Contains bit flags indicating which values in the RecordingProperties structure have been edited by the
        /// end user since the time the recording was collected or it was loaded.
        /// </summary>
        public enChangedHeaderValues ChangedHeaderValues
        {
            get { return (enChangedHeaderValues)_changedVals; }
        }

        public double PreviousFocalLength
        {
            get { return _prevFocalLength; }
        }
        public double PreviousDistance
        {
            get { return _prevDistance; }
        }
        public double PreviousAssetSpeed
        {
            get { return _prevAssetSpeed; }
        }

        /// <summary>
        /// Call to reset flags and previous values for the changed values.
        /// This should be called when the changes have been saved to the disk.
        /// </summary>
        public void ResetPreviousSettingValues()
        {
            // After this the next edit of each value records its prior value again, and
            // ChangedHeaderValues reads None.
            _prevFocalLength = -1;
            _prevDistance = -1;
            _prevAssetSpeed = -1;
            _changedVals = (byte)enChangedHeaderValues.None;
        }

        /// <summary>
        /// Units in which the recording was collected.  This is useful for determining how to display
        /// the distance to the asset (the Distance property).
        /// </summary>
        public enDistanceUnits DistanceUnits
        {
            set { _distanceUnits = value; }
            get { return _distanceUnits; }
        }

        /// <summary>
        /// NOT CURRENTLY BEING USED.
        /// </summary>
        public enLightingType LightingType
        {
            get { return _lightingType; }
        }

        /// <summary>
        /// NOT CURRENTLY BEING USED.
        /// </summary>
        public enAcquisitionMode AcquisitionMode
        {
            get { return _acqMode; }
        }

        /// <summary>
        /// Indicates the type of images collected.  This is used to determine how to process the images in the
        /// recording.  If the recording is a putative stereo image (SimulCapEVT or custom EVT IIT attachment)
        /// the IsStereo property should test 'true'.
        /// In the case of IrisMCM, IrisCM, PolarisumEVT or Edge/PanTilt recordings, the code reformulates
        /// their RecordingProperties with an acquisitionType override.
        /// </summary>
        public enAcquisitionType AcquisitionType
        {
            get { return _acquisitionType; }
            set { _acquisitionType = value; }
        }

        /// <summary>
        /// 'true' if this is a shaft inspection over time image recording
        /// </summary>
        public bool IsShaftInspection
        {
            get
            {
                return (_acquisitionType == enAcquisitionType.EdgeShaft) ||
                        (_acquisitionType == enAcquisitionType.FabricShaft) ||
                        (_acquisitionType == enAcquisitionType.HighResInspectionShaft);
            }
        }

        /// <summary>
        /// 'true' if this is a high resolution over time inspection
        /// </summary>
        public bool IsHighResTmprl
        {
            get
            {
                return (_acquisitionType == enAcquisitionType.EdgeTmprl
                    || _acquisitionType == enAcquisitionType.FabricTmprl
                    || _acquisitionType == enAcquisitionType.HiResInspectionTmprl);
            }
        }

        /// <summary>
        /// 'true' if this is a strobe acquisition
        /// </summary>
        public bool IsStrobeAcq
        {
            get
            {
                // This always returns false, whatever the strobe fields hold.
                return false;
            }
        }

        public bool IsFabricated
        {
            get
            {
                // Stereo_Tmprl also counts as fabricated, so such recordings are both IsStereo and
                // IsFabricated.
                return (_acquisitionType == enAcquisitionType.Enhanced ||
                    _acquisitionType == enAcquisitionType.Stereo_Tmprl);
            }
        }

        public bool IsLongTerm
        {
            get { return _acquisitionType == enAcquisitionType.LongTerm; }
        }

        public bool IsSingleFrame
        {
            get { return _acquisitionType == enAcquisitionType.SingleFrame; }
        }

        /// <summary>
        /// Strobe frequency for strobe acquisitions
        /// </summary>
        public double StrobeFreq
        {
            set { _strobeFreq = value; }
            get { return _strobeFreq; }
        }

        /// <summary>
        /// Number of strobe cycles per ram for strobe acquisitions
        /// </summary>
        public double StrobeCycles
        {
            set { _strobeCycles = value; }
            get { return _strobeCycles; }
        }

        /// <summary>
        /// Degrees/second that the sample is moving for type strobe acquisitions
        /// </summary>
        public double DegreesPerFrame
        {
            set { _degPerFrame = value; }
            get { return _degPerFrame; }
        }

        public double SecondsPerFrame
        {
            set { _secPerFrame = value; }
            get { return _secPerFrame; }
        }

        public enTimeUnit FrameTimeUnit
        {
            set { _frameTimeUnit = value; }
            get { return _frameTimeUnit; }
        }

        public uint LongTermDuration
        {
            set { _ltmDuration = value; }
            get { return _ltmDuration; }
        }

        public bool VariableFramerate
        {
            get { return _varFramerate != 0; }
            set { _varFramerate = (byte)(value == true ? 1 : 0); }
        }

        public double EfsShutterMin
        {
            set { _efsShutterMin = value; }
            get { return _efsShutterMin; }
        }

        public float EfsExposure
        {
            get
            {
                // Exposure is reported as a 0..100 percentage, and only for v639 models; all other
                // models report 0. Example: height 1000 gives maxShutter = 0.9 * (2 + 0.006 * 800)
                // = 6.12. With shutter 4 and min 1 the result is 100 * 3 / 5.12, about 58.6.
                if ((_cameraModel == enCameraModel.v639) || (_cameraModel == enCameraModel.v639_Bayer))
                {
                    float maxShutter = 0.9f*((float)2 + (0.006f) * ((float)_height - 200f));
                    float val = (float)100.0 * (float)((_shutter - _efsShutterMin) / (maxShutter - _efsShutterMin));
                    
                    // Clamping keeps the percentage in 0..100 when the shutter lies outside the
                    // min..max span.
                    if (val < 0) 
                        val = 0f;
                    if (val > 100) 
                        val = 100f;
                    
                    return val;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int StereoMasterIndex
        {
            set { _stMasterIdx = value; }
            get { return _stMasterIdx; }
        }

        public int StereoLeftIndex
        {
            set { _stLeftIdx = value; }
            get { return _stLeftIdx; }
        }

        public string StereoSlaveSerialNumber
        {
            set { _stSerialNumber = value; }
            get { return _stSerialNumber; }
        }

        public double StereoBaseline
        {
            set { _stBaseline = value; }
            get { return _stBaseline; }
        }

        /// <summary>
        /// Example: distance 10 inches gives 120000 um. With focal length 25 mm, ang_rad = 120000 *
        /// 0.00586 / 25 = 28.128. A baseline of 2 then gives 2 / (0.0254 * 28.128), which is about
        /// 2.8. A focal length of 0 makes ang_rad infinite and the result 0.
        /// </summary>
        public float StereoOffset
        {
            get
            {
                const double pixel_size = 5.86; //microns
                double dist_adjusted;

                // Any unit other than Inches is treated as meters.
                if (_distanceUnits == enDistanceUnits.Inches)
                    dist_adjusted = _distance * 12000; //inches to microns
                else
                    dist_adjusted = _distance * 39370.07874015748; //meters to microns

                // The pixel size is fixed at 5.86 um and does not come from _pixelSize. Stereo
                // recordings are defined by that pixel pitch (see IsStereo).
                double ang_rad = (dist_adjusted * (pixel_size / 1000)) / _focalLength;

                return (float)Math.Abs(_stBaseline / (0.0254 * ang_rad)); //convert inches to microns
            }
        }

        /// <summary>
        /// Same calculation as StereoOffset, but for a given distance. A distance of zero or less
        /// falls back to the recording's own Distance and DistanceUnits.
        /// </summary>
        public float StereoOffsetAtDistance(double dist, enDistanceUnits distUnits)
        {
            double distanceToUse = dist;
            enDistanceUnits distanceUnitsToUse = distUnits;
            if (distanceToUse <= 0)
            {
                distanceToUse = Distance;
                distanceUnitsToUse = DistanceUnits;
            }

            const double PIXEL_SIZE = 5.86; //microns

            double dist_adjusted;
            if (distanceUnitsToUse == enDistanceUnits.Inches)
                dist_adjusted = distanceToUse * 12000; //inches to microns
            else
                dist_adjusted = distanceToUse * 39370.07874015748; //meters to microns

            double ang_rad = (dist_adjusted * (PIXEL_SIZE / 1000)) / _focalLength;

            return (float)Math.Abs(_stBaseline / (0.0254 * ang_rad)); //convert inches to microns
        }

        public Rectangle StereoOverlapRonL
        {
            set { _stOlapRonL = value; }
            get { return (_stOlapRonL.HasValue == false) ? Rectangle.Empty : _stOlapRonL.Value; }
        }

        public double TimerDelay
        {
	        set { _timerDelay = value; }
	        get { return _timerDelay; }
        }

        /// <summary>
        /// Takes a four-corner polygon, clockwise from top-left as the index pairs imply, and
        /// returns the largest axis-aligned rectangle inside it, clamped to the recording size. Any
        /// input that is null or does not have exactly four points yields RectangleF.Empty.
        /// </summary>
        System.Drawing.RectangleF InnerRectangle(System.Drawing.PointF[] polygon)
        {
            if (polygon == null || polygon.Length != 4)
                return System.Drawing.RectangleF.Empty;

            // The inner left edge is the rightmost of the two left corners, and the inner right
            // edge is the leftmost of the two right corners, so the result stays inside a skewed
            // quadrilateral.
            float Left = System.Math.Max(polygon[0].X, polygon[3].X);
            float Right = System.Math.Min(polygon[1].X, polygon[2].X);
            float Bottom = System.Math.Max(polygon[2].Y, polygon[3].Y);
            float Top = System.Math.Min(polygon[0].Y, polygon[1].Y);

            // Clamping keeps the rectangle within 0.._width and 0.._height. The result can still
            // have a negative width or height if the polygon edges cross.
            if (Left < 0) Left = 0;
            if (Right > _width) Right = _width;
            if (Bottom < 0) Bottom = 0;
            if (Top > _height) Top = _height;

            return new System.Drawing.RectangleF(Left, Bottom, Right - Left, Top - Bottom);
        }

        /// <summary>
        /// The device that is connected to the source of images, either the destination
        /// of images if this is a sink, or the source of images if this is a source.
        /// </summary>
        public enAcquisitionDevice AcquisitionDevice
        {
            get
            {
                // The getter also repairs the stored value. It runs when the stored device is
                // None, or when it is IrisM but the camera model is Bayer, because IrisM is the
                // default device for unknown files. The inferred device is written back, so later
                // reads return it without re-inferring.
                if (_acquisitionDevice == enAcquisitionDevice.None || (_acquisitionDevice == enAcquisitionDevice.IrisM && IsBayerImages))
                {
                    if (_cameraModel == enCameraModel.IrisMCM)
                        _acquisitionDevice = enAcquisitionDevice.IrisMCM;
                    else if (_cameraModel == enCameraModel.IrisMX)
                        _acquisitionDevice = enAcquisitionDevice.IrisMX;
                    else if (_cameraModel == enCameraModel.IrisM_TMPRL)
                        _acquisitionDevice = enAcquisitionDevice.CableView;
                    else if (_cameraModel == enCameraModel.IrisCM)
                        _acquisitionDevice = enAcquisitionDevice.IrisCM;
                    else if (_cameraModel == enCameraModel.Phantom)
                        _acquisitionDevice = enAcquisitionDevice.PhantomMiroDevice;
                    else if (_cameraModel == enCameraModel.Photron)
                        _acquisitionDevice = enAcquisitionDevice.PhotronDevice;
                    else if (_cameraModel == enCameraModel.v639_Bayer || _cameraModel == enCameraModel.SimulCapBayer)
                        _acquisitionDevice = enAcquisitionDevice.Simulcap_Color;
                    else if (_cameraModel == enCameraModel.PulnixMono || _cameraModel == enCameraModel.PulnixRapidBlink)
                        _acquisitionDevice = enAcquisitionDevice.EdgePanTilt;
                    else if (_cameraModel == enCameraModel.Turbulence)
                        _acquisitionDevice = enAcquisitionDevice.Edge;
                    else
                        _acquisitionDevice = enAcquisitionDevice.IrisM;
                }

                return _acquisitionDevice;
            }
            set { _acquisitionDevice = value; }
        }

        /// <summary>
        /// Display string for the enAcquisitionDevice in the header
        /// </summary>
        public string AcquisitionDeviceName
        {
            get
            {
                // This calls the property rather than the field so that the inference above runs
                // before the name is chosen.
                switch (this.AcquisitionDevice)
                {
                    case enAcquisitionDevice.CableView:
                        return Properties.Resource.AcqDev_CableView;
                    case enAcquisitionDevice.IrisM:
                        return Properties.Resource.AcqDev_Iris_M;
                    case enAcquisitionDevice.Simulcap_Color:
                        return Properties.Resource.AcqDev_Iris_M_Color;
                    case enAcquisitionDevice.IrisMCM:
                        return Properties.Resource.AcqDev_Iris_MX;
                    case enAcquisitionDevice.IrisMA:
                        return Properties.Resource.AcqDev_Iris_MA;
                    case enAcquisitionDevice.IrisMX:
                        return Properties.Resource.AcqDev_Iris_MX;
                    case enAcquisitionDevice.IrisCM:
                        return Properties.Resource.AcqDev_Iris_CM;
                    case enAcquisitionDevice.PhantomMiroDevice:
                    case enAcquisitionDevice.PhotronDevice:
                        // Phantom and Photron devices show the raw model name rather than a
                        // resource string, because one device value covers many models.
                        return _modelName;
                    case enAcquisitionDevice.ModalM:
                        return Properties.Resource.AcqDev_Modal_M;
                    case enAcquisitionDevice.ModalMX:
                        return Properties.Resource.AcqDev_Modal_MX;
                    case enAcquisitionDevice.ModalMA:
                        return Properties.Resource.AcqDev_Modal_MA;
                    case enAcquisitionDevice.Edge:
                        return Properties.Resource.AcqDev_Edge;
                    case enAcquisitionDevice.EdgePanTilt:
                        return Properties.Resource.AcqDev_EdgePanTilt;
                    case enAcquisitionDevice.Import:
                        return Properties.Resource.AcqDev_Import;
                    case enAcquisitionDevice.PolarisumEVT:
                        return Properties.Resource.AcqDev_Iris_Explorer;  
                    default:
                        return Properties.Resource.AcqDev_Unknown;
                }
            }
        }

        /// <summary>
        /// The user description string is really just a version of the UserString.
        /// </summary>
        public string UserDescription
        {
            set
            {
                if (_userDesc != value)
                {
                    _userDesc = value;

                    _changedVals |= (byte)enChangedHeaderValues.UserDescription;
                }
            }
            get { return _userDesc; }
        }

        /// <summary>
        /// Gets the number of images actually in the recording.  This may be different from the
        /// number that was written to byte 18432 in the collected file (if that number is not zero)
        /// since there may be a pre-trigger buffer not available to the end user.  Depending on how
        /// this object is created the value will be either the header file value or the value that
        /// iris has read directly from the recording.  Currently the latter is the case.
        /// 
        /// In some instances this value may not be valid (if created from a header file for example)
        /// and not be the 'true' number of images in the recording.
        /// </summary>
        public uint TotalNumImages
        {
            set { _totalNumImages = value; }
            get { return _totalNumImages; }
        }

        /// <summary>
        /// The number of images at the beginning of the recording that are images taken before the
        /// recording was triggered.  edit accordingly.
        /// </summary>
        public uint PreTriggerImages
        {
            set { _preTriggerImages = value; }
            get { return _preTriggerImages; }
        }

        public double PixelSize
        {
            get { return _pixelSize; }
        }

        public double LineFreq
        {
            get { return _lineFreq; }
        }
        
        public string CollectedVersion
        {
            get { return _collectedVersion; }
        }

        /// <summary>
        /// Indicates whether this recording was shot using a stabilizing option.
        /// This is V2.1 only, and NOT currently being used as of 6/15/04.
        /// </summary>
        public byte Stabilized
        {
            set 
            { 
                _stabilized = value; 
            }
            get { return _stabilized; }
        }

        /// <summary>
        /// The requested orientation for playback of this recording.  This will not typically change, and
        /// may not even be applicable (if the device that the recording was shot on could not support
        /// setting this), but is provided in case it is useful.
        /// </summary>
        public enFrameOrientation FrameOrientationRequested
        {
            set { _frameOrientationRequested = value; }
            get { return _frameOrientationRequested; }
        }

        /// <summary>
        /// The orientation that should be applied to images for this recording.  This is the
        /// orientation after the driver has written the information to the recording file, and the driver
        /// could not possibly have gotten it wrong.
        /// </summary>
        public enFrameOrientation FrameOrientationApplied
        {
            set { _frameOrientationApplied = value; }
            get { return _frameOrientationApplied; }
        }

        /// <summary>
        /// Common function for determining what additional string to apply to describe the frame orientation
        /// to users.
        /// </summary>
        public string FrameOrientationToInfoString(enFrameOrientation orient)
        {
            if (orient == enFrameOrientation.Rotated1)
            {
                return " (90 deg CW)";
            }
            else if (orient == enFrameOrientation.Rotated2)
            {
                return " (180 deg)";
            }
            else if (orient == enFrameOrientation.Rotated3)
            {
                return " (90 deg CCW)";
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets an informative string to be displayed to users.  If the frames are rotated in any way
        /// a warning (parenthesized text) will be attached to the end of the image size string.
        /// </summary>
        public string ImageSizeString
        {
            get 
            {
                string wid = _width.ToString();
                string ht = _height.ToString();
                string xString = " x ";
                string orString = FrameOrientationToInfoString(_frameOrientationRequested);

                // When the applied orientation matches the request, the stored width and height
                // are already oriented. Otherwise a requested 90-degree rotation still has to be
                // applied, so the two dimensions are swapped.
                if (_frameOrientationRequested == _frameOrientationApplied)
                {
                    return wid + xString + ht + orString;
                }
                else if (_frameOrientationRequested == enFrameOrientation.Rotated1 || _frameOrientationRequested == enFrameOrientation.Rotated3)
                {
                    return ht + xString + wid + orString;
                }

                return wid + xString + ht + orString;
            }
        }

        /// <summary>
        /// Get the image size as a size structure based on the applied frame orientation.
        /// </summary>
        public System.Drawing.Size ImageSizeApplied
        {
	        get {
                // This follows the same swap rule as ImageSizeString.
                if (_frameOrientationRequested == _frameOrientationApplied)
                {
                    return new System.Drawing.Size(_width, _height);
                }
                else if (_frameOrientationRequested == enFrameOrientation.Rotated1 || _frameOrientationRequested == enFrameOrientation.Rotated3)
                {
                    return new System.Drawing.Size(_height, _width);
                }

                return new System.Drawing.Size(_width, _height);             
            }
        }

        /// <summary>
        /// Get the width as in image would have been acquired based on the frame orientation request.
        /// </summary>
        public ushort AcqWidth
        {
            get
            {
                // These four Acq properties use the opposite logic from ImageSizeApplied. When the
                // orientation was not applied, the stored size is the acquired size. When it was
                // applied, a 90-degree orientation swaps the dimensions back.
                if (_frameOrientationRequested != _frameOrientationApplied)
                {
                    return _width;
                }

                if (_frameOrientationApplied == enFrameOrientation.Normal ||
                    _frameOrientationApplied == enFrameOrientation.Rotated2)
                {
                    return _width;
                }

                return _height;
            }
        }

        /// <summary>
        /// Get the height as in image would have been acquired based on the frame orientation request.
        /// </summary>
        public ushort AcqHeight
        {
            get 
            {
                if (_frameOrientationRequested != _frameOrientationApplied)
                {
                    return _height;
                }

                if (_frameOrientationApplied == enFrameOrientation.Normal ||
                    _frameOrientationApplied == enFrameOrientation.Rotated2)
                {
                    return _height;
                }

                return _width;
            }
        }

        /// <summary>
        /// Get the Max width as in image would have been acquired based on the frame orientation request.
        /// </summary>
        public ushort AcqMaxWidth
        {
            get
            {
                if (_frameOrientationRequested != _frameOrientationApplied)
                {
                    // The sum is cast to ushort and wraps if left + width exceeds 65535.
                    return (ushort)(_left + _width);
                }

                if (_frameOrientationApplied == enFrameOrientation.Normal ||
                    _frameOrientationApplied == enFrameOrientation.Rotated2)
                {
                    return (ushort)(_left + _width);
                }

                return (ushort)(_left + _height);
            }
        }

        /// <summary>
        /// Get the Max height as in image would have been acquired based on the frame orientation request.
        /// </summary>
        public ushort AcqMaxHeight
        {
            get
            {
                if (_frameOrientationRequested != _frameOrientationApplied)
                {
                    return (ushort)(_top + _height);
                }

                if (_frameOrientationApplied == enFrameOrientation.Normal ||
                    _frameOrientationApplied == enFrameOrientation.Rotated2)
                {
                    return (ushort)(_top + _height);
                }

                return (ushort)(_top + _width);
            }
        }

        /// <summary>
        /// The number of image processing filters applied to the recording on collection.
        /// This is obsolete.
        /// </summary>
        public int NumFiltersApplied
        {
            set { _numFiltersApplied = value; }
            get { return _numFiltersApplied; }
        }

        /// <summary>
        /// Array of image processing filter specifications applied to the recording on collection.
        /// This is obsolete.
        /// </summary>
        public List<FilterDefinition> AppliedFilters
        {
            get { return _listFilters; }
        }

        public Guid RecordingId
        {
            get { return _recordingID; }
            set { _recordingID = value; }
        }
        public Guid OriginalRecordingID
        {
            get { return _originalRecordingID; }
            set { _originalRecordingID = value; }
        }
        public Guid ParentRecordingID
        {
            get { return _parentRecordingID; }
            set { _parentRecordingID = value; }
        }

        /// <summary>
        /// This is the actual framerate at which the camera was acquiring
        /// the images in Bayer mode. This is used to determine the timing between
        /// images for certain custom analysis tools. In this mode, this value is
        /// EXPECTED to be different than the 'requested' framerate (_framerate)
        /// </summary>
        public double ActualFramerate
        {
            set { _actualFramerate = value; }
            get { return _actualFramerate; }
        }
        /// <summary>
        /// Gets the 'effective' framerate if the camera is in 'actual framerate'
        /// mode then that is what is returned, otherwise it returns the basic requested
        /// 'framerate' value
        /// </summary>
        public double EffectiveFramerate
        {
            get
            {
                // Any positive actual framerate takes priority; 0 or a negative value means the
                // requested framerate is used.
                if (_actualFramerate > 0)
                {
                    return _actualFramerate;
                }

                return _framerate;
            }
        }

        public enAnalogGain AnalogGain
        {
            get { return _analogGain; }
        }

        public enBinning Binning
        {
            get { return _binning; }
        }

        /// <summary>
        /// Converts a pixel index to a coordinate.
        /// </summary>
        /// <param name="pixelIndex">Index to the pixel specified in the range 0 - (_width * _height - 1)</param>
        /// <param name="xCoord">X coordinate (0 - 1839 for EVT hardware using a 1840 pixel wide sensor).</param>
        /// <param name="yCoord">Y coordinate (at the time of writing 0 - 959 for EVT hardware using a 960 row tall sensor).</param>
        /// <returns>'true' if the conversion from pixel to coordinate is successful</returns>
        public bool PixelIndexToCoordinate(int pixelIndex, out int xCoord, out int yCoord)
        {
            xCoord = 0;
            yCoord = 0;

            // validate the pixel index
            if (pixelIndex < 0 || pixelIndex >= (_width * _height))
            {
                return false;
            }

            // get the column (columns are width wide, rows are height tall, with column x row memory layout)
            xCoord = pixelIndex % _width;

            // rows are height tall
            yCoord = (pixelIndex) / _width;

            return true;
        }

        /// <summary>
        /// The complete analysis settings object
        /// </summary>
        public LorraRex.AnalysisSettings AnalysisSettings { 
	        // The getter and setter both copy, so callers never hold a reference to the internal
	        // settings object. Changes to a returned object have no effect until it is assigned
	        // back.
	        get {
                return new LorraRex.AnalysisSettings(_anSettings);
            }
            set {
                _anSettings = new LorraRex.AnalysisSettings(value);
            }
        }

        public void SetAnalysisSettingsXml(string blob)
        {
            _anSettings.SetSettingsXml(blob);
        }

        public string GetAnalysisSettingsXml()
        {
            // _anSettings is assigned in every constructor, so null is reached only if a null
            // object was copied in.
            if (_anSettings == null)
            {
                return null;
            }

            return _anSettings.GetSettingsXML();
        }
        public int Threshold_Low {
	        get { return _anSettings.Threshold_Low; }
	        set { _anSettings.Threshold_Low = value; }
        }

        public int Threshold_High {
	        get { return _anSettings.Threshold_High; }
	        set { _anSettings.Threshold_High = value; }
        }

        public LorraRex.ThresholdSetMode Threshold_SetBy {
	        get { return _anSettings.Threshold_SetBy; }
	        set { _anSettings.Threshold_SetBy = value; }
        }

        public int AmplifyStartFrame {
	        get { return _anSettings.AmplifyStartFrame; }
	        set { _anSettings.AmplifyStartFrame = value; }
        }

        public int AmplifyEndFrame {
	        get { return _anSettings.AmplifyEndFrame; }
	        set { _anSettings.AmplifyEndFrame = value; }
        }

        public int ExportStartFrame {
	        get { return _anSettings.ExportStartFrame; }
            set { _anSettings.ExportStartFrame = value; }
        }

        public int ExportEndFrame
        {
            get { return _anSettings.ExportEndFrame; }
            set { _anSettings.ExportEndFrame = value; }
        }

        
        public bool GridEnabled {
	        get { return _anSettings.GridEnabled; }
	        set { _anSettings.GridEnabled = value; }
        }

        public System.Drawing.Color GridColor {
	        get { return _anSettings.GridColor; }
	        set { _anSettings.GridColor = value; }
        }

        public System.Drawing.PointF? GridAnchor {
	        get { return _anSettings.GridAnchor; }
	        set { _anSettings.GridAnchor = value; }
        }

        public System.Drawing.SizeF GridSize {
	        get { return _anSettings.GridSize; }
	        set { _anSettings.GridSize = value; }
        }
        #endregion

        public bool ValidateDistance(float dist)
        {
            bool valid = true;

            if (IsStereo)
            {
                float offset = -1;
                double ang_rad;
                double zeroDist;
                CalculateStereoOffset(dist, out offset, out ang_rad, out zeroDist);

                // Example: an offset of 100 gives minOffset 100 and maxOffset 110, so the distance
                // is accepted only if _width is at least 110. Non-stereo recordings are always
                // accepted.
                int minOffset = Math.Abs((int)Math.Round(offset));
                // Use a 10% over-estimate, because this may not be large enough based on the phase (left/right pixel offset)
                int maxOffset = Math.Abs((int)Math.Round(1.1f * offset));
                if (_width < maxOffset)
                    valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Computes the stereo offset when the end-user sets the distance to something other than
        /// what was auto-detected from the stereo chart.
        /// </summary>
        /// <param name="dist"></param>
        /// <param name="offset"></param>
        /// <param name="ang_rad"></param>
        /// <param name="zeroDist"></param>
        /// <returns></returns>
        public bool CalculateStereoOffset(float dist, out float offset, out double ang_rad, out double zeroDist)
        {
            offset = -1;
            ang_rad = 0;
            zeroDist = -1;

            // Non-stereo recordings get offset -1, ang_rad 0 and zeroDist -1, and the method
            // returns false.
            if (!IsStereo)
                return false;

            double pixel_size = 5.86; //microns

            // The offset uses the recording's distance units but the caller's distance value, so
            // dist must already be in _distanceUnits.
            offset = QUAVIREX.Common.StereoHelper.StereoOffset(dist, _distanceUnits, pixel_size, _focalLength, _stBaseline);
            return QUAVIREX.Common.StereoHelper.StereoDistanceLimits(pixel_size, _focalLength, _stBaseline, out ang_rad, out zeroDist);
        }

        /// <summary>
        /// This updates the 'Olap' rectangle which is the part of the image that is useful
        /// for stereo matching.  This can change as the distance from the camera changes.
        /// </summary>
        public void UpdateStereoDistance(float dist)
        {
            // The return value of CalculateStereoOffset is ignored. For a non-stereo recording the
            // offset stays at -1, so minOffset becomes 1.
            float offset = -1;
            double ang_rad, zeroDist;
            CalculateStereoOffset(dist, out offset, out ang_rad, out zeroDist);

            int minOffset = Math.Abs((int)Math.Round(offset));
            // Use a 10% over-estimate, because this may not be large enough based on the phase (left/right pixel offset)
            int maxOffset = Math.Abs((int)Math.Round(1.1f * offset));
            // This is the same width test as ValidateDistance, but it throws instead of returning
            // false. Call ValidateDistance first to avoid the exception.
            if (_width < maxOffset)
                throw new Exception("RecordingProperties.UpdateStereoDistance - invalid distance specified");

            if (_distance != dist)
            {
                // The field is written directly, bypassing the Distance setter. So this change
                // neither records _prevDistance nor sets the Distance changed flag.
                _distance = dist;
            }

            // The overlap rectangle drops the leftmost minOffset columns. Example: width 1840 and
            // offset 100 give (100, 0, 1740, height).
            StereoOverlapRonL = new Rectangle(minOffset, 0, _width - minOffset, _height);
        }

        public enELensType ELensType
        {
            get { return _eLensType; }
            set { _eLensType = value; }
        }

        public string ELensModel
        {
            get { return _eLensModel; }
            set { _eLensModel = value; }
        }

        public float ELensAperture
        {
            get { return _eLensAperture; }
            set { _eLensAperture = value; }
        }

        public float ELensFocus
        {
            get { return _eLensFocus; }
            set { _eLensFocus = value; }
        }

        public float ELensZoom
        {
            get { return _eLensZoom; }
            set { _eLensZoom = value; }
        }

        public ushort StructVersion
        {
            get { return _structVersion; }
            set { _structVersion = value; }
        }

        public bool IsCapFormat
        {
            get { return _capFormat != 0; }
            // Any true value is stored as 1; on read, any non-zero byte counts as true.
            set { _capFormat = (byte)(value == true ? 1 : 0); }
        }

        public ushort CapFileLocation
        {
            get { return (ushort)_capFileLocation; }
            // The value is stored in a byte, so values above 255 keep only their low 8 bits.
            set { _capFileLocation = (byte)value; }
        }

        #region private variables

        private ushort _width;
        private ushort _height;
        private ushort _left;
        private ushort _top;
        private double _framerate;
        private double _fmax;
        private double _gain;
        private double _shutter;
        private double _brightness;
        private enImageFormat _imageFormat;

        // Was V1.1 header stuff...
        private string _driverName;
        private string _firmwareBuildTime;
        private string _firmwareVersion;
        private uint _iidcVersion;
        private string _modelName;
        private enCameraModel _cameraModel;
        private string _sensorInfo;
        private string _sensorResolution;
        private string _serialNumber;

        // Was V1.2 header stuff...
        private double _focalLength;
        private double _distance;
        private enDistanceUnits _distanceUnits;
        private string _userDesc;

        // Determined from the acquisition mode information
        private enAcquisitionType _acquisitionType;
        private uint _totalNumImages;
        private double _pixelSize;

        // Was V2.8
        private enLightingType _lightingType;   // was 'CameraMode'
        private enAcquisitionMode _acqMode;     // was 'SyncMode'
        private double _lineFreq;

        // Was V2.9
        private string _collectedVersion;

        // Was V2.10 I think...
        private byte _stabilized;
        private enFrameOrientation _frameOrientationRequested;
        private enFrameOrientation _frameOrientationApplied;

        // Added 10/3/07 - Hardwired to zero for now...
        private int _numFiltersApplied;
        private List <FilterDefinition> _listFilters;
        private Guid _recordingID;
        private Guid _originalRecordingID;
        private Guid _parentRecordingID;

        // This is the actual framerate the camera was gathering at. This is used
        // in the context of the 'Bayer' mode where we want to set the framerate
        // but the camera is actually gathering frames at a different rate to
        // get more light.
        private double _actualFramerate;

        // This is the option to be able to use the full-on gain functionality on the v639
        private enAnalogGain _analogGain;

        // This is the binning option for using the Bayer cameras. This is used when 
        // configuring the camera for Bayer images...
        private enBinning _binning;

        // Asset speed - for the time being, this is only valid for Edge & Pan-Titl,
        // and is only intended to be populated if the recording is being played 
        // back on an analysis mode device (Edge & Pan-Tilt)
        private double _assetSpeed;

        // Acquisition Type related stuff moved or created from spare_X values

        private double _strobeFreq;          // _spare_1
        private double _strobeCycles;        // _spare_2
        private double _degPerFrame;         // _spare_3
        private double _secPerFrame;
        private enTimeUnit _frameTimeUnit;
        private uint _ltmDuration;
        private byte _varFramerate;

        private double _efsShutterMin;       // 60
        private string _stSerialNumber;      // 68
        private int _stMasterIdx;
        private int _stLeftIdx;
        private double _stBaseline;
        private System.Nullable<Rectangle> _stOlapRonL;  // Rectangle
        private double _timerDelay;          // (_spare_2, _spare_3)

        // Holders for the previous settings (we use these as 'ResetToUndo', also
        // we need them for provenance)
        private double _prevAssetSpeed;
        private double _prevFocalLength;
        private double _prevDistance;
        /// <summary>
        /// Bit flags of enChangedHeaderValues, stored as a byte so they can be written to the
        /// header directly.
        /// </summary>
        private byte _changedVals;

        // If the distance is actually computed via a stereo chart (true) or not
        private byte _distanceCalculated;

        // The device that acquired the images that we are now displaying
        private enAcquisitionDevice _acquisitionDevice;

        // The number of images in the recording that are images acquired before
        // the acquisition of the recording was 'triggered'. These are images in the
        // 'pre-trigger' buffer camera buffer that are gathered up into the beginning
        // of the recording.
        private uint _preTriggerImages;

        private LorraRex.AnalysisSettings _anSettings;

        private enELensType _eLensType;
        private float _eLensAperture;
        private float _eLensFocus;
        private float _eLensZoom;
        private string _eLensModel;

        //
        // Additional items for the Capture File V2 enhancements
        //
        private ushort _structVersion;

        private byte _capFormat;

        private byte _capFileLocation;

        public static readonly ushort CURRENT_STRUCT_VERSION = 1;

        /// <summary>
        /// The smallest recording length accepted for playback.
        /// </summary>
        public static readonly uint MIN_NUM_IMAGES = 10;     // The minimum number of images we decide to play back...

        public static readonly uint RECOMMENDED_3D_IMAGES = 256;     // The recommended number of Stereo3DViewer control images to work with
        #endregion
    }
}
