using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;

namespace LorraRex
{
    /// <summary>
    /// Reads and writes drawing values as one element each, in the element-per-value style of the
    /// settings blobs: a colour is its ARGB integer, a bitmap is PNG in base64 (empty when null),
    /// and a point or size is an element holding X/Y or Width/Height child elements (empty when a
    /// nullable point is null). Numbers are written in the current culture, and readers take the
    /// culture the writer used. Readers expect the elements in the order they were written.
    /// </summary>
    public static class XmlHelpers
    {
        #region Color
        public static void ColorToXml(Color color, string name, XmlTextWriter xw)
        {
            xw.WriteElementString(name, color.ToArgb().ToString());
        }

        public static Color ColorFromXml(string name, XmlTextReader xr)
        {
            return Color.FromArgb(int.Parse(xr.ReadElementString(name)));
        }
        #endregion

        #region Bitmap
        public static void BitmapToXml(Bitmap bitmap, string name, XmlTextWriter xw)
        {
            string text = string.Empty;
            if (bitmap != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    bitmap.Save(ms, ImageFormat.Png);
                    text = System.Convert.ToBase64String(ms.ToArray());
                }
            }
            xw.WriteElementString(name, text);
        }

        public static Bitmap BitmapFromXml(string name, XmlTextReader xr)
        {
            string text = xr.ReadElementString(name);
            if (text.Length == 0)
            {
                return null;
            }
            using (MemoryStream ms = new MemoryStream(System.Convert.FromBase64String(text)))
            {
                // Copied so the bitmap does not depend on the stream after it is closed.
                using (Bitmap bmp = new Bitmap(ms))
                {
                    return new Bitmap(bmp);
                }
            }
        }
        #endregion

        #region Point and Size
        public static void PointFNullToXml(PointF? point, string name, XmlTextWriter xw)
        {
            xw.WriteStartElement(name);
            if (point.HasValue)
            {
                xw.WriteElementString("X", point.Value.X.ToString("R", CultureInfo.CurrentCulture));
                xw.WriteElementString("Y", point.Value.Y.ToString("R", CultureInfo.CurrentCulture));
            }
            xw.WriteEndElement();
        }

        public static PointF? PointFNullFromXml(string name, XmlTextReader xr, CultureInfo ci)
        {
            xr.MoveToContent();
            if (xr.IsEmptyElement)
            {
                xr.ReadStartElement(name);
                return null;
            }
            return PointFFromXml(name, xr, ci);
        }

        public static PointF PointFFromXml(string name, XmlTextReader xr, CultureInfo ci)
        {
            xr.ReadStartElement(name);
            PointF point = new PointF(float.Parse(xr.ReadElementString("X"), ci), float.Parse(xr.ReadElementString("Y"), ci));
            xr.ReadEndElement();
            return point;
        }

        public static void SizeFToXml(SizeF size, string name, XmlTextWriter xw)
        {
            xw.WriteStartElement(name);
            xw.WriteElementString("Width", size.Width.ToString("R", CultureInfo.CurrentCulture));
            xw.WriteElementString("Height", size.Height.ToString("R", CultureInfo.CurrentCulture));
            xw.WriteEndElement();
        }

        public static SizeF SizeFFromXml(string name, XmlTextReader xr, CultureInfo ci)
        {
            xr.ReadStartElement(name);
            SizeF size = new SizeF(float.Parse(xr.ReadElementString("Width"), ci), float.Parse(xr.ReadElementString("Height"), ci));
            xr.ReadEndElement();
            return size;
        }

        public static Point PointFromXml(string name, XmlTextReader xr)
        {
            xr.ReadStartElement(name);
            Point point = new Point(int.Parse(xr.ReadElementString("X")), int.Parse(xr.ReadElementString("Y")));
            xr.ReadEndElement();
            return point;
        }

        public static Size SizeFromXml(string name, XmlTextReader xr)
        {
            xr.ReadStartElement(name);
            Size size = new Size(int.Parse(xr.ReadElementString("Width")), int.Parse(xr.ReadElementString("Height")));
            xr.ReadEndElement();
            return size;
        }
        #endregion
    }
}
