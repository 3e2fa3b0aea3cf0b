/*
 * Holds a cached snapshot of one IrisHS camera's settings and state, alongside the SDK camera
 * object it wraps. Most settings come as a value paired with a SettingValid flag, and
 * ClearValidFlags resets many of these flags while leaving the values as they were. Identity
 * strings are read straight from the camera's CameraInfo on each access. Recording lengths before
 * and after the trigger are stored either as seconds or as frames, as chosen by
 * RecordingLengthAsTime. The other unit is derived through Framerate, so Framerate must be set and
 * nonzero before those conversions give usable numbers.
 */
using IxveTo.Sdk;
using QUAVIREX;
using QUAVIREX.Common;
using System;
using System.Drawing;
using System.Linq;

namespace MelvaLia
{
    /// <summary>
    /// This class handles all details of information gathered from the IrisHS
    /// cameras.
    /// </summary>
    public class IrisHSCameraInfo
    {
        /// <summary>
        /// SDK camera that the identity properties read through; the constructor refuses null, so
        /// those properties dereference it without a check.
        /// </summary>
        private IrisMA _camera;
        /// <summary>
        /// Logger passed to the constructor, stored without a null check.
        /// </summary>
        private LorraRex.QUAVIREX_log _logger;

        /// <summary>
        /// Status flags that InitSettings sets to false; of these, only going_offline and
        /// live_streaming are exposed through properties in this class.
        /// </summary>
        private bool going_offline;
        private bool live_ready;
        private bool live_streaming;
        private bool playback_ready;
        private bool playback_streaming;
        private bool playback_loop;

        /// <summary>
        /// InitSettings does not reset this, so it keeps the enum's default value until
        /// AcquisitionType is assigned.
        /// </summary>
        private enAcquisitionType acquisition_type;

        /// <summary>
        /// Marks cached settings as stale by clearing their valid flags; the values themselves are
        /// kept. SensorRoiSettingsValid and the five LiveMA flags are not cleared here.
        /// </summary>
        public void ClearValidFlags()
        {
            SpeedModeSettingValid = false;
            AnalogGainSettingValid = false;
            BitDepthSettingValid = false;
            BinningSettingValid = false;
            MaxDurationSettingValid = false;
            MaxFramesSettingValid = false;
            FramerateSettingValid = false;
            MinMaxFramerateSettingsValid = false;
            BrightnessPctSettingValid = false;
            ShutterSettingValid = false;
            MinMaxShutterSettingsValid = false;
            LowLightOnSettingValid = false;
            LowLightPctSettingValid = false;
            SyncInSettingValid = false;
            FansSettingValid = false;
            LensStatusValid = false;
            LensSettingsValid = false;
            TemperatureSettingValid = false;
            BatteryPercentageSettingValid = false;
        }

        /// <summary>
        /// Each SettingValid flag describes the value declared next to it; a false flag means the
        /// value may be stale or never filled, since clearing a flag never resets its value.
        /// </summary>
        public bool AnalogGainSettingValid { get; set; }
        public enAnalogGain AnalogGain { get; set; }

        public bool BitDepthSettingValid { get; set; }
        public enImageFormat BitDepth { get; set; }

        public bool BinningSettingValid { get; set; }
        public enBinning Binning { get; set; }

        public bool SpeedModeSettingValid { get; set; }
        public enSpeedMode SpeedMode { get; set; }

        public bool MaxDurationSettingValid { get; set; }
        public float MaximumDurationSec { get; set; }

        public bool MaxFramesSettingValid { get; set; }
        public UInt32 MaximumFrames { get; set; }

        public bool FramerateSettingValid { get; set; }
        public float Framerate { get; set; }

        /// <summary>
        /// One flag covers both the minimum and the maximum.
        /// </summary>
        public bool MinMaxFramerateSettingsValid { get; set; }
        public float MinimumFramerateFps { get; set; }
        public float MaximumFramerateFps { get; set; }

        public bool BrightnessPctSettingValid { get; set; }
        public float BrightnessPercentage { get; set; }

