using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Asked when ThresholdEditor closes with changed thresholds: Yes keeps them, No restores them.
    /// </summary>
    public class ThresholdEditClosePopup : Form
    {
        public ThresholdEditClosePopup(bool touchUIMode)
        {
            Text = "Thresholds";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            if (touchUIMode)
            {
                Font = new Font(Font.FontFamily, 12F);
            }
            ClientSize = new Size(340, 110);

            Label lbl = new Label { Text = "Keep the changes made to the thresholds?", Location = new Point(12, 16), AutoSize = true };
            Button btnYes = new Button { Text = "Yes", DialogResult = DialogResult.Yes, Location = new Point(160, 70), AutoSize = true };
            Button btnNo = new Button { Text = "No", DialogResult = DialogResult.No, Location = new Point(248, 70), AutoSize = true };
            Controls.AddRange(new Control[] { lbl, btnYes, btnNo });
            AcceptButton = btnYes;
        }
    }
}
