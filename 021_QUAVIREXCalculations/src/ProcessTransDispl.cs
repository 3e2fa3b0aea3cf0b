using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using QUAVIREX.Common;
using QUAVIREX.Segmentation;

namespace QUAVIREX.Calculations
{
   /// <summary>
   /// Tracks one point through the recording by pyramidal Lucas-Kanade optical flow, frame by
   /// frame, forward and backward from the start frame. Pixel motion is kept as a running total
   /// from the start frame, then scaled to mils by distance and optics.
   /// </summary>
   public class ProcessTransDispl
   {
      private LorraRex.QUAVIREX_log _logger;

      private ImageAccess.ImageFileAccess _imageFileAccess;
      private ImageAccess.RecordingProperties _recProps;
      private enFeatureType _featType;
      private int _maxIterations;
      private double _flowEpsilon;
      private int _searchSize;
      private int _maxLevels;
      private int _numFeatures;

      private enDistanceUnits _distanceUnit;
      private double _distance = -1; // could be feet or meters

      private string _distanceName = string.Empty;

      private double _focalLength;
      private double _pixelSize;

      private int _iniFrameIdx;
      private Point _roiPnt;
      private Size _roiSize;
      private PointF[] _refInputFeaturesArray;
      /// <summary>
      /// Holds the start-frame feature positions, which are never changed, so each frame's
      /// reference can be rebuilt as start position plus running displacement.
      /// </summary>
      private PointF[] _refInputFeaturesArray_Original;  //$ new copy of initial feature locations - needed b'cuz we change _refInputFeaturesArray during processing
      private Image<Gray, byte> _roiImageGray;

      private double[] _amplitudeDataX;
      private double[] _amplitudeDataY;
      private bool[] _error;

      /// <summary>
      /// Each segment is a run of frames without tracking errors that passed the segment's own
      /// validity rule.
      /// </summary>
      private TransPathSegment[] _segments;     //$ represents portion(s) of the image set where the target was trackable
      private int _activeSegmentIdx;            //$ specifies which segment the initial frame was in

      private double[] _pixDataX;
      private double[] _pixDataY;

      private PointF[][] _pixFeatureLocs;

      const double MILS_PER_FOOT = 12000;
      const double MILS_PER_METER = 39370.1;

      private bool _externalAbort;

      private int _percentComplete;
      private IProgress<int> _progress = null;
      private CancellationTokenSource _cts = null;     //$ added for cancellation ability

      /// <summary>
      /// Tracking in one direction stops after more than this many failed frames in a row. A single
      /// success resets the count.
      /// </summary>
      private const int MAX_CUM_ERRORS = 10;
      private int _cumErrForward;
      private int _cumErrReverse;


      // These two help set the new ROI
      private static double _increasePercent = 0.25;
      /// <summary>
      /// ExpandROI grows each side by half of this fraction of the ROI size, but never by more than
      /// _thresholdPercent of the frame size.
      /// </summary>
      private static double _thresholdPercent = 0.02;

      // Nine-term, symmetric Henderson filter
      //$ Nine-term: https://support.sas.com/rnd/app/studio/Henderson9Excel/Henderson9.html
      //$ wiki, sum approx 1.002: https://en.wikipedia.org/wiki/Henderson_moving_average
      private double[] h9_sym = new double[] { -0.0407, -0.0099, 0.1185, 0.2666, 0.3311, 0.2666, 0.1185, -0.0099, -0.0407 }; //$ smoothing filter (9-term) symmetric

      /// <summary>
      /// The logger is only stored here.
      /// </summary>
      public ProcessTransDispl(LorraRex.QUAVIREX_log logger)
      {
         _logger = logger;
      }

      /// <summary>
      /// Returns Success, Cancelled or Failure and never throws. All result arrays are sized to
      /// TotalNumImages and indexed by frame number. The feature array is copied first because
      /// tracking writes into the caller's array.
      /// </summary>
      public async Task<Result> PerformCalculations(ImageAccess.ImageFileAccess imageFileAccess, ImageAccess.RecordingProperties recProps, int iniFrameIdx, enFeatureType featType,
                                                    int maxIterations, double flowEpsilon, int searchSize, int maxLevels, int numFeatures, Point roiPnt, Size roiSize,
                                                    PointF[] refInputFeaturesArray, Image<Gray, byte> roiImageGray, double distance, string distanceName,
                                                    enDistanceUnits distanceUnit, double focalLength, double pixelSize, IProgress<int> progress)
      {
         try
         {
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _featType = featType;
            _maxIterations = maxIterations;
            _flowEpsilon = flowEpsilon;
            _searchSize = searchSize;
            _maxLevels = maxLevels;
            _numFeatures = numFeatures;
            _iniFrameIdx = iniFrameIdx;

            _roiPnt = roiPnt;
            _roiSize = roiSize;
            _refInputFeaturesArray = refInputFeaturesArray;

            //$ new copy of initial feature locations - needed b'cuz we change _refInputFeaturesArray during processing
            _refInputFeaturesArray_Original = new PointF[_refInputFeaturesArray.Length];
            for (int idx = 0; idx < (_refInputFeaturesArray.Length); idx++)
            {
               _refInputFeaturesArray_Original[idx] = new PointF(_refInputFeaturesArray[idx].X, _refInputFeaturesArray[idx].Y);
            }

            _roiImageGray = roiImageGray;
            _distance = distance;
            _distanceName = distanceName;
            _distanceUnit = distanceUnit;
            _focalLength = focalLength;
            _pixelSize = pixelSize;

            _externalAbort = false;

            _amplitudeDataX = new double[_recProps.TotalNumImages];
            _amplitudeDataY = new double[_recProps.TotalNumImages];
            _error = new bool[_recProps.TotalNumImages];

            _segments = null;        //$ segments for determining valid range
            _activeSegmentIdx = -1;  //$ specify current segment, -1 represents "undefined"

            _pixDataX = new double[_recProps.TotalNumImages];
            _pixDataY = new double[_recProps.TotalNumImages];

            _pixFeatureLocs = new PointF[_recProps.TotalNumImages][];

            _percentComplete = 0;
            _progress = progress;
            _cts = new CancellationTokenSource();   //$ added for cancelllation support

            // The work runs on a pool thread. A cancel leaves the arrays partly filled, and the
            // check below turns that into Result.Cancelled.
            await Task.Run(ProcessImages, _cts.Token).ConfigureAwait(false);  //$ pass token so task can monitor for cancellation

            if (_cts.Token.IsCancellationRequested)
            {
               return Result.Cancelled;
            }

            return Result.Success;
         }
         catch (Exception)
         {
            return Result.Failure;
         }
         finally
         {
            // The source is disposed and nulled, so AbortDispCalcs called after this point does
            // nothing.
            _cts?.Dispose();
            _cts = null;
         }
      }

