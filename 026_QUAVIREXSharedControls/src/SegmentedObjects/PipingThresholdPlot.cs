/*
 * A WinForms control that draws a velocity spectrum against alert and fault limit curves on a
 * log10 Y axis and lets the user pick one spectral bin. LoadSpectrum converts the raw bins to
 * frequencies and log amplitudes and keeps them in _freqs and _spectrum. A mouse click or
 * SetHighlightFrequency snaps to the nearest bin, and HighlightDataPoint marks it with a red point
 * and a text annotation. The Get methods then report the chosen frequency or its original bin
 * index. Plottables accumulate across LoadSpectrum calls until Clear removes them.
 */
using ScottPlot;
using ScottPlot.Plottable;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls.SegmentedObjects
{
    public class PipingThresholdPlot : UserControl
    {
        #region Private Fields

        private FormsPlot _spectrumPlot;
        private ScatterPlot _spectrumScatter;
        private MarkerPlot _highlightedPoint;
        private ScottPlot.Plottable.Annotation _highlightedAnnotation;
        private float _deltaFreqHz;
        /// <summary>
        /// Log10 amplitudes for bins 2 onward: index k corresponds to original bin k+2 and to
        /// frequency _freqs[k].
        /// </summary>
        private double[] _spectrum;
        private double[] _freqs;

        #endregion Private Fields

        #region Constructors

        public PipingThresholdPlot()
        {
            this._spectrumPlot = new FormsPlot()
            {
                Dock = DockStyle.Fill
            };

            this.Controls.Add(_spectrumPlot);
            this.Dock = DockStyle.Fill;
            // This handler snaps clicks to the spectrum. Handlers added later through
            // RegisterMouseDownEventHandler run after it, since delegates fire in subscription
            // order.
            _spectrumPlot.MouseDown += SpectrumPlot_MouseDown;

            _spectrumPlot.Plot.Title("Piping Velocity Spectrum");
            _spectrumPlot.Plot.XLabel("Frequency (Hz)");
            _spectrumPlot.Plot.YLabel("in/sec RMS");
            _spectrumPlot.Plot.Benchmark(enable: false);
        }

        #endregion Constructors

        #region Public Methods

        public void LoadSpectrum(float[] spectrum, float deltaFreqHz)
        {
            // Fewer than three bins leave nothing once bins 0 and 1 are dropped. The call then
            // returns, and the previous plot and data stay.
            if (spectrum.Length < 3)
            {
                return;
            }

            this._deltaFreqHz = deltaFreqHz;

            // Don't include bins 0 and 1
            int len = spectrum.Length - 2;
            this._freqs = new double[len];
            this._spectrum = new double[len];
            double[] threshPt7 = new double[len];
            double[] threshPt9 = new double[len];

            double maxY = double.NegativeInfinity;
            double minY = double.PositiveInfinity;
            // Plot threshold limits for bins 2 to last
            for (int i = 2; i < spectrum.Length; i++)
            {
                // Frequency is bin index times bin width; with deltaFreqHz 0.5, bin 2 is 1.0 Hz
                // and lands at index 0. Amplitudes and limits are stored as log10 so the axis can
                // show decades as whole numbers.
                this._freqs[i - 2] = (double)(i * deltaFreqHz);
                this._spectrum[i - 2] = Math.Log10(spectrum[i]);
                threshPt7[i - 2] = Math.Log10(QUAVIREX.AutoAssetAlarm.PipingAlarmLimits.CalcAlertLimit((float)this._freqs[i - 2]));
                threshPt9[i - 2] = Math.Log10(QUAVIREX.AutoAssetAlarm.PipingAlarmLimits.CalcFaultLimit((float)this._freqs[i - 2]));

                maxY = Math.Max(maxY, Math.Max(this._spectrum[i - 2], Math.Max(threshPt7[i - 2], threshPt9[i - 2]))); // Update Max Y
                minY = Math.Min(minY, Math.Min(this._spectrum[i - 2], Math.Min(threshPt7[i - 2], threshPt9[i - 2]))); // Update Min Y
            }

            // Verify ranges do not go to +/- inf or NaN
            if (double.IsInfinity(maxY) || double.IsNaN(maxY) || double.IsInfinity(minY) || double.IsNaN(minY))
            {
                // A bin of 0 gives a log10 of minus infinity and a negative bin gives NaN, so one
                // such bin stops anything from being drawn. _freqs and _spectrum are already
                // replaced by then, so highlighting still works on the new data.
                return;
            }

            // The limits are added before the spectrum. Only the spectrum scatter is kept in a
            // field, for click snapping.
            var threh90Plot = this._spectrumPlot.Plot.AddScatter(this._freqs, threshPt9, System.Drawing.Color.Red, 1, 5, MarkerShape.filledCircle, LineStyle.Solid, "Fault");
            threh90Plot.MarkerSize = 0; // do not draw markers

            var threh70Plot = this._spectrumPlot.Plot.AddScatter(this._freqs, threshPt7, System.Drawing.Color.Yellow, 1, 5, MarkerShape.filledCircle, LineStyle.Solid, "Alert");
            threh70Plot.MarkerSize = 0; // do not draw markers

            this._spectrumScatter = this._spectrumPlot.Plot.AddScatter(this._freqs, _spectrum, System.Drawing.Color.Blue, 1, 5, MarkerShape.filledCircle, LineStyle.Solid, "Spectrum");
            this._spectrumScatter.MarkerSize = 0; // do not draw markers

            this._spectrumPlot.Plot.Legend(true, Alignment.UpperLeft);

            // Update Y Axis
            var numTicks = (int)Math.Ceiling(maxY) - (int)Math.Floor(minY);
            // Major ticks are whole log10 values, starting at floor(minY), for ceil(maxY) -
            // floor(minY) steps. Example: minY -3.4 and maxY -0.2 give floor -4 and ceil 0, so
            // four ticks at -4, -3, -2 and -1, labelled 10⁻⁴ to 10⁻¹.
            double[] ticksValues = Enumerable.Range(0, numTicks).Select(i => (double)(Math.Floor(minY) + i)).Select(v => v).ToArray();
            string[] ticksNames = ticksValues.Select(v => "10" + ToSuperscript(string.Format("{0}", (int)v))).ToArray();
            this._spectrumPlot.Plot.YAxis.MinorLogScale(true, true, 10);
            this._spectrumPlot.Plot.YTicks(ticksValues, ticksNames);

            this._spectrumPlot.Plot.YAxis.MajorGrid(true, System.Drawing.Color.FromArgb(80, System.Drawing.Color.Black));
            this._spectrumPlot.Plot.YAxis.MinorGrid(true, System.Drawing.Color.FromArgb(20, System.Drawing.Color.Black));

            // Forces a full-quality redraw even if a render is in progress.
            _spectrumPlot.Refresh(lowQuality: false, skipIfCurrentlyRendering: false);
        }

        public void SetHighlightFrequency(double freq)
        {
            // Needs a prior LoadSpectrum with at least three bins; otherwise the call does
            // nothing.
            if (this._freqs == null || this._freqs.Length == 0 ||
                this._spectrum == null || this._spectrum.Length == 0)
            {
                return;
            }

            // We need to get an actual bin freq close to this one.
            double nearFreq = this._freqs.OrderBy<double, double>(v => Math.Abs(v - freq)).First();
            // Picks the nearest bin by absolute distance; OrderBy is stable, so on a tie the lower
            // frequency wins. Example: bins at 1.0, 1.5 and 2.0 with freq 1.6 pick 1.5. IndexOf
            // finds the exact value just taken from the array.
            int freqInd = Array.IndexOf(this._freqs, nearFreq);

            // Converts back to linear amplitude, because HighlightDataPoint takes linear values
            // and logs them again.
            double ampl = Math.Pow(10, this._spectrum[freqInd]);

            this.HighlightDataPoint(nearFreq, ampl);
        }

        public float GetHighlightFrequency()
        {
            if (this._highlightedPoint != null)
            {
                // Returns 0 when nothing is highlighted.
                return (float)this._highlightedPoint.X;
            }
            return 0f;
        }

        public int GetHighlightFrequencyBin()
        {
            double freq = this._highlightedPoint != null ? this._highlightedPoint.X : 0;
            if (freq > 0)
            {
                // Adds 2 to undo the dropped bins 0 and 1. Example: with deltaFreqHz 0.5, a
                // highlight at 1.5 Hz is _freqs index 1, so bin 3 is returned. No highlight, or a
                // frequency of 0 or less, returns -1.
                return Array.IndexOf(this._freqs, freq) + 2;
            }

            return -1;
        }

        /// <summary>
        ///   Clear the plot
        /// </summary>
        public void Clear()
        {
            // Removes every plottable, including the limit curves and the highlight. LoadSpectrum
            // must run again before the plot shows data.
            this._spectrumPlot.Plot.Clear();
            this._spectrumPlot.Refresh(false, false);
        }

        #endregion Public Methods

        #region Event Handlers

        /// <summary>
        /// Lets an owner react to clicks, for example to read the highlighted bin. The internal
        /// snap handler was subscribed first, so it runs first.
        /// </summary>
        public void RegisterMouseDownEventHandler(MouseEventHandler handler)
        {
            this._spectrumPlot.MouseDown += handler;
        }

        private void SpectrumPlot_MouseDown(object sender, MouseEventArgs e)
        {
            (double xPlotCoordinate, double yPlotCoordinate) mouseLocation = this._spectrumPlot.GetMouseCoordinates();
            double xCoor = mouseLocation.xPlotCoordinate;
            double yCoor = mouseLocation.yPlotCoordinate;

            // With no spectrum loaded there is nothing to snap to.
            if (this._spectrumScatter == null)
            {
                return;
            }

            // Snap to nearest position in the scatter plot
            (double x, double y, int index) = this._spectrumScatter.GetPointNearest(xCoor, yCoor);
            // The scatter holds log10 values, so the nearest point's y is raised back to a linear
            // amplitude.
            double amplitude = Math.Pow(10, y);

            this.HighlightDataPoint(x, amplitude);
        }

        private void HighlightDataPoint(double freq, double amplitude)
        {
            // Takes a linear amplitude, plots its log10 to match the axis, and shows the linear
            // value in the text.
            double amp = Math.Log10(amplitude);

            // Highlight point
            if (this._highlightedPoint != null)
            {
                // Only one marker and one annotation exist at a time; the previous pair is removed
                // before new ones are added.
                this._spectrumPlot.Plot.Remove(this._highlightedPoint);
            }

            this._highlightedPoint = _spectrumPlot.Plot.AddPoint(freq, amp);
            this._highlightedPoint.Color = System.Drawing.Color.Red;
            this._highlightedPoint.MarkerSize = 7;
            this._highlightedPoint.MarkerShape = MarkerShape.filledCircle;

            // Annotate the data point
            if (this._highlightedAnnotation != null)
            {
                this._spectrumPlot.Plot.Remove(this._highlightedAnnotation);
            }

            // Example for 12.5 Hz and 0.0123: the annotation reads "Freq: 12.50 Hz" and "Amp:
            // 0.012" on two lines.
            string text = string.Format("Freq: {0:F2} Hz\nAmp: {1:F3}", freq, amplitude);
            this._highlightedAnnotation = _spectrumPlot.Plot.AddAnnotation(text, Alignment.UpperRight);

            this._spectrumPlot.Refresh(lowQuality: false, skipIfCurrentlyRendering: false);
        }

        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// Maps digits and signs to Unicode superscripts and leaves other characters unchanged.
        /// Example: "-3" becomes "⁻³", giving the tick label 10⁻³.
        /// </summary>
        private static string ToSuperscript(string text)
        {
            Dictionary<char, char> map = new Dictionary<char, char>()
            {
                ['0'] = '⁰',
                ['1'] = '¹',
                ['2'] = '²',
                ['3'] = '³',
                ['4'] = '⁴',
                ['5'] = '⁵',
                ['6'] = '⁶',
                ['7'] = '⁷',
                ['8'] = '⁸',
                ['9'] = '⁹',
                ['+'] = '⁺',
                ['-'] = '⁻'
            };

            return new string(text.Select(c => map.ContainsKey(c) ? map[c] : c).ToArray());
        }

        #endregion Private Methods
    }
}
