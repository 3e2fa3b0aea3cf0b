namespace RecordingViewer
{
    partial class PhaseMapDlg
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
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            buttonCalc = new System.Windows.Forms.Button();
            pictureBoxResult = new System.Windows.Forms.PictureBox();
            textBoxFreq = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            pictureBoxSobelX = new System.Windows.Forms.PictureBox();
            pictureBoxSobelY = new System.Windows.Forms.PictureBox();
            pictureBoxOutput = new System.Windows.Forms.PictureBox();
            checkBoxAmpThreshold = new System.Windows.Forms.CheckBox();
            textBoxThresholdPercent = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            buttonUpdate = new System.Windows.Forms.Button();
            label5 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            label7 = new System.Windows.Forms.Label();
            label8 = new System.Windows.Forms.Label();
            label9 = new System.Windows.Forms.Label();
            label10 = new System.Windows.Forms.Label();
            labelLocX = new System.Windows.Forms.Label();
            labelPixAmp = new System.Windows.Forms.Label();
            labelEdgeAngle = new System.Windows.Forms.Label();
            labelNormPhase = new System.Windows.Forms.Label();
            labelPixPhase = new System.Windows.Forms.Label();
            labelLocY = new System.Windows.Forms.Label();
            buttonMinusX = new System.Windows.Forms.Button();
            buttonPlusX = new System.Windows.Forms.Button();
            buttonMinusY = new System.Windows.Forms.Button();
            buttonPlusY = new System.Windows.Forms.Button();
            label11 = new System.Windows.Forms.Label();
            labelThreshold = new System.Windows.Forms.Label();
            pictureBoxLegend = new System.Windows.Forms.PictureBox();
            checkBoxDebug = new System.Windows.Forms.CheckBox();
            checkBoxDirectionSpecific = new System.Windows.Forms.CheckBox();
            comboBoxDirection = new System.Windows.Forms.ComboBox();
            label2 = new System.Windows.Forms.Label();
            pictureBoxThreshPos = new System.Windows.Forms.PictureBox();
            pictureBoxThreshNeg = new System.Windows.Forms.PictureBox();
            label4 = new System.Windows.Forms.Label();
            trackBarEdgeLevel = new System.Windows.Forms.TrackBar();
            label12 = new System.Windows.Forms.Label();
            label13 = new System.Windows.Forms.Label();
            label14 = new System.Windows.Forms.Label();
            label15 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)pictureBoxResult).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxSobelX).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxSobelY).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxOutput).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxLegend).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxThreshPos).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxThreshNeg).BeginInit();
            ((System.ComponentModel.ISupportInitialize)trackBarEdgeLevel).BeginInit();
            SuspendLayout();
            // 
            // buttonCalc
            // 
            buttonCalc.Location = new System.Drawing.Point(15, 165);
            buttonCalc.Name = "buttonCalc";
            buttonCalc.Size = new System.Drawing.Size(75, 23);
            buttonCalc.TabIndex = 0;
            buttonCalc.Text = "Calculate";
            buttonCalc.UseVisualStyleBackColor = true;
            buttonCalc.Click += buttonCalc_Click;
            // 
            // pictureBoxResult
            // 
            pictureBoxResult.Location = new System.Drawing.Point(286, 10);
            pictureBoxResult.Name = "pictureBoxResult";
            pictureBoxResult.Size = new System.Drawing.Size(197, 92);
            pictureBoxResult.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pictureBoxResult.TabIndex = 3;
            pictureBoxResult.TabStop = false;
            // 
            // textBoxFreq
            // 
            textBoxFreq.Location = new System.Drawing.Point(197, 10);
            textBoxFreq.Name = "textBoxFreq";
            textBoxFreq.Size = new System.Drawing.Size(66, 20);
            textBoxFreq.TabIndex = 13;
            textBoxFreq.Text = "20";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(21, 13);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(110, 13);
            label1.TabIndex = 14;
            label1.Text = "Frequency of Interest:";
            // 
            // pictureBoxSobelX
            // 
            pictureBoxSobelX.BackColor = System.Drawing.SystemColors.Control;
            pictureBoxSobelX.Location = new System.Drawing.Point(13, 223);
            pictureBoxSobelX.Name = "pictureBoxSobelX";
            pictureBoxSobelX.Size = new System.Drawing.Size(197, 173);
            pictureBoxSobelX.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pictureBoxSobelX.TabIndex = 19;
            pictureBoxSobelX.TabStop = false;
            // 
            // pictureBoxSobelY
            // 
            pictureBoxSobelY.BackColor = System.Drawing.SystemColors.Control;
            pictureBoxSobelY.Location = new System.Drawing.Point(215, 223);
            pictureBoxSobelY.Name = "pictureBoxSobelY";
            pictureBoxSobelY.Size = new System.Drawing.Size(188, 172);
            pictureBoxSobelY.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pictureBoxSobelY.TabIndex = 20;
            pictureBoxSobelY.TabStop = false;
            // 
            // pictureBoxOutput
            // 
            pictureBoxOutput.BackColor = System.Drawing.SystemColors.Info;
            pictureBoxOutput.Location = new System.Drawing.Point(13, 401);
            pictureBoxOutput.Name = "pictureBoxOutput";
            pictureBoxOutput.Size = new System.Drawing.Size(791, 275);
            pictureBoxOutput.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pictureBoxOutput.TabIndex = 24;
            pictureBoxOutput.TabStop = false;
            pictureBoxOutput.Click += pictureBoxOutput_Click;
            // 
            // checkBoxAmpThreshold
            // 
            checkBoxAmpThreshold.AutoSize = true;
            checkBoxAmpThreshold.Checked = true;
            checkBoxAmpThreshold.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxAmpThreshold.Location = new System.Drawing.Point(24, 44);
            checkBoxAmpThreshold.Name = "checkBoxAmpThreshold";
            checkBoxAmpThreshold.Size = new System.Drawing.Size(165, 17);
            checkBoxAmpThreshold.TabIndex = 25;
            checkBoxAmpThreshold.Text = "Apply Amplitude Thresholding";
            checkBoxAmpThreshold.UseVisualStyleBackColor = true;
            // 
            // textBoxThresholdPercent
            // 
            textBoxThresholdPercent.Location = new System.Drawing.Point(197, 67);
            textBoxThresholdPercent.Name = "textBoxThresholdPercent";
            textBoxThresholdPercent.Size = new System.Drawing.Size(60, 20);
            textBoxThresholdPercent.TabIndex = 27;
            textBoxThresholdPercent.Text = "80";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(36, 70);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(155, 13);
            label3.TabIndex = 26;
            label3.Text = "Threshold Percentage (% Max):";
            // 
            // buttonUpdate
            // 
            buttonUpdate.Location = new System.Drawing.Point(99, 165);
            buttonUpdate.Name = "buttonUpdate";
            buttonUpdate.Size = new System.Drawing.Size(75, 23);
            buttonUpdate.TabIndex = 28;
            buttonUpdate.Text = "Update";
            buttonUpdate.UseVisualStyleBackColor = true;
            buttonUpdate.Click += buttonUpdate_Click;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(512, 35);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(38, 13);
            label5.TabIndex = 29;
            label5.Text = "Loc X:";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(512, 59);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(38, 13);
            label6.TabIndex = 30;
            label6.Text = "Loc Y:";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(512, 80);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(65, 13);
            label7.TabIndex = 31;
            label7.Text = "Edge Angle:";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(512, 126);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(65, 13);
            label8.TabIndex = 32;
            label8.Text = "Pixel Phase:";
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new System.Drawing.Point(512, 103);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(56, 13);
            label9.TabIndex = 33;
            label9.Text = "Pixel Amp:";
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new System.Drawing.Point(512, 149);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(95, 13);
            label10.TabIndex = 34;
            label10.Text = "Normalized Phase:";
            // 
            // labelLocX
            // 
            labelLocX.AutoSize = true;
            labelLocX.Location = new System.Drawing.Point(609, 35);
            labelLocX.Name = "labelLocX";
            labelLocX.Size = new System.Drawing.Size(13, 13);
            labelLocX.TabIndex = 35;
            labelLocX.Text = "?";
            // 
            // labelPixAmp
            // 
            labelPixAmp.AutoSize = true;
            labelPixAmp.Location = new System.Drawing.Point(609, 103);
            labelPixAmp.Name = "labelPixAmp";
            labelPixAmp.Size = new System.Drawing.Size(13, 13);
            labelPixAmp.TabIndex = 36;
            labelPixAmp.Text = "?";
            // 
            // labelEdgeAngle
            // 
            labelEdgeAngle.AutoSize = true;
            labelEdgeAngle.Location = new System.Drawing.Point(609, 80);
            labelEdgeAngle.Name = "labelEdgeAngle";
            labelEdgeAngle.Size = new System.Drawing.Size(13, 13);
            labelEdgeAngle.TabIndex = 37;
            labelEdgeAngle.Text = "?";
            // 
            // labelNormPhase
            // 
            labelNormPhase.AutoSize = true;
            labelNormPhase.Location = new System.Drawing.Point(609, 149);
            labelNormPhase.Name = "labelNormPhase";
            labelNormPhase.Size = new System.Drawing.Size(13, 13);
            labelNormPhase.TabIndex = 38;
            labelNormPhase.Text = "?";
            // 
            // labelPixPhase
            // 
            labelPixPhase.AutoSize = true;
            labelPixPhase.Location = new System.Drawing.Point(609, 126);
            labelPixPhase.Name = "labelPixPhase";
            labelPixPhase.Size = new System.Drawing.Size(13, 13);
            labelPixPhase.TabIndex = 39;
            labelPixPhase.Text = "?";
            // 
            // labelLocY
            // 
            labelLocY.AutoSize = true;
            labelLocY.Location = new System.Drawing.Point(609, 59);
            labelLocY.Name = "labelLocY";
            labelLocY.Size = new System.Drawing.Size(13, 13);
            labelLocY.TabIndex = 41;
            labelLocY.Text = "?";
            // 
            // buttonMinusX
            // 
            buttonMinusX.Enabled = false;
            buttonMinusX.Location = new System.Drawing.Point(660, 32);
            buttonMinusX.Name = "buttonMinusX";
            buttonMinusX.Size = new System.Drawing.Size(20, 20);
            buttonMinusX.TabIndex = 42;
            buttonMinusX.Text = "-";
            buttonMinusX.UseVisualStyleBackColor = true;
            buttonMinusX.Click += buttonMinusX_Click;
            // 
            // buttonPlusX
            // 
            buttonPlusX.Enabled = false;
            buttonPlusX.Location = new System.Drawing.Point(683, 32);
            buttonPlusX.Name = "buttonPlusX";
            buttonPlusX.Size = new System.Drawing.Size(20, 20);
            buttonPlusX.TabIndex = 43;
            buttonPlusX.Text = "+";
            buttonPlusX.UseVisualStyleBackColor = true;
            buttonPlusX.Click += buttonPlusX_Click;
            // 
            // buttonMinusY
            // 
            buttonMinusY.Enabled = false;
            buttonMinusY.Location = new System.Drawing.Point(660, 55);
            buttonMinusY.Name = "buttonMinusY";
            buttonMinusY.Size = new System.Drawing.Size(20, 20);
            buttonMinusY.TabIndex = 44;
            buttonMinusY.Text = "-";
            buttonMinusY.UseVisualStyleBackColor = true;
            buttonMinusY.Click += buttonMinusY_Click;
            // 
            // buttonPlusY
            // 
            buttonPlusY.Enabled = false;
            buttonPlusY.Location = new System.Drawing.Point(683, 55);
            buttonPlusY.Name = "buttonPlusY";
            buttonPlusY.Size = new System.Drawing.Size(20, 20);
            buttonPlusY.TabIndex = 45;
            buttonPlusY.Text = "+";
            buttonPlusY.UseVisualStyleBackColor = true;
            buttonPlusY.Click += buttonPlusY_Click;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new System.Drawing.Point(498, 175);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(87, 13);
            label11.TabIndex = 46;
            label11.Text = "Threshold Value:";
            // 
            // labelThreshold
            // 
            labelThreshold.AutoSize = true;
            labelThreshold.Location = new System.Drawing.Point(595, 175);
            labelThreshold.Name = "labelThreshold";
            labelThreshold.Size = new System.Drawing.Size(13, 13);
            labelThreshold.TabIndex = 47;
            labelThreshold.Text = "?";
            // 
            // pictureBoxLegend
            // 
            pictureBoxLegend.Location = new System.Drawing.Point(286, 109);
            pictureBoxLegend.Name = "pictureBoxLegend";
            pictureBoxLegend.Size = new System.Drawing.Size(75, 75);
            pictureBoxLegend.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pictureBoxLegend.TabIndex = 48;
            pictureBoxLegend.TabStop = false;
            // 
            // checkBoxDebug
            // 
            checkBoxDebug.AutoSize = true;
            checkBoxDebug.Location = new System.Drawing.Point(496, 10);
            checkBoxDebug.Name = "checkBoxDebug";
            checkBoxDebug.Size = new System.Drawing.Size(154, 17);
            checkBoxDebug.TabIndex = 49;
            checkBoxDebug.Text = "Enable Pixel Level Analysis";
            checkBoxDebug.UseVisualStyleBackColor = true;
            checkBoxDebug.CheckedChanged += checkBoxDebug_CheckedChanged;
            // 
            // checkBoxDirectionSpecific
            // 
            checkBoxDirectionSpecific.AutoSize = true;
            checkBoxDirectionSpecific.Location = new System.Drawing.Point(24, 94);
            checkBoxDirectionSpecific.Name = "checkBoxDirectionSpecific";
            checkBoxDirectionSpecific.Size = new System.Drawing.Size(109, 17);
            checkBoxDirectionSpecific.TabIndex = 50;
            checkBoxDirectionSpecific.Text = "Direction Specific";
            checkBoxDirectionSpecific.UseVisualStyleBackColor = true;
            checkBoxDirectionSpecific.CheckedChanged += checkBoxDirectionSpecific_CheckedChanged;
            // 
            // comboBoxDirection
            // 
            comboBoxDirection.Enabled = false;
            comboBoxDirection.FormattingEnabled = true;
            comboBoxDirection.Items.AddRange(new object[] { "Horiz Edge", "Vertical Edge" });
            comboBoxDirection.Location = new System.Drawing.Point(172, 116);
            comboBoxDirection.Name = "comboBoxDirection";
            comboBoxDirection.Size = new System.Drawing.Size(85, 21);
            comboBoxDirection.TabIndex = 51;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(36, 119);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(52, 13);
            label2.TabIndex = 52;
            label2.Text = "Direction:";
            // 
            // pictureBoxThreshPos
            // 
            pictureBoxThreshPos.BackColor = System.Drawing.SystemColors.Control;
            pictureBoxThreshPos.Location = new System.Drawing.Point(408, 223);
            pictureBoxThreshPos.Name = "pictureBoxThreshPos";
            pictureBoxThreshPos.Size = new System.Drawing.Size(197, 173);
            pictureBoxThreshPos.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pictureBoxThreshPos.TabIndex = 53;
            pictureBoxThreshPos.TabStop = false;
            // 
            // pictureBoxThreshNeg
            // 
            pictureBoxThreshNeg.BackColor = System.Drawing.SystemColors.Control;
            pictureBoxThreshNeg.Location = new System.Drawing.Point(610, 222);
            pictureBoxThreshNeg.Name = "pictureBoxThreshNeg";
            pictureBoxThreshNeg.Size = new System.Drawing.Size(197, 173);
            pictureBoxThreshNeg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pictureBoxThreshNeg.TabIndex = 54;
            pictureBoxThreshNeg.TabStop = false;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(36, 143);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(114, 13);
            label4.TabIndex = 55;
            label4.Text = "Edge Threshold Level:";
            // 
            // trackBarEdgeLevel
            // 
            trackBarEdgeLevel.AutoSize = false;
            trackBarEdgeLevel.Enabled = false;
            trackBarEdgeLevel.LargeChange = 1;
            trackBarEdgeLevel.Location = new System.Drawing.Point(172, 143);
            trackBarEdgeLevel.Maximum = 5;
            trackBarEdgeLevel.Name = "trackBarEdgeLevel";
            trackBarEdgeLevel.Size = new System.Drawing.Size(85, 19);
            trackBarEdgeLevel.TabIndex = 56;
            trackBarEdgeLevel.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new System.Drawing.Point(12, 207);
            label12.Name = "label12";
            label12.Size = new System.Drawing.Size(53, 13);
            label12.TabIndex = 57;
            label12.Text = "Sobel X...";
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new System.Drawing.Point(212, 207);
            label13.Name = "label13";
            label13.Size = new System.Drawing.Size(53, 13);
            label13.TabIndex = 58;
            label13.Text = "Sobel Y...";
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new System.Drawing.Point(405, 207);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(62, 13);
            label14.TabIndex = 59;
            label14.Text = "Edge Pos...";
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Location = new System.Drawing.Point(609, 207);
            label15.Name = "label15";
            label15.Size = new System.Drawing.Size(64, 13);
            label15.TabIndex = 60;
            label15.Text = "Edge Neg...";
            // 
            // PhaseMapDlg
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(818, 686);
            Controls.Add(label15);
            Controls.Add(label14);
            Controls.Add(label13);
            Controls.Add(label12);
            Controls.Add(trackBarEdgeLevel);
            Controls.Add(label4);
            Controls.Add(pictureBoxThreshNeg);
            Controls.Add(pictureBoxThreshPos);
            Controls.Add(label2);
            Controls.Add(comboBoxDirection);
            Controls.Add(checkBoxDirectionSpecific);
            Controls.Add(checkBoxDebug);
            Controls.Add(pictureBoxLegend);
            Controls.Add(labelThreshold);
            Controls.Add(label11);
            Controls.Add(buttonPlusY);
            Controls.Add(buttonMinusY);
            Controls.Add(buttonPlusX);
            Controls.Add(buttonMinusX);
            Controls.Add(labelLocY);
            Controls.Add(labelPixPhase);
            Controls.Add(labelNormPhase);
            Controls.Add(labelEdgeAngle);
            Controls.Add(labelPixAmp);
            Controls.Add(labelLocX);
            Controls.Add(label10);
            Controls.Add(label9);
            Controls.Add(label8);
            Controls.Add(label7);
            Controls.Add(label6);
            Controls.Add(label5);
            Controls.Add(buttonUpdate);
            Controls.Add(textBoxThresholdPercent);
            Controls.Add(label3);
            Controls.Add(checkBoxAmpThreshold);
            Controls.Add(pictureBoxOutput);
            Controls.Add(pictureBoxSobelY);
            Controls.Add(pictureBoxSobelX);
            Controls.Add(label1);
            Controls.Add(textBoxFreq);
            Controls.Add(pictureBoxResult);
            Controls.Add(buttonCalc);
            Name = "PhaseMapDlg";
            Text = "Phase Map Dlg";
            Resize += PhaseMapDlg_Resize;
            ((System.ComponentModel.ISupportInitialize)pictureBoxResult).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxSobelX).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxSobelY).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxOutput).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxLegend).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxThreshPos).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBoxThreshNeg).EndInit();
            ((System.ComponentModel.ISupportInitialize)trackBarEdgeLevel).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button buttonCalc;
        private System.Windows.Forms.PictureBox pictureBoxResult;
        private System.Windows.Forms.TextBox textBoxFreq;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBoxSobelX;
        private System.Windows.Forms.PictureBox pictureBoxSobelY;
        private System.Windows.Forms.PictureBox pictureBoxOutput;
        private System.Windows.Forms.CheckBox checkBoxAmpThreshold;
        private System.Windows.Forms.TextBox textBoxThresholdPercent;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonUpdate;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label labelLocX;
        private System.Windows.Forms.Label labelPixAmp;
        private System.Windows.Forms.Label labelEdgeAngle;
        private System.Windows.Forms.Label labelNormPhase;
        private System.Windows.Forms.Label labelPixPhase;
        private System.Windows.Forms.Label labelLocY;
        private System.Windows.Forms.Button buttonMinusX;
        private System.Windows.Forms.Button buttonPlusX;
        private System.Windows.Forms.Button buttonMinusY;
        private System.Windows.Forms.Button buttonPlusY;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label labelThreshold;
        private System.Windows.Forms.PictureBox pictureBoxLegend;
        private System.Windows.Forms.CheckBox checkBoxDebug;
        private System.Windows.Forms.CheckBox checkBoxDirectionSpecific;
        private System.Windows.Forms.ComboBox comboBoxDirection;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pictureBoxThreshPos;
        private System.Windows.Forms.PictureBox pictureBoxThreshNeg;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TrackBar trackBarEdgeLevel;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
    }
}
