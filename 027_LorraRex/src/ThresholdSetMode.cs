namespace LorraRex
{
  /// <summary>
  /// Records where a threshold came from. Zero means the source is not known.
  /// </summary>
  public enum ThresholdSetMode
  {
    Unknown = 0,
    Default = 1,
    Auto = 2,
    User = 3,
  }
}
