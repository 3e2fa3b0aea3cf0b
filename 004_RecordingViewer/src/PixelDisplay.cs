using System;
using System.Windows.Forms;

using ImageAccess;

namespace RecordingViewer
{
    /// <summary>
    /// Lists the value of one pixel (column, row) in every frame of the open recording, with the
    /// frame's time after the first frame.
    /// </summary>
    public class PixelDisplay : Form
    {
        private ImageFileAccess _imageFileAccess;
        private RecordingProperties _recProps;

        public PixelDisplay(ImageFileAccess imageFileAccess, RecordingProperties recProps)
        {
            InitializeComponent();
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;

            numericX.Maximum = recProps.Width - 1;
            numericY.Maximum = recProps.Height - 1;
        }

        private void buttonDisplay_Click(object sender, EventArgs e)
        {
            int pixel = (int)numericY.Value * _recProps.Width + (int)numericX.Value;
            DateTime firstTime = DateTime.MinValue;

            listBoxValues.BeginUpdate();
            listBoxValues.Items.Clear();
            for (uint imgNumber = 0; imgNumber < _recProps.TotalNumImages; imgNumber++)
            {
                if (_imageFileAccess.ReadImage(imgNumber, _recProps, out DateTime timestamp, out ushort[] imageData, false) != 0)
                {
                    break;
                }
                if (imgNumber == 0)
                {
                    firstTime = timestamp;
                }
                listBoxValues.Items.Add($"{imgNumber}\t{(timestamp - firstTime).TotalMilliseconds:f3} ms\t{imageData[pixel]}");
            }
            listBoxValues.EndUpdate();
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
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            numericX = new System.Windows.Forms.NumericUpDown();
            numericY = new System.Windows.Forms.NumericUpDown();
            buttonDisplay = new System.Windows.Forms.Button();
            listBoxValues = new System.Windows.Forms.ListBox();
            ((System.ComponentModel.ISupportInitialize)numericX).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericY).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 15);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(17, 13);
            label1.TabIndex = 0;
            label1.Text = "X:";
            // 
            // numericX
            // 
            numericX.Location = new System.Drawing.Point(35, 12);
            numericX.Name = "numericX";
            numericX.Size = new System.Drawing.Size(60, 20);
            numericX.TabIndex = 1;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(110, 15);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(17, 13);
            label2.TabIndex = 2;
            label2.Text = "Y:";
            // 
            // numericY
            // 
            numericY.Location = new System.Drawing.Point(133, 12);
            numericY.Name = "numericY";
            numericY.Size = new System.Drawing.Size(60, 20);
            numericY.TabIndex = 3;
            // 
            // buttonDisplay
            // 
            buttonDisplay.Location = new System.Drawing.Point(210, 10);
            buttonDisplay.Name = "buttonDisplay";
            buttonDisplay.Size = new System.Drawing.Size(75, 23);
            buttonDisplay.TabIndex = 4;
            buttonDisplay.Text = "Display";
            buttonDisplay.UseVisualStyleBackColor = true;
            buttonDisplay.Click += buttonDisplay_Click;
            // 
            // listBoxValues
            // 
            listBoxValues.Location = new System.Drawing.Point(12, 45);
            listBoxValues.Name = "listBoxValues";
            listBoxValues.Size = new System.Drawing.Size(273, 290);
            listBoxValues.TabIndex = 5;
            // 
            // PixelDisplay
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(297, 347);
            Controls.Add(listBoxValues);
            Controls.Add(buttonDisplay);
            Controls.Add(numericY);
            Controls.Add(label2);
            Controls.Add(numericX);
            Controls.Add(label1);
            Name = "PixelDisplay";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Display Pixel";
            ((System.ComponentModel.ISupportInitialize)numericX).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericY).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericX;
        private System.Windows.Forms.NumericUpDown numericY;
        private System.Windows.Forms.Button buttonDisplay;
        private System.Windows.Forms.ListBox listBoxValues;
    }
}
