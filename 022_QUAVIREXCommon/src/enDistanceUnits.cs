using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Values follow declaration order, so keep ft at 0 and m at 1.
    /// </summary>
    [DataContract]
    public enum enDistanceUnits
    {
        [EnumMember]
        ft,
        [EnumMember]
        m
    }
}
