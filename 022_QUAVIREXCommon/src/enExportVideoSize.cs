using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Values are implicit, so a new size belongs at the end.
    /// </summary>
    [DataContract]
    public enum enExportVideoSize
    {
        [EnumMember]
        FHD,
        [EnumMember]
        HD,
        [EnumMember]
        SD,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        Hd1080 = FHD,
        [EnumMember]
        Hd720 = HD,
        [EnumMember]
        Vga360 = SD,
    }
}
