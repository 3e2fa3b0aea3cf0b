/*
 * Read-only dialog that shows a sensitivity value with a unit label chosen from the unit system: N
 * for metric, lbf otherwise. The constructor does all the work. The text box is disabled and
 * read-only, and the control box is hidden, which leaves the OK button as the visible way to close
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
	/// <summary>
	/// Summary description for AccelInfoDlg.
	/// </summary>
	public class AccelInfoDlg : System.Windows.Forms.Form
	{
		private QUAVIREX.Shared.Controls.FloatTextBox textBoxSensitivity;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelSensitivity;
		private System.Windows.Forms.Button buttonOK;
        private TextBox textSensitivity;

		public AccelInfoDlg(double sensitivity, enUnitSystem unitSystem)
		{
			InitializeComponent();

            string units = (unitSystem == enUnitSystem.Metric) ? "N" : "lbf";
			this.labelSensitivity.Text = "Sensitivity (mV/" + units + ")";
			// Formatting with {0} uses the current culture, so the decimal separator follows the
			// user's locale.
			this.textSensitivity.Text = String.Format("{0}", sensitivity);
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
			this.labelSensitivity = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.textSensitivity = new System.Windows.Forms.TextBox();
			this.SuspendLayout();

			// 
			// labelSensitivity
			// 
			this.labelSensitivity.AutoSize = true;
			this.labelSensitivity.Location = new System.Drawing.Point(13, 13);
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
			this.buttonOK.Location = new System.Drawing.Point(217, 41);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 27);
			this.buttonOK.TabIndex = 78;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// textSensitivity
			// 
			this.textSensitivity.Enabled = false;
			this.textSensitivity.Location = new System.Drawing.Point(152, 9);
			this.textSensitivity.Margin = new System.Windows.Forms.Padding(4);
			this.textSensitivity.Name = "textSensitivity";
			this.textSensitivity.ReadOnly = true;
			this.textSensitivity.Size = new System.Drawing.Size(140, 25);
			this.textSensitivity.TabIndex = 89;
			// 
			// AccelInfoDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(314, 79);
			this.ControlBox = false;
			this.Controls.Add(this.textSensitivity);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelSensitivity);
			this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AccelInfoDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Accelerometer Configuration";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
