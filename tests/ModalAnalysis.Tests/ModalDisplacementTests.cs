using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using Viewer.Tests;
using Xunit;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// ModalDisplacement as the main window runs it after locations change: the optical motion of
    /// a location is measured on each of the project's recordings (021 ProcessDisplacement).
    /// </summary>
    public class ModalDisplacementTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "mdisp_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        [Fact]
        public void AddedLocation_GetsTheTargetsMotionFromTheRecording()
        {
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.Impact, enUnitSystem.English, 60);
            var project = new ModalProjectStruct(Path.Combine(_dir, "disp.mdl"), template, new AppSettingsModal(), null);
            project.Save(null);

            // A bright spot swinging 2 px across and 1 px down at 8 Hz, filmed at 128 fps.
            const double fps = 128, hz = 8;
            Recordings.Write(Path.Combine(project.RecordingDirectory, "disp_001.quavirex"), 96, 64, 128, fps, (i, x, y) =>
            {
                double s = Math.Sin(2 * Math.PI * hz * i / fps), dx = x - 48 - 2 * s, dy = y - 32 - s;
                return (byte)(20 + 200 * Math.Exp(-(dx * dx + dy * dy) / 18.0));
            });
            project.ModalTemplate.ModalDataContainer.Add(new ModalRecord(Ui.T0, new DaqStream(), "disp_001.quavirex"));

            var loc = new MeasurementLocationStruct(Guid.NewGuid().ToString(), "Tip", 1, project.ModalTemplate.AcquisitionType,
                new RectangleF(30, 18, 36, 28), ImageSourceType.LiveVideo, new Size(96, 64), FrameOrientation.Identity, 10, DistanceUnit.English);
            project.MeasurementLocations.Add(loc);
            // No window of an earlier test listens (the program has one); their changes are gone.
            foreach (var field in typeof(MeasLocChangeManager).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                    field.SetValue(MeasLocChangeManager.Instance, null);
            MeasLocChangeManager.Instance.ClearChangeList();
            MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(loc, enMeasLocChangeType.Added));

            Ui.Run(() =>
            {
                using (var main = new Form())
                {
                    main.Show();
                    ModalDisplacement.MainWindowForm = main;
                    ModalDisplacement.ProcessChangedMeasurementLocations(project);
                }
            });

            Assert.Equal(0, MeasLocChangeManager.Instance.ChangeCount);
            OpticalTriax triax = loc.OpticalTriaxes.Single();
            // 10 ft from a 50 mm lens on 5 um pixels is 12 mils a pixel; 021 scales by 0.93 and
            // the modal data turns the sign: 2 px is 22.3 mils, 1 px 11.2 mils.
            Assert.InRange(triax.X.Max(), 21.5, 23.2);
            Assert.InRange(triax.Y.Max(), 10.7, 11.7);
            for (int i = 0; i < 128; i++)
            {
                double s = Math.Sin(2 * Math.PI * hz * i / fps);
                Assert.InRange(triax.X[i] - triax.X[0], -22.32 * s - 1.5, -22.32 * s + 1.5);
            }
        }
    }
}
