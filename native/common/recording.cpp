// Recording access for the native calculation libraries: see recording.h.
#include "recording.h"

namespace rec {
std::unique_ptr<Reader> OpenReader(const std::string &) { return nullptr; }
std::unique_ptr<Writer> CreateWriter(const std::string &, const std::string &, int, double,
                                     const std::vector<float> &) {
    return nullptr;
}
}  // namespace rec
