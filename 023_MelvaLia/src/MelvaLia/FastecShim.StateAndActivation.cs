/*
 * Wraps the Fastec SDK for one active camera. It drives camera state through synchronous command
 * requests, activates and deactivates a camera handle, tears the SDK down, and turns capture
 * property setters into queued operations that are applied later. Each call works on the cached
 * _camera_info, whose validity flags are cleared before every write so the next read fetches fresh
 * values from the camera. A capture change is bracketed by NotifyReconfiguring, which sets
 * CommandBusy and pauses live video, and is later cleared by CompleteReconfiguring or
 * ForceReconfiguringClear. ActivateCamera must run before the members that read _camera_handle or
 * _camera_info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Drawing;

using QUAVIREX.Common.UI;

using LorraRex;

using FastecImaging;
using static FastecImaging.Fastec;


namespace MelvaLia
{
    public sealed partial class FastecShim : ICameraProperties
    {
        #region State codes

        // Camera states as StateControl takes them and State reports them (Fastec command codes);
        // NONE and UNDEFINED are never reported by a camera.
        public const uint FI_STATE_NONE = 0;
        /// <summary>
        /// Plain aliases of the SDK codes, so a value read from State compares directly with a
        /// value passed to StateControl.
        /// </summary>
        public const uint FI_STATE_IDLE = Fastec.FI_STATE_IDLE;
        public const uint FI_STATE_ARM = Fastec.FI_STATE_ARM;
        /// <summary>
        /// RECORD and TRIGGER are the same SDK code, so a record request also passes the
        /// FI_STATE_TRIGGER checks inside StateControl.
        /// </summary>
        public const uint FI_STATE_RECORD = Fastec.FI_STATE_TRIGGER;
        public const uint FI_STATE_PLAYBACK = Fastec.FI_STATE_REVIEW;
        public const uint FI_STATE_POWERDOWN = Fastec.FI_STATE_POWERDOWN;
        public const uint FI_STATE_UPDATE = Fastec.FI_STATE_UPDATE;
        /// <summary>
        /// All 32 bits set, a value kept apart from every SDK code listed here.
        /// </summary>
        public const uint FI_STATE_UNDEFINED = 0xFFFFFFFF;

        public const uint FI_FPN_MODE_SENSOR = Fastec.FI_FPN_MODE_SENSOR;

        #endregion

        #region Private member variables

        /// <summary>
        /// Tears down in a fixed order: the watchdog, the active camera, the worker threads, each
        /// known camera subscription, and finally the client registration and the SDK itself. Any
        /// exception from these steps is logged and swallowed, so the method returns normally.
        /// </summary>
        void ShutDown()
        {
            LogString("FastecShim.Shutdown - begin");
            LogFlush();

            try
            {
                // disabling watchdog timer first to allow EOS events to be processed without spurious reporting
                _watchdogTimer.Enabled = false;

                _watchdogTimer.Elapsed -= watchdogTimer_Elapsed;
                _watchdogTimer.Dispose();

                // The camera is deactivated while the SDK is still registered, because unlocking
                // it needs a valid _client_handle.
                DeactivateCamera();
                SetCameraOffline();

                LogString("FastecShim.ShutDown - canceling background workers");
                LogFlush();

                // Workers are asked to cancel; this method then waits for them to exit before the SDK is released.
                if ( _processQueuedOperationsThread != null && _processQueuedOperationsThreadCtl.Active )
                    _processQueuedOperationsThreadCtl.CancelRequested = true;

                if ( _processDownloadBuffersThread != null && _processDownloadBuffersThreadCtl.Active )
                    _processDownloadBuffersThreadCtl.CancelRequested = true;

                if ( _processDownloadFramesThread != null && _processDownloadFramesThreadCtl.Active )
                    _processDownloadFramesThreadCtl.CancelRequested = true;

                // Polls every 5 ms with no time limit until each started worker reports it is no
                // longer Active. A worker that ignores CancelRequested would keep shutdown waiting
                // here.
                while ( (_processQueuedOperationsThread != null && _processQueuedOperationsThreadCtl.Active) ||
                        (_processDownloadBuffersThread != null && _processDownloadBuffersThreadCtl.Active) ||
                        (_processDownloadFramesThread != null && _processDownloadFramesThreadCtl.Active) )
                    Thread.Sleep(5);

                // For every handle still in the camera table, events are unsubscribed and the
                // handle is released before the client itself is unregistered below.
                if ( _availableCameras.Count > 0 )
                {
                    LogString("FastecShim.ShutDown - unsubscribe from any remaining cameras");
                    LogFlush();

                    foreach ( KeyValuePair<IntPtr, FastecCameraInfo> kvp in _availableCameras )
                    {
                        LogString("FastecShim.CameraDatabaseDel - FI_unsubscribe (0x" + _client_handle.ToInt64().ToString("X") + ")");
                        LogFlush();

                        FI_unsubscribe(_client_handle, kvp.Key);

                        FI_release_handle(_client_handle, kvp.Key);
                    }
                }

                LogString("FastecShim.ShutDown - calling Fastec.FI_unregister (0x" + _client_handle.ToInt64().ToString("X") + ")");
                LogFlush();

                // FI_unregister and then FI_shutdown run only after all camera handles are
                // released. FI_shutdown is the last SDK call made.
                FI_unregister(_client_handle);

                LogString("FastecShim.ShutDown - calling Fastec.FI_shutdown()");
                LogFlush();

                FI_shutdown();
            }
            catch ( Exception ex )
            {
                LogString("FastecShim.Shutdown - Exception: " + Environment.NewLine + ex);
                LogFlush();
            }

            LogString("FastecShim.Shutdown - end");
            LogFlush();
        }

        #endregion

        #region Public member variables

        // Camera states

        public uint State
        {
            // Returns the cached command code without asking the camera. CurrentCameraState is the
            // variant that refreshes first.
            get { return _camera_info.Command.code; }
        }

        public string StateString
        {
            get { return CommandString(_camera_info.Command); }
        }

        /// <summary>
        /// Sends an idle request only when the cached code is not already idle. StateControl
        /// refreshes the cache and rechecks on its own.
        /// </summary>
        public void ForceCameraIdle()
        {
            if ( _camera_info.Command.code != FI_STATE_IDLE )
            {
                LogString("FastecShim.ForceCameraIdle - Forcing camera to FI_STATE_IDLE");

                StateControl(FI_STATE_IDLE);
            }
        }
            
        /// <summary>
        /// Set by StateControl each time a trigger request completes. It stays at its default until
        /// the first trigger.
        /// </summary>
        public DateTime RecordingStartTime
        {
            get { return _lastTriggerTime; }
        }

        #pragma warning disable 0108

        /// <summary>
        /// Static, so the flag is shared by every instance. StateControl sets it to false when a
        /// power-down is requested.
        /// </summary>
        static public bool IsPowerDown
        {
            get { return _isPowerDownState; }
        }

        #pragma warning restore 0108

        /// <summary>
        /// Sends one state-change command to the camera and, unless isModalTrigger is set, waits up
        /// to about 2000 ms for the camera to report the new state. It then raises StateChanged on
        /// a background thread.
        /// </summary>
        public void StateControl(uint new_state, bool isModalTrigger=false)
        {
            string newStateStr = CommandCodeString(new_state);

            // Command and capture settings are refreshed first so the equality check and the log
            // use the camera's live state.
            GetCommandSettings();

            GetCaptureSettings();

            string curStateStr = CommandString(_camera_info.Command);

            // A request for the state the camera is already in returns here. No command is sent
            // and no StateChanged event is raised.
            if ( _camera_info.Command.code == new_state )
            {
                LogString("FastecShim.StateControl - requested state == current state (" + curStateStr + ").  Request ignored.");
                LogFlush();
                return;
            }

            _lastRequestedState = new_state;

            // Power-down turns the watchdog off before the command is sent, so the camera going
            // silent is not reported as a fault.
            if ( new_state == FI_STATE_POWER_DOWN || new_state == FI_STATE_POWER_DOWN_HS )
            {
                _isPowerDown = true;
                _isPowerDownState = false;
                _watchdogTimer.Enabled = false;
            }

            // A record request clears the actual-frame counters under _actValuesLock. This stops
            // readers from using counts from the previous recording, and StateControl re-derives
            // them further down via UpdateActualValues.
            if ( new_state == FI_STATE_RECORD )
            {
                _ignoreTriggerEvent = false;

                lock ( _actValuesLock )
                {
                    _actValuesValid = false;
                    _actFramesAvailable = 0;
                    _actFramesAvailableUser = 0;
                    _actPreTriggerFrames = 0;
                    _actPreTriggerFramesUser = 0;
                    _actPreTriggerFramesNonUser = 0;
                    _actPostTriggerFrames = 0;
                    _actPostTriggerFramesUser = 0;
                }
            }

            // Marks the cached command stale so that DoNotifyStateChanged refetches it if no later
            // GetCommandSettings call has refreshed it.
            _camera_info.CommandValid = false;

            FI_COMMAND cmd = new FI_COMMAND();

            if ( FI_command_init(ref cmd, FI_COMMAND_Size()) != FI_STATUS.FI_OK )
                LogAndThrow(new Exception("FastecShim.StateControl - FI_command_init() failed"));

            // Only the command code is flagged as requested. The remaining fields keep whatever
            // FI_command_init set.
            cmd.code = new_state;
            cmd.code_flags = FI_PARAM_REQUESTED;
            cmd.flags = FI_PARAM_REQUESTED;

            LogString("FastecShim.StateControl - requesting new_state = " + newStateStr + " (current state = " + curStateStr + ")");
            LogFlush();

            // A second, separately initialised struct receives the camera's per-field status,
            // which is checked for FI_PARAM_ERROR below.
            FI_COMMAND cmdChk = new FI_COMMAND();

            if ( FI_command_init(ref cmdChk, FI_COMMAND_Size()) != FI_STATUS.FI_OK )
                LogAndThrow(new Exception("FastecShim.StateControl - FI_command_init() failed"));

            if ( FI_command_syn(_client_handle, _camera_handle, ref cmd, ref cmdChk) != FI_STATUS.FI_OK )
                LogAndThrow(new Exception("FastecShim.StateControl - FI_command_syn failed (! = FI_OK)"));

            // A parameter error reported in cmdChk is logged, but only for requests other than
            // power-down. In every case execution continues to the wait loop.
            if ( ((cmdChk.flags & FI_PARAM_ERROR) != 0) || ((cmdChk.code_flags & FI_PARAM_ERROR) != 0) )
                switch ( new_state )
                {
                    case FI_STATE_POWER_DOWN:
                    case FI_STATE_POWER_DOWN_HS:
                        break;

                    default:
                        LogString("FastecShim.StateControl - FI_command_syn failed (FI_PARAM_ERROR) (ignored)");
                        LogFlush();
                        break;
                }

            LogString("FastecShim.StateControl - back from FI_command_syn (no errors)");
            LogFlush();


            // Power-down requests return right after the command. There is no wait, no timestamp
            // and no StateChanged event.
            if ( new_state == FI_STATE_POWER_DOWN || new_state == FI_STATE_POWER_DOWN_HS )
                return;

            int msWaited = 0;

            // With isModalTrigger set, the method does not poll. The state-change event is raised
            // from the requested code immediately.
            if ( !isModalTrigger )
            {
                GetCommandSettings();
                LogString("FastecShim.StateControl - after first GetCommandSettings for state change wait loop");
                LogFlush();
                // Polls every 5 ms. The loop makes at most 400 polls before giving up with the
                // warning logged below.
                while ( _camera_info.Command.code != new_state && msWaited < 2000 )
                {
                    // If the camera answers a trigger request with code 8, the loop stops early
                    // and sets _ignoreTriggerEvent. This makes DoNotifyStateChanged drop the
                    // FI_STATE_TRIGGER notification that follows.
                    if ( new_state == FI_STATE_TRIGGER && _camera_info.Command.code == 8u )
                    {
                        LogString("FastecShim.StateControl - " + newStateStr + " yielded " + CommandString(_camera_info.Command) + ": Ignoring next trigger state change event");
                        LogFlush();
                        _ignoreTriggerEvent = true;
                        break;
                    }

                    Thread.Sleep(5);
                    msWaited += 5;
                    GetCommandSettings();
                }

                if ( _camera_info.Command.code == new_state )
                {
                    LogString($"FastecShim.StateControl - State = {newStateStr}  ({msWaited} ms)");
                }
                else
                {
                    LogString($"FastecShim.StateControl - Warning:  requested state {newStateStr}  got {CommandString(_camera_info.Command)} after {msWaited} ms");
                }

                LogFlush();
            }


            // Because RECORD and TRIGGER share a code, every record request that reaches this
            // point restamps RecordingStartTime.
            if ( new_state == FI_STATE_TRIGGER )
                    _lastTriggerTime = DateTime.Now;

            // Tests the requested code, not the code the camera reported. Actual values are
            // recomputed only when the request was code 8 and the counters are not already valid.
            if ( cmd.code == 8u )
            {
                if ( !ActualValuesValid )
                {
                    LogString("FastecShim.StateControl - Calling UpdateActualValues");
                    LogFlush();
                    UpdateActualValues();
                }
            }

            // Passes the requested code, even if the wait loop timed out on a different state.
            NotifyStateChanged(cmd.code, "StateControl");
        }

        /// <summary>
        /// Refreshes the command settings under _stateLock, so the value cannot interleave with a
        /// notification being dispatched.
        /// </summary>
        public uint CurrentCameraState
        {
            get
            {
                lock ( _stateLock )
                {
                    GetCommandSettings();
                    return _camera_info.Command.code;
                }
            }
        }

        /// <summary>
        /// Starts a new thread for each notification, so StateChanged handlers run off the caller's
        /// thread. The order of two quick notifications is whatever order their threads take
        /// _stateLock.
        /// </summary>
        void NotifyStateChanged(uint code, string caller)
        {
            Thread stateChangedThread = new Thread(delegate () { DoNotifyStateChanged(code, caller); });
            stateChangedThread.Start();
        }

        void DoNotifyStateChanged(uint code, string caller)
        {
            lock ( _stateLock )
            {
                // Refetches the command only if StateControl or another writer marked it stale.
                // Otherwise the cached value is logged as is.
                if ( !_camera_info.CommandValid )
                    GetCommandSettings();

                LogString("FastecShim.DoNotifyStateChanged - " + caller + ": notify state = " + CommandCodeString(code) + "  camera state = " + CommandString(_camera_info.Command));
                LogFlush();

                // Suppresses a single category of event, FI_STATE_TRIGGER. This method does not
                // reset _ignoreTriggerEvent; it is cleared when StateControl gets the next record
                // request.
                if ( code == FI_STATE_TRIGGER && _ignoreTriggerEvent )
                {
                    LogString("FastecShim.DoNotifyStateChanged - _ignoreTriggerEvent = true: Ignoring FI_STATE_TRIGGER state change");
                    LogFlush();
                    return;
                }

                // Handlers run while _stateLock is held. A handler that reads CurrentCameraState
                // from another thread and waits for it would block.
                StateChanged?.Invoke(this, code);
            }
        }

        #endregion

        #region Activate and DeactivateCamera

        #region Activate camera

        /// <summary>
        /// Returns the activated handle, or IntPtr.Zero when the handle is zero, the event
        /// subscription fails, or FI_lockCamera fails. A handle missing from _availableCameras goes
        /// to LogAndThrow instead.
        /// </summary>
        public IntPtr ActivateCamera(IntPtr cam_h, bool initLive=true, bool initPlayback=true)
        {
            if ( cam_h == IntPtr.Zero )
            {
                LogString("FastecShim.ActivateCamera - called with cam_h == IntPtr.Zero");
                LogFlush();
                return IntPtr.Zero;
            }

            if ( _camera_handle != IntPtr.Zero )
            {
                LogString("FastecShim.ActivateCamera - WARNING:  Activate camera called with _camera_handle = 0x" + _camera_handle.ToInt64().ToString("X"));
                LogFlush();
            }

            LogString("FastecShim.ActivateCamera 0x" + cam_h.ToInt64().ToString("X"));
            LogFlush();

            // The subscription is made before the table lookup and the camera lock.
            if ( !SubscribeToCameraEvents(cam_h) )
                return IntPtr.Zero;

            // Negotiation flags are reset under their lock, so a new activation starts with
            // neither completed nor failed.
            lock ( _negotiationLock )
            {
                _negotiationFailed = false;
                _negotiationCompleted = false;
            }

            // The handle is stored before the lock attempt. A failed FI_lockCamera puts it back to
            // IntPtr.Zero.
            _camera_handle = cam_h;

            _camera_info = null;

            // _camera_info becomes the database entry itself, so every cached setting read below
            // is stored on that camera's record.
            if ( !_availableCameras.TryGetValue(cam_h, out _camera_info) )
                LogAndThrow(new Exception("FastecShim.ActivateCamera - specified camera not in database"));

            if ( FI_lockCamera(_client_handle, _camera_handle) != FI_STATUS.FI_OK )
            {
                LogString("FastecShim.ActivateCamera - Could not apply FI_lockCamera for camera 0x" + _camera_handle.ToInt64().ToString("X"));
                LogFlush();
                _camera_handle = IntPtr.Zero;
                return _camera_handle;
            }

            // Every settings group is read into the cache before the watchdog starts and before
            // listeners are told that the setup changed.
            GetCommandSettings();
            LogString($"FastecShim.ActivateCamera - FCL version = {_camera_info.Command.ver_maj}.{_camera_info.Command.ver_min}");
            LogFlush();

            GetCaptureSettings();

            GetDownloadSettings();

            GetPlaybackSettings();

            GetIOSettings();

            GetLensStatus();

            GetTemperature();

            GetBatteryInfo();

            _watchdogTimer.Enabled = true;

            _camera_info.ProgressValid = false;

            // One notification covers capture, playback and download together, sent with
            // changesComplete = true.
            NotifySetupChanged(FastecSettingType.Capture | FastecSettingType.Playback | FastecSettingType.Download);


            // Activation always leaves the camera idle. This uses the full StateControl path,
            // which includes its wait loop and a StateChanged event.
            if ( _camera_info.Command.code != FI_STATE_IDLE )
            {
                LogString("ActivateCamera - Forcing camera to FI_STATE_IDLE");

                StateControl(FI_STATE_IDLE);
            }

            // The streams start only after the camera reaches idle. InitializeStreams repeats this
            // step on its own.
            if ( initLive )
                LiveStart();

            if ( initPlayback )
                PlaybackStart();

            LogString("FastecShim.ActivateCamera - end");
            LogFlush();

            return _camera_handle;
        }

        #endregion

        #region DectivateCamera

        /// <summary>
        /// With isPowerDown set, _camera_handle is kept after the unlock. Code that tests for
        /// IntPtr.Zero will then still see this camera as active.
        /// </summary>
        public void DeactivateCamera(bool isPowerDown = false)
        {
            _watchdogTimer.Enabled = false;

            // The watchdog and negotiation flags are reset even when no camera is active, before
            // the early return below.
            lock ( _negotiationLock )
            {
                _negotiationFailed = false;
                _negotiationCompleted = false;
            }

            if ( _camera_handle == IntPtr.Zero )
            {
                LogString("FastecShim.DectivateCamera 0x" + _camera_handle.ToString("X") + " - called with _camera_handle == IntPtr.Zero (ignored)");
                LogFlush();
                return;
            }

            LogString("FastecShim.DectivateCamera 0x" + _camera_handle.ToString("X"));
            LogFlush();

            // Live and playback are stopped before the camera is unlocked.
            LiveStop();

            PlaybackStop();

            // An unlock failure is only logged. Deactivation continues and the handle is cleared
            // as usual.
            FI_STATUS unlockResult = FI_unlockCamera(_client_handle, _camera_handle);
            if ( unlockResult != FI_STATUS.FI_OK )
            {
                LogString("FastecShim.DeactivateCamera - FI_unlockCamera FAIL (0x" + _camera_handle.ToInt64().ToString("X") + ") FI_STATUS:" + unlockResult.ToString());
            }
            else
            {
                LogString("FastecShim.DeactivateCamera - FI_unlockCamera SUCCESS (0x" + _camera_handle.ToInt64().ToString("X") + ") FI_STATUS:" + unlockResult.ToString());
            }

            if ( !isPowerDown )
                _camera_handle = IntPtr.Zero;

            LogString("FastecShim.DectivateCamera - end");
            LogFlush();
        }

        #endregion

        /// <summary>
        /// Starts live and then playback, in the same order and under the same flags as the end of
        /// ActivateCamera.
        /// </summary>
        public void InitializeStreams(bool initLive, bool initPlayback)
        {
            LogString($"FastecShim.InitializeStreams - initLive = {initLive}  initPlayback = {initPlayback}");
            LogFlush();

            if ( initLive )
                LiveStart();

            if ( initPlayback )
                PlaybackStart();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Returns null when no camera is active, while ActiveCameraModel returns string.Empty in
        /// the same case.
        /// </summary>
        public string ActiveCameraSerialNumber
        {
            get { return (_camera_handle == IntPtr.Zero) ? null : CharsToString(_camera_info.CameraInformation.serial_number); }
        }

        public string ActiveCameraModel
        {
            get { return (_camera_handle == IntPtr.Zero) ? string.Empty : CharsToString(_camera_info.CameraInformation.model_name); }
        }

        /// <summary>
        /// Returns null with no active camera. Otherwise it returns the stored _firmwareVersion,
        /// refreshed from the camera only when refresh is true.
        /// </summary>
        public string GetActiveCameraFirmwareVersion(bool refresh)
        {
            if ( _camera_handle != IntPtr.Zero )
            {
                if ( refresh )
                    GetCameraInformation();

                return _firmwareVersion;
            }

            return null;
        }

        public string CameraInterfaceName
        {
            get { return CharsToString(_camera_info.CameraInformation.adapter_name); }
        }

        /// <summary>
        /// Converts image coordinates to sensor coordinates by shifting by the ROI offset. For
        /// example, image rect (10,20,100,50) with ROI offset (64,32) gives (74,52,100,50), and the
        /// size is unchanged.
        /// </summary>
        public Rectangle ImageToSensorRectangle(Rectangle imageRect)
        {
            if ( !_camera_info.CaptureSettingsValid )
                GetCaptureSettings();

            Rectangle ret = imageRect;
            ret.Offset((int)_camera_info.CaptureSettings.sensor.roi_x_offset, (int)_camera_info.CaptureSettings.sensor.roi_y_offset);
            return ret;
        }


        #endregion

        #region FI_Setup_Stuff

        #region Capture settings

        /// <summary>
        /// Returns an empty request with only size and flags set by the SDK. Callers flag just the
        /// fields they want changed.
        /// </summary>
        public FI_CAPTURE_SETTINGS InitializeCaptureSettings()
        {
            FI_CAPTURE_SETTINGS cs = new FI_CAPTURE_SETTINGS();

            /* FI_capture_settings_init only sets the size and flags in FI_CAPTURE_SETTINGS -- 
             * I am not sure that it is really necessary.  FI_setup_xxx might default uninitialized
             * values.  However, it is good form so I will call it anyway
             */
            if ( FI_capture_settings_init(ref cs, FI_CAPTURE_SETTINGS_Size()) != FI_STATUS.FI_OK )
                LogAndThrow(new Exception("FastecShim.InitializeCaptureSettings - FI_capture_settings_init failed"));

            return cs;
        }

        /// <summary>
        /// Sends a capture request and reads the camera's per-field verdict into
        /// _capture_settings_chk. Failures go to LogAndThrow or the CameraParameterError event, and
        /// the only value returned is true.
        /// </summary>
        bool ImplementCaptureSettings(FI_CAPTURE_SETTINGS settings, bool ignoreParamError = false)
        {
            // Invalidated before the call, so the next capture read fetches what the camera
            // actually applied.
            _camera_info.CaptureSettingsValid = false;

            _capture_settings_chk = InitializeCaptureSettings();

            if ( FI_setup_capture_syn(_client_handle, _camera_handle, ref settings, ref _capture_settings_chk) != FI_STATUS.FI_OK )
                LogAndThrow(new Exception("FastecShim.ImplementCaptureSettings - FI_setup_capture_syn failed (! = FI_OK)"));

            // A parameter error raises CameraParameterError unless ignoreParamError is set. The
            // accumulated batch uses that option.
            if ( (_capture_settings_chk.flags & FI_PARAM_ERROR) != 0 )
                if ( !ignoreParamError )
                    CameraParameterError?.Invoke(this);

            return true;
        }

        #endregion

        #region AccumulateCaptureSettings

        /// <summary>
        /// The getter reports the value applied so far. The setter only queues the change, so
        /// reading right after a set can return the old value until the queue processes it.
        /// </summary>
        public bool AccumulateCaptureSettingChanges
        {
            get { return _accumulateCaptureSettingChanges; }
            set
            {
                // AccumulateCaptureSettings accesses the camera and takes about 40 ms to complete.  That is too long for the GUI thread to wait
                // (and the result is queued later in the workflow) so we queue this

                LogString($"FastecShim - enqueue AccumulateCaptureSettings value = {value} (_operationQueue.Count = {_operationQueue.Count})");
                LogFlush();

                // _autoSettings is captured now, at enqueue time, and later decides whether
                // SetAccumulateCaptureSettingChanges preserves the recording length.
                _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.AccumulateCaptureSettings, value, _autoSettings));
            }
        }

        /// <summary>
        /// Runs from the operation queue. Turning accumulation on starts an empty batch; turning it
        /// off sends the batch, but only if any field was requested.
        /// </summary>
        void SetAccumulateCaptureSettingChanges(FastecQueuedCaptureSetting qcs)
        {
            // The queued item must carry this parameter kind and two bools. Any other shape goes
            // to LogAndThrow.
            if ( qcs.Parameter != FastecQueuedCaptureParameter.AccumulateCaptureSettings ||
                 !(qcs.Value is bool) ||
                 !(qcs.Value2 is bool) )
            {
                LogAndThrow(new Exception("FastecShim.SetAccumulateSetupChanges - invalid FastecQueuedCaptureParameter"));
                return;
            }

            bool value = (bool)qcs.Value;
            bool autocfg = (bool)qcs.Value2;

            if ( _accumulateCaptureSettingChanges != value )                                                            // don't do anything if the value is unchanged
            {
                _accumulateCaptureSettingChanges = value;

                if ( _accumulateCaptureSettingChanges == true )
                {
                    // Every new accumulation starts from a fresh, initialised struct, so changes
                    // from an earlier batch are never resent.
                    _acc_capture_settings = new FI_CAPTURE_SETTINGS();

                    if ( FI_capture_settings_init(ref _acc_capture_settings, FI_CAPTURE_SETTINGS_Size()) != FI_STATUS.FI_OK )
                    {
                        LogAndThrow(new Exception("FastecShim.SetAccumulateSetupChanges (true) - FI_capture_settings_init failed"));
                        return;
                    }
                }
                else
                {
                    LogString("FastecShim.SetAccumulateCaptureSettingChanges (false) - _acc_capture_settings.flags = " + FI_str_flags(_acc_capture_settings.flags));
                    LogFlush();

                    // The top-level flags are set only by setters that wrote into the batch, such
                    // as SetFramerate. A batch with no flagged changes is dropped silently.
                    if ( (_acc_capture_settings.flags & FI_PARAM_REQUESTED) != 0 )  // if there were any setup changes 
                    {
                        {
                            // For a manual batch, the recording length is preserved. For an
                            // automatic one, any pending length recovery is cancelled instead.
                            if ( !autocfg )
                            {
                                LogString("FastecShim.SetAccumulateCaptureSettingChanges (false) - calling PreserveRecordingLength");
                                LogFlush();
                                PreserveRecordingLength(true);
                            }
                            else
                            {
                                if(_recoverRecordingLength )
                                {
                                    LogString("FastecShim.SetAccumulateCaptureSettingChanges (false) - _recoverRecordingLength -> false");
                                    LogFlush();
                                    _recoverRecordingLength = false;
                                    _recoverRecordingLengthAccumulated = false;
                                }
                            }

                            LogString("FastecShim.SetAccumulateCaptureSettingChanges (false) - calling NotifyReconfiguring");
                            LogFlush();
                            // The camera is marked busy and live is paused before the batch is
                            // sent.
                            NotifyReconfiguring();

                            // Parameter errors in the batch are ignored, so the
                            // CameraParameterError event is never raised for an accumulated set.
                            ImplementCaptureSettings(_acc_capture_settings, ignoreParamError: true);
                        }
                    }
                }
            }
        }

        #endregion

        #region IO Settings

        /// <summary>
        /// The same struct is passed as both request and check, so whatever the SDK writes to the
        /// check side ends up in the returned struct. Unlike InitializeCaptureSettings, this makes
        /// a camera round trip.
        /// </summary>
        public FI_IO_SETTINGS InitializeIOSettings()
        {
            FI_IO_SETTINGS ioSettings = new FI_IO_SETTINGS();

            if ( FI_io_settings_init(ref ioSettings, FI_IO_SETTINGS_Size()) != FI_STATUS.FI_OK )
                LogAndThrow(new Exception("FastecShim.InitializeIOSettings - FI_io_settings_init failed"));

            if ( FI_setup_io_syn(_client_handle, _camera_handle, ref ioSettings, ref ioSettings) != FI_STATUS.FI_OK )
                LogAndThrow(new Exception("FastecShim.InitializeIOSettings - FI_setup_io_syn failed (! = FI_OK)"));

            return ioSettings;
        }

        bool ImplementIOSettings(FI_IO_SETTINGS settings)
        {
            return ImplementIOSettings(settings, false);
        }

        /// <summary>
        /// Uses the same pattern as ImplementCaptureSettings, but builds its check struct through
        /// InitializeIOSettings. Each call therefore makes two syn calls to the camera.
        /// </summary>
        bool ImplementIOSettings(FI_IO_SETTINGS settings, bool ignoreParamError)
        {
            _camera_info.IOSettingsValid = false;

            _io_settings_chk = InitializeIOSettings();

            if ( FI_setup_io_syn(_client_handle, _camera_handle, ref settings, ref _io_settings_chk) != FI_STATUS.FI_OK )
                LogAndThrow(new Exception("FastecShim.ImplementIOSettings - FI_setup_io_syn failed (! = FI_OK)"));

            if ( (_io_settings_chk.flags & FI_PARAM_ERROR) != 0 )
            {
                LogString("FastecShim.ImplementIOSettings - FI_setup_io_syn returned FI_PARAM_ERROR");

                if ( !ignoreParamError )
                    CameraParameterError?.Invoke(this);
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Shorthand that reports the change as complete.
        /// </summary>
        void NotifySetupChanged(FastecSettingType flags)
        {
            NotifySetupChanged(flags, true);
        }

        /// <summary>
        /// The flags are narrowed to ushort for the PropertiesChanged event. Members of
        /// FastecSettingType must fit in 16 bits.
        /// </summary>
        void NotifySetupChanged(FastecSettingType flags, bool changesComplete)
        {
            PropertiesChanged?.Invoke(this, (ushort)flags, changesComplete);
        }

        bool CommandBusy
        {
            // Command busy is asserted only during FI_setup_capture.  The only purpose
            // of this flag is to avoid trying to work with a dysfunctional camera.
            get
            {
                lock ( _commandLock )
                {
                    return _commandBusy;
                }
            }

            set
            {
                LogString("FastecShim.CommandBusy --> " + value.ToString());
                LogFlush();

                // Setting busy to true also resets _commandMs to zero under the same lock, so the
                // elapsed count restarts with each new busy period.
                lock ( _commandLock )
                {
                    _commandBusy = value;
                    if ( value )
                        _commandMs = 0;
                }
            }
        }

        /// <summary>
        /// The reconfiguring flag is set true on request (setting a property value) and stays set
        /// until all operations are complete AFTER the operations queue becomes empty
        /// </summary>
        public bool Reconfiguring
        {
            // Stays true while a length recovery is pending, even after the queue has drained.
            get { return CommandBusy || !_operationQueue.IsEmpty || _recoverRecordingLength; }
        }

        /// <summary>
        /// Same as Reconfiguring, but without the pending recording-length recovery.
        /// </summary>
        public bool ReconfiguringIgnoreLength
        {
            get { return CommandBusy || !_operationQueue.IsEmpty; }
        }

        public bool OperationQueueEmpty
        {
            get { return _operationQueue.IsEmpty; }
        }

        /// <summary>
        /// True only while at least one handler is attached to ReconfigureFinished.
        /// </summary>
        public bool ReconfigureFinishedAttached
        {
            get { return ReconfigureFinished != null; }
        }

        /// <summary>
        /// Setting the value it already holds logs a warning and changes nothing.
        /// </summary>
        public bool ArmReconfigureFinished
        {
            get { return _armReconfigureFinished; }
            set
            {
                if ( _armReconfigureFinished == value )
                {
                    LogString($"FastecShim.ArmReconfigureFinished - WARNING: _armReconfigureFinished was already {_armReconfigureFinished}");
                    LogFlush();
                    return;
                }

                LogString($"FastecShim.ArmReconfigureFinished - _armReconfigureFinished -> {value}");
                LogFlush();
                _armReconfigureFinished = value;
            }
        }

		/// <summary>
		/// Only the first call in a busy period does any work. Later calls log but neither pause
		/// live nor raise CameraReconfiguring again.
		/// </summary>
		private void NotifyReconfiguring()
		{
            LogString("FastecShim.NotifyReconfiguring - CommandBusy --> true");
            LogFlush();

            if ( !CommandBusy )
			{
				CommandBusy = true;
                
				// Live is only disabled here. _reenableLive makes CompleteReconfiguring or
				// ForceReconfiguringClear re-enable it.
				if ( _camera_info.LiveStreaming )
				{
					_reenableLive = true;
					LiveDisable();
				}
                
				CameraReconfiguring?.Invoke(this);
			}
		}

        /// <summary>
        /// Always clears busy. Live is restored only when the operation queue is empty, otherwise
        /// the restart flags are kept for a later call.
        /// </summary>
        private void CompleteReconfiguring()
        {
            LogString("FastecShim.CompleteReconfiguring - _commandBusy --> false");
            LogFlush();

            lock ( _commandLock )
            {
                if ( _commandBusy == true )
                    _commandBusy = false;
            }

            if ( _operationQueue.IsEmpty )
            {
                // _restartLive does a full LiveStart followed by LiveEnable, while _reenableLive
                // does only LiveEnable.
                if ( _restartLive )
                    LiveStart();

                if ( _restartLive || _reenableLive )
                    LiveEnable();

                _reenableLive = false;
                _restartLive = false;
            }
        }

        /// <summary>
        /// Does nothing unless busy. Unlike CompleteReconfiguring, it restores live even with
        /// queued operations pending.
        /// </summary>
        public void ForceReconfiguringClear()
        {
            if ( !CommandBusy )
                return;

            LogString("FastecShim.ForceReconfiguringClear - CommandBusy --> false");
            LogFlush();

            CommandBusy = false;

            // ReconfigureFinished fires at most once per arming, and only with the queue empty.
            // The arm flag is cleared before the event is raised.
            if ( _operationQueue.IsEmpty && _armReconfigureFinished )
            {
                LogString("FastecShim.ForceReconfiguringClear - _armReconfigurFinished -> false  Invoking ReconfigureFinished");
                LogFlush();

                _armReconfigureFinished = false;
                ReconfigureFinished?.Invoke(this);
            }

            // Sent on every forced clear, so listeners re-read the capture values the camera ended
            // up with.
            NotifySetupChanged(FastecSettingType.Capture);

            if ( _restartLive )
                LiveStart();

            if ( _restartLive || _reenableLive )
                LiveEnable();

            _reenableLive = false;
            _restartLive = false;
        }

        /// <summary>
        /// The getter returns rate / rate_divisor from the cache, for example 1000 / 1 = 1000 fps.
        /// The setter only queues the value.
        /// </summary>
        public float Framerate
        {
            get
            {
                if ( !_camera_info.CaptureSettingsValid )
                    GetCaptureSettings();

                return ((float)_camera_info.CaptureSettings.record.rate/(float)_camera_info.CaptureSettings.record.rate_divisor);
            }

            set
            {
                LogString($"FastecShim - enqueue Framerate value = {value} (_operationQueue.Count = {_operationQueue.Count})");
                LogFlush();

                _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.Framerate, value, null));
            }
        }

        /// <summary>
        /// Runs from the operation queue. It converts the float to a rate/divisor pair and then
        /// either adds it to the open batch or sends it at once.
        /// </summary>
        void SetFramerate(FastecQueuedCaptureSetting qcs)
        {
            if ( qcs.Parameter != FastecQueuedCaptureParameter.Framerate || !(qcs.Value is float) )
            {
                LogAndThrow(new Exception("FastecShim.SetFramerate - invalid FastecQueuedCaptureParameter"));
                return;
            }

            if ( !_camera_info.CaptureSettingsValid )
                GetCaptureSettings();

            float curFss = Framerate;

            float inFss = (float)qcs.Value;

            uint rate;
            uint rate_divisor;

            // Whole rates keep divisor 1. For example, 500.0 gives rate 500.
            if ( inFss == (float)((uint)inFss) )
            {
                rate = (uint)inFss;

                rate_divisor = 1;
            }
            else
            {
                // Fractional rates use a fixed point with 16 fractional bits, truncated. For
                // example, 29.97 gives rate 1964113, which reads back as about 29.96999.
                rate_divisor = 65536;
                rate = (uint)(inFss*rate_divisor);
            }

            // Nothing is sent when the truncated rate equals the current one.
            if ( ((float)rate/rate_divisor) != curFss )
            {
                LogString($"FastecShim.SetFrameRate --> rate -> {rate}   rate_divisor -> {rate_divisor}");
                LogFlush();

                // While accumulating, the rate is only written into the batch and flagged.
                // PreserveRecordingLength runs when the batch is sent.
                if ( _accumulateCaptureSettingChanges )
                {
                    _acc_capture_settings.record.rate = rate;
                    _acc_capture_settings.record.rate_divisor = rate_divisor;
                    _acc_capture_settings.record.rate_flags = FI_PARAM_REQUESTED;
                    _acc_capture_settings.record.flags = FI_PARAM_REQUESTED;
                    _acc_capture_settings.flags = FI_PARAM_REQUESTED;
                }
                else
                {
                    // Sending at once preserves the recording length first, then marks the camera
                    // busy, then sends.
                    PreserveRecordingLength(false);

                    FI_CAPTURE_SETTINGS captureSettingsRequest = InitializeCaptureSettings();
                    captureSettingsRequest.record.rate = rate;
                    captureSettingsRequest.record.rate_divisor = rate_divisor;
                    captureSettingsRequest.record.rate_flags = FI_PARAM_REQUESTED;
                    captureSettingsRequest.record.flags = FI_PARAM_REQUESTED;
                    captureSettingsRequest.flags = FI_PARAM_REQUESTED;

                    LogString("FastecShim.SetFramerate - calling NotifyReconfiguring");
                    LogFlush();
                    NotifyReconfiguring();

                    ImplementCaptureSettings(captureSettingsRequest, ignoreParamError: false);
                }
            }
            else
            {
                // The request rounds to the current rate but differs from the value asked for.
                // Listeners are told so they re-read the value actually in effect.
                if ( (float)rate/rate_divisor != inFss )
                    NotifySetupChanged(FastecSettingType.Capture);
            }
        }

        /// <summary>
        /// Returns rate_min as a float. No rate_divisor is applied here, while Framerate does apply
        /// it.
        /// </summary>
        public float FramerateMin
        {
            get
            {
                if ( !_camera_info.CaptureSettingsValid )
                    GetCaptureSettings();

                return ((float)_camera_info.CaptureSettings.record.rate_min);
            }
        }

        public float FramerateMax
        {
            get
            {
                if ( !_camera_info.CaptureSettingsValid )
                    GetCaptureSettings();

                return ((float)_camera_info.CaptureSettings.record.rate_max);
            }
        }

        /// <summary>
        /// Half the current frame rate. For example, 1000 fps gives 500.
        /// </summary>
        public float FMax
        {
            get { return Framerate / 2.0f; }
        }

        /// <summary>
        /// Reads bit_mode from the cache without checking CaptureSettingsValid. The 8-bit modes
        /// give 1 byte, the 10- and 12-bit modes give 2 bytes, and any other mode goes to
        /// LogAndThrow.
        /// </summary>
        public uint BytesPerPixel
        {
            get
            {
                int bits = 0;

                switch ( _camera_info.CaptureSettings.sensor.bit_mode )
                {
                    case FI_BIT_8:
                    case FI_BIT_8_UNPACK16:
                    case FI_BIT_8_PACKED_PROC:
                    case FI_BIT_8_UNPACK16_PROC:
                    case FI_BIT_8_TETRA:
                        bits = 8;
                        break;

                    case FI_BIT_10:
                    case FI_BIT_10_UNPACK16:
                    case FI_BIT_10_PACKED_PROC:
                        bits = 10;
                        break;

                    case FI_BIT_12:
                        bits = 12;
                        break;

                    default:
                        LogAndThrow(new Exception("FastecShim.BytesPerPixel - Unrecognized bit_mode"));
                        break;
                }

                if ( bits == 8 )
                    return 1;
                else
                    return 2;
            }
        }

        #region Frame quantities

        /// <summary>
        /// Sets UserRecordingFrames to length_max minus UserPreTriggerFrames when the total is zero
        /// or the recording frames do not fit. For example, length_max 1000, pre 200 and recording
        /// 900 gives recording 800.
        /// </summary>
        void ValidateRecordingFrames()
        {
            // the requirement to set trigger = length_max - length is from the Fastec class documentation

            // enforce recording length >= defaultRecordingFrames and recording frames taken into account
            // second condition catches the case where the recording frame count changes post-trigger (user change)

            if ( _camera_info.UserTotalFrames == 0 ||
                 _camera_info.UserRecordingFrames > (_camera_info.CaptureSettings.record.length_max - _camera_info.UserPreTriggerFrames) )
                _camera_info.UserRecordingFrames = _camera_info.CaptureSettings.record.length_max - _camera_info.UserPreTriggerFrames;
        }

        /// <summary>
        /// Clamps pre-trigger frames to length_max first, then post-trigger frames so that the sum
        /// fits. For example, max 1000, pre 300 and rec 800 gives rec 700, while pre 1200 and rec
        /// 50 gives pre 1000 and rec 0.
        /// </summary>
        void ValidateRecordingFrames(ref uint recFrames, ref uint preFrames)
        {
            // WARNING:  DO NOT ATTEMPT to modify _camera_info.CaptureSettings.record.length_max 

            uint length_max = _camera_info.CaptureSettings.record.length_max;

            if ( preFrames > length_max )
                preFrames = length_max;

            if ( (preFrames + recFrames) > length_max )
                recFrames = length_max - preFrames;
        }

        /// <summary>
        /// Computes the trigger frame that places the user's post-trigger frames, plus any extra
        /// frames outside the user's count, at the end of the capture length. It sends that trigger
        /// to the camera if it differs and returns true only when a request was sent.
        /// </summary>
        public bool AdjustTrigger(out bool error)
        {
            error = false;

            if ( !_camera_info.CaptureSettingsValid )
                GetCaptureSettings();

            // By default the trigger equals the user's pre-trigger count. This value is used when
            // the capture length is no larger than the requested total.
            uint trigger = _camera_info.UserPreTriggerFrames;

            // Example: length 1000, UserTotalFrames 800, UserRecordingFrames 600 and no extra post
            // frames gives trigger = 1000 - 600 = 400.
            if ( _camera_info.CaptureSettings.record.length > (_camera_info.UserTotalFrames + _reqPostTriggerFramesNonUser) )
                trigger = _camera_info.CaptureSettings.record.length - (_camera_info.UserRecordingFrames + _reqPostTriggerFramesNonUser);

            // A trigger below the user's pre-trigger count would cut requested frames. The method
            // sets error and returns false without changing anything.
            if ( trigger < _camera_info.UserPreTriggerFrames )
            {
                LogString("FastecShim.AdjustTrigger - Trigger setup inconsistency!  req " + _camera_info.UserPreTriggerFrames.ToString() + "  act " + trigger.ToString());
                error = true;
                return false;
            }
            else
            {
                // Frames before the trigger beyond the user's request are recorded as extra. In
                // the example above, 400 - 200 = 200.
                _reqPreTriggerFramesNonUser = (trigger > _camera_info.UserPreTriggerFrames) ? (trigger - _camera_info.UserPreTriggerFrames) : 0;
            }

            // Only a trigger that differs from the camera's cached value is sent, so repeated
            // calls with the same numbers make no request.
            if ( trigger != _camera_info.CaptureSettings.record.trigger )
            {
                LogString($"FastecShim.AdjustTrigger - trigger --> {trigger}");
                LogFlush();

                FI_CAPTURE_SETTINGS captureSettingsRequest = InitializeCaptureSettings();
                captureSettingsRequest.record.trigger = trigger;
                captureSettingsRequest.record.trigger_flags = FI_PARAM_REQUESTED;
                captureSettingsRequest.record.flags = FI_PARAM_REQUESTED;
                captureSettingsRequest.flags = FI_PARAM_REQUESTED;

                LogString("FastecShim.AdjustTrigger - calling NotifyReconfiguring");
                LogFlush();
                NotifyReconfiguring();

                ImplementCaptureSettings(captureSettingsRequest, ignoreParamError: false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// The capture length as the camera last reported it, refreshed if stale. TotalFrames
        /// instead returns the requested total.
        /// </summary>
        public uint CaptureFrames
        {
            get 
            {
                if ( !_camera_info.CaptureSettingsValid )
                    GetCaptureSettings();

                return _camera_info.CaptureSettings.record.length; 
            }
        }

        public uint TriggerFrame
        {
            get 
            {
                if ( !_camera_info.CaptureSettingsValid )
                    GetCaptureSettings();

                return _camera_info.CaptureSettings.record.trigger; 
            }
        }

        public uint TotalFrames
        {
            get { return RequestedTotalFrames; }
        }

        /// <summary>
        /// RecordingFrames is the number of frames requested to be captured after the trigger (post-trigger frames)
        /// </summary>
        public uint RecordingFrames
        {
            // Both the recording and pre-trigger setters queue the same RecordingFrames operation,
            // carrying the full post/pre pair.
            get { return RequestedPostTriggerFrames; }
            set
            {
                LogString($"FastecShim - enqueue RecordingFrames  frames* = {value}" +
                          $" ptgFrames = {_camera_info.UserPreTriggerFrames} (_operationQueue.Count = {_operationQueue.Count})");

                // The pre-trigger count is taken from the cache now. A PreTriggerFrames change
                // still in the queue is not included in this pair.
                _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.RecordingFrames, value, _camera_info.UserPreTriggerFrames));
            }
        }

        public uint PreTriggerFrames
        {
            get { return RequestedPreTriggerFrames; }
            set
            {
                LogString($"FastecShim - enqueue RecordingFrames  frames = {_camera_info.UserRecordingFrames}" +
                          $" ptgFrames* = {value} (_operationQueue.Count = {_operationQueue.Count})");

                // The mirror image of the RecordingFrames setter: the current recording frames are
                // captured at enqueue time and paired with the new pre-trigger value.
                _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.RecordingFrames, _camera_info.UserRecordingFrames, value));
            }
        }


        /// <summary>
        /// Use only when FI_STATE_TRIGGER.  Otherwise, there will be a trigger frame mismatch.
        /// </summary>
        public void InitRecordingFrames(uint frames, uint ptgFrames)
        {
            LogString($"FastecShim.InitRecordingFrames - enqueue RecordingFramesForce  frames = {frames} ptgFrames = {ptgFrames} (_operationQueue.Count = {_operationQueue.Count})");
            LogFlush();

            // Queued as RecordingFramesForce, so the queue can tell this pair apart from an
            // ordinary RecordingFrames change.
            _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.RecordingFramesForce, frames, ptgFrames));
		}

		#endregion
		#endregion
	}
}
