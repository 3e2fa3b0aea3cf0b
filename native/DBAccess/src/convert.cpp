// Pixel conversions called by 027 LorraRex (ConvertImageInvoke.cs), under both the Linux and
// the Windows entry names.
//
// Working scale: 16-bit "data" words carry 12-bit values (0..4095), as the processing code
// clamps and shifts them (AmplificationUtility, Flicker, FabricateProcessing). So 8-bit data
// widens by << 4, 12-bit unpacks as is, and data words narrow to 8 bits by >> 4. TIFF words use
// the full 16-bit range (SpeedFind.ConvertTiff shifts 12-bit data up by 4 before saving), so
// they narrow by >> 4 to 12 bits and by >> 8 to 8 bits. "16-bit upper" words carry the 12 bits
// in their top bits.
//
// Packed 12-bit is the product's layout (dbaccess.h: Put12/Get12). Every call returns 0.
#include "dbaccess.h"

using namespace dba;

namespace {

inline uint16_t Clamp12(uint32_t v) { return (uint16_t)(v > 0x0FFF ? 0x0FFF : v); }
inline uint8_t Clamp8(uint32_t v) { return (uint8_t)(v > 0xFF ? 0xFF : v); }
inline uint16_t Word(const uint8_t *b, size_t i) { return (uint16_t)(b[2 * i] | (b[2 * i + 1] << 8)); }

// Pixels held by n packed 12-bit bytes (a trailing 2-byte remainder holds one more pixel).
inline size_t Pixels12(uint32_t nBytes12) { return (size_t)nBytes12 / 3 * 2 + (nBytes12 % 3 >= 2 ? 1 : 0); }

uint8_t Pack12(size_t n, uint8_t *bytes12, uint16_t (*value)(const void *, size_t), const void *src) {
    if (bytes12 == nullptr || (src == nullptr && n > 0))
        return ERR_ARGUMENT;
    for (size_t i = 0; i < n; i++) {
        if ((i & 1) == 0)
            bytes12[i / 2 * 3 + 1] = 0;
        Put12(bytes12, i, value(src, i));
    }
    return OK;
}

uint8_t Unpack12(const uint8_t *bytes12, uint32_t nBytes12, uint16_t *words16) {
    if ((bytes12 == nullptr || words16 == nullptr) && nBytes12 > 0)
        return ERR_ARGUMENT;
    const size_t n = Pixels12(nBytes12);
    for (size_t i = 0; i < n; i++)
        words16[i] = Get12(bytes12, i);
    return OK;
}

uint8_t Twelve8(const uint8_t *bytes12, uint32_t nBytes12, uint8_t *bytes8) {
    if ((bytes12 == nullptr || bytes8 == nullptr) && nBytes12 > 0)
        return ERR_ARGUMENT;
    const size_t n = Pixels12(nBytes12);
    for (size_t i = 0; i < n; i++)
        bytes8[i] = (uint8_t)(Get12(bytes12, i) >> 4);
    return OK;
}

uint8_t Sixteen8(const uint8_t *bytes16, uint32_t nBytes, uint8_t *bytes8) {
    if ((bytes16 == nullptr || bytes8 == nullptr) && nBytes > 0)
        return ERR_ARGUMENT;
    for (size_t i = 0; i < nBytes / 2; i++)
        bytes8[i] = Clamp8(Word(bytes16, i) >> 4);
    return OK;
}

uint8_t Eight16(const uint8_t *bytes8, uint32_t nBytes, uint16_t *words16) {
    if ((bytes8 == nullptr || words16 == nullptr) && nBytes > 0)
        return ERR_ARGUMENT;
    for (size_t i = 0; i < nBytes; i++)
        words16[i] = (uint16_t)(bytes8[i] << 4);
    return OK;
}

// Basler Mono12p: byte0 = P0[7:0], byte1 = P1[3:0] << 4 | P0[11:8], byte2 = P1[11:4].
uint8_t Basler12(const uint8_t *src, uint32_t n, uint8_t *dst) {
    if ((src == nullptr || dst == nullptr) && n > 0)
        return ERR_ARGUMENT;
    for (size_t i = 0; i + 3 <= n; i += 3) {
        uint16_t p0 = (uint16_t)(src[i] | ((src[i + 1] & 0x0F) << 8));
        uint16_t p1 = (uint16_t)((src[i + 2] << 4) | (src[i + 1] >> 4));
        dst[i] = (uint8_t)(p0 >> 4);
        dst[i + 1] = (uint8_t)(((p0 & 0x0F) << 4) | (p1 & 0x0F));
        dst[i + 2] = (uint8_t)(p1 >> 4);
    }
    return OK;
}

// PixeLINK MONO12_PACKED: byte0 = P0[11:4], byte1 = P1[3:0] << 4 | P0[3:0], byte2 = P1[11:4];
// only the two nibbles of the middle byte trade places.
uint8_t Pixelink12(const uint8_t *src, uint32_t n, uint8_t *dst) {
    if ((src == nullptr || dst == nullptr) && n > 0)
        return ERR_ARGUMENT;
    for (size_t i = 0; i + 3 <= n; i += 3) {
        dst[i] = src[i];
        dst[i + 1] = (uint8_t)((src[i + 1] << 4) | (src[i + 1] >> 4));
        dst[i + 2] = src[i + 2];
    }
    return OK;
}

uint8_t Roi12(const uint8_t *bytes12, uint32_t imgW, uint32_t imgH, uint32_t x, uint32_t y, uint32_t w, uint32_t h,
              uint16_t *out) {
    if (bytes12 == nullptr || out == nullptr || x + w > imgW || y + h > imgH)
        return ERR_ARGUMENT;
    for (uint32_t r = 0; r < h; r++)
        for (uint32_t c = 0; c < w; c++)
            out[(size_t)r * w + c] = Get12(bytes12, (size_t)(y + r) * imgW + x + c);
    return OK;
}

uint8_t Roi8(const uint8_t *bytes8, uint32_t imgW, uint32_t imgH, uint32_t x, uint32_t y, uint32_t w, uint32_t h,
             uint16_t *out) {
    if (bytes8 == nullptr || out == nullptr || x + w > imgW || y + h > imgH)
        return ERR_ARGUMENT;
    for (uint32_t r = 0; r < h; r++)
        for (uint32_t c = 0; c < w; c++)
            out[(size_t)r * w + c] = (uint16_t)(bytes8[(size_t)(y + r) * imgW + x + c] << 4);
    return OK;
}

uint16_t UpperValue(const void *src, size_t i) { return (uint16_t)(Word(static_cast<const uint8_t *>(src), i) >> 4); }
uint16_t DataValue(const void *src, size_t i) { return Clamp12(static_cast<const uint16_t *>(src)[i]); }
uint16_t TiffValue(const void *src, size_t i) { return (uint16_t)(static_cast<const uint16_t *>(src)[i] >> 4); }

} // namespace

