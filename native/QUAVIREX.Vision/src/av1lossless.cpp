// AV1 lossless MP4 encoder and decoder (RecordingViewer's LosslessEncoder / LosslessDecoder):
// the viewer's Export Video writes <name>/<name>.mp4 and its Test Video decodes it back.
//
// Frames cross as ushort words on the 12-bit scale the viewer works in (8-bit recordings are
// widened by << 4). bitDepth (8..12, ExportVideo checks the range) is how many of the upper bits
// are kept: the encoder stores v >> (12 - bitDepth) in a monochrome AV1 plane of 8, 10 or 12 bits
// (libaom-av1 through libavcodec, lossless mode), the decoder (libdav1d, else libaom) gives
// v << (12 - bitDepth) back, so frames whose lower 12 - bitDepth bits are zero return bit for bit.
// The bit depth is kept in the MP4's comment tag ("QUAVIREX bitDepth=N") for 9 and 11 bits.
// AV1 carries at most 12 bits a sample, so bitDepth 16 (whole 16-bit words, beyond the 8..12 the
// viewer offers) is stored losslessly in two planes of a 12-bit 4:4:4 stream: the upper 12 bits
// in Y, the lower 4 in U; the decoder joins them again.
#include "vision.h"

#include <algorithm>
#include <cstring>

extern "C" {
#include <libavcodec/avcodec.h>
#include <libavformat/avformat.h>
#include <libavutil/opt.h>
#include <libavutil/pixdesc.h>
}

namespace {

const int kFrameRate = 30;

// The AV1 plane depth that holds bitDepth bits.
int PlaneDepth(int bitDepth) { return bitDepth <= 8 ? 8 : (bitDepth <= 10 ? 10 : 12); }

// The first pixel format the encoder offers for that depth: monochrome, else 4:2:0 with the
// luma plane carrying the picture.
AVPixelFormat PickFormat(const AVCodec *codec, int depth) {
    const AVPixelFormat gray = depth == 8 ? AV_PIX_FMT_GRAY8 : (depth == 10 ? AV_PIX_FMT_GRAY10 : AV_PIX_FMT_GRAY12);
    const AVPixelFormat yuv = depth == 8 ? AV_PIX_FMT_YUV420P : (depth == 10 ? AV_PIX_FMT_YUV420P10 : AV_PIX_FMT_YUV420P12);
    bool hasGray = false, hasYuv = false;
    for (const AVPixelFormat *p = codec->pix_fmts; p != nullptr && *p != AV_PIX_FMT_NONE; p++) {
        hasGray |= *p == gray;
        hasYuv |= *p == yuv;
    }
    return hasGray ? gray : (hasYuv ? yuv : AV_PIX_FMT_NONE);
}

class Av1Encoder {
public:
    Av1Encoder(int width, int height, int bitDepth) : width_(width), height_(height), bitDepth_(bitDepth) {
        av_log_set_level(AV_LOG_ERROR);
    }
    ~Av1Encoder() { Close(); }

