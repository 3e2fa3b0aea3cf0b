/*
 * Owns a block of unmanaged memory from AllocHGlobal that is freed by Dispose or the finalizer,
 * and converts implicitly to IntPtr for passing as a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace FastecImaging
{
	public class FastecBuffer : IDisposable
	{
		public IntPtr Ptr { get; private set; }

		public FastecBuffer(int size)
		{
			// A size of zero or less allocates nothing and leaves Ptr at IntPtr.Zero.
			if (size > 0)
			{
				Ptr = Marshal.AllocHGlobal(size);
			}
			else
			{
				Ptr = IntPtr.Zero;
			}
		}

		~FastecBuffer()
		{
			if (Ptr != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(Ptr);
				Ptr = IntPtr.Zero;
			}
		}

		public void Dispose()
		{
			Marshal.FreeHGlobal(Ptr);
			Ptr = IntPtr.Zero;
			GC.SuppressFinalize(this);
		}

		public static implicit operator IntPtr(FastecBuffer buf)
		{
			return buf.Ptr;
		}
	}
}
