/*
 * Wraps an application license object and a licensing dialog so the host form can check, manage
 * and report its stand-alone motion monitor license. The constructor configures the dialog and
 * wires its events to the license. LicenseCheck re-initializes the license, refreshes the dialog's
 * status entries and, when the license is invalid, of a rejected type, or a manual action session
 * file exists, opens ManageLicense if the caller allows it. ManageLicense repeats the dialog until
 * the user cancels or an accepted license passes the maintenance check. The last validation result
 * lives in a field shared by the check, the dialog event handler and both status string builders.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using com.softwarekey.Client;
using com.softwarekey.Client.Gui;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Utils;
using System.Text;

namespace QUAVIREX.Licensing
{
    public class StandAloneMotionMonitorLicenseManager
    {
        /// <summary>
        /// Outcome of the most recent initialize, validate or post-dialog step; LicenseCheck and
        /// the status strings read this value instead of revalidating.
        /// </summary>
        private bool _lastLicenseValidationResult;
        private StandAloneMotionMonitorLicense _license;
        private LicensingGui _licensingGui;
        private DateTime _lastLicenseValidationTime = DateTime.UtcNow;
        private Form _appForm;
        private const string ID_LicenseErrorTitle = "License Not Activated";
        private const string ID_LicenseError = "License not valid.  Would you like to continue managing the current license?";
        private const string ID_IncorrectLicenseCredentials = "The credentials used for this activation were not for the correct license type.  The software will need to be deactivated and the correct credentials entered.";
        private const string ENABLED = "Enabled";
        private const string DISABLED = "Disabled";
        /// <summary>
        /// Cutoff for VerifyMaintenance: a maintenance date equal to or later than this value
        /// passes.
        /// </summary>
        private static DateTime TEST = new DateTime(2022, 7, 11);

        /// <summary>
        /// The dialog settings come first because InitializeLicensingObjects creates the license
        /// from this dialog and then replaces the null ApplicationLicense with it.
        /// </summary>
        public StandAloneMotionMonitorLicenseManager(Form appForm)
        {
            this._appForm = appForm;
            _licensingGui = new LicensingGui();
            _licensingGui.AllowManualTriggerCode = false;
            _licensingGui.ApplicationLicense = null;
            _licensingGui.LicenseManagementActionsAllowed = LicensingGuiActiveTabs.All;

            InitializeLicensingObjects();
        }

        /// <summary>
        /// Returns the stored validation result unless the manage path is taken; on that path the
        /// result of ManageLicense is returned instead. With manageLicense false, any of the listed
        /// conditions returns false without showing UI. For example, a valid DeviceServer license
        /// with manageLicense true shows the wrong-credentials message and then opens the dialog.
        /// </summary>
        public bool LicenseCheck(bool manageLicense)
        {
            // The license must be initialized before UpdateLicenseStatus, so the status entries
            // are built from the fresh result.
            InitializeApplicationSettings(this, null);

            UpdateLicenseStatus();

            bool prevLicenseResult = _lastLicenseValidationResult;

            // can go to manageLicense from here if we are start up and have no license or do not have a valid license and a enable motion monitor license
            if (!_lastLicenseValidationResult || _license.TypeOfLicense == MALicenseTypes.Invalid ||
                _license.TypeOfLicense == MALicenseTypes.MotionAmplification || _license.TypeOfLicense == MALicenseTypes.StandAloneMotionAmplification ||
                _license.TypeOfLicense == MALicenseTypes.DeviceServer ||
                System.IO.File.Exists(StandAloneMotionMonitorLicenseConfig.ManualActionSessionStateFilePath))
            {
                if (!manageLicense)
                    return false;

                //Check for wrong activation files
                if (_license.TypeOfLicense == MALicenseTypes.MotionAmplification)
                {
                    MessageBox.Show(ID_IncorrectLicenseCredentials, ID_LicenseErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (_license.TypeOfLicense == MALicenseTypes.StandAloneMotionAmplification ||
                         _license.TypeOfLicense == MALicenseTypes.DeviceServer)
                {
                    MessageBox.Show(ID_IncorrectLicenseCredentials, ID_LicenseErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // This overwrites the earlier result, so the outcome of the dialog session alone
                // decides the return value.
                prevLicenseResult = ManageLicense();
            }

            return prevLicenseResult;
        }

        /// <summary>
        /// Registers the handlers once per manager. The dialog calls them when an action finishes
        /// and when a manual action's session state must be loaded or saved.
        /// </summary>
        private void InitializeLicensingObjects()
        {
            _license = StandAloneMotionMonitorLicense.CreateNewLicense(_licensingGui);
            _licensingGui.ApplicationLicense = (License)_license;

            _licensingGui.TriggerCodeSeed = StandAloneMotionMonitorLicenseConfig.TriggerCodeSeed;

            _licensingGui.RegKey2Seed = StandAloneMotionMonitorLicenseConfig.RegKey2Seed;

            _licensingGui.LicenseManagementActionComplete += PostProcessingUpdates;

            _licensingGui.ManualActionLoadRequested += ManualActionLoadRequested;
            _licensingGui.ManualActionSaveRequested += ManualActionSaveRequested;
        }

        private void UpdateLicenseStatus()
        {
            _license.InitializeLicenseStatusEntries(_lastLicenseValidationResult, _licensingGui);
        }

        protected void InitializeApplicationSettings(object sender, EventArgs e)
        {
            // Called directly from LicenseCheck with this and null, so the parameters carry no
            // data here.
            _lastLicenseValidationResult = _license.InitializeLicense();

            // The error is cleared only when validation succeeded, so a failed result keeps its
            // error.
            if (_lastLicenseValidationResult && _license.LastError.ErrorNumber == 9200)
            {
                // 9200 indicates that refresh license is required.  The license is still valid at this point.
                _license.LastError = new LicenseError(LicenseErrorNumbers.None);
            }

            _lastLicenseValidationTime = DateTime.UtcNow;
        }

        private void ManualActionLoadRequested(object sender, ManualActionLoadRequestedEventArgs e)
        {
            // The dialog's manual action state is read and written through the license class's
            // static helpers, not stored in this manager.
            e.Contents = StandAloneMotionMonitorLicense.LoadManualActionSessionState();
        }

        private void ManualActionSaveRequested(object sender, ManualActionSaveRequestedEventArgs e)
        {
            StandAloneMotionMonitorLicense.SaveManualActionSessionState(e.Contents);
        }

        private void PostProcessingUpdates(object sender, LicenseManagementActionCompleteEventArgs e)
        {
            // The helper can replace the license and the dialog through ref and sets the shared
            // result through out, so the status entries are rebuilt afterward from the new values.
            StandAloneMotionMonitorLicense.PostProcessingUpdates(ref _license, ref _licensingGui, ref e, out _lastLicenseValidationResult);
            _lastLicenseValidationTime = DateTime.UtcNow;

            UpdateLicenseStatus();
        }

        /// <summary>
        /// Cancel ends the loop and returns the last validation result. That result is forced to
        /// false for the MotionAmplification, StandAloneMotionAmplification and DeviceServer types;
        /// otherwise it must also pass VerifyMaintenance. OK reopens the dialog unless the license
        /// is invalid and the user answers No (returns false), or an accepted type passes
        /// maintenance (returns true).
        /// </summary>
        public bool ManageLicense()
        {
            bool result = true;

            while (result)
            {
                if (_licensingGui.ShowDialog(LicensingGuiDialog.Instance, _appForm, FormStartPosition.CenterParent) == DialogResult.Cancel)
                {
                    result = false;
                    bool prevLicenseResult = _lastLicenseValidationResult;

                    if (_license.TypeOfLicense == MALicenseTypes.MotionAmplification || 
                        _license.TypeOfLicense == MALicenseTypes.StandAloneMotionAmplification ||
                        _license.TypeOfLicense == MALicenseTypes.DeviceServer)
                        prevLicenseResult = false;

                    if (prevLicenseResult)
                    {
                        prevLicenseResult = VerifyMaintenance(false);
                    }

                    return prevLicenseResult;
                }
                else
                {
                    // check for validity of license if ShowDialog returned with OK for whatever reason.
                    if (_lastLicenseValidationResult)
                    {
                        // The license is revalidated only when the previous result was true; a
                        // false result is not retried here.
                        _lastLicenseValidationResult = _license.Validate();
                        _lastLicenseValidationTime = DateTime.UtcNow;
                    }

                    if (_lastLicenseValidationResult == false)
                    {
                        if (MessageBox.Show(ID_LicenseError, ID_LicenseErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
                        {
                            result = false;
                            return false;
                        }
                    }
                    //Check for wrong activation files
                    else if (_license.TypeOfLicense == MALicenseTypes.MotionAmplification)
                    {
                        MessageBox.Show(ID_IncorrectLicenseCredentials, ID_LicenseErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if (_license.TypeOfLicense == MALicenseTypes.StandAloneMotionAmplification ||
                             _license.TypeOfLicense == MALicenseTypes.DeviceServer)
                    {
                        MessageBox.Show(ID_IncorrectLicenseCredentials, ID_LicenseErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // This is the only way out of the loop through OK with success; a failed
                        // maintenance check reopens the dialog.
                        if (VerifyMaintenance(true))
                        {
                            result = false;
                        }

                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only when UserDefinedDate1 has been set (is not MinValue) and is not
        /// earlier than TEST. For example, an unset date gives false, so cancelling in
        /// ManageLicense returns false even for a license that validated.
        /// </summary>
        public bool VerifyMaintenance(bool showMsg)
        {
            bool result = false;

            if (_license.UserDefinedDate1 != DateTime.MinValue)
            {
                var maintenanceDate = _license.UserDefinedDate1;

                if (maintenanceDate.CompareTo(TEST) >= 0)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// The out value is UserDefinedString1 as stored; the result is true only when that string
        /// is neither null nor empty.
        /// </summary>
        public bool LimitIrisMBySerialNumber(out string cameraSerialNumber)
        {
            cameraSerialNumber = _license.UserDefinedString1;

            return !string.IsNullOrEmpty(cameraSerialNumber);
        }

        /// <summary>
        /// Does nothing when no license object exists.
        /// </summary>
        public void UnloadLicense()
        {
            if (_license != null)
            {
                _license.UnloadLicense();
            }
        }

        /// <summary>
        /// Combines the license's own status text with a support expiration line and a motion
        /// monitor line. The motion monitor line reads Enabled only for a StandAloneMotionMonitor
        /// license whose last validation succeeded. Returns an empty string when there is no
        /// license object.
        /// </summary>
        public string GenerateLicenseStatusString()
        {
            if (_license != null)
            {
                int tempDaysUntilExpiration;
                StringBuilder tempBuilder = new StringBuilder(_license.GenerateLicenseStatusString(_lastLicenseValidationResult, out tempDaysUntilExpiration));
                DateTime temp = GetMaintenanceExpiration();
                string tempString = "Support Expiration: ";

                // MinValue marks a date that was never set, which is shown as unavailable.
                if (temp.CompareTo(DateTime.MinValue) == 0)
                    tempString += "(Unavailable)";
                else
                    tempString += temp.ToShortDateString();

                tempBuilder.AppendLine(tempString.ToString());

                //add in MM license status
                string MM_StatusString = "Motion Monitor: ";
                if (_license.TypeOfLicense == MALicenseTypes.StandAloneMotionMonitor)
                {
                    if (_lastLicenseValidationResult)
                    {
                        MM_StatusString += ENABLED;
                    }
                    else
                    {
                        MM_StatusString += DISABLED;
                    }
                }
                else
                {
                    MM_StatusString += DISABLED;
                }
                tempBuilder.AppendLine(MM_StatusString);

                return tempBuilder.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public MALicenseTypes GetLicenseType()
        {
            return _license.TypeOfLicense;
        }

        /// <summary>
        /// The maintenance expiry is UserDefinedDate1, the same value VerifyMaintenance compares
        /// against TEST.
        /// </summary>
        public DateTime GetMaintenanceExpiration()
        {
            return _license.UserDefinedDate1;
        }

        public void RefreshLicense()
        {
            _license.RefreshLicense();
        }

        /// <summary>
        /// Unlike GenerateLicenseStatusString, this reports Activated and Enabled for every type
        /// except Invalid and never reads the last validation result. A license that failed
        /// validation but has a known type still shows as enabled.
        /// </summary>
        public string GenerateMotionMonitorLicenseStatusString()
        {
            if (_license != null)
            {
                StringBuilder tempBuilder = new StringBuilder();

                string tempString = "Status: ";
                if (_license.TypeOfLicense != MALicenseTypes.Invalid)
                {
                    tempBuilder.AppendLine("License ID: " + _license.LicenseID.ToString());
                    tempString += "Activated";
                }
                else
                {
                    tempBuilder.AppendLine("License ID: N/A");
                    tempString += "Invalid";
                }
                tempBuilder.AppendLine(tempString);

                DateTime temp = GetMaintenanceExpiration();
                tempString = "Support Expiration: ";
                if (temp.CompareTo(DateTime.MinValue) == 0)
                    tempString += "(Unavailable)";
                else
                    tempString += temp.ToShortDateString();

                tempBuilder.AppendLine(tempString.ToString());

                //add in MM license status
                string MM_StatusString = "Motion Monitor: ";
                if (_license.TypeOfLicense != MALicenseTypes.Invalid)
                {
                    MM_StatusString += ENABLED;
                }
                else
                {
                    MM_StatusString += DISABLED;
                }
                tempBuilder.AppendLine(MM_StatusString);

                return tempBuilder.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
