/*
 * Shows a one-dimensional spectrum in a `CustomPlot` that fills the user control, with a
 * measurement overlay that reports the cursor position. `DisplayData` drops the first two bins of
 * the input, gives the rest evenly spaced X values starting two steps above zero, then switches
 * both axes to autoscale and sets the Y label. The plot calls `OvlyCursorNotificationCatcher` for
 * overlay updates. When the notification carries cursor info, the callback stores the cursor's X
 * value in `_selectedFrequency` and builds the overlay text from the coordinate titles and values.
 * `SelectedFrequency` therefore follows the most recent cursor notification.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Common;

namespace RecordingViewer
{
    public class SpectrumPlotMM : UserControl
    {
        /// <summary>
        /// Four spaces that indent the value line under the title line in the cursor overlay.
        /// </summary>
        protected const string _PAD = "    ";
        double _selectedFrequency;
        private CustomPlot _plot;
        private MeasurementOverlay _ovlyCursor;
        private IContainer components;
        /// <summary>
        /// Written by the cursor callback each time a cursor notification carries an X value, so a
        /// value set here lasts only until the next one.
        /// </summary>
        public double SelectedFrequency
        {
            get { return _selectedFrequency; }
            set { _selectedFrequency = value; }
        }

        /// <summary>
        /// A spectrum plot (frequency X axis, positive Y axis) filling the control, with the cursor
        /// overlay that OvlyCursorNotificationCatcher fills.
        /// </summary>
        public SpectrumPlotMM()
        {
            InitializeComponent();
            _plot = new CustomPlot();
            _plot.Dock = DockStyle.Fill;
            // Setup and overlay registration happen between `BeginUpdate` and `EndUpdate`, so the
            // plot takes all changes as one batch.
            _plot.BeginUpdate();
            QuavirexPlotSetup.SetupSpectrumPlot(_plot, null);
            _ovlyCursor = new MeasurementOverlay("cursor");
            // Starts the overlay with one blank line, matching the text the callback returns when
            // the overlay is hidden.
            _ovlyCursor.SetText(1, new string[] { " " });
            _ovlyCursor.SkipLines = 1;
            _ovlyCursor.PaneBottom = true;
            _ovlyCursor.TextAlignment = StringAlignment.Near;
            _ovlyCursor.SizingString = "AMP - X / AMP - Y";
            _ovlyCursor.NotifyCallback = new MeasurementOverlayNotifyDelegate(OvlyCursorNotificationCatcher);
            // The combined flags choose which overlay updates reach the callback.
            _ovlyCursor.NotifyFilter = MeasurementOverlay.OverlayUpdates.Cursor | MeasurementOverlay.OverlayUpdates.RefCursor;
            _plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyCursor);
            _plot.EndUpdate();
            Controls.Add(_plot);
        }

        protected override void Dispose(bool disposing)
        {
            // Objects in `components` are released only on an explicit dispose. The plot is a
            // child control, so base disposal handles it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            base.AutoScaleMode = AutoScaleMode.None;
        }

        public void DisplayData(float[] arSpec, float deltaFreq, string strUnits, enFreqUnits freqUnits = enFreqUnits.Hz)
        {
            FrequencyAxis.FrequencyUnits units = FrequencyAxis.FrequencyUnits.Hz;
            if (freqUnits == enFreqUnits.KHz)
                units = FrequencyAxis.FrequencyUnits.KHz;
            ((FrequencyAxis)_plot.XAxis).FrequencyDisplay = units;
            // frequency spectrum doesn't include signal at 0 Hz, remove the 2 from the IUFD spectrum
            int iSrt = 2;
            // Needs at least two input values; with fewer the length is negative and allocation
            // throws. Example: 10 values with `deltaFreq` 5 give 8 values, the first at X = 10.
            float[] arFreqSpec = new float[arSpec.Length - iSrt];
            Array.Copy(arSpec, iSrt, arFreqSpec, 0, arFreqSpec.Length);
            // now add the labels x axis and y axis labels
            Data datX = new Data1Num();
            Data1Num dat = (Data1Num)datX;
            // Count, values, step and X offset: the offset `iSrt * deltaFreq` keeps each kept bin
            // at its original frequency.
            dat.Populate(arFreqSpec.Length, arFreqSpec, deltaFreq, iSrt * deltaFreq);
            _plot.SetData(datX);
            // Called with null arguments because the handler ignores them; it makes both axes
            // autoscale to the new data.
            OnResetScale(null, null);
            _plot.YAxisLabel = strUnits;
        }

        public Bitmap GetBitmap()
        {
            return _plot.GetPlotBitmap();
        }

        private void OnResetScale(object obj, EventArgs args)
        {
            // Returns without touching the axes if the plot has been disposed.
            if (_plot.IsDisposed)
                return;
            SetAxisFullRange();
        }

        private void SetAxisFullRange()
        {
            _plot.XAxis.SetAutoScale(true);
            _plot.YAxis.SetAutoScale(true);
        }

        /// <summary>
        /// Always returns true. For a cursor notification it returns two lines, or six when a
        /// reference cursor also exists. For any other notification it returns one blank line and
        /// asks for the overlay to be hidden.
        /// </summary>
        protected virtual bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide)
        {
            bool bRet = true;
            hide = false;
            if (oInfo is NotifyInfoCursor)
            {
                // get the cursor position and display it in the overlay
                string[] sNames = { "", "" };
                _plot.GetAxisCursInfoFormat(PlotAxis.X, out sNames[0]);
                _plot.GetAxisCursInfoFormat(PlotAxis.Y, out sNames[1]);

                string[] sTitles = { string.Empty, string.Empty, string.Empty };
                object[] oCursTransf = { null, null, null };
                object[] oCursTransfRef = { null, null, null };
                string[] sTitleStrings = { string.Empty, string.Empty, string.Empty };
                string[] sUnitStrings = { string.Empty, string.Empty, string.Empty };
                _plot.GetCoordinateNames(out sTitles);
                _plot.GetCursorTransf(out oCursTransf[0], out oCursTransf[1], out oCursTransf[2]);
                _plot.GetReferenceCursorTransf(out oCursTransfRef[0], out oCursTransfRef[1], out oCursTransfRef[2]);
                // The X coordinate is unboxed as `double`, so the cursor transform must hold a
                // boxed `double` there.
                if (oCursTransf[0] != null)
                    _selectedFrequency = (double)oCursTransf[0];

                lines = 0;
                lines = 0;
                if (oCursTransf[0] != null)
                {
                    _plot.GetCoordinateStrings(oCursTransf, out sUnitStrings);
                    lines += 2;
                    if (oCursTransfRef[0] != null)
                    {
                        _plot.GetCoordinateStrings(oCursTransfRef, out sTitleStrings);
                        lines += +4;
                    }
                }

                // New array entries are null, and concatenating onto null yields the appended
                // text, so the `+=` below starts from an empty string.
                text = new string[lines];
                int iLine = 0;
                if (oCursTransf[0] != null)
                {
                    for (int ix = 0; ix < _plot.Dimensions; ix++)
                    {
                        if (ix == 0)
                            text[iLine + 1] += _PAD;
                        if (ix > 0)
                        {
                            text[iLine] += " / ";
                            text[iLine + 1] += " / ";
                        }
                        text[iLine] += sTitles[ix];
                        text[iLine + 1] += sUnitStrings[ix];
                    }
                    iLine += 2;
                }
            }
            else
            {
                lines = 0;
                lines = 1;
                text = new string[lines];
                text[0] = " ";
                hide = true;
            }
            
            return bRet;

        }

    }
}
