// FRF-map / coherence-map cube calls of libModalCalcLib (018 CoherenceMapCalcs, 004
// ModalRevised/FrfMapCalcs and their dialogs).
//
// A cube holds, for every pixel of a recording, the unscaled DFT of its grey value over all N
// frames: N/2 + 1 bins. It is stored bin by bin as frames of width*height complex values
// (interleaved float re, im) in the recording's folder <dir>/<name>/, in files
// <name>_000<k>.fft (k = 1, 2, ...) of at most int.MaxValue / (width*height*8) frames each, which
// is what 018 Analysis_CoherenceMap reads itself; <name>.cubeinfo (int32 width, height, bins,
// frames) beside them gives the dimensions.
//  CreateFrfMapCalcs / DeleteFrfMapCalcs: the calculator object; Set/GetFrfMapCalcsName: its name
//    (the getter returns a BSTR that the marshaller frees).
//  OpenCube(name): name is the recording file; 0 when its cube exists and is opened, 1 when not
//    (RenderCube then writes it).  CubeExists(name): 1/0.  DeleteCube(name): removes the cube files.
//  GetCubeDims: 0 and width, height, bins of the open cube; 1 when none is open.
//  RenderCube(progress): reads the recording, writes the cube, calls progress(0..100); returns 0,
//    1 cancelled (CancelRenderCube), 2 out of memory, 3 disk I/O, 4 the recording cannot be read.
//  SetReference(floats, n): the reference signal (e.g. a tracked displacement) of the FRF map.
//  ReadFRFMap(index, scale, frame): width*height bytes of bin `index`: |pixel spectrum / reference
//    spectrum| (or |pixel spectrum| / N without a reference) times scale, clipped to 0..255.
#include "../../common/recording.h"
#include <algorithm>
#include <atomic>
#include <cerrno>
#include <climits>
#include <cmath>
#include <complex>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <fftw3.h>
#include <mutex>
#include <new>
#include <string>
#include <sys/stat.h>
#include <unistd.h>
#include <vector>

#define MCL_EXPORT extern "C" __attribute__((visibility("default")))

namespace {
std::mutex g_plan;

struct CubeInfo {
    int32_t width = 0, height = 0, bins = 0, frames = 0;
};

struct FrfMapCalcs {
    std::string name;
    std::string recording;  // file the open cube belongs to
    CubeInfo cube;
    bool open = false;
    std::vector<std::complex<float>> reference;  // DFT of the reference, cube.bins values
    std::vector<float> referenceSignal;
    std::atomic<bool> cancel{false};
};

std::string Dir(const std::string &p) {
    size_t s = p.find_last_of("/\\");
    return s == std::string::npos ? "." : p.substr(0, s);
}
std::string Stem(const std::string &p) {
    size_t s = p.find_last_of("/\\");
    std::string f = s == std::string::npos ? p : p.substr(s + 1);
    size_t d = f.find_last_of('.');
    return d == std::string::npos ? f : f.substr(0, d);
}
std::string Unix(std::string p) {
    std::replace(p.begin(), p.end(), '\\', '/');
    return p;
}
std::string CubeDir(const std::string &rec) { return Dir(Unix(rec)) + "/" + Stem(Unix(rec)); }
std::string InfoPath(const std::string &rec) { return CubeDir(rec) + "/" + Stem(Unix(rec)) + ".cubeinfo"; }
std::string FftPath(const std::string &rec, int fileNum) {
    return CubeDir(rec) + "/" + Stem(Unix(rec)) + "_000" + std::to_string(fileNum) + ".fft";
}
int FramesPerFile(const CubeInfo &c) {
    long long frameBytes = (long long)c.width * c.height * 8;
    return frameBytes > 0 ? (int)(INT_MAX / frameBytes) : 0;
}
int NumFiles(const CubeInfo &c) {
    int per = FramesPerFile(c);
    return per > 0 ? (c.bins + per - 1) / per : 0;
}

bool ReadInfo(const std::string &rec, CubeInfo &c) {
    FILE *f = std::fopen(InfoPath(rec).c_str(), "rb");
    if (!f) return false;
    bool ok = std::fread(&c, sizeof(c), 1, f) == 1;
    std::fclose(f);
    return ok && c.width > 0 && c.height > 0 && c.bins > 0;
}

bool CubeComplete(const std::string &rec, CubeInfo &c) {
    if (!ReadInfo(rec, c)) return false;
    long long frameBytes = (long long)c.width * c.height * 8;
    int per = FramesPerFile(c);
    long long remaining = c.bins;
    for (int k = 1; k <= NumFiles(c); k++) {
        struct stat st;
        long long want = std::min<long long>(per, remaining) * frameBytes;
        if (stat(FftPath(rec, k).c_str(), &st) != 0 || st.st_size != want) return false;
        remaining -= per;
    }
    return true;
}

void ComputeReference(FrfMapCalcs *c) {
    c->reference.clear();
    if (!c->open || c->referenceSignal.empty()) return;
    int n = c->cube.frames;
    std::vector<double> in(n, 0.0);
    for (int i = 0; i < n && i < (int)c->referenceSignal.size(); i++) in[i] = c->referenceSignal[i];
    std::vector<std::complex<double>> out(n / 2 + 1);
    fftw_plan p;
    {
        std::lock_guard<std::mutex> l(g_plan);
        p = fftw_plan_dft_r2c_1d(n, in.data(), reinterpret_cast<fftw_complex *>(out.data()), FFTW_ESTIMATE);
    }
    fftw_execute(p);
    {
        std::lock_guard<std::mutex> l(g_plan);
        fftw_destroy_plan(p);
    }
    for (auto &v : out) c->reference.push_back(std::complex<float>((float)v.real(), (float)v.imag()));
}
}  // namespace

