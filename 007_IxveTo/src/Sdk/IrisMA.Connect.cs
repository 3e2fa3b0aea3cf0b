using System;
using System.Globalization;
using System.Threading;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Drawing;
using System.Security.Cryptography;
using System.Linq;
using Microsoft.Win32.SafeHandles;
using IxveTo.grpc;
using Amazon.S3;
using Amazon.S3.Util;
using Amazon.S3.Transfer;
using Amazon.S3.Model;
using Amazon.Runtime;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Google.Protobuf;
using Serilog.Parsing;
using System.Drawing.Imaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;


namespace IxveTo.Sdk;

public partial class IrisMA : IIxveTo, IDisposable
{
    public partial class FirmwareHistoryEntry
    {
        [JsonProperty("build_date")]
        public DateTime? BuildDate { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("checksum_sha256")]
        public string ChecksumSha256 { get; set; }

        [JsonProperty("signature")]
        public string Signature { get; set; }

        [JsonProperty("supported_hardware_ids")]
        public List<string> SupportedHardwareIds { get; set; }

        [JsonProperty("min_previous_version")]
        public string MinPreviousVersion { get; set; }

        [JsonProperty("severity")]
        public string Severity { get; set; }

        [JsonProperty("channel")]
        public string ReleaseTrack { get; set; }
    }

    // Stale copy: firmware status is GetFwStatusAsync (IrisMA.RecordingAndSupport.cs); this one builds an IrisHSFirmwareStatus that IrisHS.cs no longer has.
#if IXVETO_REPEATED_COPY
    public async Task<IrisHSFirmwareStatus> GetFirmwareStatusAsync(CancellationToken cancellationToken)
    {
        IrisMAFirmwareUpdateEndpointInfo endpoint = GetFirmwareUpdateEndpointInfo();
        string manifestString = await GetStringFromUrlAsync(endpoint.BaseUrl, FIRMWARE_MANIFEST_FILE_NAME, cancellationToken).ConfigureAwait(false);
        // A null or empty manifest deserializes to null, and the null-conditional chain then
        // leaves dict null.
        FirmwareManifest manifest = JsonConvert.DeserializeObject<FirmwareManifest>(manifestString);
        // Entries must have a parseable version, a real build date and either no track or the
        // endpoint's preferred track (case-insensitive). The highest Version wins, so "1.10.0"
        // beats "1.9.3" even though it sorts lower as text.
        FirmwareHistoryEntry dict = manifest?.History?
                                                .Where(h =>
                                                {
                                                    return h != null &&
                                                            Version.TryParse(h.Version, out _) &&
                                                            h.BuildDate.HasValue &&
                                                            h.BuildDate.Value != DateTime.MinValue &&
                                                            (string.IsNullOrEmpty(h.ReleaseTrack) || h.ReleaseTrack.Equals(endpoint.PreferredReleaseTrack, StringComparison.OrdinalIgnoreCase));
                                                })
                                                .OrderByDescending(h => new Version(h.Version))
                                                .FirstOrDefault();

        return new IrisHSFirmwareStatus(
            RequiredUpdate: false,
            UpdateAvailable: !string.IsNullOrWhiteSpace(manifestString),
            PerformingUpdate: false,
            UpdateFinished: false,
            UpdateFailed: false,
            CriticalMessage: null,
            Err: null,
            LatestFirmwareVersion: dict?.Version,
            LatestFirmwareVersionDate: $"{dict?.BuildDate?.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}{(dict == null ? "" : " UTC")}");
    }
#endif

