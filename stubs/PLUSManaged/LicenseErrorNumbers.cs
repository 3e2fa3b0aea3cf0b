// Stand-in for com.softwarekey.Client.Licensing.LicenseErrorNumbers: the named error numbers callers use.
namespace com.softwarekey.Client.Licensing
{
    public static class LicenseErrorNumbers
    {
        public const int None = com.softwarekey.Client.Gui.LicenseError.None;
    }
}
