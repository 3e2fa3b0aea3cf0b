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
        Smoothing,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        BandPass = Bandpass,
        [EnumMember]
        BandStop = Bandstop,
        [EnumMember]
        HighPass = Highpass,
        [EnumMember]
        LowPass = Lowpass,
        [EnumMember]
        MaComb = 6,
        [EnumMember]
        Unfiltered = 7,
    }
}
