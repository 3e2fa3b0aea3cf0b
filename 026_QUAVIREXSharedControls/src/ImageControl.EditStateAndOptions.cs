/*
 * Passes editing, ROI, grid, saturation and image options through to the embedded imageZoomPan and
 * the annotation container, and keeps the toolbar buttons in step with whatever edit or create
 * mode is running. Region, annotation and threshold handlers each record their own activity flag.
 * While a mode is active they lock the toolbar, and once it ends they restore it through
 * ReenableButtonsIfAllowed. Each then calls NotifyEditOrCreateActive, which raises
 * EditActiveChanged or CreateActiveChanged only when the combined state flips. Region events are
 * routed to one of three region events by enRegionSetType. Frames arrive through the SetImage
 * overloads, which relayout the panels when the frame size changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Alteridem.WinTouch;
using Hierarchy;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using LorraRex;
using Emgu.CV.CvEnum;
using Emgu.CV.ImgHash;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Xml.Linq;
using Task = System.Threading.Tasks.Task;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageControl : UserControl
    {

        /// <summary>
        /// Gets or set whether the trend plot viewer is displayed(true) or hidden (false)
        /// </summary>
        public bool TrendDisplayed
        {
            // The setter never writes _trendDisplayed itself, so this getter reports whatever
            // state TrendPlotVisible leaves behind.
            get { return _trendDisplayed; }
            set
            {
                // The setter only calls TrendPlotVisible on a real change, so assigning the
                // current value again does nothing.
                if (_trendDisplayed != value)
                {
                    TrendPlotVisible(value);
                }
            }
        }

        /// <summary>
        /// Gets or set whether the transient plot viewer is displayed(true) or hidden (false)
        /// </summary>
        public bool TransientDisplayed
        {
            get { return _transDisplayed; }
            set
            {
                // As with TrendDisplayed, the setter does not write _transDisplayed. It only calls
                // TransientPlotVisible when the requested state differs.
                if (_transDisplayed != value)
                {
                    TransientPlotVisible(value);
                }
            }
        }

        /// <summary>
        /// Gets or set whether the transient-path viewer is displayed(true) or hidden (false)
        /// </summary>
        public bool TransientPathDisplayed
        {
            get { return _pathDisplayed; }
            set
            {
                // The setter does not write _pathDisplayed directly. It only calls
                // TransientPathVisible when the requested state differs.
                if (_pathDisplayed != value)
                {
                    TransientPathVisible(value);
                }
            }
        }

        /// <summary>
        /// Stores the brightness callback. Because the editor is dropped here, SetBrightnessValue
        /// has no editor to push into until one is created again.
        /// </summary>
        public void SetBrightnessChangeDelegate(BrightnessChangedDelegate bcd)
        {
            _bcd = bcd;
            _thresholdEditor = null; //force re-creation next time its needed
        }

        public StopPlaybackRequestDelegate StopPlaybackRequestHandler
        {
            get { return _stopPlayback; }
            // Stores the handler and also hands it to imageZoomPan. The zoom-pan control and this
            // control's own ROI-array path (ImageZoomPan_CreateRoiArray) therefore stop playback
            // through the same delegate.
            set
            {
                _stopPlayback = value;
                imageZoomPan.StopPlaybackRequestHandler = value;
            }
        }

        /// <summary>
        /// Caches the brightness even when no threshold editor exists, so the value is kept. It is
        /// only pushed to an editor that is currently alive.
        /// </summary>
        public void SetBrightnessValue(int currentBrightness)
        {
            _currentBrightness = currentBrightness;
            if (_thresholdEditor != null)
            {
                _thresholdEditor.SetBrightness(_currentBrightness);
            }
        }

        public AnnotationContainer AnnotationContainer
        {
            get { return _annotationContainer; }
        }

        /// <summary>
        /// Folds the seven per-mode flags into two summary flags and raises each change event only
        /// on a transition. For example, if a region edit is already running and annotation
        /// creation then starts, AnyEditActive stays true and EditActiveChanged is not raised
        /// again. AnyCreateActive flips from false to true, so CreateActiveChanged fires once.
        /// </summary>
        protected void NotifyEditOrCreateActive()
        {
            // The create flags are also counted as edits, so AnyEditActive is always true whenever
            // AnyCreateActive is true.
            bool anyEditActive = _distanceEditActive || _annotationCreateActive || _annotationEditActive ||
                                 _regionCreateActive || _regionEditActive || _thresholdEditActive || _segObjEditActive;
            bool anyCreateActive = _annotationCreateActive || _regionCreateActive;

            if (_anyEditActive != anyEditActive)
            {
                _anyEditActive = anyEditActive;
                if (EditActiveChanged != null)
                {
                    EditActiveChanged(this, _anyEditActive);
                }
            }

            if (_anyCreateActive != anyCreateActive)
            {
                _anyCreateActive = anyCreateActive;
                if (CreateActiveChanged != null)
                {
                    CreateActiveChanged(this, _anyCreateActive);
                }
            }
        }

        /// <summary>
        /// Counts only distance, region, segmented-object and threshold editing. Annotation
        /// creation and editing are left out, as is region creation.
        /// </summary>
        internal bool NonAnnotationEditActive
        {
            get { return (_distanceEditActive || _regionEditActive || _segObjEditActive || _thresholdEditActive); }
        }

        public bool AnyCreateActive
        {
            get { return _anyCreateActive; }
        }

        public bool AnyEditActive
        {
            get { return _anyEditActive; }
        }

        /// <summary>
        /// Restores the toolbar after an edit or create mode ends, one button at a time, according
        /// to its allow flag. The annotations and grid buttons are re-enabled without checking any
        /// flag. The region, distance and object buttons are only disabled when not already
        /// disabled. All other buttons are disabled whenever their flag is off.
        /// </summary>
        private void ReenableButtonsIfAllowed()
        {
            buttonAnnotations.Reenable();
            if (_allowRegionEditing)
            {
                buttonAmplificationRegion.Reenable();
            }
            else if (!buttonAmplificationRegion.IsDisabled) //not already disabled
            {
                buttonAmplificationRegion.Disable();
            }
            if (_allowThresholdMappingEditing)
            {
                buttonAdjustThresholdMapping.Reenable();
            }
            else
            {
                buttonAdjustThresholdMapping.Disable();
            }

            if (_allowMotionMap)
            {
                buttonMotionMap.Reenable();
            }
            else
            {
                buttonMotionMap.Disable();
            }
            if (_allowMotionMap_Uncal)
            {
                buttonMotionMap_Uncal.Reenable();
            }
            else
            {
                buttonMotionMap_Uncal.Disable();
            }

            if (_allowPhaseMap)
            {
                buttonPhaseMap.Reenable();
            }
            else
            {
                buttonPhaseMap.Disable();
            }

            if (_allowAlarmOverlay)
            {
                buttonAlarmOverlay.Reenable();
            }
            else
            {
                buttonAlarmOverlay.Disable();
            }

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

            if (_allowEditRecording)
            {
                buttonEditRecording.Reenable();
            }
            else
            {
                buttonEditRecording.Disable();
            }

            //Distance
            if (_allowDistanceEditing)
            {
                buttonDistances.Reenable();
            }
            else if (!buttonDistances.IsDisabled) //not already disabled
            {
                buttonDistances.Disable();
            }
            // Runs after the Reenable/Disable choice so the distances button can be refined
            // further once its basic enabled state is settled.
            SetDistancesButtonState();

            // Segmented Objects 
            if (_allowObjectEditing)
            {
                buttonObjects.Reenable();
            }
            else if (!buttonObjects.IsDisabled) //not already disabled
            {
                buttonObjects.Disable();
            }
            // Likewise refines the objects button after its enabled state is chosen.
            SetObjectsButtonState();

            //grid state
            buttonGrid.Reenable();
        }

        /// <summary>
        /// Handles the start and end of region-segment creation. While creation or a region edit is
        /// running, every toolbar button is locked. The grid button is locked with ForceDisable,
        /// and in touch UI mode the zoom-pan gesture listener is paused. When neither is running,
        /// the toolbar and gestures are restored.
        /// </summary>
        private void ImageZoomPan_RegionSegmentCreateChanged(object sender, bool createActive)
        {
            _regionCreateActive = createActive;
            // Also testing _regionEditActive keeps the toolbar locked when creation ends while a
            // region edit is still open.
            if (_regionCreateActive || _regionEditActive)
            {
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
                buttonGrid.ForceDisable();

                //disable touch listener if active
                if (_touchUIMode)
                {
                    gestureListenerIZP_Enable(false);
                }
            }
            else
            {
                ReenableButtonsIfAllowed();

                //reenable touch listener
                if (_touchUIMode)
                {
                    gestureListenerIZP_Enable(true);
                }
            }

            // Called on both paths so the summary events reflect the newly stored create flag.
            NotifyEditOrCreateActive();
        }

        /// <summary>
        /// Same locking and restoring as the region-create handler, but driven by annotation
        /// creation together with the annotation-edit flag.
        /// </summary>
        private void ImageZoomPan_AnnotationCreateChanged(object sender, bool createActive)
        {
            _annotationCreateActive = createActive;
            // Ending annotation creation while an annotation edit is still active leaves the
            // toolbar locked.
            if (_annotationCreateActive || _annotationEditActive)
            {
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
                buttonGrid.ForceDisable();

                //disable touch listener if active
                if (_touchUIMode)
                {
                    gestureListenerIZP_Enable(false);
                }
            }
            else
            {
                ReenableButtonsIfAllowed();

                //reenable touch listener
                if (_touchUIMode)
                {
                    gestureListenerIZP_Enable(true);
                }
            }

            NotifyEditOrCreateActive();
        }

        /// <summary>
        /// Reacts to a selection change in the annotation container. Selecting any annotation locks
        /// every other toolbar button. The annotations button stays usable only for a finished,
        /// non-ROI annotation while no annotation creation runs. Clearing the selection restores
        /// buttons but changes no activity flag, no touch state and raises no summary event.
        /// </summary>
        private void _annotationContainer_ActiveAnnotationChanged(object sender, Annotation annot)
        {
            if (annot != null)
            {
                if (annot.IsROI || annot.Creating || _annotationCreateActive)
                {
                    buttonAnnotations.Disable();
                }
                else
                {
                    buttonAnnotations.Reenable();
                }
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
                buttonGrid.ForceDisable();
            }
            else //annotation object not selected: either reenable button (not in edit mode) or keep disabled (still editing)
            {
                ReenableButtonsIfAllowed();
            }
        }


        /// <summary>
        /// Tracks annotation edit mode. While it is active, the annotations button is left usable
        /// when nothing is selected, or when the selected annotation is a finished non-ROI one and
        /// no creation runs. Every other button is locked. Leaving edit mode restores the toolbar
        /// and touch gestures, then updates the summary events.
        /// </summary>
        private void _annotationContainer_AnnotationsEditChanged(object sender, bool editActive)
        {
            _annotationEditActive = editActive;
            if (_annotationEditActive)
            {
                Annotation annot = _annotationContainer.GetActiveAnnotation();
                if (annot != null)
                {
                    if (annot.IsROI || annot.Creating || _annotationCreateActive)
                    {
                        buttonAnnotations.Disable();
                    }
                    else
                    {
                        buttonAnnotations.Reenable();
                    }
                }
                else
                {
                    buttonAnnotations.Reenable();
                }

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
                buttonGrid.ForceDisable();

                //disable touch listener if active
                if (_touchUIMode)
                {
                    gestureListenerIZP_Enable(false);
                }
            }
            else //editing not active
            {
                ReenableButtonsIfAllowed();

                //reenable touch listener
                if (_touchUIMode)
                {
                    gestureListenerIZP_Enable(true);
                }
            }

            NotifyEditOrCreateActive();
        }

        /// <summary>
        /// Tracks region edit mode and its type. Unlike the create handlers, it leaves the touch
        /// gesture listener unchanged. The amplification-region button gets its detailed state only
        /// when ReenableButtonsIfAllowed left it enabled.
        /// </summary>
        private void _annotationContainer_RegionEditChanged(object sender, bool editActive, enRegionSetType editType)
        {
            _regionEditActive = editActive;
            _regionEditType = editType;
            if (_regionEditActive)
            {
                buttonAmplificationRegion.Disable();
                buttonAnnotations.Disable();
                buttonAdjustThresholdMapping.Disable();
                buttonMotionMap.Disable();
                buttonMotionMap_Uncal.Disable();
                buttonPhaseMap.Disable();
                buttonFilter.Disable();
                buttonFilterWizard.Disable();
                buttonEditRecording.Disable();
                buttonDistances.Disable();
                buttonObjects.Disable();
                buttonGrid.ForceDisable();
            }
            else
            {
                ReenableButtonsIfAllowed();
                if (!buttonAmplificationRegion.IsDisabled)
                {
                    SetAmplRegButtonState();
                }
            }

            // Raises exactly one region event according to the edit type. Any type other than
            // AmplifyRecal or Mapping goes to MappingRegionUncalChanged. The segment and sense
            // values passed along are those last stored by RegionChanged and
            // RegionActiveSegmentChanged.
            if (editType == enRegionSetType.AmplifyRecal)
            {
                if (AmplifyRegionChanged != null)
                {
                    AmplifyRegionChanged(this, editActive, _isActiveRegionSegment, _regionDefaultSense);
                }
            }
            else if (editType == enRegionSetType.Mapping)
            {
                if (MappingRegionChanged != null)
                {
                    MappingRegionChanged(this, editActive, _isActiveRegionSegment, _regionDefaultSense);
                }
            }
            else
            {
                if (MappingRegionUncalChanged != null)
                {
                    MappingRegionUncalChanged(this, editActive, _isActiveRegionSegment, _regionDefaultSense);
                }
            }

            NotifyEditOrCreateActive();
        }

        /// <summary>
        /// Refreshes the stored default sense for the changed region type from the container. It
        /// then raises the matching region event with editActive passed as true, whatever the
        /// current edit flag is.
        /// </summary>
        private void _annotationContainer_RegionChanged(object sender, enRegionSetType rsType)
        {
            _regionDefaultSense = _annotationContainer.GetDefaultRegionSense(rsType);

            if (rsType == enRegionSetType.AmplifyRecal)
            {
                if (AmplifyRegionChanged != null)
                {
                    AmplifyRegionChanged(this, true, _isActiveRegionSegment, _regionDefaultSense);
                }
            }
            else if (rsType == enRegionSetType.Mapping)
            {
                if (MappingRegionChanged != null)
                {
                    MappingRegionChanged(this, true, _isActiveRegionSegment, _regionDefaultSense);
                }
            }
            else
            {
                if (MappingRegionUncalChanged != null)
                {
                    MappingRegionUncalChanged(this, true, _isActiveRegionSegment, _regionDefaultSense);
                }
            }
        }

        /// <summary>
        /// Locks the whole toolbar while thresholds are being edited and restores it afterwards.
        /// The touch listener is not touched here.
        /// </summary>
        private void _thresholdContainer_ThresholdEditChanged(object sender, bool editActive)
        {
            _thresholdEditActive = editActive;
            if (_thresholdEditActive)
            {
                buttonAdjustThresholdMapping.Disable();
                buttonMotionMap.Disable();
                buttonMotionMap_Uncal.Disable();
                buttonPhaseMap.Disable();
                buttonEditRecording.Disable();
                buttonAmplificationRegion.Disable();
                buttonFilter.Disable();
                buttonFilterWizard.Disable();
                buttonAnnotations.Disable();
                buttonDistances.Disable();
                buttonObjects.Disable();
                buttonGrid.ForceDisable();
            }
            else
            {
                ReenableButtonsIfAllowed();
            }

            NotifyEditOrCreateActive();
        }

        /// <summary>
        /// Applies new limits, then drives the threshold edit handler twice so the control always
        /// ends with threshold editing off and the toolbar restored. If the limits differ from
        /// THRESHOLD_MIN..THRESHOLD_MAX, the first call turns editing on. Listeners then see
        /// EditActiveChanged go true and back to false, provided no other mode was active. If the
        /// limits are the full range, both calls pass false.
        /// </summary>
        public void SetThresholdLimits(int low, int high, ThresholdSetMode setBy)
        {
            _thresholdContainer.UpdateMapping(low, high, setBy);
            bool notReset = (low != ThresholdMapping.THRESHOLD_MIN) || (high != ThresholdMapping.THRESHOLD_MAX);
            _thresholdContainer_ThresholdEditChanged(null, notReset);
            _thresholdContainer_ThresholdEditChanged(null, false);
        }

        /// <summary>
        /// Re-raises the container's threshold change with this control as the sender.
        /// </summary>
        private void _thresholdContainer_ThresholdChanged(object sender)
        {
            if (ThresholdChanged != null)
            {
                ThresholdChanged(this);
            }
        }

        /// <summary>
        /// Records whether a region segment is now selected, where a null segment means none is. It
        /// then raises the event for that region type with editActive true and the last stored
        /// default sense.
        /// </summary>
        private void _annotationContainer_RegionActiveSegmentChanged(object sender, enRegionSetType rsType, Annotation rs)
        {
            _isActiveRegionSegment = (rs != null);
            if (rsType == enRegionSetType.AmplifyRecal)
            {
                if (AmplifyRegionChanged != null)
                {
                    AmplifyRegionChanged(this, true, _isActiveRegionSegment, _regionDefaultSense);
                }
            }
            else if (rsType == enRegionSetType.Mapping)
            {
                if (MappingRegionChanged != null)
                {
                    MappingRegionChanged(this, true, _isActiveRegionSegment, _regionDefaultSense);
                }
            }
            else
            {
                if (MappingRegionUncalChanged != null)
                {
                    MappingRegionUncalChanged(this, true, _isActiveRegionSegment, _regionDefaultSense);
                }
            }
        }

        /// <summary>
        /// Get/set the configured recording playback panel object
        /// </summary>
        public Panel RecordPlaybackPanel
        {
            get { return panelRecordPlayback; }
            set
            {
                // The previous panel is removed from Controls before the field is replaced, so
                // swapping panels never leaves two on the control. Assigning null just removes the
                // current one. AdjustPanels then relayouts in every case.
                if (panelRecordPlayback != null)
                {
                    this.Controls.Remove(panelRecordPlayback);
                }
                panelRecordPlayback = value;
                if (panelRecordPlayback != null)
                {
                    this.Controls.Add(panelRecordPlayback);
                }

                AdjustPanels();
            }
        }

        /// <summary>
        /// Get/set the configured Test Feedback panel object
        /// </summary>
        public Panel FeedbackPanel
        {
            get { return panelFeedback; }
            set
            {
                // Same swap pattern as RecordPlaybackPanel: remove the old panel, add the new one
                // if it is non-null, then relayout.
                if (panelFeedback != null)
                {
                    this.Controls.Remove(panelFeedback);
                }
                panelFeedback = value;
                if (panelFeedback != null)
                {
                    this.Controls.Add(panelFeedback);
                }

                AdjustPanels();
            }
        }

        /// <summary>
        /// Get/set the configured Recording-Active panel object
        /// </summary>
        public Panel RecordingActivePanel
        {
            get { return panelRecActive; }
            set
            {
                // Same swap pattern as the other panel properties. Reassigning the same panel
                // removes it and adds it back.
                if (panelRecActive != null)
                {
                    this.Controls.Remove(panelRecActive);
                }
                panelRecActive = value;
                if (panelRecActive != null)
                {
                    this.Controls.Add(panelRecActive);
                }

                AdjustPanels();
            }
        }

        /// <summary>
        /// get/set whether the 'undo button' is added to the annotation context menu, and enabled
        /// </summary>
        public bool RoiUndoPermitted
        {
            get { return _annotationContainer.RoiUndoPermitted; }
            set { _annotationContainer.RoiUndoPermitted = value; }
        }

        /// <summary>
        /// Defines the curent ROI mode.
        /// When not in 'None' mode, ROI geometric objects
        /// are positioned over the currently displayed image.
        /// </summary>
        /// <param name="mode">mode to enable</param>
        /// <param name="redraw">whether to repaint the screen</param>
        public void EnableROI(enROIMode mode, bool redraw)
        {
            // ROIs are cleared only on a transition from some ROI mode into None. Setting None
            // when already in None leaves the annotation list alone. The container receives the
            // new mode before imageZoomPan does.
            if ((mode == enROIMode.None) && (imageZoomPan.RoiMode != enROIMode.None))
            {
                _annotationContainer.ClearROIs(); // Makes sure all the ROIs are cleared from the list of annotations
                imageZoomPan.RefreshROIs();       // Needed to get the annotation container to refresh the annotations
            }

            _annotationContainer.RoiMode = mode;
            imageZoomPan.RoiMode = mode;
            imageZoomPan.RoiRedraw = redraw;
        }

        public bool LockROIs
        {
            get { return imageZoomPan.LockROIs; }
            set { imageZoomPan.LockROIs = value; }
        }
        public bool FilterModeROIs
        {
            get { return imageZoomPan.FilterModeROIs; }
            set { imageZoomPan.FilterModeROIs = value; }
        }

        public bool PlaybackActive
        {
            get { return imageZoomPan.PlaybackActive; }
            set
            {
                // Writes through only on a change, so setting the current value does not re-run
                // the zoom-pan setter.
                if (imageZoomPan.PlaybackActive != value)
                {
                    imageZoomPan.PlaybackActive = value;
                }
            }
        }

        /// <summary>
        /// Define the size of newly-created ROIs, set by a click.
        /// </summary>
        /// <param name="size">initial size of the ROI, in pixels</param>
        /// <param name="fixedSize">if true, ROI size cannot be changed by the user</param>
        public void SetROISizeOnClick(int size, bool fixedSize)
        {
            imageZoomPan.RoiSizeOnClick = size;
            imageZoomPan.RoiFixedSize = fixedSize;
        }

        /// <summary>
        /// Get/Set whether ROIs can be deleted.
        /// </summary>
        public bool CanDeleteROIs
        {
            get { return imageZoomPan.CanDeleteROIs; }
            set
            {
                
                // Acts only on a real change. The image control panel is relaid out only after
                // _imageControlsInitialized is set.
                if (imageZoomPan.CanDeleteROIs != value)
                {
                    imageZoomPan.CanDeleteROIs = value;
                    
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
        }

        /// <summary>
        /// Get/Set whether ROIs can be created by clicking on empty image areas.
        /// </summary>
        public bool CanCreateROIs
        {
            get { return (imageZoomPan.CanCreateROIs); }
            set { imageZoomPan.CanCreateROIs = value; }
        }

        /// <summary>
        /// cause the grid feature to be unavailable (disables the button, will force grid off)
        /// </summary>
        public void AllowGrid(bool bAllow)
        {
            // Reads GridAllowed back after writing it. Disallowing the grid forces it off, while
            // allowing it leaves GridEnabled as it was. The grid button state is not refreshed
            // here.
            imageZoomPan.GridAllowed = bAllow;
            if (!imageZoomPan.GridAllowed)
                imageZoomPan.GridEnabled = false;
        }
        /// <summary>
        /// Set the grid state with the given color and a square grid size.
        /// </summary>
        /// <param name="gridColor">Default grid color from config file</param>
        /// <param name="gridSize"></param>
        public void SetGridStateDefault(Color gridColor, int gridSize)
        {
            // Builds a square size from the single value; for example, 20 becomes Size(20, 20),
            // applied as GridSizeScreen.
            SetGridState(gridColor, new Size(gridSize, gridSize));    // default color and size
        }
        /// <summary>
        /// Restore saved or default grid to put grid back to its previous settings.
        /// </summary>
        public void RestoreGridState(bool gridEnabled, Color gridColor, PointF? gridAnchor, SizeF gridSize)
        {
            // Marks the grid state valid so later GetGridState calls report anchor and size. It
            // then refreshes the grid button, which SetGridState does not do.
            imageZoomPan.RestoreGridState(gridEnabled, gridColor, gridAnchor, gridSize);
            _gridStateValid = true;
            SetGridButtonState();
        }
        // Set the current grid settings
        public void SetGridState(Color gridColor, Size gridSize)
        {
            // Sets color and screen size and marks the state valid, but leaves GridEnabled and the
            // grid button untouched.
            imageZoomPan.GridColor = gridColor;
            imageZoomPan.GridSizeScreen = gridSize;
            _gridStateValid = true;
        }
        /// <summary>
        /// Close the Grid settings popup window without changing grid status
        /// </summary>
        public void CloseGridSettings()
        {
            if ((_gridPopup != null) && (_gridPopup.Visible))
            {
                _gridPopup.Close();
            }
        }
        /// <summary>
        /// Enabled and color are always read live. Anchor and size come back as null and
        /// SizeF.Empty until SetGridState or RestoreGridState has run, or again after
        /// ResetGridState. Callers can use that to tell that no grid geometry has been set.
        /// </summary>
        public void GetGridState(out bool gridEnabled, out Color gridColor, out PointF? gridAnchor, out SizeF gridSize)
        {
            gridEnabled = imageZoomPan.GridEnabled;
            gridColor = imageZoomPan.GridColor;
            gridAnchor = _gridStateValid ? imageZoomPan.GridAnchorImage : null;
            gridSize = _gridStateValid ? imageZoomPan.GridSizeImage : SizeF.Empty;
        }
        /// <summary>
        /// Only clears the validity flag; imageZoomPan keeps its current grid settings.
        /// </summary>
        public void ResetGridState()
        {
            _gridStateValid = false;
        }
        public void EnableImageTooltip(bool bEnable)
        {
            // Only two tooltip modes are used here: value-and-pixel when enabled, otherwise off.
            if (bEnable)
                imageZoomPan.ToolTip = ImageZoomPan.ToolTipMode.ValueAndPixel;
            else
                imageZoomPan.ToolTip = ImageZoomPan.ToolTipMode.Off;
        }

        public void RedrawImage()
        {
            imageZoomPan.RedrawImage();
        }

        public bool GridEnabled
        {
            get { return (imageZoomPan.GridEnabled); }
            set
            {
                // Refreshes the grid button after the change so it matches the new state.
                imageZoomPan.GridEnabled = value;
                SetGridButtonState();
            }
        }

        public float GridOffsetX
        {
            get { return (imageZoomPan.GridOffsetXScreen); }
        }

        public float GridOffsetY
        {
            get { return (imageZoomPan.GridOffsetYScreen); }
        }

        public bool NonButtonSaturationAllowed
        {
            // Unlike AllowSaturation, this writes the flag straight through. It does not force
            // saturation off, touch _saturationActive, refresh the button or relayout the panel.
            get { return imageZoomPan.SaturationAllowed; }
            set
            {
                imageZoomPan.SaturationAllowed = value;
            }
        }

        public bool NonButtonSaturationEnabled
        {
            // Writes the zoom-pan flag without refreshing the saturation button; SaturationEnabled
            // is the variant that also updates the button.
            get { return (imageZoomPan.SaturationEnabled); }
            set { imageZoomPan.SaturationEnabled = value; }
        }

        /// <summary>
        /// cause the saturation feature to be unavailable (disables the button, 
        /// forces saturation off)
        /// </summary>
        /// <param name="bAllow"></param>
        public void AllowSaturation(bool bAllow)
        {
            // Acts only on a change. Disallowing forces saturation display off but leaves
            // _saturationActive as it was. Allowing marks the button active. In both cases the
            // button state is refreshed and the panel is relaid out once initialized.
            if (imageZoomPan.SaturationAllowed != bAllow)
            {
                imageZoomPan.SaturationAllowed = bAllow;
                if (imageZoomPan.SaturationAllowed == false)
                {
                    imageZoomPan.SaturationEnabled = false;
                }
                else
                {
                    _saturationActive = true;
                }
                SetSaturationButtonState();
                
                if (_imageControlsInitialized)
                {
                    AdjustImageControlPanel();
                }
            }
        }

        /// <summary>
        /// enables and diables the saturation button
        /// </summary>
        public bool SaturationActive
        {
            get { return _saturationActive; }
            // Stores the flag and refreshes the saturation button straight away.
            set { _saturationActive = value; SetSaturationButtonState(); }
        }

        /// <summary>
        /// Prepares the overlay to match the displayed view. A null overlay clears it. When a
        /// sub-image is shown, the matching part of the overlay is cropped into a new bitmap of the
        /// sub-image size. Otherwise the whole overlay is copied. The result is then rotated for
        /// the frame orientation. Because all work happens on the new bitmap, the caller's bitmap
        /// is never altered or disposed here.
        /// </summary>
        public void SetSaturationOverlay(Bitmap saturationOverlay, enFrameOrientation frameOrientation)
        {
            if (saturationOverlay == null)
            {
                imageZoomPan.SaturationOverlay = null;
                return;
            }

            Bitmap adjusted = null;
            Rectangle panRect;

            // For example, a SubImageDisplay of (100, 50, 200, 120) yields a 200x120 bitmap. It
            // holds overlay pixels from x 100..299 and y 50..169, keeps the source pixel format,
            // and is drawn at (0,0).
            if (!imageZoomPan.SubImageDisplay.IsEmpty)
            {
                adjusted = new Bitmap(imageZoomPan.SubImageDisplay.Width,
                                      imageZoomPan.SubImageDisplay.Height,
                                      saturationOverlay.PixelFormat);
                panRect = new Rectangle(0, 0, imageZoomPan.SubImageDisplay.Width,
                                        imageZoomPan.SubImageDisplay.Height);
                using (Graphics gp = Graphics.FromImage(adjusted))
                {
                    gp.DrawImage(saturationOverlay, panRect, imageZoomPan.SubImageDisplay, GraphicsUnit.Pixel);
                }
            }
            else
            {
                adjusted = new Bitmap(saturationOverlay);
            }
            RotateFlipType rfType = RotateFlipType.RotateNoneFlipNone;

            // fixed orientation support
            if (frameOrientation == enFrameOrientation.NinetyRight)
            {
                rfType = RotateFlipType.Rotate90FlipNone;
            }
            else if (frameOrientation == enFrameOrientation.NinetyLeft)
            {
                rfType = RotateFlipType.Rotate270FlipNone;
            }
            else if (frameOrientation == enFrameOrientation.OneEighty)
            {
                rfType = RotateFlipType.Rotate180FlipNone;
            }
            else
            {
                rfType = RotateFlipType.RotateNoneFlipNone;
            }

            if (rfType != RotateFlipType.RotateNoneFlipNone)
            {
                adjusted.RotateFlip(rfType);
            }

            imageZoomPan.SaturationOverlay = adjusted;
        }

        /// <summary>
        /// Saturation toggle egin/end including active display
        /// </summary>
        public bool SaturationEnabled
        {
            get { return imageZoomPan.SaturationEnabled; }
            // Changes the zoom-pan saturation display and refreshes the button, unlike
            // NonButtonSaturationEnabled.
            set { imageZoomPan.SaturationEnabled = value; SetSaturationButtonState(); }
        }

        /// <summary>
        /// Adds another item to the ImageZoomPan control
        /// right-click menu
        /// </summary>
        /// <param name="callback">and event handler that is 'wired up' internally 
        /// to receive the item-clicked callback</param>
        /// <param name="itemText">Itemtext description</param>
        public void EnableUserContextMenuItem(UserContextMenuDelegate callback, string itemText)
        {
            // The callback and text are handed to imageZoomPan, which owns the menu item and its
            // click wiring.
            imageZoomPan.EnableUserContextMenuItem(callback, itemText);
        }

        /// <summary>
        /// Change the maximum zoom that will be allowed for the ImageControl.
        /// </summary>
        public bool AllowMaxZoom
        {
            get
            {
                return imageZoomPan.AllowMaxZoom;
            }
            set
            {
                imageZoomPan.AllowMaxZoom = value;
            }
        }

        /// <summary>
        /// Change whether an ROI array can be created, but
        /// setting this value to True and identifying a callback
        /// function to be notified when the right-click menu item
        /// is selected.
        /// </summary>
        public bool AllowRoiArray
        {
            // Subscribes or unsubscribes ImageZoomPan_CreateRoiArray to match the new flag. The
            // removal works with a fresh delegate instance because delegates compare equal by
            // target and method.
            get { return imageZoomPan.AllowRoiArray; }
            set
            {
                imageZoomPan.AllowRoiArray = value;
                if (imageZoomPan.AllowRoiArray)
                {
                    imageZoomPan.CreateRoiArray += new ImageZoomPan.CreateRoiArrayHandler(ImageZoomPan_CreateRoiArray);
                }
                else
                {
                    imageZoomPan.CreateRoiArray -= new ImageZoomPan.CreateRoiArrayHandler(ImageZoomPan_CreateRoiArray);
                }
            }
        }

        /// <summary>
        /// Runs when the zoom-pan menu asks for an ROI array. The info message is handled before
        /// the busy check, so it runs even when the request is then ignored. If an annotation is
        /// mid-change, nothing else happens. Otherwise playback is stopped first and
        /// RoiCreateAction is raised with AddArray.
        /// </summary>
        void ImageZoomPan_CreateRoiArray(object sender)
        {
            Point cursorPt = System.Windows.Forms.Cursor.Position;

            ManageRoiArrayInfoMessage();

            if (_annotationContainer.UnsafeActiveAnnotation) //if user is dragging, adding handle, etc. then ignore this
            {
                return;
            }

            if (_stopPlayback != null)
            {
                _stopPlayback();
            }

            if (RoiCreateAction != null)
            {
                RoiCreateAction(this, RoiMenuAction.AddArray);
            }
        }


        public bool ShowExtSyncFrameWait
        {
            get { return imageZoomPan.ShowExtSyncFrameWait; }
            set { imageZoomPan.ShowExtSyncFrameWait = value; }
        }

        /// <summary>
        /// Shows a banner message that is drawn across the center of the image
        /// in a size-dependent fashion
        /// </summary>
        /// <param name="msg">The message to show</param>
        /// <param name="color">Color of the message</param>
        /// <param name="font">Font to use</param>
        public void ShowBannerMessage(string msg, Color? color = null, Font font = null)
        {
            // Passing null for color or font hands null to imageZoomPan, which decides what to
            // draw with.
            imageZoomPan.ShowBannerMessage(msg, color, font);
        }

        public bool AllowAnnotations
        {
            get { return _allowAnnotations; }
            // Keeps a local copy and forwards the flag to imageZoomPan so both stay in step.
            set
            {
                _allowAnnotations = value;
                imageZoomPan.AllowAnnotations = _allowAnnotations;
            }
        }

        /// <summary>
        /// Get/Set whether annotations are displayed, and whether they
        /// can be altered or created.
        /// </summary>
        public bool AllowAnnotationEditing
        {
            get { return _allowAnnotationEditing; }
            // Enables or disables the annotations button at once. ReenableButtonsIfAllowed later
            // re-enables that button without checking this flag.
            set
            {
                _allowAnnotationEditing = value;
                if (_allowAnnotationEditing)
                {
                    buttonAnnotations.Reenable();
                }
                else
                {
                    buttonAnnotations.Disable();
                }
            }
        }

        /// <summary>
        /// Set whether date-time annotations are allowed to be created
        /// </summary>
        public bool AllowDateTimeAnnotations
        {
            get { return _allowDateTimeAnnotations; }
            // Only stored here; nothing in this part reads it.
            set { _allowDateTimeAnnotations = value; }
        }

        /// <summary>
        /// Set whether time-history plot annotations are allowed to be created
        /// </summary>
        public bool AllowPlotAnnotations
        {
            get { return _allowPlotAnnotations; }
            // Only stored here.
            set { _allowPlotAnnotations = value; }
        }

        /// <summary>
        /// Set whether metrology annotations are allowed to be created
        /// </summary>
        public bool AllowMetrologyAnnotations
        {
            get { return _allowMetrologyAnnotations; }
            // Only stored here.
            set { _allowMetrologyAnnotations = value; }
        }
        /// <summary>
        /// Set whether scaled grid annotations are allowed to be created
        /// </summary>
        public bool AllowScaledGridAnnotations
        {
            get { return _allowScaledGridAnnotations; }
            // Only stored here.
            set { _allowScaledGridAnnotations = value; }
        }

        public enApplication ApplicationType { get { return imageZoomPan.ApplicationType; } set { imageZoomPan.ApplicationType = value; } }

        public bool AcquisitionROIStyle
        {
            get { return _acqRoiStyle; }
            set { _acqRoiStyle = value; }
        }
        /// <summary>
        /// Get/Set whether the ROI mode control is hidden; the image control panel
        /// is adjusted when it changes.
        /// </summary>
        public bool HideRoiMode
        {
            // Acts only on a change, and relays out the image control panel once the controls are
            // initialized.
            set
            {
                if (_hideRoiMode != value)
                {
                    _hideRoiMode = value;
                    if (_imageControlsInitialized)
                    {
                        AdjustImageControlPanel();
                    }
                }
            }
            get
            {
                return _hideRoiMode;
            }
        }
        public bool AcquisitionCropTouch
        {
            get { return _acqCropTouch; }
            set { _acqCropTouch = value; }
        }

        /// <summary>
        /// Read-only here; _acqRoisActive is not written by anything in this part.
        /// </summary>
        public bool AcqROIsActive { get { return _acqRoisActive; } }
        public bool AcqROIsEnabled
        {
            get { return _acqRoisEnabled; }
            set
            {
                // When acquisition ROIs are active, the button's click handler is reused to apply
                // the change. Otherwise only the button and panel layout are refreshed, and the
                // panel is touched only once initialized. The setter does nothing when the value
                // is unchanged.
                if (_acqRoisEnabled != value) //state is changing
                {
                    _acqRoisEnabled = value;
                    if (_acqRoisActive) //if state has to change, press button to change it
                    {
                        buttonAcqROI_Click(null, null);  //disables or enables acq ROis
                    }
                    else //if state doesn't change, manually call button state update
                    {
                        SetAcqRoiButtonState();  //set to _acqRoisEnabled state
                        
                        if (_imageControlsInitialized)
                        {
                            AdjustImageControlPanel();
                        }
                    }
                }
            }
        }

        public enROICalculationMode ROICalculationMode
        {
            get { return _roiCalculationMode; }
            set
            {
                // The comparison only guards the field write. The button and imageZoomPan are
                // updated on every set, even when the mode is unchanged.
                if (_roiCalculationMode != value)
                {
                    _roiCalculationMode = value;
                }
                
                // The button receives the enum's integer value, whereas GetROICalculationMode maps
                // button indexes back to modes through its own table.
                buttonROIMode.SetMode((int)_roiCalculationMode);

                // passes mode in all cases
                imageZoomPan.SetRoiCalculationMode(_roiCalculationMode);
            }
        }

        /// <summary>
        /// Maps a selector index to a mode, using a table that depends on AllowShaftROIs. With
        /// shaft ROIs there are five entries, 0..4. Without them there are three, and index 2 means
        /// AtSpeedLocation rather than AtLocation. For example, 2 gives AtLocation with shaft ROIs
        /// and AtSpeedLocation without. Any index outside the current table throws.
        /// </summary>
        private enROICalculationMode GetROICalculationMode(int btnRtn)
        {
            if (AllowShaftROIs)
            {
                switch (btnRtn)
                {
                    case 0: return enROICalculationMode.Windowed;
                    case 1: return enROICalculationMode.Manual;
                    case 2: return enROICalculationMode.AtLocation;
                    case 3: return enROICalculationMode.AtSpeed;
                    case 4: return enROICalculationMode.AtSpeedLocation;
                }
            }
            else
            {
                switch (btnRtn)
                {
                    case 0: return enROICalculationMode.Windowed;
                    case 1: return enROICalculationMode.Manual;
                    case 2: return enROICalculationMode.AtSpeedLocation;
                }
            }
            throw (new Exception("ImageControl.GetROICalculationMode - unrecognized mode"));
        }

        /// <summary>
        /// Handles a user pick from the mode selector. An unrecognized index throws before any
        /// dialog appears. Choosing Manual shows an information dialog unless the user has
        /// suppressed it. The mode is then applied to imageZoomPan only if it changed. In touch UI
        /// mode with touch ROIs inactive, the selector is toggled back.
        /// </summary>
        private void OnROICalculationModeChanged(int mode)
        {
            enROICalculationMode newMode = GetROICalculationMode(mode);

            //first handle the 'Show Fixed-Size Mode Information'
            //if user selects it, show fixed-size message
            bool dontShow = _annotationContainer.ModalRoiStyle ? _appSettingsShared.DontShowFixedSizeLocationInfo : _appSettingsShared.DontShowFixedSizeRoiInfo;
            if (newMode == enROICalculationMode.Manual && !dontShow)
            {
                if (_annotationContainer.ModalRoiStyle)
                {
                    FixedSizeLocationInfo dlg2 = new FixedSizeLocationInfo();
                    // The setting is written only when the dialog returns OK and the checkbox
                    // differs from the stored value; cancelling leaves it as it was.
                    if (dlg2.ShowDialog(this) == DialogResult.OK)
                    {
                        bool showChecked = dlg2.GetDontShow();
                        if (showChecked != dontShow)
                        {
                            _appSettingsShared.DontShowFixedSizeLocationInfo = showChecked;
                        }
                    }
                }
                else
                {
                    FixedSizeInfo dlg = new FixedSizeInfo();
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        bool showChecked = dlg.GetDontShow();
                        if (showChecked != _appSettingsShared.DontShowFixedSizeRoiInfo)
                        {
                            _appSettingsShared.DontShowFixedSizeRoiInfo = showChecked;
                        }
                    }
                }
            }

            // The new mode goes to imageZoomPan only on a change. The ROICalculationMode setter,
            // by contrast, forwards every time.
            if (_roiCalculationMode != newMode)
            {
                _roiCalculationMode = newMode;
                imageZoomPan.SetRoiCalculationMode(_roiCalculationMode);
            }

            if (_touchUIMode && (!_touchRoisActive))
            {
                this.buttonROIMode_Click(); //changes back to hidden
            }
        }

        /// <summary>
        /// Completes any deferred ROI calculations, e.g. when the window or ROI sizes
        /// changed after an image frame was displayed.
        /// </summary>
        public void CompleteDeferredRoiCalcs()
        {
            imageZoomPan.CompleteDeferredRoiCalcs();
        }

        public int RoiMaximumWidth
        {
            get { return imageZoomPan.RoiMaximumWidth; }
            set { imageZoomPan.RoiMaximumWidth = value; }
        }

        public int RoiMaximumHeight
        {
            get { return imageZoomPan.RoiMaximumHeight; }
            set { imageZoomPan.RoiMaximumHeight = value; }
        }

        public int ImageControlsWidth
        {
            get
            {
                return panelImageControls.Width;
            }
        }

        public bool SkipUpdates
        {
            get { return _skipUpdates; }
            set { _skipUpdates = value; }
        }

        /// <summary>
        /// Get/Set whether "Frame Index" annotation is updated when a new 
        /// image is provided.  Default is to update the annotation with the 
        /// "idx" value provided.  Set to false to keep the visual annotation 
        /// disconnected from the actual that is drawn.
        /// </summary>
        public bool AnnounceFrameIndex
        {
            get { return _announceFrameIndex; }
            set { _announceFrameIndex = value; }
        }

        public void ClearImageQueue()
        {
            imageZoomPan.ClearImageQueue();
        }

        public Size ImageSize
        {
            // Built from the last width and height recorded by the byte-array SetImage when the
            // size changed; before any such frame it reflects the fields' initial values.
            get { return (new Size((int)_prevImageWidth, (int)_prevImageHeight)); }
        }
        public enFrameOrientation ActiveFrameOrientation
        {
            get
            {
                // Derived each time from the zoom-pan's current RotateMode rather than from a
                // stored value.
                return Helpers.RotateFlipToFrameOrientation(imageZoomPan.RotateMode);
            }
        }

        public void SetImageSize(Size imgSize)
        {
            imageZoomPan.SetImageSize(imgSize);
        }

        public Rectangle SubImageDisplay
        {
            get { return (imageZoomPan.SubImageDisplay); }
            set
            {
                // When the rectangle is unchanged, nothing happens, so the annotations are not
                // reset and re-positioned.
                if (imageZoomPan.SubImageDisplay != value)
                {
                    // First set all existing annotations' screen position to the uninitialized state
                    // before setting the sub image, so that we can manually position them afterwards.
                    // This ensures that they are positioned relative to the new sub-image.
                    _annotationContainer.ResetAllAnnotationScreenCoords();

                    imageZoomPan.SubImageDisplay = value;

                    _annotationContainer.PositionAnnotations();
                }
            }
        }

        public bool FadeBeyondSub
        {
            get { return (imageZoomPan.FadeBeyondSub); }
            set { imageZoomPan.FadeBeyondSub = value; }
        }

        public Rectangle FadeBeyondRect
        {
            get { return (imageZoomPan.FadeBeyondRect); }
            set { imageZoomPan.FadeBeyondRect = value; }
        }

        public void ForceImageUpdate()
        {
            imageZoomPan.ForceImageUpdate();
        }

        public bool IsRawImageValid
        {
            get { return imageZoomPan.IsRawImageValid; }
        }

        /// <summary>
        /// Provide the latest image to be displayed by the display control
        /// </summary>
        public void SetImage(byte[] newImageBytes, ushort width, ushort height, ushort dataBits,
                             ushort[] pixelValues,
                             enFrameOrientation frameOrientation)
        {
            // Passing null for the index means the frame-index annotation is not updated for these
            // frames.
            SetImage(null, null, newImageBytes, width, height, dataBits, pixelValues, frameOrientation);
        }

        public void SetImage(uint? idx, DateTime? date, byte[] newImageBytes, ushort width, ushort height,
                             ushort dataBits, ushort[] pixelValues, enFrameOrientation frameOrientation)
        {
            // When updates are skipped, the frame is dropped entirely: it is not displayed, and
            // the stored size and frame index are not changed.
            if (_skipUpdates)
                return;

            imageZoomPan.NewImage(idx, date, newImageBytes, width, height, dataBits, pixelValues,
                                  frameOrientation);

            // The frame index reaches the annotations only when announcing is on and the caller
            // supplied an index.
            if (_announceFrameIndex && idx.HasValue && (_annotationContainer != null))
            {
                _annotationContainer.CurrentFrameIndex = idx.Value;
            }

            // Relayout happens once per size change rather than per frame. For example, 640x480
            // frames followed by one 640x512 frame trigger AdjustPanels once. Further 640x512
            // frames do not.
            if ((_prevImageWidth != width) || (_prevImageHeight != height))
            {
                AdjustPanels();
                _prevImageWidth = width;
                _prevImageHeight = height;
            }
        }

        public void SetImage(uint? idx, DateTime? date, byte[] newImageBytes, ushort width, ushort height,
                             enFrameOrientation frameOrientation)
        {

            // Forwards with dataBits 0 and no per-pixel values, for callers that only have display
            // bytes.
            SetImage(idx, date, newImageBytes, width, height, 0, null, frameOrientation);
        }


        public void SetImage(uint? idx, DateTime? date, Image bmp)
        {
            // Frames given as an Image without an orientation are shown as Normal, with dataBits 0
            // and no pixel values.
            SetImage(idx, date, bmp, 0, null, enFrameOrientation.Normal);
        }

        public void SetImage(uint? idx, DateTime? date, Image bmp, enFrameOrientation frameOrientation)
        {
            // Forwards to the Image-based overload with dataBits 0 and no pixel values, keeping
            // the given orientation.
            SetImage(idx, date, bmp, 0, null, frameOrientation);
        }
    }
}
