#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace IxveTo.grpc {
  #region Enums
  /// <summary>
  /// Sync output channel.
  /// </summary>
  public enum SyncOutChannel {
    /// <summary>
    /// Zero is the proto3 default, so a message that never sets the channel reads back as
    /// Unspecified; the real channels start at 1, so channel _0 is wire value 1, not 0.
    /// </summary>
    [pbr::OriginalName("SYNC_OUT_CHANNEL_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SYNC_OUT_CHANNEL_0")] _0 = 1,
    [pbr::OriginalName("SYNC_OUT_CHANNEL_1")] _1 = 2,
    [pbr::OriginalName("SYNC_OUT_CHANNEL_2")] _2 = 3,
  }

  /// <summary>
  /// Polarity of the sync output signal.
  /// </summary>
  public enum SyncOutPolarity {
    /// <summary>
    /// Wire values are fixed by the protocol; renumbering breaks peers built against it.
    /// </summary>
    [pbr::OriginalName("SYNC_OUT_POLARITY_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SYNC_OUT_POLARITY_ACTIVE_LOW")] ActiveLow = 1,
    [pbr::OriginalName("SYNC_OUT_POLARITY_ACTIVE_HIGH")] ActiveHigh = 2,
  }

  /// <summary>
  /// How the pulse width of the sync output is computed.
  /// </summary>
  public enum SyncOutPulseWidthMode {
    [pbr::OriginalName("SYNC_OUT_PULSE_WIDTH_MODE_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// Pulse width tracks the shutter time.
    /// </summary>
    [pbr::OriginalName("SYNC_OUT_PULSE_WIDTH_MODE_SHUTTER")] Shutter = 1,
    /// <summary>
    /// Pulse width derived from a duty cycle.
    /// </summary>
    [pbr::OriginalName("SYNC_OUT_PULSE_WIDTH_MODE_DUTY_CYCLE")] DutyCycle = 2,
  }

  /// <summary>
  /// Device thermal condition.
  /// </summary>
  public enum ThermalState {
    /// <summary>
    /// Unlike the other enums, zero here is a real state: a message with no thermal field set reads
    /// as Ok, so absence cannot be told apart from a normal reading.
    /// </summary>
    [pbr::OriginalName("THERMAL_STATE_OK")] Ok = 0,
    [pbr::OriginalName("THERMAL_STATE_WARM")] Warm = 1,
    [pbr::OriginalName("THERMAL_STATE_HOT")] Hot = 2,
    [pbr::OriginalName("THERMAL_STATE_CRITICAL")] Critical = 3,
  }

  /// <summary>
  /// Time units for interval measurements.
  /// </summary>
  public enum TimeUnit {
    /// <summary>
    /// Unknown is the zero default, so an interval without a unit reads as Unknown and must not be
    /// scaled as any unit.
    /// </summary>
    [pbr::OriginalName("TIME_UNIT_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("TIME_UNIT_NANOSECONDS")] Nanoseconds = 1,
    [pbr::OriginalName("TIME_UNIT_MICROSECONDS")] Microseconds = 2,
    [pbr::OriginalName("TIME_UNIT_MILLISECONDS")] Milliseconds = 3,
    [pbr::OriginalName("TIME_UNIT_SECONDS")] Seconds = 4,
    [pbr::OriginalName("TIME_UNIT_MINUTES")] Minutes = 5,
    [pbr::OriginalName("TIME_UNIT_HOURS")] Hours = 6,
  }
  #endregion
}

#endregion Designer generated code
