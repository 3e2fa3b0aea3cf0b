/*
 * Edits the ROI name display options held in a shared settings object. On Load the current
 * settings are copied into the controls, and the font is kept in a private copy that the font
 * button replaces. Only when the form closes with an OK result, and not during an application
 * exit, are the values written back and persisted. Touch mode, chosen at construction, enlarges
 * and repositions the controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
	public partial class RoiOptionsDialog : Form
	{
		private QUAVIREX_log _logger;
		private AppSettingsShared _appSettingsShared;

		#region Members

		protected bool inActivate;

		bool _touchUIMode = false;

		const int _minHeightTouch = 400;

		/// <summary>
		/// Font being edited. It is loaded from the settings on Load, replaced by the font dialog,
		/// and written back only on OK.
		/// </summary>
		private Font _roiNameFont = null;

		private bool _inUpdate;

		private bool _userTextEntry;

		#endregion

		#region Construction

		public RoiOptionsDialog(QUAVIREX_log logger, AppSettingsShared appSettingsShared, bool touchUIMode = false)
		{
			InitializeComponent();
			_logger = logger;
			_touchUIMode = touchUIMode;

			if (_touchUIMode)
			{
				SetupForTouch();
			}

			DoubleBuffered = true;

			_appSettingsShared = appSettingsShared;

			// Places btnHidden beyond the right and top edges of the client area, so it lies
			// outside the visible region.
			this.btnHidden.Location = new System.Drawing.Point(this.ClientRectangle.Right + 10, this.ClientRectangle.Top - 10);
		}

		#endregion

		#region Private Members

		private void btnFont_Click(object sender, EventArgs e)
		{
			// Reopens the font dialog after an ArgumentException from an unsupported font. Any
			// other exception is rethrown, and both OK and Cancel reach the break.
			while (true)
			{
				FontDialog dlg = new FontDialog();
				dlg.Font = _roiNameFont;
				try
				{
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						_roiNameFont = dlg.Font;
						SetFontText();
					}
				}
				catch (Exception ex)
				{
					if (ex is ArgumentException)
					{
						MessageBox.Show(this, "Unsupported font selected. Please choose another font.", "Invalid Font");
						continue;
					}
					else
						throw ex;
				}

				break;
			}
		}

		private void RoiOptionsDialog_FormClosing(object sender, FormClosingEventArgs e)
		{

			// Closes caused by Application.Exit skip saving, even with an OK result.
			if (e.CloseReason == CloseReason.ApplicationExitCall) return;

			if (DialogResult == DialogResult.OK)
			{
				_appSettingsShared.ShowRoiNames = chkShowDispName.Checked;
				// Sets the scheme by cast: 1 when rbLetter is checked, 0 otherwise.
				_appSettingsShared.RoiNamingScheme = (enRoiNamingScheme)(rbLetter.Checked ? 1 : 0);
				_appSettingsShared.RoiNamePrefix = txtPrefix.Text;
				_appSettingsShared.SetRoiNameFont(_roiNameFont);
				_appSettingsShared.WritePreferences();
			}
		}

		private void RoiOptionsDialog_Load(object sender, EventArgs e)
		{
			// True while the settings are copied into the controls, and cleared once the font text
			// is shown.
			_inUpdate = true;
			chkShowDispName.Checked = _appSettingsShared.ShowRoiNames;
			rbLetter.Checked = (_appSettingsShared.RoiNamingScheme == enRoiNamingScheme.Letter);
			rbNumber.Checked = (_appSettingsShared.RoiNamingScheme != enRoiNamingScheme.Letter);
			txtPrefix.Text = _appSettingsShared.RoiNamePrefix;
			// Load dereferences _appSettingsShared, so it must be set by the constructor or
			// SetSharedPreferences before the form is shown.
			_roiNameFont = _appSettingsShared.GetRoiNameFont();
			SetFontText();
			_inUpdate = false;
		}

		/// <summary>
		/// Finds the form's direct child that ContainsFocus, then descends through whichever nested
		/// child also contains focus until none does or there are no children. For example, focus
		/// in txtFontValue goes from gbFont to txtFontValue. focusedText is true when that leaf is
		/// a TextBox, RichTextBox or UpDownBase.
		/// </summary>
		protected void CheckFocus(out Control focusedControl, out bool focusedText)
		{
			focusedControl = null;
			focusedText = false;

			int numControls = Controls.Count;
			for (int i = 0; i < numControls; i++)
			{
				Control control = Controls[i];
				if (!control.ContainsFocus) continue;   // this is not the one

				while (control.Controls.Count > 0)
				{
					int numSubControls = control.Controls.Count;
					Control parent = control;
					for (int j = 0; j < numSubControls; j++)
					{
						Control subControl = control.Controls[j];
						if (!subControl.ContainsFocus) continue;	// this is not the one
						control = subControl;
						break;
					}
					if (control == parent) break;
				}

				focusedControl = control;

				break;
			}

			if (focusedControl != null)
			{
				if (focusedControl is TextBox || focusedControl is RichTextBox || focusedControl is UpDownBase)
					focusedText = true;
			}
		}

		public void RoiOptionsDialog_KeyDown(object sender, KeyEventArgs e)
		{
			Control control;
			bool focusedText;
			CheckFocus(out control, out focusedText);
		}

		private void SetFontText()
		{
			// The size is rounded to a whole number before formatting, so 9.75 shows as "10". A
			// size that rounds to 0 gives an empty string with "#.#".
			txtFontValue.Text = _roiNameFont.FontFamily.Name.ToString() + " " + _roiNameFont.Style.ToString() + " " + Math.Round(_roiNameFont.Size).ToString("#.#");
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			Control control;
			bool focusedText;
			CheckFocus(out control, out focusedText);

			return base.ProcessCmdKey(ref msg, keyData);
		}

		public void SetSharedPreferences(AppSettingsShared appSettingsShared)
		{
			_appSettingsShared = appSettingsShared;
		}

		#endregion

		#region Touch UI

		private void SetupForTouch()
		{
			SuspendLayout();

			// Fixed pixel sizes and positions replace the resource layout for touch use.
			Width = 500;
		
			Font touchFont = new System.Drawing.Font("Segoe UI", 14.25F);

			gbNameScheme.Font = touchFont;
			gbNameScheme.Size = new Size(465, 74);
			gbNameScheme.Location = new Point(12, 4);

			rbNumber.Font = touchFont;
			rbNumber.Location = new Point(6, 8 * 4);

			rbLetter.Font = touchFont;
			rbLetter.Location = new Point(168, 8 * 4);

			// Moves the font group to 10 pixels below the client area as it stood before this
			// resize; the form then grows to the touch height so the group shows.
			gbFont.Location = new Point(0, this.ClientRectangle.Bottom + 10);
			gbFont.Size = new Size(480, 50);
			Height = _minHeightTouch;

			txtFontValue.Font = touchFont;
			txtFontValue.Location = new System.Drawing.Point(79, 9);
			txtFontValue.Size = new System.Drawing.Size(337, 26);

			btnFont.Font = touchFont;
			btnFont.Location = new Point(422, 3);
			btnFont.Size = new Size(50, 6 * 7);

			ResumeLayout(false);
		}

		#endregion
	}
}
