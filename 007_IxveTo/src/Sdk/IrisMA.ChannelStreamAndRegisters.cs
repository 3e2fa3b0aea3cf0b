using IxveTo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Net;
using IxveTo.grpc;
using static IxveTo.grpc.QUAVIREXCameraService;

using Grpc.Core;
using System.Threading;
using Google.Protobuf;
using TimeZoneConverter;
using Microsoft.VisualBasic;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Grpc.Core.Interceptors;
using System.Security.Principal;

namespace IxveTo.Sdk
{
    public partial class IrisMA : IIxveTo, IDisposable
    {

        private (FirmwareHistoryEntry Entry, string PackagePath, string ErrorMessage) SelectOfflineFirmwarePackage(
            FirmwareManifest manifest,
            string packageDirectoryPath,
            string hardwareId,
            Version camVersion)
        {
            var matches = new List<(FirmwareHistoryEntry Entry, string Path)>();

            foreach (var entry in manifest?.History ?? Array.Empty<FirmwareHistoryEntry>())
            {
                if (entry is null)
                {
                    continue;
                }

                var compatibleManifest = new FirmwareManifest
                {
                    History = new[] { entry }
                };
                // Each entry is tested alone by wrapping it in a one-entry manifest, so every
                // compatible entry is considered rather than only the single best one.
                if (GetBestCompatibleFirmwareEntry(compatibleManifest, hardwareId, camVersion, GetPreferredFirmwareManifestReleaseTrack()) is null)
                {
                    continue;
                }

                // The expected archive name is always a candidate; a name taken from the entry URL
                // is added too. The case-insensitive set stops the same file from being counted
                // twice when both names agree.
                var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    "iris-ixveto_" + entry.Version + ".tar.xz"
                };

                if (!string.IsNullOrWhiteSpace(entry.Url))
                {
                    var uri = Uri.TryCreate(entry.Url, UriKind.Absolute, out var absoluteUri)
                        ? absoluteUri.AbsolutePath
                        : entry.Url.Split('?', '#')[0];
                    var urlName = Path.GetFileName(Uri.UnescapeDataString(uri));
                    if (!string.IsNullOrWhiteSpace(urlName))
                    {
                        names.Add(urlName);
                    }
                }

                foreach (var name in names)
                {
                    var candidate = Path.Combine(packageDirectoryPath, name);
                    var fileInfo = new FileInfo(candidate);
                    // An empty file does not count as a match, so a truncated zero-byte download
                    // cannot be chosen.
                    if (fileInfo.Exists && fileInfo.Length > 0)
                    {
                        matches.Add((entry, candidate));
                    }
                }
            }

            if (matches.Count == 0)
            {
                return (null, null, "No local firmware archive matches a compatible entry in firmware_manifest.json. Use a complete release bundle for this camera and application.");
            }

            // More than one match is refused, not ranked. This covers two compatible entries and
            // also one entry whose two names both exist as files, so the folder must hold exactly
            // one release.
            if (matches.Count > 1)
            {
                return (null, null, "The offline folder contains multiple matching firmware archives or manifest entries. Use a separate folder containing one release archive and its firmware_manifest.json.");
            }

            return (matches[0].Entry, matches[0].Path, null);
        }

        // Repeated copy: UpdateFwOfflineAsync of IrisMA.NotificationsStopAndOfflineUpdate.cs is built.
#if IXVETO_REPEATED_COPY
        public async Task<(bool Done, string Message)> UpdateFwOfflineAsync(string packageDirectoryPath, CancellationToken cancellationToken)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                var updateFw = true;

                if (string.IsNullOrWhiteSpace(packageDirectoryPath) || !Directory.Exists(packageDirectoryPath))
                {
                    return (false, $"Firmware package folder is not available: {packageDirectoryPath}");
                }

                var manifestPath = Path.Combine(packageDirectoryPath, "firmware_manifest.json");
                FirmwareManifest manifest;
                try
                {
                    manifest = JsonConvert.DeserializeObject<FirmwareManifest>(await File.ReadAllTextAsync(manifestPath, cancellationToken).ConfigureAwait(false))
                        ?? throw new InvalidOperationException("firmware_manifest.json is empty.");
                }
                catch (Exception ex) when (ex is ArgumentException or IOException or JsonException or UnauthorizedAccessException)
                {
                    return (false, $"The firmware manifest could not be read: {ex.Message}");
                }

                var hardwareId = await GetHardwareIdAsync().ConfigureAwait(false);
                // A hardware id of "0" is treated the same as a missing one and the update stops
                // before anything is sent to the camera.
                if (string.IsNullOrWhiteSpace(hardwareId) || hardwareId == "0")
                {
                    return (false, "Camera hardware ID could not be read. Reconnect to the camera before updating.");
                }

