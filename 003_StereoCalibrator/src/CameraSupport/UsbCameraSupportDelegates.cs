/*
 * Declares the callback signatures through which camera and acquisition code hand over new images,
 * property changes, unplug and warning notices, sensor details, and pairing and recording
 * requests.
 */
using System;
using ImageAccess;
using QUAVIREX.Common;

namespace StereoCalibrator.CameraSupport
{
    public delegate void CameraUnpluggedDelegate();
    public delegate void CameraFeedWarningDelegate(enPGFeedWarning warning);
    public delegate void TriggeredCaptureDelegate(LightweightImage[] lwi);
    public delegate void PostStopGrabLoopDelegate();
    /// <summary>
    /// Reports the camera model, sensor size, acquisition type, frame rate, image format, binning
    /// and orientation together in one call through out parameters.
    /// </summary>
    public delegate void GetSensorInfoDelegate(out enCameraModel camModel, out ushort sensorWidth,
        out ushort sensorHeight, out enAcquisitionType acqType, out float framerate,
        out enImageFormat imageFormat, out enBinning binning, out enFrameOrientation frmOrient);

    public delegate bool LiveDisplDataActiveDelegate();
    public delegate void LiveDisplDataEnableDelegate(bool enable);
    public delegate void CamerasPairedUpdateDelegate(object sender, bool paired);
    public delegate void AcquireRecordingRequestDelegate(System.Guid context);
    public delegate void UpdatingAcqPropertiesDelegate(RecordingProperties rp);
    public delegate void SetImagePropertiesDelegate(CameraProperties cp, enAcquisitionType type);
    /// <summary>
    /// A single call delivers the frame size along with an array of images.
    /// </summary>
    public delegate void NewImageDelegate(ushort width, ushort height, LightweightImage[] images);

    public delegate void ModalAcqKeepDataDelegate(bool keepData, int index);
}
