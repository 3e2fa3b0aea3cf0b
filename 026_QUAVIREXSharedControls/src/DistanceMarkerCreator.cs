/*
 * A Windows Forms user control that lists the distance markers held by an AnnotationContainer as
 * rows of editable controls and writes each edit straight back to the marker stored in that row's
 * control Tag. The constructor measures a dummy row laid out in the designer, stores its sizes and
 * X positions, then removes it. LoadDistMarkers rebuilds every row from the container, and
 * UpdateControls positions the rows and sets which controls are enabled. Container events, image
 * drag-end events and the row controls' own handlers keep rows and markers in step, and the Find
 * action detects a target in a chosen image region to set a marker's anchor and distance. The
 * container and image events are hooked in the Load handler and must be unhooked by calling
 * DistMarkerCreator_Closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Util;
using QUAVIREX.Common;
using QUAVIREX.Calculations;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    public partial class DistanceMarkerCreator : UserControl
    {
        /*****  class-level fields  *****/
        private ImageProvider _imageProvider;
        private ImageControl _imageControl;
        private ImageZoomPan _imageZoomPan;

        /// <summary>
        /// The container is the source of truth for the marker set; rows are rebuilt from it rather
        /// than kept as a separate model.
        /// </summary>
        private AnnotationContainer _annotationContainer;
        /// <summary>
        /// Set while the container reports a marker as activated; _origDistMarker holds a
        /// Replicate() copy taken at that moment, and both are cleared when activation ends.
        /// </summary>
        private Annotation _activeDistMarker;
        private Annotation _origDistMarker;

        /// <summary>
        /// Created on the first colour click and then reused, so later clicks start from the
        /// dialog's previous state.
        /// </summary>
        private ColorDialog _cd;

        /// <summary>
        /// Cached copy of the container's units; the units-changed handler compares against it and
        /// reloads the rows only when they really differ.
        /// </summary>
        private enDistanceUnits _distanceUnits;

        private Size _imageSize;

        /// <summary>
        /// Palette handed to the container's NextDistMarkerColor in the order Red, Blue, Green,
        /// Orange, Yellow, Pink.
        /// </summary>
        private List<Color> _defDistColors;

        private AppSettingsShared _appSettingsShared;

        // hard-coded sizes in pixels
        private const int MAX_PANEL_HEIGHT = 300;
        /// <summary>
        /// Vertical gap added to _rowHeight between row centres in UpdateControls.
        /// </summary>
        private const int ROW_SEP = 6;
        private const int ADD_SEP = 10;

        /// <summary>
        /// Host editor whose UpdateControls is called during layout and whose Reset, OK and Cancel
        /// buttons this control enables through pass-through properties.
        /// </summary>
        private DistanceEditor _distanceEditor;

        /// <summary>
        /// Built once in the constructor from a resource image and used by panelFind_Click to
        /// search a region of the image.
        /// </summary>
        private QuavirexTargetDetector _targetDetector;

        /*****  control dimensions  *****/
        private List<TextBox> _listName;
        /// <summary>
        /// These lists and _listName above are parallel: index i in each of them belongs to the
        /// same row. AddLocationRow appends to every list and RemoveLocationRow removes the same
        /// index from every list, so the rows stay aligned.
        /// </summary>
        private List<FloatTextBox> _listDistance;
        private List<Panel> _listFind;
        private List<Panel> _listColor;
        private List<RadioButton> _listActive;
        private List<CheckBox> _listCalc;
        private List<FloatTextBox> _listLength;
        private List<ComboBox> _listLengthUnit;
        private List<PictureButton> _listRemove;
        /// <summary>
        /// Per row, whether the image control reported the row's name as already in use when the
        /// row was built; such rows keep their name and remove button locked.
        /// </summary>
        private List<bool> _listUsed;

        /// <summary>
        /// Sizes copied from the designer's dummy row, so rows created in code match whichever
        /// layout (standard or touch) was loaded.
        /// </summary>
        private Size _nameSize;
        private Size _distanceSize;
        private Size _colorSize;
        private Size _findSize;
        private Size _activeSize;
        private Size _calcSize;
        private Size _lengthSize;
        private Size _lengthUnitSize;
        private Size _removeSize;

        /// <summary>
        /// Left edges of each column, also taken from the dummy row.
        /// </summary>
        private int _nameX;
        private int _distanceX;
        private int _colorX;
        private int _findX;
        private int _activeX;
        private int _calcX;
        private int _lengthX;
        private int _lengthUnitX;
        /// <summary>
        /// Two candidate X positions for the remove column: narrow sits where the length column
        /// starts, and wide sits past the unit combo plus side padding.
        /// </summary>
        private int _removeXnarrow;
        private int _removeXwide;
        private int _removeX;
        /// <summary>
        /// Y of the centre of the first row inside the panel, before the scroll offset is applied.
        /// </summary>
        private int _1stRowCenterY;
        private int _rowHeight;
        /// <summary>
        /// Differences between the control's size and the panel's size, kept so the control can be
        /// resized around the panel.
        /// </summary>
        private int _panelWindowHeightDelta;
        private int _panelWindowWidthDelta;
        private int _panelSidePad;
        private int _minPanelHeight;
        /// <summary>
        /// Space left below the dummy colour panel inside the designer's panel, added to the
        /// computed panel height.
        /// </summary>
        private int _panelBottomPad;

        /// <summary>
        /// True when at least one marker is calculated; it decides whether the Length and unit
        /// columns are shown and which remove X is used.
        /// </summary>
        private bool _haveCalc;

        private bool _touchUIMode;

        /// <summary>
        /// One flag shared by all length boxes: a key press other than Enter sets it and
        /// ApplyLengthChange clears it, and Length_Leave applies a change only while it is set.
        /// </summary>
        private bool _lengthChanged;

        private bool _wasDirty;

        /// <summary>
        /// Only the row layout and enabled states are refreshed here; the rows themselves are not
        /// rebuilt.
        /// </summary>
        private void _annotationContainer_DefaultDistanceChanged(object sender)
        {
            UpdateControls();
        }

        private void _annotationContainer_DistanceUnitsChanged(object sender)
        {
            // The comparison skips a full rebuild when the event brings no real change.
            if (_annotationContainer.DistanceUnits != _distanceUnits)
            {
                _distanceUnits = _annotationContainer.DistanceUnits;
                LoadDistMarkers();
            }
        }

        /*****  constructor  *****/
        public DistanceMarkerCreator(DistanceEditor de, ImageProvider imageProvider, AnnotationContainer aCont, ImageControl imageControl, ImageZoomPan imageZoomPan, AppSettingsShared appSettingsShared, bool touchUIMode = false)
        {
            // The touch layout uses its own designer method with larger fonts and sizes, and it
            // also switches DevExpress's global scroll and touch settings, which apply
            // process-wide and not just to this control.
            if (touchUIMode)
            {
                _touchUIMode = true;
                InitializeComponentTouchUI();
                DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
                DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;
            }
            else
            {
                InitializeComponent();
            }

            _distanceEditor = de;

            _defDistColors = new List<Color>();
            _defDistColors.Add(Color.Red);
            _defDistColors.Add(Color.Blue);
            _defDistColors.Add(Color.Green);
            _defDistColors.Add(Color.Orange);
            _defDistColors.Add(Color.Yellow);
            _defDistColors.Add(Color.Pink);

            _imageProvider = imageProvider;
            _imageControl = imageControl;
            _imageZoomPan = imageZoomPan;

            _appSettingsShared = appSettingsShared;

            _annotationContainer = aCont;
            _distanceUnits = _annotationContainer.DistanceUnits;

            // These measurements must be taken before the dummy controls are removed below. In the
            // standard layout the panel is 29 high and panelDefColor ends at 2+23=25, so
            // _panelBottomPad is 4, the height delta is 95-29=66, the width delta is 569-567=2,
            // and _panelSidePad is 13.
            _minPanelHeight = panelLocations.Height;
            _panelBottomPad = panelLocations.Height - panelDefColor.Bottom;
            _panelWindowHeightDelta = this.Height - panelLocations.Height;
            _panelWindowWidthDelta = this.Width - panelLocations.Width;
            _panelSidePad = textBoxDefName.Location.X;

            // Shows "ft" or "m" in the distance header according to the shared unit system.
            UpdateDistanceLabel();

            radioButtonDefActive.Checked = true;

            // get size and locations of controls
            _listName = new List<TextBox>();
            _listDistance = new List<FloatTextBox>();
            _listColor = new List<Panel>();
            _listFind = new List<Panel>();
            _listActive = new List<RadioButton>();
            _listCalc = new List<CheckBox>();
            _listLength = new List<FloatTextBox>();
            _listLengthUnit = new List<ComboBox>();
            _listRemove = new List<PictureButton>();
            _listUsed = new List<bool>();

            // Each column's size and left edge come from the matching dummy control, so the layout
            // follows the designer.
            _nameSize = textBoxDefName.Size;
            _nameX = textBoxDefName.Location.X;

            _distanceSize = textBoxDefDistance.Size;
            _distanceX = textBoxDefDistance.Location.X;

            _colorSize = panelDefColor.Size;
            _colorX = panelDefColor.Location.X;

            _findSize = panelDefFind.Size;
            _findX = panelDefFind.Location.X;

            _activeSize = radioButtonDefActive.Size;
            _activeX = radioButtonDefActive.Location.X;

            _calcSize = checkBoxDefCalc.Size;
            _calcX = checkBoxDefCalc.Location.X;

            _lengthSize = textBoxDefLength.Size;
            _lengthX = textBoxDefLength.Location.X;

            _lengthUnitSize = comboBoxDefLengthUnit.Size;
            _lengthUnitX = comboBoxDefLengthUnit.Location.X;

            // A throwaway button built with the same arguments AddLocationRow uses, so its size
            // matches the real remove buttons.
            PictureButton dummyButton = _imageProvider.BuildButton(79, 79, 80, enButtonSize.Small, false, false);
			_removeSize = dummyButton.Size;
            // Standard layout example: narrow is 404 (the length box's left), and wide is
            // 468+50+13=531.
            _removeXnarrow = textBoxDefLength.Left;
			_removeXwide = comboBoxDefLengthUnit.Right + _panelSidePad;
            _removeX = _removeXwide;

			// The control's width is set from the remove column's right edge plus padding;
			// LoadDistMarkers recomputes it once it knows whether the wide position is needed.
			int designerWidth = _removeX + _removeSize.Width + _panelSidePad;
			this.Width = designerWidth + _panelWindowWidthDelta;

            // Standard layout: row height 23, and the first row's centre is (2+25)/2=13.
            _rowHeight = panelDefColor.Height;

            _1stRowCenterY = (panelDefColor.Top + panelDefColor.Bottom) / 2;

            // remove default controls; dummies designed into the UC to get the size and location right
            panelLocations.Controls.Remove(textBoxDefName);
            // Together with the line above, these take the dummy row out of the panel once its
            // geometry has been captured; buttonAdd stays and is repositioned under the real rows.
            panelLocations.Controls.Remove(textBoxDefDistance);
            panelLocations.Controls.Remove(panelDefColor);
            panelLocations.Controls.Remove(panelDefFind);
            panelLocations.Controls.Remove(radioButtonDefActive);
            panelLocations.Controls.Remove(checkBoxDefCalc);
            panelLocations.Controls.Remove(textBoxDefLength);
            panelLocations.Controls.Remove(comboBoxDefLengthUnit);

            // Raw image size is read once, when the control is built.
            _imageSize = _imageControl.GetRawImageSize();

            _targetDetector = new QuavirexTargetDetector(Resources.QUAVIREX_Text_Target);
        }

        /// <summary>
        /// Returns the panel's current height, which UpdateControls recomputes from the row count.
        /// </summary>
        public int GetLocationPanelHeight()
        {
            return panelLocations.Height;
        }

        /// <summary>
        /// When true, UpdateControls disables every row's editing controls and the add, Reset and
        /// OK buttons.
        /// </summary>
        public bool CreateActive { get; set; }

        /// <summary>
        /// The container resets its markers first, and the rows are then rebuilt to show the
        /// result.
        /// </summary>
        public void ResetDistMarkers()
        {
            _annotationContainer.ResetDistMarkers();
            LoadDistMarkers();
        }

        /// <summary>
        /// Subscriptions made here are removed in DistMarkerCreator_Closing; without that call the
        /// container and image control keep references to this control.
        /// </summary>
        private void DistanceMarkerCreator_Load(object sender, EventArgs e)
        {
            _annotationContainer.DistMarkerAdded += new AnnotationContainer.DistMarkerAddedHandler(_annotationContainer_DistMarkerAdded);
            _annotationContainer.DistMarkersChanged += new AnnotationContainer.DistMarkersChangedHandler(_annotationContainer_DistMarkersChanged);
            _annotationContainer.DistanceUnitsChanged += new AnnotationContainer.DistanceUnitsChangedHandler(_annotationContainer_DistanceUnitsChanged);
            _annotationContainer.DefaultDistanceChanged += new AnnotationContainer.DefaultDistanceChangedHandler(_annotationContainer_DefaultDistanceChanged);
            _annotationContainer.ActiveDistMarkerChanged += new AnnotationContainer.ActiveDistMarkerChangedHandler(_annotationContainer_ActiveDistMarkerChanged);
            _imageControl.DistanceMarkerDragAction += new ImageControl.DistanceMarkerDragActionHandler(_imageControl_DistanceMarkerDragAction);
            
            // Import conflicts are resolved before repositioning, and the snapshot is taken after
            // both, so the saved set already includes these adjustments.
            if (_annotationContainer.DistanceMarkersImported)
            {
                ResolveImportConflicts();
            }
            // adjust any legacy adjustments that cannot get repositioned in the constructors
            _annotationContainer.RepositionDistanceMarkers();

            _annotationContainer.SaveDistMarkerSetSnapshot();

            LoadDistMarkers();

            // while the distance editor is up, don't allow the user to manipulate the distance markers directly
            _annotationContainer.SetDistMarkerEditActive(true);

            _wasDirty = false;
        }

        /// <summary>
        /// Rebuilds every row from the container: it clears the old rows, decides from the markers
        /// whether the calculated columns are needed, sizes the control, adds one row per marker,
        /// then lays the rows out.
        /// </summary>
        private void LoadDistMarkers()
        {
            UpdateDistanceLabel();

            // remove any existing distance markers
            RemoveAllRows();

            _distanceUnits = _annotationContainer.DistanceUnits;

            // are any of the distance makers calculated?
            _haveCalc = false;
            // The scan stops at the first calculated marker, because one is enough to show the
            // Length column.
            foreach (Annotation ad in _annotationContainer.GetDistMarkers())
            {
                IDistanceMarker iDist = ad as IDistanceMarker;
                if (iDist != null && iDist.IsCalculated)
                {
                    _haveCalc = true;
                    break;
                }
            }
            // The wide remove position is used when any marker is calculated, so the length and
            // unit columns fit; otherwise the narrow position is used.
            _removeX = _haveCalc ? _removeXwide : _removeXnarrow;

			// The width depends on _removeX, so it is recomputed each time the calculated columns
			// appear or disappear.
			int designerWidth = _removeX + _removeSize.Width + _panelSidePad;
			this.Width = designerWidth + _panelWindowWidthDelta;
			labelLength.Visible = _haveCalc;

            // add each distance marker as a row in the UI
            foreach (Annotation ad in _annotationContainer.GetDistMarkers())
            {
                // Only annotations implementing IDistanceMarker get a row; for anything else
                // AddLocationRow would return -1 anyway.
                IDistanceMarker ldist = ad as IDistanceMarker;
                if (ldist != null) AddLocationRow(ad);
            }

            // Rows are created without positions; UpdateControls places them.
            UpdateControls();
        }

        /// <summary>
        /// After an import, finds the marker named with the default name and moves it to a free
        /// spiral position if its current screen anchor is more than 5 pixels from where
        /// NextScreenLocation would put it when ignoring itself. It relies on such a marker being
        /// present.
        /// </summary>
        private void ResolveImportConflicts()
        {
            Annotation origDefAd = null;

            foreach (Annotation ad in _annotationContainer.GetDistMarkers())
            {
                if ((ad as IDistanceMarker).DistanceName == AnnotationContainer.DefaultDistanceName)
                {
                    origDefAd = ad;
                    break;
                }
            }

            Point origScreenLocation = Point.Round(origDefAd.AnchorScreen);
            // skipDefault is true so the default marker does not count as an obstacle to its own
            // placement.
            Point newScreenLocation = NextScreenLocation(true);

            // if point have moved significantly, choose the next screen location
            if (DrawingMath.Distance(origScreenLocation, newScreenLocation) > 5f)
            {
               origDefAd.AnchorScreen = newScreenLocation;
               origDefAd.AnchorImage = null;
                _annotationContainer.PositionAnnotation(origDefAd);
            }

            // Clearing the flag limits this adjustment to the first load after an import.
            _annotationContainer.DistanceMarkersImported = false;
        }

        private string NextDistMarkerName
        {
            get
            {
                // Tries distance_0, distance_1 and so on, and returns the first name not shown in
                // any row's name box. Rows named distance_0 and distance_2 give distance_1. Only
                // row text is checked, not the container, and "???" is returned if all 1000 names
                // are taken.
                const int MAX_TRIES = 1000;

                for (int i = 0; i < MAX_TRIES; i++)
                {
                    bool found = false;
                    string test = "distance_" + i.ToString();
                    foreach (TextBox tb in _listName)
                    {
                        if (tb.Text == test)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found) return test;
                }
                return "???";
            }
        }

        private Point NextScreenLocation(bool skipDefault = false)
        {
            // Directions are in screen coordinates, where "up" means a smaller Y.
            const int START_DIRECTION = 0;   // 0 = toward right, 1 = toward up, 2 = toward left, 3 = toward down

            // get nominal image center in display coordinates
            PointF imageAnchor = new PointF(_imageZoomPan.ImageWidth / 2f, _imageZoomPan.ImageHeight / 2f);

            // The image centre is converted to display coordinates; the cast below assumes the
            // conversion produced a value.
            PointF? displayCenter = _imageZoomPan.ImageToDisplay(imageAnchor);

            // Size and step are equal, so neighbouring candidate squares only share an edge, which
            // Rectangle.IntersectsWith does not count as an overlap.
            int size = AnnotationContainer.DistanceMarkerSize;

            int step = AnnotationContainer.DistanceMarkerSize;

            Point nextLocation = Point.Round((PointF)displayCenter);

            // Candidate square of one marker size, centred on the candidate point.
            Rectangle testRect = new Rectangle(nextLocation.X - size / 2, nextLocation.Y - size / 2, size, size);

            // keep track of the size of the bounding box as the spiral grows
            int minX = testRect.Left;
            int maxX = testRect.Right;
            int minY = testRect.Top;
            int maxY = testRect.Bottom;

            int direction = START_DIRECTION;

            for (int iter = 0; ; iter++)
            {
                bool test = true;
                foreach (Annotation ad in _annotationContainer.GetDistMarkers())
                {
                    // Lets ResolveImportConflicts find a place for the default marker as though it
                    // were not already on screen.
                    if ((skipDefault == true) && ((ad as IDistanceMarker).DistanceName == AnnotationContainer.DefaultDistanceName))
                    {
                        continue;
                    }

                    Point adLocation = Point.Round(ad.AnchorScreen);
                    Rectangle adRect = new Rectangle(adLocation.X - size / 2, adLocation.Y - size / 2, size, size);

                    // A single overlap with any marker's square rejects the candidate.
                    if (testRect.IntersectsWith(Rectangle.Round(adRect)))
                    {
                        test = false;
                        break;
                    }
                }

                if (test == true) return nextLocation;

                // next spiral location
                if (testRect.Right > maxX)
                {
                    // The direction turns only when the candidate moves past the bounding box on
                    // the side it is travelling toward, which walks a square spiral. With step s
                    // from centre C, the candidates are C, C+(s,0), then up to C+(s,-s), then left
                    // to C+(0,-s) and C+(-s,-s), then down to C+(-s,0) and C+(-s,s), then right,
                    // widening by one ring each lap.
                    maxX = testRect.Right;
                    if (direction == 0) direction = 1;
                }
                if (testRect.Top < minY)
                {
                    minY = testRect.Top;
                    if (direction == 1) direction = 2;
                }
                if (testRect.Left < minX)
                {
                    minX = testRect.Left;
                    if (direction == 2) direction = 3;
                }
                if (testRect.Bottom > maxY)
                {
                    maxY = testRect.Bottom;
                    if (direction == 3) direction = 0;
                }

                switch (direction)
                {
                    case 0:         // move to right
                        nextLocation.Offset(step, 0);
                        break;
                    case 1:         // move toward top
                        nextLocation.Offset(0, -step);
                        break;
                    case 2:         // move toward left
                        nextLocation.Offset(-step, 0);
                        break;
                    case 3:         // move toward bottom
                        nextLocation.Offset(0, step);
                        break;
                }

                // After 501 rejected candidates the search gives up and Point.Empty is returned.
                if (iter >= 500) break;

                testRect = new Rectangle(nextLocation.X - size / 2, nextLocation.Y - size / 2, size, size);
            }

            return Point.Empty;
        }

        /// <summary>
        /// The last argument selects the direction: true converts a stored value to the unit system
        /// shown, and false converts it back, so the marker's Distance stays in the container's
        /// units.
        /// </summary>
        private double GetDisplayDistanceValue(double storedValue)
        {
            return DistanceInfo.ConvertDistanceValue(storedValue, _distanceUnits, _appSettingsShared.UnitSystem, true);
        }

        private double GetStorageDistanceValue(double displayValue)
        {
            return DistanceInfo.ConvertDistanceValue(displayValue, _distanceUnits, _appSettingsShared.UnitSystem, false);
        }

        private void UpdateDistanceLabel()
        {
            // Any unit system other than Imperial is labelled in metres.
            string unitLabel = _appSettingsShared.UnitSystem == enUnitSystem.Imperial ? "ft" : "m";
            labelDistance.Text = "Distance (" + unitLabel + ")";
        }

        // Activators
        private int AddLocationRow(Annotation adm)
        {
            // Appends one row and returns its index. A null adm builds a row with the next
            // generated name, the next colour and default values, while an annotation that is not
            // a distance marker adds nothing and returns -1. Every control's Tag is adm, which is
            // how the handlers find the marker they edit.
            IDistanceMarker dm = adm as IDistanceMarker;
            if ((dm == null) && (adm != null)) return -1;

            CalculatedDistanceMarker cdm = adm as CalculatedDistanceMarker;

            TextBox tbn = new TextBox();
            tbn.Tag = adm;
            tbn.Size = _nameSize;
            tbn.Text = dm != null ? dm.DistanceName : NextDistMarkerName;
            // The default marker's name cannot be edited.
            if (dm != null) tbn.Enabled = !dm.IsDefault;
            if (_touchUIMode) tbn.Font = new Font("Segoe UI", 14.25f);
            // The handler is attached after Text is set, so filling the box does not write the
            // name back to the marker.
            tbn.TextChanged += new EventHandler(Name_TextChanged);
            _listName.Add(tbn);
            panelLocations.Controls.Add(tbn);

            // does an annotation with the same name already exist?  If so, don't allow changing the name
            bool nameInUse = _imageControl.IsLocationUsed(tbn.Text);
            // Recorded once at row creation; UpdateControls later uses it to lock the name and
            // hide the remove button.
            _listUsed.Add(nameInUse);

            FloatTextBox fb = new FloatTextBox();
            fb.Tag = adm;
            // Shown with two decimals in display units, for example a stored value that converts
            // to 12.345 appears as 12.35.
            fb.Text = dm != null ? GetDisplayDistanceValue(dm.Distance).ToString("f2") : "0.00";
            if (dm != null) fb.Enabled = !dm.IsCalculated;
            if (_touchUIMode) fb.Font = new Font("Segoe UI", 14.25f);
            // As with the name box, the handler is attached after the initial text, so loading
            // does not write a distance back.
            fb.ValueChanged += new EventHandler(Dist_ValueChanged);
            fb.Size = _distanceSize;
            _listDistance.Add(fb);
            panelLocations.Controls.Add(fb);

            Panel pc = new Panel();
            pc.Tag = adm;
            pc.BackColor = adm != null ? adm.LineColor : NextDistMarkerColor;
            pc.BorderStyle = BorderStyle.FixedSingle;
            pc.Click += new EventHandler(panelColor_Click);
            pc.Size = _colorSize;
            _listColor.Add(pc);
            panelLocations.Controls.Add(pc);

            Panel pf = new Panel();
            pf.Tag = adm;
            pf.Click += new EventHandler(panelFind_Click);
            pf.Size = _findSize;
            pf.BackgroundImageLayout = ImageLayout.Center;
            // The "found" icon marks markers whose position came from target detection, and touch
            // mode uses the large icon set.
            if (_touchUIMode)
                pf.BackgroundImage = (dm != null && dm.IsFromTarget) ? Resources.found_large : Resources.find_large;
            else
                pf.BackgroundImage = (dm != null && dm.IsFromTarget) ? Resources.found_small : Resources.find_small;
            pf.BorderStyle = BorderStyle.None;
            // Find is offered only for non-calculated markers, and not on a row without a marker.
            pf.Visible = dm != null && !dm.IsCalculated;
            _listFind.Add(pf);
            panelLocations.Controls.Add(pf);

            RadioButton rb = new RadioButton();
            rb.Tag = adm;
            rb.Size = _activeSize;
            _listActive.Add(rb);
            panelLocations.Controls.Add(rb);
            // Checked is set before the handler is attached, so loading does not write
            // ActiveDistance back to the marker.
            if (dm != null && dm.ActiveDistance == true) rb.Checked = true;
            rb.CheckedChanged += new EventHandler(Active_CheckedChanged);

            CheckBox cb = new CheckBox();
            cb.Tag = adm;
            cb.Size = _calcSize;
            _listCalc.Add(cb);
            panelLocations.Controls.Add(cb);
            if (dm != null) cb.Checked = dm.IsCalculated;
            bool fromTarget = (dm != null && dm.IsFromTarget);
            // Markers placed from a target cannot be switched to calculated, so the checkbox is
            // hidden for them.
            cb.Visible = !fromTarget;
            cb.CheckedChanged += new EventHandler(Calculate_CheckedChanged);

            FloatTextBox fb2 = new FloatTextBox();
            fb2.Tag = adm;
            // Only calculated markers have a length value; other rows leave the box empty.
            if (cdm != null)
            {
                fb2.Value = (float)cdm.Length;
            }
            else
            {
                fb2.Text = string.Empty;
            }
            if (dm != null) fb2.Enabled = !dm.IsCalculated;
            if (_touchUIMode) fb2.Font = new Font("Segoe UI", 14.25f);
            fb2.KeyPress += new KeyPressEventHandler(Length_KeyPress);
            fb2.Leave += new EventHandler(Length_Leave);
            fb2.Size = _lengthSize;
            // Length and unit controls exist on every row so the lists stay parallel, but they are
            // shown only when some marker is calculated.
            fb2.Visible = _haveCalc;
            _listLength.Add(fb2);
            panelLocations.Controls.Add(fb2);

            ComboBox cb2 = new ComboBox();
            cb2.Tag = adm;
            cb2.Items.Clear();
            // The current unit system's units are listed first: ft, in, m, cm, mm for Imperial,
            // and m, cm, mm, ft, in otherwise.
            if (_appSettingsShared != null)
            {
                if (_appSettingsShared.UnitSystem == enUnitSystem.Imperial)
                {
                    cb2.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Feet, "ft"));
                    cb2.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Inch, "in"));
                    cb2.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Meter, "m"));
                    cb2.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Centimeter, "cm"));
                    cb2.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Millimeter, "mm"));
                }
                else
                {
                    cb2.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Meter, "m"));
                    cb2.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Centimeter, "cm"));
                    cb2.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Millimeter, "mm"));
                    cb2.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Feet, "ft"));
                    cb2.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Inch, "in"));
                }
            }
            if (dm != null) cb2.Enabled = !dm.IsCalculated;
            if (cdm != null)
            {
                SetLengthUnitComboItem(cb2, cdm.LengthUnit);
            }
            else
            {
                cb2.SelectedItem = -1;
            }
            cb2.Size = _lengthUnitSize;
            cb2.Visible = _haveCalc;

            _listLengthUnit.Add(cb2);
            panelLocations.Controls.Add(cb2);
            // Attached after the initial selection, so setting the unit from the marker does not
            // trigger a recalculation.
            cb2.SelectedIndexChanged += new EventHandler(LengthUnit_SelectedValueChanged);

            // Together with the KeyPress handler, this keeps the combo selection-only.
            cb2.KeyDown += new KeyEventHandler(ComboBox_KeyDown);
            cb2.KeyPress += new KeyPressEventHandler(ComboBox_KeyPress);

            PictureButton pb = _imageProvider.BuildButton(79, 79, 80, enButtonSize.Small, false, false);
            pb.Tag = adm;
            if (dm != null)
            {
                pb.Visible = !dm.IsDefault;
                // The remove button is disabled when the name was already in use at creation.
                pb.Enabled = (!dm.IsDefault && !nameInUse);
            }
            pb.Click += new EventHandler(buttonRemove_Click);
            _listRemove.Add(pb);
            panelLocations.Controls.Add(pb);

            return _listName.Count - 1;
        }

        /// <summary>
        /// Every typed character is swallowed, so the unit can only be picked from the list.
        /// </summary>
        private void ComboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete is also blocked, so the selected unit cannot be cleared from the keyboard.
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
            }
        }

        protected bool SetLengthUnitComboItem(ComboBox cmb, AmpDisplayUnit unit)
        {
            // Selects the first item whose unit matches and returns true; without a match the
            // selection is left unchanged and false is returned.
            for (int idx = 0; idx < cmb.Items.Count; idx++)
            {
                MeasDispUnitItem item = (MeasDispUnitItem)cmb.Items[idx];
                if ((item != null) && (item.Unit == unit))
                {
                    cmb.SelectedIndex = idx;
                    return true;
                }
            }

            return false;
        }

        public bool RemoveDistance(Annotation d)
        {
            // The row is found by reference through the remove button's Tag. Only the UI row is
            // removed, the container is not changed, and the caller must lay the rows out again.
            int match = -1;
            for (int i = 0; i < _listRemove.Count; i++)
            {
                if (_listRemove[i].Tag == d)
                {
                    match = i;
                    break;
                }
            }
            if (match >= 0)
            {
                RemoveLocationRow(match);
            }
            return (match >= 0);
        }

        private void RemoveLocationRow(int idx)
        {
            // Each column detaches its handlers, leaves the panel and is removed at the same
            // index, keeping every list aligned for the following rows.
            _listName[idx].TextChanged -= new EventHandler(Name_TextChanged);
            panelLocations.Controls.Remove(_listName[idx]);
            _listName.RemoveAt(idx);

            _listDistance[idx].ValueChanged -= new EventHandler(Dist_ValueChanged);
            panelLocations.Controls.Remove(_listDistance[idx]);
            _listDistance.RemoveAt(idx);

            _listColor[idx].Click -= new EventHandler(panelColor_Click);
            panelLocations.Controls.Remove(_listColor[idx]);
            _listColor.RemoveAt(idx);

            _listFind[idx].Click -= new EventHandler(panelFind_Click);
            panelLocations.Controls.Remove(_listFind[idx]);
            _listFind.RemoveAt(idx);

            _listActive[idx].CheckedChanged -= new EventHandler(Active_CheckedChanged);
            panelLocations.Controls.Remove(_listActive[idx]);
            _listActive.RemoveAt(idx);

            _listCalc[idx].CheckedChanged -= new EventHandler(Calculate_CheckedChanged);
            panelLocations.Controls.Remove(_listCalc[idx]);
            _listCalc.RemoveAt(idx);

            _listLength[idx].KeyPress -= new KeyPressEventHandler(Length_KeyPress);
            _listLength[idx].Leave -= new EventHandler(Length_Leave);
            panelLocations.Controls.Remove(_listLength[idx]);
            _listLength.RemoveAt(idx);

            _listLengthUnit[idx].SelectedIndexChanged -= new EventHandler(LengthUnit_SelectedValueChanged);
            _listLengthUnit[idx].KeyDown -= new KeyEventHandler(ComboBox_KeyDown);
            _listLengthUnit[idx].KeyPress -= new KeyPressEventHandler(ComboBox_KeyPress);
            panelLocations.Controls.Remove(_listLengthUnit[idx]);
            _listLengthUnit.RemoveAt(idx);

            panelLocations.Controls.Remove(_listRemove[idx]);
            _listRemove[idx].Click -= new EventHandler(buttonRemove_Click);
            _listRemove.RemoveAt(idx);

            _listUsed.RemoveAt(idx);
        }

        private void RemoveAllRows()
        {
            // Row 0 is removed repeatedly, because each removal shifts the remaining rows down by
            // one.
            while (_listName.Count > 0)
            {
                RemoveLocationRow(0);
            }
        }

        private void UpdateControls()
        {
            // The row count comes from _listName; the other lists it is compared with must have
            // the same length or an exception is thrown.
            int row = _listName.Count;

            // validate that the UI is in a valid state
            if (_listDistance.Count != row ||
                _listFind.Count != row ||
                _listColor.Count != row ||
                _listActive.Count != row ||
                _listRemove.Count != row ||
                _listUsed.Count != row)
            {
                throw new Exception("DistanceMarkerCreator.UpdateControls - Internal Inconsistency");
            }

            bool anyNameUsed = false;

            for (int i = 0; i < row; i++)
            {
                // Rows named with the default name are skipped; for the rest the image control's
                // container is asked whether the name is in use.
                if (_listName[i].Text != AnnotationContainer.DefaultDistanceName)
                {
                    bool nameInUse = _imageControl.AnnotationContainer.IsDistanceUsed(_listName[i].Text);
                    // anyNameUsed later disables the host's Reset button.
                    if (nameInUse) anyNameUsed = true;
                    _listRemove[i].Enabled = !nameInUse;
                }
            }

            // AutoScrollPosition.Y is zero or negative, so adding it keeps the rows aligned with
            // the scrolled panel.
            int y = _1stRowCenterY + panelLocations.AutoScrollPosition.Y;

            // Standard layout with two rows and no scroll: 13 + 2×(23+6) + 12 + 4 = 87 pixels.
            int y2 = y + row * (_rowHeight + ROW_SEP) + 12 + _panelBottomPad;
            panelLocations.Height = y2;

            // Called after the panel height is set and before the rows are positioned.
            _distanceEditor.UpdateControls();

            for (int j = 0; j < row; j++)
            {
                // Each control is vertically centred on the row's centre line y.
                _listName[j].Location = new Point(_nameX, y - _listName[j].Height / 2);
                _listDistance[j].Location = new Point(_distanceX, y - _listDistance[j].Height / 2);
                _listColor[j].Location = new Point(_colorX, y - _listColor[j].Height / 2);
                _listFind[j].Location = new Point(_findX, y - _listFind[j].Height / 2);
                _listActive[j].Location = new Point(_activeX, y - _listActive[j].Height / 2);
                _listCalc[j].Location = new Point(_calcX, y - _listCalc[j].Height / 2);
                _listLength[j].Location = new Point(_lengthX, y - _listLength[j].Height / 2);
                _listLengthUnit[j].Location = new Point(_lengthUnitX, y - _listLengthUnit[j].Height / 2);

                // The remove button follows the unit combo when it is visible, otherwise the calc
                // checkbox, with a gap of 15 pixels in touch mode or 2 otherwise. Standard
                // example: combo right edge 518 gives X 520.
                int deltaX = _touchUIMode ? 15 : 2;
                int removeRight;
                if (_listLengthUnit[j].Visible)
                {
                    removeRight = _listLengthUnit[j].Right + deltaX;
                }
                else
                {
                    removeRight = _listCalc[j].Right + deltaX;
                }
                _listRemove[j].Location = new Point(removeRight, y - _listRemove[j].Height / 2);

                // After the loop, y is the centre of the slot below the last row, which is where
                // the add button goes.
                y += _rowHeight + ROW_SEP;
            }

            // handle button "add"
            buttonAdd.Height = _colorSize.Height;
            // The add button spans from the name column to the panel's right edge.
            buttonAdd.Location = new Point(_nameX, y - buttonAdd.Height / 2);
            buttonAdd.Width = panelLocations.Width - _nameX;

            // If no row is marked active, the default row is checked; its CheckedChanged handler
            // then sets that marker's ActiveDistance.
            bool anySet = false;
            foreach (RadioButton cb in _listActive)
            {
                if (cb.Checked) { anySet = true; break; }
            }

            for (int i = 0; i < row; i++)
            {
                // Every row's Tag is assumed to be a distance marker, which holds for rows built
                // by LoadDistMarkers.
                IDistanceMarker dm = _listName[i].Tag as IDistanceMarker;
                if (anySet == false && dm.IsDefault == true)
                {
                    _listActive[i].Checked = true;
                }

                // A name is editable only outside create mode, when it was not in use at creation
                // and it is not the default.
                _listName[i].Enabled = (CreateActive == false) && (_listUsed[i] == false) && (dm.IsDefault == false);

                // Distance can be typed only for manual markers not placed from a target.
                _listDistance[i].Enabled = (CreateActive == false) && (dm.IsCalculated == false) && (dm.IsFromTarget == false);
                _listColor[i].Enabled = (CreateActive == false);
                _listFind[i].Enabled = (CreateActive == false);
                _listActive[i].Enabled = (CreateActive == false);
                _listCalc[i].Enabled = (CreateActive == false);
                _listLength[i].Enabled = (CreateActive == false) && dm.IsCalculated;
                _listLengthUnit[i].Enabled = (CreateActive == false) && dm.IsCalculated;
                // This replaces the enabled state set in the first loop, so only anyNameUsed from
                // that loop has any effect.
                _listRemove[i].Enabled = (CreateActive == false) && (_listUsed[i] == false);
                _listRemove[i].Visible = (_listUsed[i] == false) && (dm.IsDefault == false);
            }

            buttonAdd.Enabled = (CreateActive == false);
            ButtonReset.Enabled = (CreateActive == false) && (anyNameUsed == false);
            // The host's OK button is blocked while a marker is being created.
            ButtonOK.Enabled = (CreateActive == false);
        }

        private void UpdateDistMarker(Annotation adm, bool admSelected)
        {
            // Refreshes the one row whose marker has the same Name as adm, then makes that row the
            // only checked radio if it is active.
            int idx = -1;

            for (int i = 0; i < _listName.Count; i++)
            {
                Annotation ad = _listName[i].Tag as Annotation;
                if (ad.Name == adm.Name)
                {
                    idx = i;

                    // The returned value is not used.
                    adm.IsReplica(ad);

                    IDistanceMarker dm = ad as IDistanceMarker;
                    CalculatedDistanceMarker cdm = ad as CalculatedDistanceMarker;

                    // Setting Text, Value and Checked here fires the rows' own change handlers,
                    // which write those same values back to the tagged marker.
                    _listName[i].Text = dm.DistanceName;
                    _listDistance[i].Enabled = (dm.IsCalculated == false) && (dm.IsFromTarget == false);
                    _listDistance[i].Value = (float)GetDisplayDistanceValue(dm.Distance);
                    _listColor[i].BackColor = adm.LineColor;
                    if (_touchUIMode)
                        _listFind[i].BackgroundImage = (dm != null && dm.IsFromTarget) ? Resources.found_large : Resources.find_large;
                    else
                        _listFind[i].BackgroundImage = (dm != null && dm.IsFromTarget) ? Resources.found_small : Resources.find_small;
                    _listFind[i].Visible = dm != null && !dm.IsCalculated;
                    _listActive[i].Checked = dm.ActiveDistance;
                    _listCalc[i].Checked = dm.IsCalculated;
                    bool fromTarget = (dm != null && dm.IsFromTarget);
                    _listCalc[i].Visible = !fromTarget;

                    // Calculated markers get editable length and unit controls; others have them
                    // disabled and blanked.
                    if (cdm != null)
                    {
                        _listLength[i].Enabled = true;
                        _listLength[i].Value = (float)cdm.Length;
                        _listLengthUnit[i].Enabled = true;
                        SetLengthUnitComboItem(_listLengthUnit[i], cdm.LengthUnit);
                    }
                    else
                    {
                        _listLength[i].Enabled = false;
                        _listLength[i].Text = string.Empty;
                        _listLengthUnit[i].Enabled = false;
                        _listLengthUnit[i].SelectedIndex = -1;
                    }
                    _listRemove[i].Enabled = (CreateActive == false) && (_listUsed[i] == false);
                    _listRemove[i].Visible = (_listUsed[i] == false) && (dm.IsDefault == false);
                    break;
                }
            }

            // if selected, then only one can be active
            if (idx >= 0 && _listActive[idx].Checked)
            {
                // Clears Active on every other row, which through Active_CheckedChanged also
                // clears those markers' ActiveDistance.
                for (int i = 0; i < _listName.Count; i++)
                {
                    if (i != idx) _listActive[i].Checked = false;
                }
            }
        }
        
        private void _annotationContainer_DistMarkerAdded(object sender, Annotation dm)
        {
            // Any addition triggers a full rebuild, which is how a marker created by
            // buttonAdd_Click gets its row.
            LoadDistMarkers();
        }

        private void _annotationContainer_ActiveDistMarkerChanged(object sender, Annotation an)
        {
            // On activation a replica is kept and a calculated marker's row is refreshed. On
            // deactivation a calculated marker is recalculated before its row is refreshed, and
            // both stored references are cleared.
            if (an != null)
            {
                _activeDistMarker = an;
                _origDistMarker = _activeDistMarker.Replicate();
                if (_activeDistMarker is CalculatedDistanceMarker) UpdateDistMarker(_activeDistMarker, true);
            }
            else
            {
                if ((_activeDistMarker != null) && (_origDistMarker != null))
                {
                    if (_activeDistMarker is CalculatedDistanceMarker) (_activeDistMarker as CalculatedDistanceMarker).CalculateDistance();
                    UpdateDistMarker(_activeDistMarker, false);
                }
                _origDistMarker = null;
                _activeDistMarker = null;
            }
        }

        private void _annotationContainer_DistMarkersChanged(object sender)
        {
        }

        void _imageControl_DistanceMarkerDragAction(object sender, Annotation dm, DistanceMarkerDragActionType type)
        {
            // Only the end of a drag is handled; moving a calculated marker changes its geometry,
            // so its distance is recalculated before the row is refreshed.
            if (type == DistanceMarkerDragActionType.End)
            {
                if (dm is CalculatedDistanceMarker) (dm as CalculatedDistanceMarker).CalculateDistance();
                UpdateDistMarker(dm, false);
            }
        }

        private void Active_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // Writes the radio state to the tagged marker; rows without a marker are ignored.
            if ((rb != null) && (rb.Tag != null)) (rb.Tag as IDistanceMarker).ActiveDistance = rb.Checked;
        }

        private void Name_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Each keystroke renames the marker immediately; validation happens later in
            // ValidateDistMarkers.
            if ((tb != null) && (tb.Tag != null)) (tb.Tag as IDistanceMarker).DistanceName = tb.Text;
        }

        private void Dist_ValueChanged(object sender, EventArgs e)
        {
            FloatTextBox fb = sender as FloatTextBox;
            if ((fb != null) && (fb.Tag != null))
            {
                (fb.Tag as IDistanceMarker).Distance = GetStorageDistanceValue(fb.Value);
            }
        }

        private void panelColor_Click(object sender, EventArgs e)
        {
            // The panel's Tag must hold an Annotation, because the chosen colour is written to its
            // LineColor.
            if (_cd == null) _cd = new ColorDialog();

            Panel p = sender as Panel;
            _cd.Color = p.BackColor;
            if (_appSettingsShared != null) _cd.CustomColors = _appSettingsShared.CustomColors;

            if (_cd.ShowDialog() == DialogResult.OK)
            {
                p.BackColor = _cd.Color;
                (p.Tag as Annotation).LineColor = p.BackColor;
                _annotationContainer.RaiseDistMarkersChanged();
                // if custom colors changed, save to preferences too
                if ((_appSettingsShared != null) && (!_appSettingsShared.CustomColorsMatch(_cd.CustomColors)))
                {
                    _appSettingsShared.CustomColors = _cd.CustomColors;
                    _appSettingsShared.WritePreferences();
                }
            }
        }

        private void panelFind_Click(object sender, EventArgs e)
        {
            // Find panels are visible only on non-calculated rows, so the Tag is cast to
            // ManualDistanceMarker.
            ManualDistanceMarker mdm = (ManualDistanceMarker)((Panel)sender).Tag;
            if (mdm == null) return;

            Color lineColor = mdm.LineColor;
            Bitmap tmpImage = _imageZoomPan.RawImage;
            // The raw image is rotated to match the display, so the region picked in the dialog
            // and the detection both use displayed coordinates.
            if (_imageZoomPan.RotateMode != RotateFlipType.RotateNoneFlipNone) 
                tmpImage.RotateFlip(_imageZoomPan.RotateMode);

            TargetFindDlg td = new TargetFindDlg(_imageControl.AnnotationContainer.Logger, tmpImage, _appSettingsShared, _touchUIMode);
            if (td.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            Rectangle roi = td.RoiRectangle;
            // An empty region cancels the action without a message.
            if (roi.Width == 0 || roi.Height == 0)
            {
                return;
            }
            Rectangle myRoi = new Rectangle(roi.X, roi.Y, roi.Width, roi.Height);
            // Only the chosen region is passed to the detector, so the corners it returns are
            // relative to that region.
            Bitmap roiImage = tmpImage.Clone(myRoi, tmpImage.PixelFormat);
            VectorOfKeyPoint keypoints = new VectorOfKeyPoint();
            Mat descriptors = new Mat();
            VectorOfVectorOfDMatch matches = new VectorOfVectorOfDMatch();
            List<PointF[]> corners = new List<PointF[]>();

            (matches, corners, keypoints, descriptors) = _targetDetector.FindMatches(roiImage);
            // Only the first detection, corners[0], is used below.
            if (corners.Count <= 0)
            {
                MessageBox.Show(this, "No target identified");
                return;
            }

            List<PointF> targetCorners = new List<PointF>();
            // calculate absolute corners of ROI
            for (int i = 0; i < 4; i++)
            {
                // Shifting by the region's origin converts each corner to full-image coordinates.
                PointF pf = DevExpress.XtraCharts.Native.PointFExtensions.Offset(corners[0][i], roi.X, roi.Y);
                targetCorners.Add(pf);
            }
            // calculate center of target
            float xc = 0.0f;
            // The target centre is the mean of the four corners.
            float yc = 0.0f;
            for (int i = 0; i < 4; i++)
            {
                xc += targetCorners[i].X / 4.0f;
                yc += targetCorners[i].Y / 4.0f;
            }
            PointF targetCenter = new PointF(xc, yc);
            // for each pair of points, calculate the distance
            List<float> diagonals = new List<float>();
            // The four corners give six pairwise distances, the four sides and two diagonals of
            // the outline. For a near-square target the diagonals are the two largest, so after
            // sorting, indices 5 and 4 are dropped and the remaining four sides are averaged. A
            // 100-pixel square gives 100,100,100,100,141.4,141.4, so the average is 100.
            for (int i = 0; i < 4; i++)
            {
                for (int j = i + 1; j < 4; j++)
                {
                    float thisDiagonal = DrawingMath.Distance(targetCorners[i], targetCorners[j]);
                    diagonals.Add(thisDiagonal);
                }
            }
            // sort and remove the two highest values
            diagonals.Sort();
            diagonals.RemoveAt(5);
            diagonals.RemoveAt(4);
            float diagonal = diagonals.Average();
            // The target's real size is paired with Millimeter; the helper turns pixel size and
            // real size into a distance.
            double realSize = 38.120000000000005;
            AmpDisplayUnit unit = AmpDisplayUnit.Millimeter;

            // create distance marker
            double distanceInches;
            AmpDisplayUnit distanceUnit;
            // A false return from the helper stops the action with a message, and the marker is
            // left unchanged.
            if (!DistMarkerHelpers.CalculateDistance(mdm.Container, diagonal, realSize, unit, out distanceInches, out distanceUnit))
            {
                MessageBox.Show(this, "Distance calculation failed.");
                return;
            }
            if (_imageZoomPan.RotateMode != RotateFlipType.RotateNoneFlipNone)
            {
                // The centre was found in the rotated image, so it is mapped back to unrotated
                // raw-image coordinates; if the mapping returns null the rotated centre is kept.
                PointF? newTargetCenter = QUAVIREX.Common.Helpers.UnrotatedPoint(targetCenter, _imageZoomPan.RotateMode, _imageZoomPan.RawImage.Size);
                if (newTargetCenter != null)
                {
                    targetCenter = (PointF)newTargetCenter;
                }
            }
            mdm.IsFromTarget = true;
            // The anchor is unlocked only long enough to move it to the target centre, then locked
            // again.
            mdm.LockAnchor = false;
            mdm.AnchorImage = targetCenter;
            mdm.AnchorScreen = PointF.Empty;
            mdm.LockAnchor = true;
            mdm.Distance = distanceInches;
            // The row is refreshed and listeners are notified, so the found icon and the new
            // distance appear.
            UpdateDistMarker(mdm, true);
            _annotationContainer.RaiseDistMarkersChanged();
        }

        private void Calculate_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // Switching the checkbox replaces the marker object with a new one of the other kind,
            // built from the old. Because every row control's Tag still points to the old object,
            // all rows are rebuilt. Going back to manual drops the length.
            if ((cb != null) && (cb.Tag != null))
            {
                Annotation ad = null;

                // ManualDistanceMarker converts to Calculated
                if (cb.Tag is ManualDistanceMarker)
                {
                    // A new calculated marker's length unit is feet or metres, following the
                    // shared unit system.
                    ad = new CalculatedDistanceMarker(cb.Tag as ManualDistanceMarker)
                    {
                        LengthUnit = (_appSettingsShared.UnitSystem == enUnitSystem.Imperial) ? AmpDisplayUnit.Feet : AmpDisplayUnit.Meter
                    };
                }
                // CalculatedDistanceMarker converts to Manual and... "destroys" the length 
                else if (cb.Tag is CalculatedDistanceMarker)
                {
                    ad = new ManualDistanceMarker(cb.Tag as CalculatedDistanceMarker);
                }

                if (ad != null)
                {
                    _annotationContainer.ReplaceDistMarker((Annotation)cb.Tag, ad);
                    LoadDistMarkers();
                }
            }
        }

        private void Length_Leave(object sender, EventArgs e)
        {
            FloatTextBox fb = sender as FloatTextBox;
            // Leaving the box applies the edit only if keys were typed since the last apply and
            // the box is enabled.
            if ((fb != null) && (fb.Tag != null) && fb.Enabled && _lengthChanged)
            {
                ApplyLengthChange(sender);
            }
        }

        private void Length_KeyPress(object sender, KeyPressEventArgs e)
        {
            FloatTextBox fb = sender as FloatTextBox;
            if ((fb != null) && (fb.Tag != null))
            {
                // Enter applies at once; any other key only marks the length as changed, to be
                // applied on Leave.
                if (e.KeyChar == (char)Keys.Return)
                {
                    ApplyLengthChange(sender);
                }
                else
                {
                    _lengthChanged = true;
                }
            }
        }

        private void ApplyLengthChange(object sender)
        {
            FloatTextBox fb = sender as FloatTextBox;
            if ((fb != null) && (fb.Tag != null) )
            {
                // The flag is cleared whether the call came from Enter or from Leave.
                if (_lengthChanged)
                {
                    _lengthChanged = false;
                }
                Annotation ad = fb.Tag as Annotation;
                CalculatedDistanceMarker cdm = ad as CalculatedDistanceMarker;
                // Recalculation and the row refresh happen only when the value really changed.
                if (cdm != null && cdm.Length != fb.Value) 
                {
                    cdm.Length = fb.Value;
                    cdm.CalculateDistance();
                    UpdateDistMarker(ad, ad.Active);
                }
            }
        }

        private void LengthUnit_SelectedValueChanged(object sender, EventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            if ((cmb != null) && (cmb.Tag != null))
            {
                Annotation ad = cmb.Tag as Annotation;
                CalculatedDistanceMarker cdm = ad as CalculatedDistanceMarker;
                // Selecting the unit already in use does nothing; a real change recalculates the
                // distance and refreshes the row.
                if ((cdm != null) && (cmb.SelectedItem != null))
                {
                    MeasDispUnitItem item = (MeasDispUnitItem)cmb.SelectedItem;
                    if ((item != null) && (cdm.LengthUnit != item.Unit))
                    {
                        cdm.LengthUnit = item.Unit;
                        cdm.CalculateDistance();
                        UpdateDistMarker(ad, ad.Active);
                    }
                }
            }
        }

        /*****  button handlers *****/
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            // The UI row is removed before the marker is taken out of the container, and the rows
            // are then laid out again.
            PictureButton pb = sender as PictureButton;

            if (pb.Tag != null)
            {
                Annotation distMarker = pb.Tag as Annotation;

                // locate matching row
                for (int i = 0; i < _listRemove.Count; i++)
                {
                    if (_listRemove[i].Tag == distMarker)
                    {
                        RemoveLocationRow(i);
                        break;
                    }
                }

                _annotationContainer.RemoveDistMarker(distMarker as Annotation, true);
            }
            UpdateControls();
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // The new marker is placed at the first free spiral spot around the image centre. No
            // row is added here; the container's added event triggers LoadDistMarkers, which
            // builds it.
            Point nextLocation = NextScreenLocation();
            ManualDistanceMarker mdm = new ManualDistanceMarker(nextLocation, false);
            mdm.DistanceName = NextDistMarkerName;
            mdm.LineColor = NextDistMarkerColor;
            _annotationContainer.AddDistMarker(mdm);
            _annotationContainer.ActivateDistMarker(mdm);
            UpdateControls();
        }

        public void DistMarkerCreator_Closing()
        {
            // Removal with new delegate instances works because delegate equality compares target
            // and method, which undoes every subscription made in the Load handler.
            _annotationContainer.DistMarkerAdded -= new AnnotationContainer.DistMarkerAddedHandler(_annotationContainer_DistMarkerAdded);
            _annotationContainer.DistMarkersChanged -= new AnnotationContainer.DistMarkersChangedHandler(_annotationContainer_DistMarkersChanged);
            _annotationContainer.DistanceUnitsChanged -= new AnnotationContainer.DistanceUnitsChangedHandler(_annotationContainer_DistanceUnitsChanged);
            _annotationContainer.DefaultDistanceChanged -= new AnnotationContainer.DefaultDistanceChangedHandler(_annotationContainer_DefaultDistanceChanged);
            _annotationContainer.ActiveDistMarkerChanged -= new AnnotationContainer.ActiveDistMarkerChangedHandler(_annotationContainer_ActiveDistMarkerChanged);
            _imageControl.DistanceMarkerDragAction -= new ImageControl.DistanceMarkerDragActionHandler(_imageControl_DistanceMarkerDragAction);

            _wasDirty = true;
        }

        public bool ValidateDistMarkers(out Control offender, bool quiet = false)
        {
            string message = string.Empty;

            // offender stays null when everything is valid.
            offender = null;

            DistMarkerInvalidItem invalidItem;

            // The container reports the first invalid marker and which items are wrong; the
            // matching row is found by Annotation Name.
            Annotation offendingAd = _annotationContainer.LocateInvalidDistMarker(out invalidItem);
            if (offendingAd != null)
            {
                int offendIdx = -1;
                for (int i = 0; i < _listName.Count; i++)
                {
                    if ((_listName[i].Tag as Annotation).Name == offendingAd.Name)
                    {
                        offendIdx = i;
                        break;
                    }
                }
                if (offendIdx < 0)
                {
                    // An invalid marker with no row is treated as an internal error.
                    throw new Exception("DistMarkerCreator.ValidateDistMarkers - No match for offending DistanceMarker");
                }

                // Name problems take precedence over distance and length problems, so the reported
                // control is the name box whenever a name flag is set. Among name flags, missing
                // outranks a duplicate location, which outranks a duplicate object.
                if ((invalidItem & (DistMarkerInvalidItem.NoName | DistMarkerInvalidItem.DupName_Location | DistMarkerInvalidItem.DupName_Object)) != 0)
                {
                    offender = _listName[offendIdx];
                    if ((invalidItem & DistMarkerInvalidItem.NoName) == DistMarkerInvalidItem.NoName)
                    {
                        message += "Please enter a name for each location";
                    }
                    else if ((invalidItem & DistMarkerInvalidItem.DupName_Location) == DistMarkerInvalidItem.DupName_Location)
                    {
                        message += "Please enter a unique name for each location.  " + offender.Text + " appears to be a duplicate of another defined location.";
                    }
                    else if ((invalidItem & DistMarkerInvalidItem.DupName_Object) == DistMarkerInvalidItem.DupName_Object)
                    {
                        message += "Please enter a unique name for each location.  " + offender.Text + " appears to be a duplicate of a defined object.";
                    }
                }

                else if ((invalidItem & DistMarkerInvalidItem.Distance) == DistMarkerInvalidItem.Distance)
                {
                    offender = _listDistance[offendIdx];
                    message += "Please enter a distance value greater than zero";
                }

                else if ((invalidItem & DistMarkerInvalidItem.Length) == DistMarkerInvalidItem.Length)
                {
                    offender = _listLength[offendIdx];
                    message += "Please enter a length value greater than zero";
                }

                if (offender == null)
                {
                    // Flags that select no control also throw, instead of returning without an
                    // offender.
                    throw new Exception("DistMarkerCreator.ValidateDistMarkers - No match for invalid item for DistanceMarker");
                }

                if (!quiet)
                {
                    // Image updates are paused while the modal message is shown and resumed after
                    // it closes.
                    _imageControl.SkipUpdates = true;
                    MessageBox.Show(this, message, "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    _imageControl.SkipUpdates = false;
                }

                return false;
            }

            return true;
        }

        // Pass-Thru to commit or abort any edits
        private Button ButtonReset
        {
            // These buttons belong to the host editor; UpdateControls enables and disables them
            // from here.
            get { return _distanceEditor.ButtonReset; }
        }

        private Button ButtonOK
        {
            get { return _distanceEditor.ButtonOK; }
        }

        private Button ButtonCancel
        {
            get { return _distanceEditor.ButtonCancel; }
        }

        public Color NextDistMarkerColor
        {
            get
            {
                // Falls back to Red if the container or the palette is not set yet; otherwise the
                // container picks from the palette.
                if (_annotationContainer == null || _defDistColors == null)
                    return Color.Red;

                return _annotationContainer.NextDistMarkerColor(_defDistColors);
            }
        }

        public AppSettingsShared AppSettingsShared
        {
            set
            {
                // A new settings object changes the unit labels and the unit ordering, so every
                // row is rebuilt.
                _appSettingsShared = value;
                LoadDistMarkers();
            }
        }
    }
}
