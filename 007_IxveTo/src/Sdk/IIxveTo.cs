using System.Drawing;
using IxveTo.grpc;

namespace IxveTo.Sdk;

public delegate void CameraDiscoveredEventHandler(IrisMA camera);

public interface IIxveTo : IDisposable
{
    /// <summary>
    /// Returns false on failure; the overload with a token lets the caller give up on a slow
    /// connect.
    /// </summary>
    Task<bool> ConnectAsync();
    Task<bool> ConnectAsync(CancellationToken cancellationToken);
    Task<(bool success, string? message)> DisconnectAsync();
    Task<string> GetVersionAsync();
    Task<string> GetBuildDateAsync();
    /// <summary>
    /// Gets the maximum recording time possible for the camera
    /// </summary>
    /// <returns>Maximum duration in seconds</returns>
    Task<float> GetMaxRecordingDurationSecondsAsync();

    /// <summary>
    /// Get the maximum frame for a recording based on image settings such as width, height, bitmode and binning.
    /// </summary>
    /// <param name="acqType">Not used; maintained for compatibility purposes.</param>
    /// <returns>Maximum possible frames</returns>
    Task<uint> GetMaxRecordingFrameCountAsync(IxveToEnumAcquisitionCategory acqType = IxveToEnumAcquisitionCategory.Unknown);

    /// <summary>
    /// Gets the status of Live Stream state
    /// </summary>
    /// <returns></returns>
    Task<bool> GetLiveStreamOnAsync();
    /// <summary>
    /// Live MA getters read back the values written by the matching SetLiveMA setters.
    /// </summary>
    Task<bool> GetLiveMAOnAsync();
    Task<float> GetLiveMAFactorAsync();
    Task<int> GetLiveMASpanAsync();
    Task<int> GetLiveMAPlaybackRateAsync();
    Task<bool> GetLiveMAPyramidEnabledAsync();

    /// <summary>
    /// Gets the Image ROI for the SSD/Playback loop recording display.
    /// Calculates the adjusted ROI using current dimensions
    /// </summary>
    /// <returns>x, y, width, height</returns>
    Rectangle GetAdjustedLiveDispROI();

    /// <summary>
    /// Actual frame rate FPS of the camera
    /// </summary>
    /// <remarks>This may differ from value set by user due to digitized dimensions of the image</remarks>
    /// <returns></returns>
    Task<float> GetFrameRateAsync();

    /// <summary>
    /// Get the min and max frame rates based on current settings in the camera
    /// </summary>
    /// <returns>Min frame rate, Max frame rate</returns>
    Task<(float min, float max)> GetMinMaxFrameRateAsync();

    /// <summary>
    /// Get the min and max frame rates based on a given configuration of the camera
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="bitMode"></param>
    /// <param name="binning"></param>
    /// <returns>Min Frame rate, Max Frame Rate</returns>
    Task<(float min, float max)> GetMinMaxFrameRateAsync(int width, int height, IxveToEnumImageFormat bitMode, IxveToEnumBinning binning);

    /// <summary>
    /// Get the min/max frame rate for each given camera configuration
    /// </summary>
    /// <param name="settings">the camera settings for which to obtain the mix/max FPS</param>
    /// <returns>Index corresponding to the settings List, min (fps), max (fps)</returns>
    Task<List<(int index, float min, float max)>> GetMinMaxFrameRateAsync(List<(int width, int height, int offsetX, IxveToEnumImageFormat bitMode, IxveToEnumBinning binning)> settings);

    /// <summary>
    /// Gets the shutter speed in microseconds
    /// </summary>
    /// <returns></returns>
    Task<int> GetShutterSpeedAsync();

    /// <summary>
    /// Gets the min and max possible shutter speeds for the camera
    /// </summary>
    /// <returns>Min - Max</returns>
    Task<(int min, int max)> GetMinMaxShutterSpeedAsync();

    /// <summary>
    /// Gets Exposure Compensation in percent
    /// </summary>
    /// <returns>Exposure Compensation in percent</returns>
    Task<float> GetBrightnessAsync();

    /// <summary>
    /// Gets the Low Light On State
    /// </summary>
    /// <returns>True - LowLightOn</returns>
    /// <returns>False - LowLightOff</returns>
    Task<bool> GetLowLightOnAsync();

    /// <summary>
    /// Gets the percentage brightness for low light boost
    /// </summary>
    /// <returns>percentage brightness</returns>
    Task<float> GetLowLightBrightnessAsync();

