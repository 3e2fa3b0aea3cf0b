using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
    /// The Acquire pane on the simulated bench: one Point Grey USB camera (FLYCAP_SIM_USB_CAMERAS=1)
    /// and the DT9837A, whose hammer strikes every half second from 1 s and sets the camera's
    /// target ringing sideways at 24 Hz. The main window is made behind the licence check and
    /// loaded; the project goes through Configure (which finds the DAQ and the camera) to Acquire,
    /// as the action panel's buttons take it.
    /// </summary>
    public class AcquirePaneTests : IDisposable
    {
        private const double Ring = 24.0;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "acquire_" + Guid.NewGuid().ToString("N"));

        public AcquirePaneTests()
        {
            Directory.CreateDirectory(_dir);
            Directory.CreateDirectory(Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX"));
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", "1");
            new FlyCapture2Managed.ManagedBusManager().RescanBus();     // the camera plugged in
        }

        public void Dispose()
        {
            // The program's camera feeds end with it (the next window makes its own), and the DAQ.
            Ui.Invoke(() =>
            {
                FeedManager.Release();
                DaqHardware.Instance.Dispose();
                FastecImaging.Fastec.FI_shutdown();
            });
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", null);
            new FlyCapture2Managed.ManagedBusManager().RescanBus();     // the camera unplugged
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// The main window behind the licence check with an impact project at Fmax 90 Hz (180
        /// frames a second, a rate of the DT9837A's alone) and a location on the target, opened in
        /// Configure and taken to Acquire.
        /// </summary>
        private (MainModalForm main, Content_Acquire pane, ModalProjectStruct project) AcquirePane(Action<ModalProjectStruct> setup = null)
        {
            // The window's program starts with no camera feed of its own.
            FeedManager.Release();
            foreach (object single in new object[] { FeedManager.Instance, AppControl.Instance, CommEvents.Instance, MeasLocChangeManager.Instance })
                foreach (FieldInfo field in single.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && field.Name != "HierarchyChangedEvent")
                        field.SetValue(single, null);
            var main = new MainModalForm(null);
            IntPtr handle = main.Handle;
            Ui.Call(main, "MainModalForm_Load", main, EventArgs.Empty);
            AppSettingsModal settings = MainModalForm.GetAppSettingsModal();
            settings.ModalProjectDirectory = _dir;

            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.Impact, enUnitSystem.Metric, 60);
            var project = new ModalProjectStruct(Path.Combine(_dir, "bench.mdl"), template, settings, null);
            project.RequestedFramerate = 180;
            // The location on the target square (120 px in the middle of the 1920 x 1200 sensor;
            // the 1280 x 720 frame at 180 fps starts at 320, 240), all of it inside.
            project.MeasurementLocations.Add(new MeasurementLocationStruct(Guid.NewGuid().ToString(), "T", 1, project.ModalTemplate.AcquisitionType,
                new System.Drawing.RectangleF(560, 280, 160, 160), ImageSourceType.LiveVideo, new System.Drawing.Size(1280, 720),
                FrameOrientation.Identity, 2.0, DistanceUnit.Metric));
            setup?.Invoke(project);
            project.Save(null);
            HierarchyEntry(project);
            Ui.SetField(main, "_currentProject", project);
            Ui.Call(main, "UpdateContentPane", enPrimaryActionType.Configure, true);
            Ui.Call(main, "buttonAcquire_Click", null, EventArgs.Empty);
            var pane = Assert.IsType<Content_Acquire>(main.CurrentContentPane);
            return (main, pane, project);
        }

        /// <summary>Collect Sample as the user clicks it, then waits until the pane is Ready again.</summary>
        private static void Collect(Content_Acquire pane, int samples)
        {
            Ui.Call(pane, "buttonCollectNextSample_Click", null, EventArgs.Empty);
            Assert.True(Ui.PumpUntil(() => Count(pane) == samples && State(pane) == "Ready", 90),
                "state " + State(pane) + ", samples " + Count(pane) + "; " + string.Join(" | ", Ui.Messages));
        }

        private static int Count(Content_Acquire pane) => Ui.Field<int>(pane, "_acqAvgSampleCount");

        private static string State(Content_Acquire pane) => Ui.Field<object>(pane, "_runState").ToString();

        /// <summary>The peak of an FRF magnitude above its first lines, in Hz.</summary>
        private static double Peak(double[] magnitude, double deltaFreq)
            => deltaFreq * Array.IndexOf(magnitude, magnitude.Skip(2).Max());

        [Fact]
        public void CollectSample_WithTheHammer_WritesTheSample_AndItsFrfPeaksAtTheRingingFrequency()
        {
            Ui.Run(() =>
            {
                // The live view mapped to a threshold set by the user.
                var (main, pane, project) = AcquirePane(p =>
                {
                    p.ModalTemplate.AcquisitionProperties.ThresholdSetBy = (int)LorraRex.ThresholdSetMode.User;
                    p.ModalTemplate.AcquisitionProperties.ThresholdLow = 100;
                    p.ModalTemplate.AcquisitionProperties.ThresholdHigh = 3000;
                });
                // The first click turns the threshold mapping off, and the popup that says so ends
                // it; asked not to show again, it stays away from then on.
                MainModalForm.GetAppSettingsModal().DispThresholdOffMsg = true;
                Ui.Call(pane, "buttonCollectNextSample_Click", null, EventArgs.Empty);
                THoldOffPopup popup = Application.OpenForms.OfType<THoldOffPopup>().Single();
                Ui.Ctl<CheckBox>(popup, "checkBoxDontShow").Checked = true;
                Ui.Click(popup, "buttonOK");
                Assert.False(MainModalForm.GetAppSettingsModal().DispThresholdOffMsg);
                Assert.Equal(0, Count(pane));

                // The window is not shown (its Shown handler makes the licence check): the plots'
                // lists are made here as showing them would.
                foreach (ListView list in All(pane).OfType<ListView>())
                    Assert.NotEqual(IntPtr.Zero, list.Handle);
                Collect(pane, 1);
                Assert.Empty(Ui.Messages);
                // The sample: the camera's recording, and the DAQ's force (the 1 V strike over the
                // hammer's 2.25 mV/N) and frame sync.
                ModalRecord record = project.ModalTemplate.ModalDataContainer.Single();
                Assert.True(File.Exists(Path.Combine(project.RecordingDirectory, record.RecordingFileName)));
                Assert.InRange(record.DaqStream.Data[project.DataAcquisition.StimulusChannelNumber].Max(), 400, 500);
                Assert.True(record.DaqStream.Sync.Max() > 1);
                MeasurementStruct hammer = project.MeasurementLocations.Single(l => l.Name == "Hammer").Measurements.Single();
                Assert.InRange(project.GetWaveform(hammer, 0, false, true).data.Max(), 400, 500);
                Assert.NotNull(project.MeasurementLocations.Single(l => l.Name == "T").OpticalTriaxes.Single().X);

                // The project's FRF of the location's sideways motion over the hammer peaks where
                // the target rings, and so does the live FRF plot, on the first derived measurement
                // that the sample picks in the plot's list.
                DerivedMeasurement dm = project.GetDerivedMeasurements().First();
                Assert.Equal("TX/Hammer", dm.Name);
                var (magnitude, deltaFreq, form, units) = project.GetFRFMagnitude(dm, false, false);
                Assert.InRange(Peak(magnitude, deltaFreq), Ring - deltaFreq, Ring + deltaFreq);
                Ui.Ctl<ComboBox>(pane, "comboPlotType").SelectedIndex = 1;
                ModalPlot_Base frf = Ui.Field<Analysis_FRF>(pane, "_plotFrf").GetPlotList().Single();
                Assert.InRange(PeakAt(Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(frf, "_plot"), dm.Name + "_inst")), Ring - deltaFreq, Ring + deltaFreq);
                // The waveform and coherence plots show it too.
                foreach (string plots in new[] { "_plotWfrm", "_plotCoh" })
                    Assert.NotEmpty(Field<System.Collections.IList>(Field<QUAVIREX.Shared.Controls.CustomPlot>(Ui.Field<Analysis_Base>(pane, plots).GetPlotList().Single(), "_plot"), "dataSetList"));
                main.Dispose();
            }, seconds: 180);
        }

        [Fact]
        public void AutoSample_CollectsThePlannedSamples_DiscardTakesTheLastBack_EndKeepsTheOthers()
        {
            ModalProjectStruct project = null;
            Ui.Run(() =>
            {
                Content_Acquire pane;
                MainModalForm main;
                (main, pane, project) = AcquirePane(p => p.DataAcquisition.NumberOfAverages = 3);
                MainModalForm.GetAppSettingsModal().DispThresholdOffMsg = false;
                Ui.Field<DevExpress.XtraEditors.ToggleSwitch>(pane, "toggleSwitchAutoAcq").IsOn = true;
                Assert.True(project.ModalTemplate.PlotProperties.AutoAcquisition);

                // One click: the samples follow each other until the three planned are in.
                Collect(pane, 3);
                Assert.Equal(3, project.GetAssociatedRecordings().Count(File.Exists));

                // Discard takes the last sample back, its recording and motion with it.
                string last = project.GetAssociatedRecordings().Last();
                Ui.Call(pane, "buttonDiscardSample_Click", null, EventArgs.Empty);
                Assert.Equal(2, Count(pane));
                Assert.False(File.Exists(last));
                Assert.Equal(2, project.ModalTemplate.ModalDataContainer.Count);
                Assert.Equal(2, project.MeasurementLocations.Single(l => l.Name == "T").OpticalTriaxes.Count);

                // End with fewer than planned asks, and "satisfied" completes the acquisition with
                // the two.
                Ui.Call(pane, "buttonEndAcq_Click", null, EventArgs.Empty);
                Assert.Equal("Disabled", State(pane));
                Assert.True(project.AcquisitionComplete);
                main.Dispose();
            }, f => f is EndAcquisitionDlg ? DialogResult.OK : (DialogResult?)null, seconds: 240);

            // The saved project: two samples, complete, their FRF at the ring.
            var saved = new ModalProjectStruct(project.FileName, new AppSettingsModal { AutoGenerateDerivedMeasurements = true }, null, true);
            Assert.True(saved.AcquisitionComplete);
            Assert.Equal(2, saved.DataAcquisition.NumberOfAverages);
            Assert.Equal(2, saved.ModalTemplate.ModalDataContainer.Count);
            saved.CalculateAllDerivedMeasData();
            var (magnitude, deltaFreq, form, units) = saved.GetFRFMagnitude(saved.GetDerivedMeasurements().Single(d => d.Name == "TX/Hammer"), false, false);
            Assert.InRange(Peak(magnitude, deltaFreq), Ring - deltaFreq, Ring + deltaFreq);
        }

        [Fact]
        public void CollectSample_NoStrikeReachesTheTriggerLevel_StaysArmedUntilCancelled_KeepsNothing()
        {
            Ui.Run(() =>
            {
                // 5000 N: the code scales it to 2.5 V on the hammer's channel, past its 1 V strikes.
                var (main, pane, project) = AcquirePane(p => p.DataAcquisition.TriggerLevel = 5000);
                MainModalForm.GetAppSettingsModal().DispThresholdOffMsg = false;
                Ui.Call(pane, "buttonCollectNextSample_Click", null, EventArgs.Empty);
                Assert.True(Ui.PumpUntil(() => State(pane) == "Armed", 30), State(pane));
                // The strikes come every half second from 1 s; none triggers.
                Ui.PumpUntil(() => false, 3);
                Assert.Equal("Armed", State(pane));
                Assert.Equal("Acquisition Status: Awaiting Trigger", Ui.Ctl<Label>(pane, "labelStatus").Text);
                Assert.Equal("Cancel", Ui.Ctl<Button>(pane, "buttonEndAcq").Text);

                Ui.Call(pane, "buttonEndAcq_Click", null, EventArgs.Empty);
                Assert.True(Ui.PumpUntil(() => State(pane) == "Ready" && !Ui.Field<LorraRex.ThreadControlBlock>(pane, "_daqAcqThreadCtl").Active, 30), State(pane));
                Assert.Equal(0, Count(pane));
                Assert.Empty(project.ModalTemplate.ModalDataContainer);
                Assert.Empty(Directory.GetFiles(_dir, "*.quavirex", SearchOption.AllDirectories));
                Assert.Empty(Ui.Messages);
                main.Dispose();
            }, seconds: 120);
        }
    }
}
