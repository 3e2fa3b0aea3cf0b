using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Asks for a recording's new name (without folder); OK only with a valid file name.
    /// </summary>
    public class RenameRecording : Form
    {
        private TextBox _textName;
        private Button _btnOK;

        public RenameRecording(string oldName, bool touchUIMode)
        {
            Text = "Rename Recording";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            if (touchUIMode)
            {
                Font = new Font(Font.FontFamily, 12F);
            }
            ClientSize = new Size(380, 100);

            _textName = new TextBox { Text = oldName, Location = new Point(12, 16), Width = 356 };
            _btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(212, 60), AutoSize = true };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, 60), AutoSize = true };
            _textName.TextChanged += (s, e) => _btnOK.Enabled = GetNewName().Length > 0 && GetNewName().IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
            Controls.AddRange(new Control[] { _textName, _btnOK, btnCancel });
            AcceptButton = _btnOK;
            CancelButton = btnCancel;
        }

        public string GetNewName()
        {
            return _textName.Text.Trim();
        }
    }
}