    /// <summary>
    /// Gets the gain of the camera
    /// </summary>
    /// <returns>Gain of the camera</returns>
    Task<IxveToEnumAnalogGain> GetGainAsync();

    /// <summary>
    /// Gets the current image Region of Interest settings
    /// </summary>
    /// <returns>out ROI Rectangle</returns>
    Task<Rectangle> GetImageROIAsync();

    /// <summary>
    /// Gets the minimum, maximum and step ROI info for each dimension of the image
    /// </summary>
    /// <returns>min, max, step ROI Rectangle</returns>
    Task<(Rectangle min, Rectangle max, int step)> GetMinMaxModImageROIAsync();

    /// <summary>
    /// Gets the bit depth of the camera
    /// </summary>
    /// <returns>Bit depth setting</returns>
    Task<IxveToEnumImageFormat> GetBitDepthAsync();

    /// <summary>
    /// Gets the binning settings
    /// </summary>
    /// <returns>Current binning settings</returns>
    Task<IxveToEnumBinning> GetBinningAsync();

    /// <summary>
    /// Gets the speed mode
    /// </summary>
    /// <returns>Speed mode enum</returns>
    Task<IxveToEnumSpeedMode> GetSpeedModeAsync();

    /// <summary>
    /// Gets the current sync input mode
    /// </summary>
    /// <returns>Bool - True ExtTriggerInOn, False - AutoInputOn</returns>
    Task<bool> GetSyncInOnAsync();

    /// <summary>
    /// Gets the sync in rate of the camera
    /// </summary>
    /// <returns></returns>
    Task<float> GetSyncInRateAsync();

    /// <summary>
    /// Gets if the camera fans are on
    /// </summary>
    /// <returns></returns>
    Task<bool> GetFansAreOnAsync();

    /// <summary>
    /// Can be checked before SetFansAsync(false) to learn whether the camera allows the fans to be
    /// stopped.
    /// </summary>
    Task<bool> GetOkayToStopFansAsync();

    /// <summary>
    /// Gets the temperature of the camera
    /// </summary>
    /// <returns>Temperature of the camera</returns>
    Task<float> GetTemperatureAsync();

    /// <summary>
    /// Gets the camera telemetry metadata
    /// See full list of metadata values in API docs
    /// </summary>
    /// <returns>JSON String</returns>
    Task<string> GetTelemetryAsync();

    /// <summary>
    /// Gets CPU usage and memory usage for the camera's computer.
    /// </summary>
    Task<CameraResources> GetCameraResourcesAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the battery percentage of the camera
    /// </summary>
    /// <returns>Percentage Battery</returns>
    Task<float> GetBatteryPercentageAsync();

    /// <summary>
    /// The folder GetRecordingFiles lists.
    /// </summary>
    string GetRecordingPath();

    /// <summary>
    /// Gets the file names of file recordings from onboard memory
    /// </summary>
    /// <returns></returns>
    List<string> GetRecordingFiles();

    /// <summary>
    /// Gets the file names of file recordings, retrying until the list is non-empty or the max wait is reached.
    /// Use after CleanUp() when freshly saved recordings must appear before listing.
    /// </summary>
    /// <param name="maxWaitMs">Maximum time to wait in milliseconds.</param>
    /// <param name="stepMs">Delay between polls in milliseconds.</param>
    /// <returns></returns>
    List<string> GetRecordingFilesFresh(int maxWaitMs = 1500, int stepMs = 150);

    /// <summary>
    /// Gets storage usage for the per-sensor recording files directory, in bytes.
    /// </summary>
    Task<StorageCapacityResponse> GetStorageCapacityAsync(CancellationToken cancellationToken = default);

    /// <summary>Gets whether stored recordings are deleted right after save/transfer to the host.</summary>
    Task<bool> GetAutoDeleteStoredRecordingsEnabledAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets per-sensor autosave target, suffix, format, and debounce configuration.
    /// </summary>
    Task<JpegStackAutosaveConfigResponse> GetJpegStackAutosaveConfigAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets recording reservations, disable state, trim candidates, and write
    /// failures for sidecar and stored JPEG autosave.
    /// </summary>
    Task<AutosaveStorageStatus> GetAutosaveStorageStatusAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Lists recordings in the per-sensor recording files directory.
    /// </summary>
    Task<List<StoredRecording>> ListStoredRecordingsAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets frame count and format for the active JPEG-stack playback loop.
    /// </summary>
    Task<JpegStackPlaybackInfoResponse> GetJpegStackPlaybackInfoAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Downloads one decoded frame from the active JPEG stack playback loop (images stay on disk).
    /// </summary>
    Task<DownloadJpegStackFrameResponse> DownloadJpegStackFrameAsync(uint frameIndex, CancellationToken cancellationToken = default);

