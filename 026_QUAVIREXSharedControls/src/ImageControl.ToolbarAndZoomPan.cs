/*
 * Lays out the image toolbar as a single row of buttons and separators, and passes zoom, pan, grid
 * and saturation actions on to the imageZoomPan component. The layout method moves a running x
 * position from left to right, starting just after the pan-down button. It places each optional
 * group only when that group's flags allow it, and hides the groups that are not allowed. It then
 * sizes the toolbar panel and positions it. It must run after the initial layout has set
 * _imageControlsInitialized. The pan buttons always pan the image on click. Their mouse down and
 * up events reach externally assigned handlers only in PanTilt mode, which is chosen from a popup
 * menu. Grid options open a popup that disables the other tool buttons until the popup closes.
 */
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Shared.Controls.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;
namespace QUAVIREX.Shared.Controls
{
    public partial class ImageControl : UserControl
    {
        /// <summary>
        /// Recomputes the position and visibility of every optional toolbar control. betweenR is
        /// the x cursor. Each separator gets otherSepWidth of padding on each side, and each button
        /// is followed by sepWidth. A group that is not allowed leaves no gap, because betweenR
        /// only moves when something is placed. The method can run many times, so every control
        /// that can be added here is checked for membership in the panel before it is added.
        /// </summary>
        private void AdjustImageControlPanel()
        {
            // The whole row is measured from buttonPanDown's position, which the initial layout
            // step sets. That step is identified by _imageControlsInitialized.
            if (!_imageControlsInitialized)
            {
                throw new Exception("AdjustImageControlPanel called before LayoutImageControlPanel!");
            }

            // The gap after a button is 8 in touch mode and 2 otherwise. The padding around a
            // separator is 2 in both modes. For example, in mouse mode with buttonPanDown at X=100
            // and width 30, the cursor starts at 100+30+2=132.
            int sepWidth = _touchUIMode ? 8 : 2;
            int otherSepWidth = _touchUIMode ? 2 : 2;
            int betweenR = buttonPanDown.Location.X + buttonPanDown.Width + sepWidth;
            // Every control placed below shares this Y, so the row stays aligned with the pan
            // buttons.
            int yLoc = buttonPanDown.Location.Y;

            // The two low light buttons are placed at the same x and take a single slot. This
            // branch leaves their visibility to EnableLowLightButtons.
            if (_allowLowLight)
            {
                betweenR += otherSepWidth;
                separator1A.Location = new Point(betweenR, yLoc);
                betweenR += separator1A.Width + otherSepWidth;
                buttonLowLight.Location = new Point(betweenR, yLoc);
                buttonLowLightDisabled.Location = new Point(betweenR, yLoc);
                betweenR += buttonLowLight.Width + sepWidth;
                EnableLowLightButtons();
            }
            else
            {
                buttonLowLight.Visible = false;
                buttonLowLightDisabled.Visible = false;
            }

            if (imageZoomPan.AllowDistances)
            {
                betweenR += otherSepWidth;
                separator1B.Location = new Point(betweenR, yLoc);
                betweenR += separator1B.Width + otherSepWidth;
                buttonDistances.Location = new Point(betweenR, yLoc);
                betweenR += buttonDistances.Width + sepWidth;
            }
            // Visibility is assigned outside the if. Clearing a flag therefore hides a button that
            // an earlier call had placed.
            buttonDistances.Visible = imageZoomPan.AllowDistances;

            if (imageZoomPan.AllowObjects)
            {
                betweenR += otherSepWidth;
                buttonObjects.Location = new Point(betweenR, yLoc);
                betweenR += buttonObjects.Width + sepWidth;
            }
            buttonObjects.Visible = imageZoomPan.AllowObjects;

            // separator2 leads a shared group made of grid, saturation and align overlay. Only the
            // first allowed member of the group places it.
            if (imageZoomPan.GridAllowed)
            {
                betweenR += otherSepWidth;
                separator2.Location = new Point(betweenR, yLoc);
                betweenR += separator2.Width + otherSepWidth;
                buttonGrid.Location = new Point(betweenR, yLoc);
                betweenR += buttonGrid.Width + sepWidth;
            }
            buttonGrid.Visible = imageZoomPan.GridAllowed;

            if (imageZoomPan.SaturationAllowed)
            {
                // The separator is placed here only when the grid did not already place it. For
                // example, with grid off and saturation on, separator2 goes before the saturation
                // button.
                if (!imageZoomPan.GridAllowed)
                {
                    betweenR += otherSepWidth;
                    separator2.Location = new Point(betweenR, yLoc);
                    betweenR += separator2.Width + otherSepWidth;
                }
                buttonSaturation.Location = new Point(betweenR, yLoc);
                betweenR += buttonSaturation.Width + sepWidth;
            }
            buttonSaturation.Visible = imageZoomPan.SaturationAllowed;

            if (_alignOvlyAllowed)
            {
                // Align overlay places separator2 only when neither grid nor saturation did, so
                // the group gets one leading separator.
                if (!(imageZoomPan.GridAllowed || imageZoomPan.SaturationAllowed))
                {
                    betweenR += otherSepWidth;
                    separator2.Location = new Point(betweenR, yLoc);
                    betweenR += separator2.Width + otherSepWidth;
                }
                // buttonAlignOvly is added to the panel on demand. The Contains check keeps
                // repeated layout calls from adding it again.
                if (!panelImageControls.Controls.Contains(buttonAlignOvly))
                {
                    panelImageControls.Controls.Add(buttonAlignOvly);
                }
                buttonAlignOvly.Location = new Point(betweenR, yLoc);
                betweenR += buttonAlignOvly.Width + sepWidth;
            }
            buttonAlignOvly.Visible = _alignOvlyAllowed;

            if (_allowAnnotations)
            {
                betweenR += otherSepWidth;
                separator3.Location = new Point(betweenR, yLoc);
                betweenR += separator3.Width + otherSepWidth;
                buttonAnnotations.Location = new Point(betweenR, yLoc);
                betweenR += buttonAnnotations.Width + sepWidth;
            }
            buttonAnnotations.Visible = _allowAnnotations;

            // In the MissionExplorer app, the case-insensitive match on _appID selects a different
            // set: separator4, then crop, ROI and motion vector buttons. Every plot button and
            // separator5 are hidden in this mode.
            if (_appID.Equals("MissionExplorer", StringComparison.InvariantCultureIgnoreCase))
            {
                betweenR += otherSepWidth;
                separator4.Location = new Point(betweenR, yLoc);
                if (!panelImageControls.Controls.Contains(separator4))
                {
                    panelImageControls.Controls.Add(separator4);
                }
                betweenR += separator4.Width + otherSepWidth;
                separator4.Visible = true;

                // buttonCrop can be null, so it is placed only when it exists.
                if (buttonCrop != null)
                {
                    buttonCrop.Location = new Point(betweenR, yLoc);
                    if (!panelImageControls.Controls.Contains(buttonCrop))
                    {
                        panelImageControls.Controls.Add(buttonCrop);
                    }
                    buttonCrop.Visible = true;
                    betweenR += buttonCrop.Width + sepWidth;

                    // When _acqCropTouch is set, the crop button gets its Disable image. In touch
                    // mode, the zoom-pan gesture listener is also switched off.
                    if (_acqCropTouch)
                    {
                        buttonCrop.SetImage(enEnableDisableButtonState.Disable);
                        if (_touchUIMode)
                        {
                            gestureListenerIZP_Enable(false);
                        }
                    }
                }

                // Only one ROI button takes the slot. The acquisition-style button wins when
                // _acqRoiStyle is set. Otherwise the ROI mode button is used, unless _hideRoiMode
                // suppresses it. This branch is entered for either _allowROIMode or
                // _acqRoisEnabled.
                if (_allowROIMode || _acqRoisEnabled)
                {
                    if (_acqRoiStyle)
                    {
                        buttonAcqROI.Location = new Point(betweenR, yLoc);
                        if (!panelImageControls.Controls.Contains(buttonAcqROI))
                        {
                            panelImageControls.Controls.Add(buttonAcqROI);
                        }
                        betweenR += buttonAcqROI.Width + sepWidth;
                    }
                    else if (!_hideRoiMode)
                    {
                        buttonROIMode.Location = new Point(betweenR, yLoc);
                        if (!panelImageControls.Controls.Contains(buttonROIMode))
                        {
                            panelImageControls.Controls.Add(buttonROIMode);
                        }
                        betweenR += buttonROIMode.Width + sepWidth;
                    }

                    // Visibility follows the same choice as placement. For example, with
                    // _acqRoiStyle false and _hideRoiMode false, only buttonROIMode is visible.
                    buttonAcqROI.Visible = (_acqRoiStyle);
                    buttonROIMode.Visible = (!_acqRoiStyle && !_hideRoiMode);
                }
                else
                {
                    buttonAcqROI.Visible = false;
                    buttonROIMode.Visible = false;
                }

                // Motion vector options need both the allow flag and _motionVectorsPossible.
                if (_allowMotVectOpts && _motionVectorsPossible)
                {
                    buttonMotVectOpt.Location = new Point(betweenR, yLoc);
                    if (!panelImageControls.Controls.Contains(buttonMotVectOpt))
                    {
                        panelImageControls.Controls.Add(buttonMotVectOpt);
                    }
                    betweenR += buttonMotVectOpt.Width + sepWidth;
                    buttonMotVectOpt.Visible = true;
                }
                else
                {
                    buttonMotVectOpt.Visible = false;
                }

                // Plot controls are hidden here on every layout in this app mode.
                separator5.Visible = false;
                buttonWaveform.Visible = false;
                buttonSpectrum.Visible = false;
                buttonOrbit.Visible = false;
                buttonTrend.Visible = false;
                buttonTransPlot.Visible = false;
                buttonTransPath.Visible = false;
            }
            else
            {
                // Outside MissionExplorer, the crop slot appears only when HideCropButton is false
                // and either _acqRoiStyle or _acqCropTouch is set. separator4 precedes the crop
                // button only in acquisition ROI style. With only _acqCropTouch set, the crop
                // button follows the previous group without it.
                bool showSeparator = (!HideCropButton && (_acqRoiStyle || _acqCropTouch));
                if (showSeparator)
                {
                    if (_acqRoiStyle)
                    {
                        betweenR += otherSepWidth;
                        separator4.Location = new Point(betweenR, yLoc);
                        if (!panelImageControls.Controls.Contains(separator4))
                        {
                            panelImageControls.Controls.Add(separator4);
                        }
                        betweenR += separator4.Width + otherSepWidth;
                        separator4.Visible = true;
                    }

                    if (buttonCrop != null)
                    {
                        buttonCrop.Location = new Point(betweenR, yLoc);
                        if (!panelImageControls.Controls.Contains(buttonCrop))
                        {
                            panelImageControls.Controls.Add(buttonCrop);
                        }
                        buttonCrop.Visible = true;
                        betweenR += buttonCrop.Width + sepWidth;
                    }
                }
                else if (buttonCrop != null)
                {
                    buttonCrop.Visible = false;
                }

                // The ROI, measurement location, motion vector and plot block is laid out when any
                // of plots, measurement locations, motion vector options or ROI controls apply.
                // Otherwise everything in it is hidden in the else branch below.
                bool showMotVectOptsOrRoiMode = (_allowMotVectOpts && _motionVectorsPossible) || (_allowROIMode || _acqRoiStyle);
                if (_allowPlots || _allowMeasLocs || showMotVectOptsOrRoiMode)
                {
                    // separator4 is placed here only when showSeparator was false, so it is not
                    // placed a second time after the crop step.
                    if (!showSeparator && (_allowROIMode || (_acqRoisEnabled) || (_allowMotVectOpts && _motionVectorsPossible)))
                    {
                        betweenR += otherSepWidth;
                        separator4.Location = new Point(betweenR, yLoc);
                        if (!panelImageControls.Controls.Contains(separator4))
                        {
                            panelImageControls.Controls.Add(separator4);
                        }
                        betweenR += separator4.Width + otherSepWidth;
                        separator4.Visible = true;
                    }

                    // Uses the same rule as the MissionExplorer branch: the acquisition-style ROI
                    // button takes precedence over the ROI mode button, and _hideRoiMode
                    // suppresses the latter.
                    if (_allowROIMode || _acqRoiStyle)
                    {
                        if (_acqRoiStyle)
                        {
                            buttonAcqROI.Location = new Point(betweenR, yLoc);
                            if (!panelImageControls.Controls.Contains(buttonAcqROI))
                            {
                                panelImageControls.Controls.Add(buttonAcqROI);
                            }
                            betweenR += buttonAcqROI.Width + sepWidth;
                        }
                        else if (!_hideRoiMode)
                        {
                            buttonROIMode.Location = new Point(betweenR, yLoc);
                            if (!panelImageControls.Controls.Contains(buttonROIMode))
                            {
                                panelImageControls.Controls.Add(buttonROIMode);
                            }
                            betweenR += buttonROIMode.Width + sepWidth;
                        }

                        buttonAcqROI.Visible = (_acqRoiStyle);
                        buttonROIMode.Visible = (!_acqRoiStyle && !_hideRoiMode);
                    }
                    else
                    {
                        buttonAcqROI.Visible = false;
                        buttonROIMode.Visible = false;
                    }

                    // Visibility is set before placement, so the button's state matches
                    // _allowMeasLocs even if placement is skipped.
                    buttonMeasLocs.Visible = (_allowMeasLocs);
                    if (_allowMeasLocs)
                    {
                        buttonMeasLocs.Location = new Point(betweenR, yLoc);
                        if (!panelImageControls.Controls.Contains(buttonMeasLocs))
                        {
                            panelImageControls.Controls.Add(buttonMeasLocs);
                        }
                        betweenR += buttonMeasLocs.Width + sepWidth;
                    }

                    if (_allowMotVectOpts && _motionVectorsPossible)
                    {
                        // When measurement locations are allowed, motion vector options appear
                        // only while they are active. For example, _allowMeasLocs true with
                        // _measLocsActive false hides buttonMotVectOpt and takes no space.
                        if (!_allowMeasLocs || (_allowMeasLocs && _measLocsActive))
                        {
                            buttonMotVectOpt.Location = new Point(betweenR, yLoc);
                            if (!panelImageControls.Controls.Contains(buttonMotVectOpt))
                            {
                                panelImageControls.Controls.Add(buttonMotVectOpt);
                            }
                            buttonMotVectOpt.Visible = true;
                            betweenR += buttonMotVectOpt.Width + sepWidth;
                        }
                        else
                        {
                            buttonMotVectOpt.Visible = false;
                        }
                    }
                    else
                    {
                        buttonMotVectOpt.Visible = false;
                    }

                    // In acquisition ROI style, the plot group needs _acqRoisActive. Otherwise
                    // _allowPlots alone is enough. The waveform button is always shown within the
                    // group, and spectrum, orbit and trend each follow their own flag.
                    if (_allowPlots && ((_acqRoiStyle && _acqRoisActive) || !_acqRoiStyle))
                    {
                        betweenR += otherSepWidth;
                        separator5.Location = new Point(betweenR, yLoc);
                        betweenR += separator5.Width + otherSepWidth;
                        separator5.Visible = (true);
                        buttonWaveform.Location = new Point(betweenR, yLoc);
                        betweenR += buttonWaveform.Width + sepWidth;
                        buttonWaveform.Visible = true;
                        if (_allowSpectrumPlots)
                        {
                            buttonSpectrum.Location = new Point(betweenR, yLoc);
                            betweenR += buttonSpectrum.Width + sepWidth;
                        }
                        buttonSpectrum.Visible = (_allowSpectrumPlots);
                        if (_allowOrbitPlots)
                        {
                            buttonOrbit.Location = new Point(betweenR, yLoc);
                            betweenR += buttonOrbit.Width + sepWidth;
                        }
                        buttonOrbit.Visible = (_allowOrbitPlots);
                        if (_allowTrendPlots)
                        {
                            buttonTrend.Location = new Point(betweenR, yLoc);
                            betweenR += buttonTrend.Width + sepWidth;
                        }
                        buttonTrend.Visible = (_allowTrendPlots);
                        // Trans plot and trans path both need _allowTransPlots and
                        // _transROIsPresent. ForceTransPathVisible alone shows only the path
                        // button. For example, with present ROIs false and Force true, one slot is
                        // used, for buttonTransPath.
                        if (_allowTransPlots && _transROIsPresent)
                        {
                            buttonTransPlot.Location = new Point(betweenR, yLoc);
                            if (!panelImageControls.Controls.Contains(buttonTransPlot))
                            {
                                panelImageControls.Controls.Add(buttonTransPlot);
                            }
                            betweenR += buttonTransPlot.Width + sepWidth;
                            buttonTransPath.Location = new Point(betweenR, yLoc);
                            if (!panelImageControls.Controls.Contains(buttonTransPath))
                            {
                                panelImageControls.Controls.Add(buttonTransPath);
                            }
                            betweenR += buttonTransPath.Width + sepWidth;
                        }
                        else if (ForceTransPathVisible)
                        {
                            buttonTransPath.Location = new Point(betweenR, yLoc);
                            if (!panelImageControls.Controls.Contains(buttonTransPath))
                            {
                                panelImageControls.Controls.Add(buttonTransPath);
                            }
                            betweenR += buttonTransPath.Width + sepWidth;
                        }
                        // These visibility rules mirror the placement conditions above, so hidden
                        // buttons never take space.
                        buttonTransPlot.Visible = (_allowTransPlots && _transROIsPresent);
                        buttonTransPath.Visible = (ForceTransPathVisible || (_allowTransPlots && _transROIsPresent));
                    }
                    else
                    {
                        separator5.Visible = false;
                        buttonWaveform.Visible = false;
                        buttonSpectrum.Visible = false;
                        buttonOrbit.Visible = false;
                        buttonTrend.Visible = false;
                        buttonTransPlot.Visible = false;
                        buttonTransPath.Visible = false;
                    }
                }
                else
                {
                    // Nothing in this block applies, so its controls are hidden. buttonMeasLocs
                    // and buttonCrop keep the visibility set elsewhere in this method.
                    separator4.Visible = false;
                    buttonAcqROI.Visible = false;
                    buttonROIMode.Visible = false;
                    buttonMotVectOpt.Visible = false;
                    separator5.Visible = false;
                    buttonWaveform.Visible = false;
                    buttonSpectrum.Visible = false;
                    buttonOrbit.Visible = false;
                    buttonTrend.Visible = false;
                    buttonTransPlot.Visible = false;
                    buttonTransPath.Visible = false;

                    // In touch mode with a filter specification, separator4 and the acquisition
                    // ROI button are still shown, after the hiding above.
                    if (IsFilterSpecification && _touchUIMode)
                    {
                        betweenR += otherSepWidth;
                        separator4.Location = new Point(betweenR, yLoc);
                        if (!panelImageControls.Controls.Contains(separator4))
                        {
                            panelImageControls.Controls.Add(separator4);
                        }
                        betweenR += separator4.Width + otherSepWidth;
                        separator4.Visible = true;
                        buttonAcqROI.Location = new Point(betweenR, yLoc);
                        if (!panelImageControls.Controls.Contains(buttonAcqROI))
                        {
                            panelImageControls.Controls.Add(buttonAcqROI);
                        }
                        betweenR += buttonAcqROI.Width + sepWidth;
                        buttonAcqROI.Visible = true;
                    }
                }
            }

            // separator6 leads the analysis group if any of the six flags is set. The alarm
            // overlay flag counts here even though its button also needs _allowAI.
            if (_allowAmplifyRegion || _allowThresholdMapping || _allowMotionMap || _allowMotionMap_Uncal || _allowPhaseMap || _allowAlarmOverlay)
            {
                betweenR += otherSepWidth;
                separator6.Location = new Point(betweenR, yLoc);
                betweenR += separator6.Width + otherSepWidth;
                separator6.Visible = true;
            }
            else
            {
                separator6.Visible = false;
            }

            if (_allowAmplifyRegion)
            {
                buttonAmplificationRegion.Location = new Point(betweenR, yLoc);
                betweenR += buttonAmplificationRegion.Width + sepWidth;
            }
            buttonAmplificationRegion.Visible = (_allowAmplifyRegion);

            if (_allowThresholdMapping)
            {
                buttonAdjustThresholdMapping.Location = new Point(betweenR, yLoc);
                betweenR += buttonAdjustThresholdMapping.Width + sepWidth;
            }
            buttonAdjustThresholdMapping.Visible = (_allowThresholdMapping);

            if (_allowMotionMap_Uncal)
            {
                buttonMotionMap_Uncal.Location = new Point(betweenR, yLoc);
                betweenR += buttonMotionMap_Uncal.Width + sepWidth;
            }
            buttonMotionMap_Uncal.Visible = (_allowMotionMap_Uncal);

            if (_allowPhaseMap)
            {
                buttonPhaseMap.Location = new Point(betweenR, yLoc);
                betweenR += buttonPhaseMap.Width + sepWidth;
            }
            buttonPhaseMap.Visible = (_allowPhaseMap);

            if (_allowMotionMap)
            {
                buttonMotionMap.Location = new Point(betweenR, yLoc);
                betweenR += buttonMotionMap.Width + sepWidth;
            }
            buttonMotionMap.Visible = (_allowMotionMap);

            // The alarm overlay button needs both _allowAlarmOverlay and _allowAI. If either is
            // false, it is hidden and takes no space.
            if (_allowAlarmOverlay && _allowAI)
            {
                buttonAlarmOverlay.Location = new Point(betweenR, yLoc);
                betweenR += buttonAlarmOverlay.Width + sepWidth;
                buttonAlarmOverlay.Visible = (_allowAlarmOverlay);
            }
            else
            {
                buttonAlarmOverlay.Visible = false;
            }

            if (_allowSaveImage || _allowQuickGif)
            {
                betweenR += otherSepWidth;
                separator8.Location = new Point(betweenR, yLoc);
                betweenR += separator8.Width + otherSepWidth;
                if (_allowSaveImage)
                {
                    buttonSaveImage.Location = new Point(betweenR, yLoc);
                    betweenR += buttonSaveImage.Width + sepWidth;
                }
                if (_allowQuickGif)
                {
                    // buttonQuickGif is added when it has no parent at all, rather than by
                    // checking the panel's collection as the other buttons do.
                    if (buttonQuickGif.Parent == null)
                    {
                        panelImageControls.Controls.Add(buttonQuickGif);
                    }
                    buttonQuickGif.Location = new Point(betweenR, yLoc);
                    betweenR += buttonQuickGif.Width + sepWidth;
                }
            }
            separator8.Visible = (_allowSaveImage || _allowQuickGif);
            buttonSaveImage.Visible = (_allowSaveImage);
            buttonQuickGif.Visible = (_allowQuickGif);

            // The filter button always comes paired with the filter wizard. Their enabled state is
            // applied again on every layout from _enableFilter and _enableFilterWizard.
            if (_allowEditRecording || _allowFilter)
            {
                betweenR += otherSepWidth;
                separator9.Location = new Point(betweenR, yLoc);
                betweenR += separator9.Width + otherSepWidth;
                separator9.Visible = (_allowEditRecording || _allowFilter);
                if (_allowEditRecording)
                {
                    buttonEditRecording.Location = new Point(betweenR, yLoc);
                    betweenR += buttonEditRecording.Width + sepWidth;
                }
                if (_allowFilter)
                {
                    buttonFilter.Location = new Point(betweenR, yLoc);
                    betweenR += buttonFilter.Width + sepWidth;

                    buttonFilterWizard.Location = new Point(betweenR, yLoc);
                    betweenR += buttonFilterWizard.Width + sepWidth;

                    if (_enableFilter)
                    {
                        buttonFilter.Reenable();
                    }
                    else
                    {
                        buttonFilter.Disable();
                    }

                    if (_enableFilterWizard)
                    {
                        buttonFilterWizard.Reenable();
                    }
                    else
                    {
                        buttonFilterWizard.Disable();
                    }
                }
            }
            buttonFilter.Visible = (_allowFilter);
            buttonFilterWizard.Visible = (_allowFilter);
            buttonEditRecording.Visible = (_allowEditRecording);

            // Acceleration controls, like the live controls below, are hidden while _acqRoisActive
            // is set, even when allowed.
            if (_allowAcqAccel)
            {
                if (!_acqRoisActive)
                {
                    betweenR += otherSepWidth;
                    separator9A.Location = new Point(betweenR, yLoc);
                    betweenR += separator9A.Width + otherSepWidth;
                    separator9A.Visible = true;
                    if (_allowAcqAccel)
                    {
                        buttonAcqAccel.Location = new Point(betweenR, yLoc);
                        betweenR += buttonAcqAccel.Width + sepWidth;
                    }
                    buttonAcqAccel.Visible = (_allowAcqAccel);
                }
                else
                {
                    separator9A.Visible = false;
                    buttonAcqAccel.Visible = false;
                }
            }
            else
            {
                separator9A.Visible = false;
                buttonAcqAccel.Visible = false;
            }

            // Live MA and return-to-live share separator10. Either flag places it, and both
            // buttons are hidden while acquisition ROIs are active.
            if (_allowLiveMA || _allowReturnToLive)
            {
                if (!_acqRoisActive)
                {
                    betweenR += otherSepWidth;
                    separator10.Location = new Point(betweenR, yLoc);
                    betweenR += separator10.Width + otherSepWidth;
                    separator10.Visible = true;

                    if (_allowLiveMA)
                    {
                        buttonLiveMA.Location = new Point(betweenR, yLoc);
                        betweenR += buttonLiveMA.Width + sepWidth;
                    }
                    if (_allowReturnToLive)
                    {
                        buttonReturnToLive.Location = new Point(betweenR, yLoc);
                        betweenR += buttonReturnToLive.Width + sepWidth;
                    }
                    buttonLiveMA.Visible = (_allowLiveMA);
                    buttonReturnToLive.Visible = (_allowReturnToLive);
                }
                else
                {
                    separator10.Visible = false;
                    buttonLiveMA.Visible = false;
                    buttonReturnToLive.Visible = false;
                }
            }
            else
            {
                separator10.Visible = false;
                buttonLiveMA.Visible = false;
                buttonReturnToLive.Visible = false;
            }

            // The trans MA button needs both the allow flag and the enable flag. Its separator
            // follows the same value.
            bool showTransAmplButton = _allowTransAmpl && _enableTransAmpl;
            if (showTransAmplButton)
            {
                betweenR += otherSepWidth;
                separator11.Location = new Point(betweenR, yLoc);
                betweenR += separator11.Width + otherSepWidth;
                buttonTransMA.Location = new Point(betweenR, yLoc);
                betweenR += buttonTransMA.Width + sepWidth;
            }
            separator11.Visible = showTransAmplButton;
            buttonTransMA.Visible = showTransAmplButton;

            // Noise reduction gets only an otherSepWidth gap before it, with no separator of its
            // own.
            if (_allowNoiseReduction)
            {
                betweenR += otherSepWidth;
                if (!panelImageControls.Controls.Contains(buttonNoiseReduction))
                {
                    panelImageControls.Controls.Add(buttonNoiseReduction);
                }
                buttonNoiseReduction.Visible = true;
                buttonNoiseReduction.Location = new Point(betweenR, yLoc);
                betweenR += buttonNoiseReduction.Width + sepWidth;
            }
            else
            {
                buttonNoiseReduction.Visible = false;
            }

            // Maximize camera is never laid out in MissionExplorer. When this condition is false,
            // the visibility of its controls is not changed here.
            if (!_appID.Equals("MissionExplorer", StringComparison.InvariantCultureIgnoreCase) && _allowMaximizeCamera)
            {
                if (_allowMaximizeCamera)
                {
                    betweenR += otherSepWidth;
                    separator12.Location = new Point(betweenR, yLoc);
                    betweenR += separator12.Width + otherSepWidth;
                    buttonMaximizeCamera.Location = new Point(betweenR, yLoc);
                    betweenR += buttonMaximizeCamera.Width + sepWidth;
                }
                separator12.Visible = _allowMaximizeCamera;
                buttonMaximizeCamera.Visible = _allowMaximizeCamera;
            }

            // The width runs from a reference control's left edge to the final cursor. That
            // control is the zoom-in button, or buttonMaximizeCamera in MissionExplorer. For
            // example, zoom-in at X=4 and betweenR=604 give width 600. The height starts as the
            // panel's current height.
            Size neededSize = _appID.Equals("MissionExplorer", StringComparison.InvariantCultureIgnoreCase) ?
                new Size(betweenR - buttonMaximizeCamera.Location.X, panelImageControls.Size.Height) :
                new Size(betweenR - buttonZoomIn.Location.X, panelImageControls.Size.Height);
            // The panel is resized only when its size changes or the row is wider than the
            // control's client area.
            if (neededSize != panelImageControls.Size || neededSize.Width > ClientSize.Width)
            {
                // When the row overflows, the panel scrolls, its width is clamped to
                // ClientSize.Width, and it gets fixed heights of 49 for mouse or 71 for touch.
                // Otherwise the base height constants for each mode are used.
                if (neededSize.Width > ClientSize.Width)
                {
                    panelImageControls.AutoScroll = true;
                    neededSize.Width = ClientSize.Width;
                    if (!_touchUIMode)
                    {
                        neededSize.Height = 49;
                    }
                    else
                    {
                        neededSize.Height = 71;
                    }
                }
                else
                {
                    if (!_touchUIMode)
                    {
                        neededSize.Height = BASE_IMAGECONTROL_HEIGHT;
                    }
                    else
                    {
                        neededSize.Height = BASE_IMAGECONTROL_HEIGHT_TOUCH;
                    }
                }
                // MinimumSize is cleared first so the panel can shrink below the old minimum. It
                // is then pinned to the new size so that docking or layout cannot squeeze it.
                panelImageControls.MinimumSize = Size.Empty;
                panelImageControls.Size = neededSize;
                panelImageControls.MinimumSize = panelImageControls.Size;
            }
            // Runs on every call, even when the panel size was left unchanged.
            PositionControlsPanel();
        }

