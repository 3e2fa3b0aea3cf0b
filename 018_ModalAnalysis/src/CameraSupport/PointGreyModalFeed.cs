/*
 * Drives one or two FlyCapture2 cameras of the single model named by CAMERA_23S6M for modal
 * recording. It discovers and connects the cameras, then programs a Raw12 Format7 image, manual
 * frame rate, gain and shutter, and hardware triggering. Two background threads do the work: the
 * grab thread retrieves one buffer per camera each pass and copies the bytes into pooled arrays
 * wrapped as LightweightImage sets. During an acquisition those sets go into a circular buffer;
 * otherwise they are queued for the push thread, which hands them to the image delegate. The usual
 * order is DiscoverCameras, then InitializeFeed, then StopFeed, StopGrabLoop or Reset, and finally
 * ShutDown or Release.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Timers;

using FlyCapture2Managed;
using ImageAccess;
using QUAVIREX.Common;

using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Calculations;
using LorraRex;

namespace ModalAnalysis.CameraSupport
{
    /// <summary>
    /// One shared instance is reached through Instance. Pooled byte arrays pass between the grab
    /// thread, the push queue, the circular buffer and the image delegate. Whichever of them holds
    /// an array last returns it with ReleaseBuffer.
    /// </summary>
    public class PointGreyModalFeed : ModalFeed
    {
        // indicate number of possible Pt. Grey camera devices to support
        private static readonly uint MAX_CAMERAS = 2;
        /// <summary>
        /// Copied into each camera's FC2Config.numBuffers by InitCamera. With GrabMode.BufferFrame
        /// the driver queues up to this many frames per camera, and the flush step in GrabLoop
        /// drains them one RetrieveBuffer call at a time.
        /// </summary>
        private static readonly uint NUM_CAMERA_BUFFERS = 400;
        /// <summary>
        /// Counts constructions for the whole process. Each new instance takes the current value as
        /// its Index, so the instance built after a Release gets the next number, for example 1 on
        /// the second construction.
        /// </summary>
        private static int _nextFeedIdx = 0;
        /// <summary>
        /// Backing field for Instance; Release sets it back to null.
        /// </summary>
        private static PointGreyModalFeed _instance = null;

        /// <summary>
        /// The timer is static and created only once, so it outlives Release. Each construction
        /// adds its own Elapsed handler to it through InitTimer.
        /// </summary>
        private static System.Timers.Timer _pushFrameTimer = null;
        /// <summary>
        /// Timer interval in milliseconds. It is also the base of the grab timeout used outside
        /// acquisition: InitTimer sets _pushFrmTO to ceil(50 × 1.5) = 75 ms.
        /// </summary>
        private static readonly double PUSH_TIMER_TICK = 50;

        // Instance Methods
        private PointGreyModalFeed() : base()
        {
            // Only Instance calls this private constructor. The buffer pool, thread control blocks
            // and push queue are created here, so DiscoverCameras and InitializeGrabLoop can drain
            // the queue before any camera exists; the threads themselves start later, in
            // InitializeGrabLoop.
            _feedIdx = _nextFeedIdx++;

            _bufferPool = BufferPool.Instance;

            _grabThread = null;
            _grabThreadCtl = new ThreadControlBlock();

            _pushThread = null;
            _pushThreadCtl = new ThreadControlBlock();
            _pushQueue = new ConcurrentQueue<LightweightImage[]>();

            // Setting Unspecified changes no other flags, because SetDaqAcqState only acts on
            // Starting and Running, and only when a circular buffer exists.
            SetDaqAcqState(ModalDaqAcqState.Unspecified);

            // Sets up the shared timer and the default grab timeouts that GrabLoop applies on its
            // first pass.
            InitTimer();
        }

        /// <summary>
        /// Built on first access and reused until Release nulls it. The next access then builds a
        /// fresh instance with a new Index.
        /// </summary>
        public static PointGreyModalFeed Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PointGreyModalFeed();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Clears the delegates, then asks both threads to stop and unregisters the bus callbacks
        /// through ShutDown, and finally drops the instance. With no instance it does nothing.
        /// </summary>
        public static void Release()
        {
            if (_instance != null)
            {
                _instance.ClearDelegates();
                _instance.ShutDown();
                _instance = null;
            }
        }

        #region Modal feed functionality
        // Instance Properties
        public int Index
        { get { return _feedIdx; } }

        /// <summary>
        /// Upper bound that DiscoverCameras applies to the number of connected cameras.
        /// </summary>
        public static uint MaxCameras
        {
            get { return MAX_CAMERAS; }
        }

        /// <summary>
        /// Model of camera 0, taken from the info cached by DiscoverCameras or InitCamera.
        /// </summary>
        public override string CameraModel
        { get { return GetCameraModel(0); } }

        public string GetCameraModel(int camIdx)
        {
            // Returns null when the info entry for that index has not been filled.
            if (_cameraInfo[camIdx] != null) { return _cameraInfo[camIdx].modelName; }
            return null;
        }

        public override QUAVIREX.Common.enCameraModel CameraType
        { get { return GetCameraType(0); } }
        /// <summary>
        /// Only the exact CAMERA_23S6M model string maps to an enum value. Any other model, or a
        /// missing info array or entry, throws, so callers need DiscoverCameras to have run first.
        /// </summary>
        public QUAVIREX.Common.enCameraModel GetCameraType(int camIdx)
        {
            if (_cameraInfo != null && _cameraInfo[camIdx] != null)
            {
                if (_cameraInfo[camIdx].modelName.CompareTo(CAMERA_23S6M) == 0)
                { return enCameraModel.Grasshopper3_23S6M; }
                else
                { throw new Exception("PointGreyModalFeed.GetCameraType - Unexpected camera model name"); }
            }
            else { throw new Exception("PointGreyModalFeed.GetCameraType - null _cameraInfo structure"); }
        }

        public override string CameraSerialNumber
        {
            get { return GetCameraSerialNumber(0); }
        }
        /// <summary>
        /// Asks a fresh bus manager for the serial at this bus enumeration index instead of reading
        /// the connected _cameraArray entry, so the result follows bus order. Any failure is
        /// rethrown as a plain Exception, and the FC2 details are not kept.
        /// </summary>
        public override string GetCameraSerialNumber(int camIdx)
        {
            try
            {
                ManagedBusManager _busMgr = new ManagedBusManager();
                uint serialNumber = _busMgr.GetCameraSerialNumberFromIndex((uint)camIdx);
                return serialNumber.ToString();
            }
            catch
            {
                throw new Exception("PointGreyModalFeed - unable to obtain camera serial number");
            }
        }

        /// <summary>
        /// False when no info is cached for the index.
        /// </summary>
        public bool IsColorCamera(int camIdx)
        { return ((_cameraInfo[camIdx] != null) && _cameraInfo[camIdx].isColorCamera); }

        /// <summary>
        /// BayerTileFormat.None when no info is cached for the index.
        /// </summary>
        public BayerTileFormat GetBayerTileFormat(int camIdx)
        {
            if (_cameraInfo[camIdx] != null) { return _cameraInfo[camIdx].bayerTileFormat; }
            return BayerTileFormat.None;
        }

        // returns true if the requisite camera is connected to the computer
        public override bool IsCameraAvailable(uint msTimeout) 
        {
            // Polls the bus until at least one camera appears or msTimeout passes, sleeping 100 ms
            // after each empty count; msTimeout 500 gives roughly five polls. A failing count
            // shows a message and counts as zero. It then briefly connects to bus index 0, stores
            // its model in _foundModelName, and returns true only for the supported model. The
            // using block disposes the temporary camera.
            Stopwatch sw = Stopwatch.StartNew();
            ManagedBusManager busMgr = new ManagedBusManager();
            uint numCameras = 0;

            do
            {
                try
                {
                    numCameras = busMgr.GetNumOfCameras();
                }
                catch (FC2Exception fc2ex)
                {
                    fc2ex.Dispose();
                    MessageBox.Show("Error getting cameras.");
                }

                if (numCameras == 0) { Thread.Sleep(100); }
                if (numCameras != 0) { break; }   // only delay if the camera states can't be determined (e.g. in a state of transition)
            } while (sw.Elapsed.TotalMilliseconds < msTimeout);

            if (numCameras == 0) { return false; }

            try
            {
                // Connect to a camera with index 0
                ManagedMELREMEXGuid g_tmpGuid = busMgr.GetCameraFromIndex(0);
                busMgr.GetInterfaceTypeFromGuid(g_tmpGuid);

                using (ManagedCamera tempCam = new ManagedCamera())
                {
                    bool success = true;
                    try
                    {
                        // Connect to the first camera and query its camera info
                        tempCam.Connect(g_tmpGuid);
                    }
                    catch (FC2Exception ex)
                    {
                        // Only an incompatible driver skips the model query. Any other connect
                        // error is disposed, and GetCameraInfo is still attempted.
                        if (ex.Type == ErrorType.IncompatibleDriver)
                        {
                            success = false;
                        }
                        ex.Dispose();
                    }
                    if (success)
                    {
                        CameraInfo info = tempCam.GetCameraInfo();

                        _foundModelName = info.modelName;

                        if (info.modelName.CompareTo(CAMERA_23S6M) == 0)
                        { return true; }
                    }
                }
            }
            catch (FC2Exception fc2ex)
            {
                fc2ex.Dispose();
                MessageBox.Show("Error finding camera.");
            }

            // unable to connect to camera
            return false;
        }

        /// <summary>
        /// Treats the per-camera flags as one state: true when every flag is set, false when none
        /// is, and an exception when they disagree, as after camera 0 started but camera 1 did not.
        /// An empty array counts as active, because both counters equal its length of 0 and the
        /// first test wins.
        /// </summary>
        private bool IsCaptureActive
        {
            get
            {
                int numActive = 0;
                int numInactive = 0;
                for (int i = 0; i < _captureActive.Length; i++)
                {
                    if (_captureActive[i])
                    { ++numActive; }
                    else
                    { ++numInactive; }
                }
                if (numActive == _captureActive.Length) { return true; }
                else if (numInactive == _captureActive.Length) { return false; }
                else { throw new Exception("PointGreyModalFeed.IsCaptureActive - capture active flags inconsistent"); }
            }
        }

        // returns the current # of usable cameras
        public override uint DiscoverCameras()
        {
            // Rebuilds the camera set from scratch. It resets the stereo indices and the
            // acquisition state, returns queued images to the pool, stops and disconnects cameras
            // from an earlier discovery, and registers the bus callbacks once. It then probes the
            // bus and, if the probe passes, connects up to MAX_CAMERAS cameras and sizes every
            // per-camera array to that count. It returns the number connected, or 0 when the probe
            // rejected the setup.
            _camerasFound = 0;
            _leftIdx = -1;
            _rightIdx = -1;

            SetDaqAcqState(ModalDaqAcqState.Unspecified);

            // A failed TryDequeue waits 5 ms and tries again. Each dequeued set returns its
            // non-null byte arrays to the pool, so no array is lost when the queue is emptied.
            while (_pushQueue.Count > 0)
            {
                if (!_pushQueue.TryDequeue(out LightweightImage[] lwia))
                {
                    System.Threading.Thread.Sleep(5);
                }
                else
                {
                    for (int n = 0; n < lwia.Length; ++n)
                    {
                        if (lwia[n] != null)
                        { _bufferPool.ReleaseBuffer(lwia[n]._bytes); }
                    }
                }
            }

            if (_cameraArray != null)
            {
                // Capture is stopped on all cameras before any of them is disconnected.
                if (IsCaptureActive)
                {
                    StopCapture();
                }

                for (uint i = 0; i < _cameraArray.Length; i++)
                {
                    if (_cameraArray[i].IsConnected())
                    {
                        try
                        {
                            _cameraArray[i].Disconnect();
                        }
                        catch (FC2Exception fc2Ex)
                        {
                            fc2Ex.Dispose();
                        }
                        catch (Exception) { }
                    }
                }
            }

            // Callbacks are registered only when the bus manager is first created. ShutDown
            // unregisters them and nulls _busMgr, so a later call here registers them again.
            if (_busMgr == null)
            {
                _busMgr = new ManagedBusManager();
                _busConnectHandle = _busMgr.RegisterCallback(OnCameraConnect, ManagedCallbackType.BusArrival, IntPtr.Zero);
                _busDisconnectHandle = _busMgr.RegisterCallback(OnCameraDisconnect, ManagedCallbackType.BusRemoval, IntPtr.Zero);
            }

            uint numCameras = _busMgr.GetNumOfCameras();

            // The probe stops at the first camera that connects and reports the supported model,
            // so only one model is checked. A USB2 interface, an unsupported model, a connect
            // error (which sets failed) or another FC2 exception ends discovery with 0, before any
            // array is rebuilt.
            for (uint i = 0; i < numCameras; i++)
            {
                bool failed = false;
                try
                {
                    // Connect to a camera
                    ManagedMELREMEXGuid camGuid = _busMgr.GetCameraFromIndex(i);

                    if (_busMgr.GetInterfaceTypeFromGuid(camGuid) == InterfaceType.USB2)
                    {
                        MessageBox.Show("USB2 connection to camera has been detected.  Acquisition framerate would be very limited given this connection type.  Please verify camera is connected to a USB3 port.  Restarting your computer could solve this problem if connection is correct.", "Connection Type", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        failed = true;
                        return 0;
                    }

                    using (ManagedCamera cam = new ManagedCamera())
                    {
                        bool success = true;
                        try
                        {
                            // Connect to the camera
                            cam.Connect(camGuid);
                        }
                        catch (FC2Exception ex)
                        {
                            failed = true;
                            if (ex.Type == ErrorType.IncompatibleDriver)
                            {
                                success = false;
                            }
                            ex.Dispose();
                        }
                        if (success)
                        {
                            CameraInfo info = cam.GetCameraInfo();

                            if (info.modelName.CompareTo(CAMERA_23S6M) != 0)
                            {
                                MessageBox.Show("Unsupported camera model detected.\nPlease connect onlyGrasshopper3 GS3-U3-23S6M cameras", "Unsupported Camera", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                failed = true;
                                return 0;
                            }
                            // Leaving the for loop here skips the failed check below, because
                            // failed is still false for this camera.
                            break;
                        }
                        else
                        {
                            MessageBox.Show("An incompatible driver is installed on device: " + ManagedUtilities.GetDriverDeviceName(camGuid));
                            if (cam.IsConnected())
                            {
                                cam.Disconnect();
                            }
                            // Don't break here, the other camera might be able to work
                        }
                    }
                }
                catch (FC2Exception fc2ex)
                {
                    fc2ex.Dispose();
                    MessageBox.Show("Error finding camera.");
                    return 0;
                }
                if (failed)
                {
                    return 0;
                }
            }

            if (numCameras > MAX_CAMERAS) { numCameras = MAX_CAMERAS; }// some applications may limit the # of cameras to less then what the hardware supports
            // Three cameras on the bus give 3, trimmed to 2 above, so only bus indices 0 and 1 are
            // connected below.
            _camerasFound = numCameras;
            // ShutterMaxFactor is set through the class name, so the factor applies to every
            // properties object: 0.95 with two cameras and 1 otherwise.
            PointGreyCameraProperties.ShutterMaxFactor = (numCameras == 2) ? 0.95f : 1f;// a bit of a hack for a stereo configuration
            _cameraArray = new ManagedCamera[_camerasFound];
            _cameraInfo = new CameraInfo[_camerasFound];
            _cameraProps = new PointGreyCameraProperties[_camerasFound];
            _captureActive = new bool[_camerasFound];
            _rawImages = new ManagedImage[_camerasFound];
            // Cleared so that CameraStrings rebuilds its labels for the new camera count.
            _cameraStrings = null;
            // Connecting in bus order makes _cameraArray[i] the camera at bus index i, the same
            // index GetCameraSerialNumber uses. A connect failure here is not caught and reaches
            // the caller.
            for (uint i = 0; i < _camerasFound; i++)
            {
                _cameraArray[i] = new ManagedCamera();
                
                // Connect to a camera
                ManagedMELREMEXGuid camGuid = _busMgr.GetCameraFromIndex(i);
                _cameraArray[i].Connect(camGuid);
                _cameraInfo[i] = _cameraArray[i].GetCameraInfo();
                _captureActive[i] = false;
                _rawImages[i] = new ManagedImage();
            }
            // The timestamp history starts fresh. _prevDblStamp entries are null, so the first
            // frame after discovery is never treated as a rollover.
            _currDblStamp = new double[_camerasFound];
            _currFrmrt = new double[_camerasFound];
            _timeouts = new int[_camerasFound];
            _prevDblStamp = new Nullable<double>[_camerasFound];

            return _camerasFound;
        }

        // 1st step in applying proper configuration to a camera - dominated by all camera properties/attributes
        // operations are based on PtGrey's sample programs
        public override bool InitializeCameras(bool resetCameraProperties, AppSettingsModal appSettingsModal, AppSettingsShared appSettingsShared)
        {
            // Needs a successful DiscoverCameras first; with no cameras it returns false without
            // touching any hardware. InitCamera configures each camera. For a pair, the stored
            // stereo calibration picks the master whose ROI, shutter and gain are copied to the
            // other camera. If no calibration file exists for the two serials, each camera keeps
            // its own settings.
            if (_camerasFound <= 0) { return false; }

            for (int i = 0; i < _camerasFound; ++i)
            { InitCamera(i, resetCameraProperties, appSettingsModal, appSettingsShared); }

            if (_camerasFound > 1)
            {
                string[] currSerialNums = new string[2];
                currSerialNums[0] = GetCameraSerialNumber(0);
                currSerialNums[1] = GetCameraSerialNumber(1);
                List<StereoCalibrationFile> files = StereoCalibration.GetCalibrationFiles(currSerialNums[0], currSerialNums[1]);
                if (files != null && files.Count > 0)
                {
                    // The master is camera 0 when the first calibration file lists camera 0's
                    // serial as the left camera, otherwise camera 1. Later files are not
                    // consulted.
                    int master = (files[0].LeftCamSerialNo == currSerialNums[0]) ? 0 : 1;
                    MatchCameraProperties(master);
                    DoCameraPropertiesMatch(master);
                }
            }

            return true;
        }

        public override bool HaveCamera
        { get { return (_cameraArray != null && _cameraArray.Length > 0 && _cameraArray[0] != null); } }

        /// <summary>
        /// Refreshes the master's cached properties, then compares each other camera's ROI, shutter
        /// and gain with the master's and pushes the master's value where they differ. The update
        /// methods used here loop over every camera, so the master is rewritten with its own value
        /// too. Each write is followed by a refresh, so the next comparison sees the value the
        /// device now reports.
        /// </summary>
        private void MatchCameraProperties(int master)
        {
            UpdateCameraProperties(master, -1);
            for (uint camIdx = 0; camIdx < _camerasFound; camIdx++)
            {
                if (camIdx != master)
                {
                    UpdateCameraProperties((int)camIdx, -1);

                    if (_cameraProps[camIdx].ImageRectangle != _cameraProps[master].ImageRectangle)
                    {
                        UpdateImageBppSizeOffset(_cameraProps[master].ImageRectangle, 0);
                        UpdateCameraProperties((int)camIdx, -1);
                    }

                    if (_cameraProps[camIdx].Shutter != _cameraProps[master].Shutter)
                    {
                        UpdateCameraShutter(_cameraProps[master].Shutter);
                        UpdateCameraProperties((int)camIdx, -1);
                    }

                    if (_cameraProps[camIdx].Gain != _cameraProps[master].Gain)
                    {
                        UpdateCameraGain(_cameraProps[master].Gain);
                        UpdateCameraProperties((int)camIdx, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same refresh-and-compare pass without writing anything. It returns false at the
        /// first camera whose width, height, left, top, shutter or gain differs from the master's,
        /// and true when all match or there is only one camera.
        /// </summary>
        private bool DoCameraPropertiesMatch(int master)
        {
            UpdateCameraProperties(master, -1);
            for (uint camIdx = 0; camIdx < _camerasFound; camIdx++)
            {
                if (camIdx != master)
                {
                    UpdateCameraProperties((int)camIdx, -1);

                    if (_cameraProps[camIdx].Width != _cameraProps[master].Width ||
                        _cameraProps[camIdx].Height != _cameraProps[master].Height ||
                        _cameraProps[camIdx].Left != _cameraProps[master].Left ||
                        _cameraProps[camIdx].Top != _cameraProps[master].Top)
                    { return false; }

                    if (_cameraProps[camIdx].Shutter != _cameraProps[master].Shutter)
                    { return false; }

                    if (_cameraProps[camIdx].Gain != _cameraProps[master].Gain)
                    { return false; }
                }
            }
            return true;
        }

        /// <summary>
        /// Order matters here. Strobes and triggering are cleared first, so the camera is
        /// untriggered while it is configured, and SetModalTriggering re-arms it at the end.
        /// UpdateCameraProperties has to run after Raw12 is applied, because it throws for any
        /// other pixel format. The camera must already be connected by DiscoverCameras.
        /// </summary>
        public void InitCamera(int camIdx, bool resetCameraProperties, AppSettingsModal appSettingsModal, AppSettingsShared appSettingsShared) 
        {
            ResetStrobeAndTriggering(camIdx);

            ManagedCamera cam = _cameraArray[camIdx];
            _cameraInfo[camIdx] = cam.GetCameraInfo();

            FC2Config camConfig = cam.GetConfiguration();
            // With 400 driver buffers in BufferFrame mode, frames are queued rather than only the
            // newest being kept. Each RetrieveBuffer waits up to 200 ms until GrabLoop replaces
            // this timeout with _reqFrmTO.
            camConfig.numBuffers = NUM_CAMERA_BUFFERS;
            camConfig.grabMode = GrabMode.BufferFrame;
            camConfig.grabTimeout = 200;
            camConfig.isochBusSpeed = BusSpeed.S_FASTEST; 
            cam.SetConfiguration(camConfig);

            EmbeddedImageInfo imageInfo = cam.GetEmbeddedImageInfo();
            // Embedded timestamps are switched on where supported, because GrabLoop reads each
            // image's timeStamp for rollover, drop and frame-time calculations.
            if (imageInfo.timestamp.available)
            {
                if (!imageInfo.timestamp.onOff)
                {
                    imageInfo.timestamp.onOff = true;
                    cam.SetEmbeddedImageInfo(imageInfo);
                }
            }

            Format7ImageSettings imgSettings = new Format7ImageSettings();
            bool settingsValid = false;
            Format7PacketInfo fmt7PacketInfo;
            uint pktSize = 0;
            float pctBusSpeed = 0;
            cam.GetFormat7Configuration(imgSettings, ref pktSize, ref pctBusSpeed);

            enDefaultLineFreq dlf = appSettingsShared.DefaultLineFrequency;
            // The requested rate is twice the line frequency value, so 60 gives 120 and 50 gives
            // 100. It is written to the camera only when resetCameraProperties is set.
            double framerate = (float)(LineFrequencySelection.GetLineFreq(dlf) * 2);

            PixelFormat fmt = PixelFormat.PixelFormatRaw12;
            Mode mode = Mode.Mode7;

            // Format7 is rewritten only when the format or mode differs from Raw12 Mode7, or when
            // a reset is asked for. On a reset the ROI comes from GetDefaultROI; otherwise the
            // camera's current ROI is kept.
            if (imgSettings.pixelFormat != fmt || imgSettings.mode != mode || resetCameraProperties)
            {
                imgSettings.pixelFormat = fmt;
                imgSettings.mode = mode;

                if (resetCameraProperties)
                {
                    ushort width, minHeight, left, top;
                    GetDefaultROI(out width, out minHeight, out left, out top, dlf);

                    imgSettings.width = width;
                    imgSettings.height = minHeight;
                    imgSettings.offsetX = left;
                    imgSettings.offsetY = top;
                }

                settingsValid = false;
                fmt7PacketInfo = new Format7PacketInfo();

                // find recommended packet size for the specified settings
                try
                {
                    // If validation throws, a message is shown and settingsValid stays false. The
                    // camera then keeps its earlier Format7 configuration, and
                    // UpdateCameraProperties throws later if that format is not Raw12.
                    fmt7PacketInfo = cam.ValidateFormat7Settings(imgSettings, ref settingsValid);
                }
                catch (FC2Exception fc2ex) 
                { 
                    fc2ex.Dispose();
                    MessageBox.Show("Error setting camera properties.  Packet information is invalid."); 
                }

                // apply settings (if valid) and update images
                if (settingsValid)
                { cam.SetFormat7Configuration(imgSettings, fmt7PacketInfo.recommendedBytesPerPacket); }
            }

            // Auto exposure is turned off, and frame rate, gain and shutter are put into manual
            // mode, so the values written through this class are not changed by the camera's
            // automatic control.
            CameraProperty autoExposure = cam.GetProperty(PropertyType.AutoExposure);
            if (autoExposure.onOff)
            {
                autoExposure.onOff = false;
                cam.SetProperty(autoExposure);
            }

            CameraProperty framerateProp = cam.GetProperty(PropertyType.FrameRate);
            // Each frame rate flag is written as soon as it changes, so up to three SetProperty
            // calls happen before the optional absolute value write.
            if (!framerateProp.onOff)
            { framerateProp.onOff = true; cam.SetProperty(framerateProp); }
            if (framerateProp.autoManualMode)
            { framerateProp.autoManualMode = false; cam.SetProperty(framerateProp); }
            if (!framerateProp.absControl)
            { framerateProp.absControl = true; cam.SetProperty(framerateProp); }
            if (resetCameraProperties)
            {
                framerateProp.absValue = (float)framerate;
                cam.SetProperty(framerateProp);
            }

            CameraProperty gain = cam.GetProperty(PropertyType.Gain);
            // Gain leaves auto mode if needed, and on a reset it is also set to 0; both changes go
            // out in one SetProperty call.
            if (gain.autoManualMode || resetCameraProperties)
            {
                if (gain.autoManualMode)
                { gain.autoManualMode = false; }
                if (resetCameraProperties)
                { gain.absValue = 0.0f; }
                cam.SetProperty(gain);
            }

            CameraProperty shutter = cam.GetProperty(PropertyType.Shutter);
            if (shutter.autoManualMode)
            { shutter.autoManualMode = false; cam.SetProperty(shutter); }

            CameraPropertyInfo shutterInfo = cam.GetPropertyInfo(PropertyType.Shutter);
            // A shutter above the camera's reported absolute maximum is pulled down to that
            // maximum.
            if (shutter.absValue > shutterInfo.absMax)
            { shutter.absValue = shutterInfo.absMax; cam.SetProperty(shutter); }

            SetModalTriggering(camIdx);
            UpdateCameraProperties(camIdx);
        }

        /// <summary>
        /// Built from the cached properties, not read from the device, so it reflects the last
        /// UpdateCameraProperties call.
        /// </summary>
        public Rectangle CurrentImageFrame(int camIdx)
        { 
            return new Rectangle((int)_cameraProps[camIdx].Left, (int)_cameraProps[camIdx].Top, (int)_cameraProps[camIdx].Width, (int)_cameraProps[camIdx].Height);
        }

        // 2nd step in applying proper configuration to a camera - establishes capture and initial property update/synchronization process [this step typically occurs before starting acquisition process]
        public override bool ActivateFeed()
        {
            // Starts capture with the current configuration and launches the threads with
            // publishing on. Unlike InitializeFeed, it neither reconfigures the cameras nor
            // notifies the properties delegate. Any exception, FC2 or other, gives false.
            if (_camerasFound <= 0) { return false; }
            try
            {
                // start the P-Grey cameras
                StartCapture();

                _grabImages = true;
                InitializeGrabLoop();
            }
            catch (FC2Exception fc2Ex)
            {
                fc2Ex.Dispose();
                return false;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 180 rows with two cameras and 0 with one. It is passed to every properties object built
        /// or updated by UpdateCameraProperties.
        /// </summary>
        public override ushort MinimumHeightOverride
        { get { if (_camerasFound > 1) { return 180; } return 0; } }

        /// <summary>
        /// A single camera uses the driver's absolute maximum unchanged. With two cameras the
        /// maximum is lowered by an offset that depends on the current Format7 height: 0 from 1000
        /// rows, 1 from 600 rows, and otherwise 0.17 fps per row below 600, capped at 53. A height
        /// of 400 gives 200 × 0.17 = 34, so an absMax of 160 yields floor(126) = 126; a height of
        /// 200 gives 68, which is capped to 53.
        /// </summary>
        public override float MaximumUseableFramerate(int camIdx)
        {
            CameraPropertyInfo fri = _cameraArray[camIdx].GetPropertyInfo(PropertyType.FrameRate);
            
            if (_camerasFound > 1)
            {
                Format7ImageSettings setting = new Format7ImageSettings();
                uint pktSize = 0;
                float pctBusSpeed = 0;
                _cameraArray[camIdx].GetFormat7Configuration(setting, ref pktSize, ref pctBusSpeed);

                uint height = setting.height;
                float fpsOffset;
                if (height >= 1000) { fpsOffset = 0; }
                else if (height >= 600) { fpsOffset = 1; }
                else { fpsOffset = Math.Min((600 - height) * 17f / 100f, 53f); }

                return (float)Math.Floor(fri.absMax - fpsOffset);
            }
            else
            {
                return fri.absMax;
            }
        }

        /// <summary>
        /// Reads trigger mode, frame rate, shutter, gain and Format7 settings from the device into
        /// _cameraProps[camIdx]. A missing array or an index out of range is ignored. A new
        /// properties object, which also needs the Format7 maximum and step sizes, is built only
        /// when the slot is empty or holds another index. Otherwise the existing object is updated
        /// in place, so anyone holding that reference sees the new values.
        /// </summary>
        public void UpdateCameraProperties(int camIdx, float framerateReq = -1)
        {
            if (_cameraArray == null || camIdx < 0 || camIdx >= _cameraArray.Length) { return; }

            CameraProperty tm = _cameraArray[camIdx].GetProperty(PropertyType.TriggerMode);
            CameraProperty fr = _cameraArray[camIdx].GetProperty(PropertyType.FrameRate);
            CameraPropertyInfo fri = _cameraArray[camIdx].GetPropertyInfo(PropertyType.FrameRate);
            CameraProperty sr = _cameraArray[camIdx].GetProperty(PropertyType.Shutter);
            CameraPropertyInfo sri = _cameraArray[camIdx].GetPropertyInfo(PropertyType.Shutter);
            CameraProperty gn = _cameraArray[camIdx].GetProperty(PropertyType.Gain);
            CameraPropertyInfo gni = _cameraArray[camIdx].GetPropertyInfo(PropertyType.Gain);

            Format7ImageSettings formatSettings = new Format7ImageSettings();
            uint pktSize = 0;
            float pctBusSpeed = 0;
            _cameraArray[camIdx].GetFormat7Configuration(formatSettings, ref pktSize, ref pctBusSpeed);

            // Throws for any format other than Raw12, for example after UpdateImageBppSizeOffset
            // has switched a camera to 8 bits.
            if (formatSettings.pixelFormat != PixelFormat.PixelFormatRaw12)
            {
                throw new Exception("PointGreyModalFeed.UpdateCameraProperties - unsupported PixelFormat!");
            }
            enImageFormat fmt = enImageFormat.Mono12;

            if (_cameraProps[camIdx] == null || _cameraProps[camIdx].CameraIndex != camIdx)
            {
                bool err = false;
                Format7Info fmt7Info = _cameraArray[camIdx].GetFormat7Info(Mode.Mode7, ref err);

                _cameraProps[camIdx] = new PointGreyCameraProperties(this, camIdx, framerateReq, fr.absValue, fri, sr.absValue, sri, gn.absValue, gni, (ushort)formatSettings.width, (ushort)formatSettings.height, (ushort)formatSettings.offsetX, (ushort)formatSettings.offsetY, (ushort)fmt7Info.maxWidth, (ushort)fmt7Info.maxHeight, (ushort)fmt7Info.imageHStepSize, (ushort)fmt7Info.imageVStepSize, (ushort)fmt7Info.offsetHStepSize, (ushort)fmt7Info.offsetVStepSize, fmt, tm.onOff, MinimumHeightOverride);
            }
            else
            {
                _cameraProps[camIdx].Update(camIdx, framerateReq, fr.absValue, fri, sr.absValue, sri, gn.absValue, gni, (ushort)formatSettings.width, (ushort)formatSettings.height, (ushort)formatSettings.offsetX, (ushort)formatSettings.offsetY, fmt, tm.onOff, MinimumHeightOverride);
            }
        }

        /// <summary>
        /// Does nothing when every camera is already capturing. Each camera gets up to five
        /// retries, 100 ms apart, on IsochStartFailed or on a non-FC2 exception. When retries run
        /// out and the connection is not yet marked lost, OnConnectionLost runs and the remaining
        /// cameras are not started. Other FC2 errors, or running out of retries after the
        /// connection is marked lost, leave that camera stopped and move on. The flags are then
        /// mixed, which IsCaptureActive reports with an exception.
        /// </summary>
        private void StartCapture()
        {
            if (IsCaptureActive)
            { return; }

            for (int camIdx = 0; camIdx < _cameraArray.Length; ++camIdx)
            {
                int retryCount = 0;
                while (true)
                {
                    try
                    {
                        _cameraArray[camIdx].StartCapture();
                        _captureActive[camIdx] = true;
                    }
                    catch (FC2Exception fc2ex)
                    {
                        if (fc2ex.Type == ErrorType.IsochStartFailed)
                        {
                            if (retryCount < 5)
                            {
                                ++retryCount;
                                fc2ex.Dispose();
                                Thread.Sleep(100);
                                continue;
                            }
                            else if (!_lostConnection)
                            {
                                fc2ex.Dispose();
                                OnConnectionLost(this, null);
                                return;
                            }
                        }

                        fc2ex.Dispose();
                    }
                    catch (Exception)
                    {
                        if (retryCount < 5)
                        {
                            ++retryCount;
                            Thread.Sleep(100);
                            continue;
                        }
                        else if (!_lostConnection)
                        {
                            OnConnectionLost(this, null);
                            return;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns at once unless every camera is capturing. The branch for a null camera array
        /// only clears the flags. Each camera is stopped separately: an FC2 failure leaves that
        /// camera's flag set, and the remaining cameras are still stopped.
        /// </summary>
        private void StopCapture()
        {
            if (!IsCaptureActive)
            { return; }
            else if (_cameraArray == null && _captureActive != null)
            {
                for (int i = 0; i < _captureActive.Length; ++i) { _captureActive[i] = false; }
                return;
            }

            for (uint i = 0; i < _cameraArray.Length; i++)
            {
                try
                {
                    _cameraArray[i].StopCapture();
                    _captureActive[i] = false;
                }
                catch (FC2Exception fc2Ex)
                {
                    fc2Ex.Dispose();
                }
            }
        }

        /// <summary>
        /// Reflects whether the grab thread is running, not whether the cameras are capturing.
        /// </summary>
        public override bool IsActive
        { get { return (_grabThreadCtl != null && _grabThreadCtl.Active); } }

        // indicates if the grab thread is to publish images or just drain buffers
        public override bool GrabImages
        {
            get { return _grabImages; }
            set { _grabImages = value; }
        }

        /// <summary>
        /// Turns on the trigger mode property, re-reads the trigger mode so the write starts from
        /// the updated state, then writes on, polarity 1, source 3 and mode 14 in a single
        /// SetTriggerMode call. Cameras that are not connected or have no trigger support are left
        /// as they are.
        /// </summary>
        private void SetModalTriggering(int camIdx)
        {
            ManagedCamera cam = _cameraArray[camIdx];
            if (!cam.IsConnected())
            { return; }

            // setup triggering for modal operations
            TriggerModeInfo triggerModeInfo = cam.GetTriggerModeInfo();
            TriggerMode trigger = cam.GetTriggerMode();

            if (triggerModeInfo.present)
            {
                CameraProperty prop = cam.GetProperty(PropertyType.TriggerMode);
                prop.onOff = true;
                cam.SetProperty(prop);

                trigger= cam.GetTriggerMode();
                
                trigger.onOff = true;
                trigger.polarity = 1;
                trigger.source = 3;
                trigger.mode = 14;

                cam.SetTriggerMode(trigger);
            }
        }

        /// <summary>
        /// Switches off every present strobe on outputs 0 to 3, then turns trigger mode off with
        /// mode 0, source 3 and polarity 1, and finally clears the trigger mode property. All
        /// exceptions are swallowed, so a camera that rejects a step is left partly reset and the
        /// caller is not told.
        /// </summary>
        private void ResetStrobeAndTriggering(int camIdx)
        {
            ManagedCamera cam = _cameraArray[camIdx];
            if (!cam.IsConnected())
            { return; }

            try
            {
                for (uint i = 0; i < 4; ++i)
                {
                    if (cam.GetStrobeInfo(i).present)
                    {
                        StrobeControl sc = cam.GetStrobe(i);
                        sc.onOff = false;
                        cam.SetStrobe(sc);
                    }
                }

                // reset triggering
                TriggerModeInfo triggerModeInfo = cam.GetTriggerModeInfo();
                TriggerMode trigger = cam.GetTriggerMode();

                if (triggerModeInfo.present)
                {
                    trigger.onOff = false;
                    trigger.mode = 0;
                    trigger.source = 3; // GPIO
                    trigger.polarity = 1;
                    cam.SetTriggerMode(trigger);

                    CameraProperty prop = cam.GetProperty(PropertyType.TriggerMode);
                    prop.onOff = false;
                    cam.SetProperty(prop);
                }
            }
            catch(FC2Exception fc2Ex)
            {
                fc2Ex.Dispose();
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Enables the strobe on output _strobeSource (2) with polarity 1 when that output exists.
        /// Otherwise it returns false and changes nothing.
        /// </summary>
        private bool SetStereoMaster(int camIdx)
        {
            ManagedCamera cam = _cameraArray[camIdx];
            if (!cam.GetStrobeInfo(_strobeSource).present)
            { return false; }

            StrobeControl sc = cam.GetStrobe(_strobeSource);

            sc.polarity = 1;
            sc.onOff = true;
            cam.SetStrobe(sc);

            return true;
        }

        /// <summary>
        /// The trigger mode property is turned on before trigger support is checked, so it is
        /// written even on a camera without support. On, mode 14, source 3 and polarity 1 are each
        /// compared and written separately, so there can be up to four SetTriggerMode calls. It
        /// returns true whenever trigger support is present, even when nothing changed.
        /// </summary>
        private bool SetStereoSlave(int camIdx)
        {
            ManagedCamera cam = _cameraArray[camIdx];

            CameraProperty cp;
            cp = cam.GetProperty(PropertyType.TriggerMode);
            cp.onOff = true;
            cam.SetProperty(cp);

            if (!cam.GetTriggerModeInfo().present)
            { return false; }

            bool update = false;
            TriggerMode tr = cam.GetTriggerMode();

            if (!tr.onOff) { tr.onOff = true; update = true; }
            if (update) { cam.SetTriggerMode(tr); }
            update = false;

            if (tr.mode != 14) { tr.mode = 14; update = true; }
            if (update) { cam.SetTriggerMode(tr); }
            update = false;

            if (tr.source != 3) { tr.source = 3; update = true; }// GPIO
            if (update) { cam.SetTriggerMode(tr); }
            update = false;

            if (tr.polarity != 1) { tr.polarity = 1; update = true; }
            if (update) { cam.SetTriggerMode(tr); }
            update = false;

            return true;
        }

        public override bool FoundColorCamera
        { get { return false; } }
        #endregion

        #region Cross-platform feed/source operations
        /// <summary>
        /// Runs on the push thread. With an image delegate registered, the set and ownership of its
        /// pooled arrays pass to the delegate, along with the width and height of camera 0's last
        /// raw image. Without a delegate, the arrays go straight back to the pool.
        /// </summary>
        private void ImageAvailable(LightweightImage[] lwi)
        {
            if (_ncid != null)
            { _ncid((ushort)_rawImages[0].cols, (ushort)_rawImages[0].rows, lwi); }
            else if (lwi != null)
            {
                for (int n = 0; n < lwi.Length; ++n)
                {
                    if (lwi[n] != null)
                    { _bufferPool.ReleaseBuffer(lwi[n]._bytes); }
                }
            }
        }

        // 3rd step in applying proper configuration to a camera - this step actually starts the camera, so acquisition can occur
        public override bool InitializeFeed(bool resetCameraProperties, AppSettingsModal appSettingsModal, AppSettingsShared appSettingsShared)
        {
            // Configures every camera through InitializeCameras and reports camera 0's properties
            // to the properties delegate. It then starts capture and launches the threads with
            // publishing enabled. Any exception returns false, possibly after some cameras were
            // already reconfigured or started.
            if (_camerasFound <= 0) { return false; }
            try
            {
                InitializeCameras(resetCameraProperties, appSettingsModal, appSettingsShared);

                if (_sipd != null) { _sipd(_cameraProps[0], enAcquisitionType.StandardGigE); }

                StartCapture();

                _grabImages = true;
                InitializeGrabLoop();
            }
            catch (FC2Exception fc2Ex)
            {
                fc2Ex.Dispose();
                return false;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }

            return true;
        }

        // Updates image framerate/shutter/gain properties. a 0-based camera index (camIdx) can be provided to only update one of the cameras (when multiple are found)
        public override void ImagePropertiesUpdate(int camIdx = 0)
        {
            // update raw primary/camera frame information
            if (_camerasFound <= 0 || camIdx < 0) { return; }
            // Refreshes one camera's cached properties from the device and passes the refreshed
            // object to the properties delegate. A negative index, or no cameras, does nothing.
            UpdateCameraProperties(camIdx);
            if (_sipd != null) { _sipd(_cameraProps[camIdx], enAcquisitionType.StandardGigE); }
        }

        protected override void GetFullSensorSize(out ushort width, out ushort height)
        { GetFullSensorSize(0, out width, out height); }

        /// <summary>
        /// Full sensor size, known only for the supported model; any other model throws.
        /// </summary>
        protected void GetFullSensorSize(int camIdx, out ushort width, out ushort height)
        {
            if (_cameraInfo[camIdx].modelName.CompareTo(CAMERA_23S6M) == 0)
            {
                width = 1920;
                height = 1200;
            }
            else { throw new Exception("PointGreyModalFeed.GetFullSensorSize - Unsupported camera model"); }
        }

        protected override void GetDefaultSize(out ushort width, out ushort height)
        { GetDefaultSize(0, out width, out height); }

        /// <summary>
        /// Default image size, known only for the supported model; any other model throws.
        /// </summary>
        protected void GetDefaultSize(int camIdx, out ushort width, out ushort height)
        {
            if (_cameraInfo[camIdx].modelName.CompareTo(CAMERA_23S6M) == 0)
            {
                width = 1920;
                height = 1080;
            }
            else { throw new Exception("PointGreyModalFeed.GetDefaultSiz - Unsupported camera model"); }
        }
        /// <summary>
        /// Records that UpdateCameraFramerate has reported Interrupted, so Restored is sent only
        /// once, on the next successful check.
        /// </summary>
        bool _framerateFailActive = false;
        // stops grab/publish of camera images. it doesn't release the camera for use by other processes
        public override void StopFeed()
        {
            // Once _grabImages is false, the grab thread keeps running but only sleeps in 10 ms
            // steps. Capture stops only if all cameras were capturing. Connections and
            // configuration are kept, so RestartFeed or ActivateFeed can resume.
            _grabImages = false;
            StopCapture();
        }

        /// <summary>
        /// Set by OnConnectionLost and readable or resettable through LostConnection. While it is
        /// true, StartCapture and GrabLoop do not raise OnConnectionLost again.
        /// </summary>
        bool _lostConnection = false;
        /// <summary>
        /// Waits up to about 10 s (100 × 100 ms) for a background stop to finish, then restarts
        /// capture. If StartCapture throws an FC2 exception, the user is asked to retry or cancel.
        /// Retry reruns InitializeFeed without resetting properties, and that call starts the
        /// threads itself, so _feedRestarted stops the grab loop from being started a second time
        /// below. Otherwise publishing is switched back on and any thread that is not running is
        /// started.
        /// </summary>
        public override void RestartFeed(AppSettingsModal appSettingsModal, AppSettingsShared appSettingsShared)
        {
            if (_stoppingFeedBkg)
            {
                for (int n = 0; _stoppingFeedBkg && n < 100; n++)
                {
                    Thread.Sleep(100);
                }
            }

            bool _feedRestarted = false;
            try
            {
                StartCapture();
            }
            catch (FC2Exception fc2Ex)
            {
                fc2Ex.Dispose();

                bool retry = true;
                while (retry)
                {
                    if (MessageBox.Show("Unable to restart camera feed.  Please verify camera connectivity and press Retry.  Pressing Cancel will close the application.", "Connection Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Stop) == DialogResult.Cancel)
                    {
                        Application.Exit();
                    }

                    try
                    {
                        if (InitializeFeed(false, appSettingsModal, appSettingsShared))
                        {
                            retry = false;
                            _feedRestarted = true;
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            catch (Exception)
            {
            }

            if (!_feedRestarted)
            {
                _grabImages = true;
                InitializeGrabLoop();
            }
        }

        // (hopefully) last oportunity to release any/all camera resources
        public override void Reset()
        {
            // Tears everything down for reuse. It stops capture if it is active, clears strobes
            // and triggering, disconnects each camera and drops the per-camera arrays, so
            // DiscoverCameras must run again. The threads and bus callbacks are left alone; the
            // grab loop sees the null arrays and waits in 10 ms steps.
            _camerasFound = 0;
            _leftIdx = -1;
            _rightIdx = -1;
            _grabImages = false;
            if (_cameraArray != null)
            {
                if (IsCaptureActive)
                {
                    StopCapture();
                }

                for (int i = 0; i < _cameraArray.Length; ++i)
                { ResetStrobeAndTriggering(i); }

                for (uint i = 0; i < _cameraArray.Length; i++)
                {
                    if (_cameraArray[i].IsConnected())
                    {
                        try
                        {
                            _cameraArray[i].Disconnect();
                        }
                        catch (FC2Exception fc2Ex)
                        {
                            fc2Ex.Dispose();
                        }
                        catch (Exception) { }
                    }
                }
            }

            _cameraArray = null;
            _cameraInfo = null;
            _cameraProps = null;
            _rawImages = null;
            _cameraStrings = null;
        }

        /// <summary>
        /// When true, GrabLoop sends copies of acquisition frames to the push queue about every 50
        /// ms at most during an acquisition. When false, no frames are shown while recording.
        /// </summary>
        public bool ShowLiveAcqFrames
        {
            get { return _liveAcqFrames; }
            set { _liveAcqFrames = value; }
        }
        #endregion

        #region Full Image Access Multi-threading
        // methods responsible for grabbing images from a camera, timestamping and providing those images to the image delegate.
        private int LIVE_UPDATE_INTERVAL = 50;
        /// <summary>
        /// Minimum milliseconds between live copies during an acquisition, measured against
        /// _liveImageUpdateTime.
        /// </summary>
        private int ACQ_LIVE_UPDATE_INTERVAL = 50;
        /// <summary>
        /// Empties the push queue and returns its buffers to the pool, so frames from an earlier
        /// run are never delivered. A thread is created only when none exists or its control block
        /// reports it inactive, so repeated calls while running do nothing. Reset is called on the
        /// control block before each new thread, and the push thread starts before the grab thread.
        /// </summary>
        void InitializeGrabLoop()
        {
            while (_pushQueue.Count > 0)
            {
                if(!_pushQueue.TryDequeue(out LightweightImage[] lwia))
                { System.Threading.Thread.Sleep(5); }
                else
                {
                    for(int n = 0; n < lwia.Length; ++n)
                    {
                        if (lwia[n] != null)
                        { _bufferPool.ReleaseBuffer(lwia[n]._bytes); }
                    }
                }
            }

            if (_pushThread == null || !_pushThreadCtl.Active)
            {
                _pushThreadCtl.Reset();
                _pushThread = new Thread(PushLoop);
                _pushThread.Name = "acqPgFeed_Push";
                _pushThread.IsBackground = true;
                _pushThread.Start();
            }

            if (_grabThread == null || !_grabThreadCtl.Active)
            {
                _grabThreadCtl.Reset();
                _grabThread = new Thread(GrabLoop);
                _grabThread.Name = "acqPgFeed_Grab";
                _grabThread.IsBackground = true;
                _grabThread.Start();
            }
        }

        /// <summary>
        /// Stops publishing at once, requests cancellation, and waits up to 101 × 100 ms for the
        /// grab thread to clear Active. The thread checks the request only at the top of each pass,
        /// and a blocked RetrieveBuffer can delay it by up to the current grab timeout. Capture
        /// stops afterwards only if every camera is capturing. The push thread keeps running.
        /// </summary>
        public override void StopGrabLoop()
        {
            // stop publish of most recently acquired images
            _grabImages = false;

            if (_grabThreadCtl.Active) { _grabThreadCtl.CancelRequested = true; }

            // wait for thread to actually end...
            for (int n = 0; _grabThreadCtl.Active && n <= 100; n++)
            { System.Threading.Thread.Sleep(100); }

            if (IsCaptureActive)
            { StopCapture(); }
        }

        public bool EnableDropChecks
        {
            get { return _enableDropChecks; }
            set { _enableDropChecks = false; }
        }

        /// <summary>
        /// Built lazily and cached until DiscoverCameras or Reset clears it. There is one label per
        /// camera, such as c0 and c1, with l or r added for the stereo left and right indices: c0 l
        /// and c1 r when _leftIdx is 0 and _rightIdx is 1. With both indices at -1, as
        /// DiscoverCameras leaves them, the labels have no suffix.
        /// </summary>
        public String[] CameraStrings
        {
            get
            {
                if (_cameraStrings == null)
                {
                    _cameraStrings = new String[_camerasFound];
                    for (int scanCam = 0; scanCam < _cameraStrings.Length; scanCam++)
                    {
                        _cameraStrings[scanCam] = "c" + scanCam.ToString();
                        if (scanCam == _leftIdx) { _cameraStrings[scanCam] += " l"; }
                        else if (scanCam == _rightIdx) { _cameraStrings[scanCam] += " r"; }
                    }
                }
                return _cameraStrings;
            }
        }

        /// <summary>
        /// Grab timeout in milliseconds used during an acquisition. SetDaqAcqState copies it into
        /// _reqFrmTO on Starting, and GrabLoop applies it to every camera on its next pass.
        /// InitTimer sets it to 13.
        /// </summary>
        public override int AcquisitionFrameTimeout
        {
            get { return _acqFrmTO; }
            set
            {
                if (_acqFrmTO != value)
                {
                    _acqFrmTO = value;
                }
            }
        }

        /// <summary>
        /// Body of the grab thread. Each pass checks for cancellation, waits while the camera
        /// arrays are missing or mismatched, applies any requested grab timeout and drains driver
        /// buffers when asked. When publishing, it retrieves one buffer from every camera. Complete
        /// sets of equal size are copied into pooled arrays, then stored in the circular buffer
        /// during an acquisition or queued for the push thread otherwise. On exit it records any
        /// exception, clears Active and the cancel flag, and calls the exit callback once.
        /// </summary>
        private unsafe void GrabLoop()
        {
            _liveImageUpdateTime = new DateTime();
            _grabThreadCtl.Active = true;

            double prevTimeOffset = 0;
            Process curr_proc = Process.GetCurrentProcess();
            // Raising the priority class affects the whole process, not just this thread, and it
            // stays in effect after the thread ends.
            curr_proc.PriorityClass = ProcessPriorityClass.High;

#region Buffer acquisition and misc. property updates to cameras ...
            try
            {
                while (true)
                {
                    // affect requests to cancel this thread request
                    if (_grabThreadCtl.CancelRequested) { break; }

#region Pre Acquisition Checks (to ensure camera front-end resources are available)
                    bool invalid = false;
                    if (_rawImages == null || _rawImages.Length == 0 || _cameraArray == null || _cameraArray.Length == 0)
                    {
                        invalid = true;
                    }
                    else if (_rawImages.Length != _cameraArray.Length)
                    {
                        invalid = true;
                    }
                    else
                    {
                        // The loop runs up to _camerasFound, which DiscoverCameras makes equal to
                        // both array lengths.
                        for (uint camIdx = 0; camIdx < _camerasFound; camIdx++)
                        {
                            if (_rawImages[camIdx] == null || _cameraArray[camIdx] == null)
                            {
                                invalid = true;
                            }
                        }
                    }

                    if (invalid)
                    { Thread.Sleep(10); continue; }
#endregion

#region Apply frame timeout requests (used in some recording/acquisition activities)
                    // A new timeout is written to every camera only when the requested value
                    // differs from the one last applied. _currFrmTO starts at 0, so the first pass
                    // always writes _reqFrmTO, which is 75 ms by default.
                    if (_reqFrmTO != _currFrmTO)
                    {
                        for (uint camIdx = 0; camIdx < _camerasFound; camIdx++)
                        {
                            FC2Config camConfig = _cameraArray[camIdx].GetConfiguration();
                            camConfig.grabTimeout = _reqFrmTO;
                            _cameraArray[camIdx].SetConfiguration(camConfig);
                        }
                        _currFrmTO = _reqFrmTO;
                    }
#endregion

#region Clean camera buffers...
                    // Frames are retrieved and discarded until RetrieveBuffer throws, which
                    // normally happens by timeout once the driver queue is empty; i_flush counts
                    // the frames each camera dropped. The flag is cleared after one pass, so
                    // another flush needs FlushCameraBuffers set again.
                    if (_flushCameraBuffers)
                    {
                        int[] i_flush = new int[_camerasFound];
                        for (uint camIdx = 0; camIdx < _camerasFound; camIdx++)
                        {
                            i_flush[camIdx] = 0;
                            while (true)
                            {
                                try
                                {
                                    _rawImages[camIdx].ReleaseBuffer();
                                    _cameraArray[camIdx].RetrieveBuffer(_rawImages[camIdx]);
                                    i_flush[camIdx] = i_flush[camIdx] + 1;
                                }
                                catch (FC2Exception fc2Ex)
                                {
                                    // timeout is the normal case once the buffer is drained
                                    fc2Ex.Dispose();
                                    break;
                                }
                                catch (Exception) { break; }
                            }
                        }
                        _flushCameraBuffers = false; // force single loop 
                    }
#endregion

#region Handle issues requiring this looping process/thread re-sync ...
    // the following conditional path happens occasionally after recording and before going into acquisition mode ...
                    if (_prevGrabImages != _grabImages) { _prevGrabImages = _grabImages; }

                    // When not publishing, this sleep and the one in the else branch below add up
                    // to about 20 ms per idle pass.
                    if (!_grabImages) 
                    { Thread.Sleep(10); }
#endregion

                    if (_rawImages != null && _grabImages && _cameraArray != null && _cameraArray.Length > 0)
                    {
#region Release and restore buffers on cameras to a ready state ...
                        // The previous pass's driver buffers are released before new ones are
                        // retrieved. An exception here ends the thread through break, not just
                        // this pass.
                        try
                        {
                            for (uint camIdx = 0; camIdx < _camerasFound; camIdx++)
                            {
                                _rawImages[camIdx].ReleaseBuffer();
                            }
                        }
                        catch (FC2Exception fc2Ex)
                        {
                            fc2Ex.Dispose();
                            break;
                        }
                        catch (Exception) { break; }

                        // Every camera must deliver a buffer for the pass to go on. A timeout
                        // while acquiring, once the state is DataComplete or Stopped, ends the
                        // acquisition and requests the 75 ms live timeout; any other timeout is
                        // counted per camera and the pass is retried. The first IsochNotStarted
                        // raises OnConnectionLost without marking the pass invalid, so the
                        // completeness check below decides; later ones retry the pass. Other
                        // errors also retry.
                        bool invCameras = false;
                        for (uint camIdx = 0; camIdx < _cameraArray.Length; camIdx++)
                        {
                            try
                            {
                                _cameraArray[camIdx].RetrieveBuffer(_rawImages[camIdx]);
                            }
                            catch (FC2Exception fc2Ex)
                            {
                                if (fc2Ex.Type == ErrorType.TimeOut)
                                {
                                    fc2Ex.Dispose();
                                    if (_daqAcquire && (_daqAcqState == ModalDaqAcqState.DataComplete || _daqAcqState == ModalDaqAcqState.Stopped))
                                    {
                                        _daqAcquire = false;
                                        _reqFrmTO = _pushFrmTO;
                                    }
                                    else
                                    {
                                        ++_timeouts[camIdx];
                                        invCameras = true;
                                        break;
                                    }
                                }
                                else if (fc2Ex.Type == ErrorType.IsochNotStarted)
                                {
                                    fc2Ex.Dispose();
                                    if (!_lostConnection)
                                    {
                                        OnConnectionLost(this, null);
                                    }
                                    else
                                    {
                                        invCameras = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (fc2Ex.Message == "No new buffer.")
                                    {
                                        Trace.WriteLine("got it");
                                    }
                                    fc2Ex.Dispose();
                                    invCameras = true;
                                    break;
                                }
                            }
                            catch (Exception) { invCameras = true; break; }
                        }

                        if (invCameras) { continue; }   // retrieves were not successful ... try again (without attempting to obtain image).
                        else
                        {
                            // A fully successful retrieve clears every camera's count, so
                            // _timeouts holds consecutive timeouts only.
                            for (int i = 0; i < _cameraArray.Length; ++i) { _timeouts[i] = 0; }
                        }
#endregion

#region Ensure all cameras obtained 'complete' images before syncing and processing ...
                        if (_camerasFound <= 0) { continue; }

                        // A set is used only when every camera has a non-empty buffer with data
                        // and the same received size as camera 0. If one camera returned a partial
                        // frame, the whole pass is dropped.
                        bool invBuffers = false;
                        for (int camIdx = 0; camIdx < _camerasFound; camIdx++)
                        {
                            if (_rawImages[camIdx] != null)
                            {
                                if (_rawImages[camIdx].receivedDataSize <= 0 || _rawImages[camIdx].data == null || (camIdx > 0 && _rawImages[camIdx].receivedDataSize != _rawImages[0].receivedDataSize))
                                {
                                    invBuffers = true; break;
                                }
                            }
                        }

                        if (invBuffers) { continue; }
#endregion

#region Extract bytes, into byte arrays, from all cameras into single const. frame buffer
                        LightweightImage[] lwia = new LightweightImage[_camerasFound];

                        lock (this) // ensure other threads, like recording, can't access data buffers as they are being replaced/updated
                        {
                            // A camera without data nulls its slot and the whole set is skipped;
                            // the continue moves to the next pass and releases the lock. On
                            // success, the one-shot request set by CaptureSingleImage is cleared.
                            bool skipFrame = false;
                            try
                            {
                                for (uint camIdx = 0; camIdx < _camerasFound; camIdx++)
                                {
                                    uint size = _rawImages[camIdx].receivedDataSize;
                                    if (size <= 0 || _rawImages[camIdx].data == null)
                                    {
                                        lwia[camIdx] = null;  // publish the null image
                                        skipFrame = true;
                                        continue;
                                    }

                                    // The bytes are copied into a pooled array sized to the
                                    // received data, so the driver buffer can be released on the
                                    // next pass while the copy stays in the set. The camera
                                    // timestamp goes into the image details for the timing logic
                                    // below.
                                    byte[] b = _bufferPool.GetU8Buffer("raw8", (int)size);
                                    Marshal.Copy((IntPtr)_rawImages[camIdx].data, b, 0, (int)_rawImages[camIdx].receivedDataSize);
                                    lwia[camIdx] = new LightweightImage(b, new PointGreyModalImageDetails((int)camIdx, _rawImages[camIdx].timeStamp));
                                }

                                if (_captureSingleImage && !skipFrame) { _captureSingleImage = false; }
                            }
                            catch (Exception) { continue; }
                            if (skipFrame) { continue; }
                        }
#endregion
                        try
                        { // check timestamps if necessary
                            for(int n =0; n < lwia.Length; ++n)
                            {
                                if (lwia[n] != null)
                                { _currDblStamp[n] = lwia[n]._details.TimeStampSec; }
                            }

                            // check for timestamp rollovers.  set in each LightweightImage as necessary
                            for (int n = 0; n < lwia.Length; ++n)
                            {
                                // A stamp smaller than the previous one is read as a wrap and gets
                                // 128 s added, with the image flagged through TimestampRollover. A
                                // previous stamp of 127.98 and a current one of 0.02 give −127.96
                                // + 128 = 0.04 s.
                                if (_prevDblStamp[n].HasValue)
                                {
                                    double x = _currDblStamp[n] - _prevDblStamp[n].Value;
                                    if (x < 0)
                                    {
                                        x = x + 128.0;
                                        (lwia[n]._details as PointGreyModalImageDetails).TimestampRollover();
                                    }
                                }
                            }

                            // set the frame count for each camera and overall (whichever camera is used for timestamping)
                            if (_prevDblStamp == null || _prevDblStamp.Length != lwia.Length)
                            { _prevDblStamp = new double?[lwia.Length]; }

                            // The current stamps become the previous ones for the next pass; the
                            // array is re-created first if its length no longer matches the set.
                            for (int n = 0; n < lwia.Length; ++n)
                            { _prevDblStamp[n] = _currDblStamp[n]; }

#region Acquisition Specific Configuration/Actions (occurs while recording through modal imgae buffer)
                            // Runs while an acquisition starts or runs. _stFrameCount counts every
                            // set since PrepForAcquisition, and the first set becomes the timing
                            // reference through SetAsReference and _firstImageTime. Every set is
                            // stamped with _frameCount, but only sets seen while _daqAcquire is
                            // true advance it and go into the circular buffer. Startup sets are
                            // returned to the pool after the optional live copy, so the stored
                            // recording starts at frame 0.
                            if (_daqAcquire || _daqStartup)
                            {
                                // if this is the first image update data structures at the beginning of recording...
                                if (_stFrameCount <= 0)
                                {
                                    _firstImageTime = DateTime.Now;
                                    for (int n = 0; n < lwia.Length; ++n)
                                    {
                                        lwia[n]._details.SetAsReference();
                                    }
                                }

                                for (int n = 0; n < lwia.Length; ++n)
                                {
                                    lwia[n].FrameCount = _frameCount;
                                }

                                ++_stFrameCount;

                                bool bufferedSet = _daqAcquire;
                                if (bufferedSet)
                                {
                                    ++_frameCount;    
                                    _circFrameBuffer.Add(lwia);
                                }

                                // The condition reads as (startup and a previous offset) or a
                                // frame count above 1. A drop is counted when the gap to the
                                // previous set's camera 0 offset differs from the expected frame
                                // time by more than half of it. At 100 fps the expected gap is 10
                                // ms; a 16 ms gap is 6 ms off, more than 5 ms, so _frameDrops
                                // grows and _lastDrop takes the frame count.
                                if (_daqStartup && prevTimeOffset > 0 || _frameCount > 1)
                                {
                                    if (Math.Abs((((lwia[0]._details as PointGreyModalImageDetails).TimeOffset - prevTimeOffset) * 1000 - _expectedFrameMs)) > 0.5 * _expectedFrameMs)
                                    {
                                        ++_frameDrops;
                                        _lastDrop = _frameCount;
                                    }
                                }
                                
                                prevTimeOffset = (lwia[0]._details as PointGreyModalImageDetails).TimeOffset;
								
                                TimeSpan ts_livUpdate = new TimeSpan(DateTime.Now.Ticks - _liveImageUpdateTime.Ticks);
                                // During an acquisition, a live image goes out at most about every
                                // 50 ms, and only as a deep copy with its own pooled arrays and
                                // copied details. The originals stay with the circular buffer, and
                                // the push thread handles the copies like any other set.
                                if (ts_livUpdate.TotalMilliseconds > ACQ_LIVE_UPDATE_INTERVAL)
                                {
                                    if (_liveAcqFrames)
                                    {
                                        LightweightImage[] lwia_cpy = new LightweightImage[lwia.Length];
                                        for (int n = 0; n < lwia.Length; ++n)
                                        {
                                            byte[] b = LorraRex.BufferPool.Instance.GetU8Buffer("rawCpy", lwia[n]._bytes.Length);
                                            lwia[n]._bytes.CopyTo(b, 0);

                                            lwia_cpy[n] = new LightweightImage(b, null);
                                            lwia_cpy[n]._details = new PointGreyModalImageDetails(lwia[n]._details as PointGreyModalImageDetails);
                                        }

                                        _pushQueue.Enqueue(lwia_cpy);
                                        if (_pushQueue.Count > _pushQueueMax)
                                        { _pushQueueMax = _pushQueue.Count; }
                                    }

                                    _liveImageUpdateTime = DateTime.Now;

                                    if (!_daqLiveImagePushed)
                                    { _daqLiveImagePushed = true; }
                                }

                                if (!bufferedSet)
                                {
                                    for (int n = 0; n < lwia.Length; ++n)
                                    {
                                        if (lwia[n] != null)
                                        { _bufferPool.ReleaseBuffer(lwia[n]._bytes); }
                                    }
                                }
                            }
#endregion

                            else // not recording - push images to listeners of the frame delegate
                            {
                                // Outside an acquisition, each complete set goes to the push queue
                                // and its arrays pass to the push thread. _pushQueueMax keeps the
                                // highest queue depth seen.
                                if (lwia.Length == 0)
                                { CaptureSingleImage(); continue; }

                                _pushQueue.Enqueue(lwia);
                                if (_pushQueue.Count > _pushQueueMax)
                                { _pushQueueMax = _pushQueue.Count; }

                                _liveImageUpdateTime = DateTime.Now;
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }// state dealing with images being raw/ready for grab...
                }// end primary class looping construct
            }
            catch (Exception ex)
            {
                // An exception outside the per-pass handlers ends the thread and is stored in the
                // control block's Error.
                _grabThreadCtl.Error = ex;
            }

            _grabThreadCtl.Active = false;
            _grabThreadCtl.CancelRequested = false; // reset cancel request flag, since this thread is ending...
            // The exit callback is cleared after it runs, so each registration fires at most once.
            if (_grabLoopExitCallback != null)
            {
                _grabLoopExitCallback();
                _grabLoopExitCallback = null;
            }
#endregion
        }

        /// <summary>
        /// Body of the push thread. It passes each dequeued set to ImageAvailable and sleeps 10 ms
        /// whenever the queue is empty, until it sees a cancel request. An exception from a
        /// delegate ends the thread and is stored in Error; since Active is then false, the next
        /// InitializeGrabLoop call starts a new push thread.
        /// </summary>
        private void PushLoop()
        {
            _pushThreadCtl.Active = true;

            if (_shiftBuffer == null) { _shiftBuffer = new List<LightweightImage>(); }
            Process curr_proc = Process.GetCurrentProcess();
            curr_proc.PriorityClass = ProcessPriorityClass.High;

            #region Buffer acquisition and misc. property updates to cameras ...
            try
            {
                while (true)
                {
                    // affect requests to cancel this thread request
                    if (_pushThreadCtl.CancelRequested) { break; }

                    if (_pushQueue.Count > 0)
                    {
                        if(_pushQueue.TryDequeue(out LightweightImage[] lwia))
                        { ImageAvailable(lwia); }
                    }
                    else { Thread.Sleep(10); }
                }
            }
            catch (Exception ex)
            {
                _pushThreadCtl.Error = ex;
            }

            _pushThreadCtl.Active = false;
            _pushThreadCtl.CancelRequested = false; // reset cancel request flag, since this thread is ending...

            #endregion
        }

        /// <summary>
        /// Marks a single image as requested and fires a software trigger on each camera; GrabLoop
        /// clears the mark when a complete set arrives. The push timer calls it every 50 ms while
        /// PushFrames is true. Errors on one camera are ignored, so the other cameras still get
        /// their trigger.
        /// </summary>
        private void CaptureSingleImage()
        {
            if (_cameraArray != null && _cameraArray[0] != null) 
            {
                _captureSingleImage = true;

                for (uint i = 0; i < _cameraArray.Length; i++)
                {
                    if (_cameraArray[i] != null)
                    {
                        try
                        {
                            _cameraArray[i].FireSoftwareTrigger(false);
                        }
                        catch (FC2Exception fc2Ex) 
                        { 
                            fc2Ex.Dispose(); 
                        }
                        catch (Exception)
                        { }
                    }
                }
            }
        }
        #endregion

        #region acquisition support methods
        /// <summary>
        /// Sets the nominal frame time and the number of frames to keep. 120 fps for 2.5 s gives
        /// 1/120 s and ceil(300) = 300 frames. PrepForAcquisition reads _bufferedFrames, so this
        /// has to be called before it.
        /// </summary>
        public override void UpdateFramerateAndDuration(double rate, double duration)
        {
            _frameTimeSec = 1 / rate;
            _bufferedFrames = (int)Math.Ceiling(duration * rate);
        }

        /// <summary>
        /// Acts only when the state changes. Starting, with a circular buffer ready, begins the
        /// startup phase: frames are timed but not stored, the live update clock restarts and the
        /// acquisition grab timeout is requested. Running then turns on storage. Without a buffer
        /// from PrepForAcquisition, only the state itself is recorded. GrabLoop ends the
        /// acquisition at the first timeout after the state becomes DataComplete or Stopped.
        /// </summary>
        public override void SetDaqAcqState(ModalDaqAcqState state)
        {
            if (_daqAcqState != state)
            {
                _daqAcqState = state;
                if (_circFrameBuffer != null && _daqAcqState == ModalDaqAcqState.Starting)
                {
                    _daqStartup = true;
                    _daqLiveImagePushed = false;
                    _liveImageUpdateTime = DateTime.Now;
                    _reqFrmTO = _acqFrmTO;
                }

                if (_circFrameBuffer != null && _daqAcqState == ModalDaqAcqState.Running)
                {
                    _daqAcquire = true;
                    _daqStartup = false;
                }
            }
        }

        public override bool AcquisitionActive
        {
            get
            {
                return _daqAcquire;
            }
        }

        /// <summary>
        /// Headroom factor: the circular buffer holds 1.5 times the buffered frames, and the live
        /// grab timeout is 1.5 times the 50 ms timer tick.
        /// </summary>
        const double _frameBufferMultiplier = 1.5;

        /// <summary>
        /// Must follow UpdateFramerateAndDuration and come before SetDaqAcqState(Starting). It
        /// replaces any earlier circular buffer with one of ceil(_bufferedFrames × 1.5) slots, so
        /// 300 frames give 450. It also resets the frame, drop and timestamp history. expectedFps
        /// sets the drop threshold: 100 fps means 10 ms expected, and a gap more than 5 ms off
        /// counts as a drop.
        /// </summary>
        public void PrepForAcquisition(double expectedFps)
        {
            ReleaseCircularBuffer();

            _circFrameBuffer = new CircImageBufferPooled((int)Math.Ceiling((double)_bufferedFrames * _frameBufferMultiplier));
            _expectedFps = expectedFps;
            _expectedFrameMs = 1000d / _expectedFps;
            _stFrameCount = 0;
            _frameCount = 0;
            _frameDrops = 0;
            _lastDrop = 0;

            for (uint i = 0; i < _camerasFound; ++i)
            { _prevDblStamp[i] = null; }
        }

        public override uint ActualFrameCount
        { get { return _frameCount; } }

        public uint FrameDrops
        { get { return _frameDrops; } }

        public uint LastDrop
        { get { return _lastDrop; } }

        /// <summary>
        /// Writes numFrames sets from the circular buffer to an image file, reading ReadBeforeHead
        /// at startFrom + 1 and lowering that index by one per frame. Any earlier output with the
        /// same name, together with its companion directory, is removed first. Recording properties
        /// come from camera 0's cached properties and info. On success the circular buffer is
        /// released, so another save needs a new acquisition.
        /// </summary>
        public bool SaveFrameBufferToFile(string filename, uint startFrom, uint numFrames, double distance, enDistanceUnits distanceUnits, double focalLength, enFrameOrientation frameOrientation, double frameRate, double baseline, string calFilePath, int thresholdLow, int thresholdHigh, ThresholdSetMode thresholdSetBy)
        {
            uint frameIdx = startFrom + 1;

            string folder = Path.GetDirectoryName(filename);
            if (!Directory.Exists(folder))
            { Directory.CreateDirectory(folder); }

            if (File.Exists(filename))
            {
                File.Delete(filename);
                Directory.Delete(filename.Substring(0, filename.Length - 4), true);
            }

            string uncalSerFilename;
            uncalSerFilename = filename.Replace(".quavirex", "_uncal.quavirex");
            if (File.Exists(uncalSerFilename))
            {
                File.Delete(uncalSerFilename);
                Directory.Delete(uncalSerFilename.Substring(0, uncalSerFilename.Length - 4), true);
            }

            ImageFileAccess ifa = new ImageFileAccess();

            // Two cameras produce a stereo file of left/right pairs written under the _uncal name;
            // one camera produces a standard file under the given name.
            enAcquisitionType acquisitionType = (_camerasFound > 1) ? enAcquisitionType.StereoMEA : enAcquisitionType.Standard;

            RecordingProperties rp = new RecordingProperties
                (
                _cameraProps[0].Width, _cameraProps[0].Height, _cameraProps[0].Left, _cameraProps[0].Top,
                frameRate, frameRate / 2.0, _cameraProps[0].Gain, _cameraProps[0].Shutter, _cameraProps[0].ShutterPercentage,
                enImageFormat.Mono12, _cameraInfo[0].driverName, _cameraInfo[0].firmwareBuildTime, _cameraInfo[0].firmwareVersion, _cameraInfo[0].iidcVersion, _cameraInfo[0].modelName, _cameraInfo[0].sensorInfo, _cameraInfo[0].sensorResolution, _cameraInfo[0].serialNumber.ToString(),
                focalLength, distance, distanceUnits, 0, enLightingType.TransmittedWhite, enAcquisitionMode.MeasurementStart, acquisitionType,
                string.Empty, 60.0, 0, frameOrientation, enFrameOrientation.Standard, frameRate,
                enAnalogGain.UNKNOWN, enBinning.UNKNOWN, enAcquisitionDevice.Unknown);
            
            if ((thresholdSetBy != ThresholdSetMode.Undefined))
            {
                rp.Threshold_Low = thresholdLow;
                rp.Threshold_High = thresholdHigh;
                rp.Threshold_SetBy = thresholdSetBy;
            }
            
            if(acquisitionType == enAcquisitionType.StereoMEA)
            {
                // StereoMasterIndex is written as -1, and the slave serial always comes from
                // camera 1.
                rp.StereoMasterIndex = -1;
                rp.StereoLeftIndex = _leftIdx;
                rp.StereoSlaveSerialNumber = _cameraInfo[1].serialNumber.ToString();
                rp.StereoBaseline = baseline;
                rp.StereoOverlapRonL = FeedManager.Instance.StereoOverlapRonL;
            }
            rp.ActualFramerate = frameRate;

            string filenameToUse = (acquisitionType == enAcquisitionType.StereoMEA) ? uncalSerFilename : filename;
            ifa.InitializeImageFile(filenameToUse, rp, false);

            DateTime[] frameTimes = new DateTime[_camerasFound];
            DateTime[] lastFrameTimes = new DateTime[_camerasFound];

            for (uint i = 0; i < numFrames; ++i)
            {
                // If the index passes the buffer count, both the index and numFrames are cut to
                // the count, which shortens the loop. A count of 300 with startFrom 400 and
                // numFrames 350 gives an index of 300 and 300 frames, read at indices 300 down to
                // 1.
                if (frameIdx > _circFrameBuffer.Count())
                {
                    frameIdx = (uint)_circFrameBuffer.Count();
                    numFrames = frameIdx;
                }
                LightweightImage[] lwi = _circFrameBuffer.ReadBeforeHead((int)frameIdx);
                // A missing or short set closes the file with the i frames written so far and
                // returns false; the circular buffer is kept in that case.
                if (lwi == null || lwi.Length != _camerasFound)
                {
                    string msg = string.Format("For frame {0} _circFrameBuffer.ReadBeforeHead returned ", i);
                    if (lwi == null) { msg += "lwi == null"; }
                    else { msg += "lwi.Length != _camerasFound"; }
                    ifa.UpdateAndCloseImageFile(i);
                    return false;
                }

                for (int camIdx = 0; camIdx < lwi.Length; ++camIdx)
                {
                    // Each frame time is _firstImageTime plus the image's TimeOffset in seconds,
                    // converted to 100 ns ticks; an offset of 0.25 s adds 2,500,000 ticks.
                    frameTimes[camIdx] = new DateTime(_firstImageTime.Ticks + (long)(lwi[camIdx]._details.TimeOffset * 10000000));
                }

                if (_camerasFound > 1)
                {
                    // _leftIdx and _rightIdx choose which camera's bytes become the left and right
                    // image, so both must be valid camera indices here.
                    QUAVIREX_ImagePair imagePair = new QUAVIREX_ImagePair(lwi[_leftIdx]._bytes, lwi[_rightIdx]._bytes, i, frameTimes[_leftIdx], frameTimes[_rightIdx]);
                    ifa.AddImagePair(imagePair, false);
                }
                else
                {
                    QUAVIREX_Image image = new QUAVIREX_Image(lwi[0]._bytes, i, frameTimes[0]);
                    ifa.AddImage(image, false);
                }

                for (int camIdx = 0; camIdx < lwi.Length; ++camIdx)
                {
                    lastFrameTimes[camIdx] = frameTimes[camIdx];
                }

                --frameIdx;
            }

            ifa.UpdateAndCloseImageFile(numFrames);
            ReleaseCircularBuffer();

            return true;
        }

        public void ReleaseCircularBuffer()
        {
            // Returns the buffered images through Release and drops the buffer; doing nothing when
            // no buffer exists.
            if (_circFrameBuffer != null)
            {
                _circFrameBuffer.Release();
                _circFrameBuffer = null;
            }
        }

        /// <summary>
        /// Walks numFrames sets from index startFrom downward. From the second set on, it computes
        /// each camera's interval to the previous set in milliseconds. The left camera (or camera 0
        /// when it is alone) and the right camera each collect intervals, a sum, a minimum, a
        /// maximum and outliers. An outlier is more than half the expected interval off: at 100
        /// fps, with 10 ms expected, 4 ms or 16 ms counts. A missing or short set stops the scan.
        /// </summary>
        public void ScanBufferFrameTimes(uint startFrom, uint numFrames, double framerate)
        {
            List<float> left_ftimes = null;
            List<float> right_ftimes = null;
            float expectedRate = (float)(1000 / framerate);
            List<uint> left_outliers = null;
            List<uint> right_outliers = null;
            float lsum = 0;
            float lmin = float.MaxValue;
            float lmax = float.MinValue;
            float rsum = 0;
            float rmin = float.MaxValue;
            float rmax = float.MinValue;
            int lount = 0;
            int rount = 0;
            double[] currStamp = new double[_camerasFound];
            double[] prevStamp = new double[_camerasFound];
            uint idx = startFrom;
            left_ftimes = new List<float>();
            left_outliers = new List<uint>();
            right_ftimes = new List<float>();
            right_outliers = new List<uint>();

            for (uint i = 0; i < numFrames; ++i)
            {
                if (idx > _circFrameBuffer.Count())
                {
                    idx = (uint)_circFrameBuffer.Count();
                }
                LightweightImage[] lwi = _circFrameBuffer.ReadBeforeHead((int)idx);

                if (lwi == null || lwi.Length != _camerasFound)
                { return; }
                if (i == 0)
                {
                    for (int camIdx = 0; camIdx < lwi.Length; ++camIdx)
                        prevStamp[camIdx] = lwi[camIdx]._details.TimeOffset;
                }
                else
                {
                    for (int camIdx = 0; camIdx < lwi.Length; ++camIdx)
                    {
                        currStamp[camIdx] = lwi[camIdx]._details.TimeOffset;
                        double delta = 1000 * (currStamp[camIdx] - prevStamp[camIdx]);

                        if (camIdx == _leftIdx || (camIdx == 0 && _camerasFound == 1))
                        {
                            left_ftimes.Add((float)(delta));
                            lsum += left_ftimes[(int)(i - 1)];
                            if (left_ftimes[(int)(i - 1)] < lmin) { lmin = left_ftimes[(int)(i - 1)]; }
                            if (left_ftimes[(int)(i - 1)] > lmax) { lmax = left_ftimes[(int)(i - 1)]; }
                            if (Math.Abs(left_ftimes[(int)(i - 1)] - expectedRate) > 0.5f * expectedRate)
                            {
                                ++lount; left_outliers.Add(i - 1);
                            }
                        }
                        else if (camIdx == _rightIdx)
                        {
                            right_ftimes.Add((float)(delta));
                            rsum += right_ftimes[(int)(i - 1)];
                            if (right_ftimes[(int)(i - 1)] < rmin) { rmin = right_ftimes[(int)(i - 1)]; }
                            if (right_ftimes[(int)(i - 1)] > rmax) { rmax = right_ftimes[(int)(i - 1)]; }
                            if (Math.Abs(right_ftimes[(int)(i - 1)] - expectedRate) > 0.5f * expectedRate)
                            {
                                ++rount; right_outliers.Add(i - 1);
                            }
                        }

                        prevStamp[camIdx] = currStamp[camIdx];
                    }
                }

                --idx;
            }
        }
        #endregion

        #region private members
        /// <summary>
        /// Created by the first DiscoverCameras and kept, together with its arrival and removal
        /// callback handles, until ShutDown unregisters them.
        /// </summary>
        private FlyCapture2Managed.ManagedBusManager _busMgr;
        private nint _busConnectHandle;
        private nint _busDisconnectHandle;
        /// <summary>
        /// The per-camera arrays below are all sized to _camerasFound by DiscoverCameras and share
        /// the same camera index.
        /// </summary>
        private FlyCapture2Managed.ManagedCamera[] _cameraArray;
        private FlyCapture2Managed.CameraInfo[] _cameraInfo;
        PointGreyCameraProperties[] _cameraProps;
        private FlyCapture2Managed.ManagedImage[] _rawImages;
        private string[] _cameraStrings;
        
        int _feedIdx;

        bool _liveAcqFrames;

        System.DateTime _liveImageUpdateTime;
        int _pushQueueMax = 0;

        // manual trigger variables/objects for stereo/microscope support
        uint _strobeSource = 2;
        /// <summary>
        /// One flag per camera, written by StartCapture, StopCapture and UpdateImageBppSizeOffset;
        /// IsCaptureActive requires them all to agree.
        /// </summary>
        bool[] _captureActive;
        /// <summary>
        /// _grabImages turns publishing in GrabLoop on or off; _prevGrabImages only mirrors it.
        /// </summary>
        bool _grabImages, _prevGrabImages;
        Thread _grabThread;
        ThreadControlBlock _grabThreadCtl;
        Thread _pushThread;
        ThreadControlBlock _pushThreadCtl;
        /// <summary>
        /// Queue between the grab and push threads. Each entry owns its pooled arrays until
        /// ImageAvailable hands them on or releases them.
        /// </summary>
        ConcurrentQueue<LightweightImage[]> _pushQueue;

        int _slaveShift = 1;
        List<LightweightImage> _shiftBuffer;

        /// <summary>
        /// This private member triggers Run Loop to flush all buffers for when Live Update Image becomes visible again
        /// </summary>
        private bool _flushCameraBuffers = false;

        /// <summary>
        /// Cleared on Starting and set once the first live interval passes during an acquisition.
        /// </summary>
        bool _daqLiveImagePushed;

        #region data acquisition member variables/structures
        /// <summary>
        /// Created by PrepForAcquisition and released by SaveFrameBufferToFile or
        /// ReleaseCircularBuffer; SetDaqAcqState acts only while it exists.
        /// </summary>
        private CircImageBufferPooled _circFrameBuffer;
        /// <summary>
        /// Set by IsCameraAvailable to the model found at bus index 0.
        /// </summary>
        string _foundModelName = null;

        PostStopGrabLoopDelegate _grabLoopExitCallback;

        bool _enableDropChecks;

        /// <summary>
        /// Last and current timestamps per camera in seconds, used for rollover detection; null
        /// previous entries mean there is no history yet.
        /// </summary>
        double?[] _prevDblStamp;
        double[] _currDblStamp;
        double[] _currFrmrt;

        /// <summary>
        /// Seconds per frame, derived from the device rate; it stays -1 until a rate has been set
        /// or read back.
        /// </summary>
        double _frameTimeSec = -1;

        /// <summary>
        /// Consecutive grab timeouts per camera, cleared whenever every camera retrieves
        /// successfully.
        /// </summary>
        int[] _timeouts;
        int _bufferedFrames;

        /// <summary>
        /// Sets stored in the circular buffer, which is also the frame number stamped on each set.
        /// </summary>
        uint _frameCount;
        /// <summary>
        /// Every set seen since PrepForAcquisition, startup sets included; it is 0 only before the
        /// reference frame.
        /// </summary>
        uint _stFrameCount;
        uint _frameDrops;
        uint _lastDrop;
        /// <summary>
        /// Wall-clock time of the reference frame, the base for frame times written to files.
        /// </summary>
        DateTime _firstImageTime;
        double _expectedFps;
        double _expectedFrameMs;
        #endregion

        /// <summary>
        /// Set by CaptureSingleImage and cleared by GrabLoop when a complete set arrives.
        /// </summary>
        bool _captureSingleImage;
        #endregion

        /// <summary>
        /// The exact model string compared with CompareTo; every model check in this class accepts
        /// only this value.
        /// </summary>
        public const string CAMERA_23S6M = "Grasshopper3 GS3-U3-23S6M";
        /// <summary>
        /// Clamps the request to camera 0's usable maximum and writes it to each camera whose
        /// current rate differs, which requires absolute control. _frameTimeSec ends as 1 over the
        /// last camera's device rate. Each cached FramerateSet must then be within 2% of the
        /// target, which is 2.4 fps at 120. A miss raises Interrupted once through the warning
        /// delegate, and the next success raises Restored.
        /// </summary>
        public override void UpdateCameraFramerate(float rate)
        {
            _frameTimeSec = -1;

            float rateToSet = rate;
            float rateFromDevice = -1;

            float maxAllowedRate = MaximumUseableFramerate(0);
            for (int i = 0; i < _cameraArray.Length; ++i)
            {
                if (rateToSet > maxAllowedRate)
                {
                    rateToSet = maxAllowedRate;
                }

                CameraProperty framerate = _cameraArray[i].GetProperty(PropertyType.FrameRate);
                rateFromDevice = framerate.absValue;
                if (framerate.absValue != rateToSet)
                {
                    if (!framerate.absControl)
                    {
                        throw new Exception("PointGreyModalFeed.UpdateCameraFramerate (c"+i+") - framerate.absControl = false!");
                    }
                    framerate.absValue = rateToSet;
                    _cameraArray[i].SetProperty(framerate);

                    rateFromDevice = _cameraArray[i].GetProperty(PropertyType.FrameRate).absValue;
                    UpdateCameraProperties(i, rateToSet);
                }

                _frameTimeSec = 1 / rateFromDevice;
            }

            // frame rate diagnostics
            bool cond = true;
            for (int i = 0; i < _cameraArray.Length; ++i)
            {
                if (Math.Abs(_cameraProps[i].FramerateSet - rateToSet) > 0.02f * rateToSet)
                { cond = false; break; }
            }

            if (!cond)
            {
                _framerateFailActive = true;
                _cfwd?.Invoke(this, enPGFeedWarning.Interrupted, null);
            }
            else if (_framerateFailActive)
            {
                _framerateFailActive = false;
                _cfwd?.Invoke(this, enPGFeedWarning.Restored, null);
            }
        }

        public override bool IsFramerateManual
        {
            get { return GetFramerateManual(0); }
        }

        /// <summary>
        /// Returns the on flag of the frame rate property, not its auto or manual mode.
        /// </summary>
        public bool GetFramerateManual(int camIdx)
        {
            CameraProperty fr = _cameraArray[camIdx].GetProperty(PropertyType.FrameRate);
            bool onOff = fr.onOff;
            return onOff;
        }

        /// <summary>
        /// Read live from the device, so the value can change after frame rate or format changes.
        /// </summary>
        public float ShutterMin(int camIdx)
        { return _cameraArray[camIdx].GetPropertyInfo(PropertyType.Shutter).absMin; }

        public float ShutterMax(int camIdx)
        { return _cameraArray[camIdx].GetPropertyInfo(PropertyType.Shutter).absMax; }

        public override bool UseEfsShutter
        { get { return true; } }

        /// <summary>
        /// Writes the shutter value to every camera without comparing it first, then refreshes each
        /// camera's cached properties.
        /// </summary>
        public override void UpdateCameraShutter(float shutterVal)
        {
            for (int i = 0; i < _cameraArray.Length; i++)
            {
                // setup shutter for specified level
                CameraProperty shutter = _cameraArray[i].GetProperty(PropertyType.Shutter);
                shutter.absValue = shutterVal;
                _cameraArray[i].SetProperty(shutter);
                CameraProperty shutter2 = _cameraArray[i].GetProperty(PropertyType.Shutter);

                UpdateCameraProperties(i);
            }
        }

        public override bool GainSupported
        { get { return true; } }

        /// <summary>
        /// Writes gain only to cameras whose current value differs, refreshing just those cameras'
        /// cached properties.
        /// </summary>
        public override void UpdateCameraGain(float gainVal)
        {
            for (int i = 0; i < _cameraArray.Length; i++)
            {
                // setup gain for specified level
                CameraProperty gain = _cameraArray[i].GetProperty(PropertyType.Gain);

                if (gainVal != gain.absValue)
                {
                    gain.absValue = gainVal;
                    _cameraArray[i].SetProperty(gain);
                    CameraProperty gain2 = _cameraArray[i].GetProperty(PropertyType.Gain);

                    UpdateCameraProperties(i);
                }
            }
        }

        /// <summary>
        /// Maps Mono12 to 12 bits, Mono8 to 8 and any other format to 0. Passing an empty rectangle
        /// changes only the pixel format on every camera; with 0 bits the per-camera call returns
        /// without touching the camera.
        /// </summary>
        public override void UpdateCameraImageFormat(enImageFormat bitDepth)
        {
            int bpp = 0;
            if (bitDepth == enImageFormat.Mono12)
            {
                bpp = 12;
            }
            else if (bitDepth == enImageFormat.Mono8)
            {
                bpp = 8;
            }
            for (int i = 0; i < _cameraArray.Length; i++)
            {
                UpdateImageBppSizeOffset(i, System.Drawing.Rectangle.Empty, bpp);
                UpdateCameraProperties(i);
            }
        }

        public override bool AnalogGainSupported
        {
            get { return false; }
        }

        public override void UpdateCameraAnalogGain(enAnalogGain analogGainVal)
        {
        }

        public override bool FrameUpdateRequired(CameraProperties cp)
        {
            return FrameUpdateRequired(0, cp);
        }

        /// <summary>
        /// Compares the ROI currently on the device, not the cached one, with the given properties;
        /// any difference in width, height, left or top means the frame needs updating.
        /// </summary>
        public bool FrameUpdateRequired(int camIdx, CameraProperties cp)
        {
            ManagedCamera cam = _cameraArray[camIdx];
            Format7ImageSettings imgs = new Format7ImageSettings();
            uint imgs1 = 0;
            float imgf = 0;
            cam.GetFormat7Configuration(imgs, ref imgs1, ref imgf);

            return (imgs.width != cp.Width || imgs.height != cp.Height || imgs.offsetX != cp.Left || imgs.offsetY != cp.Top);
        }

        public override bool FramerateUpdateRequired(CameraProperties cp)
        {
            return FramerateUpdateRequired(0, cp);
        }

        /// <summary>
        /// Exact float comparison between the device's rate and the requested rate in the given
        /// properties.
        /// </summary>
        public bool FramerateUpdateRequired(int camIdx, CameraProperties cp)
        {
            CameraProperty p = _cameraArray[camIdx].GetProperty(PropertyType.FrameRate);
            return p.absValue != cp.FramerateSet;
        }

        /// <summary>
        /// Applies the ROI and bit depth to every camera, refreshing each camera's cached
        /// properties after its change.
        /// </summary>
        public override void UpdateImageBppSizeOffset(System.Drawing.Rectangle tgtRect, int tgtBpp)
        {
            for (int i = 0; i < _cameraArray.Length; i++)
            {
                UpdateImageBppSizeOffset(i, tgtRect, tgtBpp);
                UpdateCameraProperties(i);
            }
        }

        /// <summary>
        /// Rewrites one camera's Format7 ROI and/or pixel format. An empty rectangle keeps the
        /// current ROI, 0 bits keeps the format, and both together do nothing; 12 bits selects
        /// Raw12 in Mode7. The configuration is read with up to five attempts 100 ms apart and then
        /// validated for a packet size; a read or validation failure returns silently. Capture on
        /// the camera is stopped around SetFormat7Configuration and then restarted, and exceptions
        /// there are ignored.
        /// </summary>
        public void UpdateImageBppSizeOffset(int camIdx, System.Drawing.Rectangle tgtRect, int tgtBpp)
        {
            if (tgtRect.IsEmpty && tgtBpp == 0) { return; }

            if (tgtBpp != 0 && tgtBpp != 12)
            {
                throw new Exception("PointGreyModalFeed.UpdateImageBppSizeOffset - tgtBpp must be 0 or 12!");
            }

            ManagedCamera cam = _cameraArray[camIdx];

            int tries = 0;
            Format7ImageSettings formatSettings;
            uint imgs1;
            float imgf;

            while (true)
            {
                // load current format7Settings
                formatSettings = new Format7ImageSettings();
                imgs1 = 0;
                imgf = 0.0f;

                try
                {
                    cam.GetFormat7Configuration(formatSettings, ref imgs1, ref imgf);
                }
                catch (FC2Exception fc2Ex)
                {
                    ++tries;
                    fc2Ex.Dispose();
                    Thread.Sleep(100);
                    if (tries >= 5) { return; }
                    continue;
                }

                break;
            }

            // only modify settings if tgtRect has been specified
            if (!tgtRect.IsEmpty)
            {
                formatSettings.width = (uint)tgtRect.Width;
                formatSettings.height = (uint)tgtRect.Height;
                formatSettings.offsetX = (uint)tgtRect.Left;
                formatSettings.offsetY = (uint)tgtRect.Top;
            }

            if (tgtBpp != 0)
            {
                formatSettings.pixelFormat = (tgtBpp == 8) ? PixelFormat.PixelFormatRaw8 : PixelFormat.PixelFormatRaw12;
                formatSettings.mode = (tgtBpp == 8) ? Mode.Mode0 : Mode.Mode7;
            }

            bool settingsValid = false;
            Format7PacketInfo fmt7PacketInfo = new Format7PacketInfo();

            try
            {
                // find recommended packet size for the specified settings
                fmt7PacketInfo = cam.ValidateFormat7Settings(formatSettings, ref settingsValid);
            }
            catch (FC2Exception fc2Ex)
            {
                fc2Ex.Dispose();
                return;
            }

            try
            {
                // stop camera capture if it is active
                if (_captureActive[camIdx])
                {
                    cam.StopCapture();
                    _captureActive[camIdx] = false;
                }

                // apply settings
                cam.SetFormat7Configuration(formatSettings, fmt7PacketInfo.recommendedBytesPerPacket);

                // start capture for specified camera
                cam.StartCapture();
                _captureActive[camIdx] = true;
            }
            catch (Exception)
            { }

            // load current format7Settings
            tries = 0;
            // The configuration is read back with the same rule of five attempts 100 ms apart.
            Format7ImageSettings pfs2;
            while (true)
            {
                pfs2 = new Format7ImageSettings();
                try
                {
                    cam.GetFormat7Configuration(pfs2, ref imgs1, ref imgf);
                }
                catch (FC2Exception fc2Ex)
                {
                    ++tries;
                    fc2Ex.Dispose();
                    Thread.Sleep(100);
                    if (tries >= 5) { break; }
                    continue;
                }

                break;
            }
        }

        public override void SetExtFrameTriggerMode(bool enable)
        {
            for (int i = 0; i < _cameraArray.Length; i++)
            {
                SetExtFrameTriggerMode(i, enable);
            }
        }

        /// <summary>
        /// Turns triggering on or off only when it differs from enable, setting mode 14 either way,
        /// and records the state in the static _extTrigEnabled shared by all feeds. Cameras without
        /// trigger support are skipped.
        /// </summary>
        public void SetExtFrameTriggerMode(int camIdx, bool enable)
        {
            ManagedCamera cam = _cameraArray[camIdx];
            if (!cam.GetTriggerModeInfo().present)
            { return; }

            TriggerMode tr = cam.GetTriggerMode();
            if (tr.onOff != enable)
            {
                tr.onOff = enable;
                tr.mode = 14;
                cam.SetTriggerMode(tr);

                ModalFeed._extTrigEnabled = enable;
            }
        }

        public FlyCapture2Managed.CameraInfo GetCameraInfo(int camIdx)
        {
            return _cameraInfo[camIdx];
        }

        /// <summary>
        /// Asks both threads to stop and waits up to about 1 s (10 × 100 ms) in total; threads
        /// still running after that are left to end on their own. The bus callbacks are
        /// unregistered and the bus manager dropped, so a later DiscoverCameras creates a new one.
        /// Cameras stay connected and capture is not stopped here.
        /// </summary>
        public override void ShutDown()
        {
            if (_grabThread != null && _grabThreadCtl.Active)
            {
                _grabThreadCtl.CancelRequested = true;
            }

            if (_pushThread != null && _pushThreadCtl.Active)
            {
                _pushThreadCtl.CancelRequested = true;
            }


            // wait up to 1s for threads to finish (if they have been initiated/started)
            for (int i = 0; ((_grabThread != null && _grabThreadCtl.Active) || (_pushThread != null && _pushThreadCtl.Active)) && i < 10; ++i)
            { Thread.Sleep(100); }


            if (_busMgr != null)
            {
                _busMgr.UnregisterCallback(_busConnectHandle);
                _busMgr.UnregisterCallback(_busDisconnectHandle);
                _busMgr = null;
            }

        }

        public override LorraRex.QUAVIREX_log Logger
        {
            get { return _logger; }
        }

        public bool LostConnection
        {
            get { return _lostConnection; }
            set { _lostConnection = value; }
        }

        private void OnCameraConnect(IntPtr ptr, uint serialNumber)
        {
        }

        /// <summary>
        /// Any removal on the bus, whatever its serial number, is treated as a lost connection.
        /// </summary>
        private void OnCameraDisconnect(IntPtr ptr, uint serialNumber)
        {
            OnConnectionLost(null, null);
        }

        /// <summary>
        /// Marks the connection lost, stops publishing and the grab loop, then calls the connection
        /// delegate; exceptions are swallowed. When GrabLoop itself calls this, StopGrabLoop's wait
        /// cannot see that thread end and so runs its full length of about ten seconds.
        /// </summary>
        private void OnConnectionLost(object sender, EventArgs e)
        {
            try
            {
                _lostConnection = true;

                StopGrabLoop();

                _cud?.Invoke();
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Combines seconds, cycle count and cycle offset into seconds as seconds + (count + offset
        /// / 3072) / 8000. For example, 5 s with a count of 4000 and an offset of 1536 gives 5 +
        /// 4000.5 / 8000 = 5.5000625.
        /// </summary>
        public static double TimeStamptoDouble(TimeStamp timeStamp)
        {
            return (double)timeStamp.cycleSeconds + ((double)timeStamp.cycleCount + ((double)timeStamp.cycleOffset / 3072.0)) / 8000.0;
        }

        /// <summary>
        /// A plain difference with no wrap correction, so a current value taken after a wrap gives
        /// a negative result.
        /// </summary>
        public static double TimeStampDelta(TimeStamp current, TimeStamp reference)
        {
            return TimeStamptoDouble(current) - TimeStamptoDouble(reference);
        }

        public override bool CameraValid
        { get { return (_cameraArray != null && _cameraArray.Length > 0 && _cameraArray[0] != null); } }

        /// <summary>
        /// Refreshes from the device and copies into the caller's object. The object must be a
        /// PointGreyCameraProperties, otherwise the cast fails and false is returned.
        /// </summary>
        public override bool GetCurrentCameraProperties(int camIdx, CameraProperties props)
        {
            if (props == null) { return false; }
            try
            {
                UpdateCameraProperties(camIdx);
                _cameraProps[camIdx].CopyTo((PointGreyCameraProperties)props);
            }
            catch (FC2Exception fc2Ex)
            {
                fc2Ex.Dispose();
                return false;
            }
            catch (Exception)
            { return false; }

            return true;
        }

        /// <summary>
        /// Returns a replica of the refreshed cached properties, or null for a missing array, an
        /// index out of range, or any failure.
        /// </summary>
        public override CameraProperties GetCurrentCameraProperties(int camIdx)
        {
            PointGreyCameraProperties pgcp = null;
            if (_cameraProps == null || camIdx < 0 || camIdx >= _cameraArray.Length) { return pgcp; }
            try
            {
                UpdateCameraProperties(camIdx);
                pgcp = _cameraProps[camIdx].Replicate() as PointGreyCameraProperties;
            }
            catch (FC2Exception fc2Ex)
            {
                fc2Ex.Dispose();
                return null;
            }
            catch (Exception)
            { return null; }

            return pgcp;
        }

        #region Timer
        /// <summary>
        /// Creates the shared timer once, attaches this instance's handler and sets the grab
        /// timeouts: 75 ms for live pushing and 13 ms (ceil of 12.5) for acquisition. 75 ms is
        /// requested first and 0 marked as applied, so GrabLoop writes it on its first pass. The
        /// timer is not started here; PushFrames enables it.
        /// </summary>
        private void InitTimer()
        {
            if (_pushFrameTimer == null)
            { _pushFrameTimer = new System.Timers.Timer(PUSH_TIMER_TICK); }
            _pushFrameTimer.Elapsed += _pushFrameTimer_Elapsed;
            _pushFrameTimer.AutoReset = true;

            _pushFrmTO = (int)Math.Ceiling(PUSH_TIMER_TICK * _frameBufferMultiplier);
            _acqFrmTO = (int)Math.Ceiling(12.5);
            _reqFrmTO = _pushFrmTO;
            _currFrmTO = 0;
        }

        /// <summary>
        /// Starts or stops the shared timer that fires software triggers every 50 ms.
        /// </summary>
        public bool PushFrames
        {
            get
            {
                return _pushFrameTimer.Enabled;
            }
            set
            {
                if (_pushFrameTimer.Enabled != value)
                {
                    _pushFrameTimer.Enabled = value;
                }
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so CaptureSingleImage can
        /// run at the same time as the grab thread.
        /// </summary>
        private void _pushFrameTimer_Elapsed(Object source, ElapsedEventArgs e)
        {
            if (_camerasFound > 0)
            { CaptureSingleImage(); }
        }
        #endregion
        /// <summary>
        /// _acqFrmTO and _pushFrmTO are the two target timeouts, _reqFrmTO the one requested and
        /// _currFrmTO the one last applied, all in milliseconds.
        /// </summary>
        int _acqFrmTO, _pushFrmTO, _reqFrmTO, _currFrmTO;

        /// <summary>
        /// Setting it to true asks GrabLoop to drain the driver buffers once on its next pass;
        /// GrabLoop clears it afterwards.
        /// </summary>
        public bool FlushCameraBuffers
        {
            get { return _flushCameraBuffers; }
            set
            {
                if (_flushCameraBuffers != value)
                {
                    _flushCameraBuffers = value;
                }
            }
        }

        /// <summary>
        /// Scans the circular buffer from index 0 upward through ReadBeforeHead and returns the
        /// first index whose set contains an image stamped with the given frame count. When nothing
        /// matches it returns 0, the same value as a match at index 0.
        /// </summary>
        public uint FindTriggerPosition(uint triggerIdx)
        {
            bool foundPos = false;
            uint pos = 0;
            for (uint i = 0; i < _circFrameBuffer.Count(); ++i)
            {
                LightweightImage[] lwi = _circFrameBuffer.ReadBeforeHead((int)i);
                if (lwi != null)
                {
                    for (uint f = 0; f < lwi.Length; ++f)
                    {
                        if (lwi[f].FrameCount == triggerIdx)
                        {
                            foundPos = true;
                            break;
                        }
                    }

                    if (foundPos)
                    { return i; }
                }
            }

            return pos;
        }

        private bool _chkRetrieves = false;
        double[] _retrieves;
    }
}
