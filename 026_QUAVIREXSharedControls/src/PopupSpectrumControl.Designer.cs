namespace QUAVIREX.Shared.Controls
{
    partial class PopupSpectrumControl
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
            this.pnlSpectrum = new System.Windows.Forms.Panel();
            this.lblFreq = new System.Windows.Forms.Label();
            this.pnlFreq = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pnlSpectrum
            // 
            this.pnlSpectrum.Location = new System.Drawing.Point(0, 35);
            this.pnlSpectrum.Name = "pnlSpectrum";
            this.pnlSpectrum.Size = new System.Drawing.Size(491, 260);
            this.pnlSpectrum.TabIndex = 5;
            // 
            // lblFreq
            // 
            this.lblFreq.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblFreq.Location = new System.Drawing.Point(82, 12);
            this.lblFreq.Name = "lblFreq";
            this.lblFreq.Size = new System.Drawing.Size(198, 15);
            this.lblFreq.TabIndex = 8;
            this.lblFreq.Text = "Frequency of Interest:";
            this.lblFreq.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlFreq
            // 
            this.pnlFreq.Location = new System.Drawing.Point(280, 13);
            this.pnlFreq.Name = "pnlFreq";
            this.pnlFreq.Size = new System.Drawing.Size(66, 13);
            this.pnlFreq.TabIndex = 7;
            // 
            // PopupSpectrumControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(492, 296);
            this.Controls.Add(this.pnlFreq);
            this.Controls.Add(this.lblFreq);
            this.Controls.Add(this.pnlSpectrum);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PopupSpectrumControl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Phase Map";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PopupSpectrumControl_FormClosing);
            this.Shown += new System.EventHandler(this.PopupSpectrumControl_Shown);
            this.VisibleChanged += new System.EventHandler(this.PopupSpectrumControl_VisibleChanged);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlSpectrum;
        private System.Windows.Forms.Label lblFreq;
        private System.Windows.Forms.Panel pnlFreq;
    }
}