      // this occurs in an independent thread using Task.Run
      //$ This is what does the calculation work
      private void ProcessImages()
      {
         if (_cts == null)
         {
            throw new NullReferenceException(nameof(_cts));
         }

         int imagesProcessed = 0;

         double recordingDistanceInMils;
         // The unit is taken from the recording properties, not from the distanceUnit argument.
         if (_recProps.DistanceUnits == enDistanceUnits.eFeet)
         {
            recordingDistanceInMils = _distance * MILS_PER_FOOT;
         }
         else
         {
            recordingDistanceInMils = _distance * MILS_PER_METER;
         }
         // Gives mils per pixel of image motion. Example: 10 feet = 120000 mils, pixel size 5,
         // focal length 25: 120000 * 0.005 / 25 = 24 mils per pixel.
         double convFactor = recordingDistanceInMils * (_pixelSize / 1000) / _focalLength;

         _cumErrForward = 0;
         _cumErrReverse = 0;

         // The start frame itself is never tracked. It keeps zero displacement, so it is the
         // reference for both directions.
         if (_iniFrameIdx < (_recProps.TotalNumImages - 1))
         {
            for (int i = _iniFrameIdx + 1; i < _recProps.TotalNumImages; i++)
            {
               if (_cts.IsCancellationRequested) { return; }

               // i starts at _iniFrameIdx + 1, so it is at least 1 here.
               if (i != 0)
               {
                  CalculateDisplacementForward(i, convFactor);
                  //$ if there are too many errors, we may have lost the target so abort further processing (bail out early)
                  // The frames left untracked are marked as errors, like the lost frames before them.
                  if (_cumErrForward > MAX_CUM_ERRORS) { for (int j = i + 1; j < _error.Length; j++) { _error[j] = true; } break; }
                  // imagesProcessed is a local used on one thread. Interlocked only makes each
                  // increment atomic.
                  Interlocked.Increment(ref imagesProcessed);
                  UpdateProgress(imagesProcessed, _recProps.TotalNumImages);
               }
            }
         }

         //$ reset back to initial starting feature location so we can process backwards in time as well
         for (int i = 0; i < _refInputFeaturesArray.Length; i++)
         {
            // Backward tracking must start from the start-frame position, not from where forward
            // tracking ended.
            _refInputFeaturesArray[i] = new PointF(_refInputFeaturesArray_Original[i].X, _refInputFeaturesArray_Original[i].Y);
         }

         // The backward pass fills the frames before the start frame down to frame 1. Frame 0 is
         // filled below by copying frame 1.
         if (_iniFrameIdx > 1)
         {
            for (int i = _iniFrameIdx - 1; i > 0; i--)
            {
               if (_cts.IsCancellationRequested) { return; }

               CalculateDisplacementReverse(i, convFactor);
               //$ if there are too many errors, we may have lost the target so abort further processing (bail out early)
               if (_cumErrReverse > MAX_CUM_ERRORS) { for (int j = i - 1; j >= 0; j--) { _error[j] = true; } break; }
               Interlocked.Increment(ref imagesProcessed);
               UpdateProgress(imagesProcessed, _recProps.TotalNumImages);
            }
         }

         // copy first values since they won't be calculated
         _amplitudeDataX[0] = _amplitudeDataX[1];
         _amplitudeDataY[0] = _amplitudeDataY[1];
         _pixDataX[0] = _pixDataX[1];
         _pixDataY[0] = _pixDataY[1];

         double total = 0;
         double totalY = 0;
         for (int i = 0; i < _amplitudeDataX.Length; i++)
         {
            total += _amplitudeDataX[i];
            totalY += _amplitudeDataY[i];
         }

         if (_cts.IsCancellationRequested) { return; }

         // The mean is taken over every frame, including error frames and frames never reached,
         // which count as zero. Only non-error frames have it subtracted.
         double mean = total / _amplitudeDataX.Length;
         double meanY = totalY / _amplitudeDataY.Length;

         for (int i = 0; i < _amplitudeDataX.Length; i++)
         {
            if (_error[i] == false)    //$ added check because we needed to compensate for error items but only on non-error points
            {
               _amplitudeDataX[i] -= mean;
               _amplitudeDataY[i] -= meanY;
            }
         }

         try
         {
            // Any exception here is caught and discarded, and _segments stays null, which then
            // makes the Get*Data outputs all zero.
            List<TransPathSegment> segmentList = FindPathSegments(_error);

            //$ set up path segments for display
            if (segmentList != null && segmentList.Count > 0)
            {
               _segments = segmentList.ToArray();
               _activeSegmentIdx = LocatePrimarySegment(_iniFrameIdx, _segments);
            }
            else
            {
               _segments = null;
            }
         }
         catch (Exception err)
         {
            err.ToString();
         }
         finally
         {
            // Makes sure listeners see 100 even when a pass stopped early on errors.
            if (_percentComplete < 100) _progress?.Report(100);
         }
      }

