using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Not ordered by size: VeryLow and IttyBitty come after High, so never compare these values
    /// numerically.
    /// </summary>
    [DataContract]
    public enum enExportVideoBitrate
    {
        [EnumMember]
        Low,
        [EnumMember]
        Med,
        [EnumMember]
        High,
        [EnumMember]
        VeryLow,
        [EnumMember]
        IttyBitty,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        Medium = Med,
    }
}
