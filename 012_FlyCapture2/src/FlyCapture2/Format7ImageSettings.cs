/*
 * Mirrors a 56-byte native C++ class; only the first int is declared, and Size fixes the rest.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 56)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	internal struct Format7ImageSettings
	{
		private int _size;
	}
}