    /// <summary>
    /// Opens the gRPC channel to the camera, verifies its state, restores internal timing, FPN mode and clock,
    /// then starts the notification processor, the notification listener and the connection monitor.
    /// An open channel that is still ready is reused. A failed or canceled attempt tears the new channel down.
    /// </summary>
    public async Task<bool> ConnectAsync(CancellationToken cancellationToken = default)
    {
        // Only one connect runs at a time; a second caller waits here and may then find a Ready
        // channel to reuse.
        await _connectionSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            bool valid = false;
            bool opened = false;
            var openStopwatch = Stopwatch.StartNew();
            var connectionPhase = "opening gRPC transport";
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                // A channel that is still Ready is kept and only its stream subscriptions are
                // restored; the handshake steps below are skipped.
                if (_channel != null && GetChannelState(_channel) == ChannelState.Ready)
                {
                    await RestoreStreamSubscriptionsAsync().ConfigureAwait(false);
                    valid = true;
                    return true;
                }

                // A channel in any other state is discarded before a new one is built.
                if (_channel != null)
                {
                    DisposeChannel(_channel);
                    _channel = null;
                }

                // Channel creation is serialized with discovery, which shares this lock.
                lock (_discoveryPathLock)
                {
                    InitializeChannelAndClient();
                }
                opened = true;

                // During the handshake every call goes through an interceptor bound to this token,
                // so canceling the connect aborts the in-flight RPC instead of waiting for the 30
                // second deadline.
                _camera_server_client = new QUAVIREXCameraService.QUAVIREXCameraServiceClient(
                    _pipingCallInvoker.Intercept(new ConnectionCancellationInterceptor(cancellationToken)));

                connectionPhase = "reading camera state";
                var stateResponse = await _camera_server_client.ReadRegisterAsync(
                    new ReadRegisterRequest { RegAddress = 0xE854u },
                    null,
                    deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);
                // Throws if the reply is not JSON or lacks "status"; that lands in the general
                // catch and tears the new channel down.
                var status = JsonConvert.DeserializeObject<Dictionary<string, object>>(stateResponse.RegValue)["status"].ToString();
                // Any status other than "0" aborts the connect; the finally block then closes the
                // channel because valid is still false.
                if (status != "0")
                {
                    HandleServerError(nameof(ConnectAsync), status, null, null);
                    return false;
                }

                cancellationToken.ThrowIfCancellationRequested();
                connectionPhase = "restoring internal timing";
                // Passing false turns external sync-in off so the camera runs on its own timing
                // before the other settings are applied.
                var syncInRes = await SetSyncInOnAsync(false).ConfigureAwait(false);
                if (!syncInRes)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return false;
                }

                cancellationToken.ThrowIfCancellationRequested();
                connectionPhase = "setting FPN mode";
                var fpnMode = await WriteRegistersAsync(new List<(uint address, uint value)>
                {
                    (0xC028u, 1u)
                }, nameof(ConnectAsync)).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                // A missing "status" key yields null, which is treated as a failure.
                if (JObject.Parse(fpnMode.RegValue)["status"]?.ToString() != "0")
                {
                    return false;
                }

                connectionPhase = "resetting camera state";
                var resetRes = await ResetCameraStateAsync().ConfigureAwait(false);
                if (!resetRes)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return false;
                }

                cancellationToken.ThrowIfCancellationRequested();
                connectionPhase = "synchronizing camera time";
                var timeRes = await SetCurrentTimeAsync().ConfigureAwait(false);
                if (!timeRes)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return false;
                }

                cancellationToken.ThrowIfCancellationRequested();
                connectionPhase = "opening camera media share";
                StartSharedDriveNetworkConnection();

                cancellationToken.ThrowIfCancellationRequested();
                // The client is rebuilt without the per-connect cancellation interceptor so that
                // later calls from the notification and monitor tasks are not canceled by this
                // method's token.
                _camera_server_client = new QUAVIREXCameraService.QUAVIREXCameraServiceClient(_pipingCallInvoker);
                StartNotificationProcessor();
                StartNotificationListener();
                StartConnectionMonitor();
                InitializeCameraState();

                valid = true;
            }
            catch (Exception) when (cancellationToken.IsCancellationRequested)
            {
                valid = false;
                throw new OperationCanceledException(cancellationToken);
            }
            catch (RpcException ex)
            {
                _logger?.Warning("Camera connection {Address}:{Port} failed during {Phase}: {Status} {Detail}",
                    IPEndPoint.Address, GRPC_PORT, connectionPhase, ex.StatusCode, ex.Status.Detail);
                HandleRpcError($"{nameof(ConnectAsync)} ({IPEndPoint.Address}:{GRPC_PORT}, {connectionPhase})", ex);
                valid = false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(ConnectAsync), $"{ex}");
                valid = false;
            }
            finally
            {
                // Teardown happens only for a channel opened in this call; a reused ready channel
                // or an attempt that failed before opening leaves existing state alone.
                // Cancellation forces teardown even after every step succeeded.
                if (opened && (!valid || cancellationToken.IsCancellationRequested))
                {
                    valid = false;
                    _connectionMonitorCts?.Cancel();
                    _notificationListenerCts?.Cancel();
                    _notificationProcessorCts?.Cancel();
                    await CloseClientAndShutdownChannelAsync().ConfigureAwait(false);
                    _networkConnection?.Dispose();
                    _networkConnection = null;
                }

                // IsConnected is set on every path, including the reused-channel early return,
                // which already set valid to true.
                _cameraState.IsConnected = valid;
                _logger?.Information("Camera connection {Address}:{Port}: {Connected} after {ElapsedMs} ms; phase: {Phase}",
                    IPEndPoint.Address, GRPC_PORT, valid, openStopwatch.ElapsedMilliseconds, connectionPhase);
            }

            return valid;
        }
        finally
        {
            // Released in an outer finally so a throw from the teardown or logging above cannot
            // leave the semaphore held.
            _connectionSemaphore.Release();
        }
    }

    // Stale copy: discovery listening is ListenForDiscoveryMessagesAsync in IrisMA.StreamsAndDiscovery.cs.
