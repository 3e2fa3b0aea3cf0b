// MP4 import (MP4_Import) and export (MP4_Storage) on FFmpeg's libavformat/libavcodec/libswscale.
//
// Import: the caller allocates SessionSize() bytes and passes them as the session; it holds a
// pointer to the decoder. Frames come out as 32-bit BGRx, top-down rows of width*4 bytes (what a
// Format32bppRgb Bitmap's Scan0 takes). Times are in 100-ns units (hns).
//
// Export: one session per process. Frames go in as 32-bit BGRx of width*height*4 bytes with the
// rows bottom-up (as 026 ExportVideo fills them) and are encoded to H.264 (MPEG-4 part 2 when no
// H.264 encoder is present) in an MP4 container. File names arrive as UTF-16 (LPWStr).
#include "dbaccess.h"

#include <memory>
#include <string>

extern "C" {
#include <libavcodec/avcodec.h>
#include <libavformat/avformat.h>
#include <libavutil/imgutils.h>
#include <libavutil/opt.h>
#include <libswscale/swscale.h>
}

using namespace dba;

namespace {

constexpr int64_t HNS_PER_SECOND = 10000000;

std::string Utf8(const char16_t *s) {
    std::string out;
    if (s == nullptr)
        return out;
    for (size_t i = 0; s[i] != 0; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c <= 0xDBFF && s[i + 1] >= 0xDC00 && s[i + 1] <= 0xDFFF) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80) {
            out += (char)c;
        } else if (c < 0x800) {
            out += (char)(0xC0 | (c >> 6));
            out += (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out += (char)(0xE0 | (c >> 12));
            out += (char)(0x80 | ((c >> 6) & 0x3F));
            out += (char)(0x80 | (c & 0x3F));
        } else {
            out += (char)(0xF0 | (c >> 18));
            out += (char)(0x80 | ((c >> 12) & 0x3F));
            out += (char)(0x80 | ((c >> 6) & 0x3F));
            out += (char)(0x80 | (c & 0x3F));
        }
    }
    return out;
}

// ---------------------------------------------------------------- import
struct Decoder {
    AVFormatContext *fmt = nullptr;
    AVCodecContext *codec = nullptr;
    SwsContext *sws = nullptr;
    AVFrame *frame = nullptr;
    AVPacket *packet = nullptr;
    int stream = -1;
    int64_t skipUntil = INT64_MIN; // after a seek: drop frames before this time (hns)
    bool draining = false;

    ~Decoder() {
        sws_freeContext(sws);
        av_frame_free(&frame);
        av_packet_free(&packet);
        avcodec_free_context(&codec);
        avformat_close_input(&fmt);
    }

    int64_t ToHns(int64_t ts) const {
        if (ts == AV_NOPTS_VALUE)
            return 0;
        return av_rescale_q(ts, fmt->streams[stream]->time_base, AVRational{1, (int)HNS_PER_SECOND});
    }

    // Decodes the next frame into `frame`. False at the end of the stream.
    bool Next() {
        for (;;) {
            int r = avcodec_receive_frame(codec, frame);
            if (r == 0)
                return true;
            if (r == AVERROR_EOF || (r != AVERROR(EAGAIN)))
                return false;
            if (draining)
                return false;
            r = av_read_frame(fmt, packet);
            if (r < 0) {
                draining = true;
                avcodec_send_packet(codec, nullptr);
                continue;
            }
            if (packet->stream_index == stream)
                avcodec_send_packet(codec, packet);
            av_packet_unref(packet);
        }
    }
};

Decoder *&SessionDecoder(void *session) { return *static_cast<Decoder **>(session); }

// ---------------------------------------------------------------- export
struct Encoder {
    AVFormatContext *fmt = nullptr;
    AVCodecContext *codec = nullptr;
    AVStream *stream = nullptr;
    SwsContext *sws = nullptr;
    AVFrame *frame = nullptr;
    AVPacket *packet = nullptr;
    int width = 0, height = 0;
    int64_t nextPts = 0;

    bool Drain(bool flush) {
        if (avcodec_send_frame(codec, flush ? nullptr : frame) < 0)
            return false;
        for (;;) {
            int r = avcodec_receive_packet(codec, packet);
            if (r == AVERROR(EAGAIN) || r == AVERROR_EOF)
                return true;
            if (r < 0)
                return false;
            av_packet_rescale_ts(packet, codec->time_base, stream->time_base);
            packet->stream_index = stream->index;
            if (av_interleaved_write_frame(fmt, packet) < 0)
                return false;
        }
    }

    ~Encoder() {
        sws_freeContext(sws);
        av_frame_free(&frame);
        av_packet_free(&packet);
        avcodec_free_context(&codec);
        if (fmt != nullptr) {
            if (!(fmt->oformat->flags & AVFMT_NOFILE))
                avio_closep(&fmt->pb);
            avformat_free_context(fmt);
        }
    }
};

std::unique_ptr<Encoder> g_encoder;

