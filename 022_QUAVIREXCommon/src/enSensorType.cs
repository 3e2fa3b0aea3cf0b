using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Values follow declaration order, so reordering changes what is stored and sent.
    /// </summary>
    [DataContract]
    public enum enSensorType
    {
        [EnumMember]
        ROI,
        [EnumMember]
        Timer,
        [EnumMember]
        Digiducer,
        [EnumMember]
        mA420,
        [EnumMember]
        Tachometer,
        [EnumMember]
        SignalConditioner,
        [EnumMember]
        Spot,
        [EnumMember]
        Edge,
        [EnumMember]
        ProductionCount
    }
}
