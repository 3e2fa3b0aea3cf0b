using IxveTo;
using IxveTo.Sdk;
using FastecImaging;
using Google.Protobuf.WellKnownTypes;
using ImageAccess;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using LorraRex;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using static MelvaLia.FastecShim;
using static FastecImaging.Fastec;
using Timer = System.Timers.Timer;

namespace MelvaLia
{
    public sealed partial class FastecShim : ICameraProperties
    {
        private IntPtr _client_handle = IntPtr.Zero;
        private IntPtr _camera_handle = IntPtr.Zero;
        private ConcurrentDictionary<IntPtr, FastecCameraInfo> _availableCameras = new ConcurrentDictionary<IntPtr, FastecCameraInfo>();
        private ConcurrentDictionary<IntPtr, FastecRxBuffer> _download_buffers = new ConcurrentDictionary<IntPtr, FastecRxBuffer>();
        private ConcurrentQueue<FastecRxBuffer> _download_buffers_free = new ConcurrentQueue<FastecRxBuffer>();

        // Not using buffer per frame size based FastecRxBuffer instead buffers that are reused per _DOWNLOAD_FRAME
        private Dictionary<IntPtr, FastecRxBuffer> rx_live_buffers = new Dictionary<IntPtr, FastecRxBuffer>();
        private Queue<FastecRxBuffer> rx_live_free = new Queue<FastecRxBuffer>();

        private Dictionary<IntPtr, FastecRxBuffer> rx_playback_buffers = new Dictionary<IntPtr, FastecRxBuffer>();
        private Queue<FastecRxBuffer> rx_playback_free = new Queue<FastecRxBuffer>();

        private object _negotiationLock = new object();

        private const int NUM_RX_BUFFERS = 8;  // Number receive buffers to allocate
        private const int RX_JPEG_BUFFER_SIZE = 6 * 1024 * 1024;
        private bool _accumulateCaptureSettingChanges;
        private FastecImaging.Fastec.FI_CAPTURE_SETTINGS _acc_capture_settings;
        private uint _prevPFrmFrameNo = uint.MaxValue;
        private readonly bool _FCL_Test_AllowLUXSensor;
        private readonly string _FCL_Test_FindThisCamera;
        private DateTime _lastDownloadFrameDequeue = DateTime.MaxValue;
        private DateTime _downloadCancelledTime = DateTime.MaxValue;
        private int _downloadBufferBytes = -1;
        private readonly long _bPerMb = 1024 * 1024;
        private object _addDlBufLock = new object();
        private object _actValuesLock = new object();
        private uint _prevPBufFrameNo = uint.MaxValue;
        private readonly double DOWNLOAD_FRAME_TIMEOUT_WARN = 1.0;   // warn if no frame for these many seconds
        private readonly double DOWNLOAD_FRAME_TIMEOUT_RESET = 5.0;   // reset the download buffers if no frame for this long
        private DateTime _lastDownloadProgressUpdate = DateTime.MinValue;
        private DateTime _prevDownloadBufferTime = DateTime.MinValue;
        private DateTime _lastDownloadBufferReceived = DateTime.MaxValue;
        private DateTime _lastDownloadBufferDequeue = DateTime.MaxValue;
        private object _dlResetEOSLock = new object();
        private int _maxRcvdFrame = -1;
        private DateTime _latestLiveEnable = DateTime.MinValue;
        private readonly object _downloadStateLock = new object();  // state need to be thread safe

        //
        // locals
        //
        private QUAVIREX_log _logger;

        //
        // event queue
        //
        private ConcurrentQueue<FastecQueuedOperation> _operationQueue;
        private Thread _processQueuedOperationsThread;
        private ThreadControlBlock _processQueuedOperationsThreadCtl;

        //
        // Download Frame queue
        //
        private ConcurrentQueue<FastecDownloadBuffer> _downloadBufferQueue;
        private Thread _processDownloadBuffersThread;
        private ThreadControlBlock _processDownloadBuffersThreadCtl;
        private ConcurrentQueue<FastecDownloadFrame> _downloadFrameQueue;
        private Thread _processDownloadFramesThread;
        private ThreadControlBlock _processDownloadFramesThreadCtl;

        //
        // Download watchdog thread
        //
        private Thread _downloadWatchdogThread;
        private ThreadControlBlock _downloadWatchdogThreadCtl;

        // local property for connected camera
        private FastecCameraInfo _camera_info;

