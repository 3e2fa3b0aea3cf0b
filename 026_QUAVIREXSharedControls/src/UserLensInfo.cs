using System.Drawing;

namespace QUAVIREX.Shared.Controls {
	/// <summary>
	/// A lens the user added to a lens set (UserLensEditor); kept in AppSettingsShared.UserLensListsBlob.
	/// </summary>
	public class UserLensInfo : LensInfo {
		public UserLensInfo(LensSetType setType, float focalLength, Color? bandColor) : base(setType, focalLength, bandColor) {
		}

		public UserLensInfo(UserLensInfo src) : base(src.SetType, src.FocalLength, src.BandColor) {
		}

		public override bool IsQuavirex { get { return false; } }
	}
}