        /// <summary>
        /// Pass-through to imageZoomPan. The zoom is reported as an index, and the pan as two
        /// floats.
        /// </summary>
        public void GetZoomPanSettings(out int zoomIdx, out float panX, out float panY)
        {
            imageZoomPan.GetZoomPanSettings(out zoomIdx, out panX, out panY);
        }

        /// <summary>
        /// Pass-through to imageZoomPan. It takes the same index and pan values that
        /// GetZoomPanSettings reports.
        /// </summary>
        public void SetZoomPanSettings(int zoomIdx, float panX, float panY)
        {
            imageZoomPan.SetZoomPanSettings(zoomIdx, panX, panY);
        }

        /// <summary>
        /// A read-only view of the zoom-pan component's current zoom factor.
        /// </summary>
        public float ZoomFactor { get { return imageZoomPan.ZoomFactor; } }

        /// <summary>
        /// Pass-through to imageZoomPan, which applies the given factor.
        /// </summary>
        public void ForceZoomFactor(float zf)
        {
            imageZoomPan.ForceZoomFactor(zf);
        }

        public bool AllowZoomPan
        {
            get
            {
                return imageZoomPan.AllowZoomPan;
            }
            set
            {
                imageZoomPan.AllowZoomPan = value;
            }
        }

        public void ZoomIn()
        {
            imageZoomPan.ZoomIn();
        }

