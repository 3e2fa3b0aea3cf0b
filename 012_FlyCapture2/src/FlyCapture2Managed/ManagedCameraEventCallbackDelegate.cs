/*
 * Cdecl delegate that native code can call with a single untyped data pointer.
 */
using FlyCapture2;
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public unsafe delegate void ManagedCameraEventCallbackDelegate(void* data);
}
