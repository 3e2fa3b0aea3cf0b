using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ModalAnalysis.CameraSupport;
using ImageAccess;
using ModalAnalysis.ContentPanes;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using Viewer.Tests;
using Xunit;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// The Fastec camera (the FastecCamLib stand-in through 023's FastecShim) in the main window,
    /// behind the licence check: an HS5 model, reached through this machine's first Ethernet
    /// adapter that is up.
    /// </summary>
    public class FastecCameraTests : IDisposable
    {
        private readonly string _dir;

        static FastecCameraTests()
        {
            // The main window's tests' home for the user's folders, one for the process.
            RuntimeHelpers.RunClassConstructor(typeof(MainModalFormTests).TypeHandle);
        }

        public FastecCameraTests()
        {
            _dir = Path.Combine(Environment.GetEnvironmentVariable("userprofile"), "fastec_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            // No Point Grey camera on the bus: it would be polled first.
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", null);
            new FlyCapture2Managed.ManagedBusManager().RescanBus();
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet && n.OperationalStatus == OperationalStatus.Up);
            Assert.True(nic != null, "no Ethernet adapter is up on this machine: the Fastec camera needs one to be reached through");
            Environment.SetEnvironmentVariable("FASTEC_SIM_MODEL", "HS5-Q");
            Environment.SetEnvironmentVariable("FASTEC_SIM_ADAPTER", nic.Id);
        }

        public void Dispose()
        {
            Ui.Invoke(() =>
            {
                FeedManager.Release();
                ModalAnalysis.DaqSupport.DaqHardware.Instance.Dispose();
                FastecImaging.Fastec.FI_shutdown();
            });
            Environment.SetEnvironmentVariable("FASTEC_SIM_MODEL", null);
            Environment.SetEnvironmentVariable("FASTEC_SIM_ADAPTER", null);
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>The window behind the licence check with an impact project opened in Configure.</summary>
        private (MainModalForm main, Content_Configure pane) Configure()
        {
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.Impact, enUnitSystem.Metric, 60);
            string file = Path.Combine(_dir, "Fastec.mdl");
            new ModalProjectStruct(file, template, new AppSettingsModal(), null).Save(null);
            FeedManager.Release();
            MainModalForm main = MainModalFormTests.NewWindow(null);
            IntPtr handle = main.Handle;
            Ui.Call(main, "MainModalForm_Load", main, EventArgs.Empty);
            MainModalForm.GetAppSettingsModal().ModalProjectDirectory = _dir;
            // The window is not shown (its Shown handler makes the licence check): the panes'
            // handles, which take the camera's frames, are made as showing it would.
            foreach (string pane in new[] { "_contentConfigure", "_contentAcquire" })
                Assert.NotEqual(IntPtr.Zero, Ui.Field<Control>(main, pane).Handle);
            Ui.Call(main, "OpenProjectByName", file);
            var configure = Assert.IsType<Content_Configure>(main.CurrentContentPane);
            Assert.True(Ui.PumpUntil(() => Ui.Field<bool>(configure, "_projectLoaded"), 60), "project loaded; " + string.Join(" | ", Ui.Messages));
            return (main, configure);
        }

        /// <summary>
        /// Waits until the camera's updates that loading started (the project's settings, then its
        /// Fmax) are done: the camera not reconfiguring for 3 s.
        /// </summary>
        private static void Settle(FastecModalFeed feed)
        {
            var idle = System.Diagnostics.Stopwatch.StartNew();
            Assert.True(Ui.PumpUntil(() =>
            {
                if (feed.Properties.Reconfiguring)
                    idle.Restart();
                return idle.Elapsed.TotalSeconds > 3;
            }, 60), "camera settled");
        }

        [Fact]
        public void Fastec_FoundAndConnectedInConfigure_LiveFramesShown()
        {
            Ui.Run(() =>
            {
                var (main, configure) = Configure();
                FastecModalFeed feed = FeedManager.Instance.FeedF;
                Assert.NotNull(feed);
                Assert.True(feed.IsActive);
                Assert.Equal(1u, feed.CamerasFound);
                Assert.Equal(CameraType.FastecHS, Ui.Field<ModalProjectStruct>(main, "_currentProject").CameraType);
                // The camera's live frames reach the pane.
                var image = Ui.Field<ImageControl>(configure, "_imageControl");
                Assert.True(Ui.PumpUntil(() => image.IsRawImageValid, 30), "live view");
                Settle(feed);
                // Its updates done, the camera's updating dialog has closed and the pane takes input again.
                Assert.True(Ui.PumpUntil(() => configure.Enabled, 10), "pane enabled after the camera's updates");
                // Of the size the pane asked for: at Fmax 60 (120 frames a second) 2560 x 1440.
                Assert.True(Ui.PumpUntil(() => image.GetCurrentImage()?.Size == new System.Drawing.Size(2560, 1440), 30),
                    "live frames of 2560 x 1440: " + image.GetCurrentImage()?.Size);
                // Properties asked for into an object of the caller's are the camera's.
                CameraProperties filled = feed.GetCurrentCameraProperties(0);
                filled.Width = 1;
                Assert.True(feed.GetCurrentCameraProperties(filled));
                Assert.Equal(feed.GetCurrentCameraProperties(0).ImageRectangle, filled.ImageRectangle);
                var frame = image.GetCurrentFrameImage();
                // The stand-in's picture of frame n: a diagonal gradient from 40 at the top left to
                // 200 at the bottom right, a bar of 250 sixteen columns wide from column 7 n, and
                // n's bits as black blocks 32 columns wide along the top 16 rows.
                int n = Enumerable.Range(0, 16).Sum(b => frame.Data[8, 32 * b + 16, 0] < 20 ? 1 << b : 0);
                int bar = n * 7 % frame.Width;
                Assert.InRange(frame.Data[frame.Height / 2, Math.Min(bar + 8, frame.Width - 1), 0], 216, 255);
                foreach (int y in new[] { frame.Height / 4, frame.Height * 3 / 4 })
                    foreach (int x in Enumerable.Range(0, 16).Select(i => i * frame.Width / 16 + frame.Width / 32).Where(x => Math.Abs(x - bar - 8) > 24))
                    {
                        int drawn = (x + y) * 160 / (frame.Width + frame.Height) + 40;
                        Assert.InRange(frame.Data[y, x, 0], drawn - 4, drawn + 4);
                    }
                main.Dispose();
            }, seconds: 120);
        }

        [Fact]
        public void Fastec_CollectSample_DownloadRecording_WritesTheFramesAskedFor()
        {
            Ui.Run(() =>
            {
                var (main, configure) = Configure();
                FastecModalFeed feed = FeedManager.Instance.FeedF;
                Settle(feed);
                MainModalForm.GetAppSettingsModal().DispThresholdOffMsg = false;
                Ui.Call(main, "buttonAcquire_Click", null, EventArgs.Empty);
                var pane = Assert.IsType<Content_Acquire>(main.CurrentContentPane);
                Assert.True(Ui.PumpUntil(() => Ui.Field<ModalFrameSize>(pane, "_currMfs") != null, 60), "acquire's frame size");
                Settle(feed);
                // The user previews the impact before the recording comes down.
                Ui.Field<DevExpress.XtraEditors.ToggleSwitch>(pane, "toggleSwitchPreviewImpact").IsOn = true;
                Ui.Call(pane, "buttonCollectNextSample_Click", null, EventArgs.Empty);
                Assert.True(Ui.PumpUntil(() => State(pane) == "PreDownload", 90), State(pane) + "; " + string.Join(" | ", Ui.Messages));
                Ui.Call(pane, "buttonDownloadRecording_Click", null, EventArgs.Empty);
                Assert.True(Ui.PumpUntil(() => State(pane) == "Ready" && Ui.Field<int>(pane, "_acqAvgSampleCount") == 1, 240),
                    State(pane) + "; " + string.Join(" | ", Ui.Messages));
                // Leaving the pane with the acquisition unfinished is refused, and its live view goes on.
                var live = Ui.Field<ImageControl>(pane, "_imageControl");
                Func<byte[,,], int> shown = d => Enumerable.Range(0, 16).Sum(b => d[8, 32 * b + 16, 0] < 20 ? 1 << b : 0);
                Assert.False(pane.ChangingContext());
                Ui.PumpUntil(() => false, 1);   // a frame already on its way is shown either way
                int n = shown(live.GetCurrentFrameImage().Data);
                Assert.True(Ui.PumpUntil(() => shown(live.GetCurrentFrameImage().Data) != n, 10), "live view after the refused change; " + string.Join(" | ", Ui.Messages));

                // The recording holds the frames the pane asked for (start to stop, both in) that the camera recorded.
                var project = Ui.Field<ModalProjectStruct>(main, "_currentProject");
                var asked = Ui.Field<QUAVIREX.Common.UI.UserRecProps>(Ui.Field<object>(pane, "_downloadDlg"), "_userProps");
                long expected = Math.Min(asked.Start + asked.NumFrames, (long)feed.ActualCameraFrames - 1) - asked.Start + 1;
                Assert.True(expected > 0, "frames " + asked.Start + " + " + asked.NumFrames + " of " + feed.ActualCameraFrames);
                string recording = Path.Combine(project.RecordingDirectory, project.ModalTemplate.ModalDataContainer.Single().RecordingFileName);
                var ifa = new ImageFileAccess();
                Assert.Equal((byte)0, ifa.OpenImageFile(recording, out RecordingProperties props));
                try
                {
                    Assert.Equal(expected, (long)props.TotalNumImages);
                    Assert.Equal((byte)0, ifa.ReadImage(props.TotalNumImages - 1, props, true, out DateTime time, out System.Drawing.Bitmap image));
                    image.Dispose();
                }
                finally
                {
                    ifa.CloseImageFile();
                }
                main.Dispose();
            }, seconds: 420);
        }

        private static string State(Content_Acquire pane) => Ui.Field<object>(pane, "_runState").ToString();
    }
}
