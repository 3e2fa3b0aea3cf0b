// Stand-in for ScottPlot 4's ScottPlot.Plottable.MarkerPlot: one marker drawn at a data coordinate.
using System.Drawing;

namespace ScottPlot.Plottable
{
    public class MarkerPlot : IPlottable, IRenderable
    {
        public double X;
        internal double Y;
        public Color Color = Color.Black;
        public float MarkerSize = 5;
        public MarkerShape MarkerShape = MarkerShape.filledCircle;

        internal MarkerPlot(double x, double y)
        {
            X = x;
            Y = y;
        }

        (double xMin, double xMax, double yMin, double yMax)? IRenderable.GetLimits()
        {
            return (X, X, Y, Y);
        }

        void IRenderable.Render(Graphics g, PlotDimensions dims)
        {
            float px = dims.GetPixelX(X);
            float py = dims.GetPixelY(Y);
            using (Brush brush = new SolidBrush(Color))
            {
                g.FillEllipse(brush, px - MarkerSize / 2, py - MarkerSize / 2, MarkerSize, MarkerSize);
            }
        }
    }
}
