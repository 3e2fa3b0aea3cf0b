/*
 * Keeps a client-side cache of one camera's state for the FastecImaging library: the camera handle
 * and name, live and playback flags, posted-buffer counters, user recording lengths, and copies of
 * the library's settings and status records, each paired with a validity flag. The cache only
 * stores values; every change arrives through a property setter or a Clear method, and reading,
 * writing or sending settings happens elsewhere. The Clear*Flags methods zero the per-field flag
 * words inside the cached records, while ClearValidFlags marks whole records as stale. The file
 * also defines holders for downloaded frames and buffers, and queued operations whose Type tag,
 * set in each subclass constructor, tells a consumer which subclass to cast to.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using FastecImaging;
using static FastecImaging.Fastec;

namespace MelvaLia
{
    /// <summary>
    /// Per-camera cache. It makes no library calls except the record init and size functions in
    /// InitSettings, and it never uses or releases the handle it stores.
    /// </summary>
    public class FastecCameraInfo
    {
        private string             name = String.Empty;
        /// <summary>
        /// IntPtr.Zero means no handle has been assigned; InitSettings puts it back to zero.
        /// </summary>
        private IntPtr             cam_h = IntPtr.Zero;  // handle to camera
        /// <summary>
        /// These state flags and buffer counters are plain storage. Nothing in this class acts on
        /// them; only InitSettings resets them, and only the copy constructor carries them over.
        /// </summary>
        private bool               going_offline = false;
        private bool               live_ready = false;
        private bool               live_streaming = false;
        private bool               playback_ready = false;
        private bool               playback_streaming = false;
        private bool               playback_loop = false;
        private UInt32             live_buffers_posted = 0;
        private UInt32             playback_buffers_posted = 0;

        // camera information
        private bool               camera_information_valid = false;
        /// <summary>
        /// Each cached record is paired with the _valid flag just above it. This class never sets a
        /// flag to true itself; callers do that through the *Valid properties, and the copy
        /// constructor carries flags over.
        /// </summary>
        private FI_CAMERA_INFORMATION camera_information;
        private bool               analog_gain_settings_valid = false;
        private FI_ANALOG_GAIN     analog_gain_settings;
        private bool               capture_settings_valid = false;
        private FI_CAPTURE_SETTINGS capture_settings;
        private bool               command_valid = false;
        private FI_COMMAND         command;
        private bool               download_settings_valid = false;
        private FI_DOWNLOAD_SETTINGS download_settings;
        private bool               io_settings_valid = false;
        private FI_IO_SETTINGS     io_settings;
        private bool               playback_settings_valid = false;
        private FI_PLAYBACK_SETTINGS playback_settings;
        private bool               stream_settings_valid = false;
        private FI_STREAM_SETTINGS stream_settings;
        private bool               progress_valid = false;
        private FI_PROGRESS        progress;
        private bool               lens_status_valid = false;
        private FI_LENS_STATUS     lens_status;
        private bool               lens_settings_valid = false;
        private FI_LENS_SETTINGS   lens_settings;
        private bool               temperature_valid = false;
        private FI_TEMPERATURE     temperature;
        private bool               battery_info_valid = false;
        private FI_BATTERY_INFO    battery_info;

        // User's playback and record parameters
        private UInt32             user_recording_frames = 0;
        /// <summary>
        /// The user recording values are set only through their properties; UserTotalFrames adds
        /// the first two together.
        /// </summary>
        private UInt32             user_preTrigger_frames = 0;
        /// <summary>
        /// Starts as Time. InitSettings does not touch the three user fields, so their initializers
        /// are the only defaults.
        /// </summary>
        private enRecLengthPreserve user_preserve_recording_length = enRecLengthPreserve.Time;

        /// <summary>
        /// Leaves an empty name and a zero handle, with the initialized records marked invalid.
        /// </summary>
        public FastecCameraInfo()
        {
            InitSettings();
        }

        /// <summary>
        /// Wraps a handle the caller already holds, under a display name; the handle is stored as
        /// given and not checked.
        /// </summary>
        public FastecCameraInfo( IntPtr cam_h, string name )
        {
            InitSettings();

            // These assignments have to come after InitSettings, because InitSettings sets cam_h
            // to IntPtr.Zero and name to empty and would overwrite them.
            this.cam_h = cam_h;
            this.name = name;
        }

        /// <summary>
        /// Copies every field of c, including all validity flags and the user recording values.
        /// InitSettings runs first, so the init calls are made, but each field it sets is then
        /// overwritten from c.
        /// </summary>
        public FastecCameraInfo( FastecCameraInfo c )
        {
            InitSettings();

            name = c.Name;
            cam_h = c.Handle;
            going_offline = c.going_offline;
            live_ready = c.live_ready;
            live_streaming = c.live_streaming;
            playback_ready = c.playback_ready;
            playback_streaming = c.playback_streaming;
            playback_loop = c.playback_loop;
            live_buffers_posted = c.live_buffers_posted;
            playback_buffers_posted = c.playback_buffers_posted;
            user_recording_frames = c.user_recording_frames;
            user_preTrigger_frames = c.user_preTrigger_frames;
            user_preserve_recording_length = c.user_preserve_recording_length;
            camera_information_valid = c.camera_information_valid;
            camera_information = c.camera_information;
            capture_settings_valid = c.capture_settings_valid;
            capture_settings = c.capture_settings;
            analog_gain_settings_valid = c.analog_gain_settings_valid;
            analog_gain_settings = c.analog_gain_settings;
            command_valid = c.command_valid;
            command = c.command;
            download_settings_valid = c.download_settings_valid;
            download_settings = c.download_settings;
            io_settings_valid = c.io_settings_valid;
            io_settings = c.io_settings;
            lens_status_valid = c.lens_status_valid;
            lens_status = c.lens_status;
            lens_settings_valid = c.lens_settings_valid;
            lens_settings = c.lens_settings;
            temperature_valid = c.temperature_valid;
            temperature = c.temperature;
            battery_info_valid = c.battery_info_valid;
            battery_info = c.battery_info;
            playback_settings_valid = c.playback_settings_valid;
            playback_settings = c.playback_settings;
            stream_settings_valid = c.stream_settings_valid;
            stream_settings = c.stream_settings;
            progress_valid = c.progress_valid;
            progress = c.progress;
        }

        /// <summary>
        /// Resets the handle, name, state flags, counters and most validity flags, then has the
        /// library initialize seven records with their expected sizes. temperature_valid and
        /// battery_info_valid are not reset here; they keep their field initializers in the
        /// constructors.
        /// </summary>
        private void InitSettings()
        {
            name = String.Empty;
            cam_h = IntPtr.Zero;
            going_offline = false;
            live_ready = false;
            live_streaming = false;
            playback_ready = false;
            playback_streaming = false;
            playback_loop = false;
            live_buffers_posted = 0;
            playback_buffers_posted = 0;

            camera_information_valid = false;
            command_valid = false;
            capture_settings_valid = false;
            analog_gain_settings_valid = false;
            download_settings_valid = false;
            playback_settings_valid = false;
            progress_valid = false;
            io_settings_valid = false;
            stream_settings_valid = false;
            lens_status_valid = false;
            lens_settings_valid = false;

            // make sure everything has the right size values for rev
            FI_command_init( ref command, FI_COMMAND_Size() );
            // Each init call takes the record by ref along with the matching size function, so the
            // record is set up before it is used or handed back to the library.
            FI_camera_information_init( ref camera_information, FI_CAMERA_INFORMATION_Size() );
            FI_capture_settings_init( ref capture_settings, FI_CAPTURE_SETTINGS_Size() );
            FI_analog_gain_init( ref analog_gain_settings, FI_ANALOG_GAIN_Size() );
            FI_download_settings_init( ref download_settings, FI_DOWNLOAD_SETTINGS_Size() );
            FI_playback_settings_init( ref playback_settings, FI_PLAYBACK_SETTINGS_Size() );
            FI_io_settings_init( ref io_settings, FI_IO_SETTINGS_Size() );
            // Progress has no library init call here, so it is reset by building a new default
            // value. Stream settings, lens status, lens settings, temperature and battery info get
            // no init call in this method.
            progress = new FI_PROGRESS();  // clear the progress info
        }

        /// <summary>
        /// Marks cached records as stale without touching their contents, so the data stays
        /// readable but callers should treat it as out of date until they set the flag again.
        /// temperature_valid and battery_info_valid are not changed here.
        /// </summary>
        public void ClearValidFlags()
        {
            camera_information_valid = false;
            command_valid = false;
            capture_settings_valid = false;
            analog_gain_settings_valid = false;
            download_settings_valid = false;
            playback_settings_valid = false;
            progress_valid = false;
            io_settings_valid = false;
            stream_settings_valid = false;
            lens_status_valid = false;
            lens_settings_valid = false;
        }
        /// <summary>
        /// Clear flags for all settings, especially for when we want to update
        /// settings in the camera.  Settings that are updated in the camera
        /// will report back with flags set for any values that have been modified
        /// in the camera...hence the need to clear the flags first.
        /// </summary>
        public void ClearAllFlags()
        {
            // Each helper zeroes flags in a different record, so the call order does not matter.
            // Command, stream settings and progress flags are not cleared by this method.
            ClearCaptureFlags();
            ClearAnalogGainFlags();
            ClearDownloadFlags();
            ClearPlaybackFlags();
            ClearIOFlags();
            ClearLensSettingsFlags();
            ClearLensStatusFlags();
        }

        /// <summary>
        /// Zeroes the capture record's own flags and every flags word in its sensor, record and
        /// exposure sub-records, covering ROI, bit, BNS and FPN modes, length, rate, trigger and
        /// exposure.
        /// </summary>
        public void ClearCaptureFlags()
        {
            capture_settings.flags = 0;
            capture_settings.sensor.flags = 0;
            capture_settings.sensor.bit_mode_flags = 0;
            capture_settings.sensor.bns_mode_flags = 0;
            capture_settings.sensor.fpn_mode_flags = 0;
            capture_settings.sensor.roi_height_flags = 0;
            capture_settings.sensor.roi_width_flags = 0;
            capture_settings.sensor.roi_x_offset_flags = 0;
            capture_settings.sensor.roi_y_offset_flags = 0;
            capture_settings.record.flags = 0;
            capture_settings.record.length_flags = 0;
            capture_settings.record.rate_flags = 0;
            capture_settings.record.trigger_flags = 0;
            capture_settings.exposure.flags = 0;
            capture_settings.exposure.exposure_flags = 0;
        }

        /// <summary>
        /// The analog gain record has a single flags word, so clearing it is enough.
        /// </summary>
        public void ClearAnalogGainFlags()
        {
            analog_gain_settings.flags = 0;
        }

        /// <summary>
        /// Clears the download record's top-level flags and each per-field flag: format, JPEG
        /// quality, start/stop, and both turbo values.
        /// </summary>
        public void ClearDownloadFlags()
        {
            download_settings.flags = 0;
            download_settings.format_flags = 0;
            download_settings.jpeg_quality_flags = 0;
            download_settings.start_flags = 0;
            download_settings.stop_flags = 0;
            download_settings.turbo_delay_us_flags = 0;
            download_settings.turbo_pkt_len_flags = 0;
        }

        /// <summary>
        /// Clears the playback record's flags for current position, cut-in/cut-out, interval and
        /// mode.
        /// </summary>
        public void ClearPlaybackFlags()
        {
            playback_settings.flags = 0;
            playback_settings.current_flags = 0;
            playback_settings.cut_in_flags = 0;
            playback_settings.cut_out_flags = 0;
            playback_settings.interval_flags = 0;
            playback_settings.mode_flags = 0;
        }

        /// <summary>
        /// Walks each IO sub-record (trigger in/out, sync in/out, arm in/out) and zeroes its own
        /// flags plus each of its per-field flags. For the fan, only its top-level flags word is
        /// cleared.
        /// </summary>
        public void ClearIOFlags()
        {
            io_settings.flags = 0;
            io_settings.trigger_in.flags = 0;
            io_settings.trigger_in.enable_flags = 0;
            io_settings.trigger_in.falling_edge_flags = 0;
            io_settings.trigger_out.flags = 0;
            io_settings.trigger_out.enable_flags = 0;
            io_settings.trigger_out.pass_through_flags = 0;
            io_settings.trigger_out.invert_flags = 0;
            io_settings.trigger_out.active_low_flags = 0;
            io_settings.trigger_out.width_ms_flags = 0;
            io_settings.sync_in.flags = 0;
            io_settings.sync_in.enable_flags = 0;
            io_settings.sync_in.pulse_per_frame_flags = 0;
            io_settings.sync_in.ppf_master_frame_rate_flags = 0;
            io_settings.sync_in.ppf_divisor_flags = 0;
            io_settings.sync_in.pps_delay_flags = 0;
            io_settings.sync_in.falling_edge_flags = 0;
            io_settings.sync_out.flags = 0;
            io_settings.sync_out.enable_flags = 0;
            io_settings.sync_out.pulse_type_flags = 0;
            io_settings.sync_out.invert_pass_through_flags = 0;
            io_settings.sync_out.duty_cycle_flags = 0;
            io_settings.sync_out.shutter_enable_flags = 0;
            io_settings.sync_out.active_low_flags = 0;
            io_settings.arm_in.flags = 0;
            io_settings.arm_in.enable_flags = 0;
            io_settings.arm_in.use_edge_not_level_low_flags = 0;
            io_settings.arm_in.discard_images_flags = 0;
            io_settings.arm_in.falling_edge_flags = 0;
            io_settings.arm_out.flags = 0;
            io_settings.arm_out.enable_flags = 0;
            io_settings.arm_out.pass_through_flags = 0;
            io_settings.arm_out.invert_pass_through_flags = 0;
            io_settings.arm_out.active_low_flags = 0;
            io_settings.arm_out.use_pulse_width_flags = 0;
            io_settings.arm_out.pulse_width_flags = 0;
            io_settings.fan.flags = 0;
        }

        /// <summary>
        /// Zeroes every per-field flag of the lens status record: connection, power, communication,
        /// name, focal length, focus, f-number, zoom and apex.
        /// </summary>
        public void ClearLensStatusFlags()
        {
            lens_status.flags = 0;
            lens_status.apex_flags = 0;
            lens_status.connected_flags = 0;
            lens_status.ez_enabled_flags = 0;
            lens_status.focal_len_flags = 0;
            lens_status.focal_len_tele_flags = 0;
            lens_status.focal_len_wide_flags = 0;
            lens_status.focus_inf_flags = 0;
            lens_status.focus_min_flags = 0;
            lens_status.focus_near_flags = 0;
            lens_status.focus_pos_flags = 0;
            lens_status.f_maximum_flags = 0;
            lens_status.f_minimum_flags = 0;
            lens_status.f_number_flags = 0;
            lens_status.manual_focus_flags = 0;
            lens_status.name_flags = 0;
            lens_status.powered_flags = 0;
            lens_status.talking_flags = 0;
            lens_status.zoom_divisions_flags = 0;
            lens_status.zoom_pos_flags = 0;
        }

        /// <summary>
        /// Zeroes the lens settings flags for power, f-number, focus position and zoom position.
        /// </summary>
        public void ClearLensSettingsFlags()
        {
            lens_settings.flags = 0;
            lens_settings.power_flags = 0;
            lens_settings.f_number_flags = 0;
            lens_settings.focus_pos_flags = 0;
            lens_settings.zoom_pos_flags = 0;
        }

        /// <summary>
        /// The state and validity properties below are plain read/write wrappers that run no logic
        /// and make no checks.
        /// </summary>
        public bool GoingOffline
        {
            get { return going_offline; }
            set { going_offline = value; }
        }

        public bool LiveReady
        {
            get { return live_ready; }
            set { live_ready = value; }
        }

        public bool LiveStreaming
        {
            get { return live_streaming; }
            set { live_streaming = value; }
        }

        public bool PlaybackReady
        {
            get { return playback_ready; }
            set { playback_ready = value; }
        }

        public bool PlaybackStreaming
        {
            get { return playback_streaming; }
            set { playback_streaming = value; }
        }

        public bool PlaybackLoop
        {
            get { return playback_loop; }
            set { playback_loop = value; }
        }

        /// <summary>
        /// Setting a *Valid property to true does not check the contents of the paired record; the
        /// flag only records what the caller asserts.
        /// </summary>
        public bool CameraInformationValid
        {
            get { return camera_information_valid; }
            set { camera_information_valid = value; }
        }

        public bool CommandValid
        {
            get { return command_valid; }
            set { command_valid = value; }
        }

        public bool CaptureSettingsValid
        {
            get { return capture_settings_valid; }
            set { capture_settings_valid = value; }
        }

        public bool AnalogGainSettingsValid
        {
            get { return analog_gain_settings_valid; }
            set { analog_gain_settings_valid = value; }
        }

        public bool DownloadSettingsValid
        {
            get { return download_settings_valid; }
            set { download_settings_valid = value; }
        }

        public bool IOSettingsValid
        {
            get { return io_settings_valid; }
            set { io_settings_valid = value; }
        }

        public bool LensSettingsValid
        {
            get { return lens_settings_valid; }
            set { lens_settings_valid = value; }
        }

        public bool TemperatureValid
        {
            get { return temperature_valid; }
            set { temperature_valid = value; }
        }

        public bool BatteryInfoValid
        {
            get { return battery_info_valid; }
            set { battery_info_valid = value; }
        }

        public bool LensStatusValid
        {
            get { return lens_status_valid; }
            set { lens_status_valid = value; }
        }

        public bool PlaybackSettingsValid
        {
            get { return playback_settings_valid; }
            set { playback_settings_valid = value; }
        }

        public bool StreamSettingsValid
        {
            get { return stream_settings_valid; }
            set { stream_settings_valid = value; }
        }

        public bool ProgressValid
        {
            get { return progress_valid; }
            set { progress_valid = value; }
        }

        /// <summary>
        /// The posted-buffer counters are stored as given; this class never increments or
        /// decrements them.
        /// </summary>
        public UInt32 LiveBuffersPosted
        {
            get { return live_buffers_posted; }
            set { live_buffers_posted = value; }
        }

        public UInt32 PlaybackBuffersPosted
        {
            get { return playback_buffers_posted; }
            set { playback_buffers_posted = value; }
        }

        public UInt32 UserRecordingFrames
        {
            get { return user_recording_frames; }
            set { user_recording_frames = value; }
        }

        public UInt32 UserPreTriggerFrames
        {
            get { return user_preTrigger_frames; }
            set { user_preTrigger_frames = value; }
        }

        /// <summary>
        /// Computed on every read and not stored. For example, 100 pre-trigger frames plus 900
        /// recording frames gives 1000. The UInt32 sum wraps around if the total goes past
        /// UInt32.MaxValue, unless the build uses checked arithmetic.
        /// </summary>
        public UInt32 UserTotalFrames
        {
            get { return user_preTrigger_frames + user_recording_frames; }
        }

        /// <summary>
        /// Says which part of the recording length to keep when settings change; the value is only
        /// stored here.
        /// </summary>
        public enRecLengthPreserve UserPreserveRecordingLength
        {
            get { return user_preserve_recording_length; }
            set { user_preserve_recording_length = value; }
        }

        /// <summary>
        /// The record properties hand back and replace whole records. They do not update the
        /// matching *Valid flag, so a caller that assigns a record should set the flag as well.
        /// </summary>
        public FI_CAMERA_INFORMATION CameraInformation
        {
            get { return camera_information; }
            set { camera_information = value; }
        }

        public FI_CAPTURE_SETTINGS CaptureSettings
        {
            get { return capture_settings; }
            set { capture_settings = value; }
        }

        public FI_ANALOG_GAIN AnalogGainSettings
        {
            get { return analog_gain_settings; }
            set { analog_gain_settings = value; }
        }

        public FI_COMMAND Command
        {
            get { return command; }
            set { command = value; }
        }

        public FI_DOWNLOAD_SETTINGS DownloadSettings
        {
            get { return download_settings; }
            set { download_settings = value; }
        }

        public FI_IO_SETTINGS IOSettings
        {
            get { return io_settings; }
            set { io_settings = value; }
        }

        public FI_LENS_STATUS LensStatus
        {
            get { return lens_status; }
            set { lens_status = value; }
        }

        public FI_LENS_SETTINGS LensSettings
        {
            get { return lens_settings; }
            set { lens_settings = value; }
        }

        public FI_TEMPERATURE Temperature
        {
            get { return temperature; }
            set { temperature = value; }
        }

        public FI_BATTERY_INFO BatteryInfo
        {
            get { return battery_info; }
            set { battery_info = value; }
        }

        public FI_PLAYBACK_SETTINGS PlaybackSettings
        {
            get { return playback_settings; }
            set { playback_settings = value; }
        }

        public FI_STREAM_SETTINGS StreamSettings
        {
            get { return stream_settings; }
            set { stream_settings = value; }
        }

        public FI_PROGRESS Progress
        {
            get { return progress; }
            set { progress = value; }
        }

        /// <summary>
        /// Replacing the handle keeps every cached record and flag as it is.
        /// </summary>
        public IntPtr Handle
        {
            get { return cam_h; }
            set { cam_h = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Reads the code from the cached command record no matter what CommandValid says, so
        /// before a command has been cached it returns whatever FI_command_init left in that field.
        /// </summary>
        public UInt32 State
        {
            get { return command.code; }
        }
    }

    /// <summary>
    /// Hold a data buffer related to a download (frame).  A frame that is missing
    /// from the download is represented without a buffer and marked as missing.
    /// </summary>
    public class FastecDownloadBuffer
    {
        /// <summary>
        /// When the frame is missing, length and flags are zero and the buffer is null; otherwise
        /// they hold the values given to the constructor.
        /// </summary>
        private UInt32 _frameNo;
        private UInt64 _frameLength;
        private UInt32 _flags;
        private FastecRxBuffer _buff;
        private bool _err;
        private bool _eos;
        private bool _missing;

        /// <summary>
        /// Builds an entry for a frame that arrived; the buffer reference is stored as given and
        /// Missing is false.
        /// </summary>
        public FastecDownloadBuffer(UInt32 frameNo, UInt64 frameLength, UInt32 flags, FastecRxBuffer buff, bool err, bool eos)
        {
            _frameNo = frameNo;
            _frameLength = frameLength;
            _flags = flags;
            _buff = buff;
            _err = err;
            _eos = eos;
            _missing = false;
        }

        /// <summary>
        /// Builds a placeholder for a frame that never arrived so the download can still be indexed
        /// by frame number; Buffer is null and Missing is true.
        /// </summary>
        public FastecDownloadBuffer(UInt32 frameNo)
        {
            _frameNo = frameNo;
            _frameLength = 0;
            _flags = 0;
            _buff = null;
            _err = false;
            _eos = false;
            _missing = true;
        }
        public UInt32 FrameNumber
        {
            get { return _frameNo; }
        }
        public UInt64 FrameLength
        {
            get { return _frameLength; }
        }
        public UInt32 Flags
        {
            get { return _flags; }
        }
        /// <summary>
        /// Null for a missing frame, so check Missing before using it.
        /// </summary>
        public FastecRxBuffer Buffer
        {
            get { return _buff; }
        }
        public bool Error
        {
            get { return _err; }
        }
        public bool Missing
        {
            get { return _missing; }
        }
        public bool EndOfStream
        {
            get { return _eos; }
        }
    }

    /// <summary>
    /// One frame handed out to consumers, holding either 16-bit or 8-bit pixel data along with its
    /// number, time and status flags.
    /// </summary>
    public class FastecDownloadFrame
    {
        private UInt32      frameNo;   // order in stream/download for frame
        private DateTime    frameTime; // "PC time" when frame was downloaded to PC
        private UInt16[]    words;  // click or still frame data pointer (REFERENCE: no local copy here) for 16-bit image
        private byte[]      bytes;  // click or still frame data pointer (REFERENCE: no local copy here) for 8-bit image
        private bool        error;  // frame data had an error somewhere
        private bool        endOfStream; // eos flag to help know where rolling buffer starts

        /// <summary>
        /// The 16-bit constructor sets bytes to null, so FrameData_8 returns null on a frame built
        /// this way.
        /// </summary>
        public FastecDownloadFrame(UInt32 frmNo, DateTime frmTime, UInt16[] frmData, bool err, bool eosSet)
        {
            frameNo = frmNo;
            frameTime = frmTime;
            words = frmData;
            bytes = null;
            error = err;
            endOfStream = eosSet;
        }

        /// <summary>
        /// The 8-bit constructor sets words to null, so FrameData_16 returns null on a frame built
        /// this way.
        /// </summary>
        public FastecDownloadFrame( UInt32 frmNo, DateTime frmTime, byte[] frmData, bool err, bool eosSet )
        {
            frameNo = frmNo;
            frameTime = frmTime;
            words = null;
            bytes = frmData;
            error = err;
            endOfStream = eosSet;
        }
        public UInt32 FrameNumber
        {
            get { return frameNo; }
        }
        public DateTime FrameTime
        {
            get { return frameTime; }
        }
        /// <summary>
        /// Returns the caller's own array, so changes to that array show up here too.
        /// </summary>
        public UInt16[] FrameData_16
        {
            get { return words; }
        }
        public byte[] FrameData_8
        {
            get { return bytes; }
        }
        public bool Error
        {
            get { return error; }
        }
        public bool EndOfStream
        {
            get { return endOfStream; }
        }
    }




    /// <summary>
    /// Base class for queued requests; the base constructor sets Unknown and each subclass
    /// constructor replaces it with its own tag.
    /// </summary>
    public class FastecQueuedOperation
    {
        protected FastecQueuedOperationType _type;

        public FastecQueuedOperation()
        {
            _type = FastecQueuedOperationType.Unknown;
        }
        /// <summary>
        /// A consumer can switch on Type and then cast to the matching subclass. Unknown means a
        /// bare FastecQueuedOperation was queued.
        /// </summary>
        public FastecQueuedOperationType Type
        {
            get { return _type; }
        }
    }
    /// <summary>
    /// A queued command code, kept as a raw UInt32 and not checked here.
    /// </summary>
    public class FastecQueuedStateChange : FastecQueuedOperation
    {
        private UInt32 _commandCode;

        public FastecQueuedStateChange( UInt32 commandCode )
        {
            _type = FastecQueuedOperationType.StateChange;
            _commandCode = commandCode;
        }

        public UInt32 CommandCode
        {
            get { return _commandCode; }
        }
    }

    /// <summary>
    /// A capture parameter change. The values are stored as Object, so value types are boxed and
    /// the consumer has to unbox them with the type it expects.
    /// </summary>
    public class FastecQueuedCaptureSetting : FastecQueuedOperation
    {
        FastecQueuedCaptureParameter _param;
        Object _value;
        Object _value2;

        /// <summary>
        /// value2 defaults to null, which is all a single-value parameter needs.
        /// </summary>
        public FastecQueuedCaptureSetting(FastecQueuedCaptureParameter param, Object value, Object value2 = null )
        {
            _type = FastecQueuedOperationType.CaptureSetting;
            _param = param; _value = value; _value2 = value2;
        }

        public FastecQueuedCaptureParameter Parameter
        {
            get { return _param; }
        }
        public Object Value
        {
            get { return _value; }
        }

        public Object Value2
        {
            get { return _value2; }
        }
    }

    /// <summary>
    /// Same layout as the capture setting, tagged AnalogGain and keyed by an analog gain parameter.
    /// </summary>
    public class FastecQueuedAnalogGainSetting : FastecQueuedOperation
    {
        FastecQueuedAnalogGainParameter _param;
        Object _value;
        Object _value2;

        public FastecQueuedAnalogGainSetting(FastecQueuedAnalogGainParameter param, Object value, Object value2 = null)
        {
            _type = FastecQueuedOperationType.AnalogGain;
            _param = param; _value = value; _value2 = value2;
        }

        public FastecQueuedAnalogGainParameter Parameter
        {
            get { return _param; }
        }

        public Object Value
        {
            get { return _value; }
        }

        public Object Value2
        {
            get { return _value2; }
        }
    }
    /// <summary>
    /// Same layout as the capture setting, tagged IO and keyed by an IO parameter; Value2 is null
    /// unless a second value was given.
    /// </summary>
    public class FastecQueuedIOSetting : FastecQueuedOperation
    {
        FastecQueuedIOParameter _param;
        Object _value;
        Object _value2;

        public FastecQueuedIOSetting(FastecQueuedIOParameter param, Object value, Object value2 = null)
        {
            _type = FastecQueuedOperationType.IO;
            _param = param; _value = value; _value2 = value2;
        }
        public FastecQueuedIOParameter Parameter
        {
            get { return _param; }
        }

        public Object Value
        {
            get { return _value; }
        }
        public Object Value2
        {
            get { return _value2; }
        }
    }
}
