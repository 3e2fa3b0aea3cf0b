// Stand-in for the Iris MA camera: the simulated camera itself. Holds the register map the client
// reads and writes as JSON, raises register-change notifications with consecutive sequence ids,
// records into a simulated memory (progress notifications, stored JPEG-stack recordings) and draws
// the JPEG frames it streams and serves.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxveTo.grpc;
using Newtonsoft.Json.Linq;

namespace IxveToCameraServer
{
    public sealed class CameraModel : IDisposable
    {
        public const string CapturePath = "/media/FastecSSD/captures";
        private const uint StatusNotImplemented = 32769;
        private const uint StatusBusy = 32774;

        private readonly object _lock = new object();
        private readonly Dictionary<uint, uint> _registers = new Dictionary<uint, uint>
        {
            { 0xE854, 0x1 },                          // camera state: live
            { 0xE824, 0x80000000u | (500u << 16) },   // frame rate 500 fps (16.16 with the top bit)
            { 0xE830, 0x80000000u | (4000u << 16) },  // highest frame rate
            { 0xE82C, 1000 }, { 0xE83C, 10 }, { 0xE838, 1990 },   // shutter, min, max
            { 0xE844, 0x80000064 },                   // gain x1
            { 0xE81C, 0 }, { 0xE820, 0 }, { 0xD300, 640 }, { 0xD304, 480 },   // ROI
            { 0xC054, 64 }, { 0xC058, 16 },           // smallest ROI
            { 0xC020, 20 },                           // bit mode: 8-bit
            { 0xE84C, 0x101 },                        // binning: none
            { 0xC024, 1 },                            // speed mode high
            { 0xC04C, 0 }, { 0xC050, 500 }, { 0xC051, 20000 },   // low light
            { 0xE900, 0x10 },                         // sync in off
            { 0xC7D8, 1 }, { 0xC2A8, 42 }, { 0xC2A9, 0 },   // fans, temperature, temperature status
            { 0xC098, 87 }, { 0xC099, 0 },            // battery
            { 0xB100, 0 }, { 0xB101, 5 }, { 0xB102, 250 }, { 0xB103, 30 }, { 0xB104, 0 },   // live MA
            { 0xA030, 64 }, { 0xA050, 0 }, { 0xA05C, 0 }, { 0xA060, 0 },
            { 0xD310, 0 }, { 0xD314, 0 }, { 0xE930, 50 }, { 0xC294, 1 }, { 0xC028, 1 }, { 0xC24C, 0 },
        };

        private readonly List<NotificationQueue> _subscribers = new List<NotificationQueue>();
        private readonly List<(StoredRecording File, JpegStackRecording Stack)> _recordings = new List<(StoredRecording, JpegStackRecording)>();
        private ulong _nextSequenceId = 1;
        private CancellationTokenSource _recordingCts;
        private uint _requestedFrames;
        private uint _capturedFrames;
        private uint _holdAtFrames;   // a triggered capture waits here (its pre-trigger frames) until triggered

        public CameraModel(CameraSettings settings)
        {
            Settings = settings;
            Name = settings.UserDefinedName;
            FirmwareVersion = settings.FirmwareVersion;
        }

        public CameraSettings Settings { get; }
        public string Name { get; set; }
        public string FirmwareVersion { get; set; }
        public bool IsRecording { get { lock (_lock) { return _recordingCts != null; } } }

        #region Registers

        public uint GetRegister(uint address)
        {
            lock (_lock)
            {
                return _registers.TryGetValue(address, out uint value) ? value : 0;
            }
        }

        /// <summary>{"status":"0","0x&lt;addr&gt;":"&lt;decimal&gt;",...}; an unknown register gives status 32769.</summary>
        public string ReadRegisters(IEnumerable<uint> addresses)
        {
            var reply = new JObject { ["status"] = "0" };
            lock (_lock)
            {
                foreach (uint address in addresses)
                {
                    if (!_registers.TryGetValue(address, out uint value))
                    {
                        return new JObject { ["status"] = StatusNotImplemented.ToString() }.ToString();
                    }
                    reply[$"0x{address:x}"] = value.ToString();
                }
            }
            return reply.ToString();
        }

