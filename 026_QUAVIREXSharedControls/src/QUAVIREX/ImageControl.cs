/*
 * Connects an image display control to its annotation container, toolbar buttons and floating
 * preference windows. Events from the annotation container update the ROI mode button state and
 * tooltip, re-lay out the toolbar panel and repaint. The ROI calculation-mode dropdown is rebuilt
 * from parallel lists of images and tooltips. The motion map, uncalibrated motion map, phase map
 * and alarm overlay preference windows are created lazily and placed under their toolbar button
 * the first time they are shown. Context menus for annotations and ROIs stop playback, then raise
 * create events. The parent form is tracked so that annotation preferences are saved when it
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

using System.Xml.Schema;
using System.Xml.Serialization;

using QUAVIREX;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Segmentation;
using Hierarchy;

using QUAVIREX.Shared.Controls.Properties;


namespace QUAVIREX
{
	namespace Shared
	{
		namespace Controls
		{
            public partial class ImageControl : UserControl
            {
                /// <summary>
                /// Runs when the annotation container reports that ROIs were added, and refreshes
                /// the ROI data through UpdateRoiData.
                /// </summary>
                private void _annotationContainer_RoiArrayAdded(object sender)
                {
                    UpdateRoiData();
                }

                /// <summary>
                /// When the container allows another ROI, the mode button is enabled and gets its
                /// normal tooltip. Otherwise the button is set to Inactive and its tooltip becomes
                /// the maximum-count message. The duplicate flag does not affect the result.
                /// </summary>
                private void _annotationContainer_RoiAddAllowedChanged(object sender, bool canAddRoi, bool canDuplicateAllRois)
                {
                    enEnableDisableButtonState prevState = buttonROIMode.CurrentState;

                    if(canAddRoi)
                    {
                        buttonROIMode.SetState(enEnableDisableButtonState.Enable);
                    
                        // The app ID is compared without regard to case, so "modal amplified" also
                        // gets the measurement-location tooltip. CreateRoiModeDropdown makes the
                        // same choice, so change both places together.
                        if(_appID.Equals("Modal Amplified", StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.toolTip.SetToolTip(this.buttonROIMode, Resources.ID_MeasLocMode);
                        }
                        else
                        {
                            this.toolTip.SetToolTip(this.buttonROIMode, Resources.ID_ROICalculationMode);
                        }
                    }
                    else
                    {
                        buttonROIMode.SetState(enEnableDisableButtonState.Inactive);
                        this.toolTip.SetToolTip(this.buttonROIMode, Resources.ID_ROIMaxCount);
                    }
                }

                /// <summary>
                /// Passes drag notifications from the zoom/pan surface on to this control's
                /// DistanceMarkerDragAction event, keeping the original sender. When nothing is
                /// subscribed, the null-conditional call does nothing.
                /// </summary>
                private void ImageZoomPan_DistanceMarkerDragAction(object sender, Annotation dm, DistanceMarkerDragActionType type)
                {
                    DistanceMarkerDragAction?.Invoke(sender, dm, type);
                }

                /// <summary>
                /// Fills parallel lists, adding to each list in the same order so that entries at
                /// one index describe one dropdown item. The items are Standard, then
                /// FixedStandard, then optional shaft and transient items. For example, in
                /// non-touch mode with stereo off, shaft ROIs allowed and transient ROIs not
                /// allowed, the enabled list holds Standard, FixedStandard, Shaft_Horz and
                /// Shaft_Vert (4 entries), but the disabled lists hold only the one Standard entry.
                /// </summary>
                private void CreateRoiModeDropdown()
                {
                    // Set only when an earlier button sat in panelImageControls. The new button is
                    // put back into the panel only in that case, so on a first build this method
                    // does not add it.
                    bool hadDropDown = false;

                    List<enImageIndexSmall> enabledImageIds = new List<enImageIndexSmall>();
                    List<enImageIndexSmall> enabledImageHoverIds = new List<enImageIndexSmall>();
                    List<enImageIndexSmall> disabledImageIds = new List<enImageIndexSmall>();
                    List<enImageIndexSmall> disabledImageHoverIds = new List<enImageIndexSmall>();

                    List<string> tooltips = new List<string>();
                    List<enImageIndexExtraSmall> enImageIdsXtraSmll = new List<enImageIndexExtraSmall>();

                    // The two branches differ only in their images. Non-touch mode uses the
                    // Standard calculation image and supplies disabled images for the first item
                    // only. Touch mode uses the AcqROI_Enable images and supplies a disabled image
                    // for every item.
                    if (!_touchUIMode)
                    {
                        // all classes, for outer (calc mode dropdown is never disabled for Analyzer, always disabled for MGADv3)
                        enabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_Standard);
                        enabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_Standard_Hover);
                        disabledImageIds.Add(enImageIndexSmall.AcqROI_Disable);
                        disabledImageHoverIds.Add(enImageIndexSmall.AcqROI_DisableHover);
                        tooltips.Add(Resources.ID_RoiCalcMode_Standard);
                        enImageIdsXtraSmll.Add(enImageIndexExtraSmall.ROI_Calc_Mode_Standard);

                        // all classes, first item in drop-down (all apps but Reactor and Valve Tester)
                        enabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_FixedStandard);
                        enabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_FixedStandard_Hover);
                        tooltips.Add(Resources.ID_RoiCalcMode_FixedStandard);
                        enImageIdsXtraSmll.Add(enImageIndexExtraSmall.ROI_Calc_Mode_FixedStandard);

                        // all classes but Reactor and Valve Tester
                        if (!AllowStereo)
                        {
                            if (AllowShaftROIs)
                            {
                                enabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Horz);
                                enabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Horz_Hover);
                                tooltips.Add(Resources.ID_RoiCalcMode_HorzShaft);
                                enImageIdsXtraSmll.Add(enImageIndexExtraSmall.ROI_Calc_Mode_Shaft_Horz);

                                enabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Vert);
                                enabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Vert_Hover);
                                tooltips.Add(Resources.ID_RoiCalcMode_VertShaft);
                                enImageIdsXtraSmll.Add(enImageIndexExtraSmall.ROI_Calc_Mode_Shaft_Vert);
                            }
                            if (AllowTransientROIs)
                            {
                                enabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_Transient);
                                enabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_Transient_Hover);
                                tooltips.Add(Resources.ID_RoiCalcMode_Transient);
                                enImageIdsXtraSmll.Add(enImageIndexExtraSmall.ROI_Calc_Mode_Transient);
                            }
                        }

                        // The old button is taken out of the panel before buttonROIMode is
                        // overwritten below. Without this, the old instance would stay in the
                        // panel with nothing referring to it.
                        if (buttonROIMode != null && panelImageControls.Controls.Contains(buttonROIMode))
                        {
                            panelImageControls.Controls.Remove(buttonROIMode);
                            hadDropDown = true;
                        }

                        // Every call builds a new button object. OnROICalculationModeChanged
                        // receives selection changes and buttonROIMode_Click receives clicks on
                        // the button face.
                        buttonROIMode = _imageProvider.BuildEnableDisableDropDownButton(enabledImageIds, enabledImageHoverIds,
                            disabledImageIds, disabledImageHoverIds, tooltips, enImageIdsXtraSmll, 0,
                            OnROICalculationModeChanged, buttonROIMode_Click, _touchUIMode);
                        // The handler is attached to the new instance, so each button gets exactly
                        // one subscription even when the dropdown is rebuilt many times.
                        buttonROIMode.DropDownOpened += buttonROIMode_DropDownOpened;
                    }
                    else
                    {
                        // all classes, for outer (calc mode dropdown is never disabled for Analyzer, always disabled for MGADv3)
                        enabledImageIds.Add(enImageIndexSmall.AcqROI_Enable);
                        // Touch mode uses the acquisition-ROI images for the first item instead of
                        // the Standard calculation image, but keeps the same tooltip and
                        // extra-small image.
                        enabledImageHoverIds.Add(enImageIndexSmall.AcqROI_EnableHover);
                        disabledImageIds.Add(enImageIndexSmall.AcqROI_Disable);
                        disabledImageHoverIds.Add(enImageIndexSmall.AcqROI_DisableHover);
                        tooltips.Add(Resources.ID_RoiCalcMode_Standard);
                        enImageIdsXtraSmll.Add(enImageIndexExtraSmall.ROI_Calc_Mode_Standard);

                        // all classes, first item in drop-down (all apps but Reactor and Valve Tester)
                        enabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_FixedStandard);
                        enabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_FixedStandard_Hover);
                        // Unlike non-touch mode, every item here gets its own disabled and
                        // disabled-hover images, so the disabled lists stay the same length as the
                        // enabled lists.
                        disabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_FixedStandard_Disable);
                        disabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_FixedStandard_Disable_Hover);
                        tooltips.Add(Resources.ID_RoiCalcMode_FixedStandard);
                        enImageIdsXtraSmll.Add(enImageIndexExtraSmall.ROI_Calc_Mode_FixedStandard);

                        // all classes but Reactor and Valve Tester
                        if (!AllowStereo)
                        {
                            if (AllowShaftROIs)
                            {
                                enabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Horz);
                                enabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Horz_Hover);
                                disabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Horz_Disable);
                                disabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Horz_Disable_Hover);
                                tooltips.Add(Resources.ID_RoiCalcMode_HorzShaft);
                                enImageIdsXtraSmll.Add(enImageIndexExtraSmall.ROI_Calc_Mode_Shaft_Horz);

                                enabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Vert);
                                enabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Vert_Hover);
                                disabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Vert_Disable);
                                disabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_Shaft_Vert_Disable_Hover);
                                tooltips.Add(Resources.ID_RoiCalcMode_VertShaft);
                                enImageIdsXtraSmll.Add(enImageIndexExtraSmall.ROI_Calc_Mode_Shaft_Vert);
                            }
                            if(AllowTransientROIs)
                            {
                                enabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_Transient);
                                enabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_Transient_Hover);
                                disabledImageIds.Add(enImageIndexSmall.ROI_Calc_Mode_Transient_Disable);
                                disabledImageHoverIds.Add(enImageIndexSmall.ROI_Calc_Mode_Transient_Disable_Hover);
                                tooltips.Add(Resources.ID_RoiCalcMode_Transient);
                                enImageIdsXtraSmll.Add(enImageIndexExtraSmall.ROI_Calc_Mode_Transient);
                            }
                        }

                        if (buttonROIMode != null && panelImageControls.Controls.Contains(buttonROIMode))
                        {
                            panelImageControls.Controls.Remove(buttonROIMode);
                            hadDropDown = true;
                        }

                        buttonROIMode = _imageProvider.BuildEnableDisableDropDownButton(enabledImageIds, enabledImageHoverIds,
                            disabledImageIds, disabledImageHoverIds, tooltips, enImageIdsXtraSmll, 0,
                            OnROICalculationModeChanged, buttonROIMode_Click, _touchUIMode);
                        buttonROIMode.DropDownOpened += buttonROIMode_DropDownOpened;
                    }

                    // These settings are applied after either branch, so both touch and non-touch
                    // buttons share the same name and inactive image.
                    buttonROIMode.Name = "buttonROIMode";
                    buttonROIMode.SetInactiveImageIndex = (int)enImageIndexSmall.ROI_Calc_Mode_Disable;

                    if (_appID.Equals("Modal Amplified", StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.toolTip.SetToolTip(this.buttonROIMode, Resources.ID_MeasLocMode);
                    }
                    else
                    {
                        this.toolTip.SetToolTip(this.buttonROIMode, Resources.ID_ROICalculationMode);
                    }

                    // Adding the button appends it to the end of the panel's Controls collection.
                    // Any order-based layout therefore depends on AdjustImageControlPanel below.
                    if (hadDropDown)
                        panelImageControls.Controls.Add(buttonROIMode);

                    // Layout is adjusted only after the image controls are initialized. Before
                    // that, this method builds the button without re-laying out the panel.
                    if (_imageControlsInitialized)
                        AdjustImageControlPanel();
                }

                /// <summary>
                /// Shows the ROI information message when the dropdown opens, then moves focus to
                /// the button that raised the event. The sender must be a Control, or the cast
                /// throws.
                /// </summary>
                private void buttonROIMode_DropDownOpened(object sender)
                {
                    ManageRoiInfoMessage();
                    ((Control)sender).Focus();
                }

                /// <summary>
                /// Keeps the zoom/pan surface's background the same as this control's. The null
                /// check covers the case where imageZoomPan does not exist yet.
                /// </summary>
                private void ImageControl_BackColorChanged(object sender, EventArgs e)
                {
                    if (imageZoomPan != null)
                        imageZoomPan.BackColor = BackColor;
                }
                /// <summary>
                /// Reports the cached calibrated motion map flag. The setters of the _…State fields
                /// are not in this file.
                /// </summary>
                public bool IsMotionMapActive
                {
                    get
                    {
                        return _motionMapState;
                    }
                }
                public bool IsMotionMapActive_Uncal
                {
                    get
                    {
                        return _motionMapState_Uncal;
                    }
                }
                public bool IsPhaseMapActive
                {
                    get
                    {
                        return _phaseMapState;
                    }
                }

                public bool IsAlarmOverlayActive
                {
                    get
                    {
                        return _alarmOverlayState;
                    }
                }

                /// <summary>
                /// Unlike the flags above, this reads ExternalMapState live from imageZoomPan, with
                /// no null check.
                /// </summary>
                public bool IsExternalMapActive
                {
                    get
                    {
                        return imageZoomPan.ExternalMapState;
                    }
                }

                /// <summary>
                /// Creates the calibrated motion map preferences window once and reuses it
                /// afterwards. It starts hidden at Point.Empty, and that value is what
                /// MotionMapPrefsControl_VisibleChanged treats as "not placed yet". Owner is taken
                /// from ParentForm only at creation.
                /// </summary>
                private void CreateMotionMapPrefsControl()
                {
                    if(_motionMapPrefsControl == null)
                    {
                        _motionMapPrefsControl = new MotionMapPrefsControl(_logger, _appSettingsShared.FrequencyUnits,
                            _ifsfd, _grpd, _recAllowSpectra, _touchUIMode);

                        _motionMapPrefsControl.Location = System.Drawing.Point.Empty;
                        _motionMapPrefsControl.Visible = false;
                        _motionMapPrefsControl.Owner = ParentForm;

                        _motionMapPrefsControl.PrefsChanged += MotionMapPrefsControl_PrefsChanged;
                        _motionMapPrefsControl.VisibleChanged += MotionMapPrefsControl_VisibleChanged;
                        _motionMapPrefsControl.DefineRegions += _motionMapPrefsControl_DefineRegions;
                    }
                }

                /// <summary>
                /// Does nothing until the motion map preferences window exists. After that it asks
                /// the window to redo its mode switch.
                /// </summary>
                public void ForceMotionMapRefresh()
                {
                    if(_motionMapPrefsControl != null)
                    {
                        _motionMapPrefsControl.ForceModeSwitch();
                    }
                }

                /// <summary>
                /// Same lazy creation as the calibrated window. In addition, when the _gmmcd_Uncal
                /// delegate is set, its result is handed over as the motion map calculator.
                /// </summary>
                private void CreateMotionMapPrefsControl_Uncal()
                {
                    if (_motionMapPrefsControl_Uncal == null)
                    {
                        _motionMapPrefsControl_Uncal = new MotionMapPrefsControl_Uncal(_logger, _appSettingsShared.FrequencyUnits,
                            _ifsfd, _grpd, _recAllowSpectra, _touchUIMode);

                        _motionMapPrefsControl_Uncal.Location = System.Drawing.Point.Empty;
                        _motionMapPrefsControl_Uncal.Visible = false;
                        _motionMapPrefsControl_Uncal.Owner = ParentForm;
                        if (_gmmcd_Uncal != null)
                            _motionMapPrefsControl_Uncal.SetMotionMapCalculator(_gmmcd_Uncal());

                        _motionMapPrefsControl_Uncal.PrefsChanged += MotionMapPrefsControl_PrefsChanged_Uncal;
                        _motionMapPrefsControl_Uncal.VisibleChanged += MotionMapPrefsControl_VisibleChanged_Uncal;
                        _motionMapPrefsControl_Uncal.DefineRegions += _motionMapPrefsControl_DefineRegions_Uncal;
                    }
                }

                /// <summary>
                /// The calibrated motion map's region request goes to DefineMappingRegion with
                /// true.
                /// </summary>
                private void _motionMapPrefsControl_DefineRegions(object sender)
                {
                    DefineMappingRegion(true);
                }

                /// <summary>
                /// DefineMappingRegion_Uncal is shared: the uncalibrated motion map passes true
                /// here and the phase map passes false.
                /// </summary>
                private void _motionMapPrefsControl_DefineRegions_Uncal(object sender)
                {
                    DefineMappingRegion_Uncal(true);
                }

                /// <summary>
                /// On the first show, the window is centered under buttonMotionMap, 10 pixels below
                /// the panel, in screen coordinates. Example: panel Left 10, button Left 200,
                /// button Width 40 and window Width 300 give x = 10 + 200 + 20 - 150 = 80. Once the
                /// location is no longer Empty, later shows keep the moved or restored position.
                /// </summary>
                private void MotionMapPrefsControl_VisibleChanged(object sender, EventArgs e)
                {
                    if (_motionMapPrefsControl.Visible)
                    {
                        if (_motionMapPrefsControl.Location == System.Drawing.Point.Empty)
                        {
                            int xPos = panelImageControls.Left + buttonMotionMap.Left +
                                (buttonMotionMap.Width / 2) - (_motionMapPrefsControl.Width / 2);

                            // The point is computed in this control's client coordinates and
                            // converted with PointToScreen. The window's Location is in screen
                            // coordinates because the window is owned by the form and not hosted
                            // in this control.
                            System.Drawing.Point newLoc = PointToScreen(
                                new System.Drawing.Point(xPos, panelImageControls.Bottom + 10));

                            _motionMapPrefsControl.Location = newLoc;
                        }
                    }
                }

                /// <summary>
                /// Same first-show centering as the calibrated window, using buttonMotionMap_Uncal
                /// as the anchor.
                /// </summary>
                private void MotionMapPrefsControl_VisibleChanged_Uncal(object sender, EventArgs e)
                {
                    if (_motionMapPrefsControl_Uncal.Visible)
                    {
                        if (_motionMapPrefsControl_Uncal.Location == System.Drawing.Point.Empty)
                        {
                            int xPos = panelImageControls.Left + buttonMotionMap_Uncal.Left +
                                (buttonMotionMap_Uncal.Width / 2) - (_motionMapPrefsControl_Uncal.Width / 2);

                            System.Drawing.Point newLoc = PointToScreen(
                                new System.Drawing.Point(xPos, panelImageControls.Bottom + 10));

                            _motionMapPrefsControl_Uncal.Location = newLoc;
                        }
                    }
                }

                /// <summary>
                /// The getter returns Point.Empty while the window does not exist, and the setter
                /// ignores Point.Empty. That makes Empty a round-trippable "no saved position"
                /// value. Setting a location before the window is created has no effect.
                /// </summary>
                public System.Drawing.Point MotionMapPrefsLocation
                {
                    get
                    {
                        if (_motionMapPrefsControl == null)
                            return System.Drawing.Point.Empty;

                        return _motionMapPrefsControl.Location;
                    }

                    set
                    {
                        if (_motionMapPrefsControl != null && value != System.Drawing.Point.Empty)
                        {
                            // A restored position is passed through DisplayPosition.VerifyPosition
                            // together with the window size before it is applied.
                            System.Drawing.Point newLoc =
                                DisplayPosition.VerifyPosition(value, _motionMapPrefsControl.Size);

                            _motionMapPrefsControl.Location = newLoc;
                        }
                    }
                }

                /// <summary>
                /// Same persistence rules as MotionMapPrefsLocation, applied to the uncalibrated
                /// window.
                /// </summary>
                public System.Drawing.Point MotionMapPrefsLocation_Uncal
                {
                    get
                    {
                        if (_motionMapPrefsControl_Uncal == null)
                            return System.Drawing.Point.Empty;

                        return _motionMapPrefsControl_Uncal.Location;
                    }

                    set
                    {
                        if (_motionMapPrefsControl_Uncal != null && value != System.Drawing.Point.Empty)
                        {
                            System.Drawing.Point newLoc =
                                DisplayPosition.VerifyPosition(value, _motionMapPrefsControl_Uncal.Size);

                            _motionMapPrefsControl_Uncal.Location = newLoc;
                        }
                    }
                }

                /// <summary>
                /// Despite its name, this creates _phaseMapPrefsControl_Uncal and passes it a
                /// calculator from _gpmcd when that delegate is set. Unlike the motion map windows,
                /// it subscribes to no PrefsChanged event, only to visibility and region
                /// definition.
                /// </summary>
                private void CreatePhaseMapPrefsControl()
                {
                    if (_phaseMapPrefsControl_Uncal == null)
                    {
                        _phaseMapPrefsControl_Uncal = new PhaseMapPrefsControl_Uncal(_logger, _appSettingsShared.FrequencyUnits,
                            _ifsfd, _grpd, _recAllowSpectra, _touchUIMode);

                        _phaseMapPrefsControl_Uncal.Location = System.Drawing.Point.Empty;
                        _phaseMapPrefsControl_Uncal.Visible = false;
                        _phaseMapPrefsControl_Uncal.Owner = ParentForm;
                        if (_gpmcd != null)
                            _phaseMapPrefsControl_Uncal.SetPhaseMapCalculator(_gpmcd());

                        _phaseMapPrefsControl_Uncal.VisibleChanged += PhaseMapPrefsControl_VisibleChanged;
                        _phaseMapPrefsControl_Uncal.DefineRegions += _phaseMapPrefsControl_DefineRegions;
                    }
                }

                /// <summary>
                /// The phase map reuses the uncalibrated region definition, passing false to tell
                /// it apart from the uncalibrated motion map.
                /// </summary>
                private void _phaseMapPrefsControl_DefineRegions(object sender)
                {
                    DefineMappingRegion_Uncal(false);
                }

                /// <summary>
                /// On the first show, the phase map window is centered under buttonPhaseMap, 10
                /// pixels below the panel.
                /// </summary>
                private void PhaseMapPrefsControl_VisibleChanged(object sender, EventArgs e)
                {
                    if (_phaseMapPrefsControl_Uncal.Visible)
                    {
                        if (_phaseMapPrefsControl_Uncal.Location == System.Drawing.Point.Empty)
                        {
                            int xPos = panelImageControls.Left + buttonPhaseMap.Left +
                                (buttonPhaseMap.Width / 2) - (_phaseMapPrefsControl_Uncal.Width / 2);

                            System.Drawing.Point newLoc = PointToScreen(
                                new System.Drawing.Point(xPos, panelImageControls.Bottom + 10));

                            _phaseMapPrefsControl_Uncal.Location = newLoc;
                        }
                    }
                }

                /// <summary>
                /// Location persistence for the phase map window: Empty when the window does not
                /// exist, Empty values ignored, and other values checked by VerifyPosition.
                /// </summary>
                public System.Drawing.Point PhaseMapPrefsLocation
                {
                    get
                    {
                        if (_phaseMapPrefsControl_Uncal == null)
                            return System.Drawing.Point.Empty;

                        return _phaseMapPrefsControl_Uncal.Location;
                    }

                    set
                    {
                        if (_phaseMapPrefsControl_Uncal != null && value != System.Drawing.Point.Empty)
                        {
                            System.Drawing.Point newLoc =
                                DisplayPosition.VerifyPosition(value, _phaseMapPrefsControl_Uncal.Size);

                            _phaseMapPrefsControl_Uncal.Location = newLoc;
                        }
                    }
                }

                /// <summary>
                /// The alarm overlay window receives the whole shared settings object at creation
                /// and only hooks VisibleChanged, for first-show placement.
                /// </summary>
                private void CreateAlarmOverlayPrefsControl()
                {
                    if (_alarmOverlayPrefsControl == null)
                    {
                        _alarmOverlayPrefsControl = new AlarmOverlayPrefsControl(_logger, _grpd,
                            _appSettingsShared, _touchUIMode);

                        _alarmOverlayPrefsControl.Location = System.Drawing.Point.Empty;
                        _alarmOverlayPrefsControl.Visible = false;
                        _alarmOverlayPrefsControl.Owner = ParentForm;

                        _alarmOverlayPrefsControl.VisibleChanged += AlarmOverlayPrefsControl_VisibleChanged;
                    }
                }

                /// <summary>
                /// On the first show, the alarm overlay window is centered under
                /// buttonAlarmOverlay, 10 pixels below the panel.
                /// </summary>
                private void AlarmOverlayPrefsControl_VisibleChanged(object sender, EventArgs e)
                {
                    if (_alarmOverlayPrefsControl.Visible)
                    {
                        if (_alarmOverlayPrefsControl.Location == System.Drawing.Point.Empty)
                        {
                            int xPos = panelImageControls.Left + buttonAlarmOverlay.Left +
                                (buttonAlarmOverlay.Width / 2) - (_alarmOverlayPrefsControl.Width / 2);

                            System.Drawing.Point newLoc = PointToScreen(
                                new System.Drawing.Point(xPos, panelImageControls.Bottom + 10));

                            _alarmOverlayPrefsControl.Location = newLoc;
                        }
                    }
                }

                /// <summary>
                /// Location persistence for the alarm overlay window follows the same Empty and
                /// VerifyPosition rules as the other preference windows.
                /// </summary>
                public System.Drawing.Point AlarmOverlayPrefsLocation
                {
                    get
                    {
                        if (_alarmOverlayPrefsControl == null)
                            return System.Drawing.Point.Empty;

                        return _alarmOverlayPrefsControl.Location;
                    }

                    set
                    {
                        if (_alarmOverlayPrefsControl != null && value != System.Drawing.Point.Empty)
                        {
                            System.Drawing.Point newLoc =
                                DisplayPosition.VerifyPosition(value, _alarmOverlayPrefsControl.Size);

                            _alarmOverlayPrefsControl.Location = newLoc;
                        }
                    }
                }

                /// <summary>
                /// Unlike the preference windows, the span control is added to this control's
                /// Controls and is not placed at a screen position. Its tooltip text comes from the
                /// TransAmplToolTipString callback.
                /// </summary>
                private void CreateTransAmplSpanControl()
                {
                    if (_transAmplSpanControl == null)
                    {
                        _transAmplSpanControl = new TransAmplSpanControl(_logger,
                            _imageProvider, TransAmplToolTipString, _touchUIMode);

                        _transAmplSpanControl.Visible = false;
                        _transAmplSpanControl.ValueChanged += TransAmplSpan_ValueChanged;
                        _transAmplSpanControl.CloseRequest += _transAmplSpanControl_CloseRequest;
                        Controls.Add(_transAmplSpanControl);
                    }
                }

                /// <summary>
                /// Builds the tooltip by converting the span control's current slider value into a
                /// span through _transAmplUtility. It must only run after
                /// CreateTransAmplSpanControl has set _transAmplSpanControl.
                /// </summary>
                private string TransAmplToolTipString()
                {
                    return _transAmplUtility.SliderValueToSpan(_transAmplSpanControl.Value).ToString();
                }

                private void _annotationContainer_RoiHiddenChanged(object sender, Roi roi)
                {
                    // Equals "not hidden and calculation needed". For example, a hidden ROI gives
                    // false, and a visible ROI that needs calculation gives true.
                    bool needsCalculation = !(roi.Hidden || !roi.CalculationNeeded);

                    if(RoiHiddenChanged != null)
                        RoiHiddenChanged(this, needsCalculation);
                }

                /// <summary>
                /// Forwards the rescale notification with the container's sender, not with this
                /// control.
                /// </summary>
                private void _annotationContainer_RoiDataRescaled(object sender)
                {
                    if (RoiDataRescaled != null)
                    {
                        RoiDataRescaled(sender);
                    }
                }

                private void _annotationContainer_AnnotationPasted(object sender)
                {
                    if (AnnotationPasted != null)
                    {
                        AnnotationPasted(sender);
                    }
                }

                /// <summary>
                /// Compares the container's current motion-vector and transient-ROI flags with
                /// cached copies, and re-lays out the toolbar only when one of them changed and the
                /// controls are initialized. PositionControlsPanel and Invalidate run on every
                /// call, and the motion-vector options are refreshed only while vectors are
                /// possible.
                /// </summary>
                private void _annotationContainer_AnnotationsChanged(object sender)
                {
                    bool needAdjustment = false;

                    bool newMotVectPossible = _annotationContainer.MotionVectorsPossible;

                    if (newMotVectPossible != _motionVectorsPossible)
                    {
                        _motionVectorsPossible = newMotVectPossible;
                        needAdjustment = true;
                    }

                    bool transPresent = _annotationContainer.TransientROIsPresent;
                    if (transPresent != _transROIsPresent)
                    {
                        _transROIsPresent = transPresent;
                        needAdjustment = true;
                    }

                    if (needAdjustment && _imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }

                    PositionControlsPanel();

                    if (_motionVectorsPossible)
                    {
                        SetMotVectOptState();
                    }

                    Invalidate();
                }

                /// <summary>
                /// Passes the reset straight to the annotation container.
                /// </summary>
                public void ResetObjectPreferences()
                {
                    _annotationContainer.ResetPreferences();
                }

                public AppSettingsShared SharedSettings
                {
                    get
                    {
                        return _appSettingsShared;
                    }

                    // Pushes the new frequency units into each preference window that already
                    // exists. A null value throws at FrequencyUnits if any of those windows
                    // exists. The distance marker creator and the object editor receive the
                    // settings only while they are visible.
                    set
                    {
                        _appSettingsShared = value;
                        if (_motionMapPrefsControl != null)
                            _motionMapPrefsControl.DefaultFrequencyUnits = _appSettingsShared.FrequencyUnits;
                        if (_motionMapPrefsControl_Uncal != null)
                            _motionMapPrefsControl_Uncal.DefaultFrequencyUnits = _appSettingsShared.FrequencyUnits;
                        if (_phaseMapPrefsControl_Uncal != null)
                            _phaseMapPrefsControl_Uncal.DefaultFrequencyUnits = _appSettingsShared.FrequencyUnits;

                        if (_annotationContainer != null)
                            _annotationContainer.SetSharedPreferences(_appSettingsShared);

                        if (_distMarkerCreator != null && _distMarkerCreator.Visible)
                            _distMarkerCreator.AppSettingsShared = value;

                        if (_objectEditor != null && _objectEditor.Visible)
                            _objectEditor.AppSettingsShared = value;
                    }
                }

                /// <summary>
                /// Pass-through to the annotation container. _annotationContainer must exist before
                /// these properties are used.
                /// </summary>
                public List<System.Drawing.Color> RoiColors
                {
                    get
                    {
                        return _annotationContainer.RoiColors; 
                    }
                    set
                    {
                       _annotationContainer.RoiColors = value;
                    }
                }

                public bool ShowRoiState
                {
                    get
                    {
                        return _annotationContainer.ShowRoiState;
                    }

                    set
                    {
                        _annotationContainer.ShowRoiState = value;
                    }
                }

                public bool ShowRoiProperties
                {
                    get
                    {
                        return _annotationContainer.ShowRoiProperties;
                    }

                    set
                    {
                        _annotationContainer.ShowRoiProperties = value;
                    }
                }

                /// <summary>
                /// Builds the annotation creation menu from two parallel lists, texts and actions,
                /// that must stay the same length and order because item i pairs txts[i] with
                /// actions[i]. Optional entries appear only when their _allow…Annotations flag is
                /// set. In touch mode the menu uses an 18-pixel Segoe UI font.
                /// </summary>
                public void ShowAnnotationContextMenuStrip(
                    int x, int y, bool showDelOpts)

                {
                    ContextMenuStrip strip = new ContextMenuStrip();
                    if (_touchUIMode)
                        strip.Font = new Font(new FontFamily("Segoe UI"), 18f, FontStyle.Regular, GraphicsUnit.Pixel);

                    List<string> txts = new List<string>();
                    txts.Add(Resources.ctx_Text);
                    txts.Add(Resources.ctx_Line);
                    txts.Add(Resources.ctx_Rectangle);
                    txts.Add(Resources.ctx_Ellipse);
                    txts.Add(Resources.ctx_Polyline);
                    txts.Add(Resources.ctx_Polygon);
                    txts.Add(Resources.ctx_Image);
                    txts.Add(Resources.ctx_Logo);
                    if (_allowMetrologyAnnotations)
                    {
                        txts.Add(Resources.ctx_MeasDistance);
                        txts.Add(Resources.ctx_MeasAngle);
                    }
                    if (_allowDateTimeAnnotations)
                    {
                        txts.Add(Resources.ctx_DateTime);
                    }
                    txts.Add(Resources.ctx_BulletList);
                    txts.Add(Resources.ctx_ZoomBox);
                    if (_allowPlotAnnotations)
                    {
                        txts.Add(Resources.ctx_Plot);
                    }
                    if (_allowScaledGridAnnotations)
                    {
                        txts.Add(Resources.ctx_ScaledGrid);
                    }

                    List<AnnotationMenuAction> actions = new List<AnnotationMenuAction>();
                    actions.Add(AnnotationMenuAction.Text);
                    actions.Add(AnnotationMenuAction.Line);
                    actions.Add(AnnotationMenuAction.Rectangle);
                    actions.Add(AnnotationMenuAction.Ellipse);
                    actions.Add(AnnotationMenuAction.Polyline);
                    actions.Add(AnnotationMenuAction.Polygon);
                    actions.Add(AnnotationMenuAction.Image);
                    actions.Add(AnnotationMenuAction.Logo);
                    if (_allowMetrologyAnnotations)
                    {
                        actions.Add(AnnotationMenuAction.MeasDistance);
                        actions.Add(AnnotationMenuAction.MeasAngle);
                    }
                    if (_allowDateTimeAnnotations)
                    {
                        actions.Add(AnnotationMenuAction.DateTime);
                    }
                    actions.Add(AnnotationMenuAction.BulletList);
                    actions.Add(AnnotationMenuAction.ZoomBox);
                    if (_allowPlotAnnotations)
                    {
                        actions.Add(AnnotationMenuAction.Plot);
                    }
                    if (_allowScaledGridAnnotations)
                    {
                        actions.Add(AnnotationMenuAction.ScaledGrid);
                    }


                    ToolStripMenuItem itm;
                    for (int i = 0; i < txts.Count; i++)
                    {
                        itm = new ToolStripMenuItem(txts[i], _imageProvider.AnnotationImage(actions[i]));
                        itm.Tag = actions[i];
                        itm.Click += annotationContext_Click;
                        strip.Items.Add(itm);
                    }

                    // The Plot entry is enabled only when ROIs exist. Its index depends on whether
                    // ScaledGrid follows it. With every flag set there are 15 items, and Plot sits
                    // at index 13, which is Count - 2. Without ScaledGrid, Plot is the last item,
                    // at Count - 1.
                    if (_allowPlotAnnotations)
                    {
                        if (_allowScaledGridAnnotations)
                        {
                            strip.Items[txts.Count - 2].Enabled = _annotationContainer.ROIsPresent;
                        }
                        else
                        {
                            strip.Items[txts.Count - 1].Enabled = _annotationContainer.ROIsPresent;
                        }
                    }

                    // The delete entries come after a separator and are added after the Plot index
                    // fix above, so they do not shift that index. "Delete" appears only when an
                    // annotation is active, and "Delete All" appears whenever annotations exist.
                    if (showDelOpts && _annotationContainer.AnnotationsPresent)
                    {
                        strip.Items.Add(new ToolStripSeparator());
                        if (_annotationContainer.GetActiveAnnotation() != null)
                        {
                            itm = new ToolStripMenuItem(Resources.ctx_Delete, _imageProvider.AnnotationImageList.Images[(int)enImageIndexSmall.AnnotationDelete]);
                            itm.Tag = AnnotationMenuAction.DeleteActive;
                            itm.Click += annotationContext_Click;
                            strip.Items.Add(itm);
                        }
                        itm = new ToolStripMenuItem(Resources.ctx_DeleteAll, _imageProvider.AnnotationImageList.Images[(int)enImageIndexSmall.AnnotationDeleteAll]);
                        itm.Tag = AnnotationMenuAction.DeleteAll;
                        itm.Click += annotationContext_Click;
                        strip.Items.Add(itm);
                    }

                    strip.Show(x, y);
                }

                /// <summary>
                /// Builds a delete-only ROI menu. "Delete" needs an active ROI and "Delete All"
                /// needs any ROI. When no ROIs exist, the strip stays empty and is not shown.
                /// </summary>
                public void ShowROIDelContextMenuStrip(int x, int y)
                {
                    ContextMenuStrip strip = new ContextMenuStrip();
                    if (_touchUIMode)
                        strip.Font = new Font(new FontFamily("Segoe UI"), 18f, FontStyle.Regular, GraphicsUnit.Pixel);

                    if (_annotationContainer.ROIsPresent)
                    {
                       
                        ToolStripMenuItem itm;

                        if (_annotationContainer.GetActiveROI() != null)
                        {
                            itm = new ToolStripMenuItem(Resources.ctx_Delete, _imageProvider.RoiImageList.Images[(int)enImageIndexSmall.ROI_Delete]);
                            itm.Tag = RoiMenuAction.DeleteActive;
                            itm.Click += roiContext_Click;
                            strip.Items.Add(itm);
                        }
                        itm = new ToolStripMenuItem(Resources.ctx_DeleteAll, _imageProvider.RoiImageList.Images[(int)enImageIndexSmall.ROI_DeleteAll]);
                        itm.Tag = RoiMenuAction.DeleteAll;
                        itm.Click += roiContext_Click;
                        strip.Items.Add(itm);
                    }

                    if (strip.Items.Count > 0)
                    {
                        strip.Show(x, y);
                    }
                }

                /// <summary>
                /// Stops playback through _stopPlayback, when set, before acting. Logo is added
                /// directly by the container. Every other action, including the two delete actions,
                /// is raised through AnnotationCreateAction for a subscriber to handle.
                /// </summary>
                private void annotationContext_Click(object sender, EventArgs e)
                {
                    ToolStripMenuItem item = sender as ToolStripMenuItem;
                    if (item != null)
                    {
                        AnnotationMenuAction mnu = (AnnotationMenuAction)item.Tag;
                        if (mnu != AnnotationMenuAction.Invalid)
                        {
                            if (_stopPlayback != null)
                            {
                                _stopPlayback();
                            }

                            if (mnu == AnnotationMenuAction.Logo)
                            {
                                _annotationContainer.AddLogoAnnotation();
                            }
                            else
                            {
                                if (AnnotationCreateAction != null)
                                {
                                    AnnotationCreateAction(this, mnu);
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Same flow as the annotation menu: skip Invalid, stop playback, then raise
                /// RoiCreateAction with the chosen action.
                /// </summary>
                private void roiContext_Click(object sender, EventArgs e)
                {
                    ToolStripMenuItem item = sender as ToolStripMenuItem;
                    if (item != null)
                    {
                        RoiMenuAction mnu = (RoiMenuAction)item.Tag;
                        if (mnu != RoiMenuAction.Invalid)
                        {
                            if (_stopPlayback != null)
                            {
                                _stopPlayback();
                            }

                            if (RoiCreateAction != null)
                            {
                                RoiCreateAction(this, mnu);
                            }
                        }
                    }
                }

                /// <summary>
                /// Only raises RegionSegmentCreateAction, and does nothing when nothing is
                /// subscribed.
                /// </summary>
                public void CreateRegionSegment(RegionSegmentCreateType type)
                {
                    if (RegionSegmentCreateAction != null)
                    {
                        RegionSegmentCreateAction(this, type);
                    }
                }

                /// <summary>
                /// Finds the hosting form lazily and hooks its Closing event only when none is
                /// cached, so repeated calls do not subscribe twice. Returns false while the
                /// control has no form.
                /// </summary>
                public bool CheckParentForm()
                {
                    if (_parentForm == null)
                    {
                        _parentForm = FindForm();
                        if (_parentForm != null)
                            _parentForm.Closing += _parentForm_Closing;
                    }
                    return (_parentForm != null);
                }

                /// <summary>
                /// Unhooks the previously cached form before looking up the new one, so reparenting
                /// moves the single Closing subscription instead of adding a second one.
                /// </summary>
                protected override void OnParentChanged(EventArgs e)
                {
                    base.OnParentChanged(e);

                    if (_parentForm != null)
                        _parentForm.Closing -= _parentForm_Closing;

                    _parentForm = FindForm();
                    if (_parentForm != null)
                        _parentForm.Closing += _parentForm_Closing;
                }

                /// <summary>
                /// Unhooks and clears the cached form before saving annotation preferences. Closing
                /// fires even if the close is later cancelled, and in that case CheckParentForm or
                /// a parent change hooks the form again.
                /// </summary>
                private void _parentForm_Closing(object sender, CancelEventArgs e)
                {
                    _parentForm.Closing -= _parentForm_Closing;
                    _parentForm = null;

                    _annotationContainer.SavePreferences();
                }

                /// <summary>
                /// The setter does not write _wfrmDisplayed itself. It calls WaveformPlotVisible,
                /// and only when the requested value differs from the current one.
                /// </summary>
                public bool WaveformDisplayed
                {
                    get
                    {
                        return _wfrmDisplayed;
                    }

                    set
                    {
                        if (_wfrmDisplayed != value)
                            WaveformPlotVisible(value);
                    }
                }

                /// <summary>
                /// Same change-only pattern as WaveformDisplayed, routed through
                /// SpectrumPlotVisible.
                /// </summary>
                public bool SpectrumDisplayed
                {
                    get
                    {
                        return _specDisplayed;
                    }

                    set
                    {
                        if (_specDisplayed != value)
                            SpectrumPlotVisible(value);
                    }
                }

                /// <summary>
                /// Same change-only pattern as WaveformDisplayed, routed through OrbitPlotVisible.
                /// </summary>
                public bool OrbitDisplayed
                {
                    get
                    {
                        return _orbitDisplayed;
                    }

                    set
                    {
                        if (_orbitDisplayed != value)
                            OrbitPlotVisible(value);
                    }
                }
            }
        }
    }
}
