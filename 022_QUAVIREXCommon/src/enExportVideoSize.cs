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
        SD
    }
}
