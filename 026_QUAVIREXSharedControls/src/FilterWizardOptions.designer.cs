namespace QUAVIREX.Shared.Controls
{
    partial class FilterWizardOptions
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
            this.labelNumFreqs = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelFactor = new System.Windows.Forms.Label();
            this.labelCycles = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.rbAverage = new System.Windows.Forms.RadioButton();
            this.rbPeak = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // labelNumFreqs
            // 
            this.labelNumFreqs.AutoSize = true;
            this.labelNumFreqs.Location = new System.Drawing.Point(17, 25);
            this.labelNumFreqs.Name = "labelNumFreqs";
            this.labelNumFreqs.Size = new System.Drawing.Size(157, 13);
            this.labelNumFreqs.TabIndex = 0;
            this.labelNumFreqs.Text = "Number of Frequencies to Filter:";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(183, 153);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(102, 153);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // labelFactor
            // 
            this.labelFactor.AutoSize = true;
            this.labelFactor.Location = new System.Drawing.Point(17, 58);
            this.labelFactor.Name = "labelFactor";
            this.labelFactor.Size = new System.Drawing.Size(67, 13);
            this.labelFactor.TabIndex = 3;
            this.labelFactor.Text = "HDR Factor:";
            // 
            // labelCycles
            // 
            this.labelCycles.AutoSize = true;
            this.labelCycles.Location = new System.Drawing.Point(17, 89);
            this.labelCycles.Name = "labelCycles";
            this.labelCycles.Size = new System.Drawing.Size(93, 13);
            this.labelCycles.TabIndex = 4;
            this.labelCycles.Text = "Number of Cycles:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 122);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Spectrum Type:";
            // 
            // rbAverage
            // 
            this.rbAverage.AutoSize = true;
            this.rbAverage.Location = new System.Drawing.Point(133, 120);
            this.rbAverage.Name = "rbAverage";
            this.rbAverage.Size = new System.Drawing.Size(65, 17);
            this.rbAverage.TabIndex = 6;
            this.rbAverage.TabStop = true;
            this.rbAverage.Text = "Average";
            this.rbAverage.UseVisualStyleBackColor = true;
            // 
            // rbPeak
            // 
            this.rbPeak.AutoSize = true;
            this.rbPeak.Location = new System.Drawing.Point(211, 120);
            this.rbPeak.Name = "rbPeak";
            this.rbPeak.Size = new System.Drawing.Size(50, 17);
            this.rbPeak.TabIndex = 7;
            this.rbPeak.TabStop = true;
            this.rbPeak.Text = "Peak";
            this.rbPeak.UseVisualStyleBackColor = true;
            // 
            // FilterWizardOptions
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(270, 185);
            this.Controls.Add(this.rbPeak);
            this.Controls.Add(this.rbAverage);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelCycles);
            this.Controls.Add(this.labelFactor);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelNumFreqs);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FilterWizardOptions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Auto HDR Filtering Options";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FilterWizardOptions_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private  System.Windows.Forms.Label labelNumFreqs;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelFactor;
        private System.Windows.Forms.Label labelCycles;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbAverage;
        private System.Windows.Forms.RadioButton rbPeak;
    }
}
