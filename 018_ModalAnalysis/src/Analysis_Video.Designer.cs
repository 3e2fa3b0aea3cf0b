namespace ModalAnalysis
{
	partial class Analysis_Video
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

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
			this.panelLeft = new System.Windows.Forms.Panel();
			this.panelModeShapes = new System.Windows.Forms.Panel();
			this.listViewFrequencies = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.splitterHorz = new System.Windows.Forms.Splitter();
			this.panelMeasLoc = new System.Windows.Forms.Panel();
			this.panelVideo = new System.Windows.Forms.Panel();
			this.panelPlaybackSpeed = new System.Windows.Forms.Panel();
			this.panelAmplification = new System.Windows.Forms.Panel();
			this.panelPlaybackControls = new System.Windows.Forms.Panel();
			this.labelDuration = new System.Windows.Forms.Label();
			this.textBoxCurrent = new System.Windows.Forms.TextBox();
			this.labelCurrent = new System.Windows.Forms.Label();
			this.panelImageControl = new System.Windows.Forms.Panel();
			this.splitterVert = new System.Windows.Forms.Splitter();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panelRecInfo = new System.Windows.Forms.Panel();
			this.panelLeft.SuspendLayout();
			this.panelModeShapes.SuspendLayout();
			this.panelVideo.SuspendLayout();
			this.panelPlaybackControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelLeft
			// 
			this.panelLeft.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.panelLeft.Controls.Add(this.panelModeShapes);
			this.panelLeft.Controls.Add(this.splitterHorz);
			this.panelLeft.Controls.Add(this.panelMeasLoc);
			this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelLeft.Location = new System.Drawing.Point(0, 0);
			this.panelLeft.MaximumSize = new System.Drawing.Size(200, 0);
			this.panelLeft.MinimumSize = new System.Drawing.Size(100, 0);
			this.panelLeft.Name = "panelLeft";
			this.panelLeft.Size = new System.Drawing.Size(200, 408);
			this.panelLeft.TabIndex = 0;
			// 
			// panelModeShapes
			// 
			this.panelModeShapes.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.panelModeShapes.Controls.Add(this.listViewFrequencies);
			this.panelModeShapes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelModeShapes.Location = new System.Drawing.Point(0, 0);
			this.panelModeShapes.Name = "panelModeShapes";
			this.panelModeShapes.Size = new System.Drawing.Size(200, 205);
			this.panelModeShapes.TabIndex = 0;
			// 
			// listViewFrequencies
			// 
			this.listViewFrequencies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1});
			this.listViewFrequencies.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewFrequencies.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewFrequencies.HideSelection = false;
			this.listViewFrequencies.Location = new System.Drawing.Point(0, 0);
			this.listViewFrequencies.MultiSelect = false;
			this.listViewFrequencies.Name = "listViewFrequencies";
			this.listViewFrequencies.Size = new System.Drawing.Size(200, 205);
			this.listViewFrequencies.TabIndex = 0;
			this.listViewFrequencies.UseCompatibleStateImageBehavior = false;
			this.listViewFrequencies.View = System.Windows.Forms.View.Details;
			this.listViewFrequencies.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.ListViewFrequencies_ItemSelectionChanged);
			this.listViewFrequencies.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listViewFrequencies_MouseDown);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Frequency";
			this.columnHeader1.Width = 140;
			// 
			// splitterHorz
			// 
			this.splitterHorz.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splitterHorz.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitterHorz.Location = new System.Drawing.Point(0, 205);
			this.splitterHorz.Name = "splitterHorz";
			this.splitterHorz.Size = new System.Drawing.Size(200, 3);
			this.splitterHorz.TabIndex = 0;
			this.splitterHorz.TabStop = false;
			// 
			// panelMeasLoc
			// 
			this.panelMeasLoc.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.panelMeasLoc.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelMeasLoc.Location = new System.Drawing.Point(0, 208);
			this.panelMeasLoc.Name = "panelMeasLoc";
			this.panelMeasLoc.Size = new System.Drawing.Size(200, 200);
			this.panelMeasLoc.TabIndex = 1;
			// 
			// panelVideo
			// 
			this.panelVideo.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.panelVideo.Controls.Add(this.panelRecInfo);
			this.panelVideo.Controls.Add(this.panelPlaybackSpeed);
			this.panelVideo.Controls.Add(this.panelAmplification);
			this.panelVideo.Controls.Add(this.panelPlaybackControls);
			this.panelVideo.Controls.Add(this.panelImageControl);
			this.panelVideo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelVideo.Location = new System.Drawing.Point(203, 0);
			this.panelVideo.Name = "panelVideo";
			this.panelVideo.Size = new System.Drawing.Size(475, 408);
			this.panelVideo.TabIndex = 1;
			this.panelVideo.Resize += new System.EventHandler(this.panelVideo_Resize);
			// 
			// panelPlaybackSpeed
			// 
			this.panelPlaybackSpeed.Location = new System.Drawing.Point(425, 193);
			this.panelPlaybackSpeed.Name = "panelPlaybackSpeed";
			this.panelPlaybackSpeed.Size = new System.Drawing.Size(48, 122);
			this.panelPlaybackSpeed.TabIndex = 3;
			// 
			// panelAmplification
			// 
			this.panelAmplification.Location = new System.Drawing.Point(426, 40);
			this.panelAmplification.Name = "panelAmplification";
			this.panelAmplification.Size = new System.Drawing.Size(48, 150);
			this.panelAmplification.TabIndex = 2;
			// 
			// panelPlaybackControls
			// 
			this.panelPlaybackControls.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.panelPlaybackControls.Controls.Add(this.labelDuration);
			this.panelPlaybackControls.Controls.Add(this.textBoxCurrent);
			this.panelPlaybackControls.Controls.Add(this.labelCurrent);
			this.panelPlaybackControls.Location = new System.Drawing.Point(3, 321);
			this.panelPlaybackControls.Name = "panelPlaybackControls";
			this.panelPlaybackControls.Size = new System.Drawing.Size(469, 84);
			this.panelPlaybackControls.TabIndex = 1;
			this.panelPlaybackControls.Resize += new System.EventHandler(this.panelPlaybackControls_Resize);
			// 
			// labelDuration
			// 
			this.labelDuration.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelDuration.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelDuration.Location = new System.Drawing.Point(383, 48);
			this.labelDuration.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelDuration.Name = "labelDuration";
			this.labelDuration.Size = new System.Drawing.Size(55, 18);
			this.labelDuration.TabIndex = 14;
			this.labelDuration.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxCurrent
			// 
			this.textBoxCurrent.Location = new System.Drawing.Point(95, 46);
			this.textBoxCurrent.Name = "textBoxCurrent";
			this.textBoxCurrent.Size = new System.Drawing.Size(50, 20);
			this.textBoxCurrent.TabIndex = 1;
			this.textBoxCurrent.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxCurrent_KeyDown);
			this.textBoxCurrent.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxCurrent_KeyPress);
			this.textBoxCurrent.Leave += new System.EventHandler(this.textBoxCurrent_Leave);
			// 
			// labelCurrent
			// 
			this.labelCurrent.AutoSize = true;
			this.labelCurrent.Location = new System.Drawing.Point(100, 50);
			this.labelCurrent.Name = "labelCurrent";
			this.labelCurrent.Size = new System.Drawing.Size(35, 13);
			this.labelCurrent.TabIndex = 0;
			this.labelCurrent.Text = "label1";
			this.labelCurrent.Click += new System.EventHandler(this.labelCurrent_Click);
			// 
			// panelImageControl
			// 
			this.panelImageControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.panelImageControl.Location = new System.Drawing.Point(3, 3);
			this.panelImageControl.Name = "panelImageControl";
			this.panelImageControl.Size = new System.Drawing.Size(422, 312);
			this.panelImageControl.TabIndex = 0;
			// 
			// splitterVert
			// 
			this.splitterVert.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splitterVert.Location = new System.Drawing.Point(200, 0);
			this.splitterVert.Name = "splitterVert";
			this.splitterVert.Size = new System.Drawing.Size(3, 408);
			this.splitterVert.TabIndex = 0;
			this.splitterVert.TabStop = false;
			// 
			// panelRecInfo
			// 
			this.panelRecInfo.Location = new System.Drawing.Point(434, 4);
			this.panelRecInfo.Name = "panelRecInfo";
			this.panelRecInfo.Size = new System.Drawing.Size(32, 32);
			this.panelRecInfo.TabIndex = 4;
			// 
			// Analysis_Video
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelVideo);
			this.Controls.Add(this.splitterVert);
			this.Controls.Add(this.panelLeft);
			this.Name = "Analysis_Video";
			this.Size = new System.Drawing.Size(678, 408);
			this.Load += new System.EventHandler(this.Analysis_Video_Load);
			this.panelLeft.ResumeLayout(false);
			this.panelModeShapes.ResumeLayout(false);
			this.panelVideo.ResumeLayout(false);
			this.panelPlaybackControls.ResumeLayout(false);
			this.panelPlaybackControls.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Panel panelLeft;
		private System.Windows.Forms.Splitter splitterVert;
		private System.Windows.Forms.Panel panelVideo;
		private System.Windows.Forms.Panel panelMeasLoc;
		private System.Windows.Forms.Splitter splitterHorz;
		private System.Windows.Forms.Panel panelModeShapes;
		private System.Windows.Forms.ListView listViewFrequencies;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Panel panelPlaybackControls;
		private System.Windows.Forms.Panel panelImageControl;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TextBox textBoxCurrent;
		private System.Windows.Forms.Label labelCurrent;
		private System.Windows.Forms.Panel panelPlaybackSpeed;
		private System.Windows.Forms.Panel panelAmplification;
		private System.Windows.Forms.Label labelDuration;
		private System.Windows.Forms.Panel panelRecInfo;
	}
}