MCL_EXPORT void *CreateFrfMapCalcs() { return new FrfMapCalcs(); }

MCL_EXPORT void DeleteFrfMapCalcs(void *p) { delete static_cast<FrfMapCalcs *>(p); }

MCL_EXPORT void SetFrfMapCalcsName(void *p, const char *name) {
    if (p) static_cast<FrfMapCalcs *>(p)->name = name ? name : "";
}

MCL_EXPORT void *GetFrfMapCalcsName(void *p) {
    // A BSTR as Mono builds it on Linux: a 4-byte byte count, then UTF-16 text and a NUL; the
    // marshaller frees it with free(ptr - 4).
    std::string s = p ? static_cast<FrfMapCalcs *>(p)->name : std::string();
    std::vector<uint16_t> u;
    for (size_t i = 0; i < s.size();) {
        unsigned char ch = (unsigned char)s[i];
        uint32_t cp;
        int len = ch < 0x80 ? 1 : ch < 0xE0 ? 2 : ch < 0xF0 ? 3 : 4;
        cp = len == 1 ? ch : ch & (0xFF >> (len + 1));
        for (int k = 1; k < len && i + k < s.size(); k++) cp = (cp << 6) | ((unsigned char)s[i + k] & 0x3F);
        i += len;
        if (cp >= 0x10000) {
            cp -= 0x10000;
            u.push_back((uint16_t)(0xD800 + (cp >> 10)));
            u.push_back((uint16_t)(0xDC00 + (cp & 0x3FF)));
        } else {
            u.push_back((uint16_t)cp);
        }
    }
    uint32_t bytes = (uint32_t)(u.size() * 2);
    char *block = static_cast<char *>(std::malloc(4 + bytes + 2));
    std::memcpy(block, &bytes, 4);
    std::memcpy(block + 4, u.data(), bytes);
    std::memset(block + 4 + bytes, 0, 2);
    return block + 4;
}

MCL_EXPORT int32_t CubeExists(void * /*p*/, const char *filename) {
    CubeInfo c;
    return filename && CubeComplete(filename, c) ? 1 : 0;
}

