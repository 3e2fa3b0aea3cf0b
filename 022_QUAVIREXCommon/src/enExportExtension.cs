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
        GIF
    }
}
