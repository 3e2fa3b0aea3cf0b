using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Drawing settings, cursors, text drawing and the XML read/write helpers shared by the annotations,
    /// ROIs and plots. Values are written with the current culture; readers parse them with the culture
    /// the file was written in. Arrays are written with the invariant culture.
    /// </summary>
    public static class DrawingTools
    {
        #region Drawing settings

        public static TextRenderingHint GraphicsTextRenderingHint { get; } = TextRenderingHint.AntiAlias;
        public static SmoothingMode GraphicsSmoothingMode { get; } = SmoothingMode.AntiAlias;

        /// <summary>
        /// Client size (pixels) at which fonts are drawn at their base size; a 400x200 area gives a scale of 1.
        /// </summary>
        public static float FontScalingFactor { get; private set; } = 200f;

        public const float BorderGap = 10f;
        public const float BaseCursorPenWidth = 1f;
        public const float BaseFloorPenWidth = 1f;
        public const float BasePlanePenWidth = 1f;
        public const float BaseAxisTickFontSize = 11f;
        public const float BaseAxisLabelFontSize = 12f;
        public const float BaseOverlayFontSize = 11f;
        public const float BaseActiveOverlayFontSize = 11f;

        /// <summary>
        /// Scales FontScalingFactor with the screen's DPI (96 DPI gives 200).
        /// </summary>
        public static void AdjustScalingFactor()
        {
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                FontScalingFactor = 200f * g.DpiX / 96f;
            }
        }

        #endregion

        #region Cursors

        public static System.Windows.Forms.Cursor TargetCursor => Cursors.Cross;
        public static System.Windows.Forms.Cursor RoiCursor => Cursors.Cross;
        public static System.Windows.Forms.Cursor RotateCursor => Cursors.SizeAll;
        public static System.Windows.Forms.Cursor ZoomRectCursor => Cursors.Cross;

        #endregion

        #region Geometry and images

        public static bool ArePointFNullsEqual(PointF? a, PointF? b)
        {
            if (!a.HasValue || !b.HasValue)
                return a.HasValue == b.HasValue;
            return a.Value == b.Value;
        }

        /// <summary>
        /// True when every edge of the two rectangles is within tolerance pixels.
        /// </summary>
        public static bool RectanglesMatch(RectangleF a, RectangleF b, float tolerance)
        {
            return Math.Abs(a.Left - b.Left) <= tolerance && Math.Abs(a.Top - b.Top) <= tolerance
                && Math.Abs(a.Right - b.Right) <= tolerance && Math.Abs(a.Bottom - b.Bottom) <= tolerance;
        }

        /// <summary>
        /// Returns a copy of the image drawn with the given opacity (0 transparent, 1 opaque).
        /// </summary>
        public static Bitmap SetImageOpacity(Image image, float opacity)
        {
            Bitmap bmp = new Bitmap(image.Width, image.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                ColorMatrix matrix = new ColorMatrix { Matrix33 = opacity };
                attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                g.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
            return bmp;
        }

        #endregion

        #region Text

        public static void DrawCenteredTextInRect(Graphics grf, string text, Font font, Brush brush, RectangleF rect)
        {
            using (StringFormat frmt = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                grf.DrawString(text, font, brush, rect, frmt);
            }
        }

        /// <summary>
        /// Draws the lines inside a rectangle sized to hold them.
        /// </summary>
        public static void DrawStringsRectAutoSize(Graphics grf, string[] lines, Font font, Brush brush, RectangleF rect,
            StringFormat frmt, BulletType? bullet, float bulletSpacing, float lineSpacing)
        {
            DrawStrings(grf, lines, font, brush, rect, frmt, bullet, bulletSpacing, lineSpacing);
        }

        /// <summary>
        /// Draws the lines inside the rectangle the user sized; text beyond it is clipped.
        /// </summary>
        public static void DrawStringsRectUserSize(Graphics grf, string[] lines, Font font, Brush brush, RectangleF rect,
            StringFormat frmt, BulletType? bullet, float bulletSpacing, float lineSpacing)
        {
            Region clip = grf.Clip;
            grf.SetClip(rect, CombineMode.Intersect);
            DrawStrings(grf, lines, font, brush, rect, frmt, bullet, bulletSpacing, lineSpacing);
            grf.Clip = clip;
        }

        /// <summary>
        /// Draws the lines centred on a point.
        /// </summary>
        public static void DrawStringsPoint(Graphics grf, string[] lines, Font font, Brush brush, PointF center,
            StringFormat frmt, BulletType? bullet, float bulletSpacing, float lineSpacing)
        {
            SizeF size = MeasureStrings(grf, lines, font, bullet, bulletSpacing, lineSpacing);
            RectangleF rect = new RectangleF(center.X - size.Width / 2, center.Y - size.Height / 2, size.Width, size.Height);
            DrawStrings(grf, lines, font, brush, rect, frmt, bullet, bulletSpacing, lineSpacing);
        }

        private static string BulletText(BulletType bullet, int index)
        {
            switch (bullet)
            {
                case BulletType.Dash: return "\u2013";
                case BulletType.Number: return (index + 1).ToString() + ".";
                default: return "\u2022";
            }
        }

        private static SizeF MeasureStrings(Graphics grf, string[] lines, Font font, BulletType? bullet, float bulletSpacing, float lineSpacing)
        {
            float width = 0, height = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                SizeF sz = grf.MeasureString(lines[i] ?? string.Empty, font);
                float w = sz.Width;
                if (bullet.HasValue)
                    w += grf.MeasureString(BulletText(bullet.Value, i), font).Width + bulletSpacing;
                width = Math.Max(width, w);
                height += sz.Height + (i > 0 ? lineSpacing : 0);
            }
            return new SizeF(width, height);
        }

        private static void DrawStrings(Graphics grf, string[] lines, Font font, Brush brush, RectangleF rect,
            StringFormat frmt, BulletType? bullet, float bulletSpacing, float lineSpacing)
        {
            if (lines == null)
                return;
            SizeF total = MeasureStrings(grf, lines, font, bullet, bulletSpacing, lineSpacing);
            float y = rect.Top;
            if (frmt.LineAlignment == StringAlignment.Center)
                y += (rect.Height - total.Height) / 2;
            else if (frmt.LineAlignment == StringAlignment.Far)
                y += rect.Height - total.Height;

            using (StringFormat lineFrmt = new StringFormat(frmt) { LineAlignment = StringAlignment.Near })
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    float lineHeight = grf.MeasureString(lines[i] ?? string.Empty, font).Height;
                    RectangleF lineRect = new RectangleF(rect.Left, y, rect.Width, lineHeight);
                    if (bullet.HasValue)
                    {
                        string b = BulletText(bullet.Value, i);
                        float bw = grf.MeasureString(b, font).Width + bulletSpacing;
                        grf.DrawString(b, font, brush, lineRect.Left, y);
                        lineRect = new RectangleF(lineRect.Left + bw, y, Math.Max(0, lineRect.Width - bw), lineHeight);
                    }
                    grf.DrawString(lines[i] ?? string.Empty, font, brush, lineRect, lineFrmt);
                    y += lineHeight + lineSpacing;
                }
            }
        }

        #endregion

        #region XML

        public static double SafeDoubleParse(string s, CultureInfo ci)
        {
            double d;
            if (double.TryParse(s, NumberStyles.Float, ci, out d))
                return d;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            return 0.0;
        }

        private static float ParseFloat(string s, CultureInfo ci)
        {
            return (float)SafeDoubleParse(s, ci);
        }

        public static void ColorToXml(Color color, string name, XmlWriter xw)
        {
            xw.WriteElementString(name, color.ToArgb().ToString(CultureInfo.InvariantCulture));
        }

        public static Color ColorFromXml(string name, XmlReader xr)
        {
            return Color.FromArgb(int.Parse(xr.ReadElementString(name), CultureInfo.InvariantCulture));
        }

        public static void PointFToXml(PointF pt, string name, XmlWriter xw)
        {
            xw.WriteStartElement(name);
            xw.WriteElementString("X", pt.X.ToString());
            xw.WriteElementString("Y", pt.Y.ToString());
            xw.WriteEndElement();
        }

        public static PointF PointFFromXml(string name, XmlReader xr, CultureInfo ci)
        {
            xr.ReadStartElement(name);
            PointF pt = new PointF(ParseFloat(xr.ReadElementString("X"), ci), ParseFloat(xr.ReadElementString("Y"), ci));
            xr.ReadEndElement();
            return pt;
        }

        /// <summary>
        /// A null point is written as an empty element.
        /// </summary>
        public static void PointFNullToXml(PointF? pt, string name, XmlWriter xw)
        {
            if (pt.HasValue)
                PointFToXml(pt.Value, name, xw);
            else
                xw.WriteElementString(name, string.Empty);
        }

        public static PointF? PointFNullFromXml(string name, XmlReader xr, CultureInfo ci)
        {
            xr.MoveToContent();
            if (xr.IsEmptyElement)
            {
                xr.ReadStartElement(name);
                return null;
            }
            return PointFFromXml(name, xr, ci);
        }

        public static Point PointFromXml(string name, XmlReader xr)
        {
            xr.ReadStartElement(name);
            Point pt = new Point(int.Parse(xr.ReadElementString("X")), int.Parse(xr.ReadElementString("Y")));
            xr.ReadEndElement();
            return pt;
        }

        public static void SizeToXml(Size size, string name, XmlWriter xw)
        {
            xw.WriteStartElement(name);
            xw.WriteElementString("Width", size.Width.ToString());
            xw.WriteElementString("Height", size.Height.ToString());
            xw.WriteEndElement();
        }

        public static Size SizeFromXml(string name, XmlReader xr)
        {
            xr.ReadStartElement(name);
            Size size = new Size(int.Parse(xr.ReadElementString("Width")), int.Parse(xr.ReadElementString("Height")));
            xr.ReadEndElement();
            return size;
        }

        public static void RectangleFToXML(RectangleF rect, string name, XmlWriter xw)
        {
            xw.WriteStartElement(name);
            xw.WriteElementString("X", rect.X.ToString());
            xw.WriteElementString("Y", rect.Y.ToString());
            xw.WriteElementString("Width", rect.Width.ToString());
            xw.WriteElementString("Height", rect.Height.ToString());
            xw.WriteEndElement();
        }

        public static RectangleF RectangleFFromXml(string name, XmlReader xr, CultureInfo ci)
        {
            xr.ReadStartElement(name);
            float x = ParseFloat(xr.ReadElementString("X"), ci);
            float y = ParseFloat(xr.ReadElementString("Y"), ci);
            float w = ParseFloat(xr.ReadElementString("Width"), ci);
            float h = ParseFloat(xr.ReadElementString("Height"), ci);
            xr.ReadEndElement();
            return new RectangleF(x, y, w, h);
        }

        /// <summary>
        /// Reads a font written as Name, Size and Style elements.
        /// </summary>
        public static Font FontFromXml(string name, XmlReader xr, CultureInfo ci)
        {
            xr.ReadStartElement(name);
            string family = xr.ReadElementString("Name");
            float size = ParseFloat(xr.ReadElementString("Size"), ci);
            FontStyle style = (FontStyle)Enum.Parse(typeof(FontStyle), xr.ReadElementString("Style"));
            xr.ReadEndElement();
            return new Font(family, size, style);
        }

        /// <summary>
        /// Arrays are one element holding the values separated by ';'; a null array is written empty.
        /// </summary>
        public static void FloatArrayToXml(float[] values, string name, XmlWriter xw)
        {
            xw.WriteElementString(name, values == null ? string.Empty :
                string.Join(";", Array.ConvertAll(values, v => v.ToString("R", CultureInfo.InvariantCulture))));
        }

        public static float[] FloatArrayFromXml(string name, XmlReader xr)
        {
            string s = xr.ReadElementString(name);
            if (s.Length == 0)
                return new float[0];
            return Array.ConvertAll(s.Split(';'), v => float.Parse(v, CultureInfo.InvariantCulture));
        }

        public static void BoolArrayToXml(bool[] values, string name, XmlWriter xw)
        {
            xw.WriteElementString(name, values == null ? string.Empty : string.Join(";", values));
        }

        public static bool[] BoolArrayFromXml(string name, XmlReader xr)
        {
            string s = xr.ReadElementString(name);
            if (s.Length == 0)
                return new bool[0];
            return Array.ConvertAll(s.Split(';'), bool.Parse);
        }

        public static void PointFArrayToXml(PointF[] points, string name, XmlWriter xw)
        {
            xw.WriteElementString(name, points == null ? string.Empty :
                string.Join(";", Array.ConvertAll(points, p => p.X.ToString("R", CultureInfo.InvariantCulture) + "," + p.Y.ToString("R", CultureInfo.InvariantCulture))));
        }

        public static PointF[] PointFArrayFromXml(string name, XmlReader xr, CultureInfo ci)
        {
            string s = xr.ReadElementString(name);
            if (s.Length == 0)
                return new PointF[0];
            return Array.ConvertAll(s.Split(';'), v =>
            {
                string[] xy = v.Split(',');
                return new PointF(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
            });
        }

        #endregion
    }
}
