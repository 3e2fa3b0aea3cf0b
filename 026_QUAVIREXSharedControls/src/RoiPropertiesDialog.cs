/*
 * Provides a floating tool window for editing the active region-of-interest annotation of an
 * AnnotationContainer. It covers the display name, distance location, hidden, locked and highlight
 * flags, the transient path, the high-pass filter, feature location, numeric position and size,
 * and a preview of a stereo ROI's right-image ROI. Container events (active annotation change,
 * display-coordinate change, stereo image updates) feed the ActiveAnnotation setter and
 * UpdateControls. UpdateControls rebuilds the layout by stacking only the relevant panels and
 * copying ROI values into the editors while inUpdate is set. User edits flow the other way,
 * through the change handlers into NotifyAnnotationChanged, which updates dependent ROI state and
 * informs the container and the target control. The user's close is turned into a validated hide,
 * and Release detaches the event subscriptions the constructor made.
 */
using DevExpress.XtraEditors.Filtering;
using Emgu.CV.Structure;
using Emgu.CV;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Common.Controls;
using QUAVIREX.Common.Utility;
using LorraRex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls.Properties;
using static DevExpress.XtraCharts.Native.PointFExtensions;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// One instance serves one AnnotationContainer and is reused across ROIs: the active annotation
    /// is swapped rather than the form being recreated, and a user close only hides it.
    /// </summary>
    public class RoiPropertiesDialog : Form
    {
        private QUAVIREX_log _logger;
        /// <summary>
        /// Vertical extent of the last ROI layout. UpdateControls sets it to -1 at the start of an
        /// ROI layout and to the final stacked height at the end. A value of 0 means an ROI was
        /// laid out with no panel visible, and ActiveAnnotationChanged then parks the window at the
        /// container's off-screen point.
        /// </summary>
        private int _lastLocY = -1;

        protected ObjectPreferences _prefs;

        private ComboBox cbActiveAnnot;
        private NumericUpDown nudWidth;
        private NumericUpDown nudHeight;
        private Panel pnlAdvTools;
        private NumericUpDown nudLocX;
        private NumericUpDown nudLocY;
        private Label lblX;
        private Label lblY;
        private Label lblCenter;
        private Label lblSize;
        private Button btnHidden;
        private Panel pnlRoiDist;
        private CheckBox cbRoiHidden;
        private Label lblRoiDist;
        private ComboBox cmbRoiDist;
        private IAnnotatable _targetControl;
        private Panel pnlTransPath;
        private CheckBox cbShowPath;
        /// <summary>
        /// Last on-screen location, used to restore the window when an ROI is shown again. It is
        /// set at Load and by LocationChanged only while the window is not parked and the last
        /// layout had content.
        /// </summary>
        private Point _lastVisLoc = Point.Empty;
        private Panel pnlRoiHide;
        private CheckBox chkImageCoords;
        private Panel pnlRoiFeat;
        private TextBox txtFeatY;
        private TextBox txtFeatX;
        private CheckBox chkShowFeatLoc;
        private Label lblFeat;

        /// <summary>
        /// The main container whose active ROI is edited; _secAnnotationContainer belongs to the
        /// embedded preview control and holds only the stereo ROI's secondary ROI.
        /// </summary>
        private AnnotationContainer _annotationContainer;
        private AnnotationContainer _secAnnotationContainer;
        private CheckBox cbRoiLocked;
        private Label lblRoiTypeVal;
        private Label lblRoiType;
        private Panel pnlRoiType;
        private Panel pnlSecRoi;
        private Panel pnlStereo;
        private Label lblSecRoi;
        private ComboBox cbPriSec;
        private Panel pnlRoiFilter;
        private Label lblRoiHpFilter;
        private ComboBox cmbRoiHpFilter;
        private Panel pnlRoiCalc;
        private Button btnRoiCalc;
        private Label lblAutoLocated;
        private Panel pnlDispName;
        private TextBox txtDispName;
        private Label lblDispName;
        private ImageControl _imageControlSecRoi;
        private CheckBox cbHighlight;
        private Panel pnlSegments;
        private CheckBox cbShowObjects;
        private CheckBox cbAutoDistance;

        /// <summary>
        /// Created only in touch mode and null otherwise, so every use sits behind a _touchUIMode
        /// check.
        /// </summary>
        private TouchPlacementCtl _pnlTouchPlacement;
        private AppSettingsShared _appSettingsShared;
        private bool _touchUIMode = false;

        /// <summary>
        /// Raised while cbActiveAnnot is being repopulated, so its selection handler does not call
        /// back into the container and re-trigger activation.
        /// </summary>
        protected bool inActivate = false;
        /// <summary>
        /// Height of the non-client frame (title bar and borders), measured once at Load;
        /// UpdateControls adds it to the stacked panel height to size the form.
        /// </summary>
        private int bordersHeight = 0;
        private Annotation activeAnnotation = null;
        protected bool readOnly = false;
        /// <summary>
        /// Raised for the whole of UpdateControls; every value-changed handler returns early while
        /// it is set, so writing ROI values into editors is not mistaken for user edits.
        /// </summary>
        private bool inUpdate = false;
        /// <summary>
        /// Raised while the dialog itself clears or adds ROIs in the preview, so
        /// secAnnotationContainer_AnnotationsChanged does not treat those changes as user edits of
        /// the secondary ROI.
        /// </summary>
        private bool inSecRoiUpdate = false;
        /// <summary>
        /// Gates the advanced panel (numeric center and size, high-pass filter, feature location)
        /// in UpdateControls.
        /// </summary>
        private bool showAdvanced = false;
        /// <summary>
        /// When true, the numeric fields and feature location are in image pixel coordinates; when
        /// false, they are in display (screen) coordinates of the target control.
        /// </summary>
        private bool showImageCoords = false;
        private bool _userTextEntry = false;
        /// <summary>
        /// Snapshot of the annotation taken just before each edit; NotifyAnnotationChanged hands it
        /// to the target control together with the changed annotation.
        /// </summary>
        protected Annotation originalAnnotation = null;

        private PolygonPointsDialog _ptsPopup = null;

        private ArrowNudgeHelper _nudgeHelper;

        /// <summary>
        /// Set when the display name is typed. On the next change of active annotation, the
        /// container is told once that the outgoing ROI's name changed, and the flag is then
        /// cleared.
        /// </summary>
        private bool _roiDispNameChanged = false;

        private IContainer components;

        /// <summary>
        /// The steps run in a fixed order. InitializeComponent must create the controls before
        /// anything touches them, and the touch panel must exist before SetupForTouch positions it.
        /// Container events are subscribed before the preview is built. The final UpdateControls
        /// runs with no active annotation, so it only hides every panel and sets the title.
        /// </summary>
        public RoiPropertiesDialog(QUAVIREX_log logger, AnnotationContainer container, AppSettingsShared appSettingsShared, bool touchUIMode = false)
        {
            InitializeComponent();

            _logger = logger;
            _appSettingsShared = appSettingsShared;
            _annotationContainer = container;
            _targetControl = _annotationContainer.Parent;
            _touchUIMode = touchUIMode;

            // SetupForTouch lays out relative to _pnlTouchPlacement, so the panel is created and
            // added first.
            if (_touchUIMode)
            {
                _pnlTouchPlacement = new TouchPlacementCtl(_logger);
                Controls.Add(_pnlTouchPlacement);
                _pnlTouchPlacement.PlacementChangeRequest += _pnlTouchPlacement_PlacementChangeRequest;
                SetupForTouch();
            }

            this.DoubleBuffered = true;
            _annotationContainer.ActiveAnnotationChanged += _annotationContainer_ActiveAnnotationChanged;
            _annotationContainer.DisplayCoordinatesChanged += _annotationContainer_DisplayCoordinatesChanged;
            _annotationContainer.SecondaryRoiRefresh += _annotationContainer_SecondaryRoiRefresh;
            _annotationContainer.StereoImageUpdate += _annotationContainer_StereoImageUpdate;

            _prefs = _annotationContainer.Preferences;
            _prefs.AnnotationPreferencesChanged += _prefs_AnnotationPreferencesChanged;

            // Embedded preview for a stereo ROI's right image: a single-ROI image control with
            // zoom, pan, grid, ROI creation and its own properties dialog all turned off, docked
            // into pnlSecRoi.
            _imageControlSecRoi = new ImageControl(_logger, OnOtherRoiDefined, null, _annotationContainer.AppId, false);
            _imageControlSecRoi.SharedSettings = _appSettingsShared;
            _imageControlSecRoi.AllowZoomPan = false;
            _imageControlSecRoi.AllowAnnotations = false;
            _imageControlSecRoi.AllowAnnotationEditing = false;
            _imageControlSecRoi.AllowGrid(false);
            _imageControlSecRoi.Dock = DockStyle.Fill;
            _imageControlSecRoi.EnableROI(enROIMode.Single, true);
            _imageControlSecRoi.ShowRoiProperties = false;
            _imageControlSecRoi.ShowRoiState = false;
            _imageControlSecRoi.CanCreateROIs = false;
            _imageControlSecRoi.Name = "ImageControlSecRoi";
            pnlSecRoi.Controls.Add(_imageControlSecRoi);

            _secAnnotationContainer = _imageControlSecRoi.AnnotationContainer;
            _secAnnotationContainer.AnnotationsChanged += secAnnotationContainer_AnnotationsChanged;
            _secAnnotationContainer.StereoImageUpdate += secAnnotationContainer_StereoImageUpdate;
            // Keeps the preview's feature-marker setting equal to the main container's;
            // chkShowFeatLoc_CheckedChanged keeps them equal afterwards.
            if (_secAnnotationContainer.ShowRoiFeatures != _annotationContainer.ShowRoiFeatures)
            {
                _secAnnotationContainer.ShowRoiFeatures = _annotationContainer.ShowRoiFeatures;
            }

            chkImageCoords.Checked = showImageCoords;

            activeAnnotation = null;

            // Index 0 selects the primary ROI for numeric editing and index 1 the stereo secondary
            // ROI. Setting it here runs cbPriSec_SelectedIndexChanged with no active annotation,
            // which only refreshes.
            cbPriSec.SelectedIndex = 0;

            // btnHidden sits just outside the client area. ActiveAnnotationChanged gives it focus,
            // and because it is a button, CheckFocus reports no text focus, so Delete, arrows and
            // H reach the form's shortcuts.
            btnHidden.Location = new Point(ClientRectangle.Right + 10, ClientRectangle.Top - 10);
            UpdateControls();
        }

        /// <summary>
        /// Detaches every handler the constructor attached to the two containers and the
        /// preferences. Call it before dropping the dialog, otherwise those publishers keep
        /// referencing it and keep invoking it.
        /// </summary>
        public void Release()
        {
            if (_secAnnotationContainer != null)
            {
                _secAnnotationContainer.AnnotationsChanged -= secAnnotationContainer_AnnotationsChanged;
                _secAnnotationContainer.StereoImageUpdate -= secAnnotationContainer_StereoImageUpdate;
            }

            if (_annotationContainer != null)
            {
                _annotationContainer.ActiveAnnotationChanged -= _annotationContainer_ActiveAnnotationChanged;
                _annotationContainer.DisplayCoordinatesChanged -= _annotationContainer_DisplayCoordinatesChanged;
                _annotationContainer.SecondaryRoiRefresh -= _annotationContainer_SecondaryRoiRefresh;
                _annotationContainer.StereoImageUpdate -= _annotationContainer_StereoImageUpdate;
            }

            if (_prefs != null)
            {
                _prefs.AnnotationPreferencesChanged -= _prefs_AnnotationPreferencesChanged;
            }
        }

        /// <summary>
        /// Callback given to the preview control: it reports Error for an empty ROI list and
        /// Success otherwise, and stores nothing.
        /// </summary>
        private enResult OnOtherRoiDefined(List<Roi> listROIs)
        {
            if (listROIs.Count == 0)
            {
                return enResult.Error;
            }

            return enResult.Success;
        }

        /// <summary>
        /// A refresh of the secondary ROI is handled as an AdjustROI change, so dependents are
        /// recomputed and notified as for any edit.
        /// </summary>
        private void _annotationContainer_SecondaryRoiRefresh(object sender)
        {
            NotifyAnnotationChanged(ObjectAction.ObjectActionType.AdjustROI);
        }

        /// <summary>
        /// After the container's display mapping changes, a stereo ROI's secondary image is rebuilt
        /// (with the same false argument UpdateControls uses), and the editors are refreshed so
        /// display-coordinate values match the new mapping.
        /// </summary>
        private void _annotationContainer_DisplayCoordinatesChanged(object sender)
        {
            if (activeAnnotation is StereoRoi)
            {
                ((StereoRoi)activeAnnotation).UpdateSecondaryImage(false);
            }
            UpdateControls();
        }

        /// <summary>
        /// The window is shown only for a Roi that is finished being created, is large enough, and
        /// has ShowRoiProperties enabled on its container. For example, an ROI still being drawn
        /// has Creating set and leaves the window hidden. The annotation list and ActiveAnnotation
        /// are updated first, because the positioning below reads the _lastLocY that UpdateControls
        /// leaves.
        /// </summary>
        private void _annotationContainer_ActiveAnnotationChanged(object sender, Annotation annot)
        {
            UpdateAnnotationList(annot);

            bool show = (annot != null && !annot.Creating && annot.IsLargeEnough);
            if (show && !annot.IsROI)
                show = false;
            if (show && !_annotationContainer.ShowRoiProperties)
                show = false;
            if (show && (annot.Creating))  // Enable creating the point selector
                show = false;

            if (!(annot is Roi))
            {
                show = false;
            }

            Visible = show;
            // If the last layout had content and a visible location is known, the window goes back
            // there. If the layout was empty (_lastLocY is 0), it is parked off-screen. Otherwise
            // (-1) the location is left alone.
            if (_lastLocY > 0 && _lastVisLoc != Point.Empty)
            {
                Location = _lastVisLoc;
            }
            else if (_lastLocY == 0)
            {
                Location = _annotationContainer.PointOffScreen;
            }
            if (Visible)
                btnHidden.Focus();
        }

        private void _prefs_AnnotationPreferencesChanged(object sender)
        {
        }

        /// <summary>
        /// A change in the preview that the dialog did not make means the user edited the
        /// right-image ROI. The auto-located flag is then dropped, so NotifyAnnotationChanged later
        /// only resizes the secondary ROI instead of relocating it over the user's placement.
        /// </summary>
        private void secAnnotationContainer_AnnotationsChanged(object sender)
        {
            if (!inSecRoiUpdate)
            {
                StereoRoi sr = activeAnnotation as StereoRoi;
                if (sr != null)
                {
                    if (sr.AutoLocatedSecondaryRoi)
                    {
                        sr.AutoLocatedSecondaryRoi = false;
                    }
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// The images are handed to the stereo ROI even before the form has a window handle. The UI
        /// refresh is marshalled with Invoke, which needs a handle, so it is skipped until the form
        /// has been created.
        /// </summary>
        private void _annotationContainer_StereoImageUpdate(object sender, Image<Gray, Byte> imageL, Image<Gray, Byte> imageR,
            Image<Gray, Byte> imageThR, float zoomFact, float? stOffset)
        {
            StereoRoi sr = activeAnnotation as StereoRoi;
            if (sr != null)
            {
                sr.NewStereoImage(imageL, imageR, imageThR, zoomFact, stOffset);

                if (!IsHandleCreated)
                {
                    return; // Abort if form not yet opened...
                }
                // Run this on the UI thread...
                this.Invoke(new Action(() =>
                {
                    UpdateControls();
                }));
            }
        }

        /// <summary>
        /// Same hand-off as for the main container's stereo images, but UpdateControls is called
        /// directly on the raising thread.
        /// </summary>
        private void secAnnotationContainer_StereoImageUpdate(object sender, Image<Gray, Byte> imageL, Image<Gray, Byte> imageR,
            Image<Gray, Byte> imageThR, float zoomFact, float? stOffset)
        {
            StereoRoi sr = activeAnnotation as StereoRoi;
            if (sr != null)
            {
                sr.NewStereoImage(imageL, imageR, imageThR, zoomFact, stOffset);
                UpdateControls();
            }
        }

        /// <summary>
        /// Rebuilds the annotation combo from the container's names, skipping null and empty ones,
        /// and selects the given annotation by name. inActivate covers both the clearing and the
        /// reselection so the combo's handler does not activate anything. The annotation is then
        /// applied through the ActiveAnnotation setter.
        /// </summary>
        protected void UpdateAnnotationList(Annotation an)
        {
            inActivate = true;
            cbActiveAnnot.Items.Clear();
            cbActiveAnnot.SelectedIndex = -1;
            string[] names = _annotationContainer.AnnotationNames;
            if (names != null)
            {
                for (int i = 0; i < names.Length; i++)
                {
                    if (names[i] != null && names[i].Length != 0) // Only non-blank names
                        cbActiveAnnot.Items.Add(names[i]);
                }
            }
            if (an != null)
                cbActiveAnnot.SelectedItem = an.Name;
            inActivate = false;

            ActiveAnnotation = an;
        }

        /// <summary>
        /// Setting runs in a fixed order. A pending display-name change is first reported for the
        /// outgoing ROI. A TextAnnotation that is not also a DateTimeAnnotation is treated as no
        /// annotation. For a stereo ROI, the preview is emptied and recoloured to the ROI's line
        /// colour, under inSecRoiUpdate, before the secondary image is regenerated. Finally the ROI
        /// rectangles are logged and the layout is rebuilt.
        /// </summary>
        public Annotation ActiveAnnotation
        {
            get { return activeAnnotation; }
            set
            {
                if (activeAnnotation != null && activeAnnotation is Roi && _roiDispNameChanged)
                {
                    _annotationContainer.NotifyRoiDisplayNameChanged((Roi)activeAnnotation);
                }
                _roiDispNameChanged = false;

                activeAnnotation = value;
                if (activeAnnotation != null)
                {
                    TextAnnotation ta = activeAnnotation as TextAnnotation;
                    DateTimeAnnotation dta = activeAnnotation as DateTimeAnnotation;
                    if (ta != null && dta == null)
                        activeAnnotation = null;
                }
                if (activeAnnotation is Roi)
                {
                    if (activeAnnotation is StereoRoi)
                    {
                        inSecRoiUpdate = true;
                        if (_imageControlSecRoi != null)
                        {
                            _secAnnotationContainer.ActivateAnnotation((Annotation)null);
                            _imageControlSecRoi.ClearImage();
                            _imageControlSecRoi.ClearROIs();
                            List<Color> colors = new List<Color>();
                            colors.Add(activeAnnotation.LineColor);
                            _imageControlSecRoi.RoiColors = colors;
                        }
                        inSecRoiUpdate = false;

                        ((StereoRoi)activeAnnotation).UpdateSecondaryImage(true);
                    }
                    _annotationContainer.LogRoiRects((Roi)activeAnnotation, "RoiPropertiesDialog.ActiveAnnotation.Set");
                }
                UpdateControls();
            }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        /// <summary>
        /// Owner-draw for combo items that are Roi objects: it draws a square outline in the ROI's
        /// line colour, centred in the item bounds, with side min(width, height) - 4. For example,
        /// 120x20 bounds give a 16-pixel square centred at (60, 10) relative to the bounds. Items
        /// of any other type get only the background.
        /// </summary>
        private void CmbRois_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                object o = ((ComboBox)sender).Items[e.Index];
                if (o is Roi)
                {
                    Pen pen = new Pen(((Roi)o).LineColor, 2.0f);
                    RectangleF rect = e.Bounds;
                    float size = Math.Min(rect.Width, rect.Height) - 4;
                    float x = (rect.Left + rect.Right) / 2.0f;
                    float y = (rect.Top + rect.Bottom) / 2.0f;
                    RectangleF rect2 = new RectangleF(x - size / 2, y - size / 2, size, size);
                    e.Graphics.DrawRectangle(pen, Rectangle.Round(rect2));
                }
            }
        }

        /// <summary>
        /// Rebuilds the window for the active annotation. Every optional panel is hidden first. For
        /// a Roi, each panel that applies is placed at (0, y) and y grows by its height, so panels
        /// stack in the order coded here regardless of their designer positions. The form height
        /// then becomes 3 + bordersHeight + y. For example, with a 30-pixel frame and panels of 28,
        /// 28 and 32 pixels, y ends at 88 and Height is 121. For a non-ROI the panels stay hidden
        /// and the height is unchanged.
        /// </summary>
        private void UpdateControls()
        {
            inUpdate = true;

            SuspendLayout();

            Annotation an = activeAnnotation;
            Roi r = an as Roi;
            bool isRoi = (r != null);
            StereoRoi sr = an as StereoRoi;
            bool isStereo = (sr != null);

            pnlDispName.Visible = false;
            pnlRoiType.Visible = false;
            pnlRoiDist.Visible = false;
            pnlSegments.Visible = false;
            pnlRoiHide.Visible = false;
            pnlTransPath.Visible = false;
            pnlStereo.Visible = false;
            pnlAdvTools.Visible = false;
            pnlRoiFilter.Visible = false;
            pnlRoiFeat.Visible = false;
            pnlSecRoi.Visible = false;
            pnlRoiCalc.Visible = false;

            // Clear or set the form title

            if (_annotationContainer.ModalRoiStyle)
            {
                Text = string.Empty;
            }
            else
            {
                Text = (isRoi ? Properties.Resources.AnnotationPropertiesTitleROI : Properties.Resources.AnnotationPropertiesTitle);
                ControlBox = true;
            }

            int y = 0;
            if (isRoi)
            {
                // While acquisition ROIs are active, the type, segment and hide/highlight panels
                // are left out.
                bool serial = _annotationContainer.AcquisitionROIsActive;

                _lastLocY = -1;

                if (!_annotationContainer.ModalRoiStyle)
                {
                    if (_appSettingsShared != null && _appSettingsShared.ShowRoiNames)
                    {
                        pnlDispName.Visible = true;
                        pnlDispName.Location = new Point(0, y);
                        txtDispName.Text = r.DisplayName;
                        y += pnlDispName.Height;
                    }

                    if (!serial)
                    {
                        pnlRoiType.Visible = true;
                        pnlRoiType.Location = new Point(0, y);
                        lblRoiTypeVal.Text = r.RoiTypeString;
                        y += pnlRoiType.Height;
                    }

                    // The distance panel is offered only for unlocked ROIs.
                    if (!r.Locked)
                    {
                        pnlRoiDist.Visible = true;
                        pnlRoiDist.Location = new Point(0, y);
                        y += pnlRoiDist.Height;
                    }

                    if (!serial)
                    {
                        pnlSegments.Visible = true;
                        pnlSegments.Location = new Point(0, y);
                        y += pnlSegments.Height;
                        cbAutoDistance.Checked = r.DistanceDetection;

                        pnlRoiHide.Visible = true;
                        cbHighlight.Visible = true;
                        if (!r.Dynamic && (r.CalculationMode != enROICalculationMode.Serial))
                        {
                            cbRoiHidden.Visible = !r.Dynamic;
                            cbRoiLocked.Visible = false;
                        }
                        pnlRoiHide.Location = new Point(0, y);
                        y += pnlRoiHide.Height;

                        // The show-path option exists only for transient-mode ROIs; the same
                        // condition guards reading and writing ShowPath further down.
                        if (r.CalculationMode == enROICalculationMode.Transient)
                        {
                            pnlTransPath.Visible = true;
                            pnlTransPath.Location = new Point(0, y);
                            y += pnlTransPath.Height;
                            cbShowPath.Visible = true;
                        }
                    }
                }

                // For a stereo ROI, the right-image preview is shown only when a secondary ROI, a
                // current secondary image and a secondary offset all exist. The calculate button
                // is added only outside modal style.
                if (isStereo)
                {
                    pnlStereo.Visible = true;
                    pnlStereo.Location = new Point(0, y);
                    lblSecRoi.Text = _annotationContainer.ModalRoiStyle ? "Right Image Location" : "Right Image ROI:";
                    y += pnlStereo.Height;
                    lblAutoLocated.Visible = sr.AutoLocatedSecondaryRoi;
                    if (sr.SecondaryRoi != null)
                    {
                        sr.UpdateSecondaryImage(false);
                        if (sr.CurrentSecondaryImage != null)
                        {
                            if (sr.SecondaryOffset != null)
                            {
                                pnlSecRoi.Visible = true;
                                pnlSecRoi.Location = new Point(0, y);
                                y += pnlSecRoi.Height;

                                if (!_annotationContainer.ModalRoiStyle)
                                {
                                    pnlRoiCalc.Visible = true;
                                    pnlRoiCalc.Location = new Point(0, y);
                                    y += pnlRoiCalc.Height;
                                }

                                lblAutoLocated.Visible = sr.AutoLocatedSecondaryRoi;

                                // The preview viewport is centred on the secondary ROI. It is
                                // sized as the preview control's pixel size divided by the zoom,
                                // with the width capped at image width minus offset, and then
                                // shifted back inside the image. For example, an image of
                                // 1000x800, offset 100, a 400x300 control at zoom 0.5 and an ROI
                                // centred at (950, 100) give width 800 (cap 900) and height 600.
                                // x0 = 550 is pulled back to 200 and y0 = -200 is raised to 0,
                                // giving the viewport (200, 0, 800, 600).
                                int maxWidth, width, height;
                                int x0, y0;

                                maxWidth = (int)Math.Round((double)(sr.CurrentSecondaryImage.Width - (float)sr.SecondaryOffset));
                                width = (int)Math.Round(this._imageControlSecRoi.Width / sr.CurrentImageZoom);
                                height = (int)Math.Round(this._imageControlSecRoi.Height / sr.CurrentImageZoom);
                                if (width > maxWidth)
                                    width = maxWidth;
                                Rectangle rect = Rectangle.Round(sr.SecondaryRoi.ImageRectangle);

                                int cx = rect.X + rect.Width / 2;
                                int cy = rect.Y + rect.Height / 2;
                                x0 = cx - width / 2;

                                y0 = cy - height / 2;
                                if (x0 < 0)
                                {
                                    x0 = 0;
                                }
                                if (x0 + width > sr.CurrentSecondaryImage.Width)
                                {
                                    x0 = sr.CurrentSecondaryImage.Width - width;
                                }
                                if (y0 < 0)
                                {
                                    y0 = 0;
                                }
                                if (y0 + height > sr.CurrentSecondaryImage.Height)
                                {
                                    y0 = sr.CurrentSecondaryImage.Height - height;
                                }
                                _imageControlSecRoi.SubImageDisplay = new Rectangle(x0, y0, width, height);
                                _imageControlSecRoi.ForceZoomFactor(sr.CurrentImageZoom);
                                _imageControlSecRoi.SetImage(null, null, sr.CurrentSecondaryImage);
                            }
                        }
                        // The secondary ROI is put back into the preview only when it is empty,
                        // since NotifyAnnotationChanged and the ActiveAnnotation setter clear it.
                        // The guard keeps this addition from clearing the auto-located flag.
                        inSecRoiUpdate = true;
                        if (!_secAnnotationContainer.ROIsPresent)
                        {
                            _secAnnotationContainer.AddROI(sr.SecondaryRoi);
                        }
                        inSecRoiUpdate = false;
                    }
                }

                if (_touchUIMode)
                {
                    _pnlTouchPlacement.Visible = true;
                    _pnlTouchPlacement.Location = new Point(0, y);
                    y += _pnlTouchPlacement.Height;
                }

                // The advanced block is skipped while the ROI is still being created.
                if (showAdvanced && !an.Creating)
                {
                    pnlAdvTools.Visible = true;
                    pnlAdvTools.Location = new Point(0, y);
                    y += pnlAdvTools.Height;

                    if (!_annotationContainer.ModalRoiStyle)
                    {
                        cbPriSec.Visible = isStereo;

                        pnlRoiFilter.Visible = true;
                        pnlRoiFilter.Location = new Point(0, y);
                        y += pnlRoiFilter.Height;

                        pnlRoiFeat.Visible = true;
                        pnlRoiFeat.Location = new Point(0, y);
                        y += pnlRoiFeat.Height;
                    }

                    chkImageCoords.Visible = false;  // Don't allow showing image coordinates on these values, to help eliminate confusion.
                    showImageCoords = true;
                }
                else
                {
                    chkImageCoords.Visible = true;
                    cbPriSec.Visible = false;
                }
                // Height is set only after every stacked panel, including the touch and advanced
                // sections, has added its height to y.
                Height = 3 + bordersHeight + y;

                // The numeric fields edit the primary ROI, or the stereo secondary ROI when
                // cbPriSec is at index 1. Values are rounded to two places to match the editors'
                // two decimal places.
                if (showAdvanced && !r.Creating)
                {
                    nudLocX.Enabled = !readOnly && isRoi;
                    nudLocY.Enabled = !readOnly && isRoi;
                    nudWidth.Enabled = !readOnly && isRoi;
                    nudHeight.Enabled = !readOnly && isRoi;
                    nudLocX.Visible = isRoi;
                    nudLocY.Visible = isRoi;
                    nudWidth.Visible = isRoi;
                    nudHeight.Visible = isRoi;
                    lblCenter.Visible = isRoi;
                    lblSize.Visible = isRoi;
                    lblX.Visible = isRoi;
                    lblY.Visible = isRoi;
                    lblCenter.Text = Properties.Resources.AnnotationPropertyCenter;
                    lblSize.Text = Properties.Resources.AnnotationPropertySize;

                    Roi rActive = r;
                    if (isStereo && cbPriSec.SelectedIndex == 1)
                    {
                        rActive = sr.SecondaryRoi;
                    }

                    // Position source by mode. In image mode the stored image anchor is used, or
                    // the screen anchor is converted when there is no image anchor. In display
                    // mode the image anchor is converted when the screen anchor is empty, and the
                    // screen anchor is used directly otherwise.
                    if (showImageCoords)
                    {
                        if (rActive.AnchorImage == null)
                        {
                            PointF? pt = rActive.Container.TargetControl.DisplayToImage(rActive.AnchorScreen);
                            PointF ptt = (PointF)pt;
                            nudLocX.Value = (decimal)Math.Round(ptt.X, 2);
                            nudLocY.Value = (decimal)Math.Round(ptt.Y, 2);
                        }
                        else
                        {
                            nudLocX.Value = (decimal)Math.Round(rActive.AnchorImage.Value.X, 2);
                            nudLocY.Value = (decimal)Math.Round(rActive.AnchorImage.Value.Y, 2);
                        }
                    }
                    else if (rActive.AnchorScreen == PointF.Empty)
                    {
                        PointF? pt = rActive.Container.TargetControl.ImageToDisplay(rActive.AnchorImage.Value);
                        PointF ptt = (PointF)pt;
                        nudLocX.Value = (decimal)Math.Round(ptt.X, 2);
                        nudLocY.Value = (decimal)Math.Round(ptt.Y, 2);
                    }
                    else
                    {
                        nudLocX.Value = (decimal)rActive.AnchorScreen.X;
                        nudLocY.Value = (decimal)rActive.AnchorScreen.Y;
                    }

                    // In image mode the size is found by mapping the two screen corners to image
                    // space. For example, a screen anchor (200, 150) of size 40x20 gives corners
                    // (180, 140) and (220, 160); if the mapping doubles coordinates, the fields
                    // show 80 by 40.
                    if (showImageCoords)
                    {
                        PointF pt1 = new PointF(rActive.AnchorScreen.X - rActive.WidthScreen / 2, rActive.AnchorScreen.Y - rActive.HeightScreen / 2);
                        PointF pt2 = new PointF(rActive.AnchorScreen.X + rActive.WidthScreen / 2, rActive.AnchorScreen.Y + rActive.HeightScreen / 2);

                        PointF? p = rActive.Container.TargetControl.DisplayToImage(pt1);
                        PointF p1 = (PointF)p;
                        p = rActive.Container.TargetControl.DisplayToImage(pt2);
                        PointF p2 = (PointF)p;

                        float w = Math.Abs(p2.X - p1.X);
                        float h = Math.Abs(p2.Y - p1.Y);

                        nudWidth.Value = (decimal)Math.Round(w, 2);
                        nudHeight.Value = (decimal)Math.Round(h, 2);
                    }
                    else
                    {
                        nudWidth.Value = (decimal)Math.Round(rActive.WidthScreen, 2);
                        nudHeight.Value = (decimal)Math.Round(rActive.HeightScreen, 2);
                    }

                    // Disable editing of manual ROI positions if the ROI is locked or ROI dimensions are locked
                    lblCenter.Enabled = !rActive.LockAnchor && !rActive.LockPoints;
                    nudLocX.Enabled = !rActive.LockAnchor && !rActive.LockPoints;
                    nudLocY.Enabled = !rActive.LockAnchor && !rActive.LockPoints;
                    lblSize.Enabled = !rActive.LockPoints;
                    nudWidth.Enabled = !rActive.LockPoints;
                    nudHeight.Enabled = !rActive.LockPoints;

                    // The feature location shows N/A unless the ROI's calculation is current and
                    // it has a calculation container. A transient ROI uses the first feature point
                    // stored for the current frame, and only when that frame lies in an active
                    // segment. Any other ROI uses the standard anchor when StdCalcIndex is 0 or
                    // more. Values are converted to display coordinates unless image mode is on.
                    if (isRoi)
                    {
                        chkShowFeatLoc.Checked = _annotationContainer.ShowRoiFeatures;
                        txtFeatX.Text = "N/A";
                        txtFeatY.Text = "N/A";
                        if (!r.CalculationNeeded && r.CalculationContainer != null)
                        {
                            if (r.CalculationMode == enROICalculationMode.Transient)
                            {
                                uint? fInd = _annotationContainer.TargetControl.CurrentFrameIndex;
                                if (fInd != null)
                                {
                                    fInd = _annotationContainer.TargetControl.CurrentFrameIndex;
                                    uint f = (uint)fInd;
                                    int segInd;
                                    if (r.CalculationContainer.IsIndexInActiveSegment((int)f, out segInd))
                                    {
                                        PointF pt = r.CalculationContainer.TransFeatureLocs[(int)f][0];
                                        if (showImageCoords)
                                        {
                                            txtFeatX.Text = pt.X.ToString("f2");
                                            txtFeatY.Text = pt.Y.ToString("f2");
                                        }
                                        else
                                        {
                                            PointF? p = _annotationContainer.TargetControl.ImageToDisplay(pt);
                                            txtFeatX.Text = p.Value.X.ToString("f2");
                                            txtFeatY.Text = p.Value.Y.ToString("f2");
                                        }
                                    }
                                }
                            }
                            else if (r.CalculationContainer.StdCalcIndex >= 0)
                            {
                                float x = r.CalculationContainer.StdAnchorX;
                                float py = r.CalculationContainer.StdAnchorY;

                                if (showImageCoords)
                                {
                                    txtFeatX.Text = x.ToString("f2");
                                    txtFeatY.Text = py.ToString("f2");
                                }
                                else
                                {
                                    PointF pt = new PointF(x, py);
                                    PointF? p = _annotationContainer.TargetControl.ImageToDisplay(pt);
                                    txtFeatX.Text = p.Value.X.ToString("f2");
                                    txtFeatY.Text = p.Value.Y.ToString("f2");
                                }
                            }
                        }
                    }
                }

                // The distance list is rebuilt on every refresh with display strings in the
                // configured unit system. The selected item is the first whose location name
                // matches the ROI's, otherwise the first with equal distance and unit, otherwise
                // item 0. For example, items (n1, 10 m) and (n2, 5 m) with an ROI named n3 at 5 m
                // select n2. The selection handler ignores this because inUpdate is set.
                lblRoiDist.Enabled = false;
                cmbRoiDist.Enabled = false;
                cbRoiHidden.Enabled = false;
                cbRoiLocked.Enabled = cbRoiLocked.Visible;
                lblRoiDist.Enabled = true;
                cmbRoiDist.Enabled = true;
                cmbRoiDist.Items.Clear();
                cmbRoiDist.DisplayMember = "DisplayString";

                DistanceInfo[] dists;
                if (_annotationContainer.AvailableLocations(out dists))
                {
                    int selectionIndex = -1;
                    int altIndex = -1;
                    for (int i = 0; i < dists.Length; i++)
                    {
                        dists[i].SetDisplayString(_appSettingsShared.UnitSystem);
                        cmbRoiDist.Items.Add(dists[i]);
                        if (selectionIndex < 0)
                        {
                            if (r.DistanceName == dists[i].LocationName) // Only search for the display name
                            {
                                selectionIndex = i;
                            }
                        }
                        if (altIndex < 0)
                        {
                            if (r.Distance == dists[i].Distance && r.DistanceUnit == dists[i].DistanceUnit)
                            {
                                altIndex = i;
                            }
                        }
                    }
                    cmbRoiDist.SelectedIndex = (selectionIndex >= 0 ? selectionIndex : altIndex);
                    if (cmbRoiDist.SelectedIndex < 0 && dists.Length > 0)
                        cmbRoiDist.SelectedIndex = 0;
                }

                cbRoiLocked.Checked = r.Locked;
                cbRoiHidden.Checked = r.Hidden;
                cbRoiHidden.Enabled = !(r.CalculationMode == enROICalculationMode.Serial);
                cbHighlight.Checked = r.ShowHighlight;
                if (r.CalculationMode == enROICalculationMode.Transient)
                {
                    cbShowPath.Checked = r.ShowPath;
                }

                if (isStereo)
                {
                    lblAutoLocated.Visible = sr.AutoLocatedSecondaryRoi;
                }

                // The combo index is taken as the filter enum's integer value, and the change
                // handler casts it back, so the item order must follow the enum order.
                cmbRoiHpFilter.SelectedIndex = (int)r.HighPassFilter;

                // Recorded last, so ActiveAnnotationChanged and LocationChanged see the final
                // stacked height of this layout.
                _lastLocY = y;
            }

            ResumeLayout();

            inUpdate = false;
        }

        /// <summary>
        /// Applies the width field to the primary or secondary ROI, after snapshotting it. In image
        /// mode, a horizontal span of the new width around the image anchor is mapped to display
        /// space and its X extent becomes the width. For example, anchor (100, 50), width 30 and a
        /// half-scale mapping give the points 42.5 and 57.5, so the width is 15. The ROI is then
        /// finalised, notified as a resize, marked for recalculation and redisplayed.
        /// </summary>
        private void nudWidth_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Roi r = activeAnnotation as Roi;
            StereoRoi sr = activeAnnotation as StereoRoi;
            Roi rRoi = r;

            if (sr != null && cbPriSec.SelectedIndex == 1)
            {
                rRoi = sr.SecondaryRoi;
            }
            if (rRoi != null)
            {
                originalAnnotation = rRoi.Replicate();

                float width;
                if (showImageCoords)
                {
                    PointF pt1 = new PointF(rRoi.AnchorImage.Value.X - (float)nudWidth.Value / 2, rRoi.AnchorImage.Value.Y - rRoi.HeightImage / 2);
                    PointF pt2 = new PointF(rRoi.AnchorImage.Value.X + (float)nudWidth.Value / 2, rRoi.AnchorImage.Value.Y + rRoi.HeightImage / 2);

                    PointF? p = rRoi.Container.TargetControl.ImageToDisplay(pt1);
                    PointF p1 = (PointF)p;
                    p = rRoi.Container.TargetControl.ImageToDisplay(pt2);
                    PointF p2 = (PointF)p;

                    width = Math.Abs(p2.X - p1.X);
                }
                else
                {
                    width = (float)nudWidth.Value;
                }
                rRoi.Width = width;
                rRoi.Container.CompleteScreenAdjustment(rRoi);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ResizeAnnotation);
                rRoi.SetCalculationNeeded();
                UpdateControls();
            }
        }

        /// <summary>
        /// Vertical counterpart of nudWidth_ValueChanged: a vertical span of the new height around
        /// the image anchor is mapped to display space and its Y extent becomes the ROI height.
        /// </summary>
        private void nudHeight_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Roi r = activeAnnotation as Roi;
            StereoRoi sr = activeAnnotation as StereoRoi;
            Roi rRoi = r;

            if (sr != null && cbPriSec.SelectedIndex == 1)
            {
                rRoi = sr.SecondaryRoi;
            }
            if (rRoi != null)
            {
                originalAnnotation = rRoi.Replicate();
                float height;

                if (showImageCoords)
                {
                    PointF pt1 = new PointF(rRoi.AnchorImage.Value.X - rRoi.WidthImage / 2, rRoi.AnchorImage.Value.Y - (float)nudHeight.Value / 2);
                    PointF pt2 = new PointF(rRoi.AnchorImage.Value.X + rRoi.WidthImage / 2, rRoi.AnchorImage.Value.Y + (float)nudHeight.Value / 2);

                    PointF? p = rRoi.Container.TargetControl.ImageToDisplay(pt1);
                    PointF p1 = (PointF)p;
                    p = rRoi.Container.TargetControl.ImageToDisplay(pt2);
                    PointF p2 = (PointF)p;

                    height = Math.Abs(p2.Y - p1.Y);
                }
                else
                {
                    height = (float)nudHeight.Value;
                }

                rRoi.Height = height;
                rRoi.Container.CompleteScreenAdjustment(rRoi);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ResizeAnnotation);
                rRoi.SetCalculationNeeded();
                UpdateControls();
            }
        }

        private void rtbText_TextChanged(object sender, EventArgs e)
        {
            HandleTextChanged((RichTextBox)sender);
        }

        /// <summary>
        /// Copies the rich text box lines into the active text annotation and notifies a change.
        /// _userTextEntry is raised only for the duration of that notification.
        /// </summary>
        private void HandleTextChanged(RichTextBox rtb)
        {
            if (inUpdate)
                return;

            TextAnnotation ta = activeAnnotation as TextAnnotation;
            if (ta != null)
            {
                originalAnnotation = ta.Replicate();
                _userTextEntry = true;
                ta.Lines = rtb.Lines;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                _userTextEntry = false;
            }
        }

        /// <summary>
        /// Image mode combines the new X with the ROI's current image Y and converts that point to
        /// a screen anchor. Display mode replaces only the screen X. Either way, the move is
        /// finalised in the container before notification, so listeners see the adjusted geometry.
        /// </summary>
        private void nudLocX_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Roi r = activeAnnotation as Roi;
            StereoRoi sr = activeAnnotation as StereoRoi;
            Roi rRoi = r;

            if (sr != null && cbPriSec.SelectedIndex == 1)
            {
                rRoi = sr.SecondaryRoi;
            }
            if (rRoi != null)
            {
                originalAnnotation = rRoi.Replicate();

                if (showImageCoords)
                {
                    PointF p_image = new PointF((float)nudLocX.Value, rRoi.AnchorImage.Value.Y);
                    rRoi.AnchorScreen = (PointF)_annotationContainer.TargetControl.ImageToDisplay(p_image);
                }
                else
                {
                    rRoi.AnchorScreen = new PointF((float)nudLocX.Value, rRoi.AnchorScreen.Y);
                }
                _annotationContainer.CompleteScreenAdjustment(rRoi);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);

                rRoi.SetCalculationNeeded();
                UpdateControls();
            }
        }

        /// <summary>
        /// Y counterpart of nudLocX_ValueChanged, keeping the current X.
        /// </summary>
        private void nudLocY_ValueChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Roi r = activeAnnotation as Roi;
            StereoRoi sr = activeAnnotation as StereoRoi;
            Roi rRoi = r;

            if (sr != null && cbPriSec.SelectedIndex == 1)
            {
                rRoi = sr.SecondaryRoi;
            }
            if (rRoi != null)
            {
                originalAnnotation = rRoi.Replicate();

                if (showImageCoords)
                {
                    PointF p_image = new PointF(rRoi.AnchorImage.Value.X, (float)nudLocY.Value);
                    rRoi.AnchorScreen = (PointF)_annotationContainer.TargetControl.ImageToDisplay(p_image);
                }
                else
                {
                    rRoi.AnchorScreen = new PointF(rRoi.AnchorScreen.X, (float)nudLocY.Value);
                }
                _annotationContainer.CompleteScreenAdjustment(rRoi);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);

                rRoi.SetCalculationNeeded();
                UpdateControls();
            }
        }

        /// <summary>
        /// Central propagation of any edit. Plot resizes and ROI rescales get their specific
        /// follow-ups. For ROI changes, moves and resizes, the current image rectangle is stored as
        /// PrevImageRect. With distance detection on, the segmented object that best intersects the
        /// ROI supplies its name and distance (in the ROI's unit). If none is found and the current
        /// distance is not among the available locations, the container's active distance is used.
        /// Stereo ROIs then relocate or resize their secondary ROI, and finally the container and
        /// target control are told, with the pre-edit snapshot.
        /// </summary>
        protected void NotifyAnnotationChanged(ObjectAction.ObjectActionType type)
        {
            if (activeAnnotation is PlotAnnotation && type == ObjectAction.ObjectActionType.ResizeAnnotation)
            {
                ((PlotAnnotation)activeAnnotation).AdjustPlotSize(true);
            }

            if (type == ObjectAction.ObjectActionType.RescaleROI)
            {
                _annotationContainer.NotifyRoiDataRescaled();
            }

            if (activeAnnotation is Roi)
            {
                if (type == ObjectAction.ObjectActionType.ChangeAnnotation || type == ObjectAction.ObjectActionType.MoveAnnotation ||
                    type == ObjectAction.ObjectActionType.ResizeAnnotation)
                {
                    if (type != ObjectAction.ObjectActionType.ChangeAnnotation)
                    {
                        Trace.WriteLine("hmm");
                    }
                    Roi rActive = (Roi)activeAnnotation;
                    rActive.PrevImageRect = rActive.ImageRectangle;

                    if (rActive.DistanceDetection == true) //Immediate Query setting
                    {
                        (bool ok, SegmentedObject obj) = SegmentedObjectManager.Instance.BestIntersection(rActive.ImageRectangle);
                        if (ok && obj != null)
                        {
                            DistanceInfo distInfo = new DistanceInfo(obj.Name, obj.Distance, rActive.DistanceUnit);
                            rActive.UpdateDistanceInfo(distInfo);
                        }
                        else if (!IsRoiDistanceValid(rActive))
                        {
                            rActive.UpdateDistanceInfo(_annotationContainer.GetActiveDistanceInfo());
                        }
                    }
                }
            }

            // An auto-located secondary ROI is recomputed; a user-placed one keeps its position
            // and only follows the size. The preview is emptied in both cases so UpdateControls
            // re-adds the current secondary ROI.
            if (activeAnnotation is StereoRoi)
            {
                if (((StereoRoi)activeAnnotation).AutoLocatedSecondaryRoi)
                {
                    ((StereoRoi)activeAnnotation).UpdateSecondaryROI();

                    inSecRoiUpdate = true;
                    if (_imageControlSecRoi != null)
                    {
                        _imageControlSecRoi.ClearROIs();
                    }
                    inSecRoiUpdate = false;

                }
                else
                {
                    ((StereoRoi)activeAnnotation).UpdateSecondaryROISize();

                    inSecRoiUpdate = true;
                    if (_imageControlSecRoi != null)
                    {
                        _imageControlSecRoi.ClearROIs();
                    }
                    inSecRoiUpdate = false;
                }
            }


            _annotationContainer.AnnotationPropertiesChanged();
            if (_targetControl != null)
                _targetControl.AnnotationPropertiesChanged(this, type, activeAnnotation, originalAnnotation);

            UpdateControls();
        }

        /// <summary>
        /// True only when one available location matches the ROI on all three of distance, location
        /// name and unit; a match on value alone is not enough.
        /// </summary>
        protected bool IsRoiDistanceValid(Roi r)
        {
            DistanceInfo[] dists;
            _annotationContainer.AvailableLocations(out dists);
            foreach (DistanceInfo d in dists)
            {
                if (r.Distance == d.Distance && r.DistanceName == d.LocationName && r.DistanceUnit == d.DistanceUnit)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Persists the window position into the preferences, except when it is the container's
        /// off-screen parking point, so a parked window never becomes the saved position.
        /// </summary>
        protected override void OnResizeEnd(EventArgs e)
        {
            if (_prefs != null)
            {
                if (Location != _annotationContainer.PointOffScreen && Location != _prefs.DialogLocation)
                    _prefs.DialogLocation = Location;
            }

            base.OnResizeEnd(e);
        }

        protected override void OnMove(EventArgs e)
        {
            if (_prefs != null)
            {
                if (Location != _annotationContainer.PointOffScreen && Location != _prefs.DialogLocation)
                    _prefs.DialogLocation = Location;
            }

            base.OnMove(e);
        }

        /// <summary>
        /// For callers that changed the active annotation from outside: the screen adjustment is
        /// completed and the change is propagated as a ChangeAnnotation. Nothing happens when no
        /// annotation is active.
        /// </summary>
        public void ExternValueChanged()
        {
            if (activeAnnotation != null)
            {
                _annotationContainer.CompleteScreenAdjustment(activeAnnotation);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// A user choice in the combo activates that annotation in the container, by name or as
        /// none. The container's ActiveAnnotationChanged event then brings the choice back into the
        /// dialog.
        /// </summary>
        private void cbActiveAnnot_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!inActivate)
            {
                if (cbActiveAnnot.SelectedIndex == -1)
                {
                    _annotationContainer.ActivateAnnotation((Annotation)null);
                }
                else
                {
                    _annotationContainer.ActivateAnnotation((string)cbActiveAnnot.SelectedItem);
                }
            }
        }

        /// <summary>
        /// Application exit closes normally. A user close is cancelled up front, so every early
        /// return keeps the window open. Preferences are saved first. An invalid or duplicate
        /// display name shows a warning and returns focus to the name box. An invalid ROI (or
        /// invalid stereo pair) is removed unless it is flagged to be kept, in which case the
        /// window stays open for correction. Otherwise the window hides and the container loses its
        /// active annotation.
        /// </summary>
        private void RoiPropertiesDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return;
            if (e.CloseReason == CloseReason.UserClosing)
            {
                if (_prefs != null)
                    _prefs.Save();
                e.Cancel = true;

                Roi roi = activeAnnotation as Roi;
                if (roi != null)
                {
                    AnnotationContainer.enRoiDispNameState dispState = _annotationContainer.ValidateRoiDisplayName(roi);

                    if (dispState == AnnotationContainer.enRoiDispNameState.Invalid)
                    {
                        MessageBox.Show(@"The specified name is not valid", "Invalid ROI Name", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        txtDispName.Focus();
                        return;
                    }

                    if (dispState == AnnotationContainer.enRoiDispNameState.Duplicate)
                    {
                        MessageBox.Show(@"The specified name is not unique", "Duplicate ROI Name", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        txtDispName.Focus();
                        return;
                    }
                }

                StereoRoi sr = activeAnnotation as StereoRoi;
                if (sr != null)
                {
                    if (!sr.IsValid(true) || sr.SecondaryRoi == null || !sr.SecondaryRoi.IsValid(true))
                    {
                        if (!sr.KeepInvalidAnnotation && (sr.SecondaryRoi == null || !sr.SecondaryRoi.KeepInvalidAnnotation))
                            _annotationContainer.RemoveAnnotation(sr, true);
                        else
                            return; //If we're keeping the ROI don't close the window, keep it visible so the user can edit
                    }
                }
                else
                {
                    if (roi != null && !roi.IsValid(true))
                    {
                        if (!roi.KeepInvalidAnnotation)
                            _annotationContainer.RemoveAnnotation(roi, true);
                        else
                            return; //If we're keeping the ROI don't close the window, keep it visible so the user can edit
                    }
                }

                _annotationContainer.LogRoiRects(roi, "RoiPropertiesDialog_FormClosing");
                Hide();
                _annotationContainer.ActivateAnnotation((Annotation)null);
            }
        }

        /// <summary>
        /// Makes the target's form the owner and clears the designer's TopMost. The frame height is
        /// measured once so UpdateControls can size the form. The position comes from the saved
        /// preference, then from the target's top-right corner shifted left by the window width,
        /// then from the current location. Each is passed through DisplayPosition.VerifyPosition
        /// with the window size. For example, a top-right of (1200, 100) and width 300 give (900,
        /// 100).
        /// </summary>
        private void RoiPropertiesDialog_Load(object sender, EventArgs e)
        {
            Owner = _targetControl.ParentForm;
            TopMost = false;

            _annotationContainer.AssocImageControl.CheckParentForm();
            if (bordersHeight == 0)
            {
                bordersHeight = Height - ClientRectangle.Height;
                UpdateControls();
            }
            if (!_prefs.DialogLocation.IsEmpty && Location != _prefs.DialogLocation)
            {
                Location = DisplayPosition.VerifyPosition(_prefs.DialogLocation, new Size(Width, Height));
            }
            else if (Location.IsEmpty)
            {
                Point pos = _targetControl.TargetTopRight;
                pos.Offset(-Width, 0);
                Location = DisplayPosition.VerifyPosition(pos, new Size(Width, Height));
            }
            else
            {
                Point pos = DisplayPosition.VerifyPosition(Location, new Size(Width, Height));
                if (pos != Location)
                {
                    Location = pos;
                }
            }
            _lastVisLoc = Location;
        }

        /// <summary>
        /// Follows ContainsFocus down from the top-level control that holds focus to the deepest
        /// descendant that still holds it. The search stops when no child contains focus. Text
        /// boxes, rich text boxes and up/down editors count as text focus, so the keyboard
        /// shortcuts leave them alone.
        /// </summary>
        protected void CheckFocus(out Control focusedControl, out bool focusedText)
        {
            focusedControl = null;
            focusedText = false;
            for (int ci = 0; ci < Controls.Count; ci++)
            {
                Control ctl = Controls[ci];
                if (ctl.ContainsFocus)
                {
                    while (ctl.Controls.Count > 0)
                    {
                        Control parent = ctl;
                        for (int ci2 = 0; ci2 < ctl.Controls.Count; ci2++)
                        {
                            Control ctl2 = ctl.Controls[ci2];
                            if (ctl2.ContainsFocus)
                            {
                                ctl = ctl2;
                                break;
                            }
                        }
                        if (ctl == parent) break;
                    }
                    focusedControl = ctl;
                    break;
                }
            }
            if (focusedControl != null)
            {
                if (focusedControl is TextBox || focusedControl is RichTextBox || focusedControl is UpDownBase)
                {
                    focusedText = true;
                }
            }
        }

        /// <summary>
        /// With KeyPreview on, the form sees keys first. Delete outside text editing removes the
        /// active annotation. Locked ROIs are ignored, the preview beeps instead, and ROIs need a
        /// Yes to the prompt, worded for measurement locations in modal style. Other annotations go
        /// without asking. Arrows nudge, Shift+Alt+F or B changes the z-order, and a plain H
        /// toggles the hidden box, whose handler applies the change.
        /// </summary>
        public void RoiPropertiesDialog_KeyDown(object sender, KeyEventArgs e)
        {
            Control focusedControl;
            bool focusedText;
            CheckFocus(out focusedControl, out focusedText);

            if (!focusedText && e.KeyCode == Keys.Delete && activeAnnotation != null)
            {
                if (activeAnnotation is Roi)
                {
                    if (((Roi)activeAnnotation).Locked)
                        return;

                    if (focusedControl.Parent.Name == "ImageControlSecRoi")  // Don't allow deleting of stereo ROIs with the displayed image to the right
                    {
                        System.Media.SystemSounds.Beep.Play();
                        e.Handled = true;
                        return;
                    }

                    string sAskTitle = Properties.Resources.RoiDeletePromptCaption;
                    string sAskMsg = Properties.Resources.RoiDeleteSelectedPrompt;
                    if (_annotationContainer.ModalRoiStyle)
                    {
                        sAskTitle = Properties.Resources.MeasLocDeletePromptCaption;
                        sAskMsg = Properties.Resources.MeasLocDeleteSelectedPrompt;
                    }
                    
                    // After a confirmed removal, the zoom-pan parent (when the container has one)
                    // refreshes its ROI data. The notification below runs whether or not the user
                    // answered Yes.
                    if (MessageBox.Show(Owner, sAskMsg, sAskTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        _annotationContainer.RemoveROI((Roi)activeAnnotation, true);

                        ImageZoomPan tp = _annotationContainer.Parent as ImageZoomPan;
                        if (tp != null)
                            tp.UpdateRoiData();
                    }
                }
                else
                {
                    _annotationContainer.RemoveAnnotation(activeAnnotation, true);
                }
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                e.Handled = true;
            }
            if (!focusedText && activeAnnotation != null)
            {
                if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
                {
                    NudgeAnnotation(e.KeyCode);
                    e.Handled = true;
                }
            }
            if (e.Modifiers == (Keys.Shift | Keys.Alt) && activeAnnotation != null)
            {
                if (e.KeyCode == Keys.F)
                {
                    _annotationContainer.BringAnnotationToFront(activeAnnotation);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
                else if (e.KeyCode == Keys.B)
                {
                    _annotationContainer.SendAnnotationToBack(activeAnnotation);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
            }
            if (!focusedText && e.Modifiers == Keys.None && e.KeyCode == Keys.H && activeAnnotation is Roi)
            {
                cbRoiHidden.Checked = !cbRoiHidden.Checked;
            }
        }

        /// <summary>
        /// Tells the container whether ROI editing is active. Segmented objects end up shown only
        /// while the window is visible and the show-objects box is checked, because the last call
        /// decides.
        /// </summary>
        private void RoiPropertiesDialog_VisibleChanged(object sender, EventArgs e)
        {
            _annotationContainer.RoiPropsEditActive = Visible;
            ShowSegmentedObjects(Visible);
            ShowSegmentedObjects(cbShowObjects.Checked && Visible);
        }

        /// <summary>
        /// Has an effect only when the container's parent is an ImageZoomPan; otherwise nothing
        /// changes.
        /// </summary>
        public void ShowSegmentedObjects(bool yes)
        {
            if (_annotationContainer?.Parent is ImageZoomPan tp)
            {
                tp.AllowSegmentedObjects = yes;
            }
        }

        /// <summary>
        /// A user pick that differs from the ROI's current distance creates a calculation container
        /// if needed, applies the location and unit, and turns off automatic distance detection, so
        /// the manual choice is not overwritten by the next edit. It is then propagated as a
        /// rescale.
        /// </summary>
        private void cmbRoiDist_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Roi r = activeAnnotation as Roi;
            if (r != null && cmbRoiDist.SelectedItem != null)
            {
                DistanceInfo di = (DistanceInfo)cmbRoiDist.SelectedItem;
                if (!r.IsSameDistance(di))
                {
                    if (r.CalculationContainer == null)
                    {
                        r.CalculationContainer = new ROICalcContainer(r);
                    }
                    r.SetDistanceInfo(di); // Location and unit
                    r.DistanceDetection = false;
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.RescaleROI);

                }
            }
        }

        private void cbRoiLocked_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;
            Roi r = activeAnnotation as Roi;
            if (r != null)
            {
                r.Locked = cbRoiLocked.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        private void cbRoiHidden_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;
            Roi r = activeAnnotation as Roi;
            if (r != null)
            {
                r.Hidden = cbRoiHidden.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// One box drives both highlight and shadow, and the choice is also stored as the default
        /// highlight preference.
        /// </summary>
        private void cbHighlight_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;
            Roi r = activeAnnotation as Roi;
            if (r != null)
            {
                r.ShowHighlight = cbHighlight.Checked;
                r.ShowShadow = cbHighlight.Checked;
                _prefs.DefaultHighlightRoi = cbHighlight.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        private void cbShowObjects_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;
            if (activeAnnotation is Roi r)
            {
                ShowSegmentedObjects(cbShowObjects.Checked);
            }
        }

        private void cbShowPath_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;
            Roi r = activeAnnotation as Roi;
            if (r != null && r.CalculationMode == enROICalculationMode.Transient)
            {
                r.ShowPath = cbShowPath.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Arrow keys are normally used for focus navigation before KeyDown runs. They are caught
        /// here so that, outside text editing, they nudge the active annotation; returning true
        /// stops further processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            Control focusedControl;
            bool focusedText;
            CheckFocus(out focusedControl, out focusedText);

            if (!focusedText && activeAnnotation != null)
            {
                switch (keyData)
                {
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Up:
                    case Keys.Down:
                        NudgeAnnotation(keyData);
                        return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The nudge helper is created on first use with DoNudgeAnnotation as its callback. Key
        /// hits and the completion call in DoNudgeAnnotation both lock the helper, because the
        /// callback marshals its UI work with Invoke and so can run off the UI thread.
        /// </summary>
        protected void NudgeAnnotation(Keys keyData)
        {
            if (_nudgeHelper == null)
            {
                _nudgeHelper = new ArrowNudgeHelper(_logger, DoNudgeAnnotation);
            }
            lock (_nudgeHelper)
            {
                _nudgeHelper.NudgeKeyHit(keyData);
            }
        }

        /// <summary>
        /// Maps a display point to image pixels. It rejects a point with no mapping, a negative
        /// coordinate, or a coordinate beyond the image size; the edge itself counts as inside. For
        /// example, in a 640x480 image, (640, 10) passes and (640.5, 10) fails.
        /// </summary>
        protected bool IsValidImagePoint(PointF ptDsp)
        {
            PointF? ptPixF = _targetControl.DisplayToImage(ptDsp);
            if (ptPixF == null)
                return false;
            PointF ptPix = (PointF)ptPixF;
            if (ptPix.X < 0 || ptPix.Y < 0)
                return false;
            SizeF szImage = (SizeF)_targetControl.ImageSize;
            if (ptPix.X > szImage.Width || ptPix.Y > szImage.Height)
                return false;
            return true;
        }

        /// <summary>
        /// The test point is the average vertex of a polygon or polyline, otherwise the anchor. The
        /// move happens only if that point shifted by (dx, dy) stays inside the image. The anchor
        /// and every vertex then move by the same delta, so (100, 100) with dx = 1 becomes (101,
        /// 100). The ROI is marked volatile and the change is notified on the UI thread. Exceptions
        /// are swallowed, and completion is always reported to the helper.
        /// </summary>
        private void DoNudgeAnnotation(float dx, float dy)
        {
            try
            {
                PolygonAnnotation pr = activeAnnotation as PolygonAnnotation;
                PolylineAnnotation pl = activeAnnotation as PolylineAnnotation;
                PointF ptTest;
                if (pr != null)
                {
                    ptTest = pr.AveragePointScreen;
                }
                else if (pl != null)
                {
                    ptTest = pl.AveragePointScreen;
                }
                else
                {
                    ptTest = activeAnnotation.AnchorScreen;
                }
                PointF ptTest2 = new PointF(ptTest.X + dx, ptTest.Y + dy);
                if (IsValidImagePoint(ptTest2))
                {
                    ptTest = new PointF(activeAnnotation.AnchorScreen.X + dx, activeAnnotation.AnchorScreen.Y + dy);
                    originalAnnotation = activeAnnotation.Replicate();
                    activeAnnotation.AnchorScreen = ptTest;
                    if (pr != null)
                    {
                        for (int i = 0; i < pr.PointsScreen.Length; i++)
                        {
                            pr.PointsScreen[i] = new PointF(pr.PointsScreen[i].X + dx, pr.PointsScreen[i].Y + dy);
                        }
                    }
                    if (pl != null)
                    {
                        for (int i = 0; i < pl.PointsScreen.Length; i++)
                        {
                            pl.PointsScreen[i] = new PointF(pl.PointsScreen[i].X + dx, pl.PointsScreen[i].Y + dy);
                        }
                    }
                    _annotationContainer.CompleteScreenAdjustment(activeAnnotation);

                    this.Invoke(new Action(() =>
                    {
                        if (activeAnnotation.IsROI)
                            ((Roi)activeAnnotation).Volatile = true;
                        NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                    }));
                }
            }
            catch (Exception) { }
            lock (_nudgeHelper)
            {
                _nudgeHelper.DoNudgeComplete();
            }
        }

        /// <summary>
        /// Switches the coordinate mode, redisplays the numeric fields in the new units, and passes
        /// the mode to the polygon points popup when it exists.
        /// </summary>
        private void chkImageCoords_CheckedChanged(object sender, EventArgs e)
        {
            showImageCoords = chkImageCoords.Checked;
            UpdateControls();
            if (_ptsPopup != null)
            {
                _ptsPopup.ShowImageCoordinates = showImageCoords;
            }
        }

        /// <summary>
        /// Replaces the shared settings, which govern whether the name panel shows and the unit
        /// system of the distance list, and rebuilds the layout with them.
        /// </summary>
        public void SetSharedPreferences(AppSettingsShared appSettingsShared)
        {
            _appSettingsShared = appSettingsShared;
            UpdateControls();
        }

        /// <summary>
        /// The distance list is rebuilt by UpdateControls, so a full refresh picks up changed
        /// locations.
        /// </summary>
        public void UpdateRoiDistances()
        {
            UpdateControls();
        }

        /// <summary>
        /// Writes the feature-marker setting to both the main and the preview containers, and only
        /// when it differs, keeping the two in step.
        /// </summary>
        private void chkShowFeatLoc_CheckedChanged(object sender, EventArgs e)
        {
            if (_annotationContainer.ShowRoiFeatures != chkShowFeatLoc.Checked)
            {
                _annotationContainer.ShowRoiFeatures = chkShowFeatLoc.Checked;
                _secAnnotationContainer.ShowRoiFeatures = chkShowFeatLoc.Checked;
            }
        }

        /// <summary>
        /// Delete is marked handled inside the distance combo, and every typed character is
        /// swallowed, so typing cannot jump the selection.
        /// </summary>
        private void combo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                e.Handled = true;
        }

        private void combo_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        private void RoiPropertiesDialog_Move(object sender, EventArgs e)
        {
            _annotationContainer.PropertiesDialogMove(this);
        }

        private void lblRoiTypeVal_MouseClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Choosing the primary or secondary ROI activates it in its own container only if that
        /// container has no active ROI. The layout is then refreshed so the numeric fields show the
        /// chosen ROI.
        /// </summary>
        private void cbPriSec_SelectedIndexChanged(object sender, EventArgs e)
        {
            Roi r = activeAnnotation as Roi;
            StereoRoi sr = activeAnnotation as StereoRoi;
            Roi rRoi = r;

            if (sr != null && cbPriSec.SelectedIndex == 1)
            {
                rRoi = sr.SecondaryRoi;
            }
            if (rRoi != null)
            {
                if (rRoi.Container.GetActiveROI() == null)
                {
                    rRoi.Container.ActivateAnnotation(rRoi);
                }
            }

            UpdateControls();
        }

        /// <summary>
        /// Only real, visible positions are remembered: the parking point and positions taken while
        /// the last layout was empty are ignored.
        /// </summary>
        private void RoiPropertiesDialog_LocationChanged(object sender, EventArgs e)
        {
            if (Location != _annotationContainer.PointOffScreen && _lastLocY > 0)
            {
                _lastVisLoc = Location;
            }
        }

        /// <summary>
        /// The filter enum is set from the selected index and propagated as an ROI change.
        /// </summary>
        private void cmbRoiHpFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;
            Roi r = activeAnnotation as Roi;
            if (r != null && cmbRoiHpFilter.SelectedItem != null)
            {
                r.HighPassFilter = (enHighPassFilter)cmbRoiHpFilter.SelectedIndex;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeROI);
            }

        }

        /// <summary>
        /// Touch layout: a 500-pixel-wide window, a 14.25 pt font and 50-pixel rows for the name,
        /// type, distance, segment and hide panels. The touch panel is placed before the advanced
        /// panel and the advanced panel before the feature panel. UpdateControls later re-stacks
        /// the panels it shows, so these positions mainly fix sizes and inner layouts.
        /// </summary>
        private void SetupForTouch()
        {
            SuspendLayout();

            // Display name now uses 50 pixels

            int xbase = 480;

            Width = 500;
            Font fnt2 = new Font("Segoe UI", 14.25f);

            int y = 1030;
            pnlDispName.Location = new System.Drawing.Point(0, y);
            pnlDispName.Size = new System.Drawing.Size(xbase, 50);

            lblDispName.Font = fnt2;
            lblDispName.Location = new Point(21, 6);
            lblDispName.Size = new Size(51, 25);

            txtDispName.Font = fnt2;
            txtDispName.Location = new Point(84, 6);
            txtDispName.Size = new Size(174, 25);

            y += 51;

            pnlRoiType.Location = new System.Drawing.Point(0, y);
            pnlRoiType.Size = new System.Drawing.Size(xbase, 50);

            lblRoiType.Font = fnt2;
            lblRoiType.Location = new Point(21, 6);
            lblRoiType.Size = new Size(51, 25);

            lblRoiTypeVal.Font = fnt2;
            lblRoiTypeVal.Location = new Point(84, 6);
            lblRoiTypeVal.Size = new Size(174, 25);

            pnlRoiDist.Location = new Point(0, y);
            pnlRoiDist.Size = new Size(xbase, 50);

            lblRoiDist.Font = fnt2;
            lblRoiDist.Location = new Point(20, 8);
            lblRoiDist.Size = new Size(84, 25);

            cmbRoiDist.Font = fnt2;
            cmbRoiDist.Location = new Point(150, 5);
            cmbRoiDist.Size = new Size(322, 33);

            pnlSegments.Size = new Size(xbase, 50);

            cbShowObjects.Font = fnt2;
            cbShowObjects.Size = new Size(150, 28);
            cbShowObjects.Location = new Point(165, 5);

            pnlRoiHide.Location = new Point(0, y + 2);
            pnlRoiHide.Size = new Size(xbase, 50);

            cbRoiHidden.Font = fnt2;
            cbRoiHidden.Location = new Point(29,5);
            cbRoiHidden.Size = new Size(140, 28);

            cbHighlight.Font = fnt2;
            cbHighlight.Location = new Point(169, 5);
            cbHighlight.Size = new Size(140, 28);

            cbRoiLocked.Font = fnt2;
            cbRoiLocked.Location = Point.Add(cbHighlight.Location, new Size(140, 0));
            cbRoiLocked.Size = new Size(140, 28);

            y += 51;

            pnlTransPath.Location = new Point(0, 1234);
            pnlTransPath.Size = new Size(xbase, 50);

            cbShowPath.Font = fnt2;
            cbShowPath.Location = new Point(27, 3);
            cbShowPath.Size = new Size(196, 44);

            y += 81;

            _pnlTouchPlacement.Location = new Point(0, y);

            pnlAdvTools.Location = new Point(0, _pnlTouchPlacement.Bottom);

            pnlRoiFeat.Location = new Point(0, pnlAdvTools.Bottom);

            ResumeLayout(false);
        }

        /// <summary>
        /// Touch buttons step the selected ROI by one image pixel. Moves offset the image anchor
        /// and convert it to a screen anchor. Width and height grow by one, or shrink by one only
        /// if the result stays at or above MinimumSizeImage; for example, a width of 10 with a
        /// minimum of 10 stays 10. The new size is converted to display units through a span around
        /// the anchor, and an unknown action throws.
        /// </summary>
        private void _pnlTouchPlacement_PlacementChangeRequest(object sender, PlacementAction action)
        {
            Roi r = activeAnnotation as Roi;
            StereoRoi sr = activeAnnotation as StereoRoi;
            Roi rRoi = r;

            if (sr != null && cbPriSec.SelectedIndex == 1)
            {
                rRoi = sr.SecondaryRoi;
            }
            if (rRoi != null)
            {
                originalAnnotation = rRoi.Replicate();

                PointF ptNew = PointF.Empty;
                if (action == PlacementAction.MoveUp || action == PlacementAction.MoveDown || action == PlacementAction.MoveLeft || action == PlacementAction.MoveRight)
                {
                    PointF pt = rRoi.AnchorImage.Value;
                    switch (action)
                    {
                        case PlacementAction.MoveUp:
                            ptNew = pt.Offset(0, -1);
                            break;
                        case PlacementAction.MoveDown:
                            ptNew = pt.Offset(0, 1);
                            break;
                        case PlacementAction.MoveLeft:
                            ptNew = pt.Offset(-1, 0);
                            break;
                        case PlacementAction.MoveRight:
                            ptNew = pt.Offset(1, 0);
                            break;
                    }
                    rRoi.AnchorScreen = (PointF)_annotationContainer.TargetControl.ImageToDisplay(ptNew);
                }
                else if (action == PlacementAction.WidthPlus || action == PlacementAction.WidthMinus)
                {
                    float newWidth = rRoi.WidthImage;
                    switch (action)
                    {
                        case PlacementAction.WidthPlus:
                            newWidth++;
                            break;
                        case PlacementAction.WidthMinus:
                            if (newWidth - 1 >= rRoi.MinimumSizeImage)
                            {
                                newWidth--;
                            }
                            break;
                    }
                    PointF pt1 = new PointF(rRoi.AnchorImage.Value.X - newWidth / 2, rRoi.AnchorImage.Value.Y - rRoi.HeightImage / 2);
                    PointF pt2 = new PointF(rRoi.AnchorImage.Value.X + newWidth / 2, rRoi.AnchorImage.Value.Y + rRoi.HeightImage / 2);

                    PointF? p = rRoi.Container.TargetControl.ImageToDisplay(pt1);
                    PointF p1 = (PointF)p;
                    p = rRoi.Container.TargetControl.ImageToDisplay(pt2);
                    PointF p2 = (PointF)p;

                    rRoi.Width = Math.Abs(p2.X - p1.X);
                }
                else if (action == PlacementAction.HeightPlus || action == PlacementAction.HeightMinus)
                {
                    float newHeight = rRoi.HeightImage;
                    switch (action)
                    {
                        case PlacementAction.HeightPlus:
                            newHeight++;
                            break;
                        case PlacementAction.HeightMinus:
                            if (newHeight - 1 >= rRoi.MinimumSizeImage)
                            {
                                newHeight--;
                            }
                            break;
                    }
                    PointF pt1 = new PointF(rRoi.AnchorImage.Value.X - rRoi.WidthImage / 2, rRoi.AnchorImage.Value.Y - newHeight / 2);
                    PointF pt2 = new PointF(rRoi.AnchorImage.Value.X + rRoi.WidthImage / 2, rRoi.AnchorImage.Value.Y + newHeight / 2);

                    PointF? p = rRoi.Container.TargetControl.ImageToDisplay(pt1);
                    PointF p1 = (PointF)p;
                    p = rRoi.Container.TargetControl.ImageToDisplay(pt2);
                    PointF p2 = (PointF)p;

                    rRoi.Height = Math.Abs(p2.Y - p1.Y);
                }
                else
                {
                    throw new Exception("RoiPropertiesDialog._pnlTouchPlacement_PlacementChangeRequest - Unrecognized action");
                }

                _annotationContainer.CompleteScreenAdjustment(rRoi);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);

                rRoi.SetCalculationNeeded();
                UpdateControls();
            }
        }

        /// <summary>
        /// Sets an OK result and closes, so the close goes through RoiPropertiesDialog_FormClosing.
        /// </summary>
        private void btnRoiCalc_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Every keystroke updates the ROI's display name and marks the name as changed. The
        /// container hears about it when the active annotation next changes, and the name is
        /// validated when the window is closed.
        /// </summary>
        private void txtDispName_TextChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Roi roi = activeAnnotation as Roi;
            if (roi != null)
            {
                originalAnnotation = roi.Replicate();
                roi.DisplayName = txtDispName.Text;
                _roiDispNameChanged = true;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Turning detection on here means later moves and resizes pick the distance from the best
        /// intersecting segmented object in NotifyAnnotationChanged.
        /// </summary>
        private void cbAutoDistance_CheckedChanged(object sender, EventArgs e)
        {
            if (inUpdate)
                return;

            Roi roi = activeAnnotation as Roi;
            if (roi != null)
            {
                originalAnnotation = roi.Replicate();
                roi.DistanceDetection = cbAutoDistance.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the controls, applies localised layout from the form's resources and wires every
        /// event handler listed above. The numeric editors get two decimal places. KeyPreview is
        /// set so the form's key handler sees keys before the focused control. TopMost starts true,
        /// and Load clears it once an owner is set.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoiPropertiesDialog));
            this.nudWidth = new System.Windows.Forms.NumericUpDown();
            this.nudHeight = new System.Windows.Forms.NumericUpDown();
            this.pnlAdvTools = new System.Windows.Forms.Panel();
            this.chkImageCoords = new System.Windows.Forms.CheckBox();
            this.lblSize = new System.Windows.Forms.Label();
            this.lblCenter = new System.Windows.Forms.Label();
            this.lblY = new System.Windows.Forms.Label();
            this.lblX = new System.Windows.Forms.Label();
            this.nudLocX = new System.Windows.Forms.NumericUpDown();
            this.nudLocY = new System.Windows.Forms.NumericUpDown();
            this.cbPriSec = new System.Windows.Forms.ComboBox();
            this.cbActiveAnnot = new System.Windows.Forms.ComboBox();
            this.btnHidden = new System.Windows.Forms.Button();
            this.pnlRoiDist = new System.Windows.Forms.Panel();
            this.lblRoiDist = new System.Windows.Forms.Label();
            this.cmbRoiDist = new System.Windows.Forms.ComboBox();
            this.cbRoiHidden = new System.Windows.Forms.CheckBox();
            this.pnlTransPath = new System.Windows.Forms.Panel();
            this.cbShowPath = new System.Windows.Forms.CheckBox();
            this.pnlRoiHide = new System.Windows.Forms.Panel();
            this.cbHighlight = new System.Windows.Forms.CheckBox();
            this.cbRoiLocked = new System.Windows.Forms.CheckBox();
            this.pnlRoiFeat = new System.Windows.Forms.Panel();
            this.txtFeatY = new System.Windows.Forms.TextBox();
            this.txtFeatX = new System.Windows.Forms.TextBox();
            this.chkShowFeatLoc = new System.Windows.Forms.CheckBox();
            this.lblFeat = new System.Windows.Forms.Label();
            this.lblRoiType = new System.Windows.Forms.Label();
            this.lblRoiTypeVal = new System.Windows.Forms.Label();
            this.pnlRoiType = new System.Windows.Forms.Panel();
            this.pnlSecRoi = new System.Windows.Forms.Panel();
            this.pnlStereo = new System.Windows.Forms.Panel();
            this.lblAutoLocated = new System.Windows.Forms.Label();
            this.lblSecRoi = new System.Windows.Forms.Label();
            this.pnlRoiFilter = new System.Windows.Forms.Panel();
            this.lblRoiHpFilter = new System.Windows.Forms.Label();
            this.cmbRoiHpFilter = new System.Windows.Forms.ComboBox();
            this.pnlRoiCalc = new System.Windows.Forms.Panel();
            this.btnRoiCalc = new System.Windows.Forms.Button();
            this.pnlDispName = new System.Windows.Forms.Panel();
            this.txtDispName = new System.Windows.Forms.TextBox();
            this.lblDispName = new System.Windows.Forms.Label();
            this.pnlSegments = new System.Windows.Forms.Panel();
            this.cbShowObjects = new System.Windows.Forms.CheckBox();
            this.cbAutoDistance = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.nudWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHeight)).BeginInit();
            this.pnlAdvTools.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocY)).BeginInit();
            this.pnlRoiDist.SuspendLayout();
            this.pnlTransPath.SuspendLayout();
            this.pnlRoiHide.SuspendLayout();
            this.pnlRoiFeat.SuspendLayout();
            this.pnlRoiType.SuspendLayout();
            this.pnlStereo.SuspendLayout();
            this.pnlRoiFilter.SuspendLayout();
            this.pnlRoiCalc.SuspendLayout();
            this.pnlDispName.SuspendLayout();
            this.pnlSegments.SuspendLayout();
            this.SuspendLayout();
            // 
            // nudWidth
            // 

            this.nudWidth.DecimalPlaces = 2;
            resources.ApplyResources(this.nudWidth, "nudWidth");
            this.nudWidth.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudWidth.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudWidth.Name = "nudWidth";
            this.nudWidth.ValueChanged += new System.EventHandler(this.nudWidth_ValueChanged);
            // 
            // nudHeight
            // 
            this.nudHeight.DecimalPlaces = 2;
            resources.ApplyResources(this.nudHeight, "nudHeight");
            this.nudHeight.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudHeight.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudHeight.Name = "nudHeight";
            this.nudHeight.ValueChanged += new System.EventHandler(this.nudHeight_ValueChanged);
            // 
            // pnlAdvTools
            // 
            resources.ApplyResources(this.pnlAdvTools, "pnlAdvTools");
            this.pnlAdvTools.Controls.Add(this.chkImageCoords);
            this.pnlAdvTools.Controls.Add(this.lblSize);
            this.pnlAdvTools.Controls.Add(this.lblCenter);
            this.pnlAdvTools.Controls.Add(this.lblY);
            this.pnlAdvTools.Controls.Add(this.lblX);
            this.pnlAdvTools.Controls.Add(this.nudLocX);
            this.pnlAdvTools.Controls.Add(this.nudLocY);
            this.pnlAdvTools.Controls.Add(this.nudWidth);
            this.pnlAdvTools.Controls.Add(this.nudHeight);
            this.pnlAdvTools.Controls.Add(this.cbPriSec);
            this.pnlAdvTools.Controls.Add(this.cbActiveAnnot);
            this.pnlAdvTools.Name = "pnlAdvTools";
            // 
            // chkImageCoords
            // 
            resources.ApplyResources(this.chkImageCoords, "chkImageCoords");
            this.chkImageCoords.Name = "chkImageCoords";
            this.chkImageCoords.UseVisualStyleBackColor = true;
            this.chkImageCoords.CheckedChanged += new System.EventHandler(this.chkImageCoords_CheckedChanged);
            // 
            // lblSize
            // 
            resources.ApplyResources(this.lblSize, "lblSize");
            this.lblSize.Name = "lblSize";
            // 
            // lblCenter
            // 
            resources.ApplyResources(this.lblCenter, "lblCenter");
            this.lblCenter.Name = "lblCenter";
            // 
            // lblY
            // 
            resources.ApplyResources(this.lblY, "lblY");
            this.lblY.Name = "lblY";
            // 
            // lblX
            // 
            resources.ApplyResources(this.lblX, "lblX");
            this.lblX.Name = "lblX";
            // 
            // nudLocX
            // 
            this.nudLocX.DecimalPlaces = 2;
            resources.ApplyResources(this.nudLocX, "nudLocX");
            this.nudLocX.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudLocX.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudLocX.Name = "nudLocX";
            this.nudLocX.ValueChanged += new System.EventHandler(this.nudLocX_ValueChanged);
            // 
            // nudLocY
            // 
            this.nudLocY.DecimalPlaces = 2;
            resources.ApplyResources(this.nudLocY, "nudLocY");
            this.nudLocY.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudLocY.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudLocY.Name = "nudLocY";
            this.nudLocY.ValueChanged += new System.EventHandler(this.nudLocY_ValueChanged);
            // 
            // cbPriSec
            // 
            this.cbPriSec.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPriSec.FormattingEnabled = true;
            this.cbPriSec.Items.AddRange(new object[] {
            resources.GetString("cbPriSec.Items"),
            resources.GetString("cbPriSec.Items1")});
            resources.ApplyResources(this.cbPriSec, "cbPriSec");
            this.cbPriSec.Name = "cbPriSec";
            this.cbPriSec.SelectedIndexChanged += new System.EventHandler(this.cbPriSec_SelectedIndexChanged);
            // 
            // cbActiveAnnot
            // 
            this.cbActiveAnnot.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbActiveAnnot.FormattingEnabled = true;
            resources.ApplyResources(this.cbActiveAnnot, "cbActiveAnnot");
            this.cbActiveAnnot.Name = "cbActiveAnnot";
            this.cbActiveAnnot.SelectedIndexChanged += new System.EventHandler(this.cbActiveAnnot_SelectedIndexChanged);
            // 
            // btnHidden
            // 
            this.btnHidden.BackColor = System.Drawing.Color.Transparent;
            this.btnHidden.ForeColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.btnHidden, "btnHidden");
            this.btnHidden.Name = "btnHidden";
            this.btnHidden.UseVisualStyleBackColor = false;
            // 
            // pnlRoiDist
            // 
            resources.ApplyResources(this.pnlRoiDist, "pnlRoiDist");
            this.pnlRoiDist.Controls.Add(this.lblRoiDist);
            this.pnlRoiDist.Controls.Add(this.cmbRoiDist);
            this.pnlRoiDist.Name = "pnlRoiDist";
            // 
            // lblRoiDist
            // 
            resources.ApplyResources(this.lblRoiDist, "lblRoiDist");
            this.lblRoiDist.Name = "lblRoiDist";
            // 
            // cmbRoiDist
            // 
            this.cmbRoiDist.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRoiDist.FormattingEnabled = true;
            this.cmbRoiDist.Items.AddRange(new object[] {
            resources.GetString("cmbRoiDist.Items"),
            resources.GetString("cmbRoiDist.Items1"),
            resources.GetString("cmbRoiDist.Items2")});
            resources.ApplyResources(this.cmbRoiDist, "cmbRoiDist");
            this.cmbRoiDist.Name = "cmbRoiDist";
            this.cmbRoiDist.SelectedIndexChanged += new System.EventHandler(this.cmbRoiDist_SelectedIndexChanged);
            this.cmbRoiDist.KeyDown += new System.Windows.Forms.KeyEventHandler(this.combo_KeyDown);
            this.cmbRoiDist.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.combo_KeyPress);
            // 
            // cbRoiHidden
            // 
            resources.ApplyResources(this.cbRoiHidden, "cbRoiHidden");
            this.cbRoiHidden.Name = "cbRoiHidden";
            this.cbRoiHidden.CheckedChanged += new System.EventHandler(this.cbRoiHidden_CheckedChanged);
            // 
            // pnlTransPath
            // 
            resources.ApplyResources(this.pnlTransPath, "pnlTransPath");
            this.pnlTransPath.Controls.Add(this.cbShowPath);
            this.pnlTransPath.Name = "pnlTransPath";
            // 
            // cbShowPath
            // 
            resources.ApplyResources(this.cbShowPath, "cbShowPath");
            this.cbShowPath.Name = "cbShowPath";
            this.cbShowPath.CheckedChanged += new System.EventHandler(this.cbShowPath_CheckedChanged);
            // 
            // pnlRoiHide
            // 
            resources.ApplyResources(this.pnlRoiHide, "pnlRoiHide");
            this.pnlRoiHide.Controls.Add(this.cbHighlight);
            this.pnlRoiHide.Controls.Add(this.cbRoiLocked);
            this.pnlRoiHide.Controls.Add(this.cbRoiHidden);
            this.pnlRoiHide.Name = "pnlRoiHide";
            // 
            // cbHighlight
            // 
            resources.ApplyResources(this.cbHighlight, "cbHighlight");
            this.cbHighlight.Name = "cbHighlight";
            this.cbHighlight.CheckedChanged += new System.EventHandler(this.cbHighlight_CheckedChanged);
            // 
            // cbRoiLocked
            // 
            resources.ApplyResources(this.cbRoiLocked, "cbRoiLocked");
            this.cbRoiLocked.Name = "cbRoiLocked";
            this.cbRoiLocked.CheckedChanged += new System.EventHandler(this.cbRoiLocked_CheckedChanged);
            // 
            // pnlRoiFeat
            // 
            resources.ApplyResources(this.pnlRoiFeat, "pnlRoiFeat");
            this.pnlRoiFeat.Controls.Add(this.txtFeatY);
            this.pnlRoiFeat.Controls.Add(this.txtFeatX);
            this.pnlRoiFeat.Controls.Add(this.chkShowFeatLoc);
            this.pnlRoiFeat.Controls.Add(this.lblFeat);
            this.pnlRoiFeat.Name = "pnlRoiFeat";
            // 
            // txtFeatY
            // 
            resources.ApplyResources(this.txtFeatY, "txtFeatY");
            this.txtFeatY.Name = "txtFeatY";
            this.txtFeatY.ReadOnly = true;
            // 
            // txtFeatX
            // 
            resources.ApplyResources(this.txtFeatX, "txtFeatX");
            this.txtFeatX.Name = "txtFeatX";
            this.txtFeatX.ReadOnly = true;
            // 
            // chkShowFeatLoc
            // 
            resources.ApplyResources(this.chkShowFeatLoc, "chkShowFeatLoc");
            this.chkShowFeatLoc.Name = "chkShowFeatLoc";
            this.chkShowFeatLoc.UseVisualStyleBackColor = true;
            this.chkShowFeatLoc.CheckedChanged += new System.EventHandler(this.chkShowFeatLoc_CheckedChanged);
            // 
            // lblFeat
            // 
            resources.ApplyResources(this.lblFeat, "lblFeat");
            this.lblFeat.Name = "lblFeat";
            // 
            // lblRoiType
            // 
            resources.ApplyResources(this.lblRoiType, "lblRoiType");
            this.lblRoiType.Name = "lblRoiType";
            // 
            // lblRoiTypeVal
            // 
            resources.ApplyResources(this.lblRoiTypeVal, "lblRoiTypeVal");
            this.lblRoiTypeVal.Name = "lblRoiTypeVal";
            this.lblRoiTypeVal.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblRoiTypeVal_MouseClick);
            // 
            // pnlRoiType
            // 
            resources.ApplyResources(this.pnlRoiType, "pnlRoiType");
            this.pnlRoiType.Controls.Add(this.lblRoiTypeVal);
            this.pnlRoiType.Controls.Add(this.lblRoiType);
            this.pnlRoiType.Name = "pnlRoiType";
            // 
            // pnlSecRoi
            // 
            resources.ApplyResources(this.pnlSecRoi, "pnlSecRoi");
            this.pnlSecRoi.Name = "pnlSecRoi";
            // 
            // pnlStereo
            // 
            resources.ApplyResources(this.pnlStereo, "pnlStereo");
            this.pnlStereo.Controls.Add(this.lblAutoLocated);
            this.pnlStereo.Controls.Add(this.lblSecRoi);
            this.pnlStereo.Name = "pnlStereo";
            // 
            // lblAutoLocated
            // 
            resources.ApplyResources(this.lblAutoLocated, "lblAutoLocated");
            this.lblAutoLocated.Name = "lblAutoLocated";
            // 
            // lblSecRoi
            // 
            resources.ApplyResources(this.lblSecRoi, "lblSecRoi");
            this.lblSecRoi.Name = "lblSecRoi";
            // 
            // pnlRoiFilter
            // 
            resources.ApplyResources(this.pnlRoiFilter, "pnlRoiFilter");
            this.pnlRoiFilter.Controls.Add(this.lblRoiHpFilter);
            this.pnlRoiFilter.Controls.Add(this.cmbRoiHpFilter);
            this.pnlRoiFilter.Name = "pnlRoiFilter";
            // 
            // lblRoiHpFilter
            // 
            resources.ApplyResources(this.lblRoiHpFilter, "lblRoiHpFilter");
            this.lblRoiHpFilter.Name = "lblRoiHpFilter";
            // 
            // cmbRoiHpFilter
            // 
            this.cmbRoiHpFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRoiHpFilter.FormattingEnabled = true;
            this.cmbRoiHpFilter.Items.AddRange(new object[] {
            resources.GetString("cmbRoiHpFilter.Items"),
            resources.GetString("cmbRoiHpFilter.Items1")});
            resources.ApplyResources(this.cmbRoiHpFilter, "cmbRoiHpFilter");
            this.cmbRoiHpFilter.Name = "cmbRoiHpFilter";
            this.cmbRoiHpFilter.SelectedIndexChanged += new System.EventHandler(this.cmbRoiHpFilter_SelectedIndexChanged);
            // 
            // pnlRoiCalc
            // 
            resources.ApplyResources(this.pnlRoiCalc, "pnlRoiCalc");
            this.pnlRoiCalc.Controls.Add(this.btnRoiCalc);
            this.pnlRoiCalc.Name = "pnlRoiCalc";
            // 
            // btnRoiCalc
            // 
            resources.ApplyResources(this.btnRoiCalc, "btnRoiCalc");
            this.btnRoiCalc.Name = "btnRoiCalc";
            this.btnRoiCalc.UseVisualStyleBackColor = true;
            this.btnRoiCalc.Click += new System.EventHandler(this.btnRoiCalc_Click);
            // 
            // pnlDispName
            // 
            resources.ApplyResources(this.pnlDispName, "pnlDispName");
            this.pnlDispName.Controls.Add(this.txtDispName);
            this.pnlDispName.Controls.Add(this.lblDispName);
            this.pnlDispName.Name = "pnlDispName";
            // 
            // txtDispName
            // 
            resources.ApplyResources(this.txtDispName, "txtDispName");
            this.txtDispName.Name = "txtDispName";
            this.txtDispName.TextChanged += new System.EventHandler(this.txtDispName_TextChanged);
            // 
            // lblDispName
            // 
            resources.ApplyResources(this.lblDispName, "lblDispName");
            this.lblDispName.Name = "lblDispName";
            // 
            // pnlSegments
            // 
            resources.ApplyResources(this.pnlSegments, "pnlSegments");
            this.pnlSegments.Controls.Add(this.cbAutoDistance);
            this.pnlSegments.Controls.Add(this.cbShowObjects);
            this.pnlSegments.Name = "pnlSegments";
            // 
            // cbShowObjects
            // 
            resources.ApplyResources(this.cbShowObjects, "cbShowObjects");
            this.cbShowObjects.Name = "cbShowObjects";
            this.cbShowObjects.CheckedChanged += new System.EventHandler(this.cbShowObjects_CheckedChanged);
            // 
            // cbAutoDistance
            // 
            resources.ApplyResources(this.cbAutoDistance, "cbAutoDistance");
            this.cbAutoDistance.Name = "cbAutoDistance";
            this.cbAutoDistance.CheckedChanged += new System.EventHandler(this.cbAutoDistance_CheckedChanged);
            // 
            // RoiPropertiesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.pnlSegments);
            this.Controls.Add(this.pnlDispName);
            this.Controls.Add(this.pnlRoiCalc);
            this.Controls.Add(this.pnlRoiFilter);
            this.Controls.Add(this.pnlStereo);
            this.Controls.Add(this.pnlSecRoi);
            this.Controls.Add(this.pnlRoiType);
            this.Controls.Add(this.pnlRoiFeat);
            this.Controls.Add(this.pnlRoiHide);
            this.Controls.Add(this.pnlTransPath);
            this.Controls.Add(this.pnlRoiDist);
            this.Controls.Add(this.btnHidden);
            this.Controls.Add(this.pnlAdvTools);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            this.Name = "RoiPropertiesDialog";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RoiPropertiesDialog_FormClosing);
            this.Load += new System.EventHandler(this.RoiPropertiesDialog_Load);
            this.LocationChanged += new System.EventHandler(this.RoiPropertiesDialog_LocationChanged);
            this.VisibleChanged += new System.EventHandler(this.RoiPropertiesDialog_VisibleChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RoiPropertiesDialog_KeyDown);
            this.Move += new System.EventHandler(this.RoiPropertiesDialog_Move);
            ((System.ComponentModel.ISupportInitialize)(this.nudWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHeight)).EndInit();
            this.pnlAdvTools.ResumeLayout(false);
            this.pnlAdvTools.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocY)).EndInit();
            this.pnlRoiDist.ResumeLayout(false);
            this.pnlRoiDist.PerformLayout();
            this.pnlTransPath.ResumeLayout(false);
            this.pnlRoiHide.ResumeLayout(false);
            this.pnlRoiFeat.ResumeLayout(false);
            this.pnlRoiFeat.PerformLayout();
            this.pnlRoiType.ResumeLayout(false);
            this.pnlRoiType.PerformLayout();
            this.pnlStereo.ResumeLayout(false);
            this.pnlStereo.PerformLayout();
            this.pnlRoiFilter.ResumeLayout(false);
            this.pnlRoiFilter.PerformLayout();
            this.pnlRoiCalc.ResumeLayout(false);
            this.pnlDispName.ResumeLayout(false);
            this.pnlDispName.PerformLayout();
            this.pnlSegments.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
