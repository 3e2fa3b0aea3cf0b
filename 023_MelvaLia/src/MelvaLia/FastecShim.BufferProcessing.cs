/*
 * Runs the camera's download and live-view buffer handling. A watchdog loop watches download
 * progress from shared timestamps, logs and pauses stalled downloads, raises progress events, adds
 * download buffers when the free pool runs low, and moves a Finalizing download to Completed.
 * ProcessDownloadBuffer turns each received download buffer into a frame on _downloadFrameQueue,
 * updating the frame counters that the watchdog reports, and returns the buffer to the free queue.
 * ProcessLiveBuffer decodes JPEG live frames, passes them to LiveFrame, and then either recycles
 * the buffer or posts it back to the camera. DownloadStart works out the frame range before
 * handing off to an overload, and a set of helpers turn numeric codes into log text.
 */
using IxveTo;
using IxveTo.Sdk;
using Google.Protobuf.Collections;
using ImageAccess;
using QUAVIREX;
using IO = System.IO;

using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Common.UI.FileOps;
using QUAVIREX.Common.UI.TriggerModes;
using LorraRex;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Xml.Serialization;

using FastecImaging;
using static FastecImaging.Fastec;

using Timer = System.Threading.Timer;

namespace MelvaLia
{
    public sealed partial class FastecShim : ICameraProperties
    {
        /// <summary>
        /// Loops until cancellation is requested. On each pass it may run the stall and progress
        /// block, then either adds buffers or sleeps, then handles finalization. Any exception ends
        /// the loop and is stored in the thread control's Error instead of being rethrown.
        /// </summary>
        private void DownloadWatchdog()
        {
            LogString($"FastecShim.DownloadWatchdog - begin");
            LogFlush();
            var stopwatch = Stopwatch.StartNew();
            _downloadWatchdogThreadCtl.Active = true;
            bool caughtCancellation;
            caughtCancellation = true;
            // Counts how many warning intervals have already been logged in the current stall, so
            // each multiple of DOWNLOAD_FRAME_TIMEOUT_WARN is logged once. Any pass where frames
            // flow, the queue holds buffers, the state is not Active, or EOS is reached sets it
            // back to zero.
            int timeoutCnt = 0; // counter for consecutive timeouts
            try
            {
                for (; ; )
                {
                    if (_downloadWatchdogThreadCtl.CancelRequested)
                    {
                        if (!caughtCancellation)
                        {
                            // already got it once - time to quit
                            break;
                        }
                        LogString($"FastecShim.DownloadWatchdog - Cancellation request");
                        LogFlush();
                        caughtCancellation = false;
                        break;
                    }
                    // Check for stall
                    // running: on completion DownloadState set to Completed -> loop exited. On user stop (not-modal) state is Stopping to shutdown download buffers.
                    if (DownloadState != ShimDownloadState.NotStarted && (this._downloadDropRecover ||
                        ((DateTime.Now - _lastDownloadProgressUpdate).TotalSeconds >= 0.5 &&
                        (DownloadState == ShimDownloadState.Active || DownloadState == ShimDownloadState.Pausing
                         || DownloadState == ShimDownloadState.Finalizing))))
                    {
                        // This block runs on every pass in drop-recover mode. Otherwise it runs
                        // only after at least 0.5 s without a progress update while the state is
                        // Active, Pausing or Finalizing. Resetting _lastDownloadProgressUpdate at
                        // its end limits progress events to about two per second.
                        LogDownloadBuffersBrief($"FastecShim.DownloadWatchdog - ");

                        // Seconds since the last buffer was received or dequeued.
                        // DateTime.MaxValue marks a cleared timer and gives 0.0, so a stall cannot
                        // be detected again until a fresh timestamp is written.
                        _deltaBuffRcvd = _lastDownloadBufferReceived == DateTime.MaxValue ? 0.0 : (DateTime.Now - _lastDownloadBufferReceived).TotalSeconds;
                        _deltaBuffPull = _lastDownloadBufferDequeue == DateTime.MaxValue ? 0.0 : (DateTime.Now - _lastDownloadBufferDequeue).TotalSeconds;

                        if (!_buffEOS && !_procEOS)
                        {   // not EOS
                            // A stall counts only when the download is Active and nothing is
                            // waiting in the queue. A queue that holds buffers means the consumer,
                            // not the camera, is behind.
                            if (_downloadBufferQueue.Count == 0 && DownloadState == ShimDownloadState.Active)
                            {   // No buffers available yet download active
                                if (_deltaBuffRcvd > DOWNLOAD_FRAME_TIMEOUT_WARN || _deltaBuffPull > DOWNLOAD_FRAME_TIMEOUT_WARN)
                                {   // deltaT __________________________________________________
                                    // The slower of the two timers decides. For example, received
                                    // 3 s ago and dequeued 7 s ago gives deltaMax = 7.
                                    double deltaMax = Math.Max(_deltaBuffRcvd, _deltaBuffPull);
                                    if (deltaMax > DOWNLOAD_FRAME_TIMEOUT_RESET)
                                    {
                                        // In drop-recover mode each reset-level timeout adds to a
                                        // counter and restarts both timers, so the pause happens
                                        // only on the fifth such timeout. Outside that mode the
                                        // first reset-level timeout pauses at once.
                                        if (this._downloadDropRecover)
                                        {
                                            _downloadDropRecoverTimeouts++;
                                            this._lastDownloadBufferDequeue = DateTime.Now;
                                            this._lastDownloadBufferReceived = DateTime.Now;

                                        }
                                        if (!this._downloadDropRecover || this._downloadDropRecoverTimeouts >= 5)
                                        {
                                            LogString($"FastecShim.DownloadWatchdog - *** Timeout: No frames in {DOWNLOAD_FRAME_TIMEOUT_RESET} sec.  PAUSING DOWNLOAD TO ATTEMPT RECOVERY");
                                            LogFlush();
                                            // Clearing both timers to the MaxValue sentinel makes
                                            // both deltas read 0, so the pause is not requested
                                            // again on later passes before new buffers arrive.
                                            _lastDownloadBufferDequeue = DateTime.MaxValue;
                                            _lastDownloadBufferReceived = DateTime.MaxValue;
                                            _downloadTimeouts++;
                                            DownloadPause(DownloadPauseType.Timeout);
                                        }
                                    }
                                    else // _____________________________________________________
                                    {   // DOWNLOAD_FRAME_TIMEOUT_WARN < deltaMax <= DOWNLOAD_FRAME_TIMEOUT_RESET

                                        // Log timeout warning once per DOWNLOAD_FRAME_TIMEOUT_WARN sec
                                        int timeoutThresh = (int)Math.Floor(deltaMax / DOWNLOAD_FRAME_TIMEOUT_WARN);
                                        // timeoutCnt rises by at most one per pass. If deltaMax is
                                        // 2.5 × WARN, floor gives 2, so the 1× warning is logged
                                        // on one pass and the 2× warning on the next.
                                        if (timeoutThresh > timeoutCnt)
                                        {
                                            timeoutCnt++;
                                            LogString($"FastecShim.DownloadWatchdog - WARNING: No frames in {timeoutCnt * DOWNLOAD_FRAME_TIMEOUT_WARN:F0} sec.");
                                            LogFlush();
                                        }

                                    }
                                }
                                else  // no timeout
                                    timeoutCnt = 0;
                            }
                            else  // buffers in queue or download not active
                                timeoutCnt = 0;
                        }
                        else  // EOS
                            timeoutCnt = 0;

                        // Send progress
                        if (this._modalTrigger)
                        {
                            // In modal mode the processed position is sent as both the position
                            // and the received count. A max frame still below zero, meaning none
                            // processed yet, is clamped to 0 before the uint cast.
                            uint pos = (uint)(this._downloadMaxProcFrame < 0 ? 0 : this._downloadMaxProcFrame);
                            DownloadProgressUpdate?.Invoke(this, ActualTotalFrames, (uint)_downloadStartFrame,
                                (uint)_downloadStopFrame, pos, pos, this._downloadCurDroppedFrames);
                        }
                        else
                        {
                            // In non-modal mode the highest received frame is reported apart from
                            // the highest processed frame, so the two can differ while frames are
                            // queued.
                            uint received = (uint)(this._maxRcvdFrame < 0 ? 0 : this._maxRcvdFrame);
                            uint pos = (uint)(this._downloadMaxProcFrame < 0 ? 0 : this._downloadMaxProcFrame);
                            DownloadProgressUpdate?.Invoke(this, ActualTotalFrames, (uint)_downloadStartFrame,
                                (uint)_downloadStopFrame, pos, received, this._downloadCurDroppedFrames);
                        }
                        _lastDownloadProgressUpdate = DateTime.Now;
                    }

                    // Adds buffers when a download has started, fewer than 2000 buffers exist and
                    // the free pool is below MIN_DL_BUFFERS_RESERVE. A pass that adds buffers
                    // skips the sleep, so the pool fills over back-to-back passes. Every other
                    // pass sleeps TURBO_DELAY_INC so the loop does not spin.
                    if (DownloadState != ShimDownloadState.NotStarted && this._download_buffers.Count < 2000 && this._download_buffers_free.Count < MIN_DL_BUFFERS_RESERVE)
                    {
                        this.AddDownloadBuffers();
                    }
                    else
                    {
                        Thread.Sleep(TURBO_DELAY_INC);
                    }

                    // Finalizing waits while buffers are still posted and one arrived less than 10
                    // s ago; continue restarts the loop before deallocation. _deltaBuffRcvd is
                    // refreshed only in the stall block, which runs at most every 0.5 s here.
                    if (this.DownloadState == ShimDownloadState.Finalizing) // deltaBuffRcvd updated previously by triggering stop.
                    {
                        // complete 
                        int bpAll = 0;
                        // BuffersPosted is read under the buffer block's own lock so the count is
                        // consistent with code that posts or returns buffers.
                        lock (this._downloadBufferBlock) { bpAll = _downloadBufferBlock.BuffersPosted; }
                        LogString($"FastecShim.DownloadWatchdog - DownloadState {DownloadState}  buffersPosted {bpAll}  _deltaBuffRcvd {_deltaBuffRcvd}");
                        LogFlush();
                        if (bpAll > 0 && _deltaBuffRcvd < 10.0) { continue; }
                        LogString($"FastecShim.DownloadWatchdog - calling DeAllocateDownloadBuffers");
                        LogFlush();
                        DeAllocateDownloadBuffers();
                        LogString($"FastecShim.DownloadWatchdog - DownloadState -> Completed");
                        LogFlush();
                        // Once Completed, the Finalizing branch stops running, but the loop itself
                        // keeps going until cancellation is requested.
                        DownloadState = ShimDownloadState.Completed;
                    }
                }
            }
            catch (Exception ex)
            {
                _downloadWatchdogThreadCtl.Error = ex;
            }
            // Clearing Active and CancelRequested on exit lets the same control object start a new
            // watchdog run.
            _downloadWatchdogThreadCtl.Active = false;
            _downloadWatchdogThreadCtl.CancelRequested = false;
        }

