// Stand-in for System.Windows.Forms.DataVisualization.Charting.Title: a line of text drawn centred
// above the plot area.
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Title : ChartNamedElement
    {
        public string Text { get; set; } = "";

        public Font Font { get; set; }
    }
}
