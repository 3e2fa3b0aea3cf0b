/*
 * Turns camera settings, command, download, playback and battery structures into readable text,
 * either as Trace output or as returned strings. The dump_* methods write one Trace line per
 * field: flag words as eight-digit hex followed by their FI_str_flags text, and other values in
 * decimal or hex. code_to_str, str_playback_state, str_format and BatteryStateString map numeric
 * codes to short labels. The capture_*_flagged methods test a caller-supplied flag mask against a
 * group's flags and each field's flags, and build a one-line summary of the matching fields. The
 * only shared data is the read-only cmds table; no method keeps state between calls.
 */
using System.Diagnostics;
using FastecImaging;
using ImageAccess;
using LorraRex;
using static FastecImaging.Fastec;

namespace MelvaLia
{
    /// <summary>
    /// Static holder of stateless helpers, so every member can be called in any order without
    /// setup. The dump methods write through System.Diagnostics.Trace, so their output appears only
    /// where trace listeners are attached.
    /// </summary>
    public static class FastecUtility
    {
        // dump utility to show the members and flags within a FI_CAPTURE_SETTINGS
        public static void dump_capture_settings(FI_CAPTURE_SETTINGS s)
        {
            // A leading empty line separates this dump from whatever was traced before it.
            Trace.WriteLine("");
            // "{2:X8}" pads the flag word to eight uppercase hex digits, so 0x1A prints as
            // "0000001A" after the literal "0x". FI_str_flags then adds the textual form of the
            // same bits.
            Trace.WriteLine(string.Format(
                "Capture settings ver {0}.{1}   flags 0x{2:X8}: {3}",
                s.ver_maj, s.ver_min, s.flags, Fastec.FI_str_flags(s.flags)));
            // The sensor block lists each setting as its current value, its capability word and
            // its own flag word. Only the flag words are also passed through FI_str_flags; the
            // current and caps values stay raw hex.
            Trace.WriteLine(string.Format(
                "  Sensor: flags 0x{0:X8}:                  {1}",
                s.sensor.flags, Fastec.FI_str_flags(s.sensor.flags)));
            Trace.WriteLine(string.Format(
                "    Bit mode, current:   0x{0:X8}",
                s.sensor.bit_mode));
            Trace.WriteLine(string.Format(
                "    Bit mode, caps:      0x{0:X8}",
                s.sensor.bit_mode_capable));
            Trace.WriteLine(string.Format(
                "    Bit mode, flags:     0x{0:X8}:         {1}",
                s.sensor.bit_mode_flags, Fastec.FI_str_flags(s.sensor.bit_mode_flags)));
            Trace.WriteLine(string.Format(
                "    BNS mode, current:   0x{0:X8}",
                s.sensor.bns_mode));
            Trace.WriteLine(string.Format(
                "    BNS mode, caps:      0x{0:X8}",
                s.sensor.bns_mode_capable));
            Trace.WriteLine(string.Format(
                "    BNS mode, flags:     0x{0:X8}:         {1}",
                s.sensor.bns_mode_flags, Fastec.FI_str_flags(s.sensor.bns_mode_flags)));
            Trace.WriteLine(string.Format(
                "    FPN mode, current:   0x{0:X8}",
                s.sensor.fpn_mode));
            Trace.WriteLine(string.Format(
                "    FPN mode, caps:      0x{0:X8}",
                s.sensor.fpn_mode_capable));
            Trace.WriteLine(string.Format(
                "    FPN mode, flags:     0x{0:X8}:         {1}",
                     s.sensor.fpn_mode_flags, Fastec.FI_str_flags(s.sensor.fpn_mode_flags)));

            // Each ROI dimension prints min, current and max, then the _mod field under the label
            // "constr.". The same pattern repeats for height, x offset and y offset below.
            Trace.WriteLine(string.Format(
                "    Width, min:          {0}",
                s.sensor.roi_width_min));
            Trace.WriteLine(string.Format(
                "    Width, current:      {0}",
                s.sensor.roi_width));
            Trace.WriteLine(string.Format(
                "    Width, max:          {0}",
                s.sensor.roi_width_max));
            Trace.WriteLine(string.Format(
                "    Width, constr.       {0}",
                s.sensor.roi_width_mod));
            Trace.WriteLine(string.Format(
                "    Width, flags         0x{0:X8}:         {1}",
                s.sensor.roi_width_flags, Fastec.FI_str_flags(s.sensor.roi_width_flags)));

            Trace.WriteLine(string.Format(
                "    Height, min:         {0}",
                s.sensor.roi_height_min));
            Trace.WriteLine(string.Format(
                "    Height, current:     {0}",
                s.sensor.roi_height));
            Trace.WriteLine(string.Format(
                "    Height, max:         {0}",
                s.sensor.roi_height_max));
            Trace.WriteLine(string.Format(
                "    Height, constr.      {0}",
                s.sensor.roi_height_mod));
            Trace.WriteLine(string.Format(
                "    Height, flags        0x{0:X8}:         {1}",
                s.sensor.roi_height_flags, Fastec.FI_str_flags(s.sensor.roi_height_flags)));

            Trace.WriteLine(string.Format(
                "    X Offset, min:       {0}",
                s.sensor.roi_x_offset_min));
            Trace.WriteLine(string.Format(
                "    X Offset, current:   {0}",
                s.sensor.roi_x_offset));
            Trace.WriteLine(string.Format(
                "    X Offset, max:       {0}",
                s.sensor.roi_x_offset_max));
            Trace.WriteLine(string.Format(
                "    X Offset, constr.    {0}",
                s.sensor.roi_x_offset_mod));
            Trace.WriteLine(string.Format(
                "    X Offset, flags      0x{0:X8}:         {1}",
                s.sensor.roi_x_offset_flags, Fastec.FI_str_flags(s.sensor.roi_x_offset_flags)));

            Trace.WriteLine(string.Format(
                "    Y Offset, min:       {0}",
                s.sensor.roi_y_offset_min));
            Trace.WriteLine(string.Format(
                "    Y Offset, current:   {0}",
                s.sensor.roi_y_offset));
            Trace.WriteLine(string.Format(
                "    Y Offset, max:       {0}",
                s.sensor.roi_y_offset_max));
            Trace.WriteLine(string.Format(
                "    Y Offset, constr.    {0}",
                s.sensor.roi_y_offset_mod));
            Trace.WriteLine(string.Format(
                "    Y Offset, flags      0x{0:X8}:         {1}",
                s.sensor.roi_y_offset_flags, Fastec.FI_str_flags(s.sensor.roi_y_offset_flags)));

            // The record, exposure and sensor headers are indented two spaces, and their fields
            // four, so the groups nest visually under the top capture-settings line.
            Trace.WriteLine(string.Format(
                "  Record (flags 0x{0:X8}:                  {1}",
                     s.record.flags, Fastec.FI_str_flags(s.record.flags)));
            Trace.WriteLine(string.Format(
                "    Length, current:     {0}",
                s.record.length));
            Trace.WriteLine(string.Format(
                "    Length, max:         {0}",
                s.record.length_max));
            Trace.WriteLine(string.Format(
                "    Length, flags:       0x{0:X8}:         {1}",
                s.record.length_flags, Fastec.FI_str_flags(s.record.length_flags)));

            Trace.WriteLine(string.Format(
                "    Trigger, current:    {0}",
                s.record.trigger));
            Trace.WriteLine(string.Format(
                "    Trigger, flags:      0x{0:X8}:         {1}",
                s.record.trigger_flags, Fastec.FI_str_flags(s.record.trigger_flags)));

            Trace.WriteLine(string.Format(
                "    Rate, min:           {0}",
                s.record.rate_min));
            // rate and rate_divisor print as a numerator and denominator on separate lines;
            // nothing here divides them. A reader has to combine them, e.g. 30000 over 1001.
            Trace.WriteLine(string.Format(
                "    Rate, numerator:     {0}",
                s.record.rate));
            Trace.WriteLine(string.Format(
                "    Rate, denominator:   {0}",
                s.record.rate_divisor));
            Trace.WriteLine(string.Format(
                "    Rate, max:           {0}",
                s.record.rate_max));
            Trace.WriteLine(string.Format(
                "    Rate, constr.        {0}",
                s.record.rate_mod));
            Trace.WriteLine(string.Format(
                "    Rate, flags          0x{0:X8}:         {1}",
                s.record.rate_flags, Fastec.FI_str_flags(s.record.rate_flags)));

            // Exposure and lowlight follow the same min/current/max/flags layout, but lowlight has
            // no "constr." line because only exposure_mod is printed.
            Trace.WriteLine(string.Format(
                "  Exposure (flags 0x{0:X8}:                {1}",
                     s.exposure.flags, Fastec.FI_str_flags(s.exposure.flags)));
            Trace.WriteLine(string.Format(
                "    Exposure, min:       {0}",
                s.exposure.exposure_min));
            Trace.WriteLine(string.Format(
                "    Exposure, current:   {0}",
                s.exposure.exposure));
            Trace.WriteLine(string.Format(
                "    Exposure, max:       {0}",
                s.exposure.exposure_max));
            Trace.WriteLine(string.Format(
                "    Exposure, constr.    {0}",
                s.exposure.exposure_mod));
            Trace.WriteLine(string.Format(
                "    Exposure, flags      0x{0:X8}:         {1}",
                s.exposure.exposure_flags, Fastec.FI_str_flags(s.exposure.exposure_flags)));
            Trace.WriteLine(string.Format(
                "    Lowlight, min:       {0}",
                s.exposure.lowlight_min));
            Trace.WriteLine(string.Format(
                "    Lowlight, current:   {0}",
                s.exposure.lowlight));
            Trace.WriteLine(string.Format(
                "    Lowlight, max:       {0}",
                s.exposure.lowlight_max));
            Trace.WriteLine(string.Format(
                "    Lowlight, flags      0x{0:X8}:         {1}",
                s.exposure.lowlight_flags, Fastec.FI_str_flags(s.exposure.lowlight_flags)));
        }

