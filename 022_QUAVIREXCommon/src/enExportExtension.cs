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
        // names that callers use share the value of the member they name
        [EnumMember]
        KeepMp4 = MP4,
        [EnumMember]
        Mp4 = MP4,
    }
}
