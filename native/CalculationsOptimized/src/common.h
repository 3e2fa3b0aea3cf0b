// Shared helpers of libCalculationsOptimized: exports, real FFTs on FFTW (double precision).
#pragma once
#include <complex>
#include <cstdint>
#include <vector>

#define CO_EXPORT extern "C" __attribute__((visibility("default")))

namespace co {
using cd = std::complex<double>;

// One-sided DFT of n real samples: n/2 + 1 unscaled bins.
std::vector<cd> RealFFT(const double *x, int n);
// Inverse of RealFFT for a signal of n samples (bins.size() == n/2 + 1), scaled by 1/n so that
// RealIFFT(RealFFT(x)) == x.
std::vector<double> RealIFFT(const std::vector<cd> &bins, int n);
// FFT-based (band-limited) resampling of n samples to m samples, amplitude kept.
std::vector<double> ResampleFFT(const double *x, int n, int m);
}  // namespace co
