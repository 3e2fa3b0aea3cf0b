/*
 * Implements an x-y plot control with a second vertical axis on the right, built on the single-y
 * plot it derives from. axis[0], axis[1] and axis[2] hold the x, left y and right yy axes.
 * RecalcLayout sizes the axis frames and maps the axes to pixels in up to two passes. The
 * coordinate conversions, painting and hit tests then reuse the frame widths and border offsets it
 * stores. Painting caches axes, legend and bands in a background bitmap and data in an offscreen
 * bitmap, then draws overlays, cursors and the zoom rectangle straight onto the screen; mouse
 * handlers classify each point with ClickType to drive zooming, marker and cursor drags and the
 * context menus, while ResetPlot and the yy autoscale methods derive axis ranges from the data
 * sets.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    ///<summary>Provides an x-y plot control with two y-axes for the x dimension</summary>
    public class QuavirexPlotXYY : QuavirexPlotXY
    {
        /// <summary>
        /// Colour for the yy axis line, ticks and labels. While it stays Color.Empty,
        /// RenderBackground falls back to the shared colAxes colour, as the x and y axes do with
        /// their own colour fields.
        /// </summary>
        protected Color yyAxisColor = Color.Empty;

        /// <summary>
        /// Data index range that an export tracker is limited to, set by InitExportBitmap. The
        /// range applies only when both ends are zero or more; -1 on either end makes
        /// GetExportPlotBitmap use the frame index directly.
        /// </summary>
        protected int _trackerStartIdx = -1;
        protected int _trackerEndIdx = -1;

        private MenuItem menuItem1;
        private MenuItem menuItem2;

        protected bool bCanPanYYAxis = true;
        /// <summary>
        /// Raw yy label text. The constructor and the YYAxisLabel setter split it at carriage
        /// returns into linesYYAxisLabel and store the line count in nYYAxisLabelLines. The three
        /// fields must stay in step, because layout reserves space per line and rendering indexes
        /// the array by that count.
        /// </summary>
        protected string sYYAxisLabel = string.Empty;
        protected int nYYAxisLabelLines = 1;
        /// <summary>
        /// Pixel inset of the yy axis scale from the data area ends, handed to axis[2].SetMap in
        /// each layout pass; the YYAxisInset setter clamps it to zero or more.
        /// </summary>
        protected float yyAxisInset;

        /// <summary>
        /// When false, ComputeYYAxisFrameWidth reserves only the border gap on the right, and
        /// RenderBackground skips the yy axis line, ticks, labels and click targets.
        /// </summary>
        protected bool bShowYYAxis = true;
        protected bool bShowYYAxisTickLabels = true;

        /// <summary>
        /// Cached export underlay holding background, data and overlay panes. GetExportPlotBitmap
        /// builds it on first use while it is null and reuses it for each later frame;
        /// InitExportBitmap sets it back to null so the next frame rebuilds it from the current
        /// plot.
        /// </summary>
        protected Bitmap _expDataBmp = null;

        /// <summary>
        /// Whether GetExportPlotBitmap draws the tracker overlay on each exported frame; set
        /// together with the tracker range by InitExportBitmap.
        /// </summary>
        protected bool _hasTracker = false;
        /// <summary>
        /// Where DrawCursor places the cursor flag relative to the data point: Above and Below
        /// shift the flag by half the flag size, and any other value centres it on the point.
        /// </summary>
        protected PlotCursorFlagLocation cursorFlagLocation;

        /// <summary>
        /// Yy-axis value under the last right-click, filled by PointCoords in OnMouseDown. It stays
        /// null when the click lay outside the data rows, and the yy zoom menu handlers then zoom
        /// about the axis default instead of about that value.
        /// </summary>
        protected float? rtClickCoordYY = null;

        /// <summary>
        /// Optional replacement for the yy autoscale action; when non-null, YYAutoscale_Click calls
        /// it with PlotAxis.YY instead of running AutoScaleYYAxis.
        /// </summary>
        private AxisAutoscaleDelegate _axisAutoscaleOverride = null;

        /// <summary>
        /// Yy label split into lines. It is null after the label is cleared through YYAxisLabel,
        /// and in that case nYYAxisLabelLines is zero, so nothing indexes it.
        /// </summary>
        protected string[] linesYYAxisLabel;
        /// <summary>
        /// Total pixel width of the right-hand yy frame, stored by RecalcLayout from
        /// ComputeYYAxisFrameWidth. The data area width, the click-type strips and PointCoords all
        /// subtract it, so a layout pass must refresh it whenever the yy labels, ticks or
        /// visibility change.
        /// </summary>
        protected float fYYAxisWd;
        /// <summary>
        /// Widest yy tick label in pixels, measured from the current tick strings in
        /// ComputeYYAxisFrameWidth, or one tick font height when the labels are drawn vertically.
        /// </summary>
        protected float fYYAxisTickWd;
        /// <summary>
        /// True draws yy tick labels rotated parallel to the axis. The constructor and
        /// YYAxisTickLabelsVertical set axis[2].PerpendicularTicks to its negation, so horizontal
        /// labels go with perpendicular ticks.
        /// </summary>
        protected bool bYYTickLabelVert;
        /// <summary>
        /// When true, the yy range follows the data visible inside the current x range. ResetPlot,
        /// AutoScaleYYAxis, TrueRangeYYAxis, IncludeInRangeYYAxis and an x-axis scale change
        /// through NotifyAxisScaleChange each call ScaleYYAxisToXAxisRange.
        /// </summary>
        protected bool bAutoScaleYYAxisToXAxisRange;
        /// <summary>
        /// When true, ScaleYYAxisToXAxisRange also widens the fitted range to the limits that
        /// IncludeInRangeLimits reports for the yy axis.
        /// </summary>
        protected bool _includedValsInAutoscaleYYAxisToXAxisRange;

        ///<summary>
        ///Constructor
        ///</summary>
        public QuavirexPlotXYY()
        {
            // InitializeComponent runs before the axes and defaults are set, so the
            // designer-created menu items and the child ordering exist first.
            Log("Constructor - QuavirexPlotXYY");
            // Required designer variable.
            this.InitializeComponent();

            // Cursors placed by clicks default to dropping onto a data point.
            this.cursorSnapMode = PlotCursorSnapMode.DropToPoint;

            // axis[0] is X axis
            if (this.axis[0] != null)
            {
                // Each axis slot is wired to this control and given its role; the null checks skip
                // any slot that holds no axis object.
                this.axis[0].Parent = this;
                this.axis[0].Type = PlotAxis.X;
            }

            // axis[1] is Y axis
            if (this.axis[1] != null)
            {
                this.axis[1].Parent = this;
                this.axis[1].Type = PlotAxis.Y;
                // Tick marks are perpendicular exactly when tick labels are horizontal. At this
                // point bYYTickLabelVert still holds its default of false, so the yy axis starts
                // with perpendicular ticks.
                this.axis[1].PerpendicularTicks = !this.bYTickLabelVert;
            }

            // axis[2] is YY axis
            if (this.axis[2] != null)
            {
                this.axis[2].Parent = this;
                this.axis[2].Type = PlotAxis.YY;
                this.axis[2].PerpendicularTicks = !this.bYYTickLabelVert;
            }

            // set control default values
            this.sXAxisLabel = QUAVIREX.Shared.Controls.Properties.Resources.PlotControlXY_DefXAxisLabel;
            this.sYAxisLabel = QUAVIREX.Shared.Controls.Properties.Resources.PlotControlXY_DefYAxisLabel;
            this.sYYAxisLabel = QUAVIREX.Shared.Controls.Properties.Resources.PlotControlXYY_DefYYAxisLabel;
            // Labels are split at carriage returns into one string per line. For example
            // "Amplitude\rmils" gives two lines, and the count of 2 makes the frame reserve two
            // label-font lines. Defaults from resources are not trimmed here, unlike text passed
            // to the YYAxisLabel setter.
            char[] separator = { '\r' };
            this.linesXAxisLabel = this.sXAxisLabel.Split(separator);
            this.nXAxisLabelLines = this.linesXAxisLabel.Length;
            this.linesYAxisLabel = this.sYAxisLabel.Split(separator);
            this.nYAxisLabelLines = this.linesYAxisLabel.Length;
            this.linesYYAxisLabel = this.sYYAxisLabel.Split(separator);
            this.nYYAxisLabelLines = this.linesYYAxisLabel.Length;

            // initialize
            this.allowedAreaZoom = AreaZoomMode.All;
            // The control is marked initialized before the tooltip setup and the first layout
            // pass.
            this.bInitialized = true;

            // A tooltip is attached with empty text. Delays are in milliseconds, so it appears
            // after one second and hides after one second, and ShowAlways lets it show when the
            // form is not active.
            tTip = new ToolTip();
            tTip.AutoPopDelay = 1000;
            tTip.InitialDelay = 1000;
            tTip.ReshowDelay = 500;
            tTip.ShowAlways = true;
            tTip.SetToolTip(this, string.Empty);
            // Computes frame sizes and axis pixel maps once, so coordinate conversion and painting
            // have valid geometry before the first paint.
            RecalcLayout();
        }

        #region Layout Methods
        ///<summary>Compute width of yy (vertical alternate) axis frame (in pixels)</summary>
        ///<returns>Width in pixels</returns>
        protected float ComputeYYAxisFrameWidth()
        {
            // Width is built up from the border gap, then, when the yy axis is shown, the tick
            // length, the widest tick label and the label block. For example, border gap 8, tick
            // size 5, widest label 30, label gap 4 and one 13-pixel label line give 8 + 5 + 30 + 4
            // + 13 = 60. A hidden axis reserves only the border gap. As a side effect,
            // fYYAxisTickWd is refreshed.
            float w = this.borderGap;
            if (bShowYYAxis)
            {
                w += this.fAxisTickSize;
                if (bShowYYAxisTickLabels)
                {
                    if (this.bYYTickLabelVert)  // Y-axis tick labels are vertical
                    {
                        // Rotated labels run along the axis, so their extent across it is a single
                        // tick-font line.
                        this.fYYAxisTickWd = fntAxisTick.Height;
                    }
                    else
                    {
                        // Horizontal labels are measured one by one from the current tick list
                        // using the yy tick format, so the width tracks the axis range; the
                        // measuring Graphics is disposed after the loop.
                        Graphics grf = this.CreateGraphics();
                        this.fYYAxisTickWd = 0;
                        for (int i = 0; (i < this.axis[2].Ticks); i++)
                        {
                            Axis.TickMark ticks = this.axis[2].GetTick(i);
                            string str = this.axis[2].GetUnLogValueString(ticks.scaledValue, this.sAxisTickFormat[2]);
                            SizeF fSize = grf.MeasureString(str, fntAxisTick);
                            if (fSize.Width > this.fYYAxisTickWd)
                                this.fYYAxisTickWd = fSize.Width;
                        }
                        grf.Dispose();
                    }
                    w = w + this.fYYAxisTickWd;
                }
                // Label lines add the gap once plus one label-font height per line; zero lines, as
                // after clearing the label, add nothing.
                if (this.nYYAxisLabelLines > 0)
                    w = w + this.fAxisLabelGap + this.nYYAxisLabelLines * fntAxisLabel.Height;
            }
            return w;
        }
        ///<summary>Width of yy (vertical alternate) axis frame</summary>
        public float YYAxisFrameWidth => this.fYYAxisWd;

        ///<summary>Yy (vertical alternate) axis color. Empty value causes use of axis color of primary y-axis.</summary>
        public Color YYAxisColor
        {
            get { return yyAxisColor; }
            set
            {
                // Storing the colour and invalidating asks for a repaint; the colour is read in
                // RenderBackground.
                yyAxisColor = value;
                this.Invalidate();
            }
        }


        ///<summary>Set/recalculate the layout of the plot</summary>
        ///<param name="bNotify">True to send notifications of the changes</param>
        protected override void RecalcLayout(bool bNotify)
        {
            // A layout pass on a disposed control would work on released resources, so it returns
            // at once.
            if (this.IsDisposed)
                return;
            int iRef = 0;
            // Font sizes are adjusted first because every measurement in the layout uses these
            // fonts.
            AdjustFontSizes();
            // The border gap is reset to the shared default on each pass and raised to at least
            // one tick-font height, so tick labels near the outer edges have room.
            borderGap = DrawingTools.BorderGap;
            if (this.borderGap < this.fntAxisTick.Height)
                this.borderGap = this.fntAxisTick.Height;

            // Cursor-info and overlay-pane layouts run first because their sizes (fCursInfoWd,
            // fCursInfoHt and the overlay widths) are subtracted from the space left for the axes
            // below.
            this.CursInfoLayout();
            this.OverlayPaneLayout();

            // iterative search for an axis frame size that's consistent with the 
            // axis scales that accomodates all data
            for (;;)
            {
                // height of legend box

                this.fLegendHt = this.ComputeLegendFrameHeight();

                // total height of x-axis frame
                this.fXAxisHt = this.ComputeXAxisFrameHeight();

                // total width of y-axis frame
                this.fYAxisWd = this.ComputeYAxisFrameWidth();

                // A positive overrideOriginX fixes the y frame width, placing the x origin at that
                // pixel regardless of tick label widths.
                if (this.overrideOriginX > 0)
                    this.fYAxisWd = this.overrideOriginX;

                // total width of YY-axis frame
                this.fYYAxisWd = this.ComputeYYAxisFrameWidth();

                // set axis scaling to pixel values
                double w = this.Size.Width - this.borderGap - this.fCursInfoWd - this.fYAxisWd - this.fYYAxisWd - this.leftOverlayWidth - this.rightOverlayWidth - this.extraLeftBorder - this.extraRightBorder;
                // Pixel height shared by both vertical axes: control height less border gap,
                // cursor info, head room, extra borders, x frame and legend.
                double h = this.Size.Height - this.borderGap - this.fCursInfoHt - this.fHeadRoomHt - this.extraTopBorder - this.extraBottomBorder - this.fXAxisHt - this.fLegendHt;
                // Spare margins are reset to zero on each pass before the axes are mapped.
                this.xSpare = 0;
                this.ySpare = 0;
                this.axis[0].SetMap(w, this.xAxisInset);
                this.axis[1].SetMap(h, this.yAxisInset);
                // The y and yy axes are mapped onto the same pixel height h and differ only by
                // their insets, which lets both share the data area and the same vertical
                // conversion formulas.
                this.axis[2].SetMap(h, this.yyAxisInset);

                // check for layout stablization
                if ((iRef != 0) || (((fXAxisHt == ComputeXAxisFrameHeight()) &&
                    (!(this.overrideOriginX > 0) || (fYAxisWd == this.overrideOriginX))) &&
                    (!(this.overrideOriginX <= 0) || ((fYAxisWd == ComputeYAxisFrameWidth()) && (fYYAxisWd == ComputeYYAxisFrameWidth())))))
                    break;
                // The frame sizes depend on the tick labels, and the tick labels depend on the
                // axis mapping just set, so the sizes are recomputed and compared. The break
                // condition holds whenever iRef is nonzero, so the loop runs at most two passes; a
                // second pass happens only when the first pass's sizes changed after mapping.
                iRef++;

            }

            // notify interested parties of change in layout
            if (bNotify)
                this.NotifyLayoutChanges();
        }

        ///<summary>Inset of vertical alternate (yy) axis from data area (pixels)</summary>
        public float YYAxisInset
        {
            get { return this.yyAxisInset; }
            set
            {
                // Negative insets are clamped to zero, then a layout refresh remaps the yy axis
                // with the new inset.
                this.yyAxisInset = value;
                if (this.yyAxisInset < 0)
                    this.yyAxisInset = 0;
                this.RefreshDisplay(LayoutChange.Layout);
            }
        }
        #endregion

        #region Rendering Methods
        ///<summary>Paint the plot</summary>
        ///<param name="grfS">The graphics surface onto which the plot should be drawn</param>
        public override void DoPaint(Graphics grfS)
        {
            // Any exception during painting is caught and logged, so a failing paint does not
            // propagate out of the paint path.
            try
            {
                grfS.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
                grfS.SmoothingMode = DrawingTools.GraphicsSmoothingMode;
                // The background holder is locked before the offscreen holder, and code that needs
                // both must take them in the same order to avoid deadlock. Holding the locks keeps
                // the cached bitmaps from being replaced mid-draw.
                lock (this.bmpBackground)
                {
                    // Axes, grid, legend and bands are rendered here only when the cached
                    // background image is null, so clearing that image is what makes this method
                    // redraw the background. The new bitmap is created compatible with the screen
                    // surface.
                    if (this.bmpBackground.image == null)
                    {
                        this.bmpBackground.image = new System.Drawing.Bitmap(this.Width, this.Height, grfS);
                        Graphics grfB = Graphics.FromImage(this.bmpBackground.image);    // get offscreen Graphics object
                        this.RenderBackground(grfB);
                        grfB.Dispose();
                    }

                    lock (this.bmpOffScreen)
                    {
                        Graphics grfP = null;
                        // The offscreen image caches background plus data. When it exists, it is
                        // copied to the screen unchanged. When it is null, a new one is built from
                        // the background copy with the data drawn on top, so data is re-rendered
                        // only after this cache is cleared.
                        if (this.bmpOffScreen.image != null)
                        {
                            grfP = Graphics.FromImage(this.bmpOffScreen.image);    // get offscreen Graphics object
                        }
                        else
                        {
                            this.bmpOffScreen.image = new System.Drawing.Bitmap(this.Width, this.Height, grfS);
                            grfP = Graphics.FromImage(this.bmpOffScreen.image);    // get offscreen Graphics object
                            grfS.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
                            grfS.SmoothingMode = DrawingTools.GraphicsSmoothingMode;
                            grfP.DrawImage(this.bmpBackground.image, 0, 0);
                            this.RenderForeground(grfP);
                        }
                        if (grfP != null)
                            grfP.Dispose();
                        // The composite of background and data goes to the screen first; overlays,
                        // cursors and the zoom rectangle are then drawn directly over it on every
                        // paint.
                        grfS.DrawImage(this.bmpOffScreen.image, new PointF(0, 0));
                    }
                }
                // If the area being repainted does not touch the data area, overlays, cursors and
                // the zoom rectangle cannot be affected, so painting stops here.
                RectangleF r = grfS.ClipBounds;
                if (!r.IntersectsWith(this.dataArea))
                    return;
                // Overlays are clipped to the intersection of the current clip and the data area,
                // so marker lines do not spill onto the axes.
                grfS.SetClip(this.dataArea, System.Drawing.Drawing2D.CombineMode.Intersect);

                // draw overlays
                this.DrawActiveOverlays(grfS);

                // draw cursors
                grfS.SetClip(this.cursorArea, CombineMode.Replace);
                // Cursors get their clip replaced by cursorArea, the data area grown by the flag
                // size, so flags sitting on the data area edge are not cut off.
                if (this.modeCursors != PlotCursorMode.Off)
                    this.DrawCursors(grfS);

                // The zoom rectangle is drawn only while a shift-drag is active and OnMouseMove
                // has recorded a point inside the zoom area; X == -1 marks the pointer as outside.
                if (mouseZoomDrag && (ptMouseZoomLast.X != -1))
                {
                    this.lastAreaZoomRect = DrawingMath.NormalizeRectangle(ptMouseZoomStart, ptMouseZoomLast);
                    // For horizontal-only zoom, the height is extended so the rectangle's bottom
                    // meets the data area bottom while its top stays where the drag put it. For
                    // example, a rectangle from 50 to 70 over a data area ending at 300 becomes
                    // 250 tall.
                    if (areaZoom == AreaZoomMode.HorzOnly)
                    {
                        // make vertical extent of zoom rectangle equal data area
                        this.lastAreaZoomRect.Height += rMouseDataArea.Bottom - this.lastAreaZoomRect.Bottom;
                    }
                    // Alpha 63 of 255 fills the rectangle with roughly quarter-opaque gray, so the
                    // data stays visible under it.
                    SolidBrush bAreaZoom = new SolidBrush(Color.FromArgb(63, Color.Gray));
                    grfS.FillRectangle(bAreaZoom, this.lastAreaZoomRect);
                    bAreaZoom.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log("- - - - - - - - - -");
                Log("Exception caught during OnPaint");
                Log(ex.ToString());
            }
        }

        ///<summary>Draw background elements (e.g. axes) of the plot</summary>
        ///<param name="grfB">The graphics surface onto which the plot body should be drawn</param>
        protected override void RenderBackground(Graphics grfB)
        {
            // Draws everything static: the legend, the x, y and yy axes with grids, labels and
            // click targets, then activeArea, dataArea and cursorArea, then the background bands.
            // It depends on the frame sizes stored by RecalcLayout, and later painting, cursor
            // drawing and hit tests use the areas it computes.
            grfB.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
            grfB.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

            // draw plot body
            this.axis[0].ClearClickMarkAreas();
            // Click-mark hit areas are cleared for all three axes and re-registered below only for
            // axes whose labels are drawn with AllowClickLimits set, so stale targets from an
            // earlier layout do not remain.
            this.axis[1].ClearClickMarkAreas();
            this.axis[2].ClearClickMarkAreas();
            int i;
            float x, y;
            // The legend block runs only when the legend is shown and more data sets are visible
            // than nLegendDatSets. Entries are taken in steps of nLegendDatSets through the data
            // set list, using the first set of each step.
            if (bShowLegend && (VisibleDataSets > nLegendDatSets))
            {
                // draw some ellipsis because our legend box is chock full!
                string ellipsis = "...";
                SizeF size = grfB.MeasureString(ellipsis, fntAxisTick);

                // ID color used for marking crossed-out data
                SizeF mark = grfB.MeasureString("X", fntAxisTick);
                // The colour ID square is the height of an "X" minus two pixels; midW, one "X"
                // width, separates entries.
                float id = mark.Height - 2;

                float midW = mark.Width;

                string eql = " = ";
                SizeF eqlSize = grfB.MeasureString(eql, fntAxisTick);
                // Each entry is a 20-pixel line sample in the trace colour, followed by " = ", an
                // optional ID square and the second name.
                float dashWd = 20;

                // find number of data sets that we can fit on the first row
                int idx = dataSetList.Count / nLegendDatSets;
                // idx starts as the number of entries, meaning all fit. The loop accumulates entry
                // widths and cuts idx at the first entry that, together with the ellipsis, would
                // exceed the x axis pixel span. For example, with a 400-pixel span, a 15-pixel
                // ellipsis and 120-pixel entries, three entries give 375 and fit, but the fourth
                // gives 495, so idx becomes 3.
                float items = axis[0].PixelSpan;
                float totW = 0;
                for (int iDs = 0; iDs < dataSetList.Count; iDs += nLegendDatSets)
                {
                    DataSet dSet = (DataSet)dataSetList[iDs];
                    float idW = 0;
                    // White means no ID colour, so no square is drawn and no width is reserved for
                    // one.
                    if (dSet.idColor != Color.White)
                        idW = id;
                    string con1 = " " + dSet.name2;
                    float conW = grfB.MeasureString(con1, fntAxisTick).Width;
                    totW += dashWd + eqlSize.Width + idW + conW + mark.Width;
                    if ((totW + size.Width) > items)
                    {
                        idx = iDs / nLegendDatSets;
                        break;
                    }
                }
                // fTop is the top of the legend strip below the x frame; adding half the legend
                // height then centres the row vertically in that strip.
                float fTop = this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fLegendHt - this.borderGap + 2;
                x = this.xSpare / 2 + this.extraLeftBorder + this.fYAxisWd + this.leftOverlayWidth;

                // horizontally center rows
                fTop += this.fLegendHt / 2;
                // The row is centred horizontally over the x axis: it starts at the data area's
                // left edge, shifted by half the span minus half the measured row width.
                x += items / 2 - totW / 2;

                SolidBrush bAxis = new SolidBrush(this.colAxes);
                Pen lpen = new Pen(Color.Gray,2);
                SolidBrush lbrush = new SolidBrush(Color.Gray);

                // Only the first idx entries are drawn; x advances by each drawn piece so the next
                // one follows directly.
                for (int iDs = 0; iDs < (idx * nLegendDatSets); iDs += nLegendDatSets)
                {
                    DataSet dSet = (DataSet)dataSetList[iDs];
                    lpen.Color = dSet.trace.LineColor;
                    grfB.DrawLine(lpen, x, fTop, x + dashWd, fTop);
                    x += dashWd;
                    grfB.DrawString(eql, fntAxisLabel, bAxis, x, fTop - mark.Height / 2);
                    x += eqlSize.Width;
                    if (dSet.idColor != Color.White)
                    {
                        RectangleF rID = new RectangleF(x, fTop + 1 - mark.Height / 2, id, id);
                        lbrush.Color = dSet.idColor;
                        grfB.FillRectangle(lbrush, rID);
                        x += id;
                    }
                    if (dSet.name2 != null && dSet.name2.Length > 0)
                    {
                        string con2 = " " + dSet.name2;
                        grfB.DrawString(con2, fntAxisLabel, bAxis, x, fTop - mark.Height / 2);
                        x += grfB.MeasureString(con2, fntAxisTick).Width;
                    }
                    x += midW;
                }
                // An ellipsis follows the last drawn entry when some entries did not fit.
                if (idx < dataSetList.Count / nLegendDatSets)
                {
                    // show an ellipsis for the data sets that did not fit
                    grfB.DrawString(ellipsis, fntAxisLabel, bAxis, x, fTop - mark.Height / 2);
                }
                lpen.Dispose();
                lbrush.Dispose();
                bAxis.Dispose();
            }

            // move origin to beginning of x-axis
            Matrix mtxOrig = new Matrix();
            // The origin moves to the left end of the x axis on the data area bottom. Screen y
            // still grows downward, so points above the x axis have negative y, which is why the
            // grid and y axis are drawn towards -yAxisLength.
            mtxOrig.Translate(this.xSpare / 2 + this.extraLeftBorder + this.fYAxisWd + this.leftOverlayWidth, this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - this.fLegendHt, MatrixOrder.Append);
            grfB.Transform = mtxOrig;

            // draw x-axis
            PointF pt = new PointF(0, 0);
            if (bShowXAxis || bShowGrid)
            {
                // An empty xAxisColor falls back to colAxes. Width-0 pens draw one-pixel lines
                // whatever the transform.
                Color axCol = (this.xAxisColor.IsEmpty) ? colAxes : xAxisColor;
                Pen aPen = new Pen(axCol, 0);
                Pen gPen = new Pen(Color.FromArgb(alphaGrid, colGrid), 0);
                SolidBrush bAxis = new SolidBrush(axCol);
                float xAxisLength = this.axis[0].PixelSpan;
                float yAxisLength = this.axis[1].PixelSpan;
                // Lengths and tick positions are rounded to three decimals, so the x > xAxisLength
                // tests compare equally rounded values and a tick at the very end of the axis is
                // kept.
                xAxisLength = (float)Math.Round(xAxisLength, 3);
                yAxisLength = (float)Math.Round(yAxisLength, 3);
                StringFormat cFormat = new StringFormat();
                cFormat.Alignment = StringAlignment.Center;
                cFormat.LineAlignment = StringAlignment.Near;
                StringFormat rFormat = new StringFormat();
                // rFormat draws vertical text and is used only by the vertical-label branch;
                // cFormat centres horizontal labels under their tick.
                rFormat.FormatFlags = StringFormatFlags.DirectionVertical;
                rFormat.Alignment = StringAlignment.Far;
                rFormat.LineAlignment = StringAlignment.Center;
                if (!this.bXTickLabelVert) // X-axis tick labels are horizontal
                {
                    if (bShowXAxis)
                        grfB.DrawLine(aPen, 0, 0, xAxisLength, 0);
                    y = this.fAxisTickSize;
                    // Label thinning: mTick starts at the highest tick priority, and only ticks at
                    // or below it are labelled. Walking left to right, a label whose left edge
                    // falls before the previous right edge plus 2 pixels marks the set as crowded
                    // and lowers mTick by one for another try. For example, 30-pixel labels at
                    // 25-pixel spacing overlap (25 - 15 = 10 < 0 + 15 + 2), but at 40-pixel
                    // spacing they fit. Once mTick reaches 0 the loop ends.
                    int mTick = this.axis[0].MaximumTickPriority;
                    while (mTick > 0)
                    {
                        float lastTick = float.MinValue;
                        bool crowded = false;
                        for (i = 0; i < this.axis[0].Ticks; i++)
                        {
                            Axis.TickMark ticks = this.axis[0].GetTick(i);
                            x = this.axis[0].MapValue(ticks.scaledValue);
                            x = (float)Math.Round(x, 3);
                            if ((x > xAxisLength) || (ticks.priority > mTick))
                                continue;
                            pt.X = x;
                            pt.Y = y;
                            string tickStr = this.axis[0].GetUnLogValueString(ticks.scaledValue, this.sAxisTickFormat[0]);
                            SizeF strDim = grfB.MeasureString(tickStr, fntAxisTick);
                            if (lastTick > (pt.X - strDim.Width / 2))
                            {
                                mTick--;
                                crowded = true;
                                break;
                            }
                            lastTick = (2 + pt.X + strDim.Width / 2); // leave 2 pixel buffer between tick labels

                        }
                        if (!crowded)
                            break;
                    }
                    // Drawing pass: each tick inside the axis gets a grid line up the full data
                    // height and a tick mark below the axis, but only ticks with priority at or
                    // below mTick get a label.
                    for (i = 0; i < this.axis[0].Ticks; i++)
                    {
                        Axis.TickMark ticks = this.axis[0].GetTick(i);
                        x = this.axis[0].MapValue(ticks.scaledValue);
                        x = (float)Math.Round(x, 3);
                        if (x > xAxisLength)
                            continue;
                        if (bShowGrid)
                            grfB.DrawLine(gPen, x, 0, x, -yAxisLength);
                        if (bShowXAxis)
                        {
                            grfB.DrawLine(aPen, x, 0, x, this.fAxisTickSize);
                            if (bShowXAxisTickLabels && (ticks.priority <= mTick))
                            {
                                pt.X = x;
                                pt.Y = y;
                                string tickStr = this.axis[0].GetUnLogValueString(ticks.scaledValue, this.sAxisTickFormat[0]);
                                SizeF strDim = grfB.MeasureString(tickStr, fntAxisTick);
                                // A label that would stick out past the axis end plus the border
                                // gap is pulled back so its right edge sits exactly there. For
                                // example, with axis 400 and gap 8, a 40-pixel label at 400 would
                                // end at 420, so it moves to 388.
                                if ((pt.X + strDim.Width / 2) > (xAxisLength + this.borderGap))
                                    pt.X = xAxisLength + this.borderGap - strDim.Width / 2;
                                grfB.DrawString(tickStr, fntAxisTick, bAxis, pt, cFormat);
                            }
                        }
                    }
                }
                else          // X-axis labels are vertical
                {
                    // For vertical labels, the transform rotates by 180 degrees about the x-axis
                    // start. The code negates x and y so ticks and grid still land in their usual
                    // places while the DirectionVertical text comes out rotated.
                    Matrix xVT = new Matrix(-1, 0, 0, -1, 0, 0);
                    xVT.Translate(this.xSpare / 2 + this.extraLeftBorder + this.fYAxisWd + this.leftOverlayWidth, this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt, MatrixOrder.Append);
                    grfB.Transform = xVT;
                    if (bShowXAxis)
                        grfB.DrawLine(aPen, 0, 0, -xAxisLength, 0);
                    y = this.fAxisTickSize;
                    int mTick = this.axis[0].MaximumTickPriority;
                    while (mTick > 0)
                    {
                        float lastTick = float.MinValue;
                        bool crowded = false;
                        for (i = 0; i < this.axis[0].Ticks; i++)
                        {
                            Axis.TickMark ticks = this.axis[0].GetTick(i);
                            x = this.axis[0].MapValue(ticks.scaledValue);
                            x = (float)Math.Round(x, 3);
                            if ((x > xAxisLength) || (ticks.priority > mTick))
                                continue;
                            pt.X = x;
                            pt.Y = y;
                            // Rotated labels occupy one font height along the axis, so crowding is
                            // tested with the font height instead of the measured string width.
                            if (lastTick > (pt.X - this.fntAxisTick.Height / 2f))
                            {
                                mTick--;
                                crowded = true;
                                break;
                            }
                            lastTick = (2 + pt.X + this.fntAxisTick.Height / 2f); // leave 2 pixel buffer between tick labels

                        }
                        if (!crowded)
                            break;
                    }
                    for (i = 0; i < this.axis[0].Ticks; i++)
                    {
                        Axis.TickMark ticks = this.axis[0].GetTick(i);
                        x = this.axis[0].MapValue(ticks.scaledValue);
                        x = (float)Math.Round(x, 3);
                        if (x > xAxisLength)
                            continue;
                        if (bShowGrid)
                            grfB.DrawLine(gPen, -x, 0, -x, yAxisLength);
                        if (bShowXAxis)
                        {
                            grfB.DrawLine(aPen, -x, 0, -x, -this.fAxisTickSize);
                            if (bShowXAxisTickLabels && (ticks.priority <= mTick))
                            {
                                pt.X = x;
                                pt.Y = this.fAxisTickSize;
                                string tickStr = this.axis[0].GetUnLogValueString(ticks.scaledValue, this.sAxisTickFormat[0]);
                                SizeF strDim = grfB.MeasureString(tickStr, fntAxisTick);
                                // Rotated labels are clamped at the axis end using their measured
                                // height, which is their extent along the axis, and then negated
                                // into the rotated frame.
                                if ((pt.X + strDim.Height / 2) > (xAxisLength + this.borderGap))
                                    pt.X = xAxisLength + this.borderGap - strDim.Height / 2;
                                pt.X = -pt.X; pt.Y = -pt.Y;
                                grfB.DrawString(tickStr, fntAxisTick, bAxis, pt, rFormat);
                            }
                        }
                    }
                    // The transform is reset to the plain axis origin for the label block below.
                    grfB.ResetTransform();
                    grfB.Transform = mtxOrig;
                }

                // draw x-axis label
                if (bShowXAxis && (this.nXAxisLabelLines > 0))
                {
                    // The label block starts below the ticks and label gap, and also below the
                    // tick labels when they are shown. Each line steps down one tick-font height,
                    // with the axis prefix on the first line and the postfix on the last.
                    y = this.fAxisTickSize + this.fAxisLabelGap;
                    if (bShowXAxisTickLabels)
                        y = y + this.fXAxisTickHt;
                    x = xAxisLength / 2;
                    SizeF ctSize = grfB.MeasureString("X", fntAxisTick);
                    // Click targets for setting the axis minimum and maximum are invisible
                    // rectangles, four "X" widths wide and two tall, at each end of the x axis
                    // just below the tick marks. They are converted from this origin-shifted frame
                    // into control coordinates with the matrix offsets and registered with the
                    // axis, which ClickType later queries.
                    float clkMinT = this.fAxisTickSize;
                    float clkMinW = 4 * ctSize.Width;
                    float clkMinH = 2 * ctSize.Height;
                    for (int iLn = 0; iLn < this.nXAxisLabelLines; iLn++)
                    {
                        pt.X = x;
                        pt.Y = y;
                        string str = string.Empty;
                        if (iLn == 0)
                            str = str + this.axis[0].GetAxisPrefix();
                        str = str + this.linesXAxisLabel[iLn];
                        if (iLn == (this.nXAxisLabelLines - 1))
                            str = str + this.axis[0].GetAxisPostfix();
                        grfB.DrawString(str, fntAxisLabel, bAxis, pt, cFormat);
                        y = y + this.fntAxisTick.Height;
                    }
                    if (this.axis[0].AllowClickLimits)
                    {
                        // draw invisible click target
                        RectangleF loc = new RectangleF(-fAxisTickSize, clkMinT, clkMinW, clkMinH);
                        RectangleF maxloc = new RectangleF(xAxisLength + fAxisTickSize - clkMinW, clkMinT, clkMinW, clkMinH);
                        loc = DrawingMath.TransformRectangle(loc, false, mtxOrig.OffsetX, mtxOrig.OffsetY);
                        this.axis[0].SetMinClickArea(loc, 0);
                        maxloc = DrawingMath.TransformRectangle(maxloc, false, mtxOrig.OffsetX, mtxOrig.OffsetY);
                        this.axis[0].SetMaxClickArea(maxloc, 0);
                    }

                }
                aPen.Dispose();
                gPen.Dispose();
                bAxis.Dispose();
                cFormat.Dispose();
            }

            // draw y-axis
            if ((bShowYAxis || bShowGrid))
            {
                // The left y axis follows the same scheme as the x axis: an empty yAxisColor falls
                // back to colAxes, and the grid uses the grid colour at alphaGrid transparency.
                Color axCol = (this.yAxisColor.IsEmpty) ? colAxes : yAxisColor;
                Pen aPen = new Pen(axCol, 0);
                Pen gPen = new Pen(Color.FromArgb(alphaGrid, colGrid), 0);
                SolidBrush bAxis = new SolidBrush(axCol);
                StringFormat cFormat = new StringFormat();
                cFormat.FormatFlags = StringFormatFlags.DirectionVertical;
                cFormat.Alignment = StringAlignment.Center; cFormat.LineAlignment = StringAlignment.Near;
                StringFormat rFormat = new StringFormat();
                rFormat.Alignment = StringAlignment.Far;
                rFormat.LineAlignment = StringAlignment.Center;
                float xAxisLength = this.axis[0].PixelSpan;
                float yAxisLength = this.axis[1].PixelSpan;
                xAxisLength = (float)Math.Round(xAxisLength, 3);
                yAxisLength = (float)Math.Round(yAxisLength, 3);
                // Horizontal y labels: a tick's screen y is -y here and decreases as values rise.
                // lastTick starts at float.MaxValue and holds the top edge of the previous label.
                // A label whose bottom edge (-y plus half a font height) lies below that value
                // overlaps, and mTick is lowered by one. No extra buffer is added in this
                // direction.
                if (!bYTickLabelVert) // Y-axis tick labels are horizontal
                {
                    grfB.DrawLine(aPen, 0, 0, 0, -yAxisLength);
                    x = this.fAxisTickSize;
                    int mTick = this.axis[1].MaximumTickPriority;
                    while (mTick > 0)
                    {
                        float lastTick = float.MaxValue;
                        bool crowded = false;
                        for (i = 0; i < this.axis[1].Ticks; i++)
                        {
                            Axis.TickMark ticks = this.axis[1].GetTick(i);
                            y = this.axis[1].MapValue(ticks.scaledValue);
                            y = (float)Math.Round(y, 3);
                            if ((y > yAxisLength) || (ticks.priority > mTick))
                                continue;
                            if (lastTick < -y + this.fntAxisTick.Height / 2)
                            {
                                mTick--;
                                crowded = true;
                                break;
                            }
                            lastTick = -y - this.fntAxisTick.Height / 2;

                        }
                        if (!crowded)
                            break;
                    }
                    for (i = 0; i < this.axis[1].Ticks; i++)
                    {
                        Axis.TickMark ticks = this.axis[1].GetTick(i);
                        y = this.axis[1].MapValue(ticks.scaledValue);
                        y = (float)Math.Round(y, 3);
                        // Ticks up to one font height past the top are still drawn, and for such a
                        // tick the axis line is extended up to meet it.
                        if (y > (yAxisLength + this.fntAxisTick.Height))
                            continue;
                        if (bShowGrid)
                            grfB.DrawLine(gPen, 0, -y, xAxisLength, -y);
                        if (bShowYAxis)
                        {
                            grfB.DrawLine(aPen, 0, -y, -this.fAxisTickSize, -y);
                            if (y > yAxisLength)
                                grfB.DrawLine(aPen, 0, -y, 0, -yAxisLength);
                            if (bShowYAxisTickLabels && (ticks.priority <= mTick))
                            {
                                // Each label is drawn right-aligned in a box one tick-label width
                                // wide that ends at the tick mark, vertically centred on the tick.
                                RectangleF r = new RectangleF(-x - this.fYAxisTickWd, -y - this.fntAxisTick.Height / 2, this.fYAxisTickWd, (float)this.fntAxisTick.Height);
                                grfB.DrawString(this.axis[1].GetUnLogValueString(ticks.scaledValue, this.sAxisTickFormat[1]), this.fntAxisTick, bAxis, r, rFormat);
                            }
                        }
                    }
                }

                // This matrix rotates 180 degrees about the data area's bottom-left corner. In
                // this frame positive x points left into the y frame and positive y points up,
                // which is why the vertical labels and the axis label use positive offsets.
                Matrix mtxNeg = new Matrix(-1, 0, 0, -1, 0, 0);
                mtxNeg.Translate(this.xSpare / 2 + this.extraLeftBorder + this.fYAxisWd + this.leftOverlayWidth, this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - this.fLegendHt, MatrixOrder.Append);
                grfB.Transform = mtxNeg;
                if (this.bYTickLabelVert) // Y-axis tick labels are vertical
                {
                    if (bShowYAxis)
                        grfB.DrawLine(aPen, 0, 0, 0, yAxisLength);
                    x = this.fAxisTickSize;
                    int mTick = this.axis[1].MaximumTickPriority;
                    while (mTick > 0)
                    {
                        float lastTick = float.MinValue;
                        bool crowded = false;
                        for (i = 0; i < this.axis[1].Ticks; i++)
                        {
                            Axis.TickMark ticks = this.axis[1].GetTick(i);
                            y = this.axis[1].MapValue(ticks.scaledValue);
                            y = (float)Math.Round(y, 3);
                            if ((y > yAxisLength) || (ticks.priority > mTick))
                                continue;
                            pt.X = x;
                            pt.Y = y;
                            string tickStr = this.axis[1].GetUnLogValueString(ticks.scaledValue, this.sAxisTickFormat[1]);
                            SizeF strDim = grfB.MeasureString(tickStr, fntAxisTick);
                            // Vertical y labels run along the axis, so crowding compares each
                            // label's lower end with the previous upper end plus 2 pixels, using
                            // the measured string width as the length along the axis.
                            if (lastTick > (pt.Y - strDim.Width / 2))
                            {
                                mTick--;
                                crowded = true;
                                break;
                            }
                            lastTick = (2 + pt.Y + strDim.Width / 2); // leave 2 pixel buffer between tick labels

                        }
                        if (!crowded)
                            break;
                    }
                    for (i = 0; i < this.axis[1].Ticks; i++)
                    {
                        Axis.TickMark ticks = this.axis[1].GetTick(i);
                        y = this.axis[1].MapValue(ticks.scaledValue);
                        y = (float)Math.Round(y, 3);
                        if (y > yAxisLength)
                            continue;
                        if (bShowGrid)
                            grfB.DrawLine(gPen, 0, y, -xAxisLength, y);
                        if (bShowYAxis)
                        {
                            grfB.DrawLine(aPen, 0, y, this.fAxisTickSize, y);
                            if (bShowYAxisTickLabels && (ticks.priority <= mTick))
                            {
                                string tickStr = this.axis[1].GetUnLogValueString(ticks.scaledValue, this.sAxisTickFormat[1]);
                                SizeF strDim = grfB.MeasureString(tickStr, fntAxisTick);
                                pt.X = x;
                                pt.Y = y;
                                grfB.DrawString(tickStr, fntAxisTick, bAxis, pt, cFormat);
                            }
                        }
                    }
                }

                // draw y-axis label
                if (this.nYAxisLabelLines > 0)
                {
                    // The label block starts past the ticks and gap, and past the tick labels when
                    // shown. Lines are taken from the last stored line back to the first and move
                    // outward one label-font height each. So with lines "A" and "B", "B" carries
                    // the prefix and sits nearest the axis, and "A" carries the postfix and sits
                    // farthest out.
                    x = this.fAxisTickSize + this.fAxisLabelGap;
                    if (bShowYAxisTickLabels)
                        x = x + this.fYAxisTickWd;
                    y = yAxisLength / 2;
                    SizeF ctSize = grfB.MeasureString("X", fntAxisTick);
                    float clkMinW = 4 * ctSize.Width;
                    float clkMinH = 2 * ctSize.Height;
                    float clkMinL = x - this.fAxisTickSize - clkMinW;
                    for (int iLn = 0; iLn < this.nYAxisLabelLines; iLn++)
                    {
                        pt.X = x;
                        pt.Y = y;
                        string str = string.Empty;
                        if (iLn == 0)
                            str = str + this.axis[1].GetAxisPrefix();
                        str = str + this.linesYAxisLabel[(this.nYAxisLabelLines - 1) - iLn];
                        if (iLn == (this.nYAxisLabelLines - 1))
                            str = str + this.axis[1].GetAxisPostfix();
                        grfB.DrawString(str, fntAxisLabel, bAxis, pt, cFormat);
                        x = x + this.fntAxisLabel.Height;
                    }
                    // The axis min and max click targets sit at the bottom and top ends of the
                    // axis, left of the label start. They are mapped out of the rotated frame into
                    // control coordinates before being registered.
                    if (this.axis[1].AllowClickLimits)
                    {
                        // draw invisible click target
                        float clkMinT = -clkMinH / 2;
                        float clkMaxT = yAxisLength - clkMinH / 2;
                        RectangleF loc = new RectangleF(clkMinL, clkMinT, clkMinW, clkMinH);
                        RectangleF maxloc = new RectangleF(clkMinL, clkMaxT, clkMinW, clkMinH);
                        loc = DrawingMath.TransformRectangle(loc, true, mtxNeg.OffsetX, mtxNeg.OffsetY);
                        this.axis[1].SetMinClickArea(loc, 0);
                        maxloc = DrawingMath.TransformRectangle(maxloc, true, mtxNeg.OffsetX, mtxNeg.OffsetY);
                        this.axis[1].SetMaxClickArea(maxloc, 0);
                    }
                }
                aPen.Dispose();
                gPen.Dispose();
                bAxis.Dispose();
                rFormat.Dispose();
                cFormat.Dispose();
                // The rotated transform is dropped and the axis origin restored for the yy axis
                // block.
                grfB.ResetTransform();
                grfB.Transform = mtxOrig;
            }

            // draw yy (vertical alternate) axis
            if (this.bShowYYAxis)
            {
                // The yy axis has no grid of its own, and an empty yyAxisColor falls back to
                // colAxes. It stands one x span away from the origin and reuses the y axis pixel
                // length, since both vertical axes were mapped to the same height.
                Color axCol = (this.yyAxisColor.IsEmpty) ? colAxes : yyAxisColor;
                Pen aPen = new Pen(axCol, 0);
                SolidBrush bAxis = new SolidBrush(axCol);
                StringFormat cFormat = new StringFormat();
                cFormat.FormatFlags = StringFormatFlags.DirectionVertical;
                cFormat.Alignment = StringAlignment.Center; cFormat.LineAlignment = StringAlignment.Far;
                StringFormat rFormat = new StringFormat();
                rFormat.Alignment = StringAlignment.Far;
                rFormat.LineAlignment = StringAlignment.Center;
                float xAxisLength = this.axis[0].PixelSpan;
                float yAxisLength = this.axis[1].PixelSpan;
                xAxisLength = (float)Math.Round(xAxisLength, 3);
                yAxisLength = (float)Math.Round(yAxisLength, 3);
                if (!bYYTickLabelVert) // Y-axis tick labels are horizontal
                {
                    // Horizontal yy labels: the axis line stands at the right end of the x axis,
                    // ticks point right, and labels start just past the tick. Crowding is tested
                    // the same way as for the left y axis.
                    grfB.DrawLine(aPen, xAxisLength, 0, xAxisLength, -yAxisLength);
                    x = xAxisLength + this.fAxisTickSize;
                    int mTick = this.axis[2].MaximumTickPriority;
                    while (mTick > 0)
                    {
                        float lastTick = float.MaxValue;
                        bool crowded = false;
                        for (i = 0; i < this.axis[2].Ticks; i++)
                        {
                            Axis.TickMark ticks = this.axis[2].GetTick(i);
                            y = this.axis[2].MapValue(ticks.scaledValue);
                            y = (float)Math.Round(y, 3);
                            if ((y > yAxisLength) || (ticks.priority > mTick))
                                continue;
                            if (lastTick < -y + this.fntAxisTick.Height / 2)
                            {
                                mTick--;
                                crowded = true;
                                break;
                            }
                            lastTick = -y - this.fntAxisTick.Height / 2;

                        }
                        if (!crowded)
                            break;
                    }
                    for (i = 0; i < this.axis[2].Ticks; i++)
                    {
                        Axis.TickMark ticks = this.axis[2].GetTick(i);
                        y = this.axis[2].MapValue(ticks.scaledValue);
                        y = (float)Math.Round(y, 3);
                        // Ticks up to one font height above the top are drawn, and the axis line
                        // is extended to meet them, as on the left axis.
                        if (y > (yAxisLength + this.fntAxisTick.Height) || (!this.bShowYYAxis))
                            continue;
                        grfB.DrawLine(aPen, xAxisLength, -y, xAxisLength + this.fAxisTickSize, -y);
                        if (y > yAxisLength)
                            grfB.DrawLine(aPen, xAxisLength, -y, xAxisLength, -yAxisLength);
                        if (this.bShowYYAxisTickLabels && (ticks.priority <= mTick))
                        {
                            RectangleF r = new RectangleF(x, -y - this.fntAxisTick.Height / 2, this.fYAxisTickWd, (float)this.fntAxisTick.Height);
                            grfB.DrawString(this.axis[2].GetUnLogValueString(ticks.scaledValue, this.sAxisTickFormat[2]), this.fntAxisTick, bAxis, r, rFormat);
                        }
                    }
                }

                // 180-degree rotation about the bottom of the yy axis. In this frame positive x
                // points left, back into the data area, so the yy label below uses negative x
                // offsets to land right of the axis.
                Matrix mtxNeg = new Matrix(-1, 0, 0, -1, 0, 0);
                mtxNeg.Translate(this.xSpare / 2 + this.extraLeftBorder + this.fYAxisWd + this.leftOverlayWidth + xAxisLength, this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - this.fLegendHt, MatrixOrder.Append);
                grfB.Transform = mtxNeg;
                if (this.bYYTickLabelVert) // Y-axis tick labels are vertical
                {
                    if (this.bShowYYAxis)
                        grfB.DrawLine(aPen, 0, 0, 0, yAxisLength);
                    x = this.fAxisTickSize;
                    int mTick = this.axis[2].MaximumTickPriority;
                    while (mTick > 0)
                    {
                        float lastTick = float.MinValue;
                        bool crowded = false;
                        for (i = 0; i < this.axis[2].Ticks; i++)
                        {
                            Axis.TickMark ticks = this.axis[2].GetTick(i);
                            y = this.axis[2].MapValue(ticks.scaledValue);
                            y = (float)Math.Round(y, 3);
                            if ((y > yAxisLength) || (ticks.priority > mTick))
                                continue;
                            pt.X = x;
                            pt.Y = y;
                            string tickStr = this.axis[2].GetUnLogValueString(ticks.scaledValue, this.sAxisTickFormat[2]);
                            SizeF strDim = grfB.MeasureString(tickStr, fntAxisTick);
                            if (lastTick > (pt.Y - strDim.Width / 2))
                            {
                                mTick--;
                                crowded = true;
                                break;
                            }
                            lastTick = (2 + pt.Y + strDim.Width / 2); // leave 2 pixel buffer between tick labels

                        }
                        if (!crowded)
                            break;
                    }
                    for (i = 0; i < this.axis[2].Ticks; i++)
                    {
                        Axis.TickMark ticks = this.axis[2].GetTick(i);
                        y = this.axis[2].MapValue(ticks.scaledValue);
                        y = (float)Math.Round(y, 3);
                        if ((y > yAxisLength) || !this.bShowYYAxis)
                            continue;
                        grfB.DrawLine(aPen, 0, y, this.fAxisTickSize, y);
                        if (this.bShowYYAxisTickLabels && (ticks.priority <= mTick))
                        {
                            string tickStr = this.axis[1].GetUnLogValueString(ticks.scaledValue, this.sAxisTickFormat[2]);
                            SizeF strDim = grfB.MeasureString(tickStr, fntAxisTick);
                            pt.X = x;
                            pt.Y = y;
                            grfB.DrawString(tickStr, fntAxisTick, bAxis, pt, cFormat);
                        }
                    }
                }

                // draw yy (vertical alternate) axis label
                if (this.nYYAxisLabelLines > 0)
                {
                    // The label starts outermost, at negative x past the ticks, gap and tick
                    // labels. Each further line moves one label-font height back toward the axis.
                    // Lines are taken last-to-first, so the last stored line, carrying the prefix,
                    // is farthest out.
                    x = -this.fAxisTickSize - this.fAxisLabelGap;
                    if (this.bShowYYAxisTickLabels)
                        x = x - this.fYAxisTickWd;
                    y = yAxisLength / 2;
                    SizeF ctSize = grfB.MeasureString("X", fntAxisTick);
                    float clkMinW = 4 * ctSize.Width;
                    float clkMinH = 2 * ctSize.Height;
                    float clkMinL = x - this.fAxisTickSize - clkMinW;
                    for (int iLn = 0; iLn < this.nYYAxisLabelLines; iLn++)
                    {
                        pt.X = x;
                        pt.Y = y;
                        string str = string.Empty;
                        if (iLn == 0)
                            str = str + this.axis[2].GetAxisPrefix();
                        str = str + this.linesYYAxisLabel[(this.nYYAxisLabelLines - 1) - iLn];
                        if (iLn == (this.nYYAxisLabelLines - 1))
                            str = str + this.axis[2].GetAxisPostfix();
                        grfB.DrawString(str, fntAxisLabel, bAxis, pt, cFormat);
                        x = x + this.fntAxisLabel.Height;

                        // Min and max click targets for the yy axis are placed at the bottom and
                        // top of the axis in the rotated frame and converted to control
                        // coordinates before registration.
                        if (this.axis[2].AllowClickLimits)
                        {
                            // draw invisible click target
                            float clkMinT = -clkMinH / 2;
                            float clkMaxT = yAxisLength - clkMinH / 2;
                            RectangleF loc = new RectangleF(clkMinL, clkMinT, clkMinW, clkMinH);
                            RectangleF maxloc = new RectangleF(clkMinL, clkMaxT, clkMinW, clkMinH);
                            loc = DrawingMath.TransformRectangle(loc, true, mtxNeg.OffsetX, mtxNeg.OffsetY);
                            this.axis[2].SetMinClickArea(loc, 0);
                            maxloc = DrawingMath.TransformRectangle(maxloc, true, mtxNeg.OffsetX, mtxNeg.OffsetY);
                            this.axis[2].SetMaxClickArea(maxloc, 0);
                        }
                    }
                }
                aPen.Dispose();
                bAxis.Dispose();
                rFormat.Dispose();
                cFormat.Dispose();
            }
            // Transforms are cleared before the areas are computed. activeArea covers the control
            // less spare margins, overlay panes and cursor info. dataArea starts right of the y
            // frame and below the cursor info and border gap. Its width also excludes both
            // vertical frames and one border gap, matching the w used for the x axis mapping in
            // RecalcLayout.
            grfB.ResetTransform();

            // set the active area rectangle
            this.activeArea = new RectangleF(this.xSpare / 2 + this.leftOverlayWidth,
                this.ySpare / 2 + this.fCursInfoHt, this.Size.Width - this.xSpare - this.leftOverlayWidth - this.rightOverlayWidth - this.fCursInfoWd,
                this.Size.Height - this.ySpare - this.fCursInfoHt);

            // set the data area rectangle
            this.dataArea = new RectangleF(this.xSpare / 2 + this.extraLeftBorder + this.fYAxisWd + this.leftOverlayWidth,
                this.ySpare / 2 + this.extraTopBorder + this.borderGap + this.fCursInfoHt,
                this.Size.Width - this.xSpare - this.extraLeftBorder - this.extraRightBorder - this.fYAxisWd - this.borderGap - this.fCursInfoWd
                - this.fYYAxisWd - this.leftOverlayWidth - this.rightOverlayWidth,
                this.Size.Height - this.ySpare - this.extraTopBorder - this.extraBottomBorder - this.borderGap
                - this.fXAxisHt - this.fLegendHt - this.fCursInfoHt);

            // set the cursor display region
            this.cursorArea = this.dataArea;
            // The cursor area is the data area grown by the cursor flag size on each side, so
            // flags at the edge of the data area stay inside the cursor clip.
            this.cursorArea.Inflate(this._curFlagSize, this._curFlagSize);

            // Background bands are painted last in the background, over the axes' grid and under
            // the data drawn later. Band ends are converted with AxisWorldToScreen against data
            // set 0, and the band zone is the data area inset by one pixel.
            if (this.bkgBandList.Count > 0)
            {
                RectangleF zone = this.dataArea;
                zone.Inflate(-1, -1);
                foreach (BackgroundBand bkgBand in this.bkgBandList)
                {
                    Brush bkgBrush = new SolidBrush(bkgBand.BandColor);
                    float startCoord = this.AxisWorldToScreen(bkgBand.Axis, 0, bkgBand.StartCoordinate);
                    float endCoord = this.AxisWorldToScreen(bkgBand.Axis, 0, bkgBand.EndCoordinate);
                    if (bkgBand.Axis == PlotAxis.X)
                    {
                        // X bands span the full zone height. With Stripe set, the band repeats
                        // every two band widths until it passes the right edge; for example, a
                        // band from 100 to 120 pixels repeats at 140, 180 and so on.
                        float left = Math.Min(startCoord, endCoord);
                        float width = Math.Max(startCoord, endCoord) - left;
                        do
                        {
                            RectangleF band = new RectangleF(left, zone.Top, width, zone.Height);
                            grfB.FillRectangle(bkgBrush, band);
                            left += 2 * width;
                        } while (bkgBand.Stripe && left < this.dataArea.Right);
                    }
                    else if (bkgBand.Axis == PlotAxis.Y)
                    {
                        // Y bands span the full zone width. Screen y grows downward, so striping
                        // repeats upward by subtracting two band heights until the band lies
                        // wholly above the data area top.
                        float top = Math.Min(startCoord, endCoord);
                        float bottom = Math.Max(startCoord, endCoord);
                        float height = bottom - top;
                        do
                        {
                            RectangleF band = new RectangleF(zone.Left, top, zone.Width, height);
                            grfB.FillRectangle(bkgBrush, band);
                            top -= 2 * height;
                            bottom -= 2 * height;
                        } while (bkgBand.Stripe && top + height > this.dataArea.Top);
                    }
                    else
                        throw new Exception("Invalid axis type specified in BackgroundBand object: '" + bkgBand.Name + "'");
                    bkgBrush.Dispose();
                }
            }
        }

        ///<summary>Plot the model</summary>
        ///<param name="grf">The graphics onto which the plot body should be drawn</param>
        protected virtual void RenderForeground(Graphics grf)
        {
            // Draws the data traces into the offscreen layer: with at least one data set, the clip
            // is narrowed to the data area, the point list is rebuilt from the current axis
            // mappings, and then the points are drawn.
            grf.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
            grf.SmoothingMode = DrawingTools.GraphicsSmoothingMode;


            if (this.dataSetList.Count > 0)     // skip data points and horiz/vert lines
            {
                grf.SetClip(this.dataArea, System.Drawing.Drawing2D.CombineMode.Intersect);
                this.BuildPointsList();
                DrawPoints(grf);
            }
        }

        ///<summary>Draw a tach marker for a data set</summary>
        ///<param name="grf">The graphics surface onto which the tach should be drawn</param>
        ///<param name="tPen">The pen to be used to draw the tach marker</param>
        ///<param name="iSet">The index of the data set to which the tach applies</param>
        ///<param name="o">The coordinates of the tach point being drawn</param>
        protected override void DrawTachMarker(Graphics grf, Pen tPen, int iSet, object[] o)
        {
            // A tach marker is a vertical line spanning the whole data area height at the screen x
            // of the given point.
            PointF pt = WorldToScreen(iSet, o[0], o[1], o[2]);
            grf.DrawLine(tPen, pt.X, this.dataArea.Bottom, pt.X, this.dataArea.Top);
        }

        ///<summary>Plot the entire plot image (background, data, cursors, etc.)</summary>
        ///<param name="grf">The graphics surface onto which the plot should be drawn</param>
        protected override void RenderPlotImage(Graphics grf)
        {
            // Renders a complete image in one pass, without the cached bitmaps DoPaint uses:
            // background, data, overlays clipped to the data area, then cursors clipped to
            // cursorArea.
            RenderBackground(grf);
            RenderForeground(grf);
            grf.SetClip(this.dataArea, System.Drawing.Drawing2D.CombineMode.Intersect);
            this.DrawActiveOverlays(grf);
            grf.SetClip(this.cursorArea, CombineMode.Replace);
            if (this.modeCursors != PlotCursorMode.Off)
                this.DrawCursors(grf);
        }

        ///<summary>
        ///Initialize the graphic underlay for export
        ///</summary>
        ///<param name="hasTracker">True if we need to draw a tracker</param>
        ///<param name="trkStartIdx">The starting index of the tracker, assuming that hasTracker is <see langword="true"/></param>
        ///<param name="trkEndIdx">the ending index of the tracker, assuming that hasTracker is <see langword="true"/></param>
        ///<seealso cref="GetExportPlotBitmap"/>
        public virtual void InitExportBitmap(bool hasTracker, int trkStartIdx = -1, int trkEndIdx = -1)
        {
            // Starting a new export discards the cached underlay, so the next GetExportPlotBitmap
            // call renders the plot as it is now. It also records whether a tracker is drawn and
            // over which data range.
            this._expDataBmp = null;
            this._hasTracker = hasTracker;
            this._trackerStartIdx = trkStartIdx;
            this._trackerEndIdx = trkEndIdx;
        }

        ///<summary>
        ///Draw the plot export image
        ///</summary>
        ///<remarks>
        ///Static, cached background underlay is drawn once; the tracker and cursors are drawn every frame.
        ///</remarks>
        ///<param name="idx">The index of the data to be drawn</param>
        ///<returns>A fresh bitmap appropriate for the current display flags</returns>
        public virtual Bitmap GetExportPlotBitmap(uint idx)
        {
            // Each call returns a new bitmap that the control keeps no reference to, so the caller
            // owns and disposes it. The static underlay is rendered once per InitExportBitmap;
            // each later frame copies it and adds the tracker for the given index and any active
            // cursors.
            Bitmap bmp;
            object[] oDsOne;
            int wIdx;

            if (_expDataBmp == null)
            {
                _expDataBmp = new Bitmap(this.Width, this.Height);
                using (Graphics grf = Graphics.FromImage(_expDataBmp))
                {
                    // copy current background
                    SolidBrush bgBrush = new SolidBrush(this.BackColor);
                    // The underlay is filled with BackColor first because the render methods draw
                    // onto the bitmap without clearing it.
                    grf.FillRectangle(bgBrush, new Rectangle(0, 0, Width, Height));
                    bgBrush.Dispose();

                    RenderBackground(grf);
                    RenderForeground(grf);
                    // RenderForeground leaves the clip set to the data area; resetting it lets the
                    // overlay panes outside the data area be drawn too.
                    grf.ResetClip();
                    RenderOverlayPanes(grf);
                }
            }

            // copy static underlay
            bmp = new Bitmap(this.Width, this.Height);
            using (Graphics grf = Graphics.FromImage(bmp))
            {

                grf.DrawImage(_expDataBmp, 0, 0);

                // draw tracker if we have one
                if (_hasTracker)
                {
                    // we assume that idx can be transformed to an actual index
                    wIdx = (int)idx;
                    // With both range ends set, the frame index is turned into an offset within
                    // the range: start 100 and end 200 map index 150 to data point 50, while 250
                    // gives -1 and no tracker is drawn. If either end is negative, the index is
                    // used as is.
                    if ((_trackerStartIdx >= 0) && (_trackerEndIdx >= 0))
                    {
                        // tracker is limited to a range; calc data index offset
                        if ((wIdx >= _trackerStartIdx) && (wIdx <= _trackerEndIdx))
                        {
                            wIdx -= _trackerStartIdx;
                        }
                        else
                        {
                            wIdx = -1;  // not in range
                        }
                    }

                    if (wIdx >= 0)
                    {
                        // restrict drawing to axis area
                        grf.SetClip(dataArea);

                        // get display data values for test trace
                        oDsOne = this.GetData(0).GetPoint(wIdx);

                        // The tracker follows data set 0. A null point draws no tracker; otherwise
                        // x and y are unscaled by the x and y axes and written back into the point
                        // array before drawing.
                        if (oDsOne != null)
                        {
                            // unscale values for overlay drawing
                            object oVal = this.XAxis.UnscaleValue(oDsOne[0]);
                            object yVal = this.YAxis.UnscaleValue(oDsOne[1]);

                            oDsOne[0] = oVal;
                            oDsOne[1] = yVal;

                            // The overlay named "tracker" decides the style. A MarkerOverlay draws
                            // a vertical marker at the point's x only; otherwise a
                            // CrosshairOverlay draws a crosshair at x and y; any other type draws
                            // nothing.
                            MarkerOverlay aTrack = this.GetActiveOverlay("tracker") as MarkerOverlay;
                            if ((aTrack != null) && (aTrack is MarkerOverlay))
                            {
                                // draw Tracker marker
                                this.DrawXAxisMarkerOverlayAt(grf, (MarkerOverlay)aTrack, new object[] { oDsOne[0] });
                            }
                            else
                            {
                                // check for Crosshair
                                CrosshairOverlay xhTrack = this.GetActiveOverlay("tracker") as CrosshairOverlay;
                                if ((xhTrack != null) && (xhTrack is CrosshairOverlay))
                                {
                                    // draw Crosshair marker
                                    this.DrawCrosshairOverlayAt(grf, (CrosshairOverlay)xhTrack, oDsOne);
                                }
                            }
                        }
                    }
                }

                // draw cursors if active
                if (this.modeCursors != PlotCursorMode.Off)
                {
                    // Cursors are drawn on every frame, clipped to the cursor area, so their
                    // current positions show in each export.
                    grf.SetClip(cursorArea);
                    DrawCursors(grf);
                }
            }

            return bmp;
        }
        #endregion

        #region Coordinate Translation Methods
        ///<summary>
        ///Get the screen coordinates of the origin of the specified data set
        ///</summary>
        ///<param name="iSet">The data set number</param>
        ///<returns>(0,0)) point</returns>
        protected override PointF Origin(int iSet)
        {
            // The origin is the screen position of world (0, 0) for that data set; WorldToScreen
            // picks the vertical axis from the set's AlternateAxis flag.
            PointF pt = WorldToScreen(iSet, 0d, 0d, 0d);
            return (pt);
        }

        ///<summary>Convert a data item to screen coordinates</summary>
        ///<param name="iSet">The data set number</param>
        ///<param name="o1">The x coordinate of the item</param>
        ///<param name="o2">The y coordinate of the item</param>
        ///<param name="o3">The y coordinate of the item</param>
        ///<returns>Pixel coordinates of the specified point</returns>
        protected override PointF WorldToScreen(int iSet, object o1, object o2, object o3)
        {
            // x is mapped on the x axis, and y on the y axis, or on the yy axis when the data set
            // is flagged AlternateAxis; o3 does not affect the result. Then the pixel offsets are
            // applied. For example, an x map of 120 with a 50-pixel y frame gives 170, and with
            // height 400, x frame 40, legend 20 and a y map of 100, the screen y is 400 - 40 - 20
            // - 100 = 240.
            float x = this.axis[0].MapValue(o1);
            int AA = (this.dataSetList[iSet].data.AlternateAxis == false) ? 1 : 2;
            float y = this.axis[AA].MapValue(o2);
            x += this.xSpare / 2 + this.extraLeftBorder + this.fYAxisWd + leftOverlayWidth;
            y = this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - fLegendHt - y;
            PointF pt = new PointF(x, y);
            return (pt);
        }

        ///<summary>
        ///Convert a world coordinate value to an approximate
        ///screen coordinate along an individual axis
        ///</summary>
        ///<status>Partially implemented</status>
        ///<param name="ax">The axis (X, Y, etc) being addressed</param>
        ///<param name="iSet">The data set the value is being converted relative to</param>
        ///<param name="o">The scaled value being converted to screen coordinates</param>
        ///<returns></returns>
        public override float AxisScaleWorldToScreen(PlotAxis ax, int iSet, object o)
        {
            // Converts an unscaled value to a screen coordinate along one axis. With no data sets
            // the answer is 0. Otherwise the set index is checked and the set's RPM is read,
            // because a frequency x axis scales values relative to that RPM; other axes scale with
            // their own ScaleValue before mapping.
            if (dataSetList.Count == 0)
            {
                return 0f;
            }

            if ((iSet < 0) || (iSet > dataSetList.Count))
            {
                throw new ArgumentException("Invalid data set index specified.");
            }

            // calc RPM first
            double dRpm = dataSetList[iSet].data.RPM;

            // look first for a special case of an axis with a frequency fundamental
            FrequencyAxis aF = null;
            // X uses slot 0, Y slot 1 and YY slot 2 of the axis array; any other axis value
            // throws.
            switch (ax)
            {
                case PlotAxis.X:    // X axis
                    aF = this.axis[0] as FrequencyAxis;
                    if (aF != null)
                    {
                        o = aF.ScaleValue(DrawingMath.ToDouble(o), dRpm);
                    }
                    else
                    {
                        o = axis[0].ScaleValue(o);
                    }
                    return (axis[0].MapValue(o) +
                        this.xSpare / 2 + this.extraLeftBorder + this.fYAxisWd + leftOverlayWidth);
                case PlotAxis.Y:    // Y axis
                    o = axis[1].ScaleValue(o);
                    // Vertical results are flipped: the mapped distance above the x axis is
                    // subtracted from the bottom of the data area.
                    return (this.Size.Height - this.fXAxisHt - this.fLegendHt - this.ySpare / 2 - this.extraBottomBorder - axis[1].MapValue(o));
                case PlotAxis.YY:   // YY axis
                    o = axis[2].ScaleValue(o);
                    return (this.Size.Height - this.fXAxisHt - this.fLegendHt - this.ySpare / 2 - this.extraBottomBorder - axis[2].MapValue(o));
                default:
                    throw new ArgumentException("Invalid plot axis specified.", "ax");
            }
        }

        ///<summary>
        ///Convert an unscaled world coordinate value to an approximate
        ///screen coordinate along an individual axis
        ///</summary>
        ///<status>Partially implemented</status>
        ///<param name="ax">The axis (X, Y, etc) being addressed</param>
        ///<param name="iSet">The data set the value is being converted relative to</param>
        ///<param name="o">The unscaled value being converted to screen coordinates</param>
        ///<returns></returns>
        public override float AxisWorldToScreen(PlotAxis ax, int iSet, object o)
        {
            // Uses the same layout offsets as AxisScaleWorldToScreen but maps the value as given,
            // without scaling; the data set index plays no part.
            switch (ax)
            {
                case PlotAxis.X:    // X axis
                    return (axis[0].MapValue(o) +
                        this.xSpare / 2 + this.extraLeftBorder + this.fYAxisWd + leftOverlayWidth);
                case PlotAxis.Y:    // Y axis
                    return (this.Size.Height - this.fXAxisHt - this.fLegendHt - this.extraBottomBorder - this.ySpare / 2 - axis[1].MapValue(o));
                case PlotAxis.YY:   // YY axis
                    return (this.Size.Height - this.fXAxisHt - this.fLegendHt - this.extraBottomBorder - this.ySpare / 2 - axis[2].MapValue(o));
                default:
                    throw new ArgumentException("Invalid plot axis specified.", "ax");
            }
        }

        ///<summary>
        ///Convert from screen coordinates to the world coordinate system
        ///</summary>
        ///<status>Implemented</status>
        ///<param name="iSet">The data set to which the coordinates will be related</param>
        ///<param name="p">The screen coordinate</param>
        ///<param name="o1">The x-axis world coordinate </param>
        ///<param name="o2">The y-axis world coordinate </param>
        ///<param name="o3">The yy-axis world coordinate </param>
        protected override void ScreenToWorld(int iSet, PointF p, out object o1, out object o2, out object o3)
        {
            // Inverse of WorldToScreen: the layout offsets are removed and the remaining pixel
            // distances converted by each axis. o2 and o3 both come from the same screen row, once
            // through the y axis and once through the yy axis, which lets DoAreaZoom read each
            // vertical axis separately.
            o1 = axis[0].ScreenToWorld(p.X - this.xSpare / 2 - this.extraLeftBorder - this.fYAxisWd - leftOverlayWidth);
            o2 = axis[1].ScreenToWorld(this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - fLegendHt - p.Y);
            o3 = axis[2].ScreenToWorld(this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - fLegendHt - p.Y);
        }

        ///<summary>
        ///Convert a coordinate from screen to
        ///the scaled (display) world coordinate system, along an individual axis
        ///</summary>
        ///<status>Implemented</status>
        ///<param name="ax">The axis (X, Y, etc) being addressed</param>
        ///<param name="iSet">The data set index</param>
        ///<param name="f">The pixel position</param>
        ///<returns></returns>
        public override object AxisScreenToWorld(PlotAxis ax, int iSet, float f)
        {
            // Single-axis screen-to-world conversion using the same offsets as ScreenToWorld; the
            // result stays in the axis's scaled display units.
            switch (ax)
            {
                case PlotAxis.X:    // X axis
                    return (axis[0].ScreenToWorld(f - this.fYAxisWd - leftOverlayWidth - this.extraLeftBorder - this.xSpare / 2));
                case PlotAxis.Y:    // Y axis
                    return (axis[1].ScreenToWorld(this.Size.Height - this.fXAxisHt - this.fLegendHt - this.extraBottomBorder - this.ySpare / 2 - f));
                case PlotAxis.YY:   // YY axis
                    return (axis[2].ScreenToWorld(this.Size.Height - this.fXAxisHt - this.fLegendHt - this.extraBottomBorder - this.ySpare / 2 - f));
                default:
                    throw new ArgumentException("Invalid plot axis specified.", "ax");
            }
        }

        ///<summary>
        ///Convert a coordinate from screen to
        ///the scaled (display) world coordinate system, along an individual axis
        ///</summary>
        ///<remarks>
        ///Strongly related to AxisScreenToWorld, which it calls after doing our unscaleing based on the axis fundamental (if available); if the
        ///axis in question is defined as a time, we defer to AxisScreenToWorld normally
        ///
        ///NOTE: unscaling should be preferred in general operation for frequency axes, as scaled world positions can be misleading;
        ///TimeAxis type need not provide any scaling or unscaling transforms
        ///</remarks>
        ///<status>Implemented</status>
        ///<param name="ax">The axis (X, Y, etc) being addressed</param>
        ///<param name="iSet">The data set index</param>
        ///<param name="f">The pixel position</param>
        ///<returns></returns>
        public override object AxisUnscaleScreenToWorld(PlotAxis ax, int iSet, float f)
        {
            // Converts a pixel to an unscaled value: first to the scaled display value through the
            // axis, then back through UnscaleValue. A frequency x axis unscales relative to the
            // data set's RPM, so the set index must select an existing set.
            if ((iSet < 0) || (iSet > dataSetList.Count))
            {
                throw new ArgumentException("Invalid data set index specified.");
            }

            // calc RPM first
            double dRpm = dataSetList[iSet].data.RPM;

            FrequencyAxis aF = null;
            object o = null;
            switch (ax)
            {
                case PlotAxis.X:    // X axis
                    o = axis[0].ScreenToWorld(f - this.fYAxisWd - leftOverlayWidth - this.extraLeftBorder - this.xSpare / 2);
                    aF = this.axis[0] as FrequencyAxis;
                    if (aF != null)
                    {
                        return aF.UnscaleValue(DrawingMath.ToDouble(o), dRpm);
                    }
                    return (axis[0].UnscaleValue(o));
                case PlotAxis.Y:    // Y axis
                    o = axis[1].ScreenToWorld(this.Size.Height - this.fXAxisHt - this.fLegendHt - this.extraBottomBorder - this.ySpare / 2 - f);
                    return (axis[1].UnscaleValue(o));
                case PlotAxis.YY:   // YY axis
                    o = axis[2].ScreenToWorld(this.Size.Height - this.fXAxisHt - this.fLegendHt - this.extraBottomBorder - this.ySpare / 2 - f);
                    return (axis[2].UnscaleValue(o));
                default:
                    throw new ArgumentException("Invalid plot axis specified.", "ax");
            }
        }
        #endregion

        #region Cursor Methods
        ///<summary>Draw the cursors</summary>
        ///<param name="grf">The graphics surface onto which the cursor should be drawn</param>
        protected override void DrawCursors(Graphics grf)
        {
            // Draws the control's own cursor list in the current cursor mode; RenderCursors does
            // the work.
            this.RenderCursors(grf, this.cursorsList, this.modeCursors);
        }

        ///<summary>Draw the cursors for a specified plot rendering</summary>
        ///<param name="grf">The graphics surface onto which the cursor should be drawn</param>
        ///<param name="list">The list of cursors to be drawn</param>
        ///<param name="mode">The cusor mode used to draw the cursors</param>
        protected virtual void RenderCursors(Graphics grf, ArrayList list, PlotCursorMode mode)
        {
            // Nothing is drawn with cursors off or an empty list. The cursor line length is
            // cursorLineLength times twice the data area height: for example, 0.25 with a
            // 300-pixel data area gives 150 pixels, which DrawCursor splits into 75 above and 75
            // below the flag.
            if ((mode == PlotCursorMode.Off) || (list.Count <= 0))
                return;

            Cursor cur;
            float cW = this.CursorFlagSize;      // cursor flag width
            float cWd2 = cW / 2;                    // half cursor flag width
            float cH = 2 * this.cursorLineLength * this.dataArea.Height;
            PlotCursorFlagType fType = this.actCursorFlag;
            PlotCursorFlagType fType2 = this.refCursorFlag;
            PlotCursorFlagType fType3 = this.harmCursorFlag;
            PlotCursorFlagType fType4 = this.sideCursorFlag;
            PlotCursorFlagLocation fLoc = this.cursorFlagLocation;
            bool bCur = this.harmUseRefCursor;
            RectangleF cRect = RectangleF.Empty;
            PointF sPt = new PointF();
            object[] data = new object[3];
            object[] dataRef = new object[3];
            // Single and differential modes draw each cursor independently, with reference cursors
            // using the reference flag style. Each one is clipped to its own data set's data area
            // grown by the flag width.
            if ((mode == PlotCursorMode.Single) || (mode == PlotCursorMode.Differential))
            {
                Pen pen = new Pen(colCursor, _lineWidthCursor);
                Cursor lastCur = null;
                for (int i = 0; i < list.Count; i++)
                {
                    lastCur = (Cursor)list[i];
                    int ind;
                    lastCur.GetValues(out ind, out data[0], out data[1], out data[2]);
                    PlotCursorFlagType fT = (lastCur.Reference == null) ? fType : fType2;
                    cRect = this.GetDataArea(ind);
                    cRect.Inflate(cW, cW);
                    grf.SetClip(cRect, System.Drawing.Drawing2D.CombineMode.Replace);
                    this.DrawCursor(grf, pen, data, ind, fT, fLoc, cH, ref lastCur);
                }
                pen.Dispose();
                // The clip is restored to the cursor area for any drawing that follows.
                grf.SetClip(this.cursorArea, CombineMode.Replace);
            }
            else
            {
                // Harmonic and sideband modes use one main cursor (no Reference) and one reference
                // cursor; if the list holds several of a kind, the last one wins. Click bounds are
                // cleared here and rebuilt only for cursors actually drawn.
                Cursor cur1 = null, cur2 = null;
                int ind1 = 0, ind2 = 0;
                DataSet dSet1 = null, dSet2 = null;
                for (int i = 0; i < list.Count; i++)
                {
                    cur = (Cursor)list[i];
                    if (cur.Reference == null)
                    {
                        cur1 = cur;
                        cur.GetValues(out ind1, out data[0], out data[1], out data[2]);
                        cur.Bounds = null;
                        dSet1 = (DataSet)this.dataSetList[ind1];
                    }
                    else
                    {
                        cur2 = cur;
                        cur.GetValues(out ind2, out dataRef[0], out dataRef[1], out dataRef[2]);
                        cur.Bounds = null;
                        dSet2 = (DataSet)this.dataSetList[ind2];
                    }
                }

                if ((mode == PlotCursorMode.Sideband) || (mode == PlotCursorMode.Harmonic))
                {
                    // Both cursors must sit on the same trace. When they do not, the mismatch is
                    // logged and the reference is treated as lying on the main cursor's data set.
                    if ((cur1 != null) && (cur2 != null) && (ind1 != ind2))
                    {
                        Log("QuavirexPlotXYY.RenderCursors:  Sideband (or harmonic useRef) cursor mode with mismatched traces");
                        ind2 = ind1;
                        dSet2 = dSet1;
                    }
                }

                object[] coord = new object[3];
                // Clipping uses the main cursor's data set area, grown by the flag width.
                cRect = this.GetDataArea(ind1);
                cRect.Inflate(cW, cW);
                grf.SetClip(cRect, System.Drawing.Drawing2D.CombineMode.Replace);

                // Harmonic cursors mark repeated spacings along x. The settings are copied into
                // locals: maximum count, per-cursor height factor, minimum height, and whether
                // cursors follow the data amplitude.
                if ((mode == PlotCursorMode.Harmonic) && (cur1 != null))  // harmonic cursors
                {
                    Pen pen = new Pen(colHarmCursor, _lineWidthCursor);
                    object period = harmCurPeriod;
                    int maxCur = harmCurCount;
                    float hStep = harmCurStepHt;
                    float minHt = harmCurMinHt;
                    bool datTrk = harmCurTrackData;
                    float ht = cH;
                    int iHci = 0;
                    if (cur2 != null)
                    {
                        // draw reference cursor first at index, e.g. time location 1/Rev
                        sPt = this.WorldToScreen(ind2, dataRef[this.axisDataIndex[0]], dataRef[this.axisDataIndex[1]], dataRef[this.axisDataIndex[2]]);
                        // The reference cursor is drawn first. With data tracking it is placed on
                        // the trace like a normal cursor. Otherwise a flag sits at the data area
                        // bottom, a line of height ht rises from just above it, and a click
                        // rectangle of that height, cut to the data area, becomes its bounds.
                        if (datTrk)
                        {
                            this.DrawCursor(grf, pen, dataRef, ind2, fType2, fLoc, ht, ref cur2);
                        }
                        else
                        {
                            if (this.refCursorFlag != PlotCursorFlagType.None)
                                this.DrawCursorFlag(grf, pen, sPt.X, this.dataArea.Bottom - cWd2, fType2, cW);
                            grf.DrawLine(pen, sPt.X, this.dataArea.Bottom - cW - this.sepSz, sPt.X, this.dataArea.Bottom - cW - this.sepSz - ht);
                            RectangleF tRect = new RectangleF(sPt.X - cWd2, this.dataArea.Bottom - ht, cW, ht);   // target for clicks
                            tRect.Intersect(this.dataArea);
                            cur2.Bounds = new Region(tRect);
                        }
                    }

                    // draw first cursor at index
                    sPt = this.WorldToScreen(ind1, data[this.axisDataIndex[0]], data[this.axisDataIndex[1]], data[this.axisDataIndex[2]]);
                    if (datTrk)
                    {
                        this.DrawCursor(grf, pen, data, ind1, fType, fLoc, ht, ref cur1);
                    }
                    else
                    {
                        if (this.actCursorFlag != PlotCursorFlagType.None)
                            this.DrawCursorFlag(grf, pen, sPt.X, this.dataArea.Bottom - cWd2, fType, cW);
                        grf.DrawLine(pen, sPt.X, this.dataArea.Bottom - cW - this.sepSz, sPt.X, this.dataArea.Bottom - cW - this.sepSz - ht);
                        RectangleF tRect = new RectangleF(sPt.X - cWd2, this.dataArea.Bottom - ht, cW, ht);   // target for clicks
                        tRect.Intersect(this.dataArea);
                        cur1.Bounds = new Region(tRect);
                    }

                    // Absolute harmonics are drawn only when the x axis is exactly a
                    // FrequencyAxis, tested by type name, so a subclass takes the other branch.
                    // The step is the main cursor's x from GetDifference against null, brought
                    // into unscaled units, and each pass adds it once more to the running value.
                    if (((Axis)this.axis[0]).GetType().FullName == typeof(FrequencyAxis).FullName)
                    {
                        // draw remaining cursors, assume uniform (relative) spacing for now
                        object dVnCur = this.axis[0].GetDifference(data[this.axisDataIndex[0]], null);     // calc cursor delta in values
                        object dVnTrn = data[this.axisDataIndex[0]];
                        dVnCur = dSet1.data.UntransformValue(axisDataIndex[0], dVnCur);
                        object dVnAbs = dSet1.data.UntransformValue(axisDataIndex[0], dVnTrn);
                        while (sPt.X <= this.dataArea.Right)
                        {
                            float x = sPt.X;
                            dVnAbs = this.axis[this.axisDataIndex[0]].AdjustValue(dVnAbs, dVnCur, true);
                            dVnTrn = dSet1.data.TransformValue(axisDataIndex[0], dVnAbs);
                            sPt.X = this.AxisScaleWorldToScreen(PlotAxis.X, ind1, dVnAbs);
                            // The loop stops when a step no longer moves the screen x, which would
                            // otherwise repeat forever, or when maxCur - 1 harmonics are drawn. So
                            // maxCur counts the main cursor too: with maxCur 3, the main cursor
                            // plus two harmonics appear.
                            if ((x == sPt.X) || ((maxCur > 0) && (iHci >= (maxCur - 1))))
                                break;  // transformation generator stalled out, or all cursors drawn

                            // Each harmonic is hStep times the height of the previous one; for
                            // example, 150 with hStep 0.8 gives 120, then 96, then 76.8.
                            ht = hStep * ht;   // harmonic cursor height step
                            if (datTrk)
                            {
                                // track amplitude of the harmonic with time
                                coord[0] = dVnTrn;
                                // With data tracking, the harmonic is placed at the trace
                                // amplitude interpolated at that x and scaled by the y axis; where
                                // the trace has no value there, no cursor is drawn at that step.
                                coord[1] = this.GetAmplitudeAt(ind1, dVnAbs);
                                if (coord[1] != null)
                                {
                                    coord[1] = this.axis[this.axisDataIndex[1]].ScaleValue(coord[1]);
                                    this.DrawCursor(grf, pen, coord, ind1, fType3, fLoc, ht);
                                }
                            }
                            else
                            {
                                if (fType3 != PlotCursorFlagType.None)
                                    this.DrawCursorFlag(grf, pen, sPt.X, this.dataArea.Bottom - cWd2, fType3, cW);
                                grf.DrawLine(pen, sPt.X, this.dataArea.Bottom - cW - this.sepSz, sPt.X, this.dataArea.Bottom - cW - this.sepSz - ht);
                            }
                            iHci++;
                        }
                    }
                    else if (((bCur == true) && (cur2 != null)) || (period != null))
                    {
                        // This branch runs when harmUseRefCursor is set and a reference exists, or
                        // when harmCurPeriod gives a fixed spacing. pt1 starts 10 pixels left of
                        // the data area, so with no reference no harmonic can fall within a pixel
                        // of it.
                        object dVnCur = null;
                        PointF pt1 = new PointF(this.dataArea.Left - 10, this.dataArea.Bottom - 10);
                        if (cur2 != null) // compute relative harmonic positions to draw relative harmonic cursors
                        {
                            pt1 = this.WorldToScreen(ind2, dataRef[this.axisDataIndex[0]], dataRef[this.axisDataIndex[1]], dataRef[this.axisDataIndex[2]]);
                            // Without harmUseRefCursor, the reference cursor is still drawn at its
                            // own place, but the spacing comes from the period.
                            if (bCur == false)
                            {
                                if (datTrk)
                                {
                                    // draw reference cursor
                                    this.DrawCursor(grf, pen, dataRef, ind2, fType2, fLoc, ht, ref cur2);
                                }
                                else
                                {
                                    if (this.refCursorFlag != PlotCursorFlagType.None)
                                        this.DrawCursorFlag(grf, pen, pt1.X, this.dataArea.Bottom - cWd2, fType2, cW);
                                    grf.DrawLine(pen, pt1.X, this.dataArea.Bottom - cW - this.sepSz, pt1.X, this.dataArea.Bottom - cW - this.sepSz - ht);
                                    RectangleF tRect = new RectangleF(pt1.X - cWd2, this.dataArea.Bottom - ht, cW, ht);   // target for clicks
                                    tRect.Intersect(this.dataArea);
                                    cur2.Bounds = new Region(tRect);
                                }
                            }
                        } // end if cur2 != null
                        // The spacing is main minus reference x in unscaled units when the
                        // reference drives it, otherwise the fixed period.
                        if ((bCur == true) && (cur2 != null))
                        {
                            pt1 = this.WorldToScreen(ind2, dataRef[this.axisDataIndex[0]], dataRef[this.axisDataIndex[1]], dataRef[this.axisDataIndex[2]]);
                            dVnCur = this.axis[0].GetDifference(data[this.axisDataIndex[0]], dataRef[this.axisDataIndex[0]]);     // calc x pixel width in values
                            dVnCur = dSet1.data.UntransformValue(axisDataIndex[0], dVnCur);
                        }
                        else
                        {
                            dVnCur = period;
                        }
                        // The main cursor point and height are saved so the rightward sweep below
                        // can restart from them.
                        PointF sPtCur = sPt;      // collect main cursor point
                        float htCur = ht;
                        object dVnTrn = data[this.axisDataIndex[0]];        // calc absolute x width of plot in values
                        object dVnAbs = dSet1.data.UntransformValue(axisDataIndex[0], dVnTrn);
                        // Leftward sweep: each pass subtracts the spacing and converts to screen
                        // x. It stops past the left edge, after maxCur harmonics, when the height
                        // drops under minHt with no harmonic flag, or when x stops moving. A
                        // harmonic within one pixel of the reference is drawn as the reference
                        // itself, at full height with its flag and click bounds.
                        while (sPt.X >= this.dataArea.Left) // draw towards dataset start
                        {
                            float x = sPt.X;    // cache x-coord to detect stall
                            dVnAbs = this.axis[this.axisDataIndex[0]].AdjustValue(dVnAbs, dVnCur, false);
                            dVnTrn = dSet1.data.TransformValue(axisDataIndex[0], dVnAbs);
                            sPt.X = this.AxisScaleWorldToScreen(PlotAxis.X, ind1, dVnAbs);
                            if (sPt.X < this.dataArea.Left)
                                break;  // limit number of calcs outside of plot area

                            if ((maxCur > 0) && (iHci >= maxCur))
                                break;
                            ht = hStep * ht;   // harmonic cursor height step
                            if ((fType3 == PlotCursorFlagType.None) && (ht < minHt))
                                break;
                            if (datTrk)
                            {
                                coord[0] = dVnTrn;
                                coord[1] = this.GetAmplitudeAt(ind1, dVnAbs);
                                if (coord[1] != null)
                                {
                                    coord[1] = this.axis[this.axisDataIndex[1]].ScaleValue(coord[1]);
                                    if (Math.Abs(pt1.X - sPt.X) <= 1f)
                                    {
                                        this.DrawCursor(grf, pen, coord, ind1, fType2, fLoc, cH, ref cur2);
                                        // The count is lowered to cancel the increment below, so
                                        // the reference position does not count toward maxCur.
                                        iHci--;
                                    }
                                    else
                                    {
                                        this.DrawCursor(grf, pen, coord, ind1, fType3, fLoc, ht);
                                    }
                                }
                            }
                            else
                            {
                                if (Math.Abs(pt1.X - sPt.X) <= 1f)
                                {
                                    if (this.refCursorFlag != PlotCursorFlagType.None)
                                        this.DrawCursorFlag(grf, pen, sPt.X, this.dataArea.Bottom - cWd2, fType2, cW);
                                    grf.DrawLine(pen, sPt.X, this.dataArea.Bottom - cW - this.sepSz, sPt.X, this.dataArea.Bottom - cW - this.sepSz - cH);
                                    RectangleF tRect = new RectangleF(sPt.X - cWd2, this.dataArea.Bottom - cH, cW, ht);   // target for clicks
                                    tRect.Intersect(this.dataArea);
                                    cur2.Bounds = new Region(tRect);
                                    iHci--;
                                }
                                else
                                {
                                    if (this.harmCursorFlag != PlotCursorFlagType.None)
                                        this.DrawCursorFlag(grf, pen, sPt.X, this.dataArea.Bottom - cWd2, fType3, cW);
                                    grf.DrawLine(pen, sPt.X, this.dataArea.Bottom - cW - this.sepSz, sPt.X, this.dataArea.Bottom - cW - this.sepSz - ht);
                                }
                            }

                            iHci++;
                            if (x == sPt.X)
                                break;  // transformation generator stalled out
                        }

                        // draw cursors toward datarea end
                        ht = htCur;
                        // The rightward sweep restarts from the main cursor with the original
                        // height and a fresh count, so maxCur applies to each side separately.
                        sPt = sPtCur;           // reset base cursor
                        iHci = 0;
                        dVnTrn = data[this.axisDataIndex[0]];        // calc absolute x loc in values
                        dVnAbs = dSet1.data.UntransformValue(axisDataIndex[0], dVnTrn);
                        // The rightward sweep mirrors the leftward one, adding the spacing and
                        // stopping past the right edge.
                        while (sPt.X <= this.dataArea.Right)
                        {
                            float x = sPt.X;    // cache x-coord to detect stall
                            dVnAbs = this.axis[this.axisDataIndex[0]].AdjustValue(dVnAbs, dVnCur, true);
                            dVnTrn = dSet1.data.TransformValue(axisDataIndex[0], dVnAbs);
                            sPt.X = this.AxisScaleWorldToScreen(PlotAxis.X, ind1, dVnAbs);
                            if (sPt.X > this.dataArea.Right)
                                break;  // limit number of calcs outside of plot area
                            if ((maxCur > 0) && (iHci >= maxCur))
                                break;
                            ht = hStep * ht;   // harmonic cursor height step
                            if ((fType3 == PlotCursorFlagType.None) && (ht < minHt))
                                break;
                            if (datTrk)
                            {
                                coord[0] = dVnTrn;
                                coord[1] = this.GetAmplitudeAt(ind1, dVnAbs);
                                if (coord[1] != null)
                                {
                                    coord[1] = this.axis[this.axisDataIndex[1]].ScaleValue(coord[1]);
                                    if (Math.Abs(pt1.X - sPt.X) <= 1f)
                                    {
                                        this.DrawCursor(grf, pen, coord, ind1, fType2, fLoc, cH, ref cur2);
                                        iHci--;
                                    }
                                    else
                                    {
                                        this.DrawCursor(grf, pen, coord, ind1, fType3, fLoc, ht);
                                    }
                                }
                            }
                            else
                            {
                                if (Math.Abs(pt1.X - sPt.X) <= 1f)
                                {
                                    if (this.refCursorFlag != PlotCursorFlagType.None)
                                        this.DrawCursorFlag(grf, pen, sPt.X, this.dataArea.Bottom - cWd2, fType2, cW);
                                    grf.DrawLine(pen, sPt.X, this.dataArea.Bottom - cW - this.sepSz, sPt.X, this.dataArea.Bottom - cW - this.sepSz - cH);
                                    RectangleF tRect = new RectangleF(sPt.X - cWd2, this.dataArea.Bottom - cH, cW, ht);   // target for clicks
                                    tRect.Intersect(this.dataArea);
                                    cur2.Bounds = new Region(tRect);
                                    iHci--;
                                }
                                else
                                {
                                    if (this.harmCursorFlag != PlotCursorFlagType.None)
                                        this.DrawCursorFlag(grf, pen, sPt.X, this.dataArea.Bottom - cWd2, fType3, cW);
                                    grf.DrawLine(pen, sPt.X, this.dataArea.Bottom - cW - this.sepSz, sPt.X, this.dataArea.Bottom - cW - this.sepSz - ht);
                                }
                            }
                            iHci++;
                            if (x == sPt.X)
                                break;  // transformation generator stalled out
                        }
                    } // end bCur && cur2 || period != null)
                    pen.Dispose();
                }

                // Sideband cursors mark equal spacings on both sides of a centre. They need an x
                // axis that is exactly a FrequencyAxis; otherwise a message is drawn in the middle
                // of the data area, the clip is restored, and drawing stops.
                if ((mode == PlotCursorMode.Sideband) && (cur1 != null))  // sideband cursors
                {
                    Pen pen = new Pen(colSideCursor, _lineWidthCursor);
                    int maxCur = sideCurCount;
                    float hStep = sideCurStepHt;
                    float minHt = sideCurMinHt;
                    bool datTrk = sideCurTrackData;
                    float ht;
                    int cntCur = 0;
                    if (((Axis)this.axis[0]).GetType().FullName != typeof(FrequencyAxis).FullName)
                    {
                        // no frequency available; we can't draw sideband cursors!
                        PointF tPt = new PointF((dataArea.Left + dataArea.Right) / 2, (dataArea.Top + dataArea.Bottom) / 2);
                        string inox = QUAVIREX.Shared.Controls.Properties.Resources.PlotControlXY_SidebandWithoutFrequency;
                        SizeF inoxSize = grf.MeasureString(inox, msgFont);

                        tPt.X -= inoxSize.Width / 2;
                        grf.DrawString(inox, this.msgFont, this.blkBrush, tPt);
                        grf.SetClip(cursorArea, CombineMode.Replace);
                        return;
                    }

                    // With a reference cursor, the reference is the centre and the spacing is the
                    // absolute distance between main and reference x in unscaled units. For
                    // example, reference 100 and main 110 give spacing 10, so cursors fall at 90
                    // and 110, then 80 and 120, and so on.
                    if (cur2 != null)
                    {
                        ht = cH;
                        // draw reference cursor
                        sPt = this.WorldToScreen(ind1, dataRef[this.axisDataIndex[0]], dataRef[this.axisDataIndex[1]], dataRef[this.axisDataIndex[2]]);
                        if (datTrk == true)
                        {
                            this.DrawCursor(grf, pen, dataRef, ind1, fType2, fLoc, ht, ref cur2);
                        }
                        else
                        {
                            // Without data tracking, the reference gets a flag at the bottom of
                            // the data area and a full-height line, and its click bounds are set
                            // from that line.
                            this.DrawCursorFlag(grf, pen, sPt.X, this.dataArea.Bottom - cWd2, fType2, cW);
                            grf.DrawLine(pen, sPt.X, this.dataArea.Bottom - cW - this.sepSz, sPt.X, this.dataArea.Bottom - cW - this.sepSz - ht);
                            RectangleF tRect = new RectangleF(sPt.X - cWd2, this.dataArea.Bottom - ht, cW, ht);   // target for clicks
                            tRect.Intersect(this.dataArea);
                            cur2.Bounds = new Region(tRect);
                        }

                        // calc RPM adjusted specified offsets
                        object vAbs = dSet1.data.UntransformValue(axisDataIndex[0], data[this.axisDataIndex[0]]);
                        object vRef = dSet2.data.UntransformValue(axisDataIndex[0], dataRef[this.axisDataIndex[0]]);
                        object dValue = Math.Abs(DrawingMath.ToDouble(vAbs) - DrawingMath.ToDouble(vRef));
                        PointF sPtUp = sPt;
                        PointF sPtDn = sPt;

                        // locate main cursor
                        sPt = this.WorldToScreen(ind1, data[this.axisDataIndex[0]], data[this.axisDataIndex[1]], data[this.axisDataIndex[2]]);
                        object tPtUp = dataRef[this.axisDataIndex[0]];
                        object tPtDn = tPtUp;
                        object vUp = dSet1.data.UntransformValue(axisDataIndex[0], tPtUp);
                        object vDn = dSet1.data.UntransformValue(axisDataIndex[0], tPtDn);
                        // The loop continues while either side is still inside the data area. Each
                        // round shrinks the height by hStep. It ends on reaching maxCur rounds, on
                        // a height under minHt when sideband flags are off, or when neither side
                        // moved.
                        while ((sPtUp.X >= this.dataArea.Left) || (sPtDn.X <= this.dataArea.Right))
                        {
                            ht = hStep * ht;   // move to new cursor height
                            if (((fType4 == PlotCursorFlagType.None) && (ht < minHt)) || ((maxCur > 0) && (cntCur >= maxCur)))
                                break;  // no more room for cursor annotation, or all cursors rendered

                            float xLocUp = sPtUp.X;   // cache current cursor location to detect stall

                            // The Up side subtracts the spacing and the Dn side adds it, each
                            // starting from the reference value; both are then mapped to screen x
                            // without axis scaling.
                            vUp = this.axis[this.axisDataIndex[0]].AdjustValue(vUp, dValue, false);
                            tPtUp = dSet1.data.TransformValue(axisDataIndex[0], vUp);
                            sPtUp.X = this.AxisWorldToScreen(PlotAxis.X, ind1, tPtUp);

                            float xLocDn = sPtDn.X;     // cache current cursor location to detect stall

                            vDn = this.axis[this.axisDataIndex[0]].AdjustValue(vDn, dValue, true);
                            tPtDn = dSet1.data.TransformValue(axisDataIndex[0], vDn);
                            sPtDn.X = this.AxisWorldToScreen(PlotAxis.X, ind1, tPtDn);
                            if ((sPtUp.X == xLocUp) && (sPtDn.X == xLocDn))
                                break;  // transformation generator stalled out on both sides

                            // A side is drawn only while inside the data area and only if it moved
                            // this round. A sideband within one pixel of the main cursor is drawn
                            // as the main cursor with the main flag, and with data tracking off it
                            // also takes over the main cursor's click bounds.
                            if ((sPtUp.X >= this.dataArea.Left) && (sPtUp.X != xLocUp))
                            {
                                if (datTrk)
                                {
                                    if (Math.Abs(sPtUp.X - sPt.X) <= 1f)
                                    {
                                        this.DrawCursor(grf, pen, data, ind1, fType, fLoc, ht, ref cur1);
                                    }
                                    else
                                    {
                                        coord[0] = tPtUp;
                                        coord[1] = this.GetAmplitudeAt(ind1, vUp);
                                        if (coord[1] != null)
                                        {
                                            coord[1] = this.axis[this.axisDataIndex[1]].ScaleValue(coord[1]);
                                            this.DrawCursor(grf, pen, coord, ind1, fType4, fLoc, ht);
                                        }
                                    }
                                }
                                else
                                {
                                    if (Math.Abs(sPtUp.X - sPt.X) <= 1f)
                                    {
                                        this.DrawCursorFlag(grf, pen, sPtUp.X, this.dataArea.Bottom - cWd2, fType, cW);
                                        RectangleF tRect = new RectangleF(sPtUp.X - cWd2, this.dataArea.Bottom - ht, cW, ht);   // target for clicks
                                        tRect.Intersect(this.dataArea);
                                        cur1.Bounds = new Region(tRect);
                                    }
                                    else
                                    {
                                        if (this.sideCursorFlag != PlotCursorFlagType.None)
                                            this.DrawCursorFlag(grf, pen, sPtUp.X, this.dataArea.Bottom - cWd2, fType4, cW);
                                    }
                                    grf.DrawLine(pen, sPtUp.X, this.dataArea.Bottom - cW - this.sepSz, sPtUp.X, this.dataArea.Bottom - cW - this.sepSz - ht);
                                }
                            }
                            if ((sPtDn.X <= this.dataArea.Right) && (sPtDn.X != xLocDn))
                            {
                                if (datTrk)
                                {
                                    if (Math.Abs(sPtDn.X - sPt.X) <= 1f)
                                    {
                                        this.DrawCursor(grf, pen, data, ind1, fType, fLoc, ht, ref cur1);
                                    }
                                    else
                                    {
                                        coord[0] = tPtDn;
                                        coord[1] = this.GetAmplitudeAt(ind1, vDn);
                                        if (coord[1] != null)
                                        {
                                            coord[1] = this.axis[this.axisDataIndex[1]].ScaleValue(coord[1]);
                                            this.DrawCursor(grf, pen, coord, ind1, fType4, fLoc, ht);
                                        }
                                    }
                                }
                                else
                                {
                                    if (Math.Abs(sPtDn.X - sPt.X) <= 1f)
                                    {
                                        this.DrawCursorFlag(grf, pen, sPtDn.X, this.dataArea.Bottom - cWd2, fType, cW);
                                        RectangleF tRect = new RectangleF(sPtDn.X - cWd2, this.dataArea.Bottom - ht, cW, ht);   // target for clicks
                                        tRect.Intersect(this.dataArea);
                                        cur1.Bounds = new Region(tRect);
                                    }
                                    else
                                    {
                                        if (this.sideCursorFlag != PlotCursorFlagType.None)
                                            this.DrawCursorFlag(grf, pen, sPtDn.X, this.dataArea.Bottom - cWd2, fType4, cW);
                                    }
                                    grf.DrawLine(pen, sPtDn.X, this.dataArea.Bottom - cW - this.sepSz, sPtDn.X, this.dataArea.Bottom - cW - this.sepSz - ht);
                                }
                            }


                            // cntCur counts rounds, and each round may draw one cursor on each
                            // side.
                            cntCur++;
                        }
                    }
                    else
                    {
                        // Without a reference, only the main cursor is drawn, at full height.
                        sPt = this.WorldToScreen(ind1, data[this.axisDataIndex[0]], data[this.axisDataIndex[1]], data[this.axisDataIndex[2]]);
                        this.DrawCursor(grf, pen, data, ind1, fType, fLoc, cH, ref cur1);
                    }
                    pen.Dispose();
                }
            }
            grf.SetClip(this.cursorArea, CombineMode.Replace);
        }

        ///<summary>The cursor flag display modifier</summary>
        ///<remarks>Used as a flag when drawing the cursor as to whether the flag or only the line should be drawn</remarks>
        public PlotCursorFlagLocation CursorFlagLocation
        {
            get { return this.cursorFlagLocation; }
            set
            {
                // Changing the flag location redraws the cursors.
                this.cursorFlagLocation = value;
                this.RefreshCursors();
            }
        }

        ///<summary>Draw a cursor on the plot</summary>
        ///<status>Incomplete</status>
        ///<param name="grf">The graphics surface onto which the cursor should be drawn</param>
        ///<param name="cursPen">Pen used to draw the cursor lines</param>
        ///<param name="coord">The world coordinate values of the cursor to be drawn</param>
        ///<param name="iSet">The index of the data set associated with the cursor</param>
        ///<param name="flgType">The type (style) of cursor flag to
        ///display for the cursor</param>
        ///<param name="flgLoc">The location of the cursor flag
        ///(top or bottom of the data area)</param>
        ///<param name="fSize">The size (length) of the cursor flag</param>
        protected void DrawCursor(Graphics grf, Pen cursPen, object[] coord, int iSet, PlotCursorFlagType flgType, PlotCursorFlagLocation flgLoc, float fSize)
        {
            // Draws a cursor that has no Cursor object of its own; a temporary one receives the
            // click bounds and is then discarded.
            Cursor iCur = new Cursor();
            this.DrawCursor(grf, cursPen, coord, iSet, flgType, flgLoc, fSize, ref iCur);
        }

        ///<summary>Draw a cursor on the plot</summary>
        ///<status>Incomplete</status>
        ///<param name="grf">The graphics surface onto which the cursor should be drawn</param>
        ///<param name="cursPen">Pen used to draw the cursor lines</param>
        ///<param name="coord">The world coordinate values of the cursor to be drawn</param>
        ///<param name="iSet">The index of the data set associated with the cursor</param>
        ///<param name="flgType">The type (style) of cursor flag to
        ///display for the cursor</param>
        ///<param name="flgLoc">The location of the cursor flag
        ///(top or bottom of the data area)</param>
        ///<param name="fSize">The size (length) of the cursor flag</param>
        ///<param name="cur">The Cursor object with which the location
        ///of the drawn cursor will be associated</param>
        protected virtual void DrawCursor(Graphics grf, Pen cursPen, object[] coord, int iSet, PlotCursorFlagType flgType, PlotCursorFlagLocation flgLoc, float fSize, ref Cursor cur)
        {
            // Maps the coordinate through axisDataIndex, moves the point for the flag location,
            // draws the flag, then draws line segments that leave a gap of half a flag plus sepSz
            // around the point. fSize is split evenly above and below: y 200, flag 10, sepSz 2 and
            // fSize 100 give a rectangle from 143 to 257, with lines from 193 to 143 and from 207
            // to 257. The rectangles are cut to the cursor area.
            float cW = this.CursorFlagSize;
            float cWd2 = cW / 2;
            float fSized2 = fSize / 2;

            // convert from world to screen coords
            PointF sPt = WorldToScreen(iSet, coord[this.axisDataIndex[0]], coord[this.axisDataIndex[1]], coord[this.axisDataIndex[2]]);
            if (flgLoc == PlotCursorFlagLocation.Above)
            {
                sPt.Y = sPt.Y - cWd2;         // adjust to top of flag
            }
            else if (flgLoc == PlotCursorFlagLocation.Below)
            {
                sPt.Y = sPt.Y + cWd2;         // adjust to bottom of flag
            }

            // draw cursor flag
            if (flgType != PlotCursorFlagType.None)
            {
                this.DrawCursorFlag(grf, cursPen, sPt, flgType, cW);
            }

            // draw the cursor line if enough room
            RectangleF cRect = new RectangleF(sPt.X - cWd2, sPt.Y - cWd2 - this.sepSz - fSized2, cW, cW + (2 * this.sepSz) + (2 * fSized2));
            cRect.Intersect(this.cursorArea);
            RectangleF cRectX = RectangleF.Empty;
            // With crosshair cursors, a horizontal rectangle of the same dimensions is built as
            // well.
            if (this.cursorCrosshair)
            {
                cRectX = new RectangleF(sPt.X - cWd2 - this.sepSz - fSized2, sPt.Y - cWd2, cW + (2 * this.sepSz) + (2 * fSized2), cW);
                cRectX.Intersect(this.cursorArea);
            }
            // A cursor wholly outside the cursor area gets no bounds, so it cannot be clicked, and
            // nothing is drawn.
            if (cRect.IsEmpty && cRectX.IsEmpty)
            {
                if (cur != null)
                    cur.Bounds = null;
                return;
            }
            else
            {
                // Click bounds are the visible vertical part, joined with the visible horizontal
                // part for crosshairs; OnMouseDown hit-tests these regions.
                if (cur != null)
                {
                    cur.Bounds = null;
                    if (!cRect.IsEmpty)
                        cur.Bounds = new Region(cRect);
                    if (!cRectX.IsEmpty)
                    {
                        if (cur.Bounds == null)
                            cur.Bounds = new Region(cRectX);
                        else
                            cur.Bounds.Union(new Region(cRectX));
                    }
                }
                // Lines end at the clipped rectangle edges, so a cursor near the data area edge
                // draws shortened lines.
                if (!cRect.IsEmpty)
                {
                    grf.DrawLine(cursPen, sPt.X, sPt.Y - cWd2 - this.sepSz, sPt.X, cRect.Top);
                    grf.DrawLine(cursPen, sPt.X, sPt.Y + cWd2 + this.sepSz, sPt.X, cRect.Bottom);
                }
                if (!cRectX.IsEmpty)
                {
                    grf.DrawLine(cursPen, sPt.X - cWd2 - this.sepSz, sPt.Y, cRectX.Left, sPt.Y);
                    grf.DrawLine(cursPen, sPt.X + cWd2 + this.sepSz, sPt.Y, cRectX.Right, sPt.Y);
                }
            }
        }
        #endregion

        #region Drawing routines
        ///<summary>Get MarkerOverlay object associated with the name</summary>
        ///<param name="name">The name associated with the overlay</param>
        ///<returns>The world span of the named marker overlay, or <see langword="null"/> if name not found</returns>
        public object GetMarkerOverlaySpan(string name)
        {
            // Returns the world-unit size of the named marker's label footprint along its axis.
            // The default is 2 pixels. A label replaces it with its measured width for a tip label
            // on an x marker, and with its height for a centred x label or for y labels; a 30 by
            // 12 pixel tip label on an x marker returns the x-axis world span of 30 pixels.
            // Unknown names, yy markers and logged exceptions return null.
            try
            {
                foreach (ActiveOverlay oly in this.activeOvlyList)
                {
                    MarkerOverlay ao = oly as MarkerOverlay;
                    if (ao != null)
                    {
                        if (ao.Name == name)
                        {
                            float hgt = 2f;
                            if (ao.Label.Length > 0)
                            {
                                Font fnt = null;
                                if (ao.LabelFont != null)
                                    fnt = ao.LabelFont;
                                else
                                    fnt = this.activeOverlayFont;
                                // A temporary Graphics measures the label with the overlay's own
                                // font, or with the shared overlay font when it has none.
                                Graphics grf = this.CreateGraphics();
                                SizeF szL = grf.MeasureString(ao.Label, fnt);
                                grf.Dispose();
                                if (ao.Axis == PlotAxis.X)
                                {
                                    if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                                        hgt = szL.Width;
                                    if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                                        hgt = szL.Height;
                                }
                                if (ao.Axis == PlotAxis.Y)
                                {
                                    if (ao.LabelStyle == MarkerOverlay.LabelType.Tip || ao.LabelStyle == MarkerOverlay.LabelType.Center)
                                        hgt = szL.Height;
                                }
                            }
                            if (ao.Axis == PlotAxis.X)
                                return this.axis[0].ScreenRangeToWorld(hgt);
                            else if (ao.Axis == PlotAxis.Y)
                                return this.axis[1].ScreenRangeToWorld(hgt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log("- - - - - - - - - -");
                Log("Exception caught during GetActiveOverlaySpan");
                Log(ex.ToString());
            }
            return null;
        }

        ///<summary>Draw the active overlay elements onto the plot area</summary>
        ///<param name="grf">The graphics surface onto which the plot area should be drawn</param>
        protected override void DrawActiveOverlays(Graphics grf)
        {
            // Draws each overlay in the list by type: visible crosshairs, x and y markers, label
            // overlays and trace overlays. An exception, including the one thrown for a marker on
            // any other axis, is logged and ends drawing for the rest of the list in this pass.
            try
            {
                foreach (ActiveOverlay oly in this.activeOvlyList)
                {
                    CrosshairOverlay xh = oly as CrosshairOverlay;
                    if ((xh != null) && (xh.Visible))
                        this.DrawCrosshairOverlay(grf, xh);
                    MarkerOverlay ao = oly as MarkerOverlay;
                    if (ao != null)
                    {
                        if (ao.Axis == PlotAxis.X)
                            this.DrawXAxisMarkerOverlay(grf, ao);
                        else if (ao.Axis == PlotAxis.Y)
                            DrawYAxisMarkerOverlay(grf, ao);
                        else
                            throw new Exception("Invalid plot axis specified in active overlay '" + oly.Name + "'.");
                    }
                    LabelOverlay lo = oly as LabelOverlay;
                    if (lo != null)
                        this.DrawLabelOverlay(grf, lo);
                    TraceOverlay to = oly as TraceOverlay;
                    if (to != null)
                        this.DrawTraceOverlay(grf, to);
                }
            }
            catch (Exception ex)
            {
                Log("- - - - - - - - - -");
                Log("Exception caught during DrawActiveOverlays");
                Log(ex.ToString());
            }
        }

        ///<summary>Draw a crosshair overlay object onto the plot</summary>
        ///<param name="grf">The graphics surface on which the overlay should be drawn</param>
        ///<param name="co">The overlay to be drawn</param>
        protected virtual void DrawCrosshairOverlay(Graphics grf, CrosshairOverlay co)
        {
            // The gap around the crosshair centre is half the flag size plus 2 pixels. For a
            // 10-pixel flag it is 7, so a vertical line length of 50 draws from y - 7 to y - 57
            // and from y + 7 to y + 57. The centre is converted from the overlay's coordinates
            // with the x and y axes.
            float flgWdHd = 2 + co.FlagSize / 2;
            Pen oPen = new Pen(co.CrosshairColor, co.PenWidth);
            Brush bBrush = new SolidBrush(co.CrosshairColor);
            Brush wBrush = new SolidBrush(this.BackColor);
            RectangleF dataA = this.dataArea;
            object[] coord;
            co.GetCrosshairCoordinates(out coord);
            if (coord == null)
                return;     // nothing to draw...

            float x = this.AxisScaleWorldToScreen(PlotAxis.X, co.DataSetIndex, coord[0]);
            float y = AxisScaleWorldToScreen(PlotAxis.Y, co.DataSetIndex, coord[1]);

            // draw crosshair flag
            if (co.FlagType != PlotCursorFlagType.None)
            {
                this.DrawCursorFlag(grf, oPen, new PointF(x, y), co.FlagType, co.FlagSize);
            }

            // draw the cursor line if enough room
            if (co.VerticalLineLength > 0)      // vertical line
            {
                grf.DrawLine(oPen, x, y - flgWdHd, x, y - flgWdHd - co.VerticalLineLength);
                grf.DrawLine(oPen, x, y + flgWdHd, x, y + flgWdHd + co.VerticalLineLength);
            }
            if (co.HorizontalLineLength > 0)    // horizontal line
            {
                grf.DrawLine(oPen, x - flgWdHd, y, x - flgWdHd - co.HorizontalLineLength, y);
                grf.DrawLine(oPen, x + flgWdHd, y, x + flgWdHd + co.HorizontalLineLength, y);
            }

            wBrush.Dispose();
            bBrush.Dispose();
            oPen.Dispose();
        }

        /// <summary>
        /// Draws a crosshair like DrawCrosshairOverlay but at coordinates passed in by the caller,
        /// as GetExportPlotBitmap does for the export tracker; the overlay supplies only colour,
        /// sizes and data set.
        /// </summary>
        protected virtual void DrawCrosshairOverlayAt(Graphics grf, CrosshairOverlay co, object[] coord)
        {
            float flgWdHd = 2 + co.FlagSize / 2;
            Pen oPen = new Pen(co.CrosshairColor, co.PenWidth);
            Brush bBrush = new SolidBrush(co.CrosshairColor);
            Brush wBrush = new SolidBrush(this.BackColor);
            RectangleF dataA = this.dataArea;
            float x = AxisScaleWorldToScreen(PlotAxis.X, co.DataSetIndex, coord[0]);
            float y = AxisScaleWorldToScreen(PlotAxis.Y, co.DataSetIndex, coord[1]);

            // draw crosshair flag
            if (co.FlagType != PlotCursorFlagType.None)
            {
                this.DrawCursorFlag(grf, oPen, new PointF(x, y), co.FlagType, co.FlagSize);
            }

            // draw the cursor line if enough room
            if (co.VerticalLineLength > 0)      // vertical line
            {
                grf.DrawLine(oPen, x, y - flgWdHd, x, y - flgWdHd - co.VerticalLineLength);
                grf.DrawLine(oPen, x, y + flgWdHd, x, y + flgWdHd + co.VerticalLineLength);
            }
            if (co.HorizontalLineLength > 0)    // horizontal line
            {
                grf.DrawLine(oPen, x - flgWdHd, y, x - flgWdHd - co.HorizontalLineLength, y);
                grf.DrawLine(oPen, x + flgWdHd, y, x + flgWdHd + co.HorizontalLineLength, y);
            }

            wBrush.Dispose();
            bBrush.Dispose();
            oPen.Dispose();
        }

        ///<summary>Draw a MarkerOverlay object with their axis set to x-axis onto the plot area</summary>
        ///<param name="grf">The graphics surface onto which the overlay should be drawn</param>
        ///<param name="ao">The overlay object to be drawn</param>
        protected virtual void DrawXAxisMarkerOverlay(Graphics grf, MarkerOverlay ao)
        {
            // Adjustable markers get a 6-pixel-wide hit strip along each line, twice this radius.
            int markerR = 3;   // radius of drawn invisible box around vertical marker

            Pen oPen = new Pen(ao.MarkerColor, ao.PenWidth);
            if (ao.DashLength > 0)
            {
                float[] dashes = { ao.DashLength, ao.DashLength };
                oPen.DashPattern = dashes;
            }
            Brush bBrush = new SolidBrush(ao.MarkerColor);
            Brush wBrush = new SolidBrush(this.BackColor);
            // A label font set on the overlay is rebuilt at the plot's font scale and disposed at
            // the end; the shared overlay font is used as is and not disposed.
            Font fntLabel;
            if (ao.LabelFont != null)
                fntLabel = new Font(ao.LabelFont.FontFamily.Name, (((Font)ao.LabelFont).Size * this.fScale), ((Font)ao.LabelFont).Style, ((Font)ao.LabelFont).Unit);
            else
                fntLabel = this.activeOverlayFont;
            RectangleF dataA = this.dataArea;
            RectangleF glyphR = RectangleF.Empty;
            SizeF glyphSize = new Size(0, 0);
            StringFormat lFormat = new StringFormat();
            lFormat.Alignment = StringAlignment.Center;
            lFormat.LineAlignment = StringAlignment.Center;
            // Adjust regions are rebuilt on every draw, one per drawn repetition, so their indices
            // match the repetition numbers a later drag uses.
            ao.ClearAdjustRegionList();
            // One decoration is chosen in order of precedence: image glyph, then flag, then label
            // text. A tip decoration sits at the top of the data area and shortens the line to
            // start below it; a centred one sits halfway down, and the line is drawn in two pieces
            // around it.
            if (ao.Glyph != null)
            {
                glyphSize = new SizeF(ao.Glyph.Width, ao.Glyph.Height);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    glyphR = new RectangleF(0, dataA.Top, glyphSize.Width, glyphSize.Height);
                    dataA.Y = dataA.Y + 1 + glyphSize.Height;
                    dataA.Height = dataA.Height - 1 - glyphSize.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    glyphR = new RectangleF(0, (dataA.Top + dataA.Bottom) / 2 - glyphSize.Height / 2 - 2,
                        glyphSize.Width, glyphSize.Height + 4);
                }
            }
            else if (ao.FlagType != PlotCursorFlagType.None)
            {
                glyphSize = new SizeF(ao.FlagSize, ao.FlagSize);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    glyphR = new RectangleF(0, dataA.Top, glyphSize.Width, glyphSize.Height);
                    dataA.Y = dataA.Y + 1 + glyphSize.Height;
                    dataA.Height = dataA.Height - 1 - glyphSize.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    glyphR = new RectangleF(0, (dataA.Top + dataA.Bottom) / 2 - glyphSize.Width / 2 - 2,
                        glyphSize.Width, glyphSize.Height);
                }
            }
            else if (ao.Label.Length > 0)
            {
                glyphSize = grf.MeasureString(ao.Label, fntLabel);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    glyphR = new RectangleF(0, dataA.Top, glyphSize.Width, (float)fntLabel.Height);
                    dataA.Y = dataA.Y + 1 + fntLabel.Height;
                    dataA.Height = dataA.Height - 1 - fntLabel.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    // Centred text labels are drawn rotated, so the box swaps width and height and
                    // is four pixels longer along the line.
                    glyphR = new RectangleF(0, (dataA.Top + dataA.Bottom) / 2 - glyphSize.Width / 2 - 2,
                        glyphSize.Height, glyphSize.Width + 4);
                    lFormat.FormatFlags = StringFormatFlags.DirectionVertical;
                }
            }

            MarkerOverlay.CoordinateType axesType;
            float xlate = 0f;
            object xlateCoord;
            bool atEnd = false;
            object[] adjCrds = null;
            // The overlay supplies a coordinate type and array. Repetition 0 is always at entry 0;
            // later ones depend on the type. Absolute uses each entry, Differential adds each
            // entry to a running value, Periodic adds entry 1 repeatedly, and Mirror alternates
            // plus and minus each entry. For example, Differential [100, 20, 30] gives 100, 120,
            // 150, and Mirror [10, 20] gives 10, -10, 20, -20.
            ao.GetMarkerCoordinates(out axesType, out adjCrds);
            xlateCoord = adjCrds[0];
            for (int iOvMrk = 0; !atEnd; iOvMrk++)
            {
                // graph the iOvMrk'th repetition
                if (iOvMrk == 0)
                {
                    xlate = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, adjCrds[0]);
                    // A single coordinate ends the loop after the first marker, except in Mirror
                    // mode, which still draws its negative partner.
                    if ((adjCrds.GetLength(0) <= 1) && (axesType != MarkerOverlay.CoordinateType.Mirror))
                        atEnd = true;
                }
                else
                {
                    switch (axesType)
                    {
                        case MarkerOverlay.CoordinateType.Absolute:  // Absolute
                            xlate = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, adjCrds[iOvMrk]);
                            if ((iOvMrk >= (adjCrds.GetLength(0) - 1)) && (axesType != MarkerOverlay.CoordinateType.Mirror))
                                atEnd = true;
                            break;
                        case MarkerOverlay.CoordinateType.Differential:  // Differential
                            xlateCoord = axis[0].AdjustValue(xlateCoord, adjCrds[iOvMrk], true); // coord in unscaled units
                            xlate = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, xlateCoord); // coord in unscaled units
                            if (iOvMrk >= (adjCrds.GetLength(0) - 1))
                                atEnd = true;
                            break;
                        case MarkerOverlay.CoordinateType.Periodic:  // Periodic
                            // Periodic repeats at the fixed step in entry 1 until it passes the
                            // data area edge in the direction the markers move on screen, and
                            // stops at once when they do not move (a step of 0).
                            float prevx = xlate;
                            xlateCoord = axis[0].AdjustValue(xlateCoord, adjCrds[1], true); // coord in unscaled units
                            xlate = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, xlateCoord); // coord in unscaled units
                            if (xlate > prevx)
                            {
                                if (xlate > dataA.Right)
                                    atEnd = true;
                            }
                            else if (xlate < prevx)
                            {
                                if (xlate < dataA.Left)
                                    atEnd = true;
                            }
                            else
                                atEnd = true;
                            break;
                        case MarkerOverlay.CoordinateType.Mirror:  // Mirror
                            // Mirror takes entry iOvMrk / 2 and negates it on odd repetitions,
                            // ending after twice the entry count repetitions; with two entries,
                            // repetitions 0 to 3 are drawn.
                            float xlFact = DrawingMath.ToFloat(adjCrds[(int)(iOvMrk / 2)]);  // value scale factor to use
                            if ((iOvMrk % 2) != 0)
                                xlFact = -xlFact;
                            xlate = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, xlFact); // coord in unscaled units
                            if (iOvMrk >= (2 * adjCrds.GetLength(0) - 1))
                                atEnd = true;
                            break;
                        default:
                            throw new ArgumentException("Invalid active overlay coordinate type specified.", "type");
                    }
                }

                // draw cursor (ala DrawCursor)
                if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    // Centred decorations leave the glyph box clear: one segment rises from the
                    // bottom to the box and one falls from the top to it.
                    grf.DrawLine(oPen, xlate, dataA.Bottom, xlate, glyphR.Bottom);
                    grf.DrawLine(oPen, xlate, dataA.Top, xlate, glyphR.Top);
                }
                else
                {
                    grf.DrawLine(oPen, xlate, dataA.Bottom, xlate, dataA.Top);
                }

                if (ao.Glyph != null)
                {
                    glyphR.X = xlate - glyphSize.Width / 2;
                    if (ao.LabelFill)
                        grf.FillRectangle(wBrush, glyphR);
                    // Images are placed 2 pixels below the box top at whole-pixel positions.
                    grf.DrawImage(ao.Glyph, (float)Math.Round(glyphR.Left), (float)Math.Round(glyphR.Top + 2.0));
                }
                else if (ao.FlagType != PlotCursorFlagType.None)
                {
                    glyphR.X = xlate - glyphSize.Width / 2;
                    if (ao.LabelFill)
                        grf.FillRectangle(wBrush, glyphR);
                    this.DrawCursorFlag(grf, oPen, new PointF((glyphR.Left + glyphR.Right) / 2, (glyphR.Top + glyphR.Bottom) / 2), ao.FlagType, ao.FlagSize);
                }
                else if (ao.Label.Length > 0)
                {
                    if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                    {
                        glyphR.X = xlate - glyphSize.Height / 2;
                        // Centred labels are drawn under a 180-degree rotation about the box
                        // centre, with a rectangle centred on the origin. The transform is reset
                        // afterwards, which also drops any transform the caller had set.
                        Matrix bkotMtx = new Matrix(-1, 0, 0, -1, 0, 0);
                        bkotMtx.Translate((glyphR.Left + glyphR.Right) / 2, (glyphR.Top + glyphR.Bottom) / 2, MatrixOrder.Append);
                        grf.Transform = bkotMtx;
                        RectangleF lRect = new RectangleF(-glyphR.Width / 2, -glyphR.Height / 2, glyphR.Width, glyphR.Height);
                        if (ao.LabelFill)
                            grf.FillRectangle(wBrush, lRect);
                        grf.DrawString(ao.Label, fntLabel, bBrush, lRect, lFormat);
                    }
                    else
                    {
                        glyphR.X = xlate - glyphSize.Width / 2;
                        if (ao.LabelFill)
                            grf.FillRectangle(wBrush, glyphR);
                        grf.DrawString(ao.Label, fntLabel, bBrush, glyphR, lFormat);
                    }
                    if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                        grf.ResetTransform();
                }
                // The hit region is the strip along the line, plus the decoration box when a
                // decoration was drawn. It is added for each repetition, so OnMouseDown can start
                // a drag on any of them.
                if (ao.Adjustable)
                {
                    Region reg = new Region(
                        new RectangleF(xlate - markerR, dataA.Top, markerR * 2, (dataA.Bottom - dataA.Top)));
                    if ((ao.Glyph != null) || (ao.FlagType != PlotCursorFlagType.None) ||
                        ((ao.Label.Length > 0) && (ao.LabelStyle != MarkerOverlay.LabelType.None)))
                    {
                        reg.Union(glyphR);
                    }
                    ao.AdjustRegionList.Add(reg);
                }
            }
            if (ao.LabelFont != null)
                fntLabel.Dispose();
            wBrush.Dispose();
            bBrush.Dispose();
            oPen.Dispose();
            lFormat.Dispose();
        }

        protected virtual void DrawXAxisMarkerOverlayAt(Graphics grf, MarkerOverlay ao, object[] coord)
        {
            // Same drawing as DrawXAxisMarkerOverlay but with coordinates from the caller and the
            // overlay's CoordType. The export tracker passes one value, which draws a single line,
            // or in Mirror mode the value and its negative.
            int markerR = 3;   // radius of drawn invisible box around vertical marker

            Pen oPen = new Pen(ao.MarkerColor, ao.PenWidth);
            if (ao.DashLength > 0)
            {
                float[] dashes = { ao.DashLength, ao.DashLength };
                oPen.DashPattern = dashes;
            }
            Brush bBrush = new SolidBrush(ao.MarkerColor);
            Brush wBrush = new SolidBrush(this.BackColor);
            Font fntLabel;
            if (ao.LabelFont != null)
                fntLabel = new Font(ao.LabelFont.FontFamily.Name, (((Font)ao.LabelFont).Size * this.fScale), ((Font)ao.LabelFont).Style, ((Font)ao.LabelFont).Unit);
            else
                fntLabel = this.activeOverlayFont;
            RectangleF dataA = this.dataArea;
            RectangleF glyphR = RectangleF.Empty;
            SizeF glyphSize = new Size(0, 0);
            StringFormat lFormat = new StringFormat();
            lFormat.Alignment = StringAlignment.Center;
            lFormat.LineAlignment = StringAlignment.Center;
            ao.ClearAdjustRegionList();
            if (ao.Glyph != null)
            {
                glyphSize = new SizeF(ao.Glyph.Width, ao.Glyph.Height);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    glyphR = new RectangleF(0, dataA.Top, glyphSize.Width, glyphSize.Height);
                    dataA.Y = dataA.Y + 1 + glyphSize.Height;
                    dataA.Height = dataA.Height - 1 - glyphSize.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    glyphR = new RectangleF(0, (dataA.Top + dataA.Bottom) / 2 - glyphSize.Height / 2 - 2,
                        glyphSize.Width, glyphSize.Height + 4);
                }
            }
            else if (ao.FlagType != PlotCursorFlagType.None)
            {
                glyphSize = new SizeF(ao.FlagSize, ao.FlagSize);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    glyphR = new RectangleF(0, dataA.Top, glyphSize.Width, glyphSize.Height);
                    dataA.Y = dataA.Y + 1 + glyphSize.Height;
                    dataA.Height = dataA.Height - 1 - glyphSize.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    glyphR = new RectangleF(0, (dataA.Top + dataA.Bottom) / 2 - glyphSize.Width / 2 - 2,
                        glyphSize.Width, glyphSize.Height);
                }
            }
            else if (ao.Label.Length > 0)
            {
                glyphSize = grf.MeasureString(ao.Label, fntLabel);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    glyphR = new RectangleF(0, dataA.Top, glyphSize.Width, (float)fntLabel.Height);
                    dataA.Y = dataA.Y + 1 + fntLabel.Height;
                    dataA.Height = dataA.Height - 1 - fntLabel.Height;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    glyphR = new RectangleF(0, (dataA.Top + dataA.Bottom) / 2 - glyphSize.Width / 2 - 2,
                        glyphSize.Height, glyphSize.Width + 4);
                    lFormat.FormatFlags = StringFormatFlags.DirectionVertical;
                }
            }

            MarkerOverlay.CoordinateType axesType;
            float xlate = 0f;
            object xlateCoord;
            bool atEnd = false;

            // graph the marker(s)
            axesType = ao.CoordType;

            xlateCoord = coord[0];

            for (int iOvMrk = 0; !atEnd; iOvMrk++)
            {
                // graph the iOvMrk'th repetition
                if (iOvMrk == 0)
                {
                    xlate = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, coord[0]);
                    if ((coord.GetLength(0) <= 1) && (axesType != MarkerOverlay.CoordinateType.Mirror))
                        atEnd = true;
                }
                else
                {
                    switch (axesType)
                    {
                        case MarkerOverlay.CoordinateType.Absolute:  // Absolute
                            xlate = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, coord[iOvMrk]);
                            if ((iOvMrk >= (coord.GetLength(0) - 1)) && (axesType != MarkerOverlay.CoordinateType.Mirror))
                                atEnd = true;
                            break;
                        case MarkerOverlay.CoordinateType.Differential:  // Differential
                            xlateCoord = axis[0].AdjustValue(xlateCoord, coord[iOvMrk], true); // coord in unscaled units
                            xlate = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, xlateCoord); // coord in unscaled units
                            if (iOvMrk >= (coord.GetLength(0) - 1))
                                atEnd = true;
                            break;
                        case MarkerOverlay.CoordinateType.Periodic:  // Periodic
                            float prevx = xlate;
                            xlateCoord = axis[0].AdjustValue(xlateCoord, coord[1], true); // coord in unscaled units
                            xlate = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, xlateCoord); // coord in unscaled units
                            if (xlate > prevx)
                            {
                                if (xlate > dataA.Right)
                                    atEnd = true;
                            }
                            else if (xlate < prevx)
                            {
                                if (xlate < dataA.Left)
                                    atEnd = true;
                            }
                            else
                                atEnd = true;
                            break;
                        case MarkerOverlay.CoordinateType.Mirror:  // Mirror
                            float xlFact = DrawingMath.ToFloat(coord[(int)(iOvMrk / 2)]);  // value scale factor to use
                            if ((iOvMrk % 2) != 0)
                                xlFact = -xlFact;
                            xlate = AxisScaleWorldToScreen(PlotAxis.X, ao.DataSetIndex, xlFact); // coord in unscaled units
                            if (iOvMrk >= (2 * coord.GetLength(0) - 1))
                                atEnd = true;
                            break;
                        default:
                            throw new ArgumentException("Invalid active overlay coordinate type specified.", "type");
                    }
                }

                // draw cursor (ala DrawCursor)
                if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    grf.DrawLine(oPen, xlate, dataA.Bottom, xlate, glyphR.Bottom);
                    grf.DrawLine(oPen, xlate, dataA.Top, xlate, glyphR.Top);
                }
                else
                {
                    grf.DrawLine(oPen, xlate, dataA.Bottom, xlate, dataA.Top);
                }

                if (ao.Glyph != null)
                {
                    glyphR.X = xlate - glyphSize.Width / 2;
                    if (ao.LabelFill)
                        grf.FillRectangle(wBrush, glyphR);
                    grf.DrawImage(ao.Glyph, (float)Math.Round(glyphR.Left), (float)Math.Round(glyphR.Top + 2.0));
                }
                else if (ao.FlagType != PlotCursorFlagType.None)
                {
                    glyphR.X = xlate - glyphSize.Width / 2;
                    if (ao.LabelFill)
                        grf.FillRectangle(wBrush, glyphR);
                    this.DrawCursorFlag(grf, oPen, new PointF((glyphR.Left + glyphR.Right) / 2, (glyphR.Top + glyphR.Bottom) / 2), ao.FlagType, ao.FlagSize);
                }
                else if (ao.Label.Length > 0)
                {
                    if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                    {
                        glyphR.X = xlate - glyphSize.Height / 2;
                        Matrix bkotMtx = new Matrix(-1, 0, 0, -1, 0, 0);
                        bkotMtx.Translate((glyphR.Left + glyphR.Right) / 2, (glyphR.Top + glyphR.Bottom) / 2, MatrixOrder.Append);
                        grf.Transform = bkotMtx;
                        RectangleF lRect = new RectangleF(-glyphR.Width / 2, -glyphR.Height / 2, glyphR.Width, glyphR.Height);
                        if (ao.LabelFill)
                            grf.FillRectangle(wBrush, lRect);
                        grf.DrawString(ao.Label, fntLabel, bBrush, lRect, lFormat);
                    }
                    else
                    {
                        glyphR.X = xlate - glyphSize.Width / 2;
                        if (ao.LabelFill)
                            grf.FillRectangle(wBrush, glyphR);
                        grf.DrawString(ao.Label, fntLabel, bBrush, glyphR, lFormat);
                    }
                    if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                        grf.ResetTransform();
                }
                if (ao.Adjustable)
                {
                    Region reg = new Region(new RectangleF(xlate - markerR, dataA.Top, markerR * 2, (dataA.Bottom - dataA.Top)));
                    if ((ao.Glyph != null) || (ao.FlagType != PlotCursorFlagType.None) ||
                        ((ao.Label.Length > 0) && (ao.LabelStyle != MarkerOverlay.LabelType.None)))
                    {
                        reg.Union(glyphR);
                    }
                    ao.AdjustRegionList.Add(reg);
                }
            }
            if (ao.LabelFont != null)
                fntLabel.Dispose();
            wBrush.Dispose();
            bBrush.Dispose();
            oPen.Dispose();
            lFormat.Dispose();
        }

        /// <summary>
        /// Draws horizontal markers on the y axis. Tip decorations sit at the right edge of the
        /// data area and shorten the line; centred ones sit halfway across and split it.
        /// </summary>
        protected virtual void DrawYAxisMarkerOverlay(Graphics grf, MarkerOverlay ao)
        {
            int markerR = 3;   // radius of drawn invisible box around horizontal marker

            Pen oPen = new Pen(ao.MarkerColor, ao.PenWidth);
            if (ao.DashLength > 0)
            {
                float[] dashes = { ao.DashLength, ao.DashLength };
                oPen.DashPattern = dashes;
            }
            Brush bBrush = new SolidBrush(ao.MarkerColor);
            Brush wBrush = new SolidBrush(this.BackColor);
            Font fntLabel;
            if (ao.LabelFont != null)
                fntLabel = new Font(ao.LabelFont.FontFamily.Name, (((Font)ao.LabelFont).Size * this.fScale), ((Font)ao.LabelFont).Style, ((Font)ao.LabelFont).Unit);
            else
                fntLabel = this.activeOverlayFont;
            RectangleF dataA = this.dataArea;
            RectangleF glyphR = RectangleF.Empty;
            SizeF glyphSize = new Size(0, 0);
            StringFormat lFormat = new StringFormat();
            lFormat.Alignment = StringAlignment.Center;
            lFormat.LineAlignment = StringAlignment.Center;
            ao.ClearAdjustRegionList();
            if (ao.Glyph != null)
            {
                glyphSize = new SizeF(ao.Glyph.Width, ao.Glyph.Height);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    glyphR = new RectangleF(dataA.Right - 1 - glyphSize.Width, 0, glyphSize.Width, glyphSize.Height);
                    dataA.Width = dataA.Width - 1 - glyphSize.Width;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    glyphR = new RectangleF((dataA.Left + dataA.Right) / 2 - glyphSize.Width / 2 - 2, 0,
                        glyphSize.Width + 4, glyphSize.Height);
                }
            }
            else if (ao.FlagType != PlotCursorFlagType.None)
            {
                glyphSize = new SizeF(ao.FlagSize, ao.FlagSize);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    glyphR = new RectangleF(dataA.Right - 1 - glyphSize.Width, 0, glyphSize.Width, glyphSize.Height);
                    dataA.Width = dataA.Width - 1 - glyphSize.Width;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    glyphR = new RectangleF((dataA.Left + dataA.Right) / 2 - glyphSize.Width / 2 - 2, 0,
                        glyphSize.Width + 4, glyphSize.Height);
                }
            }
            else if (ao.Label.Length > 0)
            {
                glyphSize = grf.MeasureString(ao.Label, fntLabel);
                if (ao.LabelStyle == MarkerOverlay.LabelType.Tip)
                {
                    glyphR = new RectangleF(dataA.Right - 1 - glyphSize.Width, 0, glyphSize.Width, (float)fntLabel.Height);
                    dataA.Width = dataA.Width - 1 - glyphSize.Width;
                }
                else if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    glyphR = new RectangleF((dataA.Left + dataA.Right) / 2 - glyphSize.Width / 2 - 2, 0,
                        glyphSize.Width + 4, glyphSize.Height + 4);
                }
            }

            MarkerOverlay.CoordinateType axesType;
            float xlate = 0f;
            object xlateCoord;
            bool atEnd = false;

            // graph the marker(s)
            object[] adjCrds;
            ao.GetMarkerCoordinates(out axesType, out adjCrds);
            xlateCoord = adjCrds[0]; // incase we need to shift along...
            // At most 50 repetitions are drawn, whatever the coordinate type.
            for (int iOvMrk = 0; (iOvMrk < 50) && !atEnd; iOvMrk++)
            {
                // graph the iOvMrk'th repetition
                if (iOvMrk == 0)
                {
                    xlate = this.AxisScaleWorldToScreen(PlotAxis.Y, ao.DataSetIndex, adjCrds[0]);
                    if ((adjCrds.GetLength(0) <= 1) && (axesType != MarkerOverlay.CoordinateType.Mirror))
                        atEnd = true;
                }
                else
                {
                    switch (axesType)
                    {
                        case MarkerOverlay.CoordinateType.Absolute:  // Absolute
                            xlate = AxisScaleWorldToScreen(PlotAxis.Y, ao.DataSetIndex, adjCrds[iOvMrk]);
                            if (iOvMrk >= (adjCrds.GetLength(0) - 1))
                                atEnd = true;
                            break;
                        case MarkerOverlay.CoordinateType.Differential:  // Differential
                            xlateCoord = axis[1].AdjustValue(xlateCoord, adjCrds[iOvMrk], true);  // coord in unscaled units
                            xlate = AxisScaleWorldToScreen(PlotAxis.Y, ao.DataSetIndex, xlateCoord);  // coord in unscaled units
                            if (iOvMrk >= (adjCrds.GetLength(0) - 1))
                                atEnd = true;
                            break;
                        case MarkerOverlay.CoordinateType.Periodic:  // Periodic
                            xlateCoord = axis[1].AdjustValue(xlateCoord, adjCrds[1], true);  // coord in unscaled units
                            xlate = AxisScaleWorldToScreen(PlotAxis.Y, ao.DataSetIndex, xlateCoord);  // coord in unscaled units
                            // Periodic markers move up the screen for a positive step and stop
                            // above the data area top; otherwise they stop below the bottom. There
                            // is no stall test here, and the 50-repetition cap bounds a zero step.
                            if (DrawingMath.ToFloat(adjCrds[1]) > 0)
                            {
                                if (xlate < dataA.Top)
                                    atEnd = true;
                            }
                            else
                            {
                                if (xlate > dataA.Bottom)
                                    atEnd = true;
                            }
                            break;
                        case MarkerOverlay.CoordinateType.Mirror:  // Mirror
                            float xlFact = DrawingMath.ToFloat(adjCrds[(int)(iOvMrk / 2)]);  // value scale factor to use
                            if ((iOvMrk % 2) != 0)
                                xlFact = -xlFact;
                            xlate = AxisScaleWorldToScreen(PlotAxis.Y, ao.DataSetIndex, xlFact); // coord in unscaled units
                            if (iOvMrk >= (2 * adjCrds.GetLength(0) - 1))
                                atEnd = true;
                            break;
                        default:
                            throw new ArgumentException("Invalid active overlay coordinate type specified.", "type");
                    }
                }

                // draw cursor marker line
                if (ao.LabelStyle == MarkerOverlay.LabelType.Center)
                {
                    grf.DrawLine(oPen, dataA.Left, xlate, glyphR.Left, xlate);
                    grf.DrawLine(oPen, dataA.Right, xlate, glyphR.Right, xlate);
                }
                else
                {
                    grf.DrawLine(oPen, dataA.Left, xlate, dataA.Right, xlate);
                }

                // draw tip
                if (ao.Glyph != null)
                {
                    glyphR.Y = xlate - glyphSize.Height / 2;
                    if (ao.LabelFill)
                        grf.FillRectangle(wBrush, glyphR);
                    grf.DrawImage(ao.Glyph, (float)Math.Round(glyphR.Left + 2.0), (float)Math.Round(glyphR.Top));
                }
                else if (ao.FlagType != PlotCursorFlagType.None)
                {
                    glyphR.Y = xlate - glyphSize.Height / 2;
                    if (ao.LabelFill)
                        grf.FillRectangle(wBrush, glyphR);
                    this.DrawCursorFlag(grf, oPen, new PointF((glyphR.Left + glyphR.Right) / 2, (glyphR.Top + glyphR.Bottom) / 2), ao.FlagType, ao.FlagSize);
                }
                // Unlike on the x marker, a label is drawn in addition to any image or flag when
                // its style is not None, in the same box.
                if ((ao.Label.Length > 0) && (ao.LabelStyle != MarkerOverlay.LabelType.None))
                {
                    glyphR.Y = xlate - glyphSize.Height / 2;
                    if (ao.LabelFill)
                        grf.FillRectangle(wBrush, glyphR);
                    grf.DrawString(ao.Label, fntLabel, bBrush, glyphR, lFormat);
                }
                if (ao.Adjustable)
                {
                    // The hit region is a 6-pixel-tall strip across the data area, joined with the
                    // decoration box.
                    Region reg = new Region(new RectangleF(dataA.Left, xlate - markerR, dataA.Right - dataA.Left, (float)markerR * 2));
                    if ((ao.Glyph != null) || (ao.FlagType != PlotCursorFlagType.None) ||
                        ((ao.Label.Length > 0) && (ao.LabelStyle != MarkerOverlay.LabelType.None)))
                    {
                        reg.Union(glyphR);
                    }
                    ao.AdjustRegionList.Add(reg);
                }
            }
            if (ao.LabelFont != null)
                fntLabel.Dispose();
            wBrush.Dispose();
            bBrush.Dispose();
            oPen.Dispose();
            lFormat.Dispose();
        }

        ///<summary>Draw LabelOverlay object onto the plot area</summary>
        ///<param name="grf">The graphics surface onto which the overlay should be drawn</param>
        ///<param name="ao">The overlay to be drawn</param>
        protected virtual void DrawLabelOverlay(Graphics grf, LabelOverlay ao)
        {
            // Draws a label with an optional leader line. The anchor is converted to screen, the
            // line leaves at LineAngle after an ItemSpace gap, and the text starts another
            // ItemSpace past the line's end.
            Pen bPen = new Pen(ao.LabelColor, 0);
            if (ao.DashLength > 0)
            {
                float[] dashes = { ao.DashLength, ao.DashLength };
                bPen.DashPattern = dashes;
            }
            Brush bBrush = new SolidBrush(ao.LabelColor);
            Font fntLabel;
            if (ao.LabelFont != null)
                fntLabel = new Font(ao.LabelFont.FontFamily.Name, (((Font)ao.LabelFont).Size * this.fScale), ((Font)ao.LabelFont).Style, ((Font)ao.LabelFont).Unit);
            else
                fntLabel = this.activeOverlayFont;
            StringFormat lFormat = new StringFormat();
            lFormat.Alignment = StringAlignment.Center;
            lFormat.LineAlignment = StringAlignment.Center;
            if (ao.LabelVertical)
                lFormat.FormatFlags = StringFormatFlags.DirectionVertical;

            // find screen location of the label anchor
            object[] coord;
            ao.GetCoordinate(out coord);
            PointF ptStart = this.ScaleWorldToScreen(ao.DataSetIndex, coord[axisDataIndex[0]], coord[axisDataIndex[1]], coord[axisDataIndex[2]]);

            // calc components of unit vectors
            double lnAngle = (DrawingMath.DegToRad(ao.LineAngle));
            // Screen y grows downward, so the sine term is subtracted. For example, at 90 degrees
            // with ItemSpace 5 and LineLength 20, the line runs from 5 to 25 pixels above the
            // anchor and the label starts 30 pixels above it.
            float iSin = (float)Math.Sin(lnAngle);
            float iCos = (float)Math.Cos(lnAngle);

            // draw label line
            if (ao.ShowLine && (ao.LineLength > 0))
            {
                PointF pt1 = new PointF(ptStart.X + ao.ItemSpace * iCos, ptStart.Y - ao.ItemSpace * iSin);
                PointF pt2 = new PointF(pt1.X + ao.LineLength * iCos, pt1.Y - ao.LineLength * iSin);
                grf.DrawLine(bPen, pt1, pt2);

                ptStart = pt2;      // make label start where I ended line
            }

            // draw label text
            if (ao.Label.Length > 0)
            {
                PointF ptAnn = new PointF(ptStart.X + ao.ItemSpace * iCos, ptStart.Y - ao.ItemSpace * iSin);
                SizeF lblSize = grf.MeasureString(ao.Label, fntLabel);
                RectangleF rLbl = new RectangleF(ptAnn, lblSize);
                // make text alignment consistent with explosion geometry rules
                if (ao.LabelVertical)
                {
                    // Vertical labels swap the measured width and height so the box matches the
                    // rotated text.
                    rLbl.Width = lblSize.Height;
                    rLbl.Height = lblSize.Width;
                }
                DrawingMath.SetTextAlignment(ao.LineAngle, ref rLbl, ref lFormat);
                string str = lFormat.Alignment.ToString() + "/" + lFormat.LineAlignment.ToString();
                if (ao.LabelVertical)
                {
                    // Vertical text is drawn under a 180-degree rotation about the box centre,
                    // then the transform is reset.
                    Matrix bkotMtx = new Matrix(-1, 0, 0, -1, 0, 0);
                    bkotMtx.Translate((rLbl.Right + rLbl.Left) / 2, (rLbl.Bottom + rLbl.Top) / 2, MatrixOrder.Append);
                    grf.Transform = bkotMtx;
                    grf.DrawString(ao.Label, fntLabel, bBrush, new RectangleF(-rLbl.Width / 2, -rLbl.Height / 2,
                        rLbl.Width, rLbl.Height), lFormat);
                    grf.ResetTransform();
                }
                else
                {
                    grf.DrawString(ao.Label, fntLabel, bBrush, rLbl, lFormat);
                }
            }
            if (ao.LabelFont != null)
                fntLabel.Dispose();
            bBrush.Dispose();
            bPen.Dispose();
            lFormat.Dispose();
        }

        ///<summary>Draw TraceOverlay object onto the plot area</summary>
        ///<param name="grf">The graphics surface onto which the overlay should be drawn</param>
        ///<param name="ao">The overlay to be drawn</param>
        protected virtual void DrawTraceOverlay(Graphics grf, TraceOverlay ao)
        {
            // Draws a trace overlay's points as 2-pixel squares and joins consecutive points with
            // lines. If neither points nor lines are enabled, a message naming the overlay is
            // drawn in the middle of the data area instead.
            int pSz = 1;
            Pen tPen = new Pen(ao.LineColor, (float)ao.LineWidth);
            Pen pPen = new Pen(ao.PointColor, 0f);

            if (!ao.ShowPoints && !ao.ShowLines)
            {
                PointF cPt = new PointF((this.dataArea.Left + this.dataArea.Right) / 2, (this.dataArea.Top + this.dataArea.Bottom) / 2);
                string inox = string.Format(QUAVIREX.Shared.Controls.Properties.Resources.TraceOvly_NoLinesOrPoints, ao.Name);
                SizeF inoxSize = grf.MeasureString(inox, msgFont);

                cPt.X -= inoxSize.Width / 2;
                grf.DrawString(inox, this.msgFont, this.blkBrush, cPt);
                return;
            }
            Data tData = ao.TraceData;
            PointF cpt = Point.Empty;
            for (int i = 0; i < tData.Points; i++)
            {
                object o0, o1, o2;
                tData.GetPoint(i, out o0, out o1, out o2);
                PointF pt = this.ScaleWorldToScreen(ao.DataSetIndex, o0, o1, o2);
                if (ao.ShowPoints)
                {
                    grf.DrawRectangle(pPen, pt.X - pSz, pt.Y - pSz, 2 * pSz, 2 * pSz);
                }

                if (i != 0)
                {
                    // draw a line to this point from the last one
                    if (ao.ShowLines)
                    {
                        grf.DrawLine(tPen, cpt, pt);
                    }
                }
                // The current point becomes the start of the next segment, so the first point
                // draws no line.
                cpt = pt;
            }
            tPen.Dispose();
            pPen.Dispose();
        }
        #endregion

        #region User Interface Methods
        /// <summary>
        /// Designer setup: applies resources to the two menu items and keeps the cursor display
        /// child at the front of the control order.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuavirexPlotXYY));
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
            // QuavirexPlotXYY
            // 
            this.Name = "QuavirexPlotXYY";
            this.Controls.SetChildIndex(this.cursorDisplay, 0);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        ///<summary>
        ///Determine the click location in the plot
        ///</summary>
        ///<param name="pt">The click point</param>
        ///<param name="tickRect">An output of the rectangle of the tick for axis-min/axis-max clicks</param>
        ///<returns>The click type for the point</returns>
        protected override PlotClickType ClickType(Point pt, out RectangleF tickRect)
        {
            // see if an axis-min or axis-max tick mark was clicked...
            tickRect = RectangleF.Empty;
            // Classifies a control point. Axis min and max click marks are tested first, for x,
            // then y, then yy. Otherwise the bands are tried in order: cursor-info strip at the
            // top, left pane, right pane, yy strip, data area, y strip and x strip; the first
            // match wins, and anything else is Inactive.
            PlotClickType clType;
            RectangleF tRect;
            Axis.ClickMarkType tType;
            if (((Axis)this.axis[0]).PointInMinMaxClickMark(pt, out tRect, out tType))
            {
                tickRect = tRect;
                if (tType == Axis.ClickMarkType.Minimum)
                    return PlotClickType.X_AxisMinTick;
                else if (tType == Axis.ClickMarkType.Maximum)
                    return PlotClickType.X_AxisMaxTick;
            }
            if (((Axis)this.axis[1]).PointInMinMaxClickMark(pt, out tRect, out tType))
            {
                tickRect = tRect;
                if (tType == Axis.ClickMarkType.Minimum)
                    return PlotClickType.Y_AxisMinTick;
                else if (tType == Axis.ClickMarkType.Maximum)
                    return PlotClickType.Y_AxisMaxTick;
            }
            if (((Axis)this.axis[2]).PointInMinMaxClickMark(pt, out tRect, out tType))
            {
                tickRect = tRect;
                if (tType == Axis.ClickMarkType.Minimum)
                    return PlotClickType.YY_AxisMinTick;
                else if (tType == Axis.ClickMarkType.Maximum)
                    return PlotClickType.YY_AxisMaxTick;
            }

            // check cursor info area
            if (pt.Y < (2 + this.extraTopBorder + this.fCursInfoHt))
                clType = PlotClickType.CursorInfo;

            // check left overlay area
            else if (pt.X < (this.xSpare / 2 + this.extraLeftBorder + this.leftOverlayWidth))
                clType = PlotClickType.LeftOverlayPane;

            // check right overlay area
            else if (pt.X > (this.Size.Width - this.rightOverlayWidth - this.extraRightBorder - this.xSpare / 2))
                clType = PlotClickType.RightOverlayPane;

            // check YY-axis
            else if (((pt.X > ((this.Size.Width - this.rightOverlayWidth - this.extraRightBorder - this.xSpare / 2) - this.borderGap - this.fYYAxisWd))) &&
            (pt.Y >= (this.ySpare / 2 + this.extraTopBorder + this.fCursInfoHt + this.borderGap)) &&
            (pt.Y < (this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - this.fLegendHt)))
                clType = PlotClickType.YY_Axis;
            // check data area
            else if ((pt.X >= (this.xSpare / 2 + this.extraLeftBorder + this.leftOverlayWidth + this.fYAxisWd)) &&
            (pt.X < (this.Size.Width - this.borderGap - this.fCursInfoWd - this.rightOverlayWidth - this.extraRightBorder - this.xSpare / 2 - this.fYYAxisWd)) &&
            (pt.Y >= (this.ySpare / 2 + this.extraTopBorder + this.fCursInfoHt + this.borderGap)) &&
            (pt.Y < (this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - this.fLegendHt)))
                clType = PlotClickType.DataArea;
            // check y-axis
            else if ((pt.X >= (this.xSpare / 2 + this.extraLeftBorder + this.leftOverlayWidth)) &&
            (pt.X <= (this.xSpare / 2 + this.extraLeftBorder + this.leftOverlayWidth + this.fYAxisWd)) &&
            (pt.Y >= (this.ySpare / 2 + this.extraTopBorder + this.fCursInfoHt + this.borderGap)) &&
            (pt.Y < (this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - this.fLegendHt)))
                clType = PlotClickType.Y_Axis;
            // check x-axis
            else if ((pt.X > ((this.xSpare / 2 + this.extraLeftBorder + this.fYAxisWd + this.leftOverlayWidth))) &&
            (pt.X < (this.Size.Width - this.xSpare / 2 - this.extraRightBorder - this.rightOverlayWidth - this.borderGap - this.fYYAxisWd)) &&
            (pt.Y >= (this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - this.fLegendHt)))
                clType = PlotClickType.X_Axis;

            // otherwise the click area is inactive
            else
                clType = PlotClickType.Inactive;

            // Because the yy strip is tested before the data area, they share a boundary. With
            // width 600, no panes, cursor info or extra borders, border gap 8 and a 60-pixel yy
            // frame, x from 533 up is YY_Axis and x below 532 in the data rows is DataArea.
            return (clType);
        }

        ///<summary>
        ///Get the world coordinates of the specified plot location
        ///</summary>
        ///<param name="pt">Mouse cursor point (in pixels relative to the upper left corner of the plotting area)</param>
        ///<param name="x">x coordinate in current units</param>
        ///<param name="y">y coordinate in current units</param>
        ///<param name="yy">yy-coordinate in current units</param>
        ///<param name="dt">DateTime for x</param>
        protected virtual void PointCoords(Point pt, out float? x, out float? y, out float? yy, out DateTime dt)
        {
            // Outputs stay null, and dt stays DateTime.MinValue, unless the point lies in the
            // relevant band: x needs the point between the two vertical frames, and y and yy need
            // it above the x frame and below the cursor-info height. A DateTime x axis fills dt
            // instead of x. Conversions use data set 0.
            x = null;
            y = null;
            yy = null;
            dt = DateTime.MinValue;

            if ((pt.X > (this.xSpare / 2 + this.extraLeftBorder + this.leftOverlayWidth + this.fYAxisWd)) &&
            (pt.X < (this.Size.Width - this.xSpare / 2 - this.extraRightBorder - this.rightOverlayWidth - this.fYYAxisWd)))
            {
                object o1 = this.AxisScreenToWorld(PlotAxis.X, 0, pt.X);
                if (o1 is DateTime)
                    dt = (DateTime)o1;
                else
                    x = DrawingMath.ToFloat(o1);
            }
            if ((pt.Y >= this.fCursInfoHt) && (pt.Y < (this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - this.fLegendHt)))
            {
                object o2 = this.AxisScreenToWorld(PlotAxis.Y, 0, pt.Y);
                y = DrawingMath.ToFloat(o2);

                object o3 = this.AxisScreenToWorld(PlotAxis.YY, 0, pt.Y);
                yy = DrawingMath.ToFloat(o3);
            }
        }

        ///<summary>Handle mouse click</summary>
        ///<param name="e">Mouse event information</param>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // The base handler runs first; this one then chooses between starting a zoom, showing
            // right-click menus, dragging overlays and cursors, and placing cursors.
            base.OnMouseDown(e);

            // get rid of input focus in numeric text fields
            if (this.ActiveControl != null)
            {
                this.ActiveControl = null;
            }

            // check for modifier keys
            bool ctrl = (((ModifierKeys & Keys.Control) == Keys.Control));
            bool shift = (((ModifierKeys & Keys.Shift) == Keys.Shift));
            bool alt = (((ModifierKeys & Keys.Alt) == Keys.Alt));
            Point pt = new Point(e.X, e.Y);

            // While an area-zoom drag is in progress, further presses are ignored.
            if (this.mouseZoomDrag)
                return;

            // IF the user clicked on the plot, go on to click processing.
            PlotClickType clType;  // axis clicked on
            RectangleF tickRect;
            clType = ClickType(pt, out tickRect);  // get click information

            // take no other action unless ctrl, shift, alt are all up
            if (!ctrl && !shift && !alt)
            {
                // A plain left click on an axis min or max mark ends handling here, before any
                // cursor or marker is moved.
                if ((e.Button == MouseButtons.Left) && ((clType == PlotClickType.X_AxisMinTick) ||
                (clType == PlotClickType.X_AxisMaxTick) ||
                (clType == PlotClickType.Y_AxisMinTick) ||
                (clType == PlotClickType.Y_AxisMaxTick) ||
                (clType == PlotClickType.YY_AxisMinTick) ||
                (clType == PlotClickType.YY_AxisMaxTick)))
                {
                    return;
                }
            }
            if (!ctrl && shift && !alt)
            {
                // Shift with the left button starts an area zoom when the zoom mode still has room
                // to zoom: Area needs the x or y axis above its minimum range, horizontal-only
                // needs x, and vertical-only needs y.
                if ((this.areaZoom == AreaZoomMode.Area && (!this.axis[0].AtMinRange ||
                !this.axis[1].AtMinRange)) || (this.areaZoom == AreaZoomMode.HorzOnly && !this.axis[0].AtMinRange) || (this.areaZoom == AreaZoomMode.VertOnly && !this.axis[1].AtMinRange))
                {
                    if ((e.Button == MouseButtons.Left) && (this.CanInitAreaZoom(pt, clType)))
                    {
                        // initiate area zoom...
                        this.mouseZoomDrag = true;
                        // The mouse is captured so the drag continues outside the control. The
                        // zoom and data areas are frozen for clamping, the last point is marked
                        // invalid with -1 so nothing is drawn yet, and the context menu is removed
                        // for the drag.
                        this.Capture = true;
                        this.Cursor = DrawingTools.ZoomRectCursor;
                        this.rMouseZoomArea = this.MouseZoomArea;
                        this.rMouseDataArea = this.MouseDataArea;
                        this.ptMouseZoomStart = pt;
                        this.ptMouseZoomLast.X = -1;
                        this.ptMouseZoomLast.Y = -1;
                        this.ContextMenu = null;
                        return;
                    }
                }
            }
            if (!ctrl && !shift && !alt && (e.Button == MouseButtons.Right))
            {
                // The right-click point and its axis values are stored for the menu handlers,
                // which zoom about them.
                this.rtClickPoint = pt;
                this.PointCoords(pt, out this.rtClickCoordX, out this.rtClickCoordY,
                    out this.rtClickCoordYY, out this.rtClickDateTimeX);
                // Menu building has three steps: the control prepares items for the clicked
                // region, the host may edit the menu through NotifyRightClicks, and then region
                // items are appended.
                this.mnuRightClick.Items.Clear();
                if (clType == PlotClickType.YY_Axis)
                    this.PrepMenuRtClkYYAxis();
                else if (clType == PlotClickType.Y_Axis)
                    this.PrepMenuRtClkYAxis();
                else if (clType == PlotClickType.X_Axis)
                    this.PrepMenuRtClkXAxis();
                else if (clType == PlotClickType.DataArea)
                    this.PrepMenuRtClkBody();
                else if (clType == PlotClickType.LeftOverlayPane ||
                         clType == PlotClickType.RightOverlayPane)
                {
                    this.PrepMenuRtClkOvlyPane();
                }
                this.NotifyRightClicks(clType, this.rtClickPoint, ref this.mnuRightClick);
                if (clType == PlotClickType.YY_Axis)
                    this.AppendMenuRtClkYYAxis();
                else if (clType == PlotClickType.Y_Axis)
                    this.AppendMenuRtClkYAxis();
                else if (clType == PlotClickType.X_Axis)
                    this.AppendMenuRtClkXAxis();
                else if (clType == PlotClickType.DataArea)
                    this.AppendMenuRtClkBody();
                else if (clType == PlotClickType.LeftOverlayPane ||
                         clType == PlotClickType.RightOverlayPane)
                {
                    this.AppendMenuRtClkOvlyPane();
                }
                // The menu is shown at the click point converted to screen coordinates.
                Point scM = this.PointToScreen(new Point(e.X, e.Y));
                this.mnuRightClick.Show(scM);

                return;
            }

            // allow movement of cursors etc. only if there are data
            if (e.Button == MouseButtons.Left && this.dataSetList.Count > 0 &&
                (e.X > this.xSpare / 2 + this.extraLeftBorder + this.fYAxisWd + this.leftOverlayWidth - 3))
            {
                // Left clicks with data act only slightly right of the y frame and above the x
                // frame; the 3-pixel margins let a click on an axis edge still grab a cursor or
                // marker.
                if (pt.Y < (this.Size.Height - this.ySpare / 2 - this.extraBottomBorder - this.fXAxisHt - this.fLegendHt + 3))
                {
                    // Marker overlays are checked before cursors: the first adjust region
                    // containing the point starts a drag of that marker repetition, with mouse
                    // capture.
                    foreach (ActiveOverlay ovly in this.activeOvlyList)
                    {
                        MarkerOverlay ao = ovly as MarkerOverlay;
                        if (ao != null)
                        {
                            for (int i = 0; i < ao.AdjustRegionList.Count; i++)
                            {
                                if (((Region)ao.AdjustRegionList[i]).IsVisible(pt))
                                {
                                    this.dragOverlay = ao;
                                    this.dragOvlyMarkerIndex = i;
                                    this.bOvlyDrag = true;
                                    this.Capture = true;
                                    return;
                                }
                            }
                        }
                    }
                    // Otherwise, a click inside an existing cursor's bounds starts dragging it. In
                    // harmonic and sideband modes, dragging a cursor that has a Reference set
                    // moves all cursors together.
                    if (!ctrl && !shift && modeCursors != PlotCursorMode.Off)
                    {
                        // if user clicks on an older cursor then move it
                        for (int j = 0; j < this.cursorsList.Count; j++)
                        {
                            Cursor crsr = (Cursor)this.cursorsList[j];
                            Region cReg = crsr.Bounds;
                            if ((cReg != null) && cReg.IsVisible(pt))
                            {
                                if (this.modeCursors == PlotCursorMode.Harmonic ||
                                this.modeCursors == PlotCursorMode.Sideband)
                                {
                                    if (crsr.Reference != null)
                                        // all cursors controlled by ref cur
                                        this.bCursorDragAll = true;
                                }
                                this.bCursorDrag = true;
                                this.Capture = true;
                                this.iDragCursor = j;
                                return;
                            }
                        }
                    }

                    if (!ctrl && !shift && modeCursors != PlotCursorMode.Off)
                    {
                        // if the user clicks on an existing data point then move the cursor there...
                        Point pt2 = new Point(e.X, e.Y);
                        int idx = -1, iRel, iX;
                        object oX, oY, oYY;
                        float tRng;

                        // Otherwise the nearest data point is located. Scanning the list leaves
                        // solC and refC at the last main and last reference cursor.
                        if (this.LocateCursor(pt2, ref idx, out iX, out iRel, out tRng, out oX, out oY, out oYY))
                        {
                            Cursor miCur = null;
                            int refC = -1, solC = -1;
                            for (int j = 0; j < this.cursorsList.Count; j++)
                            {
                                miCur = (Cursor)this.cursorsList[j];
                                if (miCur.Reference == null)
                                    solC = j;
                                else
                                    refC = j;
                            }
                            // Alt in differential mode with a main cursor present places the
                            // reference cursor, creating one linked to the main cursor if none
                            // exists; the host is told of the reference move.
                            if ((solC >= 0) && alt && (this.modeCursors == PlotCursorMode.Differential))
                            {
                                if (refC < 0)
                                {
                                    miCur = new Cursor();
                                    refC = this.cursorsList.Add(miCur);
                                    miCur.Reference = (Cursor)this.cursorsList[solC];
                                }
                                else
                                {
                                    miCur = (Cursor)this.cursorsList[refC];
                                }
                                miCur.SetValues(oX, oY, oYY, idx, iX, iRel, tRng);
                                this.NotifyReferenceCursorMove(idx, iX, iRel, tRng, oX, oY, oYY, false);
                                this.AdjustCursorTraces(true);
                            }
                            else if (!alt)
                            {
                                // A click without Alt places the main cursor, creating it if
                                // needed. The host gets the cursor move, plus a point selection
                                // when iRel is negative or a deselection otherwise. Alt in any
                                // other situation changes no cursor.
                                if (solC < 0)
                                {
                                    miCur = new Cursor();
                                    miCur.Reference = null;
                                    solC = this.cursorsList.Add(miCur);
                                }
                                else
                                {
                                    miCur = (Cursor)this.cursorsList[solC];
                                }
                                miCur.SetValues(oX, oY, oYY, idx, iX, iRel, tRng);
                                this.NotifyCursorMove(idx, iX, iRel, tRng, oX, oY, oYY, false);
                                if (iRel < 0)
                                    this.NotifyPointSelection(idx, iX, oX, oY, oYY, false);
                                else
                                    this.NotifyPointDeselection();
                                this.AdjustCursorTraces(false);
                            }

                            this.UpdateCursorDisplay();
                            this.RefreshCursors();
                        }
                    }
                }
            }
        }

        ///<summary>Handle mouse scroll wheel</summary>
        ///<param name="e">Mouse event information</param>
        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            // Acts only when no other control has handled the wheel event, and marks it handled
            // when it zooms.
            bool bHndl = ((HandledMouseEventArgs)e).Handled;
            if (!bHndl)
            {
                // no other control has requested processing
                Point pt = new Point(e.X, e.Y);

                // where is the mouse?
                PlotClickType clType;  // axis clicked on
                RectangleF tickRect;
                float? x, y, yy;
                DateTime dt;
                int n;
                clType = ClickType(pt, out tickRect);
                dt = DateTime.MinValue;
                PointCoords(pt, out x, out y, out yy, out dt);

                // on DataArea or XAxis zoom x-axis
                n = e.Delta / 120;

                // n counts whole wheel notches of 120 units each. A delta of 240 gives 2 and -120
                // gives -1, and only the sign matters; a partial delta such as 60 gives 0 and
                // zooms nothing.
                if (n != 0)
                {
                    // Over the data area all three axes zoom, each about the pointer's value when
                    // PointCoords found one and about the axis default otherwise; over an axis
                    // strip, only that axis zooms.
                    if (clType == PlotClickType.DataArea)
                    {
                        if (n > 0)
                        {
                            if (x.HasValue)
                                this.XAxis.ZoomIn(x);
                            else if (dt > DateTime.MinValue)
                                this.XAxis.ZoomIn(dt);
                            else
                                this.XAxis.ZoomIn();
                            if (y.HasValue)
                                this.YAxis.ZoomIn(y);
                            else
                                this.YAxis.ZoomIn();
                            if (yy.HasValue)
                                this.YYAxis.ZoomIn(yy);
                            else
                                this.YYAxis.ZoomIn();
                        }
                        else
                        {
                            if (x.HasValue)
                                this.XAxis.ZoomOut(x);
                            else
                                this.XAxis.ZoomOut();
                            if (y.HasValue)
                                this.YAxis.ZoomOut(y);
                            else
                                this.YAxis.ZoomOut();
                            if (yy.HasValue)
                                this.YYAxis.ZoomOut(yy);
                            else
                                this.YYAxis.ZoomOut();
                        }
                        ((HandledMouseEventArgs)e).Handled = true;
                    }
                    else if (clType == PlotClickType.X_Axis)
                    {
                        if (n > 0)
                        {
                            if (x.HasValue)
                                this.XAxis.ZoomIn(x);
                            else
                                this.XAxis.ZoomIn();
                        }
                        else
                        {
                            if (x.HasValue)
                                this.XAxis.ZoomOut(x);
                            else
                                this.XAxis.ZoomOut();
                        }
                        ((HandledMouseEventArgs)e).Handled = true;
                    }
                    else if (clType == PlotClickType.Y_Axis)
                    {
                        if (n > 0)
                        {
                            if (y.HasValue)
                                this.YAxis.ZoomIn(y);
                            else
                                this.YAxis.ZoomIn();
                        }
                        else
                        {
                            if (y.HasValue)
                                this.YAxis.ZoomOut(y);
                            else
                                this.YAxis.ZoomOut();
                        }
                        ((HandledMouseEventArgs)e).Handled = true;
                    }
                    else if (clType == PlotClickType.YY_Axis)
                    {
                        if (n > 0)
                        {
                            if (yy.HasValue)
                                this.YYAxis.ZoomIn(yy);
                            else
                                this.YYAxis.ZoomIn();
                        }
                        else
                        {
                            if (yy.HasValue)
                                this.YYAxis.ZoomOut(yy);
                            else
                                this.YYAxis.ZoomOut();
                        }
                        ((HandledMouseEventArgs)e).Handled = true;
                    }
                }

                // The base handler is called only when the event was not already handled on entry.
                base.OnMouseWheel(e);
            }
        }

        ///<summary>Handle mouse movement</summary>
        ///<param name="e">Mouse event information</param>
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            // During an area-zoom drag, a point inside the zoom area is clamped to the data area;
            // for example, x 470 with a data area from 50 to 450 becomes 450. A point outside
            // marks the last point invalid so the rectangle disappears. Invalidate plus Update
            // repaints at once.
            if (this.mouseZoomDrag)
            {
                Point pt = new Point(e.X, e.Y);
                if (this.rMouseZoomArea.Contains(pt))
                {
                    if (pt.X < this.rMouseDataArea.Left)
                    {
                        pt.X = this.rMouseDataArea.Left;
                    }
                    if (pt.X > this.rMouseDataArea.Right)
                    {
                        pt.X = this.rMouseDataArea.Right;
                    }
                    if (pt.Y < this.rMouseDataArea.Top)
                    {
                        pt.Y = this.rMouseDataArea.Top;
                    }
                    if (pt.Y > this.rMouseDataArea.Bottom)
                    {
                        pt.Y = this.rMouseDataArea.Bottom;
                    }
                    this.ptMouseZoomLast = pt;
                }
                else
                {
                    this.ptMouseZoomLast.X = -1; this.ptMouseZoomLast.Y = -1;
                }
                this.Invalidate();
                this.Update();
            }
            else if (this.bOvlyDrag)
            {
                // dragging an active overlay
                // NOTE: we delegate to the active overlay to clamp to the plot area width in the case of normally proportional markers; for normally inverted markers, we must restrict here
                float posPix;
                // A dragged marker's pixel is clamped to the data area along its axis, converted
                // to an unscaled world value against data set 0, and sent to the overlay as a
                // non-final adjustment.
                if (this.dragOverlay.Axis == PlotAxis.X)
                {
                    posPix = e.X;
                    if (posPix < this.dataArea.Left)
                    {
                        posPix = this.dataArea.Left;
                    }
                    if (posPix > this.dataArea.Right)
                    {
                        posPix = this.dataArea.Right;
                    }
                }
                else
                {
                    posPix = e.Y;
                    if (posPix < this.dataArea.Top)
                    {
                        posPix = this.dataArea.Top;
                    }
                    if (posPix > this.dataArea.Bottom)
                    {
                        posPix = this.dataArea.Bottom;
                    }
                }
                object val = this.AxisUnscaleScreenToWorld(this.dragOverlay.Axis, 0, posPix);
                this.dragOverlay.AdjustCoordinate(this.dragOvlyMarkerIndex, val, false);
            }
            else if (this.bCursorDrag)
            {
                // dragging a cursor
                object o1, o2, o3;
                Point pt = new Point(e.X, e.Y);
                int newIdx = -1, relIdx, xIdx;
                float tFrac;

                // The cursor moves only when the located point differs from its current indexes or
                // fraction, which avoids redraws for motion within the same position.
                if (LocateCursor(pt, ref newIdx, out xIdx, out relIdx, out tFrac, out o1, out o2, out o3))
                {
                    Cursor aCur = (Cursor)cursorsList[iDragCursor];
                    int o0Idx, o1Idx, o2Idx;
                    float tFr;
                    aCur.GetIndexes(out o0Idx, out o1Idx, out o2Idx, out tFr);
                    if ((newIdx != o0Idx) || (xIdx != o1Idx) || (relIdx != o2Idx) || (tFrac != tFr))
                    {
                        if (bCursorDragAll == false)     // no smart drag
                        {
                            aCur.SetValues(o1, o2, o3, newIdx, xIdx, relIdx, tFrac);
                        }
                        else
                        {
                            // move all other cursors simultaneously relative to reference cursor
                            PointF pNew = this.WorldToScreen(newIdx, o1, o2, o3);
                            // Moving all cursors: the pixel offset between the new location and
                            // the dragged cursor's old position is added to each cursor's screen
                            // point, mapped with the dragged cursor's data set, and each cursor is
                            // relocated to the data point found there. A cursor for which no point
                            // is found keeps its position.
                            object oR, oD, oT;
                            aCur.GetValues(out oR, out oD, out oT);
                            PointF pRef = this.WorldToScreen(o0Idx, oR, oD, oT);
                            float pXd = pNew.X - pRef.X;
                            float pYd = pNew.Y - pRef.Y;

                            for (int i = 0; i < cursorsList.Count; i++)
                            {
                                aCur = (Cursor)cursorsList[i];
                                aCur.GetValues(out oR, out oD, out oT);
                                pRef = this.WorldToScreen(o0Idx, oR, oD, oT);
                                pRef.X = pRef.X + pXd;
                                pRef.Y = pRef.Y + pYd;
                                if (LocateCursor(pRef, ref newIdx, out xIdx, out relIdx, out tFrac, out o1, out o2, out o3))
                                {
                                    aCur.SetValues(o1, o2, o3, newIdx, xIdx, relIdx, tFrac);
                                }
                            }
                        }
                        this.UpdateCursorDisplay();
                        this.RefreshCursors();
                    }
                }
            }

            // The base handler always runs after this control's drag handling.
            base.OnMouseMove(e);
        }

        ///<summary>Handle mouse release</summary>
        ///<param name="e">Mouse event information</param>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Ending an area zoom releases capture and restores the pointer. Zooming happens
                // only when the release is inside the zoom area and a non-empty rectangle was
                // drawn.
                if (this.mouseZoomDrag)
                {
                    this.mouseZoomDrag = false;
                    this.Capture = false;
                    this.Cursor = Cursors.Default;
                    Point pt = new Point(e.X, e.Y);

                    if (this.rMouseZoomArea.Contains(pt))
                    {
                        if ((!this.lastAreaZoomRect.IsEmpty) && (this.lastAreaZoomRect.Height > 0) && (this.lastAreaZoomRect.Width > 0))
                        {
                            // entire area does not have to be zoomed - so
                            // vertical or horizontal limit are employed if occured
                            if (pt.X < this.rMouseDataArea.Left)
                            {
                                pt.X = this.rMouseDataArea.Left;
                            }
                            if (pt.X > this.rMouseDataArea.Right)
                            {
                                pt.X = this.rMouseDataArea.Right;
                            }
                            if (pt.Y < this.rMouseDataArea.Top)
                            {
                                pt.Y = this.rMouseDataArea.Top;
                            }
                            if (pt.Y > this.rMouseDataArea.Bottom)
                            {
                                pt.Y = this.rMouseDataArea.Bottom;
                            }
                            this.ptMouseZoomLast = pt;
                            Rectangle r = DrawingMath.NormalizeRectangle(this.ptMouseZoomStart, this.ptMouseZoomLast);
                            // Each side must reach minMouseZoomSize unless the mode ignores that
                            // direction. For example, with a minimum of 5, a 40 by 2 rectangle
                            // zooms in horizontal-only mode but not in Area mode.
                            if ((r.Width >= minMouseZoomSize || this.areaZoom == AreaZoomMode.VertOnly) &&
                            (r.Height >= minMouseZoomSize || this.areaZoom == AreaZoomMode.HorzOnly))
                            {
                                this.DoAreaZoom(r);
                            }
                        }
                    }
                    // The rectangle is cleared and the control repainted whether or not a zoom
                    // took place.
                    this.lastAreaZoomRect = Rectangle.Empty;
                    this.Invalidate();
                }
                // Ending an overlay drag clamps and converts the release point as during the drag,
                // but sends it as the final adjustment, then clears the drag state and redraws the
                // overlays.
                if (this.bOvlyDrag)
                {
                    this.bOvlyDrag = false;
                    this.Capture = false;
                    float posPix;
                    if (this.dragOverlay.Axis == PlotAxis.X)
                    {
                        posPix = e.X;
                        if (posPix < this.dataArea.Left)
                        {
                            posPix = this.dataArea.Left;
                        }
                        if (posPix > this.dataArea.Right)
                        {
                            posPix = this.dataArea.Right;
                        }
                    }
                    else
                    {
                        posPix = e.Y;
                        if (posPix < this.dataArea.Top)
                        {
                            posPix = this.dataArea.Top;
                        }
                        if (posPix > this.dataArea.Bottom)
                        {
                            posPix = this.dataArea.Bottom;
                        }
                    }
                    object val = this.AxisUnscaleScreenToWorld(this.dragOverlay.Axis, 0, posPix);
                    this.dragOverlay.AdjustCoordinate(this.dragOvlyMarkerIndex, val, true);
                    this.dragOverlay = null;
                    this.dragOvlyMarkerIndex = -1;
                    this.RefreshActiveOverlays();
                }
                else if (this.bCursorDrag)
                {
                    // Ending a cursor drag clears the drag state first, redraws, then reports the
                    // final position: a reference cursor as a reference move, a main cursor as a
                    // move plus a point selection or deselection.
                    Cursor crsr = (Cursor)cursorsList[iDragCursor];
                    this.bCursorDrag = false;
                    this.Capture = false;
                    this.bCursorDragAll = false;
                    this.iDragCursor = -1;

                    // redraw the cursor display with current data values
                    this.UpdateCursorDisplay();
                    this.RefreshCursors();
                    object o1, o2, o3;
                    int idx, xIdx, relIdx;
                    float tFrac;
                    crsr.GetIndexes(out idx, out xIdx, out relIdx, out tFrac);
                    crsr.GetValues(out o1, out o2, out o3);
                    if (crsr.Reference != null)
                    {
                        this.NotifyReferenceCursorMove(idx, xIdx, relIdx, tFrac, o1, o2, o3, false);
                    }
                    else
                    {
                        this.NotifyCursorMove(idx, xIdx, relIdx, tFrac, o1, o2, o3, false);
                        if (relIdx < 0)
                            this.NotifyPointSelection(idx, xIdx, o1, o2, o3, false);
                        else
                            this.NotifyPointDeselection();
                    }
                }
            }
            base.OnMouseUp(e);
        }
        #region Position Zoom
        protected virtual void DoAreaZoom(Rectangle rZoom)
        {
            // The zoom rectangle corners are converted to unscaled world values against data set
            // 0. When areaZoomEvents is set, the host receives the corners and the axes are left
            // alone.
            object[] oSt = this.UnscaleScreenToWorld(0, new PointF(rZoom.Left, rZoom.Top));
            object[] oEn = this.UnscaleScreenToWorld(0, new PointF(rZoom.Right, rZoom.Bottom));

            if (areaZoomEvents)
            {
                this.NotifyAreaZoomRequest(oSt, oEn);
                return;
            }

            if (this.areaZoom == AreaZoomMode.HorzOnly || this.areaZoom == AreaZoomMode.Area)
            {
                if (!this.axis[0].AtMinRange)
                {
                    // Date-time x axes get the span between the corners and the earlier corner as
                    // the start. Numeric axes get the absolute difference and the smaller value:
                    // corners 30 and 10 give span 20 and offset 10.
                    if (axis[0] is DateTimeAxis)
                    {
                        // compute time between corners
                        TimeSpan spn = (DateTime)oEn[0] - (DateTime)oSt[0];
                        if (spn.Ticks < 0)
                            spn = -spn;
                        DateTime dtSt = ((DateTime)oEn[0] < (DateTime)oSt[0]) ? (DateTime)oEn[0] : (DateTime)oSt[0];
                        this.axis[this.axisDataIndex[0]].SetRangeOffset(spn, dtSt);
                    }
                    else
                    {
                        float span = Math.Abs(DrawingMath.ToFloat(oEn[0]) - DrawingMath.ToFloat(oSt[0]));
                        float offset = Math.Min(DrawingMath.ToFloat(oEn[0]), DrawingMath.ToFloat(oSt[0]));
                        this.axis[this.axisDataIndex[0]].SetRangeOffset(span, offset);
                    }
                }
            }
            if (this.areaZoom == AreaZoomMode.VertOnly || this.areaZoom == AreaZoomMode.Area)
            {
                // The vertical zoom applies to both y and yy, each taken from the corners' own
                // coordinates on that axis. Neither is changed unless both can still zoom.
                if (!this.axis[1].AtMinRange && !this.axis[2].AtMinRange)
                {
                    float span = Math.Abs(DrawingMath.ToFloat(oEn[1]) - DrawingMath.ToFloat(oSt[1]));
                    float offset = Math.Min(DrawingMath.ToFloat(oEn[1]), DrawingMath.ToFloat(oSt[1]));
                    this.axis[this.axisDataIndex[1]].SetRangeOffset(span, offset);

                    span = Math.Abs(DrawingMath.ToFloat(oEn[2]) - DrawingMath.ToFloat(oSt[2]));
                    offset = Math.Min(DrawingMath.ToFloat(oEn[2]), DrawingMath.ToFloat(oSt[2]));
                    this.axis[this.axisDataIndex[2]].SetRangeOffset(span, offset);
                }
            }
            // A range refresh redraws with the new axis ranges.
            this.RefreshDisplay(LayoutChange.Range);
        }
        #endregion
        #endregion

        #region YY Axis
        /// <summary>
        /// Right-click menu zoom on the yy axis: about the yy value under the right-click when one
        /// was recorded, otherwise about the axis default.
        /// </summary>
        protected void YYAxisZoomIn_Click(object sender, System.EventArgs e)
        {
            if (rtClickCoordYY != null)
                YYAxis.ZoomIn(rtClickCoordYY);
            else
                YYAxis.ZoomIn();
        }

        protected void YYAxisZoomOut_Click(object sender, System.EventArgs e)
        {
            if (rtClickCoordYY != null)
                YYAxis.ZoomOut(rtClickCoordYY);
            else
                YYAxis.ZoomOut();
        }

        /// <summary>
        /// Pan handlers shift the yy axis range one step up or down.
        /// </summary>
        protected void YYAxisPanUp_Click(object sender, System.EventArgs e)
        {
            YYAxis.PanUp();
        }

        protected void YYAxisPanDown_Click(object sender, System.EventArgs e)
        {
            YYAxis.PanDown();
        }
        #endregion

        #region YY Axis
        ///<summary>The yy (vertical alternate) axis object</summary>
        [System.ComponentModel.Description("YY (vertical alternate) axis")]
        [System.ComponentModel.Category("Plot")]
        public Axis YYAxis
        {
            get { return this.axis[2]; }
            set
            {
                // Setting installs the new axis in the yy slot through SetAxis and then sets its
                // tick orientation flag.
                this.SetAxis(PlotAxis.YY, value);
                this.axis[2].PerpendicularTicks = !this.bYTickLabelVert;
            }
        }

        ///<summary>Reset the plot for a new data set</summary>
        public override void ResetPlot()
        {
            // Recomputes the full ranges of all three axes from the data sets and overlays, clears
            // tick formats and cursors, applies any auto-fit to the visible x range, and refreshes
            // everything.
            this.forceRescale = false;
            for (int i = 0; i < 3; i++)
                sAxisTickFormat[i] = "";
            this.ClearCursors(false);
            int nPts = 0;
            object[] min = new object[3];
            object[] max = new object[3];
            DataSet dSet = null;
            FrequencyAxis fXaxis = this.XAxis as FrequencyAxis;
            bool bCvtOrders = false;
            if (fXaxis != null)
            {
                DataTransforms dt = DataTransforms.None;
                double[] dX = null;
                fXaxis.GetTransforms(out dt, out dX);
                // Order conversion is active when the frequency x axis has the HzToOrders
                // transform.
                bCvtOrders = ((dt & DataTransforms.HzToOrders) != 0);
            }
            // noData stays true unless some data set has more than one point.
            bool noData = true;
            for (int i = 0; i < this.dataSetList.Count; i++)
            {
                dSet = (DataSet)this.dataSetList[i];
                if (dSet.data.Points > 1)
                {
                    noData = false;
                    break;
                }
            }

            if (bCvtOrders)
            {
                object minOrder = null;
                object maxOrder = null;
                for (int i = 0; i < this.dataSetList.Count; i++)
                {
                    dSet = (DataSet)this.dataSetList[i];
                    nPts = nPts + dSet.data.Points;
                    dSet.data.GetDataLimits(axisDataIndex[0], out minOrder, out maxOrder);
                    double minVal = DrawingMath.ToDouble(minOrder);
                    double maxVal = DrawingMath.ToDouble(maxOrder);
                    double rpm = dSet.data.RPM;
                    if (rpm > 0)
                    {
                        // In order mode, each set's x limits are rescaled from its own RPM to the
                        // axis RPM: value * 60 / rpm * axisRpm / 60 equals value * axisRpm / rpm,
                        // so 100 at 3000 rpm with an axis RPM of 1500 becomes 50. Sets with an RPM
                        // of zero or less keep their limits.
                        minVal = minVal * 60.0d / rpm * fXaxis.RPM / 60.0d;
                        maxVal = maxVal * 60.0d / rpm * fXaxis.RPM / 60.0d;
                    }
                    // The first set seeds the x limits, and later sets widen them.
                    if (i == 0)
                    {
                        min[0] = minVal;
                        max[0] = maxVal;
                    }
                    else
                    {
                        if (minVal < DrawingMath.ToDouble(min[0]))
                            min[0] = minVal;
                        if (maxVal > DrawingMath.ToDouble(max[0]))
                            max[0] = maxVal;
                    }

                    // The y and yy limits are overwritten by each set when there is no real data
                    // or only one set, so the last set's limits stand; otherwise they are widened
                    // set by set.
                    if (noData || this.dataSetList.Count <= 1)
                    {
                        dSet.data.GetDataLimits(axisDataIndex[1], out min[1], out max[1]);
                        dSet.data.GetDataLimits(axisDataIndex[2], out min[2], out max[2]);
                    }
                    else
                    {
                        dSet.data.AdjustLimits(axisDataIndex[1], ref min[1], ref max[1]);
                        dSet.data.AdjustLimits(axisDataIndex[2], ref min[2], ref max[2]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.dataSetList.Count; i++)
                {
                    dSet = (DataSet)this.dataSetList[i];
                    nPts = nPts + dSet.data.Points;
                    // A single set supplies all three limits directly. With several sets, trend
                    // data widens only the x and y limits, passing noData, while other data widens
                    // all three.
                    if (this.dataSetList.Count <= 1)
                    {
                        dSet.data.GetDataLimits(axisDataIndex[0], out min[0], out max[0]);
                        dSet.data.GetDataLimits(axisDataIndex[1], out min[1], out max[1]);
                        dSet.data.GetDataLimits(axisDataIndex[2], out min[2], out max[2]);
                    }
                    else
                    {
                        TrendData td = dSet.data as TrendData;
                        if (td != null)
                        {
                            td.AdjustLimits(axisDataIndex[0], ref min[0], ref max[0], noData);
                            td.AdjustLimits(axisDataIndex[1], ref min[1], ref max[1], noData);
                        }
                        else
                        {
                            dSet.data.AdjustLimits(axisDataIndex[0], ref min[0], ref max[0]);
                            dSet.data.AdjustLimits(axisDataIndex[1], ref min[1], ref max[1]);
                            dSet.data.AdjustLimits(axisDataIndex[2], ref min[2], ref max[2]);
                        }
                    }
                }
            }

            // adjust limits for active overlays if needed
            foreach (ActiveOverlay oly in this.activeOvlyList)
            {
                // X and y marker overlays with more than one coordinate widen the x or y limits to
                // include the coordinate at that axis index.
                if (oly is MarkerOverlay)
                {
                    MarkerOverlay ao = oly as MarkerOverlay;
                    if ((ao.Axis == PlotAxis.X) || (ao.Axis == PlotAxis.Y))
                    {
                        MarkerOverlay.CoordinateType axisType;
                        object[] coord;
                        ao.GetMarkerCoordinates(out axisType, out coord);
                        if ((coord != null) && (coord.Length > 1))
                        {
                            int axIdx = (int)((ao.Axis == PlotAxis.X) ? 0 : 1);   // assume min/max are arrayed in X then Y
                            double mn = DrawingMath.ToDouble(min[axIdx]);
                            double mx = DrawingMath.ToDouble(max[axIdx]);
                            double vl = DrawingMath.ToDouble(coord[axIdx]);
                            if (vl < mn)
                                min[axIdx] = vl;
                            if (vl > mx)
                                max[axIdx] = vl;
                        }
                    }
                }
                // Trace overlays widen all three ranges with their own data.
                if (oly is TraceOverlay)
                {
                    Data tData = ((TraceOverlay)oly).TraceData;
                    tData.AdjustLimits(axisDataIndex[0], ref min[0], ref max[0]);
                    tData.AdjustLimits(axisDataIndex[1], ref min[1], ref max[1]);
                    tData.AdjustLimits(axisDataIndex[2], ref min[2], ref max[2]);
                }
            }
            // Full ranges are applied to all three axes before any auto-fit to the visible x
            // range.
            this.axis[0].SetFullRange(min[0], max[0], false);
            this.axis[1].SetFullRange(min[1], max[1], false);
            this.axis[2].SetFullRange(min[2], max[2], false);
            if (this.bAutoScaleYAxisToXAxisRange)
                this.ScaleYAxisToXAxisRange();
            if (this.bAutoScaleYYAxisToXAxisRange)
                this.ScaleYYAxisToXAxisRange();
            this.RefreshDisplay(LayoutChange.All);
        }

        ///<summary>Require the yy (vertical alternate) axis to
        ///rescale to the datasets present</summary>
        ///<status>Supports refresh</status>
        protected void RescaleYYAxis()
        {
            // check limits
            object oMin = null;
            // Collects limits only from data sets flagged AlternateAxis. The set at index 0 seeds
            // the limits when it is such a set, and each other alternate set widens them.
            // CheckLimits runs before the limits are read, and the result becomes the yy full
            // range.
            object oMax = null;
            for (int iSet = 0; iSet < this.dataSetList.Count; iSet++)
            {
                DataSet dSet = (DataSet)this.dataSetList[iSet];
                if (dSet.data.AlternateAxis == true)
                {
                    dSet.data.CheckLimits();
                    if (iSet == 0)
                        dSet.data.GetDataLimits(axisDataIndex[2], out oMin, out oMax);
                    else
                        dSet.data.AdjustLimits(axisDataIndex[2], ref oMin, ref oMax);
                }
            }
            this.axis[2].SetFullRange(oMin, oMax, false);
        }

        protected void YYAutoscale_Click(object sender, System.EventArgs e)
        {
            // Uses the autoscale override when one is set, otherwise the built-in yy autoscale.
            if (_axisAutoscaleOverride != null)
                _axisAutoscaleOverride(this, PlotAxis.YY);
            else
                this.AutoScaleYYAxis();
        }

        ///<summary>
        ///Adjust the margins of the yy (vertical alternate) axis to accomodate plotted data
        ///</summary>
        ///<status>Fully implemented; Tested with data having negative Y values</status>
        public void AutoScaleYYAxis()
        {
            // Recomputes the yy full range from the alternate-axis data sets, turns off autoscale
            // mode for the axis, refits to the visible x range when that option is on, then
            // redraws and notifies the host.
            RescaleYYAxis();

            // if the yy-axis is part of the x-axis, we need to ensure everything
            // is constrained correctly after re-adjusting to be optimally scaled
            if (this.bAutoScaleYYAxisToXAxisRange)
            {
                this.YYAxis.SetAutoScale(false);
                this.ScaleYYAxisToXAxisRange();
            }
            else
            {
                this.YYAxis.SetAutoScale(false);
            }
            this.RefreshDisplay(LayoutChange.Range, PlotAxis.YY);
            this.NotifyAxisScaleChange(PlotAxis.YY);
        }

        ///<summary>Set the yy (vertical alternate) axis to full autorange without margins, and 
        ///notify host if requested</summary>
        ///<param name="bNotify">True to notify the host if the axis values have changed</param>
        public void TrueRangeYYAxis(bool bNotify)
        {
            // Sets the yy axis to the true data range and refits to the visible x range when that
            // option is on; it redraws and notifies only when bNotify is true.
            this.YYAxis.TrueRange(false);

            // if the yy-axis is part of the x-axis, we need to ensure everything
            // is constrained correctly after re-adjusting to be optimally scaled
            if (this.bAutoScaleYYAxisToXAxisRange)
                this.ScaleYYAxisToXAxisRange();

            if (bNotify)
            {
                this.RefreshDisplay(LayoutChange.Range, PlotAxis.YY);
                this.NotifyAxisScaleChange(PlotAxis.YY);
            }
        }

        ///<summary>Include the passed value in the yy-axis range, adjusting as necessary</summary>
        ///<status>Fully Implemented</status>
        ///<param name="oValue">Value to use to extend the range</param>
        ///<param name="bNotify">True to notify the client if the yy-axis range changes</param>
        public void IncludeInRangeYYAxis(object oValue, bool bNotify)
        {
            // Widens the yy range to include the value; the same refit and optional notification
            // follow as in TrueRangeYYAxis.
            this.YYAxis.IncludeInRange(oValue, false);

            // if the yy-axis is part of the x-axis, we need to ensure everything
            // is constrained correctly after re-adjusting to be optimally scaled
            if (this.bAutoScaleYYAxisToXAxisRange)
                this.ScaleYYAxisToXAxisRange();

            if (bNotify)
            {
                this.RefreshDisplay(LayoutChange.Range, PlotAxis.YY);
                this.NotifyAxisScaleChange(PlotAxis.YY);
            }
        }

        protected void YYFixedScale_Click(object sender, System.EventArgs e)
        {
            SetFixedScaleYYAxis();
        }

        ///<summary>Bring up a dialog to let the user specify the yy (vertical alternate) axis range</summary>
        protected void SetFixedScaleYYAxis()
        {
            // Opens the fixed-scale dialog modally over the parent form; the dialog works on the
            // yy axis object directly.
            AxisFixedScaleDlg dlg = new AxisFixedScaleDlg(this.YYAxis);   // pass the axis object we'd like to work on
            dlg.ShowDialog(this.ParentForm);
        }

        ///<summary>Activate fixed-scaling for the yy (vertical alternate) axis</summary>
        public void FixedScaleYYAxis()
        {
            this.YYAxis.SetFixedScale(true);
        }

        ///<summary>Activate fixed-scaling for the yy (vertical alternate) axis with the specified min/max values</summary>
        ///<param name="oFixMin">Minimum value on to use for scaling</param>
        ///<param name="oFixMax">Maximum value on to use for scaling</param>
        public void FixedScaleYYAxis(object oFixMin, object oFixMax)
        {
            this.YYAxis.SetFixedScale(oFixMin, oFixMax, true);
        }

        /// <summary>
        /// Menu handlers for log and decibel display toggle the setting only when the yy axis is a
        /// PositiveAxis; for other axis types they do nothing.
        /// </summary>
        protected void YYLogDisplay_Click(object sender, System.EventArgs e)
        {
            PositiveAxis aP = this.YYAxis as PositiveAxis;
            if (aP != null)
                aP.LogDisplay = !aP.LogDisplay;
        }

        protected void YYDecibelDisplay_Click(object sender, System.EventArgs e)
        {
            PositiveAxis aP = this.YYAxis as PositiveAxis;
            if (aP != null)
                aP.DecibelDisplay = !aP.DecibelDisplay;
        }

        /// <summary>
        /// Frequency unit handlers switch the yy axis display units only when it is a FrequencyAxis
        /// not already showing that unit.
        /// </summary>
        protected void YYFreqHz_Click(object sender, System.EventArgs e)
        {
            FrequencyAxis aF = this.YYAxis as FrequencyAxis;
            if ((aF != null) && (aF.FrequencyDisplay != FrequencyAxis.FrequencyUnits.Hz))
                aF.SetFrequencyDisplayUnits(FrequencyAxis.FrequencyUnits.Hz, true);
        }
        protected void YYFreqCpm_Click(object sender, System.EventArgs e)
        {
            FrequencyAxis aF = this.YYAxis as FrequencyAxis;
            if ((aF != null) && (aF.FrequencyDisplay != FrequencyAxis.FrequencyUnits.Cpm))
                aF.SetFrequencyDisplayUnits(FrequencyAxis.FrequencyUnits.Cpm, true);
        }
        protected void YYFreqOrders_Click(object sender, System.EventArgs e)
        {
            FrequencyAxis aF = this.YYAxis as FrequencyAxis;
            if ((aF != null) && (aF.FrequencyDisplay != FrequencyAxis.FrequencyUnits.Orders))
                aF.SetFrequencyDisplayUnits(FrequencyAxis.FrequencyUnits.Orders, true);
        }

        /// <summary>
        /// Time unit handlers do the same for a TimeAxis, switching between seconds and rotations.
        /// </summary>
        protected void YYTimeSec_Click(object sender, System.EventArgs e)
        {
            TimeAxis aT = this.YYAxis as TimeAxis;
            if ((aT != null) && (aT.TimeDisplay != TimeAxis.TimeUnits.Seconds))
                aT.SetTimeDisplayUnits(TimeAxis.TimeUnits.Seconds, true);
        }
        protected void YYTimeRots_Click(object sender, System.EventArgs e)
        {
            TimeAxis aT = this.YYAxis as TimeAxis;
            if ((aT != null) && (aT.TimeDisplay != TimeAxis.TimeUnits.Rotations))
                aT.SetTimeDisplayUnits(TimeAxis.TimeUnits.Rotations, true);
        }

        /// <summary>
        /// Builds the yy axis context menu from the axis feature flags. The groups are zoom and
        /// pan, log, decibel, frequency units and time units, with a separator before each group
        /// that follows existing items.
        /// </summary>
        protected virtual void PrepMenuRtClkYYAxis()
        {
            mnuRightClick.Items.Clear();
            Axis.ContextMenuFeatures fAX = this.axis[1].CurrentContextMenuFeatures;
            if ((fAX & Axis.ContextMenuFeatures.ZoomPan) != 0)
            {
                if (mnuRightClick.Items.Count > 0)
                    mnuRightClick.Items.Add("-"); // separator
                ToolStripMenuItem mZoomIn =
                            new ToolStripMenuItem(
                                QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.ZoomInPlus), null,
                                new EventHandler(YYAxisZoomIn_Click));
                mZoomIn.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.ZoomIn);
                // With LimitZoomPan off these items stay enabled. With it on, zoom in is disabled
                // at minimum range, zoom out at full range, and pan up or down at the pan limits.
                mZoomIn.Enabled = (!this.axis[2].LimitZoomPan || !this.axis[2].AtMinRange);
                mnuRightClick.Items.Add(mZoomIn);

                ToolStripMenuItem mZoomOut =
                            new ToolStripMenuItem(
                                QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.ZoomOutMinus), null,
                                new EventHandler(YYAxisZoomOut_Click));
                mZoomOut.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.ZoomOut);
                mZoomOut.Enabled = (!this.axis[2].LimitZoomPan || !this.axis[2].AtFullRange);
                mnuRightClick.Items.Add(mZoomOut);

                if (this.bCanPanYAxis)
                {
                    mnuRightClick.Items.Add("-"); // separator

                    ToolStripMenuItem mPan =
                            new ToolStripMenuItem(
                                QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.PanUp), null,
                                new EventHandler(YYAxisPanUp_Click));
                    mPan.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.PanUp);
                    mPan.Enabled = (!this.axis[2].LimitZoomPan || !this.axis[2].AtPanMax);
                    mnuRightClick.Items.Add(mPan);

                    ToolStripMenuItem mPanDn =
                            new ToolStripMenuItem(
                                QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.PanDown), null,
                                new EventHandler(YYAxisPanDown_Click));
                    mPanDn.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.PanDown);
                    mPanDn.Enabled = (!this.axis[2].LimitZoomPan || !this.axis[2].AtPanMin);
                    mnuRightClick.Items.Add(mPanDn);
                }

                if (this.bCanAutoscaleAxes)
                {
                    mnuRightClick.Items.Add("-"); // separator
                    ToolStripMenuItem mAuto =
                            new ToolStripMenuItem(
                                QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Autoscale), null,
                                new EventHandler(YYAutoscale_Click));
                    mAuto.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Autoscale);
                    mAuto.Enabled = true;
                    mnuRightClick.Items.Add(mAuto);
                }
            }
            PositiveAxis aP = this.axis[2] as PositiveAxis;
            if ((aP != null) && ((fAX & Axis.ContextMenuFeatures.Log) != 0))
            {
                if (mnuRightClick.Items.Count > 0)
                    mnuRightClick.Items.Add("-"); // separator
                ToolStripMenuItem mLog =
                        new ToolStripMenuItem(
                            QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Log), null,
                                new EventHandler(YYLogDisplay_Click));
                mLog.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Log);
                mLog.Checked = aP.LogDisplay;
                mLog.Enabled = (aP != null);
                mnuRightClick.Items.Add(mLog);
            }
            if ((aP != null) && ((fAX & Axis.ContextMenuFeatures.Log) != 0))
            {
                if (mnuRightClick.Items.Count > 0)
                    mnuRightClick.Items.Add("-"); // separator
                ToolStripMenuItem mDb =
                        new ToolStripMenuItem(
                            QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Decibel), null,
                                new EventHandler(YYDecibelDisplay_Click));
                mDb.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Decibel);
                mDb.Checked = aP.DecibelDisplay;
                mDb.Enabled = (aP != null);
                mnuRightClick.Items.Add(mDb);
            }
            FrequencyAxis aF = this.axis[2] as FrequencyAxis;
            if ((aF != null) && ((fAX & Axis.ContextMenuFeatures.Frequency) != 0))
            {
                if (mnuRightClick.Items.Count > 0)
                    mnuRightClick.Items.Add("-"); // separator
                DataTransforms d;
                double[] c;
                aF.GetTransforms(out d, out c);
                ToolStripMenuItem mHz =
                        new ToolStripMenuItem(
                            QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Hz), null,
                                new EventHandler(YYFreqHz_Click));
                mHz.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Hz);
                // Hz is checked when neither the orders nor the cpm transform is active; orders
                // can be chosen only when the axis has a positive RPM.
                mHz.Checked = ((d & (DataTransforms.HzToOrders | DataTransforms.HzToCpm)) == 0);
                mHz.Enabled = true;
                mnuRightClick.Items.Add(mHz);
                ToolStripMenuItem mCpm =
                        new ToolStripMenuItem(
                            QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Cpm), null,
                                new EventHandler(YYFreqCpm_Click));
                mCpm.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Cpm);
                mCpm.Checked = ((d & DataTransforms.HzToCpm) != 0);
                mCpm.Enabled = true;
                mnuRightClick.Items.Add(mCpm);
                ToolStripMenuItem mOrd =
                        new ToolStripMenuItem(
                            QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Orders), null,
                                new EventHandler(YYFreqOrders_Click));
                mOrd.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Orders);
                mOrd.Checked = ((d & DataTransforms.HzToOrders) != 0);
                mOrd.Enabled = (aF.RPM > 0);
                mnuRightClick.Items.Add(mOrd);
            }
            TimeAxis aT = this.axis[2] as TimeAxis;
            if ((aT != null) && ((fAX & Axis.ContextMenuFeatures.Time) != 0))
            {
                if (mnuRightClick.Items.Count > 0)
                    mnuRightClick.Items.Add("-"); // separator
                DataTransforms d;
                double[] c;
                aT.GetTransforms(out d, out c);
                ToolStripMenuItem mSec =
                        new ToolStripMenuItem(
                            QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Seconds), null,
                                new EventHandler(YYTimeSec_Click));
                mSec.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Seconds);
                // Seconds is checked unless the seconds-to-rotations transform is active;
                // rotations need a positive RPM.
                mSec.Checked = ((d & DataTransforms.SecToRot) == 0);
                mSec.Enabled = true;
                mnuRightClick.Items.Add(mSec);
                ToolStripMenuItem mRot =
                        new ToolStripMenuItem(
                            QuavirexPlotMenus.GetContextMenuText(QuavirexPlotMenus.ContextMenuItems.Rotations), null,
                                new EventHandler(YYTimeRots_Click));
                mRot.Name = QuavirexPlotMenus.GetContextMenuKey(QuavirexPlotMenus.ContextMenuItems.Rotations);
                mRot.Checked = ((d & DataTransforms.SecToRot) != 0);
                mRot.Enabled = (aT.RPM > 0);
                mnuRightClick.Items.Add(mRot);
            }
        }

        protected virtual void AppendMenuRtClkYYAxis()
        {
            Axis.ContextMenuFeatures fAY = this.axis[2].CurrentContextMenuFeatures;
        }
        #endregion

        #region YY axis Label
        ///<summary>The label used to identify the yy (vertical alternate) axis on the plot</summary>
        ///<remarks>This property accepts multiple lines of text if they are separated by a
        /// carriage return character</remarks>
        [System.ComponentModel.Description("The label for the yy (vertical alternate) axis")]
        [System.ComponentModel.Category("Plot")]
        public string YYAxisLabel
        {
            get { return this.sYYAxisLabel; }
            set
            {
                // Null or empty text clears the label to zero lines. Other text is trimmed, which
                // also drops leading and trailing carriage returns, then split at carriage
                // returns, so "\rAmp\rmm/s\r" becomes two lines. A layout refresh follows because
                // the line count sets the yy frame width.
                if ((value != null) && (value.Length > 0))
                {
                    char[] separator = { '\r' };
                    this.sYYAxisLabel = value.Trim();
                    this.linesYYAxisLabel = this.sYYAxisLabel.Split(separator);
                    this.nYYAxisLabelLines = this.linesYYAxisLabel.Length;
                }
                else
                {
                    this.sYYAxisLabel = string.Empty;
                    this.linesYYAxisLabel = null;
                    this.nYYAxisLabelLines = 0;
                }
                this.RefreshDisplay(LayoutChange.Layout);
            }
        }
        #endregion

        #region Show YY Axis Flag
        ///<summary>Determine whether or not the YY (vertical alternate) axis is visible </summary>
        [System.ComponentModel.Description("Display the yy (vertical alternate) axis")]
        [System.ComponentModel.Category("Plot")]
        public bool ShowYYAxis
        {
            get { return this.bShowYYAxis; }
            set
            {
                // Visibility changes the reserved frame width, so a layout refresh follows.
                this.bShowYYAxis = value;
                this.RefreshDisplay(LayoutChange.Layout);
            }
        }
        #endregion

        #region "Show YY Axis Tick Labels" Flag
        ///<summary>Whether or not yy (vertical alternate) axis tick labels are displayed on the plot axis</summary>
        [System.ComponentModel.Description("Display tick mark labels on the yy (vertical alternate) axis")]
        [System.ComponentModel.Category("Plot")]
        public bool ShowYYAxisTickLabels
        {
            get { return this.bShowYYAxisTickLabels; }
            set
            {
                // Tick labels add their width to the frame, so toggling them refreshes the layout.
                this.bShowYYAxisTickLabels = value;
                this.RefreshDisplay(LayoutChange.Layout);
            }
        }
        #endregion

        #region Yy Axis Tick Label Orientation
        ///<summary>True if yy (vertical alternate) axis tick labels are vertical; false if horizontal</summary>
        [System.ComponentModel.Description("The orientation of tick mark labels on the yy (vertical alternate) axis.  True causes text to be drawn parallel to the axis.")]
        [System.ComponentModel.Category("Plot")]
        public bool YYAxisTickLabelsVertical
        {
            get { return this.bYYTickLabelVert; }
            set
            {
                // Orientation changes both the tick style and the frame width, so the tick setting
                // is updated and the layout refreshed.
                this.bYYTickLabelVert = value;
                this.axis[2].PerpendicularTicks = !this.bYYTickLabelVert;
                this.RefreshDisplay(LayoutChange.Layout);
            }
        }
        #endregion

        ///<summary>Get the dependent value at a specified X value
        ///on the specified data set
        ///</summary>
        ///<status>Partially implemented; extrapolation for X values
        ///off the end of the trace is not supported</status>
        ///<param name="iSet">One based index of the data set of
        ///interest</param>
        ///<param name="oX">The X value for which the value
        ///is to be determined</param>
        ///<returns>The value at the specified X</returns>
        public override object GetAmplitudeAtScaled(int iSet, object oX)
        {
            // Looks up a trace value for a scaled (display) x; the set index must be 0 to Count -
            // 1. For a numeric x axis, x is untransformed into raw data units, GetAmplitudeAt
            // interpolates the raw y, and a non-null result is transformed back to display units
            // on the set's vertical axis (yy for AlternateAxis sets). Other x axes pass x
            // unchanged.
            if ((iSet < 0) || (iSet >= this.dataSetList.Count))
            {
                throw new ArgumentException("Invalid data set index specified.", "iSet");
            }

            DataSet dSet = (DataSet)this.dataSetList[iSet];
            int iAA = (dSet.data.AlternateAxis == false) ? 1 : 2;

            // prep data in unscaled domain
            object o0 = oX;
            if (this.axis[0] is NumericAxis)
            {
                o0 = dSet.data.UntransformValue(axisDataIndex[0], DrawingMath.ToDouble(oX));
            }

            // interpolate in unscaled domain
            object oY = GetAmplitudeAt(iSet, o0);

            // prep result back to scaled domain
            if ((oY != null) && (this.axis[iAA] is NumericAxis))
            {
                oY = dSet.data.TransformValue(axisDataIndex[iAA], DrawingMath.ToDouble(oY));
            }

            return (oY);
        }

        ///<summary>
        ///Retrieve the interpolated Y value to an unscaled X value.
        ///</summary>
        ///<remarks>
        ///Strongly related to GetAmplitudeAtScaled, which calls it
        ///</remarks>
        ///<status>Partially implemented; extrapolation for X values off the end of the trace is not supported</status>
        ///<param name="iSet">One based index of the data set of interest</param>
        ///<param name="oX">The unscaled X value for which the value is to be determined</param>
        ///<returns>The unscaled value for Y at the specified X</returns>
        public override object GetAmplitudeAt(int iSet, object oX)
        {
            // Linear interpolation on the set's valid points using raw, untransformed values,
            // assuming x rises along the points. An x outside the first and last valid x returns
            // null.
            object o1 = null;
            if ((iSet < 0) || (iSet >= this.dataSetList.Count))
            {
                throw new ArgumentException("Invalid data set index specified.", "iSet");
            }
            if (this.axis[0] is NumericAxis)
            {
                float val = DrawingMath.ToFloat(oX);
                object oX0;
                object oY0;
                object oZ0;
                object oX1;
                object oY1;
                object oZ1;
                float x0;
                float y0;
                float x1;
                float y1;
                DataSet dSet = ((DataSet)this.dataSetList[iSet]);
                int iStart, iEnd;
                dSet.data.GetValidPoints(out iStart, out iEnd);
                dSet.data.GetPoint(iStart, false, out oX0, out oY0, out oZ0);
                dSet.data.GetPoint(iEnd, false, out oX1, out oY1, out oZ1);

                x0 = DrawingMath.ToFloat(oX0);
                x1 = DrawingMath.ToFloat(oX1);
                if ((val < x0) || (val > x1))
                {
                    return (null);
                }
                // The scan finds the segment that holds x. For example, points (0, 10) and (4, 30)
                // with x 1 give 30 - (4 - 1) * (30 - 10) / (4 - 0) = 15. An x equal to a point's x
                // returns that point's y, and the last point's y is returned at the upper end.
                for (int i = iStart; i < iEnd; i++)
                {
                    dSet.data.GetPoint(i, false, out oX0, out oY0, out oZ0);
                    dSet.data.GetPoint(i + 1, false, out oX1, out oY1, out oZ1);
                    x0 = DrawingMath.ToFloat(oX0);
                    y0 = DrawingMath.ToFloat(oY0);
                    x1 = DrawingMath.ToFloat(oX1);
                    y1 = DrawingMath.ToFloat(oY1);
                    if (val <= x0)
                    {
                        // at start point
                        o1 = y0;
                        break;
                    }
                    else if ((val > x0) && (val < x1))
                    {
                        // map along line
                        o1 = y1 - (x1 - val) * (y1 - y0) / (x1 - x0);
                        break;
                    }
                    else if ((i == (iEnd - 1)) && (val >= x1))
                    {
                        // at ending point
                        o1 = y1;
                        break;
                    }
                }
            }
            else if (this.axis[0] is DateTimeAxis)
            {
                // Date-time x axes interpolate on tick counts. A range of one valid point returns
                // that point's y at once, before the range check.
                DateTime val = (DateTime)oX;
                long lVal = val.Ticks;
                object oX0;
                object oY0;
                object oZ0;
                object oX1;
                object oY1;
                object oZ1;
                DateTime dt0;
                DateTime dt1;
                long x0;
                float y0;
                long x1;
                float y1;
                DataSet dSet = ((DataSet)this.dataSetList[iSet]);
                int iStart, iEnd;
                dSet.data.GetValidPoints(out iStart, out iEnd);
                dSet.data.GetPoint(iStart, false, out oX0, out oY0, out oZ0);
                if (iStart == iEnd)
                {
                    return (oY0);
                }
                dSet.data.GetPoint(iEnd, false, out oX1, out oY1, out oZ1);
                dt0 = (DateTime)oX0;
                dt1 = (DateTime)oX1;
                x0 = dt0.Ticks;
                x1 = dt1.Ticks;
                if ((lVal < x0) || (lVal > x1))
                {
                    return (null);
                }
                for (int i = iStart; i < iEnd; i++)
                {
                    dSet.data.GetPoint(i, false, out oX0, out oY0, out oZ0);
                    dSet.data.GetPoint(i + 1, false, out oX1, out oY1, out oZ1);
                    dt0 = (DateTime)oX0;
                    x0 = dt0.Ticks;
                    y0 = DrawingMath.ToFloat(oY0);
                    dt1 = (DateTime)oX1;
                    x1 = dt1.Ticks;
                    y1 = DrawingMath.ToFloat(oY1);
                    if (lVal <= x0)
                    {
                        // at start point
                        o1 = y0;
                        break;
                    }
                    else if ((lVal > x0) && (lVal < x1))
                    {
                        // map along line
                        o1 = y1 - (x1 - lVal) * (y1 - y0) / (x1 - x0);
                        break;
                    }
                    else if ((i == (iEnd - 1)) && (lVal >= x1))
                    {
                        // at ending point
                        o1 = y1;
                        break;
                    }
                }
            }
            else
            {
                // Only numeric and date-time x axes are supported; any other type throws.
                throw new Exception("Unsupported x-axis type for GetAmplitudeAt.");
            }

            return (o1);
        }

        #region Auto Scale YYAxis to X-Axis Range
        ///<summary>Get or set whether the yy-axis is automatically scaled to the XAxis
        ///range</summary>
        public bool AutoScaleYYAxisToXAxisRange
        {
            get { return (this.bAutoScaleYYAxisToXAxisRange); }
            set
            {
                // Turning the option on fits the yy axis to the visible x range at once. Turning
                // it off restores the axis's own scale mode: fixed scale is reapplied if active,
                // then user scale if active, otherwise autoscale.
                this.bAutoScaleYYAxisToXAxisRange = value;
                if (this.bAutoScaleYYAxisToXAxisRange)
                {
                    this.ScaleYYAxisToXAxisRange();
                }
                else
                {
                    if (this.YYAxis.FixedScaleActive)
                        this.YYAxis.SetFixedScale(true);
                    if (this.YYAxis.UserScaleActive)
                        this.YYAxis.SetUserScale(true);
                    else
                        this.YYAxis.SetAutoScale(true);
                }
            }
        }

        ///<summary>Specify whether or not the user-entered min and max values (through axis-min/axis-max)
        ///are included in the yy-axis range units when allowing the auto-y-range feature to apply</summary>
        ///<remarks>Only used when auto-y-range is enabled</remarks>
        public bool IncludedValsInAutoscaleYYAxisToXAxisRange
        {
            get { return this._includedValsInAutoscaleYYAxisToXAxisRange; }
            set
            {
                this._includedValsInAutoscaleYYAxisToXAxisRange = value;
            }
        }

        ///<summary>
        ///Scale the yy-axis by finding the max/min of the visible points
        ///</summary>
        public virtual void ScaleYYAxisToXAxisRange()
        {
            // initialize
            double min = double.MaxValue;
            // min and max start at opposite extremes so the first value found replaces both; if
            // nothing is found they stay inverted, and no change is applied.
            double max = double.MinValue;
            object oOff, oWid;

            // find x range
            this.XAxis.GetRangeOffset(out oOff, out oWid);
            // bPan records whether x is zoomed or panned away from its full range, and is passed
            // on to AdjustRange.
            bool bPan = !this.XAxis.AtFullRange;
            object x0;
            object x1;
            // The visible x range comes from the x axis. For a date-time axis, oWid is read as the
            // start and oOff as the span; for numeric axes, x0 is oWid and x1 is oWid plus oOff,
            // so oOff 50 and oWid 10 give 10 to 60.
            if (oWid is System.DateTime)
            {
                TimeSpan tSpan = (TimeSpan)oOff;
                DateTime dBeg = (DateTime)oWid;
                DateTime dEnd = dBeg + tSpan;
                x0 = dBeg;
                x1 = dEnd;
            }
            else
            {
                double t0 = DrawingMath.ToDouble(oOff);
                double t1 = DrawingMath.ToDouble(oWid);
                double x2 = t1 + t0;
                x0 = t1;
                x1 = x2;
            }

            // check dataset limits
            for (int iSet = 0; iSet < this.dataSetList.Count; iSet++)
            {
                DataSet dSet = (DataSet)this.dataSetList[iSet];
                // Only AlternateAxis sets count. For each, the points inside the x range are found
                // on data index 0, and the limits of data index 1 over those points widen min and
                // max.
                if (dSet.data.AlternateAxis == true)
                {
                    int pStart, pEnd;
                    dSet.data.GetPointsInSpan(0, x0, x1, out pStart, out pEnd);
                    if ((pStart >= 0) && (pEnd >= 0))
                    {
                        object o1, o2;
                        dSet.data.GetDataLimitsInRange(pStart, pEnd, 1, out o1, out o2);
                        double t1 = DrawingMath.ToDouble(o1);
                        double t2 = DrawingMath.ToDouble(o2);
                        if (t1 < min)
                            min = t1;
                        if (t2 > max)
                            max = t2;
                    }
                }
            }

            // adjust limits for active overlays if needed
            foreach (ActiveOverlay oly in this.activeOvlyList)
            {
                if (oly is MarkerOverlay)
                {
                    MarkerOverlay ao = oly as MarkerOverlay;
                    // Yy marker overlays with more than one coordinate contribute coordinate 1.
                    if (ao.Axis == PlotAxis.YY)
                    {
                        MarkerOverlay.CoordinateType axisType;
                        object[] coord;
                        ao.GetMarkerCoordinates(out axisType, out coord);
                        if ((coord != null) && (coord.Length > 1))
                        {
                            double vl = DrawingMath.ToDouble(coord[1]);
                            if (vl < min)
                                min = vl;
                            if (vl > max)
                                max = vl;
                        }
                    }
                }
                // Trace overlays contribute the limits of their points inside the x range,
                // whichever axis they are drawn on.
                if (oly is TraceOverlay)
                {
                    Data tData = ((TraceOverlay)oly).TraceData;
                    int pStart, pEnd;
                    tData.GetPointsInSpan(0, x0, x1, out pStart, out pEnd);
                    if ((pStart >= 0) && (pEnd >= 0))
                    {
                        object o1, o2;
                        tData.GetDataLimitsInRange(pStart, pEnd, 1, out o1, out o2);
                        double t1 = DrawingMath.ToDouble(o1);
                        double t2 = DrawingMath.ToDouble(o2);
                        if (t1 < min)
                            min = t1;
                        if (t2 > max)
                            max = t2;
                    }
                }
            }

            // do we want to incorporate in-scope limits into the new range?
            if (this._includedValsInAutoscaleYYAxisToXAxisRange)
            {
                // The user's own in-range limits are folded in when that option is on; a null
                // limit is skipped.
                object xMin;
                object xMax;
                this.YYAxis.IncludeInRangeLimits(out xMin, out xMax);
                if (xMin != null)
                {
                    double t = DrawingMath.ToDouble(xMin);
                    if (t < min)
                        min = t;
                }
                if (xMax != null)
                {
                    double t = DrawingMath.ToDouble(xMax);
                    if (t > max)
                        max = t;
                }
            }

            // When at least one value was found, the yy range is adjusted to min and max, logged
            // and redrawn.
            if (max >= min)
            {
                object yMay = min;
                object yMax = max;
                // save current offset values
                object oldOff, oldWid;
                this.YYAxis.GetRangeOffset(out oldOff, out oldWid);


                this.YYAxis.AdjustRange(yMay, yMax, bPan, false);
                this.YYAxis.Log("ScaleYYAxisToXAxisRange min = " + min.ToString() + " max = " + max.ToString());
                this.RefreshDisplay(LayoutChange.Range, PlotAxis.YY);
                object ooldOff, ooldWid;
                this.YYAxis.GetRangeOffset(out ooldOff, out ooldWid);
            }
        }

        internal override void NotifyAxisScaleChange(PlotAxis axis)
        {
            // After the base notification, an x-axis change refits the y and yy axes that follow
            // the visible x range, so they track x zooms and pans.
            base.NotifyAxisScaleChange(axis);
            switch (axis)
            {
                case PlotAxis.X:
                    if (this.bAutoScaleYAxisToXAxisRange)
                        this.ScaleYAxisToXAxisRange();
                    if (this.bAutoScaleYYAxisToXAxisRange)
                        this.ScaleYYAxisToXAxisRange();
                    break;
            }
        }
        #endregion
    }
}
