using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using IxveTo.grpc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxveTo.Sdk
{
    public partial class IrisMA : IIxveTo, IDisposable
    {
        #region Register helpers

        /// <summary>
        /// Turns a camera JSON reply ({"status":"0","0xe824":"30",...}) into name/value text pairs.
        /// Nested values (arrays, objects) keep their JSON text.
        /// </summary>
        private static Dictionary<string, string> ParseFields(string json)
        {
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var property in JObject.Parse(json).Properties())
            {
                fields[property.Name] = property.Value.Type == JTokenType.String
                    ? (string)property.Value
                    : property.Value.ToString(Formatting.None);
            }
            return fields;
        }

        /// <summary>Register values come as decimal text, or as hex with a 0x prefix.</summary>
        private static bool TryParseUInt32RegisterValue(string text, out uint value)
        {
            text = text?.Trim() ?? string.Empty;
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return uint.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
            }
            return uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Reads the registers and returns their values in the order asked.</summary>
        private async Task<uint[]> ReadRegisterValuesAsync(string caller, params uint[] regAddresses)
        {
            Dictionary<string, string> fields = regAddresses.Length == 1
                ? await ReadRegisterAsync(regAddresses[0]).ConfigureAwait(false)
                : await ReadMultipleRegisterAsync(regAddresses.ToList()).ConfigureAwait(false);
            if (fields == null)
            {
                throw new ExternalException($"{caller}: failed to read registers");
            }

            var values = new uint[regAddresses.Length];
            for (int i = 0; i < regAddresses.Length; i++)
            {
                if (!fields.TryGetValue(GigeMsg.UIntToHexString(regAddresses[i]), out string text)
                    || !TryParseUInt32RegisterValue(text, out values[i]))
                {
                    HandleServerError(caller, $"Failed to retrieve {GigeMsg.RegNameFromAddr(regAddresses[i])}");
                    throw new ExternalException($"Failed to read register {GigeMsg.RegNameFromAddr(regAddresses[i])}");
                }
            }
            return values;
        }

        /// <summary>
        /// Frame rates with the top bit set are 16.16 fixed point (see SetFrameRateAsync); others
        /// are whole frames per second.
        /// </summary>
        private static float ConvertIfFractionalFPS(uint value)
        {
            return (value & 0x80000000u) != 0
                ? (value & 0x7FFFFFFFu) / 65536f
                : value;
        }

        /// <summary>Parses "x,y,width,height" (brackets allowed); anything else gives Rectangle.Empty.</summary>
        private static Rectangle ParseRectangle(string text)
        {
            var parts = (text ?? string.Empty).Trim('[', ']', ' ', '"').Split(',');
            if (parts.Length != 4)
            {
                return Rectangle.Empty;
            }

            var values = new int[4];
            for (int i = 0; i < 4; i++)
            {
                if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]))
                {
                    return Rectangle.Empty;
                }
            }
            return new Rectangle(values[0], values[1], values[2], values[3]);
        }

        /// <summary>Splits a register value into its high and low 16-bit halves.</summary>
        private static void Break32BitIntoTwo16BitNumbers(uint value, out int high, out int low)
        {
            high = (int)(value >> 16);
            low = (int)(value & 0xFFFFu);
        }

        private async Task<uint> GetCameraStateAsync()
        {
            return (await ReadRegisterValuesAsync(nameof(GetCameraStateAsync), GigeMsg.GIGE_REG_CAMERA_STATE).ConfigureAwait(false))[0];
        }

        /// <summary>Current frame rate and the highest one the present settings allow.</summary>
        private async Task<(float fps, float maxFps)> GetFPSSettingsAsync()
        {
            var values = await ReadRegisterValuesAsync(nameof(GetFPSSettingsAsync), GigeMsg.GIGE_REG_FRAME_RATE, GigeMsg.GIGE_REG_MAX_FRAME_RATE).ConfigureAwait(false);
            return (ConvertIfFractionalFPS(values[0]), ConvertIfFractionalFPS(values[1]));
        }

        /// <summary>
        /// Brightness is where the shutter sits in its min..max range. With preferRequested, the
        /// value last set through SetBrightnessAsync is returned while the shutter still matches it,
        /// so a rounded readback does not drift from what the user chose.
        /// </summary>
        private async Task<float> GetExposurePercentageAsync(bool preferRequested)
        {
            var values = await ReadRegisterValuesAsync(nameof(GetExposurePercentageAsync),
                GigeMsg.GIGE_REG_SHUTTER_SPEED, GigeMsg.GIGE_REG_MIN_SHUTTER_SPEED, GigeMsg.GIGE_REG_MAX_SHUTTER_SPEED).ConfigureAwait(false);
            uint shutter = values[0], minShutter = values[1], maxShutter = values[2];
            if (maxShutter <= minShutter)
            {
                return 0f;
            }

            float percentage = (float)((long)shutter - minShutter) * 100.0f / (maxShutter - minShutter);
            if (preferRequested && _brightnessRequestValid && Math.Abs(percentage - _brightnessRequestReadback) < 0.01f)
            {
                return _brightnessRequest;
            }
            return percentage;
        }

        /// <summary>
        /// Reads the settings the client keeps locally (bit depth, ROI, gain, binning, frame rate)
        /// in the background after a connect.
        /// </summary>
        private void InitializeCameraState()
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    _cameraState.BitDepth = await GetBitDepthAsync().ConfigureAwait(false);
                    _cameraState.ROI = await GetImageROIAsync().ConfigureAwait(false);
                    _cameraState.Gain = await GetGainAsync().ConfigureAwait(false);
                    _cameraState.Binning = await GetBinningAsync().ConfigureAwait(false);
                    _cameraState.FPS = await GetFrameRateAsync().ConfigureAwait(false);
                    _cameraState.LiveMAOn = await GetLiveMAOnAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    LogStringWMethodName(nameof(InitializeCameraState), ex.Message);
                }
            });
        }

        /// <summary>Sets the camera clock and time zone to this computer's.</summary>
        private async Task<bool> SetCurrentTimeAsync()
        {
            try
            {
                var now = DateTimeOffset.Now;
                var response = await _camera_server_client.SetDateTimeAsync(new SetDateTimeRequest
                {
                    TimezoneId = NormalizeTimezoneId(TimeZoneInfo.Local.Id),
                    UtcOffset = FormatUtcOffset(now.Offset),
                    UnixTimeSeconds = (uint)now.ToUnixTimeSeconds()
                }, deadline: DateTime.UtcNow.AddSeconds(30)).ConfigureAwait(false);

                if (!response.Success)
                {
                    HandleServerError(nameof(SetCurrentTimeAsync), response.StatusCode.ToString(), response.Message);
                    return false;
                }
                return true;
            }
            catch (RpcException ex)
            {
                HandleRpcError(nameof(SetCurrentTimeAsync), ex);
                return false;
            }
        }

        /// <summary>Reads one field of a JSON reply (GetVersion, GetCameraServerBuildDate, ...).</summary>
        private string GetJsonReplyField(string caller, JsonResponse response, string field)
        {
            var fields = ParseFields(response.RegValue);
            if (!fields.TryGetValue("status", out string status) || status != "0")
            {
                throw new ExternalException(HandleServerError(caller, status ?? "999"));
            }
            if (!fields.TryGetValue(field, out string value))
            {
                throw new ExternalException(HandleServerError(caller, "999", $"Reply has no '{field}'."));
            }
            return value;
        }

        /// <summary>Runs a unary camera call; RPC failures are reported and become ExternalException.</summary>
        private async Task<T> CallCameraAsync<T>(string caller, Func<QUAVIREXCameraService.QUAVIREXCameraServiceClient, AsyncUnaryCall<T>> call)
        {
            if (_camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            try
            {
                return await call(_camera_server_client).ResponseAsync.ConfigureAwait(false);
            }
            catch (RpcException ex)
            {
                HandleRpcError(caller, ex);
                throw new ExternalException($"{caller} failed: {ex.Status.Detail}", ex);
            }
        }

        #endregion

        #region Getters

        public async Task<string> GetVersionAsync()
        {
            var response = await CallCameraAsync(nameof(GetVersionAsync), c => c.GetVersionAsync(new Empty(), deadline: DateTime.UtcNow.AddSeconds(30))).ConfigureAwait(false);
            return GetJsonReplyField(nameof(GetVersionAsync), response, "version");
        }

        public async Task<string> GetBuildDateAsync()
        {
            var response = await CallCameraAsync(nameof(GetBuildDateAsync), c => c.GetCameraServerBuildDateAsync(new Empty(), deadline: DateTime.UtcNow.AddSeconds(30))).ConfigureAwait(false);
            return GetJsonReplyField(nameof(GetBuildDateAsync), response, "build_date");
        }

        public async Task<float> GetMaxRecordingDurationSecondsAsync()
        {
            var response = await CallCameraAsync(nameof(GetMaxRecordingDurationSecondsAsync), c => c.GetMaxRecordingDurationAsync(new Empty(), deadline: DateTime.UtcNow.AddSeconds(30))).ConfigureAwait(false);
            float seconds = float.Parse(GetJsonReplyField(nameof(GetMaxRecordingDurationSecondsAsync), response, "duration"), CultureInfo.InvariantCulture);
            _cameraState.MaxRecordingDurationSeconds = seconds;
            return seconds;
        }

        /// <summary>Long-term recordings go to the SSD; every other kind records into camera memory.</summary>
        public async Task<uint> GetMaxRecordingFrameCountAsync(IxveToEnumAcquisitionCategory acqType = IxveToEnumAcquisitionCategory.Unknown)
        {
            var destination = acqType == IxveToEnumAcquisitionCategory.LongTerm ? RecordingDestination.DestinationSsd : RecordingDestination.DestinationMemory;
            var response = await CallCameraAsync(nameof(GetMaxRecordingFrameCountAsync), c => c.GetMaxRecordingFrameCountAsync(new GetMaxRecordingRequest { Destination = destination }, deadline: DateTime.UtcNow.AddSeconds(30))).ConfigureAwait(false);
            uint frames = uint.Parse(GetJsonReplyField(nameof(GetMaxRecordingFrameCountAsync), response, "frame_count"), CultureInfo.InvariantCulture);
            _cameraState.MaxRecordingFrameCount = frames;
            return frames;
        }

        public async Task<bool> GetLiveStreamOnAsync()
        {
            return (await ReadRegisterValuesAsync(nameof(GetLiveStreamOnAsync), GigeMsg.GIGE_REG_STREAM_CONTROL).ConfigureAwait(false))[0] != 0;
        }

        public async Task<bool> GetLiveMAOnAsync()
        {
            return (await ReadRegisterValuesAsync(nameof(GetLiveMAOnAsync), GigeMsg.GIGE_REG_LIVE_MA_ENABLE).ConfigureAwait(false))[0] != 0;
        }

        /// <summary>The factor is kept in hundredths (see SetLiveMAFactorAsync).</summary>
        public async Task<float> GetLiveMAFactorAsync()
        {
            return (await ReadRegisterValuesAsync(nameof(GetLiveMAFactorAsync), GigeMsg.GIGE_REG_LIVE_MA_FACTOR).ConfigureAwait(false))[0] / 100.0f;
        }

        public async Task<int> GetLiveMASpanAsync()
        {
            return (int)(await ReadRegisterValuesAsync(nameof(GetLiveMASpanAsync), GigeMsg.GIGE_REG_LIVE_MA_SPAN).ConfigureAwait(false))[0];
        }

        public async Task<int> GetLiveMAPlaybackRateAsync()
        {
            return (int)(await ReadRegisterValuesAsync(nameof(GetLiveMAPlaybackRateAsync), GigeMsg.GIGE_REG_LIVE_MA_FPS).ConfigureAwait(false))[0];
        }

        public async Task<bool> GetLiveMAPyramidEnabledAsync()
        {
            return (await ReadRegisterValuesAsync(nameof(GetLiveMAPyramidEnabledAsync), GigeMsg.GIGE_REG_LIVE_MA_PYRAMID_ENABLED).ConfigureAwait(false))[0] != 0;
        }

        /// <summary>The ROI the camera adjusted the last live displacement request to.</summary>
        public Rectangle GetAdjustedLiveDispROI()
        {
            return _cameraState.AdjustedLiveDispROI;
        }

        public async Task<float> GetFrameRateAsync()
        {
            float fps = ConvertIfFractionalFPS((await ReadRegisterValuesAsync(nameof(GetFrameRateAsync), GigeMsg.GIGE_REG_FRAME_RATE).ConfigureAwait(false))[0]);
            _cameraState.FPS = fps;
            return fps;
        }

        public async Task<(float min, float max)> GetMinMaxFrameRateAsync()
        {
            var (_, maxFps) = await GetFPSSettingsAsync().ConfigureAwait(false);
            return (MIN_FPS, maxFps);
        }

        public async Task<(float min, float max)> GetMinMaxFrameRateAsync(int width, int height, IxveToEnumImageFormat bitMode, IxveToEnumBinning binning)
        {
            var result = await GetMinMaxFrameRateAsync(new List<(int width, int height, int offsetX, IxveToEnumImageFormat bitMode, IxveToEnumBinning binning)>
            {
                (width, height, 0, bitMode, binning)
            }).ConfigureAwait(false);
            return (result[0].min, result[0].max);
        }

        /// <summary>Asks the camera for the frame-rate range of each candidate setting; index is the position in the list.</summary>
        public async Task<List<(int index, float min, float max)>> GetMinMaxFrameRateAsync(List<(int width, int height, int offsetX, IxveToEnumImageFormat bitMode, IxveToEnumBinning binning)> settings)
        {
            var request = new GetMinMaxFramerateFromSettingsRequest();
            for (int i = 0; i < settings.Count; i++)
            {
                request.FramerateSettings.Add(new FramerateSettings
                {
                    Id = i,
                    Width = settings[i].width,
                    Height = settings[i].height,
                    BitMode = settings[i].bitMode == IxveToEnumImageFormat.Raw_12 ? 12 : 8,
                    Binning = settings[i].binning == IxveToEnumBinning.bin_4X ? 4 : settings[i].binning == IxveToEnumBinning.bin_2X ? 2 : 1
                });
            }

            var response = await CallCameraAsync(nameof(GetMinMaxFrameRateAsync), c => c.GetMinMaxFramerateFromSettingsAsync(request, deadline: DateTime.UtcNow.AddSeconds(30))).ConfigureAwait(false);
            return response.Framerates.Select(f => (f.Id, f.MinFramerate, f.MaxFramerate)).ToList();
        }

        public async Task<int> GetShutterSpeedAsync()
        {
            int shutter = (int)(await ReadRegisterValuesAsync(nameof(GetShutterSpeedAsync), GigeMsg.GIGE_REG_SHUTTER_SPEED).ConfigureAwait(false))[0];
            _cameraState.ShutterSpeed = shutter;
            return shutter;
        }

        public async Task<(int min, int max)> GetMinMaxShutterSpeedAsync()
        {
            var values = await ReadRegisterValuesAsync(nameof(GetMinMaxShutterSpeedAsync), GigeMsg.GIGE_REG_MIN_SHUTTER_SPEED, GigeMsg.GIGE_REG_MAX_SHUTTER_SPEED).ConfigureAwait(false);
            return ((int)values[0], (int)values[1]);
        }

        public async Task<float> GetBrightnessAsync()
        {
            return await GetExposurePercentageAsync(true).ConfigureAwait(false);
        }

        public async Task<bool> GetLowLightOnAsync()
        {
            bool on = (await ReadRegisterValuesAsync(nameof(GetLowLightOnAsync), GigeMsg.GIGE_REG_LOW_LIGHT_ENABLE).ConfigureAwait(false))[0] != 0;
            _cameraState.IsLowLightModeOn = on;
            return on;
        }

        /// <summary>Where the low-light shutter sits between the minimum shutter and the low-light maximum (see SetLowLightBrightnessAsync).</summary>
        public async Task<float> GetLowLightBrightnessAsync()
        {
            var values = await ReadRegisterValuesAsync(nameof(GetLowLightBrightnessAsync),
                GigeMsg.GIGE_REG_LOW_LIGHT_SHUTTER, GigeMsg.GIGE_REG_MIN_SHUTTER_SPEED, GigeMsg.GIGE_REG_LOW_LIGHT_SHUTTER_MAX).ConfigureAwait(false);
            if (values[2] <= values[1])
            {
                return 0f;
            }
            return (float)((long)values[0] - values[1]) * 100.0f / (values[2] - values[1]);
        }

        /// <summary>The gain register holds 100 × the gain with the top bit set (see SetGainAsync).</summary>
        public async Task<IxveToEnumAnalogGain> GetGainAsync()
        {
            uint value = (await ReadRegisterValuesAsync(nameof(GetGainAsync), GigeMsg.GIGE_REG_SENSOR_GAIN).ConfigureAwait(false))[0] & 0x7FFFFFFFu;
            var gain = value >= 400u ? IxveToEnumAnalogGain.ag_4 : value >= 200u ? IxveToEnumAnalogGain.ag_2 : IxveToEnumAnalogGain.ag_1;
            _cameraState.Gain = gain;
            return gain;
        }

        public async Task<Rectangle> GetImageROIAsync()
        {
            var values = await ReadRegisterValuesAsync(nameof(GetImageROIAsync),
                GigeMsg.GIGE_REG_OFFSET_X, GigeMsg.GIGE_REG_OFFSET_Y, GigeMsg.GIGE_REG_WIDTH, GigeMsg.GIGE_REG_HEIGHT).ConfigureAwait(false);
            var roi = new Rectangle((int)values[0], (int)values[1], (int)values[2], (int)values[3]);
            _cameraState.ROI = roi;
            return roi;
        }

        public async Task<(Rectangle min, Rectangle max, int step)> GetMinMaxModImageROIAsync()
        {
            var response = await CallCameraAsync(nameof(GetMinMaxModImageROIAsync), c => c.GetImageConfigAsync(new Empty(), deadline: DateTime.UtcNow.AddSeconds(30))).ConfigureAwait(false);
            Rectangle ToRectangle(ROI roi) => roi == null ? Rectangle.Empty : new Rectangle(roi.X, roi.Y, roi.Width, roi.Height);
            return (ToRectangle(response.MinRoi), ToRectangle(response.MaxRoi), response.RoiModulo);
        }

        /// <summary>Bit mode 48 is 12-bit (see SetBitDepthAsync); the other modes are 8-bit.</summary>
        public async Task<IxveToEnumImageFormat> GetBitDepthAsync()
        {
            uint mode = (await ReadRegisterValuesAsync(nameof(GetBitDepthAsync), GigeMsg.GIGE_REG_BIT_MODE).ConfigureAwait(false))[0];
            var format = mode == 48u ? IxveToEnumImageFormat.Raw_12 : IxveToEnumImageFormat.Raw_8;
            _cameraState.BitDepth = format;
            return format;
        }

        public async Task<IxveToEnumBinning> GetBinningAsync()
        {
            uint value = (await ReadRegisterValuesAsync(nameof(GetBinningAsync), GigeMsg.GIGE_REG_SENSOR_OPTIONS).ConfigureAwait(false))[0];
            var binning = GetBinningValueFromString(value.ToString(CultureInfo.InvariantCulture));
            _cameraState.Binning = binning;
            return binning;
        }

        public async Task<IxveToEnumSpeedMode> GetSpeedModeAsync()
        {
            uint mode = (await ReadRegisterValuesAsync(nameof(GetSpeedModeAsync), GigeMsg.GIGE_REG_SPEED_MODE).ConfigureAwait(false))[0];
            var speedMode = mode == 0 ? IxveToEnumSpeedMode.Low : IxveToEnumSpeedMode.High;
            _cameraState.SpeedMode = speedMode;
            return speedMode;
        }

        /// <summary>Bit 0 of the sync-in register is the enable (see SetSyncInOnAsync).</summary>
        public async Task<bool> GetSyncInOnAsync()
        {
            bool on = ((await ReadRegisterValuesAsync(nameof(GetSyncInOnAsync), GigeMsg.GIGE_REG_SYNC_IN_ENABLE).ConfigureAwait(false))[0] & 1u) != 0;
            _cameraState.IsSyncInOn = on;
            return on;
        }

        public async Task<float> GetSyncInRateAsync()
        {
            var response = await CallCameraAsync(nameof(GetSyncInRateAsync), c => c.GetSyncConfigAsync(new Empty(), deadline: DateTime.UtcNow.AddSeconds(30))).ConfigureAwait(false);
            return response.MeasuredRateHz;
        }

        public async Task<bool> GetFansAreOnAsync()
        {
            bool on = (await ReadRegisterValuesAsync(nameof(GetFansAreOnAsync), GigeMsg.GIGE_REG_FAN_CONTROL).ConfigureAwait(false))[0] != 0;
            _cameraState.AreFansOn = on;
            return on;
        }

        /// <summary>Temperature status 0 allows the fans to be turned off (as the notification handler reads it).</summary>
        public async Task<bool> GetOkayToStopFansAsync()
        {
            return (await ReadRegisterValuesAsync(nameof(GetOkayToStopFansAsync), GigeMsg.GIGE_REG_TEMPERATURE_STATUS).ConfigureAwait(false))[0] == 0;
        }

        public async Task<float> GetTemperatureAsync()
        {
            return (await ReadRegisterValuesAsync(nameof(GetTemperatureAsync), GigeMsg.GIGE_REG_TEMPERATURE).ConfigureAwait(false))[0];
        }

        public async Task<string> GetTelemetryAsync()
        {
            var response = await CallCameraAsync(nameof(GetTelemetryAsync), c => c.GetSystemTelemetryAsync(new Empty(), deadline: DateTime.UtcNow.AddSeconds(30))).ConfigureAwait(false);
            return response.RegValue;
        }

        public async Task<CameraResources> GetCameraResourcesAsync(CancellationToken cancellationToken = default)
        {
            var response = await CallCameraAsync(nameof(GetCameraResourcesAsync), c => c.GetCameraResourcesAsync(new GetCameraResourcesRequest(), deadline: DateTime.UtcNow.AddSeconds(30), cancellationToken: cancellationToken)).ConfigureAwait(false);
            return new CameraResources
            {
                ProcessorModel = response.ProcessorModel,
                HostMemoryBytes = response.HostMemoryBytes,
                NucModel = response.NucModel,
                CameraHeadSsdModel = response.CameraHeadSsdModel,
                CameraHeadSsdProbed = response.CameraHeadSsdProbed
            };
        }

        public async Task<float> GetBatteryPercentageAsync()
        {
            return (await ReadRegisterValuesAsync(nameof(GetBatteryPercentageAsync), GigeMsg.GIGE_REG_BATTERY_CHARGE).ConfigureAwait(false))[0];
        }

        #endregion

        #region Recording files on the camera share

        public string GetRecordingPath()
        {
            return GetRecordingCaptureDirectory(out _);
        }

        /// <summary>Recordings in the capture folder of the camera's media share; none when the share cannot be read.</summary>
        public List<string> GetRecordingFiles()
        {
            try
            {
                return Directory.GetFiles(GetRecordingPath()).ToList();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ExternalException)
            {
                HandleUnexpectedError(nameof(GetRecordingFiles), ex.Message, OnSharedDriveConnectionError);
                return new List<string>();
            }
        }

        /// <summary>
        /// A just-finished save can take a moment to show on the share: the listing is read again
        /// every stepMs until it stops changing or maxWaitMs has passed.
        /// </summary>
        public List<string> GetRecordingFilesFresh(int maxWaitMs = 1500, int stepMs = 150)
        {
            var files = GetRecordingFiles();
            for (int waited = 0; waited < maxWaitMs; waited += stepMs)
            {
                Thread.Sleep(stepMs);
                var again = GetRecordingFiles();
                if (again.Count == files.Count && files.Count > 0)
                {
                    return again;
                }
                files = again;
            }
            return files;
        }

        #endregion
    }
}
