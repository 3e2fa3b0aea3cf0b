// Spectra and resampling of libCalculationsOptimized.
//  FFT/FFTMag (021 StereoDispCalcs, 025 ModalCalculationContainer, 004 ModalMath/ModalPlotDlg):
//    one-sided spectrum of numSamples real doubles, numSamples/2 + 1 bins, scaled 2/N so that a
//    sine of amplitude A shows |X[k]| = A at its bin (018 Analysis_CoherenceMap multiplies the
//    result by N/2 to get back the raw DFT that the coherence cube stores). DC and the Nyquist
//    bin are scaled 1/N. MKL_Complex16 is {double real; double imag}. Returns 0.
//  Resample(inRate, outRate, pIn, samplesIn, pOut): samplesIn*outRate/inRate samples, band
//    limited (FFT zero padding / truncation). Upsample(multiplier, ...): samplesIn*multiplier.
//    *pSamplesOut comes in as the room in pOut (025 passes its buffer length) and goes out as the
//    count written. Both return a 4-byte BOOL (1 success).
#include "common.h"
#include <fftw3.h>
#include <cmath>
#include <mutex>

namespace co {
namespace {
std::mutex g_plan;  // FFTW planning is not thread safe
}

std::vector<cd> RealFFT(const double *x, int n) {
    std::vector<cd> out(n / 2 + 1);
    std::vector<double> in(x, x + n);
    fftw_plan p;
    {
        std::lock_guard<std::mutex> l(g_plan);
        p = fftw_plan_dft_r2c_1d(n, in.data(), reinterpret_cast<fftw_complex *>(out.data()),
                                 FFTW_ESTIMATE);
    }
    fftw_execute(p);
    {
        std::lock_guard<std::mutex> l(g_plan);
        fftw_destroy_plan(p);
    }
    return out;
}

std::vector<double> RealIFFT(const std::vector<cd> &bins, int n) {
    std::vector<cd> in(bins);
    in.resize(n / 2 + 1);
    std::vector<double> out(n);
    fftw_plan p;
    {
        std::lock_guard<std::mutex> l(g_plan);
        p = fftw_plan_dft_c2r_1d(n, reinterpret_cast<fftw_complex *>(in.data()), out.data(),
                                 FFTW_ESTIMATE);
    }
    fftw_execute(p);
    {
        std::lock_guard<std::mutex> l(g_plan);
        fftw_destroy_plan(p);
    }
    for (double &v : out) v /= n;
    return out;
}

std::vector<double> ResampleFFT(const double *x, int n, int m) {
    if (n <= 0 || m <= 0) return std::vector<double>(m > 0 ? m : 0, 0.0);
    std::vector<cd> X = RealFFT(x, n);
    std::vector<cd> Y(m / 2 + 1, cd(0, 0));
    size_t keep = std::min(X.size(), Y.size());
    for (size_t k = 0; k < keep; k++) Y[k] = X[k];
    // A Nyquist bin that is cut in half (even length on either side) carries half its energy.
    if (n % 2 == 0 && m > n) Y[n / 2] *= 0.5;
    std::vector<double> y = RealIFFT(Y, m);
    double scale = (double)m / n;
    for (double &v : y) v *= scale;
    return y;
}
}  // namespace co

using namespace co;

CO_EXPORT int FFT(const double *input, int numSamples, cd *output) {
    if (!input || !output || numSamples <= 0) return 1;
    std::vector<cd> X = RealFFT(input, numSamples);
    for (size_t k = 0; k < X.size(); k++) {
        bool edge = k == 0 || (numSamples % 2 == 0 && (int)k == numSamples / 2);
        output[k] = X[k] * ((edge ? 1.0 : 2.0) / numSamples);
    }
    return 0;
}

CO_EXPORT int FFTMag(const double *input, int numSamples, double *output) {
    if (!input || !output || numSamples <= 0) return 1;
    std::vector<cd> X(numSamples / 2 + 1);
    FFT(input, numSamples, X.data());
    for (size_t k = 0; k < X.size(); k++) output[k] = std::abs(X[k]);
    return 0;
}

CO_EXPORT int32_t Resample(int inRate, int outRate, const float *pIn, int samplesIn, float *pOut) {
    if (inRate <= 0 || outRate <= 0 || !pIn || !pOut || samplesIn <= 0) return 0;
    int m = (int)((int64_t)samplesIn * outRate / inRate);
    std::vector<double> x(pIn, pIn + samplesIn);
    std::vector<double> y = ResampleFFT(x.data(), samplesIn, m);
    for (int i = 0; i < m; i++) pOut[i] = (float)y[i];
    return 1;
}

CO_EXPORT int32_t Upsample(uint32_t multiplier, const float *pIn, uint32_t samplesIn, float *pOut,
                           uint32_t *pSamplesOut) {
    if (multiplier == 0 || !pIn || !pOut || samplesIn == 0) return 0;
    int m = (int)(samplesIn * multiplier);
    std::vector<double> x(pIn, pIn + samplesIn);
    std::vector<double> y = ResampleFFT(x.data(), (int)samplesIn, m);
    // 025 passes its buffer length in *pSamplesOut: no more than that is written.
    int count = (pSamplesOut && *pSamplesOut > 0 && (int)*pSamplesOut < m) ? (int)*pSamplesOut : m;
    for (int i = 0; i < count; i++) pOut[i] = (float)y[i];
    if (pSamplesOut) *pSamplesOut = (uint32_t)count;
    return 1;
}
