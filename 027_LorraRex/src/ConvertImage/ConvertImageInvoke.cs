/*
 * Declares native image-data conversion routines for platform invoke: converting between 12-, 8-
 * and 16-bit layouts, repacking 12-bit data, and cutting a 16-bit region out of 12- or 8-bit image
 * data. One class binds to libDBAccess for Linux, the other to DBAccess for Windows, and the
 * runtime adds the platform's file extension when loading either. Every entry takes raw pointers,
 * so callers must pin managed buffers, for example with fixed, for the whole call.
 */
using System;
using System.Runtime.InteropServices;

namespace LorraRex.ConvertImage
{
  /// <summary>
  /// The members are internal, so only this assembly can call them even though the class is public.
  /// With no EntryPoint set, each method name must equal the native export exactly, case included,
  /// and several names here differ from their Windows counterparts (Data12BitTo16Bit against
  /// ConvertImageData12BitTo16Bit, 16bit against 16Bit).
  /// </summary>
  public class ConvertImageInvokeLinux
  {
    /// <summary>
    /// No calling convention is given, so the platform default applies, which on Linux is the C
    /// convention.
    /// </summary>
    [DllImport("libDBAccess")]
    unsafe internal static extern byte ConvertBytes16bitUpperTo12bit(byte* bytes16, uint nBytes16, byte* bytes12);
    [DllImport("libDBAccess")]
    unsafe internal static extern byte Data12BitTo16Bit(byte* bytes12, uint nBytes12, UInt16* words16);
    [DllImport("libDBAccess")]
    unsafe internal static extern byte Data12BitTo8Bit(byte* bytes12, uint nBytes12, byte* bytes8);
    [DllImport("libDBAccess")]
    unsafe internal static extern byte Data16BitTo12Bit(UInt16* words16, uint nWords16, byte* bytes12);
    /// <summary>
    /// The 16-bit input is declared as a byte pointer here but as UInt16 in the Tiff variant, so a
    /// caller pinning a ushort array must cast the pointer.
    /// </summary>
    [DllImport("libDBAccess")]
    unsafe internal static extern byte Data16BitTo8Bit(byte* bytes16, uint nBytes, byte* bytes8);
    [DllImport("libDBAccess")]
    unsafe internal static extern byte Data8BitTo16Bit(byte* bytes8, uint nBytes, UInt16* words16);
    [DllImport("libDBAccess")]
    unsafe internal static extern byte ConvertImageDataBasler12BitTo12Bit(byte* bytes12, uint nBytes12, byte* pgBytes12);
    [DllImport("libDBAccess")]
    unsafe internal static extern byte ConvertImageDataPixelink12BitTo12Bit(byte* bytes12, uint nBytes12, byte* pgBytes12);
    /// <summary>
    /// Takes and returns a single pointer with no length argument.
    /// </summary>
    [DllImport("libDBAccess")]
    unsafe internal static extern byte* ConvertPointer16BitTo8Bit(UInt16* ptr);
    [DllImport("libDBAccess")]
    unsafe internal static extern UInt16* ConvertPointer8BitTo16Bit(byte* ptr);
    [DllImport("libDBAccess")]
    unsafe internal static extern byte ConvertTiffData16BitTo12Bit(UInt16* words16, uint nWords16, byte* bytes12);
    [DllImport("libDBAccess")]
    unsafe internal static extern byte ConvertTiffData16BitTo8Bit(UInt16* words16, uint nWords16, byte* bytes8);
    /// <summary>
    /// Passes the full image size and the region rectangle, but the output buffer has no length
    /// argument, so the caller must size it for the region.
    /// </summary>
    [DllImport("libDBAccess")]
    unsafe internal static extern byte Roi16BitFromImageData12Bit(byte* bytes12, uint imgW, uint imgH, uint roiX, uint roiY, uint roiW, uint roiH, UInt16* words16);
    [DllImport("libDBAccess")]
    unsafe internal static extern byte Roi16BitFromImageData8Bit(byte* bytes8, uint imgW, uint imgH, uint roiX, uint roiY, uint roiW, uint roiH, UInt16* words16);
  }
  internal class ConvertImageInvokeWindows
  {
    /// <summary>
    /// Cdecl is stated because imports default to stdcall on 32-bit Windows, and a mismatch there
    /// corrupts the stack after each call.
    /// </summary>
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte ConvertBytes16BitUpperTo12Bit(byte* bytes16, uint nBytes16, byte* bytes12);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte ConvertImageData12BitTo16Bit(byte* bytes12, uint nBytes12, UInt16* words16);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte ConvertImageData12BitTo8Bit(byte* bytes12, uint nBytes12, byte* bytes8);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte ConvertImageData16BitTo12Bit(UInt16* words16, uint nWords16, byte* bytes12);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte ConvertImageData16BitTo8Bit(byte* bytes16, uint nBytes, byte* bytes8);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte ConvertImageData8BitTo16Bit(byte* bytes8, uint nBytes, UInt16* words16);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte ConvertImageDataBasler12BitTo12Bit(byte* bytes12, uint nBytes12, byte* pgBytes12);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte ConvertImageDataPixelink12BitTo12Bit(byte* bytes12, uint nBytes12, byte* pgBytes12);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte* ConvertPointer16BitTo8Bit(UInt16* ptr);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern UInt16* ConvertPointer8BitTo16Bit(byte* ptr);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte ConvertTiffData16BitTo12Bit(UInt16* words16, uint nWords16, byte* bytes12);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte ConvertTiffData16BitTo8Bit(UInt16* words16, uint nWords16, byte* bytes8);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte Roi16BitFromImageData12Bit(byte* bytes12, uint imgW, uint imgH, uint roiX, uint roiY, uint roiW, uint roiH, UInt16* words16);
    [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
    unsafe internal static extern byte Roi16BitFromImageData8Bit(byte* bytes8, uint imgW, uint imgH, uint roiX, uint roiY, uint roiW, uint roiH, UInt16* words16);
  }
}// end of ConvertImage namespace
