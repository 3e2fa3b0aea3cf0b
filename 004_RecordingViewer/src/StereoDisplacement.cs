/*
 * Loads a left and a right recording, tracks image features inside a chosen region through every
 * frame of each, and charts the horizontal position per frame for each view and the absolute
 * difference between them, as a waveform or as a magnitude spectrum. Opening a file goes through
 * OpenFile and UpdateDisplayedImage, which show frame 0 and keep it as a bitmap. Drawing a
 * rectangle on the left view runs OnROIDefinedLeft. button1_Click matches frame 0 of both files
 * with ORB features, places the right region at the left one plus the found offset and calls
 * OnROIDefinedRight. Both callbacks feed ComputeDisparity and UpdateAllPlots, and UpdateAllPlots
 * converts units through GetPlotData and computes spectra through GetSpectrum and the native FFT
 * in Execute. A file must be open before its region is defined, and the left region must exist
 * before button1_Click places the right one.
 */
using ImageAccess;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using LorraRex;
using QUAVIREX.Calculations;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using System.Linq;
using Emgu.CV.Util;
using Emgu.CV.CvEnum;




namespace RecordingViewer
{
    public partial class StereoDisplacement : Form
    {
        /// <summary>
        /// Native routine that prepares the FFT for a given sample count; the forward call takes no
        /// length of its own, so callers record the count in _fftDescriptorLength.
        /// </summary>
        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MKLCreateDescriptor(Int32 count);

        /// <summary>
        /// Native forward transform over pinned complex buffers; it works on the length given to
        /// the last MKLCreateDescriptor call, so both buffers must hold at least that many
        /// elements.
        /// </summary>
        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern int MKLExecuteFFT_Forward(MKL_Complex8* input, MKL_Complex8* output);

        enum eStereoPerspective { Left, Right };
        /// <summary>
        /// The names of eDisplayUnits and eWaveformSpectrum fill the combo boxes in declared order,
        /// and UpdatePlot casts SelectedIndex straight back to these enums, so reordering members
        /// changes which mode an item selects.
        /// </summary>
        enum eDisplayUnits { Mils, Pixels };
        /// <summary>
        /// Selects which chart, and which stored signal, GetPlotData works on.
        /// </summary>
        enum ePlotType { Left, Right, Disparity };
        enum eWaveformSpectrum { Waveform, Spectrum };

        private OpenFileDialog _ofd;
        /// <summary>
        /// One reader per view; each holds the file opened by OpenFile and is handed to
        /// DispCalcs.PerformCalcs to track through the whole recording.
        /// </summary>
        private ImageFileAccess _imageFileAccessLeft;
        private ImageFileAccess _imageFileAccessRight;
        private string _filenameLeft;
        private string _filenameRight;
        /// <summary>
        /// Filled by OpenImageFile and used for frame size, pixel format, framerate, frame count
        /// and tracking.
        /// </summary>
        private RecordingProperties _recPropsLeft;
        private RecordingProperties _recPropsRight;
        private QUAVIREX_log _logger;
        private string _recDir;

        private ImageControl _imageControlLeft;
        private ImageControl _imageControlRight;

        /// <summary>
        /// Origin and size of the selected region in full-frame pixels; the right pair is set from
        /// the left region plus the matched offset.
        /// </summary>
        private Point _roiPntLeft;
        private Size _roiSzLeft;
        private Point _roiPntRight;
        private Size _roiSzRight;
        /// <summary>
        /// Origin of the search region from ExpandROI; the same origin is added to the tracked
        /// amplitudes to form _pixelXLeft and _pixelXRight.
        /// </summary>
        private Point _roiPntLeftNew;
        private Size _roiSzLeftNew;
        private Point _roiPntRightNew;
        private Size _roiSzRightNew;

        /// <summary>
        /// Feature points found in the selected region; the ROI callbacks rewrite them into
        /// search-region coordinates before tracking.
        /// </summary>
        private PointF[] _refInputFeaturesArrayLeft;
        private PointF[] _refInputFeaturesArrayRight;

        /// <summary>
        /// Frame 0 of each recording as a bitmap, loaded by UpdateDisplayedImage; the ROI callbacks
        /// crop it, so the matching file must be open first.
        /// </summary>
        private Bitmap _fullImageLeft;
        private Bitmap _fullImageRight;

        private DispCalcs _dispCalcs;

        /// <summary>
        /// Per-frame tracked offsets as returned by DispCalcs.GetData, before the search-region
        /// origin is added.
        /// </summary>
        private double[] _amplitudeXLeft;
        private double[] _amplitudeYLeft;
        private double[] _amplitudeXRight;
        private double[] _amplitudeYRight;

        /// <summary>
        /// Per-frame positions in full-frame pixels (amplitude plus search origin); _pixelDisparity
        /// holds the absolute difference of the two X arrays.
        /// </summary>
        private double[] _pixelXLeft;
        private double[] _pixelXRight;
        private double[] _pixelYLeft;
        private double[] _pixelYRight;
        private double[] _pixelDisparity;

        /// <summary>
        /// Last converted waveforms written by GetPlotData; every redraw overwrites them.
        /// </summary>
        private double[] _plotDataLeft;
        private double[] _plotDataRight;
        private double[] _plotDataDepth;

        /// <summary>
        /// Last magnitude spectra written by GetPlotData in spectrum mode.
        /// </summary>
        private double[] _fftDataLeft;
        private double[] _fftDataRight;
        private double[] _fftDataDepth;
        /// <summary>
        /// Rounded shift from the first surviving feature match in Draw; button1_Click adds it to
        /// the left region origin to place the right region.
        /// </summary>
        private System.Drawing.Point _roiOffset;
        /// <summary>
        /// Overwritten by each ROI callback with whatever GetData returns.
        /// </summary>
        private Image<Rgb, byte>[] _comparisonROIs;
        /// <summary>
        /// Sample count the native FFT was last prepared for; it starts at 0, so the first Execute
        /// call prepares one.
        /// </summary>
        private int _fftDescriptorLength;





