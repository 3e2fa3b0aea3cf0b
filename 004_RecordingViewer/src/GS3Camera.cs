/*
 * Drives up to two cameras through the FlyCapture2 managed API: it discovers and connects them,
 * sets buffering, pixel format, region, frame rate, gain, shutter and software triggering, then
 * starts streaming and a BackgroundWorker grab loop. The grab loop pulls one buffer per camera per
 * pass. While SetAcqState marks acquisition Active, camera 0's frames go into a circular buffer,
 * which SaveFrameBufferToFile later writes to an image file with timestamps rebuilt from the
 * camera clock. A pending single capture instead sends the next frame set to the delegate from
 * SetDelegates through the worker's progress event. Setters that change Format7 geometry or format
 * stop streaming around the change, then refresh the cached per-camera properties.
 */
using FlyCapture2Managed;
using ImageAccess;
using QUAVIREX_PointGrey_Acquisition;
using LorraRex;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using Application = System.Windows.Forms.Application;

namespace RecordingViewer
{
    /// <summary>
    /// Its state is shared between the caller's thread, which runs configuration, setters and
    /// saving, and the grab worker's thread, which reads the camera arrays and fills the circular
    /// buffer.
    /// </summary>
    public class GS3Camera
    {

        #region Variables

        //Required FlyCapture2Managed variables
        private BackgroundWorker m_grabThread;
        /// <summary>
        /// Created on first discovery and reused by later DiscoverCameras calls; it maps a bus
        /// index to the camera identifier used for connecting.
        /// </summary>
        private ManagedBusManager m_busMgr;
        /// <summary>
        /// Index 0 is the camera whose frames are buffered and whose settings the other camera
        /// copies; the array is reallocated on every discovery.
        /// </summary>
        private ManagedCamera[] _cameraArray;
        /// <summary>
        /// Bounds the per-camera loops in FlushFrames and GrabLoop, so it must match the length of
        /// _cameraArray and _rawImages, which it does after each ConfigureCameras.
        /// </summary>
        private uint _camerasFound;

        QUAVIREX_log _logger;


        /// <summary>
        /// Filled by UpdateCameraProperties; entry 0 must exist before InitCamera runs for any
        /// higher index, because those cameras copy their format, size, frame rate and gain from
        /// it.
        /// </summary>
        private PointGreyCameraProperties[] _cameraProps;
        /// <summary>
        /// Rebuilt from whichever camera UpdateCameraProperties saw last, then partly overwritten
        /// by SaveFrameBufferToFile and replaced by the header read back from the saved file.
        /// </summary>
        private RecordingProperties _recProps;

        private float _focalLength;
        private double _distance;

        private QUAVIREX.Common.enDistanceUnits _distanceUnits;
        private QUAVIREX.Common.enFrameOrientation _frameOrientation;

        //For circular buffer of preview images
        private int _bufferedFrames;

        //Flags to control images grabbing
        private bool m_grabImages;
        private bool _captureSingleImage;
        /// <summary>
        /// Volatile because SetAcqState sets it on the caller's thread while the grab worker reads
        /// and clears it, so the worker must see the write without caching it.
        /// </summary>
        private volatile bool _flushPending;

        /// <summary>
        /// Caps discovery so that every per-camera array holds at most two entries.
        /// </summary>
        private readonly uint MAX_CAMERAS = 2;
        /// <summary>
        /// Strobe channel that SetStereoMaster switches on to drive a second camera.
        /// </summary>
        private uint _strobeSource =2;
        private bool _isReady;
        /// <summary>
        /// Headroom on the circular buffer size, so it holds 20% more frames than rate × duration.
        /// </summary>
        private const double _frameBufferMultiplier = 1.2;
        /// <summary>
        /// Counts frames added to the circular buffer since acquisition last became Active; only
        /// the grab worker increments it.
        /// </summary>
        private uint _frameCount;

        private int _tachCount;

        /// <summary>
        /// Called from ImageAvailable with each completed single-capture frame set, so it must be
        /// set before a single capture is triggered.
        /// </summary>
        private ModalRevised.TriggeredCaptureDelegate _tcd;
        /// <summary>
        /// Only the Active state lets the grab loop store frames in the circular buffer.
        /// </summary>
        private ModalRevised.ModalAcqState _acqState;
        private ImageFileAccess _imageFileAccess_In;

        //Variables for camera property tracking and setting
        private bool _captureActive;
        private bool _cameraSyncActive;
        /// <summary>
        /// Filled per camera in InitCamera and read by UpdateCameraProperties for the recording
        /// header fields.
        /// </summary>
        private CameraInfo[] _cameraInfo;
        /// <summary>
        /// One reusable image per camera; the grab loop and FlushFrames release its buffer before
        /// each retrieval into it.
        /// </summary>
        private ManagedImage[] _rawImages;
        /// <summary>
        /// Geometry and pixel format captured per camera in InitCamera; Init returns entry 0 and
        /// SaveFrameBufferToFile takes the recorded frame size and offsets from it.
        /// </summary>
        private ModalRevised.CameraSettings[] _cameraSettings;

        /// <summary>
        /// Only UpdateFramerate reads it, and only when camera sync is active.
        /// </summary>
        private int _masterIdx;
        private int _slaveIdx;

        /// <summary>
        /// Written by the grab worker and read back newest-relative by SaveFrameBufferToFile; a new
        /// instance is made each time acquisition becomes Active.
        /// </summary>
        private CircBuffer<LightweightImage> _circFrameBuffer;
        #endregion

        #region Functions
        //Constructor with logging

        public GS3Camera(QUAVIREX_log logger)
        {
            _logger = logger;
        }

        public ModalRevised.CameraSettings GetCameraSetttings(int idx)
        {
            return _cameraSettings[idx];
        }

        public void SetAcqState(ModalRevised.ModalAcqState state)
        {

            //If we're starting acqusition then clear out any residual frames
            if (state == ModalRevised.ModalAcqState.Active)
            {
                // Capacity is _bufferedFrames × 1.2 truncated, e.g. 100 fps × 2 s = 200 frames
                // gives 240 slots; replacing the buffer discards every frame from an earlier run.
                _circFrameBuffer = new CircBuffer<LightweightImage>((int)(_bufferedFrames * _frameBufferMultiplier));
                // Stale frames queued in the driver are drained so the first frame added after
                // start belongs to this acquisition. While the grab worker runs, it drains them itself.
                if (m_grabThread != null && m_grabThread.IsBusy)
                    _flushPending = true;
                else
                    FlushFrames();
                // Restarts the count that GetFrameCount reports, so it covers only the frames of
                // this acquisition.
                _frameCount = 0;
            }


            _acqState = state;
        }

