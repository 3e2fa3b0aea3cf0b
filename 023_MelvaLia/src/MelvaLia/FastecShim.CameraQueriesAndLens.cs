/*
 * Queries a connected camera through the FastecImaging native API and keeps each result in
 * _camera_info, where every struct has a Valid flag that the lazy properties check before they go
 * back to the camera. Most Get helpers initialise a struct with its native size, pass it to a
 * synchronous call that fills the same struct, then store it and set the flag. Init failures, and
 * most query failures, go to LogAndThrow. The command, IO, temperature and battery queries return
 * false instead. Lens changes fetch the current settings, edit one field and its change flags,
 * then go through ApplyLensSettings, which clears the lens flags so the next read queries the
 * camera again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Fastec = FastecImaging.Fastec;

namespace MelvaLia
{
  public sealed partial class FastecShim : QUAVIREX.Common.UI.ICameraProperties
  {
    #region Private Methods

    // Download camera information
    private void GetCameraInformation()
    {
      Fastec.FI_CAMERA_INFORMATION camInfo = new Fastec.FI_CAMERA_INFORMATION();
      // Init receives the struct's native size before the query; every download helper below
      // prepares its struct the same way.
      if ((Fastec.FI_camera_information_init(ref camInfo,
                                             Fastec.FI_CAMERA_INFORMATION_Size())) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetCameraInformation - FI_camera_information_init failed"));
      }
      if ((Fastec.FI_get_camera_information_syn(_client_handle,
                                                _camera_handle,
                                                ref camInfo)) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetCameraInformation - FI_get_camera_information_syn failure (!= FI_OK)"));
      }
      // Caching the whole struct lets later code read device fields without another round trip to
      // the camera.
      _camera_info.CameraInformation = camInfo;
      _camera_info.CameraInformationValid = true;

      // note: CharsToString is different from Marshal.PtrToStringAuto. CharsToString continues to the end
      //       of the char array while Marshal.PtrToStringAuto stops at the first NULL.
      String ver = CharsToString(_camera_info.CameraInformation.device_version);

      // Versions shorter than five characters are rejected; five is the length of the shortest
      // three-part form with single digits, such as 2.5.2.
      if (ver.Length < 5)
      {
        LogAndThrow(new Exception("FastecShim.GetCameraInformation - Invalid firmware version: '" + ver + "'"));
      }
      // Parsing and the post-2.5.2 flag are recomputed only when the version text differs from the
      // cached one, so repeated calls on the same camera skip this work.
      if (_firmwareVersion != ver)
      {
        _firmwareVersion = ver;

        // determine if the firmware version is post 2.5.2
        String[] verSplit = _firmwareVersion.Split(new Char[] { '.' });
        if (verSplit.Length != 3)
        {
          LogAndThrow(new Exception($"FastecShim.GetCameraInformation - Invalid firmware version: '{_firmwareVersion}'"));
        }
        // Worked cases for the comparison below: 2.5.2 gives [2,5,2] and true; 2.4.9 fails on the
        // minor part and gives false; 2.6.0 passes on the minor part; 3.0.0 passes on the major
        // part alone.
        List<int> verNum = new List<int>();
        foreach (String str in verSplit)
        {
          // int.Parse throws FormatException for any part that is not a plain number.
          verNum.Add(int.Parse(str));
        }
        // if current version is 2.5.2 or later
        _firmwarePost_2_5_2 = ((verNum[0] > 2) || ((verNum[0] == 2) && ((verNum[1] > 5) || ((verNum[1] == 5) && (verNum[2] >= 2)))));
      }
    }

    // Download 'command' information
    private bool GetCommandSettings(Boolean squwak = false)
    {
      // With squwak set, the method logs its entry and the resulting state even when the command
      // code has not changed.
      if (squwak)
      {
        LogString("FastecShim.GetCommandSettings - begin");
        LogFlush();
      }
      Fastec.FI_COMMAND cmd = new Fastec.FI_COMMAND();
      // The same struct is passed as both request and reply to FI_command_syn.
      if ((Fastec.FI_command_init(ref cmd,
                                  Fastec.FI_COMMAND_Size())) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetCommandSettings - FI_command_init failed"));
      }
      // A failed command query is logged as a warning and reported as false rather than thrown,
      // which leaves the cached command and _prevCommandCode untouched.
      if ((Fastec.FI_command_syn(_client_handle,
                                 _camera_handle,
                                 ref cmd,
                                 ref cmd)) != Fastec.FI_OK)
      {
        LogString("FastecShim.GetCommandSettings - WARNING: FI_command_syn failure (!= FI_OK)");
        LogFlush();
        return false;
      }

      // The reply is cached and flagged valid before the transition check below.
      _camera_info.Command = cmd;
      _camera_info.CommandValid = true;

      // A transition is logged only when _prevCommandCode is nonzero and differs from the new
      // code. While it is still zero, this method logs only when squwak is set.
      if (_prevCommandCode > 0u && _prevCommandCode != cmd.code)
      {
        LogString("FastecShim.GetCommandSettings - state: " + CommandCodeString(_prevCommandCode) + " -> " + CommandString(cmd));
        LogFlush();
        
      }else if (squwak)
      {
        LogString("FastecShim.GetCommandSettings - state = " + CommandString(cmd));
        LogFlush();
      }
      // Storing the code after the logging makes the next call compare against this reply.
      _prevCommandCode = cmd.code;
      return true;
    }

    // Download and update current capture settings.
    public void CurrentCaptureSettings()
    {
      // Camera information is fetched first, so the firmware version and its post-2.5.2 flag are
      // current before the capture settings are stored.
      GetCameraInformation();
      GetCaptureSettings();
    }

    // Download and update current capture settings.
    public void ForceGetCaptureSettings()
    {
      // Skips the camera information query, so the cached firmware version is not refreshed.
      GetCaptureSettings();
    }

    // Download capture settings
    private void GetCaptureSettings()
    {
      Fastec.FI_CAPTURE_SETTINGS captureSettings = new Fastec.FI_CAPTURE_SETTINGS();
      if ((Fastec.FI_capture_settings_init(ref captureSettings,
                                           Fastec.FI_CAPTURE_SETTINGS_Size())) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetCaptureSettings - FI_capture_settings_init failed"));
      }
      // captureSettings is passed twice, as input and output; the reply overwrites what init put
      // there.
      if ((Fastec.FI_setup_capture_syn(_client_handle,
                                       _camera_handle,
                                       ref captureSettings,
                                       ref captureSettings)) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception($"FastecShim.GetCaptureSettings - FI_setup_capture_syn failed (! = FI_OK)"));
      }
      _camera_info.CaptureSettings = captureSettings;
      _camera_info.CaptureSettingsValid = true;

      // ValidateRecordingFrames runs after the new settings are stored, so it sees them rather
      // than the previous ones.
      ValidateRecordingFrames();
    }

    // Download analog gain settings
    private void GetAnalogGainSettings()
    {
      Fastec.FI_ANALOG_GAIN analogGainSettings = new Fastec.FI_ANALOG_GAIN();
      if ((Fastec.FI_analog_gain_init(ref analogGainSettings,
                                      Fastec.FI_ANALOG_GAIN_Size())) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetAnalogGainSettings - FI_analog_gain_init failed"));
      }
      // FI_get_analog_gain takes a single ref struct, unlike the setup calls that take request and
      // reply.
      if ((Fastec.FI_get_analog_gain(_client_handle,
                                     _camera_handle,
                                     ref analogGainSettings)) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception($"FastecShim.GetAnalogGainSettings - FI_get_analog_gain failed (! = FI_OK)"));
      }
      _camera_info.AnalogGainSettings = analogGainSettings;
      _camera_info.AnalogGainSettingsValid = true;

      // Gain downloads also run ValidateRecordingFrames, after the new gain is cached.
      ValidateRecordingFrames();
    }

    // Download download settings
    private void GetDownloadSettings()
    {
      Fastec.FI_DOWNLOAD_SETTINGS downloadSettings = new Fastec.FI_DOWNLOAD_SETTINGS();
      if ((Fastec.FI_download_settings_init(ref downloadSettings,
                                            Fastec.FI_DOWNLOAD_SETTINGS_Size())) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetDownloadSettings - FI_download_settings_init failed"));
      }
      if ((Fastec.FI_setup_download_syn(_client_handle,
                                        _camera_handle,
                                        ref downloadSettings,
                                        ref downloadSettings)) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetDownloadSettings - FI_setup_download_syn failed (! = FI_OK)"));
      }

      // Download settings are cached without any follow-up check, unlike capture and gain
      // settings.
      _camera_info.DownloadSettings = downloadSettings;
      _camera_info.DownloadSettingsValid = true;
    }

    // Download playback settings.
    private void GetPlaybackSettings()
    {
      Fastec.FI_PLAYBACK_SETTINGS playbackSettings = new Fastec.FI_PLAYBACK_SETTINGS();
      if ((Fastec.FI_playback_settings_init(ref playbackSettings,
                                            Fastec.FI_PLAYBACK_SETTINGS_Size())) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetPlaybackSettings - FI_playback_settings_init failed"));
      }
      if ((Fastec.FI_setup_playback_syn(_client_handle,
                                        _camera_handle,
                                        ref playbackSettings,
                                        ref playbackSettings)) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetPlaybackSettings - FI_setup_playback_syn failed (! = FI_OK)"));
      }
      // Playback settings are likewise stored and flagged valid with no further processing.
      _camera_info.PlaybackSettings = playbackSettings;
      _camera_info.PlaybackSettingsValid = true;
    }

    /// <summary>
    /// Updates the JPEG quality and the inter-packet delay of the active camera's stream. A value
    /// of -1 for either argument leaves that setting as it is.
    /// </summary>
    public void SetStreamSettings(IntPtr cam_h, int jpeg_qfactor = -1, int interpkt_delay=-1)
    {
      // A handle other than _camera_handle is only reported on the console, and nothing changes.
      if (_camera_handle == cam_h)
      {
        // ss starts as the cached stream settings, so any value not passed is sent back unchanged.
        Fastec.FI_STREAM_SETTINGS ss = _camera_info.StreamSettings;

        if (jpeg_qfactor != -1)
        {
          if (ss.jpeg_quality != jpeg_qfactor)
          {
            // Quality is checked against the min and max in the cached settings. For example, with
            // a range of 10..100, 105 is rejected and 80 is accepted.
            if (jpeg_qfactor >= ss.jpeg_quality_min && jpeg_qfactor <= ss.jpeg_quality_max)
            {
              ss.jpeg_quality = (uint)jpeg_qfactor;
              // Both the field's own flags and the struct flags get the 2u bit; the check below
              // sends only when that bit is set.
              ss.jpeg_quality_flags = 2u;
              ss.flags |= 2u;
            }
            else
            {
              LogString($"jpeg_qfactor ({jpeg_qfactor}) is out of range [{ss.jpeg_quality_min}..{ss.jpeg_quality_max}]");
              LogFlush();
              // An out-of-range quality returns before the delay is examined, so a delay passed in
              // the same call is not sent either.
              return;
            }
          }
        }
        // Unlike quality, the delay is not range-checked here.
        if (interpkt_delay != -1)
        {
          if (ss.interpkt_delay_us != interpkt_delay)
          {
            ss.interpkt_delay_us = (uint)interpkt_delay;
            ss.interpkt_delay_flags = 2u;
            ss.flags |= 2u;
          }
        }

        // Nothing is sent when neither value changed, because only the branches above set this
        // bit.
        if ((ss.flags & 2u) == 2u)
        {
          if ((Fastec.FI_setup_stream_syn(_client_handle,
                                          _camera_handle,
                                          ref ss,
                                          ref ss)) != Fastec.FI_OK)
          {
            LogAndThrow(new Exception("FastecShim.StreamSettings - FI_setup_stream_syn failed (! = FI_OK)"));
          }
          // After the call, a 4u bit in flags is treated as a rejected parameter, as the exception
          // text states, even though the call itself returned FI_OK.
          if ((ss.flags & 4u) != 0)
          {
            LogAndThrow(new Exception("FastecShim.StreamSettings - FI_setup_stream_syn failed (FI_PARAM_ERROR)"));
          }
          // The cache takes the camera's reply, not the request.
          _camera_info.StreamSettings = ss;
        }
      }
      else
      {
        // cam_h is printed in hexadecimal through ToInt64.
        System.Console.WriteLine("FastecShim.StreamSettings: Don't know about camera {0:X}", cam_h.ToInt64());
      }
    }

    // Download lens status
    private void GetLensStatus()
    {
      // Lens status follows the same init-then-query pattern; every lens property below reads this
      // cached copy.
      Fastec.FI_LENS_STATUS lensStatus = new Fastec.FI_LENS_STATUS();
      if (Fastec.FI_lens_status_init(ref lensStatus,
                                     Fastec.FI_LENS_STATUS_Size()) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetLensStatus - FI_lens_status_init failed (! = FI_OK)"));
      }
      if (Fastec.FI_get_lens_status(_client_handle,
                                    _camera_handle,
                                    ref lensStatus) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetLensStatus - FI_get_lens_status failed (! = FI_OK)"));
      }

      _camera_info.LensStatus = lensStatus;
      // ApplyLensSettings clears this flag, so the next lens property read queries the camera
      // again.
      _camera_info.LensStatusValid = true;
    }

    // Return the current lens status.
    //   Note: may make a call to quiry the camera.
    public Fastec.FI_LENS_STATUS CurrentLensStatus
    {
      get
      {
        // Reads from the cache when it is valid, otherwise queries once; later calls return the
        // same cached struct until the flag is cleared.
        if (!_camera_info.LensStatusValid)
        {
          GetLensStatus();
        }
        return _camera_info.LensStatus;
      }
    }

    // Force an update of the lens status
    public void UpdateLensStatus()
    {
      // Queries only while the cached status is marked invalid, for example after
      // ApplyLensSettings; a valid cache is left as it is.
      if (!_camera_info.LensStatusValid)
      {
        GetLensStatus();
      }
    }

    // Return if the lens can be controlled.
    public bool LensControlAvailable
    {
      get
      {
        if (!_camera_info.LensStatusValid)
        {
          GetLensStatus();
        }
        // A nonzero connected field means the lens can be controlled. Every lens member below
        // checks this first and returns zero or false, or does nothing, when it is unset.
        return (_camera_info.LensStatus.connected != 0);
      }
    }

    public bool LensConnected
    {
      get
      {
        if (!_camera_info.LensStatusValid)
        {
          GetLensStatus();
        }
        // Reads the same connected field as LensControlAvailable.
        return (_camera_info.LensStatus.connected != 0);
      }
    }
    public bool LensTalking
    {
      get
      {
        if (!_camera_info.LensStatusValid)
        {
          GetLensStatus();
        }
        // Reports the talking field of the same cached status.
        return (_camera_info.LensStatus.talking != 0);
      }
    }
    public String LensName
    {
      get
      {
        if (!_camera_info.LensStatusValid)
        {
          GetLensStatus();
        }
        // CharsToString reads the whole name array, as it does for the firmware version.
        return CharsToString(_camera_info.LensStatus.name);
      }
    }
    // Return the lens power.
    //   Note: may make a call to quiry the camera.
    public bool LensPower
    {
      get
      {
        // Going through LensControlAvailable also refreshes an invalid status cache, so the
        // powered field read next comes from the camera.
        if (!LensControlAvailable)
        {
          return false;
        }
        return (_camera_info.LensStatus.powered != 0);
      }
      set
      {
        if (!LensControlAvailable)
        {
          return;
        }
        // true maps to 1u and false to 0u. Nothing is sent when the cached powered value already
        // matches.
        uint val = value == true ? 1u : 0u;
        if (_camera_info.LensStatus.powered != val)
        {
          // The request starts from the camera's current lens settings, so only power and its
          // flags differ. flags is assigned rather than ORed, which replaces whatever bits the
          // fetched settings held.
          _lens_settings = CurrentLensSettings();
          _lens_settings.power = val;
          _lens_settings.power_flags = 2u;
          _lens_settings.flags = 2u;
          ApplyLensSettings();
        }
      }
    }
    // Return current aperture F-number
    public float LensFNumber
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0.0f;
        }
        float f;
        // A zero divisor is treated as 1, which avoids a division by zero. For example, num 28
        // with div 10 gives 2.8, and num 4 with div 0 gives 4.0.
        if (_camera_info.LensStatus.f_number_div == 0)
        {
          f = (float)_camera_info.LensStatus.f_number_num;
        }
        else
        {
          f = ((float)_camera_info.LensStatus.f_number_num)/((float)_camera_info.LensStatus.f_number_div);
        }
        return f;
      }
    }
    // Return the lens aperture minimum 
    public uint LensApertureMinimum
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        // Returns the raw numerator of the minimum, not divided by f_number_div.
        return _camera_info.LensStatus.f_minimum_num;
      }
    }
    // Return the lens aperture maximum
    public uint LensApertureMaximum
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        // The reported maximum is one below f_maximum_num; for example, 161 gives 160.
        return _camera_info.LensStatus.f_maximum_num - 1;
      }
    }
    // Return the lens aperture coarse adjustment step size.
    public uint LensApertureStepCoarse
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        // The coarse step is a tenth of the span, rounded up, with a minimum of 1. For example,
        // min 10 and max 160 give a span of 150 and a step of 15; a span of 0 gives 0, which is
        // raised to 1.
        uint step = (uint)(Math.Ceiling((float)(LensApertureMaximum - LensApertureMinimum) / 10f));
        return (step > 0) ? step : 1;
      }
    }
    // Return the lens aperture fine adjustment step size.
    public uint LensApertureStepFine
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0u;
        }
        // The fine step is a hundredth of the span, rounded up, with a minimum of 1. The same span
        // of 150 gives ceil(1.5) = 2, and any span up to 100 gives 1.
        uint step = (uint)(Math.Ceiling((float)(LensApertureMaximum - LensApertureMinimum) / 100f));
        return (step > 0) ? step : 1;
      }
    }
    // Lens aperture setting (current or request).
    // Example usage:
    //    uint actual = LensApertureSetting;
    //    LensApertureSetting = actual + LensApertureStepCoarse;
    //    actual = LensApertureSetting;
    public uint LensApertureSetting
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        // Returns the numerator only; LensFNumber gives the divided value.
        return _camera_info.LensStatus.f_number_num;
      }
      set
      {
        if (!LensControlAvailable)
        {
          return;
        }
        _lens_settings = CurrentLensSettings();
        // Clamping uses the raw f_maximum_num, which is one above LensApertureMaximum. For
        // example, with f_minimum_num 10 and f_maximum_num 161, a request of 200 becomes 161 and a
        // request of 5 becomes 10.
        _lens_settings.f_number_num = value;

        // limit to max / min limits
        if (_lens_settings.f_number_num > _camera_info.LensStatus.f_maximum_num)
        {
          _lens_settings.f_number_num = _camera_info.LensStatus.f_maximum_num;
        }
        if (_lens_settings.f_number_num < _camera_info.LensStatus.f_minimum_num)
        {
          _lens_settings.f_number_num = _camera_info.LensStatus.f_minimum_num;
        }

        // When the clamped value equals the current one, the setter only logs and sends no lens
        // command.
        if (_lens_settings.f_number_num != _camera_info.LensStatus.f_number_num)
        {
          // The request is kept apart from the status. The status is re-read after the apply and
          // may not equal the request.
          _reqApertureSetting = _lens_settings.f_number_num;
          // Copying the current divisor keeps the new numerator on the same scale the status uses.
          _lens_settings.f_number_div = _camera_info.LensStatus.f_number_div;
          _lens_settings.f_number_flags |= 2u;
          _lens_settings.flags |= 2u;
          ApplyLensSettings();
        }
        else
        {
          LogString("FastecShim.LensApertureSetting.set - no change needed");
          LogFlush();
        }
      }
    }
    // Change the apature setting in discreet steps.
    // Example usage:
    //    uint actual = LensApertureSetting;
    //    LensApertureStep(true, true);   // decrement f_number by 1 fine step
    //    LensApertureStep(false);        // increment f_number by 1 coarse step
    public void LensApertureStep(bool open, bool fine = false)
    {
      // Steps are measured from the cached status, not from _reqApertureSetting. After an apply,
      // the check here re-queries the status first, so each step starts from the position the
      // camera reports.
      if (!LensControlAvailable)
      {
        return;
      }
      uint step = fine ? LensApertureStepFine : LensApertureStepCoarse;
      int newVal;
      // Opening subtracts the step, since a smaller f-number means a wider aperture.
      if (open)
      {
        newVal = (int)(_camera_info.LensStatus.f_number_num - step);
      }
      else
      {
        newVal = (int)(_camera_info.LensStatus.f_number_num + step);
      }
      // limit to max / min limits
      if (newVal > _camera_info.LensStatus.f_maximum_num)
      {
        newVal = (int)_camera_info.LensStatus.f_maximum_num;
      }
      // For example, with f_number_num 20 and a coarse step of 15, opening gives 5, which the
      // minimum of 10 raises to 10.
      if (newVal < _camera_info.LensStatus.f_minimum_num)
      {
        newVal = (int)_camera_info.LensStatus.f_minimum_num;
      }
      // If clamping leaves the position unchanged, nothing is sent and the no-change case is
      // logged.
      if (newVal != _camera_info.LensStatus.f_number_num)
      {
        LogString($"FastecShim.LensApertureStep - f_number_num: {_camera_info.LensStatus.f_number_num} -> {newVal}");
        LogFlush();
        // Lens settings are fetched right before the change, so other fields keep the camera's
        // values.
        _lens_settings = CurrentLensSettings();
        _lens_settings.f_number_num = (uint)newVal;
        _reqApertureSetting = _lens_settings.f_number_num;
        _lens_settings.f_number_div = _camera_info.LensStatus.f_number_div;
        _lens_settings.f_number_flags |= 2u;
        _lens_settings.flags |= 2u;
        ApplyLensSettings();
      }
      else
      {
        LogString($"FastecShim.LensApertureStep - f_number_num: {_camera_info.LensStatus.f_number_num} (no change needed)");
        LogFlush();
      }
    }
    // Return the lens focus minimum setting
    public uint LensFocusMinimum
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        // The focus minimum maps to focus_inf and the maximum to focus_near, so larger positions
        // are nearer.
        return _camera_info.LensStatus.focus_inf; 
      }
    }
    // Return the lens focus maximum setting
    public uint LensFocusMaximum
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        return _camera_info.LensStatus.focus_near;
      }
    }
    // Return the lens focus coarse adjustment step size.
    public uint LensFocusStepCoarse
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        // Focus steps follow the same span rules. For example, focus_inf 0 and focus_near 1000
        // give a coarse step of 100 and a fine step of 10.
        uint step = (uint)(Math.Ceiling((float)(LensFocusMaximum - LensFocusMinimum) / 10f));
        return (step > 0) ? step : 1;
      }
    }
    // Return the lens focus fine adjustment step size.
    public uint LensFocusStepFine
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0u;
        }
        uint step = (uint)(Math.Ceiling((float)(LensFocusMaximum - LensFocusMinimum) / 100f));
        return (step > 0) ? step : 1;
      }
    }
    // Lens focus position (current or request).
    // Example usage:
    //   uint actual = LensFocusSetting;
    //   LensFocusSetting = actual + LensFocusStepCoarse;
    //   actual = LensFocusSetting;
    public uint LensFocusSetting
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        return _camera_info.LensStatus.focus_pos;
      }
      set
      {
        if (!LensControlAvailable)
        {
          return;
        }
        _lens_settings = CurrentLensSettings();
        // The request is clamped to [focus_inf, focus_near] before the comparison, so an
        // out-of-range request goes to the nearest limit.
        _lens_settings.focus_pos = value;

        // limit to max / min limits
        if (_lens_settings.focus_pos > _camera_info.LensStatus.focus_near)
        {
          _lens_settings.focus_pos = _camera_info.LensStatus.focus_near;
        }
        if (_lens_settings.focus_pos < _camera_info.LensStatus.focus_inf)
        {
          _lens_settings.focus_pos = _camera_info.LensStatus.focus_inf;
        }

        if (_lens_settings.focus_pos != _camera_info.LensStatus.focus_pos)
        {
          // The requested position is stored in _reqFocusSetting; focus has no divisor to copy.
          _reqFocusSetting = _lens_settings.focus_pos;
          _lens_settings.focus_pos_flags |= 2u;
          _lens_settings.flags |= 2u;
          ApplyLensSettings();
        }
        else
        {
          LogString("FastecShim.LensFocusSetting.set - no change needed");
          LogFlush();
        }
      }
    }
    // Change the focus position setting in discreet steps.
    // Example usage:
    //    uint actual = LensFocusSetting;
    //    LensFocusStep(true, true);   // move forward 1 fine step
    //    LensFocusStep(false);        // move backward 1 coarse step
    public void LensFocusStep(bool near, bool fine = false)
    {
      if (!LensControlAvailable)
      {
        return;
      }
      uint step = fine ? LensFocusStepFine : LensFocusStepCoarse;
      int newVal;
      if (near)
      {
        // Near adds the step and far subtracts it, matching focus_near as the upper limit.
        newVal = (int)(_camera_info.LensStatus.focus_pos + step);
      }
      else
      {
        newVal = (int)(_camera_info.LensStatus.focus_pos - step);
      }
      // limit to max / min limits
      if (newVal > _camera_info.LensStatus.focus_near)
      {
        newVal = (int)_camera_info.LensStatus.focus_near;
      }
      // For example, with focus_pos 40 and a coarse step of 100, far gives a uint difference that
      // becomes -60 when cast to int, and the focus_inf limit of 0 raises it to 0.
      if (newVal < _camera_info.LensStatus.focus_inf)
      {
        newVal = (int)_camera_info.LensStatus.focus_inf;
      }
      if (newVal != _camera_info.LensStatus.focus_pos)
      {
        LogString($"FastecShim.LensFocusStep - focus_pos: {_camera_info.LensStatus.focus_pos} -> {newVal}");
        LogFlush();
        _lens_settings = CurrentLensSettings();
        _lens_settings.focus_pos = (uint)newVal;
        _reqFocusSetting = _lens_settings.focus_pos;
        _lens_settings.focus_pos_flags |= 2u;
        _lens_settings.flags |= 2u;
        ApplyLensSettings();
      }
      else
      {
        LogString($"FastecShim.LensFocusStep - focus_pos: {_camera_info.LensStatus.focus_pos} (no change needed)");
        LogFlush();
      }
    }
    // Return lens focal length
    public uint LensFocalLength
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        // Focal length is passed through from the status unchanged.
        return _camera_info.LensStatus.focal_len;
      }
    }
    // Return lens zoom minimum setting
    public uint LensZoomMinimum
    {
      get 
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        // The zoom minimum is fixed at 0 when a lens is connected.
        return 0; 
      }
    }
    // Return lens zoom maximum setting
    public uint LensZoomMaximum
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        // Zoom positions run from 0 to zoom_divisions - 1. For example, 101 divisions give 0..100,
        // a coarse step of 10 and a fine step of 1.
        return _camera_info.LensStatus.zoom_divisions - 1;
      }
    }
    // Return the lens zoom coarse adjustment step size.
    public uint LensZoomStepCoarse
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        uint step = (uint)(Math.Ceiling((float)(LensZoomMaximum - LensZoomMinimum) / 10f));
        return (step > 0) ? step : 1;
      }
    }
    // Return the lens zoom fine adjustment step size.
    public uint LensZoomStepFine
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0u;
        }
        uint step = (uint)(Math.Ceiling((float)(LensZoomMaximum - LensZoomMinimum) / 100f));
        return (step > 0) ? step : 1;
      }
    }
    // Lens zoom position (current or request).
    // Example usage:
    //    uint actual = LensZoomSetting;
    //    LensZoomSetting = actual + LensZoomStepCoarse;
    //    actual = LensZoomSetting;
    public uint LensZoomSetting
    {
      get
      {
        if (!LensControlAvailable)
        {
          return 0;
        }
        return _camera_info.LensStatus.zoom_pos;
      }
      set
      {
        if (!LensControlAvailable)
        {
          return;
        }
        _lens_settings = CurrentLensSettings();
        _lens_settings.zoom_pos = value;

        // limit to max / min limits
        if (_lens_settings.zoom_pos < 0)
        {
          _lens_settings.zoom_pos = 0;
        }
        // A request beyond the last division is lowered to zoom_divisions - 1; for example, 150
        // with 101 divisions becomes 100.
        if (_lens_settings.zoom_pos > (_camera_info.LensStatus.zoom_divisions - 1))
        {
          _lens_settings.zoom_pos = _camera_info.LensStatus.zoom_divisions - 1;
        }

        if (_lens_settings.zoom_pos != _camera_info.LensStatus.zoom_pos)
        {
          // As with focus, the request is kept in _reqZoomSetting, while the status is re-read
          // after the apply.
          _reqZoomSetting = _lens_settings.zoom_pos;
          _lens_settings.zoom_pos_flags |= 2u;
          _lens_settings.flags |= 2u;
          ApplyLensSettings();
        }
        else
        {
          LogString("FastecShim.LensZoomSetting.set - no change needed");
          LogFlush();
        }
      }
    }
    // Change the zoom position setting in discreet steps.
    // Example usage:
    //    uint actual = LensZoomSetting;
    //    LensZoomStep(true, true);   // decrement zoom by 1 fine step
    //    LensZoomStep(false);        // increment zoom by 1 coarse step
    public void LensZoomStep(bool wide, bool fine = false)
    {
      if (!LensControlAvailable)
      {
        return;
      }

      uint step = fine ? LensZoomStepFine : LensZoomStepCoarse;
      int newVal;
      if (wide)
      {
        // Wide subtracts the step and the other direction adds it. The result is clamped to
        // LensZoomMinimum and LensZoomMaximum, each of which checks LensControlAvailable again.
        newVal = (int)(_camera_info.LensStatus.zoom_pos - step);
      }
      else
      {
        newVal = (int)(_camera_info.LensStatus.zoom_pos + step);
      }
      // limit to max / min limits
      if (newVal < LensZoomMinimum)
      {
        newVal = (int)LensZoomMinimum;
      }
      if (newVal > LensZoomMaximum)
      {
        newVal = (int)LensZoomMaximum;
      }
      _lens_settings = CurrentLensSettings();
      // For example, with zoom_pos 3 and a coarse step of 10, wide gives -7, which is raised to 0,
      // so a change to 0 is sent.
      if (newVal != _camera_info.LensStatus.zoom_pos)
      {
        LogString($"FastecShim.LensZoomStep - zoom_pos: {_camera_info.LensStatus.zoom_pos} -> {newVal}");
        LogFlush();
        _lens_settings = CurrentLensSettings();
        _lens_settings.zoom_pos = (uint)newVal;
        _reqZoomSetting = _lens_settings.zoom_pos;
        _lens_settings.zoom_pos_flags |= 2u;
        _lens_settings.flags |= 2u;
        ApplyLensSettings();
      }
      else
      {
        LogString($"FastecShim.LensZoomStep - zoom_pos: {_camera_info.LensStatus.zoom_pos} (no change needed)");
        LogFlush();
      }
    }
    /// <summary>
    /// Sends the prepared _lens_settings. Both lens Valid flags are cleared first, so whatever the
    /// outcome, the next lens property read queries the camera.
    /// </summary>
    private void ApplyLensSettings()
    {
      _camera_info.LensSettingsValid = false;
      _camera_info.LensStatusValid = false;

      // note: value on return may be valid (as in correct) but may not match the request.
      if ((Fastec.FI_setup_lens_syn(_client_handle,
                                   _camera_handle,
                                   ref _lens_settings)) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.ApplyLensSettings - FI_setup_lens_syn failed (! = FI_OK)"));
      }
      // A 4u bit in the returned flags is logged, together with the full settings, as a parameter
      // error but is not thrown, unlike in SetStreamSettings.
      if ((_lens_settings.flags & 4u) != 0)
      {
        LogString("FastecShim.ApplyLensSettings - FI_setup_lens_syn returned FI_PARAM_ERROR");
        FastecUtility.Log_Lens_settings(_logger, _lens_settings);
      }
    }
    /// <summary>
    /// Passes a newly initialised struct through FI_setup_lens_syn and returns it; every lens
    /// change above uses the result as its starting point before editing a field and its flags.
    /// </summary>
    public Fastec.FI_LENS_SETTINGS CurrentLensSettings()
    {
      Fastec.FI_LENS_SETTINGS lensSettings = new Fastec.FI_LENS_SETTINGS();

      if ((Fastec.FI_lens_settings_init(ref lensSettings,
                                        Fastec.FI_LENS_SETTINGS_Size())) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.CurrentLensSettings - FI_lens_settings_init failed"));
      }
      if ((Fastec.FI_setup_lens_syn(_client_handle,
                                    _camera_handle,
                                    ref lensSettings)) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.CurrentLensSettings - FI_setup_lens_syn failed (! = FI_OK)"));
      }
      return lensSettings;
    }


    private bool GetTemperature()
    {
      // Only model names beginning with HS5 are queried; any other model returns false without
      // contacting the camera.
      if (ActiveCameraModel.StartsWith("HS5"))
      {
        Fastec.FI_TEMPERATURE temperature = new Fastec.FI_TEMPERATURE();
        if ((Fastec.FI_temperature_init(ref temperature,
                                       Fastec.FI_TEMPERATURE_Size())) != Fastec.FI_OK)
        {
          LogAndThrow(new Exception("FastecShim.GetTemperature - FI_temperature_init failed (! = FI_OK)"));
        }
        // A failed temperature query returns false instead of throwing, leaving the cache and its
        // flag unchanged.
        if ((Fastec.FI_temperature_syn(_client_handle,
                                      _camera_handle,
                                      ref temperature)) != Fastec.FI_OK)
        {
          return false;
        }

        _camera_info.Temperature = temperature;
        _camera_info.TemperatureValid = true;
        return true;
      }
      return false;
    }
    public Fastec.FI_TEMPERATURE CurrentTemperature
    {
      get
      {
        // The result of GetTemperature is ignored, so for a non-HS5 model or a failed query this
        // returns whatever struct is cached.
        if (!_camera_info.TemperatureValid)
        {
          GetTemperature();
        }
        return _camera_info.Temperature;
      }
    }

    // Force an update of the temperature
    public void UpdateTemperature()
    {
      // Queries only while the cached temperature is marked invalid.
      if (!_camera_info.TemperatureValid)
      {
        GetTemperature();
      }
    }

    // Download battery information
    private bool GetBatteryInfo()
    {
      Fastec.FI_BATTERY_INFO battery_info = new Fastec.FI_BATTERY_INFO();
      if ((Fastec.FI_battery_info_init(ref battery_info,
                                      Fastec.FI_BATTERY_INFO_Size())) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.GetBatteryInfo - FI_battery_info_init failed (! = FI_OK)"));
      }
      // A failed battery query returns false without throwing, and the cached copy stays as it
      // was.
      if ((Fastec.FI_get_battery_info(_client_handle,
                                     _camera_handle,
                                     ref battery_info)) != Fastec.FI_OK)
      {
        return false;
      }
      _camera_info.BatteryInfo = battery_info;
      _camera_info.BatteryInfoValid = true;
      return true;
    }
    public Fastec.FI_BATTERY_INFO CurrentBatteryInfo
    {
      get
      {
        // Same lazy pattern as temperature: a failed query still returns the cached struct.
        if (!_camera_info.BatteryInfoValid)
        {
          GetBatteryInfo();
        }
        return _camera_info.BatteryInfo;
      }
    }
    // Force an update of the battery information
    public void UpdateBatteryInfo()
    {
      if (!_camera_info.BatteryInfoValid)
      {
        GetBatteryInfo();
      }
    }

    void LogStartMonitor(DownloadStartMonitor sm)
    {
      // Dumps the monitor's state flags, tick count, and current and total retry counters, then
      // flushes once.
      LogString("    Active = " + sm.Active + "  Pause = " + sm.Pause);
      LogString("    Ticks = " + sm.Ticks + "  GotBuffer = " + sm.GotBuffer);
      LogString("    CurErrorRetries = " + sm.CurErrorRetries + "  CurNoFrmRetries = " + sm.CurNoFrmRetries);
      LogString("    TotErrorRetries = " + sm.TotErrorRetries + "  TotNoFrmRetries = " + sm.TotNoFrmRetries);
      LogFlush();
    }

    // force an update of the sync-in settings
    public void CurrentIOSettings()
    {
      // Refreshes the IO settings on every call, whatever the Valid flag says; the boolean result
      // is discarded.
      GetIOSettings();
    }

    // Download io settings
    private bool GetIOSettings()
    {
      Fastec.FI_IO_SETTINGS ioSettings = new Fastec.FI_IO_SETTINGS();
      if ((Fastec.FI_io_settings_init(ref ioSettings,
                                      Fastec.FI_IO_SETTINGS_Size())) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.IOSettings - FI_download_settings_init failed"));
      }
      if ((Fastec.FI_setup_io_syn(_client_handle,
                                  _camera_handle,
                                  ref ioSettings,
                                  ref ioSettings)) != Fastec.FI_OK)
      {
        // Unlike most downloads here, an IO query failure is logged as a warning and reported as
        // false.
        LogString("FastecShim.GetIOSettings - WARNING: FI_setup_io_syn failed (! = FI_OK)");
        LogFlush();
        return false;
      }
      _camera_info.IOSettings = ioSettings;
      _camera_info.IOSettingsValid = true;
      return true;
    }
    public uint CurrentSyncInFps()
    {
      // Queries the IO settings directly, without touching the cache, and returns
      // sync_in.sync_in_fps_timing from the reply.
      Fastec.FI_IO_SETTINGS ioSettings = new Fastec.FI_IO_SETTINGS();
      if ((Fastec.FI_io_settings_init(ref ioSettings,
                                      Fastec.FI_IO_SETTINGS_Size())) != Fastec.FI_OK)
      {
        LogAndThrow(new Exception("FastecShim.CurrentSyncInFps - FI_download_settings_init failed"));
      }
      if ((Fastec.FI_setup_io_syn(_client_handle,
                                  _camera_handle,
                                  ref ioSettings,
                                  ref ioSettings)) != Fastec.FI_OK)
      {
        // A failed query is only logged; execution continues and reads the field from the struct
        // as it stands.
        LogString("FastecShim.CurrentSyncInFps - FI_setup_io_syn failed (! = FI_OK)");
        LogFlush();
      }
      uint est = ioSettings.sync_in.sync_in_fps_timing;
      // The value is logged only when it differs from the last one returned, which keeps repeated
      // polling quiet.
      if (est != _prev_fps_timing)
      {
        LogString($"FastecShim.CurrentSyncInFps - sync_in.sync_in_fps_timing = {ioSettings.sync_in.sync_in_fps_timing}");
        LogFlush();
      }
      _prev_fps_timing = est;
      return est;
    }

    // Log current IO settings
    public void Log_IOSettings(String hdr=null)
    {
      // IO settings are fetched only when none are cached, so this can log values read earlier.
      if (!_camera_info.IOSettingsValid)
      {
        GetIOSettings();
      }
      LogString("");
      // The header line is written only when it is non-null and non-empty; the blank line before
      // it is always written.
      if (hdr != null && hdr.Length > 0)
      {
        LogString(hdr);
      }
      FastecUtility.Log_IO_settings(_logger, _camera_info.IOSettings);
    }
    public void Log_IOSettingsSyncIn(String hdr=null)
    {
      if (!_camera_info.IOSettingsValid)
      {
        GetIOSettings();
      }
      LogString("");
      if (hdr != null && hdr.Length > 0)
      {
        LogString(hdr);
      }
      // Logs only the sync_in part of the cached IO settings.
      FastecUtility.Log_SI_settings(_logger, _camera_info.IOSettings.sync_in);
    }

    // Log current modal setup
    public void Log_ModalSetup(String hdr=null)
    {
      // Capture and IO settings are re-read unconditionally, so the sync-in values logged below
      // come from this query.
      GetCaptureSettings();
      GetIOSettings();
      LogString("");
      if (hdr != null && hdr.Length > 0)
      {
        LogString(hdr);
      }
      LogString("    frmRt = " + Framerate.ToString("f2") +
                String.Format("  frameSize = {0}x{1}", Width, Height));
      LogString("    exp = " + Shutter.ToString("f2") +
                "  brt% = " + ShutterPercentage.ToString("f2") +
                "   anGn = " + AnalogGain.ToString());
      LogString($"    syncIn:  enable = {_camera_info.IOSettings.sync_in.enable}" +
                $"  ppfFrmRt = {_camera_info.IOSettings.sync_in.ppf_master_frame_rate}");
      LogString("");
      LogFlush();
    }
    public void Log_CurrentSyncInSettings(String hdr)
    {
      // Both refreshes run before io is taken from the cache, so the dump shows the latest reply.
      GetCaptureSettings();
      GetIOSettings();
      Fastec.FI_IO_SETTINGS io = _camera_info.IOSettings;
      LogString("");
      if (hdr != null && hdr.Length > 0)
      {
        LogString(hdr);
      }
      LogString($"    enable = {io.sync_in.enable}");
      LogString($"    pulse_per_frame = {io.sync_in.pulse_per_frame}");
      // Each ranged sync-in value is printed on one line together with its min and max limits.
      LogString($"    ppf_master_frame_rate = {io.sync_in.ppf_master_frame_rate}" +
                $"  min = {io.sync_in.ppf_master_frame_rate_min}" +
                $"  max = {io.sync_in.ppf_master_frame_rate_max}");
      LogString($"    ppf_divisor = {io.sync_in.ppf_divisor}" +
                $"  min = {io.sync_in.ppf_divisor_min}" +
                $"  max = {io.sync_in.ppf_divisor_max}");
      LogString($"    pps_delay = {io.sync_in.pps_delay}" +
                $"  min = {io.sync_in.pps_delay_min}" +
                $"  max = {io.sync_in.pps_delay_max}");
      LogString($"    falling_edge = {io.sync_in.falling_edge}");
      LogString("");
      LogFlush();
    }

    #endregion
  }

}
