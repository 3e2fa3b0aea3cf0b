using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Base of the short "how to" dialogs shown before the user first places an annotation, ROI,
    /// location or region: a message, a "Don't show this again" check box and OK. The caller
    /// stores GetDontShow() in the shared settings when the dialog returns OK.
    /// </summary>
    public class InfoMessageDlg : Form
    {
        private CheckBox _cbDontShow;

        protected InfoMessageDlg(string title, string message, bool touchUIMode = false)
        {
            float fontSize = touchUIMode ? 14f : 9f;
            this.Text = title;
            this.Font = new Font(this.Font.FontFamily, fontSize);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            FlowLayoutPanel pnl = new FlowLayoutPanel();
            pnl.FlowDirection = FlowDirection.TopDown;
            pnl.AutoSize = true;
            pnl.Padding = new Padding(10);
            Label lbl = new Label();
            lbl.Text = message;
            lbl.AutoSize = true;
            lbl.MaximumSize = new Size(touchUIMode ? 520 : 360, 0);
            _cbDontShow = new CheckBox();
            _cbDontShow.Text = "Don't show this again";
            _cbDontShow.AutoSize = true;
            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.AutoSize = true;
            pnl.Controls.Add(lbl);
            pnl.Controls.Add(_cbDontShow);
            pnl.Controls.Add(btnOk);
            this.Controls.Add(pnl);
            this.AcceptButton = btnOk;
        }

        public bool GetDontShow()
        {
            return _cbDontShow.Checked;
        }
    }
}
