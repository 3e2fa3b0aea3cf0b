/*
 * Draws every data set of every trace as bars, filled areas, connecting or vector lines, and point
 * markers, and shows a centred message when nothing can be drawn. DrawPoints walks the traces in
 * order. For each trace it brackets that trace's sets with BeforeDrawDataSetPoints and
 * AfterDrawDataSetPoints. For each set it brackets the drawing with SetDataSetClip and
 * ResetDataSetClip, builds the pens and brushes, and then loops over the set's screen points. Band
 * and gradient coloring rectangles are cached on the set's trace in bandRects and bandBrushes and
 * reused until those lists are empty or differ in length. DrawPointMarker renders one marker
 * shape. GetDataArea picks the same frame-or-data-area rectangle that DrawPoints uses.
 */
namespace QUAVIREX.Shared.Controls
{
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System;
    public abstract partial class QuavirexPlot : UserControl, ISupportInitialize, IDrawable, IOverlayable, IOpacity
    {
        //==================================================================================================
        // data set collection stuff

        protected virtual void DrawPoints(Graphics grf)
        {
            // With no trace order nothing is drawn, not even the "no points visible" message at
            // the end.
            if (traceOrder == null)
                return;

            // Sums nPointsList over all drawn sets, including entries that are empty points. The
            // final message appears only when this stays at zero.
            int totalPointCount = 0;

            // Fetched once up front so each set can be checked for membership in the highlighted
            // trace.
            int[] setsForHighlightedTrace = DataSetsForTrace(HighlightedTrace);

            // Trace numbers run from 0 to traceOrder.Length - 1 and are passed straight to
            // DataSetsForTrace. Every trace must map to at least one set, or the exception below
            // stops the whole draw.
            for (int traceNum = 0; traceNum < traceOrder.Length; traceNum++)
            {
                int[] setArray = DataSetsForTrace(traceNum);
                if (setArray == null || setArray.Length < 1)
                    throw new Exception("traceOrder inconsistency");

                // The hooks receive the first set index of the trace together with the trace
                // number. They are called once per trace, before and after all of its sets.
                BeforeDrawDataSetPoints(grf, setArray[0], traceNum);

                for (int setNum = 0; setNum < setArray.Length; setNum++)
                {
                    // A set index past the end of dataSetList is skipped before any clip is set,
                    // so no ResetDataSetClip is owed for it.
                    if (setArray[setNum] >= dataSetList.Count)
                        continue;
                    // Every path after this call reaches ResetDataSetClip for the same index,
                    // either the early one for empty sets or the one at the end of the loop body.
                    SetDataSetClip(grf, setArray[setNum]);

                    DataSet set = dataSetList[setArray[setNum]];
                    // A set with no points still needs its clip reset before it is skipped, which
                    // keeps the set and reset calls paired.
                    if (set.nPointsList <= 0)
                    {
                        ResetDataSetClip(grf, setArray[setNum]);
                        continue;
                    }

                    // The cast truncates nPointsList to int before it is added to the running
                    // total.
                    totalPointCount += (int)set.nPointsList;

                    // A set is highlighted when its index appears anywhere in the highlighted
                    // trace's set list. The loop keeps scanning after a match, which does not
                    // change the result.
                    bool bIsHighlighted = false;
                    for (int i = 0; i < setsForHighlightedTrace.Length; i++)
                    {
                        if (setsForHighlightedTrace[i] == setArray[setNum])
                            bIsHighlighted = true;
                    }

                    // setup pens and brushes for plotting
                    Color prideColor = set.trace.LineColor;
                    // The set's idColor replaces the trace line color only when idColor is set and
                    // useIdColorForLines is true. Otherwise the trace's LineColor is used.
                    if (!set.idColor.IsEmpty && (set.useIdColorForLines))
                        prideColor = set.idColor;
                    Pen pn = new Pen(prideColor, _lineWidth);
                    // Highlighting swaps the line pen for one with the highlight width. That pen
                    // uses either the fixed highlight color or the trace's own LineColor, so an
                    // idColor is not kept for highlighted lines.
                    if (bIsHighlighted && highlightCursorTrace)
                    {
                        if (this.highlightTraceOverrideColor)
                            pn = new Pen(this.highlightTraceColor, this.highlightTraceWidth);
                        else
                            pn = new Pen(set.trace.LineColor, this.highlightTraceWidth);
                    }
                    // These base pens and brushes belong to this set and are disposed at the end
                    // of the set loop. Per-point variants are compared against them by reference
                    // to decide what to dispose.
                    Pen pt = new Pen(set.trace.PointColor, set.trace.PointPenWidth);
                    Brush bpt = new SolidBrush(set.trace.PointColor);
                    Brush bfi = new SolidBrush(set.trace.FillColor);
                    Brush fi = bfi;
                    Pen nanPen = new Pen(this.nanColor, this.nanPenWidth);
                    Brush nanBrush = new SolidBrush(this.nanColor);
                    // Bars are centred on the point, so half the width goes on each side. For
                    // example, BarWidth 10 puts a bar at X = 50 from 45 to 55.
                    float barHalfWidth = set.trace.BarWidth / 2.0f;
                    PointF[] polyFill = null;

                    // Same rule as GetDataArea: a set with its own frame is drawn in that frame,
                    // otherwise in the shared data area.
                    RectangleF ptArea;
                    if (set.frame.IsEmpty)
                        ptArea = dataArea;
                    else
                        ptArea = set.frame;

                    // Sets flagged AlternateAxis convert their Y values through the alternate Y
                    // axis, both for the bar baseline and for band edges.
                    PlotAxis axis = set.data.AlternateAxis ? PlotAxis.AltY : PlotAxis.Y;

                    float barLimit;
                    // barLimit is the screen coordinate bars and areas grow from. Horizontal modes
                    // use an X coordinate and the others a Y coordinate. With no FillFrom value,
                    // horizontal fills start at the left edge and vertical fills at the bottom of
                    // the point area.
                    if (set.trace.FillFrom != null)
                    {
                        if (set.trace.FillMode == TraceAttributes.FillStyle.HorizontalBars || set.trace.FillMode == TraceAttributes.FillStyle.HorizontalArea)
                            barLimit = AxisWorldToScreen(PlotAxis.X, setArray[setNum], set.trace.FillFrom);
                        else
                            barLimit = AxisWorldToScreen(axis, setArray[setNum], set.trace.FillFrom);
                    }
                    else if (set.trace.FillMode == TraceAttributes.FillStyle.HorizontalBars || set.trace.FillMode == TraceAttributes.FillStyle.HorizontalArea)
                        barLimit = ptArea.Left;
                    else
                        barLimit = ptArea.Bottom;

                    // When the trace shows no points, no lines and no fill, a message is drawn
                    // instead. It is drawn once per such set, always in the middle of dataArea
                    // even if the set has its own frame.
                    if (!set.trace.ShowPoints && set.trace.LineMode == TraceAttributes.LineStyle.None &&
                            set.trace.FillMode == TraceAttributes.FillStyle.None)
                    {
                        // Only X is shifted by half the text width, so the text is centred
                        // horizontally and its top sits at the vertical middle.
                        PointF p = new PointF((dataArea.Left + dataArea.Right) / 2, (dataArea.Top + dataArea.Bottom) / 2);
                        string s = Properties.Resources.PlotControl_NoLinesPointsOrFill;
                        SizeF size = grf.MeasureString(s, msgFont);
                        p.X -= size.Width / 2;
                        grf.DrawString(s, msgFont, blkBrush, p);
                    }
                    else
                    {
                        // get more pens and brushes
                        Pen pn1, pt1;
                        Brush bpt1;

                        // Band and Gradient coloring fill with one brush per horizontal or
                        // vertical strip of the point area. Those strips are built here only when
                        // the cached lists are empty or out of step.
                        if (set.trace.ColorMode == TraceAttributes.ColorStyle.Gradient || set.trace.ColorMode == TraceAttributes.ColorStyle.Band)
                        {
                            // Once built, the rectangles and brushes stay on the trace and are
                            // reused on later draws. A trace shared by several sets reuses the
                            // strips built from the first set that filled them.
                            if (set.trace.bandBrushes.Count <= 0 || set.trace.bandRects.Count <= 0 || set.trace.bandRects.Count != set.trace.bandBrushes.Count)
                            {
                                // bandRect starts as the whole point area. Each band then
                                // overwrites only the coordinate along the fill direction, so the
                                // other extent stays at the full area.
                                RectangleF bandRect = new RectangleF(ptArea.Left, ptArea.Top, ptArea.Width, ptArea.Height);
                                float y1, y2;
                                // Bands are walked in table order. Gradient brushes blend with the
                                // neighbouring entry, i - 1 or i + 1, so the order of the table
                                // decides which colors meet.
                                ColorTable.ColorBand[] bands = colorTable.Bands;
                                // Vertical fills slice the area into horizontal strips by Y.
                                // Smaller screen Y is higher on screen, so a band's maximum maps
                                // to its top edge y2 and its minimum to its bottom edge y1.
                                if (set.trace.FillMode == TraceAttributes.FillStyle.VerticalBars || set.trace.FillMode == TraceAttributes.FillStyle.VerticalArea)
                                {
                                    // Holds the color of the last band that produced a strip. The
                                    // strip left over at the top is filled with this color, or
                                    // with the table default if no band produced one.
                                    Color prevBandColor = colorTable.DefaultColor;
                                    for (int i = 0; i < bands.GetLength(0); i++)
                                    {
                                        // A band with neither bound has no position and
                                        // contributes no strip.
                                        if (bands[i].BandMinimum == null && bands[i].BandMaximum == null)
                                            continue;

                                        // An open-below band runs from its maximum down to the
                                        // baseline when the baseline is lower on screen. Otherwise
                                        // it runs down to the bottom of the area. Example: maximum
                                        // at y2 = 120 and barLimit = 300 gives Y = 120 and Height
                                        // = 180.
                                        if (bands[i].BandMinimum == null)
                                        {
                                            y2 = AxisWorldToScreen(axis, setArray[setNum], bands[i].BandMaximum);
                                            bandRect.Y = y2;
                                            if (barLimit > y2)
                                                bandRect.Height = barLimit - y2; // extend to bar value
                                            else
                                                bandRect.Height = ptArea.Bottom - y2; // extend to bottom of ptArea
                                        }
                                        else if (bands[i].BandMaximum == null)
                                        {
                                            // An open-above band with the baseline below its
                                            // minimum covers from the top of the area down to y1.
                                            // Otherwise it covers from the baseline down to y1.
                                            y1 = AxisWorldToScreen(axis, setArray[setNum], bands[i].BandMinimum);
                                            if (barLimit > y1)
                                            {
                                                bandRect.Y = ptArea.Top;
                                                bandRect.Height = y1 - ptArea.Top;
                                            }
                                            else
                                            {
                                                bandRect.Y = barLimit; // extend from bar value
                                                bandRect.Height = y1 - barLimit;
                                            }
                                        }
                                        else
                                        {
                                            // A band with both bounds spans from y2 down to y1.
                                            // For example, y2 = 100 and y1 = 200 give Y = 100 and
                                            // Height = 100.
                                            y1 = AxisWorldToScreen(axis, setArray[setNum], bands[i].BandMinimum);
                                            y2 = AxisWorldToScreen(axis, setArray[setNum], bands[i].BandMaximum);
                                            bandRect.Y = y2;
                                            bandRect.Height = y1 - y2;
                                        }

                                        // Edges are truncated to int before comparing, so strips
                                        // under a whole pixel or with negative height are dropped.
                                        // Example: Top 100.4 and Bottom 100.9 give 100 - 100 = 0,
                                        // so that band is skipped.
                                        if ((int)bandRect.Bottom - (int)bandRect.Top > 0)
                                        {
                                            set.trace.bandRects.Add(bandRect);
                                            // Each added rectangle gets exactly one brush, which
                                            // keeps bandRects and bandBrushes the same length. The
                                            // drawing loops below index both lists with the same
                                            // j.
                                            if (set.trace.ColorMode == TraceAttributes.ColorStyle.Band)
                                                set.trace.bandBrushes.Add(new SolidBrush(bands[i].BandColor));
                                            else if (bandRect.Top >= barLimit)
                                            {
                                                // This strip lies at or below the baseline. Its
                                                // gradient runs from the previous band's color at
                                                // the bottom to this band's color at the top, and
                                                // the first band gets a solid brush. The x of 10 is
                                                // arbitrary because both gradient points share it,
                                                // so color varies only with y. The ±1 pixel puts the
                                                // strip's edge rows inside the gradient span.
                                                if (i > 0)
                                                {
                                                    var gbrush =
                                                        new LinearGradientBrush(
                                                            new Point(10, (int)bandRect.Bottom + 1),
                                                            new Point(10, (int)bandRect.Top - 1), bands[i - 1].BandColor,
                                                            bands[i].BandColor);
                                                    set.trace.bandBrushes.Add(gbrush);
                                                }
                                                else
                                                    set.trace.bandBrushes.Add(new SolidBrush(bands[i].BandColor));
                                            }
                                            else
                                            {
                                                // Above the baseline the gradient runs from this
                                                // band's color at the bottom to the next band's
                                                // color at the top. The last band has no next entry
                                                // and gets a solid brush.
                                                if (i < bands.GetLength(0) - 1)
                                                {
                                                    var gbrush =
                                                        new LinearGradientBrush(
                                                            new Point(10, (int)bandRect.Bottom + 1),
                                                            new Point(10, (int)bandRect.Top - 1), bands[i].BandColor,
                                                            bands[i + 1].BandColor);
                                                    set.trace.bandBrushes.Add(gbrush);
                                                }
                                                else
                                                    set.trace.bandBrushes.Add(new SolidBrush(bands[i].BandColor));
                                            }

                                            // Only bands that produced a strip update this color,
                                            // so skipped bands do not affect the final top strip.
                                            prevBandColor = bands[i].BandColor;
                                        }
                                    }

                                    // finish off band area - use remaining ptArea (or all of it if nothing else)
                                    bandRect.Height = bandRect.Top - ptArea.Top;
                                    // The strip above the last computed rectangle is stretched up
                                    // to the top of the area. Its height is taken from bandRect's
                                    // top before the top is moved.
                                    bandRect.Y = ptArea.Top;
                                    set.trace.bandRects.Add(bandRect);
                                    set.trace.bandBrushes.Add(new SolidBrush(prevBandColor));
                                }
                                else if (set.trace.FillMode == TraceAttributes.FillStyle.HorizontalBars ||
                                    set.trace.FillMode == TraceAttributes.FillStyle.HorizontalArea)
                                {
                                    // Horizontal fills slice the area into vertical strips by X.
                                    // Here larger screen X means a larger value, so the minimum
                                    // maps to the left edge y1 and the maximum to the right edge
                                    // y2, despite the y names.
                                    Color prevBandColor = colorTable.DefaultColor;
                                    for (int i = 0; i < bands.GetLength(0); i++)
                                    {
                                        if (bands[i].BandMinimum == null && bands[i].BandMaximum == null)
                                            continue;

                                        // An open-below band spans from the baseline to its
                                        // maximum when the maximum is right of the baseline.
                                        // Otherwise it spans from the left edge of the area to its
                                        // maximum.
                                        if (bands[i].BandMinimum == null)
                                        {
                                            y2 = AxisWorldToScreen(PlotAxis.X, setArray[setNum], bands[i].BandMaximum);
                                            if (y2 > barLimit)
                                            {
                                                bandRect.X = barLimit;
                                                bandRect.Width = y2 - barLimit; // extend to bar value
                                            }
                                            else
                                            {
                                                bandRect.X = ptArea.Left;
                                                bandRect.Width = y2 - ptArea.Left; // extend to bottom of ptArea
                                            }
                                        }
                                        else if (bands[i].BandMaximum == null)
                                        {
                                            // An open-above band starts at its minimum. It reaches
                                            // the right edge of the area when the minimum is right
                                            // of the baseline, otherwise it stops at the baseline.
                                            y1 = AxisWorldToScreen(PlotAxis.X, setArray[setNum], bands[i].BandMinimum);
                                            bandRect.X = y1;
                                            if (y1 > barLimit)
                                                bandRect.Width = ptArea.Right - y1; // extend x value to the right
                                            else
                                                bandRect.Width = barLimit - y1; // extend x value to the barlimit
                                        }
                                        else
                                        {
                                            // A band with both bounds spans from its minimum's X
                                            // to its maximum's X. For example, 40 and 160 give X =
                                            // 40 and Width = 120.
                                            y1 = AxisWorldToScreen(PlotAxis.X, setArray[setNum], bands[i].BandMinimum);
                                            y2 = AxisWorldToScreen(PlotAxis.X, setArray[setNum], bands[i].BandMaximum);
                                            bandRect.X = y1;
                                            bandRect.Width = y2 - y1;
                                        }

                                        // Same whole-pixel rule as the vertical case, measured on
                                        // truncated left and right edges.
                                        if ((int)bandRect.Right - (int)bandRect.Left > 0)
                                        {
                                            set.trace.bandRects.Add(bandRect);
                                            if (set.trace.ColorMode == TraceAttributes.ColorStyle.Band)
                                                set.trace.bandBrushes.Add(new SolidBrush(bands[i].BandColor));
                                            else if (bandRect.Right <= barLimit)
                                            {
                                                // A strip ending at or left of the baseline blends
                                                // from the previous band's color on the left to this
                                                // band's color on the right. The y of 10 is
                                                // arbitrary because only x varies.
                                                if (i > 0)
                                                {
                                                    var gbrush =
                                                        new LinearGradientBrush(
                                                            new Point((int)bandRect.Left - 1, 10),
                                                            new Point((int)bandRect.Right + 1, 10), bands[i - 1].BandColor,
                                                            bands[i].BandColor);
                                                    set.trace.bandBrushes.Add(gbrush);
                                                }
                                                else
                                                    set.trace.bandBrushes.Add(new SolidBrush(bands[i].BandColor));
                                            }
                                            else
                                            {
                                                // Right of the baseline the blend runs from this
                                                // band's color on the left to the next band's on the
                                                // right. The last band gets a solid brush.
                                                if (i < bands.GetLength(0) - 1)
                                                {
                                                    var gbrush =
                                                        new LinearGradientBrush(
                                                            new Point((int)bandRect.Left - 1, 10),
                                                            new Point((int)bandRect.Right + 1, 10), bands[i].BandColor,
                                                            bands[i + 1].BandColor);
                                                    set.trace.bandBrushes.Add(gbrush);
                                                }
                                                else
                                                    set.trace.bandBrushes.Add(new SolidBrush(bands[i].BandColor));

                                            }

                                            prevBandColor = bands[i].BandColor;
                                        }
                                    }

                                    // finish off band area - use remaining ptArea (or all of it if nothing else)
                                    bandRect.X = bandRect.Right;
                                    // X has just moved to the old right edge, so the width
                                    // measured from the new left edge fills the rest of the area
                                    // up to its right side.
                                    bandRect.Width = ptArea.Right - bandRect.Left;
                                    set.trace.bandRects.Add(bandRect);
                                    set.trace.bandBrushes.Add(new SolidBrush(prevBandColor));
                                }
                            }
                        }
                        // end setup color bands


                        pn1 = pn;
                        // Non-colored-data sets draw with these base objects for every point.
                        // ColorData sets reset them at the start of each point.
                        pt1 = pt;
                        bpt1 = bpt;
                        RectangleF frameRectF = RectangleF.Empty;
                        frameRectF = ptArea;
                        // The frame is grown by a hundredth of a pixel so points lying exactly on
                        // its edge still count as inside after float rounding. An empty set frame
                        // falls back to the whole data area, as ptArea does.
                        frameRectF.Inflate(.01f, .01f);

                        // pointsList holds screen positions, and pointsCref maps each position
                        // back to its index in set.data. Empty entries mark gaps such as NaN
                        // values.
                        for (int i = 0; i < set.nPointsList; i++)
                        {
                            // A gap point draws nothing itself, and the next point checks for it
                            // so that no segment or area bridges the gap.
                            if (set.pointsList[i].IsEmpty)
                                continue;

                            // Per-point colors start from the set's base pens each time, so a
                            // color chosen for one point never carries over to the next.
                            if (set.data.ColorData)
                            {
                                pn1 = pn;
                                pt1 = pt;
                                bpt1 = bpt;
                                // point coloring per point - use owner values if no other color
                                if (set.data.ColorMap != null && set.data.ColorMap.Length > set.pointsCref[i])
                                {
                                    // The data index for this point selects a color-table index
                                    // ci. Each of the line, point and fill arrays is used only if
                                    // it is long enough to hold ci.
                                    int ci = set.data.ColorMap[set.pointsCref[i]];
                                    if (set.data.LineColors != null && set.data.LineColors.Length > ci)
                                    {
                                        // A width of zero or more from LineWidths wins. A negative
                                        // or missing width falls back to the control's line width.
                                        if (set.data.LineWidths != null && set.data.LineWidths.Length > ci && set.data.LineWidths[ci] >= 0)
                                            pn1 = new Pen(set.data.LineColors[ci], set.data.LineWidths[ci]);
                                        else
                                            pn1 = new Pen(set.data.LineColors[ci], _lineWidth);
                                    }
                                    // Point outline and marker fill change together, so a marker
                                    // always has matching pen and brush colors.
                                    if (set.data.PointColors != null && set.data.PointColors.Length > ci)
                                    {
                                        pt1 = new Pen(set.data.PointColors[ci], set.trace.PointPenWidth);
                                        bpt1 = new SolidBrush(set.data.PointColors[ci]);
                                    }
                                    if (set.data.FillColors != null && set.data.FillColors.Length > ci)
                                    {
                                        // A per-point fill brush replaces fi and is not reset for
                                        // the next point. The per-point brush it replaces is
                                        // disposed; the last one is freed at set cleanup.
                                        if (fi != bfi)
                                            fi.Dispose();
                                        fi = new SolidBrush(set.data.FillColors[ci]);
                                    }
                                }
                            }

                            // In PointValue mode the bar brush is taken from the color table by
                            // the point's own value: Y for vertical bars and X for horizontal
                            // bars. Other fill modes keep the current fill brush.
                            if (set.trace.ColorMode == TraceAttributes.ColorStyle.PointValue)
                            {
                                object px, py, pz;
                                set.data.GetPoint(set.pointsCref[i], out px, out py, out pz);
                                // The previous per-point brush is disposed before it is replaced,
                                // but the set's base fill brush bfi is kept. It is disposed only
                                // at set cleanup.
                                if (set.trace.FillMode == TraceAttributes.FillStyle.VerticalBars)
                                {
                                    if (fi != bfi)
                                        fi.Dispose();
                                    fi = new SolidBrush(colorTable.GetValueColor(py));
                                }
                                else if (set.trace.FillMode == TraceAttributes.FillStyle.HorizontalBars)
                                {
                                    if (fi != bfi)
                                        fi.Dispose();
                                    fi = new SolidBrush(colorTable.GetValueColor(px));
                                }
                            }


                            // draw a data bar
                            if (set.trace.FillMode == TraceAttributes.FillStyle.VerticalBars)
                            {
                                RectangleF re;
                                // A point above the baseline (smaller screen Y) gets a bar from
                                // the point down to the baseline. Otherwise the bar runs from the
                                // baseline down to the point. Example: X 50, Y 80, barLimit 300,
                                // BarWidth 10 gives the rectangle (45, 80, 10, 220).
                                if (barLimit > set.pointsList[i].Y)
                                    re = new RectangleF(
                                        set.pointsList[i].X - barHalfWidth,
                                        set.pointsList[i].Y,
                                        barHalfWidth * 2.0f,
                                    barLimit - set.pointsList[i].Y);
                                else
                                    re = new RectangleF(
                                        set.pointsList[i].X - barHalfWidth,
                                        barLimit,
                                        barHalfWidth * 2.0f,
                                        set.pointsList[i].Y - barLimit);

                                // In band coloring, the bar is clipped against each band strip and
                                // each piece is filled with that strip's brush, so one bar can
                                // show several colors. A strip the bar does not touch intersects
                                // to an empty rectangle.
                                if (set.trace.ColorMode == TraceAttributes.ColorStyle.Band || set.trace.ColorMode == TraceAttributes.ColorStyle.Gradient)
                                {
                                    for (int j = 0; j < set.trace.bandRects.Count; j++)
                                    {
                                        RectangleF ri = re;
                                        ri.Intersect(set.trace.bandRects[j]);
                                        // Unfilled bars get only an outline in the line pen,
                                        // rounded to whole pixels.
                                        grf.FillRectangle(set.trace.bandBrushes[j], Rectangle.Round(ri));
                                    }
                                }
                                else if (set.trace.FillBars)
                                    grf.FillRectangle(fi, re);

                                else
                                    grf.DrawRectangle(pn1, Rectangle.Round(re));
                            }
                            // draw a data bar
                            else if (set.trace.FillMode == TraceAttributes.FillStyle.HorizontalBars)
                            {
                                RectangleF re;
                                // A point right of the baseline gets a bar from the baseline to
                                // the point. A point left of it gets a bar from the point to the
                                // baseline. Either way the width is positive.
                                if (barLimit < set.pointsList[i].X)
                                    re = new RectangleF(barLimit,
                                        set.pointsList[i].Y - barHalfWidth,
                                    set.pointsList[i].X - barLimit,
                                        barHalfWidth * 2.0f);
                                else
                                    re = new RectangleF(set.pointsList[i].X,
                                        set.pointsList[i].Y - barHalfWidth,
                                        barLimit - set.pointsList[i].X,
                                        barHalfWidth * 2.0f);

                                // Same strip-by-strip filling as for vertical bars, but the strips
                                // are vertical slices by X.
                                if (set.trace.ColorMode == TraceAttributes.ColorStyle.Band || set.trace.ColorMode == TraceAttributes.ColorStyle.Gradient)
                                {
                                    for (int j = 0; j < set.trace.bandRects.Count; j++)
                                    {
                                        RectangleF ri = re;
                                        ri.Intersect(set.trace.bandRects[j]);
                                        grf.FillRectangle(set.trace.bandBrushes[j], Rectangle.Round(ri));
                                    }
                                }
                                else if (set.trace.FillBars)
                                    grf.FillRectangle(fi, re);

                                else
                                    grf.DrawRectangle(pn1, Rectangle.Round(re));
                            }


                            // Vector style lines do not need to connect data points, just draw a line vector to each point from the origin
                            if (set.trace.LineMode == TraceAttributes.LineStyle.Vector)
                            {
                                // Vector lines start at the set's origin, not at the previous
                                // point, so every non-empty point gets one.
                                grf.DrawLine(pn1, set.origin, set.pointsList[i]);
                            }

                            // draw lines between points, and fill areas
                            if (i > 0)
                            {
                                // A segment needs both ends, so when the previous point is an
                                // empty gap no area or line joins the two points.
                                if (set.pointsList[i - 1].IsEmpty)
                                    continue;		// for NaN values, nothing to see here, move along.

                                // draw the filled area, if specified
                                if (set.trace.FillMode == TraceAttributes.FillStyle.VerticalArea)
                                {
                                    // Each pair of neighbouring points gets its own area polygon
                                    // down to the baseline, so the area is filled one slice at a
                                    // time.
                                    polyFill =
                                        VerticalFillPolygon(setNum, set, i - 1, i, barLimit);
                                    var gpath = new GraphicsPath();
                                    gpath.AddPolygon(polyFill);
                                    if (set.trace.ColorMode == TraceAttributes.ColorStyle.Band || set.trace.ColorMode == TraceAttributes.ColorStyle.Gradient)
                                    {
                                        for (int j = 0; j < set.trace.bandRects.Count; j++)
                                        {
                                            // A new Region is built from the path for every strip
                                            // because Intersect changes the region in place. A set
                                            // with its own frame is also clipped to that frame.
                                            var re = new Region(gpath);
                                            re.Intersect(set.trace.bandRects[j]);
                                            if (!set.frame.IsEmpty)
                                                re.Intersect(set.frame);
                                            grf.FillRegion(set.trace.bandBrushes[j], re);
                                            re.Dispose();
                                        }
                                    }
                                    else
                                    {
                                        var re = new Region(gpath);
                                        if (!set.frame.IsEmpty)
                                            re.Intersect(set.frame);
                                        grf.FillRegion(fi, re);
                                        re.Dispose();
                                    }
                                    gpath.Dispose();
                                }
                                if (set.trace.FillMode == TraceAttributes.FillStyle.HorizontalArea)
                                {
                                    // Horizontal areas are filled between the two points and the X
                                    // baseline. Band coloring clips the polygon to each vertical
                                    // strip.
                                    polyFill =
                                        HorizontalFillPolygon(setNum, set, i - 1, i, barLimit);

                                    if (set.trace.ColorMode == TraceAttributes.ColorStyle.Band || set.trace.ColorMode == TraceAttributes.ColorStyle.Gradient)
                                    {
                                        var gpath = new GraphicsPath();
                                        gpath.AddPolygon(polyFill);
                                        for (int j = 0; j < set.trace.bandRects.Count; j++)
                                        {
                                            var re = new Region(gpath);
                                            re.Intersect(set.trace.bandRects[j]);
                                            grf.FillRegion(set.trace.bandBrushes[j], re);
                                            re.Dispose();
                                        }
                                        gpath.Dispose();
                                    }
                                    else
                                        grf.FillPolygon(fi, polyFill);
                                }

                                // PointToPoint lines need to connect data points, leaving gaps for NaNs
                                if (set.trace.LineMode == TraceAttributes.LineStyle.PointToPoint)
                                {
                                    // A failing DrawLine is caught and logged with both points'
                                    // screen and world coordinates, and drawing carries on with
                                    // the next point.
                                    try
                                    {
                                        // draw clipped to plot area
                                        if (bClipToDS)
                                        {
                                            PointF p1 = set.pointsList[i - 1];
                                            PointF p2 = set.pointsList[i];

                                            // With clipping on, a segment is drawn only when at
                                            // least one end lies inside the slightly enlarged
                                            // frame.
                                            if (frameRectF.Contains(p1) || frameRectF.Contains(p2))	// if in plot area
                                            {
                                                // When exactly one end is outside, the segment's
                                                // bounding box, cut down to the frame, is passed to
                                                // LineIntersectsRectangle. The endpoints are
                                                // replaced only when it reports two crossing points.
                                                // Otherwise the original endpoints are drawn.
                                                if (!frameRectF.Contains(p1) || !frameRectF.Contains(p2))	// EITHER out of plot area
                                                {
                                                    // The bounding box gets the same
                                                    // hundredth-of-a-pixel growth as the frame, so
                                                    // horizontal or vertical segments with a zero-size
                                                    // box still have an area to intersect.
                                                    RectangleF lineRect = DrawingMath.NormalizeRectangle(p1, p2);
                                                    lineRect.Inflate(0.01f, 0.01f);
                                                    lineRect.Intersect(frameRectF);
                                                    PointF[] isLine = null;
                                                    int nisect = DrawingMath.LineIntersectsRectangle(p1, p2, lineRect, out isLine);
                                                    if (nisect == 2)
                                                    {
                                                        p1 = isLine[0];
                                                        p2 = isLine[1];
                                                    }
                                                }
                                                grf.DrawLine(pn1, p1, p2);
                                            }
                                        }
                                        // draw without regard to plot area
                                        else
                                        {
                                            grf.DrawLine(pn1, set.pointsList[i - 1], set.pointsList[i]);
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        Log("- - - - - - - - - -");
                                        Log("Exception in DrawLine - draw of point-to-point line:");
                                        Log("     '" + exc.Message + "'");
                                        Log(Name);
                                        Log(" point1 = " + (i - 1).ToString() + " point2 = " + i.ToString());
                                        Log("       point1: x = " + set.pointsList[i - 1].X.ToString() +
                                            "  y = " + set.pointsList[i - 1].Y.ToString());
                                        // pointsCref turns the screen index back into the data
                                        // index, so the log can show the world values that
                                        // produced the screen point.
                                        int j = set.pointsCref[i - 1];
                                        object ox, oy, ot; set.data.GetPoint(j, out ox, out oy, out ot);
                                        float px = DrawingMath.ToFloat(ox); float py = DrawingMath.ToFloat(oy);
                                        Log("  world coord: x = " + px.ToString() + "  y = " + py.ToString());
                                        Log("       point2: x = " + set.pointsList[i].X.ToString() +
                                            "  y = " + set.pointsList[i].Y.ToString());
                                        j = set.pointsCref[i];
                                        set.data.GetPoint(j, out ox, out oy, out ot);
                                        px = DrawingMath.ToFloat(ox); py = DrawingMath.ToFloat(oy);
                                        Log("  world coord: x = " + px.ToString() + "  y = " + py.ToString());
                                    }

                                    // if there is an interior filled area (diagnose visually)
                                    if (set.trace.FillMode != TraceAttributes.FillStyle.None)
                                    {
                                        // if there is a point prior to last, and we are not in a NaN discontinuity
                                        if (i > 2 && !set.pointsList[i - 2].IsEmpty)
                                        {
                                            // draw the line on top of the filled area, to be sure it shows
                                            if (bClipToDS)
                                            {
                                                // After the area slice for the current pair is
                                                // filled, the previous segment is drawn again so the
                                                // newer fill does not cover it. The same clipping
                                                // rules as the main line apply.
                                                PointF p1 = set.pointsList[i - 2];
                                                PointF p2 = set.pointsList[i - 1];
                                                if (frameRectF.Contains(p1) || frameRectF.Contains(p2))	// if in plot area
                                                {
                                                    if (!frameRectF.Contains(p1) || !frameRectF.Contains(p2))	// EITHER out of plot area
                                                    {
                                                        RectangleF lineRect = DrawingMath.NormalizeRectangle(p1, p2);
                                                        lineRect.Inflate(0.01f, 0.01f);
                                                        lineRect.Intersect(frameRectF);
                                                        PointF[] isLine = null;
                                                        int nisect = DrawingMath.LineIntersectsRectangle(p1, p2, lineRect, out isLine);
                                                        if (nisect == 2)
                                                        {
                                                            p1 = isLine[0];
                                                            p2 = isLine[1];
                                                        }
                                                    }
                                                    grf.DrawLine(pn1, p1, p2);
                                                }
                                            }
                                            else
                                            {
                                                grf.DrawLine(pn1, set.pointsList[i - 2], set.pointsList[i - 1]);
                                            }
                                        }
                                    }
                                } // drawing point-to-point lines done

                            }

                            // if points are on, draw a marker at the point's location
                            if (set.trace.ShowPoints)
                            {
                                //    draw inside clipping region of frame, if any...
                                try
                                {
                                    // With clipping on, markers are drawn only for points inside
                                    // the enlarged frame. Without clipping, every non-empty point
                                    // gets one.
                                    if (!bClipToDS || frameRectF.Contains(set.pointsList[i]))
                                    {
                                        DrawPointMarker(grf, pt1, bpt1,
                                            set.pointsList[i],
                                            set.trace.PointShape,
                                            set.trace.PointSize, set.trace.PointSize2,
                                            set.trace.PointFill);
                                    }
                                }
                                catch (Exception)
                                {
                                    // A marker failure is logged with the point's screen and world
                                    // coordinates, and the loop moves on to the next point.
                                    Log("- - - - - - - - - -");
                                    Log("Exception in DrawPoints - draw of individual data point");
                                    Log(" screen coord: x = " + set.pointsList[i].X.ToString() +
                                        "  y = " + set.pointsList[i].Y.ToString());
                                    int j = set.pointsCref[i];
                                    object ox, oy, ot; set.data.GetPoint(j, out ox, out oy, out ot);
                                    float px = DrawingMath.ToFloat(ox); float py = DrawingMath.ToFloat(oy);
                                    Log("  world coord: x = " + px.ToString() + "  y = " + py.ToString());
                                }
                            }


                            // free up resources on recolored pen and brushes
                            if (pn1 != pn)
                                pn1.Dispose();
                            // Only pens and brushes created for this point are disposed here. The
                            // reference checks keep the set's base objects alive for the following
                            // points.
                            if (pt1 != pt)
                                pt1.Dispose();
                            if (bpt1 != bpt)
                                bpt1.Dispose();
                        }		// end data point loop
                    }           // end else draw lines, points and fill

                    // resources cleanup...
                    pn.Dispose();
                    // Set cleanup disposes the base objects, plus the last per-point fill brush if
                    // one replaced bfi. The clip for this set is reset last.
                    pt.Dispose();
                    bpt.Dispose();
                    if (fi != bfi)
                        fi.Dispose();
                    bfi.Dispose();
                    nanPen.Dispose();
                    nanBrush.Dispose();
                    ResetDataSetClip(grf, setArray[setNum]);

                }               // end set loop
                // Called after all of the trace's sets, with the same arguments as the Before
                // hook.
                AfterDrawDataSetPoints(grf, setArray[0], traceNum);
            }                   // end trace loop

            // Shown only when no drawn set had any point entries across every trace. It is centred
            // horizontally, with its top at the vertical middle of dataArea.
            if (totalPointCount <= 0)
            {
                PointF p = new PointF((dataArea.Left + dataArea.Right) / 2, (dataArea.Top + dataArea.Bottom) / 2);
                string s = Properties.Resources.PlotControl_NoPointsVisible;
                SizeF size = grf.MeasureString(s, msgFont);
                p.X -= size.Width / 2;
                grf.DrawString(s, msgFont, blkBrush, p);
            }
        }

        /// <summary>
        /// Draws one marker centred on pos. size is the half-extent along Y and size2 the
        /// half-extent along X for Cross, Rectangle, Ellipse and Diamond. Plus, Square and Circle
        /// use size for both. Shapes with a fill flag are filled before they are outlined, so the
        /// outline stays on top.
        /// </summary>
        protected virtual void DrawPointMarker(
            Graphics grf, Pen pn,
            Brush br, PointF pos,
            TraceAttributes.PointShapeType shape,
            int size, int size2, bool fill)
        {
            // Shapes not listed, and None, draw nothing.
            switch (shape)
            {
                case TraceAttributes.PointShapeType.None:
                    break;
                case TraceAttributes.PointShapeType.Plus:
                    // Plus is two lines of half-length size crossing at the point, for example
                    // from (100, 47) to (100, 53) and from (97, 50) to (103, 50) for size 3.
                    grf.DrawLine(pn, pos.X, pos.Y - size, pos.X, pos.Y + size);
                    grf.DrawLine(pn, pos.X - size, pos.Y, pos.X + size, pos.Y);
                    break;
                // Cross differs from Plus only in using size2 for the horizontal arm.
                case TraceAttributes.PointShapeType.Cross:
                    grf.DrawLine(pn, pos.X, pos.Y - size, pos.X, pos.Y + size);
                    grf.DrawLine(pn, pos.X - size2, pos.Y, pos.X + size2, pos.Y);
                    break;
                // HBeam is a horizontal bar of half-length size. Vertical end caps of half-height
                // size2 are added only when size2 is positive.
                case TraceAttributes.PointShapeType.HBeam:
                    grf.DrawLine(pn, pos.X - size, pos.Y, pos.X + size, pos.Y);
                    if (size2 > 0)
                    {
                        grf.DrawLine(pn, pos.X - size, pos.Y - size2, pos.X - size, pos.Y + size2);
                        grf.DrawLine(pn, pos.X + size, pos.Y - size2, pos.X + size, pos.Y + size2);
                    }
                    break;
                // IBeam is a vertical bar of half-length size. Horizontal end caps of half-width
                // size2 are added only when size2 is positive.
                case TraceAttributes.PointShapeType.IBeam:
                    grf.DrawLine(pn, pos.X, pos.Y - size, pos.X, pos.Y + size);
                    if (size2 > 0)
                    {
                        grf.DrawLine(pn, pos.X - size2, pos.Y - size, pos.X + size2, pos.Y - size);
                        grf.DrawLine(pn, pos.X - size2, pos.Y + size, pos.X + size2, pos.Y + size);
                    }
                    break;
                // The rectangle is 2 * size2 wide and 2 * size high, centred on the point.
                case TraceAttributes.PointShapeType.Rectangle:
                    if (fill)
                        grf.FillRectangle(br, pos.X - size2, pos.Y - size, 2 * size2, 2 * size);
                    grf.DrawRectangle(pn, pos.X - size2, pos.Y - size, 2 * size2, 2 * size);
                    break;
                // Example: size 3 at (100, 50) gives the square (97, 47, 6, 6).
                case TraceAttributes.PointShapeType.Square:
                    if (fill)
                        grf.FillRectangle(br, pos.X - size, pos.Y - size, 2 * size, 2 * size);
                    grf.DrawRectangle(pn, pos.X - size, pos.Y - size, 2 * size, 2 * size);
                    break;
                // Circle fits the same box as Square, so its diameter is 2 * size.
                case TraceAttributes.PointShapeType.Circle:
                    if (fill)
                        grf.FillEllipse(br, pos.X - size, pos.Y - size, 2 * size, 2 * size);
                    grf.DrawEllipse(pn, pos.X - size, pos.Y - size, 2 * size, 2 * size);
                    break;
                // Ellipse uses the same box as Rectangle: 2 * size2 wide and 2 * size high.
                case TraceAttributes.PointShapeType.Ellipse:
                    if (fill)
                        grf.FillEllipse(br, pos.X - size2, pos.Y - size, 2 * size2, 2 * size);
                    grf.DrawEllipse(pn, pos.X - size2, pos.Y - size, 2 * size2, 2 * size);
                    break;
                case TraceAttributes.PointShapeType.Diamond:
                    // Diamond corners are truncated to whole pixels: top, right, bottom and left
                    // at size and size2 from the centre.
                    Point[] p = new Point[5];
                    p[0] = new Point((int)pos.X, (int)pos.Y - size);
                    p[1] = new Point((int)pos.X + size2, (int)pos.Y);
                    p[2] = new Point((int)pos.X, (int)pos.Y + size);
                    p[3] = new Point((int)pos.X - size2, (int)pos.Y);
                    // The first corner is repeated at the end, which closes the outline
                    // explicitly.
                    p[4] = p[0];
                    if (fill)
                        grf.FillPolygon(br, p);
                    grf.DrawPolygon(pn, p);
                    break;
            }
        }

        //
        // Virtual method for individual and derived plot classes to override
        // for specifying special tach markers
        //
        protected virtual void DrawTachMarker(Graphics grf, Pen tPen, int iSet, object[] o)
        {
            // The base version draws nothing, so a plot that does not override it shows no tach
            // markers.
            return;
        }

        /// <summary>
        /// Returns the rectangle a set is drawn in: its own frame when set, otherwise the shared
        /// data area.
        /// </summary>
        protected virtual RectangleF GetDataArea(int iSet)
        {
            // Indices below zero or at or past the set count throw ArgumentException naming iSet.
            if (iSet < 0 || iSet >= dataSetList.Count)
                throw new ArgumentException("Invalid data set index specified.", "iSet");

            DataSet ds = dataSetList[iSet];
            if (ds.frame.IsEmpty)
                return this.dataArea;
            else
                return ds.frame;
        }

        /// <summary>
        /// Coordinate overload that packs x and y into a PointF.
        /// </summary>
        protected virtual void DrawCursorFlag(Graphics grf, Pen cursPen, float x, float y, PlotCursorFlagType type,
                                                float size)
        {
            PointF p = new PointF(x, y);

            // Forwards to the PointF overload with every other argument unchanged.
            DrawCursorFlag(grf, cursPen, p, type, size);
        }

    }
}