      private void UpdateProgress(int imagesProcessed, uint totalImages)
      {
         // Example: 37 of 200 images gives 18. Progress is only reported when it rises, and never
         // above 100.
         int percentComplete = (int)(((double)imagesProcessed / (double)totalImages) * 100);
         if (percentComplete > _percentComplete)
         {
            _percentComplete = percentComplete;
            if (_percentComplete <= 100)
            {
               _progress?.Report(_percentComplete);
            }
         }
      }

      /// <summary>
      /// Tracks the point from frame idx - 1 to frame idx inside an ROI-sized cutout centred on its
      /// current position. On success it stores the running displacement at idx. Y is stored as
      /// positive upward.
      /// </summary>
      public void CalculateDisplacementForward(int idx, double factor)
      {
         PointF[] refInputFeatures = new PointF[1] { _refInputFeaturesArray[0] };

         int cutoutX;
         // Centres the cutout on the tracked point and clamps it to the frame. Example: ROI at x
         // 100, point at 20, width 40: 100 + 20 - 20 = 100, so cutoutX is 100.
         if ((_roiPnt.X + refInputFeatures[0].X - (_roiSize.Width / 2)) > 0)
         {
            if ((_roiPnt.X + refInputFeatures[0].X + (_roiSize.Width / 2)) < _recProps.Width)
            {
               cutoutX = (int)(_roiPnt.X + refInputFeatures[0].X - (_roiSize.Width / 2));
            }
            else
            {
               cutoutX = _recProps.Width - _roiSize.Width;
            }
         }
         else
         {
            cutoutX = 0;
         }

         int cutoutY;
         if ((_roiPnt.Y + refInputFeatures[0].Y - (_roiSize.Height / 2)) > 0)
         {
            if ((_roiPnt.Y + refInputFeatures[0].Y + (_roiSize.Height / 2)) < _recProps.Height)
            {
               cutoutY = (int)(_roiPnt.Y + refInputFeatures[0].Y - (_roiSize.Height / 2));
            }
            else
            {
               cutoutY = _recProps.Height - _roiSize.Height;
            }
         }
         else
         {
            cutoutY = 0;
         }

         PointF[] refFeaturesArray;
         // Converts the point from ROI coordinates to cutout coordinates. With the example above,
         // 20 + (100 - 100) = 20.
         refFeaturesArray = new PointF[1] { new PointF((_refInputFeaturesArray[0].X + (_roiPnt.X - cutoutX)), (_refInputFeaturesArray[0].Y + (_roiPnt.Y - cutoutY))) };

         Point cutoutLoc = new Point(cutoutX, cutoutY);

         Image<Gray, byte> refROI = new Image<Gray, byte>(_roiSize);
         // Both frames are read at the same cutout location, so any shift the flow finds is motion
         // between the frames.
         _imageFileAccess.ReadImageROI((UInt16)(idx - 1), _recProps, cutoutLoc, _roiSize, true, out refROI);

         int iWidth = refROI.Width;

         if (refROI.Cols != iWidth)
         {
            return;
         }

         Image<Gray, byte> curROI = new Image<Gray, byte>(_roiSize);
         _imageFileAccess.ReadImageROI((UInt16)(idx), _recProps, cutoutLoc, _roiSize, true, out curROI);

         if (curROI.Cols != iWidth)
         {
            return;
         }

         PointF[] newFeaturesArray;
         byte[] status;
         float[] trackingError;

         // Both images must share size and type. status[i] == 1 marks a point that was found.
         CvInvoke.CalcOpticalFlowPyrLK(refROI, curROI, refFeaturesArray, new Size(_searchSize, _searchSize),
                                      _maxLevels, new MCvTermCriteria(_maxIterations, _flowEpsilon),
                                      out newFeaturesArray, out status, out trackingError, LKFlowFlag.LkGetMinEigenvals);


         List<PointF> inList = new List<PointF>();
         List<PointF> outList = new List<PointF>();
         for (int i = 0; i < status.Length; i++)
         {
            if (status[i] == 1)
            {
               inList.Add(refFeaturesArray[i]);
               outList.Add(newFeaturesArray[i]);
            }
         }

         if (inList.Count > 0)
         {
            PointF[] inFeatures = inList.ToArray();
            PointF[] outFeatures = outList.ToArray();
            float total = 0;
            float totalY = 0;
            double pixDataXOffset = 0;
            double pixDataYOffset = 0;
            // Adds the previous frame's running total, so each entry is displacement since the
            // start frame. Frame idx - 1 is the start frame or was set on the pass before.
            if (idx > 1)
            {
               pixDataXOffset = _pixDataX[idx - 1];
               pixDataYOffset = _pixDataY[idx - 1];
            }
            for (int i = 0; i < outFeatures.Length; i++)
            {
               total += ((float)pixDataXOffset + (outFeatures[i].X - inFeatures[i].X));
               // Image Y grows downward. The previous Y total is negated here, and the sum is
               // negated back below. Example: previous 3, step dy = -2 (moved up): -(-3 - 2) = 5.
               totalY += ((float)-pixDataYOffset + (outFeatures[i].Y - inFeatures[i].Y));
            }

            _pixDataX[idx] = total / outFeatures.Length;
            _pixDataY[idx] = -1.0f * totalY / outFeatures.Length;

            _pixFeatureLocs[idx] = null;
            if (outFeatures != null && outFeatures.Length != 0)
            {
               _pixFeatureLocs[idx] = new PointF[outFeatures.Length];
               for (int i = 0; i < outFeatures.Length; i++)
               {
                  // Stored in full-frame coordinates by adding back the cutout origin.
                  _pixFeatureLocs[idx][i] = new PointF(outFeatures[i].X + cutoutX, outFeatures[i].Y + cutoutY);
               }
            }

            //$ update reference features
            for (int i = 0; i < _refInputFeaturesArray.Length; i++)
            {
               // X adds the displacement. Y subtracts it, because _pixDataY is positive upward
               // while image rows grow downward.
               PointF temp = new PointF(_refInputFeaturesArray_Original[i].X + (float)_pixDataX[idx],
                                        _refInputFeaturesArray_Original[i].Y - (float)_pixDataY[idx]);
               _refInputFeaturesArray[i] = temp;
            }

            _amplitudeDataX[idx] = _pixDataX[idx] * factor;
            _amplitudeDataY[idx] = _pixDataY[idx] * factor;
            _error[idx] = false;
            _cumErrForward = 0;
         }
         else
         {
            // The frame takes the previous frame's running total, so the next frame builds on
            // the motion tracked so far.
            _pixDataX[idx] = _pixDataX[idx - 1];
            _pixDataY[idx] = _pixDataY[idx - 1];
            _error[idx] = true;
            _cumErrForward++;
         }
      }

