using System;
namespace FlyCapture2Managed
{
    // Wrapper around GigECamera (a subtype of CameraBase)
    public partial class ManagedGigECamera : ManagedCameraBase
    {
        // Constructor
        public unsafe ManagedGigECamera() 
        {
            // Same guarded construction as ManagedCamera: failure before the flag is set leads to
            // base disposal.
            bool bInitializationComplete = false;
            try
            {
                m_pNativeCamBase = null;
                m_isLocal = false;

                bInitializationComplete = true;
            }
            finally
            {
                // Destroy the class if the constructor does not complete.
                if ( !bInitializationComplete )
                {
                    base.Dispose( true );
                }
            }
        }
        /// <summary>
        /// Convenience overload that passes false for the third argument.
        /// </summary>
        public void WriteGVCPRegister( UInt32 address, UInt32 value )
        {
            WriteGVCPRegister( address,
                               value,
                               false );
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the camera, either explicitly or when finalized.
        /// </summary>
        /// <param name="bDisposing">equivalent to DTOR or called from DTOR</param>
        protected override void
        Dispose(Boolean bDisposing)
        {
            // Releases the GigE-specific part first, then the base in finally so a failure still
            // cleans up the base.
            if (bDisposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    ReleaseUnmanaged();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        #endregion
    }

}
// End of FlyCapture2
