/*
 * Mirrors a 20-byte native C++ class; the declared int occupies the first 4 bytes.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 20)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	internal struct GigEProperty
	{
		private int _size;
	}
}
