/*
 * Drives up to two USB cameras through the FlyCapture2 managed API, exposed as one shared feed
 * object for stereo calibration. A caller gets the object through Instance and calls
 * DiscoverCameras to connect the cameras and size the per-camera arrays. It then calls
 * InitializeFeed to configure each camera, start capture and start a background grab thread. On
 * each pass that thread retrieves one frame from every camera, checks that the frames match in
 * size, copies them into pooled buffers, flags timestamp rollover and hands the set to the
 * registered image delegate. Flushing, restarting and stopping coordinate with the thread through
 * _grabImages, the ThreadControlBlock and a lock on the feed object, and the push-frame timer
 * drives capture by software triggers.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Drawing;
using System.Runtime.InteropServices;

using FlyCapture2Managed;
using QUAVIREX;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using LorraRex;

namespace StereoCalibrator.CameraSupport {
    /// <summary>
    /// The constructor is private, so instances are only made through Instance. Per-camera state
    /// lives in parallel arrays, all sized in DiscoverCameras, so index n refers to the same device
    /// in _cameraArray, _cameraInfo, _cameraProps, _rawImages and the timestamp arrays.
    /// </summary>
    public class PointGreyStCamFeed : StCamFeedUsb {

        #region Instance Declaration and Interfacing Methods  ////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Discovery clamps the camera count to this value, so with three cameras on the bus only
        /// bus indices 0 and 1 are opened.
        /// </summary>
        private static readonly uint MAX_CAMERAS = 2;
        /// <summary>
        /// Frame buffers per camera in BufferFrames mode, set in InitCamera and restored after
        /// every flush.
        /// </summary>
        private static readonly uint NUM_CAMERA_BUFFERS = 100;
        private static PointGreyStCamFeed _instance = null;  // the one and only instance of this class
        /// <summary>
        /// Static, so every instance created after Release shares this timer; InitTimer creates it
        /// only when it is still null.
        /// </summary>
        private static System.Timers.Timer _pushFrameTimer = null;  // If PushFrames enabled this timer will use SoftTrigger to push frames

        // Add or remove supported camera types in this string
        public const string CAMERA_23S6M = "Grasshopper3 GS3-U3-23S6M";

        /// <summary>
        /// Creates the instance lazily on first access. After Release the next access builds a new
        /// one, which has no cameras until DiscoverCameras runs.
        /// </summary>
        public static PointGreyStCamFeed Instance { // property to enable global access
            get {
                if ( _instance == null ) {
                    _instance = new PointGreyStCamFeed();
                }

                return _instance;
            }
        }

        /// <summary>
        /// ClearDelegates runs before ShutDown so no subscriber gets more frames while the grab
        /// thread is being cancelled. ShutDown only requests a stop and waits about one second; it
        /// neither stops capture nor disconnects cameras.
        /// </summary>
        public static void Release() {  // releases the instance 
            if ( _instance != null ) {
                _instance.ClearDelegates();  // if we destroy the instance, we also must clear the delegate chains
                _instance.ShutDown();
                _instance = null;
            }
        }

        #endregion

        #region Class Declarations ////////////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Gates the grab loop: while false, the thread only sleeps 10 ms per pass and touches no
        /// camera.
        /// </summary>
        private bool _grabImages;
        /// <summary>
        /// Pairs the background thread with its Active, CancelRequested and Error flags; the
        /// control block is created once in the constructor and reset before each new thread.
        /// </summary>
        private Thread _grabThread;
        private ThreadControlBlock _grabThreadCtl;
        /// <summary>
        /// True between StartCapture and StopCapture; teardown paths read it to decide whether
        /// capture must be stopped first.
        /// </summary>
        private bool _captureActive;
        /// <summary>
        /// Strobe output index used by SetStereoMaster.
        /// </summary>
        private uint _strobeSource = 2;

        /// <summary>
        /// Takes the shared buffer pool and installs the push-frame timer handler, but touches no
        /// camera.
        /// </summary>
        private PointGreyStCamFeed() {
            try {
                _bufferPool = BufferPool.Instance;

                _grabThread = null;
                _grabThreadCtl = new ThreadControlBlock();

                InitTimer();
            }
            catch ( Exception e ) {
                throw e;
            }
        }

        public static uint MaxCameras {
            get { return MAX_CAMERAS; }  
        }

        public override string CameraModel {
            get { return GetCameraModel( 0 ); }
        }

        /// <summary>
        /// Needs DiscoverCameras to have allocated _cameraInfo, and returns null only when that
        /// slot is empty.
        /// </summary>
        public string GetCameraModel( int camIdx ) {
            if ( _cameraInfo[camIdx] != null )
                return _cameraInfo[camIdx].modelName;

            return null;
        }

        public override enCameraModel CameraType {
            get { return GetCameraType( 0 ); }
        }
        /// <summary>
        /// An empty slot throws, and so does any model other than the supported constant, so call
        /// it only after a successful discovery.
        /// </summary>
        public enCameraModel GetCameraType( int camIdx ) {
            if ( _cameraInfo[camIdx] != null ) {
                if ( _cameraInfo[camIdx].modelName.CompareTo( CAMERA_23S6M ) == 0 ) {
                    return enCameraModel.ImaggingSourceV4L2;
                }
                throw new Exception("PointGreyStCamlFeed.GetCameraType - Unexpected camera model name");
            }
            else
                throw new Exception( "PointGreyStCamlFeed.GetCameraType - null _cameraInfo structure" );
        }


        public override string CameraSerialNumber {
            get { return GetCameraSerialNumber( 0 ); }
        }
        /// <summary>
        /// Uses a new bus manager and looks the camera up by bus index. That matches _cameraArray
        /// order because discovery connected slot n to bus index n. Any failure, including an index
        /// past the bus count, becomes a generic Exception.
        /// </summary>
        public string GetCameraSerialNumber( int camIdx ) {
            try {
                var uid = new ManagedBusManager().GetCameraSerialNumberFromIndex( (uint)camIdx );
                return uid.ToString();
            }
            catch{
                throw new Exception("PointGreyStCamlFeed - unable to obtain camera serial number");
            }          
        }

        public override CameraDeviceInfo CameraDeviceDetails {
            get { return GetCameraDeviceDetails( 0 ); }
        }
        /// <summary>
        /// Builds a new CameraDeviceInfo from the cached CameraInfo on each call, turning the
        /// numeric serial into text; an empty slot yields null.
        /// </summary>
        public CameraDeviceInfo GetCameraDeviceDetails( int camIdx ) {
            if ( _cameraInfo[camIdx] == null )
                return null;

            return new CameraDeviceInfo( _cameraInfo[camIdx].driverName, _cameraInfo[camIdx].firmwareBuildTime, _cameraInfo[camIdx].firmwareVersion, _cameraInfo[camIdx].iidcVersion,
                _cameraInfo[camIdx].modelName, _cameraInfo[camIdx].sensorInfo, _cameraInfo[camIdx].sensorResolution, _cameraInfo[camIdx].serialNumber.ToString() );
        }

        /// <summary>
        /// Reads the CameraInfo cached at discovery or in InitCamera; an empty slot gives false
        /// here, and BayerTileFormat.None below, rather than throwing.
        /// </summary>
        public bool IsColorCamera( int camIdx ) {
            if ( _cameraInfo[camIdx] != null )
                return _cameraInfo[camIdx].isColorCamera;

            return false;
        }
        public BayerTileFormat GetBayerTileFormat( int camIdx ) {
            if ( _cameraInfo[camIdx] != null )
                return _cameraInfo[camIdx].bayerTileFormat;

            return BayerTileFormat.None;
        }


        /// <summary>
        /// Polls the bus for any camera until msTimeout elapses, then checks only the camera at bus
        /// index 0 for the supported model.
        /// </summary>
        public override bool IsCameraAvailable( uint msTimeout ) {

            Stopwatch sw = Stopwatch.StartNew();  // control the timing so check is for camera only for msTimeout msec
            ManagedBusManager busMgr = new ManagedBusManager();

            // A zero count sleeps 100 ms and retries, so a timeout of 1000 allows about ten polls.
            // A bus error shows a message and leaves the count at zero for that pass.
            uint numCams = 0;
            do {
                try {
                    numCams = busMgr.GetNumOfCameras();
                }
                catch ( FC2Exception fc2E ) {
                    fc2E.Dispose();
                    MessageBox.Show( "Error getting cameras." );
                }

                if ( 0 == numCams )
                    Thread.Sleep( 100 );
                
                if ( numCams != 0 )
                    break;

            } while ( (sw.Elapsed.TotalMilliseconds < msTimeout) );

            if ( numCams == 0 )
                return false;  // no cameras

            try {
                // Opens a temporary camera that the using block disposes; _cameraArray is not
                // touched, so this check can run before discovery.
                ManagedMELREMEXGuid guid = busMgr.GetCameraFromIndex( 0 );
                InterfaceType it = busMgr.GetInterfaceTypeFromGuid( guid );
                using ( ManagedCamera cam = new ManagedCamera() ) {
                    bool cameraConnected = true;
                    try {
                        cam.Connect( guid );
                    }
                    catch ( FC2Exception fc2E ) {
                        // Only an incompatible driver marks the camera as not connected; other
                        // connect errors are swallowed and camera info is still read.
                        if ( fc2E.Type == ErrorType.IncompatibleDriver ) 
                            cameraConnected = false;
                        fc2E.Dispose();
                    }

                    if ( cameraConnected ) {
                        CameraInfo cami = cam.GetCameraInfo();
                        // The model name is recorded even when the model is unsupported.
                        _foundModelName = cami.modelName;
                        
                        if ( cami.modelName.CompareTo( CAMERA_23S6M ) == 0 )
                            return true;
                    }
                }
            }
            catch ( FC2Exception fc2E ) {
                fc2E.Dispose();
                MessageBox.Show( "Error finding camera." );
            }

            return false;
        }

        #endregion

        #region Discovery /////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Created on first discovery and kept afterward; its bus-reset callback is OnBusReset.
        /// </summary>
        private ManagedBusManager _busMgr;
        /// <summary>
        /// Handle returned by RegisterCallback for the bus-reset registration.
        /// </summary>
        private IntPtr _busResetHandle;
        /// <summary>
        /// Number of cameras opened by the last DiscoverCameras, at most MAX_CAMERAS; per-camera
        /// loops are bounded by it or by _cameraArray.Length.
        /// </summary>
        private uint _camerasFound = 0;
        private ManagedCamera[] _cameraArray = null;
        private CameraInfo[] _cameraInfo = null;
        private PointGreyCameraProperties[] _cameraProps = null;
        /// <summary>
        /// RetrieveBuffer fills these frames, and their data stays with the driver until
        /// ReleaseBuffer. The grab loop therefore copies the bytes out before the next release.
        /// </summary>
        private ManagedImage[] _rawImages = null;

        public uint CamerasFound { get { return _camerasFound; } }


        // Searches for cameras and returns the number found
        public uint DiscoverCameras() {
            // Count and left/right mapping are cleared first, so any early return of 0 leaves the
            // feed reporting no cameras.
            _camerasFound = 0;
            _leftIdx = -1;
            _rightIdx = -1;

            // Tears down an earlier discovery in order: capture stops, then trigger and strobe are
            // reset, then cameras disconnect. Each step tolerates errors so one failing camera
            // does not block the rest.
            if ( _cameraArray != null ) {
                if ( _captureActive )
                    StopCapture();
                for ( int n = 0; n < _cameraArray.Length; n++ )
                    ResetStrobeAndTriggering( n );

                for ( int n = 0; n < _cameraArray.Length; n++ ) {
                    if ( _cameraArray[n].IsConnected() ) {
                        try {
                            _cameraArray[n].Disconnect();
                        }
                        catch ( FC2Exception fc2E ) {
                            fc2E.Dispose();
                        }
                        catch ( Exception ) {
                        }
                    }
                }
            }

            // Registered once, so repeated discovery does not add further bus-reset callbacks.
            if ( _busMgr == null ) {
                _busMgr = new ManagedBusManager();
                _busResetHandle = _busMgr.RegisterCallback( OnBusReset, ManagedCallbackType.BusReset, IntPtr.Zero );
            }

            // Every camera on the bus is examined below, though at most MAX_CAMERAS are opened
            // afterward.
            uint numCams = _busMgr.GetNumOfCameras();

            // Several paths leave this loop early. A USB2 link or an unsupported model returns 0
            // after a message, and a bus error returns 0. The first camera that connects with the
            // supported model ends the check through break.
            for ( uint idx = 0; idx < numCams; idx++ ) {
                bool abort = false;
                try {
                    ManagedMELREMEXGuid guid = _busMgr.GetCameraFromIndex( idx );
                    InterfaceType it = _busMgr.GetInterfaceTypeFromGuid( guid );
                    if ( it == InterfaceType.Usb2 ) {  // this 'suggests' that the camera is not connected to a USB3 port
                        MessageBox.Show( "USB2 connection to camera has been detected.  Acquisition framerate would be very limited given this connection type.  Please verify camera is connected to a USB3 port.  Restarting your computer could solve this problem if connection is correct.", "Connection Type", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                        abort = true;
                        return 0;
                    }
                    using ( ManagedCamera cam = new ManagedCamera() ) {
                        bool cameraConnected = true;
                        try {
                            cam.Connect( guid );
                        }
                        catch ( FC2Exception fc2E ) {
                            // Any connect error sets abort, so discovery returns 0 once the using
                            // block ends, whatever the error type.
                            abort = true;
                            if ( fc2E.Type == ErrorType.IncompatibleDriver )
                                cameraConnected = false;
                            fc2E.Dispose();
                        }

                        if ( cameraConnected ) {
                            CameraInfo cami = cam.GetCameraInfo();

                            if ( cami.modelName.CompareTo( CAMERA_23S6M ) != 0 ) {
                                MessageBox.Show( "Unsupported camera model detected.\nPlease connect onlyGrasshopper3 GS3-U3-23S6M cameras", "Unsupported Camera", MessageBoxButtons.OK, MessageBoxIcon.Stop );
                                abort = true;
                                return 0;
                            }
                            break;
                        }
                        else {
                            MessageBox.Show( "An incompatible driver is installed on device: " + ManagedUtilities.GetDriverDeviceName( guid ) );
                            if ( cam.IsConnected() )
                                cam.Disconnect();
                        }
                    }
                }
                catch ( FC2Exception fc2E ) {
                    fc2E.Dispose();
                    MessageBox.Show( "Error finding camera." );
                    return 0;
                }
                if ( abort )
                    return 0;
            }

            // Example: three cameras on the bus give numCams 3, which is clamped to 2.
            if ( numCams > MAX_CAMERAS ) 
                numCams = MAX_CAMERAS;

            _camerasFound = numCams;
            // Two cameras lower the static shutter maximum factor to 0.9; a single camera keeps
            // 1.0.
            PointGreyCameraProperties.ShutterMaxFactor = numCams == 2 ? 0.9f : 1.0f;
            // All per-camera arrays are rebuilt here at the clamped count, so every index below
            // CamerasFound is valid afterward.
            _cameraArray = new ManagedCamera[_camerasFound];
            _cameraInfo = new CameraInfo[_camerasFound];
            _cameraProps = new PointGreyCameraProperties[_camerasFound];
            _rawImages = new ManagedImage[_camerasFound];
            for ( int idx = 0; idx < _camerasFound; idx++ ) {
                _rawImages[idx] = new ManagedImage();
            }

            // Connects cameras in bus order and caches their info. A connect error here throws out
            // of DiscoverCameras with the counts already set.
            for ( uint n = 0; n < _camerasFound; n++ ) {
                _cameraArray[n] = new ManagedCamera();
                ManagedMELREMEXGuid guid = _busMgr.GetCameraFromIndex( n ); 
                _cameraArray[n].Connect( guid );
                _cameraInfo[n] = _cameraArray[n].GetCameraInfo();
            }

            // Previous timestamps start as null, so the first frame after discovery is never
            // compared for rollover.
            _currDblStamp = new double[_camerasFound];
            _prevDblStamp = new double?[_camerasFound];
            for ( uint n = 0; n < _camerasFound; n++ )
                _prevDblStamp[n] = null;

            return _camerasFound;
        }

        #endregion

        #region Camera Initialization and Properties //////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Model name seen at bus index 0 by the last IsCameraAvailable call.
        /// </summary>
        private string _foundModelName;

        /// <summary>
        /// -1 means no left/right pair is assigned. SetCameraIndices and the public properties set
        /// these values, and discovery and Reset clear them.
        /// </summary>
        private int _leftIdx = -1;
        private int _rightIdx = -1;

        /// <summary>
        /// Needs DiscoverCameras first; both settings arguments are passed through to InitCamera
        /// unchanged.
        /// </summary>
        public void InitializeCameras( AppSettingsStCal appSettingsModal, AppSettingsShared appSettingsShared) {
            for ( int i = 0; i < _camerasFound; i++ )
                InitCamera( i, appSettingsModal, appSettingsShared);
        }

        /// <summary>
        /// Configures one connected camera and then refreshes its cached properties. It indexes
        /// _cameraArray and _cameraProps, so it must follow DiscoverCameras.
        /// </summary>
        public void InitCamera( int camIdx, AppSettingsStCal appSettingsModal, AppSettingsShared appSettingsShared) {
            ManagedCamera cam = _cameraArray[camIdx];

            _cameraInfo[camIdx] = cam.GetCameraInfo();  // device and sensor details

            // BufferFrames mode with an infinite grab timeout makes RetrieveBuffer in the grab
            // loop block until a frame arrives, with up to NUM_CAMERA_BUFFERS frames queued per
            // camera.
            FC2Config config = cam.GetConfiguration();
            config.numBuffers = NUM_CAMERA_BUFFERS;
            config.grabMode = GrabMode.BufferFrames;
            config.grabTimeout = -1;
            config.isochBusSpeed = BusSpeed.S_FASTEST;

            cam.SetConfiguration( config );

            // Embedded timestamps are turned on when available because the grab loop reads each
            // frame's timeStamp to track rollover; the setting is written only when it was off.
            EmbeddedImageInfo embImageInfo = cam.GetEmbeddedImageInfo();
            if ( embImageInfo.timestamp.available && !embImageInfo.timestamp.onOff ) {
                embImageInfo.timestamp.onOff = true;
                cam.SetEmbeddedImageInfo( embImageInfo );

            }

            Format7ImageSettings fmt7ImageSettings = new Format7ImageSettings();
            bool settingsSupported = false;
            Format7PacketInfo fmt7PacketInfo;
            uint packetSize = 0;
            float percentage = 0f;

            // Reads the current Format7 settings first, so fields not set below keep the camera's
            // values.
            cam.GetFormat7Configuration( fmt7ImageSettings, ref packetSize, ref percentage );

            fmt7ImageSettings.pixelFormat = PixelFormat.PixelFormatRaw12;

            fmt7ImageSettings.mode = Mode.Mode7;

            // A 1920 by 1080 region on the 1920 by 1200 sensor that GetFullSensorSize reports,
            // placed at offsetY 60, leaves (1200 - 1080) / 2 = 60 rows above and 60 below.
            fmt7ImageSettings.width = 1920;
            fmt7ImageSettings.height = 1080;
            fmt7ImageSettings.offsetX = 0;
            fmt7ImageSettings.offsetY = 60;

            settingsSupported = false;
            fmt7PacketInfo = new Format7PacketInfo();

            // A validation error shows a message and leaves settingsSupported false; the camera
            // then keeps its previous Format7 configuration.
            try {
                fmt7PacketInfo = cam.ValidateFormat7Settings( fmt7ImageSettings, ref settingsSupported );
            }
            catch ( FC2Exception fc2E ) {
                fc2E.Dispose();
                MessageBox.Show( "Error setting camera properties.  Packet information is invalid." );
            }
            if ( settingsSupported ) {
                cam.SetFormat7Configuration( fmt7ImageSettings, fmt7PacketInfo.recommendedBytesPerPacket );
            }

            // Exposure, frame rate, gain and shutter are forced to fixed manual values. Each
            // property is written only when it differs, so a camera already at 120 fps manual is
            // left alone.
            CameraProperty cpAutoExposure = cam.GetProperty( PropertyType.AutoExposure );
            if ( cpAutoExposure.onOff ) {
                cpAutoExposure.onOff = false;
                cam.SetProperty( cpAutoExposure );
            }

            CameraProperty cpFrameRate = cam.GetProperty( PropertyType.FrameRate );
            // Frame rate must be on, not auto, and exactly 120; any one deviation rewrites all
            // three fields.
            if ( !cpFrameRate.onOff || cpFrameRate.autoManualMode || cpFrameRate.absValue != 120 ) {

                cpFrameRate.onOff = true;
                cpFrameRate.autoManualMode = false;
                cpFrameRate.absValue = 120;

                cam.SetProperty( cpFrameRate );
            }

            CameraPropertyInfo cpInfoFrameRate = cam.GetPropertyInfo( PropertyType.FrameRate );


            CameraProperty cpGain = cam.GetProperty( PropertyType.Gain );
            // Gain ends in manual mode at 0, written only if it was auto or nonzero.
            if ( cpGain.autoManualMode || cpGain.absValue != 0.0f ) {
                if ( cpGain.autoManualMode ) {
                    cpGain.autoManualMode = false;
                }
                cpGain.absValue = 0.0f; 
                cam.SetProperty( cpGain );
            }
            CameraPropertyInfo cpInfoGain = cam.GetPropertyInfo( PropertyType.Gain );


            // manual shutter, limited to its maximum
            CameraProperty cpShutter = cam.GetProperty( PropertyType.Shutter );
            if ( cpShutter.autoManualMode ) {
                cpShutter.autoManualMode = false;
                cam.SetProperty( cpShutter );
            }
            CameraPropertyInfo cpInfoShutter = cam.GetPropertyInfo( PropertyType.Shutter );
            // A shutter above the property maximum is pulled down to absMax; for example, 40 with
            // a maximum of 30 becomes 30.
            if ( cpShutter.absValue > cpInfoShutter.absMax ) {
                cpShutter.absValue = cpInfoShutter.absMax;
                cam.SetProperty( cpShutter );
            }

            //sets appropriate mode for trigger for trigger the acquisition of stereo pairs
            SetModalTriggering( camIdx );



            // Runs last so the cached properties reflect the format, frame rate, gain, shutter and
            // trigger settings written above.
            UpdateCameraProperties( camIdx );
        }

        /// <summary>
        /// Built from the cached properties, which hold the geometry from the last
        /// UpdateCameraProperties call rather than a new camera read.
        /// </summary>
        public Rectangle CurrentImageFrame( int camIdx ) {
            return new Rectangle( _cameraProps[camIdx].Left, _cameraProps[camIdx].Top,
                _cameraProps[camIdx].Width, _cameraProps[camIdx].Height );
        }

        /// <summary>
        /// Unlike InitializeFeed, it skips camera configuration and only starts capture and the
        /// grab loop; with no cameras found it returns false.
        /// </summary>
        public bool ActivateFeed() {
            if ( _camerasFound <= 0 )
                return false;
            try {
                StartCapture();
                _grabImages = true;
                InitializeGrabLoop();

                return true;
            }
            catch ( FC2Exception fc2E ) {
                fc2E.Dispose();
                return false;
            }
            catch ( Exception e ) {
                e.ToString();
                return false;
            }
        }

        // Copies camera parameter values
        public void UpdateCameraProperties(int camIdx) {
            // Reads frame rate, shutter and gain values with their limits, then the Format7
            // geometry and the Mode7 limits. It replaces this camera's cached properties in one
            // assignment.
            CameraProperty cpFrameRate = _cameraArray[camIdx].GetProperty( PropertyType.FrameRate );
            CameraPropertyInfo cpInfoFrameRate = _cameraArray[camIdx].GetPropertyInfo( PropertyType.FrameRate );

            CameraProperty cpShut = _cameraArray[camIdx].GetProperty( PropertyType.Shutter );
            CameraPropertyInfo cpInfoShut = _cameraArray[camIdx].GetPropertyInfo( PropertyType.Shutter );

            CameraProperty cpGain = _cameraArray[camIdx].GetProperty( PropertyType.Gain );
            CameraPropertyInfo cpInfoGain = _cameraArray[camIdx].GetPropertyInfo( PropertyType.Gain );

            Format7ImageSettings fmt7ImageSet = new Format7ImageSettings();
            uint _packetSize = 0;
            float _percentage = 0f;

            _cameraArray[camIdx].GetFormat7Configuration( fmt7ImageSet, ref _packetSize, ref _percentage );

            // Any pixel format other than Raw12 is recorded as RAW8.
            enImageFormat imgFormat = fmt7ImageSet.pixelFormat == PixelFormat.PixelFormatRaw12 ? enImageFormat.RAW12 : enImageFormat.RAW8;

            bool supported = false;
            Format7Info fmt7Info = _cameraArray[camIdx].GetFormat7Info( Mode.Mode7, ref supported );

            _cameraProps[camIdx] = new PointGreyCameraProperties( cpFrameRate.absValue, cpInfoFrameRate, cpShut.absValue,
                cpInfoShut, cpGain.absValue, cpInfoGain,
                (ushort)fmt7ImageSet.width, (ushort)fmt7ImageSet.height,
                (ushort)fmt7ImageSet.offsetX, (ushort)fmt7ImageSet.offsetY,
                (ushort)fmt7Info.maxWidth, (ushort)fmt7Info.maxHeight,
                (ushort)fmt7Info.imageHStepSize, (ushort)fmt7Info.imageVStepSize,
                (ushort)fmt7Info.offsetHStepSize, (ushort)fmt7Info.offsetVStepSize,
                imgFormat, true );
        }

        /// <summary>
        /// Starts every camera and swallows per-camera errors, then marks capture active even if a
        /// camera failed to start.
        /// </summary>
        private void StartCapture() {  
            for ( int n = 0; n < _cameraArray.Length; n++ ) {
                try {
                    _cameraArray[n].StartCapture();
                }
                catch ( FC2Exception fc2E ) {
                    ErrorType et = fc2E.Type;
                    fc2E.Dispose();
                }
            }
            _captureActive = true; 
        }
        /// <summary>
        /// The flag is cleared before stopping, so other paths see capture as inactive while the
        /// stop runs.
        /// </summary>
        private void StopCapture() {  // making it independent of acquisition in case non-camera acquisition becomes supported
            _captureActive = false;

            for ( int n = 0; n < _cameraArray.Length; n++ ) {
                try {
                    _cameraArray[n].StopCapture();
                }
                catch ( FC2Exception fc2E ) {
                    ErrorType et = fc2E.Type;
                    fc2E.Dispose();
                }
            }
        }


        /// <summary>
        /// True only while the grab thread runs, between its start and its exit.
        /// </summary>
        public bool IsActive {
            get { return _grabThreadCtl != null && _grabThreadCtl.Active; }
        }
        public bool CaptureActive { get { return _captureActive; } }  // feed active and capturing is not the same thing


        // grab images in polling mode
        public bool GrabImages {
            get { return _grabImages; }
            set { _grabImages = value; }
        }

        // trigger modes for modal stereo calibration
        private void SetModalTriggering(int camIdx) {
            // Cameras that are not connected are skipped. Otherwise the trigger property is turned
            // on first, then polarity, source and mode are set in one SetTriggerMode call.
            ManagedCamera cam = _cameraArray[camIdx];
            if ( !cam.IsConnected() )
                return;

            TriggerModeInfo tmi = cam.GetTriggerModeInfo();
            TriggerMode tm = cam.GetTriggerMode();
            if ( tmi.present ) {
                // turn on trigger 
                CameraProperty cp = cam.GetProperty( PropertyType.TriggerMode );
                cp.onOff = true;
                cam.SetProperty( cp );

                tm = cam.GetTriggerMode();
                tm.onOff = true;
                tm.polarity = 1;
                tm.source = 3;                                // only trigger source
                tm.mode = 14;                                 // only trigger mode supported

                cam.SetTriggerMode( tm );
            }
        }

        /// <summary>
        /// Turns off strobe outputs 0 to 3 and disables triggering. Any error ends the reset for
        /// this camera silently, so teardown goes on with the next camera.
        /// </summary>
        private void ResetStrobeAndTriggering(int camIdx) {
            ManagedCamera cam = _cameraArray[camIdx];
            if ( !cam.IsConnected() )
                return;
            try {
                for ( uint n = 0; n < 4; n++ ) {  // turn off all strobe controls
                    StrobeInfo si = cam.GetStrobeInfo( n );
                    if ( si.present ) {
                        StrobeControl sc = cam.GetStrobe( n );
                        sc.onOff = false;
                        cam.SetStrobe( sc );
                    }
                }

                TriggerModeInfo tmi = cam.GetTriggerModeInfo();
                TriggerMode tm = cam.GetTriggerMode();
                // Trigger mode is turned off before the TriggerMode property, the reverse of the
                // order SetModalTriggering uses to enable them.
                if ( tmi.present ) {
                    // turn off trigger 
                    tm.onOff = false;
                    tm.mode = 0;
                    tm.source = 3;  // software trigger (3) is default - not checked here
                    tm.polarity = 1;
                    cam.SetTriggerMode( tm );

                    CameraProperty cp = cam.GetProperty( PropertyType.TriggerMode );
                    cp.onOff = false;
                    cam.SetProperty( cp );
                }
            }
            catch ( FC2Exception fc2E ) {
                fc2E.Dispose();
            }
            catch ( Exception ) {
            }
        }

        /// <summary>
        /// Turns on strobe output _strobeSource with polarity 1, or returns false if the camera has
        /// no such strobe.
        /// </summary>
        private bool SetStereoMaster( int camIdx ) {  // not used in modal configuration but leaving in for possible alternate hardware 
            ManagedCamera cam = _cameraArray[camIdx];

            if ( !cam.GetStrobeInfo( _strobeSource ).present )
                return false;

            StrobeControl sc = cam.GetStrobe( _strobeSource );
            sc.polarity = 1;
            sc.onOff = true;

            cam.SetStrobe( sc );

            return true;
        }

        /// <summary>
        /// Enables the trigger property, then fixes each trigger field that differs, writing the
        /// mode once per fixed field. Returns false if no trigger mode is present.
        /// </summary>
        private bool SetStereoSlave( int camIdx ) {  // not used in modal configuration but leaving in for possible alternate hardware 
            ManagedCamera cam = _cameraArray[camIdx];

            CameraProperty cp = cam.GetProperty( PropertyType.TriggerMode );
            cp.onOff = true;
            cam.SetProperty( cp );

            if ( !cam.GetTriggerModeInfo().present )
                return false;

            TriggerMode tm = cam.GetTriggerMode();
            if ( !tm.onOff ) {
                tm.onOff = true;
                cam.SetTriggerMode( tm );
            }
            if ( tm.mode != 14 ) {
                tm.mode = 14;
                cam.SetTriggerMode( tm );
            }
            if ( tm.source != 3 ) {
                tm.source = 3;
                cam.SetTriggerMode( tm );
            }
            if ( tm.polarity != 1 ) {
                tm.polarity = 1;
                cam.SetTriggerMode( tm );
            }

            return true;
        }

        #endregion

        #region Image Feeds ///////////////////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Per-camera timestamps in seconds from the previous and current frame; a null entry means
        /// no earlier frame to compare.
        /// </summary>
        private double?[] _prevDblStamp;
        private double[] _currDblStamp;
        /// <summary>
        /// Set from duration times rate in UpdateFramerateAndDuration.
        /// </summary>
        private int _bufferedFrames;
        /// <summary>
        /// Set by CaptureSingleImage and cleared by the grab loop after it copies a complete frame
        /// set.
        /// </summary>
        private bool _captureSingleImage;
        private const double _frameBufferMultiplier = 1.2;
        /// <summary>
        /// Reset to 0 by PrepForAcquisition and read by GetFrameCount.
        /// </summary>
        private uint _frameCount;
        private DateTime _firstImageTime;
        private int _framesAfterRateChange;
        /// <summary>
        /// Seconds per frame from the last UpdateFramerateAndDuration call, and -1 until then.
        /// </summary>
        private double _frameTimeSec = -1.0;

        /// <summary>
        /// Always false; per-camera color status comes from IsColorCamera instead.
        /// </summary>
        public override bool FoundColorCamera{
            get { return false; }
        }

        // pixelDataBytes are all kept in memory until the sipdEventProc finishes with the imageset
        //  - just return if there is no client having asked for images
        private void ImageAvailable( LightweightImage[] lwi ) {
            // _ncid takes camera 0's column and row counts as the size for the whole set and takes
            // ownership of the pooled buffers. Without a subscriber, each buffer goes straight
            // back to the pool so the pool is not drained.
            if ( _ncid != null ) {
                _ncid( (ushort)_rawImages[0].cols, (ushort)_rawImages[0].rows, lwi );
            }
            else { // no clients are registered yet - return buffers
                for ( int i = 0; i < lwi.Length; i++ )
                    _bufferPool.ReleaseBuffer( lwi[i]._bytes );
            }
        }

        /// <summary>
        /// Base-class overload; it always notifies _sipd of the image properties after configuring.
        /// </summary>
        public override bool InitializeFeed(AppSettingsStCal appSettings, AppSettingsShared appSettingsShared) {
            return InitializeFeed( appSettings, appSettingsShared, true );
        }
        /// <summary>
        /// Configures cameras, optionally notifies _sipd with camera 0's properties as a Regular
        /// acquisition, starts capture, then starts the grab loop. Any exception, including one
        /// from configuration, returns false.
        /// </summary>
        public bool InitializeFeed(AppSettingsStCal appSettingsModal, AppSettingsShared appSettingsShared, bool initAcqType) {
            if ( _camerasFound <= 0 )
                return false;
            try {
                InitializeCameras(appSettingsModal, appSettingsShared);

                if ( initAcqType ) {
                    // update ImageFeed dependent apps that the image size has been changed
                    _sipd?.Invoke( _cameraProps[0], enAcquisitionType.Regular );
                }

                StartCapture();
                _grabImages = true;
                InitializeGrabLoop();

                return true;
            }
            catch ( FC2Exception fc2E ) {
                fc2E.Dispose();
                return false;
            }
            catch ( Exception e ) {
                e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Republishes cached properties without reading the camera, so call UpdateCameraProperties
        /// first if fresh values are needed.
        /// </summary>
        public override void ImagePropertiesUpdate( int camIdx = 0 ) {
            if ( _camerasFound <= 0 || camIdx < 0 )
                return; // invalid camera - unable to obtain properites

            _sipd?.Invoke( _cameraProps[camIdx], enAcquisitionType.Regular );
        }

        protected override void GetFullSensorSize( out ushort width, out ushort height ) {
            GetFullSensorSize( 0, out width, out height );
        }
        /// <summary>
        /// Fixed size for the one supported model; any other model throws. It reads the cached
        /// info, so it needs a discovered camera.
        /// </summary>
        protected void GetFullSensorSize( int camIdx, out ushort width, out ushort height ) {
            if ( _cameraInfo[camIdx].modelName.CompareTo( CAMERA_23S6M ) == 0 ) {
                width = 1920; height = 1200;
            }
            else
                throw new Exception("PointGreyStCamlFeed.GetFullSensorSize - Unsupported camera model");
        }

        protected override void GetDefaultSize( out ushort width, out ushort height ) {
            GetDefaultSize( 0, out width, out height );
        }
        /// <summary>
        /// Same rule as GetFullSensorSize: the fixed default region matches what InitCamera
        /// configures, and any other model throws.
        /// </summary>
        protected void GetDefaultSize( int camIdx, out ushort width, out ushort height ) {
            if ( _cameraInfo[camIdx].modelName.CompareTo( CAMERA_23S6M ) == 0 ) {
                width = 1920; height = 1080;
            }
            else
                throw new Exception( "PointGreyStCamlFeed.GetDefaultSiz - Unsupported camera model" );
        }

        /// <summary>
        /// Clears the grab flag before stopping capture so the grab loop stops retrieving; the
        /// thread itself stays alive and idles.
        /// </summary>
        public override void StopFeed() {
            _grabImages = false;
            StopCapture();
        }

        // toggles the capture on the camera and resets the grab loop
        public override void RestartFeed(AppSettingsStCal appSettingsModal, AppSettingsShared appSettingsShared) {

            // Waits up to 100 x 100 ms, about 10 s, for a background stop flagged by the base
            // class to finish.
            if ( _stoppingFeedBkg ) {
                for ( int i = 0; _stoppingFeedBkg && i < 100; i++ )
                    Thread.Sleep( 100 );
            }

            bool feedInitialized = false;

            try {
                StartCapture(); // leaving trigger mode to shutdown
            }
            catch ( FC2Exception fc2E ) {
                // On failure the user is asked repeatedly until InitializeFeed succeeds; choosing
                // Cancel calls Application.Exit.
                fc2E.Dispose();
                // faulty image feed, try to reset
                bool rcFound = true;
                while ( rcFound ) {
                    if ( MessageBox.Show( "Unable to restart camera feed.  Please verify camera connectivity and press Retry.  Pressing Cancel will close the application.", "Connection Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error ) == DialogResult.Cancel )
                        Application.Exit();

                    try {
                        if ( InitializeFeed(appSettingsModal, appSettingsShared) ) {
                            rcFound = false;
                            feedInitialized = true;
                        }
                    }
                    catch ( Exception ) {
                        // ignored to allow retry / cancel
                    }
                }
            }
            catch ( Exception ) {
            }

            // InitializeFeed already starts a grab loop; the grab loop is started here only when
            // the feed was not re-initialised here.
            if ( !feedInitialized ) {
                _grabImages = true;
                InitializeGrabLoop();
            }
        }

        /// <summary>
        /// The same teardown as the start of DiscoverCameras, without rediscovering. Arrays stay
        /// allocated, but cameras are disconnected and CamerasFound reads 0, so DiscoverCameras
        /// must run before the feed is used again.
        /// </summary>
        public void Reset() {
            _camerasFound = 0;
            _leftIdx = -1;
            _rightIdx = -1;

            if ( _cameraArray != null ) {
                if ( _captureActive )
                    StopCapture();
                for ( int n = 0; n < _cameraArray.Length; n++ )
                    ResetStrobeAndTriggering( n );

                for ( int n = 0; n < _cameraArray.Length; n++ ) {
                    if ( _cameraArray[n].IsConnected() ) {
                        try {
                            _cameraArray[n].Disconnect();
                        }
                        catch ( FC2Exception fc2E ) {
                            fc2E.Dispose();
                        }
                        catch ( Exception ) {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A live thread that is not being cancelled is reused, so repeated calls never start a
        /// second grab thread. Otherwise the control block is reset and a new background thread
        /// starts, which does not keep the process alive.
        /// </summary>
        private void InitializeGrabLoop() {
            if ( _grabThread != null && _grabThread.IsAlive && !_grabThreadCtl.CancelRequested )
                return;  // the running grab thread resumes once _grabImages is set
            _grabThreadCtl.Reset();
            _grabThread = new Thread( new ThreadStart( GrabLoop ) );  // creat new thread with reference to GrabLoop
            _grabThread.Name = "acqPgFeed_Grab";
            _grabThread.IsBackground = true;  
            _grabThread.Start();
        }
        /// <summary>
        /// Stops grabbing and requests cancel, then polls Active for up to 51 x 100 ms, about 5.1
        /// s. After that it stops capture if still active, returning even if the thread has not
        /// ended.
        /// </summary>
        public void StopGrabLoop() {
            _grabImages = false;
            if ( _grabThreadCtl.Active )
                _grabThreadCtl.CancelRequested = true;

            for ( int i = 0; _grabThreadCtl.Active && i <= 50; i++ )  // wait up to 5s for thread to stop
                Thread.Sleep( 100 );

            if ( _captureActive )
                StopCapture();
        }

        /// <summary>
        /// Maps serial numbers to indices with a case-insensitive match. For example, left A on
        /// index 1 and right B on index 0 give _leftIdx 1 and _rightIdx 0. A missing serial, or
        /// both serials on one camera, resets both to -1.
        /// </summary>
        public void SetCameraIndices( string leftSerialNo, string rightSerialNo ) {
            _leftIdx = -1;
            _rightIdx = -1;

            for ( int i = 0; i < _camerasFound; i++ ) {
                string serNo = GetCameraSerialNumber( i );
                if ( string.Compare( serNo, leftSerialNo, true ) == 0 )
                    _leftIdx = i;
                if ( string.Compare( serNo, rightSerialNo, true ) == 0 )
                    _rightIdx = i;
            }

            if ( _leftIdx < 0 || _rightIdx < 0 || _leftIdx == _rightIdx ) {
                _leftIdx = -1;
                _rightIdx = -1;
            }
        }

        /// <summary>
        /// The setters accept any value without checking it against CamerasFound.
        /// </summary>
        public int LeftCameraIndex { get { return _leftIdx; } set { _leftIdx = value; } }
        public int RightCameraIndex { get { return _rightIdx; } set { _rightIdx = value; } }


        // decodes and sends images to all subscribers
        private unsafe void GrabLoop() {
            // Marked active first so StopGrabLoop and ShutDown can wait on this flag.
            _grabThreadCtl.Active = true;
            // Raises the whole process priority while grabbing so frames are read without delay; where the
            // user may not raise it (Mono off Windows, without privilege) the grab runs at normal priority.
            try {
                Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;
            }
            catch ( System.ComponentModel.Win32Exception ) {
            }

            // Each pass releases the last frames, retrieves one frame per camera, validates,
            // copies into pooled buffers, tracks timestamps and delivers. A release error ends the
            // thread, while retrieve, validate or copy errors start the next pass at once without
            // the 10 ms sleep.
            try {
                while ( true ) {
                    if ( _grabThreadCtl.CancelRequested )
                        break;

                    if ( _rawImages != null && _grabImages ) {
                        // Allocated fresh each pass because the array goes to the subscriber
                        // together with the frames.
                        LightweightImage[] lwi = new LightweightImage[_camerasFound];
                        // The flush of PrepForAcquisition takes the same lock, so it never runs while a pass
                        // releases, retrieves or copies the frames.
                        lock ( this ) {
                            // Releases the driver buffers kept from the previous pass; delivered
                            // images hold copies, so they are not affected.
                            try {
                                for ( uint i = 0; i < _camerasFound; i++ )
                                    _rawImages[i].ReleaseBuffer();
                            }
                            catch ( FC2Exception fc2E ) {
                                fc2E.Dispose();
                                break;  // if leaving here camera has not reset properly and won't recover - needs a reboot
                            }
                            catch ( Exception ) {
                                break;
                            }

                            // look for a valid image from each camera
                            try {
                                // RetrieveBuffer waits up to the grab timeout, infinite by
                                // default, so a camera that stops sending holds the thread here
                                // until capture stops.
                                for ( uint i = 0; i < _cameraArray.Length; i++ )
                                    _cameraArray[i].RetrieveBuffer( _rawImages[i] );
                            }
                            catch ( FC2Exception fc2E ) {
                                fc2E.Dispose();
                                continue;   // try again
                            }
                            catch ( Exception ) {
                                continue; // try again
                            }

                            if ( _camerasFound <= 0 )
                                continue;

                            bool allDataOkay = true;
                            // A set is kept only if every camera returned a non-null pointer and
                            // the same nonzero byte count as the camera before it. For example,
                            // sizes 3110400 and 3110400 pass, while 3110400 and 0 drop the set.
                            for ( int i = 0; i < _camerasFound; i++ )
                                if ( _rawImages[i].receivedDataSize <= 0 || (IntPtr)_rawImages[i].data == IntPtr.Zero || (i > 0 && _rawImages[i].receivedDataSize != _rawImages[i - 1].receivedDataSize) ) {
                                    allDataOkay = false;
                                    break;
                                }

                            if ( !allDataOkay )
                                continue;

                            // Camera 0's size is used for every copy, which holds because the
                            // check above made all sizes equal.
                            int pixelDataBytesLength = (int)_rawImages[0].receivedDataSize;

                            try {
                                // copy the pixel data out so that we can release bufferpool buffer entries
                                for ( uint i = 0; i < _camerasFound; i++ ) {
                                    // Each frame is copied into a pooled buffer so the driver
                                    // buffer can be released on the next pass; ImageAvailable
                                    // passes the buffer to the subscriber or back to the pool.
                                    byte[] frameBuffer = _bufferPool.GetU8Buffer( "raw8", pixelDataBytesLength );
                                    Marshal.Copy( (IntPtr)_rawImages[i].data, frameBuffer, 0, pixelDataBytesLength );
                                    // The details carry the camera index and the raw embedded
                                    // timestamp for that frame.
                                    lwi[i] = new LightweightImage( frameBuffer, new PointGreyImageDetails( (int)i, _rawImages[i].timeStamp ) );
                                }
                                if ( _captureSingleImage )
                                    _captureSingleImage = false;
                            }
                            catch ( Exception ) {
                                continue;
                            }
                        }

                        // checking for rollover here to increase accuracy of timestamps
                        try {
                            // Runs outside the lock, so timestamp work and delivery do not hold up
                            // a flush.
                            for ( int i = 0; i < lwi.Length; i++ ) {
                                _currDblStamp[i] = lwi[i]._details.TimeStampSec;
                            }

                            // A current stamp below the previous one for the same camera means the
                            // seconds counter wrapped. For example, previous 127.9 s and current
                            // 0.05 s give a negative difference, and the frame details are marked
                            // with TimestampRollover.
                            for ( int i = 0; i < lwi.Length; i++ ) {
                                if ( !_prevDblStamp[i].HasValue )
                                    continue;

                                double diff = _currDblStamp[i] - _prevDblStamp[i].Value;

                                if ( diff < 0 ) { // timestamp rollover detected - adjust
                                    diff += 128.0; // timestamps rollover at 128 s
                                    ((PointGreyImageDetails)lwi[i]._details).TimestampRollover();
                                }
                            }

                            // Stored after the check so the next pass compares against this frame.
                            for ( int i = 0; i < lwi.Length; i++ ) {
                                _prevDblStamp[i] = _currDblStamp[i];
                            }

                            if ( lwi.Length == 0 ) { // try reacquiring
                                CaptureSingleImage();
                                continue;
                            }

                            // Delivery runs on the grab thread, so a slow subscriber delays the
                            // next retrieval.
                            ImageAvailable( lwi );
                            continue;


                        }
                        catch ( Exception ) {
                            continue;
                        }
                    }
                    // Reached only while grabbing is off or the raw image array does not exist
                    // yet.
                    Thread.Sleep( 10 );  // sleep briefly if not acquiring
                }
            }
            catch ( Exception ex ) {
                // An unexpected error ends the thread and is kept in the control block for callers
                // to inspect.
                _grabThreadCtl.Error = ex;
            }
            // common exit code for thread
            _grabThreadCtl.Active = false;
            // Cancel is cleared on exit, so InitializeGrabLoop later sees Active false with no
            // pending cancel.
            _grabThreadCtl.CancelRequested = false;
        }

        // called to force acquisition of image data after a state change to pull the first image
        private void CaptureSingleImage() {
            // Needs camera 0 to exist. It fires a software trigger on every camera so a triggered
            // pair yields one frame set for the grab loop.
            if ( _cameraArray != null && _cameraArray[0] != null ) {
                _captureSingleImage = true;

                // in case of pushed frames - extract immediately
                for ( uint i = 0; i < _cameraArray.Length; i++ ) {
                    if ( _cameraArray[i] != null )
                        _cameraArray[i].FireSoftwareTrigger( false );
                }
            }
        }

        /// <summary>
        /// Example: rate 120 and duration 2 give _frameTimeSec of about 0.00833 and _bufferedFrames
        /// of 240; a rate of 0 makes the frame time infinite and the frame count 0.
        /// </summary>
        public void UpdateFramerateAndDuration(double rate, double duration) {
            _frameTimeSec = 1.0 / rate;
            _framesAfterRateChange = 0;

            _bufferedFrames = (int)(duration * rate);
        }

        // clear buffers and frame count in anticipation of new capture
        public void PrepForAcquisition() {
            // Flushing first discards frames queued before this call; the cleared stamps then
            // restart rollover tracking with no comparison on the first frame.
            FlushCameraBuffers();
            _frameCount = 0;
            for ( uint n = 0; n < _camerasFound; n++ )
                _prevDblStamp[n] = null;
        }

        public uint GetFrameCount() {
            return _frameCount;
        }

        // buffers will start with images that occured during the reset cycle 
        // this call will disgard those images and get the most recent one
        // the calling application should initialize then call capture single image to get the latest
        private void FlushCameraBuffers() {
            bool oldGrab = _grabImages;  // get images are handled in the background for plotting
            _grabImages = false;
            // Stopping capture releases a grab thread waiting in RetrieveBuffer, and the lock keeps it
            // from retrieving until the flush is done.
            bool oldCapture = _captureActive;
            if ( oldCapture )
                StopCapture();
            // Held for the whole drain so the grab thread cannot release, retrieve or copy frames
            // in between.
            lock ( this ) {
                if ( oldCapture )
                    StartCapture();

                for ( int n = 0; n < _camerasFound; n++ ) {
                    FC2Config cfg = _cameraArray[n].GetConfiguration();
                    cfg.grabTimeout = 15;  // (ms) so acquisition loop returns quicker in case of empty buffer 
                    _cameraArray[n].SetConfiguration( cfg );
                }

                // Each camera is drained until RetrieveBuffer throws or returns an empty frame;
                // with the 15 ms timeout, an empty queue ends the loop after about one timeout.
                for ( int n = 0; n < _camerasFound; n++ ) {

                    bool noData = false;
                    while ( !noData ) {  // note that this may return some images after CaptureSingleImage is posted depending on the number of buffered images

                        _rawImages[n].ReleaseBuffer(); // release the buffer pointer if returned by earlier call

                        try {
                            // expecting exception with FC2Type.ImageConsistencyError while the buffers are empty - may be others - assuming pause at cfg.grabTimeout interval until IC error occurrs
                            _cameraArray[n].RetrieveBuffer( _rawImages[n] );
                            if ( _rawImages[n].receivedDataSize == 0 )
                                noData = true;
                        }
                        catch ( FC2Exception fc2E ) {
                            fc2E.Dispose();
                            noData = true;
                        }
                        catch ( Exception ) {
                            noData = true;

                        }
                    }
                }
                // Restores the settings InitCamera uses, so the grab loop blocks on RetrieveBuffer
                // again until frames arrive.
                for ( int n = 0; n < _camerasFound; n++ ) {
                    FC2Config cfg = _cameraArray[n].GetConfiguration();
                    cfg.numBuffers = NUM_CAMERA_BUFFERS;
                    cfg.grabMode = GrabMode.BufferFrames;
                    cfg.grabTimeout = -1;  // sticking with inf unless problems emerge
                    _cameraArray[n].SetConfiguration( cfg );
                }
            }

            // The grab flag is restored only after the lock is released, so the grab loop resumes
            // against drained queues.
            _grabImages = oldGrab;
            return;
        }

        /// <summary>
        /// Registered in DiscoverCameras; bus resets are ignored here.
        /// </summary>
        private void OnBusReset( IntPtr ptr, uint serialNumber ) { }
        #endregion

        #region Public Control Methods ////////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// True once discovery has created at least one camera object, even if that camera is now
        /// disconnected.
        /// </summary>
        public override bool CameraValid {
            get { return _cameraArray != null && _cameraArray.Length > 0 && _cameraArray[0] != null; }
        }

        public override bool GetCurrentCameraProperties( ref CameraProperties props ) {
            return GetCurrentCameraProperties( 0, ref props );
        }

        /// <summary>
        /// A null props only signals failure. Otherwise the cache is refreshed from the camera and
        /// props gets a replica, so the caller cannot change the cached object. Any error returns
        /// false and leaves props unchanged.
        /// </summary>
        public bool GetCurrentCameraProperties( int camIdx, ref CameraProperties props ) {
            // will work regardless of port open
            if ( props == null )
                return false;

            try {
                UpdateCameraProperties( camIdx );
                // props is passed by reference, so the caller's variable gets the copy.
                props = (PointGreyCameraProperties)_cameraProps[camIdx].Replicate();
            }
            catch ( FC2Exception fc2E ) {
                fc2E.Dispose();
                return false;
            }
            catch ( Exception ) {
                return false;
            }

            return true;
        }
 
        /// <summary>
        /// Same refresh-and-replicate as the ref overload, returning null on any error.
        /// </summary>
        public PointGreyCameraProperties GetCurrentCameraProperties( int camIdx ) {
            // will work regardless of port open
            PointGreyCameraProperties props = null;

            try {
                UpdateCameraProperties( camIdx );
                props = (PointGreyCameraProperties)_cameraProps[camIdx].Replicate();
            }
            catch ( FC2Exception fc2E ) {
                fc2E.Dispose();
                return null;
            }
            catch ( Exception ) {
                return null;
            }

            return props;
        }

        public override bool IsFramerateManual{
            get { return GetFramerateManual( 0 ); }
        }
        /// <summary>
        /// Reports whether the frame rate property is on, not whether it is in manual mode.
        /// </summary>
        public bool GetFramerateManual( int camIdx ) {
            var frProp = _cameraArray[camIdx].GetProperty( PropertyType.FrameRate );
            return frProp.onOff;
        }

        public override void ResetManualFramerate() {
            ResetManualFramerate( 0 );
        }
        /// <summary>
        /// Order matters: enable the property, turn auto off, then write the saved value back,
        /// because each of the first two steps may change the rate.
        /// </summary>
        public void ResetManualFramerate( int camIdx ) {

            var frProp = _cameraArray[camIdx].GetProperty( PropertyType.FrameRate );
            float absVal = frProp.absValue;  // saving prop value to restore after auto is enabled
            // turning on auto resets framerate to maximum equal or below 120
            // resetting value also resets framerate so...
            if ( !frProp.onOff ) {
                frProp.onOff = true;
                _cameraArray[camIdx].SetProperty( frProp );
            }

            if ( frProp.autoManualMode ) {
                frProp.autoManualMode = false; // turn off auto
                _cameraArray[camIdx].SetProperty( frProp ); // preserves framerate
            }

            frProp.absValue = absVal;
            _cameraArray[camIdx].SetProperty( frProp ); //restore framerate
        }

        // sets the frame rate on every camera and returns the rate that camera 0 took; with adjustForMatch
        // the other cameras are set to that rate, so that the pair runs at one rate
        public override float UpdateCameraFramerate( float framerateVal, bool adjustForMatch = false ) {
            // Example: asking for 150 with adjustForMatch, if camera 0 settles at 120, camera 1 is
            // then asked for 120; without it, both are asked for 150. Each camera's cache is
            // refreshed right after its write.
            float rate = framerateVal;
            for ( int i = 0; i < _cameraArray.Length; i++ ) {
                CameraProperty frProp = _cameraArray[i].GetProperty( PropertyType.FrameRate );
                frProp.absValue = rate;
                _cameraArray[i].SetProperty( frProp );
                UpdateCameraProperties( i );
                if ( adjustForMatch )
                    rate = _cameraProps[i].FramerateSet;
            }
            return _cameraProps[0].FramerateSet;
        }

        /// <summary>
        /// Writes the same value to every camera without a range check, and leaves the cached
        /// properties stale until UpdateCameraProperties runs.
        /// </summary>
        public override void UpdateCameraShutter( float shutterVal ) {
            for ( int i = 0; i < _cameraArray.Length; i++ ) {
                CameraProperty shutterProp = _cameraArray[i].GetProperty( PropertyType.Shutter );
                shutterProp.absValue = shutterVal;
                _cameraArray[i].SetProperty( shutterProp );
            }
        }

        /// <summary>
        /// Like the shutter update, there is no cache refresh and no range check here.
        /// </summary>
        public override void UpdateCameraGain( float gainVal ) {
            for ( int i = 0; i < _cameraArray.Length; i++ ) {
                CameraProperty gainProp = _cameraArray[i].GetProperty( PropertyType.Gain );
                gainProp.absValue = gainVal;
                _cameraArray[i].SetProperty( gainProp );
            }
        }

        public override bool FrameUpdateRequired( CameraProperties cp ) {
            return FrameUpdateRequired( 0, cp );
        }
        /// <summary>
        /// True if width, height, left or top differs from the camera's live Format7 settings.
        /// </summary>
        public bool FrameUpdateRequired( int camIdx, CameraProperties cp ) {

            Format7ImageSettings fmt7ImageSet = new Format7ImageSettings();
            uint _packetSize = 0;
            float _percentage = 0f;

            _cameraArray[camIdx].GetFormat7Configuration( fmt7ImageSet, ref _packetSize, ref _percentage );
            return fmt7ImageSet.width != cp.Width || fmt7ImageSet.height != cp.Height ||
                fmt7ImageSet.offsetX != cp.Left || fmt7ImageSet.offsetY != cp.Top;
        }

        public override bool FramerateUpdateRequired( CameraProperties cp ) {
            return FramerateUpdateRequired( 0, cp );
        }
        /// <summary>
        /// Exact float comparison against the camera's live frame rate.
        /// </summary>
        public bool FramerateUpdateRequired( int camIdx, CameraProperties cp ) {
            return _cameraArray[camIdx].GetProperty( PropertyType.FrameRate ).absValue != cp.FramerateSet;
        }

        /// <summary>
        /// Applies one geometry and bit depth to every camera: 8 bits per pixel selects Raw8 in
        /// Mode0, and any other value selects Raw12 in Mode7.
        /// </summary>
        public override void UpdateImageBppSizeOffset( CameraProperties cp ) {
            ushort width = cp.Width;
            ushort height = cp.Height;
            ushort offsetX = cp.Left;
            ushort offsetY = cp.Top;

            PixelFormat pixelFormat = cp.BitsPerPixel == 8 ? PixelFormat.PixelFormatRaw8 : PixelFormat.PixelFormatRaw12;
            Mode format7mode = cp.BitsPerPixel == 8 ? Mode.Mode0 : Mode.Mode7;

            for ( int i = 0; i < _cameraArray.Length; i++ ) {
                var cam = _cameraArray[i];

                // intermittent crashes when setting formats - wrapping with try catch and retries
                int retries = 0;
                Format7ImageSettings fmt7ImageSet;
                uint _packetSize;
                float _percentage;

                // Reading the current Format7 settings is tried up to five times, 100 ms apart.
                // After the fifth failure the method returns, and the remaining cameras are not
                // updated.
                while ( true ) {
                    fmt7ImageSet = new Format7ImageSettings();

                    _packetSize = 0;
                    _percentage = 0f;
                    try {
                        cam.GetFormat7Configuration( fmt7ImageSet, ref _packetSize, ref _percentage );
                    }
                    catch ( FC2Exception fc2E ) {
                        retries++;
                        fc2E.Dispose();
                        Thread.Sleep( 100 );
                        if ( retries < 5 )
                            continue; // retry
                        else
                            return;
                    }
                    break;
                }

                fmt7ImageSet.width = width;
                fmt7ImageSet.height = height;
                fmt7ImageSet.offsetX = offsetX;
                fmt7ImageSet.offsetY = offsetY;
                fmt7ImageSet.pixelFormat = pixelFormat;
                fmt7ImageSet.mode = format7mode;  // pixel depth 8 or 12 is selected with mode 0 or 7, guaranteed all accepted image sizes are available in pmode 0

                bool supported = false;
                Format7PacketInfo fmt7PacketInfo = new Format7PacketInfo();

                // A validation error leaves the loop over cameras, so later cameras keep their old
                // settings.
                try {
                    fmt7PacketInfo = cam.ValidateFormat7Settings( fmt7ImageSet, ref supported );
                }
                catch ( FC2Exception fc2E ) {
                    fc2E.Dispose();
                    break;
                }

                try {
                    cam.SetFormat7Configuration( fmt7ImageSet, fmt7PacketInfo.recommendedBytesPerPacket );
                    // not clear between documentation and api - the last arg originally packetsize, etc, ref values that were not referenced
                    // here I use the original values and then the efect the change and vereify it is supported and can change in 2 steps
                    // the docs and api calls indicate I should be able to this in fewer steps than 3 - may need a call with the new settings like above
                }
                catch ( Exception ) { } // do not return immediately - consider IsFramerateUpdate...
            }

        }

        public override void SetExtFrameTriggerMode( bool enable ) {
            SetExtFrameTriggerMode( 0, enable);
        }
        /// <summary>
        /// Writes only when the on state changes and records the new state in the shared
        /// _extTrigEnabled flag; a camera without trigger mode is left untouched.
        /// </summary>
        public void SetExtFrameTriggerMode( int camIdx, bool enable ) {
            ManagedCamera cam = _cameraArray[camIdx];
            if ( !cam.GetTriggerModeInfo().present )
                return;

            TriggerMode tm = cam.GetTriggerMode();
            if ( tm.onOff != enable ) {
                tm.onOff = enable;
                tm.mode = 14;  // only triggermode available
                cam.SetTriggerMode( tm );
                StCamFeedUsb._extTrigEnabled = enable;
            }
        }

        /// <summary>
        /// Returns null if discovery or InitCamera has not filled the slot.
        /// </summary>
        public CameraInfo GetCameraInfo( int camIdx ) {
            return _cameraInfo[camIdx];
        }

        /// <summary>
        /// Requests a stop and waits up to 10 x 100 ms for the grab thread; capture, trigger
        /// settings and connections are left as they are.
        /// </summary>
        public void ShutDown() {
            if ( _grabThread != null ) {
                if ( _grabThreadCtl.Active )
                    _grabThreadCtl.CancelRequested = true;
            }

            for ( int i = 0; _grabThread != null && _grabThreadCtl.Active && i < 10; i++ )  // wait up to 1s for thread to stop
                Thread.Sleep( 100 );
        }

        /// <summary>
        /// Example: cycleSeconds 3, cycleCount 2000 and cycleOffset 1536 give 3 + (2000 + 0.5) /
        /// 8000 = 3.2500625 s.
        /// </summary>
        public static double TimeStamptoDouble( TimeStamp timeStamp ) {
            // section 4.5.2 'multiplying by 8000' equals multiplying by 1000/125 -- 125 = the modulus used in the seconds ticks isochronous data packets from the vendor doc
            return timeStamp.cycleSeconds + (timeStamp.cycleCount + timeStamp.cycleOffset / 3072.0) / 8000.0; // time is in seconds
        }

        /// <summary>
        /// A plain difference of the two converted values, with no adjustment for the 128 s
        /// rollover.
        /// </summary>
        public static double TimeStampDelta( TimeStamp current, TimeStamp reference ) {
            return TimeStamptoDouble( current ) - TimeStamptoDouble( reference );
        }
        #endregion

        #region Push Frame Support ////////////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Creates the static timer once, then subscribes this instance's handler to its Elapsed
        /// event.
        /// </summary>
        private void InitTimer() {
            if ( _pushFrameTimer == null )
                _pushFrameTimer = new System.Timers.Timer( 100 );  // default 100 ms (10fps)
            _pushFrameTimer.Elapsed += new System.Timers.ElapsedEventHandler( _pushFrameTimer_Elapsed );
            _pushFrameTimer.AutoReset = true; // repeat capture - more responsive than releasing and raising the event
        }

        /// <summary>
        /// Enabling starts periodic software triggers at the timer interval; at the default 100 ms
        /// that is about 10 triggered frame sets per second.
        /// </summary>
        public bool PushFrames {
            get { return _pushFrameTimer.Enabled; }
            set { _pushFrameTimer.Enabled = value; }
        }

        /// <summary>
        /// Runs on a thread-pool thread from the timer and does nothing until cameras have been
        /// discovered.
        /// </summary>
        private void _pushFrameTimer_Elapsed( object source, System.Timers.ElapsedEventArgs e ) {
            if ( _camerasFound > 0 )  // a camera has been connected
                CaptureSingleImage();
        }
        #endregion
    }
}
