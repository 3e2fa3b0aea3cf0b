/*
 * Serializable frame orientations: Standard and three quarter turns, Rotate_90 to Rotate_270 (1 to
 * 3), with nearly all later names aliasing one of these four.
 */
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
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
		Rotate_270,
		// names that callers use: an alias shares its member's value, the others have their own
		[EnumMember]
		ENUM_FRAME_ORIENTATION_NORMAL = Standard,
		[EnumMember]
		Flipped180 = Rotate_180,
		/// <summary>
		/// FlippedDiagonal, like NinetyLeft, left and RotateCounterClockwise, equals Rotate_270
		/// (3), and FlippedHorizontal equals Rotate_90 (1); code that switches on the value cannot
		/// tell a flip name from the rotation.
		/// </summary>
		[EnumMember]
		FlippedDiagonal = Rotate_270,
		[EnumMember]
		FlippedHorizontal = Rotate_90,
		[EnumMember]
		NONE = Standard,
		[EnumMember]
		NinetyLeft = Rotate_270,
		[EnumMember]
		NinetyRight = Rotate_90,
		[EnumMember]
		Normal = Standard,
		[EnumMember]
		NotRotated = Standard,
		[EnumMember]
		OneEighty = Rotate_180,
		[EnumMember]
		Original = Standard,
		/// <summary>
		/// Values 4 to 6 are unassigned; PositiveZAxisTowardsViewer, Vertical and Vertical270 alone
		/// take 7 to 9.
		/// </summary>
		[EnumMember]
		PositiveZAxisTowardsViewer = 7,
		[EnumMember]
		RotCW270 = Rotate_270,
		[EnumMember]
		RotCW90 = Rotate_90,
		[EnumMember]
		Rot_180 = Rotate_180,
		[EnumMember]
		Rot_270 = Rotate_270,
		[EnumMember]
		Rot_90 = Rotate_90,
		[EnumMember]
		Rotate180 = Rotate_180,
		[EnumMember]
		Rotate270 = Rotate_270,
		[EnumMember]
		Rotate90 = Rotate_90,
		[EnumMember]
		RotateClockwise = Rotate_90,
		[EnumMember]
		RotateCounterClockwise = Rotate_270,
		[EnumMember]
		Rotated1 = Rotate_90,
		[EnumMember]
		Rotated2 = Rotate_180,
		[EnumMember]
		Rotated3 = Rotate_270,
		[EnumMember]
		Upright = Standard,
		[EnumMember]
		Vertical = 8,
		[EnumMember]
		Vertical270 = 9,
		[EnumMember]
		inverted = Rotate_180,
		[EnumMember]
		left = Rotate_270,
		[EnumMember]
		right = Rotate_90,
	}
}
