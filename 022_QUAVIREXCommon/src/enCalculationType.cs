using System.ComponentModel;
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
	/// <summary>
	/// Values are implicit from 0, so inserting a member shifts every later one.
	/// </summary>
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
		/// The Description reads "Parameter Band" while ParameterBand reads "Parameter Band
		/// (Order)"; keep names and text paired as they are.
		/// </summary>
		[EnumMember]
		[Description("Parameter Band")]
		SpectrumFrequencyBand,
		[EnumMember]
		[Description("Parameter Band (Order)")]
		ParameterBand,
		[EnumMember]
		[Description("Production Count")]
		ProductionCount
	}
}
