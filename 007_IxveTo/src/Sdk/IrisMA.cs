/*
 * Partial class that talks to a camera server over gRPC and through register reads and writes. It
 * covers storage queries, stored-recording and JPEG stack retrieval, shaft-speed measurement,
 * telemetry, live-stream and live-MA control, and frame rate, shutter and brightness setters. Most
 * RPC wrappers require `_camera_server_client` to be set, use a 30-second deadline and treat a
 * nonzero `StatusCode` as failure. They report each error through `HandleRpcError`,
 * `HandleServerError` or `HandleUnexpectedError` before throwing `ExternalException`. Register
 * setters send batches through `WriteRegistersAsync`, check the JSON "status" field for "0", and
 * update `_cameraState` only after that check passes. `GetRecordingCaptureDirectory` builds on
 * `GetStorageCapacityAsync` and depends on how it wraps an Unimplemented RPC.
 */
using IxveTo.grpc;
using static IxveTo.grpc.QUAVIREXCameraService;
using IxveTo.Sdk;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;

namespace IxveTo.Sdk
{
    public partial class IrisMA : IIxveTo, IDisposable
    {
        /// <summary>
        /// Maps the capture path reported by the camera to a UNC path on the camera's host and
        /// returns the share root separately through `shareRoot`. With no server client, or for an
        /// older device without the storage RPC, it assumes the media-share layout; an unrecognised
        /// path throws.
        /// </summary>
        private string GetRecordingCaptureDirectory(out string shareRoot)
        {
            string cameraIpAddress = IPEndPoint.Address.ToString();

            // Without a camera-server client the storage RPC cannot be asked, so the media-share
            // layout is used as the default.
            if (_camera_server_client == null)
            {
                shareRoot = $@"\\{cameraIpAddress}\media";
                return shareRoot + @"\FastecSSD\captures";
            }

            StorageCapacityResponse storageCapacity;

            try
            {
                // Blocks on the async call because this helper is synchronous;
                // `ConfigureAwait(false)` keeps the continuation from needing the caller's
                // synchronization context.
                storageCapacity = GetStorageCapacityAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (ExternalException ex) when (
                ex.InnerException is RpcException rpcException &&
                rpcException.StatusCode == Grpc.Core.StatusCode.Unimplemented &&
                Version.TryParse(CameraInfo.DeviceVersion, out Version? deviceVersion) &&
                deviceVersion.Major < 5)
            {
                // Reached only when `GetStorageCapacityAsync` wrapped an Unimplemented
                // RpcException as the inner exception and `DeviceVersion` parses with a major
                // version below 5. If the version is unparsable or 5 or higher, the exception
                // propagates to the caller.
                shareRoot = $@"\\{cameraIpAddress}\media";
                return shareRoot + @"\FastecSSD\captures";
            }

            // Trailing slashes and backslashes are stripped so that, for example,
            // "/var/lib/camera-server/captures/" still matches the exact ordinal comparisons
            // below.
            string normalizedCapturePath = storageCapacity.CapturePath.TrimEnd('/', '\\');

            // This server path maps to the "media" share, with the captures folder nested two
            // levels below it.
            if (string.Equals(normalizedCapturePath, "/media/FastecSSD/captures", StringComparison.Ordinal))
            {
                shareRoot = $@"\\{cameraIpAddress}\media";
                return shareRoot + @"\FastecSSD\captures";
            }

            // This server path maps to a separate "recordings" share whose captures folder sits
            // directly under the share root.
            if (string.Equals(normalizedCapturePath, "/var/lib/camera-server/captures", StringComparison.Ordinal))
            {
                shareRoot = $@"\\{cameraIpAddress}\recordings";
                return shareRoot + @"\captures";
            }

            // Any other path is rejected rather than guessed, so callers never receive a share
            // path that does not match the camera's storage.
            throw new ExternalException(
                $"Camera reported an unsupported recording storage root '{storageCapacity.CapturePath}'.");
        }

        /// <summary>
        /// Returns the raw storage response, including `CapturePath`, which
        /// `GetRecordingCaptureDirectory` relies on. Errors of every kind leave this method as
        /// ExternalException.
        /// </summary>
        public async Task<StorageCapacityResponse> GetStorageCapacityAsync(CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            try
            {
                // The deadline is an absolute UTC time 30 seconds from the call, so a stalled
                // server surfaces as a DeadlineExceeded RpcException.
                StorageCapacityResponse response = await _camera_server_client.GetStorageCapacityAsync(
                    new Empty(),
                    deadline: DateTime.UtcNow.AddSeconds(30),
                    cancellationToken: cancellationToken).ConfigureAwait(false);

                // A successful transport can still carry a server-side failure code;
                // `HandleServerError` reports it and returns the message used for the exception.
                if (response.StatusCode != 0)
                {
                    throw new ExternalException(
                        HandleServerError(nameof(GetStorageCapacityAsync), response.StatusCode.ToString(), "Failed to retrieve storage capacity."));
                }

                return response;
            }
            catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
            {
                // The Unimplemented case must stay ahead of the general RpcException catch and
                // must keep the RpcException as InnerException, because
                // `GetRecordingCaptureDirectory` filters on exactly that shape to fall back for
                // older devices.
                throw new ExternalException(
                    "Camera does not support the storage-capacity RPC.",
                    ex);
            }
            catch (RpcException ex)
            {
                // Other RPC failures are reported first and then wrapped, with the original
                // RpcException kept as the inner exception.
                HandleRpcError(nameof(GetStorageCapacityAsync), ex);
                throw new ExternalException(
                    "Failed to retrieve storage capacity.",
                    ex);
            }
            catch (ExternalException)
            {
                // Rethrows the status-code exception from the try block unchanged, so the general
                // catch below does not report or wrap it a second time.
                throw;
            }
            catch (Exception ex)
            {
                // Anything else is reported by message only and replaced by a generic
                // ExternalException without an inner exception.
                HandleUnexpectedError(nameof(GetStorageCapacityAsync), ex.Message);
                throw new ExternalException(
                    "Failed to retrieve storage capacity.");
            }
        }

        /// <summary>
        /// Returns only the server's `Enabled` flag. Unlike the storage query, an Unimplemented RPC
        /// here is treated like any other RPC failure.
        /// </summary>
        public async Task<bool> GetAutoDeleteStoredRecordingsEnabledAsync(CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            try
            {
                AutoDeleteConfigResponse response = await _camera_server_client.GetAutoDeleteConfigAsync(
                    new Empty(),
                    deadline: DateTime.UtcNow.AddSeconds(30),
                    cancellationToken: cancellationToken).ConfigureAwait(false);

                if (response.StatusCode != 0)
                {
                    throw new ExternalException(
                        HandleServerError(nameof(GetAutoDeleteStoredRecordingsEnabledAsync), response.StatusCode.ToString(), "Failed to retrieve auto-delete configuration."));
                }

                return response.Enabled;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(GetAutoDeleteStoredRecordingsEnabledAsync), ex);
                throw new ExternalException(
                    "Failed to retrieve auto-delete configuration.");
            }
            catch (ExternalException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(GetAutoDeleteStoredRecordingsEnabledAsync), ex.Message);
                throw new ExternalException(
                    "Failed to retrieve auto-delete configuration.");
            }
        }