        // callback function for discovering/error/status conditions
        private FastecImaging.Fastec.FI_CBDelegate cb_func;
        private DiscoveredFastecCamera _discoveredFastecCameraCallBack;
        private bool _restartLive;
        private bool _reenableLive;

        // Create image and file reader objects
        private ImageFileAccess _imageFileAccess;

        //
        // Get a ready image watchdog thread
        //
        private Timer _watchdogTimer;

        /// <summary>
        /// Currently only one frame comes in live mode
        /// </summary>
        private bool _gotLiveFrame;

        //
        // Download globals
        //
        private uint _downloadTurboDelay;        // Delay inbetween download receive requests.
        private uint _downloadTurboDelayInit;    // Initial delay inbetween download receive requests.
        private uint _downloadTurboDelayMax;     // max turbo delay used with adaptive download
        private uint _downloadBuffersInit;       // how many buffers allocated initially. only releases if all
                                                 //   buffers are in use
        private int _downloadBuffersMax;         // Max buffers we also allocate if needed.
        private const int MIN_DL_BUFFERS = 200;  // minimum buffers down to to before releasing buffers
        private const int MAX_DL_BUFFERS = 2000; // largest amount of buffers allocated dynamically
        private const int MIN_DL_BUFFERS_RESERVE = 25;
        private const int MAX_DL_BUFFERS_RESERVE = 75;
        private const int TURBO_DELAY_MIN = 200;
        private const int TURBO_DELAY_INC = 100;
        private const int TURBO_DELAY_MAX = 2000;
        private const int PAUSE_COUNT = 20;
        private const int RESUME_COUNT = 50;
        private uint _reqPreTriggerFramesNonUser; // need to know these numbers
        private uint _reqPostTriggerFramesNonUser; //   so we know when we get back from pausing
        private bool _actValuesValid;
        private long _actFramesAvailable;
        private long _actFramesAvailableUser;      // addition available from pausing
        private long _actPreTriggerFrames;
        private long _actPreTriggerFramesUser;
        private long _actPreTriggerFramesNonUser;  // PreTrigger frames actually acquired
        private long _actPostTriggerFrames;
        private long _actPostTriggerFramesUser;
        private long _actPostTriggerFramesNonUser; // PoseTrigger frames actually acquired
        private bool _modalTrigger;                // is camera in modal trigger?
        private int _downloadDropRecoverTimeouts;
        private bool _dlResetEOS;
        private double _deltaBuffRcvd;
        private double _deltaBuffPull;
        private bool _buffEOS;
        private bool _procEOS;

        //
        // Download variables - 
        //   User may change these variables at any time,
        //   so when we are done with the download we copy these 
        //   values to a running set of variables
        //

