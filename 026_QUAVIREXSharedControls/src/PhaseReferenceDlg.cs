using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Asks for the frequency at which waveform phases are compared. The frequency is entered in
    /// the plot's units (Hz or CPM) and handed back in Hz, up to the given maximum (in Hz).
    /// </summary>
    public class PhaseReferenceDlg : Form
    {
        private IContainer components = null;
        private Label label1;
        private FloatTextBox ftxFrequency;
        private Button buttonOK;
        private Button buttonCancel;

        private enFreqUnits _freqUnits;

        public PhaseReferenceDlg(double maxFrequency, enFreqUnits freqUnits, bool touchUIMode)
        {
            InitializeComponent();
            _freqUnits = freqUnits;

            float factor = (freqUnits == enFreqUnits.CPM) ? 60f : 1f;
            label1.Text = "Reference frequency (" + ((freqUnits == enFreqUnits.CPM) ? "CPM" : "Hz") + ")";
            ftxFrequency.Minimum = 0f;
            ftxFrequency.Maximum = (float)maxFrequency * factor;

            if (touchUIMode)
            {
                this.Font = new Font(this.Font.FontFamily, 14f);
                this.Scale(new SizeF(2f, 2f));
            }
        }

        /// <summary> The frequency entered, in Hz. </summary>
        public double Frequency
        {
            get
            {
                double f = ftxFrequency.Value;
                return (_freqUnits == enFreqUnits.CPM) ? f / 60.0 : f;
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

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.ftxFrequency = new FloatTextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 18);
            this.label1.Name = "label1";
            this.label1.TabIndex = 2;
            // 
            // ftxFrequency
            // 
            this.ftxFrequency.Location = new Point(170, 15);
            this.ftxFrequency.Name = "ftxFrequency";
            this.ftxFrequency.Size = new Size(100, 20);
            this.ftxFrequency.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(106, 50);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(195, 50);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            // 
            // PhaseReferenceDlg
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(282, 85);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ftxFrequency);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PhaseReferenceDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Phase Reference";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
