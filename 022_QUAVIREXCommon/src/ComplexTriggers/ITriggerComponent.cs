/*
 * Serializable enumerations that describe a trigger: which kind of sensor it refers to, how its
 * conditions are combined, and how a reading is compared. Members carry Description text where a
 * caller needs a label, and the alias names at the end of two enums reuse earlier values rather
 * than adding new ones.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace QUAVIREX.Common.ComplexTriggers
{
    #region Enumerations

    [DataContract]
    public enum ReferenceSensorType
    {
        [EnumMember]
        [System.ComponentModel.Description("Virtual Sensor")]
        Virtual,

        [EnumMember]
        [System.ComponentModel.Description("Physical Sensor")]
        Physical,

        [EnumMember]
        [System.ComponentModel.Description("Timer Sensor")]
        Timer,

        [EnumMember]
        [System.ComponentModel.Description("Spot Sensor")]
        Spot,

        [EnumMember]
        [System.ComponentModel.Description("Edge Sensor")]
        Edge,

        [EnumMember]
        [System.ComponentModel.Description("Production Count Sensor")]
        ProductionCount
    }

    [DataContract]
    public enum enComplexTriggerLogicOperator
    {
        [EnumMember] AND,
        [EnumMember] OR,
        [EnumMember] XOR,
        [EnumMember] NOR,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember] And = AND,
        [EnumMember] Or = OR,
    }

    [DataContract]
    public enum enSimpleTriggerMathOperator
    {
        [EnumMember]
        [System.ComponentModel.Description(">")]
        GreaterThan,
        [EnumMember]
        [System.ComponentModel.Description("<")]
        LessThan,
        [EnumMember]
        [System.ComponentModel.Description("=")]
        EqualTo,
        [EnumMember]
        [System.ComponentModel.Description("!=")]
        NotEqualTo,
        [EnumMember]
        [System.ComponentModel.Description("=>")]
        GreaterThanEqualTo,
        [EnumMember]
        [System.ComponentModel.Description("<=")]
        LessThanEqualTo,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        [System.ComponentModel.Description("=")]
        Equal = EqualTo,
        /// <summary>
        /// GT and Greater both equal GreaterThan (0) and Less equals LessThan (1), so a switch over
        /// this enum can list only one name per value; a second case label for an alias does not
        /// compile.
        /// </summary>
        [EnumMember]
        [System.ComponentModel.Description(">")]
        GT = GreaterThan,
        [EnumMember]
        [System.ComponentModel.Description(">")]
        Greater = GreaterThan,
        [EnumMember]
        [System.ComponentModel.Description("<")]
        Less = LessThan,
    }    

    #endregion
}
