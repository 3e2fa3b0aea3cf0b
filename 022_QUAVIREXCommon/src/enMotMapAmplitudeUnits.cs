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
        Velocity,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        Acceleration = 2,
        [EnumMember]
        D = Displacement,
        [EnumMember]
        Peak = Displacement,   // the motion map's displacement amplitude (D, the peak: half of peak-to-peak)
        [EnumMember]
        Pk2Pk = 4,
    }
}
