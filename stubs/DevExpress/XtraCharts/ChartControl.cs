// Stand-in for DevExpress.XtraCharts.ChartControl: a Windows Forms control that draws its XY diagram with GDI+ -
// axes with ticks, labels and titles, each series as a line, markers or bars in its view's (or the palette's) colour,
// and a legend - within the axes' visual/whole ranges or the data's extent; PointToDiagram maps a mouse point back to
// data units.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    /// <summary>The chart element a click selected: a series (with the point hit) or the chart itself.</summary>
    public class HotTrackEventArgs : EventArgs
    {
        internal HotTrackEventArgs(object obj, object additionalObject)
        {
            Object = obj;
            AdditionalObject = additionalObject;
        }

        public object Object { get; }
        public object AdditionalObject { get; }
    }

    public delegate void HotTrackEventHandler(object sender, HotTrackEventArgs e);

    public class ChartControl : Control, ISupportInitialize
    {
        private static readonly Color[] DefaultColors =
        {
            Color.FromArgb(91, 155, 213), Color.FromArgb(237, 125, 49), Color.FromArgb(112, 173, 71), Color.FromArgb(255, 192, 0),
            Color.FromArgb(68, 114, 196), Color.FromArgb(165, 165, 165), Color.FromArgb(158, 72, 14), Color.FromArgb(99, 99, 99)
        };

        private Diagram _diagram;
        private int _initCount;
        private string _paletteName = string.Empty;

        // Layout of the last paint, used by PointToDiagram.
        private Rectangle _plot;
        private double _xMin, _xMax = 1, _yMin, _yMax = 1;

        public ChartControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.White;
            Series = new SeriesCollection(this);
            Legend = new Legend { Chart = this };
            PaletteRepository = new PaletteRepository(this);
            Diagram = new XYDiagram();
        }

        public Diagram Diagram
        {
            get { return _diagram; }
            set
            {
                if (_diagram != null) _diagram.Chart = null;
                _diagram = value;
                if (_diagram != null) _diagram.Chart = this;
                OnModelChanged();
            }
        }

        public SeriesCollection Series { get; }

        /// <summary>The designer's way of adding series.</summary>
        public Series[] SeriesSerializable
        {
            get { var a = new Series[Series.Count]; for (int i = 0; i < a.Length; i++) a[i] = Series[i]; return a; }
            set { Series.Clear(); if (value != null) Series.AddRange(value); }
        }

        public Legend Legend { get; }
        public PaletteRepository PaletteRepository { get; }
        public CrosshairOptions CrosshairOptions { get; } = new CrosshairOptions();

        /// <summary>Name of the palette (in PaletteRepository) that series without their own colour take.</summary>
        public string PaletteName
        {
            get { return _paletteName; }
            set { _paletteName = value; OnModelChanged(); }
        }

        /// <summary>The chart's data binding (the designer clears it); series are bound one by one.</summary>
        public new object DataBindings { get; set; }

        /// <summary>Raised when a click selects a series point (or the chart).</summary>
        public event HotTrackEventHandler ObjectSelected;

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (ObjectSelected == null) return;
            object hitSeries = this, hitPoint = null;
            double best = 8;
            for (int i = 0; i < Series.Count; i++)
            {
                foreach (SeriesPoint p in Series[i].GetDrawPoints())
                {
                    double d = Math.Abs(X(p.NumericalArgument) - e.X) + Math.Abs(Y(p.Value) - e.Y);
                    if (d < best) { best = d; hitSeries = Series[i]; hitPoint = p; }
                }
            }
            ObjectSelected(this, new HotTrackEventArgs(hitSeries, hitPoint));
        }

        public void BeginInit() { _initCount++; }

        public void EndInit()
        {
            if (_initCount > 0) _initCount--;
            OnModelChanged();
        }

        internal void OnModelChanged()
        {
            if (_initCount == 0) Invalidate();
        }

        /// <summary>Colour of the series at the index: its view's colour, else the palette's, else a default.</summary>
        internal Color SeriesColor(Series s, int index)
        {
            if (s.View != null && !s.View.Color.IsEmpty) return s.View.Color;
            Palette p;
            if (!string.IsNullOrEmpty(_paletteName) && PaletteRepository.TryGetValue(_paletteName, out p) && p.Entries.Count > 0)
                return p.Entries[index % p.Entries.Count].Color;
            return DefaultColors[index % DefaultColors.Length];
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Render(e.Graphics);
        }

        internal DiagramCoordinates PointToDiagram(Point p)
        {
            if (_plot.Width <= 0 || _plot.Height <= 0) Layout(CreateGraphicsSafe());
            if (!_plot.Contains(p)) return new DiagramCoordinates(true, 0);
            double x = _xMin + (p.X - _plot.Left) * (_xMax - _xMin) / _plot.Width;
            return new DiagramCoordinates(false, x);
        }

        private Graphics CreateGraphicsSafe()
        {
            return Graphics.FromImage(new Bitmap(1, 1));
        }

        #region layout and drawing

        private bool LegendVisible
        {
            get
            {
                if (Legend.Visibility == DefaultBoolean.False) return false;
                int shown = 0;
                foreach (Series s in Series) if (s.ShowInLegend) shown++;
                // Default: a legend appears when there is more than one series to tell apart (or it is asked for).
                return Legend.Visibility == DefaultBoolean.True ? shown > 0 : shown > 1;
            }
        }

        private static bool AxisVisible(Axis a) { return a == null || a.Visibility != DefaultBoolean.False; }

        private static bool TitleVisible(Axis a)
        {
            return a != null && !string.IsNullOrEmpty(a.Title.Text) && a.Title.Visibility != DefaultBoolean.False;
        }

        /// <summary>Works out the data ranges and the plot rectangle.</summary>
        private void Layout(Graphics g)
        {
            var diagram = _diagram as XYDiagram;
            double dxMin = double.MaxValue, dxMax = double.MinValue, dyMin = double.MaxValue, dyMax = double.MinValue;
            bool bars = false;
            double minStep = double.MaxValue;
            foreach (Series s in Series)
            {
                IList<SeriesPoint> pts = s.GetDrawPoints();
                if (s.View is BarSeriesView || s.View is AreaSeriesView) bars = true;
                double prev = double.NaN;
                foreach (SeriesPoint p in pts)
                {
                    double x = p.NumericalArgument, y = p.Value;
                    if (double.IsNaN(x) || double.IsNaN(y) || double.IsInfinity(x) || double.IsInfinity(y)) continue;
                    dxMin = Math.Min(dxMin, x); dxMax = Math.Max(dxMax, x);
                    dyMin = Math.Min(dyMin, y); dyMax = Math.Max(dyMax, y);
                    if (!double.IsNaN(prev) && x != prev) minStep = Math.Min(minStep, Math.Abs(x - prev));
                    prev = x;
                }
            }
            if (dxMin > dxMax) { dxMin = 0; dxMax = 1; }
            if (dyMin > dyMax) { dyMin = 0; dyMax = 1; }
            if (bars) { dyMin = Math.Min(0, dyMin); dyMax = Math.Max(0, dyMax); }
            if (bars && minStep != double.MaxValue) { dxMin -= minStep / 2; dxMax += minStep / 2; }

            _xMin = dxMin; _xMax = dxMax; _yMin = dyMin; _yMax = dyMax;
            if (diagram != null)
            {
                ApplyRange(diagram.AxisX, ref _xMin, ref _xMax, false);
                ApplyRange(diagram.AxisY, ref _yMin, ref _yMax, true);
            }
            if (_xMax <= _xMin) { _xMax = _xMin + 1; }
            if (_yMax <= _yMin) { double d = Math.Abs(_yMin) > 0 ? Math.Abs(_yMin) * 0.1 : 1; _yMin -= d; _yMax += d; }

            int left = 8, right = 10, top = 10, bottom = 8;
            Font f = Font;
            int textH = (int)Math.Ceiling(g.MeasureString("0", f).Height);
            if (diagram == null || AxisVisible(diagram.AxisY))
            {
                float w = Math.Max(g.MeasureString(Label(_yMin, _yMax - _yMin), f).Width, g.MeasureString(Label(_yMax, _yMax - _yMin), f).Width);
                left += (int)w + 6;
            }
            if (diagram != null && TitleVisible(diagram.AxisY)) left += textH + 4;
            if (diagram == null || AxisVisible(diagram.AxisX)) bottom += textH + 4;
            if (diagram != null && TitleVisible(diagram.AxisX)) bottom += textH + 4;
            if (LegendVisible) right += LegendWidth(g) + 10;
            _plot = new Rectangle(left, top, Math.Max(1, Width - left - right), Math.Max(1, Height - top - bottom));
        }

        /// <summary>A fixed visual range wins over a fixed whole range; Auto keeps the data's extent (with a small margin on Y).</summary>
        private static void ApplyRange(Axis axis, ref double min, ref double max, bool isValueAxis)
        {
            double a, b;
            if (axis.VisualRange.TryGet(out a, out b)) { min = a; max = b; }
            else if (axis.WholeRange.TryGet(out a, out b)) { min = a; max = b; }
            else if (isValueAxis && axis.WholeRange.AutoSideMargins)
            {
                double m = (max - min) * 0.05;
                if (min != 0) min -= m;
                max += m;
            }
            Range r = axis.VisualRange.Auto ? axis.WholeRange : axis.VisualRange;
            if (!r.AutoSideMargins && r.SideMarginsValue > 0 && !isValueAxis) { min -= r.SideMarginsValue; max += r.SideMarginsValue; }
        }

        private int LegendWidth(Graphics g)
        {
            float w = 0;
            foreach (Series s in Series) if (s.ShowInLegend) w = Math.Max(w, g.MeasureString(s.Name ?? string.Empty, Font).Width);
            return (int)w + 22;
        }

        private float X(double x) { return (float)(_plot.Left + (x - _xMin) * _plot.Width / (_xMax - _xMin)); }
        private float Y(double y) { return (float)(_plot.Bottom - (y - _yMin) * _plot.Height / (_yMax - _yMin)); }

        private void Render(Graphics g)
        {
            g.Clear(BackColor);
            Layout(g);
            var diagram = _diagram as XYDiagram;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            DrawAxes(g, diagram);

            g.SetClip(_plot);
            for (int i = 0; i < Series.Count; i++) DrawSeries(g, Series[i], SeriesColor(Series[i], i));
            g.ResetClip();

            if (LegendVisible) DrawLegend(g);
        }

        private void DrawAxes(Graphics g, XYDiagram diagram)
        {
            Font f = Font;
            using (var gridPen = new Pen(Color.FromArgb(230, 230, 230)))
            using (var axisPen = new Pen(Color.Gray))
            using (var textBrush = new SolidBrush(ForeColor))
            {
                bool showX = diagram == null || AxisVisible(diagram.AxisX);
                bool showY = diagram == null || AxisVisible(diagram.AxisY);
                foreach (double t in Ticks(_yMin, _yMax, Math.Max(2, _plot.Height / 40)))
                {
                    float y = Y(t);
                    g.DrawLine(gridPen, _plot.Left, y, _plot.Right, y);
                    if (showY)
                    {
                        string s = Label(t, _yMax - _yMin);
                        SizeF sz = g.MeasureString(s, f);
                        g.DrawString(s, f, textBrush, _plot.Left - sz.Width - 3, y - sz.Height / 2);
                    }
                }
                foreach (double t in Ticks(_xMin, _xMax, Math.Max(2, _plot.Width / 80)))
                {
                    float x = X(t);
                    g.DrawLine(axisPen, x, _plot.Bottom, x, _plot.Bottom + 3);
                    if (showX)
                    {
                        string s = Label(t, _xMax - _xMin);
                        SizeF sz = g.MeasureString(s, f);
                        g.DrawString(s, f, textBrush, x - sz.Width / 2, _plot.Bottom + 4);
                    }
                }
                if (showX) g.DrawLine(axisPen, _plot.Left, _plot.Bottom, _plot.Right, _plot.Bottom);
                if (showY) g.DrawLine(axisPen, _plot.Left, _plot.Top, _plot.Left, _plot.Bottom);

                if (diagram != null && TitleVisible(diagram.AxisX))
                {
                    SizeF sz = g.MeasureString(diagram.AxisX.Title.Text, f);
                    g.DrawString(diagram.AxisX.Title.Text, f, textBrush, _plot.Left + (_plot.Width - sz.Width) / 2, Height - sz.Height - 4);
                }
                if (diagram != null && TitleVisible(diagram.AxisY))
                {
                    SizeF sz = g.MeasureString(diagram.AxisY.Title.Text, f);
                    GraphicsState st = g.Save();
                    g.TranslateTransform(4, _plot.Top + (_plot.Height + sz.Width) / 2);
                    g.RotateTransform(-90);
                    g.DrawString(diagram.AxisY.Title.Text, f, textBrush, 0, 0);
                    g.Restore(st);
                }
            }
        }

        private void DrawSeries(Graphics g, Series s, Color color)
        {
            IList<SeriesPoint> pts = s.GetDrawPoints();
            if (pts.Count == 0) return;
            SeriesViewBase view = s.View ?? new BarSeriesView();
            if (view is LineSeriesView || view is AreaSeriesView)
            {
                var line = new List<PointF>(pts.Count);
                foreach (SeriesPoint p in pts)
                {
                    double x = p.NumericalArgument, y = p.Value;
                    if (double.IsNaN(x) || double.IsNaN(y) || double.IsInfinity(y)) continue;
                    line.Add(new PointF(X(x), Y(y)));
                }
                if (view is AreaSeriesView && line.Count > 1)
                {
                    var poly = new List<PointF>(line);
                    float y0 = Y(Math.Max(_yMin, Math.Min(_yMax, 0)));
                    poly.Add(new PointF(line[line.Count - 1].X, y0));
                    poly.Add(new PointF(line[0].X, y0));
                    using (var b = new SolidBrush(Color.FromArgb(120, color))) g.FillPolygon(b, poly.ToArray());
                }
                using (var pen = new Pen(color, 1.5f))
                {
                    if (line.Count > 1) g.DrawLines(pen, line.ToArray());
                    else if (line.Count == 1) g.FillEllipse(pen.Brush, line[0].X - 2, line[0].Y - 2, 4, 4);
                }
            }
            else if (view is PointSeriesView pv)
            {
                foreach (SeriesPoint p in pts)
                {
                    double x = p.NumericalArgument, y = p.Value;
                    if (double.IsNaN(x) || double.IsNaN(y)) continue;
                    DrawMarker(g, pv.PointMarkerOptions, color, X(x), Y(y));
                }
            }
            else
            {
                float width = BarWidth(pts);
                float y0 = Y(Math.Max(_yMin, Math.Min(_yMax, 0)));
                using (var b = new SolidBrush(color))
                {
                    foreach (SeriesPoint p in pts)
                    {
                        double x = p.NumericalArgument, y = p.Value;
                        if (double.IsNaN(x) || double.IsNaN(y)) continue;
                        float px = X(x), py = Y(y);
                        g.FillRectangle(b, px - width / 2, Math.Min(py, y0), width, Math.Max(1, Math.Abs(y0 - py)));
                    }
                }
            }
        }

        private float BarWidth(IList<SeriesPoint> pts)
        {
            double step = double.MaxValue;
            for (int i = 1; i < pts.Count; i++)
            {
                double d = Math.Abs(pts[i].NumericalArgument - pts[i - 1].NumericalArgument);
                if (d > 0) step = Math.Min(step, d);
            }
            if (step == double.MaxValue) return Math.Max(2f, _plot.Width / 10f);
            return Math.Max(1f, (float)(step * _plot.Width / (_xMax - _xMin) * 0.8));
        }

        private static void DrawMarker(Graphics g, MarkerOptions m, Color color, float x, float y)
        {
            float r = Math.Max(2, m.Size) / 2f;
            using (var b = new SolidBrush(color))
            {
                switch (m.Kind)
                {
                    case MarkerKind.InvertedTriangle:
                        g.FillPolygon(b, new[] { new PointF(x - r, y - r), new PointF(x + r, y - r), new PointF(x, y + r) });
                        break;
                    case MarkerKind.Triangle:
                        g.FillPolygon(b, new[] { new PointF(x - r, y + r), new PointF(x + r, y + r), new PointF(x, y - r) });
                        break;
                    case MarkerKind.Square:
                        g.FillRectangle(b, x - r, y - r, 2 * r, 2 * r);
                        break;
                    case MarkerKind.Diamond:
                        g.FillPolygon(b, new[] { new PointF(x, y - r), new PointF(x + r, y), new PointF(x, y + r), new PointF(x - r, y) });
                        break;
                    default:
                        g.FillEllipse(b, x - r, y - r, 2 * r, 2 * r);
                        break;
                }
            }
        }

        private void DrawLegend(Graphics g)
        {
            int w = LegendWidth(g);
            float x = Width - w - 8, y = _plot.Top;
            using (var textBrush = new SolidBrush(ForeColor))
            {
                for (int i = 0; i < Series.Count; i++)
                {
                    Series s = Series[i];
                    if (!s.ShowInLegend) continue;
                    using (var b = new SolidBrush(SeriesColor(s, i))) g.FillRectangle(b, x, y + 3, 12, 10);
                    if (Legend.TextVisible) g.DrawString(s.Name ?? string.Empty, Font, textBrush, x + 16, y);
                    y += Font.Height + 4;
                }
            }
        }

        /// <summary>Round tick values covering [min, max], about the given count.</summary>
        private static IEnumerable<double> Ticks(double min, double max, int count)
        {
            double span = max - min;
            if (span <= 0 || double.IsNaN(span) || double.IsInfinity(span)) yield break;
            double raw = span / count;
            double mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double norm = raw / mag;
            double step = (norm < 1.5 ? 1 : norm < 3 ? 2 : norm < 7 ? 5 : 10) * mag;
            double start = Math.Ceiling(min / step) * step;
            for (double t = start; t <= max + step * 1e-9; t += step)
                yield return Math.Abs(t) < step * 1e-9 ? 0 : t;
        }

        private static string Label(double v, double span)
        {
            if (span <= 0 || double.IsNaN(span)) return v.ToString("G4", CultureInfo.CurrentCulture);
            int decimals = Math.Max(0, Math.Min(6, 1 - (int)Math.Floor(Math.Log10(span / 5))));
            return v.ToString("F" + decimals, CultureInfo.CurrentCulture);
        }

        #endregion
    }
}
