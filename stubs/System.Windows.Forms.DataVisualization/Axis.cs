// Stand-in for System.Windows.Forms.DataVisualization.Charting.Axis: an axis' title, range and label
// interval. NaN (Minimum, Maximum) and 0 (Interval) mean "from the data".
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Axis
    {
        public string Title { get; set; } = "";

        public Font TitleFont { get; set; }

        public double Minimum { get; set; } = double.NaN;

        public double Maximum { get; set; } = double.NaN;

        public double Interval { get; set; }
    }
}
