// Single-file ("CAP", version 7) recordings: name/name.cap beside a header name.quavirex whose
// capFormat is set. Read through CapOpen/CapRead/CapReadRoi*, or converted to the chunk format
// through the C2P* calls.
//
// File layout (little-endian):
//   file header, CAP_HEADER_SIZE (256) bytes:
//     0  char magic[8] "QVXCAP7"   8 u32 version (7)   12 u32 width   16 u32 height
//     20 u32 bitsPerPixel (8|12)   24 u32 swapBytes    28 u32 frameCount
//     32 f64 framerate   40 f64 shutter (ms)   48 f64 gain   56 u32 serialNumber
//     60 char modelName[60], the rest zero
//   then frameCount frames of CapFrameSize bytes each (ImageFileAccess.CapFrameSize):
//     height rows of pixels, then 64 bytes of frame metadata
//     (u64 unix seconds, u32 microseconds, u32 frame number, zeros).
//   8-bit rows: width pixels padded to a multiple of 4 bytes; with swapBytes each 4-byte word
//     holds its pixels in reverse order.
//   12-bit rows: groups of 5 pixels in 8 bytes (a 64-bit little-endian word, pixel k in bits
//     12k..12k+11, top 4 bits zero), the last group padded; with swapBytes each 8-byte group is
//     stored big-endian.
//
// CapBitsPerPixel, CapSwapBytes and the ConvertCapImage* calls take no handle: they describe
// the CAP file opened last, as the callers expect.
#include "dbaccess.h"

#include <atomic>
#include <chrono>
#include <cstdio>
#include <cstring>
#include <fcntl.h>
#include <mutex>
#include <vector>

using namespace dba;

