/*
 * Serializable distance units where every spelling of feet equals ft (0) and every spelling of
 * metres equals m (1).
 */
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    [DataContract]
    public enum enDistanceUnits
    {
        [EnumMember]
        ft,
        [EnumMember]
        m,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        English = ft,
        [EnumMember]
        FEET = ft,
        [EnumMember]
        Feet = ft,
        /// <summary>
        /// INVALID 2, Inches 3 and Unspecified 4 are the only values beyond those two.
        /// </summary>
        [EnumMember]
        INVALID = 2,
        [EnumMember]
        Inches = 3,
        [EnumMember]
        METERS = m,
        [EnumMember]
        Meter = m,
        [EnumMember]
        Meters = m,
        [EnumMember]
        Metric = m,
        [EnumMember]
        SI = m,
        [EnumMember]
        Unspecified = 4,
        [EnumMember]
        eFeet = ft,
        [EnumMember]
        rduFeet = ft,
        [EnumMember]
        rduMeters = m,
    }
}
