using System;

using com.softwarekey.Client.Gui;
using LorraRex;

namespace QUAVIREX.Licensing
{
	/// <summary>
	/// The licence of the stand-alone Motion Monitor software, read from StandAloneMotionMonitorLicenseConfig.LicenseFilePath.
	/// </summary>
	public class StandAloneMotionMonitorLicense : QUAVIREXLicense
	{
		private StandAloneMotionMonitorLicense(QUAVIREX_log logger)
			: base(StandAloneMotionMonitorLicenseConfig.EncryptionKey, StandAloneMotionMonitorLicenseConfig.Aliases, StandAloneMotionMonitorLicenseConfig.LicenseFilePath, MALicenseTypes.Invalid, logger)
		{
		}

		public static StandAloneMotionMonitorLicense CreateNewLicense(LicensingGui gui, QUAVIREX_log logger = null)
		{
			return new StandAloneMotionMonitorLicense(logger);
		}

		public static string LoadManualActionSessionState()
		{
			return LoadSessionState(StandAloneMotionMonitorLicenseConfig.ManualActionSessionStateFilePath);
		}

		public static void SaveManualActionSessionState(string contents)
		{
			SaveSessionState(StandAloneMotionMonitorLicenseConfig.ManualActionSessionStateFilePath, contents);
		}

		/// <summary>
		/// After the management dialog completed an action, the licence is read and validated again.
		/// </summary>
		public static void PostProcessingUpdates(ref StandAloneMotionMonitorLicense license, ref LicensingGui gui, ref LicenseManagementActionCompleteEventArgs e, out bool licenseValid)
		{
			licenseValid = license.InitializeLicense();
		}
	}
}
