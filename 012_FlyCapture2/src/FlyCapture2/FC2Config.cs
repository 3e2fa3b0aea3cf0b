/*
 * Mirrors a 108-byte native C++ class; explicit Size reserves the bytes past the leading int.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 108)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	internal struct FC2Config
	{
		private int _size;
	}
}