// ---- Linux names (ConvertImageInvokeLinux) ----
DBA_EXPORT uint8_t ConvertBytes16bitUpperTo12bit(const uint8_t *bytes16, uint32_t nBytes16, uint8_t *bytes12) {
    return Pack12(nBytes16 / 2, bytes12, UpperValue, bytes16);
}
DBA_EXPORT uint8_t Data12BitTo16Bit(const uint8_t *bytes12, uint32_t nBytes12, uint16_t *words16) {
    return Unpack12(bytes12, nBytes12, words16);
}
DBA_EXPORT uint8_t Data12BitTo8Bit(const uint8_t *bytes12, uint32_t nBytes12, uint8_t *bytes8) {
    return Twelve8(bytes12, nBytes12, bytes8);
}
DBA_EXPORT uint8_t Data16BitTo12Bit(const uint16_t *words16, uint32_t nWords16, uint8_t *bytes12) {
    return Pack12(nWords16, bytes12, DataValue, words16);
}
DBA_EXPORT uint8_t Data16BitTo8Bit(const uint8_t *bytes16, uint32_t nBytes, uint8_t *bytes8) {
    return Sixteen8(bytes16, nBytes, bytes8);
}
DBA_EXPORT uint8_t Data8BitTo16Bit(const uint8_t *bytes8, uint32_t nBytes, uint16_t *words16) {
    return Eight16(bytes8, nBytes, words16);
}

