/*
 * A TextBox for whole numbers. Typed characters other than digits, a leading minus sign,
 * backspace, Ctrl+C and Ctrl+V are blocked. Pasted text must parse as an Int32 before the paste
 * runs. Value reads the text back as an int, giving 0 when it cannot.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public class Int32TextBox : TextBox
    {
        private int maximum;
        public int Maximum
        {
            get { return this.maximum; }
            set { this.maximum = value; }
        }

        private int minimum;
        public int Minimum
        {
            get { return this.minimum; }
            set { this.minimum = value; }
        }

        private bool allowNegative;
        public bool AllowNegative
        {
            get { return allowNegative; }
            set { allowNegative = value; }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            // The culture's NegativeSign string is compared with the typed character. It passes
            // only when AllowNegative is set and the caret is at position 0. Setting e.Handled in
            // the last branch keeps the character out of the text.
            System.Globalization.NumberFormatInfo numberFormatInfo = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
            string keyInput = e.KeyChar.ToString();

            if (Char.IsDigit(keyInput, 0))
            {
                // Digits are OK
            }
            else if (this.SelectionStart == 0 && keyInput.Equals(numberFormatInfo.NegativeSign) && allowNegative)
            {
                // negative sign is ok but only at begining
            }
            else if ((e.KeyChar == 22 || e.KeyChar == 3) && ((Control.ModifierKeys & Keys.Control) == Keys.Control))
            {
                // paste and copy are ok
            }
            else if (e.KeyChar == 8)
            {
                // backspace ok
            }
            else
            {
                // Stop the character from being entered into the control since it is illegal.
                e.Handled = true;
            }
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_PASTE = 0x302;
            // Returning without calling base.WndProc drops the paste. Only the clipboard text is
            // checked, not the text it would produce. "-12" at position 0 with AllowNegative
            // passes, while "12a", an empty clipboard or "99999999999" (TryParse fails past Int32)
            // are dropped. A '+' is allowed only with the caret at 0.
            if (m.Msg == WM_PASTE)
            {
                string text = Clipboard.GetText();
                if (String.IsNullOrEmpty(text))
                    return;
                if (text.IndexOf('+') >= 0)
                {
                    if (this.SelectionStart != 0)
                        return;
                }

                int value1;
                if (!Int32.TryParse(text, out value1))
                    return;
                if (value1 < 0)
                {
                    if (!allowNegative || this.SelectionStart != 0)
                        return;
                }
            }

            base.WndProc(ref m);
        }

        public int Value
        {
            get
            {
                if (this.Text.Length > 0)
                {
                    try
                    {
                        // Convert.ToInt32 parses with the current culture. A lone "-" or a typed
                        // number past Int32.MaxValue throws, and the catch turns that into 0, as
                        // for an empty box.
                        return Convert.ToInt32(this.Text);
                    }
                    catch
                    {
                        return 0;
                    }
                }
                else
                    return 0;
            }
            set
            {
                this.Text = value.ToString();
            }
        }
    }
}
