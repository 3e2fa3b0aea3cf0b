using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Plots.Tests
{
    /// <summary>Renders a control into a bitmap and finds where a line colour lies in it.</summary>
    internal static class PlotPixels
    {
        public static Bitmap Render(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        // A colour counts when its channel stands out by more than 60 over the others, which holds
        // for anti-aliased line pixels down to half coverage on white.
        public static bool IsBlue(Color c) => c.B - System.Math.Max(c.R, c.G) > 60;

        public static bool IsRed(Color c) => c.R - System.Math.Max(c.G, c.B) > 60;

        public static bool IsYellow(Color c) => System.Math.Min(c.R, c.G) - c.B > 60;

        public static List<int> RowsIn(Bitmap bitmap, int x, System.Func<Color, bool> match)
        {
            List<int> rows = new List<int>();
            for (int y = 0; y < bitmap.Height; y++)
            {
                if (match(bitmap.GetPixel(x, y)))
                {
                    rows.Add(y);
                }
            }
            return rows;
        }
    }
}