namespace {

constexpr uint32_t CAP_HEADER_SIZE = 256;
constexpr uint32_t CAP_METADATA_SIZE = 64;
const char CAP_MAGIC[8] = "QVXCAP7";

#pragma pack(push, 1)
struct CapFileHeader {
    char magic[8];
    uint32_t version;
    uint32_t width;
    uint32_t height;
    uint32_t bitsPerPixel;
    uint32_t swapBytes;
    uint32_t frameCount;
    double framerate;
    double shutter;
    double gain;
    uint32_t serialNumber;
    char modelName[60];
};
struct CapFrameMeta {
    uint64_t seconds;
    uint32_t microSeconds;
    uint32_t frameNumber;
};
#pragma pack(pop)
static_assert(sizeof(CapFileHeader) <= CAP_HEADER_SIZE, "fits");

struct CapFile {
    FileHandle *file = nullptr;
    CapFileHeader hdr{};
    uint32_t rowBytes = 0;
    uint32_t frameSize = 0;
    std::timed_mutex lock;
};

// Format of the CAP file opened last.
std::atomic<uint32_t> g_width{0}, g_height{0}, g_bpp{0}, g_swap{0};

uint32_t RowBytes(uint32_t width, uint32_t bpp) { return bpp == 12 ? (width + 4) / 5 * 8 : (width + 3) / 4 * 4; }

CapFile *Open(const char *filename) {
    FileHandle *f = OpenFile(filename, O_RDONLY);
    if (f == nullptr)
        return nullptr;
    auto *c = new CapFile();
    c->file = f;
    if (!ReadAt(f->fd, &c->hdr, sizeof(c->hdr), 0) || std::memcmp(c->hdr.magic, CAP_MAGIC, sizeof(CAP_MAGIC)) != 0 ||
        (c->hdr.bitsPerPixel != 8 && c->hdr.bitsPerPixel != 12) || c->hdr.width == 0 || c->hdr.height == 0) {
        CloseFile(f);
        delete c;
        return nullptr;
    }
    c->rowBytes = RowBytes(c->hdr.width, c->hdr.bitsPerPixel);
    c->frameSize = c->rowBytes * c->hdr.height + CAP_METADATA_SIZE;
    g_width = c->hdr.width;
    g_height = c->hdr.height;
    g_bpp = c->hdr.bitsPerPixel;
    g_swap = c->hdr.swapBytes;
    return c;
}

inline uint64_t FrameOffset(const CapFile *c, uint32_t frame) {
    return CAP_HEADER_SIZE + (uint64_t)frame * c->frameSize;
}

bool ReadFrame(CapFile *c, uint32_t frame, uint8_t *buf, uint64_t *ts, uint32_t *us) {
    if (frame >= c->hdr.frameCount || !ReadAt(c->file->fd, buf, c->frameSize, FrameOffset(c, frame)))
        return false;
    CapFrameMeta m;
    std::memcpy(&m, buf + c->frameSize - CAP_METADATA_SIZE, sizeof(m));
    if (ts != nullptr)
        *ts = m.seconds;
    if (us != nullptr)
        *us = m.microSeconds;
    return true;
}

// Pixel `col` of a CAP row.
inline uint16_t Pixel8(const uint8_t *row, uint32_t col, bool swap) {
    return row[swap ? (col & ~3u) + 3 - (col & 3u) : col];
}
inline uint16_t Pixel12(const uint8_t *row, uint32_t col, bool swap) {
    const uint8_t *g = row + (col / 5) * 8;
    uint64_t v = 0;
    for (int i = 0; i < 8; i++)
        v |= (uint64_t)g[swap ? 7 - i : i] << (8 * i);
    return (uint16_t)((v >> (12 * (col % 5))) & 0x0FFF);
}
inline uint16_t PixelAt(const uint8_t *row, uint32_t col, uint32_t bpp, bool swap) {
    return bpp == 12 ? Pixel12(row, col, swap) : Pixel8(row, col, swap);
}

// Region rows y..y+dimY-1, columns x..x+dimX-1 (columns past the image are 0), as words or
// bytes. Reads the rows one by one (rowWise) or as one band.
template <typename T>
int ReadRoi(void *pFile, uint32_t frame, uint32_t x, uint32_t y, uint32_t dimX, uint32_t dimY, T *out, bool rowWise) {
    auto *c = static_cast<CapFile *>(pFile);
    if (c == nullptr || out == nullptr || frame >= c->hdr.frameCount || y + dimY > c->hdr.height)
        return 0;
    const bool swap = c->hdr.swapBytes != 0;
    const uint64_t base = FrameOffset(c, frame) + (uint64_t)y * c->rowBytes;
    std::vector<uint8_t> rows((size_t)c->rowBytes * (rowWise ? 1 : dimY));
    if (!rowWise && !ReadAt(c->file->fd, rows.data(), rows.size(), base))
        return 0;
    for (uint32_t r = 0; r < dimY; r++) {
        const uint8_t *row = rows.data() + (rowWise ? 0 : (size_t)r * c->rowBytes);
        if (rowWise && !ReadAt(c->file->fd, rows.data(), c->rowBytes, base + (uint64_t)r * c->rowBytes))
            return 0;
        for (uint32_t col = 0; col < dimX; col++) {
            uint32_t sx = x + col;
            out[(size_t)r * dimX + col] = sx < c->hdr.width ? (T)PixelAt(row, sx, c->hdr.bitsPerPixel, swap) : 0;
        }
    }
    return (int)(dimX * dimY * sizeof(T));
}

void CopyString(char *dst, size_t size, const char *src, size_t srcSize) {
    std::memset(dst, 0, size);
    size_t n = strnlen(src, srcSize);
    std::memcpy(dst, src, n < size - 1 ? n : size - 1);
}

} // namespace

DBA_EXPORT void *CapOpen(const char *filename) { return Open(filename); }

DBA_EXPORT void *C2POpen(const char *filename) { return Open(filename); }

