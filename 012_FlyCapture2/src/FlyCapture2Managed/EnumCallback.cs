/*
 * Cdecl delegate that native code can call with a pointer argument and a serial number.
 */
using System;
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void EnumCallback(IntPtr parameter, uint serialNumber);
}
