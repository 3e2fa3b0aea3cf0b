// Frame access to a product recording (the header + chunk files that 017 ImageFileAccess writes
// through native/DBAccess), shared by libCalculationsOptimized (filtered recordings) and
// libModalCalcLib (coherence / FRF-map cubes). Frames are handed out as 16-bit grey values
// (the left camera of a stereo recording).
#pragma once
#include <cstdint>
#include <memory>
#include <string>
#include <vector>

namespace rec {
struct Info {
    int width = 0;
    int height = 0;
    int frames = 0;
    double frameRate = 0;
};

class Reader {
public:
    virtual ~Reader() = default;
    virtual const Info &info() const = 0;
    virtual bool ReadFrame(int index, uint16_t *pixels) = 0;  // width*height values
};

class Writer {
public:
    virtual ~Writer() = default;
    virtual bool WriteFrame(int index, const uint16_t *pixels) = 0;
    virtual bool Commit() = 0;
};

// nullptr when the recording cannot be opened (or recording access is not available).
std::unique_ptr<Reader> OpenReader(const std::string &path);
// A new recording like the source, with frames/frameRate of its own; the applied filter list
// is passed on as given (type, low, high).
std::unique_ptr<Writer> CreateWriter(const std::string &srcPath, const std::string &dstPath, int frames,
                                     double frameRate, const std::vector<float> &filterTriples);
}  // namespace rec
