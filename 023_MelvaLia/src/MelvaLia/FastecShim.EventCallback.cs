using System;
using System.Runtime.InteropServices;
using FastecImaging;
using static FastecImaging.Fastec;
using QUAVIREX.Common.UI;
using System.IO;
using System.Threading;
using System.Drawing;
using IxveTo.Sdk;

namespace MelvaLia
{
	public sealed partial class FastecShim : ICameraProperties
	{
        /// <summary>
        /// callback is the callback registered with the Fastec library.
        /// </summary>
        /// <param name="ev">The Fastec Event</param>
        /// <param name="cli_h">The Fastec client handle</param>
        /// <param name="cam_h">The Fastec camera handle</param>
        /// <param name="cb_data">The struct associated with the event</param>
        /// <param name="cookie">User data (typically ignored in this class)</param>
        private void callback(FI_EVENT ev, IntPtr cli_h, IntPtr cam_h, IntPtr cb_data, IntPtr cookie)
        {
            // An event carrying any other client handle is logged and dropped before the switch,
            // so every case below can assume cli_h is ours. Only some cases also compare cam_h
            // with _camera_handle; discovery, end, stream negotiation, stream change and live view
            // events do not.
            if (cli_h != _client_handle)
            {
                LogString("FastecShim.callback - Unrecognized client handle from Fastec library.  Event ignored.");
                return;
            }

            // Event codes with no case here fall out of the switch and are ignored without
            // logging.
            switch (ev)
            {
                case FI_EVENT.FI_DISCOVERY:
                    // A newly discovered camera clears both negotiation flags under
                    // _negotiationLock, so that a later stream negotiation event for it starts
                    // from "neither failed nor completed". CameraDatabaseAdd then records the
                    // camera handle together with its information struct.
                    FI_CAMERA_INFORMATION cam_info = GetStruct<FI_CAMERA_INFORMATION>(cb_data);
                    lock (_negotiationLock)
                    {
                        _negotiationFailed = false;
                        _negotiationCompleted = false;
                    }
                    CameraDatabaseAdd(cam_h, cam_info);
                    break;

                case FI_EVENT.FI_END:
                    // Multithread technique used here to avoid a deadlock in the library.  In FI_END cb_data should be zero.
                    Thread set_offline = new Thread(() => { SetCameraOffline(cam_h); });
                    // The callback does not wait for the new thread. It goes straight on to reset
                    // the negotiation flags and return, so the flags may be cleared before
                    // SetCameraOffline has run.
                    set_offline.Start();

                    lock (_negotiationLock)
                    {
                        _negotiationFailed = false;
                        _negotiationCompleted = false;
                    }
                    break;
                case FI_EVENT.FI_STREAM_NEGOTIATION:
                    //-------------------------------------------------------------------------------------
                    // !!!NOTE!!!
                    // .net 2.0 does not support passing structs as arguments from native code.
                    // This event passes a single int32 as the event structure rather than an FI_RESULT
                    // Rather than re-cast this event as a single Int32 we should simply read this as
                    // an Int32 rather than as an FI_RESULT
                    //-------------------------------------------------------------------------------------
                    if (cb_data != IntPtr.Zero)
                    {
                        // Only the first four bytes at cb_data are read, as a signed value. A
                        // negative result marks the negotiation as failed, and either way it is
                        // marked completed: a result of -1 gives failed=true and completed=true,
                        // while 0 gives failed=false and completed=true. When cb_data is zero both
                        // flags are left as they were.
                        Int32 result = Marshal.ReadInt32(cb_data, 0);
                        lock (_negotiationLock)
                        {
                            _negotiationFailed = (result < 0);
                            _negotiationCompleted = true;
                        }
                    }
                    break;
                case FI_EVENT.FI_CAPTURE_CHANGE:
                    //-------------------------------------------------------------------------------------
                    // FI_EVENT.FI_CAPTURE_CHANGE
                    //-------------------------------------------------------------------------------------
                    if (cb_data != IntPtr.Zero &&
                        cam_h == _camera_handle &&
                        _camera_info != null)
                    {
                        // The capture settings are accepted only when the FI_PARAM_ERROR bit in
                        // flags is clear. With the bit set, nothing else in this case runs:
                        // _commandBusy stays set, no notification is sent and live view is not
                        // touched.
                        FI_CAPTURE_SETTINGS settings = GetStruct<FI_CAPTURE_SETTINGS>(cb_data);
                        if ((settings.flags & (uint)FI_RESULT.FI_PARAM_ERROR) == 0)
                        {
                            _camera_info.CaptureSettings = settings;
                            _camera_info.CaptureSettingsValid = true;
                            // ValidateRecordingFrames runs after the new settings are stored, so
                            // it sees the values that this event just delivered.
                            ValidateRecordingFrames();

                            // The branches below are tried in a fixed order, and only the first
                            // one that matches runs: an analog gain change in progress (log only),
                            // then a pending binning or low-light completion, then recovery of the
                            // recording length, and otherwise the plain completion path.
                            if (_analogGainChangeInProgress)
                            {
                                LogString(string.Format("FastecShim.callback ({0}) - _analogGainChangeInProgress...", ev));
                                LogFlush();
                            }
                            else if (_completeBinningSetting || _completeLowLightSetting)
                            {
                                //notify UI that a setup has changed
                                NotifySetupChanged(FastecSettingType.Capture, false);
                                
                                // When both completion flags are set, binning wins. The low-light
                                // flag stays set and is handled by a later capture change event.
                                // Each flag is cleared before its Complete method is called.
                                if (_completeBinningSetting)
                                {
                                    _completeBinningSetting = false;
                                    LogString(string.Format("FastecShim.callback ({0}) - Calling CompleteBinningSetting", ev));
                                    LogFlush();
                                    CompleteBinningSetting();
                                }
                                else if (_completeLowLightSetting)
                                {
                                    _completeLowLightSetting = false;
                                    LogString(string.Format("FastecShim.callback ({0}) - Calling CompleteLowLightSetting", ev));
                                    LogFlush();
                                    CompleteLowLightSetting();
                                }
                            }
                            else if ((_camera_info.UserPreserveRecordingLength != enRecLengthPreserve.None) &&
                                     _recoverRecordingLength &&
                                     !_recoverRecordingLengthAccumulated)
                            {
                                //notify UI that a setup has changed
                                NotifySetupChanged(FastecSettingType.Capture, false);

                                // Recovery runs once for each time _recoverRecordingLength is set,
                                // because the flag is cleared right here. The check on
                                // _recoverRecordingLengthAccumulated also keeps this branch from
                                // running.
                                LogString(string.Format("FastecShim.callback ({0}) - Recovering recording length", ev));
                                LogFlush();
                                LogString(string.Format("FastecShim.callback ({0}) - _recoverRecordingLength -> false", ev));
                                LogFlush();
                                _recoverRecordingLength = false;

                                // GetCaptureSettings is called before the record rate and divisor
                                // are read from _camera_info.CaptureSettings below.
                                GetCaptureSettings();
                                UInt32 rlength;
                                UInt32 rpreTrig;
                                // The outer condition already excludes None, so the throw below
                                // can be reached only by a preserve mode other than Time or
                                // Frames.
                                if (_camera_info.UserPreserveRecordingLength == enRecLengthPreserve.Time)
                                {
                                    // Always base recording length recovery in frames.
                                    float recRateFPS = (float)_camera_info.CaptureSettings.record.rate /
                                        (float)_camera_info.CaptureSettings.record.rate_divisor;
                                    // Time mode turns seconds into frames using the current rate.
                                    // For example, rate 1000 with rate_divisor 2 gives 500 fps, so
                                    // 2.5 s becomes 1250 frames and a 0.5 s pre-trigger becomes
                                    // 250 frames, each rounded to the nearest whole frame.
                                    rlength = (UInt32)Math.Round(recRateFPS * _recoverRecordingLength_seconds);
                                    rpreTrig = (UInt32)Math.Round(recRateFPS * _recoverPreTriggerLength_seconds);
                                }
                                else if (_camera_info.UserPreserveRecordingLength == enRecLengthPreserve.Frames)
                                {
                                    // Frames mode reuses the stored frame counts as they are, so a
                                    // change of frame rate changes the recorded time but not the
                                    // frame count.
                                    rlength = _recoverRecordingLength_frames;
                                    rpreTrig = _recoverPreTriggerLength_frames;
                                }
                                else
                                    throw new Exception(String.Format("FastecShim.callback ({0}) - internal confusion!", ev));


                                // Both values are passed by reference, so ValidateRecordingFrames
                                // may adjust either of them before InitRecordingFrames applies
                                // them at the end of this branch.
                                ValidateRecordingFrames(ref rlength, ref rpreTrig);
                                
                                LogString(string.Format("FastecShim.callback ({0}) - _commandBusy --> false", ev));
                                LogFlush();
                                // _commandBusy is cleared under _commandLock, the same lock used
                                // by the IO and lens cases, so that a concurrent check-and-set
                                // elsewhere sees a consistent value.
                                lock (_commandLock)
                                {
                                    if (_commandBusy)
                                    {
                                        _commandBusy = false;
                                    }
                                }
                                // Live view is restored only when no queued operation (for
                                // example, a state change queued by the FI_STATE case) is pending.
                                // Otherwise _restartLive and _reenableLive stay set, so that a
                                // later settings event that finds the queue empty can act on them.
                                if (_operationQueue.IsEmpty)
                                {
                                    if (_restartLive)
                                    {
                                        // _restartLive leads to both LiveStart and LiveEnable,
                                        // while _reenableLive alone leads only to LiveEnable. Both
                                        // flags are then cleared together.
                                        LiveStart();
                                    }

                                    if (_restartLive || _reenableLive)
                                    {
                                        LiveEnable();
                                    }
                                    _reenableLive = false;
                                    _restartLive = false;
                                }
                                // InitRecordingFrames receives the recovered lengths after the
                                // busy flag and the live view handling, and the break leaves the
                                // switch directly from this branch.
                                InitRecordingFrames(rlength, rpreTrig);
                                break;
                            } else
                            {
                                // This is the plain completion path: _commandBusy is cleared
                                // before listeners are told. NotifySetupChanged is called here
                                // without the second argument that the branches above pass as
                                // false.
                                LogString(string.Format("FastecShim.callback ({0}) - _commandBusy --> false", ev));
                                LogFlush();
                                lock (_commandLock)
                                {
                                    if (_commandBusy)
                                    {
                                        _commandBusy = false;
                                    }
                                }
                                //notify UI that a setup has changed
                                NotifySetupChanged(FastecSettingType.Capture);


                                // This applies the same live view rule as the recovery branch: act
                                // only when _operationQueue is empty, otherwise keep the flags for
                                // a later event.
                                if (_operationQueue.IsEmpty)
                                {
                                    if (_restartLive)
                                    {
                                        LiveStart();
                                    }

                                    if (_restartLive || _reenableLive)
                                    {
                                        LiveEnable();
                                    }
                                    _reenableLive = false;
                                    _restartLive = false;
                                }
                                break;
                            }
                        }
                    }
                    break;
                case FI_EVENT.FI_DOWNLOAD_CHANGE:
                    //-------------------------------------------------------------------------------------
                    // FI_EVENT.FI_DOWNLOAD_CHANGE
                    //-------------------------------------------------------------------------------------
                    if (cb_data != IntPtr.Zero && cam_h == _camera_handle && _camera_info != null)
                    {
                        FI_DOWNLOAD_SETTINGS settings = GetStruct<FI_DOWNLOAD_SETTINGS>(cb_data);
                        if ((settings.start_flags & (uint)FI_RESULT.FI_ERROR) == 0)
                        {
                            if ((settings.stop_flags & (uint)FI_RESULT.FI_ERROR) == 0)
                            {
                                break;
                            }
                        }
                    }
                    break;
                case FI_EVENT.FI_IO_CHANGE:
                    //-------------------------------------------------------------------------------------
                    // FI_EVENT.FI_IO_CHANGE
                    //-------------------------------------------------------------------------------------
                    if (cb_data != IntPtr.Zero && cam_h == _camera_handle && _camera_info != null)
                    {
                        // An error bit in sync_in.enable_flags only logs the enable value in hex.
                        // The IO settings are stored and marked valid whether or not that bit is
                        // set.
                        FI_IO_SETTINGS settings = GetStruct<FI_IO_SETTINGS>(cb_data);

                        if ((settings.sync_in.enable_flags & (uint)FI_RESULT.FI_ERROR) != 0)
                        {
                            LogString(String.Format("FastecShim.callback ({0}) - sync_in = 0X{1:X}", ev, settings.sync_in.enable));
                            LogFlush();
                        }

                        _camera_info.IOSettings = GetStruct<FI_IO_SETTINGS>(cb_data);
                        _camera_info.IOSettingsValid = true;

                        // The order matches the capture case: clear _commandBusy, notify listeners
                        // about the IO setup, and then restore live view only if _operationQueue
                        // is empty.
                        LogString(string.Format("FastecShim.callback ({0}) - _commandBusy --> false", ev));
                        LogFlush();
                        lock (_commandLock)
                        {
                            if (_commandBusy)
                            {
                                _commandBusy = false;
                            }
                        }
                        //notify UI that a setup has changed
                        NotifySetupChanged(FastecSettingType.IO);



                        if (_operationQueue.IsEmpty)
                        {
                            if (_restartLive)
                            {
                                LiveStart();
                            }

                            if (_restartLive || _reenableLive)
                            {
                                LiveEnable();
                            }
                            _reenableLive = false;
                            _restartLive = false;
                        }
                        break;
                    }
                    break;
                case FI_EVENT.FI_LENS_CHANGE:
                    //-------------------------------------------------------------------------------------
                    // FI_EVENT.FI_LENS_CHANGE
                    //    Not a listed event in the Fastec developer documentation for user callback events.
                    //    Present in documentation of the cb_data struct to the FI_STREAM_CHANGE event,
                    //    where the identity of events that cause this "Stream Change" are widely listed.
                    //    This case was validated by test code
                    //-------------------------------------------------------------------------------------
                    if (cb_data != IntPtr.Zero &&
                        cam_h == _camera_handle &&
                        _camera_info != null)
                    {
                        // The lens status is stored and ELensSettingsChanged is raised before
                        // _commandBusy is cleared and before the general setup notification.
                        // Unlike the capture and IO cases, this case never restarts live view.
                        _camera_info.LensStatus = GetStruct<FI_LENS_STATUS>(cb_data);
                        _camera_info.LensStatusValid = true;
                        ELensSettingsChanged?.Invoke(this);

                        LogString(string.Format("FastecShim.callback ({0}) - _commandBusy --> false", ev));
                        LogFlush();
                        lock (_commandLock)
                        {
                            if (_commandBusy)
                            {
                                _commandBusy = false;
                            }
                        }
                        //notify UI that a setup has changed
                        NotifySetupChanged(FastecSettingType.Lens);
                        break;
                    }
                    break;
                case FI_EVENT.FI_PLAYBACK_CHANGE:
                    //-------------------------------------------------------------------------------------
                    // FI_EVENT.FI_PLAYBACK_CHANGE
                    //    Sent when camera or event parameters change.  Status may reflect problem with these.
                    //    This event should be checked, and if error flag is shown, get_playback_settings
                    //    should be called to update the settings.
                    //-------------------------------------------------------------------------------------
                    if (cb_data != IntPtr.Zero && cam_h == _camera_handle && _camera_info != null)
                    {
                        // Playback settings that carry FI_PARAM_ERROR are not stored.
                        // GetPlaybackSettings is requested instead, and the older PlaybackSettings
                        // stay in _camera_info.
                        FI_PLAYBACK_SETTINGS settings = GetStruct<FI_PLAYBACK_SETTINGS>(cb_data);
                        if ((settings.flags & (uint)FI_RESULT.FI_PARAM_ERROR) == 0)
                        {
                            _camera_info.PlaybackSettings = settings;
                            _camera_info.PlaybackSettingsValid = true;
                        }
                        else
                        {
                            GetPlaybackSettings();
                            LogString(String.Format("FastecShim.callback ({0}) - Error.  Calling GetPlaybackSetting", ev));
                            LogFlush();
                        }
                        // PlaybackStatus is raised with settings.current only when it differs from
                        // cut_in. This comparison uses the struct from this event even when its
                        // error bit caused it to be rejected above.
                        if (settings.current != settings.cut_in)
                        {
                            PlaybackStatus?.Invoke(this, settings.current);
                            break;
                        }
                    }
                    break;
                case FI_EVENT.FI_STREAM_CHANGE:
                    //-------------------------------------------------------------------------------------
                    // FI_EVENT.FI_STREAM_CHANGE
                    //    This event is posted after the fake "FI_STREAM_CANCEL" call.  cb_data is NULL in
                    //    that case, but should contain data in all other cases.
                    //    "The FI_STREAM_CHANGE stream notification will be posted after any of these events:
                    //      Call to FI_setup, or an FI_resolution change."  and more
                    //    i.e. If we call the library "start acquisition or load settings" functions, we get
                    //    this event first, and then the result code of that library function call next.
                    //-------------------------------------------------------------------------------------
                    if (cb_data == IntPtr.Zero)
                    {
                        // Received FI_STREAM_CANCEL, or other null error
                        LogString("Received FI_STREAM_CHANGE message, but in cancel. Ignoring...");
                        // With a zero cb_data the event is only logged, and the stored stream
                        // settings are left unchanged.
                        LogFlush();
                        break;
                    }
                    // Stream settings are stored whenever _camera_info exists, without the cam_h
                    // check that most other settings events use.
                    if (_camera_info != null)
                    {
                        _camera_info.StreamSettings = GetStruct<FI_STREAM_SETTINGS>(cb_data);
                        _camera_info.StreamSettingsValid = true;
                    }
                    break;
                case FI_EVENT.FI_STATE:
                    //-------------------------------------------------------------------------------------
                    // FI_EVENT.FI_STATE
                    //    Note: FI_STATE has disappeared starting with 2.RC6.  So this may be obsolete
                    //          Its presence in 2.RC3 and 2.RC5 suggests that it may return in later
                    //          library versions.
                    // These state changes would show if we did "stream.state = FI_COMMAND.MOVETO;"
                    //
                    // Recall that we only go to async state in our own processing.  We generally come here in
                    // response to call to FI_sync either externally or within internal processing.
                    //-------------------------------------------------------------------------------------
                    if (cb_data != IntPtr.Zero && cam_h == _camera_handle && _camera_info != null)
                    {
                        // The state command is handled in this order: an error flag causes it to
                        // be ignored, a trigger state is ignored while _ignoreTriggerEvent is set,
                        // any state after a power-down request is treated as power-down, and
                        // anything else is recorded and queued.
                        FI_COMMAND newCommand = GetStruct<FI_COMMAND>(cb_data);
                        LogString("FastecShim.callback - *** FI_STATE event: Command = " + CommandString(newCommand));
                        LogFlush();
                        if ((newCommand.code_flags & (uint)FI_RESULT.FI_PARAM_ERROR) != 0)
                        {
                            LogString("FastecShim.callback - FI_STATE event - code_flags shows ERROR - Ignored");
                        }
                        else if (newCommand.code == (uint)FI_STATES.FI_STATE_TRIGGER && _ignoreTriggerEvent)
                        {
                            LogString("FastecShim.callback - FI_STATE event - FI_STATE_TRIGGER Ignored");
                        }
                        else if (_lastRequestedState == (uint)FI_STATES.FI_STATE_POWERDOWN)
                        {
                            // Once a power-down has been requested, _isPowerDownState is set for
                            // any returned state. A code other than power-down is only logged, and
                            // it is neither stored nor queued.
                            if (newCommand.code != (uint)FI_STATES.FI_STATE_POWERDOWN)
                            {
                                LogString("FastecShim.callback - FI_STATE event - " +
                                    CommandString(newCommand) + " returned after FI_STATE_POWERDOWN request!");
                            }
                            _isPowerDownState = true;
                        }
                        else
                        {
                            // The new command becomes _camera_info.Command and is queued as a
                            // FastecQueuedStateChange. That makes _operationQueue non-empty, which
                            // is what holds back the live view restarts in the capture and IO
                            // cases until the queue is drained.
                            _camera_info.Command = newCommand;
                            _camera_info.CommandValid = true;
                            _operationQueue.Enqueue(new FastecQueuedStateChange(_camera_info.Command.code));
                            LogString(string.Format("FastecShim.callback - FI_STATE event: Command = {0} - queued (_operationQueue.Count = {1})",
                                CommandString(_camera_info.Command), _operationQueue.Count));
                        }
                        LogFlush();
                    }
                    else
                    {
                        // This single log line covers all three failed conditions: a zero cb_data,
                        // a foreign camera handle, or a missing _camera_info.
                        LogString("FastecShim.callback - *** BAD FI_STATE event: cb_data == IntPtr.Zero || cam_h != _camera_handle || _camera_info == null");
                        LogFlush();
                    }
                    break;
                case FI_EVENT.FI_RECEIVE_DOWNLOAD_STREAM:
                    //-------------------------------------------------------------------------------------
                    // FI_EVENT.FI_RECEIVE_DOWNLOAD_STREAM - the main download callback
                    //-------------------------------------------------------------------------------------
                    if (cb_data != IntPtr.Zero && cam_h == _camera_handle && _camera_info != null)
                    {
                        // rs.buffer identifies which posted receive buffer came back, and it is
                        // the key used to find the matching FastecRxBuffer.
                        FI_READ_STREAM rs = GetStruct<FI_READ_STREAM>(cb_data);
                        FastecRxBuffer rx = get_download_buffer(rs.buffer);
                        if (rx == null)
                        {
                            // When no FastecRxBuffer is found for rs.buffer, the entry is removed
                            // from _download_buffers if it is there. BuffersPosted is decremented
                            // only in that case, so that the count of buffers outstanding in the
                            // library stays matched to the buffers actually known.
                            LogString(string.Format("FastecShim.callback ({0}) - get_download_buffer failed", ev));
                            // This cannot be good, buffer is lost!
                            FastecRxBuffer buffer;
                            if (_download_buffers.TryRemove(rs.buffer, out buffer))
                            {
                                LogString(string.Format("FastecShim.callback ({0}) - 'Bad' buffer removed from _download_buffers", ev));
                                lock (_downloadBufferBlock)
                                {
                                    _downloadBufferBlock.BuffersPosted--;
                                }
                            }
                            else
                                LogString(string.Format("FastecShim.callback ({0}) - 'Bad' buffer not found in _download_buffers", ev));
                            LogFlush();
                            break;          // This buffer unavailable, return.
                        }
                        // The header pinned when the buffer was posted is released first. Every
                        // later repost pins it again through PinHeader, and every failed
                        // FI_download call is followed by UnpinHeader.
                        rx.UnpinHeader();
                        bool repost = false;
                        
                        lock (_downloadBufferBlock)
                        {
                            // This buffer is no longer outstanding. repost captures BuffersNeeded
                            // at this moment; for an enqueued frame it is assessed again after the
                            // dropped-frame bookkeeping.
                            _downloadBufferBlock.BuffersPosted--;
                            repost = _downloadBufferBlock.BuffersNeeded;
                        }
                       
                        bool retire = false;            // the buffer (skip frame) while in start process.
                        // A negative _downloadPrevRcvdFrame marks the first buffer after a start
                        // or restart. That buffer must carry a relative frame_id of 0; any other
                        // value retires it, so it is neither counted in the gap check nor written.
                        if (_downloadPrevRcvdFrame < 0)
                        {
                            // _downloadPrevRcvdFrame < 0 occurs only during initial download state transition
                            LogString(string.Format("FastecShim.callback ({0}) - DownloadState {1}  rs.frame_id {2} (-> frame_id {3})",
                                ev, DownloadState, rs.frame_id, rs.frame_id + _currentStartFrame));

                            if (rs.frame_id != 0)
                            {
                                LogString(string.Format("FastecShim.callback ({0})  rs.frame_id {1} (->frame_id {2})  NONSENSE first frame (ignored)",
                                    ev, rs.frame_id, rs.frame_id + _currentStartFrame));
                                retire = true;
                            }
                        }
                       
                        // The library numbers frames relative to the current chunk, so the
                        // absolute frame is offset by _currentStartFrame. For example, a start of
                        // 500 and an rs.frame_id of 3 give frame 503.
                        uint frame_id = rs.frame_id + (uint)_currentStartFrame;
                        UInt64 frame_length = rs.frame_length;
                        uint flags = rs.flags;

                        _downloadFramesReceived++;      // debug info

                        // Check sequential frame for missing "dropped" frames
                        if ((!retire) && (!_downloadDropRecover))
                        {
                            // Gap detection is skipped for retired buffers and while
                            // _downloadDropRecover is set. For example, a previous frame of 100
                            // and a current frame of 104 give drop = 3, so frames 101, 102 and 103
                            // are recorded as dropped. A repeated or backward frame_id gives drop
                            // <= 0 and adds nothing.
                            if (_downloadPrevRcvdFrame >= 0 && (int)frame_id != _downloadPrevRcvdFrame + 1)
                            {
                                int drop = (int)frame_id - _downloadPrevRcvdFrame - 1;

                                if (drop > 0)
                                {
                                    LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - Missing frames detected (prev {2} --> curr {3})",
                                        ev, frame_id, _downloadPrevRcvdFrame, frame_id));
                                    LogString(string.Format("     {0} missing frames added to dropped frames list", drop));
                                    string dbuff = "          ";
                                    int drn = 0;
                                    // Each missing frame is first removed and then added, so it
                                    // appears only once, at the end of DroppedFramesList. A
                                    // FastecDownloadBuffer carrying only its frame number is also
                                    // queued as a placeholder for the consumer of
                                    // _downloadBufferQueue. The log writes the frame numbers 13 to
                                    // a line.
                                    for (int df = _downloadPrevRcvdFrame + 1; df < (int)frame_id; df++)  // lower and upper limits are exclusive
                                    {
                                        lock (_downloadBufferBlock)
                                        {
                                            _downloadBufferBlock.DroppedFramesList.Remove(df);   // AVOID DUPLICATES
                                            dbuff += string.Format("{0}  ", df);
                                            if (++drn > 12)
                                            {
                                                LogString(dbuff);
                                                dbuff = "          ";
                                                drn = 0;
                                            }
                                            _downloadBufferBlock.DroppedFramesList.Add(df);
                                            _downloadBufferBlock.SyncDroppedFrameInfo(ref _downloadCurDroppedFrames, ref _downloadMaxDroppedFrames);
                                            // _downloadMaxDropBlock keeps the largest single gap
                                            // seen. drop is the same for every frame of one gap,
                                            // so the comparison has the same outcome on each pass.
                                            if (drop > _downloadMaxDropBlock)
                                                _downloadMaxDropBlock = (UInt32)drop;
                                        }
                                        _downloadBufferQueue.Enqueue(new FastecDownloadBuffer((UInt32)df));    // Queue "dropped frame"
                                    }
                                    if (drn > 0)
                                        LogString(dbuff);
                                    LogFlush();
                                }
                            }

                            // This only can occur at download restart
                            if (_downloadPrevRcvdFrame < 0)
                            {
                                LogString(string.Format("FastecShim.callback ({0}) - initialize _downloadPrevRcdFrame -> {1}", ev, frame_id));
                            }
                            // The previous frame always becomes the current one, even when it is
                            // lower, so the next gap is measured from the newest arrival and not
                            // from the highest frame seen.
                            _downloadPrevRcvdFrame = (int)frame_id;
                        }
                        
                        if (!retire)
                        {
                            //----------------------------------------------------
                            // Set Download Transition States...
                            //----------------------------------------------------
                            if (DownloadState == ShimDownloadState.Starting || DownloadState == ShimDownloadState.Restarting)
                            {
                                lock (_downloadStartMonitor)
                                {
                                    _downloadStartMonitor.GotBuffer = true;
                                    _downloadStartMonitor.Active = false;
                                }
                                _downloadRepauses = 0;
                                if (DownloadState == ShimDownloadState.Restarting)
                                {
                                    // Update cumulative restart time
                                    if (_lastDownloadPause != DateTime.MaxValue)
                                    {
                                        TimeSpan tSpan = DateTime.Now - _lastDownloadPause;  
                                        _downloadRestartTicks += tSpan.Ticks;  
                                    }
                                }
                                DownloadState = ShimDownloadState.Active;
                                _lastDownloadPause = DateTime.MaxValue; // reset for next pause
                            }
                        }
                        
                        _buffEOS = false;
                        bool readErr = false;
                        bool enqueue = true;

                        // While Finalizing, a returning buffer only refreshes the idle timestamp.
                        // Unless it is retired, it then goes to the branch further down that
                        // handles the non-Active states.
                        if (DownloadState == ShimDownloadState.Finalizing)
                        {
                            _lastDownloadBufferReceived = DateTime.Now;  // Reset to idle time for activity monitor
                        }

                        // Retired buffers go through this block as well, so that they are posted
                        // again or freed without being queued. In the chain below, the first
                        // matching test decides enqueue, readErr and _buffEOS.
                        if (retire || (DownloadState == ShimDownloadState.Active))
                        {
                            if (!retire && frame_length > 0)
                                _downloadStreamTotal++;  //debug info

                            if (retire)
                            {
                                //This event occurs when paused (post stop or stream cancel)
                                enqueue = false;
                            }
                            else if (frame_length == 0)
                            {
                                // A zero-length frame is not counted in _downloadStreamTotal and
                                // is not queued, but its buffer can still be posted again.
                                LogString(string.Format("FastecShim.callback ({0})  (frame {1})  Zero length frame - released buffer", ev, frame_id));
                                enqueue = false;
                            }
                            else if ((flags & (uint)FI_READ_STATUS.FI_READ_ERROR) == (uint)FI_READ_STATUS.FI_READ_ERROR)
                            {
                                // A frame with a read error is still queued, with readErr set, so
                                // that the writer treats it as dropped. The frame is also added to
                                // DroppedFramesList further down so that it can be recovered
                                // later.
                                LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - FI_READ_ERROR set (D)", ev, frame_id));
                                _downloadStreamRdErr++;     // Debug stats
                                readErr = true;
                                enqueue = true;
                            }
                            else if (_forceDownloadReadErrors && _forceDownloadReadErrorFrames.Count > 0 && frame_id == _forceDownloadReadErrorFrames[0])
                            {
                                // This injects read errors for testing: the next frame number in
                                // _forceDownloadReadErrorFrames is handled exactly like a real
                                // FI_READ_ERROR and is then removed from the list, so each listed
                                // frame fails once.
                                LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - Forcing FI_READ_ERROR set (D)", ev, frame_id));
                                _forceDownloadReadErrorFrames.RemoveAt(0);
                                _downloadStreamRdErr++;     // Debug stats
                                readErr = true;
                                enqueue = true;
                            }

                            else if ((flags & (uint)(FI_READ_STATUS.FI_HEADER_CORRUPT | FI_READ_STATUS.FI_LAST_ERROR)) !=
                                (uint)(FI_READ_STATUS.FI_HEADER_CORRUPT | FI_READ_STATUS.FI_LAST_ERROR))
                            {
                                // A frame is kept only when both FI_HEADER_CORRUPT and
                                // FI_LAST_ERROR are set in flags. If either bit is missing, the
                                // frame is logged as incomplete and not queued.
                                LogString(string.Format("FastecShim.callback ({0})  (frame {1})  - Incomplete Frame", ev, frame_id));
                                enqueue = false;
                            }
                            else if (frame_id < (UInt64)_currentStartFrame || frame_id > (UInt64)_currentStopFrame)
                            {
                                // Frames outside the current chunk are discarded. With a start of
                                // 500 and a stop of 999, frame 1000 is rejected here, while frame
                                // 999 goes on to the end-of-stream tests.
                                LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - Not in requested range ({2} - {3}", ev, frame_id, _currentStartFrame, _currentStopFrame));
                                enqueue = false;
                            }
                            else if ((flags & (UInt32)FI_READ_STATUS.FI_HEADER_CHUNK_END) != 0)
                            {
                                // A chunk-end flag marks the end of stream. This buffer is queued
                                // but not posted again, because no further frames are expected in
                                // this chunk.
                                LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - End of stream set", ev, frame_id));
                                _buffEOS = true;
                                repost = false;
                                enqueue = true;     // "enqueue" now refers to buffer:  this a servo-blanking dummy buffer or a real end
                            }
                            else if (frame_id >= (UInt64)_downloadStopFrame || frame_id >= (UInt64)_currentStopFrame)
                            {
                                // Sometimes it seems the chunk stop frame is not set.
                                LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - At stop frame", ev, frame_id));
                                // This stop test is reached only when no chunk-end flag was
                                // present. Reaching either _downloadStopFrame or _currentStopFrame
                                // ends the stream, so with a stop of 999 the frame 999 closes the
                                // chunk.
                                LogFlush();
                                _buffEOS = true;
                                repost = false;
                                enqueue = true;     // "enqueue" now refers to buffer:  this a servo-blanking dummy buffer or a real end
                            }

                            if (!enqueue)
                            {
                                // Since buffer won't go for frame writing, wipe it clean here...
                                rs.flags = 0;
                                // These fields are cleared only for a buffer that will not be
                                // queued; a queued frame keeps its header values.
                                rs.frame_id = 0;
                                rs.frame_length = 0;
                            }
                            
                            if (enqueue)
                            {
                                // Only a queued frame resets the idle time seen by the activity
                                // monitor. Discarded buffers do not count as activity.
                                _lastDownloadBufferReceived = DateTime.Now; // reset for idle time in activity monitor
                                
                                lock (_downloadBufferBlock)
                                {
                                    // If frame not "dropped previously" adjust dropped frame tracking
                                    if (frame_id > _downloadBufferBlock.MaxRcvdFrame)
                                    {
                                        if (frame_id > _downloadBufferBlock.DownloadStopFrame)
                                            LogString(string.Format("FastecShim.callback ({0}) - Warning: frame_id {1} > downloadStopFrame {2}",
                                                ev, frame_id, _downloadBufferBlock.DownloadStopFrame));
                                        _downloadBufferBlock.MaxRcvdFrame = (int)frame_id;
                                    }
                                    // A frame with a read error is moved to the end of
                                    // DroppedFramesList; the while loop removes any earlier
                                    // copies, so the frame appears in the list only once.
                                    if (readErr)
                                    {
                                        while (_downloadBufferBlock.DroppedFramesList.Contains((int)frame_id))      // AVOID DUPLICATES?
                                            _downloadBufferBlock.DroppedFramesList.Remove((int)frame_id);
                                        _downloadBufferBlock.DroppedFramesList.Add((int)frame_id);
                                    }
                                    // Dropped-frame counters are synced after each queued frame.
                                    // repost is then narrowed by BuffersNeeded, as read under the
                                    // same lock.
                                    _downloadBufferBlock.SyncDroppedFrameInfo(ref _downloadCurDroppedFrames, ref _downloadMaxDroppedFrames);

                                    // Re-Assess how many additional load buffers we need
                                    if (repost)
                                        repost = _downloadBufferBlock.BuffersNeeded;
                                }

                                // Enque buffer (contains new acquisition data) for frame gen thread
                                // ... NOTE: the readErr slot is now used as a bool to indicate "is a dropped frame"
                                _downloadBufferQueue.Enqueue(new FastecDownloadBuffer(frame_id, frame_length, flags, rx, readErr, _buffEOS));    // Enque buffer
                                
                                // rx now belongs to _downloadBufferQueue and cannot be posted
                                // again, so a different buffer taken from _download_buffers_free
                                // is posted in its place when more buffers are needed.
                                if (repost)  // post an additional buffer?
                                {
                                    if (_download_buffers_free.Count > 0)
                                    {
                                        FastecRxBuffer rx1 = null;
                                        if (_download_buffers_free.TryDequeue(out rx1))
                                        {
                                            if (rx1 != null)
                                            {
                                                // The pinned header of the spare buffer is handed to
                                                // FI_download. On failure the pin is undone and the
                                                // buffer goes back to the free queue, with
                                                // BuffersPosted unchanged; only a successful post
                                                // increments it.
                                                if (FI_OK !=
                                                        FI_download(_client_handle, _camera_handle, rx1.PinHeader()))
                                                {
                                                    LogString(string.Format("FastecShim.callback ({0})  (frame {1})  - FI_download failure (!= FI_OK)", ev, frame_id));
                                                    rx1.UnpinHeader();                  // undo preparation for receive download call...
                                                    _download_buffers_free.Enqueue(rx1);  // return buffer to free queue.
                                                    LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - buffer to free queue.  *** post buffer request aborted", ev, frame_id));
                                                }
                                                else
                                                {
                                                    lock (_downloadBufferBlock)
                                                    {
                                                        _downloadBufferBlock.BuffersPosted++;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                            LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - unable to dequeue from _download_bufers_free.  *** post buffer request aborted", ev, frame_id));
                                    }
                                }

                                // Maintain a reasonable number of unused download buffers, in case we need to post them here
                                if ((_download_buffers.Count < 2000) && (_download_buffers_free.Count < MIN_DL_BUFFERS_RESERVE))
                                {
                                    // The free reserve is topped up through AddDownloadBuffers
                                    // only while fewer than 2000 buffers are tracked in total and
                                    // the free queue has dropped below MIN_DL_BUFFERS_RESERVE.
                                    AddDownloadBuffers();
                                }
                            }
                            else if (repost)        // re-post the buffer?
                            {
                                // A buffer that was not queued but is still needed is posted again
                                // as it is. Failure returns it to the free queue instead, with
                                // BuffersPosted left unchanged.
                                if (FI_OK != FI_download(_client_handle, _camera_handle, rx.PinHeader()))
                                {
                                    LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - FI_download failure (!= FI_OK)", ev, frame_id));
                                    rx.UnpinHeader();
                                    _download_buffers_free.Enqueue(rx);     // return buffer to free queue
                                    LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - buffer to free queue  *** re-post buffer request aborted", ev, frame_id));
                                }
                                else
                                {
                                    // bpst is copied inside the lock so that the logged count
                                    // matches the increment just made.
                                    int bpst = -1;
                                    lock (_downloadBufferBlock)
                                    {
                                        _downloadBufferBlock.BuffersPosted++;
                                        bpst = _downloadBufferBlock.BuffersPosted;
                                    }
                                    LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - buffer re-posted (downloadBuffersPosted = {2})", ev, frame_id, bpst));
                                }
                            }
                            else
                            {
                                // A buffer that is neither queued nor needed simply returns to the
                                // free queue.
                                _download_buffers_free.Enqueue(rx);                     // return buffer to free queue.
                                LogString(string.Format("FastecShim.callback ({0})  (frame {1}) - buffer to free queue (no post/repost request)", ev, frame_id));
                            }
                        }
                        else
                        {
                            // Unless transitioning, buffer should not be outstanding (currently in streaming library).
                            // Although we can't stop any outstanding _buffers, we won't recycle until we try a dequeue first

                            bool success_dequeue = false;
                            // Outside Active, a returning buffer is dropped from _download_buffers
                            // only while the free queue already holds at least
                            // _downloadBuffersInit + 75 buffers, for example 175 when
                            // _downloadBuffersInit is 100. Otherwise, or if the removal fails, it
                            // goes back to the free queue.
                            if (_download_buffers_free.Count >= (_downloadBuffersInit + 75))    // only if we have enough already
                            {
                                FastecRxBuffer buffer;
                                if (_download_buffers.TryRemove(rs.buffer, out buffer))
                                {
                                    success_dequeue = true;
                                }
                                else
                                {
                                    LogString(string.Format("FastecShim.callback ({0}) - DownloadState != Active: Buffer dequeue failed", ev));
                                }
                            }

                            if (!success_dequeue)
                                _download_buffers_free.Enqueue(rx);     // return buffer to free queue
                        }

                        if (_buffEOS)
                        {
                            // At end of stream the state becomes PrePause, and the code then
                            // chooses between a pause to recover dropped frames and a pause for
                            // the next chunk.
                            DownloadState = ShimDownloadState.PrePause;
                            bool lastDropRcvd = false;
                            lock (_downloadBufferBlock)
                            {
                                // For debugging things should be perfectly in sync (May Pause before writes are done)
                                Int32 cst = _downloadBufferBlock.ChunkStopFrame;
                                // This is a consistency check only: it logs when the end of stream
                                // arrives before MaxRcvdFrame has reached _currentStopFrame, and
                                // it does not change the flow.
                                if (_downloadBufferBlock.MaxRcvdFrame < _currentStopFrame)
                                    LogString(String.Format("FastecShim.callback ({0})  (frame {1}) - WARNING: EOS with MaxRcvdFrame < __currentStopFrame", ev, frame_id));

                                // ... in addition to counter sync, make sure the Dropped Frames List also has nothing invalid...
                                if (_downloadBufferBlock.SyncDroppedFrameInfo(ref _downloadCurDroppedFrames, ref _downloadMaxDroppedFrames))
                                    LogString(String.Format("FastecShim.callback ({0})  (frame {1}) - WARNING: _downloadCurDroppedFrames sync correction", ev, frame_id));
                                
                                
                                // If the last frame in the sequence was dropped, we place it on the end of the list, and
                                // typically will not pause, since we will recover that frame in the written sequence at
                                // the end. (However, there is not guarantee and we can still pause if frame writing gets behind).
                                // An exception is if the frame seq had more dropped frames than can be written in one chunk.
                                // (Data too big to process) - this could happen if headers where over written and
                                // replaced with non-sequential dropped frames.

                                if (_downloadCurDroppedFrames <= 1 + _currentStopFrame - _currentStartFrame &&
                                    _downloadBufferBlock.DroppedFramesList.Count > 0 &&
                                    !readErr && frame_id == _downloadBufferBlock.DroppedFramesList[_downloadBufferBlock.DroppedFramesList.Count - 1])
                                {
                                    // lastDropRcvd is set when the end-of-stream frame is itself
                                    // the last entry of DroppedFramesList, arrived without a read
                                    // error, and the dropped count fits in one chunk. With a start
                                    // of 500 and a stop of 999 that limit is 500 frames.
                                    LogString(String.Format("FastecShim.callback ({0})  (frame {1}) - Last dropped frame recovered.", ev, frame_id));
                                    LogFlush();
                                    lastDropRcvd = true;
                                }
                            }
                            LogString(String.Format("FastecShim.callback ({0}) - EOS lastDropRcvd = {1}", ev, lastDropRcvd));
                            LogFlush();
                            // When dropped frames remain, the callback thread sleeps in
                            // TURBO_DELAY_INC steps, for at most 300 ms in total, until the head
                            // of DroppedFramesList is the current frame or the dropped count
                            // reaches zero. The count is synced under the lock on each step.
                            if (lastDropRcvd != true && _downloadCurDroppedFrames > 0)
                            {
                                LogString(String.Format("FastecShim.callback ({0}) - READY TO PROCESS DROPPED FRAME - CHECKING STATUS OF DROPPED LIST", ev));
                                int maxDelay = 0;
                                bool dropList_OK = false;
                                while (!dropList_OK && (_downloadCurDroppedFrames > 0) && (maxDelay < 300))
                                {
                                    Thread.Sleep(TURBO_DELAY_INC);
                                    maxDelay += TURBO_DELAY_INC;
                                    lock (_downloadBufferBlock)
                                    {
                                        if (_downloadBufferBlock.SyncDroppedFrameInfo(ref _downloadCurDroppedFrames, ref _downloadMaxDroppedFrames))
                                            LogString(String.Format("FastecShim.callback ({0}) - WARNING: _downloadCurDroppedFrames sync correction", ev));
                                        if (_downloadCurDroppedFrames > 0)
                                        {
                                            if (_downloadBufferBlock.DroppedFramesList[0] == frame_id)
                                            {
                                                dropList_OK = true;
                                                continue;
                                            }
                                            else
                                            {
                                                LogString(String.Format("FastecShim.callback ({0}) - wait for frame writer thread to catch up before next drop recovery", ev));
                                                LogFlush();
                                            }
                                        }
                                    }
                                }
                                // The recovery pause is requested whenever dropped frames still
                                // remain after the wait, even if the 300 ms limit ran out before
                                // the list head matched.
                                if (_downloadCurDroppedFrames > 0)
                                {
                                    // Rather than pause after sequence, recover dropped frame
                                    LogString(String.Format("FastecShim.callback ({0}) - PAUSING DOWNLOAD TO RECOVER DROPPED FRAMES", ev));
                                    LogFlush();

                                    DownloadPause(DownloadPauseType.FrmDropRecover);
                                }
                            }
                            else
                            {
                                // This branch also handles the case where the last dropped frame
                                // was just recovered, so that chunk ends with a normal chunk
                                // pause.
                                _downloadChunkPauseInitFrame = (int)frame_id;   // Debug assist for chunk issues

                                LogString(String.Format("FastecShim.callback ({0}) - PAUSING DOWNLOAD FOR NEXT CHUNK", ev));
                                LogFlush();

                                // "enqueue" now refers to buffer:  this a servo-blanking dummy buffer or a real end
                                DownloadPause(DownloadPauseType.Chunk);
                            }
                        }
                        LogFlush();

                        // ... if all downloadbuffers have been received, we are in the idle state,
                        //     and user is not quitting, we are waiting to pause, restart now....
                        int bpst2 = 0;
                        // BuffersPosted is copied under the lock. The restart check below then
                        // works on this snapshot rather than on the live counter.
                        lock (_downloadBufferBlock)
                        {
                            bpst2 = _downloadBufferBlock.BuffersPosted;
                        }

                        // A restart happens only when the state is Pausing and no buffers remain
                        // posted, so it is the callback returning the last outstanding buffer that
                        // triggers it.
                        if (DownloadState == ShimDownloadState.Pausing && bpst2 == 0)
                        {
                            // Before a drop-recovery restart, the thread sleeps until
                            // _downloadBufferQueue is empty. This wait has no time limit, unlike
                            // the 300 ms limit on the dropped-list wait above.
                            if (_lastDownloadPauseType == DownloadPauseType.FrmDropRecover && _downloadBufferQueue.Count > 0)
                            {
                                int maxDelay = 0;
                                LogString(String.Format("FastecShim.callback ({0}) - wait for process thread to catch up before drop recovery", ev));
                                while (_downloadBufferQueue.Count > 0)
                                {
                                    Thread.Sleep(TURBO_DELAY_INC);
                                    maxDelay += TURBO_DELAY_INC;
                                }
                                LogString(String.Format("FastecShim.callback ({0}) - waited {1} sec", ev, maxDelay / 100f));
                            }
                            
                            LogString(String.Format("FastecShim.callback ({0}) - RESTARTING DOWNLOAD", ev));
                            LogFlush();
                            // The break leaves the switch as soon as the restart has been issued.
                            DownloadRestart();
                            break;				// done here!
                        }
                    }
                    break;

                case FI_EVENT.FI_RECEIVE_LIVEVIEW_STREAM:
                    //-------------------------------------------------------------------------------------
                    // FI_EVENT.FI_RECEIVE_LIVEVIEW_STREAM
                    // Initial live view receive buffer (part of interactive streaming example code)
                    //-------------------------------------------------------------------------------------
                    if (cb_data != IntPtr.Zero)
                    {
                        // The raw pointer is handed to ProcessLiveBuffer without the camera handle
                        // check used by the download and playback cases.
                        ProcessLiveBuffer(cb_data);
                        break;
                    }
                    break;

                case FI_EVENT.FI_RECEIVE_PLAYBACK_STREAM:
                    //-------------------------------------------------------------------------------------
                    // FI_EVENT.FI_RECEIVE_PLAYBACK_STREAM - the main playback callback
                    //-------------------------------------------------------------------------------------
                    if (cb_data != IntPtr.Zero && cam_h == _camera_handle && _camera_info != null)
                    {
                        // rs.buffer identifies which posted playback buffer came back. If no
                        // managed buffer matches it, the event is logged and nothing is posted
                        // again, and PlaybackBuffersPosted is not decremented.
                        FI_READ_STREAM rs = GetStruct<FI_READ_STREAM>(cb_data);
                        FastecRxBuffer rx = get_playback_buffer(rs.buffer);
                        if (rx == null)
                        {
                            LogString(String.Format("FastecShim.callback ({0}) get_playback_buffer returned null!", ev));
                            LogFlush();
                            break;
                        }

                        // The pin is released and the received header is kept on the buffer before
                        // the frame is checked.
                        rx.UnpinHeader();
                        
                        rx.header = rs;
                        Image image = null;
                        bool unqueue = false;
                        _playbackStreamTotal++;
                        // Frames that arrive outside review mode are not shown but are marked
                        // unqueue, which keeps them from counting as end of stream. The log is
                        // suppressed while _releasingPlaybackBuffers is set.
                        if (_camera_info.Command.code != (UInt32)FI_STATES.FI_STATE_REVIEW)
                        {
                            if (!_releasingPlaybackBuffers)
                            {
                                LogString(String.Format("FastecShim.callback ({0}) - Camera not in review mode. Ignoring frame", ev));
                                LogFlush();
                            }
                            unqueue = true;
                        }
                        else if ((rs.flags & (UInt32)FI_READ_STATUS.FI_READ_ERROR) == (UInt32)FI_READ_STATUS.FI_READ_ERROR)
                        {
                            // A read error marks the frame unqueue only when PlaybackReady is also
                            // true; otherwise the frame is neither decoded nor marked. The log is
                            // suppressed while _releasingLiveBuffers is set.
                            if (_camera_info.Command.code == (UInt32)FI_STATES.FI_STATE_REVIEW && _camera_info.PlaybackReady)  // Should be unnecessary test, but makes sure we want and expect this buffer!!
                            {
                                if (!_releasingLiveBuffers)
                                {
                                    LogString(String.Format("FastecShim.callback ({0}) - FI_READ_ERROR set (P).  Dropping frame", ev));
                                    LogFlush();
                                    _playbackStreamRdErr++;
                                }
                                unqueue = true;
                            }
                        }
                        else if (rx.ImageData != null)
                        {

                            // This uses the same completeness rule as downloads: the image is
                            // decoded only when both header bits are set. Any decoding exception
                            // is logged and leaves image null, so no frame is raised.
                            if ((rs.flags & (uint)(FI_READ_STATUS.FI_HEADER_CORRUPT | FI_READ_STATUS.FI_LAST_ERROR)) == (uint)(FI_READ_STATUS.FI_HEADER_CORRUPT | FI_READ_STATUS.FI_LAST_ERROR))
                            {
                                try
                                {
                                    // Image.FromStream needs its stream to stay open for the life
                                    // of the image, so the stream stays referenced through the
                                    // decoded image.
                                    MemoryStream imgstrm = new MemoryStream(rx.ImageData);
                                    image = Image.FromStream(imgstrm);
                                }
                                catch (Exception ex)
                                {
                                    LogString(String.Format("FastecShim.callback ({0}) - Exception", ev) + Environment.NewLine + ex.ToString());
                                    image = null;
                                }
                            }
                            else
                            {
                                LogString(String.Format("FastecShim.callback ({0}) - frame {1}", ev, rs.frame_id));
                                LogFlush();
                            }
                            if (image != null)
                            {
                                
                                // PlaybackFrame gets the decoded image with a frame number of 0
                                // and the slave flag false.
                                PlaybackFrame?.Invoke(
                                    this,
                                    0,                     // UInt32 frame: not used in Acquisition App
                                    image,
                                    false);                // isSlave?
                            }
                        }

                        // End of stream counts only for a buffer that was not marked unqueue and
                        // that carries the chunk-end flag. The header fields are cleared after
                        // this test.
                        bool isEOS = (!unqueue && ((rs.flags & (UInt32)FI_READ_STATUS.FI_HEADER_CHUNK_END) != 0));
                        rs.flags = 0;
                        rs.frame_id = 0;
                        rs.frame_length = 0;
                        
                        // The returned buffer is no longer outstanding. The count goes up again
                        // only when FI_play accepts the buffer. At end of stream, or while the
                        // camera is going offline, the buffer returns to rx_playback_free without
                        // being posted again.
                        _camera_info.PlaybackBuffersPosted--;
                        if (isEOS || _camera_info.GoingOffline)
                        {
                            rx_playback_free.Enqueue(rx);       // Return the buffer to the free pool, don't re-post...
                        }
                        else if (_camera_handle != IntPtr.Zero && _camera_info != null)
                        {
                            // When FI_play rejects the buffer, the header is unpinned again and
                            // the buffer returns to the free pool, leaving PlaybackBuffersPosted
                            // one lower than before.
                            if (FI_OK != FI_play(_client_handle, _camera_handle, rx.PinHeader()))
                            {
                                rx.UnpinHeader();
                                rx_playback_free.Enqueue(rx);     // Return the buffer to the free pool
                                LogString(String.Format("FastecShim.callback ({0}) - FI_play error (!= FI_OK)", ev));
                            }
                            else
                                _camera_info.PlaybackBuffersPosted++;
                        }
                        else
                            rx_playback_free.Enqueue(rx);     // Return the buffer to the free pool

                        break;
                    }
                    break;

                case FI_EVENT.FI_PROGRESS_UPDATE:
                    //-------------------------------------------------------------------------------------
                    // FI_EVENT.FI_PROGRESS_UPDATE
                    //-------------------------------------------------------------------------------------
                    if (cb_data != IntPtr.Zero && cam_h == _camera_handle && _camera_info != null)
                    {
                        // Only progress of type 0 is handled; other types are ignored silently. An
                        // FI_PARAM_ERROR flag is logged and the update is dropped.
                        FI_PROGRESS progress = GetStruct<FI_PROGRESS>(cb_data);
                        if (progress.type == 0)
                        {
                            if ((progress.flags & (UInt32)FI_RESULT.FI_PARAM_ERROR) != 0)
                            {
                                LogString(string.Format("FastecShim.callback ({0}) - flags shows FI_PARAM_ERROR - Ignored", ev));
                                LogFlush();
                                break;
                            }
                            // A valid update is stored, and RecordingProgressUpdate is raised with
                            // the total frame count, the trigger position and the current frame.
                            _camera_info.Progress = progress;
                            _camera_info.ProgressValid = true;

                            RecordingProgressUpdate?.Invoke(
                                this, 
                                progress.num_frames, 
                                progress.trigger, 
                                progress.current_frame);
                        }
                    }
                    break;
            }
        }
    }
}
