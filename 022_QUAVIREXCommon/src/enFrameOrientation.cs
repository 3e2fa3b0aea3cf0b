using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
	/// <summary>
	/// The name encodes the rotation; Standard means no rotation.
	/// </summary>
	[DataContract]
    public enum enFrameOrientation
	{
		[EnumMember]
		Standard,
		[EnumMember]
		Rotate_90,
		[EnumMember]
		Rotate_180,
		[EnumMember]
		Rotate_270
	}
}
