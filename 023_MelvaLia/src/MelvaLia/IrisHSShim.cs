using IxveTo.grpc;
using IxveTo.Sdk;
using ImageAccess;
using QUAVIREX.Common;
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
        private IrisHSCameraState _currentState = IrisHSCameraState.Disconnected;

        // The ROI to apply once a binning change is in effect (see CompleteBinningSetting).
        private Rectangle _completeBinningRoi = Rectangle.Empty;

        #endregion

        #region Events

        public event LiveFrameHandler LiveFrame;
        public event LiveStreamingStateHandler LiveStreamingStateChanged;
        public event PlaybackFrameHandler PlaybackFrame;
        public event PropertiesChangedHandler PropertiesChanged;
        public event StateChangedHandler StateChanged;
        public event RecordingProgressUpdateHandler RecordingProgressUpdate;
        public event CameraIntProgressUpdateHandler CameraStoreProgressUpdate;
        public event CameraEventHandler CameraDisconnected;
        public event CameraEventHandler CameraParameterError;

        // Processing a new recording: the saved recording is taken from the camera into
        // RecordingStorePath between these two events.
        public event CameraEventHandler ProcessingNewRecordingStart;
        public event CameraEventHandler ProcessingNewRecordingEnd;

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
            IsPowerDown = false;
            camera.OnFrameReceived += OnFrameReceived;
            camera.OnServerConnectionError += OnServerConnectionError;
            camera.OnFramerateChange += OnFramerateChange;
            camera.OnBrightnessChange += OnBrightnessChange;
            camera.OnConfigurationError += OnConfigurationError;
            camera.OnRecordingProgress += OnRecordingProgress;
            camera.OnSavingProgress += OnSavingProgress;
            camera.OnFinishedTotalCapturedFrames += OnFinishedTotalCapturedFrames;
            camera.OnCameraShutdown += OnCameraShutdown;

            SetState(IrisHSCameraState.Idle);

            if (initLive)
                LiveEnable();

            return _activeCamera;
        }

        public void DeactivateCamera(bool isPowerDown = false)
        {
            IrisMA camera = _activeCamera;
            if (camera == null) return;

            camera.OnFrameReceived -= OnFrameReceived;
            camera.OnServerConnectionError -= OnServerConnectionError;
            camera.OnFramerateChange -= OnFramerateChange;
            camera.OnBrightnessChange -= OnBrightnessChange;
            camera.OnConfigurationError -= OnConfigurationError;
            camera.OnRecordingProgress -= OnRecordingProgress;
            camera.OnSavingProgress -= OnSavingProgress;
            camera.OnFinishedTotalCapturedFrames -= OnFinishedTotalCapturedFrames;
            camera.OnCameraShutdown -= OnCameraShutdown;
            if (!isPowerDown)
                camera.DisconnectAsync().Wait();

            _cameraInfo.GoingOffline = true;
            _activeCamera = null;
            SetState(isPowerDown ? IrisHSCameraState.PowerDown : IrisHSCameraState.Disconnected);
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

        /// <summary>
        /// The camera's state as the shim drives it; every change is reported through StateChanged.
        /// </summary>
        public IrisHSCameraState CurrentState
        {
            get { return _currentState; }
        }

        private void SetState(IrisHSCameraState state)
        {
            if (_currentState == state) return;
            _currentState = state;
            StateChanged?.Invoke(this, state);
        }

        /// <summary>
        /// Set when the shim is used by the modal application: its recordings are marked as
        /// taken by the modal device.
        /// </summary>
        public bool IsModal { get; set; }

        /// <summary>
        /// Set when recordings are triggered by the modal acquisition (external sync and trigger).
        /// </summary>
        public bool ModalTrigger { get; set; }

        public bool IsPowerDown { get; private set; }

        public bool PowerDownCamera()
        {
            if (!_activeCamera.PowerDownCameraAsync().Result)
                return false;

            IsPowerDown = true;
            DeactivateCamera(true);
            return true;
        }

        private void OnCameraShutdown()
        {
            IsPowerDown = true;
            SetState(IrisHSCameraState.PowerDown);
        }

        #endregion

        #region Live view

        public void LiveEnable()
        {
            if (_activeCamera.SetLiveStreamOnAsync(true).Result)
            {
                _cameraInfo.LiveStreaming = true;
                LiveStreamingStateChanged?.Invoke(this, true);
                SetState(IrisHSCameraState.Ready);
            }
        }

        public void LiveDisable()
        {
            if (_activeCamera.SetLiveStreamOnAsync(false).Result)
            {
                _cameraInfo.LiveStreaming = false;
                LiveStreamingStateChanged?.Invoke(this, false);
                if (_currentState == IrisHSCameraState.Ready)
                    SetState(IrisHSCameraState.Idle);
            }
        }

        /// <summary>
        /// Live view can be started once a camera is active.
        /// </summary>
        public bool LiveReady
        {
            get { return _activeCamera != null; }
        }

        public bool LiveStreaming
        {
            get { return _cameraInfo != null && _cameraInfo.LiveStreaming; }
        }

        /// <summary>
        /// Live frames come from the camera as JPEG images of its monochrome sensor; they are
        /// handed on as 8-bit grey bitmaps, as the panes take them.
        /// </summary>
        private void OnFrameReceived(ImageData imageData)
        {
            if (LiveFrame == null) return;
            Bitmap img = (Bitmap)Image.FromStream(new MemoryStream(imageData.ImageData_.ToByteArray()));
            if (img.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                using (Bitmap decoded = img)
                    img = ImageFileAccess.BuildBitmap((ushort)decoded.Width, (ushort)decoded.Height, ImageFileAccess.ImageIntensitiesBuffered(decoded));
            }
            LiveFrame(this, img);
        }

        #endregion

        #region Settings

        /// <summary>
        /// Reads every capture setting from the camera again into CameraInfo.
        /// </summary>
        public void CurrentSettings()
        {
            _cameraInfo.ClearValidFlags();
            _cameraInfo.SensorRoiSettingsValid = false;

            GetFramerateSetting();
            GetShutterSetting();
            GetAnalogGainSetting();
            GetBitDepthSetting();
            GetBinningSetting();
            GetSensorRoiSetting();
            GetSyncInSetting();
            _cameraInfo.BrightnessPercentage = _activeCamera.GetBrightnessAsync().Result;
            _cameraInfo.BrightnessPctSettingValid = true;
            _cameraInfo.FansEnabled = _activeCamera.GetFansAreOnAsync().Result;
            _cameraInfo.FansSettingValid = true;
        }

        private void GetFramerateSetting()
        {
            _cameraInfo.Framerate = _activeCamera.GetFrameRateAsync().Result;
            _cameraInfo.FramerateSettingValid = true;
            var (min, max) = _activeCamera.GetMinMaxFrameRateAsync().Result;
            _cameraInfo.MinimumFramerateFps = min;
            _cameraInfo.MaximumFramerateFps = max;
            _cameraInfo.MinMaxFramerateSettingsValid = true;
        }

        private void GetShutterSetting()
        {
            _cameraInfo.Shutter = _activeCamera.GetShutterSpeedAsync().Result;
            _cameraInfo.ShutterSettingValid = true;
            var (min, max) = _activeCamera.GetMinMaxShutterSpeedAsync().Result;
            _cameraInfo.MinimumShutter = min;
            _cameraInfo.MaximumShutter = max;
            _cameraInfo.MinMaxShutterSettingsValid = true;
        }

        public void GetAnalogGainSetting()
        {
            _cameraInfo.AnalogGain = (enAnalogGain)(int)_activeCamera.GetGainAsync().Result;
            _cameraInfo.AnalogGainSettingValid = true;
        }

        public void GetBitDepthSetting()
        {
            _cameraInfo.BitDepth = (enImageFormat)(int)_activeCamera.GetBitDepthAsync().Result;
            _cameraInfo.BitDepthSettingValid = true;
        }

        public void GetBinningSetting()
        {
            _cameraInfo.Binning = (enBinning)(int)_activeCamera.GetBinningAsync().Result;
            _cameraInfo.BinningSettingValid = true;
        }

        /// <summary>
        /// The image rectangle with its smallest and largest values; the step is kept in every
        /// member of SensorRoiModRect.
        /// </summary>
        private void GetSensorRoiSetting()
        {
            _cameraInfo.SensorRoiRect = _activeCamera.GetImageROIAsync().Result;
            var (min, max, step) = _activeCamera.GetMinMaxModImageROIAsync().Result;
            _cameraInfo.SensorRoiMinRect = min;
            _cameraInfo.SensorRoiMaxRect = max;
            _cameraInfo.SensorRoiModRect = new Rectangle(step, step, step, step);
            _cameraInfo.SensorRoiSettingsValid = true;
        }

        private void GetSyncInSetting()
        {
            _cameraInfo.SyncInOn = _activeCamera.GetSyncInOnAsync().Result;
            _cameraInfo.SyncInRate = _activeCamera.GetSyncInRateAsync().Result;
            _cameraInfo.SyncInSettingValid = true;
        }

        /// <summary>
        /// A setting the camera refused is reported as a parameter error; what the camera holds
        /// is read again on the next use.
        /// </summary>
        private bool Applied(bool done, IrisHSSettingType setting)
        {
            if (!done)
                CameraParameterError?.Invoke(this);

            PropertiesChanged?.Invoke(this, (ushort)setting, true);
            return done;
        }

        public bool SetFramerate(float fps)
        {
            bool done = _activeCamera.SetFrameRateAsync(fps).Result;
            _cameraInfo.FramerateSettingValid = false;
            _cameraInfo.MaxDurationSettingValid = false;
            _cameraInfo.MaxFramesSettingValid = false;
            return Applied(done, IrisHSSettingType.Framerate);
        }

        public bool SetShutterSpeed(int shutterSpeed)
        {
            bool done = _activeCamera.SetShutterSpeedAsync(shutterSpeed).Result;
            _cameraInfo.ShutterSettingValid = false;
            _cameraInfo.BrightnessPctSettingValid = false;
            return Applied(done, IrisHSSettingType.Shutter);
        }

        public bool SetAnalogGain(enAnalogGain gain)
        {
            bool done = _activeCamera.SetGainAsync((IxveToEnumAnalogGain)(int)gain).Result;
            _cameraInfo.AnalogGainSettingValid = false;
            return Applied(done, IrisHSSettingType.AnalogGain);
        }

        /// <summary>
        /// The bit depth changes the largest frame rate and the recording length.
        /// </summary>
        public bool SetBitDepth(enImageFormat bitDepth)
        {
            bool done = _activeCamera.SetBitDepthAsync((IxveToEnumImageFormat)(int)bitDepth).Result;
            _cameraInfo.BitDepthSettingValid = false;
            _cameraInfo.MinMaxFramerateSettingsValid = false;
            _cameraInfo.MaxDurationSettingValid = false;
            _cameraInfo.MaxFramesSettingValid = false;
            return Applied(done, IrisHSSettingType.BitDepth);
        }

        /// <summary>
        /// Binning changes the sensor's size: the image rectangle in use is scaled to the new
        /// binning and applied by CompleteBinningSetting once the camera reports the new binning.
        /// </summary>
        public bool SetBinning(enBinning binning)
        {
            if (!_cameraInfo.BinningSettingValid)
                GetBinningSetting();
            if (!_cameraInfo.SensorRoiSettingsValid)
                GetSensorRoiSetting();

            float factor = (float)BinningFactor(_cameraInfo.Binning) / BinningFactor(binning);
            Rectangle roi = _cameraInfo.SensorRoiRect;
            _completeBinningRoi = new Rectangle((int)(roi.X * factor), (int)(roi.Y * factor), (int)(roi.Width * factor), (int)(roi.Height * factor));

            bool done = _activeCamera.SetBinningAsync((IxveToEnumBinning)(int)binning).Result;
            _cameraInfo.BinningSettingValid = false;
            _cameraInfo.SensorRoiSettingsValid = false;
            _cameraInfo.MinMaxFramerateSettingsValid = false;
            return Applied(done, IrisHSSettingType.Binning);
        }

        private static int BinningFactor(enBinning binning)
        {
            return binning == enBinning.bin_4X ? 4 : binning == enBinning.bin_2X ? 2 : 1;
        }

        /// <summary>
        /// Second step of a binning change: applies the scaled image rectangle, kept inside the
        /// sensor of the new binning.
        /// </summary>
        public void CompleteBinningSetting()
        {
            if (_completeBinningRoi.IsEmpty) return;

            GetSensorRoiSetting();
            Rectangle roi = Rectangle.Intersect(_completeBinningRoi, new Rectangle(0, 0, (int)_cameraInfo.SensorRoiWidthMax, (int)_cameraInfo.SensorRoiHeightMax));
            _completeBinningRoi = Rectangle.Empty;
            SetImageRectangle(roi);
        }

        public bool SetImageRectangle(Rectangle rect)
        {
            bool done = _activeCamera.SetImageROIAsync(rect).Result;
            _cameraInfo.SensorRoiSettingsValid = false;
            _cameraInfo.MinMaxFramerateSettingsValid = false;
            _cameraInfo.MaxDurationSettingValid = false;
            _cameraInfo.MaxFramesSettingValid = false;
            return Applied(done, IrisHSSettingType.SensorRoi);
        }

        /// <summary>
        /// Image coordinates to sensor coordinates: shifted by the image rectangle's origin.
        /// </summary>
        public Rectangle ImageToSensorRectangle(Rectangle imageRect)
        {
            if (!_cameraInfo.SensorRoiSettingsValid)
                GetSensorRoiSetting();

            Rectangle ret = imageRect;
            ret.Offset(_cameraInfo.SensorRoiRect.X, _cameraInfo.SensorRoiRect.Y);
            return ret;
        }

        /// <summary>
        /// External sync in: every frame is taken on the sync input's pulse.
        /// </summary>
        public bool EnableExternalSyncIn(bool enable)
        {
            bool done = _activeCamera.SetSyncInOnAsync(enable).Result;
            _cameraInfo.SyncInSettingValid = false;
            return Applied(done, IrisHSSettingType.SyncIn);
        }

        /// <summary>
        /// Puts the external inputs back to the camera's own timing (sync in off).
        /// </summary>
        public void ResetExtIO()
        {
            EnableExternalSyncIn(false);
        }

        // The camera's settings as CameraInfo holds them, read while they are not valid.

        public float Framerate
        {
            get
            {
                if (!_cameraInfo.FramerateSettingValid)
                    GetFramerateSetting();
                return _cameraInfo.Framerate;
            }
        }

        public float FramerateMin
        {
            get
            {
                if (!_cameraInfo.MinMaxFramerateSettingsValid)
                    GetFramerateSetting();
                return _cameraInfo.MinimumFramerateFps;
            }
        }

        public float FramerateMax
        {
            get
            {
                if (!_cameraInfo.MinMaxFramerateSettingsValid)
                    GetFramerateSetting();
                return _cameraInfo.MaximumFramerateFps;
            }
        }

        public int Shutter
        {
            get
            {
                if (!_cameraInfo.ShutterSettingValid)
                    GetShutterSetting();
                return _cameraInfo.Shutter;
            }
        }

        public int ShutterMin
        {
            get
            {
                if (!_cameraInfo.MinMaxShutterSettingsValid)
                    GetShutterSetting();
                return _cameraInfo.MinimumShutter;
            }
        }

        public int ShutterMax
        {
            get
            {
                if (!_cameraInfo.MinMaxShutterSettingsValid)
                    GetShutterSetting();
                return _cameraInfo.MaximumShutter;
            }
        }

        public enAnalogGain AnalogGain
        {
            get
            {
                if (!_cameraInfo.AnalogGainSettingValid)
                    GetAnalogGainSetting();
                return _cameraInfo.AnalogGain;
            }
        }

        public enImageFormat ImageFormat
        {
            get
            {
                if (!_cameraInfo.BitDepthSettingValid)
                    GetBitDepthSetting();
                return _cameraInfo.BitDepth;
            }
        }

        private IrisHSCameraInfo SensorRoi
        {
            get
            {
                if (!_cameraInfo.SensorRoiSettingsValid)
                    GetSensorRoiSetting();
                return _cameraInfo;
            }
        }

        public UInt16 Width { get { return (UInt16)SensorRoi.SensorRoiWidth; } }
        public UInt16 Height { get { return (UInt16)SensorRoi.SensorRoiHeight; } }
        public UInt16 Left { get { return (UInt16)SensorRoi.SensorRoiXOffset; } }
        public UInt16 Top { get { return (UInt16)SensorRoi.SensorRoiYOffset; } }
        public UInt16 MaxWidth { get { return (UInt16)SensorRoi.SensorRoiWidthMax; } }
        public UInt16 MaxHeight { get { return (UInt16)SensorRoi.SensorRoiHeightMax; } }
        public UInt16 MinHeight { get { return (UInt16)SensorRoi.SensorRoiHeightMin; } }
        public UInt16 ImageSizeStepX { get { return (UInt16)SensorRoi.SensorRoiWidthMod; } }
        public UInt16 ImageSizeStepY { get { return (UInt16)SensorRoi.SensorRoiHeightMod; } }
        public UInt16 ImageOffsetStepX { get { return (UInt16)SensorRoi.SensorRoiXOffsetMod; } }
        public UInt16 ImageOffsetStepY { get { return (UInt16)SensorRoi.SensorRoiYOffsetMod; } }

        private void OnFramerateChange(float fps, float minFps, float maxFps)
        {
            _cameraInfo.FramerateSettingValid = false;
            _cameraInfo.MinMaxFramerateSettingsValid = false;
            _cameraInfo.SensorRoiSettingsValid = false;
            PropertiesChanged?.Invoke(this, (ushort)(IrisHSSettingType.Framerate | IrisHSSettingType.SensorRoi), true);
        }

        private void OnBrightnessChange(float brightness)
        {
            _cameraInfo.ShutterSettingValid = false;
            _cameraInfo.BrightnessPctSettingValid = false;
            PropertiesChanged?.Invoke(this, (ushort)IrisHSSettingType.Shutter, true);
        }

        private void OnConfigurationError(string message)
        {
            _logger?.WriteDebug("IrisHSShim - configuration error: " + message);
            CameraParameterError?.Invoke(this);
        }

        /// <summary>
        /// Whether the camera's fans run, read from the camera while the cached value is not valid;
        /// setting it switches them.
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
            set { SetFansOn(value); }
        }

        public bool SetFansOn(bool fansOn)
        {
            _cameraInfo.FansSettingValid = false;
            return _activeCamera.SetFansAsync(fansOn).Result;
        }

        #endregion

        #region Recording

        /// <summary>
        /// Starts recording into the camera's memory: preTriggerSec before the trigger,
        /// postTriggerSec after it.
        /// </summary>
        public bool StartPreTrigger(float preTriggerSec, float postTriggerSec, bool autoSave)
        {
            TotalFrames = 0;
            TotalCapturedFrames = 0;
            bool done = _activeCamera.StartPreTriggerAsync(preTriggerSec, postTriggerSec, autoSave).Result;
            if (done)
                SetState(IrisHSCameraState.Recording);
            return done;
        }

        public bool StartPostTrigger()
        {
            return _activeCamera.StartPostTriggerAsync().Result;
        }

        public bool StopRecording()
        {
            bool done = _activeCamera.StopRecordingAsync().Result;
            if (done)
                SetState(LiveStreaming ? IrisHSCameraState.Ready : IrisHSCameraState.Idle);
            return done;
        }

        /// <summary>
        /// Ends any recording so that the camera takes settings again.
        /// </summary>
        public void ForceCameraIdle()
        {
            if (_currentState == IrisHSCameraState.Recording)
                StopRecording();
        }

        /// <summary>Frames recorded so far (the recording's length once it has ended).</summary>
        public uint TotalFrames { get; private set; }

        /// <summary>Frames the recording is to take.</summary>
        public uint CaptureFrames { get; private set; }

        /// <summary>The trigger's frame in the recording.</summary>
        public uint TriggerFrame { get; private set; }

        /// <summary>Frames the camera holds from the last recording.</summary>
        public int TotalCapturedFrames { get; private set; }

        private void OnRecordingProgress(int currentFrame, int totalFrames, int triggerFrame)
        {
            TotalFrames = (uint)currentFrame;
            CaptureFrames = (uint)totalFrames;
            TriggerFrame = (uint)triggerFrame;
            RecordingProgressUpdate?.Invoke(this, CaptureFrames, TriggerFrame, TotalFrames);
        }

        private void OnSavingProgress(int current, int total)
        {
            CameraStoreProgressUpdate?.Invoke(this, current, total);
        }

        /// <summary>
        /// The camera has stored a recording: it is complete, and processed at once when
        /// AutoProcessNewRecording is set.
        /// </summary>
        private void OnFinishedTotalCapturedFrames(int frames)
        {
            TotalCapturedFrames = frames;
            TotalFrames = (uint)frames;
            SetState(LiveStreaming ? IrisHSCameraState.Ready : IrisHSCameraState.Idle);
            CameraStoreProgressUpdate?.Invoke(this, frames, frames);

            if (AutoProcessNewRecording && !string.IsNullOrEmpty(RecordingStorePath))
                new Thread(DoProcessNewRecording) { IsBackground = true }.Start();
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

        #region New recordings

        /// <summary>
        /// When set, every recording the camera stores is processed into RecordingStorePath;
        /// otherwise the caller starts it with DoProcessNewRecording.
        /// </summary>
        public bool AutoProcessNewRecording { get; set; } = true;

        /// <summary>The folder on this computer that recordings are processed into.</summary>
        public string ClientRecordingsDirectory { get; set; }

        /// <summary>The recording file the next new recording is written to.</summary>
        public string RecordingStorePath { get; set; }

        /// <summary>The user's properties written into that recording's header.</summary>
        public UserRecProps UserProperties { get; set; }

        /// <summary>
        /// Takes the newest recording stored on the camera (a stack of JPEG frames) into a
        /// recording file at RecordingStorePath, between ProcessingNewRecordingStart and
        /// ProcessingNewRecordingEnd.
        /// </summary>
        public void DoProcessNewRecording()
        {
            ProcessingNewRecordingStart?.Invoke(this);
            ImageFileAccess file = new ImageFileAccess(_logger);
            try
            {
                JpegStackRecording stack = _activeCamera.GetJpegStackPlaybackInfoAsync().Result.Recordings
                    .OrderBy(r => r.ModifiedUnixSeconds).ThenBy(r => r.FirstFrameIndex).Last();

                string path = RecordingStorePath;
                if (!Path.IsPathRooted(path) && !string.IsNullOrEmpty(ClientRecordingsDirectory))
                    path = Path.Combine(ClientRecordingsDirectory, path);

                UserRecProps uProps = UserProperties;
                RecordingProperties recProps = new RecordingProperties(Width, Height, Left, Top, Framerate, FramerateMax, 0d, Shutter, _cameraInfo.BrightnessPercentage,
                    enImageFormat.Mono8, _cameraInfo.ManufacturerName, GetBuildDate(), GetVersion(), 0u, _cameraInfo.ModelName,
                    string.Format("{0}x{1}", MaxWidth, MaxHeight), "N/A", _cameraInfo.SerialNumber,
                    uProps.FocalLength, uProps.Distance, uProps.DistanceUnits, uProps.DistanceCalculated,
                    enLightingType.Continuous, enAcquisitionMode.Normal, uProps.AcquisitionType, uProps.UserDescription, uProps.LineFrequency,
                    0, uProps.FrameOrientationRequested, enFrameOrientation.Normal, Framerate, AnalogGain, _cameraInfo.Binning, IsModal ? enAcquisitionDevice.Modal_MA : enAcquisitionDevice.Iris_MA,
                    uProps.AssetSpeed, 0d, 0d, 0d, 0d, enTimeUnit.Seconds, 0u, (byte)0, 0d, 0, 0, null, 0d, (Rectangle?)null,
                    enELensType.None, 0f, 0f, 0f, null);
                if (uProps.ThresholdSetBy != 0)
                {
                    recProps.Threshold_Low = uProps.ThresholdLow;
                    recProps.Threshold_High = uProps.ThresholdHigh;
                    recProps.Threshold_SetBy = (ThresholdSetMode)uProps.ThresholdSetBy;
                }

                if (!file.InitializeImageFile(path, recProps, false))
                    throw new Exception("IrisHSShim.DoProcessNewRecording - unable to create " + path);

                // The camera sends JPEG frames; the recording holds their 8-bit grey values.
                uint written = 0;
                DateTime start = DateTime.Now;
                _activeCamera.DownloadJpegStackFramesAsync(stack.FirstFrameIndex, stack.FirstFrameIndex + stack.FrameCount - 1, frame =>
                {
                    using (Bitmap bmp = new Bitmap(new MemoryStream(frame.JpegData.ToByteArray())))
                    {
                        byte[] grey = new byte[bmp.Width * bmp.Height];
                        for (int y = 0; y < bmp.Height; y++)
                            for (int x = 0; x < bmp.Width; x++)
                                grey[y * bmp.Width + x] = (byte)(bmp.GetPixel(x, y).GetBrightness() * 255f + 0.5f);
                        file.AddImage(new QUAVIREX_Image(grey, written, start.AddSeconds(written / Framerate)), true);
                    }
                    written++;
                    CameraStoreProgressUpdate?.Invoke(this, (int)written, (int)stack.FrameCount);
                    return System.Threading.Tasks.Task.CompletedTask;
                }).Wait();
                file.UpdateAndCloseImageFile(written);
            }
            catch (Exception ex)
            {
                _logger?.WriteDebug("IrisHSShim.DoProcessNewRecording - " + ex.GetBaseException().Message);
                file.CloseImageFile();
            }
            finally
            {
                ProcessingNewRecordingEnd?.Invoke(this);
            }
        }

        #endregion

        #region Capture directory

        /// <summary>
        /// Whether the camera's captures directory can be used: the camera reports it on a
        /// storage layout that its share exposes, and lists the recordings stored there. The
        /// recordings are taken over the camera server (DoProcessNewRecording), not the share.
        /// </summary>
        public bool IsCaptureDirectoryAccessible()
        {
            try
            {
                _activeCamera.GetRecordingPath();
                return _activeCamera.ListStoredRecordingsAsync().Result != null;
            }
            catch (Exception ex)
            {
                _logger?.WriteDebug("IrisHSShim.IsCaptureDirectoryAccessible - " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes the recordings in the camera's captures directory, so the next stored
        /// recording is the only one there.
        /// </summary>
        public bool ClearCapturesDirectory()
        {
            return _activeCamera.DeleteAllStoredRecordingsAsync().Result;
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
