using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// The Descriptions differ from the member names, so UI text does not come from the names.
    /// </summary>
    [DataContract]
    public enum enSpeedMode
    {
        [EnumMember]
        [Description("IrisM")]
        Low,

        [EnumMember]
        [Description("IrisMA")]
        High,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        HighSpeed1080pUHD = 2,
        [Description("IrisM")]
        [EnumMember]
        Slow = Low,
    }
}
