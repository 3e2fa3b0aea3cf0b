using System.Windows.Forms;

namespace ModalAnalysis
{
	/// <summary>
	/// Asked when acquisition is ended before all averages are collected: keep the samples taken
	/// (Satisfied), delete them and collect again (Restart), or delete them and go back to the
	/// configuration (Reconfig). The choice is read through EndAcquisitionMode after OK.
	/// </summary>
	public class EndAcquisitionDlg : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label labelOptions;
		private System.Windows.Forms.ComboBox comboBoxOptions;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public EndAcquisitionDlg()
		{
			InitializeComponent();

			// Combo index 0 maps to enum value 1, so the item order follows the enum from Satisfied.
			comboBoxOptions.SelectedIndex = 0;
		}

		public enEndAcquisitionMode EndAcquisitionMode => (enEndAcquisitionMode)(comboBoxOptions.SelectedIndex + 1);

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
			this.labelOptions = new System.Windows.Forms.Label();
			this.comboBoxOptions = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelOptions
			// 
			this.labelOptions.AutoSize = true;
			this.labelOptions.Location = new System.Drawing.Point(12, 9);
			this.labelOptions.Name = "labelOptions";
			this.labelOptions.Size = new System.Drawing.Size(300, 17);
			this.labelOptions.TabIndex = 85;
			this.labelOptions.Text = "Not all averages have been collected.  Please select an option:";
			// 
			// comboBoxOptions
			// 
			this.comboBoxOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxOptions.FormattingEnabled = true;
			this.comboBoxOptions.Items.AddRange(new object[] {
			"Keep the collected samples and end acquisition",
			"Delete the collected samples and restart collection",
			"Delete the collected samples and return to configuration"});
			this.comboBoxOptions.Location = new System.Drawing.Point(13, 34);
			this.comboBoxOptions.Margin = new System.Windows.Forms.Padding(4);
			this.comboBoxOptions.Name = "comboBoxOptions";
			this.comboBoxOptions.Size = new System.Drawing.Size(372, 25);
			this.comboBoxOptions.TabIndex = 84;
			// 
			// buttonOK
			// 
			this.buttonOK.AutoSize = true;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(224, 74);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 27);
			this.buttonOK.TabIndex = 80;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.AutoSize = true;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(305, 74);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 27);
			this.buttonCancel.TabIndex = 79;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// EndAcquisitionDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(398, 114);
			this.Controls.Add(this.labelOptions);
			this.Controls.Add(this.comboBoxOptions);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EndAcquisitionDlg";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "End Acquisition";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
