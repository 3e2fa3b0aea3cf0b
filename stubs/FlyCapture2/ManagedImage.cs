// Stand-in for the image calls of the camera maker's wrapper (the other half of 015's partial
// ManagedImage): an unmanaged pixel buffer that RetrieveBuffer fills with a synthetic frame (the
// bench's target at the frame's time, SimulatedTarget.cs, or SimulatedChessboard's board) plus its size, format and time stamp.
using System;
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    public partial class ManagedImage
    {
        private IntPtr m_buffer;
        private uint m_capacity;

        public ManagedImage()
        {
        }

        ~ManagedImage()
        {
            Dispose(false);
        }

        public unsafe byte* data
        {
            get { return (byte*)m_buffer; }
        }

        public uint rows { get; private set; }

        public uint cols { get; private set; }

        public uint receivedDataSize { get; private set; }

        public TimeStamp timeStamp { get; private set; }

        // Gives the buffer back; the next RetrieveBuffer takes a new one.
        public void ReleaseBuffer()
        {
            ReleaseUnmanaged();
        }

        internal unsafe void Fill(Format7ImageSettings geometry, long ticks, TimeStamp stamp)
        {
            uint size = geometry.width * geometry.height * SimulatedCamera.BitsPerPixel(geometry.pixelFormat) / 8;
            if (m_capacity < size)
            {
                ReleaseUnmanaged();
                m_buffer = Marshal.AllocHGlobal((int)size);
                m_capacity = size;
            }
            rows = geometry.height;
            cols = geometry.width;
            uint stride = rows == 0 ? 0 : size / rows;
            receivedDataSize = size;
            timeStamp = stamp;

            byte* p = (byte*)m_buffer;
            if (SimulatedChessboard.Draw(p, geometry, stride))
            {
                return;
            }
            SimulatedTarget.Draw(p, geometry, stride, ticks);
        }

        private void Destroy()
        {
            ReleaseUnmanaged();
        }

        private void ReleaseUnmanaged()
        {
            if (m_buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_buffer);
                m_buffer = IntPtr.Zero;
            }
            m_capacity = 0;
            receivedDataSize = 0;
        }
    }
}
