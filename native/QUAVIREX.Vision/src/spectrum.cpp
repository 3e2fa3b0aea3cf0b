// TensorSpectrumManaged: the spectrum of one point's x/y displacement waveform (N samples) in
// floor(N/2)+1 bins, displacement or velocity (per frame: no sample rate is handed over), along x,
// y or the motion's major axis (tensor.h). The mean is removed first.
#include "tensor.h"
#include "vision.h"

#include <vector>

namespace {

struct TensorSpectrum {
    std::vector<vx::cf> X, Y;
    unsigned N = 0;
};

std::vector<vx::cf> Dft(const float *d, unsigned n) {
    std::vector<float> v(d, d + n);
    double mean = 0;
    for (float f : v)
        mean += f;
    mean /= n;
    for (float &f : v)
        f -= (float)mean;
    cv::Mat out;
    cv::dft(cv::Mat(1, (int)n, CV_32F, v.data()), out, cv::DFT_COMPLEX_OUTPUT);
    std::vector<vx::cf> r(n / 2 + 1);
    for (unsigned k = 0; k < r.size(); k++)
        r[k] = vx::cf(out.at<cv::Vec2f>(0, k)[0], out.at<cv::Vec2f>(0, k)[1]);
    return r;
}

} // namespace

VX_EXPORT void *tensorSpectrumConstructor(const float *dispX, const float *dispY, uint32_t N) {
    if (dispX == nullptr || dispY == nullptr || N == 0)
        return nullptr;
    auto *s = new TensorSpectrum();
    s->N = N;
    s->X = Dft(dispX, N);
    s->Y = Dft(dispY, N);
    return s;
}

VX_EXPORT void tensorSpectrumDestructor(void *pObj) { delete static_cast<TensorSpectrum *>(pObj); }

// Writes floor(N/2)+1 values into `spectrum`; 0 on success.
VX_EXPORT int32_t tensorSpectrumCalculate(void *pObj, uint32_t measType, uint32_t direction, float *spectrum) {
    auto *s = static_cast<TensorSpectrum *>(pObj);
    if (s == nullptr || spectrum == nullptr || measType > 1 || direction > 2)
        return -1;
    for (unsigned k = 0; k < s->X.size(); k++)
        spectrum[k] = vx::TensorMagnitude(s->X[k], s->Y[k], direction) * vx::Scale(k, s->N, measType, 1.0f);
    return 0;
}
