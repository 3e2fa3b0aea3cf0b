namespace LorraRex
{
    public static class MemoryHelpers
    {
        /// <summary>
        /// True when at least megabytes MB of physical memory are available now.
        /// </summary>
        public static bool IsMemoryAvailable(int megabytes)
        {
            return (ulong)megabytes * (ulong)FileHelpers.BytesPerMB <= SystemInfoHelper.GetAvailableMemoryBytes();
        }
    }
}
