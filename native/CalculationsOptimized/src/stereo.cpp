// Stereo Z (depth) calculations of libCalculationsOptimized, as 021 StereoDispCalcs runs them.
// The inputs are the x tracks (pixels) of one feature in the left and the right camera; their
// difference is the disparity, which the caller offsets by the ROI shift and turns into depth
// (depth = f*B/disparity). Spectra are one-sided, N/2 + 1 bins, amplitude scaled (2/N).
//  calculateSpectrum: amplitude spectra of both tracks (mean removed), *samplesOut = N/2 + 1.
//  normalizeSpectrum: the same spectra, plus each divided by the noise floor ("ski slope": a
//    running median of the mean of both spectra over the neighbouring bins); the floor itself
//    goes to pNormCoef when the caller asks for it (may be null). Peaks are then picked in the
//    normalised spectra, where a value of 4 is four times the local floor.
//  ComputeDisplacementZ: the disparity rebuilt from the common peaks (+-1 bin, plus its mean) into
//    pOut; with applyNoiseFilter a common peak is kept only when both normalised spectra are at
//    least 4 (sigLimit of the caller) there, and pCommonPkAllow[i] says which were kept. pNoiseOut
//    gets the rest of the disparity (disparity minus the rebuilt part, plus the mean). sigmaLeft /
//    sigmaRight are the RMS amplitude (pixels) of the bins that are not peaks of that camera.
//  ComputeHDRdisplacementZ: the disparity rebuilt from numPeaks bin pairs (left bin, right bin).
//  CalculateWaveformComponent: the sine at freqIn of each track (least squares), re-sampled at
//    sampleRateOut into samplesOut samples.
// Return 0 on success, 1 on bad arguments.
#include "common.h"
#include <algorithm>
#include <cmath>

using namespace co;

namespace {
std::vector<double> Amplitude(const float *x, int n) {
    double mean = 0;
    for (int i = 0; i < n; i++) mean += x[i];
    mean /= n;
    std::vector<double> d(n);
    for (int i = 0; i < n; i++) d[i] = x[i] - mean;
    std::vector<cd> X = RealFFT(d.data(), n);
    std::vector<double> a(X.size());
    for (size_t k = 0; k < X.size(); k++) {
        bool edge = k == 0 || (n % 2 == 0 && (int)k == n / 2);
        a[k] = std::abs(X[k]) * (edge ? 1.0 : 2.0) / n;
    }
    return a;
}

std::vector<double> Floor(const std::vector<double> &l, const std::vector<double> &r) {
    int m = (int)l.size();
    int half = std::max(5, m / 50);
    std::vector<double> f(m);
    std::vector<double> win;
    double tiny = 0;
    for (int k = 0; k < m; k++) tiny = std::max(tiny, std::max(l[k], r[k]));
    tiny = tiny > 0 ? tiny * 1e-9 : 1e-12;
    for (int k = 0; k < m; k++) {
        win.clear();
        for (int j = std::max(1, k - half); j <= std::min(m - 1, k + half); j++) win.push_back(0.5 * (l[j] + r[j]));
        if (win.empty()) win.push_back(0.5 * (l[k] + r[k]));
        std::nth_element(win.begin(), win.begin() + win.size() / 2, win.end());
        f[k] = std::max(win[win.size() / 2], tiny);
    }
    return f;
}

double NoiseSigma(const std::vector<double> &amp, const int *peaks, int numPeaks) {
    std::vector<bool> skip(amp.size(), false);
    skip[0] = true;
    for (int i = 0; peaks && i < numPeaks; i++)
        for (int k = peaks[i] - 1; k <= peaks[i] + 1; k++)
            if (k >= 0 && k < (int)amp.size()) skip[k] = true;
    double acc = 0;
    int cnt = 0;
    for (size_t k = 0; k < amp.size(); k++)
        if (!skip[k]) { acc += amp[k] * amp[k]; cnt++; }
    return cnt ? std::sqrt(acc / cnt) : 0.0;
}
}  // namespace

CO_EXPORT int calculateSpectrum(const float *pLeft, const float *pRight, int samplesIn, float *pSpectLeft,
                                float *pSpectRight, int *samplesOut) {
    if (!pLeft || !pRight || samplesIn < 2 || !pSpectLeft || !pSpectRight) return 1;
    std::vector<double> l = Amplitude(pLeft, samplesIn), r = Amplitude(pRight, samplesIn);
    for (size_t k = 0; k < l.size(); k++) { pSpectLeft[k] = (float)l[k]; pSpectRight[k] = (float)r[k]; }
    if (samplesOut) *samplesOut = (int)l.size();
    return 0;
}

CO_EXPORT int normalizeSpectrum(const float *pLeft, const float *pRight, int samplesIn, float /*sampleRate*/,
                                float *pSpectLeft, float *pSpectRight, float *pNormLeft, float *pNormRight,
                                float *pNormCoef, int *samplesOut) {
    if (!pLeft || !pRight || samplesIn < 2 || !pSpectLeft || !pSpectRight || !pNormLeft || !pNormRight) return 1;
    std::vector<double> l = Amplitude(pLeft, samplesIn), r = Amplitude(pRight, samplesIn);
    std::vector<double> f = Floor(l, r);
    for (size_t k = 0; k < l.size(); k++) {
        pSpectLeft[k] = (float)l[k];
        pSpectRight[k] = (float)r[k];
        pNormLeft[k] = (float)(l[k] / f[k]);
        pNormRight[k] = (float)(r[k] / f[k]);
        if (pNormCoef) pNormCoef[k] = (float)f[k];
    }
    if (samplesOut) *samplesOut = (int)l.size();
    return 0;
}

