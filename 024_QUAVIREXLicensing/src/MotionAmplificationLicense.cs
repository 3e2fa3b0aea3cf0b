using System;

using com.softwarekey.Client.Gui;
using LorraRex;

namespace QUAVIREX.Licensing
{
	/// <summary>
	/// The licence of the Motion Amplification software, read from MotionAmplificationLicenseConfig.LicenseFilePath.
	/// </summary>
	public class MotionAmplificationLicense : QUAVIREXLicense
	{
		private MotionAmplificationLicense(QUAVIREX_log logger)
			: base(MotionAmplificationLicenseConfig.EncryptionKey, MotionAmplificationLicenseConfig.Aliases, MotionAmplificationLicenseConfig.LicenseFilePath, MALicenseTypes.Unlicensed, logger)
		{
		}

		public static MotionAmplificationLicense CreateNewLicense(LicensingGui gui, QUAVIREX_log logger = null)
		{
			return new MotionAmplificationLicense(logger);
		}

		public static string LoadManualActionSessionState()
		{
			return LoadSessionState(MotionAmplificationLicenseConfig.ManualActionSessionStateFilePath);
		}

		public static void SaveManualActionSessionState(string contents)
		{
			SaveSessionState(MotionAmplificationLicenseConfig.ManualActionSessionStateFilePath, contents);
		}

		/// <summary>
		/// After the management dialog completed an action, the licence is read and validated again.
		/// </summary>
		public static void PostProcessingUpdates(ref MotionAmplificationLicense license, ref LicensingGui gui, ref LicenseManagementActionCompleteEventArgs e, out bool licenseValid)
		{
			licenseValid = license.InitializeLicense();
		}
	}
}