        /// <summary>Applies {"fields":[{"0xe824":value},...]} in order and echoes the written registers.</summary>
        public string WriteRegisters(string writeString)
        {
            var reply = new JObject { ["status"] = "0" };
            foreach (JObject field in (JArray)JObject.Parse(writeString)["fields"])
            {
                foreach (var property in field.Properties())
                {
                    uint address = Convert.ToUInt32(property.Name, 16);
                    uint value = (uint)property.Value;
                    lock (_lock)
                    {
                        _registers[address] = value;
                    }
                    reply[$"0x{address:x}"] = value.ToString();
                    OnRegisterWritten(address, value);
                }
            }
            return reply.ToString();
        }

        private void OnRegisterWritten(uint address, uint value)
        {
            switch (address)
            {
                case 0xD310 when value == 0x40:   // stop recording
                    StopRecording();
                    break;
                case 0xE824:                      // frame rate, shutter and ROI changes are announced
                case 0xE82C:
                case 0xD300:
                case 0xD304:
                    Notify(address, value);
                    break;
            }
        }

        public float FrameRate => ToFps(GetRegister(0xE824));

        private static float ToFps(uint value) => (value & 0x80000000u) != 0 ? (value & 0x7FFFFFFFu) / 65536f : value;

        #endregion

        #region Notifications

        public sealed class NotificationQueue
        {
            public readonly ConcurrentQueue<AsyncNotifyResponse> Items = new ConcurrentQueue<AsyncNotifyResponse>();
            public readonly SemaphoreSlim Signal = new SemaphoreSlim(0);
        }

        public NotificationQueue Subscribe()
        {
            var queue = new NotificationQueue();
            lock (_lock) { _subscribers.Add(queue); }
            return queue;
        }

        public void Unsubscribe(NotificationQueue queue)
        {
            lock (_lock) { _subscribers.Remove(queue); }
        }

        /// <summary>Sends a register change to every subscriber; ids are consecutive across the camera.</summary>
        public void Notify(uint address, uint value)
        {
            lock (_lock)
            {
                var notification = new AsyncNotifyResponse
                {
                    SequenceId = _nextSequenceId++,
                    RegAddress = address,
                    RegValue = value,
                    Timestamp = (ulong)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks / 10)
                };
                foreach (var subscriber in _subscribers)
                {
                    subscriber.Items.Enqueue(notification);
                    subscriber.Signal.Release();
                }
            }
        }

        #endregion

        #region Recording into the simulated memory

        public uint MaxRecordingFrames => 20000;

        /// <summary>Starts recording frameCount frames at the current frame rate; JSON status.</summary>
        public string StartCapture(uint frameCount) => StartCapture(frameCount, 0);

        /// <summary>
        /// Starts recording; with preTriggerFrames the recording holds after them until Trigger.
        /// </summary>
        public string StartCapture(uint frameCount, uint preTriggerFrames)
        {
            CancellationTokenSource cts;
            lock (_lock)
            {
                if (_recordingCts != null)
                {
                    return new JObject { ["status"] = StatusBusy.ToString() }.ToString();
                }
                _recordingCts = cts = new CancellationTokenSource();
                _requestedFrames = Math.Max(1, Math.Min(frameCount, MaxRecordingFrames));
                _holdAtFrames = Math.Min(preTriggerFrames, _requestedFrames);
                _capturedFrames = 0;
            }

            Task.Run(async () =>
            {
                uint step = (uint)Math.Max(1, FrameRate / 10);
                while (!cts.IsCancellationRequested)
                {
                    try { await Task.Delay(100, cts.Token); } catch (OperationCanceledException) { return; }
                    uint captured;
                    lock (_lock)
                    {
                        if (_recordingCts != cts) return;
                        _capturedFrames = Math.Min(_holdAtFrames > 0 ? _holdAtFrames : _requestedFrames, _capturedFrames + step);
                        captured = _capturedFrames;
                    }
                    Notify(0xC7E0, captured);
                    if (captured >= _requestedFrames)
                    {
                        StopRecording();
                        return;
                    }
                }
            });
            return new JObject { ["status"] = "0" }.ToString();
        }