        /// <summary>
        /// Builds the window: designer controls first, then the two image controls, the combo data
        /// sources and the change handlers.
        /// </summary>
        public StereoDisplacement(QUAVIREX_log logger)
        {
            InitializeComponent();
            _logger = logger;
            // Makes sure the recordings folder under the user's Documents exists; CreateDirectory
            // also creates missing parent folders.
            _recDir = Path.Combine(new[] { Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Recordings", "Stereo Test" });
            if (!Directory.Exists(_recDir))
                Directory.CreateDirectory(_recDir);

            _ofd = new OpenFileDialog();
            _ofd.Filter = "QUAVIREX Recordings (*.quavirex)|*.quavirex";
            _imageFileAccessLeft = new ImageFileAccess();
            _imageFileAccessRight = new ImageFileAccess();



            // The left view lets the user draw a rectangular ROI, which calls OnROIDefinedLeft.
            _imageControlLeft = new ImageControl(_logger, OnROIDefinedLeft, null, string.Empty, false);
            _imageControlLeft.AllowAnnotations = true;
            _imageControlLeft.AllowGrid(true);
            _imageControlLeft.Dock = DockStyle.Fill;
            _imageControlLeft.EnableROI(enROIMode.Rectangle, true);
            panelImageControlLeft.Controls.Add(_imageControlLeft);

            _imageControlRight = new ImageControl(_logger, OnROIDefinedRight, null, string.Empty, false);
            _imageControlRight.AllowAnnotations = true;
            _imageControlRight.AllowGrid(true);
            _imageControlRight.Dock = DockStyle.Fill;
            // The right view allows no drawn ROI; its region is set only through button1_Click,
            // which calls OnROIDefinedRight directly.
            _imageControlRight.EnableROI(enROIMode.None, true);
            panelImageControlRight.Controls.Add(_imageControlRight);


            this.Load += StereoDisplacement_Load;

            // DataSource is assigned before the handler is attached, so filling the list does not
            // start a redraw while no data exists.
            comboDisplayUnits.DataSource = Enum.GetNames(typeof(eDisplayUnits));
            comboDisplayUnits.SelectedIndexChanged += ComboBoxDisplayUnits_SelectedIndexChanged;

            _dispCalcs = new DispCalcs();

            // A change to any of these values only redraws from the stored pixel arrays; tracking
            // is rerun only when an ROI is defined again, so the values handed to PerformCalcs
            // stay as they were until then.
            numBaseline.ValueChanged += Parameter_ValueChanged;
            numDistance.ValueChanged += Parameter_ValueChanged;
            numPixelSize.ValueChanged += Parameter_ValueChanged;
            numFocalLength.ValueChanged += Parameter_ValueChanged;
            numUserFramerate.ValueChanged += Parameter_ValueChanged;

            // Same order as above: items first, handler after.
            comboBoxWaveSpectrum.DataSource = Enum.GetNames(typeof(eWaveformSpectrum));
            comboBoxWaveSpectrum.SelectedIndexChanged += ComboBoxWaveSpectrum_SelectedIndexChanged;

        }

        private void ComboBoxWaveSpectrum_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateAllPlots();
        }

        private void Parameter_ValueChanged(object sender, EventArgs e)
        {
            UpdateAllPlots();
        }

        private void ComboBoxDisplayUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateAllPlots();
        }

        private void StereoDisplacement_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Redraws the three charts in this order; each call recomputes its data from the stored
        /// pixel arrays, and the disparity call also refreshes the two read-only text boxes when
        /// mils are selected.
        /// </summary>
        private void UpdateAllPlots()
        {
            UpdatePlot(ePlotType.Left);
            UpdatePlot(ePlotType.Right);
            UpdatePlot(ePlotType.Disparity);
        }

        /// <summary>
        /// Returns a new array with offset added to every sample and leaves the input untouched;
        /// unlike RemoveMean and ScaleSignal it has no null check.
        /// </summary>
        double[] AddPixelOffset(double[] input, double offset)
        {
            double[] output = new double[input.Length];
            for (int i = 0; i < input.Length; i++)
                output[i] = input[i] + offset;
            return output;
        }

        /// <summary>
        /// Returns a copy with the arithmetic mean subtracted; for example {2, 4, 9} has mean 5 and
        /// becomes {-3, -1, 4}. Null gives null and an empty array gives an empty array.
        /// </summary>
        double[] RemoveMean(double[]input)
        {
            if (input == null) return null;
            double sum = 0.0;
            double[] output = new double[input.Length];

            for (int i = 0; i < input.Length; i++)
                sum += input[i];
            sum = sum / input.Length;
            for (int i = 0; i < input.Length; i++)
                output[i] = input[i] - sum;

            return output;
        }

        /// <summary>
        /// Arithmetic mean of the samples; an empty array gives NaN because the sum is divided by
        /// zero.
        /// </summary>
        private double ComputeMean(double[] input)
        {
            double sum = 0.0;
            double[] output = new double[input.Length];

            for (int i = 0; i < input.Length; i++)
                sum += input[i];
            sum = sum / input.Length;
            
            return sum;
        }

        /// <summary>
        /// Spectrum range from 0 up to 1% above the largest value; for example a peak of 200 gives
        /// 0 to 202.
        /// </summary>
        void GetSpectrumPlotLimits(double[] input, out double minY, out double maxY)
        {
            double min = Double.MaxValue;
            double max = Double.MinValue;
            minY = min;
            maxY = max;
            double margin = 1.01;
            double nextValue;

            for (int i = 0; i < input.Length; i++)
            {
                nextValue = input[i];
                if (nextValue < min) min = nextValue;
                if (nextValue > max) max = nextValue;
            }

            minY = 0;
            maxY = max * margin;
        }

        /// <summary>
        /// Y range slightly wider than the data, widened around the mean so the margin follows the
        /// spread of the signal rather than its offset.
        /// </summary>
        void GetPlotLimits(double[] input, out double minY, out double maxY)
        {
            double min = Double.MaxValue;
            double max = Double.MinValue;
            double marginPos = 1.01;
            double marginNeg = 0.99;
            double avg = 0.0;
            double nextValue;
            minY = min;
            maxY = max;

            for (int i = 0; i < input.Length; i++)
                avg += input[i];
            avg = avg / input.Length;

            // Extremes are taken as deviations from the mean, not raw values.
            for (int i = 0; i < input.Length; i++)
            {
                nextValue = input[i] - avg;
                if (nextValue < min) min = nextValue;
                if (nextValue > max) max = nextValue;
            }

            // Negative deviations grow by 1% and positive ones by 1%, pushing both ends away from
            // the mean. For {10, 12, 14}: mean 12, deviations -2 and 2 become -2.02 and 2.02,
            // giving 9.98 to 14.02. A constant signal gives 0 for both, so the range collapses to
            // the mean.
            if (min < 0) min *= marginPos;
            else min *= marginNeg;

            if (max < 0) max *= marginNeg;
            else max *= marginPos;

            // Shifts the widened extremes back around the mean.
            minY = min + avg;
            maxY = max + avg;
        }

