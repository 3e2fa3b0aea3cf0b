/*
 * Asks the user for a new name in a modal dialog. The constructor picks a touch or standard
 * layout, puts the configured job keyword in place of the placeholder in the title and label, and
 * prefills the text box. When the dialog closes with OK, FormClosing rejects an empty name or one
 * with invalid file-name characters and keeps the dialog open. GetNewName then returns the
 * accepted text.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Hierarchy;

namespace QUAVIREX.Shared.Controls
{
	public class NewJobDlg : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textNewName;

        /// <summary>
        /// Touch mode also sets DevExpress WindowsFormsSettings. These are process-wide, so they
        /// change other DevExpress controls too, and this dialog never resets them.
        /// </summary>
        public NewJobDlg(string filename, AppSettingsShared appSettingsShared, bool touchUIMode = false)
        {
            if (touchUIMode)
            { 
                this.InitializeComponentTouchUI();
               DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
               DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;
            }
            else
                this.InitializeComponent();

            // Must follow the InitializeComponent call, because it edits the texts that call sets.
            // If the placeholder is absent, Replace leaves the text unchanged.
            this.Text = this.Text.Replace(AppSettingsShared.DEFAULT_COLLECTION_TEXT, appSettingsShared.JobKeyword);
            this.labelName.Text = this.labelName.Text.Replace(AppSettingsShared.DEFAULT_COLLECTION_TEXT, appSettingsShared.JobKeyword);
             
            this.textNewName.Text = filename;
		}

        public string GetNewName()
        {
            return this.textNewName.Text;
        }

        /// <summary>
        /// Wired to FormClosing by both layout methods. An Application.Exit close is let through
        /// unchecked. Only an OK result is validated, so Cancel always closes.
        /// </summary>
        private void RenameRecording_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return;

	        if ( DialogResult == DialogResult.OK )
			{
				string name = textNewName.Text;
                // Both checks run in sequence. An empty name finds no invalid characters, so it
                // shows only the first message. A name like "run:1" fails the second check on ':'.
                // A name of only spaces passes both.
                if (name.Length == 0)
                {
                    MessageBox.Show("Filename cannot be empty", "Empty Filename", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Setting Cancel keeps the dialog open so the user can correct the name.
                    e.Cancel = true;
                }
                if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    MessageBox.Show("Invalid characters in filename", "Invalid Characters", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                }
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Standard layout: the same four controls, at the default font and compact size.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelName = new System.Windows.Forms.Label();
			this.textNewName = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(139, 77);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = false;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(228, 77);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// labelName
			// 
			this.labelName.AutoSize = true;
			this.labelName.Location = new System.Drawing.Point(12, 31);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(93, 13);
			this.labelName.TabIndex = 7;
			this.labelName.Text = "Name for new COLLECTION:";
			// 
			// textNewName
			// 
			this.textNewName.Location = new System.Drawing.Point(139, 28);
			this.textNewName.Name = "textNewName";
			this.textNewName.Size = new System.Drawing.Size(164, 20);
			this.textNewName.TabIndex = 0;
			// 
			// NewJobDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(322, 110);
			this.Controls.Add(this.textNewName);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewJobDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Create COLLECTION";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RenameRecording_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Touch layout with 14.25 pt Segoe UI and larger controls. It must create the same four
        /// fields and wire the same FormClosing handler, because the constructor and validation
        /// rely on them.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelName = new System.Windows.Forms.Label();
            this.textNewName = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.buttonOK.Location = new System.Drawing.Point(318, 100);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(149, 50);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.buttonCancel.Location = new System.Drawing.Point(473, 100);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(149, 50);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.labelName.Location = new System.Drawing.Point(12, 34);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(248, 25);
            this.labelName.TabIndex = 7;
            this.labelName.Text = "Name for new COLLECTION:";
            // 
            // textNewName
            // 
            this.textNewName.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.textNewName.Location = new System.Drawing.Point(266, 31);
            this.textNewName.Name = "textNewName";
            this.textNewName.Size = new System.Drawing.Size(356, 33);
            this.textNewName.TabIndex = 0;
            // 
            // NewJobDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(634, 161);
            this.Controls.Add(this.textNewName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewJobDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create COLLECTION";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RenameRecording_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
