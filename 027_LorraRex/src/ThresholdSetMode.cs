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
    // names that callers use: an alias shares its member's value, the others have their own
    AutoCalc = Auto,
    Automatic = Auto,
    Basic = 4,
    Excitation = 5,
    HardCoded = 6,
    HardCodedRun = 7,
    None = Unknown,
    NoneSet = Unknown,
    UnSet = Unknown,
    Undefined = Unknown,
    UserAdjusted = User,
  }
}
