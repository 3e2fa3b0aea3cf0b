/*
 * Serializable measures a sensor trigger level can use, with display labels; values 0 to 2 match
 * enROITriggerLevelType, so a cast between the two keeps the member.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    [DataContract]
    public enum enSensorTriggerLevelType
    {
        [EnumMember]
        [Description("Waveform Pk-Pk")]
        wfrm_pkpk,

        [EnumMember]
        [Description("Spectrum Digital Overall")]
        spec_digital_overall,

        [EnumMember]
        [Description("Spectrum Frequency Band")]
        spec_frequency_band,

        /// <summary>
        /// The threshold and order-band levels, 3 to 5, exist only here.
        /// </summary>
        [EnumMember]
        [Description("Upper Threshold")]
        upper_threshold,

        [EnumMember]
        [Description("Lower Threshold")]
        lower_threshold,

        [EnumMember]
        [Description("Parameter Band (Order)")]
        parameter_band
    }
}
