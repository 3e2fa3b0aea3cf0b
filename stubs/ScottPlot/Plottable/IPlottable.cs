// Stand-in for ScottPlot 4's ScottPlot.Plottable.IPlottable: anything that Plot holds and can remove.
namespace ScottPlot.Plottable
{
    public interface IPlottable
    {
    }
}
