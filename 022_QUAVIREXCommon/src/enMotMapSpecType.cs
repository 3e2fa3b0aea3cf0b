using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Unknown is -1, so a zeroed field reads as Average.
    /// </summary>
    [DataContract]
    public enum enMotMapSpecType
    {
        [EnumMember]
        Unknown = -1,
        [EnumMember]
        Average = 0,
        [EnumMember]
        Peak,
        [EnumMember]
        StdDev,
        [EnumMember]
        AdvPeak,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        AVG_SPEC = Average,
        [EnumMember]
        MAX_PK = Peak,
        [EnumMember]
        MS_ADVANCED10 = AdvPeak,
        [EnumMember]
        Maximum = Peak,
        [EnumMember]
        RotorSpeed = 4,
        [EnumMember]
        StandardDev = StdDev,
        [EnumMember]
        Total = Peak,   // the shared settings' default map: the peak of the whole spectrum, one of the three the preferences show
        [EnumMember]
        advPeakSpectrum = AdvPeak,
        [EnumMember]
        avgSpectrum = Average,
        [EnumMember]
        peakSpectrum = Peak,
    }
}
