using System;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
	/// <summary>
	/// Edits one measurement location's name and distance, for the narrow location list that has
	/// no text boxes of its own. OK applies the changes to the location and records them with the
	/// MeasLocChangeManager (a new distance means its optical data is computed again); an empty
	/// name is refused and the popup stays open.
	/// </summary>
	public class MeasLocEditorPopup : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panelIcon;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.Label labelDistance;
		private FloatTextBox textBoxDistance;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		private QUAVIREX_log _logger;
		private MeasurementLocationStruct _measLoc;

		public MeasLocEditorPopup(QUAVIREX_log logger)
		{
			_logger = logger;
			InitializeComponent();
		}

		public void LoadMeasLoc(MeasurementLocationStruct measLoc, Image icon)
		{
			_measLoc = measLoc;
			panelIcon.BackgroundImage = icon;
			textBoxName.Text = measLoc.Name;
			textBoxDistance.Value = (float)measLoc.Distance;
		}

		private void MeasLocEditorPopup_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult != DialogResult.OK || _measLoc == null)
			{
				return;
			}

			string name = textBoxName.Text.Trim();
			if (name.Length == 0)
			{
				MessageBox.Show(this, "Please enter a name for the measurement location.", "Measurement Location");
				e.Cancel = true;
				textBoxName.Focus();
				return;
			}

			if (name != _measLoc.Name)
			{
				_measLoc.Name = name;
				MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(_measLoc, enMeasLocChangeType.Name));
			}
			if (textBoxDistance.Value != (float)_measLoc.Distance)
			{
				_measLoc.Distance = textBoxDistance.Value;
				MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(_measLoc, enMeasLocChangeType.Distance));
			}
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
			this.panelIcon = new System.Windows.Forms.Panel();
			this.labelName = new System.Windows.Forms.Label();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.labelDistance = new System.Windows.Forms.Label();
			this.textBoxDistance = new FloatTextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// panelIcon
			// 
			this.panelIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.panelIcon.Location = new System.Drawing.Point(12, 12);
			this.panelIcon.Name = "panelIcon";
			this.panelIcon.Size = new System.Drawing.Size(20, 20);
			this.panelIcon.TabIndex = 0;
			// 
			// labelName
			// 
			this.labelName.AutoSize = true;
			this.labelName.Location = new System.Drawing.Point(40, 14);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(45, 17);
			this.labelName.TabIndex = 1;
			this.labelName.Text = "Name:";
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point(110, 10);
			this.textBoxName.MaxLength = ModalProjectStruct.MAX_MLOC_NAME_LEN;
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(160, 25);
			this.textBoxName.TabIndex = 2;
			// 
			// labelDistance
			// 
			this.labelDistance.AutoSize = true;
			this.labelDistance.Location = new System.Drawing.Point(40, 45);
			this.labelDistance.Name = "labelDistance";
			this.labelDistance.Size = new System.Drawing.Size(62, 17);
			this.labelDistance.TabIndex = 3;
			this.labelDistance.Text = "Distance:";
			// 
			// textBoxDistance
			// 
			this.textBoxDistance.Location = new System.Drawing.Point(110, 41);
			this.textBoxDistance.Name = "textBoxDistance";
			this.textBoxDistance.Size = new System.Drawing.Size(80, 25);
			this.textBoxDistance.TabIndex = 4;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(114, 78);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 27);
			this.buttonOK.TabIndex = 5;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += (sender, e) => Close();
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(195, 78);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 27);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += (sender, e) => Close();
			// 
			// MeasLocEditorPopup
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(284, 116);
			this.Controls.Add(this.panelIcon);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.labelDistance);
			this.Controls.Add(this.textBoxDistance);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MeasLocEditorPopup";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Measurement Location";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MeasLocEditorPopup_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