        /// <summary>
        /// A null buffer returns at once and nothing is recycled. Every other path ends at
        /// FallThroughHere, which returns dlb.Buffer to _download_buffers_free. Outside
        /// drop-recover mode the frame number is checked against _prevPBufFrameNo, where
        /// UInt32.MaxValue means no frame has been seen yet.
        /// </summary>
        public void ProcessDownloadBuffer(FastecDownloadBuffer dlb, int maxRcvdFrame)
        {
            if (dlb == null)
            {
                return;
            }

            var buf = dlb.Buffer;
            UInt32 frame_id = dlb.FrameNumber;

            bool ignore = false;
            if (!this._downloadDropRecover)
            {
                // For example, with the previous frame 10, frame 10 or 9 is ignored. Frame 14 logs
                // 3 missing frames but is still processed.
                if (_prevPBufFrameNo != UInt32.MaxValue && // not initial frame AND
                   frame_id != _prevPBufFrameNo + 1)
                {
                    if (frame_id <= _prevPBufFrameNo)
                    {   // dupe or going backwards in frame numbers, just ignore
                        LogString($"FastecShim.ProcessDownloadBuffer - Repeated Frame(s)! ({_prevPBufFrameNo} --> {frame_id}) - Ignored");
                        ignore = true;
                    }
                    else
                    {   // missing frame
                        // The subtraction runs in uint before the cast and cannot underflow here,
                        // because this branch is only reached when frame_id is greater than
                        // _prevPBufFrameNo.
                        int missing = (int)(frame_id - _prevPBufFrameNo) - 1;
                        LogString($"FastecShim.ProcessDownloadBuffer - {missing} Missing frames ({_prevPBufFrameNo} --> {frame_id})");
                    }
                }
            }
            else
            {
                LogString($"FastecShim.ProcessDownloadBuffer (frame {frame_id}) - dropRecover");
                LogFlush();
            }

            if (!ignore)
            {
                // In drop-recover mode the previous frame number is left alone, so sequence
                // checking picks up where it stopped once recovery ends.
                if (!this._downloadDropRecover)
                    _prevPBufFrameNo = frame_id;


                // Only buffers that carry data or are flagged Missing produce a queue entry. A
                // zero-length buffer that is not Missing falls through to the Skipped log.
                if (dlb.FrameLength > 0 || dlb.Missing)
                {
                    // Make sure real frame is after last set
                    if (!this._downloadDropRecover && frame_id <= this._downloadLastGoodFrame)
                    {
                        LogString($"FastecShim.ProcessDownloadBuffer (frame {frame_id}) - frame_id <= _downloadLastGoodFrame ({this._downloadLastGoodFrame})");
                        LogFlush();
                    }

                    // The timestamp is the trigger time plus frame_id / frame rate seconds, in 100
                    // ns ticks (1e7 per second). For example, frame 500 at 1000 fps adds 0.5 s,
                    // which is 5,000,000 ticks.
                    DateTime frameDateTime = new DateTime(this._lastTriggerTime.Ticks + (long)((1e7d * frame_id) / this._downloadFrameRate));

                    int size;
                    int height = this._downloadRecProps.Height;
                    int width = this._downloadRecProps.Width;
                    // Eight bits per pixel takes one byte per pixel. Any other depth takes 3 bytes
                    // per 2 pixels. For example, 1280×1024 gives 1,310,720 bytes at 8 bits,
                    // otherwise 1,966,080.
                    if (BitsPerPixel == 8) size = width * height;
                    else size = (width * height * 3) / 2;
                    string extra;
                    // Error and Missing frames queue a zero-filled image of the normal size, so
                    // consumers still see one entry per frame number. Missing takes priority in
                    // the log label. These frames do not move the last-good, max or last processed
                    // counters.
                    if (dlb.Error || dlb.Missing)
                    {
                        extra = dlb.Missing ? "Missing" : "Error";
                        byte[] imgdata = new byte[size];
                        this._downloadFrameQueue.Enqueue(new FastecDownloadFrame(frame_id, frameDateTime, imgdata, dlb.Error, dlb.EndOfStream));
                        if (this._downloadDropRecover)
                        {
                            LogString($"FastecShim.ProcessDownloadBuffer (frame {frame_id}) - {extra}: blank queued ({(frame_id - this.ActualPreTriggerFramesNonUser)}) 8-bit");
                            LogFlush();
                        }
                    }
                    else
                    {
                        // While cancelling, good frame data is dropped without being queued; the
                        // jump still recycles the buffer.
                        if (this.DownloadState == ShimDownloadState.Cancelling)
                        {
                            goto FallThroughHere;
                        }
                        // Fastec gives us a RGB24 buffer which means that the data in the middle of every scan line is
                        // garbage because it was optimized for color.  Fortunately the garbage data always has a value of 0x64
                        // so it is easily distinguished from proper and the 16 extra data values added EVERY scanline contain displayable
                        // values that we can fudge proper colors from.
                        // Fastec FRUGL Driver Manual pgs. 31-32:
                        /* For Black and White images:
                         40 extra pixels in header
                         Ooffset into the frame buffer for non-header pixel data on a scan line (beginning after header):
                            8 bits:   29/40 data bytes per scan line
                            10 bits:  25/40 data bytes per scan line
                            12 bits:  29/40 data bytes per scan line
                         For Color Images:
                            24 bits:   29/40 data bytes per scan line */

                        byte[] imgdata = new byte[size];
                        // The copy skips the first 16 bytes of ImageData. The buffer must
                        // therefore hold at least 16 + size bytes, or Array.Copy throws.
                        Array.Copy(buf.ImageData, 16, imgdata, 0, size);

                        this._downloadFrameQueue.Enqueue(new FastecDownloadFrame(frame_id, frameDateTime, imgdata, dlb.Error, dlb.EndOfStream));
                        if (this._downloadDropRecover)
                        {
                            LogString($"FastecShim.ProcessDownloadBuffer (frame {frame_id}) - {BitsPerPixel}-bit - added to queue");
                            LogFlush();
                        }
                        // _downloadMaxProcFrame only ever rises, while _downloadLastProcFrame
                        // follows the most recent frame even if it is lower. The watchdog reports
                        // the max value as the progress position.
                        if (!this._downloadDropRecover)
                            this._downloadLastGoodFrame = (int)frame_id;
                        if (frame_id > this._downloadMaxProcFrame)
                            this._downloadMaxProcFrame = (int)frame_id;
                        this._downloadLastProcFrame = (int)frame_id;
                    }
                    goto FallThroughHere;
                }
            }
            // Reached only by ignored repeat frames and by zero-length buffers not flagged
            // Missing.
            LogString($"FastecShim.ProcessDownloadBuffer (frame {frame_id}) - Skipped:"
            + $"  dlb.FrameLength = {dlb.FrameLength} _downloadLastGoodFrame = {_downloadLastGoodFrame}");
        // Every non-null call ends here, so each download buffer is returned to the free pool
        // exactly once per call.
        FallThroughHere:
            _download_buffers_free.Enqueue(buf);
        }

