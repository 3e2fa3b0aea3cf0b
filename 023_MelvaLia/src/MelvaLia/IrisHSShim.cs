using IxveTo.grpc;
using IxveTo.Sdk;
using QUAVIREX.Common.UI;
using LorraRex;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace MelvaLia
{
    /// <summary>
    /// IrisHSShim is the Iris HS (IrisMA) counterpart of FastecShim: one shim for the whole
    /// application, holding the cameras found by IrisMA's discovery and the one camera that is
    /// active. Camera identity and settings are kept in an IrisHSCameraInfo.
    /// </summary>
    /// <remarks>
    /// This Shim assumes a single Iris HS camera is active. Multiple cameras are not supported.
    /// </remarks>
    public sealed class IrisHSShim
    {
        #region Variables

        private static IrisHSShim _instance;

        private QUAVIREX_log _logger;   // as in FastecShim: no log unless one is given
        private readonly ConcurrentDictionary<string, IrisMA> _availableCameras = new ConcurrentDictionary<string, IrisMA>();
        private readonly CancellationTokenSource _discoveryCts = new CancellationTokenSource();

        private IrisMA _activeCamera;
        private IrisHSCameraInfo _cameraInfo;

        #endregion

        #region Events

        public event LiveFrameHandler LiveFrame;
        public event StateChangedHandler StateChanged;
        public event CameraEventHandler CameraDisconnected;

        // Firmware update: the update is started by BeginFirmwareUpdate (FirmwareUpdateStart), run
        // by DoFirmwareUpdate, which reports the download and upload progress and the end.
        public event Action<object, string> FirmwareUpdateStart;
        public event Action<object, bool, string> FirmwareUpdateEnd;
        public event Action<object, long, long> FirmwareDownloadProgress;
        public event Action<object, long, long> FirmwareUploadProgress;

        #endregion

        #region Singleton

        public static IrisHSShim Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new IrisHSShim();
                return _instance;
            }
        }

        public static void Release()
        {
            if (_instance == null) return;
            _instance.ShutDown();
            _instance = null;
        }

        /// <summary>
        /// Constructing the shim starts IrisMA's camera discovery; every camera that answers is
        /// kept by serial number.
        /// </summary>
        private IrisHSShim()
        {
            IrisMA.CameraDiscovered += OnCameraDiscovered;
            IrisMA.StartDiscoveryTask(_discoveryCts.Token);
        }

        private void ShutDown()
        {
            _discoveryCts.Cancel();
            IrisMA.CameraDiscovered -= OnCameraDiscovered;
            DeactivateCamera(false);
        }

        private void OnCameraDiscovered(IrisMA camera)
        {
            _availableCameras[camera.CameraInfo.SerialNumber] = camera;
        }

        #endregion

        #region Cameras

        public int AvailableCamerasCount
        {
            get { return _availableCameras.Count; }
        }

        public void GetAvailableCameras(out List<IrisMA> handles, out List<string> names, out List<string> models, out List<string> serials)
        {
            handles = _availableCameras.Values.ToList();
            names = handles.Select(c => c.CameraInfo.UserDefinedName).ToList();
            models = handles.Select(c => c.CameraInfo.ModelName).ToList();
            serials = handles.Select(c => c.CameraInfo.SerialNumber).ToList();
        }

        /// <summary>
        /// Connects to the camera and makes it the active one; returns null when the connection
        /// fails. Live view is switched on when initLive is set.
        /// </summary>
        public IrisMA ActivateCamera(IrisMA camera, bool initLive = true, bool initPlayback = true)
        {
            if (_activeCamera != null)
                DeactivateCamera(false);

            if (!camera.ConnectAsync().Result)
                return null;

            _activeCamera = camera;
            _cameraInfo = new IrisHSCameraInfo(camera, _logger);
            camera.OnFrameReceived += OnFrameReceived;
            camera.OnServerConnectionError += OnServerConnectionError;

            if (initLive)
                LiveEnable();

            StateChanged?.Invoke(this, IrisHSCameraState.Idle);
            return _activeCamera;
        }

        public void DeactivateCamera(bool isPowerDown = false)
        {
            IrisMA camera = _activeCamera;
            if (camera == null) return;

            camera.OnFrameReceived -= OnFrameReceived;
            camera.OnServerConnectionError -= OnServerConnectionError;
            if (!isPowerDown)
                camera.DisconnectAsync().Wait();

            _cameraInfo.GoingOffline = true;
            _activeCamera = null;
        }

        public IrisMA ActiveCamera
        {
            get { return _activeCamera; }
        }

        public IrisHSCameraInfo CameraInfo
        {
            get { return _cameraInfo; }
        }

        public string ActiveCameraSerialNumber
        {
            get { return _cameraInfo?.SerialNumber; }
        }

        public string ActiveCameraModel
        {
            get { return _cameraInfo?.ModelName; }
        }

        private void OnServerConnectionError(string message)
        {
            _logger?.WriteDebug("IrisHSShim - connection to the camera lost: " + message);
            CameraDisconnected?.Invoke(this);
        }

        #endregion

        #region Live view

        public void LiveEnable()
        {
            if (_activeCamera.SetLiveStreamOnAsync(true).Result)
                _cameraInfo.LiveStreaming = true;
        }

        public void LiveDisable()
        {
            if (_activeCamera.SetLiveStreamOnAsync(false).Result)
                _cameraInfo.LiveStreaming = false;
        }

        /// <summary>
        /// Live frames come from the camera as JPEG images.
        /// </summary>
        private void OnFrameReceived(ImageData imageData)
        {
            if (LiveFrame == null) return;
            Image img = Image.FromStream(new MemoryStream(imageData.ImageData_.ToByteArray()));
            LiveFrame(this, img);
        }

        #endregion

        #region Settings

        public bool SetFramerate(float fps)
        {
            bool done = _activeCamera.SetFrameRateAsync(fps).Result;
            if (done)
            {
                _cameraInfo.Framerate = fps;
                _cameraInfo.FramerateSettingValid = true;
            }
            return done;
        }

        public bool SetShutterSpeed(int shutterSpeed)
        {
            bool done = _activeCamera.SetShutterSpeedAsync(shutterSpeed).Result;
            if (done)
            {
                _cameraInfo.Shutter = shutterSpeed;
                _cameraInfo.ShutterSettingValid = true;
            }
            return done;
        }

        /// <summary>
        /// Whether the camera's fans run, read from the camera while the cached value is not valid.
        /// </summary>
        public bool FansEnabled
        {
            get
            {
                if (!_cameraInfo.FansSettingValid)
                {
                    _cameraInfo.FansEnabled = _activeCamera.GetFansAreOnAsync().Result;
                    _cameraInfo.FansSettingValid = true;
                }
                return _cameraInfo.FansEnabled;
            }
        }

        public bool SetFansOn(bool fansOn)
        {
            _cameraInfo.FansSettingValid = false;
            return _activeCamera.SetFansAsync(fansOn).Result;
        }

        #endregion

        #region Recording

        public bool StartPostTrigger()
        {
            return _activeCamera.StartPostTriggerAsync().Result;
        }

        public bool StopRecording()
        {
            return _activeCamera.StopRecordingAsync().Result;
        }

        public bool TriggerManualSave(int startFrameIndex, int endFrameIndex)
        {
            return _activeCamera.TriggerManualSave(startFrameIndex, endFrameIndex).Result;
        }

        public bool DeleteImageMemoryRecording()
        {
            return _activeCamera.DeleteImageMemoryRecordingAsync().Result;
        }

        #endregion

        #region Firmware and licence

        public string GetVersion()
        {
            return _activeCamera.GetVersionAsync().Result;
        }

        public string GetBuildDate()
        {
            return _activeCamera.GetBuildDateAsync().Result;
        }

        public IrisHSFirmwareStatus GetFwStatus()
        {
            return _activeCamera.GetFwStatusAsync(CancellationToken.None).Result;
        }

        public IrisHSLicenseInfo GetCameraLicenseInfo()
        {
            return _activeCamera.GetCameraLicenseInfoAsync().Result;
        }

        /// <summary>
        /// Announces the update; the handler of FirmwareUpdateStart runs it with DoFirmwareUpdate
        /// off the caller's thread. An empty path updates from the firmware server.
        /// </summary>
        public void BeginFirmwareUpdate(string localFirmwarePath = "")
        {
            FirmwareUpdateStart?.Invoke(this, localFirmwarePath);
        }

        /// <summary>
        /// Runs the update (from the server, or offline from the package folder given) and
        /// reports its progress and its end.
        /// </summary>
        public void DoFirmwareUpdate(string localFirmwareDirectory = "")
        {
            IrisMA camera = _activeCamera;
            OnLongProgressDelegate download = (current, total) => FirmwareDownloadProgress?.Invoke(this, current, total);
            OnIntProgressDelegate upload = (current, total) => FirmwareUploadProgress?.Invoke(this, current, total);
            camera.OnFWDownloadProgress += download;
            camera.OnFWUpdateProgress += upload;
            try
            {
                var (success, message) = string.IsNullOrEmpty(localFirmwareDirectory)
                    ? camera.UpdateFwAsync(CancellationToken.None).Result
                    : camera.UpdateFwOfflineAsync(localFirmwareDirectory, CancellationToken.None).Result;
                FirmwareUpdateEnd?.Invoke(this, success, message);
            }
            catch (Exception ex)
            {
                FirmwareUpdateEnd?.Invoke(this, false, ex.GetBaseException().Message);
            }
            finally
            {
                camera.OnFWDownloadProgress -= download;
                camera.OnFWUpdateProgress -= upload;
            }
        }

        #endregion
    }
}