        public void ZoomOut()
        {
            imageZoomPan.ZoomOut();
        }

        /// <summary>
        /// An alias for ZoomReset, so both names reset the image zoom.
        /// </summary>
        public void ResetZoom()
        {
            ZoomReset();
        }

        public void ZoomReset()
        {
            imageZoomPan.ZoomReset();
        }

        /// <summary>
        /// Opens the pan mode menu at the mouse cursor. It returns early while the menu is already
        /// open, so it is not shown twice.
        /// </summary>
        private void OnPanMode()
        {
            if (popUpMenuPanMode.Opened)
            {
                return;
            }

            popUpMenuPanMode.ShowPopup(System.Windows.Forms.Cursor.Position);
        }

        /// <summary>
        /// Selects the pan mode by the string form of the clicked item's Tag. The two check items
        /// are kept mutually exclusive. The reset button's images and tooltip switch to match:
        /// pan-tilt centre reset for "Pan-Tilt", zoom reset for "Image". A tag matching neither
        /// string changes nothing.
        /// </summary>
        private void BarManagerPanMode_ItemClick(object sender, ItemClickEventArgs e)
        {
            BarItem item = e.Item as BarItem;
            if (item == null)
            {
                return;
            }
            if (item.Tag.ToString() == "Pan-Tilt")
            {
                _panMode = enPanMode.PanTilt;
                barCheckItemPanTilt.Checked = true;
                barCheckItemImage.Checked = false;
                buttonZoomReset.UpdateButtonImages(CameraCommands.ptz_centre_reset, CameraCommands.ptz_centre_reset,
                    CameraCommands.ptz_centre_reset_disabled, enButtonSize.Small, _touchUIMode);
                buttonZoomReset.SetImage(enButtonState.Active);
                toolTip.SetToolTip(buttonZoomReset, "Reset Pan-Tilt");
            }
            if (item.Tag.ToString() == "Image")
            {
                _panMode = enPanMode.Image;
                barCheckItemPanTilt.Checked = false;
                barCheckItemImage.Checked = true;
                buttonZoomReset.UpdateButtonImages(CameraCommands.Reset_ZoomIn_out, CameraCommands.Reset_ZoomIn_out,
                    CameraCommands.Reset_ZoomIn_out_disabled, enButtonSize.Small, _touchUIMode);
                buttonZoomReset.SetImage(enButtonState.Active);
                toolTip.SetToolTip(buttonZoomReset, Resources.ID_ResetZoom);
            }
        }

