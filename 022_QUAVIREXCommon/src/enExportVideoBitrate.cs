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
        IttyBitty
    }
}
