/*
 * Shows the segmented objects kept in SegmentedObjectManager.Instance as rows of name, distance,
 * color and remove controls, and edits one active object at a time on an Edit tab and, when AI is
 * allowed, an Alarms tab. Objects are made by hand from left clicks on the image, which become
 * include or exclude points for the segmentation predictor, or found in bulk by AutoAssetAlarm
 * detectors. Switching the active object always goes through LeaveEditMode, which can refuse, and
 * then InitiateEditMode, which rebinds the editors and relays the rows out through UpdateControls.
 * The row lists are parallel and must stay the same length. The Load event takes a snapshot of the
 * objects and hooks the image's MouseDown, and SegmentedObjectCreator_Closing unhooks it.
 */
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Segmentation;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.Shared.Controls.SegmentedObjects;
using System.Drawing.Drawing2D;
using QUAVIREX.AutoAssetAlarm;
using System.Threading.Tasks;

namespace QUAVIREX.Shared.Controls
{
    public class SegmentedObjectCreator : UserControl
    {
        #region Fields
        /// <summary>
        /// Builds the trash-can buttons placed on each row.
        /// </summary>
        private ImageProvider _imageProvider;
        private ImageControl _imageControl;
        private ImageZoomPan _imageZoomPan;
        /// <summary>
        /// Created on the first color click and reused after that.
        /// </summary>
        private ColorDialog _cd;
        /// <summary>
        /// Passed together with the settings' unit system to DistanceInfo.ConvertDistanceValue
        /// whenever a distance moves between the stored value and the value shown in a row.
        /// </summary>
        private enDistanceUnits _distanceUnits;
        /// <summary>
        /// These four lists are parallel: index i in each one, and in _listUsed, belongs to the
        /// same row and the same SegmentedObject. Rows are only added by AddLocationRow and only
        /// removed by RemoveLocationRow, which keeps the indexes in step.
        /// </summary>
        private List<TextBox> _listName;
        private List<FloatTextBox> _listDistance;
        private List<Panel> _listColor;
        private List<PictureButton> _listRemove;

        /// <summary>
        /// Palette that NextDistMarkerColor chooses from. The least-used entry wins, and ties go to
        /// the lowest index.
        /// </summary>
        private List<Color> _defDistColors;
        /// <summary>
        /// One flag per row, taken from ImageControl.IsLocationUsed when the row is created. A used
        /// row gets a disabled name box and a hidden remove button, and it disables the Reset
        /// button.
        /// </summary>
        private List<bool> _listUsed;

        /// <summary>
        /// Copied from the designer's template row in the constructor, so new rows match whichever
        /// layout (desktop or touch) was built.
        /// </summary>
        private Size _nameSize;
        private Size _distanceSize;
        private Size _colorSize;

        /// <summary>
        /// X positions of the row's columns, also taken from the template row.
        /// </summary>
        private int _nameX;
        private int _distanceX;
        private int _colorX;

        /// <summary>
        /// Vertical center of the first row inside panelLocations, measured before any scroll
        /// offset is applied.
        /// </summary>
        private int _1stRowCenterY;
        /// <summary>
        /// Each row is placed _rowHeight + ROW_SEP below the one above it.
        /// </summary>
        private int _rowHeight;
        /// <summary>
        /// Gap the designer left under the template row. UpdateControls adds it again under the
        /// last row when it resizes the panel.
        /// </summary>
        private int _panelBottomPad;
        private const int ROW_SEP = 6;

        private bool _touchUIMode = false;

        /// <summary>
        /// Set by the edit handlers, cleared by InitiateEditMode, and reported to callers through
        /// LeaveEditMode.
        /// </summary>
        private bool _changesMade;
        private AppSettingsShared _appSettingsShared;

        /// <summary>
        /// The object bound to the editors and receiving image clicks. Null means no object is
        /// being edited.
        /// </summary>
        private SegmentedObject _activeSegObj;
        private ObjectEditor _objectEditor;
        /// <summary>
        /// Used by Predict. It is created only by CreateSegmentationPredictor, so that call has to
        /// happen before image clicks reach Predict.
        /// </summary>
        private SegmentationPredictor _segPredictor;

        private QUAVIREX.Shared.Controls.SegmentedObjects.SegmentedObjectEdit _segEdit;
        private QUAVIREX.Shared.Controls.AlarmLimitEditor _alarmEditor;

        /// <summary>
        /// When false, the Alarms tab is removed and _alarmEditor stays null.
        /// </summary>
        private bool _allowAI;
        #endregion

        #region Public Properties
        /// <summary>
        /// Decides whether a left click on the image adds an include point (true) or an exclude
        /// point (false).
        /// </summary>
        public bool PositiveActive { get; set; } = true;
        #endregion

        /// <summary>
        /// One of the two designer layouts has to be built first, because the steps below read the
        /// template row's sizes and positions before taking it out of the panel.
        /// </summary>
        public SegmentedObjectCreator(ObjectEditor oe, ImageProvider imageProvider, enDistanceUnits distUnits, 
                                        ImageControl imageControl, ImageZoomPan imageZoomPan, AppSettingsShared appSettingsShared, 
                                        bool touchUIMode = false, bool allowAI = false)
        {
            // The two DevExpress assignments are static settings, so they reach beyond this
            // control.
            if (touchUIMode)
            {
                _touchUIMode = true;
                InitializeComponentTouchUI();

                // for scrollable windows
                DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;  //as opposed to the default "desktop"
                DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True; //as opposed to the default
            }
            else
            {
                InitializeComponent();
            }
            _objectEditor = oe;

            // The order matters: with no objects yet, every count is zero and Blue is chosen
            // first.
            _defDistColors = new List<Color>();
            _defDistColors.Add(Color.Blue);
            _defDistColors.Add(Color.Orange);
            _defDistColors.Add(Color.Purple);
            _defDistColors.Add(Color.Pink);
            _defDistColors.Add(Color.CornflowerBlue);
            _defDistColors.Add(Color.Cyan);

            _imageProvider = imageProvider;
            _imageControl = imageControl;
            _imageZoomPan = imageZoomPan;
            _appSettingsShared = appSettingsShared;

            _distanceUnits = distUnits;
            // In the desktop layout the panel is 29 tall and the template color box ends at 2 + 23
            // = 25, so the pad is 4. In the touch layout it is 54 - 45 = 9.
            _panelBottomPad = panelLocations.Height - panelDefColor.Bottom;

            // Must run after _appSettingsShared is assigned above, because it reads the unit
            // system from it.
            UpdateDistanceLabel();

            _listName = new List<TextBox>();
            _listDistance = new List<FloatTextBox>();
            _listColor = new List<Panel>();
            _listRemove = new List<PictureButton>();
            _listUsed = new List<bool>();

            // Measured here while the template controls still exist; they are removed from the
            // panel a few lines below.
            _nameSize = textBoxDefName.Size;
            _nameX = textBoxDefName.Location.X;

            _distanceSize = textBoxDefDistance.Size;
            _distanceX = textBoxDefDistance.Location.X;

            _colorSize = panelDefColor.Size;
            _colorX = panelDefColor.Location.X;

            _allowAI = allowAI;

            //Load this first, so it's already loaded when we need it
            _imageProvider.BuildButton(79, 79, 80, enButtonSize.Small, false, false); // red trash can

            // Desktop example: the color box has Top 2 and Height 23, so the center is (2 + 25) /
            // 2 = 13 and rows sit 23 + 6 = 29 pixels apart.
            _rowHeight = panelDefColor.Height;
            _1stRowCenterY = (panelDefColor.Top + panelDefColor.Bottom) / 2;

            //we need the end markers etc.. so lets delete the dummy first row.
            panelLocations.Controls.Remove(textBoxDefName);
            panelLocations.Controls.Remove(textBoxDefDistance);
            panelLocations.Controls.Remove(panelDefColor);

            // The Edit tab's editor gets this control as its owner and fills the tab.
            _segEdit = new QUAVIREX.Shared.Controls.SegmentedObjects.SegmentedObjectEdit(this, _imageProvider, _touchUIMode);
            _segEdit.Dock = DockStyle.Fill;
            this.tabPageEdit.Controls.Add(_segEdit);

            // Every other use of _alarmEditor in InitiateEditMode and LeaveEditMode checks it for
            // null, because it exists only in this branch.
            if (_allowAI)
            {
                _alarmEditor = new AlarmLimitEditor(appSettingsShared, _touchUIMode);
                _alarmEditor.Dock = DockStyle.Fill;
                tabPageAlarms.Controls.Add(_alarmEditor);
            }
            else
            {
                tabControl1.TabPages.Remove(tabPageAlarms);
            }            
        }

