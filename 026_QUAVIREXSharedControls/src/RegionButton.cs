using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// One colored segment of the ColorWheel: a button shaped by a region. The band region (the
    /// segment plus a one-degree margin) is the clickable shape; the inner button path is filled with
    /// the color while Active and drawn as an outline otherwise. Regions and paths are given in the
    /// parent's coordinates and moved onto the button's own location.
    /// </summary>
    public class RegionButton : Control
    {
        private int _index;
        private Color _color;
        private bool _active = true;
        private GraphicsPath _bndPath;
        private GraphicsPath _btnPath;

        public RegionButton(int index, Color color)
        {
            _index = index;
            _color = color;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
        }

        public int Index
        {
            get { return _index; }
        }

        public Color Color
        {
            get { return _color; }
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                Invalidate();
            }
        }

        public void SetRegions(Region bndRegion, GraphicsPath bndPath, Region btnRegion, GraphicsPath btnPath)
        {
            using (Matrix toLocal = new Matrix())
            {
                toLocal.Translate(-Left, -Top);
                _bndPath = (GraphicsPath)bndPath.Clone();
                _bndPath.Transform(toLocal);
                _btnPath = (GraphicsPath)btnPath.Clone();
                _btnPath.Transform(toLocal);
            }
            Region = new Region(_bndPath);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_btnPath == null)
                return;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            if (_active)
            {
                using (SolidBrush brush = new SolidBrush(_color))
                {
                    e.Graphics.FillPath(brush, _btnPath);
                }
            }
            using (Pen pen = new Pen(_color, 2))
            {
                e.Graphics.DrawPath(pen, _btnPath);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _bndPath?.Dispose();
                _btnPath?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