        private ShimDownloadState _downloadState;
        private double _downloadFrameRate;
        private ushort _downloadFrameWidth;
        private ushort _downloadFrameHeight;
        private ushort _downloadBitsPerPixel;
        private enBinning _downloadBinning;
        public event QUAVIREX.Common.UI.DownloadProgressUpdateHandler DownloadProgressUpdate;
        private byte[] _downloadBytes;
        private int _downloadStartFrame;
        private int _downloadStopFrame;
        private int _downloadFramesReceived;
        private int _downloadFramesExpected;
        private int _currentStartFrame;
        private int _currentStopFrame;
        private List<int[]> _downloadChunks;
        private int _downloadCurrentChunk;
        private int _downloadChunkSize;
        private bool _downloadDropRecover;
        private bool _downloadInProgress;
        private bool _downloadCancelRequest;
        private bool _downloadAbortRequest;
        private bool _downloadCancelled;
        private bool _downloadAborted;
        private bool _forceDownloadReadErrors;
        private uint _downloadCurDroppedFrames;
        private uint _downloadMaxDroppedFrames;
        private uint _downloadMaxRepeatedFrames;
        private uint _downloadMaxDropBlock;
        private uint _downloadRestarts;
        private uint _downloadTimeouts;
        private long _downloadRestartTicks;
        private int _downloadRepauses;
        private DateTime _recordingStartTime = DateTime.MinValue;
        private DateTime _downloadStartTime = DateTime.MinValue;
        private uint? _turboDelayOverride = null;
        private int _downloadChunkPauseInitFrame = -1;
        private GetAnswerHandler _downloadGetAnswer;
        private ShowVisibleWarningHandler _downloadShowWarning;
        private RecordingProperties _downloadRecProps;
        private int _downloadLastGoodFrame = -1;
        private int _downloadLastSavedFrame = -1;
        private string _downloadFile = string.Empty;
        private readonly DownloadBufferBlock _downloadBufferBlock = new DownloadBufferBlock();
        private readonly DownloadStartMonitor _downloadStartMonitor = new DownloadStartMonitor();
        private static bool _amplifyOnDownload;
        private float _forceDownloadReadErrorsPercent = 2f;
        private List<uint> _forceDownloadReadErrorFrames = new List<uint>();
        private AcqAmplification _downloadAmpl;
        private int[] _downloadPauseTypes = new int[7];
        private int _downloadMaxProcFrame = -1;
        private int _downloadLastProcFrame = -1;
        private DownloadPauseType _lastDownloadPauseType;
        private int _downloadPrevRcvdFrame = -1;
        private Random _randomNumber = new Random();
        private DateTime _lastDownloadPause = DateTime.MaxValue;
        private readonly int _maxFailedErrorRestartTries = 25;
        private readonly int _maxFailedNoFrmRestartTries = 5;
        private DateTime _lastTriggerTime = DateTime.MinValue;
        #region camera properties
        private bool _prevDlSettingsValid;
        private FastecImaging.Fastec.FI_DOWNLOAD_SETTINGS _prevDlSettings;
        private object _stateLock = new object();
        private object _commandLock = new object();
        private readonly uint _minRecordingFrames = 10;
        private bool _playbackControlActive;
        private bool _releasingPlaybackBuffers;
        private uint _lastRequestedState;
        private bool _releasingLiveBuffers;
        private QUAVIREX.Common.enAcquisitionType _durationPreference = QUAVIREX.Common.enAcquisitionType.HighSpeed;
        private static bool _isPowerDown;
        private static bool _isPowerDownState;
        private FastecImaging.Fastec.FI_CAPTURE_SETTINGS _capture_settings_chk;
        private FastecImaging.Fastec.FI_IO_SETTINGS _io_settings_chk;
        private bool _commandBusy;
        private long _commandMs;
        private bool _armReconfigureFinished;
        private uint _completeAG_roiWidth;
        private QUAVIREX.Common.enAnalogGain? _lastRequestedGain = null;
        private bool _analogGainChangeInProgress;
        private bool _completeBinningSetting;
        private uint _completeBinning_bns;
        private uint _completeBinning_roiWidth;
        private uint _completeBinning_roiHeight;
        private uint _completeBinning_roiXOffset;
        private uint _completeBinning_roiYOffset;
        private bool _completeLowLightSetting;
        private uint _completeLL_exposure;
        private uint _completeLL_lowlight;
        private bool _autoSettings;
        private bool _recoverRecordingLength;
        private bool _recoverRecordingLengthAccumulated;
        private uint _recoverRecordingLength_frames;
        private uint _recoverPreTriggerLength_frames;
        private float _recoverRecordingLength_seconds;
        private float _recoverPreTriggerLength_seconds;
        private bool _enablePreserveRecordingLength;
        private string _firmwareVersion;
        private bool _firmwarePost_2_5_2;
        private uint _prevCommandCode;
        private float _latestLowLightPercentage = 50.0f;
        #endregion
        #region Lens properties
        private FastecImaging.Fastec.FI_LENS_SETTINGS _lens_settings;
        private uint? _reqApertureSetting = null;
        private uint? _reqFocusSetting = null;
        private uint? _reqZoomSetting = null;
        #endregion
        #region  input device configuration members
        private readonly uint SYNC_IN_CHAN = 1;
        private readonly uint TRIG_IN_CHAN = 2;
        #endregion
        #region Temperature members
        public readonly float MAX_CAMERA_TEMP = 75.0f;
        public readonly float MAX_CAMERA_ARM_TEMP = 70.0f;
        private uint _prev_fps_timing;
        private string _pathTempBattInfoHS;
        private DateTime _lastTempBattUpdate = DateTime.MinValue;
        private float _latest_a10_internal_temp;
        private const float TEMP_BATT_LOG_SEC = 30.0f;
        #endregion

        private bool _inLiveCycle;

