/*
 * Wraps the camera server's gRPC calls for capture, recording control, deleting recordings, live
 * displacement, system log streaming and picking a firmware manifest entry. Most methods share one
 * shape: throw if `_camera_server_client` is null, send a request with a fixed deadline, then
 * check a status. The status comes either from a `"status"` key in the JSON `RegValue` string,
 * where `"0"` is success, or from typed `Success`/`StatusCode` fields. Failures go through
 * `HandleServerError`, `HandleRpcError` or `HandleUnexpectedError`, often with `OnRecordingError`,
 * and most methods then return false. Pre-trigger, long-record and live-displacement starts write
 * frame counts and an ROI into the shared `_cameraState`. Log capture shares a semaphore and a
 * cancellation source between `StartSystemLogging` and `StopSystemLogging`.
 */
#pragma warning disable IDE0053

using IxveTo.grpc;
using static IxveTo.grpc.QUAVIREXCameraService;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace IxveTo.Sdk
{
    public partial class IrisMA : IIxveTo, IDisposable
    {
        #region Capture and Recording

        /// <summary>
        /// Retrieves the individual JPEG frames that make up a stored 3D recording. Each frame of the requested range is passed to <paramref name="onFrameAsync"/>.
        /// </summary>
        public async Task DownloadJpegStackFramesAsync(
            uint startFrameIndex,
            uint endFrameIndex,
            Func<DownloadJpegStackFrameResponse, Task> onFrameAsync,
            CancellationToken cancellationToken = default)
        {
            // This check sits before the try, so the missing-connection exception reaches the
            // caller as is and is not turned into an `ExternalException`.
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            if (onFrameAsync == null)
                throw new ArgumentNullException(nameof(onFrameAsync));
            // Equal indices are allowed and ask for exactly one frame.
            if (endFrameIndex < startFrameIndex)
                throw new ArgumentOutOfRangeException(nameof(endFrameIndex), "End frame must be greater than or equal to start frame.");

            try
            {
                // Casting to double before the arithmetic keeps the count from wrapping. With
                // start 0 and end `uint.MaxValue` it gives 4294967296 rather than 0.
                double estimatedFrameCount = (double)endFrameIndex - startFrameIndex + 1;
                // The deadline allows two seconds per frame, clamped to 30..1800 seconds. For
                // example, 10 frames gives 20, raised to 30; 100 frames gives 200; 2000 frames
                // gives 4000, capped at 1800.
                double exportDownloadSeconds = Math.Min(1800, Math.Max(30, estimatedFrameCount * 2));
                // The `using` disposes the streaming call on every exit from the loop, including
                // exceptions thrown by the callback or by the frame check below.
                using var call = _camera_server_client!.DownloadJpegStackFrames(
                    new DownloadJpegStackFramesRequest
                    {
                        StartFrameIndex = startFrameIndex,
                        EndFrameIndex = endFrameIndex
                    },
                    deadline: DateTime.UtcNow.AddSeconds(exportDownloadSeconds),
                    cancellationToken: cancellationToken);

                // The same token is passed to the call and to `MoveNext`, so cancelling it stops
                // both the stream and the wait for the next frame.
                while (await call.ResponseStream.MoveNext(cancellationToken).ConfigureAwait(false))
                {
                    var response = call.ResponseStream.Current;
                    // A frame counts as good only when `Success` is true and `StatusCode` is 0.
                    // The first bad frame ends the whole download, and frames already handed to
                    // the callback are not taken back.
                    if (!response.Success || response.StatusCode != 0)
                    {
                        string message = string.IsNullOrWhiteSpace(response.Message)
                            ? "Failed to download JPEG stack frame range."
                            : response.Message;
                        // The `ExternalException` built from the server message is rethrown
                        // unchanged by the `ExternalException` catch below, so the caller sees the
                        // server's text rather than the generic one.
                        string error = HandleServerError(nameof(DownloadJpegStackFramesAsync), response.StatusCode.ToString(), message);
                        throw new ExternalException(error);
                    }

                    // The callback is awaited before the next frame is read, so frames arrive
                    // strictly one at a time in stream order. An exception from the callback is
                    // handled by whichever catch below matches its type.
                    await onFrameAsync(response).ConfigureAwait(false);
                }
            }
            catch (RpcException ex)
            {
                // RPC failures are reported first and then replaced by a generic
                // `ExternalException` that does not carry the `RpcException`.
                HandleRpcError(nameof(DownloadJpegStackFramesAsync), ex);
                throw new ExternalException("Failed to download JPEG stack frame range.");
            }
            catch (ExternalException)
            {
                // This catch must come before the general `Exception` catch; otherwise errors
                // already raised from frame status would be reported again and wrapped.
                throw;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged, so callers can tell a cancelled download
                // apart from a failed one.
                throw;
            }
            catch (Exception ex)
            {
                // Anything else, including a callback exception that is not `ExternalException`,
                // `RpcException` or cancellation, ends up here as the same generic
                // `ExternalException`.
                HandleUnexpectedError(nameof(DownloadJpegStackFramesAsync), ex.Message);
                throw new ExternalException("Failed to download JPEG stack frame range.");
            }
        }

        /// <summary>
        /// 	Starts pre-triggered capture.
        /// </summary>
        /// <param name="preTriggerDurationSeconds">Duration of pre-trigger buffer in seconds.</param>
        /// <param name="postTriggerDurationSeconds">Duration of post-trigger segment in seconds.</param>
        public async Task<bool> StartPreTriggerAsync(float preTriggerDurationSeconds, float postTriggerDurationSeconds, bool autoSave = true)
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            // The captured-frame counter is cleared before the RPC is sent, so it is already zero
            // even when the server rejects the request or the call fails.
            try
            {
                // Reset frame counters
                _cameraState.CapturedFrames = 0;

                // Configure pre-trigger capture
                var response = await _camera_server_client!.StartTriggeredCaptureAsync(
                    new StartTriggeredCaptureRequest
                    {
                        PreTriggerDurationSeconds = preTriggerDurationSeconds,
                        PostTriggerDurationSeconds = postTriggerDurationSeconds,
                        AutoSave = autoSave
                    },
                    deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);

                // A missing, non-object or `"null"` `RegValue`, or a missing key below, raises an
                // exception in this try. It is reported through the general catch and the method
                // returns false.
                Dictionary<string, object> reg_value = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue)!;

                string status = reg_value["status"].ToString()!;
                // A nonzero server status throws `ApplicationException`, which the matching catch
                // rethrows. So a rejected start reaches the caller as an exception, while the
                // parse failures below only return false.
                if (status != "0")
                {
                    string error = HandleServerError(nameof(StartPreTriggerAsync), status, null, OnRecordingError);
                    throw new ApplicationException(error);
                }

                // The value must parse as an unsigned integer. Text such as `"-1"` or `"12.5"`
                // fails `TryParse` and the method returns false.
                string pre_trigger_value_str = reg_value["pre_trigger_frames"].ToString()!;
                if (string.IsNullOrEmpty(pre_trigger_value_str) || !uint.TryParse(pre_trigger_value_str, out uint pre_trigger_value))
                {
                    // The string returned by `HandleServerError` is ignored here, because this
                    // path returns false instead of throwing.
                    HandleServerError(nameof(StartPreTriggerAsync), status, "Failed to parse pre_trigger_frames value", OnRecordingError);
                    return false;
                }

                string total_frames_value_str = reg_value["total_frames"].ToString()!;
                if (string.IsNullOrEmpty(total_frames_value_str) || !uint.TryParse(total_frames_value_str, out uint total_frames_value))
                {
                    HandleServerError(nameof(StartPreTriggerAsync), status, "Failed to parse total_frames value", OnRecordingError);
                    return false;
                }

                // Both state fields are written only after both values have parsed, so a failed
                // parse leaves the previous recording length and pre-trigger count in place.
                _cameraState.RequestedRecordingLength = total_frames_value;
                _cameraState.PreTriggerFrames = pre_trigger_value;
            }
            catch (RpcException ex)
            {
                // Transport failures report through `OnRecordingError` and return false; they
                // never throw.
                HandleRpcError(nameof(StartPreTriggerAsync), ex, OnRecordingError);
                return false;
            }
            catch (ApplicationException)
            {
                // This must come before the general catch so the status failure raised above is
                // not turned into a false return.
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(StartPreTriggerAsync), ex.Message, OnRecordingError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Should be called after calls to <see cref="StartPreTriggerAsync(float, float, bool)"/> to start the post-trigger portion of recording.
        /// </summary>
        public async Task<bool> StartPostTriggerAsync()
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // The trigger carries no parameters; everything it needs was set up by the earlier
                // triggered-capture configuration on the server.
                var response = await _camera_server_client!.TriggerCaptureAsync(
                    new Empty(),
                    deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);

                var reg_value = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue)!;
                string status = reg_value["status"].ToString()!;
                // As in the pre-trigger start, a nonzero status throws `ApplicationException` out
                // of the method rather than returning false.
                if (status != "0")
                {
                    string error = HandleServerError(nameof(StartPostTriggerAsync), status, null, OnRecordingError);
                    throw new ApplicationException(error);
                }
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(StartPostTriggerAsync), ex, OnRecordingError);
                return false;
            }
            catch (ApplicationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(StartPostTriggerAsync), ex.Message, OnRecordingError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts manual saving of frames between specified indices.
        /// </summary>
        /// <param name="startFrameIndex">Zero-based index of a starting frame to save.</param>
        /// <param name="endFrameIndex">Zero-based inclusive index of a ending frame to save.</param>
        public async Task<bool> TriggerManualSave(int startFrameIndex, int endFrameIndex)
        {
            // The frame indices are forwarded without local checks, and this method does not
            // change `_cameraState`.
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                var response = await _camera_server_client!.TriggerManualSaveAsync(
                    new TriggerManualSaveRequest { StartFrameIndex = startFrameIndex, EndFrameIndex = endFrameIndex },
                    deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);

                var reg_value = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue)!;
                string status = reg_value["status"].ToString()!;
                // Unlike the trigger methods above, a nonzero status here only reports and returns
                // false.
                if (status != "0")
                {
                    HandleServerError(nameof(TriggerManualSave), status, null, OnRecordingError);
                    return false;
                }
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(TriggerManualSave), ex, OnRecordingError);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(TriggerManualSave), ex.Message, OnRecordingError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts a long record session.
        /// </summary>
        /// <param name="duration">Duration of a long recording in minutes.</param>
        /// <param name="timePerFrame">Frame period expressed as an integer in units specified in next argument.</param>
        /// <param name="timeUnit">Units in which frame period is expressed.</param>
        public async Task<bool> StartLongRecordAsync(float duration, int timePerFrame, TimeUnit timeUnit)
        {
            // Only the null-client check can throw. All other failures are caught below and become
            // false.
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                var response = await _camera_server_client!.ConfigureLongRecordAsync(
                    new ConfigureLongRecordRequest
                    {
                        DurationMinutes = duration,
                        TimePerFrame = timePerFrame,
                        TimeUnit = timeUnit
                    },
                    deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);

                var reg_value = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue)!;
                string status = reg_value["status"].ToString()!;
                // The recording length is computed only after the server accepts the
                // configuration, so a rejected request leaves `_cameraState` untouched.
                if (status != "0")
                {
                    HandleServerError(nameof(StartLongRecordAsync), status, null, OnRecordingError);
                    return false;
                }

                // The frame period in seconds is `timePerFrame` times 1 for `Seconds`, 60 for
                // `Minutes`, and 3600 for any other unit. Frames = floor(duration × 60 / period) +
                // 1. For example, 2 minutes at 5 seconds gives 120 / 5 = 24, so 25 frames.
                _cameraState.RequestedRecordingLength = (uint)Math.Floor(
                    duration * 60 / (timePerFrame * (timeUnit == TimeUnit.Seconds ? 1 : timeUnit == TimeUnit.Minutes ? 60 : 3600))) + 1;
                // Long records have no pre-trigger section, so the whole requested length counts
                // as post-trigger frames.
                _cameraState.PreTriggerFrames = 0;
            }
            catch (Exception ex)
            {
                // Every failure, including RPC and server-parsing errors, is only logged as a
                // string here. `OnRecordingError` is not raised.
                LogString("Error triggering long record: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops any active (pre- or long-record) recording.
        /// </summary>
        public async Task<bool> StopRecordingAsync()
        {
            // Stopping is done by a single register write through `WriteRegistersAsync` rather
            // than a dedicated RPC. This method has no client check or try, so exceptions from
            // that helper or from parsing its response reach the caller.
            var response = await WriteRegistersAsync([(0xD310u, 0x40u)], nameof(StopRecordingAsync)).ConfigureAwait(false);
            var jsonArray = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue)!;
            
            if (jsonArray["status"].ToString() != "0")
            {
                // The server error is reported without `OnRecordingError`, unlike the recording
                // start methods.
                HandleServerError(nameof(StopRecordingAsync), jsonArray["status"].ToString()!, null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stops any active looping playback.
        /// </summary>
        public async Task<bool> StopLoopAsync()
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // This call gets a 150-second deadline, longer than the 30 seconds used by the
                // other control calls here.
                var response = await _camera_server_client!.StopLoopAsync(
                    new Empty(),
                    deadline: DateTime.UtcNow.AddSeconds(150)).ConfigureAwait(false);

                if (!response.Success)
                {
                    // The response carries no numeric code on this path, so the fixed code `"999"`
                    // is reported along with the server message or a default text.
                    HandleServerError(
                        nameof(StopLoopAsync),
                        "999",
                        string.IsNullOrWhiteSpace(response.Message) ? "Failed to stop active loop." : response.Message,
                        OnRecordingError);
                    return false;
                }

                // Local loop state is updated only from a successful response.
                UpdateLoopState(response);
                return true;
            }
            catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.DeadlineExceeded)
            {
                HandleRpcError(nameof(StopLoopAsync), ex, OnRecordingError);
                throw new TimeoutException("Timed out while stopping the active loop.", ex);
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(StopLoopAsync), ex, OnRecordingError);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(StopLoopAsync), ex.Message, OnRecordingError);
                return false;
            }
        }

        /// <summary>
        /// Backward-compatible shim for the original SDK PlaybackLoop API. The updated firmware now owns both live-source and playback loop control.
        /// </summary>
        public Task<bool> StopPlaybackLoopAsync()
            => StopLoopAsync();

        #endregion Capture and Recording

        #region Recording and Playback

        /// <summary>
        /// Deletes any 3D recording currently in memory.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteImageMemoryRecordingAsync()
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            // The log line is written before the client call, so it appears even when the request
            // later fails.
            LogString("DeleteImageMemoryRecordingAsync(): Deleting image memory recording.");

            try
            {
                var response = await _camera_server_client!.DeleteImageMemoryRecordingAsync(
                    new Empty(),
                    deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);

                Dictionary<string, object> reg_value = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue)!;
                
                // Server-side failures here are reported without `OnRecordingError`, while RPC and
                // unexpected errors below do raise it.
                if (reg_value["status"].ToString() != "0")
                {
                    HandleServerError(nameof(DeleteImageMemoryRecordingAsync), reg_value["status"].ToString()!, null);
                    return false;
                }
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(DeleteImageMemoryRecordingAsync), ex, OnRecordingError);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(DeleteImageMemoryRecordingAsync), ex.Message, OnRecordingError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes a stored 3D recording.
        /// </summary>
        /// <param name="recordingPath">The recording path exactly as returned by RecordingFileCallback.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        public async Task<bool> DeleteStoredRecordingAsync(string recordingPath, CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            // A blank path is rejected locally with code `"999"` and no request is sent.
            if (string.IsNullOrWhiteSpace(recordingPath))
            {
                HandleServerError(nameof(DeleteStoredRecordingAsync), "999", "Recording path must not be empty.", OnRecordingError);
                return false;
            }

            try
            {
                var response = await _camera_server_client!.DeleteStoredRecordingAsync(
                    new DeleteStoredRecordingRequest { RecordingPath = recordingPath },
                    deadline: DateTime.UtcNow.AddSeconds(30),
                    cancellationToken: cancellationToken).ConfigureAwait(false);

                // This RPC reports success in typed response fields, not in a JSON `RegValue`.
                if (!response.Success)
                {
                    // A failure with status code 0 is reported as `"999"`, so a failed delete is
                    // never reported with code 0.
                    var statusCode = response.StatusCode == 0 ? "999" : response.StatusCode.ToString();
                    HandleServerError(nameof(DeleteStoredRecordingAsync), statusCode, string.IsNullOrWhiteSpace(response.Message) ? "Failed to delete stored recording." : response.Message, OnRecordingError);
                    return false;
                }

                return true;
            }
            catch (RpcException ex)
            {
                // Both catches cover every exception type, so a cancelled token also ends in a
                // false return rather than an exception.
                HandleRpcError(nameof(DeleteStoredRecordingAsync), ex, OnRecordingError);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(DeleteStoredRecordingAsync), ex.Message, OnRecordingError);
                return false;
            }
        }

        /// <summary>
        /// Deletes all stored 3D recordings including the currently loaded playback sequence.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        public async Task<bool> DeleteAllStoredRecordingsAsync(CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // The confirmation flag is always set; the caller's call to this method is the
                // only confirmation.
                var response = await _camera_server_client!.DeleteAllStoredRecordingsAsync(
                    new DeleteAllStoredRecordingsRequest { Confirm = true },
                    deadline: DateTime.UtcNow.AddSeconds(30),
                    cancellationToken: cancellationToken).ConfigureAwait(false);

                if (!response.Success)
                {
                    // As in the single delete, a failure that carries code 0 is reported as
                    // `"999"`.
                    var statusCode = response.StatusCode == 0 ? "999" : response.StatusCode.ToString();
                    HandleServerError(nameof(DeleteAllStoredRecordingsAsync), statusCode, string.IsNullOrWhiteSpace(response.Message) ? "Failed to delete stored recordings." : response.Message, OnRecordingError);
                    return false;
                }

                return true;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(DeleteAllStoredRecordingsAsync), ex, OnRecordingError);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(DeleteAllStoredRecordingsAsync), ex.Message, OnRecordingError);
                return false;
            }
        }

        #endregion Recording and Playback

        #region Live 4D

        /// <summary>
        /// Starts live 4D displacement.
        /// </summary>
        /// <param name="roi">ROI over which to perform displacement analysis.</param>
        /// <param name="durationSeconds">Displacement duration in seconds.</param>
        /// <returns>True if live displacement has been successfully started.</returns>
        public async Task<bool> StartLiveDisplacementAsync(System.Drawing.Rectangle roi, float durationSeconds)
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            // The method name is kept in a local because it is passed to every error handler
            // below.
            string METHOD = nameof(StartLiveDisplacementAsync);
            try
            {
                // The `System.Drawing` rectangle is copied field by field into the protobuf `ROI`
                // message.
                var response = await _camera_server_client!.StartLiveDisplacementAsync(
                    new StartLiveDisplacementRequest
                    {
                        Roi = new ROI { X = roi.X, Y = roi.Y, Width = roi.Width, Height = roi.Height },
                        DurationSeconds = durationSeconds
                    },
                    deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);

                Dictionary<string, object> reg_value = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue)!;

                string status = reg_value["status"].ToString()!;
                if (status != "0")
                {
                    // A nonzero status is reported without `OnRecordingError` and without a
                    // message text.
                    HandleServerError(METHOD, status);
                    return false;
                }
         
                // The same `RegValue` string is parsed a second time, into string values, to read
                // `frames` and `roi`. A missing key throws and is caught below as an unexpected
                // error.
                Dictionary<string, string> fields = ParseFields(response.RegValue);
                if (int.TryParse(fields["frames"], out int frames))
                {
                    _cameraState.RequestedRecordingLength = (uint)frames;
                }
                else
                {
                    HandleServerError(METHOD, status, "Failed to parse frames value");
                    return false;
                }
                // The stored ROI is the one parsed from the server's reply, which may differ from
                // the `roi` argument. `Rectangle.Empty` is treated as a parse failure, but it is
                // stored before the check, and `RequestedRecordingLength` has already been updated
                // by then.
                _cameraState.AdjustedLiveDispROI = ParseRectangle(fields["roi"]);
                if (_cameraState.AdjustedLiveDispROI == System.Drawing.Rectangle.Empty)
                {
                    HandleServerError(METHOD, status, "Failed to parse ROI value");
                    return false;
                }
            }
            catch (RpcException ex)
            {
                HandleRpcError(METHOD, ex, OnRecordingError);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(METHOD, ex.Message, OnRecordingError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stops live 4D displacement.
        /// </summary>
        /// <returns></returns>
        public Task<bool> StopLiveDisplacementAsync()
        {
            // The public overload passes `false`, so a camera that does not implement the call is
            // reported as an error and the method returns false.
            return StopLiveDisplacementAsync(allowUnsupported: false);
        }

        /// <summary>
        /// With `allowUnsupported` true, an `Unimplemented` RPC status counts as success and is
        /// only logged. Every other failure reports and returns false.
        /// </summary>
        private async Task<bool> StopLiveDisplacementAsync(bool allowUnsupported)
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            string METHOD = nameof(StopLiveDisplacementAsync);

            try
            {
                var result = await _camera_server_client!.StopLiveDisplacementAsync(new Empty(),
                    deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);

                var reg_value = JsonConvert.DeserializeObject<Dictionary<string, object>>(result.RegValue)!;
                string status = reg_value["status"].ToString()!;
                if (status != "0")
                {
                    HandleServerError(METHOD, status);
                    return false;
                }
            }
            catch (RpcException ex) when (allowUnsupported && ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
            {
                // Compatibility camera; nothing needs to run at this point, as
                // the caller is preparing to reset their connection.
                _logger?.Information("Camera {Address} does not support Live Displacement; skipping its connection reset.", IPEndPoint.Address);
                return true;
            }
            catch (RpcException ex)
            {
                // Errors here are reported without `OnRecordingError`.
                HandleRpcError(METHOD, ex);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(METHOD, ex.Message);
                return false;
            }
            return true;
        }

        #endregion Live 4D

        #region Support Methods

        /// <summary>
        /// Powers down the camera in the same way as the SHUTDOWN button.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> PowerDownCameraAsync()
            => await PowerDownAsync(false, default).ConfigureAwait(false);

        /// <summary>
        /// Reboots the camera.
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        /// <returns></returns>
        public async Task<bool> RebootCameraAsync(CancellationToken token)
            => await PowerDownAsync(true, token).ConfigureAwait(false);
        
        #region Camera Logging Control

        /// <summary>
        /// Starts camera system logging.
        /// </summary>
        /// <param name="lineCount">Number of logs to get, used together with <paramref name="continuous"/>.</param>
        /// <param name="continuous">If true, starts continuously logging, ignoring <paramref name="lineCount"/>. If false, will log only <paramref name="lineCount"/> lines.</param>
        public void StartSystemLogging(uint lineCount = 1000, bool continuous = false)
        {
            // Capture runs in the background: after the checks below, the method starts a task and
            // returns at once, without reporting whether capture began.
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            // During reboot or shutdown the request is silently ignored.
            if (_cameraIsRebooting || _cameraIsShuttingDown)
            {
                return;
            }

            // `Wait(0)` tries to take the semaphore without blocking. If no slot is free, the
            // request is dropped silently, not queued. The slot is released only in the task's
            // `finally`.
            if (!_serverLogSemaphore.Wait(0))
            {
                return;
            }

            _serverLogCts?.Cancel(); // cancel any prior logging call
            // Linking to `_instanceCts` means that cancelling the instance token stops the capture
            // just as `StopSystemLogging` does.
            _serverLogCts = CancellationTokenSource.CreateLinkedTokenSource(_instanceCts.Token);

            // Every exception is handled inside the task, so the stored task completes without
            // faulting.
            _serverLogTask = Task.Run(async () =>
           {
               try
               {
                   // The header shows the requested mode. For example, 1000 lines gives "of 1000
                   // lines", 1 gives "of 1 line", and `continuous` gives "continuously".
                   LogServerString($"--- Starting system log capture {(!continuous ? (lineCount > 1 ? $"of {lineCount} lines" : $"of {lineCount} line") : "continuously")} ---");
                   LogServerString("Priority levels: 0=EMERG, 1=ALERT, 2=CRIT, 3=ERR, 4=WARNING, 5=NOTICE, 6=INFO, 7=DEBUG");
                   // `Follow = continuous` keeps the stream open for new entries. Cancellation
                   // reaches it only through the token given to the call, since `MoveNext` below
                   // gets none.
                   using var call = _camera_server_client!.GetSystemLogs(
                       new GetSystemLogsRequest { MaxLines = (int)lineCount, Follow = continuous }, cancellationToken: _serverLogCts.Token);
                   while (await call.ResponseStream.MoveNext())
                   {
                       var entry = call.ResponseStream.Current;
                       LogServerString($"[{entry.Timestamp}]({entry.Priority})({entry.Source}): {entry.Message}");
                   }
               }
               catch (OperationCanceledException)
               {
                   // Logging cancelled
                   return;
               }
               catch (RpcException rpcEx)
               {
                   // A resource-exhausted status adds this marker line, then goes through the same
                   // reporting check as other RPC errors.
                   if (rpcEx.StatusCode == Grpc.Core.StatusCode.ResourceExhausted)
                   {
                       LogServerString($"***** Another thread is already acquiring system logs *****");
                   }
                   // The condition reduces to: report unless cancellation was requested and the
                   // status is `Cancelled`. A capture stopped on purpose therefore ends quietly,
                   // while other errors during a stop are still reported.
                   if (!_serverLogCts.IsCancellationRequested || (_serverLogCts.IsCancellationRequested && rpcEx.StatusCode != Grpc.Core.StatusCode.Cancelled))
                   {
                       HandleRpcError(nameof(StartSystemLogging), rpcEx);
                   }
                   return;
               }
               catch (Exception ex)
               {
                   HandleUnexpectedError(nameof(StartSystemLogging), ex.Message);
                   return;
               }
               finally
               {
                   // The `finally` runs on every exit, including the early returns above. So the
                   // footer is always written and the semaphore is always released.
                   LogServerString("--- Stopped system log capture ---");
                   _serverLogSemaphore.Release();
               }
           });
        }

        /// <summary>
        /// Stops camera logging.
        /// </summary>
        public void StopSystemLogging()
        {
            // Only cancellation is signalled; the task is not awaited. A `StartSystemLogging` call
            // made right after this can still find the semaphore taken and be dropped.
            _serverLogCts?.Cancel();
        }

        #endregion Camera Logging Control

        /// <summary>
        /// Returns the firmware manifest release track preference for the current configuration.
        /// </summary>
        private static string GetPreferredFirmwareManifestReleaseTrack()
        {
            return GetPreferredFirmwareReleaseTrack();
        }

        /// <summary>
        /// Diagnostic string describing which firmware_manifest.json location will be used and which
        /// release track preference it applies for the current configuration.
        /// </summary>
        private static string DescribeFirmwareManifestSelection(string preferredReleaseTrack)
        {
            // Combines the resolved endpoint's description with the manifest file name and the
            // release-track preference into one diagnostic line.
            var endpoint = ResolveFirmwareUpdateEndpointInfo();
            return $"{endpoint.Description}; {FIRMWARE_MANIFEST_FILE_NAME} release track preference: {preferredReleaseTrack}";
        }

        /// <summary>
        /// Returns the most recent entry in the manifest history whose release track
        /// matches the preferred value and whose minimum previous version is not higher than the current camera version.
        /// </summary>
        private FirmwareHistoryEntry? GetBestCompatibleFirmwareEntry(FirmwareManifest? manifest, string? hardwareId, Version currentCamVersion, string? preferredReleaseTrack)
        {
            // A missing manifest or history means there is no candidate, so the method returns
            // null.
            if (manifest == null || manifest.History == null) return null;

            // The filters below are chained lazily and run only when `FirstOrDefault` pulls
            // results. They apply in order: API level at most 4, hardware, release track, then
            // minimum previous version.
            var options = manifest.History.AsEnumerable();

            // Filter firmware to those that will work on this version of the SDK
            options = options.Where(h => h.ApiLevel <= 4);

            // Hardware filtration: entries that list no supported hardware IDs are kept.
            if (!string.IsNullOrEmpty(hardwareId))
            {
                // An empty `hardwareId` skips this filter, so entries for any hardware stay in.
                options = options.Where(h =>
                    h.SupportedHardwareIds == null ||
                    h.SupportedHardwareIds.Count == 0 ||
                    h.SupportedHardwareIds.Contains(hardwareId));
            }

            // Release track filtration: entries without a release track are kept.
            if (!string.IsNullOrWhiteSpace(preferredReleaseTrack))
            {
                // Track names are compared case-insensitively, and a blank preference skips this
                // filter entirely.
                options = options.Where(h =>
                    string.IsNullOrEmpty(h.ReleaseTrack) ||
                    h.ReleaseTrack.Equals(preferredReleaseTrack, StringComparison.OrdinalIgnoreCase));
            }

            // Version filtration
            options = options.Where(h => string.IsNullOrEmpty(h.MinPreviousVersion) || new Version(h.MinPreviousVersion) <= currentCamVersion);

            // Because the query is lazy, a malformed version string in any remaining entry throws
            // here, out of this method. For example, with camera 2.1, an entry for 2.4 with
            // minimum 2.2 and one for 2.3 with minimum 2.0 leave only 2.3. Equal versions keep
            // their history order, so the first one wins.
            return options.OrderByDescending(h => new Version(h.Version)).FirstOrDefault();
        }

        /// <summary>
        /// Retrieves the firmware status from the update server.
        /// </summary>
        /// <returns></returns>
        public async Task<IrisHSFirmwareStatus> GetFwStatusAsync(CancellationToken cancellationToken)
        {
            // The instance's reachability check, URL fetch and internal-server override are passed
            // in as arguments, so the core routine uses them rather than looking them up itself.
            return await GetFwStatusCoreAsync(
                cancellationToken,
                canReachServer: CanReachServer,
                getStringFromUrlAsync: GetStringFromUrlAsync,
                useInternalUpdateServer: UseInternalUpdateServerOverride).ConfigureAwait(false);
        }
        #endregion Support Methods
    }
}