        /// <summary>
        /// Process Callback function for Live View. If there is an image, display it.
        /// </summary>
        /// <param name="cb_data"></param>
        public void ProcessLiveBuffer(nint cb_data)
        {
            // Reads the stream descriptor behind the callback pointer. Its flags decide the path:
            // bit 8 is treated as a read error, bits 3 must both be set to decode a JPEG, and bit
            // 4 feeds imgOk below.
            FI_READ_STREAM rs = GetStruct<FI_READ_STREAM>(cb_data);

            // Returns before the managed buffer is looked up, so no buffer is recycled or reposted
            // on this path.
            if (_camera_handle == IntPtr.Zero || _camera_info == null)
            {   // camera may have disconnected
                LogString($"FastecShim.ProcessLiveBuffer - camera may have disconnected.");
                return;
            }

            // Maps the native buffer pointer in the descriptor to its managed FastecRxBuffer.
            FastecRxBuffer fb = get_liveview_buffer(rs.buffer);
            if (fb == null)
            {   // This could happen if Fastec gave us the same buffer twice before the first was finished.
                LogString($"FastecShim.ProcessLiveBuffer - get_liveview_buffer returned a null buff.");
                LogFlush();
                return;
            }

            bool rdErr = false;
            bool imgOk;
            try
            {
                if (_camera_info.LiveStreaming)
                {
                    this._liveStreamTotal++;
                }

                Image img = null;
                if (fb.ImageData != null)
                {
                    // A read error is counted and logged only while streaming. In every case img
                    // stays null and the frame is dropped.
                    if ((rs.flags & 8u) == 8u) // FI_READ_ERROR
                    {
                        if (this._camera_info.LiveStreaming)
                        {
                            LogString($"FastecShim.ProcessLiveBuffer - FI_READ_ERROR set (L).  Dropping frame.");
                            LogFlush();
                            rdErr = true;
                            _liveStreamRdErr++;
                        }
                        // look at liveview_cb() caller example in "FRUGL_Driver_Manual_v1.7.pdf"
                    }
                    //Quick and dirty solution use the new FLAG  image is ready and FLAG contains JPEG
                    else if ((rs.flags & 3u) == 3u)
                    {
                        try
                        {
                            // A JPEG that fails to decode is logged and the frame is dropped,
                            // leaving img null.
                            img = System.Drawing.Image.FromStream(new MemoryStream(fb.ImageData));
                        }
                        catch (Exception ex)
                        {
                            LogString($"FastecShim.ProcessLiveBuffer - Exception{System.Environment.NewLine}{ex.ToString()}");
                            LogFlush();
                            img = null;
                        }
                    }
                }

                // _gotLiveFrame is set only after LiveFrame returns without throwing. Both gotos
                // leave the try, so the finally block still unpins the header first.
                if (img != null && LiveFrame != null)
                {
                    try
                    {
                        LiveFrame(this, img);
                        this._gotLiveFrame = true;
                        goto FallThroughHere;
                    }
                    catch (Exception ex)
                    {
                        LogString($"FastecShim.ProcessLiveBuffer - Exception{System.Environment.NewLine}{ex.ToString()}");
                        LogFlush();
                        goto FallThroughHere;
                    }
                }

                if (_camera_info.LiveStreaming && !rdErr)
                {
                    LogString($"FastecShim.ProcessLiveBuffer - Ignoring image (img == null || LiveFrame == null)");
                    LogFlush();
                }
            }
            finally
            {
                // Runs on every exit from the try, including the goto jumps and the paths that
                // fall through without an image.
                fb.UnpinHeader();
            }

            // imgOk needs no read error and flag bit 4 set. It decides whether the buffer goes
            // back to the free queue or is posted to the camera again.
            FallThroughHere:

            imgOk = (!rdErr && (0 != (rs.flags & 4u)));


            rs.flags = 0;
            rs.frame_id = 0;
            rs.frame_length = 0;

            // Guards against camera info being cleared while the callback runs; the buffer is then
            // neither recycled nor reposted.
            if (_camera_info == null)
                return;
            // This callback used up one posted buffer, so the count is lowered before deciding
            // whether to repost.
            --_camera_info.LiveBuffersPosted;

            // When the image is fine or the camera is going offline, the buffer goes back to the
            // free queue instead of being posted to the camera.
            if (imgOk || this._camera_info.GoingOffline)
            { // put the buffer back into the queue
                fb.UnpinHeader();
                rx_live_free.Enqueue(fb);
            }
            else 
            {
                if (_camera_handle == IntPtr.Zero || _camera_info == null)
                {
                    rx_live_free.Enqueue(fb);
                }
                else
                {
                    // The buffer is pinned and posted back with FI_live. On a nonzero return it is
                    // unpinned and recycled; on success the posted count goes back up.
                    if ((int)FI_live(_client_handle, _camera_handle, fb.PinHeader()) != 0) // FI_OK
                    {
                        fb.UnpinHeader();
                        rx_live_free.Enqueue(fb);
                        LogString($"FastecShim.ProcessLiveBuffer  - FI_live error (!= FI_OK");
                        LogFlush();
                    }
                    else
                        ++_camera_info.LiveBuffersPosted;
                }
            }

            // Logs whenever fewer than 8 live buffers are posted during streaming.
            if (this._camera_info.LiveStreaming && this._camera_info.LiveBuffersPosted < 8)
            {
                LogString($"FastecShim.ProcessLiveBuffer - LiveBuffersPosted = {this._camera_info.LiveBuffersPosted}");
                LogFlush();
            }
        }

