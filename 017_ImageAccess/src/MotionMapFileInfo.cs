using System.Runtime.InteropServices;

namespace ImageAccess
{
    /// <summary>
    /// Struct that defines the motion map recording file header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MotionMapFileInfo
  {
      /// <summary>
      /// The version of the motion map file structure.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
      public string file_version;
      /// <summary>
      /// The start recording frame.
      /// </summary>
      public uint start_frame;
      /// <summary>
      /// The ending recording frame.
      /// </summary>
      public uint end_frame;
  }
}
