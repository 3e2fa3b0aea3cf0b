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
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        ENUM_TIMEUNIT_MICROSECOND = 3,
        [EnumMember]
        Hours = Hour,
        [EnumMember]
        Minutes = Minute,
        [EnumMember]
        Seconds = Second,
        [EnumMember]
        US = ENUM_TIMEUNIT_MICROSECOND,
        [EnumMember]
        Unknown = 4,
        [EnumMember]
        enTU_Uninitialized = 5,
    }
}
