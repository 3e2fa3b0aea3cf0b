using System.ComponentModel;

namespace IxveTo.Sdk;

/// <summary>
/// Unsupported marks formats with no mapping; the wire ImageFormat has only 8- and 12-bit.
/// </summary>
public enum IxveToEnumImageFormat
{
    Raw_8,
    Raw_12,
    Raw_16,
    Unsupported,
    // Names the callers (004 IrisHSDialog) use for the same formats.
    Mono8 = Raw_8,
    Mono12 = Raw_12
}

/// <summary>
/// The Description strings are the labels shown for the 1x, 2x and 4x gain levels.
/// </summary>
public enum IxveToEnumAnalogGain
{
    [Description("None")]
    ag_1,
    [Description("Low")]
    ag_2,
    [Description("High")]
    ag_4,
    // Names the callers (004 IrisHSDialog) use for the same gains.
    X1 = ag_1,
    X2 = ag_2,
    X4 = ag_4
}

public enum IxveToEnumSpeedMode
{
    /// <summary>
    /// WaveformMode for IrisM and IrisMX cameras.
    /// Not available on clustered cameras and cannot run IrisMA (high speed) and IrisM (low speed) simultaneously.
    /// </summary>
    [Description("IrisM")]
    Low,
    /// <summary>
    /// High-speed mode for IrisM, IrisMX, and IrisMTC single-node cameras.
    /// On clustered (sync/trigger node) cameras, this selects the QUAVIREX multi camera path.
    /// </summary>
    [Description("IrisMA")]
    High
}

/// <summary>
/// The Description strings are the labels for the binning modes, not their sizes.
/// </summary>
public enum IxveToEnumBinning
{
    [Description("Disabled")]
    bin_None,
    [Description("Enabled")]
    bin_2X,
    [Description("Enabled_4x")]
    bin_4X,
    // Names the callers (004 IrisHSDialog) use for the same binnings.
    BinningX1 = bin_None,
    BinningX2 = bin_2X,
    BinningX4 = bin_4X
}

public enum IxveToEnumTimeUnit
{
    Second,
    Minute,
    Hour
}

/// <summary>
/// Unknown is the default for GetMaxRecordingFrameCountAsync, which does not use the value.
/// </summary>
public enum IxveToEnumAcquisitionCategory
{
    Unknown,
    Standard,
    ShaftInsp,
    HighResTmprl,
    Strobe,
    Trigger,
    LongTerm,
    ExtFrameSync,
    Stereo,
    Timer
}
