/*
 * Shared enums for hardware, sample rates, lighting, amplitude and display units, plots, storage
 * and acquisition devices, plus GetDescription, which turns any enum value into display text.
 * DataContract and EnumMember let DataContractSerializer carry these enums inside data contracts.
 * Where a member has a Description attribute, GetDescription returns that text instead of the
 * member name. Because an alias shares its number with another member, comparisons treat the two
 * as the same value, and a switch cannot list both an alias and its target as case labels.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Each member has an explicit number, so moving members around or adding later names leaves
    /// the integers of existing members unchanged.
    /// </summary>
    [DataContractAttribute]
    public enum HardwareType
    {
        /// <summary>
        /// GetDescription returns this text for the member. Members without a Description, such as
        /// ASSET_Eval and the other later names here, get their plain name instead.
        /// </summary>
        [Description("Iris CM1 Hardware")]
        [EnumMemberAttribute()]
        CM1 = 0,

        /// <summary>
        /// Numbers do not follow the digits in the names: CM3 is 1 and CM2 is 2. Code that converts
        /// integers must use these values, not the digit in the name.
        /// </summary>
        [Description("Iris CM3 Hardware")]
        [EnumMemberAttribute()]
        CM3 = 1,

        [Description("Iris CM2 Hardware")]
        [EnumMemberAttribute()]
        CM2 = 2,

        [Description("Iris Edge Hardware")]
        [EnumMemberAttribute()]
        Edge = 3,

        [Description("Spot Hardware")]
        [EnumMemberAttribute()]
        Spot = 4,

        [Description("Iris Edge with PanTilt Hardware")]
        [EnumMemberAttribute()]
        EdgePanTilt = 5,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMemberAttribute()]
        ASSET_Eval = 6,
        [EnumMemberAttribute()]
        MakoMRQE = 7,
        [EnumMemberAttribute()]
        Qmini = 8,
        [EnumMemberAttribute()]
        RapidFireHS = 9,
        [EnumMemberAttribute()]
        RedEye = 10,
        [EnumMemberAttribute()]
        S700Axis = 11,
        [EnumMemberAttribute()]
        HighlandRing = 12,
        [EnumMemberAttribute()]
        HighlandSurgFlex = 13,
    }

    /// <summary>
    /// Enumerator containing the various sample rates the sensor supports
    /// </summary>
    [DataContractAttribute]
    public enum SensorSampleRate
    {
        /// <summary>
        /// Each member's number is the rate in hertz, so (int)SensorSampleRate.Hz44100 gives 44100
        /// and can be used in arithmetic without a lookup table.
        /// </summary>
        [Description("48 kHz")]
        [EnumMemberAttribute()]
        Hz48000 = 48000,
        [Description("44.1 kHz")]
        [EnumMemberAttribute()]
        Hz44100 = 44100,
        [Description("32 kHz")]
        [EnumMemberAttribute()]
        Hz32000 = 32000,
        [Description("22.05 kHz")]
        [EnumMemberAttribute()]
        Hz22050 = 22050,
        [Description("16 kHz")]
        [EnumMemberAttribute()]
        Hz16000 = 16000,
        [Description("11.025 kHz")]
        [EnumMemberAttribute()]
        Hz11025 = 11025,
        [Description("8 kHz")]
        [EnumMemberAttribute()]
        Hz8000 = 8000,
        /// <summary>
        /// This is by far the lowest rate. Its description reads "10 Hz" rather than kHz, and
        /// GetDescription returns exactly that string.
        /// </summary>
        [Description("10 Hz")]
        [EnumMemberAttribute()]
        Hz10 = 10,
    }

    /// <summary>
    /// Enumerator for different light manufacturers
    /// </summary>
    [DataContractAttribute]
    public enum LightManufacturer
    {
        /// <summary>
        /// Aputure is 0, so default(LightManufacturer) is this member. The enum has no separate
        /// "none" value.
        /// </summary>
        [Description("Aputure")]
        [EnumMemberAttribute()]
        Aputure = 0,
        [Description("Godox")]
        [EnumMemberAttribute()]
        Godox = 1,
        [Description("SmartVision")]
        [EnumMemberAttribute()]
        SmartVision = 2
    }

    /// <summary>
    /// Enumerator for Lighting Modes. Determines if the LED Lights are off, on with a set brightness, or in set point mode. Motor's must be in Auto-Engaged to use Set Point mode.
    /// </summary>
    [DataContractAttribute]
    public enum LightingMode
    {
        /// <summary>
        /// Off is 0, so a default-initialized LightingMode means the lights are off.
        /// </summary>
        [Description("Off")]
        [EnumMemberAttribute()]
        Off = 0,
        [Description("Manual")]
        [EnumMemberAttribute()]
        Manual = 1,
        [Description("Set Point")]
        [EnumMemberAttribute()]
        SetPoint = 2
    }

    /// <summary>
    /// Enumerator defining the amplitude display unit to be used.
    /// </summary>
    [DataContractAttribute]
    public enum AmpDisplayUnit
    {
        /// <summary>
        /// None is 0, so default(AmpDisplayUnit) is None. NONE, NOTSET, Undefined, Unknown and
        /// Unspecified are the same value, and ToString on it yields only one of those names.
        /// </summary>
        [EnumMember()]
        None = 0,
        [EnumMember()]
        Mils = 1,
        [EnumMember()]
        Inches = 2,
        [EnumMember()]
        Feet = 3,
        [EnumMember()]
        Microns = 4,
        [EnumMember()]
        Millimeters = 5,
        [EnumMember()]
        Centimeters = 6,
        [EnumMember()]
        Meters = 7,
        [EnumMember()]
        InchesPerSec = 8,
        [EnumMember()]
        MillimetersPerSec = 9,
        [EnumMember()]
        Gs = 10,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember()]
        AUTO = Auto,
        /// <summary>
        /// AUTO above refers to Auto, which is declared after it; C# resolves such forward
        /// references, so both are 12. Acceleration (11) is a distinct value and is not an alias of
        /// Gs (10).
        /// </summary>
        [EnumMember()]
        Acceleration = 11,
        [EnumMember()]
        Auto = 12,
        [EnumMember()]
        Centimeter = Centimeters,
        [EnumMember()]
        Cm = Centimeters,
        [EnumMember()]
        DISPLAY_MM_PER_SEC = MillimetersPerSec,
        /// <summary>
        /// DefUnit and EU get numbers of their own, so they never compare equal to any physical
        /// unit listed above.
        /// </summary>
        [EnumMember()]
        DefUnit = 13,
        [EnumMember()]
        EU = 14,
        [EnumMember()]
        Foot = Feet,
        [EnumMember()]
        Ft = Feet,
        [EnumMember()]
        G = Gs,
        [EnumMember()]
        INCHES = Inches,
        /// <summary>
        /// The HIRES names (15, 22, 23) are separate values, not aliases. A check for Inches, Mils
        /// or Millimeters does not match INCHES_HIRES, MILS_HIRES or MM_HIRES.
        /// </summary>
        [EnumMember()]
        INCHES_HIRES = 15,
        [EnumMember()]
        IPS = InchesPerSec,
        [EnumMember()]
        Imperical_Feet = Feet,
        [EnumMember()]
        Imperical_Inches = Inches,
        [EnumMember()]
        In = Inches,
        [EnumMember()]
        Inch = Inches,
        [EnumMember()]
        InchPerSecond = InchesPerSec,
        /// <summary>
        /// KIPS, LENGTH_SEC, MAXPK, MICRORMS, MICROS and MILLISECS each take a new number, 16
        /// through 21 in turn.
        /// </summary>
        [EnumMember()]
        KIPS = 16,
        [EnumMember()]
        LENGTH_SEC = 17,
        [EnumMember()]
        M = Meters,
        [EnumMember()]
        MAXPK = 18,
        [EnumMember()]
        MICRORMS = 19,
        [EnumMember()]
        MICROS = 20,
        [EnumMember()]
        MILLISECS = 21,
        [EnumMember()]
        MILS = Mils,
        [EnumMember()]
        MILS_HIRES = 22,
        [EnumMember()]
        MM = Millimeters,
        [EnumMember()]
        MMPS = MillimetersPerSec,
        [EnumMember()]
        MM_HIRES = 23,
        [EnumMember()]
        MM_SEC = MillimetersPerSec,
        [EnumMember()]
        Meter = Meters,
        [EnumMember()]
        Metric_Centimeters = Centimeters,
        [EnumMember()]
        Micron = Microns,
        [EnumMember()]
        Mil = Mils,
        [EnumMember()]
        Millimeter = Millimeters,
        [EnumMember()]
        MillimeterPerSecond = MillimetersPerSec,
        [EnumMember()]
        Mm = Millimeters,
        [EnumMember()]
        NONE = None,
        [EnumMember()]
        NOTSET = None,
        /// <summary>
        /// PK2PK, POUNDS, Standard and Temperature take 24 to 27, continuing after MM_HIRES at 23.
        /// </summary>
        [EnumMember()]
        PK2PK = 24,
        [EnumMember()]
        POUNDS = 25,
        [EnumMember()]
        Standard = 26,
        [EnumMember()]
        Temperature = 27,
        [EnumMember()]
        Um = Microns,
        [EnumMember()]
        Undefined = None,
        [EnumMember()]
        Unknown = None,
        [EnumMember()]
        Unspecified = None,
        [EnumMember()]
        cm = Centimeters,
        [EnumMember()]
        dB = 28,
        [EnumMember()]
        ft = Feet,
        [EnumMember()]
        inch = Inches,
        [EnumMember()]
        m = Meters,
        [EnumMember()]
        mils = Mils,
        [EnumMember()]
        mm = Millimeters,
        [EnumMember()]
        um = Microns,
        /// <summary>
        /// 29 is the highest number in this enum. A new member needs 30 or more, or it becomes an
        /// alias of an existing member.
        /// </summary>
        [EnumMember()]
        um_per_sec_pk = 29,
    }

    /// <summary>
    /// Enumerator defining the sensor subtype. This will allow us to configure the UI and settings for the different H/W
    /// instances that use the sensor. An example would be the GeneralDynamic
    /// </summary>
    [DataContractAttribute]
    public enum SensorSubType
    {
        /// <summary>
        /// None is 0, so an unset subtype reads as None.
        /// </summary>
        [EnumMemberAttribute()]
        None = 0,
        [EnumMemberAttribute()]
        Accelerometer = 1,
        [EnumMemberAttribute()]
        GeneralDynamic = 2,
    }

    /// <summary>
    /// Represents acquisition warning conditions which are issued when
    /// the camera software knows the chosen parameters may result in reduced performance
    /// </summary>
    [DataContractAttribute]
    public enum CameraWarningCondition
    {
        /// <summary>
        /// The values are written in hex, but the enum has no Flags attribute. None (0) is the
        /// default.
        /// </summary>
        [EnumMemberAttribute()]
        None            = 0x00,
        [EnumMemberAttribute()]
        ReducedSpeed    = 0x01
    }

    /// <summary>
    /// Enumerator defining the sample rate unit.
    /// </summary>
    [DataContractAttribute]
    public enum AdaptiveTriggerUnitType
    {
        /// <summary>
        /// Absolute is 0, so a default-initialized unit type is Absolute, not Percent.
        /// </summary>
        [EnumMember()]
        Absolute = 0,
        [EnumMember()]
        Percent = 1,
    }

    /// <summary>
    /// Represents the type of external storage, eg local or network
    /// </summary>
    [DataContractAttribute]
    public enum ExternalStorageType
    {
        /// <summary>
        /// Members get implicit numbers 0, 1 and 2 from their position, so inserting a member
        /// before the end renumbers every member after it.
        /// </summary>
        [EnumMemberAttribute()]
        None,
        [EnumMemberAttribute()]
        LocalDrive,
        [EnumMemberAttribute()]
        NetworkShare
    }

    /// <summary>
    /// Implicit numbering makes Connected 0, so default(DriveStatus) is Connected.
    /// </summary>
    [DataContractAttribute]
    public enum DriveStatus
    {
        [EnumMemberAttribute()]
        Connected,
        [EnumMemberAttribute()]
        Disconnected
    }

    /// <summary>
    /// Raw and ExternalRaw share one description, as do MP4, ExternalMP4 and MP4EmailOnly.
    /// GetDescription therefore cannot tell those members apart, and only the enum values
    /// distinguish them.
    /// </summary>
    [DataContractAttribute]
    public enum FileType
    {
        [Description("QUAVIREX File")]
        [EnumMemberAttribute()]
        Raw,
        [Description("MP4 File")]
        [EnumMemberAttribute()]
        MP4,
        [Description("QUAVIREX File")]
        [EnumMemberAttribute()]
        ExternalRaw,
        [Description("MP4 File")]
        [EnumMemberAttribute()]
        ExternalMP4,
        [Description("MP4 File")]
        [EnumMemberAttribute()]
        MP4EmailOnly
    }

    /// <summary>
    /// Enumerator for value plot types
    /// </summary>
    [DataContractAttribute]
    public enum PlotType
    {
        /// <summary>
        /// Unspecified is 0, and the same value is also reachable as None and Unknown.
        /// </summary>
        [EnumMemberAttribute()]
        Unspecified = 0,
        [EnumMemberAttribute()]
        Waveform = 1,
        [EnumMemberAttribute()]
        Spectrum = 2,
        [EnumMemberAttribute()]
        Orbit = 3,
        [EnumMemberAttribute()]
        SpectrumAndWaveform = 4,
        [EnumMemberAttribute()]
        Transient = 5,
        [EnumMemberAttribute()]
        Path = 6,
        [EnumMemberAttribute()]
        Trend = 7,
        [EnumMemberAttribute()]
        SpectrumCascade = 8,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMemberAttribute()]
        Combined = 9,
        /// <summary>
        /// FREQ, RevPath, TransientModel and the two XT plots are new values 10 to 14. SPECTRUM is
        /// only another name for Spectrum (2).
        /// </summary>
        [EnumMemberAttribute()]
        FREQ = 10,
        [EnumMemberAttribute()]
        None = Unspecified,
        [EnumMemberAttribute()]
        RevPath = 11,
        [EnumMemberAttribute()]
        SPECTRUM = Spectrum,
        [EnumMemberAttribute()]
        TransientModel = 12,
        [EnumMemberAttribute()]
        Unknown = Unspecified,
        [EnumMemberAttribute()]
        XTCyclePlot = 13,
        [EnumMemberAttribute()]
        XTDiagnosticPlot = 14,
    }


    /// <summary>
    /// Enumerator for unit types
    /// </summary>
    [DataContractAttribute]
    public enum enAmplitudeUnits
    {
        /// <summary>
        /// The first five members take implicit numbers 0 to 4, and AC starts the explicit numbers
        /// at 5. Inserting a member among the first five would push Other to 5 and silently make it
        /// the same value as AC.
        /// </summary>
        [EnumMemberAttribute()]
        Displacement,
        [EnumMemberAttribute()]
        Velocity,
        [EnumMemberAttribute()]
        Acceleration,
        [EnumMemberAttribute()]
        RPM,
        [EnumMemberAttribute()]
        Other,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMemberAttribute()]
        AC = 5,
        [EnumMemberAttribute()]
        ACCELERATION = Acceleration,
        [EnumMemberAttribute()]
        AForce = 6,
        [EnumMemberAttribute()]
        AU = 7,
        [EnumMemberAttribute()]
        Accel = Acceleration,
        /// <summary>
        /// Acceleration_Gs (8), G (16) and Acceleration (2) are three different values. Only Gs is
        /// an alias, and it aliases G.
        /// </summary>
        [EnumMemberAttribute()]
        Acceleration_Gs = 8,
        [EnumMemberAttribute()]
        BaseUnit = 9,
        [EnumMemberAttribute()]
        Custom = 10,
        [EnumMemberAttribute()]
        DISPLACEMENT = Displacement,
        [EnumMemberAttribute()]
        Disp = Displacement,
        [EnumMemberAttribute()]
        Displ_mil = 11,
        [EnumMemberAttribute()]
        DisplacementPk2Pk = 12,
        [EnumMemberAttribute()]
        Dynamic = 13,
        [EnumMemberAttribute()]
        English = 14,
        [EnumMemberAttribute()]
        Extended = 15,
        [EnumMemberAttribute()]
        G = 16,
        [EnumMemberAttribute()]
        Gs = G,
        [EnumMemberAttribute()]
        IPS = 17,
        [EnumMemberAttribute()]
        InPerSec = 18,
        [EnumMemberAttribute()]
        Log_Amplitude_dB = 19,
        [EnumMemberAttribute()]
        MeterPerSecSq = 20,
        [EnumMemberAttribute()]
        Metric = 21,
        [EnumMemberAttribute()]
        MicroInch = 22,
        [EnumMemberAttribute()]
        MicroSecondsPkPk = 23,
        [EnumMemberAttribute()]
        Microns = 24,
        [EnumMemberAttribute()]
        Mils = 25,
        [EnumMemberAttribute()]
        NM = 26,
        [EnumMemberAttribute()]
        Peak = 27,
        [EnumMemberAttribute()]
        PhaseAngle = 28,
        [EnumMemberAttribute()]
        Radians = 29,
        [EnumMemberAttribute()]
        RefEU = 30,
        [EnumMemberAttribute()]
        TURNING_SPEED = RPM,
        /// <summary>
        /// UNKNOWN and Undefined refer forward to Unknown, which is 32, not 0.
        /// default(enAmplitudeUnits) is Displacement.
        /// </summary>
        [EnumMemberAttribute()]
        UNKNOWN = Unknown,
        [EnumMemberAttribute()]
        Un_Array_Acceleration = Acceleration,
        [EnumMemberAttribute()]
        Un_Array_Displacement = Displacement,
        [EnumMemberAttribute()]
        Un_Array_ROTA = 31,
        [EnumMemberAttribute()]
        Un_Array_RPM = RPM,
        [EnumMemberAttribute()]
        Un_Array_Velocity = Velocity,
        [EnumMemberAttribute()]
        Undefined = Unknown,
        [EnumMemberAttribute()]
        Unknown = 32,
        [EnumMemberAttribute()]
        VELOCITY = Velocity,
        [EnumMemberAttribute()]
        acc = Acceleration,
        [EnumMemberAttribute()]
        disp = Displacement,
        /// <summary>
        /// micrometerspersecond, milliinchespersecond and mm are new values 33 to 35. They are not
        /// aliases of Velocity or of any length unit.
        /// </summary>
        [EnumMemberAttribute()]
        micrometerspersecond = 33,
        [EnumMemberAttribute()]
        milliinchespersecond = 34,
        [EnumMemberAttribute()]
        mm = 35,
        [EnumMemberAttribute()]
        rpm = RPM,
        [EnumMemberAttribute()]
        vel = Velocity,
    }

    [DataContractAttribute]
    public enum enAlarmEvalParamType
    {
        /// <summary>
        /// Implicit numbering gives All 0 through PipingEI3160 3, and Flow continues at 4.
        /// Inserting a member among the first four would move PipingEI3160 to 4 and make it equal
        /// to Flow. EvaluateAll and WaveformPeak are aliases of All and WfrmMaxPk.
        /// </summary>
        [EnumMemberAttribute()]
        All,
        [EnumMemberAttribute()]
        SpecOverall,
        [EnumMemberAttribute()]
        WfrmMaxPk,
        [EnumMemberAttribute()]
        PipingEI3160,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMemberAttribute()]
        EvaluateAll = All,
        [EnumMemberAttribute()]
        Flow = 4,
        [EnumMemberAttribute()]
        SpectrumPeak = 5,
        [EnumMemberAttribute()]
        UseFileValues = 6,
        [EnumMemberAttribute()]
        WaveformPeak = WfrmMaxPk,
    }
    
    [DataContractAttribute]
    public enum enAcquisitionDevice
    {
        /// <summary>
        /// Unknown is 0 and is the default; None and UNKNOWN share that value.
        /// </summary>
        [EnumMemberAttribute()]
        Unknown = 0,
        [EnumMemberAttribute()]
        Iris_M = 1,
        [EnumMemberAttribute()]
        Iris_MX = 2,
        [EnumMemberAttribute()]
        Iris_PX = 3,
        [EnumMemberAttribute()]
        Iris_HX = 4,
        [EnumMemberAttribute()]
        Iris_CM = 5,
        [EnumMemberAttribute()]
        CableView = 6,
        [EnumMemberAttribute()]
        Iris_M_Color = 7,
        [EnumMemberAttribute()]
        Modal_M = 8,
        [EnumMemberAttribute()]
        Spot = 9,
        [EnumMemberAttribute()]
        Import = 10,
        [EnumMemberAttribute()]
        Edge = 11,
        [EnumMemberAttribute()]
        EdgePanTilt = 12,
        /// <summary>
        /// Iris_HS_MXrpl (13) and Iris_HS (15) are different values, so a test for one does not
        /// match the other.
        /// </summary>
        [EnumMemberAttribute()]
        Iris_HS_MXrpl = 13,
        [EnumMemberAttribute()]
        Modal_MX = 14,
        [EnumMemberAttribute()]
        Iris_HS = 15,
        [EnumMemberAttribute()]
        Iris_MA = 16,
        [EnumMemberAttribute()]
        Modal_MA = 17,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMemberAttribute()]
        Apex = 18,
        [EnumMemberAttribute()]
        Atlas = 19,
        [EnumMemberAttribute()]
        DT9847_DE_ZEMIC = 20,
        [EnumMemberAttribute()]
        ENUM_ACQDEV_CPP = 21,
        [EnumMemberAttribute()]
        FastecHS = 22,
        [EnumMemberAttribute()]
        FastecModal = 23,
        [EnumMemberAttribute()]
        FastecTS = 24,
        [EnumMemberAttribute()]
        Gemini = 25,
        [EnumMemberAttribute()]
        GenericCamera = 26,
        /// <summary>
        /// The names without an underscore, such as IrisCM and IrisM, are aliases of the
        /// underscored members and compare equal to them.
        /// </summary>
        [EnumMemberAttribute()]
        IrisCM = Iris_CM,
        [EnumMemberAttribute()]
        IrisM = Iris_M,
        [EnumMemberAttribute()]
        IrisMA = Iris_MA,
        /// <summary>
        /// IrisMCM has its own number, 27, and is not an alias of Iris_M or Iris_CM.
        /// </summary>
        [EnumMemberAttribute()]
        IrisMCM = 27,
        [EnumMemberAttribute()]
        IrisMX = Iris_MX,
        [EnumMemberAttribute()]
        LongTerm = 28,
        [EnumMemberAttribute()]
        LowSpeed = 29,
        [EnumMemberAttribute()]
        ModalM = Modal_M,
        [EnumMemberAttribute()]
        ModalMA = Modal_MA,
        [EnumMemberAttribute()]
        ModalMX = Modal_MX,
        [EnumMemberAttribute()]
        NI_9230_4CH_DE_ZEMIC = 30,
        [EnumMemberAttribute()]
        NI_9234_PLATE_ZEMIC = 31,
        [EnumMemberAttribute()]
        None = Unknown,
        [EnumMemberAttribute()]
        PhantomMiroDevice = 32,
        [EnumMemberAttribute()]
        PhotronDevice = 33,
        [EnumMemberAttribute()]
        PolarisumEVT = 34,
        [EnumMemberAttribute()]
        Rhythm = 35,
        [EnumMemberAttribute()]
        Simulcap_Color = 36,
        [EnumMemberAttribute()]
        UNKNOWN = Unknown,

    }
}

namespace QUAVIREX.Common.ComplexTriggers
{
    /// <summary>
    /// This class lives in the ComplexTriggers namespace, so callers must import that namespace to
    /// call GetDescription as an extension method.
    /// </summary>
    public static class MyEnumExtensions
    {
        /// <summary>
        /// Returns the Description text on the field named by val.ToString(), or that name when the
        /// field has no Description. For example, SensorSampleRate.Hz44100 gives "44.1 kHz" and
        /// PlotType.Waveform gives "Waveform".
        /// </summary>
        public static string GetDescription(this System.Enum val)
        {
            // The field is looked up by the name ToString returns, so val must be a named member.
            // When several names share a value, ToString yields only one of them, and the
            // attributes come from that name's field.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
            {
                // With no Description on the field, the member name itself is the display text.
                return val.ToString();
            }
            else
            {
                // Only the first attribute in the array is read, and its Description is returned
                // as written.
                return attributes[0].Description;
            }
        }
    }
}
