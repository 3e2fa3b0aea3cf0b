/*
 * Measures how image features inside a region of interest move across a range of recorded frames,
 * and produces X and Y displacement waveforms scaled by the target distance, the pixel size and
 * the focal length. A PerformCalculationsAsync overload works out the distance, stores every input
 * in instance fields and runs ProcessImages on the thread pool. Cancel signals the token that the
 * frame loops poll, and the run then returns Aborted. ProcessImages reads one feature frame.
 * Automatic modes find corners or edges and track them through ProcessImages(image, ...); the
 * other modes find shaft features and track them with Farneback optical flow in PerformShaftCalcs.
 * Callers read the outcome afterwards through GetWaveform and GetFeatureInfo, which return the
 * fields the run left behind, so an instance serves one run at a time.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

using ImageAccess;
using LorraRex;
using QUAVIREX.Common;
using QUAVIREX.Segmentation;
using LorraRex.DataAccess;

namespace QUAVIREX.Calculations
{
  public class ProcessDisplacement
  {
    readonly QUAVIREX_log _logger;

    ImageFileAccess _imageFileAccess;
    RecordingProperties _recProps = null;

    Rectangle _roiRect;

    DisplacementHighResCalcs _highResCalcs = null;

    enROICalculationMode _calcMode;
    /// <summary>
    /// Stays -1 until a run stores the caller's distance; it feeds the pixel-to-displacement scale
    /// in both tracking paths.
    /// </summary>
    double _distance = -1.0;
    string _distanceName = string.Empty;
    enDistanceUnits _distanceUnit;

    uint _startFrame;
    uint _endFrame;
    /// <summary>
    /// Count of frames in the inclusive range _startFrame.._endFrame (0..99 gives 100), and the
    /// length of the waveform and error arrays.
    /// </summary>
    uint _numFrames = 0;

    int _frameIdxForFeatures;

    int _roiAdjX = 0;           // ROI adjustment (from top corner) on images which do not have corners
    int _roiAdjY = 0;

    /// <summary>
    /// Set only when DisplacementCalcs reports a feature at the end of a run; _featLocX and
    /// _featLocY then hold full-frame coordinates.
    /// </summary>
    bool _featValid = false;
    int _featIdx = 0;
    float _featLocX = 0.0f;
    float _featLocY = 0.0f;

    /// <summary>
    /// One sample per frame of the run, where index i belongs to frame _startFrame + i.
    /// </summary>
    float[] _waveformX = null;
    float[] _waveformY = null;

    bool[] _errors = null;

    /// <summary>
    /// Mark which axes the last run measured; GetWaveform uses them to decide whether to hand out
    /// each waveform.
    /// </summary>
    bool _foundX = false;
    bool _foundY = false;

    bool _externalAbort = false;

    readonly bool _adjThresh;       // Optional not used
    /// <summary>
    /// Band of the feature frame that serves as the reference for shaft optical flow;
    /// _prvImageForFlow starts equal to it and afterwards holds the previous frame's band.
    /// </summary>
    Image<Gray, byte> _refImageForFlow = null;
    Image<Gray, byte> _prvImageForFlow = null;

    enHighPassFilter _highpassFilter = enHighPassFilter.none;

    /// <summary>
    /// Highest percentage UpdateProgress has reported, so reported progress does not go backwards
    /// within a tracking pass.
    /// </summary>
    int _percentComplete = 0;

    IProgress<int> _progress = null;
    /// <summary>
    /// Replaced by each PerformCalculationsAsync call, so Cancel acts on the latest run.
    /// </summary>
    CancellationTokenSource _cts = null;

    bool _stripeMethod = false;

    public bool Invisibility
    {
      get; set;
    }

    /// <summary>
    /// _adjThresh is fixed to false here and is readonly, so the manual path always crops and
    /// tracks the 8-bit image.
    /// </summary>
    public ProcessDisplacement(QUAVIREX_log logger)
    {
      _logger = logger;
      _adjThresh = false;
    }

    /// <summary>
    /// Uses the container's active distance when there is one, otherwise the recording's own
    /// distance under the default name, and processes every frame from 0 to TotalNumImages - 1.
    /// </summary>
    public Task<Result> PerformCalculationsAsync(ImageFileAccess imageFileAccess, RecordingProperties recProps,
      RecordingDistanceContainer rdc,
      Rectangle roiRect,
      enROICalculationMode calcMode,
      int frameIdxForFeatures, enHighPassFilter highPassFilter, IProgress<int> progress)
    {
      double dist = -1.0;
      string distName = string.Empty;
      enDistanceUnits distUnit = recProps.DistanceUnits;

      dist = recProps.Distance;
      distName = RecordingDistance.DefaultDistanceName;
      distUnit = recProps.DistanceUnits;

      RecordingDistance rd = rdc?.ActiveDistance;
      if (rd != null)
      {
        dist = rd.Distance;
        distName = rd.LocationName;
        distUnit = rd.DistanceUnits;
      }

      return PerformCalculationsAsync(imageFileAccess, recProps, roiRect, dist, distName, distUnit, calcMode, frameIdxForFeatures, 0, recProps.TotalNumImages - 1, highPassFilter, progress);
    }

    /// <summary>
    /// rdc is not consulted here; the explicit distance, name and unit are passed straight through
    /// for the whole recording.
    /// </summary>
    public Task<Result> PerformCalculationsAsync(ImageFileAccess imageFileAccess, RecordingProperties recProps,
      RecordingDistanceContainer rdc,
      Rectangle roiRect,
      double distance, string distanceName, enDistanceUnits distanceUnit,
      enROICalculationMode calcMode,
      int frameIdxForFeatures, enHighPassFilter highPassFilter, IProgress<int> progress)
    {
      return PerformCalculationsAsync(imageFileAccess, recProps, roiRect, distance, distanceName, distanceUnit, calcMode, frameIdxForFeatures, 0, recProps.TotalNumImages - 1, highPassFilter, progress);
    }

    /// <summary>
    /// Resolves the distance the same way as the first overload, but over a caller-chosen inclusive
    /// frame range.
    /// </summary>
    public Task<Result> PerformCalculationsAsync( ImageFileAccess imageFileAccess, RecordingProperties recProps,
      RecordingDistanceContainer rdc,
      Rectangle roiRect,
      enROICalculationMode calcMode,
      int frameIdxForFeatures,
      uint startFrame,
      uint endFrame, enHighPassFilter highPassFilter, IProgress<int> progress)
    {
      double dist = -1.0;
      string distName = string.Empty;
      enDistanceUnits distUnit = recProps.DistanceUnits;

      dist = recProps.Distance;
      distName = RecordingDistance.DefaultDistanceName;
      distUnit = recProps.DistanceUnits;

      RecordingDistance rd = rdc?.ActiveDistance;
      if (rd != null)
      {
        dist = rd.Distance;
        distName = rd.LocationName;
        distUnit = rd.DistanceUnits;
      }

      return PerformCalculationsAsync(imageFileAccess, recProps, roiRect, dist, distName, distUnit, 
                                      calcMode, frameIdxForFeatures, startFrame, endFrame, highPassFilter, progress);
    }

    /// <summary>
    /// Copies every input into instance fields before starting, because ProcessImages and its
    /// helpers read those fields rather than parameters; a second call while a run is active
    /// overwrites them.
    /// </summary>
    public async Task<Result> PerformCalculationsAsync(ImageFileAccess imageFileAccess, RecordingProperties recProps,
      Rectangle roiRect,
      double distance, string distanceName, enDistanceUnits distanceUnit,
      enROICalculationMode calcMode,
      int frameIdxForFeatures,
      uint startFrame,
      uint endFrame,
      enHighPassFilter highPassFilter,
      IProgress<int> progress)
    {
      _imageFileAccess = imageFileAccess;
      _recProps = recProps;

      _roiRect = roiRect;

      _calcMode = calcMode;
      _frameIdxForFeatures = frameIdxForFeatures;

      _startFrame = startFrame;
      _endFrame = endFrame;

      // Inclusive count in unsigned arithmetic: start 10 and end 19 give 10; endFrame must not be
      // below startFrame.
      _numFrames = 1u + _endFrame - _startFrame;

      _externalAbort = false;
      _percentComplete = 0;

      // Optional stereo distance of point.
      _distance = distance;
      _distanceName = distanceName;
      _distanceUnit = distanceUnit;

      _highpassFilter = highPassFilter;

      _percentComplete = 0;
      _progress = progress;

      // A fresh token source per run, so a Cancel aimed at an earlier run does not stop this one.
      _cts = new CancellationTokenSource();

      await Task.Run(() => ProcessImages(), _cts.Token).ConfigureAwait(false);

      // The result reflects only whether cancellation was requested; on cancel the frame loops
      // return early and leave the waveforms partly filled.
      return _cts.Token.IsCancellationRequested ? Result.Aborted : Result.Successful;
    }

    /// <summary>
    /// Only signals the token; the running loops notice it at their next frame.
    /// </summary>
    public void Cancel()
    {
      _cts?.Cancel();
    }

    /// <summary>
    /// Forwarded to every ReadImageROI call in the 8-bit and shaft tracking paths.
    /// </summary>
    public bool StripeMethod
    {
      get => _stripeMethod;
      set => _stripeMethod = value;
    }

    private void ProcessImages()
    {
      // Clears the feature info that DisplacementCalcs gathers during tracking, so the lookup at
      // the end reflects only this run.
      DisplacementCalcs.ResetFeatureInfo();

      _roiAdjX = 0;
      _roiAdjY = 0;

      _featValid = false;

      _waveformX = new float[_numFrames];
      _waveformY = new float[_numFrames];

      _errors = new bool[_numFrames];

      Bitmap bmp = null;
      byte[] arDisplayBytes = null;
      DateTime timestamp = default;
      byte result;
      // On Windows the feature frame arrives as a Bitmap, elsewhere as raw display bytes; later
      // code builds its gray image from whichever one was filled, so all the platform checks must
      // agree.
      if (PlatformHelper.IsWindows())
        result = _imageFileAccess.ReadImage((uint)_frameIdxForFeatures, _recProps, true, out timestamp, out bmp, true);
      else
        result = _imageFileAccess.ReadImageDisplayBytes((uint)_frameIdxForFeatures, _recProps, out timestamp, out arDisplayBytes, false);
      if (result != 0) throw new Exception("ProcessDisplacement.ProcessImages - Unable to obtain image from recording");

      // Automatic modes look for corners first and fall back to a separate edge search for each
      // axis.
      if (_calcMode == enROICalculationMode.Automatic
          || _calcMode == enROICalculationMode.AutomaticLight
          || _calcMode == enROICalculationMode.AutomaticDark
          || _calcMode == enROICalculationMode.AutomaticFromPoint)
      {
        // Find corners 
        _foundX = false;
        _foundY = false;
        PointF[] featureLocations;
        Image<Gray, byte> roiImageGray;

        if (PlatformHelper.IsWindows())
          roiImageGray = bmp.ToImage<Gray, byte>();
        else
        {
          roiImageGray = new Image<Gray, byte>((int)_recProps.Width, (int)_recProps.Height);
          // The display bytes are taken as one byte per pixel, width by height, matching the 8-bit
          // gray image.
          roiImageGray.Bytes = arDisplayBytes;
        }

        roiImageGray.ROI = _roiRect;
        // Copying while ROI is set yields an image of just the ROI, so feature positions found in
        // it are ROI-relative.
        Image<Gray, byte> roiImageGrayOrig = roiImageGray.Copy();
        if (DisplacementCalcs.FindCorners(roiImageGrayOrig, _roiRect, out featureLocations, true))
        {
          Rectangle expandRect;

          Size bitmapROI = PlatformHelper.IsWindows() ? bmp.Size : new System.Drawing.Size((int)_recProps.Width, (int)_recProps.Height);
          // Computes a larger rectangle around the ROI, bounded by the frame size; tracking then
          // uses that expanded area.
          DisplacementCalcs.ExpandROI(_roiRect, bitmapROI, out expandRect, false);
          roiImageGray.ROI = expandRect;
          Image<Gray, byte> roiImageGrayExpanded = roiImageGray.Copy();

          // Offset of the original ROI inside the expanded one: ROI X 100 and expanded X 80 give
          // _roiAdjX 20, so a corner at 5 in the ROI moves to 25 in expanded coordinates.
          _roiAdjX = _roiRect.Location.X - expandRect.X;
          _roiAdjY = _roiRect.Location.Y - expandRect.Y;
          for (int i = 0; i < featureLocations.Length; i++)
          {
            featureLocations[i] = new PointF(featureLocations[i].X + _roiAdjX, featureLocations[i].Y + _roiAdjY);
          }
          // Corners give motion on both axes, so one pass over the frames fills both waveforms.
          ProcessImages(roiImageGrayExpanded, expandRect, featureLocations, _waveformX, _waveformY, _errors);

          _foundX = true;
          _foundY = true;
        }
        else
        {
          // Horizontal edges feed the Y waveform and vertical edges feed X; each axis found costs
          // its own pass over all frames, and both passes share one error array.
          _foundY = DisplacementCalcs.FindHorizontalEdgeFeatures(roiImageGrayOrig, out featureLocations);
          if (_foundY)
            ProcessImages(roiImageGrayOrig, _roiRect, featureLocations, null, _waveformY, _errors);
          _foundX = DisplacementCalcs.FindVerticalEdgeFeatures(roiImageGrayOrig, out featureLocations);
          if (_foundX)
            ProcessImages(roiImageGrayOrig, _roiRect, featureLocations, _waveformX, null, _errors);
        }

        roiImageGray.Dispose();
      }
      else
      {
        // Ensure ROI is multiple of 4 
        // Image SDK requirement
        int diffROI = _roiRect.Width % 4;
        // The width grows when the wider ROI still ends inside the frame and shrinks otherwise: X
        // 10 and width 101 in a 640-wide frame give 10 + 101 + 3 = 114 < 640, so the width becomes
        // 104.
        if (diffROI != 0)
        {
          if ((_roiRect.X + _roiRect.Width + (4 - diffROI)) < _recProps.Width)
            _roiRect.Width += 4 - (diffROI);
          else
            _roiRect.Width -= diffROI;
        }

        ushort[] roiPixData = null;

        Image<Gray, byte> roiImageGray;
        if (_adjThresh)
        {
          // Reads the full frame as 16-bit pixels; the loop below crops the ROI row by row, using
          // the full image width as stride, before thresholding to 8-bit.
          _imageFileAccess.ReadImage((uint)_frameIdxForFeatures, _recProps, out timestamp, out ushort[] pixData, false, out byte[] arDA, true, false);

          roiPixData = new ushort[_roiRect.Width * _roiRect.Height];
          int index = 0;
          int imgWidth = PlatformHelper.IsWindows() ? bmp.Width : (int)_recProps.Width;
          for (int i=0; i < _roiRect.Height; i++)
          {
            for (int j=0; j < _roiRect.Width; j++)
            {
              roiPixData[index] = pixData[(i + _roiRect.Y) * imgWidth + j + _roiRect.X];
              index++;
            }
          }

          roiImageGray = ShaftDispCalcs.AdjustThreshold(roiPixData, _roiRect.Width, _roiRect.Height);
        }
        else
        {
          if (PlatformHelper.IsWindows())
            roiImageGray = bmp.ToImage<Gray, byte>();
          else
          {
            roiImageGray = new Image<Gray, byte>((int)_recProps.Width, (int)_recProps.Height);
            roiImageGray.Bytes = arDisplayBytes;
          }

          roiImageGray.ROI = _roiRect;
          // Replaces the full-frame image with an ROI-sized copy, so feature search and shaft
          // tracking work in ROI-relative coordinates.
          roiImageGray = roiImageGray.Copy();

        }

        // Horizontal mode tracks a horizontal edge and writes Y; any other manual mode writes X.
        bool horizEdge = _calcMode == enROICalculationMode.Horizontal;

        PointF[] featureLocations = ShaftDispCalcs.FindFeatures(null, horizEdge, roiImageGray);
        // With no features, progress is set to 100 and the run ends before the DC adjustment and
        // the feature lookup, leaving the waveforms at zero.
        if (featureLocations == null)
        {
          _progress?.Report(100);
          return;
        }

        PerformShaftCalcs(_imageFileAccess, _recProps, horizEdge, _roiRect.Location, _roiRect.Size, featureLocations, roiImageGray,
                          roiPixData, _distance, _distanceUnit, _distanceName,  _adjThresh, _waveformX, _waveformY);

        _foundX = !horizEdge;
        _foundY = horizEdge;
      }

      // Applied to both arrays after either tracking path, including an axis that was not
      // measured.
      DisplacementCalcs.AdjustDC(_waveformX, _waveformY);

      if (DisplacementCalcs.GetFeatureInfo(out int featIdx, out PointF? featLoc))
      {
        PointF l = featLoc.Value;
        // Undoes the expansion offset to give full-frame coordinates: ROI X 100, adjustment 20 and
        // a feature at 35 give 115.
        _featLocX = _roiRect.X + l.X - _roiAdjX;
        _featLocY = _roiRect.Y + l.Y - _roiAdjY;
        _featIdx = featIdx;
        _featValid = true;
      }

      _progress?.Report(100);
    }

    #region Image Processing
    /// <summary>
    /// Tracks the features from the reference image through every frame of the run. Each frame is
    /// read as a patch of the reference's size at roiRect's location, and DisplacementCalcs writes
    /// sample imageIdx into the non-null waveform arrays and the error array.
    /// </summary>
    private void ProcessImages( Image <Gray,byte> roiImageGray, Rectangle roiRect, PointF[] inputFeaturesArray, 
                          float[] wfrmX, float[] wfrmY, bool[] errors)
    {
      if (_cts == null)
        throw new NullReferenceException("_cts");

      // Converts pixels to displacement. The distance becomes thousandths of an inch (feet ×
      // 12000; any other unit is treated as metres × 1000 × 39.37), then is multiplied by pixel
      // size / 1000 / focal length. For example, 10 ft, pixel size 5.5 and focal length 50 give
      // 120000 × 0.0055 / 50 = 13.2 per pixel.
      float magnifier = (float)((((_distanceUnit == enDistanceUnits.Feet) ? (_distance * 12000.0) : (_distance * (1000.0 * 39.370078740157480315)))
        * (_recProps.PixelSize / 1000.0) /
        _recProps.FocalLength));

      int imageIdx;
      int imageCnt = (int)_numFrames;
      DateTime ts = default;
      int imagesProcessed = 0;
      // The timeout is set to 10000 for the frame loop, and RestoreMutexTimeout puts it back after
      // the frames.
      _imageFileAccess.SetMutextTimeout(10000);

      Image<Gray, byte> disp = null;

      for (imageIdx = 0; imageIdx < imageCnt; imageIdx++)
      {
        if (_cts.IsCancellationRequested)
          return;

        // Stereo recordings read channel A, with the ROI's X shifted by the rounded stereo offset.
        if (_recProps.IsStereo)
          _imageFileAccess.ReadImagePairChanROI(enStereoChannel.A, (uint)(imageIdx + _startFrame), _recProps, new Point((int)Math.Round(roiRect.Location.X + _recProps.StereoOffset), roiRect.Y),
                                                roiImageGray.Size, true, out ts, out disp);
        else
          _imageFileAccess.ReadImageROI((uint)(imageIdx + _startFrame), _recProps, roiRect.Location,
                                        roiImageGray.Size, true, out disp, _stripeMethod);

        // The frame's index within the run, not its absolute number, picks the waveform slot.
        DisplacementCalcs.CalculateDisplacement_Core(roiImageGray, disp, inputFeaturesArray, magnifier,
                                                       imageIdx, wfrmX, wfrmY, errors, false);

        Interlocked.Increment(ref imagesProcessed);

        UpdateProgress(imagesProcessed, _numFrames);
      }

      // The filtered data goes back into the given arrays; an axis not tracked here is null and stays so.
      if (_highpassFilter != enHighPassFilter.none)
      {
        WaveformHelper.HighPassFilter(_highpassFilter, wfrmX)?.CopyTo(wfrmX, 0);
        WaveformHelper.HighPassFilter(_highpassFilter, wfrmY)?.CopyTo(wfrmY, 0);
      }

      _imageFileAccess.RestoreMutexTimeout();
      _progress?.Report(100);
    }

    /// <summary>
    /// A 16-bit variant that hands tracking to a DisplacementHighResCalcs instance registered with
    /// DisplacementCalcs. Frames are read at roiRect's own size, and the loop starts at index 1, so
    /// slot 0 is not written here.
    /// </summary>
    private void ProcessImages16(Image<Gray, ushort> roiImageGray, Rectangle roiRect, PointF[] inputFeaturesArray,
                          float[] wfrmX, float[] wfrmY, bool [] errors)
    {
      if (_cts == null)
        throw new NullReferenceException("_cts");

      float magnifier = (float)((((_distanceUnit == enDistanceUnits.Feet) ? (_distance * 12000.0) : (_distance * (1000.0 * 39.370078740157480315)))
        * (_recProps.PixelSize / 1000.0) /
        _recProps.FocalLength));

      int imageIdx;
      int imageCnt = (int)_numFrames;

      _highResCalcs = new DisplacementHighResCalcs();
      DisplacementCalcs.SetHighResDispCalc(_highResCalcs);
      int framerate = 41;
      int maxPixelMoveValue = 4;
      int levels = 5;
      float accscale = 0.00001f;

      _highResCalcs.Init(roiRect.Width, roiRect.Height,
        framerate, maxPixelMoveValue, levels, accscale);

      int imagesProcessed = 0;
      _imageFileAccess.SetMutextTimeout(10000);
      Image<Gray, ushort> workImageGray = null;
      for (imageIdx = 1; imageIdx < imageCnt; imageIdx++)
      {
        if (_cts.IsCancellationRequested)
          return;

        _imageFileAccess.ReadImageROI16Bit((uint)(imageIdx + _startFrame), _recProps, roiRect.Location,
                                    roiRect.Size, out workImageGray);

        DisplacementCalcs.CalculateDisplacement_Core16(roiImageGray, workImageGray, inputFeaturesArray, magnifier,
                                                     imageIdx, wfrmX, wfrmY, errors, false);

        Interlocked.Increment(ref imagesProcessed);

        UpdateProgress(imagesProcessed, _numFrames);

      }

      _imageFileAccess.RestoreMutexTimeout();
      _progress?.Report(100);
    }

    /// <summary>
    /// Truncated percentage of the run's frames done (3 of 250 gives 1); it reports only on an
    /// increase and never above 100.
    /// </summary>
    private void UpdateProgress(int imagesProcessed, uint totalImages)
    {
      int percent = (int)(((imagesProcessed) / (double)totalImages) * 100);
      if (percent > _percentComplete)
      {
        _percentComplete = percent;
        if (_percentComplete <= 100)
          _progress?.Report(_percentComplete);
      }
    }

    #endregion

    #region Feature Information
    /// <summary>
    /// Meaningful only when it returns true, that is after a run in which DisplacementCalcs found a
    /// feature.
    /// </summary>
    public bool GetFeatureInfo(out int featIdx, out float featLocX, out float featLocY)
    {
      featIdx = _featIdx;
      featLocX = _featLocX;
      featLocY = _featLocY;
      return _featValid;
    }

    /// <summary>
    /// Hands out the run's own arrays together with the distance settings used; an axis the run did
    /// not measure comes back null.
    /// </summary>
    public void GetWaveform(out float[] wfrmX, out float[] wfrmY, out bool[] errors, out double distance, out string distanceName, out enDistanceUnits distanceUnit)
    {
      if (_foundX)
        wfrmX = _waveformX;
      else
        wfrmX = null;
      if (_foundY)
        wfrmY = _waveformY;
      else
        wfrmY = null;

      errors = _errors;

      distance = _distance;
      distanceName = _distanceName;
      distanceUnit = _distanceUnit;
    }
    #endregion

    #region Shaft Calc
    /// <summary>
    /// Tracks shaft features through the run by optical flow over a horizontal band of the ROI, and
    /// writes the combined result into waveformY for a horizontal edge or waveformX otherwise.
    /// Feature points are ROI-relative. It reads the _distance, _distanceUnit, _numFrames,
    /// _startFrame and _cts fields set by PerformCalculationsAsync, not its own distance and units
    /// parameters.
    /// </summary>
    public void PerformShaftCalcs(ImageFileAccess imageFileAccess, RecordingProperties recProps,
                                  bool horizEdge, Point roiPnt, Size roiSize, PointF[] refInputFeaturesArray,
      Image<Gray, byte> roiImageGray,
      ushort[]          arROIData,
      double distance, enDistanceUnits units, string distanceName, bool adjustThreshold, float[] waveformX, float[] waveformY)
    {
      _imageFileAccess = imageFileAccess;
      _recProps = recProps;

      // Walks the features in order while each X advances by at most one pixel, collecting the Y
      // range of that first contiguous run; the scan stops at the first larger gap.
      int yMin = (int)refInputFeaturesArray[0].Y;
      int yMax = yMin;
      int xMin = (int)refInputFeaturesArray[0].X;
      int xMax = 1;

      for (int i = 1; i < refInputFeaturesArray.Length; i++)
      {
        PointF next = refInputFeaturesArray[i];
        if (((int)next.X - (int)refInputFeaturesArray[i - 1].X) > 1)
          break;

        if ((int)next.X > xMax)
          xMax = (int)next.X;

        if (next.Y < yMin)
          yMin = (int)next.Y;
        if (next.Y > yMax)
          yMax = (int)next.Y;
      }

      // Pads the band by 10 rows on each side, clamped to the ROI height: features spanning rows 4
      // to 30 give rows 0 to 40.
      yMin -= 10;
      if (yMin < 0)
        yMin = 0;
      yMax += 10;
      if (yMax > roiSize.Height)
        yMax = roiSize.Height;
      int width = (xMax - xMin);
      int adjWidth = width % 2;
      if (adjWidth != 0)
      {
        if ((xMin + width + (2 - adjWidth)) < roiImageGray.Width)
          width += 2 - adjWidth;
        else
          width -= adjWidth;
      }
      int height = yMax - yMin;
      // The band spans the full ROI width starting at X 0, so only its rows restrict the flow.
      Rectangle forFlowROI = new Rectangle(new Point(0, yMin), new Size(roiSize.Width, height));

      CvInvoke.Rectangle(roiImageGray.Convert<Rgb, byte>(), forFlowROI, new MCvScalar(0, 255, 0), 1, LineType.EightConnected, 0);

      if (!adjustThreshold)
      {
        roiImageGray.ROI = forFlowROI;
        _refImageForFlow = roiImageGray.Copy();
      }
      else
      {
        // The source is ROI-sized 16-bit data, so its stride is the ROI width, which equals the
        // band width.
        ushort[] roiPixData = new ushort[forFlowROI.Width * forFlowROI.Height];
        int newIndex = 0;
        for (int i = 0; i < forFlowROI.Height; i++)
        {
          for (int j = 0; j < forFlowROI.Width; j++)
          {
            roiPixData[newIndex] = arROIData[((i + forFlowROI.Y) * forFlowROI.Width) + j + forFlowROI.X];
            newIndex++;
          }
        }
        _refImageForFlow = ShaftDispCalcs.AdjustThreshold(roiPixData, forFlowROI.Width, forFlowROI.Height);
      }

      // The previous-frame image starts as the reference band, so frame 1's frame-to-frame flow
      // matches its reference flow.
      _prvImageForFlow = _refImageForFlow;

      int workingFrameCount = 0;
      int prcntComplete = 0;
      double fl_pix_factor = ((((_distanceUnit == enDistanceUnits.Feet) ? (_distance * 12000.0) : (_distance * (1000.0 * 39.370078740157480315)))
        * (recProps.PixelSize / 1000.0) / recProps.FocalLength));

      // Index 0 is never written by the loop and stays 0, the reference frame's displacement.
      float[] ar_flow_ref = new float[waveformX.Length];
      float[] ar_flow_prv = new float[waveformX.Length];

      try
      {
        // Loops over the frames after _startFrame up to _endFrame; waveform index idx is frame
        // _startFrame + idx.
        for (int idx = 1; idx < _numFrames; idx++)
        {
          if (_cts.IsCancellationRequested)
            return;

          CalculateShaftDisplacement(idx, adjustThreshold, horizEdge, fl_pix_factor, roiPnt, roiSize, forFlowROI, refInputFeaturesArray, ar_flow_ref, ar_flow_prv);

          Interlocked.Increment(ref workingFrameCount);

          int percent = (int)(((workingFrameCount * 1.0f) / _numFrames) * 100);

          if (percent != prcntComplete)
          {
            prcntComplete = percent;
            _progress?.Report(prcntComplete);
          }
        }
      }
      catch (Exception)
      {
        // A frame that fails fails the run, as in ProcessImages; a partial waveform is not returned.
        throw;
      }


      // Merges the two flow series into one waveform before copying it to the measured axis.
      float[] ar_corr_data = CorrelateRefAndPrevFlow(ar_flow_ref, ar_flow_prv, recProps.Framerate);

      if (horizEdge)
        ar_corr_data.CopyTo(waveformY, 0);
      else
        ar_corr_data.CopyTo(waveformX, 0);
    }

    /// <summary>
    /// For frame _startFrame + idx, takes the median feature flow against both the reference band
    /// and the previous frame's band, and stores each at idx scaled by -fl_pix_factor. The new band
    /// then becomes the previous image, so calls must run in frame order.
    /// </summary>
    public void CalculateShaftDisplacement(int idx, bool adjustThreshold, bool horizEdge, double fl_pix_factor, System.Drawing.Point roiPnt, System.Drawing.Size roiSize, Rectangle referenceRoiForFlow,
                                           PointF[] refInputFeaturesArray, float[] waveform_ref, float[] waveform_prv)
    {
      if (idx == 0)
        return;   // Skip first frame, used as reference

      Image<Gray, byte> disp = null;

      // Get second frame
      if (!adjustThreshold)
      {
        // Reads only the band, at its absolute frame position: the ROI origin plus the band
        // offset.
        Size workRoiSize = new Size(referenceRoiForFlow.Width, referenceRoiForFlow.Height);
        Point workPnt = new Point(roiPnt.X + referenceRoiForFlow.X, roiPnt.Y + referenceRoiForFlow.Y);
        _imageFileAccess.ReadImageROI((uint)(idx + _startFrame), _recProps, workPnt,
                                      workRoiSize, true, out disp, _stripeMethod);
      }
      else
      {
        // cutomized threshold for each frame (slow)
        _imageFileAccess.ReadImage((uint)(idx + _startFrame), _recProps, out DateTime ts, out ushort[] pixData, false, out byte[] arDataDisp, true, false);

        // Crops the ROI from the full frame using the frame width as stride, then crops the band
        // from that using the ROI width as stride.
        ushort[] arWork = new ushort[roiSize.Width * roiSize.Height];
        int index = 0;
        for (int i = 0; i < roiSize.Height; i++)
        {
          for (int j = 0; j < roiSize.Width; j++)
          {
            arWork[index] = pixData[((i + roiPnt.Y) * _recProps.Width) + j + roiPnt.X];
            index++;
          }
        }

        ushort[] roiPixData = new ushort[referenceRoiForFlow.Width * referenceRoiForFlow.Height];
        index = 0;
        for (int i = 0; i < referenceRoiForFlow.Height; i++)
        {
          for (int j = 0; j < referenceRoiForFlow.Width; j++)
          {
            roiPixData[index] = arWork[((i + referenceRoiForFlow.Y) * referenceRoiForFlow.Width) + j + referenceRoiForFlow.X];
            index++;
          }
        }
        disp = ShaftDispCalcs.AdjustThreshold(roiPixData, referenceRoiForFlow.Width, referenceRoiForFlow.Height);
      }

      // Perform flow calcs
      FarnebackOpticalFlow fof = new FarnebackOpticalFlow(5, 0.5, false, 13, 10, 5, 1.1, OpticalflowFarnebackFlag.Default);
      // Dense flow from the reference band to this frame's band; both images have the band's size.
      Image<Gray, float> result_gray_ref = new Image<Gray, float>(_refImageForFlow.Size);
      fof.Calc(_refImageForFlow, disp, result_gray_ref);

      // The flow holds an (x, y) pair per pixel; viewed as a two-channel matrix, Data interleaves
      // them, so column col*2 is x and col*2+1 is y.
      Matrix<float> res_mat_gray_ref = new Matrix<float>(result_gray_ref.Rows, result_gray_ref.Cols, 2);
      result_gray_ref.Mat.CopyTo(res_mat_gray_ref);
      float[,] flow_ref = new float[res_mat_gray_ref.Rows, res_mat_gray_ref.Cols];
      for (int row = 0; row < res_mat_gray_ref.Rows; row++)
      {
        for (int col = 0; col < res_mat_gray_ref.Cols; col++)
        {
          // Horizontal
          if (horizEdge)
          {
            // A horizontal edge keeps the vertical component as it is; otherwise the horizontal
            // component is negated.
            int colIndex = (col * 2) + 1;
            flow_ref[row, col] = (float)res_mat_gray_ref.Data.GetValue(row, colIndex);
          }
          else
          {
            int colIndex = (col * 2);
            flow_ref[row, col] = -(float)res_mat_gray_ref.Data.GetValue(row, colIndex);
          }

        }
      }

      float[] ar_flow_ref = new float[refInputFeaturesArray.Length];
      for (int i = 0; i < refInputFeaturesArray.Length; i++)
      {
        // Subtracting the band origin turns ROI-relative feature points into band coordinates; X
        // is unchanged because the band starts at 0.
        int refX = (int)refInputFeaturesArray[i].X - referenceRoiForFlow.X;
        int refY = (int)refInputFeaturesArray[i].Y - referenceRoiForFlow.Y;
        ar_flow_ref[i] = flow_ref[refY, refX];
      }
      // Median across features by sorting; for an even count it takes the upper middle, so [-1, 0,
      // 2, 3] gives 2.
      Array.Sort(ar_flow_ref);
      float mid_value_ref = ar_flow_ref[ar_flow_ref.Length / 2];

      waveform_ref[idx] = (float)(mid_value_ref * -fl_pix_factor);

      Image<Gray, float> result_gray_prv = new Image<Gray, float>(_prvImageForFlow.Size);
      // Frame-to-frame flow from the previous band to this one, reduced to a median the same way.
      fof.Calc(_prvImageForFlow, disp, result_gray_prv);

      Matrix<float> res_mat_gray_prv = new Matrix<float>(result_gray_prv.Rows, result_gray_prv.Cols, 2);
      result_gray_prv.Mat.CopyTo(res_mat_gray_prv);

      float[,] flow_prv = new float[res_mat_gray_prv.Rows, res_mat_gray_prv.Cols];
      for (int row = 0; row < res_mat_gray_prv.Rows; row++)
      {
        for (int col = 0; col < res_mat_gray_prv.Cols; col++)
        {
          // Horizontal
          if (horizEdge)
          {
            int colIndex = (col * 2) + 1;
            flow_prv[row, col] = (float)res_mat_gray_prv.Data.GetValue(row, colIndex);
          }
          else
          {
            int colIndex = (col * 2);
            flow_prv[row, col] = -(float)res_mat_gray_prv.Data.GetValue(row, colIndex);
          }

        }
      }

      float[] ar_flow_prv = new float[refInputFeaturesArray.Length];
      for (int i = 0; i < refInputFeaturesArray.Length; i++)
      {
        int refX = (int)refInputFeaturesArray[i].X - referenceRoiForFlow.X;
        int refY = (int)refInputFeaturesArray[i].Y - referenceRoiForFlow.Y;
        ar_flow_prv[i] = flow_prv[refY, refX];
      }
      Array.Sort(ar_flow_prv);
      float mid_value_prv = ar_flow_prv[ar_flow_ref.Length / 2];

      waveform_prv[idx] = (float)(mid_value_prv * -fl_pix_factor);

      // This frame becomes the previous image for the next index.
      _prvImageForFlow = disp;
    }

    /// <summary>
    /// Builds the final waveform mostly from the reference-based values. Where the reference value
    /// jumps from one frame to the next by more than mean + 1.5 standard deviations of all such
    /// jumps, it instead continues from the previous output plus that frame's frame-to-frame value.
    /// </summary>
    private float[] CorrelateRefAndPrevFlow(float[] arFlowRef, float[] arFlowPrv, double framerate)
    {
      float[] res = new float[arFlowRef.Length];
      double[] diffs = new double[arFlowRef.Length];

      // diffs[0] stays 0 and is included in the mean and the deviation.
      for (int i = 1; i < arFlowRef.Length; i++)
        diffs[i] = Math.Abs(arFlowRef[i] - arFlowRef[i - 1]);

      MathHelper.StandardDeviation(diffs, out double mean, out double stdDev);
      double max_threshold = mean + 1.5 * stdDev;

      for (int i = 1; i < arFlowRef.Length; i++)
      {
        // For an outlier frame, res[i-1] 2.0 and arFlowPrv[i] 0.3 give 2.3; res[0] stays 0.
        if (diffs[i] > max_threshold)
          res[i] = res[i - 1] + arFlowPrv[i];
        else
          res[i] = arFlowRef[i];
      }

      return res;
    }
    #endregion Shaft Calc
  }
}
