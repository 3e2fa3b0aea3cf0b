using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using com.softwarekey.Client.Licensing;

using Microsoft.Win32;

namespace QUAVIREX.Licensing
{
	/// <summary>
	/// Contains application partner and license keys for SoftwareKey integration.
	/// </summary>
	public static class QUAVIREXImportLicenseConfig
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
		/// Gets the second key used when registering the application license.
		/// </summary>
		public static int RegKey2Seed { get { return 184; } }

		/// <summary>
		/// Gets the number that is combined with the license's registration data to generate a registration trigger code for the license.
		/// </summary>
		public static int TriggerCodeSeed { get { return 36464; } }

		/// <summary>
		/// Gets the list of license aliases used by the application.
		/// </summary>
		internal static List<LicenseAlias> Aliases
		{
			get
			{
				return new List<LicenseAlias>
				{
					new LicenseWindowsRegistryAlias(@"Software\QUAVIREX Software\License", EncryptionKey, true, RegistryHive.CurrentUser, "QUAVIREXImportLicense")
				};
			}
		}

		/// <summary>
		/// Gets the location of the license file, in the shared per-machine QUAVIREX folder.
		/// </summary>
		public static string LicenseFilePath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QUAVIREX", "QUAVIREXImportLicense.lfx"); }
		}

		/// <summary>
		/// Gets the location of the manual action session state file.
		/// </summary>
		public static String ManualActionSessionStateFilePath
		{
			get
			{
				return Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location) + "ManualAction.xml");
			}
		}
	}
}
