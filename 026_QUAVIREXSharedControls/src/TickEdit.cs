/*
 * A borderless popup that edits one end, min or max, of an axis's fixed scale. The constructor
 * swaps placeholder panels for a numeric text box and a clear button. Load reads the axis's fixed
 * scale, data limits and visible range, then prefills the box. Enter or deactivation runs
 * ProcessChanges, which checks the value against the other fixed end and the data limit, writes it
 * back through SetFixedScale and closes; Escape cancels. `_closing` and `_showingMessage` stop
 * deactivation from running ProcessChanges again while the form closes or a message box has focus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls {
    public class TickEdit : Form {

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.Panel pnlValue;
        private System.Windows.Forms.Panel pnlClear;
        private ImageProvider _imageProvider;

        private Axis          _axis;
        private Font          _font;
        private bool          _isMin;

        private FloatTextBox  _ftxValue;
        private PictureButton _btnClear;

        /// <summary>
        /// Null means that end of the axis is not fixed.
        /// </summary>
        private float?        _fixMin;
        private float?        _fixMax;
        private float         _datMin;
        private float         _datMax;
        private float         _curMin;
        private float         _curMax;

        /// <summary>
        /// Set on FormClosing, so the Deactivate raised during closing does not commit a second
        /// time.
        /// </summary>
        private bool          _closing;
        private bool          _showingMessage;

        public TickEdit(Axis axis, Font font, bool isMin) {
            InitializeComponent();

            _imageProvider = new ImageProvider();

            _axis = axis;
            _font = font;
            _isMin = isMin;

            this.Font = _font;

            _ftxValue = new FloatTextBox();
            // The text box takes over the designer placeholder's spot, and the placeholder is then
            // removed.
            _ftxValue.Location = pnlValue.Location;
            _ftxValue.Size = pnlValue.Size;
            _ftxValue.Margin = new Padding(4, 5, 4, 5);
            _ftxValue.TextAlign = HorizontalAlignment.Right;
            _ftxValue.TextChanged += _ftxValue_TextChanged;
            _ftxValue.KeyDown     += _ftxValue_KeyDown;
            this.Controls.Remove(pnlValue);
            this.Controls.Add(_ftxValue);

            _btnClear = _imageProvider.BuildButton(GuiState.NORMAL_INVERTED, GuiState.NORMAL_INVERTED, GuiState.DISABLED, enButtonSize.Small, false, false);
            // Centres the button inside `pnlClear`. For the 28×28 panel at (187,5), a 16-pixel
            // button would be placed at (193,11).
            _btnClear.Location = new Point(pnlClear.Left + pnlClear.Width/2 - _btnClear.Width/2, pnlClear.Top + pnlClear.Height/2 - _btnClear.Height/2);
            _btnClear.Click += _btnClear_Click;
            this.Controls.Remove(pnlClear);
            this.Controls.Add(_btnClear);

            this.FormClosing += (s, e) => _closing = true;
        }

        private void _ftxValue_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                ProcessChanges();
            } else if (e.KeyCode == Keys.Escape) {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private void _ftxValue_TextChanged(object sender, EventArgs e) {
            _btnClear.Enabled = !string.IsNullOrWhiteSpace(_ftxValue.Text);
        }

        private void _btnClear_Click(object sender, EventArgs e) {
            _ftxValue.Text = string.Empty;
        }

        private void TickEdit_Load(object sender, EventArgs e) {
            // Cleared at each load, so a result from an earlier showing does not carry over.
            DialogResult = DialogResult.None;

            // Close() here does not stop the rest of Load from running, so Load returns at once
            // for a non-numeric axis.
            if (!(_axis is NumericAxis)) {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            // Negative entry is allowed only when the axis is not a PositiveAxis.
            NumericAxis nxa = _axis as PositiveAxis;
            _ftxValue.AllowNegative = (nxa == null);

            if (_axis.TickDecimals != null)
                _ftxValue.DecimalPlaces = _axis.TickDecimals.Value;

            object fixMin, fixMax;
            _axis.GetFixedScale(out fixMin, out fixMax);
            _fixMin = null;
            if (fixMin != null)
                _fixMin = DrawingMath.ToFloat(fixMin);
            _fixMax = null;
            if (fixMax != null)
                _fixMax = DrawingMath.ToFloat(fixMax);

            object datMin, datMax;
            _axis.GetDataLimits(out datMin, out datMax);
            _datMin = DrawingMath.ToFloat(datMin);
            _datMax = DrawingMath.ToFloat(datMax);

            object curMin, curMax;
            // The first out value is added to the second, so it is treated as a span. For example,
            // an offset of 2 and a span of 5 give a current range of 2 to 7.
            _axis.GetRangeOffset(out curMax, out curMin);
            _curMin = DrawingMath.ToFloat(curMin);
            _curMax = _curMin + DrawingMath.ToFloat(curMax);

            // The box shows the existing fixed value for this end, or stays blank with the clear
            // button disabled when that end is not fixed.
            if (_isMin) {
                if (_fixMin == null) {
                    _ftxValue.Text = string.Empty;
                    _btnClear.Enabled = false;
                } else {
                    _ftxValue.Value = _fixMin.Value;
                    _btnClear.Enabled = true;
                }

            } else {
                if (_fixMax == null) {
                    _ftxValue.Text = string.Empty;
                    _btnClear.Enabled = false;
                } else {
                    _ftxValue.Value = _fixMax.Value;
                    _btnClear.Enabled = true;
                }

            }
        }

        /// <summary>
        /// Wired to Deactivate, so clicking away from the popup commits the entry.
        /// </summary>
        private void TickEdit_Leave(object sender, EventArgs e) {
            if (!_closing && !_showingMessage)
                ProcessChanges();
        }

        private void TickEdit_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                ProcessChanges();
            } else if (e.KeyCode == Keys.Escape) {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Blank text unfixes this end and keeps the other end as it is. Otherwise the value must
        /// stay at least 0.00001 inside both the other fixed end and the data limit. The form stays
        /// open whenever a check fails.
        /// </summary>
        void ProcessChanges() {
            string errMsg = string.Empty;

            if (_isMin) {
                if (string.IsNullOrWhiteSpace(_ftxValue.Text)) {
                    _axis.SetFixedScale(null, _fixMax, true);
                    Close();
                } else {
                    // `delta` is null when no max is fixed, which skips this check. With a fixed
                    // max of 10, entering 10 gives a delta of 0, which is rejected, while 9.5
                    // gives 0.5, which passes.
                    double? delta = _fixMax - _ftxValue.Value;
                    double threshold = 0.00001;
                    if (delta < threshold && delta != null) {
                        errMsg = "greater than current maximum";
                    } else if ((_datMax - _ftxValue.Value) < 0.00001) {
                        errMsg = "greater than largest data value";
                    } else {
                        _fixMin = _ftxValue.Value;
                        _axis.SetFixedScale(_fixMin, _fixMax, true);
                        Close();
                    }
                }
            } else {
                if (string.IsNullOrWhiteSpace(_ftxValue.Text)) {
                    _axis.SetFixedScale(_fixMin, null, true);
                    Close();
                } else {
                    // `delta` is null when no min is fixed. With a fixed min of 2, entering 2 is
                    // rejected, while 3 passes.
                    double? delta = _ftxValue.Value - _fixMin;
                    double threshold = 0.00001;
                    if (delta < threshold && delta != null) {
                        errMsg = "less than current minimum";
                    } else if ((_ftxValue.Value - _datMin) < 0.00001) {
                        errMsg = "less than smallest data value";
                    } else {
                        _fixMax = _ftxValue.Value;
                        _axis.SetFixedScale(_fixMin, _fixMax, true);
                        Close();
                    }
                }
            }

            // The message box takes focus and so triggers Deactivate. The flag keeps that from
            // re-running ProcessChanges, and focus then returns to the popup so the user can
            // correct the value.
            if (errMsg.Length > 0) {
                _showingMessage = true;
                MessageBox.Show(errMsg);
                _showingMessage = false;
                this.Focus();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// `pnlValue` and `pnlClear` only mark the layout positions; the constructor replaces them
        /// with the real controls.
        /// </summary>
        private void InitializeComponent() {
            this.lblType = new System.Windows.Forms.Label();
            this.pnlValue = new System.Windows.Forms.Panel();
            this.pnlClear = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(5, 9);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(37, 20);
            this.lblType.TabIndex = 0;
            this.lblType.Text = "Min:";
            // 
            // pnlValue
            // 
            this.pnlValue.Location = new System.Drawing.Point(47, 5);
            this.pnlValue.Name = "pnlValue";
            this.pnlValue.Size = new System.Drawing.Size(130, 28);
            this.pnlValue.TabIndex = 2;
            // 
            // pnlClear
            // 
            this.pnlClear.Location = new System.Drawing.Point(187, 5);
            this.pnlClear.Name = "pnlClear";
            this.pnlClear.Size = new System.Drawing.Size(28, 28);
            this.pnlClear.TabIndex = 8;
            // 
            // TickEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(223, 40);
            this.ControlBox = false;
            this.Controls.Add(this.pnlClear);
            this.Controls.Add(this.pnlValue);
            this.Controls.Add(this.lblType);
            this.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TickEdit";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "TickEdit";
            this.Load += new System.EventHandler(this.TickEdit_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TickEdit_KeyDown);
            this.Deactivate += new System.EventHandler(this.TickEdit_Leave);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
