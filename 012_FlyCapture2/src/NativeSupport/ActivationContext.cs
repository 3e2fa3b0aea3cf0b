/*
 * Mirrors a 24-byte native C++ class; the long named Reference covers its first 8 bytes.
 */
using Microsoft.VisualC;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace NativeSupport
{
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	[NativeCppClass]
	internal struct ActivationContext
	{
		private long Reference;
	}
}