        /// <summary>
        /// Per-frame disparity as |left X − right X|; for example 300.4 and 250.1 give 50.3. It
        /// returns without change until both views are tracked and throws when the two recordings
        /// produced different frame counts.
        /// </summary>
        void ComputeDisparity()
        {
            if (_pixelXLeft == null || _pixelXRight == null) return;
            if (_pixelXLeft.Length != _pixelXRight.Length) throw new Exception("displacement vectors are not the same length");

            _pixelDisparity = new double[_pixelXLeft.Length];

            for (int i = 0; i < _pixelXLeft.Length; i++)
                _pixelDisparity[i] = Math.Abs(_pixelXLeft[i] - _pixelXRight[i]);
        }

        /// <summary>
        /// Copy with every sample multiplied by scale; null gives null.
        /// </summary>
        double []ScaleSignal(double[] input, double scale)
        {
            if (input == null) return null;
            double[] output = new double[input.Length];

            for (int i = 0; i < input.Length; i++)
                output[i] = input[i] * scale;

            return output;
        }

        void ClearPlot(ePlotType plot)
        {
        }

        /// <summary>
        /// Turns disparity in pixels into a mean-removed depth signal and reports the mean through
        /// meanFactor. With focal length f mm, pixel size p µm and baseline b, effectiveBaseline is
        /// b·f·1000/p, each sample is 39.3701·effectiveBaseline/disparity, and meanFactor is their
        /// mean divided by 39370.1. For f = 50, p = 5.86, b = 101 and 100 px in every frame:
        /// effectiveBaseline ≈ 861,775, each sample ≈ 339,282 and meanFactor ≈ 8.62. A zero
        /// disparity sample gives infinity.
        /// </summary>
        private double[] ComputePixelsToDepth(double[] input, out double meanFactor)
        {
            if (input == null)
            {
                meanFactor = 0;
                return null;
            }

            double[] output = new double[input.Length];
            double focalLength = (double)numFocalLength.Value;
            // Pixel size is entered in micrometres; dividing by 1000 puts it in the same
            // millimetres as the focal length.
            double pixelSize = (double)numPixelSize.Value / 1000.0;
            double baseline = (double)numBaseline.Value;
            double effectiveBaseline = baseline * (1.0 / pixelSize) * focalLength;

            for (int i = 0; i < input.Length; i++)
            {
                output[i] = 39.3701 * effectiveBaseline / input[i];
            }

            // Taken before RemoveMean, since after it the mean is zero.
            meanFactor = ComputeMean(output) / 39370.1;

            output = RemoveMean(output);

            return output;
        }

        /// <summary>
        /// Scales pixel positions by 39370.10·distance·pixelSize/focalLength and removes the mean.
        /// Distance 1.00, pixel size 5.86 µm and focal length 50 mm give about 4.614 per pixel, so
        /// a 2-pixel swing becomes about 9.23.
        /// </summary>
        private double[] ComputePixelsToMils(double[] input)
        {
            if (input == null)
                return null;

            double[] output = new double[input.Length];
            double focalLength = (double)numFocalLength.Value;
            double pixelSize = (double)numPixelSize.Value / 1000.0;
            double distance = (double)numDistance.Value;
            double factor = 39370.10 * distance * pixelSize / focalLength;

            for (int i = 0; i < input.Length; i++)
                output[i] = factor * input[i];

            output = RemoveMean(output);

            return output;
        }

        /// <summary>
        /// Picks the chart for plotType and returns the samples to draw. Waveform in pixels returns
        /// the stored array itself, mean included; every other mode returns a new mean-removed
        /// array, and spectrum modes pass it through GetSpectrum. Results are also kept in the
        /// matching _plotData and _fftData fields.
        /// </summary>
        private double[] GetPlotData(ePlotType plotType, eDisplayUnits units, eWaveformSpectrum waveSpec, out DevExpress.XtraCharts.Series series, out DevExpress.XtraCharts.Diagram diagram)
        {
            // Used only for the disparity correction ratio below.
            double distance = (double)numDistance.Value;

            if (plotType == ePlotType.Left)
            {
                series = chartDispXLeft.Series[0];
                diagram = chartDispXLeft.Diagram;
                if (waveSpec == eWaveformSpectrum.Waveform)
                {
                    if (eDisplayUnits.Pixels == units)
                        return _pixelXLeft;
                    else
                    {
                        _plotDataLeft = ComputePixelsToMils(_pixelXLeft);
                        return _plotDataLeft;
                    }
                }
                else 
                {
                    if (units == eDisplayUnits.Mils)
                        _plotDataLeft = ComputePixelsToMils(_pixelXLeft);
                    else
                        _plotDataLeft = RemoveMean(_pixelXLeft);

                    _fftDataLeft = GetSpectrum(_plotDataLeft);

                    return _fftDataLeft;
                }
            }
            else if (plotType == ePlotType.Right)
            {
                series = chartDispXRight.Series[0];
                diagram = chartDispXRight.Diagram;
                if (eWaveformSpectrum.Waveform == waveSpec)
                {

                    if (eDisplayUnits.Pixels == units)
                        return _pixelXRight;
                    else
                    {
                        _plotDataRight = ComputePixelsToMils(_pixelXRight);
                        return _plotDataRight;
                    }
                }
                else
                {
                    if (units == eDisplayUnits.Mils)
                        _plotDataRight = ComputePixelsToMils(_pixelXRight);
                    else
                        _plotDataRight = RemoveMean(_pixelXRight);

                    _fftDataRight = GetSpectrum(_plotDataRight);

                    return _fftDataRight;
                }

            }
            else if (plotType == ePlotType.Disparity)
            {
                series = chartDisparity.Series[0];
                diagram = chartDisparity.Diagram;
                if (eWaveformSpectrum.Waveform == waveSpec)
                {
                    if (eDisplayUnits.Pixels == units)
                        return _pixelDisparity;
                    else
                    {
                        double meanFactor;

                        _plotDataDepth = ComputePixelsToDepth(_pixelDisparity, out meanFactor);
                        // meanFactor goes to the Stereo Distance box and distance/meanFactor to
                        // Measured/Computed. With meanFactor 8.62 and a distance of 1.00 the ratio
                        // is about 0.116, and when Apply Correction is checked the depth signal is
                        // multiplied by it.
                        textBoxStereoDistance.Text = meanFactor.ToString();

                        double correctionFactor = distance / meanFactor;

                        textBoxDistanceRatio.Text = correctionFactor.ToString();
                        if (checkBoxCorrection.Checked)
                            _plotDataDepth = ScaleSignal(_plotDataDepth, correctionFactor);
                        return _plotDataDepth;
                    }
                }
                else
                {
                    // Same depth path as the waveform branch, so the two text boxes are refreshed
                    // in spectrum mode too.
                    if (units == eDisplayUnits.Mils)
                    {
                        double meanFactor;
                        _plotDataDepth = ComputePixelsToDepth(_pixelDisparity, out meanFactor);
                        textBoxStereoDistance.Text = meanFactor.ToString();
                        double correctionFactor = distance / meanFactor;
                        textBoxDistanceRatio.Text = correctionFactor.ToString();
                        if (checkBoxCorrection.Checked)
                            _plotDataDepth = ScaleSignal(_plotDataDepth, correctionFactor);
                    }
                    else
                        _plotDataDepth = RemoveMean(_pixelDisparity);

                    _fftDataDepth = GetSpectrum(_plotDataDepth);
                    return _fftDataDepth;
                }

            }
            // Reached only for a value outside ePlotType's three members.
            series = null;
            diagram = null;

            return null;
        }