        #region misc_code

        /// <summary>
        /// Maps single-bit file-format codes to extensions. Any other value, including a
        /// combination of bits, returns "???".
        /// </summary>
        public string FormatString(uint fmt)
        {
            switch (fmt)
            {
                case 4:
                    return "bmp";
                case 8:
                    return "dng";
                case 2:
                    return "tif";
                case 1:
                    return "jpg";
                case 16:
                    return "raw";
                case 32:
                    return "quavirex";
                default:
                    return "???";
            }
        }

        /// <summary>
        /// Delegates to CommandCodeString using the command's code field.
        /// </summary>
        public static string CommandString(FI_COMMAND cmd)
        {
            return CommandCodeString(cmd.code);
        }

        /// <summary>
        /// Unknown codes return an empty string, unlike the other helpers, which return "???".
        /// </summary>
        public static string CommandCodeString(uint code)
        {
            switch (code)
            {
                case 1:
                    return "FI_STATE_IDLE";
                case 2:
                    return "FI_STATE_ARM";
                case 4:
                    return "FI_STATE_TRIGGER";
                case 8:
                    return "FI_STATE_REVIEW";
                case 16:
                    return "FI_STATE_POWERDOWN";
                case 32:
                    return "FI_STATE_UPDATE";
            }
            return "";
        }

