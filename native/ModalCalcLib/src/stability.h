// Stability diagram by the least-squares complex-frequency (LSCF) common-denominator fit, shared by
// libModalCalcLib and libModalCalculations. The result is written as the protobuf stabChartData
// of ModalCalcLib/stability.proto.
#pragma once
#include <complex>
#include <string>
#include <vector>

namespace stab {
using cd = std::complex<double>;

struct Options {
    int startOrder = 2;
    int endOrder = 40;
    double tolerance = 0.01;         // relative frequency spread of one selected mode
    int repeatedPoles = 3;           // orders a pole must stay stable to count as 's' / selected
    double toleranceFreq = 0.01;     // relative frequency change allowed between orders
    double toleranceDamping = 0.05;  // relative damping change allowed between orders
};

// w: radians per sample of each FRF point; outputs: the FRFs fitted with a common denominator
// (the first one is reported as frfnum and rebuilt as frfm). Returns 0, or 1 on bad input.
int ComputeStabilityFile(const std::string &filename, const std::vector<double> &w,
                         const std::vector<std::vector<cd>> &outputs, const Options &opt);

// The file the product reads: %userprofile%\Documents\QUAVIREX\<name>.
std::string DocumentsQuavirexPath(const std::string &name);
}  // namespace stab
