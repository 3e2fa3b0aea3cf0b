// Chunk files of frames (name/name_NNNN.div): each frame is a 16-byte FrameHeader (image index,
// unix seconds, microseconds) followed by its pixels, so frame i of a chunk starts at
// i * (byte_length + 16). Also the chunk mutexes, the region reads and the reference (median)
// file.
#include "dbaccess.h"

#include <cstring>
#include <fcntl.h>
#include <sys/stat.h>
#include <vector>

using namespace dba;

namespace {

inline FileHandle *H(void *p) { return static_cast<FileHandle *>(p); }

inline uint64_t RecordOffset(uint32_t index, uint32_t byteLength) {
    return (uint64_t)index * ((uint64_t)byteLength + sizeof(FrameHeader));
}

uint8_t WriteRecord(FileHandle *h, uint64_t offset, const uint8_t *img, uint32_t len, uint32_t index, int64_t ts,
                    uint32_t us) {
    FrameHeader fh{index, ts, us};
    if (!WriteAt(h->fd, &fh, sizeof(fh), offset) || !WriteAt(h->fd, img, len, offset + sizeof(fh)))
        return ERR_WRITE;
    return OK;
}

uint8_t ReadRecord(FileHandle *h, uint32_t index, uint8_t *img, uint32_t len, int64_t *ts, uint32_t *us) {
    if (h == nullptr || img == nullptr)
        return ERR_ARGUMENT;
    const uint64_t off = RecordOffset(index, len);
    FrameHeader fh{};
    if (!ReadAt(h->fd, &fh, sizeof(fh), off) || !ReadAt(h->fd, img, len, off + sizeof(fh)))
        return ERR_READ;
    if (ts != nullptr)
        *ts = fh.timeStamp;
    if (us != nullptr)
        *us = fh.microSeconds;
    return OK;
}

// Reads the part of frame `index` that holds rows y .. y+dimY-1 and cuts the region out.
uint8_t ReadRegion(FileHandle *h, uint32_t index, uint32_t x, uint32_t y, uint32_t dimX, uint32_t dimY, uint32_t width,
                   uint32_t format, uint8_t *out, uint32_t byteLength, int64_t *ts, uint32_t *us) {
    if (h == nullptr || out == nullptr || width == 0)
        return ERR_ARGUMENT;
    if (FormatBytes(1, format) == 0)
        return ERR_UNSUPPORTED;
    const uint64_t rec = RecordOffset(index, byteLength);
    FrameHeader fh{};
    if (!ReadAt(h->fd, &fh, sizeof(fh), rec))
        return ERR_READ;
    uint64_t first = (uint64_t)y * width, last = (uint64_t)(y + dimY) * width;
    if (format == 1)
        first &= ~(uint64_t)1; // start on a pixel pair
    const uint64_t from = FormatBytes(first, format), to = FormatBytes(last, format);
    if (to > byteLength)
        return ERR_ARGUMENT;
    std::vector<uint8_t> rows((size_t)(to - from));
    if (!rows.empty() && !ReadAt(h->fd, rows.data(), rows.size(), rec + sizeof(fh) + from))
        return ERR_READ;
    uint8_t r = ExtractRegion(rows.data(), rows.size(), width, format, x, y, dimX, dimY, out, first);
    if (r == OK) {
        if (ts != nullptr)
            *ts = fh.timeStamp;
        if (us != nullptr)
            *us = fh.microSeconds;
    }
    return r;
}

} // namespace

// Fills chunkMutexArray with numImgFiles new mutexes, one per chunk file. They live as long as
// the process; closing a chunk does not free its mutex (callers pass one mutex to several
// closes).
DBA_EXPORT uint8_t PrepareChunkFiles(uint16_t numImgFiles, void **chunkMutexArray) {
    if (chunkMutexArray == nullptr && numImgFiles > 0)
        return ERR_ARGUMENT;
    for (uint16_t i = 0; i < numImgFiles; i++)
        chunkMutexArray[i] = NewChunkMutex();
    return OK;
}

DBA_EXPORT void *CreateImageChunk(const char *filename) { return OpenFile(filename, O_RDWR | O_CREAT | O_TRUNC); }

DBA_EXPORT void *OpenImageChunk(const char *filename) { return OpenFile(filename, O_RDWR); }

DBA_EXPORT void *OpenImageChunkReadOnly(const char *filename) { return OpenFile(filename, O_RDONLY); }

