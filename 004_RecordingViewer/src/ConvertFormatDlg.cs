using System;
using System.Windows.Forms;

using ImageAccess;
using QUAVIREX.Common;

namespace RecordingViewer
{
    /// <summary>
    /// Shows the recording's format and asks for the format to convert it to: 8-bit or 12-bit.
    /// </summary>
    public class ConvertFormatDlg : Form
    {
        public ConvertFormatDlg()
        {
            InitializeComponent();
        }

        public enImageFormat InputFormat
        {
            set { labelInputFormat.Text = ImageFileAccess.ImageFormatString(value); }
        }

        public enImageFormat OutputFormat
        {
            get { return radioButton8Bit.Checked ? enImageFormat.EightBit : enImageFormat.TwelveBit; }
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
            label1 = new System.Windows.Forms.Label();
            labelInputFormat = new System.Windows.Forms.Label();
            radioButton8Bit = new System.Windows.Forms.RadioButton();
            radioButton12Bit = new System.Windows.Forms.RadioButton();
            SuspendLayout();
            // 
            // buttonOK
            // 
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point(54, 100);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(135, 100);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 18);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(74, 13);
            label1.TabIndex = 2;
            label1.Text = "Input Format:";
            // 
            // labelInputFormat
            // 
            labelInputFormat.AutoSize = true;
            labelInputFormat.Location = new System.Drawing.Point(100, 18);
            labelInputFormat.Name = "labelInputFormat";
            labelInputFormat.Size = new System.Drawing.Size(40, 13);
            labelInputFormat.TabIndex = 3;
            // 
            // radioButton8Bit
            // 
            radioButton8Bit.AutoSize = true;
            radioButton8Bit.Checked = true;
            radioButton8Bit.Location = new System.Drawing.Point(15, 45);
            radioButton8Bit.Name = "radioButton8Bit";
            radioButton8Bit.Size = new System.Drawing.Size(100, 17);
            radioButton8Bit.TabIndex = 4;
            radioButton8Bit.TabStop = true;
            radioButton8Bit.Text = "Output 8-bit";
            radioButton8Bit.UseVisualStyleBackColor = true;
            // 
            // radioButton12Bit
            // 
            radioButton12Bit.AutoSize = true;
            radioButton12Bit.Location = new System.Drawing.Point(15, 68);
            radioButton12Bit.Name = "radioButton12Bit";
            radioButton12Bit.Size = new System.Drawing.Size(100, 17);
            radioButton12Bit.TabIndex = 5;
            radioButton12Bit.Text = "Output 12-bit";
            radioButton12Bit.UseVisualStyleBackColor = true;
            // 
            // ConvertFormatDlg
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(241, 135);
            Controls.Add(radioButton12Bit);
            Controls.Add(radioButton8Bit);
            Controls.Add(labelInputFormat);
            Controls.Add(label1);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Name = "ConvertFormatDlg";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Convert Format";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelInputFormat;
        private System.Windows.Forms.RadioButton radioButton8Bit;
        private System.Windows.Forms.RadioButton radioButton12Bit;
    }
}
