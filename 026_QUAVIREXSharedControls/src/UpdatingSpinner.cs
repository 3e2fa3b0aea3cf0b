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
        private static Bitmap[] _bitmaps24;

        public static Bitmap[] UpdatingSpinnerBitmaps
        {
            get
            {
                if (_bitmaps == null)
                {
                    _bitmaps = Draw(FRAME_SIZE);
                }
                return _bitmaps;
            }
        }

        /// <summary>
        /// The same spinner at 24 pixels, for the small busy marks beside a pane's prompts.
        /// </summary>
        public static Bitmap[] Spinner24Bitmaps
        {
            get
            {
                if (_bitmaps24 == null)
                {
                    _bitmaps24 = Draw(24);
                }
                return _bitmaps24;
            }
        }

        private static Bitmap[] Draw(int size)
        {
            Bitmap[] bitmaps = new Bitmap[FRAME_COUNT];
            for (int i = 0; i < FRAME_COUNT; i++)
            {
                bitmaps[i] = new Bitmap(size, size);
                using (Graphics g = Graphics.FromImage(bitmaps[i]))
                using (Pen pen = new Pen(Color.SteelBlue, size / 12f))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.DrawArc(pen, size / 8f, size / 8f, size * 3 / 4f, size * 3 / 4f, i * 360f / FRAME_COUNT, 270);
                }
            }
            return bitmaps;
        }
    }
}