                var camVersionJson = await GetRegisterValueAsync("FIRMWARE_VERSION", defaultReturnZero: true).ConfigureAwait(false);
                Version camVersion;
                try
                {
                    camVersion = ParseFirmwareVersion(GetFieldValue(camVersionJson, "FIRMWARE_VERSION"));
                }
                catch (Exception ex) when (ex is ArgumentException or KeyNotFoundException)
                {
                    return (false, $"The camera firmware version could not be read: {ex.Message}");
                }
                cancellationToken.ThrowIfCancellationRequested();

                var selectedPackage = SelectOfflineFirmwarePackage(manifest, packageDirectoryPath, hardwareId, camVersion);
                if (selectedPackage.Entry is null || selectedPackage.PackagePath is null)
                {
                    return (false, selectedPackage.ErrorMessage ?? "No compatible local firmware package was found. Use a complete release bundle for this camera and application.");
                }

                LogString($"INFO  -  Hardware ID: {hardwareId}, Camera FW Version: {camVersion}");

                Version virtualVersion = string.IsNullOrWhiteSpace(selectedPackage.Entry.MQVersion)
                    ? new Version(0, 0, 0, 0)
                    : new Version(selectedPackage.Entry.MQVersion);

                Version selectedVersion = camVersion >= virtualVersion? camVersion : virtualVersion;

                // When the versions are equal nothing is pushed, yet the method still reports
                // success.
                if (selectedVersion == camVersion) {
                    LogString($"INFO  -  Found compatible firmware (v{selectedPackage.Entry.Version}), but camera firmware ({camVersion}) is newer or equal.. skipping update");
                    updateFw = false;
                } else {
                    LogString($"INFO  -  Found compatible firmware (v{selectedPackage.Entry.Version}) updating to v{virtualVersion} first for necessary virtual steps, then you may update to the latest firmware later.");
                }

                var packagePath = selectedPackage.PackagePath;
                var packageLength = new FileInfo(packagePath).Length;
                LogString($"INFO  -  Using local firmware package '{packagePath}' ({packageLength} bytes).");
                cancellationToken.ThrowIfCancellationRequested();

                if (updateFw)
                {
                    var push = await PushFwAsync(packagePath, cancellationToken).ConfigureAwait(false);
                    if (!push.Done)
                    {
                        return (false, $"Failed to push firmware: {push.Message}");
                    }
                    cancellationToken.ThrowIfCancellationRequested();
                    // The one-second pause between the push and the upgrade is not cancellable;
                    // cancellation is only checked before and after it.
                    await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
                    var upgrade = await UpgradeFwAsync(cancellationToken).ConfigureAwait(false);
                    if (!upgrade.Done)
                    {
                        return (false, $"Failed to upgrade firmware: {upgrade.Message}");
                    }
                }

                cancellationToken.ThrowIfCancellationRequested();

                return (true, "Camera firmware updated successfully! Proceed to use/reboot");

            }
            catch (OperationCanceledException)
            {
                return (false, "User Cancelled");
            }
            catch (Exception ex)
            {
                return (false, $"Error occurred while updating firmware: {ex.Message}");
            }
        }
