/*
 * Contract a camera view implements so feed and setup code can push images, warnings, lost-camera
 * states and lens lists to it, and read back focal length, distance and image size through out
 * parameters.
 */
using ModalAnalysis.CameraSupport;
using QUAVIREX.Common;
using System.Collections.Generic;

namespace ModalAnalysis
{
  public interface IModalCameraPane
  {
    void LostCamera(enAcquisitionState state);
    /// <summary>
    /// When omitted, type defaults to Preview.
    /// </summary>
    void SetImagePropertiesHandler(CameraProperties cp, enAcquisitionType type= enAcquisitionType.Preview);
    void NewCameraImage(ushort width, ushort height, LightweightImage[] lwi);
    void OnCameraFeedWarning(object sender, enPGFeedWarning warning, object details);
    void UpdateLensSet(List<float> allowedFocalLengths);
    bool GetFocalLength(out float focalLength);
    void UpdateCameraSetupOptions(bool stereo);
    void GetCurrentDistance(out double distance, out enDistanceUnits distUnit);
    void GetCurrentImageSize(out ushort width, out ushort height);
    void UpdateStereoSettings();
  }
}
