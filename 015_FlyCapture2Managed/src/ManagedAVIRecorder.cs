/*
 * Holds a pointer to a native FlyCapture2.AVIRecorder and supplies the dispose path: Dispose()
 * runs Dispose(true), which calls Destroy, then suppresses finalization, while Dispose(false)
 * releases nothing here.
 */
using System;

namespace FlyCapture2Managed
{
   // Wrapper around FlyCapture2::AVIRecorder
   public partial class ManagedAVIRecorder : IDisposable
   {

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

      unsafe FlyCapture2.AVIRecorder* m_pAVIRecorder;
   }

}
// End of FlyCapture2
