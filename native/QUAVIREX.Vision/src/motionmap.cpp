// The tensor motion map (021 MotionMap/TensorMotionMapManaged.cs): per-pixel motion spectra of a
// recording, the slices and composites shown by 004 MotionMap / AutoAlarmTestUI, the statistics
// of 020's alarms, and the map and flow files (.smm / .sfl) next to a recording.
//
// LoadFrame takes 16-bit frames (12-bit scale) in any order; each is gamma corrected
// ((v/4095)^(1/gamma)) and reduced by downLevels-1 OpenCV pyrDown steps. CalculateMotionMap then
// measures, at every reduced pixel, the displacement of each frame against the mean frame with
// the structure tensor J = G_sigma * [Ix^2 IxIy; IxIy Iy^2] of the mean frame (Lucas-Kanade with
// a fixed reference): d = -J^-1 G_sigma * [Ix It; Iy It], refined by resampling the frame at
// x + d (three steps). Pixels whose smaller eigenvalue is under
// minEigenValue carry too little texture and stay at rest; where the eigenvalue ratio exceeds
// maxEigenRatio (an edge) only the motion across the edge is kept. A spatial median of
// spatialMedianLen (3 or 5) cleans each displacement field. The displacement series of
// frameCount-1 samples is transformed per pixel (OpenCV dft), giving floor((frameCount-1)/2)+1
// bins at sampleRate/(frameCount-1) Hz, as FreqBins/BinToFreq on the C# side count them.
// Amplitudes are 0-peak, in pixels of the full frame, or in millimetres when distance (per pixel
// from SetDistanceImage, else distanceMeters), focal length and pixel size are known; velocity is
// displacement times 2*pi*f (per second). The legacy constructor maps the spectra of pixel
// intensity instead (no tensor, full resolution).
//
// measType 0 displacement, 1 velocity (others as displacement); direction 0 vector (major axis,
// tensor.h), 1 x, 2 y. Composite types (CompositeMapType): 0 StdDev = RMS of the band
// sqrt(sum A^2 / 2); 1 Peak, 5 Gmax, 6 Map, 7 Maximum = largest amplitude in the band; 2 Average =
// mean amplitude; 3 Overall = sqrt(sum A^2); 4 WaveformPeak = sum of amplitudes. Band: startBin ..
// endBin, -1 meaning specStartBin .. last bin.
#include "tensor.h"
#include "vision.h"

#include <opencv2/imgproc.hpp>

#include <algorithm>
#include <cmath>
#include <cstring>
#include <fstream>
#include <vector>

namespace {

using vx::cf;

class MotionMap {
public:
    MotionMap(uint32_t specStartBin, uint32_t frameCount, uint32_t width, uint32_t height, float sampleRateHz,
              float gamma, uint32_t passes, uint32_t downLevels, float minEigenValue, float maxEigenRatio,
              float spatialSigma, float distanceMeters, float focalMM, float pixelUM, uint32_t medianLen, bool legacy)
        : specStart_(specStartBin), N_(frameCount), W_(width), H_(height), fs_(sampleRateHz), gamma_(gamma),
          passes_(passes), down_(legacy ? 1 : std::max(1u, downLevels)), minEig_(minEigenValue),
          maxRatio_(maxEigenRatio), sigma_(spatialSigma), distM_(distanceMeters), focalMM_(focalMM),
          pixUM_(pixelUM), median_(medianLen), legacy_(legacy), frames_(frameCount) {
        cw_ = (int)W_;
        ch_ = (int)H_;
        for (uint32_t l = 1; l < down_; l++) {
            cw_ = (cw_ + 1) / 2;
            ch_ = (ch_ + 1) / 2;
        }
        M_ = N_ > 1 ? N_ - 1 : 0;
        bins_ = M_ / 2 + 1;
        motionLut_ = cv::Mat(256, 1, CV_8UC3, cv::Scalar(255, 255, 255));
        phaseLut_ = motionLut_.clone();
    }

    // ---- input ----
    bool Load(uint32_t idx, const uint16_t *frame) {
        if (idx >= N_ || frame == nullptr)
            return false;
        cv::Mat f;
        cv::Mat((int)H_, (int)W_, CV_16U, const_cast<uint16_t *>(frame)).convertTo(f, CV_32F, 1.0 / 4095.0);
        if (gamma_ > 0 && gamma_ != 1.0f) {
            cv::max(f, 0.0, f);
            cv::pow(f, 1.0 / gamma_, f);
        }
        for (uint32_t l = 1; l < down_; l++) {
            cv::Mat d;
            cv::pyrDown(f, d);
            f = d;
        }
        frames_[idx] = f;
        return true;
    }
    void Clear() {
        for (auto &f : frames_)
            f.release();
    }
    int SetGamma(float g) {
        gamma_ = g;
        return 0;
    }
    int SetDistance(const cv::Mat &m) {
        if (m.empty())
            distance_.release();
        else
            m.convertTo(distance_, CV_32F);
        return 0;
    }
    int SetMask(const cv::Mat &m) {
        calcMask_ = m.empty() ? cv::Mat() : m.clone();
        return 0;
    }
    int SetLut(const cv::Mat &m, bool phase) {
        if (m.empty() || m.total() < 256)
            return -1;
        cv::Mat lut = m.clone().reshape(0, 256);
        if (lut.channels() == 4)
            cv::cvtColor(lut, lut, cv::COLOR_BGRA2BGR);
        if (lut.type() != CV_8UC3)
            return -1;
        (phase ? phaseLut_ : motionLut_) = lut;
        return 0;
    }
    uint32_t Passes() const { return passes_; }

