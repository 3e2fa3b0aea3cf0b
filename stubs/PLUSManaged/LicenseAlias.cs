// Stand-in for com.softwarekey.Client.Licensing.LicenseAlias: a second place a licence copy is kept.
namespace com.softwarekey.Client.Licensing
{
    public abstract class LicenseAlias
    {
    }
}