        public void SetDelegates(ModalRevised.TriggeredCaptureDelegate tcd)
        {
            _tcd = tcd;
        }

        public ModalRevised.eAspectRatio GetAspectRatio(int width, int height)
        {
            // Scans the enum's names and keeps the last one whose text contains the width's
            // digits, e.g. 1920 picks a name containing "1920". The name's position in the list is
            // cast to the enum value, and AR_1920x1080 is returned when no name matches.
            string[] aspectRatios = (string[])Enum.GetNames(typeof(ModalRevised.eAspectRatio));
            ModalRevised.eAspectRatio ar = ModalRevised.eAspectRatio.AR_1920x1080;

            for (int i = 0; i < aspectRatios.Length; i++)
            {
                if (aspectRatios[i].Contains(width.ToString()))
                    ar = (ModalRevised.eAspectRatio)i;
            }

            return ar;
        }

        //Method to initialize cameras and start capture
        //Returns camera settings in list form for Modal acquisition purposes
        public ModalRevised.CameraSettings Init(ModalRevised.ModalAcqSettings mas)
        {
            // Truncated product of rate and duration, e.g. 30 fps × 10.5 s = 315 frames;
            // SetAcqState later scales this by the buffer multiplier.
            int frameBuffer = (int)(mas.FrameRate * mas.Duration);
            _bufferedFrames = frameBuffer;

            // Success also sets _isReady, which the grab loop requires before it buffers any
            // frame; on failure the method returns null and leaves _isReady unchanged.
            if (ConfigureCameras())
            {
                _isReady = true;
                return GetCameraSetttings(0);
            }

            return null;
        }

        public void TriggerCapture()
        {
            CaptureSingleImage();
        }

        public void GetDataRecorded()
        {

        }

        double TsToDouble(TimeStamp timeStamp)
        {
            // Converts the camera cycle timer to seconds: whole seconds plus cycles of 1/8000 s
            // plus offsets of 1/3072 cycle, e.g. seconds 5, count 4000, offset 1536 gives 5 +
            // 4000.5/8000 = 5.5000625.
            return timeStamp.cycleSeconds + (timeStamp.cycleCount + timeStamp.cycleOffset/3072.0) / 8000.0;
        }

        //Save preview video
        public void SaveFrameBufferToFile(string filename, uint startFrom, uint numFrames, double _frameRate, int format)
        {
            // The +1 matches ReadBeforeHead's counting; with startFrom = numFrames − 1 the loop
            // reads positions numFrames down to 1, so frames are written oldest first.
            uint frame = startFrom + 1; //circular buffer is 0 based

            //Make sure path exists - if not then create it so save operation does not fail
            string path = Path.GetDirectoryName(filename);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            //Make sure file does not exist - if it does then delete it so save doesn't fail
            if (File.Exists(filename))
                File.Delete(filename);

            // A fresh file accessor per save; it stays in the field afterwards but is closed at
            // the end of this method.
            _imageFileAccess_In = new ImageFileAccess();

            //Fill in the recording propertyies
            _recProps.ImageFormat = (format == 0 ? QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_MONO8 : QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_COLOR);
            // These overrides fit the header to this save: the caller's frame rate, Fmax at half
            // the rate, and the geometry recorded for camera 0 in InitCamera rather than the
            // camera's live state. The rest of _recProps comes from the last
            // UpdateCameraProperties call.
            _recProps.ActualFramerate = _frameRate;
            _recProps.Framerate = _frameRate;
            _recProps.Fmax = _frameRate / 2;
            _recProps.Height = (ushort)_cameraSettings[0].Height;
            _recProps.Width = (ushort)_cameraSettings[0].Width;
            _recProps.Left = (ushort)_cameraSettings[0].OffsetX;
            _recProps.Top = (ushort)_cameraSettings[0].OffsetY;

            // The directory creation and file deletion above let this call start on a new, empty
            // file.
            _imageFileAccess_In.InitializeImageFile(filename, _recProps, false);

            // timestamp_n and timestamp_0 are set from the first frame read, which pairs the wall
            // clock at save time with that frame's camera time.
            DateTime timestamp_n = DateTime.Now;
            double timestamp_0 = 0.0;
            bool first = true;
            for (uint i = 0; i < numFrames; i++)
            {
                //Handle numFrames > count of frames in circBuffer - circBuffer read operation returns the exact number of frames requested or null if requested is not available
                if (frame > _circFrameBuffer.Count())
                {
                    // Clamping both values shortens the save to what the buffer holds. For
                    // example, with 150 frames buffered and a request of startFrom 199, numFrames
                    // 200, frame becomes 150 and only 150 frames are written. Frame then only
                    // decreases, so the clamp can only act on the first pass.
                    frame = (uint)_circFrameBuffer.Count();
                    numFrames = frame;
                }

                // Reads the frame lying `frame` positions behind the newest entry; frame is
                // decremented after each image, so the walk moves towards the newest frame.
                LightweightImage image = _circFrameBuffer.ReadBeforeHead((int)frame);

                // ReadBeforeHead returns null when the requested position is not available, so a
                // buffer that holds too few frames aborts the save with this exception after the
                // file is already initialised.
                if (image == null)
                    throw new Exception("The number of frames is not sufficient, please make sure the camera frame rate is being achieved");

                DateTime timestamp;
                if ( first )
                {
                    // The first saved frame is stamped with the current wall-clock time, and every
                    // later frame is placed relative to it.
                    timestamp_n = DateTime.Now;
                    timestamp_0 = TsToDouble(image._timeStamp);
                    timestamp = timestamp_n;
                    first = false;
                }
                else
                {
                    // Timestamp precision in 125 microsec units.
                    // Need to handle case where counter wraps.
                    double dt = TsToDouble(image._timeStamp) - timestamp_0;
                    // The seconds field is treated as wrapping at 128 s. For example, a first
                    // frame at 127.9 s and a later frame at 0.1 s give dt = −127.8, corrected to
                    // 0.2 s.
                    if (dt < 0.0)
                    {
                        dt += 128.0;
                    }
                    // DateTime ticks are 100 ns, so dt seconds × 1e7 gives the offset; 0.2 s adds
                    // 2,000,000 ticks to the first frame's wall-clock time.
                    timestamp = new DateTime(timestamp_n.Ticks + (long)(dt *1.0e7));
                }
                // The loop counter i is the frame's index in the file, so indices run
                // 0..numFrames−1 in save order.
                QUAVIREX_Image quavirex_image = new QUAVIREX_Image(image._bytes, i, timestamp);
                _imageFileAccess_In.AddImage(quavirex_image, false);
                frame--;

            }
            // numFrames may have been lowered by the clamp above, so the header records the count
            // actually written.
            _imageFileAccess_In.UpdateAndCloseImageFile(numFrames);

            //Open the file and grab a frame and save it.
            _imageFileAccess_In.OpenImageFile(filename, out _recProps);
            // Reopens the finished file and reads its first frame; the header read back replaces
            // _recProps.
            _imageFileAccess_In.ReadImage(0, _recProps, out DateTime file_timestamp, out ushort[] imageData, true, out byte[] bytes, false, false);

            var whatFormat = _recProps.ImageFormat;

            _imageFileAccess_In.CloseImageFile();

            //Release the buffer so we can save some memory
            _circFrameBuffer.Release();
        }

