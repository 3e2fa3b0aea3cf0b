namespace QUAVIREX.Shared.Controls
{
    partial class SmoothingCalculations
    {
        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        // Required method for Designer support.
        private void InitializeComponent()
        {
            this.labelFilterDescription = new System.Windows.Forms.Label();
            this.progressBarStabilizing = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelRecName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelFilterDescription
            // 
            this.labelFilterDescription.Location = new System.Drawing.Point(12, 16);
            this.labelFilterDescription.Name = "labelFilterDescription";
            this.labelFilterDescription.Size = new System.Drawing.Size(311, 22);
            this.labelFilterDescription.TabIndex = 0;
            this.labelFilterDescription.Text = "Performing filter calculations for recording:";
            this.labelFilterDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBarStabilizing
            // 
            this.progressBarStabilizing.Location = new System.Drawing.Point(77, 74);
            this.progressBarStabilizing.Name = "progressBarStabilizing";
            this.progressBarStabilizing.Size = new System.Drawing.Size(181, 23);
            this.progressBarStabilizing.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(130, 110);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelRecName
            // 
            this.labelRecName.Location = new System.Drawing.Point(12, 46);
            this.labelRecName.Name = "labelRecName";
            this.labelRecName.Size = new System.Drawing.Size(311, 13);
            this.labelRecName.TabIndex = 3;
            this.labelRecName.Text = "?";
            this.labelRecName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SmoothingCalculations
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(335, 145);
            this.Controls.Add(this.labelRecName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBarStabilizing);
            this.Controls.Add(this.labelFilterDescription);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmoothingCalculations";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Filtering";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SmoothingCalculations_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelFilterDescription;
        private System.Windows.Forms.ProgressBar progressBarStabilizing;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelRecName;
    }
}
