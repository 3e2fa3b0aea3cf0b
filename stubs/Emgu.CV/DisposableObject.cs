// Stand-in for Emgu.Util.DisposableObject: the dispose pattern that every wrapper of an OpenCV object follows.
using System;

namespace Emgu.Util
{
    public abstract class DisposableObject : IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            DisposeObject();
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases what the wrapper holds.</summary>
        protected abstract void DisposeObject();
    }
}
