// Motion-basis chunk files (.bfm magnitudes / .bfp phases), block files and array files.
#include "dbaccess.h"

#include <fcntl.h>
#include <sys/stat.h>

using namespace dba;

namespace {

inline FileHandle *H(void *p) { return static_cast<FileHandle *>(p); }

// Pix-freq record i of a chunk: an 8-byte PixFreqHeader (frequency index, frequency in Hz)
// followed by `len` data bytes, at i * (len + 8). Magnitude and phase chunks use the same
// layout with their own lengths.
inline uint64_t PixOffset(uint32_t index, uint32_t len) { return (uint64_t)index * ((uint64_t)len + sizeof(PixFreqHeader)); }

bool WritePix(FileHandle *h, uint32_t slot, const void *data, uint32_t len, const PixFreqHeader *hdr) {
    const uint64_t off = PixOffset(slot, len);
    if (hdr != nullptr && !WriteAt(h->fd, hdr, sizeof(*hdr), off))
        return false;
    return WriteAt(h->fd, data, len, off + sizeof(PixFreqHeader));
}

bool ReadPix(FileHandle *h, uint32_t slot, void *data, uint32_t len, PixFreqHeader *hdr) {
    const uint64_t off = PixOffset(slot, len);
    return ReadAt(h->fd, hdr, sizeof(*hdr), off) && ReadAt(h->fd, data, len, off + sizeof(PixFreqHeader));
}

uint8_t AddPix(void *pFileM, void *pFileP, uint32_t file_index, const float *mag, uint32_t mag_length, const int8_t *phs,
               uint32_t phs_length, uint32_t freq_index, float frequency) {
    if (pFileM == nullptr || pFileP == nullptr || mag == nullptr || phs == nullptr)
        return ERR_ARGUMENT;
    PixFreqHeader hdr{freq_index, frequency};
    if (!WritePix(H(pFileM), file_index, mag, mag_length, &hdr) || !WritePix(H(pFileP), file_index, phs, phs_length, &hdr))
        return ERR_WRITE;
    return OK;
}

uint8_t UpdatePix(void *pFileM, void *pFileP, void *mutex, uint32_t timeout, const float *mag, uint32_t mag_length,
                  const int8_t *phs, uint32_t phs_length, uint32_t file_index) {
    if (pFileM == nullptr || pFileP == nullptr || mag == nullptr || phs == nullptr)
        return ERR_ARGUMENT;
    MutexLock lock(mutex, timeout);
    if (!lock.Locked())
        return ERR_TIMEOUT;
    if (!WritePix(H(pFileM), file_index, mag, mag_length, nullptr) ||
        !WritePix(H(pFileP), file_index, phs, phs_length, nullptr))
        return ERR_WRITE;
    return OK;
}

uint8_t ReadPixBoth(void *pFileM, void *pFileP, void *mutex, uint32_t timeout, uint32_t file_index, float *mag,
                    uint32_t mag_length, int8_t *phs, uint32_t phs_length, float *frequency) {
    if (pFileM == nullptr || pFileP == nullptr || mag == nullptr || phs == nullptr)
        return ERR_ARGUMENT;
    MutexLock lock(mutex, timeout);
    if (!lock.Locked())
        return ERR_TIMEOUT;
    PixFreqHeader hm{}, hp{};
    if (!ReadPix(H(pFileM), file_index, mag, mag_length, &hm) || !ReadPix(H(pFileP), file_index, phs, phs_length, &hp))
        return ERR_READ;
    if (frequency != nullptr)
        *frequency = hm.frequency;
    return OK;
}

uint8_t ReadPixMag(void *pFileM, void *mutex, uint32_t timeout, uint32_t file_index, float *mag, uint32_t mag_length,
                   float *frequency) {
    if (pFileM == nullptr || mag == nullptr)
        return ERR_ARGUMENT;
    MutexLock lock(mutex, timeout);
    if (!lock.Locked())
        return ERR_TIMEOUT;
    PixFreqHeader hm{};
    if (!ReadPix(H(pFileM), file_index, mag, mag_length, &hm))
        return ERR_READ;
    if (frequency != nullptr)
        *frequency = hm.frequency;
    return OK;
}

uint8_t ClosePix(void *pFile, void *mutex, uint32_t timeout) {
    if (pFile == nullptr)
        return ERR_ARGUMENT;
    MutexLock lock(mutex, timeout);
    if (!lock.Locked())
        return ERR_TIMEOUT;
    CloseFile(H(pFile));
    return OK;
}

void *CreatePix(const char *filename) { return OpenFile(filename, O_RDWR | O_CREAT | O_TRUNC); }
void *OpenPix(const char *filename) { return OpenFile(filename, O_RDWR); }

template <typename T>
uint8_t WriteArray(const char *filename, uint32_t elements, const T *data) {
    if (data == nullptr && elements > 0)
        return ERR_ARGUMENT;
    FileHandle *h = OpenFile(filename, O_RDWR | O_CREAT | O_TRUNC);
    if (h == nullptr)
        return ERR_OPEN;
    bool ok = WriteAt(h->fd, data, (size_t)elements * sizeof(T), 0);
    CloseFile(h);
    return ok ? OK : ERR_WRITE;
}

template <typename T>
uint32_t ArraySize(const char *filename) {
    struct stat st {};
    if (filename == nullptr || ::stat(filename, &st) != 0)
        return 0;
    return (uint32_t)((uint64_t)st.st_size / sizeof(T));
}

template <typename T>
uint8_t ReadArray(const char *filename, uint32_t elements, T *data) {
    if (data == nullptr && elements > 0)
        return ERR_ARGUMENT;
    FileHandle *h = OpenFile(filename, O_RDONLY);
    if (h == nullptr)
        return ERR_OPEN;
    bool ok = elements == 0 || ReadAt(h->fd, data, (size_t)elements * sizeof(T), 0);
    CloseFile(h);
    return ok ? OK : ERR_READ;
}

} // namespace

