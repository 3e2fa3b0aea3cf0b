namespace RecordingViewer
{
    partial class StitchingOptions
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
            label1 = new Label();
            rbOneRecording = new RadioButton();
            rbTwoRecordings = new RadioButton();
            buttonOK = new Button();
            buttonCancel = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(23, 21);
            label1.Name = "label1";
            label1.Size = new Size(219, 17);
            label1.TabIndex = 0;
            label1.Text = "Please select the type of stiching:";
            // 
            // rbOneRecording
            // 
            rbOneRecording.AutoSize = true;
            rbOneRecording.Checked = true;
            rbOneRecording.Location = new Point(45, 57);
            rbOneRecording.Name = "rbOneRecording";
            rbOneRecording.Size = new Size(137, 21);
            rbOneRecording.TabIndex = 1;
            rbOneRecording.TabStop = true;
            rbOneRecording.Text = "Single Recording";
            rbOneRecording.UseVisualStyleBackColor = true;
            // 
            // rbTwoRecordings
            // 
            rbTwoRecordings.AutoSize = true;
            rbTwoRecordings.Location = new Point(45, 87);
            rbTwoRecordings.Name = "rbTwoRecordings";
            rbTwoRecordings.Size = new Size(153, 21);
            rbTwoRecordings.TabIndex = 2;
            rbTwoRecordings.Text = "Multiple Recordings";
            rbTwoRecordings.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new Point(162, 140);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(75, 23);
            buttonOK.TabIndex = 3;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(243, 140);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 4;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // StitchingOptions
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(330, 175);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Controls.Add(rbTwoRecordings);
            Controls.Add(rbOneRecording);
            Controls.Add(label1);
            Name = "StitchingOptions";
            Text = "Stitching Options";
            FormClosing += StitchingOptions_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label label1;
        private RadioButton rbOneRecording;
        private RadioButton rbTwoRecordings;
        private Button buttonOK;
        private Button buttonCancel;
    }
}
