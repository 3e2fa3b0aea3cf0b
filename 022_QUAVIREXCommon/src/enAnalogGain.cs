using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Members carry explicit values, so renaming keeps stored and sent numbers stable; the
    /// Description text is what users see.
    /// </summary>
    [DataContract]
    public enum enAnalogGain
    {
        [EnumMember]
        [Description("None")]
        ag_1 = 0,

        [EnumMember]
        [Description("Low")]
        ag_2 = 1,

        [EnumMember]
        [Description("High")]
        ag_4 = 2
    }
}