DBA_EXPORT uint8_t CapClose(void *pFile, uint32_t timeout) {
    auto *c = static_cast<CapFile *>(pFile);
    if (c == nullptr)
        return ERR_ARGUMENT;
    bool locked = c->lock.try_lock_for(std::chrono::milliseconds(timeout));
    CloseFile(c->file);
    if (locked)
        c->lock.unlock();
    delete c;
    return locked ? OK : ERR_TIMEOUT;
}

// Copies frame frameNum (pixels and metadata, CapImageSize bytes) into imgBytes. Returns the
// bytes read, or 0 when the frame can't be read, -1 on a mutex timeout.
DBA_EXPORT int CapRead(void *pFile, uint32_t timeout, uint32_t frameNum, uint8_t *imgBytes, uint64_t *timeStamp,
                       uint32_t *microSeconds) {
    auto *c = static_cast<CapFile *>(pFile);
    if (c == nullptr || imgBytes == nullptr)
        return 0;
    if (!c->lock.try_lock_for(std::chrono::milliseconds(timeout)))
        return -1;
    bool ok = ReadFrame(c, frameNum, imgBytes, timeStamp, microSeconds);
    c->lock.unlock();
    return ok ? (int)c->frameSize : 0;
}

DBA_EXPORT int CapReadRoi12(void *pFile, uint32_t frameNum, uint32_t x, uint32_t y, uint32_t dim_x, uint32_t dim_y,
                            uint8_t * /*rowBytes*/, uint16_t *imgBytes) {
    return ReadRoi(pFile, frameNum, x, y, dim_x, dim_y, imgBytes, true);
}
DBA_EXPORT int CapReadRoi8(void *pFile, uint32_t frameNum, uint32_t x, uint32_t y, uint32_t dim_x, uint32_t dim_y,
                           uint8_t * /*rowBytes*/, uint8_t *imgBytes) {
    return ReadRoi(pFile, frameNum, x, y, dim_x, dim_y, imgBytes, true);
}
DBA_EXPORT int CapReadRoi12_band(void *pFile, uint32_t frameNum, uint32_t x, uint32_t y, uint32_t dim_x,
                                 uint32_t dim_y, uint8_t * /*rowBytes*/, uint16_t *imgBytes) {
    return ReadRoi(pFile, frameNum, x, y, dim_x, dim_y, imgBytes, false);
}
DBA_EXPORT int CapReadRoi8_band(void *pFile, uint32_t frameNum, uint32_t x, uint32_t y, uint32_t dim_x, uint32_t dim_y,
                                uint8_t * /*rowBytes*/, uint8_t *imgBytes) {
    return ReadRoi(pFile, frameNum, x, y, dim_x, dim_y, imgBytes, false);
}

// Fills the recording properties a converted (chunk) recording takes from the CAP file; other
// fields of fi stay as the caller set them. Returns 1 on success (C# Boolean).
DBA_EXPORT int32_t C2PGetMetadata(void *pFile, HeaderFileInfo *fi) {
    auto *c = static_cast<CapFile *>(pFile);
    if (c == nullptr || fi == nullptr)
        return 0;
    std::memcpy(fi->fileVersion, "v3.0", 5);
    std::memcpy(fi->collectedFileVersion, "v3.0", 5);
    fi->imageWidth = (uint16_t)c->hdr.width;
    fi->imageHeight = (uint16_t)c->hdr.height;
    fi->imageFormat = c->hdr.bitsPerPixel == 12 ? 1 : 0;
    fi->framerate = c->hdr.framerate;
    fi->actualFramerate = c->hdr.framerate;
    fi->shutter = c->hdr.shutter;
    fi->gain = c->hdr.gain;
    fi->serialNumber = c->hdr.serialNumber;
    std::snprintf(fi->serialNumberString, sizeof(fi->serialNumberString), "%u", c->hdr.serialNumber);
    CopyString(fi->modelName, sizeof(fi->modelName), c->hdr.modelName, sizeof(c->hdr.modelName));
    fi->totalNumImages = c->hdr.frameCount;
    return 1;
}

