/*
 * Partial mirror of a 56-byte native C++ class; the named long spans its first 8 bytes.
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
	internal partial struct EventCallbackData
	{
		private long timerEvent;
	}
}