    // ---- calculation ----
    int Calculate(int (*progress)(int), bool calcFlow) {
        const size_t P = (size_t)cw_ * ch_;
        std::vector<float> dx, dy; // M_ x P
        bool haveFrames = M_ > 0;
        for (uint32_t t = 0; t < N_ && haveFrames; t++)
            haveFrames = !frames_[t].empty();
        if (haveFrames) {
            dx.assign((size_t)M_ * P, 0.0f);
            dy.assign((size_t)M_ * P, 0.0f);
            if (!Displacements(dx, dy, progress))
                return 1;
            if (calcFlow) {
                flowX_ = dx;
                flowY_ = dy;
            }
        } else if (!flowX_.empty()) {
            dx = flowX_;
            dy = flowY_;
        } else {
            return -1;
        }
        // Per-pixel spectra: rows of M_ samples.
        X_.assign(P * bins_, cf());
        Y_.assign(P * bins_, cf());
        Spectra(dx, X_, P);
        if (!legacy_)
            Spectra(dy, Y_, P);
        if (progress != nullptr && progress(100) != 0)
            return 1;
        return 0;
    }

    // ---- measurements ----
    // Amplitude of bin k at reduced pixel p.
    float Value(size_t p, unsigned k, unsigned meas, unsigned dir) const {
        const size_t i = p * bins_ + k;
        return vx::TensorMagnitude(X_[i], Y_[i], dir) * vx::Scale(k, M_, meas == vx::MEAS_VELOCITY, fs_) * Unit(p);
    }

    cv::Mat SliceMap(unsigned k, unsigned meas, unsigned dir) const {
        cv::Mat m(ch_, cw_, CV_32F, cv::Scalar(0));
        if (X_.empty() || k >= bins_)
            return m;
        for (int y = 0; y < ch_; y++)
            for (int x = 0; x < cw_; x++)
                m.at<float>(y, x) = Value((size_t)y * cw_ + x, k, meas, dir);
        return m;
    }

    cv::Mat PhaseMap(unsigned k, unsigned dir) const {
        cv::Mat m(ch_, cw_, CV_32F, cv::Scalar(0));
        if (X_.empty() || k >= bins_)
            return m;
        for (size_t p = 0; p < (size_t)cw_ * ch_; p++)
            m.at<float>((int)(p / cw_), (int)(p % cw_)) = vx::TensorPhase(X_[p * bins_ + k], Y_[p * bins_ + k], dir);
        return m;
    }

    cv::Mat CompositeMap(unsigned type, unsigned meas, unsigned dir, int startBin, int endBin) const {
        cv::Mat m(ch_, cw_, CV_32F, cv::Scalar(0));
        if (X_.empty())
            return m;
        const int s = startBin < 0 ? (int)specStart_ : startBin;
        const int e = std::min(endBin < 0 ? (int)bins_ - 1 : endBin, (int)bins_ - 1);
        for (size_t p = 0; p < (size_t)cw_ * ch_; p++) {
            double sum = 0, sum2 = 0, mx = 0;
            int n = 0;
            for (int k = std::max(0, s); k <= e; k++, n++) {
                const double a = Value(p, (unsigned)k, meas, dir);
                sum += a;
                sum2 += a * a;
                mx = std::max(mx, a);
            }
            double v;
            switch (type) {
            case 0: v = std::sqrt(sum2 / 2); break;
            case 2: v = n > 0 ? sum / n : 0; break;
            case 3: v = std::sqrt(sum2); break;
            case 4: v = sum; break;
            default: v = mx; break;
            }
            m.at<float>((int)(p / cw_), (int)(p % cw_)) = (float)v;
        }
        return m;
    }

    // The included reduced pixels: inclusion mask (full size, non-zero = in) and calculation mask.
    cv::Mat Included(const cv::Mat &inclusion) const {
        cv::Mat in(ch_, cw_, CV_8U, cv::Scalar(255));
        for (const cv::Mat *m : {&inclusion, &calcMask_}) {
            if (m->empty())
                continue;
            cv::Mat g = *m, r;
            if (g.channels() > 1)
                cv::cvtColor(g, g, g.channels() == 4 ? cv::COLOR_BGRA2GRAY : cv::COLOR_BGR2GRAY);
            cv::resize(g, r, cv::Size(cw_, ch_), 0, 0, cv::INTER_NEAREST);
            in &= (r != 0);
        }
        return in;
    }

