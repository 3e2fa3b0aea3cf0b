using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Asks for an amplification factor as a whole number within the slider's current limits; OK
    /// keeps the dialog open until the entry lies within those limits. SpecifyPlaybackSpeedDlg asks
    /// for its quantity the same way.
    /// </summary>
    public class SpecifyAmpFactorDlg : Form
    {
        #region CLASS_DATA_MEMBERS...

        private Label _labelAmpFactor;
        private Int32TextBox _ampFactorTextBox;
        private Button _buttonOK;
        private Button _buttonCancel;

        private int _min;
        private int _max;
        private readonly string _quantity;
        #endregion CLASS_DATA_MEMBERS


        #region Constructor...
        public SpecifyAmpFactorDlg(bool touchUIMode) : this(touchUIMode, "Specify Amplification Factor", "Amplification factor")
        {
        }

        protected SpecifyAmpFactorDlg(bool touchUIMode, string title, string quantity)
        {
            Text = title;
            _quantity = quantity;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            if (touchUIMode)
                Font = new Font("Segoe UI", 14.25F);

            int rowHeight = touchUIMode ? 40 : 28;
            _labelAmpFactor = new Label { AutoSize = true, Location = new Point(12, 15) };
            _ampFactorTextBox = new Int32TextBox { Location = new Point(12, 15 + rowHeight), Size = new Size(touchUIMode ? 150 : 100, rowHeight - 4), TextAlign = HorizontalAlignment.Right, AllowNegative = false, TabIndex = 0 };
            _buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(12, 25 + 2 * rowHeight), Size = new Size(touchUIMode ? 110 : 75, rowHeight), TabIndex = 1 };
            _buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(_buttonOK.Right + 10, _buttonOK.Top), Size = _buttonOK.Size, TabIndex = 2 };
            Controls.AddRange(new Control[] { _labelAmpFactor, _ampFactorTextBox, _buttonOK, _buttonCancel });
            AcceptButton = _buttonOK;
            CancelButton = _buttonCancel;
            ClientSize = new Size(Math.Max(_buttonCancel.Right + 12, touchUIMode ? 360 : 240), _buttonOK.Bottom + 12);
            FormClosing += SpecifyAmpFactorDlg_FormClosing;
        }
        #endregion Constructor


        #region PUBLIC_METHODS...
        public void SetAmpFactor(int ampFactor, int min, int max)
        {
            _min = min;
            _max = max;
            _labelAmpFactor.Text = _quantity + " (" + min + " - " + max + "):";
            _ampFactorTextBox.Minimum = min;
            _ampFactorTextBox.Maximum = max;
            _ampFactorTextBox.Value = ampFactor;
        }

        public int GetAmpFactor()
        {
            return _ampFactorTextBox.Value;
        }
        #endregion PUBLIC_METHODS


        #region PRIVATE_METHODS...
        private void SpecifyAmpFactorDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                return;

            int value = _ampFactorTextBox.Value;
            if (value < _min || value > _max)
            {
                MessageBox.Show("The " + _quantity.ToLower() + " must be between " + _min + " and " + _max + ".", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }
        #endregion PRIVATE_METHODS
    }
}
