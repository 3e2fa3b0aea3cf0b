// Stand-in for System.Windows.Forms.DataVisualization.Charting.SeriesCollection: the chart's data
// series. A series added here redraws the chart whenever its points change.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public class SeriesCollection : ChartNamedElementCollection<Series>
    {
        /// <summary>Adds a new, empty series of that name and returns it.</summary>
        public Series Add(string name)
        {
            var series = new Series { Name = name };
            Add(series);
            return series;
        }

        protected override void InsertItem(int index, Series item)
        {
            item.Points.Changed = () => Changed?.Invoke();
            base.InsertItem(index, item);
        }
    }
}