        /// <summary>
        /// Keys on the progress type values 0, 1 and 2, which are plain values rather than bit
        /// flags.
        /// </summary>
        public static string ProgressString(FI_PROGRESS prg)
        {
            switch (prg.type)
            {
                case 0:
                    return "PROGRESS_RECORDING";
                case 1:
                    return "PROGRESS_SAVING";
                case 2:
                    return "PROGRESS_FORMATTING";
            }

            return "???";
        }

        /// <summary>
        /// Maps the three single-bit playback mode flags to names; anything else returns "???".
        /// </summary>
        public static string PlaybackModeString(uint mode)
        {
            switch (mode)
            {
                case 1:
                    return "FI_PLAY_FORWARD";
                case 2:
                    return "FI_PLAY_REVERSE";
                case 4:
                    return "FI_PLAY_PAUSE";
            }
            return "???";
        }
        /// <summary>
        /// Only exact single-bit values match, so a combination of modes returns "???".
        /// </summary>
        public static string BitModeString(uint bit_mode)
        {
            switch (bit_mode)
            {
                case 256:
                    return "12 (11_0)";
                case 1:
                    return "8 (7_0)";
                case 2:
                    return "8 (8_1)";
                case 4:
                    return "8 (9_2)";
                case 8:
                    return "8 (10_3)";
                case 16:
                    return "8 (11_4)";
                case 32:
                    return "10 (9_0)";
                case 64:
                    return "10 (10_1)";
                case 128:
                    return "10 (11_2)";
            }
            return "???";
        }

