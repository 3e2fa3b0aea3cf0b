// Stand-in for com.softwarekey.Client.Licensing.LicenseWindowsRegistryAlias: a licence copy kept as a
// registry value. It only records where; the stand-in reads no licence from it.
using Microsoft.Win32;

namespace com.softwarekey.Client.Licensing
{
    public class LicenseWindowsRegistryAlias : LicenseAlias
    {
        public LicenseWindowsRegistryAlias(string keyPath, AuthorEncryptionKey encryptionKey, bool encrypted, RegistryHive hive, string valueName)
        {
            KeyPath = keyPath;
            Hive = hive;
            ValueName = valueName;
        }

        public string KeyPath { get; }
        public RegistryHive Hive { get; }
        public string ValueName { get; }
    }
}
