using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Calculations;

namespace QUAVIREX.Shared.Controls
{
    public partial class QuavirexPlotXY : QUAVIREX.Shared.Controls.QuavirexPlot
    {
        #region XAxisMarkerOverlay
        /// <summary>
        /// Overlay method responsible for drawing the active overlay's x-axis marker(s).
        /// </summary>
        protected virtual void DrawXAxisMarkerOverlay(Graphics grf, MarkerOverlay ao)
        {
            // The grab strip is 6 pixels wide, centred on the marker, so it spans from xscreen - 3
            // to xscreen + 3.
            const int GRAB_AREA_WIDTH = 6;
            const int GRAB_AREA_HALF = GRAB_AREA_WIDTH / 2;

            // Pen, brushes, font and string format are created per call and disposed at the end of
            // the method.
            Pen markerPen = new Pen(ao.MarkerColor, ao.PenWidth);
            if (ao.DashLength > 0)
            {
                float[] dashes = {ao.DashLength, ao.DashLength};
                markerPen.DashPattern = dashes;
            }
            // The label text uses the marker colour. The fill brush uses the control's back
            // colour, so a filled label blanks out the marker line behind it.
            Brush textBrush = new SolidBrush(ao.MarkerColor); // Fore color for label.
            Brush fillBrush = new SolidBrush(this.BackColor); // Filler color for label.
            Font labelFont;
            // A font built here from LabelFont is scaled by fScale and is disposed at the end. The
            // shared activeOverlayFont belongs to the control and is never disposed here.
            if (ao.LabelFont != null)
                labelFont = new Font(ao.LabelFont.FontFamily.Name, ao.LabelFont.Size * fScale, ao.LabelFont.Style,
                    ao.LabelFont.Unit);
            else
                labelFont = this.activeOverlayFont;

            // RectangleF is a struct, so shrinking this copy for a Tip label leaves dataArea
            // unchanged for other overlays.
            RectangleF displayArea = this.dataArea;   // A 'local' copy we can modify to handle labeling.
            RectangleF lblArea = RectangleF.Empty;
            SizeF szf = new Size(0, 0);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            // Old grab regions are cleared first, so the list ends up with exactly one region per
            // marker drawn in this pass.
            ao.ClearAdjustRegionList();
            // Precedence is glyph, then flag, then text label. Only the first one present is laid
            // out and drawn.
            if (ao.Glyph != null)
            {
                // Means we're to display a glyph in place of a label.
                szf = new SizeF(ao.Glyph.Width, ao.Glyph.Height);
                // With Tip style the label sits at the top of the data area. The area then shrinks
                // by the label height plus one, so the marker line starts below the label. For
                // example, a 16 pixel glyph on a data area with Top 10 gives a label at 10 to 26
                // and lines starting at 27.
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    lblArea = new RectangleF(0, displayArea.Top, szf.Width, szf.Height);
                    displayArea.Y += 1 + szf.Height; // 1 pixel wide strip between glyph and plot.
                    displayArea.Height -= 1 + szf.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                    lblArea = new RectangleF(0, (displayArea.Top + displayArea.Bottom)/2-szf.Height/2-2, szf.Width, szf.Height+4);
            }
            else if (ao.FlagType != PlotCursorFlagType.None)
            {
                // Means we're to display a flag in place of a label.
                szf = new SizeF(ao.FlagSize, ao.FlagSize);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    lblArea = new RectangleF(0, displayArea.Top, szf.Width, szf.Height);
                    displayArea.Y += 1 + szf.Height; // 1 pixel wide strip between flag and plot.
                    displayArea.Height -= 1 + szf.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                    lblArea = new RectangleF(0, (displayArea.Top + displayArea.Bottom)/2-szf.Width/2-2, szf.Width, szf.Height);
            }
            else if (ao.Label.Length > 0)
            {
                szf = grf.MeasureString(ao.Label, labelFont);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    // The Tip height comes from the font line height rather than the measured
                    // height, so labels sit at a uniform height across markers.
                    lblArea = new RectangleF(0, displayArea.Top, szf.Width, labelFont.Height);
                    displayArea.Y += 1 + labelFont.Height;
                    displayArea.Height -= 1 + labelFont.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    // Vertical text swaps the measured size: the rectangle is as wide as the text
                    // is tall and as tall as the text is long, plus 4. The DirectionVertical flag
                    // is set to match.
                    lblArea = new RectangleF(0, (displayArea.Top + displayArea.Bottom)/2-szf.Width/2-2, szf.Height, szf.Width+4);
                    sf.FormatFlags |= StringFormatFlags.DirectionVertical;
                }
            }