#endif

        public async Task<IxveTo.grpc.UploadLicenseResponse> UploadLicenseFilesAsync(string filePath, CancellationToken cancellationToken)
        {
            LogStringWMethodName(nameof(UploadLicenseFilesAsync), "Uploading license file to camera via gRPC...");

            if (_camera_server_client is null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("A license file path is required.", nameof(filePath));
            }

            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("License file not found.", filePath);
            }

            var signaturePath = GetLicenseSignaturePath(filePath);
            if (!File.Exists(signaturePath))
            {
                throw new FileNotFoundException("License signature file not found.", signaturePath);
            }


            using var call = _camera_server_client.UploadLicense();
            // One 64 KiB buffer is shared by both files; this works only because the files are
            // uploaded one after the other.
            var buffer = new byte[64 * 1024];
            // The response task is captured before any writes so it can be awaited on both the
            // normal path and the early-end path.
            var responseTask = call.ResponseAsync;

            try
            {
                // The licence is sent before its signature, under fixed remote names, on one
                // client stream, and the stream is completed only after both files. A failing
                // write on either file ends the whole upload.
                await UploadLicenseFileAsync(call.RequestStream, filePath, "fi_lic.conf", buffer, cancellationToken).ConfigureAwait(false);
                await UploadLicenseFileAsync(call.RequestStream, signaturePath, "fi_lic.conf.sig", buffer, cancellationToken).ConfigureAwait(false);
                await call.RequestStream.CompleteAsync().ConfigureAwait(false);
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.OK)
            {
                try
                {
                    return await responseTask.ConfigureAwait(false);
                }
                catch (RpcException)
                {
                    throw new InvalidOperationException(
                        "The camera ended the license upload before accepting both files. " +
                        "Its installed camera-server version may not support license uploads.",
                        ex);
                }
            }

            var response = await responseTask.ConfigureAwait(false);
            // The wait for a reboot happens only when the camera both accepted and validated the
            // licence.
            if (response.Success && response.LicenseValid)
            {
                await WaitForRebootAsync(cancellationToken).ConfigureAwait(false);
            }

            return response;
        }

        private static string GetLicenseSignaturePath(string licensePath)
        {
            return licensePath + ".sig";
        }

        private static async Task UploadLicenseFileAsync(
            IClientStreamWriter<LicenseFileChunk> requestStream,
            string localPath,
            string remoteFilename,
            byte[] buffer,
            CancellationToken cancellationToken)
        {
            using var fileStream = new FileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            long totalBytes = fileStream.Length;
            long bytesUploaded = 0;

            int bytesRead;
            while ((bytesRead = await fileStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();
                bytesUploaded += bytesRead;

                await requestStream.WriteAsync(new LicenseFileChunk
                {
                    Data = ByteString.CopyFrom(buffer, 0, bytesRead),
                    Filename = remoteFilename,
                    IsLast = bytesUploaded >= totalBytes
                }).ConfigureAwait(false);
            }
        }

        private static ulong CreatePipingClientInstanceId()
        {
            // A random 64-bit id taken from a new GUID; zero is remapped to 1 because a zero
            // client instance id is treated as "use the default" by ResolvePipingClientInstanceId.
            ulong instanceId = BitConverter.ToUInt64(Guid.NewGuid().ToByteArray(), 0);
            return instanceId == 0 ? 1UL : instanceId;
        }

        private ulong ResolvePipingClientInstanceId(ulong clientInstanceId)
        {
            return clientInstanceId != 0 ? clientInstanceId : _pipingClientInstanceId;
        }

        private ulong NextPipingRequestId()
        {
            // Interlocked keeps ids unique across threads. Zero is skipped so a request id never
            // reads as unset; once the long counter wraps negative, the cast to ulong still yields
            // a nonzero value.
            long requestId = Interlocked.Increment(ref _nextPipingRequestId);
            return requestId == 0 ? 1UL : (ulong)requestId;
        }

        private static void LogStringWMethodName(string methodName, string message)
        {
            LogString($"{methodName}: {message}");
        }

        private static void LogString(string message)
        {
        }

        private void LogServerString(string message)
        {
        }

        private void LogTelemetryString(string message)
        {
        }

        private bool MonitorSeesConnection
        {
            get => _monitorSeesConnection;

            set
            {
                // The connect log is written only on a false-to-true change, so repeated Ready
                // reports do not log again.
                if (!_monitorSeesConnection && value)
                {
                    LogString($"Connection monitor: Camera connected");
                }
                _monitorSeesConnection = value;
            }
        }

        private void InitializeChannelAndClient()
        {
            // Grpc.Core's native transport: Grpc.Net.Client needs WinHTTP on .NET Framework, which Mono lacks.
            _channel = new Channel(IPEndPoint.Address.ToString(), GRPC_PORT, ChannelCredentials.Insecure, new[]
            {
                new ChannelOption(ChannelOptions.MaxSendMessageLength, 100 * 1024 * 1024),
                new ChannelOption(ChannelOptions.MaxReceiveMessageLength, 100 * 1024 * 1024)
            });

            _pipingCallInvoker = new PipingModeCallInvoker(_channel.CreateCallInvoker());

            _camera_server_client = new QUAVIREXCameraServiceClient(_pipingCallInvoker);
        }

        private ChannelState GetChannelState(Channel channel)
        {
            return channel.State;
        }

        private void DisposeChannel(Channel channel)
        {
            _ = channel.ShutdownAsync();
        }

        private void StartConnectionMonitor()
        {
            if (_cameraIsShuttingDown)
            {
                return;
            }

            // A monitor that is already running is cancelled before the new one starts, so only
            // one monitor acts on the current channel.
            _connectionMonitorCts?.Cancel();
            _connectionMonitorCts = new CancellationTokenSource();

            _connectionMonitorTask = MonitorChannelStateAsync(_connectionMonitorCts.Token);
        }

        private async Task MonitorChannelStateAsync(CancellationToken token)
        {
            // The channel and transport are captured at start so that this monitor can tell when
            // it has been replaced and stop acting.
            var channel = _channel;
            try
            {
                // The first state waited on is Connecting, so the first observed change, such as
                // Ready, gets reported.
                var lastState = ChannelState.Connecting;
                // An infinite delay bound to the token acts as the cancellation signal that
                // WhenAny races against the state change.
                var cancellationTask = Task.Delay(Timeout.Infinite, token);

                while (true)
                {
                    var stateChangedTask = channel.WaitForStateChangedAsync(lastState);

                    var completedTask = await Task.WhenAny(stateChangedTask, cancellationTask).ConfigureAwait(false);

                    if (completedTask != stateChangedTask)
                    {
                        // Task completed because token was cancelled
                        LogStringWMethodName(nameof(MonitorChannelStateAsync), $"Connection Monitor cancelled");
                        return;
                    }

                    try
                    {
                        await stateChangedTask.ConfigureAwait(false);
                    }
                    catch
                    {
                        // A disconnected state may be the state transition being observed; still
                        // sample once and report the actual current connectivity state.
                    }

                    token.ThrowIfCancellationRequested();
                    // After a reconnect a newer monitor owns the new channel; the old one leaves
                    // without touching shared state.
                    if (!ReferenceEquals(channel, _channel))
                    {
                        // This monitor belongs to a channel that has already been replaced.
                        return;
                    }

                    var currentState = channel.State;
                    if (currentState != lastState)
                    {
                        LogStringWMethodName(nameof(MonitorChannelStateAsync), $"State changed: {lastState} -> {currentState}");

                        if (currentState == ChannelState.Shutdown
                                || currentState == ChannelState.TransientFailure
                                || currentState == ChannelState.Idle)
                        {
                            // During a reboot or shutdown a channel drop is expected, so it is not
                            // reported as a lost connection.
                            if (!_cameraIsRebooting && !_cameraIsShuttingDown)
                            {
                                MonitorSeesConnection = false;
                                _cameraState.IsConnected = false;
                                try
                                {
                                    OnServerConnectionError?.Invoke($"Camera connection lost: Channel state changed to {currentState}");
                                }
                                catch (Exception ex)
                                {
                                    LogStringWMethodName(nameof(MonitorChannelStateAsync), $"Error occurred invoking {nameof(OnServerConnectionError)} event: {ex}");
                                }
                            }
                        }
                        else if (currentState == ChannelState.Ready)
                        {
                            MonitorSeesConnection = true;
                            _cameraState.IsConnected = true;
                            // Notifications and image bursts cancel their RPCs when the channel
                            // fails. Restart those logical subscriptions once the channel is usable.
                            await RestoreStreamSubscriptionsAsync().ConfigureAwait(false);
                        }
                        lastState = currentState;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                LogStringWMethodName(nameof(MonitorChannelStateAsync), $"Connection Monitor cancelled");
            }
            catch (Exception ex)
            {
                LogStringWMethodName(nameof(MonitorChannelStateAsync), $"Monitor loop crashed: {ex}");
            }
        }

        private string HandleServerError(string methodName, string statusCode, string? errorMessage = null, OnErrorDelegate errorEvent = null)
        {
            errorMessage = string.IsNullOrEmpty(errorMessage) ? "Unspecified" : errorMessage;
            // When no handler is passed, OnServerError is used; the same default-to-event rule
            // holds in HandleRpcError and HandleUnexpectedError.
            errorEvent ??= OnServerError;

            // A numeric status is replaced by its name. Note that gigeCode is left at 0 when
            // parsing fails, so the 32774 check below is then false.
            if (uint.TryParse(statusCode, out uint gigeCode))
            {
                statusCode = GigeMsg.StatusNameFromCode(gigeCode);
            }

            string fullServerErrorMessage = "SERVER ERROR - " + methodName + ": " + string.Format(_serverErrorFormatString, statusCode, errorMessage);

            // If the code is 32774, we try to get the Camera State for diagnostics
            if (gigeCode == 32774u && methodName != "GetCameraStateAsync")
            {
                // The event is raised off the caller's thread. The returned string never includes
                // the camera state, since that is only added inside the background task.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        var camState = await GetCameraStateAsync().ConfigureAwait(false);
                        string stateName = GigeMsg.CameraStateNameFromCode(camState);
                        fullServerErrorMessage = fullServerErrorMessage + " (Camera State: " + stateName + ")";
                    }
                    catch { }

                    LogString(fullServerErrorMessage);
                    errorEvent?.Invoke(fullServerErrorMessage);
                });
            }
            else
            {
                LogString(fullServerErrorMessage);
                _ = Task.Run(() =>
                {
                    if (errorEvent is not null)
                    {
                        errorEvent.Invoke(fullServerErrorMessage);
                    }
                });
            }

            return fullServerErrorMessage;
        }

        private void HandleRpcError(string methodName, RpcException ex, OnErrorDelegate errorEvent = null)
        {
            // RPC errors during a reboot or shutdown are dropped entirely, with no log and no
            // event.
            if (_cameraIsRebooting || _cameraIsShuttingDown)
            {
                return;
            }

            string errorMessage = $"{ex.Status.Detail} - {ex}";
            errorEvent ??= OnRPCError;
            string rpcErrorString = "RPC ERROR - " + methodName + ": " + errorMessage;
            LogString(rpcErrorString);
            _ = Task.Run(() =>
            {
                if (errorEvent is not null)
                {
                    errorEvent.Invoke(rpcErrorString);
                }
            });
        }

        private void HandleUnexpectedError(string methodName, string errorMessage, OnErrorDelegate errorEvent = null)
        {
            errorMessage = string.IsNullOrEmpty(errorMessage) ? "Unspecified" : errorMessage;
            errorEvent ??= OnUnknownError;
            string completeErrorMessage = "UNKNOWN ERROR - " + methodName + ": " + errorMessage;
            LogString(completeErrorMessage);
            _ = Task.Run(() =>
            {
                if (errorEvent is not null)
                {
                    errorEvent.Invoke(completeErrorMessage);
                }
            });
        }

        private async Task<bool> StartLiveStreamAsync()
        {
            // Start and stop commands are serialised. The wait uses the instance token, so it
            // throws once the instance is cancelled.
            await _liveStreamCommands.WaitAsync(_instanceCts.Token).ConfigureAwait(false);
            try
            {
                if (disposedValue || _instanceCts.IsCancellationRequested)
                {
                    return false;
                }

                if (_camera_server_client is null)
                {
                    throw new EntryPointNotFoundException("Not connected to camera server.");
                }

                // This operation reasserts both logical subscriptions.
                _imageSubscriptionWanted = true;
                _notificationSubscriptionWanted = true;
                _streamStopRequested = false;

                await RestoreStreamSubscriptionsAsync().ConfigureAwait(false);
                // A stop that ran during the restore, or a disposal, makes the start return false
                // before any registers are written.
                if (disposedValue || _instanceCts.IsCancellationRequested
                    || !_imageSubscriptionWanted || _streamStopRequested)
                {
                    return false;
                }

                return await WriteCameraLiveRegistersAsync(nameof(StartLiveStreamAsync))
                    .ConfigureAwait(false);
            }
            finally
            {
                _liveStreamCommands.Release();
            }
        }

        private async Task<bool> WaitForSubscriptionRetryAsync(int failures, CancellationToken token)
        {
            if (failures > 5 || token.IsCancellationRequested || disposedValue)
            {
                return false;
            }

            // Recovery delays are serialised, so concurrent subscriptions retrying at once queue
            // behind each other rather than all waking together.
            await _subscriptionRecovery.WaitAsync(token).ConfigureAwait(false);
            try
            {
                // Backoff doubles per failure from 250 ms: failures 1..5 give 250, 500, 1000,
                // 2000, 4000 ms. A sixth failure returns false before any wait, and a failures
                // value of 0 or less would make the shift count negative, so callers pass 1 or
                // more.
                await _subscriptionDelayAsync(TimeSpan.FromMilliseconds(250 * (1 << (failures - 1))), token)
                    .ConfigureAwait(false);
                return !token.IsCancellationRequested && !disposedValue;
            }
            finally
            {
                _subscriptionRecovery.Release();
            }
        }

        private static bool IsRecoverableStreamError(RpcException error)
        {
            return error.StatusCode == StatusCode.Unavailable
                || error.StatusCode == StatusCode.Internal
                || error.StatusCode == StatusCode.Unknown
                || error.StatusCode == StatusCode.DeadlineExceeded
                || error.StatusCode == StatusCode.Cancelled;
        }

        private async Task RestoreStreamSubscriptionsAsync()
        {
            while (true)
            {
                Task waitFor = null;
                // Each pass decides what to start while holding the lifecycle lock. Any wait on an
                // older stream happens after the lock is released, then the loop checks again.
                await _subscriptionLifecycle.WaitAsync().ConfigureAwait(false);
                try
                {
                    if (disposedValue || _instanceCts.IsCancellationRequested || _camera_server_client is null)
                    {
                        return;
                    }

                    if (_notificationSubscriptionWanted)
                    {
                        // The processor owns all live orchestration effects, so it must be running
                        // exactly when a logical notification subscription is wanted.
                        if (_notificationProcessorTask is null || _notificationProcessorTask.IsCompleted)
                        {
                            StartNotificationProcessor();
                        }
                        if (_listenForNotificationsTask is null || _listenForNotificationsTask.IsCompleted)
                        {
                            StartNotificationListener();
                        }
                    }

                    if (_imageSubscriptionWanted && !_streamStopRequested)
                    {
                        if (_imageStopCompletion is not null && !_imageStopCompletion.Task.IsCompleted)
                        {
                            // The shared RPC must wait until its preceding drain is not only flushed,
                            // but the reader has observed this completion-token request.
                            waitFor = _imageStopCompletion.Task;
                        }
                        else if ((_streamImagesCts?.IsCancellationRequested ?? false)
                            && _streamImagesTask is not null && !_streamImagesTask.IsCompleted)
                        {
                            // A previous burst requested ownership but has not yet fully unwound.
                            // Starting now could leave that same burst as restored ownership.
                            waitFor = _streamImagesTask;
                        }
                        else if (_streamImagesTask is null || _streamImagesTask.IsCompleted)
                        {
                            // The previous token source is cancelled before it is replaced so no
                            // earlier burst keeps running alongside the new one.
                            _streamImagesCts?.Cancel();
                            var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(_instanceCts.Token);
                            _streamImagesCts = tokenSource;
                            // Fresh stop signals are created for each stream, so a stop only
                            // affects the stream that was running when it was requested.
                            _streamStopSignal = new TaskCompletionSource<bool>(
                                TaskCreationOptions.RunContinuationsAsynchronously);
                            _streamStopWriteCompleted = new TaskCompletionSource<bool>(
                                TaskCreationOptions.RunContinuationsAsynchronously);
                            _streamImagesTask = Task.Run(
                                () => StreamImageDataAsync(tokenSource.Token));
                        }
                    }
                }
                finally
                {
                    _subscriptionLifecycle.Release();
                }

                if (waitFor is null)
                {
                    return;
                }

                await waitFor.ConfigureAwait(false);
            }
        }

        private async Task<bool> WriteCameraLiveRegistersAsync(string caller)
        {
            List<(uint regAddress, uint regValue)> writes = new List<(uint regAddress, uint regValue)>
            {
                (0xD310, 1),
                (0xE930, 50),
                (0xC294, 1),
                (0xD314, 1)
            };

            JsonResponse response = await WriteRegistersAsync(writes, caller).ConfigureAwait(false);
            var parsedResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            // Success means the camera answered with status 0. The -1 status used for failed
            // writes, or for an empty list, gives false.
            return parsedResponse["status"].ToString() == 0.ToString();
        }

        // Repeated copy: StopLiveStreamAsync of IrisMA.NotificationsStopAndOfflineUpdate.cs is built (it drives _imageStopCompletion, which RestoreStreamSubscriptionsAsync waits on); StopLiveStreamCoreAsync served only this copy.
