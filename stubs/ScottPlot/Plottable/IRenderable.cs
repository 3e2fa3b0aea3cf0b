// Part of the ScottPlot 4 stand-in (no public counterpart): how Plot asks a plottable for the data range
// it covers (for the automatic axis limits) and has it draw itself.
using System.Drawing;

namespace ScottPlot.Plottable
{
    internal interface IRenderable
    {
        /// <summary>The data range covered, or null when the plottable is not placed in data coordinates.</summary>
        (double xMin, double xMax, double yMin, double yMax)? GetLimits();

        void Render(Graphics g, PlotDimensions dims);
    }
}
