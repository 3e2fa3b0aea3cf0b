using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// The frames of the "working" spinner shown by the processing dialogs: an arc drawn at eight
    /// successive angles, shown one after the other.
    /// </summary>
    public static class UpdatingSpinner
    {
        private const int FRAME_COUNT = 8;
        private const int FRAME_SIZE = 96;
        private static Bitmap[] _bitmaps;

        public static Bitmap[] UpdatingSpinnerBitmaps
        {
            get
            {
                if (_bitmaps == null)
                {
                    Bitmap[] bitmaps = new Bitmap[FRAME_COUNT];
                    for (int i = 0; i < FRAME_COUNT; i++)
                    {
                        bitmaps[i] = new Bitmap(FRAME_SIZE, FRAME_SIZE);
                        using (Graphics g = Graphics.FromImage(bitmaps[i]))
                        using (Pen pen = new Pen(Color.SteelBlue, 8))
                        {
                            g.SmoothingMode = SmoothingMode.AntiAlias;
                            g.DrawArc(pen, 12, 12, FRAME_SIZE - 24, FRAME_SIZE - 24, i * 360f / FRAME_COUNT, 270);
                        }
                    }
                    _bitmaps = bitmaps;
                }
                return _bitmaps;
            }
        }
    }
}
