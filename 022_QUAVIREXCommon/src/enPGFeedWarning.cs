using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Each Description equals its member name; changing one changes the text shown.
    /// </summary>
    [DataContract]
	public enum enPGFeedWarning
	{
        [EnumMember]
        [Description("FramerateFailure")]
		FramerateFailure,
        [EnumMember]
        [Description("FramerateRecovered")]
        FramerateRecovered,
        [EnumMember]
        [Description("FrameTimeout")]
        FrameTimeout,
        // names that callers use: an alias shares its member's value, the others have their own
        [Description("FramerateFailure")]
        [EnumMember]
        FAILED_FRAMERATE_SET = FramerateFailure,
        [EnumMember]
        Interrupted = 3,
        [Description("FramerateRecovered")]
        [EnumMember]
        Restored = FramerateRecovered,
        [EnumMember]
        WARNING_CLEARED = 4,
	}
}
