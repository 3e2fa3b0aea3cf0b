namespace QUAVIREX.Shared.Controls
{
    partial class AxisFixedScaleDlg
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
            lblMin = new System.Windows.Forms.Label();
            lblMax = new System.Windows.Forms.Label();
            pnlMin = new System.Windows.Forms.Panel();
            pnlMax = new System.Windows.Forms.Panel();
            btnCancel = new System.Windows.Forms.Button();
            btnOK = new System.Windows.Forms.Button();
            pnlMinClr = new System.Windows.Forms.Panel();
            pnlMaxClr = new System.Windows.Forms.Panel();
            SuspendLayout();
            //
            // lblMin
            //
            lblMin.AutoSize = true;
            lblMin.Location = new System.Drawing.Point(12, 19);
            lblMin.Name = "lblMin";
            lblMin.Size = new System.Drawing.Size(75, 20);
            lblMin.TabIndex = 0;
            lblMin.Text = "Minimum:";
            //
            // lblMax
            //
            lblMax.AutoSize = true;
            lblMax.Location = new System.Drawing.Point(12, 56);
            lblMax.Name = "lblMax";
            lblMax.Size = new System.Drawing.Size(78, 20);
            lblMax.TabIndex = 1;
            lblMax.Text = "Maximum:";
            //
            // pnlMin
            //
            pnlMin.Location = new System.Drawing.Point(93, 15);
            pnlMin.Name = "pnlMin";
            pnlMin.Size = new System.Drawing.Size(130, 28);
            pnlMin.TabIndex = 2;
            //
            // pnlMax
            //
            pnlMax.Location = new System.Drawing.Point(93, 52);
            pnlMax.Name = "pnlMax";
            pnlMax.Size = new System.Drawing.Size(130, 28);
            pnlMax.TabIndex = 3;
            //
            // btnCancel
            //
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(141, 93);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 28);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // btnOK
            //
            btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOK.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            btnOK.Location = new System.Drawing.Point(58, 93);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 28);
            btnOK.TabIndex = 6;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            //
            // pnlMinClr
            //
            pnlMinClr.Location = new System.Drawing.Point(233, 15);
            pnlMinClr.Name = "pnlMinClr";
            pnlMinClr.Size = new System.Drawing.Size(28, 28);
            pnlMinClr.TabIndex = 8;
            //
            // pnlMaxClr
            //
            pnlMaxClr.Location = new System.Drawing.Point(233, 52);
            pnlMaxClr.Name = "pnlMaxClr";
            pnlMaxClr.Size = new System.Drawing.Size(28, 28);
            pnlMaxClr.TabIndex = 9;
            //
            // AxisFixedScaleDlg
            //
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(275, 134);
            Controls.Add(pnlMaxClr);
            Controls.Add(pnlMinClr);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(pnlMax);
            Controls.Add(pnlMin);
            Controls.Add(lblMax);
            Controls.Add(lblMin);
            Font = new System.Drawing.Font("Segoe UI", 11.25F);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AxisFixedScaleDlg";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Adjust Fixed Scale";
            FormClosing += AxisFixedScaleDlg_FormClosing;
            Load += AxisFixedScaleDlg_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblMin;
        private System.Windows.Forms.Label lblMax;
        private System.Windows.Forms.Panel pnlMin;
        private System.Windows.Forms.Panel pnlMax;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Panel pnlMinClr;
        private System.Windows.Forms.Panel pnlMaxClr;
    }
}
