/*
 * Serializable kinds of calculation: the first eight, LatestValue 0 to ProductionCount 7, carry
 * Description labels, and the rest take their own values from 8 to 19.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
	[DataContract]
	public enum enCalculationType
	{
		[EnumMember]
		[Description("Latest Value")]
		LatestValue,
		[EnumMember]
		[Description("Spectrum")]
		Spectrum,
		[EnumMember]
		[Description("Waveform")]
		Waveform,
		[EnumMember]
		[Description("Waveform Pk-Pk")]
		WaveformPkPk,
		[EnumMember]
		[Description("Spectrum Digital Overall")]
		SpectrumDigitalOverall,
		/// <summary>
		/// The label here is Parameter Band while ParameterBand itself shows Parameter Band
		/// (Order), so looking a member up by its label must match the whole string.
		/// </summary>
		[EnumMember]
		[Description("Parameter Band")]
		SpectrumFrequencyBand,
		[EnumMember]
		[Description("Parameter Band (Order)")]
		ParameterBand,
		[EnumMember]
		[Description("Production Count")]
		ProductionCount,
		// names that callers use: an alias shares its member's value, the others have their own
		[EnumMember]
		ARCSine = 8,
		[EnumMember]
		BANDPASS_FILTER = 9,
		[EnumMember]
		BandPowerForSensor = 10,
		[EnumMember]
		BandPowerForSensorWithCollimation = 11,
		[EnumMember]
		EnvelopeBandPowerForSensor = 12,
		[EnumMember]
		FIXED_BAND = 13,
		[EnumMember]
		LatestTemperature = 14,
		[EnumMember]
		ORDER_BAND = 15,
		[EnumMember]
		OverAll = 16,
		[EnumMember]
		Un_Calc_Bands = 17,
		[EnumMember]
		Un_Calc_SPL = 18,
		[EnumMember]
		Undefined = 19,
	}
}
