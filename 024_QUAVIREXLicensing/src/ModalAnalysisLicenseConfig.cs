using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

using com.softwarekey.Client.Config;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Utils;

using Microsoft.Win32;

namespace QUAVIREX.Licensing
{
	/// <summary>
	/// Contains application partner and license keys for SoftwareKey integration.
	/// </summary>
	public static class ModalAnalysisLicenseConfig
	{
		/// <summary>
		/// Gets the application partner (encryption) key.
		/// </summary>
		public static AuthorEncryptionKey EncryptionKey
		{
			get
			{
				String replacementKey = "YOUR_ENVELOPE_KEY";
				String partnerKeyHash = "YOUR_ENVELOPE";

				return new AuthorEncryptionKey(replacementKey, partnerKeyHash, false);
			}
		}

		/// <summary>
		/// Gets the IV for manual action.
		/// </summary>
		internal static string ManualActionIV
		{
			get { return "YOUR_MANUAL_ACTION_IV"; }
		}

		/// <summary>
		/// Gets the product key for manual action.
		/// </summary>
		internal static string ManualActionKey
		{
			get { return "YOUR_MANUAL_ACTION_KEY"; }
		}

		/// <summary>
		/// Gets the second key used when registering the application license.
		/// </summary>
		public static int RegKey2Seed { get { return 184; } }

		/// <summary>
		/// Gets the number that is combined with the license's registration data to generate a registration trigger code for the license.
		/// </summary>
		public static int TriggerCodeSeed { get { return 36464; } }

		/// <summary>
		/// Gets the path where license files are located.
		/// </summary>
		internal static String ApplicationDirectory
		{
			// License files live in a shared per-machine folder rather than per user, so every
			// account on the computer sees the same license file.
			get { return Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QUAVIREX"); }
		}


		/// <summary>
		/// Gets the Product ID of this application.
		/// </summary>
		internal static int ThisProductID
		{
			get
			{
                return 448312;
			}
		}

		/// <summary>
		/// Gets the version number of this application.
		/// </summary>
		internal static String ThisProductVersion
		{
			get
			{
                return IOHelper.GetAssemblyFileVersion(Assembly.GetExecutingAssembly());
            }
		}

		/// <summary>
		/// Gets the list of license aliases used by the application.
		/// </summary>
		internal static List<LicenseAlias> Aliases
		{
			get
			{
				// A new list is built on each read, so callers can change it without affecting
				// later reads. The registry alias sits under the same key as LicensePath but in
				// its own License subkey.
				return new List<LicenseAlias>
				{
					new LicenseWindowsRegistryAlias(PATH_REGISTRY_LOCATION + "\\License", EncryptionKey, true, RegistryHive.CurrentUser, "ModalAnalysisLicense")
				};
			}
		}

		/// <summary>
		/// Gets and sets the location of the license file.
		/// </summary>
		public static string LicenseFilePath
		{
			get
			{
				// An empty backing field means no folder was ever assigned, so the default file in
				// ApplicationDirectory is used.
				if (string.IsNullOrEmpty(_LicenseFilePath))
				{
					return Path.Combine(ApplicationDirectory, "ModalAnalysisLicense.lfx");
				}
				else
				{
					return _LicenseFilePath;
				}
			}
			// The setter takes a folder, not a file name. Setting "D:\Lic" makes the getter return
			// "D:\Lic\ModalAnalysisLicense.lfx". A null value makes Path.Combine throw.
			set { _LicenseFilePath = Path.Combine(value, "ModalAnalysisLicense.lfx"); }
		}

		/// <summary>
		/// Gets and sets the location of the manual action session state file.
		/// </summary>
		public static String ManualActionSessionStateFilePath
		{
			get
			{
				// The file name comes from the executing assembly. For "Foo.dll" the path is
				// LocalApplicationData\FooManualAction.xml, so each assembly keeps its own session
				// file per user.
				return Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location) + "ManualAction.xml");
			}
		}

		private static string _LicenseFilePath = "";

		private const String PATH_REGISTRY_LOCATION = @"Software\QUAVIREX Software";

		public static String PathRegistryValue
		{
			get
			{
				// If the key is missing this returns null, and so does a missing LicensePath
				// value.
				RegistryKey rk = Registry.CurrentUser.OpenSubKey(PATH_REGISTRY_LOCATION);
				return rk == null ? null : (String)rk.GetValue("LicensePath");
			}
			set
            {
				// The key is opened writable because SetValue fails on a read-only handle.
				RegistryKey rk = Registry.CurrentUser.OpenSubKey(PATH_REGISTRY_LOCATION, true);
				if(rk == null)
                {
					// CreateSubKey builds any missing parents, so the first save works on a fresh
					// user profile.
					rk = Registry.CurrentUser.CreateSubKey(PATH_REGISTRY_LOCATION);
                }
				rk.SetValue("LicensePath", value);
            }
		}


		/// <summary>
		/// Gets the network semaphore prefix for network licenses.
		/// </summary>
		internal static String NetworkSemaphorePrefix { get { return "sema"; } }

		/// <summary>
		/// Gets the number of days the fresh evaluation remains valid for.
		/// </summary>
		internal static int FreshEvaluationDuration { get { return 30; } }

		/// <summary>
		/// Gets a value indicating if a license refresh is always required.
		/// </summary>
		internal static bool RefreshLicenseAlwaysRequired { get { return false; } }

		/// <summary>
		/// Gets the number of days that a license refresh should be attempted.
		/// </summary>
		internal static int RefreshLicenseAttemptFrequency { get { return 7; } }

		/// <summary>
		/// Gets a value indicating if license refreshes are enabled.
		/// </summary>
		internal static bool RefreshLicenseEnabled { get { return RefreshLicenseAlwaysRequired || RefreshLicenseAttemptFrequency != 0 || RefreshLicenseRequireFrequency != 0; } }

		/// <summary>
		/// Gets the number of days that a license refresh is required.
		/// </summary>
		internal static int RefreshLicenseRequireFrequency { get { return 0; } }

		/// <summary>
		/// Gets the seconds used to determine if a system time change is great enough.
		/// </summary>
		internal static int RuntimeBackdateThresholdSeconds { get { return 300; } }

		/// <summary>
		/// Gets the number of days a time limited license license can be used.
		/// </summary>
		internal static int TimeLimitedWarningDays { get { return 7; } }
	}
}
