using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Warns before stabilizing a filtered recording (stabilizing true) or filtering a stabilized
    /// one (false): the result should be stabilized first and filtered afterwards. OK goes on.
    /// </summary>
    public class StabFiltWarningDlg : Form
    {
        public StabFiltWarningDlg(bool stabilizing, bool touchUIMode)
        {
            Text = stabilizing ? "Stabilize Filtered Recording" : "Filter Stabilized Recording";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            if (touchUIMode)
            {
                Font = new Font(Font.FontFamily, 12F);
            }
            ClientSize = new Size(400, 130);

            string message = stabilizing
                ? "This recording has been filtered. Stabilization works best on the unfiltered recording, filtered afterwards."
                : "This recording has been stabilized. Filtering it keeps the stabilization.";
            Label lbl = new Label { Text = message + "\n\nDo you wish to continue?", Location = new Point(12, 12), Size = new Size(376, 70) };
            Button btnOK = new Button { Text = "Continue", DialogResult = DialogResult.OK, Location = new Point(232, 92), AutoSize = true };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(313, 92), AutoSize = true };
            Controls.AddRange(new Control[] { lbl, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }
    }
}
