using System;
namespace FlyCapture2Managed
{
    // Wrapper around Camera (a subtype of CameraBase)
    public partial class ManagedCamera : ManagedCameraBase
	{
        // Constructor
        public unsafe ManagedCamera() 
        {
            // The flag stays false only if an assignment throws, in which case the finally block
            // disposes the part-built object.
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

        #region IDisposable Members

        /// <summary>
        /// Releases the camera, either explicitly or when finalized.
        /// </summary>
        /// <param name="bDisposing">equivalent to DTOR or called from DTOR</param>
        protected override void
        Dispose(Boolean bDisposing)
        {
            // Derived resources are released first; base disposal sits in finally so it runs even
            // if that release throws.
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
