using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUAVIREX.Shared.Controls
{
    public partial class QuavirexPlotXY : QuavirexPlot
    {
        /// <summary>
        /// Draws everything that does not depend on trace data: legend, axes, ticks, grid, axis
        /// labels, click areas and background bands. It also recomputes activeArea, dataArea and
        /// cursorArea, so it must run before RenderForeground, cursors or any world/screen
        /// conversion that relies on those rectangles.
        /// </summary>
        protected virtual void RenderBackground(Graphics grfB)
        {
            grfB.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
            grfB.SmoothingMode     = DrawingTools.GraphicsSmoothingMode;

            // Delete any displayed click-areas on the axis labels
            axis[0].ClearClickMarkAreas();
            axis[1].ClearClickMarkAreas();

            int   n;
            float x, y;

            // Draw legend (if enabled)
            if (bShowLegend && (VisibleDataSets > nLegendDatSets))
            {
                // Calculate total length of legend
                const string sELLIPSES = "..."; // displayed when there are too many data sets to display
                SizeF ellipsesSize = grfB.MeasureString(sELLIPSES, fntAxisTick);

                // Create icon square symthol
                SizeF txtSizeX = grfB.MeasureString("X", fntAxisTick);
                float symSize = txtSizeX.Height - 2;

                const string lJOIN = " = ";
                SizeF txtEqSize = grfB.MeasureString(lJOIN, fntAxisTick);
                float entryGap = 20;

                // Determine how many legend lines to display (auto wrap when there is insufficient width)
                int idTotal = dataSetList.Count / nLegendDatSets;
                int id = idTotal;

                float allowedLegendWidth = axis[0].PixelSpan;
                float legendLen = 0;
                // Sums entry widths in the same order they are drawn; the first entry whose width
                // plus the ellipsis no longer fits sets id, so only whole entries before it are
                // shown. Only every nLegendDatSets-th data set gets an entry.
                for (int i = 0; i < dataSetList.Count; i += nLegendDatSets)
                {
                    DataSet ds = dataSetList[i];
                    float iLen = 0;

                    if (ds.idColor != Color.White)
                        iLen = symSize;

                    float size    = grfB.MeasureString(" " + ds.name2, fntAxisTick).Width;
                    // The width estimate always counts the colour square when idColor is not
                    // White, even though drawing also skips it for Color.Empty, so the estimate
                    // can run slightly wide.
                    legendLen += entryGap + txtEqSize.Width + iLen + size + txtSizeX.Width;

                    if (legendLen + ellipsesSize.Width > allowedLegendWidth)
                    {
                        id = i / nLegendDatSets;
                        break;
                    }
                }

                y = this.Size.Height - ySpare / 2 - extraBottomBorder - fLegendHt - borderGap + 2;
                x = xSpare / 2 + extraLeftBorder + fYAxisWd + leftOverlayWidth; // start at axis origin

                // To make the legend appear centred, indent the entire line to make it slide more towards the centre.
                y += fLegendHt / 2;
                // Centres the measured run of entries under the X axis span; when the loop stopped
                // early legendLen includes the entry that overflowed, so the line shifts a little
                // further left.
                x += (allowedLegendWidth / 2) - (legendLen / 2);

                SolidBrush txtBrush     = new SolidBrush(colAxes);
                Pen lPen                = new Pen(Color.Gray, 2.0f);
                SolidBrush identBrush   = new SolidBrush(Color.Gray);

                // Draw the data
                for (int i = 0; i < (id * nLegendDatSets); i += nLegendDatSets)
                {
                    DataSet ds = dataSetList[i];

                    // Line
                    lPen.Color = ds.trace.LineColor;
                    grfB.DrawLine(lPen, x, y, x + entryGap, y);
                    x += entryGap;

                    grfB.DrawString(lJOIN, fntAxisLabel, txtBrush, x, y - (txtSizeX.Height / 2));
                    x += txtEqSize.Width;



                    // identifier colour square
                    if (ds.idColor != Color.White
                        && ds.idColor != Color.Empty)
                    {
                        RectangleF idRect   = new RectangleF(x, y + 1 - txtSizeX.Height / 2, symSize, symSize);
                        identBrush.Color    = ds.idColor;
                        grfB.FillRectangle(identBrush, idRect);
                        x += symSize;
                    }

                    // Text
                    if (ds.name2 != null && ds.name2.Length > 0)
                    {
                        string text = " " + ds.name2;
                        grfB.DrawString(text, fntAxisLabel, txtBrush, x, y - txtSizeX.Height / 2);
                        x += grfB.MeasureString(text, fntAxisTick).Width;
                    }

                    // Gap between entries
                    x += txtSizeX.Width;
                }
                // Any entries beyond id were dropped for lack of width, so the ellipsis marks that
                // the legend is truncated.
                if (id < (dataSetList.Count / nLegendDatSets))
                {
                    // Print message saying there are more legend entries not shown
                    grfB.DrawString(sELLIPSES, fntAxisLabel, txtBrush, x, y - txtSizeX.Height / 2);
                }

                lPen.Dispose();
                identBrush.Dispose();
                txtBrush.Dispose();
            }

            // Translate graphics context to start printing from our inner borders
            Matrix mtr = new Matrix();
            // From here on the origin is the bottom-left corner of the plot area, so positive data
            // Y must be drawn as negative screen Y.
            mtr.Translate((xSpare / 2) + extraLeftBorder + fYAxisWd + leftOverlayWidth,
                this.Size.Height - ySpare / 2 - extraBottomBorder - fXAxisHt - fLegendHt,
                MatrixOrder.Append);
            grfB.Transform = mtr;

            // Set starting XY location of Axis labels and Ticks
            PointF ptxy = new PointF(0, 0);

            // Draw X-axis (if enabled)
            if (bShowXAxis || bShowGrid)
            {
                Color xAC = (xAxisColor.IsEmpty ? colAxes : xAxisColor);
                Pen axisPen = new Pen(xAC, 0);
                Pen gridPen = new Pen(Color.FromArgb(alphaGrid, colGrid), 0);
                SolidBrush txtBrush = new SolidBrush(xAC);
                float xa = axis[0].PixelSpan;
                float ya = axis[1].PixelSpan;
                // Rounding to three decimals keeps the last tick, mapped at the axis end, from
                // being rejected by the x > xa test through float noise.
                xa = (float)Math.Round(xa, 3);
                ya = (float)Math.Round(ya, 3);

                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Near;

                StringFormat sfv = new StringFormat();
                sfv.FormatFlags = StringFormatFlags.DirectionVertical;
                sfv.Alignment = StringAlignment.Far;
                sfv.LineAlignment = StringAlignment.Center;

                if (!bXTickLabelVert)
                {
                    // Draw line
                    if (bShowXAxis)
                        grfB.DrawLine(axisPen, 0, 0, xa, 0);

                    // Draw ticks
                    y = fAxisTickSize;
                    int maxTickPriority = axis[0].MaximumTickPriority;

                    // Determine maximum tick priority needed to prevent text overlaps
                    while (maxTickPriority > 0)
                    {
                        float lastx = float.MinValue;
                        bool overlap = false;

                        for (n = 0; n < axis[0].Ticks; n++)
                        {
                            Axis.TickMark tm = axis[0].GetTick(n);

                            x = axis[0].MapValue(tm.scaledValue);
                            x = (float)Math.Round(x, 3);
                            if (x > xa || tm.priority > maxTickPriority)
                                continue;

                            ptxy.X = x;
                            ptxy.Y = y;
                            string label = axis[0].GetUnLogValueString(tm.scaledValue, sAxisTickFormat[0]);
                            SizeF txtsize = grfB.MeasureString(label, fntAxisTick);

                            // lastx is the right edge of the previous label plus 2 px; a label
                            // whose left edge starts before it would overlap.
                            if (lastx > ptxy.X - (txtsize.Width / 2))	// not enough room to print label
                            {
                                maxTickPriority--;	// decrement maximum priority of a tick to show
                                overlap = true;
                                break;
                            }
                            else
                                lastx = 2 + ptxy.X + (txtsize.Width / 2);
                        }

                        if (!overlap)
                            break;
                    }

                    for (n = 0; n < axis[0].Ticks; n++)
                    {
                        Axis.TickMark tm = axis[0].GetTick(n);

                        x = axis[0].MapValue(tm.scaledValue);
                        x = (float)Math.Round(x, 3);
                        if (x > xa)
                            continue;

                        // Vertical gridlines
                        if (bShowGrid)
                            grfB.DrawLine(gridPen, x, 0, x, -ya);

                        // Horizontal tick marks
                        if (bShowXAxis)
                        {
                            grfB.DrawLine(axisPen, x, 0, x, fAxisTickSize);

                            // Tick labels
                            if (bShowXAxisTickLabels && tm.priority <= maxTickPriority)
                            {
                                ptxy.X = x;
                                ptxy.Y = y;
                                string label = axis[0].GetUnLogValueString(tm.scaledValue, sAxisTickFormat[0]);
                                SizeF txtsize = grfB.MeasureString(label, fntAxisTick);

                                // Pulls a label that would hang past the right end of the axis
                                // back so its right edge sits at the border gap.
                                if (ptxy.X + (txtsize.Width / 2) > xa + borderGap)
                                    ptxy.X = xa + borderGap - txtsize.Width / 2;

                                grfB.DrawString(label, fntAxisTick, txtBrush, ptxy, sf);
                            }
                        }
                    }
                }
                else
                {
                    // Rotating by 180 degrees lets the vertical tick labels be drawn with
                    // DirectionVertical so they read bottom-to-top; every X coordinate is negated
                    // below to match. The origin matches the horizontal case.
                    Matrix invert = new Matrix(-1, 0, 0, -1, 0, 0);

                    Matrix mtrInvert = invert;
                    mtrInvert.Translate((xSpare / 2) + extraLeftBorder + fYAxisWd + leftOverlayWidth,
                        this.Size.Height - ySpare / 2 - extraBottomBorder - fXAxisHt - fLegendHt,
                        MatrixOrder.Append);
                    grfB.Transform = mtrInvert;

                    // Draw line
                    if (bShowXAxis)
                        grfB.DrawLine(axisPen, 0, 0, -xa, 0);

                    // Draw ticks
                    y = fAxisTickSize;
                    int maxTickPriority = axis[0].MaximumTickPriority;

                    // Determine maximum tick priority needed to prevent text overlaps
                    while (maxTickPriority > 0)
                    {
                        float lastx = float.MinValue;
                        bool overlap = false;

                        for (n = 0; n < axis[0].Ticks; n++)
                        {
                            Axis.TickMark tm = axis[0].GetTick(n);

                            x = axis[0].MapValue(tm.scaledValue);
                            x = (float)Math.Round(x, 3);
                            if (x > xa || tm.priority > maxTickPriority)
                                continue;

                            ptxy.X = x;
                            ptxy.Y = y;

                            // Vertical labels occupy the font height along the axis, so that is
                            // the width tested for overlap here rather than the measured text
                            // width.
                            if (lastx > ptxy.X - (fntAxisTick.Height / 2f))	// not enough room to print label
                            {
                                maxTickPriority--;	// decrement maximum priority of a tick to show
                                overlap = true;
                                break;
                            }
                            else
                                lastx = 2 + ptxy.X + (fntAxisTick.Height / 2f);
                        }

                        if (!overlap)
                            break;
                    }

                    for (n = 0; n < axis[0].Ticks; n++)
                    {
                        Axis.TickMark tm = axis[0].GetTick(n);

                        x = axis[0].MapValue(tm.scaledValue);
                        x = (float)Math.Round(x, 3);
                        if (x > xa)
                            continue;

                        // Vertical gridlines
                        if (bShowGrid)
                            grfB.DrawLine(gridPen, -x, 0, -x, ya);

                        // Horizontal tick marks
                        if (bShowXAxis)
                        {
                            grfB.DrawLine(axisPen, -x, 0, -x, -fAxisTickSize);

                            // Tick labels
                            if (bShowXAxisTickLabels && tm.priority <= maxTickPriority)
                            {
                                ptxy.X = x;
                                ptxy.Y = fAxisTickSize;
                                string label = axis[0].GetUnLogValueString(tm.scaledValue, sAxisTickFormat[0]);
                                SizeF txtsize = grfB.MeasureString(label, fntAxisTick);

                                if (ptxy.X + (txtsize.Height / 2) > xa + borderGap)
                                    ptxy.X = xa + borderGap - txtsize.Height / 2;

                                ptxy.X = -ptxy.X;
                                ptxy.Y = -ptxy.Y;

                                grfB.DrawString(label, fntAxisTick, txtBrush, ptxy, sfv);
                            }
                        }
                    }

                    // Reset context to vertical transform
                    grfB.ResetTransform();
                    grfB.Transform = mtr;
                }

                // Draw axis label (centered)
                // Draw the text horizontally, one line at a time.
                if (bShowXAxis && nXAxisLabelLines > 0)
                {
                    // Work out actual y-coord for the start of the axis label
                    y = fAxisTickSize + fAxisLabelGap;

                    if (bShowXAxisTickLabels)
                        y += fXAxisTickHt;

                    // Work out actual x-coord for the "middle of the row of text" (just X, cos we're to be centered)
                    x = xa / 2;

                    SizeF uppercaseCharSize = grfB.MeasureString("X", fntAxisTick);

                    // The size of the click area, used for defining left-clickable and right-clickable regions on the X-axis label
                    float clickRegionWd = 4.0f * uppercaseCharSize.Width;
                    float clickRegionHt = 2.0f * uppercaseCharSize.Height;

                    // Draw the prefixed first line (if it's not blank)
                    for (int i = 0; i < nXAxisLabelLines; i++)
                    {
                        ptxy.X = x;
                        ptxy.Y = y;

                        string axisLineStr = String.Empty;

                        // If this is the first label line, add the prefix onto it for printing.
                        if (i == 0)
                        {
                            axisLineStr += axis[0].GetAxisPrefix();
                        }

                        // Append axis label plus postfix
                        axisLineStr += linesXAxisLabel[i];

                        // If this is the last label line, add the postfix on the end.
                        if (i == nXAxisLabelLines - 1)
                        {
                            axisLineStr += axis[0].GetAxisPostfix();
                        }

                        // Print the string in question
                        grfB.DrawString(axisLineStr, fntAxisLabel, txtBrush, ptxy, sf);

                        // Advance the Y-coord down for the next line, determining its height with the vertical size of the string
                        y += fntAxisTick.Height;
                    }

                    // If we allow clicking on this label to change the axis limits, Calculate the click-areas now.
                    if (axis[0].AllowClickLimits)
                    {
                        // Left click area:
                        float leftClickX = -fAxisTickSize;
                        // The left area starts one tick length before the origin and the right one
                        // ends one tick length past the axis end, so they cover the axis extremes.
                        float rightClickX = (xa + fAxisTickSize) - clickRegionWd;

                        RectangleF leftClick = new RectangleF(leftClickX, fAxisTickSize, clickRegionWd, clickRegionHt);
                        RectangleF rightClick = new RectangleF(rightClickX, fAxisTickSize, clickRegionWd, clickRegionHt);

                        // Click rectangles are kept in control coordinates, so the current
                        // translation is added back before they are stored on the axis.
                        leftClick = DrawingMath.TransformRectangle(leftClick, false, mtr.OffsetX, mtr.OffsetY);
                        axis[0].SetMinClickArea(leftClick);

                        rightClick = DrawingMath.TransformRectangle(rightClick, false, mtr.OffsetX, mtr.OffsetY);
                        axis[0].SetMaxClickArea(rightClick);
                    }
                }

                // Dispose variables
                axisPen.Dispose();
                gridPen.Dispose();
                txtBrush.Dispose();
                sf.Dispose();
            }

            // Draw Y-axis (if enabled)
            if (bShowYAxis || bShowGrid)
            {
                Color yAC = (yAxisColor.IsEmpty ? colAxes : yAxisColor);

                Pen axisPen = new Pen(yAC, 0);
                Pen gridPen = new Pen(Color.FromArgb(alphaGrid, colGrid), 0);

                SolidBrush txtBrush = new SolidBrush(yAC);
                StringFormat sfv = new StringFormat();
                sfv.FormatFlags = StringFormatFlags.DirectionVertical;
                sfv.Alignment = StringAlignment.Center;
                sfv.LineAlignment = StringAlignment.Near;

                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Far;
                sf.LineAlignment = StringAlignment.Center;

                float xa = axis[0].PixelSpan;
                float ya = axis[1].PixelSpan;
                xa = (float)Math.Round(xa, 3);
                ya = (float)Math.Round(ya, 3);

                if (!bYTickLabelVert)
                {
                    // Draw line
                    grfB.DrawLine(axisPen, 0, 0, 0, -ya);

                    // Draw ticks
                    x = fAxisTickSize;
                    int maxTickPriority = axis[1].MaximumTickPriority;

                    // Determine maximum tick priority needed to prevent text overlaps
                    while (maxTickPriority > 0)
                    {
                        // Y ticks map upward while screen Y grows downward; maxy tracks the top
                        // edge of the previous label in screen terms, and a label whose bottom
                        // edge reaches below it overlaps.
                        float maxy = float.MaxValue;
                        bool overlap = false;

                        for (n = 0; n < axis[1].Ticks; n++)
                        {
                            Axis.TickMark tm = axis[1].GetTick(n);

                            y = axis[1].MapValue(tm.scaledValue);
                            y = (float)Math.Round(y, 3);
                            if (y > ya || tm.priority > maxTickPriority)
                                continue;

                            if (maxy < -y + fntAxisTick.Height / 2)
                            {
                                maxTickPriority--;		// not enough room to print label
                                overlap = true;
                                break;
                            }
                            else
                                maxy = -y - fntAxisTick.Height / 2;
                        }

                        if (!overlap)
                            break;
                    }

                    for (n = 0; n < axis[1].Ticks; n++)
                    {
                        Axis.TickMark tm = axis[1].GetTick(n);

                        y = axis[1].MapValue(tm.scaledValue);
                        y = (float)Math.Round(y, 3);

                        // Because the Tick and Labels are printed based on the center, we need to bump the Tick
                        // max by the height of the text (so that it doesn't get cut off by clipping)
                        if (y > ya + fntAxisTick.Height)
                            continue;

                        // Horizontal gridlines
                        if (bShowGrid)
                            grfB.DrawLine(gridPen, 0, -y, xa, -y);

                        // Vertical tick marks
                        if (bShowYAxis)
                        {
                            grfB.DrawLine(axisPen, 0, -y, -fAxisTickSize, -y);

                            // If at the top of the axis, print a vertical line down to the origin as well
                            if (y > ya)
                                grfB.DrawLine(axisPen, 0, -y, 0, -ya);

                            // Tick labels
                            if (bShowYAxisTickLabels && tm.priority <= maxTickPriority)
                            {
                                // Labels are right-aligned in a box of the tick-label column
                                // width, ending one tick length left of the axis.
                                RectangleF txtRect = new RectangleF(-x - fYAxisTickWd, -y - fntAxisTick.Height / 2, fYAxisTickWd, fntAxisTick.Height);
                                grfB.DrawString(axis[1].GetUnLogValueString(tm.scaledValue, sAxisTickFormat[1]), fntAxisTick, txtBrush, txtRect, sf);
                            }
                        }
                    }
                }

                // Translate graphics context to start printing from our inner borders
                Matrix invert = new Matrix(-1, 0, 0, -1, 0, 0);

                // The 180-degree frame is set whether or not labels are vertical, because the Y
                // axis label and its click areas below are laid out in this frame.
                Matrix mtrInvert = invert;
                mtrInvert.Translate((xSpare / 2) + extraLeftBorder + fYAxisWd + leftOverlayWidth,
                    this.Size.Height - ySpare / 2 - extraBottomBorder - fXAxisHt - fLegendHt,
                    MatrixOrder.Append);
                grfB.Transform = mtrInvert;

                if (bYTickLabelVert)
                {
                    // Draw line
                    if (bShowYAxis)
                        grfB.DrawLine(axisPen, 0, 0, 0, ya);

                    // Draw ticks
                    x = fAxisTickSize;
                    int maxTickPriority = axis[1].MaximumTickPriority;

                    // Determine maximum tick priority needed to prevent text overlaps
                    while (maxTickPriority > 0)
                    {
                        float lasty = float.MinValue;
                        bool overlap = false;

                        for (n = 0; n < axis[1].Ticks; n++)
                        {
                            Axis.TickMark tm = axis[1].GetTick(n);

                            y = axis[1].MapValue(tm.scaledValue);
                            y = (float)Math.Round(y, 3);
                            if (y > ya || tm.priority > maxTickPriority)
                                continue;

                            ptxy.X = x;
                            ptxy.Y = y;
                            string label = axis[1].GetUnLogValueString(tm.scaledValue, sAxisTickFormat[1]);
                            SizeF txtsize = grfB.MeasureString(label, fntAxisTick);

                            // Same overlap rule as the horizontal X labels, applied along Y
                            // because vertical text extends by its measured width.
                            if (lasty > ptxy.Y - (txtsize.Width / 2))	// not enough room to print label
                            {
                                maxTickPriority--;	// decrement maximum priority of a tick to show
                                overlap = true;
                                break;
                            }
                            else
                                lasty = 2 + ptxy.Y + (txtsize.Width / 2);
                        }

                        if (!overlap)
                            break;
                    }

                    for (n = 0; n < axis[1].Ticks; n++)
                    {
                        Axis.TickMark tm = axis[1].GetTick(n);

                        y = axis[1].MapValue(tm.scaledValue);
                        y = (float)Math.Round(y, 3);
                        if (y > ya)
                            continue;

                        // Horizontal gridlines
                        if (bShowGrid)
                            grfB.DrawLine(gridPen, 0, y, -xa, y);

                        // Vertical tick marks
                        if (bShowYAxis)
                        {
                            grfB.DrawLine(axisPen, 0, y, fAxisTickSize, y);

                            // Tick labels
                            if (bShowYAxisTickLabels && tm.priority <= maxTickPriority)
                            {
                                string label = axis[1].GetUnLogValueString(tm.scaledValue, sAxisTickFormat[1]);

                                ptxy.X = x;
                                ptxy.Y = y;

                                grfB.DrawString(label, fntAxisTick, txtBrush, ptxy, sfv);
                            }
                        }
                    }
                }

                // Draw Y axis label (centered)
                if (nYAxisLabelLines > 0)
                {
                    // Work out actual x-coord for the start of the axis label
                    x = (fAxisTickSize + (fAxisLabelGap));

                    if (bShowYAxisTickLabels)
                        x += fYAxisTickWd;

                    SizeF uppercaseCharSize = grfB.MeasureString("X", fntAxisTick);
                    float clickRegionWd = 4.0f * uppercaseCharSize.Width;
                    float clickRegionHt = 2.0f * uppercaseCharSize.Height;
                    float clickRegionX = fAxisTickSize;

                    // Y axis label prints from the L->R (similar to X axis text, but vertical instead of rotated)
                    y = ya / 2;

                    // Draw the Y-axis label lines individually now
                    for (int i = 0; i < nYAxisLabelLines; i++)
                    {
                        ptxy.X = x;
                        ptxy.Y = y;

                        string axisLineStr = String.Empty;

                        // If this is the first label line, add the prefix onto it for printing.
                        if (i == 0)
                        {
                            axisLineStr += axis[1].GetAxisPrefix();
                        }

                        // Append axis label and postfix.
                        axisLineStr += linesYAxisLabel[nYAxisLabelLines - 1 - i];

                        // If this is the last label line, add the postfix onto it for printing too.
                        if (i == nYAxisLabelLines - 1)
                        {
                            axisLineStr += axis[1].GetAxisPostfix();
                        }

                        // Print the string in question
                        grfB.DrawString(axisLineStr, fntAxisLabel, txtBrush, ptxy, sfv);

                        // Advance the Y-coord down for the next line, determining its height with the vertical size of the string
                        x += fntAxisLabel.Height;
                    }

                    // If we allow clicking on this label to change the axis limits, Calculate the click-areas now.
                    if (axis[1].AllowClickLimits)
                    {
                        // Go directly to transform to avoid having to transform everything back into context co-ordinates
                        // (Invert(), TransformPoints, and then transform back).
                        float topClickY = -fAxisTickSize;
                        float botClickY = ya - clickRegionHt + fAxisTickSize;

                        RectangleF topClick = new RectangleF(clickRegionX, topClickY, clickRegionWd, clickRegionHt);
                        RectangleF botClick = new RectangleF(clickRegionX, botClickY, clickRegionWd, clickRegionHt);

                        // Passes true so the rectangle is mapped back through the inverted frame
                        // before storing it in control coordinates.
                        topClick = DrawingMath.TransformRectangle(topClick, true, mtrInvert.OffsetX, mtrInvert.OffsetY);
                        axis[1].SetMinClickArea(topClick);

                        botClick = DrawingMath.TransformRectangle(botClick, true, mtrInvert.OffsetX, mtrInvert.OffsetY);
                        axis[1].SetMaxClickArea(botClick);
                    }
                }

                // Dispose variables
                axisPen.Dispose();
                gridPen.Dispose();
                txtBrush.Dispose();
                sfv.Dispose();
                sf.Dispose();
            }

            grfB.ResetTransform();

            // activeArea excludes the outer spare margins, overlays and cursor info panel;
            // dataArea further removes axis, legend and border space and matches the translation
            // origin used above.
            activeArea = new RectangleF(xSpare / 2 + leftOverlayWidth, ySpare / 2 + fCursInfoHt,
                this.Size.Width - xSpare - leftOverlayWidth - rightOverlayWidth - fCursInfoWd,
                this.Size.Height - ySpare - fCursInfoHt);

            dataArea = new RectangleF(xSpare / 2 + extraLeftBorder + fYAxisWd + leftOverlayWidth, ySpare / 2 + extraTopBorder + borderGap + fCursInfoHt,
                this.Size.Width - xSpare - extraLeftBorder - extraRightBorder - fYAxisWd - borderGap - fCursInfoWd - leftOverlayWidth - rightOverlayWidth,
                this.Size.Height - ySpare - extraTopBorder - extraBottomBorder - borderGap - fXAxisHt - fLegendHt - fCursInfoHt);

            cursorArea = dataArea;
            // Cursor flags are drawn partly outside the data area, so the cursor clip is enlarged
            // by the flag size.
            cursorArea.Inflate(_curFlagSize, _curFlagSize);

            // Draw the background bands
            if (bkgBandList.Count > 0)
            {
                RectangleF fillingArea = dataArea;
                // Shrinks by one pixel so bands do not paint over the axis lines at the edge of
                // the data area.
                fillingArea.Inflate(-1,-1);
                
                foreach (BackgroundBand band in bkgBandList)
                {
                    Brush brush = new SolidBrush(band.BandColor);

                    // Band coordinates are converted without scaling; AxisWorldToScreen ignores
                    // the data set index, so 0 is passed.
                    float startPx = AxisWorldToScreen(band.Axis, 0, band.StartCoordinate);
                    float endPx = AxisWorldToScreen(band.Axis, 0, band.EndCoordinate);

                    if (band.Axis == PlotAxis.X)
                    {
                        float rectX = Math.Min(startPx, endPx);
                        float rectW = Math.Max(startPx, endPx) - rectX;

                        do
                        {
                            // Draw the rectangle
                            RectangleF rect = new RectangleF(rectX, fillingArea.Top, rectW, fillingArea.Height);
                            grfB.FillRectangle(brush, rect);

                            // Move Left-Right until we've hit the opposite axis
                            rectX += 2 * rectW; // Move together, plus gap

                            if (band.Stripe == false)
                                break; // Break out of the loop, we're done.
                            
                        } 
                        while (rectW > 0 && rectX < dataArea.Right);
                    }
                    else if (band.Axis == PlotAxis.Y)
                    {
                        float rectY = Math.Min(startPx, endPx);
                        float endY = Math.Max(startPx, endPx);
                        float height = endY - rectY;

                        do
                        {
                            // Draw the rectangle
                            RectangleF rect = new RectangleF(fillingArea.Left, rectY, fillingArea.Width, height);
                            grfB.FillRectangle(brush, rect);

                            // Screen Y grows downward, so stripes repeat upward until the band
                            // lies wholly above the data area.
                            rectY -= 2 * height;

                            if (band.Stripe == false)
                                break; // Break out of the loop, we're done.

                        }
                        while (height > 0 && rectY + height > dataArea.Top);
                    }
                    else
                    {
                        // Only X and Y bands can be drawn; any other axis value stops rendering
                        // with an exception.
                        throw new Exception("Invalid axis type specified in BackgroundBand object: '" + band.Name + "'");
                    }

                    brush.Dispose();
                }
            }
        }

        /// <summary>
        /// Data is drawn only when data sets exist; the clip is intersected with the existing clip
        /// so it never widens it.
        /// </summary>
        protected virtual void RenderForeground(Graphics grf)
        {
            grf.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
            grf.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

            if (dataSetList.Count > 0)
            {
                // clip to the plot area
                grf.SetClip(dataArea, CombineMode.Intersect);

                // calculate data coordinate lists
                BuildPointsList();

                // render the data
                DrawPoints(grf);
            }
        }

        protected override void DrawTachMarker(Graphics grf, Pen tPen, int iSet, object[] o)
        {
            // The tracker here is a vertical line at the point's X across the full data height; Y
            // only positions nothing.
            PointF pt = WorldToScreen(iSet, o[0], o[1], o[2]);
            grf.DrawLine(tPen, pt.X, dataArea.Bottom, pt.X, dataArea.Top);
        }

        protected override void RenderPlotImage(Graphics grf)
        {
            RenderBackground(grf);
            RenderForeground(grf);
            // Overlays share the data clip set by the foreground; cursors then replace it with the
            // larger cursorArea.
            grf.SetClip(dataArea, CombineMode.Intersect);

            // Draw active overlays
            DrawActiveOverlays(grf);

            // cursors
            grf.SetClip(cursorArea, CombineMode.Replace);

            if (modeCursors != PlotCursorMode.Off)
                DrawCursors(grf);
        }

        #region Export Image Bitmap Support

        /// <summary>
        /// Clearing the cached image forces GetExportPlotBitmap to render the plot again on its
        /// next call. A tracker range of -1 means indices are used unshifted.
        /// </summary>
        public virtual void InitExportBitmap(bool hasTracker, int trkStartIdx = -1, int trkEndIdx = -1)
        {
			// Rebuild any lost export bitmap
            exportPlotImage = null;
            exportHasTracker = hasTracker;
            exportTrackStartIdx = trkStartIdx;
            exportTrackEndIdx = trkEndIdx;
        }

        public virtual Bitmap GetExportPlotBitmap(uint idx)
        {
            // Setup Plot chart bitmap ready for print
            if (exportPlotImage == null)
            {
                // The static plot is rendered once and cached, so each exported frame only copies
                // it and adds the tracker and cursors.
                exportPlotImage = new Bitmap(this.Width, this.Height);
                using (Graphics exportGraphic = Graphics.FromImage(exportPlotImage))
                {
                    // Clear background (for consistency)
                    SolidBrush sb = new SolidBrush(this.BackColor);
                    exportGraphic.FillRectangle(sb, new Rectangle(0, 0, this.Width, this.Height));
                    sb.Dispose();

                    RenderBackground(exportGraphic);
                    RenderForeground(exportGraphic);

                    exportGraphic.ResetClip();
                    RenderOverlayPanes(exportGraphic);
                }
            }

            Bitmap bmp = new Bitmap(this.Width, this.Height);   // Can't use clip, as then when the PB image is warped, the actual graph resizes beneath the text

            using (Graphics exportGraphic = Graphics.FromImage(bmp))
            {
                // Copy graphical component of plot-bmp to target image
                exportGraphic.DrawImage(exportPlotImage, 0, 0);

                if (exportHasTracker)
                {
                    int exportIdx = (int)idx;

                    // With a range set, only indices inside it have a plotted point, and they are
                    // shifted so the range start becomes point 0.
                    if (exportTrackStartIdx >= 0 && exportTrackEndIdx >= 0)
                    {
                        if (exportIdx >= exportTrackStartIdx && exportIdx <= exportTrackEndIdx)
                        {
                            exportIdx -= exportTrackStartIdx;
                        }
                        else
                        {
                            // Point isn't rendered, skip tracker-printing
                            exportIdx = -1;
                        }
                    }

                    if (exportIdx >= 0)
                    {
                        exportGraphic.SetClip(this.dataArea);
                        // The tracker always follows data set 0.
                        object[] pt = GetData(0).GetPoint(exportIdx);
                        if (pt != null)
                        {
                            // Undo any axis scaling needed (i.e. to bring it back to unscaled m/s^2)
                            object x = XAxis.UnscaleValue(pt[0]);
                            object y = YAxis.UnscaleValue(pt[1]);
                            pt[0] = x;
                            pt[1] = y;

                            ActiveOverlay tracker = GetActiveOverlay("tracker");
							// X Axis directional only line tracker - i.e. it represents |X|, but you can't tell Y
                            if (tracker != null && tracker is MarkerOverlay)
                            {
                                DrawXAxisMarkerOverlayAt(exportGraphic, (MarkerOverlay)tracker, new object[] { pt[0] });
                            }
                            else if (tracker != null && tracker is CrosshairOverlay) // X-Y Full intersecting crosshair line tracker - i.e. represents |X,Y|
                            {
                                DrawCrosshairOverlayAt(exportGraphic, (CrosshairOverlay)tracker, pt);
                            }
                        }
                    }
                }

				// Lock the cursors to the plot region (cursors shouldn't appear outside the chart)
                if (modeCursors != PlotCursorMode.Off)
                {
                    exportGraphic.SetClip(this.cursorArea);
                    DrawCursors(exportGraphic);
                }
            }

            return bmp;
        }

        #endregion

        /// <summary>
        /// The screen position of world (0,0) for the given set.
        /// </summary>
        protected override PointF Origin(int iSet)
        {
            return WorldToScreen(iSet, 0.0, 0.0, 0.0);
        }

        protected override PointF WorldToScreen(int iSet, object o1, object o2, object o3)
        {
            float x = axis[0].MapValue(o1);
            float y = axis[1].MapValue(o2);
            float px = x + (xSpare / 2) + extraLeftBorder + fYAxisWd + leftOverlayWidth;
            // Screen Y grows downward, so the mapped data height is subtracted from the bottom of
            // the plot area.
            float py = (this.Size.Height - ySpare / 2) - extraBottomBorder - fXAxisHt - fLegendHt - y;
            return new PointF(px, py);
        }

        #region Axis values conversions
        /// <summary>
        /// Unlike AxisWorldToScreen, applies the axis scaling first; a FrequencyAxis scales by the
        /// data set's RPM. With no data sets this returns 0 without checking the index.
        /// </summary>
        public override float AxisScaleWorldToScreen(PlotAxis ax, int iSet, object o)
        {
            if (dataSetList.Count == 0)
                return 0;
                
            if (iSet < 0 || iSet >= dataSetList.Count)
                throw new System.ArgumentException("Invalid data set index specified.");
      
            double dRPM = dataSetList[iSet].data.RPM;
            FrequencyAxis freqAxis = null;
            switch (ax)
            {
                case PlotAxis.X:
                    freqAxis = axis[0] as FrequencyAxis;
                    if (freqAxis != null)
                    {
                        o = freqAxis.ScaleValue(DrawingMath.ToDouble(o), dRPM);
                    }
                    else
                    {
                        o = axis[0].ScaleValue(o);
                    }
                    return axis[0].MapValue(o) + (xSpare / 2) + extraLeftBorder + fYAxisWd + leftOverlayWidth;
                    
                case PlotAxis.Y:
                    o               = axis[1].ScaleValue(o);
                    return (this.Size.Height - fXAxisHt - fLegendHt) - ySpare / 2 - extraBottomBorder - axis[1].MapValue(o);
                    
                default:
                    throw new System.ArgumentException("Invalid plot axis specified.", "ax");
            }
        }
        public override float AxisWorldToScreen(PlotAxis ax, int iSet, object o)
        {
            switch (ax)
            {
                case PlotAxis.X:
                    return axis[0].MapValue(o) + (xSpare / 2) + extraLeftBorder + fYAxisWd + leftOverlayWidth;
                    
                case PlotAxis.Y:
                    // Same as the Y formula in WorldToScreen; the offsets are just summed in a
                    // different order.
                    return (this.Size.Height - fXAxisHt - fLegendHt) - extraBottomBorder - ySpare / 2 - axis[1].MapValue(o);
                    
                default:
                    throw new System.ArgumentException("Invalid plot axis specified.", "ax");
            }
        }

        /// <summary>
        /// Exact inverse of WorldToScreen for the X and Y offsets; no third coordinate is produced.
        /// </summary>
        protected override void ScreenToWorld(int iSet, System.Drawing.PointF p, out object o1, out object o2, out object o3)
        {
            o1 = axis[0].ScreenToWorld(p.X - xSpare / 2 - extraLeftBorder - fYAxisWd - leftOverlayWidth);
            o2 = axis[1].ScreenToWorld((this.Size.Height - ySpare / 2) - extraBottomBorder - fXAxisHt - fLegendHt - p.Y);
            o3 = null;
        }
        
        public override object AxisScreenToWorld(PlotAxis ax, int iSet, float f)
        {
            switch (ax)
            {
                case PlotAxis.X:
                    return axis[0].ScreenToWorld(f - fYAxisWd - leftOverlayWidth - extraLeftBorder - xSpare / 2);
                    
                case PlotAxis.Y:
                    return axis[1].ScreenToWorld(this.Size.Height - fXAxisHt - fLegendHt - extraBottomBorder - ySpare / 2 - f);
                    
                default:
                    throw new System.ArgumentException("Invalid plot axis specified.", "ax");
            }
        }

        /// <summary>
        /// Inverse of AxisScaleWorldToScreen: maps the pixel back, then removes the scaling, using
        /// RPM for a FrequencyAxis. The index must be valid even for the Y axis, which does not use
        /// it.
        /// </summary>
        public override object AxisUnscaleScreenToWorld(PlotAxis ax, int iSet, float f)
        {
            if (iSet < 0 || iSet >= dataSetList.Count)
                throw new System.ArgumentException("Invalid data set index specified.");

            double dRPM = dataSetList[iSet].data.RPM;
            FrequencyAxis freqAxis = null;
            object o = null;
            
            switch (ax)
            {
                case PlotAxis.X:
                    o = axis[0].ScreenToWorld(f - fYAxisWd - leftOverlayWidth - extraLeftBorder - xSpare / 2);
                    
                    freqAxis = axis[0] as FrequencyAxis;
                    if (freqAxis != null)
                    {
                        return freqAxis.UnscaleValue(DrawingMath.ToDouble(o), dRPM);
                    }
                    else
                    {
                        return axis[0].UnscaleValue(o);
                    }

                case PlotAxis.Y:
                    o = axis[1].ScreenToWorld(this.Size.Height - fXAxisHt - fLegendHt - extraBottomBorder - ySpare / 2 - f);
                    return axis[1].UnscaleValue(o);
                    
                default:
                    throw new System.ArgumentException("Invalid plot axis specified.", "ax");
            }
        }
        #endregion
        
        protected override void DrawCursors(Graphics grf)
        {
            RenderCursors(grf, cursorsList, modeCursors);
        }
    }
}