    /// <summary>
    /// Calculate the shaft speed (in RPM) of the camera
    /// </summary>
    /// <param name="roi">The ROI of the shaft</param>
    /// <param name="speedCalcType">The method of speed calculation</param>
    /// <param name="userEstimate">If the speedCalcType is USER_ESTIMATE, this is the passed in value</param>
    /// <param name="cancellationToken">The cancellation token</param>
    /// <returns>Shaft speed in RPM, rpmError</returns>
    Task<(float revsPerMinute, string rpmError)> GetShaftSpeedAsync(
        Rectangle roi, SpeedCalcType speedCalcType, float userEstimate, CancellationToken cancellationToken);

    /// <summary>
    /// Gets the session time, in minutes, where the IrisMA stream will cut out
    /// </summary>
    /// <returns></returns>
    Task<int> GetSessionLengthAsync();

    /// <summary>
    /// Gets information about the camera's license.
    /// </summary>
    /// <returns></returns>
    Task<IrisHSLicenseInfo> GetCameraLicenseInfoAsync();

    /// <summary>
    /// Gets the Stream metadata (telemetry), which includes ROI and Time.
    /// </summary>
    /// <returns>Stream Metadata array for reading, should be accessed in order [frame][roi_x, roi_y, roi_width, roi_height, timestamp_seconds, timestamp_nanoseconds]</returns>
    Task<string> GetStreamTelemetryAsync();

    /// <summary>
    /// Subscribes to real-time telemetry updates from the camera.
    /// The callback is invoked with each streaming update until the cancellation token is triggered.
    /// </summary>
    Task SubscribeStreamTelemetryAsync(uint intervalMs, Action<string> onTelemetryUpdate, CancellationToken cancellationToken);

    /// <summary>
    /// Turns the live stream on or off.
    /// You can no longer show the camera feed while doing actions like recording or playing back, or more commands like setting properties or checking the telemetry.
    /// </summary>
    /// <param name="liveStreamOn"></param>
    /// <returns></returns>
    Task<bool> SetLiveStreamOnAsync(bool liveStreamOn);

    /// <summary>
    /// Live MA setters return false when the camera rejects the value.
    /// </summary>
    Task<bool> SetLiveMAOnAsync(bool liveMAOn);

    Task<bool> SetLiveMAFactorAsync(float amplificationFactor);

    Task<bool> SetLiveMASpanAsync(int span);

    Task<bool> SetLiveMAPlaybackRateAsync(int fps);

    Task<bool> SetLiveMAPyramidEnabledAsync(bool enabled);

    /// <summary>
    /// Sets the frame rate of the camera
    /// </summary>
    /// <param name="fps">in frames per second</param>
    /// <returns></returns>
    Task<bool> SetFrameRateAsync(float fps);

    /// <summary>
    /// Sets the shutter speed of the camera
    /// </summary>
    /// <param name="shutterSpeed"> In microseconds</param>
    /// <returns></returns>
    Task<bool> SetShutterSpeedAsync(int shutterSpeed);

    /// <summary>
    /// Sets the exposure compensation in percent
    /// </summary>
    /// <param name="brightnessPercentage">in percent</param>
    /// <returns></returns>
    Task<bool> SetBrightnessAsync(float brightnessPercentage);

    /// <summary>
    /// Sets the Low Light On state
    /// </summary>
    /// <param name="lowLightOn">True for on, false for off</param>
    /// <returns></returns>
    Task<bool> SetLowLightOnAsync(bool lowLightOn);

    /// <summary>
    /// Sets the percentage of brightness for low light boost
    /// </summary>
    /// <param name="lowlightBrightnessPercent">percentage of brightness for low light boost</param>
    /// <returns></returns>
    Task<bool> SetLowLightBrightnessAsync(float lowlightBrightnessPercent);

    /// <summary>
    /// Sets the gain of the camera
    /// </summary>
    /// <param name="gainLevel"></param>
    /// <returns></returns>
    Task<bool> SetGainAsync(IxveToEnumAnalogGain gainLevel);

