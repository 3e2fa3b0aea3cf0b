// Stand-in for System.Windows.Forms.DataVisualization.Charting.ChartNamedElement: a chart element
// (area, series, legend, title) found in its collection by name.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public abstract class ChartNamedElement
    {
        public string Name { get; set; }
    }
}
