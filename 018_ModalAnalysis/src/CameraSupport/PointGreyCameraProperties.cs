/*
 * Property set for one camera reached through a PointGreyModalFeed; most values live in the
 * CameraProperties base class. FramerateMax, ShutterMin and ShutterMax are asked of the feed for
 * this camera index on every read. The framerate minimum and the gain range come from the stored
 * info records. Update refreshes the values in place, Replicate makes a field-by-field copy, and
 * CopyTo fills an existing instance with the same fields.
 */
using System;
using QUAVIREX.Common;
using QUAVIREX.CameraControls;
using FlyCapture2Managed;

namespace ModalAnalysis.CameraSupport
{
  public class PointGreyCameraProperties : CameraProperties
  {
    /// <summary>
    /// Lowest height MinHeight will ever report, whatever the base class and the override say.
    /// </summary>
    private const ushort IMAGE_STEP_SIZE_Y = 4;

    private PointGreyModalFeed _feed;
    private int _camIndex;
    private CameraPropertyInfo _framerateInfo;

    private CameraPropertyInfo _shutterInfo;
    private CameraPropertyInfo _gainInfo;
    private ushort _minHeightOverride;

    /// <summary>
    /// Static, so one factor is shared by every instance. Changing it rescales ShutterMax, and with
    /// it ShutterPercentage, for all cameras at once.
    /// </summary>
    private static float _shutterMaxFactor = 1f;

    public PointGreyCameraProperties(PointGreyModalFeed feed, int cameraIndex, float framerateReq, float framerateSet, CameraPropertyInfo framerateInfo,
                                     float shutter, CameraPropertyInfo shutterInfo, float gain, CameraPropertyInfo gainInfo,
                                     ushort width, ushort height, ushort left, ushort top, ushort maxWidth, ushort maxHeight,
                                     ushort imageSizeStepX, ushort imageSizeStepY, ushort imageOffsetStepX, ushort imageOffsetStepY,
                                     enImageFormat imageFormat, bool frameSyncMode, ushort minHeightOverride)
      : base(framerateSet, shutter, gain, width, height, left, top, maxWidth, maxHeight, imageSizeStepX, imageSizeStepY, imageOffsetStepX, imageOffsetStepY, imageFormat, frameSyncMode, framerateReq)
    {
      _feed = feed;
      _camIndex = cameraIndex;
      _framerateInfo = framerateInfo;

      _shutterInfo = shutterInfo;
      _gainInfo = gainInfo;
      _frameSyncMode = frameSyncMode;
      _minHeightOverride = minHeightOverride;
    }

    public void Update(int cameraIndex, float framerateReq, float framerateSet, CameraPropertyInfo framerateInfo,
                       float shutter, CameraPropertyInfo shutterInfo, float gain, CameraPropertyInfo gainInfo,
                       ushort width, ushort height, ushort left, ushort top, enImageFormat imageFormat, bool frameSyncMode, ushort minHeightOvrride)
    {
      // An instance stays bound to the camera index it was built with, and values for another
      // camera are rejected.
      if (cameraIndex != _camIndex)
      {
        throw new Exception("PointGreyCameraProperties.Update - Camera index inconsistency");
      }

      ImageFormat = imageFormat;

      // Zero or a negative value keeps the earlier request. For example, Update with 0 after a
      // request of 60 leaves 60 in place.
      if (framerateReq > 0)
      {
        _framerateReq = framerateReq;
      }

      _framerateSet = framerateSet;
      _framerateInfo = framerateInfo;

      _shutter = shutter;
      _shutterInfo = shutterInfo;

      _gain = gain;
      _gainInfo = gainInfo;

      // Maximum sizes and step sizes are not touched here; they keep the values given at
      // construction.
      _width = width;
      _height = height;
      _left = left;
      _top = top;

      _frameSyncMode = frameSyncMode;
      _minHeightOverride = minHeightOvrride;
    }

    public override CameraProperties Replicate()
    {
      return new PointGreyCameraProperties(this);
    }

    /// <summary>
    /// Both this constructor and CopyTo copy the same field list, so a field added to the class
    /// must be added to both. The _feed reference is shared with the source, not duplicated.
    /// </summary>
    private PointGreyCameraProperties(PointGreyCameraProperties cp)
    {
      _feed = cp._feed;
      _camIndex = cp._camIndex;
      _framerateReq = cp._framerateReq;
      _framerateSet = cp._framerateSet;
      _framerateInfo = cp._framerateInfo;

      _shutter = cp._shutter;
      _shutterInfo = cp._shutterInfo;

      _gain = cp._gain;
      _gainInfo = cp._gainInfo;

      _width = cp._width;
      _height = cp._height;
      _top = cp._top;
      _left = cp._left;
      _maxWidth = cp._maxWidth;
      _maxHeight = cp._maxHeight;
      _imageSizeStepX = cp._imageSizeStepX;
      _imageSizeStepY = cp._imageSizeStepY;
      _imageOffsetStepX = cp._imageOffsetStepX;
      _imageOffsetStepY = cp._imageOffsetStepY;
      _bitsPerPix = cp._bitsPerPix;

      _frameSyncMode = cp._frameSyncMode;
      _minHeightOverride = cp._minHeightOverride;
    }

