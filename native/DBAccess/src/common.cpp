// File helpers, chunk mutexes and region extraction shared by the DBAccess entry points.
#include "dbaccess.h"

#include <cerrno>
#include <chrono>
#include <cstring>
#include <fcntl.h>
#include <mutex>
#include <sys/stat.h>
#include <unistd.h>

namespace dba {

FileHandle *OpenFile(const char *path, int flags) {
    if (path == nullptr)
        return nullptr;
    int fd = ::open(path, flags | O_CLOEXEC, 0644);
    if (fd < 0)
        return nullptr;
    auto *h = new FileHandle();
    h->fd = fd;
    h->path = path;
    return h;
}

void CloseFile(FileHandle *h) {
    if (h == nullptr)
        return;
    if (h->fd >= 0)
        ::close(h->fd);
    delete h;
}

bool ReadAt(int fd, void *buf, size_t len, uint64_t off) {
    auto *p = static_cast<uint8_t *>(buf);
    while (len > 0) {
        ssize_t n = ::pread(fd, p, len, (off_t)off);
        if (n < 0 && errno == EINTR)
            continue;
        if (n <= 0)
            return false;
        p += n;
        len -= (size_t)n;
        off += (uint64_t)n;
    }
    return true;
}

bool WriteAt(int fd, const void *buf, size_t len, uint64_t off) {
    auto *p = static_cast<const uint8_t *>(buf);
    while (len > 0) {
        ssize_t n = ::pwrite(fd, p, len, (off_t)off);
        if (n < 0 && errno == EINTR)
            continue;
        if (n <= 0)
            return false;
        p += n;
        len -= (size_t)n;
        off += (uint64_t)n;
    }
    return true;
}

bool MakeDirs(const std::string &dir) {
    if (dir.empty())
        return true;
    std::string cur;
    size_t pos = 0;
    while (pos != std::string::npos) {
        pos = dir.find('/', pos + 1);
        cur = dir.substr(0, pos);
        if (cur.empty())
            continue;
        if (::mkdir(cur.c_str(), 0755) != 0 && errno != EEXIST)
            return false;
    }
    struct stat st {};
    return ::stat(dir.c_str(), &st) == 0 && S_ISDIR(st.st_mode);
}

void *NewChunkMutex() { return new std::timed_mutex(); }

MutexLock::MutexLock(void *mutex, uint32_t timeoutMs) : mutex_(mutex), locked_(true) {
    if (mutex_ != nullptr)
        locked_ = static_cast<std::timed_mutex *>(mutex_)->try_lock_for(std::chrono::milliseconds(timeoutMs));
}

MutexLock::~MutexLock() {
    if (mutex_ != nullptr && locked_)
        static_cast<std::timed_mutex *>(mutex_)->unlock();
}

uint8_t ExtractRegion(const uint8_t *buf, uint64_t bufBytes, uint32_t imageWidth, uint32_t format,
                      uint32_t x, uint32_t y, uint32_t dimX, uint32_t dimY, uint8_t *out, uint64_t firstPixel) {
    if (buf == nullptr || out == nullptr || imageWidth == 0 || x + dimX > imageWidth)
        return ERR_ARGUMENT;
    const uint32_t outW = (dimX + 3) / 4 * 4;
    const uint64_t outRow = FormatBytes(outW, format);
    if (outRow == 0 && dimX != 0)
        return ERR_UNSUPPORTED;
    std::memset(out, 0, (size_t)(outRow * dimY));
    for (uint32_t r = 0; r < dimY; r++) {
        const uint64_t p0 = (uint64_t)(y + r) * imageWidth + x - firstPixel;
        if (FormatBytes(p0 + dimX, format) > bufBytes)
            return ERR_READ;
        uint8_t *dst = out + r * outRow;
        switch (format) {
        case 0:
            std::memcpy(dst, buf + p0, dimX);
            break;
        case 2:
            std::memcpy(dst, buf + p0 * 2, (size_t)dimX * 2);
            break;
        case 1:
            if ((p0 & 1) == 0) {
                std::memcpy(dst, buf + p0 / 2 * 3, (size_t)FormatBytes(dimX, 1));
                if (dimX & 1) // drop the neighbour's nibble in the last half-filled triple
                    dst[(dimX / 2) * 3 + 1] &= 0xF0, dst[(dimX / 2) * 3 + 2] = 0;
            } else {
                for (uint32_t c = 0; c < dimX; c++)
                    Put12(dst, c, Get12(buf, p0 + c));
            }
            break;
        default:
            return ERR_UNSUPPORTED;
        }
    }
    return OK;
}

} // namespace dba