        /// <summary>
        /// Windows the waveform and returns a magnitude spectrum of N/2 bins with the two lowest
        /// bins cleared.
        /// </summary>
        private double[] GetSpectrum(double[] waveform)
        {
            if (waveform == null) return null;
            int size = waveform.Length;
            float[] signal = new float[waveform.Length];
            float[] magnitude = new float[waveform.Length / 2];
            double[] doubleMag = new double[waveform.Length / 2];

            for (int i = 0; i < size; i++)
            {
                // Window 1 − cos(2πi/(N−1)) is 0 at both ends and 2 in the middle, a Hann shape at
                // twice its usual height; N = 5 gives 0, 1, 2, 1, 0.
                float window = (float)(1 * (1.0 - Math.Cos(2.0 * Math.PI * i / (size - 1))));
                signal[i] = ((float)(waveform[i])) * window;
            }

            // The array allocated above is replaced by the one Execute creates.
            Execute(signal, out magnitude);
            // remove DC
            magnitude[0] = 0.0f;
            // Bin 1 is cleared as well, because the window spreads any remaining zero-frequency
            // content into the neighbouring bin.
            magnitude[1] = 0.0f;

            return Array.ConvertAll<float, double>(magnitude, f => f);


        }

        /// <summary>
        /// Clears the series and refills it. Waveform x values are i/framerate seconds, so at 120
        /// fps sample 60 sits at 0.5. Spectrum spacing is framerate/2/binCount: 1024 samples give
        /// 512 bins, so at 120 fps each bin is about 0.117 Hz apart and the last lies just below
        /// 60. Both modes take the Y range from GetPlotLimits.
        /// </summary>
        private void UpdatePlot(ePlotType plotType)
        { 
            DevExpress.XtraCharts.Series series;
            DevExpress.XtraCharts.Diagram diagram;

            // Valid only while the combo items keep the enum order set in the constructor.
            eDisplayUnits units = (eDisplayUnits)comboDisplayUnits.SelectedIndex;
            eWaveformSpectrum waveSpec = (eWaveformSpectrum)comboBoxWaveSpectrum.SelectedIndex;
            double[] data = GetPlotData(plotType, units, waveSpec, out series, out diagram);

            // Cleared even when data is null, so a view that has not been tracked shows an empty
            // chart.
            series.Points.Clear();

            if (comboBoxWaveSpectrum.SelectedIndex == (int)eWaveformSpectrum.Waveform)
            {
                double TimeSpacing = 1.0 / (double)numUserFramerate.Value;
                if (data != null)
                {
                    for (int i = 0; i < data.Length; i++)
                        series.Points.Add(new DevExpress.XtraCharts.SeriesPoint(i * TimeSpacing, data[i]));

                    GetPlotLimits(data, out double minY, out double maxY);
                    (diagram as DevExpress.XtraCharts.XYDiagram).AxisY.VisualRange.MinValue = minY;
                    (diagram as DevExpress.XtraCharts.XYDiagram).AxisY.VisualRange.MaxValue = maxY;

                }
                if (units == eDisplayUnits.Pixels)
                    (diagram as DevExpress.XtraCharts.XYDiagram).AxisY.Title.Text = "pixels";
                else
                    (diagram as DevExpress.XtraCharts.XYDiagram).AxisY.Title.Text = "mils";
            }
            else
            {
                if (data != null)
                {
                    // data holds N/2 bins of an N-sample waveform, so this equals framerate/N per
                    // bin.
                    double freqSpacing = (double)numUserFramerate.Value / 2.0 / (double)data.Length;

                    for (int i = 0; i < data.Length; i++)
                        series.Points.Add(new DevExpress.XtraCharts.SeriesPoint(i * freqSpacing, data[i]));

                    GetPlotLimits(data, out double minY, out double maxY);
                    (diagram as DevExpress.XtraCharts.XYDiagram).AxisY.VisualRange.MinValue = minY;
                    (diagram as DevExpress.XtraCharts.XYDiagram).AxisY.VisualRange.MaxValue = maxY;
                }
                if (units == eDisplayUnits.Pixels)
                    (diagram as DevExpress.XtraCharts.XYDiagram).AxisY.Title.Text = "pixels";
                else
                    (diagram as DevExpress.XtraCharts.XYDiagram).AxisY.Title.Text = "mils";
            }
            
        }

        /// <summary>
        /// Performs a forward FFT on single dimensional real data of floats
        /// and returns the magnitude of the first half of the spectrum
        /// </summary>
        /// <param name="original">The real input samples</param>
        /// <param name="mag">The magnitude spectrum</param>
        public unsafe void Execute(float[] original, out float[] mag)
        {
            // Real samples go into the real parts; imaginary parts keep their default of zero.
            MKL_Complex8[] input = new MKL_Complex8[original.Length];
            for (int i = 0; i < original.Length; i++)
            {
                input[i].real = original[i];
            }
            MKL_Complex8[] output = new MKL_Complex8[original.Length];
            // Pinning both arrays keeps their addresses fixed while the native code reads and
            // writes them.
            fixed (MKL_Complex8* p_input = input)
            fixed (MKL_Complex8* p_output = output)
            {
                // The native FFT uses the descriptor prepared by MKLCreateDescriptor; it is
                // created again here whenever the input length differs from the size it was last
                // created for.
                if (_fftDescriptorLength != original.Length)
                {
                    // Prepared again only when the length changes, so repeated spectra of one
                    // length reuse the same setup.
                    MKLCreateDescriptor(original.Length);
                    _fftDescriptorLength = original.Length;
                }
                MKLExecuteFFT_Forward(p_input, p_output);
            }

            
            

            var scale = 1.0f;
            mag = new float[original.Length / 2];
            for (int i = 0; i < mag.Length; i++)
            {
                // Only the first half of the output is read, and each magnitude is doubled; a bin
                // with real 3 and imaginary 4 gives 10.
                mag[i] = (float)System.Math.Sqrt(output[i].real * output[i].real + output[i].imag * output[i].imag) * 2.0f * scale;
            }

        }


