#pragma warning disable CA2101 // P/Invoke parameter marshaling attributes

using Grpc.Core;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using IxveTo.grpc; // Using the C# generated gRPC classes
using static IxveTo.Sdk.IIxveTo;

namespace IxveTo.Sdk;

public partial class IrisMA : IIxveTo
{
    private IxveToEnumBinning GetBinningValueFromString(string binning)
    {
        // RegValue: (bit0)+((bit1&bit2)*2)+1
        // Binning options - 11 (bin none), 12 (bin 2x+horizontal filler pixel), 13 (bin 2x vertical filler pixel), 14 (bin 2x), 18 (bin 4x+horizontal filler pixel), 19 (bin 4x vertical filler pixel), 20 (bin 4x)
        switch (UInt32.Parse(binning) & 0b00111)
        {
            case 0b0001: return IxveToEnumBinning.bin_None;
            case 0b0010: return IxveToEnumBinning.bin_2X;
            case 0b0100: return IxveToEnumBinning.bin_4X;
            default: throw new InvalidOperationException("Unknown binning value: " + binning);
        }
    }

    async Task ListenForNotificationsAsync() => await ListenForNotificationsCoreAsync(_notificationListenerCts.Token);

    async Task ListenForNotificationsCoreAsync(CancellationToken token)
    {
        // This counts consecutive failed subscriptions and is passed to the retry wait as the
        // attempt number. It resets on every received notification.
        int failures = 0;
        try
        {
            while (!token.IsCancellationRequested && !disposedValue)
            {
                try
                {
                    using var call = _camera_server_client.AsyncNotify(cancellationToken: token);
                    await call.RequestStream.WriteAsync(new NotifyEnable { Enable = true }).ConfigureAwait(false);
                    // Only the first notification after each (re)subscription is flagged. This
                    // lets the processor tell a fresh subscription apart from a continuing one.
                    bool first = true;

                    while (await call.ResponseStream.MoveNext(token).ConfigureAwait(false))
                    {
                        token.ThrowIfCancellationRequested();
                        AsyncNotifyResponse asyncNotifyResponse = call.ResponseStream.Current;
                        failures = 0;

                        QueueNotification(asyncNotifyResponse.SequenceId, asyncNotifyResponse.RegAddress,
                            asyncNotifyResponse.RegValue, asyncNotifyResponse.Timestamp, first);
                        first = false;
                    }

                    // A normal end of the response stream caused by cancellation is a shutdown,
                    // not a failure.
                    if (token.IsCancellationRequested)
                        return;

                    // The server closed the stream without error, so the subscription is reopened
                    // after the retry delay.
                    HandleUnexpectedError(nameof(ListenForNotificationsAsync),
                        "Notification stream ended; reopening subscription.",
                        OnNotificationStreamingError);
                }
                catch (RpcException ex) when (!token.IsCancellationRequested)
                {
                    HandleRpcError(nameof(ListenForNotificationsAsync), ex, OnNotificationStreamingError);
                    // Non-recoverable RPC errors end the listener for good after they are
                    // reported.
                    if (!IsRecoverableStreamError(ex))
                        return;
                }

                // The loop stops when the retry wait returns false, for example on cancellation or
                // when the retry budget runs out.
                if (!await WaitForSubscriptionRetryAsync(++failures, token).ConfigureAwait(false))
                    return;
            }
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            // Expected on dispose
        }
        // If the token was cancelled, the gRPC channels are already disposed — suppress
        // cancellation-related RpcExceptions that surface as a consequence.
        catch (RpcException ex) when (token.IsCancellationRequested
            && ex.StatusCode == StatusCode.Cancelled) { /* benign teardown */ }
        catch (System.Exception ex)
        {
            HandleUnexpectedError(nameof(ListenForNotificationsAsync), ex.Message, OnNotificationStreamingError);
        }
    }
    Task StreamImageDataAsync(CancellationToken cancellationToken)
    {
        // A caller-provided stop signal and stop-write completion are reused so that a stop
        // request can reach the running stream. Without them, fresh sources are created that
        // nothing else completes.
        TaskCompletionSource<bool> stopSignal =
            _streamStopSignal ?? new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        TaskCompletionSource<bool> stopWriteCompleted =
            _streamStopWriteCompleted ?? new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        return StreamImageDataCoreAsync(cancellationToken, stopSignal, stopWriteCompleted);
    }

