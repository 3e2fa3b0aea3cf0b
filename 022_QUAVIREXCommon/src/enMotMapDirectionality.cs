using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Unknown is -1, so a zeroed field reads as All.
    /// </summary>
    [DataContract]
    public enum enMotMapDirectionality
    {
        [EnumMember]
        Unknown = -1,
        [EnumMember]
        All = 0,
        [EnumMember]
        Horizontal,
        [EnumMember]
        Vertical
    }
}