      /// <summary>
      /// Mirror of the forward step. It tracks from frame idx + 1 to idx, stores the result at idx,
      /// and chains from the total at idx + 1.
      /// </summary>
      public void CalculateDisplacementReverse(int idx, double factor)
      {
         PointF[] refInputFeatures = new PointF[1] { _refInputFeaturesArray[0] };

         int cutoutX;
         if ((_roiPnt.X + refInputFeatures[0].X - (_roiSize.Width / 2)) > 0)
         {
            if ((_roiPnt.X + refInputFeatures[0].X + (_roiSize.Width / 2)) < _recProps.Width)
            {
               cutoutX = (int)(_roiPnt.X + refInputFeatures[0].X - (_roiSize.Width / 2));
            }
            else
            {
               cutoutX = _recProps.Width - _roiSize.Width;
            }
         }
         else
         {
            cutoutX = 0;
         }

         int cutoutY;
         if ((_roiPnt.Y + refInputFeatures[0].Y - (_roiSize.Height / 2)) > 0)
         {
            if ((_roiPnt.Y + refInputFeatures[0].Y + (_roiSize.Height / 2)) < _recProps.Height)
            {
               cutoutY = (int)(_roiPnt.Y + refInputFeatures[0].Y - (_roiSize.Height / 2));
            }
            else
            {
               cutoutY = _recProps.Height - _roiSize.Height;
            }
         }
         else
         {
            cutoutY = 0;
         }

         PointF[] refFeaturesArray;
         refFeaturesArray = new PointF[1] { new PointF((_refInputFeaturesArray[0].X + (_roiPnt.X - cutoutX)), (_refInputFeaturesArray[0].Y + (_roiPnt.Y - cutoutY))) };

         Point cutoutLoc = new Point(cutoutX, cutoutY);

         Image<Gray, byte> refROI = new Image<Gray, byte>(_roiSize);
         // The reference is the later frame. The flow measures motion going back in time.
         _imageFileAccess.ReadImageROI((UInt16)(idx + 1), _recProps, cutoutLoc, _roiSize, true, out refROI);

         int iWidth = refROI.Width;

         if (refROI.Cols != iWidth)
         {
            return;
         }

         Image<Gray, byte> curROI = new Image<Gray, byte>(_roiSize);
         _imageFileAccess.ReadImageROI((UInt16)(idx), _recProps, cutoutLoc, _roiSize, true, out curROI);

         if (curROI.Cols != iWidth)
         {
            return;
         }
         
         PointF[] newFeaturesArray;
         byte[] status;
         float[] trackingError;

         CvInvoke.CalcOpticalFlowPyrLK(refROI, curROI, refFeaturesArray, new Size(_searchSize, _searchSize), 
                                       _maxLevels, new MCvTermCriteria(_maxIterations, _flowEpsilon), 
                                       out newFeaturesArray, out status, out trackingError, LKFlowFlag.LkGetMinEigenvals);

         List<PointF> inList = new List<PointF>();
         List<PointF> outList = new List<PointF>();
         for (int i = 0; i < status.Length; i++)
         {
            if (status[i] == 1)
            {
               inList.Add(refFeaturesArray[i]);
               outList.Add(newFeaturesArray[i]);
            }
         }

         if (inList.Count > 0)
         {
            PointF[] inFeatures = inList.ToArray();
            PointF[] outFeatures = outList.ToArray();
            float total = 0;
            float totalY = 0;
            double pixDataXOffset = 0;
            double pixDataYOffset = 0;
            // Near the end of the recording no offset is added. The start frame's own entry is
            // zero, so the first backward step starts from zero.
            if (idx < (_recProps.TotalNumImages - 2))
            {
               pixDataXOffset = _pixDataX[idx + 1];
               pixDataYOffset = _pixDataY[idx + 1];
            }
            for (int i = 0; i < outFeatures.Length; i++)
            {
               total += ((float)pixDataXOffset + (outFeatures[i].X - inFeatures[i].X));
               totalY += ((float)-pixDataYOffset + (outFeatures[i].Y - inFeatures[i].Y));
            }

            _pixDataX[idx] = total / outFeatures.Length;
            _pixDataY[idx] = -1.0f * totalY / outFeatures.Length;

            _pixFeatureLocs[idx] = null;
            if (outFeatures != null && outFeatures.Length != 0)
            {
               _pixFeatureLocs[idx] = new PointF[outFeatures.Length];
               for (int i = 0; i < outFeatures.Length; i++)
               {
                  _pixFeatureLocs[idx][i] = new PointF(outFeatures[i].X + cutoutX, outFeatures[i].Y + cutoutY);
               }
            }

            //$ update reference features
            for (int i = 0; i < _refInputFeaturesArray.Length; i++)
            {
               PointF temp = new PointF(_refInputFeaturesArray_Original[i].X + (float)_pixDataX[idx],
                                        _refInputFeaturesArray_Original[i].Y - (float)_pixDataY[idx]);
               _refInputFeaturesArray[i] = temp;
            }

            _amplitudeDataX[idx] = _pixDataX[idx] * factor;
            _amplitudeDataY[idx] = _pixDataY[idx] * factor;
            _error[idx] = false;
            _cumErrReverse = 0;
         }
         else
         {
            _pixDataX[idx] = _pixDataX[idx + 1];
            _pixDataY[idx] = _pixDataY[idx + 1];
            _error[idx] = true;
            _cumErrReverse++;
         }
      }