MCL_EXPORT int OpenCube(void *p, const char *name) {
    FrfMapCalcs *c = static_cast<FrfMapCalcs *>(p);
    if (!c || !name) return 1;
    c->recording = name;
    c->open = CubeComplete(name, c->cube);
    ComputeReference(c);
    return c->open ? 0 : 1;
}

MCL_EXPORT int CloseCube(void *p) {
    FrfMapCalcs *c = static_cast<FrfMapCalcs *>(p);
    if (!c) return 1;
    c->open = false;
    c->reference.clear();
    return 0;
}

MCL_EXPORT int DeleteCube(void *p, const char *name) {
    if (!name) return 1;
    FrfMapCalcs *c = static_cast<FrfMapCalcs *>(p);
    if (c && c->recording == name) c->open = false;
    CubeInfo info;
    if (!ReadInfo(name, info)) info = CubeInfo();
    // Remove every <name>_000<k>.fft there is, then the info file.
    for (int k = 1;; k++) {
        if (std::remove(FftPath(name, k).c_str()) != 0 && k > NumFiles(info)) break;
    }
    std::remove(InfoPath(name).c_str());
    return 0;
}

MCL_EXPORT int GetCubeDims(void *p, int *width, int *height, int *numBins) {
    FrfMapCalcs *c = static_cast<FrfMapCalcs *>(p);
    if (!c || !c->open) return 1;
    if (width) *width = c->cube.width;
    if (height) *height = c->cube.height;
    if (numBins) *numBins = c->cube.bins;
    return 0;
}

MCL_EXPORT void CancelRenderCube(void *p) {
    if (p) static_cast<FrfMapCalcs *>(p)->cancel = true;
}

MCL_EXPORT int RenderCube(void *p, void (*progress)(int)) {
    FrfMapCalcs *c = static_cast<FrfMapCalcs *>(p);
    if (!c || c->recording.empty()) return 4;
    c->cancel = false;
    std::unique_ptr<rec::Reader> reader = rec::OpenReader(c->recording);
    if (!reader) return 4;
    const rec::Info ri = reader->info();
    CubeInfo info{ri.width, ri.height, ri.frames / 2 + 1, ri.frames};
    if (info.width <= 0 || info.height <= 0 || info.frames < 2) return 4;
    const std::string rec = c->recording;
    mkdir(CubeDir(rec).c_str(), 0777);
    DeleteCube(c, rec.c_str());

    const long long pixels = (long long)info.width * info.height;
    const int n = info.frames;
    // Rows are transformed in blocks that fit in about 256 MB of samples.
    long long rowsPerBlock = std::max<long long>(1, (256LL << 20) / ((long long)info.width * n * 4));
    rowsPerBlock = std::min<long long>(rowsPerBlock, info.height);
    const int per = FramesPerFile(info);
    const int files = NumFiles(info);
    std::vector<FILE *> out(files, nullptr);
    auto closeAll = [&]() {
        for (FILE *f : out)
            if (f) std::fclose(f);
    };
    for (int k = 0; k < files; k++) {
        out[k] = std::fopen(FftPath(rec, k + 1).c_str(), "w+b");
        if (!out[k]) { closeAll(); DeleteCube(c, rec.c_str()); return 3; }
    }
    int result = 0;
    try {
        std::vector<uint16_t> frame(pixels);
        std::vector<float> block;  // [pixel in block][frame]
        std::vector<double> series(n);
        std::vector<std::complex<double>> spec(info.bins);
        std::vector<std::complex<float>> rowOut;
        fftw_plan plan;
        {
            std::lock_guard<std::mutex> l(g_plan);
            plan = fftw_plan_dft_r2c_1d(n, series.data(), reinterpret_cast<fftw_complex *>(spec.data()), FFTW_ESTIMATE);
        }
        int blocks = (int)((info.height + rowsPerBlock - 1) / rowsPerBlock);
        for (int b = 0; b < blocks && result == 0; b++) {
            int y0 = (int)(b * rowsPerBlock), y1 = (int)std::min<long long>(info.height, y0 + rowsPerBlock);
            long long bp = (long long)(y1 - y0) * info.width;
            block.assign(bp * n, 0.0f);
            for (int f = 0; f < n; f++) {
                if (c->cancel) { result = 1; break; }
                if (!reader->ReadFrame(f, frame.data())) { result = 4; break; }
                const uint16_t *src = frame.data() + (long long)y0 * info.width;
                for (long long i = 0; i < bp; i++) block[i * n + f] = src[i];
                if (progress && f % 16 == 0)
                    progress((int)(100.0 * (b + 0.5 * f / n) / blocks));
            }
            if (result) break;
            // Transform every pixel of the block and write its bins into each bin frame.
            std::vector<std::complex<float>> bins((size_t)bp * info.bins);
            for (long long i = 0; i < bp; i++) {
                for (int f = 0; f < n; f++) series[f] = block[i * n + f];
                fftw_execute(plan);
                for (int k = 0; k < info.bins; k++)
                    bins[(size_t)k * bp + i] = std::complex<float>((float)spec[k].real(), (float)spec[k].imag());
            }
            for (int k = 0; k < info.bins; k++) {
                FILE *f = out[k / per];
                long long off = ((long long)(k % per) * pixels + (long long)y0 * info.width) * 8;
                if (fseeko(f, off, SEEK_SET) != 0 || std::fwrite(&bins[(size_t)k * bp], 8, bp, f) != (size_t)bp) {
                    result = 3;
                    break;
                }
            }
            if (progress) progress((int)(100.0 * (b + 1) / blocks));
        }
        {
            std::lock_guard<std::mutex> l(g_plan);
            fftw_destroy_plan(plan);
        }
    } catch (const std::bad_alloc &) {
        result = 2;
    }
    for (FILE *f : out)
        if (f && std::fclose(f) != 0 && result == 0) result = 3;
    if (result == 0) {
        FILE *f = std::fopen(InfoPath(rec).c_str(), "wb");
        if (!f || std::fwrite(&info, sizeof(info), 1, f) != 1) result = 3;
        if (f && std::fclose(f) != 0) result = 3;
    }
    if (result != 0) {
        DeleteCube(c, rec.c_str());
        return result;
    }
    c->cube = info;
    c->open = true;
    ComputeReference(c);
    return 0;
}