        #region Command / State stuff
        /// <summary>
        /// Pairs a display name with its numeric command or state code for lookup by code_to_str.
        /// </summary>
        struct CMD
        {
            public string cmd_str;
            public uint cmd_code;
        };

        /// <summary>
        /// Each code is a distinct single bit (1, 2, 4, 8). Because code_to_str compares for
        /// equality, a value with two bits set, such as 3, matches no entry.
        /// </summary>
        private static readonly CMD[] cmds = new CMD[]
        {
            new CMD{cmd_str="idle",    cmd_code=1u},
            new CMD{cmd_str="arm",     cmd_code=2u},
            new CMD{cmd_str="trigger", cmd_code=4u},
            new CMD{cmd_str="review",  cmd_code=8u}
        };

        /// <summary>
        /// Linear scan of map that returns the name of the first entry whose code equals the
        /// argument exactly. If nothing matches, it returns "unknown" instead of throwing, so any
        /// uint is accepted. An empty map always yields "unknown".
        /// </summary>
        private static string code_to_str(uint code, CMD[] map)
        {
            for (var i = 0; i < map.Length; ++i)
            {
                // Exact equality, not a bit test: a code of 6 does not match "arm" or "trigger",
                // even though it contains both bits.
                if (map[i].cmd_code == code)
                {
                    return (map[i].cmd_str);
                }
            }

            return "unknown";
        }

