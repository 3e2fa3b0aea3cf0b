/*
 * Mirrors a 1084-byte native C++ class marked UnsafeValueType; one leading int is named.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 1084)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct PropertyInfo
	{
		private int _size;
	}
}