    async Task StreamImageDataCoreAsync(CancellationToken cancellationToken,
        TaskCompletionSource<bool> stopSignal,
        TaskCompletionSource<bool> stopWriteCompleted)
    {
        // A stream that is cancelled before it starts still completes both signals, so anyone
        // awaiting a stop is released.
        if (cancellationToken.IsCancellationRequested)
        {
            stopSignal.TrySetResult(false);
            stopWriteCompleted.TrySetResult(true);
            return;
        }

        if (_camera_server_client == null)
            throw new EntryPointNotFoundException("Not connected to camera server.");

        LogStringWMethodName(nameof(StreamImageDataAsync), "starting");

        bool stopCameraStreamOnExit = true;
        bool streamConfigurationWritten = false;
        bool restartLiveAfterLeaseChange = false;
        int failures = 0;
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                bool retry = false;
                // A lease change cancels this token. It is linked with the caller's token, so
                // either one ends the current call.
                CancellationToken contextChanged = _pipingCallInvoker?.ContextChangedToken ?? CancellationToken.None;
                using (var subscription = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, contextChanged))
                {
                    using var call = _camera_server_client.ImageStream(cancellationToken: subscription.Token);

                    Task stopRequestTask = null;
                    TaskCompletionSource<bool> callEnded =
                        new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

                    try
                    {
                        try
                        {
                            await call.RequestStream.WriteAsync(new StreamEnable { Enable = true }).ConfigureAwait(false);

                            // The stream configuration registers are written once per run. Retries
                            // and lease changes reuse the state already on the camera.
                            if (!streamConfigurationWritten)
                            {
                                var response = await WriteRegistersAsync(new List<(uint register, uint value)>
                                    {
                                        (0xE930u, 50u),
                                        (0xC294u, 1u)
                                    },
                                    nameof(StreamImageDataAsync)).ConfigureAwait(false);

                                var result = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
                                // A non-"0" status from the register write ends streaming with a
                                // server error. It does not retry.
                                if (result["status"].ToString() != "0")
                                {
                                    HandleServerError(nameof(StreamImageDataAsync), result["status"].ToString(), null,
                                        OnImageStreamingError);
                                    break;
                                }

                                streamConfigurationWritten = true;
                            }

                            if (restartLiveAfterLeaseChange)
                            {
                                if (!await WriteCameraLiveRegistersAsync(nameof(StreamImageDataAsync)).ConfigureAwait(false))
                                {
                                    HandleServerError(nameof(StreamImageDataAsync), "999",
                                        "Failed to resume live video after a piping lease change.", OnImageStreamingError);
                                    break;
                                }

                                restartLiveAfterLeaseChange = false;
                            }

                            stopRequestTask = Task.Run(async () =>
                            {
                                try
                                {
                                    var singleCallStopOutcome = await Task.WhenAny(
                                        stopSignal.Task,
                                        callEnded.Task,
                                        Task.Delay(Timeout.InfiniteTimeSpan, cancellationToken)).ConfigureAwait(false);

                                    // The disable write is sent only for an explicit stop with a
                                    // true result. A call that ended, a cancellation or a stop
                                    // signalled with false leaves the request stream untouched.
                                    if (singleCallStopOutcome != stopSignal.Task
                                        || cancellationToken.IsCancellationRequested
                                        || !stopSignal.Task.Result)
                                    {
                                        return;
                                    }

                                    await call.RequestStream.WriteAsync(new StreamEnable { Enable = false }).ConfigureAwait(false);
                                }
                                catch (OperationCanceledException)
                                {
                                    // Stream is being closed by another path.
                                }
                                catch (ObjectDisposedException)
                                {
                                    // Channel or request stream is already gone.
                                }
                                catch (RpcException)
                                {
                                    // The response loop below carries the propagated error.
                                }
                                finally
                                {
                                    // Completion is reported only when a true stop was requested.
                                    // The finally block in the core method completes it anyway on
                                    // exit, so waiters are never left hanging.
                                    if (stopSignal.Task.IsCompleted
                                        && stopSignal.Task.Status == TaskStatus.RanToCompletion
                                        && stopSignal.Task.Result)
                                    {
                                        stopWriteCompleted.TrySetResult(true);
                                    }
                                }
                            });

                            while (!subscription.IsCancellationRequested)
                            {
                                if (!await call.ResponseStream.MoveNext(subscription.Token).ConfigureAwait(false))
                                {
                                    // A stream that ends because of a lease change is not reported
                                    // as an error. The loop reopens the call on the new channel.
                                    if (contextChanged.IsCancellationRequested)
                                        break;

                                    HandleUnexpectedError(nameof(StreamImageDataAsync), "Stream.MoveNext returned false",
                                        OnImageStreamingError);
                                    retry = true;
                                    break;
                                }

                                // A frame that arrives after the caller cancelled is dropped
                                // instead of delivered.
                                cancellationToken.ThrowIfCancellationRequested();
                                // Any successful frame resets the backoff counter, so the retry
                                // delay grows only over consecutive failures.
                                failures = 0;
                                OnFrameReceived?.Invoke(call.ResponseStream.Current);
                            }
                        }
                        catch (OperationCanceledException) when (contextChanged.IsCancellationRequested
                            && !cancellationToken.IsCancellationRequested)
                        {
                            // The server lease moved to another client. Resume after the replacement RPC switchover.
                        }
                        catch (RpcException) when (contextChanged.IsCancellationRequested
                            && !cancellationToken.IsCancellationRequested)
                        {
                            // The channel swap cancelled this call before the new lease was granted.
                        }
                        catch (RpcException exA) when (!cancellationToken.IsCancellationRequested
                            && !_streamStopRequested && IsRecoverableStreamError(exA))
                        {
                            HandleRpcError(nameof(StreamImageDataAsync), exA, OnImageStreamingError);
                            retry = true;
                        }
                        catch (RpcException exC) when (exC.StatusCode == StatusCode.PermissionDenied
                            && !cancellationToken.IsCancellationRequested)
                        {
                            try
                            {
                                await Task.Delay(DEFAULT_LISTEN_DURATION_MS, subscription.Token).ConfigureAwait(false);
                            }
                            catch (OperationCanceledException) when (contextChanged.IsCancellationRequested
                                && !cancellationToken.IsCancellationRequested)
                            {
                                // Retry on the replacement channel.
                            }

                            if (!contextChanged.IsCancellationRequested)
                                throw;
                        }
                    }
                    finally
                    {
                        // When the piping lease moved and the caller did not cancel, the next
                        // attempt must re-send the live registers before streaming resumes.
                        if (contextChanged.IsCancellationRequested && !cancellationToken.IsCancellationRequested)
                            restartLiveAfterLeaseChange = true;

                        // The stop watcher is released before it is awaited. Otherwise the await
                        // would block until a stop or cancellation arrived.
                        callEnded.TrySetResult(true);
                        if (stopRequestTask != null)
                        {
                            try
                            {
                                await stopRequestTask.ConfigureAwait(false);
                            }
                            catch (Exception)
                            {
                                // The stop request lifetime ends with this stream attempt.
                            }
                        }
                    }
                }

