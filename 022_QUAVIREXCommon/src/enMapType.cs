/*
 * Serializable map kinds; Unknown is -1, so the default zero is MotionMap.
 */
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    [DataContract]
    public enum enMapType
    {
        [EnumMember]
        Unknown = -1,
        [EnumMember]
        MotionMap = 0,
        [EnumMember]
        PhaseMap,
        [EnumMember]
        AlarmOverlay
    }
}
