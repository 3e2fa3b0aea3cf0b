/*
 * Wraps the camera SDK's external I/O and fan controls, and adds the camera's periodic health
 * logging and some download bookkeeping types. Each setter compares a request against the cached
 * `_camera_info.IOSettings`, which `GetIOSettings` refills whenever `IOSettingsValid` is false. It
 * then builds a fresh structure from `InitializeIOSettings`, marks only the changed fields with
 * 0x02, and sends it through `FI_setup_io_syn` or `ImplementIOSettings`. A 0x04 bit in the
 * processed result is treated as a parameter error, and the cache is refreshed after each applied
 * change. `watchdogTimer_Elapsed` cycles live streaming until a frame arrives, then appends
 * temperature and battery rows to a CSV file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime;
using System.Security.Policy;
using System.Threading;

using ImageAccess;

using FastecImaging;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using LorraRex;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Security.Cryptography;
using QUAVIREX.Calculations;
using System.Runtime.CompilerServices;

#pragma warning disable CS1591

namespace MelvaLia
{
    /// <summary>
    /// Encapsulation of Fastec SDK functions for HS camera control
    /// </summary>
    public sealed partial class FastecShim: ICameraProperties
    {
        #region class member methods

        /// <summary>
        /// Reset external sync-in/sync-out/trigger-in/trigger-out/arm-in/arm-out to disabled state
        /// </summary>
        public void ResetExtIO()
        {
            // With no camera info there is nothing to reset, so the method returns quietly instead
            // of reading a missing cache.
            if (_camera_info == null) return;

            if (!_camera_info.IOSettingsValid)
            {
                // The capability and enable checks below read the cached settings, so the cache is
                // refilled first if it is marked invalid.
                GetIOSettings();
            }

            // The request starts from a fresh structure rather than the cache, so only the
            // channels changed below carry the 0x02 marker and everything else is left as it is.
            FastecImaging.Fastec.FI_IO_SETTINGS modIOSettings = InitializeIOSettings();
            // A channel is switched off only when the camera reports it can be enabled and it is
            // currently on; the same test repeats for sync-out, trigger-in/out and arm-in/out. For
            // example, if only trigger_out is on, only that block and the top-level flags are
            // marked.
            if ((_camera_info.IOSettings.sync_in.enable_capable != 0) && (_camera_info.IOSettings.sync_in.enable != 0))
            {
                modIOSettings.sync_in.enable = 0;
                modIOSettings.sync_in.enable_flags = 0x02;
                modIOSettings.sync_in.flags = 0x02;
                modIOSettings.flags = 0x02;
            }
            if ((_camera_info.IOSettings.sync_out.enable_capable != 0) && (_camera_info.IOSettings.sync_out.enable != 0))
            {
                modIOSettings.sync_out.enable = 0;
                modIOSettings.sync_out.enable_flags = 0x02;
                modIOSettings.sync_out.flags = 0x02;
                modIOSettings.flags = 0x02;
            }
            if ((_camera_info.IOSettings.trigger_in.enable_capable != 0) && (_camera_info.IOSettings.trigger_in.enable != 0))
            {
                modIOSettings.trigger_in.enable = 0;
                modIOSettings.trigger_in.enable_flags = 0x02;
                modIOSettings.trigger_in.flags = 0x02;
                modIOSettings.flags = 0x02;
            }
            if ((_camera_info.IOSettings.trigger_out.enable_capable != 0) && (_camera_info.IOSettings.trigger_out.enable != 0))
            {
                modIOSettings.trigger_out.enable = 0;
                modIOSettings.trigger_out.enable_flags = 0x02;
                modIOSettings.trigger_out.flags = 0x02;
                modIOSettings.flags = 0x02;
            }
            if ((_camera_info.IOSettings.arm_in.enable_capable != 0) && (_camera_info.IOSettings.arm_in.enable != 0))
            {
                modIOSettings.arm_in.enable = 0;
                modIOSettings.arm_in.enable_flags = 0x02;
                modIOSettings.arm_in.flags = 0x02;
                modIOSettings.flags = 0x02;
            }
            if ((_camera_info.IOSettings.arm_out.enable_capable != 0) && (_camera_info.IOSettings.arm_out.enable != 0))
            {
                modIOSettings.arm_out.enable = 0;
                modIOSettings.arm_out.enable_flags = 0x02;
                modIOSettings.arm_out.flags = 0x02;
                modIOSettings.flags = 0x02;
            }

            // Any channel branch above sets the top-level flags to 0x02, and this test makes the
            // SDK call depend on that marker. If no channel needed disabling, the camera is left
            // untouched and the cache is not re-read.
            if (modIOSettings.flags == 0x02)
            {
                FastecImaging.Fastec.FI_IO_SETTINGS procIOSettings = InitializeIOSettings();
                LogString("FastecShim.ResetExtIO - calling FI_setup_io_syn");
                // The SDK fills procIOSettings with what it actually processed; a non-OK return
                // code and a 0x04 bit in its flags are handled as two separate failure paths.
                if (FastecImaging.Fastec.FI_setup_io_syn(_client_handle, _camera_handle, ref modIOSettings, ref procIOSettings) != FastecImaging.FastecConstants.FI_OK)
                {
                    LogAndThrow(new Exception("FastecShim.ResetExtIO - FI_setup_io_syn failure (!= FI_OK)"));
                }
                // The call can return OK but still flag a parameter error in the processed result.
                // The full I/O settings are logged before the exception so the rejected values can
                // be seen.
                if ((procIOSettings.flags & 0x04) != 0)
                {
                    FastecUtility.Log_IO_settings(_logger, procIOSettings);
                    LogAndThrow(new Exception("FastecShim.ResetExtIO - FI_setup_io_syn failure (FI_PARAM_ERROR)"));
                }
                // Update our copy
                GetIOSettings();
            }
        }

        /// <summary>
        /// Gets or sets the external sync in flag.
        /// </summary>
        /// <value>
        /// The external sync in flag.
        /// </value>
        public bool ExtSyncIn
        {
            get
            {
                // The getter reports from the cache and only refills it when it is marked invalid,
                // so it can lag behind a change made on the camera by other means.
                if (!_camera_info.IOSettingsValid)
                {
                    GetIOSettings();
                }
                // Any nonzero enable value reads as true. On HS5 models this is SYNC_IN_CHAN
                // rather than 1.
                return _camera_info.IOSettings.sync_in.enable == 0 ? false : true;
            }
            set
            {
                // The setter does not touch the camera. It queues a SyncIn item on
                // `_operationQueue`, so the change happens later when that item is processed
                // through SetExtSyncIn.
                LogString($"FastecShim - enqueue ExtSyncIn value {value} (_operationQueue.Count = {_operationQueue.Count})");
                LogFlush();
                _operationQueue.Enqueue(new FastecQueuedIOSetting(FastecQueuedIOParameter.SyncIn, value, null));
            }
        }
        /// <summary>
        /// Applies a queued SyncIn item. It rejects any item whose parameter is not SyncIn or whose
        /// value is not a bool, and it rejects cameras without sync-in capability.
        /// </summary>
        private void SetExtSyncIn(FastecQueuedIOSetting qcs)
        {
            if ((qcs.Parameter != FastecQueuedIOParameter.SyncIn) || (!(qcs.Value is bool)))
            {
                LogAndThrow(new Exception("FastecShim.SetExtSyncIn- invalid FastecQueuedIOParameter"));
                return;
            }

            bool flag = (bool)qcs.Value;

            if (!_camera_info.IOSettingsValid)
            {
                GetIOSettings();
            }

            bool extsyncin = (bool)flag;
            if (_camera_info.IOSettings.sync_in.enable_capable == 0)
            {
                LogAndThrow(new Exception("FastecShim.SetExtSyncIn - SyncIn not supported"));
                return;
            }

            uint newSyncInVal = 0;
            // The enable value depends on the model. Names starting with "HS5" use SYNC_IN_CHAN
            // and all others use 1, so the comparison below must use the same encoding.
            if (ActiveCameraModel.StartsWith("HS5"))
            {
                newSyncInVal = (extsyncin ? SYNC_IN_CHAN : 0);
            }
            else
            {
                newSyncInVal = (uint)(extsyncin ? 1 : 0);
            }

            // Nothing is sent when the cached enable already matches, so repeating the same
            // request costs no SDK call.
            if (_camera_info.IOSettings.sync_in.enable != newSyncInVal)
            {
                LogString($"FastecShim.ExtSyncIn --> {newSyncInVal}");
                LogFlush();
                FastecImaging.Fastec.FI_IO_SETTINGS curIOSettings = InitializeIOSettings();
                // The cast truncates the frame rate (59.94 becomes 59), unlike SetUpSyncIn, which
                // rounds up. That truncated value is checked against the camera's master frame
                // rate range and also sent as ppf_master_frame_rate.
                uint framerateUInt = (uint)(Framerate);
                if ((framerateUInt < _camera_info.IOSettings.sync_in.ppf_master_frame_rate_min) || (framerateUInt > _camera_info.IOSettings.sync_in.ppf_master_frame_rate_max))
                {
                    LogAndThrow(new Exception("FastecShim.SetExtSyncIn - Current Framerate invalid for ext sync"));
                    return;
                }
                curIOSettings.sync_in.enable = newSyncInVal;
                curIOSettings.sync_in.enable_flags = 0x02;
                curIOSettings.sync_in.flags = 0x02;
                curIOSettings.flags = 0x02;
                // Besides enable, the remaining sync-in fields are forced to a known state:
                // pulse_per_frame equal to the new enable value, a master rate equal to the
                // current frame rate, divisor 1, no delay and the rising edge. Each is marked only
                // if its cached value differs.
                if (_camera_info.IOSettings.sync_in.pulse_per_frame != newSyncInVal)
                {
                    curIOSettings.sync_in.pulse_per_frame = newSyncInVal;
                    curIOSettings.sync_in.pulse_per_frame_flags = 0x02;
                }
                if (_camera_info.IOSettings.sync_in.ppf_master_frame_rate != framerateUInt)
                {
                    curIOSettings.sync_in.ppf_master_frame_rate = framerateUInt;
                    curIOSettings.sync_in.ppf_master_frame_rate_flags = 0x02;
                }
                if (_camera_info.IOSettings.sync_in.ppf_divisor != 1)
                {
                    curIOSettings.sync_in.ppf_divisor = 1;
                    curIOSettings.sync_in.ppf_divisor_flags = 0x02;
                }
                if (_camera_info.IOSettings.sync_in.pps_delay != 0)
                {
                    curIOSettings.sync_in.pps_delay = 0;
                    curIOSettings.sync_in.pps_delay_flags = 0x02;
                }
                if (_camera_info.IOSettings.sync_in.falling_edge != 0)
                {
                    curIOSettings.sync_in.falling_edge = 0;
                    curIOSettings.sync_in.falling_edge_flags = 0x02;
                }
                // The assembled request goes to ImplementIOSettings, not to a direct
                // FI_setup_io_syn call as in EnableExternalSyncIn and SetUpSyncIn.
                ImplementIOSettings(curIOSettings);
            }
        }
        /// <summary>
        /// Changes only the sync-in enable field, with no frame-rate check and no other sync-in
        /// fields. It returns false when the value already matches, when the camera can't do
        /// sync-in, or when the SDK reports a parameter error, and true once the change is
        /// accepted.
        /// </summary>
        public bool EnableExternalSyncIn(bool enable)
        {
            LogString($"FastecShim.EnableExternalSyncIn - {enable}");
            LogFlush();
            if (!_camera_info.IOSettingsValid)
            {
                GetIOSettings();
            }
            uint newSyncInVal = 0;
            if (ActiveCameraModel.StartsWith("HS5"))
            {
                newSyncInVal = (enable ? SYNC_IN_CHAN : 0);
            }
            else
            {
                newSyncInVal = (uint)(enable ? 1 : 0);
            }

            // The "already set" test comes before the capability test, so on a camera without
            // sync-in, asking for the current value returns false without logging the capability
            // message.
            if (_camera_info.IOSettings.sync_in.enable == newSyncInVal)
            {
                LogString("FastecShim.EnableExternalSyncIn - FI_SI_settings.enable == requested value");
                LogFlush();
                return false;
            }
            if (_camera_info.IOSettings.sync_in.enable_capable == 0)
            {
                LogString("FastecShim.EnableExternalSyncIn - FI_SI_settings.capable == 0");
                LogFlush();
                return false;
            }

            FastecImaging.Fastec.FI_IO_SETTINGS curIOSettings = InitializeIOSettings();

            curIOSettings.sync_in.enable = newSyncInVal;
            curIOSettings.sync_in.enable_flags = 0x02;
            curIOSettings.sync_in.flags = 0x02;
            curIOSettings.flags = 0x02;

            FastecImaging.Fastec.FI_IO_SETTINGS procIOSettings = InitializeIOSettings();

            LogString($"FastecShim.EnableExternalSyncIn - calling FI_setup_io_syn:  enable = {curIOSettings.sync_in.enable}");
            LogFlush();

            // Expect (recreate):  FI_setup_io_syn failure result = FI_ERROR_FAILED (ext clk not pres or <119 fps)
            // GetUsb3LinkSpeed "Error getting link speed with GetProductId: FT_IO_ERROR"
            // WDM_DeviceIoControl() failed
            if (FastecImaging.Fastec.FI_setup_io_syn(_client_handle, _camera_handle, ref curIOSettings, ref procIOSettings) != FastecImaging.FastecConstants.FI_OK)
            {
                LogAndThrow(new Exception("FastecShim.EnableExternalSyncIn - FI_setup_io_syn failure (!= FI_OK)"));
            }
            // On a parameter error, the requested and processed sync-in blocks are both logged so
            // they can be compared. The cache is then re-read so it reflects what the camera
            // actually kept before false is returned.
            if ((procIOSettings.flags & 0x04) != 0)
            {
                LogString("FastecShim.EnableExternalSyncIn - FI_setup_io_syn failure (FI_PARAM_ERROR)");
                LogString("    settings in:");
                FastecUtility.Log_SI_settings(_logger, curIOSettings.sync_in);
                LogString("    settings out:");
                FastecUtility.Log_SI_settings(_logger, procIOSettings.sync_in);

                GetIOSettings();

                return false;
            }
            // The cache is refreshed after a successful change so later reads of ExtSyncIn see the
            // new enable value without another SDK query.
            GetIOSettings();

            return true;
        }


        ///////// Very closely aligns file write at ext sync in rate with cap/rec setup/timing frame rate /////////
        // GetCaptureSettings (sets _camera_info.CaptureSettings and _camera_info.CaptureSettingsValid)
        // GetIOSettings      (sets _camera_info.IOSettings and _camera_info.IOSettingsValid)
        // SetUpSyncIn        -- camera_info.CaptureSettings horiz resolution, vertical resolution
        //              CaptureSettings.unknown30 (exposure period?) 
        //              and CaptureSettings.shutter_speed
        //              to determine successful settings of the ext sync in stuff; it doesn't work
        //              unless the settings are spot on...
        //          The FI_setup_io_syn func retries if any error, and retry just fails in Fastec side w/param error regardless
        public bool SetUpSyncIn(float extFramerate)
        {
            // Configures sync-in for one pulse per frame at the external rate without changing the
            // enable field. It returns false for an unsupported camera, an out-of-range rate or a
            // parameter error, and true when the settings already match or were accepted.
            if (!_camera_info.IOSettingsValid)
            {
                GetIOSettings();
            }
            if (_camera_info.IOSettings.sync_in.enable_capable == 0)
            {
                LogString("FastecShim.SetUpSyncIn - FI_SI_settings.capable == 0");
                LogFlush();
                return false;
            }

            // The external rate is rounded up before use. For example, 59.94 becomes 60, and the
            // range check and the master-rate field both use that whole number.
            uint extFramerateInt = (uint)(System.Math.Ceiling(extFramerate));
            if ((extFramerateInt < _camera_info.IOSettings.sync_in.ppf_master_frame_rate_min) || (extFramerateInt > _camera_info.IOSettings.sync_in.ppf_master_frame_rate_max))
            {
                LogString("FastecShim.SetUpSyncIn - current Framerate invalid for ext sync");
                LogFlush();
                return false;
            }

            // The capture settings are loaded here only so they can be logged if the SDK rejects
            // the request below.
            if (!_camera_info.CaptureSettingsValid)
            {
                GetCaptureSettings();
            }

            FastecImaging.Fastec.FI_IO_SETTINGS curIOSettings = InitializeIOSettings();
            //
            // Update supplied IOSettings.sync_in for single strobe in snychronization
            //
            bool settingChanged = false;
            if(_camera_info.IOSettings.sync_in.pulse_per_frame != 1)
            {
                curIOSettings.sync_in.pulse_per_frame = 1;
                curIOSettings.sync_in.pulse_per_frame_flags = 0x02;
                settingChanged = true;
            }
            if (_camera_info.IOSettings.sync_in.ppf_master_frame_rate != extFramerateInt)
            {
                curIOSettings.sync_in.ppf_master_frame_rate = extFramerateInt;
                curIOSettings.sync_in.ppf_master_frame_rate_flags = 0x02;
                settingChanged = true;
            }
            if (_camera_info.IOSettings.sync_in.ppf_divisor != 1)
            {
                curIOSettings.sync_in.ppf_divisor = 1;
                curIOSettings.sync_in.ppf_divisor_flags = 0x02;
                settingChanged = true;
            }
            if (_camera_info.IOSettings.sync_in.pps_delay != 0)
            {
                curIOSettings.sync_in.pps_delay = 0;
                curIOSettings.sync_in.pps_delay_flags = 0x02;
                settingChanged = true;
            }
            if (_camera_info.IOSettings.sync_in.falling_edge != 0)
            {
                curIOSettings.sync_in.falling_edge = 0;
                curIOSettings.sync_in.falling_edge_flags = 0x02;
                settingChanged = true;
            }
            // The block-level and top-level 0x02 markers are set only when at least one field was
            // marked, so an unchanged configuration never reaches FI_setup_io_syn.
            if (settingChanged)
            {
                curIOSettings.sync_in.flags = 0x02;
                curIOSettings.flags = 0x02;

                FastecImaging.Fastec.FI_IO_SETTINGS procIOSettings = InitializeIOSettings();

                if (Fastec.FI_setup_io_syn(_client_handle, _camera_handle, ref curIOSettings, ref procIOSettings) != FastecConstants.FI_OK)
                {
                    LogAndThrow(new Exception("FastecShim.SetUpSyncIn - FI_setup_io_syn failure (!= FI_OK)"));
                }
                // A parameter error is logged alongside the current capture settings, the cached
                // sync-in block, the request and the SDK's processed result. This shows which of
                // the frame-rate-related values the camera did not accept.
                if ((procIOSettings.flags & 0x04) != 0)
                {
                    LogString("");
                    LogString("FastecShim.SetUpSyncIn - FI_setup_io_syn failure (FI_PARAM_ERROR)");

                    LogString("");
                    LogString("*** Current _camera_info.CaptureSettings:");
                    FastecUtility.log_capture_sensor_settings(_logger, _camera_info.CaptureSettings);
                    FastecUtility.log_capture_record_settings(_logger, _camera_info.CaptureSettings);
                    FastecUtility.log_capture_exposure_settings(_logger, _camera_info.CaptureSettings);
                    LogString("");
                    LogString("*** Current _camera_info.IOSettings.sync_in");
                    FastecUtility.Log_SI_settings(_logger, _camera_info.IOSettings.sync_in);
                    LogString("");
                    LogString("*** Requested IOSettings.sync_in (cap_in):");
                    FastecUtility.Log_SI_settings(_logger, curIOSettings.sync_in);
                    LogString("");
                    LogString("*** Resulting IOSettings.sync_in (cap_out):");
                    FastecUtility.Log_SI_settings(_logger, procIOSettings.sync_in);
                    LogString("");
                    LogFlush();

                    // The cache is re-read even on failure, because the camera may have kept part
                    // of the request.
                    GetIOSettings();

                    return false;
                }

                // Ensure we are accurate
                GetIOSettings();
            }

            return true;
        }

        /// <summary>
        /// Gets or sets the fan disable.
        /// </summary>
        /// <value>
        /// The fan disable.
        /// </value>
        public bool FanDisable
        {
            get
            {
                // Unlike ExtSyncIn, this getter re-reads the I/O settings from the camera on every
                // access. It reports disabled only when fan_disable is exactly 1.
                this.GetIOSettings();
                return _camera_info.IOSettings.fan.fan_disable == 1;

            }
            set
            {
                // Setting this applies the change right away through DisableFan instead of queuing
                // it. SetFanDisable is the handler for the queued FanDisable item.
                this.DisableFan(value);
            }
        }
        /// <summary>
        /// Applies a queued FanDisable item. Items of another parameter type or with a non-bool
        /// value are rejected, and the fan block is sent only when the cached value differs.
        /// </summary>
        private void SetFanDisable(FastecQueuedIOSetting qcs)
        {
            if ((qcs.Parameter != FastecQueuedIOParameter.FanDisable) || (!(qcs.Value is bool)))
            {
                LogAndThrow(new Exception("FastecShim.SetFanDisable - invalid FastecQueuedIOParameter"));
                return;
            }

            bool flag = (bool)qcs.Value;

            if (!_camera_info.IOSettingsValid)
            {
                GetIOSettings();
            }

            uint newFanDisVal = (uint)(flag ? 1 : 0);

            if (_camera_info.IOSettings.fan.fan_disable != newFanDisVal)
            {
                LogString($"FastecShim.FanDisable --> {newFanDisVal}");
                LogFlush();
                FastecImaging.Fastec.FI_IO_SETTINGS curIOSettings = InitializeIOSettings();
                curIOSettings.fan.fan_disable = newFanDisVal;
                curIOSettings.fan.flags = 0x02;
                curIOSettings.flags = 0x02;
                ImplementIOSettings(curIOSettings);
            }
        }

        /// <summary>
        /// Always re-reads the camera's I/O settings before comparing, so the decision does not
        /// depend on a stale cache. When the fan already has the requested state, it only logs and
        /// sends nothing.
        /// </summary>
        private void DisableFan(bool disable)
        {
            LogString($"FastecShim.DisableFan({disable})");
            LogFlush();
            uint intDisable = (uint)(disable ? 1 : 0);
            GetIOSettings();
            if (_camera_info.IOSettings.fan.fan_disable != intDisable)
            {
                LogString($"FastecShim.DisableFan --> {intDisable}");
                LogFlush();
                FastecImaging.Fastec.FI_IO_SETTINGS curIOSettings = InitializeIOSettings();
                curIOSettings.fan.fan_disable = intDisable;
                curIOSettings.fan.flags = 0x02;
                curIOSettings.flags = 0x02;
                ImplementIOSettings(curIOSettings);
            }
            else
            {
                LogString($"FastecShim.DisableFan --> fan_disable already {disable}");
                LogFlush();
            }
        }
        public bool IsFanActive
        {
            get
            {
                // The fan counts as active only when fan_disable is 0. The settings are fetched
                // fresh on each read, so every access makes an SDK query and writes a log line.
                GetIOSettings();
                bool isActive = (_camera_info.IOSettings.fan.fan_disable == 0);
                LogString($"FastecShim.IsFanActive = {isActive}");
                LogFlush();
                return isActive;
            }
        }

        public float LiveStreamErrorPercent
        {
            get
            {
                // With no frames counted yet, the getter returns 0 instead of dividing by zero.
                if (_liveStreamTotal <= 0)
                {
                    return 0;
                }

                // The count of read errors is scaled to a percentage of the total in float
                // arithmetic. For example, 3 errors over 120 frames gives 300 / 120 = 2.5.
                return (100.0f * _liveStreamRdErr) / _liveStreamTotal;
            }
        }

        /// <summary>
        /// Gets the error percent for this run -- percent of playback (ring buffer) frames that report read errors
        /// </summary>
        /// <value>The error percent.</value>
        public float PlaybackStreamErrorPercent
        {
            get
            {
                // Same zero-total guard and formula as the live-stream percentage, applied to the
                // playback counters.
                if (_playbackStreamTotal <= 0)
                {
                    return 0;
                }

                return (100.0f * _playbackStreamRdErr) / _playbackStreamTotal;
            }
        }

        /// <summary>
        /// Gets the error percent for this run -- percent of download (file) frames that report read errors
        /// </summary>
        /// <value>The error percent.</value>
        public float DownloadStreamErrorPercent
        {
            get
            {
                // Same zero-total guard and formula, applied to the download counters.
                if (_downloadStreamTotal <= 0)
                {
                    return 0;
                }

                return (100.0f * _downloadStreamRdErr) / _downloadStreamTotal;
            }
        }

        public float CurrentCameraTemperature
        {
            get
            {
                // Only models named "HS5…" report a temperature. Every other model gets 0.0, which
                // callers cannot tell apart from a real reading of zero.
                if (ActiveCameraModel.StartsWith("HS5"))
                {
                    // GetTemperature only gets called in watchdogTimer_Elapsed so current temp isn't perfectly accurate.
                    LogString($"FastecShim.CurrentCameraTemperature = {_latest_a10_internal_temp:f2} deg C");
                    LogFlush();
                    return _latest_a10_internal_temp;
                }
                return 0.0f;                   
            }
        }

        #endregion

        #region wayward methods

        /// <summary>
        /// Runs on each watchdog tick. It restarts live streaming when no frame has arrived yet,
        /// refreshes the battery and temperature readings, and appends a CSV row to
        /// `_pathTempBattInfoHS` at most every 30 seconds.
        /// </summary>
        void watchdogTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

            // 6/2015 -- initialization after camera plugged in and powered on can be slow; need to wait some until we 
            //  consider / try it the next time.  For now, only re-attempt while
            //  we have not yet  received a live frame.

            if (!_gotLiveFrame && _camera_info.LiveReady)
            {
                // The restart logic applies only while live is ready but no frame has arrived, and
                // only when streaming is on or a restart is already halfway through.
                if (_camera_info.LiveStreaming || _inLiveCycle)
                {
                    // Once more than 1500 ms have passed since `_latestLiveEnable`, each tick
                    // flips `_inLiveCycle`. Successive ticks therefore alternate between
                    // LiveDisable and LiveEnable.
                    if ((DateTime.Now - _latestLiveEnable).TotalMilliseconds > 1500)
                    {
                        if (!_inLiveCycle)
                        {
                            LogString($"FastecShim.watchdogTimer_Elapsed - _inLiveCycle -> true, calling LiveDisable");
                            LogFlush();
                            _inLiveCycle = true;
                            LiveDisable();
                        }
                        else
                        {
                            LogString($"FastecShim.watchdogTimer_Elapsed - _inLiveCycle -> false, calling LiveEnable");
                            LogFlush();
                            _inLiveCycle = false;
                            LiveEnable();
                        }
                    }
                }
            }


            // Monitor battery charge level, sensor temperature   
            bool rtnBatt = this.GetBatteryInfo();
            // Both readings are attempted on every tick. The cached temperature is updated as soon
            // as the temperature read succeeds, even if the battery read failed.
            bool rtnTemp = this.GetTemperature();
            if (rtnTemp)
            {
                _latest_a10_internal_temp = this._camera_info.Temperature.a10_internal;
            }
            if (!rtnBatt || !rtnTemp)
            {
                LogString($"FastecShim.tempCheckTimer_Elapsed - rtnTemp = {rtnTemp}  rtnBatt = {rtnBatt}");
                LogFlush();
            }

            // Log at most every 30 seconds...
            if (!rtnBatt || !rtnTemp)
            {
                return;
            }
            // A null log path turns off file logging, but the battery and temperature readings
            // above still run.
            if (_pathTempBattInfoHS == null)
            {
                return;
            }
            if ((System.DateTime.Now - _lastTempBattUpdate).TotalSeconds < 30)
            {
                return;
            }

            // The I/O settings are re-read only on logging ticks, so the fan column reflects the
            // camera's state at write time.
            GetIOSettings();

            _lastTempBattUpdate = System.DateTime.Now;

            string hdr = string.Empty;
            string msg = string.Empty;

            string fanState = (_camera_info.IOSettings.fan.fan_disable == 1) ? "off" : "on";

            FastecImaging.Fastec.FI_TEMPERATURE tmp = this._camera_info.Temperature;
            // The cached HS5 temperature is also refreshed here from the same reading.
            _latest_a10_internal_temp = tmp.a10_internal;

            // The row has a timestamp, the fan state, nine temperatures, the battery state and the
            // charge percentage, with each value followed by a comma. Its columns must stay in the
            // same order as the header built below.
            msg += string.Format("'{0:yyyy/MM/dd HH:mm:ss.fff}',", System.DateTime.Now);
            msg += fanState + ",";
            msg += string.Format("{0:F1},", tmp.a10_external);
            msg += string.Format("{0:F1},", tmp.a10_internal);
            msg += string.Format("{0:F1},", tmp.pmbus);
            msg += string.Format("{0:F1},", tmp.fan_external);
            msg += string.Format("{0:F1},", tmp.fan_internal);
            msg += string.Format("{0:F1},", tmp.firefly);
            msg += string.Format("{0:F1},", tmp.nvme);
            msg += string.Format("{0:F1},", tmp.pcie);
            msg += string.Format("{0:F1},", tmp.sensor);

            FastecImaging.Fastec.FI_BATTERY_INFO batt = this._camera_info.BatteryInfo;

            msg += FastecUtility.BatteryStateString(batt) + ",";
            msg += string.Format("{0:D},", batt.charge_percentage);

            // add column headers if file doesn't exist ...
            if (!System.IO.File.Exists(_pathTempBattInfoHS))
            {
                hdr += "datetime,";
                hdr += "fan,";
                hdr += "a10_ext,";
                hdr += "a10_int,";
                hdr += "pmbus,";
                hdr += "fan_ext,";
                hdr += "fan_intl,";
                hdr += "firefly,";
                hdr += "nvme,";
                hdr += "pcie,";
                hdr += "sensor,";
                hdr += "battery state,";
                hdr += "battery charge %,";
            }

            // ... and create the file.
            try
            {
                if (!System.IO.File.Exists(_pathTempBattInfoHS))
                {
                    // Opening the writer in append mode adds each row to an existing file rather
                    // than replacing it.
                    System.IO.StreamWriter hsBattTmpFile = new System.IO.StreamWriter(_pathTempBattInfoHS, true);
                    hsBattTmpFile.WriteLine(hdr);
                    hsBattTmpFile.WriteLine(msg);
                    hsBattTmpFile.Close();
                }
                else
                {
                    System.IO.StreamWriter hsBattTmpFile = new System.IO.StreamWriter(_pathTempBattInfoHS, true);
                    hsBattTmpFile.WriteLine(msg);
                    hsBattTmpFile.Close();
                }
            }
            catch (Exception ex)
            {
                LogString("FastecShim.watchdogTimer_Elapsed - Exception writing temp/batt data:  " + ex.Message);
                LogFlush();
            }
        }


        // 2020-06-16 -- in an attempt to battle a memory leak in our camera capture software, we
        // implemented a periodic garbage collection...
        private void RecoverMemory(string hdr, bool compact = false)
        {
            // With compact set, the large object heap is marked to be compacted once. The runtime
            // applies this during the next full blocking collection and then resets the setting.
            if (compact)
            { 
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            }

            // GC.Collect with no arguments forces a blocking collection of all generations.
            GC.Collect();
        }

        #endregion

        /// <summary>
        /// class DownloadStartMonitor -- track multiple statuses while
        /// waiting for acquisition start from provided buffers
        /// </summary>
        public class DownloadStartMonitor
        {
            /// <summary>
            /// Flags and counters describing one wait for a download to start. Current and total
            /// retry counts are kept separately for error retries and for no-frame retries.
            /// </summary>
            public bool Active { get; set; }
            public bool Pause { get; set; }
            public bool ProcWait { get; set; }
            public long Ticks { get; set; }

            public bool GotBuffer { get; set; }

            public int CurErrorRetries { get; set; }
            public int CurNoFrmRetries { get; set; }
            public int TotErrorRetries { get; set; }
            public int TotNoFrmRetries { get; set; }

            /// <summary>
            /// Clears every flag and counter, including both pairs of retry totals, so one instance
            /// can be reused for the next download.
            /// </summary>
            public void ResetDownloadStart()
            {
                Active = false;
                Pause = false;
                ProcWait = false;
                Ticks = 0;
                GotBuffer = false;

                CurErrorRetries = 0;
                CurNoFrmRetries = 0;
                TotErrorRetries = 0;
                TotNoFrmRetries = 0;

            }
            public DownloadStartMonitor()
            {
                // The constructor shares ResetDownloadStart, so a new monitor and a reset one
                // start from identical values.
                ResetDownloadStart();
            }
        }

        public enum ShimDownloadState
        {
            Idle = 0,
            /// <summary>
            /// NotStarted is an alias for Idle, so both are 0 and compare equal. Starting is 1, and
            /// the later members count up to PrePause at 8.
            /// </summary>
            NotStarted = Idle,
            Starting,
            Active,
            Pausing,
            Restarting,
            Cancelling,
            Finalizing,
            Completed,
            PrePause
        }

        public enum DownloadPauseType
        {
            /// <summary>
            /// Unspecified is 0, which is the default for an uninitialised field of this enum.
            /// </summary>
            Unspecified = 0,
            RcvBufError,
            FrmDropRecover,
            BufferRecycle,
            QueueTimeout,
            Timeout,
            Chunk
        }


        /// <summary>
        /// DownloadBufferBlock maintains a block of consecutive buffer info
        ///  that must be received; maintains received and dropped frame statuses
        ///  until required frame count is reached (or timeout);
        ///  following each block, analysis is performed to determine
        ///  recovery suitablility vs. stopping, and repost of dropped frame buffers
        ///  that begin the next block
        /// </summary>
        public class DownloadBufferBlock
        {
            /// <summary>
            /// overall frame count for this recording (or cancellation)
            /// </summary>
            public int DownloadStopFrame { get; set; }

           /// <summary>
            /// first frame of current chunk
            /// </summary>
            public int ChunkStartFrame { get; set; }

            /// <summary>
            /// last frame of current chunk
            /// </summary>
            public int ChunkStopFrame { get; set; }

            /// <summary>
            /// lowest recovered frame of previous failed chunk, or -1 if none
            /// </summary>
            public int MaxRcvdFrame { get; set; }

            /// <summary>
            /// list of dropped frames in this block
            /// </summary>
            public List<int> DroppedFramesList { get; set; }

            /// <summary>
            /// The count of buffers handed out for the current block. BuffersNeeded compares it
            /// against the target.
            /// </summary>
            public int BuffersPosted { get; set; }

            /// <summary>
            /// DownloadBufferBlock - constructor
            /// </summary>
            public DownloadBufferBlock()
            {
                // The list is created before Clear is called, so Clear only empties a new list.
                // ChunkStartFrame is not assigned here or in Reset and keeps its default or
                // previous value.
                this.DroppedFramesList = new List<int>();
                this.DownloadStopFrame = 0;
                this.ChunkStopFrame = 0;
                // -1 marks that no frame has been received yet. In BuffersNeeded it subtracts as
                // -1, adding one buffer to the target.
                this.MaxRcvdFrame = -1;
                this.DroppedFramesList.Clear();
                this.BuffersPosted = 0;
            }

            /// <summary>
            /// reset the block for repeated use
            /// </summary>
            public void Reset()
            {
                // Reset repeats the constructor's values but keeps the same list instance,
                // clearing it in place.
                this.DownloadStopFrame = 0;
                this.ChunkStopFrame = 0;
                this.MaxRcvdFrame = -1;
                this.DroppedFramesList.Clear();
                this.BuffersPosted = 0;
            }

            /// <summary>
            /// how many more are needed
            /// </summary>
            public bool BuffersNeeded
            {
                get
                {
                    // Buffers are still needed while BuffersPosted is below PAUSE_COUNT + dropped
                    // count + ChunkStopFrame − (MaxRcvdFrame − ChunkStartFrame). For example, with
                    // start 100, stop 200, MaxRcvdFrame 150 and 3 dropped frames, the target is
                    // PAUSE_COUNT + 3 + 200 − 50 = PAUSE_COUNT + 153. After a reset with start 0,
                    // the target is PAUSE_COUNT + 1.
                    return (this.BuffersPosted < (PAUSE_COUNT + this.DroppedFramesList.Count + this.ChunkStopFrame - (this.MaxRcvdFrame - this.ChunkStartFrame)));
                }
            }

            /// <summary>
            /// Copies the dropped-frame list's count into the caller's counter and raises the
            /// caller's maximum when the count exceeds it. It returns true only if the counter
            /// changed; for example, a counter of 2 with 5 list entries and a maximum of 3 ends as
            /// 5 and 5 and returns true.
            /// </summary>
            public bool SyncDroppedFrameInfo(ref uint droppedCount, ref uint droppedCountMax)
            {
                bool updated = false;
                if (droppedCount != (uint)DroppedFramesList.Count)
                {
                    updated = true;
                    droppedCount = (uint)DroppedFramesList.Count;
                }
                // The maximum is checked even when the count did not change, so a caller whose
                // maximum starts below its counter is brought up to it.
                if (droppedCount > droppedCountMax)
                {
                    droppedCountMax = droppedCount;
                }

                return updated;
            }
        }

        /// <summary>
        /// The handler receives only the sender; a subscriber has to read the changed lens settings
        /// from the sender itself.
        /// </summary>
        public delegate void ELensSettingsChangedUpdateHandler(object sender);

    }
}
