/*
 * Declares the Cdecl delegate types used for native image and enumeration callbacks, and gives the
 * bus manager wrapper its GUID conversion and dispose logic. GUIDs cross the managed/native
 * boundary as four 32-bit words copied field by field. Explicit disposal calls Destroy, while the
 * finalizer-style path Dispose(false) calls ReleaseUnmanaged instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace FlyCapture2Managed
{
    #region delegate typedefs
        /// <summary>
        /// Cdecl lets a native caller invoke an instance of this delegate through a C function
        /// pointer.
        /// </summary>
        [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
        public unsafe delegate void ImageCallbackDelegate( FlyCapture2.Image* image,
                                                      void* data );

        [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
        public delegate void EnumCallback( IntPtr parameter,
                                            UInt32 serialNumber );
        #endregion

    // Wrapper around FlyCapture2::BusManager
    public partial class ManagedBusManager : IDisposable
    {

        // Convert managed MELREMEXGuid to native by copying its 4 fields.
        static internal unsafe void ConvertToNativeGuid( ManagedMELREMEXGuid mgdMELREMEXGuid,
                                                              FlyCapture2.MELREMEXGuid* melremexGuid)
        {
            // Treats the native GUID as four consecutive uints, so it assumes that layout; value0
            // lands at byte offset 0 and value3 at byte offset 12.
            uint* pNativeMELREMEXGuidNum = (uint*)melremexGuid;
            pNativeMELREMEXGuidNum[0] = mgdMELREMEXGuid.value0;
            pNativeMELREMEXGuidNum[1] = mgdMELREMEXGuid.value1;
            pNativeMELREMEXGuidNum[2] = mgdMELREMEXGuid.value2;
            pNativeMELREMEXGuidNum[3] = mgdMELREMEXGuid.value3;
        }

        //convert a native GUID to mananged GUID
        static internal unsafe void ConvertToManagedGuid( FlyCapture2.MELREMEXGuid* melremexGuid,
                                                               ManagedMELREMEXGuid mgdMELREMEXGuid )
        {
            uint* pNativeMELREMEXGuidNum = (uint*)melremexGuid;
            mgdMELREMEXGuid.value0 = pNativeMELREMEXGuidNum[0];
            mgdMELREMEXGuid.value1 = pNativeMELREMEXGuidNum[1];
            mgdMELREMEXGuid.value2 = pNativeMELREMEXGuidNum[2];
            mgdMELREMEXGuid.value3 = pNativeMELREMEXGuidNum[3];
        }

        #region IDisposable Members
        protected virtual void
        Dispose( Boolean bDisposing )
        {
            // Only explicit disposal goes through Destroy; the false branch touches just unmanaged
            // state.
            if (bDisposing)
            {
                Destroy();
            }
            else
            {
                ReleaseUnmanaged();
            }
        }
        public void Dispose()
        {
            // Dispose
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        #endregion
        unsafe FlyCapture2.BusManager* m_pBusMgr;
        /// <summary>
        /// Holding delegates in fields keeps them reachable for the life of this object.
        /// </summary>
        EnumCallback m_hCallbackDelegate;
        private List<EnumCallback> m_callbackDelegates;
    }

}
// End of FlyCapture2