    public void CopyTo(PointGreyCameraProperties cp)
    {
      cp._feed = _feed;
      cp._camIndex = _camIndex;
      cp._framerateReq = _framerateReq;
      cp._framerateSet = _framerateSet;
      cp._framerateInfo = _framerateInfo;

      cp._shutter = _shutter;
      cp._shutterInfo = _shutterInfo;

      cp._gain = _gain;
      cp._gainInfo = _gainInfo;

      cp._width = _width;
      cp._height = _height;
      cp._top = _top;
      cp._left = _left;
      cp._maxWidth = _maxWidth;
      cp._maxHeight = _maxHeight;
      cp._imageSizeStepX = _imageSizeStepX;
      cp._imageSizeStepY = _imageSizeStepY;
      cp._imageOffsetStepX = _imageOffsetStepX;
      cp._imageOffsetStepY = _imageOffsetStepY;
      cp._bitsPerPix = _bitsPerPix;

      cp._frameSyncMode = _frameSyncMode;
      cp._minHeightOverride = _minHeightOverride;
    }

    public int CameraIndex
    {
      get { return _camIndex; }
    }

    public override float FramerateMin
    {
      get
      {
        return _framerateInfo.absMin;
      }
    }

    /// <summary>
    /// Asked of the feed on every read, so the value follows the feed's current state for this
    /// camera.
    /// </summary>
    public override float FramerateMax
    {
      get { return _feed.MaximumUseableFramerate(_camIndex); }
    }

    /// <summary>
    /// Shutter as a percent of max. Not to be confused with _shutter member
    /// which is in milliseconds
    /// </summary>
    public override float ShutterPercentage
    {
      get
      {
        // Example: with ShutterMin 0 and ShutterMax 10, a _shutter of 2.5 gives 25. If ShutterMax
        // equals ShutterMin the quotient is not finite: an infinity is clamped, but a NaN from 0/0
        // passes through both checks.
        float shutter = (_shutter - ShutterMin) / (ShutterMax - ShutterMin) * 100;

        if (shutter < 0) shutter = 0;
        if (shutter > 100) shutter = 100;

        return shutter;
      }
      set
      {
        // Unlike the getter, this does not clamp: 150 sets _shutter past ShutterMax.
        _shutter = ShutterMin + (value / 100.0f) * (ShutterMax - ShutterMin);
      }
    }

    /// <summary>
    /// Returns shutter (in ms) Min value allowed by hardware
    /// </summary>
    public override float ShutterMin
    {
      get { return _feed.ShutterMin(_camIndex); }
    }

    /// <summary>
    /// Used when a study may require a longer exposure time
    /// </summary>
    public static float ShutterMaxFactor
    {
      get { return _shutterMaxFactor; }
      set { _shutterMaxFactor = value; }
    }

    /// <summary>
    /// Returns shutter (in ms) Max value allowed by hardware
    /// </summary>
    public override float ShutterMax
    {
      get
      {
        // Example: a factor of 2 and a hardware maximum of 10 ms give 20 ms.
        return ShutterMaxFactor * _feed.ShutterMax(_camIndex);
      }
    }

    public override bool GainSupported
    {
      get
      {
        return true;
      }
    }

    public override float Gain
    {
      get
      {
        return _gain;
      }
      set
      {
        _gain = value;
      }
    }

    /// <summary>
    /// Makes it easier to process since it will be used as a percentage anyway
    /// </summary>
    public override float GainPercentage
    {
      get
      {
        // absMax is cut to an integer before the range is formed, but absMin is not. Example:
        // absMin 0 and absMax 24.5 give a range of 24, so a gain of 12 reads as 50 percent.
        return ((Gain - _gainInfo.absMin) / ((int)_gainInfo.absMax - _gainInfo.absMin)) * 100.0f;
      }
      set
      {
        // The result is truncated to an integer. With a range of 0 to 24, 50 percent gives 12, and
        // 33 percent gives 7.92, which becomes 7.
        _gain = (int)((value / 100.0f) * ((int)_gainInfo.absMax - _gainInfo.absMin) + _gainInfo.absMin);
      }
    }

    public override float GainMin
    {
      get
      {
        return _gainInfo.absMin;
      }
    }

    public override float GainMax
    {
      get
      {
        // Returns absMax untruncated, whereas the percentage conversions use its integer part.
        return _gainInfo.absMax;
      }
    }

    public override bool AnalogGainSupported { get { return false; } }
    /// <summary>
    /// Both accessors throw, so callers need to check AnalogGainSupported, which is false here,
    /// before touching this.
    /// </summary>
    public override enAnalogGain AnalogGain { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

    public override ushort MinimumHeightOverride
    {
      get { return _minHeightOverride; }
      set { _minHeightOverride = value; }
    }
    /// <summary>
    /// This is a hardware constraint to the Blackfly S
    /// </summary>
    public override ushort MinHeight
    {
      get
      {
        // Example: a base minimum of 2 with no override gives 4. An override of 100 gives 100, and
        // an override of 3 still gives 4.
        ushort height = Math.Max(base.MinHeight, IMAGE_STEP_SIZE_Y);
        if (_minHeightOverride > 0)
          return Math.Max(_minHeightOverride, height);
        return height;
      }
    }
  }
}
