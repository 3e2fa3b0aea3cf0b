// Part of the OxyPlot.WindowsForms stand-in: the OxyPlot.Core IRenderContext over a GDI+ Graphics, with
// which PlotView has the real PlotModel draw its axes, series and texts. Font sizes are OxyPlot's
// device-independent pixels; a font family that is not installed falls back to the sans-serif one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace OxyPlot.WindowsForms
{
    internal class GraphicsRenderContext : ClippingRenderContext
    {
        private readonly Graphics _g;

        public GraphicsRenderContext(Graphics g)
        {
            _g = g;
            RendersToScreen = true;
        }

        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, OxyPlot.LineJoin lineJoin)
        {
            if (points.Count < 2 || !stroke.IsVisible() || thickness <= 0)
            {
                return;
            }

            _g.SmoothingMode = ShouldUseAntiAliasingForLine(edgeRenderingMode, points) ? SmoothingMode.AntiAlias : SmoothingMode.None;
            using (Pen pen = CreatePen(stroke, thickness, dashArray, lineJoin))
            {
                _g.DrawLines(pen, ToPoints(points));
            }
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, OxyPlot.LineJoin lineJoin)
        {
            if (points.Count < 2)
            {
                return;
            }

            _g.SmoothingMode = ShouldUseAntiAliasingForLine(edgeRenderingMode, points) ? SmoothingMode.AntiAlias : SmoothingMode.None;
            PointF[] pts = ToPoints(points);
            if (fill.IsVisible())
            {
                using (Brush brush = new SolidBrush(ToColor(fill)))
                {
                    _g.FillPolygon(brush, pts);
                }
            }

            if (stroke.IsVisible() && thickness > 0)
            {
                using (Pen pen = CreatePen(stroke, thickness, dashArray, lineJoin))
                {
                    _g.DrawPolygon(pen, pts);
                }
            }
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotation,
            OxyPlot.HorizontalAlignment horizontalAlignment, OxyPlot.VerticalAlignment verticalAlignment, OxySize? maxSize)
        {
            if (string.IsNullOrEmpty(text) || !fill.IsVisible())
            {
                return;
            }

            using (Font font = CreateFont(fontFamily, fontSize, fontWeight))
            using (Brush brush = new SolidBrush(ToColor(fill)))
            {
                SizeF size = _g.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
                if (maxSize.HasValue)
                {
                    size = new SizeF(Math.Min(size.Width, (float)maxSize.Value.Width), Math.Min(size.Height, (float)maxSize.Value.Height));
                }

                float dx = horizontalAlignment == OxyPlot.HorizontalAlignment.Left ? 0 : horizontalAlignment == OxyPlot.HorizontalAlignment.Center ? -size.Width / 2 : -size.Width;
                float dy = verticalAlignment == OxyPlot.VerticalAlignment.Top ? 0 : verticalAlignment == OxyPlot.VerticalAlignment.Middle ? -size.Height / 2 : -size.Height;

                GraphicsState state = _g.Save();
                _g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                _g.TranslateTransform((float)p.X, (float)p.Y);
                _g.RotateTransform((float)rotation);
                _g.DrawString(text, font, brush, new RectangleF(dx, dy, size.Width + 1, size.Height + 1), StringFormat.GenericTypographic);
                _g.Restore(state);
            }
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text))
            {
                return OxySize.Empty;
            }

            using (Font font = CreateFont(fontFamily, fontSize, fontWeight))
            {
                SizeF size = _g.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
                return new OxySize(size.Width, size.Height);
            }
        }

        protected override void SetClip(OxyRect clippingRectangle)
        {
            _g.SetClip(new RectangleF((float)clippingRectangle.Left, (float)clippingRectangle.Top, (float)clippingRectangle.Width, (float)clippingRectangle.Height));
        }

        protected override void ResetClip()
        {
            _g.ResetClip();
        }

        private static Font CreateFont(string fontFamily, double fontSize, double fontWeight)
        {
            FontStyle style = fontWeight >= FontWeights.Bold ? FontStyle.Bold : FontStyle.Regular;
            float size = (float)Math.Max(1, fontSize);
            try
            {
                return new Font(new FontFamily(fontFamily ?? string.Empty), size, style, GraphicsUnit.Pixel);
            }
            catch (ArgumentException)
            {
                return new Font(FontFamily.GenericSansSerif, size, style, GraphicsUnit.Pixel);
            }
        }

        private static Pen CreatePen(OxyColor stroke, double thickness, double[] dashArray, OxyPlot.LineJoin lineJoin)
        {
            Pen pen = new Pen(ToColor(stroke), (float)thickness);
            if (dashArray != null && dashArray.Length > 0)
            {
                // GDI+ dash lengths are in units of the pen width.
                pen.DashPattern = dashArray.Select(d => (float)Math.Max(0.1, d / thickness)).ToArray();
            }

            pen.LineJoin = lineJoin == OxyPlot.LineJoin.Round ? System.Drawing.Drawing2D.LineJoin.Round
                : lineJoin == OxyPlot.LineJoin.Bevel ? System.Drawing.Drawing2D.LineJoin.Bevel : System.Drawing.Drawing2D.LineJoin.Miter;
            return pen;
        }

        private static PointF[] ToPoints(IList<ScreenPoint> points)
        {
            return points.Select(p => new PointF((float)p.X, (float)p.Y)).ToArray();
        }

        private static Color ToColor(OxyColor c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }
    }
}