    static std::vector<float> Values(const cv::Mat &map, const cv::Mat &in) {
        std::vector<float> v;
        for (int y = 0; y < map.rows; y++)
            for (int x = 0; x < map.cols; x++)
                if (in.at<uint8_t>(y, x))
                    v.push_back(map.at<float>(y, x));
        return v;
    }

    // The value at fraction `frac` of the included range (the colour bar's ticks).
    static float RangeValue(const cv::Mat &map, const cv::Mat &in, float frac) {
        double lo = 0, hi = 0;
        if (cv::countNonZero(in) == 0)
            return 0;
        cv::minMaxLoc(map, &lo, &hi, nullptr, nullptr, in);
        return (float)(lo + frac * (hi - lo));
    }

    static cv::Mat PreFilter(const cv::Mat &map, unsigned filter, unsigned kernel) {
        int k = (int)kernel | 1;
        cv::Mat out;
        switch (filter) {
        case 1: cv::blur(map, out, cv::Size(k, k)); return out;
        case 2: cv::GaussianBlur(map, out, cv::Size(k, k), 0); return out;
        case 3: cv::medianBlur(map, out, std::min(k, 5)); return out;
        default: return map;
        }
    }

    // BGRA overlay of a reduced map at full size. colourOf(v) picks the LUT row; `range` is the
    // map whose included min..max the lower/upper fractions cut (the map itself, or the
    // magnitudes for a phase slice).
    int Render(const cv::Mat &valueMap, const cv::Mat &rangeMap, bool phase, uint8_t *out, uint32_t count,
               unsigned gaussKernel, float gaussSigma, float lower, float upper, float transparency, bool fillBelow,
               bool fillAbove, const cv::Mat &inclusion) const {
        if (out == nullptr || count < W_ * H_ * 4 || X_.empty())
            return -1;
        cv::Mat in = Included(inclusion);
        double lo = 0, hi = 0;
        if (cv::countNonZero(in) > 0)
            cv::minMaxLoc(rangeMap, &lo, &hi, nullptr, nullptr, in);
        const double a = lo + lower * (hi - lo), b = lo + upper * (hi - lo);
        cv::Mat v, r, inFull;
        cv::resize(valueMap, v, cv::Size((int)W_, (int)H_), 0, 0, phase ? cv::INTER_NEAREST : cv::INTER_LINEAR);
        cv::resize(rangeMap, r, cv::Size((int)W_, (int)H_), 0, 0, cv::INTER_LINEAR);
        cv::resize(in, inFull, cv::Size((int)W_, (int)H_), 0, 0, cv::INTER_NEAREST);
        if (gaussKernel > 1) {
            const int k = (int)gaussKernel | 1;
            cv::GaussianBlur(r, r, cv::Size(k, k), gaussSigma);
            if (!phase)
                v = r;
        }
        const cv::Mat &lut = phase ? phaseLut_ : motionLut_;
        const uint8_t alpha = (uint8_t)std::lround(std::clamp(transparency, 0.0f, 1.0f) * 255);
        for (int y = 0; y < (int)H_; y++)
            for (int x = 0; x < (int)W_; x++) {
                uint8_t *o = out + ((size_t)y * W_ + x) * 4;
                o[0] = o[1] = o[2] = o[3] = 0;
                if (!inFull.at<uint8_t>(y, x))
                    continue;
                const float m = r.at<float>(y, x);
                int idx;
                if (m < a) {
                    if (!fillBelow)
                        continue;
                    idx = 0;
                } else if (m > b) {
                    if (!fillAbove)
                        continue;
                    idx = 255;
                } else if (phase) {
                    idx = (int)((v.at<float>(y, x) + M_PI) / (2 * M_PI) * 255.999);
                } else {
                    idx = b > a ? (int)((m - a) / (b - a) * 255.999) : 255;
                }
                if (phase && m >= a && m <= b)
                    idx = (int)((v.at<float>(y, x) + M_PI) / (2 * M_PI) * 255.999);
                const cv::Vec3b c = lut.at<cv::Vec3b>(std::clamp(idx, 0, 255), 0);
                o[0] = c[0];
                o[1] = c[1];
                o[2] = c[2];
                o[3] = alpha;
            }
        return 0;
    }

