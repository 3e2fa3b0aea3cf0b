using System;
using System.Runtime.InteropServices;
using QUAVIREX.Common;

namespace ImageAccess
{
    /// <summary>
    /// Defines a type of Filter that was applied.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct FilterDefStruct
  {
      /// <summary>
      /// Type of filter applied
      /// </summary>
      public enFilterType filterType;
      /// <summary>
      /// Low Hz cut-off for Temporal Filter
      /// </summary>
      public float lowCutoff;
      /// <summary>
      /// High Hz cut-off for Temporal Filter
      /// </summary>
      public float highCutoff;
  }
}
