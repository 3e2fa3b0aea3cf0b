// Time-domain filters and quantiles of libCalculationsOptimized.
//  Fir1DFilter(taps, tapLen, pIn, samplesIn, pOut, pSamplesOut): FIR convolution, output of
//    samplesIn samples aligned with the input (the tapLen/2 group delay taken out, zeros beyond
//    the ends). 4-byte BOOL.
//  MovingAverageFilter(averageLen, pIn, samplesIn, pOut, pSamplesOut): centred moving average of
//    averageLen samples; near the ends the window shrinks to the samples that exist (025 smooths
//    the coherence with 3). 4-byte BOOL.
//  forwardReverseFilter(B, b_len, A, a_len, X, x_len, Y, y_len): zero-phase filtering as MATLAB's
//    filtfilt (021 WaveformHelper.HighPassFilter): odd reflection of 3*(order) samples at both
//    ends, steady-state initial conditions, forward pass, reverse pass.
//  fQuantile(pData, dataLen, pProb, probLen, pQuantiles): sample quantiles with linear
//    interpolation between order statistics (R type 7 / numpy default) (021 Peaks).
#include "common.h"
#include <algorithm>
#include <cmath>

namespace {
// Direct form II transposed filter with initial state z (size max(na,nb)-1), A normalised.
void LFilter(const std::vector<double> &b, const std::vector<double> &a, std::vector<double> &x,
             std::vector<double> z) {
    size_t n = std::max(a.size(), b.size());
    for (double &v : x) {
        double in = v;
        double out = b[0] * in + (n > 1 ? z[0] : 0.0);
        for (size_t i = 1; i < n; i++) {
            double next = (i < n - 1) ? z[i] : 0.0;
            z[i - 1] = b[i] * in + next - a[i] * out;
        }
        v = out;
    }
}

// Steady-state initial conditions for a unit step (scipy lfilter_zi): solve (I - A') zi = B.
std::vector<double> LFilterZi(const std::vector<double> &b, const std::vector<double> &a) {
    size_t n = a.size();
    if (n < 2) return {};
    size_t m = n - 1;
    // Matrix I - companion(a).T
    std::vector<std::vector<double>> M(m, std::vector<double>(m + 1, 0.0));
    for (size_t i = 0; i < m; i++) {
        M[i][i] = 1.0;
        M[i][0] += a[i + 1];
        if (i + 1 < m) M[i][i + 1] -= 1.0;
        M[i][m] = b[i + 1] - a[i + 1] * b[0];
    }
    for (size_t c = 0; c < m; c++) {
        size_t piv = c;
        for (size_t r = c + 1; r < m; r++)
            if (std::fabs(M[r][c]) > std::fabs(M[piv][c])) piv = r;
        std::swap(M[c], M[piv]);
        if (std::fabs(M[c][c]) < 1e-300) continue;
        for (size_t r = 0; r < m; r++) {
            if (r == c) continue;
            double f = M[r][c] / M[c][c];
            for (size_t k = c; k <= m; k++) M[r][k] -= f * M[c][k];
        }
    }
    std::vector<double> zi(m);
    for (size_t i = 0; i < m; i++) zi[i] = std::fabs(M[i][i]) < 1e-300 ? 0.0 : M[i][m] / M[i][i];
    return zi;
}
}  // namespace

CO_EXPORT int32_t Fir1DFilter(const double *taps, uint32_t tapLen, const double *pIn, uint32_t samplesIn,
                              double *pOut, uint32_t *pSamplesOut) {
    if (!taps || tapLen == 0 || !pIn || !pOut) return 0;
    long delay = (long)tapLen / 2;
    for (long i = 0; i < (long)samplesIn; i++) {
        double acc = 0;
        for (long k = 0; k < (long)tapLen; k++) {
            long j = i + delay - k;
            if (j >= 0 && j < (long)samplesIn) acc += taps[k] * pIn[j];
        }
        pOut[i] = acc;
    }
    if (pSamplesOut) *pSamplesOut = samplesIn;
    return 1;
}

CO_EXPORT int32_t MovingAverageFilter(uint32_t averageLen, const double *pIn, uint32_t samplesIn, double *pOut,
                                      uint32_t *pSamplesOut) {
    if (averageLen == 0 || !pIn || !pOut) return 0;
    long before = (long)(averageLen - 1) / 2, after = (long)averageLen - 1 - before;
    std::vector<double> in(pIn, pIn + samplesIn);  // pIn and pOut may be the same buffer
    for (long i = 0; i < (long)samplesIn; i++) {
        long lo = std::max(0L, i - before), hi = std::min((long)samplesIn - 1, i + after);
        double acc = 0;
        for (long j = lo; j <= hi; j++) acc += in[j];
        pOut[i] = acc / (hi - lo + 1);
    }
    if (pSamplesOut) *pSamplesOut = samplesIn;
    return 1;
}

CO_EXPORT void forwardReverseFilter(const double *B, int b_len, const double *A, int a_len, const double *X,
                                    int x_len, double *Y, int y_len) {
    if (!B || b_len <= 0 || !X || !Y || x_len <= 0) return;
    size_t n = std::max(b_len, a_len > 0 ? a_len : 1);
    std::vector<double> b(n, 0.0), a(n, 0.0);
    double a0 = (A && a_len > 0) ? A[0] : 1.0;
    for (int i = 0; i < b_len; i++) b[i] = B[i] / a0;
    a[0] = 1.0;
    for (int i = 1; i < a_len; i++) a[i] = A[i] / a0;

    int edge = (int)(3 * (n - 1));
    if (edge > x_len - 1) edge = x_len - 1;
    std::vector<double> ext;
    ext.reserve(x_len + 2 * edge);
    for (int i = edge; i >= 1; i--) ext.push_back(2 * X[0] - X[i]);
    ext.insert(ext.end(), X, X + x_len);
    for (int i = x_len - 2; i >= x_len - 1 - edge; i--) ext.push_back(2 * X[x_len - 1] - X[i]);

    std::vector<double> zi = LFilterZi(b, a);
    std::vector<double> z(zi.size());
    for (size_t i = 0; i < zi.size(); i++) z[i] = zi[i] * ext.front();
    LFilter(b, a, ext, z);
    std::reverse(ext.begin(), ext.end());
    for (size_t i = 0; i < zi.size(); i++) z[i] = zi[i] * ext.front();
    LFilter(b, a, ext, z);
    std::reverse(ext.begin(), ext.end());

    int count = std::min(x_len, y_len);
    for (int i = 0; i < count; i++) Y[i] = ext[edge + i];
}

CO_EXPORT void fQuantile(const float *pData, int dataLen, const float *pProb, int probLen, float *pQuantiles) {
    if (!pData || dataLen <= 0 || !pProb || !pQuantiles) return;
    std::vector<float> s(pData, pData + dataLen);
    std::sort(s.begin(), s.end());
    for (int i = 0; i < probLen; i++) {
        double p = std::min(1.0, std::max(0.0, (double)pProb[i]));
        double h = p * (dataLen - 1);
        int lo = (int)std::floor(h);
        int hi = std::min(lo + 1, dataLen - 1);
        pQuantiles[i] = (float)(s[lo] + (h - lo) * (s[hi] - s[lo]));
    }
}
