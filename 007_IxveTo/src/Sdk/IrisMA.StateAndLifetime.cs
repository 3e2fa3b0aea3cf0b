using System.Collections.Concurrent;
using System.Net;
using Grpc.Core;
using IxveTo.grpc;
using static IxveTo.grpc.QUAVIREXCameraService;

namespace IxveTo.Sdk
{
    /// <summary>
    /// Core of the Iris MA camera client: connection state, settings, events, construction,
    /// disconnect and disposal, and the discovery entry point.
    /// </summary>
    public partial class IrisMA : IIxveTo, IDisposable
    {
        #region Settings and constants

        /// <summary>
        /// Reads a port setting from the environment (like IXVETO_SDK_GRPC_PORT); unset, unparsable
        /// or out-of-range (not 1-65535) values give the default.
        /// </summary>
        private static int PortSetting(string name, int defaultValue)
        {
            return int.TryParse(Environment.GetEnvironmentVariable(name), out int value) && value > 0 && value < 65536
                ? value
                : defaultValue;
        }

        /// <summary>Camera-server gRPC port (setting IXVETO_SDK_GRPC_PORT).</summary>
        public static readonly int GRPC_PORT = PortSetting("IXVETO_SDK_GRPC_PORT", 50051);

        /// <summary>Local UDP port discovery requests are sent from and replies arrive on (setting IXVETO_SDK_DISCOVERY_LOCAL_PORT).</summary>
        public static readonly int FCP_UDP_PORT = PortSetting("IXVETO_SDK_DISCOVERY_LOCAL_PORT", 3957);

        /// <summary>UDP port the camera answers discovery on, the GigE Vision control port (setting IXVETO_SDK_DISCOVERY_PORT).</summary>
        public static readonly int GIGE_SERVER_UDP_PORT = PortSetting("IXVETO_SDK_DISCOVERY_PORT", 3956);

        /// <summary>One discovery round per second; also the ms-to-µs factor of the socket polls.</summary>
        public const int DEFAULT_DISCOVERY_INTERVAL_MS = 1000;
        public const int DEFAULT_LISTEN_DURATION_MS = 3000;
        public const string FIRMWARE_MANIFEST_FILE_NAME = "firmware_manifest.json";
        public const uint PIPING_MODE_LEASE_TIMEOUT_MS = 5000;
        public const float MIN_FPS = 1f;
        public const int UpdateTimeoutMinutes = 10;
        public const string CameraWillRestartErrorMessage = "The camera is about to restart.";
        public const string CameraWillShutdownErrorMessage = "The camera is about to shut down.";

        #endregion

        #region Fields

        /// <summary>Cameras reported by the current discovery session, by address.</summary>
        private static readonly ConcurrentDictionary<IPAddress, IrisMA> _discoveredCameras = new ConcurrentDictionary<IPAddress, IrisMA>();
        /// <summary>Every camera instance discovery has created; a camera found again gets its instance back.</summary>
        private static readonly List<IrisMA> _knownCameras = new List<IrisMA>();
        private static readonly object _discoveredCamerasLock = new object();
        private static CameraDiscoveredEventHandler _cameraDiscovered;

        private readonly LocalCameraState _cameraState = new LocalCameraState();
        private readonly CancellationTokenSource _instanceCts = new CancellationTokenSource();
        private readonly SemaphoreSlim _connectionSemaphore = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _liveStreamCommands = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _subscriptionRecovery = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _notificationSemaphore = new SemaphoreSlim(0);
        private readonly SemaphoreSlim _serverLogSemaphore = new SemaphoreSlim(1, 1);
        private readonly ConcurrentQueue<NotificationData> _notificationQueue = new ConcurrentQueue<NotificationData>();
        private readonly Func<TimeSpan, CancellationToken, Task> _subscriptionDelayAsync = Task.Delay;
        private readonly object _discoveryPathLock = new object();
        private readonly ulong _pipingClientInstanceId = CreatePipingClientInstanceId();
        private readonly string _serverErrorFormatString = "Status: {0}, Message: {1}";
        private readonly Serilog.ILogger _logger = null;

        // Credentials of the camera's media share; none are configured, so the share is opened
        // with the current user's.
        private readonly string _username = null;
        private readonly string _password = null;

        private Channel _channel;
        private PipingModeCallInvoker _pipingCallInvoker;
        private QUAVIREXCameraServiceClient _camera_server_client;
        private NetworkConnection _networkConnection;
        private long _nextPipingRequestId;

        private CancellationTokenSource _connectionMonitorCts;
        private Task _connectionMonitorTask;
        private CancellationTokenSource _notificationListenerCts;
        private CancellationTokenSource _notificationProcessorCts;
        private Task _notificationProcessorTask;
        private Task _listenForNotificationsTask;
        private CancellationTokenSource _streamImagesCts;
        private Task _streamImagesTask;
        private TaskCompletionSource<bool> _streamStopSignal;
        private TaskCompletionSource<bool> _streamStopWriteCompleted;
        private TaskCompletionSource<bool> _imageStopCompletion;
        private volatile bool _streamStopRequested;
        private volatile bool _imageSubscriptionWanted;
        private volatile bool _notificationSubscriptionWanted;
        private ulong _expectedSequenceId;
        private bool _isFirstSequenceSet;

        private CancellationTokenSource _serverLogCts;
        private Task _serverLogTask;

        private float _brightnessRequest;
        private float _brightnessRequestReadback;
        private bool _brightnessRequestValid;

        private bool _monitorSeesConnection;
        private volatile bool _cameraIsRebooting;
        private volatile bool _cameraIsShuttingDown;
        private bool disposedValue;