            // Get the coordinate(s) to display along with their orientation. The orientation describes how
            // to interpret the coordinate array. Differential means the next coordinate is relative to the
            // current coordinate. Absolute is an absolute value. Any active overlay with multiple x values MUST
            // consist of all Absolute or all Differential values. That means coordinates MUST respect this
            // configuration.
            MarkerOverlay.CoordinateType type;
            object[] coord;
            // Absolute and Differential walk the array. Periodic uses only coord[0] as the start
            // and coord[1] as the step. Mirror draws each value and its negation.
            ao.GetMarkerCoordinates(out type, out coord);

            int i = 0;
            float xscreen = 0;
            // relvalue carries the running world value for Differential and Periodic. It starts at
            // the first coordinate.
            object relvalue = coord[0];     // Used only for differential mode to track absolute value.
            bool lastone = false;
            while (!lastone)
            {
                // First time converts to screen and doesn't increment. Remaining times make adjustment
                // according to the specified coordinate type.
                if (i == 0)
                {
                    // The first marker is always coord[0], whatever the type. A single coordinate
                    // ends the loop here, except for Mirror, which still has to draw the negated
                    // value.
                    xscreen = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, coord[0]);
                    if ((coord.GetLength(0) <= 1) && (type != MarkerOverlay.CoordinateType.Mirror))
                        lastone = true;
                }
                else
                {
                    switch (type)
                    {
                        case MarkerOverlay.CoordinateType.Absolute:
                            xscreen = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, coord[i]);
                            if ((i >= (coord.GetLength(0) - 1)) && (type != MarkerOverlay.CoordinateType.Mirror))
                                lastone = true;
                            break;

                        case MarkerOverlay.CoordinateType.Differential:
                            // Differential values accumulate. For example, {10, 2, 3} draws
                            // markers at 10, 12 and 15.
                            relvalue = axis[0].AdjustValue(relvalue, coord[i], true);
                            xscreen = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, relvalue);
                            if (i >= (coord.GetLength(0) - 1))
                                lastone = true;
                            break;

                        case MarkerOverlay.CoordinateType.Periodic:
                            // Periodic repeats the step coord[1] from coord[0]. It stops at the
                            // first marker past the right edge when markers move right on screen,
                            // or past the left edge when they move left, and at once when they do
                            // not move. That last marker is still drawn, off the data area.
                            float prevx = xscreen;
                            relvalue = axis[0].AdjustValue(relvalue, coord[1], true);
                            xscreen = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, relvalue);
                            if (xscreen > prevx)
                            {
                                if (xscreen > displayArea.Right)
                                    lastone = true;
                            }
                            else if (xscreen < prevx)
                            {
                                if (xscreen < displayArea.Left)
                                    lastone = true;
                            }
                            else
                                lastone = true;
                            break;

