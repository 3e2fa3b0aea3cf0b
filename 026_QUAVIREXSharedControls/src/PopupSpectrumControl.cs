/*
 * Shows a spectrum in a popup and lets the user pick a frequency of interest, either by clicking a
 * point on the plot or by typing into a numeric box. SetData loads the spectrum, leaving off the
 * lowest bins and shifting values down by their minimum, while SetFrequency or a user choice
 * stores the unscaled frequency in _seleFreq. UpdateControls is the one place that pushes
 * _seleFreq back out: it writes the scaled value into the box and snaps the plot cursor to the
 * nearest point. It does this under the _autoSet flag, so the cursor move is not taken as a new
 * choice. User choices are reported through FrequencySelected, and a user close only hides the
 * window.
 */
using QUAVIREX.Common;
using LorraRex;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public partial class PopupSpectrumControl : Form
    {
        /// <summary>
        /// The frequency is in the x axis's unscaled units, or null when the selection has been
        /// cleared.
        /// </summary>
        public delegate void FrequencySelectedDelegate(object oSender, float? frequency);

        public event FrequencySelectedDelegate FrequencySelected;

        private ContextMenu _mnuRightClick = new ContextMenu();

        private QUAVIREX_log _logger;
        private float[] _spec;
        private float _deltaFreq;
        /// <summary>
        /// Selected frequency in unscaled axis units; null or a negative value means no selection
        /// and clears the box and cursor.
        /// </summary>
        private float? _seleFreq;
        private enFreqUnits _freqUnits;

        private FloatTextBox _textBoxFreq;
        private QuavirexPlotXY _plot;

        /// <summary>
        /// Number of lowest spectrum bins left off the plot, and also the lower bound for the
        /// harmonic cursor count.
        /// </summary>
        private const int MIN_LINE = 2;
        /// <summary>
        /// Upper bound for the harmonic cursor count passed to the plot options dialog.
        /// </summary>
        private const int MAX_HARMONIC_COUNT = 50;

        private bool _inSetValues = false;
        /// <summary>
        /// True while UpdateControls sets the box and cursor, so Plot_PointSelected and the key
        /// handler ignore what that causes.
        /// </summary>
        private bool _autoSet = false;
        /// <summary>
        /// Set by any non-Enter key press in the box; a typed value is only applied while this is
        /// set.
        /// </summary>
        private bool _textBoxFreqChanged = false;

        public PopupSpectrumControl(QUAVIREX_log logger)
        {
            InitializeComponent();

            _logger = logger;

            //---------------------------------------------------
            // Initialize frequency textbox and controls
            _textBoxFreq = new FloatTextBox();
            _textBoxFreq.Size = new Size(pnlFreq.Width, 27);
            // Centres the box vertically on the placeholder panel: with the panel at Y 13 and
            // height 13, the centre is 13 + 13/2 = 19 in integer maths, and half the box height is
            // taken off that.
            _textBoxFreq.Location = new Point(pnlFreq.Location.X, (pnlFreq.Location.Y + (pnlFreq.Height / 2)) -
                (_textBoxFreq.Height / 2));
            _textBoxFreq.Margin = new Padding(4, 5, 4, 5);
            _textBoxFreq.Name = "_textBoxFreq";
            _textBoxFreq.Text = String.Empty;
            _textBoxFreq.TextAlign = HorizontalAlignment.Right;
            _textBoxFreq.Visible = true;
            _textBoxFreq.KeyPress += _textBoxFreq_KeyPress;
            _textBoxFreq.Leave += _textBoxFreq_Leave;
            _textBoxFreq.TabStop = true;
            _textBoxFreq.TabIndex = pnlFreq.TabIndex;
            // The designer panel only marks position and tab order; it is swapped out for the real
            // box.
            this.Controls.Remove(pnlFreq);
            this.Controls.Add(_textBoxFreq);
            lblFreq.Visible = true;
            _textBoxFreq.Visible = true;

            //---------------------------------------------------
            // Initialize plot control.
            _plot = new QuavirexPlotXY();
            _plot.Location = pnlSpectrum.Location;
            _plot.Size = pnlSpectrum.Size;
            _plot.TabStop = true;
            _plot.TabIndex = pnlSpectrum.TabIndex;
            this.Controls.Remove(pnlSpectrum);
            this.Controls.Add(_plot);
            // SetupSpectrumPlot runs first inside the BeginUpdate/EndUpdate bracket, so the lines
            // after it override its axis label, tick labels and cursor settings.
            _plot.BeginUpdate();
            QuavirexPlotSetup.SetupSpectrumPlot(_plot, null);
            _plot.YAxisLabel = string.Empty;
            _plot.ShowYAxisTickLabels = false;
            _plot.CursorMode = PlotCursorMode.Single;
            _plot.CursorFlag = PlotCursorFlagType.Circle;
            _plot.CursorLineLength = 50;
            _plot.CursorColor = QuavirexPlotSetup.ColorSpecFreqSyncMarker;
            _plot.MicroCursor = false;
            _plot.AutoScaleYAxisToXAxisRange = true;
            _plot.AxisUnitChange += _plot_AxisUnitChange;

            // Called after setup so the label names the unit the x axis was given.
            SetFreqLabel();

            _plot.EndUpdate();

            _plot.PointSelected += new QuavirexPlot.PointSelectDelegate(Plot_PointSelected);

            // Add context menu
            _plot.RightClicked += Plot_RightClicked;

            _plot.Visible = true;
        }

        private void Plot_RightClicked(object oSender, PointF pt, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
        {
            // Right clicks on either axis or on the cursor info leave the menu untouched.
            if (type == QuavirexPlot.PlotClickType.X_Axis || type == QuavirexPlot.PlotClickType.Y_Axis || type == QuavirexPlot.PlotClickType.CursorInfo)
            {
                // No context menu for these types of right click situations
                return;
            }

            // Items the plot already supplied get a separator before the added entry.
            if (mnuContextMenu.Items.Count > 0)
            {
                mnuContextMenu.Items.Add("-");
            }

            ToolStripMenuItem menu = new ToolStripMenuItem("Plot Options", null, OnPlotOptions);
            mnuContextMenu.Items.Add(menu);
        }

        private void OnPlotOptions(object obj, EventArgs args)
        {
            // Use existing cursor settings when setting plot options
            bool bHarmonicCursorMode = _plot.CursorMode == PlotCursorMode.Harmonic;
            int iHarmonicCursorCount = _plot.HarmonicCursorCount;
            // Clamps the current count into 2..50 before seeding the dialog, e.g. 0 becomes 2 and
            // 80 becomes 50.
            if (iHarmonicCursorCount < MIN_LINE)
            {
                iHarmonicCursorCount = MIN_LINE;
            }
            if (iHarmonicCursorCount > MAX_HARMONIC_COUNT)
            {
                iHarmonicCursorCount = MAX_HARMONIC_COUNT;
            }

            MapCtlPlotOptions form = new MapCtlPlotOptions();
            form.SetPreferences(bHarmonicCursorMode, iHarmonicCursorCount);
            // Cursor mode and count change only when the dialog returns OK.
            if (form.ShowDialog() == DialogResult.OK)
            {
                form.GetPreferences(out bHarmonicCursorMode, out iHarmonicCursorCount);
                _plot.CursorMode = bHarmonicCursorMode ? PlotCursorMode.Harmonic : PlotCursorMode.Single;
                _plot.HarmonicCursorCount = iHarmonicCursorCount;
            }
        }

        /// <summary>
        /// Get the current frequency units being displayed on plot
        /// x-axis
        /// </summary>
        private FrequencyAxis.FrequencyUnits PlotFrequencyUnit
        {
            get
            {
                // Will only be a FrequencyAxis coming in, but just to be safe...
                if (_plot == null || _plot.XAxis == null || ((_plot.XAxis is FrequencyAxis) == false))
                {
                    return FrequencyAxis.FrequencyUnits.Hz;
                }

                return ((FrequencyAxis)_plot.XAxis).FrequencyDisplay;
            }
        }

        /// <summary>
        /// Property to set default frequency units and reflect axis unit changes
        ///
        /// May be set at any time to change units. Will update frequency textbox.
        /// </summary>
        public enFreqUnits DefaultFrequencyUnits
        {
            get
            {
                return _freqUnits;
            }

            set
            {
                // Does nothing when the value is unchanged, and any unit but Hz is shown as Cpm.
                // SetData assigns _freqUnits directly, so only this path also rescales the box and
                // relabels.
                if (_freqUnits != value)
                {
                    _freqUnits = value;
                    if (_freqUnits == enFreqUnits.Hz)
                    {
                        ((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
                    }
                    else
                    {
                        ((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;
                    }

                    // Recalculate frequency based on display required
                    if (_seleFreq.HasValue == false)
                    {
                        _textBoxFreq.Text = String.Empty;
                    }
                    else
                    {
                        // Show scaled units for this frequency
                        _textBoxFreq.Value = DrawingMath.ToFloat(_plot.XAxis.ScaleValue(_seleFreq));
                    }

                    // Update label strings
                    SetFreqLabel();

                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Setup the Frequency label
        /// </summary>
        private void SetFreqLabel()
        {
            lblFreq.Text = "Frequency of Interest (" + FreqUnitString + "):";
        }

        /// <summary>
        /// Return frequency unit as a string
        /// </summary>
        private string FreqUnitString
        {
            get
            {
                // Any axis unit other than Hz or Cpm is labelled Orders.
                if (PlotFrequencyUnit == FrequencyAxis.FrequencyUnits.Hz)
                {
                    return "Hz";
                }
                else if (PlotFrequencyUnit == FrequencyAxis.FrequencyUnits.Cpm)
                {
                    return "CPM";
                }
                else return "Orders";
            }
        }

        /// <summary>
        /// Called by parent to reset all data
        /// </summary>
        public void Reset()
        {
            // Clears plotted data and hides the plot; _seleFreq is kept, and a later SetData with
            // a non-empty spectrum shows the plot again.
            if (_plot != null)
            {
                _plot.ClearData(true);
                _plot.Visible = false;
            }
        }

        private void PopupSpectrumControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            // On Application.Exit the close goes ahead; a user close is cancelled and the form
            // hidden, so the same instance can be shown again; other reasons close normally.
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }
            else if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
                return;
            }
            return;
        }

        private void PopupSpectrumControl_VisibleChanged(object sender, EventArgs e)
        {
            // When hidden, focus returns to the owner form if there is one.
            if (Visible == false)
            {
                Owner?.Focus();
            }
        }

        /// <summary>
        /// Set data.
        /// </summary>
        /// <param name="spec">Power spectrum, linear scale, with frequencies based from zero</param>
        /// <param name="freqUnits">Units used for frequency</param>
        /// <param name="deltaFreq">Frequency bin size</param>
        /// <param name="seleFreq">The selected frequency</param>
        public void SetData(float[] spec, enFreqUnits freqUnits, float deltaFreq, float? seleFreq)
        {
            _spec = spec;
            _freqUnits = freqUnits;
            _deltaFreq = deltaFreq;
            _seleFreq = seleFreq;

            // The axis display unit follows the given units, with anything but Hz mapped to Cpm.
            if (_freqUnits == enFreqUnits.Hz)
            {
                ((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
            }
            else
            {
                ((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;
            }

            Data1Num data1 = new Data1Num();
            // A null or empty spectrum clears the plot but still reaches UpdateControls, which
            // refreshes the box.
            if (spec == null || spec.Length == 0)
            {
                _plot.ClearData(true);
            }
            else
            {
                int iSkip = MIN_LINE;
                // This first pass over the raw spectrum only serves to find the minimum. With 1024
                // bins and deltaFreq 0.5 it passes a count of 1022, index 2 and start x 1.0, so
                // bins 0 and 1 are left out.
                data1.Populate(spec.Length - iSkip, spec, iSkip, _deltaFreq, (float)(iSkip * _deltaFreq));
                object minValue, maxVlaue;
                data1.GetDataLimits(1, out minValue, out maxVlaue);
                float tenLog10Offset = DrawingMath.ToFloat(minValue);

                // Normalize the data by subtracting the minimum value from each point
                float[] dataNormalized = new float[spec.Length];
                // Every bin, skipped ones included, is shifted by the minimum, so the lowest
                // plotted value becomes zero; values 3, 5 and 9 become 0, 2 and 6.
                for (int i = 0; i < spec.Length; ++i)
                {
                    dataNormalized[i] = spec[i] - tenLog10Offset;
                }
                // The second pass loads the shifted values with the same count, index and spacing;
                // this is what the plot shows.
                data1.Populate(dataNormalized.Length - iSkip, dataNormalized, iSkip, _deltaFreq, (float)(iSkip * _deltaFreq));
                _plot.SetData(data1);

                _plot.Visible = true;
                _plot.Invalidate();
            }
            UpdateControls();
        }

        /// <summary>
        /// Set selected frequency.
        /// </summary>
        /// <param name="seleFreq"></param>
        public void SetFrequency(float? seleFreq)
        {
            // Does not raise FrequencySelected; only user choices do.
            _seleFreq = seleFreq;
            UpdateControls();
        }

        /// <summary>
        /// Update the controls to match current data.
        /// </summary>
        private void UpdateControls()
        {
            _autoSet = true;
            if (_seleFreq == null || _seleFreq < 0)
            {
                _textBoxFreq.Text = String.Empty;
                _plot.ClearCursors(true);
            }
            else
            {
                _textBoxFreq.Value = DrawingMath.ToFloat(_plot.XAxis.ScaleValue((float)_seleFreq));
                // Placing the cursor needs a data set; without one only the box is updated.
                if(_plot.DataSets > 0)
                {
                    object oY = _plot.GetAmplitudeAt(0, _seleFreq);
                    object[] xyz = new object[] { _seleFreq, oY, null };
                    int index1, index2;
                    float fraction;
                    // Locate gives two point indices and a fraction between them for the selected
                    // x; a negative first index falls back to the last point.
                    _plot.GetData(0).Locate(xyz[0], xyz[1], xyz[2], out index1, out index2, out fraction);
                    if (index1 < 0)
                    {
                        index1 = _plot.GetData(0).Points - 1;
                    }

                    // Picks the nearer point: a fraction of 0.7 picks index2, while 0.5 or less
                    // keeps index1.
                    int index = index1;
                    if (fraction > .5)
                        index = index2;
                    _plot.CursorToPoint(0, index);
                }
            }
            // Cleared only after the cursor move, so a PointSelected it raises is still ignored.
            _autoSet = false;
        }

        /// <summary>
        /// Called when the user moves the cursor
        /// </summary>
        private void Plot_PointSelected(object oSender, int iSet, int iPoint, object oX, object oY, object oZ, bool isBump)
        {
            if (_autoSet)
            {
                // Got here because we are programmatically setting the cursor
                return;
            }

            // The chosen point's x becomes the selection and is reported, then UpdateControls
            // writes it into the box and re-places the cursor.
            float freq = DrawingMath.ToFloat(oX);
            _seleFreq = freq;
            FrequencySelected?.Invoke(this, _seleFreq);
            UpdateControls();
        }

        private void PopupSpectrumControl_Shown(object sender, EventArgs e)
        {
            // Shown fires the first time the form is displayed, syncing box and cursor with any
            // selection set before that.
            UpdateControls();
        }
        private void _textBoxFreq_Leave(object sender, EventArgs e)
        {
            // Leaving the box applies a typed value only if a key was pressed since the last
            // apply.
            if (_textBoxFreq.Enabled && _textBoxFreqChanged)
            {
                UpdateFreqFromUI();
            }
        }

        private void _textBoxFreq_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter applies at once without setting the changed flag; if nothing else was typed
            // first, no event fires and UpdateControls just rewrites the box from _seleFreq.
            if (e.KeyChar == 13)
            {
                // Enter. Process immediately.
                UpdateFreqFromUI();
                return;
            }

            if (!_autoSet)
            {
                // If auto-setting then ignore
                _textBoxFreqChanged = true;
            }
        }

        /// <summary>
        /// Update the freqency from the UI
        /// </summary>
        private void UpdateFreqFromUI()
        {
            lblFreq.Visible = true;
            _textBoxFreq.Visible = true;

            if (_textBoxFreqChanged)
            {
                // Cleared before use, so a Leave that follows an Enter does not apply the same
                // value twice.
                _textBoxFreqChanged = false;

                // Get frequency now
                float newFreq = DrawingMath.ToFloat(_plot.XAxis.UnscaleValue(_textBoxFreq.Value));
                if (newFreq > 0.0f)
                {
                    _seleFreq = newFreq;
                }
                else
                {
                    _seleFreq = null;
                }

                FrequencySelected?.Invoke(this, _seleFreq);
            }

            // Runs even when nothing was typed, restoring the box from the stored selection.
            UpdateControls();
        }

        private void _plot_AxisUnitChange(object oSender, PlotAxis axis, QuavirexPlot.AxisUnitChangeType type, bool userSet)
        {
            // Only x-axis unit changes matter: the box is rescaled and the label renamed, while
            // _freqUnits is left as it is.
            if (axis == PlotAxis.X)
            {
                if (_seleFreq.HasValue)
                {
                    _textBoxFreq.Value = DrawingMath.ToFloat(_plot.XAxis.ScaleValue((float)_seleFreq));
                }
                else
                {
                    _textBoxFreq.Text = String.Empty;
                }
                SetFreqLabel();
            }
        }
    }
}
