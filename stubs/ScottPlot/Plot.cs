// Stand-in for ScottPlot 4's ScottPlot.Plot: holds the plottables, the four axes, the title, the legend
// and the data-area padding, and draws all of it with GDI+. The axis limits follow the data of the
// plottables (5 % margin in X, 10 % in Y); with no data they are -10..10.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using ScottPlot.Drawing;
using ScottPlot.Plottable;
using ScottPlot.Renderable;

namespace ScottPlot
{
    public class Plot
    {
        private const float TickLength = 4;

        private readonly List<IPlottable> _plottables = new List<IPlottable>();
        private PixelPadding? _manualPadding;
        private bool _legendVisible;
        private Alignment _legendLocation;

        public Axis XAxis { get; } = new Axis(true, true);
        public Axis XAxis2 { get; } = new Axis(true, false);
        public Axis YAxis { get; } = new Axis(false, true);
        public Axis YAxis2 { get; } = new Axis(false, false);

        /// <summary>Dimensions of the last render, used to turn mouse pixels into data coordinates.</summary>
        internal PlotDimensions LastDimensions { get; private set; }

        #region Labels, legend, ticks, layout

        public void Title(string label)
        {
            XAxis2.Label = label;
        }

        public void XLabel(string label)
        {
            XAxis.Label = label;
        }

        public void YLabel(string label)
        {
            YAxis.Label = label;
        }

        /// <summary>The stand-in draws no render-time overlay, so there is nothing to switch.</summary>
        public void Benchmark(bool enable)
        {
        }

        public void Legend(bool enable, Alignment location)
        {
            _legendVisible = enable;
            _legendLocation = location;
        }

        public void YTicks(double[] positions, string[] labels)
        {
            YAxis.SetManualTicks(positions, labels);
        }

        public void Grid(bool enable)
        {
            XAxis.MajorGridVisible = enable;
            YAxis.MajorGridVisible = enable;
        }

        public void ManualDataArea(PixelPadding padding)
        {
            _manualPadding = padding;
        }

        #endregion

        #region Plottables

        /// <summary>Lines are solid and markers filled circles, the only style and shape the callers use.</summary>
        public ScatterPlot AddScatter(double[] xs, double[] ys, Color color, float lineWidth, float markerSize, MarkerShape markerShape, LineStyle lineStyle, string label)
        {
            ScatterPlot scatter = new ScatterPlot(xs, ys)
            {
                Color = color,
                LineWidth = lineWidth,
                MarkerSize = markerSize,
                Label = label
            };
            _plottables.Add(scatter);
            return scatter;
        }

        public MarkerPlot AddPoint(double x, double y)
        {
            MarkerPlot marker = new MarkerPlot(x, y);
            _plottables.Add(marker);
            return marker;
        }

        public Annotation AddAnnotation(string label, Alignment alignment)
        {
            Annotation annotation = new Annotation(label, alignment);
            _plottables.Add(annotation);
            return annotation;
        }

        /// <summary>The bar is drawn right of the data area; the callers only ask for a vertical one.</summary>
        public Colorbar AddColorbar(Colormap colormap, int barWidth, bool vertical = true)
        {
            Colorbar colorbar = new Colorbar(colormap, barWidth);
            _plottables.Add(colorbar);
            return colorbar;
        }

        public void Remove(IPlottable plottable)
        {
            _plottables.Remove(plottable);
        }

        public void Clear()
        {
            _plottables.Clear();
        }

        #endregion

        #region Rendering

        internal (double x, double y) GetCoordinate(PointF pixel)
        {
            if (LastDimensions == null)
            {
                return (0, 0);
            }
            return (LastDimensions.GetCoordinateX(pixel.X), LastDimensions.GetCoordinateY(pixel.Y));
        }

        internal void Render(Graphics g, Size size, bool lowQuality)
        {
            g.SmoothingMode = lowQuality ? SmoothingMode.None : SmoothingMode.AntiAlias;
            g.FillRectangle(Brushes.White, 0, 0, size.Width, size.Height);

            using (Font tickFont = new Font(FontFamily.GenericSansSerif, 9f))
            using (Font labelFont = new Font(FontFamily.GenericSansSerif, 10f))
            using (Font titleFont = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold))
            {
                PlotDimensions dims = new PlotDimensions { Figure = size };
                SetAxisLimits(dims);
                dims.DataArea = GetDataArea(g, size, dims, tickFont, labelFont, titleFont);
                if (dims.DataArea.Width <= 0 || dims.DataArea.Height <= 0)
                {
                    return;
                }
                LastDimensions = dims;

                var xMajor = XAxis.GetMajorTicks(dims.XMin, dims.XMax, dims.DataArea.Width);
                var yMajor = YAxis.GetMajorTicks(dims.YMin, dims.YMax, dims.DataArea.Height);
                double[] yMinor = YAxis.GetMinorTicks(dims.YMin, dims.YMax, dims.DataArea.Height);
                double[] xMinor = XAxis.GetMinorTicks(dims.XMin, dims.XMax, dims.DataArea.Width);

                DrawGrid(g, dims, xMajor.positions, xMinor, yMajor.positions, yMinor);

                var clip = g.Save();
                g.SetClip(dims.DataArea);
                foreach (IRenderable plottable in _plottables.OfType<IRenderable>().Where(p => !(p is Colorbar)))
                {
                    plottable.Render(g, dims);
                }
                g.Restore(clip);

                foreach (Colorbar colorbar in _plottables.OfType<Colorbar>())
                {
                    ((IRenderable)colorbar).Render(g, dims);
                }

                DrawFrameAndTicks(g, dims, xMajor, xMinor, yMajor, yMinor, tickFont);
                DrawAxisLabels(g, dims, labelFont, titleFont);

                if (_legendVisible)
                {
                    DrawLegend(g, dims, tickFont);
                }
            }
        }

