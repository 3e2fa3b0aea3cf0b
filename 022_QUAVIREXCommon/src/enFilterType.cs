using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Values are implicit, so a new filter type belongs at the end.
    /// </summary>
    [DataContract]
    public enum enFilterType
    {
        [EnumMember]
        Lowpass,
        [EnumMember]
        Highpass,
        [EnumMember]
        Bandpass,
        [EnumMember]
        Bandstop,
        [EnumMember]
        HDR,
        [EnumMember]
        Smoothing
    }
}
