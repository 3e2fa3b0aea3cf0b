namespace RecordingViewer
{
    partial class LightLevelDlg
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
            this.label1 = new System.Windows.Forms.Label();
            this.textFrameInterval = new System.Windows.Forms.TextBox();
            this.buttonCalc = new System.Windows.Forms.Button();
            this.panelPlot = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Frame Interval:";
            // 
            // textFrameInterval
            // 
            this.textFrameInterval.Location = new System.Drawing.Point(130, 17);
            this.textFrameInterval.Name = "textFrameInterval";
            this.textFrameInterval.Size = new System.Drawing.Size(79, 20);
            this.textFrameInterval.TabIndex = 2;
            this.textFrameInterval.Text = "20";
            // 
            // buttonCalc
            // 
            this.buttonCalc.Location = new System.Drawing.Point(245, 15);
            this.buttonCalc.Name = "buttonCalc";
            this.buttonCalc.Size = new System.Drawing.Size(75, 23);
            this.buttonCalc.TabIndex = 3;
            this.buttonCalc.Text = "Calculate";
            this.buttonCalc.UseVisualStyleBackColor = true;
            this.buttonCalc.Click += new System.EventHandler(this.buttonCalc_Click);
            // 
            // panelPlot
            // 
            this.panelPlot.Location = new System.Drawing.Point(15, 57);
            this.panelPlot.Name = "panelPlot";
            this.panelPlot.Size = new System.Drawing.Size(690, 480);
            this.panelPlot.TabIndex = 4;
            // 
            // LightLevelDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(717, 549);
            this.Controls.Add(this.panelPlot);
            this.Controls.Add(this.buttonCalc);
            this.Controls.Add(this.textFrameInterval);
            this.Controls.Add(this.label1);
            this.Name = "LightLevelDlg";
            this.Text = "Light Level Dlg";
            this.Resize += new System.EventHandler(this.LightLevelDlg_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textFrameInterval;
        private System.Windows.Forms.Button buttonCalc;
        private System.Windows.Forms.Panel panelPlot;
    }
}
