/*
 * Partial mirror of a 16-byte native C++ class; the field pImpl names the first 8 bytes.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	[NativeCppClass]
	internal partial struct ImageStatistics
	{
		private long pImpl;
	}
}