        /// <summary>
        /// Returns the whole autosave configuration response once its status code is zero, using
        /// the same error mapping as the other query wrappers.
        /// </summary>
        public async Task<JpegStackAutosaveConfigResponse> GetJpegStackAutosaveConfigAsync(CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            try
            {
                JpegStackAutosaveConfigResponse response = await _camera_server_client.GetJpegStackAutosaveConfigAsync(
                    new Empty(),
                    deadline: DateTime.UtcNow.AddSeconds(30),
                    cancellationToken: cancellationToken).ConfigureAwait(false);

                if (response.StatusCode != 0)
                {
                    throw new ExternalException(
                        HandleServerError(nameof(GetJpegStackAutosaveConfigAsync), response.StatusCode.ToString(), "Failed to retrieve JPEG stack autosave configuration."));
                }

                return response;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(GetJpegStackAutosaveConfigAsync), ex);
                throw new ExternalException(
                    "Failed to retrieve JPEG stack autosave configuration.");
            }
            catch (ExternalException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(GetJpegStackAutosaveConfigAsync), ex.Message);
                throw new ExternalException(
                    "Failed to retrieve JPEG stack autosave configuration.");
            }
        }

        /// <summary>
        /// Reads register 0xA060 and converts its raw 32-bit value into an `AutosaveStorageStatus`.
        /// There is no RpcException catch here, so RPC failures from the read reach the general
        /// Exception catch and are reported as unexpected.
        /// </summary>
        public async Task<AutosaveStorageStatus> GetAutosaveStorageStatusAsync(CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            try
            {
                // The returned dictionary is keyed by the register address formatted with
                // `GigeMsg.UIntToHexString`, so the lookup key below must be formatted the same
                // way.
                Dictionary<string, string> regs =
                    await ReadRegisterAsync(0xA060u, cancellationToken).ConfigureAwait(false);

                string statusKey = GigeMsg.UIntToHexString(0xA060u);
                // A missing entry and an unparsable value are handled the same way: the error is
                // reported and an ExternalException is thrown, so no partial status is returned.
                if (!regs.TryGetValue(statusKey, out string? statusStr)
                    || !TryParseUInt32RegisterValue(statusStr, out uint rawStatus))
                {
                    HandleServerError(
                        nameof(GetAutosaveStorageStatusAsync),
                        "Failed to retrieve autosave storage status.");
                    throw new ExternalException("Failed to retrieve autosave storage status.");
                }

                // Decoding of the individual status bits is left entirely to `FromRawStatus`.
                return AutosaveStorageStatus.FromRawStatus(rawStatus);
            }
            catch (ExternalException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Cancellation of the register read also ends up here and is rethrown as a generic
                // ExternalException.
                HandleUnexpectedError(nameof(GetAutosaveStorageStatusAsync), ex.Message);
                throw new ExternalException("Failed to retrieve autosave storage status.");
            }
        }


        /// <summary>
        /// Copies the repeated `Recordings` field into a new List, so callers get a list they can
        /// change without touching the protobuf message.
        /// </summary>
        public async Task<List<StoredRecording>> ListStoredRecordingsAsync(CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            try
            {
                ListStoredRecordingsResponse response = await _camera_server_client.ListStoredRecordingsAsync(
                    new Empty(),
                    deadline: DateTime.UtcNow.AddSeconds(30),
                    cancellationToken: cancellationToken).ConfigureAwait(false);

                if (response.StatusCode != 0)
                {
                    throw new ExternalException(
                        HandleServerError(nameof(ListStoredRecordingsAsync), response.StatusCode.ToString(), "Failed to list stored recordings."));
                }

                return response.Recordings.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(ListStoredRecordingsAsync), ex);
                throw new ExternalException(
                    "Failed to list stored recordings.");
            }
            catch (ExternalException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(ListStoredRecordingsAsync), ex.Message);
                throw new ExternalException(
                    "Failed to list stored recordings.");
            }
        }

        /// <summary>
        /// Returns the playback info response as received, after the usual status-code check and
        /// error mapping.
        /// </summary>
        public async Task<JpegStackPlaybackInfoResponse> GetJpegStackPlaybackInfoAsync(CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            try
            {
                JpegStackPlaybackInfoResponse response = await _camera_server_client.GetJpegStackPlaybackInfoAsync(
                    new Empty(),
                    deadline: DateTime.UtcNow.AddSeconds(30),
                    cancellationToken: cancellationToken).ConfigureAwait(false);

                if (response.StatusCode != 0)
                {
                    throw new ExternalException(
                        HandleServerError(nameof(GetJpegStackPlaybackInfoAsync), response.StatusCode.ToString(), "Failed to retrieve JPEG stack playback information."));
                }

                return response;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(GetJpegStackPlaybackInfoAsync), ex);
                throw new ExternalException(
                    "Failed to retrieve JPEG stack playback information.");
            }
            catch (ExternalException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(GetJpegStackPlaybackInfoAsync), ex.Message);
                throw new ExternalException(
                    "Failed to retrieve JPEG stack playback information.");
            }
        }

        /// <summary>
        /// Fetches one frame of the JPEG stack by index; how the index is bounded is decided by the
        /// server, not checked here.
        /// </summary>
        public async Task<DownloadJpegStackFrameResponse> DownloadJpegStackFrameAsync(
            uint frameIndex,
            CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            try
            {
                DownloadJpegStackFrameResponse response = await _camera_server_client.DownloadJpegStackFrameAsync(
                    new DownloadJpegStackFrameRequest { FrameIndex = frameIndex },
                    deadline: DateTime.UtcNow.AddSeconds(30),
                    cancellationToken: cancellationToken).ConfigureAwait(false);

                // Both flags must agree: `Success` false or a nonzero `StatusCode` each count as
                // failure, even if the other looks fine.
                if (!response.Success || response.StatusCode != 0)
                {
                    // The server's own message is preferred when it is non-blank; otherwise a
                    // fixed fallback message is used.
                    string message = string.IsNullOrWhiteSpace(response.Message)
                        ? "Failed to download JPEG stack frame."
                        : response.Message;

                    throw new ExternalException(
                        HandleServerError(
                            nameof(DownloadJpegStackFrameAsync),
                            response.StatusCode.ToString(),
                            message));
                }

                return response;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(DownloadJpegStackFrameAsync), ex);
                throw new ExternalException(
                    "Failed to download JPEG stack frame.");
            }
            catch (ExternalException)
            {
                throw;
            }
            catch (OperationCanceledException)
            {
                // Unlike the other wrappers, an OperationCanceledException passes through
                // unchanged instead of being reported and wrapped, so callers can tell
                // cancellation apart from failure.
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(DownloadJpegStackFrameAsync), ex.Message);
                throw new ExternalException(
                    "Failed to download JPEG stack frame.");
            }
        }

        /// <summary>
        /// Asks the camera to measure shaft speed in the given ROI and never throws for RPC or
        /// other failures once connected. It returns (-1, reason) on any failure, and the call has
        /// no deadline, so only `cancellationToken` bounds it.
        /// </summary>
        public async Task<(float revsPerMinute, string rpmError)> GetShaftSpeedAsync(Rectangle roi, SpeedCalcType speedCalcType, float userEstimate, CancellationToken cancellationToken)
        {
            if (_camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            // -1 is the failure sentinel. It stays in place if the RPC throws, because `speed` is
            // only assigned after a response arrives.
            float speed = -1f;
            string reason = string.Empty;

            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                var request = new GetShaftSpeedRequest
                {
                    Roi = new IxveTo.grpc.ROI {
                        X = roi.X,
                        Y = roi.Y,
                        Width = roi.Width,
                        Height = roi.Height
                    },
                    SpeedCalcType = speedCalcType,
                    UserEstimate = userEstimate
                };

                // The System.Drawing rectangle is copied field by field into the gRPC ROI message
                // built above.
                GetShaftSpeedResponse response = await _camera_server_client.GetShaftSpeedAsync(
                    request,
                    cancellationToken: cancellationToken).ConfigureAwait(false);

                speed = response.Speed;
                reason = response.Reason;

                // NaN, infinity, zero and negative speeds are all treated as "no reading", e.g. a
                // reply of 0 with an empty reason becomes (-1, the default guidance text).
                if (float.IsNaN(speed) || float.IsInfinity(speed) || speed <= 0f)
                {
                    speed = -1f;
                    if (string.IsNullOrWhiteSpace(reason))
                    {
                        reason = "The camera could not determine the shaft speed. Check the speed range, ROI and lighting.";
                    }
                }
            }
            catch (RpcException ex)
            {
                // Reports the error unless cancellation was requested and the status is Cancelled.
                // A deliberate cancel stays quiet, while any other error that happens during a
                // cancel is still reported.
                if (!cancellationToken.IsCancellationRequested ||
                    (cancellationToken.IsCancellationRequested && ex.StatusCode != Grpc.Core.StatusCode.Cancelled))
                {
                    HandleRpcError(nameof(GetShaftSpeedAsync), ex);
                }
                // The gRPC status detail becomes the reason returned to the caller, even in the
                // quiet cancellation case.
                reason = ex.Status.Detail;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(GetShaftSpeedAsync), ex.Message);
                reason = ex.Message;
            }

            // The timing log runs on every path because neither catch rethrows, so failed attempts
            // are logged with -1 RPM.
            sw.Stop();
            LogString($"{nameof(GetShaftSpeedAsync)} took {sw.ElapsedMilliseconds}ms to calculate {speed} RPM");

            return (speed, reason);
        }

        /// <summary>
        /// Reads register 0xA030 and returns its value as an int, or -1 when the entry is missing
        /// or not a decimal integer. The server-client null check used elsewhere is not made here.
        /// </summary>
        public async Task<int> GetSessionLengthAsync()
        {
            Dictionary<string, string> regs = await ReadRegisterAsync(0xA030u).ConfigureAwait(false);
            // The lookup key is lower-cased, so it matches only if the register dictionary uses
            // lower-case hex keys.
            string currentTime = GigeMsg.UIntToHexString(0xA030u).ToLower();
            regs.TryGetValue(currentTime, out string sessionTimeRemainingStr);

            // Failures return -1 instead of throwing, so callers must check for -1 before using
            // the value.
            if (string.IsNullOrEmpty(sessionTimeRemainingStr))
            {
                HandleServerError("GetSessionLengthAsync", "Failed to retrieve current system time");
                return -1;
            }

            if (!int.TryParse(sessionTimeRemainingStr, out int sessionTimeRemaining))
            {
                HandleServerError("GetSessionLengthAsync", "Failed to parse current system time");
                return -1;
            }

            return sessionTimeRemaining;
        }

        /// <summary>
        /// Builds an `IrisHSLicenseInfo` from the server's license reply. There is no try/catch, so
        /// RpcExceptions reach the caller unwrapped.
        /// </summary>
        public async Task<IrisHSLicenseInfo> GetCameraLicenseInfoAsync()
        {
            if (this._camera_server_client != null)
            {
                GetCameraLicenseInfoResponse response =
                    await _camera_server_client.GetCameraLicenseInfoAsync(new Empty(), deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);

                // Model, serial number and UUID are all required; any one being null, empty or
                // whitespace fails the whole call.
                if (string.IsNullOrWhiteSpace(response?.CameraModel) ||
                    string.IsNullOrWhiteSpace(response?.CameraSerialNumber) ||
                    string.IsNullOrWhiteSpace(response?.Uuid))
                {
                    string errorMsg = $"Received empty serial info from camera server - model:{response?.CameraModel ?? ""}, serial:{response?.CameraSerialNumber ?? ""}, uuid:{response?.Uuid ?? ""}";
                    // "999" is passed as the error code because this failure comes from
                    // validation, not from a server status code.
                    HandleServerError(nameof(GetCameraLicenseInfoAsync), "999", errorMsg);
                    throw new ExternalException(errorMsg);
                }

                LogStringWMethodName(nameof(GetCameraLicenseInfoAsync), $"MODEL:{response.CameraModel}, SERIAL:{response.CameraSerialNumber}, UUID:{response.Uuid}\nLicenseInfo:\n{response.LicenseInfo}");
                // `LicenseInfo`, `IsValid` and `IsAuthorized` are passed through without
                // validation; only the three identity fields are checked.
                return new IrisHSLicenseInfo(response.CameraModel, response.CameraSerialNumber, response.Uuid, response.LicenseInfo, response.IsValid, response.IsAuthorized);
            }
            else
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }
        }

        /// <summary>
        /// Returns the telemetry JSON exactly as the server sends it in `RegValue`; an empty string
        /// counts as failure and throws.
        /// </summary>
        public async Task<string> GetStreamTelemetryAsync()
        {
            if (this._camera_server_client != null)
            {
                JsonResponse response =
                    await _camera_server_client.GetStreamTelemetryAsync(new Empty(), deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);

                if (string.IsNullOrEmpty(response?.RegValue))
                {
                    string errorMsg = "Received empty stream telemetry response from camera server";
                    HandleServerError(nameof(GetStreamTelemetryAsync), "999", errorMsg);
                    throw new ExternalException(errorMsg);
                }

                return response.RegValue;
            }

            throw new EntryPointNotFoundException("Not connected to camera server.");
        }

        /// <summary>
        /// Consumes the server-streaming telemetry call and hands each non-empty JSON payload to
        /// `onTelemetryUpdate` until the stream ends or is cancelled. Errors are reported but not
        /// thrown.
        /// </summary>
        public async Task SubscribeStreamTelemetryAsync(uint intervalMs, Action<string> onTelemetryUpdate, CancellationToken cancellationToken)
        {
            if (this._camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            // The callback is checked only after the connection check, so with no client the
            // caller gets EntryPointNotFoundException even when the callback is null.
            if (onTelemetryUpdate == null)
            {
                throw new ArgumentNullException(nameof(onTelemetryUpdate));
            }

            using AsyncServerStreamingCall<JsonResponse> call = _camera_server_client.StreamTelemetryNotify(
                new StreamTelemetrySubscribe { IntervalMs = intervalMs },
                cancellationToken: cancellationToken);

            try
            {
                // `intervalMs` goes to the server in the subscribe message; this loop only pulls
                // messages as the server sends them. Because of `ConfigureAwait(false)`, the
                // callback may run on a thread-pool thread rather than the caller's context.
                while (await call.ResponseStream.MoveNext(cancellationToken).ConfigureAwait(false))
                {
                    JsonResponse response = call.ResponseStream.Current;

                    // Empty payloads are skipped so the callback only ever receives non-empty
                    // strings.
                    if (!string.IsNullOrEmpty(response?.RegValue))
                    {
                        onTelemetryUpdate(response.RegValue);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation raised as OperationCanceledException ends the subscription
                // silently; the `using` declaration still disposes the call.
                return;
            }
            catch (RpcException ex)
            {
                // The same cancellation rule as in `GetShaftSpeedAsync`: only a Cancelled status
                // after a requested cancel goes unreported.
                if (!cancellationToken.IsCancellationRequested ||
                    ex.StatusCode != Grpc.Core.StatusCode.Cancelled)
                {
                    HandleRpcError(nameof(SubscribeStreamTelemetryAsync), ex);
                }
            }
            catch (Exception ex)
            {
                // This catch also covers exceptions thrown by `onTelemetryUpdate`, which end the
                // subscription after being reported.
                HandleUnexpectedError(nameof(SubscribeStreamTelemetryAsync), ex.Message);
            }
        }

        /// <summary>
        /// Dispatches to the start or stop routine and returns that routine's result unchanged.
        /// </summary>
        public async Task<bool> SetLiveStreamOnAsync(bool liveStreamOn)
        {
            if (liveStreamOn)
            {
                return await StartLiveStreamAsync();
            }
            else
            {
                return await StopLiveStreamAsync(true);
            }
        }

        /// <summary>
        /// Turns live MA on or off by choosing a register batch based on the state the camera
        /// reports now. `_cameraState.LiveMAOn` is recorded only after a status of "0"; exceptions
        /// from the read, the write or the JSON parse reach the caller.
        /// </summary>
        public async Task<bool> SetLiveMAOnAsync(bool liveMAOn)
        {
            List<(uint Register, uint Value)> writes = new();

            // The current state decides between a single register write and the full batch, so
            // this read must come before the batch is built.
            bool liveMACurrentlyOn = await GetLiveMAOnAsync().ConfigureAwait(false);

            if (liveMAOn)
            {
                // Already on: only 0xB100 is written again, leaving the other three registers as
                // they are.
                if (liveMACurrentlyOn)
                {
                    writes = new()
                    {
                        (0xB100u, 1u),
                    };
                }
                else
                {
                    // Turning on from off writes four registers in this listed order. 0xC020 and
                    // 0xD310 are changed here and set back again on the way off.
                    writes = new()
                    {
                        (0xC020u, 20u),
                        (0xA030u, 64u),
                        (0xB100u, 1u),
                        (0xD310u, 2u),
                    };
                }
            }
            else
            {
                if (liveMACurrentlyOn)
                {
                    // When turning off, 0xC020 is restored from the cached bit depth: 48 for
                    // Raw_12 and 2 for every other format.
                    uint bitDepthBit = _cameraState.BitDepth == IxveToEnumImageFormat.Raw_12 ? 48u : 2u;
                    writes = new()
                    {
                        (0xB100u, 0u),
                        (0xD310u, 1u),
                        (0xC020u, bitDepthBit)
                    };
                }
                else
                {
                    // Off to off needs no writes, so the method reports success without touching
                    // the camera or `_cameraState`.
                    return true;
                }
            }

            // The whole batch is sent in one call, and a single "status" value in the JSON reply
            // covers every write in it.
            JsonResponse response = await WriteRegistersAsync(writes, nameof(SetLiveMAOnAsync)).ConfigureAwait(false);
            Dictionary<string, object>? regs = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            // The status is compared as a string, so only an exact "0" counts as success.
            string? status = regs["status"].ToString();

            if (status != "0")
            {
                HandleServerError(nameof(SetLiveMAOnAsync), status);
                return false;
            }
            // The cached flag changes only after the camera accepted the batch, which keeps it in
            // step with the next `GetLiveMAOnAsync` decision.
            _cameraState.LiveMAOn = liveMAOn;
            return true;
        }

        /// <summary>
        /// Sends the amplification factor to register 0xB102 in hundredths.
        /// </summary>
        public async Task<bool> SetLiveMAFactorAsync(float amplificationFactor)
        {
            // Scaled by 100 and truncated, e.g. 1.25 becomes 125 and 0.999 becomes 99.
            uint amplificationInt = (uint)(amplificationFactor * 100.0f);

            JsonResponse response = await WriteRegistersAsync(new()
            {
                (0xB102u, amplificationInt)
            }, nameof(SetLiveMAFactorAsync)).ConfigureAwait(false);
            Dictionary<string, object>? regs = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            string? status = regs["status"].ToString();

            if (status != "0")
            {
                HandleServerError(nameof(SetLiveMAFactorAsync), status);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the span to register 0xB101 as a raw cast to uint after logging the requested
        /// value.
        /// </summary>
        public async Task<bool> SetLiveMASpanAsync(int span)
        {
            LogString($"{nameof(SetLiveMASpanAsync)}: Setting span to {span}");
            JsonResponse response = await WriteRegistersAsync(new() {
                (0xB101u, (uint)span)
            }, nameof(SetLiveMASpanAsync)).ConfigureAwait(false);
            Dictionary<string, object>? regs = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            string? status = regs["status"].ToString();

            if (status != "0")
            {
                HandleServerError(nameof(SetLiveMASpanAsync), status);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the playback rate in whole frames per second to register 0xB103.
        /// </summary>
        public async Task<bool> SetLiveMAPlaybackRateAsync(int fps)
        {
            // Values below 1 are raised to 1, e.g. 0 or -5 is sent as 1, and the log shows the
            // clamped value.
            if (fps < 1)
            {
                fps = 1;
            }
            LogString($"{nameof(SetLiveMAPlaybackRateAsync)} called with fps={fps}");

            JsonResponse response = await WriteRegistersAsync(new() {
                (0xB103u, (uint)fps)
            }, nameof(SetLiveMAPlaybackRateAsync)).ConfigureAwait(false);
            Dictionary<string, object>? regs = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            string? status = regs["status"].ToString();

            if (status != "0")
            {
                HandleServerError(nameof(SetLiveMAPlaybackRateAsync), status);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes 1 or 0 to register 0xB104 depending on `enabled`.
        /// </summary>
        public async Task<bool> SetLiveMAPyramidEnabledAsync(bool enabled)
        {
            LogString($"{nameof(SetLiveMAPyramidEnabledAsync)}: Setting pyramid enabled to {enabled}");

            JsonResponse response = await WriteRegistersAsync(new() {
                (0xB104u, (uint)(enabled ? 1u : 0u))
            }, nameof(SetLiveMAPyramidEnabledAsync)).ConfigureAwait(false);
            Dictionary<string, object>? regs = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            string? status = regs["status"].ToString();

            if (status != "0")
            {
                HandleServerError(nameof(SetLiveMAPyramidEnabledAsync), status);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the requested frame rate to 0xE824, then reads the value the camera reports back
        /// for that register from the same reply and caches it in `_cameraState.FPS`.
        /// </summary>
        public async Task<bool> SetFrameRateAsync(float fps)
        {
            // Converted to 16.16 fixed point by multiplying by 65536 and truncating, with bit 31
            // set, e.g. 30 fps gives 0x001E0000 | 0x80000000 = 0x801E0000.
            uint fpsValue = (uint)(fps * 65536) | 0x80000000;

            JsonResponse response = await WriteRegistersAsync(new()
            {
                (0xE824u, fpsValue)
            }, nameof(SetFrameRateAsync)).ConfigureAwait(false);
            Dictionary<string, object>? regs = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            string? status = regs["status"].ToString();

            if (status != "0")
            {
                HandleServerError(nameof(SetFrameRateAsync), status);
                return false;
            }

            // The same JSON reply is parsed a second time into string fields so the 0xE824 entry
            // can be read as text.
            Dictionary<string, string> fpsRegs = ParseFields(response.RegValue);
            string actualFrameRate = GigeMsg.UIntToHexString(0xE824u);
            // This key is not lower-cased, unlike the keys in `GetSessionLengthAsync` and
            // `SetBrightnessAsync`, so it matches only the casing `UIntToHexString` produces.
            fpsRegs.TryGetValue(actualFrameRate, out string actualFrameRateStr);

            // Even after status "0", a missing or non-numeric readback makes the method return
            // false and leaves `_cameraState.FPS` unchanged.
            if (string.IsNullOrEmpty(actualFrameRateStr) || !uint.TryParse(actualFrameRateStr, out uint actualFrameRateValue))
            {
                HandleServerError(nameof(SetFrameRateAsync), "Failed to retrieve actual framerate after setting it");
                return false;
            }

            // The camera's readback is cached rather than the requested fps, so `_cameraState`
            // reflects what the camera actually applied.
            _cameraState.FPS = ConvertIfFractionalFPS(actualFrameRateValue);

            return true;
        }

        /// <summary>
        /// Writes the shutter value unchanged to 0xE82C; the int is cast to uint and no range check
        /// is made here.
        /// </summary>
        public async Task<bool> SetShutterSpeedAsync(int shutterSpeed)
        {
            JsonResponse response = await WriteRegistersAsync(new()
            {
                (0xE82Cu, (uint)shutterSpeed)
            }, nameof(SetShutterSpeedAsync)).ConfigureAwait(false);
            Dictionary<string, object>? regs = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            string? status = regs["status"].ToString();

            if (status != "0")
            {
                HandleServerError(nameof(SetShutterSpeedAsync), status);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a brightness percentage onto the shutter range read from 0xE83C and 0xE838, which
        /// the code uses as minimum and maximum. It writes the result to 0xE82C and caches both the
        /// request and its readback.
        /// </summary>
        public async Task<bool> SetBrightnessAsync(float brightnessPercentage)
        {
            float selectedReadback = 0.0f;
            bool requestAccepted = false;

            try
            {
                // Both bounds are read in one call so the percentage is mapped against a single
                // consistent snapshot.
                Dictionary<string, string> regs = await ReadMultipleRegisterAsync(new() { 0xE83Cu, 0xE838u }).ConfigureAwait(false);
                string exposure = GigeMsg.UIntToHexString(0xE83Cu).ToLower();
                regs.TryGetValue(exposure, out string minShutterSpeed);
                exposure = GigeMsg.UIntToHexString(0xE838u).ToLower();
                regs.TryGetValue(exposure, out string maxShutterSpeed);

                // A missing bound is treated as a failure before any parsing or writing happens.
                if (string.IsNullOrEmpty(minShutterSpeed) || string.IsNullOrEmpty(maxShutterSpeed))
                {
                    HandleServerError(nameof(SetBrightnessAsync), "Failed to retrieve min/max shutter speed");
                    return false;
                }

                // If either bound fails to parse, nothing is written, yet the method still reaches
                // the end and returns true with the request marked invalid.
                if (uint.TryParse(minShutterSpeed, out uint minShutter) && uint.TryParse(maxShutterSpeed, out uint maxShutter))
                {
                    // A range that is empty or inverted is also skipped without a write; this
                    // guard also keeps the readback division below from dividing by zero.
                    if (maxShutter > minShutter)
                    {
                        // Linear interpolation rounded away from zero, e.g. min 100, max 1100 and
                        // 25% give 100 + 1000 × 25 / 100 = 350.
                        uint shutterSpeed = (uint)Math.Round((minShutter + ((maxShutter - minShutter) * brightnessPercentage / 100.0f)), MidpointRounding.AwayFromZero);

                        JsonResponse response = await WriteRegistersAsync(new()
                        {
                            (0xE82Cu, shutterSpeed)
                        }, nameof(SetBrightnessAsync)).ConfigureAwait(false);
                        Dictionary<string, object>? writeRegs = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
                        string? status = writeRegs["status"].ToString();

                        if (status != "0")
                        {
                            HandleServerError(nameof(SetBrightnessAsync), status);
                            return false;
                        }

                        // Converts the rounded shutter back into a percentage, e.g. (350 - 100) ×
                        // 100 / 1000 = 25, so the cached readback shows the effect of rounding.
                        selectedReadback = (float)(shutterSpeed - minShutter) * 100.0f
                            / (maxShutter - minShutter);
                        requestAccepted = true;
                    }
                }
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(SetBrightnessAsync), ex);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(SetBrightnessAsync), ex.Message);
                return false;
            }

            // Cached whenever no error return happened, including the skipped-write cases above.
            _cameraState.Brightness = brightnessPercentage;
            // The request and readback pair is cached only when a write was accepted, and the
            // valid flag tells other code whether the pair can be used.
            if (requestAccepted)
            {
                _brightnessRequest = brightnessPercentage;
                _brightnessRequestReadback = selectedReadback;
                _brightnessRequestValid = true;
            }
            else
            {
                _brightnessRequestValid = false;
            }
            // True here only means no error was reported; whether anything was written is shown by
            // `_brightnessRequestValid`.
            return true;
        }

        /// <summary>
        /// Writes 1 or 0 to 0xC04C and returns whether it succeeded. Every failure is reported
        /// through the `OnConfigurationError` event and turned into false instead of an exception.
        /// </summary>
        public async Task<bool> SetLowLightOnAsync(bool lowLightOn)
        {
            bool success = true;

            try
            {
                JsonResponse response = await WriteRegistersAsync(new()
                {
                    (0xC04Cu, lowLightOn ? 1u : 0u)
                }, nameof(SetLowLightOnAsync)).ConfigureAwait(false);
                Dictionary<string, object>? regs = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
                string? status = regs["status"].ToString();

                if (status != "0")
                {
                    // Server status failures go to the configuration error event instead of the
                    // default one the other setters use.
                    HandleServerError(nameof(SetLowLightOnAsync), status, errorEvent: OnConfigurationError);
                    success = false;
                }
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(SetLowLightOnAsync), ex, errorEvent: OnConfigurationError);
                success = false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(SetLowLightOnAsync), ex.Message, errorEvent: OnConfigurationError);
                success = false;
            }

            // All three failure paths only clear `success`, so the caller always gets a bool and
            // never an exception from the write or the parse.
            return success;
        }
    }
}
