/*
 * Shows a shaker's input settings (sensitivity, trigger level, excitation file and user-defined
 * flag) in a dialog the user can only read and close with OK. The unit labels are rewritten at
 * construction to match the unit system passed in.
 */
using System.Windows.Forms;

namespace ModalAnalysis
{
	public class ShakerInfoDlg : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelExitationFile;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.TextBox textExitationFile;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Label labelTriggerLevel;
		private System.Windows.Forms.Label labelSensitivity;
		private System.Windows.Forms.CheckBox checkBoxUserDefined;
		private System.Windows.Forms.TextBox textTriggerLevel;
		private System.Windows.Forms.TextBox textSensitivity;

		/// <summary>
		/// Values are only displayed: every text box and the checkbox are disabled and read-only,
		/// so nothing is read back from the dialog.
		/// </summary>
		public ShakerInfoDlg(double sensitivity, double triggerLevel, string excitation, bool userDef, QUAVIREX.Common.enUnitSystem unitSystem)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// SI gives force in N and any other unit system gives lbf. The constructor overwrites
			// the designer's lbf label text, so SI shows, for example, "Sensitivity (mV/N)".
			var unitString = (unitSystem == QUAVIREX.Common.enUnitSystem.SI) ? "N" : "lbf";
			labelSensitivity.Text = "Sensitivity (mV/" + unitString + ")";
			textSensitivity.Text = string.Format("{0}", sensitivity);
			labelTriggerLevel.Text = "Trigger Level (" + unitString + ")";
			textTriggerLevel.Text = string.Format("{0}", triggerLevel);
			textExitationFile.Text = excitation;
			checkBoxUserDefined.Checked = userDef;
		}

		/// <summary>
		/// 	Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelExitationFile = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.textExitationFile = new System.Windows.Forms.TextBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.labelTriggerLevel = new System.Windows.Forms.Label();
            this.labelSensitivity = new System.Windows.Forms.Label();
            this.checkBoxUserDefined = new System.Windows.Forms.CheckBox();
            this.textTriggerLevel = new System.Windows.Forms.TextBox();
            this.textSensitivity = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labelExitationFile
            // 
            this.labelExitationFile.AutoSize = true;
            this.labelExitationFile.Location = new System.Drawing.Point(13, 70);
            this.labelExitationFile.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelExitationFile.Name = "labelExitationFile";
            this.labelExitationFile.Size = new System.Drawing.Size(83, 17);
            this.labelExitationFile.TabIndex = 61;
            this.labelExitationFile.Text = "Exitation File:";
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(224, 101);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 27);
            this.buttonOK.TabIndex = 70;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // textExitationFile
            // 
            this.textExitationFile.Enabled = false;
            this.textExitationFile.Location = new System.Drawing.Point(157, 66);
            this.textExitationFile.Margin = new System.Windows.Forms.Padding(4);
            this.textExitationFile.Name = "textExitationFile";
            this.textExitationFile.ReadOnly = true;
            this.textExitationFile.Size = new System.Drawing.Size(140, 25);
            this.textExitationFile.TabIndex = 72;
            // 
            // labelTriggerLevel
            // 
            this.labelTriggerLevel.AutoSize = true;
            this.labelTriggerLevel.Location = new System.Drawing.Point(13, 39);
            this.labelTriggerLevel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelTriggerLevel.Name = "labelTriggerLevel";
            this.labelTriggerLevel.Size = new System.Drawing.Size(113, 17);
            this.labelTriggerLevel.TabIndex = 74;
            this.labelTriggerLevel.Text = "Trigger Level (lbf):";
            // 
            // labelSensitivity
            // 
            this.labelSensitivity.AutoSize = true;
            this.labelSensitivity.Location = new System.Drawing.Point(13, 8);
            this.labelSensitivity.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSensitivity.Name = "labelSensitivity";
            this.labelSensitivity.Size = new System.Drawing.Size(118, 17);
            this.labelSensitivity.TabIndex = 75;
            this.labelSensitivity.Text = "Sensitivity (mV/lbf):";
            // 
            // checkBoxUserDefined
            // 
            this.checkBoxUserDefined.AutoSize = true;
            this.checkBoxUserDefined.Enabled = false;
            this.checkBoxUserDefined.Location = new System.Drawing.Point(39, 101);
            this.checkBoxUserDefined.Name = "checkBoxUserDefined";
            this.checkBoxUserDefined.Size = new System.Drawing.Size(103, 21);
            this.checkBoxUserDefined.TabIndex = 84;
            this.checkBoxUserDefined.Text = "User Defined";
            this.checkBoxUserDefined.UseVisualStyleBackColor = true;
            // 
            // textTriggerLevel
            // 
            this.textTriggerLevel.Enabled = false;
            this.textTriggerLevel.Location = new System.Drawing.Point(159, 35);
            this.textTriggerLevel.Margin = new System.Windows.Forms.Padding(4);
            this.textTriggerLevel.Name = "textTriggerLevel";
            this.textTriggerLevel.ReadOnly = true;
            this.textTriggerLevel.Size = new System.Drawing.Size(140, 25);
            this.textTriggerLevel.TabIndex = 85;
            // 
            // textSensitivity
            // 
            this.textSensitivity.Enabled = false;
            this.textSensitivity.Location = new System.Drawing.Point(159, 4);
            this.textSensitivity.Margin = new System.Windows.Forms.Padding(4);
            this.textSensitivity.Name = "textSensitivity";
            this.textSensitivity.ReadOnly = true;
            this.textSensitivity.Size = new System.Drawing.Size(140, 25);
            this.textSensitivity.TabIndex = 86;
            // 
            // ShakerInfoDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(323, 138);
            this.ControlBox = false;
            this.Controls.Add(this.textSensitivity);
            this.Controls.Add(this.textTriggerLevel);
            this.Controls.Add(this.checkBoxUserDefined);
            this.Controls.Add(this.labelTriggerLevel);
            this.Controls.Add(this.labelSensitivity);
            this.Controls.Add(this.textExitationFile);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelExitationFile);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShakerInfoDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Shaker Input Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