    int Spectrum(unsigned kind, unsigned meas, unsigned dir, float *spec, uint32_t bins, const cv::Mat &inclusion) const {
        if (spec == nullptr || X_.empty())
            return -1;
        cv::Mat in = Included(inclusion);
        for (uint32_t k = 0; k < bins; k++) {
            double sum = 0, sum2 = 0, mx = 0;
            size_t n = 0;
            if (k < bins_)
                for (size_t p = 0; p < (size_t)cw_ * ch_; p++) {
                    if (!in.at<uint8_t>((int)(p / cw_), (int)(p % cw_)))
                        continue;
                    const double a = Value(p, k, meas, dir);
                    sum += a;
                    sum2 += a * a;
                    mx = std::max(mx, a);
                    n++;
                }
            const double mean = n > 0 ? sum / n : 0;
            spec[k] = (float)(kind == 0 ? mx : kind == 1 ? mean : std::sqrt(std::max(0.0, n > 0 ? sum2 / n - mean * mean : 0)));
        }
        return 0;
    }

    size_t MapSize() const { return (size_t)cw_ * ch_; }

    // ---- files ----
    int Save(const std::string &path) const {
        if (X_.empty())
            return -1;
        std::ofstream f(path, std::ios::binary);
        const uint32_t h[8] = {0x314D4D51u /* "QMM1" */, N_, W_, H_, (uint32_t)cw_, (uint32_t)ch_, bins_, legacy_ ? 1u : 0u};
        f.write(reinterpret_cast<const char *>(h), sizeof(h));
        f.write(reinterpret_cast<const char *>(X_.data()), X_.size() * sizeof(cf));
        f.write(reinterpret_cast<const char *>(Y_.data()), Y_.size() * sizeof(cf));
        return f.good() ? 0 : -1;
    }
    int LoadFile(const std::string &path) {
        std::ifstream f(path, std::ios::binary);
        uint32_t h[8];
        if (!f.read(reinterpret_cast<char *>(h), sizeof(h)) || h[0] != 0x314D4D51u || h[1] != N_ || h[2] != W_ ||
            h[3] != H_ || h[4] != (uint32_t)cw_ || h[5] != (uint32_t)ch_ || h[6] != bins_)
            return -1;
        std::vector<cf> x((size_t)cw_ * ch_ * bins_), y(x.size());
        if (!f.read(reinterpret_cast<char *>(x.data()), x.size() * sizeof(cf)) ||
            !f.read(reinterpret_cast<char *>(y.data()), y.size() * sizeof(cf)))
            return -1;
        X_.swap(x);
        Y_.swap(y);
        return 0;
    }
    int SaveFlow(const std::string &path) const {
        if (flowX_.empty())
            return -1;
        std::ofstream f(path, std::ios::binary);
        const uint32_t h[5] = {0x31464D51u /* "QMF1" */, M_, (uint32_t)cw_, (uint32_t)ch_, W_};
        f.write(reinterpret_cast<const char *>(h), sizeof(h));
        f.write(reinterpret_cast<const char *>(flowX_.data()), flowX_.size() * sizeof(float));
        f.write(reinterpret_cast<const char *>(flowY_.data()), flowY_.size() * sizeof(float));
        return f.good() ? 0 : -1;
    }
    int LoadFlow(const std::string &path) {
        std::ifstream f(path, std::ios::binary);
        uint32_t h[5];
        if (!f.read(reinterpret_cast<char *>(h), sizeof(h)) || h[0] != 0x31464D51u || h[1] != M_ ||
            h[2] != (uint32_t)cw_ || h[3] != (uint32_t)ch_ || h[4] != W_)
            return -1;
        std::vector<float> x((size_t)M_ * cw_ * ch_), y(x.size());
        if (!f.read(reinterpret_cast<char *>(x.data()), x.size() * sizeof(float)) ||
            !f.read(reinterpret_cast<char *>(y.data()), y.size() * sizeof(float)))
            return -1;
        flowX_.swap(x);
        flowY_.swap(y);
        return 0;
    }

private:
    // Millimetres per full-frame pixel at reduced pixel p, or 1 (pixels) without optics.
    float Unit(size_t p) const {
        if (legacy_ || focalMM_ <= 0 || pixUM_ <= 0)
            return 1.0f;
        float dist = distM_;
        if (!distance_.empty()) {
            const int x = (int)((p % cw_) * distance_.cols / cw_), y = (int)((p / cw_) * distance_.rows / ch_);
            dist = distance_.at<float>(y, x);
        }
        return dist > 0 ? dist * 1000.0f * (pixUM_ / 1000.0f) / focalMM_ : 1.0f;
    }

