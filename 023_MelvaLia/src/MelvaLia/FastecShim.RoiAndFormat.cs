/*
 * Handles a Fastec camera's region of interest, bit depth, fixed-pattern-noise mode and low-light
 * level for the ICameraProperties interface, and keeps the recording length stable across such
 * changes. Public setters only log and enqueue a FastecQueuedCaptureSetting on _operationQueue.
 * Later the private Set and Do handlers take those items, check that the parameter and value type
 * match, refetch _camera_info's capture settings if they are stale, and validate the value. They
 * then either fold the value into _acc_capture_settings while _accumulateCaptureSettingChanges is
 * on, or fill a fresh structure from InitializeCaptureSettings and pass it to
 * ImplementCaptureSettings. Getters read the cached settings, so a value just set shows only after
 * its queued item has been processed. Width, height and bit-depth changes call
 * PreserveRecordingLength first, and RecoverRecordingLength rebuilds the frame counts afterwards.
 */
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using System;
using System.Collections.Concurrent;

namespace MelvaLia
{
    public sealed partial class FastecShim : ICameraProperties
    {
        /// <summary>
        /// Handles a queued DeactivateLowLight item, which must carry a null value. It applies
        /// lowlight 0 together with an exposure moved one step away from the current value, after
        /// saving the current exposure and the 0 lowlight in _completeLL_exposure and
        /// _completeLL_lowlight. CompleteLowLightSetting later reapplies that saved pair, so the
        /// exposure ends at its old value. Unlike DoAdjustLowLight, this handler calls
        /// NotifyReconfiguring and passes false to ImplementCaptureSettings.
        /// </summary>
        private void DoDeactivateLowLight(FastecQueuedCaptureSetting qcs)
        {
            if ((qcs.Parameter != FastecQueuedCaptureParameter.DeactivateLowLight)
                || (qcs.Value != null))
            {
                LogAndThrow(new Exception("FastecShim.DoDeactivateLowLight - invalid FastecQueuedCaptureParameter"));
                return;
            }

            // The exposure and exposure_max read below come from the cache, so stale settings are
            // refetched first.
            if (!_camera_info.CaptureSettingsValid)
                GetCaptureSettings();

            uint lowlight = 0;
            // Each changed field gets its own flag, and its group and the structure as a whole get
            // the same 2u value, a pattern that every writer here repeats.
            FastecImaging.Fastec.FI_CAPTURE_SETTINGS captureSettings = InitializeCaptureSettings();
            captureSettings.exposure.lowlight = lowlight;
            captureSettings.exposure.lowlight_flags = 2u;
            captureSettings.exposure.flags = 2u;
            captureSettings.flags = 2u;

            var exposure = _camera_info.CaptureSettings.exposure.exposure;
            _completeLL_exposure = exposure;
            _completeLL_lowlight = lowlight;
            // Exposure moves one step up unless it is already at or above exposure_max - 1, in
            // which case it moves one step down. With exposure_max 1000, 500 becomes 501, 998
            // becomes 999 and 999 becomes 998. Only this shifted value is sent now; the saved
            // original comes back in CompleteLowLightSetting.
            exposure = (exposure < _camera_info.CaptureSettings.exposure.exposure_max - 1) ? exposure + 1 : exposure - 1;
            captureSettings.exposure.exposure = exposure;
            captureSettings.exposure.exposure_flags = 2u;

            // The flag is raised before the settings are applied, alongside the saved pair that
            // CompleteLowLightSetting writes back.
            _completeLowLightSetting = true;

            LogString("FastecShim.DoDeactivateLowLight - calling NotifyReconfiguring");
            LogFlush();
            // Listeners are told about the reconfiguration before ImplementCaptureSettings runs,
            // not after.
            NotifyReconfiguring();
            ImplementCaptureSettings(captureSettings, false);

            return;
        }

