using System;

using com.softwarekey.Client.Gui;
using LorraRex;

namespace QUAVIREX.Licensing
{
	/// <summary>
	/// The licence of the stand-alone Modal Analysis software, read from ModalAnalysisLicenseConfig.LicenseFilePath.
	/// </summary>
	public class ModalAnalysisLicense : QUAVIREXLicense
	{
		private ModalAnalysisLicense(QUAVIREX_log logger)
			: base(ModalAnalysisLicenseConfig.EncryptionKey, ModalAnalysisLicenseConfig.Aliases, ModalAnalysisLicenseConfig.LicenseFilePath, MALicenseTypes.None, logger)
		{
		}

		public static ModalAnalysisLicense CreateNewLicense(LicensingGui gui, QUAVIREX_log logger = null)
		{
			return new ModalAnalysisLicense(logger);
		}

		public static string LoadManualActionSessionState()
		{
			return LoadSessionState(ModalAnalysisLicenseConfig.ManualActionSessionStateFilePath);
		}

		public static void SaveManualActionSessionState(string contents)
		{
			SaveSessionState(ModalAnalysisLicenseConfig.ManualActionSessionStateFilePath, contents);
		}

		/// <summary>
		/// After the management dialog completed an action, the licence is read and validated again.
		/// </summary>
		public static void PostProcessingUpdates(ref ModalAnalysisLicense license, ref LicensingGui gui, ref LicenseManagementActionCompleteEventArgs e, out bool licenseValid)
		{
			licenseValid = license.InitializeLicense();
		}
	}
}