      //$ outputs amplitude data, only within the path segments
      public void GetData(out float[] amplitudeDataX, out float[] amplitudeDataY, out bool[] error)
      {
         amplitudeDataX = new float[_amplitudeDataX.Length];
         amplitudeDataY = new float[_amplitudeDataX.Length];
         if (_segments != null)
         {
            foreach (var seg in _segments)
            {
               //this copy is only valid in the path segment for now
               for (int i = seg.PathStartIdx; i <= seg.PathEndIdx; i++)
               {
                  amplitudeDataX[i] = (float)_amplitudeDataX[i];
                  amplitudeDataY[i] = (float)_amplitudeDataY[i];
               }
            }
         }

         error = _error;
      }

      /// <summary>
      /// Smoothing runs per data segment, so the filter never mixes frames across a tracking gap.
      /// </summary>
      public void GetSmoothedData(out float[] smoothedDataX, out float[] smoothedDataY)
      {
         smoothedDataX = new float[_amplitudeDataX.Length];
         smoothedDataY = new float[_amplitudeDataX.Length];

         //Ninth term symmetric filter
         if (_segments != null)
         {
            foreach (var seg in _segments)
            {
               ApplyHenderson_Nine(_amplitudeDataX, seg.DataStartIdx, seg.DataEndIdx, ref smoothedDataX);
               ApplyHenderson_Nine(_amplitudeDataY, seg.DataStartIdx, seg.DataEndIdx, ref smoothedDataY);
            }
         }
      }

      public void GetPathData(out float[] imgX, out float[] imgY, out TransPathSegment[] pathSegs, out int activeSeg)
      {
         pathSegs = _segments;
         activeSeg = _activeSegmentIdx;

         imgX = new float[_pixDataX.Length];
         imgY = new float[_pixDataX.Length];

         for (int i = 0; i < _pixDataX.Length; i++)
         {
            if (_error[i] == false)
            {
               // Gives full-frame positions of the first feature. Error frames stay at zero.
               imgX[i] = (_roiPnt.X + _refInputFeaturesArray_Original[0].X + (float)_pixDataX[i]);
               imgY[i] = (_roiPnt.Y + _refInputFeaturesArray_Original[0].Y - (float)_pixDataY[i]);
            }
         }
      }

