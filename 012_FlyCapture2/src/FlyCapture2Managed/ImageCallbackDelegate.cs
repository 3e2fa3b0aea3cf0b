/*
 * Cdecl delegate that native code can call with an Image pointer and a user data pointer.
 */
using FlyCapture2;
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public unsafe delegate void ImageCallbackDelegate(Image* image, void* data);
}
