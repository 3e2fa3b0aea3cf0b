/*
 * Measures how far a scene moves from frame to frame in a recording, as a modal progress dialog.
 * PerformCalcs stores the tracking settings, allocates one slot per frame and starts a
 * BackgroundWorker before showing itself modally. DoWork then runs CalculateDisplacement for
 * frames 1 onward in order, because each frame moves the shared reference feature array that
 * places the next frame's ROI. When the run ends, DoWork removes the mean and finds the
 * peak-to-peak range, and the caller reads the results through GetData and GetSmoothedData.
 * FindFeatures and ExpandROI are static helpers that choose feature points and enlarge an ROI.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using ImageAccess;
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace RecordingViewer
{
    public class TransientDispCalcs : System.Windows.Forms.Form
    {
       #region Member Variables

       /// <summary>
       /// A mil is a thousandth of an inch, so 12 inches per foot gives 12000 mils per foot.
       /// </summary>
       private const double MILS_PER_FOOT = 12000;
       /// <summary>
       /// Mils in one meter (39.3701 inches times 1000), used when the recording's distance is in
       /// meters.
       /// </summary>
       private const double MILS_PER_METER = 39370.1;

       private BackgroundWorker _processThread;
       private ImageFileAccess _imageFileAccess;
       private RecordingProperties _recProps;
       private enFeatureType _featType;
       private int _maxIterations;
       private double _flowEpsilon;
       private int _searchSize;
       private int _maxLevels;
       private int _numFeatures;
       private double _distance;
       private double _focalLength;
       private double _pixelSize;
       private Point _roiPnt;
       private Size _roiSize;
       private PointF[] _refInputFeaturesArray;
       /// <summary>
       /// Copy of the feature positions taken at the start of a run. Each frame's cumulative pixel
       /// shift is applied to this copy, not to the already-shifted array, so shifts never
       /// compound.
       /// </summary>
       private PointF[] _refInputFeaturesArray_Original;
       private Emgu.CV.Image<Gray, byte> _roiImageGray;

       // outputs
       private static double _increasePercent = 0.25;
       /// <summary>
       /// Used only by ExpandROI: the ROI grows by _increasePercent in each axis (half per side),
       /// and each side's growth is capped at _thresholdPercent of the full image size. Both fields
       /// are static, so every instance shares them.
       /// </summary>
       private static double _thresholdPercent = 0.02;

       private double[] _amplitudeDataX;
       private double[] _amplitudeDataY;

       /// <summary>
       /// Per-frame tracking flag: 0 means the point was tracked (or the frame is frame 0), and 1
       /// means tracking was lost and that frame's displacement stayed 0.
       /// </summary>
       private int[] _error;
       /// <summary>
       /// Cumulative displacement in pixels since frame 0. Y is stored with image Y negated, so a
       /// positive value means upward motion.
       /// </summary>
       private double[] _pixDataX;
       private double[] _pixDataY;
       private double[] _smoothedX;
       private double[] _smoothedY;
       private Emgu.CV.Image<Rgb, byte>[] _sourceROIs;
       private Emgu.CV.Image<Rgb, byte>[] _comparisonROIs;
       /// <summary>
       /// Peak-to-peak of the mean-removed amplitude series, filled at the end of DoWork.
       /// </summary>
       private double _pkPkX;
       private double _pkPkY;
       #endregion

       #region Constructor
       /// <summary>
       /// Wires the worker's events once per form. ProgressChanged and RunWorkerCompleted run on
       /// the thread that called RunWorkerAsync, which is how ProgressUpdate and the completion
       /// handler can touch the controls.
       /// </summary>
       public TransientDispCalcs()
        {
            InitializeComponent();

            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += ProgressUpdate;
            _processThread.DoWork += DoWork;
            _processThread.RunWorkerCompleted += processImages_RunWorkerCompleted;
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }


       /// <summary>
       /// Entry point for a run. It blocks until the worker finishes, because ShowDialog returns
       /// only when the completion handler sets DialogResult. The result arrays are reallocated on
       /// every call, so results from a previous run are read with GetData before calling again.
       /// </summary>
       public void PerformCalcs(ImageFileAccess imageFileAccess,
            RecordingProperties recProps, enFeatureType featType, int maxIterations, double flowEpsilon, int searchSize,
            int maxLevels, int numFeatures, Point roiPnt, Size roiSize, PointF[] refInputFeaturesArray,
            Emgu.CV.Image<Gray, byte> roiImageGray, double distance, double focalLength, double pixelSize)
        {
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _featType = featType;
            _maxIterations = maxIterations;
            _flowEpsilon = flowEpsilon;
            _searchSize = searchSize;
            _maxLevels = maxLevels;
            _numFeatures = numFeatures;
            _roiPnt = roiPnt;
            _roiSize = roiSize;
            // This stores a reference to the caller's array, not a copy, so CalculateDisplacement
            // moves the caller's feature points in place as frames are processed.
            _refInputFeaturesArray = refInputFeaturesArray;
            _refInputFeaturesArray_Original = new PointF[_refInputFeaturesArray.Length];
            for (int i = 0; i < _refInputFeaturesArray.Length; i++)
            {
                _refInputFeaturesArray_Original[i] = new PointF(_refInputFeaturesArray[i].X, _refInputFeaturesArray[i].Y);
            }
            _roiImageGray = roiImageGray;
            _distance = distance;
            _focalLength = focalLength;
            _pixelSize = pixelSize;

            progressBarCalcs.Value = 0;

            // All per-frame arrays have TotalNumImages entries; DoWork writes index 0
            // unconditionally, so a recording needs at least one frame.
            _amplitudeDataX = new double[_recProps.TotalNumImages];
            _amplitudeDataY = new double[_recProps.TotalNumImages];

            _error = new int[_recProps.TotalNumImages];
            _pixDataX = new double[_recProps.TotalNumImages];
            _pixDataY = new double[_recProps.TotalNumImages];
            _comparisonROIs = new Emgu.CV.Image<Rgb, byte>[_recProps.TotalNumImages];
            _sourceROIs = new Emgu.CV.Image<Rgb, byte>[_recProps.TotalNumImages];

            // The worker starts before the dialog is shown, so a very short run may complete
            // before ShowDialog begins; DialogResult is then already set when the form opens.
            _processThread.RunWorkerAsync();

            this.ShowDialog();
        }
       #endregion

       #region Processing Methods

       private void DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            int itemsProcessed = 0;
            int lastPct = 0;

            // Scale from pixels to mils: the distance is converted to mils, multiplied by the
            // pixel size divided by 1000, then divided by the focal length. For example, 10 feet
            // gives 120000 mils; with a pixel size of 5 and a focal length of 50, the factor is
            // 120000 * 0.005 / 50 = 12 mils per pixel.
            double factor;
            if (_recProps.DistanceUnits == enDistanceUnits.Feet)
                factor = _distance * MILS_PER_FOOT;
            else
                factor = _distance * MILS_PER_METER;
            factor = factor * (_pixelSize / 1000) / _focalLength;

            // Frame 0 is the reference with zero displacement and no ROI images, so consumers must
            // allow null at index 0 of both ROI arrays.
            _amplitudeDataX[0] = 0;
            _amplitudeDataY[0] = 0;
            _pixDataX[0] = 0;
            _pixDataY[0] = 0;
            _sourceROIs[0] = null;
            _comparisonROIs[0] = null;

            for (int image = 1; image < _recProps.TotalNumImages; image++)
            {
                // Cancellation is checked only between frames, so a frame already being tracked
                // finishes before the worker stops. The results are then left partly filled and no
                // mean removal is done.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                CalculateDisplacement((int)image, factor);

                Interlocked.Increment(ref itemsProcessed);
                // The loop starts at frame 1, so progress peaks just below 100 (199 of 200 frames
                // gives 99). A report is sent only when the integer percent changes.
                int percentComplete = (int)(itemsProcessed / (float)_recProps.TotalNumImages * 100);
                if (percentComplete != lastPct)
                {
                    lastPct = percentComplete;
                    worker.ReportProgress(lastPct);
                }
            }

            // The mean includes frame 0 and any failed frames, whose amplitude is 0, so those
            // zeros pull the average toward 0.
            double sumX = 0, sumY = 0;

            for (int x = 0; x < _amplitudeDataX.Length; x++)
            {
                sumX += _amplitudeDataX[x];
                sumY += _amplitudeDataY[x];
            }

            double avgX = sumX / _amplitudeDataX.Length;
            double avgY = sumY / _amplitudeDataY.Length;

            // Min and max start at 0 rather than at the first sample, so the range always spans
            // zero. After mean removal the data lies on both sides of zero unless every value is
            // equal.
            double minX = 0, minY = 0, maxX = 0, maxY = 0;

            for (int x = 0; x < _amplitudeDataX.Length; x++)
            {
                _amplitudeDataX[x] -= avgX;
                _amplitudeDataY[x] -= avgY;

                if (_amplitudeDataX[x] > maxX)
                    maxX = _amplitudeDataX[x];
                if (_amplitudeDataX[x] < minX)
                    minX = _amplitudeDataX[x];

                if (_amplitudeDataY[x] > maxY)
                    maxY = _amplitudeDataY[x];
                if (_amplitudeDataY[x] < minY)
                    minY = _amplitudeDataY[x];
            }

            _pkPkX = maxX - minX;
            _pkPkY = maxY - minY;
        }

       /// <summary>
       /// Tracks the first reference feature from frame idx-1 to frame idx inside a window centred
       /// on it, and adds that step to the last successfully tracked total. It depends on frames
       /// being processed in ascending order: _error, _pixDataX/Y and the reference features from
       /// earlier frames must already be set.
       /// </summary>
       public void CalculateDisplacement(int idx, double factor)
        {
            PointF[] prevPointsArray;

            int width = _recProps.Width;
            int height = _recProps.Height;
            PointF tempPnt = (PointF)_refInputFeaturesArray[0];

            // Centres the ROI horizontally on the feature, or clamps it to the image edge.
            // Example: roi X 100, feature X 30 and width 64 give 100+30-32 = 98; since 100+30+32 =
            // 162 is inside an image 640 wide, left is 98. The half-width uses integer division.
            int left;
            if (_roiPnt.X + tempPnt.X - _roiSize.Width / 2 > 0)
            {
                if (_roiPnt.X + tempPnt.X + _roiSize.Width / 2 < width)
                {
                    left = (int)(_roiPnt.X + tempPnt.X - _roiSize.Width / 2);
                }
                else
                {
                    left = width - _roiSize.Width;
                }
            }
            else
            {
                left = 0;
            }

            int top;
            if (_roiPnt.Y + tempPnt.Y - _roiSize.Height / 2 > 0)
            {
                if (_roiPnt.Y + tempPnt.Y + _roiSize.Height / 2 < height)
                {
                    top = (int)(_roiPnt.Y + tempPnt.Y - _roiSize.Height / 2);
                }
                else
                {
                    top = height - _roiSize.Height;
                }
            }
            else
            {
                top = 0;
            }
            prevPointsArray = new PointF[1];
            // Converts the feature into ROI coordinates by adding the ROI origin and subtracting
            // the clamped corner. In the example above, 30 + (100 - 98) = 32, the centre of the
            // 64-pixel window.
            prevPointsArray[0] = new PointF(_refInputFeaturesArray[0].X + (_roiPnt.X - left),
                _refInputFeaturesArray[0].Y + (_roiPnt.Y - top));

            // ROI UpperLeft corner in image
            Point UpperLeft = new Point(left, top);

            Emgu.CV.Image<Gray, byte> prevImageGray = new Emgu.CV.Image<Gray, byte>(_roiSize);
            // Both frames are read at the same corner, so the optical flow result is the motion
            // within one fixed window.
            _imageFileAccess.ReadImageROI((uint)(idx - 1), _recProps, UpperLeft, _roiSize, true, out prevImageGray, false);

            Emgu.CV.Image<Gray, byte> currentImageGray = new Emgu.CV.Image<Gray, byte>(_roiSize);
            _imageFileAccess.ReadImageROI((uint)idx, _recProps, UpperLeft, _roiSize, true, out currentImageGray, false);

            PointF[] currentPointsArray;
            byte[] status;
            float[] trackErrors;

            // Pyramidal Lucas-Kanade flow on a single point: the search window is _searchSize
            // square, uses _maxLevels pyramid levels, and stops after _maxIterations or once the
            // change is below _flowEpsilon.
            CvInvoke.CalcOpticalFlowPyrLK(prevImageGray, currentImageGray, prevPointsArray, new Size(_searchSize, _searchSize),
                _maxLevels, new MCvTermCriteria(_maxIterations, _flowEpsilon), out currentPointsArray, out status, out trackErrors);

            List<PointF> prevPointsList = new List<PointF>();
            List<PointF> currentPointsList = new List<PointF>();
            // Only points whose status is 1 (found) are kept. With one input point, the lists hold
            // either one pair or none.
            for (int x = 0; x < status.Length; x++)
            {
                if (status[x] == 1)
                {
                    prevPointsList.Add(prevPointsArray[x]);
                    currentPointsList.Add(currentPointsArray[x]);
                }
            }

            if (prevPointsList.Count > 0)
            {
                PointF[] prevPnts = prevPointsList.ToArray();
                PointF[] currentPnts = currentPointsList.ToArray();

                float avgX = 0, avgY = 0;

                double prevX = 0, prevY = 0;
                // Walks back to the nearest earlier frame that tracked successfully, so a lost
                // frame does not reset the running total. Frame 0 is never marked as an error, so
                // the loop stops there and the baseline is 0.
                int prevIdx = idx - 1;
                while (prevIdx > 0 && _error[prevIdx] != 0)
                    prevIdx--;
                if (prevIdx > 0)
                {
                    prevX = _pixDataX[prevIdx];
                    prevY = _pixDataY[prevIdx];
                }

                for (int x = 0; x < currentPnts.Length; x++)
                {
                    // Y is accumulated as -prevY + dy and then negated below, giving prevY - dy.
                    // With prevY 2 and the feature moving 1 pixel down the image (dy +1), the new
                    // pixY is 1.
                    avgX += (float)(prevX + (currentPnts[x].X - prevPnts[x].X));
                    avgY += (float)(-prevY + (currentPnts[x].Y - prevPnts[x].Y));
                }

                _pixDataX[idx] = avgX / currentPnts.Length;
                _pixDataY[idx] = -1 * avgY / currentPnts.Length;

                // Every reference feature is placed at its original position plus the cumulative
                // shift, with Y subtracted to undo the upward-positive sign. This makes the next
                // frame's ROI follow the motion.
                for (int x = 0; x < _refInputFeaturesArray.Length; x++)
                {
                    PointF temp = new PointF(_refInputFeaturesArray_Original[x].X + (float)_pixDataX[idx],
                        _refInputFeaturesArray_Original[x].Y - (float)_pixDataY[idx]);
                    _refInputFeaturesArray[x] = temp;
                }

                _amplitudeDataX[idx] = _pixDataX[idx] * factor;
                _amplitudeDataY[idx] = _pixDataY[idx] * factor;

                _error[idx] = 0;

                Emgu.CV.Image<Rgb, byte> img1 = prevImageGray.Convert<Rgb, byte>();
                Displacement.DrawFeatures(prevPnts, img1);
                _sourceROIs[idx] = img1;

                Emgu.CV.Image<Rgb, byte> img2 = currentImageGray.Convert<Rgb, byte>();
                Displacement.DrawFeatures(currentPnts, img2);
                _comparisonROIs[idx] = img2;
            }
            else
            {
                Emgu.CV.Image<Rgb, byte> img1 = prevImageGray.Convert<Rgb, byte>();
                _sourceROIs[idx] = img1;

                Emgu.CV.Image<Rgb, byte> img2 = currentImageGray.Convert<Rgb, byte>();
                _comparisonROIs[idx] = img2;
                _error[idx] = 1;
            }
        }

       /// <summary>
       /// Hands out the internal arrays themselves, not copies, so later changes by the caller or
       /// by another PerformCalcs run affect the same data. Meant to be called after the dialog
       /// returns.
       /// </summary>
       public void GetData(out double[] amplitudeDataX, out double[] amplitudeDataY, out double pkPkX, out double pkPkY,
            out int[] error, out Emgu.CV.Image<Rgb, byte>[] sourceROIs, out Emgu.CV.Image<Rgb, byte>[] comparisonROIs,
            out double[] pixDataX, out double[] pixDataY)
        {
            amplitudeDataX = _amplitudeDataX;
            amplitudeDataY = _amplitudeDataY;
            pkPkX = _pkPkX;
            pkPkY = _pkPkY;
            error = _error;
            pixDataX = _pixDataX;
            pixDataY = _pixDataY;
            comparisonROIs = _comparisonROIs;
            sourceROIs = _sourceROIs;
        }

       /// <summary>
       /// Apply 9 - point henderson filter to data
       /// </summary>
       public void GetSmoothedData(out double[] smoothedDataX, out double[] smoothedDataY, out int offset)
        {
            // Both calls set offset to 4. Each smoothed array is 8 shorter than the amplitude
            // series and starts at frame 4.
            smoothedDataX = ApplyHenderson_Nine(_amplitudeDataX, out offset);
            smoothedDataY = ApplyHenderson_Nine(_amplitudeDataY, out offset);
        }


        /// <summary>
        /// Applies a  9-point henderson filter.
        /// </summary>
        private double[] ApplyHenderson_Nine(double [] input, out int offset)
        {
            // Needs at least 8 samples: with fewer, the length is negative and the allocation
            // throws, and exactly 8 gives an empty result. For 20 samples, 12 outputs are
            // produced, and output[0] is centred on input[4].
            double[] output = new double[input.Length - 8]; // has 8 point of valid data removed for 9 pt filter

            for (int x = 0; x<output.Length; x++)
            {
                int p = x + 4; //offset to account for filter length
                // The symmetric weights add up to 1.0, so a constant signal passes through
                // unchanged while frame-to-frame noise is damped.
                output[x] = (input[p - 4] * -0.041) +
                            (input[p - 3] * -0.01) +
                            (input[p - 2] * 0.119)  +
                            (input[p - 1] * 0.267)  +
                            (input[p] * 0.33)       +
                            (input[p + 1] * 0.267)  +
                            (input[p + 2] * 0.119)  +
                            (input[p + 3] * -0.01)  +
                            (input[p + 4] * -0.041);

            }

            offset = 4; // first 4 points need to be trimmed off

            return output;
        }
      #endregion 

       #region Progress Bar
       /// <summary>
       /// Runs on the UI thread, so it can update the progress bar directly.
       /// </summary>
       private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            //Progress bar update
            progressBarCalcs.Value = e.ProgressPercentage;
        }


       /// <summary>
       /// Finished processing
       /// </summary>
       private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Setting DialogResult on the modal form closes it, so ShowDialog in PerformCalcs
            // returns. An exception thrown inside DoWork or CalculateDisplacement arrives here as
            // e.Error.
            if (e.Error != null)
            {
                DialogResult = DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Error in DispCalcs.processImages_RunWorkerCompleted");
                return;
            }
            else if (e.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
            Hide();
        }


       /// <summary>
       /// Only requests cancellation; DoWork notices it at the start of its next frame, and the
       /// completion handler then returns Cancel.
       /// </summary>
       private void buttonCancel_Click(object sender, EventArgs e)
        {
            _processThread.CancelAsync();
        }
       #endregion

       #region Find Features
       //------------------------------------------------------------------
       // This function returns a series of points, based upon the given 
       // feature type
       //------------------------------------------------------------------
       public static PointF[] FindFeatures(enFeatureType featType, Emgu.CV.Image<Gray, byte> imageForFeaturesGray, int numFeatures)
        {
            // Returns null for the corner and edge modes when nothing usable is found, after
            // showing a message box. Callers must check for null before using the result.
            PointF[] features = null;

            if (featType == enFeatureType.GoodFeatures)
            {
                // Shi-Tomasi detection: at most numFeatures corners with a quality level of 0.01,
                // a minimum spacing of 1 pixel and a block size of 3, without the Harris measure.
                GFTTDetector detector = new Emgu.CV.Features2D.GFTTDetector(numFeatures, 0.01, 1.0, 3, false, 0.04);
                MKeyPoint[] points = null;
                try
                {
                    points = detector.Detect(imageForFeaturesGray);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }

                features = new PointF[points.Length];
                for (int x = 0; x < points.Length; x++)
                {
                    features[x] = points[x].Point;
                }
            }
            else if ((featType == enFeatureType.BestSingleCorner) || (featType == enFeatureType.BestCorners))
            {
                Mat newImage = new Mat(imageForFeaturesGray.Size, DepthType.Cv32F, 1);
                // Harris response with a block size of 5. MinMaxLoc finds the strongest response,
                // which BestSingleCorner returns directly.
                CvInvoke.CornerHarris(imageForFeaturesGray, newImage, 5);
                Image<Gray, float> image2 = newImage.ToImage<Gray, float>();
                double min = 0, max = 0;
                Point minLoc = new Point(0,0), maxLoc = new Point(0,0);
                CvInvoke.MinMaxLoc(newImage, ref min, ref max, ref minLoc, ref maxLoc);
                Image<Gray, byte> temp = image2.Convert<Gray, byte>();

                List<PointF> list = new List<PointF>();

                if (featType == enFeatureType.BestSingleCorner)
                {
                    list.Add(new PointF(maxLoc.X, maxLoc.Y));
                }
                else
                {
                    // BestCorners keeps every pixel whose byte response is above 90% of the byte
                    // value at the strongest point.
                    byte threshold = (byte)(temp.Data[maxLoc.Y,maxLoc.X,0] * 0.90);
                    for (int row = 0; row < temp.Rows; row++)
                    {
                        for (int col = 0; col < temp.Cols; col++)
                        {
                            if (temp.Data[row,col,0] > threshold)
                                list.Add(new PointF(col, row));
                        }
                    }
                }

                // Rejects the result when the candidates reach 5% of the pixels. For a 100x100
                // image, 500 or more points are refused. Images under 40 pixels in area cannot
                // even pass a single corner, since the limit rounds to 1 or less.
                if (list.Count < (temp.Rows * temp.Cols)/20)
                {// limit max number of points to avoid long delay (5% of pixels)
                    features = new PointF[list.Count];
                    for (int x = 0; x < features.Length; x++)
                    {
                        features[x] = new PointF(list[x].X, list[x].Y);
                    }
                }
                else
                {
                    MessageBox.Show("No corners detected.");
                    return null;
                }
            }
            else if (featType == enFeatureType.HorizontalEdges)
            {
                Emgu.CV.Image<Gray, byte> threshImage = new Emgu.CV.Image<Gray, byte>(new Size(imageForFeaturesGray.Width, imageForFeaturesGray.Height));
                // The image is inverted and then adaptively thresholded (mean of 15x15 plus 2),
                // which marks pixels that are darker than their surroundings.
                CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, threshImage, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary, 15, -2);

                Emgu.CV.Image<Gray, byte> kernImage = threshImage.Clone();

                int length = kernImage.Cols / 5;

                // Eroding then dilating twice with a one-row kernel a fifth of the image width
                // keeps only horizontal runs about that long or longer.
                Mat kernelHoriz = CvInvoke.GetStructuringElement(MorphShapes.Rectangle, new Size(length,1), new Point(-1,-1));
                CvInvoke.Erode(kernImage, kernImage, kernelHoriz, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0)); 
                CvInvoke.Dilate(kernImage, kernImage, kernelHoriz, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0)); 

                Emgu.CV.Image<Gray, byte> mask = kernImage.Clone();

                // After the 2x2 blur, a pixel stays exactly 255 only if its blur neighbourhood was
                // all white, which thins the band edges.
                CvInvoke.Blur(mask, mask, new Size(2, 2), new Point(-1, -1), BorderType.Reflect101);

                List<PointF> list = new List<PointF>();

                // Each column is scanned top to bottom for runs of white pixels, and one point is
                // recorded at the middle row of each run. In this branch startCol and endCol hold
                // row indices. A run that reaches the last row is never closed and is not
                // recorded.
                for (int cols = 0; cols<mask.Cols; cols++)
                {
                    bool startCheck = false;
                    int startCol = 0;
                    int endCol = 0;


                    for (int rows = 0; rows<mask.Rows; rows++)
                    {
                        if (mask.Data[rows, cols, 0] == 255)
                        {
                            if (!startCheck)
                            {
                                startCheck = true;
                                startCol = rows;
                            }
                        }
                        else
                        {
                            if (startCheck)
                            {
                                endCol = rows - 1;
                                if (startCol == endCol)
                                {
                                    list.Add(new PointF(cols, rows));
                                }
                                else
                                {
                                    int temp = startCol + (endCol - startCol) / 2;
                                    list.Add(new PointF(cols, temp));
                                }
                                startCheck = false;
                            }
                        }
                    }
                }

                if (list.Count == 0)
                {
                    MessageBox.Show("No horizontal edges detected.");
                    return null;
                }

                features = new PointF[list.Count];
                for (int x = 0; x<list.Count; x++)
                {
                    features[x] = list[x];
                }
            }
            else
            {
                // Any feature type not matched above takes this vertical-edge path, which mirrors
                // the horizontal one with rows and columns swapped.
                Emgu.CV.Image<Gray, byte> threshImage = new Emgu.CV.Image<Gray, byte>(new Size(imageForFeaturesGray.Width, imageForFeaturesGray.Height));
                CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, threshImage, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary, 15, -2);

                Emgu.CV.Image<Gray, byte> kernImage = threshImage.Clone();

                int length = kernImage.Rows / 5;

                // A one-column kernel a fifth of the image height keeps only vertical runs about
                // that long or longer.
                Mat kernel = CvInvoke.GetStructuringElement(MorphShapes.Rectangle, new Size(1, length), new Point(-1, -1));
                CvInvoke.Erode(kernImage, kernImage, kernel, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0)); 
                CvInvoke.Dilate(kernImage, kernImage, kernel, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0)); 

                Emgu.CV.Image<Gray, byte> mask = kernImage.Clone();

                CvInvoke.Blur(mask, mask, new Size(2, 2), new Point(-1, -1), BorderType.Reflect101);

                List<PointF> list = new List<PointF>();

                // Each row is scanned left to right, and one point is recorded at the middle
                // column of each white run. A run touching the right edge is not recorded.
                for (int rows = 0; rows<mask.Rows; rows++)
                {
                    bool startCheck = false;
                    int startCol = 0;
                    int endCol = 0;

                    for (int cols = 0; cols<mask.Cols; cols++)
                    {
                        if (mask.Data[rows, cols, 0] == 255)
                        {
                            if (!startCheck)
                            {
                                startCheck = true;
                                startCol = cols;
                            }
                        }
                        else
                        {
                            if (startCheck)
                            {
                                endCol = cols - 1;
                                if (startCol == endCol)
                                {
                                    list.Add(new PointF(cols, rows));
                                }
                                else
                                {
                                    int temp = startCol + (endCol - startCol) / 2;
                                    list.Add(new PointF(temp, rows));
                                }
                                startCheck = false;
                            }
                        }
                    }   
                }

                if (list.Count == 0)
                {
                    MessageBox.Show("No vertical edges detected.");
                    return null;
                }

                features = new PointF[list.Count];
                for (int x = 0; x < list.Count; x++)
                {
                    features[x] = list[x];
                }
            }

            return features;
        }
        #endregion

       #region ROI

       /// <summary>
       /// Grows an ROI symmetrically and clamps it to maxSize. Example: a width of 200 in a
       /// 1280-wide image gives round(200 * 0.25 / 2) = 25, under the 2% cap of 25.6. So left moves
       /// 25 pixels left and the width becomes 250, unless that would reach the right edge.
       /// </summary>
       public static void ExpandROI(Size roiSize, Point roiLoc, Size maxSize, out Size newRoiSize, out Point newRoiLoc)
        {
            int newWidthOnRight;

            int widthChange = (int)Math.Round(roiSize.Width * _increasePercent / 2.0f);
            if (widthChange > maxSize.Width * _thresholdPercent)
                widthChange = (int)(maxSize.Width * _thresholdPercent);

            int left;
            // Clamped at 0 on the left. The width below is still grown by twice the change, so
            // clamping shifts the whole ROI rather than shrinking it.
            if (roiLoc.X - widthChange > 0)
            {
                left = roiLoc.X - widthChange;
                
            }
            else
            {
                left = 0;
            }
            int totalWidth = roiLoc.X + roiSize.Width + widthChange * 2;
            if (totalWidth < maxSize.Width)
            {
                newWidthOnRight = roiSize.Width + widthChange * 2;
            }
            else
            {
                
                // At the right edge the width runs to the image edge measured from the new left.
                newWidthOnRight = maxSize.Width - left;
            }

            int heightChange = (int)Math.Round(roiSize.Height * _increasePercent / 2.0f);
            if (heightChange > maxSize.Height * _thresholdPercent)
                heightChange = (int)(maxSize.Height * _thresholdPercent);

            int top;
            if (roiLoc.Y - heightChange > 0)
            {
                top = roiLoc.Y - heightChange;
                
            }
            else
            {
                top = 0;

            }

            int newHeightOnBottom;
            // At the bottom edge, the height is measured from the original roiLoc.Y, not from the
            // new top.
            int totalHeight = roiLoc.Y + roiSize.Height + heightChange * 2;
            if (totalHeight < maxSize.Height)
            {
                newHeightOnBottom = roiSize.Height + heightChange * 2;
            }
            else
            {
                newHeightOnBottom = maxSize.Height - roiLoc.Y;
            }

            newRoiSize = new Size(newWidthOnRight, newHeightOnBottom);
            newRoiLoc = new Point(left, top);
        }
        #endregion

        #region Windows Form
       /// <summary> 
       /// Clean up any resources being used.
       /// </summary>
       protected override void Dispose(bool disposing)
        {
            // The designer's container is created only if components need it, hence the null
            // check.
            if (disposing && (components!= null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
       #region Windows Form Designer generated code

       /// <summary>
       /// Required method for Designer support - do not modify 
       /// the contents of this method with the code editor.
       /// </summary>
       private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.progressBarCalcs = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(94, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(126, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Performing Calculations...";
            // 
            // progressBarCalcs
            // 
            this.progressBarCalcs.Location = new System.Drawing.Point(67, 65);
            this.progressBarCalcs.Name = "progressBarCalcs";
            this.progressBarCalcs.Size = new System.Drawing.Size(181, 23);
            this.progressBarCalcs.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(120, 110);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // TransientDispCalcs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(314, 145);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBarCalcs);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TransientDispCalcs";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Transient Displacement Calculations";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

       private System.ComponentModel.IContainer components;
       private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBarCalcs;
        private System.Windows.Forms.Button buttonCancel;
        #endregion
    }
}
