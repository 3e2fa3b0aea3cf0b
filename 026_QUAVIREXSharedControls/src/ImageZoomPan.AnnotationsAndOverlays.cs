/*
 * Connects this zoom/pan image control to an AnnotationContainer and exposes the settings for
 * grids, overlays, ROIs, regions and distance markers. The AnnotationContainer setter subscribes
 * to the container's events. Their handlers copy the container's active item and edit state into
 * local fields, then repaint with Invalidate or RefreshImage. When selection moves away from an
 * ROI that needs calculation, the ROI list goes to RoiDefinedHandler through UpdateRoiData, unless
 * playback is running or Control is held. The key handler nudges the grid, cancels or deletes
 * items being created and passes other keys to the container. A background thread started by
 * UpdateTimerStart calls UpdateTimer_Tick roughly every 10 ms until UpdateTimerStop sets its
 * cancel flag.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageZoomPan : UserControl, IAnnotatable
    {
        #region Annotations

        /// <summary>
        /// The setter detaches all fifteen handlers from the old container before attaching them to
        /// the new one. Events from a replaced container therefore stop reaching this control, and
        /// assigning the same container again leaves one subscription per event. Assigning null
        /// only detaches. The static Annotation.Preferences is taken from the first non-null
        /// container assigned while it is still null, and a later container does not replace it.
        /// </summary>
        public AnnotationContainer AnnotationContainer
        {
            get { return _annotationContainer; }
            internal set      
            {
                // Unsubscribing uses new delegate instances, which works because delegate equality
                // compares the target and method, not the instance.
                if (_annotationContainer != null)
                {
                    _annotationContainer.AnnotationsEditChanged -= new AnnotationContainer.AnnotationsEditChangedHandler(_annotationContainer_AnnotationsEditChanged);
                    _annotationContainer.AnnotationsChanged -= new AnnotationContainer.AnnotationsChangedHandler(_annotationContainer_AnnotationsChanged);
                    _annotationContainer.ActiveAnnotationChanged -= new AnnotationContainer.ActiveAnnotationChangedHandler(_annotationContainer_ActiveAnnotationChanged);
                    _annotationContainer.ImageOrFixAspectChanged -= new AnnotationContainer.ImageOrFixAspectChangedHandler(_annotationContainer_ImageOrFixAspectChanged);
                    
                    _annotationContainer.RegionEditChanged -= new AnnotationContainer.RegionEditChangedHandler(_annotationContainer_RegionEditChanged);
                    _annotationContainer.RegionChanged -= new AnnotationContainer.RegionChangedHandler(_annotationContainer_RegionChanged);
                    _annotationContainer.RegionActiveSegmentChanged -= new AnnotationContainer.RegionActiveSegmentChangedHandler(_annotationContainer_RegionActiveSegmentChanged);

                    _annotationContainer.RoiVolatileChanged -= new AnnotationContainer.RoiChangedHandler(_annotationContainer_RoiVolatileChanged);
                    _annotationContainer.RoiCalcStateChanged -= new AnnotationContainer.RoiChangedHandler(_annotationContainer_RoiCalcStateChanged);
                    _annotationContainer.RoiColorChanged -= new AnnotationContainer.RoiChangedHandler(_annotationContainer_RoiColorChanged);
                    _annotationContainer.RoiDisplayNameChanged -= new AnnotationContainer.RoiChangedHandler(_annotationContainer_RoiDisplayNameChanged);

                    _annotationContainer.DistMarkersEditChanged -= new AnnotationContainer.DistMarkersEditChangedHandler(_annotationContainer_DistMarkersEditChanged);
                    _annotationContainer.DistMarkersChanged -= new AnnotationContainer.DistMarkersChangedHandler(_annotationContainer_DistMarkersChanged);
                    _annotationContainer.DistMarkerAdded -= new AnnotationContainer.DistMarkerAddedHandler(_annotationContainer_DistMarkerAdded);
                    _annotationContainer.ActiveDistMarkerChanged -= new AnnotationContainer.ActiveDistMarkerChangedHandler(_annotationContainer_ActiveDistMarkerChanged);
                }
                // The field is swapped between the detach and attach blocks, so the attach block
                // always runs against the new value.
                _annotationContainer = value;
                if (_annotationContainer != null)
                {
                    _annotationContainer.AnnotationsEditChanged += new AnnotationContainer.AnnotationsEditChangedHandler(_annotationContainer_AnnotationsEditChanged);
                    _annotationContainer.AnnotationsChanged += new AnnotationContainer.AnnotationsChangedHandler(_annotationContainer_AnnotationsChanged);
                    _annotationContainer.ActiveAnnotationChanged += new AnnotationContainer.ActiveAnnotationChangedHandler(_annotationContainer_ActiveAnnotationChanged);
                    _annotationContainer.ImageOrFixAspectChanged += new AnnotationContainer.ImageOrFixAspectChangedHandler(_annotationContainer_ImageOrFixAspectChanged);
                    
                    _annotationContainer.RegionEditChanged += new AnnotationContainer.RegionEditChangedHandler(_annotationContainer_RegionEditChanged);
                    _annotationContainer.RegionChanged += new AnnotationContainer.RegionChangedHandler(_annotationContainer_RegionChanged);
                    _annotationContainer.RegionActiveSegmentChanged += new AnnotationContainer.RegionActiveSegmentChangedHandler(_annotationContainer_RegionActiveSegmentChanged);

                    _annotationContainer.RoiVolatileChanged += new AnnotationContainer.RoiChangedHandler(_annotationContainer_RoiVolatileChanged);
                    _annotationContainer.RoiCalcStateChanged += new AnnotationContainer.RoiChangedHandler(_annotationContainer_RoiCalcStateChanged);
                    _annotationContainer.RoiColorChanged += new AnnotationContainer.RoiChangedHandler(_annotationContainer_RoiColorChanged);
                    _annotationContainer.RoiDisplayNameChanged += new AnnotationContainer.RoiChangedHandler(_annotationContainer_RoiDisplayNameChanged);

                    _annotationContainer.DistMarkersEditChanged += new AnnotationContainer.DistMarkersEditChangedHandler(_annotationContainer_DistMarkersEditChanged);
                    _annotationContainer.DistMarkersChanged += new AnnotationContainer.DistMarkersChangedHandler(_annotationContainer_DistMarkersChanged);
                    _annotationContainer.DistMarkerAdded += new AnnotationContainer.DistMarkerAddedHandler(_annotationContainer_DistMarkerAdded);
                    _annotationContainer.ActiveDistMarkerChanged += new AnnotationContainer.ActiveDistMarkerChangedHandler(_annotationContainer_ActiveDistMarkerChanged);
                }
                // check if there is an AnnotationContainer associated with the UserControl. If so, register global properties
                if (QUAVIREX.Shared.Controls.Annotation.Preferences == null && _annotationContainer != null)
                    QUAVIREX.Shared.Controls.Annotation.Preferences = _annotationContainer.Preferences;
            }
        }

        /// <summary>
        /// Runs only when the aspect ratio is fixed and known. The screen box is shrunk along one
        /// axis to match the ratio, keeping AnchorScreen fixed. The image-space anchor and size are
        /// then set to null, so only the adjusted screen values remain when PositionAnnotation
        /// runs.
        /// </summary>
        private void _annotationContainer_ImageOrFixAspectChanged(object sender, ImageAnnotation ia)
        {
            if (ia.AspectRatioFixed)
            {
                if (ia.AspectRatio != null)
                {
                    float f = (float)ia.AspectRatio.Value;
                    // Width and height are taken as absolute values, so a box dragged up or left
                    // is measured the same way as one dragged down or right.
                    float x = Math.Abs(ia.SizeScreen.X - ia.AnchorScreen.X);
                    float y = Math.Abs(ia.SizeScreen.Y - ia.AnchorScreen.Y);
                    // With ratio 2, a 300x100 box gives 3 > 2, so x becomes 200. A 100x100 box
                    // gives 1, so y becomes 50. With y = 0, float division gives Infinity and x
                    // becomes 0. With both 0, NaN fails the test and y stays 0.
                    if ((x / y) > f)
                    {
                        // width too big
                        x = f * y;
                    }
                    else
                    {
                        y = x / f;
                    }
                    // The corner is rebuilt as anchor plus positive sizes, so after adjustment the
                    // box always lies right of and below its anchor, whatever the original drag
                    // direction.
                    ia.SizeScreen = new PointF(ia.AnchorScreen.X + x, ia.AnchorScreen.Y + y);
                    ia.AnchorImage = null;
                    ia.SizeImage = null;
                    _annotationContainer.PositionAnnotation(ia);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// This handler and the two after it only forward the ROI to RefreshPlotsHandler with a
        /// reason code. Nothing happens when no handler is set, and they do not repaint.
        /// </summary>
        private void _annotationContainer_RoiVolatileChanged(object sender, Roi roi)
        {
            if (RefreshPlotsHandler != null)
            {
                RefreshPlotsHandler(roi, enPlotRefreshReason.VolatileChanged);
            }
        }

        private void _annotationContainer_RoiColorChanged(object sender, Roi roi)
        {
            if (RefreshPlotsHandler != null)
            {
                RefreshPlotsHandler(roi, enPlotRefreshReason.ColorChanged);
            }
        }

        private void _annotationContainer_RoiDisplayNameChanged(object sender, Roi roi)
        { 
            if (RefreshPlotsHandler != null)
            {
                RefreshPlotsHandler(roi, enPlotRefreshReason.DisplayNameChanged);
            }
        }

        /// <summary>
        /// A change in calculation state affects only how ROIs are drawn here, so the handler
        /// repaints and does not notify the plot handler.
        /// </summary>
        private void _annotationContainer_RoiCalcStateChanged(object sender, Roi roi)
        {
            Invalidate();
        }

        /// <summary>
        /// _activeAnnotation still holds the previous selection while this runs, and annot is the
        /// new one, possibly null. The previous ROI is removed if undersized, or queued for
        /// calculation if it changed. Only after that are the field and drag state updated and any
        /// calculation started.
        /// </summary>
        private void _annotationContainer_ActiveAnnotationChanged(object sender, Annotation annot)
        {
            // If playback is active, we will need to stop it when the user starts interacting with the system.  
            // Stop and start of annotations only become active when the user affirmatively (hopefully) wants to
            // do something with the annotations (generally moving them around) so we won't do this if the annotation
            // becomes inactive (when annot == null) or if the user is creating a new annotation
            if (annot != null)
            {
                // Playback is stopped when a non-ROI is selected, or an ROI that has finished
                // creation and is large enough. Selecting an ROI still being drawn does not stop
                // playback.
                if(!annot.IsROI || (annot.IsROI && !annot.Creating && annot.IsLargeEnough))
                {
                    if (StopPlaybackRequestHandler != null)
                    {
                        StopPlaybackRequestHandler();
                    }
                }
            }

            // Set to the previously active ROI only when it needs calculation and the new
            // selection is not an ROI; a null here means no ROI update is sent at the end.
            Roi roi4Calc = null;
            if (_activeAnnotation != null)
            {
                if (_activeAnnotation.IsROI)
                {
                    Roi r = _activeAnnotation as Roi;
                    StereoRoi sr = _activeAnnotation as StereoRoi;
                    // An ROI left too small when it loses or keeps selection is removed from the
                    // container instead of being calculated.
                    if (!r.IsLargeEnough)
                    {
                        _annotationContainer.RemoveROI(r, false);
                    }
                    else if (annot == null || annot.Name != _activeAnnotation.Name)
                    {
                        // A stereo ROI is checked together with its secondary ROI; either one
                        // being volatile or needing calculation queues the pair.
                        if (sr != null)
                        {
                            //Shouldn't be in this state at least if primary if very possible for 
                            // Secondary though
                            if(sr.CalculationState == ROICalcState.Error || 
                                (sr.SecondaryRoi != null && sr.SecondaryRoi.CalculationState == ROICalcState.Error)) 
                            {
                                // An Error state on either side is reset to Uncalculated on both,
                                // so the check below can queue the pair again; a Cancel state is
                                // left alone and blocks recalculation.
                                sr.CalculationState = ROICalcState.Uncalculated;
                                if (sr.SecondaryRoi != null)
                                {
                                    sr.SecondaryRoi.CalculationState = ROICalcState.Uncalculated;
                                }
                            }
                            // Both sides' Volatile flags are cleared whenever a change is pending,
                            // even when the new selection is an ROI and no calculation is queued
                            // here.
                            if (sr.CalculationState != ROICalcState.Cancel && 
                                (sr.Volatile || sr.CalculationNeeded || 
                                (sr.SecondaryRoi != null && (sr.SecondaryRoi.Volatile || sr.SecondaryRoi.CalculationNeeded))))
                            {
                                sr.Volatile = false;
                                if (sr.SecondaryRoi != null)
                                {
                                    sr.SecondaryRoi.Volatile = false;
                                }
                                // Switching directly from one ROI to another does not queue the
                                // old one. Its pending state is kept in CalculationNeeded, which
                                // is not cleared here.
                                if (annot == null || !annot.IsROI)
                                {
                                    roi4Calc = sr;
                                }

                            }
                        }
                        else 
                        {
                            // Same rule as the stereo path for a single ROI. Error becomes
                            // Uncalculated, Cancel blocks, and a volatile or changed ROI is
                            // queued.
                            if (r.CalculationState == ROICalcState.Error)
                            {
                                r.CalculationState = ROICalcState.Uncalculated;
                            }
                            if (r.CalculationState != ROICalcState.Cancel)
                            {
                                if (r.Volatile || r.CalculationNeeded)
                                {
                                    r.Volatile = false;
                                    if (annot == null || !annot.IsROI)
                                    {
                                        roi4Calc = r;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Deselection ends any annotation drag or creation and releases mouse capture, so
            // mouse moves after this are not treated as part of the old gesture.
            if (annot == null)
            {
                _annotationDrag = false;
                _annotationCreate = false;
                _annotationInitCreate = false;
                Capture = false;
            }
            // The new selection is stored and the control repainted before the ROI update, so the
            // repaint does not wait on RoiDefinedHandler.
            _activeAnnotation = annot;
            Invalidate();
            if (roi4Calc != null)
            {
                // During playback no calculation is sent; the ROI is marked Uncalculated instead
                // so a later pass can pick it up.
                if (!_playbackActive)
                {
                    // UpdateRoiData returns Success without calling the handler when Control is
                    // held, so the ROIs can also be cleared on a deferred update when RoiRedraw is
                    // false.
                    if (UpdateRoiData() == enResult.Success)
                    {
                        if (!RoiRedraw)
                        {
                            _annotationContainer.ClearROIs();

                        }
                    }
                }
                else
                {
                    roi4Calc.CalculationState = ROICalcState.Uncalculated;
                }
            }
        }

        /// <summary>
        /// Stores the container's annotation edit mode for use by the input and drawing code, then
        /// refreshes the image.
        /// </summary>
        private void _annotationContainer_AnnotationsEditChanged(object sender, bool editActive)
        {
            _annotationsEditActive = editActive;
            RefreshImage();
        }

        private void _annotationContainer_AnnotationsChanged(object sender)
        {
            RefreshImage();
        }

        #endregion

        #region "Zoom Pan Dials"
        public bool AllowMaxZoom
        {
            get { return _allowMaxZoom; }
            set { _allowMaxZoom = value; }
        }

        /// <summary>
        /// Only one user context menu item is kept; a later call replaces both the callback and the
        /// text.
        /// </summary>
        public void EnableUserContextMenuItem(UserContextMenuDelegate callback, string itemText)
        {
            _userCtxCallback = callback;
            _userCtxItemText = itemText;
        }

        /// <summary>
        /// flag to denote external wait for merging frames which need extFrameWaitcaption drawn.
        /// </summary>
        public bool ShowExtSyncFrameWait
        {
            get
            {
                return _extFrameWait;
            }
            set
            {
                // Only a real change triggers a repaint. Invoke runs Invalidate and Update on the
                // UI thread and blocks the caller until they finish. Control.Invoke throws if the
                // control's handle has not been created yet.
                if (_extFrameWait != value)
                {
                    _extFrameWait = value;
                    this.Invoke(new System.Action(() => { Invalidate(); Update(); }));
                }
            }
        }

        #endregion

        #region "Misc Images"
        /// <summary>
        /// A null color or font keeps the earlier banner style, so only the message is always
        /// replaced. No repaint is requested here, so the banner shows on the next paint.
        /// </summary>
        public void ShowBannerMessage(string msg, Color? color = null, Font font = null)
        {
            _bannerMsg = msg;
            if (font != null)
            {
                _fontBanner = font;
            }
            if (color != null)
            {
                _colorBanner = (Color)color;
            }
        }
        
        #endregion

        #region Annotations

        public bool AllowAnnotations
        {
            get { return _allowAnnotations; }
            set { _allowAnnotations = value; } 
        }
     
        /// <summary>
        /// Annotations are rendered for the current frame index and frame date, so the container
        /// can choose what belongs to the displayed frame.
        /// </summary>
        private void DrawAnnotations(Graphics g)
        {
            _annotationContainer.RenderAnnotations(g, _currImageIndex, _currImageDate);
        }
        #endregion

        #region "Draw Region Segments"
        /// <summary>
        /// Annotation positions are recomputed before drawing. The region outline is drawn only
        /// while a segment is active, and the segments for the given set type are drawn after it,
        /// on top.
        /// </summary>
        private void DrawRegionSegments(Graphics g, enRegionSetType rsType)
        {
            _annotationContainer.PositionAnnotations();
            if (_activeRegionSegment != null)
            {
                _annotationContainer.DrawRegionScreen(g, rsType, _regionIncludeColor, _regionExcludeColor);

            }
            _annotationContainer.RenderRegionSegments(g, rsType);
        }
        #endregion

        #region "ROIs"
        // ROI Parameters (Managed by AnalysisView user control)
        public enROIMode RoiMode
        {
            get { return _roiMode; }
            set { _roiMode = value; }
        }

        public bool CanDeleteROIs
        {
            get { return _roiCanDelete; }
            set { _roiCanDelete = value; }
        }

        /// <summary>
        /// Changing whether ROIs can be created also resets the cursor, so the pointer matches the
        /// new mode at once.
        /// </summary>
        public bool CanCreateROIs
        {
            get { return _roiCanCreate; }
            set 
            { 
                _roiCanCreate = value; 
                SetDefaultCursor(); 
            }
        }

        public bool LockROIs
        {
            get { return _lockROIs; }
            set { _lockROIs = value; }
        }

        public bool FilterModeROIs
        {
            get { return _filterModeROIs; }
            set { _filterModeROIs = value; }
        }

        /// <summary>
        /// Turning playback on clears the active annotation through the container, which requires a
        /// container to be assigned. Turning it off leaves the selection alone.
        /// </summary>
        public bool PlaybackActive
        {
            get { return _playbackActive; }
            set 
            { 
                _playbackActive = value; 
                // Changing playback state means we need to remove any outstanding draw commands
                if (_playbackActive)
                {
                    _annotationContainer.ActivateAnnotation((Annotation)null);
                }
            }
        }

        /// <summary>
        /// When false, ActiveAnnotationChanged clears all ROIs from the container after a
        /// successful ROI update.
        /// </summary>
        public bool RoiRedraw
        {
            get { return _roiRedraw; }
            set { _roiRedraw = value; }
        }

        /// <summary>
        /// Receives the full ROI list from UpdateRoiData; its result is returned by UpdateRoiData
        /// and decides whether ROIs are cleared afterwards.
        /// </summary>
        public ROIDefinedDelegate RoiDefinedHandler
        {
            get { return _roiDefined; }
            set { _roiDefined = value; }
        }

        public RefreshPlotsDelegate RefreshPlotsHandler 
        {
            get { return _refreshPlots; }
            set { _refreshPlots = value; } 
        }

        /// <summary>
        /// Called from ActiveAnnotationChanged when the user selects something to move; when null,
        /// playback is simply not stopped.
        /// </summary>
        public StopPlaybackRequestDelegate StopPlaybackRequestHandler
        {
            get { return _stopPlayback; }
            set { _stopPlayback = value; }
        }

        public int RoiSizeOnClick
        {
            get { return _sizeOnClick; }
            set { _sizeOnClick = value; }
        }

        public bool RoiFixedSize
        {
            get { return _roiFixedSize; }
            set { _roiFixedSize = value; }
        }

        /// <summary>
        /// There is no ROI-specific work here; the whole image is refreshed.
        /// </summary>
        public void RefreshROIs()
        {
            RefreshImage();
        }

        /// <summary>
        /// Holding Control defers the update so several ROI changes can be sent as one group. The
        /// deferral sets a flag and reports Success without calling the handler. Otherwise the flag
        /// is cleared and every ROI in the container goes to RoiDefinedHandler. Success is also
        /// returned when no handler is set.
        /// </summary>
        public enResult UpdateRoiData()
        {
            if ((ModifierKeys & Keys.Control) == Keys.Control)
            {
                //ignore the ROI change to allow handling as a group (EchoPAC uses this)
                _deferredRoiCalc = true;
                return enResult.Success;
            }

            _deferredRoiCalc = false;
            if (RoiDefinedHandler != null)
            {
                return _roiDefined(_annotationContainer.GetROIs());
            }
            else
            {
                return enResult.Success;
            }

        }

        /// <summary>
        /// Does not look at the deferred flag and reads the modifier keys again, so if Control is
        /// still held the update is deferred once more.
        /// </summary>
        public void CompleteDeferredRoiCalcs()
        {
            UpdateRoiData();
        }

        /// <summary>
        /// A given list limits drawing to those ROIs; null draws every ROI the container holds for
        /// the current frame.
        /// </summary>
        private void DrawRois(Graphics g, List<Roi> roiList = null)
        {
            if (roiList != null)
            {
                _annotationContainer.RenderROIList(g, _currImageIndex, roiList);
            }
            else
            {
                _annotationContainer.RenderROIs(g, _currImageIndex);
            }
        }
        #endregion

        #region "Grid"
        public bool GridAllowed
        {
            get { return _gridAllowed; }
            set { _gridAllowed = value; }
        }

        /// <summary>
        /// Enabling, coloring and sizing the grid repaint at once, while GridAllowed only stores
        /// the flag.
        /// </summary>
        public bool GridEnabled 
        {
            get { return _gridEnabled; }
            set { _gridEnabled = value; RefreshImage(); }
        }
        
        public Color GridColor
        {
            get { return _gridColor; }
            set { _gridColor = value; RefreshImage(); }
        }
        
        public Size GridSizeScreen
        {
            get { return _gridSizeScreen; }
            set { _gridSizeScreen = value; RefreshImage();}
        }

        /// <summary>
        /// Null until a raw image is valid and its center maps to the screen. The anchor is the
        /// screen position of the image center plus the grid offsets. For example, a center at
        /// (400.6, 300.2) with offsets (5, -3) gives (406, 297).
        /// </summary>
        public Point? GridAnchorScreen
        {
            get
            {
                if (!_rawImageValid)
                {
                    return null;
                }
                // Width and height are halved in integer arithmetic before the cast, so a
                // 101-pixel width gives a center of 50, not 50.5.
                PointF ptImgCenter = new PointF((float)(_rawImageWidth / 2), (float)(_rawImageHeight / 2));
                PointF? ptScrnCenter = RawImageToScreen(ptImgCenter);
                if (ptScrnCenter == null)
                {
                    return null;
                }
                else
                {
                    // Math.Round rounds halves to even by default, so 400.5 becomes 400 and 401.5
                    // becomes 402.
                    int x = (int)Math.Round(((PointF)ptScrnCenter).X);
                    int y = (int)Math.Round(((PointF)ptScrnCenter).Y);
                    return new Point(x + _gridOffsetXScreen, y + _gridOffsetYScreen);
                }
            }
        }

        /// <summary>
        /// Rebuilds the screen-space grid from image-space values. Enabled state and color are
        /// always applied. Offsets and size change only when the mapping succeeds, which is what a
        /// true result reports. Nothing is repainted here, so the caller must refresh.
        /// </summary>
        public bool RestoreGridState(bool gridEnabled, Color gridColor, PointF? gridAnchorImage, SizeF gridSizeImage)
        {
            _gridEnabled = gridEnabled;
            _gridColor = gridColor;
            // A missing anchor or empty size leaves the current offsets and size unchanged and
            // returns false.
            if (gridAnchorImage == null || gridSizeImage.IsEmpty)
            {
                //assume valid data will be procided
                return false;
                
            }
            else
            {
                
                PointF imageCenter = new PointF((float)(_rawImageWidth / 2), (float)(_rawImageHeight / 2));
                // A second point, one grid size away from the image center, is mapped as well so
                // that the screen distance between the two mapped points gives the grid size at
                // the current zoom.
                PointF altCenter = new PointF(imageCenter.X + gridSizeImage.Width, imageCenter.Y + gridSizeImage.Height);
                PointF gridCenter = (PointF)gridAnchorImage;
                // Need valid sizes
                int waitCount = 0;
                // Waits at most 10 times 100 ms, about one second, for the screen rectangle and
                // blocks the calling thread meanwhile; if it stays empty the mapping below can
                // return null and the method returns false.
                while (_scrnRect.IsEmpty && (waitCount < 10))
                {
                    System.Threading.Thread.Sleep(100);
                    waitCount++;
                    // NOTE: if scrn rect is still empty the next calls will fail
                    // waitCount is arbitrary - though longer than a typical screen refresh
                }

                PointF? screenCenter = RawImageToScreen(imageCenter);
                PointF? screenAlt = RawImageToScreen(altCenter);
                PointF? screenGridCenter = RawImageToScreen(gridCenter);
                if (screenCenter == null || screenAlt == null || screenGridCenter == null)
                {
                    return false;
                }
                else
                {
                    PointF screenPt1 = (PointF)screenCenter;
                    PointF screenPt2 = (PointF)screenAlt;
                    PointF screenPtG = (PointF)screenGridCenter;
                    // The offsets are the screen distance from the image center to the stored grid
                    // anchor, the inverse of how GridAnchorScreen adds them back.
                    _gridOffsetXScreen = (int)Math.Round(screenPtG.X - screenPt1.X);
                    _gridOffsetYScreen = (int)Math.Round(screenPtG.Y - screenPt1.Y);

                    // If the center maps to (200, 150) and the shifted point to (240, 190), the
                    // grid size becomes 40x40 screen pixels.
                    int width = (int)Math.Round(screenPt2.X - screenPt1.X);
                    int height = (int)Math.Round(screenPt2.Y - screenPt1.Y);
                    _gridSizeScreen = new Size(width, height);
                    return true;
                }
            }

        }

        /// <summary>
        /// Maps the grid's screen anchor and its far corner back to image space. Only the
        /// horizontal distance is used, so the result is always square. For example, image x values
        /// of 10 and 35 give 25x25. Empty is returned when any mapping fails.
        /// </summary>
        public SizeF GridSizeImage 
        {
            get
            {
                Point? anchor = GridAnchorScreen;
                if (anchor == null)
                {
                    return SizeF.Empty;
                }
                else
                {
                    Point orgBox = (Point)anchor;
                    Size gridDims = GridSizeScreen;
                    Point endBox = new Point(orgBox.X + gridDims.Width, orgBox.Y + gridDims.Height);
                    PointF? startImg = ScreenToRawImage(orgBox);
                    PointF? endImg = ScreenToRawImage(endBox);
                    if (startImg == null || endImg == null)
                    {
                        return SizeF.Empty;
                    }
                    else
                    {
                        float length = (float)Math.Abs(((PointF)startImg).X - ((PointF)endImg).X);
                        return new SizeF(length, length);
                    }
                }
            }
        }

        /// <summary>
        /// The image-space point under the screen anchor, null when there is no valid image or the
        /// mapping fails; RestoreGridState accepts this value back.
        /// </summary>
        public PointF? GridAnchorImage
        {
            get
            {
                Point? anchor = GridAnchorScreen;
                if (anchor == null)
                {
                    return null;
                }
                else
                {
                    Point orgBox = (Point)anchor;
                    return ScreenToRawImage(orgBox);
                }
            }
        }
        /// <summary>
        /// While GridEditActive is true, the arrow keys move the grid one screen pixel per press in
        /// the key handler.
        /// </summary>
        public bool GridEditActive { get; set; }
        public bool GridDragActive { get; set; }

        /// <summary>
        /// The offset setters repaint, so each arrow-key nudge in the key handler redraws the grid
        /// at once.
        /// </summary>
        public int GridOffsetXScreen
        {
            get { return _gridOffsetXScreen; }
            set { _gridOffsetXScreen = value; RefreshImage(); }
        }

        public int GridOffsetYScreen
        {
            get { return _gridOffsetYScreen; }
            set { _gridOffsetYScreen = value; RefreshImage(); }
        }

        /// <summary>
        /// Adds to the current offsets instead of replacing them, for relative moves such as a drag
        /// delta.
        /// </summary>
        private void UpdateGridOffsetsScreen(int x, int y)
        {
            _gridOffsetXScreen += x;
            _gridOffsetYScreen += y;
            RefreshImage();
        }

        public void SetGridOffsetsScreen(int x, int y)
        {
            _gridOffsetXScreen = x;
            _gridOffsetYScreen = y;
            RefreshImage();
        }
        #endregion
        #region Saturation Overlay

        public bool SaturationAllowed
        {
            get { return _saturationAllowed; }
            set { _saturationAllowed = value; }
        }

        /// <summary>
        /// When saturation is not allowed the setter forces false and skips the repaint, so
        /// SaturationAllowed must be set before enabling.
        /// </summary>
        public bool SaturationEnabled
        {
            get { return _saturationEnabled; }
            set 
            {
                if (_saturationAllowed)
                {
                    _saturationEnabled = value;
                    Invalidate();
                }
                else
                {
                    _saturationEnabled = false;
                }
            }
        }

        /// <summary>
        /// Write-only; while saturation is not allowed the new bitmap is ignored and the earlier
        /// one is kept.
        /// </summary>
        public Bitmap SaturationOverlay
        {
            set
            {
                if (_saturationAllowed)
                {
                    _saturationOverlay = value;
                    Invalidate();
                }
            }
        }
        #endregion

        #region Alignment
        public bool AlignmentOverlayActive
        {
            get { return _alignOvlyActive; }
            set
            {
                _alignOvlyActive = value;
                Invalidate();
            }
        }

        /// <summary>
        /// True only when the overlay is switched on and a bitmap has been given, so the flag alone
        /// never draws anything.
        /// </summary>
        protected bool ShowAlignmentOverlay
        {
            get
            {
                return _alignOvlyActive && _alignmentOverlay != null;
            }
        }
        
        /// <summary>
        /// The value is stored as given, with no range check; every change repaints.
        /// </summary>
        public float AlignmentOverlayOpacity
        {
            get
            {
                return _alignOvlyOpacity;
            }
            set
            {
                _alignOvlyOpacity = value;
                Invalidate();
            }
        }

        public Bitmap AlignmentOverlay
        {
            get { return _alignmentOverlay; }
            set
            {
                _alignmentOverlay = value;
                Invalidate();
            }
        }
        #endregion Alignment

        #region Region

        public bool AllowRegion { 
            get
            {
                return _allowRegion;
            }
            set
            {
                _allowRegion = value;
            }
        }

        /// <summary>
        /// Records both whether region editing is on and which region set is edited, since
        /// DrawRegion and the key handler act on that set type.
        /// </summary>
        private void _annotationContainer_RegionEditChanged(object sender, bool editActive, enRegionSetType editType)
        {
            _regionEditActive = editActive;
            _regionEditType = editType;
            RefreshImage();
        }

        private void _annotationContainer_RegionChanged(object sender, enRegionSetType rsType)
        {
            Invalidate();
        }

        /// <summary>
        /// Mirrors the annotation handler. Clearing the active segment ends any segment drag or
        /// creation and releases mouse capture before the field changes.
        /// </summary>
        private void _annotationContainer_RegionActiveSegmentChanged(object sender, enRegionSetType rsType, Annotation rs)
        {
            if (rs == null)
            {
                _regionSegmentDrag = false;
                _regionSegmentCreate = false;
                _regionSegmentInitCreate = false;
                Capture = false;
            }
            _activeRegionSegment = rs;
            RefreshImage();
        }

        /// <summary>
        /// Shades the included and excluded parts of the image while region editing is on, using
        /// the region set being edited. Exclude is filled after include, so it paints over any
        /// overlap. The brushes and both regions are disposed once the container reports that the
        /// regions were computed.
        /// </summary>
        private void DrawRegion(Graphics g)
        {
            if (_annotationContainer != null &&  _regionEditActive)
            {
                Region rgInclude, rgExclude;
                if (_annotationContainer.ComputeImageRegions(_regionEditType, _rawImageWidth, _rawImageHeight, out rgInclude, out rgExclude))
                {
                    SolidBrush sbInclude = new SolidBrush(_regionIncludeColor);
                    SolidBrush sbExclude = new SolidBrush(_regionExcludeColor);
                    // Emptiness is tested against the target Graphics, so a region that falls
                    // outside the drawing surface is skipped.
                    if (!rgInclude.IsEmpty(g))
                    {
                        g.FillRegion(sbInclude, rgInclude);
                    }
                    if (!rgExclude.IsEmpty(g))
                    {
                        g.FillRegion(sbExclude, rgExclude);

                    }
                    sbInclude.Dispose();
                    sbExclude.Dispose();
                    rgInclude.Dispose();
                    rgExclude.Dispose();
                }
            }
        }
        #endregion Region

        #region Distances

        public bool AllowDistances
        {
            get
            {
                return _allowDistances;
            }
            set
            {
                _allowDistances = value;
            }
            
        }

        public bool AllowObjects
        {
            get
            {
                return _allowObjects;
            }
            set
            {
                _allowObjects = value;
            }
        }
        #endregion Distances

        #region Misc

        public bool AllowZoomPan
        {
            get
            {
                return _allowZoomPan;
            }
            set
            {
                _allowZoomPan = value;
            }
        }
        public bool AllowStereo
        {
            get
            {
                return _allowStereo;
            }
            set
            {
                _allowStereo = value;
            }
        }
        /// <summary>
        /// Draws a half-transparent rectangle, alpha 128 of 255, directly on the control surface.
        /// Because it goes through CreateGraphics, the next normal paint of that area draws over
        /// it.
        /// </summary>
        public void DebugRectangle(Rectangle rect, Color col)
        {
            Graphics g = CreateGraphics();
            SolidBrush b = new SolidBrush(Color.FromArgb(128, col));
            g.FillRectangle(b, rect);
            b.Dispose();
            g.Dispose();
        }
        #endregion Misc

        #region Distance Markers
        private void _annotationContainer_DistMarkerAdded(object sender, Annotation a)
        {
        }

        /// <summary>
        /// On deselection the drag ends, capture is released and DistanceMarkerDragAction gets an
        /// End for the previous marker. This must happen before _activeDistMarker is overwritten,
        /// or the marker being dropped would be lost.
        /// </summary>
        private void _annotationContainer_ActiveDistMarkerChanged(object sender, Annotation an)
        {
            if (an == null)
            {
                _distMarkerDrag = false;
                Capture = false;
                if (_activeDistMarker != null && DistanceMarkerDragAction != null)
                {
                    DistanceMarkerDragAction(this, _activeDistMarker, DistanceMarkerDragActionType.End);
                }
            }
            _activeDistMarker = an;
            RefreshImage();
        }

        /// <summary>
        /// Stores whether distance-marker editing is on, then refreshes the image.
        /// </summary>
        private void _annotationContainer_DistMarkersEditChanged(object sender, bool editActive)
        {
            _distMarkersEditActive = editActive;
            RefreshImage();
        }

        private void _annotationContainer_DistMarkersChanged(object sender)
        {
            RefreshImage();
        }

        /// <summary>
        /// Every distance marker is rendered by the container.
        /// </summary>
        private void DrawDistances(Graphics g, bool editActive = false)
        {
            _annotationContainer.RenderDistanceMarkers(g);
        }
        #endregion Distance Markers

        #region ZoomPanSupport

        #region User Input

        /// <summary>
        /// Arrow keys are declared input keys so KeyDown receives them instead of the form using
        /// them to move focus. The mask ignores modifier bits, so Shift or Control plus an arrow
        /// also counts.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (((keyData & Keys.Left) == Keys.Left) ||
                ((keyData & Keys.Right) == Keys.Right) ||
                ((keyData & Keys.Up) == Keys.Up) ||
                ((keyData & Keys.Down) == Keys.Down))
            {
                return true;
            }
            else
            {
                return base.IsInputKey(keyData);
            }
        }

        /// <summary>
        /// Branches run in a fixed order: Space, grid nudges, then Escape or Delete. Keys still
        /// unhandled at the end go to the container while annotation or region editing is on.
        /// </summary>
        private void ImageZoomPan_KeyDown(object sender, KeyEventArgs e)
        {
            // Space is marked handled so it is never passed on to the container.
            if (e.KeyCode == Keys.Space)
            {
                e.Handled = true;
            }
            if (GridEditActive)
            {
                if (e.KeyCode == Keys.Up)
                {
                    // Screen y grows downward, so Up lowers the offset and moves the grid up.
                    GridOffsetYScreen -= 1;
                }

                if (e.KeyCode == Keys.Down)
                {
                    GridOffsetYScreen += 1;
                }

                if (e.KeyCode == Keys.Left)
                {
                    GridOffsetXScreen -= 1;
                }

                if (e.KeyCode == Keys.Right)
                {
                    GridOffsetXScreen += 1;
                }
            }
            if (e.KeyCode == Keys.Escape)
            {
                // Leaving max-zoom mode consumes Escape completely: the method returns before the
                // annotation checks and before forwarding to the container.
                if (_maxZoomActive)
                {
                    _maxZoomActive = false;
                    SetDefaultCursor();
                    return;
                }
                else if (_annotationDrag)
                {
                    Annotation NonCompleteCreate = null;
                    PolygonAnnotation pa = _activeAnnotation as PolygonAnnotation;
                    PolylineAnnotation pa2 = _activeAnnotation as PolylineAnnotation;


                    // Escape only acts on a polygon or polyline that is still being created; other
                    // annotations being dragged are left as they are.
                    if ((pa != null && pa.Creating) || pa2 != null && pa2.Creating)
                    {
                        if (pa != null)
                        {
                            NonCompleteCreate = pa;
                            // With at least the minimum number of points, the point under the
                            // cursor is dropped. With fewer, creation continues and the user has
                            // to delete the shape.
                            if (pa.NumPoints >= pa.MinPoints)
                            {
                                pa.EscapeDragPoint();
                            }
                            // else ... user will have to delete
                        }
                        if (pa2 != null)
                        {
                            NonCompleteCreate = pa2;
                            if (pa2.NumPoints >= pa2.MinPoints)
                            {
                                pa2.EscapeDragPoint();
                            }
                            // else ... user will have to delete
                        }
                        // give the annotation a chance to save state before removal
                        if (!NonCompleteCreate.Creating)
                        {
                            // Reached only if dropping the drag point ended creation. Drag and
                            // create then stop, listeners are told creation ended, capture is
                            // released and the key is marked handled. Otherwise the key stays
                            // unhandled and may still go to the container.
                            _annotationDrag = false;
                            _annotationCreate = false;
                            if (AnnotationCreateChanged != null)
                            {
                                AnnotationCreateChanged(this, _annotationCreate);
                            }
                            Capture = false;
                            SetDefaultCursor();
                            e.Handled = true;
                        }
                        Invalidate();
                    }
                }
                // This is a separate if, not an else, so a region segment being created is also
                // checked after the annotation branch ran.
                if (_regionSegmentDrag)
                {
                    PolygonRegionSegment pa = _activeRegionSegment as PolygonRegionSegment;


                    if (pa != null && pa.Creating)
                    {
                        if (pa != null)
                        {
                            // Same rule as for annotations: with enough points the drag point is
                            // dropped, and with fewer the segment stays in creation.
                            if (pa.NumPoints >= pa.MinPoints)
                            {
                                pa.EscapeDragPoint();
                            }
                            // else ... user will have to delete
                        }

                        if (!pa.Creating)
                        {
                            _regionSegmentDrag = false;
                            _regionSegmentCreate = false;
                            if (RegionSegmentCreateChanged != null)
                            {
                                RegionSegmentCreateChanged(this, _regionSegmentCreate);
                            }
                            Capture = false;
                            SetDefaultCursor();
                            e.Handled = true;
                        }
                        Invalidate();
                    }
                }
            }
            else if (e.KeyCode == Keys.Delete)
            {
                // don't be tempted to break this up into a single if statement ... there is state involved
                if (_annotationInitCreate || _annotationCreate)
                {
                    // Delete during creation removes the unfinished annotation without asking,
                    // clears all three create and drag flags and reports creation ended.
                    _annotationCreate = false;
                    _annotationInitCreate = false;
                    _annotationDrag = false;
                    if (_activeAnnotation != null)
                    {
                        _annotationContainer.RemoveAnnotation(_activeAnnotation, true);
                    }
                    if (AnnotationCreateChanged != null)
                    {
                        AnnotationCreateChanged(this, false);
                    }
                    SetDefaultCursor();
                    e.Handled = true;
                }
                else if (_regionSegmentInitCreate || _regionSegmentCreate)
                {
                    _regionSegmentCreate = false;
                    _regionSegmentInitCreate = false;
                    _regionSegmentDrag = false;
                    if (_activeRegionSegment != null)
                    {
                        _annotationContainer.RemoveRegionSegment(_activeRegionSegment, _regionEditType, true);
                    }
                    if (RegionSegmentCreateChanged != null)
                    {
                        RegionSegmentCreateChanged(this, false);
                    }
                    SetDefaultCursor();
                    e.Handled = true;
                }
                else if (_regionEditActive) // software-only modes - no need to confirm
                {
                    // In region editing the active segment of the set being edited is removed
                    // without a prompt; with no active segment the key is left unhandled.
                    Annotation a = _annotationContainer.GetActiveRegionSegment(_regionEditType);
                    if (a != null)
                    {
                        _annotationContainer.RemoveRegionSegment(a, _regionEditType, true);
                        e.Handled = true;
                    }
                }
                else if (_activeAnnotation != null)
                {
                    // An ROI is deleted only if deletion is allowed and the ROI is unlocked, and
                    // only after the user confirms. Afterwards UpdateRoiData sends the reduced
                    // list. If deletion is not allowed the key stays unhandled and may go to the
                    // container.
                    if (_activeAnnotation.IsROI)
                    {
                        Roi r = (Roi)_activeAnnotation;
                        if (_roiCanDelete && !r.Locked) // NB: this may be a candidate of a common base class with the Roi and Annotation delete
                        {
                            string caption = Properties.Resources.RoiDeletePromptCaption;
                            if (System.Windows.Forms.MessageBox.Show(Properties.Resources.RoiDeleteSelectedPrompt, caption, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                            {
                                _annotationContainer.RemoveROI((Roi)_activeAnnotation, true);
                                UpdateRoiData();
                            }
                            e.Handled = true;

                        }
                    }
                    else
                    {
                        // Other annotations always ask before removal, and the key counts as
                        // handled even when the user answers No.
                        string caption = Properties.Resources.AnnotationDeletePromptCaption;
                        if (System.Windows.Forms.MessageBox.Show(Properties.Resources.AnnotationDeleteSelectedPrompt, caption, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            _annotationContainer.RemoveAnnotation(_activeAnnotation, true);

                        }
                        e.Handled = true;
                    }
                }
            }
            if (!e.Handled)
            {
                // Unhandled keys reach the container only while annotation or region editing is
                // on, so keys such as unmatched Delete presses are dropped otherwise.
                if (_annotationContainer.IsAnnotationEditActive || _annotationContainer.IsRegionEditActive)
                {
                    _annotationContainer.ProcessExternalKeyDown(sender, e);
                }
            }
        }

        #endregion Global Key Handler

       
        #region Zoom Pan Interface
        /// <summary>
        /// Returns the display buffer array itself, not a copy, so the caller and the control share
        /// the same bytes.
        /// </summary>
        public byte[] GetCurrentImage()
        {
            return _rawDisplayBytes;
        }
        #endregion Zoom Pan Interface

        #region Timer Support
        /// <summary>
        /// Indicates whether the update handler thread is running.
        /// </summary>
        private bool IsUpdateHandlerActive
        {
            get { return _updateHandlerActive; }
        }

        /// <summary>
        /// Interval, measured in milliseconds between update ticks.
        /// </summary>
        private int UpdateTimerInterval
        {
            get { return _updateTimerInterval; }
        }

        /// <summary>
        /// Guards the start and exit handshake between UpdateTimerStart and the end of
        /// UpdateHandler, so the cancel flag and the active flag change together.
        /// </summary>
        private readonly object _updateTimerSync = new object();

        /// <summary>
        /// Start the timer.
        /// </summary>
        private void UpdateTimerStart()
        {
            // _updateHandlerActive is set here under the lock, so a pending stop is withdrawn
            // and only one thread is started.
            lock (_updateTimerSync)
            {
                // Clearing the cancel request inside the lock also revives a thread that is just
                // leaving its loop: UpdateHandler then sees no cancel under the same lock and runs
                // again instead of exiting. A new thread is created only when none is active.
                _updateHandlerCancelRequest = false;
                if (!_updateHandlerActive)
                {
                    _updateHandlerActive = true;
                    // The interval is reset to 10 ms on every new thread, whatever it was before.
                    _updateTimerInterval = 10;
                    _updateHandlerThread = new Thread(new ThreadStart(UpdateHandler));
                    _updateHandlerThread.IsBackground = true;
                    _updateHandlerThread.Start();
                }
            }
            // Updated outside the lock on every call, including when a thread was already running.
            _lastUpdateHandlerTick = DateTime.Now;
        }

        /// <summary>
        /// Stop the timer.
        /// </summary>
        private void UpdateTimerStop()
        {
            // Only sets the flag, with no lock, no wait and no signal. The thread leaves after its
            // current tick and wait, which can take up to the interval, so ticks may still arrive
            // shortly after this returns.
            _updateHandlerCancelRequest = true;
        }

        /// <summary>
        /// Callback method when the update timer interval has expired.
        /// </summary>
        private void UpdateHandler()
        {
            // Each thread run creates its own wake-up event; WaitOne with a timeout paces the
            // ticks, and Set on the event would end a wait early.
            _updateTimerWakeUp = new AutoResetEvent(false);
            _updateHandlerActive = true;
            _lastUpdateHandlerTick = DateTime.Now;
            bool restart;
            do
            {
            while (!_updateHandlerCancelRequest)
            {
                if (!_updateHandlerCancelRequest)
                {
                    _lastUpdateHandlerTick = DateTime.Now;
                    UpdateTimer_Tick();
                    // The wait is the interval minus the time the tick took. A 3 ms tick gives a 7
                    // ms wait. A tick of 9 ms or more gives a timeout of 1 or less, so the thread
                    // sleeps 1 ms to yield instead of looping without pause.
                    int timeout = (int)(_updateTimerInterval - (DateTime.Now - _lastUpdateHandlerTick).TotalMilliseconds);
                    if (timeout > 1)
                    {
                        _updateTimerWakeUp.WaitOne(timeout);
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }
            }
            // After the loop ends, the cancel flag is checked again under the lock. If
            // UpdateTimerStart cleared it in the meantime, the outer loop restarts. Otherwise the
            // flag is reset and the thread marks itself inactive so a later start creates a new
            // thread.
            lock (_updateTimerSync)
            {
                restart = !_updateHandlerCancelRequest;
                if (!restart)
                {
                    _updateHandlerCancelRequest = false;
                    _updateHandlerActive = false;
                    _updateHandlerThread = null;
                }
            }
            } while (restart);
        }

        #endregion Timer Support

        #region Misc Annotations Utilities
        /// <summary>
        /// Returns the first annotation in container order whose screen bounds contain pt, or null
        /// when none does or the list is null. An exception from one annotation's bounds test skips
        /// only that annotation.
        /// </summary>
        protected Annotation PointInAnnotation(Point pt, Point imgPt)
        {
            List<Annotation> list = _annotationContainer.GetAnnotations();
            if (list != null)
            {
                foreach (Annotation a in list)
                {
                    try
                    {
                        if (a.Bounds != null)
                        {
                            if (a.Bounds.IsVisible(pt))
                            {
                                return a;
                            }
                        }
                    }
                    catch (Exception)
                    { }
                }
            }
            return null;
        }
        #endregion Misc Annotation Utilities

        #endregion ZoomPanSupport
    }
}
