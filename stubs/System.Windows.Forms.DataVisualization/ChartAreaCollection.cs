// Stand-in for System.Windows.Forms.DataVisualization.Charting.ChartAreaCollection: the chart's plot
// areas (the chart draws the first).
namespace System.Windows.Forms.DataVisualization.Charting
{
    public class ChartAreaCollection : ChartNamedElementCollection<ChartArea>
    {
    }
}