    bool Open(const std::string &path) {
        if (width_ <= 0 || height_ <= 0 || ((bitDepth_ < 8 || bitDepth_ > 12) && bitDepth_ != 16))
            return false;
        const AVCodec *codec = avcodec_find_encoder_by_name("libaom-av1");
        if (codec == nullptr)
            return false;
        AVPixelFormat fmt = PickFormat(codec, PlaneDepth(bitDepth_));
        if (bitDepth_ == 16) {
            fmt = AV_PIX_FMT_NONE;
            for (const AVPixelFormat *p = codec->pix_fmts; p != nullptr && *p != AV_PIX_FMT_NONE; p++)
                if (*p == AV_PIX_FMT_YUV444P12)
                    fmt = *p;
        }
        if (fmt == AV_PIX_FMT_NONE)
            return false;
        if (avformat_alloc_output_context2(&fc_, nullptr, "mp4", path.c_str()) < 0 || fc_ == nullptr)
            return false;
        st_ = avformat_new_stream(fc_, nullptr);
        cc_ = avcodec_alloc_context3(codec);
        if (st_ == nullptr || cc_ == nullptr)
            return false;
        cc_->width = width_;
        cc_->height = height_;
        cc_->pix_fmt = fmt;
        cc_->time_base = AVRational{1, kFrameRate};
        cc_->framerate = AVRational{kFrameRate, 1};
        cc_->gop_size = kFrameRate * 10;
        cc_->thread_count = 0;
        if (fc_->oformat->flags & AVFMT_GLOBALHEADER)
            cc_->flags |= AV_CODEC_FLAG_GLOBAL_HEADER;
        AVDictionary *opts = nullptr;
        // libaom's lossless mode (AV1E_SET_LOSSLESS); quantiser 0 keeps the rate control from
        // picking its default CRF.
        av_dict_set(&opts, "aom-params", "lossless=1", 0);
        av_dict_set(&opts, "crf", "0", 0);
        av_dict_set(&opts, "b", "0", 0);
        av_dict_set(&opts, "cpu-used", "8", 0);
        av_dict_set(&opts, "row-mt", "1", 0);
        int r = avcodec_open2(cc_, codec, &opts);
        const bool unused = av_dict_count(opts) > 0;
        av_dict_free(&opts);
        if (r < 0 || unused || avcodec_parameters_from_context(st_->codecpar, cc_) < 0)
            return false;
        st_->time_base = cc_->time_base;
        av_dict_set(&fc_->metadata, "comment", ("QUAVIREX bitDepth=" + std::to_string(bitDepth_)).c_str(), 0);
        if (!(fc_->oformat->flags & AVFMT_NOFILE) && avio_open(&fc_->pb, path.c_str(), AVIO_FLAG_WRITE) < 0)
            return false;
        if (avformat_write_header(fc_, nullptr) < 0)
            return false;
        frame_ = av_frame_alloc();
        pkt_ = av_packet_alloc();
        if (frame_ == nullptr || pkt_ == nullptr)
            return false;
        frame_->format = fmt;
        frame_->width = width_;
        frame_->height = height_;
        if (av_frame_get_buffer(frame_, 0) < 0)
            return false;
        ready_ = true;
        return true;
    }

    bool Encode(const uint16_t *pixels) {
        if (!ready_ || pixels == nullptr || av_frame_make_writable(frame_) < 0)
            return false;
        if (bitDepth_ == 16) {
            for (int y = 0; y < height_; y++) {
                const uint16_t *src = pixels + (size_t)y * width_;
                uint16_t *py = reinterpret_cast<uint16_t *>(frame_->data[0] + (size_t)y * frame_->linesize[0]);
                uint16_t *pu = reinterpret_cast<uint16_t *>(frame_->data[1] + (size_t)y * frame_->linesize[1]);
                uint16_t *pv = reinterpret_cast<uint16_t *>(frame_->data[2] + (size_t)y * frame_->linesize[2]);
                for (int x = 0; x < width_; x++) {
                    py[x] = (uint16_t)(src[x] >> 4);
                    pu[x] = (uint16_t)(src[x] & 0x0F);
                    pv[x] = 0;
                }
            }
            frame_->pts = pts_++;
            return Send(frame_);
        }
        const int shift = 12 - bitDepth_;
        const uint16_t maxv = (uint16_t)((1 << bitDepth_) - 1);
        const bool wide = PlaneDepth(bitDepth_) > 8;
        for (int y = 0; y < height_; y++) {
            const uint16_t *src = pixels + (size_t)y * width_;
            uint8_t *row = frame_->data[0] + (size_t)y * frame_->linesize[0];
            for (int x = 0; x < width_; x++) {
                const uint16_t v = std::min<uint16_t>((uint16_t)(src[x] >> shift), maxv);
                if (wide)
                    reinterpret_cast<uint16_t *>(row)[x] = v;
                else
                    row[x] = (uint8_t)v;
            }
        }
        // A 4:2:0 fallback carries neutral chroma.
        const AVPixFmtDescriptor *d = av_pix_fmt_desc_get((AVPixelFormat)frame_->format);
        if (d->nb_components > 1) {
            const int ch = (height_ + 1) / 2, cw = (width_ + 1) / 2;
            const uint16_t mid = (uint16_t)(1 << (PlaneDepth(bitDepth_) - 1));
            for (int p = 1; p <= 2; p++)
                for (int y = 0; y < ch; y++) {
                    uint8_t *row = frame_->data[p] + (size_t)y * frame_->linesize[p];
                    for (int x = 0; x < cw; x++) {
                        if (wide)
                            reinterpret_cast<uint16_t *>(row)[x] = mid;
                        else
                            row[x] = (uint8_t)mid;
                    }
                }
        }
        frame_->pts = pts_++;
        return Send(frame_);
    }

