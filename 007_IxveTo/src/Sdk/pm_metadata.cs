/*
 * Fixed binary layout of a 648-byte recording metadata block, for marshaling to and from unmanaged
 * memory. Sequential layout with Pack = 1 places fields in declaration order with no padding. Each
 * trailing offset comment is therefore the sum of the field sizes before it, and the block ends at
 * 644 + 4 = 648. Arrays are stored inline as fixed-length runs, so resizing, retyping or
 * reordering a field shifts every later offset.
 */
using System.Runtime.InteropServices;

namespace IxveTo.Sdk;

/// <summary>
/// Every field as declared already sits on a multiple of its own size, so Pack = 1 keeps these
/// offsets fixed without moving any field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct pm_metadata
{
    /// <summary>
    /// Each ByValArray field takes exactly SizeConst elements inline. The first six arrays take 32
    /// + 32 + 16 + 32 + 16 + 6 = 134 bytes, which puts bit_sel at 134.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] man_name;              /*  0 */

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] model_name;            /*  32 */

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] serial_num;            /*  64 */

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] app_ver;              /*  80 */

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] camera_name;            /*  112 */

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public byte[] mac_addr;             /*  128 */

    public byte bit_sel;                   /*  134 */

    public byte old_sensor_gain;           /*  135 */

    /// <summary>
    /// Follows the two single bytes at 134 and 135, so it starts on a four-byte boundary at 136.
    /// </summary>
    public uint fpga_rev;                 /*  136 */
    public ushort roi_x;                   /*  140 */
    public ushort roi_y;                   /*  142 */
    public ushort roi_width;              /*  144 */
    public ushort roi_height;             /*  146 */
    public uint fps;                      /*  148 */
    public uint shutter_speed;           /*  152 */
    public uint sensor_type;            /*  156 */

    /// <summary>
    /// Takes 64 bytes, so frame_count starts at 160 + 64 = 224.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] gps_loc;                /*  160 */
    public uint frame_count;           /*  224 */
    public uint frame_size;              /*  228 */

    public uint first_frame;              /*  232 */ /* First frame recorded in the buffer */
    public uint trig_frame;               /*  236 */ /* Frame that caused the trigger to occur */
    public uint trig_time_s;                /*   240 */ /* Trigger time in seconds */
    public uint trig_time_ns;               /*   244 */ /* Trigger time in nanoseconds */

    public uint sov_off;                  /*  248 */    /* Start of valid area from the beginning of the rec buff */

    /// <summary>
    /// Three uints on one line take consecutive 4-byte slots at 252, 256 and 260. The matrix and
    /// white-balance rows below repeat this 12-byte pattern.
    /// </summary>
    public uint as_shot_red, as_shot_grn, as_shot_blu;/*  252 */

    public uint matrix_coeff1_red, matrix_coeff2_red, matrix_coeff3_red;/*  264 */

    public uint matrix_coeff1_grn, matrix_coeff2_grn, matrix_coeff3_grn;/*  276 */

    public uint matrix_coeff1_blu, matrix_coeff2_blu, matrix_coeff3_blu;/*  288 */

    public uint wb_red, wb_grn, wb_blu;          /*  300 */

    /// <summary>
    /// Occupies 312 to 313. The ten single bytes that follow fill 314 to 323, so corr_off starts at
    /// 324.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public byte[] multslope; /*  312 */

    public byte trig_set;                  /*  314 */
    public byte sync_in_set;              /*  315 */
    public byte sync_out_set;            /*  316 */
    public byte brightness;                /*  317 */
    public byte contrast;                  /*  318 */
    public byte old_gamma;                 /*  319 */
    public byte old_red;                   /*  320 */
    public byte old_green;                 /*  321 */
    public byte old_blue;                  /*  322 */
    public byte fpn_status ; /*  323 */ /* Status, recording in progress, complete, aborted/did not finish, errored out */

    public uint corr_off;             /*  324 */   /* Correction Data Offset */
    public uint corr_len;              /*  328 */   /* Correction Data length, bytes */
    public uint gain_off;             /*  332 */
    public uint gain_len;              /*  336 */
    public uint audio_off;            /*  340 */
    public uint audio_len;              /*  344 */
    public uint trig_set_frames;      /*  348 */

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] comment;                /*  352 */
    public uint sensor_opts;          /*  416 */

    public ushort black_offset;         /*  420 */
    public byte sensor_dac;         /*  422 */
    public byte sensor_vrefcol;         /*  423 */
    public ushort sensor_gain;         /*  424 */

    /// <summary>
    /// In 9.7 fixed point the low 7 bits hold the fraction, so a stored 128 stands for 1.0.
    /// </summary>
    public ushort white_bal;          /*  426 */   /* 9.7 fp value */
    public ushort red ;                 /*  428 */ /* 1.0 fp value */
    public ushort green ;               /*  430 */   /* 1.0 fp value */
    public ushort blue ;                /*  432 */   /* 1.0 fp value */
    public ushort gamma ;               /*  434 */   /* 9.7 fp value */

    public uint dc_offset_red;        /*  436 */
    public uint dc_offset_grn;        /*  440 */
    public uint dc_offset_blu;        /*  444 */

    public uint lut_id;               /*  448 */

    /// <summary>
    /// 96 ushort knots take 192 bytes, from 452 to 643, which places skip_count at 644.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
    public ushort[] lut_knots;           /*  452 */

    public uint skip_count;           /*  644 */
}
