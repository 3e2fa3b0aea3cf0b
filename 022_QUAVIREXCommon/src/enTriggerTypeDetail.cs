using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Members lack EnumMember, unlike the other data contract enums here.
    /// </summary>
    [DataContract]
    public enum enTriggerTypeDetail
    {
        ROI,
        Timer,
        External_Accel,
        External_4_20,
        External_Tach,
        Manual,
        Complex,
        Spot,
        Edge,
        ProductionCount,
        VariableDuration,
        ExternalPassFail
    }
}
