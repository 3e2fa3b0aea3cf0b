using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Description is the display text, so bin_2X shows as "Enabled".
    /// </summary>
    [DataContract]
    public enum enBinning
    {
        [EnumMember]
        [Description("Disabled")]
        bin_None = 0,

        [EnumMember]
        [Description("Enabled")]
        bin_2X = 1,

        [EnumMember]
        [Description("Enabled_4x")]
        bin_4X = 2
    }
}
