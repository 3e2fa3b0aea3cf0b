// Stand-in for the native MultiSyncLibrary's MELREMEXSyncMessage (the timing bus status), with the
// members the 005 wrapper translates.
namespace MultiSyncLibrary
{
    public enum MELREMEXSyncMessage
    {
        MELREMEXSyncMessage_OK,
        MELREMEXSyncMessage_STARTED,
        MELREMEXSyncMessage_STOPPED,
        MELREMEXSyncMessage_SYNCING,
        MELREMEXSyncMessage_NOMASTER,
        MELREMEXSyncMessage_THREAD_ERROR,
        MELREMEXSyncMessage_DEVICE_ERROR,
        MELREMEXSyncMessage_NOT_ENOUGH_DEVICES,
        MELREMEXSyncMessage_BUS_RESET,
        MELREMEXSyncMessage_NOT_INITIALIZED
    }
}
