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
        High
    }
}
