// Stand-in for the native functions of the MultiSyncLibrary that the decompiled C++/CLI wrapper in
// 005 (ManagedSyncManager) calls as Module1.*: allocation, SyncManager construction/destruction and
// its members. It simulates one camera timing bus on this PC: it is always connected, syncs when
// started or rescanned, and keeps the cross-PC synchronization setting.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MultiSyncLibrary
{
    public static unsafe class Module1
    {
        #region Simulated timing bus

        private static readonly object s_lock = new object();
        private static bool s_running;
        private static Stopwatch s_sinceSynced;
        private static bool s_crossPC;

        #endregion

        #region Memory

        // operator new
        public static void* @new(uint size)
        {
            return (void*)Marshal.AllocHGlobal((int)size);
        }

        // operator delete
        public static void delete(void* memory)
        {
            Marshal.FreeHGlobal((IntPtr)memory);
        }

        #endregion

        #region SyncManager

        // SyncManager::SyncManager()
        public static SyncManager* ConstructSyncManager(SyncManager* manager)
        {
            manager->m_started = 0;
            return manager;
        }

        // SyncManager::~SyncManager(): a bus this manager started is stopped.
        public static void DestroySyncManager(SyncManager* manager)
        {
            if (manager->m_started != 0)
            {
                Stop(manager);
            }
        }

        // SyncManager::Start()
        public static MELREMEXSyncError Start(SyncManager* manager)
        {
            lock (s_lock)
            {
                if (s_running)
                {
                    return MELREMEXSyncError.MELREMEXSyncError_ALREADY_STARTED;
                }
                s_running = true;
                s_sinceSynced = Stopwatch.StartNew();
                manager->m_started = 1;
                return MELREMEXSyncError.MELREMEXSyncError_OK;
            }
        }

        // SyncManager::Stop()
        public static MELREMEXSyncError Stop(SyncManager* manager)
        {
            lock (s_lock)
            {
                manager->m_started = 0;
                if (!s_running)
                {
                    return MELREMEXSyncError.MELREMEXSyncError_ALREADY_STOPPED;
                }
                s_running = false;
                return MELREMEXSyncError.MELREMEXSyncError_OK;
            }
        }

        // SyncManager::RescanMasterTimingBus(): the running bus syncs again; a stopped one can't be scanned.
        public static MELREMEXSyncError RescanMasterTimingBus(SyncManager* manager)
        {
            lock (s_lock)
            {
                if (!s_running)
                {
                    return MELREMEXSyncError.MELREMEXSyncError_FAILED;
                }
                s_sinceSynced.Restart();
                return MELREMEXSyncError.MELREMEXSyncError_OK;
            }
        }

        // SyncManager::GetSyncStatus()
        public static MELREMEXSyncMessage GetSyncStatus(SyncManager* manager)
        {
            lock (s_lock)
            {
                return s_running ? MELREMEXSyncMessage.MELREMEXSyncMessage_OK : MELREMEXSyncMessage.MELREMEXSyncMessage_STOPPED;
            }
        }

        // SyncManager::GetTimeSinceSynced(): seconds since the bus last synced, 0 if it never has.
        public static double GetTimeSinceSynced(SyncManager* manager)
        {
            lock (s_lock)
            {
                return s_sinceSynced == null ? 0.0 : s_sinceSynced.Elapsed.TotalSeconds;
            }
        }

        // SyncManager::IsTimingBusConnected()
        public static bool IsTimingBusConnected(SyncManager* manager)
        {
            return true;
        }

        // SyncManager::EnableCrossPCSynchronization()
        public static bool EnableCrossPCSynchronization(SyncManager* manager)
        {
            lock (s_lock)
            {
                s_crossPC = true;
                return true;
            }
        }

        // SyncManager::DisableCrossPCSynchronization()
        public static bool DisableCrossPCSynchronization(SyncManager* manager)
        {
            lock (s_lock)
            {
                s_crossPC = false;
                return true;
            }
        }

        // SyncManager::QueryCrossPCSynchronizationSetting()
        public static bool QueryCrossPCSynchronizationSetting(SyncManager* manager)
        {
            lock (s_lock)
            {
                return s_crossPC;
            }
        }

        #endregion
    }
}