                        case MarkerOverlay.CoordinateType.Mirror:
                            // Mirror runs i from 0 to 2n-1. Even i uses coord[i/2] and odd i uses
                            // its negation. For example, {2, 5} draws 2, -2, 5, -5, with i == 0
                            // supplying the first 2. The value is converted to float here, not
                            // passed as the original object.
                            float val = DrawingMath.ToFloat(coord[i/2]);
                            if (((int)(i%2)) != 0)
                                val = -val;
                            xscreen = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, val);
                            if (i >= (2*coord.GetLength(0) - 1))
                                lastone = true;
                            break;

                        default:
                            throw new System.ArgumentException("Invalid active overlay coordinate type specified.",
                                "type");
                    }
                }

                if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    // For Center labels the line is drawn in two pieces, bottom to label and top
                    // to label, so it does not run through the label.
                    grf.DrawLine(markerPen, xscreen, displayArea.Bottom, xscreen, lblArea.Bottom);
                    grf.DrawLine(markerPen, xscreen, displayArea.Top, xscreen, lblArea.Top);
                }
                else
                    grf.DrawLine(markerPen, xscreen, displayArea.Bottom, xscreen, displayArea.Top);
                if (ao.Glyph != null)
                {
                    // Draw the glyph.
                    lblArea.X = xscreen - szf.Width/2;
                    if (ao.LabelFill)
                        grf.FillRectangle(fillBrush, lblArea);
                    // Avoid blurring across x by using integers only for start point.
                    grf.DrawImage(ao.Glyph, (int)System.Math.Round(lblArea.Left), (int)System.Math.Round(lblArea.Top+2));
                }
                else if (ao.FlagType != PlotCursorFlagType.None)
                {
                    // Draw the flag.
                    lblArea.X = xscreen - szf.Width/2;
                    if (ao.LabelFill)
                        grf.FillRectangle(fillBrush, lblArea);
                    // The flag is drawn at the centre of the label rectangle with the marker pen,
                    // so it shares the line's colour and dash pattern.
                    this.DrawCursorFlag(grf, markerPen, new PointF(((lblArea.Left + lblArea.Right)/2), ((lblArea.Top + lblArea.Bottom)/2)),
                        ao.FlagType, ao.FlagSize);
                }
                else if (ao.Label.Length > 0)
                {
                    if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                    {
                        // In vertical mode the rectangle width is the text height, so centring
                        // uses szf.Height.
                        lblArea.X = xscreen - szf.Height/2;
                        // Have to generate vertical text manually rotated 180-degrees
                        Matrix mat = new Matrix(-1, 0, 0, -1, 0, 0);
                        mat.Translate((lblArea.Left+lblArea.Right)/2,(lblArea.Top+lblArea.Bottom)/2, MatrixOrder.Append);
                        grf.Transform = mat;
                        RectangleF textRect = new RectangleF(-lblArea.Width/2,-lblArea.Height/2,lblArea.Width, lblArea.Height);
                        if (ao.LabelFill)
                            grf.FillRectangle(fillBrush, textRect);
                        grf.DrawString(ao.Label, labelFont, textBrush, textRect, sf);
                    }
                    else
                    {
                        lblArea.X = xscreen - szf.Width/2;
                        if (ao.LabelFill)
                            grf.FillRectangle(fillBrush, lblArea);
                        grf.DrawString(ao.Label, labelFont, textBrush, lblArea, sf);
                    }
                    // The transform must be reset before the next marker, the grab region or any
                    // later overlay draws, because they use untransformed coordinates.
                    if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                        grf.ResetTransform();
                }
                // Set up the adjustable regions for the active overlay marker(s). The first one includes the
                // marker lines plus the labels or glyphs. All form one big region. The others are just restricted
                // to the marker lines.
                if (ao.Adjustable)
                {
                    // The grab region covers the full height of the (possibly shrunk) data area
                    // around the line. When a label is shown, the label rectangle is added to it
                    // so the label can be grabbed too.
                    Region grabArea = new Region(new RectangleF(xscreen - GRAB_AREA_HALF, displayArea.Top,
                        GRAB_AREA_WIDTH, displayArea.Bottom - displayArea.Top));
                    if ((ao.Glyph != null) || (ao.FlagType != PlotCursorFlagType.None)
                        || ((ao.Label.Length > 0) && (ao.LabelStyle != MarkerOverlay.LabelType.None)))
                        grabArea.Union(lblArea);
                    // The list index matches the marker index i, including any Periodic marker
                    // drawn past the edge.
                    ao.AdjustRegionList.Add(grabArea);
                }

                i++;
            }

            // Clean up fonts and brushes.
            if (ao.LabelFont != null)
                labelFont.Dispose();
            fillBrush.Dispose();
            textBrush.Dispose();
            markerPen.Dispose();
            sf.Dispose();
        }
        #endregion

        #region DrawXAxisMarkerOverlayAt
        /// <summary>
        /// Overlay method responsible for drawing the active overlay's x-axis marker(s).
        /// </summary>
        protected virtual void DrawXAxisMarkerOverlayAt(Graphics grf, MarkerOverlay ao, object[] coord)
        {
            const int GRAB_AREA_WIDTH = 6;
            const int GRAB_AREA_HALF = GRAB_AREA_WIDTH / 2;

            Pen markerPen = new Pen(ao.MarkerColor, ao.PenWidth);
            if (ao.DashLength > 0)
            {
                float[] dashes = { ao.DashLength, ao.DashLength };
                markerPen.DashPattern = dashes;
            }
            Brush textBrush = new SolidBrush(ao.MarkerColor); // Fore color for label.
            Brush fillBrush = new SolidBrush(this.BackColor); // Filler color for label.
            Font labelFont;
            if (ao.LabelFont != null)
                labelFont = new Font(ao.LabelFont.FontFamily.Name, ao.LabelFont.Size * fScale, ao.LabelFont.Style,
                    ao.LabelFont.Unit);
            else
                labelFont = this.activeOverlayFont;

            RectangleF displayArea = this.dataArea;   // A 'local' copy we can modify to handle labeling.
            RectangleF lblArea = RectangleF.Empty;
            SizeF szf = new Size(0, 0);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            // Clearing here means a call to this method replaces any regions stored by the other X
            // marker drawing.
            ao.ClearAdjustRegionList();
            if (ao.Glyph != null)
            {
                // Means we're to display a glyph in place of a label.
                szf = new SizeF(ao.Glyph.Width, ao.Glyph.Height);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    lblArea = new RectangleF(0, displayArea.Top, szf.Width, szf.Height);
                    displayArea.Y += 1 + szf.Height; // 1 pixel wide strip between glyph and plot.
                    displayArea.Height -= 1 + szf.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                    lblArea = new RectangleF(0, (displayArea.Top + displayArea.Bottom) / 2 - szf.Height / 2 - 2, szf.Width, szf.Height + 4);
            }
            else if (ao.FlagType != PlotCursorFlagType.None)
            {
                // Means we're to display a flag in place of a label.
                szf = new SizeF(ao.FlagSize, ao.FlagSize);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    lblArea = new RectangleF(0, displayArea.Top, szf.Width, szf.Height);
                    displayArea.Y += 1 + szf.Height; // 1 pixel wide strip between flag and plot.
                    displayArea.Height -= 1 + szf.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                    lblArea = new RectangleF(0, (displayArea.Top + displayArea.Bottom) / 2 - szf.Width / 2 - 2, szf.Width, szf.Height);
            }
            else if (ao.Label.Length > 0)
            {
                szf = grf.MeasureString(ao.Label, labelFont);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    lblArea = new RectangleF(0, displayArea.Top, szf.Width, labelFont.Height);
                    displayArea.Y += 1 + labelFont.Height;
                    displayArea.Height -= 1 + labelFont.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    lblArea = new RectangleF(0, (displayArea.Top + displayArea.Bottom) / 2 - szf.Width / 2 - 2, szf.Height, szf.Width + 4);
                    sf.FormatFlags |= StringFormatFlags.DirectionVertical;
                }
            }

            // Get the coordinate(s) to display along with their orientation. The orientation describes how
            // to interpret the coordinate array. Differential means the next coordinate is relative to the
            // current coordinate. Absolute is an absolute value. Any active overlay with multiple x values MUST
            // consist of all Absolute or all Differential values. That means coordinates MUST respect this
            // configuration.
            MarkerOverlay.CoordinateType type = ao.CoordType;

            int i = 0;
            float xscreen = 0;
            object relvalue = coord[0];     // Used only for differential mode to track absolute value.
            bool lastone = false;
            while (!lastone)
            {
                // First time converts to screen and doesn't increment. Remaining times make adjustment
                // according to the specified coordinate type.
                if (i == 0)
                {
                    xscreen = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, coord[0]);
                    if ((coord.GetLength(0) <= 1) && (type != MarkerOverlay.CoordinateType.Mirror))
                        lastone = true;
                }
                else
                {
                    switch (type)
                    {
                        case MarkerOverlay.CoordinateType.Absolute:
                            xscreen = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, coord[i]);
                            if ((i >= (coord.GetLength(0) - 1)) && (type != MarkerOverlay.CoordinateType.Mirror))
                                lastone = true;
                            break;

                        case MarkerOverlay.CoordinateType.Differential:
                            relvalue = axis[0].AdjustValue(relvalue, coord[i], true);
                            xscreen = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, relvalue);
                            if (i >= (coord.GetLength(0) - 1))
                                lastone = true;
                            break;

                        case MarkerOverlay.CoordinateType.Periodic:
                            // Periodic stepping uses coord[1] only, exactly as in
                            // DrawXAxisMarkerOverlay.
                            float prevx = xscreen;
                            relvalue = axis[0].AdjustValue(relvalue, coord[1], true);
                            xscreen = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, relvalue);
                            if (xscreen > prevx)
                            {
                                if (xscreen > displayArea.Right)
                                    lastone = true;
                            }
                            else if (xscreen < prevx)
                            {
                                if (xscreen < displayArea.Left)
                                    lastone = true;
                            }
                            else
                                lastone = true;
                            break;

                        case MarkerOverlay.CoordinateType.Mirror:
                            // Mirror draws each supplied value and its negation, in the order v0,
                            // -v0, v1, -v1.
                            float val = DrawingMath.ToFloat(coord[i / 2]);
                            if (((int)(i % 2)) != 0)
                                val = -val;
                            xscreen = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, val);
                            if (i >= (2 * coord.GetLength(0) - 1))
                                lastone = true;
                            break;

                        default:
                            throw new System.ArgumentException("Invalid active overlay coordinate type specified.",
                                "type");
                    }
                }

                if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    grf.DrawLine(markerPen, xscreen, displayArea.Bottom, xscreen, lblArea.Bottom);
                    grf.DrawLine(markerPen, xscreen, displayArea.Top, xscreen, lblArea.Top);
                }
                else
                    grf.DrawLine(markerPen, xscreen, displayArea.Bottom, xscreen, displayArea.Top);
                if (ao.Glyph != null)
                {
                    // Draw the glyph.
                    lblArea.X = xscreen - szf.Width / 2;
                    if (ao.LabelFill)
                        grf.FillRectangle(fillBrush, lblArea);
                    // Avoid blurring across x by using integers only for start point.
                    grf.DrawImage(ao.Glyph, (int)System.Math.Round(lblArea.Left), (int)System.Math.Round(lblArea.Top + 2));
                }
                else if (ao.FlagType != PlotCursorFlagType.None)
                {
                    // Draw the flag.
                    lblArea.X = xscreen - szf.Width / 2;
                    if (ao.LabelFill)
                        grf.FillRectangle(fillBrush, lblArea);
                    this.DrawCursorFlag(grf, markerPen, new PointF(((lblArea.Left + lblArea.Right) / 2), ((lblArea.Top + lblArea.Bottom) / 2)),
                        ao.FlagType, ao.FlagSize);
                }
                else if (ao.Label.Length > 0)
                {
                    if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                    {
                        lblArea.X = xscreen - szf.Height / 2;
                        // Have to generate vertical text manually rotated 180-degrees
                        Matrix mat = new Matrix(-1, 0, 0, -1, 0, 0);
                        mat.Translate((lblArea.Left + lblArea.Right) / 2, (lblArea.Top + lblArea.Bottom) / 2, MatrixOrder.Append);
                        // The transform is set for the whole Graphics object and is undone by
                        // ResetTransform below.
                        grf.Transform = mat;
                        RectangleF textRect = new RectangleF(-lblArea.Width / 2, -lblArea.Height / 2, lblArea.Width, lblArea.Height);
                        if (ao.LabelFill)
                            grf.FillRectangle(fillBrush, textRect);
                        grf.DrawString(ao.Label, labelFont, textBrush, textRect, sf);
                    }
                    else
                    {
                        lblArea.X = xscreen - szf.Width / 2;
                        if (ao.LabelFill)
                            grf.FillRectangle(fillBrush, lblArea);
                        grf.DrawString(ao.Label, labelFont, textBrush, lblArea, sf);
                    }
                    if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                        grf.ResetTransform();
                }
                // Set up the adjustable regions for the active overlay marker(s). The first one includes the
                // marker lines plus the labels or glyphs. All form one big region. The others are just restricted
                // to the marker lines.
                if (ao.Adjustable)
                {
                    Region grabArea = new Region(new RectangleF(xscreen - GRAB_AREA_HALF, displayArea.Top,
                        GRAB_AREA_WIDTH, displayArea.Bottom - displayArea.Top));
                    if ((ao.Glyph != null) || (ao.FlagType != PlotCursorFlagType.None)
                        || ((ao.Label.Length > 0) && (ao.LabelStyle != MarkerOverlay.LabelType.None)))
                        grabArea.Union(lblArea);
                    ao.AdjustRegionList.Add(grabArea);
                }

                i++;
            }

            // Clean up fonts and brushes.
            if (ao.LabelFont != null)
                labelFont.Dispose();
            fillBrush.Dispose();
            textBrush.Dispose();
            markerPen.Dispose();
            sf.Dispose();
        }
        #endregion

        #region YAxisMarkerOverlay
        /// <summary>
        /// Overlay method responsible for drawing the active overlay's y-axis marker(s).
        /// </summary>
        protected virtual void DrawYAxisMarkerOverlay(Graphics grf, MarkerOverlay ao)
        {
            const int GRAB_AREA_WIDTH = 6;
            // The grab strip is 6 pixels tall, centred on the horizontal line.
            const int GRAB_AREA_HALF = (GRAB_AREA_WIDTH / 2) ;

            Pen markerPen = new Pen(ao.MarkerColor, ao.PenWidth);
            if (ao.DashLength > 0)
            {
                float[] dashes = {ao.DashLength, ao.DashLength};
                markerPen.DashPattern = dashes;
            }
            Brush textBrush = new SolidBrush(ao.MarkerColor); // Fore color for label.
            Brush fillBrush = new SolidBrush(this.BackColor); // Filler color for label.
            Font labelFont;
            if (ao.LabelFont != null)
                labelFont = new Font(ao.LabelFont.FontFamily.Name, ao.LabelFont.Size * fScale, ao.LabelFont.Style, ao.LabelFont.Unit);
            else
                labelFont = this.activeOverlayFont;

            RectangleF displayArea = this.dataArea;   // A 'local' copy we can modify to handle labeling.
            RectangleF lblArea = RectangleF.Empty;
            SizeF szf = new Size(0, 0);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            ao.ClearAdjustRegionList();
            if (ao.Glyph != null)
            {
                // Means we're to display a glyph in place of a label.
                szf = new SizeF(ao.Glyph.Width, ao.Glyph.Height);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    // With Tip style a Y label sits at the right edge of the data area. The area
                    // narrows by the label width plus one, so lines end before the label. The
                    // label's Y is set per marker.
                    lblArea = new RectangleF(displayArea.Right - 1 - szf.Width, 0, szf.Width, szf.Height);
                    displayArea.Width -= 1 + szf.Width; // 1 pixel wide strip between glyph and plot.
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                    lblArea = new RectangleF((displayArea.Left + displayArea.Right)/2-szf.Width/2-2, 0, szf.Width+4, szf.Height);
            }
            else if (ao.FlagType != PlotCursorFlagType.None)
            {
                // Means we're to display a flag in place of a label.
                szf = new SizeF(ao.FlagSize, ao.FlagSize);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    lblArea = new RectangleF(displayArea.Right - 1 - szf.Width, 0, szf.Width, szf.Height);
                    displayArea.Width -= 1 + szf.Width; // 1 pixel wide strip between flag and plot.
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                    lblArea = new RectangleF((displayArea.Left + displayArea.Right)/2-szf.Width/2-2, 0, szf.Width+4, szf.Height);
            }
            else if (ao.Label.Length > 0)
            {
                szf = grf.MeasureString(ao.Label, labelFont);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    lblArea = new RectangleF(displayArea.Right - 1 - szf.Width, 0, szf.Width, labelFont.Height);
                    displayArea.Width -= 1 + szf.Width; // 1 pixel wide strip between label and plot.
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                    lblArea = new RectangleF((displayArea.Left + displayArea.Right)/2-szf.Width/2-2, 0, szf.Width+4, szf.Height+4);
            }

            // Get the coordinate(s) to display along with their orientation. The orientation describes how
            // to interpret the coordinate array. Differential means the next coordinate is relative to the
            // current coordinate. Absolute is an absolute value. Any active overlay with multiple y values MUST
            // consist of all Absolute or all Differential values. That means coordinates MUST respect this
            // configuration.
            MarkerOverlay.CoordinateType type;
            object[] coord;
            ao.GetMarkerCoordinates(out type, out coord);

            int i;
            object relvalue = coord[0];     // Used only for differential mode to track absolute value.
            float yscreen = 0;
            bool lastone = false;
            // At most 50 Y markers are drawn, even when Periodic has not yet passed the edge.
            // lastone only ends the loop early.
            for (i = 0; i < 50; i++)
            {
                // First time converts to screen and doesn't increment. Remaining times make adjustment
                // according to the specified coordinate type.
                if (i == 0)
                {
                    yscreen = AxisScaleWorldToScreen(PlotAxis.Y, ao.DataSetIndex, coord[0]);
                    if ((coord.GetLength(0) <= 1) && (type != MarkerOverlay.CoordinateType.Mirror))
                        lastone = true;
                }
                else
                {
                    switch (type)
                    {
                        case MarkerOverlay.CoordinateType.Absolute:
                            yscreen = AxisScaleWorldToScreen(PlotAxis.Y, ao.DataSetIndex, coord[i]);
                            if ((i >= (coord.GetLength(0) - 1)) && (type != MarkerOverlay.CoordinateType.Mirror))
                                lastone = true;
                            break;

                        case MarkerOverlay.CoordinateType.Differential:
                            relvalue = axis[1].AdjustValue(relvalue, coord[i], true);
                            // Y differential values accumulate on axis[1], in the same way X
                            // values use axis[0].
                            yscreen = AxisScaleWorldToScreen(PlotAxis.Y, ao.DataSetIndex, relvalue);
                            if ((i >= (coord.GetLength(0) - 1)) && (type != MarkerOverlay.CoordinateType.Mirror))
                                lastone = true;
                            break;

                        case MarkerOverlay.CoordinateType.Periodic:
                            relvalue = axis[1].AdjustValue(relvalue, coord[1], true);
                            yscreen = AxisScaleWorldToScreen(PlotAxis.Y, ao.DataSetIndex, relvalue);
                            // Screen Y grows downward, so a positive step ends when a marker goes
                            // above Top, and a negative step ends when it goes below Bottom.
                            if (DrawingMath.ToFloat(coord[1]) > 0)
                            {
                                if (yscreen < displayArea.Top)
                                    lastone = true;
                            }
                            else
                            {
                                if (yscreen > displayArea.Bottom)
                                    lastone = true;
                            }
                            break;

                        case MarkerOverlay.CoordinateType.Mirror:
                            float val = DrawingMath.ToFloat(coord[i/2]);
                            if (((int) (i%2)) != 0)
                                val = -val;
                            yscreen = AxisScaleWorldToScreen(PlotAxis.Y, ao.DataSetIndex, val);
                            if (i >= (2*coord.GetLength(0) - 1))
                                lastone = true;
                            break;

                        default:
                            throw new System.ArgumentException("Invalid active overlay coordinate type specified.",
                                "type");
                    }
                }

                if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    // The two segments run from each side of the data area to the label, leaving
                    // the label area free.
                    grf.DrawLine(markerPen, displayArea.Left, yscreen, lblArea.Left, yscreen);
                    grf.DrawLine(markerPen, displayArea.Right, yscreen, lblArea.Right, yscreen);
                }
                else
                    grf.DrawLine(markerPen, displayArea.Left, yscreen, displayArea.Right, yscreen);
                if (ao.Glyph != null)
                {
                    // Draw the glyph.
                    lblArea.Y = yscreen - szf.Height/2;
                    if (ao.LabelFill)
                        grf.FillRectangle(fillBrush, lblArea);
                    // Avoid blurring across x by using integers only for start point.
                    grf.DrawImage(ao.Glyph, (int)System.Math.Round(lblArea.Left + 2), (int)System.Math.Round(lblArea.Top));
                }
                else if (ao.FlagType != PlotCursorFlagType.None)
                {
                    // Draw the flag.
                    lblArea.Y = yscreen - szf.Height/2;
                    if (ao.LabelFill)
                        grf.FillRectangle(fillBrush, lblArea);
                    this.DrawCursorFlag(grf, markerPen, new PointF(((lblArea.Left + lblArea.Right)/2), ((lblArea.Top + lblArea.Bottom)/2)),
                        ao.FlagType, ao.FlagSize);
                }
                // Unlike the X version, this is a separate check, so a text label is drawn even
                // when a glyph or flag is also drawn. A None style draws no text.
                if (ao.Label.Length > 0 && (ao.LabelStyle != MarkerOverlay.LabelType.None))
                {
                    // Draw the label.
                    lblArea.Y = yscreen-szf.Height/2;
                    if (ao.LabelFill)
                        grf.FillRectangle(fillBrush, lblArea);
                    grf.DrawString(ao.Label, labelFont, textBrush, lblArea, sf);
                }
                // Set up the adjustable regions for the active overlay marker(s). The first one includes the
                // marker lines plus the labels or glyphs. All form one big region. The others are just restricted
                // to the marker lines.
                if (ao.Adjustable)
                {
                    // The grab region spans the full width of the data area around the line,
                    // joined with the label rectangle when a label is shown.
                    Region grabArea = new Region(new RectangleF(displayArea.Left, yscreen - GRAB_AREA_HALF,
                        displayArea.Right - displayArea.Left, GRAB_AREA_WIDTH));
                    if ((ao.Glyph != null) || (ao.FlagType != PlotCursorFlagType.None)
                        || ((ao.Label.Length > 0) && (ao.LabelStyle != MarkerOverlay.LabelType.None)))
                        grabArea.Union(lblArea);
                    ao.AdjustRegionList.Add(grabArea);
                }

                // The loop is checked after drawing, so the marker that set lastone is still
                // drawn.
                if (lastone)
                    break;
            }

            // Clean up fonts and brushes.
            if (ao.LabelFont != null)
                labelFont.Dispose();
            fillBrush.Dispose();
            textBrush.Dispose();
            markerPen.Dispose();
            sf.Dispose();
        }
        #endregion

        #region LabelOverlay
        /// <summary>
        /// Overlay method responsible for drawing the label active overlay.
        /// </summary>
        protected virtual void DrawLabelOverlay(Graphics grf, LabelOverlay ao)
        {
            // A pen width of 0 makes GDI+ draw a one-pixel line whatever the transform.
            Pen linePen = new Pen(ao.LabelColor, 0);
            if (ao.DashLength > 0)
            {
                float[] dashes = {ao.DashLength, ao.DashLength};
                linePen.DashPattern = dashes;
            }
            Brush textBrush = new SolidBrush(ao.LabelColor); // Fore color for label.
            Font labelFont;
            if (ao.LabelFont != null)
                labelFont = new Font(ao.LabelFont.FontFamily.Name, ao.LabelFont.Size * fScale, ao.LabelFont.Style, ao.LabelFont.Unit);
            else
                labelFont = this.activeOverlayFont;
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            if (ao.LabelVertical)
                sf.FormatFlags |= StringFormatFlags.DirectionVertical;

            // Convert from data to screen coordinates, apply offsets, and draw label line(s). The reason for
            // not drawing those lines via the active overlay class is that we need to convert from data to
            // screen coordinates. It *is* possible to convert coordinates via pixel rulers, but that would
            // slow things down considerably - would have to be performed on every draw and pixel rulers would
            // have to be set up as was required in previous AutoAnalysis plot control. It's really not worth
            // the time and effort. Besides, the active overlay class would be again penalized if a separate
            // Label active overlay were to be used (could change according to current dataset, etc.). This
            // way, we get better performance while keeping it all within one overlay class. That said, we might
            // still want to change this design down the road.
            object[] coord;
            ao.GetCoordinate(out coord);
            // axisDataIndex selects which coordinate component feeds each plot axis, so the order
            // in coord does not have to be x, y, z.
            PointF pt = this.ScaleWorldToScreen(ao.DataSetIndex, coord[this.axisDataIndex[0]],
                coord[this.axisDataIndex[1]], coord[this.axisDataIndex[2]]);
            // The angle is in degrees, counterclockwise from the +x axis. Y is subtracted because
            // screen Y grows downward. For example, 90 degrees points straight up.
            double radAngle = DrawingMath.DegToRad(ao.LineAngle);
            float ysin = (float) System.Math.Sin(radAngle);
            float xcos = (float) System.Math.Cos(radAngle);
            if (ao.ShowLine && (ao.LineLength > 0))
            {
                // Draw the label line.
                PointF linpt = new PointF(pt.X + ao.ItemSpace*xcos, pt.Y - ao.ItemSpace*ysin);
                PointF endpt = new PointF(linpt.X + ao.LineLength*xcos, linpt.Y - ao.LineLength*ysin);
                grf.DrawLine(linePen, linpt, endpt);
                // The text is then positioned from the end of the line instead of from the data
                // point.
                pt = endpt;
            }

            // Draw the label.
            if (ao.Label.Length > 0)
            {
                // The same ItemSpace gap is applied again before the text, whether or not a line
                // was drawn.
                PointF lpt = new PointF(pt.X + ao.ItemSpace*xcos, pt.Y - ao.ItemSpace*ysin);
                SizeF szf = grf.MeasureString(ao.Label, labelFont);
                RectangleF rf = new RectangleF(lpt, szf);
                if (ao.LabelVertical)
                {
                    // Width and height are reversed.
                    rf.Width = szf.Height;
                    rf.Height = szf.Width;
                }

                // This uses the angle to set which side of rf the text anchors to, so text extends
                // away from the line.
                DrawingMath.SetTextAlignment(ao.LineAngle, ref rf, ref sf);

                if (ao.LabelVertical)
                {
                    // Have to handle vertical text manually - did do this in case problems with TextOut with
                    // vertical rotation of text (GDI+ reverses text legibility). In this case, it picks an
                    // angle of -90 to compensate for text that appears reversed. Ugh! Hacking it by rotating
                    // 180-degrees - definitely not the best solution.
                    Matrix mat = new Matrix(-1, 0, 0, -1, 0, 0);
                    mat.Translate((rf.Right+rf.Left)/2,(rf.Bottom+rf.Top)/2, MatrixOrder.Append);
                    grf.Transform = mat;
                    grf.DrawString(ao.Label, labelFont, textBrush, new RectangleF(-rf.Width/2,-rf.Height/2,rf.Width, rf.Height), sf);
                    grf.ResetTransform();
                }
                else
                    grf.DrawString(ao.Label, labelFont, textBrush, rf, sf);
            }

            // Free up resources.
            if (ao.LabelFont != null)
                labelFont.Dispose();
            textBrush.Dispose();
            linePen.Dispose();
            sf.Dispose();
        }
        #endregion

        #region TraceOverlay
        /// <summary>
        /// Overlay method responsible for drawing the trace active overlay.
        /// </summary>
        protected virtual void DrawTraceOverlay(Graphics grf, TraceOverlay ao)
        {
            // Each point is a square that extends POINT_WIDTH on each side, so it is 2 by 2 pixels
            // around the data point.
            const int POINT_WIDTH = 1;

            Pen linePen = new Pen(ao.LineColor, ao.LineWidth);
            Pen pointPen = new Pen(ao.PointColor, 0);

            // With neither points nor lines enabled, the method only draws a message naming the
            // trace and returns. No trace data is read in that case.
            if (!ao.ShowPoints && !ao.ShowLines)
            {
                // Nothing better to do here but flag an error.
                PointF strpt = new PointF((this.dataArea.Left + this.dataArea.Right)/2,
                    (this.dataArea.Top + this.dataArea.Bottom)/2);
                string msg = string.Format(QUAVIREX.Shared.Controls.Properties.Resources.TraceOvly_NoLinesOrPoints, ao.Name);
                SizeF szf = grf.MeasureString(msg, this.msgFont);
                // Only X is centred. The text top sits at the vertical middle of the data area.
                strpt.X -= szf.Width/2;
                grf.DrawString(msg, this.msgFont, this.blkBrush, strpt);

                return;
            }

            // Get trace data and draw lines between points, and/or points.
            Data tracedat = ao.TraceData;
            PointF last = new PointF();
            // Zero points draw nothing.
            for (int n=0; n<tracedat.Points; n++)
            {
                object x, y, z;
                tracedat.GetPoint(n, out x, out y, out z);
                PointF pf = this.ScaleWorldToScreen(ao.DataSetIndex, x, y, z);
                if (ao.ShowPoints)
                    grf.DrawRectangle(pointPen, pf.X-POINT_WIDTH, pf.Y-POINT_WIDTH, POINT_WIDTH*2, POINT_WIDTH*2);
                // Lines join consecutive points in data order. The first point has no predecessor,
                // so no line is drawn for it.
                if ((n != 0) && ao.ShowLines)
                    grf.DrawLine(linePen, last, pf);
                last = pf;
            }
            linePen.Dispose();
            pointPen.Dispose();
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuavirexPlotXY));
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // menuItem1
            // 
            resources.ApplyResources(this.menuItem1, "menuItem1");
            this.menuItem1.Index = -1;
            // 
            // menuItem2
            // 
            resources.ApplyResources(this.menuItem2, "menuItem2");
            this.menuItem2.Index = -1;
            // 
            // QuavirexPlotXY
            // 
            this.Name = "QuavirexPlotXY";
            this.Controls.SetChildIndex(this.cursorDisplay, 0);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
