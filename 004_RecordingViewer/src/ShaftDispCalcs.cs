/*
 * Measures, for every image in a recording, how far a detected edge has moved vertically, while a
 * small modal progress dialog is shown. FindFeatures finds a dominant horizontal or vertical edge
 * in an ROI image. PerformCalcs cuts a band of rows around those edge points as the reference
 * image, starts the background worker and then blocks in ShowDialog. On the worker thread DoWork
 * calls CalculateDisplacement for images 1 onward, in order, and each call runs dense Farneback
 * optical flow against both the reference band and the previous frame, keeping the median vertical
 * shift and optionally scaling it to mils. When the worker finishes the dialog closes, and the
 * caller reads the shared result arrays through GetData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Util;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;
using ImageAccess;
using QUAVIREX.Common;


namespace RecordingViewer
{
    public partial class ShaftDispCalcs : Form
    {
        // Constants
        private const double MILS_PER_FOOT = 12000.0;
        /// <summary>
        /// 12000 mils per foot (12 inches of 1000 mils each) and about 39370.1 mils per metre, used
        /// in DoWork to express the measuring distance in mils.
        /// </summary>
        private const double MILS_PER_METER = 39370.1;

        /// <summary>
        /// Runs DoWork off the UI thread and reports percentage progress to the dialog's progress
        /// bar.
        /// </summary>
        private BackgroundWorker _processThread = null;
        private ImageFileAccess _imageFileAccess = null;
        private RecordingProperties _recProps = null;
        private enFeatureType _featType;
        private bool _convertToMils;
        private double _distance;
        private double _focalLength;
        private double _pixelSize;
        private Point _roiPnt;
        private Size _roiSize;
        /// <summary>
        /// Edge points in ROI coordinates, as returned by FindFeatures; PerformCalcs reads their X
        /// and Y spread and CalculateDisplacement samples the flow at each of them.
        /// </summary>
        private PointF[] _refInputFeaturesArray;
        private Image<Gray, byte> _roiImageGray = null;
        /// <summary>
        /// 8-bit reference band that every frame is compared against; it also seeds
        /// _prevImageForFlow.
        /// </summary>
        private Image<Gray, byte> _refImageForFlow = null;
        /// <summary>
        /// Band of the frame handled last; CalculateDisplacement replaces it at the end of each
        /// call, so frames must be processed in increasing index order.
        /// </summary>
        private Image<Gray, byte> _prevImageForFlow = null;
        private Image<Gray, UInt16> _refImageForFlow_16 = null;
        /// <summary>
        /// Full ROI width, with rows limited to the edge's Y range plus 10 rows of padding on each
        /// side, clamped to the ROI height.
        /// </summary>
        private Rectangle _referenceRoi;
        private bool _adjustThreshold;
        /// <summary>
        /// Per-image shift against the reference, with image idx stored at idx-1 because image 0 is
        /// the reference; DoWork subtracts the mean from this array when it finishes.
        /// </summary>
        private double[] _amplitudeDataY_Ref = null;
        /// <summary>
        /// Per-image shift against the previous frame, indexed like the reference array but never
        /// mean-centred.
        /// </summary>
        private double[] _amplitudeDataY_Prv = null;
        private double _avgAmpY_Ref;
        /// <summary>
        /// Mils per pixel of image shift, set in DoWork before any frame is processed.
        /// </summary>
        private double _fl_pix_factor;
        private Image<Rgb, byte>[] _comparisonROIs = null;
        /// <summary>
        /// Peak-to-peak spread of the mean-centred reference amplitudes.
        /// </summary>
        private double _pkPkY;

        public ShaftDispCalcs()
        {
            InitializeComponent();
            // The worker is wired once here; PerformCalcs starts it, so each instance is meant for
            // a single run.
            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
            _processThread.DoWork += new DoWorkEventHandler(DoWork);
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.processImages_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        /// <summary>
        /// Expects at least one feature point; with adjustThreshold set, arROIData must hold the
        /// ROI's 16-bit pixels row by row at roiSize.Width per row.
        /// </summary>
        public void PerformCalcs(ImageFileAccess imageFileAccess, RecordingProperties recProps, enFeatureType featType, bool convertToMils, Point roiPnt, Size roiSize, 
            PointF[] refInputFeaturesArray, Image<Gray, byte> roiImageGray, UInt16[] arROIData, double distance, double focalLength, double pixelSize, bool adjustThreshold)
        {
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _featType = featType;
            _convertToMils = convertToMils;
            _adjustThreshold = adjustThreshold;
            _roiPnt = roiPnt;
            _roiSize = roiSize;
            _refInputFeaturesArray = refInputFeaturesArray;
            _roiImageGray = roiImageGray;

            // Walks the features in order and stops at the first jump of more than one pixel to
            // the right, so only the first connected run of edge points sets the band's Y range.
            // FindFeatures lists points row by row, so the jump back to the left at the start of
            // each new row does not stop the walk.
            int minY = (int)_refInputFeaturesArray[0].Y;
            int maxY = minY;
            int minX = (int)_refInputFeaturesArray[0].X;
            int maxX = 1;
            for (int i = 1; i < _refInputFeaturesArray.Length; i++)
            {
                PointF pFeat = _refInputFeaturesArray[i];
                int prevX = (int)_refInputFeaturesArray[i - 1].X;
                int curX = (int)pFeat.X;
                if ((curX - prevX) > 1)
                {
                    break;
                }
                if (curX > maxX)
                {
                    maxX = (int)pFeat.X;
                }
                if (pFeat.Y < minY)
                {
                    minY = (int)pFeat.Y;
                }
                if (pFeat.Y > maxY)
                {
                    maxY = (int)pFeat.Y;
                }
            }

            // Pads the edge's Y range by 10 rows each way; for example, edge rows 40 to 46 give a
            // band from row 30 to 56 with a height of 26.
            minY -= 10;
            if (minY < 0)
            {
                minY = 0;
            }

            maxY += 10;
            if (maxY > roiSize.Height)
            {
                maxY = roiSize.Height;
            }

            int width = _roiSize.Width;
            int height = maxY - minY;

            // Establish the reference ROI
            _referenceRoi = new Rectangle(new Point(0, minY), new Size(width, height));

            // Graphically show the refence ROI
            CvInvoke.Rectangle(roiImageGray.Convert<Rgb, byte>(), _referenceRoi, new MCvScalar(0, 255, 0), 1);

            // Without adjustment the band is copied from the 8-bit ROI image; setting ROI first
            // makes Copy return only the band, and the ROI stays set on the image that was passed
            // in.
            if (_adjustThreshold == false)
            {
                // Create the reference image (raw image bits)
                _roiImageGray.ROI = _referenceRoi;
                _refImageForFlow = _roiImageGray.Copy();

            }
            else
            {
                // Copies the band rows out of the 16-bit ROI data. Row stride is the band width,
                // which equals the ROI width, and the band starts at column 0.
                UInt16[] arRefImageForFlow_16 = new UInt16[_referenceRoi.Width * _referenceRoi.Height];
                int idx = 0;
                for (int row = 0; row < _referenceRoi.Height; row++)
                {

                    for (int col = 0; col < _referenceRoi.Width; col++)
                    {
                        arRefImageForFlow_16[idx] = arROIData[((row + _referenceRoi.Y) * _referenceRoi.Width) + col];
                        idx++;
                    }
                }
                _refImageForFlow = AdjustThreshold(arRefImageForFlow_16, _referenceRoi.Width, _referenceRoi.Height);

            }

            // The first frame's previous-frame flow is therefore measured against the reference
            // band as well.
            _prevImageForFlow = _refImageForFlow;
            _distance = distance;
            _focalLength = focalLength;
            _pixelSize = pixelSize;

            progressBarCalcs.Value = 0;
            // One slot per image except image 0; TotalNumImages must be at least 2 for these sizes
            // to be valid.
            _amplitudeDataY_Ref = new double[(int)_recProps.TotalNumImages - 1];
            _amplitudeDataY_Prv = new double[(int)_recProps.TotalNumImages - 1];

            _comparisonROIs = new Image<Rgb, byte>[(int)_recProps.TotalNumImages - 1];

            // The worker starts before ShowDialog, and ShowDialog returns only when the completed
            // handler sets DialogResult or hides the form.
            _processThread.RunWorkerAsync();

            ShowDialog();
        }

        /// <summary>
        /// Stretches 12-bit samples linearly onto 0 to 255 using the smallest and largest values
        /// present. Each sample must be below 4096 so it can index the histogram. For example, with
        /// min 1000 and max 3000 a sample of 2000 gives 127.5, which Math.Round turns into 128.
        /// </summary>
        public static Image<Gray, byte> AdjustThreshold(UInt16[] arDataSixteen, int width, int height)
        {
            // Create range from 0 to 12 bits needed, by rounding MaxValue - MinValue up to closest power of 2.
            int[] arPixCounts = new int[4096];

            for (int i = 0; i < arDataSixteen.Length; i++)
            {
                arPixCounts[arDataSixteen[i]]++;
            }

            int minPixVal = 0;
            // The first non-empty bin from the bottom is the minimum value in use.
            for (int i = 0; i < arPixCounts.Length; i++)
            {
                if (arPixCounts[i] > 0)
                {
                    minPixVal = i;
                    break;
                }
            }

            int maxPixVal = 0;
            // The first non-empty bin from the top is the maximum value in use.
            for (int i = arPixCounts.Length - 1; i > 0; i--)
            {
                if (arPixCounts[i] > 0)
                {
                    maxPixVal = i;
                    break;
                }
            }

            byte[] arProcessingImageData = new byte[arDataSixteen.Length];
            for (int i = 0; i < arDataSixteen.Length; i++)
            {
                double val = ((double)arDataSixteen[i] - (double)minPixVal) / (double)(maxPixVal - minPixVal) * 255.0;
                arProcessingImageData[i] = (byte)Math.Round(val);
            }

            // Data is read in row-major order with width pixels per row and returned as an Emgu
            // gray image.
            Bitmap resultBmp = ImageFileAccess.BuildBitmap((UInt16)width, (UInt16)height, arProcessingImageData);
            return resultBmp.ToImage<Gray, byte>();
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            int numUpdates = 0;
            int prevNumUpdates = 0;

            double reqDistance;
            // Only Feet chooses the foot factor; every other unit is treated as metres.
            if (_recProps.DistanceUnits == enDistanceUnits.Feet)
            {
                reqDistance = _distance * MILS_PER_FOOT;
            }
            else
            {
                reqDistance = _distance * MILS_PER_METER;
            }

            // Distance in mils multiplied by pixelSize/1000 and divided by focal length. For
            // example, 10 ft gives 120000 mils, and with pixelSize 5 and focalLength 50 the result
            // is 120000 × 0.005 / 50 = 12 mils per pixel.
            _fl_pix_factor = reqDistance * (_pixelSize / 1000.0) / _focalLength;

            // Images run in increasing order because CalculateDisplacement chains each frame into
            // the next through _prevImageForFlow.
            for (int idx = 1; idx < _recProps.TotalNumImages; idx++)
            {
                float[] lineData;
                CalculateDisplacement(idx, out lineData);

                Interlocked.Increment(ref numUpdates);

                // The result is a share of TotalNumImages, while only TotalNumImages-1 frames are
                // processed, so with 200 images the last report is 99 (199/200). A report is sent
                // only when the whole percentage changes.
                int percentComplete = (int)((float)numUpdates / _recProps.TotalNumImages * 100);
                if (percentComplete != prevNumUpdates)
                {
                    prevNumUpdates = percentComplete;
                    worker.ReportProgress(prevNumUpdates);
                }
            }

            double avgAmp = 0;
            for (int i = 0; i < _amplitudeDataY_Ref.Length; i++)
            {
                avgAmp += _amplitudeDataY_Ref[i];
            }

            // Mean of the reference series, which GetData returns as the average amplitude.
            _avgAmpY_Ref = avgAmp / _amplitudeDataY_Ref.Length;

            double minVal = 0;
            double maxVal = 0;
            // Mean-centres the series and tracks its extremes. Starting both bounds at 0 is valid
            // here, because after centring the values lie on both sides of zero unless they are
            // all zero.
            for (int i = 0; i < _amplitudeDataY_Ref.Length; i++)
            {
                _amplitudeDataY_Ref[i] -= _avgAmpY_Ref;
                if (_amplitudeDataY_Ref[i] > maxVal)
                    maxVal = _amplitudeDataY_Ref[i];
                if (_amplitudeDataY_Ref[i] < minVal)
                    minVal = _amplitudeDataY_Ref[i];
            }

            _pkPkY = maxVal - minVal;
        }

        /// <summary>
        /// Returns in linePoints the sorted per-feature shifts of this frame against the reference,
        /// in mils when conversion is on, and stores the median in both amplitude arrays at idx-1.
        /// Index 0 yields null and stores nothing.
        /// </summary>
        public void CalculateDisplacement(int idx, out float[] linePoints)
        {
            if (idx == 0)
            {
                // Skip the reference image
                linePoints = null;
                return;
            }

            // Load the current image
            Image<Gray, byte> imageCurrentGray = null;
            if (_adjustThreshold == false)
            {
                // Load the current image (raw image bits)
                Image<Gray, byte> intermediateImage = new Image<Gray, byte>(_roiSize);
                // Reads only the ROI of frame idx as an 8-bit image.
                _imageFileAccess.ReadImageROI((uint)idx, _recProps, _roiPnt, _roiSize, true, out intermediateImage, false);
                // Only the reference band is compared with the reference image, as below.
                intermediateImage.ROI = _referenceRoi;
                imageCurrentGray = intermediateImage.Copy();
            }
            else
            {
                // Load the ROI 16-bit image
                UInt16[] arDataSixteen;
                byte[] _imageData;
                DateTime recordingSection;
                // Reads the whole frame; the 16-bit samples are then cut down to the ROI with the
                // recording width as row stride, offset by the ROI origin.
                _imageFileAccess.ReadImage((uint)idx, _recProps, out recordingSection, out arDataSixteen, true, out _imageData, false, false);

                // Cut out the DAQ bits
                UInt16[] arSubsetData = new UInt16[_roiSize.Width * _roiSize.Height];
                int idx2 = 0;
                for (int row = 0; row < _roiSize.Height; row++)
                {
                    for (int col = 0; col < _roiSize.Width; col++)
                    {
                        arSubsetData[idx2] = arDataSixteen[(row + _roiPnt.Y) * _recProps.Width + col + _roiPnt.X];
                        idx2++;
                    }
                }


                // Re-use the arSubsetData array by taking only the referenceROI portion from it
                UInt16[] arReferenceData = new UInt16[_referenceRoi.Width * _referenceRoi.Height];
                idx2 = 0;
                for (int row = 0; row < _referenceRoi.Height; row++)
                {
                    for (int col = 0; col < _referenceRoi.Width; col++)
                    {
                        // The stride is the band width, which equals the ROI width, so this picks
                        // the same rows of the ROI that the reference band holds.
                        arReferenceData[idx2] = arSubsetData[((row + _referenceRoi.Y) * _referenceRoi.Width) + col + _referenceRoi.X];
                        idx2++;
                    }
                }

                // Convert the 16-bit image data into 8-bit
                imageCurrentGray = AdjustThreshold(arReferenceData, _referenceRoi.Width, _referenceRoi.Height);
            }

            /* Based on OpenCV Tutorial at URL below:
               http://docs.opencv.org/3.0-beta/doc/py_tutorials/py_video/py_lucas_kanade/py_lucas_kanade.html#lucas-kanade */

            Image<Gray, byte> previousImage = _refImageForFlow;

            // Same Farneback settings for both flows in this call: five pyramid levels at scale
            // 0.5, window 13, ten iterations, polynomial neighbourhood 5 and sigma 1.1.
            FarnebackOpticalFlow calculator = new FarnebackOpticalFlow(5, 0.5, false, 13, 10, 5, 1.1);

            Image<Gray, float> flow = new Image<Gray, float>(previousImage.Size);
            calculator.Calc(previousImage, imageCurrentGray, flow);

            // The flow field has two channels, horizontal then vertical, and the matrix's Data
            // array interleaves them, so each row holds Cols × 2 floats.
            Matrix<float> matrixX = new Matrix<float>(flow.Rows, flow.Cols, 2);
            flow.Mat.CopyTo(matrixX);

            float[,] arrayX = new float[matrixX.Rows, matrixX.Cols];
            for (int i = 0; i < matrixX.Rows; i++)
            {
                for (int j = 0; j < matrixX.Cols; j++)
                {
                    // Index j*2+1 is the second channel, so arrayX holds the vertical displacement
                    // of each pixel despite its name.
                    int secondIdx = (j * 2) + 1;
                    arrayX[i, j] = (float)matrixX.Data.GetValue(i, secondIdx);
                }
            }

            linePoints = new float[_refInputFeaturesArray.Length];
            for (int i = 0; i < _refInputFeaturesArray.Length; i++)
            {
                // Feature coordinates are in ROI space; subtracting the band origin moves them
                // into band space, and the row offset is the band's top row.
                int nextX = (int)_refInputFeaturesArray[i].X - _referenceRoi.X;
                int nextY = (int)_refInputFeaturesArray[i].Y - _referenceRoi.Y;
                linePoints[i] = arrayX[nextY, nextX];
            }

            // Sort the displacement values and take the one that is the midpoint
            Array.Sort(linePoints);
            // Picks the middle value after sorting, which is the upper middle for even counts; for
            // example, four values give index 2.
            float linePoint = linePoints[linePoints.Length / 2];
            _amplitudeDataY_Ref[idx - 1] = linePoint;

            if (_convertToMils)
            {
                // Multiplying by the negated factor flips the sign and converts pixels to mils.
                _amplitudeDataY_Ref[idx - 1] *= (-1.0 * _fl_pix_factor);
                for (int i = 0; i < linePoints.Length; i++)
                {
                    linePoints[i] *= (float)(-1.0 * _fl_pix_factor);
                }
            }

            // Cycle the images

            /* Calc the Flow from the Prev Image */
            Image<Gray, float> flowFromPrev = new Image<Gray, float>(_prevImageForFlow.Size);
            // This second flow measures the motion since the previous frame rather than since the
            // reference.
            calculator.Calc(_prevImageForFlow, imageCurrentGray, flowFromPrev);

            Matrix<float> matrixFromPrev = new Matrix<float>(flowFromPrev.Rows, flowFromPrev.Cols, 2);
            flowFromPrev.Mat.CopyTo(matrixFromPrev);

            float[,] arrayFromPrev = new float[matrixFromPrev.Rows, matrixFromPrev.Cols];
            for (int i = 0; i < matrixFromPrev.Rows; i++)
            {
                for (int j = 0; j < matrixFromPrev.Cols; j++)
                {
                    int secondIdx = (j * 2) + 1;
                    arrayFromPrev[i, j] = (float)matrixFromPrev.Data.GetValue(i, secondIdx);
                }
            }

            float[] linePointsFromPrev = new float[_refInputFeaturesArray.Length];
            for (int i = 0; i < _refInputFeaturesArray.Length; i++)
            {
                int nextX = (int)_refInputFeaturesArray[i].X - _referenceRoi.X;
                int nextY = (int)_refInputFeaturesArray[i].Y - _referenceRoi.Y;
                linePointsFromPrev[i] = arrayFromPrev[nextY, nextX];
            }

            // Sort the displacement values and take the one that is the midpoint
            Array.Sort(linePointsFromPrev);
            // linePoints has the same length as linePointsFromPrev, so this is the same middle
            // index.
            float linePointFromPrev = linePointsFromPrev[linePoints.Length / 2];
            _amplitudeDataY_Prv[idx - 1] = linePointFromPrev;
            if (_convertToMils)
            {
                _amplitudeDataY_Prv[idx - 1] *= (-1.0 * _fl_pix_factor);
            }

            // Keeps a colour copy of this frame's band for each image, again at idx-1.
            _comparisonROIs[idx - 1] = imageCurrentGray.Convert<Rgb, byte>();

            // This frame becomes the baseline for the next index's previous-frame flow.
            _prevImageForFlow = imageCurrentGray;


        }

        /// <summary>
        /// Hands out the internal arrays themselves, not copies, so they are only complete after
        /// the dialog has returned OK.
        /// </summary>
        public void GetData(out double[] amplitudeDataY, out double pkPkY, out double avgAmpY, out Image<Rgb, byte>[] comparisonROIs, out double[] amplitudeDataY_prv)
        {
            amplitudeDataY = _amplitudeDataY_Ref;
            pkPkY = _pkPkY;
            avgAmpY = _avgAmpY_Ref;
            comparisonROIs = _comparisonROIs;
            amplitudeDataY_prv = _amplitudeDataY_Prv;
        }

        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            progressBarCalcs.Value = e.ProgressPercentage;
        }

        private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Setting DialogResult closes the modal dialog, which lets ShowDialog in
                // PerformCalcs return, even on this early return without Hide.
                DialogResult = DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Error in DispCalcs.processImages_RunWorkerCompleted");
                return;
            }
            else if (e.Cancelled == true)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }

            this.Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Only requests cancellation on the worker; the dialog stays open until
            // RunWorkerCompleted runs.
            _processThread.CancelAsync();
        }

        /// <summary>
        /// Returns edge points ordered by row and then column, or null after showing a message when
        /// no edge is found.
        /// </summary>
        public static PointF[] FindFeatures(enFeatureType featType, Image<Gray, byte> imageForFeaturesGray, int numFeatures)
        {
            PointF[] inputFeatures = null;

            if (featType == enFeatureType.HorizontalEdges)
            {
                Image<Gray, byte> dst = new Image<Gray, byte>(imageForFeaturesGray.Width, imageForFeaturesGray.Height);
                // Inverting the image before a mean adaptive threshold (block 15, constant -2)
                // marks pixels that are darker than their surroundings as 255.
                CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, dst, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary, 15, -2);

                Image<Gray, byte> hLines = dst.Clone();
                // Opening with a 1-pixel-high bar a fifth of the image wide keeps only horizontal
                // runs about that long; for example, 200 columns give a 40-pixel bar.
                int horizontal_size = hLines.Cols / 5;
                Mat horizontalStructure = CvInvoke.GetStructuringElement(MorphShapes.Rectangle, new Size(horizontal_size, 1), new Point(-1, -1));
                CvInvoke.Erode(hLines, hLines, horizontalStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));
                CvInvoke.Dilate(hLines, hLines, horizontalStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));

                Image<Gray, byte> edgeBlur = hLines.Clone();
                // After the 2x2 blur, only pixels whose whole neighbourhood was 255 still equal
                // 255, which thins and cleans the runs.
                CvInvoke.Blur(edgeBlur, edgeBlur, new Size(2, 2), new Point(-1, -1));

                List<List<List<PointF>>> allGroupedEdges = new List<List<List<PointF>>>();
                List<List<PointF>> theseLines = null;
                List<PointF> thesePoints = null;
                for (int row = 0; row < edgeBlur.Rows; row++)
                {
                    bool onEdge = false;
                    for (int col = 0; col < edgeBlur.Cols; col++)
                    {
                        if (edgeBlur.Data[row, col, 0] == 255)
                        {
                            // On edge
                            if (onEdge == false)
                            {

                                // Find which line group this is closest to, and add it to the closest line group.
                                bool addToExisting = false;
                                onEdge = true;

                                // Find which Edge pile this edge belongs to
                                foreach (List<List<PointF>> lines in allGroupedEdges)
                                {
                                    // A run joins a group when its first pixel sits directly below
                                    // any point in that group's most recent row; otherwise it
                                    // starts a new group. Only the run's first pixel is tested.
                                    foreach (PointF point in lines[lines.Count - 1])
                                    {
                                        if (((int)point.Y == (int)row - 1) && ((int)point.X == (int)col))
                                        {
                                            theseLines = lines;
                                            thesePoints = new List<PointF>();
                                            theseLines.Add(thesePoints);
                                            addToExisting = true;
                                            break;
                                        }
                                    }
                                    if (addToExisting == true)
                                    {
                                        break;
                                    }
                                }

                                if (addToExisting == false)
                                {
                                    theseLines = new List<List<PointF>>();
                                    allGroupedEdges.Add(theseLines);
                                    thesePoints = new List<PointF>();
                                    theseLines.Add(thesePoints);
                                }
                            }
                            // Every pixel of the run goes into the current row list, including the
                            // first.
                            thesePoints.Add(new PointF(col, row));
                        }
                        else
                        {
                            if (onEdge == true)
                            {
                                onEdge = false;
                            }
                        }
                    }
                }


                // Find the biggie
                int maxWidth = 0;
                List<List<PointF>> biggieList = null;
                int biggieCnt = 0;
                // The chosen group has the widest single-row run, and ties go to the larger
                // whole-number average run length per row.
                foreach (List<List<PointF>> curEdgeList in allGroupedEdges)
                {
                    int curMaxWidth = 0;
                    int curCnt = 0;
                    foreach (List<PointF> curList in curEdgeList)
                    {
                        if (curList.Count > curMaxWidth) curMaxWidth = curList.Count;
                        curCnt += curList.Count;
                    }
                    // Establish an average
                    curCnt /= curEdgeList.Count;

                    if (curMaxWidth > maxWidth)
                    {
                        maxWidth = curMaxWidth;
                        biggieList = curEdgeList;
                        biggieCnt = curCnt;
                    }
                    else if ((curMaxWidth == maxWidth) && (curCnt > biggieCnt))
                    {
                        maxWidth = curMaxWidth;
                        biggieList = curEdgeList;
                        biggieCnt = curCnt;
                    }
                }

                if ((biggieList == null) || (biggieList.Count == 0))
                {
                    MessageBox.Show("No horizontal edges detected.");
                    return null;
                }

                int arrPos = 0;
                int startIdx = 0;
                int endIdx = biggieList.Count;
                int numPnts = 0;
                for (int i = startIdx; i < endIdx; i++)
                {
                    numPnts += biggieList[i].Count;
                }
                inputFeatures = new PointF[numPnts];
                // Flattens the group's rows in the order they were found, so points come row by
                // row and left to right.
                for (int i = startIdx; i < endIdx; i++)
                {
                    for (int j = 0; j < biggieList[i].Count; j++)
                    {
                        inputFeatures[arrPos] = biggieList[i][j];
                        arrPos++;
                    }
                }
            }
            else
            {

                Image<Gray, byte> dst = new Image<Gray, byte>(imageForFeaturesGray.Width, imageForFeaturesGray.Height);
                CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, dst, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary, 15, -2);

                Image<Gray, byte> vLines = dst.Clone();
                // Uses the same threshold pipeline with a vertical bar a fifth of the image tall,
                // which keeps vertical lines.
                int verticalSize = vLines.Rows / 5;
                Mat verticalStructure = CvInvoke.GetStructuringElement(MorphShapes.Rectangle, new Size(1, verticalSize), new Point(-1, -1));
                CvInvoke.Erode(vLines, vLines, verticalStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));
                CvInvoke.Dilate(vLines, vLines, verticalStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));

                Image<Gray, byte> edgeBlur = vLines.Clone();
                CvInvoke.Blur(edgeBlur, edgeBlur, new Size(2, 2), new Point(-1, -1));

                List<PointF> allPoints = new List<PointF>();
                for (int curRow = 0; curRow < edgeBlur.Rows; curRow++)
                {
                    bool onEdge = false;
                    int startCol = 0;
                    int trueEndCol = 0;
                    for (int col = 0; col < edgeBlur.Cols; col++)
                    {
                        if (edgeBlur.Data[curRow, col, 0] == 255)
                        {
                            // On edge
                            if (onEdge == false)
                            {
                                onEdge = true;
                                startCol = col;
                            }
                        }
                        else
                        {
                            if (onEdge == true)
                            {
                                // A run that ends before the row's last column adds one point near
                                // its centre; for example, columns 10 to 14 give 10 + 4/2 = 12. A
                                // run still open at the end of the row adds nothing.
                                trueEndCol = col - 1;
                                if (startCol == trueEndCol)
                                {
                                    allPoints.Add(new PointF(col, curRow));
                                }
                                else
                                {
                                    int avgPos = startCol + ((trueEndCol - startCol) / 2);
                                    allPoints.Add(new PointF(avgPos, curRow));
                                }
                                onEdge = false;
                            }
                        }
                    }
                }

                if (allPoints.Count == 0)
                {
                    MessageBox.Show("No vertical edges detected.");
                    return null;
                }

                inputFeatures = new PointF[allPoints.Count];
                for (int i = 0; i < allPoints.Count; i++)
                {
                    inputFeatures[i] = allPoints[i];
                }
            }

            return inputFeatures;

        }
        /// <summary>
        /// Returns the 8-bit reference band built by PerformCalcs, or null before it has run.
        /// </summary>
        public Image<Gray, byte> GetRefImageForFlow()
        {
            return _refImageForFlow;
        }
    }
}