// Appends one frame to the end of the chunk.
DBA_EXPORT uint8_t AddImage(void *pFile, const uint8_t *imgBytes, uint32_t byte_length, uint32_t image_index,
                            int64_t time_stamp, uint32_t micro_seconds) {
    FileHandle *h = H(pFile);
    if (h == nullptr || imgBytes == nullptr)
        return ERR_ARGUMENT;
    std::lock_guard<std::mutex> g(h->lock);
    struct stat st {};
    if (::fstat(h->fd, &st) != 0)
        return ERR_WRITE;
    return WriteRecord(h, (uint64_t)st.st_size, imgBytes, byte_length, image_index, time_stamp, micro_seconds);
}

// Writes one frame into slot idxCurrentFile of the chunk, holding the chunk mutex.
DBA_EXPORT uint8_t AddImage_Concurrent(void *pFile, void *chunkMutex, uint32_t timeout, uint32_t idxCurrentFile,
                                       const uint8_t *imgBytes, uint32_t byte_length, uint32_t image_index,
                                       int64_t time_stamp, uint32_t micro_seconds) {
    FileHandle *h = H(pFile);
    if (h == nullptr || imgBytes == nullptr)
        return ERR_ARGUMENT;
    MutexLock lock(chunkMutex, timeout);
    if (!lock.Locked())
        return ERR_TIMEOUT;
    return WriteRecord(h, RecordOffset(idxCurrentFile, byte_length), imgBytes, byte_length, image_index, time_stamp,
                       micro_seconds);
}

// Replaces the pixels of frame image_index (index inside the chunk); its header stays.
DBA_EXPORT uint8_t UpdateImage(void *pFile, void *chunkMutex, uint32_t timeout, const uint8_t *imgBytes,
                               uint32_t byte_length, uint32_t image_index) {
    FileHandle *h = H(pFile);
    if (h == nullptr || imgBytes == nullptr)
        return ERR_ARGUMENT;
    MutexLock lock(chunkMutex, timeout);
    if (!lock.Locked())
        return ERR_TIMEOUT;
    const uint64_t off = RecordOffset(image_index, byte_length);
    struct stat st {};
    if (::fstat(h->fd, &st) != 0 || (uint64_t)st.st_size < off + sizeof(FrameHeader) + byte_length)
        return ERR_READ;
    return WriteAt(h->fd, imgBytes, byte_length, off + sizeof(FrameHeader)) ? OK : ERR_WRITE;
}

// Reads the stored index and time of a frame, without its pixels.
DBA_EXPORT uint8_t ReadImageDetails(void *pFile, void *chunkMutex, uint32_t timeout, uint32_t image_index,
                                    uint32_t byte_length, uint32_t *imgIdx, int64_t *time_stamp,
                                    uint32_t *micro_seconds) {
    FileHandle *h = H(pFile);
    if (h == nullptr)
        return ERR_ARGUMENT;
    MutexLock lock(chunkMutex, timeout);
    if (!lock.Locked())
        return ERR_TIMEOUT;
    FrameHeader fh{};
    if (!ReadAt(h->fd, &fh, sizeof(fh), RecordOffset(image_index, byte_length)))
        return ERR_READ;
    if (imgIdx != nullptr)
        *imgIdx = fh.imageIndex;
    if (time_stamp != nullptr)
        *time_stamp = fh.timeStamp;
    if (micro_seconds != nullptr)
        *micro_seconds = fh.microSeconds;
    return OK;
}

DBA_EXPORT uint8_t ReadImage(void *pFile, void *chunkMutex, uint32_t timeout, uint32_t image_index, uint8_t *imgBytes,
                             uint32_t byte_length, int64_t *time_stamp, uint32_t *micro_seconds) {
    MutexLock lock(chunkMutex, timeout);
    if (!lock.Locked())
        return ERR_TIMEOUT;
    return ReadRecord(H(pFile), image_index, imgBytes, byte_length, time_stamp, micro_seconds);
}

DBA_EXPORT uint8_t ReadImageUnsafe(void *pFile, uint32_t image_index, uint8_t *imgBytes, uint32_t byte_length,
                                   int64_t *time_stamp, uint32_t *micro_seconds) {
    return ReadRecord(H(pFile), image_index, imgBytes, byte_length, time_stamp, micro_seconds);
}

DBA_EXPORT uint8_t CloseImageChunk(void *pFile, void *chunkMutex, uint32_t timeout) {
    if (pFile == nullptr)
        return ERR_ARGUMENT;
    MutexLock lock(chunkMutex, timeout);
    if (!lock.Locked())
        return ERR_TIMEOUT;
    CloseFile(H(pFile));
    return OK;
}

