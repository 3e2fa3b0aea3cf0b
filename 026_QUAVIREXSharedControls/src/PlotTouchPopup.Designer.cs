using System;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    partial class PlotTouchPopup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox gbxBorder;

        private System.Windows.Forms.RadioButton rbRefCursor;
        private System.Windows.Forms.RadioButton rbXAxis;
        private System.Windows.Forms.RadioButton rbCursor;
        private System.Windows.Forms.RadioButton rbYAxis;
        private Button btnTemplate;
        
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
            this.gbxBorder = new System.Windows.Forms.GroupBox();
            this.rbCursor = new System.Windows.Forms.RadioButton();
            this.rbYAxis = new System.Windows.Forms.RadioButton();
            this.rbRefCursor = new System.Windows.Forms.RadioButton();
            this.rbXAxis = new System.Windows.Forms.RadioButton();
            this.btnTemplate = new System.Windows.Forms.Button();
            this.gbxBorder.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbxBorder
            // 
            this.gbxBorder.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbxBorder.Controls.Add(this.rbCursor);
            this.gbxBorder.Controls.Add(this.rbYAxis);
            this.gbxBorder.Controls.Add(this.rbRefCursor);
            this.gbxBorder.Controls.Add(this.rbXAxis);
            this.gbxBorder.Location = new System.Drawing.Point(12, 6);
            this.gbxBorder.Name = "gbxBorder";
            this.gbxBorder.Size = new System.Drawing.Size(462, 119);
            this.gbxBorder.TabIndex = 10;
            this.gbxBorder.TabStop = false;
            // 
            // rbCursor
            // 
            this.rbCursor.AutoSize = true;
            this.rbCursor.Location = new System.Drawing.Point(209, 19);
            this.rbCursor.Name = "rbCursor";
            this.rbCursor.Size = new System.Drawing.Size(86, 29);
            this.rbCursor.TabIndex = 3;
            this.rbCursor.TabStop = true;
            this.rbCursor.Text = "Cursor";
            this.rbCursor.UseVisualStyleBackColor = true;
            this.rbCursor.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // rbYAxis
            // 
            this.rbYAxis.AutoSize = true;
            this.rbYAxis.Location = new System.Drawing.Point(119, 19);
            this.rbYAxis.Name = "rbYAxis";
            this.rbYAxis.Size = new System.Drawing.Size(80, 29);
            this.rbYAxis.TabIndex = 2;
            this.rbYAxis.TabStop = true;
            this.rbYAxis.Text = "Y Axis";
            this.rbYAxis.UseVisualStyleBackColor = true;
            this.rbYAxis.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // rbRefCursor
            // 
            this.rbRefCursor.AutoSize = true;
            this.rbRefCursor.Location = new System.Drawing.Point(305, 19);
            this.rbRefCursor.Name = "rbRefCursor";
            this.rbRefCursor.Size = new System.Drawing.Size(117, 29);
            this.rbRefCursor.TabIndex = 1;
            this.rbRefCursor.TabStop = true;
            this.rbRefCursor.Text = "Ref Cursor";
            this.rbRefCursor.UseVisualStyleBackColor = true;
            this.rbRefCursor.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // rbXAxis
            // 
            this.rbXAxis.AutoSize = true;
            this.rbXAxis.Location = new System.Drawing.Point(28, 19);
            this.rbXAxis.Name = "rbXAxis";
            this.rbXAxis.Size = new System.Drawing.Size(80, 29);
            this.rbXAxis.TabIndex = 0;
            this.rbXAxis.TabStop = true;
            this.rbXAxis.Text = "X Axis";
            this.rbXAxis.UseVisualStyleBackColor = true;
            this.rbXAxis.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // btnTemplate
            // 
            this.btnTemplate.Font = new System.Drawing.Font("Segoe UI", 12.25F);
            this.btnTemplate.Location = new System.Drawing.Point(409, 68);
            this.btnTemplate.Name = "btnTemplate";
            this.btnTemplate.Size = new System.Drawing.Size(48, 48);
            this.btnTemplate.TabIndex = 23;
            this.btnTemplate.Text = "T";
            this.btnTemplate.UseVisualStyleBackColor = true;
            // 
            // PlotTouchPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(486, 134);
            this.Controls.Add(this.btnTemplate);
            this.Controls.Add(this.gbxBorder);
            this.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PlotTouchPopup";
            this.Text = "Plot Precision Placement";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlotTouchPopup_FormClosing);
            this.gbxBorder.ResumeLayout(false);
            this.gbxBorder.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
