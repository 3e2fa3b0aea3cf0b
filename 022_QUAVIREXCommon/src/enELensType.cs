using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// None is 0 and therefore the default when no lens is set.
    /// </summary>
    [DataContract]
    public enum enELensType
    {
        [EnumMember]
        None,
        [EnumMember]
        Computar,
        [EnumMember]
        Fastec,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        ENUM_ELENS_NONE = None,
        [EnumMember]
        MANUAL = 3,
        [EnumMember]
        Unknown = 4,
    }
}