        // dump the type of command and its value
        public static void dump_command(FI_COMMAND cmd)
        {
            // The flag text and the code name are computed before the first write, so the two
            // following lines use them directly.
            var f_str = Fastec.FI_str_flags(cmd.flags);
            var code_str = code_to_str(cmd.code, cmds);

            Trace.WriteLine(string.Format(
                "Command/State ver {0}.{1} (flags: 0x{2:X8})     {3}",
                cmd.ver_maj, cmd.ver_min, cmd.flags, f_str));

            // Prints the raw code in hex next to its table name, e.g. 0x00000004 (trigger), or
            // (unknown) for any value outside the four table entries.
            Trace.WriteLine(string.Format(
                "    Code/State, current: 0x{0:X8} ({1})",
                cmd.code, code_str));
            // code_capable is printed only in hex. code_to_str would name it only if it equalled
            // exactly one table code.
            Trace.WriteLine(string.Format(
                "    Code, caps:          0x{0:X8}",
                cmd.code_capable));
            // f_str is reused here for the per-field flag word, after its first use for the
            // structure's top-level flags.
            f_str = Fastec.FI_str_flags(cmd.code_flags);
            Trace.WriteLine(string.Format(
                "    Code, flags:         0x{0:X8}           {1}",
                cmd.code_flags, f_str));
            // string.Format with no placeholders returns "\n" unchanged. WriteLine then adds its
            // own line terminator, so the dump ends with blank lines.
            Trace.WriteLine(string.Format("\n"));

        }

