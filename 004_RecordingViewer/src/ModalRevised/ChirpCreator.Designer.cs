namespace RecordingViewer.ModalRevised
{
    partial class ChirpCreator
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.cbMethod = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnSaveChirp = new System.Windows.Forms.Button();
            this.numStartFreq = new System.Windows.Forms.NumericUpDown();
            this.numStopFreq = new System.Windows.Forms.NumericUpDown();
            this.numDuration = new System.Windows.Forms.NumericUpDown();
            this.plotView1 = new OxyPlot.WindowsForms.PlotView();
            this.label5 = new System.Windows.Forms.Label();
            this.cbSampleRate = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.numStartFreq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numStopFreq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDuration)).BeginInit();
            this.SuspendLayout();
            // 
            // cbMethod
            // 
            this.cbMethod.FormattingEnabled = true;
            this.cbMethod.Location = new System.Drawing.Point(62, 13);
            this.cbMethod.Name = "cbMethod";
            this.cbMethod.Size = new System.Drawing.Size(89, 21);
            this.cbMethod.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Method";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(166, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(82, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Start Frequency";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(358, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(82, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Stop Frequency";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(549, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(47, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Duration";
            // 
            // btnSaveChirp
            // 
            this.btnSaveChirp.Location = new System.Drawing.Point(876, 11);
            this.btnSaveChirp.Name = "btnSaveChirp";
            this.btnSaveChirp.Size = new System.Drawing.Size(89, 23);
            this.btnSaveChirp.TabIndex = 5;
            this.btnSaveChirp.Text = "Save";
            this.btnSaveChirp.UseVisualStyleBackColor = true;
            this.btnSaveChirp.Click += new System.EventHandler(this.btnSaveChirp_Click);
            // 
            // numStartFreq
            // 
            this.numStartFreq.Location = new System.Drawing.Point(255, 13);
            this.numStartFreq.Name = "numStartFreq";
            this.numStartFreq.Size = new System.Drawing.Size(88, 20);
            this.numStartFreq.TabIndex = 6;
            this.numStartFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // numStopFreq
            // 
            this.numStopFreq.Location = new System.Drawing.Point(447, 13);
            this.numStopFreq.Name = "numStopFreq";
            this.numStopFreq.Size = new System.Drawing.Size(88, 20);
            this.numStopFreq.TabIndex = 7;
            this.numStopFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // numDuration
            // 
            this.numDuration.Location = new System.Drawing.Point(602, 13);
            this.numDuration.Name = "numDuration";
            this.numDuration.Size = new System.Drawing.Size(88, 20);
            this.numDuration.TabIndex = 8;
            this.numDuration.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // plotView1
            // 
            this.plotView1.Location = new System.Drawing.Point(15, 77);
            this.plotView1.Name = "plotView1";
            this.plotView1.PanCursor = System.Windows.Forms.Cursors.Hand;
            this.plotView1.Size = new System.Drawing.Size(916, 480);
            this.plotView1.TabIndex = 9;
            this.plotView1.Text = "plotView1";
            this.plotView1.ZoomHorizontalCursor = System.Windows.Forms.Cursors.SizeWE;
            this.plotView1.ZoomRectangleCursor = System.Windows.Forms.Cursors.SizeNWSE;
            this.plotView1.ZoomVerticalCursor = System.Windows.Forms.Cursors.SizeNS;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(707, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(68, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Sample Rate";
            // 
            // cbSampleRate
            // 
            this.cbSampleRate.FormattingEnabled = true;
            this.cbSampleRate.Location = new System.Drawing.Point(781, 12);
            this.cbSampleRate.Name = "cbSampleRate";
            this.cbSampleRate.Size = new System.Drawing.Size(89, 21);
            this.cbSampleRate.TabIndex = 12;
            // 
            // ChirpCreator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(977, 577);
            this.Controls.Add(this.cbSampleRate);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.plotView1);
            this.Controls.Add(this.numDuration);
            this.Controls.Add(this.numStopFreq);
            this.Controls.Add(this.numStartFreq);
            this.Controls.Add(this.btnSaveChirp);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbMethod);
            this.Name = "ChirpCreator";
            this.Text = "ChirpCreator";
            ((System.ComponentModel.ISupportInitialize)(this.numStartFreq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numStopFreq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDuration)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox cbMethod;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnSaveChirp;
        private System.Windows.Forms.NumericUpDown numStartFreq;
        private System.Windows.Forms.NumericUpDown numStopFreq;
        private System.Windows.Forms.NumericUpDown numDuration;
        private OxyPlot.WindowsForms.PlotView plotView1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cbSampleRate;
    }
}
