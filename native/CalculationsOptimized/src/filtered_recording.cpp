// Filtered recordings of libCalculationsOptimized (021 / 026 FilterOptimized, 026
// FilterCalculations and FabricateFilterCalcs). One filtering job at a time (global state, as the
// C# side drives it).
//
// Frequency filter (CreateFilteredRecording, AddFilter, SetPixelMask, DoWorkFilterRecording,
// CancelFilteredRecording, DestroyFilteredRecording): every pixel's grey value over the frames
// startFrame..endFrame (-1, -1: all) is transformed over time, the bins outside the pass band of
// each filter are cleared (DC always kept, so the picture stays), and the series is transformed
// back into a new recording at the same frame rate. AddFilter(type, low, high) with the 022
// enFilterType numbering: 0 low-pass (keeps f <= high, or low when high is 0), 1 high-pass
// (keeps f >= low, or high when low is 0), 2 band-pass (keeps low..high), 3 band-stop (clears
// low..high). SetPixelMask: one byte per pixel; pixels with 0 are copied unfiltered.
//
// HDR recording (CreateFilteredHdrRecording, AddHdrFilter, DoWorkFilterHdrRecording,
// CommitFilteredHdrRecording): every pixel is rebuilt as its mean plus the sine components at the
// AddHdrFilter frequencies (amplitude and phase measured over the first numFramesToProcess frames,
// <= 0: all), sampled framesHdr times at framerateHdr; Commit completes the new recording.
//
// The work calls report progress 0..100 through the callback and send 300 when they stop without
// finishing (cancelled or failed), which 026 FilterOptimized treats as the native cancel signal.
// A cancel is kept until the next Create call, so one that comes before the work call starts
// still stops it. Create/Add/Set/Commit/Destroy return 0 on success, 1 on bad arguments or an unreadable /
// unwritable recording.
//
// Recording frames are read and written through native/common/recording.h (the format of
// native/DBAccess).
#include "../../common/recording.h"
#include "common.h"
#include <atomic>
#include <cmath>
#include <mutex>
#include <new>
#include <string>

using namespace co;

namespace {
struct Filter {
    int type;
    float low, high;
};

struct Job {
    std::string src, dst;
    int startFrame = -1, endFrame = -1;
    std::vector<Filter> filters;
    std::vector<uint8_t> mask;
    // HDR
    bool hdr = false;
    int framesHdr = 0;
    float framerateHdr = 0;
    int numFramesToProcess = -1;
    std::vector<float> hdrFreqs;
    std::unique_ptr<rec::Writer> pending;
};

Job g_job;
std::mutex g_jobMutex;
std::atomic<bool> g_cancel{false};

std::string Utf8(const char16_t *s) {
    std::string out;
    if (!s) return out;
    for (; *s; s++) {
        uint32_t cp = *s;
        if (cp >= 0xD800 && cp < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) {
            cp = 0x10000 + ((cp - 0xD800) << 10) + (s[1] - 0xDC00);
            s++;
        }
        if (cp < 0x80) out += (char)cp;
        else if (cp < 0x800) { out += (char)(0xC0 | (cp >> 6)); out += (char)(0x80 | (cp & 0x3F)); }
        else if (cp < 0x10000) {
            out += (char)(0xE0 | (cp >> 12)); out += (char)(0x80 | ((cp >> 6) & 0x3F)); out += (char)(0x80 | (cp & 0x3F));
        } else {
            out += (char)(0xF0 | (cp >> 18)); out += (char)(0x80 | ((cp >> 12) & 0x3F));
            out += (char)(0x80 | ((cp >> 6) & 0x3F)); out += (char)(0x80 | (cp & 0x3F));
        }
    }
    return out;
}

// Which of the n/2 + 1 bins of an n-sample series at frameRate every filter lets through.
std::vector<bool> PassBins(int n, double frameRate, const std::vector<Filter> &filters) {
    std::vector<bool> pass(n / 2 + 1, true);
    for (size_t k = 1; k < pass.size(); k++) {
        double f = k * frameRate / n;
        for (const Filter &flt : filters) {
            bool keep = true;
            switch (flt.type) {
                case 0: keep = f <= (flt.high > 0 ? flt.high : flt.low); break;
                case 1: keep = f >= (flt.low > 0 ? flt.low : flt.high); break;
                case 2: keep = f >= flt.low && f <= flt.high; break;
                case 3: keep = f < flt.low || f > flt.high; break;
            }
            if (!keep) pass[k] = false;
        }
    }
    return pass;
}

uint16_t Clamp16(double v) { return (uint16_t)std::lround(std::min(65535.0, std::max(0.0, v))); }

void Report(void (*cb)(int), int v) {
    if (cb) cb(v);
}
}  // namespace