        //Detect cameras on the bus - max number is capped at two
        public uint DiscoverCameras()
        {

            // The bus manager is kept between calls, so reconfiguration reuses it instead of
            // creating a new one each time.
            if (m_busMgr == null)
                m_busMgr = new ManagedBusManager();
            uint numCameras = m_busMgr.GetNumOfCameras();

            // Extra cameras beyond the cap are ignored; they are the ones with the highest bus
            // indices, since connection goes by index from 0.
            if (numCameras > MAX_CAMERAS)
                numCameras = MAX_CAMERAS;

            // All parallel per-camera arrays are reallocated to the new count, so settings and
            // properties from an earlier configuration are dropped. With zero cameras they are all
            // empty.
            _cameraArray = new ManagedCamera[numCameras];

            _cameraInfo = new CameraInfo[numCameras];
            _cameraProps = new PointGreyCameraProperties[numCameras];
            _rawImages = new ManagedImage[numCameras];
            _cameraSettings = new ModalRevised.CameraSettings[numCameras];

            // The reusable images exist before the grab loop or FlushFrames retrieve into them.
            for( int i = 0; i < numCameras; i++)
                _rawImages[i] = new ManagedImage();

            // Connects each camera by its bus index, so array position i is bus camera i.
            for (uint i = 0; i < numCameras; i++)
            {
                _cameraArray[i] = new ManagedCamera();

                ManagedMELREMEXGuid guid = m_busMgr.GetCameraFromIndex(i);

                _cameraArray[i].Connect(guid);
            }

            return numCameras;
        }

        /// <summary>
        /// Same discovery and connection as DiscoverCameras, except that it always creates a new
        /// bus manager and reallocates only the camera array, leaving the info, property, image and
        /// settings arrays as they were.
        /// </summary>
        private uint DiscoverCamerasOld()
        {
            uint numCameras = 0;
            m_busMgr = new ManagedBusManager();

            numCameras = m_busMgr.GetNumOfCameras();

            if (numCameras > MAX_CAMERAS)
                numCameras = MAX_CAMERAS;

            _cameraArray = new ManagedCamera[numCameras];

            for (uint i = 0; i < numCameras; i++)
            {
                _cameraArray[i] = new ManagedCamera();

                ManagedMELREMEXGuid guid = m_busMgr.GetCameraFromIndex(i);

                _cameraArray[i].Connect(guid);
            }

            return numCameras;
        }


