/*
 * Serializable pixel formats of camera image data: Raw_8, Raw_12 and Raw_16 (0 to 2) plus
 * Unsupported (3), with the long tail of names mostly aliasing one of those four.
 */
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
	[DataContract]
	public enum enImageFormat	//  specifies how the image data is delivered from the camera
	{
		[EnumMember]
		Raw_8					//  8 bit unpacked data
		,
		[EnumMember]
		Raw_12					//	12 bit packed data
		,
		[EnumMember]
		Raw_16					//	16 bit unpacked data
		,
		[EnumMember]
		Unsupported,
		// names that callers use: an alias shares its member's value, the others have their own
		[EnumMember]
		BayerWord12 = 4,
		/// <summary>
		/// Only BayerWord12 4, BayerWord8 5, ENUM_IMAGE_FORMAT_COLOR 6, GRAYSCALE_210 7, High14 8,
		/// LongExp 9, PXL_FORMAT_BAYER_RG8 12, Planar12 13 and QUAVIREX_12F 14 get values of their
		/// own; BayerWord8 therefore does not equal Raw_8.
		/// </summary>
		[EnumMember]
		BayerWord8 = 5,
		[EnumMember]
		CameraEightBit = Raw_8,
		[EnumMember]
		CameraTwelveBit = Raw_12,
		[EnumMember]
		E08Bit = Raw_8,
		[EnumMember]
		E12Bit = Raw_12,
		[EnumMember]
		EIGHT_BIT_CAMERA = Raw_8,
		[EnumMember]
		ENUM_IMAGE_FORMAT_COLOR = 6,
		[EnumMember]
		ENUM_IMAGE_FORMAT_MONO8 = Raw_8,
		[EnumMember]
		Eight = Raw_8,
		[EnumMember]
		EightBit = Raw_8,
		[EnumMember]
		Eight_bit = Raw_8,
		[EnumMember]
		F8_MONO = Raw_8,
		[EnumMember]
		Format_16bit_Monochrome = Raw_16,
		[EnumMember]
		Format_8bit_Monochrome = Raw_8,
		[EnumMember]
		GRAYSCALE_210 = 7,
		[EnumMember]
		Grayscale_12_Bit = Raw_12,
		[EnumMember]
		Grayscale_8_Bit = Raw_8,
		[EnumMember]
		High14 = 8,
		[EnumMember]
		ImageFormat12BitMonochrome = Raw_12,
		[EnumMember]
		ImageFormat16BitMonochrome = Raw_16,
		[EnumMember]
		ImageFormat8BitMonochrome = Raw_8,
		[EnumMember]
		ImageFormat_12bit = Raw_12,
		[EnumMember]
		LongExp = 9,
		[EnumMember]
		M_12 = Raw_12,
		[EnumMember]
		M_8 = Raw_8,
		[EnumMember]
		Mono12 = Raw_12,
		[EnumMember]
		Mono12BitBiDir = Raw_12,
		[EnumMember]
		Mono8 = Raw_8,
		[EnumMember]
		Mono8BitBiDir = Raw_8,
		[EnumMember]
		Monochrome12 = Raw_12,
		[EnumMember]
		Monochrome12Bit = Raw_12,
		[EnumMember]
		Monochrome8 = Raw_8,
		/// <summary>
		/// Values 10 and 11 are skipped, so casting either from an integer yields a value with no
		/// name.
		/// </summary>
		[EnumMember]
		PXL_FORMAT_BAYER_RG8 = 12,
		[EnumMember]
		PXL_FORMAT_MONO12 = Raw_12,
		[EnumMember]
		Planar12 = 13,
		[EnumMember]
		QUAVIREX_12F = 14,
		[EnumMember]
		QUAVIREX_16U = Raw_16,
		[EnumMember]
		QUAVIREX_8U = Raw_8,
		[EnumMember]
		RAW12 = Raw_12,
		[EnumMember]
		RAW8 = Raw_8,
		[EnumMember]
		Raw16 = Raw_16,
		[EnumMember]
		Sixteen = Raw_16,
		[EnumMember]
		SixteenBit = Raw_16,
		[EnumMember]
		TWELVE_BIT_CAMERA = Raw_12,
		[EnumMember]
		Twelve = Raw_12,
		[EnumMember]
		TwelveBit = Raw_12,
		[EnumMember]
		Twelve_bit = Raw_12,
		/// <summary>
		/// Unknown equals Unsupported (3), so a format read back as Unknown is handled as
		/// Unsupported.
		/// </summary>
		[EnumMember]
		Unknown = Unsupported,
		[EnumMember]
		Y8 = Raw_8,
		[EnumMember]
		_12Bits = Raw_12,
		[EnumMember]
		_16Bits = Raw_16,
	}
}