    // dx/dy[t * P + p] for t < M_.
    bool Displacements(std::vector<float> &dx, std::vector<float> &dy, int (*progress)(int)) {
        const size_t P = (size_t)cw_ * ch_;
        cv::Mat ref = cv::Mat::zeros(ch_, cw_, CV_32F);
        for (uint32_t t = 0; t < N_; t++)
            ref += frames_[t];
        ref /= (double)N_;
        cv::Mat mask = Included(cv::Mat());
        const float up = (float)(1 << (down_ - 1));
        if (legacy_) {
            for (uint32_t t = 0; t < M_; t++) {
                cv::Mat d = (frames_[t] - ref) * 4095.0;
                d.setTo(0, mask == 0);
                std::memcpy(&dx[t * P], d.ptr<float>(), P * sizeof(float));
                if (progress != nullptr && (t % 16) == 0 && progress((int)(90.0 * t / M_)) != 0)
                    return false;
            }
            return true;
        }
        cv::Mat ix, iy;
        // Five-point central differences (no cross smoothing): accurate up to mid frequencies,
        // which the reduced frames reach.
        const cv::Mat k5 = (cv::Mat_<float>(1, 5) << 1.0f / 12, -8.0f / 12, 0, 8.0f / 12, -1.0f / 12);
        cv::filter2D(ref, ix, CV_32F, k5, cv::Point(-1, -1), 0, cv::BORDER_REPLICATE);
        cv::filter2D(ref, iy, CV_32F, k5.t(), cv::Point(-1, -1), 0, cv::BORDER_REPLICATE);
        const double sg = sigma_ > 0 ? sigma_ : 1.0;
        auto smooth = [&](const cv::Mat &m) {
            cv::Mat o;
            cv::GaussianBlur(m, o, cv::Size(0, 0), sg);
            return o;
        };
        cv::Mat jxx = smooth(ix.mul(ix)), jxy = smooth(ix.mul(iy)), jyy = smooth(iy.mul(iy));
        // Per pixel: 0 no texture, 1 full solve, 2 across the edge only (unit normal in ex, ey).
        cv::Mat kind(ch_, cw_, CV_8U), ex(ch_, cw_, CV_32F), ey(ch_, cw_, CV_32F), lmaxM(ch_, cw_, CV_32F);
        for (int y = 0; y < ch_; y++)
            for (int x = 0; x < cw_; x++) {
                const double a = jxx.at<float>(y, x), b = jxy.at<float>(y, x), c = jyy.at<float>(y, x);
                const double disc = std::sqrt(std::max(0.0, (a - c) * (a - c) / 4 + b * b));
                const double lmax = (a + c) / 2 + disc, lmin = (a + c) / 2 - disc;
                double vx = std::abs(b) > 1e-12 ? lmax - c : (a >= c ? 1 : 0), vy = std::abs(b) > 1e-12 ? b : (a >= c ? 0 : 1);
                const double nrm = std::hypot(vx, vy);
                ex.at<float>(y, x) = (float)(vx / nrm);
                ey.at<float>(y, x) = (float)(vy / nrm);
                lmaxM.at<float>(y, x) = (float)lmax;
                uint8_t k = 1;
                if (lmax < minEig_ || !mask.at<uint8_t>(y, x))
                    k = 0;
                else if (lmin < minEig_ || lmax > maxRatio_ * lmin)
                    k = 2;
                kind.at<uint8_t>(y, x) = k;
            }
        // Frames are solved in parallel batches; progress is reported between batches on the
        // calling thread (a callback into Mono from a pool thread would attach that thread).
        const int batch = std::max(1, cv::getNumThreads()) * 4;
        for (int t0 = 0; t0 < (int)M_; t0 += batch) {
            const int t1 = std::min((int)M_, t0 + batch);
            cv::parallel_for_(cv::Range(t0, t1), [&](const cv::Range &range) {
                for (int t = range.start; t < range.end; t++) {
                    // Three Gauss-Newton steps: the frame is resampled at x + d and the rest of
                    // the motion solved again, so the gradient approximation does not bias d.
                    cv::Mat ux = cv::Mat::zeros(ch_, cw_, CV_32F), uy = cv::Mat::zeros(ch_, cw_, CV_32F);
                    cv::Mat mapx(ch_, cw_, CV_32F), mapy(ch_, cw_, CV_32F), warped;
                    for (int iter = 0; iter < 3; iter++) {
                        if (iter > 0) {
                            for (int y = 0; y < ch_; y++)
                                for (int x = 0; x < cw_; x++) {
                                    mapx.at<float>(y, x) = x + ux.at<float>(y, x);
                                    mapy.at<float>(y, x) = y + uy.at<float>(y, x);
                                }
                            cv::remap(frames_[t], warped, mapx, mapy, cv::INTER_CUBIC, cv::BORDER_REPLICATE);
                        }
                        cv::Mat it = (iter == 0 ? frames_[t] : warped) - ref;
                        cv::Mat bx = smooth(ix.mul(it)), by = smooth(iy.mul(it));
                        for (int y = 0; y < ch_; y++)
                            for (int x = 0; x < cw_; x++) {
                                float u = 0, v = 0;
                                const uint8_t k = kind.at<uint8_t>(y, x);
                                const float b1 = bx.at<float>(y, x), b2 = by.at<float>(y, x);
                                if (k == 1) {
                                    const float a = jxx.at<float>(y, x), b = jxy.at<float>(y, x), c = jyy.at<float>(y, x);
                                    const float det = a * c - b * b;
                                    u = -(c * b1 - b * b2) / det;
                                    v = -(-b * b1 + a * b2) / det;
                                } else if (k == 2) {
                                    const float e1 = ex.at<float>(y, x), e2 = ey.at<float>(y, x);
                                    const float s = -(b1 * e1 + b2 * e2) / lmaxM.at<float>(y, x);
                                    u = s * e1;
                                    v = s * e2;
                                }
                                ux.at<float>(y, x) += u;
                                uy.at<float>(y, x) += v;
                            }
                    }
                    ux *= up;
                    uy *= up;
                    if (median_ == 3 || median_ == 5) {
                        cv::medianBlur(ux, ux, (int)median_);
                        cv::medianBlur(uy, uy, (int)median_);
                    }
                    std::memcpy(&dx[(size_t)t * P], ux.ptr<float>(), P * sizeof(float));
                    std::memcpy(&dy[(size_t)t * P], uy.ptr<float>(), P * sizeof(float));
                }
            });
            if (progress != nullptr && progress((int)(90.0 * t1 / M_)) != 0)
                return false;
        }
        return true;
    }

