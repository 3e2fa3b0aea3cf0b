// Stand-in for ScottPlot 4's ScottPlot.Plottable.ScatterPlot: X/Y points joined by a line in one colour,
// with optional circle markers, named in the legend; finds the point nearest a data coordinate.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ScottPlot.Plottable
{
    public class ScatterPlot : IPlottable, IRenderable
    {
        internal readonly double[] Xs;
        internal readonly double[] Ys;
        internal Color Color;
        internal float LineWidth;
        internal string Label;

        public float MarkerSize;

        internal ScatterPlot(double[] xs, double[] ys)
        {
            Xs = xs;
            Ys = ys;
        }

        /// <summary>The point at the least distance from (x, y), measured in data units.</summary>
        public (double x, double y, int index) GetPointNearest(double x, double y)
        {
            int nearest = 0;
            double nearestDistance = double.PositiveInfinity;
            for (int i = 0; i < Xs.Length; i++)
            {
                double dx = Xs[i] - x;
                double dy = Ys[i] - y;
                double distance = dx * dx + dy * dy;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = i;
                }
            }

            return (Xs[nearest], Ys[nearest], nearest);
        }

        (double xMin, double xMax, double yMin, double yMax)? IRenderable.GetLimits()
        {
            double xMin = double.PositiveInfinity, xMax = double.NegativeInfinity;
            double yMin = double.PositiveInfinity, yMax = double.NegativeInfinity;
            for (int i = 0; i < Xs.Length; i++)
            {
                if (double.IsNaN(Xs[i]) || double.IsInfinity(Xs[i]) || double.IsNaN(Ys[i]) || double.IsInfinity(Ys[i]))
                {
                    continue;
                }

                xMin = Math.Min(xMin, Xs[i]);
                xMax = Math.Max(xMax, Xs[i]);
                yMin = Math.Min(yMin, Ys[i]);
                yMax = Math.Max(yMax, Ys[i]);
            }

            if (xMin > xMax)
            {
                return null;
            }

            return (xMin, xMax, yMin, yMax);
        }

        void IRenderable.Render(Graphics g, PlotDimensions dims)
        {
            List<PointF> points = new List<PointF>(Xs.Length);
            for (int i = 0; i < Xs.Length; i++)
            {
                points.Add(new PointF(dims.GetPixelX(Xs[i]), dims.GetPixelY(Ys[i])));
            }

            if (LineWidth > 0 && points.Count > 1)
            {
                using (Pen pen = new Pen(Color, LineWidth))
                {
                    g.DrawLines(pen, points.ToArray());
                }
            }

            if (MarkerSize > 0)
            {
                using (Brush brush = new SolidBrush(Color))
                {
                    foreach (PointF p in points)
                    {
                        g.FillEllipse(brush, p.X - MarkerSize / 2, p.Y - MarkerSize / 2, MarkerSize, MarkerSize);
                    }
                }
            }
        }
    }
}
