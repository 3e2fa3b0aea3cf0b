using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ModalAnalysis.CameraSupport;
using ModalAnalysis.ContentPanes;
using ModalAnalysis.DaqSupport;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using Viewer.Tests;
using Xunit;
using static ModalAnalysis.Tests.RingingBench;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// A shaker project on the simulated bench: one Point Grey USB camera and the NI chassis (found
    /// first at 240 frames a second), whose analog output AO1/ao0 drives the shaker and whose ai0
    /// reads the shaker's load cell; and the DAQ search with no device present.
    /// </summary>
    public class ShakerAcquireTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "shaker_" + Guid.NewGuid().ToString("N"));

        public ShakerAcquireTests()
        {
            Directory.CreateDirectory(_dir);
            Directory.CreateDirectory(Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX"));
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", "1");
            new FlyCapture2Managed.ManagedBusManager().RescanBus();     // the camera plugged in
        }

        public void Dispose()
        {
            Ui.Invoke(() =>
            {
                FeedManager.Release();
                DaqHardware.Instance.Dispose();
            });
            Environment.SetEnvironmentVariable("QUAVIREX_DAQ_NODEVICE", null);
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", null);
            new FlyCapture2Managed.ManagedBusManager().RescanBus();     // the camera unplugged
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// The main window behind the licence check with a shaker project (its built-in chirp) at
        /// Fmax 120 Hz, a location on the target, opened in Configure.
        /// </summary>
        private (MainModalForm main, ModalProjectStruct project) ConfigurePane()
        {
            FeedManager.Release();
            var main = MainModalFormTests.NewWindow(null);
            IntPtr handle = main.Handle;
            Ui.Call(main, "MainModalForm_Load", main, EventArgs.Empty);
            AppSettingsModal settings = MainModalForm.GetAppSettingsModal();
            settings.ModalProjectDirectory = _dir;
            settings.DispThresholdOffMsg = false;

            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.External_Shaker, enUnitSystem.Metric, 60);
            var project = new ModalProjectStruct(Path.Combine(_dir, "shaker.mdl"), template, settings, null);
            project.RequestedFramerate = 240;
            project.MeasurementLocations.Add(new MeasurementLocationStruct(Guid.NewGuid().ToString(), "T", 1, project.ModalTemplate.AcquisitionType,
                new System.Drawing.RectangleF(400, 190, 160, 160), ImageSourceType.LiveVideo, new System.Drawing.Size(960, 540),
                FrameOrientation.Identity, 2.0, DistanceUnit.Metric));
            project.Save(null);
            HierarchyEntry(project);
            Ui.SetField(main, "_currentProject", project);
            Ui.Call(main, "UpdateContentPane", enPrimaryActionType.Configure, true);
            return (main, project);
        }

        private static int Count(Content_Acquire pane) => Ui.Field<int>(pane, "_acqAvgSampleCount");

        private static string State(Content_Acquire pane) => Ui.Field<object>(pane, "_runState").ToString();

        [Fact]
        public void CollectSample_TheShakerPlaysTheChirpThroughTheDaqOutput_ToItsEnd_AndTheSampleHoldsIt()
        {
            Ui.Run(() =>
            {
                var (main, project) = ConfigurePane();
                Assert.Equal(DaqHW.NI923X_3X, DaqHardware.Instance.DaqHwType);
                Ui.Call(main, "buttonAcquire_Click", null, EventArgs.Empty);
                var pane = Assert.IsType<Content_Acquire>(main.CurrentContentPane);
                foreach (ListView list in All(pane).OfType<ListView>())
                    Assert.NotEqual(IntPtr.Zero, list.Handle);

                Ui.Call(pane, "buttonCollectNextSample_Click", null, EventArgs.Empty);
                Assert.True(Ui.PumpUntil(() => Count(pane) == 1 && State(pane) == "Ready", 90),
                    "state " + State(pane) + ", samples " + Count(pane) + "; " + string.Join(" | ", Ui.Messages));
                Assert.Empty(Ui.Messages);

                // The force record: the load cell under the chirp the output played (its 0.8 V
                // peak over the cell's mV/N), which ends inside the record: 16000 samples at the
                // output's 51200 a second, then the output is still.
                ModalRecord record = project.ModalTemplate.ModalDataContainer.Single();
                Assert.True(File.Exists(Path.Combine(project.RecordingDirectory, record.RecordingFileName)));
                double[] force = record.DaqStream.Data[project.DataAcquisition.StimulusChannelNumber];
                double peak = 0.8 / (project.DaqDevice.Channels[0].Sensitivity / 1000.0);
                Assert.InRange(force.Max(), 0.95 * peak, 1.01 * peak);
                int last = Array.FindLastIndex(force, f => Math.Abs(f) > 0.01 * peak);
                int first = Array.FindIndex(force, f => Math.Abs(f) > 0.01 * peak);
                double rate = project.DataAcquisition.AnalysisSampleRate;
                Assert.InRange((last - first) / rate, 0.95 * 16000 / 51200.0, 16000 / 51200.0);
                Assert.True(last < force.Length - 1);
                Assert.True(record.DaqStream.Sync.Max() > 1);

                // Measured and plotted: the location's motion, and the FRF and coherence plots.
                Assert.NotNull(project.MeasurementLocations.Single(l => l.Name == "T").OpticalTriaxes.Single().X);
                foreach (string plots in new[] { "_plotFrf", "_plotCoh" })
                    Assert.NotEmpty(Field<System.Collections.IList>(Field<QUAVIREX.Shared.Controls.CustomPlot>(Ui.Field<Analysis_Base>(pane, plots).GetPlotList().Single(), "_plot"), "dataSetList"));
                main.Dispose();
            }, seconds: 180);
        }

        [Fact]
        public void NoDaqDevice_ConfigureFindsNone_CollectTakesNoSample_InitDialogOffersRetry()
        {
            Environment.SetEnvironmentVariable("QUAVIREX_DAQ_NODEVICE", "1");
            Ui.Run(() =>
            {
                // Configure's search finds neither DAQ and settles on none, not a shaker failure;
                // the Fmax choices stay those of the NI chassis (120 Hz among them).
                var (main, project) = ConfigurePane();
                Assert.Equal(DaqHW.NONE, DaqHardware.Instance.DaqHwType);
                Assert.False(DaqHardware.Instance.ShakerFailure);
                Assert.Contains("120", Ui.Ctl<ComboBox>((Control)main.CurrentContentPane, "comboFmax").Items.Cast<object>().Select(i => i.ToString()));

                // Collect Sample: the shaker's signal goes to the sound card (no DAQ output), and
                // the DAQ thread, finding no device, ends without a sample or a message; the pane
                // stays as it was, Collect Sample offered again.
                Ui.Call(main, "buttonAcquire_Click", null, EventArgs.Empty);
                var pane = Assert.IsType<Content_Acquire>(main.CurrentContentPane);
                Ui.Call(pane, "buttonCollectNextSample_Click", null, EventArgs.Empty);
                Assert.True(Ui.PumpUntil(() => Ui.Field<System.Threading.Thread>(pane, "_daqAcqThread")?.IsAlive == false
                    && !Ui.Field<System.Threading.Thread>(pane, "_startDaqAcqThread").IsAlive, 30));
                Assert.Equal("Disabled", State(pane));
                Assert.True(Ui.Ctl<Button>(pane, "buttonCollectNextSample").Enabled);
                Assert.Equal(0, Count(pane));
                Assert.Empty(project.ModalTemplate.ModalDataContainer);
                Assert.Empty(Ui.Messages);

                // The DAQ dialog as the panes make it: Initialize searches again, finds none, and
                // leaves Initialize and Cancel to the user.
                var dlg = new DaqInitDlg(project, null);
                dlg.Show(main);
                Assert.Equal("No hardware detected.", Ui.Ctl<Label>(dlg, "labelStatus").Text);
                Ui.Click(dlg, "buttonOK");
                Assert.True(Ui.PumpUntil(() => !Ui.Field<Timer>(dlg, "_timer").Enabled, 15));
                Assert.True(Ui.Ctl<Button>(dlg, "buttonOK").Enabled);
                Assert.Equal("No acquisition hardware detected. Please plug in acquisition hardware and press initialize.", Ui.Ctl<Label>(dlg, "labelMsg").Text);
                Assert.Equal("No hardware detected.", Ui.Ctl<Label>(dlg, "labelStatus").Text);
                Assert.True(Ui.Ctl<Button>(dlg, "buttonCancel").Enabled);
                Assert.Equal(DialogResult.None, dlg.DialogResult);
                dlg.Dispose();
                main.Dispose();
            }, seconds: 120);
        }
    }
}
