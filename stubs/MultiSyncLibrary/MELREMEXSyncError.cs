// Stand-in for the native MultiSyncLibrary's MELREMEXSyncError (the result of starting, stopping
// and rescanning the timing bus), with the members the 005 wrapper translates.
namespace MultiSyncLibrary
{
    public enum MELREMEXSyncError
    {
        MELREMEXSyncError_OK,
        MELREMEXSyncError_FAILED,
        MELREMEXSyncError_ALREADY_STARTED,
        MELREMEXSyncError_ALREADY_STOPPED
    }
}