// ---- motion-basis chunks (MotionBasisAccess) ----
DBA_EXPORT uint8_t PreparePixFreqChunkFiles(uint16_t numFiles, void **chunkMutexArray) {
    if (chunkMutexArray == nullptr && numFiles > 0)
        return ERR_ARGUMENT;
    for (uint16_t i = 0; i < numFiles; i++)
        chunkMutexArray[i] = NewChunkMutex();
    return OK;
}
DBA_EXPORT void *CreatePixFreqChunk(const char *filename) { return CreatePix(filename); }
DBA_EXPORT void *OpenPixFreqChunk(const char *filename, uint16_t /*index*/) { return OpenPix(filename); }
DBA_EXPORT uint8_t AddPixFreq(void *pFileM, void *pFileP, uint32_t file_index, const float *mag_data, uint32_t mag_length,
                              const int8_t *phs_data, uint32_t phs_length, uint32_t freq_index, float frequency) {
    return AddPix(pFileM, pFileP, file_index, mag_data, mag_length, phs_data, phs_length, freq_index, frequency);
}
DBA_EXPORT uint8_t UpdatePixFreq(void *pFileM, void *pFileP, void *chunkMutex, uint32_t timeout, const float *mag_data,
                                 uint32_t mag_length, const int8_t *phs_data, uint32_t phs_length, uint32_t file_index) {
    return UpdatePix(pFileM, pFileP, chunkMutex, timeout, mag_data, mag_length, phs_data, phs_length, file_index);
}
DBA_EXPORT uint8_t ReadPixFreq(void *pFileM, void *pFileP, void *chunkMutex, uint32_t timeout, uint32_t file_index,
                               float *mag_data, uint32_t mag_length, int8_t *phs_data, uint32_t phs_length,
                               float *frequency) {
    return ReadPixBoth(pFileM, pFileP, chunkMutex, timeout, file_index, mag_data, mag_length, phs_data, phs_length,
                       frequency);
}
DBA_EXPORT uint8_t ReadPixFreqMagnitude(void *pFileM, void *chunkMutex, uint32_t timeout, uint32_t file_index,
                                        float *mag_data, uint32_t mag_length, float *frequency) {
    return ReadPixMag(pFileM, chunkMutex, timeout, file_index, mag_data, mag_length, frequency);
}
DBA_EXPORT uint8_t ClosePixFreqChunk(void *pFile, uint16_t /*index*/, void *chunkMutex, uint32_t timeout) {
    return ClosePix(pFile, chunkMutex, timeout);
}