        #region Load and Draw Stored Segmented Objects

        /// <summary>
        /// Rebuilds every row from the manager's list and makes the first object active, or none.
        /// It does not call LeaveEditMode, so the current object is replaced without validation.
        /// </summary>
        private void LoadSegmentedObjects()
        {
            UpdateDistanceLabel();

            RemoveAllRows();

            foreach (SegmentedObject segObj in SegmentedObjectManager.Instance.SegmentedObjects)
            {
                AddLocationRow(segObj);
            }

            //let's set the active segmented object to one of the objects, if the count > 0
            if (SegmentedObjectManager.Instance.SegmentedObjects.Count > 0)
            {
                _activeSegObj = SegmentedObjectManager.Instance.SegmentedObjects[0];
            }
            else
            {
                _activeSegObj = null;
            }

            InitiateEditMode();
        }

        /// <summary>
        /// Works only when the recording has a positive asset speed and distance. Each object in
        /// the Suggested state gets all eight alert and fault limits from the alarm editor,
        /// computed from that object's own speed, asset, bearing and vibration category, and is
        /// then marked Completed so later calls skip it.
        /// </summary>
        public void ForceAlarmThresholdSuggestion()
        {
            bool forceReload = false;
            var info = _imageControl.AnnotationContainer.RecProperties;
            if (info != null && info.AssetSpeed > 0 && info.Distance > 0)
            {
                foreach (SegmentedObject segObj in SegmentedObjectManager.Instance.SegmentedObjects)
                {
                    if (segObj.AlarmThresholdSuggestionState == enAlarmThresholdSuggestionState.Suggested)
                    {
                        AlarmLimitContainer alarmsSpecDisp;
                        AlarmLimitContainer alarmsSpecVel;
                        AlarmLimitContainer alarmsWfrmDisp;
                        AlarmLimitContainer alarmsWfrmVel;
                        _alarmEditor.CalculateAlarms(segObj.AssetSpeed, segObj.AssetType, segObj.BearingType, segObj.VibrationCategory, out alarmsSpecDisp, out alarmsSpecVel, out alarmsWfrmDisp, out alarmsWfrmVel);

                        double dispPeakDivisor;
                        // The divisor follows the display mode. Peak divides by 1/√2, so an alert
                        // of 1.0 is stored as about 1.414. MeanValue keeps 1.0. Any other mode
                        // gives 0.5.
                        if (_appSettingsShared.UnitModeDisplacement == enUnitMode.Peak) dispPeakDivisor = 1 / Math.Sqrt(2);
                        else if (_appSettingsShared.UnitModeDisplacement == enUnitMode.MeanValue) dispPeakDivisor = 1;
                        else dispPeakDivisor = 2;

                        double velPeakDivisor;
                        if (_appSettingsShared.UnitModeVelocity == enUnitMode.Peak) velPeakDivisor = 1 / Math.Sqrt(2);
                        else if (_appSettingsShared.UnitModeVelocity == enUnitMode.MeanValue) velPeakDivisor = 1;
                        else velPeakDivisor = 2;

                        // Save values to SegObj, modifying units from Mils Peak to User Settings
                        segObj.AlarmLimits_SpecDisp.Alert = alarmsSpecDisp.Alert / dispPeakDivisor;
                        segObj.AlarmLimits_SpecDisp.Fault = alarmsSpecDisp.Fault / dispPeakDivisor;
                        segObj.AlarmLimits_SpecVel.Alert = alarmsSpecVel.Alert / velPeakDivisor;
                        segObj.AlarmLimits_SpecVel.Fault = alarmsSpecVel.Fault / velPeakDivisor;

                        // Waveform limits are copied without any divisor, unlike the spectral
                        // limits above.
                        segObj.AlarmLimits_WfrmDisp.Alert = alarmsWfrmDisp.Alert;
                        segObj.AlarmLimits_WfrmDisp.Fault = alarmsWfrmDisp.Fault;
                        segObj.AlarmLimits_WfrmVel.Alert = alarmsWfrmVel.Alert;
                        segObj.AlarmLimits_WfrmVel.Fault = alarmsWfrmVel.Fault;

                        // Completed keeps this object from being recalculated on the next call.
                        segObj.AlarmThresholdSuggestionState = enAlarmThresholdSuggestionState.Completed;
                        forceReload = true;
                    }
                }
            }
            // forceReload is only true after at least one object was processed, so the alarm
            // editor is reloaded with the active object here.
            if (forceReload) _alarmEditor.SetContext(_activeSegObj);
        }

        /// <summary>
        /// Positions every row, resizes panelLocations to fit them, lets the ObjectEditor update,
        /// and sets the Reset button and each row's enabled state from _listUsed. It throws if the
        /// parallel lists have different lengths.
        /// </summary>
        private void UpdateControls()
        {
            int rows = _listName.Count;
            if (_listDistance.Count != rows
                || _listColor.Count != rows
                || _listRemove.Count != rows)
                throw new Exception("DistanceMarkerCreator.UpdateControls - Internal Inconsistency");

            // AutoScrollPosition.Y is zero or negative, so adding it moves the rows up by the
            // scrolled amount.
            int centerY = _1stRowCenterY + panelLocations.AutoScrollPosition.Y;
            for (int i = 0; i < rows; i++)
            {
                _listName[i].Location = new Point(_nameX, centerY - _listName[i].Height / 2);
                _listDistance[i].Location = new Point(_distanceX, centerY - _listDistance[i].Height / 2);
                _listColor[i].Location = new Point(_colorX, centerY - _listColor[i].Height / 2);

                // The remove button sits 45 pixels right of the color box in the desktop layout
                // (239 + 45 = 284) and 70 pixels right in touch mode (398 + 70 = 468).
                int x = _colorX + 25;
                if (_touchUIMode) x += 25;

                _listRemove[i].Location = new Point(x + 20, centerY - _listRemove[i].Height / 2);

                // After the loop, centerY is one full row stride past the center of the last row.
                centerY += _rowHeight + ROW_SEP;
            }
            // Desktop example with two rows: 13 + 2 × 29 = 71, then 83, plus the pad of 4 gives a
            // height of 87. With no rows the height is 13 + 12 + 4 = 29, the designer height.
            centerY += 12;

            int rowsHeight = centerY + _panelBottomPad;

            panelLocations.Height = rowsHeight;

            // Runs after panelLocations.Height has been set, so the new height is already in place
            // when the ObjectEditor updates.
            _objectEditor.UpdateControls();

            // Reset starts enabled and is turned off below if any row is in use.
            ButtonReset.Enabled = true;

            for (int i = 0; i < rows; i++)
            {
                _listName[i].Enabled = !_listUsed[i];
                _listRemove[i].Visible = !_listUsed[i];
                if (_listUsed[i]) ButtonReset.Enabled = false;
            }
        }