CO_EXPORT int ComputeDisplacementZ(const float *pLeft, const float *pRight, int samplesIn, float /*sampleRate*/,
                                   float *pOut, float *pNoiseOut, const int *pCommonPeakIdx,
                                   const float * /*pCommonPkFrq*/, int numCommonPeaks, int32_t applyNoiseFilter,
                                   int *pCommonPkAllow, const float * /*pNormCoef*/, const float *pSpectLeft,
                                   const float *pSpectRight, int samplesSpec, const int *pLeftPeakIdx,
                                   int numLeftPeaks, const int *pRightPeakIdx, int numRightPeaks, float *sigmaLeft,
                                   float *sigmaRight) {
    if (!pLeft || !pRight || samplesIn < 2 || !pOut) return 1;
    const float sigLimit = 4.0f;
    int n = samplesIn;
    std::vector<double> d(n);
    double mean = 0;
    for (int i = 0; i < n; i++) { d[i] = (double)pLeft[i] - pRight[i]; mean += d[i]; }
    mean /= n;
    std::vector<cd> D = RealFFT(d.data(), n);
    std::vector<cd> keep(D.size(), cd(0, 0));
    keep[0] = D[0];
    for (int i = 0; i < numCommonPeaks && pCommonPeakIdx; i++) {
        int k = pCommonPeakIdx[i];
        bool allowed = k > 0 && k < (int)D.size();
        if (allowed && applyNoiseFilter && pSpectLeft && pSpectRight && k < samplesSpec)
            allowed = pSpectLeft[k] >= sigLimit && pSpectRight[k] >= sigLimit;
        if (pCommonPkAllow) pCommonPkAllow[i] = allowed ? 1 : 0;
        if (!allowed) continue;
        for (int j = k - 1; j <= k + 1; j++)
            if (j > 0 && j < (int)D.size()) keep[j] = D[j];
    }
    std::vector<double> z = RealIFFT(keep, n);
    for (int i = 0; i < n; i++) {
        pOut[i] = (float)z[i];
        if (pNoiseOut) pNoiseOut[i] = (float)(d[i] - z[i] + mean);
    }
    if (sigmaLeft) *sigmaLeft = (float)NoiseSigma(Amplitude(pLeft, n), pLeftPeakIdx, numLeftPeaks);
    if (sigmaRight) *sigmaRight = (float)NoiseSigma(Amplitude(pRight, n), pRightPeakIdx, numRightPeaks);
    return 0;
}

CO_EXPORT int ComputeHDRdisplacementZ(int N, const float *pLeft, const float *pRight, int /*N_fft*/,
                                      const float * /*pSpectLeft*/, const float * /*pSpectRight*/,
                                      float /*sampleRate*/, float *pOut, int numPeaks, const int *pLeftPeakIdx,
                                      const int *pRightPeakIdx) {
    if (N < 2 || !pLeft || !pRight || !pOut || (numPeaks > 0 && (!pLeftPeakIdx || !pRightPeakIdx))) return 1;
    std::vector<double> l(pLeft, pLeft + N), r(pRight, pRight + N);
    std::vector<cd> L = RealFFT(l.data(), N), R = RealFFT(r.data(), N);
    std::vector<cd> keep(L.size(), cd(0, 0));
    keep[0] = L[0] - R[0];
    for (int i = 0; i < numPeaks; i++) {
        int kl = pLeftPeakIdx[i], kr = pRightPeakIdx[i];
        if (kl <= 0 || kl >= (int)L.size() || kr <= 0 || kr >= (int)R.size()) return 1;
        // The right camera's component is taken at its own bin and put where the left one is.
        keep[kl] = L[kl] - R[kr];
    }
    std::vector<double> z = RealIFFT(keep, N);
    for (int i = 0; i < N; i++) pOut[i] = (float)z[i];
    return 0;
}

CO_EXPORT void CalculateWaveformComponent(const float *pLeft, const float *pRight, int samplesIn, float sampleRateIn,
                                          float freqIn, float *pOutLeft, float *pOutRight, int samplesOut,
                                          float sampleRateOut) {
    if (samplesIn <= 0 || sampleRateIn <= 0 || sampleRateOut <= 0) return;
    auto fit = [&](const float *x, float *out) {
        if (!x || !out) return;
        // Least squares of x ~ m + a cos(wt) + b sin(wt): 3x3 normal equations.
        double S[3][4] = {{0}};
        double w = 2 * M_PI * freqIn / sampleRateIn;
        for (int i = 0; i < samplesIn; i++) {
            double f[3] = {1.0, std::cos(w * i), std::sin(w * i)};
            for (int r = 0; r < 3; r++) {
                for (int c = 0; c < 3; c++) S[r][c] += f[r] * f[c];
                S[r][3] += f[r] * x[i];
            }
        }
        for (int c = 0; c < 3; c++) {
            int p = c;
            for (int r = c + 1; r < 3; r++) if (std::fabs(S[r][c]) > std::fabs(S[p][c])) p = r;
            for (int k = 0; k < 4; k++) std::swap(S[c][k], S[p][k]);
            if (std::fabs(S[c][c]) < 1e-12) continue;
            for (int r = 0; r < 3; r++) {
                if (r == c) continue;
                double q = S[r][c] / S[c][c];
                for (int k = c; k < 4; k++) S[r][k] -= q * S[c][k];
            }
        }
        double a = std::fabs(S[1][1]) < 1e-12 ? 0 : S[1][3] / S[1][1];
        double b = std::fabs(S[2][2]) < 1e-12 ? 0 : S[2][3] / S[2][2];
        double wo = 2 * M_PI * freqIn / sampleRateOut;
        for (int i = 0; i < samplesOut; i++) out[i] = (float)(a * std::cos(wo * i) + b * std::sin(wo * i));
    };
    fit(pLeft, pOutLeft);
    fit(pRight, pOutRight);
}
