using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LorraRex;
using QUAVIREX.Shared.Controls;
using RecordingViewer;
using RecordingViewer.ModalRevised;
using Xunit;

namespace Viewer.Tests
{
    /// <summary>
    /// The Modal job (the Modal button) on the simulated Grasshopper3 (FLYCAP_SIM_USB_CAMERAS) and the
    /// simulated DT9837A, whose hammer channel strikes every half second. ModalAnalysisDlg is opened
    /// as RecordingViewer's buttonModal_Click opens it, with %userprofile% in a temporary folder.
    /// </summary>
    public class ModalTests : IDisposable
    {
        private readonly string _home = Path.Combine(Path.GetTempPath(), "modal_" + Guid.NewGuid().ToString("N"));
        private readonly string _oldHome = Environment.GetEnvironmentVariable("userprofile");

        public ModalTests()
        {
            Directory.CreateDirectory(_home);
            Environment.SetEnvironmentVariable("userprofile", _home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("userprofile", _oldHome);
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", null);
            // The viewer ends after the dialog (buttonModal_Click closes it), and its live-view timer with it.
            RefreshTimer()?.Stop();
            new FlyCapture2Managed.ManagedBusManager().RescanBus();     // the camera unplugged
            try { Directory.Delete(_home, true); } catch (IOException) { }
        }

        /// <summary>The dialog's live-view timer, which asks the camera for a frame every 100 ms.</summary>
        private static System.Timers.Timer RefreshTimer() => (System.Timers.Timer)typeof(ModalAnalysisDlg).GetField("_refreshTimer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

        [Fact]
        public void Modal_AcquiresAHit_ComputesTheRoiDisplacement_AndWritesTheRecordingAndTheModalFile()
        {
            Ui.Run(() =>
            {
                Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", "1");
                new FlyCapture2Managed.ManagedBusManager().RescanBus();     // the camera plugged in
                // The worker's completion comes back on the window's thread, as under the program's message loop.
                System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                using (ModalAnalysisDlg dlg = new ModalAnalysisDlg(new QUAVIREX_log("Debug.log", true)))
                {
                    dlg.Show();
                    Assert.Equal(ModalAnalysisDlg.RunState.Disabled, dlg.runState);    // "Draw ROI to Begin"

                    // An ROI drawn on the live view, as the image control reports a finished drawing.
                    ImageControl imageControl = dlg.Controls.Find("panelImageControl", true)[0].Controls.OfType<ImageControl>().Single();
                    Assert.True(Ui.PumpUntil(() => imageControl.IsRawImageValid, 10), "live view");
                    // The ROI holds the bench's target, a bright square in the middle of the sensor.
                    Assert.True(imageControl.AnnotationContainer.AddROI(new Roi(new Point(860, 480), new Size(200, 200)), true));
                    imageControl.GetImageZoomPan().UpdateRoiData();
                    Assert.Equal(ModalAnalysisDlg.RunState.Stopped, dlg.runState);

                    Button start = (Button)dlg.Controls.Find("btnStart", true)[0];
                    Exception fault = null;
                    Application.ThreadException += (s, e) => fault = e.Exception;
                    start.PerformClick();
                    Assert.True(Ui.PumpUntil(() => dlg.Controls.Find("labelCount", true).Length > 0 && dlg.Controls.Find("labelCount", true)[0].Text == "Count: 1", 120), "one hit acquired, run state " + dlg.runState + " " + fault);

                    string session = dlg.Controls.Find("tbSessionName", true)[0].Text;
                    string folder = Path.Combine(_home, "Documents", "QUAVIREX", "ModalRecordings", session);
                    Assert.True(File.Exists(Path.Combine(folder, session + "_001.quavirex")));
                    // The recording's displacement is computed after the count shows; the modal file follows it.
                    string rmf = Path.Combine(folder, session + "_001.rmf");
                    Assert.True(Ui.PumpUntil(() => File.Exists(rmf), 300), "modal file written " + fault);
                    Ui.PumpUntil(() => false, 2);

                    // The modal file holds the four DAQ channels and the ROI's displacement at the DAQ rate.
                    ModalFileAccess mfa = new ModalFileAccess();
                    mfa.OpenModalFile(rmf);
                    double[] stimulus = mfa.ReadDaqData(0);
                    double[] roi = mfa.ReadRoiData(0);
                    mfa.CloseModalFile();
                    Assert.True(stimulus.Max() > 0.9, "the hammer strike is in the stimulus channel");
                    // One ROI value per DAQ sample; the frame before the DAQ's window is saved too, as the reference.
                    Assert.InRange(roi.Length, stimulus.Length, stimulus.Length + 6000 / 120);
                    // The target rings at the bench's frequency after each strike: the ROI's displacement
                    // and the review's FRF peak there.
                    const double ring = 24.0;       // the target's frequency (README, stubs/FlyCapture2)
                    Assert.InRange(PeakFrequency(roi, 6000, 5, 55), ring - 1, ring + 1);
                    // Its first swing, in pixels: 4 px decaying with 0.1 s, a quarter period after the strike 3.6 px.
                    Assert.InRange(roi.Max(r => Math.Abs(r)), 3.0, 4.0);
                    var model = Ui.Field<OxyPlot.PlotModel>(Ui.Field<ModalPlotDlg>(dlg, "_mpd"), "_model");
                    var frf = model.Series.OfType<OxyPlot.Series.LineSeries>().Single(l => l.Title == "X").Points.Where(pt => pt.X >= 5).ToList();
                    Assert.InRange(frf.OrderByDescending(pt => pt.Y).First().X, ring - 1, ring + 1);

                    // The review's Plot choices draw what they name, for the stimulus and back for the
                    // response: Time the record's samples over seconds (the stimulus's hammer strike),
                    // Bode their spectrum in Hz up to half the frame rate.
                    ModalPlotDlg review = Ui.Field<ModalPlotDlg>(dlg, "_mpd");
                    ComboBox signal = Ui.Ctl<ComboBox>(review, "cbSignalType"), plot = Ui.Ctl<ComboBox>(review, "cbPlotType");
                    foreach (string type in new[] { "Stimulus", "Response" })
                    {
                        signal.SelectedItem = type;
                        Assert.Equal(type == "Stimulus" ? new[] { "Time", "Bode" } : new[] { "FRF Compliance", "Time", "Bode", "Coherence" }, plot.Items.Cast<string>());
                        foreach (string name in new[] { "Time", "Bode" })
                        {
                            plot.SelectedItem = name;
                            model = Ui.Field<OxyPlot.PlotModel>(review, "_model");
                            var points = model.Series.OfType<OxyPlot.Series.LineSeries>().Single(l => l.Title == "1").Points;
                            string axis = model.Axes.Single(x => x.Position == OxyPlot.Axes.AxisPosition.Bottom).Title;
                            if (name == "Time")
                            {
                                Assert.Equal("secs", axis);
                                Assert.Equal(type == "Stimulus" ? stimulus.Length : roi.Length, points.Count);
                                Assert.Equal(1.0 / 6000, points[1].X - points[0].X, 9);
                                if (type == "Stimulus")
                                    Assert.Equal(stimulus.Max(), points.Max(pt => pt.Y), 6);
                            }
                            else
                            {
                                Assert.Equal("Hz", axis);
                                Assert.InRange(points.Last().X, 59, 60);      // the last bin below half the camera's 120 fps
                            }
                        }
                    }
                    dlg.Close();
                    // The viewer ends after the dialog, and the camera's grab loop with it.
                    Ui.Field<System.ComponentModel.BackgroundWorker>(Ui.Field<object>(dlg, "gS3Camera"), "m_grabThread").CancelAsync();
                }
            }, seconds: 480);
        }

        [Fact]
        public void ModalReview_InvertedFrf_DrawsTheSameReferenceForEverySource()
        {
            Ui.Run(() =>
            {
                // Two hits of 0.5 s at 6000 Hz (with the 9 % before the trigger): stimulus, reference and the
                // ROI's X and Y, each its own noise.
                var mdc = new ModalDataContainer(6000, 120, 0.5);
                var rnd = new Random(7);
                Func<double[]> noise = () => Enumerable.Range(0, 3300).Select(i => rnd.NextDouble() - 0.5).ToArray();
                for (int hit = 0; hit < 2; hit++)
                {
                    mdc.AddRecord(new ModalRecord(new DaqStream(noise(), new double[3300], noise(), new double[3300]),
                        new System.Collections.Generic.List<OpticalTriax> { new OpticalTriax(noise(), noise(), new double[3300]) }, 0, "hit", 6000));
                }
                ModalPlotDlg review = new ModalPlotDlg((keep, index) => { });
                // The ROI's defaults, as the dialog's image control sets them.
                if (Annotation.Preferences == null)
                    Annotation.Preferences = ObjectPreferences.GetInstance(null, "test", new AppSettingsShared());
                review.UpdateDataSet(mdc, new System.Collections.Generic.List<Roi> { new Roi(new Point(860, 480), new Size(200, 200)) });
                review.UpdatePlotControls(true);
                Ui.Ctl<CheckBox>(review, "cbShowReference").Checked = true;
                Ui.Ctl<CheckBox>(review, "cbInvertOutputInput").Checked = true;

                // The reference's FRF (the stimulus over the reference, inverted) does not depend on the
                // response's source.
                ComboBox source = Ui.Ctl<ComboBox>(review, "cbDataset");
                Func<double[]> reference = () => Ui.Field<OxyPlot.PlotModel>(review, "_model").Series.OfType<OxyPlot.Series.LineSeries>().Single(l => l.Title == "Reference").Points.Select(pt => pt.Y).ToArray();
                source.SelectedItem = "X_Y";
                double[] expected = reference();
                foreach (string name in new[] { "X", "Y" })
                {
                    source.SelectedItem = name;
                    Assert.Equal(expected, reference());
                }
                review.Dispose();
            });
        }

        [Fact]
        public void Modal_NewSession_OnTheCurrentSessionsName_NotOverwritten_KeepsTheSession()
        {
            // New Session keeps the current session's name; the overwrite question is answered
            // No (the message box's answer is not Yes).
            Ui.Run(() =>
            {
                Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", "1");
                new FlyCapture2Managed.ManagedBusManager().RescanBus();
                System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                using (ModalAnalysisDlg dlg = new ModalAnalysisDlg(new QUAVIREX_log("Debug.log", true)))
                {
                    ShowWithRoi(dlg);
                    Label count = Ui.Ctl<Label>(dlg, "labelCount");
                    Ui.Click(dlg, "btnStart");
                    Assert.True(Ui.PumpUntil(() => count.Text == "Count: 1", 120), "first hit");

                    Ui.Click(dlg, "button1");
                    Assert.Contains("There is an existing session with this name. Do you want to overwrite the existing session?", Ui.Messages);
                    Assert.Equal("Count: 1", count.Text);
                    Assert.Equal(ModalAnalysisDlg.RunState.Stopped, dlg.runState);

                    // The next hit is the session's second, next to its first.
                    Ui.Click(dlg, "btnStart");
                    Assert.True(Ui.PumpUntil(() => count.Text == "Count: 2", 120), "second hit");
                    string session = Ui.Ctl<TextBox>(dlg, "tbSessionName").Text;
                    string folder = Path.Combine(_home, "Documents", "QUAVIREX", "ModalRecordings", session);
                    Assert.True(File.Exists(Path.Combine(folder, session + "_001.quavirex")) && File.Exists(Path.Combine(folder, session + "_002.quavirex")));
                    Ui.PumpUntil(() => false, 2);
                    dlg.Close();
                    Ui.Field<System.ComponentModel.BackgroundWorker>(Ui.Field<object>(dlg, "gS3Camera"), "m_grabThread").CancelAsync();
                }
            }, f => f is ModalSessionNameDlg ? DialogResult.OK : (DialogResult?)null, seconds: 300);
        }

        /// <summary>Shows the dialog and draws an ROI on the bench's target in its live view: Ready to acquire.</summary>
        private static void ShowWithRoi(ModalAnalysisDlg dlg)
        {
            dlg.Show();
            ImageControl imageControl = dlg.Controls.Find("panelImageControl", true)[0].Controls.OfType<ImageControl>().Single();
            Assert.True(Ui.PumpUntil(() => imageControl.IsRawImageValid, 10), "live view");
            Assert.True(imageControl.AnnotationContainer.AddROI(new Roi(new Point(860, 480), new Size(200, 200)), true));
            imageControl.GetImageZoomPan().UpdateRoiData();
        }

        [Fact]
        public void Modal_AcquisitionFailingAfterTheTrigger_SaysSo_AndIsReadyAgain()
        {
            Ui.Run(() =>
            {
                Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", "1");
                new FlyCapture2Managed.ManagedBusManager().RescanBus();
                System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                using (ModalAnalysisDlg dlg = new ModalAnalysisDlg(new QUAVIREX_log("Debug.log", true)))
                {
                    ShowWithRoi(dlg);
                    // The DAQ fails once the hit has been triggered and taken: the worker ends with its error.
                    var worker = Ui.Field<System.ComponentModel.BackgroundWorker>(dlg, "backgroundWorker1");
                    System.ComponentModel.DoWorkEventHandler fail = (s, e) => throw new OpenLayers.Base.OlException("The device was removed.");
                    worker.DoWork += fail;
                    Ui.Click(dlg, "btnStart");
                    Assert.True(Ui.PumpUntil(() => Ui.Messages.Contains("The device was removed."), 120), "error shown, run state " + dlg.runState);
                    worker.DoWork -= fail;

                    // Ready again, with the live view running: the next hit is acquired.
                    Assert.Equal(ModalAnalysisDlg.RunState.Stopped, dlg.runState);
                    Assert.True(Ui.Ctl<Button>(dlg, "btnStart").Enabled);
                    Assert.True(RefreshTimer().Enabled);
                    Ui.Click(dlg, "btnStart");
                    Assert.True(Ui.PumpUntil(() => Ui.Ctl<Label>(dlg, "labelCount").Text == "Count: 1", 120), "hit after the error");
                    Ui.PumpUntil(() => false, 2);
                    dlg.Close();
                    Ui.Field<System.ComponentModel.BackgroundWorker>(Ui.Field<object>(dlg, "gS3Camera"), "m_grabThread").CancelAsync();
                }
            }, seconds: 300);
        }

        [Fact]
        public void Modal_NewSession_ShowsTheNewSessionsName()
        {
            Ui.Run(() =>
            {
                Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", "1");
                new FlyCapture2Managed.ManagedBusManager().RescanBus();
                using (ModalAnalysisDlg dlg = new ModalAnalysisDlg(new QUAVIREX_log("Debug.log", true)))
                {
                    dlg.Show();
                    Ui.Click(dlg, "button1");
                    Assert.Equal("Bench", Ui.Ctl<TextBox>(dlg, "tbSessionName").Text);
                    dlg.Close();
                    Assert.False(RefreshTimer().Enabled, "the closed dialog's live view still asks its camera for frames");
                    Ui.Field<System.ComponentModel.BackgroundWorker>(Ui.Field<object>(dlg, "gS3Camera"), "m_grabThread").CancelAsync();
                }
            }, f =>
            {
                if (!(f is ModalSessionNameDlg)) return null;
                f.Controls.OfType<TextBox>().Single().Text = "Bench";
                return DialogResult.OK;
            });
        }

        /// <summary>The frequency (Hz, between lo and hi) of the largest DFT magnitude of data sampled at rate.</summary>
        private static double PeakFrequency(double[] data, double rate, double lo, double hi)
        {
            double mean = data.Average(), best = 0, at = 0;
            for (double f = lo; f <= hi; f += 0.25)
            {
                double re = 0, im = 0;
                for (int i = 0; i < data.Length; i++)
                {
                    re += (data[i] - mean) * Math.Cos(2 * Math.PI * f * i / rate);
                    im += (data[i] - mean) * Math.Sin(2 * Math.PI * f * i / rate);
                }
                if (re * re + im * im > best) { best = re * re + im * im; at = f; }
            }
            return at;
        }

        [Fact]
        public void Modal_Shaker_ListsTheTwoPlaybackDevices_AndPlaysTheSignalToItsEnd()
        {
            // A 0.5 s, 16 kHz sine as the shaker signal, as if chosen with "Select Signal".
            string wav = Path.Combine(_home, "signal.wav");
            using (var writer = new NAudio.Wave.WaveFileWriter(wav, new NAudio.Wave.WaveFormat(16000, 16, 1)))
            {
                for (int i = 0; i < 8000; i++)
                {
                    writer.WriteSample((float)Math.Sin(i * 0.1));
                }
            }
            Ui.Run(() =>
            {
                Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", "1");
                new FlyCapture2Managed.ManagedBusManager().RescanBus();     // the camera plugged in
                // PlaybackStopped comes back on the window's thread, as under the program's message loop.
                System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                using (ModalAnalysisDlg dlg = new ModalAnalysisDlg(new QUAVIREX_log("Debug.log", true)))
                {
                    dlg.Show();
                    Ui.Ctl<ComboBox>(dlg, "cbExcitationMode").SelectedItem = "Shaker";
                    ComboBox devices = Ui.Ctl<ComboBox>(dlg, "cbPlaybackDev");
                    Assert.Equal(new[] { "Primary Sound Driver", "Speakers (Simulated Shaker Amplifier)" }, devices.Items.Cast<string>());
                    Assert.Equal(1, devices.SelectedIndex);

                    Ui.SetField(dlg, "_filePath", wav);
                    Button play = Ui.Ctl<Button>(dlg, "btnPlay");
                    play.Enabled = true;
                    play.PerformClick();
                    Assert.Equal("Stop", play.Text);
                    // PlaybackStopped sets the button back once the half second has been played.
                    Assert.True(Ui.PumpUntil(() => play.Text == "Play", 10), "playback stopped");
                    Assert.Null(Ui.Field<object>(dlg, "audioFile"));
                    // Played on the chosen amplifier, waveOut's device 0 (the primary driver is the default, -1).
                    Assert.Equal(0, Ui.Field<NAudio.Wave.WaveOutEvent>(dlg, "outputDevice").DeviceNumber);

                    // The next acquisition (after the first, waiting the pretrigger share) starts while the
                    // signal still plays: the UI thread waits for its end, then plays it again from its start.
                    Ui.SetField(dlg, "_acquisitionCount", 1);
                    var output = Ui.Field<NAudio.Wave.WaveOutEvent>(dlg, "outputDevice");
                    var statesAtPlay = new System.Collections.Generic.List<NAudio.Wave.PlaybackState>();
                    play.TextChanged += (s, e) => { if (play.Text == "Play") statesAtPlay.Add(output.PlaybackState); };
                    Ui.Call(dlg, "StartPlayback");
                    Ui.Call(dlg, "StartPlayback");
                    System.Threading.Thread.Sleep(200);
                    Assert.Equal(NAudio.Wave.PlaybackState.Playing, output.PlaybackState);
                    // The button goes back to Play, and the file is let go, only once the playback has ended.
                    Assert.True(Ui.PumpUntil(() => play.Text == "Play" && Ui.Field<object>(dlg, "audioFile") == null, 10), "second playback stopped");
                    Assert.Equal(NAudio.Wave.PlaybackState.Stopped, Assert.Single(statesAtPlay));
                    Ui.Field<NAudio.Wave.WaveOutEvent>(dlg, "outputDevice").Dispose();
                    dlg.Close();
                    Ui.Field<System.ComponentModel.BackgroundWorker>(Ui.Field<object>(dlg, "gS3Camera"), "m_grabThread").CancelAsync();
                }
            });
        }

        [Fact]
        public void Modal_WithoutACamera_SaysSoAndClosesItself()
        {
            // No simulated camera on the bus: GS3Camera.Init reports it (the message box is answered
            // by Ui.Run) and the dialog closes on Load.
            Ui.Run(() =>
            {
                using (ModalAnalysisDlg dlg = new ModalAnalysisDlg(new QUAVIREX_log("Debug.log", true)))
                {
                    dlg.Show();
                    Assert.True(Ui.PumpUntil(() => Ui.Messages.Count > 0 && !dlg.Visible, 20));
                }
            });
        }
    }
}