        /// <summary>
        /// These pan methods move the image view through imageZoomPan. The pan button click
        /// handlers call them in every pan mode.
        /// </summary>
        public void PanLeft()
        {
            imageZoomPan.PanLeft();
        }

        public void PanRight()
        {
            imageZoomPan.PanRight();
        }

        public void PanUp()
        {
            imageZoomPan.PanUp();
        }

        public void PanDown()
        {
            imageZoomPan.PanDown();
        }

        private void buttonZoomIn_Click(object sender, EventArgs e)
        {
            ZoomIn();
        }

        private void buttonZoomOut_Click(object sender, EventArgs e)
        {
            ZoomOut();
        }

        /// <summary>
        /// A camera reset goes to the Reset_Click handler only in touch mode, when the pan mode
        /// button is shown and the mode is PanTilt. If no handler is assigned, nothing happens. In
        /// every other case, the image zoom is reset.
        /// </summary>
        private void buttonZoomReset_Click(object sender, EventArgs e)
        {
            if (_touchUIMode && _panModeButtonShown && _panMode == enPanMode.PanTilt)
            {
                Reset_Click?.Invoke(sender, e);
            }
            else
            {
                ZoomReset();
            }
        }

        /// <summary>
        /// These are settable delegate properties rather than events, so each assignment replaces
        /// the previous handler. The pan button handlers below call them only in PanTilt mode.
        /// </summary>
        public EventHandler<MouseEventArgs> PanLeft_MouseDown { get; set; }
        public EventHandler<MouseEventArgs> PanLeft_MouseUp { get; set; }
        public EventHandler<MouseEventArgs> PanRight_MouseDown { get; set; }
        public EventHandler<MouseEventArgs> PanRight_MouseUp { get; set; }
        public EventHandler<MouseEventArgs> PanUp_MouseDown { get; set; }
        public EventHandler<MouseEventArgs> PanUp_MouseUp { get; set; }
        public EventHandler<MouseEventArgs> PanDown_MouseDown { get; set; }
        public EventHandler<MouseEventArgs> PanDown_MouseUp { get; set; }
        public EventHandler<EventArgs> Reset_Click { get; set; }