        //  Function to read the current frame rate and shutter of a camera
        private bool GetCurrentCameraProperties(ManagedCamera _camera,PointGreyCameraProperties props)
        {

            // Copies the current absolute frame rate and shutter into props and returns false on
            // any exception; a failure after the frame-rate read leaves props partly updated.
            try
            {
                
                CameraPropertyInfo _frameRateInfo = _camera.GetPropertyInfo(PropertyType.FrameRate);
                CameraPropertyInfo _shutterInfo = _camera.GetPropertyInfo(PropertyType.Shutter);

                TriggerModeInfo _triggerModeInfo = _camera.GetTriggerModeInfo();
                TriggerMode _triggerMode = _camera.GetTriggerMode();

                CameraProperty _triggerModeProp = _camera.GetProperty(PropertyType.TriggerMode);
                CameraProperty _frameRate = _camera.GetProperty(PropertyType.FrameRate);
                props.FramerateSet = _frameRate.absValue;

                CameraProperty _shutter = _camera.GetProperty(PropertyType.Shutter);
                props.Shutter = _shutter.absValue;


            }
            catch (FC2Exception ex)
            {
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
            return true;

        }


        private void StartCapture()
        {
            // A camera that fails to start is skipped, and its error is discarded. _captureActive
            // is still set to true afterwards, whatever the outcome for each camera.
            for (int i = 0; i < _cameraArray.Count(); i++)
            {
                try
                {
                    _cameraArray[i].StartCapture();
                }
                catch (FC2Exception ex)
                {
                    ErrorType err = ex.Type;
                    ex.Dispose();
                }
            }

            // Setting the flag after the cameras start matters to GrabLoop: while it is true,
            // retrieval errors are no longer swallowed but end the loop.
            _captureActive = true;
        }


        public void UpdateCameraProperties(int camIdx)
        {
            
            // Requires _cameraInfo[camIdx] to be filled, which InitCamera does first. The method
            // reads live frame rate, shutter, gain and Format7 configuration, then rebuilds both
            // the cached properties for this camera and the shared _recProps.
            CameraProperty _frameRate = _cameraArray[camIdx].GetProperty(PropertyType.FrameRate);
            CameraPropertyInfo _frameRateInfo = _cameraArray[camIdx].GetPropertyInfo(PropertyType.FrameRate);

            CameraProperty _shutter = _cameraArray[camIdx].GetProperty(PropertyType.Shutter);
            CameraPropertyInfo _shutterInfo = _cameraArray[camIdx].GetPropertyInfo(PropertyType.Shutter);

            CameraProperty _gain = _cameraArray[camIdx].GetProperty(PropertyType.Gain);
            CameraPropertyInfo _gainInfo = _cameraArray[camIdx].GetPropertyInfo(PropertyType.Gain);

            Format7ImageSettings _format7s = new Format7ImageSettings();
            uint _minPacketSize = 0;
            float _percentSpeed = 0;

            // The live Format7 configuration supplies the current size, offsets and pixel format;
            // GetFormat7Info below supplies the maximum size and step sizes.
            _cameraArray[camIdx].GetFormat7Configuration(_format7s, ref _minPacketSize, ref _percentSpeed);

            // Only RAW8 maps to mono; any other pixel format, such as the 422YUV8 set for colour,
            // is recorded as colour.
            QUAVIREX.Common.enImageFormat pixelFormat = _format7s.pixelFormat == PixelFormat.PIXEL_FORMAT_RAW8 ? QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_MONO8 : QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_COLOR;

            bool supportsFormat7 = false;
            Format7Info format7_info = _cameraArray[camIdx].GetFormat7Info(Mode.MODE_7, ref supportsFormat7);

            // The -1 and false arguments give a property set with no tach and no trigger, as the
            // inline notes mark.
            _cameraProps[camIdx] = new PointGreyCameraProperties(
                            camIdx,
                            -1, //No tach
                            _frameRate.absValue,
                            _frameRateInfo,
                            _shutter.absValue,
                            _shutterInfo,
                            _gain.absValue,
                            _gainInfo,
                            (ushort)_format7s.width,
                            (ushort)_format7s.height,
                            (ushort)_format7s.offsetX,
                            (ushort)_format7s.offsetY,
                            (ushort)format7_info.maxWidth,
                            (ushort)format7_info.maxHeight,
                            (ushort)format7_info.imageHStepSize,
                            (ushort)format7_info.imageVStepSize,
                            (ushort)format7_info.offsetHStepSize,
                            (ushort)format7_info.offsetVStepSize,
                            pixelFormat,
                            false, //No trigger
                            0);



            // The header always starts as MONO8 here, whatever the camera's format;
            // SaveFrameBufferToFile sets the real format from its own argument before writing.
            _recProps = new RecordingProperties(
                _cameraProps[camIdx].Width,
                    _cameraProps[camIdx].Height,
                    _cameraProps[camIdx].Left,
                    _cameraProps[camIdx].Top,
                    _cameraProps[camIdx].Framerate,
                    _cameraProps[camIdx].FMax,
                    _cameraProps[camIdx].Gain,
                    _cameraProps[camIdx].Shutter,
                    _cameraProps[camIdx].ShutterPercentage,
                    QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_MONO8,
                    _cameraInfo[camIdx].driverName,
                    _cameraInfo[camIdx].firmwareBuildTime,
                    _cameraInfo[camIdx].firmwareVersion,
                    _cameraInfo[camIdx].iidcVersion,
                    _cameraInfo[camIdx].modelName,
                    _cameraInfo[camIdx].sensorInfo,
                    _cameraInfo[camIdx].sensorResolution,
                    _cameraInfo[camIdx].serialNumber.ToString(),
                    _focalLength,
                    this._distance,
                    this._distanceUnits,
                    0, //Strobe delay
                    QUAVIREX.Common.enLightingType.ENUM_LIGHTING_BF,
                    QUAVIREX.Common.enAcquisitionMode.ENUM_ACQMODE_PHANTOM,
                    QUAVIREX.Common.enAcquisitionType.ENUM_ACQTYPE_TRIGGER,
                    string.Empty,
                    60.0,
                    0, //No hot pixels
                    this._frameOrientation,
                    QUAVIREX.Common.enFrameOrientation.ENUM_FRAME_ORIENTATION_NORMAL,
                    0,
                    QUAVIREX.Common.enAnalogGain.ENUM_AGAIN_NONE,
                    QUAVIREX.Common.enBinning.ENUM_BINNING_NONE,
                    QUAVIREX.Common.enAcquisitionDevice.ENUM_ACQDEV_CPP,
                    0f, //Default to circular aperture
                    0f, //not used for circular aperture
                    0f, //not used for circular aperture
                    0f, //not used for circular aperture
                    0f, //not used for circular aperture
                    QUAVIREX.Common.enTimeUnit.ENUM_TIMEUNIT_MICROSECOND,
                    0, //Don't log errors
                    0, //Don't remove pixel streaks
                    0f, //No rotation angle
                    0, //Default bad pixel threshold
                    0, //No burst count
                    null, //Not used
                    0, //No burst rate
                    null, //No ROIs
                    QUAVIREX.Common.enELensType.ENUM_ELENS_NONE,
                    0, //Don't use ROI-only histogram
                    0, //No ROI brightness threshold
                    0, //No ROI brightness threshold override
                    null); //No camera model


        }


        //Stop camera capture
        private void StopCapture()
        {
            // Clearing the flag before stopping lets GrabLoop swallow the retrieval error that a
            // blocked RetrieveBuffer may raise while streams shut down.
            _captureActive = false;
            for (int i = 0; i < _cameraArray.Count(); i++)
            {
                try
                {
                    _cameraArray[i].StopCapture();
                }
                catch (FC2Exception ex)
                {
                    ErrorType err = ex.Type;
                    ex.Dispose();
                }
            }
        }

        public void UpdateFrameSize(int width, int height, int left, int top)
        {
            //If the camera is streaming then turn it off
            bool resetCapture = _captureActive;

            // Capture is restarted at the end only if it was running on entry, so a stopped system
            // stays stopped.
            if (resetCapture)
                StopCapture();
                 

            for (int cam = 0; cam < _cameraArray.Length; cam++)
            {

                Format7ImageSettings _format7s = new Format7ImageSettings();
                uint _minPacketSize = 0;
                float _percentSpeed = 0;

                _cameraArray[cam].GetFormat7Configuration(_format7s, ref _minPacketSize, ref _percentSpeed);

                // Cameras already at the requested geometry are left alone and their cached
                // properties are not refreshed.
                if (_format7s.width != width ||
                    _format7s.height != height ||
                    _format7s.offsetX != left ||
                    _format7s.offsetY != top)
                {
                    _format7s.width = (uint)width;
                    _format7s.height = (uint)height;
                    _format7s.offsetX = (uint)left;
                    _format7s.offsetY = (uint)top;

                    //Check packet information
                    bool _valid = false;
                    Format7PacketInfo _packetInfo = new Format7PacketInfo();
                    try
                    {
                        // If validation throws, a message box is shown and _valid stays false, so
                        // the camera keeps its previous configuration. The properties are still
                        // refreshed below.
                        _packetInfo = _cameraArray[cam].ValidateFormat7Settings(_format7s, ref _valid);
                    }
                    catch (FC2Exception ex)
                    {
                        ex.Dispose();
                        System.Windows.Forms.MessageBox.Show("Error setting camera properties.  Packet information is invalid.");
                    }

                    //Validate the settings to make sure that they are valid
                    if (_valid == true)
                    {
                        //Set the format7 configuration to the camera
                        _cameraArray[cam].SetFormat7Configuration(_format7s, _packetInfo.recommendedBytesPerPacket);
                    }
                    // Refreshes the cache from the camera, so _cameraProps reflects what the
                    // camera accepted, not what was requested.
                    UpdateCameraProperties(cam);
                }

            }

            if (resetCapture)
                StartCapture();

        }

        public void UpdateShutter(double shutterMs)
        {
            for(int i = 0; i < _cameraArray.Length;i++)
            {
                //Adjust shutter through shutter property
                CameraProperty _shutter = _cameraArray[i].GetProperty(PropertyType.Shutter);
                // The value goes to every camera without checking range or refreshing
                // _cameraProps; CheckBrightnessLimits is the code that clamps shutter to the
                // cached maximum.
                _shutter.absValue = (float)shutterMs;
                _cameraArray[i].SetProperty(_shutter);
            }
        }

        public void UpdatePixelFormat(QUAVIREX.Common.enImageFormat fmt)
        {
            //Stop capture if we are currently recording - changing props requires us to stream off
            bool resetCapture = _captureActive;

            // Format7 mode and pixel format changes are made with streaming off and then restored
            // to its state on entry.
            if (resetCapture)
                StopCapture();


            // Mono maps to RAW8 in MODE_7, and anything else maps to 422YUV8 in MODE_0, the same
            // mapping InitCamera uses.
            PixelFormat pixelFormat = fmt == QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_MONO8 ? PixelFormat.PIXEL_FORMAT_RAW8 : PixelFormat.PIXEL_FORMAT_422YUV8;
            Mode mode = fmt == QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_MONO8 ? Mode.MODE_7 : Mode.MODE_0;

            for (int i = 0; i < _cameraArray.Length; i++)
            {

                Format7ImageSettings _format7s = new Format7ImageSettings();
                uint _minPacketSize = 0;
                float _percentSpeed = 0;

                //Get the current format 7 settings
                _cameraArray[i].GetFormat7Configuration(_format7s, ref _minPacketSize, ref _percentSpeed);

                // A camera already in the target format and mode is skipped, including the
                // property refresh.
                if (_format7s.pixelFormat != pixelFormat || _format7s.mode != mode)
                {
                    _format7s.pixelFormat = pixelFormat;
                    _format7s.mode = mode;

                    //Check packet information
                    bool _valid = false;
                    Format7PacketInfo _packetInfo = new Format7PacketInfo();
                    try
                    {
                        _packetInfo = _cameraArray[i].ValidateFormat7Settings(_format7s, ref _valid);
                    }
                    catch (FC2Exception ex)
                    {
                        ex.Dispose();
                        System.Windows.Forms.MessageBox.Show("Error setting camera properties.  Packet information is invalid.");
                    }

                    //Validate the settings to make sure that they are valid
                    if (_valid == true)
                    {

                        //Set the format7 configuration to the camera
                        try
                        {
                            _cameraArray[i].SetFormat7Configuration(_format7s, _packetInfo.recommendedBytesPerPacket);
                        }
                        catch (FC2Exception ex)
                        {
                            ex.Dispose();
                            System.Windows.Forms.MessageBox.Show("Error setting camera properties.  Packet information is invalid.");
                        }
                    }
                    // Runs whether or not the new configuration was applied, so the cache shows
                    // the format the camera actually ended up with.
                    UpdateCameraProperties(i);
                }

            }

            if (resetCapture)
                StartCapture();

        }



        void CheckBrightnessLimits()
        {

            // Starts at float.MaxValue so the first camera's maximum always becomes the limit.
            float shutterLimit = float.MaxValue;

            for (int i = 0; i < _cameraArray.Length; i++)
            {
                UpdateCameraProperties(i);
                // Refreshing first makes ShutterMax reflect each camera's current mode and frame
                // rate before the smallest is taken.
                if (_cameraProps[i].ShutterMax < shutterLimit)
                    shutterLimit = _cameraProps[i].ShutterMax;
            }

            for (int i = 0; i < _cameraArray.Length; i++)
            {
                CameraProperty _exposure = _cameraArray[i].GetProperty(PropertyType.Shutter);

                // For example, with maxima of 30 and 25 the limit is 25; a camera at 28 is set to
                // 25 and refreshed, and one at 20 is untouched.
                if (_exposure.absValue > shutterLimit)
                {
                    _exposure.absValue = shutterLimit;
                    _cameraArray[i].SetProperty(_exposure);
                    UpdateCameraProperties(i);
                }
            }
        }

        public void UpdateFramerate(float rate, float duration)
        {
            float rateAsked = rate;
            float rateGotten = -1;

            // Sets the size used by the next SetAcqState(Active), truncating, e.g. 59.94 fps × 10
            // s = 599 frames; an existing circular buffer keeps its size.
            _bufferedFrames = (int)(duration * rate);


            // With sync active only the master camera's rate is written, on the basis that the
            // other camera follows it.
            if (_cameraSyncActive)
            {
                rateGotten = -1;

                CameraProperty _frameRate = _cameraArray[_masterIdx].GetProperty(PropertyType.FrameRate);

                //Turn on/Enable absolute(eg milli-seconds) values
                if (_frameRate.absValue != rate)
                {
                    // The camera may round or limit the value, so the rate is read back and both
                    // the requested and obtained rates are stored after the refresh.
                    _frameRate.absValue = rate;
                    _cameraArray[_masterIdx].SetProperty(_frameRate);

                    _frameRate = _cameraArray[_masterIdx].GetProperty(PropertyType.FrameRate);
                    rateGotten = _frameRate.absValue;

                    UpdateCameraProperties(_masterIdx);

                    _cameraProps[_masterIdx].FramerateRequested = rateAsked;
                    _cameraProps[_masterIdx].FramerateSet = rateGotten;
                }
            }
            else
            {
                // Without sync each camera is set on its own, and only where its current rate
                // differs from the request.
                for (int i = 0; i < _cameraArray.Length; i++)
                {
                    rateGotten = -1;

                    CameraProperty _frameRate = _cameraArray[i].GetProperty(PropertyType.FrameRate);

                    //Turn on/Enable absolute(eg milli-seconds) values
                    if (_frameRate.absValue != rate)
                    {
                        _frameRate.absValue = rate;
                        _cameraArray[i].SetProperty(_frameRate);

                        _frameRate = _cameraArray[i].GetProperty(PropertyType.FrameRate);
                        rateGotten = _frameRate.absValue;

                        UpdateCameraProperties(i);

                        _cameraProps[i].FramerateRequested = rateAsked;
                        _cameraProps[i].FramerateSet = rateGotten;
                    }
                }
            }

        }

        private void InitializeGrabLoop()
        {

            // The worker and its handlers are created only once, so repeated configuration cannot
            // attach the handlers twice.
            if (m_grabThread == null)
            {
                m_grabThread = new BackgroundWorker();
                m_grabThread.ProgressChanged += new ProgressChangedEventHandler(ImageAvailable);
                m_grabThread.DoWork += new DoWorkEventHandler(GrabLoop);

                m_grabThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_grabThread_RunWorkerCompleted);
                m_grabThread.WorkerSupportsCancellation = true;
                m_grabThread.WorkerReportsProgress = true;
            }

            StartGrabLoop();

        }

