namespace LogicControlLibrary
{
    using System.Drawing;
    using System.Windows.Forms;

    public class FlatCombo : ComboBox
    {
        // Private variable BorderColor
        private Color borderColor = Color.LightGray;
        // Width of button inside combo
        private int buttonWidth = SystemInformation.HorizontalScrollBarArrowWidth;
        // Constant for WndProc
        private const int WM_PAINT = 0xf;

        /// <summary>
        /// Handles WndProc
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The base painting must run first, so the border and divider drawn below sit on top
            // of it instead of being painted over.
            base.WndProc(ref m);

            // Do extra painting for border when dropdown style
            if (m.Msg == WM_PAINT && this.DropDownStyle != ComboBoxStyle.Simple)
            {
                // Get graphics object
                using (Graphics g = Graphics.FromHwnd(Handle))
                {
                    // Create Pen object
                    using (Pen p = new Pen(BorderColor))
                    {
                        g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
                        int extra = (FlatStyle == FlatStyle.Popup) ? 1 : 0;
                        // The divider marks the left edge of the drop-down button. Popup style
                        // moves it one pixel further left to line up with that style's button.
                        g.DrawLine(p, Width - buttonWidth - extra, 0, Width - buttonWidth - extra, Height);
                    };
                }
            }
        }

        /// <summary>
        /// BorderColor property
        /// </summary> 
        public Color BorderColor
        {
            get { return borderColor; }
            // Setting the colour invalidates the control, so the next WM_PAINT redraws the border
            // in the new colour.
            set
            {
                borderColor = value;
                // Cause the control to repaint itself
                Invalidate();
            }
        }
    }
}
