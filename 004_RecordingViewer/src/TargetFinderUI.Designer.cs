namespace RecordingViewer
{
    partial class TargetFinderUI
    {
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBoxFrame = new System.Windows.Forms.PictureBox();
            this.panelInputs = new System.Windows.Forms.Panel();
            this.labelTarget = new System.Windows.Forms.Label();
            this.textBoxTarget = new System.Windows.Forms.TextBox();
            this.buttonTarget = new System.Windows.Forms.Button();
            this.buttonFind = new System.Windows.Forms.Button();
            this.buttonPrev = new System.Windows.Forms.Button();
            this.textBoxImgIdx = new System.Windows.Forms.TextBox();
            this.buttonNext = new System.Windows.Forms.Button();
            this.labelResult = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFrame)).BeginInit();
            this.panelInputs.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxFrame
            // 
            this.pictureBoxFrame.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxFrame.Name = "pictureBoxFrame";
            this.pictureBoxFrame.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxFrame.TabIndex = 0;
            this.pictureBoxFrame.TabStop = false;
            // 
            // panelInputs
            // 
            this.panelInputs.Controls.Add(this.labelTarget);
            this.panelInputs.Controls.Add(this.textBoxTarget);
            this.panelInputs.Controls.Add(this.buttonTarget);
            this.panelInputs.Controls.Add(this.buttonFind);
            this.panelInputs.Controls.Add(this.buttonPrev);
            this.panelInputs.Controls.Add(this.textBoxImgIdx);
            this.panelInputs.Controls.Add(this.buttonNext);
            this.panelInputs.Controls.Add(this.labelResult);
            this.panelInputs.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelInputs.Name = "panelInputs";
            this.panelInputs.Size = new System.Drawing.Size(684, 64);
            this.panelInputs.TabIndex = 1;
            // 
            // labelTarget
            // 
            this.labelTarget.AutoSize = true;
            this.labelTarget.Location = new System.Drawing.Point(8, 10);
            this.labelTarget.Name = "labelTarget";
            this.labelTarget.Text = "Target:";
            // 
            // textBoxTarget
            // 
            this.textBoxTarget.Location = new System.Drawing.Point(56, 7);
            this.textBoxTarget.Name = "textBoxTarget";
            this.textBoxTarget.Size = new System.Drawing.Size(360, 20);
            this.textBoxTarget.TabIndex = 1;
            // 
            // buttonTarget
            // 
            this.buttonTarget.Location = new System.Drawing.Point(422, 6);
            this.buttonTarget.Name = "buttonTarget";
            this.buttonTarget.Size = new System.Drawing.Size(30, 22);
            this.buttonTarget.TabIndex = 2;
            this.buttonTarget.Text = "...";
            this.buttonTarget.UseVisualStyleBackColor = true;
            this.buttonTarget.Click += new System.EventHandler(this.buttonTarget_Click);
            // 
            // buttonFind
            // 
            this.buttonFind.Location = new System.Drawing.Point(460, 6);
            this.buttonFind.Name = "buttonFind";
            this.buttonFind.Size = new System.Drawing.Size(66, 22);
            this.buttonFind.TabIndex = 3;
            this.buttonFind.Text = "Find";
            this.buttonFind.UseVisualStyleBackColor = true;
            this.buttonFind.Click += new System.EventHandler(this.buttonFind_Click);
            // 
            // buttonPrev
            // 
            this.buttonPrev.Location = new System.Drawing.Point(8, 34);
            this.buttonPrev.Name = "buttonPrev";
            this.buttonPrev.Size = new System.Drawing.Size(30, 22);
            this.buttonPrev.TabIndex = 4;
            this.buttonPrev.Text = "<";
            this.buttonPrev.UseVisualStyleBackColor = true;
            this.buttonPrev.Click += new System.EventHandler(this.buttonPrev_Click);
            // 
            // textBoxImgIdx
            // 
            this.textBoxImgIdx.Location = new System.Drawing.Point(42, 35);
            this.textBoxImgIdx.Name = "textBoxImgIdx";
            this.textBoxImgIdx.ReadOnly = true;
            this.textBoxImgIdx.Size = new System.Drawing.Size(50, 20);
            this.textBoxImgIdx.TabIndex = 5;
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(96, 34);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(30, 22);
            this.buttonNext.TabIndex = 6;
            this.buttonNext.Text = ">";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // labelResult
            // 
            this.labelResult.AutoSize = true;
            this.labelResult.Location = new System.Drawing.Point(140, 38);
            this.labelResult.Name = "labelResult";
            this.labelResult.Text = "";
            // 
            // TargetFinderUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 561);
            this.Controls.Add(this.pictureBoxFrame);
            this.Controls.Add(this.panelInputs);
            this.Name = "TargetFinderUI";
            this.Text = "Target Finder";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFrame)).EndInit();
            this.panelInputs.ResumeLayout(false);
            this.panelInputs.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxFrame;
        private System.Windows.Forms.Panel panelInputs;
        private System.Windows.Forms.Label labelTarget;
        private System.Windows.Forms.TextBox textBoxTarget;
        private System.Windows.Forms.Button buttonTarget;
        private System.Windows.Forms.Button buttonFind;
        private System.Windows.Forms.Button buttonPrev;
        private System.Windows.Forms.TextBox textBoxImgIdx;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Label labelResult;
    }
}
