/*
 * Pairs a library read-stream header with a managed byte array that receives image data. The
 * constructor initialises the header, pins the array and stores its address and length there;
 * Dispose or the finalizer frees whichever handles remain.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace FastecImaging
{
    public class FastecRxBuffer : IDisposable
    {
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "SDK naming")]
        public Fastec.FI_READ_STREAM header;

        GCHandle header_gch;
        GCHandle image_gch;

        private bool _isDisposed;

        public FastecRxBuffer(int size)
        {
            // A non-zero result throws before the array is allocated or pinned.
            if (Fastec.FI_read_stream_init(ref header, Fastec.FI_READ_STREAM_Size()) != 0)
            {
                throw new FastecException("FI_read_stream_init() fails (library version mis-match?)");
            }

            ImageData = new byte[size];
            // The array is pinned so the address in header.buffer stays valid until UnpinImage or
            // Dispose frees the handle.
            image_gch = GCHandle.Alloc(ImageData, GCHandleType.Pinned);
            header.buffer = image_gch.AddrOfPinnedObject();
            header.size = (ulong)size;
        }

        ~FastecRxBuffer()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Handles are freed whether or not disposing is true; both paths mark the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._isDisposed)
            {
                if (header_gch.IsAllocated) header_gch.Free();
                if (image_gch.IsAllocated) image_gch.Free();
            }
            this._isDisposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public IntPtr PinHeader()
        {
            // Repeated calls return the existing pinned address rather than allocating a second
            // handle.
            if (header_gch.IsAllocated)
            {
                return header_gch.AddrOfPinnedObject();
            }

            header_gch = GCHandle.Alloc(header, GCHandleType.Pinned);
            return header_gch.AddrOfPinnedObject();
        }

        public void UnpinHeader()
        {
            if (header_gch.IsAllocated)
            {
                // Copies the pinned object back into the field so values written through the
                // pointer are kept.
                header = (Fastec.FI_READ_STREAM)header_gch.Target;
                header_gch.Free();
            }
        }
        /// <summary>
        /// Afterwards header.buffer may point at a moved array.
        /// </summary>
        public void UnpinImage()
        {
            if (image_gch.IsAllocated) image_gch.Free();
        }

        public byte[] ImageData { get; private set; }
    }
}