        /// <summary>
        /// Maps single-bit FPN mode values to labels; anything else returns "???".
        /// </summary>
        public static string FpnModeString(uint fpn_mode)
        {
            switch (fpn_mode)
            {
                case 1:
                    return "Off";
                case 2:
                    return "Sensor";
                case 4:
                    return "Pixel";
                case 8:
                    return "Uncalibrated";
                case 16:
                    return "Calibrate";
            }

            return "???";
        }
        /// <summary>
        /// Maps single-bit binning or skipping mode values to labels; anything else returns "???".
        /// </summary>
        public static string BnsModeString(uint bns_mode)
        {
            switch (bns_mode)
            {
                case 1:
                    return "Normal";
                case 2:
                    return "2XB";
                case 4:
                    return "4XB";
                case 8:
                    return "2XS";
                case 16:
                    return "4XS";
                case 32:
                    return "2XBS";
            }
            return "???";
        }
        /// <summary>
        /// Maps the eight single-bit analog gain values to names; anything else returns "???".
        /// </summary>
        public static string AnalogGainString(uint gain)
        {
            switch (gain)
            {
                case 1:
                    return "GAIN_1_00";
                case 2:
                    return "GAIN_1_50";
                case 4:
                    return "GAIN_2_00";
                case 8:
                    return "GAIN_2_50";
                case 16:
                    return "GAIN_3_00";
                case 32:
                    return "GAIN_3_50";
                case 64:
                    return "GAIN_4_00";
                case 128:
                    return "GAIN_4_50";
            }
            return "???";
        }
        #endregion

