using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace QUAVIREX.Shared.Controls {
	/// <summary>
	/// The lenses that can be chosen for one camera type (LensSetType): the Quavirex lenses of the
	/// set plus the user lenses saved in AppSettingsShared.UserLensListsBlob, in focal length order.
	/// A camera may allow only some focal lengths (LimitFocalLengths).
	/// The blob holds every set type's user lenses as "setType,focalLength,argb|..." (argb empty
	/// when the lens has no band colour).
	/// </summary>
	public class LensSet {
		private static readonly float[]	QUAVIREX_FOCAL_LENGTHS = { 8f, 12f, 16f, 25f, 35f, 50f, 75f };

		private AppSettingsShared	_appSettingsShared;
		private List<UserLensInfo>	_userLensList;
		private List<float>			_allowedFocalLengths;
		private List<LensInfo>		_lensList;

		public LensSet(LensSetType setType, AppSettingsShared appSettingsShared) {
			SetType				= setType;
			_appSettingsShared	= appSettingsShared;
			_userLensList		= ParseBlob(appSettingsShared?.UserLensListsBlob);
			BuildLensList();
		}

		public LensSetType	SetType				{ get; private set; }

		public bool			FocalLengthsLimited	{ get { return _allowedFocalLengths != null; } }

		/// <summary>
		/// User lenses of every set type. Setting the list saves it in the preferences.
		/// </summary>
		public List<UserLensInfo> UserLensList {
			get { return _userLensList; }
			set {
				_userLensList = value;
				BuildLensList();
				if (_appSettingsShared != null) {
					_appSettingsShared.UserLensListsBlob = string.Join("|", _userLensList.Select(l =>
						((int)l.SetType).ToString() + "," + l.FocalLength.ToString(CultureInfo.InvariantCulture) + "," + (l.BandColor.HasValue ? l.BandColor.Value.ToArgb().ToString() : "")));
					_appSettingsShared.WritePreferences();
				}
			}
		}

		/// <summary>
		/// The set's Quavirex and user lenses, sorted by focal length, only the allowed ones when
		/// limited. The same LensInfo objects are returned until the list changes, so that a combo
		/// filled from it can select LensForFocalLength's result.
		/// </summary>
		public List<LensInfo> LensList {
			get { return _lensList; }
		}

		public void LimitFocalLengths(List<float> allowedFocalLengths) {
			_allowedFocalLengths = allowedFocalLengths;
			BuildLensList();
		}

		public void AllowAllFocalLengths() {
			_allowedFocalLengths = null;
			BuildLensList();
		}

		/// <summary>
		/// The lens of the list with this focal length, else the one nearest to it (null when none).
		/// </summary>
		public LensInfo LensForFocalLength(float focalLength) {
			return LensList.OrderBy(l => Math.Abs(l.FocalLength - focalLength)).FirstOrDefault();
		}

		private void BuildLensList() {
			List<LensInfo>	list = QUAVIREX_FOCAL_LENGTHS.Select(f => new LensInfo(SetType, f, null)).ToList();
			list.AddRange(_userLensList.Where(l => l.SetType == SetType));
			if (_allowedFocalLengths != null) {
				list = list.Where(l => _allowedFocalLengths.Contains(l.FocalLength)).ToList();
			}
			_lensList = list.OrderBy(l => l.FocalLength).ToList();
		}

		private static List<UserLensInfo> ParseBlob(string blob) {
			List<UserLensInfo>	list = new List<UserLensInfo>();
			if (!string.IsNullOrEmpty(blob)) {
				foreach (string entry in blob.Split('|')) {
					string[]	f = entry.Split(',');
					Color?		color = f[2].Length > 0 ? Color.FromArgb(int.Parse(f[2])) : (Color?)null;
					list.Add(new UserLensInfo((LensSetType)int.Parse(f[0]), float.Parse(f[1], CultureInfo.InvariantCulture), color));
				}
			}
			return list;
		}
	}
}
