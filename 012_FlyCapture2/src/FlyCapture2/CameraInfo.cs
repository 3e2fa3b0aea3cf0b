/*
 * Mirrors a 5876-byte native C++ class; it is marked UnsafeValueType and names only the leading
 * int.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 5876)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct CameraInfo
	{
		private int _size;
	}
}
