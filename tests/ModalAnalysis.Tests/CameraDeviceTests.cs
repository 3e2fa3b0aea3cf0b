using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using IxveToCameraServer;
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
    /// The main window's devices other than the Point Grey cameras, behind the licence check: the
    /// Iris MA network camera (the camera-server stand-in, found on this machine through the
    /// client's address settings), the Fastec camera, the NI DAQ and the shaker's sound card.
    /// </summary>
    public class CameraDeviceTests : IDisposable
    {
        private readonly string _dir;

        static CameraDeviceTests()
        {
            // The main window's tests' home for the user's folders, one for the process.
            RuntimeHelpers.RunClassConstructor(typeof(MainModalFormTests).TypeHandle);
        }

        public CameraDeviceTests()
        {
            _dir = Path.Combine(Environment.GetEnvironmentVariable("userprofile"), "devices_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            // No Point Grey camera on the bus: it would be polled first.
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", null);
            new FlyCapture2Managed.ManagedBusManager().RescanBus();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(IxveTo.Sdk.IrisMA.FirmwareUpdateServerSetting, null);
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>The window behind the licence check, as MainModalFormTests makes it.</summary>
        private static MainModalForm LoadedWindow(string dir)
        {
            MainModalForm form = MainModalFormTests.NewWindow(null);
            IntPtr handle = form.Handle;
            Ui.Call(form, "MainModalForm_Load", form, EventArgs.Empty);
            MainModalForm.GetAppSettingsModal().ModalProjectDirectory = dir;
            return form;
        }

        private string NewProject(string name, InputMode mode)
        {
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(mode, enUnitSystem.Metric, 60);
            string file = Path.Combine(_dir, name + ".mdl");
            new ModalProjectStruct(file, template, new AppSettingsModal(), null).Save(null);
            return file;
        }

        /// <summary>Free loopback ports, all bound at once so that no two are the same.</summary>
        private static int[] FreePorts(params SocketType[] kinds)
        {
            var sockets = kinds.Select(k => new Socket(AddressFamily.InterNetwork, k, k == SocketType.Stream ? ProtocolType.Tcp : ProtocolType.Udp)).ToList();
            try
            {
                sockets.ForEach(s => s.Bind(new IPEndPoint(IPAddress.Loopback, 0)));
                return sockets.Select(s => ((IPEndPoint)s.LocalEndPoint).Port).ToArray();
            }
            finally
            {
                sockets.ForEach(s => s.Dispose());
            }
        }

        /// <summary>
        /// The Iris MA client's settings, before any window's feeds start its discovery (it reads
        /// its ports once): free loopback ports, and the camera sought at this machine's address.
        /// </summary>
        [ModuleInitializer]
        internal static void IrisSettings()
        {
            int[] ports = FreePorts(SocketType.Stream, SocketType.Dgram, SocketType.Dgram);
            Environment.SetEnvironmentVariable("IXVETO_SDK_GRPC_PORT", ports[0].ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_PORT", ports[1].ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_LOCAL_PORT", ports[2].ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_TARGET_IP", IPAddress.Loopback.ToString());
        }

        /// <summary>
        /// The camera-server stand-in, on the ports that the client's settings name.
        /// </summary>
        internal static CameraServer StartIrisServer()
        {
            // The firmware server: a folder on this machine offering the camera's own version.
            string firmware = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "iris_fw_" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(firmware, IxveTo.Sdk.IrisMA.FIRMWARE_MANIFEST_FILE_NAME),
                "{\"history\":[{\"version\":\"5.2.0\",\"api_level\":4,\"build_date\":\"2025-01-15T10:00:00Z\",\"channel\":\"stable\",\"url\":\"iris-ixveto_5.2.0.tar.xz\"}]}");
            Environment.SetEnvironmentVariable(IxveTo.Sdk.IrisMA.FirmwareUpdateServerSetting, firmware);
            var server = new CameraServer(new CameraSettings { GrpcPort = IxveTo.Sdk.IrisMA.GRPC_PORT, DiscoveryPort = IxveTo.Sdk.IrisMA.GIGE_SERVER_UDP_PORT });
            server.Start();
            return server;
        }

        [Fact]
        public void IrisMA_FoundAndConnectedInConfigure_LiveFramesShown()
        {
            string file = NewProject("Iris", InputMode.Impact);
            using (CameraServer server = StartIrisServer())
            {
                Ui.Run(() =>
                {
                    MainModalForm form = LoadedWindow(_dir);
                    try
                    {
                        // The window is not shown (its Shown handler makes the licence check): the
                        // pane's handle, which takes the camera's frames, is made as showing it would.
                        foreach (string pane in new[] { "_contentConfigure", "_contentAcquire" })
                            Assert.NotEqual(IntPtr.Zero, Ui.Field<Control>(form, pane).Handle);
                        // Opening the project shows Configure, which looks for the cameras.
                        Ui.Call(form, "OpenProjectByName", file);
                        var configure = Assert.IsType<Content_Configure>(form.CurrentContentPane);
                        IrisMAModalFeed feed = FeedManager.Instance.FeedMA;
                        Assert.NotNull(feed);
                        Assert.True(feed.IsActive);
                        Assert.Equal(1u, feed.CamerasFound);
                        Assert.Equal(CameraType.IrisMA, Ui.Field<ModalProjectStruct>(form, "_currentProject").CameraType);
                        var image = Ui.Field<ImageControl>(configure, "_imageControl");
                        // The camera's live frames are shown, of the size the pane asks of it: at
                        // Fmax 60 (120 frames a second) 2560 x 2048, the first of the slow table.
                        Assert.True(Ui.PumpUntil(() => image.GetCurrentImage()?.Size == new System.Drawing.Size(2560, 2048), 30),
                            "live frames of 2560 x 2048: " + image.GetCurrentImage()?.Size);
                        // Properties asked for into an object of the caller's are the camera's.
                        CameraProperties filled = feed.GetCurrentCameraProperties(0);
                        filled.Width = 1;
                        Assert.True(feed.GetCurrentCameraProperties(filled));
                        Assert.Equal(feed.GetCurrentCameraProperties(0).ImageRectangle, filled.ImageRectangle);
                        // The server's picture: a gradient from black at the left to grey (128) at
                        // the right, and a white bar a sixteenth of the width wide, top to bottom.
                        var frame = image.GetCurrentFrameImage();
                        int y = frame.Height / 2;
                        var bar = Enumerable.Range(0, frame.Width).Where(x => frame.Data[y, x, 0] > 192).ToList();
                        Assert.InRange(bar.Count, frame.Width / 16 - 2, frame.Width / 16 + 2);
                        Assert.Equal(bar.Count - 1, bar.Last() - bar.First());
                        Assert.InRange(frame.Data[frame.Height - 1, bar.First() + bar.Count / 2, 0], 240, 255);
                        foreach (int x in Enumerable.Range(0, 16).Select(i => i * frame.Width / 16 + frame.Width / 32).Where(x => x < bar.First() - 8 || x > bar.Last() + 8))
                            Assert.InRange(frame.Data[y, x, 0], 128 * x / frame.Width - 4, 128 * x / frame.Width + 4);
                        // The pane found the NI DAQ (the chassis is tried first).
                        Assert.Equal(DaqHW.NI923X_3X, ModalAnalysis.DaqSupport.DaqHardware.Instance.DaqHwType);
                    }
                    finally
                    {
                        FeedManager.Release();
                        ModalAnalysis.DaqSupport.DaqHardware.Instance.Dispose();
                        form.Dispose();
                    }
                }, seconds: 120);
            }
        }
    }
}
