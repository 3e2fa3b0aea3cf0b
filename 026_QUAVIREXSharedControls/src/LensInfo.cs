using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls {
	/// <summary>
	/// One lens of a lens set: its focal length (mm) and the colour band that marks it.
	/// Quavirex lenses come with the set; user lenses (UserLensInfo) are defined in UserLensEditor.
	/// </summary>
	public class LensInfo {
		public LensInfo(LensSetType setType, float focalLength, Color? bandColor) {
			SetType		= setType;
			FocalLength	= focalLength;
			BandColor	= bandColor;
		}

		public LensSetType	SetType		{ get; set; }
		public float		FocalLength	{ get; set; }
		public Color?		BandColor	{ get; set; }

		public virtual bool	IsQuavirex	{ get { return true; } }

		public override string ToString() {
			return FocalLength.ToString("0.#") + " mm";
		}

		/// <summary>
		/// Owner-draw handler of a focal length combo: a lens item is drawn as its colour band
		/// followed by its text; any other item (the "edit" entry) as plain text.
		/// </summary>
		public static void DrawLensComboItem(object sender, DrawItemEventArgs e) {
			e.DrawBackground();
			if (e.Index >= 0) {
				object		item	= ((ComboBox)sender).Items[e.Index];
				Rectangle	text	= e.Bounds;
				LensInfo	lens	= item as LensInfo;
				if (lens != null) {
					Rectangle	band = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, e.Bounds.Height * 2, e.Bounds.Height - 4);
					using (SolidBrush b = new SolidBrush(lens.BandColor ?? Color.Transparent)) {
						e.Graphics.FillRectangle(b, band);
					}
					text = new Rectangle(band.Right + 4, e.Bounds.Y, e.Bounds.Width - band.Width - 6, e.Bounds.Height);
				}
				TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
			}
			e.DrawFocusRectangle();
		}
	}
}
