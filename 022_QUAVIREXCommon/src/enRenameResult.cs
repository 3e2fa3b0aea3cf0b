using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Success is 0 and therefore the default result.
    /// </summary>
    [DataContract]
    public enum enRenameResult
    {
        [EnumMember]
        Success,
        [EnumMember]
        FileAlreadyExists,
        [EnumMember]
        FileAlreadyOpen,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        OK = Success,
    }
}