        #region Download engine
        /// <summary>
        /// Both reads and writes take _downloadStateLock, and only this class can set the value.
        /// Checks that read the property several times, as in the watchdog, can see the state
        /// change between reads.
        /// </summary>
        public ShimDownloadState DownloadState
        {
            get 
            { 
                lock (_downloadStateLock)
                {
                    return this._downloadState;
                } 
            }
            // Logs every assignment, even when the value does not change, before storing it under
            // the lock.
            private set
            {
                LogString($"FastecShim.DownloadState.set -> {value}");
                LogFlush();
                lock (this._downloadStateLock)
                {
                    this._downloadState = value;
                }
            }
        }

        /// <summary>
        /// Polls UpdateActualValues for up to 5 s and returns false if values are still invalid. It
        /// then stores the turbo override and the handlers for later use, works out and clamps the
        /// frame range, and delegates to the overload with that range.
        /// </summary>
        public bool DownloadStart(string outputFile, UserRecProps uProps, GetAnswerHandler getAnswer, ShowVisibleWarningHandler showWarning, uint? turboDelayOverride,
            bool amplifyOnDownload = false, float actualFramerate = 0, bool isModal = false)
        {
            // Wait for actual values to be determined
            if (!ActualValuesValid)
            {
                const int waitIntervalMS = 100;
                const int maxWaitMS = 5000;
                int waitTotalMS = 0;
                // For example, if values become valid on the third poll, there are two 100 ms
                // sleeps and 200 ms is logged. At worst there are 50 sleeps, followed by one last
                // check with no further update call.
                while (!ActualValuesValid && waitTotalMS < maxWaitMS)
                {
                    UpdateActualValues();
                    if (!ActualValuesValid)
                    {
                        Thread.Sleep(waitIntervalMS);
                        waitTotalMS += waitIntervalMS;
                    }
                }

                if (waitTotalMS > 0)
                {
                    LogString($"FastecShim.DownloadStart - wait for ActualValuesValid = {waitTotalMS} ms");
                    LogFlush();
                }
            }

            if (!ActualValuesValid)
            {
                LogString($"FastecShim.DownloadStart - ActualValuesValid = false  Aborting");
                LogFlush();
                return false;
            }

            _turboDelayOverride = turboDelayOverride;

            _downloadGetAnswer = getAnswer;
            _downloadShowWarning = showWarning;

            // By default the range skips the non-user pre-trigger frames and ends at the total of
            // all three counts. For example, 10 non-user, 100 user pre-trigger and 400
            // post-trigger frames give start 10 and stop 510.
            int startFrame = (int)this._actPreTriggerFramesNonUser;
            int stopFrame = (int)(this._actPreTriggerFramesNonUser + this._actPreTriggerFramesUser + this._actPostTriggerFramesUser);

            // In modal mode Start is absolute and stop is Start + NumFrames even when NumFrames is
            // 0. In non-modal mode Start is an offset past the non-user pre-trigger frames, and
            // zero or negative values keep the defaults. For example, with 10 non-user frames,
            // Start 50 and NumFrames 100 give 60 to 160.
            if (_modalTrigger)
            {
                startFrame = uProps.Start;
                stopFrame = startFrame + uProps.NumFrames;
            }
            else
            {   // true IF not modal triggering
                if (uProps.Start > 0)
                    startFrame = (int)this._actPreTriggerFramesNonUser + uProps.Start;
                if (uProps.NumFrames > 0)
                    stopFrame = startFrame + uProps.NumFrames;
            }

            // The start is raised to at least 0 and the stop capped at the frame total. For
            // example, modal Start 500 with NumFrames 100 against a total of 510 gives stop 510.
            // The start is not checked against the stop.
            if (startFrame < 0)
                startFrame = 0;
            if (stopFrame > this._actPreTriggerFramesNonUser + this._actPreTriggerFramesUser + this._actPostTriggerFramesUser)
            {
                stopFrame = (int)(this._actPreTriggerFramesNonUser + this._actPreTriggerFramesUser + this._actPostTriggerFramesUser);
            }

            return DownloadStart(outputFile, uProps, startFrame, stopFrame, amplifyOnDownload, actualFramerate,isModal);
        }
        
       #endregion
    }
}
