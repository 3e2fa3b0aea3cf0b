using MultiSyncLibraryManaged;
using Xunit;

namespace Base.Tests
{
    public class SyncManagerTests
    {
        [Fact]
        public void StartSyncsTheTimingBusAndStopStopsIt()
        {
            using (ManagedSyncManager sync = new ManagedSyncManager())
            {
                Assert.Equal(MELREMEXSyncError.MELREMEXSyncError_OK, sync.Start());
                Assert.Equal(MELREMEXSyncMessage.MELREMEXSyncMessage_OK, sync.GetSyncStatus());
                Assert.True(sync.IsTimingBusConnected());

                Assert.Equal(MELREMEXSyncError.MELREMEXSyncError_OK, sync.Stop());
                Assert.Equal(MELREMEXSyncMessage.MELREMEXSyncMessage_STOPPED, sync.GetSyncStatus());
            }
        }
    }
}
