/*
 * Changes camera settings and drives recording, loop playback and piping leases on the camera
 * server, over two kinds of call. Register setters send address/value pairs through
 * WriteRegistersAsync and treat the request as done only when the JSON in RegValue has a "status"
 * of "0". Typed gRPC calls on _camera_server_client instead carry Success, StatusCode and Message
 * fields, and all of them use a 30-second deadline. The shared _cameraState cache holds the last
 * applied gain, ROI, bit depth, fan state and recording counters. Failures go through
 * HandleServerError, HandleRpcError or HandleUnexpectedError. Depending on the method, the caller
 * then gets false, a failure response object, or an exception.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using IxveTo.grpc;

namespace IxveTo.Sdk
{
    /// <summary>
    /// gprc client to read and write registers from Iris MA camera server. Read/write operations are
    /// over gprc calls to IrisMA server.
    /// </summary>
    public partial class IrisMA : IIxveTo, IDisposable
    {
        /// <summary>
        /// Sets the low light image brightness.
        /// </summary>
        /// <param name="lowlightBrightnessPercent"></param>
        /// <returns></returns>
        public async Task<bool> SetLowLightBrightnessAsync(float lowlightBrightnessPercent)
        {
            // Every failure inside this block becomes a false return after it is reported,
            // including a missing "status" key or bad JSON. Nothing is thrown to the caller.
            try
            {
                // Get minShutterSpeed and maxShutterSpeed to derive the shutterSpeed
                var registeraddresses = new List<uint>()
                {
                    0xE83Cu,
                    0xC051u
                };

                // Both addresses are read in one round trip. The result is a dictionary keyed by
                // register address text, with the values as strings.
                var readvalues = await ReadMultipleRegisterAsync(registeraddresses).ConfigureAwait(false);
                // The lookup key must match how ReadMultipleRegisterAsync spells its keys:
                // GigeMsg.UIntToHexString output, lower-cased. If the spelling differs,
                // TryGetValue misses and leaves the value null.
                string regminAddress = GigeMsg.UIntToHexString(0xE83Cu).ToLower();
                readvalues.TryGetValue(regminAddress, out var minvalue);

                string regmaxAddress = GigeMsg.UIntToHexString(0xC051u).ToLower();
                readvalues.TryGetValue(regmaxAddress, out var maxvalue);

                // A missing key and an empty value are handled the same way. Both stop the method
                // before any write, with a fixed message describing the failure.
                if (string.IsNullOrEmpty(minvalue) || string.IsNullOrEmpty(maxvalue))
                {
                    HandleServerError("SetLowLightBrightnessAsync", "Failed to retrieve min/max shutter speed", null);
                    return false;
                }

                // The new value is a linear blend between the two values read back, with the
                // percentage as the weight. For example, with 1000 and 5000 read and 25 percent:
                // 1000 + 4000 * 25 / 100f = 2000. The float result is then cast to uint, which
                // truncates any fraction.
                if (uint.TryParse(minvalue, out var minShutterSpeed) && uint.TryParse(maxvalue, out var maxShutterSpeed))
                {
                    // Compute the new shutter speed based on the percentage
                    var shutterspeed = (uint)(minShutterSpeed + (maxShutterSpeed - minShutterSpeed) * lowlightBrightnessPercent / 100f);

                    // The computed value goes to a different register from the two that were read,
                    // as a single-entry batch. The method name is passed along so the write helper
                    // can label its own logging or errors.
                    var response = await WriteRegistersAsync([ new(0xC050u, shutterspeed)],
                        nameof(SetLowLightBrightnessAsync)).ConfigureAwait(false);
                    // RegValue is expected to hold a JSON object. Only its "status" entry is
                    // checked, and it is compared as a string, so any other text counts as a
                    // failure.
                    var regResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
                    var status = regResponse["status"].ToString();
                    if (status != "0")
                    {
                        HandleServerError("SetLowLightBrightnessAsync", status);
                        return false;
                    }
                }
            }
            catch (RpcException ex)
            {
                // gRPC transport failures are reported separately from server-side status
                // failures, so callers see a distinct error path for each.
                HandleRpcError("SetLowLightBrightnessAsync", ex);
                return false;
            }
            catch (Exception ex)
            {
                // Only the message text is passed on. The exception object and its stack trace are
                // not forwarded.
                HandleUnexpectedError("SetLowLightBrightnessAsync", ex.Message);
                return false;
            }

            // Success is assumed once no earlier branch has returned false.
            return true;
        }

        /// <summary>
        /// Sets Gain level (1-4)
        /// </summary>
        /// <param name="gainLevel"></param>
        /// <returns></returns>
        public async Task<bool> SetGainAsync(IxveToEnumAnalogGain gainLevel)
        {
            // This starting value is written as-is for any enum value not listed below. The three
            // listed cases each replace it with their own register value.
            var reg = 100u;

            // Each gain enum value maps to a fixed raw register value. Keep this table in sync
            // with the enum if new levels are added.
            switch (gainLevel)
            {
                case IxveToEnumAnalogGain.ag_1: reg = 0x80000064u; break;
                case IxveToEnumAnalogGain.ag_2: reg = 0x800000C8u; break;
                case IxveToEnumAnalogGain.ag_4: reg = 0x80000190u; break;
            }

            // This method has no try/catch. RPC failures, bad JSON or a missing "status" key all
            // propagate to the caller as exceptions instead of returning false.
            var response = await WriteRegistersAsync([new(0xE844u, reg)], nameof(SetGainAsync)).ConfigureAwait(false);

            // The same status-string check used by the other register setters: "0" means the
            // camera accepted the write.
            var regResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            var status = regResponse["status"].ToString();
            if (status != "0")
            {
                HandleServerError("SetGainAsync", status);
                return false;
            }

            // The cache is updated only after the camera confirms the write. _cameraState
            // therefore reflects the last gain that was actually applied.
            _cameraState.Gain = gainLevel;
            return true;
        }

        /// <summary>
        /// Sets a clip of the camera sensor's image as Region of Interest (ROI)
        /// </summary>
        /// <param name="roi"></param>
        /// <returns></returns>
        public async Task<bool> SetImageROIAsync(System.Drawing.Rectangle roi)
        {
            // A flag is used instead of early returns so the cache update below runs in exactly
            // one place, and only when no failure path has cleared it.
            var success = true;

            try
            {
                // All six writes go in one ordered batch. The same register is set to 1 before the
                // four geometry values and back to 0 after them, bracketing the update. Keep that
                // order if fields are added. The rectangle's signed coordinates are cast straight
                // to uint.
                var response = await WriteRegistersAsync([
                    new(0xC24Cu, 1u),
                    new(0xE81Cu, (uint)roi.X),
                    new(0xE820u, (uint)roi.Y),
                    new(0xD300u, (uint)roi.Width),
                    new(0xD304u, (uint)roi.Height),
                    new(0xC24Cu, 0u)
                ], nameof(SetImageROIAsync)).ConfigureAwait(false);

                // A single status covers the whole batch. There is no per-register result, so a
                // partial failure cannot be told apart from a full one.
                var regResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
                var status = regResponse["status"].ToString();
                if (status != "0")
                {
                    // OnConfigurationError is passed so that ROI failures are reported through
                    // that handler. The plain setters call without one.
                    HandleServerError("SetImageROIAsync", status, null, OnConfigurationError);
                    success = false;
                }
            }
            catch (RpcException ex)
            {
                // Transport failures are routed to the same configuration-error handler as
                // server-side status failures.
                HandleRpcError("SetImageROIAsync", ex, OnConfigurationError);
                success = false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError("SetImageROIAsync", ex.Message, OnConfigurationError);
                success = false;
            }

            // The cached ROI changes only when all three failure paths were avoided. After any
            // failure it keeps the last rectangle that was successfully applied.
            if (success)
            {
                _cameraState.ROI = roi;
            }

            return success;
        }

        /// <summary>
        /// Sets image bit depth (format)
        /// </summary>
        /// <param name="imageFormat"></param>
        /// <returns></returns>
        public async Task<bool> SetBitDepthAsync(IxveToEnumImageFormat imageFormat)
        {
            // Raw_8 selects one register value, and every other format selects the other. Any
            // added format will therefore write 48 unless this line changes.
            var reg = imageFormat == IxveToEnumImageFormat.Raw_8 ? 20u : 48u;
            // There is no try/catch, so transport or JSON errors reach the caller as exceptions.
            var response = await WriteRegistersAsync([new(0xC020u, reg)], nameof(SetBitDepthAsync)).ConfigureAwait(false);
            var responsestatus = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            var status = responsestatus["status"].ToString();
            if (status != "0")
            {
                HandleServerError("SetBitDepthAsync", status);
                return false;
            }

            // The cache is updated only after a "0" status.
            _cameraState.BitDepth = imageFormat;
            return true;
        }

        /// <summary>
        /// Sets the sensor binning resolution. Binning is a pixel "merge" performed by the sensor.
        /// </summary>
        /// <param name="binning"></param>
        /// <returns></returns>
        public async Task<bool> SetBinningAsync(IxveToEnumBinning binning)
        {
            // The initial value equals the bin_None case, so enum values not listed below fall
            // back to the no-binning setting.
            var reg = 0x101u;

            switch (binning)
            {
                case IxveToEnumBinning.bin_None: reg = 0x101u; break;
                case IxveToEnumBinning.bin_2X:   reg = 0x102u; break;
                case IxveToEnumBinning.bin_4X:   reg = 0x104u; break;
            }

            // Unlike gain and bit depth, a successful binning write does not update _cameraState.
            // Nothing in the cache records the current binning.
            var response = await WriteRegistersAsync([new(0xE84Cu, reg)], nameof(SetBinningAsync)).ConfigureAwait(false);

            var regResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            var status = regResponse["status"].ToString();
            if (status != "0")
            {
                HandleServerError("SetBinningAsync", status);
                return false;
            }

            // Reaching here means the camera returned "0" for the binning register.
            return true;
        }

        /// <summary>
        /// Sets sync in on/off.
        /// </summary>
        /// <param name="syncInOn"></param>
        /// <returns></returns>
        public async Task<bool> SetSyncInOnAsync(bool syncInOn)
        {
            // On and off are written as two different whole-register values. This is not a single
            // bit toggle, so the other bits of the register are set as well.
            var writetoregister = syncInOn ? 0x10011u : 0x10u;
            // This is a single-register batch with no try/catch. Exceptions go to the caller,
            // while a non-zero status returns false.
            var response = await WriteRegistersAsync([new(0xE900u, writetoregister)], nameof(SetSyncInOnAsync)).ConfigureAwait(false);

            var regResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            var status = regResponse["status"].ToString();
            if (status != "0")
            {
                HandleServerError("SetSyncInOnAsync", status);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets auto save on or off
        /// </summary>
        /// <param name="enabled"></param>
        public async Task<bool> SetAutoSaveAsync(bool enabled)
        {
            // The bool is written as 1 or 0. Nothing is cached locally, so the current setting has
            // to be read back from the camera.
            var writetoregister = enabled ? 1u : 0u;
            var response = await WriteRegistersAsync([new(0xA050u, writetoregister)], nameof(SetAutoSaveAsync)).ConfigureAwait(false);

            var regResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            var status = regResponse["status"].ToString();
            if (status != "0")
            {
                HandleServerError("SetAutoSaveAsync", status);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the register setters above, this uses a typed RPC with structured Success,
        /// StatusCode and Message fields instead of the JSON status string.
        /// </summary>
        public async Task<bool> SetSyncOutAsync(bool enabled, bool perFrame, SyncOutChannel channel, SyncOutPolarity polarity, SyncOutPulseWidthMode pulseWidthMode, uint? dutyCyclePercent = null)
        {
            // The connection check sits outside the try, so EntryPointNotFoundException reaches
            // the caller instead of being turned into false.
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            var method = nameof(SetSyncOutAsync);
            // All arguments are logged before the call, with "unspecified" shown when no duty
            // cycle was given.
            LogStringWMethodName(method, $"Updating Sync Out (enabled={enabled}, perFrame={perFrame}, channel={channel}, polarity={polarity}, pulseWidthMode={pulseWidthMode}, dutyCyclePercent={(dutyCyclePercent.HasValue ? dutyCyclePercent.Value.ToString() : "unspecified")}).");

            try
            {
                // The SDK's channel, polarity and pulse-width enums are copied into the request
                // unchanged.
                var request = new SetSyncOutRequest
                {
                    Enabled = enabled,
                    PerFrame = perFrame,
                    Channel = channel,
                    Polarity = polarity,
                    PulseWidthMode = pulseWidthMode
                };

                // The duty cycle is assigned only when a value was supplied. Otherwise the request
                // field keeps its default.
                if (dutyCyclePercent.HasValue)
                    request.DutyCyclePercent = dutyCyclePercent.Value;

                // There is no caller-supplied token here, so the call can end only by completing,
                // failing, or reaching the 30-second deadline.
                var response = await _camera_server_client.SetSyncOutAsync(
                    request,
                    null,
                    DateTime.UtcNow.AddSeconds(30),
                    CancellationToken.None
                ).ConfigureAwait(false);

                // A false Success is treated as a server-side failure even when the RPC itself
                // completed.
                if (!response.Success)
                {
                    // A status code left at its default is reported as "999", so the error handler
                    // always receives a non-default code. The same fallback is used by the other
                    // typed RPCs below.
                    var statusCode = response.StatusCode == default ? "999" : response.StatusCode.ToString();
                    HandleServerError(method, statusCode, string.IsNullOrWhiteSpace(response.Message) ? "Failed to update Sync Out." : response.Message);
                    return false;
                }

                return true;
            }
            catch (RpcException ex)
            {
                HandleRpcError(method, ex);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(method, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Switches camera fans on or off
        /// </summary>
        /// <param name="fansOn"></param>
        public async Task<bool> SetFansAsync(bool fansOn)
        {
            // The bool is written as 1 or 0 to a single register, with no try/catch around the
            // call.
            var response = await WriteRegistersAsync([new(0xC7D8u, (uint)(fansOn ? 1 : 0))], nameof(SetFansAsync)).ConfigureAwait(false);
            var regResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            var status = regResponse["status"].ToString();
            if (status != "0")
            {
                HandleServerError("SetFansAsync", status);
                return false;
            }

            // The cached fan flag follows the confirmed write only.
            _cameraState.AreFansOn = fansOn;
            return true;
        }

        /// <summary>
        /// Sets the native camera name.
        /// </summary>
        /// <param name="cameraName"></param>
        public async Task<bool> SetCameraNameAsync(string cameraName)
        {
            // This is checked before the try, so a missing connection throws instead of returning
            // false.
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            var method = nameof(SetCameraNameAsync);
            // A null name is sent as an empty string, so the request never carries null.
            var normalizedName = cameraName ?? string.Empty;
            // Only the length of the name is logged, not the name itself.
            LogStringWMethodName(method, $"Updating camera name (length={normalizedName.Length}).");

            try
            {
                // The normalized name is sent as-is. Length and character checks, if any, are left
                // to the server.
                var response = await _camera_server_client.SetCameraNameAsync(
                    new SetCameraNameRequest { CameraName = normalizedName },
                    null,
                    DateTime.UtcNow.AddSeconds(30),
                    CancellationToken.None
                ).ConfigureAwait(false);

                // Server-side rejection returns false after reporting, falling back to a generic
                // message when the server gives none.
                if (!response.Success)
                {
                    var statusCode = response.StatusCode == default ? "999" : response.StatusCode.ToString();
                    HandleServerError(method, statusCode, string.IsNullOrWhiteSpace(response.Message) ? "Failed to set camera name." : response.Message);
                    return false;
                }

                return true;
            }
            catch (RpcException ex)
            {
                HandleRpcError(method, ex);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(method, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Enables or disables stored recording auto-delete behavior.
        /// </summary>
        public async Task<bool> SetAutoDeleteStoredRecordingsEnabledAsync(bool enabled, CancellationToken cancellationToken = default)
        {
            // The cast to object makes this a plain reference null check, which bypasses any ==
            // operator the client type might define.
            if ((object)_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // The caller's cancellation token is forwarded together with the 30-second
                // deadline. Whichever comes first ends the call.
                var response = await _camera_server_client.SetAutoDeleteConfigAsync(
                    new SetAutoDeleteConfigRequest
                    {
                        Enabled = enabled
                    },
                    null,
                    DateTime.UtcNow.AddSeconds(30),
                    cancellationToken
                ).ConfigureAwait(false);

                if (!response.Success)
                {
                    // A zero status code on a failed response is reported as "999", matching the
                    // fallback used elsewhere in this class.
                    string statusCode = response.StatusCode == 0u ? "999" : response.StatusCode.ToString();
                    HandleServerError(nameof(SetAutoDeleteStoredRecordingsEnabledAsync), statusCode,
                        string.IsNullOrWhiteSpace(response.Message) ? "Failed to update auto-delete configuration." : response.Message);
                    return false;
                }

                return true;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(SetAutoDeleteStoredRecordingsEnabledAsync), ex);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(SetAutoDeleteStoredRecordingsEnabledAsync), ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Updates the JPEG stack autosave configuration.
        /// </summary>
        public async Task<bool> SetJpegStackAutosaveConfigAsync(bool enabled, uint debounceMs = 0u, CancellationToken cancellationToken = default)
        {
            // This uses the same reference null check as above, before the try, so it throws
            // rather than returning false.
            if ((object)_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // debounceMs defaults to 0 and is passed through without range checks.
                var response = await _camera_server_client.SetJpegStackAutosaveConfigAsync(
                    new SetJpegStackAutosaveConfigRequest
                    {
                        Enabled = enabled,
                        DebounceMs = debounceMs
                    },
                    null,
                    DateTime.UtcNow.AddSeconds(30),
                    cancellationToken
                ).ConfigureAwait(false);

                if (!response.Success)
                {
                    string statusCode = response.StatusCode == 0u ? "999" : response.StatusCode.ToString();
                    HandleServerError(nameof(SetJpegStackAutosaveConfigAsync), statusCode,
                        string.IsNullOrWhiteSpace(response.Message) ? "Failed to update JPEG stack autosave configuration." : response.Message);
                    return false;
                }

                return true;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(SetJpegStackAutosaveConfigAsync), ex);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(SetJpegStackAutosaveConfigAsync), ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns a session object built by the piping call invoker rather than a raw response.
        /// Unlike the lease RPCs below, every failure is rethrown instead of being converted into a
        /// failure response.
        /// </summary>
        public async Task<PipingModeSession> BeginPipingSessionAsync(CancellationToken cancellationToken = default)
        {
            // The field is copied to a local first, so the null check and the call below use the
            // same instance even if the field is replaced meanwhile.
            var pipingCallInvoker = _pipingCallInvoker;
            // Both the server client and the piping invoker must exist. If either is missing, the
            // method throws before any work is done.
            if ((object)_camera_server_client == null || (object)pipingCallInvoker == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // Each call takes a fresh request ID from NextPipingRequestId and reuses the
                // stored client instance ID.
                return await pipingCallInvoker.BeginSessionAsync(
                    _pipingClientInstanceId,
                    NextPipingRequestId(),
                    cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown without being reported as an error.
                throw;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(BeginPipingSessionAsync), ex);
                // The RPC error is reported first and then rethrown unchanged, so callers receive
                // the original RpcException.
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(BeginPipingSessionAsync), ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Zero for either ID means "not supplied". The client instance ID is resolved by
        /// ResolvePipingClientInstanceId, and a zero request ID is replaced with the next generated
        /// one.
        /// </summary>
        public async Task<BeginPipingModeResponse> BeginPipingModeAsync(ulong clientInstanceId = 0UL, ulong requestId = 0UL, CancellationToken cancellationToken = default)
        {
            if ((object)_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // Failures are returned to the caller as a response with Success false, except for
                // cancellation, which throws.
                var response = await _camera_server_client.BeginPipingModeAsync(
                    new BeginPipingModeRequest
                    {
                        ClientInstanceId = ResolvePipingClientInstanceId(clientInstanceId),
                        RequestId = requestId == 0UL ? NextPipingRequestId() : requestId
                    },
                    null,
                    DateTime.UtcNow.AddSeconds(30),
                    cancellationToken).ConfigureAwait(false);

                // A server-side failure is reported but not thrown. The response is still returned
                // so the caller can inspect its StatusCode and Message.
                if (!response.Success)
                {
                    string statusCode = response.StatusCode == 0u ? "999" : response.StatusCode.ToString();
                    HandleServerError(nameof(BeginPipingModeAsync), statusCode,
                        string.IsNullOrWhiteSpace(response.Message) ? "Failed to begin piping mode." : response.Message);
                }

                // This is the server's own response, whether it succeeded or failed.
                return response;
            }
            catch (RpcException ex)
            {
                // A transport failure is reported and then turned into a synthetic failed
                // response. Its StatusCode is the numeric gRPC status code and its Message is the
                // status detail.
                HandleRpcError(nameof(BeginPipingModeAsync), ex);
                return new BeginPipingModeResponse
                {
                    Success = false,
                    StatusCode = (uint)ex.Status.StatusCode,
                    Message = ex.Status.Detail
                };
            }
            catch (OperationCanceledException)
            {
                // This catch is placed before the general one, so cancellation propagates as an
                // exception instead of becoming a failed response.
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(BeginPipingModeAsync), ex.Message);
                // Any other exception becomes a failed response with the 999 code and the
                // exception message.
                return new BeginPipingModeResponse
                {
                    Success = false,
                    StatusCode = 999,
                    Message = ex.Message
                };
            }
        }

        /// <summary>
        /// Renews a piping lease. The caller supplies the lease ID and a renewal sequence number,
        /// while a zero client instance ID is resolved the same way as in BeginPipingModeAsync.
        /// </summary>
        public async Task<KeepAlivePipingModeResponse> KeepAlivePipingModeAsync(ulong clientInstanceId = 0UL, ulong leaseId = 0UL, ulong sequence = 0UL, CancellationToken cancellationToken = default)
        {
            if ((object)_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            // Both argument checks run before the try, so an ArgumentOutOfRangeException always
            // reaches the caller instead of becoming a failed response.
            if (leaseId == 0UL)
                throw new ArgumentOutOfRangeException(nameof(leaseId), "The piping lease ID must be non-zero.");

            // A zero sequence is rejected, so the caller must pass a non-zero renewal number.
            if (sequence == 0UL)
                throw new ArgumentOutOfRangeException(nameof(sequence), "The piping renewal sequence must be non-zero.");

            try
            {
                var response = await _camera_server_client.KeepAlivePipingModeAsync(
                    new KeepAlivePipingModeRequest
                    {
                        ClientInstanceId = ResolvePipingClientInstanceId(clientInstanceId),
                        LeaseId = leaseId,
                        Sequence = sequence
                    },
                    null,
                    DateTime.UtcNow.AddSeconds(30),
                    cancellationToken).ConfigureAwait(false);

                if (!response.Success)
                {
                    string statusCode = response.StatusCode == 0u ? "999" : response.StatusCode.ToString();
                    HandleServerError(nameof(KeepAlivePipingModeAsync), statusCode,
                        string.IsNullOrWhiteSpace(response.Message) ? "Failed to renew piping mode." : response.Message);
                }

                return response;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(KeepAlivePipingModeAsync), ex);
                // The synthetic failure response echoes the caller's lease ID, so a caller that
                // reads LeaseId from the response still sees the lease it tried to renew.
                return new KeepAlivePipingModeResponse
                {
                    Success = false,
                    StatusCode = (uint)ex.Status.StatusCode,
                    Message = ex.Status.Detail,
                    LeaseId = leaseId
                };
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(KeepAlivePipingModeAsync), ex.Message);
                return new KeepAlivePipingModeResponse
                {
                    Success = false,
                    StatusCode = 999,
                    Message = ex.Message,
                    LeaseId = leaseId
                };
            }
        }

        /// <summary>
        /// Ends a piping lease, returning the base Response type. It follows the same error
        /// conventions as Begin and KeepAlive.
        /// </summary>
        public async Task<Response> EndPipingModeAsync(ulong clientInstanceId = 0UL, ulong leaseId = 0UL, CancellationToken cancellationToken = default)
        {
            if ((object)_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            // This is checked before the try, so a zero lease ID throws instead of returning a
            // failed response.
            if (leaseId == 0UL)
                throw new ArgumentOutOfRangeException(nameof(leaseId), "The piping lease ID must be non-zero.");

            try
            {
                var response = await _camera_server_client.EndPipingModeAsync(
                    new EndPipingModeRequest
                    {
                        ClientInstanceId = ResolvePipingClientInstanceId(clientInstanceId),
                        LeaseId = leaseId
                    },
                    null,
                    DateTime.UtcNow.AddSeconds(30),
                    cancellationToken).ConfigureAwait(false);

                if (!response.Success)
                {
                    string statusCode = response.StatusCode == 0u ? "999" : response.StatusCode.ToString();
                    HandleServerError(nameof(EndPipingModeAsync), statusCode,
                        string.IsNullOrWhiteSpace(response.Message) ? "Failed to end piping mode." : response.Message);
                }

                return response;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(EndPipingModeAsync), ex);
                // A transport failure becomes a failed Response carrying the numeric gRPC status
                // code and detail.
                return new Response
                {
                    Success = false,
                    StatusCode = (uint)ex.Status.StatusCode,
                    Message = ex.Status.Detail
                };
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(EndPipingModeAsync), ex.Message);
                return new Response
                {
                    Success = false,
                    StatusCode = 999,
                    Message = ex.Message
                };
            }
        }

        /// <summary>
        /// Set camera to live mode when Live MA mode is enabled.
        /// </summary>
        public async Task<bool> LiveMAGoLiveAsync()
        {
            // The guard uses the locally cached flag rather than asking the camera, so it depends
            // on _cameraState.LiveMAOn having been kept current elsewhere.
            var isLiveMaMode = _cameraState.LiveMAOn;
            if (!isLiveMaMode)
            {
                LogStringWMethodName(nameof(LiveMAGoLiveAsync), "Live MA mode is not enabled.");
                return false;
            }

            LogString("LiveMAGoLiveAsync: Going live");

            // A single register write of 1, with no try/catch, so transport or JSON errors
            // propagate to the caller.
            var response = await WriteRegistersAsync([new(0xB100u, 1u)], nameof(LiveMAGoLiveAsync)).ConfigureAwait(false);
            var regResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
            var status = regResponse["status"].ToString();
            if (status != "0")
            {
                HandleServerError("LiveMAGoLiveAsync", status);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts a time-based capture. The server's reply is checked through the same JSON
        /// "status" field that register writes use, and not through a Success flag.
        /// </summary>
        public async Task<bool> StartStandardCaptureAsync(float captureDurationSeconds)
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // Reset session counter before launching the new capture.
                _cameraState.CapturedFrames = 0;

                // No cancellation token is passed, so only the 30-second deadline bounds the call.
                var response = await _camera_server_client.StartStandardCaptureAsync(
                    new StartStandardCaptureRequest { CaptureDurationSeconds = captureDurationSeconds },
                    null,
                    DateTime.UtcNow.AddSeconds(30)
                ).ConfigureAwait(false);

                // A non-"0" status is reported through OnRecordingError and makes the method
                // return false.
                var regResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
                var status = regResponse["status"].ToString();
                if (status != "0")
                {
                    HandleServerError("StartStandardCaptureAsync", status, null, OnRecordingError);
                    return false;
                }

                // The expected frame count is derived from the cached FPS. With FPS 30 and 2.5
                // seconds, 30 * 2.5 = 75, Math.Ceiling leaves 75, and one more frame gives 76. Any
                // fractional product is rounded up before the extra frame is added.
                _cameraState.RequestedRecordingLength = (uint)Math.Ceiling(_cameraState.FPS * captureDurationSeconds) + 1;
                // Standard captures have no pre-trigger portion, so this counter is cleared for
                // the new session.
                _cameraState.PreTriggerFrames = 0;
                return true;
            }
            catch (RpcException ex)
            {
                HandleRpcError("StartStandardCaptureAsync", ex, OnRecordingError);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError("StartStandardCaptureAsync", ex.Message, OnRecordingError);
                return false;
            }
        }

        /// <summary>
        /// Starts a capture that stops after a fixed number of frames. CapturedFrames is cleared
        /// before the RPC, so it is already zero even if the start fails.
        /// </summary>
        public async Task<bool> StartFrameCountCaptureAsync(int frameCount)
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // Reset session counter before launching the new capture.
                _cameraState.CapturedFrames = 0;

                var response = await _camera_server_client.StartFrameCountCaptureAsync(
                    new StartFrameCountCaptureRequest { FrameCount = frameCount },
                    null,
                    DateTime.UtcNow.AddSeconds(30)
                ).ConfigureAwait(false);

                var regResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RegValue);
                var status = regResponse["status"].ToString();
                if (status != "0")
                {
                    HandleServerError("StartFrameCountCaptureAsync", status, null, OnRecordingError);
                    return false;
                }

                // The requested length is exactly the frame count passed in, with no extra frame
                // added, unlike the duration-based capture.
                _cameraState.RequestedRecordingLength = (uint)frameCount;
                _cameraState.PreTriggerFrames = 0;
                return true;
            }
            catch (RpcException ex)
            {
                HandleRpcError("StartFrameCountCaptureAsync", ex, OnRecordingError);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError("StartFrameCountCaptureAsync", ex.Message, OnRecordingError);
                return false;
            }
        }

        // Maintains SDK-local state derived from loop-status responses.
        private void UpdateLoopState(LoopStatusResponse response)
        {
            // A null response leaves the cache unchanged.
            if (response == null)
                return;

            // Any loop state other than Idle counts as recording. This includes playback, since
            // StartPlaybackLoopAsync also feeds its response here.
            _cameraState.IsRecording = response.State != LoopState.Idle;
            // This overwrites any length set by an earlier capture call with the server's
            // FrameCount.
            _cameraState.RequestedRecordingLength = response.FrameCount;
        }

        // Starts the loop-record mode.
        public async Task<bool> StartRecordLoopAsync(uint frameCount = 0, uint playbackFps = 0,
            int startFrame = 0, int endFrame = -1, uint loopCount = 0, bool preserveSavedPartitionForPlayback = false)
        {
            // Both loop start methods share this shape: a typed request, a Success check, and then
            // the cache refreshed through UpdateLoopState.
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                var response = await _camera_server_client.StartRecordLoopAsync(
                    new StartRecordLoopRequest
                    {
                        FrameCount = frameCount,
                        PlaybackFps = playbackFps,
                        StartFrame = startFrame,
                        EndFrame = endFrame,
                        LoopCount = loopCount,
                        PreserveSavedPartitionForPlayback = preserveSavedPartitionForPlayback
                    },
                    null,
                    DateTime.UtcNow.AddSeconds(30)
                ).ConfigureAwait(false);

                // The response's own status code is not used on failure. The error is always
                // reported with the fixed code "999".
                if (!response.Success)
                {
                    HandleServerError("StartRecordLoopAsync", "999",
                        string.IsNullOrWhiteSpace(response.Message) ? "Failed to start record loop." : response.Message,
                        OnRecordingError);
                    return false;
                }

                // Reset local counters for the new session.
                _cameraState.CapturedFrames = 0;
                // Counters are cleared only after the server accepts the loop. A rejected start
                // therefore leaves the previous session's counts in place.
                _cameraState.PreTriggerFrames = 0;
                // This runs after the counter reset, so IsRecording and RequestedRecordingLength
                // come from the server's reply, not from the frameCount argument.
                UpdateLoopState(response);
                return true;
            }
            catch (RpcException ex)
            {
                HandleRpcError("StartRecordLoopAsync", ex, OnRecordingError);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError("StartRecordLoopAsync", ex.Message, OnRecordingError);
                return false;
            }
        }

        // Starts the playback loop.
        public async Task<bool> StartPlaybackLoopAsync(uint playbackFps = 0, int startFrame = 0, int endFrame = -1,
            PlaybackSource source = PlaybackSource.ReviewMemory)
        {
            // This throws before the try when there is no connection, so it never returns false
            // for that case.
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // The playback source defaults to ReviewMemory when the caller does not choose
                // one.
                var response = await _camera_server_client.StartPlaybackLoopAsync(
                    new StartPlaybackLoopRequest
                    {
                        PlaybackFps = playbackFps,
                        StartFrame = startFrame,
                        EndFrame = endFrame,
                        Source = source
                    },
                    null,
                    DateTime.UtcNow.AddSeconds(30)
                ).ConfigureAwait(false);

                if (!response.Success)
                {
                    HandleServerError("StartPlaybackLoopAsync", "999",
                        string.IsNullOrWhiteSpace(response.Message) ? "Failed to start playback loop." : response.Message,
                        OnRecordingError);
                    return false;
                }

                // Playback does not reset CapturedFrames or PreTriggerFrames. Only the loop state
                // and length are refreshed.
                UpdateLoopState(response);
                return true;
            }
            catch (RpcException ex)
            {
                HandleRpcError("StartPlaybackLoopAsync", ex, OnRecordingError);
                return false;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError("StartPlaybackLoopAsync", ex.Message, OnRecordingError);
                return false;
            }
        }

        // Returns the current loop-management snapshot and refreshes the SDK cache.
        public async Task<LoopStatusResponse> GetLoopStatusAsync(CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // The request has no fields: the protobuf Empty message is sent and the whole
                // snapshot comes back.
                var response = await _camera_server_client.GetLoopStatusAsync(
                    new Google.Protobuf.WellKnownTypes.Empty(),
                    null,
                    DateTime.UtcNow.AddSeconds(30),
                    cancellationToken
                ).ConfigureAwait(false);

                // Every successful status read also refreshes IsRecording and
                // RequestedRecordingLength in the cache.
                UpdateLoopState(response);
                return response;
            }
            catch (RpcException ex)
            {
                HandleRpcError("GetLoopStatusAsync", ex, OnRecordingError);
                // The RPC error is reported first. The caller then gets an ExternalException with
                // a fixed message and no inner exception attached.
                throw new ExternalException("Failed to read loop status.");
            }
            catch (OperationCanceledException)
            {
                // This catch comes after the RpcException one, but any cancellation that is not an
                // RpcException still propagates unchanged instead of being wrapped.
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError("GetLoopStatusAsync", ex.Message, OnRecordingError);
                throw new ExternalException("Failed to read loop status.");
            }
        }

        /// <summary>
        /// Blocks on the server until the loop is ready or timeoutMs passes there. The client
        /// deadline is set longer, so that the server's timeout can report first.
        /// </summary>
        public async Task<LoopStatusResponse> WaitForLoopReadyAsync(uint timeoutMs, CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // The deadline is computed in double, so adding 1000 cannot overflow uint. For
                // example, timeoutMs 5000 gives max(6000, 30000) = 30000 ms, while timeoutMs 60000
                // gives 61000 ms.
                var grpcDeadlineMs = Math.Max(timeoutMs + 1000d, 30000d);
                var response = await _camera_server_client.WaitForLoopReadyAsync(
                    new WaitForLoopReadyRequest
                    {
                        TimeoutMs = timeoutMs
                    },
                    null,
                    DateTime.UtcNow.AddMilliseconds(grpcDeadlineMs),
                    cancellationToken
                ).ConfigureAwait(false);

                // Whatever state the server reports at the end of the wait is written into the
                // cache.
                UpdateLoopState(response);
                return response;
            }
            catch (RpcException ex)
            {
                HandleRpcError("WaitForLoopReadyAsync", ex, OnRecordingError);
                // Failures surface as ExternalException after being reported through
                // OnRecordingError.
                throw new ExternalException("Failed to wait for loop readiness.");
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedError("WaitForLoopReadyAsync", ex.Message, OnRecordingError);
                throw new ExternalException("Failed to wait for loop readiness.");
            }
        }

        /// <summary>
        /// Asks the server for one frame of the JPEG stack by index. The server's response is
        /// returned unchanged, with no Success check or cache update here.
        /// </summary>
        public async Task<RequestJpegStackPlaybackFrameResponse> RequestJpegStackPlaybackFrameAsync(uint frameIndex, uint debounceMs = 0, CancellationToken cancellationToken = default)
        {
            if (_camera_server_client == null)
                throw new EntryPointNotFoundException("Not connected to camera server.");

            try
            {
                // The caller's token and the 30-second deadline both bound the call.
                return await _camera_server_client.RequestJpegStackPlaybackFrameAsync(
                    new RequestJpegStackPlaybackFrameRequest
                    {
                        FrameIndex = frameIndex,
                        DebounceMs = debounceMs
                    },
                    null,
                    DateTime.UtcNow.AddSeconds(30),
                    cancellationToken
                ).ConfigureAwait(false);
            }
            catch (RpcException ex)
            {
                HandleRpcError("RequestJpegStackPlaybackFrameAsync", ex, OnRecordingError);
                throw new ExternalException("Failed to request JPEG stack playback frame.");
            }
            catch (Exception ex)
            {
                // There is no separate cancellation catch in this method, so any non-RPC
                // exception, including OperationCanceledException, is reported and rethrown as
                // ExternalException.
                HandleUnexpectedError("RequestJpegStackPlaybackFrameAsync", ex.Message, OnRecordingError);
                throw new ExternalException("Failed to request JPEG stack playback frame.");
            }
        }
    }
}
