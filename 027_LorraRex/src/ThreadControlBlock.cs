using System;

namespace LorraRex
{
    /// <summary>
    /// State shared between a worker thread and the code that starts and stops it: the worker sets
    /// Active while it runs and Error when it fails, the owner sets CancelRequested to stop it.
    /// </summary>
    public class ThreadControlBlock
    {
        #region Member Variables
        private volatile bool _active;
        private volatile bool _cancelRequested;
        private volatile Exception _error;
        #endregion

        #region Properties
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public bool CancelRequested
        {
            get { return _cancelRequested; }
            set { _cancelRequested = value; }
        }

        public Exception Error
        {
            get { return _error; }
            set { _error = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Back to the state of a thread not yet started: not active, no cancel, no error.
        /// </summary>
        public void Reset()
        {
            _active = false;
            _cancelRequested = false;
            _error = null;
        }
        #endregion
    }
}
