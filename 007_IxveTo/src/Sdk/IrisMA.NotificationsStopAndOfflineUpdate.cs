/*
 * Consumes queued notifications on a background loop, checks that their sequence ids arrive in
 * order, and starts a non-waiting live-stream stop when a gap appears. StopLiveStreamAsync uses a
 * short-held lifecycle semaphore to publish one shared stop completion, so concurrent callers
 * either return at once or join the stop already running; the actual stop signals the stream,
 * drains it, cancels it and confirms with a register write. UpdateFwOfflineAsync checks a local
 * package directory and its manifest, selects and validates the firmware file, uploads it and
 * hands off to the reboot wait. WaitForCameraToRebootAsync bounds that wait with both the caller's
 * token and a timeout.
 */
using System.Net.Sockets;
using System.Net.NetworkInformation;
using IxveTo.grpc;
using Newtonsoft.Json;
using Grpc.Core;
using System.Collections.Concurrent;
using Serilog;
using Logger = Serilog.Log;
using Google.Protobuf;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;
using System.Net.Http;
using System.Buffers.Binary;
using System.Security.Cryptography;

namespace IxveTo.Sdk
{
    public partial class IrisMA : IIxveTo
    {
        private async Task ProcessNotificationsAsync(CancellationToken token)
        {
            LogStringWMethodName(nameof(ProcessNotificationsAsync), $"starting");
            // When the token is cancelled, the registration releases the semaphore once. The
            // registration is disposed when the method exits.
            using var cancellationTokenRegistration = token.Register(() => _notificationSemaphore?.Release());
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // One wake-up drains the whole queue, so several notifications may be handled
                    // per release, and a surplus release just gives an empty pass.
                    await _notificationSemaphore.WaitAsync(token).ConfigureAwait(false);
                    while (_notificationQueue.TryDequeue(out var notification))
                    {
                        try
                        {
                            if (notification.StartsSubscription)
                            {
                                _isFirstSequenceSet = false; // Reset sequence expectation for new streaming session
                            }

                            // The first notification after a reset sets the baseline, so its id
                            // always matches the check below.
                            if (!_isFirstSequenceSet)
                            {
                                _expectedSequenceId = notification.SequencId;
                                _isFirstSequenceSet = true;
                                LogStringWMethodName(nameof(ProcessNotificationsAsync), $"Received first notification {_expectedSequenceId}");
                            }

                            // The post-increment compares first and then advances. For example,
                            // with an expected id of 5 and a received id of 7, the check fails,
                            // _expectedSequenceId becomes 6 and the log reports "Expected 5". The
                            // stop runs on the thread pool with waitForImageTask false, so this
                            // loop is not blocked.
                            if (_expectedSequenceId++ != notification.SequencId)
                            {
                                // a new stream has started cancel this one
                                _ = Task.Run(() => StopLiveStreamAsync(waitForImageTask: false));
                                LogString($"{nameof(ProcessNotificationsAsync)}: Error - Got notification {notification.SequencId} out of sequence. Expected {_expectedSequenceId - 1}");
                            }
                            // The notification is still processed even when it arrived out of
                            // sequence.
                            await ProcessSingleNotificationAsync(notification).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            // A failure in one notification is reported and the loop moves on to
                            // the next one.
                            HandleUnexpectedError(nameof(ProcessNotificationsAsync), $"Error processing notification {notification.RegAddress}: {ex}",
                                OnNotificationStreamingError);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // OK, just exit
            }
            catch (Exception ex)
            {
                LogString($"{nameof(ProcessNotificationsAsync)}: Error - {ex.Message}");
            }
            finally
            {
                // On any exit, the sequence tracking and the queue are cleared, so a restarted
                // loop starts with a fresh baseline and no stale notifications.
                _isFirstSequenceSet = false; // Reset sequence expectation for new streaming session
                while (_notificationQueue.TryDequeue(out _)) { } // Clear any remaining notifications
                LogString($"{nameof(ProcessNotificationsAsync)}: stopped");
            }
        }

        /// <summary>
        /// Serializes the check-and-publish of the stop state. It is released before any await on
        /// the stream, so the lock is never held while draining.
        /// </summary>
        private readonly SemaphoreSlim _subscriptionLifecycle = new(1, 1);

        private async Task<bool> StopLiveStreamAsync(bool waitForImageTask)
        {
            Task? streamImagesTask = null;
            CancellationTokenSource? streamImagesCts = null;
            TaskCompletionSource<bool>? streamStopWriteCompleted = null;
            Task<bool>? waitingForImageStop = null;
            TaskCompletionSource<bool> imageStopCompletion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            await _subscriptionLifecycle.WaitAsync().ConfigureAwait(false);
            try
            {
                // A stop is already in progress. A non-waiting caller returns true without waiting
                // for it. A waiting caller shares the first caller's result and also awaits the
                // image task.
                if (_imageStopCompletion != null && !_imageStopCompletion.Task.IsCompleted)
                {
                    if (!waitForImageTask)
                        return true;

                    waitingForImageStop = _imageStopCompletion.Task;
                    streamImagesTask = _streamImagesTask;
                }
                else
                {
                    // Clear the desired-state flag as soon as the caller commits to a
                    // stop operation. Try-finally here was considered but rejected:
                    // if the caller cancels while we're waiting for the image stream
                    // to drain, leaving the flag false is exactly what you want — a
                    // later session that restarts monitoring should not auto-resume
                    // image streaming on its own.
                    _imageSubscriptionWanted = false;
                    // The stop state is captured under the lock. The new completion is stored
                    // before the stop is signalled, so later callers will join this stop instead
                    // of starting another.
                    _streamStopRequested = true;
                    streamImagesTask = _streamImagesTask;
                    streamImagesCts = _streamImagesCts;
                    streamStopWriteCompleted = _streamStopWriteCompleted;

                    _imageStopCompletion = imageStopCompletion;
                    _streamStopSignal?.TrySetResult(true);
                }
            }
            finally
            {
                _subscriptionLifecycle.Release();
            }

            if (waitingForImageStop != null)
            {
                var imageStopped = await waitingForImageStop.ConfigureAwait(false);
                if (streamImagesTask != null)
                    await streamImagesTask.ConfigureAwait(false);
                return imageStopped;
            }

            var success = false;
            try
            {
                // Steps run in order: wait until the stream has written its stop, cancel its
                // token, await the task, and only then confirm on the server.
                if (waitForImageTask && streamImagesTask != null && !streamImagesTask.IsCompleted && streamStopWriteCompleted != null)
                {
                    await streamStopWriteCompleted.Task.ConfigureAwait(false);
                }

                streamImagesCts?.Cancel();

                if (waitForImageTask && streamImagesTask != null)
                {
                    await streamImagesTask.ConfigureAwait(false);
                }

                // A client must only have actually stopped when the server reports this.
                var response = await WriteRegistersAsync(new List<(uint, uint)> { (54036, 0) }, nameof(StopLiveStreamAsync)).ConfigureAwait(false);
                // The reply's RegValue is parsed as JSON. Success requires "status" to read "0". A
                // missing key or null JSON throws, and success stays false.
                var d = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue)!;

                success = d["status"].ToString() == "0";
                return success;
            }
            finally
            {
                // Always completed, even on an exception, so callers joined to this stop never
                // hang. They receive false if the stop threw.
                imageStopCompletion.TrySetResult(success);
            }
        }

