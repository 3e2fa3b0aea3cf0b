using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Values are implicit, so a new unit belongs at the end.
    /// </summary>
    [DataContract]
    public enum enTimeUnit
    {
        [EnumMember]
        Second,
        [EnumMember]
        Minute,
        [EnumMember]
        Hour,
        [EnumMember]
        enTU_Uninitialized
    }
}