        /// <summary>
        /// A click always pans the image view. In PanTilt mode, the mouse down and up handlers also
        /// reach the external handlers, so both can happen in the same click.
        /// </summary>
        private void buttonPanLeft_Click(object sender, EventArgs e)
        {
            PanLeft();
        }

        /// <summary>
        /// The external handlers are called only in PanTilt mode. This lets a caller start motion
        /// on press and stop it on release.
        /// </summary>
        private void buttonPanLeft_MouseDown(object sender, MouseEventArgs e)
        {
            if (_panMode != enPanMode.PanTilt)
            {
                return;
            }
            PanLeft_MouseDown?.Invoke(sender, e);
        }

        /// <summary>
        /// Pairs with the mouse down handler, so in PanTilt mode the external handler sees the
        /// release that ends the press.
        /// </summary>
        private void buttonPanLeft_MouseUp(object sender, MouseEventArgs e)
        {
            if (_panMode != enPanMode.PanTilt)
            {
                return;
            }
            PanLeft_MouseUp?.Invoke(sender, e);
        }

        private void buttonPanRight_Click(object sender, EventArgs e)
        {
            PanRight();
        }

        /// <summary>
        /// Same rule as the left button: the external handler is reached only in PanTilt mode.
        /// </summary>
        private void buttonPanRight_MouseDown(object sender, MouseEventArgs e)
        {
            if (_panMode != enPanMode.PanTilt)
            {
                return;
            }
            PanRight_MouseDown?.Invoke(sender, e);
        }