#if IXVETO_REPEATED_COPY
        private async Task<bool> StopLiveStreamAsync(bool waitForImageTask = true)
        {
            // The emergency path skips the command lock and also skips waiting for the image
            // stream's write to finish.
            if (!waitForImageTask)
            {
                // The public Dispose path is synchronous (IDisposable.Dispose cannot await).
                // A timed-out gRPC stream write can keep this lock acquisition pending while
                // Dispose asks the camera to stop, so an emergency stop must not wait for it.
                return await StopLiveStreamCoreAsync(waitForImageTask: false).ConfigureAwait(false);
            }

            await _liveStreamCommands.WaitAsync().ConfigureAwait(false);
            try
            {
                return await StopLiveStreamCoreAsync(waitForImageTask: true).ConfigureAwait(false);
            }
            finally
            {
                _liveStreamCommands.Release();
            }
        }
#endif

        // Served only the repeated StopLiveStreamAsync above.
#if IXVETO_REPEATED_COPY
        private async Task<bool> StopLiveStreamCoreAsync(bool waitForImageTask)
        {
            // The subscription flags are cleared first, so a restore that runs at the same time
            // sees that the stream is no longer wanted.
            _imageSubscriptionWanted = false;
            _notificationSubscriptionWanted = false;
            _streamStopRequested = true;
            try
            {
                var regWritesValues = new List<(uint regAdrress, uint regValue)>
            {
                (REG_RESP_GEN_HB_CTL, 0),
                (REG_REPORT_BPU_FAULTS_CTL, 0)
            };

                if (_streamImagesTask is not null)
                {
                    TaskCompletionSource<bool> completion;
                    CancellationTokenSource cts;
                    Task writeCompleted;
                    await _subscriptionLifecycle.WaitAsync().ConfigureAwait(false);
                    try
                    {
                        // Request disablement before waiting for the reader to vacate the lifecycle
                        // lock. Without this early explicit request, the reader may choose
                        // replacement-stream shutdown semantics and skip the wire FIN/half-close.
                        cts = _streamImagesCts;
                        completion = _streamStopSignal;
                        if (cts is not null && completion is not null)
                        {
                            cts.Cancel();
                            completion.TrySetResult(true);
                        }
                        // When no stop-write signal exists, this completes at once, so the wait
                        // below cannot hang.
                        writeCompleted = _streamStopWriteCompleted?.Task ?? Task.CompletedTask;

                        // The stream-status register is turned off while the lifecycle lock is
                        // still held, after the reader has been signalled.
                        regWritesValues.Add((REG_RESP_GEN_LSTR_STS_CTL, 0));
                        await WriteRegistersAsync(regWritesValues, nameof(StopLiveStreamCoreAsync))
                            .ConfigureAwait(false);
                        if (waitForImageTask)
                        {
                            await writeCompleted.ConfigureAwait(false);
                        }
                    }
                    finally
                    {
                        _subscriptionLifecycle.Release();
                    }

                    if (waitForImageTask)
                    {
                        // cts is assigned under the lock and may be null here, in which case this
                        // call throws and the stop returns false.
                        await cts.CancelAsync().ConfigureAwait(false);

                        // Once the wire flush is known, observe terminal reader/call status outside
                        // the lifecycle lock so the reader can release its lifecycle ownership.
                        var pendingImageStream = _streamImagesTask;
                        if (pendingImageStream is not null)
                        {
                            await pendingImageStream.ConfigureAwait(false);
                        }
                    }
                }
                else
                {
                    regWritesValues.Add((REG_RESP_GEN_LSTR_STS_CTL, 0));

                    await WriteRegistersAsync(regWritesValues, nameof(StopLiveStreamCoreAsync)).ConfigureAwait(false);
                }

                return true;
            }
            catch (Exception)
            {
                // Any failure becomes false; the finally block still clears all stream state.
                return false;
            }
            finally
            {
                // Publish disablement before broad RPC cancellation can complete. A caller that
                // wakes on cancellation and queues StartLiveStreamAsync cannot then restore a
                // subscription while this stop operation is itself still in progress.
                var completion = _streamStopSignal;
                var cancellationSource = _streamImagesCts;
                if (cancellationSource is not null && completion is not null)
                {
                    await cancellationSource.CancelAsync().ConfigureAwait(false);
                    completion.TrySetResult(true);
                }

                // The stream state is cleared even when the stop failed, so the next start always
                // begins a new stream.
                _streamImagesTask = null;
                // Disposal retires the per-instance CTS. Keep it valid for DisconnectAsync and
                // other instance-owned RPCs that are routed through Dispose.
                if (!disposedValue)
                {
                    _streamImagesCts = null;
                }
                _streamStopSignal = null;
                _imageStopCompletion = null;
            }
        }
