// Pyramid amplification (PyramidAmplification.cs): the "noise reduction" variant of the
// amplification in AmplificationUtility / LiveAmplification_OCV (frame + ampFactor * (frame -
// reference)). The difference between a frame and its reference frame is split into a Laplacian
// pyramid of `levels` levels (OpenCV pyrDown / pyrUp); in every band the differences smaller than
// quantisation noise are cored away (soft threshold, 1 count on the 12-bit scale in the finest band,
// halving per level) before the bands and the low-pass residual are amplified and added to the
// frame. A motion thus comes out about (1 + ampFactor) times larger while pixel noise is not
// amplified. levels <= 1 amplifies the plain difference.
// The result then goes through the same clamp / brightness / threshold steps as the managed path:
// 12-bit data (0..4095), brightness adds 200 per level, full thresholds (0..4095) shift to 8 bits,
// other thresholds stretch low..high onto 0..255 (or 0..4095 for the 16-bit output).
#include "vision.h"

#include <opencv2/imgproc.hpp>

#include <atomic>
#include <vector>

namespace {

class PyramidAmplifier {
public:
    void SetResolution(int width, int height) {
        width_ = width;
        height_ = height;
    }
    void SetLevels(int levels) { levels_ = levels; }

    // frame + ampFactor * (the difference without its finest band); no reference: the frame.
    // Pixels whose mask byte is 0 keep the frame's value.
    cv::Mat Amplify(const cv::Mat &frame, const cv::Mat &ref, const uint8_t *mask, double ampFactor,
                    float noise = 1.0f) const {
        if (ref.empty() || ref.size() != frame.size())
            return frame.clone();
        cv::Mat diff = frame - ref;
        const int levels = levels_.load();
        cv::Mat motion = diff;
        if (levels > 1 && std::min(diff.rows, diff.cols) >= 4) {
            std::vector<cv::Mat> g(1, diff);
            while ((int)g.size() < levels && std::min(g.back().rows, g.back().cols) >= 8) {
                cv::Mat down;
                cv::pyrDown(g.back(), down);
                g.push_back(down);
            }
            motion = g.back(); // the residual is kept whole
            for (int l = (int)g.size() - 2; l >= 0; l--) {
                cv::Mat up, band;
                cv::pyrUp(g[l + 1], up, g[l].size());
                band = g[l] - up;
                Core(band, noise / (float)(1 << l));
                cv::pyrUp(motion, up, g[l].size());
                motion = up + band;
            }
        }
        cv::Mat out = frame + motion * ampFactor;
        if (mask != nullptr) {
            cv::Mat m(frame.rows, frame.cols, CV_8U, const_cast<uint8_t *>(mask));
            frame.copyTo(out, m == 0);
        }
        return out;
    }

private:
    // Soft threshold: values within +-t become 0, the others move t towards 0.
    static void Core(cv::Mat &band, float t) {
        for (int y = 0; y < band.rows; y++) {
            float *r = band.ptr<float>(y);
            for (int x = 0; x < band.cols; x++)
                r[x] = r[x] > t ? r[x] - t : (r[x] < -t ? r[x] + t : 0.0f);
        }
    }

    int width_ = 0, height_ = 0;
    std::atomic<int> levels_{4};
};

// The managed per-pixel steps after amplification, on the 12-bit scale.
inline int Clamp12Bright(float a, int brightnessLevel) {
    int v = (int)a;
    if (v < 0)
        return 0;
    if (v > 4095)
        return 4095;
    v += 200 * brightnessLevel;
    return v > 4095 ? 4095 : (v < 0 ? 0 : v);
}

inline int Stretch(int v, int low, int high, int top) {
    if (v < low)
        return 0;
    if (v > high)
        return top;
    return (int)(((double)(v - low) / (high - low)) * top);
}

cv::Mat Words(const uint16_t *p, int width, int height) {
    cv::Mat f;
    cv::Mat(height, width, CV_16U, const_cast<uint16_t *>(p)).convertTo(f, CV_32F);
    return f;
}

cv::Mat Single32F(const cv::Mat &m) {
    cv::Mat g = m, f;
    if (m.channels() == 3)
        cv::cvtColor(m, g, cv::COLOR_BGR2GRAY);
    else if (m.channels() == 4)
        cv::cvtColor(m, g, cv::COLOR_BGRA2GRAY);
    g.convertTo(f, CV_32F);
    return f;
}

} // namespace

VX_EXPORT void *pyramidAmplificationConstructor() { return new PyramidAmplifier(); }