MCL_EXPORT void SetReference(void *p, const float *pReference, int numFloats) {
    FrfMapCalcs *c = static_cast<FrfMapCalcs *>(p);
    if (!c) return;
    c->referenceSignal.assign(pReference, pReference + (pReference && numFloats > 0 ? numFloats : 0));
    ComputeReference(c);
}

MCL_EXPORT void ReadFRFMap(void *p, int index, float scale, uint8_t *pFrame) {
    FrfMapCalcs *c = static_cast<FrfMapCalcs *>(p);
    if (!c || !c->open || !pFrame || index < 0 || index >= c->cube.bins) return;
    long long pixels = (long long)c->cube.width * c->cube.height;
    int per = FramesPerFile(c->cube);
    std::vector<std::complex<float>> bin(pixels);
    FILE *f = std::fopen(FftPath(c->recording, 1 + index / per).c_str(), "rb");
    bool ok = f && fseeko(f, (long long)(index % per) * pixels * 8, SEEK_SET) == 0 &&
              std::fread(bin.data(), 8, pixels, f) == (size_t)pixels;
    if (f) std::fclose(f);
    if (!ok) {
        std::memset(pFrame, 0, pixels);
        return;
    }
    std::complex<float> ref = (index < (int)c->reference.size()) ? c->reference[index] : std::complex<float>(0, 0);
    float denom = std::abs(ref) > 0 ? std::abs(ref) : (float)c->cube.frames;
    for (long long i = 0; i < pixels; i++) {
        float v = std::abs(bin[i]) / denom * scale;
        pFrame[i] = (uint8_t)std::min(255.0f, std::max(0.0f, std::round(v)));
    }
}
