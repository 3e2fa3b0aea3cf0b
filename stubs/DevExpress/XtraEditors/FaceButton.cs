// Stand-in helper for the DevExpress editors' side buttons: a small flat Windows Forms control that paints its glyph
// text (or image) centred in a border and raises Click; used for EditorButtons and the SpinEdit up/down pair.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    internal sealed class FaceButton : Control
    {
        private bool _pressed;

        public FaceButton()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
        }

        public Image Image { get; set; }

        protected override void OnMouseDown(MouseEventArgs e) { _pressed = true; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { _pressed = false; Invalidate(); base.OnMouseUp(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle r = ClientRectangle;
            e.Graphics.Clear(_pressed ? SystemColors.ControlDark : SystemColors.Control);
            ControlPaint.DrawBorder(e.Graphics, r, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            if (Image != null)
                e.Graphics.DrawImage(Image, (r.Width - Image.Width) / 2, (r.Height - Image.Height) / 2, Image.Width, Image.Height);
            else
                TextRenderer.DrawText(e.Graphics, Text, Font, r, Enabled ? SystemColors.ControlText : SystemColors.GrayText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }
    }
}
