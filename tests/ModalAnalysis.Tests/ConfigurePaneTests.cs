using System;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ModalAnalysis.CameraSupport;
using ModalAnalysis.ContentPanes;
using ModalAnalysis.DaqSupport;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using Viewer.Tests;
using Xunit;
using static ModalAnalysis.Tests.RingingBench;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// The Configure pane as the main window shows it after the licence check, for a new project,
    /// on the simulated bench: Point Grey USB cameras (FLYCAP_SIM_USB_CAMERAS, read again at each
    /// rescan of the bus) and the DAQ (the NI cDAQ, which the code tries before the DT9837A).
    /// </summary>
    public class ConfigurePaneTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "configure_" + Guid.NewGuid().ToString("N"));

        public ConfigurePaneTests()
        {
            Directory.CreateDirectory(_dir);
            Directory.CreateDirectory(Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX"));
        }

        public void Dispose()
        {
            // The program's camera feeds and DAQ end with it (the next window makes its own); the
            // window's feeds registered the Fastec library, whose thread would keep the process up.
            Ui.Invoke(() =>
            {
                FeedManager.Release();
                DaqHardware.Instance.Dispose();
                FastecImaging.Fastec.FI_shutdown();
            });
            Camera(false);
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>Plugs one simulated camera into the bus, or unplugs it.</summary>
        private static void Camera(bool plugged)
        {
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", plugged ? "1" : null);
            new FlyCapture2Managed.ManagedBusManager().RescanBus();
        }

        /// <summary>
        /// The main window behind the licence check (made and loaded, not shown; the singletons'
        /// listeners of earlier windows cleared), with a new project of the input mode opened in
        /// its Configure pane, with the camera plugged in or not.
        /// </summary>
        private Content_Configure Open(InputMode mode, bool camera, out MainModalForm main, out ModalProjectStruct project)
        {
            Camera(camera);
            main = MainModalFormTests.NewWindow(null);
            IntPtr handle = main.Handle;
            Ui.Call(main, "MainModalForm_Load", main, EventArgs.Empty);
            MainModalForm.GetAppSettingsModal().ModalProjectDirectory = _dir;
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(mode, QUAVIREX.Common.enUnitSystem.Metric, 60);
            string file = Path.Combine(_dir, "Beam.mdl");
            new ModalProjectStruct(file, template, new AppSettingsModal(), null).Save(null);
            Ui.Call(main, "OpenProjectByName", file);
            project = Ui.Field<ModalProjectStruct>(main, "_currentProject");
            // The window is not shown (its Shown handler makes the licence check): the pane's
            // handle, which takes the camera's frames, is made here as showing it would.
            IntPtr paneHandle = ((Control)main.CurrentContentPane).Handle;
            return Assert.IsType<Content_Configure>(main.CurrentContentPane);
        }

        /// <summary>The project as saved on leaving the pane, read back from its file.</summary>
        private static ModalTemplate Saved(Content_Configure pane, MainModalForm main, ModalProjectStruct project)
        {
            Assert.True(pane.ChangingContext());
            main.Dispose();
            return new ModalProjectStruct(project.FileName, new AppSettingsModal(), null, false).ModalTemplate;
        }

        /// <summary>Types into a text box of the pane and presses Enter, as a user does.</summary>
        private static void Type(Control pane, string box, string text, string handler)
        {
            TextBox tb = Ui.Ctl<TextBox>(pane, box);
            tb.Text = text;
            Ui.Call(pane, handler, tb, new KeyPressEventArgs('1'));
            Ui.Call(pane, handler, tb, new KeyPressEventArgs((char)Keys.Return));
        }

        private static bool Shown(Control c) => Ui.Field<bool>(c, "is_visible");

        [Fact]
        public void Camera_FoundAndConnected_LiveViewShowsTheTarget()
        {
            Ui.Run(() =>
            {
                Content_Configure pane = Open(InputMode.Impact, true, out MainModalForm main, out ModalProjectStruct project);
                Assert.IsType<PointGreyModalFeed>(FeedManager.Instance.Feed);
                Assert.Equal(1u, FeedManager.Instance.Feed.CamerasFound);
                Assert.Equal(CameraType.PointGrey, project.CameraType);
                var image = Field<ImageControl>(pane, "_imageControl");
                Assert.True(Ui.PumpUntil(() => image.IsRawImageValid, 30), "live view");
                Assert.True(Shown(image));
                Assert.False(Shown(Ui.Ctl<Label>(pane, "labelFullImage")));
                // The bench's target, a bright square in the middle of the sensor, on a dark field.
                var frame = image.GetCurrentFrameImage();
                Assert.InRange(frame.Data[frame.Height / 2, frame.Width / 2, 0], 200, 240);
                Assert.InRange(frame.Data[10, 10, 0], 10, 40);
                Saved(pane, main, project);
            });
        }

        [Fact]
        public void NoCamera_TheSearchGivesUp_NoCameraConnected()
        {
            Ui.Run(() =>
            {
                Content_Configure pane = Open(InputMode.Impact, false, out MainModalForm main, out ModalProjectStruct project);
                Assert.True(FeedManager.Instance.Feed == null || FeedManager.Instance.Feed.CamerasFound == 0);
                Label label = Ui.Ctl<Label>(pane, "labelFullImage");
                Assert.Equal("No Camera Connected", label.Text);
                Assert.True(Shown(label));
                Assert.False(Shown(Field<ImageControl>(pane, "_imageControl")));
                Saved(pane, main, project);
            });
        }

        [Fact]
        public void CameraSettings_ReachTheCamera_AndTheTemplateSavedOnLeavingThePane()
        {
            Ui.Run(() =>
            {
                Content_Configure pane = Open(InputMode.Impact, true, out MainModalForm main, out ModalProjectStruct project);
                var feed = FeedManager.Instance.Feed;

                // Fmax: the rates the DAQ offers; 100 Hz asks the camera for 200 frames a second.
                ComboBox fmax = Ui.Ctl<ComboBox>(pane, "comboFmax");
                fmax.SelectedItem = fmax.Items.Cast<Content_Configure.FmaxComboItem>().Single(i => i.Value == 100);
                Assert.True(Ui.PumpUntil(() => Math.Abs(feed.GetCurrentCameraProperties(0).FramerateSet - project.ActualFramerate) < 1, 20), "frame rate");
                Assert.Equal("200", Ui.Ctl<Label>(pane, "labelFramerateValue").Text);
                // The largest frame that reaches 200 frames a second (1280 x 720 goes up to 206).
                string narrow = Ui.Ctl<Label>(pane, "labelFrameSizeValue").Text;
                Assert.Equal("1280x720", narrow);
                // The wide format: another frame size for the same rate, the sensor's full width
                // kept (1920 x 540, up to 224; 1920 x 720 reaches only 180), asked of the camera.
                CheckBox wide = Ui.Ctl<CheckBox>(pane, "checkBoxWideFormat");
                Assert.True(Shown(wide));
                wide.Checked = true;
                Assert.True(project.WideImageFormat);
                Assert.Equal("1920x540", Ui.Ctl<Label>(pane, "labelFrameSizeValue").Text);
                Assert.Equal(new Rectangle(0, 330, 1920, 540), feed.GetCurrentCameraProperties(0).ImageRectangle);

                // Brightness and gain go to the camera.
                CameraProperties filled = feed.GetCurrentCameraProperties(0);
                Type(pane, "textBoxBrightness", "70", "textBoxBrightness_KeyPress");
                Type(pane, "textBoxGain", "12", "textBoxGain_KeyPress");
                CameraProperties camera = feed.GetCurrentCameraProperties(0);
                // The camera's shutter (the pane maps its range onto 0-100 %).
                Assert.Equal(70f, (float)Ui.Call(pane, "EfsShutterToPercent", camera.Shutter), 0);
                Assert.Equal(12f, camera.Gain, 0);
                // Properties asked for into an object of the caller's are the camera's too.
                Assert.True(feed.GetCurrentCameraProperties(filled));
                Assert.Equal((camera.Shutter, camera.Gain), (filled.Shutter, filled.Gain));
                // A gain past the camera's range is refused with the camera's limits.
                Type(pane, "textBoxGain", "99", "textBoxGain_KeyPress");

                // Distance, lens, rotation, analog gain and the window types.
                Type(pane, "textBoxDistance", "4.5", "textBoxDistance_KeyPress");
                Ui.Ctl<ComboBox>(pane, "comboDistanceUnits").SelectedIndex = 0;
                ComboBox lens = Ui.Ctl<ComboBox>(pane, "comboFocalLength");
                lens.SelectedItem = lens.Items.OfType<LensInfo>().Single(l => l.FocalLength == 25f);
                Ui.Ctl<ComboBox>(pane, "comboBoxRotation").SelectedIndex = 1;
                Ui.Ctl<ComboBox>(pane, "comboAlgGain").SelectedIndex = 1;
                Ui.Ctl<ComboBox>(pane, "comboInputWindowType").SelectedItem = InputWindowType.USER_DEFINED;
                Ui.Ctl<ComboBox>(pane, "comboResponseWindowType").SelectedItem = OutputWindowType.EXPONENTIAL;
                Type(pane, "textBoxAverages", "7", "textBoxAverages_KeyPress");

                ModalTemplate saved = Saved(pane, main, project);
                Assert.Equal(new[] { QUAVIREX.Shared.Controls.Properties.Resources.ID_GainError + "0.0 and 24.0." }, Ui.Messages);
                Assert.Equal(100, saved.AcquisitionProperties.Fmax_Value);
                Assert.True(saved.AcquisitionProperties.WideImageFormat);
                Assert.Equal(70, saved.AcquisitionProperties.BrightnessPercent, 0);
                Assert.Equal(12, saved.AcquisitionProperties.GainPercent, 0);
                Assert.Equal(AnalogGain.GainOne, saved.AcquisitionProperties.AnalogGain);
                // 90 degrees clockwise, as the Acquire pane takes it for the recordings.
                Assert.Equal(FrameOrientation.RotateClockwise, saved.AcquisitionProperties.FrameOrientation);
                Assert.Equal(QUAVIREX.Common.enFrameOrientation.Rotate_90, ModalHelpers.ToCommonFrameOrientation(saved.AcquisitionProperties.FrameOrientation));
                Assert.Equal(4.5, saved.DefaultDistance, 3);
                Assert.Equal(DistanceUnit.English, saved.DistanceUnit);
                Assert.Equal(25, saved.FocalLength);
                Assert.Equal(InputWindowType.USER_DEFINED, saved.WindowProperties.InputWindowType);
                Assert.Equal(OutputWindowType.EXPONENTIAL, saved.WindowProperties.OutputWindowType);
                Assert.Equal(7, saved.DataAcquisitionConfiguration.NumberOfAverages);
            });
        }

        [Fact]
        public void InputSensors_ReferenceAccelerometer_HammerAndShakerSettings_ReachTheTemplate()
        {
            Ui.Run(() =>
            {
                // Impact: the reference accelerometer, added as a location on the DAQ's channel 1.
                Content_Configure pane = Open(InputMode.Impact, true, out MainModalForm main, out ModalProjectStruct project);
                Ui.Ctl<TextBox>(pane, "textAccelerometerID").Text = "Ref";
                Ui.Ctl<CheckBox>(pane, "checkBoxEnableRefAccel").Checked = true;
                Assert.Equal(ItemType.MOTION_REFERENCE, project.MeasurementLocations[project.ReferenceMeasLocIndex].ItemType);
                Assert.Equal(ChannelType.REFERENCE, project.DaqDevice.Channels[1].ChannelType);
                Ui.When<AccelConfigDlg>(f => true, f =>
                {
                    Ui.Ctl<FloatTextBox>(f, "textBoxSensitivity").Value = 98.5f;
                    Ui.Click(f, "buttonOK");
                });
                Ui.Call(pane, "buttonAccelerometerInfo_Click", null, EventArgs.Empty);
                // The hammer: a sensitivity of 0 is refused and the dialog stays; then 2.25 mV/N,
                // triggering at 30 N.
                Func<int> steps = AnswerInTurn<HammerConfigDlg>(2, (f, step) =>
                {
                    Ui.Ctl<FloatTextBox>(f, "textBoxSensitivity").Value = step == 0 ? 0f : 2.25f;
                    Ui.Ctl<FloatTextBox>(f, "textBoxTriggerLevel").Value = 30f;
                });
                Ui.Call(pane, "buttonInputSensorInfo_Click", null, EventArgs.Empty);
                Assert.Equal(2, steps());
                Assert.Equal(new[] { "Invalid sensitivity specified." }, Ui.Messages);
                // Cancel dismisses it even with a sensitivity of 0, and keeps what was set.
                Ui.When<HammerConfigDlg>(f => true, f =>
                {
                    Ui.Ctl<FloatTextBox>(f, "textBoxSensitivity").Value = 0f;
                    Ui.Click(f, "buttonCancel");
                });
                Ui.Call(pane, "buttonInputSensorInfo_Click", null, EventArgs.Empty);
                Assert.Single(Ui.Messages);
                ModalTemplate saved = Saved(pane, main, project);
                Assert.Equal("Ref", saved.MeasurementLocations.Single(l => l.ItemType == ItemType.MOTION_REFERENCE).Name);
                Assert.Equal(98.5, saved.DaqDevice.Channels[1].Sensitivity, 3);
                Assert.Equal(2.25, saved.DaqDevice.Channels[0].Sensitivity, 3);
                Assert.Equal(30, saved.DataAcquisitionConfiguration.TriggerLevel, 3);

                // Shaker: a signal file of one's own is refused while none is given; the built-in
                // noise signal is taken, and its length becomes the sample duration.
                pane = Open(InputMode.Shaker, true, out main, out project);
                Assert.Equal(new[] { "Primary Sound Driver", "Speakers (Simulated Shaker Amplifier)" }, pane.AudioPlaybackDevices);
                Ui.Messages.Clear();
                steps = AnswerInTurn<ShakerConfigDlg>(2, (f, step) =>
                {
                    Ui.Ctl<CheckBox>(f, "checkBoxUserDefined").Checked = step == 0;
                    if (step == 1)
                        Ui.Ctl<ComboBox>(f, "comboBoxExcitationFile").SelectedIndex = 3;
                });
                Ui.Call(pane, "buttonInputSensorInfo_Click", null, EventArgs.Empty);
                Assert.Equal(2, steps());
                Assert.Equal(new[] { "Please identify an exitation file." }, Ui.Messages);
                saved = Saved(pane, main, project);
                Assert.False(saved.ShakerProperties.UserDefinedFile);
                Assert.Equal(enExcitationResource.NOISE, saved.ShakerProperties.ExcitationResource);
                Assert.Equal(2.0, saved.DataAcquisitionConfiguration.SampleDuration, 3);
            });
        }

        [Fact]
        public void ShakerDialog_OpenedAndCancelled_KeepsTheProjectsExcitationSignal()
        {
            Ui.Run(() =>
            {
                // The project's built-in signal is the noise, not the chirp listed first.
                Content_Configure pane = Open(InputMode.Shaker, true, out MainModalForm main, out ModalProjectStruct project);
                project.ShakerProperties.ExcitationResource = enExcitationResource.NOISE;
                object shown = null;
                Ui.When<ShakerConfigDlg>(f => true, f =>
                {
                    shown = Ui.Ctl<ComboBox>(f, "comboBoxExcitationFile").SelectedItem;
                    Ui.Click(f, "buttonCancel");
                });
                Ui.Call(pane, "buttonInputSensorInfo_Click", null, EventArgs.Empty);
                Assert.Equal("Noise", shown);
                Assert.Equal(enExcitationResource.NOISE, Saved(pane, main, project).ShakerProperties.ExcitationResource);
            });
        }

        [Fact]
        public void MeasurementLocations_DrawnOnTheLiveImage_RenamedAndRemoved_WithTheDaqFound()
        {
            Ui.Run(() =>
            {
                Content_Configure pane = Open(InputMode.Impact, true, out MainModalForm main, out ModalProjectStruct project);
                // The DAQ is looked for when the pane loads the project: the bench's NI cDAQ, tried
                // before the DT9837A.
                Assert.Equal(DaqHW.NI923X_3X, DaqHardware.Instance.DaqHwType);
                var image = Field<ImageControl>(pane, "_imageControl");
                Assert.True(Ui.PumpUntil(() => image.IsRawImageValid, 30), "live view");

                // A drag across the target on the live image makes a location of its square.
                ImageZoomPan view = image.GetImageZoomPan();
                PointF from = view.RawImageToScreen(new PointF(900, 470)).Value, to = view.RawImageToScreen(new PointF(1020, 590)).Value;
                Ui.Call(view, "ImageZoomPan_MouseDown", view, new MouseEventArgs(MouseButtons.Left, 1, (int)from.X, (int)from.Y, 0));
                for (int i = 1; i <= 4; i++)
                    Ui.Call(view, "ImageZoomPan_MouseMove", view, new MouseEventArgs(MouseButtons.Left, 0, (int)(from.X + (to.X - from.X) * i / 4), (int)(from.Y + (to.Y - from.Y) * i / 4), 0));
                Ui.Call(view, "ImageZoomPan_MouseUp", view, new MouseEventArgs(MouseButtons.Left, 1, (int)to.X, (int)to.Y, 0));
                MeasurementLocationStruct loc = project.MeasurementLocations.Single(l => l.ItemType == ItemType.OpticalItem);
                RectSurrogate roi = loc.GetDisplayROI(ImageSourceType.LiveVideo);
                Assert.InRange(roi.X, 895, 905);
                Assert.InRange(roi.Width, 110, 130);
                Assert.Equal(loc, Assert.Single(image.GetROIs()).Tag);

                // Renamed in the editor beside the image: the location and its ROI take the name.
                var editor = Field<MeasLocEditorPanel>(pane, "_measLocEditor");
                int index = project.MeasurementLocations.IndexOf(loc);
                TextBox name = Ui.Ctl<TextBox>(editor, "nm_" + index);
                name.Text = "Tip";
                Ui.Call(editor, "name_KeyPress", name, new KeyPressEventArgs((char)Keys.Return));
                Assert.Equal("Tip", loc.Name);
                Assert.Equal("Tip", Assert.Single(image.GetROIs()).DisplayName);

                // Removed from its icon's menu: the location and its ROI are gone.
                Ui.Call(editor, "PIcon_MouseClick", Ui.Ctl<Panel>(editor, "ic_" + index), new MouseEventArgs(MouseButtons.Right, 1, 2, 2, 0));
                var menu = Field<ContextMenuStrip>(editor, "_ctxMenuMeasLoc");
                menu.Items.Cast<ToolStripItem>().Single(m => m.Text == "Remove").PerformClick();
                menu.Close();
                Assert.DoesNotContain(project.MeasurementLocations, l => l.ItemType == ItemType.OpticalItem);
                Assert.Empty(image.GetROIs());
                Assert.DoesNotContain(Saved(pane, main, project).MeasurementLocations, l => l.ItemType == ItemType.OpticalItem);
            });
        }
    }
}
