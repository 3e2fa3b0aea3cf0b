using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// A plain line plot of one array at a fixed x step, drawn with GDI+: the base of
    /// WaveformPlotSimple and SpectrumPlotSimple. The y range is 0..max, or -max..max when
    /// symmetric; axes carry the extreme values and the labels.
    /// </summary>
    public abstract class SimplePlot : UserControl
    {
        private const int MARGIN_LEFT = 60;
        private const int MARGIN_BOTTOM = 36;
        private const int MARGIN = 10;

        private float[] _data;
        private double _xStep;
        private string _xLabel = string.Empty;
        private string _yLabel = string.Empty;
        private bool _symmetric;

        protected SimplePlot()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        protected void SetData(float[] data, double xStep, string xLabel, string yLabel, bool symmetric)
        {
            _data = data;
            _xStep = xStep;
            _xLabel = xLabel;
            _yLabel = yLabel;
            _symmetric = symmetric;
            Invalidate();
        }

        public void ClearData()
        {
            _data = null;
            Invalidate();
        }

        /// <summary>
        /// The plot as drawn at the control's size.
        /// </summary>
        public Bitmap GetBitmap()
        {
            Bitmap bmp = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(BackColor);
                Draw(g);
            }
            return bmp;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics);
        }

        private void Draw(Graphics g)
        {
            Rectangle area = new Rectangle(MARGIN_LEFT, MARGIN, Width - MARGIN_LEFT - MARGIN, Height - MARGIN - MARGIN_BOTTOM);
            if (area.Width <= 0 || area.Height <= 0)
            {
                return;
            }
            g.DrawRectangle(Pens.Gray, area);
            g.DrawString(_xLabel, Font, Brushes.Black, area.Left + area.Width / 2 - g.MeasureString(_xLabel, Font).Width / 2, area.Bottom + 16);
            g.DrawString(_yLabel, Font, Brushes.Black, 2, area.Top + area.Height / 2);
            if (_data == null || _data.Length < 2)
            {
                return;
            }

            float max = 0;
            foreach (float v in _data)
            {
                max = Math.Max(max, Math.Abs(v));
            }
            if (max == 0)
            {
                max = 1;
            }
            float yMin = _symmetric ? -max : 0;
            double xMax = _xStep * (_data.Length - 1);
            g.DrawString(max.ToString("G3"), Font, Brushes.Black, 2, area.Top);
            g.DrawString(yMin.ToString("G3"), Font, Brushes.Black, 2, area.Bottom - Font.Height);
            g.DrawString("0", Font, Brushes.Black, area.Left, area.Bottom + 2);
            g.DrawString(xMax.ToString("G4"), Font, Brushes.Black, area.Right - g.MeasureString(xMax.ToString("G4"), Font).Width, area.Bottom + 2);

            PointF[] pts = new PointF[_data.Length];
            for (int i = 0; i < _data.Length; i++)
            {
                pts[i] = new PointF(area.Left + (float)i * area.Width / (_data.Length - 1),
                                    area.Bottom - (_data[i] - yMin) / (max - yMin) * area.Height);
            }
            g.DrawLines(Pens.Blue, pts);
        }
    }
}
