using QUAVIREX.Common.ComplexTriggers;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Enumerator for stabilization method, default is 2D
    /// </summary>
    [DataContractAttribute]
    public enum StabilizationMethod
    {
        /// <summary>
        /// TwoDimensional is 0, so an unset field is 2D.
        /// </summary>
        [Description("Two-Dimensional (2D)")]
        [EnumMemberAttribute()]
        TwoDimensional = 0,
        [Description("Three-Dimensional (3D)")]
        [EnumMemberAttribute()]
        ThreeDimensional = 1
    }

    /// <summary>
    /// Holds common and unique Iris constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Standard gravity in m/s². A mil is a thousandth of an inch, so 1 in = 1000 mils, 1 ft =
        /// 12000 mils and 1 m ≈ 39370.08 mils. Paired factors below are reciprocals of each other.
        /// </summary>
        public const double Gravity = 9.80665;
        ///<summary>
        /// Coefficient to convert MB to bytes, using the binary 2^20 convention.
        ///</summary>
        public const long MbToBytes = 1024 * 1024; // Binary convention
        /// <summary>
        /// Coefficient to convert inches to meters.
        /// </summary>
        public const double InchesToMeters = 0.0254;
        /// <summary>
        /// Coefficient to convert meters to inches.
        /// </summary>
        public const double MetersToInches = 39.37007874015748;

        /// <summary>
        /// Coefficient to convert feet to meters.
        /// </summary>
        public const double FeetToMeters = 0.30479999999999996;
        /// <summary>
        /// Coefficient to convert meters to feet.
        /// </summary>
        public const double MetersToFeet = 3.280839895013124;
        /// <summary>
        /// Coefficient to convert feet to mils.
        /// </summary>
        public const double MilsPerFoot = 12000.0;
        /// <summary>
        /// Coefficient to convert meters to mils.
        /// </summary>
        public const double MilsPerMeter = 39370.07874015748;

        /// <summary>
        /// All frequencies considered signal in the SHaft algorithm
        /// </summary>
        public const int SpectHannMinLine = 2;
        /// <summary>
        /// Minimum number of waveform points required for it to be considered valid for spectrum
        /// </summary>
        public const int MinimumWaveformLengthForSpectrum = 64;

        /// <summary>
        /// Peak-to-peak conversion factor for waveform data
        /// </summary>
        public const float FactorPkPk = 2.0f;

        /// <summary>
        /// Peak conversion factor for waveform data
        /// </summary>
        public const float FactorPk = 1.0f;

        /// <summary>
        /// RMS conversion factor for waveform data.
        /// </summary>
        public const float FactorRms = 0.7071f;

        /// <summary>
        /// Coefficient to convert mils to microns
        /// </summary>
        public const double MilsToMicrons = 25.4;
        /// <summary>
        /// Coefficient to convert mils to millimeters
        /// </summary>
        public const double MilsToMillimeters = 0.0254;
        /// <summary>
        /// Coefficient to convert mils to centimeters
        /// </summary>
        public const double MilsToCentimeters = 0.00254;
        /// <summary>
        /// Coefficient to convert mils to meters
        /// </summary>
        public const double MilsToMeters = 0.0000254;
        /// <summary>
        /// Coefficient to convert mils to inches
        /// </summary>
        public const double MilsToInches = 0.001;
        /// <summary>
        /// Coefficient to convert mils to feet
        /// </summary>
        public const double MilsToFeet = 1.0 / 12000.0;

        /// <summary>
        /// Coefficient to convert microns to mils
        /// </summary>
        public const double MicronsToMils = 1.0 / 25.4;
        /// <summary>
        /// Coefficient to convert millimeters to mils
        /// </summary>
        public const double MillimetersToMils = 1.0 / 0.0254;
        /// <summary>
        /// Coefficient to convert centimeters to mils
        /// </summary>
        public const double CentimetersToMils = 393.70078740157476;
        /// <summary>
        /// Coefficient to convert meters to mils
        /// </summary>
        public const double MetersToMils = 1.0 / 0.0000254;
        /// <summary>
        /// Coefficient to convert inches to mils
        /// </summary>
        public const double InchesToMils = 1000.0;
        /// <summary>
        /// Coefficient to convert feet to mils
        /// </summary>
        public const double FeetToMils = 12000.0;

        /// <summary>
        /// Coefficient to convert in/sec to mm/sec
        /// </summary>
        public const double InPerSecToMmPerSec = 25.4;
        /// <summary>
        /// Coefficient to convert mm/sec to in/sec
        /// </summary>
        public const double MmPerSecToInPerSec = 1.0 / 25.4;

        /// <summary>
        /// Energy correction factor for windows hanning
        /// </summary>
        public const double HanningEnergyCorrectionFactor = 0.816496580927726;

        /// <summary>
        /// Regex for email validation
        /// From SO10182827
        /// </summary>
        public const string EmailValidationRegexString = "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-0-9a-z]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$";

        /// <summary>
        /// Export Resolution default values
        /// </summary>
        public const int Export_Width_FHD = 1920;
        /// <summary>
        /// All three export sizes are 16:9: 1920×1080, 1280×720 and 640×360.
        /// </summary>
        public const int Export_Height_FHD = 1080;
        public const int Export_Width_HD = 1280;
        public const int Export_Height_HD = 720;
        public const int Export_Width_SD = 640;
        public const int Export_Height_SD = 360;

        /// <summary>
        /// Export Bitrate default values
        /// </summary>
        public const int Export_Bitrate_High = 25000000;
        /// <summary>
        /// Each step down is roughly a quarter of the one above: 25000000, 6000000, 1500000.
        /// </summary>
        public const int Export_Bitrate_Medium = 6000000;
        public const int Export_Bitrate_Low = 1500000;

        /// <summary>
        /// A Hann window halves the mean amplitude of a tone, so multiplying by 2 restores peak
        /// amplitude.
        /// </summary>
        public const float Hanning_Correction = 2.0f;

        public const string MODEL_ORYX = "Oryx";
        public const string MODEL_GRASSHOPPER_23S6M = "23S6M";
        public const string MODEL_GRASSHOPPER_32S4M = "32S4M";
        public const string MODEL_GRASSHOPPER_23S6C = "23S6C";
        public const string MODEL_BLACKFLY_32S4M = "BFS-U3-32S4M-BD";
        public const string MODEL_BLACKFLY_16S2M = "BFS-U3-16S2M-BD";

        public const string MODEL_PIXELINK_D753MU_AF16 = "PL-D753MU-AF16";
        public const string MODEL_PIXELINK_D753MU_BL_AF = "PL-D753MU-BL-AF";
        public const string MODEL_PIXELINK_D753MU_T = "PL-D753MU-T";
        public const string MODEL_PIXELINK_X957MG_BL = "PL-X957MG-BL";
        public const string MODEL_MX = "IL5QM8";
        public const string MODEL_HS = "HS5";
        public const string MODEL_BASLER_ACE2_5GIGE = "a2A1920-165g5m";

        /// <summary>
        /// The 23S6M and 23S6C models share the same 1920×1200 maximum.
        /// </summary>
        public const int MAX_WIDTH_23S6M = 1920;
        public const int MAX_HEIGHT_23S6M = 1200;

        public const int MAX_WIDTH_32S4M = 2048;
        public const int MAX_HEIGHT_32S4M = 1536;
        public const int MAX_WIDTH_23S6C = 1920;
        public const int MAX_HEIGHT_23S6C = 1200;

        public const int MAX_WIDTH_ORYX = 2448;
        public const int MAX_HEIGHT_ORYX = 2048;

        public const int MAX_WIDTH_MX = 2560;
        public const int MAX_HEIGHT_MX = 2048;

        /// <summary>
        /// Exactly half of 2560×2048 on each axis.
        /// </summary>
        public const int MAX_WIDTH_MX_BINNING_ENABLED = 1280;
        public const int MAX_HEIGHT_MX_BINNING_ENABLED = 1024;

        /// <summary>
        /// Same width as the Basler ace2 model, but a different height (1464 vs 1216).
        /// </summary>
        public const int MAX_WIDTH_PIXELINK = 1936;
        public const int MAX_HEIGHT_PIXELINK = 1464;

        public const int MAX_WIDTH_PIXELINK_X957MG = 3216;
        public const int MAX_HEIGHT_PIXELINK_X957MG = 2200;

        public const int MAX_WIDTH_BASLER_ACE2_5GIGE = 1936;
        public const int MAX_HEIGHT_BASLER_ACE2_5GIGE = 1216;

        /// <summary>
        /// Includes the leading dot, so it is appended directly to a base name.
        /// </summary>
        public const string WaveformTimesFileExtension = ".vwt";

        // _____________________________ SPECTRUM ____________________________________________________
        public const double Spec_AccelGsToDispMils = 9.780e3;
        /// <summary>
        /// 9.780e3 ≈ 386.09·1000/(2π)² and 6.14e1 ≈ 386.09/(2π). These are the displacement in mils
        /// and velocity in in/s of a 1 g sine at 1 Hz. For a sine of frequency f, displacement
        /// scales by 1/f² and velocity by 1/f.
        /// </summary>
        public const double Spec_AccelGsToVelInPerSec = 6.14e1;
        public const double Spec_DispMilsToAccelGs = 1.020e-4;
        /// <summary>
        /// A 1 mil sine at 1 Hz peaks at 2π mils/s, which is 0.00628 in/s.
        /// </summary>
        public const double Spec_DispMilsToVelInPerSec = 6.280e-3;
        /// <summary>
        /// 9.80665 / 0.0254 ≈ 386.09 in/s², the same gravity as Gravity above.
        /// </summary>
        public const double GravitationalConstantInPerSec = 386.09;
        public const double NewtonToLbf = 0.224809; //real 0.2248089431
        public const double LbfToNewton = 1.0 / NewtonToLbf; //real 4.4482216153
    }

    /// <summary>
    /// Enumerator constants for Iris return results
    /// </summary>
    [DataContractAttribute]
    public enum Result
    {
        /// <summary>
        /// Success is 0, so default(Result) reads as success. Error is 2, not 1.
        /// </summary>
        [EnumMemberAttribute()]
        Success = 0, // SUCCESS_RET
        [EnumMemberAttribute()]
        Canceled = 1,
        [EnumMemberAttribute()]
        Error = 2, // FAIL_RET
        [EnumMemberAttribute()]
        Abort = 3,
        [EnumMemberAttribute()]
        Retry = 4,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMemberAttribute()]
        ABORTED = Abort,
        [EnumMemberAttribute()]
        Aborted = Abort,
        [EnumMemberAttribute()]
        CANCELED = Canceled,
        [EnumMemberAttribute()]
        Cancel = Canceled,
        [EnumMemberAttribute()]
        Cancelled = Canceled,
        [EnumMemberAttribute()]
        ERROR = Error,
        [EnumMemberAttribute()]
        FAILURE = Error,
        [EnumMemberAttribute()]
        Failure = Error,
        [EnumMemberAttribute()]
        Invalid = 5,
        [EnumMemberAttribute()]
        OK = Success,
        [EnumMemberAttribute()]
        Ok = Success,
        [EnumMemberAttribute()]
        OperationCancelled = Canceled,
        [EnumMemberAttribute()]
        SUCCESS = Success,
        [EnumMemberAttribute()]
        Successful = Success,
        [EnumMemberAttribute()]
        cancel = Canceled,
        [EnumMemberAttribute()]
        error = Error,
        [EnumMemberAttribute()]
        ok = Success,
    }

    /// <summary>
    /// Mode for acquisition, e.g. standard, trigger or shaft
    /// </summary>
    [DataContractAttribute]
    public enum AcquisitionType
    {
        /// <summary>
        /// Standard is 0 and LongTerm is 1. These values do not match enAcquisitionType, where
        /// LongTerm is 11.
        /// </summary>
        [EnumMemberAttribute()]
        Standard,
        [EnumMemberAttribute()]
        LongTerm,
        // names that callers use: an alias shares its member's value, the others have their own;
        // 018's Configure pane maps its acquisition-type items to SINGLE 1 and Stereo 2 (index + 1),
        // and shows UNKNOWN (0) as no selection
        [EnumMemberAttribute()]
        AI = 3,
        [EnumMemberAttribute()]
        Geometry = 4,
        [EnumMemberAttribute()]
        MonoCam = SINGLE,
        [EnumMemberAttribute()]
        Operational = 5,
        [EnumMemberAttribute()]
        SINGLE = 1,
        [EnumMemberAttribute()]
        STEREO = Stereo,
        [EnumMemberAttribute()]
        Stereo = 2,
        [EnumMemberAttribute()]
        StereoCam = Stereo,
        [EnumMemberAttribute()]
        TypeStereo = Stereo,
        [EnumMemberAttribute()]
        UNKNOWN = 0,
    }

    /// <summary>
    /// Enumerator defining the various Edge Pan/Tilt modes of the cycle settings.
    /// </summary>
    [DataContractAttribute]
    public enum EdgePanTiltMode
    {
        [Description("Cycle between evaluating Edge triggers on an interval")]
        [EnumMemberAttribute()]
        Cyclical = 1,
        [Description("Constantly evaluate Edge triggers")]
        [EnumMemberAttribute()]
        Fixed = 2, //No longer supported
        /// <summary>
        /// Declaration order does not set values; Unknown is 0 and is the default.
        /// </summary>
        [Description("Mode not defined")]
        [EnumMemberAttribute()]
        Unknown = 0,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMemberAttribute()]
        EdgeAsInAndOutTrigger = 3,
        [EnumMemberAttribute()]
        EdgeAsPanTiltTrigger = 4,
        [EnumMemberAttribute()]
        NotApplicable = 5,
        [EnumMemberAttribute()]
        PanTilt = 6,
        [EnumMemberAttribute()]
        VirtualSensor = 7,

    }

    /// <summary>
    /// Enumerator for the type of pan tilt devices
    /// </summary>
    [DataContractAttribute]
    public enum PanTiltDeviceType
    {
        /// <summary>
        /// Implicit values; Unknown is 0 and is the default.
        /// </summary>
        [EnumMemberAttribute()]
        Unknown,
        [EnumMemberAttribute()]
        Flir,
        [EnumMemberAttribute()]
        Dynamixel,
        [EnumMemberAttribute()]
        PelcoD
    }

    /// <summary>
    /// Enumerator for the type of peripherals
    /// </summary>
    [DataContractAttribute]
    public enum PeripheralType
    {
        [EnumMemberAttribute()]
        Unknown,
        [EnumMemberAttribute()]
        Lens,
        [EnumMemberAttribute()]
        PanTilt,
        [EnumMemberAttribute()]
        ExternalTrigger
    }

    /// <summary>
    /// The types of Spots Iris supports
    /// </summary>
    [DataContractAttribute]
    public enum SpotMode
    {
        /// <summary>
        /// Unknown is 0, so an unset field reads as Unknown.
        /// </summary>
        [EnumMemberAttribute()]
        Unknown = 0,
        [EnumMemberAttribute()]
        Interactive = 1,
        [EnumMemberAttribute()]
        Autonomous = 2,
        [EnumMemberAttribute()]
        OnDemand = 3
    }

    /// <summary>
    /// The types of Spots QUAVIREX Software supports
    /// </summary>
    [DataContractAttribute]
    public enum SpotActionVersion
    {
        [Description("Type not defined")]
        [EnumMemberAttribute()]
        Unknown = 0,
        [Description("V1 of spot actions with two tablet workflow up until 3.7.1")]
        [EnumMemberAttribute()]
        V1 = 1,
        [Description("V2 of spot actions with single spot tablet workflow after 3.7.1")]
        [EnumMemberAttribute()]
        V2 = 2
    }

    public enum enAmplificationMode
    {
        /// <summary>
        /// FullBasis is 0 and is the default.
        /// </summary>
        FullBasis,
        Transient
    }

    /// <summary>
    /// Indentifes the calculate value type for the ModeShape Range
    /// This pertains to the GetCalculatedValue server call,
    /// with this ENUM determining how the calculation should be done
    /// </summary>
    [DataContractAttribute]
    public enum SpeedCalcType
    {
        /// <summary>
        /// Unknown is -1, so default(SpeedCalcType) is UserEstimate, not Unknown.
        /// </summary>
        Unknown = -1,
        UserEstimate = 0,   // used only if no other option available
        Low = 1,            // From low shutter speed capture
        High = 2,           // From high shutter speed capture
    }

    public enum CameraFeedState
    {
        /// <summary>
        /// Unknown is 0 and is the default.
        /// </summary>
        Unknown,
        Idle,
        Arm,    // AKA "Ready"
        Trigger,    // AKA "Record";
        Review,
        Download,
        // names that callers use: an alias shares its member's value, the others have their own
        Disconnected = 6,
        Live = 7,
        Playback = 8,
        Record = Recording,
        Recording = 9,
        SnapshotInactive = Playback,
        SnapshotPostTrigger = Record,
        SnapshotPreTrigger = Arm,
    }

    /// <summary>
    /// Identifies the state of a progress. 
    /// </summary>
    public enum ProgressType
    {
        Recording,
        Downloading
    }

    public enum DownloadCompleteState
    {
        Success,
        Cancel,
        Abort,
        // names that callers use: an alias shares its member's value, the others have their own
        Aborted = Abort,
        Cancelled = Cancel,
        Failed = 3,
    }

    public interface IAppSettingsTransAmpWarn
    {
        bool DispTransAmplPbSpeedWarn { get; set; }
    }

    /// <summary>
    /// Playback actions for recorded video
    /// </summary>
    public enum PlaybackAction
    {
        PlayForward,
        PlayReverse,
        PlayPause,
        // names that callers use: an alias shares its member's value, the others have their own
        Continuous = 3,
        Pause = PlayPause,
    }

    /// <summary>
    /// Orientation of a region of interest
    /// </summary>
    [DataContractAttribute]
    public enum ROIOrientation
    {
        [Description("None")]
        [EnumMemberAttribute()]
        None = 0,
        [Description("X")]
        [EnumMemberAttribute()]
        X = 1,
        [Description("Y")]
        [EnumMemberAttribute()]
        Y = 2,
        /// <summary>
        /// Both is 3, which equals X | Y numerically. Z is 4, and a combination with Z is not a
        /// defined member.
        /// </summary>
        [Description("X & Y")]
        [EnumMemberAttribute()]
        Both = 3,
        [Description("Z")]
        [EnumMemberAttribute()]
        Z = 4,
        // names that callers use: an alias shares its member's value, the others have their own
        [Description("X")]
        [EnumMemberAttribute()]
        Horizontal = X,
        [EnumMemberAttribute()]
        Normal = 5,
        [EnumMemberAttribute()]
        Straight = 6,
        [Description("None")]
        [EnumMemberAttribute()]
        Undefined = None,
        [Description("Y")]
        [EnumMemberAttribute()]
        Vertical = Y,
    }
}
