using System;
using System.Drawing;
using System.Windows.Forms;

namespace RecordingViewer
{
	/// <summary>
	/// Shows one original frame beside its flicker-corrected copy. Next closes with OK (the caller
	/// shows the following pair), Cancel ends the review.
	/// </summary>
	public class FlickerCompare : Form
	{
		private PictureBox pictureBoxOriginal;
		private PictureBox pictureBoxCorrected;
		private Label labelOriginal;
		private Label labelCorrected;
		private Button buttonNext;
		private Button buttonCancel;

		public FlickerCompare()
		{
			InitializeComponent();
		}

		public void SetImages(Bitmap original, Bitmap corrected)
		{
			pictureBoxOriginal.Image = original;
			pictureBoxCorrected.Image = corrected;
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			pictureBoxOriginal = new PictureBox();
			pictureBoxCorrected = new PictureBox();
			labelOriginal = new Label();
			labelCorrected = new Label();
			buttonNext = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			// 
			// labelOriginal
			// 
			labelOriginal.AutoSize = true;
			labelOriginal.Location = new Point(12, 9);
			labelOriginal.Text = "Original";
			// 
			// labelCorrected
			// 
			labelCorrected.AutoSize = true;
			labelCorrected.Location = new Point(418, 9);
			labelCorrected.Text = "Flicker Removed";
			// 
			// pictureBoxOriginal
			// 
			pictureBoxOriginal.Location = new Point(12, 28);
			pictureBoxOriginal.Size = new Size(400, 300);
			pictureBoxOriginal.SizeMode = PictureBoxSizeMode.Zoom;
			// 
			// pictureBoxCorrected
			// 
			pictureBoxCorrected.Location = new Point(418, 28);
			pictureBoxCorrected.Size = new Size(400, 300);
			pictureBoxCorrected.SizeMode = PictureBoxSizeMode.Zoom;
			// 
			// buttonNext
			// 
			buttonNext.DialogResult = DialogResult.OK;
			buttonNext.Location = new Point(662, 338);
			buttonNext.Size = new Size(75, 23);
			buttonNext.Text = "Next";
			// 
			// buttonCancel
			// 
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(743, 338);
			buttonCancel.Size = new Size(75, 23);
			buttonCancel.Text = "Cancel";
			// 
			// FlickerCompare
			// 
			AcceptButton = buttonNext;
			CancelButton = buttonCancel;
			ClientSize = new Size(830, 373);
			Controls.Add(labelOriginal);
			Controls.Add(labelCorrected);
			Controls.Add(pictureBoxOriginal);
			Controls.Add(pictureBoxCorrected);
			Controls.Add(buttonNext);
			Controls.Add(buttonCancel);
			Name = "FlickerCompare";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Flicker Compare";
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