VX_EXPORT void pyramidAmplificationDestructor(void *pObj) { delete static_cast<PyramidAmplifier *>(pObj); }

VX_EXPORT void pyramidAmplificationSetResolution(void *pObj, int width, int height) {
    if (pObj != nullptr)
        static_cast<PyramidAmplifier *>(pObj)->SetResolution(width, height);
}

VX_EXPORT void pyramidAmplificationSetLevels(void *pObj, int levels) {
    if (pObj != nullptr)
        static_cast<PyramidAmplifier *>(pObj)->SetLevels(levels);
}

// 12-bit frame and reference (reference may be null) to an 8-bit frame.
VX_EXPORT void pyramidAmplificationAmplifyFrame8(void *pObj, const uint16_t *frame, const uint16_t *refFrame,
                                                 uint8_t *outFrame, const uint8_t *regionMask, int width, int height,
                                                 double ampFactor, int brightnessLevel, int threshold_low,
                                                 int threshold_high) {
    if (pObj == nullptr || frame == nullptr || outFrame == nullptr || width <= 0 || height <= 0)
        return;
    cv::Mat ref = refFrame != nullptr ? Words(refFrame, width, height) : cv::Mat();
    cv::Mat a = static_cast<PyramidAmplifier *>(pObj)->Amplify(Words(frame, width, height), ref, regionMask, ampFactor);
    const bool full = threshold_low == 0 && threshold_high == 4095;
    for (int y = 0; y < height; y++) {
        const float *r = a.ptr<float>(y);
        for (int x = 0; x < width; x++) {
            int v = Clamp12Bright(r[x], brightnessLevel);
            outFrame[(size_t)y * width + x] = (uint8_t)(full ? v >> 4 : Stretch(v, threshold_low, threshold_high, 255));
        }
    }
}

// 12-bit frame and reference to a 12-bit result in 16-bit words.
VX_EXPORT void pyramidAmplificationAmplifyFrame16(void *pObj, const uint16_t *frame, const uint16_t *refFrame,
                                                  uint16_t *outFrame, const uint8_t *regionMask, int width, int height,
                                                  double ampFactor, int brightnessLevel, int threshold_low,
                                                  int threshold_high) {
    if (pObj == nullptr || frame == nullptr || outFrame == nullptr || width <= 0 || height <= 0)
        return;
    cv::Mat ref = refFrame != nullptr ? Words(refFrame, width, height) : cv::Mat();
    cv::Mat a = static_cast<PyramidAmplifier *>(pObj)->Amplify(Words(frame, width, height), ref, regionMask, ampFactor);
    const bool full = threshold_low == 0 && threshold_high == 4095;
    for (int y = 0; y < height; y++) {
        const float *r = a.ptr<float>(y);
        for (int x = 0; x < width; x++) {
            int v = Clamp12Bright(r[x], brightnessLevel);
            outFrame[(size_t)y * width + x] = (uint16_t)(full ? v : Stretch(v, threshold_low, threshold_high, 4095));
        }
    }
}

// Mats (single channel, any depth; LiveAmplification_OCV hands 8-bit levels in 16U Mats) to an
// 8-bit frame: values are on the Mat's own 8-bit scale, so the thresholds (0..255 there) stretch
// low..high onto 0..255, the noise threshold and a brightness level are 1/16 of the 12-bit ones.
VX_EXPORT void pyramidAmplificationAmplifyFrameMat(void *pObj, const void *frameMat, const void *refFrameMat,
                                                   uint8_t *outFrame, const uint8_t *regionMask, int width, int height,
                                                   double ampFactor, int brightnessLevel, int threshold_low,
                                                   int threshold_high) {
    cv::Mat f = vx::ForeignMat(frameMat);
    if (pObj == nullptr || f.empty() || outFrame == nullptr)
        return;
    cv::Mat r = vx::ForeignMat(refFrameMat);
    cv::Mat a = static_cast<PyramidAmplifier *>(pObj)->Amplify(Single32F(f), r.empty() ? cv::Mat() : Single32F(r),
                                                               regionMask, ampFactor, 1.0f / 16.0f);
    const int w = std::min(width, a.cols), h = std::min(height, a.rows);
    const int high = threshold_high > threshold_low ? threshold_high : threshold_low + 1;
    for (int y = 0; y < h; y++) {
        const float *row = a.ptr<float>(y);
        for (int x = 0; x < w; x++) {
            int v = (int)row[x];
            v = v < 0 ? 0 : v + (int)(12.5 * brightnessLevel);
            outFrame[(size_t)y * width + x] = (uint8_t)Stretch(v, threshold_low, high, 255);
        }
    }
}