        #endregion

        #region Download settings
        // dump download setting values
        public static void dump_download_settings(FI_DOWNLOAD_SETTINGS down)
        {
            // "{0,10:D}" right-aligns a decimal integer in ten columns, so 42 prints as eight
            // spaces then "42". The D specifier accepts only integral types, so a field changed to
            // float or double would make string.Format throw FormatException.
            const string sega = "    Pause Count:          {0,10:D}";
            const string segb = "    Resume Count:         {0,10:D}";
            // The flag templates take two arguments: the hex word and its FI_str_flags text. Each
            // call below supplies both.
            const string segc = "    Rate Control, flags:  0x{0:X8}           {1}";
            const string segd = "    Format, current:      0x{0:X8}";
            const string sege = "    Format, caps:         0x{0:X8}";
            const string segf = "    Format, flags:        0x{0:X8}           {1}";
            const string segg = "    Start, current:       {0,10:D}";
            const string segh = "    Start, max:           {0,10:D}";
            const string segi = "    Start, flags          0x{0:X8}           {1}";
            const string segj = "    Stop, current:        {0,10:D}";
            const string segk = "    Stop, max:            {0,10:D}";
            const string segl = "    Stop, flags           0x{0:X8}           {1}";
            const string segn = "    JPEG Qual, min:       {0,10:D}";
            const string sego = "    JPEG Qual, current:   {0,10:D}";
            const string segp = "    JPEG Qual, max:       {0,10:D}";
            const string segq = "    JPEG Qual, flags      0x{0:X8}           {1}";
            const string segr = "    Turbo Pkt, current:   {0,10:D}";
            const string segs = "    Turbo Pkt, flags      0x{0:X8}           {1}";
            const string segt = "    Turbo Delay, current: {0,10:D}";
            const string segu = "    Turbo Delay, flags    0x{0:X8}           {1}";

            // The top-level flags are decoded once for the header; each later group decodes its
            // own flag word just before printing it.
            var s_flags = Fastec.FI_str_flags(down.flags);

            Trace.WriteLine(string.Format(
                "Download settings ver {0}.{1} (flags: 0x{2:X8})  {3}",
                    down.ver_maj, down.ver_min, down.flags, s_flags));

            // Pause and resume counts have no flag word of their own. This group's rate-control
            // flags are decoded here and printed on the third line.
            var strfr = Fastec.FI_str_flags(down.rate_control_flags);
            Trace.WriteLine(string.Format(sega,
                    down.pause_count));
            Trace.WriteLine(string.Format(segb,
                    down.resume_count));
            Trace.WriteLine(string.Format(segc,
                    down.rate_control_flags, strfr));


            // The format group prints the current format and capability words in hex only.
            // str_format is not applied, so a combined capability word shows as raw bits.
            var strf = Fastec.FI_str_flags(down.format_flags);
            Trace.WriteLine(string.Format(segd,
                    down.format));
            Trace.WriteLine(string.Format(sege,
                    down.format_capable));
            Trace.WriteLine(string.Format(segf,
                    down.format_flags, strf));

            // The start and stop groups each print current, max and flags. No min line exists for
            // either.
            var strfs = Fastec.FI_str_flags(down.start_flags);
            Trace.WriteLine(string.Format(segg,
                    down.start));
            Trace.WriteLine(string.Format(segh,
                    down.start_max));
            Trace.WriteLine(string.Format(segi,
                    down.start_flags, strfs));

            var strfp = Fastec.FI_str_flags(down.stop_flags);
            Trace.WriteLine(string.Format(segj,
                    down.stop));
            Trace.WriteLine(string.Format(segk,
                    down.stop_max));
            Trace.WriteLine(string.Format(segl,
                    down.stop_flags, strfp));

            // JPEG quality is the one download setting with a min, current and max, all
            // right-aligned to ten columns.
            var strfq = Fastec.FI_str_flags(down.jpeg_quality_flags);
            Trace.WriteLine(string.Format(segn,
                    down.jpeg_quality_min));
            Trace.WriteLine(string.Format(sego,
                    down.jpeg_quality));
            Trace.WriteLine(string.Format(segp,
                    down.jpeg_quality_max));
            Trace.WriteLine(string.Format(segq,
                    down.jpeg_quality_flags, strfq));
            // A "\n" separator follows the JPEG, turbo packet and turbo delay groups, so these
            // three groups are spaced apart while the earlier groups are not.
            Trace.WriteLine(string.Format("\n"));

            var strfo = Fastec.FI_str_flags(down.turbo_pkt_len_flags);
            Trace.WriteLine(string.Format(segr,
                    down.turbo_pkt_len));
            Trace.WriteLine(string.Format(segs,
                    down.turbo_pkt_len_flags, strfo));
            Trace.WriteLine(string.Format("\n"));

            // turbo_delay_us is printed as a plain decimal; the template adds no unit.
            var strfm = Fastec.FI_str_flags(down.turbo_delay_us_flags);
            Trace.WriteLine(string.Format(segt,
                    down.turbo_delay_us));
            Trace.WriteLine(string.Format(segu,
                    down.turbo_delay_us_flags, strfm));
            Trace.WriteLine(string.Format("\n"));
        }
        #endregion

