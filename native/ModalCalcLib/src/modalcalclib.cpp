// ComputeStability of libModalCalcLib as 025 ModalCalculationContainer declares it: frf and the
// per-record FRFs (frfMatrix, `cols` records of numSamples values each, row by row) at w
// (radians per sample); the stability chart goes to `filename` as protobuf stabChartData
// (stability.proto). jointFRFfit fits the records together with frf over one denominator;
// covarianceWeight is accepted and not used (025 always passes false). Returns 0, 1 on bad input
// or an unwritable file.
#include "stability.h"
#include <cstdint>

#define MCL_EXPORT extern "C" __attribute__((visibility("default")))

MCL_EXPORT int ComputeStability(const char *filename, const stab::cd *frf, const stab::cd *frfMatrix, int cols,
                                const double *w, int numSamples, int startOrder, int endOrder, double tolerance,
                                int repeatedPoles, double toleranceFreq, double toleranceDamping,
                                int32_t /*covarianceWeight*/, int32_t jointFRFfit) {
    if (!filename || !frf || !w || numSamples <= 0) return 1;
    std::vector<std::vector<stab::cd>> outputs{std::vector<stab::cd>(frf, frf + numSamples)};
    if (jointFRFfit && frfMatrix)
        for (int r = 0; r < cols; r++)
            outputs.emplace_back(frfMatrix + (size_t)r * numSamples, frfMatrix + (size_t)(r + 1) * numSamples);
    stab::Options opt;
    opt.startOrder = startOrder;
    opt.endOrder = endOrder;
    opt.tolerance = tolerance;
    opt.repeatedPoles = repeatedPoles;
    opt.toleranceFreq = toleranceFreq;
    opt.toleranceDamping = toleranceDamping;
    return stab::ComputeStabilityFile(filename, std::vector<double>(w, w + numSamples), outputs, opt);
}