const AVCodec *FindEncoder() {
    const AVCodec *c = avcodec_find_encoder_by_name("libx264");
    if (c == nullptr)
        c = avcodec_find_encoder(AV_CODEC_ID_H264);
    if (c == nullptr)
        c = avcodec_find_encoder(AV_CODEC_ID_MPEG4);
    return c;
}

} // namespace

DBA_EXPORT int SessionSize() { return (int)sizeof(Decoder *) * 2; }

// Opens an MP4 (or any container FFmpeg reads) for frame reading. Returns 0, or 4 when the file
// can't be opened, 5 when it holds no video stream, 6 when its codec can't be opened.
DBA_EXPORT uint8_t InitializeVideoInput(const char16_t *importFile, void *session, int *width, int *height,
                                        int64_t *hnsPerFrame, int64_t *hnsDuration, bool *canSeek) {
    if (session == nullptr)
        return ERR_ARGUMENT;
    SessionDecoder(session) = nullptr;
    av_log_set_level(AV_LOG_ERROR);
    auto d = std::make_unique<Decoder>();
    std::string path = Utf8(importFile);
    if (avformat_open_input(&d->fmt, path.c_str(), nullptr, nullptr) < 0)
        return 4;
    if (avformat_find_stream_info(d->fmt, nullptr) < 0)
        return 4;
    const AVCodec *dec = nullptr;
    d->stream = av_find_best_stream(d->fmt, AVMEDIA_TYPE_VIDEO, -1, -1, &dec, 0);
    if (d->stream < 0 || dec == nullptr)
        return 5;
    AVStream *st = d->fmt->streams[d->stream];
    d->codec = avcodec_alloc_context3(dec);
    if (d->codec == nullptr || avcodec_parameters_to_context(d->codec, st->codecpar) < 0 ||
        avcodec_open2(d->codec, dec, nullptr) < 0)
        return 6;
    d->frame = av_frame_alloc();
    d->packet = av_packet_alloc();

    AVRational rate = st->avg_frame_rate.num > 0 ? st->avg_frame_rate : st->r_frame_rate;
    if (width)
        *width = d->codec->width;
    if (height)
        *height = d->codec->height;
    if (hnsPerFrame)
        *hnsPerFrame = rate.num > 0 ? av_rescale(HNS_PER_SECOND, rate.den, rate.num) : 0;
    if (hnsDuration) {
        if (st->duration != AV_NOPTS_VALUE)
            *hnsDuration = d->ToHns(st->duration);
        else
            *hnsDuration = d->fmt->duration == AV_NOPTS_VALUE ? 0 : av_rescale(d->fmt->duration, HNS_PER_SECOND, AV_TIME_BASE);
    }
    if (canSeek)
        *canSeek = d->fmt->pb != nullptr && (d->fmt->pb->seekable & AVIO_SEEKABLE_NORMAL) != 0;
    SessionDecoder(session) = d.release();
    return OK;
}

// Moves so that the next frame read is the first one at or after hnsPosition.
DBA_EXPORT uint8_t SetVideoPosition(void *session, int64_t hnsPosition) {
    Decoder *d = session ? SessionDecoder(session) : nullptr;
    if (d == nullptr)
        return ERR_ARGUMENT;
    int64_t ts = av_rescale_q(hnsPosition, AVRational{1, (int)HNS_PER_SECOND}, d->fmt->streams[d->stream]->time_base);
    if (av_seek_frame(d->fmt, d->stream, ts, AVSEEK_FLAG_BACKWARD) < 0)
        return ERR_READ;
    avcodec_flush_buffers(d->codec);
    d->draining = false;
    d->skipUntil = hnsPosition;
    return OK;
}

// Decodes the next frame into pFrame (width*height*4 bytes, BGRx, top-down) and its time into
// timeStamp (hns). Returns 1 at the end of the video.
DBA_EXPORT uint8_t ReadVideoFrame(void *session, int64_t *timeStamp, uint8_t *pFrame) {
    Decoder *d = session ? SessionDecoder(session) : nullptr;
    if (d == nullptr || pFrame == nullptr)
        return ERR_ARGUMENT;
    int64_t hns;
    for (;;) {
        if (!d->Next())
            return 1;
        hns = d->ToHns(d->frame->best_effort_timestamp);
        if (hns >= d->skipUntil)
            break;
        av_frame_unref(d->frame);
    }
    d->skipUntil = INT64_MIN;
    const int w = d->codec->width, h = d->codec->height;
    d->sws = sws_getCachedContext(d->sws, d->frame->width, d->frame->height, (AVPixelFormat)d->frame->format, w, h,
                                  AV_PIX_FMT_BGR0, SWS_BILINEAR, nullptr, nullptr, nullptr);
    if (d->sws == nullptr) {
        av_frame_unref(d->frame);
        return ERR_UNSUPPORTED;
    }
    uint8_t *dst[4] = {pFrame, nullptr, nullptr, nullptr};
    int dstStride[4] = {w * 4, 0, 0, 0};
    sws_scale(d->sws, d->frame->data, d->frame->linesize, 0, d->frame->height, dst, dstStride);
    av_frame_unref(d->frame);
    if (timeStamp)
        *timeStamp = hns;
    return OK;
}