        /// <summary>
        /// Shows the chosen view's frame in its image control and loads frame 0 as a bitmap into
        /// _fullImageLeft or _fullImageRight for ROI cropping.
        /// </summary>
        private void UpdateDisplayedImage(eStereoPerspective perspective)
        {
            DateTime timeStamp;
            ushort[] extraPixelInfo;
            byte[] displayPixels;

            if (eStereoPerspective.Left == perspective)
            {
                _imageFileAccessLeft.ReadImage(0, _recPropsLeft, out timeStamp, out extraPixelInfo, true, out displayPixels, false, false);
                // 12 only for the 12-bit format; any other format is shown as 8-bit.
                var imageFormatBits = (ushort)(_recPropsLeft.ImageFormat == QUAVIREX.Common.enImageFormat.ImageFormat_12bit ? 12 : 8);
                _imageControlLeft.SetImage(displayPixels, _recPropsLeft.Width, _recPropsLeft.Height, imageFormatBits, extraPixelInfo, enFrameOrientation.Normal);

                _imageFileAccessLeft.ReadImage(0, _recPropsLeft, true, out timeStamp, out _fullImageLeft, false);
            }
            else
            {
                _imageFileAccessRight.ReadImage(1, _recPropsRight, out timeStamp, out extraPixelInfo, true, out displayPixels, false, false);
                var imageFormatBits = (ushort)(_recPropsRight.ImageFormat == QUAVIREX.Common.enImageFormat.ImageFormat_12bit ? 12 : 8);
                _imageControlRight.SetImage(displayPixels, _recPropsRight.Width, _recPropsRight.Height, imageFormatBits, extraPixelInfo, enFrameOrientation.Normal);

                _imageFileAccessRight.ReadImage(0, _recPropsRight, true, out timeStamp, out _fullImageRight, false);
            }
        }

        /// <summary>
        /// Tracks the left view: only the first ROI is used, rounded to whole pixels. Returns Error
        /// when no ROI is given or no features are found, and Ok after tracking and redrawing.
        /// </summary>
        private enResult OnROIDefinedLeft(List<Roi> listROIs)
        {
            if (listROIs.Count <= 0)
                return enResult.Error;

            Rectangle r = Rectangle.Round(listROIs[0].ImageRectangle);
            Point loc = r.Location;
            Size size = r.Size;
            _roiPntLeft = loc;
            _roiSzLeft = size;

            // Emptied first, so a failed callback leaves no stale curve.
            chartDispXLeft.Series[0].Points.Clear();

            // Fixed values handed unchanged to FindFeatures and PerformCalcs; OnROIDefinedRight
            // uses the same set, so both views are tracked alike.
            int R = 10;
            int Q = 200;
            double gamma = 1e-6;
            int K = 30;
            int percent = 4;

           

            (chartDispXLeft.Diagram as DevExpress.XtraCharts.XYDiagram).AxisY.Title.Text = "pixels";

            enFeatureType featType = enFeatureType.BestSingleCorner;
            // Emgu's Copy honours the ROI, so refImage holds only the selected rectangle.
            Image<Gray, byte> imageGray = _fullImageLeft.ToImage<Gray, byte>();
            imageGray.ROI = new Rectangle(_roiPntLeft, _roiSzLeft);
            Image<Gray, byte> refImage = imageGray.Copy();
            _refInputFeaturesArrayLeft = DispCalcs.FindFeatures(featType, refImage, R);

            // A null result ends the callback before any tracking or plotting.
            if (_refInputFeaturesArrayLeft == null) return enResult.Error;
            Image <Rgb, byte> refCopy = refImage.Convert<Rgb, byte>();
            // Features are marked on a colour copy of the crop and shown in the left preview box.
            DrawFeatures(_refInputFeaturesArrayLeft, refCopy);
            pictureBoxRoiLeft.Image = new Bitmap(refCopy.AsBitmap());

            double distanceInMM = (double)numDistance.Value;
            double focalLengthInMM = (double)numFocalLength.Value;
            double pixelSizeInMicrons = (double)numPixelSize.Value;
            Point roiNewPoint;
            Size refImageSz;

            // ExpandROI derives the search region's origin and size from the selected rectangle
            // and the frame size.
            DispCalcs.ExpandROI(_roiSzLeft, _roiPntLeft, _fullImageLeft.Size, out refImageSz, out roiNewPoint);

            imageGray.ROI = new Rectangle(roiNewPoint, refImageSz);
            Image<Gray, byte> nextImage = imageGray.Copy();
            // Shift from search origin to ROI origin: ROI at (120, 80) and search origin (100, 60)
            // give (20, 20), so a feature found at (5, 7) in the ROI crop moves to (25, 27) in the
            // search crop.
            int offset_x = _roiPntLeft.X - roiNewPoint.X;// known offset in x direction
            int offset_y = _roiPntLeft.Y - roiNewPoint.Y;// known offset in y direction

            _roiPntLeftNew = roiNewPoint;

            // Rewritten in place; from here on the array holds search-region coordinates.
            for (int i = 0; i < _refInputFeaturesArrayLeft.Length; i++)
                _refInputFeaturesArrayLeft[i] = new PointF(_refInputFeaturesArrayLeft[i].X + offset_x, _refInputFeaturesArrayLeft[i].Y + offset_y);

            bool DisplayFileReadTimeMsec = false;  // keep it on "false" most of the time. This option displays time measured for a file read operation
            bool DisplayEachFrameTable = true;     // "true" when we want to see the data after each frame is processed. Otherwise only _pre_ and _post_
            bool DisplaySearchResultsViaMessageBox = true;  // "true" is conventional
            bool bFalse;
            bFalse = false;
            // Tracks the features through the left recording; the distance, focal length and pixel
            // size are read from the controls only at this moment.
            _dispCalcs.PerformCalcs(_imageFileAccessLeft, _recPropsLeft, featType, DisplaySearchResultsViaMessageBox, bFalse, Q, gamma, K, percent, R, roiNewPoint, refImageSz,
                                    _refInputFeaturesArrayLeft, nextImage, distanceInMM, focalLengthInMM, pixelSizeInMicrons, DisplayFileReadTimeMsec, DisplayEachFrameTable, false);

            // Only the X and Y amplitudes are kept; the averages and indices are dropped.
            _dispCalcs.GetData(out _amplitudeXLeft, out _amplitudeYLeft, out double averXMicrons, out double averYMicrons, out int[] fileIndecies, out _comparisonROIs);
            // Adding the search origin gives full-frame positions, so disparity includes the
            // horizontal distance between the two views' regions.
            _pixelXLeft = AddPixelOffset(_amplitudeXLeft, roiNewPoint.X);
            _pixelYLeft = AddPixelOffset(_amplitudeYLeft, roiNewPoint.Y);
            // With only the left view tracked this returns without change.
            ComputeDisparity();

            // The FFT descriptor is sized here from the left waveform; Execute creates it again
            // when a spectrum of another length is requested.
            MKLCreateDescriptor(_pixelXLeft.Length);
            _fftDescriptorLength = _pixelXLeft.Length;

            UpdateAllPlots();
            return enResult.Ok;
        }

