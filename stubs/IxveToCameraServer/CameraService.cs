// Stand-in for the Iris MA camera server's gRPC service (QUAVIREXCamServer.QUAVIREXCameraService):
// answers the calls the 007 IxveTo client makes from the simulated CameraModel. Calls the client
// never makes are left to the generated base class, which answers them as unimplemented.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using IxveTo.grpc;
using Newtonsoft.Json.Linq;

namespace IxveToCameraServer
{
    internal sealed class CameraService : QUAVIREXCameraService.QUAVIREXCameraServiceBase
    {
        private readonly CameraModel _camera;
        private long _nextLeaseId;

        public CameraService(CameraModel camera)
        {
            _camera = camera;
        }

        private static JsonResponse Json(JObject reply) => new JsonResponse { RegValue = reply.ToString() };
        private static JsonResponse Ok(JObject fields = null)
        {
            var reply = new JObject { ["status"] = "0" };
            if (fields != null) reply.Merge(fields);
            return Json(reply);
        }
        private static Response Success() => new Response { Success = true, Message = "OK" };

        #region Registers and identity

        public override Task<JsonResponse> ReadRegister(ReadRegisterRequest request, ServerCallContext context)
            => Task.FromResult(new JsonResponse { RegValue = _camera.ReadRegisters(new[] { request.RegAddress }) });

        public override Task<JsonResponse> ReadMultipleRegister(MultipleRegisterRequest request, ServerCallContext context)
            => Task.FromResult(new JsonResponse { RegValue = _camera.ReadRegisters(request.RegAddresses) });

        public override Task<JsonResponse> WriteRegisters(WriteRegistersRequest request, ServerCallContext context)
            => Task.FromResult(new JsonResponse { RegValue = _camera.WriteRegisters(request.WriteString) });

        public override Task<JsonResponse> GetVersion(Empty request, ServerCallContext context)
            => Task.FromResult(Ok(new JObject { ["version"] = _camera.FirmwareVersion }));

        public override Task<JsonResponse> GetCameraServerBuildDate(Empty request, ServerCallContext context)
            => Task.FromResult(Ok(new JObject { ["build_date"] = _camera.Settings.BuildDate }));

        public override Task<GetHardwareInfoResponse> GetHardwareInfo(GetHardwareInfoRequest request, ServerCallContext context)
            => Task.FromResult(new GetHardwareInfoResponse
            {
                HardwareId = _camera.Settings.HardwareId,
                SerialNumber = _camera.Settings.SerialNumber,
                Revision = "A",
                ManufacturingDate = "2024-06-01"
            });

        public override Task<Response> SetDateTime(SetDateTimeRequest request, ServerCallContext context) => Task.FromResult(Success());

        public override Task<Response> SetCameraName(SetCameraNameRequest request, ServerCallContext context)
        {
            _camera.Name = request.CameraName;
            return Task.FromResult(Success());
        }

        /// <summary>The simulated camera carries no licence.</summary>
        public override Task<GetCameraLicenseInfoResponse> GetCameraLicenseInfo(Empty request, ServerCallContext context)
            => Task.FromResult(new GetCameraLicenseInfoResponse
            {
                CameraModel = _camera.Settings.ModelName,
                CameraSerialNumber = _camera.Settings.SerialNumber,
                Uuid = "00000000-0000-4000-8000-" + _camera.Settings.SerialNumber.PadLeft(12, '0').Substring(0, 12),
                LicenseInfo = "No licence installed.",
                IsValid = false,
                IsAuthorized = false
            });

        /// <summary>Takes the files, but a stand-in cannot verify a licence signature: never valid.</summary>
        public override async Task<UploadLicenseResponse> UploadLicense(IAsyncStreamReader<LicenseFileChunk> requestStream, ServerCallContext context)
        {
            while (await requestStream.MoveNext(context.CancellationToken).ConfigureAwait(false)) { }
            return new UploadLicenseResponse { Success = true, Message = "Licence signature could not be verified.", LicenseValid = false, LicenseAuthorized = false };
        }