    /// <summary>
    /// Sets the Image ROI of the camera
    /// </summary>
    /// <param name="roi">The rectangle that outlines the frame</param>
    /// <returns>True for successful command, False if not</returns>
    Task<bool> SetImageROIAsync(Rectangle roi);

    /// <summary>
    /// Sets the bit depth of the camera
    /// </summary>
    /// <param name="imageFormat"></param>
    /// <returns></returns>
    Task<bool> SetBitDepthAsync(IxveToEnumImageFormat imageFormat);

    /// <summary>
    /// Sets the binning
    /// </summary>
    /// <param name="binning"></param>
    /// <returns></returns>
    Task<bool> SetBinningAsync(IxveToEnumBinning binning);

    /// <summary>
    /// Sets the sync in mode
    /// </summary>
    /// <param name="syncInOn">if True, set to external sync input otherwise sets to internal sync input.</param>
    /// <returns></returns>
    Task<bool> SetSyncInOnAsync(bool syncInOn);

    /// <summary>
    /// Asynchronously sets the configuration of the camera's sync-out port.
    /// </summary>
    /// <param name="enabled">Specifies whether the sync-out port is enabled.</param>
    /// <param name="perFrame">True for output per-frame and false for output once per recording</param>
    /// <param name="polarity">Determines signalization for enabled and disabled sync-out port. Default is ActiveLowSyncOut.
    /// <para>ActiveLowSyncOut - Sync-out port generates a pulse </para>
    /// <para>ActiveHighSyncOut - Sync-out port toggles from low to high and high to low </para>
    /// </param>
    /// <param name="pulseWidthMode">Both pulseWidthMode and dutyCyclePercent are available, but very different</param>
    /// <param name="dutyCyclePercent">The duty cycle percentage. Only useful when pulseWidthMode is set to DutyCycle or DutyCycleList. Default is 50. </param>
    Task<bool> SetSyncOutAsync(bool enabled, bool perFrame, SyncOutChannel channel, SyncOutPolarity polarity, SyncOutPulseWidthMode pulseWidthMode, uint? dutyCyclePercent = null);

    /// <summary>
    /// Sets if the fans inside the camera should be running or not
    /// </summary>
    /// <param name="fansOn"></param>
    /// <returns></returns>
    Task<bool> SetFansAsync(bool fansOn);

    /// <summary>
    /// Sets the name for the camera that will be shown on the camera when booting up.
    /// </summary>
    /// <param name="cameraName"></param>
    /// <returns>The success of the operation</returns>
    Task<bool> SetCameraNameAsync(string cameraName);

    /// <summary>Enables or disables automatic deletion of stored recordings after save or transfer.</summary>
    Task<bool> SetAutoDeleteStoredRecordingsEnabledAsync(bool enabled, CancellationToken cancellationToken = default);

    /// <summary>
    /// Sets whether the camera should autosave after every recording
    /// </summary>
    /// <param name="enabled">If True, autosave is turned on, otherwise off</param>
    /// <returns></returns>
    Task<bool> SetAutoSaveAsync(bool enabled);

