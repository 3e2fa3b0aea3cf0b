namespace QUAVIREX.Shared.Controls
{
    partial class ExportComplete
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportComplete));
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelExplanation = new System.Windows.Forms.Label();
            this.labelOutputFile = new System.Windows.Forms.Label();
            this.rbPlay = new System.Windows.Forms.RadioButton();
            this.rbFileExplorer = new System.Windows.Forms.RadioButton();
            this.rbNone = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxSendToReport = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(162, 195);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // labelExplanation
            // 
            this.labelExplanation.Location = new System.Drawing.Point(8, 10);
            this.labelExplanation.Name = "labelExplanation";
            this.labelExplanation.Size = new System.Drawing.Size(226, 23);
            this.labelExplanation.TabIndex = 1;
            this.labelExplanation.Text = "Exported file:";
            this.labelExplanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelOutputFile
            // 
            this.labelOutputFile.AutoSize = true;
            this.labelOutputFile.Location = new System.Drawing.Point(24, 38);
            this.labelOutputFile.Name = "labelOutputFile";
            this.labelOutputFile.Size = new System.Drawing.Size(28, 13);
            this.labelOutputFile.TabIndex = 2;
            this.labelOutputFile.Text = "Text";
            this.labelOutputFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rbPlay
            // 
            this.rbPlay.AutoSize = true;
            this.rbPlay.Location = new System.Drawing.Point(27, 91);
            this.rbPlay.Name = "rbPlay";
            this.rbPlay.Size = new System.Drawing.Size(120, 17);
            this.rbPlay.TabIndex = 3;
            this.rbPlay.Text = "Play Exported Video";
            this.rbPlay.UseVisualStyleBackColor = true;
            // 
            // rbFileExplorer
            // 
            this.rbFileExplorer.AutoSize = true;
            this.rbFileExplorer.Location = new System.Drawing.Point(27, 114);
            this.rbFileExplorer.Name = "rbFileExplorer";
            this.rbFileExplorer.Size = new System.Drawing.Size(114, 17);
            this.rbFileExplorer.TabIndex = 4;
            this.rbFileExplorer.Text = "Open File Location";
            this.rbFileExplorer.UseVisualStyleBackColor = true;
            // 
            // rbNone
            // 
            this.rbNone.AutoSize = true;
            this.rbNone.Checked = true;
            this.rbNone.Location = new System.Drawing.Point(27, 137);
            this.rbNone.Name = "rbNone";
            this.rbNone.Size = new System.Drawing.Size(51, 17);
            this.rbNone.TabIndex = 5;
            this.rbNone.TabStop = true;
            this.rbNone.Text = "None";
            this.rbNone.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(211, 23);
            this.label2.TabIndex = 6;
            this.label2.Text = "Select further action:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkBoxSendToReport
            // 
            this.checkBoxSendToReport.AutoSize = true;
            this.checkBoxSendToReport.Location = new System.Drawing.Point(11, 169);
            this.checkBoxSendToReport.Name = "checkBoxSendToReport";
            this.checkBoxSendToReport.Size = new System.Drawing.Size(93, 17);
            this.checkBoxSendToReport.TabIndex = 7;
            this.checkBoxSendToReport.Text = "Send to report";
            this.checkBoxSendToReport.UseVisualStyleBackColor = true;
            // 
            // ExportComplete
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(249, 226);
            this.Controls.Add(this.checkBoxSendToReport);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.rbNone);
            this.Controls.Add(this.rbFileExplorer);
            this.Controls.Add(this.rbPlay);
            this.Controls.Add(this.labelOutputFile);
            this.Controls.Add(this.labelExplanation);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportComplete";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Complete";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExportComplete_FormClosing);
            this.Load += new System.EventHandler(this.ExportComplete_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelExplanation;
        private System.Windows.Forms.Label labelOutputFile;
        private System.Windows.Forms.RadioButton rbPlay;
        private System.Windows.Forms.RadioButton rbFileExplorer;
        private System.Windows.Forms.RadioButton rbNone;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBoxSendToReport;
    }
}
