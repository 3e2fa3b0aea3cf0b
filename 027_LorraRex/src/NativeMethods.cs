using System.Runtime.InteropServices;

namespace LorraRex
{
    /// <summary>
    /// Keeps Windows from sleeping during long jobs (SetThreadExecutionState). Elsewhere both calls
    /// do nothing.
    /// </summary>
    public static class NativeMethods
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        public static void PreventSleep()
        {
            if (PlatformHelper.IsWindows())
            {
                SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
            }
        }

        public static void AllowSleep()
        {
            if (PlatformHelper.IsWindows())
            {
                SetThreadExecutionState(ES_CONTINUOUS);
            }
        }
    }
}
