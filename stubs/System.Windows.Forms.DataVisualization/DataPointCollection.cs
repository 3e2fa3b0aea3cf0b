// Stand-in for System.Windows.Forms.DataVisualization.Charting.DataPointCollection: the points of a
// series. A change redraws the chart that holds the series.
using System.Collections.ObjectModel;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class DataPointCollection : Collection<DataPoint>
    {
        internal Action Changed;

        /// <summary>Adds the point (xValue, yValue) and returns its index.</summary>
        public int AddXY(double xValue, double yValue)
        {
            Add(new DataPoint(xValue, new[] { yValue }));
            return Count - 1;
        }

        /// <summary>
        /// Adds a point with only Y value(s); like the chart, it is plotted at its position in the
        /// series (1, 2, ...).
        /// </summary>
        public DataPoint Add(params double[] y)
        {
            var point = new DataPoint(Count + 1, y);
            Add(point);
            return point;
        }

        protected override void InsertItem(int index, DataPoint item)
        {
            base.InsertItem(index, item);
            Changed?.Invoke();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            Changed?.Invoke();
        }
    }
}
