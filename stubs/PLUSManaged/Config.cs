// Stand-in for the com.softwarekey.Client.Config namespace: callers import it but use none of its types.
namespace com.softwarekey.Client.Config
{
    internal static class NamespaceDoc
    {
    }
}
