/*
 * Lists a project's measurements in a WinForms user control and reports the chosen ones through
 * the delegate given to the constructor. In multi-select mode each measurement becomes a row of
 * checkbox, icon and label under a three-state header checkbox, and a right-click menu selects
 * every measurement of one orientation. In single-select mode a ListView replaces the rows and at
 * most one item is reported. Handlers read _project, so Populate has to run before the user
 * interacts. Two ignore flags break the feedback loop between header and row checkboxes during
 * bulk updates, and MeasLocChanged rebuilds the rows while keeping the still-valid selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUAVIREX.Modal.Structs;
using Orientation = QUAVIREX.Modal.Structs.Orientation;

namespace ModalAnalysis
{
	public class MeasurementSelector : UserControl
	{
		/// <summary>
		/// These three lists are parallel: index i in each holds the same measurement's row. They
		/// are created only in multi-select mode.
		/// </summary>
		List<CheckBox> _listCheckBoxes;
		List<PictureBox> _listPictureBoxes;
		List<Label> _listLabels;
		
		/// <summary>
		/// Created only in single-select mode.
		/// </summary>
		ListView _listViewMeasurements;
		ModalProjectStruct _project;

		MeasurmentSelectedDelegate _msd;
		ImageList _il;
		ContextMenuStrip _contextMenu;
		
		/// <summary>
		/// Set while EvaluateCheckBoxMainState writes the header state, so
		/// checkBoxMain_CheckedChanged does not push that state back onto the rows.
		/// </summary>
		bool _ignoreMainCheck;
		/// <summary>
		/// Set during bulk row changes so each row's CheckedChanged does not invoke the delegate;
		/// the bulk caller reports once at the end.
		/// </summary>
		bool _ignoreChildCheck;

		bool _multiSelect;

		private IContainer components = null;
		private CheckBox checkBoxMain;
		private Label labelMain;

		public MeasurementSelector(MeasurmentSelectedDelegate msd, bool multiSelect)
		{
			InitializeComponent();

			_contextMenu = new ContextMenuStrip();

			_msd = msd;
			_multiSelect = multiSelect;

			// Multi-select keeps the designer's header checkbox and label; single-select removes
			// them and fills the control with the list view.
			if (_multiSelect)
			{
				_listCheckBoxes = new List<CheckBox>();
				_listPictureBoxes = new List<PictureBox>();
				_listLabels = new List<Label>();

				// Catches right-clicks on empty space; every row control is wired to the same
				// handler in AddMeasurementRow.
				this.MouseClick += this_MouseClick;
			}
			else
			{
				_listViewMeasurements = new ListView();
				_listViewMeasurements.Dock = System.Windows.Forms.DockStyle.Fill;
				_listViewMeasurements.FullRowSelect = true;
				_listViewMeasurements.HideSelection = false;
				_listViewMeasurements.Location = new System.Drawing.Point(7, 23);
				_listViewMeasurements.MultiSelect = false;
				_listViewMeasurements.Size = new System.Drawing.Size(117, 280);
				_listViewMeasurements.TabIndex = 0;
				_listViewMeasurements.UseCompatibleStateImageBehavior = false;
				_listViewMeasurements.View = View.SmallIcon;
				_listViewMeasurements.SelectedIndexChanged += _listViewMeasurements_SelectedIndexChanged;
				_listViewMeasurements.SmallImageList = MainModalForm.GetImageProvider().ModalMeasurementTraceImagesList;

				this.Controls.Add(_listViewMeasurements);
				this.Controls.Remove(checkBoxMain);
				this.Controls.Remove(labelMain);
			}

			_il = MainModalForm.GetImageProvider().ModalMeasurementTraceImagesList;
		}

		private void this_MouseClick(object sender, MouseEventArgs e)
		{

			if (e.Button == MouseButtons.Right)
			{
				// The menu is rebuilt on each click, so the Z entry follows the project's current
				// IsStereo value.
				_contextMenu.Items.Clear();
				ToolStripMenuItem item1 = new ToolStripMenuItem("Select All X", null, OnShowAll_X);
				_contextMenu.Items.Add(item1);

				ToolStripMenuItem item2 = new ToolStripMenuItem("Select All Y", null, OnShowAll_Y);
				_contextMenu.Items.Add(item2);

				if (_project.IsStereo)
				{
					ToolStripMenuItem item3 = new ToolStripMenuItem("Select All Z", null, OnShowAll_Z);
					_contextMenu.Items.Add(item3);
				}

				_contextMenu.Show(System.Windows.Forms.Cursor.Position);
			}
		}

		/// <summary>
		/// Clears every row, then checks the enabled rows whose tag equals a OneZero measurement;
		/// disabled rows stay unchecked. The delegate fires once, after the loop.
		/// </summary>
		private void OnShowAll_X(object sender, EventArgs e)
		{
			_ignoreChildCheck = true;
			List<MeasurementStruct> x = _project.GetMeasurements().Where(m => m.Orientation == Orientation.OneZero).ToList<MeasurementStruct>();

			foreach (CheckBox cb in _listCheckBoxes)
			{
				cb.Checked = false; 
				foreach (MeasurementStruct m in x)
				{
					if (m.Equals(cb.Tag as MeasurementStruct))
					{
						if (cb.Enabled)
							cb.Checked = true;
					}
				}
			}

			int numSel = ProcessChildCheckedChanged();
			EvaluateCheckBoxMainState(numSel);

			_ignoreChildCheck = false;
		}

		/// <summary>
		/// Same as OnShowAll_X, for ZeroOne measurements.
		/// </summary>
		private void OnShowAll_Y(object sender, EventArgs e)
		{
			_ignoreChildCheck = true;
			List<MeasurementStruct> x = _project.GetMeasurements().Where(m => m.Orientation == Orientation.ZeroOne).ToList<MeasurementStruct>();
			
			foreach (CheckBox cb in _listCheckBoxes)
			{
				cb.Checked = false;
				foreach (MeasurementStruct m in x)
				{
					if (m.Equals(cb.Tag as MeasurementStruct))
					{
						if (cb.Enabled)
							cb.Checked = true;
					}
				}
			}

			int numSel = ProcessChildCheckedChanged();
			EvaluateCheckBoxMainState(numSel);

			_ignoreChildCheck = false;
		}

		/// <summary>
		/// Same as OnShowAll_X, for OneOne measurements.
		/// </summary>
		private void OnShowAll_Z(object sender, EventArgs e)
		{
			_ignoreChildCheck = true;
			List<MeasurementStruct> x = _project.GetMeasurements().Where(m => m.Orientation == Orientation.OneOne).ToList<MeasurementStruct>();

			foreach (CheckBox cb in _listCheckBoxes)
			{
				cb.Checked = false;
				foreach (MeasurementStruct m in x)
				{
					if (m.Equals(cb.Tag as MeasurementStruct))
					{
						if (cb.Enabled)
							cb.Checked = true;
					}
				}
			}


			int numSel = ProcessChildCheckedChanged();
			EvaluateCheckBoxMainState(numSel);

			_ignoreChildCheck = false;
		}

		/// <summary>
		/// Appends rows without clearing first, so a caller that repopulates must empty the lists
		/// or the list view beforehand, as MeasLocChanged does.
		/// </summary>
		public void Populate(ModalProjectStruct project)
		{
			_project = project;

			foreach (MeasurementStruct m in project.GetMeasurements())
			{
				AddMeasurementRow(m);
			}

			LayoutControls();

		}

		private void AddMeasurementRow(MeasurementStruct m)
		{
			// A measurement whose parent location is not found gets no row at all.
			MeasurementLocationStruct mls = _project.FindMeasurementLocation(m.ParentId);
			if (mls == null)
			{
				return;
			}
			int imageIndex = 0;

			if (mls.ItemType == ItemType.Meterpoint)
			{
				imageIndex = 22;
			}
			else if (mls.ItemType == ItemType.Referencepoint)
			{
				imageIndex = 21;
			}
			else
			{
				// Ordinary locations use three icons each, one per orientation, wrapping after
				// seven locations. Example: Index 3 with ZeroOne gives (3-1)*3+1 = 7; Index 8 with
				// OneOne gives 21+2 = 23, and 23 % 21 = 2.
				imageIndex = (((mls.Index - 1) * 3));
				if (m.Orientation == Orientation.ZeroOne)
				{
					imageIndex += 1;
				}
				else if (m.Orientation == Orientation.OneOne)
				{
					imageIndex += 2;
				}
				imageIndex %= 21;

			}

			if (_multiSelect)
			{
				CheckBox chkBox = new CheckBox();
				chkBox.AutoSize = false;
				chkBox.Size = new Size(16, 24);
				chkBox.Tag = m;
				chkBox.CheckedChanged += measLoc_CheckedChanged;
				chkBox.MouseClick += this_MouseClick;
				_listCheckBoxes.Add(chkBox);

				PictureBox pb = new PictureBox();
				pb.Size = new Size(16, 16);
				pb.Tag = m;
				pb.SizeMode = PictureBoxSizeMode.Zoom;
				pb.Image = _il.Images[imageIndex];
				pb.MouseClick += this_MouseClick;
				_listPictureBoxes.Add(pb);

				Label lbl = new Label();
				lbl.AutoSize = false;
				lbl.Size = new Size(95, 20);
				lbl.Tag = m;
				lbl.Text = m.Name;
				lbl.TextAlign = ContentAlignment.MiddleLeft;
				lbl.MouseClick += this_MouseClick;
				_listLabels.Add(lbl);

				// Rows whose orientation has no data are disabled, and the bulk selections skip
				// disabled rows.
				bool mldMissing = mls.CheckForMissingMeasData(m.Orientation);

				if (mldMissing)
				{
					chkBox.Enabled = false;
					pb.Enabled = false;
					lbl.Enabled = false;
				}
				else
				{
					chkBox.Enabled = true;
					pb.Enabled = true;
					lbl.Enabled = true;
				}
			}
			else
			{
				int numRows = _listViewMeasurements.Items.Count;

				ListViewItem lvi = new ListViewItem(m.Name);
				lvi.Tag = m;
				lvi.ImageIndex = imageIndex;

				_listViewMeasurements.Items.Add(lvi);
			}
		}

		/// <summary>
		/// Runs when the user toggles one row; bulk updates are filtered out by _ignoreChildCheck.
		/// </summary>
		void measLoc_CheckedChanged(object sender, EventArgs e)
		{
			if (_ignoreChildCheck)
				return;

			int numSel = ProcessChildCheckedChanged();
			EvaluateCheckBoxMainState(numSel);
		}

		/// <summary>
		/// The count is compared against all rows, disabled ones included. Example: with 5 rows, 0
		/// checked gives Unchecked, 5 gives Checked and 2 gives Indeterminate, so checking every
		/// enabled row while one row is disabled still shows Indeterminate.
		/// </summary>
		private void EvaluateCheckBoxMainState(int numSel)
		{
			_ignoreMainCheck = true;

			if (numSel == 0)
			{
				checkBoxMain.CheckState = CheckState.Unchecked;
			}
			else if (numSel == _listCheckBoxes.Count)
			{
				checkBoxMain.CheckState = CheckState.Checked;
			}
			else
			{
				checkBoxMain.CheckState = CheckState.Indeterminate;
			}

			_ignoreMainCheck = false;
		}

		/// <summary>
		/// Reports the current selection to the delegate and returns its size, which callers pass
		/// on to EvaluateCheckBoxMainState.
		/// </summary>
		private int ProcessChildCheckedChanged()
		{
			List<MeasurementStruct> selectedMeas = GetSelectedMeasurements();
			int numSel = selectedMeas.Count;
			_msd.Invoke(selectedMeas);
			return numSel;
		}

		/// <summary>
		/// Unchecked clears every row; Checked or Indeterminate checks only the enabled rows. The
		/// delegate is then called once with the result.
		/// </summary>
		private void checkBoxMain_CheckedChanged(object sender, EventArgs e)
		{
			if (_ignoreMainCheck)
				return;

			_ignoreChildCheck = true;

			if (checkBoxMain.CheckState == CheckState.Unchecked)
			{
				// uncheck everything
				foreach (CheckBox c in _listCheckBoxes)
				{
					c.Checked = false;
				}
			}
			else
			{
				foreach (CheckBox c in _listCheckBoxes)
				{
					if (c.Enabled)
						c.Checked = true;
				}
			}

			_ignoreChildCheck = false;

			ProcessChildCheckedChanged();
		}

		/// <summary>
		/// In multi-select mode, selected measurements whose location is gone or whose data is
		/// missing are dropped before the rebuild. Matching afterwards is by Id, because the
		/// rebuilt rows carry the tags supplied by the project again. Restoring a checkbox with the
		/// ignore flag off fires measLoc_CheckedChanged, so the delegate is called once per
		/// restored row.
		/// </summary>
		public void MeasLocChanged()
		{
			// get list of measurements that are selected ONLY that are valid
			// then repopulate data, and reselect measurements that were previously selected
			List<MeasurementStruct> currentlySelectedMeas  = GetSelectedMeasurements();

			if (_multiSelect)
			{
				List<MeasurementStruct> validMeasurments = new List<MeasurementStruct>();

				foreach (MeasurementStruct m in currentlySelectedMeas)
				{
					MeasurementLocationStruct mls = _project.FindMeasurementLocation(m.ParentId);

					bool missingData = false;

					if (mls != null)
						missingData = mls.CheckForMissingMeasData(m.Orientation);
					else
						missingData = true;

					if (!missingData)
						validMeasurments.Add(m);
				}

				currentlySelectedMeas = validMeasurments;

				_listCheckBoxes.Clear();
				_listLabels.Clear();
				_listPictureBoxes.Clear();
			}
			else
			{
				_listViewMeasurements.Clear();
			}

			Populate(_project);
			LayoutControls();

			foreach (MeasurementStruct m in currentlySelectedMeas)
			{
				if (_multiSelect)
				{
					foreach (CheckBox cb in _listCheckBoxes)
					{
						if ((cb.Tag as MeasurementStruct).Id == m.Id)
							cb.Checked = true;
					}
				}
				else
				{
					foreach (ListViewItem lvi in _listViewMeasurements.Items)
					{
						if ((lvi.Tag as MeasurementStruct).Id == m.Id)
							lvi.Selected = true;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the control collection from scratch, header first and then rows 20 px apart
		/// from y = 30. The icon sits 4 px and the label 2 px lower to line up with the checkbox.
		/// Example: the third row (ui = 2) is placed at y = 70.
		/// </summary>
		private void LayoutControls()
		{
			if (!_multiSelect)
				return;

			// layout controls
			int checkBoxX = 10;
			int pictureBoxX = 28;
			int labelX = 46;
			int nextY = 30;

			this.Controls.Clear();

			this.Controls.Add(labelMain);
			this.Controls.Add(checkBoxMain);

			labelMain.Location = new Point(40, 13);
			checkBoxMain.Location = new Point(10, 13);

			for (int ui = 0; ui < _listCheckBoxes.Count; ui++)
			{
				_listCheckBoxes[ui].Location = new Point(checkBoxX, nextY);
				this.Controls.Add(_listCheckBoxes[ui]);

				_listPictureBoxes[ui].Location = new Point(pictureBoxX, nextY + 4);
				this.Controls.Add(_listPictureBoxes[ui]);

				_listLabels[ui].Location = new Point(labelX, nextY + 2);
				this.Controls.Add(_listLabels[ui]);

				nextY += 20;
			}
		}

		/// <summary>
		/// Multi-select returns the checked rows in row order; single-select returns at most the
		/// first selected item.
		/// </summary>
		public List<MeasurementStruct> GetSelectedMeasurements()
		{
			List<MeasurementStruct> fsd = new List<MeasurementStruct>();

			if (_multiSelect)
			{
				foreach (CheckBox cb in _listCheckBoxes)
				{
					if (cb.Checked)
						fsd.Add(cb.Tag as MeasurementStruct);
				}
			}
			else if (_listViewMeasurements.SelectedItems.Count > 0)
			{
				fsd.Add(_listViewMeasurements.SelectedItems[0].Tag as MeasurementStruct);
			}

			
			return fsd;
			
		}

		/// <summary>
		/// Moving the selection can fire this once with nothing selected; that case returns early,
		/// so the delegate never receives an empty list from here.
		/// </summary>
		private void _listViewMeasurements_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_listViewMeasurements.SelectedItems.Count == 0)
				return;

			List<MeasurementStruct> fsd = new List<MeasurementStruct>();

			fsd.Add(_listViewMeasurements.SelectedItems[0].Tag as MeasurementStruct);

			int meascount = fsd.Count;
			_msd.Invoke(fsd);
		}

		/// <summary>
		/// Works on the list view, which exists only in single-select mode. Setting Selected raises
		/// SelectedIndexChanged, which reports the item to the delegate.
		/// </summary>
		public void SelectMeas(MeasurementStruct meas)
		{
			foreach (ListViewItem lvi in _listViewMeasurements.Items)
			{
				if ((lvi.Tag as MeasurementStruct).Id == meas.Id)
					lvi.Selected = true;
			}
		}

		/// <summary>
		/// Disposes designer-owned components before the base control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The header checkbox is ThreeState so EvaluateCheckBoxMainState can show
		/// Indeterminate.
		/// </summary>
		private void InitializeComponent()
		{
			this.checkBoxMain = new System.Windows.Forms.CheckBox();
			this.labelMain = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// checkBoxMain
			// 
			this.checkBoxMain.AutoSize = true;
			this.checkBoxMain.Location = new System.Drawing.Point(10, 13);
			this.checkBoxMain.Name = "checkBoxMain";
			this.checkBoxMain.Size = new System.Drawing.Size(15, 14);
			this.checkBoxMain.TabIndex = 0;
			this.checkBoxMain.ThreeState = true;
			this.checkBoxMain.UseVisualStyleBackColor = true;
			this.checkBoxMain.CheckedChanged += new System.EventHandler(this.checkBoxMain_CheckedChanged);
			// 
			// labelMain
			// 
			this.labelMain.AutoSize = true;
			this.labelMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelMain.Location = new System.Drawing.Point(40, 13);
			this.labelMain.Name = "labelMain";
			this.labelMain.Size = new System.Drawing.Size(71, 13);
			this.labelMain.TabIndex = 1;
			this.labelMain.Text = "Measurement";
			// 
			// MeasurementSelector
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.Controls.Add(this.labelMain);
			this.Controls.Add(this.checkBoxMain);
			this.Name = "MeasurementSelector";
			this.Size = new System.Drawing.Size(126, 199);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
