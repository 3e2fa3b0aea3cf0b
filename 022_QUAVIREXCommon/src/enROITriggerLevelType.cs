/*
 * Serializable measures an ROI trigger level can use; names, values and labels match the first
 * three of enSensorTriggerLevelType.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    [DataContract]
    public enum enROITriggerLevelType
    {
        [EnumMember]
        [Description("Waveform Pk-Pk")]
        wfrm_pkpk,

        [EnumMember]
        [Description("Spectrum Digital Overall")]
        spec_digital_overall,

        [EnumMember]
        [Description("Spectrum Frequency Band")]
        spec_frequency_band
    }
}
