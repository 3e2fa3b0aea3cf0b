// Stand-in for ScottPlot 4's ScottPlot.MarkerShape: the shape drawn at scatter points and markers.
namespace ScottPlot
{
    public enum MarkerShape
    {
        filledCircle
    }
}