        public async Task<(bool success, string? message)> UpdateFwOfflineAsync(string packageDirectoryPath, CancellationToken cancellationToken)
        {
            var scope = nameof(UpdateFwOfflineAsync);
            // Each validation step below logs its error and also returns the same text as the
            // message.
            LogStringWMethodName(scope, $"Starting offline firmware update from: {packageDirectoryPath}");

            // Validate directory
            if (!Directory.Exists(packageDirectoryPath))
            {
                LogStringWMethodName(scope, "Offline package directory does not exist.");
                return (false, "Offline package directory does not exist.");
            }

            // Look for firmware_manifest.json directly in the root
            string manifestPath = Path.Combine(packageDirectoryPath, FIRMWARE_MANIFEST_FILE_NAME);
            if (!File.Exists(manifestPath))
            {
                LogStringWMethodName(scope, "'firmware_manifest.json' not found in package directory.");
                return (false, "'firmware_manifest.json' not found in package directory.");
            }

            try
            {
                // Load package documents
                var manifestJson = File.ReadAllText(manifestPath);
                var firmwareManifest = JsonConvert.DeserializeObject<FirmwareManifest>(manifestJson)!;
                // The Version constructor throws on a string it can't parse, and the outer catch
                // turns that into a failure result.
                Version Ver = new Version(await GetVersionAsync().ConfigureAwait(false));
                string hardwareId = await GetHardwareIdAsync().ConfigureAwait(false);

                // Select firmware
                var (matchingEntry, packageFilePath, error) =
                    SelectOfflineFirmwarePackage(firmwareManifest, packageDirectoryPath, hardwareId, Ver);

                // A non-null error from package selection means no usable entry was found, and the
                // update stops before touching the file.
                if (error != null)
                {
                    LogStringWMethodName(scope, error);
                    return (false, error);
                }

                string fwVersion = matchingEntry.Version;
                string fwSignature = matchingEntry.Signature ?? "";
                var file = new FileInfo(packageFilePath);

                // An empty file is treated the same as a missing one.
                if (!file.Exists || file.Length == 0)
                {
                    LogStringWMethodName(scope, $"Firmware file not found: {packageFilePath}");
                    return (false, $"Firmware file not found: {packageFilePath}");
                }

                // The file is already local, so progress is reported once as total/total, for
                // example 1048576 of 1048576.
                OnFWDownloadProgress?.Invoke(file.Length, file.Length); // local file: treat as instantly complete

                // Validate package
                if (!ValidateFirmwarePackage(file, matchingEntry, scope))
                    return (false, "Firmware package validation failed.");

                // Upload
                await UploadFirmwareChunksAsync(packageFilePath, scope, cancellationToken).ConfigureAwait(false);

                // Cancellation is checked after the upload and before the reboot step, so the
                // reboot is never triggered once cancellation has been requested.
                if (cancellationToken.IsCancellationRequested)
                    return (false, "Firmware update canceled.");

                bool result = await TriggerUpdateAndWaitForRebootAsync(fwVersion, fwSignature, scope, cancellationToken).ConfigureAwait(false);
                return (result, result ? "Firmware update succeeded." : "Firmware update failed.");
            }
            catch (Exception ex)
            {
                // Any exception from the steps above ends here, including an
                // OperationCanceledException thrown by an awaited step, and comes back as a false
                // result.
                HandleUnexpectedError(scope, $"Error during offline firmware update: {ex.Message}", OnServerError);
                return (false, $"Error during offline firmware update: {ex.Message}");
            }
        }

