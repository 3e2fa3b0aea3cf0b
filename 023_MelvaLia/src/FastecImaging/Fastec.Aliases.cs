using System;

namespace FastecImaging
{
	/// <summary>
	/// Names the newer FastecShim code uses for the library's flag, status and mode values. Each
	/// one carries the value of the matching constant in Fastec.cs, so both spellings can be mixed.
	/// </summary>
	public partial class Fastec
	{
		#region Constants

		public const FI_STATUS FI_OK = FI_STATUS.FI_OK;

		// Flags of a request: the field (or struct) carries a value to set.
		public const UInt32 FI_PARAM_REQUESTED = FI_PARAM_SET;
		public const UInt32 FI_VALUE_MODIFIED = FI_PARAM_SET;

		public const UInt32 FI_CODE_REVIEW = FI_STATE_REVIEW;
		public const UInt32 FI_STATE_POWER_DOWN = FI_STATE_POWERDOWN;
		public const UInt32 FI_STATE_POWER_DOWN_HS = 0x00000080;

		public const UInt32 FI_PLAYBACK_FORWARD = FI_PLAY_FORWARD;
		public const UInt32 FI_PLAYBACK_BACKWARD = FI_PLAY_REVERSE;
		public const UInt32 FI_PLAYBACK_PAUSE = FI_PLAY_PAUSE;

		// Sensor bit modes: the five 8-bit, three 10-bit and one 12-bit mode of FI_BIT_MODE_*.
		public const UInt32 FI_BIT_8 = FI_BIT_MODE_7_0;
		public const UInt32 FI_BIT_8_UNPACK16 = FI_BIT_MODE_8_1;
		public const UInt32 FI_BIT_8_PACKED_PROC = FI_BIT_MODE_9_2;
		public const UInt32 FI_BIT_8_UNPACK16_PROC = FI_BIT_MODE_10_3;
		public const UInt32 FI_BIT_8_TETRA = FI_BIT_MODE_11_4;
		public const UInt32 FI_BIT_10 = FI_BIT_MODE_9_0;
		public const UInt32 FI_BIT_10_UNPACK16 = FI_BIT_MODE_10_1;
		public const UInt32 FI_BIT_10_PACKED_PROC = FI_BIT_MODE_11_2;
		public const UInt32 FI_BIT_12 = FI_BIT_MODE_11_0;

		#endregion

		#region Enumerations

		public static class FI_LIB_RET_CODE
		{
			public const FI_STATUS FI_OK = FI_STATUS.FI_OK;
		}

		public enum FI_status_codes
		{
			FI_OK = 0
		};

		public enum FI_PARAM_FLAGS : uint
		{
			FI_FLAG_SET = FI_PARAM_SET,
			FI_FLAG_PARAMETER_ERROR = FI_PARAM_ERROR
		};

		public enum FI_RESULT : uint
		{
			FI_ERROR = FI_PARAM_ERROR,
			FI_PARAM_ERROR = Fastec.FI_PARAM_ERROR
		};

		/// <summary>
		/// Read stream header flags: a whole frame has both the start and end bits.
		/// </summary>
		[Flags]
		public enum FI_READ_STATUS : uint
		{
			FI_HEADER_CORRUPT = FI_READ_START_OF_FRAME,
			FI_LAST_ERROR = FI_READ_END_OF_FRAME,
			FI_HEADER_CHUNK_END = FI_READ_END_OF_STREAM,
			FI_READ_ERROR = Fastec.FI_READ_ERROR
		};

		public enum FI_STATES : uint
		{
			FI_STATE_IDLE = Fastec.FI_STATE_IDLE,
			FI_STATE_ARM = Fastec.FI_STATE_ARM,
			FI_STATE_TRIGGER = Fastec.FI_STATE_TRIGGER,
			FI_STATE_REVIEW = Fastec.FI_STATE_REVIEW,
			FI_STATE_POWERDOWN = Fastec.FI_STATE_POWERDOWN,
			FI_STATE_UPDATE = Fastec.FI_STATE_UPDATE,
			FI_STATE_DEARM = Fastec.FI_STATE_DEARM
		};

		#endregion
	}
}
