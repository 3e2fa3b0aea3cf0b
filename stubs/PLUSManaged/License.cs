// Stand-in for com.softwarekey.Client.Licensing.License: the licence a product reads from its licence
// file. With no licence server and no key, no licence file can be read or validated: loading,
// validation and refresh always fail with an error, and every licence value stays empty (id 0,
// no product option, no dates, no feature bits).
using System;
using System.Collections.Generic;
using System.IO;
using com.softwarekey.Client.Gui;

namespace com.softwarekey.Client.Licensing
{
    public class License
    {
        public License(AuthorEncryptionKey encryptionKey, List<LicenseAlias> aliases)
        {
            EncryptionKey = encryptionKey;
            Aliases = aliases;
        }

        public AuthorEncryptionKey EncryptionKey { get; }

        public List<LicenseAlias> Aliases { get; }

        public LicenseError LastError { get; set; } = new LicenseError(LicenseError.None);

        public int LicenseID { get; private set; }

        /// <summary>The product option the licence was issued for; 0 when none is loaded.</summary>
        public int ProductOptionID { get; private set; }

        public DateTime UserDefinedDate1 { get; private set; } = DateTime.MinValue;

        public int UserDefinedNumber1 { get; private set; }

        public int UserDefinedNumber3 { get; private set; }

        public string UserDefinedString1 { get; private set; } = string.Empty;

        /// <summary>
        /// Reads the licence file. No file can be verified without the licence server's key, so
        /// this fails: LastError says whether the file was missing or not valid.
        /// </summary>
        public bool LoadFile(string path)
        {
            LastError = new LicenseError(File.Exists(path) ? LicenseError.LicenseInvalid : LicenseError.LicenseNotFound);
            return false;
        }

        /// <summary>
        /// Checks the loaded licence; with none loaded the licence is not valid.
        /// </summary>
        public virtual bool Validate()
        {
            LastError = new LicenseError(LicenseError.LicenseInvalid);
            return false;
        }

        /// <summary>
        /// Asks the licence server to refresh the licence; the server refuses.
        /// </summary>
        public bool RefreshLicense()
        {
            LastError = new LicenseError(LicenseError.ServerRefused);
            return false;
        }

        /// <summary>
        /// Asks the licence server for the support end date of a licence id; the server refuses,
        /// so no date is known (DateTime.MinValue).
        /// </summary>
        public static DateTime LookupSupportExpiration(int licenseId)
        {
            return DateTime.MinValue;
        }
    }
}
