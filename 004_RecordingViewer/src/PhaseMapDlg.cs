/*
 * Builds a color-coded phase map for one recording. The Calculate handler reads the reference
 * frame and has PhaseMapProcessingDlg produce per-pixel amplitude and phase spectra.
 * UpdatePhaseMapDisplay then turns the reference frame's Sobel gradients into an edge angle per
 * pixel and adds it to the phase at the chosen frequency. It keeps only pixels whose amplitude
 * passes a percentile threshold and paints them with one of sixteen wheel colors. The spectra,
 * edge angles, normalized phases, color flags and the uncrosshaired output bitmap are shared
 * fields. The Update and pixel-inspection handlers only read what an earlier Calculate and
 * UpdatePhaseMapDisplay left in them.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using ImageAccess;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RecordingViewer {
    public partial class PhaseMapDlg : Form {

        // Phase Angle Bins used for color look-up
        private const double angle_0 = 180.0 / 16;
        /// <summary>
        /// angle_0 is 11.25 degrees and each angle_k is 11.25 * (2k + 1), so the edges sit halfway
        /// between multiples of 22.5 degrees and every bin is 22.5 degrees wide; angle_15 is
        /// 348.75, and bin 0 wraps around zero.
        /// </summary>
        private const double angle_1 = angle_0 * 3;
        private const double angle_2 = angle_0 * 5;
        private const double angle_3 = angle_0 * 7;
        private const double angle_4 = angle_0 * 9;
        private const double angle_5 = angle_0 * 11;

        private const double angle_6 = angle_0 * 13;
        private const double angle_7 = angle_0 * 15;
        private const double angle_8 = angle_0 * 17;
        private const double angle_9 = angle_0 * 19;
        private const double angle_10 = angle_0 * 21;
        private const double angle_11 = angle_0 * 23;

        private const double angle_12 = angle_0 * 25;
        private const double angle_13 = angle_0 * 27;
        private const double angle_14 = angle_0 * 29;
        private const double angle_15 = angle_0 * 31;

        /// <summary>
        /// Both are kept from the constructor and used by every later read of frames, spectra and
        /// image dimensions.
        /// </summary>
        RecordingProperties _recProps;
        ImageFileAccess _imageFileAccess_In;

        /// <summary>
        /// Indexed as [pixel][frequency bin], where pixel = x + y * width; both arrays are filled
        /// only by GetRawPhaseAngles in the Calculate handler.
        /// </summary>
        float[][] _specAmpArray;
        float[][] _specPhaseArray;
        double[] _edgeAngle;       // degrees
        /// <summary>
        /// Holds the sum of edge angle and spectral phase, wrapped once by 360 degrees.
        /// </summary>
        double[] _phaseAnglesNorm; // degrees
        /// <summary>
        /// True for pixels that may receive a phase color; false pixels keep the grayscale
        /// reference value.
        /// </summary>
        bool[] _colorPixel;

        /// <summary>
        /// Inspected pixel in image coordinates, kept within 0..Width-1 and 0..Height-1 by the
        /// click and step handlers.
        /// </summary>
        private int _mouseLocX;
        private int _mouseLocY;

        /// <summary>
        /// _refBmp is the 8-bit reference frame that all edge detection runs on.
        /// </summary>
        Bitmap _refBmp;
        /// <summary>
        /// _origOutputBmp is the phase map without a crosshair; each crosshair is drawn on a fresh
        /// copy so earlier ones never accumulate.
        /// </summary>
        Bitmap _origOutputBmp;

        /// <summary>
        /// One color per 22.5 degree bin; the index returned by LookupColor is the bin number.
        /// </summary>
        Color[] _arColors;

        public PhaseMapDlg(RecordingProperties recProps, ImageFileAccess imageFileAccess_In) {

            InitializeComponent();

            _recProps = recProps;
            _imageFileAccess_In = imageFileAccess_In;

            pictureBoxResult.Image = null;

            // Display first frame from recording
            DateTime ts;
            Bitmap bmp;
            // Shows frame 0 as a preview until Calculate replaces it with the reference frame.
            _imageFileAccess_In.ReadImage(0, _recProps, true, out ts, out bmp);
            pictureBoxResult.Image = bmp;

            #region Color Array Creation

            // Colors step around the wheel in bin order, from yellow at 0 degrees through red,
            // blue and green back toward yellow.
            _arColors = new Color[16];
            _arColors[0] = Color.FromArgb(255, 255, 0); // yellow

            _arColors[1] = Color.FromArgb(254, 206, 51);

            _arColors[2] = Color.FromArgb(254, 154, 2); // orange

            _arColors[3] = Color.FromArgb(254, 50, 2);
            _arColors[4] = Color.FromArgb(204, 0, 0); // red
            _arColors[5] = Color.FromArgb(204, 2, 102);

            _arColors[6] = Color.FromArgb(154, 51, 154); // magenta

            _arColors[7] = Color.FromArgb(102, 51, 154);
            _arColors[8] = Color.FromArgb(51, 51, 153); // blue
            _arColors[9] = Color.FromArgb(50, 102, 153);

            _arColors[10] = Color.FromArgb(50, 154, 154); // cyan

            _arColors[11] = Color.FromArgb(2, 154, 102);
            _arColors[12] = Color.FromArgb(51, 153, 0); // green
            _arColors[13] = Color.FromArgb(103, 154, 51);
            _arColors[14] = Color.FromArgb(154, 206, 51);

            _arColors[15] = Color.FromArgb(205, 254, 2);

            #endregion Color Array Creation

            // The embedded wheel image is shown as the legend for these colors.
            Stream resStream = this.GetType().Assembly.GetManifestResourceStream("RecordingViewer.phase color wheel.png");
            Bitmap bmp2 = new Bitmap(resStream);
            pictureBoxLegend.Image = bmp2;

            // Default Direction of No Draw
            comboBoxDirection.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs the full pipeline: reference frame, spectral processing, then the map itself.
        /// </summary>
        private void buttonCalc_Click(object sender, EventArgs e) {

            // Refresh repaints at once, so the old image disappears before the processing starts.
            pictureBoxResult.Image = null;
            pictureBoxResult.Refresh();

            ushort[] specFrame;
            byte[] frame_in;
            DateTime ts;

            _imageFileAccess_In.ReadImage(0, _recProps, out ts, out specFrame, true, out frame_in, false);

            uint xLim;
            uint yLim;
            // A null reference frame ends the handler before any shared field changes, so Update
            // keeps refusing to run.
            ushort[] refFrame = _imageFileAccess_In.GetReferenceFrame(_recProps, out xLim, out yLim);

            if (refFrame == null) {
                MessageBox.Show("Please amplify recording with MA before performing phase map analysis.");
                return;
            }

            // The 16-bit reference words are reduced to 8-bit bytes because the Sobel step
            // converts the bitmap to a byte gray image.
            byte[] refBytes = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesEight(_recProps.Width,
                                                                                  _recProps.Height,
                                                                                  refFrame);
            _refBmp = ImageFileAccess.BuildBitmap(_recProps.Width,
                                                  _recProps.Height,
                                                  refBytes);
            pictureBoxResult.Image = _refBmp;


            // Processing runs to completion before the raw amplitude and phase arrays are taken
            // from it.
            PhaseMapProcessingDlg phaseMapProcessingDlg = new PhaseMapProcessingDlg();
            phaseMapProcessingDlg.Process(_imageFileAccess_In, _recProps);

            phaseMapProcessingDlg.GetRawPhaseAngles(out _specAmpArray, out _specPhaseArray);

            // The display can only be built after both spectrum arrays are assigned.
            UpdatePhaseMapDisplay();

            // The inspection point restarts at the top-left pixel for the new result.
            _mouseLocX = 0;
            _mouseLocY = 0;
        }

        /// <summary>
        /// Recomputes edge angles, normalized phases, threshold and colored output from the current
        /// spectra and control settings, without reprocessing the recording.
        /// </summary>
        private void UpdatePhaseMapDisplay() {

            #region Basis Value/Frame Management

            // Both Sobel outputs are 32-bit float so negative gradients survive; X uses dx=1, dy=0
            // and Y uses dx=0, dy=1.
            Image<Gray, byte> grayFrame = _refBmp.ToImage<Gray, byte>();
            Image<Gray, float> outputX = new Image<Gray, float>(new Size(_refBmp.Width, _refBmp.Height)); // Sobel X
            Image<Gray, float> outputY = new Image<Gray, float>(new Size(_refBmp.Width, _refBmp.Height)); // Sobel Y

            // Perform Sobel x edge detection
            CvInvoke.Sobel(grayFrame,
                           outputX,
                           Emgu.CV.CvEnum.DepthType.Cv32F,
                           1,
                           0,
                           3,    // kernel size, should be 3 or 5
                           1,    // scale
                           0,    // delta
                           Emgu.CV.CvEnum.BorderType.Default);

            // Display sobel X for debugging
            pictureBoxSobelX.Image = outputX.AsBitmap();

            // Perform Sobel y edge detection
            CvInvoke.Sobel(grayFrame,
                           outputY,
                           Emgu.CV.CvEnum.DepthType.Cv32F,
                           0,
                           1,
                           3,    // kernel size, should be 3 or 5
                           1,    // scale 
                           0,    // delta 
                           Emgu.CV.CvEnum.BorderType.Default);

            // Display sobel Y for debugging
            pictureBoxSobelY.Image = outputY.AsBitmap();

            // The later amplitude loop uses _recProps dimensions, so these must equal the
            // recording size for indices to match.
            int imageHeight = _refBmp.Height;
            int imageWidth = _refBmp.Width;

            // Reset on every update, so each pass decides afresh which pixels get colored.
            _colorPixel = new bool[imageHeight * imageWidth];

            #endregion Basis Value/Frame Management

            #region Edge Angle Calculation

            // Create tangent angle matrix
            if (checkBoxDirectionSpecific.Checked) {

                // Detect edges in non-drawn directions
                Image<Gray, float> thresholdedX = new Image<Gray, float>(new Size(_refBmp.Width,
                                                                                  _refBmp.Height)); // Positive edges
                // Despite the names, thresholdedX holds strongly positive gradients and
                // thresholdedY strongly negative ones.
                Image<Gray, float> thresholdedY = new Image<Gray, float>(new Size(_refBmp.Width,
                                                                                  _refBmp.Height)); // Negative edges

                _edgeAngle = new double[_refBmp.Width * _refBmp.Height];

                const int MIN_THRESHOLD = 10;
                const int THRESH_MULT = 20;
                // The track bar runs 0..5, giving thresholds from 10 to 110; for example level 2
                // gives 10 + 2 * 20 = 50.
                int edgeThreshold = MIN_THRESHOLD + (trackBarEdgeLevel.Value * THRESH_MULT);

                // A horizontal edge is a change along y, so Sobel Y is thresholded. ToZero keeps
                // values above +50 and ToZeroInv keeps values at or below -50. A gradient of 60
                // lands in the positive map, -60 in the negative map and 30 in neither.
                if (comboBoxDirection.SelectedIndex == 0) { // Horizontal edge
                    CvInvoke.Threshold(outputY,
                                       thresholdedX,
                                       edgeThreshold,
                                       edgeThreshold,
                                       Emgu.CV.CvEnum.ThresholdType.ToZero);
                    CvInvoke.Threshold(outputY,
                                       thresholdedY,
                                       -edgeThreshold,
                                       -edgeThreshold,
                                       Emgu.CV.CvEnum.ThresholdType.ToZeroInv);

                    // The two kept ranges cannot overlap, so each pixel gets at most one angle;
                    // uncolored pixels keep the zero the new array starts with.
                    for (int col = 0; col < _refBmp.Width; ++col) {
                        for (int row = 0; row < imageHeight; ++row) {
                            int index = col + (row * imageWidth);
                            if (thresholdedX.Data[row, col, 0] != 0) {
                                _colorPixel[index] = true;
                                _edgeAngle[index] = 0; //  horizontal, 0 degrees
                            } else if (thresholdedY.Data[row, col, 0] != 0) {
                                _colorPixel[index] = true;
                                _edgeAngle[index] = 180; // horizontal, 180 degrees
                            } else {
                                _colorPixel[index] = false;
                            }
                        }
                    }
                } else { // Vertical edge
                    // A vertical edge is a change along x, so Sobel X is thresholded the same way
                    // and mapped to 90 or 270 degrees.
                    CvInvoke.Threshold(outputX,
                                       thresholdedX,
                                       edgeThreshold,
                                       edgeThreshold,
                                       Emgu.CV.CvEnum.ThresholdType.ToZero);
                    CvInvoke.Threshold(outputX,
                                       thresholdedY,
                                       -edgeThreshold,
                                       -edgeThreshold,
                                       Emgu.CV.CvEnum.ThresholdType.ToZeroInv);

                    for (int col = 0; col < _refBmp.Width; ++col) {
                        for (int row = 0; row < imageHeight; ++row) {
                            int index = col + (row * imageWidth);
                            if (thresholdedX.Data[row, col, 0] != 0) {
                                _colorPixel[index] = true;
                                _edgeAngle[index] = 90; // vertical, 90 degrees
                            } else if (thresholdedY.Data[row, col, 0] != 0) {
                                _colorPixel[index] = true;
                                _edgeAngle[index] = 270; // vertical, 270 degrees
                            } else {
                                _colorPixel[index] = false;
                            }
                        }
                    }
                }

                // Display Thresholded version for debugging
                pictureBoxThreshPos.Image = thresholdedX.AsBitmap();
                pictureBoxThreshNeg.Image = thresholdedY.AsBitmap();

            } else {
                // Don't display debug version
                pictureBoxThreshPos.Image = null;
                // In full-angle mode there are no thresholded images, so the debug boxes are
                // cleared.
                pictureBoxThreshPos.Refresh();
                pictureBoxThreshNeg.Image = null;
                pictureBoxThreshNeg.Refresh();

                _edgeAngle = new double[_refBmp.Width * _refBmp.Height];

                // Each column runs as its own task and writes only its own indices. Atan2 gives
                // -180..180 degrees, for example gx = 0, gy = 10 gives 90 and gx = -10, gy = 0
                // gives 180. Every pixel is marked for coloring here.
                Parallel.For(0,
                             imageWidth,
                             (i, loopState) => {
                                 for (int j = 0; j < imageHeight; ++j) {
                                     double angleDegs = Math.Atan2(outputY.Data[j, i, 0],
                                                                   outputX.Data[j, i, 0]) * (180 / Math.PI);

                                     int index = i + (j * imageWidth);
                                     _edgeAngle[index] = angleDegs;
                                     _colorPixel[index] = true;
                                 }
                             });
            }

            #endregion Edge Angle Calculation

            _phaseAnglesNorm = new double[_edgeAngle.Length];

            // Same bin index for every pixel, taken from the frequency text box.
            int frqIdx = GetFreqIndex();

            int numPix = _recProps.Width * _recProps.Height;

            float[] arAmp = new float[numPix];
            float[] arAmpSorted = new float[numPix];

            // Each pixel is independent, so the loop runs in parallel. One 360 step is applied, so
            // the result lands in [0, 360) only when the sum lies in [-360, 720). For example,
            // edge -170 plus phase 30 gives -140, stored as 220.
            Parallel.For(0,
                         numPix,
                         (i, loopState) => {
                             arAmp[i] = _specAmpArray[i][frqIdx];
                             float phaseAngleDeg = _specPhaseArray[i][frqIdx];

                             double normPhase = _edgeAngle[i] + phaseAngleDeg;
                             if (normPhase >= 360) {
                                 normPhase -= 360;
                             } else if (normPhase < 0) {
                                 normPhase += 360;
                             }

                             _phaseAnglesNorm[i] = normPhase;
                         });

            // The sorted copy serves the percentile lookup, while arAmp stays in pixel order for
            // the per-pixel test.
            Array.Copy(arAmp, arAmpSorted, arAmp.Length);
            Array.Sort(arAmpSorted);

            #region Threshold Calculation

            float threshPerc = 0;
            float threshold = 0;
            bool applyThreshold = checkBoxAmpThreshold.Checked;

            // The percent picks a rank in the sorted amplitudes. With 80 and 5000 pixels, the
            // index is 4000, so roughly the top fifth passes. 100 clamps to the last index, so
            // only the maximum amplitude passes. Non-numeric text makes Convert.ToSingle throw.
            if (applyThreshold) {
                // Calculate threshold value
                threshPerc = (Convert.ToSingle(textBoxThresholdPercent.Text) / 100.0f);
                int threshIdx = (int)(threshPerc * numPix);
                threshIdx = Math.Max(0, Math.Min(threshIdx, numPix - 1));
                threshold = arAmpSorted[threshIdx];
            }

            #endregion Threshold Calculation

            #region Color Pixel Calculation

            // Apply phase color to pixels above threshold
            Image<Rgb, Byte> outputImg = _refBmp.ToImage<Rgb, Byte>();
            // Starts from the grayscale reference as RGB, so pixels that are skipped keep their
            // gray value and colored ones overwrite all three channels.
            Parallel.For(0,
                         imageWidth,
                         (x, loopState) => {
                             for (int y = 0; y < imageHeight; ++y) {
                                 int idx = x + (imageWidth * y);

                                 #region Threshold Pixel Out

                                 // The test is strict, so a pixel equal to the threshold is still
                                 // colored.
                                 if (applyThreshold && (arAmp[idx] < threshold)) {
                                     // Below threshold, leave pixel alone
                                     continue;
                                 }

                                 #endregion Threshold Pixel Out

                                 // Above threshold, update Phase color
                                 if (_colorPixel[idx]) {
                                     // Channels 0, 1 and 2 of an Rgb image are R, G and B,
                                     // matching the order below.
                                     Color currColor = LookupColor((float)_phaseAnglesNorm[idx]);

                                     outputImg.Data[y, x, 0] = currColor.R;
                                     outputImg.Data[y, x, 1] = currColor.G;
                                     outputImg.Data[y, x, 2] = currColor.B;
                                 }
                             }
                         });

            #endregion Color Pixel Calculation

            #region Display Phase Map

            // Kept so crosshairs can later be drawn on a copy of this unmarked map.
            _origOutputBmp = outputImg.AsBitmap();
            pictureBoxOutput.Image = _origOutputBmp;

            if (applyThreshold) {
                // For example, 12.345 is shown as 12.35.
                labelThreshold.Text = threshold.ToString("#.##");
            } else {
                labelThreshold.Text = "N/A";
            }

            #endregion Display Phase Map
        }

        /// <summary>
        /// Recomputes with new settings only once Calculate has supplied the reference bitmap and
        /// both spectrum arrays.
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e) {
            if (_refBmp == null || _specAmpArray == null || _specPhaseArray == null) {
                return;
            }
            UpdatePhaseMapDisplay();
        }

        /// <summary>
        /// Keeps the output box filling the client area below and beside the fixed controls, with
        /// 28 and 390 pixels of margin.
        /// </summary>
        private void PhaseMapDlg_Resize(object sender, EventArgs e) {
            pictureBoxOutput.Size = new Size(ClientSize.Width - 28, ClientSize.Height - 390);
        }

        /// <summary>
        /// Maps a normalized phase to its 22.5 degree bin. 100 degrees lies between angle_3 (78.75)
        /// and angle_4 (101.25), so it is bin 4, red. 355 degrees is at or past angle_15, so it is
        /// bin 0, yellow. Anything failing every test, including NaN, falls to bin 15.
        /// </summary>
        private Color LookupColor(Single angle) {

            if (angle >= angle_15 || angle < angle_0)
                return _arColors[0];
            if (angle >= angle_0 && angle < angle_1)
                return _arColors[1];
            if (angle >= angle_1 && angle < angle_2)
                return _arColors[2];
            if (angle >= angle_2 && angle < angle_3)
                return _arColors[3];
            if (angle >= angle_3 && angle < angle_4)
                return _arColors[4];
            if (angle >= angle_4 && angle < angle_5)
                return _arColors[5];
            if (angle >= angle_5 && angle < angle_6)
                return _arColors[6];
            if (angle >= angle_6 && angle < angle_7)
                return _arColors[7];
            if (angle >= angle_7 && angle < angle_8)
                return _arColors[8];
            if (angle >= angle_8 && angle < angle_9)
                return _arColors[9];
            if (angle >= angle_9 && angle < angle_10)
                return _arColors[10];
            if (angle >= angle_10 && angle < angle_11)
                return _arColors[11];
            if (angle >= angle_11 && angle < angle_12)
                return _arColors[12];
            if (angle >= angle_12 && angle < angle_13)
                return _arColors[13];
            if (angle >= angle_13 && angle < angle_14)
                return _arColors[14];
            else
                return _arColors[15];
        }

        /// <summary>
        /// Bin spacing is frame rate divided by frame count. At 100 fps and 500 frames the spacing
        /// is 0.2 Hz, so 20 Hz rounds to index 100. The result must be below the length of each
        /// spectrum row.
        /// </summary>
        private int GetFreqIndex() {
            Single frqOfInterest = Convert.ToSingle(textBoxFreq.Text);
            double freqInc = _recProps.Framerate / (double)_recProps.TotalNumImages;
            int freqIdx = (int)Math.Round(frqOfInterest / freqInc);
            return freqIdx;
        }

        /// <summary>
        /// Only in pixel-analysis mode, where the box shows the image unscaled at its top-left,
        /// does a click location equal an image pixel.
        /// </summary>
        private void pictureBoxOutput_Click(object sender, EventArgs e) {

            if (!(checkBoxDebug.Checked)) {
                return;
            }

            // Clicks outside the recording's dimensions are ignored, so the stored location always
            // indexes a valid pixel.
            Point loc = ((MouseEventArgs)e).Location;
            if (loc.X < 0 || loc.Y < 0 || loc.X >= _recProps.Width || loc.Y >= _recProps.Height) {
                return;
            }
            _mouseLocX = loc.X;
            _mouseLocY = loc.Y;

            UpdateMouseInfo();
        }

        /// <summary>
        /// Fills the labels for the current pixel from the arrays UpdatePhaseMapDisplay produced,
        /// then redraws the crosshair.
        /// </summary>
        private void UpdateMouseInfo() {

            labelLocX.Text = _mouseLocX.ToString();
            labelLocY.Text = _mouseLocY.ToString();

            int pixIdx = _mouseLocX + (_mouseLocY * _recProps.Width);

            labelEdgeAngle.Text = _edgeAngle[pixIdx].ToString("0.0");

            int frqIdx = GetFreqIndex();
            labelPixAmp.Text = _specAmpArray[pixIdx][frqIdx].ToString("0.00");
            labelPixPhase.Text = _specPhaseArray[pixIdx][frqIdx].ToString("0.00");

            labelNormPhase.Text = _phaseAnglesNorm[pixIdx].ToString("0.00");

            // Draw crosshairs at current location
            Bitmap bmp = new Bitmap(_origOutputBmp);

            // A 2-pixel pen draws arms 3 pixels to each side of the pixel; the copy is shown so
            // the original map stays unmarked.
            using (Graphics g = Graphics.FromImage(bmp)) {
                Pen crosshairPen = new Pen(Color.LimeGreen, 2);
                int crosshairLen = 3;

                // Horizontal crosshair
                g.DrawLine(crosshairPen,
                    _mouseLocX - crosshairLen,
                    _mouseLocY,
                    _mouseLocX + crosshairLen,
                    _mouseLocY);
                // Vertical crosshair
                g.DrawLine(crosshairPen,
                    _mouseLocX,
                    _mouseLocY - crosshairLen,
                    _mouseLocX,
                    _mouseLocY + crosshairLen);
            }

            pictureBoxOutput.Image = bmp;
        }

        /// <summary>
        /// Each step moves one pixel and stops at the image edge; the labels are refreshed even
        /// when no move happened.
        /// </summary>
        private void buttonMinusX_Click(object sender, EventArgs e) {
            if (_mouseLocX > 0) {
                _mouseLocX -= 1;
            }

            UpdateMouseInfo();
        }

        private void buttonPlusX_Click(object sender, EventArgs e) {
            if (_mouseLocX < (_recProps.Width - 1)) {
                _mouseLocX += 1;
            }

            UpdateMouseInfo();
        }

        private void buttonMinusY_Click(object sender, EventArgs e) {
            if (_mouseLocY > 0) {
                _mouseLocY -= 1;
            }

            UpdateMouseInfo();
        }

        private void buttonPlusY_Click(object sender, EventArgs e) {
            if (_mouseLocY < (_recProps.Height - 1)) {
                _mouseLocY += 1;
            }

            UpdateMouseInfo();
        }

        /// <summary>
        /// Normal size mode keeps clicks aligned with image pixels, and the step buttons only work
        /// while this mode is on.
        /// </summary>
        private void checkBoxDebug_CheckedChanged(object sender, EventArgs e) {
            if (checkBoxDebug.Checked) {
                pictureBoxOutput.SizeMode = PictureBoxSizeMode.Normal;
                buttonMinusX.Enabled = true;
                buttonPlusX.Enabled = true;
                buttonMinusY.Enabled = true;
                buttonPlusY.Enabled = true;
            } else {
                pictureBoxOutput.SizeMode = PictureBoxSizeMode.Zoom;
                buttonMinusX.Enabled = false;
                buttonPlusX.Enabled = false;
                buttonMinusY.Enabled = false;
                buttonPlusY.Enabled = false;
            }
        }

        /// <summary>
        /// Direction and edge level only affect the direction-specific path, so they are enabled
        /// only with it.
        /// </summary>
        private void checkBoxDirectionSpecific_CheckedChanged(object sender, EventArgs e) {

            comboBoxDirection.Enabled = checkBoxDirectionSpecific.Checked;
            trackBarEdgeLevel.Enabled = checkBoxDirectionSpecific.Checked;
        }
    }
}
