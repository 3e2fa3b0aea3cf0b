/*
 * Lets the user set or clear a fixed minimum and maximum for a numeric axis. The constructor swaps
 * the designer's placeholder panels for float text boxes and image buttons created at runtime,
 * taking over each panel's position. Load fills the boxes from the axis's current fixed scale, or
 * closes at once with Cancel if the axis is not numeric. Each clear button empties its box, and
 * TextChanged keeps that button enabled only while the box has text. On OK, FormClosing checks the
 * entered values and then either keeps the dialog open with a message or writes them back with
 * SetFixedScale.
 */
using System;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public partial class AxisFixedScaleDlg : Form
    {
        private ImageProvider _imageProvider;

        private Axis _axis;
        private FloatTextBox _ftxMin;
        private FloatTextBox _ftxMax;
        private PictureButton _btnMinClr;
        private PictureButton _btnMaxClr;

        public AxisFixedScaleDlg(Axis axis)
        {
            InitializeComponent();
            _imageProvider = new ImageProvider();

            _axis = axis;

            // The box takes the placeholder panel's bounds, and the panel is then removed so only
            // the box occupies that spot.
            _ftxMin = new FloatTextBox();
            _ftxMin.Location = pnlMin.Location;
            _ftxMin.Size = pnlMin.Size;
            _ftxMin.Margin = new Padding(4, 5, 4, 5);
            _ftxMin.TextAlign = HorizontalAlignment.Right;
            _ftxMin.TextChanged += _ftxMin_TextChanged;
            this.Controls.Remove(pnlMin);
            this.Controls.Add(_ftxMin);

            _ftxMax = new FloatTextBox();
            _ftxMax.Location = pnlMax.Location;
            _ftxMax.Size = pnlMax.Size;
            _ftxMax.Margin = new Padding(4, 5, 4, 5);
            _ftxMax.TextAlign = HorizontalAlignment.Right;
            _ftxMax.TextChanged += _ftxMax_TextChanged;
            this.Controls.Remove(pnlMax);
            this.Controls.Add(_ftxMax);

            _btnMinClr = _imageProvider.BuildButton(79, 79, 80, enButtonSize.Small, false, false);
            // Centres the button on its placeholder panel. For example, the panel at left 233 and
            // width 28 with a 16-wide button gives left 233 + 14 - 8 = 239.
            _btnMinClr.Location = new System.Drawing.Point(pnlMinClr.Left + pnlMinClr.Width / 2 - _btnMinClr.Width / 2, pnlMinClr.Top + pnlMinClr.Height / 2 - _btnMinClr.Height / 2);
            _btnMinClr.Click += _btnMinClr_Click;
            this.Controls.Remove(pnlMinClr);
            this.Controls.Add(_btnMinClr);

            _btnMaxClr = _imageProvider.BuildButton(79, 79, 80, enButtonSize.Small, false, false);
            _btnMaxClr.Location = new System.Drawing.Point(pnlMaxClr.Left + pnlMaxClr.Width / 2 - _btnMaxClr.Width / 2, pnlMaxClr.Top + pnlMaxClr.Height / 2 - _btnMaxClr.Height / 2);
            _btnMaxClr.Click += _btnMaxClr_Click;
            this.Controls.Remove(pnlMaxClr);
            this.Controls.Add(_btnMaxClr);
        }

        private void _ftxMin_TextChanged(object sender, EventArgs e)
        {
            _btnMinClr.Enabled = !string.IsNullOrWhiteSpace(_ftxMin.Text);
        }

        private void _ftxMax_TextChanged(object sender, EventArgs e)
        {
            _btnMaxClr.Enabled = !string.IsNullOrWhiteSpace(_ftxMax.Text);
        }

        private void _btnMinClr_Click(object sender, EventArgs e)
        {
            _ftxMin.Text = string.Empty;
        }

        private void _btnMaxClr_Click(object sender, EventArgs e)
        {
            _ftxMax.Text = string.Empty;
        }

        private void AxisFixedScaleDlg_Load(object sender, EventArgs e)
        {
            // Setting Cancel before Close means FormClosing skips validation and the axis is left
            // untouched.
            if (!(_axis is NumericAxis))
            {
                DialogResult = DialogResult.Cancel;
                this.Close();
                return;
            }

            // Negative entry is allowed unless the axis is a PositiveAxis.
            NumericAxis naxis = _axis as PositiveAxis;
            _ftxMin.AllowNegative = naxis == null;
            _ftxMax.AllowNegative = naxis == null;

            if(_axis.TickDecimals != null)
            {
                _ftxMin.DecimalPlaces = (int)_axis.TickDecimals.Value;
                _ftxMax.DecimalPlaces = (int)_axis.TickDecimals.Value;
            }

            object min;
            object max;
            _axis.GetFixedScale(out min, out max);
            // A null end from GetFixedScale means that end is not fixed. It is shown as an empty
            // box with its clear button disabled.
            if (min == null)
            {
                _ftxMin.Text = string.Empty;
                _btnMinClr.Enabled = false;
            }
            else
            {
                _ftxMin.Value = (float)DrawingMath.ToDouble(min);
                _btnMinClr.Enabled = true;
            }

            if (max == null)
            {
                _ftxMax.Text = string.Empty;
                _btnMaxClr.Enabled = false;
            }
            else
            {
                _ftxMax.Value = (float)DrawingMath.ToDouble(max);
                _btnMaxClr.Enabled = true;
            }
        }

        private void AxisFixedScaleDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // On application exit the dialog closes without validating or changing the axis.
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return;

            if (DialogResult == DialogResult.OK)
            {
                object vmin;
                object vmax;
                _axis.GetDataLimits(out vmin, out vmax);
                float dvmin = DrawingMath.ToFloat(vmin);
                float dvmax = DrawingMath.ToFloat(vmax);

                // An empty box yields null, which leaves that end of the scale unfixed.
                object min = null;
                object max = null;
                if (!string.IsNullOrWhiteSpace(_ftxMin.Text))
                    min = _ftxMin.Value;
                if (!string.IsNullOrWhiteSpace(_ftxMax.Text))
                    max = _ftxMax.Value;

                // abort stays true when the input passes. It is set false together with a message
                // to reject the input.
                bool abort = true;
                string msg = string.Empty;
                if ((min != null) && (max != null))
                {
                    // Any gap under 0.00001 is rejected, so equal values also fail: min 5 and max
                    // 5 give 0 < 0.00001.
                    if (_ftxMax.Value - _ftxMin.Value < 0.00001)
                    {
                        msg = "Minimum greater than Maximum";
                        abort = false;
                    }
                }
                else if (min != null)
                {
                    // With only a minimum given, it must stay below the largest data value from
                    // GetDataLimits.
                    if (dvmax - _ftxMin.Value < 0.00001)
                    {
                        msg = "Minimum greater than largest data value";
                        abort = false;
                    }
                }
                else if (max != null)
                {
                    if (_ftxMax.Value - dvmin < 0.00001)
                    {
                        msg = "Maximum less than smallest data value";
                        abort = false;
                    }
                }
                if(!abort)
                {
                    MessageBox.Show(msg);
                    // Cancelling the close keeps the dialog open so the user can correct the
                    // values.
                    e.Cancel = true;
                }
                else
                {
                    _axis.SetFixedScale(min, max, true);
                }
            }
        }
    }
}
