/*
 * Mirrors a 616-byte native C++ class marked UnsafeValueType; only the leading int is named.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 616)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct ConfigROM
	{
		private int _size;
	}
}