DBA_EXPORT uint8_t CloseImageChunkUnsafe(void *pFile) {
    if (pFile == nullptr)
        return ERR_ARGUMENT;
    CloseFile(H(pFile));
    return OK;
}

// Region reads: byte_length is the stored frame size (it locates the record); the region is
// written with rows dim_x rounded up to 4 pixels, in the frame's own format.
DBA_EXPORT uint8_t ReadImageRegionBytes(void *pFile, void *chunk_mutex, uint32_t timeout, uint32_t image_index,
                                        uint32_t x, uint32_t y, uint32_t dim_x, uint32_t dim_y, uint32_t image_width,
                                        uint32_t format, uint8_t *imgBytes, uint32_t byte_length, int64_t *time_stamp,
                                        uint32_t *micro_seconds) {
    MutexLock lock(chunk_mutex, timeout);
    if (!lock.Locked())
        return ERR_TIMEOUT;
    return ReadRegion(H(pFile), image_index, x, y, dim_x, dim_y, image_width, format, imgBytes, byte_length,
                      time_stamp, micro_seconds);
}

DBA_EXPORT uint8_t ReadImageRegionBytesUnsafe(void *pFile, uint32_t image_index, uint32_t x, uint32_t y,
                                              uint32_t dim_x, uint32_t dim_y, uint32_t image_width, uint32_t format,
                                              uint8_t *imgBytes, uint32_t byte_length, int64_t *time_stamp,
                                              uint32_t *micro_seconds) {
    return ReadRegion(H(pFile), image_index, x, y, dim_x, dim_y, image_width, format, imgBytes, byte_length,
                      time_stamp, micro_seconds);
}

// Same cut from chunk records already in memory (bytesToSearch holds records laid out as in a
// chunk file, image_index counts records in that buffer).
DBA_EXPORT uint8_t FindImageRegionBytesUnsafe(const uint8_t *bytesToSearch, uint32_t image_index, uint32_t x,
                                              uint32_t y, uint32_t dim_x, uint32_t dim_y, uint32_t image_width,
                                              uint32_t format, uint8_t *imgBytes, uint32_t byte_length) {
    if (bytesToSearch == nullptr)
        return ERR_ARGUMENT;
    const uint8_t *frame = bytesToSearch + RecordOffset(image_index, byte_length) + sizeof(FrameHeader);
    return ExtractRegion(frame, byte_length, image_width, format, x, y, dim_x, dim_y, imgBytes, 0);
}

// Reference (median) frame file: the 13-byte ReferenceFileInfo followed by referenceLength
// 16-bit values.
DBA_EXPORT uint8_t CreateMedianFile(const char *filename, ReferenceFileInfo mfi, const uint16_t *reference_bytes,
                                    uint32_t referenceLength) {
    if (reference_bytes == nullptr && referenceLength > 0)
        return ERR_ARGUMENT;
    FileHandle *h = OpenFile(filename, O_RDWR | O_CREAT | O_TRUNC);
    if (h == nullptr)
        return ERR_OPEN;
    bool ok = WriteAt(h->fd, &mfi, sizeof(mfi), 0) &&
              WriteAt(h->fd, reference_bytes, (size_t)referenceLength * 2, sizeof(mfi));
    CloseFile(h);
    return ok ? OK : ERR_WRITE;
}

// Reads the header into pReferenceFileInfo and referenceLength values into referenceBytes.
// A header whose version is not fileVersion gives ERR_VERSION.
DBA_EXPORT uint8_t ReadMedianFile(const char *filename, ReferenceFileInfo *pReferenceFileInfo, uint16_t *referenceBytes,
                                  uint32_t referenceLength, const char *fileVersion) {
    FileHandle *h = OpenFile(filename, O_RDONLY);
    if (h == nullptr)
        return ERR_OPEN;
    ReferenceFileInfo mfi{};
    uint8_t r = OK;
    if (!ReadAt(h->fd, &mfi, sizeof(mfi), 0))
        r = ERR_READ;
    else if (fileVersion != nullptr && std::strncmp(mfi.file_version, fileVersion, sizeof(mfi.file_version)) != 0)
        r = ERR_VERSION;
    else if (referenceLength > 0 &&
             (referenceBytes == nullptr || !ReadAt(h->fd, referenceBytes, (size_t)referenceLength * 2, sizeof(mfi))))
        r = ERR_READ;
    CloseFile(h);
    if (pReferenceFileInfo != nullptr)
        std::memcpy(pReferenceFileInfo, &mfi, sizeof(mfi));
    return r;
}
