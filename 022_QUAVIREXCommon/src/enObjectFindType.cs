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
        All
    }
}