        public bool ShutterSettingValid { get; set; }
        public int Shutter { get; set; }

        public bool MinMaxShutterSettingsValid { get; set; }
        public int MinimumShutter { get; set; }
        public int MaximumShutter { get; set; }

        public bool LowLightOnSettingValid { get; set; }
        public bool LowLightOn { get; set; }

        public bool LowLightPctSettingValid { get; set; }
        public float LowLightPercentage { get; set; }

        /// <summary>
        /// SyncInSettingValid covers both SyncInOn and SyncInRate.
        /// </summary>
        public bool SyncInSettingValid { get; set; }
        public bool SyncInOn { get; set; }
        public float SyncInRate { get; set; }

        public bool FansSettingValid { get; set; }
        public bool FansEnabled { get; set; }

        /// <summary>
        /// These two flags have no value property beside them in this class.
        /// </summary>
        public bool LensStatusValid { get; set; }

        public bool LensSettingsValid { get; set; }

        /// <summary>
        /// One flag covers all four ROI rectangles below.
        /// </summary>
        public bool SensorRoiSettingsValid { get; set; }

        /// <summary>
        /// Current sensor region of interest; the UInt32 accessors below split it, and the Min, Max
        /// and Mod rectangles, into their four fields.
        /// </summary>
        public System.Drawing.Rectangle SensorRoiRect { get; set; }

        public Rectangle SensorRoiMinRect { get; set; }

        public Rectangle SensorRoiMaxRect { get; set; }

        public Rectangle SensorRoiModRect { get; set; }

        /// <summary>
        /// Each ROI accessor casts an int rectangle field to UInt32 without a range check; in the
        /// default unchecked context a field of -1 comes out as 4294967295.
        /// </summary>
        public UInt32 SensorRoiXOffset
        {
            get
            {
                return (UInt32)SensorRoiRect.X;
            }
        }

        public UInt32 SensorRoiXOffsetMin
        {
            get
            {
                return (UInt32)SensorRoiMinRect.X;
            }
        }

        public UInt32 SensorRoiXOffsetMax
        {
            get
            {
                return (UInt32)SensorRoiMaxRect.X;
            }
        }

        public UInt32 SensorRoiXOffsetMod
        {
            get
            {
                return (UInt32)SensorRoiModRect.X;
            }
        }

        public UInt32 SensorRoiYOffset
        {
            get
            {
                return (UInt32)SensorRoiRect.Y;
            }
        }

        public UInt32 SensorRoiYOffsetMin
        {
            get
            {
                return (UInt32)SensorRoiMinRect.Y;
            }
        }

        public UInt32 SensorRoiYOffsetMax
        {
            get
            {
                return (UInt32)SensorRoiMaxRect.Y;
            }
        }

        public UInt32 SensorRoiYOffsetMod
        {
            get
            {
                return (UInt32)SensorRoiModRect.Y;
            }
        }

        public UInt32 SensorRoiWidth
        {
            get
            {
                return (UInt32)SensorRoiRect.Width;
            }
        }

        public UInt32 SensorRoiWidthMin
        {
            get
            {
                return (UInt32)SensorRoiMinRect.Width;
            }
        }

        public UInt32 SensorRoiWidthMax
        {
            get
            {
                return (UInt32)SensorRoiMaxRect.Width;
            }
        }

        public UInt32 SensorRoiWidthMod
        {
            get
            {
                return (UInt32)SensorRoiModRect.Width;
            }
        }

        public UInt32 SensorRoiHeight
        {
            get
            {
                return (UInt32)SensorRoiRect.Height;
            }
        }

        public UInt32 SensorRoiHeightMin
        {
            get
            {
                return (UInt32)SensorRoiMinRect.Height;
            }
        }

        public UInt32 SensorRoiHeightMax
        {
            get
            {
                return (UInt32)SensorRoiMaxRect.Height;
            }
        }

        public UInt32 SensorRoiHeightMod
        {
            get
            {
                return (UInt32)SensorRoiModRect.Height;
            }
        }