        private void StartGrabLoop()
        {

            // A worker that is already running keeps its loop, so only one grab loop exists at a
            // time.
            if (!m_grabThread.IsBusy)
                m_grabThread.RunWorkerAsync();

        }

        //Flush any frames so we start with nice and clean buffer
        private void FlushFrames()
        {
            for (int i = 0; i < _camerasFound; i++)
            {

                // A 1 ms grab timeout makes RetrieveBuffer return quickly once the driver queue is
                // empty, so the drain loop below ends.
                FC2Config _config = _cameraArray[i].GetConfiguration();

                _config.grabTimeout = 1;
                _cameraArray[i].SetConfiguration(_config);
            }

            bool frameReady = false;
            int frame = 0;
            // Drains queued frames until any camera returns an empty image or any retrieval
            // throws. The frame count is not used to stop the loop.
            while (frameReady == false)
            {
                for (int i = 0; i < _camerasFound; i++)
                {

                    _rawImages[i].ReleaseBuffer();

                    try
                    {
                        _cameraArray[i].RetrieveBuffer(_rawImages[i]);

                        // An empty buffer marks the queue as drained; the remaining cameras in
                        // this pass are still read before the while condition ends the loop.
                        if (_rawImages[i].receivedDataSize == 0)
                        {
                            frameReady = true;
                        }
                        else frame++;
                    }
                    catch (Exception ex)
                    {
                        // A timeout or other retrieval error also counts as drained and skips the
                        // rest of the cameras.
                        frameReady = true;
                        break;
                    }
                }
            }

            for (uint i = 0; i < _camerasFound; i++)
            {

                FC2Config _config = _cameraArray[i].GetConfiguration();

                // Restores the blocking timeout that InitCamera sets, so GrabLoop's RetrieveBuffer
                // waits for each frame again.
                _config.grabTimeout = -1;
                _cameraArray[i].SetConfiguration(_config);
            }
        }


