namespace RecordingViewer
{
    partial class StitchingDlg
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
            this.buttonProcess = new System.Windows.Forms.Button();
            this.pictureBoxLeft = new System.Windows.Forms.PictureBox();
            this.pictureBoxRight = new System.Windows.Forms.PictureBox();
            this.pictureBox0 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxOverlap = new System.Windows.Forms.TextBox();
            this.pictureBoxAnalysis = new System.Windows.Forms.PictureBox();
            this.textBoxAngle = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxOffset = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBoxComposite = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox0)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAnalysis)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxComposite)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonProcess
            // 
            this.buttonProcess.Location = new System.Drawing.Point(630, 19);
            this.buttonProcess.Margin = new System.Windows.Forms.Padding(4);
            this.buttonProcess.Name = "buttonProcess";
            this.buttonProcess.Size = new System.Drawing.Size(100, 28);
            this.buttonProcess.TabIndex = 0;
            this.buttonProcess.Text = "Process";
            this.buttonProcess.UseVisualStyleBackColor = true;
            this.buttonProcess.Click += new System.EventHandler(this.buttonProcess_Click);
            // 
            // pictureBoxLeft
            // 
            this.pictureBoxLeft.Location = new System.Drawing.Point(28, 300);
            this.pictureBoxLeft.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBoxLeft.Name = "pictureBoxLeft";
            this.pictureBoxLeft.Size = new System.Drawing.Size(532, 205);
            this.pictureBoxLeft.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxLeft.TabIndex = 1;
            this.pictureBoxLeft.TabStop = false;
            // 
            // pictureBoxRight
            // 
            this.pictureBoxRight.Location = new System.Drawing.Point(602, 300);
            this.pictureBoxRight.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBoxRight.Name = "pictureBoxRight";
            this.pictureBoxRight.Size = new System.Drawing.Size(528, 205);
            this.pictureBoxRight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxRight.TabIndex = 2;
            this.pictureBoxRight.TabStop = false;
            // 
            // pictureBox0
            // 
            this.pictureBox0.Location = new System.Drawing.Point(28, 66);
            this.pictureBox0.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox0.Name = "pictureBox0";
            this.pictureBox0.Size = new System.Drawing.Size(1102, 222);
            this.pictureBox0.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox0.TabIndex = 3;
            this.pictureBox0.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(25, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(139, 17);
            this.label1.TabIndex = 4;
            this.label1.Text = "Overlap Percentage:";
            // 
            // textBoxOverlap
            // 
            this.textBoxOverlap.Location = new System.Drawing.Point(170, 22);
            this.textBoxOverlap.Name = "textBoxOverlap";
            this.textBoxOverlap.Size = new System.Drawing.Size(42, 22);
            this.textBoxOverlap.TabIndex = 5;
            this.textBoxOverlap.Text = "10";
            // 
            // pictureBoxAnalysis
            // 
            this.pictureBoxAnalysis.Location = new System.Drawing.Point(27, 518);
            this.pictureBoxAnalysis.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBoxAnalysis.Name = "pictureBoxAnalysis";
            this.pictureBoxAnalysis.Size = new System.Drawing.Size(1103, 244);
            this.pictureBoxAnalysis.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxAnalysis.TabIndex = 15;
            this.pictureBoxAnalysis.TabStop = false;
            // 
            // textBoxAngle
            // 
            this.textBoxAngle.Location = new System.Drawing.Point(526, 22);
            this.textBoxAngle.Name = "textBoxAngle";
            this.textBoxAngle.Size = new System.Drawing.Size(42, 22);
            this.textBoxAngle.TabIndex = 17;
            this.textBoxAngle.Text = "0";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(440, 25);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 17);
            this.label2.TabIndex = 16;
            this.label2.Text = "Rotation:";
            // 
            // textBoxOffset
            // 
            this.textBoxOffset.Location = new System.Drawing.Point(331, 22);
            this.textBoxOffset.Name = "textBoxOffset";
            this.textBoxOffset.Size = new System.Drawing.Size(42, 22);
            this.textBoxOffset.TabIndex = 19;
            this.textBoxOffset.Text = "0";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(268, 25);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 17);
            this.label3.TabIndex = 18;
            this.label3.Text = "Offset:";
            // 
            // pictureBoxComposite
            // 
            this.pictureBoxComposite.Location = new System.Drawing.Point(28, 772);
            this.pictureBoxComposite.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBoxComposite.Name = "pictureBoxComposite";
            this.pictureBoxComposite.Size = new System.Drawing.Size(1103, 390);
            this.pictureBoxComposite.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxComposite.TabIndex = 20;
            this.pictureBoxComposite.TabStop = false;
            // 
            // StitchingDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1143, 1175);
            this.Controls.Add(this.pictureBoxComposite);
            this.Controls.Add(this.textBoxOffset);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxAngle);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pictureBoxAnalysis);
            this.Controls.Add(this.textBoxOverlap);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox0);
            this.Controls.Add(this.pictureBoxRight);
            this.Controls.Add(this.pictureBoxLeft);
            this.Controls.Add(this.buttonProcess);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "StitchingDlg";
            this.Text = "Stitching";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox0)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAnalysis)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxComposite)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonProcess;
        private System.Windows.Forms.PictureBox pictureBoxLeft;
        private System.Windows.Forms.PictureBox pictureBoxRight;
        private System.Windows.Forms.PictureBox pictureBox0;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxOverlap;
        private System.Windows.Forms.PictureBox pictureBoxAnalysis;
        private System.Windows.Forms.TextBox textBoxAngle;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxOffset;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox pictureBoxComposite;
    }
}
