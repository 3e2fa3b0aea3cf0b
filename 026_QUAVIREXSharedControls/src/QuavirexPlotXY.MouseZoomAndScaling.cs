/*
 * Turns mouse presses, wheel turns, drags and releases on the plot into area zoom, overlay-marker
 * dragging and cursor placement or dragging, and supplies the context-menu handlers that zoom,
 * pan, autoscale, fix the scale and change display units on the X and Y axes. OnMouseDown uses the
 * modifier keys, the button and the ClickType hit region to pick an interaction; for a drag it
 * sets one of mouseZoomDrag, bOvlyDrag or bCursorDrag and captures the mouse. OnMouseMove advances
 * whichever drag is active, and OnMouseUp finishes it, clears the flag and releases capture. A
 * right click stores the click point and its coordinates in the rtClick fields, which the axis
 * zoom handlers read later. ResetPlot and the rescale methods build the full axis ranges from the
 * data sets and overlays.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// QuavirexPlotXY defines a control for X-Y plotting.
    /// </summary>
    ///<remarks>
    ///	<para>
    /// For valid plot setup, a control of this class requires X and Y axes and at least one data set compatible with the two axes.
    /// Because of the varied parameters to be specified, this class might be better used with a complementary assignment class,
    /// such as QuavirexPlotMcsa or QuavirexPlotSpectrum, which supply most of the properties needed for simple configuration.
    /// On the other hand, for finer control over setting up the configuration, this class alone might be used to have a simple data plot
    /// and then add more attributes (more data sets, overlays, cursors, etc.) later.
    /// </para>
    ///	</remarks>
    /// <seealso cref="QuavirexPlotMcsa"/>
    /// <seealso cref="QuavirexPlotSpectrum"/>

    public partial class QuavirexPlotXY : QuavirexPlot
    {
        /// <summary>
        /// Process mouse button press
        /// </summary>
        /// <param name="e">Mouse event data</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Calls the base handler before any of the early returns below, so it runs for every
            // press.
            base.OnMouseDown(e);
            // Clearing ActiveControl takes focus away from any child control of the plot before
            // the press is handled.
            if (this.ActiveControl != null)
            {
                this.ActiveControl = null;
            }
            // Modifier state is read from the static Control.ModifierKeys at press time. Each
            // branch below requires its own exact combination of these three flags and the button.
            bool bControl = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            bool bShift = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
            bool bAlt = (Control.ModifierKeys & Keys.Alt) == Keys.Alt;
            Point ptScreen = new Point(e.X, e.Y);
            // A press while an area zoom drag is in progress is ignored; only OnMouseUp ends that
            // drag.
            if (mouseZoomDrag)
            {
                return;
            }
            PlotClickType eClickType;
            RectangleF rClickLimit;
            // ClickType sorts the point into a plot region. rClickLimit is used only when the
            // region is an axis minimum or maximum tick.
            eClickType = ClickType(ptScreen, out rClickLimit);
            // A plain left click with no modifiers on an axis end tick edits that axis limit
            // instead of placing a cursor.
            if (!bControl
                && !bShift
                && !bAlt
                && e.Button == MouseButtons.Left)
            {
                if (eClickType == PlotClickType.X_AxisMinTick
                    || eClickType == PlotClickType.X_AxisMaxTick
                    || eClickType == PlotClickType.Y_AxisMinTick
                    || eClickType == PlotClickType.Y_AxisMaxTick)
                {
                    if (!rClickLimit.IsEmpty)
                    {
                        int iAxisClick;
                        bool bMinimum;
                        // iAxisClick follows the axis[] indexing, 0 for X and 1 for Y. For
                        // example, Y_AxisMaxTick gives iAxisClick 1 and bMinimum false.
                        iAxisClick = (eClickType == PlotClickType.X_AxisMinTick || eClickType == PlotClickType.X_AxisMaxTick) ? 0 : 1;
                        bMinimum = (eClickType == PlotClickType.X_AxisMinTick || eClickType == PlotClickType.Y_AxisMinTick);
                        if (ShowAxisClickLimits)
                        {
                            DoClickLimit(rClickLimit, iAxisClick, bMinimum);
                        }
                    }
                    // Returns even when the limit rectangle is empty or ShowAxisClickLimits is
                    // off, so a tick click never falls through to cursor placement.
                    return;
                }
            }
            // Shift with no Ctrl or Alt starts a rubber-band area zoom, but only with the left
            // button and only where CanInitAreaZoom allows it.
            if (!bControl
                && bShift
                && !bAlt)
            {
                // Zoom is allowed only while an axis affected by the current mode can still
                // shrink. In Area mode it is enough that either axis is not yet at its minimum
                // range.
                if ((areaZoom == AreaZoomMode.Area && (!axis[0].AtMinRange || !axis[1].AtMinRange))
                    || (areaZoom == AreaZoomMode.HorzOnly && !axis[0].AtMinRange)
                    || (areaZoom == AreaZoomMode.VertOnly && !axis[1].AtMinRange))
                {
                    if (e.Button == MouseButtons.Left
                        && CanInitAreaZoom(ptScreen, eClickType))
                    {
                        // The drag state is set here. Capture keeps move and up events coming when
                        // the pointer leaves the control.
                        mouseZoomDrag = true;
                        this.Capture = true;
                        this.Cursor = DrawingTools.ZoomRectCursor;
                        // Snapshots the virtual MouseZoomArea and MouseDataArea so that move and
                        // release use the rectangles from the start of the drag, even if the
                        // layout changes.
                        rMouseZoomArea = MouseZoomArea;
                        rMouseDataArea = MouseDataArea;
                        ptMouseZoomStart = ptScreen;
                        // (-1,-1) marks that no valid end point has been recorded yet for the zoom
                        // rectangle.
                        ptMouseZoomLast.X = -1;
                        ptMouseZoomLast.Y = -1;
                        this.ContextMenu = null;    // prevent context menu display
                        return;
                    }
                }
            }
            // A plain right click with no modifiers builds a context menu for the region under the
            // pointer and shows it.
            if (!bControl
                && !bShift
                && !bAlt
                && e.Button == MouseButtons.Right)
            {
                // Saves the click point and its world coordinates for the menu handlers. For
                // example, XAxisZoomIn_Click zooms about rtClickCoordX.
                rtClickPoint = ptScreen;
                PointCoords(ptScreen, out rtClickCoordX, out rtClickCoordY, out rtClickDateTimeX);
                // The menu is rebuilt on every right click in a set order. Region items are
                // prepared first, then NotifyRightClicks lets listeners change the menu through
                // the ref parameter, then the region's trailing items are appended.
                mnuRightClick.Items.Clear();
                if (eClickType == PlotClickType.Y_Axis)
                {
                    PrepMenuRtClkYAxis();
                }
                else if (eClickType == PlotClickType.X_Axis)
                {
                    PrepMenuRtClkXAxis();
                }
                else if (eClickType == PlotClickType.DataArea)
                {
                    PrepMenuRtClkBody();
                }
                else if (eClickType == PlotClickType.LeftOverlayPane
                        || eClickType == PlotClickType.RightOverlayPane)
                {
                    PrepMenuRtClkOvlyPane();
                }
                NotifyRightClicks(eClickType, rtClickPoint, ref mnuRightClick);
                if (eClickType == PlotClickType.Y_Axis)
                {
                    AppendMenuRtClkYAxis();
                }
                else if (eClickType == PlotClickType.X_Axis)
                {
                    AppendMenuRtClkXAxis();
                }
                else if (eClickType == PlotClickType.DataArea)
                {
                    AppendMenuRtClkBody();
                }
                else if (eClickType == PlotClickType.LeftOverlayPane
                        || eClickType == PlotClickType.RightOverlayPane)
                {
                    AppendMenuRtClkOvlyPane();
                }
                // ContextMenuStrip.Show expects screen coordinates, so the client point is
                // converted first.
                Point ptClick = this.PointToScreen(new Point(e.X, e.Y));
                mnuRightClick.Show(ptClick);
                return;
            }
            // A left press to the right of the Y axis area, with at least one data set, can start
            // an overlay drag or a cursor drag, or place a cursor. The threshold adds half of
            // xSpare, the extra left border, the Y axis width and the left overlay width, then
            // subtracts 3 pixels of slack. For example, 10/2 + 0 + 40 + 0 - 3 = 42, so presses at
            // X 43 or more pass.
            if (e.Button == MouseButtons.Left
                && dataSetList.Count > 0
                && e.X > xSpare / 2 + extraLeftBorder + fYAxisWd + leftOverlayWidth - 3.0f)
            {
                // This is the vertical bound: the press must be above the bottom spare, bottom
                // border, X axis and legend, with 3 pixels of slack. For example, height 300,
                // ySpare 10, border 0, axis 30 and legend 20 give 300 - 5 - 0 - 30 - 20 + 3 = 248.
                if (ptScreen.Y < this.Size.Height - ySpare / 2.0f - extraBottomBorder - fXAxisHt - fLegendHt + 3.0f)
                {
                    // Marker overlays are hit-tested before cursors, so a marker under the pointer
                    // takes precedence. The first matching adjust region of the first matching
                    // overlay wins.
                    foreach (object oo in activeOvlyList)
                    {
                        MarkerOverlay o = oo as MarkerOverlay;
                        if (o != null)
                        {
                            for (int i = 0; i < o.AdjustRegionList.Count; i++)
                            {
                                if (o.AdjustRegionList[i].IsVisible(ptScreen))
                                {
                                    // The overlay and the marker index are kept for OnMouseMove
                                    // and OnMouseUp, which move the marker and then clear these
                                    // fields on release.
                                    dragOverlay = o;
                                    dragOvlyMarkerIndex = i;
                                    bOvlyDrag = true;
                                    this.Capture = true;
                                    return;
                                }
                            }
                        }
                    }
                    // Ctrl and Shift are excluded here, but Alt is allowed because it selects the
                    // differential branch below.
                    if (!bControl
                        && !bShift
                        && modeCursors != PlotCursorMode.Off)
                    {
                        // A press on an existing cursor's bounds starts dragging that cursor
                        // instead of placing a new one.
                        for (int i = 0; i < cursorsList.Count; i++)
                        {
                            Cursor c = (Cursor)cursorsList[i];
                            Region r = c.Bounds;
                            if (r != null && r.IsVisible(ptScreen))
                            {
                                // In Harmonic or Sideband mode, grabbing a cursor that has a
                                // Reference sets bCursorDragAll. OnMouseMove then shifts every
                                // cursor by the same screen delta.
                                if (modeCursors == PlotCursorMode.Harmonic
                                    || modeCursors == PlotCursorMode.Sideband)
                                {
                                    if (c.Reference != null)
                                    {
                                        bCursorDragAll = true;
                                    }
                                }
                                bCursorDrag = true;
                                this.Capture = true;
                                iDragCursor = i;
                                return;
                            }
                        }
                        // If no existing cursor was hit, a cursor is placed at the data point that
                        // LocateCursor finds near the press. iSet starts at -1 and is passed by
                        // reference.
                        Point pt = new Point(e.X, e.Y);
                        int iSet = -1;
                        int iCurve;
                        int iIndex;
                        float fFrequency;
                        object oX;
                        object oY;
                        object oZ;
                        if (LocateCursor(pt, ref iSet, out iCurve, out iIndex, out fFrequency, out oX, out oY, out oZ))
                        {
                            Cursor c = null;
                            int iMainCursor = -1;
                            int iRefCursor = -1;
                            // The scan keeps the last cursor without a Reference as the main
                            // cursor and the last one with a Reference as the reference cursor. If
                            // there are several of either kind, the highest index wins.
                            for (int i = 0; i < cursorsList.Count; i++)
                            {
                                c = (Cursor)cursorsList[i];
                                if (c.Reference == null)
                                {
                                    iMainCursor = i;
                                }
                                else
                                {
                                    iRefCursor = i;
                                }
                            }
                            // Alt in Differential mode moves the reference cursor, or creates it
                            // tied to the main cursor. This needs an existing main cursor; Alt in
                            // any other case places nothing.
                            if (iMainCursor >= 0 && bAlt && modeCursors == PlotCursorMode.Differential)
                            {
                                if (iRefCursor < 0)
                                {
                                    c = new Cursor();
                                    // Add returns the new cursor's index, which is stored as the
                                    // reference cursor index.
                                    iRefCursor = cursorsList.Add(c);
                                    c.Reference = (Cursor)cursorsList[iMainCursor];
                                }
                                else
                                {
                                    c = (Cursor)cursorsList[iRefCursor];
                                }
                                c.SetValues(oX, oY, oZ, iSet, iCurve, iIndex, fFrequency);    // differential cursor
                                NotifyReferenceCursorMove(iSet, iCurve, iIndex, fFrequency, oX, oY, oZ, false);  // include notification that masked original cursor moved
                                AdjustCursorTraces(true);
                            }
                            else if (!bAlt)
                            {
                                if (iMainCursor < 0)
                                {
                                    c = new Cursor();
                                    c.Reference = null;
                                    iMainCursor = cursorsList.Add(c);
                                }
                                else
                                {
                                    c = (Cursor)cursorsList[iMainCursor];
                                }
                                c.SetValues(oX, oY, oZ, iSet, iCurve, iIndex, fFrequency);    // non-differential cursor
                                NotifyCursorMove(iSet, iCurve, iIndex, fFrequency, oX, oY, oZ, false);
                                // A negative iIndex from LocateCursor sends a point-selection
                                // notification, and a non-negative one sends a deselection.
                                if (iIndex < 0)
                                {
                                    NotifyPointSelection(iSet, iCurve, oX, oY, oZ, false);
                                }
                                else
                                {
                                    NotifyPointDeselection();
                                }
                                AdjustCursorTraces(false);
                            }
                            // Refreshes the cursor readouts and redraws the cursors after any
                            // placement in either branch.
                            UpdateCursorDisplay();
                            RefreshCursors();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rectangle defining maximum area for mouse area zoom
        /// </summary>
        protected virtual Rectangle MouseZoomArea { get { Rectangle r = Rectangle.Round(dataArea); r.Inflate(20, 20); return r; } }
        /// <summary>
        /// Rectangle defining maximum area for mouse area data
        /// </summary>
        protected virtual Rectangle MouseDataArea => Rectangle.Round(dataArea);

        /// <summary>
        /// Process mouse wheel change
        /// </summary>
        /// <param name="e">Mouse event data</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // WinForms delivers wheel events as HandledMouseEventArgs. A wheel event that another
            // handler has already marked handled is ignored here.
            if (((HandledMouseEventArgs)e).Handled)
            {
                return;
            }
            Point ptScreen = new Point(e.X, e.Y);
            PlotClickType eClickType;
            float? fValueX;
            float? fValueY;
            DateTime dtValueTime;
            int iWheelClicks;
            RectangleF rect;

            // The region decides which axes zoom. The pointer's world coordinates, numeric or
            // DateTime for X, give the zoom centre.
            eClickType = ClickType(ptScreen, out rect);
            dtValueTime = DateTime.MinValue;
            PointCoords(ptScreen, out fValueX, out fValueY, out dtValueTime);
            // One wheel notch is a delta of 120. Integer division truncates toward zero, so a
            // partial delta such as 60 gives 0 and does nothing; 240 gives 2, but only the sign is
            // used.
            iWheelClicks = e.Delta / 120;

            if (iWheelClicks != 0)
            {
                // Over the data area both axes zoom about the pointer. The DateTime centre is used
                // only when zooming X in; zoom out with no numeric X value calls ZoomOut with no
                // argument.
                if (eClickType == PlotClickType.DataArea)
                {
                    if (iWheelClicks > 0)
                    {
                        if (fValueX.HasValue)
                        {
                            XAxis.ZoomIn(fValueX);
                        }
                        else if (dtValueTime > DateTime.MinValue)
                        {
                            XAxis.ZoomIn(dtValueTime);
                        }
                        else
                        {
                            XAxis.ZoomIn();
                        }
                        if (fValueY.HasValue)
                        {
                            YAxis.ZoomIn(fValueY);
                        }
                        else
                        {
                            YAxis.ZoomIn();
                        }
                    }
                    else
                    {
                        if (fValueX.HasValue)
                        {
                            XAxis.ZoomOut(fValueX);
                        }
                        else
                        {
                            XAxis.ZoomOut();
                        }
                        if (fValueY.HasValue)
                        {
                            YAxis.ZoomOut(fValueY);
                        }
                        else
                        {
                            YAxis.ZoomOut();
                        }
                    }
                    ((HandledMouseEventArgs)e).Handled = true;
                }
                else if (eClickType == PlotClickType.X_Axis)
                {
                    if (iWheelClicks > 0)
                    {
                        if (fValueX.HasValue)
                        {
                            XAxis.ZoomIn(fValueX);
                        }
                        else
                        {
                            XAxis.ZoomIn();
                        }
                    }
                    else
                    {
                        if (fValueX.HasValue)
                        {
                            XAxis.ZoomOut(fValueX);
                        }
                        else
                        {
                            XAxis.ZoomOut();
                        }
                    }
                    ((HandledMouseEventArgs)e).Handled = true;
                }
                else if (eClickType == PlotClickType.Y_Axis)
                {
                    if (iWheelClicks > 0)
                    {
                        if (fValueY.HasValue)
                        {
                            YAxis.ZoomIn(fValueY);
                        }
                        else
                        {
                            YAxis.ZoomIn();
                        }
                    }
                    else
                    {
                        if (fValueY.HasValue)
                        {
                            YAxis.ZoomOut(fValueY);
                        }
                        else
                        {
                            YAxis.ZoomOut();
                        }
                    }
                    ((HandledMouseEventArgs)e).Handled = true;
                }
            }
            // The base handler runs in every case, after the event may have been marked handled.
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Mouse motion handling
        /// </summary>
        /// <param name="e">Mouse event data</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Only one drag branch runs on each move, and a zoom drag takes precedence over
            // overlay and cursor drags.
            if (mouseZoomDrag)
            {
                Point pt = new Point(e.X, e.Y);
                // Inside the enlarged zoom area the point is clamped into the data area, so the
                // zoom rectangle never extends past the plot. For example, with Left 50, an X of
                // 40 becomes 50. Outside the zoom area, (-1,-1) marks that there is no valid end
                // point.
                if (rMouseZoomArea.Contains(pt))
                {
                    if (pt.X < rMouseDataArea.Left)
                    {
                        pt.X = rMouseDataArea.Left;
                    }
                    if (pt.X > rMouseDataArea.Right)
                    {
                        pt.X = rMouseDataArea.Right;
                    }
                    if (pt.Y < rMouseDataArea.Top)
                    {
                        pt.Y = rMouseDataArea.Top;
                    }
                    if (pt.Y > rMouseDataArea.Bottom)
                    {
                        pt.Y = rMouseDataArea.Bottom;
                    }
                    ptMouseZoomLast = pt;
                }
                else
                {
                    ptMouseZoomLast.X = -1;
                    ptMouseZoomLast.Y = -1;
                }
                // Invalidate followed by Update forces a repaint with the new ptMouseZoomLast on
                // every move, not just when the message queue is idle.
                this.Invalidate();
                this.Update();   // execute any pending paint
            }
            else if (bOvlyDrag)
            {
                // During an overlay drag the pointer coordinate along the overlay's axis is
                // clamped to the data area and converted to a world value. It is applied with
                // false; the release in OnMouseUp applies it with true.
                float fActiveOut;
                if (dragOverlay.Axis == PlotAxis.X)
                {
                    fActiveOut = e.X;
                    if (fActiveOut < dataArea.Left)
                    {
                        fActiveOut = dataArea.Left;
                    }
                    if (fActiveOut > dataArea.Right)
                    {
                        fActiveOut = dataArea.Right;
                    }
                }
                else
                {
                    fActiveOut = e.Y;
                    if (fActiveOut < dataArea.Top)
                    {
                        fActiveOut = dataArea.Top;
                    }
                    if (fActiveOut > dataArea.Bottom)
                    {
                        fActiveOut = dataArea.Bottom;
                    }
                }
                object oNewActiveValue = AxisUnscaleScreenToWorld(dragOverlay.Axis, 0, fActiveOut);
                dragOverlay.AdjustCoordinate(dragOvlyMarkerIndex, oNewActiveValue, false);
            }
            else if (bCursorDrag)
            {
                object oX;
                object oY;
                object oZ;
                int iSet = -1;
                int iCurve;
                int iIndex;
                float fFrequency;
                Point pt = new Point(e.X, e.Y);
                // The pointer is located again on every move. The dragged cursor is updated only
                // when the set, curve, index or frequency actually changes, which avoids redrawing
                // for moves within the same point. No move notifications are sent here; OnMouseUp
                // sends them on release.
                if (LocateCursor(pt, ref iSet, out iCurve, out iIndex, out fFrequency, out oX, out oY, out oZ))
                {
                    Cursor c = (Cursor)cursorsList[iDragCursor];
                    int iSetCurrent;
                    int iCurveCurrent;
                    int iIndexCurrent;
                    float fFrequencyCurrent;
                    c.GetIndexes(out iSetCurrent, out iCurveCurrent, out iIndexCurrent, out fFrequencyCurrent);
                    if (iSet != iSetCurrent
                        || iCurve != iCurveCurrent
                        || iIndex != iIndexCurrent
                        || fFrequency != fFrequencyCurrent)
                    {
                        if (!bCursorDragAll)
                        {
                            c.SetValues(oX, oY, oZ, iSet, iCurve, iIndex, fFrequency);
                        }
                        else
                        {
                            // When dragging all cursors, the screen delta between the newly
                            // located point and the dragged cursor's current point is added to
                            // every cursor's screen position, and each cursor is re-snapped with
                            // LocateCursor. For example, a move from X 100 to 130 shifts a cursor
                            // at 200 toward 230. A cursor whose new position cannot be located
                            // keeps its old values.
                            PointF q = WorldToScreen(iSet, oX, oY, oZ);
                            object oLastX;
                            object oLastY;
                            object oLastZ;
                            c.GetValues(out oLastX, out oLastY, out oLastZ);
                            PointF qLast = WorldToScreen(iSetCurrent, oLastX, oLastY, oLastZ);
                            float fDeltaX = q.X - qLast.X;
                            float fDeltaY = q.Y - qLast.Y;
                            for (int i = 0; i < cursorsList.Count; i++)         // apply drag deltas to all cursor traces
                            {
                                c = (Cursor)cursorsList[i];
                                c.GetValues(out oLastX, out oLastY, out oLastZ);
                                qLast = WorldToScreen(iSetCurrent, oLastX, oLastY, oLastZ);
                                qLast.X += fDeltaX;
                                qLast.Y += fDeltaY;
                                if (LocateCursor(qLast, ref iSet, out iCurve, out iIndex, out fFrequency, out oX, out oY, out oZ))
                                {
                                    c.SetValues(oX, oY, oZ, iSet, iCurve, iIndex, fFrequency);
                                }
                            }
                        }
                        UpdateCursorDisplay();
                        RefreshCursors();
                    }
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Process mouse button release
        /// </summary>
        /// <param name="e">Mouse event data</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Only a left-button release ends a drag. Zoom and overlay drags are checked
            // separately, while a cursor drag is handled only when no overlay drag was active.
            if (e.Button == MouseButtons.Left)
            {
                if (mouseZoomDrag)
                {
                    // The zoom state and capture are cleared before the range changes, so the
                    // control returns to normal mouse handling whether or not a zoom is applied.
                    mouseZoomDrag = false;
                    this.Capture = false;
                    this.Cursor = Cursors.Default;
                    Point pt = new Point(e.X, e.Y);
                    // Zoom is applied only if the release point is inside the enlarged zoom area
                    // and lastAreaZoomRect is non-empty with positive width and height.
                    // lastAreaZoomRect is reset to Rectangle.Empty after every zoom drag.
                    if (rMouseZoomArea.Contains(pt)
                        && !lastAreaZoomRect.IsEmpty && lastAreaZoomRect.Height > 0 && lastAreaZoomRect.Width > 0)
                    {
                        if (pt.X < rMouseDataArea.Left)
                        {
                            pt.X = rMouseDataArea.Left;
                        }
                        if (pt.X > rMouseDataArea.Right)
                        {
                            pt.X = rMouseDataArea.Right;
                        }
                        if (pt.Y < rMouseDataArea.Top)
                        {
                            pt.Y = rMouseDataArea.Top;
                        }
                        if (pt.Y > rMouseDataArea.Bottom)
                        {
                            pt.Y = rMouseDataArea.Bottom;
                        }
                        ptMouseZoomLast = pt;
                        // The zoom rectangle is built from the press point and the clamped release
                        // point, so a drag in any direction gives the same rectangle.
                        Rectangle rMouseZoom = DrawingMath.NormalizeRectangle(ptMouseZoomStart, ptMouseZoomLast);
                        // Very small drags are discarded. The width check is waived in VertOnly
                        // mode and the height check in HorzOnly mode. For example, with a minimum
                        // of 5, a 40x2 drag zooms in HorzOnly mode but is ignored in Area mode.
                        if ((rMouseZoom.Width >= minMouseZoomSize || areaZoom == AreaZoomMode.VertOnly)
                            && (rMouseZoom.Height >= minMouseZoomSize || areaZoom == AreaZoomMode.HorzOnly))
                        {
                            DoAreaZoom(rMouseZoom);
                        }
                    }
                    // Clears the last rectangle and repaints, so the rubber band disappears
                    // whether or not a zoom was applied.
                    lastAreaZoomRect = Rectangle.Empty;
                    this.Invalidate();
                }
                // On an overlay release the final position is clamped and converted as in
                // OnMouseMove, then committed with true. The drag fields are cleared and the
                // active overlays are redrawn.
                if (bOvlyDrag)
                {
                    bOvlyDrag = false;
                    this.Capture = false;
                    float fActiveOut;
                    if (dragOverlay.Axis == PlotAxis.X)
                    {
                        fActiveOut = e.X;
                        if (fActiveOut < dataArea.Left)
                        {
                            fActiveOut = dataArea.Left;
                        }
                        if (fActiveOut > dataArea.Right)
                        {
                            fActiveOut = dataArea.Right;
                        }
                    }
                    else
                    {
                        fActiveOut = e.Y;
                        if (fActiveOut < dataArea.Top)
                        {
                            fActiveOut = dataArea.Top;
                        }
                        if (fActiveOut > dataArea.Bottom)
                        {
                            fActiveOut = dataArea.Bottom;
                        }
                    }
                    object oNewActiveValue = AxisUnscaleScreenToWorld(dragOverlay.Axis, 0, fActiveOut);
                    dragOverlay.AdjustCoordinate(dragOvlyMarkerIndex, oNewActiveValue, true);
                    dragOverlay = null;
                    dragOvlyMarkerIndex = -1;
                    RefreshActiveOverlays();

                }
                else if (bCursorDrag)
                {
                    // The dragged cursor is fetched before iDragCursor is reset to -1, since its
                    // values are needed for the notifications below.
                    Cursor c = (Cursor)cursorsList[iDragCursor];
                    bCursorDrag = false;
                    this.Capture = false;
                    bCursorDragAll = false;
                    iDragCursor = -1;
                    UpdateCursorDisplay();
                    RefreshCursors();
                    object oX;
                    object oY;
                    object oZ;
                    int iSet;
                    int iCurve;
                    int iIndex;
                    float fFrequency;
                    c.GetIndexes(out iSet, out iCurve, out iIndex, out fFrequency);
                    c.GetValues(out oX, out oY, out oZ);
                    if (c.Reference != null)    // defer notify for main cursor until release
                    {
                        NotifyReferenceCursorMove(iSet, iCurve, iIndex, fFrequency, oX, oY, oZ, false);  // notify that masked original cursor moved
                    }
                    else
                    {
                        NotifyCursorMove(iSet, iCurve, iIndex, fFrequency, oX, oY, oZ, false);
                        if (iIndex < 0)
                        {
                            NotifyPointSelection(iSet, iCurve, oX, oY, oZ, false);
                        }
                        else
                        {
                            NotifyPointDeselection();
                        }
                    }
                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Area zoom by screen rectangle.
        /// </summary>
        /// <param name = "rZoom">Selected range in screen coordinates</param>
        protected virtual void DoAreaZoom(Rectangle rZoom)
        {
            // The rectangle's corners are converted to world values. Index 0 of each array is X
            // and index 1 is Y.
            object[] o1 = UnscaleScreenToWorld(0, new Point(rZoom.Left, rZoom.Top));
            object[] o2 = UnscaleScreenToWorld(0, new Point(rZoom.Right, rZoom.Bottom));
            // When areaZoomEvents is set, the corners go to listeners and the axes are left
            // unchanged.
            if (this.areaZoomEvents)
            {
                NotifyAreaZoomRequest(o1, o2);
            }
            else
            {
                // Each axis gets a range offset made of the absolute span and the lower end, so it
                // does not matter which corner holds the larger value. For example, X values 12.5
                // and 4.0 give a span of 8.5 starting at 4.0.
                if (areaZoom == AreaZoomMode.HorzOnly || areaZoom == AreaZoomMode.Area)
                {
                    if (!axis[0].AtMinRange)
                    {
                        // A DateTimeAxis needs a TimeSpan span and the earlier DateTime instead of
                        // float values. A negative difference is negated first.
                        if (axis[0] is DateTimeAxis)        // DateTimeAxis has special inside-out range setting
                        {
                            TimeSpan tDiff = ((DateTime)o2[0]) - ((DateTime)o1[0]);
                            if (tDiff.Ticks < 0)
                            {
                                tDiff = -tDiff;
                            }
                            DateTime opp1 = (((DateTime)o2[0]) < ((DateTime)o1[0])) ? ((DateTime)o2[0]) : ((DateTime)o1[0]);
                            axis[axisDataIndex[0]].SetRangeOffset(tDiff, opp1);
                        }
                        else
                        {
                            float fDeltaVal = Math.Abs(DrawingMath.ToFloat(o2[0]) - DrawingMath.ToFloat(o1[0]));
                            float fLowestVal = Math.Min(DrawingMath.ToFloat(o2[0]), DrawingMath.ToFloat(o1[0]));
                            axis[axisDataIndex[0]].SetRangeOffset(fDeltaVal, fLowestVal);
                        }
                    }
                }
                // Y uses the same span and lower-end rule. For example, corner values 80 and 20
                // give a span of 60 starting at 20.
                if (areaZoom == AreaZoomMode.VertOnly || areaZoom == AreaZoomMode.Area)
                {
                    if (!axis[1].AtMinRange)
                    {
                        float fDeltaVal = Math.Abs(DrawingMath.ToFloat(o2[1]) - DrawingMath.ToFloat(o1[1]));
                        float fLowestVal = Math.Min(DrawingMath.ToFloat(o2[1]), DrawingMath.ToFloat(o1[1]));
                        axis[axisDataIndex[1]].SetRangeOffset(fDeltaVal, fLowestVal);
                    }
                }
                // Refreshes the display once, after both axes have been updated.
                RefreshDisplay(LayoutChange.Range);
            }
        }

        /// <summary>
        /// X axis zoom in button control
        /// </summary>
        protected void XAxisZoomIn_Click(object sender, EventArgs e)
        {
            // Zooms about the X value saved at the right click. The saved DateTime is cleared
            // after use so a later menu action does not reuse it; the numeric value is left as it
            // is.
            if (rtClickCoordX.HasValue)
            {
                XAxis.ZoomIn(rtClickCoordX);
            }
            else if (rtClickDateTimeX > DateTime.MinValue)
            {
                XAxis.ZoomIn(rtClickDateTimeX);
                rtClickDateTimeX = DateTime.MinValue;
            }
            else
            {
                XAxis.ZoomIn();
            }
            // When bAxesScaleTogether is set, Y zooms about its own centre so that both axes
            // change scale together.
            if (bAxesScaleTogether)
            {
                YAxis.ZoomIn(YAxis.CenterValue);
            }
        }

        /// <summary>
        /// X axis zoom out button control
        /// </summary>
        protected void XAxisZoomOut_Click(object sender, EventArgs e)
        {
            if (rtClickCoordX.HasValue)
            {
                XAxis.ZoomOut(rtClickCoordX);
            }
            else if (rtClickDateTimeX > DateTime.MinValue)
            {
                XAxis.ZoomOut(rtClickDateTimeX);
                rtClickDateTimeX = DateTime.MinValue;
            }
            else
            {
                XAxis.ZoomOut();
            }
            // When bAxesScaleTogether is set, Y zooms out about its own centre to match X.
            if (bAxesScaleTogether)
            {
                YAxis.ZoomOut(YAxis.CenterValue);
            }
        }

        /// <summary>
        /// X axis pan up button control
        /// </summary>
        protected void XAxisPanUp_Click(object sender, EventArgs e)
        {
            XAxis.PanUp();
        }

        /// <summary>
        /// X axis pan down button control
        /// </summary>
        protected void XAxisPanDown_Click(object sender, EventArgs e)
        {
            XAxis.PanDown();
        }

        /// <summary>
        /// Y axis zoom in button control
        /// </summary>
        protected void YAxisZoomIn_Click(object sender, EventArgs e)
        {
            // Zooms about the Y value saved at the right click when one exists, otherwise with the
            // axis's own default.
            if (rtClickCoordY.HasValue)
            {
                YAxis.ZoomIn(rtClickCoordY);
            }
            else
            {
                YAxis.ZoomIn();
            }
            // When bAxesScaleTogether is set, X zooms about its own centre to match Y.
            if (bAxesScaleTogether)
            {
                XAxis.ZoomIn(XAxis.CenterValue);
            }
        }

        /// <summary>
        /// Y axis zoom out button control
        /// </summary>
        protected void YAxisZoomOut_Click(object sender, EventArgs e)
        {
            if (rtClickCoordY.HasValue)
            {
                YAxis.ZoomOut(rtClickCoordY);
            }
            else
            {
                YAxis.ZoomOut();
            }
            if (bAxesScaleTogether)
            {
                XAxis.ZoomOut(XAxis.CenterValue);
            }
        }

        /// <summary>
        /// Y axis pan up button control
        /// </summary>
        protected void YAxisPanUp_Click(object sender, EventArgs e)
        {
            YAxis.PanUp();
        }

        /// <summary>
        /// Y axis pan down button control
        /// </summary>
        protected void YAxisPanDown_Click(object sender, EventArgs e)
        {
            YAxis.PanDown();
        }

        /// <summary>
        /// X-axis of the two-dimensional plot.
        /// </summary>
        /// <seealso cref="QuavirexPlotXY.YAxis"/>
        [Description("X (horizontal) axis")]
        [Category("Plot")]
        public Axis XAxis
        {
            // The X axis is always stored in axis[0].
            get
            {
                return axis[0];
            }
            set
            {
                // Assignment goes through SetAxis instead of writing axis[0] directly.
                SetAxis(PlotAxis.X, value);
            }
        }

        /// <summary>
        /// Y-axis of the two-dimensional plot.
        /// </summary>
        [Description("Y (vertical) axis")]
        [Category("Plot")]
        public Axis YAxis
        {
            // The Y axis is always stored in axis[1].
            get
            {
                return axis[1];
            }
            set
            {
                SetAxis(PlotAxis.Y, value);
                // PerpendicularTicks is applied after SetAxis so that it lands on the newly
                // installed axis, taking its value from bYTickLabelVert.
                axis[1].PerpendicularTicks = !bYTickLabelVert;
            }
        }

        /// <summary>
        /// Resets plot condition to match content
        /// </summary>
        ///<remarks>
        /// Invokes implied plot axis autoscalings.  Each axis will have its last manual settings
        /// reset.
        ///	</remarks>
        public override void ResetPlot()
        {
            forceRescale = false;
            int iDataPoints = 0;
            object[] oMinVal = new object[2];
            object[] oMaxVal = new object[2];
            DataSet d = null;
            // Frequency handling applies only when the X axis is a FrequencyAxis with the
            // HzToOrders transform bit set.
            FrequencyAxis f = XAxis as FrequencyAxis;
            bool freqType = false;
            if (f != null)
            {
                DataTransforms eTransforms = DataTransforms.None;
                double[] dTransformValues = null;
                f.GetTransforms(out eTransforms, out dTransformValues);
                freqType = (eTransforms & DataTransforms.HzToOrders) != 0;
            }
            // bSingleSetLimits stays true when no data set has more than one point, which includes
            // an empty data set list.
            bool bSingleSetLimits = true;
            for (int i = 0; i < dataSetList.Count; i++)
            {
                d = (DataSet)dataSetList[i];
                if (d.data.Points > 1)
                {
                    bSingleSetLimits = false;
                    break;
                }
            }
            for (int i = 0; i < 3; i++)
            {
                sAxisTickFormat[i] = "";
            }
            // Cursors are cleared as part of the reset, before the new ranges are computed.
            ClearCursors(false);

            // In the frequency case, each set's X limits are rescaled from the set's RPM to the
            // axis RPM. For example, 0..100 recorded at 1800 RPM on an axis at 3600 RPM gives
            // 100*60/1800*3600/60 = 200. Sets with an RPM of zero or less are used unscaled. The
            // first set starts the running minimum and maximum.
            if (freqType)
            {
                object oXMinVal = null;
                object oXMaxVal = null;
                for (int i = 0; i < dataSetList.Count; i++)
                {
                    d = (DataSet)dataSetList[i];
                    iDataPoints += d.data.Points;
                    d.data.GetDataLimits(axisDataIndex[0], out oXMinVal, out oXMaxVal);
                    double fMinFreq = DrawingMath.ToDouble(oXMinVal);
                    double fMaxFreq = DrawingMath.ToDouble(oXMaxVal);
                    double dRPM = d.data.RPM;
                    if (dRPM > 0.0)
                    {
                        fMinFreq = fMinFreq * 60 / dRPM * f.RPM / 60;
                        fMaxFreq = fMaxFreq * 60 / dRPM * f.RPM / 60;
                    }
                    if (i == 0)
                    {
                        oMinVal[0] = fMinFreq;
                        oMaxVal[0] = fMaxFreq;
                    }
                    else
                    {
                        if (fMinFreq < DrawingMath.ToDouble(oMinVal[0]))
                        {
                            oMinVal[0] = fMinFreq;
                        }
                        if (fMaxFreq > DrawingMath.ToDouble(oMaxVal[0]))
                        {
                            oMaxVal[0] = fMaxFreq;
                        }
                    }
                    // With a single set, or when every set has at most one point, GetDataLimits
                    // overwrites the Y limits on each pass, so the last set's limits remain.
                    // Otherwise AdjustLimits widens them.
                    if (bSingleSetLimits || dataSetList.Count <= 1)
                    {
                        d.data.GetDataLimits(axisDataIndex[1], out oMinVal[1], out oMaxVal[1]);
                    }
                    else
                    {
                        d.data.AdjustLimits(axisDataIndex[1], ref oMinVal[1], ref oMaxVal[1]);
                    }
                }
            }
            else
            {
                // A lone data set sets both limits directly. With several sets, each one adjusts
                // the running limits, and TrendData also receives bSingleSetLimits.
                for (int i = 0; i < dataSetList.Count; i++)
                {
                    d = (DataSet)dataSetList[i];
                    iDataPoints += d.data.Points;
                    if (dataSetList.Count <= 1)
                    {
                        d.data.GetDataLimits(axisDataIndex[0], out oMinVal[0], out oMaxVal[0]);
                        d.data.GetDataLimits(axisDataIndex[1], out oMinVal[1], out oMaxVal[1]);
                    }
                    else
                    {
                        TrendData t = d.data as TrendData;
                        if (t != null)
                        {
                            t.AdjustLimits(axisDataIndex[0], ref oMinVal[0], ref oMaxVal[0], bSingleSetLimits);
                            t.AdjustLimits(axisDataIndex[1], ref oMinVal[1], ref oMaxVal[1], bSingleSetLimits);
                        }
                        else
                        {
                            d.data.AdjustLimits(axisDataIndex[0], ref oMinVal[0], ref oMaxVal[0]);
                            d.data.AdjustLimits(axisDataIndex[1], ref oMinVal[1], ref oMaxVal[1]);
                        }
                    }
                }
            }
            // Active overlays can widen the ranges. A marker overlay on X or Y with at least two
            // coordinates extends its own axis to include the coordinate at that axis index; for
            // example, a range of 0..100 with a marker at 120 becomes 0..120. Trace overlays
            // adjust both axes.
            foreach (object oo in activeOvlyList)
            {
                if (oo is MarkerOverlay)
                {
                    MarkerOverlay o = oo as MarkerOverlay;
                    if (o.Axis == PlotAxis.X || o.Axis == PlotAxis.Y)
                    {
                        MarkerOverlay.CoordinateType eType;
                        object[] oAdjustedCoords;
                        o.GetMarkerCoordinates(out eType, out oAdjustedCoords);
                        if (oAdjustedCoords != null)
                        {
                            if (oAdjustedCoords.Length > 1)
                            {
                                int iActiveAxis = (o.Axis == PlotAxis.X) ? 0 : 1;
                                double dMinValue = DrawingMath.ToDouble(oMinVal[iActiveAxis]);
                                double dMaxValue = DrawingMath.ToDouble(oMaxVal[iActiveAxis]);
                                double dMarkerActive = DrawingMath.ToDouble(oAdjustedCoords[iActiveAxis]);
                                if (dMarkerActive < dMinValue)
                                {
                                    oMinVal[iActiveAxis] = dMarkerActive;
                                }
                                if (dMarkerActive > dMaxValue)
                                {
                                    oMaxVal[iActiveAxis] = dMarkerActive;
                                }
                            }
                        }
                    }
                }
                if (oo is TraceOverlay)
                {
                    Data o = (oo as TraceOverlay).TraceData;
                    o.AdjustLimits(axisDataIndex[0], ref oMinVal[0], ref oMaxVal[0]);
                    o.AdjustLimits(axisDataIndex[1], ref oMinVal[1], ref oMaxVal[1]);
                }
            }
            // The full ranges are set first, then Y is optionally fitted to the X range, and the
            // layout is refreshed once at the end.
            axis[0].SetFullRange(oMinVal[0], oMaxVal[0], false);
            axis[1].SetFullRange(oMinVal[1], oMaxVal[1], false);
            if (bAutoScaleYAxisToXAxisRange)
            {
                ScaleYAxisToXAxisRange();
            }
            RefreshDisplay(LayoutChange.All);
        }

        /// <summary>
        /// Rescale X axis to data limits.
        /// </summary>
        protected void RescaleXAxis()
        {
            object oMinVal = null;
            object oMaxVal = null;
            for (int i = 0; i < dataSetList.Count; i++)
            {
                DataSet o = (DataSet)dataSetList[i];
                // Limits are checked on each set before they are read.
                o.data.CheckLimits();           // check validity of data limits
                // The first set supplies the starting limits and later sets only widen them. With
                // no data sets, SetFullRange receives nulls.
                if (i == 0)
                {
                    o.data.GetDataLimits(axisDataIndex[0], out oMinVal, out oMaxVal);
                }
                else
                {
                    o.data.AdjustLimits(axisDataIndex[0], ref oMinVal, ref oMaxVal);
                }
            }
            axis[0].SetFullRange(oMinVal, oMaxVal, false);
        }

        /// <summary>
        /// Rescale Y axis to data limits.
        /// </summary>
        protected void RescaleYAxis()
        {
            object oMinVal = null;
            object oMaxVal = null;
            for (int i = 0; i < dataSetList.Count; i++)
            {
                DataSet o = (DataSet)dataSetList[i];
                // Sets on the alternate axis are skipped. The first set is still the only one that
                // uses GetDataLimits, so if it is an alternate-axis set, every counted set goes
                // through AdjustLimits.
                if (!o.data.AlternateAxis)
                {
                    o.data.CheckLimits();       // check validity of data limits
                    if (i == 0)
                    {
                        o.data.GetDataLimits(axisDataIndex[1], out oMinVal, out oMaxVal);
                    }
                    else
                    {
                        o.data.AdjustLimits(axisDataIndex[1], ref oMinVal, ref oMaxVal);
                    }
                }
            }
            axis[1].SetFullRange(oMinVal, oMaxVal, false);
        }

        /// <summary>
        /// External routine to take over axis autoscale
        /// </summary>
        public QuavirexPlot.AxisAutoscaleDelegate AxisAutoscaleOverride
        {
            // When this delegate is set, both autoscale menu handlers call it instead of the
            // built-in autoscale, including the linked-axis autoscale.
            get => (_axisAutoscaleOverride);
            set => _axisAutoscaleOverride = value;
        }

        /// <summary>
        /// X axis autoscale button control
        /// </summary>
        protected void XAutoscale_Click(object sender, EventArgs e)
        {
            if (_axisAutoscaleOverride != null)
            {
                _axisAutoscaleOverride(this, PlotAxis.X);
            }
            else
            {
                // Without an override, X is autoscaled and, when bAxesScaleTogether is set, Y is
                // autoscaled as well.
                AutoScaleXAxis();
                if (bAxesScaleTogether)
                {
                    AutoScaleYAxis();
                }
            }
        }

        /// <summary>
        /// Resets X axis unmanual range according to data limits in each data set.
        /// </summary>
        public void AutoScaleXAxis()
        {
            // The full range is rebuilt from the data before autoscale is switched on with true.
            // Refresh and notification are left to SetAutoScale.
            RescaleXAxis();
            XAxis.SetAutoScale(true);
        }

        /// <summary>
        /// X axis set fixed scale button control
        /// </summary>
        protected void XFixedScale_Click(object sender, EventArgs e)
        {
            SetFixedScaleXAxis();
        }

        /// <summary>
        /// Presents dialog box to select a fixed X axis scale.
        /// </summary>
        protected void SetFixedScaleXAxis()
        {
            // Opens a modal fixed-scale dialog for the X axis, owned by the parent form.
            AxisFixedScaleDlg afs = new AxisFixedScaleDlg(XAxis);
            afs.ShowDialog(ParentForm);
        }

        /// <summary>
        /// Activates X axis to use fixed range.
        /// </summary>
        /// <remarks>
        /// <para>Activates setting of the X axis range is via 
        /// a range offset computed from the center of the given axis range.
        /// Previous settings are stored to remain available for subsequent 
        /// restoration of the associated autoscale condition.
        /// </para>
        /// </remarks>
        ///<seealso cref="Axis.SetFixedScale(object)"/>
        ///<seealso cref="QuavirexPlotXY.AutoScaleXAxis"/>
        public void FixedScaleXAxis()
        {
            // Keeps the current X range fixed, based on the axis's own settings.
            XAxis.SetFixedScale(true);
        }

        /// <summary>
        /// Activates X axis to use given minimum and maximum values for the full range.
        /// </summary>
        /// <param name = "oFixMin">Minimum value for the full X axis range</param>
        /// <param name = "oFixMax">Maximum value for the full X axis range</param>
        ///<seealso cref="Axis.SetFixedScale(object)"/>
        ///<seealso cref="QuavirexPlotXY.AutoScaleXAxis"/>
        public void FixedScaleXAxis(object oFixMin, object oFixMax)
        {
            // Fixes the X axis full range to the given minimum and maximum.
            XAxis.SetFixedScale(oFixMin, oFixMax, true);
        }

        /// <summary>
        /// Y axis autoscale button control
        /// </summary>
        protected void YAutoscale_Click(object sender, EventArgs e)
        {
            // Without an override, Y is autoscaled and, when bAxesScaleTogether is set, X is
            // autoscaled as well.
            if (_axisAutoscaleOverride != null)
            {
                _axisAutoscaleOverride(this, PlotAxis.Y);
            }
            else
            {
                AutoScaleYAxis();
                if (bAxesScaleTogether)
                {
                    AutoScaleXAxis();
                }
            }
        }

        /// <summary>
        /// Resets Y axis unmanual range according to data limits in each data set.
        /// </summary>
        public void AutoScaleYAxis()
        {
            // Both branches switch autoscale on with false. When bAutoScaleYAxisToXAxisRange is
            // set, Y is then refitted to the visible X range, and this method sends its own
            // refresh and notification.
            RescaleYAxis();
            if (bAutoScaleYAxisToXAxisRange)
            {
                YAxis.SetAutoScale(false);
                ScaleYAxisToXAxisRange();
            }
            else
            {
                YAxis.SetAutoScale(false);
            }
            RefreshDisplay(LayoutChange.Range, PlotAxis.Y);
            NotifyAxisScaleChange(PlotAxis.Y);
        }

        /// <summary>
        /// Forces Y axis range to include zero and express correct values.
        /// </summary>
        /// <param name = "bNotify">T/F flag to trigger notification of the axis scale change</param>
        /// <remarks>
        /// <para>Uses 'Axis.TrueRange()' to force recompute of range limits based on original full range values.
        /// Has been overridden to use 'ScaleYAxisToXAxisRange()'.
        ///	</para>
        ///	</remarks>
        ///	<seealso cref="Axis.TrueRange(bool)"/>
        ///	<seealso cref="NotifyAxisScaleChange"/>
        public void TrueRangeYAxis(bool bNotify)
        {
            // The true range is recomputed without notification. When bNotify is false, the
            // refresh and the scale-change notification are left to the caller.
            YAxis.TrueRange(false);
            if (bAutoScaleYAxisToXAxisRange)
            {
                ScaleYAxisToXAxisRange();
            }
            if (bNotify)
            {
                RefreshDisplay(LayoutChange.Range, PlotAxis.Y);
                NotifyAxisScaleChange(PlotAxis.Y);
            }
        }

        /// <summary>
        /// Insures minimum and maximum values for the full range include the given value.
        /// </summary>
        /// <param name = "oValue">Minimum value for the full Y axis range</param>
        /// <param name = "bNotify">T/F flag to create notification of the axis scale change</param>
        ///<remarks>Uses 'Axis.IncludeInRange()' to reset full range limits using given value.
        /// Has been overridden to use 'ScaleYAxisToXAxisRange()'.
        ///	</remarks>
        ///	<seealso cref="Axis.IncludeInRange"/>
        ///	<seealso cref="NotifyAxisScaleChange"/>
        public void IncludeInRangeYAxis(object oValue, bool bNotify)
        {
            // The value is included in the range without notification. The fit to X, refresh and
            // notification follow the same rules as TrueRangeYAxis.
            YAxis.IncludeInRange(oValue, false);
            if (bAutoScaleYAxisToXAxisRange)
            {
                ScaleYAxisToXAxisRange();
            }
            if (bNotify)
            {
                RefreshDisplay(LayoutChange.Range, PlotAxis.Y);
                NotifyAxisScaleChange(PlotAxis.Y);
            }
        }

        /// <summary>
        /// Y axis set fixed scale button control
        /// </summary>
        protected void YFixedScale_Click(object sender, EventArgs e)
        {
            SetFixedScaleYAxis();
        }

        /// <summary>
        /// Presents dialog box to select a fixed Y axis scale.
        /// </summary>
        protected void SetFixedScaleYAxis()
        {
            // Opens a modal fixed-scale dialog for the Y axis, owned by the parent form.
            AxisFixedScaleDlg afs = new AxisFixedScaleDlg(YAxis);
            afs.ShowDialog(ParentForm);
        }

        /// <summary>
        /// Activates Y axis to use given minimum and maximum values for the full range.
        /// </summary>
        /// <param name = "oFixMin">Minimum value for the full Y axis range</param>
        /// <param name = "oFixMax">Maximum value for the full Y axis range</param>
        ///<seealso cref="Axis.SetFixedScale(object)"/>
        ///<seealso cref="QuavirexPlotXY.AutoScaleYAxis"/>
        public void FixedScaleYAxis(object oFixMin, object oFixMax)
        {
            // Fixes the Y axis full range to the given minimum and maximum.
            YAxis.SetFixedScale(oFixMin, oFixMax, true);
        }


        /// <summary>
        /// X axis logarithmic display button control
        /// </summary>
        protected void XLogDisplay_Click(object sender, EventArgs e)
        {
            // Log display is toggled only on a PositiveAxis; for other axis types the click does
            // nothing.
            PositiveAxis xa = XAxis as PositiveAxis;
            if (xa != null)
            {
                xa.LogDisplay = !xa.LogDisplay;
            }
        }

        /// <summary>
        /// Y axis logarithmic display button control
        /// </summary>
        /// <remarks>
        /// <para>Note that one might combine use of logarithmic display with decibel display.</para>
        /// </remarks>
        protected void YLogDisplay_Click(object sender, EventArgs e)
        {
            // Same toggle as for X, applied to the Y axis when it is a PositiveAxis.
            PositiveAxis ya = YAxis as PositiveAxis;
            if (ya != null)
            {
                ya.LogDisplay = !ya.LogDisplay;
            }
        }

        /// <summary>
        /// Y axis decibel display button control
        /// </summary>
        /// <remarks>
        /// <para>Note that one might combine use of decibel display with logarithmic display.</para>
        /// </remarks>
        protected void YDecibelDisplay_Click(object sender, EventArgs e)
        {
            // The decibel toggle is independent of the log toggle, so both can be on at once.
            PositiveAxis ya = YAxis as PositiveAxis;
            if (ya != null)
            {
                ya.DecibelDisplay = !ya.DecibelDisplay;
            }
        }

        /// <summary>
        /// X axis frequency Hertz display button control
        /// </summary>
        /// <remarks>
        /// <para>Set X axis values to be displayed as frequency in Hertz (i.e. as Cycles Per Second)</para>
        /// <para>Applicable only to the X axis of a spectrum data set (i.e. X axis is a FrequencyAxis type)</para>
        /// </remarks>
        protected void XFreqHz_Click(object sender, EventArgs e)
        {
            FrequencyAxis f = XAxis as FrequencyAxis;
            // Units change only on a FrequencyAxis that is not already showing Hz, which avoids
            // redundant updates.
            if (f != null && f.FrequencyDisplay != FrequencyAxis.FrequencyUnits.Hz)
            {
                f.SetFrequencyDisplayUnits(FrequencyAxis.FrequencyUnits.Hz, true);
            }
        }

        /// <summary>
        /// X axis frequency Cycles Per Minute display button control
        /// </summary>
        /// <remarks>
        /// <para>Set X axis values to be displayed as frequency in Cycles Per Minute</para>
        /// <para>Applicable only to the X axis of a spectrum data set (i.e. X axis is a FrequencyAxis type)</para>
        /// </remarks>
        protected void XFreqCpm_Click(object sender, EventArgs e)
        {
            FrequencyAxis f = XAxis as FrequencyAxis;
            // Switches to cycles per minute only when the units differ.
            if (f != null && f.FrequencyDisplay != FrequencyAxis.FrequencyUnits.Cpm)
            {
                f.SetFrequencyDisplayUnits(FrequencyAxis.FrequencyUnits.Cpm, true);
            }
        }

        /// <summary>
        /// X axis frequency orders display button control
        /// </summary>
        /// <remarks>
        /// <para>Set X axis values to be displayed as frequency in orders</para>
        /// <para>Applicable only to the X axis of a spectrum data set (i.e. X axis is a FrequencyAxis type)</para>
        /// </remarks>
        protected void XFreqOrders_Click(object sender, EventArgs e)
        {
            FrequencyAxis f = XAxis as FrequencyAxis;
            // Switches to orders only when the units differ.
            if (f != null && f.FrequencyDisplay != FrequencyAxis.FrequencyUnits.Orders)
            {
                f.SetFrequencyDisplayUnits(FrequencyAxis.FrequencyUnits.Orders, true);
            }
        }
    }
}