                if (retry)
                {
                    using var retryCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                    int retryDelay = ++failures;
                    Task<bool> retryTask = WaitForSubscriptionRetryAsync(retryDelay, retryCts.Token);

                    // An explicit stop during the retry backoff must not wait out the full delay.
                    // The retry timer is cancelled and the loop exits.
                    Task outcome = await Task.WhenAny(retryTask, stopSignal.Task).ConfigureAwait(false);
                    if (outcome == stopSignal.Task)
                    {
                        retryCts.Cancel();
                        try
                        {
                            await retryTask.ConfigureAwait(false);
                        }
                        catch (OperationCanceledException)
                        {
                            // Explicit stop cancelled the retry timer.
                        }

                        stopWriteCompleted.TrySetResult(true);
                        stopCameraStreamOnExit = false;
                        break;
                    }

                    // A false result from the retry wait means retries are exhausted or cancelled.
                    // Streaming ends without sending the camera stop.
                    if (!await retryTask.ConfigureAwait(false))
                    {
                        stopCameraStreamOnExit = false;
                        break;
                    }

                    // The lease changed during the backoff, so the next attempt must restart live
                    // video.
                    if (contextChanged.IsCancellationRequested)
                        restartLiveAfterLeaseChange = true;
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Expected during stop/dispose
        }
        catch (RpcException ex)
        {
            // Cancelled calls and requested stops are teardown, not errors, so they are not
            // reported.
            if (!cancellationToken.IsCancellationRequested
                && !_streamStopRequested
                && ex.StatusCode != StatusCode.Cancelled)
            {
                stopCameraStreamOnExit = false;
                HandleRpcError(nameof(StreamImageDataAsync), ex, OnImageStreamingError);
            }
        }
        catch (Exception ex)
        {
            HandleUnexpectedError(nameof(StreamImageDataAsync), ex.Message, OnImageStreamingError);
        }
        finally
        {
            // Stop is signalled with false here, so a watcher or waiter still pending sees the
            // stream as ended by itself and not by an explicit stop.
            stopSignal.TrySetResult(false);
            stopWriteCompleted.TrySetResult(true);

            try
            {
                // The camera live stream is stopped only when no explicit stop won the race (false
                // result). It is also skipped on paths that cleared the flag: a stop during the
                // retry wait, an abandoned retry, or an unrecoverable RPC error.
                if (stopCameraStreamOnExit
                    && stopSignal.Task.Status == TaskStatus.RanToCompletion
                    && !stopSignal.Task.Result)
                {
                    await StopLiveStreamAsync(false).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                LogString($"{nameof(StreamImageDataAsync)}: Error - cleaning up LiveStream: {ex}");
            }

            LogString("StreamImageDataAsync: Stopped");
        }
    }
    private void StartNotificationProcessor()
    {
        // The previous processor is cancelled first, so two loops never drain the same queue.
        this._notificationProcessorCts?.Cancel(); // Cancel any existing provessing loop before starting a new one
        // The local variable shadows the field on purpose. The lambda captures this source, not
        // whatever the field holds later.
        var _notificationProcessorCts = CancellationTokenSource.CreateLinkedTokenSource(_instanceCts.Token);
        this._notificationProcessorCts = _notificationProcessorCts;
        _notificationProcessorTask = Task.Run(async () => await ProcessNotificationsAsync(_notificationProcessorCts.Token));
    }

