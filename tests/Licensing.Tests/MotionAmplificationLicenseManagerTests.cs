using System;
using System.Collections.Generic;
using System.Reflection;
using QUAVIREX.Licensing;
using Xunit;

namespace Licensing.Tests
{
    public class MotionAmplificationLicenseManagerTests
    {
        [Fact]
        public void LicenseCheck_RefusesAndNoFeatureIsEnabled()
        {
            MotionAmplificationLicenseManager manager = new MotionAmplificationLicenseManager(null);

            // Managing the licence opens the dialog, where no activation can succeed.
            Assert.False(manager.LicenseCheck(false, true));
            Assert.Equal(MALicenseTypes.Unlicensed, manager.GetLicenseType());
            Assert.False(manager.ModalAnalysisEnabled());
            Assert.False(manager.IrisMStereoEnabled());

            manager.EvaluateFunctionality(out bool acquisition, out bool amplification, out bool studio, out bool modal);
            Assert.False(acquisition || amplification || studio || modal);
        }

        [Fact]
        public void VerifyMaintenance_RefusesASupportDateBeforeTheCutoff()
        {
            MotionAmplificationLicenseManager manager = new MotionAmplificationLicenseManager(null);
            manager.LicenseCheck(false, false);

            // The server's cached support date for the (empty) licence id ended before the cutoff.
            FieldInfo cache = typeof(MotionAmplificationLicenseManager).GetField("_maintDates", BindingFlags.NonPublic | BindingFlags.Static);
            cache.SetValue(null, new Dictionary<int, DateTime> { { 0, new DateTime(2025, 12, 20) } });
            try
            {
                Assert.Equal(new DateTime(2025, 12, 20), manager.GetMaintenanceExpiration());
                Assert.False(manager.VerifyMaintenance(false));
            }
            finally
            {
                cache.SetValue(null, null);
            }
        }
    }
}
