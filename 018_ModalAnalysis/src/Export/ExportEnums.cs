/*
 * Export option enums whose Description attributes give display text and whose explicit numbers
 * carry each member's value. Renumbering a member changes any value stored or written as an
 * integer.
 */
using System.ComponentModel;

namespace ModalAnalysis.Export
{
  #region Support enums for exports
  public enum AbscissaSpacing
  {
    /// <summary>
    /// AbscissaSpacing has no explicit numbers, so Uneven is 0 and Even is 1.
    /// </summary>
    [Description("Uneven")]
    Uneven,
    [Description("Even")]
    Even
  }

  /// <summary>
  /// Starts at 1, so default(ByteOrdering) is 0, which is not a named member. FloatingPointFormat
  /// below behaves the same way.
  /// </summary>
  public enum ByteOrdering
  {
    [Description("Little Endian (DEC VMS & ULTRIX, WIN NT)")]
    LittleEndian = 1,
    [Description("Big Endian (most UNIX)")]
    BigEndian = 2,
  }

  /// <summary>
  /// The sign gives the direction and the magnitude gives axis and kind. 1 to 3 are X, Y and Z
  /// translations, and 4 to 6 are X, Y and Z rotations. Example: -5 is -Y rotation, and negating
  /// any member flips its direction.
  /// </summary>
  public enum Direction
  {
    [Description("Scalar")]
    Scalar = 0,
    [Description("+X Translation")]
    PositiveX_Translation = 1,
    [Description("-X Translation")]
    NegativeX_Translation = -1,
    [Description("+Y Translation")]
    PostiveY_Translation = 2,
    [Description("-Y Translation")]
    NegativeY_Translation = -2,
    [Description("+Z Translation")]
    PositiveZ_Translation = 3,
    [Description("-Z Translation")]
    NegativeZ_Translation = -3,
    [Description("+X Rotation")]
    PositiveX_Rotation = 4,
    [Description("-X Rotation")]
    NegativeX_Rotation = -4,
    [Description("+Y Rotation")]
    PostiveY_Rotation = 5,
    [Description("-Y Rotation")]
    NegativeY_Rotation = -5,
    [Description("+Z Rotation")]
    PositiveZ_Rotation = 6,
    [Description("-Z Rotation")]
    NegativeZ_Rotation = -6
  }

  /// <summary>
  /// The values are not contiguous (2, 4, 5, 6), so casting 3 yields no named member.
  /// </summary>
  public enum DataType
  {
    [Description("Real Single Precision")]
    RealSinglePrecision = 2,
    [Description("Real Double Precision")]
    RealDoublePrecision = 4,
    [Description("Complex Single Precision")]
    ComplexSinglePrecision = 5,
    [Description("Complex Double Precision")]
    ComplexDoublePrecision = 6
  }

  public enum FloatingPointFormat
  {
    [Description("DEC VMS")]
    DEC_VMS = 1,
    [Description("IEEE 754")]
    IEEE_754 = 2,
    [Description("IBM 5/370")]
    IBM_5_370 = 3
  }

  /// <summary>
  /// Skips 5, so casting 5 yields no named member.
  /// </summary>
  public enum FunctionType
  {
    [Description("General or Unknown")]
    General = 0,
    [Description("Time Response")]
    TimeResponse = 1,
    [Description("Auto Spectrum")]
    AutoSpectrum = 2,
    [Description("Cross Spectrum")]
    CrossSpectrum = 3,
    [Description("Frequency Response Function (FRF)")]
    FrequencyResponse = 4,
    [Description("Coherence")]
    Coherence = 6
  }

  /// <summary>
  /// Leaves 4, 7, 10 and 14 unused, so casting those numbers gives no named member.
  /// </summary>
  public enum SpecificDataType
  {
    [Description("Unknown")]
    Unknown = 0,
    [Description("General")]
    General = 1,
    [Description("Stress")]
    Stress = 2,
    [Description("Strain")]
    Strain = 3,
    [Description("Temperature")]
    Temperature = 5,
    [Description("Heat Flux")]
    HeatFlux = 6,
    [Description("Displacement")]
    Displacement = 8,
    [Description("Reaction Force")]
    ReactionForce = 9,
    [Description("Velocity")]
    Velocity = 11,
    [Description("Acceleration")]
    Acceleration = 12,
    [Description("Excitation Force")]
    ExcitationForce = 13,
    [Description("Pressure")]
    Pressure = 15,
    [Description("Mass")]
    Mass = 16,
    [Description("Time")]
    Time = 17,
    [Description("Frequency")]
    Frequency = 18,
    [Description("RPM")]
    RPM = 19,
    [Description("Order")]
    Order = 20
  }
  #endregion
}
