/*
 * Turns camera-property requests for recording length, duration, shutter, analog gain, binning and
 * low light into FastecImaging capture-setting structures. Public setters and request methods only
 * enqueue a typed item on _operationQueue. The matching private Set/Do methods each take one such
 * item, check its parameter and value types, and read the cached camera state in _camera_info,
 * refreshing it when its Valid flag is false. They then clamp the request to the camera's reported
 * limits and either merge it into _acc_capture_settings or send a fresh settings structure through
 * ImplementCaptureSettings. Getters serve the cached values and refresh them on demand. Gain,
 * binning and low-light changes bracket their work with NotifyReconfiguring and keep the values
 * for a follow-up step in the _complete* fields.
 */
using FastecImaging;
using static FastecImaging.Fastec;
using Google.Protobuf.WellKnownTypes;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using LorraRex;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace MelvaLia
{
   /// <summary>
    /// This Shim is used to make the FASTEC native SDK more compatible with the QUAVIREX OCX for .NET, 
    /// which is used as a wrapper for our function enabled C++ DLL. Specifically, the shim
    /// was built to make the new Starling-based FastecImaging interface compatible.
    /// /// </summary>
   /// <remarks>
    /// This Shim assumes a single Fastec camera is connected. Multiple cameras are not supported.
   /// </remarks>
   public sealed partial class FastecShim : ICameraProperties
   {

      #region InitRecordingFrames


      /// <summary>
      /// Applies a queued recording-length request: Value is the post-trigger frame count and
      /// Value2 the pre-trigger count, both uint. The total is padded, clamped to the camera range,
      /// and sent only when it differs from the current user total or the request is forced.
      /// </summary>
      private void SetRecordingFrames(FastecQueuedCaptureSetting qcs)
      {
         // Rejects any item that is not one of the two recording-frame parameters, or whose values
         // are not both boxed uint; an int or float value fails this check even if numerically
         // valid.
         if ((qcs.Parameter != FastecQueuedCaptureParameter.RecordingFrames && qcs.Parameter != FastecQueuedCaptureParameter.RecordingFramesForce) 
                                                              || !(qcs.Value is uint) || !(qcs.Value2 is uint))
         {
            this.LogAndThrow(new Exception("FastecShim.SetRecordingFrames - invalid FastecQueuedCaptureParameter"));
            return;
         }

         if (qcs.Parameter == FastecQueuedCaptureParameter.RecordingFramesForce)
            _camera_info.CaptureSettingsValid = false;  // Force updating the capture settings
                                                        // even if the requested parameters equal
                                                        // the current values.

         uint frames = (uint)qcs.Value;
         // Value2 is treated as the pre-trigger frame count; it goes into the total length and,
         // with auto settings on, also becomes the trigger position.
         uint ptgFrames = (uint)qcs.Value2;

         this.LogString(string.Format("FastecShim.SetRecordingFrames ({0}) - frames = {1} ptgFrames = {2}", qcs.Parameter, frames, ptgFrames));
         this.LogFlush();

         // Reset on every call so padding left over from an earlier request never carries into
         // this total.
         _reqPostTriggerFramesNonUser = 0;

         // Pads the post-trigger part up to 10 frames with non-user frames, e.g. frames = 4 gives
         // _reqPostTriggerFramesNonUser = 6; frames of 10 or more add no padding.
         if (frames < 10)
         {
            _reqPostTriggerFramesNonUser = 10 - frames;
            this.LogString(string.Format("FastecShim.SetRecordingFrames - _reqPostTriggerFramesNonUser -> {0} ", _reqPostTriggerFramesNonUser));
            this.LogFlush();
         }

         // Called without checking CaptureSettingsValid, so length_max below comes from a fresh
         // read even when the cache is marked valid.
         GetCaptureSettings();

         // Example: frames 4, ptgFrames 100, padding 6 gives len = 110.
         uint len = frames + ptgFrames + _reqPostTriggerFramesNonUser;

         // Caps the total at the camera's record.length_max; with length_max = 100 the 110 above
         // becomes 100, and the pre-trigger count is not reduced to match.
         if (len > _camera_info.CaptureSettings.record.length_max)
         {
            this.LogString(string.Format("FastecShim.SetRecordingFrames - requested length {0} reduced to record.legth_max {1})", len, _camera_info.CaptureSettings.record.length_max));
            this.LogFlush();

            len = _camera_info.CaptureSettings.record.length_max;
         }

         // The trigger position is the pre-trigger count only when _autoSettings is on; otherwise
         // it is 0.
         uint trigger = (uint)(_autoSettings ? ptgFrames : 0);

         // The minimum is applied after the maximum, so if _minRecordingFrames ever exceeds
         // length_max the minimum wins.
         if (len < _minRecordingFrames)
         {
            len = _minRecordingFrames;
         }

         // Skips the camera update when the clamped length already equals UserTotalFrames, unless
         // the Force parameter was used; length and trigger are always sent together.
         if (len != _camera_info.UserTotalFrames || qcs.Parameter == FastecQueuedCaptureParameter.RecordingFramesForce)
         {
            this.LogString(string.Format("FastecShim.SetRecordingFrames - length --> {0}", len));
            this.LogFlush();

            // In accumulate mode the values and their SET flags are only merged into
            // _acc_capture_settings, and the live-image restart below is not attempted here.
            if (_accumulateCaptureSettingChanges)
            {
               _acc_capture_settings.record.length = len;
               _acc_capture_settings.record.length_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               _acc_capture_settings.record.trigger = trigger;
               _acc_capture_settings.record.trigger_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               _acc_capture_settings.record.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
               _acc_capture_settings.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
            }
            else
            {
               // A fresh structure from InitializeCaptureSettings carries only the fields flagged
               // SET here, so only record length and trigger are requested.
               FI_CAPTURE_SETTINGS cs = InitializeCaptureSettings();
               cs.record.length = len;
               cs.record.length_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               cs.record.trigger = trigger;
               cs.record.trigger_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               cs.record.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
               cs.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               // The second argument is passed as false here, the same as in every other call in
               // this file.
               ImplementCaptureSettings(cs, false);

               if (_operationQueue.IsEmpty)  // We've reached the end of the operation queue:
               { // Restart the live image, if appropriate:
                  if (_restartLive) LiveStart();

                  if (_restartLive || _reenableLive) LiveEnable();

                  // Both live flags are cleared once the queue is drained so the restart happens
                  // only once per batch of queued operations.
                  _reenableLive = false;
                  _restartLive = false;
               }
            }
         }

         // The user's frame counts are stored even when the camera update was skipped, so they
         // reflect the request rather than the clamped length.
         _camera_info.UserRecordingFrames = frames;
         _camera_info.UserPreTriggerFrames = ptgFrames;

         if (qcs.Parameter == FastecQueuedCaptureParameter.RecordingFramesForce)
            _camera_info.CaptureSettingsValid = false;  // Force updating the capture settings
                                                        // next time they're requested.

         this.NotifySetupChanged(FastecSettingType.Capture);
      }

      #region RecordingFramesMax
      /// <summary>
      /// Refreshes the cached capture settings only when they are marked invalid, then reports
      /// record.length_max.
      /// </summary>
      public uint RecordingFramesMax
      {
         get
         {
            if (!_camera_info.CaptureSettingsValid)
               GetCaptureSettings();

            return _camera_info.CaptureSettings.record.length_max;
         }
      }
      #endregion
      #region RecordingFramesMin
      /// <summary>
      /// Returns the lower bound that SetRecordingFrames and SetDuration apply to the total length.
      /// </summary>
      public uint RecordingFramesMin => _minRecordingFrames;
      #endregion
      #region DurationPreference
      public enAcquisitionType DurationPreference { get; set; }
      #endregion

      /// <summary>
      /// Enqueues a duration request in seconds; postTrigger goes into Value and preTrigger into
      /// Value2, and SetDuration converts both to frames later.
      /// </summary>
      public void Duration(float postTrigger, float preTrigger)
      {
         this.LogString(string.Format("FastecShim.InitRecordingFrames - enqueue Duration  postTrigger = {0} preTrigger = {1} (_operationQueue.Count = {2})", postTrigger, preTrigger, _operationQueue.Count));
         this.LogFlush();

         _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.Duration, postTrigger, preTrigger));
      }

      /// <summary>
      /// Same flow as SetRecordingFrames, but it takes post- and pre-trigger times in seconds as
      /// boxed floats and converts them to frames with the current frame rate.
      /// </summary>
      private void SetDuration(FastecQueuedCaptureSetting qcs)
      {
         if (qcs.Parameter != FastecQueuedCaptureParameter.Duration || !(qcs.Value is float) || !(qcs.Value2 is float))
         {
            this.LogAndThrow(new Exception("FastecShim.SetDurations - invalid FastecQueuedCaptureParameter"));
            return;
         }

         // The frame rate used below must come from the cached capture settings, so they are
         // loaded first if marked invalid.
         if (!_camera_info.CaptureSettingsValid)
            GetCaptureSettings();

         float postSec = (float)qcs.Value;
         float preSec = (float)qcs.Value2;

         this.LogString(string.Format("FastecShim.SetDuration ({0}) - preSec = {1} postSec = {2}", qcs.Parameter, preSec, postSec));
         this.LogFlush();

         // Frame rate is rate / rate_divisor; e.g. rate 2000 and divisor 2 give 1000 fps, so
         // postSec 0.005 rounds to 5 frames and preSec 0.1 to 100 frames.
         float frate = (float)_camera_info.CaptureSettings.record.rate / (float)_camera_info.CaptureSettings.record.rate_divisor;
         uint postFrames = (uint)Math.Round(frate * postSec);
         uint preFrames = (uint)Math.Round(frate * preSec);
         // Unlike SetRecordingFrames, the trigger position here is always the pre-trigger frame
         // count, independent of _autoSettings.
         uint trigger = preFrames;

         _reqPostTriggerFramesNonUser = 0;

         // Same 10-frame post-trigger padding as SetRecordingFrames; the 5 post-trigger frames
         // above would get 5 padding frames.
         if (postFrames < 10)
         {
            _reqPostTriggerFramesNonUser = 10 - postFrames;
            this.LogString(string.Format("FastecShim.SetDuration - _reqPostTriggerFramesNonUser -> {0} ", _reqPostTriggerFramesNonUser));
            this.LogFlush();
         }

         // Read again unconditionally so length_max is current before clamping.
         GetCaptureSettings();

         // Continuing the example: 5 + 100 + 5 gives len = 110 before clamping to length_max and
         // then to _minRecordingFrames.
         uint len = postFrames + preFrames + _reqPostTriggerFramesNonUser;

         if (len > _camera_info.CaptureSettings.record.length_max)
         {
            this.LogString(string.Format("FastecShim.SetDuration - requested length {0} reduced to record.legth_max {1})", len, _camera_info.CaptureSettings.record.length_max));
            this.LogFlush();

            len = _camera_info.CaptureSettings.record.length_max;
         }

         uint capturetype_is_triggered = trigger;

         // Minimum applied after the maximum, as in SetRecordingFrames.
         if (len < _minRecordingFrames)
         {
            len = _minRecordingFrames;
         }

         // The update is sent only when the clamped length differs from UserTotalFrames.
         if (len != _camera_info.UserTotalFrames || qcs.Parameter == FastecQueuedCaptureParameter.RecordingFramesForce)
         {
            this.LogString(string.Format("FastecShim.SetDuration - length -> {0}  trigger -> {1}", len, capturetype_is_triggered));
            this.LogFlush();

            // Accumulate mode merges length and trigger into _acc_capture_settings; otherwise they
            // are sent immediately and, once the queue is empty, live view is restarted or
            // re-enabled as flagged.
            if (_accumulateCaptureSettingChanges)
            {
               _acc_capture_settings.record.length = len;
               _acc_capture_settings.record.length_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               _acc_capture_settings.record.trigger = capturetype_is_triggered;
               _acc_capture_settings.record.trigger_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               _acc_capture_settings.record.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
               _acc_capture_settings.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
            }
            else
            {
               FI_CAPTURE_SETTINGS cs = InitializeCaptureSettings();
               cs.record.length = len;
               cs.record.length_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               cs.record.trigger = capturetype_is_triggered;
               cs.record.trigger_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               cs.record.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
               cs.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               ImplementCaptureSettings(cs, false);

               if (_operationQueue.IsEmpty)  // We've reached the end of the operation queue:
               { // Restart the live image, if appropriate:
                  if (_restartLive)
                     LiveStart();

                  if (_restartLive || _reenableLive)
                     LiveEnable();

                  _reenableLive = false;
                  _restartLive = false;
               }
            }
         }

         _camera_info.UserRecordingFrames = postFrames; // assumes: there is NO user-controlled post-trigger frame count
         _camera_info.UserPreTriggerFrames = preFrames;

         _camera_info.CaptureSettingsValid = false;  // Force updating (both) next time they're requested.

         this.NotifySetupChanged(FastecSettingType.Capture);
      }

      #endregion

      #region Shutter

      /// <summary>
      /// Exposure in the camera's own exposure units, read from the cached capture settings and
      /// refreshed when they are marked invalid.
      /// </summary>
      public float Shutter
      {
         get
         {
            if (!_camera_info.CaptureSettingsValid)  // Must do this because user can change
               GetCaptureSettings();                 // shutter setting directly with FASTEC
                                                     // Advanced Settings control.

            return _camera_info.CaptureSettings.exposure.exposure;
         }

         // Only enqueues the request; the value is not validated or clamped until SetShutter
         // handles the queued item.
         set
         {
            this.LogString(string.Format("FastecShim - enqueue Shutter value = {0} (_operationQueue.Count = {1})", value, _operationQueue.Count));
            this.LogFlush();

            _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.Shutter, value, null));
         }
      }

      /// <summary>
      /// Applies a queued shutter value (boxed float): truncates it to an integer, rounds it down
      /// to a multiple of exposure_mod, clamps it to [exposure_min, exposure_max] and sends it only
      /// if it differs from the current exposure.
      /// </summary>
      public void SetShutter(FastecQueuedCaptureSetting qcs)
      {
         if (qcs.Parameter != FastecQueuedCaptureParameter.Shutter || !(qcs.Value is float))
         {
            this.LogAndThrow(new Exception("FastecShim.SetShutter - invalid FastecQueuedCaptureParameter"));
            return;
         }

         float value = (float)qcs.Value;

         if (!_camera_info.CaptureSettingsValid)
            GetCaptureSettings();

         // The cast truncates toward zero, so 1234.9 becomes 1234.
         uint shutter = (uint)value;

         // Modify shutter value to conform to segmentation and bounds...
         uint m = shutter % _camera_info.CaptureSettings.exposure.exposure_mod;
         // Rounds down to the exposure step, e.g. 1234 with exposure_mod 10 leaves m = 4 and
         // becomes 1230.
         if (m != 0) shutter -= m;

         // Bounds are applied after the step rounding, so the result equals exposure_max or
         // exposure_min exactly when clamped, whether or not those bounds fall on a step.
         if (shutter > _camera_info.CaptureSettings.exposure.exposure_max) shutter = _camera_info.CaptureSettings.exposure.exposure_max;
         if (shutter < _camera_info.CaptureSettings.exposure.exposure_min) shutter = _camera_info.CaptureSettings.exposure.exposure_min;

         // No request is sent when the adjusted value already matches the current exposure.
         if (shutter != _camera_info.CaptureSettings.exposure.exposure)
         {
            // In accumulate mode only the exposure fields of _acc_capture_settings are set and
            // flagged.
            if (_accumulateCaptureSettingChanges)
            {
               _acc_capture_settings.exposure.exposure = shutter;
               _acc_capture_settings.exposure.exposure_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               _acc_capture_settings.exposure.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
               _acc_capture_settings.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
            }
            else
            {
               // Otherwise a fresh structure with only the exposure fields flagged is sent at
               // once.
               FI_CAPTURE_SETTINGS cs = InitializeCaptureSettings();
               cs.exposure.exposure = shutter;
               cs.exposure.exposure_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               cs.exposure.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
               cs.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               ImplementCaptureSettings(cs, false);
            }
         }

         // Subscribers are notified even when no change was sent.
         this.NotifySetupChanged(FastecSettingType.Capture);
      }

      #endregion

      #region Shutter Percentage

      /// <summary>
      /// Exposure as a percentage of the range exposure_min to exposure_max; SetShutterPercentage
      /// maps the other way.
      /// </summary>
      public float ShutterPercentage
      {
         get
         {
            if (!_camera_info.CaptureSettingsValid)  // Must do this because user can change
               GetCaptureSettings();                 // shutter setting directly with FASTEC
                                                     // Advanced Settings control.

            float percent = 100f * (float)(_camera_info.CaptureSettings.exposure.exposure - _camera_info.CaptureSettings.exposure.exposure_min) / (float)(_camera_info.CaptureSettings.exposure.exposure_max - _camera_info.CaptureSettings.exposure.exposure_min);
            // Example: exposure 500 with min 100 and max 900 gives 100 * 400 / 800 = 50; values
            // above 100 are capped, values below 0 are not.
            if (percent > 100f)
            { percent = 100f; }

            return percent;
         }

         // Only enqueues the percentage; conversion to exposure units happens in
         // SetShutterPercentage.
         set
         {
            this.LogString(string.Format("FastecShim - enqueue ShutterPercentage value = {0} (_operationQueue.Count = {1})", value, _operationQueue.Count));
            this.LogFlush();

            _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.ShutterPercentage, value, null));
         }
      }

      /// <summary>
      /// Converts a queued percentage into an exposure value, then applies the same step rounding,
      /// clamping and change check as SetShutter.
      /// </summary>
      private void SetShutterPercentage(FastecQueuedCaptureSetting qcs)
      {
         if (qcs.Parameter != FastecQueuedCaptureParameter.ShutterPercentage || !(qcs.Value is float))
         {
            this.LogAndThrow(new System.Exception("FastecShim.SetShutterPercentage - invalid FastecQueuedCaptureParameter"));
            return;
         }

         float pC = (float)qcs.Value;

         if (!_camera_info.CaptureSettingsValid)
            this.GetCaptureSettings();


         // Example: 25 % with exposure_min 100 and exposure_max 900 gives round(100 + 0.25 * 800)
         // = 300.
         uint shutter = (uint)(Math.Round(_camera_info.CaptureSettings.exposure.exposure_min + (pC / 100f) * (float)(_camera_info.CaptureSettings.exposure.exposure_max - _camera_info.CaptureSettings.exposure.exposure_min)));
         // Modify shutter value to conform to segmentation and bounds...
         uint m = (uint)shutter % _camera_info.CaptureSettings.exposure.exposure_mod;
         // The rounded result is then moved down to a multiple of exposure_mod, so the applied
         // exposure can read back as a slightly lower percentage.
         if (m != 0) shutter -= m;

         if (shutter > _camera_info.CaptureSettings.exposure.exposure_max) shutter = _camera_info.CaptureSettings.exposure.exposure_max;
         if (shutter < _camera_info.CaptureSettings.exposure.exposure_min) shutter = _camera_info.CaptureSettings.exposure.exposure_min;

         // Skips the camera update when the result equals the current exposure; notification still
         // follows.
         if (shutter != _camera_info.CaptureSettings.exposure.exposure)
         {
            this.LogString(string.Format("FastecShim.SetShutterPercentage - exposure --> {0}", shutter));
            this.LogFlush();

            // Accumulate mode merges only the exposure fields, the same as SetShutter.
            if (_accumulateCaptureSettingChanges)
            {
               _acc_capture_settings.exposure.exposure = shutter;
               _acc_capture_settings.exposure.exposure_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               _acc_capture_settings.exposure.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
               _acc_capture_settings.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
            }
            else
            {
               FI_CAPTURE_SETTINGS cs = InitializeCaptureSettings();
               cs.exposure.exposure = shutter;
               cs.exposure.exposure_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               cs.exposure.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
               cs.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               ImplementCaptureSettings(cs, false);
            }
         }

         this.NotifySetupChanged(FastecSettingType.Capture);
      }

      #endregion

      #region ShutterMin
      /// <summary>
      /// The cached minimum exposure, refreshed first when the capture settings are marked invalid.
      /// </summary>
      public float ShutterMin
      {
         get
         {
            if (!_camera_info.CaptureSettingsValid)  // Must do this because user can change
               GetCaptureSettings();                 // shutter setting directly with FASTEC
                                                     // Advanced Settings control.

            return _camera_info.CaptureSettings.exposure.exposure_min;
         }
      }
      #endregion

      #region ShutterMax
      /// <summary>
      /// The cached maximum exposure, refreshed first when the capture settings are marked invalid.
      /// </summary>
      public float ShutterMax
      {
         get
         {
            if (!_camera_info.CaptureSettingsValid)  // Must do this because user can change
               GetCaptureSettings();                 // shutter setting directly with FASTEC
                                                     // Advanced Settings control.

            return _camera_info.CaptureSettings.exposure.exposure_max;
         }
      }
      #endregion

      #region Gain

      // Fastec cameras have only the hardware AnalogGain; the unit-less Gain is not supported,
      // as in FastecCameraProperties.
      public float Gain
      {
         get { throw (new NotImplementedException()); }
         set { throw (new NotImplementedException()); }
      }
      /// <summary>
      /// GainPercentage, GainMin and GainMax throw on every access as well, so callers use
      /// AnalogGain instead.
      /// </summary>
      public float GainPercentage
      {
         get { throw (new NotImplementedException()); }
         set { throw (new NotImplementedException()); }
      }
      public float GainMin
      {
         get { throw (new NotImplementedException()); }
      }
      public float GainMax
      {
         get { throw (new NotImplementedException()); }
      }
      #endregion

      #region AnalogGain

      /// <summary>
      /// Maps the camera's numeric analog gain to enAnalogGain. The setter only enqueues;
      /// SetAnalogGain performs the change.
      /// </summary>
      public enAnalogGain AnalogGain
      {

         get
         {
            // A gain stored by SetAnalogGain takes precedence over the camera's reported value, so
            // the getter reports the last requested gain rather than a fresh reading.
            if (_lastRequestedGain.HasValue)
            {
               return _lastRequestedGain.Value;
            }

            if (!_camera_info.AnalogGainSettingsValid)  // Must do this because user can change analog
               GetAnalogGainSettings();                 // gain setting directly with FASTEC
         // Advanced Settings control.

            switch (_camera_info.AnalogGainSettings.analog_gain)
            {
               // Only the raw gains 1, 4 and 64 are mapped; any other reported value falls through
               // to the exception below.
               case 1:
                  {
                     return enAnalogGain.AnalogGain_x1;
                  }
               case 4:
                  {
                     return enAnalogGain.AnalogGain_x4;
                  }
               case 64:
                  {
                     return enAnalogGain.AnalogGain_x64;
                  }
            }

            // Logged before throwing so the unexpected raw value appears in the log.
            this.LogString(string.Format("FastecShim.AnalogGain.get - Unexpected analog gain value ({0})", _camera_info.AnalogGainSettings.analog_gain));
            throw new System.Exception("FastecShim.AnalogGain.get - Unexpected analog gain value");
         }

         // The enum is boxed as an int, which SetAnalogGain requires.
         set
         {
            this.LogString(string.Format("FastecShim - enqueue AnalogGain value = {0} (_operationQueue.Count = {1})", value, _operationQueue.Count));
            this.LogFlush();

            _operationQueue.Enqueue(new FastecQueuedAnalogGainSetting(FastecQueuedAnalogGainParameter.SetGain, (int)value, null));
         }
      }

      /// <summary>
      /// Holds the gain stored by SetAnalogGain when it starts an actual change; null until then.
      /// </summary>
      public enAnalogGain? LastRequestedGain => _lastRequestedGain;

      /// <summary>
      /// Changes analog gain synchronously. It checks that the camera supports the gain, then on
      /// camera models not starting with HS5 without _firmwarePost_2_5_2 shifts ROI width by one
      /// step, sets the gain, polls until the camera reports it back, restores the width, and
      /// finally notifies listeners.
      /// </summary>
      private void SetAnalogGain(FastecQueuedAnalogGainSetting qags)
      {
         if (qags.Parameter != FastecQueuedAnalogGainParameter.SetGain || !(qags.Value is int))
         {
            this.LogAndThrow(new Exception("FastecShim.SetAnalogGain - invalid FastecQueuedAnalogGainParameter"));
            return;
         }

         // The queued int is cast back to enAnalogGain; an int outside the three known members
         // maps to no case below.
         enAnalogGain value = (enAnalogGain)((int)qags.Value);

         if (!_camera_info.AnalogGainSettingsValid)
            GetAnalogGainSettings();

         // Starts at 1, so any enum value not matched by the switch is requested as gain 1.
         uint analog_gain = 1;

         switch (value)
         {
            case enAnalogGain.AnalogGain_x1:
               {
                  analog_gain = 1;
                  break;
               }
            case enAnalogGain.AnalogGain_x4:
               {
                  analog_gain = 4;
                  break;
               }
            case enAnalogGain.AnalogGain_x64:
               {
                  analog_gain = 64;
                  break;
               }
         }

         // analog_gain_capable is tested as a bit mask; 1, 4 and 64 are single bits. An
         // unsupported gain returns after logging, with no exception and no notification.
         if (0 == (analog_gain & _camera_info.AnalogGainSettings.analog_gain_capable))
         {
            this.LogString("FastecShim.SetAnalogGain - analog_gain not supported for current camera");
            this.LogFlush();

            return;
         }

         // When the requested gain equals the current one, only the closing log line runs.
         if (analog_gain != _camera_info.AnalogGainSettings.analog_gain)
         {
            this.LogString(string.Format("FastecShim.SetAnalogGain  {0} --> {1}", _camera_info.AnalogGainSettings.analog_gain, analog_gain));
            this.LogFlush();

            // Stored before the change so the AnalogGain getter reports the new value while the
            // change is in progress.
            _lastRequestedGain = value;

            uint[] xWdth = new uint[2];
            var xWdthIndex = 0;

            this.LogString("FastecShim.SetAnalogGain - _analogGainChangeInProgress -> true");
            this.LogFlush();

            _analogGainChangeInProgress = true; // Used to defer CompleteAnalogGainSetting until after FI_setup_capture_syn

            // Both caches are marked invalid because a gain change can alter what later
            // capture-settings reads return.
            _camera_info.AnalogGainSettingsValid = false;
            _camera_info.CaptureSettingsValid = false;

            // The structure must be initialised with its size through FI_analog_gain_init before
            // use; failure is raised through LogAndThrow.
            FI_ANALOG_GAIN ag = new FI_ANALOG_GAIN();
            if (FI_analog_gain_init(ref ag, FI_ANALOG_GAIN_Size()) != (int)FI_status_codes.FI_OK)
            {
               this.LogAndThrow(new System.Exception("FastecShim.SetAnalogGain - FI_analog_gain_init failed"));
            }

            ag.analog_gain = analog_gain;
            ag.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

            // From Starling documentation...
            // Analog gain changes cause changes to behavior of future calls to FI_get_capture_settings and
            // FI_setup_capture and related functions.  While normal operation will automatically handle
            // these changes, applications should be aware of this behavior change if they interact with
            // Starling modules separately.


            this.LogString("FastecShim.SetAnalogGain - calling NotifyReconfiguring");
            this.LogFlush();

            // Listeners are told that reconfiguration has started; CompleteReconfiguring near the
            // end closes this bracket.
            this.NotifyReconfiguring();

            // The width shift and restore apply only to camera models not starting with HS5 and
            // only when _firmwarePost_2_5_2 is false; the same condition guards the restore step
            // after the gain is set.
            if (!(ActiveCameraModel.StartsWith("HS5")) && !_firmwarePost_2_5_2)
            {
               uint oldXWidth = _camera_info.CaptureSettings.sensor.roi_width;

               // Moves the width by one roi_width_mod step up when at least two steps remain below
               // the maximum, otherwise down; e.g. width 1280, max 1920, mod 32: 1280 < 1856, so
               // 1312 is requested.
               if (oldXWidth < _camera_info.CaptureSettings.sensor.roi_width_max - 2 * _camera_info.CaptureSettings.sensor.roi_width_mod)
               {
                  xWdth[0] = oldXWidth + _camera_info.CaptureSettings.sensor.roi_width_mod;
                  xWdth[1] = xWdth[0] + _camera_info.CaptureSettings.sensor.roi_width_mod;
               }
               else
               {
                  xWdth[0] = oldXWidth - _camera_info.CaptureSettings.sensor.roi_width_mod;
                  xWdth[1] = xWdth[0] - _camera_info.CaptureSettings.sensor.roi_width_mod;
               }

               FI_CAPTURE_SETTINGS csReq = InitializeCaptureSettings();
               FI_CAPTURE_SETTINGS csRep = InitializeCaptureSettings();

               // Only xWdth[0], one step away from the current width, is sent in this request.
               csReq.sensor.roi_width = xWdth[xWdthIndex];
               csReq.sensor.roi_width_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               csReq.sensor.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
               csReq.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               // The original width is kept in _completeAG_roiWidth so the restore step below can
               // put it back.
               _completeAG_roiWidth = oldXWidth; // complete with this after FI_setup_capture_syn

               this.LogString(string.Format("FastecShim.SetAnalogGain - calling setup_capture_syn: width -> {0}", csReq.sensor.roi_width));
               this.LogFlush();

               // Sends synchronously; both a non-OK status and a PARAMETER_ERROR flag in the reply
               // csRep are raised through LogAndThrow.
               if (FI_setup_capture_syn(_client_handle, _camera_handle, ref csReq, ref csRep) != (int)FI_status_codes.FI_OK)
               {
                  this.LogAndThrow(new System.Exception("FastecShim.SetAnalogGain - FI_setup_capture_syn failed (! = FI_OK)"));
               }

               // This checks the reply csRep for the parameter error flag.
               if ((csRep.flags & (uint)FI_PARAM_FLAGS.FI_FLAG_PARAMETER_ERROR) != 0)
               {
                  this.LogString("FastecShim.SetAnalogGain - FI_setup_capture_syn returned FI_PARAM_ERROR");
                  this.LogFlush();

                  this.LogAndThrow(new System.Exception("FastecShim.SetAnalogGain - FI_setup_capture_syn returned FI_PARAM_ERROR"));
               }

               // Refreshes the cache after the width change.
               GetCaptureSettings();

            } // if HS5..

            this.LogString(string.Format("FastecShim.SetAnalogGain - calling set_analog_gain: analog_gain -> {0}", ag.analog_gain));
            this.LogFlush();
            // Both the call status and the PARAMETER_ERROR flag written back into ag are checked;
            // either failure goes through LogAndThrow.
            if (FI_set_analog_gain(_client_handle, _camera_handle, ref ag) != (int)FI_status_codes.FI_OK)
            {
               this.LogAndThrow(new System.Exception("FastecShim.SetAnalogGain - FI_set_analog_gain failed (! = FI_OK)"));
            }


            if ((ag.flags & (uint)FI_PARAM_FLAGS.FI_FLAG_PARAMETER_ERROR) != 0)
            {
               this.LogString("FastecShim.SetAnalogGain - FI_set_analog_gain returned FI_PARAM_ERROR");
               this.LogFlush();
               this.LogAndThrow(new System.Exception("FastecShim.SetAnalogGain - FI_set_analog_gain returned FI_PARAM_ERROR"));
            }

            // Polls FI_get_analog_gain until the camera reports the requested gain, sleeping
            // TURBO_DELAY_INC ms between tries; it gives up once failCount exceeds RESUME_COUNT,
            // which allows RESUME_COUNT + 1 reads. Giving up does not throw.
            int waitTime_msec = 0;
            int failCount = 0;
            bool agReadOk = false;
            FI_ANALOG_GAIN readBack = new FI_ANALOG_GAIN();

            while (true)
            {
               readBack = new FI_ANALOG_GAIN();
               if (FI_analog_gain_init(ref readBack, FI_ANALOG_GAIN_Size()) != (int)FI_status_codes.FI_OK)
               {
                  this.LogAndThrow(new Exception("FastecShim.SetAnalogGain - FI_analog_gain_init failed"));
               }

               agReadOk = false;
               try
               {
                  // A read counts as successful only when the call returns FI_OK, the reply has no
                  // PARAMETER_ERROR flag and the value equals the requested gain.
                  if (FI_get_analog_gain(_client_handle, _camera_handle, ref readBack) == (int)FI_status_codes.FI_OK &&
                                                (readBack.flags & (uint)FI_PARAM_FLAGS.FI_FLAG_PARAMETER_ERROR) == 0)
                  {
                     this.LogString(string.Format("FastecShim.SetAnalogGain (try {0}) - FI_get_analog_gain returned analog_gain = {1}", failCount, readBack.analog_gain));
                     this.LogFlush();

                     if (readBack.analog_gain == ag.analog_gain)
                        agReadOk = true;
                  }
               }
               catch (Exception ex)
               {
                  // An exception from the read is logged and counted as a failed try rather than
                  // propagated.
                  this.LogString(string.Format("FastecShim.SetAnalogGain (try {0}) - Exception from Fastec.FI_get_analog_gain:", failCount) + Environment.NewLine + ex.ToString());
                  this.LogFlush();
               }

               if (agReadOk)
               { // done waiting for results from get_analog_gain
                  break;
               }

               // Pre-increment means the first failure makes failCount 1, so RESUME_COUNT failures
               // still allow another try.
               if (++failCount > RESUME_COUNT)
               {// stop waiting due to too many failures
                  this.LogString(string.Format("FastecShim.SetAnalogGain (try {0}) - giving up...", failCount));
                  this.LogFlush();

                  break;
               }

               // waitTime_msec only feeds the log line below; the loop is bounded by failCount.
               Thread.Sleep(TURBO_DELAY_INC);
               waitTime_msec += TURBO_DELAY_INC;
            } // while (true)

            this.LogString(string.Format("FastecShim.SetAnalogGain - waited {0:f2} sec - agReadOk = {1}", (waitTime_msec / 1000f), agReadOk));
            this.LogFlush();

            // Reloaded whether or not the readback matched, so the cache holds what the camera
            // reports.
            GetAnalogGainSettings(); // accurately reports FASTEC behavior

            // Restores the width saved in _completeAG_roiWidth, with the same error checks as the
            // first width change.
            if (!(ActiveCameraModel.StartsWith("HS5")) && !_firmwarePost_2_5_2)
            {
               uint oldXWidth = _completeAG_roiWidth;

               FI_CAPTURE_SETTINGS csReq = InitializeCaptureSettings();
               FI_CAPTURE_SETTINGS csRep = InitializeCaptureSettings();

               csReq.sensor.roi_width = oldXWidth;
               csReq.sensor.roi_width_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               csReq.sensor.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
               csReq.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               this.LogString(string.Format("FastecShim.SetAnalogGain - calling setup_capture_syn: width -> {0}", csReq.sensor.roi_width));
               this.LogFlush();

               if (FI_setup_capture_syn(_client_handle, _camera_handle, ref csReq, ref csRep) != (int)FI_status_codes.FI_OK)
               {
                  this.LogAndThrow(new System.Exception("FastecShim.SetAnalogGain - FI_setup_capture_syn failed (! = FI_OK)"));
               }

               if ((csRep.flags & (uint)FI_PARAM_FLAGS.FI_FLAG_PARAMETER_ERROR) != 0)
               {
                  this.LogString("FastecShim.SetAnalogGain - FI_setup_capture_syn returned FI_PARAM_ERROR");
                  this.LogFlush();
                  this.LogAndThrow(new System.Exception("FastecShim.SetAnalogGain - FI_setup_capture_syn returned FI_PARAM_ERROR"));
               }

               GetCaptureSettings();

            } // if HS5...

            this.LogString("FastecShim.SetAnalogGain - _analogGainChangeInProgress -> false");
            this.LogFlush();

            // Cleared only after the width restore, so the in-progress flag covers both
            // setup_capture_syn calls.
            _analogGainChangeInProgress = false;

            // The second argument is true here, matching the NotifyReconfiguring call made earlier
            // in this method.
            this.NotifySetupChanged(FastecSettingType.AnalogGain, true);  // true --> OStates from reconfiguring.

            // Closes the reconfiguration started by NotifyReconfiguring; an exception thrown
            // earlier skips this call and leaves _analogGainChangeInProgress set.
            this.CompleteReconfiguring();
         }  // if (analog_gain != camera_info.AnalogGainSettings.analog_gain) ... else ...

         this.LogString("FastecShim.SetAnalogGain - end");
         this.LogFlush();
      }

      #endregion

      #region Binning

      /// <summary>
      /// Maps sensor.bns_mode to enBinning: 1 is no binning, 2 is 2x2, and any other value throws.
      /// </summary>
      public enBinning Binning
      {
         get
         {
            if (!_camera_info.CaptureSettingsValid)  // Must do this because user can change
               GetCaptureSettings();                 // binning setting directly with FASTEC
                                                     // Advanced Settings control.

            switch (_camera_info.CaptureSettings.sensor.bns_mode)
            {
               case 1:
                  {
                     return enBinning.NoBinning;
                  }
               case 2:
                  {
                     return enBinning.Binning2x2;
                  }
            }

            // The raw bns_mode is not included in this log line, unlike the analog-gain getter.
            this.LogString("FastecShim.Binning.get - Unexpected binning type");
            throw new System.Exception("FastecShim.Binning.get - Unexpected binning type");
         }

         // The enum is enqueued as a boxed int, which SetBinning requires.
         set
         {
            this.LogString(string.Format("FastecShim - enqueue Binning value = {0} (_operationQueue.Count = {1})", value, _operationQueue.Count));
            this.LogFlush();

            _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.Binning, (int)value, null));
         }
      }

      /// <summary>
      /// Changes binning mode and rescales the region of interest so it covers the same sensor area
      /// in the new binned pixel units. Whether the ROI is sent now or left for
      /// CompleteBinningSetting depends on whether binning increases or decreases.
      /// </summary>
      private void SetBinning(FastecQueuedCaptureSetting qcs)
      {
         if (qcs.Parameter != FastecQueuedCaptureParameter.Binning || !(qcs.Value is int))
         {
            this.LogAndThrow(new System.Exception("FastecShim.SetBinning - invalid FastecQueuedCaptureParameter"));
            return;
         }

         // The queued int is cast back to enBinning; values other than the two members handled
         // below leave bns_mode at 1.
         enBinning value = (enBinning)(int)qcs.Value;

         if (!_camera_info.CaptureSettingsValid)
            GetCaptureSettings();

         // 1 is the default, so unknown enum values request no binning.
         uint bns_mode = 1; // default --> NoBinning

         switch (value)
         {
            case enBinning.NoBinning:
               {
                  bns_mode = 1;
                  break;
               }
            case enBinning.Binning2x2:
               {
                  bns_mode = 2;
                  break;
               }
         }

         // bns_mode_capable is tested as a bit mask; an unsupported mode is logged and ignored
         // without an exception or a notification.
         if (0 == (bns_mode & _camera_info.CaptureSettings.sensor.bns_mode_capable))
         { // invalid value
            this.LogString("FastecShim.Binning.set - invalid bns_mode value");
            return;
         }

         // No request is sent when the mode is already active.
         if (bns_mode != _camera_info.CaptureSettings.sensor.bns_mode)
         {
            this.PreserveRecordingLength(false);  // Guarantees that all accumulated capture settings will be implemented.

            FI_CAPTURE_SETTINGS cs = InitializeCaptureSettings();

            uint currentBnsMode = _camera_info.CaptureSettings.sensor.bns_mode;

            // bf is the ROI scale factor from the current mode to the new one: moving to coarser
            // binning shrinks the ROI (1 to 2 gives 0.5), moving to finer binning grows it (2 to 1
            // gives 2).
            float bf = 1f;  // 1x1 -> 1x1

            if (currentBnsMode == 1)
            {  // currently 1x1
               if (bns_mode == 2)
               {
                  bf = 0.5f;  // 1x1 -> 2x2
               }
               else if (bns_mode == 4)
               {
                  bf = 0.25f; // 1x1 -> 4x4
               }
            }
            else if (currentBnsMode == 2)
            {  // currently 2x2
               if (bns_mode == 1)
               {
                  bf = 2;     // 2x2 -> 1x1
               }
               else if (bns_mode == 4)
               {
                  bf = 0.5f;  // 2x2 -> 4x4
               }
            }
            else if (currentBnsMode == 4)
            {  // currently 4x4 (not possible with M310)
               if (bns_mode == 1)
               {
                  bf = 4;     // 4x4 -> 1x1
               }
               else if (bns_mode == 2)
               {
                  bf = 2;     // 4x4 -> 2x2
               }
            }

            // The target mode and rescaled ROI are stored in the _completeBinning_* fields so that
            // CompleteBinningSetting can send them later.
            _completeBinning_bns = bns_mode;

            // Example, 1x1 to 2x2 (bf 0.5): width 1280, height 1024, x offset 320 and y offset 0
            // become 640, 512, 160 and 0.
            _completeBinning_roiWidth = (uint)Math.Round(bf * (float)_camera_info.CaptureSettings.sensor.roi_width);
            _completeBinning_roiHeight = (uint)Math.Round(bf * (float)_camera_info.CaptureSettings.sensor.roi_height);
            _completeBinning_roiXOffset = (uint)Math.Round(bf * (float)_camera_info.CaptureSettings.sensor.roi_x_offset);
            _completeBinning_roiYOffset = (uint)Math.Round(bf * (float)_camera_info.CaptureSettings.sensor.roi_y_offset);

            uint w_max = (uint)Math.Round(bf * (float)_camera_info.CaptureSettings.sensor.roi_width_max);
            uint h_max = (uint)Math.Round(bf * (float)_camera_info.CaptureSettings.sensor.roi_height_max);

            // The rescaled ROI is adjusted by ValidateRoi against the rescaled maximum width and
            // height before it is used.
            ValidateRoi(w_max, h_max, ref _completeBinning_roiWidth, ref _completeBinning_roiHeight, ref _completeBinning_roiXOffset, ref _completeBinning_roiYOffset);

            cs.sensor.bns_mode = bns_mode;
            cs.sensor.bns_mode_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

            cs.sensor.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
            cs.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

            // When binning increases (bf < 1), the scaled ROI goes out in the same request as the
            // new mode.
            if (bf < 1)
            {  // binning increased
               cs.sensor.roi_width = _completeBinning_roiWidth;
               cs.sensor.roi_width_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               cs.sensor.roi_height = _completeBinning_roiHeight;
               cs.sensor.roi_height_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               cs.sensor.roi_x_offset = _completeBinning_roiXOffset;
               cs.sensor.roi_x_offset_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               cs.sensor.roi_y_offset = _completeBinning_roiYOffset;
               cs.sensor.roi_y_offset_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
            }
            else
            {
               // When binning decreases, only the mode and zero offsets are sent now; the larger
               // scaled ROI stays in the _completeBinning_* fields for CompleteBinningSetting.
               cs.sensor.roi_x_offset = 0;
               cs.sensor.roi_x_offset_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               cs.sensor.roi_y_offset = 0;
               cs.sensor.roi_y_offset_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

               // This flag records that the deferred ROI has yet to be sent by
               // CompleteBinningSetting.
               _completeBinningSetting = true;
            }

            this.LogString("FastecShim.SetBinning - calling NotifyReconfiguring");
            this.LogFlush();

            // Reconfiguration is announced before the new mode is sent.
            this.NotifyReconfiguring();

            // Sent directly even when capture settings are being accumulated;
            // PreserveRecordingLength was called above first.
            ImplementCaptureSettings(cs, false);

            this.LogString("FastecShim.SetBinning - end");
            this.LogFlush();
         }
      }

      /// <summary>
      /// Sends the binning mode and full ROI stored by SetBinning (after ValidateRoi) in one
      /// request, announcing reconfiguration first. It relies on SetBinning having filled the
      /// _completeBinning_* fields.
      /// </summary>
      private void CompleteBinningSetting()
      {
         FI_CAPTURE_SETTINGS cs = InitializeCaptureSettings();

         cs.sensor.bns_mode = _completeBinning_bns;
         cs.sensor.bns_mode_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

         cs.sensor.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
         cs.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

         cs.sensor.roi_width = _completeBinning_roiWidth;
         cs.sensor.roi_width_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

         cs.sensor.roi_height = _completeBinning_roiHeight;
         cs.sensor.roi_height_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

         cs.sensor.roi_x_offset = _completeBinning_roiXOffset;
         cs.sensor.roi_x_offset_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

         cs.sensor.roi_y_offset = _completeBinning_roiYOffset;
         cs.sensor.roi_y_offset_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

         this.LogString("FastecShim.CompleteBinningSetting - calling NotifyReconfiguring");
         this.LogFlush();

         // Announced before sending, as in SetBinning.
         this.NotifyReconfiguring();

         ImplementCaptureSettings(cs, false);
      }

      #endregion

      #region LowLightSupported

      public bool LowLightSupported => true; // All FASTEC cameras support Low Light

      #endregion 

      #region ActivateLowLight

      /// <summary>
      /// Enqueues low-light activation with a starting level given as a percentage of the camera's
      /// low-light range.
      /// </summary>
      public void ActivateLowLight(float initialPercentage)
      {
         this.LogString(string.Format("FastecShim - enqueue ActivateLowLight value = {0} (_operationQueue.Count = {1})", initialPercentage, _operationQueue.Count));
         this.LogFlush();

         _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.ActivateLowLight, initialPercentage, null));
      }

      /// <summary>
      /// Applies a queued low-light percentage. It always sends a request, with no capability check
      /// and no comparison to the current level, and it nudges the exposure by one unit in the same
      /// request.
      /// </summary>
      private void DoActivateLowLight(FastecQueuedCaptureSetting qcs)
      {
         if (qcs.Parameter != FastecQueuedCaptureParameter.ActivateLowLight || !(qcs.Value is float))
         {
            this.LogAndThrow(new Exception("FastecShim.DoActivateLowLight - invalid FastecQueuedCaptureParameter"));
            return;
         }

         float value = (float)qcs.Value;

         if (!_camera_info.CaptureSettingsValid)
            this.GetCaptureSettings();


         // Example: lowlight_min 0, lowlight_max 200 and 30 % give round(0 + 0.3 * 200) = 60.
         uint llValue = (uint)Math.Round(_camera_info.CaptureSettings.exposure.lowlight_min + (value / 100f) * (float)(_camera_info.CaptureSettings.exposure.lowlight_max - _camera_info.CaptureSettings.exposure.lowlight_min));

         // The request sets both the low-light level and, below, a temporarily shifted exposure.
         FI_CAPTURE_SETTINGS cs = InitializeCaptureSettings();
         cs.exposure.lowlight = llValue;
         cs.exposure.lowlight_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

         cs.exposure.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
         cs.flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;

         // The current exposure and the new low-light level are saved in _completeLL_exposure and
         // _completeLL_lowlight for a completion step.
         uint complete_exposure = _camera_info.CaptureSettings.exposure.exposure;
         _completeLL_exposure = complete_exposure;
         _completeLL_lowlight = llValue;

         // Moves exposure by one unit, up when it is below exposure_max - 1 and down otherwise;
         // e.g. 500 with max 1000 becomes 501, while 999 becomes 998. The prefix operators make
         // the changed value the one assigned.
         complete_exposure = complete_exposure < (_camera_info.CaptureSettings.exposure.exposure_max - 1) ? ++complete_exposure : --complete_exposure;
         cs.exposure.exposure = complete_exposure;
         cs.exposure.exposure_flags = (uint)FI_PARAM_FLAGS.FI_FLAG_SET;
      
         // Marks that the saved exposure and low-light level still have to be applied.
         _completeLowLightSetting = true;

         this.LogString("FastecShim.DoActivateLowLight - calling NotifyReconfiguring");
         this.LogFlush();

         this.NotifyReconfiguring();

         // The request is sent immediately, even when capture settings are being accumulated.
         ImplementCaptureSettings(cs, false);

         // Recorded only after ImplementCaptureSettings returns, so an exception there leaves the
         // previous percentage in place.
         _latestLowLightPercentage = value;
      }

      #endregion

      #region DeactivateLowLight

      /// <summary>
      /// Enqueues a deactivation item with both values null; no change is made here.
      /// </summary>
      public void DeactivateLowLight()
      {
         this.LogString(string.Format("FastecShim - enqueue DeactivateLowLight value = null (_operationQueue.Count = {0})", _operationQueue.Count));
         this.LogFlush();

         _operationQueue.Enqueue(new FastecQueuedCaptureSetting(FastecQueuedCaptureParameter.DeactivateLowLight, null, null));
      }

      #endregion
   } //public sealed partial class FastecShim
} // namespace MelvaLia
