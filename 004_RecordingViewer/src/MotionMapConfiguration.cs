/*
 * Holds a set of motion map settings (integer, float and boolean values) as a serializable object.
 * Marking the class `[DataContract]` means `DataContractSerializer` writes and reads only the
 * properties tagged `[DataMember]`, matched by property name. Each property here carries that tag,
 * so every one of them round-trips.
 */
using System.Runtime.Serialization;

namespace RecordingViewer
{
    /// <summary>
    /// Data contract serialization does not run constructors, so a loaded instance gets no defaults
    /// beyond the values stored for its members.
    /// </summary>
    [DataContract]
    public class MotionMapConfiguration
    {
        [DataMember]
        public int MapType { get; set; }
        [DataMember]
        public int MeasurementType { get; set; }
        [DataMember]
        public int SpectrumMode { get; set; }
        [DataMember]
        public int Direction { get; set; }
        [DataMember]
        public int DownLevels { get; set; }
        [DataMember]
        public int Passes { get; set; }
        [DataMember]
        public float MinEigenValues { get; set; }
        [DataMember]
        public float MaxEigenRatio { get; set; }
        [DataMember]
        public float SpatialSigma { get; set; }
        [DataMember]
        public float GammaCorrection { get; set; }
        [DataMember]
        public bool KernelEnable { get; set; }
        [DataMember]
        public int KernelSize { get; set; }
        [DataMember]
        public float KernelSigma { get; set; }
        [DataMember]
        public int LimitLow { get; set; }
        [DataMember]
        public int LimitHigh { get; set; }
        [DataMember]
        public int Transparency { get; set; }
        [DataMember]
        public bool FillBelow { get; set; }
        [DataMember]
        public int MedianFilterTaps { get; set; }
    }
}