    bool Ready() const { return ready_; }

private:
    bool Send(AVFrame *f) {
        if (avcodec_send_frame(cc_, f) < 0)
            return false;
        for (;;) {
            int r = avcodec_receive_packet(cc_, pkt_);
            if (r == AVERROR(EAGAIN) || r == AVERROR_EOF)
                return true;
            if (r < 0)
                return false;
            av_packet_rescale_ts(pkt_, cc_->time_base, st_->time_base);
            pkt_->stream_index = st_->index;
            if (av_interleaved_write_frame(fc_, pkt_) < 0)
                return false;
        }
    }

    void Close() {
        if (ready_) {
            Send(nullptr);
            av_write_trailer(fc_);
            ready_ = false;
        }
        if (fc_ != nullptr && fc_->pb != nullptr && !(fc_->oformat->flags & AVFMT_NOFILE))
            avio_closep(&fc_->pb);
        avformat_free_context(fc_);
        fc_ = nullptr;
        avcodec_free_context(&cc_);
        av_frame_free(&frame_);
        av_packet_free(&pkt_);
    }

    int width_, height_, bitDepth_;
    AVFormatContext *fc_ = nullptr;
    AVStream *st_ = nullptr;
    AVCodecContext *cc_ = nullptr;
    AVFrame *frame_ = nullptr;
    AVPacket *pkt_ = nullptr;
    int64_t pts_ = 0;
    bool ready_ = false;
};

class Av1Decoder {
public:
    explicit Av1Decoder(const std::string &path) {
        av_log_set_level(AV_LOG_ERROR);
        if (avformat_open_input(&fc_, path.c_str(), nullptr, nullptr) < 0)
            return;
        if (avformat_find_stream_info(fc_, nullptr) < 0)
            return;
        stream_ = av_find_best_stream(fc_, AVMEDIA_TYPE_VIDEO, -1, -1, nullptr, 0);
        if (stream_ < 0)
            return;
        const AVCodecParameters *par = fc_->streams[stream_]->codecpar;
        const AVCodec *codec = nullptr;
        if (par->codec_id == AV_CODEC_ID_AV1) {
            codec = avcodec_find_decoder_by_name("libdav1d");
            if (codec == nullptr)
                codec = avcodec_find_decoder_by_name("libaom-av1");
        }
        if (codec == nullptr)
            codec = avcodec_find_decoder(par->codec_id);
        cc_ = codec != nullptr ? avcodec_alloc_context3(codec) : nullptr;
        if (cc_ == nullptr || avcodec_parameters_to_context(cc_, par) < 0 || avcodec_open2(cc_, codec, nullptr) < 0)
            return;
        width_ = par->width;
        height_ = par->height;
        const AVDictionaryEntry *e = av_dict_get(fc_->metadata, "comment", nullptr, 0);
        if (e != nullptr && std::strncmp(e->value, "QUAVIREX bitDepth=", 18) == 0)
            bitDepth_ = std::atoi(e->value + 18);
        if ((bitDepth_ < 8 || bitDepth_ > 12) && bitDepth_ != 16) {
            const AVPixFmtDescriptor *d = av_pix_fmt_desc_get((AVPixelFormat)par->format);
            bitDepth_ = d != nullptr ? std::min(12, (int)d->comp[0].depth) : 8;
        }
        frame_ = av_frame_alloc();
        pkt_ = av_packet_alloc();
        ready_ = frame_ != nullptr && pkt_ != nullptr && width_ > 0 && height_ > 0;
    }

    ~Av1Decoder() {
        av_frame_free(&frame_);
        av_packet_free(&pkt_);
        avcodec_free_context(&cc_);
        avformat_close_input(&fc_);
    }

    // Decodes the next frame into `out` (width * height words); false at the end of the stream.
    bool Decode(uint16_t *out) {
        if (!ready_ || out == nullptr)
            return false;
        for (;;) {
            int r = avcodec_receive_frame(cc_, frame_);
            if (r == 0) {
                Copy(out);
                av_frame_unref(frame_);
                return true;
            }
            if (r != AVERROR(EAGAIN))
                return false; // EOF or error
            if (flushed_)
                return false;
            r = av_read_frame(fc_, pkt_);
            if (r < 0) {
                avcodec_send_packet(cc_, nullptr);
                flushed_ = true;
                continue;
            }
            if (pkt_->stream_index == stream_)
                avcodec_send_packet(cc_, pkt_);
            av_packet_unref(pkt_);
        }
    }