        private void buttonPanRight_MouseUp(object sender, MouseEventArgs e)
        {
            if (_panMode != enPanMode.PanTilt)
            {
                return;
            }
            PanRight_MouseUp?.Invoke(sender, e);
        }

        private void buttonPanUp_Click(object sender, EventArgs e)
        {
            PanUp();
        }

        /// <summary>
        /// Same rule as the left button, for upward motion.
        /// </summary>
        private void buttonPanUp_MouseDown(object sender, MouseEventArgs e)
        {
            if (_panMode != enPanMode.PanTilt)
            {
                return;
            }
            PanUp_MouseDown?.Invoke(sender, e);
        }

        private void buttonPanUp_MouseUp(object sender, MouseEventArgs e)
        {
            if (_panMode != enPanMode.PanTilt)
            {
                return;
            }
            PanUp_MouseUp?.Invoke(sender, e);
        }

        private void buttonPanDown_Click(object sender, EventArgs e)
        {
            PanDown();
        }

        /// <summary>
        /// Same rule as the left button, for downward motion.
        /// </summary>
        private void buttonPanDown_MouseDown(object sender, MouseEventArgs e)
        {
            if (_panMode != enPanMode.PanTilt)
            {
                return;
            }
            PanDown_MouseDown?.Invoke(sender, e);
        }

