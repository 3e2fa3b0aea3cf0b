using System.Drawing;
using System.Windows.Forms;

namespace ModalAnalysis
{
	/// <summary>
	/// A borderless note shown over a pane (placed by the caller through Location) until the pane
	/// hides it: one line of text, Message.
	/// </summary>
	public class SimplePopup : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelMessage;

		public SimplePopup()
		{
			labelMessage = new System.Windows.Forms.Label
			{
				Name = "labelMessage",
				Dock = DockStyle.Fill,
				TextAlign = ContentAlignment.MiddleCenter,
				Font = new Font("Segoe UI", 12F, FontStyle.Bold)
			};
			Controls.Add(labelMessage);
			BackColor = Color.LightYellow;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Size = new Size(300, 60);
		}

		public string Message
		{
			get { return labelMessage.Text; }
			set { labelMessage.Text = value; }
		}
	}
}
