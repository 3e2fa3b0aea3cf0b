// Modal data files (004 RecordingViewer ModalFileAccess, Z_* calls): one tach channel (uint32
// samples), up to 5 DAQ channels and up to 128 ROI channels (double samples).
//
// Layout: the 560-byte ModalHeader (Constants.cs, Pack = 1) at offset 0, then channel blocks
// appended in write order, each a ChannelBlock (kind 0 tach / 1 DAQ / 2 ROI, channel index,
// sample count) followed by its samples. A channel written again is appended again; the last
// block of a channel is the one read. The header's counts are rewritten on every write.
#include "dbaccess.h"

#include <cstring>
#include <fcntl.h>
#include <map>
#include <sys/stat.h>
#include <utility>

using namespace dba;

namespace {

#pragma pack(push, 1)
struct ModalHeader {
    double frameRate;
    double daqSampleRate;
    int32_t numDaqWaveform;
    int32_t numRoiWaveform;
    int32_t tachWaveformSamples;
    int32_t daqWaveformSamples[5];
    int32_t roiWaveformSamples[128];
};
struct ChannelBlock {
    int32_t kind;
    int32_t channel;
    int32_t numSamples;
};
#pragma pack(pop)
static_assert(sizeof(ModalHeader) == 560, "ModalHeader is 560 bytes");

enum { TACH = 0, DAQ = 1, ROI = 2 };

struct ModalFile {
    FileHandle *file = nullptr;
    ModalHeader hdr{};
    std::map<std::pair<int, int>, uint64_t> data; // (kind, channel) -> offset of its samples
};

ModalFile *Load(FileHandle *f) {
    auto *m = new ModalFile();
    m->file = f;
    struct stat st {};
    if (!ReadAt(f->fd, &m->hdr, sizeof(m->hdr), 0) || ::fstat(f->fd, &st) != 0) {
        CloseFile(f);
        delete m;
        return nullptr;
    }
    uint64_t off = sizeof(ModalHeader);
    ChannelBlock b;
    while (off + sizeof(b) <= (uint64_t)st.st_size && ReadAt(f->fd, &b, sizeof(b), off)) {
        off += sizeof(b);
        m->data[{b.kind, b.channel}] = off;
        off += (uint64_t)b.numSamples * (b.kind == TACH ? 4 : 8);
    }
    return m;
}

int Write(void *pFile, int kind, int channel, int numSamples, const void *samples, size_t size) {
    auto *m = static_cast<ModalFile *>(pFile);
    if (m == nullptr || samples == nullptr || numSamples < 0 || channel < 0 ||
        (kind == DAQ && channel >= 5) || (kind == ROI && channel >= 128))
        return ERR_ARGUMENT;
    std::lock_guard<std::mutex> g(m->file->lock);
    struct stat st {};
    if (::fstat(m->file->fd, &st) != 0)
        return ERR_WRITE;
    ChannelBlock b{kind, channel, numSamples};
    const uint64_t off = (uint64_t)st.st_size;
    if (!WriteAt(m->file->fd, &b, sizeof(b), off) ||
        !WriteAt(m->file->fd, samples, (size_t)numSamples * size, off + sizeof(b)))
        return ERR_WRITE;
    bool added = m->data.find({kind, channel}) == m->data.end();
    m->data[{kind, channel}] = off + sizeof(b);
    if (kind == TACH)
        m->hdr.tachWaveformSamples = numSamples;
    else if (kind == DAQ)
        m->hdr.daqWaveformSamples[channel] = numSamples, m->hdr.numDaqWaveform += added ? 1 : 0;
    else
        m->hdr.roiWaveformSamples[channel] = numSamples, m->hdr.numRoiWaveform += added ? 1 : 0;
    return WriteAt(m->file->fd, &m->hdr, sizeof(m->hdr), 0) ? OK : ERR_WRITE;
}

// Copies the channel's samples to pData and points *numSamples at its sample count in the
// handle's header (valid until the file is closed).
int Read(void *pFile, int kind, int channel, int32_t **numSamples, void *pData, size_t size) {
    auto *m = static_cast<ModalFile *>(pFile);
    if (m == nullptr || pData == nullptr || channel < 0 || (kind == DAQ && channel >= 5) || (kind == ROI && channel >= 128))
        return ERR_ARGUMENT;
    auto it = m->data.find({kind, channel});
    if (it == m->data.end())
        return ERR_READ;
    int32_t *count = kind == TACH ? &m->hdr.tachWaveformSamples
                     : kind == DAQ ? &m->hdr.daqWaveformSamples[channel]
                                   : &m->hdr.roiWaveformSamples[channel];
    if (numSamples != nullptr)
        *numSamples = count;
    return ReadAt(m->file->fd, pData, (size_t)*count * size, it->second) ? OK : ERR_READ;
}

} // namespace

DBA_EXPORT void *Z_CreateModalFile(const char *filename, double frameRate, double daqRate) {
    FileHandle *f = OpenFile(filename, O_RDWR | O_CREAT | O_TRUNC);
    if (f == nullptr)
        return nullptr;
    ModalHeader hdr{};
    hdr.frameRate = frameRate;
    hdr.daqSampleRate = daqRate;
    if (!WriteAt(f->fd, &hdr, sizeof(hdr), 0)) {
        CloseFile(f);
        return nullptr;
    }
    return Load(f);
}

// Opens an existing modal file and copies its header to pHeader.
DBA_EXPORT void *Z_OpenModalFile(const char *filename, void *pHeader) {
    FileHandle *f = OpenFile(filename, O_RDWR);
    if (f == nullptr)
        return nullptr;
    ModalFile *m = Load(f);
    if (m != nullptr && pHeader != nullptr)
        std::memcpy(pHeader, &m->hdr, sizeof(m->hdr));
    return m;
}

DBA_EXPORT int Z_CloseModalFile(void *pFile) {
    auto *m = static_cast<ModalFile *>(pFile);
    if (m == nullptr)
        return ERR_ARGUMENT;
    CloseFile(m->file);
    delete m;
    return OK;
}

DBA_EXPORT int Z_WriteTachChannel(void *pFile, int numSamples, const uint32_t *pData) {
    return Write(pFile, TACH, 0, numSamples, pData, 4);
}
DBA_EXPORT int Z_WriteDaqChannel(void *pFile, int32_t chanIdx, int32_t numSamples, const double *pData) {
    return Write(pFile, DAQ, chanIdx, numSamples, pData, 8);
}
DBA_EXPORT int Z_WriteRoiChannel(void *pFile, int32_t chanIdx, int32_t numSamples, const double *pData) {
    return Write(pFile, ROI, chanIdx, numSamples, pData, 8);
}
DBA_EXPORT int Z_ReadTachChannel(void *pFile, int32_t **numSamples, uint32_t *pData) {
    return Read(pFile, TACH, 0, numSamples, pData, 4);
}
DBA_EXPORT int Z_ReadDaqChannel(void *pFile, int32_t chanIdx, int32_t **numSamples, double *pData) {
    return Read(pFile, DAQ, chanIdx, numSamples, pData, 8);
}
DBA_EXPORT int Z_ReadRoiChannel(void *pFile, int32_t chanIdx, int32_t **numSamples, double *pData) {
    return Read(pFile, ROI, chanIdx, numSamples, pData, 8);
}
