// Helpers shared by the entry points: UTF-16 paths and foreign cv::Mat headers.
#include "vision.h"

namespace vx {

std::string Utf8(const char16_t *s) {
    std::string out;
    if (s == nullptr)
        return out;
    for (size_t i = 0; s[i] != 0; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80) {
            out += (char)c;
        } else if (c < 0x800) {
            out += (char)(0xC0 | (c >> 6));
            out += (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out += (char)(0xE0 | (c >> 12));
            out += (char)(0x80 | ((c >> 6) & 0x3F));
            out += (char)(0x80 | (c & 0x3F));
        } else {
            out += (char)(0xF0 | (c >> 18));
            out += (char)(0x80 | ((c >> 12) & 0x3F));
            out += (char)(0x80 | ((c >> 6) & 0x3F));
            out += (char)(0x80 | (c & 0x3F));
        }
    }
    // The C# code writes Windows paths; Mono's MONO_IOMAP does not reach native code.
    for (char &ch : out)
        if (ch == '\\')
            ch = '/';
    return out;
}

cv::Mat ForeignMat(const void *matPtr) {
    if (matPtr == nullptr)
        return cv::Mat();
    // cv::Mat's data members are laid out alike in every OpenCV 4.x (flags, dims, rows, cols,
    // data, ..., size, step); reading them is inline code of this library only.
    const cv::Mat *m = static_cast<const cv::Mat *>(matPtr);
    if (m->dims != 2 || m->data == nullptr || m->rows <= 0 || m->cols <= 0)
        return cv::Mat();
    return cv::Mat(m->rows, m->cols, m->flags & cv::Mat::TYPE_MASK, m->data, m->step.p[0]);
}

} // namespace vx
