namespace ModalAnalysis
{
    partial class ModalPlot_Base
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.panelLower = new System.Windows.Forms.Panel();
            this.panelPlot = new System.Windows.Forms.Panel();
            this.labelNoData = new System.Windows.Forms.Label();
            this.panelSelector = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panelLower.SuspendLayout();
            this.panelPlot.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelHeader
            // 
            this.panelHeader.BackColor = System.Drawing.SystemColors.Control;
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(488, 28);
            this.panelHeader.TabIndex = 0;
            this.panelHeader.Resize += new System.EventHandler(this.panelHeader_Resize);
            // 
            // panelLower
            // 
            this.panelLower.Controls.Add(this.splitContainer1);
            this.panelLower.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLower.Location = new System.Drawing.Point(0, 28);
            this.panelLower.Name = "panelLower";
            this.panelLower.Size = new System.Drawing.Size(488, 179);
            this.panelLower.TabIndex = 1;
            // 
            // panelPlot
            // 
            this.panelPlot.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelPlot.Controls.Add(this.labelNoData);
            this.panelPlot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlot.Location = new System.Drawing.Point(0, 0);
            this.panelPlot.Name = "panelPlot";
            this.panelPlot.Size = new System.Drawing.Size(322, 179);
            this.panelPlot.TabIndex = 2;
            this.panelPlot.Resize += new System.EventHandler(this.panelPlot_Resize);
            // 
            // labelNoData
            // 
            this.labelNoData.AutoSize = true;
            this.labelNoData.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelNoData.Location = new System.Drawing.Point(105, 83);
            this.labelNoData.Name = "labelNoData";
            this.labelNoData.Size = new System.Drawing.Size(331, 24);
            this.labelNoData.TabIndex = 0;
            this.labelNoData.Text = "Unable to calculate displacement data.";
            this.labelNoData.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelNoData.Visible = false;
            // 
            // panelSelector
            // 
            this.panelSelector.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelSelector.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSelector.Location = new System.Drawing.Point(0, 0);
            this.panelSelector.Name = "panelSelector";
            this.panelSelector.Size = new System.Drawing.Size(162, 179);
            this.panelSelector.TabIndex = 1;
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panelSelector);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panelPlot);
            this.splitContainer1.Size = new System.Drawing.Size(488, 179);
            this.splitContainer1.SplitterDistance = 162;
            this.splitContainer1.TabIndex = 3;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // ModalPlot_Base
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelLower);
            this.Controls.Add(this.panelHeader);
            this.Name = "ModalPlot_Base";
            this.Size = new System.Drawing.Size(488, 207);
            this.panelLower.ResumeLayout(false);
            this.panelPlot.ResumeLayout(false);
            this.panelPlot.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Panel panelLower;
        protected System.Windows.Forms.Panel panelPlot;
        protected System.Windows.Forms.Panel panelSelector;
        private System.Windows.Forms.ToolTip toolTip;
        protected System.Windows.Forms.Label labelNoData;
        private System.Windows.Forms.SplitContainer splitContainer1;
    }
}