// Size of one frame in the chunk format: w*h bytes for 8-bit, w*h*3/2 for packed 12-bit.
DBA_EXPORT uint32_t C2PGetPackedSize(void *pFile) {
    auto *c = static_cast<CapFile *>(pFile);
    if (c == nullptr)
        return 0;
    return (uint32_t)FormatBytes((uint64_t)c->hdr.width * c->hdr.height, c->hdr.bitsPerPixel == 12 ? 1 : 0);
}

// Reads frame frameNum and writes it in the chunk format (C2PGetPackedSize bytes). Returns 0 on
// success.
DBA_EXPORT int C2PReadAndPack(void *pFile, uint32_t frameNum, uint8_t *imgBytes, uint64_t *timeStamp,
                              uint32_t *microSeconds) {
    auto *c = static_cast<CapFile *>(pFile);
    if (c == nullptr || imgBytes == nullptr)
        return ERR_ARGUMENT;
    std::vector<uint8_t> frame(c->frameSize);
    {
        std::lock_guard<std::timed_mutex> g(c->lock);
        if (!ReadFrame(c, frameNum, frame.data(), timeStamp, microSeconds))
            return ERR_READ;
    }
    const bool swap = c->hdr.swapBytes != 0;
    const uint32_t w = c->hdr.width, bpp = c->hdr.bitsPerPixel;
    for (uint32_t r = 0; r < c->hdr.height; r++) {
        const uint8_t *row = frame.data() + (size_t)r * c->rowBytes;
        for (uint32_t col = 0; col < w; col++) {
            size_t p = (size_t)r * w + col;
            if (bpp == 12) {
                if ((p & 1) == 0)
                    imgBytes[p / 2 * 3 + 1] = 0;
                Put12(imgBytes, p, Pixel12(row, col, swap));
            } else {
                imgBytes[p] = (uint8_t)Pixel8(row, col, swap);
            }
        }
    }
    return OK;
}

// Frame size in the CAP file, metadata included (ImageFileAccess.CapFrameSize).
DBA_EXPORT uint32_t CapImageSize(void *pFile) {
    auto *c = static_cast<CapFile *>(pFile);
    return c == nullptr ? 0 : c->frameSize;
}

DBA_EXPORT uint32_t CapMetadataSize() { return CAP_METADATA_SIZE; }

DBA_EXPORT int CapBitsPerPixel() { return (int)g_bpp.load(); }

DBA_EXPORT int32_t CapSwapBytes() { return g_swap.load() != 0 ? 1 : 0; }

// Unpads an 8-bit CAP frame (from CapRead) into width*height bytes; imageSize bounds the output.
DBA_EXPORT void ConvertCapImage8to8(uint8_t *convImage, const uint8_t *imagePtr, uint32_t imageSize, int32_t swapBytes) {
    const uint32_t w = g_width, h = g_height, rowBytes = RowBytes(w, 8);
    if (convImage == nullptr || imagePtr == nullptr)
        return;
    for (uint64_t p = 0; p < (uint64_t)w * h && p < imageSize; p++)
        convImage[p] = (uint8_t)Pixel8(imagePtr + (p / w) * rowBytes, (uint32_t)(p % w), swapBytes != 0);
}

// Unpacks a 12-bit CAP frame (from CapRead) into width*height words (0..4095); imageSize bounds
// the output.
DBA_EXPORT void ConvertCapImage12to16(uint16_t *convImage, const uint8_t *imagePtr, uint32_t imageSize,
                                      int32_t swapWords) {
    const uint32_t w = g_width, h = g_height, rowBytes = RowBytes(w, 12);
    if (convImage == nullptr || imagePtr == nullptr)
        return;
    for (uint64_t p = 0; p < (uint64_t)w * h && p < imageSize; p++)
        convImage[p] = Pixel12(imagePtr + (p / w) * rowBytes, (uint32_t)(p % w), swapWords != 0);
}
