/*
 * Manages the toolbar buttons of the image control and the popups they open: the close check for
 * open annotations, the acquisition ROI and crop modes, measurement locations, motion vector
 * options, plot toggles, and the mapping and amplification region editors. Most toggles flip a
 * private flag and redraw their button: the Disable image means the mode is on and the Enable
 * image means it is off. They then tell listeners through events, or through the plot delegates
 * stored by SetPlotDelegates. Many Allow* setters act only when the value changes, and they call
 * AdjustImageControlPanel only once _imageControlsInitialized is set, so they can be assigned
 * before the panel is laid out. In touch UI mode, gestureListenerIZP_Enable reads the ROI, crop,
 * annotation and region flags to decide whether touch may pan and zoom. The region editors are
 * modeless forms; their FormClosed handlers put back the overlay that was hidden when the editor
 * opened and pass any new mask to the matching preferences control.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using QUAVIREX.Common.UI;
using ImageAccess;
using QUAVIREX.Segmentation;
using QUAVIREX.Calculations;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageControl : System.Windows.Forms.UserControl
    {
        // used to determine if there are unresolved issues wiht annotations
        public bool SafeToClose()
        {
            // Returns false while the annotation container reports an unfinished annotation. It
            // first activates that annotation so the user sees which one is blocking. A caller
            // that gets false must keep the current recording open.
            var unsafeAnnotation = _annotationContainer.GetUnsafeAnnotation();
            if (unsafeAnnotation != null)
            {
                _annotationContainer.ActivateAnnotation(unsafeAnnotation);
                MessageBox.Show("Please complete the selected annotation before closing the current recording");
                return false;
            }

            return true;
        }

        public event AnnotationCreateActionHandler AnnotationCreateAction;
        public event RoiCreateActionHandler RoiCreateAction;
        public event RegionSegmentCreateActionHandler RegionSegmentCreateAction;

        /// <summary>
        /// processes button controlling annoations display
        /// </summary>
        private void OnAnnotations()
        {
            // Cursor.Position is in screen coordinates, so the annotation context menu opens at
            // the pointer. It is read before any other step.
            var curPoint = System.Windows.Forms.Cursor.Position;
            ManageAnnotationInfoMessage();
            // While an unsafe annotation is active, the menu is not shown, so the user has to
            // finish that annotation first.
            if (_annotationContainer.UnsafeActiveAnnotation)
            {
                return;
            }

            ShowAnnotationContextMenuStrip(curPoint.X, curPoint.Y, true);
        }

        /// <summary>
        /// sets activation state for ROI button
        /// </summary>
        private void SetAcqRoiButtonState()
        {
            // The button is usable only when acquisition ROIs are enabled and live MA is off. In
            // every other case it is set to Inactive, its tooltip is cleared and it is disabled,
            // so clicks cannot reach buttonAcqROI_Click.
            if (_acqRoisEnabled && (!_liveMAActive))
            {
                if (_acqRoisActive)
                {
                    // While ROIs are active, the button shows its Disable image and the crop-mode
                    // tooltip. The other branch shows the Enable image and the ROI-mode tooltip.
                    buttonAcqROI.SetImage(enEnableDisableButtonState.Disable);
                    toolTip.SetToolTip(buttonAcqROI, QUAVIREX.Shared.Controls.Properties.Resources.ctx_AcqCropMode);
                    // For the application ID compared here, turning acquisition ROIs on also
                    // clears the touch-crop flag and puts the crop button back to Enable, so the
                    // two modes are never shown as on together.
                    if (_appID.Equals("MissionExplorer", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _acqCropTouch = false;
                        buttonCrop.SetImage(enEnableDisableButtonState.Enable);  // turn OFF crop mode if handled here and it's on
                    }
                }
                else
                {
                    buttonAcqROI.SetImage(enEnableDisableButtonState.Enable);
                    toolTip.SetToolTip(buttonAcqROI, QUAVIREX.Shared.Controls.Properties.Resources.ctx_AcqRoiMode);
                }

                // Zoom-pan is told the ROI mode in both branches, so its drawing mode follows the
                // button state.
                imageZoomPan.SetAcqRoiMode(_acqRoisActive);
                buttonAcqROI.Enabled = true;
            }
            else
            {
                buttonAcqROI.SetImage(enEnableDisableButtonState.Inactive);
                toolTip.SetToolTip(buttonAcqROI, string.Empty);
                buttonAcqROI.Enabled = false;
            }

            // In touch mode, gestures are turned off while ROIs are active so that touches can
            // draw ROIs. Turning them back on takes effect only if gestureListenerIZP_Enable's own
            // checks allow it.
            if (_touchUIMode)
            {
                if (_acqRoisActive)
                {
                    gestureListenerIZP_Enable(false);
                }
                else
                {
                    gestureListenerIZP_Enable(true);
                }
                // This check runs in touch mode whatever the ROI state is, so an active crop mode
                // is always turned off here.
                if (buttonCrop.CurrentState == enEnableDisableButtonState.Disable)
                {
                    buttonCrop.SetImage(enEnableDisableButtonState.Enable);  // turn OFF crop mode if handled here and it's on
                }
            }
        }

        /// <summary>
        /// When the value changes, the setter runs the same steps as a button click: button
        /// refresh, panel layout and the AcqRoisActiveChanged event. It skips the click handler's
        /// guards for live MA, ROI editing and BlockAcqROI.
        /// </summary>
        public bool AcquisitionROIsActive
        {
            set
            {
                if (_acqRoisActive != value)
                {
                    _acqRoisActive = value;
                    SetAcqRoiButtonState();
                    AdjustImageControlPanel();
                    if (AcqRoisActiveChanged != null)
                    {
                        AcqRoisActiveChanged(this);
                    }
                }
            }
            get
            {
                return _acqRoisActive;
            }
        }

        /// <summary>
        /// Read by buttonAcqROI_Click. It blocks only turning ROIs on from the button; turning them
        /// off is still allowed.
        /// </summary>
        public bool BlockAcqROI
        {
            set
            {
                _blockAcqRoiClicks = value;
            }
            get
            {
                return _blockAcqRoiClicks;
            }
        }

        private void buttonROIMode_Click()
        {
            // Only acts in touch UI mode. It toggles _touchRoisActive and switches gestures off
            // while touch ROIs are active, so a touch draws instead of panning.
            if (_touchUIMode)
            {
                if (!_touchRoisActive)
                {
                    _touchRoisActive = true;
                    buttonROIMode.SetState(enEnableDisableButtonState.Disable);
                    gestureListenerIZP_Enable(false);
                }
                else
                {
                    _touchRoisActive = false;
                    buttonROIMode.SetState(enEnableDisableButtonState.Enable);
                    gestureListenerIZP_Enable(true);
                }
            }
        }

        private void buttonAcqROI_Click(object sender, EventArgs e)
        {
            // SetAcqRoiButtonState disables this button while live MA is active, so a click in
            // that state is treated as an error and throws.
            if (_liveMAActive)
            {
                throw new Exception("buttonAcqROI_Click Live MA active!");
            }

            // ROIs cannot be turned off while the annotation container is editing an ROI; the
            // click is ignored.
            if (_acqRoisActive && _annotationContainer.IsRoiEditActive)
            {
                return;
            }

            // BlockAcqROI stops only the off-to-on change.
            if ((!_acqRoisActive) && (_blockAcqRoiClicks))
            {
                return;
            }

            // The flag is toggled first, then the button, the panel layout and the event follow,
            // in that order, so handlers see the new state.
            _acqRoisActive = !_acqRoisActive;
            SetAcqRoiButtonState();

            AdjustImageControlPanel();

            if (AcqRoisActiveChanged != null)
            {
                AcqRoisActiveChanged(this);
            }
        }

        public bool AllowMeasLocs
        {
            set
            {
                // Only a real change runs the update. The panel layout is refreshed only after the
                // image controls have been initialized.
                if (_allowMeasLocs != value)
                {
                    _allowMeasLocs = value;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
            get
            {
                return _allowMeasLocs;
            }
        }

        public bool MeasLocsActive
        {
            set
            {
                if (_measLocsActive != value)
                {
                    _measLocsActive = value;
                    // The button shows its Disable image while measurement locations are active,
                    // like the other mode buttons.
                    if (!_measLocsActive)
                    {
                        buttonMeasLocs.SetImage(enEnableDisableButtonState.Enable);
                    }
                    else
                    {
                        buttonMeasLocs.SetImage(enEnableDisableButtonState.Disable);
                    }
                    // ROI rendering is blocked whenever measurement locations are off, and allowed
                    // while they are on.
                    _annotationContainer.BlockRoiRender = !_measLocsActive;
                    // ROIs are refreshed before the event is raised, so the new BlockRoiRender
                    // value is used by any re-render.
                    imageZoomPan.RefreshROIs();

                    if (MeasLocsActiveChanged != null)
                    {
                        // Note: this event causes re-rendering of the image control, so needs ot come 
                        // after BlockRoiRender has been set for proper results
                        MeasLocsActiveChanged(this);
                    }
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
            get
            {
                return _measLocsActive;
            }
        }

        private void buttonMeasLocs_Click(object sender, EventArgs e)
        {
            // The click goes through the property so that the image, the ROI blocking, the event
            // and the layout all update together.
            this.MeasLocsActive = !_measLocsActive;
        }

        // enable or disable pan and zoom from touch based on UI state
        private void gestureListenerIZP_Enable(bool enable)
        {
            // Does nothing outside touch UI mode, so callers need no mode check of their own.
            if (!_touchUIMode)
            {
                return;
            }
            if (!enable)
            {
                if (_gestureListenerIZP != null)
                {
                    // Pan is turned off and zoom-pan stops ignoring left clicks, so touches reach
                    // it as clicks for drawing.
                    _gestureListenerIZP.DisablePan(true, this.imageZoomPan.Handle);
                    imageZoomPan.IgnoreLeftClick = false;
                }
            }
            else
            {
                // Gestures are turned back on only when the listener exists and no annotation is
                // being created or edited and no region is being created.
                if ((_gestureListenerIZP != null) && (!_annotationCreateActive) && (!_annotationEditActive) && (!_regionCreateActive))
                {
                    // With _acqRoiStyle set, active acquisition ROIs keep gestures off. Without
                    // it, active touch ROIs do. In either case the method returns and leaves
                    // gestures as they were.
                    if (_acqRoiStyle && _acqRoisActive)
                    {
                        return;
                    }
                    if (!_acqRoiStyle && _touchRoisActive)
                    {
                        return;
                    }
                    // Pan is turned on and zoom-pan ignores left clicks while touch pans the
                    // image.
                    _gestureListenerIZP.DisablePan(false, this.imageZoomPan.Handle);
                    imageZoomPan.IgnoreLeftClick = true;
                }
            }
        }

        // crop button control
        private void buttonCrop_Click(object sender, EventArgs e)
        {
            // Acquisition ROIs are turned off first, through the property. In touch mode a real
            // change there can reset the crop button to Enable, and the state check below reads
            // the button after that call.
            this.AcquisitionROIsActive = false;
            // The Enable image means crop is off, so this branch turns crop on. A button in any
            // other state, such as Inactive, matches neither branch and nothing happens.
            if (buttonCrop.CurrentState == enEnableDisableButtonState.Enable)
            {
                if (_appID.Equals("MissionExplorer", StringComparison.InvariantCultureIgnoreCase))
                {
                    // _acqCropTouch is set before AcqRoisActiveChanged is raised, so handlers of
                    // that event see the new crop flag.
                    _acqCropTouch = true;
                    if (AcqRoisActiveChanged != null)
                    {
                        AcqRoisActiveChanged(this);
                    }
                }
                if (_touchUIMode)
                {
                    // Gestures are turned off while cropping so a touch marks the crop rather than
                    // panning.
                    gestureListenerIZP_Enable(false);
                }
                buttonCrop.SetImage(enEnableDisableButtonState.Disable);
            }
            else if (buttonCrop.CurrentState == enEnableDisableButtonState.Disable)
            {
                if (_appID.Equals("MissionExplorer", StringComparison.InvariantCultureIgnoreCase))
                {
                    _acqCropTouch = false;
                    if (AcqRoisActiveChanged != null)
                    {
                        AcqRoisActiveChanged(this);
                    }
                }
                if (_touchUIMode)
                {
                    gestureListenerIZP_Enable(true);
                }
                buttonCrop.SetImage(enEnableDisableButtonState.Enable);
            }
        }

        // motion vector view controls
        public bool AllowMotionVectorOptions
        {
            set
            {
                // Only a real change runs the update. The layout update waits until the image
                // controls have been initialized.
                if (_allowMotVectOpts != value)
                {
                    _allowMotVectOpts = value;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
            get
            {
                return _allowMotVectOpts;
            }
        }

        private void OnMotVectClick()
        {
            // Clicks are ignored when the annotation container says motion vectors are not
            // possible, so the button state then stays as it is.
            if (_annotationContainer.MotionVectorsPossible)
            {
                _annotationContainer.ShowMotionVectors = !_annotationContainer.ShowMotionVectors;
                SetMotVectOptState();
            }
        }

        public void SetMotVectOptState()
        {
            // The Disable image and the "hide" tooltip mean vectors are currently shown; the
            // Enable image and the "show" tooltip mean they are hidden.
            if (_annotationContainer.ShowMotionVectors)
            {
                buttonMotVectOpt.SetState(enEnableDisableButtonState.Disable);
                toolTip.SetToolTip(buttonMotVectOpt, QUAVIREX.Shared.Controls.Properties.Resources.ID_MotionVectHide);
            }
            else
            {
                buttonMotVectOpt.SetState(enEnableDisableButtonState.Enable);
                toolTip.SetToolTip(buttonMotVectOpt, QUAVIREX.Shared.Controls.Properties.Resources.ID_MotionVectShow);
            }
        }

        /// <summary>
        /// displays motion vector preferences for this button
        /// when clicked
        /// </summary>
        private void OnMotVectPrefsClick()
        {
            // Toggles the preferences popup. When it opens, every other popup that is open is
            // closed first, so only one panel lies over the image.
            _showMotVectPrefs = !_showMotVectPrefs;
            if (_showMotVectPrefs)
            {
                if (_showAmplSpanSlider)
                {
                    // The amplitude span slider is closed through its own close handler, with null
                    // arguments, so its flag and state reset the usual way.
                    _transAmplSpanControl_CloseRequest(null, null);
                }

                if ((_motionMapPrefsControl != null) && (_motionMapPrefsControl.Visible))
                {
                    _motionMapPrefsControl.Close();
                }
                if ((_motionMapPrefsControl_Uncal != null) && (_motionMapPrefsControl_Uncal.Visible))
                {
                    _motionMapPrefsControl_Uncal.Close();
                }
                if ((_phaseMapPrefsControl_Uncal != null) && (_phaseMapPrefsControl_Uncal.Visible))
                {
                    _phaseMapPrefsControl_Uncal.Close();
                }
                if ((_alarmOverlayPrefsControl != null) && (_alarmOverlayPrefsControl.Visible))
                {
                    _alarmOverlayPrefsControl.Close();
                }
            }
            SetMotVectorPrefsState();
        }

        public void SetMotVectorPrefsState()
        {
            // The control is created once, on first use. It is hooked to CloseRequest, kept hidden
            // and added to this control's Controls, so later calls only show or hide it.
            if (_motionVectorPrefsControl == null)
            {
                _motionVectorPrefsControl = new MotionVectorPrefsControl(_logger, _annotationContainer, _appSettingsShared, _touchUIMode);
                _motionVectorPrefsControl.CloseRequest += new EventHandler(_motionVectorPrefsControl_CloseRequest);
                _motionVectorPrefsControl.Visible = false;
                this.Controls.Add(_motionVectorPrefsControl);
            }
            if (_showMotVectPrefs)
            {
                // Playback is stopped before the popup is shown, so settings are edited on a still
                // frame.
                if (_stopPlayback != null)
                {
                    _stopPlayback();
                }

                // Centers the popup under the button and places it 10 pixels below the panel.
                // Example: panel Left 100, button Left 200, button Width 40 and popup Width 300
                // give x = 100 + 200 + 20 - 150 = 170.
                int x = panelImageControls.Left + buttonMotVectOpt.Left + buttonMotVectOpt.Width / 2 - _motionVectorPrefsControl.Width / 2;
                _motionVectorPrefsControl.Location = new Point(x, panelImageControls.Bottom + 10);
                _motionVectorPrefsControl.Visible = true;
                _motionVectorPrefsControl.Enabled = true;
                _motionVectorPrefsControl.BringToFront();
                _motionVectorPrefsControl.Focus();
            }
            else
            {
                if (_motionVectorPrefsControl != null)
                {
                    // Hiding also disables the control, so it takes no input while it is out of
                    // view.
                    _motionVectorPrefsControl.Enabled = false;
                    _motionVectorPrefsControl.Visible = false;
                }
            }
        }

        private void _motionVectorPrefsControl_CloseRequest(object sender, EventArgs e)
        {
            // The close request clears the flag and reuses SetMotVectorPrefsState to hide the
            // popup, so the flag and what is visible stay in step.
            _showMotVectPrefs = false;
            this.SetMotVectorPrefsState();
        }

        // recording processing preference button states
        public bool EnableStabilize
        {
            // These four processing flags are only stored; setting them does not refresh any
            // button or layout here.
            get { return _enableStabilize; }
            set { _enableStabilize = value; }
        }

        public bool EnableTrim
        {
            get { return _enableTrim; }
            set { _enableTrim = value; }
        }

        public bool EnableRotate
        {
            get { return _enableRotate; }
            set { _enableRotate = value; }
        }

        public bool EnableCrop
        {
            get { return _enableCrop; }
            set { _enableCrop = value; }
        }

        public Rectangle GetCurrentVisibleImagePixelRectangle()
        {
            // Pixel rectangles are in image pixel coordinates. The screen rectangle and size below
            // are in control display coordinates, as zoom-pan reports them.
            return imageZoomPan.VisibleImagePixelRectangle;
        }

        public Rectangle GetCurrentRotatedVisibleImagePixelRectangle()
        {
            return imageZoomPan.RotatedVisibleImagePixelRectangle;
        }

        public Rectangle GetCurrentVisibleImageScreenRectangle()
        {
            return imageZoomPan.VisibleImageRectangle;
        }

        public Size GetCurrentFullImageScreenSize()
        {
            return imageZoomPan.FullImageScreenRectangle.Size;
        }

        public Size GetRawImageSize()
        {
            // The (int) casts drop any fractional part if zoom-pan reports the size as floating
            // point.
            return new Size((int)imageZoomPan.ImageWidth, (int)imageZoomPan.ImageHeight);
        }

        public bool AllowStereo
        {
            get { return imageZoomPan.AllowStereo; }
            set
            {
                // The stereo flag lives in zoom-pan. The ROI mode dropdown is rebuilt after each
                // change, as it is for the shaft and transient ROI flags, before the layout is
                // adjusted.
                if (imageZoomPan.AllowStereo != value)
                {
                    imageZoomPan.AllowStereo = value;
                    CreateRoiModeDropdown();
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        public bool AllowAI
        {
            // Stored only; no layout update follows a change.
            get { return _allowAI; }
            set { _allowAI = value; }
        }

        public bool AllowPlots
        {
            get { return _allowPlots; }
            set
            {
                if (_allowPlots != value)
                {
                    _allowPlots = value;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        public bool AllowROIMode
        {
            get { return _allowROIMode; }
            set
            {
                if (_allowROIMode != value)
                {
                    _allowROIMode = value;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        public bool AllowSpectrumPlots
        {
            get { return _allowSpectrumPlots; }
            set
            {
                if (_allowSpectrumPlots != value)
                {
                    _allowSpectrumPlots = value;
                    // The flag is also copied to the annotation container so that it follows the
                    // same setting. The same is done for orbit and transient plots.
                    _annotationContainer.AllowSpectrumPlots = _allowSpectrumPlots;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        public void ResetMapsForRecording(ImageAccess.RecordingProperties recProps)
        {
            // Only preference controls that already exist are reset for the new recording; ones
            // not yet created are skipped.
            if (_motionMapPrefsControl != null)
            {
                _motionMapPrefsControl.ResetForRecording(recProps);
            }
            if (_motionMapPrefsControl_Uncal != null)
            {
                _motionMapPrefsControl_Uncal.ResetForRecording(recProps);
            }
            if (_phaseMapPrefsControl_Uncal != null)
            {
                _phaseMapPrefsControl_Uncal.ResetForRecording(recProps);
            }
            if (_alarmOverlayPrefsControl != null)
            {
                _alarmOverlayPrefsControl.ResetForRecording(recProps);
            }
        }

        public bool AllowOrbitPlots
        {
            get { return _allowOrbitPlots; }
            set
            {
                if (_allowOrbitPlots != value)
                {
                    _allowOrbitPlots = value;
                    _annotationContainer.AllowOrbitPlots = _allowOrbitPlots;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        public bool AllowTrendPlots
        {
            get { return _allowTrendPlots; }
            set
            {
                if (_allowTrendPlots != value)
                {
                    _allowTrendPlots = value;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }


        public bool AllowTransientPlots
        {
            get { return _allowTransPlots; }
            set
            {
                if (_allowTransPlots != value)
                {
                    _allowTransPlots = value;
                    _annotationContainer.AllowTransientPlots = _allowTransPlots;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        public bool AllowShaftROIs
        {
            get { return _allowShaftRois; }
            set
            {
                if (_allowShaftRois != value)
                {
                    _allowShaftRois = value;
                    CreateRoiModeDropdown();
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        public bool AllowTransientROIs
        {
            get { return _allowTransRois; }
            set
            {
                if (_allowTransRois != value)
                {
                    _allowTransRois = value;
                    CreateRoiModeDropdown();
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        public void RecordingPlotsAllowed(bool recAllowSpectra, bool recAllowOrbits)
        {
            // The spectra permission is pushed into each map preference control that exists. The
            // orbit permission is only stored, and the alarm overlay control is not given either
            // one.
            _recAllowSpectra = recAllowSpectra;
            if (_motionMapPrefsControl != null)
            {
                _motionMapPrefsControl.AllowSpectra = _recAllowSpectra;
            }
            if (_motionMapPrefsControl_Uncal != null)
            {
                _motionMapPrefsControl_Uncal.AllowSpectra = _recAllowSpectra;
            }
            if (_phaseMapPrefsControl_Uncal != null)
            {
                _phaseMapPrefsControl_Uncal.AllowSpectra = _recAllowSpectra;
            }
            _recAllowOrbits = recAllowOrbits;
        }

        public bool AllowAmplificationRegion
        {
            set
            {
                // A write-only setter that acts only on a change. The button is refreshed only
                // when the region becomes allowed; when it is disallowed, only the layout is
                // adjusted.
                if (_allowAmplifyRegion != value)
                {
                    _allowAmplifyRegion = value;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }

                    if (_allowAmplifyRegion)
                    {
                        // SetAmplRegButtonState returns early while the button is disabled. The
                        // button is therefore re-enabled for a moment so its state can be
                        // refreshed, and disabled again afterward, which keeps its disabled
                        // status.
                        bool disabled = buttonAmplificationRegion.IsDisabled;
                        if (disabled)
                        {
                            buttonAmplificationRegion.Reenable();
                        }
                        SetAmplRegButtonState();
                        if (disabled)
                        {
                            buttonAmplificationRegion.Disable();
                        }
                    }
                }
            }
        }

        public void SetAmplRegButtonState()
        {
            // A disabled button keeps whatever state it had; nothing is changed until it is
            // re-enabled.
            if (buttonAmplificationRegion.IsDisabled)
            {
                return;
            }
            if (!_allowAmplifyRegion)
            {
                buttonAmplificationRegion.SetState(enEnableDisableButtonState.Inactive);
            }
            else
            {
                // The button shows Disable, meaning a region is present, when amplification
                // regions exist either in the annotation container or in the segmented object
                // manager. Otherwise it shows Enable.
                if (_annotationContainer.RegionSegmentsPresent(enRegionSetType.Amplification) || SegmentedObjectManager.Instance.RegionObjectsPresent(enRegionSetType.Amplification))
                {
                    buttonAmplificationRegion.SetState(enEnableDisableButtonState.Disable);
                }
                else
                {
                    buttonAmplificationRegion.SetState(enEnableDisableButtonState.Enable);
                }
            }
        }

        public bool AllowThresholdMapping
        {
            get { return _allowThresholdMapping; }
            set
            {
                if (value != _allowThresholdMapping)
                {
                    _allowThresholdMapping = value;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        /// <summary>
        /// The trend delegate is optional. Any delegate left null means toggling that plot only
        /// updates its button image.
        /// </summary>
        public void SetPlotDelegates(WaveformDisplayDelegate wdd, SpectrumDisplayDelegate sdd, OrbitDisplayDelegate odd,
            TransientPlotDisplayDelegate tdd, PathPlotDisplayDelegate pdd, TrendDisplayDelegate trdd = null)
        {
            _onDisplayWaveform = wdd;
            _onDisplaySpectrum = sdd;
            _onDisplayOrbit = odd;
            _onDisplayTransPlot = tdd;
            _onDisplayPath = pdd;
            _onDisplayTrend = trdd;
        }

        public void WaveformPlotVisible(bool visible)
        {
            // Sets the waveform plot's visibility from outside. Unlike the click handler, it acts
            // only on a real change, so the delegate is not called again when the state is already
            // the requested one. The next four methods follow the same pattern for their own
            // plots.
            if (_wfrmDisplayed != visible)
            {
                _wfrmDisplayed = visible;
                if (!_wfrmDisplayed)
                {
                    buttonWaveform.SetImage(enEnableDisableButtonState.Enable);
                }
                else
                {
                    buttonWaveform.SetImage(enEnableDisableButtonState.Disable);
                }
                if (_onDisplayWaveform != null)
                {
                    _onDisplayWaveform();
                }
            }
        }

        public void SpectrumPlotVisible(bool visible)
        {
            if (_specDisplayed != visible)
            {
                _specDisplayed = visible;
                if (!_specDisplayed)
                {
                    buttonSpectrum.SetImage(enEnableDisableButtonState.Enable);
                }
                else
                {
                    buttonSpectrum.SetImage(enEnableDisableButtonState.Disable);
                }
                if (_onDisplaySpectrum != null)
                {
                    _onDisplaySpectrum();
                }
            }
        }

        public void OrbitPlotVisible(bool visible)
        {
            if (_orbitDisplayed != visible)
            {
                _orbitDisplayed = visible;
                if (!_orbitDisplayed)
                {
                    buttonOrbit.SetImage(enEnableDisableButtonState.Enable);
                }
                else
                {
                    buttonOrbit.SetImage(enEnableDisableButtonState.Disable);
                }
                if (_onDisplayOrbit != null)
                {
                    _onDisplayOrbit();
                }
            }
        }

        public void TrendPlotVisible(bool visible)
        {
            if (_trendDisplayed != visible)
            {
                _trendDisplayed = visible;
                if (!_trendDisplayed)
                {
                    buttonTrend.SetImage(enEnableDisableButtonState.Enable);
                }
                else
                {
                    buttonTrend.SetImage(enEnableDisableButtonState.Disable);
                }
                if (_onDisplayTrend != null)
                {
                    _onDisplayTrend();
                }
            }
        }

        public void TransientPlotVisible(bool visible)
        {
            if (_transDisplayed != visible)
            {
                _transDisplayed = visible;
                if (!_transDisplayed)
                {
                    buttonTransPlot.SetImage(enEnableDisableButtonState.Enable);
                }
                else
                {
                    buttonTransPlot.SetImage(enEnableDisableButtonState.Disable);
                }

                if (_onDisplayTransPlot != null)
                {
                    _onDisplayTransPlot();
                }
            }
        }

        public void TransientPathVisible(bool visible)
        {
            if (_pathDisplayed != visible)
            {
                _pathDisplayed = visible;
                if (!_pathDisplayed)
                {
                    buttonTransPath.SetImage(enEnableDisableButtonState.Enable);
                }
                else
                {
                    buttonTransPath.SetImage(enEnableDisableButtonState.Disable);
                }

                if (_onDisplayPath != null)
                {
                    _onDisplayPath();
                }
            }
        }

        public void ToggleActivePlots()
        {
            // The flags are copied first because each click handler flips its own flag. The first
            // pass hides every plot that was shown; the second shows the same set again, in the
            // same order. Example: with waveform and orbit shown, the steps are waveform off,
            // orbit off, waveform on, orbit on. Each of those delegates is called twice, and
            // hidden plots are not touched.
            bool wfrmDisplayed = _wfrmDisplayed;
            bool specDisplayed = _specDisplayed;
            bool orbitDisplayed = _orbitDisplayed;
            bool trendDisplayed = _trendDisplayed;
            bool transDisplayed = _transDisplayed;
            bool pathDisplayed = _pathDisplayed;
            if (wfrmDisplayed)
            {
                buttonWaveform_Click(null, null);
            }
            if (specDisplayed)
            {
                buttonSpectrum_Click(null, null);
            }
            if (orbitDisplayed)
            {
                buttonOrbit_Click(null, null);
            }
            if (trendDisplayed)
            {
                buttonTrend_Click(null, null);
            }
            if (transDisplayed)
            {
                buttonTransPlot_Click(null, null);
            }
            if (pathDisplayed)
            {
                buttonTransPath_Click(null, null);
            }
            if (wfrmDisplayed)
            {
                buttonWaveform_Click(null, null);
            }
            if (specDisplayed)
            {
                buttonSpectrum_Click(null, null);
            }
            if (orbitDisplayed)
            {
                buttonOrbit_Click(null, null);
            }
            if (trendDisplayed)
            {
                buttonTrend_Click(null, null);
            }
            if (transDisplayed)
            {
                buttonTransPlot_Click(null, null);
            }
            if (pathDisplayed)
            {
                buttonTransPath_Click(null, null);
            }
        }

        private void buttonWaveform_Click(object sender, EventArgs e)
        {
            // A click always toggles and always calls the delegate, even when the delegate is
            // null-checked only. The other click handlers below work the same way for their own
            // plots.
            _wfrmDisplayed = !_wfrmDisplayed;
            if (!_wfrmDisplayed)
            {
                buttonWaveform.SetImage(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonWaveform.SetImage(enEnableDisableButtonState.Disable);
            }
            if (_onDisplayWaveform != null)
            {
                _onDisplayWaveform();
            }
        }

        private void buttonSpectrum_Click(object sender, EventArgs e)
        {
            _specDisplayed = !_specDisplayed;
            if (!_specDisplayed)
            {
                buttonSpectrum.SetImage(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonSpectrum.SetImage(enEnableDisableButtonState.Disable);
            }
            if (_onDisplaySpectrum != null)
            {
                _onDisplaySpectrum();
            }
        }

        private void buttonOrbit_Click(object sender, EventArgs e)
        {
            _orbitDisplayed = !_orbitDisplayed;
            if (!_orbitDisplayed)
            {
                buttonOrbit.SetImage(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonOrbit.SetImage(enEnableDisableButtonState.Disable);
            }
            if (_onDisplayOrbit != null)
            {
                _onDisplayOrbit();
            }
        }

        private void buttonTrend_Click(object sender, EventArgs e)
        {
            _trendDisplayed = !_trendDisplayed;
            if (!_trendDisplayed)
            {
                buttonTrend.SetImage(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonTrend.SetImage(enEnableDisableButtonState.Disable);
            }
            if (_onDisplayTrend != null)
            {
                _onDisplayTrend();
            }
        }

        private void buttonTransPlot_Click(object sender, EventArgs e)
        {
            _transDisplayed = !_transDisplayed;
            if (!_transDisplayed)
            {
                buttonTransPlot.SetImage(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonTransPlot.SetImage(enEnableDisableButtonState.Disable);
            }
            if (_onDisplayTransPlot != null)
            {
                _onDisplayTransPlot();
            }
        }

        private void buttonTransPath_Click(object sender, EventArgs e)
        {
            _pathDisplayed = !_pathDisplayed;
            if (!_pathDisplayed)
            {
                buttonTransPath.SetImage(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonTransPath.SetImage(enEnableDisableButtonState.Disable);
            }
            if (_onDisplayPath != null)
            {
                _onDisplayPath();
            }
        }

        // called to expose image control's mapping region create form for controlling a Motion Map
        private void DefineMappingRegion(bool isMotMap)
        {
            // An open editor that is not disposed blocks a second one, and the call simply
            // returns. This field is shared with AmplificationRegion_Click, so an open
            // amplification editor also blocks this one.
            if (_regionCreator != null)
            {
                if ((!_regionCreator.IsDisposed) && (_regionCreator.Visible))
                {
                    return;
                }
            }

            _defineMapRegFromMotMap = isMotMap;

            // Only the motion map path is supported here; passing false throws before any state is
            // changed.
            if (_defineMapRegFromMotMap)
            {
                // The motion preferences are hidden, and the current motion overlay is saved in
                // _defineMapRegActiveMap and cleared while the editor is open.
                // _regionCreator_FormClosed puts it back.
                _motionMapPrefsControl.Visible = false;
                _defineMapRegActiveMap = imageZoomPan.GetMotionOverlay();
                imageZoomPan.SetMotionOverlay(null);
            }
            else
            {
                throw new Exception("ImageControl.DefineMappingRegion - attempt to define map for calibrated phase map!");
            }

            // A new Mapping editor is made for each call. It is placed 445 by 25 pixels from the
            // parent form's screen location.
            _regionCreator = new RegionCreator(_imageProvider, _annotationContainer, this, enRegionSetType.Mapping, _touchUIMode);
            Form pf = GetParentForm(this);
            _regionCreator.Location = new Point(pf.Location.X + 445, pf.Location.Y + 25);
            // The handler removes itself when it runs, so a later editor does not get a stale
            // second subscription.
            _regionCreator.FormClosed += new FormClosedEventHandler(_regionCreator_FormClosed);

            // Show with an owner opens a modeless window that stays above the parent form while
            // the user keeps working in the form.
            _regionCreator.Show(pf);
        }

        // called to expose image control's mapping region create form for controlling a Motion or Phase Map
        public void DefineMappingRegion_Uncal(bool isMotMap)
        {
            // Uses its own editor field, so it does not block, and is not blocked by, the
            // calibrated mapping or amplification editors.
            if (_regionCreator_Uncal != null)
            {
                if ((!_regionCreator_Uncal.IsDisposed) && (_regionCreator_Uncal.Visible))
                {
                    return;
                }
            }

            _defineMapRegFromMotMap_Uncal = isMotMap;

            // True means motion map and false means phase map. Each hides its own preference
            // control and saves its own overlay in _defineMapRegActiveMap_Uncal before clearing
            // it.
            if (_defineMapRegFromMotMap_Uncal)
            {
                _motionMapPrefsControl_Uncal.Visible = false;
                _defineMapRegActiveMap_Uncal = imageZoomPan.GetMotionOverlay_Uncal();
                imageZoomPan.SetMotionOverlay_Uncal(null);
            }
            else
            {
                _phaseMapPrefsControl_Uncal.Visible = false;
                _defineMapRegActiveMap_Uncal = imageZoomPan.GetPhaseOverlay();
                imageZoomPan.SetPhaseOverlay_Uncal(null);
            }

            _regionCreator_Uncal = new RegionCreator_Uncal(_imageProvider, _annotationContainer, this, enRegionSetType.Mapping_Uncal, _touchUIMode);
            Form pf = GetParentForm(this);
            _regionCreator_Uncal.Location = new Point(pf.Location.X + 445, pf.Location.Y + 25);
            _regionCreator_Uncal.FormClosed += new FormClosedEventHandler(_regionCreator_FormClosed_Uncal);

            _regionCreator_Uncal.Show(pf);
        }

        private void _regionCreator_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A new delegate instance removes the earlier one because C# delegate equality
            // compares the target and the method.
            _regionCreator.FormClosed -= new FormClosedEventHandler(_regionCreator_FormClosed);

            bool isChanged = _regionCreator.RegionWasChanged;
            bool isEmpty = _regionCreator.RegionIsEmpty;

            // The change flag is forced on when the editor's emptiness disagrees with the
            // preferences. Example: if the editor is empty but the preferences still have a region
            // defined, the region was removed, so isChanged becomes true. If the editor is not
            // empty and no region was defined, a region was added, so it also becomes true.
            if (_defineMapRegFromMotMap)
            {
                if (isEmpty == (_motionMapPrefsControl.IsRegionDefined))
                {
                    isChanged = true;
                }
            }
            else
            {
                throw new Exception("ImageControl._regionCreator_FormClosed - attempt to save map for calibrated phase map!");
            }

            // The mask stays null unless something changed and the region is not empty, so an
            // emptied region reaches OnRegionChanged as null.
            byte[] maskData = null;

            if (isChanged && !isEmpty)
            {
                // The mask is built at the full image pixel size, not at the zoomed screen size.
                maskData = this.GetMapRegion(imageZoomPan.ImageWidth, imageZoomPan.ImageHeight);
            }

            if (_defineMapRegFromMotMap)
            {
                // The overlay saved when the editor opened is restored and the preferences are
                // shown again before the change is passed on.
                imageZoomPan.SetMotionOverlay(_defineMapRegActiveMap);
                _motionMapPrefsControl.Visible = true;
                if (isChanged)
                {
                    _motionMapPrefsControl.OnRegionChanged(maskData);
                }
            }
            // Runs whether or not the region changed, so the motion map preferences always
            // re-apply once the editor closes.
            _motionMapPrefsControl.ForcePrefsChanged();
        }

        private void _regionCreator_FormClosed_Uncal(object sender, FormClosedEventArgs e)
        {
            _regionCreator_Uncal.FormClosed -= new FormClosedEventHandler(_regionCreator_FormClosed_Uncal);

            bool isChanged = _regionCreator_Uncal.RegionWasChanged;
            bool isEmpty = _regionCreator_Uncal.RegionIsEmpty;

            if (_defineMapRegFromMotMap_Uncal)
            {
                if (isEmpty == (_motionMapPrefsControl_Uncal.IsRegionDefined))
                {
                    isChanged = true;
                }
            }
            else
            {
                if (isEmpty == (_phaseMapPrefsControl_Uncal.IsRegionDefined))
                {
                    isChanged = true;
                }
            }

            byte[] maskData = null;

            if (isChanged && !isEmpty)
            {
                // Unlike the calibrated path, the mask comes from the annotation container's
                // Mapping_Uncal regions at full image pixel size.
                maskData = _annotationContainer.ComputeRegionMask(enRegionSetType.Mapping_Uncal, imageZoomPan.ImageWidth, imageZoomPan.ImageHeight);
            }

            if (_defineMapRegFromMotMap_Uncal)
            {
                imageZoomPan.SetMotionOverlay_Uncal(_defineMapRegActiveMap_Uncal);
                _motionMapPrefsControl_Uncal.Visible = true;
                if (isChanged)
                {
                    _motionMapPrefsControl_Uncal.OnRegionChanged(maskData);
                }
            }
            else
            {
                imageZoomPan.SetPhaseOverlay_Uncal(_defineMapRegActiveMap_Uncal);
                _phaseMapPrefsControl_Uncal.Visible = true;
                if (isChanged)
                {
                    _phaseMapPrefsControl_Uncal.OnRegionChanged(maskData);
                }
            }
            // Listeners are told the editor closed only after the overlay is restored and any mask
            // is passed on. The calibrated close handler raises no such event.
            if (RegionCreatorClosed != null)
            {
                RegionCreatorClosed(this);
            }
        }

        public bool HideMotionMapOverlay
        {
            // These four overlay visibility properties pass straight through to zoom-pan and hold
            // no state of their own.
            get { return imageZoomPan.HideMotionMapOverlay; }
            set { imageZoomPan.HideMotionMapOverlay = value; }
        }

        public bool HideMotionMapOverlay_Uncal
        {
            get { return imageZoomPan.HideMotionMapOverlay_Uncal; }
            set { imageZoomPan.HideMotionMapOverlay_Uncal = value; }
        }

        public bool HidePhaseMapOverlay
        {
            get { return imageZoomPan.HidePhaseMapOverlay; }
            set { imageZoomPan.HidePhaseMapOverlay = value; }
        }

        public bool HideAlarmOverlay
        {
            get { return imageZoomPan.HideAlarmOverlay; }
            set { imageZoomPan.HideAlarmOverlay = value; }
        }

        public bool AllowRegion
        {
            set
            {
                // A write-only setter with no change check; each set is pushed to zoom-pan.
                _allowRegion = value;
                imageZoomPan.AllowRegion = _allowRegion;
            }
        }

        public bool AllowRegionEditing
        {
            set
            {
                _allowRegionEditing = value;
                // The amplification button is disabled or re-enabled to match.
                // SetAmplRegButtonState leaves a disabled button alone until it is re-enabled.
                if (_allowRegionEditing)
                {
                    buttonAmplificationRegion.Reenable();
                }
                else
                {
                    buttonAmplificationRegion.Disable();
                }
            }
        }

        private void AmplificationRegion_Click(object sender, EventArgs e)
        {
            if (_allowRegionEditing)
            {
                // Inactive is the state SetAmplRegButtonState sets when amplification regions are
                // not allowed, so clicks then do nothing.
                if (buttonAmplificationRegion.CurrentState != enEnableDisableButtonState.Inactive)
                {
                    // Uses the same _regionCreator field as DefineMappingRegion, so an open
                    // mapping editor blocks this one.
                    if (_regionCreator != null)
                    {
                        if ((!_regionCreator.IsDisposed) && (_regionCreator.Visible))
                        {
                            return;
                        }
                    }

                    ManageAnnotationInfoMessage();

                    // No FormClosed handler is attached here, so closing an amplification editor
                    // does not run _regionCreator_FormClosed and does not touch the map overlays.
                    _regionCreator = new RegionCreator(_imageProvider, _annotationContainer, this, enRegionSetType.Amplification, _touchUIMode);
                    Form pf = GetParentForm(this);
                    _regionCreator.Location = new Point(pf.Location.X + 445, pf.Location.Y + 25);
                    _regionCreator.Show(pf);
                }
            }
        }
    }
}
