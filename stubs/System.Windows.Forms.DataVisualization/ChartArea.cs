// Stand-in for System.Windows.Forms.DataVisualization.Charting.ChartArea: the plot area with its X and
// Y axes.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public class ChartArea : ChartNamedElement
    {
        public Axis AxisX { get; } = new Axis();

        public Axis AxisY { get; } = new Axis();
    }
}