        /// <summary>Releases a triggered capture to record its post-trigger frames; false when none is armed.</summary>
        public bool Trigger()
        {
            lock (_lock)
            {
                if (_recordingCts == null || _holdAtFrames == 0) return false;
                _holdAtFrames = 0;
                return true;
            }
        }

        /// <summary>Ends a running recording and stores what was captured as a JPEG stack.</summary>
        public void StopRecording()
        {
            uint frames;
            lock (_lock)
            {
                if (_recordingCts == null) return;
                _recordingCts.Cancel();
                _recordingCts = null;
                frames = Math.Max(1, _capturedFrames);
            }
            SaveFrames(frames);
        }

        /// <summary>Stores frames as a new JPEG-stack recording and announces the total.</summary>
        public void SaveFrames(uint frames)
        {
            lock (_lock)
            {
                uint firstFrame = (uint)_recordings.Sum(r => r.Stack.FrameCount);
                string name = $"capture_{_recordings.Count + 1:D4}";
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                ulong size = frames * 40000UL;
                _recordings.Add((
                    new StoredRecording { FileName = name, FilePath = CapturePath + "/" + name, SizeBytes = size, ModifiedUnixSeconds = now },
                    new JpegStackRecording { FolderName = name, FolderPath = CapturePath + "/" + name, FirstFrameIndex = firstFrame, FrameCount = frames, SizeBytes = size, ModifiedUnixSeconds = now }));
            }
            Notify(0xC7E5, frames);
        }

        /// <summary>Record/playback loop state of the simulated memory.</summary>
        public LoopState Loop { get; set; } = LoopState.Idle;
        public uint LoopFrames { get; set; }
        public bool AutoDeleteEnabled { get; set; }
        public bool JpegStackAutosaveEnabled { get; set; }
        public uint JpegStackAutosaveDebounceMs { get; set; }

        public List<StoredRecording> StoredRecordings { get { lock (_lock) { return _recordings.Select(r => r.File).ToList(); } } }
        public List<JpegStackRecording> JpegStacks { get { lock (_lock) { return _recordings.Select(r => r.Stack).ToList(); } } }

        public bool DeleteRecording(string path)
        {
            lock (_lock) { return _recordings.RemoveAll(r => r.File.FilePath == path || r.File.FileName == path) > 0; }
        }

        public void DeleteAllRecordings()
        {
            lock (_lock) { _recordings.Clear(); }
        }

        /// <summary>The stored stack holding the global frame index, with the index inside it.</summary>
        public bool TryFindFrame(uint frameIndex, out JpegStackRecording stack, out uint localIndex)
        {
            stack = JpegStacks.FirstOrDefault(s => frameIndex >= s.FirstFrameIndex && frameIndex < s.FirstFrameIndex + s.FrameCount);
            localIndex = stack == null ? 0 : frameIndex - stack.FirstFrameIndex;
            return stack != null;
        }

        #endregion

        #region Frames

        /// <summary>A grey gradient with a bright bar that moves with the frame number, as JPEG.</summary>
        public static byte[] RenderJpeg(uint frameNumber, int width, int height)
        {
            width = Math.Max(16, width);
            height = Math.Max(16, height);
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var background = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, width, height), Color.Black, Color.Gray, 0f))
            using (var stream = new MemoryStream())
            {
                graphics.FillRectangle(background, 0, 0, width, height);
                int barWidth = Math.Max(4, width / 16);
                int x = (int)(frameNumber * 8 % (uint)Math.Max(1, width - barWidth));
                graphics.FillRectangle(Brushes.White, x, 0, barWidth, height);
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        #endregion

        public void Dispose()
        {
            lock (_lock)
            {
                _recordingCts?.Cancel();
                _recordingCts = null;
            }
        }
    }
}
