/*
 * Serializable analog gain settings: the three base members ag_1, ag_2 and ag_4 (0 to 2) carry the
 * labels None, Low and High, and the names after them either alias those or take their own values
 * from 3 to 12.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    [DataContract]
    public enum enAnalogGain
    {
        [EnumMember]
        [Description("None")]
        ag_1 = 0,

        [EnumMember]
        [Description("Low")]
        ag_2 = 1,

        [EnumMember]
        [Description("High")]
        ag_4 = 2,
        // names that callers use: an alias shares its member's value, the others have their own
        [Description("None")]
        [EnumMember]
        AnalogGain_x1 = ag_1,
        [Description("High")]
        [EnumMember]
        AnalogGain_x4 = ag_4,
        [EnumMember]
        AnalogGain_x64 = 3,
        [EnumMember]
        ENUM_AGAIN_NONE = 4,
        /// <summary>
        /// GainHigh (5) is not ag_4 (2), though ag_4's label is High, so code that compares against
        /// ag_4 does not match it.
        /// </summary>
        [EnumMember]
        GainHigh = 5,
        [EnumMember]
        GainLow = 6,
        [Description("None")]
        [EnumMember]
        GainOne = ag_1,
        [Description("Low")]
        [EnumMember]
        GainTwo = ag_2,
        [EnumMember]
        High = 7,
        [EnumMember]
        Low = 8,
        [EnumMember]
        MinusZeroPointOneDb = 9,
        [EnumMember]
        Standard = 10,
        [EnumMember]
        UNKNOWN = 11,
        [EnumMember]
        off = 12,
    }
}
