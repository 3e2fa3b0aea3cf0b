/*
 * Stand-in for Fastec Imaging's FastecCamLib.dll, the native camera library that 023's
 * FastecImaging/Fastec.cs wraps (entry points CS_FI_*). It simulates one camera on the network:
 * after FI_register a library thread reports the camera (FI_DISCOVERY) and later its loss
 * (FI_END at FI_shutdown / FI_unregister), keeps the camera's versioned setup structs (capture,
 * download, playback, stream, io, lens, analog gain), runs its state machine
 * (idle -> arm -> trigger -> review) with FI_STATE and FI_PROGRESS events while it records into
 * its simulated memory, and fills the buffers the client posts with FI_live / FI_play /
 * FI_download: live and playback frames as JPEG images it draws, download frames in the format
 * the download setup asks for (packed raw pixels behind a 16-byte header, or JPEG). The media
 * query and the save request are the two JSON calls. The camera's model (an HS5 has a larger
 * sensor) and the host adapter it is reached through are settings: FASTEC_SIM_MODEL (default
 * TS5-H) and FASTEC_SIM_ADAPTER (default lo), read at FI_register.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <time.h>
#include <unistd.h>
#include <jpeglib.h>

#define EXPORT __attribute__((visibility("default")))

typedef int32_t FI_STATUS;
#define FI_OK 0
#define FI_ERR 1

/* flag bits of the parameter fields (Fastec.cs: FI_PARAM_*) */
#define F_SET 0x2u
#define F_ERROR 0x4u
#define F_CHANGE 0x8u

/* command codes (Fastec.cs: FI_STATE_*) */
#define ST_IDLE 0x1u
#define ST_ARM 0x2u
#define ST_TRIGGER 0x4u
#define ST_REVIEW 0x8u
#define ST_POWERDOWN 0x10u
#define ST_UPDATE 0x20u
#define ST_DEARM 0x40u

/* read stream flags */
#define RD_START 0x1u
#define RD_END 0x2u
#define RD_EOS 0x4u

/* formats */
#define FMT_JPEG 0x1u
#define FMT_PACK 0x20u

enum { EV_DISCOVERY = 1, EV_END = 2, EV_CAPTURE_CHANGE = 3, EV_STATE = 4, EV_DOWNLOAD_CHANGE = 5,
       EV_IO_CHANGE = 6, EV_LENS_CHANGE = 7, EV_PLAYBACK_CHANGE = 8, EV_STREAM_CHANGE = 9,
       EV_RX_DOWNLOAD = 10, EV_RX_LIVE = 11, EV_RX_PLAYBACK = 12, EV_PROGRESS = 13, EV_NEGOTIATION = 14 };

typedef struct { uint32_t flags, enable, enable_flags, enable_capable, use_edge_not_level_low, use_edge_not_level_low_flags,
                 discard_images, discard_images_flags, falling_edge, falling_edge_flags; } FI_AI_SETTINGS;
typedef struct { uint16_t ver_maj, ver_min; uint32_t flags; uint32_t analog_gain, analog_gain_capable; } FI_ANALOG_GAIN;
typedef struct { uint32_t flags, enable, enable_flags, enable_capable, pass_through, pass_through_flags, invert_pass_through,
                 invert_pass_through_flags, active_low, active_low_flags, use_pulse_width, use_pulse_width_flags,
                 pulse_width, pulse_width_flags, pulse_width_min, pulse_width_max; } FI_AO_SETTINGS;
typedef struct { uint16_t ver_maj, ver_min; uint32_t flags; uint32_t battery_state, charge_percentage; } FI_BATTERY_INFO;
typedef struct {
    uint16_t ver_maj, ver_min; uint32_t flags;
    char adapter_name[49]; uint32_t adapter_name_flags;
    char device_version[33]; uint32_t device_version_flags;
    char manufacturer_info[49]; uint32_t manufacturer_info_flags;
    char manufacturer_name[33]; uint32_t manufacturer_name_flags;
    char model_name[33]; uint32_t model_name_flags;
    char serial_number[33]; uint32_t serial_number_flags;
    char user_defined_name[17]; uint32_t user_defined_name_flags;
    uint32_t camera_saves_allowed;
} FI_CAMERA_INFORMATION;
typedef struct {
    uint32_t flags;
    uint32_t bit_mode, bit_mode_flags, bit_mode_capable;
    uint32_t bns_mode, bns_mode_flags, bns_mode_capable;
    uint32_t fpn_mode, fpn_mode_flags, fpn_mode_capable;
    uint32_t roi_width, roi_width_flags, roi_width_max, roi_width_min, roi_width_mod;
    uint32_t roi_height, roi_height_flags, roi_height_max, roi_height_min, roi_height_mod;
    uint32_t roi_x_offset, roi_x_offset_flags, roi_x_offset_max, roi_x_offset_min, roi_x_offset_mod;
    uint32_t roi_y_offset, roi_y_offset_flags, roi_y_offset_max, roi_y_offset_min, roi_y_offset_mod;
} FI_SENSOR_SETTINGS;
typedef struct {
    uint32_t flags, mode, mode_flags, length, length_flags, length_max, trigger, trigger_flags;
    uint32_t rate, rate_divisor, rate_flags, rate_max, rate_min, rate_mod;
} FI_RECORD_SETTINGS;
typedef struct { uint32_t flags, exposure, exposure_flags, exposure_max, exposure_min, exposure_mod,
                 lowlight, lowlight_flags, lowlight_max, lowlight_min; } FI_EXPOSURE_SETTINGS;
typedef struct { uint16_t ver_maj, ver_min; uint32_t flags; FI_SENSOR_SETTINGS sensor; FI_RECORD_SETTINGS record;
                 FI_EXPOSURE_SETTINGS exposure; } FI_CAPTURE_SETTINGS;
typedef struct { uint16_t ver_maj, ver_min; uint32_t flags, code, code_flags, code_capable, shutdown_request; } FI_COMMAND;
typedef struct {
    uint16_t ver_maj, ver_min; uint32_t flags;
    uint32_t turbo_pkt_len, turbo_pkt_len_flags, turbo_delay_us, turbo_delay_us_flags;
    int32_t start; uint32_t start_flags; int32_t start_max;
    int32_t stop; uint32_t stop_flags; int32_t stop_max;
    uint32_t jpeg_quality, jpeg_quality_flags, jpeg_quality_min, jpeg_quality_max;
    uint32_t format, format_flags, format_capable;
    uint32_t rate_control_flags, pause_count, resume_count;
} FI_DOWNLOAD_SETTINGS;
typedef struct { uint32_t flags, fan_disable; } FI_FAN_CONTROL;
typedef struct { uint32_t flags, voltage_flags, voltage; } FI_GP_SETTINGS;
typedef struct { uint32_t flags, enable, enable_flags, enable_capable, falling_edge, falling_edge_flags; } FI_TI_SETTINGS;
typedef struct { uint32_t flags, enable, enable_flags, enable_capable, pass_through, pass_through_flags, invert, invert_flags,
                 active_low, active_low_flags, width_ms, width_ms_flags, width_ms_min, width_ms_max; } FI_TO_SETTINGS;