#endif

        private async Task<bool> DisconnectStreamersAsync()
        {
            LogStringWMethodName(nameof(DisconnectStreamersAsync), "entered");
            // The notification processor is stopped before its listener, and the image stream is
            // stopped last; each one is awaited so none is left running.
            if (_notificationProcessorTask is not null)
            {
                _notificationProcessorCts?.Cancel();
                await _notificationProcessorTask.ConfigureAwait(false);
                _notificationProcessorTask = null;
            }
            if (_listenForNotificationsTask is not null)
            {
                _notificationListenerCts?.Cancel();
                await _listenForNotificationsTask.ConfigureAwait(false);
                _listenForNotificationsTask = null;
            }

            if (_streamImagesTask is not null)
            {
                _streamImagesCts?.Cancel();
                await _streamImagesTask.ConfigureAwait(false);
                _streamImagesTask = null;
            }

            LogStringWMethodName(nameof(DisconnectStreamersAsync), "exited");
            return true;
        }

        private async Task<bool> CloseClientAndShutdownChannelAsync()
        {
            // The call invoker is closed before the client is dropped and the channel disposed, so
            // calls in progress end before the transport goes away.
            if (_pipingCallInvoker is not null)
            {
                await _pipingCallInvoker.CloseAsync().ConfigureAwait(false);
            }

            LogStringWMethodName(nameof(CloseClientAndShutdownChannelAsync), "Entered");

            if (_camera_server_client is not null)
            {
                _camera_server_client = null;
            }

            if (_channel is not null)
            {
                try
                {
                    // A failure while disposing is only logged; _channel is cleared in every case
                    // so that it is never disposed twice.
                    DisposeChannel(_channel);
                    LogStringWMethodName(nameof(CloseClientAndShutdownChannelAsync), "Shutdown channel");
                }
                catch (Exception ex)
                {
                    LogStringWMethodName(nameof(CloseClientAndShutdownChannelAsync), "Error during channel shutdown: " + ex.Message);
                }
                finally
                {
                    _channel = null;
                }
            }

            return true;
        }

        private async Task<bool> ResetCameraStateAsync()
        {
            try
            {
                if (!await SetFansAsync(true).ConfigureAwait(false))
                {
                    return false;
                }

                if (!await StopLiveDisplacementAsync(allowUnsupported: true).ConfigureAwait(false))
                {
                    return false;
                }

                // The probe read is allowed to report the register as unsupported. It returns null
                // when the camera lacks the register, and the live MA reset is then skipped rather
                // than failing.
                var probeResponse = await ReadRegisterAsync(
                    0xB100,
                    allowUnsupported: true).ConfigureAwait(false);

                if (probeResponse is not null
                    && !await SetLiveMAOnAsync(false).ConfigureAwait(false))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(ResetCameraStateAsync), ex.Message, null);
                return false;
            }

            return true;
        }

        private async Task<Dictionary<string, string>> ReadRegisterAsync(
            uint regAddress,
            CancellationToken cancellationToken = default,
            bool allowUnsupported = false)
        {

            try
            {
                var regRequest = new ReadRegisterRequest { RegAddress = regAddress };
                // the deadline triggers a grpc exception if the operation times out
                var jsonResponse = await _camera_server_client.ReadRegisterAsync(regRequest, cancellationToken: cancellationToken, deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);
                var parsedResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonResponse.RegValue);
                string status = parsedResponse["status"].ToString();

                if (status != "0")
                {
                    // With allowUnsupported set, status 32769 or 32771 is treated as "register not
                    // present" and null is returned; every other nonzero status throws.
                    if (allowUnsupported && uint.TryParse(status, out uint gigeStatus)
                        && gigeStatus is 32769u or 32771u)
                    {
                        // Camera-server returns the optional reset register's normal wire
                        // encoding when it predates this register. The connection is good and
                        // the reset has no field to read from that older target.
                        _logger?.Information(
                            "Camera {Address} does not support {Register}; skipping its connection reset.",
                            IPEndPoint.Address,
                            GigeMsg.RegNameFromAddr(regAddress));
                        return null;
                    }

                    // Reads throw on failure, while multi-reads return null and writes return
                    // status -1; callers must treat each of these differently.
                    HandleServerError(nameof(ReadRegisterAsync), status);
                    // Rather than relying on the return value, throw
                    // an exception and let callers catch it.
                    throw new ExternalException($"Failed to read register {GigeMsg.RegNameFromAddr(regAddress)}");
                }
                
                // Parse and return fields        
                return ParseFields(jsonResponse.RegValue);
            }
            catch (RpcException ex) when (allowUnsupported && ex.StatusCode == StatusCode.Unimplemented)
            {
                _logger?.Information(
                    "Camera {Address} does not support reading {Register}; skipping its connection reset.",
                    IPEndPoint.Address,
                    GigeMsg.RegNameFromAddr(regAddress));
                return null;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(ReadRegisterAsync), ex);
                throw new ExternalException($"Failed to read register {GigeMsg.RegNameFromAddr(regAddress)}");
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(ReadRegisterAsync), ex.Message);
                throw new ExternalException($"Failed to read register {GigeMsg.RegNameFromAddr(regAddress)}");
            }
        }

        private async Task<Dictionary<string, string>> ReadMultipleRegisterAsync(List<uint> regAddresses)
        {

            try
            {
                var regsRequest = new MultipleRegisterRequest { RegAddresses = { regAddresses } };

                var jsonResponse = await _camera_server_client.ReadMultipleRegisterAsync(regsRequest, cancellationToken: default, deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);
                var parsedResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonResponse.RegValue);
                string status = parsedResponse["status"].ToString();

                if (status != "0")
                {
                    HandleServerError(nameof(ReadMultipleRegisterAsync), status);
                    return null;
                }
                
                // Parse and return fields
                return ParseFields(jsonResponse.RegValue);
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(ReadMultipleRegisterAsync), ex);
                return null;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(ReadMultipleRegisterAsync), ex.Message);
                return null;
            }


        }

        private async Task<JsonResponse> WriteRegistersAsync(List<(uint regAdrress, uint regValue)> regsValues, string caller)
        {
            if (_camera_server_client is null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            // An empty or null list sends nothing and returns the same -1 status as a failed
            // write.
            if (regsValues is null || regsValues.Count == 0)
            {
                return new JsonResponse { RegValue = "{\r\n\"status\": \"-1\"}" };
            }

            LogStringWMethodName(nameof(WriteRegistersAsync), $"{caller}: writing " + String.Join(", ", regsValues.Select(rv => $"{GigeMsg.UIntToHexString(rv.regAdrress)}: {rv.regValue}")));

            var regsArray = new JArray();
            foreach (var (regAddress, regValue) in regsValues)
            {
                // Each register goes in its own object keyed by its address in hex, which keeps
                // the write order and allows the same address to appear more than once.
                var regObject = new JObject
                {
                    [GigeMsg.UIntToHexString(regAddress)] = regValue
                };
                regsArray.Add(regObject);
            }

            var bodyObject = new JObject
            {
                ["fields"] = regsArray
            };

            string jsonBody = bodyObject.ToString(Newtonsoft.Json.Formatting.None);

            var request = new WriteRegistersRequest
            {
                WriteString = jsonBody
            };

            JsonResponse resp;

            try
            {
                resp = await _camera_server_client.WriteRegistersAsync(request, cancellationToken: default, deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);
            }
            catch (RpcException rpcEx)
            {
                resp = new JsonResponse { RegValue = "{\r\n\"status\": \"-1\"}" };
                HandleRpcError(nameof(WriteRegistersAsync), rpcEx);
            }
            catch (Exception ex)
            {
                resp = new JsonResponse { RegValue = "{\r\n\"status\": \"-1\"}" };
                HandleUnexpectedError(nameof(WriteRegistersAsync), ex.Message);
            }

            return resp;
        }

        private static string FormatUtcOffset(TimeSpan offset)
        {
            var sign = offset < TimeSpan.Zero ? "-" : "+";
            var abs = offset.Duration();
            // Duration removes the sign so the format shows the absolute value. For example, -5:30
            // becomes "-05:30" and zero becomes "+00:00".
            return $"{sign}{abs:hh\\:mm}";
        }

        /// <summary>
        /// Normalize a timezone id to IANA format when provided a Windows timezone id.
        /// Attempts conversion via TZConvert; if conversion is not possible the original id is returned.
        /// </summary>
        private static string NormalizeTimezoneId(string timezoneId)
        {
            if (string.IsNullOrWhiteSpace(timezoneId))
            {
                return timezoneId;
            }

            // Common UTC aliases
            if (string.Equals(timezoneId, "UTC", StringComparison.OrdinalIgnoreCase))
            {
                return "UTC";
            }

            try
            {
                if (TZConvert.TryWindowsToIana(timezoneId, out var iana) && !string.IsNullOrWhiteSpace(iana))
                {
                    return iana;
                }
            }
            catch
            {
                // No-op: fallthrough to returning original id
            }

            return timezoneId;
        }
    }
}