DBA_EXPORT void ReleaseVideo(void *session) {
    if (session == nullptr)
        return;
    delete SessionDecoder(session);
    SessionDecoder(session) = nullptr;
}

// Starts the export session. exportSpeed is frames per second times 1000 as MP4_Storage
// documents (values below 1000 are taken as plain frames per second, as 026 ExportVideo passes
// them); exportBitrate is in bits per second (values below 100000 are taken as kbit/s, as
// documented). Returns 0, or 4 when the file can't be created, 5 without an encoder,
// 6 when the encoder refuses the settings.
DBA_EXPORT uint8_t InitializeVideoOutput(const char16_t *exportFile, uint32_t videoWidth, uint32_t videoHeight,
                                         uint32_t exportSpeed, uint32_t exportBitrate, int32_t /*includeAudio*/) {
    g_encoder.reset();
    av_log_set_level(AV_LOG_ERROR);
    if (videoWidth == 0 || videoHeight == 0 || exportSpeed == 0)
        return ERR_ARGUMENT;
    auto e = std::make_unique<Encoder>();
    std::string path = Utf8(exportFile);
    if (avformat_alloc_output_context2(&e->fmt, nullptr, "mp4", path.c_str()) < 0 || e->fmt == nullptr)
        return 4;
    const AVCodec *enc = FindEncoder();
    if (enc == nullptr)
        return 5;
    e->stream = avformat_new_stream(e->fmt, nullptr);
    e->codec = avcodec_alloc_context3(enc);
    if (e->stream == nullptr || e->codec == nullptr)
        return 5;
    AVRational fps = exportSpeed >= 1000 ? AVRational{(int)exportSpeed, 1000} : AVRational{(int)exportSpeed, 1};
    e->width = (int)videoWidth;
    e->height = (int)videoHeight;
    e->codec->width = (int)(videoWidth & ~1u);
    e->codec->height = (int)(videoHeight & ~1u);
    e->codec->pix_fmt = AV_PIX_FMT_YUV420P;
    e->codec->time_base = av_inv_q(fps);
    e->codec->framerate = fps;
    e->codec->gop_size = 12;
    e->codec->bit_rate = exportBitrate >= 100000 ? (int64_t)exportBitrate : (int64_t)exportBitrate * 1000;
    if (e->fmt->oformat->flags & AVFMT_GLOBALHEADER)
        e->codec->flags |= AV_CODEC_FLAG_GLOBAL_HEADER;
    if (avcodec_open2(e->codec, enc, nullptr) < 0)
        return 6;
    if (avcodec_parameters_from_context(e->stream->codecpar, e->codec) < 0)
        return 6;
    e->stream->time_base = e->codec->time_base;
    e->stream->avg_frame_rate = fps;
    if (!(e->fmt->oformat->flags & AVFMT_NOFILE) && avio_open(&e->fmt->pb, path.c_str(), AVIO_FLAG_WRITE) < 0)
        return 4;
    if (avformat_write_header(e->fmt, nullptr) < 0)
        return 4;
    e->frame = av_frame_alloc();
    e->packet = av_packet_alloc();
    e->frame->format = e->codec->pix_fmt;
    e->frame->width = e->codec->width;
    e->frame->height = e->codec->height;
    if (av_frame_get_buffer(e->frame, 0) < 0)
        return 6;
    e->sws = sws_getContext(e->width, e->height, AV_PIX_FMT_BGR0, e->codec->width, e->codec->height,
                            AV_PIX_FMT_YUV420P, SWS_BILINEAR, nullptr, nullptr, nullptr);
    if (e->sws == nullptr)
        return 6;
    g_encoder = std::move(e);
    return OK;
}

// Encodes one frame (width*height*4 bytes BGRx, bottom-up rows).
DBA_EXPORT uint8_t AddVideoFrame(const uint8_t *pFrame) {
    Encoder *e = g_encoder.get();
    if (e == nullptr || pFrame == nullptr)
        return ERR_ARGUMENT;
    if (av_frame_make_writable(e->frame) < 0)
        return ERR_WRITE;
    const int stride = e->width * 4;
    const uint8_t *src[4] = {pFrame + (size_t)(e->height - 1) * stride, nullptr, nullptr, nullptr};
    int srcStride[4] = {-stride, 0, 0, 0};
    sws_scale(e->sws, src, srcStride, 0, e->height, e->frame->data, e->frame->linesize);
    e->frame->pts = e->nextPts++;
    return e->Drain(false) ? OK : ERR_WRITE;
}

// The export carries no audio track (its sample format is not declared anywhere), so audio is
// refused.
DBA_EXPORT uint8_t AddAudio(const uint8_t * /*pAudio*/, uint32_t /*length*/) { return ERR_UNSUPPORTED; }

// Flushes the encoder, writes the MP4 index and closes the file.
DBA_EXPORT void FinalizeVideo() {
    Encoder *e = g_encoder.get();
    if (e == nullptr)
        return;
    e->Drain(true);
    av_write_trailer(e->fmt);
    g_encoder.reset();
}

DBA_EXPORT void Shutdown() { FinalizeVideo(); }
