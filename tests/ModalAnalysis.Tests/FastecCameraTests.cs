using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ModalAnalysis.CameraSupport;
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
                main.Dispose();
            }, seconds: 120);
        }
    }
}
