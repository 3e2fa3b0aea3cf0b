namespace QUAVIREX.Shared.Controls
{
    partial class MotionMapAutoscalePctDlg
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
            this.btnOK = new System.Windows.Forms.Button();
            this.nudAsFrq = new System.Windows.Forms.NumericUpDown();
            this.nudAsOvl = new System.Windows.Forms.NumericUpDown();
            this.lblOvl = new System.Windows.Forms.Label();
            this.lblFrq = new System.Windows.Forms.Label();
            this.nudSldOvl = new System.Windows.Forms.NumericUpDown();
            this.nudSldFrq = new System.Windows.Forms.NumericUpDown();
            this.lblAs = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nudAsFrq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudAsOvl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSldOvl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSldFrq)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(86, 111);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // nudAsFrq
            // 
            this.nudAsFrq.DecimalPlaces = 3;
            this.nudAsFrq.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.nudAsFrq.Location = new System.Drawing.Point(86, 73);
            this.nudAsFrq.Maximum = new decimal(new int[] {
            95,
            0,
            0,
            0});
            this.nudAsFrq.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            262144});
            this.nudAsFrq.Name = "nudAsFrq";
            this.nudAsFrq.Size = new System.Drawing.Size(55, 22);
            this.nudAsFrq.TabIndex = 1;
            this.nudAsFrq.Value = new decimal(new int[] {
            2,
            0,
            0,
            131072});
            this.nudAsFrq.ValueChanged += new System.EventHandler(this.nudAsFrq_ValueChanged);
            // 
            // nudAsOvl
            // 
            this.nudAsOvl.DecimalPlaces = 3;
            this.nudAsOvl.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.nudAsOvl.Location = new System.Drawing.Point(86, 35);
            this.nudAsOvl.Maximum = new decimal(new int[] {
            95,
            0,
            0,
            0});
            this.nudAsOvl.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            262144});
            this.nudAsOvl.Name = "nudAsOvl";
            this.nudAsOvl.Size = new System.Drawing.Size(55, 22);
            this.nudAsOvl.TabIndex = 2;
            this.nudAsOvl.Value = new decimal(new int[] {
            10,
            0,
            0,
            65536});
            this.nudAsOvl.ValueChanged += new System.EventHandler(this.nudAsOvl_ValueChanged);
            // 
            // lblOvl
            // 
            this.lblOvl.Location = new System.Drawing.Point(13, 33);
            this.lblOvl.Name = "lblOvl";
            this.lblOvl.Size = new System.Drawing.Size(71, 20);
            this.lblOvl.TabIndex = 3;
            this.lblOvl.Text = "Overall:";
            this.lblOvl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblFrq
            // 
            this.lblFrq.Location = new System.Drawing.Point(13, 71);
            this.lblFrq.Name = "lblFrq";
            this.lblFrq.Size = new System.Drawing.Size(71, 20);
            this.lblFrq.TabIndex = 4;
            this.lblFrq.Text = "Frequency:";
            this.lblFrq.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // nudSldOvl
            // 
            this.nudSldOvl.DecimalPlaces = 3;
            this.nudSldOvl.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.nudSldOvl.Location = new System.Drawing.Point(165, 35);
            this.nudSldOvl.Maximum = new decimal(new int[] {
            95,
            0,
            0,
            0});
            this.nudSldOvl.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            262144});
            this.nudSldOvl.Name = "nudSldOvl";
            this.nudSldOvl.Size = new System.Drawing.Size(55, 22);
            this.nudSldOvl.TabIndex = 6;
            this.nudSldOvl.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            // 
            // nudSldFrq
            // 
            this.nudSldFrq.DecimalPlaces = 3;
            this.nudSldFrq.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.nudSldFrq.Location = new System.Drawing.Point(165, 73);
            this.nudSldFrq.Maximum = new decimal(new int[] {
            95,
            0,
            0,
            0});
            this.nudSldFrq.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            262144});
            this.nudSldFrq.Name = "nudSldFrq";
            this.nudSldFrq.Size = new System.Drawing.Size(55, 22);
            this.nudSldFrq.TabIndex = 5;
            this.nudSldFrq.Value = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            // 
            // lblAs
            // 
            this.lblAs.Location = new System.Drawing.Point(78, 9);
            this.lblAs.Name = "lblAs";
            this.lblAs.Size = new System.Drawing.Size(71, 20);
            this.lblAs.TabIndex = 7;
            this.lblAs.Text = "Autoscale";
            this.lblAs.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(154, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 20);
            this.label1.TabIndex = 8;
            this.label1.Text = "Slider Range";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MotionMapAutoscalePctDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(246, 143);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblAs);
            this.Controls.Add(this.nudSldOvl);
            this.Controls.Add(this.nudSldFrq);
            this.Controls.Add(this.lblFrq);
            this.Controls.Add(this.lblOvl);
            this.Controls.Add(this.nudAsOvl);
            this.Controls.Add(this.nudAsFrq);
            this.Controls.Add(this.btnOK);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "MotionMapAutoscalePctDlg";
            this.Text = "Motion Map Autoscale Percentage";
            ((System.ComponentModel.ISupportInitialize)(this.nudAsFrq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudAsOvl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSldOvl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSldFrq)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.NumericUpDown nudAsFrq;
        private System.Windows.Forms.NumericUpDown nudAsOvl;
        private System.Windows.Forms.Label lblOvl;
        private System.Windows.Forms.Label lblFrq;
        private System.Windows.Forms.NumericUpDown nudSldOvl;
        private System.Windows.Forms.NumericUpDown nudSldFrq;
        private System.Windows.Forms.Label lblAs;
        private System.Windows.Forms.Label label1;
    }
}
