// ComputeStability of libModalCalculations as 004 ModalRevised/ModalMath declares it: one FRF at
// w (radians per sample), model orders startOrder..endOrder, default tolerances (frequency 1%,
// damping 5%, 3 repeated orders). The chart is written where ModalMath.ReadProtoData reads:
// %userprofile%/Documents/QUAVIREX/tmp.bin (the file 025 uses as well). Returns 0, 1 on bad
// input or an unwritable file.
#include "stability.h"

#define MC_EXPORT extern "C" __attribute__((visibility("default")))

MC_EXPORT int ComputeStability(const stab::cd *frf, const double *w, int numSamples, int startOrder, int endOrder) {
    if (!frf || !w || numSamples <= 0) return 1;
    stab::Options opt;
    opt.startOrder = startOrder;
    opt.endOrder = endOrder;
    return stab::ComputeStabilityFile(stab::DocumentsQuavirexPath("tmp.bin"), std::vector<double>(w, w + numSamples),
                                      {std::vector<stab::cd>(frf, frf + numSamples)}, opt);
}
