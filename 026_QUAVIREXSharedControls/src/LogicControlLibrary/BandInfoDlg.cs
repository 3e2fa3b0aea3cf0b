/*
 * A fixed-size dialog for editing the low and high band limits of a LogicElement. Initialize
 * replaces two hidden designer text boxes with FloatTextBox instances placed at the same spot.
 * Each box applies its value to the model on Enter or on losing focus, after checking it against
 * the model's default range with everything truncated to two decimals. An out-of-range entry
 * resets the box to the default and leaves the model unchanged. OK writes both values again; any
 * other close restores the band recorded when the dialog opened.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls.Logic_Control;

namespace LogicControlLibrary
{
    public class BandInfoDlg : Form
    {
        #region Constructors

        /// <summary>
        /// Edits are written straight into the passed model as each field is validated; closing
        /// the dialog other than with OK puts back the band the model had when it opened.
        /// </summary>
        public BandInfoDlg(string title, LogicElement model, bool disableFields = false)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it copies font, location and size from the
            // hidden designer boxes. It must also precede the Text assignments below, which target
            // the boxes it creates.
            Initialize(title);

            Model = model;
            // Recorded before any edit, so OnFormClosed can restore exactly these values.
            _openedLow = model.FrequencyLow;
            _openedHigh = model.FrequencyHigh;
            // Shown with two decimals, so a model value of 10 appears as "10.00".
            textBoxLow.Text = string.Format("{0:0.00}", model.FrequencyLow);
            textBoxHigh.Text = string.Format("{0:0.00}", model.FrequencyHigh);

            //change labels based on the captions
            if (Model.Measurement.WaveformCalculationType == QUAVIREX.Common.enCalculationType.FIXED_BAND ||
                Model.Measurement.WaveformCalculationType == QUAVIREX.Common.enCalculationType.BANDPASS_FILTER)
            {
                // FIXED_BAND and BANDPASS_FILTER keep Hz wording. Other calculation types, apart
                // from ORDER_BAND, keep the designer text.
                labelBandLow.Text = "Parameter Band Low Limit (Hz):";
                labelBandHigh.Text = "Parameter Band Low High (Hz):";
            }

            if (Model.Measurement.WaveformCalculationType == QUAVIREX.Common.enCalculationType.ORDER_BAND)
            {
                labelBandLow.Text = "Parameter Band Low Limit (Orders):";
                labelBandHigh.Text = "Parameter Band Low High (Orders):";
            }

            // Disabling only locks the two boxes; OK and Cancel still work, and OK still writes
            // the boxes' values into the model.
            if (disableFields)
            {
                textBoxLow.Enabled = false;
                textBoxHigh.Enabled = false;
            }
            else
            {
                textBoxLow.Enabled = true;
                textBoxHigh.Enabled = true;
            }
        }

        #endregion Constructors

        #region Properties

        public LogicElement Model { get; private set; }

        #endregion Properties

        #region Event Handlers

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool ret = false;

            // Escape cancels and closes. Every other key returns false here, not the base result.
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                this.Close();

                ret = true;
            }

            return (ret);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Covers Cancel, Escape and the title-bar close alike, since only the OK button leaves
            // DialogResult as OK.
            if (DialogResult != DialogResult.OK)
            {
                Model.SetBands(_openedLow, _openedHigh);
            }

            base.OnFormClosed(e);
        }

        #endregion Event Handlers

        #region Methods

        private void Initialize(string title)
        {
            this.Text = title;

            // create custome text box with numeric valication
            textBoxLow = new QUAVIREX.Shared.Controls.FloatTextBox()
            {
                Font = textBoxBandLow.Font,
                Location = textBoxBandLow.Location,
                Name = "textBoxLow",
                Size = textBoxBandLow.Size,
                TabIndex = 1,
                AllowNegative = false
            };

            // Enter and leaving the box both apply the value, so the model can already hold an
            // edited value before OK. That is why OnFormClosed restores on any other close.
            textBoxLow.KeyPress += new KeyPressEventHandler(TextBoxLow_KeyPress);
            textBoxLow.Leave += TextBoxLow_Leave;

            textBoxHigh = new QUAVIREX.Shared.Controls.FloatTextBox()
            {
                Font = textBoxBandHigh.Font,
                Location = textBoxBandHigh.Location,
                Name = "textBoxHigh",
                Size = textBoxBandHigh.Size,
                TabIndex = 2,
                AllowNegative = false
            };

            textBoxHigh.KeyPress += new KeyPressEventHandler(TextBoxHigh_KeyPress);
            textBoxHigh.Leave += TextBoxHigh_Leave;

            Controls.Add(textBoxLow);
            Controls.Add(textBoxHigh);
        }

        #region low band frequency text box event handlers

        private void TextBoxLow_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                ApplyLowValueChange();
            }
        }

        private void TextBoxLow_Leave(object sender, EventArgs e)
        {
            ApplyLowValueChange();
        }

        private void ApplyLowValueChange()
        {
            // Truncation compares to two decimals. If the default high is 99.999, the bound is
            // 99.99. An entry of 99.995 also truncates to 99.99 and passes, yet the model is given
            // the full 99.995.
            double lowerTruncatedValue = Math.Truncate(100 * textBoxLow.Value) / 100;
            double defaultLowTruncatedValue = Math.Truncate(100 * Model.DefaultFrequencyLow) / 100;
            double defaultHighTruncatedValue = Math.Truncate(100 * Model.DefaultFrequencyHigh) / 100;

            // Only the default range is checked here; nothing stops the low limit from being set
            // above the current high limit.
            if (!IsInRange(lowerTruncatedValue, defaultLowTruncatedValue, defaultHighTruncatedValue))
            {
                string text = string.Format("Please enter a value that is in range of the minimum and maximum value of {0:0.00} Hz - {1:0.00} Hz.",
                    Model.DefaultFrequencyLow, Model.DefaultFrequencyHigh);
                string caption = QUAVIREX.Shared.Controls.Properties.Resources.ID_Warning;

                MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                // Only the box is reset to the default low. The model keeps whatever value it last
                // accepted.
                textBoxLow.Text = string.Format("{0:0.00}", (float)Model.DefaultFrequencyLow);
                textBoxLow.SelectAll();
                textBoxLow.Focus();
            }
            else
            {
                // The untruncated value is stored, not the truncated one used for the check.
                Model.FrequencyLow = textBoxLow.Value;
            }
        }

        #endregion low band frequency text box event handlers

        #region high band frequency text box event handlers

        private void TextBoxHigh_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                ApplyHighValueChange();
            }
        }

        private void TextBoxHigh_Leave(object sender, EventArgs e)
        {
            ApplyHighValueChange();
        }

        private void ApplyHighValueChange()
        {
            // Mirrors ApplyLowValueChange for the high box, with the same truncated default range.
            double higherTruncatedValue = Math.Truncate(100 * textBoxHigh.Value) / 100;
            double defaultLowTruncatedValue = Math.Truncate(100 * Model.DefaultFrequencyLow) / 100;
            double defaultHighTruncatedValue = Math.Truncate(100 * Model.DefaultFrequencyHigh) / 100;

            if (!IsInRange(higherTruncatedValue, defaultLowTruncatedValue, defaultHighTruncatedValue))
            {
                string text = string.Format("Please enter a value that is in range of the minimum and maximum value of {0:0.00} Hz - {1:0.00} Hz.",
                    Model.DefaultFrequencyLow, Model.DefaultFrequencyHigh);
                string caption = QUAVIREX.Shared.Controls.Properties.Resources.ID_Warning;

                MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                // An out-of-range high entry resets the box to the default high, and the model
                // keeps its previous high.
                textBoxHigh.Text = string.Format("{0:0.00}", (float)Model.DefaultFrequencyHigh);
                textBoxHigh.SelectAll();
                textBoxHigh.Focus();
            }
            else
            {
                Model.FrequencyHigh = textBoxHigh.Value;
            }
        }

        #endregion high band frequency text box event handlers

        /// <summary>
        /// Inclusive at both ends, so a value exactly equal to either truncated default is
        /// accepted.
        /// </summary>
        private bool IsInRange(double value, double start, double end)
        {
            return value >= start && value <= end;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The designer also sets this DialogResult on the button. Either way, OnFormClosed
            // sees a non-OK result and restores the opening band.
            this.DialogResult = DialogResult.Cancel;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Writes both boxes without the range check, then sets OK, so OnFormClosed leaves
            // these values in place.
            Model.FrequencyLow = textBoxLow.Value;
            Model.FrequencyHigh = textBoxHigh.Value;
            DialogResult = DialogResult.OK;
        }

        #endregion Methods

        #region Designer

        private QUAVIREX.Shared.Controls.FloatTextBox textBoxLow;
        private QUAVIREX.Shared.Controls.FloatTextBox textBoxHigh;
        /// <summary>
        /// The band as the model had it when the dialog opened, put back through SetBands on any
        /// non-OK close.
        /// </summary>
        private double _openedLow;
        private double _openedHigh;

        private IContainer components = null;
        private Label labelBandLow;
        private Label labelBandHigh;
        private TextBox textBoxBandLow;
        private TextBox textBoxBandHigh;
        private Label labelDivider;
        private Button buttonCancel;
        private Button buttonOK;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two designer text boxes are created invisible. They only provide font, position and
        /// size for the FloatTextBox replacements made in Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BandInfoDlg));
            this.labelBandLow = new Label();
            this.labelBandHigh = new Label();
            this.textBoxBandLow = new TextBox();
            this.textBoxBandHigh = new TextBox();
            this.labelDivider = new Label();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.SuspendLayout();
            // 
            // labelBandLow
            // 
            this.labelBandLow.AutoSize = true;
            this.labelBandLow.Font = new Font("Segoe UI", 9.75F);
            this.labelBandLow.Location = new Point(5, 14);
            this.labelBandLow.Name = "labelBandLow";
            this.labelBandLow.Size = new Size(189, 17);
            this.labelBandLow.TabIndex = 6;
            this.labelBandLow.Text = "Parameter Band Low Limit (Hz):";
            // 
            // labelBandHigh
            // 
            this.labelBandHigh.AutoSize = true;
            this.labelBandHigh.Font = new Font("Segoe UI", 9.75F);
            this.labelBandHigh.Location = new Point(5, 45);
            this.labelBandHigh.Name = "labelBandHigh";
            this.labelBandHigh.Size = new Size(189, 17);
            this.labelBandHigh.TabIndex = 8;
            this.labelBandHigh.Text = "Parameter Band Low High (Hz):";
            // 
            // textBoxBandLow
            // 
            this.textBoxBandLow.Font = new Font("Segoe UI", 9.75F);
            this.textBoxBandLow.Location = new Point(245, 11);
            this.textBoxBandLow.Name = "textBoxBandLow";
            this.textBoxBandLow.Size = new Size(227, 25);
            this.textBoxBandLow.TabIndex = 2;
            this.textBoxBandLow.Visible = false;
            // 
            // textBoxBandHigh
            // 
            this.textBoxBandHigh.Font = new Font("Segoe UI", 9.75F);
            this.textBoxBandHigh.Location = new Point(245, 42);
            this.textBoxBandHigh.Name = "textBoxBandHigh";
            this.textBoxBandHigh.Size = new Size(227, 25);
            this.textBoxBandHigh.TabIndex = 3;
            this.textBoxBandHigh.Visible = false;
            // 
            // labelDivider
            // 
            this.labelDivider.BorderStyle = BorderStyle.Fixed3D;
            this.labelDivider.Font = new Font("Segoe UI", 9.75F);
            this.labelDivider.Location = new Point(-8, 114);
            this.labelDivider.Name = "labelDivider";
            this.labelDivider.Size = new Size(525, 2);
            this.labelDivider.TabIndex = 11;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Font = new Font("Segoe UI", 9.75F);
            this.buttonCancel.Location = new Point(385, 121);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(87, 27);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Font = new Font("Segoe UI", 9.75F);
            this.buttonOK.Location = new Point(292, 121);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(87, 27);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // BandInfoDlg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLightLight;
            this.ClientSize = new Size(484, 160);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelDivider);
            this.Controls.Add(this.textBoxBandHigh);
            this.Controls.Add(this.textBoxBandLow);
            this.Controls.Add(this.labelBandHigh);
            this.Controls.Add(this.labelBandLow);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BandInfo";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Designer
    }
}
