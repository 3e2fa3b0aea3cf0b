/*
 * Coordinates the buttons and popups for the image control's overlays, amplification and view
 * options: phase map, external and alarm overlays, return to live, quick GIF and acquisition
 * acceleration requests, live and transient motion amplification, camera maximize, noise reduction
 * and alignment overlay. Most features combine three pieces of state. An Allow flag puts the
 * button on the panel, which is relaid out through AdjustImageControlPanel once
 * _imageControlsInitialized is set. An Enable flag decides whether the button can be pressed, and
 * a state flag records whether the feature is on. The phase map, the alarm overlay and the two
 * motion maps exclude each other: switching one on makes the others' buttons Inactive, and
 * switching it off restores those that are allowed. Live and transient amplification share one
 * span slider control and the TransAmplUtility instance, and changes are reported through
 * delegates and events.
 */
using QUAVIREX.Common;
using QUAVIREX.Segmentation;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.Calculations;
using System;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls.Properties;
using System.Drawing.Imaging;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageControl : UserControl
    {
        #region Phase Map

        /// <summary>
        /// Switches the phase map off without the guards that OnPhaseMapClick_Uncal applies, then
        /// restores every allowed overlay button. The alarm overlay button comes back only when at
        /// least one segmented object exists and SegmentedObjectManager reports alarms for the
        /// current spectrum and waveform units. Listeners on _pmd receive the new state with false
        /// as the second argument, and imageZoomPan is updated last.
        /// </summary>
        public void ForcePhaseMapOff()
        {
            _phaseMapState = false;
            buttonPhaseMap.SetState(enEnableDisableButtonState.Enable);

            if (_allowMotionMap)
            {
                buttonMotionMap.SetState(enEnableDisableButtonState.Enable);
            }
            if (_allowMotionMap_Uncal)
            {
                buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Enable);
            }
            if (_allowAlarmOverlay)
            {
                // The count is checked first, so AlarmsPresent is only asked when something has
                // been segmented.
                if (SegmentedObjectManager.Instance.SegmentedObjects.Count > 0)
                {
                    if (SegmentedObjectManager.Instance.AlarmsPresent(_appSettingsShared.UnitsSpectrum, _appSettingsShared.UnitsWaveform) == true)
                    {
                        buttonAlarmOverlay.SetState(enEnableDisableButtonState.Enable); 
                    }
                }
            }
           
            SetPhaseMapPrefsControlState_Uncal();
            if (_pmd != null)
            {
                _pmd(_phaseMapState, false);
            }
            imageZoomPan.PhaseMapState = _phaseMapState;
        }

        /// <summary>
        /// Handles a press on the phase map button. The press is dropped while clicks are ignored,
        /// while the phase map is not enabled, or while either motion map is on, so the phase map
        /// can only start when no motion map is showing. Otherwise the press flips _phaseMapState,
        /// updates this button, and either takes over the other overlay buttons or gives them back.
        /// </summary>
        private void OnPhaseMapClick_Uncal()
        {
            if (_ignorePhaseMapClick)
            {
                return;
            }

            if (!_enablePhaseMap)
            {
                return;
            }

            if (_motionMapState || _motionMapState_Uncal)
            {
                return;
            }

            _phaseMapState = !_phaseMapState;

            // The button shows the action a press would take: Enable while the map is off, Disable
            // while it is on.
            if (!_phaseMapState)
            {
                buttonPhaseMap.SetState(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonPhaseMap.SetState(enEnableDisableButtonState.Disable);
            }

            // The prefs control is created on first use; it must exist before the branch below
            // calls ResetForRecording on it.
            if (_phaseMapPrefsControl_Uncal == null)
            {
                CreatePhaseMapPrefsControl();
            }

            // Turning on: the motion map and alarm overlay buttons go Inactive so they cannot be
            // pressed while the phase map is shown. Any open popup is closed, and the prefs
            // control is reset with the value returned by _grpd before it is made visible.
            if (_phaseMapState)
            {
                buttonMotionMap.SetState(enEnableDisableButtonState.Inactive);
                buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Inactive);
                buttonAlarmOverlay.SetState(enEnableDisableButtonState.Inactive);
                ClosePopupControls();
                _phaseMapPrefsControl_Uncal.ResetForRecording(_grpd());
                _phaseMapPrefsControl_Uncal.Visible = true;
               
            }
            else
            {
                // Turning off: only buttons whose features are allowed return to Enable, and the
                // alarm overlay also needs segmented objects with alarms present.
                if (_allowMotionMap)
                {
                    buttonMotionMap.SetState(enEnableDisableButtonState.Enable);
                }
                if (_allowMotionMap_Uncal)
                {
                    buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Enable);
                }
                if (_allowAlarmOverlay)
                {
                    if (SegmentedObjectManager.Instance.SegmentedObjects.Count > 0)
                    {
                        if (SegmentedObjectManager.Instance.AlarmsPresent(_appSettingsShared.UnitsSpectrum, _appSettingsShared.UnitsWaveform) == true)
                        {
                            buttonAlarmOverlay.SetState(enEnableDisableButtonState.Enable);
                        }
                    }
                }
            }

            SetPhaseMapPrefsControlState_Uncal();

            // _pmd is optional and receives false as its second argument, the same as in
            // ForcePhaseMapOff.
            if (_pmd != null)
            {
                _pmd(_phaseMapState, false);
            }
            imageZoomPan.PhaseMapState = _phaseMapState;

        }

        /// <summary>
        /// Passes the new phase overlay bitmap to the zoom/pan view. The prefs control is refreshed
        /// only if it already exists; it is not created here.
        /// </summary>
        public void SetPhaseOverlay_Uncal(Bitmap phaseOverlay)
        {
            imageZoomPan.SetPhaseOverlay_Uncal(phaseOverlay);
            if (_phaseMapPrefsControl_Uncal != null)
            {
                _phaseMapPrefsControl_Uncal.RefreshUI();
            }
        }

        #endregion

        #region External Map

        /// <summary>
        /// Forwards the external overlay bitmap straight to the zoom/pan view; no button or state
        /// flag changes.
        /// </summary>
        public void SetExternalOverlay(Bitmap externOverlay)
        {
            imageZoomPan.SetExternalOverlay(externOverlay);
        }

        #endregion

        #region AlarmOverlay

        /// <summary>
        /// Adds or removes the alarm overlay feature. Nothing happens when the allow value is
        /// unchanged, so a new delegate passed with the same value is ignored. When disabling,
        /// _aoscd is cleared before OnAlarmOverlayClick is tried. That method still applies its own
        /// guards, and the delegate is already null when it runs.
        /// </summary>
        public void AllowAlarmOverlay(bool enable, AlarmOverlayStateChangeDelegate aoscd)
        {
            if (_allowAlarmOverlay != enable)
            {
                _allowAlarmOverlay = enable;
                if (_allowAlarmOverlay == true)
                {
                    _aoscd = aoscd;
                }
                else
                {
                    _aoscd = null;
                    if (_alarmOverlayState)
                    {
                        OnAlarmOverlayClick();
                    }
                }

                // Relayout is skipped until the image controls have been initialized.
                if (_imageControlsInitialized)
                {
                    AdjustImageControlPanel();
                }

                buttonAlarmOverlay.ResetHistory();
            }
        }

        /// <summary>
        /// The setter runs when the value changes. It also runs when true is set again while the
        /// feature is allowed and the button sits Inactive, so a caller can bring back a button
        /// that another overlay made Inactive. Enabling is refused while a motion map, the phase
        /// map or the external map is on; disabling always goes through. Every pass through the
        /// body turns the overlay off, hides its prefs control and clears the zoom/pan alarm state,
        /// without calling _aoscd.
        /// </summary>
        public bool EnableAlarmOverlay
        {
            get { return _enableAlarmOverlay; }
            set
            {
                if ((_enableAlarmOverlay != value) || ((value == true) && (_enableAlarmOverlay == true) && (_allowAlarmOverlay == true) && (buttonAlarmOverlay.CurrentState == enEnableDisableButtonState.Inactive)))
                {
                    if (_motionMapState || _motionMapState_Uncal || _phaseMapState || imageZoomPan.ExternalMapState)
                    {
                        if (value == true)
                        {
                            return;
                        }
                    }

                    _enableAlarmOverlay = value;
                    // When the feature is not allowed, the enabled flag is forced back to false
                    // whatever value was assigned, and the button is shown Inactive.
                    if (!_allowAlarmOverlay)
                    {
                        _enableAlarmOverlay = false;
                        buttonAlarmOverlay.SetState(enEnableDisableButtonState.Inactive);
                    }
                    else
                    {
                        if (_enableAlarmOverlay)
                        {
                            buttonAlarmOverlay.SetState(enEnableDisableButtonState.Enable);
                        }
                        else
                        {
                            buttonAlarmOverlay.SetState(enEnableDisableButtonState.Disable);
                        }
                    }

                    // Creating the prefs control here ensures it exists before it is hidden below.
                    if (_alarmOverlayPrefsControl == null)
                    {
                        CreateAlarmOverlayPrefsControl();
                    }
                    _alarmOverlayPrefsControl.Visible = false;
                    _alarmOverlayState = false;
                    imageZoomPan.AlarmOverlayState = false;
                    SetAlarmOverlayPrefsControlState();
                }
            }
        }

        /// <summary>
        /// Greys out the button without touching _enableAlarmOverlay or _alarmOverlayState. A later
        /// EnableAlarmOverlay = true can revive it through its Inactive check.
        /// </summary>
        public void SetAlarmOverlayInactive()
        {
            buttonAlarmOverlay.SetState(enEnableDisableButtonState.Inactive);
        }

        public void ToggleAlarmOverlay()
        {
            OnAlarmOverlayClick();
        }

        /// <summary>
        /// While true, presses are dropped and the button is shown Inactive. The button state from
        /// before is saved in _prevAlarmOverlayButtonState and restored when the value goes back to
        /// false. Assigning the same value twice does nothing, so the saved state is never
        /// overwritten with Inactive.
        /// </summary>
        public bool IgnoreAlarmOverlayClick
        {
            get { return _ignoreAlarmOverlayClick; }

            set
            {
                if (_ignoreAlarmOverlayClick != value)
                {
                    _ignoreAlarmOverlayClick = value;
                    if (_ignoreAlarmOverlayClick)
                    {
                        _prevAlarmOverlayButtonState = buttonAlarmOverlay.CurrentState;
                        buttonAlarmOverlay.SetState(enEnableDisableButtonState.Inactive);
                    }
                    else
                    {
                        buttonAlarmOverlay.SetState(_prevAlarmOverlayButtonState);
                    }
                }
            }
        }

        /// <summary>
        /// Switches the alarm overlay off without the click guards and re-enables each allowed
        /// motion map and phase map button. Listeners on _aoscd receive false as the second
        /// argument before imageZoomPan is updated.
        /// </summary>
        public void ForceAlarmOverlayOff()
        {
            _alarmOverlayState = false;
            buttonAlarmOverlay.SetState(enEnableDisableButtonState.Enable);

            if (_allowMotionMap)
            {
                buttonMotionMap.SetState(enEnableDisableButtonState.Enable);
            }
            if (_allowMotionMap_Uncal)
            {
                buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Enable);
            }
            if (_allowPhaseMap)
            {
                buttonPhaseMap.SetState(enEnableDisableButtonState.Enable);
            }

            SetAlarmOverlayPrefsControlState();
            if (_aoscd != null)
            {
                _aoscd(_alarmOverlayState, false);
            }
            imageZoomPan.AlarmOverlayState = _alarmOverlayState;
        }

        /// <summary>
        /// Handles a press on the alarm overlay button. It follows OnPhaseMapClick_Uncal: the press
        /// is dropped while clicks are ignored, while the overlay is not enabled, or while the
        /// phase map or either motion map is on. The external map is checked in EnableAlarmOverlay
        /// but not here.
        /// </summary>
        private void OnAlarmOverlayClick()
        {
            if (_ignoreAlarmOverlayClick)
            {
                return;
            }

            if (!_enableAlarmOverlay)
            {
                return;
            }

            if (_motionMapState || _motionMapState_Uncal || _phaseMapState)
            {
                return;
            }

            _alarmOverlayState = !_alarmOverlayState;

            if (!_alarmOverlayState)
            {
                buttonAlarmOverlay.SetState(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonAlarmOverlay.SetState(enEnableDisableButtonState.Disable);
            }

            if (_alarmOverlayPrefsControl == null)
            {
                CreateAlarmOverlayPrefsControl();
            }

            // Turning on makes the motion map and phase map buttons Inactive, closes any open
            // popup, and shows the prefs control after resetting it with the result of _grpd.
            if (_alarmOverlayState)
            {
                buttonMotionMap.SetState(enEnableDisableButtonState.Inactive);
                buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Inactive);
                buttonPhaseMap.SetState(enEnableDisableButtonState.Inactive);
                ClosePopupControls();
                _alarmOverlayPrefsControl.ResetForRecording(_grpd());
                _alarmOverlayPrefsControl.Visible = true;
            }
            else
            {
                // Turning off re-enables only the motion map and phase map buttons whose features
                // are allowed.
                if (_allowMotionMap)
                {
                    buttonMotionMap.SetState(enEnableDisableButtonState.Enable);
                }
                if (_allowMotionMap_Uncal)
                {
                    buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Enable);
                }
                if (_allowPhaseMap)
                {
                    buttonPhaseMap.SetState(enEnableDisableButtonState.Enable);
                }
            }

            SetAlarmOverlayPrefsControlState();
            imageZoomPan.AlarmOverlayState = _alarmOverlayState;
            if (_aoscd != null)
            {
                _aoscd(_alarmOverlayState, false);
            }
        }

        /// <summary>
        /// The bitmap goes to the zoom/pan view, and the prefs control refreshes only if it has
        /// already been created.
        /// </summary>
        public void SetAlarmOverlay(Bitmap alarmOverlay)
        {
            imageZoomPan.SetAlarmOverlay(alarmOverlay);
            if (_alarmOverlayPrefsControl != null)
            {
                _alarmOverlayPrefsControl.RefreshUI();
            }
        }
        #endregion

        #region Return To Live

        /// <summary>
        /// Stores or clears the return-to-live delegate only when the allow flag changes, then
        /// relays out the panel if the controls exist.
        /// </summary>
        public void AllowReturnToLive(bool enable, ReturnToLiveDelegate rtld)
        {
            if (_allowReturnToLive != enable)
            {
                _allowReturnToLive = enable;
                if (_allowReturnToLive == true)
                {
                    _rtld = rtld;
                }
                else
                {
                    _rtld = null;
                }

                if (_imageControlsInitialized)
                {
                    AdjustImageControlPanel();
                }
            }
        }

        /// <summary>
        /// Write-only setter that switches the button image between Active and Disabled when the
        /// value changes. ReturnToLive_Click checks only that _rtld is set.
        /// </summary>
        public bool EnableReturnToLive
        {
            set
            {
                if (_enableReturnToLive != value)
                {
                    _enableReturnToLive = value;
                    if (_enableReturnToLive)
                    {
                        buttonReturnToLive.SetImage(enButtonState.Active);
                    }
                    else
                    {
                        buttonReturnToLive.SetImage(enButtonState.Disabled);
                    }
                }
            }
        }

        private void ReturnToLive_Click(object sender, EventArgs e)
        {
            if (_rtld != null)
            {
                _rtld();
            }
        }

        #endregion Return To Live

        #region Quick Gif

        /// <summary>
        /// Raises AccAccelRequest with this control as the argument when a handler is attached.
        /// </summary>
        private void AcqAccel_Click(object sender, EventArgs e)
        {
            if (AccAccelRequest != null)
            {
                AccAccelRequest(this);
            }
        }

        /// <summary>
        /// Raises QuickGifRequest with this control as the argument when a handler is attached.
        /// </summary>
        private void QuickGif_Click(object sender, EventArgs e)
        {
            if (QuickGifRequest != null)
            {
                QuickGifRequest(this);
            }
        }
        #endregion Quick Gif

        #region Live Amplification

        /// <summary>
        /// A change triggers a relayout so the live MA button is added or removed once the controls
        /// exist.
        /// </summary>
        public bool AllowLiveMA
        {
            get { return _allowLiveMA; }
            set
            {
                if (_allowLiveMA != value)
                {
                    _allowLiveMA = value;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the shared span slider for live amplification, then updates the live MA button.
        /// When enabled is true and the frame rate is positive, the slider and the TransAmplUtility
        /// reference are created if needed. The utility is switched to live mode with the new frame
        /// rate, and the slider limits and position are read from it after that. A stored live span
        /// below the utility's minimum is replaced by the default before it is converted to a
        /// slider position.
        /// </summary>
        public void EnableLiveAmplification(bool enabled, double framerate)
        {
            if (enabled && (framerate > 0))
            {
                if (_transAmplSpanControl == null)
                {
                    CreateTransAmplSpanControl();
                }
                if (_transAmplUtility == null)
                {
                    _transAmplUtility = TransAmplUtility.Instance;
                }
                _transAmplUtility.IsLive = true;
                _transAmplUtility.Framerate = framerate;
                if (_liveAmplSpan < _transAmplUtility.MinimumSpan)
                {
                    _liveAmplSpan = _transAmplUtility.DefaultSpan;
                }

                _transAmplSpanControl.SetLimits(_transAmplUtility.SliderMinimum, _transAmplUtility.SliderMaximum);
                _transAmplSpanControl.Value = _transAmplUtility.SpanToSliderValue(_liveAmplSpan);
            }

            // If live MA is not allowed, the slider is hidden and its show flag cleared, even when
            // it was just prepared above. When it is allowed, only a change in enabled updates the
            // button.
            if (_allowLiveMA)
            {
                if (_enableLiveMA != enabled)
                {
                    _enableLiveMA = enabled;
                    buttonLiveMA.Enabled = _enableLiveMA;
                    SetLiveAmplState();
                }
            }
            else
            {
                _showAmplSpanSlider = false;
                if (_transAmplSpanControl != null)
                {
                    _transAmplSpanControl.Enabled = false;
                    _transAmplSpanControl.Visible = false;
                }
            }
        }

        /// <summary>
        /// Stores a requested live span clamped to the utility's range and returns the value kept;
        /// the slider is not moved here. Zero or negative means use the default, which is then
        /// clamped like any other value. For example, with MinimumSpan 2, MaximumSpan 50 and
        /// DefaultSpan 10, the inputs -1, 0, 1, 20 and 80 keep 10, 10, 2, 20 and 50.
        /// </summary>
        public int SetLiveAmplificationSpan(int span)
        {
            _liveAmplSpan = span;
            if (_transAmplUtility == null)
            {
                _transAmplUtility = TransAmplUtility.Instance;
            }

            if (_liveAmplSpan <= 0)
            {
                _liveAmplSpan = _transAmplUtility.DefaultSpan;
            }
            if (_liveAmplSpan > _transAmplUtility.MaximumSpan)
            {
                _liveAmplSpan = _transAmplUtility.MaximumSpan;
            }
            if (_liveAmplSpan < _transAmplUtility.MinimumSpan)
            {
                _liveAmplSpan = _transAmplUtility.MinimumSpan;
            }

            return _liveAmplSpan;
        }

        /// <summary>
        /// Flips live MA, updates its button and raises LiveMAActiveChanged, then relays out the
        /// panel. It also refreshes the ROI and acceleration buttons, because acceleration is
        /// disabled while live MA is active.
        /// </summary>
        private void OnLiveMAClick()
        {
            _liveMAActive = !_liveMAActive;
            SetLiveMAButtonState();
            AdjustImageControlPanel();

            SetAcqRoiButtonState();
            SetAcqAccelButtonState();
        }

        /// <summary>
        /// Shows or hides the span slider, but only while live MA is on. Opening it first closes
        /// every other visible popup (alignment overlay, motion vector, both motion maps, phase map
        /// and alarm overlay prefs), so only one popup shows at a time. Closing needs only
        /// SetLiveAmplState, which hides the slider.
        /// </summary>
        private void OnLiveMAOptionsRequested()
        {
            if (_liveMAActive)
            {
                _showAmplSpanSlider = !_showAmplSpanSlider;
                if (_showAmplSpanSlider)
                {
                    if ((_alignOvlyPrefs != null) && _alignOvlyPrefs.Visible)
                    {
                        _alignOvlyPrefs.Close();
                    }

                    if (_showMotVectPrefs)
                    {
                        _motionVectorPrefsControl_CloseRequest(null, null);
                    }

                    if ((_motionMapPrefsControl != null) && _motionMapPrefsControl.Visible)
                    {
                        _motionMapPrefsControl.Close();
                    }
                    if ((_motionMapPrefsControl_Uncal != null) && _motionMapPrefsControl_Uncal.Visible)
                    {
                        _motionMapPrefsControl_Uncal.Close();
                    }
                    if ((_phaseMapPrefsControl_Uncal != null) && _phaseMapPrefsControl_Uncal.Visible)
                    {
                        _phaseMapPrefsControl_Uncal.Close();
                    }
                    if ((_alarmOverlayPrefsControl != null) && _alarmOverlayPrefsControl.Visible)
                    {
                        _alarmOverlayPrefsControl.Close();
                    }
                }
                SetLiveAmplState();
            }
        }

        /// <summary>
        /// Sets live MA from outside without toggling. Unlike the click path it does not relay out
        /// the panel, but it still raises LiveMAActiveChanged.
        /// </summary>
        public void ActivateLiveMA(bool active)
        {
            _liveMAActive = active;
            SetLiveMAButtonState();

            SetAcqRoiButtonState();
            SetAcqAccelButtonState();
        }

        /// <summary>
        /// Applies the button, tooltip and slider state first, then tells listeners the current
        /// active flag.
        /// </summary>
        private void SetLiveMAButtonState()
        {
            SetLiveAmplState();
            if (LiveMAActiveChanged != null)
            {
                LiveMAActiveChanged(this, _liveMAActive);
            }
        }

        /// <summary>
        /// Drives the live MA button, its tooltip and noise reduction from _enableLiveMA and
        /// _liveMAActive, then shows or hides the span slider. Noise reduction is enabled only
        /// while live MA is on. When live MA is not enabled, EnableNoiseReduction keeps its current
        /// value.
        /// </summary>
        private void SetLiveAmplState()
        {
            if (_enableLiveMA)
            {
                if (_liveMAActive)
                {
                    buttonLiveMA.SetState(enEnableDisableButtonState.Disable);
                    toolTip.SetToolTip(buttonLiveMA, Resources.ID_Disable_Motion_Amplification);
                    EnableNoiseReduction = true;
                }
                else
                {
                    buttonLiveMA.SetState(enEnableDisableButtonState.Enable);
                    toolTip.SetToolTip(buttonLiveMA, Resources.ID_Enable_Motion_Amplification);
                    EnableNoiseReduction = false;
                }
            }
            else
            {
                buttonLiveMA.SetState(enEnableDisableButtonState.Inactive);
                toolTip.SetToolTip(buttonLiveMA, Resources.ID_Amplification);
            }

            if (_liveMAActive && _showAmplSpanSlider)
            {
                if (_transAmplSpanControl == null)
                {
                    CreateTransAmplSpanControl();
                }
                // Centres the slider under the live MA button, then clamps it inside the client
                // area, right edge first and left edge second, so a slider wider than the control
                // lines up on the left. Example: panel left 100, button left 40, button width 30
                // and slider width 200 give 100 + 40 + 15 - 100 = 55. With a client right edge of
                // 220, 55 + 200 = 255 is too far, so x becomes 20.
                int new_x = panelImageControls.Left + buttonLiveMA.Left + (buttonLiveMA.Width / 2) - (_transAmplSpanControl.Width / 2);
                if ((new_x + _transAmplSpanControl.Width) > this.ClientRectangle.Right)
                {
                    new_x = this.ClientRectangle.Right - _transAmplSpanControl.Width;
                }
                if (new_x < this.ClientRectangle.Left)
                {
                    new_x = this.ClientRectangle.Left;
                }
                Point new_loc = new Point(new_x, panelImageControls.Bottom + 10);
                _transAmplSpanControl.Location = new_loc;
                _transAmplSpanControl.Visible = true;
                _transAmplSpanControl.Enabled = true;
                _transAmplSpanControl.BringToFront();
                _transAmplSpanControl.Focus();
                // The slider is reloaded from the live span each time it is shown, because
                // transient amplification uses the same control.
                _transAmplSpanControl.Value = _transAmplUtility.SpanToSliderValue(_liveAmplSpan);
            }
            else
            {
                if (_transAmplSpanControl != null)
                {
                    _transAmplSpanControl.Enabled = false;
                    _transAmplSpanControl.Visible = false;
                }
            }
        }

        #endregion

        #region AcqAccel

        /// <summary>
        /// A change triggers a relayout so the acceleration button is added or removed once the
        /// controls exist.
        /// </summary>
        public bool AllowAcqAccel
        {
            get { return _allowAcqAccel; }
            set
            {
                if (_allowAcqAccel != value)
                {
                    _allowAcqAccel = value;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        /// <summary>
        /// Ignored when acceleration is not allowed, so the enabled flag keeps its previous value.
        /// Only a change updates the image, which SetAcqAccelState later sets again from the live
        /// MA and ROI states.
        /// </summary>
        public void EnableAcqAccel(bool enabled)
        {
            if (_allowAcqAccel)
            {
                if (_enableAcqAccel != enabled)
                {
                    _enableAcqAccel = enabled;
                    if (_enableAcqAccel)
                    {
                        buttonAcqAccel.SetImage(enButtonState.Active);
                    }
                    else
                    {
                        buttonAcqAccel.SetImage(enButtonState.Disabled);
                    }
                }
            }
        }

        private void SetAcqAccelButtonState()
        {
            SetAcqAccelState();
        }

        /// <summary>
        /// The button is Active only when acceleration is enabled and neither live MA nor
        /// acquisition ROIs are active; every other case shows Disabled.
        /// </summary>
        private void SetAcqAccelState()
        {
            if (_enableAcqAccel)
            {
                if (_liveMAActive || _acqRoisActive)
                {
                    buttonAcqAccel.SetImage(enButtonState.Disabled);
                }
                else
                {
                    buttonAcqAccel.SetImage(enButtonState.Active);
                }
            }
            else
            {
                buttonAcqAccel.SetImage(enButtonState.Disabled);
            }
        }

        #endregion

        #region Standard Amplification
        /// <summary>
        /// A plain flag with no relayout. In the code shown it only chooses the tooltip texts in
        /// SetTransAmplState.
        /// </summary>
        public bool AllowStandardAmplification
        {
            get { return _allowStandardAmpl; }
            set { _allowStandardAmpl = value; }
        }
        #endregion

        #region Transient Amplification

        /// <summary>
        /// A change triggers a relayout so the transient MA button is added or removed once the
        /// controls exist.
        /// </summary>
        public bool AllowTransientAmplification
        {
            get { return _allowTransAmpl; }
            set
            {
                if (_allowTransAmpl != value)
                {
                    _allowTransAmpl = value;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        /// <summary>
        /// The transient counterpart of EnableLiveAmplification. Both share one TransAmplUtility,
        /// so whichever method ran last decides IsLive and Framerate. Here the utility is put in
        /// recorded mode, and a stored transient span below the minimum is replaced by the default.
        /// Unlike the live version, a change in enabled also relays out the panel.
        /// </summary>
        public void EnableTransientAmplification(bool enabled, double framerate, uint totFrames)
        {
            if (enabled && (framerate > 0))
            {
                if (_transAmplSpanControl == null)
                {
                    CreateTransAmplSpanControl();
                }
                if (_transAmplUtility == null)
                {
                    _transAmplUtility = TransAmplUtility.Instance;
                }
                _transAmplUtility.IsLive = false;
                _transAmplUtility.Framerate = framerate;
                if (_transAmplSpan < _transAmplUtility.MinimumSpan)
                {
                    _transAmplSpan = _transAmplUtility.DefaultSpan;
                }

                _transAmplSpanControl.SetLimits(_transAmplUtility.SliderMinimum, _transAmplUtility.SliderMaximum);
                _transAmplSpanControl.Value = _transAmplUtility.SpanToSliderValue(_transAmplSpan);
            }

            if (_allowTransAmpl)
            {
                if (_enableTransAmpl != enabled)
                {
                    _enableTransAmpl = enabled;
                    if(_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                    buttonTransMA.Enabled = _enableTransAmpl;
                    SetTransAmplState();
                }
            }
            else
            {
                // If transient amplification is not allowed, the shared slider is hidden and its
                // show flag cleared.
                _showAmplSpanSlider = false;
                if (_transAmplSpanControl != null)
                {
                    _transAmplSpanControl.Enabled = false;
                    _transAmplSpanControl.Visible = false;
                }
            }
        }

        /// <summary>
        /// Deactivation runs first, so TransAmplActiveChanged still carries the old span. The span
        /// is then cleared, and the next EnableTransientAmplification replaces it with the default
        /// whenever MinimumSpan is above zero.
        /// </summary>
        public void ResetTransientAmplification()
        {
            ActivateTransientAmplification(false);
            _transAmplSpan = 0;
        }

        /// <summary>
        /// Sets the active flag without toggling, refreshes the button and slider, and reports the
        /// state and current span to listeners.
        /// </summary>
        public void ActivateTransientAmplification(bool active)
        {
            _transAmplActive = active;
            SetTransAmplState();
            if (TransAmplActiveChanged != null)
            {
                TransAmplActiveChanged(this, _transAmplActive, _transAmplSpan);
            }
        }

        /// <summary>
        /// The press path: it negates the active flag and then behaves like
        /// ActivateTransientAmplification.
        /// </summary>
        private void OnTransMAClick()
        {
            _transAmplActive = !_transAmplActive;
            SetTransAmplState();
            if (TransAmplActiveChanged != null)
            {
                TransAmplActiveChanged(this, _transAmplActive, _transAmplSpan);
            }

        }

        public bool TransientAmplificationActive
        {
            get { return _transAmplActive; }
        }

        /// <summary>
        /// Shows or hides the span slider only while transient amplification is on. Opening it
        /// closes every other visible popup, the same way as the live MA options handler.
        /// </summary>
        private void OnTransMAOptionsRequested()
        {
            if (_transAmplActive)
            {
                _showAmplSpanSlider = !_showAmplSpanSlider;
                if (_showAmplSpanSlider)
                {
                    if ((_alignOvlyPrefs != null) && _alignOvlyPrefs.Visible)
                    {
                        _alignOvlyPrefs.Close();
                    }

                    if (_showMotVectPrefs)
                    {
                        _motionVectorPrefsControl_CloseRequest(null, null);
                    }

                    if ((_motionMapPrefsControl != null) && _motionMapPrefsControl.Visible)
                    {
                        _motionMapPrefsControl.Close();
                    }
                    if ((_motionMapPrefsControl_Uncal != null) && _motionMapPrefsControl_Uncal.Visible)
                    {
                        _motionMapPrefsControl_Uncal.Close();
                    }
                    if ((_phaseMapPrefsControl_Uncal != null) && _phaseMapPrefsControl_Uncal.Visible)
                    {
                        _phaseMapPrefsControl_Uncal.Close();
                    }
                    if ((_alarmOverlayPrefsControl != null) && _alarmOverlayPrefsControl.Visible)
                    {
                        _alarmOverlayPrefsControl.Close();
                    }
                }
                SetTransAmplState();
            }
        }

        /// <summary>
        /// Sets the transient MA button state and tooltip, then shows or hides the span slider. The
        /// tooltip texts depend on _allowStandardAmpl: when it is set they describe switching a
        /// transient mode, otherwise the MA-mode texts are used.
        /// </summary>
        private void SetTransAmplState()
        {
            if (_enableTransAmpl)
            {
                if (_transAmplActive)
                {
                    buttonTransMA.SetState(enEnableDisableButtonState.Disable);
                    if (_allowStandardAmpl)
                    {
                        toolTip.SetToolTip(buttonTransMA, Resources.ID_Disable_Transient_Amplification_Mode);
                    }
                    else
                    {
                        // MA mode
                        toolTip.SetToolTip(buttonTransMA, Resources.ID_AdjustTransientAmplification);
                    }
                }
                else
                {
                    buttonTransMA.SetState(enEnableDisableButtonState.Enable);
                    if (_allowStandardAmpl)
                    {
                        toolTip.SetToolTip(buttonTransMA, Resources.ID_Enable_Transient_Amplification_Mode);
                    }
                    else
                    {
                        // MA mode
                        toolTip.SetToolTip(buttonTransMA, Resources.ID_Enable_Motion_Amplification);
                    }
                }
            }
            else
            {
                buttonTransMA.SetState(enEnableDisableButtonState.Inactive);
                toolTip.SetToolTip(buttonTransMA, Resources.ID_Amplification);
            }

            // Before the slider is shown, playback is stopped through _stopPlayback when that
            // delegate is set.
            if (_transAmplActive && _showAmplSpanSlider)
            {
                if (_stopPlayback != null)
                {
                    _stopPlayback();
                }
                if (_transAmplSpanControl == null)
                {
                    CreateTransAmplSpanControl();
                }

                // Same centring and clamping as for the live MA button, measured from
                // buttonTransMA instead.
                int new_x = panelImageControls.Left + buttonTransMA.Left + (buttonTransMA.Width / 2) - (_transAmplSpanControl.Width / 2);
                if((new_x + _transAmplSpanControl.Width) > this.ClientRectangle.Right)
                {
                    new_x = this.ClientRectangle.Right - _transAmplSpanControl.Width;
                }
                if (new_x < this.ClientRectangle.Left)
                {
                    new_x = this.ClientRectangle.Left;
                }
                Point new_loc = new Point(new_x, panelImageControls.Bottom + 10);
                _transAmplSpanControl.Location = new_loc;
                _transAmplSpanControl.Visible = true;
                _transAmplSpanControl.Enabled = true;
                _transAmplSpanControl.BringToFront();
                _transAmplSpanControl.Focus();
                // The slider is reloaded from the transient span, since live amplification shares
                // the control.
                _transAmplSpanControl.Value = _transAmplUtility.SpanToSliderValue(_transAmplSpan);
            }
            else
            {
                if (_transAmplSpanControl != null)
                {
                    _transAmplSpanControl.Enabled = false;
                    _transAmplSpanControl.Visible = false;
                }
            }
        }

        /// <summary>
        /// Turns a slider position into a span for whichever mode applies, with live MA taking
        /// priority, and reports it through LiveAmplSpanChanged or TransAmplSpanChanged. The
        /// inSpanChanged flag blocks re-entry if handling the change raises ValueChanged again.
        /// Changes that arrive while the mouse button is down are skipped. During reporting the
        /// slider is disabled and repainted at once, then re-enabled after listeners return.
        /// </summary>
        private void TransAmplSpan_ValueChanged(object sender, EventArgs e)
        {
            if (inSpanChanged)
            {
                return;
            }
            inSpanChanged = true;
            if (!_transAmplSpanControl.IsMouseDown)
            {
                _transAmplSpanControl.Enabled = false;
                _transAmplSpanControl.Invalidate();
                _transAmplSpanControl.Update();
                if (_liveMAActive)
                {
                    _liveAmplSpan = _transAmplUtility.SliderValueToSpan(_transAmplSpanControl.Value);
                    if (LiveAmplSpanChanged != null)
                    {
                        LiveAmplSpanChanged(this, _liveAmplSpan);
                    }
                }
                else
                {
                    _transAmplSpan = _transAmplUtility.SliderValueToSpan(_transAmplSpanControl.Value);
                    if (TransAmplSpanChanged != null)
                    {
                        TransAmplSpanChanged(this, _transAmplSpan);
                    }
                }
                _transAmplSpanControl.Enabled = true;
            }
            inSpanChanged = false;
        }
        #endregion
        #region Maximize Camera

        /// <summary>
        /// Unlike the other Allow methods, this stores the flag and delegate on every call, even
        /// when unchanged, and never relays out the panel.
        /// </summary>
        public void AllowMaximizeCamera(bool enable, MaximizeRecordingStateChangeDelegate mrscd)
        {
            _allowMaximizeCamera = enable;
            if (_allowMaximizeCamera)
            {
                _mrscd = mrscd;

            }
            else
            {
                _mrscd = null;
            }
        }

        /// <summary>
        /// Any assignment resets the button to Enable and the state to not maximized, without
        /// calling _mrscd.
        /// </summary>
        public bool EnableMaximizeCamera
        {
            set
            {
                _enableMaximizeCamera = value;
                buttonMaximizeCamera.SetImage(enEnableDisableButtonState.Enable);
                _maximizeCameraState = false;
            }
        }

        /// <summary>
        /// Ignored when maximize is not enabled or the button is Inactive. Otherwise it toggles the
        /// state, shows Disable while maximized, and reports the new state through _mrscd.
        /// </summary>
        private void MaximizeCameraWindow_Click(object sender, EventArgs e)
        {
            if (!_enableMaximizeCamera)
            {
                return;
            }
            if(buttonMaximizeCamera.CurrentState == enEnableDisableButtonState.Inactive)
            {
                return;
            }

            _maximizeCameraState = !_maximizeCameraState;

            if (!_maximizeCameraState)
            {
                buttonMaximizeCamera.SetImage(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonMaximizeCamera.SetImage(enEnableDisableButtonState.Disable);
            }

            if (_mrscd != null)
            {
                _mrscd(_maximizeCameraState);
            }

        }

        #endregion
        #region Noise Reduction

        /// <summary>
        /// Subscribes to PyramidAmplification updates so the button follows the shared Active flag;
        /// each call adds another subscription. When _acqRoiStyle is set, noise reduction starts
        /// disabled.
        /// </summary>
        public void SetupNoiseReduction()
        {
            PyramidAmplification.Instance.PyramidAmplificationUpdatedEvent += OnPyramidLayersUpdated;
            if(_acqRoiStyle)
            {
                EnableNoiseReduction = false;
            }
        }

        /// <summary>
        /// Flips the shared PyramidAmplification.Active only while noise reduction is enabled. The
        /// image is not set here, because OnPyramidLayersUpdated sets it from Active.
        /// NoiseReductionChanged is raised whenever _raiseNoiseReductionEvent is set, even if
        /// nothing was toggled.
        /// </summary>
        private void buttonNoiseReduction_Click(object sender, EventArgs e)
        {
            if (EnableNoiseReduction)
            {
                // Toggle...
                PyramidAmplification.Instance.Active = !PyramidAmplification.Instance.Active;
            }
            if (_raiseNoiseReductionEvent)
            {
                if (NoiseReductionChanged != null)
                {
                    NoiseReductionChanged(this, PyramidAmplification.Instance.Active);
                }
            }
        }

        /// <summary>
        /// Runs on each PyramidAmplification update. It refreshes the image only while enabled, so
        /// an Inactive button is left as it is.
        /// </summary>
        private void OnPyramidLayersUpdated()
        {
            if (EnableNoiseReduction)
            {
                if (!PyramidAmplification.Instance.Active)
                {
                    buttonNoiseReduction.SetImage(enEnableDisableButtonState.Enable);
                }
                else
                {
                    buttonNoiseReduction.SetImage(enEnableDisableButtonState.Disable);
                }
            }
        }

        /// <summary>
        /// Every assignment calls AdjustPanels, even when the value is unchanged.
        /// </summary>
        public bool AllowNoiseReduction
        {
            get { return _allowNoiseReduction; }
            set
            {
                _allowNoiseReduction = value;
                AdjustPanels();
            }
        }

        /// <summary>
        /// Disabled shows Inactive. Enabled shows Enable or Disable depending on whether pyramid
        /// amplification is currently off or on. SetLiveAmplState assigns this whenever the live MA
        /// state is applied.
        /// </summary>
        public bool EnableNoiseReduction
        {
            get { return _enableNoiseReduction; }
            set
            {
                _enableNoiseReduction = value;

                if (!_enableNoiseReduction)
                {
                    buttonNoiseReduction.SetImage(enEnableDisableButtonState.Inactive);
                }
                else
                {
                    if (!PyramidAmplification.Instance.Active)
                    {
                        buttonNoiseReduction.SetImage(enEnableDisableButtonState.Enable);
                    }
                    else
                    {
                        buttonNoiseReduction.SetImage(enEnableDisableButtonState.Disable);
                    }
                }
            }
        }

        public bool RaiseNoiseReductionEvent
        {
            get { return _raiseNoiseReductionEvent; }
            set { _raiseNoiseReductionEvent = value; }
        }

        #endregion

        #region Alignment Overlay

        /// <summary>
        /// A change calls AdjustPanels, and also AdjustImageControlPanel once the controls are
        /// initialized.
        /// </summary>
        public bool AllowAlignmentOverlay
        {
            get { return _alignOvlyAllowed; }
            set
            {
                if (_alignOvlyAllowed != value)
                {
                    _alignOvlyAllowed = value;
                    AdjustPanels();

                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        public bool AlignmentOverlayShowEdges
        {
            get { return _alignOvlyShowEdges; }
        }

        public bool AlignmentOverlayRecolor
        {
            get { return _alignOvlyRecolor; }
        }

        public Color AlignmentOverlayColor
        {
            get { return _alignOvlyColor; }
        }


        /// <summary>
        /// The active flag lives on imageZoomPan, not in this control. The press toggles it there,
        /// refreshes the button and raises AlignmentOverlayChanged, and is dropped while the
        /// overlay is not enabled.
        /// </summary>
        private void OnAlignOvlyClick()
        {
            if (!_alignOvlyEnabled)
            {
                return;
            }
            imageZoomPan.AlignmentOverlayActive = !imageZoomPan.AlignmentOverlayActive;
            SetAlignOvlyState();

            if (AlignmentOverlayChanged != null)
            {
                AlignmentOverlayChanged(this);
            }
        }

        /// <summary>
        /// Raises AlignmentOverlayChanged only when the overlay was actually on, and does nothing
        /// while the feature is not enabled.
        /// </summary>
        public void ForceAlignmentOverlayOff()
        {
            if (!_alignOvlyEnabled)
            {
                return;
            }
            if (imageZoomPan.AlignmentOverlayActive)
            {
                imageZoomPan.AlignmentOverlayActive = false;
                SetAlignOvlyState();

                if (AlignmentOverlayChanged != null)
                {
                    AlignmentOverlayChanged(this);
                }
            }
        }

        public bool AlignmentOverlayActive
        {
            get { return imageZoomPan.AlignmentOverlayActive; }
        }

        public float AlignmentOverlayOpacity
        {
            get { return imageZoomPan.AlignmentOverlayOpacity; }
        }

        /// <summary>
        /// Reads the settings from the prefs control, creating it first if needed, so an untouched
        /// control supplies its own starting values. The colour comes back as a packed ARGB int,
        /// which SetAlignOvlySettings turns back into a Color.
        /// </summary>
        public void GetAlignOvlySettings(out float opacity, out bool showEdges, out bool recolorOvly, out int ovlyColorARGB)
        {
            if (_alignOvlyPrefs == null)
            {
                CreateAlignOvlyPrefs();
            }

            opacity = _alignOvlyPrefs.Opacity;
            showEdges = _alignOvlyPrefs.ShowEdges;
            recolorOvly = _alignOvlyPrefs.RecolorOverlay;
            ovlyColorARGB = _alignOvlyPrefs.OverlayColor.ToArgb();
        }

        /// <summary>
        /// Writes into the prefs control, creating it if needed, so settings can be restored before
        /// the popup is ever shown.
        /// </summary>
        public void SetAlignOvlySettings(float opacity, bool showEdges, bool recolorOvly, int ovlyColorARGB)
        {
            if (_alignOvlyPrefs == null)
            {
                CreateAlignOvlyPrefs();
            }

            _alignOvlyPrefs.Opacity = opacity;
            _alignOvlyPrefs.ShowEdges = showEdges;
            _alignOvlyPrefs.RecolorOverlay = recolorOvly;
            _alignOvlyPrefs.OverlayColor = Color.FromArgb(ovlyColorARGB);
        }

        /// <summary>
        /// Acts only while the alignment overlay is on. Opening the prefs closes the span slider
        /// through its close-request handler and every other visible popup, matching the
        /// amplification option handlers, and SetAlignOvlyState then applies the result.
        /// </summary>
        private void OnAlignOvlyPrefsRequested()
        {
            if (imageZoomPan.AlignmentOverlayActive)
            {
                _showAlignOvlyPrefs = !_showAlignOvlyPrefs;
                if (_showAlignOvlyPrefs)
                {
                    if (_showAmplSpanSlider)
                    {
                        _transAmplSpanControl_CloseRequest(null, null);
                    }

                    if (_showMotVectPrefs)
                    {
                        _motionVectorPrefsControl_CloseRequest(null, null);
                    }

                    if ((_motionMapPrefsControl != null) && _motionMapPrefsControl.Visible)
                    {
                        _motionMapPrefsControl.Close();
                    }
                    if ((_motionMapPrefsControl_Uncal != null) && _motionMapPrefsControl_Uncal.Visible)
                    {
                        _motionMapPrefsControl_Uncal.Close();
                    }
                    if ((_phaseMapPrefsControl_Uncal != null) && _phaseMapPrefsControl_Uncal.Visible)
                    {
                        _phaseMapPrefsControl_Uncal.Close();
                    }
                    if ((_alarmOverlayPrefsControl != null) && _alarmOverlayPrefsControl.Visible)
                    {
                        _alarmOverlayPrefsControl.Close();
                    }
                }
                SetAlignOvlyState();
            }
        }
        #endregion Alignment Overlay
    }
}
