/*
 * Public partial mirror of a 16-byte native C++ class, with one named long at the front.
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
	public partial struct CameraBase
	{
		private long Instance;
	}
}
