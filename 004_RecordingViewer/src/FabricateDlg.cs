/*
 * Plots one pixel's brightness across every frame of a recording, with its spectrum and a fitted
 * cosine, and writes a new recording that keeps either listed frequencies or a filtered band. The
 * constructor reads frame 0 as the backdrop image. buttonUpdate_Click redraws that image with a
 * red cross at the Loc X/Y pixel and clears both charts, and every handler that moves the pixel
 * calls it. buttonDisplay_Click reads the pixel from all frames, runs Execute's native forward
 * FFT, picks the peak and overlays a cosine. buttonFab_Click checks the inputs, works out the
 * sample count and frame rate, and passes them to FabricateProcessing, using the filter index (0
 * specific, 1 bandpass, 2 bandstop, 3 highpass, 4 lowpass).
 */
using DevExpress.XtraCharts;
using ImageAccess;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;
using Newtonsoft.Json;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RecordingViewer
{
    public partial class FabricateDlg : Form
    {
        /// <summary>
        /// Source recording reader; the constructor, buttonDisplay_Click and both
        /// FabricateProcessing calls read frames through it.
        /// </summary>
        private ImageFileAccess _ifa;
        /// <summary>
        /// Recording dimensions, frame count and frame rate; these set the pixel index, the axis
        /// ranges, the frequency steps and the sample counts.
        /// </summary>
        private RecordingProperties _recProps;
        /// <summary>
        /// Path of the source recording. Its directory is where the new file is written, and its
        /// base name seeds the default new name.
        /// </summary>
        private string _origFilename;
        /// <summary>
        /// Frame 0, read once in the constructor. buttonUpdate_Click copies it before drawing, so
        /// the cross markers never build up on this bitmap.
        /// </summary>
        private Bitmap _origImage;
        /// <summary>
        /// Single-sided magnitude spectrum from the most recent buttonDisplay_Click; it holds half
        /// as many bins as there are frames.
        /// </summary>
        private float[] _spec;
        /// <summary>
        /// Peak helper; buttonDisplay_Click uses it to refine the frequency of the strongest bin.
        /// </summary>
        private PeakUtil _pu;

        /// <summary>
        /// Native call made with the sample count just before Execute, because Execute passes only
        /// buffer pointers and no length.
        /// </summary>
        [DllImport("Calculations.dll", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MKLCreateDescriptor(int count);
        /// <summary>
        /// Native forward FFT over pinned buffers of MKL_Complex8; Execute sizes the output buffer
        /// to match the input.
        /// </summary>
        [DllImport("Calculations.dll", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern int MKLExecuteFFT_Forward(MKL_Complex8* input, MKL_Complex8* output);

        /// <summary>
        /// ReadImage must run before buttonUpdate_Click, because that method copies _origImage.
        /// Setting SelectedIndex to 0 at the end raises comboBoxFilterType_SelectedIndexChanged,
        /// which hides the band-filter controls.
        /// </summary>
        public FabricateDlg(ImageFileAccess ifa, RecordingProperties recProps, string filename)
        {
            this.InitializeComponent();
            _ifa = ifa;
            _recProps = recProps;
            _origFilename = filename;
            _pu = new PeakUtil(null);
            
            _ifa.ReadImage(0, _recProps, true, out var recTime, out _origImage);

            // Draws the cross at the default pixel (0,0) and leaves the charts empty until Display
            // is pressed.
            buttonUpdate_Click(this, null);
            // Applies the size-based layout to the starting client size, since the Resize event
            // does not fire during construction.
            PixelDisplay_Resize(this, null);

            string path = System.IO.Path.GetFileNameWithoutExtension(_origFilename);
            // The default output name is the source base name plus "_hdr.quavirex", so "run1.dat"
            // gives "run1_hdr.quavirex".
            this.textBoxNewName.Text = path + "_hdr.quavirex";
            this.comboBoxFilterType.SelectedIndex = 0;
        }

        /// <summary>
        /// Clears the old plots first, then fills the waveform, the spectrum and the cosine overlay
        /// for the chosen pixel, and writes the peak frequency to textBoxFreq for
        /// buttonAddFreq_Click.
        /// </summary>
        private void buttonDisplay_Click(object sender, EventArgs e)
        {
            this.buttonUpdate_Click(this, null);

            var series1 = this.chartWaveform.Series[0];
            series1.Points.Clear();

            int x = Convert.ToInt32(this.textBoxLocX.Text);
            int y = Convert.ToInt32(this.textBoxLocY.Text);
            // Frames are row-major, so pixel (x, y) sits at y * Width + x; with Width 320, pixel
            // (5, 2) is index 645.
            int loc = y * _recProps.Width + x;
            // The min starts at Int32.MaxValue so the first sample replaces it, but the max starts
            // at 0, so the Y range always reaches at least 0.
            int minPixVal = Int32.MaxValue;
            int maxPixVal = 0;

            float[] data = new float[_recProps.TotalNumImages];
            for (int i = 0; i < _recProps.TotalNumImages; i++)
            {
                _ifa.ReadImage((uint)i, _recProps, out var recTime, out var recImage);

                int val = recImage[loc];
                data[i] = val;

                // The X axis is time in seconds: at 100 frames per second, frame 250 plots at 2.5
                // s.
                float time = (float)(i / _recProps.Framerate);
                series1.Points.Add(new SeriesPoint(time, new double[] { val }));

                if (val > maxPixVal)
                {
                    maxPixVal = val;
                }

                if (val < minPixVal)
                {
                    minPixVal = val;
                }
            }

            var xyDiagram1 = this.chartWaveform.Diagram as XYDiagram;
            xyDiagram1.AxisX.WholeRange.SetMinMaxValues(0, (float)_recProps.TotalNumImages / _recProps.Framerate);
            xyDiagram1.AxisY.WholeRange.SetMinMaxValues(minPixVal, maxPixVal);

            // The descriptor length must equal the array passed to Execute; here both are the
            // total frame count.
            MKLCreateDescriptor(data.Length);
            // Fourier Transform
            Execute(data, enWindowType.Hanning, out _spec, out var phase);

            var series2 = chartSpectrum.Series[0];
            series2.Points.Clear();
            // Each spectrum bin spans Framerate / 2 / bin count; with 100 fps and 1000 frames
            // there are 500 bins, so each step is 0.1 Hz.
            float freqStep = (float)_recProps.Framerate / 2 / (float)_spec.Length;
            float maxFreq = 0f, maxMag = 0f, maxPhase = 0f;
            int peakBin = 0;
            // Starts at bin 2, so the constant offset in bin 0 and the lowest bin are neither
            // plotted nor picked as the peak. The strict greater-than keeps the first of any equal
            // maxima.
            for (int i = 2; i < _spec.Length; i++)
            {
                // Add all points, even though it can be slow, so that zoom/pan function works
                float freq = i * freqStep;

                series2.Points.Add(new SeriesPoint(freq, new double[] { _spec[i] }));

                if (_spec[i] > maxMag)
                {
                    maxMag = _spec[i];
                    maxFreq = freq;
                    maxPhase = phase[i];
                    peakBin = i;
                }
            }
            float locPeakFreq = 0f, locPeakAmp = 0f;
            // Starts the search from the strongest bin. When it succeeds, the refined frequency
            // replaces the bin frequency, but maxMag and maxPhase stay the values of that bin.
            bool peakSearch = _pu.PeakLocate(ref peakBin, true, _spec, freqStep, 0f, out locPeakFreq, out locPeakAmp);
            // If Min/Max freq, try to find peak in FFT, use highest peak found
            if (peakSearch)
            {
                maxFreq = locPeakFreq;

                // For a peak at 2.37 Hz with 0.1 Hz bins, dbin is 23.7; 2.37 is above 2.35, so
                // binfrac is (2.37 - 2.4) / 0.1 = -0.3, the offset from the nearest bin.
                double dbin = locPeakFreq / freqStep;//dbin is location in fractional bin number
                double binfrac = 0;
                if (locPeakFreq > ((int)dbin + 0.5) * freqStep)
                {
                    binfrac = (locPeakFreq - ((int)dbin + 1.0) * freqStep) / freqStep;
                }
                else
                {
                    binfrac = (locPeakFreq - (int)dbin * freqStep) / freqStep;
                }
                double estPhase = (phase[peakBin] - 180 * binfrac + 90.0) / 57.2958;
                // find value between bins
            }

            // Calc average pixel value over entire video
            float totPix = 0f;
            for (int i = 0; i < data.Length; i++)
            {
                totPix += data[i];
            }
            // The overlay is centred on this mean because the spectrum skips bin 0, the offset.
            float meanPix = totPix / data.Length;
            var series3 = chartWaveform.Series[1];
            series3.Points.Clear();

            // With Match Original Recording checked, the overlay uses the recording's own rate and
            // length.
            double factor = 1.0;
            int sampleCnt = (int)_recProps.TotalNumImages;
            if (!checkBoxSimple.Checked)
            {
                factor = Convert.ToDouble(this.textBoxFactor.Text);
                double cycles = Convert.ToDouble(this.textBoxCycles.Text);
                // Enough samples for the chosen number of peak cycles at the raised rate: factor
                // 5, 100 fps, a 2 Hz peak and 3 cycles give 5 * 100 / 2 * 3 = 750 samples.
                sampleCnt = (int)Math.Round(factor * (float)_recProps.Framerate / (float)maxFreq * cycles);
            }

            // With the same numbers the step is 1 / 500 = 0.002 s, so 750 samples cover 1.5 s,
            // which is three 2 Hz cycles.
            double sampleTime = 1.0 / (_recProps.Framerate * factor);
            // Add in sinosuidal wave over specified time interval
            for (int i = 0; i < sampleCnt; i++)
            {
                double t = i * sampleTime;
                // The overlay is a cosine at the peak frequency, amplitude and phase, centred on
                // the mean pixel value. Phase is stored in degrees and converted to radians here.
                // The result is a pixel value, not an angle.
                float phaseAngle = meanPix + maxMag / data.Length * (float)Math.Cos(2.0 * Math.PI * maxFreq * t + maxPhase * Math.PI / 180.0);
                series3.Points.Add(new SeriesPoint(t, new double[] { phaseAngle }));
            }

            // Shows the refined frequency when the peak search succeeded; otherwise it shows the
            // frequency of the strongest bin.
            this.textBoxFreq.Text = peakSearch ? locPeakFreq.ToString("0.00") : maxFreq.ToString("0.00");
        }

        /// <summary>
        /// Puts the samples in the real parts and leaves the imaginary parts at their default of
        /// zero, runs the native FFT, and returns magnitude and phase for the first half of the
        /// bins.
        /// </summary>
        public unsafe void Execute(float[] original, enWindowType windowType, out float[] mag, out float[] phase)
        {
            // get array of time sample magnitudes
            MKL_Complex8[] input = new MKL_Complex8[original.Length];
            for (int i = 0; i < original.Length; i++)
            {
                input[i].real = (original[i]);
            }

            MKL_Complex8[] output = new MKL_Complex8[original.Length];
            // Both arrays stay pinned for the whole native call, so the garbage collector cannot
            // move them while the native code writes the output.
            fixed (MKL_Complex8* ptrInput = input)
            {
                fixed (MKL_Complex8* ptrOutput = output)
                {
                    // do FFT
                    MKLExecuteFFT_Forward(ptrInput, ptrOutput);
                }
            }

            float scaleFactor = 1f;
            // take first half and double it for magnitude (single sided amplitude)
            // calc phase angle for the same bins
            mag = new float[original.Length / 2];
            phase = new float[original.Length / 2];
            for (int i = 0; i < mag.Length; i++)
            {
                mag[i] = (float)Math.Sqrt(output[i].real * output[i].real + output[i].imag * output[i].imag) * 2 * scaleFactor;
                // Phase is kept in degrees; buttonDisplay_Click converts it back to radians when
                // it builds the overlay.
                phase[i] = (float)(Math.Atan2(output[i].imag, output[i].real) * 180.0 / Math.PI);
            }
        }

        /// <summary>
        /// Also clears all chart series and the frequency box, so no plot from a previous pixel
        /// stays on screen after the pixel moves.
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            // Display marker on selected point
            Bitmap image = new Bitmap(_origImage);
            int x = Convert.ToInt32(this.textBoxLocX.Text);
            int y = Convert.ToInt32(this.textBoxLocY.Text);
            using (Graphics g = Graphics.FromImage(image))
            {
                // Create pen.
                Pen redPen = new Pen(Color.Red);

                // Create points that define line.
                Point p1 = new Point(x - 2, y);
                // A cross four pixels wide and four tall, centred on the pixel; near the edges
                // Graphics clips the parts that fall outside the bitmap.
                Point p2 = new Point(x + 2, y);
                Point p3 = new Point(x, y - 2);
                Point p4 = new Point(x, y + 2);

                // Draw line to screen.
                g.DrawLine(redPen, p1, p2);
                g.DrawLine(redPen, p3, p4);
            }

            this.pictureBoxImage.Image = image;

            chartSpectrum.Series[0].Points.Clear();
            chartWaveform.Series[0].Points.Clear();
            chartWaveform.Series[1].Points.Clear();
            this.textBoxFreq.Text = string.Empty;
        }

        private void PixelDisplay_Resize(object sender, EventArgs e)
        {
            // Keeps a column of about 380 pixels on the left for the input controls, and about 415
            // pixels below the image for the charts.
            this.pictureBoxImage.Size = new Size(this.ClientSize.Width - 380, this.ClientSize.Height - 415);
            this.chartWaveform.Location = new Point(this.chartWaveform.Location.X, this.ClientSize.Height - 390);
            // The two charts split the width in half with gaps, and keep their designer height;
            // the spectrum chart takes that height from chartWaveform.
            this.chartWaveform.Size = new Size(this.ClientSize.Width / 2 - 20, this.chartWaveform.Height);
            this.chartSpectrum.Location = new Point(this.ClientSize.Width / 2 + 10, this.ClientSize.Height - 390);
            this.chartSpectrum.Size = new Size(this.ClientSize.Width / 2 - 20, this.chartWaveform.Height);
        }

        private void buttonMinusX_Click(object sender, EventArgs e)
        {
            int x = Convert.ToInt32(this.textBoxLocX.Text);
            // Stops at 0, so the cross cannot step past the left edge.
            if (x > 0) { x--; }
            this.textBoxLocX.Text = x.ToString();
            buttonUpdate_Click(this, null);
        }

        private void buttonPlusX_Click(object sender, EventArgs e)
        {
            int x = Convert.ToInt32(this.textBoxLocX.Text);
            // Stops at Width - 1, the last valid column.
            if (x < _recProps.Width - 1) { x++; }
            this.textBoxLocX.Text = x.ToString();
            buttonUpdate_Click(this, null);
        }

        private void buttonMinusY_Click(object sender, EventArgs e)
        {
            int y = Convert.ToInt32(this.textBoxLocY.Text);
            if (y > 0) { y--; }
            this.textBoxLocY.Text = y.ToString();
            buttonUpdate_Click(this, null);
        }

        private void buttonPlusY_Click(object sender, EventArgs e)
        {
            int y = Convert.ToInt32(this.textBoxLocY.Text);
            // Stops at Height - 1, the last valid row.
            if (y < _recProps.Height - 1) { y++; }
            this.textBoxLocY.Text = y.ToString();
            buttonUpdate_Click(this, null);
        }

        /// <summary>
        /// Checks the inputs for the chosen filter type, works out how many frames to write and at
        /// what rate, then writes a new file next to the source through FabricateProcessing.
        /// </summary>
        private void buttonFab_Click(object sender, EventArgs e)
        {
            string origPath = System.IO.Path.GetDirectoryName(_origFilename);
            string newFilename = this.textBoxNewName.Text;
            string newPath = System.IO.Path.Combine(origPath, newFilename);
            // Does not overwrite an existing file; the user has to choose a new name.
            if (System.IO.File.Exists(newPath))
            {
                MessageBox.Show("File already exists!");
                return;
            }

            // specific freqs
            if (this.comboBoxFilterType.SelectedIndex == 0)
            {
                if (this.listBoxFreqs.Items.Count == 0)
                {
                    MessageBox.Show("Please add a frequency for the HDR operation.");
                    return;
                }
            }
            else // bandpass, bandstop, highpass, lowpass
            {
                // freqs
                float freqLow = 0, freqHigh = 0;
                if (!string.IsNullOrEmpty(this.textBoxFreqLow.Text))
                {
                    freqLow = Convert.ToSingle(this.textBoxFreqLow.Text);
                }
                if (!string.IsNullOrEmpty(this.textBoxFreqHigh.Text))
                {
                    freqHigh = Convert.ToSingle(this.textBoxFreqHigh.Text);
                }
                // Bandpass and bandstop need at least one nonzero edge. Highpass reads only the
                // high box and lowpass only the low box, matching the box the filter-type handler
                // leaves enabled.
                if ((this.comboBoxFilterType.SelectedIndex == 1) || (this.comboBoxFilterType.SelectedIndex == 2))
                {
                    if ((freqLow == 0) && (freqHigh == 0))
                    {
                        MessageBox.Show("Both low and high cutoff freqs are 0.");
                        return;
                    }
                }
                if (this.comboBoxFilterType.SelectedIndex == 3 && (freqHigh == 0))
                {
                    MessageBox.Show("High cutoff freq is 0.");
                    return;
                }
                if (this.comboBoxFilterType.SelectedIndex == 4 && (freqLow == 0))
                {
                    MessageBox.Show("Low cutoff freqs is 0.");
                    return;
                }
            }

            List<double> freqs = new List<double>();
            double minFreq = Double.MaxValue;
            // In specific-frequency mode the lowest listed frequency sets the length, so its
            // slowest cycle fits the requested number of times.
            if (this.comboBoxFilterType.SelectedIndex == 0)
            {
                // Find min freq then scale everything off that freq
                foreach (var item in this.listBoxFreqs.Items)
                {
                    float freq = Convert.ToSingle(item);
                    freqs.Add(freq);
                    if (freq < minFreq)
                    {
                        minFreq = freq;
                    }
                }

                double factor = 1.0;
                int sampleCnt = (int)_recProps.TotalNumImages;
                if (!checkBoxSimple.Checked)
                {
                    factor = Convert.ToDouble(this.textBoxFactor.Text);
                    double cycles = Convert.ToDouble(this.textBoxCycles.Text);
                    // With factor 5, 100 fps, frequencies 1.5 and 4 Hz and 3 cycles, this gives 5
                    // * 100 / 1.5 * 3 = 1000 samples. A 150-frame source caps that at 750.
                    sampleCnt = (int)Math.Round(factor * (float)_recProps.Framerate / minFreq * cycles);

                    // if sampleCnt is cycles for slowest frequency, then over 5x times slower, at same sampling rate, likely too many frames
                    int maxSamples = (int)_recProps.TotalNumImages * 5;
                    if (sampleCnt > maxSamples)
                    {
                        MessageBox.Show("New recording samples will be limited to 5 times original.");
                        sampleCnt = maxSamples;
                    }
                }
                // The output rate is the source rate times the factor, so 100 fps with factor 5
                // becomes 500 fps; when the box is checked both stay the same as the source.
                double newframrate = _recProps.Framerate * factor;

                FabricateProcessing processing = new FabricateProcessing();
                processing.SpecificFreq(_ifa, _recProps, freqs, newPath, sampleCnt, newframrate);
            }
            else
            {
                // all others assume base freq
                // Scale everything off that base freq
                int recordSize = (int)_recProps.TotalNumImages;
                // Makes the length even so that the bin size and the maxBin index below split
                // evenly.
                if (recordSize % 2 != 0)
                {
                    // assumes all recording lengths are event, if not... subtract one to make it a bit cleaner end point
                    recordSize--;
                }
                // With 100 fps and 1001 frames, recordSize is 1000, binSize is 0.1 Hz and maxBin
                // is 499.
                float binSize = (float)_recProps.Framerate / (float)(recordSize);
                // last bin is max freq, first bin is offset not freq
                int maxBin = recordSize / 2 - 1;
                int minBinIndex, maxBinIndex;

                float lowCutoffFreq = 0, highCutoffFreq = 0;
                if (!string.IsNullOrEmpty(this.textBoxFreqLow.Text))
                {
                    lowCutoffFreq = Convert.ToSingle(this.textBoxFreqLow.Text);
                }
                if (!string.IsNullOrEmpty(this.textBoxFreqHigh.Text))
                {
                    highCutoffFreq = Convert.ToSingle(this.textBoxFreqHigh.Text);
                }
                // Index 2, bandstop, goes to the else branch; indexes 1, 3 and 4 each set their
                // own bin range and minFreq.
                if ((this.comboBoxFilterType.SelectedIndex == 1) || (this.comboBoxFilterType.SelectedIndex == 3) || (this.comboBoxFilterType.SelectedIndex == 4))
                {
                    if (this.comboBoxFilterType.SelectedIndex == 1)
                    {
                        // bandpass
                        minBinIndex = (int)Math.Round((double)(lowCutoffFreq / binSize));
                        maxBinIndex = (int)Math.Round((double)(highCutoffFreq / binSize));
                        minFreq = lowCutoffFreq > 0 ? lowCutoffFreq : 2 * binSize;
                    }
                    else if (this.comboBoxFilterType.SelectedIndex == 3)
                    {
                        // highpass
                        minBinIndex = (int)Math.Round((double)(highCutoffFreq / binSize));
                        maxBinIndex = (int)maxBin;// start at last bin, go up
                        minFreq = highCutoffFreq;
                    }
                    else
                    {
                        // lowpass
                        minBinIndex = 2;// don't start at 0, as removes offset
                        // Lowpass takes its cutoff from the low box and starts at bin 2.
                        maxBinIndex = (int)Math.Round((double)(lowCutoffFreq / binSize));
                        minFreq = 2 * binSize;// min freq is 2nd bin, as 1st is offset
                    }
                }
                else
                {
                    // bandstop
                    minBinIndex = (int)Math.Round((double)(lowCutoffFreq / binSize));
                    maxBinIndex = (int)Math.Round((double)(highCutoffFreq / binSize));
                    minFreq = 2 * binSize;// min freq is 2nd bin, as 1st is offset
                }

                double factor = 1.0;
                int sampleCnt = (int)_recProps.TotalNumImages;
                if (!checkBoxSimple.Checked)
                {
                    factor = Convert.ToDouble(this.textBoxFactor.Text);
                    double cycles = Convert.ToDouble(this.textBoxCycles.Text);
                    // minFreq differs by filter type: the band's lower edge for bandpass and
                    // highpass, and 2*binSize for lowpass and bandstop. A zero bandpass lower edge
                    // also uses 2*binSize.
                    sampleCnt = (int)Math.Round(factor * (float)_recProps.Framerate / minFreq * cycles);

                    // if sampleCnt is cycles for slowest frequency, then over 5x times slower, at same sampling rate, likely too many frames
                    int maxSamples = (int)_recProps.TotalNumImages * 5;
                    if (sampleCnt > maxSamples)
                    {
                        MessageBox.Show("New recording samples will be limited to 5 times original.");
                        sampleCnt = maxSamples;
                    }
                }
                double newframrate = _recProps.Framerate * factor;

                FabricateProcessing processing = new FabricateProcessing();
                // Passes the combo index itself, so the meaning of 1 to 4 must stay the same in
                // the combo items and in BandFilter.
                processing.BandFilter(_ifa, _recProps, this.comboBoxFilterType.SelectedIndex, minBinIndex, maxBinIndex, newPath, sampleCnt, newframrate);
            }
        }

        /// <summary>
        /// Adds the frequency shown in textBoxFreq. Zero or negative values are ignored without a
        /// message, and duplicates are matched on the parsed value against entries stored with two
        /// decimals.
        /// </summary>
        private void buttonAddFreq_Click(object sender, EventArgs e)
        {
            float freq = Convert.ToSingle(this.textBoxFreq.Text);
            if (freq > 0f)
            {
                foreach (var item in this.listBoxFreqs.Items)
                {
                    float val = Convert.ToSingle(item);
                    if (val == freq)
                    {
                        MessageBox.Show("Frequency already present.");
                        return;
                    }
                }
                // The entry is stored rounded to two decimals, so typing 2.35 later counts as a
                // duplicate of it.
                this.listBoxFreqs.Items.Add(freq.ToString("0.00"));
            }
        }

        /// <summary>
        /// Maps a click on the zoomed picture back to image pixels, allowing for the empty bands
        /// that Zoom mode leaves on two sides.
        /// </summary>
        private void pictureBoxImage_Click(object sender, EventArgs e)
        {
            // Test using AspectRatio
            float formAspectRatio = (float)this.pictureBoxImage.Width / (float)this.pictureBoxImage.Height;
            float imageAspectRatio = (float)this.pictureBoxImage.Image.Width / (float)this.pictureBoxImage.Image.Height;
            int clickX = (e as MouseEventArgs).X;
            int clickY = (e as MouseEventArgs).Y;
            int imageX, imageY;
            if (formAspectRatio > imageAspectRatio)
            {
                // Form wider than image, so scale by height
                float actualImageWidth = ((float)this.pictureBoxImage.Height / (float)this.pictureBoxImage.Image.Height) * this.pictureBoxImage.Image.Width;
                // A 600x200 box with a 320x240 image shows the image 266.67 wide, leaving 166
                // pixels each side; the scale is 1.2, so a click at x = 300 maps to column 160.
                int deadSpace = (int)((float)(this.pictureBoxImage.Width - actualImageWidth) / 2);
                float imageScale = (float)this.pictureBoxImage.Image.Height / (float)this.pictureBoxImage.Height;
                // A click in the side margin gives a negative or out-of-range coordinate. It is
                // clamped to the image edge before it is written to the boxes.
                imageX = (int)((clickX - deadSpace) * imageScale);
                imageY = (int)(clickY * imageScale);
            }
            else
            {
                // Form taller than image, so scale by width
                float actualImageHeight = ((float)this.pictureBoxImage.Width / (float)this.pictureBoxImage.Image.Width) * this.pictureBoxImage.Image.Height;
                int deadSpace = (int)((float)(this.pictureBoxImage.Height - actualImageHeight) / 2);
                float imageScale = (float)this.pictureBoxImage.Image.Width / (float)this.pictureBoxImage.Width;
                imageY = (int)((clickY - deadSpace) * imageScale);
                imageX = (int)(clickX * imageScale);
            }

            // Clamps clicks that land in the empty bands or past the far edge to the first or last
            // row or column.
            imageX = Math.Max(0, Math.Min(imageX, this.pictureBoxImage.Image.Width - 1));
            imageY = Math.Max(0, Math.Min(imageY, this.pictureBoxImage.Image.Height - 1));
            this.textBoxLocX.Text = imageX.ToString();
            this.textBoxLocY.Text = imageY.ToString();

            buttonUpdate_Click(this, null);
        }

        /// <summary>
        /// Index 0 shows the frequency list controls; every other index shows the low and high
        /// cutoff boxes instead.
        /// </summary>
        private void comboBoxFilterType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.comboBoxFilterType.SelectedIndex == 0)
            {
                this.labelFreq.Visible = true;
                this.textBoxFreq.Visible = true;
                this.buttonAddFreq.Visible = true;
                this.labelIncludedFreqs.Visible = true;
                this.listBoxFreqs.Visible = true;
                this.labelFreqLow.Visible = false;
                this.textBoxFreqLow.Visible = false;
                this.labelFreqHigh.Visible = false;
                this.textBoxFreqHigh.Visible = false;
                this.labelFreqInfo.Visible = false;
            }
            else
            {
                this.labelFreq.Visible = false;
                this.textBoxFreq.Visible = false;
                this.buttonAddFreq.Visible = false;
                this.labelIncludedFreqs.Visible = false;
                this.listBoxFreqs.Visible = false;
                this.labelFreqLow.Visible = true;
                this.textBoxFreqLow.Visible = true;
                this.labelFreqHigh.Visible = true;
                this.textBoxFreqHigh.Visible = true;
                this.textBoxFreqLow.Enabled = true;
                this.textBoxFreqHigh.Enabled = true;

                this.labelFreqInfo.Visible = true;
                this.labelFreqInfo.Enabled = true;

                // Highpass uses only the high box and lowpass only the low box, so the unused box
                // is cleared and disabled, and buttonFab_Click reads an empty box as 0.
                if (this.comboBoxFilterType.SelectedIndex == 3)
                {
                    this.textBoxFreqLow.Enabled = false;
                    this.textBoxFreqLow.Text = string.Empty;
                }
                else if (this.comboBoxFilterType.SelectedIndex == 4)
                {
                    this.textBoxFreqHigh.Enabled = false;
                    this.textBoxFreqHigh.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Checking Match Original Recording fixes the factor at 1 and the length at the source
        /// frame count, so the factor and cycles boxes are disabled while it is checked.
        /// </summary>
        private void checkBoxSimple_CheckedChanged(object sender, EventArgs e)
        {
            bool visible = (this.checkBoxSimple.Checked == false);
            this.textBoxFactor.Enabled = visible;
            this.textBoxCycles.Enabled = visible;
        }
    }
}
