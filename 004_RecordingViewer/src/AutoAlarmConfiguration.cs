/*
 * Holds alarm display and calculation settings as a flat data contract. Every property carries
 * DataMember, so DataContractSerializer writes and reads all fifteen values. The class itself does
 * no validation or computation.
 */
using System.Runtime.Serialization;

namespace RecordingViewer;

/// <summary>
/// No member sets an explicit Name, so each value is stored under its property name. Renaming a
/// property changes the serialized form and stops earlier data from mapping onto it.
/// </summary>
[DataContract]
public class AutoAlarmConfiguration
{
    [DataMember] public int MeasurementType { get; set; }
    [DataMember] public int SpectrumMode { get; set; }
    [DataMember] public int Direction { get; set; }
    [DataMember] public float MinEigenValues { get; set; }
    [DataMember] public float MaxEigenRatio { get; set; }
    [DataMember] public float GammaCorrection { get; set; }
    [DataMember] public bool KernelEnable { get; set; }
    [DataMember] public int LimitLow { get; set; }
    [DataMember] public int LimitHigh { get; set; }
    [DataMember] public int Transparency { get; set; }
    [DataMember] public bool FillBelow { get; set; }
    [DataMember] public float OverallStart { get; set; }
    [DataMember] public float OverallEnd { get; set; }
    [DataMember] public int CalcPasses { get; set; }
    [DataMember] public float LowLimit { get; set; }
}
