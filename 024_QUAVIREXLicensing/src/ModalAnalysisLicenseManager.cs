using System;
using System.Text;
using System.Windows.Forms;

using com.softwarekey.Client.Gui;
using LorraRex;

namespace QUAVIREX.Licensing
{
    /// <summary>
    /// Represents the central class used to invoke license functionality.
    /// </summary>
    public class ModalAnalysisLicenseManager
    {
        #region * Initialization Methods

        /// <summary>
        /// Constructs a new instance of the class.
        /// </summary>
        public ModalAnalysisLicenseManager(Form appForm, QUAVIREX_log logger = null)
        {

            // The owner form is kept so the license dialog can be centred over it and stays modal
            // to it.
            _appForm = appForm;
            _licensingGui = new LicensingGui();
            _licensingGui.AllowManualTriggerCode = false;
            _licensingGui.ApplicationLicense = null;

            // If the license has no maintenance, limit all license management actions in the GUI.
            _licensingGui.LicenseManagementActionsAllowed = LicenseManagementActions.All;
            // The logger may be null. It is only passed on to the license factory.
            _logger = logger;
            // This must run last, after the GUI flags and logger are set, because the license is
            // built with both.
            InitializeLicensingObjects();
        }

        #endregion

        #region * License Methods
        /// <summary>
        /// Manually checks, updates, and validates the current license if required. 
        /// </summary>
        /// <param name="manageLicense">
        /// Pass <c>True</c> to display the license management interface if license is invalid.
        /// Pass <c>False</c> otherwise, and the stereo method will be disabled if the license isn't valid.
        /// </param>
        /// <returns></returns>
        /// <remarks>
        /// There are situations where this method is not desirable. In those instances, you can pass
        /// <c>False</c> to the <c>ManageLicense</c> parameter to receive the license validation
        /// result. 
        /// </remarks>
        /// <example>
        /// The following example illustrates how to create an instance of the class.
        /// <code>
        ///     ModalAnalysisLicenseManager licenseManager = new ModalAnalysisLicenseManager(this);
        /// </code>
        /// The following example illustrates how to use the manageLicense parameter:
        /// <code>
        /// if (licenseManager.LicenseCheck(true) == false)
        ///    return;  // Application start is aborted and will close.
        /// </code>
        /// </example>
        public bool LicenseCheck(bool manageLicense)
        {
            // Validation runs before UpdateLicenseStatus, which reads the result it just stored.
            InitializeApplicationSettings(this, null);

            UpdateLicenseStatus();

            bool lastLicenseValidationResult = this._lastLicenseValidationResult;

            // Management is forced when the license is invalid, has no type, is one of the three
            // types this product rejects, or a manual action session file is still pending from an
            // earlier run.
            if(!(this._lastLicenseValidationResult)
                    || this._license.TypeOfLicense == MALicenseTypes.None
                    || this._license.TypeOfLicense == MALicenseTypes.MotionAmplification
                    || this._license.TypeOfLicense == MALicenseTypes.StandAloneMotionAmplification
                    || this._license.TypeOfLicense == MALicenseTypes.DeviceServer
                    || System.IO.File.Exists(ModalAnalysisLicenseConfig.ManualActionSessionStateFilePath))
            {
                // When management is not wanted, any of those cases counts as a failure, even a
                // valid license with a pending session file.
                if (manageLicense == false)
                {
                    return false;
                }

                if (this._license.TypeOfLicense == MALicenseTypes.StandAloneMotionAmplification
                    || this._license.TypeOfLicense == MALicenseTypes.MotionAmplification
                    || this._license.TypeOfLicense == MALicenseTypes.DeviceServer)
                {
                    System.Windows.Forms.MessageBox.Show(ModalAnalysisLicenseManager.ID_IncorrectLicenseCredentials, ModalAnalysisLicenseManager.ID_LicenseErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Whatever the dialog returns replaces the startup result.
                lastLicenseValidationResult = this.ManageLicense();

            }

            return lastLicenseValidationResult;

            

        }
        #endregion

        #region * Licensing

        private void InitializeLicensingObjects()
        {
            // The license object is created with the GUI and logger, and only then is it handed
            // back to the GUI.
            _license = ModalAnalysisLicense.CreateNewLicense(_licensingGui,_logger);
            _licensingGui.ApplicationLicense = _license;
            _licensingGui.TriggerCodeSeed = ModalAnalysisLicenseConfig.TriggerCodeSeed;
            _licensingGui.RegKey2Seed = ModalAnalysisLicenseConfig.RegKey2Seed;
            _licensingGui.LicenseManagementActionComplete += PostProcessingUpdates;
            _licensingGui.ManualActionLoadRequested += ManualActionLoadRequested;
            _licensingGui.ManualActionSaveRequested += ManualActionSaveRequested;

        }

        private void UpdateLicenseStatus()
        {
            _license.InitializeLicenseStatusEntries(_lastLicenseValidationResult, _licensingGui);
		}
		
		/// <summary>
		/// This method should be used to do additional application 
		/// initialization that is evaluation license-specific. Here it performs license validation and may display trial 
		/// remaining or license expiration messages.
		/// </summary>
		/// <remarks>
		/// The evaluation authorization prompts the user for license credentials if needed and automatic
		/// action is inconclusive.
		/// </remarks>
		protected void InitializeApplicationSettings(object sender, EventArgs e)
		{
            //This method should be used to do additional application 
            //initialization that is evaluation license-specific. Here it performs license validation and may 
            //display trial remaining or license expiration messages.

            _lastLicenseValidationResult = _license.InitializeLicense();
            
            // If automatic action determines that the license is good for network backdated set the error to None
            if (_lastLicenseValidationResult && _license.LastError.ErrorNumber == LicenseError.NetOperationRequested)
            {
                // A valid license that only asks for a network operation is treated as having no
                // error, so the status does not show a false error.
                _license.LastError = new LicenseError(LicenseError.None);
            }

            _lastLicenseValidationTime = DateTime.UtcNow;
		}

        /// <summary>
        /// This method is provided to load the session state file for manual action whenever needed
        /// by the license GUI (such as network license server mode).
        /// </summary>
        private void ManualActionLoadRequested(object sender, ManualActionLoadRequestedEventArgs e)
        {
            // Read and return session state from cache or file, or null if the file does not exist.
            e.Contents = ModalAnalysisLicense.LoadManualActionSessionState();
        }

        /// <summary>
        /// This method is provided to save the session state file for manual action whenever needed
        /// by the license GUI (such as optional trial trigger code requests and network license server mode).
        /// </summary>
        private void ManualActionSaveRequested(object sender, ManualActionSaveRequestedEventArgs e)
        {
            // Write or delete the session state file, so it can be loaded again the next time ManualActionLoadRequested is called.
            ModalAnalysisLicense.SaveManualActionSessionState(e.Contents);
        }

        private void PostProcessingUpdates(object sender, LicenseManagementActionCompleteEventArgs e)
		{
		    // The static helper may replace the license and GUI objects and sets the validation
		    // result through the out parameter. Refresh the status only after it returns.
		    ModalAnalysisLicense.PostProcessingUpdates(ref _license,ref _licensingGui,ref e, out _lastLicenseValidationResult);
		    
		    _lastLicenseValidationTime = DateTime.UtcNow;
		    
            UpdateLicenseStatus();
		}
		
        #endregion
        
        /// <summary>
        /// Manual license management.
        /// </summary>
        /// <remarks>
        /// This method can be used if automatic license management is canceled earlier or for
        /// specific buttons to manage the license. Note that it calls VerifyMaintenance, so if 
        /// the user selects manage license after the license expires, it will allow them to 
        /// activate, refresh, or view the current license (leaving no bypass).
        /// <p>If the license credentials were entered that are not of the correct type, the license will be deactivated.</p>
        /// </remarks>
        /// <returns>A boolean indicating if the license is valid or not.</returns>
        /// <example>
        /// The following example illustrates how to use this method:
        /// <code>
        /// private void ManageLicenseButton_Click(object sender, System.EventArgs e) 
        /// {
        ///		licenseManager.ManageLicense();
        /// }
        /// </code>
        /// </example>
        public Boolean ManageLicense()
        {
            // The loop repeats the dialog until the user cancels, declines to retry, or a valid,
            // accepted license with maintenance is present.
            bool tryAgain = true;

            while (tryAgain)
            {
                // Show the license user interface.
                DialogResult result = _licensingGui.ShowDialog(LicensingGuiDialog.Fake, _appForm, FormStartPosition.CenterParent);

                // If user clicked Cancel, let it close, EXCEPT if this is an unlicensed Fake enforcement
                if (result == DialogResult.Cancel)
                {
                    // Cancel always ends the loop. The result depends only on the stored state.
                    tryAgain = false;

                    // We might be entitled to proceed anyway
                    bool retVal = this._lastLicenseValidationResult;
                    // If the license is MotionAmplification license, then do not allow to run MA because 
                    // the framework will check Motion Amplification license type later to see if the user has Motion Amplification license or not.
                    if (this._license.TypeOfLicense == MALicenseTypes.MotionAmplification
                        || this._license.TypeOfLicense == MALicenseTypes.StandAloneMotionAmplification
                        || this._license.TypeOfLicense == MALicenseTypes.DeviceServer)
                    {
                        retVal = false;
                    }

                    // if our current license is Valid and we have Maintenance then let it go
                    // Else do not go
                    if (retVal)
                        retVal = VerifyMaintenance(false);

                    // Example: a valid license of an accepted type whose maintenance date falls
                    // before the cutoff returns false here.
                    return retVal;
                }

                // If the user clicked out of the Interface with a Valid License we need to validate it
                if (_lastLicenseValidationResult)
                {
                    // Validation is repeated only after a valid result, so an invalid license
                    // stays invalid until post-processing changes it.
                    _lastLicenseValidationResult = _license.Validate();
                    _lastLicenseValidationTime = DateTime.UtcNow;
                }

                // look at the status to verify if we are still good
                if (!_lastLicenseValidationResult)
                {
                    // result was cancel so ask if we want to try again
                    // If not, cancel the loop
                    if (MessageBox.Show(ModalAnalysisLicenseManager.ID_LicenseError, ModalAnalysisLicenseManager.ID_LicenseErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
                    {
                        tryAgain = false;
                        // Answering No is the only path out besides Cancel. A Yes answer shows the
                        // dialog again.
                        return false;
                    }
                }
                else
                {
                    // We might be entitled to proceed anyway
                    // license must be valid AND not motion amplification
                    if (this._license.TypeOfLicense == MALicenseTypes.StandAloneMotionAmplification
                        || this._license.TypeOfLicense == MALicenseTypes.MotionAmplification
                        || this._license.TypeOfLicense == MALicenseTypes.DeviceServer)
                    {
                        // No flag is changed after this message, so the dialog reopens until the
                        // credentials change or the user cancels.
                        System.Windows.Forms.MessageBox.Show(ModalAnalysisLicenseManager.ID_IncorrectLicenseCredentials, ModalAnalysisLicenseManager.ID_LicenseErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if (VerifyMaintenance(true))
                    {
                        tryAgain = false;
                    }
                }
            }

            // This point is reached only after VerifyMaintenance returned true for a valid license
            // of an accepted type.
            return true;
        }
        
        /// <summary>
        /// Checks if an active license has maintenance and returns license status
        /// </summary>
        /// <returns>Boolean indicating if active license has maintenance.</returns>
        /// <remarks>
        /// This function does not consider the validity of a license. It will allow users to enter
        /// credentials to activate/refresh a license that have had license's maintenance expire. If
        /// a license is valid (meaning user can use the application), this function will return if
        /// they have maintenance. If not valid, it will always return false. <p>NOTE: This method
        /// will ask user to enter credentials for eval versions. If there is a TimeLimited license,
        /// this method checks the first date.</p>
        /// </remarks>
        /// <example>
        /// The following example illustrates how to use this function:
        /// <code>
        /// bool userHasMaintenance = licenseManager.VerifyMaintenance(false);
        /// </code>
        /// </example>
        public bool VerifyMaintenance(bool showMsg)
        {
            bool hasMaintenance = false;

            // A date left unset reads as DateTime.MinValue and counts as no maintenance. The
            // showMsg argument does not affect the result.
            if(this._license.UserDefinedDate1 != DateTime.MinValue)
            {
                // A date equal to the cutoff still counts as having maintenance.
                if(this._license.UserDefinedDate1.CompareTo(ModalAnalysisLicenseManager.TEST) >= 0)
                {
                    hasMaintenance = true;
                }
            }
			
			return hasMaintenance;
        }

        /// <summary>
        /// This function returns if the number of cameras should be limited and the camera serial number if it should be limited 
        /// to 1 camera
        /// </summary>
        /// <returns>The Camera serial number that the license should be limited to if it should be limited</returns>
        public bool LimitIrisMBySerialNumber(out string cameraSerialNumber)
        {
            // An empty or null serial means there is no single-camera limit.
            cameraSerialNumber = this._license.UserDefinedString1;
            return !String.IsNullOrEmpty(cameraSerialNumber);
        }

        #region * Status-updating Methods

        /// <summary>
        /// Unloads the license from the registry/file.
        /// </summary>
        /// <remarks>
        /// This method calls the UnloadLicense method of the license instance.
        /// </remarks>
        /// <example>
        /// The following example illustrates how to use this method to unload a license from the registry.
        /// <code>
        /// if (licenseManager != null)
        ///		licenseManager.UnloadLicense();
        /// </code>
        /// </example>
        public void UnloadLicense()
        {
            if (_license != null)
                _license.UnloadLicense();
        }

        /// <summary>
        /// Used to dynamically generate the license status string.
        /// </summary>
        /// <remarks>
        /// A call to this method will cause the application to check the current state of all of
        /// the licensing attributes and generate an appropriate status string to display to the
        /// user. It is recommended that you call this method as part of your splash form
        /// initialization so the user can see right away what their licensing status is.
        /// </remarks>
        /// <example>
        /// The following example illustrates how to use this method:
        /// <code>
        /// private AboutDialog	aboutDialog;
        /// ....
        /// string licenseMessage;
        /// ....
        /// licenseMessage = licenseManager.GenerateLicenseStatusString();
        /// aboutDialog.License.Text = licenseMessage;
        /// </code>
        /// </example>
        public string GenerateLicenseStatusString()
        {
            if(_license != null)
            {
                int unused;

                StringBuilder licenseStatus = new StringBuilder(_license.GenerateLicenseStatusString(_lastLicenseValidationResult, out unused));
                DateTime roperExpiration = GetMaintenanceExpiration();
                string maintExpirationStr = "Support Expiration: ";
                // A MinValue date is shown as unavailable instead of printing the earliest date
                // DateTime can hold.
                if (roperExpiration.CompareTo(DateTime.MinValue) == 0)
                {
                    //something wrong, must be expired or time limited
                    maintExpirationStr = maintExpirationStr + "(Unavailable)";
                }
                else
                {
                    maintExpirationStr = maintExpirationStr + roperExpiration.ToShortDateString();
                }
                licenseStatus.AppendLine(maintExpirationStr);
                string stereoStatusStr = "Stereo Acquisition: ";
                // The stereo line is always added after the support line, so the status text ends
                // with these two lines in that order.
                if (StereoEnabled())
                {
                    stereoStatusStr = stereoStatusStr + ENABLED;
                }
                else
                {
                    stereoStatusStr = stereoStatusStr + DISABLED;
                }
                licenseStatus.AppendLine(stereoStatusStr);
                return licenseStatus.ToString();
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

        public DateTime GetMaintenanceExpiration()
        {
            return _license.UserDefinedDate1;
        }

        /// <summary>
        /// Checks if the license needs to be Refreshed, and if so tries to
        /// </summary>
        public void RefreshLicense()
        {
            _license.RefreshLicense();
        }
        #endregion

        /// <summary>
        /// Only the lowest bit of UserDefinedNumber1 matters. For 5 (binary 101), 5 &amp; 1 = 1, so
        /// stereo is enabled. For 4 (binary 100), 4 &amp; 1 = 0, so it is disabled. Other bits are
        /// ignored here.
        /// </summary>
        public bool StereoEnabled()
        {
            bool rval = false;
            // Do bitwise check to see if UserDefinedNumber1 has the decimal bit 1, 
            // which is stereo enabled.
            if ((this._license.UserDefinedNumber1 & STEREO_ENABLED) == 1)
            {
                rval = true;
            }
            return rval;
        }

        #region * Private Fields

        private bool _lastLicenseValidationResult = false;
        private DateTime _lastLicenseValidationTime = DateTime.UtcNow;
        /// <summary>
        /// This is the support cutoff used by VerifyMaintenance. It is a separate value from the
        /// one in QUAVIREXImportLicenseManager.
        /// </summary>
        private static DateTime TEST = new DateTime(2022,7,11);
        private ModalAnalysisLicense _license = null;
        private LicensingGui _licensingGui = null;
        private Form _appForm;
        private QUAVIREX_log _logger = null;    
        /// <summary>
        /// The comparison in StereoEnabled tests against 1, which matches only while this mask
        /// stays 1.
        /// </summary>
        const int STEREO_ENABLED = 1;
        #endregion

        #region Local Constants

        // Error Messages
        private const string ID_LicenseErrorTitle = "License Not Activated";
        private const string ID_LicenseError = "License not valid.  Would you like to continue managing the current license?";
        private const string ID_IncorrectLicenseCredentials = "The credentials used for this activation were not for the correct license type.  The software will need to be deactivated and the correct credentials entered.";

        // Miscellaneous
        private const string ENABLED = "Enabled";
        private const string DISABLED = "Disabled";
        #endregion

    }

}
