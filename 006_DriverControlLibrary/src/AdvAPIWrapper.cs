/*
 * Declares a P/Invoke binding to the Windows shutdown/restart call and a shutdown reason code for
 * its dwReason argument.
 */
using System;
using System.Runtime.InteropServices;

namespace DriverControlLibrary
{
    class AdvAPIWrapper
    {
        /// <summary>
        /// SetLastError lets a caller read the Win32 error via Marshal.GetLastWin32Error when this
        /// returns false.
        /// </summary>
        [DllImport("Advapi.dll", SetLastError = true)]
        internal static extern bool InitiateSystemShutdownEx(
            IntPtr lpMachineName,
            IntPtr lpMessage,
            uint dwTimeout,
            bool bForceAppsClosed,
            bool bRebootAfterShutdown,
            uint dwReason
        );

        internal static uint SHTDN_REASON_MINOR_HARDWARE_DRIVER = 0x0000000D;

    }
}