        #region playback settings

        /// <summary>
        /// Builds a three-part glyph from three bits and ignores all other bits. Bit 2 gives
        /// "&lt;", bit 4 gives "  ||  ", and bit 1 gives "&gt;"; an unset bit gives "-", or "  --
        /// " for the middle part. For example, state 5 (bits 1 and 4) yields "-  ||  &gt;", state 2
        /// yields "&lt;  --  -", and 0 yields "-  --  -".
        /// </summary>
        private static string str_playback_state(uint state)
        {
            return (((state & 2u) != 0) ? "<" : "-") +
                   (((state & 4u) != 0) ? "  ||  " : "  --  ") +
                   (((state & 1u) != 0) ? ">" : "-");
        }

        /// <summary>
        /// Prints the playback structure in the same header-then-fields layout as the other dumps,
        /// adding the glyph form of the mode words.
        /// </summary>
        public static void dump_playback_settings(FI_PLAYBACK_SETTINGS pb)
        {
            const string seql = "    Mode, current:       0x{0:X8} {1}";
            const string seqm = "    Mode, caps:          0x{0:X8} {1}";
            const string seqn = "    Mode, flags:         0x{0:X8}           {1}";
            // "{0,10}" has no format specifier, so unlike the download templates it right-aligns
            // any value type in ten columns without a risk of FormatException.
            const string seqo = "    Current, current:    {0,10}";
            const string seqp = "    Current, max:        {0,10}";
            const string seqq = "    Current, flags       0x{0:X8}           {1}";
            const string seqr = "    Cut-in, current:     {0,10}";
            const string seqs = "    Cut-in, max:         {0,10}";
            const string seqt = "    Cut-in, flags        0x{0:X8}           {1}";
            const string sequ = "    Cut-out, current:    {0,10}";
            const string seqv = "    Cut-out, flags       0x{0:X8}           {1}";
            const string seqw = "    Interval, current:   {0,10}";
            const string seqx = "    Interval, flags      0x{0:X8}           {1}";

            var strf = Fastec.FI_str_flags(pb.flags);
            Trace.WriteLine(string.Format(
                "Playback settings ver {0}.{1} (flags: 0x{2:X8})     {3}",
                pb.ver_maj, pb.ver_min, pb.flags, strf));

            // The current mode and the capability word go through the same glyph mapping, so
            // capabilities show every direction bit that is set at once.
            var strm = str_playback_state(pb.mode);
            Trace.WriteLine(string.Format(seql,
                pb.mode, strm));
            strm = str_playback_state(pb.mode_capable);
            Trace.WriteLine(string.Format(seqm,
                pb.mode_capable, strm));

            // strf is overwritten for each group's flag word in turn. Each value is used
            // immediately, so the reuse carries nothing between groups.
            strf = Fastec.FI_str_flags(pb.mode_flags);
            Trace.WriteLine(string.Format(seqn,
                pb.mode_flags, strf));
            Trace.WriteLine(string.Format(seqo,
                pb.current));
            Trace.WriteLine(string.Format(seqp,
                pb.current_max));

            strf = Fastec.FI_str_flags(pb.current_flags);
            Trace.WriteLine(string.Format(seqq,
                pb.current_flags, strf));
            Trace.WriteLine(string.Format(seqr,
                pb.cut_in));
            Trace.WriteLine(string.Format(seqs,
                pb.cut_in_max));

            strf = Fastec.FI_str_flags(pb.cut_in_flags);
            Trace.WriteLine(string.Format(seqt,
                pb.cut_in_flags, strf));
            // Cut-out and interval have no max line, unlike current and cut-in.
            Trace.WriteLine(string.Format(sequ,
                pb.cut_out));

            strf = Fastec.FI_str_flags(pb.cut_out_flags);
            Trace.WriteLine(string.Format(seqv,
                pb.cut_out_flags, strf));
            Trace.WriteLine(string.Format(seqw,
                pb.interval));

            strf = Fastec.FI_str_flags(pb.interval_flags);
            Trace.WriteLine(string.Format(seqx,
                pb.interval_flags, strf));

            // WriteLine("\n") adds a blank separator after the playback block, like the other dump
            // methods.
            Trace.WriteLine("\n");
        }
        #endregion

