/*
 * Shows a copy of a bitmap, zoomed to fit, in a 600 by 400 modal window with the given title.
 */
using System.Windows.Forms;
using System.Drawing;
using QUAVIREX.Segmentation;

namespace QUAVIREX.Shared.Controls
{
    public class ShowDebugBitmap
    {
        private Form _frm;
        private Bitmap _bmp;

        public ShowDebugBitmap(Bitmap bmp, string title = " ")
        {
            if (bmp == null)
            {
                return;
            }
            // Cloned, so the window keeps its own image separate from the caller's bitmap.
            _bmp = bmp.Clone() as Bitmap;

            _frm = new Form();
            _frm.Size = new Size(600, 400);

            PictureBox pb = new PictureBox();
            pb.SizeMode = PictureBoxSizeMode.Zoom;
            pb.Dock = DockStyle.Fill;

            _frm.Controls.Add(pb);
            pb.Image = _bmp;

            _frm.Text = title;
        }

        public void Show()
        {
            // A null bitmap creates no window, so nothing is shown; ShowDialog blocks until the
            // window closes.
            if (_bmp != null)
            {
                _frm.ShowDialog();
            }
        }


    }
}
