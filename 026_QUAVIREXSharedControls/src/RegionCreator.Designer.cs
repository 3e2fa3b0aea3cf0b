using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
	partial class RegionCreator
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
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegionCreator));
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelDefaultSense = new System.Windows.Forms.Label();
			this.comboBoxDefaultSense = new System.Windows.Forms.ComboBox();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonDeleteAll = new System.Windows.Forms.Button();
			this.radioButtonShape = new System.Windows.Forms.RadioButton();
			this.radioButtonObjects = new System.Windows.Forms.RadioButton();
			this.buttonChooseObjects = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(290, 134);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(91, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "Finished";
			this.buttonOK.UseVisualStyleBackColor = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// labelDefaultSense
			// 
			this.labelDefaultSense.AutoSize = true;
			this.labelDefaultSense.Location = new System.Drawing.Point(15, 19);
			this.labelDefaultSense.Name = "labelDefaultSense";
			this.labelDefaultSense.Size = new System.Drawing.Size(151, 13);
			this.labelDefaultSense.TabIndex = 9;
			this.labelDefaultSense.Text = "Default Amplification Behavior:";
			this.labelDefaultSense.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// comboBoxDefaultSense
			// 
			this.comboBoxDefaultSense.FormattingEnabled = true;
			this.comboBoxDefaultSense.Location = new System.Drawing.Point(290, 16);
			this.comboBoxDefaultSense.Margin = new System.Windows.Forms.Padding(2);
			this.comboBoxDefaultSense.Name = "comboBoxDefaultSense";
			this.comboBoxDefaultSense.Size = new System.Drawing.Size(92, 21);
			this.comboBoxDefaultSense.TabIndex = 10;
			this.comboBoxDefaultSense.SelectedIndexChanged += new System.EventHandler(this.comboBoxDefaultSense_SelectedIndexChanged);
			this.comboBoxDefaultSense.KeyDown += new System.Windows.Forms.KeyEventHandler(this.combo_KeyDown);
			this.comboBoxDefaultSense.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.combo_KeyPress);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Location = new System.Drawing.Point(15, 134);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(91, 23);
			this.buttonDelete.TabIndex = 11;
			this.buttonDelete.Text = "Delete Selected";
			this.buttonDelete.UseVisualStyleBackColor = false;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonDeleteAll
			// 
			this.buttonDeleteAll.Location = new System.Drawing.Point(150, 134);
			this.buttonDeleteAll.Name = "buttonDeleteAll";
			this.buttonDeleteAll.Size = new System.Drawing.Size(91, 23);
			this.buttonDeleteAll.TabIndex = 12;
			this.buttonDeleteAll.Text = "Delete All";
			this.buttonDeleteAll.UseVisualStyleBackColor = false;
			this.buttonDeleteAll.Click += new System.EventHandler(this.buttonDeleteAll_Click);
			// 
			// radioButtonShape
			// 
			this.radioButtonShape.Checked = true;
			this.radioButtonShape.Location = new System.Drawing.Point(18, 93);
			this.radioButtonShape.Name = "radioButtonShape";
			this.radioButtonShape.Size = new System.Drawing.Size(173, 17);
			this.radioButtonShape.TabIndex = 13;
			this.radioButtonShape.TabStop = true;
			this.radioButtonShape.Text = "Select Shape to ??? Amplify:";
			this.radioButtonShape.CheckedChanged += new System.EventHandler(this.checkBoxShape_CheckedChanged);
			// 
			// radioButtonObjects
			// 
			this.radioButtonObjects.Location = new System.Drawing.Point(18, 52);
			this.radioButtonObjects.Name = "radioButtonObjects";
			this.radioButtonObjects.Size = new System.Drawing.Size(173, 17);
			this.radioButtonObjects.TabIndex = 14;
			this.radioButtonObjects.Text = "Select Object to ??? Amplify:";
			this.radioButtonObjects.CheckedChanged += new System.EventHandler(this.checkBoxObjects_CheckedChanged);
			// 
			// buttonChooseObjects
			// 
			this.buttonChooseObjects.Enabled = false;
			this.buttonChooseObjects.Location = new System.Drawing.Point(207, 49);
			this.buttonChooseObjects.Name = "buttonChooseObjects";
			this.buttonChooseObjects.Size = new System.Drawing.Size(34, 23);
			this.buttonChooseObjects.TabIndex = 15;
			this.buttonChooseObjects.Text = "...";
			this.buttonChooseObjects.UseVisualStyleBackColor = false;
			this.buttonChooseObjects.Click += new System.EventHandler(this.buttonChooseObjects_Click);
			// 
			// RegionCreator
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(393, 169);
			this.Controls.Add(this.buttonChooseObjects);
			this.Controls.Add(this.radioButtonObjects);
			this.Controls.Add(this.radioButtonShape);
			this.Controls.Add(this.buttonDeleteAll);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.comboBoxDefaultSense);
			this.Controls.Add(this.labelDefaultSense);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "RegionCreator";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Amplification Region Editor";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RegionCreator_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RegionCreator_FormClosed);
			this.Load += new System.EventHandler(this.RegionCreator_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}


		private void InitializeComponentTouchUI()
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegionCreator));
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelDefaultSense = new System.Windows.Forms.Label();
			this.comboBoxDefaultSense = new System.Windows.Forms.ComboBox();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonDeleteAll = new System.Windows.Forms.Button();
			this.radioButtonShape = new System.Windows.Forms.RadioButton();
			this.radioButtonObjects = new System.Windows.Forms.RadioButton();
			this.buttonChooseObjects = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.buttonOK.Location = new System.Drawing.Point(373, 176);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(150, 50);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "Finished";
			this.buttonOK.UseVisualStyleBackColor = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// labelDefaultSense
			// 
			this.labelDefaultSense.AutoSize = true;
			this.labelDefaultSense.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelDefaultSense.Location = new System.Drawing.Point(10, 19);
			this.labelDefaultSense.Name = "labelDefaultSense";
			this.labelDefaultSense.Size = new System.Drawing.Size(273, 25);
			this.labelDefaultSense.TabIndex = 9;
			this.labelDefaultSense.Text = "Default Amplification Behavior:";
			this.labelDefaultSense.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// comboBoxDefaultSense
			// 
			this.comboBoxDefaultSense.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.comboBoxDefaultSense.FormattingEnabled = true;
			this.comboBoxDefaultSense.Location = new System.Drawing.Point(293, 16);
			this.comboBoxDefaultSense.Margin = new System.Windows.Forms.Padding(2);
			this.comboBoxDefaultSense.Name = "comboBoxDefaultSense";
			this.comboBoxDefaultSense.Size = new System.Drawing.Size(230, 33);
			this.comboBoxDefaultSense.TabIndex = 10;
			this.comboBoxDefaultSense.SelectedIndexChanged += new System.EventHandler(this.comboBoxDefaultSense_SelectedIndexChanged);
			this.comboBoxDefaultSense.KeyDown += new System.Windows.Forms.KeyEventHandler(this.combo_KeyDown);
			this.comboBoxDefaultSense.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.combo_KeyPress);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.buttonDelete.Location = new System.Drawing.Point(15, 176);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(150, 50);
			this.buttonDelete.TabIndex = 11;
			this.buttonDelete.Text = "Delete Selected";
			this.buttonDelete.UseVisualStyleBackColor = false;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonDeleteAll
			// 
			this.buttonDeleteAll.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.buttonDeleteAll.Location = new System.Drawing.Point(191, 176);
			this.buttonDeleteAll.Name = "buttonDeleteAll";
			this.buttonDeleteAll.Size = new System.Drawing.Size(150, 50);
			this.buttonDeleteAll.TabIndex = 12;
			this.buttonDeleteAll.Text = "Delete All";
			this.buttonDeleteAll.UseVisualStyleBackColor = false;
			this.buttonDeleteAll.Click += new System.EventHandler(this.buttonDeleteAll_Click);
			// 
			// radioButtonShape
			// 
			this.radioButtonShape.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.radioButtonShape.Location = new System.Drawing.Point(12, 124);
			this.radioButtonShape.Name = "radioButtonShape";
			this.radioButtonShape.Size = new System.Drawing.Size(280, 29);
			this.radioButtonShape.TabIndex = 13;
			this.radioButtonShape.Text = "Select Shape to ??? Amplify:";
			this.radioButtonShape.CheckedChanged += new System.EventHandler(this.checkBoxShape_CheckedChanged);
			// 
			// radioButtonObjects
			// 
			this.radioButtonObjects.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.radioButtonObjects.Location = new System.Drawing.Point(12, 73);
			this.radioButtonObjects.Name = "radioButtonObjects";
			this.radioButtonObjects.Size = new System.Drawing.Size(280, 29);
			this.radioButtonObjects.TabIndex = 13;
			this.radioButtonObjects.Text = "Select Objects to ??? Amplify:";
			this.radioButtonObjects.CheckedChanged += new System.EventHandler(this.checkBoxObjects_CheckedChanged);
			// 
			// buttonChooseObjects
			// 
			this.buttonChooseObjects.Enabled = false;
			this.buttonChooseObjects.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.buttonChooseObjects.Location = new System.Drawing.Point(347, 66);
			this.buttonChooseObjects.Name = "buttonChooseObjects";
			this.buttonChooseObjects.Size = new System.Drawing.Size(57, 42);
			this.buttonChooseObjects.TabIndex = 15;
			this.buttonChooseObjects.Text = "...";
			this.buttonChooseObjects.UseVisualStyleBackColor = false;
			this.buttonChooseObjects.Click += new System.EventHandler(this.buttonChooseObjects_Click);
			// 
			// RegionCreator
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(534, 238);
			this.Controls.Add(this.radioButtonShape);
			this.Controls.Add(this.radioButtonObjects);
			this.Controls.Add(this.buttonDeleteAll);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.comboBoxDefaultSense);
			this.Controls.Add(this.labelDefaultSense);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonChooseObjects);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "RegionCreator";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Amplification Region Editor";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RegionCreator_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RegionCreator_FormClosed);
			this.Load += new System.EventHandler(this.RegionCreator_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