typedef struct { uint32_t flags, enable, enable_flags, enable_capable, pulse_per_frame, pulse_per_frame_flags,
                 ppf_master_frame_rate, ppf_master_frame_rate_flags, ppf_master_frame_rate_min, ppf_master_frame_rate_max,
                 ppf_divisor, ppf_divisor_flags, ppf_divisor_min, ppf_divisor_max, pps_delay, pps_delay_flags,
                 pps_delay_min, pps_delay_max, falling_edge, falling_edge_flags, sync_in_fps_timing,
                 sync_in_fps_timing_flags; } FI_SI_SETTINGS;
typedef struct { uint32_t flags, enable, enable_flags, enable_capable, pulse_type, pulse_type_flags, invert_pass_through,
                 invert_pass_through_flags, duty_cycle, duty_cycle_flags, duty_cycle_min, duty_cycle_max,
                 shutter_enable, shutter_enable_flags, active_low, active_low_flags; } FI_SO_SETTINGS;
typedef struct { uint16_t ver_maj, ver_min; uint32_t flags; FI_GP_SETTINGS ext_io_pref; FI_TI_SETTINGS trigger_in;
                 FI_TO_SETTINGS trigger_out; FI_SI_SETTINGS sync_in; FI_SO_SETTINGS sync_out; FI_AI_SETTINGS arm_in;
                 FI_AO_SETTINGS arm_out; FI_FAN_CONTROL fan; } FI_IO_SETTINGS;
typedef struct { uint16_t ver_maj, ver_min; uint32_t flags, power, power_flags, f_number_num, f_number_div, f_number_flags,
                 focus_pos, focus_pos_flags, zoom_pos, zoom_pos_flags; } FI_LENS_SETTINGS;
typedef struct {
    uint16_t ver_maj, ver_min; uint32_t flags;
    uint32_t connected, connected_flags, powered, powered_flags, talking, talking_flags, apex, apex_flags;
    uint32_t f_number_num, f_number_div, f_number_flags, f_minimum_num, f_minimum_div, f_minimum_flags;
    uint32_t f_maximum_num, f_maximum_div, f_maximum_flags, focus_pos, focus_pos_flags, focus_min, focus_min_flags;
    uint32_t focus_near, focus_near_flags, focus_inf, focus_inf_flags, manual_focus, manual_focus_flags;
    uint32_t zoom_pos, zoom_pos_flags, focal_len, focal_len_flags;
    char name[65]; uint32_t name_flags;
    uint32_t focal_len_tele, focal_len_tele_flags, focal_len_wide, focal_len_wide_flags, zoom_divisions,
             zoom_divisions_flags, ez_enabled, ez_enabled_flags;
} FI_LENS_STATUS;
typedef struct { uint16_t ver_maj, ver_min; uint32_t flags, mode, mode_flags, mode_capable, current, current_flags, current_max,
                 cut_in, cut_in_flags, cut_in_max, cut_out, cut_out_flags, cut_out_max, interval, interval_flags,
                 trigger, trigger_flags; } FI_PLAYBACK_SETTINGS;
typedef struct { uint16_t ver_maj, ver_min; uint32_t flags, type, num_frames, trigger, current_frame, save_percentage,
                 save_status; } FI_PROGRESS;
typedef struct { uint16_t ver_maj, ver_min; void *buffer; uint64_t size; uint32_t flags; uint64_t length;
                 uint64_t frame_length; uint32_t frame_id; } FI_READ_STREAM;
typedef struct { uint16_t ver_maj, ver_min; uint32_t flags, interpkt_delay_us, interpkt_delay_flags, jpeg_quality,
                 jpeg_quality_flags, jpeg_quality_min, jpeg_quality_max; } FI_STREAM_SETTINGS;
typedef struct { uint16_t ver_maj, ver_min; uint32_t flags; float a10_external, a10_internal, pmbus, fan_external,
                 fan_internal, firefly, nvme, pcie, sensor; } FI_TEMPERATURE;

typedef void (*FI_CB)(int32_t ev, void *cli_h, void *cam_h, void *cb_data, void *cookie);

#define VER_MAJ 2
#define VER_MIN 6
/* the sensor: an HS5's 2560 x 2048 (the frame sizes that 018 asks of an HS5), another model's 1280 x 1024 */
static uint32_t g_sensor_w = 1280u, g_sensor_h = 1024u;
#define SENSOR_W g_sensor_w
#define SENSOR_H g_sensor_h
/* simulated image memory (frames are drawn on the fly, none is held): an HS5's 16 GB, another model's 256 MB */
static uint64_t g_memory_bytes = 256ull * 1024u * 1024u;
#define MEMORY_BYTES g_memory_bytes
#define MAX_POSTED 512

/* One posted stream buffer header (the client's pinned FI_READ_STREAM). */
typedef struct { FI_READ_STREAM *hdr; } posted_t;
typedef struct { posted_t items[MAX_POSTED]; int count; } queue_t;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_t g_thread;
static int g_running;
static FI_CB g_cb;
static void *g_cookie;
static int g_client;       /* address is the client handle */
static int g_camera;       /* address is the camera handle */
static int g_registered, g_discovered, g_subscribed, g_locked, g_trace;

static FI_CAMERA_INFORMATION g_info;
static FI_CAPTURE_SETTINGS g_cap;
static FI_DOWNLOAD_SETTINGS g_dl;
static FI_PLAYBACK_SETTINGS g_pb;
static FI_STREAM_SETTINGS g_stream;
static FI_IO_SETTINGS g_io;
static FI_LENS_SETTINGS g_lens;
static FI_ANALOG_GAIN g_gain;
static uint32_t g_state = ST_IDLE;
static int g_state_event_pending;
static int g_change_pending[EV_STREAM_CHANGE + 1];  /* setup change events still to report */
static uint32_t g_recorded;        /* frames held in memory (0: nothing recorded) */
static uint32_t g_rec_length, g_rec_trigger, g_rec_w, g_rec_h, g_rec_bits;
static double g_post_done;         /* post-trigger frames recorded so far */
static int g_live_enabled;
static queue_t g_live, g_play, g_down, g_release_live, g_release_play, g_release_down;
static uint32_t g_live_frame, g_down_next;  /* next frame (relative to start) to download */
static int g_down_active;
static double g_last_live;

static void set_str(char *dst, size_t n, const char *s) { memset(dst, 0, n); strncpy(dst, s, n - 1); }
static const char *setting(const char *name, const char *fallback) { const char *v = getenv(name); return v && *v ? v : fallback; }
static double now_s(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec * 1e-9; }
static int bits_of(uint32_t bit_mode) { return bit_mode == 0x100u ? 12 : (bit_mode >= 0x20u ? 10 : 8); }

