using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Members are numbered by position, so add new formats at the end.
    /// </summary>
    [DataContract]
    public enum enExportExtension
    {
        [EnumMember]
        MP4,
        [EnumMember]
        GIF,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        KeepMp4 = 2,
        [EnumMember]
        Mp4 = MP4,
    }
}
