// The recording header file name.quavirex: one HeaderFileInfo (2998 bytes) as the C# side lays
// it out, created, read and updated in place through a header handle.
#include "dbaccess.h"

#include <cstring>
#include <fcntl.h>
#include <sys/stat.h>
#include <unistd.h>

using namespace dba;

namespace {

// Reads the header of an open file. Returns one of the HDR_* status values.
intptr_t ReadHeader(int fd, HeaderFileInfo *fi, const char *wantedVersion) {
    std::memset(fi, 0, sizeof(*fi));
    struct stat st {};
    if (::fstat(fd, &st) != 0 || st.st_size < (off_t)sizeof(fi->fileVersion))
        return HDR_UNKNOWN_VERSION;
    size_t n = st.st_size < (off_t)sizeof(*fi) ? (size_t)st.st_size : sizeof(*fi);
    if (!ReadAt(fd, fi, n, 0))
        return HDR_UNKNOWN_VERSION;
    // A version string looks like "vN.N" and is NUL-terminated within its 5 bytes.
    const char *v = fi->fileVersion;
    bool known = v[0] == 'v' && std::memchr(v, 0, sizeof(fi->fileVersion)) != nullptr;
    for (size_t i = 1; known && v[i] != 0; i++)
        known = (v[i] >= '0' && v[i] <= '9') || v[i] == '.';
    if (!known)
        return HDR_UNKNOWN_VERSION;
    if (wantedVersion != nullptr && std::strncmp(v, wantedVersion, sizeof(fi->fileVersion)) != 0)
        return HDR_UNSUPPORTED_VERSION;
    if (n < sizeof(*fi))
        return HDR_UNSUPPORTED_VERSION;
    return HDR_OK;
}

template <typename T>
uint8_t WriteField(void *pFile, size_t offset, const T &value) {
    auto *h = static_cast<FileHandle *>(pFile);
    if (h == nullptr)
        return ERR_ARGUMENT;
    std::lock_guard<std::mutex> g(h->lock);
    return WriteAt(h->fd, &value, sizeof(T), offset) ? OK : ERR_WRITE;
}

void CopyString(char *dst, size_t size, const char *src) {
    std::memset(dst, 0, size);
    if (src != nullptr)
        std::strncpy(dst, src, size - 1);
}

} // namespace

// Creates name.quavirex holding fi and the chunk directory dirname beside it. Returns the open
// header handle; status receives 0 or a HDR_* error.
DBA_EXPORT void *CreateHeaderFile(const char *filename, HeaderFileInfo fi, const char *dirname, intptr_t *status) {
    intptr_t dummy;
    if (status == nullptr)
        status = &dummy;
    if (dirname != nullptr && !MakeDirs(dirname)) {
        *status = HDR_WRITE_FAILED;
        return nullptr;
    }
    FileHandle *h = OpenFile(filename, O_RDWR | O_CREAT | O_TRUNC);
    if (h == nullptr) {
        *status = HDR_NOT_FOUND;
        return nullptr;
    }
    if (!WriteAt(h->fd, &fi, sizeof(fi), 0)) {
        CloseFile(h);
        *status = HDR_WRITE_FAILED;
        return nullptr;
    }
    *status = HDR_OK;
    return h;
}

// Reads name.quavirex into the caller's HeaderFileInfo buffer and keeps the file open for the
// update calls. status: 0 ok, 1 not a known header version, 2 another version than fileVersion,
// 4 file not found.
DBA_EXPORT void *ReadHeaderFile(const char *filename, HeaderFileInfo *pHeaderFileInfo, const char *fileVersion,
                                intptr_t *status) {
    intptr_t dummy;
    if (status == nullptr)
        status = &dummy;
    FileHandle *h = OpenFile(filename, O_RDWR);
    if (h == nullptr)
        h = OpenFile(filename, O_RDONLY);
    if (h == nullptr) {
        *status = HDR_NOT_FOUND;
        return nullptr;
    }
    HeaderFileInfo fi;
    *status = ReadHeader(h->fd, &fi, fileVersion);
    if (pHeaderFileInfo != nullptr)
        std::memcpy(pHeaderFileInfo, &fi, sizeof(fi));
    return h;
}

DBA_EXPORT uint8_t CloseHeaderFile(void *pFile) {
    if (pFile == nullptr)
        return ERR_ARGUMENT;
    CloseFile(static_cast<FileHandle *>(pFile));
    return OK;
}

