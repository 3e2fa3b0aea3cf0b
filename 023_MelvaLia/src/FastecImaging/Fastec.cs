/*
 * Wraps the native camera library FastecCamLib.dll through P/Invoke, exposing each "CS_"-prefixed
 * export as a static method with StdCall convention. The signatures chain together: FI_register
 * yields a client handle, FI_get_handle_by_name takes that client handle and yields a camera
 * handle, and most other calls take both. The many structs mirror native memory layouts field for
 * field. Their *_init and *_syn calls take them by ref, the init calls also taking a byte size
 * from the *_Size helpers. Media information and save settings cross the boundary as JSON text
 * instead, handled with System.Text.Json.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Runtime.InteropServices;

namespace FastecImaging
{
	public partial class Fastec
	{

		#region Constants

		/// <summary>
		/// 1048576 bytes is 1024 x 1024, one mebibyte.
		/// </summary>
		public const int FI_STREAM_RX_BUFFER_SIZE = 1048576; // 1024K

		/// <summary>
		/// Parameter flags each occupy one bit, so they can be OR-ed into a single UInt32 *_flags
		/// field; for example FI_PARAM_SET | FI_PARAM_CHANGE is 0x0A and is tested with &amp;.
		/// </summary>
		public const UInt32 FI_PARAM_SET = 0x00000002; 
		public const UInt32 FI_PARAM_ERROR = 0x00000004;
		public const UInt32 FI_PARAM_CHANGE = 0x00000008;

		/// <summary>
		/// One bit per state, so a combined value such as FI_STATE_ARM | FI_STATE_TRIGGER (0x06)
		/// can be held in one word and each state tested with &amp;.
		/// </summary>
		public const UInt32 FI_STATE_IDLE = 0x00000001;
		public const UInt32 FI_STATE_ARM = 0x00000002;
		public const UInt32 FI_STATE_TRIGGER = 0x00000004;
		public const UInt32 FI_STATE_REVIEW = 0x00000008;
		public const UInt32 FI_STATE_POWERDOWN = 0x00000010;
		public const UInt32 FI_STATE_UPDATE = 0x00000020;
		public const UInt32 FI_STATE_DEARM = 0x00000040;

		/// <summary>
		/// Read-result bits share one flags word; START_OF_FRAME | END_OF_FRAME gives 0x03, and
		/// each bit must stay distinct for &amp; tests to work.
		/// </summary>
		public const UInt32 FI_READ_START_OF_FRAME = 0x00000001;
		public const UInt32 FI_READ_END_OF_FRAME = 0x00000002;
		public const UInt32 FI_READ_END_OF_STREAM = 0x00000004;
		public const UInt32 FI_READ_ERROR = 0x00000008;

		/// <summary>
		/// These are option bits, not numeric gains: 1.50 is bit 1 (0x02), not the value 1.5, and a
		/// set of options fits in one UInt32.
		/// </summary>
		public const UInt32 FI_ANALOG_GAIN_1_00 = 0x00000001;
		public const UInt32 FI_ANALOG_GAIN_1_50 = 0x00000002;
		public const UInt32 FI_ANALOG_GAIN_2_00 = 0x00000004;
		public const UInt32 FI_ANALOG_GAIN_2_50 = 0x00000008;
		public const UInt32 FI_ANALOG_GAIN_3_00 = 0x00000010;
		public const UInt32 FI_ANALOG_GAIN_3_50 = 0x00000020;
		public const UInt32 FI_ANALOG_GAIN_4_00 = 0x00000040;
		public const UInt32 FI_ANALOG_GAIN_4_50 = 0x00000080;

		/// <summary>
		/// Unlike the bit groups around it, these are sequential codes 0 to 4, so they are compared
		/// with == rather than masked.
		/// </summary>
		public const UInt32 FI_BATTERY_NO_INFO = 0;
		public const UInt32 FI_BATTERY_NO_BATTERY = 1;
		public const UInt32 FI_BATTERY_IDLE = 2;
		public const UInt32 FI_BATTERY_DISCHARGING = 3;
		public const UInt32 FI_BATTERY_CHARGING = 4;

		/// <summary>
		/// Nine one-bit modes reaching 0x100, which is past a byte, so the UInt32 type is needed
		/// for the full set.
		/// </summary>
		public const UInt32 FI_BIT_MODE_7_0 = 0x00000001;
		public const UInt32 FI_BIT_MODE_8_1 = 0x00000002;
		public const UInt32 FI_BIT_MODE_9_2 = 0x00000004;
		public const UInt32 FI_BIT_MODE_10_3 = 0x00000008;
		public const UInt32 FI_BIT_MODE_11_4 = 0x00000010;
		public const UInt32 FI_BIT_MODE_9_0 = 0x00000020;
		public const UInt32 FI_BIT_MODE_10_1 = 0x00000040;
		public const UInt32 FI_BIT_MODE_11_2 = 0x00000080;
		public const UInt32 FI_BIT_MODE_11_0 = 0x00000100;

		/// <summary>
		/// Binning mode options, one bit each from 0x01 to 0x20.
		/// </summary>
		public const UInt32 FI_BNS_MODE_NORMAL = 0x00000001;
		public const UInt32 FI_BNS_MODE_2XB = 0x00000002;
		public const UInt32 FI_BNS_MODE_4XB = 0x00000004;
		public const UInt32 FI_BNS_MODE_2XS = 0x00000008;
		public const UInt32 FI_BNS_MODE_4XS = 0x00000010;
		public const UInt32 FI_BNS_MODE_2XBS = 0x00000020;

		/// <summary>
		/// Fixed-pattern-noise mode options, one bit each so several can be listed in one
		/// capability word.
		/// </summary>
		public const UInt32 FI_FPN_MODE_OFF = 0x00000001;
		public const UInt32 FI_FPN_MODE_SENSOR = 0x00000002;
		public const UInt32 FI_FPN_MODE_PIXEL = 0x00000004;
		public const UInt32 FI_FPN_MODE_UNCALIBRATED = 0x00000008;
		public const UInt32 FI_FPN_MODE_CALIBRATE = 0x00000010;

		/// <summary>
		/// Output format options as single bits; a combination such as JPEG | TIFF is 0x03.
		/// </summary>
		public const UInt32 FI_FORMAT_JPEG = 0x00000001;
		public const UInt32 FI_FORMAT_TIFF = 0x00000002;
		public const UInt32 FI_FORMAT_BMP = 0x00000004;
		public const UInt32 FI_FORMAT_DNG = 0x00000008;
		public const UInt32 FI_FORMAT_RAW = 0x00000010;
		public const UInt32 FI_FORMAT_PACK = 0x00000020;

		/// <summary>
		/// Playback direction options, one bit each.
		/// </summary>
		public const UInt32 FI_PLAY_FORWARD = 0x00000001;
		public const UInt32 FI_PLAY_REVERSE = 0x00000002;
		public const UInt32 FI_PLAY_PAUSE = 0x00000004;

		#endregion

		#region General API

		/// <summary>
		/// Returns the native library's major version number as a plain Int32 with no wrapper.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_VersionMaj")]
		public static extern Int32 FI_apiVersionMaj();

		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_VersionMin")]
		public static extern Int32 FI_apiVersionMin();

		/// <summary>
		/// Passes the control value straight through to the native trace switch.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_trace")]
		public static extern void FI_trace(Int32 control);

		/// <summary>
		/// Declared to return IntPtr rather than string, because a string return type would make
		/// the marshaller free the native buffer after copying it.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CS_FI_str_flags")]
		private static extern IntPtr piFI_str_flags(UInt32 flags);

		/// <summary>
		/// Copies ANSI characters from the returned pointer up to the first null into a managed
		/// string; a zero pointer yields null.
		/// </summary>
		public static String FI_str_flags(UInt32 flags)
		{
			return Marshal.PtrToStringAnsi(piFI_str_flags(flags));
		}
		#endregion

		#region Administrative API

		/// <summary>
		/// The path is marshalled as a null-terminated ANSI string.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CS_FI_logger_file")]
		public static extern FI_STATUS FI_logger_file([MarshalAs(UnmanagedType.LPStr)] String log_file);

		/// <summary>
		/// The delegate is marshalled as a native function pointer and the cookie as a
		/// pointer-sized opaque value handed back to the callback.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_register")]
		private static extern FI_STATUS piFI_register(out IntPtr cli_h, FI_CBDelegate f, IntPtr cookie);

		/// <summary>
		/// Converts the Int32 cookie to IntPtr, calls the native register and clears the handle on
		/// failure. The function pointer stays valid only while the delegate object is reachable,
		/// so a caller expecting later callbacks keeps its own reference to cb_func.
		/// </summary>
		public static FI_STATUS FI_register(out IntPtr cli_h, FI_CBDelegate cb_func = null, Int32 cookie = -1)
		{
			// The default -1 is sign-extended, giving a pointer with every bit set on both 32-bit
			// and 64-bit processes.
			IntPtr cookptr = new IntPtr(cookie);

			FI_STATUS sts = piFI_register(out cli_h, cb_func, cookptr);

			// On failure the handle is forced to IntPtr.Zero, so callers can test the handle
			// rather than rely on what the native side left in it.
			if( sts != FI_STATUS.FI_OK )
			{
				cli_h = IntPtr.Zero;
			}

			return sts;
		}

		/// <summary>
		/// Takes the client handle obtained from FI_register.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_unregister")]
		public static extern FI_STATUS FI_unregister(IntPtr cli_h);
		
		/// <summary>
		/// Lock and unlock both take the client handle and the camera handle obtained from
		/// FI_get_handle_by_name.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_lockCamera")]
		public static extern FI_STATUS FI_lockCamera(IntPtr cli_h, IntPtr cam_h);
		
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_unlockCamera")]
		public static extern FI_STATUS FI_unlockCamera(IntPtr cli_h, IntPtr cam_h);

		/// <summary>
		/// Takes no handles, unlike the other administrative calls.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_shutdown")]
		public static extern FI_STATUS FI_shutdown();

		/// <summary>
		/// The name goes in as a char array marked [In], so it is copied to native memory only and
		/// never back. Under the default ANSI character set each char becomes one byte.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_get_handle_by_name")]
		private static extern FI_STATUS piFI_get_handle_by_name(IntPtr cli_h, out IntPtr cam_h, [In] char[] name);

		/// <summary>
		/// Builds a null-terminated character array from the name, looks up the camera handle, and
		/// clears the handle on failure. A null name throws at ToCharArray; an empty name sends
		/// just the terminator.
		/// </summary>
		public static FI_STATUS FI_get_handle_by_name(IntPtr cli_h, out IntPtr cam_h, String name)
		{
			char[] cam_name = name.ToCharArray();
			// Resize keeps the existing characters and grows the array by one; for "CAM1" the
			// array becomes five chars, with index 4 free for the terminator.
			Array.Resize(ref cam_name, cam_name.Length + 1);
			cam_name[cam_name.Length - 1] = '\0';

			FI_STATUS sts = piFI_get_handle_by_name(cli_h, out cam_h, cam_name);

			// As in FI_register, a failed lookup leaves cam_h as IntPtr.Zero.
			if( sts != FI_STATUS.FI_OK )
			{
				cam_h = IntPtr.Zero;
			}

			return sts;
		}
		/// <summary>
		/// Takes the same client and camera handle pair that FI_get_handle_by_name produced.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_release_handle")]
		public static extern FI_STATUS FI_release_handle(IntPtr cli_h, IntPtr cam_h);

		#endregion

		#region JSON Parser API

		/// <summary>
		/// Takes the struct by ref together with its byte size, which FI_CAMERA_INFORMATION_Size
		/// computes with Marshal.SizeOf.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_camera_information_init")]
		public static extern FI_STATUS FI_camera_information_init(ref FI_CAMERA_INFORMATION info_struct, UInt32 info_size);

		/// <summary>
		/// Fills info_out through a ref parameter; the struct's fixed-size char arrays are
		/// marshalled by value in both directions.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_get_camera_information_syn")]
		public static extern FI_STATUS FI_get_camera_information_syn(IntPtr cli_h, IntPtr cam_h, ref FI_CAMERA_INFORMATION info_out);

		public class FI_DeviceInfo
		{
			public long avail { get; set; }
			public long devsize { get; set; }
			public bool @internal { get; set; }
			public string label { get; set; }
			public string mountdir { get; set; }
			public string name { get; set; }
			public int type { get; set; }
		}

		/// <summary>
		/// Each array maps one JSON key; a key absent from the text leaves its array null, and an
		/// empty JSON array gives a zero-length array.
		/// </summary>
		public class FI_MediaInfo
		{
			public FI_DeviceInfo[] nvme { get; set; }
			public FI_DeviceInfo[] sdcard { get; set; }
			public FI_DeviceInfo[] usb { get; set; }
		}
		/// <summary>
		/// The buffer is marshalled as an ANSI string; passing null with a zero length is the first
		/// half of the size-then-fill sequence used by the wrapper below.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_get_camera_media_syn")]
		public static extern FI_STATUS piFI_get_camera_media_syn(IntPtr cli_h, IntPtr cam_h, [MarshalAs(UnmanagedType.LPStr)] StringBuilder jsonData, ref UInt32 jsonLength);

		/// <summary>
		/// Makes two native calls: the first, with a null buffer, obtains the JSON length, and the
		/// second fills a buffer of that capacity. The text is then deserialized; cam_media stays
		/// null unless both calls return FI_OK. Malformed JSON makes Deserialize throw
		/// JsonException, and the text "null" yields null.
		/// </summary>
		public static FI_STATUS FI_get_camera_media_syn(IntPtr cli_h, IntPtr cam_h, out FI_MediaInfo cam_media)
		{
			FI_STATUS sts = FI_STATUS.FI_OK;
			cam_media = null;
			UInt32 json_len = 0;
			// The code relies on this call writing the required length into json_len, since that
			// value sizes the buffer for the second call.
			sts = piFI_get_camera_media_syn(cli_h, cam_h, null, ref json_len);
			if (sts == FI_STATUS.FI_OK)
			{
				// The capacity comes from the probed length, for example 120 gives a 120-character
				// buffer. A UInt32 above Int32.MaxValue casts to a negative number, and a negative
				// capacity makes the StringBuilder constructor throw ArgumentOutOfRangeException.
				StringBuilder _jsonString = new StringBuilder((Int32)json_len);
				sts = piFI_get_camera_media_syn(cli_h, cam_h, _jsonString, ref json_len);

				if( sts == FI_STATUS.FI_OK )
				{
					// Deserialization maps keys onto FI_MediaInfo and FI_DeviceInfo properties by
					// exact name; unknown keys are ignored.
					cam_media = JsonSerializer.Deserialize<FI_MediaInfo>(_jsonString.ToString());
				}
			}

			return sts;
		}

		/// <summary>
		/// Each *_init call here takes its struct by ref plus the size from the matching *_Size
		/// helper, so struct and size always travel as a pair.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_command_init")]
		public static extern FI_STATUS FI_command_init(ref FI_COMMAND cmd_struct, UInt32 cmd_size);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_analog_gain_init")]
		public static extern FI_STATUS FI_analog_gain_init(ref FI_ANALOG_GAIN ag_struct, UInt32 ag_size);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_battery_info_init")]
		public static extern FI_STATUS FI_battery_info_init(ref FI_BATTERY_INFO batt_info, UInt32 bi_size);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_capture_settings_init")]
		public static extern FI_STATUS FI_capture_settings_init(ref FI_CAPTURE_SETTINGS cap_struct, UInt32 cap_size);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_download_settings_init")]
		public static extern FI_STATUS FI_download_settings_init(ref FI_DOWNLOAD_SETTINGS download_struct, UInt32 ds_size);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_io_settings_init")]
		public static extern FI_STATUS FI_io_settings_init(ref FI_IO_SETTINGS io_struct, UInt32 io_size);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_lens_settings_init")]
		public static extern FI_STATUS FI_lens_settings_init(ref FI_LENS_SETTINGS lens_settings, UInt32 io_size);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_lens_status_init")]
		public static extern FI_STATUS FI_lens_status_init(ref FI_LENS_STATUS lens_status, UInt32 status_size);
		/// <summary>
		/// The size helper for FI_PLAYBACK_SETTINGS supplies the size argument, as for the other
		/// init calls.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_playback_settings_init")]
		public static extern FI_STATUS FI_playback_settings_init(ref FI_PLAYBACK_SETTINGS s, UInt32 size);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_stream_settings_init")]
		public static extern FI_STATUS FI_stream_settings_init(ref FI_STREAM_SETTINGS s, UInt32 size);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_temperature_init")]
		public static extern FI_STATUS FI_temperature_init(ref FI_TEMPERATURE s, UInt32 size);

		#endregion

		#region Discovery channel streams

		/// <summary>
		/// Subscribe and unsubscribe take the same handle pair.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_subscribe")]
		public static extern FI_STATUS FI_subscribe(IntPtr cli_h, IntPtr cam_h);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_unsubscribe")]
		public static extern FI_STATUS FI_unsubscribe(IntPtr cli_h, IntPtr cam_h);

		/// <summary>
		/// Takes the read-stream struct by ref with the size from FI_READ_STREAM_Size.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_read_stream_init")]
		public static extern FI_STATUS FI_read_stream_init(ref FI_READ_STREAM read_struct, UInt32 rs_size);

		/// <summary>
		/// A bool parameter is marshalled by default as a 4-byte Win32 BOOL, with 0 for false and 1
		/// for true.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_discover_pause")]
		public static extern FI_STATUS FI_discover_pause(bool pause);

		#endregion

		#region Data channel streams

		/// <summary>
		/// FI_READ_STREAM holds only blittable fields, so passing it by ref hands the native side a
		/// pinned pointer to the caller's own struct.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_download")]
		public static extern FI_STATUS FI_download(IntPtr cli_h, IntPtr cam_h, ref FI_READ_STREAM info);

		/// <summary>
		/// Same entry point as the ref overload; the IntPtr form lets the caller pass IntPtr.Zero
		/// or memory it allocated and pinned itself.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_download")]
		public static extern FI_STATUS FI_download(IntPtr cli_h, IntPtr cam_h, IntPtr info);

		/// <summary>
		/// Ref form of the live call, sharing the CS_FI_live export with the overload below.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_live")]
		public static extern FI_STATUS FI_live(IntPtr cli_h, IntPtr cam_h, ref FI_READ_STREAM info);

		/// <summary>
		/// IntPtr form of the live call, for a null pointer or caller-managed memory.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_live")]
		public static extern FI_STATUS FI_live(IntPtr cli_h, IntPtr cam_h, IntPtr info);

		/// <summary>
		/// Enable is an Int32, so the value is passed as given rather than converted from a bool.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_live_enable")]
		public static extern FI_STATUS FI_live_enable(IntPtr cli_h, IntPtr cam_h, Int32 enable);

		/// <summary>
		/// Ref form of play; FI_PLAY_* bits describe direction elsewhere in this class.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_play")]
		public static extern FI_STATUS FI_play(IntPtr cli_h, IntPtr cam_h, ref FI_READ_STREAM info);

		/// <summary>
		/// IntPtr form of play, sharing the CS_FI_play export.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_play")]
		public static extern FI_STATUS FI_play(IntPtr cli_h, IntPtr cam_h, IntPtr info);

		#endregion

		#region Command channel synchronous calls

		/// <summary>
		/// Input and output use separate FI_COMMAND structs, so the request is kept apart from what
		/// comes back.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_command_syn")]
		public static extern FI_STATUS FI_command_syn(IntPtr cli_h, IntPtr cam_h, ref FI_COMMAND cmd_in, ref FI_COMMAND cmd_out);
		/// <summary>
		/// Synchronous counterpart of FI_download, taking only the ref form of the read-stream
		/// struct.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_download_syn")]
		public static extern FI_STATUS FI_download_syn(IntPtr cli_h, IntPtr cam_h, ref FI_READ_STREAM info);

		/// <summary>
		/// Fills a single FI_LENS_STATUS by ref.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_get_lens_status")]
		public static extern FI_STATUS FI_get_lens_status(IntPtr cli_h, IntPtr cam_h, ref FI_LENS_STATUS info);
		/// <summary>
		/// Get and set of analog gain share one struct type; analog_gain holds one FI_ANALOG_GAIN_*
		/// bit.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_get_analog_gain")]
		public static extern FI_STATUS FI_get_analog_gain(IntPtr cli_h, IntPtr cam_h, ref FI_ANALOG_GAIN ag_out);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_set_analog_gain")]
		public static extern FI_STATUS FI_set_analog_gain(IntPtr cli_h, IntPtr cam_h, ref FI_ANALOG_GAIN ag_in);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_get_battery_info")]
		public static extern FI_STATUS FI_get_battery_info(IntPtr cli_h, IntPtr cam_h, ref FI_BATTERY_INFO ag_out);
		/// <summary>
		/// The capture settings struct embeds sensor, record and exposure structs inline, so its
		/// marshalled layout depends on their field order too.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_setup_capture_syn")]
		public static extern FI_STATUS FI_setup_capture_syn(IntPtr cli_h, IntPtr cam_h, ref FI_CAPTURE_SETTINGS cap_in, ref FI_CAPTURE_SETTINGS cap_out);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_setup_download_syn")]
		public static extern FI_STATUS FI_setup_download_syn(IntPtr cli_h, IntPtr cam_h, ref FI_DOWNLOAD_SETTINGS ds_in, ref FI_DOWNLOAD_SETTINGS ds_out);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_setup_io_syn")]
		public static extern FI_STATUS FI_setup_io_syn(IntPtr cli_h, IntPtr cam_h, ref FI_IO_SETTINGS cap_in, ref FI_IO_SETTINGS cap_out);
		/// <summary>
		/// Takes a single ref struct, unlike the in/out pairs used by the other setup calls.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_setup_lens_syn")]
		public static extern FI_STATUS FI_setup_lens_syn(IntPtr cli_h, IntPtr cam_h, ref FI_LENS_SETTINGS lens_settings);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_setup_playback_syn")]
		public static extern FI_STATUS FI_setup_playback_syn(IntPtr cli_h, IntPtr cam_h, ref FI_PLAYBACK_SETTINGS pb_in, ref FI_PLAYBACK_SETTINGS pb_out);
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_setup_stream_syn")]
		public static extern FI_STATUS FI_setup_stream_syn(IntPtr cli_h, IntPtr cam_h, ref FI_STREAM_SETTINGS pb_in, ref FI_STREAM_SETTINGS pb_out);
		/// <summary>
		/// Fills an FI_TEMPERATURE struct by ref.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_temperature_syn")]
		public static extern FI_STATUS FI_temperature_syn(IntPtr cli_h, IntPtr cam_h, ref FI_TEMPERATURE temp_info);

		#endregion

		#region Save operation

		/// <summary>
		/// Serialized to JSON with property names as keys exactly as written, so renaming a
		/// property changes the text sent. Null strings appear as JSON null.
		/// </summary>
		public class FI_SaveSettings
		{
			public ulong frame_start { get; set; }
			public ulong frame_end { get; set; }
			public ulong format { get; set; }
			public ulong avi_codec { get; set; }
			public bool use_camera_name { get; set; }
			public int jpeg_quality { get; set; }
			public int playback_rate { get; set; }
			public int h264_quality { get; set; }
			public int h264_speed { get; set; }
			public bool h264_enable_all_keyframes { get; set; }
			public ulong dst_info { get; set; }
			public string dstpath { get; set; }
			public bool save_metadata_cfg { get; set; }
			public bool save_pfmd { get; set; }
			public string tag { get; set; }
			public string comment { get; set; }
			public bool shared_mem { get; set; }

		}

		/// <summary>
		/// The JSON text is marshalled as a null-terminated ANSI string.
		/// </summary>
		[DllImport(@"FastecCamLib.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CS_FI_camera_save")]
		public static extern FI_STATUS piFi_camera_save(IntPtr cli_h, IntPtr cam_h, [MarshalAs(UnmanagedType.LPStr)] string save_json);

		/// <summary>
		/// Serializes the settings and passes the text on; a default instance gives numeric zeros,
		/// false booleans and null strings. A null settings object serializes to the text "null".
		/// </summary>
		public static FI_STATUS FI_start_camera_save_syn(IntPtr cli_h, IntPtr cam_h, FI_SaveSettings settings)
		{
			string json = JsonSerializer.Serialize(settings);
			return piFi_camera_save( cli_h,  cam_h, json );
		}

		#endregion

		#region Auxiliary functions

		/// <summary>
		/// Marshal.SizeOf gives the unmanaged size including padding and ByValArray lengths.
		/// FI_ANALOG_GAIN, for example, is 2+2+4+4+4 = 16 bytes.
		/// </summary>
		public static UInt32 FI_CAMERA_INFORMATION_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_CAMERA_INFORMATION) );
		}
		/// <summary>
		/// FI_COMMAND is 2+2 bytes of version followed by five UInt32 fields, 24 bytes with no
		/// padding.
		/// </summary>
		public static UInt32 FI_COMMAND_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_COMMAND) );
		}
		public static UInt32 FI_ANALOG_GAIN_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_ANALOG_GAIN) );
		}
		public static UInt32 FI_BATTERY_INFO_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_BATTERY_INFO) );
		}
		public static UInt32 FI_CAPTURE_SETTINGS_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_CAPTURE_SETTINGS) );
		}
		public static UInt32 FI_IO_SETTINGS_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_IO_SETTINGS) );
		}
		public static UInt32 FI_LENS_SETTINGS_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_LENS_SETTINGS) );
		}
		public static UInt32 FI_LENS_STATUS_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_LENS_STATUS) );
		}
		/// <summary>
		/// FI_READ_STREAM has padding: on a 64-bit process the 8-byte buffer pointer starts at
		/// offset 8, and trailing padding rounds the struct to 56 bytes.
		/// </summary>
		public static UInt32 FI_READ_STREAM_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_READ_STREAM) );
		}
		public static UInt32 FI_DOWNLOAD_SETTINGS_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_DOWNLOAD_SETTINGS) );
		}
		public static UInt32 FI_PLAYBACK_SETTINGS_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_PLAYBACK_SETTINGS) );
		}
		public static UInt32 FI_STREAM_SETTINGS_Size()
		{
			return (UInt32)Marshal.SizeOf( typeof(FI_STREAM_SETTINGS) );
		}
		public static UInt32 FI_TEMPERATURE_Size()
		{
			// FI_TEMPERATURE is 8 bytes of header plus nine 4-byte floats, 44 bytes.
			return (UInt32)Marshal.SizeOf( typeof(FI_TEMPERATURE) );
		}
		#endregion



		#region Structures

		/// <summary>
		/// C# structs default to sequential layout, so the field order here is the binary layout
		/// the native side reads. Reordering or inserting fields shifts every later offset.
		/// </summary>
		public struct FI_AI_SETTINGS
		{
			public UInt32 flags;
			public UInt32 enable;
			public UInt32 enable_flags;
			public UInt32 enable_capable;
			public UInt32 use_edge_not_level_low;
			public UInt32 use_edge_not_level_low_flags;
			public UInt32 discard_images;
			public UInt32 discard_images_flags;
			public UInt32 falling_edge;
			public UInt32 falling_edge_flags;
		}
		/// <summary>
		/// Top-level structs open with ver_maj and ver_min, followed by a flags word, before their
		/// settings.
		/// </summary>
		public struct FI_ANALOG_GAIN
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public UInt32 analog_gain;
			public UInt32 analog_gain_capable;
		}
		public struct FI_AO_SETTINGS
		{
			public UInt32 flags;
			public UInt32 enable;
			public UInt32 enable_flags;
			public UInt32 enable_capable;
			public UInt32 pass_through;
			public UInt32 pass_through_flags;
			public UInt32 invert_pass_through;
			public UInt32 invert_pass_through_flags;
			public UInt32 active_low;
			public UInt32 active_low_flags;
			public UInt32 use_pulse_width;
			public UInt32 use_pulse_width_flags;
			public UInt32 pulse_width;
			public UInt32 pulse_width_flags;
			public UInt32 pulse_width_min;
			public UInt32 pulse_width_max;
		}

		/// <summary>
		/// battery_state takes the sequential FI_BATTERY_* codes and charge_percentage a plain
		/// number.
		/// </summary>
		public struct FI_BATTERY_INFO
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public UInt32 battery_state;
			public UInt32 charge_percentage;
		}

		/// <summary>
		/// The char arrays are fixed size and, under the default ANSI struct setting, take one byte
		/// per char; adapter_name occupies 49 bytes, padded to the next 4-byte boundary before its
		/// flags field. Converting one to a string needs trimming at the first '\0'.
		/// </summary>
		public struct FI_CAMERA_INFORMATION
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
			public char[] adapter_name;
			public UInt32 adapter_name_flags;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
			public char[] device_version;
			public UInt32 device_version_flags;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
			public char[] manufacturer_info;
			public UInt32 manufacturer_info_flags;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
			public char[] manufacturer_name;
			public UInt32 manufacturer_name_flags;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
			public char[] model_name;
			public UInt32 model_name_flags;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
			public char[] serial_number;
			public UInt32 serial_number_flags;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
			public char[] user_defined_name;
			public UInt32 user_defined_name_flags;
			public UInt32 camera_saves_allowed;
		}

		/// <summary>
		/// Holds its three sub-structs by value, not by reference, so they are laid out inline
		/// after flags.
		/// </summary>
		public struct FI_CAPTURE_SETTINGS
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public FI_SENSOR_SETTINGS sensor;

			public FI_RECORD_SETTINGS record;

			public FI_EXPOSURE_SETTINGS exposure;
		}

		/// <summary>
		/// The callback uses Cdecl while the imports use StdCall; the attribute must match how the
		/// native side calls it, because on 32-bit x86 the two differ in who removes arguments from
		/// the stack.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void FI_CBDelegate(FI_EVENT ev, IntPtr cli_h, IntPtr cam_h, IntPtr cb_data, IntPtr cookie);
		/// <summary>
		/// Carries a command code with its flags and capability word, plus a separate
		/// shutdown_request field.
		/// </summary>
		public struct FI_COMMAND
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public UInt32 code;

			public UInt32 code_flags;

			public UInt32 code_capable;

			public UInt32 shutdown_request;
		}

		/// <summary>
		/// start and stop are signed Int32 while their _flags fields are unsigned, so changing
		/// either type changes how the native values are read.
		/// </summary>
		public struct FI_DOWNLOAD_SETTINGS
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public UInt32 turbo_pkt_len;
			public UInt32 turbo_pkt_len_flags;

			public UInt32 turbo_delay_us;
			public UInt32 turbo_delay_us_flags;

			public Int32 start;
			public UInt32 start_flags;
			public Int32 start_max;

			public Int32 stop;
			public UInt32 stop_flags;
			public Int32 stop_max;

			public UInt32 jpeg_quality;
			public UInt32 jpeg_quality_flags;
			public UInt32 jpeg_quality_min;
			public UInt32 jpeg_quality_max;

			public UInt32 format;
			public UInt32 format_flags;
			public UInt32 format_capable;

			public UInt32 rate_control_flags;

			public UInt32 pause_count;
			public UInt32 resume_count;
		}

		/// <summary>
		/// Values are explicit from 1 to 14; the enum marshals as a 4-byte int as the first
		/// callback argument.
		/// </summary>
		public enum FI_EVENT
		{
			FI_DISCOVERY = 1,
			FI_END = 2,
			FI_CAPTURE_CHANGE = 3,
			FI_STATE = 4,
			FI_DOWNLOAD_CHANGE = 5,
			FI_IO_CHANGE = 6,
			FI_LENS_CHANGE = 7,
			FI_PLAYBACK_CHANGE = 8,
			FI_STREAM_CHANGE = 9,
			FI_RECEIVE_DOWNLOAD_STREAM = 10,
			FI_RECEIVE_LIVEVIEW_STREAM = 11,
			FI_RECEIVE_PLAYBACK_STREAM = 12,
			FI_PROGRESS_UPDATE = 13,
			FI_STREAM_NEGOTIATION = 14
		};

		/// <summary>
		/// Exposure and lowlight each follow the value, flags, max, min (and for exposure, mod)
		/// pattern.
		/// </summary>
		public struct FI_EXPOSURE_SETTINGS
		{
			public UInt32 flags;
			public UInt32 exposure;
			public UInt32 exposure_flags;
			public UInt32 exposure_max;
			public UInt32 exposure_min;
			public UInt32 exposure_mod;
			public UInt32 lowlight;
			public UInt32 lowlight_flags;
			public UInt32 lowlight_max;
			public UInt32 lowlight_min;
		}

		public struct FI_FAN_CONTROL
		{
			public UInt32 flags;
			public UInt32 fan_disable;
		}
		/// <summary>
		/// Here voltage_flags comes before voltage, the reverse of the value-then-flags order
		/// elsewhere; layout follows this order.
		/// </summary>
		public struct FI_GP_SETTINGS
		{
			public UInt32 flags;
			public UInt32 voltage_flags;
			public UInt32 voltage;
		}
		/// <summary>
		/// Eight sub-structs are embedded inline in this order, after the version and flags header.
		/// </summary>
		public struct FI_IO_SETTINGS
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public FI_GP_SETTINGS ext_io_pref;

			public FI_TI_SETTINGS trigger_in;

			public FI_TO_SETTINGS trigger_out;

			public FI_SI_SETTINGS sync_in;

			public FI_SO_SETTINGS sync_out;

			public FI_AI_SETTINGS arm_in;

			public FI_AO_SETTINGS arm_out;

			public FI_FAN_CONTROL fan;
		}

		/// <summary>
		/// The f-number is a numerator and divisor pair, for example 28 and 10 for 2.8.
		/// </summary>
		public struct FI_LENS_SETTINGS
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public UInt32 power;
			public UInt32 power_flags;

			public UInt32 f_number_num;
			public UInt32 f_number_div;
			public UInt32 f_number_flags;

			public UInt32 focus_pos;
			public UInt32 focus_pos_flags;

			public UInt32 zoom_pos;
			public UInt32 zoom_pos_flags;
		}

		/// <summary>
		/// name is a 65-char fixed array sitting between focal_len_flags and name_flags, so its
		/// size shifts every later field.
		/// </summary>
		public struct FI_LENS_STATUS
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public UInt32 connected;
			public UInt32 connected_flags;

			public UInt32 powered;
			public UInt32 powered_flags;

			public UInt32 talking;
			public UInt32 talking_flags;

			public UInt32 apex;
			public UInt32 apex_flags;

			public UInt32 f_number_num;
			public UInt32 f_number_div;
			public UInt32 f_number_flags;

			public UInt32 f_minimum_num;
			public UInt32 f_minimum_div;
			public UInt32 f_minimum_flags;

			public UInt32 f_maximum_num;
			public UInt32 f_maximum_div;
			public UInt32 f_maximum_flags;

			public UInt32 focus_pos;
			public UInt32 focus_pos_flags;

			public UInt32 focus_min;
			public UInt32 focus_min_flags;

			public UInt32 focus_near;
			public UInt32 focus_near_flags;

			public UInt32 focus_inf;
			public UInt32 focus_inf_flags;

			public UInt32 manual_focus;
			public UInt32 manual_focus_flags;

			public UInt32 zoom_pos;
			public UInt32 zoom_pos_flags;

			public UInt32 focal_len;
			public UInt32 focal_len_flags;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
			public char[] name;
			public UInt32 name_flags;

			public UInt32 focal_len_tele;
			public UInt32 focal_len_tele_flags;

			public UInt32 focal_len_wide;
			public UInt32 focal_len_wide_flags;

			public UInt32 zoom_divisions;
			public UInt32 zoom_divisions_flags;

			public UInt32 ez_enabled;
			public UInt32 ez_enabled_flags;
		}

		/// <summary>
		/// Each position (current, cut_in, cut_out) follows the value, flags, max pattern.
		/// </summary>
		public struct FI_PLAYBACK_SETTINGS
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public UInt32 mode;
			public UInt32 mode_flags;
			public UInt32 mode_capable;

			public UInt32 current;
			public UInt32 current_flags;
			public UInt32 current_max;

			public UInt32 cut_in;
			public UInt32 cut_in_flags;
			public UInt32 cut_in_max;

			public UInt32 cut_out;
			public UInt32 cut_out_flags;
			public UInt32 cut_out_max;

			public UInt32 interval;
			public UInt32 interval_flags;

			public UInt32 trigger;
			public UInt32 trigger_flags;
		}

		/// <summary>
		/// type holds an FI_PROGRESS_TYPES value as a plain UInt32.
		/// </summary>
		public struct FI_PROGRESS
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public UInt32 type;
			public UInt32 num_frames;
			public UInt32 trigger;
			public UInt32 current_frame;
			public UInt32 save_percentage;
			public UInt32 save_status;
		}

		/// <summary>
		/// Implicit numbering starts at 0: recording 0, saving 1, formatting 2.
		/// </summary>
		public enum FI_PROGRESS_TYPES
		{
			PROGRESS_RECORDING,
			PROGRESS_SAVING,
			PROGRESS_FORMATTING
		};

		/// <summary>
		/// buffer is a raw pointer and size and length are 64-bit; with the 32-bit fields between
		/// them this struct gets padding, as noted at FI_READ_STREAM_Size.
		/// </summary>
		public struct FI_READ_STREAM
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public IntPtr buffer;

			public UInt64 size;

			public UInt32 flags;

			public UInt64 length;
			public UInt64 frame_length;
			public UInt32 frame_id;
		}

		/// <summary>
		/// Implicit values run from 0 for RECORD_IM_BASIC to 5 for RECORD_LR_SATA_BROC.
		/// </summary>
		public enum FI_RECORD_MODES
		{
			RECORD_IM_BASIC,
			RECORD_IM_ROC,
			RECORD_IM_BROC,
			RECORD_LR_SATA_BASIC,
			RECORD_LR_SATA_ROC,
			RECORD_LR_SATA_BROC
		};

		/// <summary>
		/// rate carries a separate rate_divisor, so a frame rate can be expressed as a ratio such
		/// as 1000 over 1.
		/// </summary>
		public struct FI_RECORD_SETTINGS
		{
			public UInt32 flags;

			public UInt32 mode;
			public UInt32 mode_flags;

			public UInt32 length;
			public UInt32 length_flags;
			public UInt32 length_max;

			public UInt32 trigger;
			public UInt32 trigger_flags;

			public UInt32 rate;
			public UInt32 rate_divisor;
			public UInt32 rate_flags;
			public UInt32 rate_max;
			public UInt32 rate_min;
			public UInt32 rate_mod;
		}

		/// <summary>
		/// Each mode carries value, flags and a capable word of FI_*_MODE bits; each
		/// region-of-interest dimension carries value, flags, max, min and mod.
		/// </summary>
		public struct FI_SENSOR_SETTINGS
		{
			public UInt32 flags;

			public UInt32 bit_mode;
			public UInt32 bit_mode_flags;
			public UInt32 bit_mode_capable;

			public UInt32 bns_mode;
			public UInt32 bns_mode_flags;
			public UInt32 bns_mode_capable;

			public UInt32 fpn_mode;
			public UInt32 fpn_mode_flags;
			public UInt32 fpn_mode_capable;

			// Region of interest settings
			public UInt32 roi_width;
			public UInt32 roi_width_flags;
			public UInt32 roi_width_max;
			public UInt32 roi_width_min;
			public UInt32 roi_width_mod;

			public UInt32 roi_height;
			public UInt32 roi_height_flags;
			public UInt32 roi_height_max;
			public UInt32 roi_height_min;
			public UInt32 roi_height_mod;

			public UInt32 roi_x_offset;
			public UInt32 roi_x_offset_flags;
			public UInt32 roi_x_offset_max;
			public UInt32 roi_x_offset_min;
			public UInt32 roi_x_offset_mod;

			public UInt32 roi_y_offset;
			public UInt32 roi_y_offset_flags;
			public UInt32 roi_y_offset_max;
			public UInt32 roi_y_offset_min;
			public UInt32 roi_y_offset_mod;
		}

		public struct FI_SI_SETTINGS
		{
			public UInt32 flags;

			public UInt32 enable;
			public UInt32 enable_flags;
			public UInt32 enable_capable;

			public UInt32 pulse_per_frame;
			public UInt32 pulse_per_frame_flags;

			public UInt32 ppf_master_frame_rate;
			public UInt32 ppf_master_frame_rate_flags;
			public UInt32 ppf_master_frame_rate_min;
			public UInt32 ppf_master_frame_rate_max;

			public UInt32 ppf_divisor;
			public UInt32 ppf_divisor_flags;
			public UInt32 ppf_divisor_min;
			public UInt32 ppf_divisor_max;

			public UInt32 pps_delay;
			public UInt32 pps_delay_flags;
			public UInt32 pps_delay_min;
			public UInt32 pps_delay_max;

			public UInt32 falling_edge;
			public UInt32 falling_edge_flags;

			public UInt32 sync_in_fps_timing;
			public UInt32 sync_in_fps_timing_flags;
		}

		/// <summary>
		/// Implicit values 0, 1 and 2.
		/// </summary>
		public enum FI_SO_PULSE_TYPES
		{
			SO_PER_SECOND_PULSE,
			SO_PER_FRAME_PULSE,
			SO_PASS_THROUGH_PULSE
		};

		public struct FI_SO_SETTINGS
		{
			public UInt32 flags;

			public UInt32 enable;
			public UInt32 enable_flags;
			public UInt32 enable_capable;

			public UInt32 pulse_type;
			public UInt32 pulse_type_flags;

			public UInt32 invert_pass_through;
			public UInt32 invert_pass_through_flags;

			public UInt32 duty_cycle;
			public UInt32 duty_cycle_flags;
			public UInt32 duty_cycle_min;
			public UInt32 duty_cycle_max;

			public UInt32 shutter_enable;
			public UInt32 shutter_enable_flags;

			public UInt32 active_low;
			public UInt32 active_low_flags;
		}

		/// <summary>
		/// Only 0 and 1 are named; the wrappers test != FI_OK, so any nonzero status counts as
		/// failure there.
		/// </summary>
		public enum FI_STATUS
		{
			FI_OK=0,
			FI_ERR=1
		};

		public struct FI_STREAM_SETTINGS
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public UInt32 interpkt_delay_us;
			public UInt32 interpkt_delay_flags;

			public UInt32 jpeg_quality;
			public UInt32 jpeg_quality_flags;
			public UInt32 jpeg_quality_min;
			public UInt32 jpeg_quality_max;
		}

		public struct FI_TEMPERATURE
		{
			public UInt16 ver_maj;
			public UInt16 ver_min;

			public UInt32 flags;

			public float a10_external;
			public float a10_internal;
			public float pmbus;

			public float fan_external;
			public float fan_internal;

			public float firefly;
			public float nvme;
			public float pcie;
			public float sensor;
		}

		/// <summary>
		/// Enable plus edge selection, each with its flags field.
		/// </summary>
		public struct FI_TI_SETTINGS
		{
			public UInt32 flags;

			public UInt32 enable;
			public UInt32 enable_flags;
			public UInt32 enable_capable;

			public UInt32 falling_edge;
			public UInt32 falling_edge_flags;
		}

		/// <summary>
		/// The pulse width carries value, flags, min and max, matching the range pattern used
		/// elsewhere.
		/// </summary>
		public struct FI_TO_SETTINGS
		{
			public UInt32 flags;

			public UInt32 enable;
			public UInt32 enable_flags;
			public UInt32 enable_capable;

			public UInt32 pass_through;
			public UInt32 pass_through_flags;

			public UInt32 invert;
			public UInt32 invert_flags;

			public UInt32 active_low;
			public UInt32 active_low_flags;

			public UInt32 width_ms;
			public UInt32 width_ms_flags;
			public UInt32 width_ms_min;
			public UInt32 width_ms_max;
		}

		#endregion
	}
}
