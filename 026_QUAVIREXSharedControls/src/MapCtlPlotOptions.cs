using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Plot options of the map preference controls' spectrum: single or harmonic cursors, and how
    /// many harmonic cursors (2 to 50).
    /// </summary>
    public class MapCtlPlotOptions : Form
    {
        private CheckBox _checkHarmonic;
        private NumericUpDown _numHarmonics;

        public MapCtlPlotOptions()
        {
            Text = "Plot Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(260, 110);

            _checkHarmonic = new CheckBox { Text = "Harmonic cursors", Location = new Point(12, 12), AutoSize = true };
            Label lblCount = new Label { Text = "Number of cursors", Location = new Point(12, 44), AutoSize = true };
            _numHarmonics = new NumericUpDown { Minimum = 2, Maximum = 50, Location = new Point(150, 40), Width = 60 };
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(92, 76) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(174, 76) };
            _checkHarmonic.CheckedChanged += (s, e) => _numHarmonics.Enabled = _checkHarmonic.Checked;
            Controls.AddRange(new Control[] { _checkHarmonic, lblCount, _numHarmonics, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        public void SetPreferences(bool harmCursors, int numHarmCursors)
        {
            _checkHarmonic.Checked = harmCursors;
            _numHarmonics.Value = numHarmCursors;
            _numHarmonics.Enabled = harmCursors;
        }

        public void GetPreferences(out bool harmCursors, out int numHarmCursors)
        {
            harmCursors = _checkHarmonic.Checked;
            numHarmCursors = (int)_numHarmonics.Value;
        }
    }
}
