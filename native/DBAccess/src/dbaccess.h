// DBAccess: the product's native recording-file library (recording header, chunk files of
// frames, reference frames, single-file CAP recordings, motion-basis chunks, array and block
// files, pixel conversions, MP4 import/export). Written from the C# declarations in
// 017_ImageAccess (DBAccessInvoke.cs and the other DllImports) and 027_LorraRex
// (ConvertImageInvoke.cs), and from their callers.
//
// All exports are plain C (cdecl). Handles returned to C# are pointers to the objects below.
#pragma once

#include <cstddef>
#include <cstdint>
#include <mutex>
#include <string>

#define DBA_EXPORT extern "C" __attribute__((visibility("default")))

namespace dba {

// Status bytes returned by the frame, chunk and array calls (0 means success).
enum : uint8_t {
    OK = 0,
    ERR_ARGUMENT = 1,      // null handle or buffer, bad size
    ERR_TIMEOUT = 2,       // the chunk mutex could not be taken in time
    ERR_READ = 3,          // record not in the file or short read
    ERR_WRITE = 4,         // write failed
    ERR_OPEN = 5,          // file could not be opened or created
    ERR_VERSION = 6,       // version string does not match
    ERR_UNSUPPORTED = 0xFF // format not handled
};

// Status values written by CreateHeaderFile / ReadHeaderFile / GetRecordingType (the codes
// ImageFileAccess.OpenImageFile passes on: 1 unknown version, 2 unsupported version,
// 4 not found).
enum : intptr_t {
    HDR_OK = 0,
    HDR_UNKNOWN_VERSION = 1,
    HDR_UNSUPPORTED_VERSION = 2,
    HDR_NOT_FOUND = 4,
    HDR_WRITE_FAILED = 6,
};

#pragma pack(push, 1)
// One applied filter (FilterDefStruct.cs): 12 bytes.
struct FilterDef {
    int32_t filterType;
    float lowCutoff;
    float highCutoff;
};

// The recording header, byte for byte as HeaderFileInfo.cs lays it out with
// StructLayout(Sequential, Pack = 1): ByValTStr strings are ANSI char arrays, enums are int32,
// Guid is 16 bytes. The header file name.quavirex holds exactly this struct.
struct HeaderFileInfo {
    char fileVersion[5];
    char userDesc[151];
    double focalLength;
    double distance;
    int32_t distanceUnits;
    uint16_t imageWidth;
    uint16_t imageHeight;
    int32_t imageFormat;
    double framerate;
    double gain;
    double shutter;
    char driverName[70];
    char firmwareBuildTime[30];
    char firmwareVersion[12];
    uint32_t iidcVersion;
    char modelName[60];
    char sensorInfo[60];
    char sensorResolution[16];
    uint32_t serialNumber;
    uint32_t numImagesEachFile;
    uint32_t totalNumImages;
    uint8_t demoFile;
    int32_t lightingType;
    int32_t acquisitionMode;
    uint16_t brightness;
    double lineFreq;
    char collectedFileVersion[5];
    uint8_t stabilized;
    uint8_t filterCount;
    FilterDef appliedFilters[100];
    uint8_t recordingID[16];
    uint8_t orignalRecordingID[16];
    uint8_t parentRecordingID[16];
    int32_t frameOrientationRequested;
    int32_t frameOrientationApplied;
    uint16_t imageLeft;
    uint16_t imageTop;
    double fmax;
    int32_t acquisitionType;
    double actualFramerate;
    char serialNumberString[24];
    int32_t analogGain;
    int32_t binning;
    double assetSpeed;
    double strobeFreq;
    double strobeCycles;
    double degPerFrame;
    double dBrightness;
    int32_t acquisitionDevice;
    uint32_t preTriggerImages;
    double prevFocalLength;
    double prevDistance;
    double secPerFrame;
    int32_t frameTimeUnit;
    uint32_t ltmDuration;
    uint8_t varFramerate;
    uint8_t stMasterIdx;
    double efsShutterMin;
    char stSerialNumberString[24];
    double stBaseline;
    uint32_t stOlapRonL[4];
    int32_t eLensType;
    float eLensAperture;
    float eLensFocus;
    float eLensZoom;
    double timerDelay;
    char eLensModel[32];
    uint16_t structVersion;
    uint8_t capFormat;
    uint8_t capFileLocation;
    uint32_t spare_uint32;
    double spare_doubles[3];
    float spare_floats2[8];
    double spare_doubles2[8];
    double prevSpeed;
    uint8_t stLeftIdx;
    uint8_t changedVals;
    uint8_t distanceCalculated;
    uint8_t spareBytes[855];
};

// Reference (median) file header, ReferenceFileInfo.cs: 13 bytes.
struct ReferenceFileInfo {
    char file_version[5];
    uint32_t start_frame;
    uint32_t end_frame;
};
#pragma pack(pop)

static_assert(sizeof(FilterDef) == 12, "FilterDefStruct is 12 bytes");
static_assert(sizeof(HeaderFileInfo) == 2998, "HeaderFileInfo is 2998 bytes under Mono");
static_assert(offsetof(HeaderFileInfo, numImagesEachFile) == 464, "layout");
static_assert(offsetof(HeaderFileInfo, totalNumImages) == 468, "layout");
static_assert(offsetof(HeaderFileInfo, appliedFilters) == 498, "layout");
static_assert(offsetof(HeaderFileInfo, acquisitionType) == 1766, "layout");
static_assert(offsetof(HeaderFileInfo, stOlapRonL) == 1932, "layout");
static_assert(offsetof(HeaderFileInfo, structVersion) == 2004, "layout");
static_assert(offsetof(HeaderFileInfo, spareBytes) == 2143, "layout");
static_assert(sizeof(ReferenceFileInfo) == 13, "ReferenceFileInfo is 13 bytes");

// Per-frame record header in a chunk file (IMAGE_HEADER_LENGTH = 16), followed by the pixels.
#pragma pack(push, 1)
struct FrameHeader {
    uint32_t imageIndex;
    int64_t timeStamp;     // unix seconds
    uint32_t microSeconds;
};
// Per-record header in a motion-basis chunk (PIXFREQ_HEADER_LENGTH = 8).
struct PixFreqHeader {
    uint32_t freqIndex;
    float frequency;
};
#pragma pack(pop)
static_assert(sizeof(FrameHeader) == 16, "IMAGE_HEADER_LENGTH");
static_assert(sizeof(PixFreqHeader) == 8, "PIXFREQ_HEADER_LENGTH");

// An open file (chunk, pix-freq chunk, block file, header file).
struct FileHandle {
    int fd = -1;
    std::string path;
    std::mutex lock; // serialises appends on this handle
};

FileHandle *OpenFile(const char *path, int flags);
void CloseFile(FileHandle *h);
bool ReadAt(int fd, void *buf, size_t len, uint64_t off);
bool WriteAt(int fd, const void *buf, size_t len, uint64_t off);
bool MakeDirs(const std::string &dir);

// The chunk mutexes handed out by PrepareChunkFiles: taken with a timeout in milliseconds.
// A null mutex means "no locking".
class MutexLock {
public:
    MutexLock(void *mutex, uint32_t timeoutMs);
    ~MutexLock();
    bool Locked() const { return locked_; }
private:
    void *mutex_;
    bool locked_;
};
void *NewChunkMutex();

// The product's 12-bit packing: two pixels in three bytes,
// byte0 = P0[11:4], byte1 = P0[3:0] << 4 | P1[3:0], byte2 = P1[11:4]
// (as RotationUtility in 026 reads it). Pixels run on continuously across rows.
inline uint16_t Get12(const uint8_t *packed, size_t p) {
    const uint8_t *b = packed + (p / 2) * 3;
    if ((p & 1) == 0)
        return (uint16_t)((b[0] << 4) | (b[1] >> 4));
    return (uint16_t)((b[2] << 4) | (b[1] & 0x0F));
}
inline void Put12(uint8_t *packed, size_t p, uint16_t v) {
    uint8_t *b = packed + (p / 2) * 3;
    v &= 0x0FFF;
    if ((p & 1) == 0) {
        b[0] = (uint8_t)(v >> 4);
        b[1] = (uint8_t)((b[1] & 0x0F) | ((v & 0x0F) << 4));
    } else {
        b[2] = (uint8_t)(v >> 4);
        b[1] = (uint8_t)((b[1] & 0xF0) | (v & 0x0F));
    }
}
// Bytes taken by n pixels of a frame in the given enImageFormat (0 = 8-bit, 1 = 12-bit packed,
// 2 = 16-bit).
inline uint64_t FormatBytes(uint64_t pixels, uint32_t format) {
    switch (format) {
    case 0: return pixels;
    case 1: return (pixels * 3 + 1) / 2;
    case 2: return pixels * 2;
    default: return 0;
    }
}

// Copies the region (x, y, dimX, dimY) of a frame in `format` into `out`, whose rows are dimX
// rounded up to a multiple of 4 pixels (the caller's padded width), in the same format.
uint8_t ExtractRegion(const uint8_t *frame, uint64_t frameBytes, uint32_t imageWidth, uint32_t format,
                      uint32_t x, uint32_t y, uint32_t dimX, uint32_t dimY, uint8_t *out, uint64_t firstPixel);

} // namespace dba
