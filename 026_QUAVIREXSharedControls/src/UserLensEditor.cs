/*
 * A dialog for editing the user-defined lenses of one set type in a LensSet, one row per lens with
 * a focal length box, a color swatch and a remove button. On load, each lens matching the set's
 * type becomes a row holding a new UserLensInfo built from it, and that object is the Tag of all
 * three controls in the row, so edits are written into it. Every add or remove is followed by
 * UpdateControls, which positions the rows and resizes the panel and window. On closing with
 * changes, it confirms if needed, validates focal lengths, then rebuilds the set's list from
 * lenses of other types plus the rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls {
	public class UserLensEditor : Form {
		private ImageProvider			_imageProvider;
		/// <summary>
		/// These three lists are parallel: index n in each holds the controls of the same row, and
		/// UpdateControls throws if their counts differ.
		/// </summary>
		private List<FloatTextBox>		_listFocLen;
		private List<Panel>				_listColor;
		private List<PictureButton>		_listRemove;

		/// <summary>
		/// Sizes and X positions are read from the designer's template row in the constructor, so
		/// new rows follow whichever layout was initialized.
		/// </summary>
		private Size					_focLenSize;
		private Size					_colorSize;
		private Size					_removeSize;

		private int						_focLenX;
		private int						_colorX;
		private int						_removeX;

		/// <summary>
		/// Vertical center of the first row in panel coordinates; each later row is one _rowHeight
		/// + ROW_SEP below the previous.
		/// </summary>
		private int						_1stRowCenterY;
		private int						_rowHeight;

		private ColorDialog				_cd;

		private AppSettingsShared		_appSettingsShared;
		private LensSet					_lensSet;


		const int	ROW_SEP = 6;
		const int	ADD_SEP = 10;

		const float	MIN_FL = 1f;
		const float	MAX_FL = 200f;

		/// <summary>
		/// Set by any edit, add or remove and cleared after loading; FormClosing only confirms,
		/// validates and saves when it is true.
		/// </summary>
		bool			_isDirty;

		/// <summary>
		/// Reset to -1 by each UpdateControls, set to a box's value when it gains or loses focus,
		/// and set to 0 when the row holding that value is removed.
		/// </summary>
		private float		_activeFocalLength = -1f;

		/// <summary>
		/// The layout method must run first because the template controls it creates are measured
		/// here and then taken out of the panel.
		/// </summary>
		public UserLensEditor(ImageProvider imageProvider, LensSet lensSet, AppSettingsShared appSettingsShared, bool touchUIMode = false) {
			if (touchUIMode) {
				InitializeComponentTouchUI();
			}
			else {
				InitializeComponent();
			}

			_imageProvider		= imageProvider;
			_lensSet			= lensSet;
			_appSettingsShared	= appSettingsShared;

			_listFocLen		= new List<FloatTextBox>();
			_listColor		= new List<Panel>();
			_listRemove		= new List<PictureButton>();

			_focLenSize		= textBoxFocLenTarget.Size;
			_focLenX		= textBoxFocLenTarget.Location.X;

			_colorSize		= pnlColorTarget.Size;
			_colorX			= pnlColorTarget.Location.X;

			_removeX		= rbDeleteTarget.Location.X;

			// Only this button's size is used; it is built with the same arguments as each row's
			// remove button, so the measured size matches.
			PictureButton	r = _imageProvider.BuildButton(79, 79, 80, enButtonSize.Small, false, false);
			_removeSize		= r.Size;

			_rowHeight		= pnlColorTarget.Height;
			_1stRowCenterY	= (pnlColorTarget.Top + pnlColorTarget.Bottom) / 2;

			// The designer's panel height is the smallest panel allowed, and the fixed difference
			// to the window height lets UpdateControls resize the window together with the panel.
			_minPanelHeight			= pnlLenses.Height;
			_panelWindowHeightDelta = this.Height - pnlLenses.Height;

			// Removing the templates keeps them from showing as an extra row; rows are added later
			// by AddLensRow.
			pnlLenses.Controls.Remove(textBoxFocLenTarget);
			pnlLenses.Controls.Remove(pnlColorTarget);
			pnlLenses.Controls.Remove(rbDeleteTarget);
		}

		private	int		_panelWindowHeightDelta;
		private	int		_minPanelHeight;
		private int		_panelBottomPad;

		const int MAX_PANEL_HEIGHT = 400;

		private void UserLensEditor_Load(object sender, EventArgs e) {
			_panelBottomPad = ROW_SEP;

			// RemoveLensRow marks the editor dirty, so the flag is cleared again only after the
			// rows are rebuilt.
			RemoveAllRows();

			// SaveLensList stores these new objects and replaces the original lenses of this set
			// type, so the originals are left unchanged unless the dialog is saved.
			foreach (UserLensInfo lens in _lensSet.UserLensList) {
				if (lens.SetType == _lensSet.SetType) {
					AddLensRow(new UserLensInfo(lens));
				}
			}

			_isDirty = false;	// Just loaded

			UpdateControls();
		}

		/// <summary>
		/// Appends a row's three controls to the lists and the panel without positioning them;
		/// callers must call UpdateControls afterwards. A null lens gives a value of 0 and a
		/// transparent swatch.
		/// </summary>
		private void AddLensRow(UserLensInfo lens) {
			// Focal Length
			FloatTextBox fltb = new FloatTextBox();
			fltb.Tag		= lens;
			fltb.Value		= lens != null ? lens.FocalLength : 0f;
			fltb.TextChanged += new System.EventHandler(FocLen_TextChanged);
			fltb.GotFocus	+= new System.EventHandler(FocLen_FocusChanged);
			fltb.LostFocus	+= new System.EventHandler(FocLen_FocusChanged);

			fltb.Size		= _focLenSize;

			_listFocLen.Add(fltb);

			pnlLenses.Controls.Add(fltb);

			// Color
			Panel p			= new Panel();
			p.Tag			= lens;
			// BandColor is optional; a lens without one shows a transparent swatch.
			p.BackColor		= lens != null && lens.BandColor != null ? lens.BandColor.Value : Color.Transparent;
			p.BorderStyle	= BorderStyle.FixedSingle;
			p.Click			+= new System.EventHandler(panelColor_Click);
			p.Size			= _colorSize;

			_listColor.Add(p);

			pnlLenses.Controls.Add(p);

			// Remove
			PictureButton r	= _imageProvider.BuildButton(79, 79, 80, enButtonSize.Small, false, false);
			r.Tag			= lens;
			r.Click			+= new System.EventHandler(buttonRemove_Click);

			_listRemove.Add(r);

			pnlLenses.Controls.Add(r);

			fltb.Focus();
		}

		/// <summary>
		/// Unhooks handlers and removes the row's controls from the panel and from all three lists
		/// at the same index, keeping the lists aligned; callers must call UpdateControls to close
		/// the gap.
		/// </summary>
		private void RemoveLensRow(int idx) {
			// Focal Length
			if (_listFocLen[idx].Value == _activeFocalLength) {
				_activeFocalLength = 0;
			}

			// Removal with a new delegate works because delegates with the same target and method
			// compare equal.
			_listFocLen[idx].TextChanged	-= new System.EventHandler(FocLen_TextChanged);
			_listFocLen[idx].GotFocus		-= new System.EventHandler(FocLen_FocusChanged);
			_listFocLen[idx].LostFocus		-= new System.EventHandler(FocLen_FocusChanged);

			pnlLenses.Controls.Remove(_listFocLen[idx]);

			_listFocLen.RemoveAt(idx);

			// Color
			pnlLenses.Controls.Remove(_listColor[idx]);

			_listColor[idx].Click			-= new System.EventHandler(panelColor_Click);

			_listColor.RemoveAt(idx);

			// Remove
			pnlLenses.Controls.Remove(_listRemove[idx]);

			_listRemove[idx].Click			-= new System.EventHandler(buttonRemove_Click);

			_listRemove.RemoveAt(idx);

			_isDirty = true;
		}

		/// <summary>
		/// Always removes index 0 until nothing is left, so indexes stay valid while the lists
		/// shrink.
		/// </summary>
		private void RemoveAllRows() {
			while (_listFocLen.Count > 0)
				RemoveLensRow(0);
		}

		public float ActiveFocalLength { get { return _activeFocalLength; } }

		/// <summary>
		/// Panel height is first row center + n × (row height + 6) − 6, kept between the designer
		/// height and 400. With the touch layout's designer sizes (center 24, row 42), 12 rows give
		/// 24 + 12 × 48 − 6 = 594, so the panel is held at 400 and scrolls.
		/// </summary>
		private void UpdateControls() {
			// Keep track of active focal length
			_activeFocalLength = -1f;

			int	n = _listFocLen.Count;

			if (_listColor.Count != n || _listColor.Count != n || _listRemove.Count != n)
				throw new Exception("UserLensEditor.UpdateControls - Internal Inconsistency");

			// Caps the list at 12 rows by disabling the add button; existing rows are not limited.
			btnAdd.Enabled = (n < 12);	// Max 12 additional lenses

			// Dynamically adjust panel size
			pnlLenses.Height = _1stRowCenterY + (n * (_rowHeight + ROW_SEP)) - ROW_SEP;

			if (pnlLenses.Height < _minPanelHeight) {
				pnlLenses.Height = _minPanelHeight;
			}

			if (pnlLenses.Height > MAX_PANEL_HEIGHT) {
				pnlLenses.Height = MAX_PANEL_HEIGHT;
				pnlLenses.AutoScroll = true;
			}

			// The window height follows the panel height so the buttons anchored to the bottom
			// stay below the rows.
			this.Height	= pnlLenses.Height + _panelWindowHeightDelta;

			// Update rows

			int	y = _1stRowCenterY + pnlLenses.AutoScrollPosition.Y;

			for (int idx = 0; idx < n; idx++) {
				// Each control is centered vertically on the row's y, so controls of different
				// heights line up.
				_listFocLen[idx].Location	= new Point(_focLenX, y - (_listFocLen[idx].Height / 2));
				_listColor[idx].Location	= new Point(_colorX, y - (_listColor[idx].Height / 2));
				_listRemove[idx].Location	= new Point(_removeX, y - (_listRemove[idx].Height / 2));

				y += _rowHeight + ROW_SEP;
			}

			if (n > 0) {
				// Brings the last row into view, which is where AddLensRow appends a new lens.
				pnlLenses.ScrollControlIntoView(_listFocLen[n - 1]);
			}
		}

		// Click Handling

		private void FocLen_TextChanged(object sender, EventArgs e) {
			// Writes the box value into the row's lens only when it differs, so a change that
			// leaves the value the same does not mark the editor dirty. The trace line logs the
			// value before the update.
			FloatTextBox	fltb = sender as FloatTextBox;

			if (fltb != null && fltb.Tag != null) {
				LensInfo	lens = (LensInfo)fltb.Tag;

				if (lens.FocalLength != fltb.Value) {
					Trace.WriteLine("fl -> " + lens.FocalLength.ToString());

					lens.FocalLength = fltb.Value;

					_isDirty = true;
				}
			}
		}

		/// <summary>
		/// Handles both GotFocus and LostFocus, so the last box to gain or lose focus sets
		/// ActiveFocalLength.
		/// </summary>
		private void FocLen_FocusChanged(object sender, EventArgs e) {
			FloatTextBox	fltb = sender as FloatTextBox;

			if (fltb != null) {
				_activeFocalLength = fltb.Value;
			}
		}

		/// <summary>
		/// The color dialog is created on first use and reused. Its custom colors come from the
		/// shared settings and are written back and persisted only when they differ, and the lens
		/// is marked dirty only when the chosen color differs from its BandColor.
		/// </summary>
		private void panelColor_Click(object sender, EventArgs e) {

			if (_cd == null) {
				_cd = new ColorDialog();
			}

			Panel	p = sender as Panel;

			_cd.Color = p.BackColor;

			if (_appSettingsShared != null) {
				_cd.CustomColors = _appSettingsShared.CustomColors;
			}

			if (_cd.ShowDialog() == DialogResult.OK) {
				p.BackColor = _cd.Color;

				LensInfo	lens = (LensInfo)p.Tag;

				if (lens.BandColor != p.BackColor) {
					lens.BandColor = p.BackColor;

					_isDirty = true;
				}

				if (_appSettingsShared != null && !_appSettingsShared.CustomColorsMatch(_cd.CustomColors)) {
					_appSettingsShared.CustomColors = _cd.CustomColors;
					_appSettingsShared.WritePreferences();
				}
			}
		}

		/// <summary>
		/// Finds the row by comparing each remove button's Tag with this button's lens reference,
		/// removes only the first match, and always lays out the rows again.
		/// </summary>
		private void buttonRemove_Click(object sender, EventArgs e) {
			PictureButton bt = sender as PictureButton;

			if (bt.Tag != null) {
				LensInfo		li = (LensInfo)bt.Tag;

				for (int n = 0; n < _listRemove.Count; n++) {
					if (_listRemove[n].Tag == li) {
						RemoveLensRow(n);
						break;
					}
				}
			}

			UpdateControls();
		}

		/// <summary>
		/// A new lens starts with a focal length of 0, which is below MIN_FL, so closing with OK
		/// fails validation until the user enters a value.
		/// </summary>
		private void buttonAdd_Click(object sender, EventArgs e) {
			UserLensInfo	lens = new UserLensInfo(_lensSet.SetType, 0, null);

			_isDirty = true;	// New Lens details

			AddLensRow(lens);
			UpdateControls();
		}

		// Closing

		private void UserLensEditor_FormClosing(object sender, FormClosingEventArgs e) {
			// When the application is exiting, closing skips the prompt, validation and saving.
			if (e.CloseReason == CloseReason.ApplicationExitCall) {
				// Happens when controlling code calls Application.Exit
				return;
			}

			if (_isDirty) {
				// Verify dismissal
				if (DialogResult != DialogResult.OK) {
					UserLensEditClosePopup	p = new UserLensEditClosePopup();

					if (p.ShowDialog(this) == DialogResult.Yes) {
						DialogResult = DialogResult.OK;
					}
				}

				Control	offender;

				// On invalid input the close is cancelled and focus goes to the offending box, so
				// the dialog stays open for correction.
				if (DialogResult == DialogResult.OK && !ValidateLenses(out offender)) {
					// Give them the bad news
					MessageBox.Show(this, "Please enter a focal length value between " + MIN_FL.ToString("f0") + " and " + MAX_FL.ToString("f0"), "Define Lenses", MessageBoxButtons.OK, MessageBoxIcon.Hand);

					offender.Focus();

					e.Cancel = true;

					offender.Focus();
				}
				else if (DialogResult == DialogResult.OK) {
					SaveLensList();
				}
			}
		}

		/// <summary>
		/// Copies each box value into its lens in row order and stops at the first value outside 1
		/// to 200 inclusive; 0 fails and 200 passes. Rows after the failing one are not copied, and
		/// a lens flagged IsQuavirex throws.
		/// </summary>
		private bool ValidateLenses(out Control offender) {

			offender = null;

			for (int n = 0; n < _listFocLen.Count; n++) {
				LensInfo	li = (LensInfo)_listFocLen[n].Tag;

				li.FocalLength = _listFocLen[n].Value;

				if (li.FocalLength < MIN_FL || li.FocalLength > MAX_FL) {
					offender = _listFocLen[n];

					return false;
				}

				// Sanity defense
				if (li.IsQuavirex) {
					throw new Exception("UserLensEditor.ValidateLenses - Quavirex lens in user lens list");
				}
			}

			return true;
		}

		/// <summary>
		/// Builds a new list with lenses of other set types first, in their existing order, then
		/// the rows in display order, and sets it as the set's list.
		/// </summary>
		private void SaveLensList() {
			List<UserLensInfo>	ll = new List<UserLensInfo>();

			// Add back all lenses belonging to other set types
			for (int n = 0; n < _lensSet.UserLensList.Count; n++) {
				if (_lensSet.UserLensList[n].SetType != _lensSet.SetType) {
					ll.Add(_lensSet.UserLensList[n]);
				}
			}

			// Add back remaining (user defined) ones
			for (int n = 0; n < _listFocLen.Count; n++) {
				UserLensInfo	li = (UserLensInfo)_listFocLen[n].Tag;

				ll.Add(li);
			}

			_lensSet.UserLensList = ll;
		}

		#region Windows Designer Generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Panel pnlColorTarget;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Label lblFocalLength;
		private System.Windows.Forms.Label lblColor;
		private System.Windows.Forms.TextBox textBoxFocLenTarget;
		private System.Windows.Forms.Panel pnlLenses;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblMm;
		private System.Windows.Forms.RadioButton rbDeleteTarget;

		/// <summary>
		/// Disposes the component container when called from Dispose; the form's controls are
		/// handled by the base class.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Standard layout. textBoxFocLenTarget, pnlColorTarget and rbDeleteTarget form a template
		/// row used only for its geometry, and btnOK's DialogResult of OK makes a click close the
		/// modal form with OK, which FormClosing checks.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserLensEditor));
			this.btnOK = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.pnlColorTarget = new System.Windows.Forms.Panel();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.lblFocalLength = new System.Windows.Forms.Label();
			this.lblColor = new System.Windows.Forms.Label();
			this.textBoxFocLenTarget = new System.Windows.Forms.TextBox();
			this.pnlLenses = new System.Windows.Forms.Panel();
			this.rbDeleteTarget = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.lblMm = new System.Windows.Forms.Label();
			this.pnlColorTarget.SuspendLayout();
			this.pnlLenses.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(156, 91);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(91, 23);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "Finished";
			this.btnOK.UseVisualStyleBackColor = false;
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnAdd.Location = new System.Drawing.Point(15, 91);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(91, 23);
			this.btnAdd.TabIndex = 4;
			this.btnAdd.Text = "New Lens";
			this.btnAdd.UseVisualStyleBackColor = false;
			this.btnAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// pnlColorTarget
			// 
			this.pnlColorTarget.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlColorTarget.Controls.Add(this.textBox2);
			this.pnlColorTarget.Location = new System.Drawing.Point(155, 4);
			this.pnlColorTarget.Name = "pnlColorTarget";
			this.pnlColorTarget.Size = new System.Drawing.Size(23, 23);
			this.pnlColorTarget.TabIndex = 6;
			this.pnlColorTarget.Click += new System.EventHandler(this.panelColor_Click);
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(-89, -1);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(65, 20);
			this.textBox2.TabIndex = 21;
			// 
			// lblFocalLength
			// 
			this.lblFocalLength.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblFocalLength.Location = new System.Drawing.Point(12, 9);
			this.lblFocalLength.Name = "lblFocalLength";
			this.lblFocalLength.Size = new System.Drawing.Size(94, 13);
			this.lblFocalLength.TabIndex = 16;
			this.lblFocalLength.Text = "Focal Length";
			this.lblFocalLength.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// lblColor
			// 
			this.lblColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblColor.Location = new System.Drawing.Point(135, 9);
			this.lblColor.Name = "lblColor";
			this.lblColor.Size = new System.Drawing.Size(69, 13);
			this.lblColor.TabIndex = 17;
			this.lblColor.Text = "Color";
			this.lblColor.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// textBoxFocLenTarget
			// 
			this.textBoxFocLenTarget.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.textBoxFocLenTarget.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxFocLenTarget.Location = new System.Drawing.Point(14, 9);
			this.textBoxFocLenTarget.Name = "textBoxFocLenTarget";
			this.textBoxFocLenTarget.ReadOnly = true;
			this.textBoxFocLenTarget.Size = new System.Drawing.Size(89, 13);
			this.textBoxFocLenTarget.TabIndex = 21;
			this.textBoxFocLenTarget.Text = "X.XX";
			this.textBoxFocLenTarget.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// pnlLenses
			// 
			this.pnlLenses.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlLenses.Controls.Add(this.rbDeleteTarget);
			this.pnlLenses.Controls.Add(this.textBoxFocLenTarget);
			this.pnlLenses.Controls.Add(this.pnlColorTarget);
			this.pnlLenses.Location = new System.Drawing.Point(2, 45);
			this.pnlLenses.Name = "pnlLenses";
			this.pnlLenses.Size = new System.Drawing.Size(255, 30);
			this.pnlLenses.TabIndex = 22;
			// 
			// rbDeleteTarget
			// 
			this.rbDeleteTarget.AutoSize = true;
			this.rbDeleteTarget.Location = new System.Drawing.Point(221, 9);
			this.rbDeleteTarget.Name = "rbDeleteTarget";
			this.rbDeleteTarget.Size = new System.Drawing.Size(14, 13);
			this.rbDeleteTarget.TabIndex = 22;
			this.rbDeleteTarget.TabStop = true;
			this.rbDeleteTarget.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(135, 27);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(69, 13);
			this.label1.TabIndex = 24;
			this.label1.Text = "(Optional)";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblMm
			// 
			this.lblMm.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblMm.Location = new System.Drawing.Point(12, 27);
			this.lblMm.Name = "lblMm";
			this.lblMm.Size = new System.Drawing.Size(94, 13);
			this.lblMm.TabIndex = 23;
			this.lblMm.Text = "(mm)";
			this.lblMm.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// UserLensEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(259, 124);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblMm);
			this.Controls.Add(this.pnlLenses);
			this.Controls.Add(this.lblColor);
			this.Controls.Add(this.lblFocalLength);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "UserLensEditor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "User Defined Lenses";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserLensEditor_FormClosing);
			this.Load += new System.EventHandler(this.UserLensEditor_Load);
			this.pnlColorTarget.ResumeLayout(false);
			this.pnlColorTarget.PerformLayout();
			this.pnlLenses.ResumeLayout(false);
			this.pnlLenses.PerformLayout();
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Builds the same controls as InitializeComponent with larger fonts and sizes, so the
		/// constructor measures a taller row (42) and a first row center of 24, which changes the
		/// panel and window heights in UpdateControls.
		/// </summary>
		private void InitializeComponentTouchUI() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserLensEditor));
			this.btnOK = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.pnlColorTarget = new System.Windows.Forms.Panel();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.lblFocalLength = new System.Windows.Forms.Label();
			this.lblColor = new System.Windows.Forms.Label();
			this.textBoxFocLenTarget = new System.Windows.Forms.TextBox();
			this.pnlLenses = new System.Windows.Forms.Panel();
			this.rbDeleteTarget = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.lblMm = new System.Windows.Forms.Label();
			this.pnlColorTarget.SuspendLayout();
			this.pnlLenses.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnOK.Location = new System.Drawing.Point(325, 201);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(157, 50);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "Finished";
			this.btnOK.UseVisualStyleBackColor = false;
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnAdd.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.btnAdd.Location = new System.Drawing.Point(2, 201);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(157, 50);
			this.btnAdd.TabIndex = 4;
			this.btnAdd.Text = "New Lens";
			this.btnAdd.UseVisualStyleBackColor = false;
			this.btnAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// pnlColorTarget
			// 
			this.pnlColorTarget.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlColorTarget.Controls.Add(this.textBox2);
			this.pnlColorTarget.Location = new System.Drawing.Point(217, 3);
			this.pnlColorTarget.Name = "pnlColorTarget";
			this.pnlColorTarget.Size = new System.Drawing.Size(42, 42);
			this.pnlColorTarget.TabIndex = 6;
			this.pnlColorTarget.Click += new System.EventHandler(this.panelColor_Click);
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(-89, -1);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(65, 33);
			this.textBox2.TabIndex = 21;
			// 
			// lblFocalLength
			// 
			this.lblFocalLength.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.lblFocalLength.Location = new System.Drawing.Point(12, 9);
			this.lblFocalLength.Name = "lblFocalLength";
			this.lblFocalLength.Size = new System.Drawing.Size(132, 26);
			this.lblFocalLength.TabIndex = 16;
			this.lblFocalLength.Text = "Focal Length";
			this.lblFocalLength.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// lblColor
			// 
			this.lblColor.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.lblColor.Location = new System.Drawing.Point(190, 9);
			this.lblColor.Name = "lblColor";
			this.lblColor.Size = new System.Drawing.Size(108, 26);
			this.lblColor.TabIndex = 17;
			this.lblColor.Text = "Color";
			this.lblColor.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// textBoxFocLenTarget
			// 
			this.textBoxFocLenTarget.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.textBoxFocLenTarget.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxFocLenTarget.Location = new System.Drawing.Point(30, 9);
			this.textBoxFocLenTarget.Name = "textBoxFocLenTarget";
			this.textBoxFocLenTarget.ReadOnly = true;
			this.textBoxFocLenTarget.Size = new System.Drawing.Size(89, 26);
			this.textBoxFocLenTarget.TabIndex = 21;
			this.textBoxFocLenTarget.Text = "X.XX";
			this.textBoxFocLenTarget.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// pnlLenses
			// 
			this.pnlLenses.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlLenses.Controls.Add(this.rbDeleteTarget);
			this.pnlLenses.Controls.Add(this.textBoxFocLenTarget);
			this.pnlLenses.Controls.Add(this.pnlColorTarget);
			this.pnlLenses.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.pnlLenses.Location = new System.Drawing.Point(2, 89);
			this.pnlLenses.Name = "pnlLenses";
			// The constructor uses this height of 50 as the smallest panel height in touch mode.
			this.pnlLenses.Size = new System.Drawing.Size(480, 50);
			this.pnlLenses.TabIndex = 22;
			// 
			// rbDeleteTarget
			// 
			this.rbDeleteTarget.AutoSize = true;
			this.rbDeleteTarget.Location = new System.Drawing.Point(405, 15);
			this.rbDeleteTarget.Name = "rbDeleteTarget";
			this.rbDeleteTarget.Size = new System.Drawing.Size(14, 13);
			this.rbDeleteTarget.TabIndex = 22;
			this.rbDeleteTarget.TabStop = true;
			this.rbDeleteTarget.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.label1.Location = new System.Drawing.Point(190, 35);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(108, 25);
			this.label1.TabIndex = 24;
			this.label1.Text = "(Optional)";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblMm
			// 
			this.lblMm.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.lblMm.Location = new System.Drawing.Point(27, 35);
			this.lblMm.Name = "lblMm";
			this.lblMm.Size = new System.Drawing.Size(94, 26);
			this.lblMm.TabIndex = 23;
			this.lblMm.Text = "(mm)";
			this.lblMm.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// UserLensEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(484, 261);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblMm);
			this.Controls.Add(this.pnlLenses);
			this.Controls.Add(this.lblColor);
			this.Controls.Add(this.lblFocalLength);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "UserLensEditor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "User Defined Lenses";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserLensEditor_FormClosing);
			this.Load += new System.EventHandler(this.UserLensEditor_Load);
			this.pnlColorTarget.ResumeLayout(false);
			this.pnlColorTarget.PerformLayout();
			this.pnlLenses.ResumeLayout(false);
			this.pnlLenses.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