        public override Task<GetCameraResourcesResponse> GetCameraResources(GetCameraResourcesRequest request, ServerCallContext context)
            => Task.FromResult(new GetCameraResourcesResponse { ProcessorModel = "Simulated CPU", HostMemoryBytes = 8UL << 30, NucModel = "Simulated", CameraHeadSsdModel = "Simulated SSD", CameraHeadSsdProbed = true });

        public override Task<JsonResponse> GetSystemTelemetry(Empty request, ServerCallContext context)
            => Task.FromResult(Ok(new JObject { ["temperature_c"] = _camera.GetRegister(0xC2A8), ["fps"] = _camera.FrameRate }));

        public override Task<JsonResponse> GetStreamTelemetry(Empty request, ServerCallContext context)
            => Task.FromResult(Ok(new JObject { ["fps"] = _camera.FrameRate }));

        public override Task<Response> Reboot(RebootRequest request, ServerCallContext context) => Task.FromResult(Success());

        public override Task<Response> Shutdown(Empty request, ServerCallContext context)
        {
            _camera.Notify(0xC308, 1);
            return Task.FromResult(Success());
        }

        public override async Task GetSystemLogs(GetSystemLogsRequest request, IServerStreamWriter<LogEntry> responseStream, ServerCallContext context)
        {
            await responseStream.WriteAsync(new LogEntry { Timestamp = DateTime.UtcNow.ToString("o"), Priority = 6, Message = "camera server stand-in running", Source = "camera-server" }).ConfigureAwait(false);
        }

        #endregion

        #region Settings served by dedicated calls

        public override Task<JsonResponse> GetMaxRecordingDuration(Empty request, ServerCallContext context)
            => Task.FromResult(Ok(new JObject { ["duration"] = (_camera.MaxRecordingFrames / Math.Max(1f, _camera.FrameRate)).ToString(System.Globalization.CultureInfo.InvariantCulture) }));

        public override Task<JsonResponse> GetMaxRecordingFrameCount(GetMaxRecordingRequest request, ServerCallContext context)
            => Task.FromResult(Ok(new JObject { ["frame_count"] = _camera.MaxRecordingFrames.ToString() }));

        /// <summary>Faster for fewer pixels: 2 Gpixel/s, at most 20 000 fps.</summary>
        public override Task<GetMinMaxFramerateFromSettingsResponse> GetMinMaxFramerateFromSettings(GetMinMaxFramerateFromSettingsRequest request, ServerCallContext context)
        {
            var response = new GetMinMaxFramerateFromSettingsResponse();
            foreach (var setting in request.FramerateSettings)
            {
                long pixels = Math.Max(1L, (long)setting.Width * setting.Height / Math.Max(1, setting.Binning * setting.Binning));
                response.Framerates.Add(new MinMaxFramerate { Id = setting.Id, MinFramerate = 1f, MaxFramerate = Math.Min(20000f, 2e9f / pixels) });
            }
            return Task.FromResult(response);
        }

        public override Task<ImageConfigResponse> GetImageConfig(Empty request, ServerCallContext context)
            => Task.FromResult(new ImageConfigResponse
            {
                Roi = new ROI { X = (int)_camera.GetRegister(0xE81C), Y = (int)_camera.GetRegister(0xE820), Width = (int)_camera.GetRegister(0xD300), Height = (int)_camera.GetRegister(0xD304) },
                MaxRoi = new ROI { X = 0, Y = 0, Width = 1280, Height = 1024 },
                MinRoi = new ROI { X = 0, Y = 0, Width = (int)_camera.GetRegister(0xC054), Height = (int)_camera.GetRegister(0xC058) },
                RoiModulo = 16
            });

        public override Task<SyncConfigResponse> GetSyncConfig(Empty request, ServerCallContext context)
            => Task.FromResult(new SyncConfigResponse { SyncInEnabled = (_camera.GetRegister(0xE900) & 1) != 0, MeasuredRateHz = 0f, SignalDetected = false });

