using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// The explicit 0 fixes the default as AC_Indoor.
    /// </summary>
    [DataContract]
    public enum enLightingType
    {
        [EnumMember]
        AC_Indoor = 0,

        [EnumMember]
        Other,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        Continuous = 2,
        [EnumMember]
        ENUM_LIGHTING_BF = 3,
        [EnumMember]
        None = 4,
        [EnumMember]
        Strobe = 5,
        [EnumMember]
        Stroboscopic = Strobe,
        [EnumMember]
        TransmittedWhite = 6,
        [EnumMember]
        UNKNOWN = 7,
        [EnumMember]
        White = 8,
    }
}
