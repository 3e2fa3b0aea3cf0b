// Stand-in for System.Windows.Forms.DataVisualization.Charting.ChartDashStyle: the dash pattern of a
// series' line.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum ChartDashStyle
    {
        Solid,
        Dash
    }
}