        /// <summary>
        /// Creates the four controls of one row, tags each of them with the object, adds them to
        /// the parallel lists and the panel, and returns the new index. It does not position them;
        /// UpdateControls does that. A null object gets the next free "distance_" name, "0.00" and
        /// the next palette color.
        /// </summary>
        private int AddLocationRow(SegmentedObject segObj)
        {
            // Name
            TextBox name = new TextBox
            {
                Tag = segObj,
                Size = _nameSize,
                Text = segObj != null ? segObj.Name : this.NextDistMarkerName
            };
            // The name is given in the initializer before TextChanged is hooked, so filling in the
            // box does not set _changesMade.
            name.GotFocus += new EventHandler(RowGotFocus);

            if (_touchUIMode) name.Font = new System.Drawing.Font("Segoe UI", 14.25f);
            
            name.TextChanged += new EventHandler(Name_TextChanged);
            _listName.Add(name);
            this.panelLocations.Controls.Add(name);
            // The in-use flag is read only here, from the name at creation time. Renaming the
            // object later does not refresh it.
            var isUsed = _imageControl.IsLocationUsed(name.Text);
            _listUsed.Add(isUsed);

            // Distance
            FloatTextBox distance = new FloatTextBox
            {
                Tag = segObj,
                Text = segObj != null ? GetDisplayDistanceValue(segObj.Distance).ToString("f2") : "0.00",
            };

            if (_touchUIMode)   distance.Font = new System.Drawing.Font("Segoe UI", 14.25f);
            distance.ValueChanged += new EventHandler(Dist_ValueChanged);
            distance.GotFocus += new EventHandler(RowGotFocus);
            distance.Size = _distanceSize;
            _listDistance.Add(distance);
            this.panelLocations.Controls.Add(distance);

            // Color
            Panel color = new Panel
            {
                Tag = segObj,
                BackColor = segObj != null ? segObj.ObjectColor : this.NextDistMarkerColor(),
                BorderStyle = BorderStyle.FixedSingle
            };
            // Clicking the swatch opens the color dialog for this row's object.
            color.Click += new EventHandler(panelColor_Click);
            color.GotFocus += new EventHandler(RowGotFocus);
            color.Size = _colorSize;
            _listColor.Add(color);
            this.panelLocations.Controls.Add(color);

            // Trash Can
            PictureButton buttonRemove = _imageProvider.BuildButton(265, 265, 266, enButtonSize.Small, _touchUIMode, false);
            buttonRemove.Tag = segObj;
            buttonRemove.Click += new EventHandler(buttonRemove_Click);
            buttonRemove.GotFocus += new EventHandler(RowGotFocus);
            _listRemove.Add(buttonRemove);
            this.panelLocations.Controls.Add(buttonRemove);

            // The callers in this file ignore the returned index.
            return _listName.Count - 1;
        }

        /// <summary>
        /// Guards RowGotFocus against re-entry, because switching objects and calling Focus can
        /// raise GotFocus again.
        /// </summary>
        bool _handlingFocus;

        /// <summary>
        /// Focusing any control on a row makes that row's object active when it differs from the
        /// current one. If LeaveEditMode refuses, after showing its message and focusing the old
        /// object's name box, the switch is dropped and the old object stays active.
        /// </summary>
        private void RowGotFocus(object sender, EventArgs e)
        {
            if (!(sender is Control)) return;
            
            if (_handlingFocus) return;
            _handlingFocus = true;

            SegmentedObject segObj = (sender as Control).Tag as SegmentedObject;
            // Objects are compared by ID here, not by reference.
            if (segObj.ID != _activeSegObj.ID)
            {
                LeaveEditMode(out bool readyToLeave, out bool changesMade);
                if (!readyToLeave)
                {
                    _handlingFocus = false;
                    return;
                }

                // After rebinding the editors, focus is put back on the control the user chose,
                // and the guard keeps that Focus call from switching again.
                _activeSegObj = segObj;
                InitiateEditMode();
                (sender as Control).Focus();
            }

            _handlingFocus = false;
        }

        /// <summary>
        /// Unhooks the handlers, takes the controls out of the panel and removes index idx from
        /// every parallel list. It does not touch the manager's list and does not relay out the
        /// rows.
        /// </summary>
        private void RemoveLocationRow(int idx)
        {
            // Removing a freshly created delegate works because delegate equality compares the
            // target and the method.
            this._listName[idx].TextChanged -= new EventHandler(Name_TextChanged);
            this.panelLocations.Controls.Remove(_listName[idx]);
            this._listName.RemoveAt(idx);

            this._listDistance[idx].ValueChanged -= new EventHandler(Dist_ValueChanged);
            this.panelLocations.Controls.Remove(_listDistance[idx]);
            this._listDistance.RemoveAt(idx);

            _listColor[idx].Click -= new EventHandler(panelColor_Click);
            this.panelLocations.Controls.Remove(_listColor[idx]);
            this._listColor.RemoveAt(idx);

            this.panelLocations.Controls.Remove(this._listRemove[idx]);
            this._listRemove[idx].Click -= new EventHandler(buttonRemove_Click);
            this._listRemove.RemoveAt(idx);

            // _listUsed is removed at the same index so it stays parallel to the control lists.
            this._listUsed.RemoveAt(idx);
        }

        /// <summary>
        /// Always removes index 0 until no rows are left.
        /// </summary>
        private void RemoveAllRows()
        {
            while (this._listName.Count > 0)
            {
                this.RemoveLocationRow(0);
            }
        }
        #endregion

        #region Reset Segmented Objects
        /// <summary>
        /// Empties the shared object list, rebuilds the now empty row set with no active object,
        /// and redraws the image. Nothing is validated first.
        /// </summary>
        public void ResetSegmentedObjects()
        {
            SegmentedObjectManager.Instance.SegmentedObjects.Clear();
            LoadSegmentedObjects();
            _imageZoomPan.SegmentedObjectRefresh();
        }
        #endregion

        /// <summary>
        /// Creates the interactive predictor that Predict uses for click-driven segmentation.
        /// </summary>
        public void CreateSegmentationPredictor()
        {
            _segPredictor = SegmentationPredictor.Create(SegmentationPredictionType.Interactive);
        }

        public bool DoesSegmentationPredictorExist => _segPredictor != null;

        /// <summary>
        /// Starts a fresh edit of _activeSegObj by clearing the change flag. The Edit tab is
        /// rebound only for manually created objects, so for other objects it keeps its previous
        /// context. The alarm editor gets the object even when it is null, and the rows are relaid
        /// out.
        /// </summary>
        private void InitiateEditMode()
        {
            _changesMade = false;

            if (_activeSegObj != null &&
                _activeSegObj.ObjectCreationType == enObjectCreationType.Manual)
                _segEdit.SetContext(_activeSegObj);

            if (_alarmEditor != null) _alarmEditor.SetContext(_activeSegObj);
                        
            if (_activeSegObj != null) labelCurrentObjName.Text = _activeSegObj.Name;
            else labelCurrentObjName.Text = "-";

            UpdateControls();
        }

