using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using IxveToCameraServer;
using ModalAnalysis.CameraSupport;
using ModalAnalysis.ContentPanes;
using ModalAnalysis.DaqSupport;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using ImageAccess;
using Viewer.Tests;
using Xunit;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// The Acquire pane with the Iris MA network camera (the camera-server stand-in on the ports
    /// that CameraDeviceTests' module initializer sets) and the NI DAQ that an Iris MA project finds:
    /// a sample is collected, its impact previewed, and its recording downloaded from the camera.
    /// </summary>
    public class IrisDownloadTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "irisdl_" + Guid.NewGuid().ToString("N"));

        static IrisDownloadTests()
        {
            RuntimeHelpers.RunClassConstructor(typeof(MainModalFormTests).TypeHandle);
        }

        public IrisDownloadTests()
        {
            Directory.CreateDirectory(_dir);
            // No Point Grey camera on the bus: it would be polled first.
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", null);
            new FlyCapture2Managed.ManagedBusManager().RescanBus();
        }

        public void Dispose()
        {
            string firmware = Environment.GetEnvironmentVariable(IxveTo.Sdk.IrisMA.FirmwareUpdateServerSetting);
            Environment.SetEnvironmentVariable(IxveTo.Sdk.IrisMA.FirmwareUpdateServerSetting, null);
            foreach (string dir in new[] { _dir, firmware }.Where(d => d != null))
                try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private static string State(Content_Acquire pane) => Ui.Field<object>(pane, "_runState").ToString();

        [Fact]
        public void CollectSample_PreviewThenDownload_BringsTheCamerasRecordingIntoTheProject()
        {
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.Impact, enUnitSystem.Metric, 60);
            string file = Path.Combine(_dir, "iris.mdl");
            var saved = new ModalProjectStruct(file, template, new AppSettingsModal(), null);
            // A location in the camera's 2560 x 2048 frame.
            saved.MeasurementLocations.Add(new MeasurementLocationStruct(Guid.NewGuid().ToString(), "T", 1, saved.ModalTemplate.AcquisitionType,
                new System.Drawing.RectangleF(1600, 924, 200, 200), ImageSourceType.LiveVideo, new System.Drawing.Size(2560, 2048),
                FrameOrientation.Identity, 2.0, DistanceUnit.Metric));
            saved.Save(null);
            using (CameraServer server = CameraDeviceTests.StartIrisServer())
            {
                Ui.Run(() =>
                {
                    FeedManager.Release();
                    MainModalForm main = MainModalFormTests.NewWindow(null);
                    try
                    {
                        IntPtr handle = main.Handle;
                        Ui.Call(main, "MainModalForm_Load", main, EventArgs.Empty);
                        MainModalForm.GetAppSettingsModal().ModalProjectDirectory = _dir;
                        MainModalForm.GetAppSettingsModal().DispThresholdOffMsg = false;
                        foreach (string name in new[] { "_contentConfigure", "_contentAcquire" })
                            Assert.NotEqual(IntPtr.Zero, Ui.Field<System.Windows.Forms.Control>(main, name).Handle);
                        // Opening the project shows Configure, which finds the camera and sets it up.
                        Ui.Call(main, "OpenProjectByName", file);
                        Assert.True(Ui.PumpUntil(() => Ui.Field<bool>(main.CurrentContentPane, "_projectLoaded"), 60), "configure loaded");
                        var project = Ui.Field<ModalProjectStruct>(main, "_currentProject");
                        Assert.Equal(CameraType.IRIS_MA, project.CameraType);
                        Ui.Call(main, "buttonAcquire_Click", null, EventArgs.Empty);
                        var pane = Assert.IsType<Content_Acquire>(main.CurrentContentPane);
                        Assert.True(Ui.PumpUntil(() => Ui.Field<bool>(pane, "_projectLoaded"), 60), "acquire loaded");
                        Assert.Equal(DaqHW.NI923X_3X, DaqHardware.Instance.DaqHwType);

                        // The camera's fans are off already when the user collects.
                        FeedManager.Instance.FeedMA.Shim.SetFansOn(false);
                        // The user previews the impact before the recording comes down.
                        Ui.Field<DevExpress.XtraEditors.ToggleSwitch>(pane, "toggleSwitchPreviewImpact").IsOn = true;
                        Ui.Call(pane, "buttonCollectNextSample_Click", null, EventArgs.Empty);
                        Assert.True(Ui.PumpUntil(() => State(pane) == "PreDownload", 90), State(pane) + "; " + string.Join(" | ", Ui.Messages));
                        Ui.Call(pane, "buttonDownloadRecording_Click", null, EventArgs.Empty);
                        Assert.True(Ui.PumpUntil(() => State(pane) == "Ready" && Ui.Field<int>(pane, "_acqAvgSampleCount") == 1, 90),
                            State(pane) + "; " + string.Join(" | ", Ui.Messages));
                        // The camera has no licence of its own: the window says so, and goes on.
                        Assert.All(Ui.Messages, m => Assert.Contains("icense", m));

                        ModalRecord record = project.ModalTemplate.ModalDataContainer.Single();
                        string recording = Path.Combine(project.RecordingDirectory, record.RecordingFileName);
                        Assert.True(File.Exists(recording), recording);
                        Assert.True(FeedManager.Instance.FeedMA.Shim.FansEnabled);

                        // The recording is the camera's last stored one: the sample's frames (from the
                        // pre-trigger on, to where the DAQ stopped the frame clock), each with the
                        // camera's bright bar where the camera drew it for that frame.
                        var stored = server.Camera.JpegStacks.Last();
                        var ifa = new ImageFileAccess();
                        Assert.Equal((byte)0, ifa.OpenImageFile(recording, out RecordingProperties props));
                        try
                        {
                            Assert.Equal(stored.FrameCount, props.TotalNumImages);
                            Assert.True(props.TotalNumImages >= Math.Floor(project.ActualFramerate * project.TotalSampleDuration), props.TotalNumImages + " frames");
                            int width = (int)props.Width, bar = width / 16;
                            foreach (uint frame in new[] { 0u, props.TotalNumImages / 2, props.TotalNumImages - 1 })
                            {
                                Assert.Equal((byte)0, ifa.ReadImage(frame, props, true, out DateTime time, out System.Drawing.Bitmap image));
                                int left = Enumerable.Range(0, width).First(x => image.GetPixel(x, (int)props.Height / 2).GetBrightness() > 0.9f);
                                long drawn = (stored.FirstFrameIndex + frame) * 8L % (width - bar);
                                Assert.InRange(left, drawn - 2, drawn + 2);
                                image.Dispose();
                            }
                        }
                        finally
                        {
                            ifa.CloseImageFile();
                        }
                        // The sample: the hammer's strike (1 V over 2.25 mV/N) and the frame clock that
                        // the DAQ gave the camera, and the location measured over the recording.
                        Assert.InRange(record.DaqStream.Data[project.DataAcquisition.StimulusChannelNumber].Max(), 400, 500);
                        Assert.InRange(record.DaqStream.Sync.Max(), 4.5, 5.0);
                        Assert.Equal(record.Timestamp, project.MeasurementLocations.Single(l => l.Name == "T").OpticalTriaxes.Single().Timestamp);
                    }
                    finally
                    {
                        FeedManager.Release();
                        DaqHardware.Instance.Dispose();
                        main.Dispose();
                    }
                }, seconds: 240);
            }
        }
    }
}
