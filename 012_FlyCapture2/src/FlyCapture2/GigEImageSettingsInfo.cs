/*
 * Mirrors a 96-byte native C++ class; only its leading int field is given a name.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 96)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	internal struct GigEImageSettingsInfo
	{
		private int _size;
	}
}