      /// <summary>
      /// Smooths the path of the ROI centre plus displacement, not of the feature point used by
      /// GetPathData.
      /// </summary>
      public void GetSmoothedPathData(out float[] smImgX, out float[] smImgY, out TransPathSegment[] pathSegs, out int activeSeg) 
      { 
         pathSegs = _segments; 
         activeSeg= _activeSegmentIdx; 

         double [] tempImgX = new double[_pixDataX.Length]; 
         double [] tempImgY = new double[_pixDataX.Length]; 
         
         smImgX= new float[tempImgX.Length];            
         smImgY= new float[tempImgX.Length];            

         for (int i = 0; i < _pixDataX.Length; i++) 
         { 
            if (_error[i] == false) 
            { 
               tempImgX[i] = (_roiPnt.X + _roiSize.Width / 2d + _pixDataX[i]); 
               tempImgY[i] = (_roiPnt.Y + _roiSize.Height / 2d - _pixDataY[i]); 
            } 
         } 

         //$ Ninth term symmetric filter 
         if (_segments != null) 
         { 
            foreach (var seg in _segments) 
            { 
               ApplyHenderson_Nine(tempImgX, seg.DataStartIdx, seg.DataEndIdx, ref smImgX); 
               ApplyHenderson_Nine(tempImgY, seg.DataStartIdx, seg.DataEndIdx, ref smImgY); 
            } 
         } 
      }

      public void GetFeatureData(out PointF[][] featureLocs)
      {
         // Each frame's points are copied into new arrays. Error frames and untracked frames are
         // left null.
         int length = _pixFeatureLocs.GetLength(0);
         featureLocs = new PointF[length][];

         for (int i = 0; i < length; i++)
         {
            if (_error[i] == false && _pixFeatureLocs[i] != null)
            {
               featureLocs[i] = new PointF[_pixFeatureLocs[i].Length];
               _pixFeatureLocs[i].CopyTo(featureLocs[i], 0);
            }
         }
      }

      //9-term symmetric Henderson filter
      //$ smooths the track on X & Y

      //$ NOTE: This filter does not cause any time shift in the result

      // the coefficients are applied symmetrically around the nth point, 
      // so all the time delays cancel, but that's only workable in the bulk of the track where all points exist
      public void ApplyHenderson_Nine(double[] input, int first, int last, ref float[] result)
      {
         //$ the data sets should be the same size 
         if (result.Length != input.Length)
         {
            throw new ArgumentException("ProcessTransDispl.ApplyHenderson_Nine - array length mismatch");
         }

         int N = (1 + last - first);
         for (int count = 0; count < N; count++)
         {
            try
            {
               double acc = 0;   //$ var to accumulate filtered result

               int idx = 0;
               if (count >= 4 && count <= (N - 5))
               {
                  for (idx = 0; idx < h9_sym.Length; idx++)
                  {
                     // The window is centred on first + count, with taps from -4 to +4.
                     acc += input[(first + count) - 4 + idx] * h9_sym[idx];
                  }
               }

               result[count + first] = (float)acc;
            }
            catch (Exception e)
            {
               string message = e.Message;
               throw e;
            }
         }
      }

      //$ Cancellation logic
      public void AbortDispCalcs()
      {
         _externalAbort = true;
         _cts?.Cancel();
      }

      /// <summary>
      /// Returns points in the coordinates of the given image, or null when nothing usable was
      /// found. The Harris modes also return null when too many pixels pass.
      /// </summary>
      public static PointF[] FindFeatures(enFeatureType featType, Image<Gray, byte> imageForFeaturesGray, int numFeatures)
      {
         PointF[] features = null;

         if (featType == enFeatureType.eGFTT)
         {
            // GoodFeaturesToTrack: maximum number of features, quality of corners, minimum distance between corners, gradient computation aperture
            GFTTDetector det = new GFTTDetector(numFeatures, 0.01, 1.0, 3, false, 0.04);
            MKeyPoint[] findPts = null;
            try
            {
               findPts = det.Detect(imageForFeaturesGray, null);
            }
            catch (Exception err)
            {
               string temp = err.ToString();
            }

            // If Detect throws, findPts stays null.
            features = new PointF[findPts.Length];
            for (int i = 0; i < findPts.Length; i++) { features[i] = findPts[i].Point; }
         }
         else if ((featType == enFeatureType.eHarrisPeak) || (featType == enFeatureType.eHarrisPeak5))
         {
            //$ from OpenCV "You can use that function as: dst = cornerHarris(src, 2, 3, 0.04);", function signature: public static void CornerHarris (IInputArray src, IOutputArray dst, int blockSize, int apertureSize, double k, BorderType borderType = BorderType.Default)
            Mat respMat = new Mat(imageForFeaturesGray.Size, DepthType.Cv32F, 1);
            // Uses block size 5, Sobel aperture 3 and k 0.04. The response map is float and needs
            // its own Mat.
            CvInvoke.CornerHarris(imageForFeaturesGray, respMat, 5, 3, 0.04, BorderType.Reflect101);

            Image<Gray, float> respImageF = respMat.ToImage<Gray, float>(false);
            double min = 0, max = 0;
            Point minLoc = new Point(0, 0), maxLoc = new Point(0, 0);
            CvInvoke.MinMaxLoc(respMat, ref min, ref max, ref minLoc, ref maxLoc);

            // The response falls outside 0..255 (negative at edges), so the conversion stretches
            // its min..max onto 0..255 and the peak becomes 255.
            Image<Gray, byte> resultImage = respImageF.Convert<Gray, byte>();

            List<PointF> pointList = new List<PointF>();
            if (featType == enFeatureType.eHarrisPeak)
            {
               pointList.Add(new PointF(maxLoc.X, maxLoc.Y));
            }
            else if (featType == enFeatureType.eHarrisPeak5)
            {
               // 90% max value threshold
               byte thresh = (byte)((resultImage.Data[maxLoc.Y, maxLoc.X, 0]) * 0.9);
               for (int y = 0; y < resultImage.Rows; y++)
               {
                  for (int x = 0; x < resultImage.Cols; x++)
                  {
                     if (resultImage.Data[y, x, 0] > thresh) { pointList.Add(new PointF(x, y)); }
                  }
               }
            }
            // A response that floods the image is treated as no usable feature. Example: for
            // 100x100 the limit is 500 points.
            if (pointList.Count < ((resultImage.Rows * resultImage.Cols) / 20))
            {
               features = new PointF[pointList.Count];
               for (int i = 0; i < features.Length; i++) { features[i] = new PointF(pointList[i].X, pointList[i].Y); }
            }
            else { return null; }
         }
         else if (featType == enFeatureType.eLineVert)
         {
            Image<Gray, byte> edges = new Image<Gray, byte>(new Size(imageForFeaturesGray.Width, imageForFeaturesGray.Height));
            // The image is inverted first, so dark lines become the white foreground. A negative C
            // keeps only pixels brighter than the local mean plus 2.
            CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, edges, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary, 15, -2); // used -2 vs 3

            Image<Gray, byte> cleanEdge = edges.Clone();

            int size = cleanEdge.Cols / 5;
            // The element is Cols/5 wide and 1 tall. Erode then dilate keeps only horizontal runs
            // at least that long, and each column scan below finds where those runs cross it.
            var vStructure = CvInvoke.GetStructuringElement(ElementShape.Rectangle, new Size(size, 1), new Point(-1, -1));

            //remove background lines
            CvInvoke.Erode(cleanEdge, cleanEdge, vStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));
            CvInvoke.Dilate(cleanEdge, cleanEdge, vStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));

