using com.softwarekey.Client.Gui;
using com.softwarekey.Client.Licensing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace QUAVIREX.Licensing
{
    public partial class MotionAmplificationLicenseManager
    {
        public MotionAmplificationLicenseManager(Form appForm, LorraRex.QUAVIREX_log logger = null)
        {
            // Create a new GUI object and keep the application form
            _appForm = appForm;
            _licensingGui = new LicensingGui();
            _licensingGui.AllowManualTriggerCode = false;
            _licensingGui.ApplicationLicense = null;
            _licensingGui.LicenseManagementActionsAllowed = 63;
            _logger = logger;

            InitializeLicensingObjects();
        }
        public bool LicenseCheck(bool disallowStandAlone, bool manageLicense)
        {
            _disallowStandAlone = disallowStandAlone;
            // Initialization must run before UpdateLicenseStatus, which reads
            // _lastLicenseValidationResult.
            InitializeApplicationSettings(this, null);
            // Set our various license options and components
            UpdateLicenseStatus();

            // Our software's component set is not compatible with the disallowStandAlone flag;
            // Suggest addressing the problem in order to restore the missing component set.
            if (_disallowStandAlone && _license.TypeOfLicense == MALicenseTypes.StandAloneMotionAmplification)
            {
                // Only the all-users desktop is checked, not the current user's desktop.
                string desktopFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "QUAVIREX Acquisition.lnk");
                // Suggest that the user manually remove the shortcut file, if it exists
                if (File.Exists(desktopFile))
                {
                    if (MessageBox.Show(ID_StandAloneLicense + "\n\nWould you like to delete the desktop shortcut?", ID_LicenseErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                    {
                        File.Delete(desktopFile);
                    }
                }
                else
                {
                    MessageBox.Show(ID_StandAloneLicense, ID_LicenseErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Exit is requested, but false is still returned so the caller can stop its own
                // startup.
                Application.Exit();
                return false;
            }

            // Initialize to our current state
            bool result = _lastLicenseValidationResult;

            // Display the license GUI if:
            // validation failed
            // or this is a trial license
            // or this is a stand alone monitor license
            // or this is a device server license
            // or there was a manual action in progress
            if ((_lastLicenseValidationResult == false) ||
                (_license.TypeOfLicense == MALicenseTypes.TrialComplete) ||
                (_license.TypeOfLicense == MALicenseTypes.StandAloneMotionMonitor) ||
                (_license.TypeOfLicense == MALicenseTypes.DeviceServer) ||
                (File.Exists(MotionAmplificationLicenseConfig.ManualActionSessionStateFilePath)))
            {
                // Allow the caller to disable the dialog for auto trigger codes.
                if (manageLicense == false)
                {
                    // Returns false even when validation succeeded, because one of the listed
                    // conditions still needs the dialog.
                    return false;
                }

                // This is an error, but we'll go ahead and allow the license page to be presented so the user can refresh or register with the new license credentials.
                if (_license.TypeOfLicense == MALicenseTypes.StandAloneMotionMonitor ||
                    _license.TypeOfLicense == MALicenseTypes.DeviceServer)
                {
                    MessageBox.Show(ID_IncorrectLicenseCredentials, ID_LicenseErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // The dialog result replaces the earlier validation result.
                result = ManageLicense();
            }
            return result;
        }

        private void InitializeLicensingObjects()
        {
            // The licence is built with the GUI object, and only then set back on the GUI, so each
            // holds the other before any dialog is shown.
            _license = MotionAmplificationLicense.CreateNewLicense(_licensingGui, _logger);
            _licensingGui.ApplicationLicense = _license;
            _licensingGui.TriggerCodeSeed = MotionAmplificationLicenseConfig.TriggerCodeSeed;
            _licensingGui.RegKey2Seed = MotionAmplificationLicenseConfig.RegKey2Seed;

            // These handlers must be attached before ShowDialog is ever called, or a completed
            // action or manual session would not reach this class.
            _licensingGui.LicenseManagementActionComplete += new EventHandler<LicenseManagementActionCompleteEventArgs>(PostProcessingUpdates);
            _licensingGui.ManualActionLoadRequested += new EventHandler<ManualActionLoadRequestedEventArgs>(ManualActionLoadRequested);
            _licensingGui.ManualActionSaveRequested += new EventHandler<ManualActionSaveRequestedEventArgs>(ManualActionSaveRequested);
        }

        private void UpdateLicenseStatus()
        {
            // Initialize the license status
            _license.InitializeLicenseStatusEntries(_lastLicenseValidationResult, _licensingGui);
        }

        /// <summary>
        /// Takes the (sender, EventArgs) event shape but is called directly from LicenseCheck with
        /// this and null.
        /// </summary>
        protected void InitializeApplicationSettings(object sender, EventArgs e)
        {
            // Allow the license to update any internal state settings as called during license initialization.
            _lastLicenseValidationResult = _license.InitializeLicense();

            // Clear the offline due date error when the license is otherwise valid.
            if (_lastLicenseValidationResult == true)
            {
                // Only on a valid licence is error 9200 reset to error 0, so the status display
                // does not report it; on a failed validation it is kept.
                if (_license.LastError.ErrorNumber == 9200)
                {
                    _license.LastError = new LicenseError(0);
                }
            }

            _lastLicenseValidationTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Retrieve the session state for manual actions on the client.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManualActionLoadRequested(object sender, ManualActionLoadRequestedEventArgs e)
        {
            e.Contents = MotionAmplificationLicense.LoadManualActionSessionState();
        }

        private void ManualActionSaveRequested(object sender, ManualActionSaveRequestedEventArgs e)
        {
            MotionAmplificationLicense.SaveManualActionSessionState(e.Contents);
        }

        /// <summary>
        /// Routine to handle validating and updating post license action processing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PostProcessingUpdates(object sender, LicenseManagementActionCompleteEventArgs e)
        {
            // The licence, GUI and event args are passed by reference, so the licence object may
            // be replaced here and _license must be re-read afterwards.
            MotionAmplificationLicense.PostProcessingUpdates(ref _license, ref _licensingGui, ref e, out _lastLicenseValidationResult);

            _lastLicenseValidationTime = DateTime.UtcNow;

            // Update any state display information.
            UpdateLicenseStatus();
        }

        public bool ManageLicense()
        {
            // Loops until the user cancels the dialog, declines to keep managing an invalid
            // licence, or a valid licence passes the maintenance check.
            bool retry = true;
            // loop in case we want to retry the registration.  This allows the user to not quit the application when there is a registration problem
            while (retry == true)
            {
                // display the License Management dialog box
                DialogResult result = _licensingGui.ShowDialog(LicensingGuiDialog.Normal, _appForm, FormStartPosition.CenterParent);

                // if the License Management dialog box returns DialogResult.Cancel, we know we are clear to run and exit the method
                if (result == DialogResult.Cancel)
                {
                    retry = false;

                    // Cancel is the only way out of the loop that reports the current validation
                    // state; these two licence types always report false here.
                    bool returnLicResult = _lastLicenseValidationResult;
                    if (_license.TypeOfLicense == MALicenseTypes.StandAloneMotionMonitor ||
                        _license.TypeOfLicense == MALicenseTypes.DeviceServer)
                    {
                        returnLicResult = false;
                    }

                    // If the license is valid still, we need to validate the support status
                    if (returnLicResult == true)
                    {
                        // showMsg is true, so the user sees why support failed before the method
                        // returns.
                        returnLicResult = VerifyMaintenance(false);
                    }

                    return returnLicResult;
                }
                else
                {
                    // The user made changes to the license so we will validate the license to see
                    // if we can continue managing the license or if we are required to abort back
                    // to the user.
                    if (_lastLicenseValidationResult == true)
                    {
                        // Revalidation happens only when the last result was valid; an invalid
                        // state stays invalid until PostProcessingUpdates changes it.
                        _lastLicenseValidationResult = _license.Validate();
                        _lastLicenseValidationTime = DateTime.UtcNow;
                    }
                }

                // if the license is not valid
                // display the license error and ask the user whether to retry or abort
                if (_lastLicenseValidationResult == false)
                {
                    if (MessageBox.Show(ID_LicenseError, ID_LicenseErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
                    {
                        retry = false;

                        // abort starting the application and exit the method
                        return false;
                    }
                }
                // if the license is valid, we make sure that the software is properly licensed and exit
                else
                {
                    // Add special case to make sure we don't allow the wrong license type
                    if (_disallowStandAlone && _license.TypeOfLicense == MALicenseTypes.StandAloneMotionAmplification)
                    {
                        MessageBox.Show(ID_StandAloneLicense, ID_LicenseErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    
                    // These two types show an error and stay in the loop, so the dialog reopens
                    // rather than returning.
                    if (_license.TypeOfLicense == MALicenseTypes.StandAloneMotionMonitor ||
                        _license.TypeOfLicense == MALicenseTypes.DeviceServer)
                    {
                        MessageBox.Show(ID_IncorrectLicenseCredentials, ID_LicenseErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    // Opportunity to perform a maintenance check.
                    else if (VerifyMaintenance(true))
                    {
                        retry = false;
                    }
                }
            }
            // Reached only after a valid licence passed VerifyMaintenance inside the loop.
            return true;
        }
        // Check to see if the license currently allows the software, or if the support license has
        // expired.  
        public bool VerifyMaintenance(bool showMsg)
        {
            bool keepTesting = false;        // set to true if we skip testing because support date is permanent
            bool checkUserdef = false; // assume false, set to true if we determine we should check the expiration date

            // A zero UserDefinedDate1 means the licence names no support date, so both that case
            // and a date earlier than TEST fall through to the looked-up maintenance date; only a
            // date on or after TEST skips the check.
            if (_license.UserDefinedDate1 != DateTime.MinValue &&
                _license.UserDefinedDate1.CompareTo(TEST.ToLocalTime()) < 0)
            {
                checkUserdef = true;
            }
            else if (_license.UserDefinedDate1 == DateTime.MinValue)
            {
                // if no date specified in license, we need to look for a support date
                checkUserdef = true;
            }
            else
            {
                // License specified a permanent support date (unknown beginnings, maintainannce free, etc) so skip testing support dates.
                keepTesting = true;
            }

            if (checkUserdef == true)
            {
                DateTime maintenance = LookupMaintenanceDate(_license.LicenseID);

                // The date is undeterminable only when both sources are empty; if either holds a
                // date, the later of the two is the one reported.
                if ((maintenance == DateTime.MinValue) && (_license.UserDefinedDate1 == DateTime.MinValue))
                {
                    if (showMsg == true)
                    {
                        MessageBox.Show("The support expiration date for the QUAVIREX software on this computer could not be determined.  \n\nIf your support agreement is current, please Refresh the license while connected to the internet in order to run the sotware.", "License Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else if (maintenance.CompareTo(TEST) < 0)
                {
                    if (showMsg == true)
                    {
                        // The message shows the later of the two dates, so a licence date of
                        // 2023-03-01 and a looked-up date of 2022-12-31 give "expired on
                        // 2023-03-01".
                        DateTime dateToShow = maintenance;
                        if (_license.UserDefinedDate1 > dateToShow)
                        {
                            dateToShow = _license.UserDefinedDate1;
                        }

                        MessageBox.Show("The QUAVIREX software license on this computer indicates that the support agreement period expired on " + dateToShow.ToShortDateString() + ".\n\nIf your support agreement is current, please Refresh the license while connected to the internet in order to run the sotware.", "License Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    keepTesting = true;
                }
            }

            // True only for a support date that is current or permanent; every message branch
            // leaves keepTesting false.
            if (keepTesting)
            {
                return true;
            }
            return false;
        }

        // Returns true if the MX functionality is licensed
        public bool MXEnabled()
        {
            bool mxEnabled = false;

            // Check for the MX license flag
            if ((_license.UserDefinedNumber1 & MX_ENABLED) == MX_ENABLED)
            {
                mxEnabled = true;
            }

            return mxEnabled;
        }

        // Tests to see if the high speed plugin license is available
        public bool HighSpeedEnabled()
        {
            bool hsAcqEnabled = false;
            // Needs both the full MotionAmplification licence type and bit 0x02 of
            // UserDefinedNumber1.
            if ((_license.TypeOfLicense == MALicenseTypes.MotionAmplification) &&
                ((_license.UserDefinedNumber1 & PX_ENABLED) == PX_ENABLED))
            {
                hsAcqEnabled = true;
            }

            return hsAcqEnabled;
        }

        public bool IrisMTachEnabled()
        {
            bool tachEnabled = false;

            // Check for the Tachometer license flag
            if ((_license.UserDefinedNumber1 & TACH_ENABLED) == TACH_ENABLED)
            {
                tachEnabled = true;
            }

            return tachEnabled;
        }

        public bool IrisMStereoEnabled()
        {
            bool stereoEnabled = false;

            // Check for the Stereo license flag
            if ((_license.UserDefinedNumber1 & STEREO_ENABLED) == STEREO_ENABLED)
            {
                stereoEnabled = true;
            }

            return stereoEnabled;
        }

        public bool ColorCameraEnabled()
        {
            bool colorCameraEnabled = false;

            // Check for the Color Camera license flag
            if ((_license.UserDefinedNumber1 & COLOR_ENABLED) == COLOR_ENABLED)
            {
                colorCameraEnabled = true;
            }

            return colorCameraEnabled;
        }

        public bool ModalAnalysisEnabled()
        {
            bool modalAnalysisEnabled = false;

            // Check for the Modal Analysis (Amplified) license flag
            if ((_license.UserDefinedNumber1 & MODAL_ENABLED) == MODAL_ENABLED)
            {
                modalAnalysisEnabled = true;
            }

            return modalAnalysisEnabled;
        }

        public bool ModalShakerEnabled()
        {
            bool modalShakerEnabled = false;

            // Check for the Modal Shaker license flag
            if ((_license.UserDefinedNumber1 & SHAKER_ENABLED) == SHAKER_ENABLED)
            {
                modalShakerEnabled = true;
            }

            return modalShakerEnabled;
        }

        public bool ProductionCountEnabled()
        {
            bool productionCountEnabled = false;

            // Check for the production count flag
            if ((_license.UserDefinedNumber1 & PRODUCTION_COUNT_ENABLED) == PRODUCTION_COUNT_ENABLED)
            {
                productionCountEnabled = true;
            }

            return productionCountEnabled;
        }

        public bool AISoftwareEnabled()
        {
            bool aiSoftwareEnabled = false;

            // Check for the AI software flag
            if ((_license.UserDefinedNumber1 & AI_ENABLED_SOFTWARE) == AI_ENABLED_SOFTWARE)
            {
                aiSoftwareEnabled = true;
            }

            return aiSoftwareEnabled;
        }

        public bool AIHardwareEnabled()
        {
            bool aiHardwareEnabled = false;

            // Check for the AI hardware flag
            if ((_license.UserDefinedNumber1 & AI_ENABLED_HARDWARE) == AI_ENABLED_HARDWARE)
            {
                aiHardwareEnabled = true;
            }

            return aiHardwareEnabled;
        }

        public bool AIAccelEnabled()
        {
            bool aiAccelEnabled = false;

            // Check for the AI accelerometer flag
            if ((_license.UserDefinedNumber1 & AI_ACCEL_ENABLED) == AI_ACCEL_ENABLED)
            {
                aiAccelEnabled = true;
            }

            return aiAccelEnabled;
        }


        public bool AIHIghSpeedEnabled()
        {
            bool aiHighSpeedEnabled = false;

            // Check for the AI high speed flag
            if ((_license.UserDefinedNumber1 & AI_HIGH_SPEED_ENABLED) == AI_HIGH_SPEED_ENABLED)
            {
                aiHighSpeedEnabled = true;
            }

            return aiHighSpeedEnabled;
        }

        public bool MotionMonitorEnabled()
        {
            bool motionMonitorEnabled = false;

            if ((_license.UserDefinedNumber3 & MOTION_MONITOR_ENABLED) == MOTION_MONITOR_ENABLED)
            {
                motionMonitorEnabled = true;
            }

            return motionMonitorEnabled;
        }
        
        public bool AcquisitionEnabled()
        {
            bool acquisitionEnabled = false;
            // Enabled only for the MotionAmplification type when bit 0x02 of UserDefinedNumber3 is
            // clear; this bit disables, unlike the other flags.
            if (_license.TypeOfLicense == MALicenseTypes.MotionAmplification)
            {
                if ((_license.UserDefinedNumber3 & ACQUISITION_DISABLED) != ACQUISITION_DISABLED)
                {
                    acquisitionEnabled = true;
                }
            }
            return acquisitionEnabled;
        }

        public bool MissionExplorerEnabled()
        {
            bool missionExplorerEnabled = false;

            if ((_license.UserDefinedNumber3 & MISSION_EXPLORER_ENABLED) == MISSION_EXPLORER_ENABLED)
            {
                missionExplorerEnabled = true;
            }

            return missionExplorerEnabled;
        }

        /// <summary>
        /// Get the Iris M camera serial numbers to limit Iris M acquisition to.
        /// </summary>
        /// <param name="cameraSerialNumber">The camera serial numbers listed in this license.</param>
        /// <returns>Returns true if one or more serial numbers are listed for this license, otherwise returns false to indicate no limitation.</returns>
        public bool LimitIrisMBySerialNumber(out string cameraSerialNumber)
        {
            // The output is whatever UserDefinedString1 holds; a null or empty string means no
            // camera limit.
            cameraSerialNumber = _license.UserDefinedString1;
            return !string.IsNullOrEmpty(cameraSerialNumber);
        }
        
        public void UnloadLicense()
        {
            if (_license != null)
            {
                _license.UnloadLicense();
            }
        }

        public string GenerateLicenseStatusString(out List<string> components, out List<bool> enabled, out int licenseId)
        {
            // Need to generate the list here, once we display the software screen the license will have changed from its current state..
            components = new List<string>();
            enabled = new List<bool>();

            if (_license != null)
            {
                StringBuilder display = new StringBuilder(_license.GenerateLicenseStatusString(_lastLicenseValidationResult, out licenseId));

                // Let's add a date expiration field here...

                DateTime maintenance = GetMaintenanceExpiration();
                string suppline = "Support Expiration: ";
                if (maintenance.CompareTo(DateTime.MinValue) == 0)
                {
                    suppline += "(Unavailable)";
                }
                else
                {
                    suppline += maintenance.ToShortDateString();
                }

                display.AppendLine(suppline);

                bool acqAvailable = AcquisitionEnabled();

                // Iris M Acquisition
                components.Add("Iris M Acquisition");
                enabled.Add(acqAvailable);

                // Iris MX Acquisition
                components.Add("Iris MX Acquisition");
                // MX and the high speed plugin are shown enabled only when acquisition itself is
                // enabled.
                if (MXEnabled() && acqAvailable)
                {
                    enabled.Add(true);
                }
                else
                {
                    enabled.Add(false);
                }

                // High Speed Plugin
                components.Add("High Speed Plugin");
                if (HighSpeedEnabled() && acqAvailable)
                {
                    enabled.Add(true);
                }
                else
                {
                    enabled.Add(false);
                }

                // Motion Monitor
                components.Add("Motion Monitor");
                enabled.Add(MotionMonitorEnabled());

                // Iris M Tachometer
                components.Add("Iris M Tachometer");
                enabled.Add(IrisMTachEnabled());

                // Iris M Color Camera
                components.Add("Iris M Color Camera");
                enabled.Add(ColorCameraEnabled());

                // 3D Acquisition
                components.Add("3D Acquisition");
                enabled.Add(IrisMStereoEnabled());

                // Modal Amplified
                components.Add("Modal Amplified");
                enabled.Add(ModalAnalysisEnabled());

                // ixveTo Software
                components.Add("ixveTo Software");
                enabled.Add(AISoftwareEnabled());

                // ixveTo Hardware
                components.Add("ixveTo Hardware");
                enabled.Add(AIHardwareEnabled());

                // ixveTo Accelerometer
                components.Add("ixveTo Accelerometer");
                enabled.Add(AIAccelEnabled());


                return display.ToString();
            }
            else
            {
                // With no licence both lists are returned empty and the id is 0.
                licenseId = 0;
                return string.Empty;
            }
        }

        public MALicenseTypes GetLicenseType()
        {
            return _license.TypeOfLicense;
        }

        // Returns a recommendation about resuming installation
        // 1603 = Install failure, do not continue.
        // 0    = OK, Continue execution.
        public static int MaintenanceCheck()
        {
            // Now that we're in an msi context, we need to get a win32 window out of this so we can present messageboxes from winforms
            // Let's find the msiexec process that's running
            Process[] prcesses = Process.GetProcesses();
            IntPtr ptr = IntPtr.Zero;
            // Stops at the first msiexec process whose title contains "InstallShield"; if none
            // matches, ptr stays IntPtr.Zero and the message boxes get no owner window.
            foreach (Process p in prcesses)
            {
                // Must make sure it also has a window title, since we launch more than one msiexec process during the merge module installation.
                if (p.ProcessName.Equals("msiexec") && p.MainWindowTitle.Contains("InstallShield"))
                {
                    ptr = p.MainWindowHandle;
                    break;
                }
            }

            // Installation compares against TEST as stored, not converted to local time.
            DateTime TEST = MotionAmplificationLicenseManager.TEST;

            // Create a new license object, but this doesn't need initialized the same way
            MotionAmplificationLicense _license = MotionAmplificationLicense.CreateNewLicense(null, null);
            bool hasLicense = _license.InitializeLicense();

            if (hasLicense == true)
            {
                bool checkUserdef = false; // assume false, set to true if we determine we should check the expiration date

                // Same date rules as VerifyMaintenance, except that a permanent support date
                // simply leaves checkUserdef false and installation continues.
                if (_license.UserDefinedDate1 != DateTime.MinValue &&
                    _license.UserDefinedDate1.CompareTo(TEST) < 0)
                {
                    checkUserdef = true;
                }
                else if (_license.UserDefinedDate1 == DateTime.MinValue)
                {
                    // if no date specified in license, we need to look for a support date
                    checkUserdef = true;
                }

                if (checkUserdef == true)
                {
                    DateTime maintenance = LookupMaintenanceDate(_license.LicenseID);

                    // In each case answering Yes falls through to a return of 0, so only an
                    // explicit No stops the installation.
                    if ((maintenance == DateTime.MinValue) && (_license.UserDefinedDate1 == DateTime.MinValue))
                    {
                        string inquiry = "The support agreement expiration date for the QUAVIREX software on this computer could not be determined.  \n\nIf you install this software, you will not be able to run it until the support expiration date can be established.  Please Refresh the license while connected to the internet in order to update the support information.\n\nWould you like to continue with the installation?";
                        if (MessageBox.Show(new WindowWrapper(ptr), inquiry, "License Error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        {
                            // 1603 is the Windows Installer code for a fatal install failure,
                            // which makes the installer abort.
                            return ERROR_INSTALL_FAILURE;
                        }
                    }
                    else if (maintenance.CompareTo(TEST) < 0)
                    {
                        DateTime dateToShow = maintenance;
                        if (_license.UserDefinedDate1 > dateToShow)
                        {
                            dateToShow = _license.UserDefinedDate1;
                        }

                        string inquiry = "The QUAVIREX software license on this computer indicates that the support period expired on " + dateToShow.ToShortDateString() + ".\n\nIf you install this version of the software you will not be able to run it until the license recognizes an updated support agreement.  If you do not install this version, you can continue running your current version of software.\n\nIf your support agreement is current, please refresh the license while connected to the internet.\n\nWould you like to continue with the installation?";
                        if (MessageBox.Show(new WindowWrapper(ptr), inquiry, "License Error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        {
                            return ERROR_INSTALL_FAILURE;
                        }
                    }
                }
            }

            // Also reached when no valid licence is found, so a machine without a licence never
            // blocks installation.
            return 0;
        }

        /// <summary>
        /// Retrieve the software maintenance expiration date from the license, combines
        /// cache from the local registry and the server-based licensing.
        /// </summary>
        /// <returns>
        /// Returns a valid DateTime object containing the expiration date of the software maintenance, or DateTime.MinValue on failure.
        /// </returns>
        public DateTime GetMaintenanceExpiration()
        {
            // Takes the later of the looked-up date and UserDefinedDate1; returns
            // DateTime.MinValue only when both are MinValue.
            DateTime maintenance = LookupMaintenanceDate(_license.LicenseID);
            if (_license.UserDefinedDate1 > maintenance)
            {
                maintenance = _license.UserDefinedDate1;
            }
            return maintenance;
        }

        /// <summary>
        /// Request that an attempt be made to re-fresh the license by communicating with the license server.
        /// </summary>
        public void RefreshLicense()
        {
            _license.RefreshLicense();
        }
        

        // Variables

        private bool _lastLicenseValidationResult;
        private MotionAmplificationLicense _license;
        private LicensingGui _licensingGui;
        private Form _appForm;

        /// <summary>
        /// Set on each validation; it is written but never read here.
        /// </summary>
        private DateTime _lastLicenseValidationTime = DateTime.UtcNow;

        private bool _disallowStandAlone = false;

        private LorraRex.QUAVIREX_log _logger;

        // Static strings for certain messages
        const string ID_StandAloneLicense = "The current license is valid for QUAVIREX Motion Amplification Analysis Only software. QUAVIREX Acquisition is not available with the current license. Please use the Motion Amplification application to manage the current license.";
        const string ID_LicenseErrorTitle = "License Not Activated";
        const string ID_LicenseError = "License not valid.  Would you like to continue managing the current license?";
        const string ID_IncorrectLicenseCredentials = "The credentials used for this activation were not for the correct license type.  The software will need to be deactivated and the correct credentials entered.";

        // Userdefined values to enable/disable non-base software options.
        // Bitmask on UserDefinedNumber1:
        //      - 0x000000001 MX
        //      - 0x000000002 High Speed
        //      - 0x000000004 Color Camera
        //      - 0x000000008 Tachometer
        //      - 0x000000010 Stereo
        //      - 0x000000020 Modal Analysis
        //      - 0x000000040 Shaker Option (external modal control)
        //      - 0x000000080 Production Count
        //      - 0x000000100 AI Software
        //      - 0x000000200 AI Hardware
        //      - 0x000000400 AI Accelerometer
        //      - 0x000000800 AI High Speed
        
        // Bitmask on UserDefinedNumber3:
        //      - 0x000000001 Motion Monitor is enabled.
        //      - 0x000000002 Disable sensor acquisition.
        //      - 0x000000004 Mission Explorer is enabled.

        #region Static Memeber Definitions

        const int MX_ENABLED = 0x01;
        const int PX_ENABLED = 0x02;
        const int COLOR_ENABLED = 0x04;
        const int TACH_ENABLED = 0x08;
        const int STEREO_ENABLED = 0x10;
        const int MODAL_ENABLED = 0x20;
        const int SHAKER_ENABLED = 0x40;
        const int PRODUCTION_COUNT_ENABLED = 0x80;
        const int AI_ENABLED_SOFTWARE = 0x100;
        const int AI_ENABLED_HARDWARE = 0x200;
        const int AI_ACCEL_ENABLED = 0x400;
        const int AI_HIGH_SPEED_ENABLED = 0x800;

        /// <summary>
        /// These bits are read from UserDefinedNumber3 and overlap in value with the
        /// UserDefinedNumber1 masks, so they must never be tested against UserDefinedNumber1.
        /// </summary>
        const int MOTION_MONITOR_ENABLED = 0x01;
        const int ACQUISITION_DISABLED = 0x02;
        const int MISSION_EXPLORER_ENABLED = 0x04;

        // Display status components
        const string ENABLED = "Enabled";
        const string DISABLED = "Disabled";

        const int ERROR_INSTALL_FAILURE = 1603;
        #endregion

        // Hash to cache server dates.
        private static Dictionary<int, DateTime> _maintDates;
    }
}
