using System;

using QUAVIREX.Shared.Controls;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Common;

namespace ModalAnalysis
{
    public class ModalHelpers
    {
    /// <summary>
    /// True only when orientation, primary ROI rectangle, stereo/mono kind and, for stereo, the
    /// secondary rectangle all match exactly. Any pixel difference counts as a mismatch.
    /// </summary>
    public static bool MeasurementLocationMatchesRoi(MeasurementLocationStruct mLoc, Roi roi, ImageSourceType imgSource, FrameOrientation imgOrient)
    {
        if (mLoc.Rotation != imgOrient)
        {
            return false;
        }
        RectSurrogate rectSurrogate = (RectSurrogate)((Annotation)roi).ImageRectangle;
        RectSurrogate displayROI = mLoc.GetDisplayROI(imgSource);
        if (rectSurrogate.X != displayROI.X || rectSurrogate.Y != displayROI.Y || rectSurrogate.Width != displayROI.Width || rectSurrogate.Height != displayROI.Height)
        {
            return false;
        }

        StereoRoi asStereoRoi = roi as StereoRoi;
        // A stereo location needs a StereoRoi and a mono location must not have one, either way
        // round fails.
        if (mLoc.AcquisitionType == AcquisitionType.Stereo && asStereoRoi == null ||
            mLoc.AcquisitionType != AcquisitionType.Stereo && asStereoRoi != null)
        {
            return false;
        }

        if (asStereoRoi != null)
        {
            rectSurrogate = (RectSurrogate)((Annotation)asStereoRoi.SecondaryRoi).ImageRectangle;
            if (rectSurrogate.X != mLoc.SecondaryROI.X || rectSurrogate.Y != mLoc.SecondaryROI.Y || rectSurrogate.Width != mLoc.SecondaryROI.Width || rectSurrogate.Height != mLoc.SecondaryROI.Height)
            {
                return false;
            }
        }
        return true;
    }

    public static enFrameOrientation ToCommonFrameOrientation(FrameOrientation modalFrameOrientation)
    {
      switch (modalFrameOrientation)
      {
        case FrameOrientation.NotRotated:
        // NotRotated and Identity both map to NotRotated, so a round trip through
        // FromCommonFrameOrientation turns NotRotated into Identity.
        case FrameOrientation.Identity:
          return enFrameOrientation.NotRotated;
        case FrameOrientation.RotateClockwise:
          return enFrameOrientation.RotateClockwise;
        case FrameOrientation.Rotate180:
          return enFrameOrientation.Rotate180;
        case FrameOrientation.RotateCounterClockwise:
          return enFrameOrientation.RotateCounterClockwise;
        default:
          // Unknown values throw instead of falling back, unlike FromCommonFrameOrientation.
          throw new Exception("Content_Configure.ToCommonFrameOrientation - Unsupported modalFrameOrientation specified");
      }
    }

    public static FrameOrientation FromCommonFrameOrientation(enFrameOrientation frameOrientation)
    {
      switch (frameOrientation)
      {
        case enFrameOrientation.NotRotated:
          return FrameOrientation.Identity;
        case enFrameOrientation.RotateClockwise:
          return FrameOrientation.RotateClockwise;
        case enFrameOrientation.Rotate180:
          return FrameOrientation.Rotate180;
        case enFrameOrientation.RotateCounterClockwise:
          return FrameOrientation.RotateCounterClockwise;
      }
      // Unknown common values fall back to NotRotated instead of throwing.
      return FrameOrientation.NotRotated;
    }

    /// <summary>
    /// Only English and Metric are mapped; any other value throws.
    /// </summary>
    public static enDistanceUnits ToCommonDistanceUnit(DistanceUnit unit)
    {
      switch (unit)
      {
        case DistanceUnit.English:
          return enDistanceUnits.English;
        case DistanceUnit.Metric:
          return enDistanceUnits.Metric;
        default:
          throw new Exception("ModalHelpers.ToCommonDistanceUnit - unspecified unit");
      }
    }
  }
}
