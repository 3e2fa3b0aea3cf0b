// Stand-in for ScottPlot 4's ScottPlot.Plottable.Annotation: a boxed text placed in a corner of the
// data area, whatever the axis limits.
using System.Drawing;

namespace ScottPlot.Plottable
{
    public class Annotation : IPlottable, IRenderable
    {
        private const float Offset = 8;

        internal readonly string Label;
        internal readonly Alignment Alignment;

        internal Annotation(string label, Alignment alignment)
        {
            Label = label;
            Alignment = alignment;
        }

        (double xMin, double xMax, double yMin, double yMax)? IRenderable.GetLimits()
        {
            return null;
        }

        void IRenderable.Render(Graphics g, PlotDimensions dims)
        {
            using (Font font = new Font(FontFamily.GenericSansSerif, 9f))
            {
                SizeF size = g.MeasureString(Label, font);
                float x = Alignment == Alignment.UpperLeft ? dims.DataArea.Left + Offset : dims.DataArea.Right - Offset - size.Width - 6;
                RectangleF box = new RectangleF(x, dims.DataArea.Top + Offset, size.Width + 6, size.Height + 6);
                g.FillRectangle(Brushes.LightYellow, box);
                g.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
                g.DrawString(Label, font, Brushes.Black, box.X + 3, box.Y + 3);
            }
        }
    }
}
