// Stand-in for System.Windows.Forms.DataVisualization.Charting.DataPoint: one point of a series, its X
// value and Y value(s).
namespace System.Windows.Forms.DataVisualization.Charting
{
    public class DataPoint
    {
        public DataPoint(double xValue, double[] yValues)
        {
            XValue = xValue;
            YValues = yValues;
        }

        public double XValue { get; set; }

        public double[] YValues { get; set; }
    }
}