    // Column t of `d` (M_ x P, frame-major) per pixel -> bins_ complex values per pixel.
    void Spectra(const std::vector<float> &d, std::vector<cf> &out, size_t P) const {
        const size_t rowsPerBlock = 4096;
        for (size_t p0 = 0; p0 < P; p0 += rowsPerBlock) {
            const int n = (int)std::min(rowsPerBlock, P - p0);
            cv::Mat series(n, (int)M_, CV_32F), spec;
            for (int r = 0; r < n; r++) {
                float *row = series.ptr<float>(r);
                for (uint32_t t = 0; t < M_; t++)
                    row[t] = d[(size_t)t * P + p0 + r];
                double mean = 0;
                for (uint32_t t = 0; t < M_; t++)
                    mean += row[t];
                mean /= M_;
                for (uint32_t t = 0; t < M_; t++)
                    row[t] -= (float)mean;
            }
            cv::dft(series, spec, cv::DFT_ROWS | cv::DFT_COMPLEX_OUTPUT);
            for (int r = 0; r < n; r++)
                for (uint32_t k = 0; k < bins_; k++) {
                    const cv::Vec2f c = spec.at<cv::Vec2f>(r, (int)k);
                    out[(p0 + r) * bins_ + k] = cf(c[0], c[1]);
                }
        }
    }

    uint32_t specStart_, N_, W_, H_;
    float fs_, gamma_;
    uint32_t passes_, down_;
    float minEig_, maxRatio_, sigma_, distM_, focalMM_, pixUM_;
    uint32_t median_;
    bool legacy_;
    int cw_, ch_;
    uint32_t M_, bins_;
    std::vector<cv::Mat> frames_;
    cv::Mat distance_, calcMask_, motionLut_, phaseLut_;
    std::vector<cf> X_, Y_;
    std::vector<float> flowX_, flowY_;
};

MotionMap *MM(void *p) { return static_cast<MotionMap *>(p); }

} // namespace

VX_EXPORT void *tensorMmConstructor(uint32_t specStartBin, uint32_t frameCount, uint32_t width, uint32_t height,
                                    float sampleRateHz, float gamma, uint32_t blocks, uint32_t downLevels,
                                    float minEigenValue, float maxEigenRatio, float spatialSigma, float distanceMeters,
                                    float focalMilliMeters, float pixelSizeMicroMeters, uint32_t spatialMedianLen) {
    if (frameCount < 2 || width == 0 || height == 0)
        return nullptr;
    return new MotionMap(specStartBin, frameCount, width, height, sampleRateHz, gamma, blocks, downLevels, minEigenValue,
                         maxEigenRatio, spatialSigma, distanceMeters, focalMilliMeters, pixelSizeMicroMeters,
                         spatialMedianLen, false);
}

VX_EXPORT void *legacyMmConstructor(uint32_t specStartBin, uint32_t frameCount, uint32_t width, uint32_t height,
                                    float sampleRateHz, float gamma, uint32_t blocks) {
    if (frameCount < 2 || width == 0 || height == 0)
        return nullptr;
    return new MotionMap(specStartBin, frameCount, width, height, sampleRateHz, gamma, blocks, 1, 0, 0, 0, 0, 0, 0, 0,
                         true);
}

VX_EXPORT void tensorMmDestructor(void *pObj) { delete MM(pObj); }

// There is no PyTorch here: nothing to preload.
VX_EXPORT void torchPreload(uint8_t * /*dummyArray*/, uint32_t /*len*/) {}

VX_EXPORT int32_t tensorMmLoadFrame(void *pObj, uint32_t frameIdx, const uint16_t *frame) {
    return pObj != nullptr && MM(pObj)->Load(frameIdx, frame) ? 0 : -1;
}

