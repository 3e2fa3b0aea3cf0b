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
        FrameTimeout
	}
}
