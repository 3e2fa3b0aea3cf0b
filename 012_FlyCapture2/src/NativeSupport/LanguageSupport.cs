/*
 * Mirrors an 8-byte native C++ class that its one long field, m_hInst, exactly fills.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace NativeSupport
{
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	[NativeCppClass]
	internal struct LanguageSupport
	{
		private long m_hInst;
	}
}
