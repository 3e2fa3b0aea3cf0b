/*
 * Queries WMI for a system driver named PGRUSBCam and, if one is registered, reads the product
 * version of its binary file.
 */
using System.Diagnostics;
using System.IO;
using System.Management;

namespace LorraRex
{
    public static class DriverChecks
    {
        /// <summary>
        /// Checks to see if the camera's USB driver is installed and reads its version
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static bool CheckPointGreyUsbDriver(out string version)
        {
            version = null;

            ManagementObjectSearcher driverSearcher = new ManagementObjectSearcher(new SelectQuery("Win32_SystemDriver") { Condition = "Name = 'PGRUSBCam'" });
            ManagementObjectCollection collection = driverSearcher.Get();

            // The return value shows only whether the driver is registered. The version stays null
            // when the file is missing or its version information cannot be read.
            if (collection.Count > 0)
            {
                // Only the first driver returned is examined, because every path through the loop
                // body ends in a break.
                foreach (ManagementObject driver in collection)
                {
                    string pathwayName = driver["PathName"].ToString();
                    if (!File.Exists(pathwayName))
                    {
                        break;
                    }
                    try
                    {
                        FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(pathwayName);
                        version = fileInfo.ProductVersion;
                        break;
                    }
                    catch
                    {
                        break;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
