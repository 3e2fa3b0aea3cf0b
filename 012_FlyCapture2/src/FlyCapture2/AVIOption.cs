/*
 * Mirrors a 1028-byte native C++ class; explicit Size reserves the bytes past the single declared
 * int.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 1028)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	internal struct AVIOption
	{
		private int _size;
	}
}