        /// <summary>
        /// Same pipeline as the left callback for the right view; it is reached through
        /// button1_Click, since the right image control allows no drawn ROI.
        /// </summary>
        private enResult OnROIDefinedRight(List<Roi> listROIs)
        {
            if (listROIs.Count <= 0)
                return enResult.Error;
            Rectangle r = Rectangle.Round(listROIs[0].ImageRectangle);
            Point loc = r.Location;
            Size size = r.Size;
            _roiPntRight = loc;
            _roiSzRight = size;

            chartDispXRight.Series[0].Points.Clear();
            int R = 10;
            int Q = 200;
            double gamma = 1e-6;
            int K = 30;
            int percent = 4;
            double distanceInMM = (double)numDistance.Value;
            double focalLengthInMM = (double)numFocalLength.Value;
            double pixelSizeInMicrons = (double)numPixelSize.Value;

            (chartDispXRight.Diagram as DevExpress.XtraCharts.XYDiagram).AxisY.Title.Text = "pixels";

            enFeatureType featType = enFeatureType.BestSingleCorner;
            Image<Gray, byte> imageGray = _fullImageRight.ToImage<Gray, byte>();
            imageGray.ROI = new Rectangle(_roiPntRight, _roiSzRight);
            Image<Gray, byte> refImage = imageGray.Copy();
            _refInputFeaturesArrayRight = DispCalcs.FindFeatures(featType, refImage, R);
            
            if (_refInputFeaturesArrayRight == null) return enResult.Error;

            Image<Rgb, byte> refCopy = refImage.Convert<Rgb, byte>();
            DrawFeatures(_refInputFeaturesArrayRight, refCopy);
            pictureBoxRoiRight.Image = new Bitmap(refCopy.AsBitmap());


            
            Point roiNewPoint;
            Size refImageSz;
            // The search origin is kept in _roiPntRightNew and added to the right amplitudes
            // below.
            DispCalcs.ExpandROI(_roiSzRight, _roiPntRight, _fullImageRight.Size, out refImageSz, out roiNewPoint);
            _roiPntRightNew = roiNewPoint;

            imageGray.ROI = new Rectangle(roiNewPoint, refImageSz);
            Image<Gray, byte> nextImage = imageGray.Copy();
            int offset_x = _roiPntRight.X - roiNewPoint.X;// known offset in x direction
            int offset_y = _roiPntRight.Y - roiNewPoint.Y;// known offset in y direction

            for (int i = 0; i < _refInputFeaturesArrayRight.Length; i++)
                _refInputFeaturesArrayRight[i] = new PointF(_refInputFeaturesArrayRight[i].X + offset_x, _refInputFeaturesArrayRight[i].Y + offset_y);

            bool DisplayFileReadTimeMsec = false;  // keep it on "false" most of the time. This option displays time measured for a file read operation
            bool DisplayEachFrameTable = true;     // "true" when we want to see the data after each frame is processed. Otherwise only _pre_ and _post_
            bool DisplaySearchResultsViaMessageBox = true;  // "true" is conventional
            bool bTrue;
            bTrue = false;
            _dispCalcs.PerformCalcs(_imageFileAccessRight, _recPropsRight, featType, DisplaySearchResultsViaMessageBox, bTrue, Q, gamma, K, percent, R, roiNewPoint, refImageSz,
                                    _refInputFeaturesArrayRight, nextImage, distanceInMM, focalLengthInMM, pixelSizeInMicrons, DisplayFileReadTimeMsec, DisplayEachFrameTable, false);

            _dispCalcs.GetData(out _amplitudeXRight, out _amplitudeYRight, out double averXMicrons, out double averYMicrons, out int[] fileIndecies, out _comparisonROIs);
            _pixelXRight = AddPixelOffset(_amplitudeXRight, roiNewPoint.X);
            _pixelYRight = AddPixelOffset(_amplitudeYRight, roiNewPoint.Y);
            // Once both views are tracked this builds the disparity; the frame counts must match
            // or it throws.
            ComputeDisparity();

            UpdateAllPlots();
            return enResult.Ok;
        }

        /// <summary>
        /// Draws a green cross at each rounded point: a horizontal stroke from x−2 to x+2 and a
        /// vertical one from y−2 to y+2, one pixel wide.
        /// </summary>
        public static void DrawFeatures(PointF[] featuresArray, Image<Rgb, byte> imageClr)
        {
            foreach (var item in featuresArray)
            {
                Point point1 = new Point((int)Math.Round(item.X) - 2, (int)Math.Round(item.Y));
                Point point2 = new Point((int)Math.Round(item.X) + 2, (int)Math.Round(item.Y));
                Point point3 = new Point((int)Math.Round(item.X), (int)Math.Round(item.Y) + 2);
                Point point4 = new Point((int)Math.Round(item.X), (int)Math.Round(item.Y) - 2);
                CvInvoke.Line(imageClr, point1, point2, new MCvScalar(0, 255, 0), 1);
                CvInvoke.Line(imageClr, point3, point4, new MCvScalar(0, 255, 0), 1);
            }
        }

