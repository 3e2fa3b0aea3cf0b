// Stand-in for com.softwarekey.Client.Utils.IOHelper: the file version of an assembly.
using System.Diagnostics;
using System.Reflection;

namespace com.softwarekey.Client.Utils
{
    public static class IOHelper
    {
        public static string GetAssemblyFileVersion(Assembly assembly)
        {
            return FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
        }
    }
}
