/*
 * Dialog that edits one numeric window setting and checks it against the window type before
 * letting an OK close go through. The caller sets the title, label, value and input and output
 * window types with SetProperties, shows the dialog, and reads the value back with GetProperties.
 * The constructor puts a FloatTextBox where the designer's placeholder panel sat. FormClosing
 * checks the value only when closing with OK, and only for a Force input window or an Exponential
 * output window; an out-of-range value shows a message and cancels the close.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
    public class WindowConfigDlg : Form
    {
        private FloatTextBox textBoxSetting;
        private InputWindowType _inType;
        private OutputWindowType _outType;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelSettingName;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel panelSettingValue;

        public WindowConfigDlg()
        {
            this.InitializeComponent();

            this.textBoxSetting = new FloatTextBox();
            this.textBoxSetting.Location = this.panelSettingValue.Location;
            this.textBoxSetting.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxSetting.Name = "textBoxSetting";
            this.textBoxSetting.Size = this.panelSettingValue.Size;
            this.textBoxSetting.TabIndex = 5;
            this.textBoxSetting.Text = "3";
            this.textBoxSetting.TextAlign = HorizontalAlignment.Right;
            this.textBoxSetting.Visible = true;
            this.Controls.Add(this.textBoxSetting);
            this.Controls.Remove(this.panelSettingValue);

            // With these defaults no range check applies until SetProperties supplies other types.
            this._inType = InputWindowType.None;
            this._outType = OutputWindowType.NoDamping;
        }   // WindowConfigDlg

        public void SetProperties(string title, string settingName, double settingValue, InputWindowType inType, OutputWindowType outType)
        {
            this._inType = inType;
            this._outType = outType;

            this.Text = title;
            this.labelSettingName.Text = settingName;
            // The value is stored as float, so the double loses precision in the box.
            this.textBoxSetting.Value = (float) settingValue;
        }   // SetProperties

        /// <summary>
        /// Returns the box value widened back to double, and is meant to be called after the dialog
        /// closes.
        /// </summary>
        public void GetProperties(out double settingValue)
        {
            settingValue = this.textBoxSetting.Value;
        }   // GetProperties

        private void WindowConfigDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel closes are never checked.
            if (DialogResult == DialogResult.OK)
            {
                // Force window: the percent time must lie in [0.01, 50), so 50 is rejected and
                // 49.99 accepted. A failure cancels the close and keeps the dialog open.
                if (this._inType == InputWindowType.Force)
                {
                    if (this.textBoxSetting.Value >= 50)
                    {
                        MessageBox.Show("Percent Time must be less than 50%", "Force Window Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        e.Cancel = true;
                        return;
                    }
                    else if (this.textBoxSetting.Value < 0.01f)
                    {
                        MessageBox.Show("Percent Time must be greater than or equal to 0.01%", "Force Window Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        e.Cancel = true;
                        return;
                    }
                }
                // Exponential window: the decay percent must lie in [0.01, 100). If both types
                // call for checks, the force check runs first and stops at its first failure.
                if (this._outType == OutputWindowType.Exponential)
                {
                    if (this.textBoxSetting.Value >= 100)
                    {
                        MessageBox.Show("Decay Percent must be less than 100%", "Exponential Window Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        e.Cancel = true;
                        return;
                    }
                    else if (this.textBoxSetting.Value < 0.01f)
                    {
                        MessageBox.Show("Decay Percent must be greater than or equal to 0.01%", "Exponential Window Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        e.Cancel = true;
                        return;
                    }
                }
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelSettingName = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelSettingValue = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // labelSettingName
            // 
            this.labelSettingName.Location = new System.Drawing.Point(13, 17);
            this.labelSettingName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSettingName.Name = "labelSettingName";
            this.labelSettingName.Size = new System.Drawing.Size(136, 21);
            this.labelSettingName.TabIndex = 61;
            this.labelSettingName.Text = "Setting Name Here:";
            this.labelSettingName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button1
            // 
            this.button1.AutoSize = true;
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(254, 52);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 27);
            this.button1.TabIndex = 69;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(173, 52);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 27);
            this.buttonOK.TabIndex = 70;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // panelSettingValue
            // 
            this.panelSettingValue.Location = new System.Drawing.Point(157, 15);
            this.panelSettingValue.Name = "panelSettingValue";
            this.panelSettingValue.Size = new System.Drawing.Size(174, 25);
            this.panelSettingValue.TabIndex = 71;
            // 
            // WindowConfigDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(350, 101);
            this.Controls.Add(this.panelSettingValue);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.labelSettingName);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WindowConfigDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "XXX Window Configuration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WindowConfigDlg_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
