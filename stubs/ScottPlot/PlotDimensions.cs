// Part of the ScottPlot 4 stand-in (no public counterpart): the figure size, the data area in pixels and
// the axis limits of one render, converting between data coordinates and pixels.
using System.Drawing;

namespace ScottPlot
{
    internal class PlotDimensions
    {
        public SizeF Figure;
        public RectangleF DataArea;
        public double XMin, XMax, YMin, YMax;

        public float GetPixelX(double x)
        {
            return DataArea.Left + (float)((x - XMin) / (XMax - XMin) * DataArea.Width);
        }

        public float GetPixelY(double y)
        {
            return DataArea.Bottom - (float)((y - YMin) / (YMax - YMin) * DataArea.Height);
        }

        public double GetCoordinateX(float pixelX)
        {
            return XMin + (pixelX - DataArea.Left) / DataArea.Width * (XMax - XMin);
        }

        public double GetCoordinateY(float pixelY)
        {
            return YMin + (DataArea.Bottom - pixelY) / DataArea.Height * (YMax - YMin);
        }
    }
}
