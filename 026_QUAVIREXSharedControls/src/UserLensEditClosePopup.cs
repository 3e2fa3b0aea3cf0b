using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls {
	/// <summary>
	/// Asked when UserLensEditor is closed with unsaved edits: Yes keeps them, No drops them.
	/// </summary>
	public class UserLensEditClosePopup : Form {
		public UserLensEditClosePopup() {
			Text			= "Define Lenses";
			FormBorderStyle	= FormBorderStyle.FixedDialog;
			StartPosition	= FormStartPosition.CenterParent;
			MinimizeBox		= MaximizeBox = false;
			ClientSize		= new Size(320, 110);

			Label	lbl		= new Label { Text = "Save the changes made to the lenses?", Location = new Point(12, 16), AutoSize = true };
			Button	btnYes	= new Button { Text = "Yes", DialogResult = DialogResult.Yes, Location = new Point(140, 70) };
			Button	btnNo	= new Button { Text = "No", DialogResult = DialogResult.No, Location = new Point(228, 70) };
			Controls.AddRange(new Control[] { lbl, btnYes, btnNo });
			AcceptButton	= btnYes;
			CancelButton	= btnNo;
		}
	}
}
