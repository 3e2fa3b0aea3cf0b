// Stand-in for System.Windows.Forms.DataVisualization.Charting.LegendCollection: the chart's legends.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public class LegendCollection : ChartNamedElementCollection<Legend>
    {
    }
}