        private void SetAxisLimits(PlotDimensions dims)
        {
            double xMin = double.PositiveInfinity, xMax = double.NegativeInfinity;
            double yMin = double.PositiveInfinity, yMax = double.NegativeInfinity;
            foreach (IRenderable plottable in _plottables.OfType<IRenderable>())
            {
                var limits = plottable.GetLimits();
                if (limits.HasValue)
                {
                    xMin = Math.Min(xMin, limits.Value.xMin);
                    xMax = Math.Max(xMax, limits.Value.xMax);
                    yMin = Math.Min(yMin, limits.Value.yMin);
                    yMax = Math.Max(yMax, limits.Value.yMax);
                }
            }

            if (xMin > xMax)
            {
                dims.XMin = dims.YMin = -10;
                dims.XMax = dims.YMax = 10;
                return;
            }

            (dims.XMin, dims.XMax) = WithMargin(xMin, xMax, 0.05);
            (dims.YMin, dims.YMax) = WithMargin(yMin, yMax, 0.10);
        }

        private static (double min, double max) WithMargin(double min, double max, double fraction)
        {
            double span = max - min;
            if (span == 0)
            {
                span = min == 0 ? 1 : Math.Abs(min);
            }
            return (min - span * fraction / 2, max + span * fraction / 2);
        }

        private RectangleF GetDataArea(Graphics g, Size size, PlotDimensions dims, Font tickFont, Font labelFont, Font titleFont)
        {
            if (_manualPadding.HasValue)
            {
                PixelPadding p = _manualPadding.Value;
                return new RectangleF(p.Left, p.Top, size.Width - p.Left - p.Right, size.Height - p.Top - p.Bottom);
            }

            float left = 5, right = 10, top = 10, bottom = 5;
            if (YAxis.TicksVisible)
            {
                string[] labels = YAxis.GetMajorTicks(dims.YMin, dims.YMax, size.Height).labels;
                float widest = labels.Length == 0 ? 0 : labels.Max(l => g.MeasureString(l, tickFont).Width);
                left += widest + TickLength + 2;
            }
            if (!string.IsNullOrEmpty(YAxis.Label))
            {
                left += labelFont.GetHeight(g) + 4;
            }
            if (XAxis.TicksVisible)
            {
                bottom += tickFont.GetHeight(g) + TickLength + 2;
            }
            if (!string.IsNullOrEmpty(XAxis.Label))
            {
                bottom += labelFont.GetHeight(g) + 4;
            }
            if (!string.IsNullOrEmpty(XAxis2.Label))
            {
                top += titleFont.GetHeight(g) + 4;
            }
            return new RectangleF(left, top, size.Width - left - right, size.Height - top - bottom);
        }

        private void DrawGrid(Graphics g, PlotDimensions dims, double[] xMajor, double[] xMinor, double[] yMajor, double[] yMinor)
        {
            if (XAxis.MinorGridVisible)
            {
                DrawVerticalLines(g, dims, xMinor, XAxis.MinorGridColor);
            }
            if (YAxis.MinorGridVisible)
            {
                DrawHorizontalLines(g, dims, yMinor, YAxis.MinorGridColor);
            }
            if (XAxis.MajorGridVisible)
            {
                DrawVerticalLines(g, dims, xMajor, XAxis.MajorGridColor);
            }
            if (YAxis.MajorGridVisible)
            {
                DrawHorizontalLines(g, dims, yMajor, YAxis.MajorGridColor);
            }
        }

        private static void DrawVerticalLines(Graphics g, PlotDimensions dims, double[] positions, Color color)
        {
            using (Pen pen = new Pen(color))
            {
                foreach (double x in positions)
                {
                    float px = dims.GetPixelX(x);
                    g.DrawLine(pen, px, dims.DataArea.Top, px, dims.DataArea.Bottom);
                }
            }
        }

        private static void DrawHorizontalLines(Graphics g, PlotDimensions dims, double[] positions, Color color)
        {
            using (Pen pen = new Pen(color))
            {
                foreach (double y in positions)
                {
                    float py = dims.GetPixelY(y);
                    g.DrawLine(pen, dims.DataArea.Left, py, dims.DataArea.Right, py);
                }
            }
        }

