using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Asked when a recording with alarmed segmented objects is loaded: Yes evaluates the alarms
    /// and shows the alarm overlay, No does not, Cancel asks again next time. With "Don't ask
    /// again" ticked the caller stores the answer as the automatic choice.
    /// </summary>
    public class AlarmEvalInfoDlg : Form
    {
        private CheckBox _cbDontShow;

        public AlarmEvalInfoDlg()
        {
            this.Text = "Alarm evaluation";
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
            lbl.Text = "This recording has objects with alarm limits. Evaluate the alarms and show the alarm overlay?";
            lbl.AutoSize = true;
            lbl.MaximumSize = new Size(360, 0);
            _cbDontShow = new CheckBox() { Text = "Don't ask again", AutoSize = true };
            FlowLayoutPanel buttons = new FlowLayoutPanel() { AutoSize = true };
            buttons.Controls.Add(new Button() { Text = "Yes", DialogResult = DialogResult.Yes });
            buttons.Controls.Add(new Button() { Text = "No", DialogResult = DialogResult.No });
            Button btnCancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(btnCancel);
            pnl.Controls.Add(lbl);
            pnl.Controls.Add(_cbDontShow);
            pnl.Controls.Add(buttons);
            this.Controls.Add(pnl);
            this.CancelButton = btnCancel;
        }

        public bool GetDontShow()
        {
            return _cbDontShow.Checked;
        }
    }
}
