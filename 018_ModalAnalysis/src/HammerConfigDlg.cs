/*
 * Modal dialog for editing a hammer channel's sensitivity and trigger level. The constructor swaps
 * two placeholder panels from the designer layout for FloatTextBox controls of the same position
 * and size. SetProperties labels the fields in N or lbf and loads their values from the channel
 * and acquisition settings. GetProperties reads the values back as doubles. The FormClosing
 * handler keeps the dialog open after OK until both values are positive.
 */
using QUAVIREX.Shared.Controls;
using QUAVIREX.Modal.Structs;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;
using QUAVIREX.Common;

namespace ModalAnalysis
{
	public class HammerConfigDlg : Form
	{
        /// <summary>
        /// Created in the constructor rather than in InitializeComponent, so they exist only after
        /// the panel swap.
        /// </summary>
        private FloatTextBox textBoxSensitivity;
        private FloatTextBox textBoxTriggerLevel;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panelTriggerLevel;
        private System.Windows.Forms.Panel panelSensitivity;
        private System.Windows.Forms.Label labelTriggerLevel;
        private System.Windows.Forms.Label labelSensitivity;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;

		public HammerConfigDlg()
		{
			InitializeComponent();

            //
            // Replace panels with numeric textboxes
            //
            this.textBoxSensitivity = new FloatTextBox();
            // The textbox takes over the placeholder's location and size, so the layout matches
            // the designer; the panel is removed only after the textbox is added.
            this.textBoxSensitivity.Location = panelSensitivity.Location;
            this.textBoxSensitivity.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxSensitivity.Name = "textBoxSensitivity";
            this.textBoxSensitivity.Size = panelSensitivity.Size;
            this.textBoxSensitivity.TabIndex = 0;
            this.textBoxSensitivity.Text = "";
            this.textBoxSensitivity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxSensitivity.Visible = true;
            this.Controls.Add(this.textBoxSensitivity);
            this.Controls.Remove(panelSensitivity);

            this.textBoxTriggerLevel = new FloatTextBox();
            this.textBoxTriggerLevel.Location = panelTriggerLevel.Location;
            this.textBoxTriggerLevel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxTriggerLevel.Name = "textBoxTriggerLevel";
            this.textBoxTriggerLevel.Size = panelTriggerLevel.Size;
            this.textBoxTriggerLevel.TabIndex = 0;
            this.textBoxTriggerLevel.Text = "";
            this.textBoxTriggerLevel.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxTriggerLevel.Visible = true;
            this.Controls.Add(this.textBoxTriggerLevel);
            this.Controls.Remove(panelTriggerLevel);
        }

        public void SetProperties(DataAcquisition datAcq, DaqChannel daqChan, enUnitSystem unitSystem)
		{
            // Any unit system other than MetricUS shows lbf; with MetricUS the label reads
            // "Sensitivity (mV/N)".
            string lblUnits = unitSystem == enUnitSystem.MetricUS ? "N" : "lbf";
            labelSensitivity.Text = "Sensitivity (mV/" + lblUnits + ")";
            // The double setting is narrowed to float for display, so digits beyond float
            // precision are lost when GetProperties widens it back.
            textBoxSensitivity.Value = (float)daqChan.Sensitivity;

            labelTriggerLevel.Text = "Trigger Level (" + lblUnits + ")";
            textBoxTriggerLevel.Value = (float)datAcq.TriggerLevel;
		}

		/// <summary>
		/// Meant to be read after ShowDialog returns OK, when both values have already passed the
		/// closing check.
		/// </summary>
		public void GetProperties(out double sensitivity, out double triggerLevel)
		{
            sensitivity = textBoxSensitivity.Value;
            triggerLevel = textBoxTriggerLevel.Value;
		}

        /// <summary>
        /// Runs when the dialog closes with OK; zero or negative values then block closing.
        /// Cancel or closing the window dismisses the dialog without checking the values.
        /// </summary>
        private void HammerConfigDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The OK button's designer-set DialogResult is what sets DialogResult to OK before
            // FormClosing runs.
            if (this.DialogResult != DialogResult.OK)
                return;

            double v = textBoxSensitivity.Value;
            // Zero is rejected as well: 0.0 fails and 0.01 passes; sensitivity is checked first,
            // so only the first bad field gets focus and a message.
            if (v <= 0)
            {
                MessageBox.Show("Invalid sensitivity specified.");
                textBoxSensitivity.Focus();
                // Cancelling the close event keeps the form open so the user can correct the value
                // and press OK again.
                e.Cancel = true;
                return;
            }

            v = textBoxTriggerLevel.Value;
            if (v <= 0)
            {
                MessageBox.Show("Invalid trigger level specified.");
                textBoxTriggerLevel.Focus();
                e.Cancel = true;
                return;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two panels created here only reserve space and are replaced by textboxes in the
        /// constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelTriggerLevel = new System.Windows.Forms.Panel();
            this.panelSensitivity = new System.Windows.Forms.Panel();
            this.labelTriggerLevel = new System.Windows.Forms.Label();
            this.labelSensitivity = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // panelTriggerLevel
            // 
            this.panelTriggerLevel.Location = new System.Drawing.Point(192, 32);
            this.panelTriggerLevel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelTriggerLevel.Name = "panelTriggerLevel";
            this.panelTriggerLevel.Size = new System.Drawing.Size(144, 23);
            this.panelTriggerLevel.TabIndex = 62;
            // 
            // panelSensitivity
            // 
            this.panelSensitivity.Location = new System.Drawing.Point(192, 5);
            this.panelSensitivity.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelSensitivity.Name = "panelSensitivity";
            this.panelSensitivity.Size = new System.Drawing.Size(144, 23);
            this.panelSensitivity.TabIndex = 59;
            // 
            // labelTriggerLevel
            // 
            this.labelTriggerLevel.AutoSize = true;
            this.labelTriggerLevel.Location = new System.Drawing.Point(13, 36);
            this.labelTriggerLevel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelTriggerLevel.Name = "labelTriggerLevel";
            this.labelTriggerLevel.Size = new System.Drawing.Size(113, 17);
            this.labelTriggerLevel.TabIndex = 57;
            this.labelTriggerLevel.Text = "Trigger Level (lbf):";
            // 
            // labelSensitivity
            // 
            this.labelSensitivity.AutoSize = true;
            this.labelSensitivity.Location = new System.Drawing.Point(13, 9);
            this.labelSensitivity.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSensitivity.Name = "labelSensitivity";
            this.labelSensitivity.Size = new System.Drawing.Size(118, 17);
            this.labelSensitivity.TabIndex = 58;
            this.labelSensitivity.Text = "Sensitivity (mV/lbf):";
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(261, 69);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 27);
            this.buttonCancel.TabIndex = 69;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(180, 69);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 27);
            this.buttonOK.TabIndex = 70;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // HammerConfigDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(354, 106);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.panelTriggerLevel);
            this.Controls.Add(this.panelSensitivity);
            this.Controls.Add(this.labelTriggerLevel);
            this.Controls.Add(this.labelSensitivity);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HammerConfigDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Hammer Configuration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HammerConfigDlg_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
