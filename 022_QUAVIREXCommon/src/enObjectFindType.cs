using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// All comes last and is a choice, not a flag combination.
    /// </summary>
    [DataContract]
    public enum enObjectFindType
    {
        [EnumMember]
        MotorPump = 0,
        [EnumMember]
        Pipe,
        [EnumMember]
        All,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        ArchStatOtsu = 3,
        [EnumMember]
        Assets = 4,
        [EnumMember]
        Both = All,
        [EnumMember]
        ClusterAndClassify = 5,
        [EnumMember]
        Motion = 6,
        [EnumMember]
        None = 7,
        [EnumMember]
        Pipes = Pipe,
        [EnumMember]
        Planar = 8,
    }
}
