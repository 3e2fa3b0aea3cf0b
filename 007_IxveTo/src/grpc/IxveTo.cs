#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;

namespace IxveTo.grpc {
  #region Enums
  /// <summary>
  /// Camera states matching the C++ enum_camera_state_machine.
  /// </summary>
  public enum CameraState {
    /// <summary>Unknown camera state</summary>
    [pbr::OriginalName("CAMERA_STATE_UNKNOWN")] Unknown = 0,
    /// <summary>Live video mode</summary>
    [pbr::OriginalName("CAMERA_STATE_LIVE_VIDEO")] LiveVideo = 1,
    /// <summary>Armed, waiting for recording to start</summary>
    [pbr::OriginalName("CAMERA_STATE_ARMED")] Armed = 2,
    /// <summary>Triggered, currently recording</summary>
    [pbr::OriginalName("CAMERA_STATE_TRIGGERED")] Triggered = 3,
    /// <summary>Reviewing recorded data</summary>
    [pbr::OriginalName("CAMERA_STATE_REVIEW")] Review = 4,
    /// <summary>De-arming sequence</summary>
    [pbr::OriginalName("CAMERA_STATE_DEARMING")] Dearming = 5,
  }

  /// <summary>
  /// Recording states matching the C++ enum_recording_state_machine.
  /// </summary>
  public enum RecordingState {
    /// <summary>Idle, not recording</summary>
    [pbr::OriginalName("RECORDING_STATE_IDLE")] Idle = 0,
    /// <summary>Armed and waiting for trigger</summary>
    [pbr::OriginalName("RECORDING_STATE_ARMED")] Armed = 1,
    /// <summary>Actively recording</summary>
    [pbr::OriginalName("RECORDING_STATE_RECORDING")] Recording = 2,
    /// <summary>Trigger has fired</summary>
    [pbr::OriginalName("RECORDING_STATE_TRIGGERED")] Triggered = 3,
    /// <summary>Recording complete</summary>
    [pbr::OriginalName("RECORDING_STATE_COMPLETE")] Complete = 4,
  }

  /// <summary>
  /// Loop state machine used in the new Loop.
  ///             Distinct from RecordingState, which keeps the legacy RV1140 semantics.
  /// </summary>
  public enum LoopState {
    /// <summary>Neither recording nor playing back.</summary>
    [pbr::OriginalName("LOOP_STATE_IDLE")] Idle = 0,
    /// <summary>Haven't triggered yet; video cyclic loop recording</summary>
    [pbr::OriginalName("LOOP_STATE_RECORDING")] Recording = 1,
    /// <summary>Reviewing a saved loop recording (playback mode reading from saved mapped file, writing to image memory)</summary>
    [pbr::OriginalName("LOOP_STATE_PLAYING_BACK")] PlayingBack = 2,
    /// <summary>Stopping the playback loop and restoring files to system</summary>
    [pbr::OriginalName("LOOP_STATE_CLEANING_UP")] CleaningUp = 3,
  }

  /// <summary>
  /// Streaming format
  /// </summary>
  public enum StreamFormat {
    /// <summary>JPEG compressed</summary>
    [pbr::OriginalName("STREAM_FORMAT_JPEG")] Jpeg = 0,
    /// <summary>Raw uncompressed pixels</summary>
    [pbr::OriginalName("STREAM_FORMAT_RAW")] Raw = 1,
  }

  /// <summary>
  /// Stream source
  /// </summary>
  public enum StreamType {
    /// <summary>No active stream</summary>
    [pbr::OriginalName("STREAM_TYPE_NONE")] None = 0,
    /// <summary>Live camera preview</summary>
    [pbr::OriginalName("STREAM_TYPE_LIVE")] Live = 1,
    /// <summary>Playback from saved recording</summary>
    [pbr::OriginalName("STREAM_TYPE_RECORDED")] Recorded = 2,
  }

  /// <summary>
  /// Image format enum
  /// </summary>
  public enum ImageFormat {
    /// <summary>8-bit raw</summary>
    [pbr::OriginalName("IMAGE_FORMAT_RAW_8")] Raw8 = 0,
    /// <summary>12-bit raw</summary>
    [pbr::OriginalName("IMAGE_FORMAT_RAW_12")] Raw12 = 1,
  }

  /// <summary>
  /// Binning
  /// </summary>
  public enum Binning {
    /// <summary>No binning</summary>
    [pbr::OriginalName("BINNING_NONE")] None = 0,
    /// <summary>2x2 binning</summary>
    [pbr::OriginalName("BINNING_2X")] _2X = 1,
    /// <summary>4x4 binning</summary>
    [pbr::OriginalName("BINNING_4X")] _4X = 2,
  }

  /// <summary>
  /// Analog gain
  /// </summary>
  public enum AnalogGain {
    /// <summary>1x gain</summary>
    [pbr::OriginalName("ANALOG_GAIN_1X")] _1X = 0,
    /// <summary>2x gain</summary>
    [pbr::OriginalName("ANALOG_GAIN_2X")] _2X = 1,
    /// <summary>4x gain</summary>
    [pbr::OriginalName("ANALOG_GAIN_4X")] _4X = 2,
  }

  /// <summary>
  /// Speed mode
  /// </summary>
  public enum SpeedMode {
    /// <summary>WaveformMode for IrisM and IrisMX cameras. Not available on clustered
    ///             cameras and cannot run IrisMA (high speed) and IrisM (low speed) simultaneously.</summary>
    [pbr::OriginalName("SPEED_MODE_LOW")] Low = 0,
    /// <summary>High-speed mode for non-clustered cameras or QUAVIREX Multi Camera for clustered cameras.</summary>
    [pbr::OriginalName("SPEED_MODE_HIGH")] High = 1,
  }

  /// <summary>
  /// UserEstimate means GetShaftSpeedAsync uses the userEstimate value passed by the caller.
  /// </summary>
  public enum SpeedCalcType {
    [pbr::OriginalName("UserEstimate")] UserEstimate = 0,
    [pbr::OriginalName("Low")] Low = 1,
    [pbr::OriginalName("High")] High = 2,
  }

  /// <summary>
  /// ReviewMemory, value 0, is the default source for StartPlaybackLoopAsync.
  /// </summary>
  public enum PlaybackSource {
    [pbr::OriginalName("PLAYBACK_SOURCE_REVIEW_MEMORY")] ReviewMemory = 0,
    [pbr::OriginalName("PLAYBACK_SOURCE_JPEG_STACKS")] JpegStacks = 1,
  }

  /// <summary>
  /// Destination for recording loop frames (IrisMTC only; other cameras ignore / treat as memory)
  /// </summary>
  public enum RecordingDestination {
    /// <summary>
    /// Memory is value 0, so a request that leaves this field unset records to memory.
    /// </summary>
    [pbr::OriginalName("DESTINATION_MEMORY")] DestinationMemory = 0,
    [pbr::OriginalName("DESTINATION_SSD")] DestinationSsd = 1,
  }

  #endregion

}

#endregion Designer generated code