static uint32_t memory_frames(void)
{
    uint64_t bytes = (uint64_t)g_cap.sensor.roi_width * g_cap.sensor.roi_height * (bits_of(g_cap.sensor.bit_mode) > 8 ? 2 : 1);
    uint64_t n = bytes ? MEMORY_BYTES / bytes : 0;
    return (uint32_t)(n > 100000 ? 100000 : n);
}

static void reset_camera(void)
{
    memset(&g_info, 0, sizeof g_info);
    g_info.ver_maj = VER_MAJ; g_info.ver_min = VER_MIN;
    set_str(g_info.adapter_name, sizeof g_info.adapter_name, setting("FASTEC_SIM_ADAPTER", "lo"));
    set_str(g_info.device_version, sizeof g_info.device_version, "2.6.1");
    set_str(g_info.manufacturer_info, sizeof g_info.manufacturer_info, "Simulated high-speed camera");
    set_str(g_info.manufacturer_name, sizeof g_info.manufacturer_name, "Fastec Imaging");
    set_str(g_info.model_name, sizeof g_info.model_name, setting("FASTEC_SIM_MODEL", "TS5-H"));
    set_str(g_info.serial_number, sizeof g_info.serial_number, "TS5-000123");
    set_str(g_info.user_defined_name, sizeof g_info.user_defined_name, "TS5-000123");
    g_info.camera_saves_allowed = 1;
    int hs5 = strncmp(g_info.model_name, "HS5", 3) == 0;
    g_sensor_w = hs5 ? 2560u : 1280u; g_sensor_h = hs5 ? 2048u : 1024u;
    g_memory_bytes = (hs5 ? 16384ull : 256ull) * 1024u * 1024u;

    memset(&g_cap, 0, sizeof g_cap);
    g_cap.ver_maj = VER_MAJ; g_cap.ver_min = VER_MIN;
    FI_SENSOR_SETTINGS *s = &g_cap.sensor;
    s->bit_mode = 0x10u; s->bit_mode_capable = 0x10u | 0x100u;
    s->bns_mode = 0x1u; s->bns_mode_capable = 0x1u | 0x2u;
    s->fpn_mode = 0x2u; s->fpn_mode_capable = 0x1u | 0x2u;
    s->roi_width = SENSOR_W; s->roi_width_max = SENSOR_W; s->roi_width_min = 32; s->roi_width_mod = 32;
    s->roi_height = SENSOR_H; s->roi_height_max = SENSOR_H; s->roi_height_min = 16; s->roi_height_mod = 16;
    s->roi_x_offset_max = 0; s->roi_x_offset_mod = 32; s->roi_y_offset_max = 0; s->roi_y_offset_mod = 16;
    FI_RECORD_SETTINGS *r = &g_cap.record;
    r->rate = 500; r->rate_divisor = 1; r->rate_min = 1; r->rate_mod = 1;
    r->length_max = memory_frames(); r->length = 1000; r->trigger = 0;
    r->rate_max = 5000;
    FI_EXPOSURE_SETTINGS *e = &g_cap.exposure;
    e->exposure = 1000; e->exposure_min = 2; e->exposure_max = 1000000 / r->rate; e->exposure_mod = 1;
    e->lowlight = 50; e->lowlight_min = 0; e->lowlight_max = 100;
    if (e->exposure > e->exposure_max) e->exposure = e->exposure_max;

    memset(&g_dl, 0, sizeof g_dl);
    g_dl.ver_maj = VER_MAJ; g_dl.ver_min = VER_MIN;
    g_dl.turbo_pkt_len = 1500; g_dl.jpeg_quality = 90; g_dl.jpeg_quality_min = 10; g_dl.jpeg_quality_max = 100;
    g_dl.format = FMT_JPEG; g_dl.format_capable = FMT_JPEG | FMT_PACK; g_dl.pause_count = 20; g_dl.resume_count = 50;

    memset(&g_pb, 0, sizeof g_pb);
    g_pb.ver_maj = VER_MAJ; g_pb.ver_min = VER_MIN; g_pb.mode = 0x4u; g_pb.mode_capable = 0x7u; g_pb.interval = 1;

    memset(&g_stream, 0, sizeof g_stream);
    g_stream.ver_maj = VER_MAJ; g_stream.ver_min = VER_MIN;
    g_stream.jpeg_quality = 75; g_stream.jpeg_quality_min = 10; g_stream.jpeg_quality_max = 100;

    memset(&g_io, 0, sizeof g_io);
    g_io.ver_maj = VER_MAJ; g_io.ver_min = VER_MIN;
    g_io.trigger_in.enable_capable = 1; g_io.trigger_out.enable_capable = 1; g_io.sync_in.enable_capable = 1;
    g_io.sync_out.enable_capable = 1; g_io.arm_in.enable_capable = 1; g_io.arm_out.enable_capable = 1;
    g_io.sync_in.ppf_master_frame_rate_min = 1; g_io.sync_in.ppf_master_frame_rate_max = 5000;
    g_io.sync_in.ppf_divisor_min = 1; g_io.sync_in.ppf_divisor_max = 1000;

    memset(&g_lens, 0, sizeof g_lens);
    g_lens.ver_maj = VER_MAJ; g_lens.ver_min = VER_MIN;

    memset(&g_gain, 0, sizeof g_gain);
    g_gain.ver_maj = VER_MAJ; g_gain.ver_min = VER_MIN; g_gain.analog_gain = 0x1u; g_gain.analog_gain_capable = 0x1u | 0x4u | 0x40u;

    g_state = ST_IDLE; g_recorded = 0; g_live_enabled = 0;
}

/* ---- frame drawing ------------------------------------------------------------------------- */

/* 8-bit grey picture of frame n: a diagonal gradient, a bar moving with n and the frame's bits. */
static void draw_frame(unsigned char *px, uint32_t w, uint32_t h, uint32_t n)
{
    uint32_t bar = (n * 7u) % (w ? w : 1);
    for (uint32_t y = 0; y < h; y++)
        for (uint32_t x = 0; x < w; x++) {
            unsigned v = (x + y) * 160u / (w + h) + 40u;
            if (x >= bar && x < bar + 16u) v = 250u;
            if (y < 16u && x < 32u * 16u && ((n >> (x / 32u)) & 1u)) v = 0u;
            px[(size_t)y * w + x] = (unsigned char)v;
        }
}

static size_t encode_jpeg(const unsigned char *px, uint32_t w, uint32_t h, int quality, unsigned char *dst, size_t cap)
{
    struct jpeg_compress_struct c; struct jpeg_error_mgr err;
    unsigned char *mem = NULL; unsigned long len = 0;
    c.err = jpeg_std_error(&err);
    jpeg_create_compress(&c);
    jpeg_mem_dest(&c, &mem, &len);
    c.image_width = w; c.image_height = h; c.input_components = 1; c.in_color_space = JCS_GRAYSCALE;
    jpeg_set_defaults(&c);
    jpeg_set_quality(&c, quality, TRUE);
    jpeg_start_compress(&c, TRUE);
    while (c.next_scanline < h) {
        JSAMPROW row = (JSAMPROW)(px + (size_t)c.next_scanline * w);
        jpeg_write_scanlines(&c, &row, 1);
    }
    jpeg_finish_compress(&c);
    jpeg_destroy_compress(&c);
    size_t n = len <= cap ? len : 0;
    if (n) memcpy(dst, mem, n);
    free(mem);
    return n;
}