        #region Log settings

        public static void Log_playback_settings(QUAVIREX_log logger, FI_PLAYBACK_SETTINGS pb)
        {
        }

        public static void Log_playback_settings_param_error(QUAVIREX_log logger, FI_PLAYBACK_SETTINGS pb)
        {
        }
        #endregion

        #region capture settings

        public static void log_capture_sensor_settings(QUAVIREX_log logger, FI_CAPTURE_SETTINGS s)
        {
        }

        public static void log_capture_record_settings(QUAVIREX_log logger, FI_CAPTURE_SETTINGS s)
        {
        }

        public static void log_capture_exposure_settings(QUAVIREX_log logger, FI_CAPTURE_SETTINGS s)
        {
        }


        public static void log_capture_settings_param_error(QUAVIREX_log logger, FI_CAPTURE_SETTINGS s)
        {
        }

        public static void log_capture_settings_set(QUAVIREX_log logger, string hdr, FI_CAPTURE_SETTINGS s)
        {
            log_capture_settings_flagged(logger, 2u, hdr, s);
        }

        public static void log_capture_settings_changes(QUAVIREX_log logger, string hdr, FI_CAPTURE_SETTINGS s)
        {
            log_capture_settings_flagged(logger, 8u, hdr, s);
        }

        public static void log_capture_settings_flagged(QUAVIREX_log logger, uint flag, string hdr,
            FI_CAPTURE_SETTINGS s)
        {

        }