        private async Task<bool> WaitForCameraToRebootAsync(string expectedVersion, CancellationToken cancellationToken)
        {
            // The linked token fires on either the caller's cancellation or the
            // UpdateTimeoutMinutes timeout, and every wait below observes it.
            TimeSpan timeout = TimeSpan.FromMinutes(UpdateTimeoutMinutes);
            using CancellationTokenSource timeoutCts = new CancellationTokenSource(timeout);
            using CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);

            try
            {
                _cameraIsRebooting = true;
                MonitorSeesConnection = false;
                // A fixed 15.1-second delay comes before discovery begins, and it is cancellable
                // by the linked token.
                await Task.Delay(15100, linkedCts.Token).ConfigureAwait(false);
                // Discovery uses the linked token, so the finally block's Cancel stops it on both
                // success and failure.
                StartDiscoveryTask(linkedCts.Token, DEFAULT_DISCOVERY_INTERVAL_MS);
                // Returns, bounded by the combined timeout/cancellation token, as soon as
                // the rebooted camera's version reads back as the expected one.
                await WaitForCameraResponseAsync(ConnectAsync, GetVersionAsync, expectedVersion, TimeSpan.FromSeconds(2), linkedCts.Token).ConfigureAwait(false);
                // This is restored only on success. On any failure path MonitorSeesConnection is
                // left false.
                MonitorSeesConnection = true;
            }
            catch (OperationCanceledException)
            {
                // The caller's token is checked first, so if the caller and the timeout both
                // fired, the log reports caller cancellation.
                if (cancellationToken.IsCancellationRequested)
                {
                    LogString("Reboot cancelled by caller.");
                }
                else if (timeoutCts.IsCancellationRequested)
                {
                    LogString($"Reboot timed out after {timeout}.");
                }
                else
                {
                    LogString("Reboot aborted by cancellation.");
                }
                return false;
            }
            catch
            {
                // Any other exception is logged without its details and also yields false.
                LogString("Error while waiting for camera to reboot.");
                return false;
            }
            finally
            {
                // The rebooting flag is cleared whatever the outcome.
                _cameraIsRebooting = false;
                linkedCts?.Cancel();
            }

            // This is reached only when WaitForCameraResponseAsync returned normally.
            return true;
        }
    }
}
