/*
 * Splits a 32-bit status word into two flags and an error code once, in the private constructor
 * reached through FromRawStatus, and stores a ready-made message so that reading the properties
 * later does no further work.
 */
namespace IxveTo.Sdk
{
    /// <summary>
    /// Decodes the autosave storage status field.
    /// </summary>
    public sealed class AutosaveStorageStatus
    {
        private AutosaveStorageStatus(uint rawStatus)
        {
            RawStatus = rawStatus;
            // Bit 31 means storage is full and bit 30 means auto-delete failed, while the low 16
            // bits hold the error code. For example, 0xC0000005 sets both flags and gives code 5.
            // Bits 16 to 29 are ignored.
            IsStorageFull = (rawStatus & 0x80000000u) == 0x80000000u;
            AutoDeleteFailed = (rawStatus & 0x40000000u) == 0x40000000u;
            ErrorCode = rawStatus & 0xFFFFu;
            Message = BuildMessage(IsStorageFull, AutoDeleteFailed, ErrorCode);
        }

        public uint RawStatus { get; }

        public bool IsStorageFull { get; }

        public bool AutoDeleteFailed { get; }

        public uint ErrorCode { get; }

        /// <summary>
        /// HasWarning follows only the full flag.
        /// </summary>
        public bool HasWarning => IsStorageFull;

        public string Message { get; }

        public static AutosaveStorageStatus FromRawStatus(uint rawStatus)
        {
            return new AutosaveStorageStatus(rawStatus);
        }

        private static string BuildMessage(bool isStorageFull, bool autoDeleteFailed, uint errorCode)
        {
            // When storage is not full, the message is empty, even if bit 30 or the error code is
            // set.
            if (!isStorageFull)
            {
                return string.Empty;
            }

            if (!autoDeleteFailed)
            {
                return $"Autosave storage is full. Error code: {errorCode}.";
            }

            return $"Autosave storage is full and auto-delete could not free enough space. Error code: {errorCode}.";
        }
    }
}
