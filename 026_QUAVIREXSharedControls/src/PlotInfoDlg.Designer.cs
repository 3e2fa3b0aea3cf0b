namespace QUAVIREX.Shared.Controls
{
    partial class PlotInfoDlg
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
            this.pnlPlot = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pnlPlot
            // 
            this.pnlPlot.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPlot.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlPlot.Location = new System.Drawing.Point(12, 12);
            this.pnlPlot.Name = "pnlPlot";
            this.pnlPlot.Size = new System.Drawing.Size(464, 177);
            this.pnlPlot.TabIndex = 0;
            // 
            // PlotInfoDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(488, 201);
            this.Controls.Add(this.pnlPlot);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "PlotInfoDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Title Goes Here";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlotInfoDlg_FormClosing);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlPlot;
    }
}
