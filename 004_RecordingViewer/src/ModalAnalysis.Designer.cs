namespace RecordingViewer
{
    public partial class ModalAnalysis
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
            this.labelClock0 = new System.Windows.Forms.Label();
            this.labelSamplesPerBuffer = new System.Windows.Forms.Label();
            this.numSamplesPerBuffer = new System.Windows.Forms.NumericUpDown();
            this.buttonStart = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.numSecs = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.numPretrigger = new System.Windows.Forms.NumericUpDown();
            this.label15 = new System.Windows.Forms.Label();
            this.numTriggerLvl = new System.Windows.Forms.NumericUpDown();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.colChannel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colEnable = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colIEPE = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colGain = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colCoupling = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.numFrameSync = new System.Windows.Forms.NumericUpDown();
            this.btnInitCamera = new System.Windows.Forms.Button();
            this.panelImageControlLeft = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.numDistance = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.numFocalLength = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.numWidth = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this.numHeight = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.numAverages = new System.Windows.Forms.NumericUpDown();
            this.buttonSaveData = new System.Windows.Forms.Button();
            this.tbFilename = new System.Windows.Forms.TextBox();
            this.numericMeasID = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.button4 = new System.Windows.Forms.Button();
            this.tbFullPath = new System.Windows.Forms.TextBox();
            this.btnGrab = new System.Windows.Forms.Button();
            this.btnLeft = new System.Windows.Forms.Button();
            this.btnRight = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.numSampleRate = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numSamplesPerBuffer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSecs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPretrigger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTriggerLvl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFrameSync)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDistance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFocalLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAverages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMeasID)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSampleRate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelClock0
            // 
            this.labelClock0.AutoSize = true;
            this.labelClock0.Location = new System.Drawing.Point(7, 202);
            this.labelClock0.Name = "labelClock0";
            this.labelClock0.Size = new System.Drawing.Size(85, 13);
            this.labelClock0.TabIndex = 3;
            this.labelClock0.Text = "Frame Sync (Hz)";
            // 
            // labelSamplesPerBuffer
            // 
            this.labelSamplesPerBuffer.AutoSize = true;
            this.labelSamplesPerBuffer.Location = new System.Drawing.Point(7, 175);
            this.labelSamplesPerBuffer.Name = "labelSamplesPerBuffer";
            this.labelSamplesPerBuffer.Size = new System.Drawing.Size(58, 13);
            this.labelSamplesPerBuffer.TabIndex = 8;
            this.labelSamplesPerBuffer.Text = "Buffer Size";
            // 
            // numSamplesPerBuffer
            // 
            this.numSamplesPerBuffer.Location = new System.Drawing.Point(103, 173);
            this.numSamplesPerBuffer.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numSamplesPerBuffer.Name = "numSamplesPerBuffer";
            this.numSamplesPerBuffer.Size = new System.Drawing.Size(80, 20);
            this.numSamplesPerBuffer.TabIndex = 7;
            this.numSamplesPerBuffer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numSamplesPerBuffer.Value = new decimal(new int[] { 1024, 0, 0, 0 });
            this.numSamplesPerBuffer.ValueChanged += new System.EventHandler(this.config_ValueChanged);
            // 
            // buttonStart
            // 
            this.buttonStart.BackColor = System.Drawing.Color.IndianRed;
            this.buttonStart.Enabled = false;
            this.buttonStart.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonStart.Location = new System.Drawing.Point(12, 234);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(268, 43);
            this.buttonStart.TabIndex = 15;
            this.buttonStart.Text = "Start";
            this.buttonStart.UseVisualStyleBackColor = false;
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 23;
            this.label1.Text = "Duration (s)";
            // 
            // numSecs
            // 
            this.numSecs.DecimalPlaces = 1;
            this.numSecs.Location = new System.Drawing.Point(105, 58);
            this.numSecs.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numSecs.Name = "numSecs";
            this.numSecs.Size = new System.Drawing.Size(80, 20);
            this.numSecs.TabIndex = 22;
            this.numSecs.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numSecs.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 8);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 13);
            this.label7.TabIndex = 30;
            this.label7.Text = "Pretrigger %";
            // 
            // numPretrigger
            // 
            this.numPretrigger.Location = new System.Drawing.Point(105, 6);
            this.numPretrigger.Name = "numPretrigger";
            this.numPretrigger.Size = new System.Drawing.Size(80, 20);
            this.numPretrigger.TabIndex = 29;
            this.numPretrigger.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numPretrigger.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(9, 34);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(85, 13);
            this.label15.TabIndex = 46;
            this.label15.Text = "Trigger Level (V)";
            // 
            // numTriggerLvl
            // 
            this.numTriggerLvl.DecimalPlaces = 2;
            this.numTriggerLvl.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numTriggerLvl.Location = new System.Drawing.Point(105, 32);
            this.numTriggerLvl.Name = "numTriggerLvl";
            this.numTriggerLvl.Size = new System.Drawing.Size(80, 20);
            this.numTriggerLvl.TabIndex = 45;
            this.numTriggerLvl.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numTriggerLvl.Value = new decimal(new int[] { 3, 0, 0, 131072 });
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colChannel,
            this.colEnable,
            this.colIEPE,
            this.colGain,
            this.colCoupling});
            this.dataGridView1.Location = new System.Drawing.Point(0, 15);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridView1.Size = new System.Drawing.Size(268, 110);
            this.dataGridView1.TabIndex = 47;
            // 
            // colChannel
            // 
            this.colChannel.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.colChannel.HeaderText = "Channel";
            this.colChannel.Name = "colChannel";
            this.colChannel.ReadOnly = true;
            this.colChannel.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colChannel.Width = 71;
            // 
            // colEnable
            // 
            this.colEnable.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.colEnable.HeaderText = "Enable";
            this.colEnable.Name = "colEnable";
            this.colEnable.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colEnable.Width = 46;
            // 
            // colIEPE
            // 
            this.colIEPE.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.colIEPE.HeaderText = "IEPE";
            this.colIEPE.Name = "colIEPE";
            this.colIEPE.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colIEPE.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colIEPE.Width = 56;
            // 
            // colGain
            // 
            this.colGain.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colGain.HeaderText = "Gain";
            this.colGain.Items.AddRange(new object[] {
            "1",
            "10"});
            this.colGain.MinimumWidth = 10;
            this.colGain.Name = "colGain";
            this.colGain.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colGain.Width = 35;
            // 
            // colCoupling
            // 
            this.colCoupling.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.colCoupling.HeaderText = "Coupling";
            this.colCoupling.Items.AddRange(new object[] {
            "AC",
            "DC"});
            this.colCoupling.Name = "colCoupling";
            this.colCoupling.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colCoupling.Width = 54;
            // 
            // numFrameSync
            // 
            this.numFrameSync.DecimalPlaces = 2;
            this.numFrameSync.Location = new System.Drawing.Point(103, 200);
            this.numFrameSync.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numFrameSync.Name = "numFrameSync";
            this.numFrameSync.Size = new System.Drawing.Size(80, 20);
            this.numFrameSync.TabIndex = 1;
            this.numFrameSync.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numFrameSync.Value = new decimal(new int[] { 120, 0, 0, 0 });
            this.numFrameSync.ValueChanged += new System.EventHandler(this.numClock0_ValueChanged);
            // 
            // btnInitCamera
            // 
            this.btnInitCamera.Location = new System.Drawing.Point(5, 227);
            this.btnInitCamera.Name = "btnInitCamera";
            this.btnInitCamera.Size = new System.Drawing.Size(80, 23);
            this.btnInitCamera.TabIndex = 48;
            this.btnInitCamera.Text = "Init Camera";
            this.btnInitCamera.UseVisualStyleBackColor = false;
            this.btnInitCamera.Click += new System.EventHandler(this.btnInitCamera_Click);
            // 
            // panelImageControlLeft
            // 
            this.panelImageControlLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelImageControlLeft.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImageControlLeft.Location = new System.Drawing.Point(286, 33);
            this.panelImageControlLeft.Name = "panelImageControlLeft";
            this.panelImageControlLeft.Size = new System.Drawing.Size(1150, 723);
            this.panelImageControlLeft.TabIndex = 50;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 112);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 13);
            this.label2.TabIndex = 52;
            this.label2.Text = "Distance (m)";
            // 
            // numDistance
            // 
            this.numDistance.Location = new System.Drawing.Point(105, 110);
            this.numDistance.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numDistance.Name = "numDistance";
            this.numDistance.Size = new System.Drawing.Size(80, 20);
            this.numDistance.TabIndex = 51;
            this.numDistance.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numDistance.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 138);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(94, 13);
            this.label4.TabIndex = 54;
            this.label4.Text = "Focal Length (mm)";
            // 
            // numFocalLength
            // 
            this.numFocalLength.Location = new System.Drawing.Point(105, 136);
            this.numFocalLength.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numFocalLength.Name = "numFocalLength";
            this.numFocalLength.Size = new System.Drawing.Size(80, 20);
            this.numFocalLength.TabIndex = 53;
            this.numFocalLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numFocalLength.Value = new decimal(new int[] { 50, 0, 0, 0 });
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 256);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 13);
            this.label5.TabIndex = 56;
            this.label5.Text = "Width";
            // 
            // numWidth
            // 
            this.numWidth.Location = new System.Drawing.Point(103, 254);
            this.numWidth.Maximum = new decimal(new int[] { 1920, 0, 0, 0 });
            this.numWidth.Name = "numWidth";
            this.numWidth.Size = new System.Drawing.Size(80, 20);
            this.numWidth.TabIndex = 55;
            this.numWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numWidth.Value = new decimal(new int[] { 1920, 0, 0, 0 });
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(7, 282);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(38, 13);
            this.label8.TabIndex = 58;
            this.label8.Text = "Height";
            // 
            // numHeight
            // 
            this.numHeight.Location = new System.Drawing.Point(103, 280);
            this.numHeight.Maximum = new decimal(new int[] { 1080, 0, 0, 0 });
            this.numHeight.Name = "numHeight";
            this.numHeight.Size = new System.Drawing.Size(80, 20);
            this.numHeight.TabIndex = 57;
            this.numHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numHeight.Value = new decimal(new int[] { 1080, 0, 0, 0 });
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(9, 86);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(52, 13);
            this.label9.TabIndex = 60;
            this.label9.Text = "Averages";
            // 
            // numAverages
            // 
            this.numAverages.Location = new System.Drawing.Point(105, 84);
            this.numAverages.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numAverages.Name = "numAverages";
            this.numAverages.Size = new System.Drawing.Size(80, 20);
            this.numAverages.TabIndex = 59;
            this.numAverages.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numAverages.Value = new decimal(new int[] { 4, 0, 0, 0 });
            // 
            // buttonSaveData
            // 
            this.buttonSaveData.Location = new System.Drawing.Point(15, 114);
            this.buttonSaveData.Name = "buttonSaveData";
            this.buttonSaveData.Size = new System.Drawing.Size(170, 23);
            this.buttonSaveData.TabIndex = 61;
            this.buttonSaveData.Text = "Save Data";
            this.buttonSaveData.UseVisualStyleBackColor = false;
            this.buttonSaveData.Click += new System.EventHandler(this.buttonSaveData_Click);
            // 
            // tbFilename
            // 
            this.tbFilename.Location = new System.Drawing.Point(91, 9);
            this.tbFilename.Name = "tbFilename";
            this.tbFilename.Size = new System.Drawing.Size(106, 20);
            this.tbFilename.TabIndex = 63;
            this.tbFilename.Text = "impact";
            // 
            // numericMeasID
            // 
            this.numericMeasID.Location = new System.Drawing.Point(91, 34);
            this.numericMeasID.Name = "numericMeasID";
            this.numericMeasID.Size = new System.Drawing.Size(35, 20);
            this.numericMeasID.TabIndex = 65;
            this.numericMeasID.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(12, 36);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(79, 13);
            this.label10.TabIndex = 66;
            this.label10.Text = "Measurment ID";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
            this.label11.Location = new System.Drawing.Point(12, 12);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(38, 13);
            this.label11.TabIndex = 67;
            this.label11.Text = "Name:";
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(175, 31);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(22, 23);
            this.button4.TabIndex = 64;
            this.button4.Text = "...";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.dirChange_Click);
            // 
            // tbFullPath
            // 
            this.tbFullPath.Enabled = false;
            this.tbFullPath.Location = new System.Drawing.Point(15, 64);
            this.tbFullPath.Multiline = true;
            this.tbFullPath.Name = "tbFullPath";
            this.tbFullPath.Size = new System.Drawing.Size(170, 42);
            this.tbFullPath.TabIndex = 68;
            // 
            // btnGrab
            // 
            this.btnGrab.Location = new System.Drawing.Point(440, 12);
            this.btnGrab.Name = "btnGrab";
            this.btnGrab.Size = new System.Drawing.Size(75, 23);
            this.btnGrab.TabIndex = 70;
            this.btnGrab.Text = "Capture";
            this.btnGrab.UseVisualStyleBackColor = true;
            this.btnGrab.Click += new System.EventHandler(this.btnGrab_Click);
            // 
            // btnLeft
            // 
            this.btnLeft.Enabled = false;
            this.btnLeft.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnLeft.Location = new System.Drawing.Point(286, 12);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new System.Drawing.Size(75, 23);
            this.btnLeft.TabIndex = 71;
            this.btnLeft.Text = "Left";
            this.btnLeft.UseVisualStyleBackColor = true;
            this.btnLeft.Visible = false;
            this.btnLeft.Click += new System.EventHandler(this.btnLeft_Click);
            // 
            // btnRight
            // 
            this.btnRight.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnRight.Location = new System.Drawing.Point(359, 12);
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new System.Drawing.Size(75, 23);
            this.btnRight.TabIndex = 72;
            this.btnRight.Text = "Right";
            this.btnRight.UseVisualStyleBackColor = true;
            this.btnRight.Visible = false;
            this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.numericUpDown1);
            this.panel1.Controls.Add(this.numPretrigger);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.label15);
            this.panel1.Controls.Add(this.numTriggerLvl);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.numSecs);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.numAverages);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.numFocalLength);
            this.panel1.Controls.Add(this.numDistance);
            this.panel1.Enabled = false;
            this.panel1.Location = new System.Drawing.Point(12, 15);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(268, 213);
            this.panel1.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.label11);
            this.panel2.Controls.Add(this.tbFilename);
            this.panel2.Controls.Add(this.button4);
            this.panel2.Controls.Add(this.label10);
            this.panel2.Controls.Add(this.buttonSaveData);
            this.panel2.Controls.Add(this.tbFullPath);
            this.panel2.Controls.Add(this.numericMeasID);
            this.panel2.Enabled = false;
            this.panel2.Location = new System.Drawing.Point(10, 289);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(268, 146);
            this.panel2.TabIndex = 0;
            this.panel2.Visible = false;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.label3);
            this.panel3.Controls.Add(this.numSampleRate);
            this.panel3.Controls.Add(this.dataGridView1);
            this.panel3.Controls.Add(this.numSamplesPerBuffer);
            this.panel3.Controls.Add(this.labelSamplesPerBuffer);
            this.panel3.Controls.Add(this.labelClock0);
            this.panel3.Controls.Add(this.label8);
            this.panel3.Controls.Add(this.numFrameSync);
            this.panel3.Controls.Add(this.btnInitCamera);
            this.panel3.Controls.Add(this.numHeight);
            this.panel3.Controls.Add(this.numWidth);
            this.panel3.Controls.Add(this.label5);
            this.panel3.Location = new System.Drawing.Point(10, 441);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(270, 315);
            this.panel3.TabIndex = 0;
            this.panel3.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 149);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 13);
            this.label3.TabIndex = 62;
            this.label3.Text = "Sample Rate (Hz)";
            // 
            // numSampleRate
            // 
            this.numSampleRate.DecimalPlaces = 2;
            this.numSampleRate.Location = new System.Drawing.Point(103, 147);
            this.numSampleRate.Maximum = new decimal(new int[] { 48000, 0, 0, 0 });
            this.numSampleRate.Name = "numSampleRate";
            this.numSampleRate.Size = new System.Drawing.Size(80, 20);
            this.numSampleRate.TabIndex = 61;
            this.numSampleRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numSampleRate.Value = new decimal(new int[] { 6000, 0, 0, 0 });
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 164);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(91, 13);
            this.label6.TabIndex = 62;
            this.label6.Text = "Sensitivity (mV/N)";
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.DecimalPlaces = 2;
            this.numericUpDown1.Location = new System.Drawing.Point(105, 162);
            this.numericUpDown1.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(80, 20);
            this.numericUpDown1.TabIndex = 61;
            this.numericUpDown1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDown1.Value = new decimal(new int[] { 225, 0, 0, 131072 });
            // 
            // ModalAnalysis
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1448, 768);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnRight);
            this.Controls.Add(this.btnLeft);
            this.Controls.Add(this.btnGrab);
            this.Controls.Add(this.panelImageControlLeft);
            this.KeyPreview = true;
            this.Name = "ModalAnalysis";
            this.Text = "ModalAnalysis";
            ((System.ComponentModel.ISupportInitialize)(this.numSamplesPerBuffer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSecs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPretrigger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTriggerLvl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFrameSync)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDistance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFocalLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAverages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMeasID)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSampleRate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelClock0;
        private System.Windows.Forms.Label labelSamplesPerBuffer;
        private System.Windows.Forms.NumericUpDown numSamplesPerBuffer;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numSecs;
        private System.Windows.Forms.Button buttonRearm;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown numPretrigger;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.NumericUpDown numTriggerLvl;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn colChannel;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colEnable;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colIEPE;
        private System.Windows.Forms.DataGridViewComboBoxColumn colGain;
        private System.Windows.Forms.DataGridViewComboBoxColumn colCoupling;
        private System.Windows.Forms.NumericUpDown numFrameSync;
        private System.Windows.Forms.Button btnInitCamera;
        private System.Windows.Forms.Panel panelImageControlLeft;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numDistance;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown numFocalLength;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown numWidth;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown numHeight;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.NumericUpDown numAverages;
        private System.Windows.Forms.Button buttonSaveData;
        private System.Windows.Forms.TextBox tbFilename;
        private System.Windows.Forms.NumericUpDown numericMeasID;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.TextBox tbFullPath;
        private System.Windows.Forms.Button btnGrab;
        private System.Windows.Forms.Button btnLeft;
        private System.Windows.Forms.Button btnRight;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numSampleRate;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
    }
}