        #endregion

        #region Events

        /// <summary>
        /// Raised once per camera address found by discovery.
        /// </summary>
        public static event CameraDiscoveredEventHandler CameraDiscovered
        {
            add { lock (_discoveredCamerasLock) { _cameraDiscovered += value; } }
            remove { lock (_discoveredCamerasLock) { _cameraDiscovered -= value; } }
        }

        public event OnErrorDelegate OnRecordingError;
        public event OnErrorDelegate OnConfigurationError;
        public event OnErrorDelegate OnImageStreamingError;
        public event OnErrorDelegate OnNotificationStreamingError;
        public event OnErrorDelegate OnServerError;
        public event OnErrorDelegate OnServerConnectionError;
        public event OnErrorDelegate OnRPCError;
        public event OnErrorDelegate OnUnknownError;
        public event OnErrorDelegate OnSharedDriveConnectionError;
        public event OnFrameReceivedDelegate OnFrameReceived;
        public event OnSetMinMaxFloatChangeDelegate OnFramerateChange;
        public event OnSingleFloatChangeDelegate OnBrightnessChange;
        public event OnSingleFloatChangeDelegate OnMaxDurationChange;
        public event OnRecordingProgressDelegate OnRecordingProgress;
        public event OnIntProgressDelegate OnSavingProgress;
        public event OnSingleIntDelegate OnFinishedTotalCapturedFrames;
        public event OnGeneralNotificationDelegate OnGeneralNotification;
        public event OnAutosaveStorageStatusDelegate OnAutosaveStorageStatus;
        public event OnBoolChangeDelegate OnAllowFanOff;
        public event OnEventDelegate OnFanForcedOn;
        public event OnEventDelegate OnBatteryOK;
        public event OnEventDelegate OnBatteryLow;
        public event OnEventDelegate OnBatteryCritical;
        public event OnEventDelegate OnCameraShutdown;
        public event OnErrorDelegate OnCameraWillShutdown;
        public event OnErrorDelegate OnCameraWillRestart;
        public event OnIntProgressDelegate OnFWUpdateProgress;
        public event OnLongProgressDelegate OnFWDownloadProgress;

        #endregion

        #region Properties

        /// <summary>Address the camera answered discovery from; the gRPC channel uses its address with GRPC_PORT.</summary>
        public IPEndPoint IPEndPoint { get; private set; }

        /// <summary>The camera's discovery reply: name, model, serial number, firmware version, addresses.</summary>
        public GigeDiscoveryResponse CameraInfo { get; private set; }

        #endregion

        #region Construction, connection and disposal

        private IrisMA(IPEndPoint endPoint, GigeDiscoveryResponse cameraInfo)
        {
            IPEndPoint = endPoint;
            CameraInfo = cameraInfo;
        }

        /// <summary>
        /// Returns the instance already known for this camera (by serial number), updated with the
        /// latest reply and address, or a new one.
        /// </summary>
        private static IrisMA GetOrCreateDiscoveredInstance(IPEndPoint remoteEndPoint, GigeDiscoveryResponse cameraInfo, IPAddress localAddress)
        {
            lock (_discoveredCamerasLock)
            {
                var known = _knownCameras.FirstOrDefault(c => c.CameraInfo?.SerialNumber == cameraInfo.SerialNumber);
                if (known == null)
                {
                    known = new IrisMA(remoteEndPoint, cameraInfo);
                    _knownCameras.Add(known);
                    return known;
                }

                lock (known._discoveryPathLock)
                {
                    known.CameraInfo = cameraInfo;
                    known.UpdateIPEndPoint(remoteEndPoint);
                }
                return known;
            }
        }

        /// <summary>
        /// Sends a discovery request on every network interface once per interval until the token
        /// is cancelled. Each session reports every camera it finds once through CameraDiscovered.
        /// </summary>
        public static Task StartDiscoveryTask(CancellationToken token, int intervalMs = DEFAULT_DISCOVERY_INTERVAL_MS)
        {
            _discoveredCameras.Clear();
            return Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    await SendMessageToAllNetworkInterfaces().ConfigureAwait(false);
                    try
                    {
                        await Task.Delay(intervalMs, token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
            });
        }

        public Task<bool> ConnectAsync()
        {
            return ConnectAsync(CancellationToken.None);
        }

        /// <summary>
        /// Stops the live stream, the notification tasks and the connection monitor, then closes the
        /// channel and the media share. The instance can connect again afterwards.
        /// </summary>
        public async Task<(bool success, string? message)> DisconnectAsync()
        {
            try
            {
                _connectionMonitorCts?.Cancel();
                if (_camera_server_client != null && _streamImagesTask != null)
                {
                    await StopLiveStreamAsync(true).ConfigureAwait(false);
                }
                _notificationSubscriptionWanted = false;
                await DisconnectStreamersAsync().ConfigureAwait(false);
                _serverLogCts?.Cancel();
                await CloseClientAndShutdownChannelAsync().ConfigureAwait(false);
                _networkConnection?.Dispose();
                _networkConnection = null;
                _cameraState.IsConnected = false;
                return (true, null);
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(DisconnectAsync), ex.Message);
                return (false, ex.Message);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _connectionMonitorCts?.Cancel();
                    _notificationListenerCts?.Cancel();
                    _notificationProcessorCts?.Cancel();
                    _serverLogCts?.Cancel();
                    _instanceCts.Cancel();
                    _ = CloseClientAndShutdownChannelAsync();
                    _networkConnection?.Dispose();
                    _networkConnection = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