#if IXVETO_REPEATED_COPY
    private static async Task ListenForDiscoveryMessagesAsync(TaskCompletionSource<bool> listenerReady, CancellationToken cancellationToken = default)
    {
        UdpClient udpClient = null;
        try
        {
            udpClient = new UdpClient(FCP_UDP_PORT);
            // PacketInformation lets each datagram report the local address it arrived on, which
            // GetDiscoveryReceiveAddress uses to tell which interface saw the camera.
            udpClient.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.PacketInformation, true);
            // Signaled only after the bind succeeds, so a caller can wait for the listener before
            // broadcasting the discovery request.
            listenerReady?.TrySetResult(true);

            using (udpClient)
            using (cancellationToken.Register(state =>
            {
                try
                {
                    ((UdpClient)state).Close();
                }
                catch
                {
                    // CancellationToken may invoke callbacks after the socket is closed by another path.
                }
            }, udpClient))
            {
                udpClient.EnableBroadcast = true;
                // 65535 bytes is the largest UDP payload, so no datagram is truncated.
                var buffer = new byte[UInt16.MaxValue];

                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        var message = await udpClient.Client.ReceiveMessageFromAsync(new ArraySegment<byte>(buffer), SocketFlags.None, new IPEndPoint(IPAddress.Any, 0)).ConfigureAwait(false);
                        // The shared buffer is reused for the next receive, so each message is
                        // copied to its own exact-length array first.
                        var data = new byte[message.ReceivedBytes];
                        System.Buffer.BlockCopy(buffer, 0, data, 0, data.Length);
                        UdpReceiveResult msg = new UdpReceiveResult(data, (IPEndPoint)message.RemoteEndPoint);
                        var discoveryReceiveAddress = GetDiscoveryReceiveAddress(message.PacketInformation);
                        FastecCameraInfo cameraInfo = GetFastecCameraInfo(msg, discoveryReceiveAddress);
                        if (cameraInfo != null)
                        {
                            // Keyed by address, so a camera is reported once; repeat announcements
                            // from the same address are ignored.
                            if (_discoveredCameras.TryAdd(cameraInfo.IPEndPoint.Address, cameraInfo))
                            {
                                _cameraDiscovered?.Invoke(cameraInfo);
                            }
                        }
                    }
                    catch (ObjectDisposedException) when (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    catch (SocketException) when (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Other errors on a single datagram are logged and the loop continues, so
                        // one bad packet does not stop discovery.
                        if (cancellationToken.IsCancellationRequested)
                            break;

                        LogString("Error receiving discovery message: " + ex.Message);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            listenerReady?.TrySetException(ex);
            if (!cancellationToken.IsCancellationRequested)
                LogString("Error starting discovery listener: " + ex.Message);
        }
        finally
        {
            // Runs on every exit; if the task already completed or faulted, TrySetCanceled is a
            // no-op, so a waiter only sees cancellation when the socket never opened.
            listenerReady?.TrySetCanceled(cancellationToken);
        }
    }
#endif
}
