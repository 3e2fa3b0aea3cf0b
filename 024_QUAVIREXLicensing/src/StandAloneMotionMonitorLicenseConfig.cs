using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using com.softwarekey.Client;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Utils;
using System.Windows.Forms;

namespace QUAVIREX.Licensing
{
    /// <summary>
    /// Fixed settings for the licensing library: keys, seeds, product identity, storage paths and
    /// refresh and time limits.
    /// </summary>
    public static class StandAloneMotionMonitorLicenseConfig
    {
        #region Author Encryption Key

        // Author Encryption Key
        // Public and Private are required.
        // The TripleDesKey can be used in place of, or in conjunction with, the Public and Private keys.
        public static AuthorEncryptionKey EncryptionKey
        {
            get
            {
                return new AuthorEncryptionKey(
                    //Public
                    "YOUR_PUBLIC_KEY", 

                    //Private
                    "YOUR_PRIVATE_KEY",

                    //TripleDESKey
                    false);
            }
        }

        internal static string ManualActionIV { get { return "YOUR_MANUAL_ACTION_IV"; } }
        internal static string ManualActionKey { get { return "YOUR_MANUAL_ACTION_KEY"; } }

        #endregion

        #region Defined Constants

        // regkey2 acquisition seed
        public static int RegKey2Seed
        {
            // Must match the RegKey2 seed set for this product on the server, or activation codes
            // will not verify.
            get { return 184; }
        }

        // a seed value used in the two factor activation scheme (the trigger code)
        public static int TriggerCodeSeed
        {
            // Must match the trigger code seed on the server for two-factor activation to produce
            // matching codes.
            get { return 36464; }
        }

        #endregion

        // The location "AppData\Common" is not guaranteed to exist, you must ensure that this folder exists before using it as a path!
        internal static string ApplicationDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QUAVIREX"); }
        }

        // This value must be a valid, existing Product in the Software Key System! (SoftwareKey.com Web Portal)
        internal static int ThisProductID
        {
            get { return 437104; }
        }

        // Determine the version of this executable file, make sure the Product (SoftwareKey.com Web Portal) is configured to match!
        internal static string ThisProductVersion
        {
            // Read from the running assembly's file version, so changing that version changes what
            // the server is asked to match.
            get { return IOHelper.GetAssemblyFileVersion(Assembly.GetExecutingAssembly()); }
        }

        private const string PATH_REGISTRY_LOCATION = @"Software\QUAVIREX Software";
        private static string _LicenseFilePath = "";

        /// <summary>
        /// A new list is built on each read; the alias keeps a copy of the license in the current
        /// user's registry.
        /// </summary>
        internal static List<LicenseAlias> Aliases
        {
            get
            {
                return new List<LicenseAlias>(new[]
                {
                    new LicenseWindowsRegistryAlias(@"Software\QUAVIREX Software\License", EncryptionKey, true, RegistryHive.CurrentUser, "StandAloneMotionMonitorLicense")
                });
            }

        }

        public static string LicenseFilePath
        {
            get 
            {
                // With no path set, the file goes in the shared application data folder, which may
                // not exist yet.
                if (String.IsNullOrEmpty(_LicenseFilePath))
                {
                    return Path.Combine(ApplicationDirectory, "StandAloneMotionMonitorLicense.lfx");
                }
                else
                {
                    return _LicenseFilePath;
                }
            }
            set
            {               
                // The setter takes a folder and appends the file name, so the getter returns a
                // full file path and not the folder that was passed in.
                _LicenseFilePath = Path.Combine(value, "StandAloneMotionMonitorLicense.lfx");
            }
        }

        // Location of file for saving various util action progress, e.g. launching a browser, inserting a pendrive
        // This is not the License File; it has changed to a user-specific location to avoid permissions issues for administrator accounts
        // on systems with UAC enabled.
        public static string ManualActionSessionStateFilePath
        {
            // Named after the executable, for example a host "Monitor.exe" gives
            // "MonitorManualAction.xml" in local application data. While this file exists,
            // LicenseCheck always opens the management dialog.
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location) + "ManualAction.xml");
            }
        }

        public static string PathRegistryValue
        {
            get
            {
                // OpenSubKey returns null when the key is missing, so this getter throws until the
                // setter has created the key.
                return (string)Registry.CurrentUser.OpenSubKey(PATH_REGISTRY_LOCATION).GetValue("LicensePath");
            }
            set
            {
                // The key is opened writable first and created only when it is missing, so writes
                // always go to a writable handle.
                RegistryKey AppRegistry = Registry.CurrentUser.OpenSubKey(PATH_REGISTRY_LOCATION, true);
                if (AppRegistry == null)
                {
                    AppRegistry = Registry.CurrentUser.CreateSubKey(PATH_REGISTRY_LOCATION);
                }
                AppRegistry.SetValue("LicensePath", value);
            }
        }


        #region Semaphore Specific Constants

        internal static string NetworkSemaphorePrefix { get { return "sema"; } }

        #endregion

        #region Network Fresh Evaluation Config Constant

        internal static int FreshEvaluationDuration { get { return 30; } }

        #endregion

        #region Refresh License Config Constants

        internal static bool RefreshLicenseAlwaysRequired { get { return false; } }
        internal static int RefreshLicenseAttemptFrequency { get { return 7; } }
        internal static int RefreshLicenseRequireFrequency { get { return 0; } }
        /// <summary>
        /// True here because the attempt frequency is 7; setting all three values to false or zero
        /// turns refresh off.
        /// </summary>
        internal static bool RefreshLicenseEnabled { get { return RefreshLicenseAlwaysRequired || RefreshLicenseAttemptFrequency != 0 || RefreshLicenseRequireFrequency != 0; } }

        #endregion

        #region RuntimeBackdateDetection Config Constants

        /// <summary>
        /// Clock changes backwards up to 300 seconds, five minutes, are tolerated before being
        /// treated as backdating.
        /// </summary>
        internal static int RuntimeBackdateThresholdSeconds { get { return 300; } }

        #endregion

        #region Time Limited Warning Count Down Day Constant

        internal static int TimeLimitedWarningDays { get { return 7; } }


        #endregion
    }
}
