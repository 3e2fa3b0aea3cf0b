namespace ModalAnalysis
{
    partial class MeasLocEditorPanel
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
            this.labelID = new System.Windows.Forms.Label();
            this.checkBoxZst = new System.Windows.Forms.CheckBox();
            this.checkBoxYst = new System.Windows.Forms.CheckBox();
            this.checkBoxXst = new System.Windows.Forms.CheckBox();
            this.labelDist = new System.Windows.Forms.Label();
            this.labelZ = new System.Windows.Forms.Label();
            this.labelY = new System.Windows.Forms.Label();
            this.labelX = new System.Windows.Forms.Label();
            this.panelLocDist = new System.Windows.Forms.Panel();
            this.panelLocIcon = new System.Windows.Forms.Panel();
            this.panelLocID = new System.Windows.Forms.Panel();
            this.labelNoMeasLocs = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelID
            // 
            this.labelID.Location = new System.Drawing.Point(83, 7);
            this.labelID.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelID.Name = "labelID";
            this.labelID.Size = new System.Drawing.Size(32, 20);
            this.labelID.TabIndex = 89;
            this.labelID.Text = "ID";
            this.labelID.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // checkBoxZst
            // 
            this.checkBoxZst.AutoSize = true;
            this.checkBoxZst.Location = new System.Drawing.Point(221, 31);
            this.checkBoxZst.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.checkBoxZst.Name = "checkBoxZst";
            this.checkBoxZst.Size = new System.Drawing.Size(15, 14);
            this.checkBoxZst.TabIndex = 86;
            this.checkBoxZst.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxZst.UseVisualStyleBackColor = true;
            this.checkBoxZst.Visible = false;
            // 
            // checkBoxYst
            // 
            this.checkBoxYst.AutoSize = true;
            this.checkBoxYst.Location = new System.Drawing.Point(194, 31);
            this.checkBoxYst.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.checkBoxYst.Name = "checkBoxYst";
            this.checkBoxYst.Size = new System.Drawing.Size(15, 14);
            this.checkBoxYst.TabIndex = 85;
            this.checkBoxYst.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxYst.UseVisualStyleBackColor = true;
            this.checkBoxYst.Visible = false;
            // 
            // checkBoxXst
            // 
            this.checkBoxXst.AutoSize = true;
            this.checkBoxXst.Location = new System.Drawing.Point(165, 31);
            this.checkBoxXst.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.checkBoxXst.Name = "checkBoxXst";
            this.checkBoxXst.Size = new System.Drawing.Size(15, 14);
            this.checkBoxXst.TabIndex = 84;
            this.checkBoxXst.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxXst.UseVisualStyleBackColor = true;
            this.checkBoxXst.Visible = false;
            // 
            // labelDist
            // 
            this.labelDist.Location = new System.Drawing.Point(251, 7);
            this.labelDist.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDist.Name = "labelDist";
            this.labelDist.Size = new System.Drawing.Size(60, 20);
            this.labelDist.TabIndex = 81;
            this.labelDist.Text = "Distance";
            this.labelDist.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelZ
            // 
            this.labelZ.Location = new System.Drawing.Point(215, 7);
            this.labelZ.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelZ.Name = "labelZ";
            this.labelZ.Size = new System.Drawing.Size(23, 20);
            this.labelZ.TabIndex = 80;
            this.labelZ.Text = "Z";
            this.labelZ.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelY
            // 
            this.labelY.Location = new System.Drawing.Point(188, 7);
            this.labelY.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelY.Name = "labelY";
            this.labelY.Size = new System.Drawing.Size(23, 20);
            this.labelY.TabIndex = 79;
            this.labelY.Text = "Y";
            this.labelY.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelX
            // 
            this.labelX.Location = new System.Drawing.Point(161, 7);
            this.labelX.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelX.Name = "labelX";
            this.labelX.Size = new System.Drawing.Size(23, 20);
            this.labelX.TabIndex = 78;
            this.labelX.Text = "X";
            this.labelX.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelLocDist
            // 
            this.panelLocDist.Location = new System.Drawing.Point(251, 27);
            this.panelLocDist.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelLocDist.Name = "panelLocDist";
            this.panelLocDist.Size = new System.Drawing.Size(60, 23);
            this.panelLocDist.TabIndex = 77;
            this.panelLocDist.Visible = false;
            // 
            // panelLocIcon
            // 
            this.panelLocIcon.Location = new System.Drawing.Point(18, 27);
            this.panelLocIcon.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelLocIcon.Name = "panelLocIcon";
            this.panelLocIcon.Size = new System.Drawing.Size(23, 23);
            this.panelLocIcon.TabIndex = 76;
            this.panelLocIcon.Visible = false;
            // 
            // panelLocID
            // 
            this.panelLocID.Location = new System.Drawing.Point(47, 27);
            this.panelLocID.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelLocID.Name = "panelLocID";
            this.panelLocID.Size = new System.Drawing.Size(105, 23);
            this.panelLocID.TabIndex = 78;
            this.panelLocID.Visible = false;
            // 
            // labelNoMeasLocs
            // 
            this.labelNoMeasLocs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelNoMeasLocs.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.labelNoMeasLocs.Location = new System.Drawing.Point(0, 0);
            this.labelNoMeasLocs.Name = "labelNoMeasLocs";
            this.labelNoMeasLocs.Size = new System.Drawing.Size(330, 61);
            this.labelNoMeasLocs.TabIndex = 90;
            this.labelNoMeasLocs.Text = "No Measurement Locations Defined";
            this.labelNoMeasLocs.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelTitle
            // 
            this.labelTitle.Location = new System.Drawing.Point(15, 7);
            this.labelTitle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(81, 20);
            this.labelTitle.TabIndex = 91;
            this.labelTitle.Text = "Locations:";
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MeasLocEditorPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelLocID);
            this.Controls.Add(this.labelID);
            this.Controls.Add(this.checkBoxZst);
            this.Controls.Add(this.checkBoxYst);
            this.Controls.Add(this.checkBoxXst);
            this.Controls.Add(this.labelDist);
            this.Controls.Add(this.labelZ);
            this.Controls.Add(this.labelY);
            this.Controls.Add(this.labelX);
            this.Controls.Add(this.panelLocDist);
            this.Controls.Add(this.panelLocIcon);
            this.Controls.Add(this.labelNoMeasLocs);
            this.Controls.Add(this.labelTitle);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "MeasLocEditorPanel";
            this.Size = new System.Drawing.Size(330, 61);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelID;
        private System.Windows.Forms.CheckBox checkBoxZst;
        private System.Windows.Forms.CheckBox checkBoxYst;
        private System.Windows.Forms.CheckBox checkBoxXst;
        private System.Windows.Forms.Label labelDist;
        private System.Windows.Forms.Label labelZ;
        private System.Windows.Forms.Label labelY;
        private System.Windows.Forms.Label labelX;
        private System.Windows.Forms.Panel panelLocDist;
        private System.Windows.Forms.Panel panelLocIcon;
        private System.Windows.Forms.Panel panelLocID;
        private System.Windows.Forms.Label labelNoMeasLocs;
        private System.Windows.Forms.Label labelTitle;
    }
}
