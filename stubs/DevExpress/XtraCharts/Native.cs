// Stand-in for DevExpress.XtraCharts.Native helpers (PointFExtensions, RectangleExtensions): point offsetting and
// rectangle corners as callers use them. DevExpress.XtraCharts.Printing is a namespace named by a using.
using System.Drawing;

namespace DevExpress.XtraCharts.Native
{
    public static class PointFExtensions
    {
        /// <summary>The point moved by dx, dy.</summary>
        public static PointF Offset(this PointF point, float dx, float dy)
        {
            return new PointF(point.X + dx, point.Y + dy);
        }
    }

    public static class RectangleExtensions
    {
        public static Point LeftTop(this Rectangle r) { return new Point(r.Left, r.Top); }
        public static Point RightTop(this Rectangle r) { return new Point(r.Right, r.Top); }
        public static Point LeftBottom(this Rectangle r) { return new Point(r.Left, r.Bottom); }
        public static Point RightBottom(this Rectangle r) { return new Point(r.Right, r.Bottom); }
    }
}

namespace DevExpress.XtraCharts.Printing { internal static class NamespaceAnchor { } }
