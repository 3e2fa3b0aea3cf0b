/*
 * Defines named integer status codes for sync operations, with zero meaning success.
 */
namespace MultiSyncLibraryManaged {
    // MultiSyncLibraryManaged_v90.MELREMEXSyncMessage
    public enum MELREMEXSyncMessage {
        MELREMEXSyncMessage_UNKNOWN_ERROR = 10,
        MELREMEXSyncMessage_NOT_INITIALIZED = 9,
        MELREMEXSyncMessage_BUS_RESET = 8,
        MELREMEXSyncMessage_NOT_ENOUGH_DEVICES = 7,
        MELREMEXSyncMessage_DEVICE_ERROR = 6,
        MELREMEXSyncMessage_THREAD_ERROR = 5,
        MELREMEXSyncMessage_NOMASTER = 4,
        MELREMEXSyncMessage_SYNCING = 3,
        MELREMEXSyncMessage_STOPPED = 2,
        MELREMEXSyncMessage_STARTED = 1,
        /// <summary>
        /// Explicit values fix each number regardless of the descending declaration order, so an
        /// unset value defaults to OK.
        /// </summary>
        MELREMEXSyncMessage_OK = 0
    }
}
