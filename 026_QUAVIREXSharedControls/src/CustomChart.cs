/*
 * Wraps a DevExpress chart so that arrow keys, alone or with Ctrl or Shift, count as input for the
 * control. Arrow and Ctrl+C presses are forwarded to the two delegates given to SetKeyHandlers.
 * Until that call both delegates are null, and keys go only to the base handling.
 */
using DevExpress.XtraCharts;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public class CustomChart : ChartControl
    {
        private KeyDelegate _acd;
        private KeyDelegate _cpd;

        public void SetKeyHandlers(KeyDelegate acd, KeyDelegate cpd)
        {
            _acd = acd;
            _cpd = cpd;
        }

        /// <summary>
        /// Returning true makes these keys ordinary input, so they raise OnKeyDown here instead of
        /// moving focus as dialog keys.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Right:
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Control | Keys.Down:
                case Keys.Control | Keys.Up:
                case Keys.Control | Keys.Left:
                case Keys.Control | Keys.Right:
                case Keys.Shift | Keys.Down:
                case Keys.Shift | Keys.Up:
                case Keys.Shift | Keys.Left:
                case Keys.Shift | Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if ((e.KeyCode == Keys.Left) || (e.KeyCode == Keys.Right) || (e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Down))
            {
                // Arrows are forwarded unless Ctrl is held without Shift. Ctrl+Left gives !(true)
                // and is dropped, while Shift+Left and Ctrl+Shift+Left are passed on.
                if (!(!e.Shift && e.Control) && _acd != null)
                    _acd(e.KeyCode, e.Modifiers);
            }
            else if (e.KeyCode == Keys.C && e.Control && _cpd != null)
            {
                _cpd(e.KeyCode, e.Modifiers);
            }
        }
    }
}
