/*
 * Public mirror of a 32-byte native C++ class, which NativeEventStruct reaches through a pointer.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	public struct EventOptions
	{
		private long _size;
	}
}