        private void buttonPanDown_MouseUp(object sender, MouseEventArgs e)
        {
            if (_panMode != enPanMode.PanTilt)
            {
                return;
            }
            PanDown_MouseUp?.Invoke(sender, e);
        }

        /// <summary>
        /// Toggles the grid. When the grid is turned off while the options popup is open, the popup
        /// is closed, and its close handler then re-enables the tools. The button image is
        /// refreshed last.
        /// </summary>
        private void buttonGrid_Click()
        {
            imageZoomPan.GridEnabled = !imageZoomPan.GridEnabled;
            if (!imageZoomPan.GridEnabled && _gridPopup != null && _gridPopup.Visible)
            {
                _gridPopup.Close();
            }
            SetGridButtonState();
        }

        /// <summary>
        /// Does nothing while grid editing is already active, so only one popup exists. Otherwise
        /// it turns on editing and the grid, and disables the other tool buttons. In touch mode it
        /// also stops gestures on the image, so input goes to the grid editor. Closing the popup
        /// reverses this in GridPopup_FormClosed.
        /// </summary>
        private void buttonGrid_Options()
        {
            if (!imageZoomPan.GridEditActive)
            {
                imageZoomPan.GridEditActive = true;
                imageZoomPan.GridEnabled = true;
                SetGridButtonState();
                buttonAnnotations.Disable();
                buttonAmplificationRegion.Disable();
                buttonAdjustThresholdMapping.Disable();
                buttonMotionMap.Disable();
                buttonMotionMap_Uncal.Disable();
                buttonPhaseMap.Disable();
                buttonFilter.Disable();
                buttonFilterWizard.Disable();
                buttonEditRecording.Disable();
                buttonDistances.Disable();
                buttonObjects.Disable();
                if (_touchUIMode)
                {
                    gestureListenerIZP_Enable(false);
                }
                // A new popup is built each time and is given the delegate that
                // SetGridOptionsDelegate stored. That delegate should be set before options are
                // opened. The popup is owned by this control's window through Show(this).
                _gridPopup = new GridPopup(imageZoomPan, _appSettingsShared, _ugod, _touchUIMode);
                _gridPopup.FormClosed += new FormClosedEventHandler(GridPopup_FormClosed);
                _gridPopup.Show(this);
            }
        }

