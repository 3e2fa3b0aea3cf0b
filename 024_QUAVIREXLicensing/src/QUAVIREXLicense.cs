using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using com.softwarekey.Client.Gui;
using com.softwarekey.Client.Licensing;
using LorraRex;

namespace QUAVIREX.Licensing
{
	/// <summary>
	/// What the licences of the QUAVIREX products share: the licence is read from the product's
	/// licence file and validated by the licensing library, and its product option gives the licence
	/// type. Until a licence reads and validates, the type is the product's "no licence" type.
	/// </summary>
	public abstract class QUAVIREXLicense : License
	{
		protected QUAVIREXLicense(AuthorEncryptionKey encryptionKey, List<LicenseAlias> aliases, string licenseFilePath, MALicenseTypes noLicenseType, QUAVIREX_log logger)
			: base(encryptionKey, aliases)
		{
			_licenseFilePath = licenseFilePath;
			_noLicenseType = noLicenseType;
			_logger = logger;
			TypeOfLicense = noLicenseType;
		}

		/// <summary>
		/// The type of the licence read last; the "no licence" type while none is valid.
		/// </summary>
		public MALicenseTypes TypeOfLicense { get; private set; }

		/// <summary>
		/// Reads and validates the licence file. Returns true only for a valid licence.
		/// </summary>
		public bool InitializeLicense()
		{
			bool valid = LoadFile(_licenseFilePath) && Validate();
			TypeOfLicense = valid ? (MALicenseTypes)ProductOptionID : _noLicenseType;
			return valid;
		}

		/// <summary>
		/// Writes the licence status lines for the management dialog to the log.
		/// </summary>
		public void InitializeLicenseStatusEntries(bool licenseValid, LicensingGui gui)
		{
			_logger?.WriteDebug(GenerateLicenseStatusString(licenseValid, out int licenseId));
		}

		/// <summary>
		/// The licence id and its state ("Activated" or "Invalid"), plus the last licensing error
		/// when there is one; one line each.
		/// </summary>
		public string GenerateLicenseStatusString(bool licenseValid, out int licenseId)
		{
			licenseId = LicenseID;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("License ID: " + (LicenseID != 0 ? LicenseID.ToString() : "N/A"));
			sb.AppendLine("Status: " + (licenseValid ? "Activated" : "Invalid"));
			if (LastError.ErrorNumber != LicenseError.None)
			{
				sb.AppendLine("License Error: " + LastError.ErrorNumber);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Drops the licence read last, so the product counts as unlicensed until it is read again.
		/// </summary>
		public void UnloadLicense()
		{
			TypeOfLicense = _noLicenseType;
		}

		/// <summary>
		/// The manual action session state kept in the given file, or null when there is none.
		/// </summary>
		protected static string LoadSessionState(string path)
		{
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		/// <summary>
		/// Keeps the manual action session state in the given file; empty contents delete it.
		/// </summary>
		protected static void SaveSessionState(string path, string contents)
		{
			if (string.IsNullOrEmpty(contents))
			{
				File.Delete(path);
			}
			else
			{
				File.WriteAllText(path, contents);
			}
		}

		private readonly string _licenseFilePath;
		private readonly MALicenseTypes _noLicenseType;
		private readonly QUAVIREX_log _logger;
	}
}
