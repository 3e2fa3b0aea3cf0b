/*
 * Three serializable levels: Low (0), Medium (1) and High (2).
 */
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    [DataContract]
    public enum enShaftInspRes
    {
        [EnumMember]
        Low,
        [EnumMember]
        Medium,
        [EnumMember]
        High
    }
}
