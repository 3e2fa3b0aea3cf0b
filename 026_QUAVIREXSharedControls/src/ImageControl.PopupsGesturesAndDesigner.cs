/*
 * Coordinates the pop-up preference panels that float over the image and provides the rest of the
 * control's glue code. Each "requested" handler toggles its panel. When the panel opens, the
 * handler first closes any other open panels, so only one is visible at a time. It then calls the
 * matching Set…State method to enable and focus the panel, or to disable and hide it. The
 * info-message helpers show a one-time help dialog and save the "don't show again" choice through
 * the shared-settings callback. Touch gestures are turned into panel scrolling and rate-limited
 * zoom steps on the inner zoom/pan view, and the designer section builds the top button strip.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.AutoAssetAlarm;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;
using ImageAccess;
using Alteridem.WinTouch;
namespace QUAVIREX.Shared.Controls
{
    public partial class ImageControl : UserControl
    {
        /// <summary>
        /// Does nothing unless the uncalibrated motion map mode is on. The panel is created on
        /// first use, so the later Visible and Close calls never see null.
        /// </summary>
        private void OnMotionMapPrefsRequested_Uncal()
        {
            if (_motionMapPrefsControl_Uncal == null) CreateMotionMapPrefsControl_Uncal();
            if (_motionMapState_Uncal)
            {
                // The visibility flip makes the same request both open and close the panel. The
                // follow-up state call then makes Enabled and focus match the new visibility.
                _motionMapPrefsControl_Uncal.Visible = !_motionMapPrefsControl_Uncal.Visible;
                if (_motionMapPrefsControl_Uncal.Visible)
                {
                    // Before opening, each other pop-up that is currently shown is closed. The
                    // list leaves out this panel itself, so two panels never overlap on screen.
                    if (_alignOvlyPrefs != null && _alignOvlyPrefs.Visible)
                    {
                        _alignOvlyPrefs.Close();
                    }
                    // These two pop-ups are tracked by bool flags rather than by Visible. Their
                    // close handlers are called directly with null arguments, which works because
                    // they ignore sender and e.
                    if (_showAmplSpanSlider) _transAmplSpanControl_CloseRequest(null, null);
                    if (_showMotVectPrefs) _motionVectorPrefsControl_CloseRequest(null, null);
                    if (_motionMapPrefsControl != null && _motionMapPrefsControl.Visible)
                    {
                        _motionMapPrefsControl.Close();
                    }
                    if (_phaseMapPrefsControl_Uncal != null && _phaseMapPrefsControl_Uncal.Visible)
                    {
                        _phaseMapPrefsControl_Uncal.Close();
                    }
                    if (_alarmOverlayPrefsControl != null && _alarmOverlayPrefsControl.Visible)
                    {
                        _alarmOverlayPrefsControl.Close();
                    }
                }
                // This runs after both opening and closing, so the Enabled and focus state always
                // follows the final visibility.
                SetMotionMapPrefsControlState_Uncal();
            }
        }

        /// <summary>
        /// Keeps the calibrated motion map panel consistent. It is enabled and focused only when
        /// the mode is on and the panel is visible. In every other case it is disabled and hidden,
        /// so turning the mode off also hides an open panel.
        /// </summary>
        private void SetMotionMapPrefsControlState()
        {
            if (_motionMapPrefsControl == null) CreateMotionMapPrefsControl();
            if (_motionMapState && _motionMapPrefsControl.Visible)
            {
                _motionMapPrefsControl.Enabled = true;
                _motionMapPrefsControl.Focus();
            }
            else
            {
                _motionMapPrefsControl.Enabled = false;
                _motionMapPrefsControl.Visible = false;
            }
        }

        /// <summary>
        /// Same rule as the calibrated version, applied to the uncalibrated motion map mode flag
        /// and its panel.
        /// </summary>
        private void SetMotionMapPrefsControlState_Uncal()
        {
            if (_motionMapPrefsControl_Uncal == null) CreateMotionMapPrefsControl_Uncal();
            if (_motionMapState_Uncal && _motionMapPrefsControl_Uncal.Visible)
            {
                _motionMapPrefsControl_Uncal.Enabled = true;
                _motionMapPrefsControl_Uncal.Focus();
            }
            else
            {
                _motionMapPrefsControl_Uncal.Enabled = false;
                _motionMapPrefsControl_Uncal.Visible = false;
            }
        }

        // phasemap
        private void OnPhaseMapPrefsRequested_Uncal()
        {
            // The panel is created lazily on first request. Visibility only toggles while the
            // phase map mode flag is set.
            if (_phaseMapPrefsControl_Uncal == null) CreatePhaseMapPrefsControl();
            if (_phaseMapState)
            {
                _phaseMapPrefsControl_Uncal.Visible = !_phaseMapPrefsControl_Uncal.Visible;
                if (_phaseMapPrefsControl_Uncal.Visible)
                {
                    if (_alignOvlyPrefs != null && _alignOvlyPrefs.Visible)
                    {
                        _alignOvlyPrefs.Close();
                    }
                    if (_showAmplSpanSlider) _transAmplSpanControl_CloseRequest(null, null);
                    if (_showMotVectPrefs) _motionVectorPrefsControl_CloseRequest(null, null);
                    if (_motionMapPrefsControl != null && _motionMapPrefsControl.Visible)
                    {
                        _motionMapPrefsControl.Close();
                    }
                    // Opening the phase map panel closes both motion map panels, the calibrated
                    // and the uncalibrated one, along with the other overlays.
                    if(_motionMapPrefsControl_Uncal != null && _motionMapPrefsControl_Uncal.Visible)
                    {
                        _motionMapPrefsControl_Uncal.Close();
                    }
                    if (_alarmOverlayPrefsControl != null && _alarmOverlayPrefsControl.Visible)
                    {
                        _alarmOverlayPrefsControl.Close();
                    }
                }
                SetPhaseMapPrefsControlState_Uncal();
            }
        }

        /// <summary>
        /// Shows the phase map panel enabled and focused only while _phaseMapState is set and the
        /// panel is visible. Otherwise it forces the panel disabled and hidden.
        /// </summary>
        private void SetPhaseMapPrefsControlState_Uncal()
        {
            if (_phaseMapPrefsControl_Uncal == null) CreatePhaseMapPrefsControl();
            if (_phaseMapState && _phaseMapPrefsControl_Uncal.Visible)
            {
                _phaseMapPrefsControl_Uncal.Enabled = true;
                _phaseMapPrefsControl_Uncal.Focus();
            }
            else
            {
                _phaseMapPrefsControl_Uncal.Enabled = false;
                _phaseMapPrefsControl_Uncal.Visible = false;
            }
        }


        /// <summary>
        /// Toggles the alarm overlay preferences panel while the alarm overlay mode is on. On
        /// opening it closes every other pop-up this file manages, including both motion map panels
        /// and the phase map panel.
        /// </summary>
        private void OnAlarmOverlayPrefsRequested()
        {
            if (_alarmOverlayPrefsControl == null) CreateAlarmOverlayPrefsControl();
            if (_alarmOverlayState)
            {
                _alarmOverlayPrefsControl.Visible = !_alarmOverlayPrefsControl.Visible;
                if (_alarmOverlayPrefsControl.Visible)
                {
                    if (_alignOvlyPrefs != null && _alignOvlyPrefs.Visible)
                    {
                        _alignOvlyPrefs.Close();
                    }
                    if (_showAmplSpanSlider) _transAmplSpanControl_CloseRequest(null, null);
                    if (_showMotVectPrefs) _motionVectorPrefsControl_CloseRequest(null, null);
                    if (_motionMapPrefsControl != null && _motionMapPrefsControl.Visible)
                    {
                        _motionMapPrefsControl.Close();
                    }
                    if (_motionMapPrefsControl_Uncal != null && _motionMapPrefsControl_Uncal.Visible)
                    {
                        _motionMapPrefsControl_Uncal.Close();
                    }
                    if (_phaseMapPrefsControl_Uncal != null && _phaseMapPrefsControl_Uncal.Visible)
                    {
                        _phaseMapPrefsControl_Uncal.Close();
                    }
                }
                SetAlarmOverlayPrefsControlState();
            }
        }

        /// <summary>
        /// Enabled and focused only when the alarm overlay mode is on and the panel is visible.
        /// Otherwise it is disabled and hidden.
        /// </summary>
        private void SetAlarmOverlayPrefsControlState()
        {
            if (_alarmOverlayPrefsControl == null) CreateAlarmOverlayPrefsControl();
            if (_alarmOverlayState && _alarmOverlayPrefsControl.Visible)
            {
                _alarmOverlayPrefsControl.Enabled = true;
                _alarmOverlayPrefsControl.Focus();
            }
            else
            {
                _alarmOverlayPrefsControl.Enabled = false;
                _alarmOverlayPrefsControl.Visible = false;
            }
        }

        /// <summary>
        /// Clears _showAmplSpanSlider first, so later checks of that flag skip this slider. It also
        /// serves as the slider's own close event handler, which is why it has an event signature.
        /// </summary>
        private void _transAmplSpanControl_CloseRequest(object sender, EventArgs e)
        {
            _showAmplSpanSlider = false;
            _transAmplSpanControl.Enabled = false;
            _transAmplSpanControl.Visible = false;
        }
        /// <summary>
        /// Forwards the panel's change straight to this control's public event, passing the recalc
        /// flag through. The null-conditional Invoke makes it a no-op when nobody has subscribed.
        /// </summary>
        private void MotionMapPrefsControl_PrefsChanged(object sender, MotionMapPrefs prefs, bool recalc)
        {
            MotionMapPrefsChanged?.Invoke(sender, prefs, recalc);
        }

        /// <summary>
        /// Uncalibrated counterpart of the forwarder above, with its own prefs type and event.
        /// </summary>
        private void MotionMapPrefsControl_PrefsChanged_Uncal(object sender, MotionMapPrefs_Uncal prefs, bool recalc)
        {
            MotionMapPrefsChanged_Uncal?.Invoke(sender, prefs, recalc);
        }

        /// <summary>
        /// Shows the annotation help dialog unless the shared setting suppresses it, and does
        /// nothing when no shared settings object is set. Touch mode always gets the touch dialog.
        /// Otherwise the app ID "Modal Amplified" (compared ignoring case) selects the modal
        /// variant, and any other ID gets the plain one.
        /// </summary>
        private void ManageAnnotationInfoMessage()
        {
            if (_appSettingsShared != null)
            {
                if (!_appSettingsShared.DontShowAnnotationInfoDlg) //if checkbox settings say to show it
                {
                    // Starts as Cancel so any close other than OK leaves the saved setting
                    // untouched.
                    DialogResult dr = DialogResult.Cancel;
                    bool dontShow = false;
                    if (_touchUIMode)
                    {
                        AnnotationInfoTouchDlg dlg = new AnnotationInfoTouchDlg();
                        dr = dlg.ShowDialog(this);
                        if (dr == DialogResult.OK)
                        {
                            dontShow = dlg.GetDontShow();
                        }
                    }
                    else
                    {
                        if (_appID.Equals("Modal Amplified", StringComparison.InvariantCultureIgnoreCase))
                        {
                            AnnotationInfoModalDlg dlg = new AnnotationInfoModalDlg();
                            dr = dlg.ShowDialog(this);
                            if (dr == DialogResult.OK)
                            {
                                dontShow = dlg.GetDontShow();
                            }
                        }
                        else
                        {
                            AnnotationInfoDlg dlg = new AnnotationInfoDlg();
                            dr = dlg.ShowDialog(this);
                            if (dr == DialogResult.OK)
                            {
                                dontShow = dlg.GetDontShow();
                            }
                        }
                    }
                    // The setting is written, and the change callback fired, only when the user
                    // confirmed with OK and the checkbox differs from the stored value. Example:
                    // stored false, user ticks the box and clicks OK, so it becomes true and _spcd
                    // runs once.
                    if (dr == DialogResult.OK && dontShow != _appSettingsShared.DontShowAnnotationInfoDlg)
                    {
                        _appSettingsShared.DontShowAnnotationInfoDlg = dontShow;
                        if (_spcd != null)
                            _spcd();
                    }
                }
            }
        }

        /// <summary>
        /// Help for regions of interest comes in two flavours. When the annotation container uses
        /// the modal ROI style, the location dialog and its DontShowLocationInfoDlg flag are used.
        /// Otherwise the ROI dialog and DontShowRoiInfoDlg are used. The &amp;&amp; short-circuit
        /// means the container is only asked about its style when settings exist.
        /// </summary>
        private void ManageRoiInfoMessage()
        {
            bool dontShow = _appSettingsShared != null && (_annotationContainer.ModalRoiStyle ? _appSettingsShared.DontShowLocationInfoDlg : _appSettingsShared.DontShowRoiInfoDlg);
            if (_appSettingsShared != null)
            {
                if (!dontShow) //if checkbox settings say to show it
                {
                    DialogResult dr = DialogResult.Cancel;
                    bool newDontShow = false;
                    // The modal ROI style is checked before touch mode, so a touch UI in modal
                    // style still gets the location dialog.
                    if (_annotationContainer.ModalRoiStyle)
                    {
                        LocationInfoDlg dlg = new LocationInfoDlg();
                        dr = dlg.ShowDialog(this);
                        if (dr == DialogResult.OK)
                        {
                            newDontShow = dlg.GetDontShow();
                        }
                    }
                    else
                    {
                        if (_touchUIMode)
                        {
                            RoiInfoTouchDlg dlg = new RoiInfoTouchDlg();
                            dr = dlg.ShowDialog(this);
                            if (dr == DialogResult.OK)
                            {
                                newDontShow = dlg.GetDontShow();
                            }
                        }
                        else
                        {
                            RoiInfoDlg dlg = new RoiInfoDlg();
                            dr = dlg.ShowDialog(this);
                            if (dr == DialogResult.OK)
                            {
                                newDontShow = dlg.GetDontShow();
                            }
                        }
                    }
                    // The new value is compared with the flag that was read at the top and written
                    // back to that same flag. Example: modal style with DontShowLocationInfoDlg
                    // false, user ticks the box and clicks OK, so only DontShowLocationInfoDlg
                    // becomes true and the callback fires.
                    if (dr == DialogResult.OK && newDontShow != dontShow)
                    {
                        if(_annotationContainer.ModalRoiStyle)
                        {
                            _appSettingsShared.DontShowLocationInfoDlg = newDontShow;
                        }
                        else
                        {
                            _appSettingsShared.DontShowRoiInfoDlg = newDontShow;
                        }

                        if (_spcd != null)
                            _spcd();
                    }
                }
            }
        }

        /// <summary>
        /// ROI-array help uses a single dialog whatever the touch mode or ROI style. It follows the
        /// same rule: save and notify only on OK with a changed checkbox.
        /// </summary>
        private void ManageRoiArrayInfoMessage()
        {
            if (_appSettingsShared != null)
            {
                if (!_appSettingsShared.DontShowRoiArrayInfoDlg) //if checkbox settings say to show it
                {
                    bool dontShow = false;
                    LocationArrayInfoDlg dlg2 = new LocationArrayInfoDlg();
                    DialogResult dr = dlg2.ShowDialog(this);
                    if (dr == DialogResult.OK)
                        dontShow = dlg2.GetDontShow();
                    if (dr == DialogResult.OK && dontShow != _appSettingsShared.DontShowRoiArrayInfoDlg)
                    {
                        _appSettingsShared.DontShowRoiArrayInfoDlg = dontShow;
                        if (_spcd != null)
                            _spcd();
                    }
                }
            }
        }

        /// <summary>
        /// Stores the callback that the Manage…InfoMessage methods call after changing a shared
        /// "don't show" flag. Passing null turns off notification.
        /// </summary>
        public void SetSharedPreferencesChangedDelegate(SharedPreferencesChangedDelegate spcd)
        {
            _spcd = spcd;
        }
        /// <summary>
        /// Stores the callback for current segments. Calling this again replaces any earlier
        /// callback.
        /// </summary>
        public void SetCurrentSegmentsDelegate(CurrentSegmentsDelegate csd)
        {
            _csd = csd;
        }

        /// <summary>
        /// The base handler runs first. Then the floating panels are closed, because they should
        /// not stay open once focus moves to another control.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            ClosePopupControls();
        }

        /// <summary>
        /// Closes the amplitude-span slider, the motion-vector panel, both motion map panels and
        /// the uncalibrated phase map panel, if each is open. Panels that are already closed or not
        /// yet created are skipped.
        /// </summary>
        public void ClosePopupControls()
        {
            if (_showAmplSpanSlider) _transAmplSpanControl_CloseRequest(null, null);
            if (_showMotVectPrefs) _motionVectorPrefsControl_CloseRequest(null, null);
            if (_motionMapPrefsControl != null && _motionMapPrefsControl.Visible)
            {
                _motionMapPrefsControl.Close();
            }
            if (_motionMapPrefsControl_Uncal != null && _motionMapPrefsControl_Uncal.Visible)
            {
                _motionMapPrefsControl_Uncal.Close();
            }
            if (_phaseMapPrefsControl_Uncal != null && _phaseMapPrefsControl_Uncal.Visible)
            {
                _phaseMapPrefsControl_Uncal.Close();
            }
        }

        //Public Routines
        public void EnablePasteOptions()
        {
            // This only switches paste options on. Nothing in this class switches them off again.
            imageZoomPan.ShowPasteOptions = true;
        }

        //Public bool so that the Region Of Interest button shows up in MLV in the ROI mode
        public bool EnableRoiOptions
        {
            get { return imageZoomPan.ShowRoiOptions; }
            set { imageZoomPan.ShowRoiOptions = value; }
        }


        //Image Info Routines
        public void AddImageInfoRect(System.Drawing.Color col, int width, int height)
        {
            // Passes the rectangle straight to the zoom/pan view, which owns the list.
            // ClearImageInfoRects below empties it.
            imageZoomPan.AddImageInfoRect(col, width, height);
        }

        public void ClearImageInfoRects()
        {
            imageZoomPan.ClearImageInfoRects();
        }

        /// <summary>
        /// Scrolls the controls strip horizontally with a finger pan. WinForms reports
        /// AutoScrollPosition as negative offsets but expects positive values when set, hence
        /// Math.Abs. Example: position X -100 and pan offset +20 gives a new X of 80, so the
        /// content follows the finger.
        /// </summary>
        private void gestureListenerPIC_OnPan(object sender, PanEventArgs e)
        {
            int targXpos = Math.Abs(panelImageControls.AutoScrollPosition.X) - e.PanOffset.X;
            Point pos = new Point(targXpos, panelImageControls.AutoScrollPosition.Y);
            panelImageControls.AutoScrollPosition = pos;
        }

        /// <summary>
        /// Throttles pinch zoom so one gesture does not zoom on every event. A new gesture resets
        /// the counter. A step happens only when the counter is 0, and when it reaches 8 the event
        /// resets it and is otherwise ignored. So event 1 zooms, events 2 to 8 count up, event 9
        /// resets, and event 10 zooms again.
        /// </summary>
        private void gestureListenerIZP_OnZoom(object sender, ZoomEventArgs e)
        {
            int ZoomLimit = 8; //So the user does not update the screen during each gesture
            if (e.Begin)
            {
                _zoomLimiter = 0;
            }
            // PercentChange above 1 means spreading (zoom in) and below 1 means pinching (zoom
            // out). Exactly 1 does nothing. Both directions share one counter, so switching
            // direction mid-gesture does not restart the throttle.
            if (e.PercentChange > 1)
            {
                //Zoom in

                if (_zoomLimiter == 0)
                {
                    ZoomIn();
                }
                else if (_zoomLimiter == ZoomLimit)
                {
                    _zoomLimiter = 0;
                    return;
                }
                _zoomLimiter++;
            }
            if (e.PercentChange < 1)
            {
                if (_zoomLimiter == 0)
                {
                    ZoomOut();
                }
                else if (_zoomLimiter == ZoomLimit)
                {
                    _zoomLimiter = 0;
                    return;
                }
                _zoomLimiter++;
            }
        }

        /// <summary>
        /// Pans the image view with a dead band of one pixel per axis, so offsets of -1, 0 and 1
        /// are ignored. The scroll amount is the offset times -2, and its sign already carries the
        /// direction. For example, an offset Y of 5 gives PanVert(-10) and -5 gives PanVert(10).
        /// </summary>
        private void gestureListenerIZP_Pan(object sender, PanEventArgs e)
        {
            int PanLimit = 1;
            float ScrollAmountV = (float)-2 * e.PanOffset.Y;
            float ScrollAmountH = (float)-2 * e.PanOffset.X;
            if (e.PanOffset.Y > PanLimit)
            {
                //Scroll Vertical Down

                imageZoomPan.PanVert(ScrollAmountV);
            }
            if (e.PanOffset.Y < -PanLimit)
            {
                //Scroll Vertical Up

                imageZoomPan.PanVert(ScrollAmountV);
            }
            if (e.PanOffset.X > PanLimit)
            {
                //Scroll Horizontal Right
                imageZoomPan.PanHorz(ScrollAmountH);
            }
            if (e.PanOffset.X < -PanLimit)
            {
                //Scroll Horizontal Left
                imageZoomPan.PanHorz(ScrollAmountH);
            }
        }

        public bool IsFilterSpecification { get; set; }

        public bool HideCropButton { get; set; }

        public bool ForceTransPathVisible { get; set; }

        /// <summary>
        /// Read straight from the zoom/pan view, so it follows the current zoom level. Check
        /// CanConvertScreenToImage before relying on it.
        /// </summary>
        public float ScreenToImageFactor
        {
            get { return imageZoomPan.ScreenToImageFactor; }
        }
        public bool CanConvertScreenToImage
        {
            get { return imageZoomPan.CanConvertScreenToImage; }
        }
        public bool UseSegmnetedObjectsAsAmpRegion { get; set; }
        public bool UseSegmnetedObjectsAsMapRegion { get; set; }
        public bool UseSegmnetedObjectsAsMapRegionUncal { get; set; }
        /// <summary>
        /// Stored in the zoom/pan view, not in this control.
        /// </summary>
        public bool AllowSegmentedObjectRegion
        {
            get { return imageZoomPan.AllowSegmentedObjectRegion; }
            set { imageZoomPan.AllowSegmentedObjectRegion = value; }
        }

        /// <summary>
        /// Returns the inner view itself, so callers can change it directly without going through
        /// this control's wrappers.
        /// </summary>
        public ImageZoomPan GetImageZoomPan()
        {
            return imageZoomPan;
        }

        #region Component Designer generated code

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // The components container owns the tooltip created in InitializeComponent, so
            // disposing it releases that tooltip. The base call then disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Delegate types for the events this control exposes. Most are notifications that return
        /// nothing. GetThresholdImageHandler is the only one that returns data, a byte array, to
        /// the caller.
        /// </summary>
        public delegate void AcqRoisActiveChangedHandler(object sender);
        public delegate void AlignmentOverlayChangedHandler(object sender);
        public delegate void AlignmentOverlayOpacityChangedHandler(object sender, int alignOvlyOpacityPct);
        public delegate void AnnotationCreateActionHandler(object sender, AnnotationMenuAction action);
        public delegate void AnnotationPastedHandler(object sender);
        public delegate void CreateActiveChangedHandler(object sender, bool createActive);
        public delegate void CropRequestHandler(object sender);
        public delegate void DistanceMarkerDragActionHandler(object sender, Annotation dm, DistanceMarkerDragActionType type);
        public delegate void DistancesEditChangedHandler(object sender, bool editActive);
        public delegate void EditActiveChangedHandler(object sender, bool editActive);
        public delegate void FilterRequestHandler(object sender);
        public delegate void FilterWizardRequestHandler(object sender, object param);
        public delegate void FrameGeometryChangeHandler(object sender);
        public delegate byte[] GetThresholdImageHandler();
        public delegate void ImageClickedHandler(object sender, System.Drawing.Point scnPt, System.Drawing.PointF imgPt, System.Windows.Forms.MouseButtons button);
        public delegate void LiveMAActiveChangedHandler(object sender, bool liveMAActive);
        public delegate void LowLightActiveChangedHandler(object sender, bool lowLightActive, float lowLightPercentage);
        public delegate void LowLightPercentageChangedHandler(object sender, float lowLightPercentage);
        public delegate void MeasLocsActiveChangedHandler(object sender);
        public delegate void MotionMapPrefsChangedHandler(object sender, MotionMapPrefs prefs, bool recalc);
        public delegate void MotionMapPrefsChangedHandler_Uncal(object sender, MotionMapPrefs_Uncal prefs, bool recalc);
        public delegate void NoiseReductionChangedHandler(object sender, bool noiseReductionActive);
        public delegate void ObjectsChangedHandler(object sender);
        public delegate void RegionChangedHandler(object sender, bool editActive, bool segmentActive, enRegionSegmentSense defSense);
        public delegate void RegionCreatorClosedHandler(object sender);
        public delegate void RegionSegmentCreateActionHandler(object sender, RegionSegmentCreateType type);
        public delegate void RoiChangedHandler(object sender);
        public delegate void RoiCreateActionHandler(object sender, RoiMenuAction action);
        public delegate void RoiHiddenChangedHandler(object sender, bool needCalc);
        public delegate void RotateRequestHandler(object sender);
        public delegate void SaturationActiveChangedHandler(object sender, bool saturationActive);
        public delegate void SimpleDelegate(object sender);
        public delegate void StabilizeRequestHandler(object sender);
        public delegate void ThresholdChangedHandler(object sender);
        public delegate void TransAmplActiveChangedHandler(object sender, bool transAmplActive, int transAmplSpan);
        public delegate void TransAmplSpanChangedHandler(object sender, int transAmplSpan);
        public delegate void TrimRequestHandler(object sender, bool enabled);

        /// <summary>
        /// Designer-built layout: a light 822 by 28 controls strip pinned at the top-left of an 822
        /// by 542 double-buffered control. The tooltip is registered with components for disposal,
        /// and Load and Resize are wired to this control's handlers. Layout is suspended while
        /// properties are set and resumed without forcing an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelImageControls = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // panelImageControls
            // 
            this.panelImageControls.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImageControls.Location = new System.Drawing.Point(0, 0);
            this.panelImageControls.Name = "panelImageControls";
            this.panelImageControls.Size = new System.Drawing.Size(822, 28);
            this.panelImageControls.TabIndex = 1;
            // 
            // ImageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.panelImageControls);
            this.DoubleBuffered = true;
            this.Name = "ImageControl";
            this.Size = new System.Drawing.Size(822, 542);
            this.Load += new System.EventHandler(this.ImageControl_Load);
            this.Resize += new System.EventHandler(this.ImageControl_Resize);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
