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
        Fastec
    }
}
