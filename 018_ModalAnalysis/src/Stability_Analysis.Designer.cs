namespace ModalAnalysis
{
	partial class Stability_Analysis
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

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.panelLeft = new System.Windows.Forms.Panel();
			this.panelPlot = new System.Windows.Forms.Panel();
			this.checkBoxFilterFRF = new System.Windows.Forms.CheckBox();
			this.checkBoxJointFit = new System.Windows.Forms.CheckBox();
			this.checkBoxPolarCalcs = new System.Windows.Forms.CheckBox();
			this.labelNoData = new System.Windows.Forms.Label();
			this.labelGt = new System.Windows.Forms.Label();
			this.numericMsGroupMultiplier = new System.Windows.Forms.NumericUpDown();
			this.splitterRight = new System.Windows.Forms.Splitter();
			this.splitterLeft = new System.Windows.Forms.Splitter();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageStability = new System.Windows.Forms.TabPage();
			this.tabPageCamera = new System.Windows.Forms.TabPage();
			this.panelRight = new System.Windows.Forms.Panel();
			this.splitContPlots = new System.Windows.Forms.SplitContainer();
			this.splitContModes = new System.Windows.Forms.SplitContainer();
			this.splitContLeftCenter = new System.Windows.Forms.SplitContainer();
			this.panelPlot.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericMsGroupMultiplier)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.splitContPlots)).BeginInit();
			this.splitContPlots.Panel1.SuspendLayout();
			this.splitContPlots.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContModes)).BeginInit();
			this.splitContModes.Panel1.SuspendLayout();
			this.splitContModes.Panel2.SuspendLayout();
			this.splitContModes.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContLeftCenter)).BeginInit();
			this.splitContLeftCenter.Panel1.SuspendLayout();
			this.splitContLeftCenter.Panel2.SuspendLayout();
			this.splitContLeftCenter.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelLeft
			// 
			this.panelLeft.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.panelLeft.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelLeft.Location = new System.Drawing.Point(0, 0);
			this.panelLeft.MinimumSize = new System.Drawing.Size(90, 0);
			this.panelLeft.Name = "panelLeft";
			this.panelLeft.Size = new System.Drawing.Size(159, 331);
			this.panelLeft.TabIndex = 0;
			// 
			// panelPlot
			// 
			this.panelPlot.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.panelPlot.Controls.Add(this.labelNoData);
			this.panelPlot.Controls.Add(this.checkBoxFilterFRF);
			this.panelPlot.Controls.Add(this.checkBoxJointFit);
			this.panelPlot.Controls.Add(this.checkBoxPolarCalcs);
			this.panelPlot.Controls.Add(this.labelGt);
			this.panelPlot.Controls.Add(this.numericMsGroupMultiplier);
			this.panelPlot.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelPlot.Location = new System.Drawing.Point(0, 0);
			this.panelPlot.Name = "panelPlot";
			this.panelPlot.Size = new System.Drawing.Size(316, 228);
			this.panelPlot.TabIndex = 3;
			this.panelPlot.Resize += new System.EventHandler(this.panelPlot_Resize);
			// 
			// checkBoxFilterFRF
			// 
			this.checkBoxFilterFRF.AutoSize = true;
			this.checkBoxFilterFRF.Location = new System.Drawing.Point(185, 231);
			this.checkBoxFilterFRF.Name = "checkBoxFilterFRF";
			this.checkBoxFilterFRF.Size = new System.Drawing.Size(71, 17);
			this.checkBoxFilterFRF.TabIndex = 7;
			this.checkBoxFilterFRF.Text = "Filter FRF";
			this.checkBoxFilterFRF.UseVisualStyleBackColor = true;
			this.checkBoxFilterFRF.CheckedChanged += new System.EventHandler(this.checkBoxFilterFRF_CheckedChanged);
			// 
			// checkBoxJointFit
			// 
			this.checkBoxJointFit.AutoSize = true;
			this.checkBoxJointFit.Location = new System.Drawing.Point(185, 208);
			this.checkBoxJointFit.Name = "checkBoxJointFit";
			this.checkBoxJointFit.Size = new System.Drawing.Size(62, 17);
			this.checkBoxJointFit.TabIndex = 6;
			this.checkBoxJointFit.Text = "Joint Fit";
			this.checkBoxJointFit.UseVisualStyleBackColor = true;
			this.checkBoxJointFit.CheckedChanged += new System.EventHandler(this.checkBoxJointFit_CheckedChanged);
			// 
			// checkBoxPolarCalcs
			// 
			this.checkBoxPolarCalcs.AutoSize = true;
			this.checkBoxPolarCalcs.Location = new System.Drawing.Point(185, 185);
			this.checkBoxPolarCalcs.Name = "checkBoxPolarCalcs";
			this.checkBoxPolarCalcs.Size = new System.Drawing.Size(79, 17);
			this.checkBoxPolarCalcs.TabIndex = 5;
			this.checkBoxPolarCalcs.Text = "Polar Calcs";
			this.checkBoxPolarCalcs.UseVisualStyleBackColor = true;
			this.checkBoxPolarCalcs.Visible = false;
			this.checkBoxPolarCalcs.CheckedChanged += new System.EventHandler(this.checkBoxPolarCalcs_CheckedChanged);
			// 
			// labelNoData
			// 
			this.labelNoData.AutoSize = true;
			this.labelNoData.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelNoData.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
			this.labelNoData.Location = new System.Drawing.Point(18, 158);
			this.labelNoData.Name = "labelNoData";
			this.labelNoData.Size = new System.Drawing.Size(330, 24);
			this.labelNoData.TabIndex = 4;
			this.labelNoData.Text = "Please select measurements to the left";
			this.labelNoData.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelNoData.Visible = false;
			// 
			// labelGt
			// 
			this.labelGt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.labelGt.AutoSize = true;
			this.labelGt.Location = new System.Drawing.Point(204, 119);
			this.labelGt.Name = "labelGt";
			this.labelGt.Size = new System.Drawing.Size(106, 13);
			this.labelGt.TabIndex = 3;
			this.labelGt.Text = "MS Group Tolerance";
			this.labelGt.Visible = false;
			// 
			// numericMsGroupMultiplier
			// 
			this.numericMsGroupMultiplier.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.numericMsGroupMultiplier.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numericMsGroupMultiplier.Location = new System.Drawing.Point(236, 135);
			this.numericMsGroupMultiplier.Name = "numericMsGroupMultiplier";
			this.numericMsGroupMultiplier.Size = new System.Drawing.Size(37, 20);
			this.numericMsGroupMultiplier.TabIndex = 2;
			this.numericMsGroupMultiplier.Value = new decimal(new int[] {
			3,
			0,
			0,
			0});
			this.numericMsGroupMultiplier.Visible = false;
			this.numericMsGroupMultiplier.ValueChanged += new System.EventHandler(this.numericMsGroupMultiplier_ValueChanged);
			// 
			// splitterRight
			// 
			this.splitterRight.BackColor = System.Drawing.SystemColors.ControlLight;
			this.splitterRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitterRight.Enabled = false;
			this.splitterRight.Location = new System.Drawing.Point(583, 0);
			this.splitterRight.Name = "splitterRight";
			this.splitterRight.Size = new System.Drawing.Size(1, 331);
			this.splitterRight.TabIndex = 0;
			this.splitterRight.TabStop = false;
			// 
			// splitterLeft
			// 
			this.splitterLeft.BackColor = System.Drawing.SystemColors.ControlLight;
			this.splitterLeft.Location = new System.Drawing.Point(0, 0);
			this.splitterLeft.Name = "splitterLeft";
			this.splitterLeft.Size = new System.Drawing.Size(1, 331);
			this.splitterLeft.TabIndex = 0;
			this.splitterLeft.TabStop = false;
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageStability);
			this.tabControl.Controls.Add(this.tabPageCamera);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(200, 100);
			this.tabControl.TabIndex = 0;
			this.tabControl.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl_Deselecting);
			// 
			// tabPageStability
			// 
			this.tabPageStability.Controls.Add(this.splitContModes);
			this.tabPageStability.Location = new System.Drawing.Point(0, 0);
			this.tabPageStability.Name = "tabPageStability";
			this.tabPageStability.Size = new System.Drawing.Size(200, 100);
			this.tabPageStability.TabIndex = 0;
			this.tabPageStability.Text = "Stability";
			// 
			// tabPageCamera
			// 
			this.tabPageCamera.Location = new System.Drawing.Point(0, 0);
			this.tabPageCamera.Name = "tabPageCamera";
			this.tabPageCamera.Size = new System.Drawing.Size(200, 100);
			this.tabPageCamera.TabIndex = 0;
			this.tabPageCamera.Text = "Camera";
			// 
			// panelRight
			// 
			this.panelRight.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelRight.Location = new System.Drawing.Point(0, 0);
			this.panelRight.MinimumSize = new System.Drawing.Size(100, 0);
			this.panelRight.Name = "panelRight";
			this.panelRight.Size = new System.Drawing.Size(100, 331);
			this.panelRight.TabIndex = 2;
			// 
			// splitContPlots
			// 
			this.splitContPlots.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.splitContPlots.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContPlots.Location = new System.Drawing.Point(0, 0);
			this.splitContPlots.Name = "splitContPlots";
			this.splitContPlots.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContPlots.Panel1
			// 
			this.splitContPlots.Panel1.Controls.Add(this.panelPlot);
			// 
			// splitContPlots.Panel2
			// 
			this.splitContPlots.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.splitContPlots.Size = new System.Drawing.Size(316, 331);
			this.splitContPlots.SplitterDistance = 228;
			this.splitContPlots.TabIndex = 8;
			// 
			// splitContModes
			// 
			this.splitContModes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContModes.Location = new System.Drawing.Point(1, 0);
			this.splitContModes.Name = "splitContModes";
			// 
			// splitContModes.Panel1
			// 
			this.splitContModes.Panel1.Controls.Add(this.splitContLeftCenter);
			// 
			// splitContModes.Panel2
			// 
			this.splitContModes.Panel2.Controls.Add(this.panelRight);
			this.splitContModes.Size = new System.Drawing.Size(582, 331);
			this.splitContModes.SplitterDistance = 479;
			this.splitContModes.TabIndex = 9;
			// 
			// splitContLeftCenter
			// 
			this.splitContLeftCenter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContLeftCenter.Location = new System.Drawing.Point(0, 0);
			this.splitContLeftCenter.Name = "splitContLeftCenter";
			// 
			// splitContLeftCenter.Panel1
			// 
			this.splitContLeftCenter.Panel1.Controls.Add(this.panelLeft);
			// 
			// splitContLeftCenter.Panel2
			// 
			this.splitContLeftCenter.Panel2.Controls.Add(this.splitContPlots);
			this.splitContLeftCenter.Size = new System.Drawing.Size(479, 331);
			this.splitContLeftCenter.SplitterDistance = 159;
			this.splitContLeftCenter.TabIndex = 10;
			// 
			// Stability_Analysis
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.splitterLeft);
			this.Controls.Add(this.splitterRight);
			this.Name = "Stability_Analysis";
			this.Size = new System.Drawing.Size(584, 331);
			this.panelPlot.ResumeLayout(false);
			this.panelPlot.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericMsGroupMultiplier)).EndInit();
			this.splitContPlots.Panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContPlots)).EndInit();
			this.splitContPlots.ResumeLayout(false);
			this.splitContModes.Panel1.ResumeLayout(false);
			this.splitContModes.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContModes)).EndInit();
			this.splitContModes.ResumeLayout(false);
			this.splitContLeftCenter.Panel1.ResumeLayout(false);
			this.splitContLeftCenter.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContLeftCenter)).EndInit();
			this.splitContLeftCenter.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Panel panelLeft;
		private System.Windows.Forms.Panel panelPlot;
		private System.Windows.Forms.Splitter splitterRight;
		private System.Windows.Forms.Splitter splitterLeft;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageStability;
		private System.Windows.Forms.TabPage tabPageCamera;
		private System.Windows.Forms.Panel panelRight;
		private System.Windows.Forms.NumericUpDown numericMsGroupMultiplier;
		private System.Windows.Forms.Label labelGt;
		private System.Windows.Forms.Label labelNoData;
		private System.Windows.Forms.CheckBox checkBoxPolarCalcs;
		private System.Windows.Forms.CheckBox checkBoxFilterFRF;
		private System.Windows.Forms.CheckBox checkBoxJointFit;
		private System.Windows.Forms.SplitContainer splitContPlots;
		private System.Windows.Forms.SplitContainer splitContModes;
		private System.Windows.Forms.SplitContainer splitContLeftCenter;
	}
}
