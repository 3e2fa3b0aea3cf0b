using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// A warning with a "Don't show this again" box; GetDontShow tells whether it was ticked.
    /// </summary>
    public class WarnWithDontShowDlg : Form
    {
        private CheckBox _checkDontShow;

        public WarnWithDontShowDlg(string message, string caption)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(380, 150);

            Label lbl = new Label { Text = message, Location = new Point(12, 12), Size = new Size(356, 70) };
            _checkDontShow = new CheckBox { Text = "Don't show this again", Location = new Point(12, 90), AutoSize = true };
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(293, 116) };
            Controls.AddRange(new Control[] { lbl, _checkDontShow, btnOK });
            AcceptButton = btnOK;
        }

        public bool GetDontShow()
        {
            return _checkDontShow.Checked;
        }
    }
}