        //Grab frames from camera
        private unsafe void GrabLoop(object sender, DoWorkEventArgs e)
        {
            Stopwatch sw = Stopwatch.StartNew();
            TimeSpan last = sw.Elapsed;
            BackgroundWorker worker = sender as BackgroundWorker;

            while (true)
            {
                // Cancellation is checked only between passes, so a RetrieveBuffer that is blocked
                // must return before the loop can end.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }



                if (m_grabImages)
                {
                    // The flush runs on this thread so that draining does not run at the same time
                    // as this loop's own RetrieveBuffer calls; continue then restarts the pass
                    // with empty queues.
                    if (_flushPending)
                    {
                        _flushPending = false;
                        FlushFrames();
                        continue;
                    }
                    try
                    {
                        //Release buffers
                        for (uint i = 0; i < _camerasFound; i++)
                            _rawImages[i].ReleaseBuffer();

                        // Check to see if frames are available
                        try
                        {
                            // Retrieval goes camera by camera and blocks on each. When
                            // _captureActive is false, an error here is swallowed and the pass
                            // continues with whatever the images hold.
                            for (uint i = 0; i < _cameraArray.Count(); i++)
                                _cameraArray[i].RetrieveBuffer(_rawImages[i]);
                            last = sw.Elapsed;

                        }
                        catch (Exception) when (!_captureActive) { }
                    }
                    catch (FC2Exception ex)
                    {
                        // A driver error while capture is active ends the loop; an invalid bus
                        // manager also requests cancellation of the worker.
                        ErrorType err = ex.Type;

                        if (err == ErrorType.INVALID_BUS_MANAGER && m_grabImages)
                        {
                            worker.CancelAsync();
                            ex.Dispose();
                        }
                        ex.Dispose();
                        break;
                    }
                    catch (Exception ex)
                    {
                        break;
                    }


                    // Sized to the camera count and filled by index, so a single-capture report
                    // holds one image per camera, master first.
                    var imageArray = new LightweightImage[_camerasFound];
                    // The lock on this instance serialises each pass's conversion and buffering
                    // with any other code that takes the same lock.
                    lock (this)
                    {
                        try
                        {

                            for (uint i = 0; i < _camerasFound; i++)
                            {
                                //Convert the acquired image data to a byte array and send it to the designated camera's processing queue
                                byte[] bytes = new byte[_rawImages[i].receivedDataSize];

                                // An empty image is reported with null state, which makes
                                // ImageAvailable fire the software trigger again, and any pending
                                // single capture is dropped.
                                if (bytes.Length == 0)
                                {
                                    worker.ReportProgress(0, null);
                                    _captureSingleImage = false;

                                }
                                else
                                {
                                    // The image data is copied into managed memory, so the
                                    // LightweightImage stays valid after the camera buffer is
                                    // released on the next pass.
                                    Marshal.Copy((IntPtr)_rawImages[i].data, bytes, 0, (int)_rawImages[i].receivedDataSize);

                                    imageArray[i] = new LightweightImage(bytes, _rawImages[i].timeStamp);

                                    if (_captureSingleImage)
                                    {
                                        // The report waits until the last camera's image is copied
                                        // into the array, so the delegate receives a complete set.
                                        if (i + 1 == _camerasFound)
                                        {
                                            //Report once the last camera in the array has delivered its image
                                            //index 0 is the master
                                            //and the last array index is the slave
                                            worker.ReportProgress(0, imageArray);

                                            _captureSingleImage = false;
                                        }
                                    }
                                    else
                                        if (_isReady && _acqState == ModalRevised.ModalAcqState.Active && _circFrameBuffer is not null && i == 0)
                                    {
                                        // Only camera 0's frames are buffered, and only after Init
                                        // succeeded, while acquisition is Active and after
                                        // SetAcqState has created the buffer.
                                        TimeSpan diff = sw.Elapsed;
                                        _frameCount++;
                                        _circFrameBuffer.Add(imageArray[0]);
                                        last = sw.Elapsed;
                                    }


                                }
                            }

                        }
                        catch (Exception ex)
                        {

                            // A failure during conversion abandons the rest of this pass, and the
                            // loop retrieves fresh buffers.
                            continue;
                        }
                    }

                }
                else
                {
                    // Idles while grabbing is off instead of spinning.
                    Thread.Sleep(10);
                }
            }
        }

