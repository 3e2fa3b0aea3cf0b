// Stand-in for System.Windows.Forms.DataVisualization.Charting.ChartNamedElementCollection: the chart's
// list of areas, series, legends or titles, indexed by position or by name. A change redraws the chart.
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement
    {
        internal Action Changed;

        public T this[string name] => this.First(e => e.Name == name);

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Changed?.Invoke();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Changed?.Invoke();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            Changed?.Invoke();
        }
    }
}
