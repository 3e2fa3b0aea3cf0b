// Stand-in for DevExpress.XtraEditors.Controls.ImageSlider: shows one of its Images fitted into the control, with
// arrow areas at the left and right edges (and the Left/Right keys) to move to the previous or next image, raising
// ImageChanged.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;

namespace DevExpress.XtraEditors.Controls
{
    public class ImageChangedEventArgs : EventArgs
    {
        internal ImageChangedEventArgs() { }
    }

    public class ImageSlider : Control, System.ComponentModel.ISupportInitialize
    {
        private const int ArrowWidth = 24;
        private int _index = -1;

        public ImageSlider()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Images = new ImageCollection(this);
        }

        /// <summary>The slider's images; adding the first one shows it.</summary>
        public ImageCollection Images { get; }

        public ImageLayoutMode LayoutMode { get; set; } = ImageLayoutMode.BestFit;

        public int CurrentImageIndex
        {
            get { return _index; }
            set { SetIndex(value); }
        }

        private Image CurrentImage { get { return _index >= 0 && _index < Images.Count ? Images[_index] : null; } }

        public event EventHandler<ImageChangedEventArgs> ImageChanged;

        private void SlideNext() { if (_index + 1 < Images.Count) SetIndex(_index + 1); }
        private void SlidePrev() { if (_index > 0) SetIndex(_index - 1); }

        private void SetIndex(int value)
        {
            if (Images.Count == 0) value = -1;
            else value = Math.Max(0, Math.Min(Images.Count - 1, value));
            if (value == _index) return;
            _index = value;
            Invalidate();
            ImageChanged?.Invoke(this, new ImageChangedEventArgs());
        }

        internal void OnImagesChanged()
        {
            if (_index >= Images.Count || (_index < 0 && Images.Count > 0)) SetIndex(Images.Count > 0 ? 0 : -1);
            else if (Images.Count == 0) SetIndex(-1);
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.X < ArrowWidth) SlidePrev();
            else if (e.X > Width - ArrowWidth) SlideNext();
        }

        protected override bool IsInputKey(Keys keyData) { return keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData); }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Left) SlidePrev();
            else if (e.KeyCode == Keys.Right) SlideNext();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            Image img = CurrentImage;
            if (img != null)
            {
                Rectangle area = new Rectangle(ArrowWidth, 0, Math.Max(1, Width - 2 * ArrowWidth), Height);
                g.DrawImage(img, Fit(img.Size, area));
            }
            using (var b = new SolidBrush(Color.FromArgb(_index > 0 ? 160 : 50, Color.Gray)))
                g.FillPolygon(b, new[] { new Point(6, Height / 2), new Point(ArrowWidth - 6, Height / 2 - 10), new Point(ArrowWidth - 6, Height / 2 + 10) });
            using (var b = new SolidBrush(Color.FromArgb(_index + 1 < Images.Count ? 160 : 50, Color.Gray)))
                g.FillPolygon(b, new[] { new Point(Width - 6, Height / 2), new Point(Width - ArrowWidth + 6, Height / 2 - 10), new Point(Width - ArrowWidth + 6, Height / 2 + 10) });
        }

        private Rectangle Fit(Size img, Rectangle area)
        {
            if (LayoutMode == ImageLayoutMode.Stretch) return area;
            double scale = Math.Min((double)area.Width / img.Width, (double)area.Height / img.Height);
            if (LayoutMode == ImageLayoutMode.MiddleCenter || (LayoutMode == ImageLayoutMode.ZoomInside && scale > 1)) scale = 1;
            int w = (int)(img.Width * scale), h = (int)(img.Height * scale);
            return new Rectangle(area.X + (area.Width - w) / 2, area.Y + (area.Height - h) / 2, w, h);
        }

        public void BeginInit() { }
        public void EndInit() { Invalidate(); }

        /// <summary>Images of a slider; each change updates the shown image.</summary>
        public class ImageCollection : List<Image>
        {
            private readonly ImageSlider _owner;
            internal ImageCollection(ImageSlider owner) { _owner = owner; }

            public new void Add(Image image) { base.Add(image); _owner.OnImagesChanged(); }
            public new void Clear() { base.Clear(); _owner.OnImagesChanged(); }
        }
    }
}