VX_EXPORT int32_t tensorMmSetGamma(void *pObj, float gamma) { return pObj != nullptr ? MM(pObj)->SetGamma(gamma) : -1; }

VX_EXPORT uint32_t tensorMmGetPasses(void *pObj) { return pObj != nullptr ? MM(pObj)->Passes() : 0; }

VX_EXPORT void tensorMmClearFrames(void *pObj) {
    if (pObj != nullptr)
        MM(pObj)->Clear();
}

VX_EXPORT int32_t tensorMmSetDistanceImage(void *pObj, const void *frameMat) {
    return pObj != nullptr ? MM(pObj)->SetDistance(vx::ForeignMat(frameMat)) : -1;
}

VX_EXPORT int32_t tensorMmSetCalculationMask(void *pObj, const void *frameMat) {
    return pObj != nullptr ? MM(pObj)->SetMask(vx::ForeignMat(frameMat)) : -1;
}

VX_EXPORT int32_t tensorMmSetColorMap(void *pObj, const void *frameMat) {
    return pObj != nullptr ? MM(pObj)->SetLut(vx::ForeignMat(frameMat), false) : -1;
}

VX_EXPORT int32_t tensorPmSetColorMap(void *pObj, const void *frameMat) {
    return pObj != nullptr ? MM(pObj)->SetLut(vx::ForeignMat(frameMat), true) : -1;
}

// 0 when done, 1 when the progress callback asked to stop, -1 without frames.
VX_EXPORT int32_t tensorMmCalculateMotionMap(void *pObj, int (*callback)(int), uint8_t calcFlow) {
    return pObj != nullptr ? MM(pObj)->Calculate(callback, calcFlow != 0) : -1;
}

VX_EXPORT float tensorMmPixelMeasurement(void *pObj, uint32_t binIdx, uint32_t measType, uint32_t direction,
                                         float pixelFrac, const void *inclusionMat) {
    if (pObj == nullptr)
        return -1.0f;
    MotionMap *m = MM(pObj);
    return MotionMap::RangeValue(m->SliceMap(binIdx, measType, direction), m->Included(vx::ForeignMat(inclusionMat)), pixelFrac);
}

VX_EXPORT float tensorMmCompositeMeasurement(void *pObj, uint32_t type, uint32_t measType, uint32_t direction,
                                             float pixelFrac, const void *inclusionMat, int startBin, int endBin) {
    if (pObj == nullptr)
        return -1.0f;
    MotionMap *m = MM(pObj);
    return MotionMap::RangeValue(m->CompositeMap(type, measType, direction, startBin, endBin),
                                 m->Included(vx::ForeignMat(inclusionMat)), pixelFrac);
}

// statType: 0 largest absolute value, 1 mean + statParam standard deviations, 2 median,
// 3 interquartile range, over the included pixels of the (pre-filtered) composite map.
VX_EXPORT float tensorMmCompositeStatistic(void *pObj, uint32_t type, uint32_t statType, float statParam,
                                           uint32_t measType, uint32_t direction, const void *inclusionMat,
                                           int startBin, int endBin, uint32_t preFilter, uint32_t preFilterKernel) {
    if (pObj == nullptr)
        return -1.0f;
    MotionMap *m = MM(pObj);
    cv::Mat map = MotionMap::PreFilter(m->CompositeMap(type, measType, direction, startBin, endBin), preFilter, preFilterKernel);
    std::vector<float> v = MotionMap::Values(map, m->Included(vx::ForeignMat(inclusionMat)));
    if (v.empty())
        return 0.0f;
    auto quant = [&](double q) {
        std::vector<float> s = v;
        size_t i = (size_t)std::lround(q * (s.size() - 1));
        std::nth_element(s.begin(), s.begin() + i, s.end());
        return s[i];
    };
    switch (statType) {
    case 0: {
        float mx = 0;
        for (float f : v)
            mx = std::max(mx, std::abs(f));
        return mx;
    }
    case 1: {
        double s = 0, s2 = 0;
        for (float f : v) {
            s += f;
            s2 += (double)f * f;
        }
        const double mean = s / v.size();
        return (float)(mean + statParam * std::sqrt(std::max(0.0, s2 / v.size() - mean * mean)));
    }
    case 2: return quant(0.5);
    case 3: return quant(0.75) - quant(0.25);
    default: return 0.0f;
    }
}

// The composite values of the included pixels (at most `count`); returns how many were written.
VX_EXPORT int32_t tensorMmCompositeMeasurements(void *pObj, float *measurements, uint32_t count, uint32_t type,
                                                uint32_t measType, uint32_t direction, const void *inclusionMat,
                                                int startBin, int endBin, uint32_t preFilter, uint32_t preFilterKernel) {
    if (pObj == nullptr || measurements == nullptr)
        return 0;
    MotionMap *m = MM(pObj);
    cv::Mat map = MotionMap::PreFilter(m->CompositeMap(type, measType, direction, startBin, endBin), preFilter, preFilterKernel);
    std::vector<float> v = MotionMap::Values(map, m->Included(vx::ForeignMat(inclusionMat)));
    const size_t n = std::min<size_t>(count, v.size());
    std::copy(v.begin(), v.begin() + n, measurements);
    return (int32_t)n;
}

