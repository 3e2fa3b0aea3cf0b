// Stand-in for System.Windows.Forms.DataVisualization.Charting.TitleCollection: the chart's titles,
// drawn one under the other above the plot area.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public class TitleCollection : ChartNamedElementCollection<Title>
    {
    }
}
