using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
	/// <summary>
	/// Unsupported comes last, as the fallback for any other delivery format.
	/// </summary>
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
		Unsupported
	}
}
