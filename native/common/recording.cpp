// Recording access for the native calculation libraries (see recording.h), on native/DBAccess:
// the header struct, 12-bit packing and frame-record layout come from its dbaccess.h, and the
// files are read and written through libDBAccess.so's own exports (loaded from beside this
// library at run time, so the libraries build in any order). Without native/DBAccess in the tree
// every open fails.
//
// A recording is name.quavirex (the HeaderFileInfo struct) and the chunk folder name/ beside it
// with name_0001.div, name_0002.div, ... (numImagesEachFile frame records each; the right camera
// of a stereo recording in nameA_NNNN.div), as 017 ImageFileAccess writes it. Single-file (CAP)
// recordings are not read here. New recordings are written mono, 8/12/16-bit as their source,
// with the source's header plus the new frame count, frame rate and applied filters; the header
// is written last (Commit), so an unfinished recording has no header.
#include "recording.h"

#if __has_include("../DBAccess/src/dbaccess.h")
#include "../DBAccess/src/dbaccess.h"
#include <algorithm>
#include <cstring>
#include <dlfcn.h>
#include <random>
#include <sys/stat.h>

namespace rec {
namespace {
using dba::HeaderFileInfo;

struct Api {
    void *(*ReadHeaderFile)(const char *, HeaderFileInfo *, const char *, intptr_t *) = nullptr;
    void *(*CreateHeaderFile)(const char *, HeaderFileInfo, const char *, intptr_t *) = nullptr;
    uint8_t (*CloseHeaderFile)(void *) = nullptr;
    void *(*OpenImageChunkReadOnly)(const char *) = nullptr;
    void *(*CreateImageChunk)(const char *) = nullptr;
    uint8_t (*ReadImageUnsafe)(void *, uint32_t, uint8_t *, uint32_t, int64_t *, uint32_t *) = nullptr;
    uint8_t (*AddImage)(void *, const uint8_t *, uint32_t, uint32_t, int64_t, uint32_t) = nullptr;
    uint8_t (*CloseImageChunkUnsafe)(void *) = nullptr;
    bool ok = false;
};

const Api &Dba() {
    static Api api = [] {
        Api a;
        // libDBAccess.so from the folder of this library, else from the loader's search path.
        Dl_info self{};
        void *lib = nullptr;
        if (dladdr(reinterpret_cast<void *>(&Dba), &self) && self.dli_fname) {
            std::string dir(self.dli_fname);
            size_t s = dir.find_last_of('/');
            dir = s == std::string::npos ? "." : dir.substr(0, s);
            lib = dlopen((dir + "/libDBAccess.so").c_str(), RTLD_NOW);
        }
        if (!lib) lib = dlopen("libDBAccess.so", RTLD_NOW);
        if (!lib) return a;
        auto sym = [&](auto &fn, const char *name) { fn = reinterpret_cast<std::remove_reference_t<decltype(fn)>>(dlsym(lib, name)); return fn != nullptr; };
        a.ok = sym(a.ReadHeaderFile, "ReadHeaderFile") & sym(a.CreateHeaderFile, "CreateHeaderFile") &
               sym(a.CloseHeaderFile, "CloseHeaderFile") & sym(a.OpenImageChunkReadOnly, "OpenImageChunkReadOnly") &
               sym(a.CreateImageChunk, "CreateImageChunk") & sym(a.ReadImageUnsafe, "ReadImageUnsafe") &
               sym(a.AddImage, "AddImage") & sym(a.CloseImageChunkUnsafe, "CloseImageChunkUnsafe");
        return a;
    }();
    return api;
}

std::string Unix(std::string p) {
    std::replace(p.begin(), p.end(), '\\', '/');
    return p;
}
// Path.ChangeExtension(file, null): the chunk folder; its last part is the chunk base name.
std::string ChunkDir(const std::string &header) {
    std::string p = Unix(header);
    size_t slash = p.find_last_of('/'), dot = p.find_last_of('.');
    return (dot != std::string::npos && (slash == std::string::npos || dot > slash)) ? p.substr(0, dot) : p;
}
std::string ChunkName(const std::string &header, int chunk, const char *side = "") {
    std::string dir = ChunkDir(header);
    size_t slash = dir.find_last_of('/');
    std::string base = slash == std::string::npos ? dir : dir.substr(slash + 1);
    char num[32];
    std::snprintf(num, sizeof(num), "_%04d.div", chunk);
    return dir + "/" + base + side + num;
}
bool FileExists(const std::string &p) {
    struct stat st;
    return stat(p.c_str(), &st) == 0;
}

bool ReadHeader(const std::string &path, HeaderFileInfo &fi) {
    const Api &api = Dba();
    if (!api.ok) return false;
    intptr_t status = -1;
    void *h = api.ReadHeaderFile(Unix(path).c_str(), &fi, nullptr, &status);
    if (h) api.CloseHeaderFile(h);
    return h && status == 0 && fi.capFormat == 0 && fi.imageWidth > 0 && fi.imageHeight > 0 &&
           fi.numImagesEachFile > 0 && fi.imageFormat >= 0 && fi.imageFormat <= 2;
}

class DbaReader : public Reader {
public:
    DbaReader(const std::string &path, const HeaderFileInfo &fi) : path_(path), fi_(fi) {
        info_.width = fi.imageWidth;
        info_.height = fi.imageHeight;
        info_.frames = (int)fi.totalNumImages;
        info_.frameRate = fi.actualFramerate > 0 ? fi.actualFramerate : fi.framerate;
        bytes_ = (uint32_t)dba::FormatBytes((uint64_t)fi.imageWidth * fi.imageHeight, (uint32_t)fi.imageFormat);
        buf_.resize(bytes_);
    }
    ~DbaReader() override {
        for (void *h : chunks_)
            if (h) Dba().CloseImageChunkUnsafe(h);
    }
    const Info &info() const override { return info_; }
    bool ReadFrame(int index, uint16_t *pixels) override { return Read(index, pixels, nullptr, nullptr); }
    bool Read(int index, uint16_t *pixels, int64_t *ts, uint32_t *us) {
        if (index < 0 || index >= info_.frames) return false;
        size_t chunk = (size_t)index / fi_.numImagesEachFile;
        if (chunk >= chunks_.size()) chunks_.resize(chunk + 1, nullptr);
        if (!chunks_[chunk]) chunks_[chunk] = Dba().OpenImageChunkReadOnly(ChunkName(path_, (int)chunk + 1).c_str());
        if (!chunks_[chunk] ||
            Dba().ReadImageUnsafe(chunks_[chunk], (uint32_t)(index % fi_.numImagesEachFile), buf_.data(), bytes_, ts, us) != 0)
            return false;
        size_t n = (size_t)info_.width * info_.height;
        switch (fi_.imageFormat) {
            case 0: for (size_t p = 0; p < n; p++) pixels[p] = buf_[p]; break;
            case 1: for (size_t p = 0; p < n; p++) pixels[p] = dba::Get12(buf_.data(), p); break;
            default: std::memcpy(pixels, buf_.data(), n * 2); break;
        }
        return true;
    }
    const HeaderFileInfo &header() const { return fi_; }

private:
    std::string path_;
    HeaderFileInfo fi_;
    Info info_;
    uint32_t bytes_ = 0;
    std::vector<uint8_t> buf_;
    std::vector<void *> chunks_;
};

class DbaWriter : public Writer {
public:
    DbaWriter(const std::string &dst, const HeaderFileInfo &fi, int64_t t0, uint32_t us0)
        : dst_(Unix(dst)), fi_(fi), t0_(t0 + us0 * 1e-6) {
        bytes_ = (uint32_t)dba::FormatBytes((uint64_t)fi.imageWidth * fi.imageHeight, (uint32_t)fi.imageFormat);
        buf_.assign(bytes_, 0);
    }
    ~DbaWriter() override { CloseChunk(); }
    bool WriteFrame(int index, const uint16_t *pixels) override {
        if (index != next_ || index >= (int)fi_.totalNumImages) return false;  // frames arrive in order
        int chunk = index / (int)fi_.numImagesEachFile;
        if (!chunk_ || chunk != chunkIndex_) {
            CloseChunk();
            if (index == 0) {
                std::string dir = ChunkDir(dst_);
                mkdir(dir.c_str(), 0777);
                for (int k = 1; FileExists(ChunkName(dst_, k)); k++) std::remove(ChunkName(dst_, k).c_str());
            }
            chunk_ = Dba().CreateImageChunk(ChunkName(dst_, chunk + 1).c_str());
            chunkIndex_ = chunk;
            if (!chunk_) return false;
        }
        size_t n = (size_t)fi_.imageWidth * fi_.imageHeight;
        switch (fi_.imageFormat) {
            case 0: for (size_t p = 0; p < n; p++) buf_[p] = (uint8_t)std::min<uint16_t>(pixels[p], 255); break;
            case 1: for (size_t p = 0; p < n; p++) dba::Put12(buf_.data(), p, std::min<uint16_t>(pixels[p], 4095)); break;
            default: std::memcpy(buf_.data(), pixels, n * 2); break;
        }
        double t = t0_ + index / (fi_.actualFramerate > 0 ? fi_.actualFramerate : fi_.framerate);
        int64_t sec = (int64_t)t;
        uint32_t us = (uint32_t)((t - sec) * 1e6);
        if (Dba().AddImage(chunk_, buf_.data(), bytes_, (uint32_t)index, sec, us) != 0) return false;
        next_++;
        return true;
    }
    bool Commit() override {
        CloseChunk();
        if (next_ != (int)fi_.totalNumImages) return false;
        intptr_t status = -1;
        void *h = Dba().CreateHeaderFile(dst_.c_str(), fi_, ChunkDir(dst_).c_str(), &status);
        if (!h) return false;
        Dba().CloseHeaderFile(h);
        return status == 0;
    }

private:
    void CloseChunk() {
        if (chunk_) Dba().CloseImageChunkUnsafe(chunk_);
        chunk_ = nullptr;
    }
    std::string dst_;
    HeaderFileInfo fi_;
    double t0_;
    uint32_t bytes_ = 0;
    std::vector<uint8_t> buf_;
    void *chunk_ = nullptr;
    int chunkIndex_ = -1;
    int next_ = 0;
};
}  // namespace

std::unique_ptr<Reader> OpenReader(const std::string &path) {
    HeaderFileInfo fi;
    if (!ReadHeader(path, fi)) return nullptr;
    return std::unique_ptr<Reader>(new DbaReader(path, fi));
}

std::unique_ptr<Writer> CreateWriter(const std::string &srcPath, const std::string &dstPath, int frames,
                                     double frameRate, const std::vector<float> &filterTriples) {
    HeaderFileInfo fi;
    if (frames <= 0 || frameRate <= 0 || !ReadHeader(srcPath, fi)) return nullptr;
    if (FileExists(ChunkName(srcPath, 1, "A"))) return nullptr;  // stereo sources are not written here
    DbaReader src(srcPath, fi);
    int64_t t0 = 0;
    uint32_t us0 = 0;
    std::vector<uint16_t> first((size_t)fi.imageWidth * fi.imageHeight);
    src.Read(0, first.data(), &t0, &us0);

    const uint64_t bytes = dba::FormatBytes((uint64_t)fi.imageWidth * fi.imageHeight, (uint32_t)fi.imageFormat);
    fi.totalNumImages = (uint32_t)frames;
    fi.numImagesEachFile = (uint32_t)(0x7FFFFFFFull / (bytes + sizeof(dba::FrameHeader)));
    fi.framerate = frameRate;
    if (fi.actualFramerate > 0) fi.actualFramerate = frameRate;
    for (size_t i = 0; i + 2 < filterTriples.size() && fi.filterCount < 100; i += 3)
        fi.appliedFilters[fi.filterCount++] = dba::FilterDef{(int32_t)filterTriples[i], filterTriples[i + 1], filterTriples[i + 2]};
    // A new recording: its own id, the source as parent.
    std::memcpy(fi.parentRecordingID, fi.recordingID, sizeof(fi.recordingID));
    std::random_device rd;
    for (auto &b : fi.recordingID) b = (uint8_t)rd();
    fi.recordingID[7] = (uint8_t)((fi.recordingID[7] & 0x0F) | 0x40);  // version 4 (Guid byte order)
    fi.recordingID[8] = (uint8_t)((fi.recordingID[8] & 0x3F) | 0x80);
    return std::unique_ptr<Writer>(new DbaWriter(dstPath, fi, t0, us0));
}
}  // namespace rec

#else

namespace rec {
std::unique_ptr<Reader> OpenReader(const std::string &) { return nullptr; }
std::unique_ptr<Writer> CreateWriter(const std::string &, const std::string &, int, double, const std::vector<float> &) {
    return nullptr;
}
}  // namespace rec

#endif
