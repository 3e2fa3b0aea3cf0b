namespace RecordingViewer
{
    partial class StitchMultiple
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            buttonProcess = new Button();
            pictureBoxLeft = new PictureBox();
            pictureBoxRight = new PictureBox();
            label1 = new Label();
            textBoxFile1 = new TextBox();
            pictureBoxAnalysis = new PictureBox();
            textBoxFile2 = new TextBox();
            label3 = new Label();
            pictureBoxComposite = new PictureBox();
            buttonBrowseRec1 = new Button();
            buttonBrowseRec2 = new Button();
            ((System.ComponentModel.ISupportInitialize)pictureBoxLeft).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxRight).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxAnalysis).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxComposite).BeginInit();
            SuspendLayout();
            // 
            // buttonProcess
            // 
            buttonProcess.Location = new Point(772, 18);
            buttonProcess.Name = "buttonProcess";
            buttonProcess.Size = new Size(75, 23);
            buttonProcess.TabIndex = 0;
            buttonProcess.Text = "Process";
            buttonProcess.UseVisualStyleBackColor = true;
            buttonProcess.Click += buttonProcess_Click;
            // 
            // pictureBoxLeft
            // 
            pictureBoxLeft.Location = new Point(22, 58);
            pictureBoxLeft.Name = "pictureBoxLeft";
            pictureBoxLeft.Size = new Size(399, 192);
            pictureBoxLeft.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBoxLeft.TabIndex = 1;
            pictureBoxLeft.TabStop = false;
            // 
            // pictureBoxRight
            // 
            pictureBoxRight.Location = new Point(452, 58);
            pictureBoxRight.Name = "pictureBoxRight";
            pictureBoxRight.Size = new Size(396, 192);
            pictureBoxRight.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBoxRight.TabIndex = 2;
            pictureBoxRight.TabStop = false;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(19, 20);
            label1.Margin = new Padding(2, 0, 2, 0);
            label1.Name = "label1";
            label1.Size = new Size(62, 13);
            label1.TabIndex = 4;
            label1.Text = "Recoring 1:";
            // 
            // textBoxFile1
            // 
            textBoxFile1.Enabled = false;
            textBoxFile1.Location = new Point(84, 19);
            textBoxFile1.Margin = new Padding(2);
            textBoxFile1.Name = "textBoxFile1";
            textBoxFile1.Size = new Size(186, 20);
            textBoxFile1.TabIndex = 5;
            // 
            // pictureBoxAnalysis
            // 
            pictureBoxAnalysis.Location = new Point(20, 271);
            pictureBoxAnalysis.Name = "pictureBoxAnalysis";
            pictureBoxAnalysis.Size = new Size(827, 305);
            pictureBoxAnalysis.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBoxAnalysis.TabIndex = 15;
            pictureBoxAnalysis.TabStop = false;
            // 
            // textBoxFile2
            // 
            textBoxFile2.Enabled = false;
            textBoxFile2.Location = new Point(466, 19);
            textBoxFile2.Margin = new Padding(2);
            textBoxFile2.Name = "textBoxFile2";
            textBoxFile2.Size = new Size(162, 20);
            textBoxFile2.TabIndex = 19;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(395, 20);
            label3.Margin = new Padding(2, 0, 2, 0);
            label3.Name = "label3";
            label3.Size = new Size(68, 13);
            label3.TabIndex = 18;
            label3.Text = "Recording 2:";
            // 
            // pictureBoxComposite
            // 
            pictureBoxComposite.Location = new Point(21, 599);
            pictureBoxComposite.Name = "pictureBoxComposite";
            pictureBoxComposite.Size = new Size(827, 345);
            pictureBoxComposite.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBoxComposite.TabIndex = 20;
            pictureBoxComposite.TabStop = false;
            // 
            // buttonBrowseRec1
            // 
            buttonBrowseRec1.Location = new Point(274, 18);
            buttonBrowseRec1.Name = "buttonBrowseRec1";
            buttonBrowseRec1.Size = new Size(30, 20);
            buttonBrowseRec1.TabIndex = 21;
            buttonBrowseRec1.Text = "...";
            buttonBrowseRec1.UseVisualStyleBackColor = true;
            buttonBrowseRec1.Click += buttonBrowseRec1_Click;
            // 
            // buttonBrowseRec2
            // 
            buttonBrowseRec2.Location = new Point(632, 18);
            buttonBrowseRec2.Name = "buttonBrowseRec2";
            buttonBrowseRec2.Size = new Size(30, 20);
            buttonBrowseRec2.TabIndex = 22;
            buttonBrowseRec2.Text = "...";
            buttonBrowseRec2.UseVisualStyleBackColor = true;
            buttonBrowseRec2.Click += buttonBrowseRec2_Click;
            // 
            // StitchMultiple
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(857, 952);
            Controls.Add(buttonBrowseRec2);
            Controls.Add(buttonBrowseRec1);
            Controls.Add(pictureBoxComposite);
            Controls.Add(textBoxFile2);
            Controls.Add(label3);
            Controls.Add(pictureBoxAnalysis);
            Controls.Add(textBoxFile1);
            Controls.Add(label1);
            Controls.Add(pictureBoxRight);
            Controls.Add(pictureBoxLeft);
            Controls.Add(buttonProcess);
            Name = "StitchMultiple";
            Text = "Stitching";
            FormClosing += StitchMultiple_FormClosing;
            ((System.ComponentModel.ISupportInitialize)pictureBoxLeft).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxRight).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxAnalysis).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxComposite).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Button buttonProcess;
        private PictureBox pictureBoxLeft;
        private PictureBox pictureBoxRight;
        private Label label1;
        private TextBox textBoxFile1;
        private PictureBox pictureBoxAnalysis;
        private TextBox textBoxFile2;
        private Label label3;
        private PictureBox pictureBoxComposite;
        private Button buttonBrowseRec1;
        private Button buttonBrowseRec2;
    }
}
