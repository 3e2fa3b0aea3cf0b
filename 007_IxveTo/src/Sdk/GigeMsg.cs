/*
 * Holds the numbers used to talk to the camera by register: register addresses, values that
 * particular registers take, and status codes, all as uint constants with GIGE and GEV prefixes.
 * Four read-only dictionaries map some of those numbers back to their symbolic names. The lookup
 * helpers turn a raw address, status code, camera state or temperature status into that name, or
 * into an uppercase hex string when the number has no entry. Nothing here talks to a device. The
 * only state is the dictionaries, which are built once by the static initializer when the class is
 * first used.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace IxveTo.Sdk
{
    /// <summary>
    /// Everything here is static, and the values are const, so other assemblies compile the numbers
    /// into their own code; changing a value here only reaches a caller once that caller is
    /// rebuilt.
    /// </summary>
    public static class GigeMsg
    {
        /// <summary>
        /// Standard network and naming registers sit low in the address space and the control
        /// registers from 0xA00 upward; the three network addresses are 0x10 apart (0x24, 0x34,
        /// 0x44).
        /// </summary>
        public const uint GIGE_REG_IP_ADDR = 0x24u;
        public const uint GIGE_REG_SUBNET_MASK = 0x34u;
        public const uint GIGE_REG_DEF_GATEWAY = 0x44u;
        /// <summary>
        /// Written in lowercase hex but equal to the 0xe8u key in GigeRegNames; its field size and
        /// character limit are GIGE_REG_USER_DEF_NAME_B_LEN and GIGE_REG_USER_DEF_NAME_MAX_CHARS
        /// further down.
        /// </summary>
        public const uint GIGE_REG_USER_DEF_NAME = 0xe8u;
        public const uint GIGE_REG_CCP = 0xA00u;
        public const uint GIGE_REG_TIMEOFDAY = 0xA028u;
        public const uint GIGE_REG_SESSION_LENGTH = 0xA030u;
        public const uint GIGE_REG_AUTOSAVE = 0xA050u;
        public const uint GIGE_REG_AUTOSAVE_DELETE_POLICY = 0xA05Cu;
        public const uint GIGE_REG_AUTOSAVE_STORAGE_STATUS = 0xA060u;
        public const uint GIGE_REG_CAMERA_STATE = 0xE854u;
        public const uint GIGE_REG_EXTIO_ACTIVITY = 0xE964u;
        // -------------------------------------------------------------------------------------
        public const uint GIGE_REG_ACTIVE_PART = 0xC008u;
        /// <summary>
        /// Most addresses in this block are multiples of 4 in the 0xC0xx to 0xC7xx range, matching
        /// keys in GigeRegNames, so RegNameFromAddr returns their names.
        /// </summary>
        public const uint GIGE_REG_LOW_LIGHT_ENABLE = 0xC04Cu;
        public const uint GIGE_REG_AVAIL_MEDIA = 0xC068u;
        public const uint GIGE_REG_FORMAT_MEDIA = 0xC06Cu;
        public const uint GIGE_REG_BOOT_STATUS = 0xC078u;
        public const uint GIGE_REG_SESSION_SIZE = 0xC07Cu;
        public const uint GIGE_REG_TRIGGER_REQ_POS = 0xC080u;
        public const uint GIGE_REG_SYNC_IN_TIMING = 0xC084u;
        public const uint GIGE_REG_CUR_CAPTURE_COUNT = 0xC08Cu;
        public const uint GIGE_REG_CUR_FRAME_POS = 0xC090u;
        /// <summary>
        /// One byte past GIGE_REG_BATTERY_CHARGE (0xC098) rather than on a 4-byte boundary;
        /// GigeRegNames has no 0xC099 key, so RegNameFromAddr formats this address as "0xC099".
        /// </summary>
        public const uint GIGE_REG_BATTERY_STATUS = 0xC099u;
        public const uint GIGE_REG_UPDATE_JSON = 0xC0C4u;
        public const uint GIGE_REG_FRAME_OVERHEAD = 0xC0F0u; // in mem_bytes, includes metadata
        public const uint GIGE_REG_PART_STATE = 0xC100u;
        public const uint GIGE_REG_PART_NUM_FRAMES = 0xC140u;
        public const uint GIGE_REG_PART_TRIG_FRAME = 0xC180u;
        /// <summary>
        /// The histogram registers run in 4-byte steps from 0xC210 to 0xC234; each colour's plain
        /// sum has one register, while its sum of squares is split across an _L and an _H register
        /// 4 bytes apart.
        /// </summary>
        public const uint GIGE_REG_HISTO_RGB_PEAK = 0xC210u;
        public const uint GIGE_REG_HISTO_RGB_SUM_X_RED = 0xC214u;
        public const uint GIGE_REG_HISTO_RGB_SUM_X_GRN = 0xC218u;
        public const uint GIGE_REG_HISTO_RGB_SUM_X_BLU = 0xC21Cu;
        public const uint GIGE_REG_HISTO_RGB_SUM_X_SQRD_RED_L = 0xC220u;
        public const uint GIGE_REG_HISTO_RGB_SUM_X_SQRD_RED_H = 0xC224u;
        public const uint GIGE_REG_HISTO_RGB_SUM_X_SQRD_GRN_L = 0xC228u;
        public const uint GIGE_REG_HISTO_RGB_SUM_X_SQRD_GRN_H = 0xC22Cu;
        public const uint GIGE_REG_HISTO_RGB_SUM_X_SQRD_BLU_L = 0xC230u;
        public const uint GIGE_REG_HISTO_RGB_SUM_X_SQRD_BLU_H = 0xC234u;
        public const uint GIGE_REG_HISTO_RGB_SIZE = 0xC23Cu;
        public const uint GIGE_REG_CONFIG_SIZE = 0xC244u;
        public const uint GIGE_REG_SAVE_STATE = 0xC298u;
        public const uint GIGE_REG_XML_METADATA = 0xC2A4u;
        /// <summary>
        /// TEMPERATURE and TEMPERATURE_STATUS are one byte apart (0xC2A8, 0xC2A9); the status
        /// values are the GIGE_TEMPERATURE_STATUS_* constants, which TempStatusFromCode turns into
        /// names.
        /// </summary>
        public const uint GIGE_REG_TEMPERATURE = 0xC2A8u;
        public const uint GIGE_REG_TEMPERATURE_STATUS = 0xC2A9u;
        public const uint GIGE_REG_MARKER_LIST = 0xC2B0u;
        public const uint GIGE_REG_LOAD = 0xC2E4u;
        public const uint GIGE_REG_ACTIVE_FRAME_NUM = 0xC304u;
        public const uint GIGE_REG_POWER = 0xC308u;
        public const uint GIGE_REG_WIFI_IP_CUR_CFG = 0xC310u;
        public const uint GIGE_REG_WIFI_IP_ADDR = 0xC314u;
        public const uint GIGE_REG_WIFI_SUBNET_MASK = 0xC318u;
        public const uint GIGE_REG_WIFI_DEF_GATEWAY = 0xC31Cu;
        public const uint GIGE_REG_WIFI_STATUS = 0xC380u;
        public const uint GIGE_REG_WIFI_AP_CFG = 0xC588u;
        public const uint GIGE_REG_ZENRITRO_CCP = 0xC58Cu;
        public const uint GIGE_REG_FILE_ACTION_STATUS = 0xC794u;
        public const uint GIGE_REG_IRIG_STATUS = 0xC7A4u;
        public const uint GIGE_REG_TIME_SBS = 0xC7A8u;
        public const uint GIGE_REG_TIME_SBUS = 0xC7ACu;
        public const uint GIGE_REG_LTR_SECTOR_COUNT = 0xC7B4u;
        /// <summary>
        /// FAN_CONTROL and FAN_FORCED are adjacent bytes; only 0xC7D8 has a GigeRegNames entry, so
        /// 0xC7D9 prints as hex. The values 0 and 1 are GIGE_FAN_DISABLE and GIGE_FAN_ENABLE.
        /// </summary>
        public const uint GIGE_REG_FAN_CONTROL = 0xC7D8u;
        public const uint GIGE_REG_FAN_FORCED = 0xC7D9u;
        // -------------------------------------------------------------------------------------
        public const uint GIGE_REG_STREAM_FORMAT = 0xC294u;
        /// <summary>
        /// A different address from GIGE_REG_CAMERA_STATE (0xE854), and each has its own
        /// GigeRegNames entry, so the two appear under different names in any name lookup.
        /// </summary>
        public const uint GIGE_REG_CHANGE_CAMERA_STATE = 0xD310u;
        public const uint GIGE_REG_STREAM_CONTROL = 0xD314u;
        public const uint GIGE_REG_STREAM_FRAME_DELAY = 0xE930u;
        public const uint GIGE_REG_FRAME_RATE = 0xE824u;
        public const uint GIGE_REG_MAX_FRAME_RATE = 0xE830u;
        public const uint GIGE_REG_RESET_CAMERA = 0xC060u;
        public const uint GIGE_REG_SENSOR_GAIN = 0xE844u;
        public const uint GIGE_REG_HOLD = 0xC24Cu;
        public const uint GIGE_REG_MAX_SHUTTER_SPEED = 0xE838u;
        public const uint GIGE_REG_MIN_SHUTTER_SPEED = 0xE83Cu;
        public const uint GIGE_REG_SHUTTER_SPEED = 0xE82Cu;
        public const uint GIGE_REG_OFFSET_X = 0xE81Cu;
        public const uint GIGE_REG_OFFSET_Y = 0xE820u;
        /// <summary>
        /// WIDTH and HEIGHT are 4 bytes apart at 0xD300; the related MIN_WIDTH and MIN_HEIGHT sit
        /// at 0xC054 and 0xC058, and the absolute sensor sizes at 0xA034 and 0xA038.
        /// </summary>
        public const uint GIGE_REG_WIDTH = 0xD300u;
        public const uint GIGE_REG_HEIGHT = 0xD304u;
        public const uint GIGE_REG_SMSTREAM_CONTROL = 0xD404u;
        // ---------------------------------------- Low Light control ------------------------
        public const uint GIGE_REG_LOW_LIGHT_SHUTTER = 0xC050u;
        /// <summary>
        /// One byte past GIGE_REG_LOW_LIGHT_SHUTTER and missing from GigeRegNames, so
        /// RegNameFromAddr formats it as "0xC051".
        /// </summary>
        public const uint GIGE_REG_LOW_LIGHT_SHUTTER_MAX = 0xC051u;
        /// <summary>
        /// Despite the low light heading, the addresses from here on come from the 0xA0xx, 0xC0xx
        /// and 0xE8xx ranges, followed by value and flag constants that are not addresses at all.
        /// </summary>
        public const uint GIGE_REG_BIT_MODE = 0xC020u;
        public const uint GIGE_REG_SPEED_MODE = 0xC024u;
        public const uint GIGE_REG_MIN_WIDTH = 0xC054u;
        public const uint GIGE_REG_MIN_HEIGHT = 0xC058u;
        public const uint GIGE_REG_ABS_SENSOR_WIDTH = 0xA034u;
        public const uint GIGE_REG_ABS_SENSOR_HEIGHT = 0xA038u;
        public const uint GIGE_REG_SENSOR_OPTIONS = 0xE84Cu;
        public const uint GIGE_REG_FPN = 0xC028u;
        public const uint GIGE_REG_BATTERY_CHARGE = 0xC098u; // Battery charge percentage (0-100)
        public const uint GIGE_REG_TELEMETRY_JSON = 0xC0C0u; // Telemetry metrics JSON blob
        /// <summary>
        /// Bit 31, the same value as GIGE_FRAME_RATE_FRACTIONAL and GIGE_CAMERA_STATE_SHUTDOWN.
        /// OR-ing it into a value sets only the top bit, e.g. 0x12 | 0x80000000 = 0x80000012, and
        /// masking with ~0x80000000 gets 0x12 back.
        /// </summary>
        public const uint GIGE_SENSOR_GAIN_IMMEDIATE = 0x80000000u;
        /// <summary>
        /// 0x10000 is 65536, two to the sixteenth, so dividing by it matches a right shift of 16
        /// bits; for example 0x1E8000 / 0x10000 is 30.5 in floating point and 30 in uint
        /// arithmetic.
        /// </summary>
        public const uint GIGE_FRAME_RATE_FRACTIONAL_DIVISOR = 0x10000u;
        public const uint GIGE_FRAME_RATE_FRACTIONAL = 0x80000000u;
        /// <summary>
        /// Modes 0x0 to 0x9 are consecutive numbers and all fit in the low four bits, so they are
        /// compared by equality, not combined as flags.
        /// </summary>
        public const uint GIGE_STREAM_STOP = 0x0u;
        public const uint GIGE_STREAM_LIVE = 0x1u;
        public const uint GIGE_STREAM_RECORDED = 0x2u;
        public const uint GIGE_STREAM_DOWNLOAD = 0x3u;
        public const uint GIGE_STREAM_SINGLESTEP = 0x4u;
        public const uint GIGE_STREAM_GET_FILE = 0x5u;
        public const uint GIGE_STREAM_SLAVE_ENABLE = 0x6u;
        public const uint GIGE_STREAM_RAW_METADATA = 0x7u;
        public const uint GIGE_STREAM_SESSION = 0x8u;
        public const uint GIGE_STREAM_QUAVIREX_LONG_TERM = 0x9u;
        /// <summary>
        /// PAUSE and RESUME lie in the bits that CONTROL_MASK 0xF0 selects, above every mode value;
        /// for example 0x21 &amp; 0xF0 = 0x20 and 0x21 &amp; 0x0F = 0x1.
        /// </summary>
        public const uint GIGE_STREAM_PAUSE = 0x10u;
        public const uint GIGE_STREAM_RESUME = 0x20u;
        public const uint GIGE_STREAM_CONTROL_MASK = 0xF0u;
        /// <summary>
        /// IDLE is zero and the rest are single distinct bits up to 0x40, so they can be ORed;
        /// GigeCameraStates, however, names only the exact combinations it lists.
        /// </summary>
        public const uint GIGE_CAMERA_STATE_IDLE = 0x0u;
        public const uint GIGE_CAMERA_STATE_LIVE_VIDEO = 0x1u;
        public const uint GIGE_CAMERA_STATE_ARMED = 0x2u;
        public const uint GIGE_CAMERA_STATE_TRIGGERED = 0x4u;
        public const uint GIGE_CAMERA_STATE_REVIEW = 0x8u;
        public const uint GIGE_CAMERA_STATE_SNAPSHOT = 0x10u;
        public const uint GIGE_CAMERA_STATE_AUTOSAVE = 0x20u;
        public const uint GIGE_CAMERA_STATE_DEARMING = 0x40u;
        /// <summary>
        /// Bit 31, far from the low bits of the other states; a value with only this bit set is
        /// 0x80000000, which GigeCameraStates names SHUTDOWN.
        /// </summary>
        public const uint GIGE_CAMERA_STATE_SHUTDOWN = 0x80000000u;
        public const uint GIGE_BITMODE_LOWER_8_BITS = 0x0u;
        public const uint GIGE_BITMODE_MIDDLE_8_BITS = 0x1u;
        public const uint GIGE_BITMODE_UPPER_8_BITS = 0x2u;
        public const uint GIGE_BITMODE_11_4 = 0x14u;
        public const uint GIGE_BITMODE_11_0 = 0x30u;
        public const uint GIGE_BITMODE_9_2 = 0x12u;
        public const uint GIGE_SPEEDMODE_M_SPEED = 0x0u;
        public const uint GIGE_SPEEDMODE_MA_SPEED = 0x1u;
        public const uint GIGE_FAN_DISABLE = 0x0u;
        public const uint GIGE_FAN_ENABLE = 0x1u;
        public const uint GIGE_RESET_POWER_DOWN = 0xaaaau;
        public const uint GIGE_RESET_RESTART = 0xa5a5u;
        public const uint GIGE_RESET_REBOOT = 0xa7a7u;
        /// <summary>
        /// BUSY is zero while ERR and IDLE are bits 30 and 31, so BUSY can only be tested by
        /// equality with 0 (any value &amp; 0 is 0), whereas ERR and IDLE can be tested by masking;
        /// 0xC0000000 has both of those bits set.
        /// </summary>
        public const uint GIGE_SAVE_STATE_BUSY = 0x0u;
        public const uint GIGE_SAVE_STATE_ERR = 0x40000000u;
        public const uint GIGE_SAVE_STATE_IDLE = 0x80000000u;
        public const uint GIGE_AUTOSAVE_DELETE_DISABLE = 0x0u;
        public const uint GIGE_AUTOSAVE_DELETE_ENABLE = 0x1u;
        public const uint GIGE_AUTOSAVE_DISABLE = 0x0u;
        public const uint GIGE_AUTOSAVE_ENABLE = 0x1u;
        /// <summary>
        /// The low 16 bits (ERR_MASK 0xffff) are separate from the DELETE_FAILED bit 30 and the
        /// FULL bit 31; for example 0x80000003 &amp; 0xffff = 3, and the same value also has FULL
        /// set.
        /// </summary>
        public const uint GIGE_AUTOSAVE_STORAGE_STATUS_OK = 0x0u;
        public const uint GIGE_AUTOSAVE_STORAGE_ERR_MASK = 0xffffu;
        public const uint GIGE_AUTOSAVE_STORAGE_DELETE_FAILED = 0x40000000u;
        public const uint GIGE_AUTOSAVE_STORAGE_FULL = 0x80000000u;
        /// <summary>
        /// The LIVE_MA addresses step by one byte (0xB100 to 0xB104), not by 4 like most registers
        /// here, and each has its own GigeRegNames entry.
        /// </summary>
        public const uint GIGE_REG_LIVE_MA_ENABLE = 0xB100u; //  Whether the filter is enabled (non-zero value)
        public const uint GIGE_REG_LIVE_MA_SPAN = 0xB101u; //  span of the moving average filter
        public const uint GIGE_REG_LIVE_MA_FACTOR = 0xB102u; //  fractional factor: value / MA_FACTOR_MULTIPLIER
        public const uint GIGE_REG_LIVE_MA_FPS = 0xB103u; //  display FPS, set as part of the stream_control when streaming/recording/downloading MA frames
        public const uint GIGE_REG_LIVE_MA_PYRAMID_ENABLED = 0xB104u; // Whether to run the pyramid filter
        /// <summary>
        /// A plain scale of 100, not an address; following the LIVE_MA_FACTOR note, a register
        /// value of 25 stands for 25 / 100 = 0.25, and 150 for 1.5.
        /// </summary>
        public const uint GIGE_REG_LIVE_MA_FACTOR_MULTIPLIER = 100;
        /// <summary>
        /// The progress addresses at 0xC7E0 onward step by one byte; GigeRegNames lists 0xC7D0 and
        /// 0xC7E0 to 0xC7E2 only, so 0xC7E3, 0xC7E4 and 0xC7E5 format as hex.
        /// </summary>
        public const uint GIGE_REG_PROGRESS = 0xC7D0u;
        public const uint GIGE_REG_RECORD_PROGRESS = 0xC7E0u;
        public const uint GIGE_REG_SAVE_PROGRESS = 0xC7E1u;
        public const uint GIGE_REG_TRIGGER_CHANGE = 0xC7E2u;
        public const uint GIGE_REG_FW_UPDATE_PROGRESS = 0xC7E3u;
        public const uint GIGE_REG_ICM_CAPTURE_FRAME_COUNT_LIVE = 0xC7E4u;
        public const uint GIGE_REG_ICM_CAPTURE_FRAME_COUNT_LATCH = 0xC7E5u;
        /// <summary>
        /// Part states are consecutive numbers, not bit flags, so 0x3 is COMPLETE and must not be
        /// read as ARMED (0x1) plus TRIGGERED (0x2).
        /// </summary>
        public const uint GIGE_PART_STATE_EMPTY = 0x0u;
        public const uint GIGE_PART_STATE_ARMED = 0x1u;
        public const uint GIGE_PART_STATE_TRIGGERED = 0x2u;
        public const uint GIGE_PART_STATE_COMPLETE = 0x3u;
        public const uint GIGE_PART_STATE_LOCKED = 0x4u;
        /// <summary>
        /// The ENABLE and DISABLE values share bit 0x10 and differ only in bits 0 and 16 (0x10011 ^
        /// 0x10 = 0x10001).
        /// </summary>
        public const uint GIGE_REG_SYNC_IN_ENABLE = 0xe900u;
        public const uint GIGE_SYNC_IN_ENABLE = 0x10011u;
        public const uint GIGE_SYNC_IN_DISABLE = 0x10u;
        /// <summary>
        /// 0x7735940 is 125,000,000 in decimal.
        /// </summary>
        public const uint FPGA_CLK_RATE = 0x7735940u;
        /// <summary>
        /// As masks, 0x7F keeps seven bits (0 to 127) and 0x0F keeps four (0 to 15); the shift is
        /// eight bits, one byte.
        /// </summary>
        public const uint GIGE_BATTERY_PERCENT_MASK = 0x7Fu;
        public const uint GIGE_BATTERY_STATE_MASK = 0x0Fu;
        public const uint GIGE_BATTERY_PERCENT_SHIFT = 0x8u;
        /// <summary>
        /// These three values are the keys of TempStatusCodes, so TempStatusFromCode names each one
        /// and prints anything from 3 upward as hex.
        /// </summary>
        public const uint GIGE_TEMPERATURE_STATUS_OK = 0x0u;
        public const uint GIGE_TEMPERATURE_STATUS_WARN = 0x1u;
        public const uint GIGE_TEMPERATURE_STATUS_CRITICAL = 0x2u;
        /// <summary>
        /// Numerically the same as the temperature status values, but no dictionary or helper here
        /// names them, and the temperature helper would give temperature names for them.
        /// </summary>
        public const uint GIGE_BATTERY_STATUS_OK = 0x0u;
        public const uint GIGE_BATTERY_STATUS_LOW = 0x1u;
        public const uint GIGE_BATTERY_STATUS_CRITICAL = 0x2u;
        /// <summary>
        /// SUCCESS is zero and PACKET_RESEND is 0x100; every code from NOT_IMPLEMENTED onward has
        /// bit 0x8000 set, the LOCKUP codes in 0x8D00 to 0x8D03 and the debug codes at 0x9000
        /// included.
        /// </summary>
        public const uint GEV_STATUS_SUCCESS = 0x00000000u;
        public const uint GEV_STATUS_PACKET_RESEND = 0x00000100u;
        public const uint GEV_STATUS_NOT_IMPLEMENTED = 0x00008001u;
        public const uint GEV_STATUS_INVALID_PARAMETER = 0x00008002u;
        public const uint GEV_STATUS_INVALID_ADDRESS = 0x00008003u;
        public const uint GEV_STATUS_ACCESS_DENIED = 0x00008006u;
        public const uint GEV_STATUS_BUSY = 0x00008007u;
        public const uint GEV_STATUS_PACKET_NOT_AVAIL = 0x0000800cu;
        public const uint GEV_STATUS_DATA_OVERRUN = 0x0000800du;
        public const uint GEV_STATUS_INVALID_HEADER = 0x0000800eu;
        public const uint GEV_STATUS_WRONG_CONFIG = 0x0000800fu;
        public const uint GEV_STATUS_ERROR = 0x00008FFFu;
        public const uint GEV_STATUS_LOCKUP_FPGA = 0x00008D00u;
        public const uint GEV_STATUS_LOCKUP_SENSOR = 0x00008D01u;
        public const uint GEV_STATUS_LOCKUP_CAMERA_SERVER = 0x00008D02u;
        public const uint GEV_STATUS_LOCKUP_SYSTEM = 0x00008D03u;
        /// <summary>
        /// 0x9000 and 0x9001 have no GevStatusCodes entry, so StatusNameFromCode prints them as
        /// "0x9000" and "0x9001".
        /// </summary>
        public const uint GEV_STATUS_DEBUG_INFO = 0x00009000u;
        public const uint GEV_STATUS_DEBUG_IPM_TOOK_TOO_LONG = 0x00009001u;
        public const uint GIGE_REQ_CODE = 66u;
        public const uint GIGE_FLAG_MUST_ACK_BE = 1u;
        /// <summary>
        /// MAX_CHARS is one less than the 16-byte length, so a 15-character single-byte name still
        /// leaves one byte of the field unused.
        /// </summary>
        public const int GIGE_REG_USER_DEF_NAME_B_LEN = 16;
        public const int GIGE_REG_USER_DEF_NAME_MAX_CHARS = 15;
        public const uint GIGE_DSC_ACK_B_LEN = 249u;

        /// <summary>
        /// Lowercase hex with no padding and no zero fill, e.g. 0xC2A8 gives "0xc2a8" and 5 gives
        /// "0x5"; the other formatters here use uppercase.
        /// </summary>
        public static string UIntToHexString(uint value)
        {
            return $"0x{value:x}";
        }

        /// <summary>
        /// Looks up the exact address in GigeRegNames, so 0xC2A8 gives "GIGE_REG_TEMPERATURE" while
        /// an unlisted address such as 0xC0F4 falls back to "0xC0F4"; it never returns null and
        /// never throws.
        /// </summary>
        public static string RegNameFromAddr(uint regAddr)
        {
            if (GigeRegNames.TryGetValue(regAddr, out string name))
                return name;
            return $"0x{regAddr:X}";
        }

        /// <summary>
        /// Exact match in GevStatusCodes, e.g. 0x8007 gives "GEV_STATUS_BUSY"; any other code,
        /// including the debug codes, returns uppercase hex such as "0x9001".
        /// </summary>
        public static string StatusNameFromCode(uint code)
        {
            if (GevStatusCodes.TryGetValue(code, out string name))
                return name;
            return $"0x{code:X}";
        }

        /// <summary>
        /// Matches the whole word, not single bits: 0x16 gives "GIGE_CAMERA_STATE_SNAPSHOT", but
        /// 0x10 on its own, or an unlisted mix such as 0x3, comes back as "0x10" or "0x3".
        /// </summary>
        public static string CameraStateNameFromCode(uint code)
        {
            if (GigeCameraStates.TryGetValue(code, out string name))
                return name;
            return $"0x{code:X}";
        }

        /// <summary>
        /// Exact match in TempStatusCodes for 0 to 2; any other value prints as hex, e.g. 7 gives
        /// "0x7".
        /// </summary>
        public static string TempStatusFromCode(uint code)
        {
            if (TempStatusCodes.TryGetValue(code, out string name))
                return name;
            return $"0x{code:X}";
        }

        /// <summary>
        /// Same uppercase, unpadded form as the lookup fallbacks, so 0xC2A8 gives "0xC2A8"; use
        /// UIntToHexString instead when lowercase is wanted.
        /// </summary>
        public static string RegValueToHexFormat(uint regValue)
        {
            return $"0x{regValue:X}";
        }

        /// <summary>
        /// The collection initializer calls Add for each pair, so a repeated key throws while the
        /// static initializer runs and the type becomes unusable. readonly fixes only the field's
        /// reference; the Dictionary contents can still be changed through Add or the indexer by
        /// any caller.
        /// </summary>
        public static readonly Dictionary<uint, string> GigeRegNames = new Dictionary<uint, string>
        {
            { 0x0u, "GIGE_REG_GIGE_VER" },
            { 0x4u, "GIGE_REG_DEV_MODE" },
            { 0x8u, "GIGE_REG_MAC_HIGH" },
            { 0xCu, "GIGE_REG_MAC_LOW" },
            { 0x10u, "GIGE_REG_IP_CFG" },
            { 0x14u, "GIGE_REG_IP_CUR_CFG" },
            { 0x24u, "GIGE_REG_IP_ADDR" },
            { 0x34u, "GIGE_REG_SUBNET_MASK" },
            { 0x44u, "GIGE_REG_DEF_GATEWAY" },
            { 0x48u, "GIGE_REG_MAN_NAME" },
            { 0x68u, "GIGE_REG_MODEL_NAME" },
            { 0x88u, "GIGE_REG_DEVICE_VER" },
            { 0xA8u, "GIGE_REG_MAN_INFO" },
            { 0xD8u, "GIGE_REG_SERIAL_NUM" },
            { 0xe8u, "GIGE_REG_USER_DEF_NAME" },
            { 0x200u, "GIGE_REG_XML_URL_1" },
            { 0x400u, "GIGE_REG_XML_URL_2" },
            { 0x600u, "GIGE_REG_NUM_NIC" },
            { 0x64Cu, "GIGE_REG_PERSIST_IP" },
            { 0x65Cu, "GIGE_REG_PERSIST_SUBNET" },
            { 0x66Cu, "GIGE_REG_PERSIST_GATEWAY" },
            { 0x900u, "GIGE_REG_NUM_MSG_CHAN" },
            { 0x904u, "GIGE_REG_NUM_STREAMS" },
            { 0x930u, "GIGE_REG_MCSP" },
            { 0x934u, "GIGE_REG_FCP_CAP" },
            { 0x938u, "GIGE_REG_HEARTBEAT" },

            { 0xA00u, "GIGE_REG_CCP" },
            { 0xB00u, "GIGE_REG_MCP" },
            { 0xB10u, "GIGE_REG_MCDA" },
            { 0xB14u, "GIGE_REG_MCTT" },
            { 0xB18u, "GIGE_REG_MCRC" },
            { 0xD00u, "GIGE_REG_SCP0" },
            { 0xD04u, "GIGE_REG_SCPS0" },
            { 0xD08u, "GIGE_REG_SCPD0" },
            { 0xD18u, "GIGE_REG_SCDA0" },

            { 0xA004u, "GIGE_REG_FIRMWARE_VER" },
            { 0xA020u, "GIGE_REG_SENSOR_WIDTH" },
            { 0xA024u, "GIGE_REG_SENSOR_HEIGHT" },
            { 0xA028u, "GIGE_REG_TIMEOFDAY" },
            { 0xA02Cu, "GIGE_REG_NTP_SERVER" },
            { 0xA030u, "GIGE_REG_SESSION_LENGTH" },
            { 0xA034u, "GIGE_REG_ABS_SENSOR_WIDTH" },
            { 0xA038u, "GIGE_REG_ABS_SENSOR_HEIGHT" },
            { 0xA03Cu, "GIGE_REG_PREFERENCES" },
            { 0xA050u, "GIGE_REG_AUTOSAVE" },
            { 0xA054u, "GIGE_REG_USER_SAVE_START_NUM" },
            { 0xA058u, "GIGE_REG_USER_SAVE_END_NUM" },
            { 0xA05Cu, "GIGE_REG_AUTOSAVE_DELETE_POLICY" },
            { 0xA060u, "GIGE_REG_AUTOSAVE_STORAGE_STATUS" },

            { 0xD300u, "GIGE_REG_WIDTH" },
            { 0xD304u, "GIGE_REG_HEIGHT" },
            { 0xD310u, "GIGE_REG_CHANGE_CAMERA_STATE" },
            { 0xD314u, "GIGE_REG_STREAM_CONTROL" },
            { 0xD318u, "GIGE_REG_STREAM_FILEPATH" },
            { 0xD400u, "GIGE_REG_LOCALSTREAM_CONTROL" },
            { 0xD404u, "GIGE_REG_SMSTREAM_CONTROL" },
            { 0xD518u, "GIGE_REG_STREAM_RETRY" },
            { 0xE81Cu, "GIGE_REG_OFFSET_X" },
            { 0xE820u, "GIGE_REG_OFFSET_Y" },
            { 0xE824u, "GIGE_REG_FRAME_RATE" },
            { 0xE82Cu, "GIGE_REG_SHUTTER_SPEED" },
            { 0xE830u, "GIGE_REG_MAX_FRAME_RATE" },
            { 0xE838u, "GIGE_REG_MAX_SHUTTER_SPEED" },
            { 0xE83Cu, "GIGE_REG_MIN_SHUTTER_SPEED" },
            { 0xE840u, "GIGE_REG_SENSOR_VREFCOL" },
            { 0xE844u, "GIGE_REG_SENSOR_GAIN" },
            { 0xE848u, "GIGE_REG_SENSOR_BLACKCAL" },
            { 0xE84Cu, "GIGE_REG_SENSOR_OPTIONS" },
            { 0xE850u, "GIGE_REG_SENSOR_RDOUT_DELAY" },
            { 0xE854u, "GIGE_REG_CAMERA_STATE" },
            { 0xE874u, "GIGE_REG_RESET_TO_FACTORY" },
            { 0xE8A8u, "GIGE_REG_FRAME_SIZE" },
            { 0xE8C0u, "GIGE_REG_NUM_FRAMES" },
            { 0xE8FCu, "GIGE_REG_SYNC_DELAY" },
            { 0xE900u, "GIGE_REG_SYNC_IN_ENABLE" },
            { 0xE904u, "GIGE_REG_SYNC_OUT_SELECT" },
            { 0xE908u, "GIGE_REG_SYNC_ARM_POLARITY" },
            { 0xE90Cu, "GIGE_REG_SYNC_IN_POLARITY" },
            { 0xE910u, "GIGE_REG_EXT_TRIG_POLARITY" },
            { 0xE914u, "GIGE_REG_EXT_TRIG_ENABLE" },
            { 0xE918u, "GIGE_REG_STREAM_SEQ_START" },
            { 0xE924u, "GIGE_REG_STREAM_START_NUM" },
            { 0xE928u, "GIGE_REG_STREAM_END_NUM" },
            { 0xE92Cu, "GIGE_REG_STREAM_FRAME_INTERVAL" },
            { 0xE930u, "GIGE_REG_STREAM_FRAME_DELAY" },
            { 0xE948u, "GIGE_REG_BOOTLOADER_VER" },
            { 0xE94Cu, "GIGE_REG_SENSOR_VER" },
            { 0xE950u, "GIGE_REG_FPGA_VER" },
            { 0xE954u, "GIGE_REG_ARM_IN_ENABLE" },
            { 0xE958u, "GIGE_REG_ARM_IN_POLARITY" },
            { 0xE95Cu, "GIGE_REG_ARM_OUT_SELECT" },
            { 0xE960u, "GIGE_REG_TRIG_OUT_SELECT" },
            { 0xE964u, "GIGE_REG_EXTIO_ACTIVITY" },
            { 0xB100u, "GIGE_REG_LIVE_MA_ENABLE" },
            { 0xB101u, "GIGE_REG_LIVE_MA_SPAN" },
            { 0xB102u, "GIGE_REG_LIVE_MA_FACTOR" },
            { 0xB103u, "GIGE_REG_LIVE_MA_FPS" },
            { 0xB104u, "GIGE_REG_LIVE_MA_PYRAMID_ENABLED" },

            { 0xB800u, "GIGE_REG_PB_CONTROL" },
            { 0xB804u, "GIGE_REG_PB_STATUS" },
            { 0xB808u, "GIGE_REG_PB_FRAME_PERIOD" },
            { 0xB814u, "GIGE_REG_PB_CUT_IN_FRAME" },
            { 0xB818u, "GIGE_REG_PB_CUT_OUT_FRAME" },
            { 0xB81Cu, "GIGE_REG_PB_START_FRAME" },
            { 0xB824u, "GIGE_REG_PB_LAST_FRAME" },
            { 0xC000u, "GIGE_REG_MAX_PART" },
            { 0xC004u, "GIGE_REG_NUM_PART" },
            { 0xC008u, "GIGE_REG_ACTIVE_PART" },
            { 0xC010u, "GIGE_REG_PART_SIZE" },
            { 0xC014u, "GIGE_REG_MEM_SIZE" },
            { 0xC018u, "GIGE_REG_MEM_SIZE_RESERVED" },
            { 0xC01Cu, "GIGE_REG_PART_SIZE_RESERVED" },
            { 0xC020u, "GIGE_REG_BIT_MODE" },
            { 0xC024u, "GIGE_REG_SPEED_MODE" },
            { 0xC028u, "GIGE_REG_FPN" },
            { 0xC02Cu, "GIGE_REG_SENSOR_DAC" },
            { 0xC030u, "GIGE_REG_LUT" },
            { 0xC034u, "GIGE_REG_BRIGHTNESS" },
            { 0xC038u, "GIGE_REG_CONTRAST" },
            { 0xC03Cu, "GIGE_REG_GAMMA" },
            { 0xC040u, "GIGE_REG_RED" },
            { 0xC044u, "GIGE_REG_GREEN" },
            { 0xC048u, "GIGE_REG_BLUE" },
            { 0xC04Cu, "GIGE_REG_LOW_LIGHT_ENABLE" },
            { 0xC050u, "GIGE_REG_LOW_LIGHT_SHUTTER" },
            { 0xC054u, "GIGE_REG_MIN_WIDTH" },
            { 0xC058u, "GIGE_REG_MIN_HEIGHT" },
            { 0xC05Cu, "GIGE_REG_WHITE_BAL" },
            { 0xC060u, "GIGE_REG_RESET_CAMERA" },
            { 0xC064u, "GIGE_REG_SENSOR_TYPE" },
            { 0xC068u, "GIGE_REG_AVAIL_MEDIA" },
            { 0xC06Cu, "GIGE_REG_FORMAT_MEDIA" },
            { 0xC070u, "GIGE_REG_CS_REGS" },
            { 0xC074u, "GIGE_REG_EVENT_NOTIFY" },
            { 0xC078u, "GIGE_REG_BOOT_STATUS" },
            { 0xC07Cu, "GIGE_REG_SESSION_SIZE" },
            { 0xC080u, "GIGE_REG_TRIGGER_REQ_POS" },
            { 0xC084u, "GIGE_REG_SYNC_IN_TIMING" },
            { 0xC088u, "GIGE_REG_SYNC_IN_MFR" },
            { 0xC08Cu, "GIGE_REG_CUR_CAPTURE_COUNT" },
            { 0xC090u, "GIGE_REG_CUR_FRAME_POS" },
            { 0xC094u, "GIGE_REG_HDMI" },
            { 0xC098u, "GIGE_REG_BATTERY_CHARGE" },
            { 0xC09Cu, "GIGE_REG_BROC_LEN" },
            { 0xC0A0u, "GIGE_REG_P0_PROCESS" },
            { 0xC0A4u, "GIGE_REG_JPEG_FRAME_ADDR" },
            { 0xC0A8u, "GIGE_REG_JPEG_FRAME_LEN" },
            { 0xC0ACu, "GIGE_REG_JPEG_QUALITY" },
            { 0xC0B0u, "GIGE_REG_MEDIA_JSON" },
            { 0xC0B4u, "GIGE_REG_MA_JSON" },
            { 0xC0B8u, "GIGE_REG_FA_JSON" },
            { 0xC0BCu, "GIGE_REG_SAVE_JSON" },
            { 0xC0C0u, "GIGE_REG_TELEMETRY_JSON" },
            { 0xC0C4u, "GIGE_REG_UPDATE_JSON" },
            { 0xC0C8u, "GIGE_REG_LENS_INFO_JSON" },
            { 0xC0CCu, "GIGE_REG_LENS_STATUS_JSON" },
            { 0xC0D0u, "GIGE_REG_LENS_SETTINGS_JSON" },
            { 0xC0D4u, "GIGE_REG_VTRIG_SETTINGS_JSON" },
            { 0xC0D8u, "GIGE_REG_PRNU_JSON" },
            { 0xC0DCu, "GIGE_REG_PEEKPOKE_JSON" },
            { 0xC0E0u, "GIGE_REG_FFLR_JSON" },
            { 0xC0F0u, "GIGE_REG_FRAME_OVERHEAD" },
            { 0xC0F8u, "GIGE_REG_CSI_RVW_FRAME_NUM" },
            { 0xC0FCu, "GIGE_REG_TRUNCATE" },
            { 0xC100u, "GIGE_REG_PART_STATE" },
            { 0xC104u, "GIGE_REG_FRAME_METADATA" },
            { 0xC140u, "GIGE_REG_PART_NUM_FRAMES" },
            { 0xC180u, "GIGE_REG_PART_TRIG_FRAME" },
            { 0xC1C0u, "GIGE_REG_PART_BIT_MODE" },
            { 0xC200u, "GIGE_REG_HISTOGRAM_RAW_SIZE" },
            { 0xC204u, "GIGE_REG_HISTOGRAM_RAW" },
            { 0xC208u, "GIGE_REG_HISTO_RGB_ROI_X" },
            { 0xC20Cu, "GIGE_REG_HISTO_RGB_ROI_Y" },
            { 0xC210u, "GIGE_REG_HISTO_RGB_PEAK" },
            { 0xC214u, "GIGE_REG_HISTO_RGB_SUM_X_RED" },
            { 0xC218u, "GIGE_REG_HISTO_RGB_SUM_X_GRN" },
            { 0xC21Cu, "GIGE_REG_HISTO_RGB_SUM_X_BLU" },
            { 0xC220u, "GIGE_REG_HISTO_RGB_SUM_X_SQRD_RED_L" },
            { 0xC224u, "GIGE_REG_HISTO_RGB_SUM_X_SQRD_RED_H" },
            { 0xC228u, "GIGE_REG_HISTO_RGB_SUM_X_SQRD_GRN_L" },
            { 0xC22Cu, "GIGE_REG_HISTO_RGB_SUM_X_SQRD_GRN_H" },
            { 0xC230u, "GIGE_REG_HISTO_RGB_SUM_X_SQRD_BLU_L" },
            { 0xC234u, "GIGE_REG_HISTO_RGB_SUM_X_SQRD_BLU_H" },
            { 0xC238u, "GIGE_REG_GENERATE_RGB_HISTO" },
            { 0xC23Cu, "GIGE_REG_HISTO_RGB_SIZE" },
            { 0xC240u, "GIGE_REG_HISTO_RGB" },
            { 0xC244u, "GIGE_REG_CONFIG_SIZE" },
            { 0xC248u, "GIGE_REG_CONFIGURATION" },
            { 0xC24Cu, "GIGE_REG_HOLD" },
            { 0xC250u, "GIGE_REG_MATRIX_COEFF1_RED" },
            { 0xC254u, "GIGE_REG_MATRIX_COEFF2_RED" },
            { 0xC258u, "GIGE_REG_MATRIX_COEFF3_RED" },
            { 0xC25Cu, "GIGE_REG_MATRIX_COEFF1_GRN" },
            { 0xC260u, "GIGE_REG_MATRIX_COEFF2_GRN" },
            { 0xC264u, "GIGE_REG_MATRIX_COEFF3_GRN" },
            { 0xC268u, "GIGE_REG_MATRIX_COEFF1_BLU" },
            { 0xC26Cu, "GIGE_REG_MATRIX_COEFF2_BLU" },
            { 0xC270u, "GIGE_REG_MATRIX_COEFF3_BLU" },
            { 0xC274u, "GIGE_REG_WHITE_BALANCE_RED" },
            { 0xC278u, "GIGE_REG_WHITE_BALANCE_GRN" },
            { 0xC27Cu, "GIGE_REG_WHITE_BALANCE_BLU" },
            { 0xC280u, "GIGE_REG_GENERATE_CUSTOM_WB" },
            { 0xC284u, "GIGE_REG_DS_SHUTTER_SPEED" },
            { 0xC288u, "GIGE_REG_TS_SHUTTER_SPEED" },
            { 0xC28Cu, "GIGE_REG_UPDATE_METADATA" },
            { 0xC290u, "GIGE_REG_IMAGE_DESTINATION" },
            { 0xC294u, "GIGE_REG_STREAM_FORMAT" },
            { 0xC298u, "GIGE_REG_SAVE_STATE" },
            { 0xC29Cu, "GIGE_REG_IMAGE_TAG" },
            { 0xC2A0u, "GIGE_REG_ACTIVE_METADATA" },
            { 0xC2A4u, "GIGE_REG_XML_METADATA" },
            { 0xC2A8u, "GIGE_REG_TEMPERATURE" },
            { 0xC2A9u, "GIGE_REG_TEMPERATURE_STATUS" },
            { 0xC2ACu, "GIGE_REG_MARKER_FILTER" },
            { 0xC2B0u, "GIGE_REG_MARKER_LIST" },
            { 0xC2B4u, "GIGE_REG_SAVE_START_NUM" },
            { 0xC2B8u, "GIGE_REG_SAVE_END_NUM" },
            { 0xC2BCu, "GIGE_REG_COMMENT" },
            { 0xC2C0u, "GIGE_REG_LUT_DATA" },
            { 0xC2C4u, "GIGE_REG_LOAD_FILE_NAME" },
            { 0xC2E4u, "GIGE_REG_LOAD" },
            { 0xC304u, "GIGE_REG_ACTIVE_FRAME_NUM" },
            { 0xC308u, "GIGE_REG_POWER" },
            { 0xC310u, "GIGE_REG_WIFI_IP_CUR_CFG" },
            { 0xC314u, "GIGE_REG_WIFI_IP_ADDR" },
            { 0xC318u, "GIGE_REG_WIFI_SUBNET_MASK" },
            { 0xC31Cu, "GIGE_REG_WIFI_DEF_GATEWAY" },
            { 0xC320u, "GIGE_REG_WIFI_SSID" },
            { 0xC340u, "GIGE_REG_WIFI_PASSPHRASE" },
            { 0xC380u, "GIGE_REG_WIFI_STATUS" },
            { 0xC384u, "GIGE_REG_WIFI_START_SCAN" },
            { 0xC388u, "GIGE_REG_WIFI_SCAN_RESULTS" },
            { 0xC588u, "GIGE_REG_WIFI_AP_CFG" },
            { 0xC58Cu, "GIGE_REG_ZENRITRO_CCP" },
            { 0xC590u, "GIGE_REG_FILEPATH" },
            { 0xC790u, "GIGE_REG_FILE_ACTION" },
            { 0xC794u, "GIGE_REG_FILE_ACTION_STATUS" },
            { 0xC7A0u, "GIGE_REG_IRIG_CONTROL" },
            { 0xC7A4u, "GIGE_REG_IRIG_STATUS" },
            { 0xC7A8u, "GIGE_REG_TIME_SBS" },
            { 0xC7ACu, "GIGE_REG_TIME_SBUS" },
            { 0xC7B0u, "GIGE_REG_LTR_MODE" },
            { 0xC7B4u, "GIGE_REG_LTR_SECTOR_COUNT" },
            { 0xC7C4u, "GIGE_REG_SSD_BANDWIDTH" },
            { 0xC7C8u, "GIGE_REG_SSD_CAPABILITIES" },
            { 0xC7CCu, "GIGE_REG_ICM_MODULE_VER" },
            { 0xC7D0u, "GIGE_REG_PROGRESS" },
            { 0xC7D4u, "GIGE_REG_FRAME_PFMD" },
            { 0xC7D8u, "GIGE_REG_FAN_CONTROL" },
            { 0xC7E0u, "GIGE_REG_RECORD_PROGRESS" },
            { 0xC7E1u, "GIGE_REG_SAVE_PROGRESS" },
            { 0xC7E2u, "GIGE_REG_TRIGGER_CHANGE" }
        };

        /// <summary>
        /// Holds the same codes as the GEV_STATUS constants from SUCCESS through LOCKUP_SYSTEM; the
        /// two debug codes are not keys here.
        /// </summary>
        public static readonly Dictionary<uint, string> GevStatusCodes = new Dictionary<uint, string>
        {
            { 0x00000000, "GEV_STATUS_SUCCESS" },
            { 0x00000100, "GEV_STATUS_PACKET_RESEND" },
            { 0x00008001, "GEV_STATUS_NOT_IMPLEMENTED" },
            { 0x00008002, "GEV_STATUS_INVALID_PARAMETER" },
            { 0x00008003, "GEV_STATUS_INVALID_ADDRESS" },
            { 0x00008006, "GEV_STATUS_ACCESS_DENIED" },
            { 0x00008007, "GEV_STATUS_BUSY" },
            { 0x0000800c, "GEV_STATUS_PACKET_NOT_AVAIL" },
            { 0x0000800d, "GEV_STATUS_DATA_OVERRUN" },
            { 0x0000800e, "GEV_STATUS_INVALID_HEADER" },
            { 0x0000800f, "GEV_STATUS_WRONG_CONFIG" },
            { 0x00008FFF, "GEV_STATUS_ERROR" },
            { 0x00008D00, "GEV_STATUS_LOCKUP_FPGA" },
            { 0x00008D01, "GEV_STATUS_LOCKUP_SENSOR" },
            { 0x00008D02, "GEV_STATUS_LOCKUP_CAMERA_SERVER" },
            { 0x00008D03, "GEV_STATUS_LOCKUP_SYSTEM" }
        };

        /// <summary>
        /// Single-bit states are keyed by their own value, but SNAPSHOT, AUTOSAVE and DEARMING are
        /// keyed by combinations: 0x10|0x4|0x2 = 0x16, 0x20|0x10|0x2 = 0x32 and 0x40|0x20|0x4 =
        /// 0x64, not by the bare 0x10, 0x20 and 0x40 constants above.
        /// </summary>
        public static readonly Dictionary<uint, string> GigeCameraStates = new Dictionary<uint, string>
        {
            { 0x0, "GIGE_CAMERA_STATE_IDLE" },
            { 0x1, "GIGE_CAMERA_STATE_LIVE_VIDEO" },
            { 0x2, "GIGE_CAMERA_STATE_ARMED" },
            { 0x4, "GIGE_CAMERA_STATE_TRIGGERED" },
            { 0x8, "GIGE_CAMERA_STATE_REVIEW" },
            { 0x10 | 0x4 | 0x2, "GIGE_CAMERA_STATE_SNAPSHOT" },
            { 0x20 | 0x10 | 0x2, "GIGE_CAMERA_STATE_AUTOSAVE" },
            { 0x40 | 0x20 | 0x4, "GIGE_CAMERA_STATE_DEARMING" },
            { 0x80000000, "GIGE_CAMERA_STATE_SHUTDOWN" }
        };

        /// <summary>
        /// Keys 0 to 2 match the GIGE_TEMPERATURE_STATUS constants; TempStatusFromCode is the only
        /// helper that reads this table.
        /// </summary>
        public static readonly Dictionary<uint, string> TempStatusCodes = new Dictionary<uint, string>
        {
            { 0x0, "GIGE_TEMPERATURE_STATUS_OK" },
            { 0x1, "GIGE_TEMPERATURE_STATUS_WARN" },
            { 0x2, "GIGE_TEMPERATURE_STATUS_CRITICAL" }
        };
    }
}
