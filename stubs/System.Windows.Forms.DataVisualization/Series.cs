// Stand-in for System.Windows.Forms.DataVisualization.Charting.Series: a named list of points and how
// the chart draws them (markers or a line, colour, width, dashes, legend text).
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Series : ChartNamedElement
    {
        public DataPointCollection Points { get; } = new DataPointCollection();

        public SeriesChartType ChartType { get; set; } = SeriesChartType.Line;

        /// <summary>Empty: the chart picks a colour by the series' position.</summary>
        public Color Color { get; set; } = Color.Empty;

        public int MarkerSize { get; set; } = 5;

        public MarkerStyle MarkerStyle { get; set; } = MarkerStyle.None;

        public int BorderWidth { get; set; } = 1;

        public ChartDashStyle BorderDashStyle { get; set; } = ChartDashStyle.Solid;

        /// <summary>Empty: the legend shows the series' name.</summary>
        public string LegendText { get; set; } = "";
    }
}