        /// <summary>
        /// Queues a low-light level given as a percentage of the camera's lowlight range; the
        /// camera does not change until DoAdjustLowLight processes the item.
        /// </summary>
        public void AdjustLowLight(float percentage)
        {
            LogString(string.Format("FastecShim - enqueue AdjustLowLight value = {0} (_operationQueue.Count = {1})"
                                        , percentage, _operationQueue.Count)
            );
            LogFlush();
            _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.AdjustLowLight,
                                                                    percentage, null));
        }

        /// <summary>
        /// Handles a queued AdjustLowLight item. It maps the percentage onto
        /// lowlight_min..lowlight_max and then follows the same save, shift and apply steps as
        /// DoDeactivateLowLight. Unlike that handler, it calls no NotifyReconfiguring, passes true
        /// to ImplementCaptureSettings and records _latestLowLightPercentage only after the apply.
        /// </summary>
        private void DoAdjustLowLight(FastecQueuedCaptureSetting qcs)
        {
            // The value must be a boxed float; a boxed double or int fails the type test and is
            // rejected.
            if ((qcs.Parameter != FastecQueuedCaptureParameter.AdjustLowLight)
                || !(qcs.Value is float))
            {
                LogAndThrow(new Exception("FastecShim.DoAdjustLowLight - invalid FastecQueuedCaptureParameter"));
                return;
            }

            var percentage = (float)qcs.Value;
            // The lowlight range and exposure limits used below are read from the cache, so stale
            // settings are refetched first.
            if (!_camera_info.CaptureSettingsValid)
                GetCaptureSettings();

            // Linear mapping: with lowlight_min 10 and lowlight_max 110, 25 percent gives 10 +
            // 0.25 × 100 = 35. The percentage is not clamped, so values outside 0 to 100 map
            // beyond the ends of the range.
            var ll_percentage = (float) _camera_info.CaptureSettings.exposure.lowlight_min + percentage / 100.0f *
                (float)(_camera_info.CaptureSettings.exposure.lowlight_max - _camera_info.CaptureSettings.exposure.lowlight_min);

            // Math.Round with no mode argument rounds halves to the nearest even integer, so 34.5
            // becomes 34 and 35.5 becomes 36.
            uint lowlight = (uint) Math.Round(ll_percentage);
            FastecImaging.Fastec.FI_CAPTURE_SETTINGS captureSettings = InitializeCaptureSettings();
            captureSettings.exposure.lowlight = lowlight;
            captureSettings.exposure.lowlight_flags = 2u;
            captureSettings.exposure.flags = 2u;
            captureSettings.flags = 2u;

            var exposure = _camera_info.CaptureSettings.exposure.exposure;
            _completeLL_exposure = exposure;
            _completeLL_lowlight = lowlight;
            exposure = (exposure < _camera_info.CaptureSettings.exposure.exposure_max - 1) ? exposure + 1 : exposure - 1;
            captureSettings.exposure.exposure = exposure;
            captureSettings.exposure.exposure_flags = 2u;

            _completeLowLightSetting = true;
            ImplementCaptureSettings(captureSettings, true);
            // The percentage is stored after ImplementCaptureSettings returns, so if that call
            // throws, the previously recorded percentage stays.
            _latestLowLightPercentage = percentage;
        }

        /// <summary>
        /// This is the second step of a low-light change. It applies the lowlight and original
        /// exposure saved by DoDeactivateLowLight or DoAdjustLowLight, marking both fields, and
        /// depends on those handlers having stored the pair first. It does not clear
        /// _completeLowLightSetting itself.
        /// </summary>
        private void CompleteLowLightSetting()
        {
            FastecImaging.Fastec.FI_CAPTURE_SETTINGS captureSettings = InitializeCaptureSettings();
            captureSettings.exposure.lowlight = _completeLL_lowlight;
            captureSettings.exposure.lowlight_flags = 2u;
            captureSettings.exposure.exposure = _completeLL_exposure;
            captureSettings.exposure.exposure_flags = 2u;
            captureSettings.exposure.flags = 2u;
            captureSettings.flags = 2u;

            LogString("FastecShim.CompleteLowLightSetting - calling NotifyReconfiguring");
            LogFlush();
            NotifyReconfiguring();
            ImplementCaptureSettings(captureSettings, false);
        }

        /// <summary>
        /// Validate ROI dimensions and offsets against "raw" sensor values and adjust as needed.
        /// The caller must remember to apply shrink operators (zoom etc.) to this base
        /// sensor resolution.
        /// <para>The function assumes that the _camera_info structure has been updated with current capture settings.
        /// </para>
        /// </summary>
        private void ValidateRoi(UInt32 widthMax, UInt32 heightMax, ref UInt32 width, ref UInt32 height, ref UInt32 x_offset, ref UInt32 y_offset)
        {
            //Need step size (mod factor) for at least 4
            uint step_x = Math.Max(4, _camera_info.CaptureSettings.sensor.roi_width_mod);

            // Width is rounded down to a multiple of step_x. For example, 1283 with roi_width_mod
            // 8 has remainder 3 and becomes 1280. With a mod of 0 or 2, the floor of 4 is used as
            // the step instead.
            uint remainder = width % step_x;
            if (remainder != 0)
                width -= remainder;

            //Check MAXMIN limits
            if (width > widthMax)
                width = widthMax;
            // The minimum is checked after the maximum, so it wins if roi_width_min exceeds
            // widthMax. A width that rounds down to 0, such as 3 with step 4, is lifted to
            // roi_width_min here.
            if (width < _camera_info.CaptureSettings.sensor.roi_width_min)
                width = _camera_info.CaptureSettings.sensor.roi_width_min;


            //Need step size (mod factor) for at least 4
            uint step_y = Math.Max(4, _camera_info.CaptureSettings.sensor.roi_height_mod);

            // Height follows the same round-down-then-clamp rule as width, using step_y and
            // heightMax.
            remainder = height % step_y;
            if (remainder != 0)
                height -= remainder;

            //Check MAXMIN limits
            if (height > heightMax)
                height = heightMax;
            if (height < _camera_info.CaptureSettings.sensor.roi_height_min)
                height = _camera_info.CaptureSettings.sensor.roi_height_min;


            //Check x_offset and y_offset
            uint max_x_offset = widthMax - width;
            // Offset limits are the space left beside the final ROI, which is why width and height
            // must be settled first. With widthMax 1280 and width 640, x_offset may be at most
            // 640.
            uint max_y_offset = heightMax - height;

            // Offsets are rounded down to roi_x_offset_mod directly, without the floor of 4 used
            // for sizes. For example, x_offset 700 with mod 16 becomes 688, and the 640 limit
            // above then cuts it to 640.
            remainder = x_offset % _camera_info.CaptureSettings.sensor.roi_x_offset_mod;
            if (remainder != 0)
                x_offset -= remainder;

            //Check MAXMIN limits
            if (x_offset > max_x_offset)
                x_offset = max_x_offset;
            // The minimum is applied last, so it takes precedence over max_x_offset.
            if (x_offset < _camera_info.CaptureSettings.sensor.roi_x_offset_min)
                x_offset = _camera_info.CaptureSettings.sensor.roi_x_offset_min;


            // The y offset follows the same rule, using roi_y_offset_mod, max_y_offset and
            // roi_y_offset_min.
            remainder = y_offset % _camera_info.CaptureSettings.sensor.roi_y_offset_mod;
            if (remainder != 0)
                y_offset -= remainder;

            //Check MAXMIN limits
            if (y_offset > max_y_offset)
                y_offset = max_y_offset;
            if (y_offset < _camera_info.CaptureSettings.sensor.roi_y_offset_min)
                y_offset = _camera_info.CaptureSettings.sensor.roi_y_offset_min;
        }

        /// <summary>
        /// This single-axis variant is used by SetWidth. It rounds to the same step, at least 4,
        /// but clamps to the sensor's own roi_width_max and roi_width_min rather than to a caller's
        /// maximum. While changes are being accumulated, only the rounding is done, so a width that
        /// rounded to 0 or lies outside the limits is kept as it is.
        /// </summary>
        private void ValidateRoiWidth(ref UInt32 width)
        {
            //Need step size (mod factor) for at least 4
            uint step_x = Math.Max(4, _camera_info.CaptureSettings.sensor.roi_width_mod);

            uint remainder = width % step_x;
            if (remainder != 0)
                width -= remainder;

            //Check MAXMIN limits
            if (!_accumulateCaptureSettingChanges)
            {
                if (width > _camera_info.CaptureSettings.sensor.roi_width_max)
                    width = _camera_info.CaptureSettings.sensor.roi_width_max;
                if (width < _camera_info.CaptureSettings.sensor.roi_width_min)
                    width = _camera_info.CaptureSettings.sensor.roi_width_min;
            }
        }

        /// <summary>
        /// Height counterpart of ValidateRoiWidth, with the same rounding and the same skipped
        /// clamping while changes are accumulated.
        /// </summary>
        private void ValidateRoiHeight(ref UInt32 height)
        {
            //Need step size (mod factor) for at least 4
            uint step_y = Math.Max(4, _camera_info.CaptureSettings.sensor.roi_height_mod);

            uint remainder = height % step_y;
            if (remainder != 0)
                height -= remainder;

            //Check MAXMIN limits
            if (!_accumulateCaptureSettingChanges)
            {
                if (height > _camera_info.CaptureSettings.sensor.roi_height_max)
                    height = _camera_info.CaptureSettings.sensor.roi_height_max;
                if (height < _camera_info.CaptureSettings.sensor.roi_height_min)
                    height = _camera_info.CaptureSettings.sensor.roi_height_min;
            }
        }

        /// <summary>
        /// Rounds x_offset down to roi_x_offset_mod and, outside accumulation, clamps it to the
        /// sensor's fixed roi_x_offset_max and roi_x_offset_min. Unlike ValidateRoi, it does not
        /// derive the limit from the current width.
        /// </summary>
        private void ValidateRoiXOffset(ref UInt32 x_offset)
        {
            //Check x_offset
            uint remainder = x_offset % _camera_info.CaptureSettings.sensor.roi_x_offset_mod;
            if (remainder != 0)
                x_offset -= remainder;

            if (!_accumulateCaptureSettingChanges)
            {
                //Check MAXMIN limits
                if (x_offset > _camera_info.CaptureSettings.sensor.roi_x_offset_max)
                    x_offset = _camera_info.CaptureSettings.sensor.roi_x_offset_max;
                if (x_offset < _camera_info.CaptureSettings.sensor.roi_x_offset_min)
                    x_offset = _camera_info.CaptureSettings.sensor.roi_x_offset_min;
            }
        }

        /// <summary>
        /// Y counterpart of ValidateRoiXOffset, using the roi_y_offset mod and limits.
        /// </summary>
        private void ValidateRoiYOffset(ref UInt32 y_offset)
        {
            //Check y_offset
            uint remainder = y_offset % _camera_info.CaptureSettings.sensor.roi_y_offset_mod;
            if (remainder != 0)
                y_offset -= remainder;

            if (!_accumulateCaptureSettingChanges)
            {
                //Check MAXMIN limits
                if (y_offset > _camera_info.CaptureSettings.sensor.roi_y_offset_max)
                    y_offset = _camera_info.CaptureSettings.sensor.roi_y_offset_max;
                if (y_offset < _camera_info.CaptureSettings.sensor.roi_y_offset_min)
                    y_offset = _camera_info.CaptureSettings.sensor.roi_y_offset_min;
            }
        }

        /// <summary>
        /// A plain flag with no queueing; while it is true, PreserveRecordingLength returns without
        /// saving anything.
        /// </summary>
        public bool AutoSettings
        {
            get { return _autoSettings; }
            set 
            { 
                _autoSettings = value; 
            }
        }

        /// <summary>
        /// The getter reports the applied value, while the setter only queues the change. Reading
        /// straight after a set therefore returns the old value until
        /// SetEnablePreserveRecordingLength has run.
        /// </summary>
        public bool EnablePreserveRecordingLength
        {
            get { return _enablePreserveRecordingLength; }
            set 
            {
                LogString(string.Format("FastecShim - enqueue EnablePreserveRecordingLength value = {0} (_operationQueue.Count = {1})"
                            , value, _operationQueue.Count)
                );
                LogFlush();
                _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.EnablePreserveRecordingLength,
                                                                        value, null));
            }
        }

        /// <summary>
        /// Applies a queued EnablePreserveRecordingLength item, whose value must be a boxed bool,
        /// and logs only when the value actually changes.
        /// </summary>
        private void SetEnablePreserveRecordingLength(FastecQueuedCaptureSetting qcs)
        {
            if ((qcs.Parameter != FastecQueuedCaptureParameter.EnablePreserveRecordingLength)
    || !(qcs.Value is bool))
            {
                LogAndThrow(new Exception("FastecShim.SetEnablePreserveRecordingLength - invalid FastecQueuedCaptureParameter"));
                return;
            }
            bool value = (bool)qcs.Value;
            if (_enablePreserveRecordingLength != value)
            {
                LogString(string.Format("FastecShim.SetEnablePreserveRecordingLength -> {0}", value));
                LogFlush();
                _enablePreserveRecordingLength = value;
            }

            // Live restart waits until the queue has drained. When this item is the last one,
            // LiveStart runs if _restartLive is set, LiveEnable runs if either flag is set, and
            // both flags are cleared. If items are still queued, the flags are left as they are.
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
        }

        /// <summary>
        /// Reads and writes _camera_info directly rather than through the queue, so a change takes
        /// effect at once, even for a RecoverRecordingLength that is already pending.
        /// </summary>
        public enRecLengthPreserve RecordingLengthPreserveMethod
        {
            get { return _camera_info.UserPreserveRecordingLength; }
            set { _camera_info.UserPreserveRecordingLength = value; }
        }

        /// <summary>
        /// Saves the current recording and pre-trigger lengths before SetWidth, SetHeight or
        /// SetBitsPerPixel applies new settings, so RecoverRecordingLength can rebuild the frame
        /// counts later. It does nothing unless preservation is enabled, AutoSettings is off, the
        /// method is not None and no earlier save is still pending.
        /// </summary>
        private void PreserveRecordingLength(bool accumulated = false)
        {
            if (!_enablePreserveRecordingLength)
            {
                LogString("FastecShim.PreserveRecordingLength - _enablePreserveRecordingLength = false.  Returning");
                LogFlush();
                return;
            }
            if (_autoSettings)
            {
                LogString("FastecShim.PreserveRecordingLength - _autoSettings = true.  Returning");
                LogFlush();
                return;
            }
            if (_camera_info.UserPreserveRecordingLength == enRecLengthPreserve.None)
            {
                LogString("FastecShim.PreserveRecordingLength - UserPreserveRecordingLength == None.  Returning");
                LogFlush();
                return;
            }
            // _recoverRecordingLength stays true until RecoverRecordingLength runs. Several
            // changes in a row therefore keep the lengths measured before the first of them.
            if (!_autoSettings && !_recoverRecordingLength)
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                
                if ((_camera_info.UserPreserveRecordingLength == enRecLengthPreserve.Time))// time
                {
                    // these are relative to the current fps  and  recoverrecordinglengthframes assumes the current fps will still be in effect
                    float rate = (float)_camera_info.CaptureSettings.record.rate / (float)_camera_info.CaptureSettings.record.rate_divisor;
                    // Time mode stores seconds at the current rate. Rate 1000 with rate_divisor 1
                    // and 5000 UserRecordingFrames gives 5 seconds. The frame fields are zeroed,
                    // so recovery uses only the seconds.
                    _recoverRecordingLength_seconds = _camera_info.UserRecordingFrames / rate;
                    _recoverRecordingLength_frames = 0;
                    _recoverPreTriggerLength_seconds = _camera_info.UserPreTriggerFrames / rate;
                    _recoverPreTriggerLength_frames = 0;

                    LogString("FastecShim.PreserveRecordingLength seconds: rec = " + _recoverRecordingLength_seconds
                                    + " ptg = " + _recoverPreTriggerLength_seconds);
                }
                else if (_camera_info.UserPreserveRecordingLength == enRecLengthPreserve.Frames)
                {
                    // Frames mode keeps the counts unchanged and zeroes the seconds.
                    _recoverRecordingLength_frames = _camera_info.UserRecordingFrames;
                    _recoverRecordingLength_seconds = 0;
                    _recoverPreTriggerLength_frames = _camera_info.UserPreTriggerFrames;
                    _recoverPreTriggerLength_seconds = 0;
                    LogString("FastecShim.PreserveRecordingLength frames = " + _recoverRecordingLength_frames);
                }

                LogString(string.Format("FastecShim.PreserveRecordingLength - _recoverRecordingLength -> true  _recoverRecordingLengthAccumulated -> {0}", accumulated));
                LogFlush();
                _recoverRecordingLength = true;
                // The accumulated flag is stored with the pending state; every caller here passes
                // false.
                _recoverRecordingLengthAccumulated = accumulated;
            }
        }

        /// <summary>
        /// Rebuilds the frame counts saved by PreserveRecordingLength and returns at once if
        /// nothing is pending. The pending flags are cleared before any work, so a failure later in
        /// the method does not leave the save pending.
        /// </summary>
        public void RecoverRecordingLength()
        {
            if (!_recoverRecordingLength)
                return;
            LogString("FastecShim.RecoverRecordingLength - _recoverRecordingLength -> false");
            LogFlush();
            _recoverRecordingLength = false;
            _recoverRecordingLengthAccumulated = false;

            // Settings are always refetched here, not only when marked invalid, so Time mode
            // converts with the rate now in effect.
            GetCaptureSettings();
            uint recordingFrames, pretriggerFrames;
            if (_camera_info.UserPreserveRecordingLength == enRecLengthPreserve.Time)
            {
                // These values are relative to fraes_per_second
                float rate = (float)_camera_info.CaptureSettings.record.rate / (float)_camera_info.CaptureSettings.record.rate_divisor;
                // Example: 5 seconds saved at 1000 fps, now at rate 2000 with divisor 1, gives
                // 10000 recording frames. Halves round to even.
                recordingFrames = (uint)Math.Round(rate * _recoverRecordingLength_seconds);
                pretriggerFrames = (uint)Math.Round(rate * _recoverPreTriggerLength_seconds);
            }
            else if (_camera_info.UserPreserveRecordingLength == enRecLengthPreserve.Frames)
            {
                recordingFrames = _recoverRecordingLength_frames;
                pretriggerFrames = _recoverPreTriggerLength_frames;
            }
            else
            {
                // This branch is reached when the method is neither Time nor Frames at recovery,
                // for example after RecordingLengthPreserveMethod was set to None following the
                // save. The user's current counts are then used unchanged.
                recordingFrames = _camera_info.UserRecordingFrames;
                pretriggerFrames = _camera_info.UserPreTriggerFrames;
            }
            // ValidateRecordingFrames receives both counts by reference before InitRecordingFrames
            // applies them, so any adjustment it makes is what gets applied.
            ValidateRecordingFrames(ref recordingFrames, ref pretriggerFrames);

            LogString(string.Format("FastecShim.RecoverRecordingLength - calling InitRecordingFrames  recFrames = {0}  ptgFrames = {1}", recordingFrames, pretriggerFrames));
            LogFlush();
            InitRecordingFrames(recordingFrames, pretriggerFrames);
        }

        /// <summary>
        /// Returns the applied ROI width from the cache, cast to UInt16. The setter only queues, so
        /// the getter shows the old width until SetWidth has run.
        /// </summary>
        public UInt16 Width
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_width;
                return result;
            }
            set
            {
                LogString(string.Format("FastecShim - enqueue Width value = {0} (_operationQueue.Count = {1})"
                                                , value, _operationQueue.Count)
                );
                LogFlush();
                _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.Width,
                                                                        value, null));
            }
        }

        /// <summary>
        /// Processes a queued width, which must be a boxed UInt16, and validates it with
        /// ValidateRoiWidth. A width that differs from the applied one is either stored in
        /// _acc_capture_settings, with no notification and no recording-length save, or applied at
        /// once after PreserveRecordingLength and NotifyReconfiguring. An unchanged width that
        /// differs from the request raises NotifySetupChanged, and one equal to the request does
        /// nothing.
        /// </summary>
        private void SetWidth(FastecQueuedCaptureSetting qcs)
        {
            if (qcs.Parameter != FastecQueuedCaptureParameter.Width || !(qcs.Value is UInt16))
            {
                LogAndThrow(new Exception("FastecShim.SetWidth - invalid FastecQueuedCaptureParameter"));
                return;
            }
            UInt16 value = (UInt16)qcs.Value;

            // The validator reads sensor limits from the cache, so stale settings are refetched
            // before validation.
            if (!_camera_info.CaptureSettingsValid)
                GetCaptureSettings();
            // Validate the width value
            var w = (uint)value;
            ValidateRoiWidth(ref w);

            // The comparison is against the applied width, not the accumulated one. A later
            // accumulated request equal to the live width therefore leaves any earlier accumulated
            // width in place.
            if (w != _camera_info.CaptureSettings.sensor.roi_width)
            {
                if (_accumulateCaptureSettingChanges)
                {
                    _acc_capture_settings.sensor.roi_width = w;
                    _acc_capture_settings.sensor.roi_width_flags = 2u;
                    _acc_capture_settings.sensor.flags = 2u;
                    _acc_capture_settings.flags = 2u;
                    return;
                }
                else
                {
                    // The lengths are captured before the new structure is applied, while the old
                    // settings still hold.
                    PreserveRecordingLength(false);
                    FastecImaging.Fastec.FI_CAPTURE_SETTINGS captureSettings = InitializeCaptureSettings();
                    captureSettings.sensor.roi_width = w;
                    captureSettings.sensor.roi_width_flags = 2u;
                    captureSettings.sensor.flags = 2u;
                    captureSettings.flags = 2u;

                    LogString("FastecShim.SetWidth - calling NotifyReconfiguring");
                    LogFlush();
                    NotifyReconfiguring();
                    ImplementCaptureSettings(captureSettings, false);
                }
            }
            else if (w != value)
            {
                // Example: the current width is 1280 and 1283 is requested with step 4; it rounds
                // to 1280, which matches the camera, so only the client is told of the adjustment.
                NotifySetupChanged(FastecSettingType.Capture);  // if FastecShim has changed the resolution, let the client know
            }
        }

        public UInt16 Height
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_height;
                return result;
            }
            set
            {
                LogString(string.Format("FastecShim - enqueue Height value = {0} (_operationQueue.Count = {1})"
                                                , value, _operationQueue.Count)
                );
                LogFlush();
                _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.Height,
                                                                        value, null));
            }
        }

        /// <summary>
        /// Same flow as SetWidth, but for roi_height, using ValidateRoiHeight and saving the
        /// recording length before a direct change.
        /// </summary>
        private void SetHeight(FastecQueuedCaptureSetting qcs)
        {
            if (qcs.Parameter != FastecQueuedCaptureParameter.Height || !(qcs.Value is UInt16))
            {
                LogAndThrow(new Exception("FastecShim.SetHeight - invalid FastecQueuedCaptureParameter"));
                return;
            }
            UInt16 value = (UInt16)qcs.Value;

            if (!_camera_info.CaptureSettingsValid)
                GetCaptureSettings();
            // Validate the height value
            var h = (uint)value;
            ValidateRoiHeight(ref h);

            if (h != _camera_info.CaptureSettings.sensor.roi_height)
            {
                if (_accumulateCaptureSettingChanges)
                {
                    _acc_capture_settings.sensor.roi_height = h;
                    _acc_capture_settings.sensor.roi_height_flags = 2u;
                    _acc_capture_settings.sensor.flags = 2u;
                    _acc_capture_settings.flags = 2u;
                    return;
                }
                else
                {
                    PreserveRecordingLength(false);
                    FastecImaging.Fastec.FI_CAPTURE_SETTINGS captureSettings = InitializeCaptureSettings();
                    captureSettings.sensor.roi_height = h;
                    captureSettings.sensor.roi_height_flags = 2u;
                    captureSettings.sensor.flags = 2u;
                    captureSettings.flags = 2u;

                    LogString("FastecShim.SetHeight - calling NotifyReconfiguring");
                    LogFlush();
                    NotifyReconfiguring();
                    ImplementCaptureSettings(captureSettings, false);
                }
            }
            else if (h != value)
            {
                NotifySetupChanged(FastecSettingType.Capture);  // if FastecShim has changed the resolution, let the client know
            }
        }

        /// <summary>
        /// Top maps to roi_y_offset and Left to roi_x_offset. Both setters queue in the same way as
        /// Width.
        /// </summary>
        public UInt16 Top
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_y_offset;
                return result;
            }
            set
            {
                LogString(string.Format("FastecShim - enqueue Top value = {0} (_operationQueue.Count = {1})"
                                                , value, _operationQueue.Count)
                );
                LogFlush();
                _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.Top,
                                                                        value, null));
            }
        }

        /// <summary>
        /// Same flow as SetWidth, but for roi_y_offset; no PreserveRecordingLength call is made
        /// before an offset change.
        /// </summary>
        private void SetTop(FastecQueuedCaptureSetting qcs)
        {
            if (qcs.Parameter != FastecQueuedCaptureParameter.Top || !(qcs.Value is UInt16))
            {
                LogAndThrow(new Exception("FastecShim.SetTop - invalid FastecQueuedCaptureParameter"));
                return;
            }
            UInt16 value = (UInt16)qcs.Value;

            if (!_camera_info.CaptureSettingsValid)
                GetCaptureSettings();
            // Validate the top value
            var t = (uint)value;
            ValidateRoiYOffset(ref t);

            if (t != _camera_info.CaptureSettings.sensor.roi_y_offset)
            {
                if (_accumulateCaptureSettingChanges)
                {
                    _acc_capture_settings.sensor.roi_y_offset = t;
                    _acc_capture_settings.sensor.roi_y_offset_flags = 2u;
                    _acc_capture_settings.sensor.flags = 2u;
                    _acc_capture_settings.flags = 2u;
                    return;
                }
                else
                {
                    FastecImaging.Fastec.FI_CAPTURE_SETTINGS captureSettings = InitializeCaptureSettings();
                    captureSettings.sensor.roi_y_offset = t;
                    captureSettings.sensor.roi_y_offset_flags = 2u;
                    captureSettings.sensor.flags = 2u;
                    captureSettings.flags = 2u;

                    LogString("FastecShim.SetTop - calling NotifyReconfiguring");
                    LogFlush();
                    NotifyReconfiguring();
                    ImplementCaptureSettings(captureSettings, false);
                }
            }
            else if (t != value)
            {
                NotifySetupChanged(FastecSettingType.Capture);  // if FastecShim has changed the resolution, let the client know
            }
        }

        public UInt16 Left
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_x_offset;
                return result;
            }
            set
            {
                LogString(string.Format("FastecShim - enqueue Left value = {0} (_operationQueue.Count = {1})"
                                                , value, _operationQueue.Count)
                );
                LogFlush();
                _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.Left,
                                                                        value, null));
            }
        }

        /// <summary>
        /// Same flow as SetTop, but for roi_x_offset, validated by ValidateRoiXOffset.
        /// </summary>
        private void SetLeft(FastecQueuedCaptureSetting qcs)
        {
            if (qcs.Parameter != FastecQueuedCaptureParameter.Left || !(qcs.Value is UInt16))
            {
                LogAndThrow(new Exception("FastecShim.SetLeft - invalid FastecQueuedCaptureParameter"));
                return;
            }
            UInt16 value = (UInt16)qcs.Value;

            if (!_camera_info.CaptureSettingsValid)
                GetCaptureSettings();
            // Validate the left value
            var l = (uint)value;
            ValidateRoiXOffset(ref l);

            if (l != _camera_info.CaptureSettings.sensor.roi_x_offset)
            {
                if (_accumulateCaptureSettingChanges)
                {
                    _acc_capture_settings.sensor.roi_x_offset = l;
                    _acc_capture_settings.sensor.roi_x_offset_flags = 2u;
                    _acc_capture_settings.sensor.flags = 2u;
                    _acc_capture_settings.flags = 2u;
                    return;
                }
                else
                {
                    FastecImaging.Fastec.FI_CAPTURE_SETTINGS captureSettings = InitializeCaptureSettings();
                    captureSettings.sensor.roi_x_offset = l;
                    captureSettings.sensor.roi_x_offset_flags = 2u;
                    captureSettings.sensor.flags = 2u;
                    captureSettings.flags = 2u;

                    LogString("FastecShim.SetLeft - calling NotifyReconfiguring");
                    LogFlush();
                    NotifyReconfiguring();
                    ImplementCaptureSettings(captureSettings, false);
                }
            }
            else if (l != value)
            {
                NotifySetupChanged(FastecSettingType.Capture);  // if FastecShim has changed the resolution, let the client know
            }
        }

        /// <summary>
        /// These Max and Min getters report the sensor limits that ValidateRoiWidth and
        /// ValidateRoiHeight clamp to outside accumulation.
        /// </summary>
        public UInt16 MaxWidth
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_width_max;
                return result;
            }
        }

        public UInt16 MinWidth
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_width_min;
                return result;
            }
        }

        public UInt16 MaxHeight
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_height_max;
                return result;
            }
        }

        public UInt16 MinHeight
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_height_min;
                return result;
            }

        }

        #region ICameraProperties Members


        /// <summary>
        /// Reports the same step, at least 4, that ValidateRoiWidth enforces, so a width that is a
        /// multiple of it survives the rounding unchanged.
        /// </summary>
        public UInt16 ImageSizeStepX
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();

                //Need step size (mod factor) for at least 4
                var step_x = Math.Max(4, _camera_info.CaptureSettings.sensor.roi_width_mod);
                var result = (ushort)step_x;

                return result;
            }
        }

        /// <summary>
        /// Height step, with the same floor of 4 that ValidateRoiHeight uses.
        /// </summary>
        public UInt16 ImageSizeStepY
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();

                //Need step size (mod factor) for at least 4
                var step_y = Math.Max(4, _camera_info.CaptureSettings.sensor.roi_height_mod);
                var result = (ushort)step_y;

                return result;
            }
        }

        /// <summary>
        /// Offset limits and steps are passed through as the sensor reports them. Unlike the size
        /// steps, the offset steps have no floor of 4, matching ValidateRoiXOffset and
        /// ValidateRoiYOffset.
        /// </summary>
        public UInt16 ImageOffsetMaxX
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_x_offset_max;
                return result;
            }
        }

        public UInt16 ImageOffsetMinX
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_x_offset_min;
                return result;
            }
        }

        /// <summary>
        /// A client that aligns offsets to this step gets offsets that the rounding in
        /// ValidateRoiXOffset leaves unchanged.
        /// </summary>
        public UInt16 ImageOffsetStepX
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_x_offset_mod;
                return result;
            }
        }

        public UInt16 ImageOffsetMaxY
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_y_offset_max;
                return result;
            }
        }

        public UInt16 ImageOffsetMinY
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_y_offset_min;
                return result;
            }
        }

        public UInt16 ImageOffsetStepY
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();
                var result = (UInt16)_camera_info.CaptureSettings.sensor.roi_y_offset_mod;
                return result;
            }
        }

        /// <summary>
        /// Derived from BitsPerPixel, so a 10-bit mode reads as Unknown and an unrecognised
        /// bit_mode throws from the BitsPerPixel getter. The setter goes through the BitsPerPixel
        /// setter and is therefore queued. Only Monochrome12 and Monochrome8 are accepted; any
        /// other value throws at once instead of being queued.
        /// </summary>
        public enImageFormat ImageFormat
        {
            get
            {
                if (BitsPerPixel == 12)
                {
                    return enImageFormat.Monochrome12;
                }
                else if (BitsPerPixel == 8)
                {
                    return enImageFormat.Monochrome8;
                }
                else
                {
                    return enImageFormat.Unknown;
                }
            }
            set
            {
                if (value == enImageFormat.Monochrome12)
                {
                    BitsPerPixel = 12;
                }
                else if (value == enImageFormat.Monochrome8)
                {
                    BitsPerPixel = 8;
                }
                else
                {
                    LogString("FastecShim.ImageFormat.set - Unsupported enImageFormat value specified");
                    throw new Exception("FastecShim.ImageFormat.set - Unsupported enImageFormat value specified");
                }
            }
        }

        /// <summary>
        /// The getter maps the single bit in bit_mode to a depth: 256 gives 12 bits, 1, 2, 4, 8 and
        /// 16 give 8 bits, and 32, 64 and 128 give 10 bits. Any other value, including a
        /// combination of bits, goes to LogAndThrow.
        /// </summary>
        public UInt16 BitsPerPixel
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();

                var result = _camera_info.CaptureSettings.sensor.bit_mode;
                switch (result)
                {
                    case 256:
                        return (UInt16)12;

                    case 1:
                    case 2:
                    case 4:
                    case 8:
                    case 16:
                        return (UInt16)8;

                    case 32:
                    case 64:
                    case 128:
                        return (UInt16)10;

                    default:
                        LogAndThrow(new Exception("FastecShim.BitsPerPixel.get - Unrecognized bit_mode"));
                        break;
                }
                return (UInt16)0;
            }
            // The value is boxed as UInt16 here, which is the type SetBitsPerPixel checks for.
            set
            {
                LogString(string.Format("FastecShim - enqueue BitsPerPixel value = {0} (_operationQueue.Count = {1})"
                                                , value, _operationQueue.Count)
                );
                LogFlush();
                _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.BitsPerPixel,
                                                                        value, null));
            }
        }

        /// <summary>
        /// Processes a queued bit depth. Only 8 and 12 are accepted, mapped to bit_mode 16 and 256,
        /// which the getter reads back as 8 and 12 bits. There is no accumulate branch, so a change
        /// is always applied at once after PreserveRecordingLength, and an unchanged mode produces
        /// no notification.
        /// </summary>
        private void SetBitsPerPixel(FastecQueuedCaptureSetting qcs)
        {
            if (qcs.Parameter != FastecQueuedCaptureParameter.BitsPerPixel || !(qcs.Value is UInt16))
            {
                LogAndThrow(new Exception("FastecShim.SetBitsPerPixel - invalid FastecQueuedCaptureParameter"));
                return;
            }
            UInt16 value = (UInt16)qcs.Value;

            if (!_camera_info.CaptureSettingsValid)
                GetCaptureSettings();

            UInt32 bm = 0;
            switch (value)
            {
                case 8: bm = 16u; break;
                case 12: bm = 256u; break;
                default: LogAndThrow(new Exception("FastecShim.SetBitsPerPixel - Unsupported value")); break;
            }

            // bit_mode_capable is tested as a bitmask. If the chosen mode is unsupported and
            // _FCL_Test_AllowLUXSensor is set, the request becomes mode 4, which the getter
            // reports as 8 bits whether 8 or 12 was asked for. The capability test is then
            // repeated.
            if ((bm & _camera_info.CaptureSettings.sensor.bit_mode_capable) == 0)
            {
                if (_FCL_Test_AllowLUXSensor)
                    bm = 4u;
                if ((bm & _camera_info.CaptureSettings.sensor.bit_mode_capable) == 0)
                {
                    LogAndThrow(new Exception("FastecShim.SetBitsPerPixel - Unsupported bit_mode for camera"));
                    return;
                }
            }

            if (bm != _camera_info.CaptureSettings.sensor.bit_mode)
            {
                PreserveRecordingLength(false);
                FastecImaging.Fastec.FI_CAPTURE_SETTINGS captureSettings = InitializeCaptureSettings();
                captureSettings.sensor.bit_mode = bm;
                captureSettings.sensor.bit_mode_flags = 2u;
                captureSettings.sensor.flags = 2u;
                captureSettings.flags = 2u;

                LogString("FastecShim.SetBitsPerPixel - calling NotifyReconfiguring");
                LogFlush();
                NotifyReconfiguring();
                ImplementCaptureSettings(captureSettings, false);
            }
        }

        #endregion ICameraProperties Members

        // #FastecProposed
        public UInt32 FPN_Mode
        {
            // Returns the raw fpn_mode from the cache. The setter queues a SetFPN_Mode item boxed
            // as UInt32, the type that handler checks for.
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                    GetCaptureSettings();

                return _camera_info.CaptureSettings.sensor.fpn_mode;
            }
            set
            {
                LogString(string.Format("FastecShim - enqueue FPN_Mode value = {0} (_operationQueue.Count = {1})"
                                                , value, _operationQueue.Count)
                );
                LogFlush();
                _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.FPN_Mode,
                                                                        value, null));
            }
        }

        /// <summary>
        /// Processes a queued FPN mode. It applies the substitution in the first condition, checks
        /// the result against the fpn_mode_capable bitmask, then follows the same accumulate, apply
        /// or notify flow as SetWidth, without a recording-length save.
        /// </summary>
        private void SetFPN_Mode(FastecQueuedCaptureSetting qcs)
        {
            if (qcs.Parameter != FastecQueuedCaptureParameter.FPN_Mode || !(qcs.Value is UInt32))
            {
                LogAndThrow(new Exception("FastecShim.SetFPN_Mode- invalid FastecQueuedCaptureParameter"));
                return;
            }
            UInt32 value = (UInt32)qcs.Value;

            if (!_camera_info.CaptureSettingsValid)
                GetCaptureSettings();

            UInt32 fm = value;

            if (fm == 2u  // value passed in was FPN_REMOVE  == 2,
                && _camera_info.CaptureSettings.sensor.fpn_mode == 4u   // The sensor is a Fastec LUX sensor  == 4,
                && _FCL_Test_AllowLUXSensor)
                fm = 4u;

            // The capability test runs after the substitution, so with the test flag set a request
            // for 2 passes if the camera supports 4. A value of 0 always fails it.
            if ((fm & _camera_info.CaptureSettings.sensor.fpn_mode_capable) == 0)
            {
                LogAndThrow(new Exception("FastecShim.SetFPN_Mode - Unsupported fpn_mode for camera"));
                return;
            }

            if (fm != _camera_info.CaptureSettings.sensor.fpn_mode)
            {
                if (_accumulateCaptureSettingChanges)
                {
                    _acc_capture_settings.sensor.fpn_mode = fm;
                    _acc_capture_settings.sensor.fpn_mode_flags = 2u;
                    _acc_capture_settings.sensor.flags = 2u;
                    _acc_capture_settings.flags = 2u;
                    return;
                }
                else
                {
                    FastecImaging.Fastec.FI_CAPTURE_SETTINGS captureSettings = InitializeCaptureSettings();
                    captureSettings.sensor.fpn_mode = fm;
                    captureSettings.sensor.fpn_mode_flags = 2u;
                    captureSettings.sensor.flags = 2u;
                    captureSettings.flags = 2u;

                    LogString("FastecShim.SetFPN - calling NotifyReconfiguring");
                    LogFlush();
                    NotifyReconfiguring();
                    ImplementCaptureSettings(captureSettings, false);
                }
            }
            else if (fm != value)
            {
                // Example: with the test flag on and the sensor already in mode 4, a request for 2
                // becomes 4, matches the current mode, and only the client is notified.
                NotifySetupChanged(FastecSettingType.Capture);  // if FastecShim has changed the FPN mode, let the client know
            }
        }

        /// <summary>
        /// Passes _camera_info.CameraInformation through without refetching capture settings.
        /// </summary>
        public FastecImaging.Fastec.FI_CAMERA_INFORMATION CameraInformation => _camera_info.CameraInformation;
    }
}