        /// <summary>
        /// singleton created on construction
        /// </summary>
        private static bool _isSeverSideImplementation;
        private static FastecShim _instance;
        private readonly bool _fastecLogging;
        public event PropertiesChangedHandler PropertiesChanged;
        public event CameraEventHandler CameraParameterError;
        public event CameraEventHandler CameraReconfiguring;
        public event CameraEventHandler ReconfigureFinished;
        public event CameraEventHandler CameraDisconnected;
        public event LiveFrameHandler LiveFrame;
        public event LiveStreamingStateHandler LiveStreamingStateChanged;
        public event PlaybackFrameHandler PlaybackFrame;
        public event PlaybackStatusHandler PlaybackStatus;
        public event StateChangedHandler StateChanged;
        public event RecordingProgressUpdateHandler RecordingProgressUpdate;
        public event ELensSettingsChangedUpdateHandler ELensSettingsChanged;
        private bool _negotiationCompleted;
        private bool _negotiationFailed;
        private bool _ignoreTriggerEvent;
        private int _liveStreamRdErr;
        private int _liveStreamTotal;
        private int _playbackStreamRdErr;
        private int _playbackStreamTotal;
        private int _downloadStreamRdErr;
        private int _downloadStreamTotal;

        private void LogString(string message)
        {
#if without_logging
            var ficMessage = $"FIC - {message}";
            _logger?.WriteDebug(ficMessage);
#endif
        }
        private void LogAndThrow(Exception ex)
        {
            LogString(ex.Message);
            LogFlush();
            throw (ex);
        }
        private void LogStrings(string[] messages)
        {
#if without_logging
            foreach (var message in messages)
            {
                LogString(message);
            }
#endif
        }

#if without_logging
        private void LogFlush() => _logger?.Flush();
#else
        private void LogFlush() { }
#endif


        private static T GetStruct<T>(IntPtr rawPtr)
        {
            return (T)Marshal.PtrToStructure(rawPtr, typeof(T));
        }

        private static string CharsToString(char[] chars)
        {
            return (new string(chars)).Trim('\0');
        }