        /// <summary>
        /// Checks whether the active object may be left. A manual object needs at least one include
        /// point, and the active object's row must not show a distance of zero. On success it
        /// pushes the object to the alarm editor and sets _activeSegObj to null, so the caller must
        /// choose the next object and call InitiateEditMode.
        /// </summary>
        public void LeaveEditMode(out bool readyToLeave, out bool changesMade)
        {

            if (_activeSegObj != null &&
                _activeSegObj.ObjectCreationType == enObjectCreationType.Manual)
            {
                if (_activeSegObj?.IncludePoints.Count <= 0)
                {
                    MessageBox.Show($"{_activeSegObj.Name} doesn't have any points defined.\n\nPlease define one " +
                        $"or more points or delete the object.", 
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // Focuses the failing object's name box so the user can see which row needs
                    // attention.
                    foreach (TextBox tb in _listName)
                    {
                        if ((tb.Tag as SegmentedObject).ID == _activeSegObj.ID)
                            tb.Focus();
                    }                    

                    readyToLeave = false;
                    changesMade = false;
                    return;
                }
            }

            // Reads the value shown in the row's box rather than the stored Distance, so a row
            // showing 0.00 blocks leaving.
            foreach (FloatTextBox tb in _listDistance)
            {
                if (tb.Value == 0 &&
                    (tb.Tag as SegmentedObject).ID == _activeSegObj.ID)
                {
                    MessageBox.Show($"{(tb.Tag as SegmentedObject).Name} doesn't have a distance defined.\n\nPlease enter a distance for this object.", 
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    readyToLeave = false;
                    changesMade = false;
                    return;
                }
            }

            readyToLeave = true;
            // Reports edits made since the last InitiateEditMode.
            changesMade = _changesMade;

            // The EDIT and ALARMS editors both work on objects ByRef, so this is insurance
            if (_alarmEditor != null) _alarmEditor.UpdateObject(_activeSegObj);

            // Leaves no object active until the caller chooses one.
            _activeSegObj = null;

            return;
        }

        #region Private Methods

        /// <summary>
        /// Only the unit system decides the label: Imperial gives "Distance (ft)", anything else
        /// gives "Distance (m)".
        /// </summary>
        private void UpdateDistanceLabel()
        {
            string distUnits;
            if (_appSettingsShared.UnitSystem == enUnitSystem.Imperial)
                distUnits = "ft";
            else
                distUnits = "m";

            this.labelDistance.Text = "Distance (" + distUnits + ")";
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// The snapshot is taken before this session can change anything. The rows are then loaded,
        /// and image clicks are routed to _imageZoomPan_MouseDown with the segmentation cursor
        /// shown.
        /// </summary>
        private void SegmentedObjectCreator_Load(object sender, EventArgs e)
        {
            //let's save off the objects
            SegmentedObjectManager.Instance.SaveSegmentedObjectSnapshot();

            LoadSegmentedObjects();
            _imageZoomPan.MouseDown += _imageZoomPan_MouseDown;
            _imageZoomPan.SetSegmentedObjectCursor(true);

            // If the active SegObj is currently null, let's put the edit into edit mode if we have some
            if (_activeSegObj == null && SegmentedObjectManager.Instance.SegmentedObjects.Count > 0)
            {
                _activeSegObj = SegmentedObjectManager.Instance.SegmentedObjects[0];
                InitiateEditMode();
            }

        }

        /// <summary>
        /// Counterpart to the Load handler. The owner has to call it, or image clicks keep reaching
        /// this control.
        /// </summary>
        public void SegmentedObjectCreator_Closing()
        {
            _imageZoomPan.MouseDown -= _imageZoomPan_MouseDown;
            _imageZoomPan.SetSegmentedObjectCursor(false);
        }

        /// <summary>
        /// Update the SegmentedObject for Name Control
        /// </summary>
        private void Name_TextChanged(object sender, EventArgs e)
        {
            // Writes the name into the object on every keystroke. Empty and duplicate names are
            // caught only later, by ValidateSegmentedObjects.
            TextBox tb = sender as TextBox;
            if (tb != null && tb.Tag != null)
            {
                ((SegmentedObject)(tb.Tag)).Name = tb.Text;
                _changesMade = true;
            }
        }

        /// <summary>
        /// Update the SegmentedObject for the Distance Control
        /// </summary>
        private void Dist_ValueChanged(object sender, EventArgs e)
        {
            // Converts the typed display value back to storage units before saving it on the
            // object.
            FloatTextBox tb = sender as FloatTextBox;
            if (tb != null && tb.Tag != null)
            {
                ((SegmentedObject)(tb.Tag)).Distance = GetStorageDistanceValue(tb.Value);
                _changesMade = true;
            }
        }

        /// <summary>
        /// Open a Color Dialog Box for User to select a new color for the Segmented Object
        /// </summary>
        private void panelColor_Click(object sender, EventArgs e)
        {
            // Reusing one dialog keeps its state between clicks.
            if (_cd == null) _cd = new ColorDialog();

            Panel distancePanel = sender as Panel;
            _cd.Color = distancePanel.BackColor;
            // The dialog starts with the saved custom colors. After OK they are written back and
            // saved through WritePreferences only when they differ.
            if (_appSettingsShared != null) _cd.CustomColors = _appSettingsShared.CustomColors;
            if (_cd.ShowDialog() == DialogResult.OK)
            {
                distancePanel.BackColor = _cd.Color;
                SegmentedObject obj = (SegmentedObject)(distancePanel.Tag);
                // The buffered mask is reset so the object is drawn again in its new color at the
                // next refresh.
                obj.ResetBufferedMask();
                obj.ObjectColor = distancePanel.BackColor;
                _changesMade = true;
                _imageZoomPan.SegmentedObjectRefresh();

                if (_appSettingsShared != null)
                {
                    if (!_appSettingsShared.CustomColorsMatch(_cd.CustomColors))
                    {
                        _appSettingsShared.CustomColors = _cd.CustomColors;
                        _appSettingsShared.WritePreferences();
                    }
                }

                // Focusing the object's name box goes through RowGotFocus, so the recolored object
                // becomes the active one, subject to LeaveEditMode.
                foreach (TextBox tb in _listName)
                {
                    if ((tb.Tag as SegmentedObject).ID == obj.ID)
                    {
                        tb.Focus();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the active object's data and redraws the image. The image is redrawn even when no
        /// object is active.
        /// </summary>
        public void ClearBtn_Click(object sender, EventArgs e)
        {
            if (_activeSegObj != null)
            {
                _activeSegObj.ClearData();
                _changesMade = true;
            }
            _imageZoomPan.SegmentedObjectRefresh();
        }

        /// <summary>
        /// Toggles whether the active object's bounding box is drawn.
        /// </summary>
        public void BoundingBtn_Click(object sender, EventArgs e)
        {
            if (_activeSegObj != null)
            {
                _activeSegObj.ShowBoundingBox = !_activeSegObj.ShowBoundingBox;
                _imageZoomPan.SegmentedObjectRefresh();
                _changesMade = true;
            }
        }

        /// <summary>
        /// When a different object than the active one is removed, the active object has to pass
        /// LeaveEditMode first. Removing the active object itself skips that check. The row is
        /// found by reference, and the object is taken out of both the manager and the rows. The
        /// first remaining object, if any, then becomes active.
        /// </summary>
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            PictureButton remBtn = sender as PictureButton;
            if (remBtn.Tag != null)
            {
                SegmentedObject so = (SegmentedObject)(remBtn.Tag);

                // Make sure any changes to the current object are removed
                if (so.ID != _activeSegObj.ID)
                {
                    LeaveEditMode(out bool readyToLeave, out bool changesMade);

                    // No Edit so we can leave
                    if (!readyToLeave) return;
                }

                for (int rIdx = 0; rIdx < _listRemove.Count; rIdx++)
                {
                    if (_listRemove[rIdx].Tag == so)
                    {
                        SegmentedObjectManager.Instance.SegmentedObjects.Remove(so);
                        RemoveLocationRow(rIdx);
                        break;
                    }
                }
            }
            _imageZoomPan.SegmentedObjectRefresh();

            // Set the Active Seg Obj to null so it will show UI for none
            _activeSegObj = null;

            // Jump the active object to the first one available
            if (SegmentedObjectManager.Instance.SegmentedObjects.Count > 0)
                _activeSegObj = SegmentedObjectManager.Instance.SegmentedObjects[0];

            // Update the UI
            InitiateEditMode();
        }

        /// <summary>
        /// Optionally shows the help dialog, leaves the current object (stopping if that is
        /// refused), then creates a Manual object with a fresh ID, a unique name and the least-used
        /// color. It adds the object's row, makes it active and switches to the Edit tab.
        /// </summary>
        public void ManualAddRequest()
        {
            // Allow to see if we want to show help context on Manual Add
            if (!_appSettingsShared.DontShowSegmentObjectCreateDlg)
            {
                string msg = "To create a new object, please use left mouse button clicks to indicate areas associated " +
                    "with the object of interest.\n\nThe negative points button can be activated to remove areas that " +
                    "were incorrectly included.";
                string text = "New Object";

                WarnWithDontShowDlg dlg = new WarnWithDontShowDlg(msg, text);
                if (dlg.ShowDialog() == DialogResult.OK)
                    _appSettingsShared.DontShowSegmentObjectCreateDlg = dlg.GetDontShow();
            }

            // If the user has an active segmented object, confirm the changes prior to adding a new object
            if (_activeSegObj != null)
            {
                LeaveEditMode(out bool readyToLeave, out bool changesMade);

                // If no changes to the current object, we can leave -- otherwise, get out of edit operation
                if (!readyToLeave) return;
            }

            // Create a new segmented object for us to build
            _activeSegObj = new SegmentedObject();
            
            // Set the ID based on last one
            uint id;
            // The new ID is the last object's ID plus one, not the largest ID: with IDs 0, 5, 2
            // the new ID is 3.
            if (SegmentedObjectManager.Instance.SegmentedObjects.Count == 0) id = 0;
            else id = SegmentedObjectManager.Instance.SegmentedObjects[SegmentedObjectManager.Instance.SegmentedObjects.Count - 1].ID + 1;
            _activeSegObj.ID = id;

            // Add it to the list
            SegmentedObjectManager.Instance.SegmentedObjects.Add(_activeSegObj);

            // Setup Name
            string baseName = _activeSegObj.Name;
            // The new object is left out of this list so its own current name does not count as a
            // clash.
            List<SegmentedObject> otherSegObjs = new List<SegmentedObject>();
            otherSegObjs.AddRange(SegmentedObjectManager.Instance.SegmentedObjects);
            otherSegObjs.Remove(_activeSegObj);
            // For a base name "Obj" and ID 3 the result is "Obj_3", or "Obj_4" if "Obj_3" is
            // already taken.
            _activeSegObj.Name = FindUniqueNameUnderParent(baseName, _activeSegObj.ID, otherSegObjs);

            // A Marker Color
            _activeSegObj.ObjectColor = NextDistMarkerColor();

            _activeSegObj.ObjectCreationType = enObjectCreationType.Manual;

            // Create a UI Row for it
            AddLocationRow(_activeSegObj);

            // Put into Edit Mode
            InitiateEditMode();

            // Show Edit Tab
            tabControl1.SelectedTab = tabPageEdit;
        }

        /// <summary>
        /// Shows the splash screen, reads the recording properties and the current raw frame once,
        /// and runs the asset and pipe detectors in parallel on the thread pool. Every result
        /// becomes an AI object with its own row. When called from the UI thread, the code after
        /// the await resumes there, which the message box and the new controls need.
        /// </summary>
        public async Task FindObjects(enObjectFindType findType)
        {
            // Prepare the UI for the AI operation
            _objectEditor?.ShowSplashScreen();

            var recProps = _imageControl.AnnotationContainer.RecProperties;
            var imageData = ((IImageSource)_objectEditor.ImageSource).RawImageCurrentIndex();
            var listResults = new List<SegmentationResult>();

            // Composing list of AutoAssetAlarm objects to analyze

            // Motor / Pump
            QUAVIREX.AutoAssetAlarm.AutoAssetAlarm aaa_motorPump = null;
            // A detector is built only for the requested kind, and Both builds two.
            if (findType == enObjectFindType.Assets || findType == enObjectFindType.Both)
            {
                aaa_motorPump = new QUAVIREX.AutoAssetAlarm.AutoAssetAlarm(imageData, recProps,
                    enObjectFindType.Assets, 0, 0, 0.0025f, 25f);
            }

            // Pipes
            QUAVIREX.AutoAssetAlarm.AutoAssetAlarm aaa_pipe = null;
            if (findType == enObjectFindType.Pipes || findType == enObjectFindType.Both)
            {
                aaa_pipe = new QUAVIREX.AutoAssetAlarm.AutoAssetAlarm(imageData, recProps,
                    enObjectFindType.Pipes, 0, 0, 0.0025f, 25f);
            }
            
            // Launching a task to find the objects
            var taskMotorPump = Task.Run(() => FindObjects(aaa_motorPump));
            // A detector left null gives an empty list, so both tasks can always be awaited
            // together.
            var taskPipe = Task.Run(() => FindObjects(aaa_pipe));
            await Task.WhenAll(taskMotorPump, taskPipe);

            // Both tasks have finished by this point, so these awaits only collect their lists:
            // motor and pump results first, then pipes.
            listResults.AddRange(await taskMotorPump);
            listResults.AddRange(await taskPipe);

            // No results found
            if (listResults.Count == 0)
            {
                // The splash closes before the message is shown. Existing rows and the active
                // object are left unchanged.
                _objectEditor?.CloseSplashScreen();

                string assetsPipesBoth;

                if (findType == enObjectFindType.Assets)
                    assetsPipesBoth = "motors or pumps";
                else if (findType == enObjectFindType.Pipes)
                    assetsPipesBoth = "pipes";
                else
                    assetsPipesBoth = "motors, pumps, or pipes";

                MessageBox.Show($"No {assetsPipesBoth} found in the current recording.  Objects can be created using the Manual Add button.");
                return;
            }

            // Found at least 1 object
            _activeSegObj = null;

            foreach (SegmentationResult result in listResults)
            {
                // Create the segmented object from the result (may just contain the bounding box currently)
                SegmentedObject segmentedObject = new SegmentedObject();

                // Add it to the list
                SegmentedObjectManager.Instance.SegmentedObjects.Add(segmentedObject);

                // Give it an ID
                uint newId = 0;
                // The new ID is the largest ID plus one, skipping the object just added: IDs 0, 5,
                // 2 give 6, and an otherwise empty list gives 0.
                foreach (SegmentedObject so in SegmentedObjectManager.Instance.SegmentedObjects)
                    if (so != segmentedObject && so.ID >= newId) newId = so.ID + 1;
                segmentedObject.ID = newId;

                // Set Name
                string baseName = result.Label;
                List<SegmentedObject> otherSegObjs = new List<SegmentedObject>();
                otherSegObjs.AddRange(SegmentedObjectManager.Instance.SegmentedObjects);
                otherSegObjs.Remove(segmentedObject);
                segmentedObject.Name = FindUniqueNameUnderParent(baseName, segmentedObject.ID, otherSegObjs);

                // A Marker Color
                segmentedObject.ObjectColor = NextDistMarkerColor();

                segmentedObject.ObjectCreationType = enObjectCreationType.AI;

                // Try to set asset type
                if (result.Label.Equals("Motor", StringComparison.OrdinalIgnoreCase))
                    segmentedObject.AssetType = enAssetType.Motor;
                else if (result.Label.Equals("Pump", StringComparison.OrdinalIgnoreCase))
                    segmentedObject.AssetType = enAssetType.Pump;
                else if (result.Label.Equals("Pipe", StringComparison.OrdinalIgnoreCase))
                    segmentedObject.AssetType = enAssetType.Pipe;
                else
                    segmentedObject.AssetType = enAssetType.NA;

                // The detector's result is kept as this object's prediction.
                segmentedObject.Predictions.Add(result);

                // add the bounding box as a point in the include points list
                if (result.BoundingBox != null)
                {
                    // The box center becomes the object's only include point: X 100 and Width 51
                    // give 100 + 25.5 = 125.5, with float division keeping the half pixel.
                    Rectangle boundingBox = result.BoundingBox.Value;
                    PointF pIn = new PointF(boundingBox.X + boundingBox.Width / 2f, boundingBox.Y + boundingBox.Height / 2f);
                    segmentedObject.IncludePoints.Add(pIn);
                }

                // Distance
                segmentedObject.Distance = (double)recProps.Distance;

                // Asset Speed
                segmentedObject.AssetSpeed = (float)recProps.AssetSpeed;

                // Create a row in the edit list for this object
                AddLocationRow(segmentedObject);

                // Focus on this object
                if (_activeSegObj == null)
                {
                    _activeSegObj = segmentedObject;
                }
            }

            // The image is redrawn and edit mode entered once, after all rows exist.
            _imageZoomPan.SegmentedObjectRefresh();
            InitiateEditMode();
            _objectEditor?.CloseSplashScreen();
        }

        private List<SegmentationResult> FindObjects(QUAVIREX.AutoAssetAlarm.AutoAssetAlarm aaa)
        {
            // A null detector stands for a kind that was not requested and contributes nothing.
            if (aaa == null) return new List<SegmentationResult>();

            return aaa.FindObjectSegmentations(0.6f, 0.2f);
        }

        /// <summary>
        /// Appends "_" and the index to the base name and, when any object in the list already has
        /// that name (ignoring case), tries the next index by recursion. Example: "Pump" with index
        /// 2, when "PUMP_2" and "Pump_3" exist, gives "Pump_4". The depth grows with each
        /// consecutive clash.
        /// </summary>
        public string FindUniqueNameUnderParent(string baseName, uint index, List<SegmentedObject> listCurrentObjects)
        {
            // Build the candidate label string
            string candidate = baseName + "_" + index.ToString();

            // Traverse the current list of objects, check whether any have the same name
            bool existingItemSameName = false;
            foreach (SegmentedObject obj in listCurrentObjects)
            {
                // Same name found, change flag to indicate not unique
                if (candidate.Equals(obj.Name, StringComparison.OrdinalIgnoreCase))
                {
                    existingItemSameName = true;
                    break;
                }
            }

            // If the candidate is unique, return it.  Otherwise, recall this function with next index number
            if (existingItemSameName == false)
                return candidate;
            else
            {
                // Change the index for a new unique string
                index = index + 1;
                return FindUniqueNameUnderParent(baseName, index, listCurrentObjects);
            }
        }

        /// <summary>
        /// Only left clicks inside the raw image count. A point with X in [0, width) and Y in [0,
        /// height) is kept, so on a 640-wide image X 639.5 is accepted and X 640 is rejected. The
        /// point goes into the active object's include or exclude list depending on PositiveActive,
        /// and the object is predicted again.
        /// </summary>
        private void _imageZoomPan_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            PointF? rawImagePoint = _imageZoomPan.ScreenToRawImage(e.Location);
            if (rawImagePoint == null)
                return;

            PointF ptToInclude = rawImagePoint.Value;
            SizeF szRawImg = _imageZoomPan.ImageSize;
            if (ptToInclude.X < 0 || ptToInclude.X >= szRawImg.Width ||
                ptToInclude.Y < 0 || ptToInclude.Y >= szRawImg.Height)
                return;

            if (_activeSegObj != null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (PositiveActive)
                    {
                        _activeSegObj.IncludePoints.Add(rawImagePoint.Value);
                        _changesMade = true;
                    }
                    else
                    {
                        // An exclude point needs at least one include point to carve from, so it
                        // is refused while there are none.
                        if (_activeSegObj.IncludePoints.Count == 0)
                        {
                            MessageBox.Show("Object must include one or more positive points before specifying negative points.",
                                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        _activeSegObj.ExcludePoints.Add(rawImagePoint.Value);
                        _changesMade = true;

                    }
                }
                else
                    return;

                // The prediction runs only when the object has at least one include point, which
                // both branches above ensure once they add a point.
                if (_activeSegObj.IncludePoints.Count > 0)
                {
                    Predict();
                    _imageZoomPan.SegmentedObjectRefresh();
                }
            }
        }

        /// <summary>
        /// Wraps the current raw frame in an 8-bit grayscale image sized to the zoom/pan image,
        /// runs the interactive predictor with the active object's include and exclude points, and
        /// replaces the object's predictions. It relies on CreateSegmentationPredictor having been
        /// called and on an active object.
        /// </summary>
        private void Predict()
        {
            Image<Gray, Byte> currentImage = new Image<Gray, byte>((int)_imageZoomPan.ImageWidth, (int)_imageZoomPan.ImageHeight);
            currentImage.Bytes = ((IImageSource)_objectEditor.ImageSource).RawImageCurrentIndex();

            // Returns before the splash screen opens, so nothing is left to close.
            if (currentImage.Bytes == null) return;

            // Show splash screen
            _objectEditor?.ShowSplashScreen();

            List<SegmentationResult> predList = _segPredictor.Predict(currentImage.Mat,
                                                                        _activeSegObj.IncludePoints,
                                                                        _activeSegObj.ExcludePoints,
                                                                        _activeSegObj.Name, 255);

            // New predictions replace the old ones entirely instead of being added to them.
            _activeSegObj.Predictions = predList;

            // Allow buffered mask to be computed for updated prediction
            _activeSegObj.ResetBufferedMask();

            // Close splash screen
            _objectEditor?.CloseSplashScreen();
        }

        #endregion

        #region Private Properties
        /// <summary>
        /// Stored distance to display units: the last argument true picks this direction.
        /// </summary>
        private double GetDisplayDistanceValue(double storedValue)
        {
            return DistanceInfo.ConvertDistanceValue(storedValue, _distanceUnits, _appSettingsShared.UnitSystem, true);
        }

        /// <summary>
        /// The inverse of GetDisplayDistanceValue, called with false, and used when a value is
        /// typed into a row.
        /// </summary>
        private double GetStorageDistanceValue(double displayValue)
        {
            return DistanceInfo.ConvertDistanceValue(displayValue, _distanceUnits, _appSettingsShared.UnitSystem, false);
        }


        /// <summary>
        /// Returns the taller of the row panel and the Edit tab's editor.
        /// </summary>
        public int GetLocationPanelHeight()
        {
            if (panelLocations.Height > _segEdit.Height)
                return panelLocations.Height;
            else
                return _segEdit.Height;
        }

        /// <summary>
        /// Counts, for each palette color, how many objects already use it, comparing by ARGB, and
        /// returns the least-used one, with ties going to the earlier entry. Example: objects
        /// colored Blue, Blue and Orange give counts 2, 1, 0, 0, 0, 0, so the result is Purple.
        /// </summary>
        public Color NextDistMarkerColor()
        {
            // Let's check what colors are already not used
            if (_defDistColors == null || _defDistColors.Count <= 0)
                return Color.Red;

            int[] colorMatches = new int[_defDistColors.Count];
            for (int i = 0; i < _defDistColors.Count; i++)
            {
                foreach (SegmentedObject segObj in SegmentedObjectManager.Instance.SegmentedObjects)
                {
                    Color objColor = segObj.ObjectColor;
                    // ToArgb is compared so that a color from the dialog matches a named palette
                    // color with the same value; Color equality would also compare names.
                    if (objColor.ToArgb().Equals(_defDistColors[i].ToArgb()))
                        colorMatches[i]++;
                }
            }

            // calculate which color is used the least
            int leastUsedColorIdx = 0;
            int leastUsedCount = colorMatches[0];

            for (int i = 1; i < colorMatches.Length; i++)
            {
                if (colorMatches[i] < leastUsedCount)
                {
                    leastUsedCount = colorMatches[i];
                    leastUsedColorIdx = i;
                }
            }

            return _defDistColors[leastUsedColorIdx];
        }

        /// <summary>
        /// Returns the first "distance_" name from 0 to 999 that no row box has exactly
        /// (case-sensitive), so "distance_0" and "distance_2" in use give "distance_1". If all are
        /// taken it returns "???".
        /// </summary>
        private string NextDistMarkerName
        {
            get
            {
                for (int i = 0; i < 1000; i++)
                {
                    bool isUsed = false;

                    string candidate = "distance_" + i.ToString();
                    foreach (TextBox tb in _listName)
                    {
                        if (tb.Text == candidate)
                        {
                            isUsed = true;
                            break;
                        }
                    }

                    if (!isUsed)
                        return candidate;
                }
                return "???";
            }
        }
        #endregion

        #region Public Methods

        public bool ContainsIgnoreCase(string str, List<string> list)
        {
            foreach (string item in list)
            {
                if (string.Equals(str, item, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the objects in list order and stops at the first one with an empty name, a
        /// case-insensitive duplicate name or a distance of zero or less. Example: objects "A" then
        /// "a" fail on the second. It fills names with the objects that passed and makes the
        /// failing object active without InitiateEditMode. Unless quiet is set, it shows the
        /// reason.
        /// </summary>
        public bool ValidateSegmentedObjects(List<string> names, out Control offender, bool quiet)
        {
            offender = null;
            bool rc = true;
            string reason = string.Empty;

            names.Clear();
            foreach (SegmentedObject segObj in SegmentedObjectManager.Instance.SegmentedObjects)
            {
                if (string.IsNullOrWhiteSpace(segObj.Name))
                {
                    // The offending control is found by matching row text or value, so for a
                    // duplicate name it can be the earlier row that has the same name.
                    offender = _listName.Find(x => x.Text == segObj.Name);
                    rc = false;
                    reason = "Please enter a name for each object.";
                    _activeSegObj = segObj;
                    break;
                }
                else if (ContainsIgnoreCase(segObj.Name, names))
                {
                    offender = _listName.Find(x => x.Text == segObj.Name);
                    rc = false;
                    reason = "There is already a defined location or object with the name " + segObj.Name + ".  Please enter a name for each object that is unique across both objects and locations.";
                    _activeSegObj = segObj;
                    break;
                }
                else if (segObj.Distance <= 0)
                {
                    offender = _listDistance.Find(x => x.Value == segObj.Distance);
                    rc = false;
                    reason = "Please enter a distance value greater than zero.";
                    _activeSegObj = segObj;
                    break;
                }
                // Only names that passed the three checks are added, and later objects are
                // compared against them.
                names.Add(segObj.Name);

                //FYI: The SegmentedObjectForm doesn't have the same validation checks since it supports bindings.
                if (rc)
                {
                    // Also rejects a name equal (ignoring case) to any distance marker's name in
                    // the annotation container.
                    List<Annotation> distMarkers = _imageControl.AnnotationContainer.GetDistMarkers();
                    foreach (Annotation a in distMarkers)
                    {
                        IDistanceMarker dm = a as IDistanceMarker;
                        if (dm != null && string.Equals(segObj.Name, dm.DistanceName, StringComparison.OrdinalIgnoreCase))
                        {
                            offender = _listName.Find(x => x.Text == segObj.Name);
                            rc = false;
                            reason = "Please enter a unique name for each location";
                            _activeSegObj = segObj;
                            break;
                        }
                    }
                }
            }

            if (!quiet && !rc)
            {
                // The image control skips its updates while the modal message box is open.
                _imageControl.SkipUpdates = true;
                MessageBox.Show(reason, "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _imageControl.SkipUpdates = false;
            }
            return rc;
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// These buttons belong to the ObjectEditor; this control only enables and disables
        /// ButtonReset.
        /// </summary>
        private Button ButtonReset => _objectEditor.ButtonReset;
        private Button ButtonOK => _objectEditor.ButtonOK;
        private Button ButtonCancel => _objectEditor.ButtonCancel;
        #endregion

        #region Public Properties
        /// <summary>
        /// Read-only view of the object now being edited, or null.
        /// </summary>
        public SegmentedObject ActiveSegmentedObject
        {
            get { return _activeSegObj; }
        }
        /// <summary>
        /// Setting the settings also rebuilds the rows, so the distance label and the shown values
        /// follow the new unit system.
        /// </summary>
        public AppSettingsShared AppSettingsShared
        {
            set
            {
                _appSettingsShared = value;
                LoadSegmentedObjects();
            }
        }
        #endregion

        /// <summary>
        /// Wired to SelectedIndexChanged in both layouts, but has no body, so switching tabs does
        /// not touch the active object.
        /// </summary>
        private void TabControl1_TabIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Wired to Selecting in both layouts, and it never cancels a tab change.
        /// </summary>
        private void TabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer-owned components. Dispose releases them together with the base control.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panelDefColor;
        private System.Windows.Forms.Label labelLocationName;
        private System.Windows.Forms.Label labelDistance;
        private System.Windows.Forms.Label labelColor;
        private System.Windows.Forms.TextBox textBoxDefName;
        private System.Windows.Forms.TextBox textBoxDefDistance;
        private System.Windows.Forms.Panel panelLocations;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageEdit;
        private System.Windows.Forms.TabPage tabPageAlarms;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelCurrentObjName;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The desktop layout. Its template row (name 130×13 at X 13, distance 65×13 at X 156,
        /// color box 23×23 at (239, 2)) supplies the constructor's row sizes and positions. Alarms
        /// is added to the tab control before Edit, so Alarms is the first tab when it is kept.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelDefColor = new System.Windows.Forms.Panel();
            this.labelLocationName = new System.Windows.Forms.Label();
            this.labelDistance = new System.Windows.Forms.Label();
            this.labelColor = new System.Windows.Forms.Label();
            this.textBoxDefName = new System.Windows.Forms.TextBox();
            this.textBoxDefDistance = new System.Windows.Forms.TextBox();
            this.panelLocations = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageEdit = new System.Windows.Forms.TabPage();
            this.tabPageAlarms = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.labelCurrentObjName = new System.Windows.Forms.Label();
            this.panelLocations.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDefColor
            // 
            this.panelDefColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDefColor.Location = new System.Drawing.Point(239, 2);
            this.panelDefColor.Name = "panelDefColor";
            this.panelDefColor.Size = new System.Drawing.Size(23, 23);
            this.panelDefColor.TabIndex = 6;
            this.panelDefColor.Click += new System.EventHandler(this.panelColor_Click);
            // 
            // labelLocationName
            // 
            this.labelLocationName.AutoSize = true;
            this.labelLocationName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLocationName.Location = new System.Drawing.Point(12, 9);
            this.labelLocationName.Name = "labelLocationName";
            this.labelLocationName.Size = new System.Drawing.Size(69, 13);
            this.labelLocationName.TabIndex = 15;
            this.labelLocationName.Text = "Object Name";
            // 
            // labelDistance
            // 
            this.labelDistance.AutoSize = true;
            this.labelDistance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDistance.Location = new System.Drawing.Point(155, 9);
            this.labelDistance.Name = "labelDistance";
            this.labelDistance.Size = new System.Drawing.Size(68, 13);
            this.labelDistance.TabIndex = 16;
            this.labelDistance.Text = "Distance (xx)";
            // 
            // labelColor
            // 
            this.labelColor.AutoSize = true;
            this.labelColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelColor.Location = new System.Drawing.Point(238, 9);
            this.labelColor.Name = "labelColor";
            this.labelColor.Size = new System.Drawing.Size(31, 13);
            this.labelColor.TabIndex = 17;
            this.labelColor.Text = "Color";
            // 
            // textBoxDefName
            // 
            this.textBoxDefName.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.textBoxDefName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDefName.Location = new System.Drawing.Point(13, 7);
            this.textBoxDefName.Name = "textBoxDefName";
            this.textBoxDefName.ReadOnly = true;
            this.textBoxDefName.Size = new System.Drawing.Size(130, 13);
            this.textBoxDefName.TabIndex = 20;
            this.textBoxDefName.Text = "Default";
            // 
            // textBoxDefDistance
            // 
            this.textBoxDefDistance.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.textBoxDefDistance.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDefDistance.Location = new System.Drawing.Point(156, 7);
            this.textBoxDefDistance.Name = "textBoxDefDistance";
            this.textBoxDefDistance.ReadOnly = true;
            this.textBoxDefDistance.Size = new System.Drawing.Size(65, 13);
            this.textBoxDefDistance.TabIndex = 21;
            this.textBoxDefDistance.Text = "X.XX";
            // 
            // panelLocations
            // 
            this.panelLocations.Controls.Add(this.textBoxDefDistance);
            this.panelLocations.Controls.Add(this.textBoxDefName);
            this.panelLocations.Controls.Add(this.panelDefColor);
            this.panelLocations.Location = new System.Drawing.Point(0, 29);
            this.panelLocations.Name = "panelLocations";
            this.panelLocations.Size = new System.Drawing.Size(309, 29);
            this.panelLocations.TabIndex = 22;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageAlarms);
            this.tabControl1.Controls.Add(this.tabPageEdit);
            this.tabControl1.Location = new System.Drawing.Point(316, 29);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(532, 224);
            this.tabControl1.TabIndex = 24;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.TabControl1_TabIndexChanged);
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.TabControl1_Selecting);
            // 
            // tabPageEdit
            // 
            this.tabPageEdit.AutoScroll = true;
            this.tabPageEdit.Location = new System.Drawing.Point(4, 22);
            this.tabPageEdit.Name = "tabPageEdit";
            this.tabPageEdit.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageEdit.Size = new System.Drawing.Size(524, 198);
            this.tabPageEdit.TabIndex = 0;
            this.tabPageEdit.Text = "Edit";
            this.tabPageEdit.UseVisualStyleBackColor = true;
            // 
            // tabPageAlarms
            // 
            this.tabPageAlarms.AutoScroll = true;
            this.tabPageAlarms.Location = new System.Drawing.Point(4, 22);
            this.tabPageAlarms.Name = "tabPageAlarms";
            this.tabPageAlarms.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAlarms.Size = new System.Drawing.Size(504, 208);
            this.tabPageAlarms.TabIndex = 1;
            this.tabPageAlarms.Text = "Alarms";
            this.tabPageAlarms.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(317, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 25;
            this.label1.Text = "Current Object:";
            // 
            // labelCurrentObjName
            // 
            this.labelCurrentObjName.AutoSize = true;
            this.labelCurrentObjName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCurrentObjName.Location = new System.Drawing.Point(401, 9);
            this.labelCurrentObjName.Name = "labelCurrentObjName";
            this.labelCurrentObjName.Size = new System.Drawing.Size(13, 13);
            this.labelCurrentObjName.TabIndex = 26;
            this.labelCurrentObjName.Text = "?";
            // 
            // SegmentedObjectCreator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.labelCurrentObjName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panelLocations);
            this.Controls.Add(this.labelColor);
            this.Controls.Add(this.labelDistance);
            this.Controls.Add(this.labelLocationName);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SegmentedObjectCreator";
            this.Size = new System.Drawing.Size(862, 260);
            this.Load += new System.EventHandler(this.SegmentedObjectCreator_Load);
            this.panelLocations.ResumeLayout(false);
            this.panelLocations.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The touch layout, with the same controls as InitializeComponent but larger fonts,
        /// margins and sizes. The constructor measures this template row the same way.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            this.panelDefColor = new System.Windows.Forms.Panel();
            this.labelLocationName = new System.Windows.Forms.Label();
            this.labelDistance = new System.Windows.Forms.Label();
            this.labelColor = new System.Windows.Forms.Label();
            this.textBoxDefName = new System.Windows.Forms.TextBox();
            this.textBoxDefDistance = new System.Windows.Forms.TextBox();
            this.panelLocations = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageAlarms = new System.Windows.Forms.TabPage();
            this.tabPageEdit = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.labelCurrentObjName = new System.Windows.Forms.Label();
            this.panelLocations.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDefColor
            // 
            this.panelDefColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            // The touch template color box gives a row center of (4 + 45) / 2 = 24 and a stride of
            // 41 + 6 = 47.
            this.panelDefColor.Location = new System.Drawing.Point(398, 4);
            this.panelDefColor.Margin = new System.Windows.Forms.Padding(6);
            this.panelDefColor.Name = "panelDefColor";
            this.panelDefColor.Size = new System.Drawing.Size(40, 41);
            this.panelDefColor.TabIndex = 6;
            this.panelDefColor.Click += new System.EventHandler(this.panelColor_Click);
            // 
            // labelLocationName
            // 
            this.labelLocationName.AutoSize = true;
            this.labelLocationName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLocationName.Location = new System.Drawing.Point(22, 17);
            this.labelLocationName.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelLocationName.Name = "labelLocationName";
            this.labelLocationName.Size = new System.Drawing.Size(121, 24);
            this.labelLocationName.TabIndex = 15;
            this.labelLocationName.Text = "Object Name";
            // 
            // labelDistance
            // 
            this.labelDistance.AutoSize = true;
            this.labelDistance.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDistance.Location = new System.Drawing.Point(244, 17);
            this.labelDistance.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelDistance.Name = "labelDistance";
            this.labelDistance.Size = new System.Drawing.Size(119, 24);
            this.labelDistance.TabIndex = 16;
            this.labelDistance.Text = "Distance (xx)";
            // 
            // labelColor
            // 
            this.labelColor.AutoSize = true;
            this.labelColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelColor.Location = new System.Drawing.Point(396, 17);
            this.labelColor.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelColor.Name = "labelColor";
            this.labelColor.Size = new System.Drawing.Size(55, 24);
            this.labelColor.TabIndex = 17;
            this.labelColor.Text = "Color";
            // 
            // textBoxDefName
            // 
            this.textBoxDefName.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.textBoxDefName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDefName.Location = new System.Drawing.Point(24, 13);
            this.textBoxDefName.Margin = new System.Windows.Forms.Padding(6);
            this.textBoxDefName.Name = "textBoxDefName";
            this.textBoxDefName.ReadOnly = true;
            this.textBoxDefName.Size = new System.Drawing.Size(198, 22);
            this.textBoxDefName.TabIndex = 20;
            this.textBoxDefName.Text = "Default";
            // 
            // textBoxDefDistance
            // 
            this.textBoxDefDistance.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.textBoxDefDistance.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDefDistance.Location = new System.Drawing.Point(246, 13);
            this.textBoxDefDistance.Margin = new System.Windows.Forms.Padding(6);
            this.textBoxDefDistance.Name = "textBoxDefDistance";
            this.textBoxDefDistance.ReadOnly = true;
            this.textBoxDefDistance.Size = new System.Drawing.Size(119, 22);
            this.textBoxDefDistance.TabIndex = 21;
            this.textBoxDefDistance.Text = "X.XX";
            // 
            // panelLocations
            // 
            this.panelLocations.Controls.Add(this.textBoxDefDistance);
            this.panelLocations.Controls.Add(this.textBoxDefName);
            this.panelLocations.Controls.Add(this.panelDefColor);
            this.panelLocations.Location = new System.Drawing.Point(0, 54);
            this.panelLocations.Margin = new System.Windows.Forms.Padding(6);
            this.panelLocations.Name = "panelLocations";
            // The panel is 54 tall and the color box ends at 45, which leaves the bottom pad of 9.
            this.panelLocations.Size = new System.Drawing.Size(526, 54);
            this.panelLocations.TabIndex = 22;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageAlarms);
            // As in the desktop layout, Alarms comes first and Edit is the only tab left when the
            // constructor removes Alarms.
            this.tabControl1.Controls.Add(this.tabPageEdit);
            this.tabControl1.Location = new System.Drawing.Point(539, 54);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(6);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(975, 390);
            this.tabControl1.TabIndex = 24;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.TabControl1_TabIndexChanged);
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.TabControl1_Selecting);
            // 
            // tabPageAlarms
            // 
            this.tabPageAlarms.AutoScroll = true;
            this.tabPageAlarms.Location = new System.Drawing.Point(4, 33);
            this.tabPageAlarms.Margin = new System.Windows.Forms.Padding(6);
            this.tabPageAlarms.Name = "tabPageAlarms";
            this.tabPageAlarms.Padding = new System.Windows.Forms.Padding(6);
            this.tabPageAlarms.Size = new System.Drawing.Size(967, 380);
            this.tabPageAlarms.TabIndex = 1;
            this.tabPageAlarms.Text = "Alarms";
            this.tabPageAlarms.UseVisualStyleBackColor = true;
            // 
            // tabPageEdit
            // 
            this.tabPageEdit.AutoScroll = true;
            this.tabPageEdit.Location = new System.Drawing.Point(4, 33);
            this.tabPageEdit.Margin = new System.Windows.Forms.Padding(6);
            this.tabPageEdit.Name = "tabPageEdit";
            this.tabPageEdit.Padding = new System.Windows.Forms.Padding(6);
            this.tabPageEdit.Size = new System.Drawing.Size(967, 380);
            this.tabPageEdit.TabIndex = 0;
            this.tabPageEdit.Text = "Edit";
            this.tabPageEdit.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(541, 17);
            this.label1.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(137, 24);
            this.label1.TabIndex = 25;
            this.label1.Text = "Current Object:";
            // 
            // labelCurrentObjName
            // 
            this.labelCurrentObjName.AutoSize = true;
            this.labelCurrentObjName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCurrentObjName.Location = new System.Drawing.Point(695, 17);
            this.labelCurrentObjName.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelCurrentObjName.Name = "labelCurrentObjName";
            this.labelCurrentObjName.Size = new System.Drawing.Size(20, 24);
            this.labelCurrentObjName.TabIndex = 26;
            this.labelCurrentObjName.Text = "?";
            // 
            // SegmentedObjectCreator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.labelCurrentObjName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panelLocations);
            this.Controls.Add(this.labelColor);
            this.Controls.Add(this.labelDistance);
            this.Controls.Add(this.labelLocationName);
            // The control's font is 14.25 pt here. AddLocationRow also gives touch-mode row boxes
            // an explicit 14.25 pt Segoe UI font.
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SegmentedObjectCreator";
            this.Size = new System.Drawing.Size(1530, 583);
            this.Load += new System.EventHandler(this.SegmentedObjectCreator_Load);
            this.panelLocations.ResumeLayout(false);
            this.panelLocations.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
