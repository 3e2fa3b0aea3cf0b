using System.Windows.Forms;

namespace ModalAnalysis
{
	/// <summary>
	/// Tells the user that the image thresholding was turned off for the acquisition (so that the
	/// saturation shows in the recorded samples) and that Collect Sample must be pressed again. Its
	/// check box asks not to show the message again, read through GetDontShow once it is closed.
	/// </summary>
	public class THoldOffPopup : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.CheckBox checkBoxDontShow;
		private System.Windows.Forms.Button buttonOK;

		public THoldOffPopup()
		{
			InitializeComponent();
		}

		public bool GetDontShow()
		{
			return checkBoxDontShow.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelMessage = new System.Windows.Forms.Label();
			this.checkBoxDontShow = new System.Windows.Forms.CheckBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.Location = new System.Drawing.Point(12, 12);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(314, 54);
			this.labelMessage.TabIndex = 0;
			this.labelMessage.Text = "Thresholding has been turned off so that saturation is visible in the acquired data.  Press Collect Sample again to acquire.";
			// 
			// checkBoxDontShow
			// 
			this.checkBoxDontShow.AutoSize = true;
			this.checkBoxDontShow.Location = new System.Drawing.Point(15, 78);
			this.checkBoxDontShow.Name = "checkBoxDontShow";
			this.checkBoxDontShow.Size = new System.Drawing.Size(140, 21);
			this.checkBoxDontShow.TabIndex = 1;
			this.checkBoxDontShow.Text = "Don't show this again";
			this.checkBoxDontShow.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			this.buttonOK.AutoSize = true;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(251, 74);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 27);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += (sender, e) => Close();
			// 
			// THoldOffPopup
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(338, 114);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.checkBoxDontShow);
			this.Controls.Add(this.buttonOK);
			this.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "THoldOffPopup";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Thresholding Off";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