// Sets the total frame count once a recording is complete.
DBA_EXPORT uint8_t UpdateHeaderFile(void *pFile, uint32_t num_images) {
    return WriteField(pFile, offsetof(HeaderFileInfo, totalNumImages), num_images);
}

// Sets the stereo overlap rectangle (4 values: x, y, width, height).
DBA_EXPORT uint8_t Update3DHeaderFile(void *pFile, const uint32_t *stOlap) {
    if (stOlap == nullptr)
        return ERR_ARGUMENT;
    uint32_t v[4];
    std::memcpy(v, stOlap, sizeof(v));
    return WriteField(pFile, offsetof(HeaderFileInfo, stOlapRonL), v);
}

DBA_EXPORT uint8_t UpdateHeaderFileStructVersion(void *pFile, uint32_t structVersion) {
    return WriteField(pFile, offsetof(HeaderFileInfo, structVersion), (uint16_t)structVersion);
}

DBA_EXPORT uint8_t UpdateHeaderCapFileInfo(void *pFile, uint8_t capFormat, uint8_t capFileLocation) {
    uint8_t v[2] = {capFormat, capFileLocation};
    static_assert(offsetof(HeaderFileInfo, capFileLocation) == offsetof(HeaderFileInfo, capFormat) + 1, "adjacent");
    return WriteField(pFile, offsetof(HeaderFileInfo, capFormat), v);
}

DBA_EXPORT uint8_t UpdateHeaderFileAcquisitionDevice(void *pFile, uint32_t acqDevice) {
    return WriteField(pFile, offsetof(HeaderFileInfo, acquisitionDevice), (int32_t)acqDevice);
}

// Rewrites the editable recording properties. A negative brightness leaves both brightness
// fields as they are.
DBA_EXPORT uint8_t UpdateHeaderFileProperties(void *pFile, double focalLength, double distance, const char *description,
                                              int32_t appliedOrientation, uint16_t newWidth, uint16_t newHeight,
                                              int32_t format, double actualFramerate, double assetSpeed,
                                              uint32_t preTriggerFrames, double prevFocalLength, double prevDistance,
                                              double prevSpeed, uint8_t varFramerate, uint8_t changedFlD,
                                              uint8_t distanceCalculated, double brightness) {
    auto *h = static_cast<FileHandle *>(pFile);
    if (h == nullptr)
        return ERR_ARGUMENT;
    std::lock_guard<std::mutex> g(h->lock);
    HeaderFileInfo fi;
    if (!ReadAt(h->fd, &fi, sizeof(fi), 0))
        return ERR_READ;
    fi.focalLength = focalLength;
    fi.distance = distance;
    CopyString(fi.userDesc, sizeof(fi.userDesc), description);
    fi.frameOrientationApplied = appliedOrientation;
    fi.imageWidth = newWidth;
    fi.imageHeight = newHeight;
    fi.imageFormat = format;
    fi.actualFramerate = actualFramerate;
    fi.assetSpeed = assetSpeed;
    fi.preTriggerImages = preTriggerFrames;
    fi.prevFocalLength = prevFocalLength;
    fi.prevDistance = prevDistance;
    fi.prevSpeed = prevSpeed;
    fi.varFramerate = varFramerate;
    fi.changedVals = changedFlD;
    fi.distanceCalculated = distanceCalculated;
    if (brightness >= 0.0) {
        fi.dBrightness = brightness;
        fi.brightness = (uint16_t)(brightness + 0.5);
    }
    return WriteAt(h->fd, &fi, sizeof(fi), 0) ? OK : ERR_WRITE;
}

// Returns the acquisition type stored in the header of filename (fi and dirname are not
// used); status as for ReadHeaderFile.
DBA_EXPORT uint16_t GetRecordingType(const char *filename, HeaderFileInfo /*fi*/, const char * /*dirname*/,
                                     intptr_t *status) {
    intptr_t dummy;
    if (status == nullptr)
        status = &dummy;
    FileHandle *h = OpenFile(filename, O_RDONLY);
    if (h == nullptr) {
        *status = HDR_NOT_FOUND;
        return 0;
    }
    HeaderFileInfo hdr;
    *status = ReadHeader(h->fd, &hdr, nullptr);
    CloseFile(h);
    return *status == HDR_OK ? (uint16_t)hdr.acquisitionType : 0;
}
