/*
 * Enums for a camera's control state, the recording type the camera reports, the acquisition mode,
 * and a sorting category for recordings, each marked for DataContractSerializer.
 * enAcquisitionState carries Description text that GetDescription, imported here from
 * ComplexTriggers, returns for display. Each enum numbers its members independently, so a name
 * such as ShaftInsp or Trigger has a different integer in enAcquisitionType than in
 * enAcquisitionCategory. Casting one enum to the other by integer therefore pairs unrelated names.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

using QUAVIREX.Common.ComplexTriggers;


namespace QUAVIREX.Common
{
    /// <summary>
    /// Enumerator defining the various control states of the Iris Camera.
    /// </summary>
    [DataContractAttribute]
    public enum enAcquisitionState
    {
        /// <summary>
        /// Ready is 0, so a default state is Ready. ACQ_STATE_PROJCONFIGURING shares this value and
        /// cannot be told apart from Ready.
        /// </summary>
        [Description("Ready")]
        [EnumMemberAttribute()]
        Ready = 0,
        [Description("Focus")]
        [EnumMemberAttribute()]
        Focus = 1,
        [Description("Recording")]
        [EnumMemberAttribute()]
        Recording = 2,
        [Description("Writing")]
        [EnumMemberAttribute()]
        Writing = 3,
        [Description("Playback")]
        [EnumMemberAttribute()]
        Playback = 4,
        [Description("Downloading")]
        [EnumMemberAttribute()]
        Downloading = 5,
        /// <summary>
        /// NotInitialized is the same value, so a state set to NotInitialized compares equal to
        /// Disconnected.
        /// </summary>
        [Description("Disconnected")]
        [EnumMemberAttribute()]
        Disconnected = 6,
        [Description("Armed")]
        [EnumMemberAttribute()]
        Armed = 7,
        [Description("TimerDelay")]
        [EnumMemberAttribute()]
        TimerDelay = 8,
        /// <summary>
        /// The description drops the leading x, so GetDescription shows "PB_Wait" while the member
        /// name is "xPB_Wait".
        /// </summary>
        [Description("PB_Wait")]
        [EnumMemberAttribute()]
        xPB_Wait = 9,
        [Description("FanStop")]
        [EnumMemberAttribute()]
        FanStop = 10,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMemberAttribute()]
        ACQ_STATE_PROJCONFIGURING = Ready,
        [EnumMemberAttribute()]
        NotInitialized = Disconnected,
    }

    /// <summary>
    /// Enumerator defining the various acquisition types. This enum defines the type of recording as understood by the ILC, not the type
    /// of acquisition requested by the end user. For example, a user can request a LongTerm acquisition, but if the requetsed settings are such
    /// that ILC considers it to be a ShaftInsp, then ILC will report the recording as ShaftInsp."
    /// </summary>
    [DataContractAttribute]
    public enum enAcquisitionType
    {
        /// <summary>
        /// NumFrames is 0, so default(enAcquisitionType) is NumFrames, not UNKNOWN.
        /// </summary>
        [EnumMemberAttribute()]
        NumFrames = 0,
        [EnumMemberAttribute()]
        Time = 1,
        /// <summary>
        /// The NO_LONGER_USED members keep their numbers (2, 3, 5, 6, 8), so the members still in
        /// use keep their values.
        /// </summary>
        [EnumMemberAttribute()]
        ShaftInsp_Low_NO_LONGER_USED = 2,
        [EnumMemberAttribute()]
        ShaftInsp_Medium_NO_LONGER_USED = 3,
        [EnumMemberAttribute()]
        ShaftInsp = 4,
        [EnumMemberAttribute()]
        HighResTmprl_Low_NO_LONGER_USED = 5,
        [EnumMemberAttribute()]
        HighResTmprl_Medium_NO_LONGER_USED = 6,
        [EnumMemberAttribute()]
        HighResTmprl = 7,
        [EnumMemberAttribute()]
        Strobe_NO_LONGER_USED = 8,
        /// <summary>
        /// ENUM_ACQTYPE_TRIGGER and Triggered are aliases of this value, 9.
        /// </summary>
        [EnumMemberAttribute()]
        Trigger = 9,
        [EnumMemberAttribute()]
        Fabricated = 10,
        [EnumMemberAttribute()]
        LongTerm = 11,
        [EnumMemberAttribute()]
        ExtFrameSync = 12,
        [EnumMemberAttribute()]
        SingleFrame = 13,
        /// <summary>
        /// STEREO_65, Stereo3D and StereoMEA all alias Stereo (14), and STEREO_165 aliases
        /// Stereo_Tmprl (68). StereoFabricated, Stereo3DHiDef and StereoHDR3 are separate values.
        /// </summary>
        [EnumMemberAttribute()]
        Stereo = 14,
        [EnumMemberAttribute()]
        StereoFabricated = 15,
        [EnumMemberAttribute()]
        Timer = 16,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMemberAttribute()]
        Compression = 17,
        [EnumMemberAttribute()]
        Delay = 18,
        [EnumMemberAttribute()]
        EFSAlternateExposure = 19,
        [EnumMemberAttribute()]
        EFSClosedLoopPhase = 20,
        [EnumMemberAttribute()]
        ENUM_ACQTYPE_TRIGGER = Trigger,
        [EnumMemberAttribute()]
        EdgeShaft = 21,
        [EnumMemberAttribute()]
        EdgeTmprl = 22,
        [EnumMemberAttribute()]
        Enhanced = 23,
        [EnumMemberAttribute()]
        ExternalFrameSync = ExtFrameSync,
        [EnumMemberAttribute()]
        FabricShaft = 24,
        [EnumMemberAttribute()]
        FabricTmprl = 25,
        [EnumMemberAttribute()]
        FilteredTriggered = 26,
        [EnumMemberAttribute()]
        FreeRunning = 27,
        [EnumMemberAttribute()]
        Full3 = 28,
        [EnumMemberAttribute()]
        HDR3 = 29,
        [EnumMemberAttribute()]
        HiDef = 30,
        [EnumMemberAttribute()]
        HiResInspectionTmprl = 31,
        [EnumMemberAttribute()]
        HighDensity = 32,
        [EnumMemberAttribute()]
        HighDensity120 = 33,
        [EnumMemberAttribute()]
        HighDensity180 = 34,
        [EnumMemberAttribute()]
        HighDensityStrobe = 35,
        [EnumMemberAttribute()]
        HighResInspectionShaft = 36,
        [EnumMemberAttribute()]
        HighSpeed = 37,
        [EnumMemberAttribute()]
        ImpactHammer_MODAL = 38,
        [EnumMemberAttribute()]
        MA_HIGHSPEED = 39,
        [EnumMemberAttribute()]
        MODAL = 40,
        [EnumMemberAttribute()]
        MechanicalSetup = 41,
        [EnumMemberAttribute()]
        ModalTrigger = 42,
        [EnumMemberAttribute()]
        Monocular = 43,
        [EnumMemberAttribute()]
        NonSegmented = 44,
        [EnumMemberAttribute()]
        OnOrder = 45,
        [EnumMemberAttribute()]
        Phantom7_45x32_TN_SDK = 46,
        [EnumMemberAttribute()]
        PreTrigger = 47,
        [EnumMemberAttribute()]
        Preview = 48,
        [EnumMemberAttribute()]
        RawData = 49,
        [EnumMemberAttribute()]
        Reflex = 50,
        [EnumMemberAttribute()]
        Regular = 51,
        [EnumMemberAttribute()]
        Running = 52,
        [EnumMemberAttribute()]
        STEREO_165 = Stereo_Tmprl,
        [EnumMemberAttribute()]
        STEREO_65 = Stereo,
        [EnumMemberAttribute()]
        ShaftContinuous = 55,
        [EnumMemberAttribute()]
        ShaftMomentary = 56,
        [EnumMemberAttribute()]
        ShaftMomentaryPha = 57,
        [EnumMemberAttribute()]
        ShaftStrobe120 = 58,
        [EnumMemberAttribute()]
        ShaftStrobe180 = 59,
        [EnumMemberAttribute()]
        ShaftStrobe60 = 60,
        [EnumMemberAttribute()]
        SlowMotion = 61,
        [EnumMemberAttribute()]
        SoundFiles = 62,
        [EnumMemberAttribute()]
        Standard = 63,
        [EnumMemberAttribute()]
        StandardGigE = 64,
        [EnumMemberAttribute()]
        Stereo3D = Stereo,
        [EnumMemberAttribute()]
        Stereo3DHiDef = 65,
        [EnumMemberAttribute()]
        StereoHDR3 = 66,
        [EnumMemberAttribute()]
        StereoMEA = Stereo,
        [EnumMemberAttribute()]
        Stereo_Tmprl = 68,
        [EnumMemberAttribute()]
        Triggered = Trigger,
        /// <summary>
        /// UNKNOWN has its own number, 69, rather than 0.
        /// </summary>
        [EnumMemberAttribute()]
        UNKNOWN = 69,
        [EnumMemberAttribute()]
        Variable = 70,
        [EnumMemberAttribute()]
        array = 71,
        [EnumMemberAttribute()]
        dynCompSetup = 72,
        [EnumMemberAttribute()]
        ledeV2 = 73,
        [EnumMemberAttribute()]
        pulser_receiver_v2 = 74,
        [EnumMemberAttribute()]
        tofd = 75,
    }

    /// <summary>
    /// Enumerator defining the various acquisition modes of the Iris Camera.
    /// </summary>
    [DataContractAttribute]
    public enum enAcquisitionMode
    {
        /// <summary>
        /// MotionAmplification is 0 and is the default. NORMAL is an alias of Normal (5) even
        /// though it is declared first.
        /// </summary>
        [EnumMemberAttribute()]
        MotionAmplification = 0,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMemberAttribute()]
        ENUM_ACQMODE_PHANTOM = 1,
        [EnumMemberAttribute()]
        FreeRun = 2,
        [EnumMemberAttribute()]
        Historical = 3,
        [EnumMemberAttribute()]
        MeasurementStart = 4,
        [EnumMemberAttribute()]
        NORMAL = Normal,
        [EnumMemberAttribute()]
        Normal = 5,
        [EnumMemberAttribute()]
        StripChart = 6,
        [EnumMemberAttribute()]
        Video = 7,
    }

    /// <summary>
    /// Enumerator defining the various acquisition categories which categorizes
    /// recordings primarily for sorting purposes
    /// </summary>
    [DataContractAttribute]
    public enum enAcquisitionCategory
    {
        /// <summary>
        /// Unknown is 0 here, and the numbers differ from enAcquisitionType. ShaftInsp is 2 here
        /// but 4 there, and Trigger is 5 here but 9 there.
        /// </summary>
        [EnumMemberAttribute()]
        Unknown = 0,
        [EnumMemberAttribute()]
        Standard = 1,
        [EnumMemberAttribute()]
        ShaftInsp = 2,
        [EnumMemberAttribute()]
        HighResTmprl = 3,
        [EnumMemberAttribute()]
        Strobe = 4,
        [EnumMemberAttribute()]
        Trigger = 5,
        [EnumMemberAttribute()]
        LongTerm = 6,
        [EnumMemberAttribute()]
        ExtFrameSync = 7,
        [EnumMemberAttribute()]
        Stereo = 8,
        [EnumMemberAttribute()]
        Timer = 9,
    }
}
