using System;

namespace LorraRex
{
    /// <summary>
    /// Which operating system the process runs on (Mono reports Unix on Linux).
    /// </summary>
    public static class PlatformHelper
    {
        public static bool IsLinux()
        {
            return Environment.OSVersion.Platform == PlatformID.Unix;
        }

        public static bool IsWindows()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT;
        }
    }
}