    private void StartNotificationListener()
    {
        _notificationSubscriptionWanted = true;
        // The old listener is cancelled before the new one is started, which keeps a single active
        // subscription.
        _notificationListenerCts?.Cancel();
        var listenerCts = CancellationTokenSource.CreateLinkedTokenSource(_instanceCts.Token);
        _notificationListenerCts = listenerCts;
        _listenForNotificationsTask = Task.Run(() => ListenForNotificationsCoreAsync(listenerCts.Token));
    }

    private void StartSharedDriveNetworkConnection()
    {
        if (_networkConnection == null)
        {
            try
            {
                // The media share path is built from the camera's current address. It is connected
                // only once, while no connection exists.
                var networkPath = $@"\\{IPEndPoint.Address}\media";
                _networkConnection = new NetworkConnection(networkPath, _username, _password);
                LogString("Connected to network share: " + networkPath);
            }
            catch (Exception ex)
            {
                // Notify the caller about the error asynchronously
                var errorMsg = "Failed to connect to network share: " + ex.Message;
                LogString(errorMsg);
                // The error handler runs on the thread pool, so a slow or throwing subscriber
                // cannot block or break the caller.
                _ = Task.Run(() => OnSharedDriveConnectionError?.Invoke(errorMsg));
            }
        }
    }


    // Repeated copy: the newer ProcessNotificationsAsync in IrisMA.NotificationsStopAndOfflineUpdate.cs (sequence-gap check) is built.
#if IXVETO_REPEATED_COPY
    async Task ProcessNotificationsAsync(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            // The semaphore counts queued items, one Release per Enqueue. Each wait is therefore
            // matched by at most one dequeue, and notifications are handled strictly one at a time
            // in order.
            await _notificationSemaphore.WaitAsync(token);
            if (token.IsCancellationRequested) break;

            if (_notificationQueue.TryDequeue(out var notification))
            {
                await ProcessSingleNotificationAsync(notification);
            }
        }
    }
