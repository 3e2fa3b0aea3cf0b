using System;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Shows the current frame and lets the user drag a rectangle around the target (for example
    /// a ruler or a marker of known size). On OK, RoiRectangle holds the rectangle in image
    /// pixels; the caller searches the image for that target.
    /// </summary>
    public class TargetFindDlg : Form
    {
        private QUAVIREX_log _logger;
        private Bitmap _image;
        private PictureBox _pbx;
        private Point _dragStart;
        private bool _dragging = false;
        private Rectangle _roiImage = Rectangle.Empty;

        public TargetFindDlg(QUAVIREX_log logger, Bitmap image, AppSettingsShared appSettings, bool touchUIMode = false)
        {
            _logger = logger;
            _image = image;
            this.Text = "Select the target";
            this.Font = new Font(this.Font.FontFamily, touchUIMode ? 14f : 9f);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            this.Size = new Size(800, 640);

            _pbx = new PictureBox();
            _pbx.Dock = DockStyle.Fill;
            _pbx.SizeMode = PictureBoxSizeMode.Zoom;
            _pbx.Image = image;
            _pbx.MouseDown += _pbx_MouseDown;
            _pbx.MouseMove += _pbx_MouseMove;
            _pbx.MouseUp += (s, e) => _dragging = false;
            _pbx.Paint += _pbx_Paint;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.AutoSize = true;
            Button btnCancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button btnOk = new Button() { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOk);
            this.Controls.Add(_pbx);
            this.Controls.Add(buttons);
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
        }

        /// <summary> The rectangle the user dragged, in image pixels (empty if none). </summary>
        public Rectangle RoiRectangle
        {
            get { return _roiImage; }
            set { _roiImage = value; _pbx.Invalidate(); }
        }

        /// <summary> Scale and offset of the zoomed image inside the picture box. </summary>
        private void GetImageLayout(out float scale, out PointF offset)
        {
            scale = Math.Min((float)_pbx.ClientSize.Width / _image.Width, (float)_pbx.ClientSize.Height / _image.Height);
            offset = new PointF((_pbx.ClientSize.Width - _image.Width * scale) / 2, (_pbx.ClientSize.Height - _image.Height * scale) / 2);
        }

        private Point ToImage(Point p)
        {
            float scale; PointF offset;
            GetImageLayout(out scale, out offset);
            int x = (int)Math.Round((p.X - offset.X) / scale);
            int y = (int)Math.Round((p.Y - offset.Y) / scale);
            return new Point(Math.Max(0, Math.Min(_image.Width, x)), Math.Max(0, Math.Min(_image.Height, y)));
        }

        private void _pbx_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            _dragging = true;
            _dragStart = ToImage(e.Location);
            RoiRectangle = Rectangle.Empty;
        }

        private void _pbx_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_dragging)
                return;
            Point p = ToImage(e.Location);
            RoiRectangle = Rectangle.FromLTRB(Math.Min(p.X, _dragStart.X), Math.Min(p.Y, _dragStart.Y), Math.Max(p.X, _dragStart.X), Math.Max(p.Y, _dragStart.Y));
        }

        private void _pbx_Paint(object sender, PaintEventArgs e)
        {
            if (_roiImage.IsEmpty)
                return;
            float scale; PointF offset;
            GetImageLayout(out scale, out offset);
            using (Pen pen = new Pen(Color.Yellow, 2))
                e.Graphics.DrawRectangle(pen, offset.X + _roiImage.X * scale, offset.Y + _roiImage.Y * scale, _roiImage.Width * scale, _roiImage.Height * scale);
        }
    }
}