        public static FastecShim Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new FastecShim();
                return _instance;
            }
        }
        public bool NegotiationCompleted
        {
            get
            {
                lock (_negotiationLock)
                {
                    return _negotiationCompleted;
                }
            }
        }

        public bool NegotiationFailed
        {
            get
            {
                lock (_negotiationLock)
                {
                    return _negotiationFailed;
                }
            }
        }

        public static void Release()
        {
            if (_instance == null || _isPowerDown) return;
            _instance.LogString("FastecShim.Release - shutting down");
            _instance.ShutDown();
            _instance = null;
        }

        /// <summary>
        /// Singleton constructor, the ShimClient should only create one instance of the
        /// shim. Constructing a shim inits the hook to the library and puts the object in an
        /// uninitialized state
        /// </summary>
        private FastecShim()
        {
            // determine if we need Fastec logging
            try
            {
                // if launched by ai.One, look for file in parent folder
                var executingAssemblyName = Assembly.GetEntryAssembly()?.GetName().Name;
                if (executingAssemblyName != null && (executingAssemblyName.Contains("DeviceServer.Service") ))
                {
                    _isSeverSideImplementation = true;
                    var parent = Directory.GetParent(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory)).FullName;
                    var path = System.IO.Path.Combine(parent, "logs");
                    if (System.IO.File.Exists(System.IO.Path.Combine(path, "fi_log.txt")))
                    {
                        _fastecLogging = true;
                        var fastecLogPath = System.IO.Path.Combine(path, "Fastec.log");
                        if (System.IO.File.Exists(fastecLogPath))
                        {
                            System.IO.File.Delete(fastecLogPath);
                        }
                        FI_logger_file(fastecLogPath);
                    }
                }
                else
                {
                    _isSeverSideImplementation = false;
                    var path = System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Recordings");
                    if (System.IO.File.Exists(System.IO.Path.Combine(path, "fi_log.txt")))
                    {
                        _fastecLogging = true;
                        var fastecLogPath = System.IO.Path.Combine(path, "Fastec.Log");
                        if (System.IO.File.Exists(fastecLogPath))
                        {
                            try
                            {
                                System.IO.File.Delete(fastecLogPath);
                            }
                            catch
                            {

                            }
                        }
                        FI_logger_file(fastecLogPath);
                    }
                }

                _imageFileAccess = new ImageFileAccess(_logger);

                //
                // Initialize thread objects that will process event queues
                //
                _operationQueue = new ConcurrentQueue<FastecQueuedOperation>();
                _processQueuedOperationsThread = null;
                _processQueuedOperationsThreadCtl = new ThreadControlBlock();
                _downloadBufferQueue = new ConcurrentQueue<FastecDownloadBuffer>();
                _processDownloadBuffersThread = null;
                _processDownloadBuffersThreadCtl = new ThreadControlBlock();
                _downloadFrameQueue = new ConcurrentQueue<FastecDownloadFrame>();
                _processDownloadFramesThread = null;
                _processDownloadFramesThreadCtl = new ThreadControlBlock();
                _downloadWatchdogThread = null;
                _downloadWatchdogThreadCtl = new ThreadControlBlock();

                //
                // pre-allocate buffers to be used in batch operations like live and playback
                //
                for (int i = 0; i < NUM_RX_BUFFERS; i++)
                {
                    FastecRxBuffer rxb;
                    rxb = new FastecRxBuffer(RX_JPEG_BUFFER_SIZE);
                    rx_live_buffers.Add(rxb.header.buffer, rxb);
                    rx_live_free.Enqueue(rxb);
                    rxb = new FastecRxBuffer(RX_JPEG_BUFFER_SIZE);
                    rx_playback_buffers.Add(rxb.header.buffer, rxb);
                    rx_playback_free.Enqueue(rxb);
                }
                if (_fastecLogging)
                {
                    LogString("FastecShim.Constructor - Enable Fastec logging");
                    LogFlush();
                    FI_trace(1);
                }
                else
                {
                    FI_trace(0);
                }
                // register callback function with library
                LogString("FastecShim.Constructor - registering callback");
                LogFlush();
                cb_func = new FastecImaging.Fastec.FI_CBDelegate(callback);
                FI_STATUS status = FastecImaging.Fastec.FI_STATUS.FI_OK;
                try
                {
                    status = FI_register(out _client_handle, cb_func, -1);
                }
                catch (Exception e)
                {
                    LogString("FastecShim.Constructor - " + "Exception: " + e.Message);
                    LogFlush();
                    throw e;
                }
                if (status != FI_STATUS.FI_OK)
                {
                    LogString("FastecShim.Constructor - " + "Unable to register with Fastec Imaging library");
                    LogFlush();
                    throw new System.InvalidProgramException();
                }

                // start event handling thread
                LogString("FastecShim.Constructor - Starting ProcessQueuedOperations");
                LogFlush();
                _processQueuedOperationsThreadCtl.Reset();
                _processQueuedOperationsThread =
                    new Thread(new ThreadStart(ProcessQueuedOperations));
                _processQueuedOperationsThread.Name = "fsShim_qOps";
                _processQueuedOperationsThread.IsBackground = true;
                _processQueuedOperationsThread.Start();
                LogString("FastecShim.Constructor - Starting ProcessDownloadBuffers");
                LogFlush();
                _processDownloadBuffersThreadCtl.Reset();
                _processDownloadBuffersThread =
                    new Thread(new ThreadStart(ProcessDownloadBuffers));
                _processDownloadBuffersThread.Name = "fShim_dlBuf";
                _processDownloadBuffersThread.IsBackground = true;
                _processDownloadBuffersThread.Start();
                LogString("FastecShim.Constructor - Starting ProcessDownloadFrames");
                LogFlush();
                _processDownloadFramesThreadCtl.Reset();
                _processDownloadFramesThread =
                    new Thread(new ThreadStart(ProcessDownloadFrames));
                _processDownloadFramesThread.Name = "fShim_dlFrm";
                _processDownloadFramesThread.IsBackground = true;
                _processDownloadFramesThread.Start();

                // start Download Watchdog Thread
                _downloadWatchdogThreadCtl.Reset();
                _downloadWatchdogThread =
                    new Thread(new ThreadStart(DownloadWatchdog));
                _downloadWatchdogThread.Name = "fShim_dlWdg";
                _downloadWatchdogThread.IsBackground = true;
                _downloadWatchdogThread.Start();


                // start ready_image() watchdog timer for single frame control purposes
                _watchdogTimer = new Timer(1000.0);
                _watchdogTimer.Elapsed += watchdogTimer_Elapsed;
                _watchdogTimer.Enabled = false;
                _watchdogTimer.AutoReset = true;
            }
            catch (Exception ex)
            {
                LogString("Exception in FastecShim.Constructor" + Environment.NewLine + ex.ToString());
                LogFlush();
                throw ex;
            }
        }


        /// <summary>
        /// Provides the logger interface for both this object and
        /// logging for the DLL.
        /// </summary>
        public QUAVIREX_log Logger
        {
            get
            {
                return _logger;
            }
        }
    }
}
