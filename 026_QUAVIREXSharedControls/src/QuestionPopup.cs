using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Base of the small Yes/No questions asked when an editor closes with unsaved changes:
    /// the caller acts on DialogResult.Yes or DialogResult.No.
    /// </summary>
    public class QuestionPopup : Form
    {
        protected QuestionPopup(string title, string question, bool touchUIMode)
        {
            this.Text = title;
            this.Font = new Font(this.Font.FontFamily, touchUIMode ? 14f : 9f);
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
            lbl.Text = question;
            lbl.AutoSize = true;
            lbl.MaximumSize = new Size(touchUIMode ? 520 : 360, 0);
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            Button btnYes = new Button();
            btnYes.Text = "Yes";
            btnYes.DialogResult = DialogResult.Yes;
            Button btnNo = new Button();
            btnNo.Text = "No";
            btnNo.DialogResult = DialogResult.No;
            buttons.Controls.Add(btnYes);
            buttons.Controls.Add(btnNo);
            pnl.Controls.Add(lbl);
            pnl.Controls.Add(buttons);
            this.Controls.Add(pnl);
            this.AcceptButton = btnYes;
            this.CancelButton = btnNo;
        }
    }
}