CO_EXPORT int CreateFilteredRecording(const char16_t *srcName, const char16_t *dstName, int startFrame, int endFrame) {
    std::lock_guard<std::mutex> l(g_jobMutex);
    g_job = Job();
    g_cancel = false;
    g_job.src = Utf8(srcName);
    g_job.dst = Utf8(dstName);
    if (g_job.src.empty() || g_job.dst.empty()) return 1;
    std::unique_ptr<rec::Reader> r = rec::OpenReader(g_job.src);
    if (!r) return 1;
    int total = r->info().frames;
    g_job.startFrame = startFrame < 0 ? 0 : startFrame;
    g_job.endFrame = (endFrame < 0 || endFrame >= total) ? total - 1 : endFrame;
    return g_job.endFrame > g_job.startFrame ? 0 : 1;
}

CO_EXPORT int AddFilter(int type, float cutoffLow, float cutoffHigh) {
    if (type < 0 || type > 3) return 1;
    std::lock_guard<std::mutex> l(g_jobMutex);
    g_job.filters.push_back(Filter{type, cutoffLow, cutoffHigh});
    return 0;
}

CO_EXPORT int SetPixelMask(const uint8_t *pMask, uint32_t num_pixels) {
    std::lock_guard<std::mutex> l(g_jobMutex);
    if (!pMask) { g_job.mask.clear(); return 0; }
    g_job.mask.assign(pMask, pMask + num_pixels);
    return 0;
}

CO_EXPORT void CancelFilteredRecording() { g_cancel = true; }

CO_EXPORT int DestroyFilteredRecording() {
    std::lock_guard<std::mutex> l(g_jobMutex);
    g_job = Job();
    return 0;
}

CO_EXPORT void DoWorkFilterRecording(void (*progress)(int)) {
    std::lock_guard<std::mutex> l(g_jobMutex);
    std::unique_ptr<rec::Reader> reader = rec::OpenReader(g_job.src);
    if (!reader || g_job.hdr) { Report(progress, 300); return; }
    const rec::Info info = reader->info();
    const int s = g_job.startFrame, n = g_job.endFrame - g_job.startFrame + 1;
    const long long pixels = (long long)info.width * info.height;
    std::vector<float> triples;
    for (const Filter &f : g_job.filters) triples.insert(triples.end(), {(float)f.type, f.low, f.high});
    std::unique_ptr<rec::Writer> writer = rec::CreateWriter(g_job.src, g_job.dst, n, info.frameRate, triples);
    if (!writer || n < 2) { Report(progress, 300); return; }
    const std::vector<bool> pass = PassBins(n, info.frameRate, g_job.filters);
    try {
        // All frames of the span in memory, pixel-major after the transpose.
        std::vector<uint16_t> frame(pixels), cube((size_t)pixels * n);
        for (int f = 0; f < n; f++) {
            if (g_cancel || !reader->ReadFrame(s + f, frame.data())) { Report(progress, 300); return; }
            for (long long p = 0; p < pixels; p++) cube[(size_t)p * n + f] = frame[p];
            Report(progress, (int)(30.0 * f / n));
        }
        std::vector<double> series(n);
        for (long long p = 0; p < pixels; p++) {
            if (!g_job.mask.empty() && (p >= (long long)g_job.mask.size() || g_job.mask[p] == 0)) continue;
            for (int f = 0; f < n; f++) series[f] = cube[(size_t)p * n + f];
            std::vector<cd> X = RealFFT(series.data(), n);
            for (size_t k = 0; k < X.size(); k++)
                if (!pass[k]) X[k] = 0;
            std::vector<double> y = RealIFFT(X, n);
            for (int f = 0; f < n; f++) cube[(size_t)p * n + f] = Clamp16(y[f]);
            if (p % info.width == 0) {
                if (g_cancel) { Report(progress, 300); return; }
                Report(progress, 30 + (int)(40.0 * p / pixels));
            }
        }
        for (int f = 0; f < n; f++) {
            for (long long p = 0; p < pixels; p++) frame[p] = cube[(size_t)p * n + f];
            if (g_cancel || !writer->WriteFrame(f, frame.data())) { Report(progress, 300); return; }
            Report(progress, 70 + (int)(30.0 * f / n));
        }
        if (!writer->Commit()) { Report(progress, 300); return; }
    } catch (const std::bad_alloc &) {
        Report(progress, 300);
        return;
    }
    Report(progress, 100);
}