// ---- Windows names (ConvertImageInvokeWindows) ----
DBA_EXPORT uint8_t ConvertBytes16BitUpperTo12Bit(const uint8_t *bytes16, uint32_t nBytes16, uint8_t *bytes12) {
    return Pack12(nBytes16 / 2, bytes12, UpperValue, bytes16);
}
DBA_EXPORT uint8_t ConvertImageData12BitTo16Bit(const uint8_t *bytes12, uint32_t nBytes12, uint16_t *words16) {
    return Unpack12(bytes12, nBytes12, words16);
}
DBA_EXPORT uint8_t ConvertImageData12BitTo8Bit(const uint8_t *bytes12, uint32_t nBytes12, uint8_t *bytes8) {
    return Twelve8(bytes12, nBytes12, bytes8);
}
DBA_EXPORT uint8_t ConvertImageData16BitTo12Bit(const uint16_t *words16, uint32_t nWords16, uint8_t *bytes12) {
    return Pack12(nWords16, bytes12, DataValue, words16);
}
DBA_EXPORT uint8_t ConvertImageData16BitTo8Bit(const uint8_t *bytes16, uint32_t nBytes, uint8_t *bytes8) {
    return Sixteen8(bytes16, nBytes, bytes8);
}
DBA_EXPORT uint8_t ConvertImageData8BitTo16Bit(const uint8_t *bytes8, uint32_t nBytes, uint16_t *words16) {
    return Eight16(bytes8, nBytes, words16);
}

// ---- names shared by both classes ----
DBA_EXPORT uint8_t ConvertImageDataBasler12BitTo12Bit(const uint8_t *bytes12, uint32_t nBytes12, uint8_t *pgBytes12) {
    return Basler12(bytes12, nBytes12, pgBytes12);
}
DBA_EXPORT uint8_t ConvertImageDataPixelink12BitTo12Bit(const uint8_t *bytes12, uint32_t nBytes12, uint8_t *pgBytes12) {
    return Pixelink12(bytes12, nBytes12, pgBytes12);
}
// The same buffer seen with another element type: no memory is allocated, the caller keeps
// owning it.
DBA_EXPORT uint8_t *ConvertPointer16BitTo8Bit(uint16_t *ptr) { return reinterpret_cast<uint8_t *>(ptr); }
DBA_EXPORT uint16_t *ConvertPointer8BitTo16Bit(uint8_t *ptr) { return reinterpret_cast<uint16_t *>(ptr); }
DBA_EXPORT uint8_t ConvertTiffData16BitTo12Bit(const uint16_t *words16, uint32_t nWords16, uint8_t *bytes12) {
    return Pack12(nWords16, bytes12, TiffValue, words16);
}
DBA_EXPORT uint8_t ConvertTiffData16BitTo8Bit(const uint16_t *words16, uint32_t nWords16, uint8_t *bytes8) {
    if ((words16 == nullptr || bytes8 == nullptr) && nWords16 > 0)
        return ERR_ARGUMENT;
    for (size_t i = 0; i < nWords16; i++)
        bytes8[i] = (uint8_t)(words16[i] >> 8);
    return OK;
}
DBA_EXPORT uint8_t Roi16BitFromImageData12Bit(const uint8_t *bytes12, uint32_t imgW, uint32_t imgH, uint32_t roiX,
                                              uint32_t roiY, uint32_t roiW, uint32_t roiH, uint16_t *words16) {
    return Roi12(bytes12, imgW, imgH, roiX, roiY, roiW, roiH, words16);
}
DBA_EXPORT uint8_t Roi16BitFromImageData8Bit(const uint8_t *bytes8, uint32_t imgW, uint32_t imgH, uint32_t roiX,
                                             uint32_t roiY, uint32_t roiW, uint32_t roiH, uint16_t *words16) {
    return Roi8(bytes8, imgW, imgH, roiX, roiY, roiW, roiH, words16);
}
