/*
 * Processes mouse-button presses on the zoom/pan image control and sends each one to the
 * interaction that the control's flags say is current: leaving max-zoom mode, grid editing,
 * creating or dragging annotations and region segments, editing distance markers, selecting
 * existing annotations and ROIs, and creating ROIs. The pressed point is converted once to raw
 * image coordinates and reported through ImageClicked before any mode-specific work runs. A right
 * press finishes point-by-point polygon or polyline creation when one is pending, or else opens
 * the context menu, and falls back to a zoom drag box. A left press runs through a fixed sequence
 * of blocks that set local handled flags. Later blocks and the final deactivation step read those
 * flags, so the order of the blocks decides which object takes the click. Drag flags, drag offsets
 * and mouse capture set here stay set after the handler returns, so a drag can continue in later
 * mouse events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using Emgu.CV;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls.ROIs;
using ImageAccess;
using System.Linq;
using System.ComponentModel;
using Emgu.CV.Util;
using Emgu.CV.Structure;
using Timer = System.Windows.Forms.Timer;
using System.Xml.Linq;


namespace QUAVIREX.Shared.Controls
{
    public partial class ImageZoomPan : UserControl, IAnnotatable
    {
        #region Event Handling - Mouse Events

        /// <summary>
        /// Handles every button press on the control. Control returns early for max-zoom cancel,
        /// grid editing, a completed click on a new stereo ROI, a new click-drag ROI and an
        /// unfinished stereo ROI. Every other left press ends in the deactivation step at the
        /// bottom, which drops any active distance marker, region segment or annotation that no
        /// earlier block claimed.
        /// </summary>
        private void ImageZoomPan_MouseDown(object sender, MouseEventArgs e)
        {
            // The client-area point is kept separately because ImageClicked receives both the
            // screen point and the image point.
            Point screenPt = e.Location;

            // Stored in a field as well as used here. It is null when the point does not fall on
            // the image, and in that case ImageClicked is not raised.
            _imgClickPt = this.ScreenToRawImage(screenPt);

            if (_imgClickPt.HasValue)
            {
                // Raised for every mouse button, including a press that a later branch cancels
                // with an early return.
                ImageClicked?.Invoke(this, screenPt, _imgClickPt.Value, e.Button);
            }

            // Each flag records that one kind of object took this click. The left-button
            // deactivation step at the end keeps an object active only when its flag was set.
            bool bAnnotationHandled = false;
            bool bRegionSegmentHandled = false;
            bool bDistMarkerHandled = false;

            // if this is a right-click, check if active annotation/distance marker/region segment uses PointToPoint mode
            if (e.Button == MouseButtons.Right)
            {
                // stop max zoom mode if it's active
                if (_maxZoomActive)
                {
                    // A right press while max zoom is armed only cancels the mode: no menu, no
                    // drag box and no annotation handling follow.
                    _maxZoomActive = false;

                    this.SetDefaultCursor();

                    return;
                }

                // Set when the click finishes or advances a point-by-point creation or shows the
                // menu. While it is false the press falls through to the zoom drag box.
                bool bHandled = false;

                // Hit-classified from the point before any state below changes; the result chooses
                // whether the context menu is shown.
                var clickType = ClickType(new Point(e.X, e.Y));

                // Only the legacy ContextMenu is emptied here; the menu that is actually shown is
                // _mnuRightClick, which is rebuilt further down.
                ContextMenu.MenuItems.Clear();
                // A right press cancels an armed creation that has not yet started dragging and
                // reports the change with a false value.
                if (_annotationCreate && !_annotationDrag)
                {
                    // done creating annotation
                    _annotationCreate = false;

                    AnnotationCreateChanged?.Invoke(this, _annotationCreate);

                    this.SetDefaultCursor();
                }

                // Only polygon and polyline annotations still in Creating state are finished by a
                // right press. Any other active drag leaves bHandled false, so the menu logic
                // below still runs.
                if (_annotationDrag)
                {
                    // check if the drag is for an annotation or a distance marker
                    Point pt2 = e.Location;

                    // make sure mouse is in image region
                    if (ScreenToRawImage(pt2).HasValue)
                    {
                        // The condition below makes at least one of the two casts non-null, so ann
                        // is assigned before ann.Creating is read.
                        Annotation ann = null;

                        // check if polygon annotation
                        PolygonAnnotation polygon = _activeAnnotation as PolygonAnnotation;
                        PolylineAnnotation polyline = _activeAnnotation as PolylineAnnotation;

                        if ((polygon != null && polygon.Creating) ||
                            (polyline != null && polyline.Creating))
                        {
                            if (polygon != null)
                            {
                                ann = polygon;

                                // FinalDragPoint is only called once the shape already has
                                // MinPoints points. For example, with MinPoints 3 and two points
                                // placed, the right press closes nothing and creation goes on with
                                // the next left press.
                                if (polygon.NumPoints >= polygon.MinPoints)
                                {
                                    polygon.FinalDragPoint(pt2);
                                }
                            }
                            if (polyline != null)
                            {
                                ann = polyline;

                                if (polyline.NumPoints >= polyline.MinPoints)
                                {
                                    polyline.FinalDragPoint(pt2);
                                }
                            }

                            // check if done creating
                            if (ann.Creating == false)
                            {
                                // Once the shape reports it is no longer creating, both the drag
                                // and create flags are cleared, listeners are told, and mouse
                                // capture is released so moves outside the control stop reaching
                                // it.
                                _annotationDrag = false;
                                _annotationCreate = false;
                                AnnotationCreateChanged?.Invoke(this, _annotationCreate);

                                Capture = false;

                                this.SetDefaultCursor();
                            }

                            // The control is repainted even when creation continues, so the last
                            // segment is drawn as it now stands.
                            Invalidate();

                            // Setting bHandled keeps the context menu and the zoom drag box from
                            // also reacting to this right press.
                            bAnnotationHandled = true;
                            bHandled = true;
                        }
                    }
                }
                else if (_regionSegmentDrag)
                {
                    // region segment drag
                    Point pt2 = e.Location;

                    // make sure mouse is in image region
                    if (ScreenToRawImage(pt2).HasValue)
                    {
                        // check if polygon region segment
                        PolygonRegionSegment polygon = _activeRegionSegment as PolygonRegionSegment;
                        // Region segments are given raw image coordinates, while polygon
                        // annotations above are given screen points.
                        if (polygon != null && polygon.Creating)
                        {
                            if (polygon != null)
                            {
                                if (polygon.NumPoints >= polygon.MinPoints)
                                {
                                    // The conversion cannot return null here because the enclosing
                                    // check already tested the same point.
                                    polygon.FinalDragPoint(ScreenToRawImage(pt2).Value);
                                }

                                // check if done creating
                                if (polygon.Creating == false)
                                {
                                    // Finishing a region polygon clears both region flags, raises
                                    // RegionSegmentCreateChanged with false and releases capture.
                                    _regionSegmentDrag = false;
                                    _regionSegmentCreate = false;
                                    if (RegionSegmentCreateChanged != null)
                                    {
                                        RegionSegmentCreateChanged(this, _regionSegmentCreate);
                                    }

                                    Capture = false;

                                    this.SetDefaultCursor();
                                }
                            }

                            Invalidate();

                            bRegionSegmentHandled = true;
                            bHandled = true;
                        }
                    }
                }

                // Reached when no creation took the right press; the menu is shown or a zoom drag
                // box is started.
                if (!bHandled)
                {
                    bool bShowMenu = false;

                    // handle pending image/ROI operation
                    switch (clickType)
                    {
                        // A right press on any annotation, ROI, region segment or distance marker
                        // always asks for the menu. Click types not listed leave bShowMenu false.
                        case RightClickType.Annotation:
                        case RightClickType.ROI:
                        case RightClickType.RegionSegment:
                        case RightClickType.DistMarker:
                            // always show the right-click menu
                            bShowMenu = true;
                            break;

                        // On bare image the menu is suppressed only when every option is missing:
                        // no paste handler, ROIs not hidden, no virtual sensors, no ROI array
                        // permission, max zoom either disallowed or already at full zoom, and no
                        // user callback.
                        case RightClickType.Image:
                            // show right-click menu if one of these conditions is true:
                            //  - there's a valid clipboard item to paste
                            //  - max zoom and we're not zoomed in all the way
                            //  - there's a custom context callback
                            //  - there are any ROI_related option
                            bShowMenu = !(CanPaste == null && !_annotationContainer.ROIsHidden && !_annotationContainer.VirtualSensorsPresent &&
                                !_allowRoiArray && (!_allowMaxZoom || !CanZoomIn) && _userCtxCallback == null);
                            break;
                    }

                    if (bShowMenu)
                    {
                        // The menu is rebuilt on each right press by PrepMenuRtClkFrame and is
                        // shown only if that produced items. bHandled is set either way, so an
                        // empty menu still blocks the zoom drag box.
                        _mnuRightClick.Items.Clear();
                        PrepMenuRtClkFrame();
                        if (_mnuRightClick.Items.Count > 0)
                        {
                            // ToolStrip menus are positioned in screen coordinates, so the client
                            // point is converted with PointToScreen.
                            Point pt2 = this.PointToScreen(new Point(e.X, e.Y));
                            _mnuRightClick.Show(pt2);
                        }
                        bHandled = true;
                    }

                    // A zoom drag box starts only when neither a creation step nor the menu took
                    // the press.
                    if (!bHandled)
                    {
                        // handle regular right-click behavior - drag box on this region (for zoom)
                        SetDragBox(e);
                    }
                }
            }
            else if (e.Button == MouseButtons.Left)
            {
                // While grid editing, a left press only starts a grid drag and returns. It also
                // skips the deactivation step at the end.
                if (GridEditActive)
                {
                    // grid edit mode replicated on other axis than grid control
                    GridDragActive = true;
                    return;
                }

                // stop max zoom mode if it's active
                if (_maxZoomActive)
                {
                    // A left press while max zoom is armed disarms it and zooms at the pressed
                    // point instead of selecting anything.
                    _maxZoomActive = false;

                    this.SetDefaultCursor();

                    this.DoMaxZoom(e.Location);
                    return;
                }

                // During point-by-point creation of a polygon or polyline, each left press on the
                // image adds a vertex through AddDragPoint.
                if (_annotationDrag)
                {
                    // drag anchor point to new mouse position
                    Point pt2 = e.Location;
                    if (ScreenToRawImage(pt2).HasValue)
                    {
                        Annotation ann = null;

                        // check if polygon annotation
                        PolygonAnnotation polygon = _activeAnnotation as PolygonAnnotation;
                        PolylineAnnotation polyline = _activeAnnotation as PolylineAnnotation;

                        // Other annotation types that are being dragged do nothing in this block
                        // and do not set bAnnotationHandled.
                        if ((polygon != null && polygon.Creating) ||
                            (polyline != null && polyline.Creating))
                        {
                            if (polygon != null)
                            {
                                // drag endpoint of last new line segment to new position
                                polygon.AddDragPoint(pt2);
                                ann = polygon;
                            }
                            if (polyline != null)
                            {
                                // drag endpoint of last new line segment to new position
                                polyline.AddDragPoint(pt2);
                                ann = polyline;
                            }

                            // PositionAnnotation is applied after the new vertex is added, and
                            // only then are the screen points read for drawing.
                            if (ann != null)
                            {
                                // make sure new imag point is inside the container
                                _annotationContainer.PositionAnnotation(ann);

                                // update graphic
                                PointF anchor = ann.AnchorScreen;
                                // The shape is drawn straight onto the control surface with an
                                // empty wcsPos and zero scale and rotation, instead of waiting for
                                // a full repaint.
                                float width = ann.WidthScreen;
                                float height = ann.HeightScreen;
                                PointF wcsPos = PointF.Empty;
                                float scale = 0.0f;
                                float rotation = 0.0f;
                                PointF[] points = null;
                                // check if polygon annotation
                                if (polygon != null)
                                {
                                    points = polygon.PointsScreen;
                                }
                                if (polyline != null)
                                {
                                    points = polyline.PointsScreen;
                                }
                                // The Graphics from CreateGraphics is disposed right after use
                                // because each call allocates a new one.
                                Graphics gfx = this.CreateGraphics();
                                _annotationContainer.DrawAnnotation(ann, gfx, true, anchor, width, height, wcsPos, scale, rotation, points);
                                gfx.Dispose();

                                // update offset
                                DragHandle handle = null;
                                // The drag offset is taken from the handle at index NumPoints - 1,
                                // the vertex just added, so the following drag moves that vertex.
                                if (polygon != null)
                                {
                                    handle = polygon.GetHandle(polygon.NumPoints - 1);
                                }
                                if (polyline != null)
                                {
                                    handle = polyline.GetHandle(polyline.NumPoints - 1);
                                }
                                // Offset is handle position minus mouse position, with the float
                                // truncated toward zero by the cast. For example, a handle at
                                // (105.7, 42.2) and a press at (100, 40) give (5, 2).
                                _annotationDragOffset.X = (Int32)handle.AttachPoint.X - pt2.X;
                                _annotationDragOffset.Y = (Int32)handle.AttachPoint.Y - pt2.Y;
                                bAnnotationHandled = true;
                            }
                            // If the added point completed the shape, only _annotationCreate is
                            // cleared and reported; _annotationDrag and mouse capture stay as they
                            // were.
                            if (!ann.Creating)
                            {
                                _annotationCreate = false;
                                AnnotationCreateChanged?.Invoke(this, _annotationCreate);
                            }
                        }
                    }
                }

                // An armed creation is waiting for its first point. The press must lie inside the
                // visible image rectangle and also map to a raw image point.
                if (_annotationInitCreate)
                {
                    //start new annotation at point clicked on the visible area
                    if (VisibleImageRectangle.Contains(e.Location))
                    {
                        Point pt = e.Location;
                        if (ScreenToRawImage(pt).HasValue)
                        {
                            Annotation ann = null;
                            // Each creatable type is constructed at the screen point pressed. The
                            // result is expected to start in Creating state so the following drag
                            // can size it.
                            switch (_annotationCreateType)
                            {
                                case AnnotationCreateType.Line:
                                    ann = new LineAnnotation(pt);
                                    break;
                                case AnnotationCreateType.Rectangle:
                                    ann = new RectangleAnnotation(pt);
                                    break;
                                case AnnotationCreateType.Ellipse:
                                    ann = new EllipseAnnotation(pt);
                                    break;
                                case AnnotationCreateType.Text:
                                    ann = new TextAnnotation(pt);
                                    break;
                                case AnnotationCreateType.Image:
                                    ann = new ImageAnnotation(pt);
                                    break;
                                case AnnotationCreateType.Polygon:
                                    ann = new PolygonAnnotation(pt);
                                    break;
                                case AnnotationCreateType.Polyline:
                                    ann = new PolylineAnnotation(pt);
                                    break;
                                case AnnotationCreateType.Plot:
                                    ann = new PlotAnnotation(pt);
                                    break;
                                // A stereo ROI is used when stereo is allowed and the application
                                // is not PostAcq, or is PostAcq with acquisition ROI mode on;
                                // otherwise a plain ROI with the configured size limits is used.
                                case AnnotationCreateType.ROI:
                                    if (_allowStereo && (_application != enApplication.PostAcq || (_application == enApplication.PostAcq && _acqRoiMode)))
                                    {
                                        ann = new StereoRoi(pt, _roiCalculationMode, _roiMinWidth, _roiMinHeight, _roiMaxWidth, _roiMaxHeight);
                                    }
                                    else
                                    {
                                        ann = new Roi(pt, _roiCalculationMode, _roiMinWidth, _roiMinHeight, _roiMaxWidth, _roiMaxHeight);
                                    }
                                    break;
                                case AnnotationCreateType.DateTime:
                                    ann = new DateTimeAnnotation(pt);
                                    break;
                                case AnnotationCreateType.Logo:
                                    ann = new LogoAnnotation(pt);
                                    break;
                                case AnnotationCreateType.MeasDistance:
                                    ann = new MeasDistAnnotation(pt);
                                    break;
                                case AnnotationCreateType.MeasAngle:
                                    ann = new MeasAngleAnnotation(pt);
                                    break;
                                case AnnotationCreateType.BulletList:
                                    ann = new BulletListAnnotation(pt);
                                    break;
                                case AnnotationCreateType.ZoomBox:
                                    ann = new ZoomAnnotation(pt);
                                    break;
                                case AnnotationCreateType.RoiArrayCreate:
                                    ann = new RoiArrayContainer(pt);
                                    break;
                                case AnnotationCreateType.ScaledGrid:
                                    ann = new ScaledGridAnnotation(pt);
                                    break;
                                default:
                                    // An unrecognized type leaves ann null, so nothing is added,
                                    // but the armed flag below is still cleared.
                                    MessageBox.Show($"Unrecognized AnnotationCreateType: {_annotationCreateType.ToString()}");
                                    break;
                            }

                            if (ann != null)
                            {
                                // Both checks raise an exception rather than add an object in an
                                // unexpected state.
                                if (!ann.Creating)
                                {
                                    // expecting true, but just in case
                                    throw new Exception("Click-drag annotation creation confusion");
                                }
                                // Only annotations that do not report IsROI are added in this
                                // block; those reporting IsROI raise an exception here.
                                if (ann.IsROI)
                                {
                                    throw new Exception("Click-drag ROI/annotation creation confusion");
                                }
                                else
                                {
                                    // The annotation is added to the container first and then
                                    // activated, so activation finds it among the container's
                                    // items.
                                    _annotationContainer.AddAnnotation(ann);
                                    _annotationContainer.ActivateAnnotation(ann);

                                    // draw full annotation initially
                                    PointF start = ann.CreatePointStart;
                                    PointF end = ann.CreatePointEnd;
                                    // Arrow length and width come only from line annotations.
                                    // Polygons, polylines and measurement annotations supply their
                                    // screen points; all other types draw with a null point array.
                                    float arrowLength = 0.0f;
                                    float arrowWidth = 0.0f;
                                    PointF[] points = null;
                                    LineAnnotation line = ann as LineAnnotation;
                                    if (line != null)
                                    {
                                        arrowLength = line.ArrowLength;
                                        arrowWidth = line.ArrowWidth;
                                    }
                                    PolygonAnnotation polygon = ann as PolygonAnnotation;
                                    PolylineAnnotation polyline = ann as PolylineAnnotation;
                                    MeasurementAnnotation meas = ann as MeasurementAnnotation;
                                    if (polygon != null)
                                    {
                                        points = polygon.PointsScreen;
                                    }
                                    if (polyline != null)
                                    {
                                        points = polyline.PointsScreen;
                                    }
                                    if (meas != null)
                                    {
                                        points = meas.PointsScreen;
                                    }
                                    Graphics gfx = this.CreateGraphics();
                                    // The image index falls back to 0 when no current index is
                                    // set. It is passed to drawing together with the current image
                                    // date.
                                    uint index = (uint)(_currImageIndex.HasValue ? _currImageIndex.Value : 0);
                                    _annotationContainer.DrawAnnotation(ann, gfx, index, _currImageDate, true, start, 0.0f, 0.0f, end, arrowLength, arrowWidth, points);
                                    gfx.Dispose();

                                    // update offset
                                    _annotationDragOffset.X = (Int32)ann.CreatePointEnd.X - pt.X;
                                    _annotationDragOffset.Y = (Int32)ann.CreatePointEnd.Y - pt.Y;

                                    // Setting the drag flag and mouse capture lets the press turn
                                    // straight into a sizing drag, with mouse input kept on this
                                    // control even when the pointer leaves it.
                                    bAnnotationHandled = true;
                                    _annotationDrag = true;
                                    this.Capture = true;
                                }
                            }
                            // The armed flag is cleared whether or not an annotation was made. The
                            // event reports the current _annotationCreate value, which this block
                            // leaves unchanged.
                            _annotationInitCreate = false;
                            AnnotationCreateChanged?.Invoke(this, _annotationCreate);
                        }
                    }
                }

                // Point-by-point creation of a region polygon adds each vertex in raw image
                // coordinates rather than screen coordinates.
                if (_regionSegmentDrag)
                {
                    // drag anchor point to new mouse position
                    Point pt2 = e.Location;
                    if (ScreenToRawImage(pt2).HasValue)
                    {
                        Annotation ann = null;

                        // check if polygon region segment
                        PolygonRegionSegment polygon = _activeRegionSegment as PolygonRegionSegment;

                        // Only a polygon region segment still in Creating state is extended; any
                        // other active region drag does nothing here.
                        if (polygon != null && polygon.Creating)
                        {
                            if (polygon != null)
                            {
                                polygon.AddDragPoint(ScreenToRawImage(pt2).Value);
                                ann = polygon;
                            }

                            if (ann != null)
                            {
                                // make sure new image point is inside the container
                                _annotationContainer.PositionAnnotation(ann);

                                // The offset is kept in raw image units as last vertex minus
                                // pressed point. For example, a vertex at (200.5, 80) and a raw
                                // press at (200, 79.5) give (0.5, 0.5).
                                _regionSegmentDragOffset.X = polygon.PointsImage[polygon.NumPoints - 1].X - ScreenToRawImage(pt2).Value.X;
                                _regionSegmentDragOffset.Y = polygon.PointsImage[polygon.NumPoints - 1].Y - ScreenToRawImage(pt2).Value.Y;

                                bRegionSegmentHandled = true;
                                // A full image refresh redraws the extended polygon instead of
                                // drawing it directly as the annotation path does.
                                RefreshImage();
                            }
                        }
                    }
                }

                // A new region segment starts at the raw point rounded to whole pixels, for
                // example (12.6, 7.4) becomes (13, 7).
                if (_regionSegmentInitCreate)
                {
                    //start new region segment at point clicked on the visible area
                    Point pt = e.Location;
                    if (ScreenToRawImage(pt).HasValue)
                    {
                        Annotation ann = null;
                        switch (_regionSegmentCreateType)
                        {
                            case RegionSegmentCreateType.Rectangle:
                                // Each shape receives the rounded raw image point, unlike
                                // annotations, which receive screen points.
                                ann = new RectangleRegionSegment(Point.Round(ScreenToRawImage(pt).Value));
                                break;
                            case RegionSegmentCreateType.Ellipse:
                                ann = new EllipseRegionSegment(Point.Round(ScreenToRawImage(pt).Value));
                                break;
                            case RegionSegmentCreateType.Polygon:
                                ann = new PolygonRegionSegment(Point.Round(ScreenToRawImage(pt).Value));
                                break;
                            default:
                                MessageBox.Show(string.Format("Unrecognized RegionSegmentCreateType: {0}", _regionSegmentCreateType.ToString()));
                                break;
                        }

                        // Only the default branch leaves ann null; in that case region creation is
                        // cancelled and listeners get a false value.
                        if (ann == null)
                        {
                            // new region creation was not successful
                            _regionSegmentCreate = false;
                            if (RegionSegmentCreateChanged != null)
                            {
                                RegionSegmentCreateChanged(this, _regionSegmentCreate);
                            }
                        }
                        else
                        {
                            // new region creation was successful
                            if (!ann.Creating)
                            {
                                // expecting true, but just in case
                                throw new Exception("Click-drag region segment creation confusion");
                            }
                            // The segment is registered under the current region edit type and
                            // then activated, so later edit lookups by that type find it.
                            _annotationContainer.AddRegionSegment(ann, _regionEditType);
                            _annotationContainer.ActivateRegionSegment(ann);

                            // update offset
                            _regionSegmentDragOffset.X = ann.CreatePointEnd.X - ScreenToRawImage(pt).Value.X;
                            _regionSegmentDragOffset.Y = ann.CreatePointEnd.Y - ScreenToRawImage(pt).Value.Y;

                            // The drag flag and capture turn this press into a sizing drag for the
                            // new segment, with the offset in raw image units.
                            bRegionSegmentHandled = true;
                            _regionSegmentDrag = true;
                            this.Capture = true;
                        }

                        // The armed flag is cleared in both outcomes, and the change event fires
                        // again, so a failed creation reports twice.
                        _regionSegmentInitCreate = false;
                        if (RegionSegmentCreateChanged != null)
                        {
                            RegionSegmentCreateChanged(this, _regionSegmentCreate);
                        }

                        // Invalidate queues a paint, and RefreshImage redraws the image with the
                        // new segment.
                        Invalidate();

                        RefreshImage();
                    }
                }

                // bDistMarkerHandled is still false at this point, so this block runs whenever
                // marker editing is on and at least one marker exists.
                if (!bDistMarkerHandled && _distMarkersEditActive && _annotationContainer.DistMarkersPresent())
                {
                    Point pt = new Point(e.X, e.Y);
                    if (ScreenToRawImage(e.Location).HasValue)
                    {
                        // There is no break: every marker whose bounds contain the point is
                        // activated in turn and sets up the drag, so among overlapping markers the
                        // last one in the list is left active.
                        foreach (Annotation cur in _annotationContainer.GetDistMarkers())
                        {
                            RectangleF boundsRect = RectangleF.Empty;
                            if (cur.Bounds != null)
                            {
                                using (Graphics gfx = this.CreateGraphics())
                                {
                                    cur.Bounds.GetBounds(gfx);
                                }
                            }
                            // Hit testing uses the screen point against each marker's Bounds
                            // region. A marker whose Name matches the active one is not
                            // reactivated.
                            if (cur.Bounds != null && cur.Bounds.IsVisible(pt))
                            {
                                // check if this annotation already active
                                if (_activeDistMarker == null || cur.Name != _activeDistMarker.Name)
                                {
                                    // activate this annotation
                                    _annotationContainer.ActivateDistMarker(cur);
                                }

                                // deactivate any active handle
                                cur.ActiveHandle = -1;

                                // check if mouse is within any drag handle areas
                                if (!_touchUIMode || (cur.TouchCore != null && cur.TouchCore.IsVisible(pt)))
                                {
                                    // Among handles whose active region contains the point, the
                                    // one whose attach point is nearest wins. For example, handles
                                    // at distances 4 and 2.5 select the second, and its drag
                                    // cursor is shown.
                                    float closestDist = float.MaxValue;
                                    for (Int32 loop = 0; loop < cur.GetHandleCount(); loop++)
                                    {
                                        DragHandle handle = cur.GetHandle(loop);
                                        RectangleF handleRect = RectangleF.Empty;
                                        if (handle.ActiveRegion != null)
                                        {
                                            using (Graphics gfx = this.CreateGraphics())
                                            {
                                                handle.ActiveRegion.GetBounds(gfx);
                                            }
                                        }
                                        if (handle.ActiveRegion != null && handle.ActiveRegion.IsVisible(pt))
                                        {
                                            float newDist = DrawingMath.Distance(handle.AttachPoint, pt);
                                            if (newDist < closestDist)
                                            {
                                                closestDist = newDist;
                                                cur.ActiveHandle = loop;
                                                _distMarkerDragOffset.X = (Int32)handle.AttachPoint.X - pt.X;
                                                _distMarkerDragOffset.Y = (Int32)handle.AttachPoint.Y - pt.Y;

                                                // update the mouse cursor
                                                Cursor = handle.DragCursor;
                                            }
                                        }
                                    }
                                }
                                // With no handle under the point, the offset is taken from the
                                // marker's anchor, so the drag works on the marker as a whole.
                                if (cur.ActiveHandle < 0)
                                {
                                    // the mouse did not position at a drag handle for the annotation
                                    _distMarkerDragOffset.X = (Int32)cur.AnchorScreen.X - pt.X;
                                    _distMarkerDragOffset.Y = (Int32)cur.AnchorScreen.Y - pt.Y;
                                }

                                // The drag begins with capture held, and listeners get a Start
                                // action for the marker being dragged.
                                _distMarkerDrag = true;
                                this.Capture = true;

                                DistanceMarkerDragAction?.Invoke(this, cur, DistanceMarkerDragActionType.Start);

                                // annotation has detected that the mouse is positioned over it
                                //  - this will be the first annotation that will receive interaction
                                //  - it will be indicated that it is active
                                //  - handles will be available for interaction

                                this.RefreshImage();

                                // Marking the click handled keeps the deactivation step at the end
                                // from dropping the marker just chosen.
                                bDistMarkerHandled = true;
                            }
                        }
                    }
                }

                // Selecting existing region segments is skipped while a new segment is being
                // created.
                if (_regionEditActive && !_regionSegmentCreate && _annotationContainer.RegionSegmentsPresent(_regionEditType))
                {
                    Point pt = e.Location;
                    if (ScreenToRawImage(pt).HasValue)
                    {
                        // The raw point is used for the body-drag offset below; handle hit tests
                        // and handle offsets use the screen point.
                        PointF raw = ScreenToRawImage(pt).Value;

                        List<Annotation> anns = _annotationContainer.GetRegionSegments(_regionEditType);
                        if (anns != null)
                        {
                            // active collects every segment under the point in container order.
                            // pending becomes the index in active of the last one whose handle
                            // region contains the point, because it is read before that segment is
                            // appended.
                            List<Annotation> active = new List<Annotation>();
                            int pending = -1;
                            foreach (Annotation cur in anns)
                            {
                                // first filter all regions under the cursor point
                                if (cur.Bounds != null && cur.Bounds.IsVisible(pt))
                                {
                                    for (Int32 loop = 0; loop < cur.GetHandleCount(); loop++)
                                    {
                                        DragHandle handle = cur.GetHandle(loop);
                                        if (handle.ActiveRegion != null && handle.ActiveRegion.IsVisible(pt))
                                        {
                                            pending = active.Count;
                                        }
                                    }
                                    active.Add(cur);
                                }
                            }
                            // Any hit sets bRegionSegmentHandled, so the deactivation step at the
                            // end leaves region segments alone.
                            if (active.Count > 0)
                            {
                                bRegionSegmentHandled = true;

                                // now check if there are multiple overlapping regions and the active region is among them - cycle to the next one if so
                                if (_activeRegionSegment != null && active.Count > 1 && pending < 0)
                                {
                                    // When no handle was hit and several segments overlap, a
                                    // repeated press cycles to the one after the active segment.
                                    // For example, with [A, B, C] and B active, C is chosen; with
                                    // C active, it wraps to A. If the active segment is not under
                                    // the point, the first hit is used.
                                    for (Int32 loop = 0; loop < active.Count; loop++)
                                    {
                                        if (active[loop] == _activeRegionSegment)
                                        {
                                            pending = loop + 1;
                                            if (pending < active.Count)
                                            {
                                                // cycle to next one
                                                break;
                                            }
                                            else
                                            {
                                                // cycle back to first one
                                                pending = 0;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // default to first region under cursor point if we didn't cycle to the next one
                                if (pending < 0)
                                {
                                    pending = 0;
                                }

                                // check if this annotation already active
                                Annotation cur = active[pending];
                                // Activation is skipped when the chosen segment has the same Name
                                // as the active one.
                                if (_activeRegionSegment == null || cur.Name != _activeRegionSegment.Name)
                                {
                                    // activate this annotation
                                    _annotationContainer.ActivateRegionSegment(cur);
                                }

                                // deactivate any active handle
                                cur.ActiveHandle = -1;

                                // check if mouse is within any drag handle areas
                                if (!_touchUIMode || (cur.TouchCore != null && !cur.TouchCore.IsVisible(pt)))
                                {
                                    // Handles are searched when touch mode is off, or when a
                                    // TouchCore exists and the point lies outside it; the nearest
                                    // handle attach point wins, as for markers.
                                    float closestDist = float.MaxValue;
                                    for (Int32 loop = 0; loop < cur.GetHandleCount(); loop++)
                                    {
                                        DragHandle handle = cur.GetHandle(loop);
                                        if (handle.ActiveRegion != null && handle.ActiveRegion.IsVisible(pt))
                                        {
                                            float newDist = DrawingMath.Distance(handle.AttachPoint, pt);
                                            if (newDist < closestDist)
                                            {
                                                closestDist = newDist;
                                                cur.ActiveHandle = loop;
                                                _regionSegmentDragOffset.X = handle.AttachPoint.X - pt.X;
                                                _regionSegmentDragOffset.Y = handle.AttachPoint.Y - pt.Y;

                                                // update the mouse cursor
                                                Cursor = handle.DragCursor;
                                            }
                                        }
                                    }
                                }
                                // With no handle chosen, the offset is the anchor in image
                                // coordinates minus the raw pressed point.
                                if (cur.ActiveHandle < 0)
                                {
                                    // the mouse did not position at a drag handle for the annotation
                                    _regionSegmentDragOffset.X = cur.AnchorImage.Value.X - raw.X;
                                    _regionSegmentDragOffset.Y = cur.AnchorImage.Value.Y - raw.Y;
                                }

                                // The drag starts whether a handle or the body was hit.
                                _regionSegmentDrag = true;
                                this.Capture = true;
                            }
                        }
                    }
                }

                // General selection of annotations and ROIs runs only when no edit mode is on and
                // no earlier block took the click.
                if (!_distMarkersEditActive && !_regionEditActive && !_segObjEditActive && !bAnnotationHandled && !bDistMarkerHandled && !bRegionSegmentHandled)
                {
                    Point pt = new Point(e.X, e.Y);
                    if (ScreenToRawImage(e.Location).HasValue)
                    {
                        // The combined list is searched in container order, which sets the cycling
                        // order used below.
                        List<Annotation> anns = _annotationContainer.GetAnnotationsAndROIs();
                        if (anns != null)
                        {
                            List<Annotation> active = new List<Annotation>();
                            int pending = -1;
                            foreach (Annotation cur in anns)
                            {
                                // first filter all annotations and ROIs under the cursor point
                                if (!cur.IsROI || ((_roiMode != enROIMode.Click) && !_lockROIs))
                                {
                                    // Plain annotations are always tested. ROIs are tested only
                                    // when ROI mode is not Click, ROIs are unlocked, and the
                                    // container reports the ROI as visible.
                                    if (!cur.IsROI || _annotationContainer.IsRoiVisible((Roi)cur))
                                    {
                                        // An exception while testing one item is caught and the
                                        // loop goes on to the next item.
                                        try
                                        {
                                            if (cur.Bounds != null && cur.Bounds.IsVisible(pt))
                                            {
                                                // check if fixed sized ROI
                                                if (!cur.IsROI || !((Roi)cur).FixedSize)
                                                {
                                                    // Handles of fixed-size ROIs never set pending, but
                                                    // the ROI is still added to active so it can be
                                                    // selected.
                                                    for (Int32 loop = 0; loop < cur.GetHandleCount(); loop++)
                                                    {
                                                        DragHandle handle = cur.GetHandle(loop);
                                                        if (handle.ActiveRegion != null && handle.ActiveRegion.IsVisible(pt))
                                                        {
                                                            pending = active.Count;
                                                        }
                                                    }
                                                }
                                                active.Add(cur);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }

                            if (active.Count > 0)
                            {
                                // The click counts as handled as soon as anything is under the
                                // point, even if no drag is started below.
                                bAnnotationHandled = true;

                                // now check if there are multiple overlapping annotations and the active annotation is among them - cycle to the next one if so
                                if (_activeAnnotation != null && active.Count > 1 && pending < 0)
                                {
                                    // Cycling works as for region segments: a repeated press on
                                    // overlapping items moves past the active one and wraps to the
                                    // first.
                                    for (Int32 loop = 0; loop < active.Count; loop++)
                                    {
                                        if (active[loop] == _activeAnnotation)
                                        {
                                            pending = loop + 1;
                                            if (pending < active.Count)
                                            {
                                                // cycle to next one
                                                break;
                                            }
                                            else
                                            {
                                                // cycle back to first one
                                                pending = 0;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // default to first annotation under cursor point if we didn't cycle to the next one
                                if (pending < 0)
                                {
                                    pending = 0;
                                }

                                // check if this annotation already active
                                Annotation cur = active[pending];
                                // Activation is skipped when the chosen item has the same Name as
                                // the active annotation.
                                if (_activeAnnotation == null || cur.Name != _activeAnnotation.Name)
                                {
                                    // activate this annotation
                                    _annotationContainer.ActivateAnnotation(cur);
                                }

                                // deactivate any active handle
                                cur.ActiveHandle = -1;

                                // check if mouse is within any drag handle areas
                                if (!_touchUIMode || (cur.TouchCore != null && !cur.TouchCore.IsVisible(pt)))
                                {
                                    // The nearest handle containing the point becomes active and
                                    // sets both the drag offset and the cursor.
                                    float closestDist = float.MaxValue;
                                    for (Int32 loop = 0; loop < cur.GetHandleCount(); loop++)
                                    {
                                        DragHandle handle = cur.GetHandle(loop);
                                        if (handle.ActiveRegion != null && handle.ActiveRegion.IsVisible(pt))
                                        {
                                            float newDist = DrawingMath.Distance(handle.AttachPoint, pt);
                                            if (newDist < closestDist)
                                            {
                                                closestDist = newDist;
                                                cur.ActiveHandle = loop;
                                                _annotationDragOffset.X = (Int32)handle.AttachPoint.X - pt.X;
                                                _annotationDragOffset.Y = (Int32)handle.AttachPoint.Y - pt.Y;

                                                // update the mouse cursor
                                                Cursor = handle.DragCursor;
                                            }
                                        }
                                    }
                                }
                                else if (_touchUIMode && cur is ZoomAnnotation && cur.GetHandleCount() > 0)
                                {
                                    // disable the center move handle for Zoom Box
                                    DragHandle handle = cur.GetHandle(0);
                                    // In touch mode with the point on the TouchCore (or no
                                    // TouchCore), a zoom box checks only handle 0 and makes it
                                    // active if the point is in its region.
                                    if (handle.ActiveRegion != null && handle.ActiveRegion.IsVisible(pt))
                                    {
                                        cur.ActiveHandle = 0;

                                        _annotationDragOffset.X = (Int32)handle.AttachPoint.X - pt.X;
                                        _annotationDragOffset.Y = (Int32)handle.AttachPoint.Y - pt.Y;
                                    }
                                }

                                // A press inside a zoom box's target rectangle that hits no handle
                                // selects the box without starting a drag.
                                bool moveAllowed = true;
                                if (cur.ActiveHandle < 0)
                                {
                                    ZoomAnnotation temp = cur as ZoomAnnotation;
                                    if (temp != null)
                                    {
                                        if (temp.TargetRectangleScreen.Contains(pt))
                                        {
                                            // disable the center move handle for Zoom Box
                                            moveAllowed = false;
                                        }
                                    }
                                    // the mouse did not position at a drag handle for the annotation
                                    _annotationDragOffset.X = (Int32)cur.AnchorScreen.X - pt.X;
                                    _annotationDragOffset.Y = (Int32)cur.AnchorScreen.Y - pt.Y;
                                }
                                // Any handle chosen above is cleared for fixed-size ROIs.
                                if (cur.IsROI)
                                {
                                    // check if fixed sized ROI - no dragging
                                    if (((Roi)cur).FixedSize)
                                    {
                                        cur.ActiveHandle = -1;
                                    }
                                }

                                // Drag flag and capture are set only when moving is allowed;
                                // selection has already happened either way.
                                if (moveAllowed)
                                {
                                    _annotationDrag = true;
                                    this.Capture = true;
                                }
                            }
                        }
                    }
                }


                // A new ROI is started only when ROIs are enabled, unlocked and creatable, no edit
                // mode is on, nothing took the click, no annotation is active, and left clicks are
                // not being ignored.
                if ((_roiMode != enROIMode.None) && !_lockROIs && _roiCanCreate && !_distMarkersEditActive && !_regionEditActive && !_segObjEditActive &&
                    !bAnnotationHandled && !bDistMarkerHandled && !bRegionSegmentHandled && (_activeAnnotation == null) && !IgnoreLeftClick)
                {
                    // In Click mode, one press places a complete ROI; playback is stopped first
                    // through the callback if one is set.
                    if (_roiMode == enROIMode.Click)
                    {
                        if (_stopPlayback != null)
                        {
                            _stopPlayback();
                        }
                        PointF? pt = this.ScreenToRawImage(e.Location);
                        if (pt.HasValue)
                        {
                            // The ROI is placed at the rounded raw point with the click size and
                            // fixed-size setting, and it replaces all existing ROIs.
                            Roi roi = new Roi(Point.Round(pt.Value), _sizeOnClick, _roiFixedSize);
                            _annotationContainer.ClearROIs();
                            _annotationContainer.AddROI(roi);
                            RefreshImage();

                            // update ROI data summary display
                            enResult retVal = UpdateRoiData();
                            // If the ROI data update fails, the new ROI is removed again and the
                            // update runs once more on the empty set so the summary is cleared.
                            if (retVal != enResult.Success)
                            {
                                _annotationContainer.ClearROIs();
                                RefreshImage();
                                UpdateRoiData();        // to clear it
                            }
                        }
                    }
                    else if (_roiCalculationMode == enROICalculationMode.Width_Height)
                    {
                        // In Width_Height calculation mode, a press places an ROI of preset size.
                        // Playback is stopped first if a callback is set.
                        if (_stopPlayback != null)
                        {
                            _stopPlayback();
                        }
                        // check if we're on the image
                        RectangleF range = new RectangleF(0, 0, _rawImageWidth, _rawImageHeight);
                        // The range covers the whole raw image. RectangleF.Contains excludes the
                        // right and bottom edges, so a point exactly at the image width is
                        // rejected.
                        PointF? imgPt = this.ScreenToRawImage(e.Location);
                        if (imgPt.HasValue && range.Contains(imgPt.Value) && (_annotationContainer.AddROIAllowed == true))
                        {
                            // start with assumption that we want a fixed-sized ROI
                            float width, height;
                            // The preset size comes from the modal-style settings when the
                            // container uses modal ROIs, and from the regular fixed-size settings
                            // otherwise.
                            if (_annotationContainer.ModalRoiStyle)
                            {
                                width = _annotationContainer.SharedSettings.ModalRoiFixedWidth;
                                height = _annotationContainer.SharedSettings.ModalRoiFixedHeight;
                            }
                            else
                            {
                                width = _annotationContainer.SharedSettings.RoiFixedWidth;
                                height = _annotationContainer.SharedSettings.RoiFixedHeight;
                            }

                            // myRoi stays null if the stereo image cannot be obtained or the
                            // secondary search does not succeed, which leads to the error message
                            // below.
                            Roi myRoi = null;
                            if (_allowStereo && (_application != enApplication.PostAcq || (_application == enApplication.PostAcq && _acqRoiMode)))
                            {
                                // check if we can relocate the fixed sized ROI to the same 3D location in the secondary image
                                Image<Gray, byte> img1 = null;
                                Image<Gray, byte> img2 = null;
                                Image<Gray, byte> imgWarn = null;
                                float resolution;
                                float? distance;
                                // The current stereo pair is fetched at the container's default
                                // distance. A false result skips stereo placement entirely.
                                if (_annotationContainer.GetCurrentStereoImage(_annotationContainer.DefaultDistance, _annotationContainer.DistanceUnits, true,
                                    out img1, out img2, out imgWarn, out resolution, out distance))
                                {
                                    // The pressed point becomes the centre of the primary
                                    // rectangle. For example, a press at (300, 200) with size 64 x
                                    // 48 gives a top-left of (268, 176).
                                    PointF pt = new PointF(imgPt.Value.X - (width / 2), imgPt.Value.Y - (height / 2));
                                    SizeF sz = new SizeF(width, height);
                                    RectangleF rect = new RectangleF(pt, sz);
                                    RectangleF secRect = RectangleF.Empty;
                                    // Starting from a fatal code means an exception thrown by the
                                    // search is treated as failure.
                                    enSecondaryRoiReturnCode stereoRetVal = enSecondaryRoiReturnCode.Fatal_CalculationException;
                                    try
                                    {
                                        stereoRetVal = QUAVIREX.Calculations.StereoHelperExt.GetSecondaryROI(img1, img2, rect, distance.Value, out secRect);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    if (stereoRetVal == enSecondaryRoiReturnCode.Success)
                                    {
                                        // The stereo ROI takes the primary rectangle and the
                                        // located secondary rectangle, and the primary is marked
                                        // fixed size in Width_Height mode.
                                        myRoi = new StereoRoi(pt, sz, secRect.Location, secRect.Size);
                                        myRoi.CalculationMode = enROICalculationMode.Width_Height; // primary is fixed size
                                        myRoi.FixedSize = true; // primary is fixed size
                                    }
                                }
                            }
                            else
                            {
                                // The plain ROI is placed at the rounded point, with the preset
                                // size truncated to whole pixels; 63.9 becomes 63.
                                myRoi = new Roi(Point.Round(imgPt.Value), _roiCalculationMode, (int)width, (int)height, true);
                            }

                            // In SpecifyFixedSize mode existing ROIs are cleared before the null
                            // check, so they are removed even when the new ROI could not be made.
                            if (_roiMode == enROIMode.SpecifyFixedSize)
                            {
                                _annotationContainer.ClearROIs();
                            }
                            if (myRoi == null)
                            {
                                System.Windows.Forms.MessageBox.Show(this, "Unable to create fixed size ROI", "");
                                RefreshImage();
                            }
                            else
                            {
                                if (myRoi.DistanceDetection)
                                {
                                    // find closest Distance Marker to center of ROI
                                    var result = SegmentedObjectManager.Instance.BestIntersection(myRoi.ImageRectangle);
                                    // When the segmented-object search reports a hit with an
                                    // object, that object's name and distance are used in the
                                    // container's distance units; otherwise the container's active
                                    // distance info is applied.
                                    if (result.Item1 && result.Item2 != null)
                                    {
                                        DistanceInfo distanceInfo = new DistanceInfo(result.Item2.Name, result.Item2.Distance, _annotationContainer.DistanceUnits);
                                        myRoi.UpdateDistanceInfo(distanceInfo);
                                    }
                                    else
                                    {
                                        // use default distance
                                        myRoi.UpdateDistanceInfo(_annotationContainer.GetActiveDistanceInfo());
                                    }
                                }

                                // The ROI is added, and all ROIs are rendered directly onto the
                                // control surface.
                                _annotationContainer.AddROI(myRoi);
                                Graphics gfx = this.CreateGraphics();
                                _annotationContainer.RenderROIs(gfx);
                                gfx.Dispose();

                                // A stereo ROI hands the container to its secondary ROI and is
                                // activated. Returning here also skips the deactivation step at
                                // the end, so the new ROI stays active.
                                if (myRoi is StereoRoi)
                                {
                                    // pass factory created container to Stereo ROI and activate (a parent re-rendering of this Stereo ROI will display the
                                    // secondary ROI and allow interactions)
                                    var sROI = ((StereoRoi)myRoi).SecondaryRoi;
                                    sROI.Container = _annotationContainer;  // expectation is Container is needed for settings when active secondary ROI is rendered
                                    _annotationContainer.ActivateAnnotation(myRoi);  // this should force re-render and display the secondary ROI on top of this StereoRoi
                                    return;     // skip this step - stereo ROI will do it in callback from secondary below - UpdateRoiData();
                                }

                                // update ROICalculation data
                                UpdateRoiData();

                            }
                        }
                    }
                    else
                    {
                        // click-drag or crosshKair ROI

                        // check if we can add another ROI
                        if ((_annotationContainer.AddROIAllowed == true))
                        {
                            // Click-drag and crosshair modes arm ROI creation and show the target
                            // cursor. When the point is on the image, the ROI is then created at
                            // once from this same press.
                            _annotationInitCreate = true;
                            _annotationCreate = true;
                            _annotationCreateType = AnnotationCreateType.ROI;

                            this.Cursor = DrawingTools.TargetCursor;

                            //start new ROI at point clicked
                            Point pt = e.Location;
                            // If the point is off the image, the armed flags stay set and control
                            // falls through. The next left press on the image is then handled by
                            // the armed-creation block above with the ROI type.
                            if (ScreenToRawImage(pt).HasValue)
                            {
                                // allocate and initialize new annotation
                                Annotation ann = null;

                                // check if we can support fixed-size ROIs (i.e. allow stereo ROI)
                                if (_allowStereo && (_application != enApplication.PostAcq || (_application == enApplication.PostAcq && _acqRoiMode)))
                                {
                                    ann = new StereoRoi(pt, _roiCalculationMode, _roiMinWidth, _roiMinHeight, _roiMaxWidth, _roiMaxHeight);
                                }
                                else
                                {
                                    ann = new Roi(pt, _roiCalculationMode, _roiMinWidth, _roiMinHeight, _roiMaxWidth, _roiMaxHeight);
                                }

                                if (ann == null)
                                {
                                    _annotationCreate = false;
                                }
                                else
                                {
                                    // new annotation creation was successful
                                    if (!ann.Creating)
                                    {
                                        // expecting true, but just in case
                                        throw new Exception("Click-drag ROI creation confusion");
                                    }
                                    // The new ROI is added as an ROI, not as an annotation, and
                                    // then activated.
                                    _annotationContainer.AddROI((Roi)ann);
                                    _annotationContainer.ActivateAnnotation(ann);

                                    // draw full annotation initially
                                    PointF start = ann.CreatePointStart;
                                    PointF end = ann.CreatePointEnd;
                                    float arrowLength = 0.0f;
                                    float arrowWidth = 0.0f;
                                    PointF[] points = null;
                                    Graphics gfx = this.CreateGraphics();
                                    // This drawing overload takes no image index or date, unlike
                                    // the one used for new annotations.
                                    _annotationContainer.DrawAnnotation(ann, gfx, true, start, 0.0f, 0.0f, end, arrowLength, arrowWidth, points);
                                    gfx.Dispose();

                                    // update offset
                                    _annotationDragOffset.X = (Int32)ann.CreatePointEnd.X - pt.X;
                                    _annotationDragOffset.Y = (Int32)ann.CreatePointEnd.Y - pt.Y;

                                    // The press turns straight into a sizing drag, with capture
                                    // held until it ends.
                                    bAnnotationHandled = true;
                                    _annotationDrag = true;
                                    this.Capture = true;
                                }
                                _annotationInitCreate = false;
                                // Returning keeps the deactivation step below from dropping the
                                // ROI that was just activated.
                                return;
                            }
                        }
                    }
                }
            }

            // Deactivation step: after a left press, any active object whose kind did not take the
            // click is deactivated, and an object left unfinished is removed.
            if (e.Button == MouseButtons.Left)
            {
                // A distance marker still in Creating state when deactivated is removed from the
                // container.
                if (!bDistMarkerHandled && _annotationContainer.DistMarkersPresent() && _activeDistMarker != null)
                {
                    // clicked outside current Distance Marker - deactivate it
                    var prevActive = _activeDistMarker;

                    _annotationContainer.ActivateDistMarker((Annotation)null);

                    if (prevActive.Creating)
                    {
                        // need to remove it
                        _annotationContainer.RemoveDistMarker(prevActive, true);
                    }
                }

                // The same rule applies to region segments of the current edit type.
                if (!bRegionSegmentHandled && _annotationContainer.RegionSegmentsPresent(_regionEditType) && _activeRegionSegment != null)
                {
                    // clicked outside current region segment - deactivate it
                    var prevActive = _activeRegionSegment;

                    _annotationContainer.ActivateRegionSegment((Annotation)null);

                    if (prevActive.Creating)
                    {
                        // need to remove it
                        _annotationContainer.RemoveRegionSegment(prevActive, _regionEditType, true);
                    }
                }

                // An active ROI array container is exempt and stays active when the click lands
                // elsewhere.
                if (!bAnnotationHandled && (_annotationContainer.AnnotationsPresent || _annotationContainer.ROIsPresent) &&
                    _activeAnnotation != null && !(_activeAnnotation is ROIs.RoiArrayContainer))
                {
                    // need to prevent switching annotations/ROIs until pending creation operation completes
                    Annotation ann = _activeAnnotation;
                    // A stereo ROI without a secondary ROI blocks deselection. The user is asked
                    // to finish it: Cancel removes the stereo ROI, OK keeps it, and both return
                    // without deactivating.
                    if (ann is StereoRoi)
                    {
                        StereoRoi sROI = ann as StereoRoi;
                        if (sROI.SecondaryRoi == null)
                        {
                            // still pending creation of the secondary ROI
                            if (MessageBox.Show("Please complete definition of the secondary ROI", "", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                            {
                                _annotationContainer.RemoveROI(sROI, true);
                            }
                            return;
                        }
                        else
                        {
                            // check if secondary ROI is already defined and may need recalculation
                            if (sROI.SecondaryRoi.Volatile || sROI.SecondaryRoi.CalculationNeeded)
                            {
                                // A secondary ROI that is volatile or needs calculation is made
                                // non-volatile, and the stereo ROI is flagged for recalculation.
                                sROI.SecondaryRoi.Volatile = false;  // reset to let Calc engine read it - test??
                                sROI.CalculationState = ROICalcState.RecalcNeeded; // do calculations on next repaint
                            }
                        }
                    }
                    // The active annotation is cleared before any removal, so removal acts on an
                    // object that is no longer active.
                    _annotationContainer.ActivateAnnotation((Annotation)null);  // clear any active annotation from ROIContainer

                    // An annotation or ROI that is still being created when the user clicks away
                    // is removed, through the ROI or annotation path as its IsROI flag says.
                    if (ann.Creating)
                    {
                        // need to remove it
                        if (ann.IsROI)
                        {
                            _annotationContainer.RemoveROI((Roi)ann, true);
                        }
                        else
                        {
                            _annotationContainer.RemoveAnnotation(ann, true);
                        }
                    }
                }
            }
        }
        #endregion


    }
}