        private void CaptureSingleImage()
        {
            // The flag is set before the triggers fire, so the grab loop treats the frames they
            // produce as a single capture and not as buffered frames.
            if (_cameraArray != null && _cameraArray[0] != null)
            {
                //Tell the grab loop that we are capturing an image
                _captureSingleImage = true;

                //Signal all cameras to get an image
                for (uint i = 0; i < _cameraArray.Count(); i++)
                    _cameraArray[i].FireSoftwareTrigger(false);


            }

        }

        private void ImageAvailable(object sender, ProgressChangedEventArgs e)
        {
            // Null state means an empty image arrived, so capture is retried by triggering again.
            if (e.UserState is null)
            {
                CaptureSingleImage();
                return;
            }

            // This handler runs through BackgroundWorker's ProgressChanged, which posts to the
            // synchronization context captured when RunWorkerAsync was called.
            LightweightImage[] imageArray = e.UserState as LightweightImage[];

            int numCameras = imageArray.Length;

            //Invoke delegate with the captured images
            _tcd(imageArray);

        }

        //Turn off strobe and make sure camera is not configured to use it
        private void ResetStrobeAndTriggering(int camIdx)
        {
            // A disconnected camera is left untouched.
            ManagedCamera _camera = _cameraArray[camIdx];

            if (!_camera.IsConnected())
                return;

            //Turn off all strobe channels to start
            for (uint i = 0; i < 4; i++)
            {
                // Strobe channels 0 to 3 are switched off only where the camera reports them as
                // present.
                if (_camera.GetStrobeInfo(i).present)
                {
                    StrobeControl _strobe = _camera.GetStrobe(i);
                    _strobe.onOff = false;
                    _camera.SetStrobe(_strobe);
                }
            }

            TriggerModeInfo _triggerModeInfo = _camera.GetTriggerModeInfo();
            TriggerMode _triggerMode = _camera.GetTriggerMode();

            if (_triggerModeInfo.present)
            {

                // Trigger mode is switched on through the property, then configured through
                // SetTriggerMode below, so frames are produced when CaptureSingleImage fires the
                // software trigger.
                CameraProperty _triggerModeProp = _camera.GetProperty(PropertyType.TriggerMode);
                _triggerModeProp.onOff = true;
                _camera.SetProperty(_triggerModeProp);

                _triggerModeProp.onOff = true;
                _camera.SetProperty(_triggerModeProp);

                // The trigger mode is read again after the property write, so only the fields set
                // here change and the rest keep their current values.
                _triggerMode = _camera.GetTriggerMode();
                _triggerMode.onOff = true;
                _triggerMode.polarity = 1;
                _triggerMode.source = 3;//Software
                _triggerMode.mode = 14;
                _camera.SetTriggerMode(_triggerMode);
            }
        }

        //Make camera aware that it is master
        // - Use the strobe signal to trigger slave camera
        private bool SetStereoMaster(int camIdx)
        {

            ManagedCamera _camera = _cameraArray[camIdx];

            // Returns false without changing anything when the camera has no strobe on that
            // channel.
            if (_camera.GetStrobeInfo(_strobeSource).present)
            {
                StrobeControl _strobe = _camera.GetStrobe(_strobeSource);
                _strobe.polarity = 1;
                _strobe.onOff = true;
                _camera.SetStrobe(_strobe);
                return true;
            }
            else
                return false;

        }


        //Set up camera(s) for capture based on connected cameras
        // 1) If camera array has been initialized then turn off all cameras and current capture
        // 2) Discover how many cameras are available
        // 3) Call InitCamera to initialize each camera and set basic properties
        // 4) Reject a two-camera setup
        // 5) Start capture and grab loop
        public bool ConfigureCameras(bool prompt = false)
        {
            // Before rediscovery, the old cameras are stopped, returned to trigger settings with
            // strobes off, and disconnected, so DiscoverCameras can connect them again.
            if (_cameraArray != null)
            {
                //Turn the capture off
                if (_captureActive)
                    StopCapture();

                for (int i = 0; i < _cameraArray.Length; i++)
                    ResetStrobeAndTriggering(i);

                //Disconnect cameras
                for (int i = 0; i < _cameraArray.Length; i++)
                {
                    if (_cameraArray[i].IsConnected())
                        _cameraArray[i].Disconnect();
                }
            }

            // Reallocates all per-camera arrays, so every index from here on refers to the new
            // discovery.
            _camerasFound = DiscoverCameras();
            if (_camerasFound < 1)
            {
                System.Windows.Forms.MessageBox.Show("No cameras detected.  Please connect desired camera(s) and press Configure");
                return false;
            }
            //Do mono-phantom / binocular stuff
            for (int camIdx = 0; camIdx < _camerasFound; camIdx++)//
                InitCamera(camIdx);

            // Both cameras have already been initialised at this point, but capture and the grab
            // loop are not started, and the method reports failure.
            if (_camerasFound == 2)
            {
                System.Windows.Forms.MessageBox.Show("Unable to synchronize cameras.  Please check connections and press Configure to try again");
                return false;
            }

            // Streaming starts before the grab loop, so the loop's first retrieval has an active
            // stream.
            StartCapture();

            //Start the Grabber
            m_grabImages = true;
            // m_grabImages is set first so the worker starts retrieving on its first pass instead
            // of sleeping.
            InitializeGrabLoop();


            return true;
        }


