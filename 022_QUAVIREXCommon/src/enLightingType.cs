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
        Other
    }
}
