// Stand-in for the native MultiSyncLibrary's SyncManager object: the 4-byte block the 005 wrapper
// allocates and constructs through Module1. It records whether this manager started the bus.
namespace MultiSyncLibrary
{
    public struct SyncManager
    {
        /// <summary>
        /// 1 while the timing bus runs because this manager started it; the destructor stops it then.
        /// </summary>
        public int m_started;
    }
}
