/*
 * Dialog for editing an accelerometer sensitivity. The caller fills it from a DaqChannel with
 * SetProperties, shows it, and after an OK result reads the value back with GetProperties. The
 * numeric entry box is built in the constructor rather than in InitializeComponent. It takes the
 * place and size of a placeholder panel, which is then removed. Closing with OK is refused while
 * the entered value is zero or negative.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using QUAVIREX.Modal.Calculations;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
	/// <summary>
	/// Summary description for AccelConfigDlg.
	/// </summary>
	public class AccelConfigDlg : System.Windows.Forms.Form
	{
		private QUAVIREX.Shared.Controls.FloatTextBox textBoxSensitivity;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelSensitivity;
		private System.Windows.Forms.Label labelSensitivity;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public AccelConfigDlg()
		{
			InitializeComponent();

			// The designer panel only supplies a position and size, and copying them here keeps
			// the box where the layout puts it.
			textBoxSensitivity = new QUAVIREX.Shared.Controls.FloatTextBox();

			textBoxSensitivity.Location = this.panelSensitivity.Location;
			textBoxSensitivity.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			textBoxSensitivity.Name = "textBoxSensitivity";
			textBoxSensitivity.Size = this.panelSensitivity.Size;
			textBoxSensitivity.TabIndex = 0;
			textBoxSensitivity.Text = "";
			textBoxSensitivity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			textBoxSensitivity.Visible = true;

			this.Controls.Add(textBoxSensitivity);
			// Removing the placeholder after adding the box leaves one control in that spot.
			// Because the box is in Controls, the form's own disposal covers it.
			this.Controls.Remove(this.panelSensitivity);
		}
		/// <summary>
		/// gets the initial properties to set the form
		/// </summary>
		/// <param name="daqChan"></param>
		public void SetProperties(DaqChannel daqChan)
		{
			// The unit is fixed to g here whatever the channel holds, and the label built from it
			// has no trailing colon, unlike the designer text.
			string units  = "g";
			this.labelSensitivity.Text = "Sensitivity (mV/" + units + ")";
			// Sensitivity passes through float precision in the box, and GetProperties widens the
			// box value back to double.
			this.textBoxSensitivity.Value = (float)daqChan.Sensitivity;
		}
		/// <summary>
		/// gets the properties from the form
		/// </summary>
		/// <param name="sensitivity"></param>
		public void GetProperties(out double sensitivity)
		{
			sensitivity = this.textBoxSensitivity.Value;
		}
		/// <summary>
		/// Runs when the dialog closes with OK. A zero or negative sensitivity then keeps the
		/// dialog open, with focus on the box; Cancel or closing the window dismisses it.
		/// </summary>
		private void AccelConfigDlg_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (this.DialogResult != DialogResult.OK)
				return;

			if (this.textBoxSensitivity.Value <= 0)
			{
				MessageBox.Show("Invalid sensitivity specified.");
				this.textBoxSensitivity.Focus();
				e.Cancel = true;
			}				
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.panelSensitivity = new System.Windows.Forms.Panel();
			this.labelSensitivity = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();

			// 
			// panelSensitivity
			// 
			this.panelSensitivity.Location = new System.Drawing.Point(192, 5);
			this.panelSensitivity.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.panelSensitivity.Name = "panelSensitivity";
			this.panelSensitivity.Size = new System.Drawing.Size(144, 23);
			this.panelSensitivity.TabIndex = 59;
			// 
			// labelSensitivity
			// 
			this.labelSensitivity.AutoSize = true;
			this.labelSensitivity.Location = new System.Drawing.Point(13, 9);
			this.labelSensitivity.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelSensitivity.Name = "labelSensitivity";
			this.labelSensitivity.Size = new System.Drawing.Size(111, 17);
			this.labelSensitivity.TabIndex = 58;
			this.labelSensitivity.Text = "Sensitivity (mV/g):";
			// 
			// buttonOK
			// 
			this.buttonOK.AutoSize = true;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(180, 39);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 27);
			this.buttonOK.TabIndex = 78;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.AutoSize = true;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(261, 39);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 27);
			this.buttonCancel.TabIndex = 77;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// AccelConfigDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(354, 79);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.panelSensitivity);
			this.Controls.Add(this.labelSensitivity);
			this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AccelConfigDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Accelerometer Configuration";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AccelConfigDlg_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
