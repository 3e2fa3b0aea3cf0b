/*
 * Mirrors a 44-byte native C++ class; explicit Size reserves 40 bytes after the leading int.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 44)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	internal struct Format7PacketInfo
	{
		private int _size;
	}
}