        //Configure each camera
        public void InitCamera(int camIdx)
        {

            // The index order matters: camera 0 must be initialised first, because cameras above 0
            // read their settings from _cameraProps[0].
            ManagedCamera _camera = _cameraArray[camIdx];

            _cameraInfo[camIdx] = _camera.GetCameraInfo();
            FC2Config config = _camera.GetConfiguration();

            // Buffered grab mode with 300 driver buffers queues frames instead of keeping only the
            // newest, and a timeout of -1 makes RetrieveBuffer wait for each frame.
            config.numBuffers = 300;
            config.grabMode = GrabMode.BUFFER_FRAMES;
            config.grabTimeout = -1;
            config.isochBusSpeed = BusSpeed.S_FASTEST;

            _camera.SetConfiguration(config);

            //Set embedded timestamp to on
            EmbeddedImageInfo _embedded = _camera.GetEmbeddedImageInfo();
            // The embedded timestamp is switched on only if the camera supports it and it is
            // currently off.
            if (_embedded.timestamp.available && !_embedded.timestamp.onOff)
            {
                _embedded.timestamp.onOff = true;
                _camera.SetEmbeddedImageInfo(_embedded);
            }

            //Set format 7 configuration to send monochromatic images to the camera
            Format7ImageSettings _format7s = new Format7ImageSettings();
            uint _minPacketSize = 0;
            float _percentSpeed = 0;

            //Get the current format 7 settings
            _camera.GetFormat7Configuration(_format7s, ref _minPacketSize, ref _percentSpeed);

            //Set the pixel format to monochrome 8-bit
            QUAVIREX.Common.enImageFormat imgFormat = QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_MONO8;

            // Camera 0 keeps whatever format it is in, with RAW8 counted as mono; other cameras
            // take camera 0's format.
            if (camIdx == 0)
            {
                //The default color format is raw8, treat it as mono
                imgFormat = _format7s.pixelFormat == PixelFormat.PIXEL_FORMAT_RAW8 ? QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_MONO8 : QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_COLOR;
            }
            else
            {
                //Set the format the same for both cameras
                imgFormat = _cameraProps[0].ImageFormat;
            }

            // Mono maps to RAW8 in MODE_7 and colour maps to 422YUV8 in MODE_0, the same mapping
            // UpdatePixelFormat uses.
            PixelFormat pixelFormat = imgFormat == QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_MONO8 ? PixelFormat.PIXEL_FORMAT_RAW8 : PixelFormat.PIXEL_FORMAT_422YUV8;
            Mode mode = imgFormat == QUAVIREX.Common.enImageFormat.ENUM_IMAGE_FORMAT_MONO8 ? Mode.MODE_7 : Mode.MODE_0;

            // The configuration is written only when format or mode differ; a validation failure
            // leaves the camera unchanged.
            if (_format7s.pixelFormat != pixelFormat || _format7s.mode != mode)
            {
                //default color format is raw8 not YUV as well
                _format7s.pixelFormat = pixelFormat;
                _format7s.mode = mode;

                //Check packet information
                bool _valid = false;
                Format7PacketInfo _packetInfo = new Format7PacketInfo();
                try
                {
                    _packetInfo = _camera.ValidateFormat7Settings(_format7s, ref _valid);
                }
                catch (FC2Exception ex)
                {
                    ex.Dispose();
                    System.Windows.Forms.MessageBox.Show("Error setting camera properties.  Packet information is invalid.");
                }

                //Validate the settings to make sure that they are valid
                if (_valid == true)
                {


                    _camera.SetFormat7Configuration(_format7s, _packetInfo.recommendedBytesPerPacket);

                }
            }
            // The settings come from the configuration as requested here, before the geometry sync
            // below.
            _cameraSettings[camIdx] = new ModalRevised.CameraSettings(_format7s.width, _format7s.height, _format7s.offsetX, _format7s.offsetY, (uint)_format7s.pixelFormat);

            //SYNC keep track of the resolution and aspect of this camera
            //Force second camera to match
            if (camIdx > 0)
            {
                // A second camera is set to camera 0's cached size and offsets, so both deliver
                // the same frame geometry when validation succeeds.
                _format7s.width = (uint)_cameraProps[0].Width;
                _format7s.height = (uint)_cameraProps[0].Height;
                _format7s.offsetX = (uint)_cameraProps[0].Left;
                _format7s.offsetY = (uint)_cameraProps[0].Top;

                //Check packet information
                bool _valid = false;
                Format7PacketInfo _packetInfo = new Format7PacketInfo();
                try
                {
                    _packetInfo = _camera.ValidateFormat7Settings(_format7s, ref _valid);
                }
                catch (FC2Exception ex)
                {
                    ex.Dispose();
                    System.Windows.Forms.MessageBox.Show("Error setting camera properties.  Packet information is invalid.");
                }

                //Validate the settings to make sure that they are valid
                if (_valid == true)
                {

                    //Set the format7 configuration to the camera
                    _camera.SetFormat7Configuration(_format7s, _packetInfo.recommendedBytesPerPacket);
                }


            }

            //Turn off auto exposure
            CameraProperty _autoExpose = _camera.GetProperty(PropertyType.AutoExposure);

            // Auto exposure is switched off so that the manual shutter settings below take effect.
            if (_autoExpose.onOff)
            {
                _autoExpose.onOff = false;
                _camera.SetProperty(_autoExpose);
            }

            //Configure framerate
            CameraProperty _frameRate = _camera.GetProperty(PropertyType.FrameRate);
            // The frame-rate property must be on and in manual mode before an absolute rate can be
            // set.
            if (!_frameRate.onOff)
            {
                _frameRate.onOff = true;
                _camera.SetProperty(_frameRate);
            }

            if (_frameRate.autoManualMode)
            {
                _frameRate.autoManualMode = false;
                _camera.SetProperty(_frameRate);
            }

            // Cameras above 0 copy camera 0's cached frame rate; camera 0 keeps its current rate.
            if (camIdx > 0)
            {
                _frameRate.absValue = _cameraProps[0].Framerate;
                _camera.SetProperty(_frameRate);
            }
            //Get current info
            CameraPropertyInfo _frameRateInfo = _camera.GetPropertyInfo(PropertyType.FrameRate);

            //Configure gain
            CameraProperty _gain = _camera.GetProperty(PropertyType.Gain);

            // Gain is switched to manual, and for cameras above 0 set to camera 0's cached gain.
            if (_gain.autoManualMode)
            {
                _gain.autoManualMode = false;
                _camera.SetProperty(_gain);
            }

            if (camIdx > 0)
            {
                _gain.absValue = _cameraProps[0].Gain;
                _camera.SetProperty(_gain);
            }
            //Get current info
            CameraPropertyInfo _gainInfo = _camera.GetPropertyInfo(PropertyType.Gain);

            //Configure shutter
            CameraProperty _shutter = _camera.GetProperty(PropertyType.Shutter);

            // Shutter is switched to manual but its value is kept; UpdateShutter or
            // CheckBrightnessLimits change it later.
            if (_shutter.autoManualMode == true)
            {
                _shutter.autoManualMode = false;
                _camera.SetProperty(_shutter);
            }
            //Get current info
            CameraPropertyInfo _shutterInfo = _camera.GetPropertyInfo(PropertyType.Shutter);


            // Strobes are switched off and software triggering is set up as the last camera change
            // before the property refresh.
            ResetStrobeAndTriggering(camIdx);


            // The refresh fills _cameraProps[camIdx], which the next camera's InitCamera relies on
            // when camIdx is 0.
            UpdateCameraProperties(camIdx);
        }

        public uint GetFrameCount()
        {
            // Counts buffered frames since the last SetAcqState(Active) and is read without a lock
            // while the worker may be incrementing it.
            return _frameCount;
        }
        private void m_grabThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {

            }


        }
        #endregion


    }
}