        // examine current capture settings for settings flagged by flag
        public static bool capture_sensor_flagged(uint flag, FI_CAPTURE_SETTINGS s, out string str)
        {
            // Assigning str first satisfies the out-parameter rule on every path. When the group
            // flag is not matched, the caller receives an empty string together with false.
            str = string.Empty;

            // Requires every bit of flag to be set, not just any. With group flags 0x0A, flag 2
            // passes but flag 6 fails (0x0A & 6 = 2). A flag of 0 always passes.
            if ((s.sensor.flags & flag) == flag)
            {
                // The header is written as soon as the group matches. If no field flag matches,
                // the method still returns true, with str being just "    sensor:".
                str = "    sensor:";
                if ((s.sensor.bit_mode_flags & flag) == flag)
                {
                    // Each matching field appends two spaces, its name and its value. For example,
                    // a matching bit_mode of 12 gives "    sensor:  bit_mode 12", and later
                    // matches continue on the same line.
                    str += string.Format("  bit_mode {0}",
                        s.sensor.bit_mode);
                }

                if ((s.sensor.bns_mode_flags & flag) == flag)
                {
                    str += string.Format("  bns_mode {0}",
                        s.sensor.bns_mode);
                }

                if ((s.sensor.fpn_mode_flags & flag) == flag)
                {
                    str += string.Format("  fpn_mode {0}",
                        s.sensor.fpn_mode);
                }

                if ((s.sensor.roi_width_flags & flag) == flag)
                {
                    str += string.Format("  roi_width {0}",
                        s.sensor.roi_width);
                }

                if ((s.sensor.roi_height_flags & flag) == flag)
                {
                    str += string.Format("  roi_height {0}",
                        s.sensor.roi_height);
                }

                if ((s.sensor.roi_x_offset_flags & flag) == flag)
                {
                    str += string.Format("  roi_x_offset {0}",
                        s.sensor.roi_x_offset);
                }

                if ((s.sensor.roi_y_offset_flags & flag) == flag)
                {
                    str += string.Format("  roi_y_offset {0}",
                        s.sensor.roi_y_offset);
                }

                // True means the group-level flags matched, whether or not any field was appended.
                return true;
            }

            return false;
        }

        public static bool capture_record_flagged(uint flag, FI_CAPTURE_SETTINGS s, out string str)
        {
            // Same contract as capture_sensor_flagged: empty string and false unless all bits of
            // flag are set in record.flags.
            str = string.Empty;

            if ((s.record.flags & flag) == flag)
            {
                str = "    record:";
                if ((s.record.length_flags & flag) == flag)
                {
                    str += string.Format("  length {0}",
                        s.record.length);
                }

                if ((s.record.trigger_flags & flag) == flag)
                {
                    str += string.Format("  trigger {0}",
                        s.record.trigger);
                }

                // rate and rate_divisor share the single rate_flags test, so they are always
                // emitted together and the fraction is never split.
                if ((s.record.rate_flags & flag) == flag)
                {
                    str += string.Format("  rate {0}",
                        s.record.rate);
                    str += string.Format("  rate_divisor {0}",
                        s.record.rate_divisor);
                }

                return true;
            }

            return false;
        }

