/*
 * Shows a project's derived measurements and reports the user's selection through the delegate
 * passed to the constructor. In multi-select mode each measurement is a row made of a checkbox, an
 * icon and a label, with a three-state master checkbox over them. In single-select mode the rows
 * become items in a list view. Populate must run before any handler that reads the project. The
 * Add and auto-generate buttons create measurements and broadcast them through
 * MeasLocChangeManager, and DerivedMeasChanged and MeasLocChanged update the rows afterwards. Two
 * ignore flags stop the master checkbox and the row checkboxes from triggering each other's
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
    /// <summary>
    /// Built in one of two modes, fixed by the constructor flag. Either the three row lists or the
    /// list view exists, never both, so every method branches on _multiSelect before touching them.
    /// </summary>
    public class DerivedMeasurementSelector : UserControl
    {
        /// <summary>
        /// X positions of the three columns in every multi-select row. LOCX_LABEL and LOCX_CHECKBOX
        /// together also set the label width in LayoutControls.
        /// </summary>
        const int LOCX_CHECKBOX = 10;
        const int LOCX_PICTUREBOX = 28;
        const int LOCX_LABEL = 46;

        /// <summary>
        /// The three row lists run in parallel: index x in each holds the controls for the same
        /// derived measurement, whose object is stored in every control's Tag. Adding or removing a
        /// row must touch all three lists alike.
        /// </summary>
        private List<CheckBox> _listCheckBoxes;
        private List<PictureBox> _listPictureBoxes;
        private List<Label> _listLabels;
        /// <summary>
        /// Created only in single-select mode and null in multi-select mode.
        /// </summary>
        private ListView _listViewDerivedMeasurements;
        /// <summary>
        /// Receives the full current selection each time it changes, as a list that may be empty.
        /// </summary>
        private DerivedMeasSelectedDelegate _dmsd;
        /// <summary>
        /// Created on the first Add click and reused after that. It is repopulated before every
        /// showing.
        /// </summary>
        private AddDerivedMeasDlg _admd;
        /// <summary>
        /// Null until Populate is called.
        /// </summary>
        private ModalProjectStruct _project;
        private System.ComponentModel.IContainer components;
        private CheckBox checkBoxMain;
        private Label labelMain;
        private Button buttonAddMeas;
        private ToolTip toolTip;
        private PictureButton buttonAutoGen;
        private ContextMenuStrip _contextMenu;
        bool _multiSelect;
        /// <summary>
        /// Set while the code changes the master checkbox state, so checkBoxMain_CheckedChanged
        /// does not treat the change as a user click.
        /// </summary>
        bool _ignoreMainCheck;
        /// <summary>
        /// Set during bulk check changes, so meas_CheckedChanged stays silent and the caller can
        /// notify the delegate once at the end.
        /// </summary>
        bool _ignoreChildCheck;

        /// <summary>
        /// InitializeComponent must run first because it creates checkBoxMain, labelMain,
        /// buttonAddMeas and toolTip, which the steps below use.
        /// </summary>
        public DerivedMeasurementSelector(DerivedMeasSelectedDelegate dmsd, bool multiSelect)
        {
            this.InitializeComponent();

            _contextMenu = new ContextMenuStrip();

            _dmsd = dmsd;
            _multiSelect = multiSelect;

            if (_multiSelect == true)
            {
                _listCheckBoxes = new List<CheckBox>();
                _listPictureBoxes = new List<PictureBox>();
                _listLabels = new List<Label>();

                // Right clicks on the control's empty area open the select-all menu. Each row's
                // controls are wired to the same handler in AddDerivedMeasRow.
                this.MouseClick += this_MouseClick;
            }
            else
            {
                _listViewDerivedMeasurements = new ListView();
                _listViewDerivedMeasurements.FullRowSelect = true;
                _listViewDerivedMeasurements.HideSelection = false;
                _listViewDerivedMeasurements.Location = new System.Drawing.Point(0, 0);
                _listViewDerivedMeasurements.MultiSelect = false;
                // The bottom 35 pixels stay free for the buttons, which PositionAddButton places
                // at Height - 30.
                _listViewDerivedMeasurements.Size = new System.Drawing.Size(ClientSize.Width, ClientSize.Height - 35);
                _listViewDerivedMeasurements.TabIndex = 0;
                _listViewDerivedMeasurements.UseCompatibleStateImageBehavior = false;
                _listViewDerivedMeasurements.View = System.Windows.Forms.View.SmallIcon;
                _listViewDerivedMeasurements.SelectedIndexChanged += new System.EventHandler(_listViewDerivedMeasurements_SelectedIndexChanged);
                _listViewDerivedMeasurements.SmallImageList = MainModalForm.GetImageProvider().ModalDerivedMeasurementTraceImagesList;

                this.Controls.Add(_listViewDerivedMeasurements);
                // The master checkbox and its label are only used for checkbox rows, so
                // single-select mode drops them.
                this.Controls.Remove(checkBoxMain);
                this.Controls.Remove(labelMain);                
            }

            buttonAutoGen = MainModalForm.GetImageProvider().BuildButton((int)StandardModalResourceIcon.IDI_AUTO_GEN, (int)StandardModalResourceIcon.IDI_AUTO_GEN, 
                (int)StandardModalResourceIcon.IDI_AUTO_GEN_PRESSED, QUAVIREX.Shared.Controls.enButtonSize.XSmall, false, false);
            buttonAutoGen.Click += new EventHandler(buttonAutoGen_Click);
            // This is a temporary position. PositionAddButton later moves the button 5 pixels to
            // the right of the Add button.
            buttonAutoGen.Location = new Point(-3,-3);
            toolTip.SetToolTip(buttonAutoGen, QUAVIREX.Shared.Controls.Properties.Resources.ID_AutoGenDerivedMeasurement);
            this.Controls.Add(buttonAutoGen);
        }

        /// <summary>
        /// The menu is rebuilt on every right click, so the Z entry follows the project's current
        /// stereo setting. Because it reads _project, Populate must have run first.
        /// </summary>
        private void this_MouseClick(object sender, MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Right)
            {
                _contextMenu.Items.Clear();

                ToolStripMenuItem showAllX = new ToolStripMenuItem("Select All X", null, new System.EventHandler(OnShowAll_X));
                _contextMenu.Items.Add(showAllX);

                ToolStripMenuItem showAllY = new ToolStripMenuItem("Select All Y", null, new System.EventHandler(OnShowAll_Y));
                _contextMenu.Items.Add(showAllY);

                if (_project.IsStereo)
                {
                    ToolStripMenuItem showAllZ = new ToolStripMenuItem("Select All Z", null, new System.EventHandler(OnShowAll_Z));
                    _contextMenu.Items.Add(showAllZ);
                }

                _contextMenu.Show(System.Windows.Forms.Cursor.Position);
            }
        }


        /// <summary>
        /// Leaves checked exactly the enabled rows whose numerator orientation is X and unchecks
        /// every other row, disabled ones included. For example, with rows A (X), B (Y) and C (X,
        /// disabled), only A ends up checked and the master shows Indeterminate, 1 of 3. Rows are
        /// matched with Equals against the Tag object, not by Id.
        /// </summary>
        private void OnShowAll_X(object sender, EventArgs e)
        {
            _ignoreChildCheck = true;

            List<DerivedMeasurement> listDerivedMeas = _project.GetDerivedMeasurements().Where(x => x.Numerator.Orientation == QUAVIREX.Modal.Structs.Orientation.X).ToList();

            foreach (CheckBox cb in _listCheckBoxes)
            {
                cb.Checked = false;
                foreach (DerivedMeasurement dm in listDerivedMeas)
                {
                    if (dm.Equals(cb.Tag as DerivedMeasurement))
                    {
                        if (cb.Enabled == true)
                        {
                            cb.Checked = true;                            
                        }
                    }
                }
            }

            // Notifies the delegate once with the final selection, instead of once for each
            // checkbox changed in the loop.
            int numCbSelected = ProcessChildCheckedChanged();
            EvaluateCheckBoxMainState(numCbSelected);

            _ignoreChildCheck = false;
        }

        /// <summary>
        /// Same as OnShowAll_X, but selects rows whose numerator orientation is Y.
        /// </summary>
        private void OnShowAll_Y(object sender, EventArgs e)
        {
            _ignoreChildCheck = true;

            List<DerivedMeasurement> listDerivedMeas = _project.GetDerivedMeasurements().Where(x => x.Numerator.Orientation == QUAVIREX.Modal.Structs.Orientation.Y).ToList();

            foreach (CheckBox cb in _listCheckBoxes)
            {
                cb.Checked = false;
                foreach (DerivedMeasurement dm in listDerivedMeas)
                {
                    if (dm.Equals(cb.Tag as DerivedMeasurement))
                    {
                        if (cb.Enabled == true)
                        {
                            cb.Checked = true;
                        }
                    }
                }
            }

            int numCbSelected = ProcessChildCheckedChanged();
            EvaluateCheckBoxMainState(numCbSelected);

            _ignoreChildCheck = false;
        }

        /// <summary>
        /// Same as OnShowAll_X, but selects rows whose numerator orientation is Z. The menu offers
        /// this entry only for stereo projects.
        /// </summary>
        private void OnShowAll_Z(object sender, EventArgs e)
        {
            _ignoreChildCheck = true;

            List<DerivedMeasurement> listDerivedMeas = _project.GetDerivedMeasurements().Where(x => x.Numerator.Orientation == QUAVIREX.Modal.Structs.Orientation.Z).ToList();

            foreach (CheckBox cb in _listCheckBoxes)
            {
                cb.Checked = false;
                foreach (DerivedMeasurement dm in listDerivedMeas)
                {
                    if (dm.Equals(cb.Tag as DerivedMeasurement))
                    {
                        if (cb.Enabled == true)
                        {
                            cb.Checked = true;
                        }
                    }
                }
            }

            int numCbSelected = ProcessChildCheckedChanged();
            EvaluateCheckBoxMainState(numCbSelected);

            _ignoreChildCheck = false;
        }


        /// <summary>
        /// Appends one row for each derived measurement without clearing the existing rows. Calling
        /// it twice duplicates every row, which is why MeasLocChanged clears the rows before
        /// calling it.
        /// </summary>
        public void Populate(ModalProjectStruct project)
        {
            _project = project;

            foreach (DerivedMeasurement deMeas in project.GetDerivedMeasurements())
            {
                AddDerivedMeasRow(deMeas);
            }

            LayoutControls();
        }

        /// <summary>
        /// The icon is chosen by row position modulo the image count, so icons repeat in a cycle.
        /// With 4 images, the sixth row (position 5) gets image 1.
        /// </summary>
        private void AddDerivedMeasRow(DerivedMeasurement dm)
        {
            ImageList images = MainModalForm.GetImageProvider().ModalDerivedMeasurementTraceImagesList;

            if (_multiSelect == true)
            {
                // The position is read before the checkbox is added, so the first row gets
                // position 0.
                int position = _listCheckBoxes.Count;
                CheckBox cb = new CheckBox();
                cb.AutoSize = false;
                cb.Size = new System.Drawing.Size(16, 24);
                cb.Tag = dm;
                cb.CheckedChanged += new EventHandler(meas_CheckedChanged);
                cb.MouseClick += new MouseEventHandler(this_MouseClick);
                _listCheckBoxes.Add(cb);

                PictureBox pb = new PictureBox();
                pb.Size = new System.Drawing.Size(16, 16);
                pb.SizeMode = PictureBoxSizeMode.Zoom;
                pb.Tag = dm;
                pb.Image = images.Images[position % images.Images.Count];
                pb.MouseClick += new MouseEventHandler(this_MouseClick);
                _listPictureBoxes.Add(pb);

                Label lbl = new Label();
                lbl.AutoSize = false;
                lbl.Size = new System.Drawing.Size(117, 20);
                lbl.Tag = dm;
                lbl.Text = dm.Name;
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                lbl.MouseClick += new MouseEventHandler(this_MouseClick);
                _listLabels.Add(lbl);

                // The row is already in all three lists at this point. If either location is
                // missing, the method returns early and the row keeps the default enabled state.
                MeasurementLocationStruct locNum = _project.FindMeasurementLocation(dm.Numerator.ParentId);
                MeasurementLocationStruct locDenom = _project.FindMeasurementLocation(dm.Denominator.ParentId);

                if(locNum == null || locDenom == null)
                {
                    return;
                }

                // A row whose numerator or denominator location lacks data for its orientation is
                // disabled. CheckAll, UnCheckAll and the select-all items all skip disabled rows.
                if (locNum.CheckForMissingMeasData(dm.Numerator.Orientation) || locDenom.CheckForMissingMeasData(dm.Denominator.Orientation))
                {
                    cb.Enabled = false;
                    pb.Enabled = false;
                    lbl.Enabled = false;
                }
                else
                {
                    cb.Enabled = true;
                    pb.Enabled = true;
                    lbl.Enabled = true;
                }
            }
            else
            {                
                int position = _listViewDerivedMeasurements.Items.Count;

                ListViewItem lvi = new ListViewItem(dm.Name);
                lvi.Tag = dm;
                lvi.ImageIndex = position % images.Images.Count;

                _listViewDerivedMeasurements.Items.Add(lvi);
            }
        }

        /// <summary>
        /// Places the Add button 30 pixels below the last checkbox. With rows at y 30, 51 and 72 it
        /// goes to y 102, and with no rows it goes to labelMain's y plus 30, which is 43. In
        /// single-select mode it sits 30 pixels above the bottom edge. The auto-generate button
        /// always shares that row: with Add at x 9 and width 75, it lands at x 89.
        /// </summary>
        private void PositionAddButton()
        {
            int top = labelMain.Location.Y + 30;

            if (_multiSelect == true)
            {
                if (_listCheckBoxes.Count > 0)
                {
                    top = _listCheckBoxes.Last().Location.Y + 30;
                }
            }
            else
            {
                top = this.Height - 30;
            }

            buttonAddMeas.Location = new Point(buttonAddMeas.Location.X, top);
            buttonAutoGen.Location = new Point(buttonAddMeas.Location.X + buttonAddMeas.Size.Width + 5, top);
        }

        /// <summary>
        /// Handles a single user click on a row. It sends the new selection to the delegate and
        /// updates the master checkbox to match.
        /// </summary>
        private void meas_CheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreChildCheck == true)
            {
                return;
            }

            int cbSelected = ProcessChildCheckedChanged();
            EvaluateCheckBoxMainState(cbSelected);
        }

        /// <summary>
        /// Sets the master checkbox from the count of checked rows: 0 gives Unchecked, all rows
        /// give Checked, anything between gives Indeterminate. For example, 2 of 5 shows
        /// Indeterminate. With no rows at all, the 0 test comes first and gives Unchecked.
        /// </summary>
        private void EvaluateCheckBoxMainState(int numSel)
        {
            _ignoreMainCheck = true;

            if (numSel == 0)
                checkBoxMain.CheckState = CheckState.Unchecked;
            else if (numSel == _listCheckBoxes.Count)
                checkBoxMain.CheckState = CheckState.Checked;
            else
                checkBoxMain.CheckState = CheckState.Indeterminate;

            _ignoreMainCheck = false;
        }


        /// <summary>
        /// Collects the checked rows in row order, always invokes the delegate (even with an empty
        /// list), and returns the count for EvaluateCheckBoxMainState.
        /// </summary>
        private int ProcessChildCheckedChanged()
        {
            int selected = 0;
            List<DerivedMeasurement> listDerivedMeasurements = new List<DerivedMeasurement>();

            foreach (CheckBox cb in _listCheckBoxes)
            {
                if (cb.Checked == true)
                {
                    listDerivedMeasurements.Add(cb.Tag as DerivedMeasurement);
                    selected++;
                }
            }

            _dmsd(listDerivedMeasurements);
            return selected;
        }

        /// <summary>
        /// Only a user click gets past the guard. Any state other than Unchecked, including
        /// Indeterminate, checks every enabled row. The delegate is then told once.
        /// </summary>
        private void checkBoxMain_CheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreMainCheck == true)
            {
                return;
            }

            if (checkBoxMain.CheckState == CheckState.Unchecked)
            {
                UnCheckAll();
            }
            else
            {
                CheckAll();
            }

            ProcessChildCheckedChanged();
        }

        /// <summary>
        /// Disabled rows keep whatever state they had. The guard suppresses the per-row handlers,
        /// so the caller must send the notification itself.
        /// </summary>
        private void CheckAll()
        {
            _ignoreChildCheck = true;

            foreach (CheckBox cb in _listCheckBoxes)
            {
                if (cb.Enabled == true)
                {
                    cb.Checked = true;
                }
            }

            _ignoreChildCheck = false;
        }

        /// <summary>
        /// Like CheckAll, this leaves disabled rows unchanged and sends no notification.
        /// </summary>
        private void UnCheckAll()
        {
            _ignoreChildCheck = true;

            foreach (CheckBox cb in _listCheckBoxes)
            {
                if (cb.Enabled == true)
                {
                    cb.Checked = false;
                }
            }

            _ignoreChildCheck = false;
        }

        /// <summary>
        /// Shared by both creation buttons, because a derived measurement needs at least one
        /// measurement location.
        /// </summary>
        private void ShowNoMeasLocMsg()
        {
            string caption = "No Measurement Locations Exist";
            string text = "No measurement locations exist in this project.  Please return to a camera view and draw at least one measurement location.";

            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);           
        }

        /// <summary>
        /// This handler adds the measurement to the project and relayouts. LayoutControls only
        /// repositions existing rows, so the new row appears here only once DerivedMeasChanged is
        /// called with Add. If the dialog returns no measurement, nothing changes.
        /// </summary>
        private void buttonAddMeas_Click(object sender, EventArgs e)
        {
            if (_project.MeasurementLocations.Count <= 0)
            {
                ShowNoMeasLocMsg();
                return;
            }

            if (_admd == null)
            {
                _admd = new AddDerivedMeasDlg();
            }

            // Repopulated on every click so the reused dialog reflects the project's current
            // locations.
            _admd.Populate(_project);
                        
            if (_admd.ShowDialog() == DialogResult.OK)
            {
                DerivedMeasurement meas = _admd.GetSpecifiedMeasurement();

                if(meas != null)
                {
                    _project.AddDerivedMeasurement(meas);
                    LayoutControls();

                    List<DerivedMeasurement> listDerivedMeasurements = new List<DerivedMeasurement> { meas };
                    // Broadcasts a one-element list marked Add so other views can react to the new
                    // measurement.
                    MeasLocChangeManager.Instance.NotifyDerivedMeasChanged(listDerivedMeasurements, enMeasLocChangeType.Add);
                }
            }
        }

        /// <summary>
        /// Rebuilds every row after measurement locations change, keeping the previous selection by
        /// Id. In multi-select mode it first drops any selected measurement whose locations are
        /// gone or lack data. Re-checking rows runs with the guards off, so the delegate fires once
        /// per re-checked row with a growing list. In single-select mode, re-selecting an item
        /// raises SelectedIndexChanged instead.
        /// </summary>
        public void MeasLocChanged()
        {
            List<DerivedMeasurement> listDerivedMeasurements = GetSelectedDerivedMeasurements();

            if (_multiSelect == true)
            {
                List<DerivedMeasurement> newList = new List<DerivedMeasurement>();

                foreach (DerivedMeasurement dm in listDerivedMeasurements)
                {
                    bool bRemove = false;

                    MeasurementLocationStruct locNum = _project.FindMeasurementLocation(dm.Numerator.ParentId);
                    MeasurementLocationStruct locDenom = _project.FindMeasurementLocation(dm.Denominator.ParentId);

                    if(locNum != null && locDenom != null)
                    {
                        if (locNum.CheckForMissingMeasData(dm.Numerator.Orientation) || locDenom.CheckForMissingMeasData(dm.Denominator.Orientation))
                        {
                            bRemove = true;
                        }
                    }
                    else
                    {
                        bRemove = true;
                    }

                    if(bRemove == false)
                    {
                        newList.Add(dm);
                    }
                }

                // From here on, only selections that still have valid data are restored.
                listDerivedMeasurements = newList;                

                // All existing row controls are disposed, and the lists are emptied from the
                // front, so that Populate below builds the rows from scratch.
                while (_listCheckBoxes.Count > 0)
                {
                    CheckBox cb = _listCheckBoxes[0];
                    _listCheckBoxes.RemoveAt(0);
                    cb.Dispose();
                }

                while (_listLabels.Count > 0)
                {
                    Label lb = _listLabels[0];
                    _listLabels.RemoveAt(0);
                    lb.Dispose();
                }

                while (_listPictureBoxes.Count > 0)
                {
                    PictureBox pb = _listPictureBoxes[0];
                    _listPictureBoxes.RemoveAt(0);
                    pb.Dispose();
                }
            }
            else
            {                
                _listViewDerivedMeasurements.Clear();
            }
            
            Populate(_project);
            LayoutControls();

            foreach (DerivedMeasurement deMeas in listDerivedMeasurements)
            {
                if (_multiSelect == true)
                {
                    foreach (CheckBox cb in _listCheckBoxes)
                    {
                        // Matched by Id because the rebuilt rows hold the objects that
                        // GetDerivedMeasurements returns now, not the objects captured before the
                        // rebuild.
                        if ((cb.Tag as DerivedMeasurement).Id == deMeas.Id)
                        {
                            cb.Checked = true;
                        }
                    }
                }
                else
                {
                    foreach (ListViewItem lvi in _listViewDerivedMeasurements.Items)
                    {
                        if ((lvi.Tag as DerivedMeasurement).Id == deMeas.Id)
                        {
                            lvi.Selected = true;
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// In multi-select mode this clears and re-adds every control, then stacks the rows 21
        /// pixels apart starting at y 30. The third row (x = 2) gets its checkbox at y 72, icon at
        /// 76 and label at 74. Controls.Clear does not empty the row lists. In single-select mode
        /// only the buttons move.
        /// </summary>
        private void LayoutControls()
        {
            //Allways position add button right under last checkbox or measurment label
            if (_multiSelect == true)
            {
                Controls.Clear();
                Controls.Add(buttonAddMeas);
                Controls.Add(buttonAutoGen);
                Controls.Add(checkBoxMain);
                Controls.Add(labelMain);

                labelMain.Location = new Point(40, 13);
                checkBoxMain.Location = new Point(LOCX_CHECKBOX, 13);
                // These reset positions are fixed starting points. PositionAddButton below
                // overwrites the Add button's Y and both of the auto-generate button's
                // coordinates.
                buttonAddMeas.Location = new Point(9, 163);
                buttonAutoGen.Location = new Point(-3, -3);

                int ypos = 30;
                // For a client width of 126 this gives 126 - 46 - 10 = 70. The right anchor then
                // stretches the label as the control widens.
                int labelWidth = ClientSize.Width - LOCX_LABEL - LOCX_CHECKBOX;

                for (int x = 0; x < _listCheckBoxes.Count; x++)
                {
                    _listCheckBoxes[x].Location = new Point(LOCX_CHECKBOX, ypos);
                    Controls.Add(_listCheckBoxes[x]);

                    _listPictureBoxes[x].Location = new Point(LOCX_PICTUREBOX, ypos + 4);
                    Controls.Add(_listPictureBoxes[x]);

                    _listLabels[x].Location = new Point(LOCX_LABEL, ypos + 2);
                    _listLabels[x].Size = new Size(labelWidth, _listLabels[x].Height);
                    _listLabels[x].Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    Controls.Add(_listLabels[x]);

                    ypos += 21;
                }
            }

            PositionAddButton();
        }

        /// <summary>
        /// Reads the selection without notifying the delegate. Multi-select mode returns the
        /// checked rows in row order. Single-select mode returns at most one item, or an empty list
        /// if nothing is selected.
        /// </summary>
        public List<DerivedMeasurement> GetSelectedDerivedMeasurements()
        {
            List<DerivedMeasurement> derivedMeasurements = new List<DerivedMeasurement>();

            if (_multiSelect == true)
            {
                foreach (CheckBox cb in _listCheckBoxes)
                {
                    if(cb.Checked == true)
                        derivedMeasurements.Add(cb.Tag as DerivedMeasurement);
                }
            }
            else
            {
                if(_listViewDerivedMeasurements.SelectedItems.Count > 0)
                    derivedMeasurements.Add(_listViewDerivedMeasurements.SelectedItems[0].Tag as DerivedMeasurement);
            }

            return derivedMeasurements;
        }

        private void _listViewDerivedMeasurements_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list view also raises this event with no selection while one item replaces
            // another. That pass is skipped, so the delegate only ever sees a real selection and
            // never an empty list from this path.
            if (_listViewDerivedMeasurements.SelectedItems.Count == 0)
            {
                return;
            }

            List<DerivedMeasurement> derivedMeasurements = new List<DerivedMeasurement>();
            derivedMeasurements.Add(_listViewDerivedMeasurements.SelectedItems[0].Tag as DerivedMeasurement);

            _dmsd(derivedMeasurements);
        }

        private void DerivedMeasurementSelector_Resize(object sender, EventArgs e)
        {
            // Mono scales the control inside InitializeComponent, before the constructor has made
            // the list view and the auto-generate button.
            if (_multiSelect == false && buttonAutoGen != null)
            {
                // Keeps the 35-pixel band at the bottom and moves the buttons with it.
                // Multi-select rows resize through their label anchors instead.
                _listViewDerivedMeasurements.Size = new System.Drawing.Size(ClientSize.Width, ClientSize.Height - 35);
                PositionAddButton();
            }

        }

        /// <summary>
        /// With measurements already present, Yes deletes them all, broadcasts Remove and saves the
        /// project; No keeps them; Cancel stops. After the generator dialog returns OK, each
        /// project measurement with no matching row is treated as newly generated and broadcast as
        /// Add.
        /// </summary>
        private void buttonAutoGen_Click(object sender, EventArgs e)
        {            
            if (_project.MeasurementLocations.Count <= 0)
            {
                ShowNoMeasLocMsg();
                return;
            }

            if (_project.GetDerivedMeasurements().Count > 0)
            {
                string caption = "Derived Measurement Creation";
                string text = "Derived measurements already exist.  Would you like to delete the existing measurements before creating new measurements?";

                DialogResult mdRes = MessageBox.Show(this, text, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (mdRes == DialogResult.Yes)
                {
                    // Taken before RemoveAllDerivedMeasurements so the Remove notification can
                    // name the measurements being deleted.
                    List<DerivedMeasurement> listDerivedMeasurements = _project.GetDerivedMeasurements();

                    _project.RemoveAllDerivedMeasurements();

                    MeasLocChangeManager.Instance.NotifyDerivedMeasChanged(listDerivedMeasurements, enMeasLocChangeType.Remove);

                    _project.Save(null);
                }
                else if (mdRes == DialogResult.Cancel)
                {
                    return;
                }
            }

            DerivedMeasGeneatorDlg dmgDlg = new DerivedMeasGeneatorDlg();
            dmgDlg.Populate(_project);

            if (dmgDlg.ShowDialog() == DialogResult.OK)
            {
                List<DerivedMeasurement> listAddedMeasurements = new List<DerivedMeasurement>();

                foreach (DerivedMeasurement meas in _project.GetDerivedMeasurements())
                {
                    bool found = false;

                    if (_multiSelect == true)
                    {
                        foreach(CheckBox cb in _listCheckBoxes)
                        {
                            DerivedMeasurement cbMeas = cb.Tag as DerivedMeasurement;

                            // Existing rows are matched on the pair of numerator Id and
                            // denominator Id, not on the measurement Id. A generated measurement
                            // pairing the same two sources as a shown row is therefore not
                            // reported as added.
                            if (cbMeas.Numerator.Id == meas.Numerator.Id &&
                               cbMeas.Denominator.Id == meas.Denominator.Id)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach(ListViewItem lvi in _listViewDerivedMeasurements.Items)
                        {
                            DerivedMeasurement lviMeas = lvi.Tag as DerivedMeasurement;

                            if (lviMeas.Numerator.Id == meas.Numerator.Id &&
                               lviMeas.Denominator.Id == meas.Denominator.Id)
                            {
                                found = true;
                                break;
                            }
                        }

                    }

                    if (found == false)
                    {
                        listAddedMeasurements.Add(meas);
                    }                    
                }

                if (listAddedMeasurements.Count > 0)
                {                    
                    // As with the Add button, LayoutControls creates no rows. The new rows come
                    // from DerivedMeasChanged when the Add notification reaches this control.
                    LayoutControls();

                    MeasLocChangeManager.Instance.NotifyDerivedMeasChanged(listAddedMeasurements, enMeasLocChangeType.Add);
                }
            }            
        }

        /// <summary>
        /// For Remove, drops every row whose Tag has a listed Id and returns true if any dropped
        /// row was checked or selected, which tells the caller the selection changed. For Add,
        /// appends a row for each measurement. Any other change type does nothing and returns
        /// false.
        /// </summary>
        public bool DerivedMeasChanged(List<DerivedMeasurement> listDerivedMeasurements, enMeasLocChangeType changeType)
        {
            bool bDerivedMeasSelected = false;

            if (changeType == enMeasLocChangeType.Remove)
            {
                foreach (DerivedMeasurement deMeas in listDerivedMeasurements)
                {
                    if (_multiSelect == true)
                    {
                        List<CheckBox> cbListToRemove = new List<CheckBox>();
                        List<Label> lblListToRemove = new List<Label>();
                        List<PictureBox> pbListToRemove = new List<PictureBox>();

                        // Matches by index so that the same row's checkbox, icon and label are
                        // collected together across the three parallel lists.
                        for (int x = 0; x < _listCheckBoxes.Count; x++)
                        {
                            if ((_listCheckBoxes[x].Tag as DerivedMeasurement).Id == deMeas.Id)
                            {
                                cbListToRemove.Add(_listCheckBoxes[x]);
                                pbListToRemove.Add(_listPictureBoxes[x]);
                                lblListToRemove.Add(_listLabels[x]);
                            }
                        }

                        if (cbListToRemove.Count >= 0)
                        {
                            foreach (CheckBox cb in cbListToRemove)
                            {
                                if (cb.Checked == true)
                                {
                                    bDerivedMeasSelected = true;
                                }

                                // Removing a row from the lists is enough to hide it, because
                                // LayoutControls below clears Controls and re-adds only the listed
                                // rows.
                                _listCheckBoxes.Remove(cb);
                            }

                            foreach (PictureBox pb in pbListToRemove)
                            {
                                _listPictureBoxes.Remove(pb);
                            }

                            foreach (Label lb in lblListToRemove)
                            {
                                _listLabels.Remove(lb);
                            }
                        }
                    }
                    else
                    {
                        List<ListViewItem> listToRemove = new List<ListViewItem>();

                        foreach (ListViewItem lvi in _listViewDerivedMeasurements.Items)
                        {
                            if ((lvi.Tag as DerivedMeasurement).Id == deMeas.Id)
                            {
                                if (lvi.Selected == true)
                                {
                                    bDerivedMeasSelected = true;
                                }

                                listToRemove.Add(lvi);
                            }
                        }

                        // Items are removed after the loop, because removing them while
                        // enumerating Items would break the enumeration.
                        listToRemove.ForEach(x => _listViewDerivedMeasurements.Items.Remove(x));
                    }

                    LayoutControls();
                }                
            }
            else if (changeType == enMeasLocChangeType.Add)
            {
                foreach (DerivedMeasurement dm in listDerivedMeasurements)
                {
                    AddDerivedMeasRow(dm);
                }

                LayoutControls();
            }

            return bDerivedMeasSelected;
        }

        /// <summary>
        /// Works only on the list view, so it is meaningful only in single-select mode. Because
        /// MultiSelect is off, selecting the item replaces any earlier selection. It also raises
        /// SelectedIndexChanged, which forwards the item to the delegate.
        /// </summary>
        public void SelectDerivedMeas(DerivedMeasurement derivedMeas)
        {
            foreach (ListViewItem lvi in _listViewDerivedMeasurements.Items)
            {
                if ((lvi.Tag as DerivedMeasurement).Id == derivedMeas.Id)
                {
                    lvi.Selected = true;
                }
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns the tooltip.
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
        /// Creates the fixed controls. The master checkbox is three-state so that Indeterminate can
        /// show a partial selection. The Resize handler is hooked up here, which is why it may run
        /// before the constructor body has finished.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.checkBoxMain = new System.Windows.Forms.CheckBox();
            this.labelMain = new System.Windows.Forms.Label();
            this.buttonAddMeas = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // checkBoxMain
            // 
            this.checkBoxMain.AutoSize = true;
            this.checkBoxMain.Location = new System.Drawing.Point(LOCX_CHECKBOX, 13);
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
            // buttonAddMeas
            // 
            this.buttonAddMeas.Location = new System.Drawing.Point(9, 163);
            this.buttonAddMeas.Name = "buttonAddMeas";
            this.buttonAddMeas.Size = new System.Drawing.Size(75, 23);
            this.buttonAddMeas.TabIndex = 4;
            this.buttonAddMeas.Text = "Add";
            this.buttonAddMeas.UseVisualStyleBackColor = false;
            this.buttonAddMeas.Click += new System.EventHandler(this.buttonAddMeas_Click);
            // 
            // DerivedMeasurementSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.buttonAddMeas);
            this.Controls.Add(this.labelMain);
            this.Controls.Add(this.checkBoxMain);
            this.Name = "DerivedMeasurementSelector";
            this.Size = new System.Drawing.Size(126, 199);
            this.Resize += new System.EventHandler(this.DerivedMeasurementSelector_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
