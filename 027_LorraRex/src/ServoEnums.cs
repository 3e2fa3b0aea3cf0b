/*
 * Servo settings: drive direction and timing, control mode, and whether a value concerns the pan
 * or tilt servo. Description text is empty except in PanTilt.
 */
using System.ComponentModel;

namespace LorraRex
{
  public enum DriveMode
  {
    [Description("")]
    Normal = 0,
    [Description("")]
    Reversed = 1,
    [Description("")]
    Time = 4,
    /// <summary>
    /// TimeReversed is Time plus Reversed, 4 + 1 = 5.
    /// </summary>
    [Description("")]
    TimeReversed = 5,
  }

  public enum OperatingMode
  {
    [Description("")]
    Current = 0,
    [Description("")]
    Velocity = 1,
    [Description("")]
    Position = 3,
    [Description("")]
    ExtendedPosition = 4,
    [Description("")]
    CurrentBasedPosition = 5,
    [Description("")]
    PWM = 16,
  }

  public enum PanTilt
  {
    [Description("Unknown")]
    Unknown = 0,
    [Description("Indicates Relation To Pan Servo")]
    Pan = 1,
    [Description("Indicates Relation To Tilt Servo")]
    Tilt = 2,
  }
}
