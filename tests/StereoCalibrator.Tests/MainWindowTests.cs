using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FlyCapture2Managed;
using LorraRex;
using ModalAnalysis;
using QUAVIREX.Common;
using StereoCalibrator;
using StereoCalibrator.CameraSupport;
using Viewer.Tests;
using Xunit;

namespace StereoCalibrator.Tests
{
    /// <summary>
    /// The stereo calibrator's main window as Program starts it, on the simulated USB cameras, with
    /// %userprofile% and the settings folder in a temporary folder.
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        private readonly string _home = Path.Combine(Path.GetTempPath(), "stcal_" + Guid.NewGuid().ToString("N"));

        public MainWindowTests()
        {
            Directory.CreateDirectory(_home);
            Environment.SetEnvironmentVariable("userprofile", _home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_home, "data"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", null);
            Environment.SetEnvironmentVariable("FLYCAP_SIM_CHESSBOARD", null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            new ManagedBusManager().RescanBus();
            try { Directory.Delete(_home, true); } catch (IOException) { }
        }

        private static string Text(Form form, string label) => Ui.Ctl<Label>(form, label).Text;

        private static Image Picture(Form form, string pictureBox) => Ui.Ctl<PictureBox>(form, pictureBox).Image;

        /// <summary>
        /// On the UI thread: opens the main window with the given cameras on the bus and pumps until
        /// shown holds.
        /// </summary>
        private static Form Open(int cameras, Func<Form, bool> shown)
        {
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", cameras.ToString());
            new ManagedBusManager().RescanBus();
            MainStCalForm form = new MainStCalForm();
            form.Show();
            Assert.True(Ui.PumpUntil(() => shown(form), 30), "status: " + Text(form, "labelStatus"));
            return form;
        }

        private static void WithWindow(int cameras, Func<Form, bool> shown, Action<Form> check)
        {
            Ui.Run(() =>
            {
                Form form = Open(cameras, shown);
                try { check(form); }
                finally { form.Close(); }
            });
        }

        [Fact]
        public void TwoCameras_ShowTheLiveLeftAndRightImages()
        {
            WithWindow(2, f => Picture(f, "pictureBoxLeft") != null && Picture(f, "pictureBoxRight") != null, form =>
            {
                Assert.Equal("Stereo pair: left camera 17000001, right camera 17000002.", Text(form, "labelStatus"));
                Assert.Equal(new Size(1920, 1080), Picture(form, "pictureBoxRight").Size);
                Image first = Picture(form, "pictureBoxLeft");
                Assert.True(Ui.PumpUntil(() => Picture(form, "pictureBoxLeft") != first, 10), "a next frame");
                // A properties object handed in comes back with the camera's current settings.
                PointGreyStCamFeed feed = Ui.Field<PointGreyStCamFeed>(form, "_feed");
                ModalAnalysis.CameraSupport.CameraProperties props = feed.GetCurrentCameraProperties(1);
                props.Width = 64;
                Assert.True(feed.GetCurrentCameraProperties(1, ref props));
                Assert.Equal(1920, props.Width);
            });
        }

        [Fact]
        public void PrepForAcquisition_AfterAFrameOnOneCameraOnly_PairsFramesOfOneTrigger()
        {
            WithWindow(2, f => Picture(f, "pictureBoxLeft") != null, form =>
            {
                PointGreyStCamFeed feed = Ui.Field<PointGreyStCamFeed>(form, "_feed");
                ManagedCamera[] cameras = Ui.Field<ManagedCamera[]>(feed, "_cameraArray");
                var gaps = new ConcurrentQueue<double>();   // right minus left time stamp of each pair
                feed.PushFrames = false;
                Thread.Sleep(300);
                feed.SetDelegates(null, (w, h, images) =>
                {
                    gaps.Enqueue(images[1]._details.TimeStampSec - images[0]._details.TimeStampSec);
                    foreach (LightweightImage lwi in images)
                        BufferPool.Instance.ReleaseBuffer(lwi._bytes);
                }, null, null);
                Action pair = () => { cameras[0].FireSoftwareTrigger(false); cameras[1].FireSoftwareTrigger(false); };
                pair();
                Assert.True(Ui.PumpUntil(() => gaps.Count == 1, 5), "a first pair");
                // A frame that only the left camera took is held by the grab thread, waiting for the right one.
                cameras[0].FireSoftwareTrigger(false);
                Thread.Sleep(300);

                feed.PrepForAcquisition();
                for (int i = 0; i < 10 && gaps.Count < 2; i++)
                {
                    pair();
                    Thread.Sleep(300);
                }
                Assert.Equal(2, gaps.Count);
                Assert.Equal(gaps.First(), gaps.Last(), 0.05);
            });
        }

        [Theory]
        [InlineData(1, "One camera (17000001): a stereo pair needs two.")]
        [InlineData(0, "No camera found.")]
        public void OneOrNoCamera_SaysSo(int cameras, string status)
        {
            WithWindow(cameras, f => Text(f, "labelStatus") != "" && (cameras == 0 || Picture(f, "pictureBoxLeft") != null), form =>
            {
                Assert.Equal(status, Text(form, "labelStatus"));
                Assert.Null(Picture(form, "pictureBoxRight"));
            });
        }

        [Fact]
        public void Chessboard_FoundOnBothImages_AndNotOnAPictureWithoutOne()
        {
            Environment.SetEnvironmentVariable("FLYCAP_SIM_CHESSBOARD", "10x7");
            // The settings' board of 10 x 7 squares: 9 x 6 inner corners on each image.
            WithWindow(2, f => Text(f, "labelLeft") == "Left camera: 54 corners" && Text(f, "labelRight") == "Right camera: 54 corners", form =>
            {
                Environment.SetEnvironmentVariable("FLYCAP_SIM_CHESSBOARD", null);
                Assert.True(Ui.PumpUntil(() => Text(form, "labelLeft") == "Left camera: no chessboard" &&
                                               Text(form, "labelRight") == "Right camera: no chessboard", 30), Text(form, "labelLeft"));
            });
        }

        [Fact]
        public void Preferences_RootFolderKeptAfterARestart_AndAMissingFolderRefused()
        {
            string root = Directory.CreateDirectory(Path.Combine(_home, "Calibrations")).FullName;
            string shown = null;
            int opened = 0;
            var messages = Ui.Run(() =>
            {
                for (int start = 0; start < 2; start++)
                {
                    Form form = Open(0, f => Text(f, "labelStatus") != "");
                    if (start == 1)
                    {
                        // OK with a missing folder (from a timer, inside the dialog's loop), then Cancel
                        // once the closing that the refusal's message box kept open has ended.
                        Ui.When<UserPreferences>(dlg => true, dlg =>
                        {
                            shown = Ui.Ctl<TextBox>(dlg, "textBoxRootFolder").Text;
                            Ui.Ctl<TextBox>(dlg, "textBoxRootFolder").Text = Path.Combine(_home, "missing");
                            dlg.FormClosing += (s, e) => { if (e.Cancel) dlg.BeginInvoke(new Action(() => dlg.DialogResult = DialogResult.Cancel)); };
                            Ui.Click(dlg, "buttonOK");
                        });
                    }
                    Ui.Field<ToolStripMenuItem>(form, "optionsToolStripMenuItem").PerformClick();
                    form.Close();
                }
            }, dlg =>
            {
                if (opened++ > 0)
                    return null;
                Ui.Ctl<TextBox>(dlg, "textBoxRootFolder").Text = root;
                return DialogResult.OK;
            });
            Assert.Equal(root, shown);
            Assert.Equal(new[] { "The specified root directory does not exist.  Please enter a valid directory." }, messages);

            IAppSettings app = new AppSettingsStCal();
            Assert.True(new AppSettingsIO(AppSettingsStCal.Filename).Load(ref app));
            Assert.Equal(root, ((AppSettingsStCal)app).CalibrationRootDirectory);
        }

        [Fact]
        public void Preferences_BrowseCancelled_ThenCancel_KeepTheRootFolder()
        {
            string root = Directory.CreateDirectory(Path.Combine(_home, "Calibrations")).FullName;
            string shown = null;
            Ui.Run(() =>
            {
                Form form = Open(0, f => Text(f, "labelStatus") != "");
                AppSettingsStCal settings = Ui.Field<AppSettingsStCal>(form, "_appSettings");
                settings.CalibrationRootDirectory = root;
                // Browse, the folder browser cancelled (by the answer below), then Cancel.
                Ui.When<UserPreferences>(dlg => true, dlg =>
                {
                    Ui.Click(dlg, "buttonRootBrowse");
                    shown = Ui.Ctl<TextBox>(dlg, "textBoxRootFolder").Text;
                    dlg.DialogResult = DialogResult.Cancel;
                });
                Ui.Field<ToolStripMenuItem>(form, "optionsToolStripMenuItem").PerformClick();
                Assert.Equal(root, settings.CalibrationRootDirectory);
                form.Close();
            }, dlg => dlg is UserPreferences ? (DialogResult?)null : DialogResult.Cancel);
            Assert.Equal(root, shown);
        }
    }
}
