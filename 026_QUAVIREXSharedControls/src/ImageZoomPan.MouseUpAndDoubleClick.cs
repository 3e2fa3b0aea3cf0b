/*
 * Finishes mouse gestures on the zoom/pan control: a left double-click completes a multi-point
 * polygon or polyline annotation or region segment, and a mouse-up ends an annotation,
 * distance-marker or region-segment drag. The handlers share the control's drag state with the
 * mouse-down and mouse-move handlers: the `_annotationDrag`, `_regionSegmentDrag` and
 * `_distMarkerDrag` flags, the active annotation, marker or segment, the `_origAnnotation`
 * snapshot used for undo, and mouse `Capture`. On mouse-up, screen coordinates are converted into
 * image coordinates, an undo entry is recorded when the shape differs from its snapshot, and new
 * shapes that are too small are removed. `SetDragBox` builds the drag-threshold rectangle, and
 * mouse-up clears it.
 */
using QUAVIREX.Shared.Controls.Properties;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageZoomPan : UserControl, IAnnotatable
    {
        /// <summary>
        /// Builds a rectangle centred on the mouse point that is twice the system drag size in each
        /// direction. For example, with a DragSize of 4x4 and a click at (100,50), the box starts
        /// at (96,46) and is 8x8. Mouse-up resets the box to an empty rectangle.
        /// </summary>
        private void SetDragBox(MouseEventArgs e)
        {
            Size dragSize = SystemInformation.DragSize;
            _dragBoxFromMouseDown = new Rectangle(new Point(e.X - dragSize.Width, e.Y - dragSize.Height), new Size((int)(dragSize.Width * 2), (int)(dragSize.Height * 2)));
        }

        /// <summary>
        /// Handles only the left button. It completes a polygon or polyline that is still being
        /// created once it holds at least `MinPoints` points. The annotation path passes the screen
        /// point to `FinalDragPoint`, while the region-segment path passes the converted image
        /// point.
        /// </summary>
        private void ImageZoomPan_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (_annotationDrag)
                {
                    Point pt = e.Location;
                    // Does nothing when the double-click falls outside the image, because
                    // `ScreenToRawImage` then has no value.
                    if (ScreenToRawImage(pt).HasValue)
                    {
                        Annotation activeAnnotation = null;
                        {
                            var withBlock = _activeAnnotation as PolygonAnnotation;
                            // Since `&&` binds tighter than `||`, this reads as "a polygon being
                            // created, or a polyline being created".
                            if (withBlock != null && withBlock.Creating || _activeAnnotation is PolylineAnnotation && ((PolylineAnnotation)_activeAnnotation).Creating)
                            {
                                if (withBlock != null)
                                {
                                    activeAnnotation = withBlock;
                                    // With fewer than `MinPoints` points, `FinalDragPoint` is
                                    // skipped, so the shape stays in creating mode and the drag
                                    // and create flags below remain set.
                                    if (withBlock.NumPoints >= withBlock.MinPoints)
                                        withBlock.FinalDragPoint(pt);
                                }
                                if (_activeAnnotation is PolylineAnnotation)
                                {
                                    activeAnnotation = (PolylineAnnotation)_activeAnnotation;
                                    if (((PolylineAnnotation)_activeAnnotation).NumPoints >= ((PolylineAnnotation)_activeAnnotation).MinPoints)
                                        ((PolylineAnnotation)_activeAnnotation).FinalDragPoint(pt);
                                }
                                // One of the two branches above has set `activeAnnotation`,
                                // because the condition guaranteed that a polygon or a polyline is
                                // being created. `Creating` turns false only when `FinalDragPoint`
                                // completed the shape; the drag and create modes are then cleared,
                                // listeners are told, capture is released and the cursor is
                                // restored.
                                if (activeAnnotation.Creating == false)
                                {
                                    _annotationDrag = false;
                                    _annotationCreate = false;
                                    if (AnnotationCreateChanged != null)
                                        AnnotationCreateChanged(this, _annotationCreate);
                                    Capture = false;
                                    SetDefaultCursor();
                                }
                                // Repaints even when the shape is not yet complete, so the added
                                // point is shown.
                                Invalidate();
                                return;
                            }
                        }
                    }
                }
                else if (_regionSegmentDrag)
                {
                    Point pt = e.Location;
                    // Region segments are stored in image coordinates (see `AnchorImage` on
                    // mouse-up), so the image point is used here rather than the screen point.
                    PointF? imagePt = ScreenToRawImage(pt);
                    if ((imagePt != null))
                    {
                        Annotation activeAnnotation = null;
                        var withBlock1 = _activeRegionSegment;
                        if (withBlock1 is PolygonAnnotation && ((PolygonAnnotation)withBlock1).Creating)
                        {
                            var withBlock2 = (PolygonAnnotation)_activeRegionSegment;
                            if (withBlock2 != null)
                            {
                                activeAnnotation = withBlock2;
                                if (withBlock2.NumPoints >= withBlock2.MinPoints)
                                    withBlock2.FinalDragPoint((PointF)imagePt);
                            }

                            // Same completion rule as for annotations: only when `FinalDragPoint`
                            // has ended creation are the segment drag and create modes cleared and
                            // `RegionSegmentCreateChanged` raised.
                            if (activeAnnotation.Creating == false)
                            {
                                _regionSegmentDrag = false;
                                _regionSegmentCreate = false;
                                if (RegionSegmentCreateChanged != null) RegionSegmentCreateChanged(this, _regionSegmentCreate);
                                Capture = false;
                                SetDefaultCursor();
                            }
                            Invalidate();
                        }
                    }
                }
            }
        }

        #region "Drag Functions"
        /// <summary>
        /// Handles three exclusive left-button cases in priority order: an annotation drag, then a
        /// distance-marker drag while marker editing is on, then a region-segment drag. The cursor
        /// is reset first unless segmented-object editing is active, and the drag box is cleared at
        /// the end for any button.
        /// </summary>
        private void ImageZoomPan_MouseUp(object sender, MouseEventArgs e)
        {
            if (!_segObjEditActive) SetDefaultCursor();

            if (e.Button == MouseButtons.Left)
            {
                // Any left release ends a grid drag, whichever mode is active.
                if (GridDragActive)
                {
                    GridDragActive = false;
                }

                if (_annotationDrag)
                {
                    // Mouse-down must set `_activeAnnotation` whenever it sets `_annotationDrag`;
                    // a violation is raised as an exception rather than ignored.
                    if (_activeAnnotation == null)
                        throw new Exception("ImageZoomPan_MouseUp: _annotationDrag set with _activeAnnotation = null");
                    {
                        bool newAnnotation = false;
                        var withBlock = _activeAnnotation;
                        var lineAnn = _activeAnnotation as LineAnnotation;
                        var polyAnn = _activeAnnotation as PolygonAnnotation;
                        var polylineAnn = _activeAnnotation as PolylineAnnotation;
                        var measAnn = _activeAnnotation as MeasurementAnnotation;
                        var gridAnn = _activeAnnotation as ScaledGridAnnotation;
                        var plotAnn = _activeAnnotation as PlotAnnotation;

                        // A polygon or polyline being created receives one point per click, so a
                        // mouse-up here is not the end of the gesture. Drag and capture stay on
                        // with the target cursor, and completion happens on double-click.
                        if (polyAnn != null && polyAnn.Creating || polylineAnn != null && polylineAnn.Creating)
                        {
                            Cursor = DrawingTools.TargetCursor;
                        }
                        else
                        {
                            _annotationDrag = false;
                            Capture = false;

                            // For a new shape, the centre and size are derived from the two
                            // creation corners. For example, start (10,20) and end (50,80) give
                            // anchor (30,50), width 40 and height 60.
                            if (_activeAnnotation.Creating)
                            {
                                newAnnotation = true;
                                float anchX = (withBlock.CreatePointStart.X + withBlock.CreatePointEnd.X) / 2.0f;
                                float anchY = (withBlock.CreatePointStart.Y + withBlock.CreatePointEnd.Y) / 2.0f;
                                float width = Math.Abs(withBlock.CreatePointEnd.X - withBlock.CreatePointStart.X);
                                float height = Math.Abs(withBlock.CreatePointEnd.Y - withBlock.CreatePointStart.Y);

                                if (withBlock.IsROI && withBlock.IsLargeEnough)
                                {
                                    var roi = (Roi)withBlock;
                                    // Uses the fixed ROI size from shared settings only in
                                    // angiography calculation mode when shared settings exist, and
                                    // not when acquisition ROIs are enabled but inactive. The
                                    // modal or normal fixed size is chosen by `ModalRoiStyle`,
                                    // divided by `ScreenToImageFactor` (for example, 64 with a
                                    // factor of 2 gives 32), and the ROI is marked fixed-size.
                                    if (!(_parentImageControl.AcqROIsEnabled && !_parentImageControl.AcquisitionROIsActive) && (_annotationContainer.SharedSettings != null) && (_roiCalculationMode == QUAVIREX.Common.enROICalculationMode.Angiography))
                                    {
                                        if (_annotationContainer.ModalRoiStyle)
                                        {
                                            width = _annotationContainer.SharedSettings.ModalRoiFixedWidth / ScreenToImageFactor;
                                            height = _annotationContainer.SharedSettings.ModalRoiFixedHeight / ScreenToImageFactor;
                                        }
                                        else if (!_annotationContainer.ModalRoiStyle)
                                        {
                                            width = _annotationContainer.SharedSettings.RoiFixedWidth / ScreenToImageFactor;
                                            height = _annotationContainer.SharedSettings.RoiFixedHeight / ScreenToImageFactor;
                                        }
                                        roi.FixedSize = true;
                                    }
                                    else
                                    {
                                        // Otherwise the dragged size is clamped to the ROI's
                                        // display limits. A maximum of 0 or less means no upper
                                        // cap. For example, a width of 3 with a minimum of 10
                                        // becomes 10.
                                        if (width < roi.MinimumWidthDisplay) width = roi.MinimumWidthDisplay;
                                        if (height < roi.MinimumHeightDisplay) height = roi.MinimumHeightDisplay;
                                        if ((roi.MaximumWidthDisplay > 0) && (width > roi.MaximumWidthDisplay))
                                            width = roi.MaximumWidthDisplay;
                                        if ((roi.MaximumHeightDisplay > 0) && (height > roi.MaximumHeightDisplay))
                                            height = roi.MaximumHeightDisplay;
                                    }
                                }
                                withBlock.AnchorScreen = new PointF(anchX, anchY);
                                withBlock.WidthScreen = width;
                                withBlock.HeightScreen = height;
                                // A line annotation is anchored at its start point with an
                                // explicit end point, overriding the centre anchor set just above.
                                if (lineAnn != null)
                                {
                                    lineAnn.AnchorScreen = lineAnn.CreatePointStart;
                                    lineAnn.EndPoint = lineAnn.CreatePointEnd;
                                }
                                if (measAnn != null)
                                {
                                    // A measurement takes its next point from the creation end
                                    // point. An angle measurement also needs a third point, placed
                                    // perpendicular to the first segment at offset 100, or at -100
                                    // when the first choice falls outside `_scrnRect`.
                                    measAnn.AddDragPoint(measAnn.CreatePointEnd);
                                    if (measAnn is MeasAngleAnnotation)
                                    {
                                        PointF ptPerp = DrawingMath.Perpendicular(measAnn.PointsScreen[0], measAnn.PointsScreen[1], 100f);
                                        if (!_scrnRect.Contains(ptPerp))
                                            ptPerp = DrawingMath.Perpendicular(measAnn.PointsScreen[0], measAnn.PointsScreen[1], -100f);
                                        measAnn.FinalDragPoint(ptPerp);
                                    }
                                }
                                // Creation ends here, but `AnnotationCreateChanged` is raised
                                // further down, only after the size check decides whether the
                                // shape is kept.
                                _activeAnnotation.Creating = false;
                                _annotationCreate = false;
                                // A grid recomputes its layout only when it is large enough.
                                if (gridAnn != null && gridAnn.IsLargeEnough)
                                {
                                    gridAnn.UpdateGridLayout();
                                }
                            }
                            // Runs after every completed drag, new or edited. `SizeScreen` is a
                            // corner point (the anchor plus half the width and half the height),
                            // not a size. For example, anchor (30,50) with size 40x60 gives
                            // (50,80). Both points are converted into image space.
                            _activeAnnotation.AnchorImage = ScreenToRawImage(_activeAnnotation.AnchorScreen);
                            PointF ptSize = new PointF((_activeAnnotation.AnchorScreen.X + (_activeAnnotation.WidthScreen / 2)), (_activeAnnotation.AnchorScreen.Y + (_activeAnnotation.HeightScreen / 2)));
                            _activeAnnotation.SizeScreen = ptSize;
                            _activeAnnotation.SizeImage = ScreenToRawImage(ptSize);
                            // Point arrays are rebuilt at `NumPoints` length. Polygon points that
                            // fall off the image become `PointF.Empty`, while polyline and
                            // measurement points are rounded to whole pixels and converted with
                            // `ScreenToWorld`.
                            if (polyAnn != null)
                            {
                                polyAnn.PointsImage = new PointF[polyAnn.NumPoints];
                                for (int n = 0; n < polyAnn.NumPoints; n++)
                                    polyAnn.PointsImage[n] = ScreenToRawImage(polyAnn.PointsScreen[n]) ?? PointF.Empty;
                            }
                            else if (polylineAnn != null)
                            {
                                polylineAnn.PointsImage = new PointF[polylineAnn.NumPoints];
                                for (int n = 0; n < polylineAnn.NumPoints; n++)
                                    polylineAnn.PointsImage[n] = ScreenToWorld(Point.Round(polylineAnn.PointsScreen[n]));
                            }
                            else if (measAnn != null)
                            {
                                measAnn.PointsImage = new PointF[measAnn.NumPoints];
                                for (int n = 0; n < measAnn.NumPoints; n++)
                                    measAnn.PointsImage[n] = ScreenToWorld(Point.Round(measAnn.PointsScreen[n]));
                            }


                            // Records a change only when the shape differs from its mouse-down
                            // snapshot. A negative handle means a move, handle 0 gives the generic
                            // change label, and a polygon handle means a point edit; any other
                            // handle is a resize. The undo action stores replicas of the before
                            // and after states, and the container is notified even when there is
                            // no undo manager.
                            if (!_activeAnnotation.IsReplica(_origAnnotation))
                            {
                                bool bMove = _activeAnnotation.ActiveHandle < 0;
                                bool bKeyboard = _activeAnnotation.ActiveHandle == 0;
                                bool bPointBndl = polyAnn != null && !(_activeAnnotation.ActiveHandle < 0);
                                if (_undoMgr != null)
                                {
                                    var s = Resources.UndoAction_ChangeAnnotation;
                                    if (bMove)
                                        s = Resources.UndoAction_MoveAnnotation;
                                    else if (bPointBndl)
                                        s = Resources.UndoAction_AnnotationPoints;
                                    else if (!bKeyboard)
                                        s = Resources.UndoAction_ResizeAnnotation;

                                    var objs = new object[] { _origAnnotation.Replicate(), _activeAnnotation.Replicate() };
                                    _undoMgr.Do(new ObjectAction(s, this, ObjectAction.ObjectActionType.ChangeAnnotation, objs));
                                }
                                _annotationContainer.ProcessExternalAnnotationChange();
                            }
                            // Post-processes a new shape. One that is too small is removed, as an
                            // ROI or as a plain annotation, and listeners hear that creation
                            // ended. A kept non-ROI annotation is announced, and a logo annotation
                            // also takes its image from shared settings. A kept ROI clears the
                            // other ROIs in Create mode and stops playback; a stereo ROI updates
                            // its secondary and stays active, while any other ROI is deactivated.
                            if ((newAnnotation == true) && (_activeAnnotation != null))
                            {
                                if (!_activeAnnotation.IsLargeEnough)
                                {
                                    if (_activeAnnotation.IsROI)
                                        _annotationContainer.RemoveROI((Roi)_activeAnnotation, true);
                                    else
                                        _annotationContainer.RemoveAnnotation(_activeAnnotation, true);
                                    if (AnnotationCreateChanged != null) AnnotationCreateChanged(this, _annotationCreate);
                                }
                                else if (!_activeAnnotation.IsROI)
                                {
                                    var logoAnn = _activeAnnotation as LogoAnnotation;
                                    if (logoAnn != null)
                                        logoAnn.Image = _annotationContainer.SharedSettings.LogoBmp;
                                    if (AnnotationCreateChanged != null) AnnotationCreateChanged(this, _annotationCreate);
                                }
                                else if (_activeAnnotation.IsROI)
                                {
                                    if (_roiMode == enROIMode.Create)
                                        _annotationContainer.ClearNonActiveROIs();
                                    if (_stopPlayback != null)
                                        _stopPlayback();
                                    var steroi = _activeAnnotation as StereoRoi;
                                    if (steroi != null)
                                    {
                                        steroi.UpdateSecondaryROI();
                                        if (AnnotationCreateChanged != null) AnnotationCreateChanged(this, _annotationCreate);
                                        _annotationContainer.ActivateAnnotation(_activeAnnotation);
                                        SetDefaultCursor();
                                    }
                                    else
                                        _annotationContainer.ActivateAnnotation((Annotation)null);
                                }
                            }
                            else if (_activeAnnotation != null && _activeAnnotation.IsROI)
                            {
                                var roi = (Roi)_activeAnnotation;
                                if (!roi.Creating)
                                {
                                    if (!roi.ImageRectangle.IsEmpty && roi.DistanceDetection)
                                    {
                                        var seres = SegmentedObjectManager.Instance.BestIntersection(roi.ImageRectangle);
                                        if (seres.Item1 && (seres.Item2 != null) && (seres.Item2.Name != roi.DistanceName))
                                        {
                                            DistanceInfo dist = new DistanceInfo(seres.Item2.Name, seres.Item2.Distance, roi.DistanceUnit);
                                            roi.UpdateDistanceInfo(dist);
                                            _annotationContainer.NotifyAnnotationsChanged();
                                        }
                                    }
                                }
                            }

                            // A plot annotation resizes its plot after every drag, including a
                            // move.
                            if (plotAnn != null)
                            {
                                plotAnn.AdjustPlotSize(true);
                            }
                        }
                        Invalidate();

                        // Lies outside the creating check, so it also runs while a polygon is
                        // being created. A ROI that has a primary passes its volatile flag on to
                        // the primary, and the selection is cleared.
                        if (_activeAnnotation is Roi && ((Roi)_activeAnnotation).PrimaryRoi != null)
                        {
                            if (((Roi)_activeAnnotation).Volatile)
                                ((Roi)_activeAnnotation).PrimaryRoi.Volatile = true;
                            _annotationContainer.ActivateAnnotation((Annotation)null);
                        }
                    }
                }
                else if ((_distMarkersEditActive))
                {
                    // Ends a distance-marker drag only when a marker is active and being dragged;
                    // otherwise the release is ignored.
                    if (_activeDistMarker != null && _distMarkerDrag)
                    {
                        var activeMarker = _activeDistMarker;
                        if (activeMarker == null)
                            throw new Exception("ImageZoomPan_MouseUp: _distMarkerDrag set with _activeDistMarker = null");
                        _distMarkerDrag = false;
                        Capture = false;
                        // The image-space anchor and size are reset to null when the drag ends.
                        activeMarker.AnchorImage = null;
                        activeMarker.SizeImage = null;
                        var withBlock = _activeDistMarker as CalculatedDistanceMarker;
                        if (withBlock != null)
                        {
                            // For a calculated marker, the screen size point is aligned with its
                            // end point.
                            if (withBlock.SizeScreen != withBlock.EndPoint)
                                withBlock.SizeScreen = withBlock.EndPoint;
                        }

                        // Tells listeners that the marker drag finished, after the drag state has
                        // been cleared.
                        if (DistanceMarkerDragAction != null) DistanceMarkerDragAction(this, activeMarker, DistanceMarkerDragActionType.End);
                        Invalidate();
                    }
                }
                else if (!_segObjEditActive && _regionEditActive && _activeRegionSegment != null && _regionSegmentDrag)
                {
                    bool newSegment = false;
                    var activeSegment = _activeRegionSegment;
                    if (activeSegment == null)
                        throw new Exception("ImageZoomPan_MouseUp: _regionSegmentDrag set with _activeRegionSegment = null");
                    var polyAnn = _activeRegionSegment as PolygonAnnotation;
                    // A polygon segment being created stays in the drag, as on the annotation
                    // path, and is completed on double-click.
                    if (polyAnn != null && polyAnn.Creating)
                    {
                        Cursor = DrawingTools.TargetCursor;
                    }
                    else
                    {
                        _regionSegmentDrag = false;
                        Capture = false;
                        if (_activeRegionSegment.Creating)
                        {
                            newSegment = true;
                            // Unlike annotations, the creation corners are used directly as image
                            // coordinates with no screen conversion. `SizeImage` is again the
                            // corner point: the anchor plus half the width and half the height.
                            float anchX = (activeSegment.CreatePointStart.X + activeSegment.CreatePointEnd.X) / 2.0f;
                            float anchY = (activeSegment.CreatePointStart.Y + activeSegment.CreatePointEnd.Y) / 2.0f;
                            float width = Math.Abs(activeSegment.CreatePointEnd.X - activeSegment.CreatePointStart.X);
                            float height = Math.Abs(activeSegment.CreatePointEnd.Y - activeSegment.CreatePointStart.Y);

                            activeSegment.AnchorImage = new PointF(anchX, anchY);
                            activeSegment.SizeImage = new PointF(anchX + width / 2.0f, anchY + height / 2.0f);
                            _activeRegionSegment.Creating = false;
                            _regionSegmentDrag = false;
                            Capture = false;
                            _regionSegmentCreate = false;
                            if (RegionSegmentCreateChanged != null) RegionSegmentCreateChanged(this, _regionSegmentCreate);
                        }
                        // Records undo with region-segment labels, using the same handle rules as
                        // for annotations. Unlike the annotation path, no container change
                        // notification follows.
                        if (!_activeRegionSegment.IsReplica(_origAnnotation))
                        {
                            bool bMove = _activeRegionSegment.ActiveHandle < 0;
                            bool bKeyboard = _activeRegionSegment.ActiveHandle == 0;
                            bool bPointBndl = polyAnn != null && !(_activeRegionSegment.ActiveHandle < 0);
                            if (_undoMgr != null)
                            {
                                var s = Resources.UndoAction_ChangeRegionSegment;
                                if (bMove)
                                    s = Resources.UndoAction_MoveRegionSegment;
                                else if (bPointBndl)
                                    s = Resources.UndoAction_RegionSegmentPoints;
                                else if (!bKeyboard)
                                    s = Resources.UndoAction_ResizeRegionSegment;

                                var objs = new object[] { _origAnnotation.Replicate(), _activeRegionSegment.Replicate() };
                                _undoMgr.Do(new ObjectAction(s, this, ObjectAction.ObjectActionType.ChangeAnnotation, objs));
                            }
                        }
                    }
                    // A new segment that is too small is removed from the container for the
                    // current region edit type.
                    if (newSegment)
                    {
                        if (_activeRegionSegment != null && !_activeRegionSegment.IsLargeEnough)
                        {
                            _annotationContainer.RemoveRegionSegment(_activeRegionSegment, _regionEditType, true);
                        }
                    }
                    Invalidate();
                }
            }

            // Cleared for every button, so the next drag threshold is measured only from a fresh
            // mouse-down.
            _dragBoxFromMouseDown = default(Rectangle);
        }

        #endregion
    }
}