/* Fills a posted header with frame n as JPEG (or packed raw pixels behind a 16-byte header). */
static void fill(FI_READ_STREAM *hdr, uint32_t frame_id, uint32_t n, uint32_t w, uint32_t h, int bits, uint32_t format, int quality)
{
    unsigned char *px = malloc((size_t)w * h);
    size_t len = 0;
    draw_frame(px, w, h, n);
    if (format == FMT_PACK) {
        size_t body = bits == 8 ? (size_t)w * h : (size_t)w * h * 3 / 2;
        if (16 + body <= hdr->size) {
            unsigned char *d = hdr->buffer;
            memset(d, 0, 16);
            memcpy(d, &n, 4);
            if (bits == 8) memcpy(d + 16, px, body);
            else for (size_t i = 0, o = 16; i + 1 < (size_t)w * h; i += 2, o += 3) {  /* two 12-bit pixels in 3 bytes */
                unsigned a = px[i] << 4, b = px[i + 1] << 4;
                d[o] = a >> 4; d[o + 1] = ((a & 0xF) << 4) | (b >> 8); d[o + 2] = b & 0xFF;
            }
            len = 16 + body;
        }
    } else {
        len = encode_jpeg(px, w, h, quality, hdr->buffer, hdr->size);
    }
    free(px);
    hdr->length = len; hdr->frame_length = len; hdr->frame_id = frame_id;
    hdr->flags = len ? (RD_START | RD_END) : 0x8u;
}

/* ---- library thread ------------------------------------------------------------------------ */

static int take(queue_t *q, posted_t *out)
{
    if (!q->count) return 0;
    *out = q->items[0];
    memmove(q->items, q->items + 1, sizeof(posted_t) * --q->count);
    return 1;
}

typedef struct { FI_CB cb; int ev; void *data; } call_t;

static void *call_thread(void *arg)
{
    call_t *c = (call_t *)arg;
    c->cb(c->ev, &g_client, &g_camera, c->data, g_cookie);
    return NULL;
}

/* Each event is delivered on a short-lived thread of its own and waited for: Mono keeps a native
 * thread that has once called into managed code and waits for it when the program ends, so the
 * library thread itself never calls the client (the maker's library does not hold a program open). */
static void emit(int ev, void *data)
{
    call_t c = { g_cb, ev, data };
    pthread_t t;
    if (c.cb && pthread_create(&t, NULL, call_thread, &c) == 0) pthread_join(t, NULL);
}

static void release_all(queue_t *q, int ev)
{
    posted_t p;
    for (;;) {
        pthread_mutex_lock(&g_lock);
        int got = take(q, &p);
        pthread_mutex_unlock(&g_lock);
        if (!got) break;
        p.hdr->flags = 0; p.hdr->length = 0; p.hdr->frame_length = 0;
        emit(ev, p.hdr);
    }
}

static void *library_thread(void *arg)
{
    (void)arg;
    double last = now_s();
    while (g_running) {
        usleep(2000);
        double t = now_s(), dt = t - last; last = t;
        posted_t p;

        if (g_registered && !g_discovered) {
            FI_CAMERA_INFORMATION info;
            pthread_mutex_lock(&g_lock); info = g_info; g_discovered = 1; pthread_mutex_unlock(&g_lock);
            emit(EV_DISCOVERY, &info);
        }
        if (!g_locked) continue;

        release_all(&g_release_live, EV_RX_LIVE);
        release_all(&g_release_play, EV_RX_PLAYBACK);
        release_all(&g_release_down, EV_RX_DOWNLOAD);

        /* a setup the client changed is reported back as a change event with the new settings */
        for (int ev = EV_CAPTURE_CHANGE; ev <= EV_STREAM_CHANGE; ev++) {
            union { FI_CAPTURE_SETTINGS c; FI_DOWNLOAD_SETTINGS d; FI_IO_SETTINGS i; FI_PLAYBACK_SETTINGS p; FI_STREAM_SETTINGS s; FI_LENS_SETTINGS l; } u;
            pthread_mutex_lock(&g_lock);
            int pending = g_change_pending[ev];
            g_change_pending[ev] = 0;
            switch (ev) {
            case EV_CAPTURE_CHANGE: u.c = g_cap; break;
            case EV_DOWNLOAD_CHANGE: u.d = g_dl; break;
            case EV_IO_CHANGE: u.i = g_io; break;
            case EV_PLAYBACK_CHANGE: u.p = g_pb; break;
            case EV_STREAM_CHANGE: u.s = g_stream; break;
            case EV_LENS_CHANGE: u.l = g_lens; break;
            default: pending = 0;
            }
            pthread_mutex_unlock(&g_lock);
            if (pending) emit(ev, &u);
        }

        /* recording after the trigger, with progress reports, then review */
        pthread_mutex_lock(&g_lock);
        FI_PROGRESS prog; int progress = 0;
        if (g_state == ST_TRIGGER) {
            /* the recording length in force while recording is the one kept */
            if (g_cap.record.length > g_rec_trigger) g_rec_length = g_cap.record.length;
            uint32_t post = g_rec_length - g_rec_trigger;
            double step = g_cap.record.rate * dt / g_cap.record.rate_divisor;   /* real time, at most 2 s */
            if (step < post / 1000.0) step = post / 1000.0;
            g_post_done += step;
            if (g_post_done >= post) {
                g_post_done = post; g_recorded = g_rec_length; g_state = ST_REVIEW; g_state_event_pending = 1;
                g_dl.start = 0; g_dl.start_max = (int32_t)g_recorded - 1; g_dl.stop = (int32_t)g_recorded - 1; g_dl.stop_max = (int32_t)g_recorded - 1;
                g_pb.current = 0; g_pb.current_max = g_recorded - 1; g_pb.cut_in = 0; g_pb.cut_in_max = g_recorded - 1;
                g_pb.cut_out = g_recorded - 1; g_pb.cut_out_max = g_recorded - 1; g_pb.trigger = g_rec_trigger;
            }
            memset(&prog, 0, sizeof prog);
            prog.ver_maj = VER_MAJ; prog.ver_min = VER_MIN; prog.type = 0;
            prog.num_frames = g_rec_length; prog.trigger = g_rec_trigger; prog.current_frame = g_rec_trigger + (uint32_t)g_post_done;
            progress = 1;
        }
        FI_COMMAND cmd; int state_ev = g_state_event_pending;
        if (state_ev) {
            memset(&cmd, 0, sizeof cmd);
            cmd.ver_maj = VER_MAJ; cmd.ver_min = VER_MIN; cmd.code = g_state; cmd.code_capable = 0x7Fu;
            g_state_event_pending = 0;
        }
        pthread_mutex_unlock(&g_lock);
        if (progress) emit(EV_PROGRESS, &prog);
        if (state_ev) emit(EV_STATE, &cmd);

        /* live view: about 30 frames a second into the posted buffers */
        if (g_live_enabled && t - g_last_live >= 1.0 / 30) {
            pthread_mutex_lock(&g_lock);
            int got = take(&g_live, &p);
            uint32_t w = g_cap.sensor.roi_width, h = g_cap.sensor.roi_height, n = g_live_frame++;
            int q = (int)g_stream.jpeg_quality;
            pthread_mutex_unlock(&g_lock);
            if (got) { g_last_live = t; fill(p.hdr, n, n, w, h, 8, FMT_JPEG, q); emit(EV_RX_LIVE, p.hdr); }
        }

        /* playback of the recording in review */
        if (g_state == ST_REVIEW && g_recorded) {
            pthread_mutex_lock(&g_lock);
            int got = take(&g_play, &p);
            uint32_t n = g_pb.current, w = g_rec_w, h = g_rec_h;
            if (got && g_pb.mode == 0x1u && g_pb.current < g_pb.cut_out) g_pb.current++;
            if (got && g_pb.mode == 0x2u && g_pb.current > g_pb.cut_in) g_pb.current--;
            int q = (int)g_stream.jpeg_quality;
            pthread_mutex_unlock(&g_lock);
            if (got) { fill(p.hdr, n, n, w, h, 8, FMT_JPEG, q); emit(EV_RX_PLAYBACK, p.hdr); }
        }

        /* download of frames start..stop of the recording, frame ids relative to start */
        for (int i = 0; i < 64 && g_down_active; i++) {
            pthread_mutex_lock(&g_lock);
            uint32_t count = (uint32_t)(g_dl.stop - g_dl.start + 1);
            int got = g_down_next < count && take(&g_down, &p);
            uint32_t id = g_down_next++, n = (uint32_t)g_dl.start + id;
            uint32_t w = g_rec_w, h = g_rec_h, fmt = g_dl.format; int bits = (int)g_rec_bits, q = (int)g_dl.jpeg_quality;
            if (!got) g_down_next--;
            pthread_mutex_unlock(&g_lock);
            if (!got) break;
            fill(p.hdr, id, n, w, h, bits, fmt, q);
            emit(EV_RX_DOWNLOAD, p.hdr);
        }
    }
    return NULL;
}

