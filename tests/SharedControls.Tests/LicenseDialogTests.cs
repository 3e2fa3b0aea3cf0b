using System.Windows.Forms;
using QUAVIREX.Licensing;
using QUAVIREX.Shared.Controls;
using Xunit;

namespace SharedControls.Tests
{
    public class LicenseDialogTests
    {
        [Fact]
        public void ManageMultipleLicenseDlg_ShowsTheRefusedLicenceStatus()
        {
            MotionAmplificationLicenseManager manager = new MotionAmplificationLicenseManager(null);
            Assert.False(manager.LicenseCheck(false, false));
            string maStatus = manager.GenerateLicenseStatusString(out _, out _, out _);
            string mmStatus = manager.GenerateMotionMonitorLicenseStatusString();

            using (ManageMultipleLicenseDlg dlg = new ManageMultipleLicenseDlg())
            {
                dlg.SetLicenseType(manager.GetLicenseType(), maStatus, mmStatus);

                Assert.Equal(MALicenseTypes.MotionAmplificationLicense, dlg.GetLicenseType());
                Label maLabel = (Label)dlg.Controls.Find("labelMALicenseStatus", true)[0];
                Label saLabel = (Label)dlg.Controls.Find("labelSALicenseStatus", true)[0];
                Assert.Contains("Status: Invalid", maLabel.Text);
                Assert.Contains("Motion Monitor: Disabled", saLabel.Text);
            }
        }
    }
}