            Image<Gray, byte> blur = cleanEdge.Clone();
            CvInvoke.Blur(blur, blur, new Size(2, 2), new Point(-1, -1), BorderType.Reflect101);

            List<PointF> pointList = new List<PointF>();
            for (int col = 0; col < blur.Cols; col++)
            {
               bool findTopEdge = false;
               int topIdx = 0;
               int bottomIdx = 0;
               for (int row = 0; row < blur.Rows; row++)
               {
                  // Only pixels that are still 255 after blurring count, which is the run's
                  // interior.
                  if (blur.Data[row, col, 0] == 255)
                  {
                     if (findTopEdge == false)
                     {
                        findTopEdge = true;
                        topIdx = row;
                     }
                  }
                  else
                  {
                     if (findTopEdge)
                     {
                        bottomIdx = row - 1;
                        if (topIdx == bottomIdx)
                        {
                           // A one-pixel run records the current row, which is the row below the
                           // run.
                           pointList.Add(new PointF(col, row));
                        }
                        else
                        {
                           int diff = bottomIdx - topIdx;
                           int row2 = topIdx + (diff / 2);
                           // Takes the midpoint of the run, using integer division.
                           pointList.Add(new PointF(col, row2));
                        }
                        findTopEdge = false;
                     }
                  }
               }
            }

