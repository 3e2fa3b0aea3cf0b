using System;

namespace FlyCapture2Managed
{
    public partial class ManagedUtilities : IDisposable
    {

        /// <summary>
        /// Private constructor, so callers cannot create instances.
        /// </summary>
        private ManagedUtilities() {}

        private void Destroy()
        {
        }

        #region IDisposable Members

        /// <summary>
        /// Nothing is owned; Dispose exists only so the class can sit in a using block.
        /// </summary>
        protected virtual void
        Dispose( Boolean bDisposing )
        {
            if (bDisposing)
            {
                // We do not have any real managed CTOR/DTOR for this class.
                // We just need to make the Dispose method exist so we can
                // use C#'s "using" feature for managed utility functions.
                Destroy();
            }
        }
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        #endregion
    }

}
// End of FlyCapture2
