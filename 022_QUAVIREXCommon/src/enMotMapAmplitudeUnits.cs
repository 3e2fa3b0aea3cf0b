using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Unknown is -1, so a zeroed field reads as Displacement.
    /// </summary>
    [DataContract]
    public enum enMotMapAmplitudeUnits
    {
        [EnumMember]
        Unknown = -1,
        [EnumMember]
        Displacement = 0,
        [EnumMember]
        Velocity
    }
}
