/*
 * Wraps a native sync manager object in a managed, disposable class. The constructor allocates and
 * constructs the native object and keeps only its pointer. Each public call forwards that pointer
 * to a Module1 function. Error and status results go through a Translate overload, which maps the
 * native enum onto the managed one by name. Dispose destroys and frees the native object and
 * clears the pointer, so calls belong between construction and Dispose.
 */
using System;
using System.Runtime.InteropServices;
using MultiSyncLibrary;

namespace MultiSyncLibraryManaged
{
    /// <summary>
    /// Managed counterpart of the native error codes. UNKNOWN_ERROR also receives any native value
    /// that Translate has no case for.
    /// </summary>
    public enum MELREMEXSyncError
    {
        MELREMEXSyncError_OK,
        MELREMEXSyncError_FAILED,
        MELREMEXSyncError_ALREADY_STARTED,
        MELREMEXSyncError_ALREADY_STOPPED,
        MELREMEXSyncError_UNKNOWN_ERROR
    }

    /// <summary>
    /// Managed counterpart of the native status messages. As with errors, unmatched native values
    /// come back as UNKNOWN_ERROR.
    /// </summary>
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
        MELREMEXSyncMessage_NOT_INITIALIZED,	
        MELREMEXSyncMessage_UNKNOWN_ERROR	
    }

    public class ManagedSyncManager : IDisposable
    {
        // Constructor of ManagedSyncManager.
        public unsafe ManagedSyncManager() 
        { 
            SyncManager* pMemory = (SyncManager*)Module1.@new(4u);
            // Stays false if ConstructSyncManager throws, so the finally block frees the raw
            // memory. On success, ownership of the memory passes to m_pSyncManager.
            bool constructed = false;
            try
            {
                // If the allocation returned null, nothing is constructed and the pointer stays
                // null.
                m_pSyncManager = pMemory != null ? Module1.ConstructSyncManager(pMemory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(pMemory);
                }
            }
        }

        private unsafe void Cleanup()
        {
            if (m_pSyncManager != null)
            {
                // The destroy step runs before delete, so the native object tears down its state
                // before its memory is released. Nulling the field afterwards turns a repeated
                // Cleanup into a no-op.
                SyncManager* pTemp = m_pSyncManager;
                Module1.DestroySyncManager(pTemp);
                Module1.delete(pTemp);
                m_pSyncManager = null;
            }
        }

        // Access methods of ManagedSyncManager.
        public unsafe MELREMEXSyncError Start()
        {
            // The native result is translated case by case rather than cast, so the managed values
            // do not depend on the native enum's numbering.
            return Translate(Module1.Start(m_pSyncManager));
        }

        public unsafe MELREMEXSyncError Stop()
        {
            return Translate(Module1.Stop(m_pSyncManager));
        }

        public unsafe MELREMEXSyncError RescanMasterTimingBus()
        {
            return Translate(Module1.RescanMasterTimingBus(m_pSyncManager));
        }

        public unsafe MELREMEXSyncMessage GetSyncStatus()
        {
            // For example, native NOMASTER comes back as managed NOMASTER. Any native message with
            // no case comes back as UNKNOWN_ERROR.
            return Translate(Module1.GetSyncStatus(m_pSyncManager));		
        }

        public unsafe double GetTimeSinceSynced()
        {
            return Module1.GetTimeSinceSynced(m_pSyncManager);
        }

        /// <summary>
        /// U1 marshals the result as a one-byte boolean for interop callers; the same holds for the
        /// other bool methods below.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsTimingBusConnected()
        {
            return Module1.IsTimingBusConnected(m_pSyncManager);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool EnableCrossPCSynchronization()
        {
            return Module1.EnableCrossPCSynchronization(m_pSyncManager);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool DisableCrossPCSynchronization()
        {
            return Module1.DisableCrossPCSynchronization(m_pSyncManager);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool QueryCrossPCSynchronizationSetting()
        {
            return Module1.QueryCrossPCSynchronizationSetting(m_pSyncManager);
        }

        // Private implementation of ManagedSyncManager.
        private MELREMEXSyncError Translate(MultiSyncLibrary.MELREMEXSyncError error)
        {
            switch (error)
            {
                case MultiSyncLibrary.MELREMEXSyncError.MELREMEXSyncError_OK:
                    return MELREMEXSyncError.MELREMEXSyncError_OK;

                case MultiSyncLibrary.MELREMEXSyncError.MELREMEXSyncError_FAILED:
                    return MELREMEXSyncError.MELREMEXSyncError_FAILED;

                case MultiSyncLibrary.MELREMEXSyncError.MELREMEXSyncError_ALREADY_STARTED:
                    return MELREMEXSyncError.MELREMEXSyncError_ALREADY_STARTED;

                case MultiSyncLibrary.MELREMEXSyncError.MELREMEXSyncError_ALREADY_STOPPED:
                    return MELREMEXSyncError.MELREMEXSyncError_ALREADY_STOPPED;

                // Catches every native code without a case here, including numeric values outside
                // the named members. For example, a native UNKNOWN_ERROR lands here and keeps its
                // meaning.
                default:
                    return MELREMEXSyncError.MELREMEXSyncError_UNKNOWN_ERROR;
            }
        }

        private MELREMEXSyncMessage Translate(MultiSyncLibrary.MELREMEXSyncMessage message)
        {
            switch (message)
            {
                case MultiSyncLibrary.MELREMEXSyncMessage.MELREMEXSyncMessage_OK:				
                    return MELREMEXSyncMessage.MELREMEXSyncMessage_OK;

                case MultiSyncLibrary.MELREMEXSyncMessage.MELREMEXSyncMessage_STARTED:		
                    return MELREMEXSyncMessage.MELREMEXSyncMessage_STARTED;

                case MultiSyncLibrary.MELREMEXSyncMessage.MELREMEXSyncMessage_STOPPED:			
                    return MELREMEXSyncMessage.MELREMEXSyncMessage_STOPPED;

                case MultiSyncLibrary.MELREMEXSyncMessage.MELREMEXSyncMessage_SYNCING:		
                    return MELREMEXSyncMessage.MELREMEXSyncMessage_SYNCING;

                case MultiSyncLibrary.MELREMEXSyncMessage.MELREMEXSyncMessage_NOMASTER:		
                    return MELREMEXSyncMessage.MELREMEXSyncMessage_NOMASTER;

                case MultiSyncLibrary.MELREMEXSyncMessage.MELREMEXSyncMessage_THREAD_ERROR:	
                    return MELREMEXSyncMessage.MELREMEXSyncMessage_THREAD_ERROR;

                case MultiSyncLibrary.MELREMEXSyncMessage.MELREMEXSyncMessage_DEVICE_ERROR:	
                    return MELREMEXSyncMessage.MELREMEXSyncMessage_DEVICE_ERROR;

                case MultiSyncLibrary.MELREMEXSyncMessage.MELREMEXSyncMessage_NOT_ENOUGH_DEVICES:
                    return MELREMEXSyncMessage.MELREMEXSyncMessage_NOT_ENOUGH_DEVICES;

                case MultiSyncLibrary.MELREMEXSyncMessage.MELREMEXSyncMessage_BUS_RESET:		
                    return MELREMEXSyncMessage.MELREMEXSyncMessage_BUS_RESET;

                case MultiSyncLibrary.MELREMEXSyncMessage.MELREMEXSyncMessage_NOT_INITIALIZED:	
                    return MELREMEXSyncMessage.MELREMEXSyncMessage_NOT_INITIALIZED;

                // Same fallback as the error translation: unknown or unnamed native values become
                // UNKNOWN_ERROR.
                default:
                    return MELREMEXSyncMessage.MELREMEXSyncMessage_UNKNOWN_ERROR;
            }
        }

        // Pointer to native C++ object
        private unsafe SyncManager* m_pSyncManager;

        #region IDisposable Members

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches call Cleanup, so the native object is released whichever way this
            // method is reached.
            if (disposing)
            {
                Cleanup();
            }
            else
            {
                Cleanup();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already released the native object, so finalization of this instance is
            // suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