// How many values CompositeMeasurements can return: one per map pixel.
VX_EXPORT int32_t tensorMmMaxMeasurements(void *pObj) { return pObj != nullptr ? (int32_t)MM(pObj)->MapSize() : 0; }

VX_EXPORT int32_t tensorMmSlice(void *pObj, uint32_t binIdx, uint8_t *frame, uint32_t count, uint32_t measType,
                                uint32_t direction, uint32_t gaussKernel, float gaussSigma, float lowerBound,
                                float upperBound, float transparency, uint8_t fillBelow, uint8_t fillAbove,
                                const void *inclusionMat) {
    if (pObj == nullptr)
        return -1;
    cv::Mat map = MM(pObj)->SliceMap(binIdx, measType, direction);
    return MM(pObj)->Render(map, map, false, frame, count, gaussKernel, gaussSigma, lowerBound, upperBound, transparency,
                            fillBelow != 0, fillAbove != 0, vx::ForeignMat(inclusionMat));
}

VX_EXPORT int32_t tensorMmCompositeSlice(void *pObj, uint32_t type, uint8_t *frame, uint32_t count, uint32_t measType,
                                         uint32_t direction, uint32_t gaussKernel, float gaussSigma, float lowerBound,
                                         float upperBound, float transparency, uint8_t fillBelow, uint8_t fillAbove,
                                         const void *inclusionMat, int startBin, int endBin) {
    if (pObj == nullptr)
        return -1;
    cv::Mat map = MM(pObj)->CompositeMap(type, measType, direction, startBin, endBin);
    return MM(pObj)->Render(map, map, false, frame, count, gaussKernel, gaussSigma, lowerBound, upperBound, transparency,
                            fillBelow != 0, fillAbove != 0, vx::ForeignMat(inclusionMat));
}

// Phase at a bin, coloured with the phase map, where the amplitude lies in the lower..upper range.
VX_EXPORT int32_t tensorPmSlice(void *pObj, uint32_t binIdx, uint8_t *frame, uint32_t count, uint32_t measType,
                                uint32_t direction, uint32_t gaussKernel, float gaussSigma, float lowerBound,
                                float upperBound, float transparency, uint8_t fillBelow, uint8_t fillAbove,
                                const void *inclusionMat) {
    if (pObj == nullptr)
        return -1;
    return MM(pObj)->Render(MM(pObj)->PhaseMap(binIdx, direction), MM(pObj)->SliceMap(binIdx, measType, direction), true,
                            frame, count, gaussKernel, gaussSigma, lowerBound, upperBound, transparency, fillBelow != 0,
                            fillAbove != 0, vx::ForeignMat(inclusionMat));
}

VX_EXPORT int32_t tensorMmMaxSpectrum(void *pObj, uint32_t measType, uint32_t direction, float *spectrum, uint32_t bins,
                                      const void *inclusionMat) {
    return pObj != nullptr ? MM(pObj)->Spectrum(0, measType, direction, spectrum, bins, vx::ForeignMat(inclusionMat)) : -1;
}

VX_EXPORT int32_t tensorMmAvgSpectrum(void *pObj, uint32_t measType, uint32_t direction, float *spectrum, uint32_t bins,
                                      const void *inclusionMat) {
    return pObj != nullptr ? MM(pObj)->Spectrum(1, measType, direction, spectrum, bins, vx::ForeignMat(inclusionMat)) : -1;
}

VX_EXPORT int32_t tensorMmStdDevSpectrum(void *pObj, uint32_t measType, uint32_t direction, float *spectrum,
                                         uint32_t bins, const void *inclusionMat) {
    return pObj != nullptr ? MM(pObj)->Spectrum(2, measType, direction, spectrum, bins, vx::ForeignMat(inclusionMat)) : -1;
}

VX_EXPORT int32_t tensorMmSave(void *pObj, const char16_t *filename) {
    return pObj != nullptr ? MM(pObj)->Save(vx::Utf8(filename)) : -1;
}

VX_EXPORT int32_t tensorMmLoad(void *pObj, const char16_t *filename) {
    return pObj != nullptr ? MM(pObj)->LoadFile(vx::Utf8(filename)) : -1;
}

VX_EXPORT int32_t tensorMfSave(void *pObj, const char16_t *filename) {
    return pObj != nullptr ? MM(pObj)->SaveFlow(vx::Utf8(filename)) : -1;
}

VX_EXPORT int32_t tensorMfLoad(void *pObj, const char16_t *filename) {
    return pObj != nullptr ? MM(pObj)->LoadFlow(vx::Utf8(filename)) : -1;
}
