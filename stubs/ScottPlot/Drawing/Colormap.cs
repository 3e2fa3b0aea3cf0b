// Stand-in for ScottPlot 4's ScottPlot.Drawing.Colormap built from a colour table: maps a fraction
// 0..1 onto the table, first colour at 0 and last at 1.
using System;
using System.Drawing;

namespace ScottPlot.Drawing
{
    public class Colormap
    {
        private readonly Color[] _colors;

        public Colormap(Color[] colors)
        {
            _colors = colors;
        }

        internal Color GetColor(double fraction)
        {
            int index = (int)Math.Round(Math.Max(0, Math.Min(1, fraction)) * (_colors.Length - 1));
            return _colors[index];
        }
    }
}
