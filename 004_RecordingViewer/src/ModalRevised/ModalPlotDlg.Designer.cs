namespace RecordingViewer.ModalRevised
{
    partial class ModalPlotDlg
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.plotView1 = new OxyPlot.WindowsForms.PlotView();
            this.labelSensor = new System.Windows.Forms.Label();
            this.labelSource = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.labelUnits = new System.Windows.Forms.Label();
            this.cbDataset = new System.Windows.Forms.ComboBox();
            this.cbPlotType = new System.Windows.Forms.ComboBox();
            this.cbFreqUnits = new System.Windows.Forms.ComboBox();
            this.btnContinue = new System.Windows.Forms.Button();
            this.btnDiscard = new System.Windows.Forms.Button();
            this.btnWindowSettings = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.IdCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IncludeCol = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.cbSignalType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbShowReference = new System.Windows.Forms.CheckBox();
            this.cbSyncCorrect = new System.Windows.Forms.CheckBox();
            this.cbTimeUnits = new System.Windows.Forms.ComboBox();
            this.cbRoi = new System.Windows.Forms.ComboBox();
            this.cbDisplayUnits = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbInvertOutputInput = new System.Windows.Forms.CheckBox();
            this.btnFRFMap = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // plotView1
            // 
            this.plotView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plotView1.Location = new System.Drawing.Point(81, 50);
            this.plotView1.Name = "plotView1";
            this.plotView1.PanCursor = System.Windows.Forms.Cursors.Hand;
            this.plotView1.Size = new System.Drawing.Size(941, 544);
            this.plotView1.TabIndex = 0;
            this.plotView1.Text = "plotView1";
            this.plotView1.ZoomHorizontalCursor = System.Windows.Forms.Cursors.SizeWE;
            this.plotView1.ZoomRectangleCursor = System.Windows.Forms.Cursors.SizeNWSE;
            this.plotView1.ZoomVerticalCursor = System.Windows.Forms.Cursors.SizeNS;
            // 
            // labelSensor
            // 
            this.labelSensor.AutoSize = true;
            this.labelSensor.Location = new System.Drawing.Point(402, 6);
            this.labelSensor.Name = "labelSensor";
            this.labelSensor.Size = new System.Drawing.Size(26, 13);
            this.labelSensor.TabIndex = 2;
            this.labelSensor.Text = "ROI";
            // 
            // labelSource
            // 
            this.labelSource.AutoSize = true;
            this.labelSource.Location = new System.Drawing.Point(484, 6);
            this.labelSource.Name = "labelSource";
            this.labelSource.Size = new System.Drawing.Size(58, 13);
            this.labelSource.TabIndex = 3;
            this.labelSource.Text = "Orientation";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(259, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(25, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Plot";
            // 
            // labelUnits
            // 
            this.labelUnits.AutoSize = true;
            this.labelUnits.Location = new System.Drawing.Point(614, 6);
            this.labelUnits.Name = "labelUnits";
            this.labelUnits.Size = new System.Drawing.Size(26, 13);
            this.labelUnits.TabIndex = 6;
            this.labelUnits.Text = "Axis";
            // 
            // cbDataset
            // 
            this.cbDataset.FormattingEnabled = true;
            this.cbDataset.Location = new System.Drawing.Point(546, 4);
            this.cbDataset.Name = "cbDataset";
            this.cbDataset.Size = new System.Drawing.Size(65, 21);
            this.cbDataset.TabIndex = 9;
            // 
            // cbPlotType
            // 
            this.cbPlotType.FormattingEnabled = true;
            this.cbPlotType.Location = new System.Drawing.Point(285, 4);
            this.cbPlotType.Name = "cbPlotType";
            this.cbPlotType.Size = new System.Drawing.Size(116, 21);
            this.cbPlotType.TabIndex = 10;
            // 
            // cbFreqUnits
            // 
            this.cbFreqUnits.FormattingEnabled = true;
            this.cbFreqUnits.Location = new System.Drawing.Point(643, 4);
            this.cbFreqUnits.Name = "cbFreqUnits";
            this.cbFreqUnits.Size = new System.Drawing.Size(63, 21);
            this.cbFreqUnits.TabIndex = 11;
            // 
            // btnContinue
            // 
            this.btnContinue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnContinue.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnContinue.Location = new System.Drawing.Point(866, 600);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(156, 44);
            this.btnContinue.TabIndex = 12;
            this.btnContinue.Text = "Continue";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // btnDiscard
            // 
            this.btnDiscard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDiscard.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnDiscard.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDiscard.Location = new System.Drawing.Point(15, 600);
            this.btnDiscard.Name = "btnDiscard";
            this.btnDiscard.Size = new System.Drawing.Size(156, 44);
            this.btnDiscard.TabIndex = 13;
            this.btnDiscard.Text = "Discard ID";
            this.btnDiscard.UseVisualStyleBackColor = true;
            this.btnDiscard.Click += new System.EventHandler(this.btnDiscard_Click_1);
            // 
            // btnWindowSettings
            // 
            this.btnWindowSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnWindowSettings.Location = new System.Drawing.Point(925, 2);
            this.btnWindowSettings.Name = "btnWindowSettings";
            this.btnWindowSettings.Size = new System.Drawing.Size(96, 23);
            this.btnWindowSettings.TabIndex = 14;
            this.btnWindowSettings.Text = "Window Settings";
            this.btnWindowSettings.UseVisualStyleBackColor = true;
            this.btnWindowSettings.Click += new System.EventHandler(this.btnWindowSettings_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IdCol,
            this.IncludeCol});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView1.Location = new System.Drawing.Point(15, 50);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
            this.dataGridView1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.Size = new System.Drawing.Size(60, 492);
            this.dataGridView1.TabIndex = 15;
            // 
            // IdCol
            // 
            this.IdCol.Frozen = true;
            this.IdCol.HeaderText = "ID";
            this.IdCol.Name = "IdCol";
            this.IdCol.Width = 30;
            // 
            // IncludeCol
            // 
            this.IncludeCol.Frozen = true;
            this.IncludeCol.HeaderText = "";
            this.IncludeCol.Name = "IncludeCol";
            this.IncludeCol.Width = 30;
            // 
            // cbSignalType
            // 
            this.cbSignalType.FormattingEnabled = true;
            this.cbSignalType.Location = new System.Drawing.Point(50, 4);
            this.cbSignalType.Name = "cbSignalType";
            this.cbSignalType.Size = new System.Drawing.Size(74, 21);
            this.cbSignalType.TabIndex = 17;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(36, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "Signal";
            // 
            // cbShowReference
            // 
            this.cbShowReference.AutoSize = true;
            this.cbShowReference.Location = new System.Drawing.Point(712, 27);
            this.cbShowReference.Name = "cbShowReference";
            this.cbShowReference.Size = new System.Drawing.Size(106, 17);
            this.cbShowReference.TabIndex = 19;
            this.cbShowReference.Text = "Show Reference";
            this.cbShowReference.UseVisualStyleBackColor = true;
            // 
            // cbSyncCorrect
            // 
            this.cbSyncCorrect.AutoSize = true;
            this.cbSyncCorrect.Checked = true;
            this.cbSyncCorrect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbSyncCorrect.Location = new System.Drawing.Point(832, 4);
            this.cbSyncCorrect.Name = "cbSyncCorrect";
            this.cbSyncCorrect.Size = new System.Drawing.Size(87, 17);
            this.cbSyncCorrect.TabIndex = 20;
            this.cbSyncCorrect.Text = "Sync Correct";
            this.cbSyncCorrect.UseVisualStyleBackColor = true;
            this.cbSyncCorrect.Visible = false;
            this.cbSyncCorrect.CheckedChanged += new System.EventHandler(this.cbSyncCorrect_CheckedChanged);
            // 
            // cbTimeUnits
            // 
            this.cbTimeUnits.FormattingEnabled = true;
            this.cbTimeUnits.Location = new System.Drawing.Point(643, 4);
            this.cbTimeUnits.Name = "cbTimeUnits";
            this.cbTimeUnits.Size = new System.Drawing.Size(63, 21);
            this.cbTimeUnits.TabIndex = 21;
            // 
            // cbRoi
            // 
            this.cbRoi.FormattingEnabled = true;
            this.cbRoi.Location = new System.Drawing.Point(432, 4);
            this.cbRoi.Name = "cbRoi";
            this.cbRoi.Size = new System.Drawing.Size(49, 21);
            this.cbRoi.TabIndex = 22;
            // 
            // cbDisplayUnits
            // 
            this.cbDisplayUnits.FormattingEnabled = true;
            this.cbDisplayUnits.Location = new System.Drawing.Point(163, 4);
            this.cbDisplayUnits.Name = "cbDisplayUnits";
            this.cbDisplayUnits.Size = new System.Drawing.Size(90, 21);
            this.cbDisplayUnits.TabIndex = 24;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(131, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(31, 13);
            this.label2.TabIndex = 23;
            this.label2.Text = "Units";
            // 
            // cbInvertOutputInput
            // 
            this.cbInvertOutputInput.AutoSize = true;
            this.cbInvertOutputInput.Location = new System.Drawing.Point(712, 4);
            this.cbInvertOutputInput.Name = "cbInvertOutputInput";
            this.cbInvertOutputInput.Size = new System.Drawing.Size(117, 17);
            this.cbInvertOutputInput.TabIndex = 25;
            this.cbInvertOutputInput.Text = "Invert Output/Input";
            this.cbInvertOutputInput.UseVisualStyleBackColor = true;
            this.cbInvertOutputInput.CheckedChanged += new System.EventHandler(this.cbInvertOutputInput_CheckedChanged);
            // 
            // btnFRFMap
            // 
            this.btnFRFMap.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFRFMap.Location = new System.Drawing.Point(925, 27);
            this.btnFRFMap.Name = "btnFRFMap";
            this.btnFRFMap.Size = new System.Drawing.Size(96, 23);
            this.btnFRFMap.TabIndex = 26;
            this.btnFRFMap.Text = "FRF Map";
            this.btnFRFMap.UseVisualStyleBackColor = true;
            this.btnFRFMap.Click += new System.EventHandler(this.btnFRFMap_Click);
            // 
            // ModalPlotDlg
            // 
            this.AcceptButton = this.btnContinue;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnDiscard;
            this.ClientSize = new System.Drawing.Size(1034, 675);
            this.Controls.Add(this.btnFRFMap);
            this.Controls.Add(this.cbInvertOutputInput);
            this.Controls.Add(this.cbDisplayUnits);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbRoi);
            this.Controls.Add(this.cbTimeUnits);
            this.Controls.Add(this.cbSyncCorrect);
            this.Controls.Add(this.cbShowReference);
            this.Controls.Add(this.cbSignalType);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.btnWindowSettings);
            this.Controls.Add(this.btnDiscard);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.cbFreqUnits);
            this.Controls.Add(this.cbPlotType);
            this.Controls.Add(this.cbDataset);
            this.Controls.Add(this.labelUnits);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.labelSource);
            this.Controls.Add(this.labelSensor);
            this.Controls.Add(this.plotView1);
            this.MinimumSize = new System.Drawing.Size(1050, 691);
            this.Name = "ModalPlotDlg";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private OxyPlot.WindowsForms.PlotView plotView1;
        private System.Windows.Forms.Label labelSensor;
        private System.Windows.Forms.Label labelSource;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label labelUnits;
        private System.Windows.Forms.ComboBox cbDataset;
        private System.Windows.Forms.ComboBox cbPlotType;
        private System.Windows.Forms.ComboBox cbFreqUnits;
        private System.Windows.Forms.Button btnContinue;
        private System.Windows.Forms.Button btnDiscard;
        private System.Windows.Forms.Button btnWindowSettings;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn IdCol;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IncludeCol;
        private System.Windows.Forms.ComboBox cbSignalType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbShowReference;
        private System.Windows.Forms.CheckBox cbSyncCorrect;
        private System.Windows.Forms.ComboBox cbTimeUnits;
        private System.Windows.Forms.ComboBox cbRoi;
        private System.Windows.Forms.ComboBox cbDisplayUnits;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox cbInvertOutputInput;
        private System.Windows.Forms.Button btnFRFMap;
    }
}
