/*
 * Mirrors a 248-byte native C++ class; the named long covers 8 bytes and Size reserves the rest.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 248)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	internal struct CameraStats
	{
		private long _size;
	}
}
