/*
 * Starts, pauses and finalizes a chunked download of recorded frames from a Fastec camera into an
 * image file. DownloadStart waits out any reconfiguration and clears buffers left by an earlier
 * run. It then splits the frame range into chunks sized by the ROI pixel count, builds the
 * recording properties and initializes the output file. After that it sends the first chunk's
 * settings to the camera and posts free receive buffers. _downloadBufferBlock, guarded by its own
 * lock, the buffer queues and _downloadStartMonitor are shared with the code that consumes
 * received buffers. DownloadPause chooses between waiting for the queue to drain, releasing posted
 * buffers with a null FI_download call, or calling DownloadRestart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using ImageAccess;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using LorraRex;
using FastecImaging;
using ThresholdSetMode = LorraRex.ThresholdSetMode;

namespace MelvaLia
{
public sealed partial class FastecShim : ICameraProperties
{
    #region Download

    /// <summary>
    /// Prepares and launches a download of frames start..stop. It returns false when no download
    /// buffers can be allocated, the output file cannot be initialized, or the camera reports a
    /// parameter error. It throws through LogAndThrow when an SDK call returns non-zero. On success
    /// the first chunk is configured on the camera and buffers are posted.
    /// </summary>
    private bool DownloadStart(string outputFile, UserRecProps uProps, int start, int stop, bool amplifyOnDownload = false, float actualFramerate = 0f, bool isModal = false)
    {
        // waited grows by 100 on each pass whatever TURBO_DELAY_INC is, so the loop gives up after
        // 101 sleeps. It then clears CommandBusy and carries on even if Reconfiguring is still
        // true.
        long waited = 0;
        while (Reconfiguring)
        {
            if (waited > 10000)
            {
                LogString("FastecShim.DownloadStart - Waiting for commandBusy for > 10 sec! - CommandBusy --> false");
                LogFlush();
                CommandBusy = false;
                break;
            }
            waited += 100;
            Thread.Sleep(TURBO_DELAY_INC);
        }

        // Buffers still posted from a previous download mean the block's counters are stale, so
        // the block is reset before new buffers are counted.
        int buffersPosted = 0;
        lock (_downloadBufferBlock)
        {
            buffersPosted = _downloadBufferBlock.BuffersPosted;
        }

        if (buffersPosted > 0)
        {
            LogDownloadBuffers("FastecShim.DownloadStart - WARNING:  _downloadBufferBlock.BuffersPosted > 0", false);
            LogString("FastecShim.DownloadStart - WARNING:  Resetting _downloadBufferBlock");
            LogFlush();
            lock (_downloadBufferBlock)
            {
                _downloadBufferBlock.Reset();
            }
        }

        LogString("FastecShim.DownloadStart - begin");
        LogFlush();

        GetDownloadSettings();

        // Only stop is clamped to the camera's stop_max; start is used as given.
        if (stop > _camera_info.DownloadSettings.stop_max)
        {
            LogString(string.Format("FastecShim.DownloadStart - stop corrected ({0} -> {1})", stop, _camera_info.DownloadSettings.stop_max));
            LogFlush();
            stop = _camera_info.DownloadSettings.stop_max;
        }

        _downloadStartFrame = start;
        _downloadStopFrame = stop;
        // Inclusive count: start 0 and stop 2499 give 2500 expected frames.
        _downloadFramesExpected = 1 + (_downloadStopFrame - _downloadStartFrame);

        // Create chunk list from the frame size and the requested range
        if (_downloadChunks == null)
        {
            _downloadChunks = new List<int[]>();
        }
        _downloadChunks.Clear();

        uint roiWidth = _camera_info.CaptureSettings.sensor.roi_width;
        int roiHeight = (int)_camera_info.CaptureSettings.sensor.roi_height;
        int pixels = (int)roiWidth * roiHeight;
        // Frames above 2,000,000 pixels get 1000 frames per chunk, and frames above 400,000 get
        // 2000. Frames under 100,000 get 5000, and those from 100,000 to 400,000 get 10000.
        int maxChunkFrames = -1;
        if (pixels > 2000000)
        {
            maxChunkFrames = 1000;
        }
        else if (pixels > 400000)
        {
            maxChunkFrames = 2000;
        }
        else if (pixels < 100000)
        {
            maxChunkFrames = 5000;
        }
        else
        {
            maxChunkFrames = 10000;
        }

        // With fewer frames than the limit the whole range is one chunk. A count exactly equal to
        // the limit takes the else branch, which also yields one chunk because chunkStop is
        // clamped to stop.
        if (1 + stop - start < maxChunkFrames)
        {
            _downloadChunks.Add(new int[] { start, stop });
            _downloadChunkSize = stop - start + 1;
        }
        else
        {
            // Example: range 0..2499 with a limit of 1000 gives chunkCount = ceil(2.5) = 3 and
            // chunk size ceil(833.3) = 834.
            int chunkCount = (int)Math.Ceiling((float)(1 + stop - start) / (float)maxChunkFrames);
            _downloadChunkSize = (int)Math.Ceiling((float)(1 + stop - start) / (float)chunkCount);

            int chunkStart = start;
            int chunkStop = chunkStart + _downloadChunkSize;
            if (chunkStop > stop)
            {
                chunkStop = stop;
            }

            // For the example above this adds [0,834] and [835,1669]; the final add after the loop
            // appends [1670,2499]. Because chunkStop is chunkStart plus the size and both ends are
            // inclusive, every chunk but the last spans size + 1 frames.
            while (chunkStop < stop)
            {
                _downloadChunks.Add(new int[] { chunkStart, chunkStop });
                chunkStart = chunkStop + 1;
                chunkStop = chunkStart + _downloadChunkSize;
                if (chunkStop > stop)
                {
                    chunkStop = stop;
                }
            }
            _downloadChunks.Add(new int[] { chunkStart, chunkStop });
        }

        _downloadCurrentChunk = 0;
        _downloadChunkPauseInitFrame = -1;

        // Relies on _downloadChunks being filled and _downloadCurrentChunk being 0, so the
        // forced-error frames are drawn from the first chunk.
        FormChunkForceErrorsList();

        // Only runs when buffers remain from an earlier download. Queued buffers are returned to
        // the free queue before all buffers are deallocated.
        if (_download_buffers.Count > 0)
        {
            LogString(string.Format("FastecShim.DownloadStart - Flushing check _downloadBufferQueue (Count = {0})", _downloadBufferQueue.Count));
            while (_downloadBufferQueue.Count > 0)
            {
                FastecDownloadBuffer queuedBuffer;
                if (_downloadBufferQueue.TryDequeue(out queuedBuffer) && queuedBuffer.Buffer != null)
                {
                    FastecRxBuffer rxBuffer = queuedBuffer.Buffer;
                    _download_buffers_free.Enqueue(rxBuffer);
                    LogString("FastecShim.DownloadStart - flush buffer to free queue");
                    LogFlush();
                }
            }

            DeAllocateDownloadBuffers();
            LogDownloadBuffers("FastecShim.DownloadStart - queue cleanup and deallocate", false);

            lock (_downloadBufferBlock)
            {
                _downloadBufferBlock.MaxRcvdFrame = -1;
                _downloadBufferBlock.DownloadStopFrame = 0;
                _downloadBufferBlock.ChunkStopFrame = 0;
                _downloadBufferBlock.ChunkStartFrame = 0;
                _downloadBufferBlock.DroppedFramesList.Clear();

                // Every buffer should be in exactly one place: queued, posted to the camera, or
                // free. A mismatch is only logged.
                if (_downloadBufferQueue.Count + _downloadBufferBlock.BuffersPosted + _download_buffers_free.Count != _download_buffers.Count)
                {
                    LogString("FastecShim.DownloadStart - WARNING: download buffer count inconsistency!");
                    LogFlush();
                }
            }
        }

        RecoverMemory("FastecShim.DownloadStart", true);

        lock (_dlResetEOSLock)
        {
            _dlResetEOS = true;
        }

        _downloadBuffersMax = 0;
        _downloadStreamRdErr = 0;
        _downloadStreamTotal = 0;

        _lastDownloadBufferReceived = DateTime.MaxValue;
        _lastDownloadBufferDequeue = DateTime.MaxValue;

        LogDownloadBuffers("FastecShim.DownloadStart - before AllocateDownloadBuffers", false);
        AllocateDownloadBuffers();
        LogDownloadBuffers("FastecShim.DownloadStart - after AllocateDownloadBuffers", false);

        // AllocateDownloadBuffers may leave the list empty, and nothing can be received without
        // buffers.
        if (_download_buffers.Count == 0)
        {
            LogString("FastecShim.DownloadStart - No download buffers available. Aborting");
            return false;
        }

        // Recording properties of the output file
        enImageFormat imageFormat = BitsPerPixel == 12 ? enImageFormat.Mono12 : enImageFormat.Mono8;
        // Camera identity strings come from the camera information; firmware version, memory size
        // and sensor type are written as fixed placeholders.
        string manufacturer = CharsToString(_camera_info.CameraInformation.manufacturer_info);
        string firmwareVersion = string.Empty;
        string deviceVersion = CharsToString(_camera_info.CameraInformation.device_version);
        uint memorySize = 0u;
        string modelName = CharsToString(_camera_info.CameraInformation.model_name);
        string resolution = string.Format("{0}x{1}", MaxWidth, MaxHeight);
        string sensorType = "N/A";
        string serialNumber = CharsToString(_camera_info.CameraInformation.serial_number);
        byte bayerPattern = 0;

        // isModal takes precedence. Otherwise a model name starting with "HS" selects FastecHS,
        // and any other model selects FastecTS.
        enAcquisitionDevice device = enAcquisitionDevice.Unknown;
        if (isModal)
        {
            device = enAcquisitionDevice.FastecModal;
        }
        else if (ActiveCameraModel.StartsWith("HS"))
        {
            device = enAcquisitionDevice.FastecHS;
        }
        else
        {
            device = enAcquisitionDevice.FastecTS;
        }

        // Many constructor arguments are fixed zeros, nulls or defaults. The blocks below fill in
        // timer, lens, threshold and pre-trigger values only when they apply.
        _downloadRecProps = new ImageAccess.RecordingProperties(Width, Height, Left, Top, Framerate, FMax, 0d, Shutter, ShutterPercentage,
            imageFormat, manufacturer, firmwareVersion, deviceVersion, memorySize, modelName, resolution, sensorType, serialNumber,
            uProps.FocalLength, uProps.Distance, uProps.DistanceUnits, uProps.DistanceCalculated,
            enLightingType.Continuous, enAcquisitionMode.Normal, uProps.AcquisitionType, uProps.UserDescription, uProps.LineFrequency,
            bayerPattern, uProps.FrameOrientationRequested, enFrameOrientation.Normal, actualFramerate, AnalogGain, Binning, device,
            uProps.AssetSpeed, 0d, 0d, 0d, 0d, enTimeUnit.Seconds, 0u, (byte)0, 0d, 0, 0, null, 0d, (Rectangle?)null,
            enELensType.None, 0f, 0f, 0f, null);

        if (uProps.AcquisitionType == enAcquisitionType.Timer)
        {
            _downloadRecProps.TimerDelay = uProps.TimerDelay;
        }

        if (LensControlAvailable && LensConnected)
        {
            _downloadRecProps.ELensType = enELensType.Fastec;
            _downloadRecProps.ELensModel = LensName;
            _downloadRecProps.ELensAperture = LensApertureSetting;
            _downloadRecProps.ELensFocus = LensFocusSetting;
            _downloadRecProps.ELensZoom = LensZoomSetting;
        }

        if (uProps.ThresholdSetBy != 0)
        {
            _downloadRecProps.Threshold_Low = uProps.ThresholdLow;
            _downloadRecProps.Threshold_High = uProps.ThresholdHigh;
            _downloadRecProps.Threshold_SetBy = (ThresholdSetMode)uProps.ThresholdSetBy;
        }

        if (uProps.AcquisitionType == enAcquisitionType.PreTrigger)
        {
            _downloadRecProps.PreTriggerImages = ActualPreTriggerFramesUser;
        }

        _downloadFile = outputFile;
        LogString("FastecShim.DownloadStart - Downloading to file '" + _downloadFile + "'");

        // The output file is initialized before any camera settings change, so a file error leaves
        // the camera untouched.
        if (!_imageFileAccess.InitializeImageFile(_downloadFile, _downloadRecProps, false))
        {
            LogString("FastecShim.DownloadStart - Error initializing output file");
            return false;
        }

        LogString(string.Format("FastecShim.DownloadStart - amplifyOnDownload = {0}", amplifyOnDownload));
        _amplifyOnDownload = amplifyOnDownload;
        if (_amplifyOnDownload)
        {
            if (_downloadAmpl == null)
            {
                _downloadAmpl = new AcqAmplification(_logger);
            }

            // A 90 or 270 degree rotation swaps the frame's width and height, so the amplifier is
            // set up with the rotated dimensions.
            int amplWidth = Width;
            int amplHeight = Height;
            if (_downloadRecProps.FrameOrientationRequested == enFrameOrientation.Rotate90 ||
                _downloadRecProps.FrameOrientationRequested == enFrameOrientation.Rotate270)
            {
                amplWidth = Height;
                amplHeight = Width;
            }
            _downloadAmpl.SetUp(amplWidth, amplHeight);
        }

        // reset monitor variables
        _prevDownloadBufferTime = DateTime.MinValue;
        _prevPBufFrameNo = uint.MaxValue;
        _prevPFrmFrameNo = uint.MaxValue;
        _lastDownloadFrameDequeue = DateTime.MaxValue;
        _downloadCancelledTime = DateTime.MaxValue;
        _lastDownloadPause = DateTime.MaxValue;

        // All cancel and abort state from a previous download is cleared before DownloadState
        // moves to Starting.
        _downloadCancelRequest = false;
        _downloadAbortRequest = false;
        _downloadCancelled = false;
        _downloadAborted = false;
        _downloadInProgress = false;

        DownloadState = ShimDownloadState.Starting;

        GetDownloadSettings();
        // Flags are cleared before the settings are read. Each block below then marks only the
        // fields it changes, setting that field's flag and settings.flags to 2.
        _camera_info.ClearAllFlags();

        Fastec.FI_DOWNLOAD_SETTINGS settings = _camera_info.DownloadSettings;

        if (settings.turbo_pkt_len != 9000u)
        {
            settings.turbo_pkt_len = 9000u;
            settings.turbo_pkt_len_flags = 2u;
            settings.flags = 2u;
        }

        if (settings.turbo_delay_us != _downloadTurboDelay)
        {
            settings.turbo_delay_us = _downloadTurboDelay;
            settings.turbo_delay_us_flags = 2u;
            settings.flags = 2u;
        }

        // This block sets only rate_control_flags and leaves settings.flags alone, so a change
        // here by itself does not stop the tweak further down.
        if (settings.pause_count != 20u || settings.resume_count != 50u)
        {
            settings.pause_count = 20u;
            settings.resume_count = 50u;
            settings.rate_control_flags = 2u;
        }

        if (settings.format != 32u)
        {
            settings.format = 32u;
            settings.format_flags = 2u;
            settings.flags = 2u;
        }

        if (settings.start != _downloadChunks[_downloadCurrentChunk][0])
        {
            settings.start = _downloadChunks[_downloadCurrentChunk][0];
            settings.start_flags = 2u;
            settings.flags = 2u;
        }

        // The chunk's stop frame is clamped again against stop_max from the refreshed settings.
        int chunkStopFrame = _downloadChunks[_downloadCurrentChunk][1] > _camera_info.DownloadSettings.stop_max
            ? _camera_info.DownloadSettings.stop_max
            : _downloadChunks[_downloadCurrentChunk][1];
        if (settings.stop != chunkStopFrame)
        {
            settings.stop = chunkStopFrame;
            settings.stop_flags = 2u;
            settings.flags = 2u;
        }

        // When no field has been marked, turbo_delay_us is raised by one so the setup call always
        // carries a marked change.
        if (settings.flags == 0u)
        {
            LogString("FastecShim.DownloadStart - NOTE: Download settings unchanged.  Tweaking turboDelay");
            settings.turbo_delay_us = _downloadTurboDelay + 1u;
            settings.turbo_delay_us_flags = 2u;
            settings.flags = 2u;
        }

        // DownloadSettingsValid stays false from here on in this method, including on the
        // parameter-error return.
        _camera_info.DownloadSettingsValid = false;

        Fastec.FI_DOWNLOAD_SETTINGS settingsResult = default(Fastec.FI_DOWNLOAD_SETTINGS);
        // The result structure is initialized with its SDK size before FI_setup_download_syn fills
        // it.
        if (Fastec.FI_download_settings_init(ref settingsResult, Fastec.FI_DOWNLOAD_SETTINGS_Size()) != 0)
        {
            LogAndThrow(new Exception("FastecShim.DownloadStart - FI_download_settings_init failed"));
        }

        LogString("FastecShim.DownloadStart - calling FI_setup_download_syn:");
        LogString(string.Format("     start = {0} stop = {1} format = {2}", settings.start, settings.stop, FastecUtility.str_format(settings.format)));
        LogString(string.Format("     turbo_pkt_len = {0} turbo_delay_us = {1}", settings.turbo_pkt_len, settings.turbo_delay_us));
        LogString(string.Format("     pause_count = {0} resume_count = {1}", settings.pause_count, settings.resume_count));

        if (Fastec.FI_setup_download_syn(_client_handle, _camera_handle, ref settings, ref settingsResult) != 0)
        {
            LogAndThrow(new Exception("FastecShim.DownloadStart - FI_setup_download_syn failure (!= FI_OK)"));
        }

        // A result flag value of 4 is treated as a rejected parameter. The method returns false
        // without throwing, and the settings are not stored.
        if ((settingsResult.flags & 4u) != 0u)
        {
            LogString("FastecShim.DownloadStart - Parameter error in FI_setup_download_syn:");
            return false;
        }

        // The accepted settings become both the camera's current settings and the
        // previous-settings reference.
        _camera_info.DownloadSettings = settings;
        _prevDlSettings = settings;
        _prevDlSettingsValid = true;

        _downloadDropRecover = false;

        lock (_downloadBufferBlock)
        {
            _downloadBufferBlock.DownloadStopFrame = _downloadStopFrame;
            _downloadBufferBlock.MaxRcvdFrame = -1;
            _downloadBufferBlock.DroppedFramesList.Clear();

            // The start and stop parameters are overwritten with chunk 0's bounds, which the
            // buffer block uses as the active chunk window.
            _downloadCurrentChunk = 0;
            start = _downloadChunks[_downloadCurrentChunk][0];
            stop = _downloadChunks[_downloadCurrentChunk][1];
            _downloadBufferBlock.ChunkStartFrame = start;
            _downloadBufferBlock.ChunkStopFrame = stop;

            LogString(string.Format("FastecShim.DownloadStart - BEGINNING CHUNK {0} ({1} - {2})", _downloadCurrentChunk, _downloadBufferBlock.ChunkStartFrame, _downloadBufferBlock.ChunkStopFrame));
            LogFlush();
        }

        _currentStartFrame = _camera_info.DownloadSettings.start;
        _currentStopFrame = _camera_info.DownloadSettings.stop;
        LogString(string.Format("FastecShim.DownloadStart - _currentStartFrame = {0}  _currentStopFrame = {1}", _currentStartFrame, _currentStopFrame));
        LogFlush();

        _downloadFrameWidth = Width;
        _downloadFrameHeight = Height;
        _downloadBitsPerPixel = BitsPerPixel;
        _downloadBinning = Binning;

        // 12-bit frames need 1.5 bytes per pixel, so 1280 x 1024 gives 1,966,080 bytes, against
        // 1,310,720 for 8-bit.
        _downloadBytes = _downloadBitsPerPixel == 12
            ? new byte[_downloadFrameWidth * _downloadFrameHeight * 3 / 2]
            : new byte[_downloadFrameWidth * _downloadFrameHeight];

        _downloadStartTime = DateTime.Now;
        _downloadFrameRate = Framerate;
        _downloadFramesReceived = 0;
        _downloadLastGoodFrame = -1;
        _downloadLastSavedFrame = -1;

        _downloadCurDroppedFrames = 0u;
        _downloadMaxDroppedFrames = 0u;
        _downloadMaxRepeatedFrames = 0u;
        _downloadMaxDropBlock = 0u;
        _downloadRestarts = 0u;
        _downloadTimeouts = 0u;
        _downloadRestartTicks = 0L;
        _downloadRepauses = 0;
        _downloadMaxProcFrame = -1;
        _downloadPrevRcvdFrame = -1;

        // DownloadPause indexes this array by (int)pauseType, so exactly seven counters must
        // exist. They are zeroed for the new download.
        if (_downloadPauseTypes.Length != 7)
        {
            throw new Exception("DownloadStart - DownloadPauseType inconsistency");
        }
        for (int i = 0; i < _downloadPauseTypes.Length; i++)
        {
            _downloadPauseTypes[i] = 0;
        }

        LogString(string.Format("FastecShim.DownloadStart - {0}  {1} x {2}  {3}-bit Frames  binning {4}",
            _downloadFramesExpected, _downloadFrameWidth, _downloadFrameHeight, _downloadBitsPerPixel, _downloadBinning));
        LogFlush();

        // The in-progress flag is set before buffers are posted, since the camera may start
        // filling them once FI_download accepts them.
        _downloadInProgress = true;

        LogDownloadBuffersBrief("FastecShim.DownloadStart - before push buffers to camera (start)");

        lock (_downloadBufferBlock)
        {
            // Posting stops at whichever comes first: no free buffers, _downloadBuffersInit
            // reached, or the block no longer needs buffers. A failed TryDequeue just repeats the
            // check.
            while (_download_buffers_free.Count > 0 &&
                   _downloadBufferBlock.BuffersPosted < _downloadBuffersInit &&
                   _downloadBufferBlock.BuffersNeeded)
            {
                FastecRxBuffer freeBuffer;
                if (_download_buffers_free.TryDequeue(out freeBuffer))
                {
                    // The buffer header is pinned for the camera. On failure it is unpinned before
                    // throwing, so the pin is not left held.
                    if (Fastec.FI_download(_client_handle, _camera_handle, freeBuffer.PinHeader()) != 0)
                    {
                        freeBuffer.UnpinHeader();
                        LogAndThrow(new Exception("FastecShim.DownloadStart - FI_download() failure (!= FI_OK)"));
                    }
                    _downloadBufferBlock.BuffersPosted++;
                }
            }
        }

        lock (_downloadStartMonitor)
        {
            // ResetDownloadStart clears the monitor, but the Active flag it had before is restored
            // afterwards.
            bool wasActive = _downloadStartMonitor.Active;
            if (wasActive)
            {
                LogString("FastecShim.DownloadStart - StartMonitor.Active already set!");
            }
            _downloadStartMonitor.ResetDownloadStart();
            _downloadStartMonitor.Active = wasActive;
        }

        LogDownloadBuffersBrief("FastecShim.DownloadStart - after push buffers to camera (start)");
        LogString("FastecShim.DownloadStart - end");
        LogFlush();

        return true;
    }

    /// <summary>
    /// Force read errors on download (test of automatic download restart)
    /// </summary>
    public bool ForceDownloadReadErrors
    {
        get { return _forceDownloadReadErrors; }
        set { _forceDownloadReadErrors = value; }
    }

    /// <summary>
    /// Percentage of frames of a chunk with forced read errors
    /// </summary>
    public float ForceDownloadReadErrorsPercent
    {
        get { return _forceDownloadReadErrorsPercent; }
        set { _forceDownloadReadErrorsPercent = value; }
    }

    /// <summary>
    /// Rebuilds the list of frames in the current chunk that get a forced read error. The list is
    /// always cleared, so it is empty whenever forcing is off.
    /// </summary>
    private void FormChunkForceErrorsList()
    {
        _forceDownloadReadErrorFrames.Clear();

        if (_forceDownloadReadErrors)
        {
            int chunkStart = _downloadChunks[_downloadCurrentChunk][0];
            int chunkStop = _downloadChunks[_downloadCurrentChunk][1];
            // Example: chunk 0..834 at 10 percent gives ceil(834 * 0.1) = ceil(83.4) = 84 draws.
            // The span used is stop minus start, not the inclusive frame count.
            int errorCount = (int)Math.Ceiling((chunkStop - chunkStart) * _forceDownloadReadErrorsPercent / 100f);

            List<uint> errorFrames = new List<uint>();
            for (int i = 0; i < errorCount; i++)
            {
                // Random.Next excludes its upper bound, so the chunk's last frame is never chosen.
                errorFrames.Add((uint)_randomNumber.Next(chunkStart, chunkStop));
            }

            // Duplicate draws are removed, so the list can hold fewer than errorCount frames. It
            // ends up sorted ascending.
            _forceDownloadReadErrorFrames = errorFrames.Distinct().ToList();
            _forceDownloadReadErrorFrames.Sort();
        }
    }

    /// <summary>
    /// Moves the state to Finalizing and calls FI_download with a null info pointer. Any non-zero
    /// return is thrown.
    /// </summary>
    private void DownloadFinalize()
    {
        LogDownloadBuffers("FastecShim.DownloadFinalize", true);

        DownloadState = ShimDownloadState.Finalizing;

        LogString("FastecShim.DownloadFinalize - calling Fastec.FI_download (info = null)");
        if (Fastec.FI_download(_client_handle, _camera_handle, IntPtr.Zero) != 0)
        {
            LogAndThrow(new Exception("FastecShim.DownloadFinalize - FI_download failure (!= FI_OK)"));
        }
    }

    /// <summary>
    /// Records the pause and either waits for queued buffers to drain, releases posted buffers on
    /// the camera, or restarts the download at once.
    /// </summary>
    private void DownloadPause(DownloadPauseType pauseType)
    {
        LogString(string.Format("FastecShim.DownloadPause ({0})", pauseType));
        LogDownloadBuffers("FastecShim.DownloadPause", true);

        bool forceRestart = false;

        lock (_downloadBufferBlock)
        {
            // With no buffers posted, nothing remains for the camera to return, so a restart is
            // planned unless a later branch overrides it.
            if (_downloadBufferBlock.BuffersPosted <= 0)
            {
                LogString("FastecShim.DownloadPause - buffersPosted <= 0.  Forcing restart");
                LogFlush();
                forceRestart = true;
            }
        }

        _lastDownloadPause = DateTime.Now;
        _lastDownloadPauseType = pauseType;
        // Per-type pause counter, sized to seven by DownloadStart.
        _downloadPauseTypes[(int)pauseType]++;

        // Chunk and FrmDropRecover pauses wait for queued buffers to be processed. They set Pause,
        // ProcWait and Active on the start monitor instead of calling the camera. With an empty
        // queue they restart immediately.
        if (pauseType == DownloadPauseType.Chunk || pauseType == DownloadPauseType.FrmDropRecover)
        {
            if (_downloadBufferQueue.Count > 0)
            {
                LogString(string.Format("FastecShim.DownloadPause - {0}.  Wait for _downloadBufferQueue to empty", pauseType));
                DownloadState = ShimDownloadState.Pausing;

                lock (_downloadStartMonitor)
                {
                    _downloadStartMonitor.Pause = true;
                    _downloadStartMonitor.ProcWait = true;
                    _downloadStartMonitor.Active = true;
                }
                LogStartMonitor(_downloadStartMonitor);

                // A non-empty queue overrides the restart planned when no buffers were posted,
                // because the pause is driven by queue processing.
                forceRestart = false;
            }
            else
            {
                LogString(string.Format("FastecShim.DownloadPause - {0}.  Forcing restart", pauseType));
                forceRestart = true;
            }
            LogFlush();
        }
        else if (pauseType == DownloadPauseType.QueueTimeout)
        {
            // A queue timeout always restarts, whatever the buffer state.
            LogString("FastecShim.DownloadPause - DownloadPauseType.QueueTimeout.  Forcing restart");
            LogFlush();
            forceRestart = true;
        }
        else
        {
            // Every other pause type sets Pause on the monitor and calls FI_download with a null
            // info pointer. A restart from the zero-posted check can still follow.
            DownloadState = ShimDownloadState.Pausing;

            _lastDownloadPause = DateTime.Now;
            _lastDownloadPauseType = pauseType;

            lock (_downloadStartMonitor)
            {
                _downloadStartMonitor.Pause = true;
            }
            LogStartMonitor(_downloadStartMonitor);

            LogDownloadBuffersBrief("FastecShim.DownloadPause - before buffer release");
            LogString("FastecShim.DownloadPause - calling Fastec.FI_download (info = null)");
            LogFlush();

            if (Fastec.FI_download(_client_handle, _camera_handle, IntPtr.Zero) != 0)
            {
                LogAndThrow(new Exception("FastecShim.DownloadPause - FI_download failure (!= FI_OK)"));
            }

            LogString("FastecShim.DownloadPause - after Fastec.FI_download (info = null)");
            LogFlush();
        }

        // DownloadRestart runs last, after the pause has been recorded and logged.
        if (forceRestart)
        {
            LogString("FastecShim.DownloadPause - forceRestart = true.  Calling DownloadRestart");
            LogFlush();
            DownloadRestart();
        }
    }

    #endregion
}
}
