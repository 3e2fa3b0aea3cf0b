namespace QUAVIREX.Shared.Controls
{
    partial class ThresholdEditor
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThresholdEditor));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.chartControl1 = new DevExpress.XtraCharts.ChartControl();
            this.pictureBoxGradient = new System.Windows.Forms.PictureBox();
            this.labelInstruction = new System.Windows.Forms.Label();
            this.panelBrightnessOutline = new System.Windows.Forms.Panel();
            this.panelBrightness = new System.Windows.Forms.Panel();
            this.labelBrightnessMin = new System.Windows.Forms.Label();
            this.labelBrightnessMax = new System.Windows.Forms.Label();
            this.pictureBoxBrightness = new System.Windows.Forms.PictureBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonAuto = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGradient)).BeginInit();
            this.panelBrightnessOutline.SuspendLayout();
            this.panelBrightness.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBrightness)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(412, 325);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(91, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(14, 325);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(91, 23);
            this.buttonReset.TabIndex = 11;
            this.buttonReset.Text = "Reset";
            this.buttonReset.UseVisualStyleBackColor = false;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // chartControl1
            // 
            this.chartControl1.DataBindings = null;
            this.chartControl1.Legend.Name = "Default Legend";
            this.chartControl1.Location = new System.Drawing.Point(16, 39);
            this.chartControl1.Name = "chartControl1";
            this.chartControl1.PaletteName = "Histogram";
            this.chartControl1.PaletteRepository.Add("Histogram", new DevExpress.XtraCharts.Palette("Histogram", DevExpress.XtraCharts.PaletteScaleMode.Repeat, new DevExpress.XtraCharts.PaletteEntry[] {
                new DevExpress.XtraCharts.PaletteEntry(System.Drawing.Color.FromArgb(255, 75, 5), System.Drawing.Color.FromArgb(255, 75, 5)),
                new DevExpress.XtraCharts.PaletteEntry(System.Drawing.Color.FromArgb(75, 255, 75), System.Drawing.Color.FromArgb(75, 255, 75))}));
            this.chartControl1.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.chartControl1.Size = new System.Drawing.Size(526, 243);
            this.chartControl1.TabIndex = 17;
            // 
            // pictureBoxGradient
            // 
            this.pictureBoxGradient.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxGradient.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxGradient.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxGradient.Image")));
            this.pictureBoxGradient.InitialImage = null;
            this.pictureBoxGradient.Location = new System.Drawing.Point(25, 290);
            this.pictureBoxGradient.Name = "pictureBoxGradient";
            this.pictureBoxGradient.Size = new System.Drawing.Size(505, 25);
            this.pictureBoxGradient.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxGradient.TabIndex = 18;
            this.pictureBoxGradient.TabStop = false;
            // 
            // labelInstruction
            // 
            this.labelInstruction.Location = new System.Drawing.Point(12, 2);
            this.labelInstruction.Name = "labelInstruction";
            this.labelInstruction.Size = new System.Drawing.Size(685, 34);
            this.labelInstruction.TabIndex = 19;
            this.labelInstruction.Text = "Drag upper and lower threshold values to adjust the portion of the available dynamic range that is mapped for display.";
            this.labelInstruction.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelBrightnessOutline
            // 
            this.panelBrightnessOutline.BackColor = System.Drawing.Color.LightGray;
            this.panelBrightnessOutline.Controls.Add(this.panelBrightness);
            this.panelBrightnessOutline.Location = new System.Drawing.Point(549, 39);
            this.panelBrightnessOutline.Name = "panelBrightnessOutline";
            this.panelBrightnessOutline.Size = new System.Drawing.Size(48, 243);
            this.panelBrightnessOutline.TabIndex = 20;
            // 
            // panelBrightness
            // 
            this.panelBrightness.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelBrightness.Controls.Add(this.labelBrightnessMin);
            this.panelBrightness.Controls.Add(this.labelBrightnessMax);
            this.panelBrightness.Controls.Add(this.pictureBoxBrightness);
            this.panelBrightness.Location = new System.Drawing.Point(2, 2);
            this.panelBrightness.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelBrightness.Name = "panelBrightness";
            this.panelBrightness.Size = new System.Drawing.Size(44, 239);
            this.panelBrightness.TabIndex = 7;
            // 
            // labelBrightnessMin
            // 
            this.labelBrightnessMin.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelBrightnessMin.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelBrightnessMin.Location = new System.Drawing.Point(1, 213);
            this.labelBrightnessMin.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelBrightnessMin.Name = "labelBrightnessMin";
            this.labelBrightnessMin.Size = new System.Drawing.Size(42, 18);
            this.labelBrightnessMin.TabIndex = 8;
            this.labelBrightnessMin.Text = "Min";
            this.labelBrightnessMin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelBrightnessMax
            // 
            this.labelBrightnessMax.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelBrightnessMax.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelBrightnessMax.Location = new System.Drawing.Point(2, 37);
            this.labelBrightnessMax.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelBrightnessMax.Name = "labelBrightnessMax";
            this.labelBrightnessMax.Size = new System.Drawing.Size(41, 18);
            this.labelBrightnessMax.TabIndex = 7;
            this.labelBrightnessMax.Text = "Max";
            this.labelBrightnessMax.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBoxBrightness
            // 
            this.pictureBoxBrightness.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxBrightness.Location = new System.Drawing.Point(5, 2);
            this.pictureBoxBrightness.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.pictureBoxBrightness.Name = "pictureBoxBrightness";
            this.pictureBoxBrightness.Size = new System.Drawing.Size(34, 34);
            this.pictureBoxBrightness.TabIndex = 0;
            this.pictureBoxBrightness.TabStop = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(509, 325);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(91, 23);
            this.buttonCancel.TabIndex = 21;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // buttonAuto
            // 
            this.buttonAuto.Location = new System.Drawing.Point(111, 325);
            this.buttonAuto.Name = "buttonAuto";
            this.buttonAuto.Size = new System.Drawing.Size(91, 23);
            this.buttonAuto.TabIndex = 22;
            this.buttonAuto.Text = "Auto";
            this.buttonAuto.UseVisualStyleBackColor = false;
            this.buttonAuto.Click += new System.EventHandler(this.buttonAuto_Click);
            // 
            // ThresholdEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(609, 356);
            this.Controls.Add(this.buttonAuto);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.panelBrightnessOutline);
            this.Controls.Add(this.labelInstruction);
            this.Controls.Add(this.pictureBoxGradient);
            this.Controls.Add(this.chartControl1);
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "ThresholdEditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Threshold Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ThresholdEditor_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ThresholdEditor_FormClosed);
            this.Load += new System.EventHandler(this.ThresholdEditor_Load);
            this.Resize += new System.EventHandler(this.ThresholdEditor_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGradient)).EndInit();
            this.panelBrightnessOutline.ResumeLayout(false);
            this.panelBrightness.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBrightness)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Layout used when the touch UI mode is active.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThresholdEditor));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.chartControl1 = new DevExpress.XtraCharts.ChartControl();
            this.pictureBoxGradient = new System.Windows.Forms.PictureBox();
            this.labelInstruction = new System.Windows.Forms.Label();
            this.panelBrightnessOutline = new System.Windows.Forms.Panel();
            this.panelBrightness = new System.Windows.Forms.Panel();
            this.labelBrightnessMin = new System.Windows.Forms.Label();
            this.labelBrightnessMax = new System.Windows.Forms.Label();
            this.pictureBoxBrightness = new System.Windows.Forms.PictureBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonAuto = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGradient)).BeginInit();
            this.panelBrightnessOutline.SuspendLayout();
            this.panelBrightness.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBrightness)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonOK.Location = new System.Drawing.Point(515, 499);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(149, 50);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.buttonReset.Location = new System.Drawing.Point(14, 499);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(149, 50);
            this.buttonReset.TabIndex = 11;
            this.buttonReset.Text = "Reset";
            this.buttonReset.UseVisualStyleBackColor = false;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // chartControl1
            // 
            this.chartControl1.DataBindings = null;
            this.chartControl1.Legend.Name = "Default Legend";
            this.chartControl1.Location = new System.Drawing.Point(16, 39);
            this.chartControl1.Name = "chartControl1";
            this.chartControl1.PaletteName = "Histogram";
            this.chartControl1.PaletteRepository.Add("Histogram", new DevExpress.XtraCharts.Palette("Histogram", DevExpress.XtraCharts.PaletteScaleMode.Repeat, new DevExpress.XtraCharts.PaletteEntry[] {
                new DevExpress.XtraCharts.PaletteEntry(System.Drawing.Color.FromArgb(255, 75, 5), System.Drawing.Color.FromArgb(255, 75, 5)),
                new DevExpress.XtraCharts.PaletteEntry(System.Drawing.Color.FromArgb(75, 255, 75), System.Drawing.Color.FromArgb(75, 255, 75))}));
            this.chartControl1.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.chartControl1.Size = new System.Drawing.Size(545, 287);
            this.chartControl1.TabIndex = 17;
            // 
            // pictureBoxGradient
            // 
            this.pictureBoxGradient.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxGradient.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxGradient.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxGradient.Image")));
            this.pictureBoxGradient.InitialImage = null;
            this.pictureBoxGradient.Location = new System.Drawing.Point(25, 332);
            this.pictureBoxGradient.Name = "pictureBoxGradient";
            this.pictureBoxGradient.Size = new System.Drawing.Size(505, 36);
            this.pictureBoxGradient.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxGradient.TabIndex = 18;
            this.pictureBoxGradient.TabStop = false;
            // 
            // labelInstruction
            // 
            this.labelInstruction.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelInstruction.Location = new System.Drawing.Point(12, 2);
            this.labelInstruction.Name = "labelInstruction";
            this.labelInstruction.Size = new System.Drawing.Size(1008, 34);
            this.labelInstruction.TabIndex = 19;
            this.labelInstruction.Text = "Drag upper and lower threshold values to adjust the portion of the available dynamic range that is mapped for display.";
            this.labelInstruction.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelBrightnessOutline
            // 
            this.panelBrightnessOutline.BackColor = System.Drawing.Color.LightGray;
            this.panelBrightnessOutline.Controls.Add(this.panelBrightness);
            this.panelBrightnessOutline.Location = new System.Drawing.Point(567, 39);
            this.panelBrightnessOutline.Name = "panelBrightnessOutline";
            this.panelBrightnessOutline.Size = new System.Drawing.Size(48, 287);
            this.panelBrightnessOutline.TabIndex = 20;
            // 
            // panelBrightness
            // 
            this.panelBrightness.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelBrightness.Controls.Add(this.labelBrightnessMin);
            this.panelBrightness.Controls.Add(this.labelBrightnessMax);
            this.panelBrightness.Controls.Add(this.pictureBoxBrightness);
            this.panelBrightness.Location = new System.Drawing.Point(2, 2);
            this.panelBrightness.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelBrightness.Name = "panelBrightness";
            this.panelBrightness.Size = new System.Drawing.Size(44, 283);
            this.panelBrightness.TabIndex = 7;
            // 
            // labelBrightnessMin
            // 
            this.labelBrightnessMin.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelBrightnessMin.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelBrightnessMin.Location = new System.Drawing.Point(1, 213);
            this.labelBrightnessMin.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelBrightnessMin.Name = "labelBrightnessMin";
            this.labelBrightnessMin.Size = new System.Drawing.Size(42, 18);
            this.labelBrightnessMin.TabIndex = 8;
            this.labelBrightnessMin.Text = "Min";
            this.labelBrightnessMin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelBrightnessMax
            // 
            this.labelBrightnessMax.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelBrightnessMax.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelBrightnessMax.Location = new System.Drawing.Point(2, 37);
            this.labelBrightnessMax.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelBrightnessMax.Name = "labelBrightnessMax";
            this.labelBrightnessMax.Size = new System.Drawing.Size(41, 18);
            this.labelBrightnessMax.TabIndex = 7;
            this.labelBrightnessMax.Text = "Max";
            this.labelBrightnessMax.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBoxBrightness
            // 
            this.pictureBoxBrightness.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxBrightness.Location = new System.Drawing.Point(5, 2);
            this.pictureBoxBrightness.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.pictureBoxBrightness.Name = "pictureBoxBrightness";
            this.pictureBoxBrightness.Size = new System.Drawing.Size(34, 34);
            this.pictureBoxBrightness.TabIndex = 0;
            this.pictureBoxBrightness.TabStop = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.buttonCancel.Location = new System.Drawing.Point(683, 499);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(149, 50);
            this.buttonCancel.TabIndex = 21;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // buttonAuto
            // 
            this.buttonAuto.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.buttonAuto.Location = new System.Drawing.Point(169, 499);
            this.buttonAuto.Name = "buttonAuto";
            this.buttonAuto.Size = new System.Drawing.Size(149, 50);
            this.buttonAuto.TabIndex = 22;
            this.buttonAuto.Text = "Auto";
            this.buttonAuto.UseVisualStyleBackColor = false;
            this.buttonAuto.Click += new System.EventHandler(this.buttonAuto_Click);
            // 
            // ThresholdEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(844, 561);
            this.Controls.Add(this.buttonAuto);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.panelBrightnessOutline);
            this.Controls.Add(this.labelInstruction);
            this.Controls.Add(this.pictureBoxGradient);
            this.Controls.Add(this.chartControl1);
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(860, 600);
            this.Name = "ThresholdEditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Threshold Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ThresholdEditor_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ThresholdEditor_FormClosed);
            this.Load += new System.EventHandler(this.ThresholdEditor_Load);
            this.Resize += new System.EventHandler(this.ThresholdEditor_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGradient)).EndInit();
            this.panelBrightnessOutline.ResumeLayout(false);
            this.panelBrightness.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBrightness)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonReset;
        private DevExpress.XtraCharts.ChartControl chartControl1;
        private System.Windows.Forms.PictureBox pictureBoxGradient;
        private System.Windows.Forms.Label labelInstruction;
        private System.Windows.Forms.Panel panelBrightnessOutline;
        private System.Windows.Forms.Panel panelBrightness;
        private System.Windows.Forms.Label labelBrightnessMin;
        private System.Windows.Forms.Label labelBrightnessMax;
        private System.Windows.Forms.PictureBox pictureBoxBrightness;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonAuto;
    }
}
