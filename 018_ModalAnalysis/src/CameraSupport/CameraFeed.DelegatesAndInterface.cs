/*
 * Declares the callback signatures that carry camera images, feed warnings, property and recording
 * updates, pairing status, unplug events and sensor details between camera feed code and its
 * subscribers. Also declares a minimal interface for probing whether a camera is available within
 * a timeout.
 */
using ImageAccess;
using QUAVIREX.Common;
using System;
using System.Runtime.CompilerServices;

namespace ModalAnalysis.CameraSupport
{
  public delegate bool LiveDisplDataActiveDelegate();
  public delegate void LiveDisplDataEnableDelegate(bool enable);
  public delegate void NewImageDelegate(ushort width, ushort height, LightweightImage[] images);
  public delegate void CameraFeedWarningDelegate(object sender, enPGFeedWarning warning, object details);
  public delegate void SetImagePropertiesDelegate(CameraProperties cp, enAcquisitionType type);
  public delegate void CamerasPairedUpdateDelegate(object sender, bool paired);
  public delegate void PostStopGrabLoopDelegate();
  public delegate void UpdatingAcqPropertiesDelegate(RecordingProperties rp);
  public delegate void AcquireRecordingRequestDelegate(Guid context);
  /// <summary>
  /// Returns all sensor details at once through out parameters rather than as a single result
  /// object.
  /// </summary>
  public delegate void GetSensorInfoDelegate(out enCameraModel camModel,
                                             out ushort sensorWidth,
                                             out ushort sensorHeight,
                                             out enAcquisitionType acqType,
                                             out float framerate,
                                             out enImageFormat imageFormat,
                                             out enBinning binning,
                                             out enFrameOrientation frmOrient);
  public delegate void CameraUnpluggedDelegate();
  public interface ICameraFeed
  {
    bool IsCameraAvailable(uint msTimeout);
  }
}
