// Stand-in for ScottPlot 4's ScottPlot.LineStyle: how a scatter plot's connecting line is drawn.
namespace ScottPlot
{
    public enum LineStyle
    {
        Solid
    }
}
