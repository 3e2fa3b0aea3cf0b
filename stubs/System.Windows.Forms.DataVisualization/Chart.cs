// Stand-in for System.Windows.Forms.DataVisualization.Charting.Chart: a control holding chart areas,
// series, legends and titles. It paints with GDI+: the titles on top, the legends at the bottom, and
// in the first chart area each series as a line or as markers, scaled to the axes' minimum and
// maximum (from the data where they are not set), with grid lines and labels at the axes' interval.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control, ISupportInitialize
    {
        private static readonly Color[] Palette = { Color.RoyalBlue, Color.Orange, Color.Firebrick, Color.SeaGreen, Color.Purple };

        public ChartAreaCollection ChartAreas { get; } = new ChartAreaCollection();

        public SeriesCollection Series { get; } = new SeriesCollection();

        public LegendCollection Legends { get; } = new LegendCollection();

        public TitleCollection Titles { get; } = new TitleCollection();

        public Chart()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            ChartAreas.Changed = Series.Changed = Legends.Changed = Titles.Changed = () => Invalidate();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Invalidate();
        }

        #region painting
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            RectangleF r = ClientRectangle;
            r.Inflate(-6, -6);

            using (var centre = new StringFormat { Alignment = StringAlignment.Center })
            {
                foreach (Title title in Titles)
                {
                    Font font = title.Font ?? Font;
                    float h = g.MeasureString(title.Text, font).Height;
                    g.DrawString(title.Text, font, Brushes.Black, new RectangleF(r.X, r.Y, r.Width, h), centre);
                    r.Y += h;
                    r.Height -= h;
                }

                foreach (Legend legend in Legends.Where(l => l.Enabled && Series.Count > 0))
                {
                    float h = Font.Height + 8, w = 8 + Series.Sum(s => 32 + g.MeasureString(LegendText(s), Font).Width);
                    float x = legend.Alignment == StringAlignment.Center ? r.X + (r.Width - w) / 2 : legend.Alignment == StringAlignment.Far ? r.Right - w : r.X;
                    var box = new RectangleF(x, r.Bottom - h, w, h);
                    using (var brush = new SolidBrush(legend.BackColor))
                        g.FillRectangle(brush, box);
                    if (!legend.BorderColor.IsEmpty && legend.BorderWidth > 0)
                        using (var pen = new Pen(legend.BorderColor, legend.BorderWidth))
                            g.DrawRectangle(pen, box.X, box.Y, box.Width, box.Height);
                    x += 8;
                    for (int i = 0; i < Series.Count; i++)
                    {
                        float y = box.Y + h / 2;
                        DrawSeries(g, Series[i], i, Series[i].ChartType == SeriesChartType.Point ? new[] { new PointF(x + 10, y) } : new[] { new PointF(x, y), new PointF(x + 20, y) });
                        g.DrawString(LegendText(Series[i]), Font, Brushes.Black, x + 24, box.Y + 4);
                        x += 32 + g.MeasureString(LegendText(Series[i]), Font).Width;
                    }
                    r.Height -= h + 4;
                }

                if (ChartAreas.Count == 0)
                    return;
                Axis ax = ChartAreas[0].AxisX, ay = ChartAreas[0].AxisY;
                List<DataPoint> points = Series.SelectMany(s => s.Points).ToList();
                (double x0, double x1, double dx) = Scale(ax, points.Select(p => p.XValue));
                (double y0, double y1, double dy) = Scale(ay, points.Select(p => p.YValues[0]));

                // Axis titles: X's below the plot, Y's turned along its left side.
                if (!string.IsNullOrEmpty(ax.Title))
                {
                    float h = g.MeasureString(ax.Title, ax.TitleFont ?? Font).Height;
                    g.DrawString(ax.Title, ax.TitleFont ?? Font, Brushes.Black, new RectangleF(r.X, r.Bottom - h, r.Width, h), centre);
                    r.Height -= h;
                }
                if (!string.IsNullOrEmpty(ay.Title))
                {
                    float h = g.MeasureString(ay.Title, ay.TitleFont ?? Font).Height;
                    g.TranslateTransform(r.X, r.Y + r.Height / 2);
                    g.RotateTransform(-90);
                    g.DrawString(ay.Title, ay.TitleFont ?? Font, Brushes.Black, new RectangleF(-r.Height / 2, 0, r.Height, h), centre);
                    g.ResetTransform();
                    r.X += h;
                    r.Width -= h;
                }

                List<double> xs = Ticks(x0, x1, dx), ys = Ticks(y0, y1, dy);
                float labelWidth = ys.Select(v => g.MeasureString(Label(v), Font).Width).DefaultIfEmpty(0).Max() + 4;
                var plot = new RectangleF(r.X + labelWidth, r.Y + Font.Height / 2, r.Width - labelWidth - 10, r.Height - 1.5f * Font.Height - 4);
                if (plot.Width <= 0 || plot.Height <= 0)
                    return;
                Func<DataPoint, PointF> map = p => new PointF(plot.X + (float)((p.XValue - x0) / (x1 - x0) * plot.Width), plot.Bottom - (float)((p.YValues[0] - y0) / (y1 - y0) * plot.Height));

                foreach (double v in xs)
                {
                    float x = map(new DataPoint(v, new[] { y0 })).X;
                    g.DrawLine(Pens.Gainsboro, x, plot.Top, x, plot.Bottom);
                    g.DrawString(Label(v), Font, Brushes.Black, new RectangleF(x - 40, plot.Bottom + 2, 80, Font.Height + 2), centre);
                }
                foreach (double v in ys)
                {
                    float y = map(new DataPoint(x0, new[] { v })).Y;
                    g.DrawLine(Pens.Gainsboro, plot.Left, y, plot.Right, y);
                    g.DrawString(Label(v), Font, Brushes.Black, plot.Left - g.MeasureString(Label(v), Font).Width - 2, y - Font.Height / 2f);
                }
                g.DrawRectangle(Pens.Black, plot.X, plot.Y, plot.Width, plot.Height);

                g.SetClip(plot);
                for (int i = 0; i < Series.Count; i++)
                    DrawSeries(g, Series[i], i, Series[i].Points.Select(map).ToArray());
                g.ResetClip();
            }
            base.OnPaint(e);
        }

        /// <summary>Draws a series at the given pixel positions: a line through them, markers on them.</summary>
        private static void DrawSeries(Graphics g, Series series, int index, PointF[] at)
        {
            Color color = series.Color.IsEmpty ? Palette[index % Palette.Length] : series.Color;
            if (series.ChartType == SeriesChartType.Line && at.Length > 1)
                using (var pen = new Pen(color, series.BorderWidth) { DashStyle = series.BorderDashStyle == ChartDashStyle.Dash ? DashStyle.Dash : DashStyle.Solid })
                    g.DrawLines(pen, at);
            if (series.ChartType == SeriesChartType.Point || series.MarkerStyle != MarkerStyle.None)
                using (var brush = new SolidBrush(color))
                    foreach (PointF p in at)
                        g.FillEllipse(brush, p.X - series.MarkerSize / 2f, p.Y - series.MarkerSize / 2f, series.MarkerSize, series.MarkerSize);
        }

        private static string LegendText(Series series) => string.IsNullOrEmpty(series.LegendText) ? series.Name : series.LegendText;

        private static string Label(double v) => Math.Round(v, 10).ToString("G6");

        /// <summary>An axis' range and label interval: what is set, the rest from the data rounded to a 1-2-5 step.</summary>
        private static (double, double, double) Scale(Axis axis, IEnumerable<double> data)
        {
            List<double> values = data.Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToList();
            double min = !double.IsNaN(axis.Minimum) ? axis.Minimum : values.Count > 0 ? values.Min() : 0;
            double max = !double.IsNaN(axis.Maximum) ? axis.Maximum : values.Count > 0 ? values.Max() : 1;
            if (max <= min)
                max = min + 1;
            double step = axis.Interval;
            if (step <= 0)
            {
                double raw = (max - min) / 5, power = Math.Pow(10, Math.Floor(Math.Log10(raw))), m = raw / power;
                step = (m <= 1 ? 1 : m <= 2 ? 2 : m <= 5 ? 5 : 10) * power;
            }
            // Auto ends lie on the step beyond the data, so no point sits on the plot's border.
            if (double.IsNaN(axis.Minimum) && values.Count > 0)
                min = (Math.Ceiling(min / step) - 1) * step;
            if (double.IsNaN(axis.Maximum) && values.Count > 0)
                max = Math.Max((Math.Floor(max / step) + 1) * step, min + step);
            return (min, max, step);
        }

        private static List<double> Ticks(double min, double max, double step)
        {
            var ticks = new List<double>();
            for (long k = (long)Math.Ceiling(min / step - 1e-9); k * step <= max + step * 1e-9; k++)
                ticks.Add(k * step);
            return ticks;
        }
        #endregion
    }
}