/* ---- general and administrative API ------------------------------------------------------- */

EXPORT int32_t CS_FI_VersionMaj(void) { return VER_MAJ; }
EXPORT int32_t CS_FI_VersionMin(void) { return VER_MIN; }
EXPORT void CS_FI_trace(int32_t control) { g_trace = control; }

EXPORT const char *CS_FI_str_flags(uint32_t flags)
{
    static __thread char text[64];
    snprintf(text, sizeof text, "%s%s%s%s", flags ? "" : "NONE", flags & F_SET ? "SET " : "", flags & F_ERROR ? "ERROR " : "",
             flags & F_CHANGE ? "CHANGE " : "");
    return text;
}

EXPORT FI_STATUS CS_FI_logger_file(const char *log_file)
{
    FILE *f = log_file ? fopen(log_file, "a") : NULL;
    if (!f) return FI_ERR;
    fprintf(f, "FastecCamLib stand-in %d.%d: log opened\n", VER_MAJ, VER_MIN);
    fclose(f);
    return FI_OK;
}

EXPORT FI_STATUS CS_FI_register(void **cli_h, FI_CB cb, void *cookie)
{
    pthread_mutex_lock(&g_lock);
    if (g_registered) { pthread_mutex_unlock(&g_lock); *cli_h = NULL; return FI_ERR; }
    reset_camera();
    g_cb = cb; g_cookie = cookie; g_registered = 1; g_discovered = 0; g_subscribed = 0; g_locked = 0;
    *cli_h = &g_client;
    if (!g_running) { g_running = 1; pthread_create(&g_thread, NULL, library_thread, NULL); }
    pthread_mutex_unlock(&g_lock);
    return FI_OK;
}

static void stop_library(void)
{
    if (g_registered && g_discovered) emit(EV_END, NULL);
    pthread_mutex_lock(&g_lock);
    int was = g_running; g_running = 0; g_registered = 0; g_locked = 0; g_cb = NULL;
    g_live.count = g_play.count = g_down.count = 0;
    g_release_live.count = g_release_play.count = g_release_down.count = 0;
    pthread_mutex_unlock(&g_lock);
    if (was && !pthread_equal(pthread_self(), g_thread)) pthread_join(g_thread, NULL);
}

/* The program may end without FI_shutdown: the library thread ends before the library is unloaded. */
__attribute__((destructor)) static void unload_library(void)
{
    int was = g_running;
    g_running = 0;
    if (was && !pthread_equal(pthread_self(), g_thread)) pthread_join(g_thread, NULL);
}

EXPORT FI_STATUS CS_FI_unregister(void *cli_h) { if (cli_h != &g_client) return FI_ERR; stop_library(); return FI_OK; }
EXPORT FI_STATUS CS_FI_shutdown(void) { stop_library(); return FI_OK; }
EXPORT FI_STATUS CS_FI_discover_pause(int32_t pause) { (void)pause; return FI_OK; }

#define CHECK(cli, cam) if ((cli) != &g_client || (cam) != &g_camera || !g_registered) return FI_ERR

EXPORT FI_STATUS CS_FI_lockCamera(void *cli_h, void *cam_h) { CHECK(cli_h, cam_h); g_locked = 1; return FI_OK; }
EXPORT FI_STATUS CS_FI_unlockCamera(void *cli_h, void *cam_h) { CHECK(cli_h, cam_h); g_locked = 0; return FI_OK; }
EXPORT FI_STATUS CS_FI_subscribe(void *cli_h, void *cam_h) { CHECK(cli_h, cam_h); g_subscribed = 1; return FI_OK; }
EXPORT FI_STATUS CS_FI_unsubscribe(void *cli_h, void *cam_h) { CHECK(cli_h, cam_h); g_subscribed = 0; return FI_OK; }
EXPORT FI_STATUS CS_FI_release_handle(void *cli_h, void *cam_h) { CHECK(cli_h, cam_h); return FI_OK; }

EXPORT FI_STATUS CS_FI_get_handle_by_name(void *cli_h, void **cam_h, const char *name)
{
    *cam_h = NULL;
    if (cli_h != &g_client || !name) return FI_ERR;
    if (strcmp(name, g_info.user_defined_name) && strcmp(name, g_info.serial_number)) return FI_ERR;
    *cam_h = &g_camera;
    return FI_OK;
}

/* ---- struct init: version fields set, everything else cleared ------------------------------- */

#define INIT(fn, T) EXPORT FI_STATUS fn(T *s, uint32_t size) \
    { if (!s || size != sizeof(T)) return FI_ERR; memset(s, 0, sizeof(T)); s->ver_maj = VER_MAJ; s->ver_min = VER_MIN; return FI_OK; }
