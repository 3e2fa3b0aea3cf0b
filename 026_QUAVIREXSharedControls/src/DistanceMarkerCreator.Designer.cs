namespace QUAVIREX.Shared.Controls
{
    partial class DistanceMarkerCreator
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
            this.labelLocationName = new System.Windows.Forms.Label();
            this.labelDistance = new System.Windows.Forms.Label();
            this.labelColor = new System.Windows.Forms.Label();
            this.labelActive = new System.Windows.Forms.Label();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.panelLocations = new System.Windows.Forms.Panel();
            this.panelDefFind = new System.Windows.Forms.Panel();
            this.comboBoxDefLengthUnit = new System.Windows.Forms.ComboBox();
            this.textBoxDefLength = new System.Windows.Forms.TextBox();
            this.checkBoxDefCalc = new System.Windows.Forms.CheckBox();
            this.textBoxDefDistance = new System.Windows.Forms.TextBox();
            this.textBoxDefName = new System.Windows.Forms.TextBox();
            this.panelDefColor = new System.Windows.Forms.Panel();
            this.radioButtonDefActive = new System.Windows.Forms.RadioButton();
            this.labelCalc = new System.Windows.Forms.Label();
            this.labelLength = new System.Windows.Forms.Label();
            this.labelFind = new System.Windows.Forms.Label();
            this.panelLocations.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelLocationName
            // 
            this.labelLocationName.AutoSize = true;
            this.labelLocationName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLocationName.Location = new System.Drawing.Point(12, 9);
            this.labelLocationName.Name = "labelLocationName";
            this.labelLocationName.Size = new System.Drawing.Size(79, 13);
            this.labelLocationName.TabIndex = 15;
            this.labelLocationName.Text = "Location Name";
            // 
            // labelDistance
            // 
            this.labelDistance.AutoSize = true;
            this.labelDistance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDistance.Location = new System.Drawing.Point(149, 9);
            this.labelDistance.Name = "labelDistance";
            this.labelDistance.Size = new System.Drawing.Size(68, 13);
            this.labelDistance.TabIndex = 16;
            this.labelDistance.Text = "Distance (xx)";
            // 
            // labelColor
            // 
            this.labelColor.AutoSize = true;
            this.labelColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelColor.Location = new System.Drawing.Point(264, 9);
            this.labelColor.Name = "labelColor";
            this.labelColor.Size = new System.Drawing.Size(31, 13);
            this.labelColor.TabIndex = 17;
            this.labelColor.Text = "Color";
            // 
            // labelActive
            // 
            this.labelActive.AutoSize = true;
            this.labelActive.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelActive.Location = new System.Drawing.Point(304, 9);
            this.labelActive.Name = "labelActive";
            this.labelActive.Size = new System.Drawing.Size(37, 13);
            this.labelActive.TabIndex = 18;
            this.labelActive.Text = "Active";
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAdd.BackColor = System.Drawing.SystemColors.ControlLight;
            this.buttonAdd.FlatAppearance.BorderSize = 0;
            this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonAdd.Location = new System.Drawing.Point(0, 0);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(87, 20);
            this.buttonAdd.TabIndex = 4;
            this.buttonAdd.Text = "New Distance Marker...";
            this.buttonAdd.UseVisualStyleBackColor = false;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // panelLocations
            // 
            this.panelLocations.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelLocations.AutoScroll = true;
            this.panelLocations.Controls.Add(this.panelDefFind);
            this.panelLocations.Controls.Add(this.comboBoxDefLengthUnit);
            this.panelLocations.Controls.Add(this.textBoxDefLength);
            this.panelLocations.Controls.Add(this.checkBoxDefCalc);
            this.panelLocations.Controls.Add(this.textBoxDefDistance);
            this.panelLocations.Controls.Add(this.textBoxDefName);
            this.panelLocations.Controls.Add(this.panelDefColor);
            this.panelLocations.Controls.Add(this.radioButtonDefActive);
            this.panelLocations.Controls.Add(this.buttonAdd);
            this.panelLocations.Location = new System.Drawing.Point(2, 29);
            this.panelLocations.Name = "panelLocations";
            this.panelLocations.Size = new System.Drawing.Size(567, 29);
            this.panelLocations.TabIndex = 22;
            // 
            // panelDefFind
            // 
            this.panelDefFind.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDefFind.Location = new System.Drawing.Point(228, 2);
            this.panelDefFind.Name = "panelDefFind";
            this.panelDefFind.Size = new System.Drawing.Size(23, 23);
            this.panelDefFind.TabIndex = 7;
            // 
            // comboBoxDefLengthUnit
            // 
            this.comboBoxDefLengthUnit.FormattingEnabled = true;
            this.comboBoxDefLengthUnit.Location = new System.Drawing.Point(468, 3);
            this.comboBoxDefLengthUnit.Name = "comboBoxDefLengthUnit";
            this.comboBoxDefLengthUnit.Size = new System.Drawing.Size(50, 21);
            this.comboBoxDefLengthUnit.TabIndex = 26;
            // 
            // textBoxDefLength
            // 
            this.textBoxDefLength.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.textBoxDefLength.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDefLength.Location = new System.Drawing.Point(404, 7);
            this.textBoxDefLength.Name = "textBoxDefLength";
            this.textBoxDefLength.ReadOnly = true;
            this.textBoxDefLength.Size = new System.Drawing.Size(55, 13);
            this.textBoxDefLength.TabIndex = 25;
            this.textBoxDefLength.Text = "X.XX";
            // 
            // checkBoxDefCalc
            // 
            this.checkBoxDefCalc.AutoSize = true;
            this.checkBoxDefCalc.Location = new System.Drawing.Point(364, 6);
            this.checkBoxDefCalc.Name = "checkBoxDefCalc";
            this.checkBoxDefCalc.Size = new System.Drawing.Size(15, 14);
            this.checkBoxDefCalc.TabIndex = 22;
            this.checkBoxDefCalc.UseVisualStyleBackColor = true;
            // 
            // textBoxDefDistance
            // 
            this.textBoxDefDistance.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.textBoxDefDistance.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDefDistance.Location = new System.Drawing.Point(156, 7);
            this.textBoxDefDistance.Name = "textBoxDefDistance";
            this.textBoxDefDistance.ReadOnly = true;
            this.textBoxDefDistance.Size = new System.Drawing.Size(65, 13);
            this.textBoxDefDistance.TabIndex = 21;
            this.textBoxDefDistance.Text = "X.XX";
            // 
            // textBoxDefName
            // 
            this.textBoxDefName.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.textBoxDefName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDefName.Location = new System.Drawing.Point(13, 7);
            this.textBoxDefName.Name = "textBoxDefName";
            this.textBoxDefName.ReadOnly = true;
            this.textBoxDefName.Size = new System.Drawing.Size(130, 13);
            this.textBoxDefName.TabIndex = 20;
            this.textBoxDefName.Text = "Default";
            // 
            // panelDefColor
            // 
            this.panelDefColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDefColor.Location = new System.Drawing.Point(265, 2);
            this.panelDefColor.Name = "panelDefColor";
            this.panelDefColor.Size = new System.Drawing.Size(23, 23);
            this.panelDefColor.TabIndex = 6;
            this.panelDefColor.Click += new System.EventHandler(this.panelColor_Click);
            // 
            // radioButtonDefActive
            // 
            this.radioButtonDefActive.AutoSize = true;
            this.radioButtonDefActive.Location = new System.Drawing.Point(313, 7);
            this.radioButtonDefActive.Name = "radioButtonDefActive";
            this.radioButtonDefActive.Size = new System.Drawing.Size(14, 13);
            this.radioButtonDefActive.TabIndex = 19;
            this.radioButtonDefActive.TabStop = true;
            this.radioButtonDefActive.UseVisualStyleBackColor = true;
            // 
            // labelCalc
            // 
            this.labelCalc.AutoSize = true;
            this.labelCalc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCalc.Location = new System.Drawing.Point(344, 9);
            this.labelCalc.Name = "labelCalc";
            this.labelCalc.Size = new System.Drawing.Size(57, 13);
            this.labelCalc.TabIndex = 23;
            this.labelCalc.Text = "Calculated";
            // 
            // labelLength
            // 
            this.labelLength.AutoSize = true;
            this.labelLength.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLength.Location = new System.Drawing.Point(403, 9);
            this.labelLength.Name = "labelLength";
            this.labelLength.Size = new System.Drawing.Size(40, 13);
            this.labelLength.TabIndex = 24;
            this.labelLength.Text = "Length";
            // 
            // labelFind
            // 
            this.labelFind.AutoSize = true;
            this.labelFind.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelFind.Location = new System.Drawing.Point(227, 9);
            this.labelFind.Name = "labelFind";
            this.labelFind.Size = new System.Drawing.Size(27, 13);
            this.labelFind.TabIndex = 25;
            this.labelFind.Text = "Find";
            // 
            // DistanceMarkerCreator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.labelFind);
            this.Controls.Add(this.labelLength);
            this.Controls.Add(this.labelCalc);
            this.Controls.Add(this.panelLocations);
            this.Controls.Add(this.labelActive);
            this.Controls.Add(this.labelColor);
            this.Controls.Add(this.labelDistance);
            this.Controls.Add(this.labelLocationName);
            this.Name = "DistanceMarkerCreator";
            this.Size = new System.Drawing.Size(569, 95);
            this.Load += new System.EventHandler(this.DistanceMarkerCreator_Load);
            this.panelLocations.ResumeLayout(false);
            this.panelLocations.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            this.buttonAdd = new System.Windows.Forms.Button();
            this.panelDefColor = new System.Windows.Forms.Panel();
            this.labelLocationName = new System.Windows.Forms.Label();
            this.labelDistance = new System.Windows.Forms.Label();
            this.labelColor = new System.Windows.Forms.Label();
            this.labelActive = new System.Windows.Forms.Label();
            this.radioButtonDefActive = new System.Windows.Forms.RadioButton();
            this.textBoxDefName = new System.Windows.Forms.TextBox();
            this.textBoxDefDistance = new System.Windows.Forms.TextBox();
            this.panelLocations = new System.Windows.Forms.Panel();
            this.panelDefFind = new System.Windows.Forms.Panel();
            this.comboBoxDefLengthUnit = new System.Windows.Forms.ComboBox();
            this.textBoxDefLength = new System.Windows.Forms.TextBox();
            this.checkBoxDefCalc = new System.Windows.Forms.CheckBox();
            this.labelCalc = new System.Windows.Forms.Label();
            this.labelLength = new System.Windows.Forms.Label();
            this.labelFind = new System.Windows.Forms.Label();
            this.panelLocations.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonAdd
            // 
            this.buttonAdd.BackColor = System.Drawing.SystemColors.ControlLight;
            this.buttonAdd.FlatAppearance.BorderSize = 0;
            this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonAdd.Location = new System.Drawing.Point(205, 118);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(167, 42);
            this.buttonAdd.TabIndex = 4;
            this.buttonAdd.Text = "New Distance Marker...";
            this.buttonAdd.UseVisualStyleBackColor = false;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // panelDefColor
            // 
            this.panelDefColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDefColor.Location = new System.Drawing.Point(491, 6);
            this.panelDefColor.Margin = new System.Windows.Forms.Padding(6);
            this.panelDefColor.Name = "panelDefColor";
            this.panelDefColor.Size = new System.Drawing.Size(41, 41);
            this.panelDefColor.TabIndex = 6;
            this.panelDefColor.Click += new System.EventHandler(this.panelColor_Click);
            // 
            // labelLocationName
            // 
            this.labelLocationName.AutoSize = true;
            this.labelLocationName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Underline);
            this.labelLocationName.Location = new System.Drawing.Point(22, 17);
            this.labelLocationName.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelLocationName.Name = "labelLocationName";
            this.labelLocationName.Size = new System.Drawing.Size(137, 24);
            this.labelLocationName.TabIndex = 15;
            this.labelLocationName.Text = "Location Name";
            // 
            // labelDistance
            // 
            this.labelDistance.AutoSize = true;
            this.labelDistance.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Underline);
            this.labelDistance.Location = new System.Drawing.Point(279, 17);
            this.labelDistance.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelDistance.Name = "labelDistance";
            this.labelDistance.Size = new System.Drawing.Size(119, 24);
            this.labelDistance.TabIndex = 16;
            this.labelDistance.Text = "Distance (xx)";
            // 
            // labelColor
            // 
            this.labelColor.AutoSize = true;
            this.labelColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Underline);
            this.labelColor.Location = new System.Drawing.Point(491, 17);
            this.labelColor.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelColor.Name = "labelColor";
            this.labelColor.Size = new System.Drawing.Size(55, 24);
            this.labelColor.TabIndex = 17;
            this.labelColor.Text = "Color";
            // 
            // labelActive
            // 
            this.labelActive.AutoSize = true;
            this.labelActive.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Underline);
            this.labelActive.Location = new System.Drawing.Point(557, 17);
            this.labelActive.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelActive.Name = "labelActive";
            this.labelActive.Size = new System.Drawing.Size(61, 24);
            this.labelActive.TabIndex = 18;
            this.labelActive.Text = "Active";
            // 
            // radioButtonDefActive
            // 
            this.radioButtonDefActive.AutoSize = true;
            this.radioButtonDefActive.Location = new System.Drawing.Point(574, 18);
            this.radioButtonDefActive.Margin = new System.Windows.Forms.Padding(6);
            this.radioButtonDefActive.Name = "radioButtonDefActive";
            this.radioButtonDefActive.Size = new System.Drawing.Size(14, 13);
            this.radioButtonDefActive.TabIndex = 19;
            this.radioButtonDefActive.TabStop = true;
            this.radioButtonDefActive.UseVisualStyleBackColor = true;
            // 
            // textBoxDefName
            // 
            this.textBoxDefName.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.textBoxDefName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDefName.Location = new System.Drawing.Point(24, 13);
            this.textBoxDefName.Margin = new System.Windows.Forms.Padding(6);
            this.textBoxDefName.Name = "textBoxDefName";
            this.textBoxDefName.ReadOnly = true;
            this.textBoxDefName.Size = new System.Drawing.Size(238, 22);
            this.textBoxDefName.TabIndex = 20;
            this.textBoxDefName.Text = "Default";
            // 
            // textBoxDefDistance
            // 
            this.textBoxDefDistance.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.textBoxDefDistance.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDefDistance.Location = new System.Drawing.Point(281, 13);
            this.textBoxDefDistance.Margin = new System.Windows.Forms.Padding(6);
            this.textBoxDefDistance.Name = "textBoxDefDistance";
            this.textBoxDefDistance.ReadOnly = true;
            this.textBoxDefDistance.Size = new System.Drawing.Size(119, 22);
            this.textBoxDefDistance.TabIndex = 21;
            this.textBoxDefDistance.Text = "X.XX";
            // 
            // panelLocations
            // 
            this.panelLocations.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelLocations.Controls.Add(this.panelDefFind);
            this.panelLocations.Controls.Add(this.comboBoxDefLengthUnit);
            this.panelLocations.Controls.Add(this.textBoxDefLength);
            this.panelLocations.Controls.Add(this.checkBoxDefCalc);
            this.panelLocations.Controls.Add(this.textBoxDefDistance);
            this.panelLocations.Controls.Add(this.textBoxDefName);
            this.panelLocations.Controls.Add(this.panelDefColor);
            this.panelLocations.Controls.Add(this.radioButtonDefActive);
            this.panelLocations.Controls.Add(this.buttonAdd);
            this.panelLocations.Location = new System.Drawing.Point(4, 54);
            this.panelLocations.Margin = new System.Windows.Forms.Padding(6);
            this.panelLocations.Name = "panelLocations";
            this.panelLocations.Size = new System.Drawing.Size(1018, 54);
            this.panelLocations.TabIndex = 22;
            // 
            // panelDefFind
            // 
            this.panelDefFind.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDefFind.Location = new System.Drawing.Point(430, 6);
            this.panelDefFind.Margin = new System.Windows.Forms.Padding(6);
            this.panelDefFind.Name = "panelDefFind";
            this.panelDefFind.Size = new System.Drawing.Size(41, 41);
            this.panelDefFind.TabIndex = 27;
            // 
            // comboBoxDefLengthUnit
            // 
            this.comboBoxDefLengthUnit.FormattingEnabled = true;
            this.comboBoxDefLengthUnit.Location = new System.Drawing.Point(830, 8);
            this.comboBoxDefLengthUnit.Margin = new System.Windows.Forms.Padding(6);
            this.comboBoxDefLengthUnit.Name = "comboBoxDefLengthUnit";
            this.comboBoxDefLengthUnit.Size = new System.Drawing.Size(88, 32);
            this.comboBoxDefLengthUnit.TabIndex = 26;
            // 
            // textBoxDefLength
            // 
            this.textBoxDefLength.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.textBoxDefLength.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDefLength.Location = new System.Drawing.Point(735, 13);
            this.textBoxDefLength.Margin = new System.Windows.Forms.Padding(6);
            this.textBoxDefLength.Name = "textBoxDefLength";
            this.textBoxDefLength.ReadOnly = true;
            this.textBoxDefLength.Size = new System.Drawing.Size(87, 22);
            this.textBoxDefLength.TabIndex = 25;
            this.textBoxDefLength.Text = "X.XX";
            // 
            // checkBoxDefCalc
            // 
            this.checkBoxDefCalc.AutoSize = true;
            this.checkBoxDefCalc.Location = new System.Drawing.Point(661, 17);
            this.checkBoxDefCalc.Margin = new System.Windows.Forms.Padding(6);
            this.checkBoxDefCalc.Name = "checkBoxDefCalc";
            this.checkBoxDefCalc.Size = new System.Drawing.Size(15, 14);
            this.checkBoxDefCalc.TabIndex = 22;
            this.checkBoxDefCalc.UseVisualStyleBackColor = true;
            // 
            // labelCalc
            // 
            this.labelCalc.AutoSize = true;
            this.labelCalc.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Underline);
            this.labelCalc.Location = new System.Drawing.Point(626, 17);
            this.labelCalc.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelCalc.Name = "labelCalc";
            this.labelCalc.Size = new System.Drawing.Size(98, 24);
            this.labelCalc.TabIndex = 23;
            this.labelCalc.Text = "Calculated";
            // 
            // labelLength
            // 
            this.labelLength.AutoSize = true;
            this.labelLength.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Underline);
            this.labelLength.Location = new System.Drawing.Point(733, 17);
            this.labelLength.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelLength.Name = "labelLength";
            this.labelLength.Size = new System.Drawing.Size(68, 24);
            this.labelLength.TabIndex = 24;
            this.labelLength.Text = "Length";
            // 
            // labelFind
            // 
            this.labelFind.AutoSize = true;
            this.labelFind.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Underline);
            this.labelFind.Location = new System.Drawing.Point(430, 17);
            this.labelFind.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.labelFind.Name = "labelFind";
            this.labelFind.Size = new System.Drawing.Size(48, 24);
            this.labelFind.TabIndex = 25;
            this.labelFind.Text = "Find";
            // 
            // DistanceMarkerCreator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.labelFind);
            this.Controls.Add(this.labelLength);
            this.Controls.Add(this.labelCalc);
            this.Controls.Add(this.panelLocations);
            this.Controls.Add(this.labelActive);
            this.Controls.Add(this.labelColor);
            this.Controls.Add(this.labelDistance);
            this.Controls.Add(this.labelLocationName);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "DistanceMarkerCreator";
            this.Size = new System.Drawing.Size(1028, 179);
            this.Load += new System.EventHandler(this.DistanceMarkerCreator_Load);
            this.panelLocations.ResumeLayout(false);
            this.panelLocations.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label labelLength;
        private System.Windows.Forms.Label labelCalc;
        private System.Windows.Forms.Panel panelLocations;
        private System.Windows.Forms.ComboBox comboBoxDefLengthUnit;
        private System.Windows.Forms.TextBox textBoxDefLength;
        private System.Windows.Forms.CheckBox checkBoxDefCalc;
        private System.Windows.Forms.TextBox textBoxDefDistance;
        private System.Windows.Forms.TextBox textBoxDefName;
        private System.Windows.Forms.Panel panelDefColor;
        private System.Windows.Forms.RadioButton radioButtonDefActive;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Label labelActive;
        private System.Windows.Forms.Label labelColor;
        private System.Windows.Forms.Label labelDistance;
        private System.Windows.Forms.Label labelLocationName;
        private System.Windows.Forms.Panel panelDefFind;
        private System.Windows.Forms.Label labelFind;
    }
}
