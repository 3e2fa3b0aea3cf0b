using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Unknown is -1, so a zeroed field reads as Average.
    /// </summary>
    [DataContract]
    public enum enMotMapSpecType
    {
        [EnumMember]
        Unknown = -1,
        [EnumMember]
        Average = 0,
        [EnumMember]
        Peak,
        [EnumMember]
        StdDev,
        [EnumMember]
        AdvPeak
    }
}
