namespace QUAVIREX.Shared.Controls
{
	partial class RoiOptionsDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoiOptionsDialog));
			this.chkShowDispName = new System.Windows.Forms.CheckBox();
			this.btnFont = new System.Windows.Forms.Button();
			this.btnHidden = new System.Windows.Forms.Button();
			this.gbNameScheme = new System.Windows.Forms.GroupBox();
			this.rbLetter = new System.Windows.Forms.RadioButton();
			this.rbNumber = new System.Windows.Forms.RadioButton();
			this.txtFontValue = new System.Windows.Forms.TextBox();
			this.txtPrefix = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.gbFont = new System.Windows.Forms.GroupBox();
			this.gbNameScheme.SuspendLayout();
			this.gbFont.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkShowDispName
			// 
			resources.ApplyResources(this.chkShowDispName, "chkShowDispName");
			this.chkShowDispName.Name = "chkShowDispName";
			this.chkShowDispName.UseVisualStyleBackColor = true;
			// 
			// btnFont
			// 
			resources.ApplyResources(this.btnFont, "btnFont");
			this.btnFont.Name = "btnFont";
			this.btnFont.Click += new System.EventHandler(this.btnFont_Click);
			// 
			// btnHidden
			// 
			this.btnHidden.BackColor = System.Drawing.Color.Transparent;
			this.btnHidden.ForeColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.btnHidden, "btnHidden");
			this.btnHidden.Name = "btnHidden";
			this.btnHidden.UseVisualStyleBackColor = false;
			// 
			// gbNameScheme
			// 
			this.gbNameScheme.Controls.Add(this.rbLetter);
			this.gbNameScheme.Controls.Add(this.rbNumber);
			resources.ApplyResources(this.gbNameScheme, "gbNameScheme");
			this.gbNameScheme.Name = "gbNameScheme";
			this.gbNameScheme.TabStop = false;
			// 
			// rbLetter
			// 
			resources.ApplyResources(this.rbLetter, "rbLetter");
			this.rbLetter.Name = "rbLetter";
			this.rbLetter.TabStop = true;
			this.rbLetter.UseVisualStyleBackColor = true;
			// 
			// rbNumber
			// 
			resources.ApplyResources(this.rbNumber, "rbNumber");
			this.rbNumber.Name = "rbNumber";
			this.rbNumber.TabStop = true;
			this.rbNumber.UseVisualStyleBackColor = true;
			// 
			// txtFontValue
			// 
			this.txtFontValue.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.txtFontValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.txtFontValue, "txtFontValue");
			this.txtFontValue.Name = "txtFontValue";
			this.txtFontValue.ReadOnly = true;
			// 
			// txtPrefix
			// 
			resources.ApplyResources(this.txtPrefix, "txtPrefix");
			this.txtPrefix.Name = "txtPrefix";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnOk, "btnOk");
			this.btnOk.Name = "btnOk";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// gbFont
			// 
			this.gbFont.Controls.Add(this.txtFontValue);
			this.gbFont.Controls.Add(this.btnFont);
			resources.ApplyResources(this.gbFont, "gbFont");
			this.gbFont.Name = "gbFont";
			this.gbFont.TabStop = false;
			// 
			// RoiOptionsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.Controls.Add(this.gbFont);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPrefix);
			this.Controls.Add(this.gbNameScheme);
			this.Controls.Add(this.chkShowDispName);
			this.Controls.Add(this.btnHidden);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RoiOptionsDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RoiOptionsDialog_FormClosing);
			this.Load += new System.EventHandler(this.RoiOptionsDialog_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RoiOptionsDialog_KeyDown);
			this.gbNameScheme.ResumeLayout(false);
			this.gbNameScheme.PerformLayout();
			this.gbFont.ResumeLayout(false);
			this.gbFont.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button btnFont;
		private System.Windows.Forms.Button btnHidden;
		private System.Windows.Forms.TextBox txtFontValue;
		private System.Windows.Forms.GroupBox gbNameScheme;
		private System.Windows.Forms.RadioButton rbLetter;
		private System.Windows.Forms.RadioButton rbNumber;
		private System.Windows.Forms.CheckBox chkShowDispName;
		private System.Windows.Forms.TextBox txtPrefix;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox gbFont;
	}
}
