using System;
using System.IO;
using System.Linq;

namespace LorraRex
{
    public static class PerformanceInfo
    {
        /// <summary>
        /// Free space in GB (1024^3 bytes) available to the user on the drive or mount that holds
        /// path: the longest drive root that path starts with.
        /// </summary>
        public static double GetFreeDiskSpace(string path)
        {
            string fullPath = Path.GetFullPath(path);
            DriveInfo drive = DriveInfo.GetDrives()
                .Where(d => fullPath.StartsWith(d.Name, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.Name.Length)
                .First();
            return drive.AvailableFreeSpace / (double)FileHelpers.BytesPerGB;
        }
    }
}
