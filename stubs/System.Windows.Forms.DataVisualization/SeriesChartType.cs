// Stand-in for System.Windows.Forms.DataVisualization.Charting.SeriesChartType: how a series is drawn
// (markers at its points, or a line through them).
namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType
    {
        Point,
        Line
    }
}
