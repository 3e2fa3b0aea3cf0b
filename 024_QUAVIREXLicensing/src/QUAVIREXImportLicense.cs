using System;

using com.softwarekey.Client.Gui;
using LorraRex;

namespace QUAVIREX.Licensing
{
	/// <summary>
	/// The licence of the QUAVIREX Import software, read from QUAVIREXImportLicenseConfig.LicenseFilePath.
	/// </summary>
	public class QUAVIREXImportLicense : QUAVIREXLicense
	{
		private QUAVIREXImportLicense(QUAVIREX_log logger)
			: base(QUAVIREXImportLicenseConfig.EncryptionKey, QUAVIREXImportLicenseConfig.Aliases, QUAVIREXImportLicenseConfig.LicenseFilePath, MALicenseTypes.None, logger)
		{
		}

		public static QUAVIREXImportLicense CreateNewLicense(LicensingGui gui, QUAVIREX_log logger = null)
		{
			return new QUAVIREXImportLicense(logger);
		}

		public static string LoadManualActionSessionState()
		{
			return LoadSessionState(QUAVIREXImportLicenseConfig.ManualActionSessionStateFilePath);
		}

		public static void SaveManualActionSessionState(string contents)
		{
			SaveSessionState(QUAVIREXImportLicenseConfig.ManualActionSessionStateFilePath, contents);
		}

		/// <summary>
		/// After the management dialog completed an action, the licence is read and validated again.
		/// </summary>
		public static void PostProcessingUpdates(ref QUAVIREXImportLicense license, ref LicensingGui gui, ref LicenseManagementActionCompleteEventArgs e, out bool licenseValid)
		{
			licenseValid = license.InitializeLicense();
		}
	}
}
