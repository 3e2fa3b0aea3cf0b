/*
 * Shows a small tool window for laying out a grid of ROIs (or measurement locations in modal
 * style) before they are created, and turns the grid into individual ROIs when OK is pressed. The
 * annotation container drives it: its active-annotation event shows or hides the window and loads
 * the current RoiArrayContainer, and UpdateControls rebuilds every panel from that object. Edits
 * in the numeric fields write back to the container object, then NotifyAnnotationChanged tells the
 * container and target control and refreshes the form again. The inUpdate flag stops those
 * refreshes from re-firing the value-changed handlers. Arrow-key nudges run through
 * ArrowNudgeHelper, whose callback moves the anchor off the UI thread and marshals the
 * notification back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

using System.Collections.Generic;

using Emgu.CV;
using Emgu.CV.Structure;

using LorraRex;

using QUAVIREX.Common;
using QUAVIREX.Shared.Controls.ROIs;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Tool-window form bound to one AnnotationContainer; only RoiArrayContainer annotations are
    /// edited, any other active annotation leaves the form empty and hidden.
    /// </summary>
    public class RoiArrayPropertiesDialog : Form
    {
        private QUAVIREX_log _logger;
        private IAnnotatable _targetControl;
        private AnnotationContainer _annotationContainer;
        /// <summary>
        /// Preferences taken from the container; they hold the saved dialog location, which OnMove
        /// and OnResizeEnd update and FormClosing saves.
        /// </summary>
        protected ObjectPreferences _prefs;
        private AppSettingsShared _appSettingsShared;
        protected bool inActivate = false;

        /// <summary>
        /// Non-client height (title bar plus borders), measured once in Load and used to size the
        /// form around the stacked panels.
        /// </summary>
        private int bordersHeight = 0;
        /// <summary>
        /// Height reserved below the panels for the OK and Cancel buttons, measured once in Load.
        /// </summary>
        private int buttonsHeight = 0;
        private bool showImageCoords = true;

        private Annotation _activeAnnotation;
        protected bool readOnly = false;
        /// <summary>
        /// Set while UpdateControls copies annotation values into the controls, so the
        /// value-changed handlers return at once instead of writing those values back and
        /// recursing.
        /// </summary>
        private bool inUpdate = false;
        private bool inSecRoiUpdate = false;

        private bool showAdvanced = false;

        /// <summary>
        /// Copy of the array taken just before an edit, passed with the edited annotation to the
        /// target control so it receives both the prior and the new state.
        /// </summary>
        protected Annotation originalAnnotation;

        /// <summary>
        /// Created on the first arrow-key nudge; it calls DoNudgeAnnotation with the offset and is
        /// locked around every call into it.
        /// </summary>
        private ArrowNudgeHelper _nudgeHelper;

        /// <summary>
        /// Stack height of the visible panels from the last UpdateControls with an array loaded; -1
        /// until then. ActiveAnnotationChanged and LocationChanged use it to tell a laid-out window
        /// from one that has not been filled yet.
        /// </summary>
        private int _lastLocY = -1;
        /// <summary>
        /// Last on-screen position, restored when the window is shown again for a new array.
        /// </summary>
        private Point _lastVisLoc = Point.Empty;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.NumericUpDown nudWidth;
        private System.Windows.Forms.NumericUpDown nudHeight;
        private System.Windows.Forms.Panel pnlAdvTools;
        private System.Windows.Forms.NumericUpDown nudLocX;
        private System.Windows.Forms.NumericUpDown nudLocY;
        private System.Windows.Forms.Label lblX;
        private System.Windows.Forms.Label lblY;
        private System.Windows.Forms.Label lblCenter;
        private System.Windows.Forms.Label lblSize;
        private System.Windows.Forms.Button btnHidden;
        private System.Windows.Forms.Panel pnlRoiDist;
        private System.Windows.Forms.Label lblRoiDist;
        private System.Windows.Forms.ComboBox cmbRoiDist;
        private System.Windows.Forms.Panel pnlRowCol;
        private System.Windows.Forms.Label lblCols;
        private System.Windows.Forms.Label lblRows;
        private System.Windows.Forms.NumericUpDown nudRows;
        private System.Windows.Forms.NumericUpDown nudCols;
        private System.Windows.Forms.NumericUpDown nudAngle;
        private System.Windows.Forms.Label lblAngle;
        private System.Windows.Forms.Panel pnlWdHt;
        private System.Windows.Forms.Label lblWidth;
        private System.Windows.Forms.NumericUpDown nudRoiWidth;
        private System.Windows.Forms.NumericUpDown nudRoiHeight;
        private System.Windows.Forms.Label lblHeight;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        /// Wires the dialog to the container's events; those subscriptions keep this form
        /// referenced by the container until Release is called.
        /// </summary>
        public RoiArrayPropertiesDialog( QUAVIREX_log logger,
                                         AnnotationContainer container,
                                         AppSettingsShared appSettingsShared,
                                         bool touchUIMode = false)
        {
            InitializeComponent();

            this._logger = logger;
            
            this._appSettingsShared = appSettingsShared;
            this._annotationContainer = container;
            // The container's parent is the image control the ROIs are drawn on; it supplies
            // coordinate conversion, image size and the parent form.
            this._targetControl = this._annotationContainer.Parent;
            this.DoubleBuffered = true;

            _annotationContainer.ActiveAnnotationChanged += _annotationContainer_ActiveAnnotationChanged;
            _annotationContainer.DisplayCoordinatesChanged += _annotationContainer_DisplayCoordinatesChanged;
            _annotationContainer.StereoImageUpdate += _annotationContainer_StereoImageUpdate;
            this._prefs = _annotationContainer.Preferences;
            _prefs.AnnotationPreferencesChanged += _prefs_AnnotationPreferencesChanged;
            
            _activeAnnotation = null;

            // Parks the hidden button just outside the client area, so it can take focus without
            // being seen; with focus there no text field is focused and arrow keys nudge the
            // annotation.
            this.btnHidden.Location = new Point(this.ClientRectangle.Right + 10, this.ClientRectangle.Top - 10);
            // Runs before Load has measured borders and buttons, so the height set here is
            // provisional; Load calls UpdateControls again once those are known.
            UpdateControls();

        }

        /// <summary>
        /// Unhooks every event the constructor subscribed; call it before dropping the dialog,
        /// since the container's and preferences' events otherwise still point at it.
        /// </summary>
        public void Release()
        {
            if (_annotationContainer != null)
            {
                _annotationContainer.ActiveAnnotationChanged -= _annotationContainer_ActiveAnnotationChanged;
                _annotationContainer.DisplayCoordinatesChanged -= _annotationContainer_DisplayCoordinatesChanged;
                _annotationContainer.StereoImageUpdate -= _annotationContainer_StereoImageUpdate;
            }

            if (this._prefs != null)
                this._prefs.AnnotationPreferencesChanged -= this._prefs_AnnotationPreferencesChanged;
        }

        /// <summary>
        /// Display coordinates change on zoom or pan, so screen-space values in the form are stale;
        /// a stereo ROI first refreshes its secondary image, then the controls reload.
        /// </summary>
        private void _annotationContainer_DisplayCoordinatesChanged(object sender)
        {
            if (_activeAnnotation is StereoRoi)
            {
                ((StereoRoi)_activeAnnotation).UpdateSecondaryImage(false);
            }
            UpdateControls();
        }

        /// <summary>
        /// Shows the form only for an array container that is large enough; for anything else it
        /// hides the form and ActiveAnnotation ends up null.
        /// </summary>
        private void _annotationContainer_ActiveAnnotationChanged(object sender, Annotation annot)
        {
            bool v = annot != null && annot.IsLargeEnough;

            RoiArrayContainer r = annot as RoiArrayContainer;

            if (r == null)
                v = false;

            this.Visible = v;

            // With a prior layout (_lastLocY > 0) and a known position, the window returns to
            // where it was last seen; when the last layout stacked nothing (_lastLocY == 0) it is
            // parked off screen. At the initial -1 the location is left alone.
            if (_lastLocY > 0 && _lastVisLoc != Point.Empty)
                this.Location = _lastVisLoc;
            else if (_lastLocY == 0)
                this.Location = _annotationContainer.PointOffScreen;

            // Moves focus to the hidden button so arrow and Delete keys act on the annotation
            // rather than on a numeric field.
            if (this.Visible)
                this.btnHidden.Focus();

            this.ActiveAnnotation = r;
        }

        private void _prefs_AnnotationPreferencesChanged(object sender)
        {
            
        }

        /// <summary>
        /// Hands new stereo images to a stereo ROI and then refreshes the form on the UI thread;
        /// the handle check matters because Invoke cannot marshal to a form whose window does not
        /// exist yet.
        /// </summary>
        private void _annotationContainer_StereoImageUpdate(object sender, Image<Gray, byte> imageL, Image<Gray, byte> imageR, Image<Gray, byte> imageThR, float zoomFact, float? stOffset)
        {
            if (this._activeAnnotation is StereoRoi)
            {
                StereoRoi roi = _activeAnnotation as StereoRoi;
                roi.NewStereoImage(imageL, imageR, imageThR, zoomFact, stOffset);

                if (!this.IsHandleCreated)
                    return;

                this.Invoke(new Action (()=>
                    {
                        UpdateControls();   
                    } ) );                
            }        
        }

        /// <summary>
        /// The setter keeps the value only when it is a RoiArrayContainer and stores null
        /// otherwise, then reloads the controls either way.
        /// </summary>
        public Annotation ActiveAnnotation
        {
            get
            {
                return _activeAnnotation;
            }
            set
            {
                _activeAnnotation = value;
                if (_activeAnnotation != null)
                {
                    if (_activeAnnotation is RoiArrayContainer)
                    {
                        // do nothing
                    }
                    else
                    {
                        _activeAnnotation = null;
                    }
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
        /// Draws a combo item as a square outline in the ROI's line colour, centred in the item
        /// bounds. Example: bounds 100 wide and 20 high give a side of 16, centred at (50, 10)
        /// relative to the bounds, so the square spans 42 to 58 across.
        /// </summary>
        private void CmbRois_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Background
            e.DrawBackground();

            if (e.Index >= 0)
            {
                object o = ((ComboBox)sender).Items[e.Index];
                if (o is Roi)
                {
                    Pen p = new Pen(((Roi)o).LineColor, 2);

                    RectangleF bounds = e.Bounds; 
                    float w = Math.Min(bounds.Width, bounds.Height) - 4;
                    float x = (bounds.Left + bounds.Right) / 2;
                    float y = (bounds.Top + bounds.Bottom) / 2;
                    RectangleF r = new RectangleF(x - w/2, y - w/2, w, w); // constrain to a square
                    e.Graphics.DrawRectangle(p, Rectangle.Round(r));        
                }
            }
        }



        /// <summary>
        /// Rebuilds the form from the active array: each panel is hidden, then the needed ones are
        /// stacked top-down with y tracking the next free position, and the form height is set from
        /// that stack. Values are copied into the controls under inUpdate so no handler writes them
        /// back.
        /// </summary>
        private void UpdateControls()
        {
            inUpdate = true;
            this.SuspendLayout();

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;

            // Hide all controls.  They'll be made visible as needed later
            pnlRowCol.Visible = false;
            pnlWdHt.Visible = false;
            pnlRoiDist.Visible = false;
            

            // Update title.
            this.Text = _annotationContainer.ModalRoiStyle ? Properties.Resources.RoiArrayPropertiesTitleMeasLoc : Properties.Resources.RoiArrayPropertiesTitle;
            pnlAdvTools.Visible = false;
            
            int y = 0;
            // With no array loaded, every panel stays hidden and neither the height nor _lastLocY
            // is touched.
            if (r != null)
            {
                _lastLocY = -1;
                pnlRowCol.Visible = true;
                pnlRowCol.Location = new Point(0, y);
                y += pnlRowCol.Height;

                nudRows.Value = r.ArrayRows;
                nudCols.Value = r.ArrayColumns;

                // Width and height depend on the image control's ROI calculation mode: in Fixed
                // mode the size comes from shared settings and pnlWdHt stays hidden; otherwise the
                // panel shows the array's own ROI size.
                ImageZoomPan zoomPan = (ImageZoomPan)_targetControl;
                if (zoomPan.RoiCalculationMode == enROICalculationMode.Fixed)
                {
                    // Keep the fixed size settings out of view - they're controlled from the
                    // main user interface controls. Except in modal ROI mode where it can be set here
                    if (_annotationContainer.ModalRoiStyle)
                    {
                        nudRoiWidth.Value = zoomPan.ParentImageControl.SharedSettings.ModalRoiFixedWidth;
                        nudRoiHeight.Value = zoomPan.ParentImageControl.SharedSettings.ModalRoiFixedHeight;
                        // In modal style the fixed size is also pushed into the array, so the ROIs
                        // built on OK use the shared modal size.
                        r.RoiWidth = (int)nudRoiWidth.Value;
                        r.RoiHeight = (int)nudRoiHeight.Value;
                    }
                    else
                    {
                        nudRoiWidth.Value = zoomPan.ParentImageControl.SharedSettings.RoiFixedWidth;
                        nudRoiHeight.Value = zoomPan.ParentImageControl.SharedSettings.RoiFixedHeight;
                    }
                }
                else
                {
                    pnlWdHt.Visible = true;
                    pnlWdHt.Location = new Point(0, y);
                    y += pnlWdHt.Height;

                    nudRoiWidth.Value = r.RoiWidth;
                    nudRoiHeight.Value = r.RoiHeight;
                }

                // Load up the locations
                cmbRoiDist.Items.Clear();
                DistanceInfo []locations = null;
                
                // The combo is refilled on every update; selecting index 0 here fires
                // SelectedIndexChanged, which inUpdate blocks, so loading never changes the
                // array's distance.
                if (_annotationContainer.AvailableLocations(out locations))
                {
                    for (int i = 0; i < locations.Length; i++)
                    {
                        cmbRoiDist.Items.Add(locations[i]);
                    }

                    cmbRoiDist.SelectedIndex = cmbRoiDist.Items.Count > 0 ? 0 : -1;
                }

                int distIdx =  cmbRoiDist.Items.Count > 0 ? 0 : -1;

                // Matches the array's current distance by location name; e.g. three locations with
                // the array's name equal to the second one gives index 1. Without a match the
                // first entry, or none when the list is empty, is selected.
                if (r.Distance != null)
                {
                    for (int i = 0; i < cmbRoiDist.Items.Count; i++)
                    {
                        if (((DistanceInfo)cmbRoiDist.Items[i]).LocationName == r.Distance.LocationName)
                        {
                            distIdx = i;
                            break;
                        }
                    }
                }
                cmbRoiDist.SelectedIndex = distIdx;
                // A choice only exists with two or more locations, so the distance panel is shown
                // and stacked only then.
                if (cmbRoiDist.Items.Count > 1)
                {
                    pnlRoiDist.Visible = true;
                    pnlRoiDist.Location = new Point(0, y);
                    y += pnlRoiDist.Height;
                }

                // The advanced panel needs both the advanced flag and an array that is no longer
                // being drawn.
                if (showAdvanced && !r.Creating)
                {
                    pnlAdvTools.Visible = true;
                    pnlAdvTools.Location = new Point(0, y);
                    y += pnlAdvTools.Height;

                    this.showImageCoords = true;
                }


                // Example: borders 30, stacked panels 60, buttons 43 give a form height of 136 (3
                // + 30 + 60 + 43).
                this.Height = 3 + this.bordersHeight + y + this.buttonsHeight;


                if (showAdvanced && !r.Creating)
                {
                    nudAngle.Enabled = !readOnly;
                    nudLocX.Enabled = !readOnly;
                    nudLocY.Enabled = !readOnly;
                    nudWidth.Enabled = !readOnly;
                    nudHeight.Enabled = !readOnly;
                    nudAngle.Visible = true;
                    nudLocX.Visible = true;
                    nudLocY.Visible = true;
                    nudWidth.Visible = true;
                    nudHeight.Visible = true;

                    lblAngle.Enabled = !readOnly;
                    lblCenter.Enabled = true;
                    lblSize.Enabled = true;
                    lblX.Enabled = true;
                    lblY.Enabled = true;
                    lblAngle.Visible = true;
                    lblCenter.Visible = true;
                    lblSize.Visible = true;
                    lblX.Visible = true;
                    lblY.Visible = true;

                    lblCenter.Text = Properties.Resources.AnnotationPropertyCenter;
                    lblSize.Text = Properties.Resources.AnnotationPropertySize;

                    nudAngle.Value = (decimal)r.Angle;

                    // The anchor is shown in image pixels: if no image anchor is stored yet, the
                    // screen anchor is converted; values are rounded to two places to match the
                    // fields' DecimalPlaces.
                    if (this.showImageCoords)
                    {
                        if (r.AnchorImage == null)
                        {
                            PointF ptImg = (PointF)r.Container.TargetControl.DisplayToImage(r.AnchorScreen);
                            nudLocX.Value = (decimal)Math.Round(ptImg.X, 2);
                            nudLocY.Value = (decimal)Math.Round(ptImg.Y, 2);
                        }
                        else
                        {
                            nudLocX.Value = (decimal)Math.Round(r.AnchorImage.Value.X, 2);
                            nudLocY.Value = (decimal)Math.Round(r.AnchorImage.Value.Y, 2);
                        }
                            
                    }
                    else
                    {
                        if (r.AnchorScreen == PointF.Empty)
                        {
                            PointF ptScr = (PointF)r.Container.TargetControl.ImageToDisplay(r.AnchorImage.Value);
                            nudLocX.Value = (decimal)Math.Round(ptScr.X, 2);
                            nudLocY.Value = (decimal)Math.Round(ptScr.Y, 2);
                        }
                        else
                        {
                            nudLocX.Value = (decimal)r.AnchorScreen.X;
                            nudLocY.Value = (decimal)r.AnchorScreen.Y;
                        }
                    }

                    // Image-space size comes from projecting the screen box's opposite corners
                    // into the image and taking the absolute differences; e.g. a 40-wide screen
                    // box at zoom 2 maps to a width of 20 image pixels.
                    if (this.showImageCoords)
                    {
                        PointF p0 = new PointF(r.AnchorScreen.X - r.WidthScreen / 2f, r.AnchorScreen.Y - r.HeightScreen / 2f);
                        PointF p1 = new PointF(r.AnchorScreen.X + r.WidthScreen / 2f, r.AnchorScreen.Y + r.HeightScreen / 2f);

                        PointF p0Img = (PointF)r.Container.TargetControl.DisplayToImage(p0);
                        PointF p1Img = (PointF)r.Container.TargetControl.DisplayToImage(p1);

                        float w = Math.Abs(p1Img.X - p0Img.X);
                        float h = Math.Abs(p1Img.Y - p0Img.Y);

                        nudWidth.Value = (decimal)Math.Round(w, 2);
                        nudHeight.Value = (decimal)Math.Round(h, 2);
                    }
                    else
                    {
                        nudWidth.Value = (decimal)Math.Round(r.WidthScreen, 2);
                        nudHeight.Value = (decimal)Math.Round(r.HeightScreen, 2);
                    }

                    // Locks override the read-only enabling above: LockAnchor freezes the centre
                    // fields, LockPoints freezes both centre and size.
                    lblCenter.Enabled = !r.LockAnchor && !r.LockPoints ;
                    nudLocX.Enabled = !r.LockAnchor && !r.LockPoints ;
                    nudLocY.Enabled = !r.LockAnchor && !r.LockPoints ;
                    lblSize.Enabled = !r.LockPoints;
                    nudWidth.Enabled = !r.LockPoints ;
                    nudHeight.Enabled = !r.LockPoints ;
                }


                lblRoiDist.Enabled = true;
                cmbRoiDist.Enabled = true;

                // Recorded only when an array is loaded; a value of 0 means nothing was stacked.
                this._lastLocY = y ;
            }

            this.ResumeLayout();
            inUpdate = false;
        }

        /// <summary>
        /// Each advanced-field handler follows the same order: snapshot the array, apply the edit,
        /// let the container finish the adjustment where needed, notify, and reload the controls.
        /// </summary>
        private void nudAngle_ValueChanged(object sender, EventArgs e)
        {
            if (this.inUpdate)
                return;

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                originalAnnotation = r.Replicate();
                r.Angle = (float)nudAngle.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);
                UpdateControls();
            }
        }

        /// <summary>
        /// The width field is in image pixels while Width is a screen length, so two points at the
        /// anchor's image X minus and plus half the entered width are mapped to the display and
        /// their X distance used. Example: anchor X 100, width 20 gives 90 and 110; at zoom 2 these
        /// map 40 apart, so Width becomes 40. Relies on AnchorImage having a value.
        /// </summary>
        private void nudWidth_ValueChanged(object sender, EventArgs e)
        {
            if (this.inUpdate)
                return;

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                originalAnnotation = r.Replicate();

                float w;
                if (showImageCoords)
                {
                    PointF p0 = new PointF(r.AnchorImage.Value.X - (float)nudWidth.Value / 2, r.AnchorImage.Value.Y - r.HeightImage / 2);
                    PointF p1 = new PointF(r.AnchorImage.Value.X + (float)nudWidth.Value / 2, r.AnchorImage.Value.Y + r.HeightImage / 2);

                    PointF p0Img = (PointF)r.Container.TargetControl.ImageToDisplay(p0);
                    PointF p1Img = (PointF)r.Container.TargetControl.ImageToDisplay(p1);

                    w = Math.Abs(p1Img.X - p0Img.X);
                }
                else
                {
                    w = (float)nudWidth.Value;
                }

                r.Width = w;
                // Lets the container recompute the array's derived state after a screen-space
                // change.
                r.Container.CompleteScreenAdjustment(r);

                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ResizeAnnotation);
                UpdateControls();
            }
        }

        /// <summary>
        /// Mirrors the width handler on the Y axis: the entered image height is mapped through the
        /// display and the Y distance becomes the screen Height.
        /// </summary>
        private void nudHeight_ValueChanged(object sender, EventArgs e)
        {
            if (this.inUpdate)
                return;

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                originalAnnotation = r.Replicate();

                float h;
                if (showImageCoords)
                {
                    PointF p0 = new PointF(r.AnchorImage.Value.X - r.WidthImage / 2, r.AnchorImage.Value.Y - (float)nudHeight.Value / 2);
                    PointF p1 = new PointF(r.AnchorImage.Value.X + r.WidthImage / 2, r.AnchorImage.Value.Y + (float)nudHeight.Value / 2);

                    PointF p0Img = (PointF)r.Container.TargetControl.ImageToDisplay(p0);
                    PointF p1Img = (PointF)r.Container.TargetControl.ImageToDisplay(p1);

                    h = Math.Abs(p1Img.Y - p0Img.Y);
                }
                else
                {
                    h = (float)nudHeight.Value;
                }

                r.Height = h;
                r.Container.CompleteScreenAdjustment(r);

                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ResizeAnnotation);
                UpdateControls();
            }
        }

        /// <summary>
        /// The new image X, combined with the current image Y, is converted to a screen anchor,
        /// because the array is moved through AnchorScreen.
        /// </summary>
        private void nudLocX_ValueChanged(object sender, EventArgs e)
        {
            if (this.inUpdate)
                return;

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                originalAnnotation = r.Replicate();

                if (showImageCoords)
                {
                    PointF p = new PointF((float)nudLocX.Value, r.AnchorImage.Value.Y);
                    r.AnchorScreen = (PointF)_annotationContainer.TargetControl.ImageToDisplay(p);
                }
                else
                {
                    r.AnchorScreen = new PointF((float)nudLocX.Value, r.AnchorScreen.Y);
                }
                this._annotationContainer.CompleteScreenAdjustment(r);

                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);
                UpdateControls();
            }
        }

        /// <summary>
        /// Same as the X handler with the roles swapped: the new image Y keeps the current image X.
        /// </summary>
        private void nudLocY_ValueChanged(object sender, EventArgs e)
        {
            if (this.inUpdate)
                return;

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                originalAnnotation = r.Replicate();

                if (showImageCoords)
                {
                    PointF p = new PointF(r.AnchorImage.Value.X, (float)nudLocY.Value);
                    r.AnchorScreen = (PointF)_annotationContainer.TargetControl.ImageToDisplay(p);
                }
                else
                {
                    r.AnchorScreen = new PointF(r.AnchorScreen.X, (float)nudLocY.Value);
                }
                this._annotationContainer.CompleteScreenAdjustment(r);

                NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);
                UpdateControls();
            }
        }

        /// <summary>
        /// Order is container first, then the target control with before-and-after states, then a
        /// form refresh; RescaleROI additionally tells the container that ROI data was rescaled
        /// before the general change notice.
        /// </summary>
        protected void NotifyAnnotationChanged(ObjectAction.ObjectActionType type)
        {
            if (type == ObjectAction.ObjectActionType.RescaleROI)
            {
                _annotationContainer.NotifyRoiDataRescaled();
            }

            _annotationContainer.AnnotationPropertiesChanged();
            if (_targetControl != null)
            {
                _targetControl.AnnotationPropertiesChanged(this, type, _activeAnnotation, this.originalAnnotation);
            }
            UpdateControls();
        }


        /// <summary>
        /// Persists a new position only when the form is on screen and the location actually
        /// differs, so parking the form off screen never overwrites the saved place.
        /// </summary>
        protected override void OnResizeEnd(EventArgs e)
        {
            if (this._prefs != null)
            {
                if (this.Location != _annotationContainer.PointOffScreen && this.Location != _prefs.DialogLocation)
                    this._prefs.DialogLocation = this.Location;
            }
            base.OnResizeEnd(e);
        }
        protected override void OnMove(EventArgs e)
        {
            if (this._prefs != null)
            {
                if (this.Location != _annotationContainer.PointOffScreen && this.Location != _prefs.DialogLocation)
                    this._prefs.DialogLocation = this.Location;
            }
            base.OnMove(e);

        }

        /// <summary>
        /// For callers that changed the active annotation outside this form: finishes the screen
        /// adjustment and sends a general change notice.
        /// </summary>
        public void ExternValueChanged ()
        {
            if (_activeAnnotation != null)
            {               
                this._annotationContainer.CompleteScreenAdjustment(_activeAnnotation);
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// The form is reused rather than closed: a user close discards the array being edited,
        /// saves preferences, cancels the close, hides the form and clears the container's active
        /// annotation. Other close reasons let the form close normally.
        /// </summary>
        private void RoiArrayPropertiesDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                // loading a new image -- we can't actually close until we unhook all the events from hierarchyAccess
                return;
            }
            if (e.CloseReason == CloseReason.UserClosing)
            {
                RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
                if (r != null)
                {
                    _annotationContainer.RemoveAnnotation(r, true);

                }
                if (_prefs != null)
                {
                    _prefs.Save();
                }
                e.Cancel = true;
                this.Hide();
                _annotationContainer.ActivateAnnotation((Annotation)null);
            }
        }

        /// <summary>
        /// Makes the image control's form the owner so this window stays with it, and drops TopMost
        /// set by the designer.
        /// </summary>
        private void RoiArrayPropertiesDialog_Load(object sender, EventArgs e)
        {
            Owner = _targetControl.ParentForm;
            TopMost = false;
            this._annotationContainer.AssocImageControl.CheckParentForm();

            // Measured once, after the window exists: borders are the total height minus the
            // client height; buttons take their own height plus twice the gap below Cancel.
            // Example: client bottom 200, Cancel bottom 190, height 23 gives 43.
            if (bordersHeight == 0)
            {
                bordersHeight = this.Height - this.ClientRectangle.Height;
                buttonsHeight = 2 * (this.ClientRectangle.Bottom - this.btnCancel.Bottom) + this.btnCancel.Height;

                UpdateControls();
            }

            // Placement order: a saved preference location, clamped to the screen; else, when no
            // location is set, the target's top-right corner shifted left by the form width; else
            // the current location clamped to the screen.
            if (!_prefs.DialogLocation.IsEmpty && this.Location != _prefs.DialogLocation)
            {
                this.Location = DisplayPosition.VerifyPosition (_prefs.DialogLocation, new Size(this.Width, this.Height));
            }
            else if (this.Location.IsEmpty)
            {
                Point pt = _targetControl.TargetTopRight;
                pt.Offset(-this.Width, 0);
                this.Location = DisplayPosition.VerifyPosition(pt, new Size(this.Width, this.Height));
            }
            else
            {
                Point pt = DisplayPosition.VerifyPosition(this.Location, new Size(this.Width, this.Height));
                if (pt != this.Location)
                {
                    this.Location = pt;
                }
            }

            // Remembers this position so later showings can restore it.
            _lastVisLoc = this.Location;

        }
        /// <summary>
        /// Identify the currently focused control - Use PropertiesDialog.KeyDown to evaluate keys
        /// input for nudge and resize functions - Don't do those things if the user is mid-edit
        /// in a field such as name or resize manually
        /// </summary>
        /// <param name="focusedControl"></param>
        /// <param name="focusedText"></param>
        protected void CheckFocus(out Control focusedControl, out bool focusedText)
        {
            // Walks down from the top-level control that contains focus, one level at a time,
            // until no child contains focus; the deepest control found is the focused one.
            focusedControl = null;
            focusedText = false;

            // Identify the currently focused control
            for (int i = 0; i < this.Controls.Count; i++)
            {
                Control c = this.Controls[i];
                if (c.ContainsFocus)
                {
                    while (c.Controls.Count > 0)
                    {
                        Control parent = c;
                        for (int j = 0; j < c.Controls.Count; j++)
                        {
                            Control d = c.Controls[j];
                            if (d.ContainsFocus)
                            {
                                c = d;
                                break;
                            }
                        }
                        // No child took the focus at this level, so the walk stops here instead of
                        // looping forever.
                        if (c == parent) break;
                    }

                    focusedControl = c;
                    break;
                }
            }

            if (focusedControl != null)
            {
                // UpDownBase covers the NumericUpDown fields, so any value field counts as text
                // editing.
                if (focusedControl is TextBox || focusedControl is RichTextBox || focusedControl is System.Windows.Forms.UpDownBase)
                {
                    focusedText = true;
                }
            }
        }

        /// <summary>
        /// With KeyPreview on, the form sees keys before its controls: Delete removes the active
        /// annotation and arrows nudge it, but neither while a text or numeric field has focus;
        /// Shift+Alt+F and Shift+Alt+B change its drawing order regardless of focus.
        /// </summary>
        public void RoiArrayPropertiesDialog_KeyDown(object sender, KeyEventArgs e)
        {
            Control focusedControl;
            bool focusedText;

            this.CheckFocus(out focusedControl, out focusedText);

            // Deleting
            if (!focusedText && e.KeyCode == Keys.Delete)
            {
                if (_activeAnnotation != null)
                {
                    _annotationContainer.RemoveAnnotation(_activeAnnotation, true);
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                    e.Handled = true;
                }
            }

            // Nudging an annotation 
            if (!focusedText && this._activeAnnotation != null)
            {
                if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
                {
                    this.NudgeAnnotation(e.KeyCode);
                    e.Handled = true;
                }
            }

            // send to back/ bring to front
            if (e.Modifiers == (Keys.Shift | Keys.Alt) && this._activeAnnotation != null)
            {

                if (e.KeyCode == Keys.F)
                {
                    this._annotationContainer.BringAnnotationToFront(_activeAnnotation);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }

                else if (e.KeyCode == Keys.B)
                {
                    this._annotationContainer.SendAnnotationToBack(_activeAnnotation);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
            }

        }

        /// <summary>
        /// Lets the container know whether array editing is on screen, and reloads values each time
        /// the form appears.
        /// </summary>
        private void RoiArrayPropertiesDialog_VisibleChanged(object sender, EventArgs e)
        {
            this._annotationContainer.RoiArrayPropsEditActive = this.Visible;
            if (this.Visible)
                UpdateControls();
        }


        /// <summary>
        /// Arrow keys are normally used for focus navigation before KeyDown is raised; intercepting
        /// them here and returning true sends them to the nudge instead when no field is being
        /// edited.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            Control focusedControl;
            bool focusedText;

            this.CheckFocus(out focusedControl, out focusedText);

            if (!focusedText && _activeAnnotation != null)
            {
                switch (keyData)
                {
                    
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Up:
                    case Keys.Down:
                        this.NudgeAnnotation(keyData);
                        return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The helper is created lazily with DoNudgeAnnotation as its callback; the lock serialises
        /// key hits with the completion call that arrives from the background thread.
        /// </summary>
        protected void NudgeAnnotation(Keys keyData)
        {
            if (_nudgeHelper == null)
                _nudgeHelper = new ArrowNudgeHelper(_logger, DoNudgeAnnotation);

            lock(_nudgeHelper)
            {
                _nudgeHelper.NudgeKeyHit(keyData);
            }
        }

        /// <summary>
        /// Accepts a display point only if it maps to an image point within 0 to the image width
        /// and height, edges included; a failed conversion counts as invalid.
        /// </summary>
        protected bool IsValidImagePoint( PointF ptDsp)
        {
            PointF? pt = this._targetControl.DisplayToImage(ptDsp);
            if (pt == null)
                return false;

            PointF p = (PointF)pt;
            if (p.X < 0 || p.Y < 0)
                return false;


            SizeF s = (SizeF)this._targetControl.ImageSize;
            if (p.X > s.Width || p.Y > s.Height)
                return false;

            return true;
        }

        /// <summary>
        /// Moves the anchor by (dx, dy) screen pixels only if the new anchor still lands on the
        /// image, snapshotting the annotation first. The change notice is marshalled to the UI
        /// thread because it updates controls.
        /// </summary>
        private void DoNudgeAnnotation (float dx, float dy)
        {
            // invoked on a background thread
            try
            {
                PointF pt = _activeAnnotation.AnchorScreen;
                PointF ptNew = new PointF(pt.X + dx, pt.Y + dy);

                if(this.IsValidImagePoint(ptNew))
                {
                    pt = new PointF(_activeAnnotation.AnchorScreen.X + dx, _activeAnnotation.AnchorScreen.Y + dy);
                    originalAnnotation = _activeAnnotation.Replicate();
                    _activeAnnotation.AnchorScreen = pt;
                    this._annotationContainer.CompleteScreenAdjustment(_activeAnnotation);

                    this.Invoke(new Action(() =>
                        {
                            NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                        }));
                }
            }
            catch (Exception)
            {
                // there was some thread conflict 
            }

            // Runs whether or not the move succeeded, so the helper is always told the nudge
            // finished and can accept the next one.
            lock(_nudgeHelper)
            {
                this._nudgeHelper.DoNudgeComplete();
            }
        }

        /// <summary>
        /// Replaces the shared settings reference captured by the constructor.
        /// </summary>
        public void SetSharedPreferences(AppSettingsShared appSettingsShared)
        {
            this._appSettingsShared = appSettingsShared;
        }

        /// <summary>
        /// Public entry for refreshing the distance list and everything else after the container's
        /// locations change.
        /// </summary>
        public void UpdateRoiDistances()
        {
            UpdateControls();
        }

        /// <summary>
        /// Marks Delete as handled in the combo so the combo itself takes no action on it.
        /// </summary>
        private void combo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                e.Handled = true;
        }

        /// <summary>
        /// Swallows every typed character so the combo can only be changed by picking an item.
        /// </summary>
        private void combo_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Reports each move to the container so it can react to the dialog's position.
        /// </summary>
        private void RoiArrayPropertiesDialog_Move(object sender, EventArgs e)
        {
            _annotationContainer.PropertiesDialogMove(this);
        }

        /// <summary>
        /// Only on-screen positions reached after a layout are remembered, so the off-screen
        /// parking spot is never restored later.
        /// </summary>
        private void RoiArrayPropertiesDialog_LocationChanged(object sender, EventArgs e)
        {
            if (this.Location != _annotationContainer.PointOffScreen && _lastLocY > 0)
                this._lastVisLoc = this.Location;
        }

        /// <summary>
        /// Ignored during UpdateControls; a cleared selection leaves the array's distance as it
        /// was.
        /// </summary>
        private void cmbRoiDist_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.inUpdate)
                return;

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                if (cmbRoiDist.SelectedItem != null)
                {
                    r.Distance = (DistanceInfo)cmbRoiDist.SelectedItem;
                }
            }
        }

        /// <summary>
        /// At least one of rows or columns must stay at 2 or more. Example: with 1 column, lowering
        /// rows to 1 puts the field back to the array's row count under inUpdate so this handler
        /// does not run again; the change notice is still sent.
        /// </summary>
        private void nudRows_ValueChanged(object sender, EventArgs e)
        {
            if (this.inUpdate)
                return;

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                // At least one dimension has to be greater than one
                if ((r.ArrayColumns < 2) && (int)nudRows.Value < 2)
                {
                    inUpdate = true;
                    nudRows.Value = r.ArrayRows;
                    inUpdate = false;
                }
                else
                {                    
                    r.ArrayRows = (int)nudRows.Value;
                }
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Same rule as rows, checked against the current row count.
        /// </summary>
        private void nudCols_ValueChanged(object sender, EventArgs e)
        {
            if (this.inUpdate)
                return;

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                if ((r.ArrayRows < 2) && (int)nudCols.Value < 2)
                {
                    inUpdate = true;
                    nudCols.Value = r.ArrayColumns;
                    inUpdate = false;
                }
                else
                {
                    r.ArrayColumns = (int)nudCols.Value;
                }                    
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// The field's designer minimum is 8, so the array's ROI width never drops below that from
        /// here.
        /// </summary>
        private void nudRoiWidth_ValueChanged(object sender, EventArgs e)
        {
            if (this.inUpdate)
                return;

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                r.RoiWidth = (int)nudRoiWidth.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        private void nudRoiHeight_ValueChanged(object sender, EventArgs e)
        {
            if (this.inUpdate)
                return;

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                r.RoiHeight = (int)nudRoiHeight.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Checks the grid against the remaining capacity first: e.g. a maximum of 20 with 5 in use
        /// leaves 15, so a 4 by 4 grid of 16 is refused with a warning and nothing is created.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Figure out maximum number of ROIs/Locations to create
            int wanted = (int)this.nudRows.Value * (int)this.nudCols.Value;
            int available = this._annotationContainer.MaximumROIs - _annotationContainer.CurrentROICount;

            if (wanted > available)
            {
                string s = this._annotationContainer.ModalRoiStyle ? "Locations" : "ROIs";
                MessageBox.Show(string.Format("Please reduce the column and/or row counts to create no more than {0} {1}.", available, s), 
                                "Too many " + s + " specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }


            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                // Check the image size.
                var imageSize = _annotationContainer.TargetControl.ImageSize;
                var imageRect = new Rectangle(0, 0, imageSize.Width, imageSize.Height);

                int excluded = 0;

                // Each centre becomes one ROI of the array's ROI size, kept only if the whole
                // rectangle lies inside the image: the intersection equals the rectangle only when
                // nothing is clipped. Example: centre X 3 with width 8 starts at -1, so it is
                // excluded.
                PointF[] roiCenters = r.RoiCenters;
                for (int i = 0; i < roiCenters.Count(); i++)
                {
                    Point pt = Point.Round(roiCenters[i]);

                    // Integer halving: an odd width such as 9 puts the left edge 4 pixels from the
                    // centre.
                    var roiRect = new Rectangle(pt.X - r.RoiWidth / 2, pt.Y - r.RoiHeight / 2, r.RoiWidth, r.RoiHeight);

                    // Only create ROI if the full data is on the image.
                    if (Rectangle.Intersect(roiRect, imageRect) == roiRect)
                    {
                        Roi roi = new Roi(pt, default(enROICalculationMode), r.RoiWidth, r.RoiHeight, false);
                        _annotationContainer.AddROI(roi);
                    }
                    else
                    {
                        excluded++;
                    }
                }

                if (excluded > 0)
                {
                    string s = this._annotationContainer.ModalRoiStyle ? "Locations" : "ROIs";
                    string ss = s;
                    // Singular form for one excluded item: "ROIs" becomes "ROI" and "Locations"
                    // becomes "Location".
                    if (excluded == 1)
                        ss = ss.TrimEnd('s');
                    MessageBox.Show(string.Format("{0} {1} were not fully within the image and not retained.", excluded, ss),
                                        "All " + s + " not created", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                
                // The array itself is only a template; it is removed once its ROIs are added, and
                // the container is told an array was added.
                _annotationContainer.RemoveAnnotation(r, true);
                _annotationContainer.NotifyRoiArrayAdded();
            }

        }

        /// <summary>
        /// Discards the array being edited without creating any ROIs.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {

            RoiArrayContainer r = _activeAnnotation as RoiArrayContainer;
            if (r != null)
            {
                _annotationContainer.RemoveAnnotation(r, true);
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

        /// <summary>
        /// Builds the controls and wires their events. Decimal bounds written as int arrays with
        /// the last element -2147483648 have the sign bit set, so the advanced fields range from
        /// -5000 to 5000. The combo's resource items are placeholders, replaced by UpdateControls
        /// on the first load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoiArrayPropertiesDialog));
            this.nudWidth = new System.Windows.Forms.NumericUpDown();
            this.nudHeight = new System.Windows.Forms.NumericUpDown();
            this.pnlAdvTools = new System.Windows.Forms.Panel();
            this.nudAngle = new System.Windows.Forms.NumericUpDown();
            this.lblAngle = new System.Windows.Forms.Label();
            this.lblSize = new System.Windows.Forms.Label();
            this.lblCenter = new System.Windows.Forms.Label();
            this.lblY = new System.Windows.Forms.Label();
            this.lblX = new System.Windows.Forms.Label();
            this.nudLocX = new System.Windows.Forms.NumericUpDown();
            this.nudLocY = new System.Windows.Forms.NumericUpDown();
            this.btnHidden = new System.Windows.Forms.Button();
            this.pnlRoiDist = new System.Windows.Forms.Panel();
            this.lblRoiDist = new System.Windows.Forms.Label();
            this.cmbRoiDist = new System.Windows.Forms.ComboBox();
            this.pnlRowCol = new System.Windows.Forms.Panel();
            this.lblCols = new System.Windows.Forms.Label();
            this.lblRows = new System.Windows.Forms.Label();
            this.nudRows = new System.Windows.Forms.NumericUpDown();
            this.nudCols = new System.Windows.Forms.NumericUpDown();
            this.pnlWdHt = new System.Windows.Forms.Panel();
            this.lblHeight = new System.Windows.Forms.Label();
            this.lblWidth = new System.Windows.Forms.Label();
            this.nudRoiWidth = new System.Windows.Forms.NumericUpDown();
            this.nudRoiHeight = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHeight)).BeginInit();
            this.pnlAdvTools.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudAngle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocY)).BeginInit();
            this.pnlRoiDist.SuspendLayout();
            this.pnlRowCol.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudRows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCols)).BeginInit();
            this.pnlWdHt.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudRoiWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRoiHeight)).BeginInit();
            this.SuspendLayout();
            // 
            // nudWidth
            // 
            this.nudWidth.DecimalPlaces = 2;
            resources.ApplyResources(this.nudWidth, "nudWidth");
            this.nudWidth.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
            this.nudWidth.Minimum = new decimal(new int[] { 5000, 0, 0, -2147483648 });
            this.nudWidth.Name = "nudWidth";
            this.nudWidth.ValueChanged += new System.EventHandler(this.nudWidth_ValueChanged);
            // 
            // nudHeight
            // 
            this.nudHeight.DecimalPlaces = 2;
            resources.ApplyResources(this.nudHeight, "nudHeight");
            this.nudHeight.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
            this.nudHeight.Minimum = new decimal(new int[] { 5000, 0, 0, -2147483648 });
            this.nudHeight.Name = "nudHeight";
            this.nudHeight.ValueChanged += new System.EventHandler(this.nudHeight_ValueChanged);
            // 
            // pnlAdvTools
            // 
            resources.ApplyResources(this.pnlAdvTools, "pnlAdvTools");
            this.pnlAdvTools.Controls.Add(this.nudAngle);
            this.pnlAdvTools.Controls.Add(this.lblAngle);
            this.pnlAdvTools.Controls.Add(this.lblSize);
            this.pnlAdvTools.Controls.Add(this.lblCenter);
            this.pnlAdvTools.Controls.Add(this.lblY);
            this.pnlAdvTools.Controls.Add(this.lblX);
            this.pnlAdvTools.Controls.Add(this.nudLocX);
            this.pnlAdvTools.Controls.Add(this.nudLocY);
            this.pnlAdvTools.Controls.Add(this.nudWidth);
            this.pnlAdvTools.Controls.Add(this.nudHeight);
            this.pnlAdvTools.Name = "pnlAdvTools";
            // 
            // nudAngle
            // 
            this.nudAngle.DecimalPlaces = 1;
            resources.ApplyResources(this.nudAngle, "nudAngle");
            this.nudAngle.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
            this.nudAngle.Name = "nudAngle";
            this.nudAngle.ValueChanged += new System.EventHandler(this.nudAngle_ValueChanged);
            // 
            // lblAngle
            // 
            resources.ApplyResources(this.lblAngle, "lblAngle");
            this.lblAngle.Name = "lblAngle";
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
            this.nudLocX.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
            this.nudLocX.Minimum = new decimal(new int[] { 5000, 0, 0, -2147483648 });
            this.nudLocX.Name = "nudLocX";
            this.nudLocX.ValueChanged += new System.EventHandler(this.nudLocX_ValueChanged);
            // 
            // nudLocY
            // 
            this.nudLocY.DecimalPlaces = 2;
            resources.ApplyResources(this.nudLocY, "nudLocY");
            this.nudLocY.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
            this.nudLocY.Minimum = new decimal(new int[] { 5000, 0, 0, -2147483648 });
            this.nudLocY.Name = "nudLocY";
            this.nudLocY.ValueChanged += new System.EventHandler(this.nudLocY_ValueChanged);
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
            // pnlRowCol
            // 
            resources.ApplyResources(this.pnlRowCol, "pnlRowCol");
            this.pnlRowCol.Controls.Add(this.lblCols);
            this.pnlRowCol.Controls.Add(this.lblRows);
            this.pnlRowCol.Controls.Add(this.nudRows);
            this.pnlRowCol.Controls.Add(this.nudCols);
            this.pnlRowCol.Name = "pnlRowCol";
            // 
            // lblCols
            // 
            resources.ApplyResources(this.lblCols, "lblCols");
            this.lblCols.Name = "lblCols";
            // 
            // lblRows
            // 
            resources.ApplyResources(this.lblRows, "lblRows");
            this.lblRows.Name = "lblRows";
            // 
            // nudRows
            // 
            resources.ApplyResources(this.nudRows, "nudRows");
            this.nudRows.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.nudRows.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudRows.Name = "nudRows";
            this.nudRows.Value = new decimal(new int[] { 2, 0, 0, 0 });
            this.nudRows.ValueChanged += new System.EventHandler(this.nudRows_ValueChanged);
            // 
            // nudCols
            // 
            resources.ApplyResources(this.nudCols, "nudCols");
            this.nudCols.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.nudCols.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudCols.Name = "nudCols";
            this.nudCols.Value = new decimal(new int[] { 2, 0, 0, 0 });
            this.nudCols.ValueChanged += new System.EventHandler(this.nudCols_ValueChanged);
            // 
            // pnlWdHt
            // 
            resources.ApplyResources(this.pnlWdHt, "pnlWdHt");
            this.pnlWdHt.Controls.Add(this.lblHeight);
            this.pnlWdHt.Controls.Add(this.lblWidth);
            this.pnlWdHt.Controls.Add(this.nudRoiWidth);
            this.pnlWdHt.Controls.Add(this.nudRoiHeight);
            this.pnlWdHt.Name = "pnlWdHt";
            // 
            // lblHeight
            // 
            resources.ApplyResources(this.lblHeight, "lblHeight");
            this.lblHeight.Name = "lblHeight";
            // 
            // lblWidth
            // 
            resources.ApplyResources(this.lblWidth, "lblWidth");
            this.lblWidth.Name = "lblWidth";
            // 
            // nudRoiWidth
            // 
            resources.ApplyResources(this.nudRoiWidth, "nudRoiWidth");
            this.nudRoiWidth.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
            this.nudRoiWidth.Minimum = new decimal(new int[] { 8, 0, 0, 0 });
            this.nudRoiWidth.Name = "nudRoiWidth";
            this.nudRoiWidth.Value = new decimal(new int[] { 8, 0, 0, 0 });
            this.nudRoiWidth.ValueChanged += new System.EventHandler(this.nudRoiWidth_ValueChanged);
            // 
            // nudRoiHeight
            // 
            resources.ApplyResources(this.nudRoiHeight, "nudRoiHeight");
            this.nudRoiHeight.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
            this.nudRoiHeight.Minimum = new decimal(new int[] { 8, 0, 0, 0 });
            this.nudRoiHeight.Name = "nudRoiHeight";
            this.nudRoiHeight.Value = new decimal(new int[] { 8, 0, 0, 0 });
            this.nudRoiHeight.ValueChanged += new System.EventHandler(this.nudRoiHeight_ValueChanged);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // RoiArrayPropertiesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.pnlWdHt);
            this.Controls.Add(this.pnlRowCol);
            this.Controls.Add(this.pnlRoiDist);
            this.Controls.Add(this.btnHidden);
            this.Controls.Add(this.pnlAdvTools);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoiArrayPropertiesDialog";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RoiArrayPropertiesDialog_FormClosing);
            this.Load += new System.EventHandler(this.RoiArrayPropertiesDialog_Load);
            this.LocationChanged += new System.EventHandler(this.RoiArrayPropertiesDialog_LocationChanged);
            this.VisibleChanged += new System.EventHandler(this.RoiArrayPropertiesDialog_VisibleChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RoiArrayPropertiesDialog_KeyDown);
            this.Move += new System.EventHandler(this.RoiArrayPropertiesDialog_Move);
            ((System.ComponentModel.ISupportInitialize)(this.nudWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHeight)).EndInit();
            this.pnlAdvTools.ResumeLayout(false);
            this.pnlAdvTools.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudAngle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLocY)).EndInit();
            this.pnlRoiDist.ResumeLayout(false);
            this.pnlRoiDist.PerformLayout();
            this.pnlRowCol.ResumeLayout(false);
            this.pnlRowCol.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudRows)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCols)).EndInit();
            this.pnlWdHt.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudRoiWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRoiHeight)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
