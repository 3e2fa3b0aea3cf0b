using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;

namespace QUAVIREX.Licensing
{
    /// <summary>
    /// Takes no arguments; the result reports only whether the license is valid.
    /// </summary>
    public delegate bool MALicenseValidDelegate();

    /// <summary>
    /// Returns a status string and fills parallel lists, so index i of components matches index i
    /// of enabled.
    /// </summary>
    public delegate string GetLicenseStatusDelegate(out List<string> components, out List<bool> enabled, out int licenseId);

    /// <summary>
    /// Licenses supported by QUAVIREX products
    /// </summary>
    public enum MALicenseTypes
    {
        Unlicensed = 0,
        /// <summary>
        /// License supporting Motion Amplification functionality
        /// </summary>
        MotionAmplification = 1,
        /// <summary>
        /// License supporting Standalone Motion Amplification functionality
        /// </summary>
        StandAloneMotionAmplification = 2,
        DeviceServer = 3,
        /// <summary>
        /// License supporting Standalone Motion Monitor functionality
        /// </summary>
        StandAloneMotionMonitor = 4,
        /// <summary>
        /// License that supports Modal Analysis and export to standalone application
        /// </summary>
        ModalAnalysis = 5,
        /// <summary>
        /// License that supports QUAVIREX Import functionality
        /// </summary>
        QUAVIREXImport = 6,
        VisionScale = 7,
        // names that callers use: an alias shares its member's value, the others have their own
        None = Unlicensed,
        Invalid = Unlicensed,
        MotionAmplificationLicense = MotionAmplification,
        StandAloneMotionMonitorLicense = StandAloneMotionMonitor,
        /// <summary>
        /// A trial licence whose trial period is over
        /// </summary>
        TrialComplete = 8
    }

    /// <summary>
    /// Provides Licensing functionality for QUAVIREX products
    /// </summary>
    public partial class MotionAmplificationLicenseManager
    {
        #region Public Functions

        /// <summary>
        /// Wraps a raw window handle so it can be passed where Windows Forms expects an
        /// IWin32Window owner.
        /// </summary>
        private class WindowWrapper : IWin32Window
        {
            private IntPtr _hwnd;
            public WindowWrapper(IntPtr handle)
            {
                _hwnd = handle;
            }

            public IntPtr Handle
            {
                get { return _hwnd; }
            }
        }

        private static DateTime TEST = new DateTime(2025, 12, 21);

        /// <summary>
        /// Generates a string representation of the status of the Motion Amplification license.
        /// </summary>
        public string GenerateMotionMonitorLicenseStatusString()
        {
            // With no license object loaded there is nothing to summarise, so the caller gets an
            // empty string and no partial report.
            if (_license != null)
            {
                StringBuilder sb = new StringBuilder();
                
                string lineOne = "Status: ";
                
                if (_license.TypeOfLicense != MALicenseTypes.Unlicensed)
                {
                    sb.AppendLine("License ID: " + _license.LicenseID.ToString());
                   
                    // Uses the cached result of the last validation, so the status shows
                    // "Activated" only if that validation passed and the license type is not
                    // Unlicensed.
                    if(_lastLicenseValidationResult)
                    {
                        lineOne += "Activated";
                    }
                    else
                    {
                        lineOne += "Invalid";
                    }
                }
                else 
                {
                    // An unlicensed state always reports "Invalid", whatever the last validation
                    // returned.
                    sb.AppendLine("License ID: N/A");
                    lineOne += "Invalid";
                }
                sb.AppendLine(lineOne);

                DateTime supportExpiration = GetMaintenanceExpiration();
                string lineTwo = "Support Expiration: ";
                // DateTime.MinValue marks an unknown support end date and is shown as
                // "(Unavailable)" instead of 01/01/0001.
                if (supportExpiration.CompareTo(DateTime.MinValue) == 0)
                {
                    lineTwo += "(Unavailable)";
                }
                else 
                {
                    // Formatted with the current culture's short date pattern, so the text differs
                    // between locales.
                    lineTwo += supportExpiration.ToShortDateString();
                }
                sb.AppendLine(lineTwo);

                string lineThree = "Motion Monitor: ";
                if (MotionMonitorEnabled())
                {
                    lineThree += ENABLED;
                }
                else
                {
                    lineThree += DISABLED;
                }
                sb.AppendLine(lineThree);

                return sb.ToString();
            }
            return string.Empty;
        }
       
        /// <summary>
        /// Determines which license features to enable based on the current license state
        /// </summary>
        /// <param name="acquisitionEnabled">flag the acquisition officer will look to in order to tailor the QUAVIREX-specific acquisition functionality</param>
        /// <param name="amplificationEnabled">flag the amplification workflow will look to in order to tailor the QUAVIREX workflow functionality</param>
        /// <param name="studioEnabled">flag the analysis implementation will look to in order to tailor the QUAVIREX implementation functionality</param>
        /// <param name="modalEnabled">flag the modal analysis implementation will look to in order to enable modal functionality</param>
        public void EvaluateFunctionality(out bool acquisitionEnabled, out bool amplificationEnabled, out bool studioEnabled, out bool modalEnabled)
        {
            // Out parameters must be assigned on every path, and features default to off unless
            // the license grants them.
            acquisitionEnabled = false;
            amplificationEnabled = false;
            studioEnabled = false;
            modalEnabled = false;
             
            // Acquisition is unlocked only for the MotionAmplification type; every other licensed
            // type gets no acquisition.
            if (GetLicenseType() == MALicenseTypes.MotionAmplification)
            {
                acquisitionEnabled = true;
            }

            // Any licensed type, including standalone and import types, unlocks amplification and
            // analysis.
            if (GetLicenseType() != MALicenseTypes.Unlicensed)
            {
                amplificationEnabled = true;
                studioEnabled = true;
            }

            // Modal analysis is checked on its own and does not depend on the license type tested
            // above.
            if (ModalAnalysisEnabled())
            {
                modalEnabled = true;
            }
        }
        #endregion
    }
}