        /// <summary>
        /// LiveMA settings follow the same flag and value pairing, one flag per value.
        /// </summary>
        public bool LiveMAOnSettingValid { get; set; }
        public bool LiveMAOn { get; set; }

        public bool LiveMAFactorSettingValid { get; set; }
        public float LiveMAFactor { get; set; }

        public bool LiveMASpanSettingValid { get; set; }
        public int LiveMASpan { get; set; }

        public bool LiveMAPlaybackRateSettingValid { get; set; }
        public int LiveMAPlaybackRate { get; set; }

        public bool LiveMASmoothSettingValid { get; set; }
        public bool LiveMASmooth { get; set; }

        public bool TemperatureSettingValid { get; set; }
        public float Temperature { get; set; }

        public bool BatteryPercentageSettingValid { get; set; }
        public float BatteryPercentage { get; set; }

        /// <summary>
        /// Derives the pixel bit width from BitDepth: Grayscale_8_Bit gives 8, Grayscale_12_Bit
        /// gives 12, and any other format gives 0.
        /// </summary>
        public UInt32 BitsPerPixel
        {
            get
            {
                switch (BitDepth)
                {
                    case enImageFormat.Grayscale_8_Bit: return 8U;
                    case enImageFormat.Grayscale_12_Bit: return 12U;
                    default: break;
                }
                return 0U;
            }
        }

        /// <summary>
        /// Starts in time mode, so frame values are derived from seconds until
        /// RecordingLengthAsTime is set to false; InitSettings does not touch this field.
        /// </summary>
        private bool _recordingLengthAsTime = true;

        #region Init and Properties

        /// <summary>
        /// Builds the wrapper for a camera; throws if camera is null, while logger is stored as
        /// given.
        /// </summary>
        public IrisHSCameraInfo(IrisMA camera, LorraRex.QUAVIREX_log logger)
        {
            // InitSettings sets _camera to null, so it has to run before the assignment below;
            // running it afterwards would wipe the camera just stored.
            InitSettings();
            // Throws the base Exception type, so a caller has to catch Exception itself to handle
            // this case.
            if (camera == null)
                throw new Exception("IrisHSCameraInfo - null camera specified");
            _camera = camera;
            _logger = logger;
        }


        /// <summary>
        /// Returns the status flags and many valid flags to their starting state; acquisition_type
        /// and the recording length fields are left unchanged.
        /// </summary>
        private void InitSettings()
        {
            _camera = null;
            going_offline = false;
            live_ready = false;
            live_streaming = false;
            playback_ready = false;
            playback_streaming = false;
            playback_loop = false;

            ClearValidFlags();
        }


        /// <summary>
        /// Returns the same instance passed to the constructor.
        /// </summary>
        public IrisMA Camera
        {
            get
            {
                return _camera;
            }
        }

        /// <summary>
        /// The identity properties read _camera.CameraInfo on every access and cache nothing; Name
        /// returns the user-defined name, not the model name.
        /// </summary>
        public string Name
        {
            get
            {
                return _camera.CameraInfo.UserDefinedName;
            }
        }

        public string SerialNumber
        {
            get
            {
                return _camera.CameraInfo.SerialNumber;
            }
        }

        public string DefaultGateway
        {
            get
            {
                return _camera.CameraInfo.DefaultGateway;
            }
        }

        public string ManufacturerName
        {
            get
            {
                return _camera.CameraInfo.ManufacturerName;
            }
        }

        public string ModelName
        {
            get
            {
                return _camera.CameraInfo.ModelName;
            }
        }

        public string DeviceVersion
        {
            get
            {
                return _camera.CameraInfo.DeviceVersion;
            }
        }

        public string ManufacturerInfo
        {
            get
            {
                return _camera.CameraInfo.ManufacturerInfo;
            }
        }

        /// <summary>
        /// Plain stored flags; setting them sends nothing to the camera from this class.
        /// </summary>
        public bool GoingOffline
        {
            set
            {
                going_offline = value;
            }

            get
            {
                return going_offline;
            }
        }

        public bool LiveStreaming
        {
            set
            {
                live_streaming = value;
            }

            get
            {
                return live_streaming;
            }
        }

