using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    #region delegate typedefs
        [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
        public unsafe delegate void ManagedCameraEventCallbackDelegate( void* data );
    #endregion

    #region C# delegate

        // Callback for images delivered by the camera
        public delegate void ImageEventCallback( ManagedImage image );

        // Callback invoked with the data of a camera event
        public delegate void ManagedCameraEventCallback( ManagedEventCallbackData data );

        // This is the structure used to store event data in a public way for the managed
        // callback function
        public class ManagedEventCallbackData{

            public string EventName;
            public UInt64 EventID;
            public UInt64 EventTimestamp;
        };

        // Structure used to store user selected event, as well as a callback function for
        // when the event occurs.
        public class ManagedEventOptions
        {
            public ManagedCameraEventCallback EventCallbackFcn;
            public string EventName;
        };

        // Structure used to store the event data in unmanaged space
        public struct NativeEventStruct {

            public unsafe FlyCapture2.EventOptions* ptr;
        };

    #endregion

    // Wrapper around FlyCapture2::CameraBase
    public abstract partial class ManagedCameraBase : IDisposable
    {
        /// <summary>
        /// Adopts an external native camera; m_isLocal false marks that this wrapper does not own
        /// it.
        /// </summary>
        public unsafe void SetCamera(System.IntPtr otherCamera)
        {
            m_pNativeCamBase = (FlyCapture2.CameraBase*)(void*)otherCamera;
            m_isLocal = false;
        }

        public virtual  void Connect( ManagedMELREMEXGuid mgdMELREMEXGuid )
        {

        }

        public virtual void SetProperty( CameraProperty camProperty )
        {
            SetProperty( camProperty,
                         false );
        }

        public virtual void WriteRegister( UInt32 address, UInt32 value )
        {
            WriteRegister( address,
                           value,
                           false );
        }

        /// <summary>
        /// Copies the native char string into a managed string, so nothing native is kept.
        /// </summary>
        static public unsafe string GetRegisterString( uint registerVal )
        {
            string stringVal = new string( FlyCapture2.CameraBase.GetRegisterString( registerVal ) );
            return stringVal;
        }

        // Constructor 
        protected ManagedCameraBase() 
        {
            m_specificInternalCameraEvents = new Dictionary<ManagedEventOptions, NativeEventStruct>();
            m_allInternalCameraEvents = new Dictionary<ManagedEventOptions, NativeEventStruct>();

        }


        // Message Handler function used for events, event describes camera event.
        protected unsafe void OnNativeCameraEventCallback(void* pCallbackData)
        {
            ManagedEventCallbackData mgdData = null;
            FlyCapture2.EventCallbackData* nativeData = (FlyCapture2.EventCallbackData*)pCallbackData;

            mgdData = new ManagedEventCallbackData();

            // Event name stays null when the native pointer is null; such events then match only
            // specific registrations whose name is also null.
            if (nativeData->eventName != (SByte*)0){

                mgdData.EventName = new string(nativeData->eventName);
            }

            mgdData.EventID = nativeData->eventID;
            mgdData.EventTimestamp = nativeData->eventTimestamp;

            
            // Specific registrations fire only on an exact name match; all-event registrations
            // below fire for every event, so one handler can run twice if registered in both.
            if (m_specificInternalCameraEvents.Count > 0){

                //specific events registered
                foreach (KeyValuePair<ManagedEventOptions, NativeEventStruct> kvp in m_specificInternalCameraEvents){

                    //specific events registered, need to check the name
                    if (kvp.Key.EventName == mgdData.EventName){

                        // Callbacks run on the native callback thread, and an exception from one
                        // stops the rest.
                        kvp.Key.EventCallbackFcn(mgdData);
                    }
                }
            }

            if (m_allInternalCameraEvents.Count > 0){

                foreach (KeyValuePair<ManagedEventOptions, NativeEventStruct> kvp in m_allInternalCameraEvents){

                    // any event registered, don't need to check name 
                    kvp.Key.EventCallbackFcn(mgdData);
                }
            }

            return;
        }

        private void Destroy()
        {
        }

        #region IDisposable Members
        protected virtual void
        Dispose( Boolean bDisposing )
        {
            if (bDisposing)
            {
                Destroy();
            }
        }
        public void Dispose()
        {
            // Dispose
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        #endregion 

        unsafe protected FlyCapture2.CameraBase* m_pNativeCamBase;
        protected bool m_isLocal;

        // callback image event
        protected ImageEventCallback m_externalDelegate;
        protected ImageCallbackDelegate m_internalDelegate;

        // callback camera event
        protected ManagedCameraEventCallbackDelegate m_internalCameraEventDelegate;
        /// <summary>
        /// Holds the delegate pointer so the handler can still be removed during teardown.
        /// </summary>
        protected IntPtr m_p;                 //pointer to delegate - needed for remove handler at time of destructor.

        // collection of pointers of event structures
        protected Dictionary<ManagedEventOptions, NativeEventStruct> m_specificInternalCameraEvents;
        protected Dictionary<ManagedEventOptions, NativeEventStruct> m_allInternalCameraEvents;
    }

}
// End of FlyCapture2
