/*
 * Lists a modal project's optical measurement locations as rows of controls and keeps each row
 * paired with an ROI annotation on an image control, whose Tag holds the location itself.
 * SetImageControl must come first; SetMeasurementLocations then rebuilds the ROIs (on request) and
 * all rows from the project's template list. Edits to names, distances and axis check boxes are
 * written straight into that list and reported to the shared MeasLocChangeManager. OnROIDefined
 * goes the other way, turning the ROIs drawn on the image into matched, updated, new or deleted
 * locations. Each row control carries its project list index in its Name, and the handlers parse
 * it back from there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#pragma warning disable CA1416 //Not going to worry about compatibility between Windows systems

using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using QUAVIREX.CameraControls;
using QUAVIREX.Shared;
using ModalAnalysis.CameraSupport;
using Orientation = QUAVIREX.Modal.Structs.Orientation;

namespace ModalAnalysis
{
    public partial class MeasLocEditorPanel : UserControl
    {
        /// <summary>
        /// Signature of the RoiDefinedResult event; the result argument is the same value
        /// OnROIDefined returns.
        /// </summary>
        public delegate void RoiDefinedResultHandler(object sender, enResult result);
        /// <summary>
        /// Raised once on every exit path of OnROIDefined: Failed when there is no project or
        /// stereo calibration is lacking, Success after the locations and rows are rebuilt.
        /// </summary>
        public event RoiDefinedResultHandler RoiDefinedResult;

        /// <summary>
        /// Kept only to be handed to each MeasLocEditorPopup opened from the narrow-mode Edit menu
        /// item.
        /// </summary>
        private LorraRex.QUAVIREX_log _logger;
        /// <summary>
        /// Supplies ModalRoiImageList, whose images become the colored icon at the start of each
        /// row.
        /// </summary>
        private ImageProvider _imageProvider;
        /// <summary>
        /// Set by SetImageControl. The ROI rebuild, the ROI name sync, UpdateRoiLocations and
        /// OnROIDefined all dereference it, so SetImageControl has to be called before any of them.
        /// </summary>
        private ImageControl _imageControl;
        /// <summary>
        /// The same container as _imageControl.AnnotationContainer, kept so the
        /// ActiveAnnotationChanged subscription is made on it.
        /// </summary>
        private AnnotationContainer _annotationContainer;
        /// <summary>
        /// Project whose ModalTemplate.MeasurementLocations list the rows and ROIs mirror. It is
        /// replaced on each SetMeasurementLocations call and is null until the first one.
        /// </summary>
        private ModalProjectStruct _project;

        /// <summary>
        /// Wide-mode right-click menu for a row icon; it holds only Remove.
        /// </summary>
        private ContextMenuStrip _ctxMenuMeasLoc;
        /// <summary>
        /// Narrow-mode menu, which offers Edit (the popup editor) as well as Remove, because narrow
        /// rows have no inline editors.
        /// </summary>
        private ContextMenuStrip _ctxMenuMeasLocNarrow;

        // Data
        private ImageSourceType _imageSourceType;
        /// <summary>
        /// Frame orientation used when OnROIDefined compares an ROI rectangle with a location's
        /// stored rectangle or converts one into the other.
        /// </summary>
        private FrameOrientation _imageFrameOrientation;

        // Visible elements, indexes match
        private List<MeasurementLocationStruct> _listMeasLocs;
        /// <summary>
        /// Parallel row lists: entry i of each belongs to the i-th optical location shown. _mlIcon
        /// gets one entry per row. In narrow mode only _mlNmLbl is filled beside it; in wide mode
        /// _mlName, _mlChkX, _mlChkY and _mlDist are filled, plus _mlChkZ for stereo.
        /// SetMeasurementLocations throws if the counts disagree. Row position i is not the project
        /// list index, which lives in each control's Name.
        /// </summary>
        private List<Panel> _mlIcon;
        private List<TextBox> _mlName;
        private List<Label> _mlNmLbl;
        private List<CheckBox> _mlChkX;
        private List<CheckBox> _mlChkY;
        private List<CheckBox> _mlChkZ;
        private List<FloatTextBox> _mlDist;

        /// <summary>
        /// Set only by the constructor. True gives compact read-only name labels; false gives
        /// editable name boxes, axis check boxes and distance boxes.
        /// </summary>
        private bool _narrowMode;
        /// <summary>
        /// In narrow mode, shows labelTitle above the rows and pushes the first row down by the
        /// title's height.
        /// </summary>
        private bool _showNarrowTitle;

        /// <summary>
        /// Vertical pitch between rows, reassigned on every rebuild: 20 pixels in narrow mode, 27
        /// otherwise.
        /// </summary>
        private int _stepY = 27;        // Dependant on _narrowMode
        /// <summary>
        /// Added to the row's y for each axis check box so it sits level with the taller text box
        /// in the same row.
        /// </summary>
        private int _chkAdjY = 4;       // Dependant on _narrowMode, small adjustment to keep checkbox aligned with textbox
        /// <summary>
        /// Tested by the key and text handlers, which ignore input while it is true.
        /// </summary>
        private bool _bDisableUpdates = false;
        /// <summary>
        /// When true, SetMeasurementLocations resizes the control to the height its rows use.
        /// </summary>
        private bool _autoAdjustHeight = true;

        /// <summary>
        /// Icons cycle through this many images of ModalRoiImageList, so the eighth row reuses the
        /// first image.
        /// </summary>
        private const int NUM_ROI_COLORS = 7;
        /// <summary>
        /// Pending-edit flag for the name boxes. Typing sets it, ApplyNameChange clears it, and
        /// name_Leave tests it so that leaving an unedited box does nothing.
        /// </summary>
        private bool _nameChanged;
        /// <summary>
        /// Same role as _nameChanged, for the distance boxes.
        /// </summary>
        private bool _distChanged;
        /// <summary>
        /// Icon of the row last right-clicked, stored before a context menu opens. The menu
        /// handlers and the popup close handler read the project index from its Name.
        /// </summary>
        private Panel _clickedIcon;

        /// <summary>
        /// Builds the designer controls, both context menus and the empty row lists. No image
        /// control or project is attached yet, so SetImageControl and then SetMeasurementLocations
        /// must follow before the panel shows anything.
        /// </summary>
        public MeasLocEditorPanel(
            LorraRex.QUAVIREX_log logger, 
            ImageProvider imageProvider, 
            bool narrowMode = false,
            bool showNarrowTitle = false)
        {
            _logger = logger;

            _imageProvider = imageProvider;

            _narrowMode = narrowMode;
            _showNarrowTitle = showNarrowTitle;

            InitializeComponent();

            // Create a pop up menu for narrow mode
            _ctxMenuMeasLocNarrow = new ContextMenuStrip();
            // Both menus route Remove to the same handler, which works from _clickedIcon rather
            // than from the clicked menu.
            _ctxMenuMeasLocNarrow.Items.Add("Edit", null, new EventHandler(OnEditMeasLoc));
            _ctxMenuMeasLocNarrow.Items.Add("Remove", null, new EventHandler(OnRemoveMeasLoc));

            // Create a pop up menu
            _ctxMenuMeasLoc = new ContextMenuStrip();
            _ctxMenuMeasLoc.Items.Add("Remove", null, new EventHandler(OnRemoveMeasLoc));

            _listMeasLocs = new List<MeasurementLocationStruct>();
            _mlIcon = new List<Panel>();
            _mlName = new List<TextBox>();
            _mlNmLbl = new List<Label>();
            _mlChkX = new List<CheckBox>();
            _mlChkY = new List<CheckBox>();
            _mlChkZ = new List<CheckBox>();
            _mlDist = new List<FloatTextBox>();
        }

        /// <summary>
        /// Internal click handler for the settings menu under the options menu
        /// </summary>
        public void OnMeasLocSettings(object sender, EventArgs e)
        {
            // The preferences dialog is modal; any result other than OK leaves ROIs, locations and
            // rows unchanged.
            MeasLocPreferences prefs = new MeasLocPreferences();
            DialogResult result = prefs.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Renaming is applied to the ROIs first. The loop below then copies every ROI
                // display name back into its location, so after OK the ROI names win over the
                // stored names.
                if (prefs.RenameROIs)
                {
                    _imageControl.AnnotationContainer.ResetRoiDisplayNames();
                }

                foreach (Roi roi in _imageControl.AnnotationContainer.GetROIs())
                {
                    // An ROI and a location are paired by the Id of the location in the ROI's Tag;
                    // ROIs with no matching entry in _listMeasLocs are skipped.
                    MeasurementLocationStruct mls = _listMeasLocs.Find(x => x.Id == ((MeasurementLocationStruct)roi.Tag).Id);
                    if (mls != null)
                        mls.Name = roi.DisplayName;
                }

                // Rebuilds every ROI and row from the project and refills each ROI's calculation
                // data, so the new names show both on the image and in the panel.
                SetMeasurementLocations(_project, true, true);
            }
        }

        /// <summary>
        /// Provide the reference to the image control
        /// </summary>
        public void SetImageControl(ImageControl imageControl)
        {
            // Store the reference
            _imageControl = imageControl;

            // Subscribe to events
            _annotationContainer = imageControl.AnnotationContainer;
            // Switches the container to its modal ROI style. The handler attached below then
            // drives row highlighting through UpdateSelectedMeasLoc whenever the active annotation
            // changes.
            _annotationContainer.ModalRoiStyle = true;
            // Track when the active roi changes
            _annotationContainer.ActiveAnnotationChanged += _annotationContainer_ActiveAnnotationChanged;
        }


        /// <summary>
        /// Image source whose rectangles are read for display. Set it before calling
        /// UpdateRoiLocations after a source change, since that method reads the current value;
        /// SetMeasurementLocations and OnROIDefined read it too.
        /// </summary>
        public ImageSourceType ImageSource
        {
            get { return _imageSourceType; }
            set { _imageSourceType = value; }
        }

        /// <summary>
        /// Passed into location matching and rectangle conversion in OnROIDefined.
        /// </summary>
        public FrameOrientation ImageOrientation
        {
            get { return _imageFrameOrientation; }
            set { _imageFrameOrientation = value; }
        }

        /// <summary>
        /// Sets ROIs and populates the panel with the specified ModalProject
        /// </summary>
        /// <param name="project"></param>
        /// <param name="resetROIs"></param>
        public void SetMeasurementLocations(ModalProjectStruct project, bool resetROIs = false, bool populateRois = false)
        {
            // Stored as given. A null project works only with resetROIs false, because the ROI
            // rebuild dereferences it; the result is then an empty panel.
            _project = project;

            if (resetROIs)
            {
                // All existing ROI annotations are dropped and one ROI is created per optical
                // location, in list order, each taking the container's next color.
                _imageControl.AnnotationContainer.ClearROIs();

                // Create new rectangles for each mea loc
                for (int i = 0; i < _project.ModalTemplate.MeasurementLocations.Count; i++)
                {
                    MeasurementLocationStruct measLoc = _project.ModalTemplate.MeasurementLocations[i];

                    // Forces each location's acquisition type to agree with the template's before
                    // its ROI is built.
                    if (measLoc.AcquisitionType != _project.ModalTemplate.AcquisitionType)
                        measLoc.AcquisitionType = _project.ModalTemplate.AcquisitionType;

                    if (measLoc.ItemType == ItemType.OpticalItem)
                    {
                        // Get the rectangle based on the current image source
                        RectSurrogate roi = measLoc.GetDisplayROI(_imageSourceType);
                        // The primary rectangle comes from GetDisplayROI for the current
                        // _imageSourceType.
                        PointF p = new PointF(roi.X, roi.Y);
                        SizeF s = new SizeF(roi.Width, roi.Height);

                        if (_project.ModalTemplate.AcquisitionType == AcquisitionType.TypeStereo)
                        {
                            // Handle case where there is an optical measurement location with only one set of ROIs
                            if (measLoc.SecondaryROI.Width <= 0 || measLoc.SecondaryROI.Height <= 0)
                            {
                                // A stereo location with a zero or negative secondary width or
                                // height is removed from the project instead of drawn. The i--
                                // keeps the loop on the element that shifted into slot i: removing
                                // slot 2 of 5 moves the old slot 3 into slot 2, and the next pass
                                // reads it.
                                _project.RemoveMeasurementLocation(i);
                                i--;        // Decrement by one since this location is being omitted and the current index will be out of scope
                            }
                            else
                            {
                                PointF p2 = new PointF(measLoc.SecondaryROI.X, measLoc.SecondaryROI.Y);
                                SizeF s2 = new SizeF(measLoc.SecondaryROI.Width, measLoc.SecondaryROI.Height);
                                // The primary and secondary rectangles become one StereoRoi, which
                                // holds its own SecondaryRoi.
                                StereoRoi sr = new StereoRoi(p, s, p2, s2);
                                _imageControl.AnnotationContainer.AddROI(sr);
                                sr.LineColor = _imageControl.AnnotationContainer.NextRoiColor;
                                sr.DisplayName = measLoc.Name;
                                // The Tag holds the location object itself. Every other part of
                                // the panel finds a location from an ROI by casting this Tag and
                                // comparing Id.
                                sr.Tag = measLoc;
                                // With populateRois, the ROI's calculation container is filled
                                // from the location's first optical triax.
                                if (populateRois)
                                    UpdateRoiData(sr);
                            }
                        }
                        else
                        {
                            // Create the ROI annotation
                            Roi newRoi = new Roi(p, s);
                            newRoi.LineColor = _imageControl.AnnotationContainer.NextRoiColor;
                            newRoi.DisplayName = measLoc.Name;
                            newRoi.Tag = measLoc;
                            _imageControl.AnnotationContainer.AddROI(newRoi);
                            if (populateRois)
                                UpdateRoiData(newRoi);
                        }
                    }
                }
            }

            // Copies location names onto ROI display names even when the ROIs were not rebuilt.
            SyncOpticalMeasLocRoiNames();

            // Stereo adds a Z axis column, so the gap between the name column and the distance
            // column is split into four parts instead of three.
            bool isStereo = _project != null && _project.ModalTemplate.AcquisitionType == AcquisitionType.TypeStereo;

            // Lay out the axis columns
            int xBase = panelLocID.Right;
            int xEnd = panelLocDist.Left;
            int numCol = isStereo ? 4 : 3;
            // With the designer sizes, panelLocID ends at 47+105=152 and panelLocDist starts at
            // 251, a span of 99. Three columns give 33, placing X at 185 and Y at 218. Stereo
            // gives 24, placing X at 176, Y at 200 and Z at 224. Headers and check boxes are
            // centered on these x values.
            int colWidth = ( xEnd - xBase ) / numCol;

            int chkxX = xBase + colWidth;
            int chkyX = chkxX + colWidth;

            labelX.Location = new Point(chkxX - labelX.Width / 2, labelX.Location.Y);
            labelY.Location = new Point(chkyX - labelY.Width / 2, labelY.Location.Y);
            if (isStereo)
            {
                int chkzX = chkyX + colWidth;
                labelZ.Location = new Point(chkzX - labelZ.Width / 2, labelZ.Location.Y);
            }

            // Cleanup
            while (_mlIcon.Count > 0)
            {
                // Tears down the previous rows: each control is unhooked from its handlers and
                // removed from Controls while its list is emptied, so the rebuild starts from
                // empty lists.
                _mlIcon[0].MouseClick -= PIcon_MouseClick;
                this.Controls.Remove(_mlIcon[0]);
                _mlIcon.RemoveAt(0);
            }

            while (_mlName.Count > 0)
            {
                _mlName[0].KeyPress -= name_KeyPress;
                _mlName[0].Leave -= name_Leave;
                if (_narrowMode)
                    _mlName[0].MouseClick -= MLLabel_MouseClick;
                this.Controls.Remove(_mlName[0]);
                _mlName.RemoveAt(0);
            }

            while (_mlNmLbl.Count > 0)
            {
                this.Controls.Remove(_mlNmLbl[0]);
                _mlNmLbl.RemoveAt(0);
            }

            while (_mlChkX.Count > 0)
            {
                _mlChkX[0].CheckedChanged -= chk_CheckedChanged;
                this.Controls.Remove(_mlChkX[0]);
                _mlChkX.RemoveAt(0);
            }

            while (_mlChkY.Count > 0)
            {
                _mlChkY[0].CheckedChanged -= chk_CheckedChanged;
                this.Controls.Remove(_mlChkY[0]);
                _mlChkY.RemoveAt(0);
            }

            while (_mlChkZ.Count > 0)
            {
                _mlChkZ[0].CheckedChanged -= chk_CheckedChanged;
                this.Controls.Remove(_mlChkZ[0]);
                _mlChkZ.RemoveAt(0);
            }

            while (_mlDist.Count > 0)
            {
                _mlDist[0].TextChanged -= dist_TextChanged;
                _mlDist[0].KeyPress -= dist_KeyPress;
                _mlDist[0].Leave -= dist_Leave;
                this.Controls.Remove(_mlDist[0]);
                _mlDist.RemoveAt(0);
            }

            // Narrow mode hides all column headers, and the Z header appears only for stereo.
            labelTitle.Visible = false;
            labelID.Visible = !_narrowMode;
            labelX.Visible = !_narrowMode;
            labelY.Visible = !_narrowMode;
            labelZ.Visible = isStereo && !_narrowMode;
            labelDist.Visible = !_narrowMode;
            _stepY = _narrowMode ? 20 : 27;

            // Narrow rows start at the header line's y (7 with the designer values) because no
            // headers are shown there. Wide rows start below the headers, at panelLocIcon's y
            // (27).
            int y = _narrowMode ? labelID.Location.Y : panelLocIcon.Location.Y;

            if (_narrowMode && _showNarrowTitle)
            {
                labelTitle.Visible = true;
                // With the title shown, rows start one title height lower: 7+20=27 with the
                // designer sizes.
                y += labelTitle.Height;
            }

            if (_project != null)
            {
                // Populate the GUI
                _listMeasLocs = _project.ModalTemplate.MeasurementLocations;

                if (_listMeasLocs != null)
                {
                    for (int index = 0; index < _listMeasLocs.Count; index++)
                    {
                        MeasurementLocationStruct mls = _listMeasLocs[index];

                        // Only optical locations get a row. Others are skipped but still advance
                        // index, so a control's suffix can exceed its row position: for optical,
                        // non-optical, optical, rows 0 and 1 get suffixes 0 and 2.
                        if (mls.ItemType == ItemType.OpticalItem)
                        {
                            Panel P = new Panel();
                            P.Location = new Point(panelLocIcon.Location.X, y);
                            P.Size = panelLocIcon.Size;
                            P.BackgroundImageLayout = ImageLayout.Center;
                            // The icon image is the row count modulo NUM_ROI_COLORS, so with 7
                            // colors the eighth row (count 7) reuses image 0.
                            int index2 = ( _mlIcon.Count % NUM_ROI_COLORS );
                            P.BackgroundImage = _imageProvider.ModalRoiImageList.Images[index2];
                            // Each Name is a three-character prefix followed by the project list
                            // index. The handlers strip the first three characters and parse the
                            // rest, so every prefix must stay exactly three characters long.
                            P.Name = "ic_" + (index).ToString();
                            P.MouseClick += PIcon_MouseClick;
                            _mlIcon.Add(P);

                            // Add the control
                            this.Controls.Add(P);

                            // Narrow rows get a read-only label that reacts to right-click and
                            // hover; wide rows get the editable controls.
                            if (_narrowMode)
                            {
                                Label label = new Label();
                                label.Location = new Point(panelLocID.Location.X, y + 1);
                                label.Size = panelLocID.Size;
                                label.MouseClick += MLLabel_MouseClick;
                                label.MouseHover += LName_MouseHover;
                                label.MouseLeave += LName_MouseLeave;
                                label.Text = mls.Name;
                                label.TextAlign = ContentAlignment.MiddleLeft;
                                label.Name = "ln_" + index.ToString();
                                _mlNmLbl.Add(label);

                                this.Controls.Add(label);
                            }
                            else
                            {
                                TextBox tb = new TextBox();
                                tb.Location = new Point(panelLocID.Location.X, y);
                                tb.Size = panelLocID.Size;
                                // Typed names are capped at ModalProjectStruct.MAX_MLOC_NAME_LEN
                                // characters.
                                tb.MaxLength = ModalProjectStruct.MAX_MLOC_NAME_LEN;
                                tb.Text = mls.Name;
                                tb.Name = "nm_" + index.ToString();
                                tb.KeyPress += name_KeyPress;
                                tb.TextChanged += name_TextChanged;
                                tb.Leave += name_Leave;
                                _mlName.Add(tb);

                                this.Controls.Add(tb);

                                // Get orientation flags
                                bool chkX = false;
                                bool chkY = false;
                                bool chkZ = false;
                                // Each axis box starts checked if the location has at least one
                                // measurement with that orientation.
                                for (int mindex = 0; mindex < mls.Measurements.Count; mindex++)
                                {
                                    MeasurementStruct ms = mls.Measurements[mindex];
                                    if (ms.Orientation == Orientation.X)
                                        chkX = true;
                                    if (ms.Orientation == Orientation.Y)
                                        chkY = true;
                                    if (ms.Orientation == Orientation.Z)
                                        chkZ = true;
                                }

                                CheckBox chk = new CheckBox();
                                chk.Size = checkBoxXst.Size;
                                // The check box is centered on its column's x and lowered by
                                // _chkAdjY pixels.
                                chk.Location = new Point(chkxX - (chk.Width / 2), y + _chkAdjY);
                                chk.Checked = chkX;
                                chk.Name = "cX_" + index.ToString();
                                chk.CheckedChanged += chk_CheckedChanged;

                                _mlChkX.Add(chk);

                                this.Controls.Add(chk);


                                chk = new CheckBox();
                                chk.Size = checkBoxYst.Size;
                                chk.Location = new Point(chkyX - (chk.Width / 2), y + _chkAdjY);
                                chk.Checked = chkY;
                                chk.Name = "cY_" + index.ToString();
                                chk.CheckedChanged += chk_CheckedChanged;

                                _mlChkY.Add(chk);

                                this.Controls.Add(chk);

                                // The Z check box exists only for stereo projects; otherwise Z
                                // measurements of a location get no box in its row.
                                if (isStereo)
                                {
                                    int cX2 = chkyX + colWidth;
                                    chk = new CheckBox();
                                    chk.Size = checkBoxZst.Size;
                                    chk.Location = new Point(cX2 - (chk.Width / 2), y + _chkAdjY);
                                    chk.Checked = chkZ;
                                    chk.Name = "cZ_" + index.ToString();
                                    chk.CheckedChanged += chk_CheckedChanged;

                                    _mlChkZ.Add(chk);

                                    this.Controls.Add(chk);
                                }

                                FloatTextBox ftb = new FloatTextBox();
                                ftb.Location = new Point(panelLocDist.Location.X, y);
                                ftb.Size = panelLocDist.Size;
                                // The location's Distance is shown as a float in the distance box.
                                ftb.Value = (float)mls.Distance;
                                ftb.Enabled = true;
                                ftb.Visible = true;
                                ftb.Name = "ds_" + index.ToString();
                                ftb.TextChanged += dist_TextChanged;
                                ftb.KeyPress += dist_KeyPress;
                                ftb.Leave += dist_Leave;
                                _mlDist.Add(ftb);

                                this.Controls.Add(ftb);
                            }

                            // Rows advance only for optical locations, so non-optical entries
                            // leave no gap.
                            y += _stepY;
                        }
                    }
                }
            }

            // Check for error
            if (_narrowMode)
            {
                // Every row list must be as long as _mlIcon, and any mismatch throws; the
                // stereo-only Z list is checked only for stereo.
                if (_mlNmLbl.Count != _mlIcon.Count)
                    throw new Exception("MeasLocEditorPanel - internal inconsistency");
            }
            else if (_mlName.Count != _mlIcon.Count ||
                _mlChkX.Count != _mlIcon.Count ||
                _mlChkY.Count != _mlIcon.Count ||
                (isStereo && _mlChkZ.Count != _mlIcon.Count) ||
                _mlDist.Count != _mlIcon.Count)
            {
                throw new Exception("MeasLocEditorPanel - internal inconsistency");
            }

            if (_mlIcon.Count > 0)
            {
                labelNoMeasLocs.Visible = false;
            }
            else
            {
                // Set the label
                labelNoMeasLocs.Visible = true;
                labelNoMeasLocs.BringToFront();
                // An empty panel still reserves one row of height for the message: 27+27=54 in
                // wide mode.
                y += _stepY;
            }

            if (_autoAdjustHeight)
            {
                // The height ends at y after the last row. In wide mode with three rows that is
                // 27+3×27=108.
                Height = y;
            }
        }

        /// <summary>
        /// Adjusted to enable auto height adjustment of control or not
        /// Default setting is on
        /// </summary>
        public bool AutoAdjustHeight
        {
            get { return _autoAdjustHeight; }
            set { _autoAdjustHeight = value; }
        }

        /// <summary>
        /// Call when the image source (i.e. Gray or Phase) changes
        /// </summary>
        public void UpdateRoiLocations()
        {
            // Stereo projects return at once and leave the ROI rectangles as they are.
            if (_project.ModalTemplate.AcquisitionType == AcquisitionType.TypeStereo)
                return;     // Problematic for stereo, defer to subsequent re-build (gathering from 4 images)

            // Each optical location's ROI is found by comparing Ids through the Tag, and its
            // rectangle is replaced with the location's rectangle for the current ImageSource.
            // Locations without an ROI are skipped, and the first match ends the search.
            List<Roi> rois = _imageControl.AnnotationContainer.GetROIs();
            for (int i = 0; i < _project.ModalTemplate.MeasurementLocations.Count; i++)
            {
                MeasurementLocationStruct measLoc = _project.ModalTemplate.MeasurementLocations[i];
                if (measLoc.ItemType == ItemType.OpticalItem)
                {
                    foreach (Roi roi in rois)
                    {
                        if (((MeasurementLocationStruct)roi.Tag).Id == measLoc.Id)
                        {
                            // Get the rectangle based on the current image source
                            RectSurrogate r = measLoc.GetDisplayROI(_imageSourceType);

                            // Adjust the rectangle
                            roi.SetImageRectangle(r);
                            break;
                        }
                    }
                }
            }
        }

        public void UpdateRoiData(Roi roi)
        {
            // Returns without change for an untagged or non-optical ROI. Only the first optical
            // triax (index 0) is used, and a location with no triaxes leaves the ROI untouched.
            MeasurementLocationStruct mls = (MeasurementLocationStruct)roi.Tag;
            if (mls == null || mls.ItemType != ItemType.OpticalItem)
                return;

            int idx = 0;
            if (mls.OpticalTriaxes.Count > 0)
            {
                OpticalTriax ot = mls.OpticalTriaxes[idx];
                // The primary waveforms and error flags are copied into fresh arrays, and null or
                // empty ones are passed on as null.
                float[] wfrmX = null;
                if (ot.wfrmX != null && ot.wfrmX.Length > 0)
                {
                    wfrmX = new float[ot.wfrmX.Length];
                    ot.wfrmX.CopyTo(wfrmX, 0);
                }

                float[] wfrmY = null;
                if (ot.wfrmY != null && ot.wfrmY.Length > 0)
                {
                    wfrmY = new float[ot.wfrmY.Length];
                    ot.wfrmY.CopyTo(wfrmY, 0);
                }

                float[] wfrmZ = null;
                if (ot.wfrmZ != null && ot.wfrmZ.Length > 0)
                {
                    wfrmZ = new float[ot.wfrmZ.Length];
                    ot.wfrmZ.CopyTo(wfrmZ, 0);
                }

                bool[] errors = null;
                if (ot.errors != null && ot.errors.Length > 0)
                {
                    errors = new bool[ot.errors.Length];
                    ot.errors.CopyTo(errors, 0);
                }

                // Update the CalculationsContainer
                roi.CalculationContainer = new ROICalcContainer(
                    roi,
                    wfrmX,
                    wfrmY,
                    wfrmZ,
                    null,
                    null,
                    null,
                    0.0,
                    0.0,
                    _project.ActualFmax * 2.0,
                    0,
                    _project.UnitSystem,
                    default(structAmpUnits),
                    QUAVIREX.Common.enAmplitudeUnits.mm,
                    _project.UnitModes,
                    QUAVIREX.Common.enFreqUnits.Hz,
                    errors,
                    mls.Distance,
                    (enDistanceUnits)mls.DistanceUnit - 1);

                // Once its container is built, the ROI is marked Transformed with calculation mode
                // Unknown.
                roi.CalculationState = ROICalcState.Transformed;
                roi.CalculationMode = enROICalculationMode.Unknown;

                // For a StereoRoi, the secondary ROI gets its own container built from the
                // right-hand X and Y waveforms, the same Z waveform and the error flags, passed
                // straight from the triax without copying.
                StereoRoi sr = roi as StereoRoi;
                if (sr != null)
                {
                    // For stereo ROI's, the second roi has a different wfrmX
                    sr.SecondaryRoi.CalculationContainer = new ROICalcContainer(
                        sr.SecondaryRoi,
                        mls.OpticalTriaxes[idx].wfrmXRight,
                        mls.OpticalTriaxes[idx].wfrmYRight,
                        mls.OpticalTriaxes[idx].wfrmZ,
                        null,
                        null,
                        null,
                        0.0,
                        0.0,
                        _project.ActualFmax * 2.0,
                        0,
                        _project.UnitSystem,
                        default(structAmpUnits),
                        QUAVIREX.Common.enAmplitudeUnits.mm,
                        _project.UnitModes,
                        QUAVIREX.Common.enFreqUnits.Hz,
                        mls.OpticalTriaxes[idx].errors,
                        mls.Distance,
                        (enDistanceUnits)mls.DistanceUnit - 1);
                }
            }
        }
        /// <summary>
        /// Works like UpdateRoiData except for where the triax comes from. A null ms uses the
        /// location's first triax. Otherwise it uses the filtered triax the mode shape stores under
        /// the location's Id, and returns without change if there is none.
        /// </summary>
        public void UpdateFilteredRoiData(Roi roi, ModeShape ms)
        {
            MeasurementLocationStruct mls = (MeasurementLocationStruct)roi.Tag;
            if (mls == null || mls.ItemType != ItemType.OpticalItem)
                return;

            int idx = 0;
            // At least one optical triax is still required, even when the data comes from the mode
            // shape.
            if (mls.OpticalTriaxes.Count > 0)
            {
                OpticalTriax ot = null;
                if(ms == null)
                {
                    ot = mls.OpticalTriaxes[idx];
                }
                else if(!ms.FilteredOpticalTriaxes.TryGetValue(mls.Id, out ot))
                {
                    return;
                }

                float[] wfrmX = null;
                if (ot.wfrmX != null && ot.wfrmX.Length > 0)
                {
                    wfrmX = new float[ot.wfrmX.Length];
                    ot.wfrmX.CopyTo(wfrmX, 0);
                }

                float[] wfrmY = null;
                if (ot.wfrmY != null && ot.wfrmY.Length > 0)
                {
                    wfrmY = new float[ot.wfrmY.Length];
                    ot.wfrmY.CopyTo(wfrmY, 0);
                }

                float[] wfrmZ = null;
                if (ot.wfrmZ != null && ot.wfrmZ.Length > 0)
                {
                    wfrmZ = new float[ot.wfrmZ.Length];
                    ot.wfrmZ.CopyTo(wfrmZ, 0);
                }

                bool[] errors = null;
                if (ot.errors != null && ot.errors.Length > 0)
                {
                    errors = new bool[ot.errors.Length];
                    ot.errors.CopyTo(errors, 0);
                }

                // Update the CalculationsContainer
                roi.CalculationContainer = new ROICalcContainer(
                    roi,
                    wfrmX,
                    wfrmY,
                    wfrmZ,
                    null,
                    null,
                    null,
                    0.0,
                    0.0,
                    _project.ActualFmax * 2.0,
                    0,
                    _project.UnitSystem,
                    default(structAmpUnits),
                    QUAVIREX.Common.enAmplitudeUnits.mm,
                    _project.UnitModes,
                    QUAVIREX.Common.enFreqUnits.Hz,
                    errors,
                    mls.Distance,
                    (enDistanceUnits)mls.DistanceUnit - 1);

                roi.CalculationState = ROICalcState.Transformed;
                roi.CalculationMode = enROICalculationMode.Unknown;

                StereoRoi sr = roi as StereoRoi;
                if (sr != null)
                {
                    // For stereo ROI's, the second roi has a different wfrmX
                    sr.SecondaryRoi.CalculationContainer = new ROICalcContainer(
                        sr.SecondaryRoi,
                        ot.wfrmXRight,
                        ot.wfrmYRight,
                        ot.wfrmZ,
                        null,
                        null,
                        null,
                        0.0,
                        0.0,
                        _project.ActualFmax * 2.0,
                        0,
                        _project.UnitSystem,
                        default(structAmpUnits),
                        QUAVIREX.Common.enAmplitudeUnits.mm,
                        _project.UnitModes,
                        QUAVIREX.Common.enFreqUnits.Hz,
                        ot.errors,
                        mls.Distance,
                        (enDistanceUnits)mls.DistanceUnit - 1);
                }
            }
        }

        /// <summary>
        /// Each edit is sent to the shared MeasLocChangeManager as a MeasLocChange carrying the
        /// location and the kind of change.
        /// </summary>
        private void NotifyMeasLocChanged(MeasurementLocationStruct mLoc, enMeasLocChangeType change)
        {
            MeasLocChangeManager.Instance.UpdateChangeList(
                new MeasLocChange(mLoc, change));
        }

        private void name_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_bDisableUpdates)
                return;

            // Enter applies the name at once; other keys only mark it pending, so name_Leave
            // applies it when focus moves away.
            if (e.KeyChar == '\r')
            {
                ApplyNameChange(sender);
            }
            else
            {
                _nameChanged = true;
            }
        }
        private void name_TextChanged(object sender, EventArgs e)
        {
            if (_bDisableUpdates)
                return;

            _nameChanged = true;
        }
        private void name_Leave(object sender, EventArgs e)
        {
            if (_nameChanged)
                ApplyNameChange(sender);
        }
        /// <summary>
        /// The flag is cleared before the rebuild, so a later name_Leave on the same box does not
        /// apply the change a second time.
        /// </summary>
        private void ApplyNameChange(object sender)
        {
            TextBox tB = sender as TextBox;
            if (tB == null)
                return;

            if (_nameChanged)
                _nameChanged = false;

            if (!tB.Enabled)
                return;

            // Get the ID
            int index;
            // A name such as "nm_3" gives index 3 into the template's location list; a suffix that
            // does not parse makes the method return.
            if (!int.TryParse(tB.Name.Substring(3), out index))
                return;

            // After the name is stored and reported, the whole panel is rebuilt with fresh ROIs so
            // the image labels match. The rebuild removes and recreates this very text box, and
            // then the displacement view is asked to refresh.
            _project.ModalTemplate.MeasurementLocations[index].Name = tB.Text;

            NotifyMeasLocChanged(
                _project.ModalTemplate.MeasurementLocations[index],
                enMeasLocChangeType.Name);

            // Reset Rois
            SetMeasurementLocations(_project, true, true);

            // Update the rois in the displacement tab, if they are active
            ModalDisplacement.ProcessChangedMeasurementLocations(_project);
        }
        private void dist_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_bDisableUpdates)
                return;
            // Same Enter-versus-pending pattern as name_KeyPress.
            if (e.KeyChar == '\r')
            {
                ApplyDistChange(sender);
            }
            else
            {
                _distChanged = true;
            }
        }
        private void dist_TextChanged(object sender, EventArgs e)
        {
            if (_bDisableUpdates)
                return;

            _distChanged = true;
        }
        private void dist_Leave(object sender, EventArgs e)
        {
            if (_distChanged)
                ApplyDistChange(sender);
        }
        /// <summary>
        /// Writes ftb.Value into the location, reports a Distance change and asks the displacement
        /// view to refresh. Unlike a name change, the panel and the ROIs are not rebuilt.
        /// </summary>
        private void ApplyDistChange(object sender)
        {
            FloatTextBox ftb = sender as FloatTextBox;
            if (ftb == null)
                return;

            if (_distChanged)
                _distChanged = false;

            if (!ftb.Enabled)
                return;

            // Get the ID
            int index;
            if (!int.TryParse(ftb.Name.Substring(3), out index))
                return;

            _project.ModalTemplate.MeasurementLocations[index].Distance = ftb.Value;
            NotifyMeasLocChanged(
                _project.ModalTemplate.MeasurementLocations[index], 
                enMeasLocChangeType.Distance);

            // Update the rois in the displacement tab, if active
            ModalDisplacement.ProcessChangedMeasurementLocations(_project);
        }
        private void chk_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cB = sender as CheckBox;
            if (cB == null)
                return;

            if (!cB.Enabled)
                return;

            // Get the orientation
            Orientation o = Orientation.Unknown;
            // A Name such as "cY_2" yields 'Y' from its second character and index 2 from the text
            // after three characters.
            switch (cB.Name[1])
            {
                case 'X': o = Orientation.X; break;
                case 'Y': o = Orientation.Y; break;
                case 'Z': o = Orientation.Z; break;
            }
            if (o == Orientation.Unknown)
                return;


            // Get the ID
            int index;
            if (!int.TryParse(cB.Name.Substring(3), out index))
                return;

            MeasurementLocationStruct mls = _project.ModalTemplate.MeasurementLocations[index];
            MeasurementStruct ms = null;

            // If several measurements share the orientation, the loop keeps the last one.
            for (int i = 0; i < mls.Measurements.Count; i++)
            {
                if (mls.Measurements[i].Orientation == o)
                {
                    ms = mls.Measurements[i];
                }
            }

            // Checking a box with no such measurement adds one with a new GUID, named as the
            // location name followed by the axis letter. Unchecking removes the found one, and
            // other combinations change nothing. An Axis change is reported in every case that
            // reaches this point.
            if (cB.Checked && ms == null)
            {
                // Add this orientation
                mls.Measurements.Add(new MeasurementStruct(Guid.NewGuid().ToString(), mls.Name + o.ToString(), o, mls.Id));
            }
            else if (!cB.Checked && ms != null)
            {
                // Remove this orientation
                mls.Measurements.Remove(ms);
            }

            NotifyMeasLocChanged(
                _project.ModalTemplate.MeasurementLocations[index],
                enMeasLocChangeType.Axis);
        }


        /// <summary>
        /// Reconciles the ROIs drawn on the image with the project's optical locations. Tagged ROIs
        /// are matched by Id and updated if their rectangle changed, untagged ones become new
        /// locations, and any optical location left unmatched is cleared, reported as Deleted and
        /// dropped from the project. Non-optical locations are carried over untouched.
        /// </summary>
        public enResult OnROIDefined(List<Roi> listROIs)
        {
            // The settings are read only to choose the name of new locations.
            AppSettingsShared settings = MainModalForm.GetAppSettingsShared();

            // Validate that there is a project
            if (_project == null)
            {
                RoiDefinedResult?.Invoke(this, enResult.Failed);
                return enResult.Failed;
            }

            // Stereo requires calibration
            if ( (!_project.HasStoredData && _project.IsStereo)
                && ( !_project.HasStoredData && !FeedManager.Instance.StereoCalibrated) )
            {
                // Shown when the project has no stored data, is stereo, and FeedManager reports no
                // stereo calibration. Every ROI on the image is then cleared, not just the new
                // ones.
                MessageBox.Show(
                    "Measurement locations can not be created for stereo acquisition until calibration has been established",
                    "Stereo Not Calibrated", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                // Clear the newly created ROIs
                _imageControl?.AnnotationContainer.ClearROIs();
                RoiDefinedResult?.Invoke(this, enResult.Failed);
                return enResult.Failed;
            }

            // Check parameters
            if (listROIs == null)
                listROIs = new List<Roi>();
            if (_project.ModalTemplate.MeasurementLocations == null)
                _project.ModalTemplate.MeasurementLocations = new List<MeasurementLocationStruct>();

            // Get the mls from the project, clear the pointer
            List<MeasurementLocationStruct> remainingLocations = _project.ModalTemplate.MeasurementLocations;
            // The project gets a fresh list, while the old one is kept as remainingLocations and
            // ends the method empty.
            _project.ModalTemplate.MeasurementLocations = new List<MeasurementLocationStruct>();

            // Move all non-optical locations from the "remaining list" back to the project.
            //      This is necessary since the "Remaining" list will be deleted,
            //      and only the remainers will stick around
            for (int i = 0; i < remainingLocations.Count; i++)
            {
                // Non-optical locations go back into the project first. The i-- after RemoveAt
                // keeps the loop on the element that shifted into slot i.
                if (remainingLocations[i].ItemType != ItemType.OpticalItem)
                {
                    _project.ModalTemplate.MeasurementLocations.Add(remainingLocations[i]);
                    remainingLocations.RemoveAt(i);
                    i--;
                }
            }

            // Go through the user defined Rois...
            for (int i = 0; i < listROIs.Count; i++)
            {
                // Search the project for a match, via UID
                MeasurementLocationStruct mls = null;
                for (int j = 0; j < remainingLocations.Count; j++)
                {
                    // An untagged ROI is a new drawing. A tagged one is matched by location Id,
                    // and the match is taken out of remainingLocations so it is not deleted later.
                    // Matched and new locations are appended in listROIs order after the
                    // non-optical ones.
                    if (listROIs[i].Tag != null && ((MeasurementLocationStruct)listROIs[i].Tag).Id == remainingLocations[j].Id)
                    {
                        mls = remainingLocations[j];
                        remainingLocations.RemoveAt(j);        // Remove ("don't delete") if there is a match
                        break;
                    }
                }

                // Check for an equivalent
                if (mls != null)
                {
                    // If there is an equivalent, then see if they are identical
                    if (!ModalHelpers.MeasurementLocationMatchesRoi(mls, listROIs[i], _imageSourceType, _imageFrameOrientation))
                    {
                        // Clear the data
                        mls.ClearData();

                        // No match, update the location
                        mls.SetROI(listROIs[i].ImageRectangle, _imageSourceType, _imageControl.ImageSize, _imageFrameOrientation);
                        listROIs[i].DisplayName = mls.Name;
                        if (listROIs[i] is StereoRoi)
                            mls.SecondaryROI = ((StereoRoi)listROIs[i]).SecondaryRoi.ImageRectangle;

                        MeasLocChangeManager.Instance.UpdateChangeList(
                            new MeasLocChange(mls, enMeasLocChangeType.Size));
                    }
                }
                else
                {
                    // This is a new location, so make it
                    int index = 1;
                    // Picks the lowest free Index from 1 upward among locations already in the
                    // rebuilt list, which are the non-optical ones and ROIs handled earlier. If 1,
                    // 2 and 4 are taken, the result is 3.
                    while (true)
                    {
                        bool bIndexPresent = false;
                        foreach (MeasurementLocationStruct mlsCheck in _project.ModalTemplate.MeasurementLocations)
                        {
                            if (mlsCheck.Index == index)
                            {
                                bIndexPresent = true;
                                break;
                            }
                        }

                        if (bIndexPresent == false)
                            break;

                        index++;
                    }

                    // With ShowModalRoiNames set, the ROI's own name is kept; otherwise the new
                    // Index becomes the name, such as "3".
                    string name = settings.ShowModalRoiNames ? listROIs[i].DisplayName : index.ToString();
                    // The new location gets a fresh GUID Id, the template's acquisition type,
                    // default distance and distance unit, and a rectangle converted using the
                    // image size and frame orientation. The ROI's Tag is then set to it, which
                    // pairs the two in later calls.
                    mls = new MeasurementLocationStruct(Guid.NewGuid().ToString(), name, index, _project.ModalTemplate.AcquisitionType, listROIs[i].ImageRectangle, _imageSourceType, _imageControl.ImageSize, _imageFrameOrientation, _project.ModalTemplate.DefaultDistance, _project.ModalTemplate.DistanceUnit);
                    if (listROIs[i] is StereoRoi)
                        mls.SecondaryROI = ((StereoRoi)listROIs[i]).SecondaryRoi.ImageRectangle;

                    // Inform the change manager that this is a new things
                    MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(mls, enMeasLocChangeType.New));

                    // Update the roi, add the tag
                    listROIs[i].Tag = mls;
                }

                // Add it
                _project.ModalTemplate.MeasurementLocations.Add(mls);
            }

            // Whatever is remaining should be cleaned up...
            while (remainingLocations.Count > 0)
            {
                // Sanity check - metric should never have optical locations
                if (remainingLocations[0].ItemType != ItemType.OpticalItem)
                    throw new Exception("MeasLocEditorPanel.OnROIDefined - 'Remaining' measLoc has invalid ItemType");

                // Clear the data
                remainingLocations[0].ClearData();

                // Inform the change manager that these locations are being removed
                MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(remainingLocations[0], enMeasLocChangeType.Deleted));

                // Remove the location from the container
                remainingLocations.RemoveAt(0);
            }

            // Update panel
            SetMeasurementLocations(_project);
            // The rows are rebuilt without resetting ROIs, since the ROIs are already on the
            // image. The event then carries Success, and the same value is returned.
            RoiDefinedResult?.Invoke(this, enResult.Success);
            return enResult.Success;
        }

        /// <summary>
        /// For each ROI, finds the optical location whose Id matches the tagged location and copies
        /// the location's name onto the ROI's DisplayName when they differ. Untagged ROIs and
        /// non-optical locations are ignored.
        /// </summary>
        public void SyncOpticalMeasLocRoiNames()
        {
            if (_project == null || _project.ModalTemplate.MeasurementLocations == null)
                return;

            List<Roi> rois = _imageControl.GetROIs();

            foreach( Roi r in rois )
            {
                for ( int i = 0; i < _project.ModalTemplate.MeasurementLocations.Count; i++)
                {
                    MeasurementLocationStruct mls = _project.ModalTemplate.MeasurementLocations[i];
                    if( mls.ItemType == ItemType.OpticalItem && 
                        r.Tag != null && ((MeasurementLocationStruct)r.Tag).Id == mls.Id)
                    {
                        if (r.DisplayName != mls.Name)
                        {
                            r.DisplayName = mls.Name;
                        }
                    }
                }
            }
        }

        private void _annotationContainer_ActiveAnnotationChanged(object sender, Annotation annot)
        {
            MeasurementLocationStruct selectedMeasLoc = null;

            // Only an ROI that is active and no longer being created counts as selected. Anything
            // else passes null, which clears every highlight.
            if (annot != null && annot.IsROI && annot.Active && !annot.Creating)
                selectedMeasLoc = (MeasurementLocationStruct)((Roi)(annot)).Tag;

            UpdateSelectedMeasLoc(selectedMeasLoc);
        }

        /// <summary>
        /// Acts only in narrow mode, matching label text to the location name, so locations sharing
        /// a name light up together. Wide mode ignores selection.
        /// </summary>
        public void UpdateSelectedMeasLoc(MeasurementLocationStruct seleMeasLoc)
        {
            if (_narrowMode)
            {
                for (int i = 0; i < _mlNmLbl.Count; i++)
                {
                    if (seleMeasLoc != null && _mlNmLbl[i].Text.Equals(seleMeasLoc.Name))
                        _mlIcon[i].BackColor = Color.LightBlue;
                    else
                        _mlIcon[i].BackColor = this.BackColor;
                }
            }
        }

        private void PIcon_MouseClick(object sender, MouseEventArgs e)
        {
            // Right-clicks only. The clicked panel is found in _mlIcon by Name and remembered in
            // _clickedIcon, and then the menu for the current mode opens at the cursor.
            if (e.Button == MouseButtons.Right)
            {
                Panel p = sender as Panel;
                if (p != null)
                {
                    _clickedIcon = null;
                    foreach (Panel panel in _mlIcon)
                    {
                        if (panel.Name == p.Name)
                        {
                            _clickedIcon = panel;
                            break;
                        }
                    }
                    if (_clickedIcon != null)
                    {
                        if (_narrowMode)
                        {
                            _ctxMenuMeasLocNarrow.Show(System.Windows.Forms.Cursor.Position);
                        }
                        else
                        {
                            _ctxMenuMeasLoc.Show(System.Windows.Forms.Cursor.Position);
                        }
                    }
                }
            }
        }

        private void MLLabel_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Label l = sender as Label;
                if (l != null)
                {
                    try
                    {
                        _clickedIcon = null;
                        // Find the matching measurement location
                        string index = l.Name.Substring(3);
                        foreach (Panel p in _mlIcon)
                        {
                            string t = p.Name.Substring(3);
                            if (index == t)
                            {
                                _clickedIcon = p;
                                break;
                            }
                        }

                        if (_clickedIcon != null)
                        {
                            if (_narrowMode)
                            {
                                _ctxMenuMeasLocNarrow.Show(System.Windows.Forms.Cursor.Position);
                            }
                            else
                            {
                                _ctxMenuMeasLoc.Show(System.Windows.Forms.Cursor.Position);
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        private void OnRemoveMeasLoc(object sender, EventArgs args)
        {
            // Find the matching measurement location
            if (_clickedIcon == null)
                return;

            int index;
            // The location is found by the index in the icon's Name. It is cleared, reported as
            // Deleted and removed from the project's MeasurementLocations, and then ROIs and rows
            // are rebuilt without refilling calculation data.
            if (int.TryParse(_clickedIcon.Name.Substring(3), out index))
            {
                MeasurementLocationStruct mls = _project.MeasurementLocations[index];
                mls.ClearData();
                MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(mls, enMeasLocChangeType.Deleted));
                _project.MeasurementLocations.Remove(mls);
                SetMeasurementLocations(_project, true);
            }
        }

        private void OnEditMeasLoc(object sender, EventArgs args)
        {
            // Find the matching measurement location
            if (_clickedIcon == null)
                return;

            int index;
            if (int.TryParse(_clickedIcon.Name.Substring(3), out index))
            {
                // The popup gets the location and a clone of the icon image. It is placed two
                // pixels right of the icon in screen coordinates and shown non-modally with this
                // panel as owner, and its result is handled in Mlep_FormClosed.
                MeasLocEditorPopup edPopup = new MeasLocEditorPopup(_logger);
                edPopup.LoadMeasLoc(_project.MeasurementLocations[index], (Image)_clickedIcon.BackgroundImage.Clone());
                edPopup.Location = this.PointToScreen(new Point(_clickedIcon.Right + 2, _clickedIcon.Location.Y));
                edPopup.FormClosed += Mlep_FormClosed;
                edPopup.Show(this);
            }
        }

        private void Mlep_FormClosed(object sender, FormClosedEventArgs e)
        {
            MeasLocEditorPopup edPopup = sender as MeasLocEditorPopup;
            if (edPopup != null)
            {                
                // On OK, the location is found again through _clickedIcon as it stands at close
                // time, and its row label is refreshed if the popup changed the name.
                if (edPopup.DialogResult == DialogResult.OK)
                {
                    int index;
                    if (_clickedIcon != null && int.TryParse(_clickedIcon.Name.Substring(3), out index))
                    {
                        MeasurementLocationStruct mls = _project.MeasurementLocations[index];
                        for (int j = 0; j < _mlIcon.Count; j++)
                        {
                            if (_mlIcon[j].Name == _clickedIcon.Name)
                            {
                                if (mls.Name != _mlNmLbl[j].Text)
                                {
                                    // Display the name change
                                    _mlNmLbl[j].Text = mls.Name;
                                }
                                break;
                            }
                        }
                    }
                }
                // The handler is detached after every close, whatever the dialog result.
                edPopup.FormClosed -= Mlep_FormClosed;
            }
        }

        private void LName_MouseHover(object sender, EventArgs e)
        {
            Label l = sender as Label;
            // Hover highlights the narrow row label, and LName_MouseLeave restores the panel's
            // background color.
            l.BackColor = Color.LightBlue;
        }

        private void LName_MouseLeave(object sender, EventArgs e)
        {
            Label l = sender as Label;
            l.BackColor = this.BackColor;
        }
    }
}

#pragma warning restore CA1416