            if (pointList.Count == 0) { return null; }
            features = new PointF[pointList.Count];
            for (int i = 0; i < pointList.Count; i++) { features[i] = pointList[i]; }
         }
         else // eLineHoriz
         {
            Image<Gray, byte> edges = new Image<Gray, byte>(new Size(imageForFeaturesGray.Width, imageForFeaturesGray.Height));
            CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, edges, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary, 15, -2); // used -2 vs 3

            Image<Gray, byte> cleanEdge = edges.Clone();

            // Transposed version of the branch above. The element is 1 wide and Rows/5 tall, and
            // each row is scanned for vertical runs.
            int size = cleanEdge.Rows / 5;

            var hStructure = CvInvoke.GetStructuringElement(ElementShape.Rectangle, new Size(1, size), new Point(-1, -1));

            //remove background lines
            CvInvoke.Erode(cleanEdge, cleanEdge, hStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));
            CvInvoke.Dilate(cleanEdge, cleanEdge, hStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));

            Image<Gray, byte> blur = cleanEdge.Clone();
            CvInvoke.Blur(blur, blur, new Size(2, 2), new Point(-1, -1), BorderType.Reflect101);

            List<PointF> pointList = new List<PointF>();
            for (int row = 0; row < blur.Rows; row++)
            {
               bool findTopEdge = false;
               int topIdx = 0;
               int bottomIdx = 0;
               for (int col = 0; col < blur.Cols; col++)
               {
                  if (blur.Data[row, col, 0] == 255)
                  {
                     if (findTopEdge == false)
                     {
                        findTopEdge = true;
                        topIdx = col;
                     }
                  }
                  else
                  {
                     if (findTopEdge)
                     {
                        bottomIdx = col - 1;
                        if (topIdx == bottomIdx)
                        {
                           pointList.Add(new PointF(col, row));
                        }
                        else
                        {
                           int diff = bottomIdx - topIdx;
                           int col2 = topIdx + (diff / 2);
                           pointList.Add(new PointF(col2, row));
                        }
                        findTopEdge = false;
                     }
                  }
               }
            }

            if (pointList.Count == 0) { return null; }
            features = new PointF[pointList.Count];
            for (int i = 0; i < pointList.Count; i++) { features[i] = pointList[i]; }
         }

         return features;
      }

      /// <summary>
      /// Grows the ROI on each side, clamped to the frame. Example: width 200 gives round(25) = 25,
      /// capped at 640 * 0.02 = 12. Left moves 12 and width grows by 24 unless that passes the
      /// frame edge.
      /// </summary>
      public static void ExpandROI(Size roiSize, Point roiLoc, Size maxSize, out Size newRoiSize, out Point newRoiLoc)
      {
         // Width
         int xDiff = (int)Math.Round(roiSize.Width * _increasePercent / 2);
         if (xDiff > (maxSize.Width * _thresholdPercent)) { xDiff = (int)(maxSize.Width * _thresholdPercent); }
         int locX;
         if (roiLoc.X - xDiff > 0) { locX = roiLoc.X - xDiff; }
         else { locX = 0; }

         int wide;
         if ((roiLoc.X + roiSize.Width + xDiff * 2) < maxSize.Width) { wide = roiSize.Width + (xDiff * 2); }
         else { wide = (maxSize.Width - locX); }

         // Height
         int yDiff = (int)Math.Round(roiSize.Height * _increasePercent / 2);
         if (yDiff > (maxSize.Height * _thresholdPercent)) { yDiff = (int)(maxSize.Height * _thresholdPercent); }
         int locY;
         if (roiLoc.Y - yDiff > 0) { locY = roiLoc.Y - yDiff; }
         else { locY = 0; }
         int high;
         if ((roiLoc.Y + roiSize.Height + yDiff * 2) < maxSize.Height) { high = roiSize.Height + (yDiff * 2); }
         else { high = (maxSize.Height - roiLoc.Y); }

         newRoiSize = new Size(wide, high);
         newRoiLoc = new Point(locX, locY);
      }

      // could be moved to a utility class
      public static List<TransPathSegment> FindPathSegments(bool[] transErrors)
      {
         if (transErrors == null || transErrors.Length < TransPathSegment.MinimumSegmentPoints)   //$ needs enough valid points to become valid segment
         {
            return null;
         }

         List<TransPathSegment> segList = new List<TransPathSegment>();   //$ a list to hold 0 or more segments

         TransPathSegment inProgressSeg = null;

         for (int j = 0; j < transErrors.Length; j++)
         {
            if (transErrors[j] == false) //$ no tracking error on this sample (data)
            {
               if (inProgressSeg == null)
               {
                  // A segment opened here covers at least frame j. Later good frames extend
                  // DataEndIdx.
                  inProgressSeg = new TransPathSegment(j);  //$ no current segment in progress, so start a new one and init its start idx
               }
               else
               {
                  inProgressSeg.DataEndIdx = j;  //$ else update existing segment
               }
               continue;
            }
            else        //$ transErrors[j] == true     //$  we have an error at this index
            {
               if (inProgressSeg != null)       //$ if there is a segment in progress,
               {                                 //$   we need to check if we are done collecting it and can finish it off
                  if (inProgressSeg.Valid)
                  {
                     segList.Add(inProgressSeg);  //$   it's valid so finalize it by adding it to the list
                  }
                  inProgressSeg = null;          //$   ... and forget about it by releasing the refence (inProgressSeg becomes NULL)
               }
               else  //$ nothing to do here: skip        //$ if no segment in progress but we did have an error, that's normal, no segment here
               {
                  continue;                             
               }
            }
         }

         // Without this check, a run reaching the last frame would be dropped.
         if (inProgressSeg != null)    //$ a segment may still be in progress at the end of the data
         {
            if (inProgressSeg.Valid)
            {
               segList.Add(inProgressSeg);  //$ this could be only one segment in entire image set
            }
         }

         if (segList.Count <= 0) { return null; }  //$ we'll say there's no data

         //$ else
         return segList;
      }

      //$ sort of like a `get next segment` function
      public static int LocatePrimarySegment(int frameIdx, TransPathSegment[] segments)
      {
         //$ defaults - no segments
         if (segments == null || segments.Length == 0) { return -1; }  //$ has value -1 means no segments or uninitalized, or some other error

         // With one segment, it is returned without the data-range check below.
         if (segments.Length == 1) { return 0; } //$ special case, only one segment

         int result = -1;  //$ special value, meaning result is not assigned yet

         for (int idx = 0; result < 0 && idx < segments.Length; idx++)   //$ find result in PathSeg array
         {
            if (frameIdx < segments[idx].PathStartIdx)
            {
               if (idx > 0)     //$ find the segment with the closest start index
               {
                  int prevGap = frameIdx - segments[idx - 1].PathEndIdx;
                  int nextGap = segments[idx].PathStartIdx - frameIdx;
                  if (prevGap < nextGap)     //$ if the end of former segment is closer in time to the frame idx ...
                  {
                     result = idx - 1;           //$ ... return the former segment
                  }
                  else           //$ else the start of the current segment is closer to frameIdx ...
                  {
                     result = idx;               //$ ... so return the current segment
                  }
               }
               else
               {
                  result = idx;
               }
            }
            else if (frameIdx <= segments[idx].PathEndIdx)       //$ if frameIdx is between segments' start and end times 
            {
               result = idx;
            }
         }

         //$ result is good - but let's be sure it's still within the DataSet segment
         if (result >= 0)
         {
            // The path range can be wider than the data range, and a frame outside the data range
            // gets -1.
            if (frameIdx < segments[result].DataStartIdx || frameIdx > segments[result].DataEndIdx)
            {
               // leave as no segment - it's not between data start and end although the PathSeg contains it
               result = -1;
            }
         }

         return result;
      }
   }
}
