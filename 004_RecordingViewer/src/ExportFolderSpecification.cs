using System;
using System.Windows.Forms;

namespace RecordingViewer
{
    /// <summary>
    /// Asks for the folder to export and whether its MP4 files (instead of its recordings) are
    /// exported.
    /// </summary>
    public class ExportFolderSpecification : Form
    {
        public ExportFolderSpecification()
        {
            InitializeComponent();
        }

        public bool GetMP4Export()
        {
            return (checkBoxMP4.Checked);
        }

        public string GetFolderName()
        {
            return (textBoxFolder.Text);
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                if (fbd.ShowDialog(this) == DialogResult.OK)
                {
                    textBoxFolder.Text = fbd.SelectedPath;
                }
            }
        }

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            buttonOK = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            buttonBrowse = new System.Windows.Forms.Button();
            textBoxFolder = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            checkBoxMP4 = new System.Windows.Forms.CheckBox();
            SuspendLayout();
            // 
            // buttonOK
            // 
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point(150, 84);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(231, 84);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 22);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(39, 13);
            label1.TabIndex = 2;
            label1.Text = "Folder:";
            // 
            // textBoxFolder
            // 
            textBoxFolder.Location = new System.Drawing.Point(57, 19);
            textBoxFolder.Name = "textBoxFolder";
            textBoxFolder.Size = new System.Drawing.Size(287, 20);
            textBoxFolder.TabIndex = 3;
            // 
            // buttonBrowse
            // 
            buttonBrowse.Location = new System.Drawing.Point(350, 17);
            buttonBrowse.Name = "buttonBrowse";
            buttonBrowse.Size = new System.Drawing.Size(30, 23);
            buttonBrowse.TabIndex = 4;
            buttonBrowse.Text = "...";
            buttonBrowse.UseVisualStyleBackColor = true;
            buttonBrowse.Click += buttonBrowse_Click;
            // 
            // checkBoxMP4
            // 
            checkBoxMP4.AutoSize = true;
            checkBoxMP4.Location = new System.Drawing.Point(57, 52);
            checkBoxMP4.Name = "checkBoxMP4";
            checkBoxMP4.Size = new System.Drawing.Size(110, 17);
            checkBoxMP4.TabIndex = 5;
            checkBoxMP4.Text = "Export MP4 Files";
            checkBoxMP4.UseVisualStyleBackColor = true;
            // 
            // ExportFolderSpecification
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(392, 120);
            Controls.Add(checkBoxMP4);
            Controls.Add(buttonBrowse);
            Controls.Add(textBoxFolder);
            Controls.Add(label1);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Name = "ExportFolderSpecification";
            Text = "FolderSpecification";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.TextBox textBoxFolder;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxMP4;
    }
}
