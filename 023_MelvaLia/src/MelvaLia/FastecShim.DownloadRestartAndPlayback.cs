/*
 * Re-arms a camera download after a stall or a finished range, cancels downloads, and drives
 * review-mode playback through the Fastec library. DownloadRestart first records in the shared
 * start monitor why the restart happened. It may raise the turbo delay or give up, then picks the
 * next frame range from the download buffer block, sends it with FI_setup_download_syn and posts
 * free buffers with FI_download. DownloadCancel and PlaybackStop both pass IntPtr.Zero in place of
 * a buffer header, which PlaybackStop uses to release posted buffers. PlaybackControl builds a
 * playback request, sends it with FI_setup_playback_syn and retries on parameter errors or a stale
 * current frame; PlaybackStart posts playback buffers and then parks playback through
 * PlaybackReset. Each change to the fields of _downloadBufferBlock and _downloadStartMonitor in
 * this file happens under the matching lock.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using FastecImaging;
using QUAVIREX;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using LorraRex;

namespace MelvaLia
{
    public sealed partial class FastecShim : ICameraProperties
    {
        #region -------- Download methods --------
        #region --- DownloadRestart ---
        /// <summary>
        /// Re-arms the download. It counts the retry, chooses the next frame range (rest of chunk,
        /// dropped frames, next chunk or completion), configures the camera and posts buffers. It
        /// returns early after a fatal no-frame failure, after finalizing a completed download, or
        /// after a parameter error; library call failures go through LogAndThrow.
        /// </summary>
        private void DownloadRestart()
        {
            LogDownloadBuffers("FastecShim.DownloadRestart - begin", true);

            int buffersFree;
            int buffersTotal;
            // The total should equal free plus posted buffers; a mismatch is only logged, so the
            // restart continues with the counts as they are rather than stopping.
            lock (_downloadBufferBlock)
            {
                buffersFree = _download_buffers_free.Count;
                buffersTotal = _download_buffers.Count;
                if(buffersTotal != _downloadBufferBlock.BuffersPosted + buffersFree)
                {
                    LogString($"FastecShim.DownloadRestart - WARNING:  buffersFree ({buffersFree}) + " +
                                $"buffersPosted ({_downloadBufferBlock.BuffersPosted}) != buffersTotal ({buffersTotal})");
                    LogFlush();
                }
            }

            LogString($"FastecShim.DownloadRestart - buffer queue {_downloadBufferQueue.Count}  frame queue {_downloadFrameQueue.Count}");
            LogFlush();

            RecoverMemory("FastecShim.DownloadRestart", true);

            DownloadState = ShimDownloadState.Restarting;

            // Per-attempt tracking is reset here. The previous received frame becomes -1 and both
            // last-seen times become DateTime.MaxValue, marking that nothing has arrived or been
            // dequeued since this restart; _downloadRestarts keeps counting across restarts.
            _downloadRestarts++;
            _downloadPrevRcvdFrame = -1;
            _downloadFramesReceived = 0;
            _lastDownloadBufferReceived = DateTime.MaxValue;
            _lastDownloadBufferDequeue = DateTime.MaxValue;

            var errorFailure = false;
            var noFrmFailure = false;
            lock (_downloadStartMonitor)
            {
                // A monitor that is neither active nor paused means a fresh start: it is reset and
                // armed without counting a retry. Otherwise this restart is a retry, and whether a
                // buffer arrived since the last arm decides which counter grows.
                if (!_downloadStartMonitor.Active && !_downloadStartMonitor.Pause)
                {
                    _downloadStartMonitor.ResetDownloadStart();
                    _downloadStartMonitor.Active = true;
                }
                else
                {
                    _downloadStartMonitor.Ticks = 0;
                    _downloadStartMonitor.Pause = false;
                    _downloadStartMonitor.ProcWait = false;
                    // Count reasons
                    if (_downloadStartMonitor.GotBuffer)
                    {
                        // Restarts that follow a dropped-frame recovery pause do not add to the
                        // error retry counters, so the error limit is reached only through other
                        // pause types.
                        if (_lastDownloadPauseType != DownloadPauseType.FrmDropRecover)
                        {
                            _downloadStartMonitor.CurErrorRetries++;
                            _downloadStartMonitor.TotErrorRetries++;
                            LogString("FastecShim.DownloadRestart - CurErrorRetries = " + _downloadStartMonitor.CurErrorRetries);
                            LogFlush();
                        }
                        // Chunk pauses, like dropped-frame recovery pauses, neither raise the
                        // turbo delay nor move the download toward the error abort.
                        if (_lastDownloadPauseType != DownloadPauseType.FrmDropRecover && _lastDownloadPauseType != DownloadPauseType.Chunk)              // Then deal with this issue
                        {
                            // Increase turbo_delay under certain conditions
                            if ((_downloadStartMonitor.CurErrorRetries % 2 == 0) && (_downloadTurboDelay + TURBO_DELAY_INC) < 2000)
                            {
                                // The delay grows only on even CurErrorRetries and only while the
                                // result stays below 2000. Example with an increment of 250: at
                                // 1500 and CurErrorRetries 2 it becomes 1750; at CurErrorRetries 4
                                // it would reach 2000, which is not below 2000, so it stays at
                                // 1750. _downloadTurboDelayMax keeps the highest value reached.
                                _downloadTurboDelay += TURBO_DELAY_INC;
                                if (_downloadTurboDelay > _downloadTurboDelayMax)
                                    _downloadTurboDelayMax = _downloadTurboDelay;
                                LogString($"FastecShim.DownloadRestart - _downloadTurboDelay -> {_downloadTurboDelay}");
                                LogFlush();
                            }
                            // Abort Condition
                            if (_downloadStartMonitor.CurErrorRetries > _maxFailedErrorRestartTries)
                            {
                                // Exceeding the error limit does not abort the download: after the
                                // lock is released a slow-progress warning is shown and the
                                // monitor is re-armed, so the retry count starts over.
                                errorFailure = true;
                                _downloadStartMonitor.Active = false;
                            }
                        }
                    }
                    else
                    {
                        // No buffer arrived since the last arm, so this counts as a no-frame
                        // retry; once CurNoFrmRetries passes _maxFailedNoFrmRestartTries the
                        // download is cancelled as a hard error below.
                        _downloadStartMonitor.CurNoFrmRetries++;
                        _downloadStartMonitor.TotNoFrmRetries++;
                        LogString("FastecShim.DownloadRestart - CurNoFrmRetries = " + _downloadStartMonitor.CurNoFrmRetries);
                        LogFlush();
                        // Abort Condition
                        if (_downloadStartMonitor.CurNoFrmRetries > _maxFailedNoFrmRestartTries)
                        {
                            noFrmFailure = true;
                            _downloadStartMonitor.Active = false;
                        }
                    }
                }
            }

            // The decisions are acted on after the first lock is released, so the warning
            // callback, DownloadCancel and the event handlers run without _downloadStartMonitor
            // held.
            if(errorFailure)
            {
                _downloadShowWarning("Download progress is being significantly slowed, please be patient.");
                lock (_downloadStartMonitor)
                {
                    _downloadStartMonitor.ResetDownloadStart();
                    _downloadStartMonitor.Active = true;
                }
            }
            else
            {
                if(noFrmFailure)
                {
                    LogString("FastecShim.DownloadRestart - " + _maxFailedNoFrmRestartTries +
                        " restarts have failed to receive a buffer.  Cancelling the download and raising the FatalDownloadFailure event");
                    lock (_downloadStartMonitor)
                    {
                        _downloadStartMonitor.Active = false;
                    }
                    // DownloadCancel(true) sets the abort request rather than the cancel request,
                    // and FatalDownloadFailure is raised only after that; no new range is set up.
                    DownloadCancel(true);
                    LogString("FastecShim.DownloadRestart - invoking FatalDownloadFailure event");
                    LogFlush();
                    FatalDownloadFailure?.Invoke(this);
                    return;
                }

                // Ordinary retry: the monitor is re-armed with its tick count zeroed and GotBuffer
                // cleared, so the next restart can tell whether this attempt received anything.
                lock (_downloadStartMonitor)
                {
                    _downloadStartMonitor.Ticks = 0;
                    _downloadStartMonitor.Active = true;
                    _downloadStartMonitor.Pause = false;
                    _downloadStartMonitor.ProcWait = false;
                    _downloadStartMonitor.GotBuffer = false;
                }
            }

            GetDownloadSettings();
            _camera_info.ClearAllFlags();

            var startFrame = -1;
            var stopFrame = -1;

            // _downloadDropRecover is recomputed on every restart. It is true only when the range
            // below is a run of dropped frames, and only then may the range be a single frame.
            _downloadDropRecover = false;
            var device_removed = false; // track devices removed during restart
            lock(_downloadBufferBlock)
            {
                // SyncDroppedFrameInfo takes both dropped-frame counters by ref and returns true
                // when it had to correct them; the correction is only logged.
                if(_downloadBufferBlock.SyncDroppedFrameInfo(ref _downloadCurDroppedFrames, ref _downloadMaxDroppedFrames))
                {
                    LogString("FastecShim.DownloadRestart - WARNING: _downloadCurDroppedFrames sync correction");
                    LogFlush();
                }
                // The branches are tried in order: nothing received yet, the rest of the current
                // chunk, dropped frames, the next chunk, then completion. Dropped frames are
                // re-requested only once the chunk's last frame has been received. Example: with
                // ChunkStopFrame 200 and MaxRcvdFrame 120 the range is 121 to 200.
                if (_downloadBufferBlock.MaxRcvdFrame < 0)
                {  // special case of all dropped frames
                    // With no frame received at all, the range restarts at
                    // _actPreTriggerFramesNonUser rather than at ChunkStartFrame.
                    startFrame = (int) _actPreTriggerFramesNonUser;
                    stopFrame = _downloadBufferBlock.ChunkStopFrame;
                }
                else if (_downloadBufferBlock.MaxRcvdFrame < _downloadBufferBlock.ChunkStopFrame)
                {
                    startFrame = _downloadBufferBlock.MaxRcvdFrame + 1;
                    stopFrame = _downloadBufferBlock.ChunkStopFrame;
                }
                else if (_downloadBufferBlock.DroppedFramesList.Count > 0)
                {
                    // Only the first consecutive run in the list is requested. Example: a list of
                    // 40, 41, 42, 57 gives start 40 and stop 42, because 57 - 1 is not 42; frame
                    // 57 is left for a later restart.
                    _downloadDropRecover = true;
                    startFrame = _downloadBufferBlock.DroppedFramesList[0];
                    stopFrame = startFrame;
                    for (var i = 1; i < _downloadBufferBlock.DroppedFramesList.Count; i++)
                    {
                        if (_downloadBufferBlock.DroppedFramesList[i] - 1 != stopFrame)
                            break;
                        stopFrame++;
                    }
                }
                else if (_downloadBufferBlock.ChunkStopFrame < _downloadBufferBlock.DownloadStopFrame)
                {
                    var msg = $"FastecShim.DownloadRestart - FINISHED WITH CHUNK {_downloadCurrentChunk} " +
                              $"({_downloadBufferBlock.ChunkStartFrame} - {_downloadBufferBlock.ChunkStopFrame})";
                    // The next chunk's bounds come from _downloadChunks, where each entry holds
                    // the start at index 0 and the stop at index 1. They are written into the
                    // buffer block before FormChunkForceErrorsList runs, so it runs with the new
                    // bounds in place.
                    _downloadCurrentChunk += 1;
                    startFrame = _downloadChunks[_downloadCurrentChunk][0];
                    stopFrame = _downloadChunks[_downloadCurrentChunk][1];
                    _downloadBufferBlock.ChunkStartFrame = startFrame; // New Chunk exists
                    _downloadBufferBlock.ChunkStopFrame = stopFrame;   // New Chunk exists
                    FormChunkForceErrorsList();
                    msg += $"  BEGINNING CHUNK {_downloadCurrentChunk} " +
                               $"({_downloadBufferBlock.ChunkStartFrame} - {_downloadBufferBlock.ChunkStopFrame})";
                    LogString(msg);
                    LogFlush();
                }
                // Download COMPLETED
                else if (_downloadBufferBlock.ChunkStopFrame >= _downloadBufferBlock.DownloadStopFrame)
                {
                    LogString("FastecShim.DownloadRestart - ALL CHUNKS COMPLETE: Finalizing Download");
                    LogFlush();
                    // The monitor is fully reset and deactivated before DownloadFinalize, and the
                    // method then returns without setting up another range or posting buffers.
                    lock (_downloadStartMonitor)
                    {
                        _downloadStartMonitor.Ticks = 0;
                        _downloadStartMonitor.Active = false;
                        _downloadStartMonitor.Pause = false;
                        _downloadStartMonitor.ProcWait = false;
                        _downloadStartMonitor.GotBuffer = false;
                    }
                    DownloadFinalize();
                    LogString("FastecShim.DownloadRestart - after DownloadFinalize");
                    return;
                }
                else
                    LogAndThrow(new Exception("FastecShim.DownloadRestart - DownloadRestart with maxRcvd > stopFrame and DroppedFrames <= 0"));
            }
            #region --- FI_setup_download_syn ---
            if (device_removed) return;

            // The order of the clamps matters. Start is capped at start_max first, then a
            // non-recovery range is widened to at least two frames, then stop is capped at
            // stop_max. Example with start_max 999 and stop_max 1000: a start of 1005 becomes 999
            // and its stop becomes 1000.
            if (startFrame > _camera_info.DownloadSettings.start_max)
            {
                LogString("FastecShim.DownloadRestart - CAUTION - moving start to before last frame");
                startFrame = _camera_info.DownloadSettings.start_max;
            }
            if (!_downloadDropRecover && stopFrame <= startFrame)
                stopFrame = startFrame + 1;
            if (stopFrame > _camera_info.DownloadSettings.stop_max)
            {
                LogString("FastecShim.DownloadRestart - CAUTION - moving stop to last frame");
                stopFrame = _camera_info.DownloadSettings.stop_max;
            }

            // Each field that differs from the wanted value is set together with its own _flags
            // field and the overall flags, so only changed fields are marked modified. The packet
            // length and format are forced to fixed values, and the turbo delay is set to
            // _downloadTurboDelay.
            var settings = _camera_info.DownloadSettings;
            if (settings.turbo_pkt_len != 9000u)
            {
                settings.turbo_pkt_len = 9000u;
                settings.turbo_pkt_len_flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
                settings.flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
            }
            if (settings.turbo_delay_us != _downloadTurboDelay)
            {
                settings.turbo_delay_us = _downloadTurboDelay;
                settings.turbo_delay_us_flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
                settings.flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
            }
            if (settings.format != 32u)
            {
                settings.format = 32u;
                settings.format_flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
                settings.flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
            }
            if (settings.start != startFrame)
            {
                settings.start = startFrame;
                settings.start_flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
                settings.flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
            }
            if (stopFrame > _camera_info.DownloadSettings.stop_max)
                stopFrame = _camera_info.DownloadSettings.stop_max;
            if (settings.stop != stopFrame)
            {
                settings.stop = stopFrame;
                settings.stop_flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
                settings.flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
            }
            // The tweak writes _downloadTurboDelay + 1 only into this request; _downloadTurboDelay
            // itself is unchanged, so the next restart sees a difference and sends the plain value
            // again.
            if (settings.flags == 0)
            {
                // Fastec camera service does not accept no changes in download settings, hence the work-around below
                LogString("FastecShim.DownloadRestart - NOTE: Download settings unchanged.  Tweaking turboDelay");
                settings.turbo_delay_us = _downloadTurboDelay + 1;
                settings.turbo_delay_us_flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
                settings.flags = FastecImaging.Fastec.FI_VALUE_MODIFIED;
            }

            // The cached settings are marked invalid before the setup call, so a throw below
            // leaves them marked invalid.
            _camera_info.DownloadSettingsValid = false;

            var info = new FastecImaging.Fastec.FI_DOWNLOAD_SETTINGS(); // Returned of info about adjustments that were made
            // info is initialised with the library's struct size before use. FI_setup_download_syn
            // fills it with any adjustments it made, and its flags are checked for FI_PARAM_ERROR
            // after the call itself returns FI_OK.
            if (FastecImaging.Fastec.FI_download_settings_init(ref info,
                FastecImaging.Fastec.FI_DOWNLOAD_SETTINGS_Size()) != FastecImaging.Fastec.FI_LIB_RET_CODE.FI_OK)
            {
                LogAndThrow(new Exception("FastecShim.DownloadRestart - FI_download_settings_init failed"));
            }

            LogString("FastecShim.DownloadRestart - calling FI_setup_download_syn:");
            LogString($"     start = {settings.start} stop = {settings.stop} format = {settings.format}");
            LogString($"     turbo_pkt_len = {settings.turbo_pkt_len} turbo_delay_us = {settings.turbo_delay_us}");
            if (FastecImaging.Fastec.FI_setup_download_syn(_client_handle,_camera_handle, 
                ref settings,ref info) != FastecImaging.Fastec.FI_LIB_RET_CODE.FI_OK)
            {
                LogAndThrow(new Exception("FastecShim.DownloadRestart - FI_setup_download_syn failure (!= FI_OK)"));
            }

            // The parameter error is checked in the returned info. A
            // rejected range is treated as fatal and gets no retry.
            if ((info.flags & FastecImaging.Fastec.FI_PARAM_ERROR) != 0)
            {
                LogString("FastecShim.DownloadRestart - Parameter error in FI_setup_download_syn:");
                LogString("FastecShim.DownloadRestart - Parameter error in FI_setup_download_syn.  Cancelling the download and raising the FatalDownloadFailure event");
                lock (_downloadStartMonitor)
                {
                    _downloadStartMonitor.Active = false;
                }
                DownloadCancel(true);
                LogString("FastecShim.DownloadRestart - invoking FatalDownloadFailure event");
                LogFlush();
                FatalDownloadFailure?.Invoke(this);
                return;
            }

            // Only after the camera has accepted them are the settings stored as both current and
            // previous download settings, and the frame range that was actually set is kept in
            // _currentStartFrame and _currentStopFrame.
            _camera_info.DownloadSettings = settings;
            _prevDlSettings = settings;
            _currentStartFrame = _camera_info.DownloadSettings.start;
            _currentStopFrame = _camera_info.DownloadSettings.stop;
            LogString($"FastecShim.DownloadRestart - _currentStartFrame = {_currentStartFrame}  _currentStopFrame = {_currentStopFrame}");
            LogFlush();

            #endregion
            #region --- push buffers ---
            // Per-range trackers are reset: DateTime.MinValue and UInt32.MaxValue mark that there
            // is no previous buffer time or frame number, and DateTime.MaxValue marks that no
            // frame has been dequeued yet.
            _prevDownloadBufferTime = DateTime.MinValue;
            _prevPBufFrameNo = UInt32.MaxValue;
            _prevPFrmFrameNo = UInt32.MaxValue;
            _lastDownloadFrameDequeue = DateTime.MaxValue;

            LogDownloadBuffersBrief("FastecShim.DownloadRestart - before push buffers to camera (restart)");
            
            lock (_downloadBufferBlock)
            {
                // Buffers are posted until only MAX_DL_BUFFERS_RESERVE remain free or until
                // BuffersPosted reaches the range size plus PAUSE_COUNT. Example: start 121 and
                // stop 200 need 80 buffers, so posting stops at 80 + PAUSE_COUNT posted. Buffers
                // still posted from earlier attempts count toward that total.
                var fullFrameBuffersNeeded = stopFrame - startFrame + 1;
                var pushedBuffers = false; 
                var pushMoreBuffers = true; // true = Cameras ONLY support finite bufferSettings.headers count
                // An empty free queue throws, while a queue holding at least one buffer but no
                // more than the reserve only leads to the warning below, because the loop then
                // posts nothing.
                if (_download_buffers_free.Count <= 0)
                    LogAndThrow(new Exception("FastecShim.DownloadRestart - _download_buffers_free.Count <= 0"));
                while (_download_buffers_free.Count > MAX_DL_BUFFERS_RESERVE && pushMoreBuffers)
                {
                    // Enough free buffers are available to push buffers to the camera
                    if (_download_buffers_free.TryDequeue(out var buffer) && buffer != null)
                    {
                        // PinHeader supplies the header pointer handed to FI_download. On failure
                        // the header is unpinned before the throw, and BuffersPosted is raised
                        // only for buffers the library accepted.
                        if (Fastec.FI_download(_client_handle, _camera_handle, buffer.PinHeader()) != Fastec.FI_LIB_RET_CODE.FI_OK)
                        {
                            buffer.UnpinHeader();
                            LogAndThrow(new Exception("FastecShim.DownloadRestart - FI_download() failure (!= FI_OK)"));
                        }
                        _downloadBufferBlock.BuffersPosted++;
                        pushedBuffers = true;
                        if (_downloadBufferBlock.BuffersPosted >= fullFrameBuffersNeeded + PAUSE_COUNT)
                            pushMoreBuffers = false;
                    }
                }
                if(!pushedBuffers)
                    LogString("FastecShim.DownloadRestart - WARNING!! Unable to push one free buffer to FI_download. " +
                              $"(Start:{startFrame} Stop:{stopFrame})");
            }

            LogDownloadBuffersBrief("FastecShim.DownloadRestart - after push buffers to camera (restart)");

            #endregion

            LogString("FastecShim.DownloadRestart - end");
            LogFlush();
            LogStartMonitor(_downloadStartMonitor);
        }
        #endregion
        #region --- DownloadCancel ---
        /// <summary>
        /// Stops the download by calling FI_download with IntPtr.Zero. A library failure is only
        /// logged, so the request flag is still set. hardError picks _downloadAbortRequest over
        /// _downloadCancelRequest, and DownloadRestart passes true on fatal failures.
        /// </summary>
        public void DownloadCancel(bool hardError=false)
        {
            LogString($"FastecShim.DownloadCancel - hardError = {hardError}  DownloadState = {DownloadState}");
            LogFlush();

            LogDownloadBuffers(null, true);
            DownloadState = ShimDownloadState.Cancelling;
            LogString("FastecShim.DownloadCancel - calling Fastec.FI_download (info = null)");
            LogFlush();
            if (Fastec.FI_download(_client_handle, _camera_handle, IntPtr.Zero) != Fastec.FI_LIB_RET_CODE.FI_OK)
            {
                LogString("FastecShim.DownloadCancel - FI_download failure (!= FI_OK)");
                LogFlush();
            }

            if(hardError)
            {
                LogString("FastecShim.DownloadCancel - _downloadAbortRequest --> true");
                LogFlush();
                _downloadAbortRequest = true;
            }
            else
            {
                LogString("FastecShim.DownloadCancel - _downloadCancelRequest --> true");
                LogFlush();
                _downloadCancelRequest = true;
            }

            LogString("FastecShim.DownloadCancel - end");
            LogFlush();
        }
        #endregion

        #region --- events ---
        public event DownloadCompleteHandler? DownloadComplete;
        public event DownloadCancelledHandler? DownloadCancelled;
        /// <summary>
        /// Invoked in this file after DownloadCancel(true), with this shim as the argument, when
        /// no-frame retries run out or the camera rejects the download range.
        /// </summary>
        public event CameraEventHandler? FatalDownloadFailure;
        #endregion
        #endregion

        #region -------- Playback methods --------
        public UInt32 DownloadStopMax
        {
            get { return((UInt32) _camera_info.DownloadSettings.stop_max); }
        }

        public Boolean PlaybackLoop
        {
            get { return(_camera_info.PlaybackLoop); }
            set { _camera_info.PlaybackLoop = value; }
        }
        public UInt32 PlaybackCurrent
        {
            get { return(_camera_info.PlaybackSettings.current); }
        }
        public UInt32 PlaybackStep
        {
            get { return(_camera_info.PlaybackSettings.interval); }
        }
        
        /// <summary>
        /// With actual values valid, the last frame index is _actFramesAvailable - 1, so 1000
        /// available frames give 999; otherwise the camera-reported current_max is returned.
        /// </summary>
        public UInt32 PlaybackCurrentMax
        {
            get
            {
                if (ActualValuesValid)
                    return ((UInt32)(_actFramesAvailable - 1));
                else
                    return(_camera_info.PlaybackSettings.current_max);
            }
        }

        /// <summary>
        /// With actual values valid, the trigger position is the total pre-trigger frame count;
        /// otherwise the camera-reported trigger is returned.
        /// </summary>
        public UInt32 PlaybackTrigger
        {
            get
            {
                if (ActualValuesValid)
                    return((UInt32)(_actPreTriggerFrames));
                else
                    return(_camera_info.PlaybackSettings.trigger);
            }
        }

        /// <summary>
        /// Sends one playback command, optionally moving to frame_num, and retries until the camera
        /// reports the requested frame or the retries run out. A call made while another is running
        /// returns at once; the guard flag is cleared in the finally block. The request is skipped
        /// when the camera is not in review mode or when nothing would change.
        /// </summary>
        public void PlaybackControl(PlaybackAction control, UInt32? frame_num)
        {
            if (_playbackControlActive)
            {
                LogString("FastecShim.PlaybackControl - _playbackControlActive = true, aborting");
                LogFlush();
                return;
            }

            Stopwatch sw = Stopwatch.StartNew();

            _playbackControlActive = true;
            try
            {

            LogString($"FastecShim.PlaybackControl - PlaybackBuffers: posted = {_camera_info.PlaybackBuffersPosted}  free = {rx_playback_free.Count}  total = {rx_playback_buffers.Count}");
            LogFlush();

            #region --- declarations ---
            TimeSpan watchCheck = sw.Elapsed;
            TimeSpan clk;
            UInt32 curFrame = 0;
            UInt32 reqFrame = 0;
            Int32 retries_error = 0;
            Int32 retries_syncronization = 0;
            #endregion

            String frmNumStr = (frame_num.HasValue) ? frame_num.ToString() : "null";
            String logStr = $"FastecShim.PlaybackControl - Begin ({control})  frame_num = {frmNumStr}";
            LogString(logStr);
            LogFlush();

            #region --- Get Settings & setup request ---
            // The loop exits only through break or an exception. A continue after a parameter
            // error, and the fall-through after the single sync retry, both go back to reading
            // settings again.
            var done = 0;
            while (done <= 0)
            {
                #region --- GetCommand & PlaybackSettings ---
                // GetCommandSettings runs only when CommandValid is false, while
                // GetPlaybackSettings runs on every pass, so each retry builds its request from
                // freshly read playback settings.
                if (!_camera_info.CommandValid)
                    GetCommandSettings(false);

                if (_camera_info.Command.code != FastecImaging.Fastec.FI_CODE_REVIEW)
                {
                    LogString("FastecShim.PlaybackControl - The camera is not in review mode, Ignoring request.");
                    LogFlush();
                    break;
                }

                GetPlaybackSettings();
                    
                curFrame = _camera_info.PlaybackSettings.current;
                reqFrame = _camera_info.PlaybackSettings.current;

                // Without frame_num the request keeps the current frame, so only mode, interval
                // and cut points can change.
                if (frame_num != null)
                {
                    reqFrame = (UInt32) frame_num;
                }
                
                #endregion

                #region --- Pre-Reset & warning ---
                watchCheck = sw.Elapsed;
                LogString($"FastecShim.PlaybackControl - _camera_info.PlaybackSettings.current {_camera_info.PlaybackSettings.current} -> {reqFrame} " +
                          $"Retries: ERR({retries_error}) Sync({retries_syncronization})");
                LogFlush();

                // Flags are cleared first; the test on settings.flags further down relies on only
                // this pass's changes having set them.
                _camera_info.ClearPlaybackFlags();
                _camera_info.PlaybackSettingsValid = false;
                #endregion
                #region --- set request vars ---
                var settings = _camera_info.PlaybackSettings;

                // The play interval is a twentieth of the effective record rate. Example: rate
                // 1000 with divisor 1 gives 50; rate 500 with divisor 2 gives 12.5, which
                // Math.Round's default to-even rounding turns into 12.
                var actInterval = (UInt32)Math.Round(_camera_info.CaptureSettings.record.rate /
                                                     (float)_camera_info.CaptureSettings.record.rate_divisor / 20f);

                // Cut-in is the first frame after the non-user pre-trigger frames; without actual
                // values it is derived as the trigger minus UserPreTriggerFrames.
                UInt32 actCutIn;
                if (ActualValuesValid)
                    actCutIn = (UInt32)_actPreTriggerFramesNonUser;
                else
                    actCutIn = settings.trigger - _camera_info.UserPreTriggerFrames;
                if (settings.cut_in != actCutIn)
                {
                    settings.cut_in = actCutIn;
                    settings.cut_in_flags = Fastec.FI_VALUE_MODIFIED;
                    settings.flags = Fastec.FI_VALUE_MODIFIED;
                }
                UInt32 actCutOut;
                // Example with actual values: a cut-in of 10, 50 user pre-trigger and 100
                // post-trigger frames give 160. Without them, trigger 300, 50 user pre-trigger
                // frames and TotalFrames 500 give 300 - 50 + 500 - 1 = 749. Either way the result
                // is capped at cut_out_max.
                if (ActualValuesValid)
                    actCutOut = actCutIn + (UInt32)_actPreTriggerFramesUser + (UInt32)_actPostTriggerFramesUser;
                else
                    actCutOut = settings.trigger - _camera_info.UserPreTriggerFrames + TotalFrames - 1;
                if (actCutOut > _camera_info.PlaybackSettings.cut_out_max)
                    actCutOut = _camera_info.PlaybackSettings.cut_out_max;
                if (settings.cut_out != actCutOut)
                {
                    settings.cut_out = actCutOut;
                    settings.cut_out_flags = Fastec.FI_VALUE_MODIFIED;
                    settings.flags = Fastec.FI_VALUE_MODIFIED;
                }

                // Forward and reverse set mode and interval only where they differ. PlayPause
                // always marks the mode modified, so a pause is never skipped as unchanged, and it
                // forces interval 0; an already paused state only logs a warning.
                switch (control)
                {
                    case PlaybackAction.PlayForward:
                        if (settings.mode != Fastec.FI_PLAYBACK_FORWARD)
                        {
                            settings.mode = Fastec.FI_PLAYBACK_FORWARD;
                            settings.mode_flags = Fastec.FI_VALUE_MODIFIED;
                            settings.flags = Fastec.FI_VALUE_MODIFIED;
                        }

                        if (settings.interval != actInterval)
                        {
                            settings.interval = actInterval;
                            settings.interval_flags = Fastec.FI_VALUE_MODIFIED;
                            settings.flags = Fastec.FI_VALUE_MODIFIED;
                        }
                        break;
                    case PlaybackAction.PlayReverse:
                        if (settings.mode != Fastec.FI_PLAYBACK_BACKWARD)
                        {
                            settings.mode = Fastec.FI_PLAYBACK_BACKWARD;
                            settings.mode_flags = Fastec.FI_VALUE_MODIFIED;
                            settings.flags = Fastec.FI_VALUE_MODIFIED;
                        }

                        if (settings.interval != actInterval)
                        {
                            settings.interval = actInterval;
                            settings.interval_flags = Fastec.FI_VALUE_MODIFIED;
                            settings.flags = Fastec.FI_VALUE_MODIFIED;
                        }
                        break;
                    case PlaybackAction.PlayPause:
                        if (settings.mode == Fastec.FI_PLAYBACK_PAUSE && settings.interval == 0)
                        {
                            LogString("FastecShim.PlaybackControl - WARNING: Redundant PlayPause request");
                            LogFlush();
                        }

                        settings.mode = Fastec.FI_PLAYBACK_PAUSE;
                        settings.mode_flags = Fastec.FI_VALUE_MODIFIED;
                        settings.flags = Fastec.FI_VALUE_MODIFIED;
                        if (settings.interval != 0)
                        {
                            settings.interval = 0;
                            settings.interval_flags = Fastec.FI_VALUE_MODIFIED;
                            settings.flags = Fastec.FI_VALUE_MODIFIED;
                        }
                        break;
                    default:
                        LogAndThrow(new Exception("FastecShim.PlaybackControl - Unrecognized PlaybackAction"));
                        break;
                }

                // The requested frame is clamped into the range cut_in to cut_out, so a request
                // for 5 with a cut-in of 10 becomes 10. Current is marked modified only when the
                // clamped frame differs from the one just read.
                if (reqFrame < settings.cut_in)
                    reqFrame = settings.cut_in;
                if (reqFrame > settings.cut_out)
                    reqFrame = settings.cut_out;
                if (reqFrame != curFrame)
                {
                    settings.current = reqFrame;
                    settings.current_flags = Fastec.FI_VALUE_MODIFIED;
                    settings.flags = Fastec.FI_VALUE_MODIFIED;
                }

                if (settings.flags != Fastec.FI_VALUE_MODIFIED)
                {
                    // Then there was no change to make 
                    LogString("FastecShim.PlaybackControl no change was recognized, skipping the control request.");
                    LogFlush();
                    break;
                }
                #endregion
                #region --- Carry out request ---
                _camera_info.PlaybackSettingsValid = false;

                // Stream counters restart for a forward or reverse play, but a pause keeps them.
                if (control != PlaybackAction.PlayPause)                 // Reset on non PlayPause
                {
                    _playbackStreamRdErr = 0;
                    _playbackStreamTotal = 0;
                }

                LogString($"FastecShim.PlaybackControl - Calling FI_setup_playback_syn:  settings.current = {settings.current}");
                LogFlush();

                // Returned of info about adjustments that were made
                var info = new Fastec.FI_PLAYBACK_SETTINGS(); 
                // info is initialised with the struct size and receives the library's adjustments.
                // A non-OK return throws, whereas FI_PARAM_ERROR in info leads to a retry.
                if (Fastec.FI_playback_settings_init(ref info, Fastec.FI_PLAYBACK_SETTINGS_Size()) != Fastec.FI_LIB_RET_CODE.FI_OK)
                {
                    LogAndThrow(new Exception("FastecShim.PlaybackControl - FI_playback_settings_init failed"));
                }

                if (Fastec.FI_setup_playback_syn(_client_handle, _camera_handle, ref settings, ref info) != FastecImaging.Fastec.FI_LIB_RET_CODE.FI_OK)
                {
                    LogAndThrow(new Exception("FastecShim.PlaybackControl - FI_setup_playback_syn failure (!= FI_OK)"));
                }

                if ((info.flags & Fastec.FI_PARAM_ERROR) != 0)
                {
                    LogString("FastecShim.PlaybackControl FI_setup_playback_syn failure " + $"(FI_PARAM_ERROR)");
                    LogFlush();
                    FastecUtility.Log_playback_settings_param_error(_logger, info);
                    // Up to three retries follow the first attempt, each after a TURBO_DELAY_INC
                    // millisecond sleep and a fresh read of the settings; a fourth parameter error
                    // ends the request without throwing.
                    if (retries_error < 3)
                    {
                        LogString("FastecShim.PlaybackControl FI_setup_playback_syn failure (FI_PARAM_ERROR) retrying...");
                        LogFlush();
                        retries_error += 1;
                        // NOTE: serial3 camera requires settle time
                        Thread.Sleep(TURBO_DELAY_INC);
                        continue;
                    }
                        
                    LogString("FastecShim.PlaybackControl - repeated FI_setup_playback_syn failures.  Aborting request");
                    LogFlush();
                    break;
                }
                
                clk = sw.Elapsed;
                LogString($"FastecShim.PlaybackControl - after FI_setup_playback_syn ({(clk - watchCheck).TotalMilliseconds:f2})");
                LogFlush();
                watchCheck = sw.Elapsed;
                #endregion
                #region --- Status checks ---
                    
                    // Hit rare condition where PlaybackBuffersPosted is 0, this prevents no more frames from being returned
                if (_camera_info.PlaybackBuffersPosted == 0)
                {
                    LogString("FastecShim.PlaybackControl WARNING! _camera_info.PlaybackBuffersPosted Empty. Attempting to Recover them.");
                    LogFlush();
                    // Recovery releases any posted buffers through PlaybackStop, clears the
                    // releasing flag that PlaybackStop set, and then posts the free buffers again.
                    PlaybackStop();
                    _releasingPlaybackBuffers = false;
                    PlaybackPushRxBuffers();
                }

                // The setup call takes settings by ref, so settings.current now holds the frame
                // after the call. A mismatch gets one retry by sleeping and falling through to the
                // next pass; a second mismatch ends the request, and a match ends it at once.
                if (settings.current != reqFrame)
                {
                    if (retries_syncronization < 1)
                    {
                        LogString($"FastecShim.PlaybackControl - Retrying... [SERIES3 NOT SYNCHRONIZED?] " +
                                  $"requested frame {reqFrame} stale current frame: {settings.current} " +
                                  $"retries_syncronization: {retries_syncronization}");
                        LogFlush();
                        retries_syncronization += 1;
                        // NOTE: serial3 camera requires settle time
                        Thread.Sleep(TURBO_DELAY_INC);                                             
                    }
                    else
                    {
                        LogString($"FastecShim.PlaybackControl - Retries exhausted. [SERIES3 NOT SYNCHRONIZED?] " +
                                  $"requested frame {reqFrame} stale current frame: {settings.current} " +
                                  $"retries_syncronization: {retries_syncronization}");
                        LogFlush();
                        break;
                    }
                }
                else
                    break;

                #endregion
            }
            #endregion

            #region --- cleanExit ---
            sw.Stop();
            clk = sw.Elapsed;
            LogString($"FastecShim.PlaybackControl - at cleanExit ({(clk - watchCheck).TotalMilliseconds:f2}) ms");
            LogFlush();

            // This is reached by every exit path of the loop, so the re-entry guard is always
            // cleared. An exception from LogAndThrow clears it as well.
            }
            finally
            {
                _playbackControlActive = false;
            }

            LogString($"FastecShim.PlaybackControl - {sw.Elapsed.TotalMilliseconds:f2} ms");
            LogFlush();
            #endregion
        }

        #region --- PlaybackStart/Stop ---
        /// <summary>
        /// Posts every free playback buffer with FI_play, counts each in PlaybackBuffersPosted, and
        /// sets PlaybackReady once the queue is drained. A buffer that fails is unpinned and put
        /// back in the free queue before the throw. With no free buffers it only warns and leaves
        /// PlaybackReady unchanged.
        /// </summary>
        private void PlaybackPushRxBuffers()
        {
            LogString("FastecShim.PlaybackPushRxBuffers");
            LogFlush();
            // Add buffers for playback
            if (rx_playback_free.Count > 0)
            {
                while (rx_playback_free.Count > 0)
                {
                    var fastecBuffer = rx_playback_free.Dequeue();
                    if (Fastec.FI_play(_client_handle, _camera_handle, fastecBuffer.PinHeader()) != Fastec.FI_LIB_RET_CODE.FI_OK)
                    {
                        fastecBuffer.UnpinHeader();
                        rx_playback_free.Enqueue(fastecBuffer);
                        LogAndThrow(new Exception("FastecShim.PlaybackStart - FI_play failure (!= FI_OK)"));
                    }
                    else
                    {
                        _camera_info.PlaybackBuffersPosted += 1;
                    }
                }
                _camera_info.PlaybackReady = true;
            }
            else
            {
                LogString("FastecShim.PlaybackPushRxBuffers no playback buffers available - WARNING");
            }
        }

        /// <summary>
        /// Clears the releasing flag before posting buffers. PlaybackReset then reads the settings
        /// and pauses at the computed cut-out frame, so playback starts parked instead of playing.
        /// </summary>
        private void PlaybackStart()
        {
            _releasingPlaybackBuffers = false;
            LogString($"FastecShim.PlaybackStart begin - PlaybackBuffers: posted = {_camera_info.PlaybackBuffersPosted}  " +
                      $"free = {rx_playback_free.Count}  total = {rx_playback_buffers.Count}");
            LogFlush();

            PlaybackPushRxBuffers();
            PlaybackReset();

            LogString($"FastecShim.PlaybackStart end - PlaybackBuffers: posted = {_camera_info.PlaybackBuffersPosted}  " +
                      $"free = {rx_playback_free.Count}  total = {rx_playback_buffers.Count}");
            LogFlush();
        }

        /// <summary>
        /// Pauses playback at the cut-out frame, computed the same way as in PlaybackControl, which
        /// then clamps it into the cut range. While another PlaybackControl call is running, this
        /// has no effect.
        /// </summary>
        public void PlaybackReset()
        {
            GetPlaybackSettings();
            
            UInt32 actCutOut;
            if (ActualValuesValid)
                actCutOut = (UInt32) _actPreTriggerFramesNonUser + (UInt32) _actPreTriggerFramesUser + (UInt32) _actPostTriggerFramesUser;
            else
                actCutOut = _camera_info.PlaybackSettings.trigger - _camera_info.UserPreTriggerFrames + TotalFrames - 1;

            PlaybackControl(PlaybackAction.PlayPause, actCutOut);
        }

        /// <summary>
        /// Does nothing without a camera handle. Otherwise it sets _releasingPlaybackBuffers before
        /// calling FI_play with IntPtr.Zero, and clears PlaybackReady only after that call
        /// succeeds; a failure goes through LogAndThrow first.
        /// </summary>
        private void PlaybackStop()
        {
            if (_camera_handle == IntPtr.Zero)
                return;
            
            LogString($"FastecShim.PlaybackStop - PlaybackBuffers: posted = {_camera_info.PlaybackBuffersPosted}  free = {rx_playback_free.Count}  total = {rx_playback_buffers.Count}");
            LogString("FastecShim.PlaybackStop - requesting buffer release");
            LogFlush();
            _releasingPlaybackBuffers = true;
            
            // To save a second socket to release the buffers we repurpose the main data socket to do the same by setting info==NULL
            if(Fastec.FI_play(_client_handle, _camera_handle,IntPtr.Zero) != Fastec.FI_LIB_RET_CODE.FI_OK)
			{
                LogAndThrow(new Exception("FastecShim.PlaybackStop - FI_play failure (!= FI_OK)"));
            }
            
            _camera_info.PlaybackReady = false;
        }
        #endregion
        #endregion
    }
}