#endif

    async Task ProcessSingleNotificationAsync(NotificationData notification)
    {
        switch (notification.RegAddress)
        {
            case 0xD300:
            case 0xD304:
            case 0xE81C:
            case 0xE820:
                (var currentFrameRate, var recordFrameRate) = await GetFPSSettingsAsync();
                OnFramerateChange?.Invoke(currentFrameRate, IrisMA.MIN_FPS, recordFrameRate);
                // The maximum duration is refreshed on a background task, so this notification is
                // not held up by the query.
                UpdateMaxRecordingDurationAsync();
                break;
            case 0xE824:
            case 0xE830:
                try
                {
                    (var fps, var recFps) = await GetFPSSettingsAsync().ConfigureAwait(false);
                    // The minimum is 10 here, while the other frame-rate registers report MIN_FPS.
                    OnFramerateChange?.Invoke(fps, 10, recFps);
                    UpdateMaxRecordingDurationAsync();
                }
                catch (Exception ex)
                {
                    LogString("Error updating framerate: " + ex.Message);
                }
                break;
            case 0xE82C:
            case 0xE838:
                try
                {
                    var brightness = await GetExposurePercentageAsync(false).ConfigureAwait(false);
                    OnBrightnessChange?.Invoke(brightness);
                }
                catch (Exception ex)
                {
                    LogString("Error updating brightness: " + ex.Message);
                }
                break;
            case 0xC7E0:
                this._cameraState.CapturedFrames = notification.RegValue;
                LogString($"Recording progress: {(int)notification.RegValue}/{(int)this._cameraState.RequestedRecordingLength} frames. Trigger: {(int)this._cameraState.PreTriggerFrames}");
                OnRecordingProgress?.Invoke((int)notification.RegValue, (int)this._cameraState.RequestedRecordingLength, (int)this._cameraState.PreTriggerFrames);
                break;
            case 0xC7E2:
                // Each frame the pre-trigger count drops by also comes off the requested length.
                // For example, with PreTrigger 100, value 80 and length 1000, the length becomes
                // 980.
                if (notification.RegValue <= this._cameraState.PreTriggerFrames)
                {
                    // Adjust the recorded frames as trigger frames decrease
                    this._cameraState.RequestedRecordingLength -= this._cameraState.PreTriggerFrames - notification.RegValue;
                }
                this._cameraState.PreTriggerFrames = notification.RegValue;
                break;
            case 0xC7E1:
                // The 32-bit value carries two 16-bit counts: chunks saved and chunks total.
                Break32BitIntoTwo16BitNumbers(notification.RegValue, out var chunksSaved, out var chunksTotal);
                LogString($"Saving progress: {chunksSaved}/{chunksTotal} chunks.");
                OnSavingProgress?.Invoke(chunksSaved, chunksTotal);
                break;
            case 0xC7E5:
                OnFinishedTotalCapturedFrames?.Invoke((int)notification.RegValue);
                LogString($"Total captured frames: {(int)notification.RegValue}");
                break;
            case 0xC7E3:
                OnFWUpdateProgress?.Invoke((int)notification.RegValue, 100);
                break;
            case 0xC2A9:
                LogString("************GIGE_REG_TEMPERATURE_STATUS==" + GigeMsg.TempStatusFromCode(notification.RegValue));
                OnAllowFanOff?.Invoke(notification.RegValue == 0); // Allow the fan to be turned off when temperature status is 0
                break;
            case 0xC7D9:
                LogString("************GIGE_REG_FAN_FORCED");
                OnFanForcedOn?.Invoke();
                break;
            case 0x8D00:
                StartSystemLogging(PIPING_MODE_LEASE_TIMEOUT_MS, false);
                // The event is raised only after this delay, which gives the logging started above
                // time to run before shutdown or restart.
                await Task.Delay(DEFAULT_DISCOVERY_INTERVAL_MS);
                OnCameraWillShutdown?.Invoke(CameraWillShutdownErrorMessage);
                break;
            case 0x8D02:
                StartSystemLogging(PIPING_MODE_LEASE_TIMEOUT_MS, false);
                await Task.Delay(DEFAULT_DISCOVERY_INTERVAL_MS);
                OnCameraWillRestart?.Invoke(CameraWillRestartErrorMessage);
                break;
            case 0xC099:
                {
                    // Only values 0, 1 and 2 raise a battery event. Other values are ignored.
                    if (notification.RegValue == 0) OnBatteryOK?.Invoke();
                    else if (notification.RegValue == 1) OnBatteryLow?.Invoke();
                    else if (notification.RegValue == 0b010) OnBatteryCritical?.Invoke();
                }
                break;
            case 0xE854:
                // While a reboot is in progress, this bit is ignored so the reboot is not reported
                // as a shutdown.
                if (!_cameraIsRebooting && notification.RegValue == 0x80000000)
                {
                    _cameraIsShuttingDown = true;
                    OnCameraShutdown?.Invoke();
                }
                break;
            case 0xC308:
                _cameraIsShuttingDown = true;
                OnCameraShutdown?.Invoke();
                break;
            case 0xA060:
                var storageStatus = AutosaveStorageStatus.FromRawStatus(notification.RegValue);
                OnAutosaveStorageStatus?.Invoke(storageStatus);
                if (storageStatus.HasWarning)
                    OnGeneralNotification?.Invoke(notification.RegAddress, storageStatus.Message);
                break;
            case 0x9001:
                OnGeneralNotification?.Invoke(0x9001u, "IPM processing is taking too long.");
                break;
        }
    }

    void QueueNotification(ulong sequenceId, uint regAddress, uint regValue, ulong timestamp, bool startsSubscription = false)
    {
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // The timestamp is read as microseconds since the Unix epoch. One microsecond is 10 ticks
        // of 100 ns, so 1,500,000 gives 1.5 s after 1970-01-01 UTC.
        DateTime timeStamp = epoch.AddTicks((long)timestamp * 10);


        var notificationData = new NotificationData
        {
            SequencId = sequenceId,
            StartsSubscription = startsSubscription,
            RegAddress = regAddress,
            RegValue = regValue,
            Timestamp = timeStamp
        };

        // The item is enqueued before the release, so the woken processor always finds an item to
        // dequeue.
        _notificationQueue.Enqueue(notificationData);
        _notificationSemaphore.Release();
    }

    void LocalOnGeneralNotification(uint regAddress, uint regValue) { }

    void UpdateMaxRecordingDurationAsync()
    {
        Task.Run(async () =>
        {
            var newMaxDuration = await this.GetMaxRecordingDurationSecondsAsync();
            OnMaxDurationChange?.Invoke(newMaxDuration);
        });
    }


    #region Discover cameras
    static IPAddress ResolveConfiguredDiscoveryTarget()
    {
        // An optional IPv4 target replaces the broadcast address for discovery. Blank, unparsable
        // or IPv6 values are logged and ignored.
        var configuredTarget = Environment.GetEnvironmentVariable("IXVETO_SDK_DISCOVERY_TARGET_IP");
        if (string.IsNullOrWhiteSpace(configuredTarget))
            return null;

        if (IPAddress.TryParse(configuredTarget.Trim(), out var targetAddress) &&
            targetAddress.AddressFamily == AddressFamily.InterNetwork)
        {
            return targetAddress;
        }

        LogString("Invalid IXVETO_SDK_DISCOVERY_TARGET_IP: " + configuredTarget);
        return null;
    }

    new static async Task SendMessageToAllNetworkInterfaces()
    {
        var networkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
        // One message, and with it one request ID, is shared by every adapter in this round.
        // Replies are matched against the current request ID.
        var discoveryMessage = DiscoveryMessageBuilder.GetNextMessage();
        var configuredTarget = ResolveConfiguredDiscoveryTarget();

        foreach (var networkInterface in networkInterfaces)
        {
            // Only Ethernet and Wi-Fi adapters that are up are probed. Each IPv4 address gets its
            // own send, bound to that address.
            // A configured loopback target (a camera on this machine) is reached through the loopback
            // interface too, whose status Linux reports as unknown rather than up.
            bool loopbackTarget = networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback &&
                configuredTarget != null && IPAddress.IsLoopback(configuredTarget);
            if (networkInterface.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Ethernet &&
                networkInterface.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 && !loopbackTarget)
                continue;

            if (networkInterface.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up && !loopbackTarget)
                continue;

            // Only IPv4 addresses are used for discovery
            var ipProperties = networkInterface.GetIPProperties();
            foreach (var unicastIPAddressInformation in ipProperties.UnicastAddresses)
                if (unicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                    await SendDiscoveryMessageAsync(discoveryMessage, unicastIPAddressInformation.Address,
                        configuredTarget).ConfigureAwait(false);
        }
    }

    /**
Sends a discovery message to all found cameras on a specific network interface.

@param {Buffer} message
@param {Object} adapterAddress - Needed to specify which network interface (e.g. en0 ethernet connection,
    wi-fi antena, etc.) to listen to broadcasted messages back from the cameras.
*/
    static async Task SendDiscoveryMessageAsync(byte[] message, IPAddress adapterAddress)
        => await SendDiscoveryMessageAsync(message, adapterAddress, null).ConfigureAwait(false);

    static async Task SendDiscoveryMessageAsync(byte[] message, IPAddress adapterAddress,
        IPAddress targetAddress)
    {
        try
        {
            // Binding to the adapter address makes the broadcast leave through that interface and
            // the replies arrive on it.
            using (var udpClient = new UdpClient(new IPEndPoint(adapterAddress, FCP_UDP_PORT)))
            {
                udpClient.EnableBroadcast = true; // Allow broadcasting in macOS

                var endpoint = new IPEndPoint(targetAddress ?? IPAddress.Broadcast, GIGE_SERVER_UDP_PORT);
                await udpClient.SendAsync(message, message.Length, endpoint);

                var receiveWindow = System.Diagnostics.Stopwatch.StartNew();
                // Replies are collected for at most 250 ms per adapter. The remaining time is
                // recomputed before each poll so the window never stretches.
                while (receiveWindow.ElapsedMilliseconds < 250)
                {
                    var remainingWaitMs = 250 - (int)receiveWindow.ElapsedMilliseconds;
                    if (remainingWaitMs <= 0 || !WaitForDiscoveryResponse(udpClient, remainingWaitMs))
                        break;

                    var result = await udpClient.ReceiveAsync().ConfigureAwait(false);
                    var iris = GetFastecCameraInfo(result, adapterAddress);
                    // TryAdd keyed by address raises the discovered event only once per camera
                    // across adapters and listeners.
                    if (iris != null && _discoveredCameras.TryAdd(iris.IPEndPoint.Address, iris))
                    {
                        _cameraDiscovered?.Invoke(iris);
                    }
                }
            }
        }
        catch (SocketException ex)
        {
            LogString($"{nameof(SendDiscoveryMessageAsync)}: Error - Socket error for {adapterAddress}: Code {ex.SocketErrorCode}, Message: {ex.Message}");
        }
        catch (System.Exception ex)
        {
            LogString($"{nameof(SendDiscoveryMessageAsync)}: Error - Exception with {adapterAddress}: {ex.GetType().Name}: " + ex.Message);
        }
    }

    static bool WaitForDiscoveryResponse(UdpClient udpClient, int timeoutMilliseconds) =>
        udpClient.Client.Poll(timeoutMilliseconds * DEFAULT_DISCOVERY_INTERVAL_MS, SelectMode.SelectRead);

    /// <summary>
    /// Listens for discovery messages asynchronously.
    /// </summary>
    /// <param name="cancellationToken">Stops the listening loop when cancelled.</param>
    /// <param name="listenerReady">Optional signal for when the UDP listener has been installed.</param>
    /// <returns>A task that runs until cancellation is requested</returns>
    static async Task ListenForDiscoveryMessagesAsync(CancellationToken cancellationToken,
        TaskCompletionSource<bool> listenerReady = null)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                // Binding fails while the discovery port is in use. The outer loop then retries
                // after a delay until cancelled.
                using (var udpClient = new UdpClient(FCP_UDP_PORT))
                {
                    // The ready signal fires only on the first successful bind. It is set to null
                    // so later rebinds do not touch it.
                    listenerReady?.TrySetResult(true);
                    listenerReady = null;

                    while (!cancellationToken.IsCancellationRequested)
                    {
                        // The poll has a timeout so the cancellation token is checked again even
                        // when no packets arrive.
                        var waiting = udpClient.Client.Poll(3000 * DEFAULT_DISCOVERY_INTERVAL_MS, SelectMode.SelectRead);
                        if (waiting)
                        {
                            // Receive the UDP packet
                            UdpReceiveResult result = await udpClient.ReceiveAsync().ConfigureAwait(false);

                            var iris = GetFastecCameraInfo(result);
                            if (iris != null && _discoveredCameras.TryAdd(iris.IPEndPoint.Address, iris))
                                _cameraDiscovered?.Invoke(iris);
                        }
                    }
                }
            }
            catch (SocketException ex)
            {
                // 10048: address already in use
                if (ex.NativeErrorCode == 10048)
                    LogString($"{nameof(ListenForDiscoveryMessagesAsync)}: Retrying bind after address-in-use error");
                else
                    LogString($"{nameof(ListenForDiscoveryMessagesAsync)}: Error - {ex.Message}");

                await Task.Delay(500, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                LogString($"{nameof(ListenForDiscoveryMessagesAsync)}: Error - {ex.Message}");
                await Task.Delay(1000, cancellationToken).ConfigureAwait(false);
            }
        }
    }

    static IrisMA GetFastecCameraInfo(UdpReceiveResult result, IPAddress localAddress = null)
    {
        // Minimum valid discovery response receivedis 256; Anything less is ignored
        if (result.Buffer.Length < 256)
            return null;

        // Basic validation - if it doesn't have Command = 3 and RequestId = _DISCOVERY_REQUEST_CODE then we should first ignore it
        GigeDiscoveryResponse discoveryResponsePartial = GigeDiscoveryResponse.Parse(result.Buffer);
        if (discoveryResponsePartial == null) // not enough buffer or something else is wrong
            return null;
        // The size check requires at least 256 bytes, and the parsed length field must be exactly
        // 249. Anything else is ignored.
        if (discoveryResponsePartial.Length != 249)  // Basic validation - if length is incorrect, ignore it
            return null;
        // Replies to an earlier request ID are stale and are dropped.
        if (discoveryResponsePartial.RequestId != DiscoveryMessageBuilder.CurrentRequestId)
            return null;
        if (discoveryResponsePartial.Command != 3)
            return null;

        // If format still matches, but camera is IRIS reply, then match and add camera to list
        // ManufacturerName == FASTEC, ModelName starts with HS5, ModelName contains Q but not C
        if ((discoveryResponsePartial.ManufacturerName != "FASTEC") ||
            (!discoveryResponsePartial.ModelName.StartsWith("HS5")) ||
            (!discoveryResponsePartial.ModelName.Contains("Q")) ||
            (discoveryResponsePartial.ModelName.Contains("C")))
            return null;

        return GetOrCreateDiscoveredInstance(result.RemoteEndPoint, discoveryResponsePartial, localAddress);
    }

    static IPAddress GetDiscoveryReceiveAddress(System.Net.Sockets.IPPacketInformation packet)
    {
        foreach (var networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
        {
            if (!networkInterface.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4))
                continue;

            var ipProperties = networkInterface.GetIPProperties();
            // The interface is matched by its IPv4 index from the packet info. The exact packet
            // address is preferred. A sole IPv4 address is the fallback, and anything ambiguous
            // returns null.
            if (ipProperties.GetIPv4Properties()?.Index != packet.Interface)
                continue;

            var ipv4Addresses = ipProperties.UnicastAddresses
                .Where(address => address.Address.AddressFamily == AddressFamily.InterNetwork)
                .ToArray();
            var localAddress = ipv4Addresses.FirstOrDefault(address => address.Address.Equals(packet.Address));
            if (localAddress != null)
                return localAddress.Address;

            return ipv4Addresses.Length == 1 ? ipv4Addresses[0].Address : null;
        }

        return null;
    }

    /// <summary>
    /// Updates this instance for a new IP address
    /// </summary>
    /// <param name="newEndpoint">The new IP endpoint</param>
    /// <returns>True if updated, False if not (same address)</returns>
    /// <exception cref="ArgumentNullException">Thrown when newEndpoint is null</exception>
    bool UpdateIPEndPoint(IPEndPoint newEndpoint)
    {
        if (newEndpoint == null)
            throw new ArgumentNullException(nameof(newEndpoint));

        // Only the address is compared, so a port-only change returns false and leaves the
        // endpoint as it is.
        if (newEndpoint.Address.Equals(this.IPEndPoint.Address))
            return false;

        LogString($"Updating IP address for camera {this.CameraInfo.SerialNumber} from {this.IPEndPoint.Address} to {newEndpoint.Address}");
        this.IPEndPoint = newEndpoint;
        return true;
    }
    #endregion
}

#pragma warning restore CA2101 // P/Invoke parameter marshaling attributes