        public enAcquisitionType AcquisitionType
        {
            set
            {
                acquisition_type = value;
            }

            get
            {
                return acquisition_type;
            }
        }

        /// <summary>
        /// Affects UserPostTriggerFrames, UserPreTriggerFrames, UserTotalFrames, ActPostTriggerFrames,
        /// ActPreTriggerFrames, and ActTotalFrames.  If true, those properties will calculate
        /// the frames from the times for the properties above in the properties below.  
        /// </summary>
        public bool RecordingLengthAsTime
        {
            // Any assignment, even to the current mode, zeroes all eight user and actual backing
            // fields, because the stored unit changes meaning; the mode therefore has to be set
            // before any lengths are entered.
            set
            {
                _recordingLengthAsTime = value;
                _userPostTriggerFrames = 0;
                _userPreTriggerFrames = 0;
                _userPostTriggerSec = 0;
                _userPreTriggerSec = 0;
                _actPostTriggerFrames = 0;
                _actPreTriggerFrames = 0;
                _actPostTriggerSec = 0; 
                _actPreTriggerSec = 0;
            }
            get
            {
                return _recordingLengthAsTime;
            }
        }

        /// <summary>
        /// User-requested settings for recording lengths.
        /// </summary>
        private UInt32 _userPostTriggerFrames;
        private UInt32 _userPreTriggerFrames;
        private float _userPostTriggerSec;
        private float _userPreTriggerSec; 

        /// <summary>
        /// In time mode the frame count is turned into seconds and stored that way. With Framerate
        /// 500, setting 1000 stores 2.0 s, and reading returns floor(2.0 * 500) = 1000. Float
        /// rounding can leave the product just under a whole number, so a read can come back one
        /// frame short.
        /// </summary>
        public UInt32 UserPostTriggerFrames
        {
            set
            {
                if (!_recordingLengthAsTime)
                    _userPostTriggerFrames = value;
                else
                {
                    // Float division does not throw: with Framerate 0 this yields infinity, or NaN
                    // when value is also 0.
                    _userPostTriggerSec = (float)value / Framerate;
                }
            }

            get
            {
                if (!_recordingLengthAsTime)
                    return _userPostTriggerFrames;
                else
                {
                    return (UInt32)(Math.Floor(_userPostTriggerSec * Framerate));
                }
            }
        }

        public UInt32 UserPreTriggerFrames
        {
            set
            {
                if (!_recordingLengthAsTime)
                {
                    _userPreTriggerFrames = value;
                }
                else
                {
                    // Same seconds conversion as the post-trigger setter, with the same dependence
                    // on a nonzero Framerate.
                    _userPreTriggerSec = (float)(value) / Framerate;
                }
            }

            get
            {
                if (!_recordingLengthAsTime)
                    return _userPreTriggerFrames;
                else
                {
                    return (UInt32)(Math.Floor(_userPreTriggerSec * Framerate));
                }
            }
        }

        /// <summary>
        /// In time mode the total is floored once, from the summed seconds, instead of adding the
        /// two floored parts. At 3 fps with 0.5 s before and 0.5 s after, each part reads
        /// floor(1.5) = 1 frame, but the total reads floor(3.0) = 3.
        /// </summary>
        public UInt32 UserTotalFrames
        {
            get
            {
                // The UInt32 sum wraps on overflow in the default unchecked context.
                if (!_recordingLengthAsTime)
                    return UserPreTriggerFrames + UserPostTriggerFrames; 
                else
                    return (UInt32)(Math.Floor((UserPreTriggerSec + UserPostTriggerSec) * Framerate));
            }
        }


        /// <summary>
        /// In frame mode the setter ignores the value, and the getter derives seconds rounded to
        /// three decimals: 100 frames at 30 fps read as 3.333.
        /// </summary>
        public float UserPostTriggerSec
        {
            set
            {
                if (_recordingLengthAsTime)
                    _userPostTriggerSec = value;
            }

            get
            {
                if (_recordingLengthAsTime)
                    return _userPostTriggerSec;
                else
                    return (float)Math.Round((float)_userPostTriggerFrames / Framerate, 3);
            }
        }

