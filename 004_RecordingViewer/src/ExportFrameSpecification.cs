using System;
using System.Windows.Forms;

namespace RecordingViewer
{
    /// <summary>
    /// Asks for the amplification of the pixel values and the bit depth of the exported frame
    /// images (8: grey, 24: RGB).
    /// </summary>
    public class ExportFrameSpecification : Form
    {
        public ExportFrameSpecification()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws a FormatException when the text is not a number.
        /// </summary>
        public double GetAmpFactor()
        {
            return (Convert.ToDouble(textBoxAmpFactor.Text));
        }

        /// <summary>
        /// Throws a FormatException when the text is not an integer; the value is checked in
        /// ExportFrames.PerformExport.
        /// </summary>
        public int GetBitDepth()
        {
            return (Convert.ToInt32(textBoxBitDepth.Text));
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
            textBoxAmpFactor = new System.Windows.Forms.TextBox();
            textBoxBitDepth = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // buttonOK
            // 
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point(54, 84);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(135, 84);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // textBoxAmpFactor
            // 
            textBoxAmpFactor.Location = new System.Drawing.Point(155, 19);
            textBoxAmpFactor.Name = "textBoxAmpFactor";
            textBoxAmpFactor.Size = new System.Drawing.Size(55, 20);
            textBoxAmpFactor.TabIndex = 2;
            textBoxAmpFactor.Text = "1.0";
            // 
            // textBoxBitDepth
            // 
            textBoxBitDepth.Location = new System.Drawing.Point(155, 49);
            textBoxBitDepth.Name = "textBoxBitDepth";
            textBoxBitDepth.Size = new System.Drawing.Size(55, 20);
            textBoxBitDepth.TabIndex = 3;
            textBoxBitDepth.Text = "8";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 22);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(100, 13);
            label1.TabIndex = 4;
            label1.Text = "Amplification Factor:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 52);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(100, 13);
            label2.TabIndex = 5;
            label2.Text = "Bit Depth (8 or 24):";
            // 
            // ExportFrameSpecification
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(241, 120);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(textBoxBitDepth);
            Controls.Add(textBoxAmpFactor);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Name = "ExportFrameSpecification";
            Text = "FrameSpecification";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TextBox textBoxAmpFactor;
        private System.Windows.Forms.TextBox textBoxBitDepth;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
    }
}
