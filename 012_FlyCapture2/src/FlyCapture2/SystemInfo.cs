/*
 * Mirrors a 2664-byte native C++ class marked UnsafeValueType; a leading long is its only named
 * field.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 2664)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct SystemInfo
	{
		private long _size;
	}
}
