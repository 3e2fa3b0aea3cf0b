/*
 * Partial mirror of a 68-byte native C++ class; the leading int is named, and Size reserves the
 * rest.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 68)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	internal partial struct TIFFOption
	{
		private int _size;
	}
}