INIT(CS_FI_camera_information_init, FI_CAMERA_INFORMATION)
INIT(CS_FI_command_init, FI_COMMAND)
INIT(CS_FI_analog_gain_init, FI_ANALOG_GAIN)
INIT(CS_FI_battery_info_init, FI_BATTERY_INFO)
INIT(CS_FI_capture_settings_init, FI_CAPTURE_SETTINGS)
INIT(CS_FI_download_settings_init, FI_DOWNLOAD_SETTINGS)
INIT(CS_FI_io_settings_init, FI_IO_SETTINGS)
INIT(CS_FI_lens_settings_init, FI_LENS_SETTINGS)
INIT(CS_FI_lens_status_init, FI_LENS_STATUS)
INIT(CS_FI_playback_settings_init, FI_PLAYBACK_SETTINGS)
INIT(CS_FI_stream_settings_init, FI_STREAM_SETTINGS)
INIT(CS_FI_temperature_init, FI_TEMPERATURE)
INIT(CS_FI_read_stream_init, FI_READ_STREAM)

/* ---- command channel ---------------------------------------------------------------------- */

EXPORT FI_STATUS CS_FI_get_camera_information_syn(void *cli_h, void *cam_h, FI_CAMERA_INFORMATION *out)
{
    CHECK(cli_h, cam_h);
    pthread_mutex_lock(&g_lock); *out = g_info; pthread_mutex_unlock(&g_lock);
    return FI_OK;
}

/* A field is taken when its own flags carry the set bit; a value outside its range is refused
   with the error bit on the field and on the struct. */
