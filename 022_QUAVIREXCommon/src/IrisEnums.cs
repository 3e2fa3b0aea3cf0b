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
        /// DataContractSerializer writes EnumMember values by name, so renaming a member changes
        /// what is written and read. Description is the text GetDescription returns.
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
        /// The serialized name is xPB_Wait, while GetDescription returns "PB_Wait".
        /// </summary>
        [Description("PB_Wait")]
        [EnumMemberAttribute()]
        xPB_Wait = 9,
        [Description("FanStop")]
        [EnumMemberAttribute()]
        FanStop = 10,
    }

    /// <summary>
    /// Enumerator defining the various acquisition types. This enum defines the type of recording as understood by the ILC, not the type
    /// of acquisition requested by the end user. For example, a user can request a LongTerm acquisition, but if the requetsed settings are such
    /// that ILC considers it to be a ShaftInsp, then ILC will report the recording as ShaftInsp."
    /// </summary>
    [DataContractAttribute]
    public enum enAcquisitionType
    {
        [EnumMemberAttribute()]
        NumFrames = 0,
        [EnumMemberAttribute()]
        Time = 1,
        /// <summary>
        /// Retired members stay defined so stored values still deserialize and cast to a named
        /// member.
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
        [EnumMemberAttribute()]
        Stereo = 14,
        [EnumMemberAttribute()]
        StereoFabricated = 15,
        [EnumMemberAttribute()]
        Timer = 16,
    }

    /// <summary>
    /// Enumerator defining the various acquisition modes of the Iris Camera.
    /// </summary>
    [DataContractAttribute]
    public enum enAcquisitionMode
    {
        [EnumMemberAttribute()]
        MotionAmplification = 0,
    }

    /// <summary>
    /// Enumerator defining the various acquisition categories which categorizes
    /// recordings primarily for sorting purposes
    /// </summary>
    [DataContractAttribute]
    public enum enAcquisitionCategory
    {
        /// <summary>
        /// Values here differ from enAcquisitionType for the same names, for example ShaftInsp is 2
        /// here and 4 there. Map between the two enums by name, not by casting.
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
