/*
 * Measures stereo vibration from a left and a right camera. Features found in enlarged regions of
 * interest are tracked through every frame with pyramidal Lucas-Kanade optical flow, and the mean
 * shift per frame becomes X and Y waveforms plus a Z depth waveform. PerformStereoCalculations
 * prepares the regions and awaits PerformCalculationsAsync, which copies its settings into fields
 * and runs DoWork on a worker task; it then reads the filled arrays back through GetData. Z comes
 * either from native spectral routines in CalculationsOptimized.dll (a normal or an HDR path) or
 * from plain left-minus-right subtraction. It is then turned into depth using focal length, pixel
 * size and baseline. Every run overwrites the shared fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Emgu;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using Emgu.CV.Util;

using ImageAccess;
using QUAVIREX.Common;
using QUAVIREX.Calculations.Filtering;
using LorraRex;

namespace QUAVIREX.Calculations
{
	/// <summary>
	/// Holds the state of one stereo run in fields. PerformCalculationsAsync writes the settings
	/// and reference features, CalculateDisplacement and DoWork write the per-frame arrays, and
	/// PerformStereoCalculations, GetData and GetFeatureInfo read the results.
	/// </summary>
	public class StereoDispCalcs
    {
        /// <summary>
        /// Native entry points in CalculationsOptimized.dll, called with pointers to pinned managed
        /// arrays. Where this class calls them, an int return of 0 is treated as success.
        /// </summary>
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int FFT(Double* input, int numSamples, MKL_Complex16* output);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int FFTMag(Double* input, int numSamples, Double* output);

        /// <summary>
        /// Wrapped by NormalizeSpectrum. Writes both spectra and the normalized outputs into
        /// caller-owned buffers, and writes the spectrum length into samplesOut; the caller
        /// requires that length to equal samplesIn / 2 + 1.
        /// </summary>
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int normalizeSpectrum(float* pLeft, float* pRight, int samplesIn, float sampleRate,
            float* pSpectLeft, float* pSpectRight, float* pNormLeft, float* pNormRight, float* pNormCoef, int* samplesOut);

        /// <summary>
        /// Wrapped by UnsafeComputeDisplacementZ, which PerformStereoCalculations runs twice, once
        /// with the noise filter and once without. pOut and pNoiseOut receive samplesIn values
        /// each, and the two sigma results come back through stack variables.
        /// </summary>
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int ComputeDisplacementZ(float* pLeft, float* pRight, int samplesIn, float sampleRate, float* pOut, float* pNoiseOut, int* pCommonPeakIdx, float* pCommonPkFrq, int numCommonPeaks, bool applyNoiseFilter, int* pCommonPkAllow, float* pNormCoef, float* pSpectLeft, float* pSpectRight, int samplesSpec, int* pLeftPeakIdx, int numLeftPeaks, int* pRightPeakIdx, int numRightPeaks, float* sigmaLeft, float* sigmaRight);

        /// <summary>
        /// Takes separate input and output sample rates and counts, so the output buffers are sized
        /// by samplesOut rather than samplesIn.
        /// </summary>
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern void CalculateWaveformComponent(float* pLeft, float* pRight, int samplesIn, float sampleRateIn, float freqIn, float* pOutLeft, float* pOutRight, int samplesOut, float sampleRateOut);

        /// <summary>
        /// Wrapped by UnsafeComputeHdrDisplacementZ. numPeaks is the length of both peak index
        /// arrays, and the caller has already checked that it equals hdrFilterCount.
        /// </summary>
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int ComputeHDRdisplacementZ(int N, float* pLeft, float* pRight, int N_fft, float* pSpectLeft, float* pSpectRight, float sampleRate, float* pOut, int numPeaks, int* pLeftPeakIdx, int* pRightPeakIdx);

        /// <summary>
        /// Wrapped by UnsafeCalculateSpectrum. Fills the two spectrum buffers and reports their
        /// length in samplesOut.
        /// </summary>
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int calculateSpectrum(float* pLeft, float* pRight, int samplesIn, float* pSpectLeft, float* pSpectRight, int* samplesOut);

        #region private data
        /// <summary>
        /// Frame source. Its ReadImagePairChanROI reads one channel's region of a frame at each
        /// tracking step.
        /// </summary>
        private ImageFileAccess _imageFileAccess;
        /// <summary>
        /// Recording settings. Framerate, distance and units, focal length, pixel size and stereo
        /// baseline are read from here.
        /// </summary>
        private RecordingProperties _recProps;
        /// <summary>
        /// Detector kind. GetROIWithFeatures reuses it when it redetects features on a stored
        /// frame.
        /// </summary>
        private enFeatureType _featType;
        /// <summary>
        /// True means every frame is tracked against the initial reference patch. False means each
        /// frame is tracked against the frame before it, and the reference features move with the
        /// accumulated displacement.
        /// </summary>
        private bool _compareToRef;
        private bool _convertToMils;
        /// <summary>
        /// Lucas-Kanade settings: iteration cap, epsilon, square window size and pyramid depth.
        /// They are passed straight to CalcOpticalFlowPyrLK.
        /// </summary>
        private int _maxIterations;
        private double _flowEpsilon;
        private int _searchSize;
        private int _maxLevels;
        private int _numFeatures;
        private static double _increasePercent = 0.25; //scales the roi by this percentage to enable translation
        private static double _thresholdPercent = 0.02; //dont allow more than 2% additional region of interest. 
        /// <summary>
        /// Target distance in meters as passed in. Used by the mils conversions and for rescaling
        /// depth.
        /// </summary>
        private double _distance;
        /// <summary>
        /// Camera focal length and pixel size. Pixel size is divided by 1000 in every formula that
        /// uses it.
        /// </summary>
        private double _focalLength;
        private double _pixelSize;
        /// <summary>
        /// When true, CalculateDisplacement shows the reference frame and the current frame in
        /// OpenCV windows for each frame.
        /// </summary>
        private bool _showFeatureTrack;
        private enStereoChannel _stChan;

        /// <summary>
        /// Location and size of the expanded region actually read for each frame, not the caller's
        /// original rectangle.
        /// </summary>
        private Point _roiPntLeft;
        private Size _roiSizeLeft;
        private Point _roiPntRight;
        private Size _roiSizeRight;

        /// <summary>
        /// Points tracked in each channel, in patch coordinates. The _Original copies keep the
        /// first detection, so sequential mode can rebuild the reference points from them and
        /// DoWork can add the first point's position.
        /// </summary>
        private PointF[] _refInputFeaturesArrayLeft;
        private PointF[] _refInputFeaturesArrayLeft_Original;
        private PointF[] _refInputFeaturesArrayRight;
        private PointF[] _refInputFeaturesArrayRight_Original;

        /// <summary>
        /// Reference patches cut from the first images. Optical flow uses them as the previous
        /// image in compare-to-reference mode.
        /// </summary>
        private Image<Gray, byte> _roiImageGrayLeft;
        private Image<Gray, byte> _roiImageGrayRight;

        /// <summary>
        /// Per-frame X and Y shift for each channel, indexed by the frame's offset from
        /// _startFrame.
        /// </summary>
        private double[] _amplitudeDataXLeft;
        private double[] _amplitudeDataYLeft;
        private double[] _amplitudeDataXRight;
        private double[] _amplitudeDataYRight;
        /// <summary>
        /// Z track in pixels from tracking, replaced in PerformStereoCalculations by the final
        /// depth waveform. The _NoFilter track is filled only on the native non-HDR path.
        /// </summary>
        private double[] _amplitudeDataZ;
        private double[] _amplitudeDataZ_NoFilter;
        private double[] _disparityData;
        /// <summary>
        /// Per-frame tracked points in full-image coordinates. They are filled only in
        /// compare-to-reference mode, and an entry stays null for a frame where no point was
        /// tracked.
        /// </summary>
        private PointF[][] _featuresLeft;
        private PointF[][] _featuresRight;
        /// <summary>
        /// True for frames where no feature was tracked in a channel. PerformStereoCalculations
        /// rejects the run when more than 5% of entries are set.
        /// </summary>
        private bool[] _error;
        private Image<Rgb, byte>[] _comparisonROIsLeft;
        private Image<Rgb, byte>[] _comparisonROIsRight;
        /// <summary>
        /// Peak-to-peak range of each channel's X and Y track, computed at the end of DoWork.
        /// </summary>
        private double _pkPkXLeft;
        private double _pkPkYLeft;
        private double _pkPkXRight;
        private double _pkPkYRight;
        private double _pkPkZ;
        /// <summary>
        /// When true, DoWork subtracts each track's mean before adding the feature location.
        /// </summary>
        private bool _adjustDC;
        /// <summary>
        /// When true, DoWork adds the first original feature's coordinates to every sample, so the
        /// tracks hold positions inside the patch rather than shifts.
        /// </summary>
        private bool _addFeatureLoc;
        private const double MILS_PER_FOOT = 12000.0;
        private const double MILS_PER_METER = 39370.1;
        /// <summary>
        /// Scale applied to every pixel-to-mils conversion and to the rescaled depth waveforms.
        /// </summary>
        private const float LEGACY_CORRECTION_FACTOR = 0.93f;
        /// <summary>
        /// Stereo baseline, read by ComputePixelsToDepth.
        /// </summary>
        private double _baseline;
        private QUAVIREX_log _logger;
        private bool _externalAbort;
        /// <summary>
        /// Frame range to process, with both ends included. _numFrames sizes every per-frame array.
        /// </summary>
        private uint _startFrame;
        private uint _endFrame;
        private uint _numFrames;
        /// <summary>
        /// Progress sink and cancellation source for the running DoWork. _cts is null outside
        /// PerformCalculationsAsync.
        /// </summary>
        private IProgress<int> _progress;
        private CancellationTokenSource _cts;
        /// <summary>
        /// The caller's image index and the full-image position of the first matched feature in
        /// each channel, returned by GetFeatureInfo.
        /// </summary>
        private int _featIdx;
        private float _featLocLeftX;
        private float _featLocLeftY;
        private float _featLocRightX;
        private float _featLocRightY;
        private const uint maxFeatures = 16;
        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="logger">Logger.</param>
        public StereoDispCalcs(QUAVIREX_log logger)
        {
            // Only the logger is set here; PerformStereoCalculations fills everything else on each
            // run.
            _logger = logger;
        }
        /// <summary>
        /// Draws a small green plus, 5 pixels across, on each point. Coordinates are rounded, so
        /// (10.6, 4.2) gives a horizontal line from (9,4) to (13,4) and a vertical one from (11,6)
        /// to (11,2).
        /// </summary>
        public static void DrawFeatures(PointF[] featuresArray, Image<Rgb, byte> imageClr)
        {
            for (int i = 0; i < featuresArray.Length; i++)
            {
                Point tl = new Point((int)System.Math.Round(featuresArray[i].X) - 2, (int)System.Math.Round(featuresArray[i].Y));
                Point br = new Point((int)System.Math.Round(featuresArray[i].X) + 2, (int)System.Math.Round(featuresArray[i].Y));
                Point bl = new Point((int)System.Math.Round(featuresArray[i].X), (int)System.Math.Round(featuresArray[i].Y) + 2);
                Point tr = new Point((int)System.Math.Round(featuresArray[i].X), (int)System.Math.Round(featuresArray[i].Y) - 2);
                CvInvoke.Line(imageClr, tl, br, new MCvScalar(0, 255, 0), 1, LineType.EightConnected, 0);
                CvInvoke.Line(imageClr, bl, tr, new MCvScalar(0, 255, 0), 1, LineType.EightConnected, 0);
            }
        }
        /// <summary>
        /// Runs the whole stereo calculation for frames startFrame through endFrame. It expands and
        /// equalizes the two regions, finds matching features and tracks them. It rejects runs with
        /// too many failed frames, then builds Z by one of three paths and converts everything to
        /// mils or depth. Every early exit reports 100% progress so a progress display still
        /// completes. imgIdx is only stored for GetFeatureInfo.
        /// </summary>
        public async Task<StereoDispCalcsResult> PerformStereoCalculations(ImageFileAccess imgFileAccess, int imgIdx, Rectangle roiRectLeft, Bitmap imgLeft, Rectangle roiRectRight, Bitmap imgRight, RecordingProperties recProps, double distance, enDistanceUnits distanceUnit, Action<string> action, IProgress<int> progress, enHighPassFilter highPassFilter, uint startFrame, uint endFrame, bool isHDR, int hdrFilterCount, bool synthesizeData = true, bool skiSlopeReject = true)
        {
            _imageFileAccess = imgFileAccess;
            _featIdx = imgIdx;
            _startFrame = startFrame;
            _endFrame = endFrame;
            // Both ends are included, so frames 100 to 199 give 100 frames.
            _numFrames = _endFrame - _startFrame + 1;
            StereoDispCalcsResult result = new StereoDispCalcsResult();

            _recProps = recProps;
            Result res = Result.SUCCESS;
            // Number of feature pairs requested from GetStereoFeatures.
            int numFeatures = 8;

            #region calculation parameters
            // Optical flow stops after 600 iterations or a change below 1e-6, and uses a 15x15
            // window over 4 pyramid levels.
            int maxIterations = 600;
            double flowEpsilon = 0.000001;
            int searchSize = 15;
            int maxLevels = 4;
            #endregion

            //Initialize ROI sizes
            Point roiPntLeft = roiRectLeft.Location;
            Size roiSizeLeft = roiRectLeft.Size;

            Point roiPntRight = roiRectRight.Location;
            Size roiSizeRight = roiRectRight.Size;

            // Stored for GetROIWithFeatures. The features tracked in this run come from
            // GetStereoFeatures, not FindFeatures.
            enFeatureType featType = enFeatureType.GoodFeaturesHarris;

            // Gray copies of the full frames. ROI is set on them, and each Copy below produces a
            // standalone image of only that rectangle.
            Image<Gray, byte> roiImageGrayLeft = imgLeft.ToImage<Gray, byte>();
            roiImageGrayLeft.ROI = new Rectangle(roiPntLeft, roiSizeLeft);
            Image<Gray, byte> roiImageGrayLeftOriginal = roiImageGrayLeft.Copy();

            Image<Gray, byte> roiImageGrayRight = imgRight.ToImage<Gray, byte>();
            roiImageGrayRight.ROI = new Rectangle(roiPntRight, roiSizeRight);
            Image<Gray, byte> roiImageGrayRightOriginal = roiImageGrayRight.Copy();

            // FEATURE EXTRACTION
            // create larger ROIs to account for movement in roi
            Point newLocLeft, newLocRight;
            Size newSizeLeft, newSizeRight;
            // Grows each region so features can move without leaving it.
            ExpandROI(roiSizeLeft, roiPntLeft, imgLeft.Size, out newSizeLeft, out newLocLeft);

            // Offset of the original rectangle inside the expanded one. It is used later to map
            // feature positions back to full-image coordinates.
            int ogROILeftX = roiPntLeft.X - newLocLeft.X;
            int ogROILeftY = roiPntLeft.Y - newLocLeft.Y;
            ExpandROI(roiSizeRight, roiPntRight, imgRight.Size, out newSizeRight, out newLocRight);

            // Forces both regions to the same size by copying the whole Size of the narrower one,
            // or of the shorter one when widths are equal. Left 130x60 and right 125x70 both
            // become 125x70, so the right height is taken as well. Each region keeps its own
            // location.
            if (newSizeLeft.Width < newSizeRight.Width)
                newSizeRight = newSizeLeft;
            else if (newSizeRight.Width < newSizeLeft.Width)
                newSizeLeft = newSizeRight;
            else if (newSizeLeft != newSizeRight)
            {
                if(newSizeLeft.Height < newSizeRight.Height)
                    newSizeRight = newSizeLeft;
                else
                    newSizeLeft = newSizeRight;

            }

            // These expanded copies are the reference patches that optical flow compares every
            // frame against.
            roiImageGrayLeft.ROI = new Rectangle(newLocLeft, newSizeLeft);
            Image<Gray, byte> roiImageGrayLeftEx = roiImageGrayLeft.Copy();

            roiImageGrayRight.ROI = new Rectangle(newLocRight, newSizeRight);
            Image<Gray, byte> roiImageGrayRightEx = roiImageGrayRight.Copy();

            int ogROIRightX = roiPntRight.X - newLocRight.X;
            int ogROIRightY = roiPntRight.Y - newLocRight.Y;

            // GetStereoFeatures returns points in each expanded patch, in patch coordinates. If it
            // fails, the run ends with ERROR.
            if (!StereoHelperExt.GetStereoFeatures(roiImageGrayLeftEx, roiImageGrayRightEx, (uint)numFeatures, out var featuresLef, out var featuresRigh))
            {
                result.DisplacementCalculationsResult = Result.ERROR;
                progress?.Report(100);
                return result;
            }

            // These are the same arrays, not copies. PerformCalculationsAsync copies them into the
            // _Original fields before tracking.
            var refInputFeaturesArrayLeft = featuresLef;
            var refInputFeaturesArrayRight = featuresRigh;

            //If we want HDR at lower framerates, we will need to use a different feature tracking method

            PointF locLeft = featuresLef[0];
            PointF locRight = featuresRigh[0];
            // Maps the first feature of each channel to full-image coordinates. roiRect.X + loc.X
            // - (roiRect.X - newLoc.X) equals newLoc.X + loc.X, so a rectangle at x=200 expanded
            // to x=190 with a feature at 35 gives 225.
            _featLocLeftX = roiRectLeft.X + locLeft.X - ogROILeftX;
            _featLocLeftY = roiRectLeft.Y + locLeft.Y - ogROILeftY;
            _featLocRightX = roiRectRight.X + locRight.X - ogROIRightX;
            _featLocRightY = roiRectRight.Y + locRight.Y - ogROIRightY;

            // With compareToRef true, each sample is measured directly against the first patch
            // instead of being added to the previous one, and _featuresLeft and _featuresRight get
            // filled.
            bool compareToRef = true;  //False means we track sequentially.
            // Tracks stay in pixels here; the conversions to mils and depth happen after GetData.
            bool convertToMils = false;
            bool adjustDC = false; // This should be false for 2 features,3D!
            // Makes each X sample the tracked position in the patch rather than a shift from zero,
            // so the left-right difference used for Z is a disparity.
            bool addFeatureLoc = true;
            // A distance of -1 means the recording's stored distance and units are used.
            if (distance == -1)
            {
                distance = recProps.Distance;
                distanceUnit = recProps.DistanceUnits;
            }
            // Here FEET_TO_METERS multiplies feet into meters, so the distance given to the run is
            // always in meters.
            double distanceInMeters = (distanceUnit == enDistanceUnits.METERS) ? distance : distance * QUAVIREX_Utils.FEET_TO_METERS;
            // The expanded location and size are passed, so every frame is read with the same
            // rectangle as the reference patch.
            res = await PerformCalculationsAsync(
                _imageFileAccess,
                recProps,
                featType,
                compareToRef,
                convertToMils,
                maxIterations,
                flowEpsilon,
                searchSize,
                maxLevels,
                numFeatures,
                newLocLeft,
                newSizeLeft,
                refInputFeaturesArrayLeft,
                roiImageGrayLeftEx,
                newLocRight,
                newSizeRight,
                refInputFeaturesArrayRight,
                roiImageGrayRightEx,
                distanceInMeters,
                recProps.FocalLength,
                recProps.PixelSize,
                adjustDC,
                addFeatureLoc,
                recProps.StereoBaseline,
                progress).ConfigureAwait(false);

            // Only these three results stop the run here; in those cases the data is not read.
            if (res == Result.CANCELED || res == Result.ABORTED || res == Result.FAILURE)
            {
                result.DisplacementCalculationsResult = res;
                progress?.Report(100);
                return result;
            }

            // Takes back the arrays and peak-to-peak values that DoWork left in the fields.
            GetData(
                out _amplitudeDataXLeft,
                out _amplitudeDataYLeft,
                out _amplitudeDataXRight,
                out _amplitudeDataYRight,
                out _amplitudeDataZ,
                out _disparityData,
                out _pkPkXLeft,
                out _pkPkYLeft,
                out _pkPkXRight,
                out _pkPkYRight,
                out _pkPkZ,
                out _error,
                out _comparisonROIsLeft,
                out _comparisonROIsRight);

            if (_error != null)
            {
                int errCount = 0;
                int imgCount = 0;
                for (imgCount = 0; imgCount < _error.Count(); imgCount++)
                {
                    if (_error[imgCount])
                        errCount++;
                }

                // The run fails when more than 5% of frames had no tracked feature. 11 of 200
                // (0.055) fails, while 10 of 200 (exactly 0.05) passes.
                if (((float)errCount / (float)imgCount) > .05)
                {
                    result.DisplacementCalculationsResult = Result.ERROR;
                    progress?.Report(100);
                    return result;
                }
            }

            // Only the X tracks feed the Z calculation, and l is the frame count.
            int l = _amplitudeDataXLeft.Length;

            var input1 = Array.ConvertAll(_amplitudeDataXLeft, x => (float)x);
            var input2 = Array.ConvertAll(_amplitudeDataXRight, x => (float)x);
            var output1 = new float[l];
            var output2 = new float[l];
            var outputNoFilter1 = new float[l];
            var outputNoFilter2 = new float[l];
            // Length of a one-sided real spectrum, so 1000 samples give 501 bins. All
            // frequency-domain buffers use this length.
            var freqDomainLength = l / 2 + 1;
            var normLeft = new float[freqDomainLength];
            var normRight = new float[freqDomainLength];
            var normCoef = new float[freqDomainLength];
            var spectNorm = new float[freqDomainLength];
            // Extra per-bin output of the native routines, allocated only when skiSlopeReject is
            // set. Otherwise null is passed, and fixed turns it into a null pointer.
            float[] skiSigma = null;
            double df = 0.0;
            List<int> matchIdx = new List<int>();
            List<int> matchIdx2 = new List<int>();
            int[] commonPeaksIdx = null;
            int[] commonPeaksAllowed = null;
            int[] commonPeaksAllowedNoFilter = null;
            float[] commonPeaksFreq = null;
            int numCommonPeaks = 0;
            int[] peaksLeft = null;
            int numLeftPeaks = 0;
            int[] peaksRight = null;
            int numRightPeaks = 0;

            if (skiSlopeReject)
                skiSigma = new float[freqDomainLength];

            // synthesizeData selects the native spectral paths; without it, Z is the plain
            // left-minus-right X difference.
            if (synthesizeData)
            {
                if (!isHDR)
                {
                    MKL_FFT fft = null;
                    //Compute the zero meaned wave form.
                    if (input1 != null && input2 != null)
                    {
                        // fft is used further down to take magnitude spectra of the depth signals.
                        fft = new MKL_FFT(_logger, input1.Length);
                        // Arguments bind by position. The locals normLeft and normRight get the
                        // raw spectra, normCoef and spectNorm get the two normalized outputs, and
                        // skiSigma fills the coefficient slot. The call counts as failed unless
                        // the native length matches l / 2 + 1.
                        if (NormalizeSpectrum(l, (float)recProps.EffectiveFramerate, input1, input2, normLeft, normRight, normCoef, spectNorm, skiSigma, out int n_norm) != 0 || n_norm != freqDomainLength)
                        {
                            result.DisplacementCalculationsResult = Result.ERROR;
                            progress?.Report(100);
                            return result;
                        }
                        // Bin spacing is half the framerate divided by the bin count; at 120 fps
                        // and 1000 frames, 60 / 501 is about 0.1198 Hz. Peak frequencies are
                        // divided by df to get bin indexes.
                        df = _recProps.EffectiveFramerate / 2 / normLeft.Length;
                        // Passed by ref to PeakList, so the second call receives whatever count
                        // the first call left in it.
                        int peaksToFindTwice = 40;
                        float[,] peaks1 = Peaks.PeakList(ref peaksToFindTwice, normCoef, 2, normCoef.Length, (float)df, 0, enWindowType.NONE, Peaks.enSortOrder.ByFrequencyLowToHigh, false, 0f);
                        float[,] peaks2 = Peaks.PeakList(ref peaksToFindTwice, spectNorm, 2, spectNorm.Length, (float)df, 0, enWindowType.NONE, Peaks.enSortOrder.ByFrequencyLowToHigh, false, 0f);

                        // Pairs each left peak with the first right peak within half a bin; at df
                        // 0.12, peaks at 29.95 and 30.00 Hz (0.05 apart) match. A right peak can
                        // be paired with more than one left peak. Left peaks without a partner are
                        // not in the common list.
                        double allowDif = df * .5;
                        for (int i = 0; i < peaks1.GetLength(0); i++)
                        {
                            float freq1 = peaks1[i, 1];
                            for (int j = 0; j < peaks2.GetLength(0); j++)
                            {
                                if (System.Math.Abs(peaks2[j, 1] - freq1) < allowDif)
                                {
                                    matchIdx.Add(i);
                                    matchIdx2.Add(j);
                                    break;
                                }
                            }
                        }

                        numCommonPeaks = matchIdx.Count;
                        commonPeaksIdx = new int[numCommonPeaks];
                        commonPeaksFreq = new float[numCommonPeaks];
                        commonPeaksAllowed = new int[numCommonPeaks];
                        // Separate allow arrays, so each of the two native passes gets its own
                        // zero-initialized buffer.
                        commonPeaksAllowedNoFilter = new int[numCommonPeaks];

                        for (int i = 0; i < commonPeaksIdx.Length; i++)
                        {
                            // The common bin index comes from the left frequency, so 30.0 / 0.1198
                            // rounds to 250. The stored frequency is the average of the left and
                            // right peaks.
                            commonPeaksIdx[i] = (int)System.Math.Round(peaks1[matchIdx[i], 1] / df);
                            commonPeaksFreq[i] = (peaks1[matchIdx[i], 1] + peaks2[matchIdx2[i], 1]) / 2;
                        }
                        // Every peak of each channel is also passed as a bin index, matched or
                        // not.
                        numLeftPeaks = peaks1.GetLength(0);
                        peaksLeft = new int[numLeftPeaks];
                        for (int i = 0; i < peaksLeft.Length; i++)
                        {
                            peaksLeft[i] = (int)System.Math.Round(peaks1[i, 1] / df);
                        }
                        numRightPeaks = peaks2.GetLength(0);
                        peaksRight = new int[numRightPeaks];
                        for (int i = 0; i < peaksRight.Length; i++)
                        {
                            peaksRight[i] = (int)System.Math.Round(peaks2[i, 1] / df);
                        }
                    }

                    float freqA = 0, freqB = 0;
                    // The first pass, with the noise filter, writes output1 and output2.
                    bool applyNoiseFilter = true;
                    // Maps to ComputeDisplacementZ with output1 as pOut and output2 as pNoiseOut.
                    // normCoef and spectNorm go in as the normalized spectra, and skiSigma as the
                    // coefficients.
                    if (UnsafeComputeDisplacementZ(l, (float)recProps.EffectiveFramerate, input1, input2, output1, output2, freqDomainLength, commonPeaksIdx, commonPeaksAllowed, commonPeaksFreq, numCommonPeaks, applyNoiseFilter, peaksLeft, numLeftPeaks, peaksRight, numRightPeaks, normCoef, spectNorm, skiSigma, out freqA, out freqB) != 0)
                    {
                        result.DisplacementCalculationsResult = Result.ERROR;
                        progress?.Report(100);
                        return result;
                    }
                    // The second pass, without the filter, writes outputNoFilter1 and
                    // outputNoFilter2. It also overwrites freqA and freqB, so the sigma values
                    // used below come from this pass.
                    applyNoiseFilter = false;
                    if (UnsafeComputeDisplacementZ(l, (float)recProps.EffectiveFramerate, input1, input2, outputNoFilter1, outputNoFilter2, freqDomainLength, commonPeaksIdx, commonPeaksAllowedNoFilter, commonPeaksFreq, numCommonPeaks, applyNoiseFilter, peaksLeft, numLeftPeaks, peaksRight, numRightPeaks, normCoef, spectNorm, skiSigma, out freqA, out freqB) != 0)
                    {
                        result.DisplacementCalculationsResult = Result.ERROR;
                        progress?.Report(100);
                        return result;
                    }

                    // The first output of each pass becomes the Z track in pixels.
                    _amplitudeDataZ = Array.ConvertAll(output1, x => (double)x);
                    _amplitudeDataZ_NoFilter = Array.ConvertAll(outputNoFilter1, x => (double)x);

                    // X and Y waveforms become mils with the mean removed, as done in
                    // ComputePixelsToMilsFloat.
                    result.WaveformXLeft = ComputePixelsToMilsFloat(_amplitudeDataXLeft);
                    result.WaveformYLeft = ComputePixelsToMilsFloat(_amplitudeDataYLeft);
                    result.WaveformXRight = ComputePixelsToMilsFloat(_amplitudeDataXRight);
                    result.WaveformYRight = ComputePixelsToMilsFloat(_amplitudeDataYRight);
                    // Removing ROI offset so Z distance is calculated properly
                    double[] tempOffsetZ = AddPixelOffset(_amplitudeDataZ, newLocLeft.X - newLocRight.X);
                    // Tracks are in patch coordinates, so adding the difference of the patch
                    // origins gives full-image disparity; a left patch at x=400 and a right one at
                    // x=250 add 150 pixels. ComputePixelsToDepth turns this into zero-mean depth
                    // and also returns the mean depth divided by MILS_PER_METER.
                    double[] zArrayWithMean = ComputePixelsToDepth(tempOffsetZ, out double dFactorZ);
                    double[] tempOffsetZ_NoFilter = AddPixelOffset(_amplitudeDataZ_NoFilter, newLocLeft.X - newLocRight.X);
                    double[] zArrayWithMean_NoFilter = ComputePixelsToDepth(tempOffsetZ_NoFilter, out double dFactorZ_NoFilter);

                    // The smaller of the two sigma values, in mils, times sigLimit sets the
                    // minimum magnitude allowed for the main peak below.
                    float sigLimit = 4.0f;
                    float sigLeft = ComputePixelToMilsFloat(freqA);
                    float sigRight = ComputePixelToMilsFloat(freqB);
                    sigLeft = System.Math.Min(sigLeft, sigRight);

                    // Use samples between 1/2fs and fs to calculate the apparent noise level...wow
                    var input = Array.ConvertAll(zArrayWithMean, x => (float)x);
                    // The FFT of the filtered depth signal finds its largest peak. Peaks are
                    // sorted low to high by magnitude, so the code relies on the last entry being
                    // the one it treats as the main peak.
                    var output = fft.Execute(input, enWindowType.NONE);
                    // Keeps the first half of the FFT output, of length input.Length / 2.
                    output = TrimSpectrum(output, input.Length);
                    int peaksToFind = 40;
                    var peaks = Peaks.PeakList(ref peaksToFind, output, 2, output.Length, (float)df, 0, enWindowType.NONE, Peaks.enSortOrder.ByMagnitudeLowToHigh, false, 6f);
                    int floorLen = 0;
                    int mainPeakLoc = 0;
                    float mainPeakMag = sigLimit * sigLeft; // Primary peak must be greater than main-spread noise, this is not the HDR component
                    if (peaks != null)
                    {
                        // The main peak's bin is the floor of its frequency divided by df. If
                        // PeakList returns null, the location stays 0 and the magnitude stays at
                        // sigLimit * sigLeft.
                        mainPeakLoc = (int)System.Math.Floor(peaks[peaks.GetLength(0) - 1, 1] / (float)df);
                        mainPeakMag = System.Math.Max(peaks[peaks.GetLength(0) - 1, 0], sigLimit * sigLeft);
                    }

                    // Removing ROI offset so Z distance is calculated properly
                    var offsetXLeft = AddPixelOffset(output2, newLocLeft.X - newLocRight.X);
                    // amplitudeDataZLeft holds output2 from the filtered pass and
                    // amplitudeDataZRight holds outputNoFilter2 from the unfiltered pass, each
                    // offset and converted to depth.
                    var amplitudeDataZLeft = ComputePixelsToDepth(offsetXLeft, out var dFactorZLeft);
                    var offsetXRight = AddPixelOffset(outputNoFilter2, newLocLeft.X - newLocRight.X);
                    var amplitudeDataZRight = ComputePixelsToDepth(offsetXRight, out var dFactorZRight);

                    // Magnitude spectrum of the filtered pass's second output, trimmed to half
                    // length, used to measure its noise floor.
                    input = Array.ConvertAll(amplitudeDataZLeft, x => (float)x);
                    output = fft.Execute(input, enWindowType.NONE);
                    output = TrimSpectrum(output, input.Length);

                    // Mean magnitude over the upper half of the trimmed spectrum; with 500 bins,
                    // that is bins 250 to 499.
                    float floor = 0.0f;
                    floorLen = 0;
                    for (int i = output.Length / 2; i < output.Length; i++)
                    {
                        floor += output[i];
                        floorLen++;
                    }
                    floor /= floorLen;

                    // Mean magnitude over the lower half, which is bins 0 to 249 in the same
                    // example.
                    float floorLower = 0.0f;
                    floorLen = 0;
                    for (int i = 0; i < output.Length / 2; i++)
                    {
                        floorLower += output[i];
                        floorLen++;
                    }
                    floorLower /= floorLen;

                    // The floor compared with the main peak comes from the half where the main
                    // peak's bin lies. With mainPeakMag 2.0 and a lower floor of 0.8, gain is 2.0
                    // / (4 * 0.8) = 0.625. With mainPeakMag 8.0 it would be 2.5, and lim caps it
                    // to 1.
                    float gain;
                    if (mainPeakLoc < output.Length / 2)
                        gain = mainPeakMag / (sigLimit * floorLower);
                    else
                        gain = mainPeakMag / (sigLimit * floor);

                    // Apply gain, limited to unity
                    float lim = gain < 1.0f ? gain : 1.0f;
                    // Each final Z sample is the zero-mean depth plus the capped gain times the
                    // second component. The unfiltered track gets the same lim.
                    for (int i = 0; i < zArrayWithMean.Length; i++)
                    {
                        _amplitudeDataZ[i] = zArrayWithMean[i] + lim * amplitudeDataZLeft[i];
                    }

                    for (int i = 0; i < zArrayWithMean_NoFilter.Length; i++)
                    {
                        _amplitudeDataZ_NoFilter[i] = zArrayWithMean_NoFilter[i] + lim * amplitudeDataZRight[i];
                    }

                    result.Error = _error;

                    // The high-pass filter is applied to left X and Y and to both Z tracks; right
                    // X and Y stay unfiltered.
                    if (highPassFilter != enHighPassFilter.NONE)
                    {
                        result.WaveformXLeft = WaveformHelper.HighPassFilter(highPassFilter, result.WaveformXLeft);
                        result.WaveformYLeft = WaveformHelper.HighPassFilter(highPassFilter, result.WaveformYLeft);
                        _amplitudeDataZ = WaveformHelper.HighPassFilter(highPassFilter, _amplitudeDataZ);
                        _amplitudeDataZ_NoFilter = WaveformHelper.HighPassFilter(highPassFilter, _amplitudeDataZ_NoFilter);
                    }

                    result.WaveformZ = Array.ConvertAll(_amplitudeDataZ, x => (float)x);
                    // Releases the FFT object, which is created only when both inputs exist.
                    fft?.Cleanup();
                } // not HDR
                else // HDR
                {
                    // On the HDR path, spectra, peaks and Z use a fixed 120 Hz sample rate instead
                    // of the recording framerate, and no gain step follows.
                    result.WaveformXLeft = ComputePixelsToMilsFloat(_amplitudeDataXLeft);
                    result.WaveformYLeft = ComputePixelsToMilsFloat(_amplitudeDataYLeft);
                    result.WaveformXRight = ComputePixelsToMilsFloat(_amplitudeDataXRight);
                    result.WaveformYRight = ComputePixelsToMilsFloat(_amplitudeDataYRight);

                    if (input1 != null && input2 != null)
                    {
                        float sampleRate = 120.0f; // Nyquist is 60Hz, which is the lowest frequency we can detect
                        int N_norm;
                        // Only the arrays in the spectrum slots, the locals normLeft and
                        // normRight, reach the native call. normCoef and spectNorm are pinned by
                        // the wrapper but not passed on.
                        if (UnsafeCalculateSpectrum(l, input1, input2, normLeft, normRight, normCoef, spectNorm, out N_norm) != 0 || N_norm != freqDomainLength)
                        {
                            result.DisplacementCalculationsResult = Result.ERROR;
                            progress?.Report(100);
                            return result;
                        }

                        // With the fixed 120 Hz rate and 1000 frames, df is 60 / 501, about 0.1198
                        // Hz, whatever the real framerate is.
                        df = sampleRate / 2 / normLeft.Length;
                        // Each channel must yield exactly hdrFilterCount peaks. The request is
                        // passed by ref, and the count is checked below.
                        int peaksRequested = hdrFilterCount;
                        float[,] peaks1 = Peaks.PeakList(ref peaksRequested, normLeft, 2, normLeft.Length, (float)df, 0, enWindowType.NONE, Peaks.enSortOrder.ByFrequencyLowToHigh, false, 0f);
                        float[,] peaks2 = Peaks.PeakList(ref peaksRequested, normRight, 2, normRight.Length, (float)df, 0, enWindowType.NONE, Peaks.enSortOrder.ByFrequencyLowToHigh, false, 0f);

                        //Index into peaks1 and peaks2.
                        peaksLeft = new int[peaks1.GetLength(0)];
                        for (int i = 0; i < peaksLeft.Length; i++)
                        {
                            peaksLeft[i] = (int)System.Math.Round(peaks1[i, 1] / df);
                        }
                        numRightPeaks = peaks2.GetLength(0);
                        peaksRight = new int[numRightPeaks];
                        for (int i = 0; i < peaksRight.Length; i++)
                        {
                            peaksRight[i] = (int)System.Math.Round(peaks2[i, 1] / df);
                        }

                        // If either channel returns a different number of peaks, the HDR run ends
                        // with ERROR.
                        if (peaksLeft.Length != hdrFilterCount || numRightPeaks != hdrFilterCount)
                        {
                            result.DisplacementCalculationsResult = Result.ERROR;
                            progress?.Report(100);
                            return result;
                        }

                        // Writes the HDR Z track into output1, using the per-channel peak bins
                        // found above.
                        if (UnsafeComputeHdrDisplacementZ(l, freqDomainLength, sampleRate, output1, hdrFilterCount, input1, input2, normLeft, normRight, peaksLeft, peaksRight) != 0)
                        {
                            result.DisplacementCalculationsResult = Result.ERROR;
                            progress?.Report(100);
                            return result;
                        }

                        _amplitudeDataZ = Array.ConvertAll(output1, x => (double)x);

                        // Removing ROI offset so Z distance is calculated properly
                        double[] tempOffsetZ = AddPixelOffset(_amplitudeDataZ, newLocLeft.X - newLocRight.X);
                        // Same offset and depth conversion as the normal path, with no gain-scaled
                        // component added.
                        _amplitudeDataZ = ComputePixelsToDepth(tempOffsetZ, out double dFactorZ);

                        result.Error = _error;

                        if (highPassFilter != enHighPassFilter.NONE)
                        {
                            result.WaveformXLeft = WaveformHelper.HighPassFilter(highPassFilter, result.WaveformXLeft);
                            result.WaveformYLeft = WaveformHelper.HighPassFilter(highPassFilter, result.WaveformYLeft);
                            _amplitudeDataZ = WaveformHelper.HighPassFilter(highPassFilter, _amplitudeDataZ);
                        }

                        result.WaveformZ = Array.ConvertAll(_amplitudeDataZ, x => (float)x);
                    } // input data not null

                } // HDR

            } // synthesizeData
            else
            {
                // Without native processing, Z is built directly from the X tracks.
                result.WaveformXLeft = ComputePixelsToMilsFloat(_amplitudeDataXLeft);
                result.WaveformYLeft = ComputePixelsToMilsFloat(_amplitudeDataYLeft);
                result.WaveformXRight = ComputePixelsToMilsFloat(_amplitudeDataXRight);
                result.WaveformYRight = ComputePixelsToMilsFloat(_amplitudeDataYRight);

                // Per-frame disparity in patch coordinates, before the origin offset is added.
                for (int i = 0; i < _amplitudeDataXLeft.Length; i++)
                {
                    _amplitudeDataZ[i] = (_amplitudeDataXLeft[i] - _amplitudeDataXRight[i]);
                }

                // Removing ROI offset so Z distance is calculated properly
                double[] tempOffsetZ = AddPixelOffset(_amplitudeDataZ, newLocLeft.X - newLocRight.X);
                _amplitudeDataZ = ComputePixelsToDepth(tempOffsetZ, out double dFactorZ);

                // Using the calculated distance from the convert to depth to acurately scale the Z returns.
                double scaleValue = _distance / dFactorZ;
                // dFactorZ is the mean depth divided by MILS_PER_METER, and dividing the known
                // distance by it gives the rescale factor. A distance of 2.0 and a dFactorZ of 2.5
                // scale the signal by 0.8 * 0.93 = 0.744.
                _amplitudeDataZ = ScaleSignal(_amplitudeDataZ, scaleValue * LEGACY_CORRECTION_FACTOR);

                result.Error = _error;

                if (highPassFilter != enHighPassFilter.NONE)
                {
                    result.WaveformXLeft = WaveformHelper.HighPassFilter(highPassFilter, result.WaveformXLeft);
                    result.WaveformYLeft = WaveformHelper.HighPassFilter(highPassFilter, result.WaveformYLeft);
                    _amplitudeDataZ = WaveformHelper.HighPassFilter(highPassFilter, _amplitudeDataZ);
                }

                result.WaveformZ = Array.ConvertAll(_amplitudeDataZ, x => (float)x);
            }
            progress?.Report(100);
            return result;
        } // PerformStereoCalculations ()

        /// <summary>
        /// Returns the fields as they are: the feature index, the first feature's full-image
        /// position in each channel, and the per-frame tracked points. Those arrays can be null, or
        /// hold null entries where nothing was stored.
        /// </summary>
        public void GetFeatureInfo(out int featIdx, out float featLeftX, out float featLeftY, out float featRightX, out float featRightY, out PointF[][] featuresLeft, out PointF[][] featuresRight)
        {
            featIdx = _featIdx;
            featLeftX = _featLocLeftX;
            featLeftY = _featLocLeftY;
            featRightX = _featLocRightX;
            featRightY = _featLocRightY;
            featuresLeft = _featuresLeft;
            featuresRight = _featuresRight;
        }

        /// <summary>
        /// Keeps the first wfLength / 2 entries of spec, so 1000 or 1001 samples both give 500.
        /// spec must have at least that many entries, or Array.Copy throws.
        /// </summary>
        public static float[] TrimSpectrum(float[] spec, int wfLength)
        {
            int tempLength = wfLength / 2;
            float[] result = new float[tempLength];
            Array.Copy(spec, result, tempLength);
            return result;
        }

        /// <summary>
        /// Hands out references to the field arrays, not copies, so changing an array changes the
        /// instance state.
        /// </summary>
        public void GetData(out double[] amplitudeDataXLeft,
                            out double[] amplitudeDataYLeft,
                            out double[] amplitudeDataXRight,
                            out double[] amplitudeDataYRight,
                            out double[] amplitudeDataZ,
                            out double[] disparityData,
                            out double pkPkXLeft,
                            out double pkPkYLeft,
                            out double pkPkXRight,
                            out double pkPkYRight,
                            out double pkPkZ,
                            out bool[] error,
                            out Image<Rgb, byte>[] comparisonROIsLeft,
                            out Image<Rgb, byte>[] comparisonROIsRight)
        {
            amplitudeDataXLeft = _amplitudeDataXLeft;
            amplitudeDataYLeft = _amplitudeDataYLeft;
            amplitudeDataXRight = _amplitudeDataXRight;
            amplitudeDataYRight = _amplitudeDataYRight;
            amplitudeDataZ = _amplitudeDataZ;
            disparityData = _disparityData;
            pkPkXLeft = _pkPkXLeft;
            pkPkYLeft = _pkPkYLeft;
            pkPkXRight = _pkPkXRight;
            pkPkYRight = _pkPkYRight;
            pkPkZ = _pkPkZ;
            error = _error;
            comparisonROIsLeft = _comparisonROIsLeft;
            comparisonROIsRight = _comparisonROIsRight;
        }
        /// <summary>
        /// _cts exists only while PerformCalculationsAsync is running, so a call at any other time
        /// does nothing.
        /// </summary>
        public void Cancel()
        {
            _cts?.Cancel();
        }

        /// <summary>
        /// Detects points in a gray patch by one of these methods: Shi-Tomasi corners, the single
        /// strongest Harris corner, all strong Harris corners, or the centers of long horizontal or
        /// vertical edges. When nothing usable is found, it returns null and sends a message to
        /// action if one is given.
        /// </summary>
        public static PointF[] FindFeatures(Action<string> action, enFeatureType featType, Image<Gray, byte> imageForFeaturesGray, int numFeatures)
        {
            PointF[] retVal = null;

            if (featType == enFeatureType.GoodFeaturesShiTomasi)
            {
                // Asks for up to numFeatures corners with quality level 0.01, minimum distance 1
                // and block size 3, without the Harris measure.
                using (GFTTDetector detector = new GFTTDetector(numFeatures, 0.01, 1.0, 3, false, 0.04))
                {
                    MKeyPoint[] keyPoints = null;
                    try
                    {
                        keyPoints = detector.Detect(imageForFeaturesGray);
                    }
                    catch (Exception e)
                    {
                        string s = e.ToString();
                    }
                    retVal = new PointF[keyPoints.Length];
                    for (int i = 0; i < keyPoints.Length; i++)
                    {
                        retVal[i] = keyPoints[i].Point;
                    }
                }
            } // GoodFeaturesShiTomasi
            else if (featType == enFeatureType.GoodFeaturesHarris || featType == enFeatureType.AllFeaturesHarris)
            {
                // Harris response over a 5x5 block with a 3x3 Sobel aperture and k = 0.04, stored
                // as 32-bit floats.
                Mat imageMat = new Mat(imageForFeaturesGray.Size, DepthType.Cv32F, 1);
                CvInvoke.CornerHarris(imageForFeaturesGray, imageMat, 5, 3, 0.04);

                Image<Gray, float> normImage = imageMat.ToImage<Gray, float>(false);
                double minVal = 0.0;
                double maxVal = 0.0;
                Point minLoc = new Point(0, 0);
                Point maxLoc = new Point(0, 0);

                // maxLoc is the strongest response. GoodFeaturesHarris returns only that point,
                // whatever numFeatures is.
                CvInvoke.MinMaxLoc(imageMat, ref minVal, ref maxVal, ref minLoc, ref maxLoc);

                Image<Gray, byte> corners = normImage.Convert<Gray, byte>();
                List<PointF> tmpArray = new List<PointF>();

                if (featType == enFeatureType.GoodFeaturesHarris)
                {
                    tmpArray.Add(new PointF((float)maxLoc.X, (float)maxLoc.Y));
                }
                else
                {
                    // Find the location of all of the corners.
                    byte maxValue = (byte)(corners.Data[maxLoc.Y, maxLoc.X, 0]*0.9); // Find all of the corners that are above 90% of the max.
                    // Keeps every pixel whose 8-bit response is above 90% of the 8-bit value at
                    // the maximum.
                    for (int y = 0; y < corners.Rows; ++y)
                    {
                        for (int x = 0; x < corners.Cols; ++x)
                        {
                            if (corners.Data[y, x, 0] > maxValue)
                            {
                                tmpArray.Add(new PointF((float)x, (float)y));
                            }
                        }
                    }
                }

                // Too many candidates count as no distinct corner; in a 100x60 patch, 300 or more
                // points count as failure.
                if (tmpArray.Count < corners.Rows * corners.Cols / 20) // One twentieth of the pixels...
                { 
                    retVal = new PointF[tmpArray.Count];
                    for (int i = 0; i < retVal.Length; i++)
                    {
                        retVal[i] = new PointF(tmpArray[i].X, tmpArray[i].Y);
                    }
                }
                else
                {
                    if (action != null)
                    {
                        action("No corners detected.");
                    }
                    return null;
                }
            } // Harris
            else if (featType == enFeatureType.HorizontalEdgeCenter)
            {
                // Inverts the patch and applies an adaptive mean threshold with a 15x15 block and
                // offset -2. It then erodes and dilates twice with a horizontal bar one fifth of
                // the width, so only horizontal runs at least that long survive.
                Image<Gray, byte> neg = new Image<Gray, byte>(new Size(imageForFeaturesGray.Width, imageForFeaturesGray.Height));
                CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, neg, 255, AdaptiveThresholdType.MeanC, Emgu.CV.CvEnum.ThresholdType.Binary, 15, -2);
                Image<Gray, byte> horizontalStructure = neg.Clone();
                int horizontalsize = horizontalStructure.Cols / 5;
                Mat horizontalStructureMat = CvInvoke.GetStructuringElement(ElementShape.Rectangle, new Size(horizontalsize, 1), new Point(-1, -1));
                CvInvoke.Erode(horizontalStructure, horizontalStructure, horizontalStructureMat, new Point(-1, -1), 2, Emgu.CV.CvEnum.BorderType.Constant, new MCvScalar(0));
                CvInvoke.Dilate(horizontalStructure, horizontalStructure, horizontalStructureMat, new Point(-1, -1), 2, Emgu.CV.CvEnum.BorderType.Constant, new MCvScalar(0));
                Image<Gray, byte> horizontalStructureBlur = horizontalStructure.Clone();
                // The blur smooths the mask, and only pixels still at exactly 255 count as edge.
                CvInvoke.Blur(horizontalStructureBlur, horizontalStructureBlur, new Size(2, 2), new Point(-1, -1), Emgu.CV.CvEnum.BorderType.Reflect101);
                List<PointF> tmpArray = new List<PointF>();
                int startLine;
                int endLine;
                // In each column, each vertical run of 255 pixels gives one point at its center; a
                // run from row 10 to 15 gives row 10 + 5 / 2 = 12. A run still open at the last
                // row is not recorded.
                for (int x = 0; x < horizontalStructureBlur.Cols; ++x)
                {
                    bool start = false;
                    startLine = 0;
                    endLine = 0;
                    for (int y = 0; y < horizontalStructureBlur.Rows; ++y)
                    {
                        if (horizontalStructureBlur.Data[y, x, 0] == 255)
                        {
                            if (!start)
                            {
                                start = true;
                                startLine = y;
                            }
                        }
                        else if (start)
                        {
                            endLine = y - 1;
                            if (startLine == endLine)
                            {
                                tmpArray.Add(new PointF((float)x, (float)y));
                            }
                            else
                            {
                                int center = startLine + ((endLine - startLine) / 2);
                                tmpArray.Add(new PointF((float)x, (float)center));
                            }

                            start = false;
                        }
                    }
                }
                // No runs anywhere means no horizontal edge was found.
                if (tmpArray.Count == 0)
                {
                    if (action != null)
                    {
                        action("No horizontal edges detected.");
                    }
                    return null;
                }
                retVal = new PointF[tmpArray.Count];
                for (int i = 0; i < tmpArray.Count; i++)
                {
                    retVal[i] = tmpArray[i];
                }

            } // HorizontalEdgeCenter
            else
            {
                // Every other feature type uses the vertical variant: a vertical bar one fifth of
                // the height, scanned row by row, with run centers taken along x.
                Image<Gray, byte> neg = new Image<Gray, byte>(new Size(imageForFeaturesGray.Width, imageForFeaturesGray.Height));
                CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, neg, 255, AdaptiveThresholdType.MeanC, Emgu.CV.CvEnum.ThresholdType.Binary, 15, -2);
                Image<Gray, byte> verticalStructure = neg.Clone();
                int verticalsize = verticalStructure.Rows / 5;
                Mat verticalStructureMat = CvInvoke.GetStructuringElement(ElementShape.Rectangle, new Size(1, verticalsize), new Point(-1, -1));
                CvInvoke.Erode(verticalStructure, verticalStructure, verticalStructureMat, new Point(-1, -1), 2, Emgu.CV.CvEnum.BorderType.Constant, new MCvScalar(0));
                CvInvoke.Dilate(verticalStructure, verticalStructure, verticalStructureMat, new Point(-1, -1), 2, Emgu.CV.CvEnum.BorderType.Constant, new MCvScalar(0));
                Image<Gray, byte> verticalStructureBlur = verticalStructure.Clone();
                CvInvoke.Blur(verticalStructureBlur, verticalStructureBlur, new Size(2, 2), new Point(-1, -1), Emgu.CV.CvEnum.BorderType.Reflect101);
                List<PointF> tmpArray = new List<PointF>();
                int startLine;
                int endLine;
                for (int y = 0; y < verticalStructureBlur.Rows; ++y)
                {
                    bool start = false;
                    startLine = 0;
                    endLine = 0;
                    for (int x = 0; x < verticalStructureBlur.Cols; ++x)
                    {
                        if (verticalStructureBlur.Data[y, x, 0] == 255)
                        {
                            if (!start)
                            {
                                start = true;
                                startLine = x;
                            }
                        }
                        else if (start)
                        {
                            endLine = x - 1;
                            if (startLine == endLine)
                            {
                                tmpArray.Add(new PointF((float)x, (float)y));
                            }
                            else
                            {
                                int center = startLine + ((endLine - startLine) / 2);
                                tmpArray.Add(new PointF((float)center, (float)y));
                            }

                            start = false;
                        }
                    }
                }
                if (tmpArray.Count == 0)
                {
                    if (action != null)
                    {
                        action("No vertical edges detected.");
                    }
                    return null;
                }
                retVal = new PointF[tmpArray.Count];
                for (int i = 0; i < tmpArray.Count; i++)
                {
                    retVal[i] = tmpArray[i];
                }
            }

            return retVal;
        }

        /// <summary>
        /// Redraws features on the frame before idx, cropped to the left region. It does so only in
        /// sequential mode and for idx above 0; otherwise bmpSource stays null, as it does after
        /// PerformStereoCalculations, which tracks against the reference.
        /// </summary>
        public void GetROIWithFeatures(uint idx, out Bitmap bmpSource)
        {
            bmpSource = null;
            // Only grab previous to display features in compareToSequential mode
            if (false == _compareToRef && idx > 0)
            {
                Bitmap tmpBmp;

                // Reads the whole previous frame and crops it with the stored left region, then
                // detects with the stored feature type and count.
                _imageFileAccess.ReadImage(idx - 1, _recProps, true, out DateTime dtChanDummy, out tmpBmp, false);
                Image<Gray, byte> roiImageGrayFrameInX = tmpBmp.ToImage<Gray, byte>();
                roiImageGrayFrameInX.ROI = new Rectangle(_roiPntLeft, _roiSizeLeft);
                Image<Gray, byte> roiImageGrayCopy = roiImageGrayFrameInX.Copy();

                PointF[] features = FindFeatures(null, _featType, roiImageGrayCopy, _numFeatures);

                Image<Rgb, byte> roiImageColor = roiImageGrayCopy.Convert<Rgb, byte>();
                DrawFeatures(features, roiImageColor);

                bmpSource = new Bitmap(roiImageColor.AsBitmap());
            }
        }

        /// <summary>
        /// Pads a region by 12.5% of its size on each side, limits the padding to 2% of the image
        /// size, and clips at the image edges.
        /// </summary>
        public static void ExpandROI(Size roiSize, Point roiLoc, Size maxSize, out Size newRoiSize, out Point newRoiLoc)
        {
            // For a 200x100 region at (50,30) in a 1280x1024 image, width padding is Round(25) =
            // 25, below the 25.6 limit, so x becomes 25 and width 250. Height padding is
            // Round(12.5), which rounds to even and gives 12, so y becomes 18 and height 124.
            int wPadding = (int)System.Math.Round((roiSize.Width * _increasePercent) / 2);

            //see if the padding goes outside the threshold
            if (wPadding > maxSize.Width * _thresholdPercent)
                wPadding = (int)(maxSize.Width * _thresholdPercent);

            int newx, neww;
            // x is clamped at 0, and the width is still padded on both sides in that case.
            if (roiLoc.X - wPadding > 0)
                newx = roiLoc.X - wPadding;
            else
                newx = 0;

            // When the padding would run past the edge, the width is clipped to the image edge
            // measured from the shifted x.
            if (roiLoc.X + roiSize.Width + wPadding * 2 < maxSize.Width)
                neww = roiSize.Width + wPadding * 2;
            else
                neww = maxSize.Width - newx;

            int hPadding = (int)System.Math.Round((roiSize.Height * _increasePercent) / 2);

            //see if the padding goes outside the threshold
            if (hPadding > maxSize.Height * _thresholdPercent)
                hPadding = (int)(maxSize.Height * _thresholdPercent);

            int newy, newh;
            if (roiLoc.Y - hPadding > 0)
                newy = roiLoc.Y - hPadding;
            else
                newy = 0;

            if (roiLoc.Y + roiSize.Height + hPadding * 2 < maxSize.Height)
                newh = roiSize.Height + hPadding * 2;
            else
                newh = maxSize.Height - roiLoc.Y;

            newRoiSize = new Size(neww, newh);
            newRoiLoc = new Point(newx, newy);
        }
        /// <summary>
        /// Returns a new array with the offset added and leaves input unchanged.
        /// </summary>
        public double[] AddPixelOffset(double[] input, double offset)
        {
            double[] result = new double[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                result[i] = input[i] + offset;
            }

            return result;
        }
        /// <summary>
        /// Float overload; values are widened to double before the offset is added.
        /// </summary>
        public double[] AddPixelOffset(float[] input, double offset)
        {
            double[] result = new double[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                result[i] = input[i] + offset;
            }

            return result;
        }
        /// <summary>
        /// Converts input pixel displacement (in x or y) into mils
        /// </summary>
        /// <param name="input">Pixel displacement in x or y.</param>
        /// <returns>Float array of waveform in Mils.</returns>
        public float[] ComputePixelsToMilsFloat(double[] input)
        {
            if (input == null)
                return null;

            float[] result = new float[input.Length];
            double dFocalLength = _focalLength;
            double dPixelSize = _pixelSize / 1000.0;
            double dDistance = _distance;
            // Mils per pixel = MILS_PER_FOOT / FEET_TO_METERS * 0.93 * distance * (pixel size /
            // 1000) / focal length. Since FEET_TO_METERS turns feet into meters, the first ratio
            // is mils per meter. With distance 2, pixel size 5 and focal length 25, the factor is
            // 0.000372 times mils per meter.
            double dMilsPerPixel = (MILS_PER_FOOT / QUAVIREX_Utils.FEET_TO_METERS * LEGACY_CORRECTION_FACTOR * dDistance * dPixelSize) / dFocalLength;

            for (int i = 0; i < input.Length; i++)
            {
                result[i] = (float)(dMilsPerPixel * input[i]);
            }

            // The mean is removed after scaling, so the returned waveform is centered on zero.
            result = RemoveMean(result);

            return result;
        }
        /// <summary>
        /// Uses the same factor as ComputePixelsToMilsFloat on a single value, without removing a
        /// mean. It puts the native sigma values into mils.
        /// </summary>
        public float ComputePixelToMilsFloat(double input)
        {
            double dFocalLength = _focalLength;
            double dPixelSize = _pixelSize / 1000.0;
            double dDistance = _distance;
            double dMilsPerPixel = (MILS_PER_FOOT / QUAVIREX_Utils.FEET_TO_METERS * LEGACY_CORRECTION_FACTOR * dDistance * dPixelSize) / dFocalLength;
            return (float)(dMilsPerPixel * input);
        }

        /// <summary>
        /// Copies the run settings into fields and allocates one slot per frame in every result
        /// array. It then runs DoWork on a thread-pool task and waits for it. The result is
        /// CANCELED if cancellation was requested, FAILURE on any exception, and SUCCESS otherwise;
        /// _cts is disposed and cleared in every case.
        /// </summary>
        private async Task<Result> PerformCalculationsAsync(
            ImageFileAccess imageFileAccess,
            RecordingProperties recProps,
            enFeatureType featType,
            bool compareToRef,
            bool convertToMils,
            int maxIterations,
            double flowEpsilon,
            int searchSize,
            int maxLevels,
            int numFeatures,
            Point roiPntLeft,
            Size roiSizeLeft,
            PointF[] refInputFeaturesArrayLeft,
            Image<Gray, byte> roiImageLeft,
            Point roiPntRight,
            Size roiSizeRight,
            PointF[] refInputFeaturesArrayRight,
            Image<Gray, byte> roiImageRight,
            double distance,
            double focalLength,
            double pixelSize,
            bool adjustDC,
            bool addFeatureLoc,
            double baseline,
            IProgress<int> progress)
        {
            bool bRetVal = true;

            try
            {
                _baseline = baseline;

                _imageFileAccess = imageFileAccess;
                _recProps = recProps;

                _featType = featType;
                _compareToRef = compareToRef;
                _convertToMils = convertToMils;
                _maxIterations = maxIterations;
                _flowEpsilon = flowEpsilon;
                _searchSize = searchSize;
                _maxLevels = maxLevels;
                _numFeatures = numFeatures;

                _roiPntLeft = roiPntLeft;
                _roiSizeLeft = roiSizeLeft;
                _roiPntRight = roiPntRight;
                _roiSizeRight = roiSizeRight;

                _externalAbort = false;

                _refInputFeaturesArrayLeft = refInputFeaturesArrayLeft;
                _refInputFeaturesArrayRight = refInputFeaturesArrayRight;

                // PointF is a struct, so these loops make independent copies. Sequential tracking
                // rewrites the working arrays while the originals keep the first detection.
                _refInputFeaturesArrayLeft_Original = new PointF[_refInputFeaturesArrayLeft.Length];
                for (int i = 0; i < _refInputFeaturesArrayLeft.Length; i++)
                {
                    _refInputFeaturesArrayLeft_Original[i] = new PointF(_refInputFeaturesArrayLeft[i].X, _refInputFeaturesArrayLeft[i].Y);
                }

                _refInputFeaturesArrayRight_Original = new PointF[_refInputFeaturesArrayRight.Length];
                for (int i = 0; i < _refInputFeaturesArrayRight.Length; i++)
                {
                    _refInputFeaturesArrayRight_Original[i] = new PointF(_refInputFeaturesArrayRight[i].X, _refInputFeaturesArrayRight[i].Y);
                }

                _roiImageGrayLeft = roiImageLeft;
                _roiImageGrayRight = roiImageRight;

                _distance = distance;
                _focalLength = focalLength;
                _pixelSize = pixelSize;
                _adjustDC = adjustDC;
                _addFeatureLoc = addFeatureLoc;

                // Fresh arrays sized by _numFrames, so a frame that fails tracking keeps 0.
                _amplitudeDataXLeft = new double[_numFrames];
                _amplitudeDataYLeft = new double[_numFrames];
                _amplitudeDataXRight = new double[_numFrames];
                _amplitudeDataYRight = new double[_numFrames];
                _amplitudeDataZ = new double[_numFrames];
                _amplitudeDataZ_NoFilter = new double[_numFrames];
                _disparityData = new double[_numFrames];
                _error = new bool[_numFrames];
                _comparisonROIsLeft = new Image<Rgb, byte>[_numFrames];
                _comparisonROIsRight = new Image<Rgb, byte>[_numFrames];
                _progress = progress;

                _cts = new CancellationTokenSource();
                // If the token is already canceled, Task.Run does not start DoWork and the await
                // throws, which ends as FAILURE. Cancellation during DoWork makes it return early,
                // which is reported as CANCELED below.
                await Task.Run(DoWork, _cts.Token).ConfigureAwait(false);

                if (_cts.Token.IsCancellationRequested)
                {
                    return Result.CANCELED;
                }
            }
            catch (Exception e)
            {
                bRetVal = false;
            }
            finally
            {
                // Cleared so that Cancel after the run has no effect.
                _cts?.Dispose();
                _cts = null;
            }
            // Any exception in setup or tracking is turned into FAILURE. The caller checks for
            // FAILURE, CANCELED and ABORTED and stops before reading the data.
            return (bRetVal) ? Result.SUCCESS : Result.FAILURE;
        }

        /// <summary>
        /// Tracks every frame in both channels and reports progress in whole percents. It then
        /// optionally removes the mean, adds the first feature position, and records the
        /// peak-to-peak ranges.
        /// </summary>
        private void DoWork()
        {
            // Requires the token source created by PerformCalculationsAsync.
            if (null == _cts)
            {
                throw new NullReferenceException(nameof(_cts));
            }
            int n = 0;
            int progress = 0;

            double ftInX = 0.0;
            if (_recProps.DistanceUnits == enDistanceUnits.FEET)
            {
                ftInX = _distance * MILS_PER_FOOT;
            }
            else
            {
                ftInX = _distance * MILS_PER_METER;
            }

            // Pixel-to-mils factor, used only when _convertToMils is set. It picks mils per foot
            // or mils per meter from the recording's distance unit.
            double factor = ftInX * (_pixelSize / 1000.0) / _focalLength;
            // One entry per frame; an entry stays null unless compare-to-reference tracking fills
            // it.
            _featuresLeft = new PointF[_numFrames][];
            _featuresRight = new PointF[_numFrames][];

            for (int i = 0; i < _numFrames; i++)
            {
                _featuresLeft[i] = null;
                _featuresRight[i] = null;
            }

            for (uint i = 0; i < _numFrames; i++)
            {
                // Cancellation is checked once per frame, so a request takes effect after the
                // frame in progress.
                if (_cts.IsCancellationRequested)
                {
                    return;
                }
                // Left must be computed before right for the same frame. Both write the shared
                // _error[idx], and a failure in either channel flags the frame.
                CalculateDisplacement(enStereoChannel.LEFT, (int)i, factor);
                CalculateDisplacement(enStereoChannel.RIGHT, (int)i, factor);

                // Progress is the integer percent of frames done, reported only when it changes.
                // After 37 of 200 frames, 18.5 truncates to 18.
                Interlocked.Increment(ref n);
                int tmpPro = (int)((n / (float)_numFrames) * 100.0f);
                if (progress != tmpPro)
                {
                    progress = tmpPro;
                    _progress?.Report(progress);
                }
            }

            double avgLeftX = 0.0;
            double avgLeftY = 0.0;
            double avgRightX = 0.0;
            double avgRightY = 0.0;

            // When _adjustDC is false, the averages stay 0 and the subtraction below changes
            // nothing.
            if (_adjustDC)
            {
                for (int i = 0; i < _amplitudeDataXLeft.Length; i++)
                {
                    avgLeftX += _amplitudeDataXLeft[i];
                    avgLeftY += _amplitudeDataYLeft[i];
                }

                avgLeftX = avgLeftX / _amplitudeDataXLeft.Length;
                avgLeftY = avgLeftY / _amplitudeDataYLeft.Length;

                for (int i = 0; i < _amplitudeDataXRight.Length; i++)
                {
                    avgRightX += _amplitudeDataXRight[i];
                    avgRightY += _amplitudeDataYRight[i];
                }

                avgRightX = avgRightX / _amplitudeDataXRight.Length;
                avgRightY = avgRightY / _amplitudeDataYRight.Length;

            }

            //get the maximum and minimum values
            double minX = 0, maxX = 0, minY = 0, maxY = 0;
            // Min and max start at 0, so the range always spans zero; samples that all lie between
            // 5 and 9 give a peak-to-peak of 9.
            for (int i = 0; i < _amplitudeDataXLeft.Length; i++)
            {
                _amplitudeDataXLeft[i] = _amplitudeDataXLeft[i] - avgLeftX;
                _amplitudeDataYLeft[i] = _amplitudeDataYLeft[i] - avgLeftY;


                // Adds the first original feature's coordinates, turning shifts into positions
                // inside the patch.
                if (_addFeatureLoc)
                {
                    _amplitudeDataXLeft[i] += _refInputFeaturesArrayLeft_Original[0].X;
                    _amplitudeDataYLeft[i] += _refInputFeaturesArrayLeft_Original[0].Y;
                }

                if (_amplitudeDataXLeft[i] > maxX)
                    maxX = _amplitudeDataXLeft[i];
                if (_amplitudeDataXLeft[i] < minX)
                    minX = _amplitudeDataXLeft[i];

                if (_amplitudeDataYLeft[i] > maxY)
                    maxY = _amplitudeDataYLeft[i];
                if (_amplitudeDataYLeft[i] < minY)
                    minY = _amplitudeDataYLeft[i];
            }

            _pkPkXLeft = maxX - minX;
            _pkPkYLeft = maxY - minY;

            //get the maximum and minimum values
            double minX1 = 0, maxX1 = 0, minY1 = 0, maxY1 = 0;
            for (int i = 0; i < _amplitudeDataXRight.Length; i++)
            {
                _amplitudeDataXRight[i] = _amplitudeDataXRight[i] - avgRightX;
                _amplitudeDataYRight[i] = _amplitudeDataYRight[i] - avgRightY;

                if (_addFeatureLoc)
                {
                    _amplitudeDataXRight[i] += _refInputFeaturesArrayRight_Original[0].X;
                    _amplitudeDataYRight[i] += _refInputFeaturesArrayRight_Original[0].Y;
                }

                if (_amplitudeDataXRight[i] > maxX1)
                    maxX1 = _amplitudeDataXRight[i];
                if (_amplitudeDataXRight[i] < minX1)
                    minX1 = _amplitudeDataXRight[i];

                if (_amplitudeDataYRight[i] > maxY1)
                    maxY1 = _amplitudeDataYRight[i];
                if (_amplitudeDataYRight[i] < minY1)
                    minY1 = _amplitudeDataYRight[i];
            }

            _pkPkXRight = maxX1 - minX1;
            _pkPkYRight = maxY1 - minY1;
        }

        /// <summary>
        /// Measures one channel's shift for frame idx. It reads the frame's region, tracks the
        /// reference points with optical flow, averages the shift of the points tracked
        /// successfully, and stores X and negated Y for that frame.
        /// </summary>
        private void CalculateDisplacement(enStereoChannel stChan, int idx, double factor)
        {
            DateTime dtChanDummy = new DateTime();
            PointF[] refInputFeatures;
            Image<Gray, byte> roiImageGray;
            Point roiPnt;
            Size roiSize;

            if (stChan == enStereoChannel.LEFT)
            {
                roiPnt = _roiPntLeft;
                roiSize = _roiSizeLeft;
                refInputFeatures = _refInputFeaturesArrayLeft;
                roiImageGray = _roiImageGrayLeft;
            }
            else
            {
                roiPnt = _roiPntRight;
                roiSize = _roiSizeRight;
                refInputFeatures = _refInputFeaturesArrayRight;
                roiImageGray = _roiImageGrayRight;
            }

            //roi offset
            SizeF roiOffset = new SizeF(roiPnt.X, roiPnt.Y);

            #region Optical Flow
            // Read Image
            if (false == _compareToRef)
            {
                // Sequential mode uses the previous frame as reference; for idx 0 that is frame
                // _startFrame - 1.
                Image<Gray, byte> roiImageGrayFrameInX = new Image<Gray, byte>(roiSize);
                _imageFileAccess.ReadImagePairChanROI(stChan, (uint)(idx + _startFrame - 1), _recProps, roiPnt, roiSize, true, out dtChanDummy, out roiImageGrayFrameInX);
                roiImageGray = roiImageGrayFrameInX;
            }
            Image<Gray, byte> roiImageGrayFrameIn = new Image<Gray, byte>(roiSize);
            // Current frame, read with the same rectangle as the reference patch so the
            // coordinates line up.
            _imageFileAccess.ReadImagePairChanROI(stChan, (uint)idx + _startFrame, _recProps, roiPnt, roiSize, true, out dtChanDummy, out roiImageGrayFrameIn);

            // Shows the first reference point on both images. WaitKey(1) lets the windows refresh.
            if (_showFeatureTrack)
            {
                Image<Gray, byte> tmpFrameIn = roiImageGrayFrameIn.Clone();
                Image<Gray, byte> tmpRefFrame = roiImageGray.Clone();


                CvInvoke.CvtColor(tmpFrameIn, tmpFrameIn, ColorConversion.Gray2Bgr);
                CvInvoke.CvtColor(tmpRefFrame, tmpRefFrame, ColorConversion.Gray2Bgr);

                CvInvoke.Circle(tmpRefFrame, new Point((int)System.Math.Round(refInputFeatures[0].X), (int)System.Math.Round(refInputFeatures[0].Y)), 3, new MCvScalar(0.0, 0.0, 255.0), 1, LineType.EightConnected, 0);
                CvInvoke.Circle(tmpFrameIn, new Point((int)System.Math.Round(refInputFeatures[0].X), (int)System.Math.Round(refInputFeatures[0].Y)), 3, new MCvScalar(0.0, 0.0, 255.0), 1, LineType.EightConnected, 0);

                CvInvoke.Imshow("current", tmpFrameIn);
                CvInvoke.Imshow("flowRef", tmpRefFrame);
                CvInvoke.WaitKey(1);
            }
            // Do optical flow
            CvInvoke.CalcOpticalFlowPyrLK(
                roiImageGray, // 8-bit, grayscale image ... 
                roiImageGrayFrameIn,
                refInputFeatures,
                new Size(_searchSize, _searchSize),
                _maxLevels,
                new MCvTermCriteria(_maxIterations, _flowEpsilon),
                out PointF[] featuresAfter,
                out byte[] status,
                out float[] trackingErrors,
                Emgu.CV.CvEnum.LKFlowFlag.GetMinEigenvals,
                0.0001
            );

            // The optical flow call uses the minimum-eigenvalue error measure with 0.0001 as the
            // eigenvalue threshold. Only points with status 1 are kept, paired by index with their
            // reference points.
            List<PointF> referenceFeatures = new List<PointF>();
            List<PointF> currentFeatures = new List<PointF>();
            for (int i = 0; i < status.Length; i++)
            {
                if (status[i] == 1)
                {
                    referenceFeatures.Add(refInputFeatures[i]);
                    currentFeatures.Add(featuresAfter[i]);
                }
            }

            #endregion

            // With zero tracked points, the frame is marked as an error and its samples are not
            // written, so they keep 0 from allocation.
            int nRefFeatures = referenceFeatures.Count;
            if (nRefFeatures > 0)
            {
                float xDiffAccum = 0;
                float yDiffAccum = 0;

                // In compare-to-reference mode, the shift is the plain difference from the
                // reference points.
                if (_compareToRef)
                {
                    if (stChan == enStereoChannel.LEFT)
                    {
                        // All result points are stored, failed ones included, shifted by the
                        // region origin into full-image coordinates.
                        _featuresLeft[idx] = new PointF[featuresAfter.Length];
                        for (int k1 = 0; k1 < featuresAfter.Length; k1++)
                        {
                            _featuresLeft[idx][k1] = PointF.Add(featuresAfter[k1], roiOffset);
                        }
                    }
                    else
                    {
                        _featuresRight[idx] = new PointF[featuresAfter.Length];
                        for (int k1 = 0; k1 < featuresAfter.Length; k1++)
                        {
                            _featuresRight[idx][k1] = PointF.Add(featuresAfter[k1], roiOffset);
                        }
                    }
                    for (int j = 0; j < currentFeatures.Count; j++)
                    {
                        xDiffAccum += (currentFeatures[j].X - referenceFeatures[j].X);
                        yDiffAccum += (currentFeatures[j].Y - referenceFeatures[j].Y);
                    }
                }
                else
                {
                    // In sequential mode, the previous cumulative value is added to every point so
                    // the average gives the running total. Y is stored negated, so -yPrev brings
                    // it back to image orientation. When samples are in mils, they are converted
                    // back to pixels first.
                    double xPrev = 0;
                    double yPrev = 0;
                    if (idx >= 1)
                    {
                        if (stChan == enStereoChannel.LEFT)
                        {
                            xPrev = _amplitudeDataXLeft[idx - 1];
                            yPrev = _amplitudeDataYLeft[idx - 1];
                        }
                        else
                        {
                            xPrev = _amplitudeDataXRight[idx - 1];
                            yPrev = _amplitudeDataYRight[idx - 1];
                        }

                        if (_convertToMils)
                        {
                            xPrev /= factor;
                            yPrev /= factor;
                        }
                    }
                    for (int j = 0; j < currentFeatures.Count; j++)
                    {
                        xDiffAccum += (float)(xPrev + (currentFeatures[j].X - referenceFeatures[j].X));
                        yDiffAccum += (float)(-yPrev + (currentFeatures[j].Y - referenceFeatures[j].Y));
                    }
                }

                if (stChan == enStereoChannel.LEFT)
                {
                    // Averages over the tracked points, and negates Y because image rows grow
                    // downward. Shifts of 1.2 and 0.8 in x and 0.5 and 0.3 in y give X = 1.0 and Y
                    // = -0.4.
                    _amplitudeDataXLeft[idx] = xDiffAccum / currentFeatures.Count;
                    _amplitudeDataYLeft[idx] = -1.0f * yDiffAccum / currentFeatures.Count;

                    if (false == _compareToRef)
                    {
                        // Sequential mode moves the reference points to their original positions
                        // plus the total shift so far, subtracting Y to undo the negation.
                        for (int i = 0; i < _refInputFeaturesArrayLeft.Length; i++)
                        {
                            PointF pf = new PointF(_refInputFeaturesArrayLeft_Original[i].X + (float)_amplitudeDataXLeft[idx], _refInputFeaturesArrayLeft_Original[i].Y - (float)_amplitudeDataYLeft[idx]);
                            _refInputFeaturesArrayLeft[i] = pf;
                        }
                    }

                    // The conversion happens after the reference update, which needs pixels.
                    if (_convertToMils)
                    {
                        _amplitudeDataXLeft[idx] *= factor;
                        _amplitudeDataYLeft[idx] *= factor;
                    }
                }
                else
                {
                    _amplitudeDataXRight[idx] = xDiffAccum / currentFeatures.Count;
                    _amplitudeDataYRight[idx] = -1.0f * (yDiffAccum / currentFeatures.Count);

                    if (false == _compareToRef)
                    {
                        for (int i = 0; i < _refInputFeaturesArrayRight.Length; i++)
                        {
                            PointF pf = new PointF(_refInputFeaturesArrayRight_Original[i].X + (float)_amplitudeDataXRight[idx], _refInputFeaturesArrayRight_Original[i].Y - (float)_amplitudeDataYRight[idx]);
                            _refInputFeaturesArrayRight[i] = pf;
                        }
                    }

                    if (_convertToMils)
                    {
                        _amplitudeDataXRight[idx] *= factor;
                        _amplitudeDataYRight[idx] *= factor;
                    }
                }

                if (stChan == enStereoChannel.LEFT)
                    _error[idx] = false;
            }
            else
            {
                _error[idx] = true;
            }
        }

        /// <summary>
        /// Returns a new zero-mean copy and leaves input unchanged.
        /// </summary>
        private double[] RemoveMean(double[] input)
        {
            double avg = 0.0;
            double[] result = new double[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                avg += input[i];
            }
            avg /= input.Length;

            for (int i = 0; i < input.Length; i++)
            {
                result[i] = input[i] - avg;
            }

            return result;
        }
        /// <summary>
        /// Float version; the sum is accumulated in float.
        /// </summary>
        private float[] RemoveMean(float[] input)
        {
            float avg = 0.0f;
            float[] result = new float[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                avg += input[i];
            }
            avg /= input.Length;

            for (int i = 0; i < input.Length; i++)
            {
                result[i] = input[i] - avg;
            }

            return result;
        }

        /// <summary>
        /// Arithmetic mean; an empty array gives NaN.
        /// </summary>
        private double ComputeMean(double[] input)
        {
            double avg = 0.0;
            double[] result = new double[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                avg += input[i];
            }

            avg /= input.Length;

            return avg;
        }

        /// <summary>
        /// Turns left and right X tracks into a scaled depth waveform. It takes the absolute
        /// difference per sample, converts it to zero-mean depth, then scales by the distance over
        /// the mean depth and by the legacy factor. wfrmZ stays null if either input is null.
        /// </summary>
        public void ComputeDisparity(double[] pixelXLeft, double[] pixelXRight, out double[] wfrmZ)
        {
            double[] samplesXLeft = pixelXLeft;
            double[] samplesXRight = pixelXRight;

            wfrmZ = null;

            if (samplesXLeft != null && samplesXRight != null)
            {
                // Equal lengths are required because samples are paired by index.
                if (samplesXLeft.Length != samplesXRight.Length)
                    throw new Exception("displacement vectors are not the same length");

                double[] disparity = new double[samplesXLeft.Length];
                for (int i = 0; i < samplesXLeft.Length; i++)
                {
                    // The absolute value makes the result the same whichever array is passed
                    // first.
                    disparity[i] = System.Math.Abs(samplesXLeft[i] - samplesXRight[i]);
                }

                //convert to Y
                double dMeanFactor;
                double[] result = ComputePixelsToDepth(disparity, out dMeanFactor);
                //compute the mean factor instead of popping it out
                double dFactor = (double)_distance / dMeanFactor;

                // Same rescale as the direct-subtraction path: a distance of 2.0 and a mean depth
                // of 2.5 give 0.8 * 0.93.
                result = ScaleSignal(result, dFactor * LEGACY_CORRECTION_FACTOR);

                wfrmZ = new double[result.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    wfrmZ[i] = (double)result[i];
                }

            }
        }
        /// <summary>
        /// Returns a new array of every sample times scale; null input gives null.
        /// </summary>
        private double[] ScaleSignal(double[] input, double scale)
        {
            if (input == null)
                return null;

            double[] result = new double[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                result[i] = input[i] * scale;
            }

            return result;
        }


        /// <summary>
        /// Adds Gaussian noise with standard deviation scale using the Box-Muller transform. Each
        /// pair of uniform values yields two independent normal values, used for samples 2i and
        /// 2i+1.
        /// </summary>
        private double[] AddAWGN(double[] input, double scale)
        {
            System.Random uniformDist = new System.Random();
            System.Random uniformDist2 = new System.Random();

            if (input == null)
                return null;

            double[] result = new double[input.Length];

            for (int i = 0; i < input.Length / 2; i++)
            {
                double U1 = uniformDist.NextDouble();
                double U2 = uniformDist2.NextDouble();

                result[2 * i] = input[2 * i] + scale * ((System.Math.Sqrt(-2.0 * System.Math.Log(U1)) * System.Math.Cos(2.0 * System.Math.PI * U2)));
                result[2 * i + 1] = input[2 * i + 1] + scale * ((System.Math.Sqrt(-2.0 * System.Math.Log(U1)) * System.Math.Sin(2.0 * System.Math.PI * U2)));
            }

            // An odd length leaves the last sample over, and it gets one more cosine value.
            if (input.Length % 2 != 0)
            {
                int lastSample = input.Length - 1;
                double U1 = uniformDist.NextDouble();
                double U2 = uniformDist2.NextDouble();
                result[lastSample] = input[lastSample] + scale * ((System.Math.Sqrt(-2.0 * System.Math.Log(U1)) * System.Math.Cos(2.0 * System.Math.PI * U2)));
            }

            return result;
        }

        /// <summary>
        /// Converts input pixel displacement (in x) into depth (Z Axis in mils) results are zero meaned before being returned.
        /// </summary>
        /// <param name="input">Pixel displacement in x.</param>
        /// <returns>Float array of zero meaned waveform in Mils.</returns>
        private double[] ComputePixelsToDepth(double[] input, out double meanFactor)
        {
            if (input == null)
            {
                meanFactor = 0.0;
                return null;
            }

            double[] result = new double[input.Length];
            double dFocalLength = _focalLength;
            double dPixelSize = _pixelSize / 1000.0;
            // Depth per sample is 39.3701 * baseline * focal length / (pixel size / 1000) /
            // disparity. With baseline 4, pixel size 5 and focal length 25, the constant is 20000,
            // so a disparity of 150 gives about 5249.3. A disparity of 0 gives infinity.
            double dDistance = (_baseline /* inches */) * (1.0 / dPixelSize) * dFocalLength;
            for (int i = 0; i < input.Length; i++)
            {
                result[i] = (39.3701 * dDistance) / input[i];
            }

            // The mean depth divided by MILS_PER_METER is taken before the mean is removed.
            // Callers divide the known distance by it to rescale.
            meanFactor = (ComputeMean(result) / MILS_PER_METER); //mils to meters
            result = RemoveMean(result);

            return result;
        }

        /// <summary>
        /// Refines pixel positions to sub-pixel accuracy with CornerSubPix. It uses an 11x11 search
        /// window (half-size 5) and no dead zone, and stops after 30 iterations or a change below
        /// 0.001. Null input gives null.
        /// </summary>
        private PointF[] GetSubPixelFeature(Image<Gray, byte> roiImage, PointF[] pixelLocations)
        {
            if (pixelLocations == null)
                return null;

            MCvTermCriteria termCrit = new MCvTermCriteria(30, 0.001);
            PointF[] subPixelCorners = new PointF[pixelLocations.Length];
            VectorOfPointF ppointFs = new VectorOfPointF();
            ppointFs.Push(pixelLocations);

            CvInvoke.CornerSubPix(roiImage, ppointFs, new Size(5, 5), new Size(-1, -1), termCrit);
            for (int i = 0; i < ppointFs.Size; i++)
            {
                subPixelCorners[i] = new PointF(ppointFs[i].X, ppointFs[i].Y);
            }

            return subPixelCorners;
        }

		#region extern Dll functions
		/// <summary>
		/// Pins all arrays with fixed so the garbage collector cannot move them during the native
		/// call. The output length comes back through a local int whose address is passed.
		/// </summary>
		private static unsafe int NormalizeSpectrum(int samples, float effectiveFrameRate, float[] fLeft, float[] fRight,
			float[] specLeft, float[] specRight, float[] normLeft, float[] normRight, float[] normCoef, out int n_norm)
		{
			n_norm = 0;
			int ret;
			fixed (float* pLeft = fLeft, pRight = fRight, pSpectLeft = specLeft, pSpectRight = specRight,
					pNormLeft = normLeft, pNormRight = normRight, pNormCoef = normCoef)
			{
				int n;
				ret = normalizeSpectrum(pLeft, pRight, samples, effectiveFrameRate, pSpectLeft, pSpectRight,
							pNormLeft, pNormRight, pNormCoef, &n);
				n_norm = n;
			}
			return ret;
		}

		/// <summary>
		/// Pins the float and int arrays in two nested fixed blocks and forwards them to
		/// ComputeDisplacementZ. normLeft, normRight and normCoef go to the native pSpectLeft,
		/// pSpectRight and pNormCoef slots, and null arrays become null pointers.
		/// </summary>
		private static unsafe int UnsafeComputeDisplacementZ(int samples, float effectiveFrameRate, float[] fLeft, float[] fRight,
			float[] fZ, float[] fZNoise, int N_fft, int[] commonPeaksIdx, int[] commonPeaksAllowed, float[] commonPeaksFreq, int numCommonPeaks, bool applyNoiseFilter,
			int[] leftPeaksIdx, int numLeftPeaks, int[] rightPeaksIdx, int numRightPeaks,
			float[] normLeft, float[] normRight, float[] normCoef,
			out float sigmaXL, out float sigmaXR)
		{
			sigmaXL = 0f;
			sigmaXR = 0f;
			int ret;
			fixed (float* pLeft = fLeft, pRight = fRight, pZ = fZ, pZNoise = fZNoise, pCommonPeaksFreq = commonPeaksFreq,
						pNormLeft = normLeft, pNormRight = normRight, pNormCoef = normCoef)
			{
				fixed (int* pCommonPkIdx = commonPeaksIdx, pCommonPkAllow = commonPeaksAllowed, pLeftPeakIdx = leftPeaksIdx, pRightPeakIdx = rightPeaksIdx)
				{
					float pSigmaLeft, pSigmaRight;
					ret = ComputeDisplacementZ(pLeft, pRight, samples, effectiveFrameRate, pZ, pZNoise,
						pCommonPkIdx, pCommonPeaksFreq, numCommonPeaks, applyNoiseFilter, pCommonPkAllow, pNormCoef, pNormLeft, pNormRight, N_fft,
						pLeftPeakIdx, numLeftPeaks, pRightPeakIdx, numRightPeaks, &pSigmaLeft, &pSigmaRight);
					sigmaXL = pSigmaLeft;
					sigmaXR = pSigmaRight;
				}
			}
			return ret;
		}

		/// <summary>
		/// Pins six arrays, but passes only the two signals and the two spectrum buffers to
		/// calculateSpectrum.
		/// </summary>
		private static unsafe int UnsafeCalculateSpectrum(int samples, float[] fLeft, float[] fRight,
			float[] specLeft, float[] specRight, float[] normLeft, float[] normRight, out int n_norm)
		{
			n_norm = 0;
			int ret;
			fixed (float* pLeft = fLeft, pRight = fRight, pSpectLeft = specLeft, pSpectRight = specRight,
					pNormLeft = normLeft, pNormRight = normRight)
			{
				int n;
				ret = calculateSpectrum(pLeft, pRight, samples, pSpectLeft, pSpectRight, &n);
				n_norm = n;
			}
			return ret;
		}

		/// <summary>
		/// Pins the inputs and returns the native status directly. samples and N_fft are the
		/// time-domain and frequency-domain lengths.
		/// </summary>
		private static unsafe int UnsafeComputeHdrDisplacementZ(int samples, int N_fft, float sampleRate,
			float[] fZ, int hdrFilterCount, float[] fLeft, float[] fRight,
			float[] specLeft, float[] specRight, int[] leftPeaksIdx, int[] rightPeaksIdx)
		{
			fixed (float* pLeft = fLeft, pRight = fRight, pSpectLeft = specLeft, pSpectRight = specRight, pZ = fZ)
			{
				fixed (int* pLeftPeakIdx = leftPeaksIdx, pRightPeakIdx = rightPeaksIdx)
				{
					return ComputeHDRdisplacementZ(samples, pLeft, pRight, N_fft, pSpectLeft, pSpectRight, sampleRate, pZ, hdrFilterCount, pLeftPeakIdx, pRightPeakIdx);
				}
			}
		}
		#endregion
	}
}