// ---- the same for MotionBasisAccess_Uncal (same record layout) ----
DBA_EXPORT uint8_t PreparePixFreqChunkFiles_Uncal(uint16_t numFiles, void **chunkMutexArray) {
    return PreparePixFreqChunkFiles(numFiles, chunkMutexArray);
}
DBA_EXPORT void *CreatePixFreqChunk_Uncal(const char *filename) { return CreatePix(filename); }
DBA_EXPORT void *OpenPixFreqChunk_Uncal(const char *filename, uint16_t /*index*/) { return OpenPix(filename); }
DBA_EXPORT uint8_t AddPixFreq_Uncal(void *pFileM, void *pFileP, uint32_t file_index, const float *mag_data,
                                    uint32_t mag_length, const int8_t *phs_data, uint32_t phs_length,
                                    uint32_t freq_index, float frequency) {
    return AddPix(pFileM, pFileP, file_index, mag_data, mag_length, phs_data, phs_length, freq_index, frequency);
}
DBA_EXPORT uint8_t UpdatePixFreq_Uncal(void *pFileM, void *pFileP, void *chunkMutex, uint32_t timeout,
                                       const float *mag_data, uint32_t mag_length, const int8_t *phs_data,
                                       uint32_t phs_length, uint32_t file_index) {
    return UpdatePix(pFileM, pFileP, chunkMutex, timeout, mag_data, mag_length, phs_data, phs_length, file_index);
}
DBA_EXPORT uint8_t ReadPixFreq_Uncal(void *pFileM, void *pFileP, void *chunkMutex, uint32_t timeout,
                                     uint32_t file_index, float *mag_data, uint32_t mag_length, int8_t *phs_data,
                                     uint32_t phs_length, float *frequency) {
    return ReadPixBoth(pFileM, pFileP, chunkMutex, timeout, file_index, mag_data, mag_length, phs_data, phs_length,
                       frequency);
}
DBA_EXPORT uint8_t ReadPixFreqMagnitude_Uncal(void *pFileM, void *chunkMutex, uint32_t timeout, uint32_t file_index,
                                              float *mag_data, uint32_t mag_length, float *frequency) {
    return ReadPixMag(pFileM, chunkMutex, timeout, file_index, mag_data, mag_length, frequency);
}
DBA_EXPORT uint8_t ClosePixFreqChunk_Uncal(void *pFile, uint16_t /*index*/, void *chunkMutex, uint32_t timeout) {
    return ClosePix(pFile, chunkMutex, timeout);
}

// ---- block files (BlockFileAccess): block i of length n sits at i * n ----
DBA_EXPORT void *CreateBlockFile(const char *filename) { return OpenFile(filename, O_RDWR | O_CREAT | O_EXCL); }
DBA_EXPORT void *OpenBlockFile(const char *filename) { return OpenFile(filename, O_RDWR); }
DBA_EXPORT uint8_t AddBlockToFile(void *pFile, const uint8_t *block, uint32_t block_length, uint32_t block_index) {
    if (pFile == nullptr || block == nullptr)
        return ERR_ARGUMENT;
    return WriteAt(H(pFile)->fd, block, block_length, (uint64_t)block_index * block_length) ? OK : ERR_WRITE;
}
DBA_EXPORT uint8_t ReadBlockFromFile(void *pFile, uint32_t block_index, uint8_t *block, uint32_t block_length) {
    if (pFile == nullptr || block == nullptr)
        return ERR_ARGUMENT;
    return ReadAt(H(pFile)->fd, block, block_length, (uint64_t)block_index * block_length) ? OK : ERR_READ;
}
DBA_EXPORT uint8_t CloseBlockFile(void *pFile) {
    if (pFile == nullptr)
        return ERR_ARGUMENT;
    CloseFile(H(pFile));
    return OK;
}

// ---- array files (ArrayFileAccess): the raw elements, nothing else ----
DBA_EXPORT uint8_t WriteFloatArrayFile(const char *filename, uint32_t elements, const float *data) {
    return WriteArray(filename, elements, data);
}
DBA_EXPORT uint32_t GetFloatArrayFileSize(const char *filename) { return ArraySize<float>(filename); }
DBA_EXPORT uint8_t ReadFloatArrayFile(const char *filename, uint32_t elements, float *data) {
    return ReadArray(filename, elements, data);
}
DBA_EXPORT uint8_t WriteByteArrayFile(const char *filename, uint32_t elements, const uint8_t *data) {
    return WriteArray(filename, elements, data);
}
DBA_EXPORT uint32_t GetByteArrayFileSize(const char *filename) { return ArraySize<uint8_t>(filename); }
DBA_EXPORT uint8_t ReadByteArrayFile(const char *filename, uint32_t elements, uint8_t *data) {
    return ReadArray(filename, elements, data);
}