    /// <summary>
    /// Sets per-sensor autosave target, suffix, optional stored-JPEG format, debounce,
    /// recording reservation, and existing-collision policy.
    /// When JpegFormat.enabled is set, Save JPEGs writes stored JPEG stacks and keeps
    /// persistent/launch/explicit blank JPEG sidecar output disabled.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token</param>
    Task<bool> SetJpegStackAutosaveConfigAsync(
        bool enabled,
        uint debounceMs = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Begins an unattended headless piping session. The SDK owns its lease and
    /// keeps foreground renewal cooperative while reserving the transport.
    /// </summary>
    /// <param name="cancellationToken">Cancels session setup, not the session</param>
    /// <returns>A running session</returns>
    Task<PipingModeSession> BeginPipingSessionAsync(CancellationToken cancellationToken = default);

    /// <summary>Atomically begins headless piping mode and rejects ordinary clients.</summary>
    Task<BeginPipingModeResponse> BeginPipingModeAsync(
        ulong clientInstanceId = 0,
        ulong requestId = 0,
        CancellationToken cancellationToken = default);

    /// <summary>Renews an active headless piping mode lease.</summary>
    Task<KeepAlivePipingModeResponse> KeepAlivePipingModeAsync(
        ulong clientInstanceId = 0,
        ulong leaseId = 0,
        ulong sequence = 0,
        CancellationToken cancellationToken = default);

    /// <summary>Ends headless piping mode and returns the camera to its ordinary busy lease.</summary>
    Task<Response> EndPipingModeAsync(
        ulong clientInstanceId = 0,
        ulong leaseId = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Goes to Live MA
    /// </summary>
    /// <returns></returns>
    Task<bool> LiveMAGoLiveAsync();

    /// <summary>
    /// Start the camera recording using the standard capture method
    /// </summary>
    /// <param name="captureDurationSeconds">the time of the capture</param>
    /// <returns>The success of the operation</returns>
    Task<bool> StartStandardCaptureAsync(float captureDurationSeconds);

    /// <summary>
    /// Start the camera recording using frame count capture
    /// </summary>
    /// <param name="numberOfFrames">the number of frames to capture</param>
    /// <returns>The success of the operation</returns>
    Task<bool> StartFrameCountCaptureAsync(int numberOfFrames);

    /// <summary>Starts the loop recording state machine.
    /// <param name="frameCount">0 = use existing post-trigger duration; N = set post-trigger frame count for record-until-trigger</param>
    /// <param name="playbackFps">Playback FPS. 0 = use current live FPS.</param>
    /// <param name="startFrame">Start frame for playback in FIFO (0 = oldest).</param>
    /// <param name="endFrame">End frame for playback in FIFO. -1 = last captured frame.</param>
    /// <param name="loopCount">Number of record cycles to run before auto-completing. 0 or 1 = single cycle (unlimited for record-until-trigger). N>1 = N cycles (capped at 16).</param>
    /// </summary>
    /// <returns></returns>
    Task<bool> StartRecordLoopAsync(uint frameCount = 0, uint playbackFps = 0, int startFrame = 0, int endFrame = -1, uint loopCount = 0, bool preserveSavedPartitionForPlayback = false);

    /// <summary>Starts a playback loop using the new LoopOperation pass-through.</summary>
    /// <param name="playbackFps">Playback FPS. 0 = use current live FPS.</param>
    /// <param name="startFrame">Start frame in FIFO (0 = oldest).</param>
    /// <param name="endFrame">End frame in FIFO. -1 = last captured frame.</param>
    /// <returns></returns>
    Task<bool> StartPlaybackLoopAsync(uint playbackFps = 0, int startFrame = 0, int endFrame = -1,
        PlaybackSource source = PlaybackSource.ReviewMemory);

    /// <summary>
    /// Returns the loop state and playback range; WaitForLoopReadyAsync polls it.
    /// </summary>
    Task<LoopStatusResponse> GetLoopStatusAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Polls <see cref="GetLoopStatusAsync"/> until the record loop has a playback range configured.
    /// </summary>
    /// <param name="timeoutMs">Maximum time to wait in milliseconds.</param>
    Task<LoopStatusResponse> WaitForLoopReadyAsync(uint timeoutMs, CancellationToken cancellationToken = default);

    /// <summary>
    /// Asks the camera to show one frame of the JPEG-stack playback loop; debounceMs defaults to 0.
    /// </summary>
    Task<RequestJpegStackPlaybackFrameResponse> RequestJpegStackPlaybackFrameAsync(
        uint frameIndex,
        uint debounceMs = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Downloads JPEG-stack playback frames in the given range (inclusive), invoking <paramref name="onFrameAsync"/> for each.
    /// </summary>
    Task DownloadJpegStackFramesAsync(
        uint startFrameIndex,
        uint endFrameIndex,
        Func<DownloadJpegStackFrameResponse, Task> onFrameAsync,
        CancellationToken cancellationToken = default);

    /// <summary>Starts a recording with a pre-trigger phase using the new Loop state machine.</summary>
    /// <param name="preTriggerDurationSeconds">Seconds to record before the trigger event.</param>
    /// <param name="postTriggerDurationSeconds">Seconds to record after the trigger event.</param>
    /// <param name="autoSave">Whether to automatically save after the recording cycle.</param>
    Task<bool> StartPreTriggerAsync(float preTriggerDurationSeconds, float postTriggerDurationSeconds, bool autoSave = true);

    /// <summary>Issues a post-trigger request. Returns false if the camera is not in the recording phase.</summary>
    Task<bool> StartPostTriggerAsync();

    /// <summary>Manually saves a range of frames from the loop memory to the image memory folder.</summary>
    Task<bool> TriggerManualSave(int startFrameIndex, int endFrameIndex);

    /// <summary>
    /// Starts the long recording
    /// </summary>
    /// <param name="duration">How long is the whole recording</param>
    /// <param name="timePerFrame">Time per frame</param>
    /// <param name="timeUnit">hour, minute, second</param>
    /// <returns></returns>
    Task<bool> StartLongRecordAsync(float duration, int timePerFrame, TimeUnit timeUnit);

    /// <summary>
    /// Stops the current recording if there is one
    /// </summary>
    /// <returns></returns>
    Task<bool> StopRecordingAsync();

    /// <summary>
    /// Stops the current internal recording loop
    /// </summary>
    /// <returns></returns>
    Task<bool> StopLoopAsync();

    /// <summary>
    /// Stops the current playback loop, restoring from-memory mode
    /// </summary>
    /// <returns></returns>
    Task<bool> StopPlaybackLoopAsync();

    /// <summary>Deletes the pre-trigger image memory recording using the new ImageMemoryAndAuxFileOperation(DeleteImageMemory).</summary>
    Task<bool> DeleteImageMemoryRecordingAsync();

    /// <summary>
    /// Deletes a file recording from the camera's file directory.
    /// </summary>
    /// <param name="recordingPath">Recording path</param>
    /// <param name="cancellationToken">The cancellation token</param>
    /// <returns>The success of the operation</returns>
    Task<bool> DeleteStoredRecordingAsync(string recordingPath, CancellationToken cancellationToken = default);

    /// <summary>
    /// Deletes all file recordings from the camera's file directory.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token</param>
    /// <returns>The success of the operation</returns>
    Task<bool> DeleteAllStoredRecordingsAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Initializes the ROI Tracker in the IrisMA camera and updates displacement values.
    /// </summary>
    /// <param name="roi">Desired ROI to track</param>
    /// <param name="durationSeconds">The desired duration to track displacement via ROI</param>
    /// <returns></returns>
    Task<bool> StartLiveDisplacementAsync(Rectangle roi, float durationSeconds);

    /// <summary>
    /// Stops the ROI Tracking on the IrisMA Camera
    /// </summary>
    /// <returns></returns>
    Task<bool> StopLiveDisplacementAsync();

    /// <summary>
    /// Powers down the connected camera.
    /// </summary>
    /// <returns></returns>
    Task<bool> PowerDownCameraAsync();

    /// <summary>
    /// Reboots the connected camera.
    /// </summary>
    /// <param name="token">The cancellation token</param>
    /// <returns></returns>
    Task<bool> RebootCameraAsync(CancellationToken token);

    /// <summary>
    /// lineCount defaults to 1000; with continuous set, logging goes on until StopSystemLogging.
    /// </summary>
    void StartSystemLogging(uint lineCount = 1000, bool continuous = false);

    void StopSystemLogging();

    /// <summary>
    /// Gets the status of the firmware on the camera and repository firmware.
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<IrisHSFirmwareStatus> GetFwStatusAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Asynchronously updates the firmware.
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<(bool success, string? message)> UpdateFwAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Downloads version-specific firmware bundle files locally from the firmware repository for <see cref="UpdateFwOfflineAsync(string, CancellationToken)"/>.
    /// Required bundle files are required; optional boot/MCU3 entries are fetched when publisher-listed.
    /// </summary>
    Task<(bool success, string? message, string? versionTag, string? packageDirectoryPath, string? publisherVersionSource)> DownloadFwForOfflineUpdateAsync(
        string destinationDirectoryPath,
        CancellationToken cancellationToken);

    /// <summary>
    /// Updates firmware using bundle files staged to the camera under
    /// <see cref="Constants.FirmwareBundleDeviceStagingDirectory"/> (uploaded via gRPC).
    /// </summary>
    /// <param name="packageDirectoryPath">
    /// Unused when <see cref="IxveTo"/> has open firmware bundle streams, such as after
    /// <see cref="DownloadFwForOfflineUpdateAsync"/> on the same client. Kept for interface
    /// compatibility; other <see cref="IIxveTo"/> implementations may still use a local directory path.
    /// </param>
    /// <param name="cancellationToken"></param>
    Task<(bool success, string? message)> UpdateFwOfflineAsync(string packageDirectoryPath, CancellationToken cancellationToken);

    /// <summary>
    /// Uploads licenses to the camera.
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<UploadLicenseResponse> UploadLicenseFilesAsync(string filePath, CancellationToken cancellationToken);
}
