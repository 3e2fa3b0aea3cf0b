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
        Vertical,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        In = 3,
        [EnumMember]
        Magnitude = All,   // the motion of all directions: the engine's magnitude
        [EnumMember]
        Out = 5,
        [EnumMember]
        Vector = Magnitude,   // the length of the motion vector
    }
}
