using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// HDR optimization applied to a recording. ENUM_HDRTYPE_NONE is 0, so a default value means
    /// no HDR optimization.
    /// </summary>
    [DataContract]
    public enum enHDROptimizationType
    {
        [EnumMember]
        ENUM_HDRTYPE_NONE = 0
    }
}
