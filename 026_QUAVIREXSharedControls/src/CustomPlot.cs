/*
 * Extends the QuavirexPlotXY plot so that arrow keys and Ctrl+arrows count as input keys. Ctrl+C
 * and Ctrl+R are forwarded to the two delegates set through SetKeyHandlers.
 */
using System.Xml.Serialization;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using ScottPlot;

namespace QUAVIREX.Shared.Controls
{
    public class CustomPlot : QuavirexPlotXY
    {
        private KeyDelegate _cpd;
        private KeyDelegate _ctr;

        public void SetKeyHandlers(KeyDelegate cpd, KeyDelegate ctr)
        {
            _cpd = cpd;
            _ctr = ctr;
        }

        /// <summary>
        /// Unlike the chart wrapper, Shift+arrow combinations are left to the base class to
        /// classify.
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
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // base.OnKeyDown has already run for every key. Only Ctrl+C and Ctrl+R are forwarded
            // here, and the null-conditional call skips a handler that was never set.
            switch(e.KeyCode)
            {
                case Keys.C:
                    if (e.Control)
                        _cpd?.Invoke(e.KeyCode, e.Modifiers);
                    break;

                case Keys.R:
                    if (e.Control)
                        _ctr?.Invoke(e.KeyCode, e.Modifiers);
                    break;
            }
        }
    }
}
