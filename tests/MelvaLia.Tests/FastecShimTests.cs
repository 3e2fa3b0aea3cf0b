using System;
using System.Drawing;
using System.IO;
using System.Threading;
using ImageAccess;
using MelvaLia;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using Xunit;

namespace MelvaLia.Tests
{
    /// <summary>
    /// The Fastec camera jobs through FastecShim on the FastecCamLib stand-in (one simulated camera).
    /// One collection: the shim is a process-wide singleton.
    /// </summary>
    [Collection("fastec")]
    public class FastecShimTests
    {
        private static FastecShim ActivatedShim(bool live = false)
        {
            var shim = FastecShim.Instance;
            for (int i = 0; i < 100 && shim.AvailableCamerasCount == 0; i++) Thread.Sleep(50);
            shim.GetAvailableCameras(out var handles, out var names, out var models, out var serials);
            Assert.Single(handles);
            Assert.Equal("TS5-H", models[0]);
            Assert.NotEqual(IntPtr.Zero, shim.ActivateCamera(handles[0], live, false));
            return shim;
        }

        private static void WaitFor(Func<bool> done, int seconds = 20)
        {
            for (int i = 0; i < seconds * 20 && !done(); i++) Thread.Sleep(50);
            Assert.True(done());
        }

        [Fact]
        public void RecordingIsDownloadedIntoARecordingFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "melvalia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var shim = ActivatedShim();
            try
            {
                shim.Width = 320;
                shim.Height = 240;
                shim.Framerate = 1000f;
                WaitFor(() => shim.Width == 320 && shim.Height == 240 && shim.Framerate == 1000f);

                shim.StateControl(FastecShim.FI_STATE_ARM);
                shim.InitRecordingFrames(40u, 0u);
                WaitFor(() => shim.TotalFrames == 40u);
                shim.StateControl(FastecShim.FI_STATE_RECORD);
                WaitFor(() => shim.State == FastecShim.FI_STATE_PLAYBACK);

                var completed = new ManualResetEventSlim();
                DownloadCompleteState result = DownloadCompleteState.Aborted;
                shim.DownloadComplete += (s, state, info, hdr) => { result = state; completed.Set(); };
                var props = new UserRecProps(0, 1, enDistanceUnits.ft, 0, enAcquisitionType.NumFrames, "bench", 60, enFrameOrientation.Standard, 0);
                string file = Path.Combine(dir, "rec.quavirex");
                Assert.True(shim.DownloadStart(file, props, null, null, null));
                Assert.True(completed.Wait(TimeSpan.FromSeconds(60)));

                var reader = new ImageFileAccess();
                Assert.Equal(0, reader.OpenImageFile(file, out RecordingProperties rp));
                Assert.Equal(320, rp.Width);
                Assert.Equal(240, rp.Height);
                Assert.Equal(40u, rp.TotalNumImages);
                Assert.Equal(0, reader.ReadRawImage(39, rp, out DateTime when, out byte[] frame));
                Assert.Equal(320 * 240, frame.Length);
                reader.CloseImageFile();
            }
            finally
            {
                shim.DeactivateCamera();
                FastecShim.Release();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void FirmwareNewerThan2_5_IsTakenAsPost2_5_2()
        {
            // The stand-in camera reports firmware 2.6.1.
            var shim = ActivatedShim();
            try
            {
                shim.CurrentCaptureSettings();
                Assert.True((bool)typeof(FastecShim).GetField("_firmwarePost_2_5_2", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(shim));
            }
            finally
            {
                shim.DeactivateCamera();
                FastecShim.Release();
            }
        }

        [Fact]
        public void LiveFramesArrive()
        {
            var shim = ActivatedShim(live: true);
            try
            {
                var got = new ManualResetEventSlim();
                Size size = Size.Empty;
                shim.LiveFrame += (s, img) => { size = img.Size; got.Set(); };
                shim.LiveEnable();
                Assert.True(got.Wait(TimeSpan.FromSeconds(20)));
                Assert.Equal(new Size(1280, 1024), size);
            }
            finally
            {
                shim.DeactivateCamera();
                FastecShim.Release();
            }
        }
    }
}
