/*
 * Draws one annotation onto a GDI+ Graphics and, in the same pass, rebuilds the hit-test state the
 * container uses afterwards: the annotation's Bounds region, its TouchCore region in touch mode,
 * and its drag handles and drag lines. DrawAnnotation tries the annotation against each known
 * subtype and branches. ShapeAnnotation subtypes (rectangles, ellipses, polygons, text, images,
 * zoom, plot, ROIs, ROI arrays, scaled grids) go through layered passes: shadow, highlight, fill,
 * line, text and image, then bounds and handles. Polylines, measurements, distance markers and
 * lines each have their own branch. The caller passes screen geometry (loc, width, height, end,
 * ptLst) separately from the annotation, so edits in progress can be drawn from live values.
 * Container fields such as _touchUIMode, _showMotionVectors, _motVecScaling and _targetControl
 * steer handle sizes and ROI motion-vector output.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using QUAVIREX.Shared.Controls.ROIs;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;

namespace QUAVIREX.Shared.Controls
{
    #region Annotation Container Class

    /// <summary>
    /// Annotation container class contains a drawing operation to be applied
    /// to a graphics object.
    /// </summary>
    public partial class AnnotationContainer
    {
        #region Draw Annotation Function
        #region Draw Annotation
        /// <summary>
        /// Updates and draws an annotation.
        /// </summary>
        /// <param name="an">Annotation to update and draw.</param>
        /// <param name="grf">Graphics object onto which to draw.</param>
        /// <param name="idx">Index into running data to draw at; some annotations disregard this (e.g. balloon)</param>
        /// <param name="date">Date/time to be displayed by a date/time annotation (null if not applicable).</param>
        /// <param name="selected">True if annotation is selected.</param>
        /// <param name="loc">Current working location (first point) for the annotation.</param>
        /// <param name="width">Current width.</param>
        /// <param name="height">Current height.</param>
        /// <param name="end">Current finishing location (second point) for the annotation).</param>
        /// <param name="aLen">Length of arrowheads for line annotations.</param>
        /// <param name="aWid">Width of arrowheads for line annotations.</param>
        /// <param name="ptLst">Current points for polygon and polyline annotations.</param>
        public void DrawAnnotation(Annotation an, Graphics grf, uint idx, DateTime? date, bool selected,
            PointF loc, float width, float height, PointF end, float aLen, float aWid, PointF[] ptLst)
        {
            // The try spans the whole method and its catch swallows every exception, including the
            // one thrown deliberately for an empty point list. A failing draw therefore ends
            // silently, and the annotation keeps whatever Bounds, TouchCore and handles had been
            // assigned up to that point. A maintainer adding steps must expect partial state after
            // any throw.
            try
            {
                #region Do Not Draw If Creating And Too Small
                // If creating an annotation, don't draw unless it's big enough
                if (an.Creating && !an.IsLargeEnough)
                    return;
                #endregion

                // Setup sizes for handles according to whether or not we're using the touch UI at the moment
                if (_touchUIMode)
                {
                    // The handle sizes are chosen again on every call, so switching touch mode
                    // takes effect at the next repaint. These values only reach the handle code
                    // through _dragHandleRadius and _rotationHandleLength, which are copied from
                    // them further down when the annotation is selected.
                    _radiusDragHandle = RADIUS_DRAG_HANDLE_TOUCH;
                    _lengthRotationHandle = LENGTH_ROTATION_HANDLE_TOUCH;
                }
                else
                {
                    _radiusDragHandle = RADIUS_DRAG_HANDLE;
                    _lengthRotationHandle = LENGTH_ROTATION_HANDLE;
                }

                #region Declare Local Variables

                // Create annotation shadow and highlight point lists
                // Set initial width of line for drawing
                PointF[] ptsSp = null;
                PointF[] ptsHp = null;
                // One width is read here and shared by every width-carrying pen below, so the
                // shadow, highlight and main strokes of an annotation match. Pens created with
                // width 0 are GDI+ hairlines and draw one device pixel wide whatever this value
                // is.
                float aLineWidth = an.LineWidth;
                
                // Reset annotation bounds
                an.Bounds = null;
                // Half-width, in pixels, of the hit band built around line-like geometry (polyline
                // and measurement segments, plain lines, and polygons of two points or fewer): 4
                // with the mouse, 12 in touch mode. Bounds has just been cleared. The polyline,
                // measurement and line branches test Bounds for null before their first union, so
                // they start from an empty hit area each draw.
                float lHandleOffset = 4;

                // Place drag handle in visually offset position if using touch UI
                if (_touchUIMode)
                    lHandleOffset = 12;
                
                // Setup handle drag radius and rotation length appropriately if selected
                if (selected)
                {
                    // The handle fields change only for a selected annotation; otherwise they keep
                    // the values from the last selected draw. Every handle built below is inside
                    // an if (selected) block as well, so unselected annotations never read stale
                    // values.
                    _dragHandleRadius = _radiusDragHandle;
                    _rotationHandleLength = _lengthRotationHandle;
                }
                #endregion

                #region Enforce Minimum Points

                // Determine the annotation type
                PolygonAnnotation anPolygon = an as PolygonAnnotation;
                // Each as-cast yields null unless the annotation is of that type. anMeasAngle is
                // consulted only inside the measurement branch, so it matters only when the
                // annotation also casts to MeasurementAnnotation.
                PolylineAnnotation anPolyline = an as PolylineAnnotation;
                MeasurementAnnotation anMeasurement = an as MeasurementAnnotation;
                MeasAngleAnnotation anMeasAngle = an as MeasAngleAnnotation;

                // Enforce minimum points in polygon and polyline annotations
                if ((anPolygon != null) || (anPolyline != null) || (anMeasurement != null))
                {
                    // Make sure there's at least one point - this should always happen...
                    if (ptLst.Length == 0) throw new Exception("AnnotationContainer.DrawAnnotation: polygon, polyline or measurement annotation with empty point list");
                    
                    // Check against minimum protocol
                    if (ptLst.Length < an.MinPoints)
                    {
                        // Polyline and Polygon points must be less than min required, just draw single dot
                        // Rather than allow NaNs etc generate a fake point list of the correct length out of the end point 

                        PointF pTip;
                        PointF pEnd;
                        
                        // Both ends start at the first point, so a single-point list yields a
                        // zero-length segment rather than reading past the array. With two or more
                        // points only the first two are used. Every later point is left out of the
                        // replacement outline.
                        pTip = ptLst[0];
                        pEnd = ptLst[0];

                        if (ptLst.Length > 1)
                            pEnd = ptLst[1];

                        DrawingMath.ShortenLine(pEnd, pTip, 0.5F);
                        DrawingMath.ShortenLine(pTip, pEnd, 0.5F);

                        // The ±0.5 offsets put points half a pixel to either side of the segment,
                        // at each end. Opposite signs give opposite sides, so the result is a
                        // sliver about one pixel wide that shows as a dot or short stroke.
                        PointF lp = DrawingMath.Perpendicular(pEnd, pTip, 0.5F);
                        PointF rp = DrawingMath.Perpendicular(pEnd, pTip, -0.5F);
                        PointF lpt = DrawingMath.Perpendicular(pTip, pEnd, 0.5F);
                        PointF rpt = DrawingMath.Perpendicular(pTip, pEnd, -0.5F);

                        // The six points walk tip, one side, the far end, then back along the
                        // other side, forming a closed outline that DrawPolygon, FillPolygon and
                        // DrawLines accept. Only the local ptLst parameter is replaced; the
                        // caller's array is not touched.
                        ptLst = new PointF[] { pTip, lp, lpt, pEnd, rpt, rp };
                    }
                }
                #endregion

                #region Draw Annotation

                // Determine the annotation type
                ShapeAnnotation anShape = an as ShapeAnnotation;

                // Only draw shape annotations
                if (anShape != null)
                {
                    #region Setup Shapes

                    // Setup for appropriate annotation types
                    RectangleAnnotation anRectangle = an as RectangleAnnotation;
                    // Every subtype cast is done once here, and the boolean flags below stand in
                    // for them in all later branches. Any two flags can be true at once; for
                    // example, text and date/time are tested together.
                    EllipseAnnotation anEllipse = an as EllipseAnnotation;
                    TextAnnotation anText = an as TextAnnotation;
                    BulletListAnnotation anBulletList = an as BulletListAnnotation;
                    DateTimeAnnotation anDateTime = an as DateTimeAnnotation;
                    ImageAnnotation anImage = an as ImageAnnotation;
                    ZoomAnnotation anZoom = an as ZoomAnnotation;
                    PlotAnnotation anPlot = an as PlotAnnotation;
                    Roi anRoi = an as Roi;
                    RoiArrayContainer anRoiArrayContainer = an as RoiArrayContainer;
                    ScaledGridAnnotation anScaledGrid = an as ScaledGridAnnotation;

                    bool bRectangle = anRectangle != null;
                    bool bEllipse = anEllipse != null;
                    bool bPolygon = anPolygon != null;
                    bool bText = anText != null;
                    bool bBulletList = anBulletList != null;
                    bool bDateTime = anDateTime != null;
                    bool bImage = anImage != null;
                    bool bZoom = anZoom != null;
                    bool bPlot = anPlot != null;
                    bool bRoi = anRoi != null;
                    bool bRoiArray = anRoiArrayContainer != null;
                    // IsRegionSegment is a property of the annotation, not a type test. It only
                    // changes the rotation handle: it gets the default cursor and its circle is
                    // not painted.
                    bool bRegionSegment = an.IsRegionSegment;
                    bool bScaleGrid = anScaledGrid != null;

                    // Holds the rotation matrix once it is assigned to grf.Transform for an angled
                    // shape. The scaled grid code resets grf's transform for its vertical label
                    // and puts this matrix back afterwards. The ROI array code later reuses the
                    // variable for its own anchor matrix.
                    Matrix grfInitMtx = null;

                    // If there is no plot image, do not display Plot Annotation
                    if (bPlot)
                    {
                        // Returning here leaves an.Bounds null from the reset at the top, so a
                        // plot whose ROI is missing or hidden has no hit area and cannot be
                        // clicked until it is drawn again.
                        if ((anPlot.RegionOfInterest == null) || (anPlot.RegionOfInterest.Hidden))
                            return;
                    }

                    #endregion

                    #region Setup Shapes

                    // Draw Shapes
                    // Calculate shadow and higlight points for polygon highlight and shadow
                    if ((bPolygon) && (anPolygon.ShowShadow))
                    {
                        // Shadow copies of the polygon points are shifted down and right by
                        // ShadowOffset. Highlight copies are shifted up and left by
                        // HighlightOffset. Example: point (10,10) with shadow offset 2 and
                        // highlight offset 1 gives a shadow point (12,12) and a highlight point
                        // (9,9). The arrays are built only when the matching flag is set;
                        // otherwise they stay null.
                        ptsSp = new PointF[ptLst.Length];
                        for (int i = 0; i < ptLst.Length; i++)
                            ptsSp[i] = new PointF(ptLst[i].X + anPolygon.ShadowOffset, ptLst[i].Y + anPolygon.ShadowOffset);
                    }
                    if ((bPolygon) && (anPolygon.ShowHighlight))
                    {
                        ptsHp = new PointF[ptLst.Length];
                        for (int i = 0; i < ptLst.Length; i++)
                            ptsHp[i] = new PointF(ptLst[i].X - anPolygon.HighlightOffset, ptLst[i].Y - anPolygon.HighlightOffset);
                    }

                    #endregion

                    #region Setup Text

                    // The text, alignment and font are gathered here. For a scaled grid the font
                    // is taken from AxisFont instead of TextDisplayFont.
                    string[] txt = null;
                    TextAnnotation.TextAlign at = TextAnnotation.TextAlign.Left;
                    Font fontText = null;

                    if (bText)
                    {
                        fontText = anText.TextDisplayFont;

                        // Text of a date/time annotation comes from the displayed date/time
                        if (bDateTime)
                        {
                            // The caller's date is written into the annotation before its Lines
                            // are read, so the shown text follows the timestamp passed on each
                            // draw. A null date is passed through as given. This path is taken
                            // only when the annotation is both a text and a date/time annotation.
                            anDateTime.DisplayedDateTime = date;
                            txt = anDateTime.Lines;
                        }
                        else
                        {
                            // Strip out incomplete last line from text
                            if (anText.Lines.Length == 0 || 
                                ((anText.Lines.Length > 0) &&
                                (anText.Lines[anText.Lines.Length - 1].Length > 0)))
                            {
                                // A trailing empty line is dropped, so a caret placed after a
                                // final line break does not add a blank row. Example: {"abc", ""}
                                // becomes {"abc"}; {""} becomes an empty array; an empty Lines
                                // array is kept as it is.
                                txt = anText.Lines;
                            }
                            else
                            {
                                txt = new string[anText.Lines.Length - 1];
                                for (int i = 0; i < anText.Lines.Length - 1; i++)
                                    txt[i] = anText.Lines[i];
                            }
                        }

                        // With AutoSize on, GetSizeForText overwrites the width and height
                        // parameters through out. Every later rectangle built from width and
                        // height, including the bounds, then uses the measured text size instead
                        // of the caller's size.
                        at = anText.Align;
                        if (anText.AutoSize)
                            anText.GetSizeForText(grf, out width, out height);
                    }

                    if (bScaleGrid)
                    {
                        // The grid needs Rows, Cols and cell sizes before it can be laid out. So
                        // UpdateGridLayout runs once here if the grid reports that it is not
                        // initialized.
                        fontText = anScaledGrid.AxisFont;
                        // if annotation has not been initialized update it
                        if (!anScaledGrid.IsInitialized)
                            anScaledGrid.UpdateGridLayout(); // need to know grid size
                    }
                    #endregion

                    // Calculate end point of motion vector
                    #region Calculate Motion Vector
                    PointF rStart        = PointF.Empty;
                    // PointF.Empty, which is (0,0), is the "not set" marker for these four points
                    // in every later test. rStart and rEnd stay Empty unless the ROI has
                    // calculation results, and the tips stay Empty until an arrowhead is computed.
                    PointF rEnd          = PointF.Empty;
                    PointF rTip1         = PointF.Empty;
                    PointF rTip2         = PointF.Empty;
                    // Defaults to the frame index idx. The transmit-path code below may move it to
                    // a segment or calculation index. It is then used to pick the vector sample
                    // and is stored as LastDrawnFrame.
                    uint   motVectorIndex = 0;

                    // Stays false unless the transmit-path check below finds idx in the active
                    // segment. The grey overlay later tests only this flag and the calculation
                    // mode, so a transmit-path ROI whose results are not ready yet is also greyed
                    // out.
                    bool   bInSegment = false;

                    if (bRoi)
                    {                       
                        // Results count as available in two cases. Either this ROI is not being
                        // created and its PrimaryRoi has a finished calculation container, or this
                        // ROI's own container is finished. Only then does the ROI get a start
                        // point and, possibly, a motion vector.
                        if (((!(anRoi.Creating))
                                && (anRoi.PrimaryRoi != null)
                                && (!anRoi.PrimaryRoi.CalculationNeeded) 
                                && (anRoi.PrimaryRoi.CalculationContainer != null))
                            ||
                            (!(anRoi.CalculationNeeded)
                                && (anRoi.CalculationContainer != null)))
                        {
                            // The ROI is first placed at the caller's location, and the vector
                            // sample defaults to the current frame. Transmit-path handling may
                            // override both.
                            motVectorIndex = idx;
                            rStart = loc;

                            // The transmit-path handling needs both pixel-position arrays. Without
                            // either one, the ROI stays at loc with motVectorIndex equal to idx.
                            if ((anRoi.CalculationMode == enROICalculationMode.TRANSMITPATH) &&
                                (anRoi.CalculationContainer.TransPixX != null) &&
                                (anRoi.CalculationContainer.TransPixY != null))
                            {
                                #region TransPath Handling

                                #region TransPath - Draw Path
                                // The path is drawn only when ShowPath is set and segments exist.
                                // It is drawn before the rotation transform is applied, so it is
                                // always in plain screen coordinates.
                                if (anRoi.ShowPath && (anRoi.CalculationContainer.TransPathSegments != null))
                                {
                                    Pen pth = new Pen(anRoi.LineColor, 2);
                                    QUAVIREX.Calculations.TransPathSegment seg = anRoi.CalculationContainer.TransPathActiveSegment;
                                    if (seg != null)
                                    {
                                        List<PointF> lpth = new List<PointF>();

                                        // The loop walks the active segment's samples from
                                        // DataStartIdx to DataEndIdx, both inclusive, and maps
                                        // each image pixel position to display coordinates.
                                        for (int pth_Idx = seg.DataStartIdx; pth_Idx <= seg.DataEndIdx; pth_Idx++)
                                        {
                                            float piX = anRoi.CalculationContainer.TransPixX[pth_Idx];
                                            float piY = anRoi.CalculationContainer.TransPixY[pth_Idx];

                                            // ImageToDisplay can return null. Those samples are
                                            // skipped rather than drawn at a default position.
                                            PointF? ptlp = _targetControl.ImageToDisplay(new PointF(piX, piY));

                                            // Draw new points only
                                            if (ptlp != null)
                                            {
                                                // A point is kept only if it lies more than 0.2
                                                // display units from the last kept point, which
                                                // thins runs of samples that land on the same screen
                                                // spot. Example: (10,10) followed by (10.1,10.1) is
                                                // a distance of about 0.14, so the second point is
                                                // dropped.
                                                if (lpth.Count <= 0)
                                                    lpth.Add((PointF)ptlp);
                                                else
                                                {
                                                    // Distance is in half image pixels
                                                    if (DrawingMath.Distance((PointF)ptlp, lpth[lpth.Count - 1]) > 0.2)
                                                        lpth.Add((PointF)ptlp);
                                                }
                                            }
                                        }

                                        // Draw path of Transmit path segment
                                        if (lpth.Count >= 2)
                                            grf.DrawLines(pth, lpth.ToArray());
                                        else if (lpth.Count > 0)
                                        {
                                            // When thinning leaves a single point, DrawLines
                                            // cannot be used because it needs two. A small X is
                                            // drawn instead, spanning one pixel either way of the
                                            // rounded point.
                                            Point pth_midPt = Point.Round(lpth[0]);
                                            grf.DrawLine(pth, pth_midPt.X - 1, pth_midPt.Y - 1, pth_midPt.X + 1, pth_midPt.Y + 1);
                                            grf.DrawLine(pth, pth_midPt.X + 1, pth_midPt.Y - 1, pth_midPt.X - 1, pth_midPt.Y + 1);
                                        }

                                    }
                                    // The pen is disposed whether or not an active segment
                                    // existed.
                                    pth.Dispose();
                                }
                                #endregion

                                #region TransPath - Handled/Not-Handled Image
                                int segIdx;
                                // segIdx is filled by the container even when idx lies outside the
                                // active segment. A non-negative value is used as the substitute
                                // sample index.
                                bInSegment = anRoi.CalculationContainer.IsIndexInActiveSegment((int)idx, out segIdx);
                                // Outside the active segment the ROI is shown at a substitute
                                // sample. That is segIdx when it is 0 or more, otherwise
                                // TransCalcIdx. Example: idx 500 with segIdx 120 shows the
                                // position and vector from sample 120.
                                if (!bInSegment)
                                {
                                    // Outside the active segment use the segment index or the calculation index
                                    if (segIdx >= 0)
                                        motVectorIndex = (uint)segIdx;
                                    else
                                        motVectorIndex = (uint)anRoi.CalculationContainer.TransCalcIdx;
                                }
                                #endregion

                                #region TransPath - Update Position
                                // Region Shows Modified Position - of trans hit
                                float xTrans = anRoi.CalculationContainer.TransPixX[(int)motVectorIndex];
                                float yTrans = anRoi.CalculationContainer.TransPixY[(int)motVectorIndex];
                                
                                // The ROI is moved to the transmit hit position of the chosen
                                // sample, converted to display coordinates. If the conversion
                                // yields null, rStart keeps loc.
                                PointF? ptImage = this._targetControl.ImageToDisplay(new PointF(xTrans, yTrans));

                                if (ptImage != null)
                                    rStart = (PointF) ptImage;
                                #endregion

                                #endregion
                            }

                            #region Average Motion Vector Handling

                            // The vector requires the container-wide _showMotionVectors switch.
                            // The condition below also requires the waveform data needed by the
                            // ROI's mode or by the orientation chosen in _motVecScaling.
                            if (_showMotionVectors)
                            {
                                // Any one clause is enough. Both waveforms present, vertical mode
                                // with Y, horizontal mode with X, or X/Y data matching an X-only
                                // or Y-only orientation setting. The mode branches below do their
                                // own bounds checks before indexing.
                                if (((anRoi.CalculationContainer.WfrmX != null) &&
                                     (anRoi.CalculationContainer.WfrmY != null)) ||
                                    ((anRoi.CalculationMode == enROICalculationMode.VERTVECTOR) &&
                                    (anRoi.CalculationContainer.WfrmY != null)) ||
                                    ((anRoi.CalculationMode == enROICalculationMode.HORZVECTOR) &&
                                    (anRoi.CalculationContainer.WfrmX != null)) ||
                                    ((anRoi.CalculationContainer.WfrmX != null) && (_motVecScaling.VectorIncludedOrientation == enMotionVectorOrientation.X)) ||
                                    ((anRoi.CalculationContainer.WfrmY != null) && (_motVecScaling.VectorIncludedOrientation == enMotionVectorOrientation.Y))
                                   )
                                {
                                    // One scale factor converts waveform units into display pixels
                                    // for every mode below.
                                    float factor = MotionVectorScaleFactor;

                                    if (anRoi.CalculationMode == enROICalculationMode.TRANSMITPATH)
                                    {
                                        #region TransPath Handling
                                        QUAVIREX.Calculations.TransPathSegment motSeg = anRoi.CalculationContainer.TransPathActiveSegment;

                                        // Only a sample inside the active segment's path range,
                                        // PathStartIdx to PathEndIdx inclusive, produces a vector.
                                        // Outside that range rEnd stays Empty and no vector or
                                        // arrowhead is drawn.
                                        if ((motSeg != null) &&
                                            (motVectorIndex >= motSeg.PathStartIdx) &&
                                            (motVectorIndex <= motSeg.PathEndIdx))
                                        {
                                            // Offset of the sample within the segment.
                                            // Displacement mode indexes WfrmX/WfrmY with this
                                            // offset, while velocity mode indexes
                                            // TransWfrmX/TransWfrmY with the absolute
                                            // motVectorIndex. Example: PathStartIdx 100 and
                                            // motVectorIndex 105 give offset 5.
                                            uint pathVectorIndex = (uint)(motVectorIndex - motSeg.PathStartIdx);

                                            float tx; // velocity vector x component
                                            float ty; // velocity vector y component

                                            // Velocity is the difference between this sample and
                                            // the previous one. At the first sample of the segment
                                            // there is no previous sample, so the vector is zero.
                                            if (_motVecScaling.VectorUnits == enAmplitudeUnits.VELOCITY)   //ROI MVV //velocity units
                                            {
                                                if (pathVectorIndex == 0)
                                                {
                                                    tx = 0;
                                                    ty = 0;
                                                }
                                                else
                                                {
                                                    // The orientation setting zeroes the component that
                                                    // is not wanted. BOTH keeps both, X keeps only tx,
                                                    // and anything else is treated as Y.
                                                    if (_motVecScaling.VectorIncludedOrientation == enMotionVectorOrientation.BOTH)
                                                    {
                                                        tx = anRoi.CalculationContainer.TransWfrmX[motVectorIndex] -
                                                                anRoi.CalculationContainer.TransWfrmX[motVectorIndex - 1];
                                                        ty = anRoi.CalculationContainer.TransWfrmY[motVectorIndex] -
                                                                anRoi.CalculationContainer.TransWfrmY[motVectorIndex - 1];
                                                    }
                                                    else if (_motVecScaling.VectorIncludedOrientation == enMotionVectorOrientation.X)
                                                    {
                                                        tx = anRoi.CalculationContainer.TransWfrmX[motVectorIndex] -
                                                                anRoi.CalculationContainer.TransWfrmX[motVectorIndex - 1];
                                                        ty = 0;
                                                    }
                                                    else //Y
                                                    {
                                                        tx = 0;
                                                        ty = anRoi.CalculationContainer.TransWfrmY[motVectorIndex] -
                                                                anRoi.CalculationContainer.TransWfrmY[motVectorIndex - 1];
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // displacment
                                                if (_motVecScaling.VectorIncludedOrientation == enMotionVectorOrientation.BOTH)
                                                {
                                                    tx = anRoi.CalculationContainer.WfrmX[pathVectorIndex];
                                                    ty = anRoi.CalculationContainer.WfrmY[pathVectorIndex];
                                                }
                                                else if (_motVecScaling.VectorIncludedOrientation == enMotionVectorOrientation.X)
                                                {
                                                    tx = anRoi.CalculationContainer.WfrmX[pathVectorIndex];
                                                    ty = 0;
                                                }
                                                else //Y
                                                {
                                                    tx = 0;
                                                    ty = anRoi.CalculationContainer.WfrmY[pathVectorIndex];
                                                }
                                            }

                                            // Y is subtracted because screen Y grows downward, so
                                            // a positive ty points up on screen. Example: rStart
                                            // (50,50), tx 2, ty 3 and factor 4 give rEnd (58,38).
                                            rEnd = new PointF(rStart.X + (tx * factor), rStart.Y - (ty * factor));
                                        }
                                        #endregion
                                    }
                                    else if(anRoi.CalculationMode == enROICalculationMode.VERTVECTOR)
                                    {
                                        #region Vertical Vector
                                        // The error flag is read at idx, while the waveform is
                                        // read at motVectorIndex after a length check. An
                                        // orientation set to X suppresses the vertical vector
                                        // entirely.
                                        if (!anRoi.CalculationContainer.Errors[idx] &&
                                            (anRoi.CalculationContainer.WfrmY.Length > motVectorIndex) &&
                                            (_motVecScaling.VectorIncludedOrientation != enMotionVectorOrientation.X))
                                        {
                                            // A vertical vector has no X component, so mmTx stays
                                            // 0 and only Y is scaled.
                                            float mmTx = 0;
                                            float mmTy; //velocity units

                                            if (_motVecScaling.VectorUnits == enAmplitudeUnits.VELOCITY)   //ROI MVV
                                            {
                                                // At sample 0 there is no previous sample for the
                                                // difference, so the velocity is zero.
                                                if (motVectorIndex == 0)
                                                    mmTy = 0;
                                                else
                                                    mmTy = anRoi.CalculationContainer.WfrmY[motVectorIndex] -
                                                            anRoi.CalculationContainer.WfrmY[motVectorIndex - 1];
                                            }
                                            else //dispacement
                                            {
                                                mmTy = anRoi.CalculationContainer.WfrmY[motVectorIndex];
                                            }


                                            // Same screen-Y flip as the other modes: positive
                                            // waveform values point the vector upward.
                                            rEnd = new PointF(rStart.X + (mmTx * factor), rStart.Y - (mmTy * factor));
                                        }
                                        #endregion
                                    }
                                    else if (anRoi.CalculationMode == enROICalculationMode.HORZVECTOR)
                                    {
                                        #region Horizontal Vector
                                        // Horizontal Vector
                                        if(! anRoi.CalculationContainer.Errors[idx] && 
                                            (anRoi.CalculationContainer.WfrmX.Length > motVectorIndex) &&
                                            (_motVecScaling.VectorIncludedOrientation != enMotionVectorOrientation.Y))
                                        {
                                            // Mirror of the vertical case. mmTy stays 0, and an
                                            // orientation set to Y suppresses the horizontal
                                            // vector.
                                            float mmTy = 0;
                                            float mmTx; //velocity units

                                            if (_motVecScaling.VectorUnits == enAmplitudeUnits.VELOCITY)   //ROI MVV
                                            {
                                                if (motVectorIndex == 0)
                                                    mmTx = 0;
                                                else
                                                    mmTx = anRoi.CalculationContainer.WfrmX[motVectorIndex] -
                                                            anRoi.CalculationContainer.WfrmX[motVectorIndex - 1];
                                            }
                                            else //dispacement
                                            {
                                                mmTx = anRoi.CalculationContainer.WfrmX[motVectorIndex];
                                            }

                                            rEnd = new PointF(rStart.X + (mmTx * factor), rStart.Y - (mmTy * factor));
                                        }
                                        #endregion
                                    }
                                    else //Diagonal 
                                    {
                                        #region All Other Diagonals

                                        // For the remaining modes no vector is estimated at a
                                        // frame flagged as an error.
                                        if (!anRoi.CalculationContainer.Errors[idx])
                                        {
                                            // The length test passes if either waveform covers the
                                            // sample. Velocity at sample 0 is zero, as in the
                                            // other modes. Orientation BOTH, X and Y selects which
                                            // components are read.
                                            if (((anRoi.CalculationContainer.WfrmX != null) &&
                                                (anRoi.CalculationContainer.WfrmX.Length > motVectorIndex)) ||
                                                ((anRoi.CalculationContainer.WfrmY != null) &&
                                                (anRoi.CalculationContainer.WfrmY.Length > motVectorIndex)))
                                            {
                                                float mmTx;
                                                float mmTy;

                                                if (_motVecScaling.VectorUnits == enAmplitudeUnits.VELOCITY)   //ROI MVV
                                                {
                                                    //velocity units
                                                    if (motVectorIndex == 0)
                                                    {
                                                        mmTx = 0;
                                                        mmTy = 0;
                                                    }
                                                    else
                                                    {
                                                        if (_motVecScaling.VectorIncludedOrientation == enMotionVectorOrientation.BOTH)
                                                        {
                                                            mmTx = anRoi.CalculationContainer.WfrmX[motVectorIndex] -
                                                                    anRoi.CalculationContainer.WfrmX[motVectorIndex - 1];
                                                            mmTy = anRoi.CalculationContainer.WfrmY[motVectorIndex] -
                                                                    anRoi.CalculationContainer.WfrmY[motVectorIndex - 1];
                                                        }
                                                        else if (_motVecScaling.VectorIncludedOrientation == enMotionVectorOrientation.X)
                                                        {
                                                            mmTx = anRoi.CalculationContainer.WfrmX[motVectorIndex] -
                                                                    anRoi.CalculationContainer.WfrmX[motVectorIndex - 1];
                                                            mmTy = 0;
                                                        }
                                                        else //Y
                                                        {
                                                            mmTx = 0;
                                                            mmTy = anRoi.CalculationContainer.WfrmY[motVectorIndex] -
                                                                    anRoi.CalculationContainer.WfrmY[motVectorIndex - 1];
                                                        }
                                                    }
                                                }
                                                else //dispacement
                                                {
                                                    if (_motVecScaling.VectorIncludedOrientation == enMotionVectorOrientation.BOTH)
                                                    {
                                                        mmTx = anRoi.CalculationContainer.WfrmX[motVectorIndex];
                                                        mmTy = anRoi.CalculationContainer.WfrmY[motVectorIndex];
                                                    }
                                                    else if (_motVecScaling.VectorIncludedOrientation == enMotionVectorOrientation.X)
                                                    {
                                                        mmTx = anRoi.CalculationContainer.WfrmX[motVectorIndex];
                                                        mmTy = 0;
                                                    }
                                                    else //Y
                                                    {
                                                        mmTx = 0;
                                                        mmTy = anRoi.CalculationContainer.WfrmY[motVectorIndex];
                                                    }
                                                }

                                                // Screen-Y flip as above: rStart plus the scaled X
                                                // component, minus the scaled Y component.
                                                rEnd = new PointF(rStart.X + (mmTx * factor), rStart.Y - (mmTy * factor));
                                            }
                                        }   // Only do estimates if no errors
                                        #endregion
                                    }

                                    // An arrowhead is computed only when some mode produced an end
                                    // point. Otherwise the tips stay Empty and the line pass draws
                                    // no barbs.
                                    if (rEnd != PointF.Empty)
                                    {
                                        // Calculates the two tips of the arrow head for the motion vector
                                        PointF slide = DrawingMath.ShortenLine(rStart, rEnd, anRoi.ArrowLength);
                                        // The tips are perpendicular offsets of minus and plus
                                        // half the ROI's ArrowWidth from the point
                                        // DrawingMath.ShortenLine returns for the vector with
                                        // ArrowLength. Example: ArrowWidth 6 puts each barb 3
                                        // pixels to one side.
                                        rTip1 = DrawingMath.Perpendicular(rEnd, slide, -anRoi.ArrowWidth / 2);
                                        rTip2 = DrawingMath.Perpendicular(rEnd, slide, anRoi.ArrowWidth / 2);
                                    }
                                }
                            }
                            #endregion

                        }
                    }
                    #endregion

                    #region Setup Drawing Parameters

                    // Create drawing rectangle
                    RectangleF rct1 = RectangleF.Empty;

                    // Circle drawn at the start of the motion vector
                    RectangleF eCirc = RectangleF.Empty;

                    // A ROI with results is centered on its computed start point. Otherwise the
                    // shape is centered on loc, except that a placed grid keeps its stored
                    // ScreenRectangle. Example: rStart (100,80), width 20 and height 10 give
                    // (90,75,20,10), and eCirc is a MV_CIRC_SIZE square centered on (100,80).
                    if (rStart != PointF.Empty)
                    {
                        rct1 = new RectangleF(
                                                rStart.X - width / 2,
                                                rStart.Y - height / 2,
                                                width,
                                                height);

                        eCirc = new RectangleF(
                                                rStart.X - Roi.MV_CIRC_SIZE / 2,
                                                rStart.Y - Roi.MV_CIRC_SIZE / 2,
                                                Roi.MV_CIRC_SIZE,
                                                Roi.MV_CIRC_SIZE);
                    }
                    else
                    {
                        // If this is a grid just show it, only update location when creating
                        if (bScaleGrid && !anScaledGrid.Creating)
                            rct1 = anScaledGrid.ScreenRectangle;
                        else
                            rct1 = new RectangleF(
                                                    loc.X - width / 2,
                                                    loc.Y - height / 2,
                                                    width,
                                                    height);                        
                    }

                    // Work with image drawing rectangle as well
                    RectangleF rctImage = rct1;

                    // Create zoom rectangle
                    RectangleF rctZoomRect = RectangleF.Empty;

                    // rct1 was copied into rctImage before this point, so rctImage keeps screen
                    // coordinates after rct1 is replaced for rotated drawing. Bounds and handles
                    // use rctImage. The zoom target rectangle is set up lazily the first time it
                    // is needed, and stays Empty while the zoom is being created.
                    if (bZoom && !anZoom.Creating)
                    {
                        if (!anZoom.IsTargetRectangleValid)
                            anZoom.InitTargetRectangle();

                        rctZoomRect = anZoom.TargetRectangleScreen;
                    }

                    // Calculate ID string and header rectangle if applicable
                    Rectangle? rctHdr = null;
                    // Null means no name label (rctHdr) or no data label (rctDat). Every later
                    // header and data drawing tests these before use.
                    Rectangle? rctDat = null;
                    Font fontHdr = null;
                    string strData = string.Empty;

                    // Labels are laid out only for ROIs without a PrimaryRoi, and only when shared
                    // settings are available to supply the font.
                    if (
                         ((anRoi != null) && (anRoi.PrimaryRoi == null))
                         && 
                         (_appSettingsShared != null)
                       )
                    {
                        // The full image's screen rectangle is the area labels are kept inside.
                        Rectangle r = _targetControl.FullImageScreenRectangle;

                        fontHdr = _appSettingsShared.GetRoiNameFont();

                        if ((bRoi) && (ShowRoiNames) && (anRoi.DisplayName != null) && (anRoi.DisplayName.Length > 0))
                        {
                            // TextRenderer measures in whole pixels, which matches the
                            // TextRenderer.DrawText calls that render these labels.
                            Size idStringSize = TextRenderer.MeasureText(grf, anRoi.DisplayName, fontHdr);

                            // Half the text height, rounded, is the gap left between a label and
                            // the ROI rectangle.
                            int offset = (int)Math.Round(idStringSize.Height / 2.0F);

                            // The first choice is centered horizontally above the ROI, with the
                            // gap. Example: rct1 from x 90 to 110 and top 75, label 40×14: offset
                            // 7, x = 100 − 20 = 80, y = 75 − 7 − 14 = 54.
                            int xIdString = (int)Math.Round((rct1.Left + rct1.Right) / 2.0F - idStringSize.Width / 2.0F);
                            int yIdString = (int)Math.Round((rct1.Top - offset - idStringSize.Height));

                            rctHdr = new Rectangle(xIdString, yIdString, idStringSize.Width, idStringSize.Height);

                            //First try to place above
                            if (rctHdr.Value.Top < r.Top)
                            {
                                //Try to the left instead...
                                xIdString = (int)Math.Round(rct1.Left - offset - idStringSize.Width);
                                
                                //Try to the right if off the screen...
                                if (xIdString < r.Left)
                                    xIdString = (int)Math.Round(rct1.Right + offset);

                                // When the label would stick out above the image, it moves beside
                                // the ROI at its vertical center: to the left, or to the right if
                                // the left position starts before the image's left edge.
                                yIdString = (int)Math.Round((rct1.Top + rct1.Bottom) / 2.0F - idStringSize.Height / 2.0F);

                                // Only one of the placement fixes is applied per label. The
                                // above-the-image case takes priority over the left and right
                                // clamps.
                                rctHdr = new Rectangle(xIdString, yIdString, idStringSize.Width, idStringSize.Height);
                            }
                            else if (rctHdr.Value.Left < r.Left)
                            {
                                //Off left side, move right...
                                rctHdr = new Rectangle(r.Left, yIdString, idStringSize.Width, idStringSize.Height);
                            }
                            else if (rctHdr.Value.Right > r.Right)
                            {
                                //Off right side, move left...
                                rctHdr = new Rectangle(r.Right - idStringSize.Width, yIdString, idStringSize.Width, idStringSize.Height);
                            }
                        }

                        if ((bRoi) && (ShowRoiData) && (_appSettingsShared != null))
                        {
                            // The data text comes from the ROI in the format chosen by the shared
                            // settings. Null or empty text produces no data label.
                            strData = anRoi.GetDisplayData(_appSettingsShared.ShowRoiDataType);

                            if ((strData != null) && (strData.Length > 0))
                            {
                                Size dataStringSize = TextRenderer.MeasureText(grf, strData, fontHdr);

                                int offset = (int)Math.Round(dataStringSize.Height / 2.0F);
                                // The data label is centered horizontally below the ROI. Its top
                                // sits half a text height under the ROI's bottom edge.
                                int xDataString = (int)Math.Round((rct1.Left + rct1.Right) / 2.0F - dataStringSize.Width / 2.0F);
                                int yDataString = (int)Math.Round(rct1.Bottom + dataStringSize.Height / 2.0F);

                                rctDat = new Rectangle(xDataString, yDataString, dataStringSize.Width, dataStringSize.Height);

                                //First try to place below
                                if (rctDat.Value.Bottom > r.Bottom)
                                {                               
                                    //Try to the left instead...
                                    xDataString = (int)Math.Round(rct1.Left - offset - dataStringSize.Width);

                                    //Try to the right if off the screen...
                                    if (xDataString < r.Left)
                                        xDataString = (int)Math.Round(rct1.Right + offset);

                                    // When the label would extend past the image bottom, it moves
                                    // beside the ROI at its vertical center, with the same
                                    // left-then-right rule as the name label.
                                    yDataString = (int)Math.Round((rct1.Top + rct1.Bottom) / 2.0F - dataStringSize.Height / 2.0F);
                                    rctDat = new Rectangle(xDataString, yDataString, dataStringSize.Width, dataStringSize.Height);
                                }
                                else if (rctDat.Value.Left < r.Left)
                                {
                                    //Off left side, move right...
                                    rctDat = new Rectangle(r.Left, yDataString, dataStringSize.Width, dataStringSize.Height);
                                }
                                else if (rctDat.Value.Right > r.Right)
                                {
                                    //Off right side, move left...
                                    rctDat = new Rectangle(r.Right - dataStringSize.Width, yDataString, dataStringSize.Width, dataStringSize.Height);
                                }
                            }
                        }
                    }

                    // Setup angle
                    if (anShape.Angle != 0)
                    {
                        // The matrix first translates to the pivot, the ROI start point or loc.
                        // Matrix.Rotate prepends by default, so drawn points are rotated about the
                        // origin and then moved to the pivot. rct1 is then rebuilt around the
                        // origin to match. A positive Angle turns the drawing counter-clockwise on
                        // screen because the angle is negated.
                        grfInitMtx = new Matrix();
                        
                        // Rotate about the ROI location
                        if (rStart != PointF.Empty)
                            grfInitMtx.Translate(rStart.X, rStart.Y, MatrixOrder.Append);
                        // Rotate about the annotation location
                        else
                            grfInitMtx.Translate(loc.X, loc.Y, MatrixOrder.Append);

                        grfInitMtx.Rotate((float)(-anShape.Angle));
                        // Setting Transform replaces whatever transform grf had. The reset after
                        // image drawing returns it to identity, not to any caller transform.
                        grf.Transform = grfInitMtx;

                        // Calculate object with in rotated context
                        rct1 = new RectangleF(-width/2, -height/2, width, height);
                    }

                    #endregion

                    #region Shadow Drawing

                    // The shadow is drawn first so the highlight, fill and outline paint over it.
                    // It is skipped while the shape is being created.
                    if ((anShape.ShowShadow) && (!anShape.Creating))
                    {
                        // Setup pens
                        Pen pnShw = new Pen(anShape.ShadowColor, aLineWidth);
                        // A width-0 pen is a GDI+ hairline, one device pixel wide. It is used for
                        // the transmit-path corner brackets.
                        Pen pnShwHair = new Pen(anShape.ShadowColor, 0.0F);

                        // Setup rectangles
                        RectangleF rct4 = rct1;
                        RectangleF rct5 = rctZoomRect;

                        // Offsets are truncated to whole pixels. Example: a ShadowOffset of 2.7
                        // shifts by 2.
                        int x = (int)anShape.ShadowOffset;
                        int y = (int)anShape.ShadowOffset;

                        if (bRoi)
                        {
                            // Vertical-vector ROIs shift only vertically and horizontal-vector
                            // ROIs only horizontally, so the shadow of their two drawn edges stays
                            // on the same axis.
                            if (anRoi.CalculationMode == enROICalculationMode.VERTVECTOR)
                                x = 0;
                            if (anRoi.CalculationMode == enROICalculationMode.HORZVECTOR)
                                y = 0;
                        }

                        rct4.Offset(x, y);
                        // An Empty zoom rectangle is left unshifted. Every other shape only reads
                        // rct4.
                        if (!rct5.IsEmpty)
                            rct5.Offset(x, y);

                        // With a vector available the ROI is shown as the vector, not its outline:
                        // a start circle, the shaft and, if both tips exist, two barbs. The same
                        // rule holds in the highlight and line passes.
                        if (bRoi && (_showMotionVectors) && (rStart != PointF.Empty) && (rEnd != PointF.Empty))
                        {
                            SizeF sz = new SizeF(x, y);

                            RectangleF cr = eCirc;
                            cr.Offset(x, y);
                            grf.DrawEllipse(pnShw, cr);

                            grf.DrawLine(pnShw, PointF.Add(rStart, sz), PointF.Add(rEnd, sz));

                            if ((rTip1 != PointF.Empty) && (rTip2 != PointF.Empty))
                            {
                                grf.DrawLine(pnShw, PointF.Add(rTip1, sz), PointF.Add(rEnd, sz));
                                grf.DrawLine(pnShw, PointF.Add(rTip2, sz), PointF.Add(rEnd, sz));
                            }
                        }
                        else if (bRoi && (anRoi.CalculationMode == enROICalculationMode.TRANSMITPATH))
                        {
                            // A transmit-path ROI is drawn as four corner brackets, each
                            // _trCornerSpan pixels long along both edges at each corner, not as a
                            // full rectangle.
                            Rectangle r = Rectangle.Round(rct4);

                            grf.DrawLine(pnShwHair, r.Left, r.Top, r.Left + _trCornerSpan, r.Top);
                            grf.DrawLine(pnShwHair, r.Left, r.Top, r.Left, r.Top + _trCornerSpan);

                            grf.DrawLine(pnShwHair, r.Right, r.Top, r.Right - _trCornerSpan, r.Top);
                            grf.DrawLine(pnShwHair, r.Right, r.Top, r.Right, r.Top + _trCornerSpan);

                            grf.DrawLine(pnShwHair, r.Right, r.Bottom, r.Right - _trCornerSpan, r.Bottom);
                            grf.DrawLine(pnShwHair, r.Right, r.Bottom, r.Right, r.Bottom - _trCornerSpan);

                            grf.DrawLine(pnShwHair, r.Left, r.Bottom, r.Left + _trCornerSpan, r.Bottom);
                            grf.DrawLine(pnShwHair, r.Left, r.Bottom, r.Left, r.Bottom - _trCornerSpan);
                        }
                        else if (bRoi && (anRoi.CalculationMode == enROICalculationMode.VERTVECTOR))
                        {
                            // A vertical-vector ROI shows only its top and bottom edges in the
                            // shadow pass.
                            Rectangle r = Rectangle.Round(rct4);
                            grf.DrawLine(pnShw, r.Left, r.Top, r.Right, r.Top);
                            grf.DrawLine(pnShw, r.Left, r.Bottom, r.Right, r.Bottom);
                        }
                        else if (bRoi && (anRoi.CalculationMode == enROICalculationMode.HORZVECTOR))
                        {
                            // A horizontal-vector ROI shows only its left and right edges in the
                            // shadow pass.
                            Rectangle r = Rectangle.Round(rct4);
                            grf.DrawLine(pnShw, r.Left, r.Top, r.Left, r.Bottom);
                            grf.DrawLine(pnShw, r.Right, r.Top, r.Right, r.Bottom);
                        }
                        else if (bZoom) // Zoom annotation draws source and target rectangles
                        {
                            // The zoom shadow covers both the source rectangle and the target
                            // rectangle.
                            grf.DrawRectangle(pnShw, rct4.X, rct4.Y, rct4.Width, rct4.Height);

                            grf.DrawRectangle(pnShw, rct5.X, rct5.Y, rct5.Width, rct5.Height);

                        }
                        else if (bRectangle)
                        {
                            // Draw shadow
                            grf.DrawRectangle(pnShw, rct4.X, rct4.Y, rct4.Width, rct4.Height);
                        }
                        else if (bEllipse)
                        {
                            // Draw shadow
                            grf.DrawEllipse(pnShw, rct4);
                        }
                        else if (bPolygon)
                        {
                            // Draw shadow
                            grf.DrawPolygon(pnShw, ptsSp);
                        }

                        // Finished with shadow drawing
                        pnShwHair.Dispose();
                        pnShw.Dispose();

                        // Draw shadow behind ROI header if present
                        if ((rctHdr != null) && (rctHdr.HasValue))
                        {
                            SolidBrush bshShw = new SolidBrush(anShape.ShadowColor);
                            // The name label's shadow is drawn with TextRenderer in the shadow
                            // color at the same pixel offset as the shape, so it sits under the
                            // foreground label drawn later in the line pass.
                            Rectangle r = (Rectangle)rctHdr;
                            r.Offset(x, y);
                            TextRenderer.DrawText(
                                                    grf,
                                                    anRoi.DisplayName,
                                                    fontHdr,
                                                    r,
                                                    anShape.ShadowColor);

                            bshShw.Dispose();
                        }

                        // Draw shadow behind ROI data if present
                        if ((rctDat != null) && (rctDat.HasValue))
                        {
                            SolidBrush bshShw = new SolidBrush(anShape.ShadowColor);
                            // The data label gets the same offset shadow as the name label.
                            Rectangle r = (Rectangle)rctDat;
                            r.Offset(x, y);
                            TextRenderer.DrawText(
                                                    grf,
                                                    strData,
                                                    fontHdr,
                                                    r,
                                                    anShape.ShadowColor);
                            bshShw.Dispose();
                        }
                    } // endif ShowShadow

                    #endregion

                    #region Highlight Drawing
                    // The highlight repeats the shadow pass with negative offsets, up and left,
                    // and is drawn after the shadow so it lies on top of it.
                    if ((anShape.ShowHighlight) && (!anShape.Creating))
                    {
                        // Setup highlight pens
                        Pen pnHglt = new Pen(anShape.HighlightColor, aLineWidth);
                        Pen pnHgltHair = new Pen(anShape.HighlightColor, 0.0F);

                        // Setup highlight rectangles
                        RectangleF rct4 = rct1;
                        RectangleF rct5 = rctZoomRect;

                        // The offset is negated and truncated. Example: HighlightOffset 1.5 gives
                        // a shift of −1 on each axis.
                        int x = (int)(-anShape.HighlightOffset);
                        int y = (int)(-anShape.HighlightOffset);

                        if (bRoi)
                        {
                            if (anRoi.CalculationMode == enROICalculationMode.VERTVECTOR)
                                x = 0;
                            if (anRoi.CalculationMode == enROICalculationMode.HORZVECTOR)
                                y = 0;
                        }

                        rct4.Offset(x, y);
                        if (!rct5.IsEmpty)
                            rct5.Offset(x, y);

                        // Same vector rule as the shadow pass, shifted the other way.
                        if (bRoi && (_showMotionVectors) && (rStart != PointF.Empty) && (rEnd != PointF.Empty))
                        {
                            SizeF sz = new SizeF(x, y);

                            RectangleF cr = eCirc;
                            cr.Offset(x, y);
                            grf.DrawEllipse(pnHglt, cr);

                            grf.DrawLine(pnHglt, PointF.Add(rStart, sz), PointF.Add(rEnd, sz));

                            if ((rTip1 != PointF.Empty) && (rTip2 != PointF.Empty))
                            {
                                grf.DrawLine(pnHglt, PointF.Add(rTip1, sz), PointF.Add(rEnd, sz));
                                grf.DrawLine(pnHglt, PointF.Add(rTip2, sz), PointF.Add(rEnd, sz));
                            }
                        }
                        else if (bRoi && (anRoi.CalculationMode == enROICalculationMode.TRANSMITPATH))
                        {
                            // Corner brackets again, using the highlight hairline pen.
                            Rectangle r = Rectangle.Round(rct4);
                            grf.DrawLine(pnHgltHair, r.Left, r.Top, r.Left + _trCornerSpan, r.Top);
                            grf.DrawLine(pnHgltHair, r.Left, r.Top, r.Left, r.Top + _trCornerSpan);

                            grf.DrawLine(pnHgltHair, r.Right, r.Top, r.Right - _trCornerSpan, r.Top);
                            grf.DrawLine(pnHgltHair, r.Right, r.Top, r.Right, r.Top + _trCornerSpan);

                            grf.DrawLine(pnHgltHair, r.Right, r.Bottom, r.Right - _trCornerSpan, r.Bottom);
                            grf.DrawLine(pnHgltHair, r.Right, r.Bottom, r.Right, r.Bottom - _trCornerSpan);

                            grf.DrawLine(pnHgltHair, r.Left, r.Bottom, r.Left + _trCornerSpan, r.Bottom);
                            grf.DrawLine(pnHgltHair, r.Left, r.Bottom, r.Left, r.Bottom - _trCornerSpan);
                        }
                        else if (bRoi && (anRoi.CalculationMode == enROICalculationMode.VERTVECTOR))
                        {
                            Rectangle r = Rectangle.Round(rct4);
                            grf.DrawLine(pnHglt, r.Left, r.Top, r.Right, r.Top);
                            grf.DrawLine(pnHglt, r.Left, r.Bottom, r.Right, r.Bottom);
                        }
                        else if (bRoi && (anRoi.CalculationMode == enROICalculationMode.HORZVECTOR))
                        {
                            Rectangle r = Rectangle.Round(rct4);
                            grf.DrawLine(pnHglt, r.Left, r.Top, r.Left, r.Bottom);
                            grf.DrawLine(pnHglt, r.Right, r.Top, r.Right, r.Bottom);
                        }
                        else if (bZoom) // Zoom annotation draws source and target rectangles
                        {
                            // The highlight also outlines both zoom rectangles.
                            grf.DrawRectangle(pnHglt, rct4.X, rct4.Y, rct4.Width, rct4.Height);

                            grf.DrawRectangle(pnHglt, rct5.X, rct5.Y, rct5.Width, rct5.Height);
                        } 
                        else if (bRectangle)
                        {
                            // Draw highlight
                            grf.DrawRectangle(pnHglt, rct4.X, rct4.Y, rct4.Width, rct4.Height);
                        }
                        else if (bEllipse)
                        {
                            // Draw highlight
                            grf.DrawEllipse(pnHglt, rct4);
                        }
                        else if (bPolygon)
                        {
                            // Draw highlight
                            grf.DrawPolygon(pnHglt, ptsHp);
                        }

                        // Finished with highlight drawing
                        pnHgltHair.Dispose();
                        pnHglt.Dispose();

                        // Draw highlight behind ROI header if present
                        if ((rctHdr != null) && (rctHdr.HasValue))
                        {
                            SolidBrush bshHglt = new SolidBrush(anShape.HighlightColor);
                            // The highlight copy of the name label is offset up and left.
                            Rectangle r = (Rectangle)rctHdr;
                            r.Offset(x, y);
                            TextRenderer.DrawText(
                                                    grf,
                                                    anRoi.DisplayName,
                                                    fontHdr,
                                                    r,
                                                    anShape.HighlightColor);

                            bshHglt.Dispose();
                        }

                        // Draw highlight behind ROI data if present
                        if ((rctDat != null) && (rctDat.HasValue))
                        {
                            SolidBrush bshHglt = new SolidBrush(anShape.HighlightColor);
                            // The highlight copy of the data label.
                            Rectangle r = (Rectangle)rctDat;
                            r.Offset(x, y);
                            TextRenderer.DrawText(
                                                    grf,
                                                    strData,
                                                    fontHdr,
                                                    r,
                                                    anShape.HighlightColor);
                            bshHglt.Dispose();
                        }

                    } // endif ShowHighlight

                    #endregion

                    #region Fill Drawing
                    // Fill applies only to rectangles, ellipses and polygons. It is painted after
                    // shadow and highlight and before the outline, so the outline stays visible on
                    // top. FillAlpha sets the opacity of FillColor.
                    if (anShape.ShowFill)
                    {
                        // Setup fill brush
                        Brush bshFill = new SolidBrush(Color.FromArgb(anShape.FillAlpha, anShape.FillColor));

                        if (bRectangle)
                        {
                            grf.FillRectangle(bshFill, rct1);
                        }
                        else if (bEllipse)
                        {
                            grf.FillEllipse(bshFill, rct1);
                        }
                        else if (bPolygon)
                        {
                            // Polygons are filled from the screen point list, not from rct1.
                            grf.FillPolygon(bshFill, ptLst);
                        }

                        bshFill.Dispose();
                    }
                    #endregion

                    #region Line Drawing

                    // Everything up to the end of this block is gated on ShowLine: the outlines,
                    // the grid, the ROI progress indicators and the foreground ROI labels. A ROI
                    // with ShowLine off shows none of these.
                    if (anShape.ShowLine)
                    {
                        // Setup pen
                        Pen pn = new Pen(anShape.LineColor, aLineWidth);
                        // The dashed hairline draws 4 on, 4 off. It marks the sides a vector ROI
                        // does not measure along.
                        Pen pnHair = new Pen(anShape.LineColor, 0.0F);
                        pnHair.DashPattern = new float[] { 4, 4 };
                        // When OverrideRoiColors is set, motion vectors use the scaling's
                        // VectorColor instead of each ROI's own line color.
                        Pen pnMVLine            = new Pen(_motVecScaling.OverrideRoiColors ? _motVecScaling.VectorColor : anShape.LineColor, aLineWidth);

                        // The vector is drawn without the ROI rectangle, as in the shadow and
                        // highlight passes.
                        if (bRoi && (_showMotionVectors) && (rStart != PointF.Empty) && (rEnd != PointF.Empty))
                        {
                            #region Draw Motion Vector
                            RectangleF cr = eCirc;

                            grf.DrawEllipse(pnMVLine, cr);
                            grf.DrawLine(pnMVLine, rStart, rEnd);

                            if ((rTip1 != PointF.Empty) && (rTip2 != PointF.Empty))
                            {
                                grf.DrawLine(pnMVLine, rTip1, rEnd);
                                grf.DrawLine(pnMVLine, rTip2, rEnd);
                            }
                            #endregion
                        }
                        else if (bRoi && (anRoi.CalculationMode == enROICalculationMode.TRANSMITPATH))
                        {
                            #region Draw TransPath
                            // The drawn rectangle and frame are recorded on the ROI only in this
                            // branch, when ShowLine is on and no vector is being shown.
                            // LastDrawnFrame is the possibly substituted motVectorIndex, not idx.
                            anRoi.LastDrawnScreenRect = rct1;
                            anRoi.LastDrawnFrame = motVectorIndex;

                            // The rectangle is rounded to integers so the bracket ends land on
                            // whole pixels.
                            Rectangle r = Rectangle.Round(rct1);
                            grf.DrawLine(pn, r.Left, r.Top, r.Left + _trCornerSpan, r.Top);
                            grf.DrawLine(pn, r.Left, r.Top, r.Left, r.Top + _trCornerSpan);

                            grf.DrawLine(pn, r.Right, r.Top, r.Right - _trCornerSpan, r.Top);
                            grf.DrawLine(pn, r.Right, r.Top, r.Right, r.Top + _trCornerSpan);

                            grf.DrawLine(pn, r.Right, r.Bottom, r.Right - _trCornerSpan, r.Bottom);
                            grf.DrawLine(pn, r.Right, r.Bottom, r.Right, r.Bottom - _trCornerSpan);

                            grf.DrawLine(pn, r.Left, r.Bottom, r.Left + _trCornerSpan, r.Bottom);
                            grf.DrawLine(pn, r.Left, r.Bottom, r.Left, r.Bottom - _trCornerSpan);
                            #endregion
                        }
                        else if (bRoi && (anRoi.CalculationMode == enROICalculationMode.VERTVECTOR))
                        {
                            #region Draw horizontal lines for vertical vector
                            // For a vertical-vector ROI the top and bottom edges are solid and the
                            // sides are dashed hairlines.
                            Rectangle r = Rectangle.Round(rct1);
                            grf.DrawLine(pn, r.Left, r.Top, r.Right, r.Top);
                            grf.DrawLine(pn, r.Left, r.Bottom, r.Right, r.Bottom);

                            // Dashed hairlines for the sides
                            grf.DrawLine(pnHair, r.Left, r.Top, r.Left, r.Bottom);
                            grf.DrawLine(pnHair, r.Right, r.Top, r.Right, r.Bottom);
                            #endregion
                        }
                        else if (bRoi && (anRoi.CalculationMode == enROICalculationMode.HORZVECTOR))
                        {
                            #region Draw vertical lines for horizontal vector
                            // For a horizontal-vector ROI the sides are solid and the top and
                            // bottom are dashed hairlines, the reverse of the vertical case.
                            Rectangle r = Rectangle.Round(rct1);
                            
                            // Dashed hairlines for top and bottom
                            grf.DrawLine(pnHair, r.Left, r.Top, r.Right, r.Top);
                            grf.DrawLine(pnHair, r.Left, r.Bottom, r.Right, r.Bottom);

                            grf.DrawLine(pn, r.Left, r.Top, r.Left, r.Bottom);
                            grf.DrawLine(pn, r.Right, r.Top, r.Right, r.Bottom);

                            #endregion
                        }
                        else if (bZoom) // Zoom annotation draws source and target rectangles
                        {
                            // The zoom source and target rectangles are outlined with the main
                            // pen.
                            grf.DrawRectangle(pn, rct1.X, rct1.Y, rct1.Width, rct1.Height);

                            grf.DrawRectangle(pn, rctZoomRect.X, rctZoomRect.Y, rctZoomRect.Width, rctZoomRect.Height);

                            // The connector is drawn only when requested, when the two rectangles
                            // do not overlap, when the zoom is not being created, and when the
                            // target exists.
                            if ((anZoom.ShowConnector) && (!rct1.IntersectsWith(rctZoomRect)) && (!anZoom.Creating) && (!rctZoomRect.IsEmpty))
                            {
                                PointF rctPtAnchor = anZoom.AnchorScreen;
                                PointF rctPtTarget = anZoom.TargetLocationScreen;

                                // Box spanned by the anchor and target points. Only intersection
                                // points inside it, and so on the segment between the points, are
                                // candidates for the connector.
                                RectangleF r = DrawingMath.NormalizeRectangle(rctPtTarget, rctPtAnchor);
                                PointF[] ptsRct1Intersect;
                                PointF[] ptsRct2Intersect;

                                DrawingMath.LineIntersectsRectangle(rctPtTarget, rctPtAnchor, rct1, out ptsRct1Intersect);
                                DrawingMath.LineIntersectsRectangle(rctPtTarget, rctPtAnchor, rctZoomRect, out ptsRct2Intersect);

                                PointF ptRct1Line = PointF.Empty;
                                PointF ptRct2Line = PointF.Empty;

                                // The closest pair of candidates, one on each rectangle, is kept.
                                // The connector then spans just the gap between the two
                                // rectangles.
                                float flDistMin = float.MaxValue;
                                float flDistTemp = float.MaxValue;
                                
                                foreach (PointF ptA in ptsRct1Intersect)
                                {
                                    if (r.Contains(ptA))
                                    {
                                        foreach (PointF ptB in ptsRct2Intersect)
                                        {
                                            if (r.Contains(ptB))
                                            {
                                                flDistTemp = DrawingMath.Distance(ptA, ptB);

                                                if (flDistTemp < flDistMin)
                                                {
                                                    ptRct1Line = ptA; ptRct2Line = ptB; flDistMin = flDistTemp;
                                                }
                                            }
                                        }
                                    }
                                }

                                // A candidate that was never found stays Empty, and then no
                                // connector is drawn.
                                if ((!ptRct2Line.IsEmpty) && (!ptRct1Line.IsEmpty))
                                {
                                    grf.DrawLine(pn, ptRct1Line, ptRct2Line);
                                }
                            }
                        }
                        else if (bScaleGrid && anScaledGrid.CellImagePixelsDefined)
                        {
                            #region Scaled Grid Annotation drawn to match camera resolution 1:1, starting at camera upper left corner
                            float				xt;
                            float				xx;
                            float				yy;

                            float				xs;
                            float				ys;

                            string				unt;
                            float				spc;
                            float				tic;
                            float				ly;
                            float				wdth;
                            float				hght;

                            int					i;
                            int					j;
                            SolidBrush			sb;

                            // Retrieve components of the annotation
                            spc = anScaledGrid.GridSep;
                            // spc is used as the gap between the grid, ticks and labels, and tic
                            // as the tick length, in every layout formula below.
                            tic = anScaledGrid.GridTick;

                            // Set dashed pen pattern 
                            Pen pnSGrid = new Pen(anScaledGrid.LineColor, aLineWidth);
                            // Only the frame around the grid is dashed. Ticks and cells use the
                            // solid main pen pn.
                            pnSGrid.DashStyle = DashStyle.Dash;

                            // Draw the box around the grid
                            grf.DrawRectangle(pnSGrid, Rectangle.Round(rct1));
                            pnSGrid.Dispose();

                            // Draw the text on the grid

                            // Setup brush
                            sb = new SolidBrush(anScaledGrid.LineColor);

                            // Calculate Camera Pixel sizes on Grid
                            wdth = (float)anScaledGrid.CellImagePixelsX * (float)this.ImageToDisplayFactor;
                            // Cell size in display pixels is the cell's camera pixel count times
                            // ImageToDisplayFactor. Example: 50 image pixels at a factor of 0.5
                            // gives 25 display pixels.
                            hght = (float)anScaledGrid.CellImagePixelsY * (float)this.ImageToDisplayFactor;

                            // View the string above the x axis
                            unt = QUAVIREX.Common.Helpers.AmplUnitString(anScaledGrid.GridDisplayUnit);

                            // Measure Font height once
                            SizeF szFonth = grf.MeasureString(string.Concat("Xg"), fontText);
                            // Measuring "Xg" gives one line height that covers both tall and
                            // descending letters. It is used for every vertical label offset.
                            float TextHeight = szFonth.Height;

                            // Measure Max string size on Y axis
                            xx = 0;
                            // The widest Y-axis label decides how far left the vertical unit
                            // string must sit. Labels are 0, CellHeight, 2×CellHeight and so on,
                            // Rows+1 in total. Example: Rows 3 and CellHeight 2.5 give "0", "2.5",
                            // "5", "7.5".
                            float mxSzYStr = 0.0F;
                            string sYLabel;

                            for (i = 0; i <= anScaledGrid.Rows; i++)
                            {
                                // "0.##" drops trailing zeros and keeps at most two decimals.
                                // Example: 7.333 becomes "7.33" and 5 becomes "5".
                                sYLabel = xx.ToString("0.##");

                                SizeF szYg = grf.MeasureString(sYLabel, fontText);

                                if (szYg.Width > mxSzYStr)
                                    mxSzYStr = szYg.Width;

                                xx += anScaledGrid.CellHeight;
                            }

                            // Center of the X axis
                            float				cx;

                            // The grid's bottom-left corner is saved here because the cells are
                            // drawn after the transform has been reset and restored.
                            float				sgBt = rct1.Bottom;
                            float				sgLft = rct1.Left;

                            // The unit string goes lowest, below the ticks and the number row.
                            // Example: bottom 200, tic 5, spc 3 and TextHeight 14 give y 222.
                            ly = rct1.Bottom + tic + spc + TextHeight;      // X axis Label first

                            // The unit string is centered on the drawn columns, Cols × wdth,
                            // measured from the grid's left edge.
                            cx = rct1.Left + anScaledGrid.Cols * wdth / 2;
                            SizeF szXcat = grf.MeasureString(unt, fontText);
                            grf.DrawString(unt, fontText, sb, cx - szXcat.Width / 2, ly);
    
                            // The number row moves up by TextHeight − spc. With the example above
                            // it sits at y 211.
                            ly -= TextHeight - spc;

                            // View X axis text and tics
                            xx = 0;
                            xs = rct1.Left;

                            string sXAxisLabel;
                            // Cols+1 labels, one at every vertical grid line including both outer
                            // edges, each centered on its x position.
                            for (j = 0; j <= anScaledGrid.Cols; j++)
                            {
                                sXAxisLabel = xx.ToString("0.##");
                                xt = xs;

                                szXcat = grf.MeasureString(sXAxisLabel, fontText);
                                // Label centered on the grid line.
                                xt = xs - szXcat.Width / 2;

                                // View text
                                grf.DrawString(sXAxisLabel, fontText, sb, xt, ly);

                                // X axis tics
                                grf.DrawLine(pn, xs, ly - spc, xs, ly - spc - tic);

                                // The label value advances by CellWidth and the position by one
                                // display cell width.
                                xx += anScaledGrid.CellWidth;
                                xs += wdth;
                            }

                            // The Y axis starts at the bottom edge and works upward.
                            ly = rct1.Bottom;

                            // View Y axis text and tics
                            float                   xtStart;
                            yy = 0.0F;
                            xs = rct1.Left;
                            
                            string sYAxisLabel;
                            // Rows+1 ticks stick out left of the grid, each with its label
                            // right-aligned next to it. Example: left edge 50, spc 3, tic 5 and
                            // label width 20 give a label start of 50 − 3 − 5 − 3 − 20 = 19.
                            for (j = 0; j <= anScaledGrid.Rows; j++)
                            {
                                // Y axis tics
                                grf.DrawLine(pn, xs - spc, ly, xs - spc - tic, ly);

                                // View Y text
                                sYAxisLabel = yy.ToString("0.##");
                                szXcat = grf.MeasureString(sYAxisLabel, fontText);
                                xtStart = xs - spc - tic - spc - szXcat.Width;

                                // The label is centered vertically on its tick by moving it up
                                // half a text height.
                                grf.DrawString(sYAxisLabel, fontText, sb, xtStart, ly - TextHeight / 2);

                                // Move up to the next row
                                if (j < anScaledGrid.Rows)
                                {
                                    // The position advances only between rows, so after the loop
                                    // ly sits at the top grid line rather than one row above it.
                                    ly -= hght;
                                    yy += anScaledGrid.CellHeight;
                                }
                            }

                            // Setup the Y axis text
                        
                            // determine location for y axis unit string
                            float ny = rct1.Bottom - anScaledGrid.Rows * hght / 2;

                            // End point of the of y axis
                            float nx = rct1.Left - (tic + spc + mxSzYStr + TextHeight);

                            // Right to left orientation for Y axis
                            StringFormat stringFormat = new StringFormat();
                            // ny is the vertical middle of the drawn rows. nx is left of the
                            // widest Y label by tic + spc + that width + one text height. Example:
                            // left 50, tic 5, spc 3, widest label 20 and TextHeight 14 give nx 8.
                            stringFormat.FormatFlags = StringFormatFlags.DirectionRightToLeft | StringFormatFlags.DirectionVertical;

                            stringFormat.Alignment = StringAlignment.Center;
                            stringFormat.LineAlignment = StringAlignment.Near;
                   
                            SizeF szYcat = grf.MeasureString(unt, fontText);
                            // TranslateTransform and RotateTransform both prepend by default and
                            // compose with any rotation matrix already on grf. Text drawn at the
                            // origin is therefore turned 270 degrees and then placed near (nx,
                            // ny), with height − width of the unit string as a further vertical
                            // shift.
                            grf.TranslateTransform(nx, ny + szYcat.Height - szYcat.Width + 0);
            
                            // Rotate for vertical text
                            grf.RotateTransform(270);		
                            grf.DrawString(unt, fontText, sb, 0, 0);

                            // return transform back to normal
                            grf.ResetTransform();
            
                            // Restore initial transform if one was set
                            if (grfInitMtx != null)
                                grf.Transform = grfInitMtx;

                            // Now starting at the origin draw the grid cells
                            ys = sgBt - hght;
                            // Cells are drawn last, bottom row first, from the saved corner: Rows
                            // × Cols rectangles of wdth × hght. Example: hght 25 and bottom 200
                            // put the first row's top at 175 and the second at 150.
                            for (j = 0; j < anScaledGrid.Rows; j++)         // For each row:
                            {
                                // Move left to Grid start 
                                xt = sgLft;

                                for (i = 0; i < anScaledGrid.Cols; i++)
                                {
                                    grf.DrawRectangle(pn, xt, ys, wdth, hght);

                                    // Next cell in row
                                    xt += wdth;

                                } // For each column in row

                                // Move up the Y axis for the next row
                                ys -= hght;
                            } // For each row

                            sb.Dispose();
                            #endregion
                        }
                        else if (bRectangle)
                        {
                            // Rectangles are rounded to whole pixels before the outline is drawn.
                            // Ellipses and polygons use float coordinates.
                            grf.DrawRectangle(pn, Rectangle.Round(rct1));
                        }
                        else if (bEllipse)
                        {
                            grf.DrawEllipse(pn, rct1);
                        }
                        else if (bPolygon)
                        {
                            grf.DrawPolygon(pn, ptLst);
                        }

                        // Fill progress ROI. - ROI MVV
                        if ((bRoi) && anRoi.CalculationMode == enROICalculationMode.TRANSMITPATH && (bInSegment == false))
                        {
                            // Gray out ROI outside the active segment
                            Brush gsh2 = new SolidBrush(Color.FromArgb(63, anShape.LineColor));
                            // Grey overlay with alpha 63 over a transmit-path ROI whose frame is
                            // outside the active segment. It also appears before the calculation
                            // is ready, because bInSegment starts false.
                            grf.FillRectangle(gsh2, rct1);
                            gsh2.Dispose();
                        }

                        // Draw progress in the ROI
                        if ((_showRoiState) && (bRoi) && (!anRoi.Creating) && (!anRoi.Active))
                        {
                            // State markers appear only when _showRoiState is on and the ROI is
                            // neither being created nor active. In progress gives a denser
                            // overlay, alpha 127. Any state other than Success, Unknown and
                            // CalcPrep gives an X through the rectangle.
                            if (anRoi.CalculationState == ROICalcState.InProgress)
                            {
                                Brush gsh2 = new SolidBrush(Color.FromArgb(127, anShape.LineColor));
                                grf.FillRectangle(gsh2, rct1);
                                gsh2.Dispose();
                            }
                            else if ((anRoi.CalculationState != ROICalcState.Success) &&
                                     (anRoi.CalculationState != ROICalcState.Unknown) &&
                                     (anRoi.CalculationState != ROICalcState.CalcPrep))
                            {
                                // Two diagonals corner to corner form the X.
                                grf.DrawLine(pn, rct1.Left, rct1.Bottom, rct1.Right, rct1.Top);
                                grf.DrawLine(pn, rct1.Right, rct1.Bottom, rct1.Left, rct1.Top);
                            }
                        }

                        // The line-pass pens are released here. The labels below use TextRenderer
                        // with a color and need no pen.
                        pn.Dispose();
                        pnHair.Dispose();
                        pnMVLine.Dispose();

                        // Draw ROI identifier string
                        if ((rctHdr != null) && (rctHdr.HasValue))
                        {
                            // Labels take the vector override color only while motion vectors are
                            // shown. Otherwise they use the ROI's line color.
                            Color c = (_showMotionVectors && _motVecScaling.OverrideRoiColors) ? _motVecScaling.VectorColor : anShape.LineColor;
                            SolidBrush bshFore = new SolidBrush(c);
                            TextRenderer.DrawText(      
                                                    grf,
                                                    anRoi.DisplayName,
                                                    fontHdr,
                                                    (Rectangle)rctHdr,
                                                    c);
                            
                            bshFore.Dispose();
                        }

                        if ((rctDat != null) && (rctDat.HasValue))
                        {
                            // Same color rule for the data label.
                            Color c = (_showMotionVectors && _motVecScaling.OverrideRoiColors) ? _motVecScaling.VectorColor : anShape.LineColor;
                            SolidBrush bshFore = new SolidBrush(c);

                            TextRenderer.DrawText(
                                                    grf,
                                                    strData,
                                                    fontHdr,
                                                    (Rectangle)rctDat,
                                                    c);

                            bshFore.Dispose();

                        }
   
                    } // endif ShowLine

                    #endregion
                    
                    #region Update Bounds, Touch Core and Handles

                    // The first bounds come from the unrotated screen rectangle, grown 2 pixels on
                    // each side for ROIs. Example: 20×10 becomes 24×14. The text code below unions
                    // into this Bounds, and the later polygon step then replaces it.
                    RectangleF rctBnd = rctImage;
                    if(bRoi)
                        rctBnd.Inflate(2, 2);

                    // Update annotation bounds
                    anShape.Bounds = new Region(rctBnd);
                    
                    // Update annotation touch detection core
                    if (_touchUIMode)
                    {
                        // The touch core starts as the same rectangle. It too is rebuilt in the
                        // later bounds step.
                        anShape.TouchCore = new Region(rctBnd);
                    }

                    #endregion

                    #region Get Text Regions and Update Bounds

                    if (bText)
                    {
                        // Setup system brushes
                        SolidBrush bshText = new SolidBrush(anText.LineColor);
                        SolidBrush bshShw = new SolidBrush(anText.ShadowColor);
                        SolidBrush bshHglt = new SolidBrush(anText.HighlightColor);

                        // Setup text formatting
                        StringFormat frmt = new StringFormat();

                        // TextAlign maps Left to Near and Middle to Center. Every other value maps
                        // to Far.
                        if (at == TextAnnotation.TextAlign.Left)
                            frmt.Alignment = StringAlignment.Near;
                        else if (at == TextAnnotation.TextAlign.Middle)
                            frmt.Alignment = StringAlignment.Center;
                        else
                            frmt.Alignment = StringAlignment.Far;

                        // Each line box is centered vertically.
                        frmt.LineAlignment = StringAlignment.Center;

                        // Setup bullet type
                        BulletType? bl = null;

                        // Setup bullet and line spacing (only for bulleted list)
                        float bt = 0.0F;
                        float lnSp = 0.0F;

                        // Bullet style and spacing apply only to bulleted lists. For plain text bl
                        // stays null and both spacings stay 0.
                        if (bBulletList)
                        {
                            bl = anBulletList.BulletStyle;
                            bt = anBulletList.BulletSpacing;
                            lnSp = anBulletList.LineSpacing;
                        }

                        // Update annotation bounds
                        Region rgnTxt;

                        // Get the region for the text and add it to region
                        if (anText.Angle != 0)
                        {
                            // Save original size if auto-size is changing text size during record playback
                            if (anText.AutoSize)
                            {
                                // While the rotation transform is active, an auto-sized block is
                                // drawn centered on the origin, which the transform places at the
                                // pivot.
                                rct1 = new RectangleF(-width / 2 , -height / 2 , width, height);
                            }
                            else
                            {
                                // Set rct1 to be the user set screenRect for the annotation
                                rct1 = anText.ScreenRectangle;
                            }

                            // Shadow and highlight copies of the text are skipped when the
                            // annotation has a fill. The order shadow, highlight, text puts the
                            // text itself on top.
                            if ((anText.ShowShadow) && (!anText.ShowFill))
                            {
                                // Do small shadow first, then smaller highlight then text
                                RectangleF txtShadowLoc = rct1;
                                txtShadowLoc.Offset(anText.ShadowOffset, anText.ShadowOffset);
                                DrawingTools.DrawStringsRectAutoSize(
                                           grf, txt, fontText, bshShw, txtShadowLoc, frmt, bl, bt, lnSp);
                            }
                            if ((anText.ShowHighlight) && (!anText.ShowFill))
                            {
                                RectangleF txtHgltLoc = rct1;
                                txtHgltLoc.Offset(-anText.HighlightOffset, -anText.HighlightOffset);
                                DrawingTools.DrawStringsRectAutoSize(
                                           grf, txt, fontText, bshHglt, txtHgltLoc, frmt, bl, bt, lnSp);
                            }
                            // The text is drawn last, in the line color, over any shadow and
                            // highlight.
                            DrawingTools.DrawStringsRectAutoSize(
                                       grf, txt, fontText, bshText, rct1, frmt, bl, bt, lnSp);
                        }
                        else
                        {
                            // Without rotation, auto-sized text is anchored at loc through
                            // DrawStringsPoint. Fixed-size text fills its stored ScreenRectangle
                            // through DrawStringsRectUserSize.
                            if (anText.AutoSize)
                            {
                                // Draw text centered on location
                                if ((anText.ShowShadow) && (!anText.ShowFill))
                                {
                                    DrawingTools.DrawStringsPoint(
                                        grf, txt, fontText, bshShw, new PointF(loc.X + anText.ShadowOffset, loc.Y + anText.ShadowOffset), frmt, bl, bt, lnSp);
                                }
                                if ((anText.ShowHighlight) && (!anText.ShowFill))
                                {
                                    DrawingTools.DrawStringsPoint(
                                        grf, txt, fontText, bshHglt, new PointF(loc.X - anText.HighlightOffset, loc.Y - anText.HighlightOffset), frmt, bl, bt, lnSp);
                                }
                                DrawingTools.DrawStringsPoint(
                                    grf, txt, fontText, bshText, loc, frmt, bl, bt, lnSp);
                            }
                            else
                            {
                                // Set rct1 to be the user set screenRect for the annotation
                                rct1 = anText.ScreenRectangle;

                                if ((anText.ShowShadow) && (!anText.ShowFill))
                                {
                                    // Do small shadow first, then smaller highlight then text
                                    rct1.Offset(anText.ShadowOffset, anText.ShadowOffset);
                                    DrawingTools.DrawStringsRectUserSize(
                                        grf, txt, fontText, bshShw, rct1, frmt, bl, bt, lnSp);
                                    // Each offset is undone right after use, so the highlight and
                                    // the final text start from the unshifted rectangle.
                                    rct1.Offset(-anText.ShadowOffset, -anText.ShadowOffset);
                                }
                                if ((anText.ShowHighlight) && (!anText.ShowFill))
                                {
                                    rct1.Offset(-anText.HighlightOffset, -anText.HighlightOffset);
                                    DrawingTools.DrawStringsRectUserSize(
                                        grf, txt, fontText, bshHglt, rct1, frmt, bl, bt, lnSp);
                                    rct1.Offset(anText.HighlightOffset, anText.HighlightOffset);
                                }
                                DrawingTools.DrawStringsRectUserSize(
                                    grf, txt, fontText, bshText, rct1, frmt, bl, bt, lnSp);
                            }
                        }
                        
                        // Get screen rectangle for balloon and text
                        if (anText.AutoSize)
                        {
                            // Auto-sized text bounds are centered on loc using the measured width
                            // and height. Fixed-size text uses its stored rectangle.
                            rctBnd = new RectangleF(loc.X - width / 2,
                                                  loc.Y - height / 2,
                                                  width,
                                                  height);
                        }
                        else
                        {
                            rctBnd = anText.ScreenRectangle;
                        }

                        // Get the region and add it to the annotation
                        rgnTxt = new Region(rctBnd);
                        // The text area is added to the bounds set just above. Later it is added
                        // once more, rotated, after the bounds are rebuilt.
                        anText.Bounds.Union(rgnTxt);

                        // Update annotation touch detection core
                        if (_touchUIMode)
                        {
                            // The text rectangle replaces the touch core rather than extending it.
                            anText.TouchCore = new Region(rctBnd);
                        }

                        // Release resources
                        rgnTxt.Dispose();
                        bshHglt.Dispose();
                        bshShw.Dispose();
                        bshText.Dispose();
                        frmt.Dispose();

                    } // endif text

                    #endregion

                    #region Image Drawing

                    // Draw captured image if applicable
                    if (bImage || bPlot)
                    {
                        // Draw solid image
                        if ((bImage) && (anImage.Image != null))
                            grf.DrawImage(anImage.Image, rct1);
                        // Draw plot image
                        else if (bPlot)
                        {
                            // The plot image for frame idx is drawn at natural size when its size
                            // matches rct1 after rounding, and stretched into rct1 otherwise.
                            // Example: a 200×100 bitmap and a 200.4×99.6 rectangle round to the
                            // same size, so the bitmap is drawn unscaled.
                            Bitmap imgPlot = anPlot.GetImage(idx);
                            if (imgPlot != null)
                            {
                                if(imgPlot.Size == Size.Round(rct1.Size))
                                    grf.DrawImage(imgPlot, new PointF(rct1.X, rct1.Y));
                                else
                                    grf.DrawImage(imgPlot, rct1);
                            }
                        }
                        // Draw placeholder brush
                        else
                        {
                            // This branch is reached only for an image annotation with no image.
                            // It shows a translucent white box, alpha 127, as a placeholder.
                            Brush bshBlank = new SolidBrush(Color.FromArgb(127, Color.White));
                            grf.FillRectangle(bshBlank, rct1);
                            bshBlank.Dispose();
                        }
                    }

                    // Draw live image for zoom annotation
                    if (bZoom)
                    {
                        // The zoom target shows the current frame cut to the source image
                        // rectangle, scaled into the target. It is painted after the outlines, so
                        // it covers the target's interior.
                        Bitmap imgZm = this.Parent.GetCurrentFrameImage(Rectangle.Round(anZoom.ImageRectangle));

                        if (imgZm != null)
                        {
                            RectangleF r = anZoom.TargetRectangleScreen;
                            r.Offset(1, 1); // Prevent warping annotation when drawing
                            // The image is shifted 1 pixel right and down, so its top and left
                            // edges fall inside the outline already drawn.
                            grf.DrawImage(imgZm, r);
                        }
                    }

                    #endregion

                    #region Reset Transform
                    // Reset grf transform if changed for image drawing
                    if (anShape.Angle != 0)
                    {
                        // Resets to identity, ending the rotation set up for this shape. The ROI
                        // array and plot code below draw in plain screen coordinates.
                        grf.ResetTransform();
                    }
                    #endregion

                    #region Draw ROI Array Grid
                    if ((bRoiArray) && (!anRoiArrayContainer.Creating))
                    {
                        // Draw location array
                        // Create and setup pen
                        Pen pnHgltHair = new Pen(anRoiArrayContainer.LineColor, aLineWidth);
                        // Placeholder boxes show where the array's ROIs will go. RoiCenters is
                        // recomputed from them on every draw, except while the container is being
                        // created.
                        int i, j, k;
                        
                        // Draw anchor location
                        PointF rctTemp = anRoiArrayContainer.AnchorScreen;
                        // The anchor is marked with an X reaching 10 pixels each way.
                        grf.DrawLine(pnHgltHair, rctTemp.X - 10, rctTemp.Y - 10, rctTemp.X + 10, rctTemp.Y + 10);
                        grf.DrawLine(pnHgltHair, rctTemp.X + 10, rctTemp.Y - 10, rctTemp.X - 10, rctTemp.Y + 10);

                        // ROI size in display pixels is image size times ImageToDisplayFactor.
                        float rW = anRoiArrayContainer.RoiWidth * (float)ImageToDisplayFactor;
                        float rH = anRoiArrayContainer.RoiHeight * (float)ImageToDisplayFactor;

                        // Spacing puts the outer placeholders flush with the container's edges.
                        // Example: width 200, ROI width 20 and 4 columns give 60. With one column
                        // the divisor is 0 and the float result is Infinity or NaN. It is only
                        // added after the single placeholder, so that placeholder is still placed
                        // correctly.
                        float xSp = (rct1.Width-rW) / (anRoiArrayContainer.ArrayColumns - 1);
                        float ySp = (rct1.Height-rH) / (anRoiArrayContainer.ArrayRows - 1);
                        
                        // Setup matrix to rotate array to anchor
                        grfInitMtx = new Matrix();
                        // Translate, then a prepended rotation. Offsets from the anchor are turned
                        // by the container angle and then moved to the anchor. The matrix is used
                        // to map points, not to draw shapes rotated.
                        grfInitMtx.Translate(rctTemp.X, rctTemp.Y, MatrixOrder.Append);
                        if (anRoiArrayContainer.Angle != 0)
                            grfInitMtx.Rotate((float)(-anRoiArrayContainer.Angle));
                        grf.Transform = grfInitMtx;

                        // Calculate placeholder locations
                        PointF strLoc = new PointF( (rW-rct1.Width)/2, (rH-rct1.Height)/2 );
                        // The first center is offset so the array is centered on the anchor.
                        // Example: width 200 and ROI width 20 give −90, and with spacing 60 the
                        // centers fall at −90, −30, 30 and 90.
                        PointF[] strPts = new PointF[anRoiArrayContainer.ArrayRows * anRoiArrayContainer.ArrayColumns];
                        k = 0;
                        float yLoc = strLoc.Y;
                        // Filled row by row, so index k = row × ArrayColumns + column, and
                        // RoiCenters follows that order.
                        for(i=0; i<anRoiArrayContainer.ArrayRows; i++)
                        {
                            float xLoc = strLoc.X;
                            for(j=0; j<anRoiArrayContainer.ArrayColumns; j++)
                            {
                                strPts[k++] = new PointF(xLoc, yLoc);
                                xLoc += xSp;                                
                            }
                            yLoc += ySp;
                        }
                        
                        // Restore Transform
                        grf.ResetTransform();
                        // The offsets are mapped to screen positions with the same matrix after
                        // grf's transform has been reset.
                        grfInitMtx.TransformPoints(strPts);

                        // Draw placeholders
                        for(k=0; k<strPts.Length; k++)
                        {
                            // Each placeholder is an axis-aligned box around its turned center.
                            // Only the positions follow the angle, not the boxes.
                            RectangleF rctGrd = new RectangleF(strPts[k].X-rW/2, strPts[k].Y-rH/2, rW, rH);
                            grf.DrawRectangle(pnHgltHair, Rectangle.Round(rctGrd));
                        }

                        // Calculate roi centers relative to image and save
                        anRoiArrayContainer.RoiCenters = new PointF[strPts.Length];
                        
                        for(k=0; k<strPts.Length; k++)
                        {
                            // Centers are stored in image coordinates, converted from display
                            // coordinates.
                            anRoiArrayContainer.RoiCenters[k] = ((PointF)_targetControl.DisplayToImage(strPts[k]));                          
                        }

                        // Release pen
                        pnHgltHair.Dispose();
                    }
                    #endregion
                    
                    #region Draw ROI Connect Line To Center of ROI
                    
                    // Outline the plot and connect it to its ROI
                    if ((bPlot) && (anPlot.Bounds != null) && (anPlot.RegionOfInterest != null) && (anPlot.RegionOfInterest.Bounds !=null))
                    {
                        Roi roiCrossSection = anPlot.RegionOfInterest;
                        // The plot is framed in its ROI's color and the fixed ROI line width, so
                        // it visibly belongs to that ROI.
                        Pen pnHglt = new Pen(roiCrossSection.LineColor, Roi.RoiLineWidth);

                        grf.DrawRectangle(pnHglt, Rectangle.Round(rct1));

                        if(!anPlot.Creating)
                        {
                            //Draw Intersection Line with Image ROI and Plot ROI
                            PointF plotAnchor = anPlot.AnchorScreen;
                            RectangleF plotScRect = anPlot.ScreenRectangle;
                            PointF imageAnchor = roiCrossSection.AnchorScreen;
                            RectangleF imageScRect = roiCrossSection.ScreenRectangle;
                            // The connector is drawn only when requested and when the plot and ROI
                            // rectangles do not overlap.
                            if ((anPlot.ShowRoiConnector) && (!plotScRect.IntersectsWith(imageScRect)))
                            {
                                // As with the zoom connector, candidates must lie in the box
                                // spanned by the two anchors. The closest pair, one point per
                                // rectangle, bridges the gap.
                                RectangleF r = DrawingMath.NormalizeRectangle(plotAnchor, imageAnchor);
                                PointF[] plotIntersect = null;
                                DrawingMath.LineIntersectsRectangle(plotAnchor, imageAnchor, imageScRect, out plotIntersect);
                                PointF[] imageIntersect = null;
                                DrawingMath.LineIntersectsRectangle(plotAnchor, imageAnchor, plotScRect, out imageIntersect);

                                PointF imageLn = PointF.Empty;
                                PointF plotLn = PointF.Empty;

                                float flDistMin = float.MaxValue;
                                float flDistTemp = float.MaxValue;

                                foreach (PointF ptA in plotIntersect)
                                {
                                    if (r.Contains(ptA))
                                    {
                                        foreach (PointF ptB in imageIntersect)
                                        {
                                            if (r.Contains(ptB))
                                            {
                                                flDistTemp = DrawingMath.Distance(ptA, ptB);

                                                if (flDistTemp < flDistMin)
                                                {
                                                    imageLn = ptA; plotLn = ptB; flDistMin = flDistTemp;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Nothing is drawn if either end was not found.
                                if ((!plotLn.IsEmpty) && (!imageLn.IsEmpty))
                                {
                                    grf.DrawLine(pnHglt, plotLn, imageLn);
                                }
                            }
                        }

                        pnHglt.Dispose();
                    }

                    #endregion
                    #region Update Bounds, Touch Core and Handles for ROIs, Annotations, Etc

                    // Create an array of four points describing the VISIBLE portion of the drawn rectangle
                    PointF[] ptBnd = null;
                    PointF[] ptZm = null;

                    // Setup clip polygon
                    if (!bPolygon)
                    {
                        // The four corners of the unrotated screen rectangle are turned about loc
                        // by the negated angle, giving a hit area that follows the rotated
                        // drawing.
                        ptBnd = new PointF[4];
                        ptBnd[0] = new PointF(rctImage.Left, rctImage.Top);
                        ptBnd[1] = new PointF(rctImage.Right, rctImage.Top);
                        ptBnd[2] = new PointF(rctImage.Right, rctImage.Bottom);
                        ptBnd[3] = new PointF(rctImage.Left, rctImage.Bottom);

                        // Rotate clip rect to draw bounds
                        for (int i = 0; i < 4; i++)
                        {
                            ptBnd[i] = DrawingMath.RotatePoint(ptBnd[i], loc, -anShape.Angle);
                        }
                    }
                    else
                    {
                        // A polygon with three or more points uses its own outline, so the hit
                        // area follows the points as they are dragged. A shorter list gets a
                        // six-point band lHandleOffset wide around its first two points.
                        if (ptLst.Length > 2)
                        {
                            ptBnd = ptLst; // Clip rect changes size as points are dragged
                        }
                        else
                        {
                            // Create an array of six points for bounding beyond single dots
                            ptBnd = new PointF[6];
                            ptBnd[0] = DrawingMath.ExtendLine(ptLst[1], ptLst[0], lHandleOffset);
                            ptBnd[1] = DrawingMath.Perpendicular(ptLst[1], ptLst[0], lHandleOffset);
                            ptBnd[2] = DrawingMath.Perpendicular(ptLst[0], ptLst[1], lHandleOffset);
                            ptBnd[3] = DrawingMath.ExtendLine(ptLst[0], ptLst[1], lHandleOffset);
                            ptBnd[4] = DrawingMath.Perpendicular(ptLst[0], ptLst[1], -lHandleOffset);
                            ptBnd[5] = DrawingMath.Perpendicular(ptLst[1], ptLst[0], -lHandleOffset);
                        }
                    }

                    // The zoom target rectangle is added as a second polygon, so clicks on either
                    // rectangle hit the annotation.
                    if (bZoom)
                    {
                        ptZm = new PointF[4];
                        ptZm[0] = new PointF(rctZoomRect.Left, rctZoomRect.Top);
                        ptZm[1] = new PointF(rctZoomRect.Right, rctZoomRect.Top);
                        ptZm[2] = new PointF(rctZoomRect.Right, rctZoomRect.Bottom);
                        ptZm[3] = new PointF(rctZoomRect.Left, rctZoomRect.Bottom);
                    }

                    // Create graphics path for main clip dragHandle and update annotation bounds
                    GraphicsPath gp1 = new GraphicsPath();
                    gp1.AddPolygon(ptBnd);

                    if (ptZm != null)
                        gp1.AddPolygon(ptZm);

                    // Bounds is replaced here, dropping the rectangle and text area assigned
                    // earlier. The text area is added back just below.
                    anShape.Bounds = new Region(gp1);
                    
                    // Update annotation touch detection core
                    if (_touchUIMode)
                    {
                        // The touch core is rebuilt from the same path.
                        anShape.TouchCore = new Region(gp1);
                    }

                    gp1.Dispose();

                    // Add the text screen area to the Bounds
                    if (bText)
                    {
                        // Create an array of four points describing the visible portion of the drawn rectangle
                        ptBnd[0] = new PointF(rctBnd.Left, rctBnd.Top);
                        ptBnd[1] = new PointF(rctBnd.Right, rctBnd.Top);
                        ptBnd[2] = new PointF(rctBnd.Right, rctBnd.Bottom);
                        ptBnd[3] = new PointF(rctBnd.Left, rctBnd.Bottom);
                        
                        for (int i = 0; i < 4; i++)
                        {
                            ptBnd[i] = DrawingMath.RotatePoint(ptBnd[i], loc, -anShape.Angle);
                        }

                        // Get clipping area and add it to annotation's Bounds region
                        GraphicsPath gp2 = new GraphicsPath();
                        gp2.AddPolygon(ptBnd);
                        Region rgn2 = new Region(gp2);
                        anShape.Bounds.Union(rgn2);

                        // Update annotation touch detection core
                        if (_touchUIMode)
                        {
                            anShape.TouchCore.Union(rgn2);
                        }

                        rgn2.Dispose();
                        gp2.Dispose();
                    }
                    #endregion

                    #region Draw Handles and Connecting Lines

                    // Clear single-point handles and dragLines from previous attributes changes
                    anShape.ClearHandles();

                    // Clear current dragLines from previous attribute changes if polygon/polyline
                    if (bPolygon)
                    {
                        // Handles and drag lines are cleared on every draw, selected or not. An
                        // unselected annotation therefore has none, and handle hit tests work only
                        // after a selected draw.
                        anPolygon.ClearLines();
                    }

                    // Draw handles if annotation is selected
                    if (selected)
                    {
                        // Setup drag handle placement objects
                        Pen pnHndl = new Pen(Color.Black, 0.0F);
                        // Handles are white circles with a black hairline rim. The rotation handle
                        // is light green, and the zoom target handle is yellow.
                        SolidBrush bshHndl = new SolidBrush(Color.White);
                        SolidBrush bshHndlRot = new SolidBrush(Color.LightGreen);
                        SolidBrush bshHndlZm = new SolidBrush(Color.Yellow);

                        // Setup drag handles for polygon and polyline
                        // and draw handles and dragLines if not currently creating annotation
                        if (bPolygon)
                        {
                            // One handle per polygon vertex. While the polygon is being created
                            // the circles are not painted, but their handles are still registered
                            // so points can be grabbed.
                            for (int i = 0; i < ptLst.Length; i++)
                            {
                                // Draw handle
                                RectangleF rctPnt = new RectangleF(ptLst[i].X - _dragHandleRadius, ptLst[i].Y - _dragHandleRadius, _dragHandleRadius * 2, _dragHandleRadius * 2);
                                if (!anPolygon.Creating)
                                {
                                    grf.FillEllipse(bshHndl, rctPnt);
                                    grf.DrawEllipse(pnHndl, rctPnt);
                                }
                                // In touch mode the hit region grows by two radii on each side.
                                // Example: radius 5 gives a 10×10 circle and a 30×30 hit area.
                                if (_touchUIMode) // Add additional radius to handle if using touch UI
                                    rctPnt.Inflate(_dragHandleRadius * 2, _dragHandleRadius * 2);
                                GraphicsPath gpPnt = new GraphicsPath();
                                gpPnt.AddEllipse(rctPnt);
                                Region rgnPnt = new Region(gpPnt);
                                // Each handle stores its vertex, its hit region and the four-way
                                // move cursor. Its region is also added to Bounds so clicking a
                                // handle counts as hitting the annotation.
                                DragHandle dhPnt = new DragHandle(ptLst[i], rgnPnt, Cursors.SizeAll);
                                anShape.AddHandle(dhPnt);
                                anShape.Bounds.Union(rgnPnt);
                                gpPnt.Dispose();

                                // Get target drag line endpoints
                                PointF ptDragLn1 = ptLst[i];
                                PointF ptDragLn2 = PointF.Empty;

                                // Draw drag lines between handles
                                if (i < (anPolygon.NumPoints - 1))
                                {
                                    ptDragLn2 = ptLst[i + 1];
                                }
                                else
                                {
                                    ptDragLn2 = ptLst[0];
                                }

                                // Calculate points for drag area
                                DrawingMath.ShortenLine(ptDragLn2, ptDragLn1, 2);
                                DrawingMath.ShortenLine(ptDragLn1, ptDragLn2, 2);
                                // The clickable band around each edge is ±2 pixels, narrower than
                                // the lHandleOffset band used for bounds.
                                PointF ptDrgBnd1 = DrawingMath.Perpendicular(ptDragLn2, ptDragLn1, 2);
                                PointF ptDrgBnd2 = DrawingMath.Perpendicular(ptDragLn2, ptDragLn1, -2);
                                PointF ptDrgBnd3 = DrawingMath.Perpendicular(ptDragLn1, ptDragLn2, 2);
                                PointF ptDrgBnd4 = DrawingMath.Perpendicular(ptDragLn1, ptDragLn2, -2);

                                // Calculate screen area to take clicks on line
                                PointF[] ptsLnBnd = new PointF[6];
                                // Same six-point order as the bounds bands: start, one side, end,
                                // other side.
                                ptsLnBnd[0] = ptDragLn1;
                                ptsLnBnd[1] = ptDrgBnd1;
                                ptsLnBnd[2] = ptDrgBnd3;
                                ptsLnBnd[3] = ptDragLn2;
                                ptsLnBnd[4] = ptDrgBnd4;
                                ptsLnBnd[5] = ptDrgBnd2;

                                // Get clipping area and add it to Bounds
                                // Draw drag line
                                GraphicsPath gpLn = new GraphicsPath();
                                gpLn.AddPolygon(ptsLnBnd);
                                rgnPnt = new Region(gpLn);

                                // Setup dragLine handle
                                DragLine dlLn = new DragLine(ptDragLn1, ptDragLn2, rgnPnt, Cursors.Cross);
                                // The drag line, with cross cursor, is registered and its band
                                // added to the bounds.
                                anPolygon.AddLine(dlLn);
                                anPolygon.Bounds.Union(rgnPnt);
                                gpLn.Dispose();
                                
                            }
                        }
                        else if (bRoi && anRoi.PrimaryRoi != null)
                        {
                            // A ROI that has a PrimaryRoi gets one circle at the center of its
                            // rectangle instead of the nine resize handles.
                            PointF ptHndlMov = new PointF((rctImage.Left + rctImage.Right) / 2.0F, (rctImage.Top + rctImage.Bottom) / 2.0F);

                            RectangleF rctPnt = new RectangleF(ptHndlMov.X - _dragHandleRadius, ptHndlMov.Y - _dragHandleRadius,
                                                    _dragHandleRadius*2, _dragHandleRadius*2);

                            if (!(an.Creating))
                            {
                                // Draw handle
                                grf.FillEllipse(bshHndl, rctPnt);
                                grf.DrawEllipse(pnHndl, rctPnt);
                            }
  
                            if (_touchUIMode) // Add additional radius to handle if using touch UI
                                rctPnt.Inflate(_dragHandleRadius * 2, _dragHandleRadius * 2);
                        }
                        else
                        {
                            // Count of drag handles
                            int dhCnt = 9;
                            
                            // Temporary holders for handles and intersections
                            PointF[] ptsHndl = new PointF[dhCnt];
                            // ptsHndl holds where each circle is drawn, one radius outside the
                            // rectangle. ptsHndlBnds holds the point on the rectangle edge that
                            // the DragHandle stores. Index 0 is the rotation or zoom handle; 1 to
                            // 8 run clockwise from top middle.
                            PointF[] ptsHndlBnds = new PointF[dhCnt];
                            System.Windows.Forms.Cursor[] crsHndl = new System.Windows.Forms.Cursor[dhCnt];

                            #region Setup Handle Locations

                            // Create handle array, start at top middle, clock-wise, most are scale handles
                            if (bZoom)
                            {
                                // For a zoom, handle 0 sits at the center of the target rectangle
                                // rather than above the shape.
                                ptsHndl[0].X = (rctZoomRect.Left + rctZoomRect.Right) / 2;
                                ptsHndl[0].Y = (rctZoomRect.Top + rctZoomRect.Bottom) / 2;
                            }
                            else if (bScaleGrid)
                            {
                                ptsHndl[0].X = (rctImage.Left + rctImage.Right) / 2;
                                // The rotation handle sits above the top edge by the rotation
                                // length plus one radius. Example: top 75, length 20 and radius 5
                                // put its center at y 50.
                                ptsHndl[0].Y = rctImage.Top - _rotationHandleLength - _dragHandleRadius;
                            }
                            else
                            {
                                ptsHndl[0].X = (rctImage.Left + rctImage.Right) / 2;
                                ptsHndl[0].Y = rctImage.Top - _rotationHandleLength - _dragHandleRadius;
                            }

                            ptsHndlBnds[0] = ptsHndl[0];
                            // Handle 0 gets the rotate cursor except on ROIs, plots and region
                            // segments. A zoom then switches it to a diagonal resize cursor.
                            crsHndl[0] = (!bRoi && !bPlot && !bRegionSegment) ? DrawingTools.RotateCursor : Cursors.Default;

                            if (an is ZoomAnnotation)
                                crsHndl[0] = Cursors.SizeNESW;

                            ptsHndl[1].X = (rctImage.Left + rctImage.Right) / 2;
                            ptsHndl[1].Y = rctImage.Top - _dragHandleRadius;
                            ptsHndlBnds[1].X = (rctImage.Left + rctImage.Right) / 2;
                            ptsHndlBnds[1].Y = rctImage.Top;

                            // ROIs get the default cursor on every side handle. Only other shapes
                            // show resize arrows.
                            crsHndl[1] = (!bRoi) ? Cursors.SizeNS : Cursors.Default;

                            // Corner example: rectangle (90,75,20,10) with radius 5 draws the
                            // top-right circle at (115,70) and stores (110,75) in its handle.
                            ptsHndl[2].X = rctImage.Right + _dragHandleRadius;
                            ptsHndl[2].Y = rctImage.Top - _dragHandleRadius;
                            ptsHndlBnds[2].X = rctImage.Right;
                            ptsHndlBnds[2].Y = rctImage.Top;
                            crsHndl[2] = (!bRoi) ? Cursors.SizeNESW : Cursors.Default;

                            ptsHndl[3].X = rctImage.Right + _dragHandleRadius;
                            ptsHndl[3].Y = (rctImage.Top + rctImage.Bottom) / 2;
                            ptsHndlBnds[3].X = rctImage.Right;
                            ptsHndlBnds[3].Y = (rctImage.Top + rctImage.Bottom) / 2;
                            crsHndl[3] = (!bRoi) ? Cursors.SizeWE : Cursors.Default;

                            ptsHndl[4].X = rctImage.Right + _dragHandleRadius;
                            ptsHndl[4].Y = rctImage.Bottom + _dragHandleRadius;
                            ptsHndlBnds[4].X = rctImage.Right;
                            ptsHndlBnds[4].Y = rctImage.Bottom;
                            crsHndl[4] = (!bRoi) ? Cursors.SizeNWSE : Cursors.Default;

                            ptsHndl[5].X = (rctImage.Left + rctImage.Right) / 2;
                            ptsHndl[5].Y = rctImage.Bottom + _dragHandleRadius;
                            ptsHndlBnds[5].X = (rctImage.Left + rctImage.Right) / 2;
                            ptsHndlBnds[5].Y = rctImage.Bottom;
                            crsHndl[5] = (!bRoi) ? Cursors.SizeNS : Cursors.Default;

                            ptsHndl[6].X = rctImage.Left - _dragHandleRadius;
                            ptsHndl[6].Y = rctImage.Bottom + _dragHandleRadius;
                            ptsHndlBnds[6].X = rctImage.Left;
                            ptsHndlBnds[6].Y = rctImage.Bottom;
                            crsHndl[6] = (!bRoi) ? Cursors.SizeNESW : Cursors.Default;

                            ptsHndl[7].X = rctImage.Left - _dragHandleRadius;
                            ptsHndl[7].Y = (rctImage.Top + rctImage.Bottom) / 2;
                            ptsHndlBnds[7].X = rctImage.Left;
                            ptsHndlBnds[7].Y = (rctImage.Top + rctImage.Bottom) / 2;
                            crsHndl[7] = (!bRoi) ? Cursors.SizeWE : Cursors.Default;

                            ptsHndl[8].X = rctImage.Left - _dragHandleRadius;
                            ptsHndl[8].Y = rctImage.Top - _dragHandleRadius;
                            ptsHndlBnds[8].X = rctImage.Left;
                            ptsHndlBnds[8].Y = rctImage.Top;
                            crsHndl[8] = (!bRoi) ? Cursors.SizeNWSE : Cursors.Default;

                            #endregion

                            #region Get Drag Handles
                            // Circle positions and stored points are both turned about loc by the
                            // negated angle, so the handles follow a rotated shape.
                            for (int i = 0; i < dhCnt; i++)
                            {
                                ptsHndl[i] = DrawingMath.RotatePoint(ptsHndl[i], loc, -anShape.Angle);
                                ptsHndlBnds[i] = DrawingMath.RotatePoint(ptsHndlBnds[i], loc, -anShape.Angle);
                            }


                            #region The Round Drag Handle

                            RectangleF rctPnt = RectangleF.Empty;

                            // Rotation (or zoom target) handle
                            if (!bRoi && !bPlot && !bRegionSegment)
                            {
                                // The green rotation circle appears on shapes other than ROIs,
                                // plots and region segments. For text it appears only when
                                // AutoSize is on, where it replaces the resize handles.
                                if (!(bText) || (bText && anText.AutoSize))
                                {
                                    // Draw top handle circle
                                    rctPnt = new RectangleF(ptsHndl[0].X - _dragHandleRadius, ptsHndl[0].Y - _dragHandleRadius, _dragHandleRadius * 2, _dragHandleRadius * 2);
                                    
                                    // Don't show handle while creating
                                    if (!an.Creating)
                                    {
                                        // A zoom's handle 0 is painted yellow at the target
                                        // center. Other shapes use the green rotation fill.
                                        if (bZoom)
                                        {
                                            grf.FillEllipse(bshHndlZm, rctPnt);
                                        }
                                        else
                                        {
                                            grf.FillEllipse(bshHndlRot, rctPnt);
                                        }

                                        grf.DrawEllipse(pnHndl, rctPnt);
                                    }
                                    
                                    if (_touchUIMode) // Add additional radius to handle if using touch UI
                                        rctPnt.Inflate(_dragHandleRadius * 2, _dragHandleRadius * 2);
                                }
                            }

                            // Handle 0's hit region is the rotation circle, or for a zoom the
                            // whole target rectangle, so dragging anywhere in the target moves it.
                            // For ROIs and plots nothing is added, and the path stays empty.
                            GraphicsPath gpPnt = new GraphicsPath();

                            // Rotation handle region
                            if (!bRoi && !bPlot)
                            {
                                if (!(bText) || (bText && anText.AutoSize))
                                {
                                    if (!(bZoom))
                                    {
                                        // Add top middle drag handle circle
                                        gpPnt.AddEllipse(rctPnt);
                                    }
                                }
                            }

                            if (bZoom)
                                gpPnt.AddRectangle(rctZoomRect);

                            // Handle 0 is registered in this branch whatever the shape, with a
                            // possibly empty region.
                            Region rgnPnt = new Region(gpPnt);
                            DragHandle dhPnt = new DragHandle(ptsHndlBnds[0], rgnPnt, crsHndl[0]);
                            anShape.AddHandle(dhPnt);
                            anShape.Bounds.Union(rgnPnt);
                            gpPnt.Dispose();
                            #endregion
                            
                            #region The Corners And Side's

                            // Only setup and draw drag handles if current selection is not a grid
                            if (!bScaleGrid)
                            {
                                // Only setup and draw drag handles if current selection is not text,
                                // OR current selection is text and NOT auto-sized
                                if (!(bText) || (bText && (!anText.AutoSize)))
                                {
                                    // Setup drag handles and bounds
                                    for (int i = 1; i < dhCnt; i++)
                                    {
                                        // Draw drag handle
                                        rctPnt = new RectangleF(ptsHndl[i].X - _dragHandleRadius, ptsHndl[i].Y - _dragHandleRadius, _dragHandleRadius * 2, _dragHandleRadius * 2);
                                        
                                        // Don't show handle while creating
                                        if (!an.Creating)
                                        {
                                            // Resize handles appear on every shape here except
                                            // scaled grids and auto-sized text. For text, resize
                                            // handles and the rotation circle therefore never show
                                            // together.
                                            grf.FillEllipse(bshHndl, rctPnt); 
                                            grf.DrawEllipse(pnHndl, rctPnt);
                                        }
                                        
                                        if (_touchUIMode) // Add additional radius to handle if using touch UI
                                            rctPnt.Inflate(_dragHandleRadius * 2, _dragHandleRadius * 2);
                                        
                                        // Each resize circle becomes a handle with its edge point
                                        // and the cursor chosen above, and its region is unioned
                                        // into Bounds.
                                        gpPnt = new GraphicsPath();
                                        
                                        gpPnt.AddEllipse(rctPnt);
                                        rgnPnt = new Region(gpPnt);
                                        dhPnt = new DragHandle(ptsHndlBnds[i], rgnPnt, crsHndl[i]);
                                        anShape.AddHandle(dhPnt);
                                        anShape.Bounds.Union(rgnPnt);
                                        gpPnt.Dispose();
                                    }
                                }
                            }   
                            #endregion
                            #endregion

                        }

                        // Release mouse tracker pens and brushes
                        pnHndl.Dispose();
                        bshHndl.Dispose();
                        bshHndlRot.Dispose();
                        bshHndlZm.Dispose();
                    }

                    #endregion
                }
                #endregion
                #region Annotation other than shape annotation
                else
                {
                    #region Draw Polyline
                    // Polylines are drawn and hit-tested here, and the method returns at the end
                    // of this block.
                    if (anPolyline != null)
                    {
                        #region Setup Colors And Points

                        // Calculate shadow and higlight points for line highlight and shadow
                        if (anPolyline.ShowShadow)
                        {
                            // Shadow and highlight points are offset as for polygons: shadow
                            // down-right, highlight up-left.
                            ptsSp = new PointF[ptLst.Length];
                            for (int i = 0; i < ptLst.Length; i++)
                                ptsSp[i] = new PointF(ptLst[i].X + anPolyline.ShadowOffset, ptLst[i].Y + anPolyline.ShadowOffset);
                        }
                        if (anPolyline.ShowHighlight)
                        {
                            ptsHp = new PointF[ptLst.Length];
                            for (int i = 0; i < ptLst.Length; i++)
                                ptsHp[i] = new PointF(ptLst[i].X - anPolyline.HighlightOffset, ptLst[i].Y - anPolyline.HighlightOffset);
                        }
                        #endregion

                        #region Line Drawing
                        // Drawing order is shadow, highlight, then the line on top.
                        if (anPolyline.ShowShadow)
                        {
                            // Draw shadow
                            Pen pnShw = new Pen(anPolyline.ShadowColor, aLineWidth);
                            grf.DrawLines(pnShw, ptsSp);
                            pnShw.Dispose();
                        }
                        if (anPolyline.ShowHighlight)
                        {
                            // Draw highlight
                            Pen pnHglt = new Pen(anPolyline.HighlightColor, aLineWidth);
                            grf.DrawLines(pnHglt, ptsHp);
                            pnHglt.Dispose();
                        }

                        // Draw line
                        Pen pn = new Pen(anPolyline.LineColor, aLineWidth);
                        grf.DrawLines(pn, ptLst);
                        pn.Dispose();

                        #endregion

                        #region Update Annotation Bounds

                        // Bounds are built from the annotation's own screen points, not from
                        // ptLst. Each segment adds a six-point band lHandleOffset wide. Bounds was
                        // cleared at the top, so the first segment's band becomes the region and
                        // later bands are unioned into it.
                        for (int i = 0; i < anPolyline.NumPoints - 1; i++)
                        {
                            // Get target line endpoints
                            PointF ptLn1 = anPolyline.PointsScreen[i];
                            PointF ptLn2 = PointF.Empty;

                            // Attach bounds segments line between handles
                            if (i < (anPolyline.NumPoints - 1))
                            {
                                ptLn2 = anPolyline.PointsScreen[i + 1];

                                // Calculate points for bounds clip area
                                DrawingMath.ShortenLine(ptLn2, ptLn1, lHandleOffset);
                                DrawingMath.ShortenLine(ptLn1, ptLn2, lHandleOffset);
                                PointF ptBnd1 = DrawingMath.Perpendicular(ptLn2, ptLn1, lHandleOffset);
                                PointF ptBnd2 = DrawingMath.Perpendicular(ptLn2, ptLn1, -lHandleOffset);
                                PointF ptBnd3 = DrawingMath.Perpendicular(ptLn1, ptLn2, lHandleOffset);
                                PointF ptBnd4 = DrawingMath.Perpendicular(ptLn1, ptLn2, -lHandleOffset);

                                // Calculate screen area for bounds
                                PointF[] ptsLnBnd = new PointF[6];
                                ptsLnBnd[0] = ptLn1;
                                ptsLnBnd[1] = ptBnd1;
                                ptsLnBnd[2] = ptBnd3;
                                ptsLnBnd[3] = ptLn2;
                                ptsLnBnd[4] = ptBnd4;
                                ptsLnBnd[5] = ptBnd2;

                                // Get region for attachment to bounds
                                GraphicsPath gpLn = new GraphicsPath();
                                gpLn.AddPolygon(ptsLnBnd);
                                Region rgnPnt = new Region(gpLn);
                                
                                // Add region outline to existing bounds
                                if (anPolyline.Bounds == null)
                                    anPolyline.Bounds = rgnPnt;
                                else
                                    anPolyline.Bounds.Union(rgnPnt);
                                
                                gpLn.Dispose();
                            }
                            
                        }

                        // Update annotation touch detection core
                        if (_touchUIMode)
                        {
                            // The touch core is copied from Bounds through its region data, making
                            // it a separate Region. Handle areas unioned into Bounds afterwards
                            // are not added to it.
                            anPolyline.TouchCore = new Region(anPolyline.Bounds.GetRegionData());
                        }

                        #endregion

                        #region Draw Handles
                        // Clear single-point handles from previous attributes changes
                        anPolyline.ClearHandles();

                        // Clear line handles from previous attribute changes
                        anPolyline.ClearLines();

                        // Draw handles if annotation selected
                        if (selected)
                        {
                            // Setup drag handle placement objects
                            Pen pnHndl = new Pen(Color.Black, 0.0F);
                            // Handle drawing follows the polygon pattern, but has no closing
                            // segment back to the first point.
                            SolidBrush bshHndl = new SolidBrush(Color.White);
                            SolidBrush bshHndlRot = new SolidBrush(Color.LightGreen);

                            // Draw handles
                            for (int i = 0; i < anPolyline.NumPoints; i++)
                            {
                                // Draw handle
                                RectangleF rctPnt = new RectangleF(anPolyline.PointsScreen[i].X - _dragHandleRadius, anPolyline.PointsScreen[i].Y - _dragHandleRadius, _dragHandleRadius * 2, _dragHandleRadius * 2);
                                // Handles are registered even while the polyline is being created;
                                // only painting is skipped.
                                if (!an.Creating)
                                {
                                    grf.FillEllipse(bshHndl, rctPnt);
                                    grf.DrawEllipse(pnHndl, rctPnt);
                                }
                                
                                if (_touchUIMode) // Add additional radius to handle if using touch UI
                                    rctPnt.Inflate(_dragHandleRadius * 2, _dragHandleRadius * 2);
                                
                                GraphicsPath gpPnt = new GraphicsPath();
                                gpPnt.AddEllipse(rctPnt);
                                Region rgnPnt = new Region(gpPnt);
                                // Each handle stores its screen point and the move cursor, and its
                                // region is added to Bounds.
                                DragHandle dhPnt = new DragHandle(anPolyline.PointsScreen[i], rgnPnt, Cursors.SizeAll);
                                anPolyline.AddHandle(dhPnt);
                                anPolyline.Bounds.Union(rgnPnt);
                                gpPnt.Dispose();

                                // Get target line endpoints
                                PointF ptLn1 = anPolyline.PointsScreen[i];
                                PointF ptLn2 = PointF.Empty;

                                // Draw drag line between handles
                                if (i < (anPolyline.NumPoints - 1))
                                {
                                    ptLn2 = anPolyline.PointsScreen[i + 1];

                                    // Calculate points for bounds clip area
                                    DrawingMath.ShortenLine(ptLn2, ptLn1, 2);
                                    DrawingMath.ShortenLine(ptLn1, ptLn2, 2);
                                    // Drag-line bands are ±2 pixels, narrower than the
                                    // lHandleOffset bounds bands.
                                    PointF ptLnBnd1 = DrawingMath.Perpendicular(ptLn2, ptLn1, 2);
                                    PointF ptLnBnd2 = DrawingMath.Perpendicular(ptLn2, ptLn1, -2);
                                    PointF ptLnBnd3 = DrawingMath.Perpendicular(ptLn1, ptLn2, 2);
                                    PointF ptLnBnd4 = DrawingMath.Perpendicular(ptLn1, ptLn2, -2);

                                    // Calculate screen area to take clicks at
                                    PointF[] ptsLnBnd = new PointF[6];
                                    ptsLnBnd[0] = ptLn1;
                                    ptsLnBnd[1] = ptLnBnd1;
                                    ptsLnBnd[2] = ptLnBnd3;
                                    ptsLnBnd[3] = ptLn2;
                                    ptsLnBnd[4] = ptLnBnd4;
                                    ptsLnBnd[5] = ptLnBnd2;

                                    // Get region for attachment to bounds
                                    gpPnt = new GraphicsPath();
                                    gpPnt.AddPolygon(ptsLnBnd);
                                    rgnPnt = new Region(gpPnt);

                                    // Setup drag line handle
                                    DragLine dlLn = new DragLine(ptLn1, ptLn2, rgnPnt, Cursors.Cross);
                                    // The drag line, with cross cursor, is registered and its band
                                    // added to Bounds.
                                    anPolyline.AddLine(dlLn);
                                    anPolyline.Bounds.Union(rgnPnt);
                                    gpPnt.Dispose();
                                }
                            }

                            // Release mouse tracker pens and brushes
                            pnHndl.Dispose();
                            bshHndl.Dispose();
                            bshHndlRot.Dispose();
                        }
                        #endregion

                        // Returning keeps the polyline out of the measurement, marker and line
                        // sections below.
                        return;
                    }
                    #endregion

                    #region Draw Measurement
                    else if (anMeasurement != null)
                    {
                        #region Draw While Creating
                        // While being created, a measurement is drawn as a single line from loc to
                        // end, with optional shadow and highlight. It returns before any bounds or
                        // handles are built, so Bounds stays null until creation ends.
                        if (anMeasurement.Creating)
                        {
                            Pen pn = new Pen(anMeasurement.LineColor, aLineWidth);
                            Pen pnShw = new Pen(anMeasurement.ShadowColor, aLineWidth);
                            Pen pnHglt = new Pen(anMeasurement.HighlightColor, aLineWidth);

                            PointF ptLoc1 = new PointF(loc.X + anMeasurement.ShadowOffset, loc.Y + anMeasurement.ShadowOffset);
                            PointF ptEnd1 = new PointF(end.X + anMeasurement.ShadowOffset, end.Y + anMeasurement.ShadowOffset);
                            PointF ptLoc2 = new PointF(loc.X - anMeasurement.HighlightOffset, loc.Y - anMeasurement.HighlightOffset);
                            PointF ptEnd2 = new PointF(end.X - anMeasurement.HighlightOffset, end.Y - anMeasurement.HighlightOffset);

                            if (anMeasurement.ShowShadow)
                            {
                                grf.DrawLine(pnShw, ptLoc1, ptEnd1);
                            }
                            if (anMeasurement.ShowHighlight)
                            {
                                grf.DrawLine(pnHglt, ptLoc2, ptEnd2);
                            }

                            // Draw line from start to current point
                            grf.DrawLine(pn, loc, end);

                            pnHglt.Dispose();
                            pnShw.Dispose();
                            pn.Dispose();
                            // Early exit for the creation preview.
                            return;
                        }
                        #endregion

                        #region Setup Colors And Points

                        // Calculate shadow and higlight points for line highlight and shadow
                        if (anMeasurement.ShowShadow)
                        {
                            // Shadow and highlight points are offset as for polylines.
                            ptsSp = new PointF[ptLst.Length];
                            for (int i = 0; i < ptLst.Length; i++)
                                ptsSp[i] = new PointF(ptLst[i].X + anMeasurement.ShadowOffset, ptLst[i].Y + anMeasurement.ShadowOffset);
                        }
                        if (anMeasurement.ShowHighlight)
                        {
                            ptsHp = new PointF[ptLst.Length];
                            for (int i = 0; i < ptLst.Length; i++)
                                ptsHp[i] = new PointF(ptLst[i].X - anMeasurement.HighlightOffset, ptLst[i].Y - anMeasurement.HighlightOffset);
                        }
                        #endregion

                        #region Text Frame
                        // The text frame gets 2 pixels of padding on every side.
                        float txtTextFrameBorderPushBackValue = 2.0F;
                        PointF txtTextScreenCenterPt = PointF.Empty;
                        RectangleF txtTextFrame = RectangleF.Empty;
                        Region txtSavedClipRegion = null;

                        // Screen position of the value text, where Empty means none.
                        txtTextScreenCenterPt = anMeasurement.ValueDispScreen;

                        if ((anMeasurement.ValueDisplay != null) &&
                            (anMeasurement.ValueDisplay.Length > 0) &&
                            (txtTextScreenCenterPt != PointF.Empty))
                        {
                            // Calculate display text bounds in final screen location
                            // use bounds for correcting text display position and estimating push-back values from image border
                            SizeF szTextDisplay = grf.MeasureString(anMeasurement.ValueDisplay, anMeasurement.TextDisplayFont);
                            
                            // The frame is the measured text plus padding, centered on the display
                            // point. Example: text 40×14 at (100,50) gives (78,41,44,18).
                            txtTextFrame = new RectangleF(
                                txtTextScreenCenterPt.X - txtTextFrameBorderPushBackValue - szTextDisplay.Width / 2.0F,
                                txtTextScreenCenterPt.Y - txtTextFrameBorderPushBackValue - szTextDisplay.Height / 2.0F,
                                szTextDisplay.Width + 2.0F * txtTextFrameBorderPushBackValue,
                                szTextDisplay.Height + 2.0F * txtTextFrameBorderPushBackValue);

                            // The frame is kept inside the current clip bounds. The checks run
                            // top, bottom, left, right, so when the frame is larger than the clip
                            // the bottom and right edges win.
                            RectangleF clpTextFrame = grf.ClipBounds; //clip rectangle based on image size for zoom value doesn't matter

                            if (txtTextFrame.Top < clpTextFrame.Top)
                                txtTextFrame.Location = new PointF(txtTextFrame.Location.X, clpTextFrame.Top);
                            
                            if (txtTextFrame.Bottom > clpTextFrame.Bottom)
                                txtTextFrame.Location = new PointF(txtTextFrame.Location.X, clpTextFrame.Bottom - txtTextFrame.Height);

                            if (txtTextFrame.Left < clpTextFrame.Left)
                                txtTextFrame.Location = new PointF(clpTextFrame.Left, txtTextFrame.Location.Y);

                            if (txtTextFrame.Right > clpTextFrame.Right)
                                txtTextFrame.Location = new PointF(clpTextFrame.Right - txtTextFrame.Width, txtTextFrame.Location.Y);

                            // The center is recomputed after clamping. The text handle and the
                            // drawn text then use the moved frame.
                            txtTextScreenCenterPt = new PointF(txtTextFrame.Left + txtTextFrame.Width / 2.0F, txtTextFrame.Top + txtTextFrame.Height / 2.0F);

                            // The clip is saved, then the frame is cut out of it, so the
                            // measurement lines stop at the frame's edge instead of crossing the
                            // text.
                            txtSavedClipRegion = grf.Clip; //save clipping region

                            //don't want to overlap clip region inner bound lines, causes artifacts showing image space between lines (solution is to draw first and remove the overlap)
                            grf.ExcludeClip(Rectangle.Round(txtTextFrame));
                        }                        
                        #endregion

                        #region Line Drawing
                        
                        // Drawing order is shadow, highlight, then the line, all under the clip
                        // that excludes the text frame.
                        if (anMeasurement.ShowShadow)
                        {
                            // Draw shadow
                            Pen pnShw = new Pen(anMeasurement.ShadowColor, aLineWidth);
                            grf.DrawLines(pnShw, ptsSp);
                            pnShw.Dispose();
                        }
                        if (anMeasurement.ShowHighlight)
                        {
                            // Draw highlight
                            Pen pnHglt = new Pen(anMeasurement.HighlightColor, aLineWidth);
                            grf.DrawLines(pnHglt, ptsHp);
                            pnHglt.Dispose();
                        }

                        // Draw line
                        Pen pnLne = new Pen(anMeasurement.LineColor, aLineWidth);
                        grf.DrawLines(pnLne, ptLst); 
                        pnLne.Dispose();

                        // Restore clip region if it was set
                        if (txtSavedClipRegion != null)
                        {
                            // The saved clip is restored before the angle arc and the text are
                            // drawn.
                            grf.Clip = txtSavedClipRegion;
                            txtSavedClipRegion = null;
                        }
                        #endregion

                        #region Angle Indicator Drawing (Only For Angle Measurement)
                        if (anMeasAngle != null)
                        {
                            // The arc is centered on the second screen point, taken as the vertex.
                            // Its diameter equals the distance from the vertex to
                            // AveragePointScreen. Example: vertex (0,0) and average (30,40) give a
                            // diameter of 50, a circle of radius 25.
                            PointF vertex = anMeasurement.PointsScreen[1];
                            PointF avgAnchor = anMeasurement.AveragePointScreen;

                            // Get on-screen location of arc
                            float dltX = avgAnchor.X - vertex.X;
                            float dltY = avgAnchor.Y - vertex.Y;
                            float diag = (float)Math.Sqrt(dltX * dltX + dltY * dltY);

                            RectangleF arcRct = new RectangleF(
                                vertex.X - diag / 2,
                                vertex.Y - diag / 2,
                                diag,
                                diag);

                            // Setup and calculate chopping mask for arc superposition
                            txtSavedClipRegion = grf.Clip;
                            
                            // The angle's screen points form a polygon used to clip the circle, so
                            // only one part of it shows as an arc.
                            PointF[] pts = new PointF[anMeasAngle.PointsScreen.Length];

                            for (int i = 0; i < pts.Length; i++)
                                pts[i] = anMeasAngle.PointsScreen[i];

                            GraphicsPath gp = new GraphicsPath();
                            gp.AddPolygon(pts);
                            Region rgn = new Region(gp);
                            gp.Dispose();

                            // ShowAcute replaces the clip with the polygon, leaving the arc inside
                            // the angle. Otherwise the polygon is excluded, leaving the arc
                            // outside it.
                            if (anMeasAngle.ShowAcute)
                                grf.Clip = rgn;
                            else
                                grf.ExcludeClip(rgn);

                            // The arc is a dashed full ellipse, and the clip decides which part is
                            // visible.
                            Pen pn = new Pen(anMeasurement.LineColor, aLineWidth);
                            pn.DashStyle = DashStyle.Dash;
                            grf.DrawEllipse(pn, arcRct);
                            pn.Dispose();

                            // Restore clip region if it was set
                            if (txtSavedClipRegion != null)
                            {
                                // The clip is restored so the text and later drawing are not
                                // confined to the arc mask.
                                grf.Clip = txtSavedClipRegion;
                                txtSavedClipRegion = null;
                            }
                        }
                        #endregion

                        #region Text Drawing
                        
                        // If measurement value displayed and point inside rectangle
                        if (!(txtTextFrame.IsEmpty))
                        {
                            // Text is drawn inside the clamped frame, offset by the padding, after
                            // the clip has been restored.
                            SolidBrush bshText = new SolidBrush(anMeasurement.LineColor);
                            grf.DrawString(anMeasurement.ValueDisplay,
                                anMeasurement.TextDisplayFont,
                                bshText,
                                new PointF(txtTextFrame.X + txtTextFrameBorderPushBackValue, txtTextFrame.Y + txtTextFrameBorderPushBackValue));
                            bshText.Dispose();
                        }
                        #endregion
                        
                        #region Update Annotation Bounds

                        // Segment bands of width lHandleOffset are built as for polylines,
                        // starting from the null Bounds cleared at the top.
                        for (int i = 0; i < anMeasurement.NumPoints - 1; i++)
                        {
                            // Get target line endpoints
                            PointF ptLn1 = anMeasurement.PointsScreen[i];
                            PointF ptLn2 = PointF.Empty;

                            if (i < (anMeasurement.NumPoints - 1))
                            {
                                ptLn2 = anMeasurement.PointsScreen[i + 1];

                                // Calculate points for drag area
                                DrawingMath.ShortenLine(ptLn2, ptLn1, lHandleOffset);
                                DrawingMath.ShortenLine(ptLn1, ptLn2, lHandleOffset);
                                PointF ptLnBnd1 = DrawingMath.Perpendicular(ptLn2, ptLn1, lHandleOffset);
                                PointF ptLnBnd2 = DrawingMath.Perpendicular(ptLn2, ptLn1, -lHandleOffset);
                                PointF ptLnBnd3 = DrawingMath.Perpendicular(ptLn1, ptLn2, lHandleOffset);
                                PointF ptLnBnd4 = DrawingMath.Perpendicular(ptLn1, ptLn2, -lHandleOffset);

                                // Calculate screen area to take clicks at
                                PointF[] ptsLnBnd = new PointF[6];
                                ptsLnBnd[0] = ptLn1;
                                ptsLnBnd[1] = ptLnBnd1;
                                ptsLnBnd[2] = ptLnBnd3;
                                ptsLnBnd[3] = ptLn2;
                                ptsLnBnd[4] = ptLnBnd4;
                                ptsLnBnd[5] = ptLnBnd2;

                                // Get region for attachment to bounds
                                GraphicsPath gpLn = new GraphicsPath();
                                gpLn.AddPolygon(ptsLnBnd);
                                Region rgnPnt = new Region(gpLn);
                                
                                // Add region outline to existing bounds
                                if (anMeasurement.Bounds == null)
                                    anMeasurement.Bounds = rgnPnt;
                                else
                                    anMeasurement.Bounds.Union(rgnPnt);
                                
                                gpLn.Dispose();
                            }
                              
                        }
                        
                        // Consider the viewable value string to be a part of the measurement bounds
                        if (!(txtTextFrame.IsEmpty))
                        {
                            // The text frame is added to the bounds, so clicking the value selects
                            // the measurement.
                            GraphicsPath gpLn = new GraphicsPath();
                            gpLn.AddRectangle(txtTextFrame);
                            anMeasurement.Bounds.Union(new Region(gpLn));
                            gpLn.Dispose();
                        }

                        // Update annotation touch detection core
                        if (_touchUIMode)
                        {
                            // The touch core is copied from Bounds before handle regions are
                            // added, as for polylines.
                            anMeasurement.TouchCore = new Region(anMeasurement.Bounds.GetRegionData());
                        }
                        #endregion

                        #region Draw Handles

                        // Clear single-point handles from previous attributes changes
                        anMeasurement.ClearHandles();

                        // Clear line handles from previous attribute changes
                        anMeasurement.ClearLines();

                        // Draw handles if annotation selected
                        if (selected)
                        {
                            // Setup drag handle placement objects
                            Pen pnHndl = new Pen(Color.Black, 0.0F);
                            // Vertex handles and drag lines follow the polyline pattern.
                            SolidBrush bshHndl = new SolidBrush(Color.White);
                            SolidBrush bshHndlRot = new SolidBrush(Color.LightGreen);

                            // Draw handles
                            for (int i = 0; i < anMeasurement.NumPoints; i++)
                            {
                                // Draw vertex drag handle
                                RectangleF rctPnt = new RectangleF(anMeasurement.PointsScreen[i].X - _dragHandleRadius, anMeasurement.PointsScreen[i].Y - _dragHandleRadius, _dragHandleRadius * 2, _dragHandleRadius * 2);
                                // Handles are still registered while creating, though this branch
                                // is only reached after creation has ended.
                                if (!an.Creating)
                                {
                                    grf.FillEllipse(bshHndl, rctPnt);
                                    grf.DrawEllipse(pnHndl, rctPnt);
                                }
                                if (_touchUIMode) // Add additional radius to handle if using touch UI
                                    rctPnt.Inflate(_dragHandleRadius * 2, _dragHandleRadius * 2);
                                GraphicsPath gpPnt = new GraphicsPath();
                                gpPnt.AddEllipse(rctPnt);
                                Region rgnPnt = new Region(gpPnt);
                                DragHandle dhPnt = new DragHandle(anMeasurement.PointsScreen[i], rgnPnt, Cursors.SizeAll);
                                anMeasurement.AddHandle(dhPnt);
                                anMeasurement.Bounds.Union(rgnPnt);
                                gpPnt.Dispose();

                                // Get target drag line endpoints
                                PointF ptDragLn1 = anMeasurement.PointsScreen[i];
                                PointF ptDragLn2 = PointF.Empty;

                                // Draw drag lines between handles
                                if (i < (anMeasurement.NumPoints - 1))
                                {
                                    ptDragLn2 = anMeasurement.PointsScreen[i + 1];
                                    
                                    // Calculate points for drag area
                                    DrawingMath.ShortenLine(ptDragLn2, ptDragLn1, 2);
                                    // The drag-line band is ±2 pixels around each segment.
                                    DrawingMath.ShortenLine(ptDragLn1, ptDragLn2, 2);
                                    PointF ptDrgBnd1 = DrawingMath.Perpendicular(ptDragLn2, ptDragLn1, 2);
                                    PointF ptDrgBnd2 = DrawingMath.Perpendicular(ptDragLn2, ptDragLn1, -2);
                                    PointF ptDrgBnd3 = DrawingMath.Perpendicular(ptDragLn1, ptDragLn2, 2);
                                    PointF ptDrgBnd4 = DrawingMath.Perpendicular(ptDragLn1, ptDragLn2, -2);

                                    // Calculate screen area to take clicks on line
                                    PointF[] ptsLnBnd = new PointF[6];
                                    ptsLnBnd[0] = ptDragLn1;
                                    ptsLnBnd[1] = ptDrgBnd1;
                                    ptsLnBnd[2] = ptDrgBnd3;
                                    ptsLnBnd[3] = ptDragLn2;
                                    ptsLnBnd[4] = ptDrgBnd4;
                                    ptsLnBnd[5] = ptDrgBnd2;

                                    // Get clipping area and add it to annotation's Bounds region
                                    // Draw drag line
                                    gpPnt = new GraphicsPath();
                                    gpPnt.AddPolygon(ptsLnBnd);
                                    rgnPnt = new Region(gpPnt);

                                    // Setup drag line handle
                                    DragLine dlLn = new DragLine(ptDragLn1, ptDragLn2, rgnPnt, Cursors.Cross);
                                    // Each segment's drag line is registered and its band unioned
                                    // into Bounds.
                                    anMeasurement.AddLine(dlLn);
                                    anMeasurement.Bounds.Union(rgnPnt);
                                    gpPnt.Dispose();
                                }                            
                            }

                            // Draw drag handle for text box in measurement
                            if (!(txtTextFrame.IsEmpty))
                            {
                                // Draw vertex drag handle
                                GraphicsPath gpPnt = new GraphicsPath();
                                gpPnt.AddRectangle(txtTextFrame);
                                Region rgnPnt = new Region(gpPnt);
                                // The text frame gets its own move handle at its center, so the
                                // value label can be dragged on its own.
                                DragHandle dhPnt = new DragHandle(txtTextScreenCenterPt, rgnPnt, Cursors.SizeAll);
                                anMeasurement.AddHandle(dhPnt);
                                anMeasurement.Bounds.Union(rgnPnt);
                                gpPnt.Dispose();
                            }

                            // Release mouse tracker pens and brushes
                            pnHndl.Dispose();
                            bshHndl.Dispose();
                            bshHndlRot.Dispose();
                        }
                        #endregion

                        // Returning keeps measurements out of the marker and line sections.
                        return;
                    }
                    #endregion

                    #region Draw Marker (Bullseye)
                    ManualDistanceMarker anMarker = an as ManualDistanceMarker;
                    CalculatedDistanceMarker anCalcDist = an as CalculatedDistanceMarker;
                    
                    if ((anMarker != null) || (anCalcDist != null))
                    {
                        // Both marker types use the same bitmap. A manual marker is centered on
                        // loc. A calculated marker is centered halfway between loc and end.
                        Bitmap bm = _marker_0;
                        Point pt1 = Point.Round(end);
                        Point pt2 = Point.Round(loc);
                        // Example: loc (10,10) and end (30,20) give integer half-offsets (10,5),
                        // so a calculated marker centers on (20,15) before the half-bitmap shift.
                        Point pt = pt2;

                        // if CalculatedDistanceMarker
                        if (anCalcDist != null)
                            pt.Offset((pt1.X - pt2.X) / 2, (pt1.Y - pt2.Y) / 2);

                        // Moves from the center to the bitmap's top-left corner.
                        pt.Offset(-bm.Width / 2, -bm.Height / 2);
                        // The container's shared color map is rewritten on each draw with this
                        // annotation's line color. The remap table then recolors the bitmap's
                        // mapped color on output.
                        _colorMap[0].NewColor = an.LineColor;
                        ImageAttributes atr = new ImageAttributes();
                        atr.SetRemapTable(_colorMap);
                        Rectangle rct = new Rectangle(pt, new Size(bm.Width, bm.Height));
                        // The bitmap is drawn at natural size with the remap applied.
                        grf.DrawImage(bm, rct, 0, 0, bm.Width, bm.Height, GraphicsUnit.Pixel, atr);
                        Pen pnCross = new Pen(Color.White);
                        // A white X reaching 5 pixels each way marks loc, even for a calculated
                        // marker whose bitmap sits at the midpoint.
                        grf.DrawLine(pnCross, pt2.X - 5, pt2.Y - 5, pt2.X + 5, pt2.Y + 5);
                        grf.DrawLine(pnCross, pt2.X + 5, pt2.Y - 5, pt2.X - 5, pt2.Y + 5);
                        // The bitmap rectangle is the marker's hit area.
                        an.Bounds = new Region(rct);
                        
                        // Update annotation touch detection core
                        if (_touchUIMode)
                        {
                            // The same rectangle becomes the touch core.
                            an.TouchCore = new Region(rct);
                        }

                        // Draw handles if annotation is selected
                        if (selected && anMarker != null)
                        {
                            // Setup drag handle placement objects
                            Pen pnHndl = new Pen(Color.Black, 0.0F);
                            // Only manual markers get a center circle when selected. No DragHandle
                            // is registered for it.
                            SolidBrush bshHndl = new SolidBrush(Color.White);

                            // Draw handle
                            PointF ptHndlMov = new PointF((rct.Left + rct.Right) / 2.0F, (rct.Top + rct.Bottom) / 2.0F);

                            RectangleF rctPnt = new RectangleF(ptHndlMov.X - _dragHandleRadius, ptHndlMov.Y - _dragHandleRadius,
                                                                _dragHandleRadius * 2, _dragHandleRadius * 2);

                            if (!(an.Creating))
                            {
                                // Draw handle
                                grf.FillEllipse(bshHndl, rctPnt);
                                grf.DrawEllipse(pnHndl, rctPnt);
                            }

                            // Release mouse tracker pens and brushes
                            pnHndl.Dispose();
                            bshHndl.Dispose();
                        }

                        // A manual marker ends here. A calculated marker continues into the line
                        // section, which draws only if it also casts to LineAnnotation.
                        if (anMarker != null)
                            return;
                    }
                    #endregion

                    #region Draw Line
                    // A line is drawn from loc to end. It gets shadow and highlight copies,
                    // optional arrowheads, a hit band and, when selected, endpoint handles.
                    LineAnnotation anLine = an as LineAnnotation;
                    if (anLine != null)
                    {
                        Pen pn = new Pen(anLine.LineColor, aLineWidth);
                        Pen pnShw = new Pen(anLine.ShadowColor, aLineWidth);
                        Pen pnHglt = new Pen(anLine.HighlightColor, aLineWidth);

                        // Shadow endpoints move down-right and highlight endpoints up-left. The
                        // arrowhead shadows also use these shifted endpoints.
                        PointF ptLoc1 = new PointF(loc.X + anLine.ShadowOffset, loc.Y + anLine.ShadowOffset);
                        PointF ptEnd1 = new PointF(end.X + anLine.ShadowOffset, end.Y + anLine.ShadowOffset);
                        PointF ptLoc2 = new PointF(loc.X - anLine.HighlightOffset, loc.Y - anLine.HighlightOffset);
                        PointF ptEnd2 = new PointF(end.X - anLine.HighlightOffset, end.Y - anLine.HighlightOffset);
                        
                        // Draw shadow and highlight if shadow line
                        if (anLine.ShowShadow)
                        {
                            grf.DrawLine(pnShw, ptLoc1, ptEnd1);
                        }
                        if (anLine.ShowHighlight)
                        {
                            grf.DrawLine(pnHglt, ptLoc2, ptEnd2);
                        }

                        // Draw line
                        grf.DrawLine(pn, loc, end);

                        // Draw arrows on start and end points
                        if (anLine.ArrowStart)
                        {
                            // The barbs start from the point DrawingMath.ShortenLine returns for
                            // end-to-loc with aLen. They sit at −aWid/2 and +aWid/2 perpendicular,
                            // and each is joined to loc. Example: aWid 8 puts the barbs 4 pixels
                            // to either side.
                            PointF slide = DrawingMath.ShortenLine(end, loc, aLen);
                            PointF pt1 = DrawingMath.Perpendicular(loc, slide, -aWid/2);
                            PointF pt2 = DrawingMath.Perpendicular(loc, slide, aWid/2);
                            // Draw shadow and higlight if arrows displayed
                            if (anLine.ShowShadow)
                            {
                                // Draw shadow
                                grf.DrawLine(pnShw, new PointF(pt1.X + anLine.ShadowOffset, pt1.Y + anLine.ShadowOffset), ptLoc1);
                            }
                            // Each barb is drawn as shadow, then highlight, then the barb itself,
                            // so the barb stays on top.
                            if (anLine.ShowHighlight)
                            {
                                // Draw highlight
                                grf.DrawLine(pnHglt, new PointF(pt1.X - anLine.HighlightOffset, pt1.Y - anLine.HighlightOffset), ptLoc2);
                            }

                            // Draw arrow
                            grf.DrawLine(pn, pt1, loc);

                            // Draw shadow and higlight if arrows displayed
                            if (anLine.ShowShadow)
                            {
                                // Draw shadow
                                grf.DrawLine(pnShw, new PointF(pt2.X + anLine.ShadowOffset, pt2.Y + anLine.ShadowOffset), ptLoc1);
                            }
                            if (anLine.ShowHighlight)
                            {
                                // Draw highlight
                                grf.DrawLine(pnHglt, new PointF(pt2.X - anLine.HighlightOffset, pt2.Y - anLine.HighlightOffset), ptLoc2);
                            }

                            // Draw arrow
                            grf.DrawLine(pn, pt2, loc);
                        }
                        if (anLine.ArrowEnd)
                        {
                            // The end arrow mirrors the start arrow: the barbs are based on
                            // loc-to-end and joined to end.
                            PointF slide = DrawingMath.ShortenLine(loc, end, aLen);
                            PointF pt1 = DrawingMath.Perpendicular(end, slide, -aWid/2);
                            PointF pt2 = DrawingMath.Perpendicular(end, slide, aWid/2);

                            // Draw shadow and higlight if arrows displayed
                            if (anLine.ShowShadow)
                            {
                                // Draw shadow
                                grf.DrawLine(pnShw, new PointF(pt1.X + anLine.ShadowOffset, pt1.Y + anLine.ShadowOffset), ptEnd1);
                            }
                            if (anLine.ShowHighlight)
                            {
                                // Draw highlight
                                grf.DrawLine(pnHglt, new PointF(pt1.X - anLine.HighlightOffset, pt1.Y - anLine.HighlightOffset), ptEnd2);
                            }

                            // Draw arrow
                            grf.DrawLine(pn, pt1, end);

                            // Draw shadow and higlight if arrows displayed
                            if (anLine.ShowShadow)
                            {
                                // Draw shadow
                                grf.DrawLine(pnShw, new PointF(pt2.X + anLine.ShadowOffset, pt2.Y + anLine.ShadowOffset), ptEnd1);
                            }
                            if (anLine.ShowHighlight)
                            {
                                // Draw highlight
                                grf.DrawLine(pnHglt, new PointF(pt2.X - anLine.HighlightOffset, pt2.Y - anLine.HighlightOffset), ptEnd2);
                            }

                            // Draw arrow
                            grf.DrawLine(pn, pt2, end);
                        }

                        // The line pens are done. The handles use their own pens.
                        pnHglt.Dispose();
                        pnShw.Dispose();
                        pn.Dispose();
                        
                        // Create an array of six points describing the area around the drawn line
                        PointF[] ptBnd = new PointF[6];
                        // The hit band extends past both endpoints by lHandleOffset and reaches
                        // that far to each side, a six-point outline around the line.
                        ptBnd[0] = DrawingMath.ExtendLine(end, loc, lHandleOffset);
                        ptBnd[1] = DrawingMath.Perpendicular(end, loc, lHandleOffset);
                        ptBnd[2] = DrawingMath.Perpendicular(loc, end, lHandleOffset);
                        ptBnd[3] = DrawingMath.ExtendLine(loc, end, lHandleOffset);
                        ptBnd[4] = DrawingMath.Perpendicular(loc, end, -lHandleOffset);
                        ptBnd[5] = DrawingMath.Perpendicular(end, loc, -lHandleOffset);

                        // Calculate visible screen area of rectangle for bounds
                        GraphicsPath gpLnBnd = new GraphicsPath();
                        // The band is kept as a path, so it can both create a region and be
                        // unioned into an existing one.
                        gpLnBnd.AddPolygon(ptBnd);

                        // Get clipping area and add it to annotation's Bounds region
                        if (anLine.Bounds == null)
                        {
                            anLine.Bounds = new Region(gpLnBnd);
                        }
                        else
                        {
                            // Bounds is normally null here after the reset at the top. It is set
                            // already only when a calculated marker has fallen through, and then
                            // the band is added to the marker's rectangle.
                            anLine.Bounds.Union(gpLnBnd);
                        }

                        // Update annotation touch detection core
                        if (_touchUIMode)
                        {
                            if (anLine.TouchCore == null)
                            {
                                // The touch core is created from the band on first use. Otherwise
                                // the band is unioned into it.
                                anLine.TouchCore = new Region(gpLnBnd);
                            }
                            else
                            {
                                anLine.TouchCore.Union(gpLnBnd);
                            }
                        }

                        // Clear any single-point handle from previous attributes changes
                        anLine.ClearHandles();

                        // Handles are cleared before any selected-state handles are added.
                        gpLnBnd.Dispose();

                        // Draw handles if annotation selected
                        if (selected)
                        {
                            // Setup drag handle placement objects
                            Pen pnHndl = new Pen(Color.Black, 0.0F);
                            SolidBrush bshHndl = new SolidBrush(Color.White);
                            System.Windows.Forms.Cursor crsHndl = Cursors.SizeAll;

                            // The handle circles sit one radius beyond each endpoint, along the
                            // line. Example: loc (0,0), end (10,0) and radius 5 put the start
                            // circle at (−5,0), while the handle stores loc itself.
                            PointF ptHndlMov = DrawingMath.ExtendLine(end, loc, _dragHandleRadius);
                            RectangleF rctPnt = new RectangleF(ptHndlMov.X - _dragHandleRadius, ptHndlMov.Y - _dragHandleRadius, _dragHandleRadius * 2, _dragHandleRadius * 2);

                            if (!(an.Creating))
                            {
                                // Draw handle
                                grf.FillEllipse(bshHndl, rctPnt);
                                grf.DrawEllipse(pnHndl, rctPnt);
                            }

                            if (_touchUIMode) // Add additional radius to handle if using touch UI
                                rctPnt.Inflate(_dragHandleRadius * 2, _dragHandleRadius * 2);
                            
                            GraphicsPath gpPnt = new GraphicsPath();
                            gpPnt.AddEllipse(rctPnt);
                            Region rgnPnt = new Region(gpPnt);
                            // The stored point is the endpoint itself, with the move cursor, and
                            // the circle is added to Bounds.
                            DragHandle dhPnt = new DragHandle(loc, rgnPnt, crsHndl);
                            anLine.AddHandle(dhPnt);
                            anLine.Bounds.Union(rgnPnt);

                            // Update annotation touch detection core
                            if (_touchUIMode)
                            {
                                // In touch mode the circle's path, already enlarged, is also
                                // unioned into the touch core.
                                anLine.TouchCore.Union(gpPnt);
                            }
                            
                            gpPnt.Dispose();

                            ptHndlMov = DrawingMath.ExtendLine(loc, end, _dragHandleRadius);
                            rctPnt = new RectangleF(ptHndlMov.X - _dragHandleRadius, ptHndlMov.Y - _dragHandleRadius, _dragHandleRadius * 2, _dragHandleRadius * 2);
                            
                            if (!(an.Creating))
                            {
                                // Draw handle
                                grf.FillEllipse(bshHndl, rctPnt);
                                grf.DrawEllipse(pnHndl, rctPnt);
                            }

                            // Add additional radius to handle if using touch UI
                            if (_touchUIMode) 
                                rctPnt.Inflate(_dragHandleRadius * 2, _dragHandleRadius * 2);

                            gpPnt = new GraphicsPath();
                            gpPnt.AddEllipse(rctPnt);
                            rgnPnt = new Region(gpPnt);
                            // The end handle mirrors the start handle.
                            dhPnt = new DragHandle(end, rgnPnt, crsHndl);
                            anLine.AddHandle(dhPnt);
                            anLine.Bounds.Union(rgnPnt);

                            // Update annotation touch detection core
                            if (_touchUIMode)
                            {
                                anLine.TouchCore.Union(gpPnt);
                            }

                            gpPnt.Dispose();

                            // Release mouse tracker pens and brushes
                            pnHndl.Dispose();
                            bshHndl.Dispose();
                        }

                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception)
            {
                // Drawing errors (e.g. a disposed device context or GDI+ errors when the
                // graphics object is released on another thread) are ignored
            }
        }
        #endregion //DrawAnnotation

        #endregion
    }
    #endregion // class AnnotationContainer
}