        public override Task<Response> SetSyncOut(SetSyncOutRequest request, ServerCallContext context) => Task.FromResult(Success());

        #endregion

        #region Notifications and live images

        /// <summary>After NotifyEnable{true}, forwards every camera notification until the client leaves.</summary>
        public override async Task AsyncNotify(IAsyncStreamReader<NotifyEnable> requestStream, IServerStreamWriter<AsyncNotifyResponse> responseStream, ServerCallContext context)
        {
            if (!await requestStream.MoveNext(context.CancellationToken).ConfigureAwait(false) || !requestStream.Current.Enable)
            {
                return;
            }

            var queue = _camera.Subscribe();
            try
            {
                while (!context.CancellationToken.IsCancellationRequested)
                {
                    await queue.Signal.WaitAsync(context.CancellationToken).ConfigureAwait(false);
                    if (queue.Items.TryDequeue(out var notification))
                    {
                        await responseStream.WriteAsync(notification).ConfigureAwait(false);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // client left
            }
            finally
            {
                _camera.Unsubscribe(queue);
            }
        }

        /// <summary>
        /// After StreamEnable{true}, sends a JPEG frame of the current ROI size every frame-delay
        /// milliseconds (register 0xE930) while stream control (0xD314) is on, until StreamEnable{false}
        /// or the client leaves.
        /// </summary>
        public override async Task ImageStream(IAsyncStreamReader<StreamEnable> requestStream, IServerStreamWriter<ImageData> responseStream, ServerCallContext context)
        {
            if (!await requestStream.MoveNext(context.CancellationToken).ConfigureAwait(false) || !requestStream.Current.Enable)
            {
                return;
            }

            using (var stop = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken))
            {
                var reader = Task.Run(async () =>
                {
                    try
                    {
                        while (await requestStream.MoveNext(stop.Token).ConfigureAwait(false))
                        {
                            if (!requestStream.Current.Enable) break;
                        }
                    }
                    catch (Exception) { }
                    stop.Cancel();
                });

                uint frameNumber = 0;
                try
                {
                    while (!stop.IsCancellationRequested)
                    {
                        if (_camera.GetRegister(0xD314) != 0)
                        {
                            int width = (int)_camera.GetRegister(0xD300), height = (int)_camera.GetRegister(0xD304);
                            await responseStream.WriteAsync(new ImageData
                            {
                                Format = _camera.GetRegister(0xC020),
                                Width = width,
                                Height = height,
                                FrameNum = frameNumber,
                                ImageData_ = ByteString.CopyFrom(CameraModel.RenderJpeg(frameNumber, width, height))
                            }).ConfigureAwait(false);
                            frameNumber++;
                        }
                        await Task.Delay((int)Math.Max(20, _camera.GetRegister(0xE930)), stop.Token).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException) { }
                catch (InvalidOperationException) { }   // the call already ended
                await reader.ConfigureAwait(false);
            }
        }

        #endregion

        #region Recording and stored recordings

        public override Task<JsonResponse> StartStandardCapture(StartStandardCaptureRequest request, ServerCallContext context)
            => Task.FromResult(new JsonResponse { RegValue = _camera.StartCapture((uint)Math.Ceiling(_camera.FrameRate * request.CaptureDurationSeconds) + 1) });

        public override Task<JsonResponse> StartFrameCountCapture(StartFrameCountCaptureRequest request, ServerCallContext context)
            => Task.FromResult(new JsonResponse { RegValue = _camera.StartCapture((uint)Math.Max(1, request.FrameCount)) });

        /// <summary>Pre-trigger frames are recorded, then the capture waits for TriggerCapture.</summary>
        public override Task<JsonResponse> StartTriggeredCapture(StartTriggeredCaptureRequest request, ServerCallContext context)
        {
            uint pre = (uint)Math.Ceiling(_camera.FrameRate * request.PreTriggerDurationSeconds);
            uint total = pre + (uint)Math.Ceiling(_camera.FrameRate * request.PostTriggerDurationSeconds);
            var reply = JObject.Parse(_camera.StartCapture(total, Math.Max(1, pre)));
            reply["pre_trigger_frames"] = pre.ToString();
            reply["total_frames"] = total.ToString();
            return Task.FromResult(Json(reply));
        }

        public override Task<JsonResponse> TriggerCapture(Empty request, ServerCallContext context)
            => Task.FromResult(_camera.Trigger() ? Ok() : Json(new JObject { ["status"] = "32774" }));

        /// <summary>
        /// Saves the chosen range of the last recording as a further stored recording. The call
        /// returns at once; the camera announces the stored recording when its store is done
        /// (half a second and a millisecond a frame here).
        /// </summary>
        public override Task<JsonResponse> TriggerManualSave(TriggerManualSaveRequest request, ServerCallContext context)
        {
            uint frames = (uint)Math.Max(1, request.EndFrameIndex - request.StartFrameIndex + 1);
            Task.Delay(500 + (int)Math.Min(frames, 10000)).ContinueWith(t => _camera.SaveFrames(frames));
            return Task.FromResult(Ok());
        }

        /// <summary>A long record of one frame per interval for the duration (in minutes).</summary>
        public override Task<JsonResponse> ConfigureLongRecord(ConfigureLongRecordRequest request, ServerCallContext context)
        {
            double secondsPerFrame = request.TimePerFrame * (request.TimeUnit == TimeUnit.Seconds ? 1 : request.TimeUnit == TimeUnit.Minutes ? 60 : 3600);
            uint frames = (uint)Math.Floor(request.DurationMinutes * 60 / Math.Max(1e-6, secondsPerFrame)) + 1;
            return Task.FromResult(new JsonResponse { RegValue = _camera.StartCapture(frames) });
        }

        private LoopStatusResponse LoopStatus(bool success = true, string message = "OK")
            => new LoopStatusResponse
            {
                Success = success,
                Message = message,
                State = _camera.Loop,
                FrameCount = _camera.LoopFrames,
                CanStartLoop = _camera.Loop == LoopState.Idle,
                CleanupPending = false,
                CanWriteRegisters = _camera.Loop == LoopState.Idle
            };

        public override Task<LoopStatusResponse> StartRecordLoop(StartRecordLoopRequest request, ServerCallContext context)
        {
            if (_camera.Loop != LoopState.Idle) return Task.FromResult(LoopStatus(false, "A loop is already running."));
            _camera.Loop = LoopState.Recording;
            _camera.LoopFrames = request.FrameCount == 0 ? 1000 : request.FrameCount;
            return Task.FromResult(LoopStatus());
        }

        public override Task<LoopStatusResponse> StartPlaybackLoop(StartPlaybackLoopRequest request, ServerCallContext context)
        {
            if (_camera.Loop == LoopState.PlayingBack) return Task.FromResult(LoopStatus(false, "Already playing back."));
            _camera.Loop = LoopState.PlayingBack;
            return Task.FromResult(LoopStatus());
        }

        public override Task<LoopStatusResponse> StopLoop(Empty request, ServerCallContext context)
        {
            _camera.Loop = LoopState.Idle;
            return Task.FromResult(LoopStatus());
        }

        public override Task<LoopStatusResponse> GetLoopStatus(Empty request, ServerCallContext context) => Task.FromResult(LoopStatus());

        public override Task<LoopStatusResponse> WaitForLoopReady(WaitForLoopReadyRequest request, ServerCallContext context) => Task.FromResult(LoopStatus());

        public override Task<AutoDeleteConfigResponse> GetAutoDeleteConfig(Empty request, ServerCallContext context)
            => Task.FromResult(new AutoDeleteConfigResponse { Enabled = _camera.AutoDeleteEnabled, StatusCode = 0 });

        public override Task<Response> SetAutoDeleteConfig(SetAutoDeleteConfigRequest request, ServerCallContext context)
        {
            _camera.AutoDeleteEnabled = request.Enabled;
            return Task.FromResult(Success());
        }

        public override Task<JpegStackAutosaveConfigResponse> GetJpegStackAutosaveConfig(Empty request, ServerCallContext context)
            => Task.FromResult(new JpegStackAutosaveConfigResponse { Enabled = _camera.JpegStackAutosaveEnabled, RootPath = CameraModel.CapturePath, DebounceMs = _camera.JpegStackAutosaveDebounceMs, StatusCode = 0 });

        public override Task<Response> SetJpegStackAutosaveConfig(SetJpegStackAutosaveConfigRequest request, ServerCallContext context)
        {
            _camera.JpegStackAutosaveEnabled = request.Enabled;
            _camera.JpegStackAutosaveDebounceMs = request.DebounceMs;
            return Task.FromResult(Success());
        }

        /// <summary>Accepts a stored frame for display on the camera's playback output.</summary>
        public override Task<RequestJpegStackPlaybackFrameResponse> RequestJpegStackPlaybackFrame(RequestJpegStackPlaybackFrameRequest request, ServerCallContext context)
        {
            bool stored = _camera.TryFindFrame(request.FrameIndex, out _, out _);
            return Task.FromResult(new RequestJpegStackPlaybackFrameResponse { Accepted = stored, RequestedFrameIndex = request.FrameIndex, StatusCode = stored ? 0u : 2u, Message = stored ? "OK" : "Frame is not stored." });
        }

        /// <summary>Shaft speed from the ROI is not simulated: the reply says so.</summary>
        public override Task<GetShaftSpeedResponse> GetShaftSpeed(GetShaftSpeedRequest request, ServerCallContext context)
            => Task.FromResult(new GetShaftSpeedResponse { Speed = request.UserEstimate > 0 ? request.UserEstimate : 0f, Reason = request.UserEstimate > 0 ? "" : "No shaft detected in the simulated image." });

        public override async Task StreamTelemetryNotify(StreamTelemetrySubscribe request, IServerStreamWriter<JsonResponse> responseStream, ServerCallContext context)
        {
            try
            {
                while (!context.CancellationToken.IsCancellationRequested)
                {
                    await responseStream.WriteAsync(Ok(new JObject { ["fps"] = _camera.FrameRate })).ConfigureAwait(false);
                    await Task.Delay((int)Math.Max(100, request.IntervalMs), context.CancellationToken).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException) { }
        }

        public override Task<JsonResponse> DeleteImageMemoryRecording(Empty request, ServerCallContext context) => Task.FromResult(Ok());

        public override Task<StorageCapacityResponse> GetStorageCapacity(Empty request, ServerCallContext context)
        {
            ulong used = (ulong)_camera.StoredRecordings.Sum(r => (long)r.SizeBytes);
            return Task.FromResult(new StorageCapacityResponse { TotalBytes = 512UL << 30, AvailableBytes = (512UL << 30) - used, AvailableInodes = 1000000, StatusCode = 0, CapturePath = CameraModel.CapturePath });
        }

        public override Task<ListStoredRecordingsResponse> ListStoredRecordings(Empty request, ServerCallContext context)
        {
            var response = new ListStoredRecordingsResponse { StatusCode = 0 };
            response.Recordings.AddRange(_camera.StoredRecordings);
            return Task.FromResult(response);
        }

        public override Task<Response> DeleteStoredRecording(DeleteStoredRecordingRequest request, ServerCallContext context)
            => Task.FromResult(_camera.DeleteRecording(request.RecordingPath) ? Success() : new Response { Success = false, Message = "No such recording.", StatusCode = 2 });

        public override Task<Response> DeleteAllStoredRecordings(DeleteAllStoredRecordingsRequest request, ServerCallContext context)
        {
            if (request.Confirm) _camera.DeleteAllRecordings();
            return Task.FromResult(request.Confirm ? Success() : new Response { Success = false, Message = "Not confirmed.", StatusCode = 1 });
        }

        public override Task<JpegStackPlaybackInfoResponse> GetJpegStackPlaybackInfo(Empty request, ServerCallContext context)
        {
            var stacks = _camera.JpegStacks;
            var response = new JpegStackPlaybackInfoResponse { TotalFrameCount = (uint)stacks.Sum(s => s.FrameCount), RootPath = CameraModel.CapturePath, StatusCode = 0 };
            response.Recordings.AddRange(stacks);
            return Task.FromResult(response);
        }

        public override Task<DownloadJpegStackFrameResponse> DownloadJpegStackFrame(DownloadJpegStackFrameRequest request, ServerCallContext context)
            => Task.FromResult(GetFrame(request.FrameIndex));

        public override async Task DownloadJpegStackFrames(DownloadJpegStackFramesRequest request, IServerStreamWriter<DownloadJpegStackFrameResponse> responseStream, ServerCallContext context)
        {
            for (uint index = request.StartFrameIndex; index <= request.EndFrameIndex && !context.CancellationToken.IsCancellationRequested; index++)
            {
                await responseStream.WriteAsync(GetFrame(index)).ConfigureAwait(false);
            }
        }

        private DownloadJpegStackFrameResponse GetFrame(uint frameIndex)
        {
            if (!_camera.TryFindFrame(frameIndex, out var stack, out uint localIndex))
            {
                return new DownloadJpegStackFrameResponse { Success = false, FrameIndex = frameIndex, StatusCode = 2, Message = $"Frame {frameIndex} is not stored." };
            }

            return new DownloadJpegStackFrameResponse
            {
                Success = true,
                FrameIndex = frameIndex,
                LocalFrameIndex = localIndex,
                FolderName = stack.FolderName,
                FileName = $"frame_{localIndex:D6}.jpg",
                JpegData = ByteString.CopyFrom(CameraModel.RenderJpeg(frameIndex, (int)_camera.GetRegister(0xD300), (int)_camera.GetRegister(0xD304))),
                StatusCode = 0
            };
        }

        #endregion

        #region Live displacement, piping lease, firmware

        public override Task<JsonResponse> StartLiveDisplacement(StartLiveDisplacementRequest request, ServerCallContext context)
        {
            var roi = request.Roi ?? new ROI();
            int width = roi.Width / 16 * 16, height = roi.Height / 16 * 16;
            return Task.FromResult(Ok(new JObject
            {
                ["frames"] = ((int)Math.Ceiling(_camera.FrameRate * request.DurationSeconds)).ToString(),
                ["roi"] = $"{roi.X},{roi.Y},{width},{height}"
            }));
        }

        public override Task<JsonResponse> StopLiveDisplacement(Empty request, ServerCallContext context) => Task.FromResult(Ok());

        public override Task<BeginPipingModeResponse> BeginPipingMode(BeginPipingModeRequest request, ServerCallContext context)
            => Task.FromResult(new BeginPipingModeResponse { Success = true, Message = "OK", LeaseId = (ulong)Interlocked.Increment(ref _nextLeaseId), LeaseTimeoutMs = 5000, RenewalIntervalMs = 1000 });

        public override Task<KeepAlivePipingModeResponse> KeepAlivePipingMode(KeepAlivePipingModeRequest request, ServerCallContext context)
            => Task.FromResult(new KeepAlivePipingModeResponse { Success = true, Message = "OK", LeaseId = request.LeaseId, LeaseTimeoutMs = 5000 });

        public override Task<Response> EndPipingMode(EndPipingModeRequest request, ServerCallContext context) => Task.FromResult(Success());

        public override async Task<JsonResponse> UploadFirmware(IAsyncStreamReader<FirmwareChunk> requestStream, ServerCallContext context)
        {
            while (await requestStream.MoveNext(context.CancellationToken).ConfigureAwait(false)) { }
            return Ok();
        }

        /// <summary>"Installs" the uploaded firmware: from now on the camera reports the new version.</summary>
        public override Task<JsonResponse> StartFirmwareUpdate(StartFirmwareUpdateRequest request, ServerCallContext context)
        {
            _camera.FirmwareVersion = request.Version;
            return Task.FromResult(Ok());
        }

        #endregion
    }
}
