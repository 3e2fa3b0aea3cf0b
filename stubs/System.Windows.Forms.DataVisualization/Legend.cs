// Stand-in for System.Windows.Forms.DataVisualization.Charting.Legend: a box below the plot area with
// a swatch and the legend text of every series.
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Legend : ChartNamedElement
    {
        public Legend(string name)
        {
            Name = name;
        }

        public Docking Docking { get; set; } = Docking.Bottom;

        /// <summary>Where the box sits along the chart's edge: Near (left), Center or Far (right).</summary>
        public StringAlignment Alignment { get; set; } = StringAlignment.Near;

        public Color BackColor { get; set; } = Color.White;

        public Color BorderColor { get; set; } = Color.Empty;

        public int BorderWidth { get; set; } = 1;

        public bool Enabled { get; set; } = true;
    }
}
