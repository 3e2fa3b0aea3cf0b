// Stand-in for System.Windows.Forms.DataVisualization.Charting.MarkerStyle: the marker drawn at a
// series' points.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum MarkerStyle
    {
        None,
        Circle
    }
}
