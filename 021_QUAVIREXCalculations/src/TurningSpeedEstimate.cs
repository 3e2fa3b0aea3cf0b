/*
 * Estimates a rotation speed for each segmented object in a recorded image sequence. On the first
 * frame it takes the strongest Harris corner inside each object's mask as that object's feature.
 * Each later frame is tracked against the first frame with pyramidal Lucas-Kanade, and the X and Y
 * offsets are stored as per-object waveforms indexed by frame number. EstimateTurningSpeed then
 * removes the DC part, builds displacement spectra and keeps the strongest peak above a minimum
 * RPM. The calls must run in order: LoadObjects, then ProcessFrame(0), then the later frames, then
 * EstimateTurningSpeed, and only then the getters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using ImageAccess;
using QUAVIREX.Common;
using QUAVIREX.Segmentation;
using LorraRex;
using Image = Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>;

namespace QUAVIREX.Calculations
{
    public class TurningSpeedEstimate
    {
        private ImageFileAccess _imageFileAccess;
        private RecordingProperties _recProps;

        /// <summary>
        /// Reference image for all tracking. Each later frame is compared with this frame, never
        /// with the previous one.
        /// </summary>
        private Image _firstFrame;
        private List<Image> _firstROI;
        private List<Rectangle> _ROIs;
        private List<float> _turningSpeedRPM;
        private List<float[]> _waveformsX;
        private List<float[]> _waveformsY;
        private List<float[]> _spectraX;
        private List<float[]> _spectraY;
        private List<float[]> _spectraAll;
        /// <summary>
        /// One flag per object, in the same order as _segmentedObjects. FindObjectFeatures sets a
        /// flag to true only when it finds a corner. Invalid objects keep zero waveforms, and
        /// ProcessFrame ignores their tracking status.
        /// </summary>
        private List<bool> _segmentedObjectsValid;
        private List<SegmentationResult> _segmentedObjects;
        private List<float> _turningSpeedsRPM;
        /// <summary>
        /// One tracked point per object at the same index. A point of (0,0) marks an object without
        /// a corner. The points are set on frame 0 and never moved afterwards.
        /// </summary>
        private PointF[] _objectFeatures;
        private QUAVIREX_log _logger;

        private const float CORRECTION_FACTOR = 0.93f;
        
        // constants for Lucas-Kanade algorithm
        private const int MAX_ITERATIONS = 200;
        /// <summary>
        /// SEARCH_SIZE is the width and height of the Lucas-Kanade window and MAX_LEVELS is the
        /// number of pyramid levels. MAX_ITERATIONS and FLOW_EPSILON together end the iterative
        /// search.
        /// </summary>
        private const float FLOW_EPSILON = 0.000001f;
        private const int SEARCH_SIZE = 15;
        private const int MAX_LEVELS = 4;
        /// <summary>
        /// Harris responses at or below this value are zeroed before the strongest corner is picked
        /// for each object.
        /// </summary>
        private const float CORNER_THRESH_VAL = 0.0000001f;


        public TurningSpeedEstimate(QUAVIREX_log logger, ImageFileAccess ifa, RecordingProperties rp)
        {
            _imageFileAccess = ifa;
            _recProps = rp;
            _logger = logger;
        }

        /// <summary>
        /// Each successful call resets every validity flag to false, so ProcessFrame(0) must run
        /// again afterwards. Null or empty input returns false and keeps any earlier objects.
        /// </summary>
        public bool LoadObjects(List<SegmentationResult> segmentedObjects)
        {
            if (segmentedObjects == null || segmentedObjects.Count == 0) return false;
            _segmentedObjects = segmentedObjects;
            _segmentedObjectsValid = new List<bool>(new bool[_segmentedObjects.Count]);
            return true;
        }

        /// <summary>
        /// Frame 0 must succeed first because it allocates the waveforms and picks the features.
        /// Until then, every later frame returns false at the feature check.
        /// </summary>
        public bool ProcessFrame(int frameIdx)
        {
            if (frameIdx < 0 || frameIdx >= _recProps.TotalNumImages || _segmentedObjects == null) return false;

            // LoadFrame throws when the recording read fails, so that case does not come back as
            // false.
            var frame = LoadFrame(frameIdx);

            if (frameIdx == 0)
            {
                // When no object yields a corner this returns false, but the waveform arrays have
                // already been allocated and the reference frame already stored.
                if (!FindObjectFeatures(frame)) return false;

                // fill in the first index of all waveforms
                for (var i = 0; i < _segmentedObjects.Count; i++)
                {
                    _waveformsX[i][frameIdx] = 0f;
                    _waveformsY[i][frameIdx] = 0f;
                }

                return true;
            }

            // The frame is rejected when every feature sits on row 0 or column 0, meaning that no
            // object was usable.
            if (_objectFeatures == null || _objectFeatures.Length == 0
                                        || _objectFeatures.All(p => p.X <= 0 || p.Y <= 0)) return false;

            // track the selected features
            var prevfeatures = _objectFeatures;
            // The previous points are always the frame-0 features and the source is always
            // _firstFrame. Each sample is therefore the total offset from frame 0, not the step
            // since the last frame. The min-eigenvalue flag with threshold 0.0001 lets OpenCV give
            // weak tracks a status other than 1.
            CvInvoke.CalcOpticalFlowPyrLK(_firstFrame, frame, prevfeatures, new Size(SEARCH_SIZE, SEARCH_SIZE),
                MAX_LEVELS, new MCvTermCriteria(MAX_ITERATIONS, FLOW_EPSILON), out var curfeatures, out var status,
                out _, LKFlowFlag.LkGetMinEigenvals, 0.0001);

            // check for any bad status returns
            for (var i = 0; i < status.Length; i++)
            {
                // One lost point of a valid object fails the whole frame, so its samples for all
                // objects stay at zero.
                if (status[i] != 1 && _segmentedObjectsValid[i]) return false;
            }

            // store the current results
            for (var i = 0; i < _segmentedObjects.Count; i++)
            {
                if (!_segmentedObjectsValid[i]) continue;
                _waveformsX[i][frameIdx] = curfeatures[i].X - prevfeatures[i].X;
                // The Y difference is reversed because image rows grow downward, so motion toward
                // the top of the image is stored as positive.
                _waveformsY[i][frameIdx] = prevfeatures[i].Y - curfeatures[i].Y;
            }

            return true;
        }

        /// <summary>
        /// procFrames sets the frequency resolution, framerate / procFrames, and it also truncates
        /// the waveforms in ComputeSpectrum. Zero, or a value not below the frame count, uses all
        /// frames.
        /// </summary>
        public bool EstimateTurningSpeed(int procFrames = 0, float minRPM = 720f)
        {
            // _waveformsX is only allocated by ProcessFrame(0), so calling this before frame 0
            // returns false.
            if (_segmentedObjects == null || _segmentedObjects.Count <= 0 || _waveformsX == null ||
                _waveformsY == null) return false;

            // DC adjustment runs only while no spectrum exists, which means on the first call.
            // Later calls, for example with another procFrames, reuse the waveforms as already
            // adjusted.
            if (_spectraAll == null)
            {
                for (var i = 0; i < _segmentedObjects.Count; i++)
                    DisplacementCalcs.AdjustDC(_waveformsX[i], _waveformsY[i]);
            }

            // The spectra are rebuilt on every call, so their length follows the current
            // procFrames.
            if (!ComputeSpectrum(procFrames)) return false;
            
            if (_spectraAll == null) return false;

            // get the delta frequency
            var numSamples = procFrames > 0 && procFrames < _waveformsX[0].Length ? procFrames : _waveformsX[0].Length;
            // For example, a framerate of 120 with 240 samples gives a bin width of 0.5 Hz.
            var deltaFreq = (float)_recProps.Framerate / numSamples;

            // get the delta index of the minimum RPM as a filter
            var minRpmIndex = (int)Math.Ceiling(minRPM / 60 / deltaFreq);
            // A floor of 2 skips the lowest bins even when minRPM is 0 or very small.
            minRpmIndex = minRpmIndex > 2 ? minRpmIndex : 2;

            // A fresh list is built on each call, with one entry per object in object order. A
            // value of 0 means no estimate.
            _turningSpeedRPM = new List<float>();

            for (var o = 0; o < _segmentedObjects.Count; o++)
            {
                //filter the segment
                if(_spectraAll[o] == null)
                {
                    _turningSpeedRPM.Add(0f);
                    continue;
                }

                // If the spectrum is too short to reach the minimum-RPM bin, no search is made and
                // the object gets 0.
                if (minRpmIndex >= _spectraAll[o].Length)
                {
                    _turningSpeedRPM.Add(0f);
                    continue;
                }

                var foundPeaks = 1;
                // Peaks are searched from the minimum-RPM bin to the end of the spectrum and
                // sorted by magnitude from high to low, so row 0 is the strongest peak in range.
                var peaks = Peaks.PeakList(ref foundPeaks, _spectraAll[o], minRpmIndex, _spectraAll[o].Length,
                    deltaFreq, 0, enWindowType.NONE, Peaks.enSortOrder.ByMagnitudeHighToLow, false, 0);

                if (peaks != null && peaks.GetLength(0) > 0)
                {
                    var rpm = peaks[0, 1];
                    // The second column of the top peak is scaled by 60. For example, 12.5 becomes
                    // 750 RPM.
                    _turningSpeedRPM.Add(rpm * 60);
                }
                else
                {
                    _turningSpeedRPM.Add(0f);
                }
            }

            return true;
        }

        /// <summary>
        /// Null until EstimateTurningSpeed has run past its checks. The internal list itself is
        /// returned, not a copy.
        /// </summary>
        public List<float> GetTurningSpeedRPM()
        {
            return _turningSpeedRPM;
        }

        /// <summary>
        /// The internal lists are handed out directly. Changes made by the caller also change what
        /// EstimateTurningSpeed works on later.
        /// </summary>
        public void GetObjectWaveforms(out List<float[]> xWaveforms, out List<float[]> yWaveforms)
        {
            if (_segmentedObjects == null || _segmentedObjects.Count <= 0 || _waveformsX == null ||
                _waveformsY == null)
            {
                xWaveforms = null;
                yWaveforms = null;
                return;
            }

            xWaveforms = _waveformsX;
            yWaveforms = _waveformsY;
        }

        /// <summary>
        /// The spectra stay null until ComputeSpectrum has run. The three lists are filled
        /// together, one entry per object.
        /// </summary>
        public void GetObjectSpectra(out List<float[]> xSpectra, out List<float[]> ySpectra, out List<float[]> allSpectra)
        {
            if (_segmentedObjects == null || _segmentedObjects.Count <= 0 || _spectraX == null || _spectraY == null)
            {
                xSpectra = null;
                ySpectra = null;
                allSpectra = null;
                return;
            }
            
            xSpectra = _spectraX;
            ySpectra = _spectraY;
            allSpectra = _spectraAll;
        }

        /// <summary>
        /// ToList returns a new list. Objects without a corner appear in it as (0,0).
        /// </summary>
        public List<PointF> GetObjectFeatures()
        {
            if (_objectFeatures == null || _objectFeatures.Length == 0) return null;

            var features = _objectFeatures;
            return features?.ToList();
        }

        /// <summary>
        /// A positive numLines below the waveform length truncates the copies: 1000 samples with
        /// numLines 512 keeps samples 0 to 511. Any other value uses the whole waveform.
        /// </summary>
        private bool ComputeSpectrum(int numLines = 0)
        {
            if (_segmentedObjects == null || _segmentedObjects.Count <= 0 || _waveformsX == null ||
                _waveformsY == null) return false;

            // reset the spectra
            _spectraX = new List<float[]>(_segmentedObjects.Count);
            _spectraY = new List<float[]>(_segmentedObjects.Count);
            _spectraAll = new List<float[]>(_segmentedObjects.Count);

            // pre-set the lists with indexes
            for (var i = 0; i < _segmentedObjects.Count; i++)
            {
                _spectraX.Add(null);
                _spectraY.Add(null);
                _spectraAll.Add(null);
            }

            for (var i = 0; i < _segmentedObjects.Count; i++)
            {
                // A skipped object keeps null spectra, which EstimateTurningSpeed turns into an
                // RPM of 0.
                if (_waveformsX[i] == null || _waveformsY[i] == null) continue;

                float[] xData;
                float[] yData;

                if (numLines > 0 && numLines < _waveformsX[i].Length)
                {
                    xData = new float[numLines];
                    yData = new float[numLines];
                    Array.Copy(_waveformsX[i], xData, numLines);
                    Array.Copy(_waveformsY[i], yData, numLines);
                }
                else
                {
                    xData = new float[_waveformsX[i].Length];
                    yData = new float[_waveformsY[i].Length];
                    Array.Copy(_waveformsX[i], xData, _waveformsX[i].Length);
                    Array.Copy(_waveformsY[i], yData, _waveformsY[i].Length);
                }

                // One spectrum object gives three displacement spectra from the same copied data:
                // X, Y and the combined vector.
                var spec = new TensorSpectrumManaged(xData, yData);

                _spectraX[i] = spec.Calculate(TensorSpectrumManaged.Measurement.Displacement, TensorSpectrumManaged.Direction.X);
                _spectraY[i] = spec.Calculate(TensorSpectrumManaged.Measurement.Displacement, TensorSpectrumManaged.Direction.Y);
                _spectraAll[i] = spec.Calculate(TensorSpectrumManaged.Measurement.Displacement, TensorSpectrumManaged.Direction.Vector);
            }

            return true;
        }

        /// <summary>
        /// _segmentedObjectsValid is indexed here, so LoadObjects must have run first.
        /// </summary>
        private bool FindObjectFeatures(Image firstFrame)
        {
            if (_segmentedObjects == null || _segmentedObjects.Count == 0 || firstFrame == null) return false;

            _objectFeatures = new PointF[_segmentedObjects.Count];
            _waveformsX = new List<float[]>(_segmentedObjects.Count);
            _waveformsY = new List<float[]>(_segmentedObjects.Count);

            // Kept as the source image for every later CalcOpticalFlowPyrLK call.
            _firstFrame = firstFrame;

            // setup the object waveform arrays
            foreach (var _ in _segmentedObjects)
            {

                // Each waveform has one slot per image in the recording, indexed by frame number.
                // Frames that are never processed or that fail stay at 0.
                _waveformsX.Add(new float[_recProps.TotalNumImages]);
                _waveformsY.Add(new float[_recProps.TotalNumImages]);
            }

            // can just process the whole frame with the mask at the end
            var frameHarrisCorners = new Mat(firstFrame.Size, DepthType.Cv32F, 1);
            // The Harris response is computed once for the whole frame with block size 5, Sobel
            // aperture 3 and k 0.04. Per-object masks are applied afterwards.
            CvInvoke.CornerHarris(firstFrame, frameHarrisCorners, 5, 3, 0.04);

            var thresholdMask = new Mat();
            // The mask is non-zero only where the response is greater than CORNER_THRESH_VAL.
            CvInvoke.Compare(frameHarrisCorners, new ScalarArray(CORNER_THRESH_VAL), thresholdMask, CmpType.GreaterThan);

            var maskedHarrisCorners = new Mat();
            // ANDing the matrix with itself under the mask copies the responses above the
            // threshold and leaves zero everywhere else.
            CvInvoke.BitwiseAnd(frameHarrisCorners, frameHarrisCorners, maskedHarrisCorners, thresholdMask);

            var foundAny = false;

            for (var i = 0; i < _segmentedObjects.Count; i++)
            {
                var roiMask = SegmentationPredictor.BitmapToMatMask(_segmentedObjects[i].Mask);
                var finalMat = new Mat();
                // This limits the thresholded responses to the pixels of the current object.
                CvInvoke.BitwiseAnd(maskedHarrisCorners, maskedHarrisCorners, finalMat, roiMask);

                double minVal = 0, maxVal = 0;
                var minPoint = new Point(0, 0);
                var maxPoint = new Point(0, 0);

                CvInvoke.MinMaxLoc(finalMat, ref minVal, ref maxVal, ref minPoint, ref maxPoint);
                
                // A peak on row 0 or column 0, including (0,0), is treated as finding no corner,
                // and the object is marked invalid.
                if (maxPoint.X <= 0 || maxPoint.Y <= 0)
                {
                    _segmentedObjectsValid[i] = false;
                    _objectFeatures[i] = new PointF(0f, 0f);
                    continue;
                }

                foundAny = true;
                _segmentedObjectsValid[i] = true;
                _objectFeatures[i] = new PointF(maxPoint.X, maxPoint.Y);
            }
            
            // True when at least one object received a corner.
            return foundAny;
        }

        /// <summary>
        /// On Windows the frame is decoded from a Bitmap. Elsewhere the raw display bytes are
        /// placed in a gray image of Width by Height. A non-zero result code throws instead of
        /// returning null.
        /// </summary>
        private Image LoadFrame(int frameIdx)
        {
            if (frameIdx < 0 || frameIdx >= _recProps.TotalNumImages) return null;

            byte[] frameBytes = null;
            Bitmap frameBitmap = null;
            var frameTime = default(DateTime);
            byte result;
            
            if (PlatformHelper.IsWindows())
            {
                result = _imageFileAccess.ReadImage((uint)frameIdx, _recProps, true, out frameTime, out frameBitmap, true);
            }
            else
            {
                result = _imageFileAccess.ReadImageDisplayBytes((uint)frameIdx, _recProps, out frameTime, out frameBytes, false);
            }

            if (result != 0)
                throw new Exception($"TurningSpeedEstimate.LoadFrame - Unable to obtain image from recording");

            Image frame;
            if (PlatformHelper.IsWindows())
            {
                frame = frameBitmap.ToImage<Gray, byte>();
            }
            else
            {
                frame = new Image((int)_recProps.Width, (int)_recProps.Height);
                frame.Bytes = frameBytes;
            }

            return frame;
        }
    }
}
