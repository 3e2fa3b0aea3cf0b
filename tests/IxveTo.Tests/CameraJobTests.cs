using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using IxveTo.Sdk;
using Xunit;

namespace IxveTo.Tests
{
    /// <summary>
    /// The jobs of the camera client against the camera-server stand-in on loopback. One collection:
    /// every test starts and stops the server on the same configured port.
    /// </summary>
    [Collection("camera")]
    public class CameraJobTests
    {
        [Fact]
        public async Task DiscoverConnectAndDisconnect()
        {
            using (var server = CameraFixture.StartServer())
            {
                var camera = CameraFixture.Discover();
                Assert.NotNull(camera);
                Assert.Equal("FASTEC", camera.CameraInfo.ManufacturerName);
                Assert.Equal(IPAddressLoopback, camera.IPEndPoint.Address.ToString());

                Assert.True(await camera.ConnectAsync());
                var (success, message) = await camera.DisconnectAsync();
                Assert.True(success, message);
            }
        }

        [Fact]
        public async Task SettingsAreChangedAndReadBack()
        {
            using (var server = CameraFixture.StartServer())
            {
                var camera = CameraFixture.DiscoverAndConnect();
                try
                {
                    Assert.True(await camera.SetFrameRateAsync(250.5f));
                    Assert.Equal(250.5f, await camera.GetFrameRateAsync(), 2);
                    Assert.True(await camera.SetShutterSpeedAsync(700));
                    Assert.Equal(700, await camera.GetShutterSpeedAsync());
                    Assert.True(await camera.SetGainAsync(IxveToEnumAnalogGain.ag_4));
                    Assert.Equal(IxveToEnumAnalogGain.ag_4, await camera.GetGainAsync());
                    var roi = new Rectangle(32, 16, 320, 240);
                    Assert.True(await camera.SetImageROIAsync(roi));
                    Assert.Equal(roi, await camera.GetImageROIAsync());
                    Assert.True(await camera.SetBitDepthAsync(IxveToEnumImageFormat.Raw_12));
                    Assert.Equal(IxveToEnumImageFormat.Raw_12, await camera.GetBitDepthAsync());

                    Assert.True(await camera.SetCameraNameAsync("Bench 2"));
                    Assert.Same(camera, CameraFixture.Discover());
                    Assert.Equal("Bench 2", camera.CameraInfo.UserDefinedName);
                }
                finally
                {
                    await camera.DisconnectAsync();
                }
            }
        }

        [Fact]
        public async Task LiveFramesArriveAsJpegImages()
        {
            using (var server = CameraFixture.StartServer())
            {
                var camera = CameraFixture.DiscoverAndConnect();
                var decoded = new TaskCompletionSource<Size>();
                int frames = 0;
                camera.OnFrameReceived += data =>
                {
                    if (Interlocked.Increment(ref frames) < 3) return;
                    using (var image = Image.FromStream(new MemoryStream(data.ImageData_.ToByteArray())))
                    {
                        decoded.TrySetResult(image.Size);
                    }
                };
                try
                {
                    Assert.True(await camera.SetLiveStreamOnAsync(true));
                    Assert.True(await Within(decoded.Task, 10), "no live frames");
                    Assert.Equal(new Size(640, 480), await decoded.Task);
                    Assert.True(await camera.SetLiveStreamOnAsync(false));
                }
                finally
                {
                    await camera.DisconnectAsync();
                }
            }
        }

        [Fact]
        public async Task RecordingIsStoredListedAndDownloaded()
        {
            using (var server = CameraFixture.StartServer())
            {
                var camera = CameraFixture.DiscoverAndConnect();
                var progress = new TaskCompletionSource<int>();
                camera.OnRecordingProgress += (current, total, trigger) => progress.TrySetResult(current);
                try
                {
                    Assert.True(await camera.StartFrameCountCaptureAsync(100000));
                    Assert.True(await Within(progress.Task, 10), "no recording progress");
                    Assert.True(await camera.StopRecordingAsync());

                    var stored = await camera.ListStoredRecordingsAsync();
                    Assert.Single(stored);
                    var stack = (await camera.GetJpegStackPlaybackInfoAsync()).Recordings.Single();
                    Assert.True(stack.FrameCount > 0);

                    var frame = await camera.DownloadJpegStackFrameAsync(stack.FirstFrameIndex + stack.FrameCount - 1);
                    using (var image = Image.FromStream(new MemoryStream(frame.JpegData.ToByteArray())))
                    {
                        Assert.Equal(640, image.Width);
                    }
                }
                finally
                {
                    await camera.DisconnectAsync();
                }
            }
        }

        [Fact]
        public async Task FirmwareStatusWithoutAndWithUpdateServer()
        {
            using (var server = CameraFixture.StartServer())
            {
                var camera = CameraFixture.DiscoverAndConnect();
                string folder = Path.Combine(Path.GetTempPath(), "ixveto-fw-" + Guid.NewGuid().ToString("N"));
                try
                {
                    Environment.SetEnvironmentVariable(IrisMA.FirmwareUpdateServerSetting, null);
                    var offline = await camera.GetFwStatusAsync(CancellationToken.None);
                    Assert.True(offline.CanReachCamera);
                    Assert.False(offline.CanReachServer);
                    Assert.Equal("5.2.0", offline.CamVersion);

                    Directory.CreateDirectory(folder);
                    File.WriteAllText(Path.Combine(folder, IrisMA.FIRMWARE_MANIFEST_FILE_NAME),
                        "{\"history\":[{\"version\":\"5.3.0\",\"api_level\":4,\"build_date\":\"2025-06-01T08:00:00Z\",\"channel\":\"stable\",\"url\":\"iris-ixveto_5.3.0.tar.xz\"}]}");
                    Environment.SetEnvironmentVariable(IrisMA.FirmwareUpdateServerSetting, folder);
                    var online = await camera.GetFwStatusAsync(CancellationToken.None);
                    Assert.True(online.CanReachServer);
                    Assert.True(online.FwAvailable);
                    Assert.Equal("5.3.0", online.ServerVersion);
                }
                finally
                {
                    Environment.SetEnvironmentVariable(IrisMA.FirmwareUpdateServerSetting, null);
                    await camera.DisconnectAsync();
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public async Task TestConfigWithLegacyKeysKeepsItsEnvironmentAndTrackWhenSaved()
        {
            string path = Path.Combine(Path.GetTempPath(), "ixveto-fwcfg-" + Guid.NewGuid().ToString("N") + ".json");
            try
            {
                File.WriteAllText(path, "{\"channel\":\"dev\",\"preferred_release_channel\":\"beta\"}");
                var config = new FirmwareUpdateConfigService(path);
                await config.SetAwsBucketAsync("bench-bucket");

                Assert.Equal("dev", await config.GetUpdateServerEnvironmentAsync());
                Assert.Equal("beta", await config.GetPreferredReleaseTrackAsync());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task CallToCameraThatIsGoneRaisesClientError()
        {
            IrisMA camera;
            using (var server = CameraFixture.StartServer())
            {
                camera = CameraFixture.DiscoverAndConnect();
            }

            var rpcError = new TaskCompletionSource<string>();
            camera.OnRPCError += message => rpcError.TrySetResult(message);
            await Assert.ThrowsAsync<ExternalException>(() => camera.GetFrameRateAsync());
            Assert.True(await Within(rpcError.Task, 5), "no RPC error event");
            await camera.DisconnectAsync();
        }

        private const string IPAddressLoopback = "127.0.0.1";

        private static async Task<bool> Within(Task task, int seconds)
            => await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds))) == task;
    }
}
