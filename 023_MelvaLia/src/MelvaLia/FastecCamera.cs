/*
 * Declares the enumerations that camera code uses for camera state, battery level, setting flags,
 * queued operation kinds and their parameters, plus a discovery callback delegate; none of these
 * types hold state or need calls in any order.
 */
using System;

namespace MelvaLia
{
    /// <summary>
    /// Implicit values run from Disconnected 0 to PowerDown 5, so Ready at 6 and Recording at 7
    /// match none of those six.
    /// </summary>
    public enum IrisHSCameraState
    {
        Disconnected,
        Idle,
        Arm,
        Trigger,
        Review,
        PowerDown,
        // names that callers use: an alias shares its member's value, the others have their own
        Ready = 6,
        Recording = 7,
    }
    public enum IrisHSBatteryState
    {
        OK,
        Low,
        Critical
    }
    /// <summary>
    /// Each member is its own bit, so settings combine with |, e.g. Framerate | Shutter = 16 + 32 =
    /// 48; Lens sits at 4096, leaving 1024 and 2048 unassigned.
    /// </summary>
    [Flags]
    public enum IrisHSSettingType
    {
        None = 0,
        Binning = 1,
        BitDepth = 2,
        AnalogGain = 4,
        SensorRoi = 8,
        Framerate = 16,
        Shutter = 32,
        LowLight = 64,
        SyncIn = 128,
        LiveMA = 256,
        MaxDuration = 512,
        Lens = 4096,
    }
    /// <summary>
    /// The bits run from 1 to 32 and combine the same way, e.g. Capture | IO = 9; None (0) means no
    /// flag is set.
    /// </summary>
    [Flags]
    public enum FastecSettingType
    {
        None = 0,
        Capture = 1,
        Playback = 2,
        Download = 4,
        IO = 8,
        AnalogGain = 16,
        Lens = 32
    }

    public enum FastecQueuedOperationType
    {
        Unknown,
        StateChange,
        CaptureSetting,
        IO,
        AnalogGain
    }

    public enum FastecQueuedCaptureParameter
    {
        AccumulateCaptureSettings,
        Framerate,
        RecordingFrames,
        RecordingFramesForce,
        Shutter,
        Binning,
        ActivateLowLight,
        DeactivateLowLight,
        AdjustLowLight,
        Width,
        Height,
        Left,
        Top,
        BitsPerPixel,
        FPN_Mode,
        EnablePreserveRecordingLength,
        ShutterPercentage,
        Duration
    }
    public enum FastecQueuedIOParameter
    {
        SyncIn,
        FanDisable
    }
    public enum FastecQueuedAnalogGainParameter
    {
        SetGain
    }

    public enum enRecLengthPreserve
    {
        None,
        Time,
        Frames
    }

    /// <summary>
    /// Handlers receive the discovered camera's serial number as a string.
    /// </summary>
    public delegate void DiscoveredFastecCamera(string serialNumber);
}
