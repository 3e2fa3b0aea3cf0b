// Stand-in for System.Windows.Forms.DataVisualization.Charting.Docking: the chart edge a legend is
// placed at (the bottom is the one used).
namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum Docking
    {
        Bottom
    }
}