        private void DrawFrameAndTicks(Graphics g, PlotDimensions dims, (double[] positions, string[] labels) xMajor, double[] xMinor,
            (double[] positions, string[] labels) yMajor, double[] yMinor, Font tickFont)
        {
            RectangleF area = dims.DataArea;
            if (XAxis.LineVisible)
            {
                g.DrawLine(Pens.Black, area.Left, area.Bottom, area.Right, area.Bottom);
            }
            if (XAxis2.LineVisible)
            {
                g.DrawLine(Pens.Black, area.Left, area.Top, area.Right, area.Top);
            }
            if (YAxis.LineVisible)
            {
                g.DrawLine(Pens.Black, area.Left, area.Top, area.Left, area.Bottom);
            }
            if (YAxis2.LineVisible)
            {
                g.DrawLine(Pens.Black, area.Right, area.Top, area.Right, area.Bottom);
            }

            if (XAxis.TicksVisible)
            {
                foreach (double x in xMinor)
                {
                    float px = dims.GetPixelX(x);
                    g.DrawLine(Pens.Black, px, area.Bottom, px, area.Bottom + TickLength / 2);
                }
                for (int i = 0; i < xMajor.positions.Length; i++)
                {
                    float px = dims.GetPixelX(xMajor.positions[i]);
                    g.DrawLine(Pens.Black, px, area.Bottom, px, area.Bottom + TickLength);
                    SizeF size = g.MeasureString(xMajor.labels[i], tickFont);
                    g.DrawString(xMajor.labels[i], tickFont, Brushes.Black, px - size.Width / 2, area.Bottom + TickLength + 1);
                }
            }

            if (YAxis.TicksVisible)
            {
                foreach (double y in yMinor)
                {
                    float py = dims.GetPixelY(y);
                    g.DrawLine(Pens.Black, area.Left - TickLength / 2, py, area.Left, py);
                }
                for (int i = 0; i < yMajor.positions.Length; i++)
                {
                    float py = dims.GetPixelY(yMajor.positions[i]);
                    g.DrawLine(Pens.Black, area.Left - TickLength, py, area.Left, py);
                    SizeF size = g.MeasureString(yMajor.labels[i], tickFont);
                    g.DrawString(yMajor.labels[i], tickFont, Brushes.Black, area.Left - TickLength - 1 - size.Width, py - size.Height / 2);
                }
            }
        }

        private void DrawAxisLabels(Graphics g, PlotDimensions dims, Font labelFont, Font titleFont)
        {
            RectangleF area = dims.DataArea;
            using (StringFormat centered = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Far })
            {
                if (!string.IsNullOrEmpty(XAxis2.Label))
                {
                    g.DrawString(XAxis2.Label, titleFont, Brushes.Black, area.Left + area.Width / 2, area.Top - 4, centered);
                }
                if (!string.IsNullOrEmpty(XAxis.Label))
                {
                    g.DrawString(XAxis.Label, labelFont, Brushes.Black, area.Left + area.Width / 2, dims.Figure.Height - 3, centered);
                }
                if (!string.IsNullOrEmpty(YAxis.Label))
                {
                    var state = g.Save();
                    g.TranslateTransform(3, area.Top + area.Height / 2);
                    g.RotateTransform(-90);
                    centered.LineAlignment = StringAlignment.Near;
                    g.DrawString(YAxis.Label, labelFont, Brushes.Black, 0, 0, centered);
                    g.Restore(state);
                }
            }
        }

        private void DrawLegend(Graphics g, PlotDimensions dims, Font font)
        {
            ScatterPlot[] items = _plottables.OfType<ScatterPlot>().Where(s => !string.IsNullOrEmpty(s.Label)).ToArray();
            if (items.Length == 0)
            {
                return;
            }

            const float sample = 20, pad = 5, offset = 8;
            float rowHeight = font.GetHeight(g) + 2;
            float textWidth = items.Max(s => g.MeasureString(s.Label, font).Width);
            float width = pad + sample + pad + textWidth + pad;
            float height = pad + rowHeight * items.Length + pad;
            float x = _legendLocation == Alignment.UpperLeft ? dims.DataArea.Left + offset : dims.DataArea.Right - offset - width;
            float y = dims.DataArea.Top + offset;

            g.FillRectangle(Brushes.White, x, y, width, height);
            g.DrawRectangle(Pens.Black, x, y, width, height);
            for (int i = 0; i < items.Length; i++)
            {
                float rowY = y + pad + i * rowHeight;
                using (Pen pen = new Pen(items[i].Color, Math.Max(1, items[i].LineWidth)))
                {
                    g.DrawLine(pen, x + pad, rowY + rowHeight / 2, x + pad + sample, rowY + rowHeight / 2);
                }
                g.DrawString(items[i].Label, font, Brushes.Black, x + pad + sample + pad, rowY);
            }
        }

        #endregion
    }
}
