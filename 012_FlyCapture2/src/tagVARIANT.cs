/*
 * Mirrors the 24-byte COM VARIANT layout. The nested types follow its shape: VariantUnion and
 * ValueUnion use explicit layout, which is how C# expresses unions, while VariantBody and
 * RecordValue are sequential. Explicit sizes keep the outer levels at 24 bytes and the value union
 * at 16, whatever single long each level names.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

[StructLayout(LayoutKind.Sequential, Size = 24)]
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[NativeCppClass]
internal struct tagVARIANT
{
	private long _data;

	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[DebugInfoInPDB]
	[MiscellaneousBits(66)]
	[NativeCppClass]
	internal struct VariantUnion
	{
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		[DebugInfoInPDB]
		[MiscellaneousBits(65)]
		[NativeCppClass]
		internal struct VariantBody
		{
			private long _data;

			[StructLayout(LayoutKind.Explicit, Size = 16)]
			[DebugInfoInPDB]
			[MiscellaneousBits(66)]
			[NativeCppClass]
			internal struct ValueUnion
			{
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				[DebugInfoInPDB]
				[MiscellaneousBits(65)]
				[NativeCppClass]
				internal struct RecordValue
				{
					private long _data;
				}
			}
		}
	}
}
