using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using IxveTo.Sdk;
using QUAVIREX.CameraControls;
using Xunit;

namespace MelvaLia.Tests
{
    /// <summary>
    /// 001's firmware dialogs open (under Xvfb) and show the status they are given.
    /// </summary>
    public class FirmwareDialogTests
    {
        private static IEnumerable<string> Texts(Control control)
        {
            return new[] { control.Text }.Concat(control.Controls.Cast<Control>().SelectMany(Texts));
        }

        [Fact]
        public void StatusAndUpdateRequiredDialogsShowTheStatus()
        {
            var status = new IrisHSFirmwareStatus(true, true, true, true, false, "5.2.0", "2025-01-10", "5.3.0", "2025-06-01");

            using (var dlg = new IrisHSFirmwareUpdateStatusDlg(null, null))
            {
                dlg.Initialize(status);
                dlg.Show();
                Application.DoEvents();
                var texts = Texts(dlg).ToList();
                Assert.Contains("Firmware Update Required", texts);
                Assert.Contains("5.2.0", texts);
                Assert.Contains("5.3.0", texts);
                dlg.Close();
            }

            using (var dlg = new IrisHSFirmwareUpdateRequiredDlg("Modal Analysis", status))
            {
                dlg.Show();
                Application.DoEvents();
                Assert.Contains(Texts(dlg), t => t.Contains("(5.2.0)") && t.Contains("Modal Analysis"));
                dlg.Close();
            }
        }

        [Fact]
        public void ProgressDialogShowsProgressAndRestart()
        {
            using (var dlg = new IrisHSFirmwareUpdateProgressDlg(null, null))
            {
                dlg.Show();
                Application.DoEvents();
                var download = (ProgressBar)dlg.Controls.Find("progressBarDownload", true).Single();
                var install = (ProgressBar)dlg.Controls.Find("progressBarInstalling", true).Single();

                // As 018 reports them: 1 of 3 downloaded rounds up to 34 %, then the finished
                // install, which means the camera restarts.
                dlg.DownloadProgress = 34;
                Assert.Equal(34, download.Value);
                dlg.InstallProgress = 100;
                dlg.CameraRestarting();
                Application.DoEvents();
                Assert.Equal(100, download.Value);
                Assert.Equal(100, install.Value);
                var spinner = Assert.Single(dlg.OwnedForms);
                Assert.Contains("Waiting for Camera Restart", Texts(spinner));

                dlg.Close();
                Assert.True(spinner.IsDisposed);
            }
        }
    }
}