        public float UserPreTriggerSec
        {
            set
            {
                if (_recordingLengthAsTime)
                    _userPreTriggerSec = value;
            }

            get
            {
                if (_recordingLengthAsTime)
                    return _userPreTriggerSec;
                else
                    return (float)Math.Round((float)_userPreTriggerFrames / Framerate, 3);
            }
        }

        /// <summary>
        /// Frame mode sums frames before dividing, so 100 + 100 frames at 30 fps give 6.667, while
        /// adding the two rounded parts would give 6.666.
        /// </summary>
        public float UserTotalSec
        {
            get
            {
                if (_recordingLengthAsTime)
                    return UserPreTriggerSec + UserPostTriggerSec;
                else
                    return (float)Math.Round(
                            ((float)(_userPreTriggerFrames + _userPostTriggerFrames) / (float)Framerate), 
                            3);

            }
        }


        /// <summary>
        /// Actual recording lengths that will or were used in a recording.
        /// </summary>
        private UInt32 _actPostTriggerFrames;
        private UInt32 _actPreTriggerFrames; 
        private float _actPostTriggerSec;
        private float _actPreTriggerSec;

        /// <summary>
        /// Unlike the User setters, the Act frame setters drop the value in time mode instead of
        /// converting it, so in time mode actual lengths can only be entered through the Sec
        /// properties.
        /// </summary>
        public UInt32 ActPostTriggerFrames
        {
            set
            {
                if (!_recordingLengthAsTime)
                    _actPostTriggerFrames = value;
            }

            get
            {
                if (!_recordingLengthAsTime)
                    return _actPostTriggerFrames;
                else
                {
                    return (UInt32)(Math.Floor(_actPostTriggerSec * Framerate));
                }
            }
        }

        public UInt32 ActPreTriggerFrames
        {
            set
            {
                if (!_recordingLengthAsTime)
                    _actPreTriggerFrames = value;
            }

            get
            {
                if (!_recordingLengthAsTime)
                    return _actPreTriggerFrames;
                else
                {
                    return (UInt32)(Math.Floor(_actPreTriggerSec * Framerate));
                }
            }
        }

        /// <summary>
        /// Time mode floors ActTotalSec times Framerate once, so the total can exceed
        /// ActPreTriggerFrames plus ActPostTriggerFrames, as with the user totals.
        /// </summary>
        public UInt32 ActTotalFrames
        {
            get
            {
                if (!_recordingLengthAsTime)
                    return ActPreTriggerFrames + ActPostTriggerFrames;
                else
                {
                    return (UInt32)(Math.Floor(ActTotalSec * Framerate));
                }
            }
        }

        /// <summary>
        /// Stores only in time mode; in frame mode the getter derives seconds from the stored
        /// frames with three-decimal rounding.
        /// </summary>
        public float ActPostTriggerSec
        {
            set
            {
                if (_recordingLengthAsTime)
                    _actPostTriggerSec = value;
            }

            get
            {
                if (_recordingLengthAsTime)
                    return _actPostTriggerSec;
                else
                    return (float)Math.Round((float)_actPostTriggerFrames / Framerate, 3);
            }
        }

        public float ActPreTriggerSec
        {
            set
            {
                if (_recordingLengthAsTime)
                    _actPreTriggerSec = value;
            }

            get
            {
                if (_recordingLengthAsTime)
                    return _actPreTriggerSec;
                else
                    return (float)Math.Round((float)_actPreTriggerFrames / Framerate, 3);
            }
        }

        /// <summary>
        /// Time mode adds the two stored second values directly; frame mode divides the summed
        /// frames once and rounds to three decimals.
        /// </summary>
        public float ActTotalSec
        {
            get
            {
                if (_recordingLengthAsTime)
                    return ActPostTriggerSec + ActPreTriggerSec;
                else
                    return (float)Math.Round(
                            ((float)(_actPreTriggerFrames + _actPostTriggerFrames) / (float)Framerate),
                            3);
            }
        }

        #endregion



    }
}