        /// <summary>
        /// Stores the delegate that is passed to each grid options popup created later.
        /// </summary>
        public void SetGridOptionsDelegate(UpdateGridOptionsDelegate ugod)
        {
            _ugod = ugod;
        }

        /// <summary>
        /// Ends grid editing and restores tool buttons through ReenableButtonsIfAllowed. In touch
        /// mode it turns gestures on again.
        /// </summary>
        private void GridPopup_FormClosed(object sender, FormClosedEventArgs e)
        {
            imageZoomPan.GridEditActive = false;
            ReenableButtonsIfAllowed();
            if (_touchUIMode)
            {
                gestureListenerIZP_Enable(true);
            }
        }

        /// <summary>
        /// The button shows its Disable state while the grid is on and its Enable state while it is
        /// off.
        /// </summary>
        private void SetGridButtonState()
        {
            if (imageZoomPan.GridEnabled)
            {
                buttonGrid.SetState(enEnableDisableButtonState.Disable);
            }
            else
            {
                buttonGrid.SetState(enEnableDisableButtonState.Enable);
            }
        }

        /// <summary>
        /// Toggles saturation display on the zoom-pan component, then refreshes the button and
        /// notifies listeners.
        /// </summary>
        private void buttonSaturation_Click(object sender, EventArgs e)
        {
            imageZoomPan.SaturationEnabled = !imageZoomPan.SaturationEnabled;
            SetSaturationButtonState();
        }

        /// <summary>
        /// When saturation is not active, the button shows Inactive whatever the enabled flag is.
        /// Otherwise it shows Disable while saturation is enabled and Enable while it is not.
        /// SaturationActiveChanged is raised on every call with the enabled flag, including when
        /// inactive.
        /// </summary>
        private void SetSaturationButtonState()
        {
            if (!_saturationActive)
            {
                buttonSaturation.SetImage(enEnableDisableButtonState.Inactive);
            }
            else if (imageZoomPan.SaturationEnabled)
            {
                buttonSaturation.SetImage(enEnableDisableButtonState.Disable);
            }
            else
            {
                buttonSaturation.SetImage(enEnableDisableButtonState.Enable);
            }
            SaturationActiveChanged?.Invoke(this, imageZoomPan.SaturationEnabled);
        }

        /// <summary>
        /// Returns early when the control is hidden or has no window handle, because Invoke needs a
        /// handle. AdjustPanels runs on the UI thread through Invoke, and any exception from it is
        /// swallowed. FrameGeometryChange is still raised afterwards.
        /// </summary>
        public void DoResize()
        {
            if (!Visible || !IsHandleCreated)
            {
                return;
            }

            try
            {
                Invoke(new Action(AdjustPanels));
            }
            catch (Exception)
            {
            }

            FrameGeometryChange?.Invoke(this);
        }

        /// <summary>
        /// Open popups are closed before the panels are laid out again for the new size.
        /// </summary>
        private void ImageControl_Resize(object sender, EventArgs e)
        {
            ClosePopupControls();
            AdjustPanels();
        }

        /// <summary>
        /// Walks up the Parent chain recursively until it finds a Form, and returns null if the
        /// chain ends first. For example, a control inside a panel inside a form returns that form
        /// after two steps.
        /// </summary>
        private Form GetParentForm(Control parent)
        {
            if (parent is Form)
            {
                return parent as Form;
            }
            else if (parent != null)
            {
                return GetParentForm(parent.Parent);
            }
            return null;
        }
    }
}