        public static bool capture_exposure_flagged(uint flag, FI_CAPTURE_SETTINGS s, out string str)
        {
            // Exposure version of the same pattern. Only exposure and lowlight are checked, each
            // against its own flag word.
            str = string.Empty;

            if ((s.exposure.flags & flag) == flag)
            {
                str = "    exposure:";
                if ((s.exposure.exposure_flags & flag) == flag)
                {
                    str += string.Format("  exposure {0}",
                        s.exposure.exposure);
                }

                if ((s.exposure.lowlight_flags & flag) == flag)
                {
                    str += string.Format("  lowlight {0}",
                        s.exposure.lowlight);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps single-bit format codes to names by exact match. A combined value such as 3 (1 |
        /// 2), or 0, falls to "???", so capability words cannot be decoded here.
        /// </summary>
        public static string str_format(uint fmt)
        {
            switch (fmt)
            {
                case 1:
                    return "JPEG";
                case 2:
                    return "TIFF";
                case 4:
                    return "BMP";
                case 8:
                    return "DNG";
                case 16:
                    return "RAW";
                case 32:
                    return "PACK";
                default:
                    return "???";
            }
        }
        #endregion

        #region download settings
        public static void Log_download_settings(QUAVIREX_log logger, FI_DOWNLOAD_SETTINGS down)
        {
        }


        public static void Log_download_settings_cmp(QUAVIREX_log logger, FI_DOWNLOAD_SETTINGS down,
            FI_DOWNLOAD_SETTINGS down2)
        {
        }

        public static void Log_download_settings_param_error(QUAVIREX_log logger, FI_DOWNLOAD_SETTINGS d)
        {
        }
        #endregion

        #region ai/ao/io capabilities/settings/status

        // IO settings

        public static void Log_IO_settings(QUAVIREX_log logger, FI_IO_SETTINGS s)
        {
        }

        // TI settings
        public static void Log_TI_settings(QUAVIREX_log logger, FI_TI_SETTINGS s)
        {
        }

        // TO settings
        public static void Log_TO_settings(QUAVIREX_log logger, FI_TO_SETTINGS s)
        {
        }

        // SI settings 
        public static void Log_SI_settings(QUAVIREX_log logger, FI_SI_SETTINGS s)
        {
        }

        // SO setting
        public static void Log_SO_settings(QUAVIREX_log logger, FI_SO_SETTINGS s)
        {
        }

        // AI settings

        public static void Log_AI_settings(QUAVIREX_log logger, FI_AI_SETTINGS s)
        {
        }

        // AO settings
        public static void Log_AO_settings(QUAVIREX_log logger, FI_AO_SETTINGS s)
        {
        }

        // FAN
        public static void Log_Fan_settings(QUAVIREX_log logger, FI_FAN_CONTROL s)
        {
        }

        // Lens Settings
        public static void Log_Lens_settings(QUAVIREX_log logger, FI_LENS_SETTINGS s)
        {
        }

        // Lens Status
        public static void Log_Lens_status(QUAVIREX_log logger, FI_LENS_STATUS s)
        {
        }

        // Temperature
        public static void Log_Temperature(QUAVIREX_log logger, FI_TEMPERATURE t)
        {
        }

        // Battery info

        public static void Log_BatteryInfo(QUAVIREX_log logger, FI_BATTERY_INFO b)
        {
        }

        /// <summary>
        /// Reads only battery_state and, unlike the bit tables above, maps consecutive values 0–4.
        /// Any other value returns "???".
        /// </summary>
        public static string BatteryStateString(FI_BATTERY_INFO bi)
        {
            switch (bi.battery_state)
            {
                case 0:
                        return "NO_INFO";
                case 1:
                        return "NO_BATTERY";
                case 2:
                        return "IDLE";
                case 3:
                    return "DISCHARGING";
                case 4:
                        return "CHARGING";
                default:
                        return "???";
            }
        }
        #endregion
    }
}
