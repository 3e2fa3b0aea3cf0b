namespace RecordingViewer
{
    partial class LiveMADlg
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

        private void InitializeComponent()
        {
            this.buttonCalc = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textMinFreq = new System.Windows.Forms.TextBox();
            this.pictureBoxResult = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.labelCalcTime = new System.Windows.Forms.Label();
            this.checkBoxCuda = new System.Windows.Forms.CheckBox();
            this.buttonNext = new System.Windows.Forms.Button();
            this.labelFrameNumLabel = new System.Windows.Forms.Label();
            this.labelFrameNum = new System.Windows.Forms.Label();
            this.textBoxAmpFactor = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxFramerate = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxResult)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCalc
            // 
            this.buttonCalc.Location = new System.Drawing.Point(15, 109);
            this.buttonCalc.Name = "buttonCalc";
            this.buttonCalc.Size = new System.Drawing.Size(75, 23);
            this.buttonCalc.TabIndex = 0;
            this.buttonCalc.Text = "Calc Ref";
            this.buttonCalc.UseVisualStyleBackColor = true;
            this.buttonCalc.Click += new System.EventHandler(this.buttonCalc_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Min Freq of Interest:";
            // 
            // textMinFreq
            // 
            this.textMinFreq.Location = new System.Drawing.Point(130, 17);
            this.textMinFreq.Name = "textMinFreq";
            this.textMinFreq.Size = new System.Drawing.Size(79, 20);
            this.textMinFreq.TabIndex = 2;
            this.textMinFreq.Text = "10";
            // 
            // pictureBoxResult
            // 
            this.pictureBoxResult.Location = new System.Drawing.Point(15, 177);
            this.pictureBoxResult.Name = "pictureBoxResult";
            this.pictureBoxResult.Size = new System.Drawing.Size(685, 421);
            this.pictureBoxResult.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxResult.TabIndex = 3;
            this.pictureBoxResult.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 146);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Calculation Time:";
            // 
            // labelCalcTime
            // 
            this.labelCalcTime.AutoSize = true;
            this.labelCalcTime.Location = new System.Drawing.Point(109, 146);
            this.labelCalcTime.Name = "labelCalcTime";
            this.labelCalcTime.Size = new System.Drawing.Size(13, 13);
            this.labelCalcTime.TabIndex = 5;
            this.labelCalcTime.Text = "?";
            // 
            // checkBoxCuda
            // 
            this.checkBoxCuda.AutoSize = true;
            this.checkBoxCuda.Location = new System.Drawing.Point(15, 76);
            this.checkBoxCuda.Name = "checkBoxCuda";
            this.checkBoxCuda.Size = new System.Drawing.Size(73, 17);
            this.checkBoxCuda.TabIndex = 6;
            this.checkBoxCuda.Text = "Use Cuda";
            this.checkBoxCuda.UseVisualStyleBackColor = true;
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(365, 617);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(27, 23);
            this.buttonNext.TabIndex = 8;
            this.buttonNext.Text = ">";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // labelFrameNumLabel
            // 
            this.labelFrameNumLabel.AutoSize = true;
            this.labelFrameNumLabel.Location = new System.Drawing.Point(290, 622);
            this.labelFrameNumLabel.Name = "labelFrameNumLabel";
            this.labelFrameNumLabel.Size = new System.Drawing.Size(39, 13);
            this.labelFrameNumLabel.TabIndex = 10;
            this.labelFrameNumLabel.Text = "Frame:";
            // 
            // labelFrameNum
            // 
            this.labelFrameNum.AutoSize = true;
            this.labelFrameNum.Location = new System.Drawing.Point(332, 622);
            this.labelFrameNum.Name = "labelFrameNum";
            this.labelFrameNum.Size = new System.Drawing.Size(13, 13);
            this.labelFrameNum.TabIndex = 11;
            this.labelFrameNum.Text = "?";
            // 
            // textBoxAmpFactor
            // 
            this.textBoxAmpFactor.Location = new System.Drawing.Point(130, 45);
            this.textBoxAmpFactor.Name = "textBoxAmpFactor";
            this.textBoxAmpFactor.Size = new System.Drawing.Size(79, 20);
            this.textBoxAmpFactor.TabIndex = 13;
            this.textBoxAmpFactor.Text = "30";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 48);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(105, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Amplification Factor: ";
            // 
            // textBoxFramerate
            // 
            this.textBoxFramerate.Location = new System.Drawing.Point(329, 17);
            this.textBoxFramerate.Name = "textBoxFramerate";
            this.textBoxFramerate.Size = new System.Drawing.Size(79, 20);
            this.textBoxFramerate.TabIndex = 15;
            this.textBoxFramerate.Text = "120";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(250, 20);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(57, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "Framerate:";
            // 
            // LiveMADlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(717, 649);
            this.Controls.Add(this.textBoxFramerate);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxAmpFactor);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.labelFrameNum);
            this.Controls.Add(this.labelFrameNumLabel);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.checkBoxCuda);
            this.Controls.Add(this.labelCalcTime);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pictureBoxResult);
            this.Controls.Add(this.textMinFreq);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCalc);
            this.Name = "LiveMADlg";
            this.Text = "LiveMADlg";
            this.Resize += new System.EventHandler(this.LiveMADlg_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxResult)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonCalc;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textMinFreq;
        private System.Windows.Forms.PictureBox pictureBoxResult;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelCalcTime;
        private System.Windows.Forms.CheckBox checkBoxCuda;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Label labelFrameNumLabel;
        private System.Windows.Forms.Label labelFrameNum;
        private System.Windows.Forms.TextBox textBoxAmpFactor;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxFramerate;
        private System.Windows.Forms.Label label3;
    }
}