#define TAKE(in, out, field, lo, hi) do { if ((in)->field##_flags & F_SET) { \
        if ((in)->field < (lo) || (in)->field > (hi)) { (out)->field##_flags |= F_ERROR; err = 1; } \
        else { (out)->field = (in)->field; (out)->field##_flags |= F_CHANGE; } } } while (0)

EXPORT FI_STATUS CS_FI_command_syn(void *cli_h, void *cam_h, FI_COMMAND *in, FI_COMMAND *out)
{
    CHECK(cli_h, cam_h);
    FI_COMMAND req = *in, rep;
    pthread_mutex_lock(&g_lock);
    memset(&rep, 0, sizeof rep);
    if (req.code_flags & F_SET) {
        uint32_t to = req.code;
        int ok = 1;
        switch (to) {
        case ST_IDLE: case ST_DEARM: to = ST_IDLE; break;
        case ST_ARM: ok = g_state == ST_IDLE || g_state == ST_REVIEW; break;
        case ST_TRIGGER: ok = g_state == ST_ARM || g_state == ST_IDLE || g_state == ST_REVIEW; break;
        case ST_REVIEW: ok = g_recorded > 0; break;
        case ST_POWERDOWN: case ST_UPDATE: break;
        default: ok = 0;
        }
        if (!ok) rep.code_flags |= F_ERROR;
        else if (to != g_state) {
            if (to == ST_ARM || to == ST_TRIGGER) {   /* a new recording replaces the memory's content */
                g_recorded = 0; g_rec_length = g_cap.record.length; g_rec_trigger = to == ST_TRIGGER && g_state != ST_ARM ? 0 : g_cap.record.trigger;
                g_rec_w = g_cap.sensor.roi_width; g_rec_h = g_cap.sensor.roi_height; g_rec_bits = (uint32_t)bits_of(g_cap.sensor.bit_mode);
                g_post_done = 0; g_pb.current = 0;
            }
            g_state = to; g_state_event_pending = 1;
        }
    }
    rep.ver_maj = VER_MAJ; rep.ver_min = VER_MIN; rep.code = g_state; rep.code_capable = 0x7Fu;
    rep.flags = rep.code_flags & F_ERROR;
    pthread_mutex_unlock(&g_lock);
    *out = rep;
    return FI_OK;
}

EXPORT FI_STATUS CS_FI_setup_capture_syn(void *cli_h, void *cam_h, FI_CAPTURE_SETTINGS *in, FI_CAPTURE_SETTINGS *out)
{
    CHECK(cli_h, cam_h);
    FI_CAPTURE_SETTINGS req = *in;
    int err = 0;
    pthread_mutex_lock(&g_lock);
    FI_CAPTURE_SETTINGS rep = g_cap;
    FI_SENSOR_SETTINGS *s = &rep.sensor; const FI_SENSOR_SETTINGS *rs = &req.sensor;
    if ((rs->bit_mode_flags & F_SET) && !(rs->bit_mode & s->bit_mode_capable)) { s->bit_mode_flags |= F_ERROR; err = 1; }
    else TAKE(rs, s, bit_mode, 1u, 0x100u);
    if ((rs->bns_mode_flags & F_SET) && !(rs->bns_mode & s->bns_mode_capable)) { s->bns_mode_flags |= F_ERROR; err = 1; }
    else TAKE(rs, s, bns_mode, 1u, 0x20u);
    TAKE(rs, s, fpn_mode, 1u, 0x10u);
    TAKE(rs, s, roi_width, s->roi_width_min, s->roi_width_max);
    TAKE(rs, s, roi_height, s->roi_height_min, s->roi_height_max);
    s->roi_x_offset_max = SENSOR_W - s->roi_width; s->roi_y_offset_max = SENSOR_H - s->roi_height;
    TAKE(rs, s, roi_x_offset, 0u, s->roi_x_offset_max);
    TAKE(rs, s, roi_y_offset, 0u, s->roi_y_offset_max);
    if (s->roi_x_offset > s->roi_x_offset_max) s->roi_x_offset = s->roi_x_offset_max;
    if (s->roi_y_offset > s->roi_y_offset_max) s->roi_y_offset = s->roi_y_offset_max;
    FI_RECORD_SETTINGS *r = &rep.record; const FI_RECORD_SETTINGS *rr = &req.record;
    /* the maximum rate grows as the image shrinks (pixel rate of the full sensor at 500 fps) */
    r->rate_max = (uint32_t)(500.0 * SENSOR_W * SENSOR_H / ((double)s->roi_width * s->roi_height));
    if (r->rate_max > 100000) r->rate_max = 100000;
    if (rr->rate_flags & F_SET) {   /* frames per second = rate / rate_divisor */
        uint32_t div = rr->rate_divisor ? rr->rate_divisor : 1;
        double fps = (double)rr->rate / div;
        if (fps < r->rate_min || fps > r->rate_max) { r->rate_flags |= F_ERROR; err = 1; }
        else { r->rate = rr->rate; r->rate_divisor = div; r->rate_flags |= F_CHANGE; }
    }
    if ((double)r->rate / r->rate_divisor > r->rate_max) { r->rate = r->rate_max; r->rate_divisor = 1; }
    g_cap = rep; r->length_max = memory_frames(); rep.record.length_max = r->length_max;
    TAKE(rr, r, length, 1u, r->length_max);
    if (r->length > r->length_max) r->length = r->length_max;
    TAKE(rr, r, trigger, 0u, r->length);
    if (r->trigger > r->length) r->trigger = r->length;
    TAKE(rr, r, mode, 0u, 5u);
    FI_EXPOSURE_SETTINGS *e = &rep.exposure; const FI_EXPOSURE_SETTINGS *re = &req.exposure;
    e->exposure_max = (uint32_t)(1000000.0 * r->rate_divisor / (r->rate ? r->rate : 1));
    TAKE(re, e, exposure, e->exposure_min, e->exposure_max);
    if (e->exposure > e->exposure_max) e->exposure = e->exposure_max;
    TAKE(re, e, lowlight, e->lowlight_min, e->lowlight_max);
    if (err) rep.flags |= F_ERROR;
    else { g_cap = rep; g_change_pending[EV_CAPTURE_CHANGE] = 1; }
    g_cap.sensor.bit_mode_flags = g_cap.sensor.bns_mode_flags = g_cap.sensor.fpn_mode_flags = 0;
    g_cap.sensor.roi_width_flags = g_cap.sensor.roi_height_flags = g_cap.sensor.roi_x_offset_flags = g_cap.sensor.roi_y_offset_flags = 0;
    g_cap.record.rate_flags = g_cap.record.length_flags = g_cap.record.trigger_flags = g_cap.record.mode_flags = 0;
    g_cap.exposure.exposure_flags = g_cap.exposure.lowlight_flags = 0;
    g_cap.flags = 0;
    pthread_mutex_unlock(&g_lock);
    *out = rep;
    return FI_OK;
}

EXPORT FI_STATUS CS_FI_setup_download_syn(void *cli_h, void *cam_h, FI_DOWNLOAD_SETTINGS *in, FI_DOWNLOAD_SETTINGS *out)
{
    CHECK(cli_h, cam_h);
    FI_DOWNLOAD_SETTINGS req = *in;
    int err = 0;
    pthread_mutex_lock(&g_lock);
    FI_DOWNLOAD_SETTINGS rep = g_dl;
    int32_t last = g_recorded ? (int32_t)g_recorded - 1 : 0;
    rep.start_max = last; rep.stop_max = last;
    TAKE(&req, &rep, turbo_pkt_len, 0u, 65536u);
    TAKE(&req, &rep, turbo_delay_us, 0u, 1000000u);
    TAKE(&req, &rep, start, 0, last);
    TAKE(&req, &rep, stop, rep.start, last);
    TAKE(&req, &rep, jpeg_quality, rep.jpeg_quality_min, rep.jpeg_quality_max);
    if ((req.format_flags & F_SET) && !(req.format & rep.format_capable)) { rep.format_flags |= F_ERROR; err = 1; }
    else TAKE(&req, &rep, format, 1u, 0x20u);
    if (req.rate_control_flags & F_SET) { rep.pause_count = req.pause_count; rep.resume_count = req.resume_count; }
    if (err) rep.flags |= F_ERROR;
    else {
        g_dl = rep;
        g_dl.flags = g_dl.turbo_pkt_len_flags = g_dl.turbo_delay_us_flags = g_dl.start_flags = g_dl.stop_flags = 0;
        g_dl.jpeg_quality_flags = g_dl.format_flags = g_dl.rate_control_flags = 0;
        g_down_next = 0;   /* a new setup starts the stream again at its start frame */
        g_change_pending[EV_DOWNLOAD_CHANGE] = 1;
    }
    pthread_mutex_unlock(&g_lock);
    *out = rep;
    return FI_OK;
}

EXPORT FI_STATUS CS_FI_setup_playback_syn(void *cli_h, void *cam_h, FI_PLAYBACK_SETTINGS *in, FI_PLAYBACK_SETTINGS *out)
{
    CHECK(cli_h, cam_h);
    FI_PLAYBACK_SETTINGS req = *in;
    int err = 0;
    pthread_mutex_lock(&g_lock);
    FI_PLAYBACK_SETTINGS rep = g_pb;
    uint32_t last = g_recorded ? g_recorded - 1 : 0;
    rep.current_max = rep.cut_in_max = rep.cut_out_max = last;
    TAKE(&req, &rep, mode, 1u, 4u);
    TAKE(&req, &rep, current, 0u, last);
    TAKE(&req, &rep, cut_in, 0u, last);
    TAKE(&req, &rep, cut_out, 0u, last);
    TAKE(&req, &rep, interval, 0u, 1000000u);
    TAKE(&req, &rep, trigger, 0u, last);
    if (err) rep.flags |= F_ERROR;
    else { g_pb = rep; g_pb.flags = g_pb.mode_flags = g_pb.current_flags = g_pb.cut_in_flags = g_pb.cut_out_flags = g_pb.interval_flags = g_pb.trigger_flags = 0; g_change_pending[EV_PLAYBACK_CHANGE] = 1; }
    pthread_mutex_unlock(&g_lock);
    *out = rep;
    return FI_OK;
}

EXPORT FI_STATUS CS_FI_setup_stream_syn(void *cli_h, void *cam_h, FI_STREAM_SETTINGS *in, FI_STREAM_SETTINGS *out)
{
    CHECK(cli_h, cam_h);
    FI_STREAM_SETTINGS req = *in;
    int err = 0;
    pthread_mutex_lock(&g_lock);
    FI_STREAM_SETTINGS rep = g_stream;
    TAKE(&req, &rep, jpeg_quality, rep.jpeg_quality_min, rep.jpeg_quality_max);
    if (req.interpkt_delay_flags & F_SET) rep.interpkt_delay_us = req.interpkt_delay_us;
    if (err) rep.flags |= F_ERROR;
    else { g_stream = rep; g_stream.flags = g_stream.jpeg_quality_flags = g_stream.interpkt_delay_flags = 0; g_change_pending[EV_STREAM_CHANGE] = 1; }
    pthread_mutex_unlock(&g_lock);
    *out = rep;
    return FI_OK;
}

/* The io settings: every group the request flags is taken as a whole. */
EXPORT FI_STATUS CS_FI_setup_io_syn(void *cli_h, void *cam_h, FI_IO_SETTINGS *in, FI_IO_SETTINGS *out)
{
    CHECK(cli_h, cam_h);
    FI_IO_SETTINGS req = *in;
    pthread_mutex_lock(&g_lock);
#define GROUP(g) if (req.g.flags & F_SET) { uint32_t cap = g_io.g.enable_capable; g_io.g = req.g; g_io.g.enable_capable = cap; g_io.g.flags = 0; }
    GROUP(trigger_in) GROUP(trigger_out) GROUP(sync_in) GROUP(sync_out) GROUP(arm_in) GROUP(arm_out)
#undef GROUP
    if (req.sync_in.enable_flags & F_SET) g_io.sync_in.enable = req.sync_in.enable;
    if (req.fan.flags & F_SET) g_io.fan.fan_disable = req.fan.fan_disable;
    if (req.ext_io_pref.flags & F_SET) g_io.ext_io_pref.voltage = req.ext_io_pref.voltage;
    FI_IO_SETTINGS rep = g_io;
    g_change_pending[EV_IO_CHANGE] = 1;
    pthread_mutex_unlock(&g_lock);
    *out = rep;
    return FI_OK;
}

EXPORT FI_STATUS CS_FI_setup_lens_syn(void *cli_h, void *cam_h, FI_LENS_SETTINGS *lens)
{
    CHECK(cli_h, cam_h);
    pthread_mutex_lock(&g_lock);
    if (lens->flags & F_SET) { g_lens = *lens; g_lens.flags = 0; g_change_pending[EV_LENS_CHANGE] = 1; }
    *lens = g_lens;
    pthread_mutex_unlock(&g_lock);
    return FI_OK;
}

EXPORT FI_STATUS CS_FI_get_lens_status(void *cli_h, void *cam_h, FI_LENS_STATUS *st)
{
    CHECK(cli_h, cam_h);
    memset(st, 0, sizeof *st);
    st->ver_maj = VER_MAJ; st->ver_min = VER_MIN;   /* no lens on the simulated camera's mount */
    return FI_OK;
}

EXPORT FI_STATUS CS_FI_get_analog_gain(void *cli_h, void *cam_h, FI_ANALOG_GAIN *out)
{
    CHECK(cli_h, cam_h);
    pthread_mutex_lock(&g_lock); *out = g_gain; pthread_mutex_unlock(&g_lock);
    return FI_OK;
}

EXPORT FI_STATUS CS_FI_set_analog_gain(void *cli_h, void *cam_h, FI_ANALOG_GAIN *in)
{
    CHECK(cli_h, cam_h);
    pthread_mutex_lock(&g_lock);
    int ok = (in->analog_gain & g_gain.analog_gain_capable) != 0;
    if (ok) g_gain.analog_gain = in->analog_gain;
    pthread_mutex_unlock(&g_lock);
    return ok ? FI_OK : FI_ERR;
}

EXPORT FI_STATUS CS_FI_get_battery_info(void *cli_h, void *cam_h, FI_BATTERY_INFO *out)
{
    CHECK(cli_h, cam_h);
    memset(out, 0, sizeof *out);
    out->ver_maj = VER_MAJ; out->ver_min = VER_MIN; out->battery_state = 1; /* FI_BATTERY_NO_BATTERY */
    return FI_OK;
}

EXPORT FI_STATUS CS_FI_temperature_syn(void *cli_h, void *cam_h, FI_TEMPERATURE *t)
{
    CHECK(cli_h, cam_h);
    memset(t, 0, sizeof *t);
    t->ver_maj = VER_MAJ; t->ver_min = VER_MIN;
    t->a10_external = 41.5f; t->a10_internal = 47.0f; t->pmbus = 39.0f; t->fan_external = 30.0f; t->fan_internal = 35.0f;
    t->firefly = 44.0f; t->nvme = 38.0f; t->pcie = 42.0f; t->sensor = 36.5f;
    return FI_OK;
}

/* ---- data channel: posted buffers (NULL: give back every posted buffer, unfilled) ---------- */

static FI_STATUS post(void *cli_h, void *cam_h, FI_READ_STREAM *hdr, queue_t *q, queue_t *release)
{
    CHECK(cli_h, cam_h);
    pthread_mutex_lock(&g_lock);
    FI_STATUS sts = FI_OK;
    if (!hdr) {
        while (q->count && release->count < MAX_POSTED) release->items[release->count++] = q->items[--q->count];
        if (q == &g_down) g_down_active = 0;
    } else if (q->count >= MAX_POSTED || !hdr->buffer || !hdr->size) {
        sts = FI_ERR;
    } else {
        q->items[q->count++].hdr = hdr;
        if (q == &g_down) g_down_active = 1;
    }
    pthread_mutex_unlock(&g_lock);
    return sts;
}

EXPORT FI_STATUS CS_FI_live(void *cli_h, void *cam_h, FI_READ_STREAM *hdr) { return post(cli_h, cam_h, hdr, &g_live, &g_release_live); }
EXPORT FI_STATUS CS_FI_play(void *cli_h, void *cam_h, FI_READ_STREAM *hdr) { return post(cli_h, cam_h, hdr, &g_play, &g_release_play); }
EXPORT FI_STATUS CS_FI_download(void *cli_h, void *cam_h, FI_READ_STREAM *hdr) { return post(cli_h, cam_h, hdr, &g_down, &g_release_down); }

EXPORT FI_STATUS CS_FI_live_enable(void *cli_h, void *cam_h, int32_t enable) { CHECK(cli_h, cam_h); g_live_enabled = enable != 0; return FI_OK; }

/* Synchronous read of the next download frame into the caller's buffer. */
EXPORT FI_STATUS CS_FI_download_syn(void *cli_h, void *cam_h, FI_READ_STREAM *hdr)
{
    CHECK(cli_h, cam_h);
    pthread_mutex_lock(&g_lock);
    uint32_t count = (uint32_t)(g_dl.stop - g_dl.start + 1);
    int ok = g_recorded && g_down_next < count;
    uint32_t id = g_down_next, w = g_rec_w, h = g_rec_h, fmt = g_dl.format; int bits = (int)g_rec_bits, q = (int)g_dl.jpeg_quality;
    if (ok) g_down_next++;
    pthread_mutex_unlock(&g_lock);
    if (!ok) return FI_ERR;
    fill(hdr, id, (uint32_t)g_dl.start + id, w, h, bits, fmt, q);
    return FI_OK;
}

/* ---- the two JSON calls -------------------------------------------------------------------- */

static const char MEDIA_JSON[] =
    "{\"nvme\":[{\"avail\":480103981056,\"devsize\":500107862016,\"internal\":true,\"label\":\"CAMSSD\","
    "\"mountdir\":\"/media/nvme0\",\"name\":\"nvme0n1p1\",\"type\":1}],\"sdcard\":[],\"usb\":[]}";

EXPORT FI_STATUS CS_FI_get_camera_media_syn(void *cli_h, void *cam_h, char *json, uint32_t *len)
{
    CHECK(cli_h, cam_h);
    uint32_t need = (uint32_t)sizeof MEDIA_JSON;
    if (!json) { *len = need; return FI_OK; }
    if (*len + 1 < need) return FI_ERR;
    memcpy(json, MEDIA_JSON, need);
    *len = need;
    return FI_OK;
}

/* A save of the recording to the camera's own media: accepted when it names frames of the
   recording and a destination; its progress is reported as saving at 100 %. */
EXPORT FI_STATUS CS_FI_camera_save(void *cli_h, void *cam_h, const char *json)
{
    CHECK(cli_h, cam_h);
    if (!json || !g_recorded || !strstr(json, "\"frame_start\"") || !strstr(json, "\"dstpath\"")) return FI_ERR;
    FI_PROGRESS p;
    memset(&p, 0, sizeof p);
    p.ver_maj = VER_MAJ; p.ver_min = VER_MIN; p.type = 1; p.num_frames = g_recorded; p.save_percentage = 100;
    emit(EV_PROGRESS, &p);
    return FI_OK;
}