CO_EXPORT int CreateFilteredHdrRecording(const char16_t *srcName, const char16_t *dstName, int framesHdr,
                                         float framerateHdr, int numFramesToProcess) {
    std::lock_guard<std::mutex> l(g_jobMutex);
    g_job = Job();
    g_cancel = false;
    g_job.hdr = true;
    g_job.src = Utf8(srcName);
    g_job.dst = Utf8(dstName);
    g_job.framesHdr = framesHdr;
    g_job.framerateHdr = framerateHdr;
    g_job.numFramesToProcess = numFramesToProcess;
    if (g_job.src.empty() || g_job.dst.empty() || framesHdr <= 0 || framerateHdr <= 0) return 1;
    return rec::OpenReader(g_job.src) ? 0 : 1;
}

CO_EXPORT int AddHdrFilter(float freq) {
    if (freq < 0) return 1;
    std::lock_guard<std::mutex> l(g_jobMutex);
    g_job.hdrFreqs.push_back(freq);
    return 0;
}

CO_EXPORT void DoWorkFilterHdrRecording(void (*progress)(int)) {
    std::lock_guard<std::mutex> l(g_jobMutex);
    std::unique_ptr<rec::Reader> reader = rec::OpenReader(g_job.src);
    if (!reader || !g_job.hdr) { Report(progress, 300); return; }
    const rec::Info info = reader->info();
    int n = info.frames;
    if (g_job.numFramesToProcess > 0 && g_job.numFramesToProcess < n) n = g_job.numFramesToProcess;
    const long long pixels = (long long)info.width * info.height;
    std::vector<float> triples;
    for (float f : g_job.hdrFreqs) triples.insert(triples.end(), {4.0f, f, f});
    std::unique_ptr<rec::Writer> writer =
        rec::CreateWriter(g_job.src, g_job.dst, g_job.framesHdr, g_job.framerateHdr, triples);
    if (!writer || n < 2 || info.frameRate <= 0) { Report(progress, 300); return; }
    const size_t nf = g_job.hdrFreqs.size();
    try {
        // Running sums per pixel: the mean and the complex amplitude at every frequency.
        std::vector<double> mean(pixels, 0.0);
        std::vector<cd> amp((size_t)pixels * nf, cd(0, 0));
        std::vector<cd> rot(nf);
        std::vector<uint16_t> frame(pixels);
        for (int f = 0; f < n; f++) {
            if (g_cancel || !reader->ReadFrame(f, frame.data())) { Report(progress, 300); return; }
            for (size_t q = 0; q < nf; q++) rot[q] = std::polar(1.0, -2 * M_PI * g_job.hdrFreqs[q] * f / info.frameRate);
            for (long long p = 0; p < pixels; p++) {
                mean[p] += frame[p];
                for (size_t q = 0; q < nf; q++) amp[(size_t)p * nf + q] += rot[q] * (double)frame[p];
            }
            Report(progress, (int)(60.0 * f / n));
        }
        // Amplitude of each sine with the mean taken out of the sum.
        std::vector<cd> dc(nf, cd(0, 0));
        for (size_t q = 0; q < nf; q++)
            for (int f = 0; f < n; f++) dc[q] += std::polar(1.0, -2 * M_PI * g_job.hdrFreqs[q] * f / info.frameRate);
        for (long long p = 0; p < pixels; p++) {
            mean[p] /= n;
            for (size_t q = 0; q < nf; q++) {
                cd &a = amp[(size_t)p * nf + q];
                a = (a - mean[p] * dc[q]) * (2.0 / n);
            }
        }
        std::vector<uint16_t> out(pixels);
        for (int j = 0; j < g_job.framesHdr; j++) {
            double t = j / (double)g_job.framerateHdr;
            for (size_t q = 0; q < nf; q++) rot[q] = std::polar(1.0, 2 * M_PI * g_job.hdrFreqs[q] * t);
            for (long long p = 0; p < pixels; p++) {
                double v = mean[p];
                for (size_t q = 0; q < nf; q++) v += (amp[(size_t)p * nf + q] * rot[q]).real();
                out[p] = Clamp16(v);
            }
            if (g_cancel || !writer->WriteFrame(j, out.data())) { Report(progress, 300); return; }
            Report(progress, 60 + (int)(40.0 * j / g_job.framesHdr));
        }
    } catch (const std::bad_alloc &) {
        Report(progress, 300);
        return;
    }
    g_job.pending = std::move(writer);
    Report(progress, 100);
}

CO_EXPORT int CommitFilteredHdrRecording() {
    std::lock_guard<std::mutex> l(g_jobMutex);
    if (!g_job.pending) return 1;
    bool ok = g_job.pending->Commit();
    g_job.pending.reset();
    return ok ? 0 : 1;
}
