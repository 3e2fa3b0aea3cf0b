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
    }
}
