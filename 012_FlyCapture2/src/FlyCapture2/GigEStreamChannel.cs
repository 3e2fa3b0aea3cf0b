/*
 * Mirrors a 28-byte native C++ class marked UnsafeValueType; its first named int is
 * networkInterfaceIpAddress, and Size reserves the rest.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlyCapture2
{
	[StructLayout(LayoutKind.Sequential, Size = 28)]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct GigEStreamChannel
	{
		private int networkInterfaceIpAddress;
	}
}
