/*
 * Calibration reference header laid out field by field with no padding, so it can be marshalled
 * directly to and from raw bytes.
 */
using System.Runtime.InteropServices;

namespace ImageAccess
{
    /// <summary>
    /// Defines a calibration reference file
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct ReferenceFileInfo
  {
      /// <summary>
      /// Stored as a fixed 5-character block; marshalling keeps at most 4 characters plus the
      /// terminating null.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
      public string file_version;
      public uint start_frame;
      public uint end_frame;
  }
}
