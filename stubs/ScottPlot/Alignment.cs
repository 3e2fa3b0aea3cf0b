// Stand-in for ScottPlot 4's ScottPlot.Alignment: the corners of the data area where the legend
// and annotations are placed.
namespace ScottPlot
{
    public enum Alignment
    {
        UpperLeft,
        UpperRight
    }
}
