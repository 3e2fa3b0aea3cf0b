// Stand-in for ScottPlot 4's ScottPlot.Plottable.Colorbar: a vertical bar of a colour map drawn in the
// space right of the data area (bottom = start of the map, top = end), with ticks at fractions 0..1,
// their labels, and a title turned on its side in a strip of LabelMargin pixels at the right edge.
using System;
using System.Collections.Generic;
using System.Drawing;
using ScottPlot.Drawing;

namespace ScottPlot.Plottable
{
    public class Colorbar : IPlottable, IRenderable
    {
        private const float TickLength = 3;

        private readonly Colormap _colormap;
        private readonly int _barWidth;
        private readonly List<(double fraction, string label)> _ticks = new List<(double fraction, string label)>();
        private bool _automaticTicks = true;

        public string Label;
        public float LabelMargin;

        internal Colorbar(Colormap colormap, int barWidth)
        {
            _colormap = colormap;
            _barWidth = barWidth;
        }

        public void AddTick(double fraction, string label)
        {
            _ticks.Add((fraction, label));
        }

        /// <summary>With automatic ticks on and none added, the bar is marked at 0, 0.25, 0.5, 0.75 and 1.</summary>
        public void AutomaticTicks(bool enable)
        {
            _automaticTicks = enable;
        }

        public void ClearTicks()
        {
            _ticks.Clear();
        }

        (double xMin, double xMax, double yMin, double yMax)? IRenderable.GetLimits()
        {
            return null;
        }

        void IRenderable.Render(Graphics g, PlotDimensions dims)
        {
            List<(double fraction, string label)> ticks = new List<(double fraction, string label)>(_ticks);
            if (_automaticTicks && ticks.Count == 0)
            {
                for (int i = 0; i <= 4; i++)
                {
                    ticks.Add((i / 4.0, (i / 4.0).ToString()));
                }
            }

            using (Font font = new Font(FontFamily.GenericSansSerif, 8f))
            {
                float maxTickWidth = 0;
                foreach (var tick in ticks)
                {
                    maxTickWidth = Math.Max(maxTickWidth, g.MeasureString(tick.label, font).Width);
                }

                // The bar takes at most its width, and leaves room for the tick labels and the title strip.
                float room = dims.Figure.Width - dims.DataArea.Right;
                float labelStrip = string.IsNullOrEmpty(Label) ? 0 : LabelMargin;
                float barWidth = Math.Max(4, Math.Min(_barWidth, room - labelStrip - maxTickWidth - TickLength - 1));
                RectangleF bar = new RectangleF(dims.DataArea.Right, dims.DataArea.Top, barWidth, dims.DataArea.Height);

                for (int row = 0; row < (int)bar.Height; row++)
                {
                    double fraction = bar.Height > 1 ? row / (bar.Height - 1) : 0;
                    using (Brush brush = new SolidBrush(_colormap.GetColor(fraction)))
                    {
                        g.FillRectangle(brush, bar.Left, bar.Bottom - row - 1, bar.Width, 1);
                    }
                }
                g.DrawRectangle(Pens.Black, bar.X, bar.Y, bar.Width, bar.Height);

                foreach (var tick in ticks)
                {
                    float y = bar.Bottom - (float)(tick.fraction * bar.Height);
                    g.DrawLine(Pens.Black, bar.Right, y, bar.Right + TickLength, y);
                    SizeF size = g.MeasureString(tick.label, font);
                    g.DrawString(tick.label, font, Brushes.Black, bar.Right + TickLength + 1, y - size.Height / 2);
                }

                if (!string.IsNullOrEmpty(Label))
                {
                    var state = g.Save();
                    g.TranslateTransform(dims.Figure.Width - labelStrip / 2, bar.Top + bar.Height / 2);
                    g.RotateTransform(-90);
                    using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    {
                        g.DrawString(Label, font, Brushes.Black, 0, 0, format);
                    }
                    g.Restore(state);
                }
            }
        }
    }
}