        /// <summary>
        /// Opens the file in the view's reader, shows its framerate and frame count, and loads its
        /// first frame. Returns false and shows a message when OpenImageFile reports a nonzero
        /// status.
        /// </summary>
        private bool OpenFile(string filename, eStereoPerspective perspective)
        {
            var fileStatus = (byte) (0);
            if (eStereoPerspective.Left == perspective)
            {
                fileStatus = _imageFileAccessLeft.OpenImageFile(filename, out _recPropsLeft);
                labelFramerateLeft.Text = _recPropsLeft.Framerate.ToString();
                labelFramesLeft.Text = _recPropsLeft.TotalNumImages.ToString();
            }
            else
            {
                fileStatus = _imageFileAccessRight.OpenImageFile(filename, out _recPropsRight);
                labelFramerateRight.Text = _recPropsRight.Framerate.ToString();
                labelFramesRight.Text = _recPropsRight.TotalNumImages.ToString();
            }

            UpdateDisplayedImage(perspective);

            if (fileStatus != 0)
            {
                MessageBox.Show("It appears as if you are trying to open a previous version of an QUAVIREX recording file.", "File Open", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// After a successful open, clears the left preview and ROIs; stored X positions are zeroed
        /// in place (the right ones too) and the charts redrawn, so old curves flatten until a new
        /// ROI is defined.
        /// </summary>
        private void buttonLeftFile_Click(object sender, EventArgs e)
        {
            if (_ofd.ShowDialog(this) == DialogResult.OK)
            {
                _filenameLeft = _ofd.FileName;
                textBoxLeftFile.Text = Path.GetFileName(_filenameLeft);
                _ofd.InitialDirectory = Path.GetFullPath(_filenameLeft);
                if (OpenFile(_filenameLeft, eStereoPerspective.Left))
                {
                    pictureBoxRoiLeft.Image = null;
                    _imageControlLeft.ClearROIs();
                    if (_pixelXLeft != null)
                    {
                        Array.Clear(_pixelXLeft, 0, _pixelXLeft.Length);
                        if (_pixelXRight != null)
                            Array.Clear(_pixelXRight, 0, _pixelXRight.Length);
                        UpdateAllPlots();
                    }
                }
            }

        }

        /// <summary>
        /// Same as the left handler, but only the right X positions are zeroed.
        /// </summary>
        private void buttonRightFile_Click(object sender, EventArgs e)
        {
            if (_ofd.ShowDialog(this) == DialogResult.OK)
            {
                _filenameRight = _ofd.FileName;
                textBoxRightFile.Text = Path.GetFileName(_filenameRight);
                _ofd.InitialDirectory = Path.GetFullPath(_filenameRight);
                if (OpenFile(_filenameRight, eStereoPerspective.Right))
                {
                    pictureBoxRoiRight.Image = null;
                    _imageControlRight.ClearROIs();
                    if (_pixelXRight != null)
                    {
                        Array.Clear(_pixelXRight, 0, _pixelXRight.Length);
                        UpdateAllPlots();
                    }
                }
            }

        }

        /// <summary>
        /// Correction is applied only inside GetPlotData, so a redraw is enough.
        /// </summary>
        private void checkBoxCorrection_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAllPlots();
        }


        // The best matching region of one image appears in the other, but the orientation may be different. 
        // In this example, we use the ORB feature detector with Brute force matcher,
        // the model of the object is first detected, and then it is located in the observed (scene) image.
        // Homography is also computed to find the location of the model image in the observed image.
        public static void FindMatch(Mat modelImage, Mat observedImage, out VectorOfKeyPoint modelKeyPoints, out VectorOfKeyPoint observedKeyPoints, VectorOfVectorOfDMatch matches, out Mat mask, out Mat homography)
        {
            // Two candidates per observed descriptor, so the uniqueness vote can compare the best
            // match with the second best.
            int k = 2;
            // Ratio limit for VoteForUniqueness: a match survives only when its best distance is
            // clearly smaller than the second best.
            double uniquenessThreshold = 0.8;
            homography = null;

            modelKeyPoints = new VectorOfKeyPoint();
            observedKeyPoints = new VectorOfKeyPoint();

            using (UMat uModelImage = modelImage.GetUMat(AccessType.Read))
            using (UMat uObservedImage = observedImage.GetUMat(AccessType.Read))
            {
                int maxKeypoints = 9000;

                // Up to 9000 keypoints, scale step 1.2 over 8 pyramid levels, Harris scoring.
                ORB orbDetector = new ORB(
                    maxKeypoints,
                    1.2f,
                    8,
                    31,
                    0,
                    2,
                    ORB.ScoreType.Harris,
                    31,
                    20);

                Mat modelDescriptors = new Mat();

                orbDetector.DetectAndCompute(uModelImage, null, modelKeyPoints, modelDescriptors, false);

                Mat observedDescriptors = new Mat();

                orbDetector.DetectAndCompute(uObservedImage, null, observedKeyPoints, observedDescriptors, false);

                using (BFMatcher matcher = new BFMatcher(DistanceType.Hamming))
                {
                    matcher.Add(modelDescriptors);
                    // The observed image is the query and the model the train set, so QueryIdx
                    // indexes observed keypoints and TrainIdx model keypoints.
                    matcher.KnnMatch(observedDescriptors, matches, k, null, false);

                    // One mask row per match, all 255 meaning kept; each vote clears the rows it
                    // rejects.
                    mask = new Mat(matches.Size, 1, DepthType.Cv8U, 1);
                    mask.SetTo(new MCvScalar(255));
                    Features2DToolbox.VoteForUniqueness(matches, uniquenessThreshold, mask);

                    int nonZeroCount = CvInvoke.CountNonZero(mask);
                    // A homography needs at least four correspondences, so each vote must leave
                    // four; otherwise homography stays null.
                    if (nonZeroCount >= 4)
                    {
                        // Scale increment 1.5 and 20 rotation bins for the size-and-orientation
                        // vote.
                        nonZeroCount = Features2DToolbox.VoteForSizeAndOrientation(modelKeyPoints, observedKeyPoints,
                            matches, mask, 1.5, 20);
                        if (nonZeroCount >= 4)
                            homography = Features2DToolbox.GetHomographyMatrixFromMatchedFeatures(modelKeyPoints,
                                observedKeyPoints, matches, mask, 2);
                    }
                }
            }

        }

        /// <summary>
        /// Keeps each match row whose first or second candidate pairs points less than a quarter of
        /// the image diagonal apart and less than 5 pixels apart vertically. A 400×300 model gives
        /// a 125-pixel limit.
        /// </summary>
        private VectorOfVectorOfDMatch GetBestMatches(VectorOfKeyPoint key1, VectorOfKeyPoint key2, VectorOfVectorOfDMatch matches, int width, int height)
        {
            VectorOfVectorOfDMatch retMatches = new Emgu.CV.Util.VectorOfVectorOfDMatch();
            double thresholdVal = 0.25 * Math.Sqrt(height*height + width*width);
            for (int i = 0; i < matches.Size; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    // Skips candidates whose indices fall outside either keypoint list.
                    if (matches[i][j].QueryIdx < key2.Size && matches[i][j].TrainIdx < key1.Size)
                    {
                        PointF pt1 = key1[matches[i][j].TrainIdx].Point;
                        PointF pt2 = key2[matches[i][j].QueryIdx].Point;
                        double dx = pt1.X - pt2.X;
                        double dy = pt1.Y - pt2.Y;
                        double dist = Math.Sqrt(dx * dx + dy * dy);
                        Console.WriteLine("distance: {0} dx: {1} dy: {2}", dist, dx, dy);
                        if (dist < thresholdVal && Math.Abs(dy) < 5) //eliminate point pairs far away from the mean
                        {
                            retMatches.Push(matches[i]);
                            // Ends the inner loop so a row is pushed at most once.
                            j = matches[i].Size;
                        }
                    }
                }
            }

            return retMatches;
        }

        /// <summary>
        /// Returns the index of the keypoint with the largest Response, or -1 for an empty list;
        /// the result depends only on Response values.
        /// </summary>
        public int FindNearestKeypoint(VectorOfKeyPoint keyPoints, PointF point)
        {
            int closestIdx = -1;
            double maxResponse = Double.NegativeInfinity;
            for (int i = 0; i < keyPoints.Size; i++)
            {
                if (keyPoints[i].Response > maxResponse)
                {
                    maxResponse = keyPoints[i].Response;
                    closestIdx = i;
                }
            }
            return closestIdx;
        }

        /// <summary>
        /// Draw the model image and observed image, the matched features and homography projection.
        /// </summary>
        /// <param name="modelImage">The model image</param>
        /// <param name="observedImage">The observed image</param>
        /// <returns>The model image and observed image, the matched features and homography projection.</returns>
        public Mat Draw(Mat modelImage, Mat observedImage)
        {
            Mat homography;
            VectorOfKeyPoint modelKeyPoints;
            VectorOfKeyPoint observedKeyPoints;
            VectorOfVectorOfDMatch matches = new VectorOfVectorOfDMatch();
            try
            {
                Mat mask;
                FindMatch(modelImage, observedImage, out modelKeyPoints, out observedKeyPoints, matches,
                    out mask, out homography);

                //Draw the matched keypoints
                Mat result = new Mat();
                VectorOfVectorOfDMatch bestMatches = GetBestMatches(modelKeyPoints, observedKeyPoints, matches, modelImage.Cols, modelImage.Rows);
                // A fresh all-kept mask sized to the filtered list, so the vote mask from
                // FindMatch plays no part in drawing.
                mask = new Mat(bestMatches.Size, 1, DepthType.Cv8U, 1);
                mask.SetTo(new MCvScalar(255));
                Features2DToolbox.DrawMatches(modelImage, modelKeyPoints, observedImage, observedKeyPoints,
                   bestMatches, result, new MCvScalar(255, 0, 0), new MCvScalar(0, 0, 255), mask);

                double dx = 0, dy = 0;
                // The offset is taken from the first pair of the best matches; it stays zero when
                // no match survives.
                if (bestMatches.Size > 0)
                {
                    // Offset is observed minus model: model point (100.4, 50.2) and observed
                    // (62.7, 49.9) give dx −37.7 and dy −0.3, stored as −38 and 0.
                    MDMatch m = bestMatches[0][0];
                    dx = observedKeyPoints[m.QueryIdx].Point.X - modelKeyPoints[m.TrainIdx].Point.X;
                    dy = observedKeyPoints[m.QueryIdx].Point.Y - modelKeyPoints[m.TrainIdx].Point.Y;
                }

                // The null-conditional calls let the log line run without a homography.
                Console.WriteLine("delta_x = {0}, delta_y = {1}, tx = {2}, ty = {3}",
                    dx, dy, homography?.GetValue(0, 2), homography?.GetValue(1, 2));
                _roiOffset.X = (int)Math.Round(dx);
                _roiOffset.Y = (int)Math.Round(dy);


                if (homography != null)
                {
                    // Shows a 45-degree rotated preview in a separate window; WaitKey(1) lets that
                    // window paint.
                    var t2 = new Mat();
                    var rot = new RotationMatrix2D(new PointF(0, 0), 45, 1);
                    CvInvoke.WarpAffine(observedImage, t2, rot, modelImage.Size, Inter.Linear, Warp.InverseMap);
                    CvInvoke.Imshow("warped", t2);
                    CvInvoke.WaitKey(1);

                    var t1 = new Mat();
                    // Perspective warp with the inverse map writes into t2, replacing the rotated
                    // preview.
                    CvInvoke.WarpPerspective(observedImage, t2, homography, modelImage.Size, Inter.Linear, Warp.InverseMap);
                    Rectangle rect = new Rectangle(Point.Empty, modelImage.Size);

                    // Model image corners, projected through the homography and outlined on the
                    // result image with 5-pixel lines.
                    var pf = new PointF[]
                    {
                        new PointF(rect.Left, rect.Bottom),
                        new PointF(rect.Right, rect.Bottom),
                        new PointF(rect.Right, rect.Top),
                        new PointF(rect.Left, rect.Top)
                    };
                    pf = CvInvoke.PerspectiveTransform(pf, homography);
                    Point[] pp = new Point[pf.Length];
                    for (int i = 0; i < pp.Length; i++)
                    {
                        pp[i] = Point.Round(pf[i]);
                        Console.WriteLine("{0},{1}", pp[i].X, pp[i].Y);
                    }
                   

                    using (VectorOfPoint vp = new VectorOfPoint(pp))
                    {
                        CvInvoke.Polylines(result, vp, true, new MCvScalar(255, 0, 0, 255), 5);
                    }
                }



                return result;

            }
            finally
            {
                matches.Dispose();
            }
        }


        /// <summary>
        /// Matches frame 0 of both recordings, shows the matches, then defines the right ROI as the
        /// left ROI shifted by an offset and tracks it. Both files and a left ROI must exist first.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {

            DateTime timeStamp;
            Bitmap leftImage, rightImage;
            _imageFileAccessLeft.ReadImage(0, _recPropsLeft, true, out timeStamp, out leftImage, true);
            _imageFileAccessRight.ReadImage(0, _recPropsRight, true, out timeStamp, out rightImage, true);


            Image<Gray, byte> img1 = leftImage.ToImage<Gray, byte>();
            Image<Gray, byte> img2 = rightImage.ToImage<Gray, byte>();

            // Draw also sets _roiOffset, which the automatic branch below reads.
            Mat result = Draw(img1.Mat, img2.Mat);
            CvInvoke.Imshow("Matches", result);
            CvInvoke.WaitKey(1);

            List<Roi> listROIs = new List<Roi>();
            Point pnt;
            // Automatic mode uses the matched offset and copies it into the offset boxes;
            // assigning a Value outside their ±2000 range throws ArgumentOutOfRangeException.
            // Manual mode truncates the box values to whole pixels.
            if (!checkBoxManual.Checked)
            {
                pnt = new Point(_roiPntLeft.X + _roiOffset.X, _roiPntLeft.Y + _roiOffset.Y);
                numXoffset.Value = _roiOffset.X;
                numYoffset.Value =  _roiOffset.Y;
            }
            else
            {
                pnt = new Point(_roiPntLeft.X + (int)numXoffset.Value, _roiPntLeft.Y + (int)numYoffset.Value);

            }
            // The right region takes the left region's size, so both crops match in size.
            Roi r = new Roi(pnt, _roiSzLeft);
            listROIs.Add(r);
            // Called directly, so right tracking, disparity and all plots refresh as if the region
            // had been drawn.
            OnROIDefinedRight(listROIs);

        }
    }
}