    int Width() const { return width_; }
    int Height() const { return height_; }
    int BitDepth() const { return bitDepth_; }
    bool Ready() const { return ready_; }

private:
    void Copy(uint16_t *out) {
        const AVPixFmtDescriptor *d = av_pix_fmt_desc_get((AVPixelFormat)frame_->format);
        const bool wide = d->comp[0].depth > 8;
        const int w = std::min(width_, frame_->width), h = std::min(height_, frame_->height);
        if (bitDepth_ == 16 && wide && d->nb_components == 3 && d->log2_chroma_w == 0 && d->log2_chroma_h == 0) {
            for (int y = 0; y < h; y++) {
                const uint16_t *py = reinterpret_cast<const uint16_t *>(frame_->data[0] + (size_t)y * frame_->linesize[0]);
                const uint16_t *pu = reinterpret_cast<const uint16_t *>(frame_->data[1] + (size_t)y * frame_->linesize[1]);
                uint16_t *dst = out + (size_t)y * width_;
                for (int x = 0; x < w; x++)
                    dst[x] = (uint16_t)((py[x] << 4) | (pu[x] & 0x0F));
            }
            return;
        }
        const int shift = std::max(0, 12 - bitDepth_);
        for (int y = 0; y < h; y++) {
            const uint8_t *row = frame_->data[0] + (size_t)y * frame_->linesize[0];
            uint16_t *dst = out + (size_t)y * width_;
            for (int x = 0; x < w; x++)
                dst[x] = (uint16_t)((wide ? reinterpret_cast<const uint16_t *>(row)[x] : row[x]) << shift);
        }
    }

    AVFormatContext *fc_ = nullptr;
    AVCodecContext *cc_ = nullptr;
    AVFrame *frame_ = nullptr;
    AVPacket *pkt_ = nullptr;
    int stream_ = -1;
    int width_ = 0, height_ = 0, bitDepth_ = 0;
    bool ready_ = false, flushed_ = false;
};

} // namespace

VX_EXPORT void *AV1LosslessEncoderConstructor(int width, int height, int bitDepth) {
    return new Av1Encoder(width, height, bitDepth);
}

VX_EXPORT void AV1LosslessEncoderDestructor(void *pObj) { delete static_cast<Av1Encoder *>(pObj); }

// Returns 1 when the MP4 file is open and the encoder is ready.
VX_EXPORT int32_t AV1LosslessEncoderOpenFile(void *pObj, const char16_t *filename) {
    return pObj != nullptr && static_cast<Av1Encoder *>(pObj)->Open(vx::Utf8(filename)) ? 1 : 0;
}

// Returns 1 when the frame went to the encoder.
VX_EXPORT int32_t AV1LosslessEncoderEncodeFrame(void *pObj, const uint16_t *frame) {
    return pObj != nullptr && static_cast<Av1Encoder *>(pObj)->Encode(frame) ? 1 : 0;
}

VX_EXPORT int32_t AV1LosslessEncoderStatusReady(void *pObj) {
    return pObj != nullptr && static_cast<Av1Encoder *>(pObj)->Ready() ? 1 : 0;
}

VX_EXPORT void *AV1LosslessDecoderConstructor(const char16_t *filename) { return new Av1Decoder(vx::Utf8(filename)); }

VX_EXPORT void AV1LosslessDecoderDestructor(void *pObj) { delete static_cast<Av1Decoder *>(pObj); }

// Returns 1 when a frame was decoded into `frame`, 0 at the end of the stream.
VX_EXPORT int32_t AV1LosslessDecoderDecodeFrame(void *pObj, uint16_t *frame) {
    return pObj != nullptr && static_cast<Av1Decoder *>(pObj)->Decode(frame) ? 1 : 0;
}

VX_EXPORT int32_t AV1LosslessDecoderGetWidth(void *pObj) {
    return pObj != nullptr ? static_cast<Av1Decoder *>(pObj)->Width() : 0;
}

VX_EXPORT int32_t AV1LosslessDecoderGetHeight(void *pObj) {
    return pObj != nullptr ? static_cast<Av1Decoder *>(pObj)->Height() : 0;
}

VX_EXPORT int32_t AV1LosslessDecoderGetBitDepth(void *pObj) {
    return pObj != nullptr ? static_cast<Av1Decoder *>(pObj)->BitDepth() : 0;
}

VX_EXPORT int32_t AV1LosslessDecoderStatusReady(void *pObj) {
    return pObj != nullptr && static_cast<Av1Decoder *>(pObj)->Ready() ? 1 : 0;
}
