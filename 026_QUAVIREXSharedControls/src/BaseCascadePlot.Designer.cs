namespace QUAVIREX.Shared.Controls
{
    partial class BaseCascadePlot
    {
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.Label labelNoData;
        private System.Windows.Forms.Panel panelPlot;
        protected System.Windows.Forms.Panel panelWarn;
        protected System.Windows.Forms.ToolTip toolTip;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelNoData = new System.Windows.Forms.Label();
            this.panelPlot = new System.Windows.Forms.Panel();
            this.panelWarn = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelPlot.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelNoData
            // 
            this.labelNoData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelNoData.Location = new System.Drawing.Point(0, 0);
            this.labelNoData.Name = "labelNoData";
            this.labelNoData.Size = new System.Drawing.Size(823, 235);
            this.labelNoData.TabIndex = 82;
            this.labelNoData.Text = "Unable to calculate displacement for X direction.";
            this.labelNoData.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelNoData.Visible = false;
            // 
            // panelPlot
            // 
            this.panelPlot.Controls.Add(this.panelWarn);
            this.panelPlot.Controls.Add(this.labelNoData);
            this.panelPlot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlot.Location = new System.Drawing.Point(0, 0);
            this.panelPlot.Name = "panelPlot";
            this.panelPlot.Size = new System.Drawing.Size(823, 235);
            this.panelPlot.TabIndex = 83;
            // 
            // panelWarn
            // 
            this.panelWarn.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.panelWarn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelWarn.Location = new System.Drawing.Point(797, 2);
            this.panelWarn.Name = "panelWarn";
            this.panelWarn.Size = new System.Drawing.Size(20, 20);
            this.panelWarn.TabIndex = 60;
            // 
            // BaseCascadePlot
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.panelPlot);
            this.Name = "BaseCascadePlot";
            this.Size = new System.Drawing.Size(823, 235);
            this.Load += new System.EventHandler(this.BaseCascadePlot_Load);
            this.panelPlot.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public static readonly string MainTag = "primary";
        public static readonly string SmTag = "_sm";
    }
}
