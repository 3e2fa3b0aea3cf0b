// TensorOpticalFlowManaged (004 Displacement, "tensor flow"): the displacement waveform of one
// region over a recording. Frames are loaded in any order (Parallel.For); TestDisplacement then
// measures, for every frame, how far the region's content moved against frame 0: a coarse-to-fine
// (OpenCV pyramid) Lucas-Kanade translation solved with the region's structure tensor
// G = sum [Ix^2 IxIy; IxIy Iy^2]. The pyramid has log2(winSize)+1 levels (the wrapper passes
// winSize = 2^(levels-1)); the region is the square of 8 * winSize pixels whose top-left corner
// is (ROIx, ROIy). Frames whose tensor has a smallest eigenvalue (per pixel, on the 0..1 scale)
// under noiseThresh carry no measurable texture and keep the previous value; where the
// eigenvalue ratio exceeds maxEigenThresh (an edge), only the motion across the edge is solved.
#include "vision.h"

#include <opencv2/imgproc.hpp>

#include <cmath>
#include <vector>

namespace {

class TensorOpticalFlow {
public:
    TensorOpticalFlow(uint32_t frameCount, uint32_t width, uint32_t height, uint32_t winSize, float noiseThresh,
                      float maxEigenThresh)
        : frames_(frameCount), width_(width), height_(height), winSize_(winSize < 1 ? 1 : winSize),
          noise_(noiseThresh), maxRatio_(maxEigenThresh) {}

    bool Load(uint32_t idx, const uint16_t *frame) {
        if (idx >= frames_.size() || frame == nullptr)
            return false;
        frames_[idx].assign(frame, frame + (size_t)width_ * height_);
        return true;
    }

    bool Displacement(uint32_t roiX, uint32_t roiY, double factor, double *x, uint32_t xLen, double *y,
                      uint32_t yLen) const {
        if (frames_.empty() || frames_[0].empty() || roiX >= width_ || roiY >= height_)
            return false;
        const int side = (int)(8 * winSize_);
        cv::Rect roi((int)roiX, (int)roiY, std::min(side, (int)(width_ - roiX)), std::min(side, (int)(height_ - roiY)));
        // The patch read from every frame: the region with a margin of half its size.
        const int margin = side / 2;
        cv::Rect patch(roi.x - margin, roi.y - margin, roi.width + 2 * margin, roi.height + 2 * margin);
        patch &= cv::Rect(0, 0, (int)width_, (int)height_);
        const cv::Rect inner(roi.x - patch.x, roi.y - patch.y, roi.width, roi.height);
        int levels = 1;
        while ((1u << (levels - 1)) < winSize_ && std::min(roi.width, roi.height) >> levels >= 4)
            levels++;

        std::vector<cv::Mat> ref = Pyramid(0, patch, levels);
        const size_t n = std::min<size_t>(frames_.size(), std::min(xLen, yLen));
        std::vector<cv::Point2d> d(n);
        std::vector<char> valid(n, 0);
        cv::parallel_for_(cv::Range(0, (int)n), [&](const cv::Range &r) {
            for (int i = r.start; i < r.end; i++) {
                if (frames_[i].empty())
                    continue;
                valid[i] = Track(ref, Pyramid(i, patch, levels), inner, d[i]) ? 1 : 0;
            }
        });
        cv::Point2d last(0, 0);
        for (size_t i = 0; i < n; i++) {
            if (valid[i])
                last = d[i];
            x[i] = last.x * factor;
            y[i] = last.y * factor;
        }
        return true;
    }

private:
    std::vector<cv::Mat> Pyramid(size_t idx, const cv::Rect &patch, int levels) const {
        cv::Mat full((int)height_, (int)width_, CV_16U, const_cast<uint16_t *>(frames_[idx].data()));
        std::vector<cv::Mat> p(1);
        full(patch).convertTo(p[0], CV_32F, 1.0 / 4095.0);
        for (int l = 1; l < levels; l++) {
            cv::Mat down;
            cv::pyrDown(p.back(), down);
            p.push_back(down);
        }
        return p;
    }

    // Translation of `cur` against `ref` inside `inner`, coarse to fine.
    bool Track(const std::vector<cv::Mat> &ref, const std::vector<cv::Mat> &cur, const cv::Rect &inner,
               cv::Point2d &out) const {
        cv::Point2d d(0, 0);
        bool ok = false;
        for (int l = (int)ref.size() - 1; l >= 0; l--) {
            const double s = 1.0 / (1 << l);
            cv::Rect in((int)std::floor(inner.x * s), (int)std::floor(inner.y * s), std::max(2, (int)(inner.width * s)),
                        std::max(2, (int)(inner.height * s)));
            in &= cv::Rect(0, 0, ref[l].cols, ref[l].rows);
            cv::Mat gx, gy;
            cv::Sobel(ref[l], gx, CV_32F, 1, 0, 3, 0.125);
            cv::Sobel(ref[l], gy, CV_32F, 0, 1, 3, 0.125);
            const cv::Mat ix = gx(in), iy = gy(in), r0 = ref[l](in);
            const double sxx = ix.dot(ix), sxy = ix.dot(iy), syy = iy.dot(iy);
            const double tr = sxx + syy, det = sxx * syy - sxy * sxy;
            const double disc = std::sqrt(std::max(0.0, tr * tr / 4 - det));
            const double lmax = tr / 2 + disc, lmin = tr / 2 - disc;
            const double npix = (double)in.area();
            if (lmax / npix < noise_) {
                if (l > 0)
                    d *= 2.0;
                continue;
            }
            // Direction of the strongest gradient (eigenvector of lmax).
            cv::Point2d e = std::abs(sxy) > 1e-12 ? cv::Point2d(lmax - syy, sxy) : (sxx >= syy ? cv::Point2d(1, 0) : cv::Point2d(0, 1));
            e *= 1.0 / std::hypot(e.x, e.y);
            const bool edge = lmin / npix < noise_ || lmax > maxRatio_ * lmin;
            for (int it = 0; it < 20; it++) {
                cv::Mat warped;
                cv::Mat m = (cv::Mat_<double>(2, 3) << 1, 0, d.x, 0, 1, d.y);
                cv::warpAffine(cur[l], warped, m, cur[l].size(), cv::INTER_LINEAR | cv::WARP_INVERSE_MAP, cv::BORDER_REPLICATE);
                cv::Mat it0 = warped(in) - r0;
                const double bx = ix.dot(it0), by = iy.dot(it0);
                cv::Point2d inc;
                if (edge) {
                    const double b = bx * e.x + by * e.y;
                    inc = -e * (b / lmax);
                } else {
                    inc = cv::Point2d(-(syy * bx - sxy * by) / det, -(-sxy * bx + sxx * by) / det);
                }
                d += inc;
                if (std::hypot(inc.x, inc.y) < 1e-4)
                    break;
            }
            ok = true;
            if (l > 0)
                d *= 2.0;
        }
        out = d;
        return ok;
    }

    std::vector<std::vector<uint16_t>> frames_;
    uint32_t width_, height_, winSize_;
    float noise_, maxRatio_;
};

} // namespace

VX_EXPORT void *tensorOfConstructor(uint32_t frameCount, uint32_t width, uint32_t height, uint32_t /*blocks*/,
                                    uint32_t winSize, float noiseThresh, float maxEigenThresh) {
    if (frameCount == 0 || width == 0 || height == 0)
        return nullptr;
    return new TensorOpticalFlow(frameCount, width, height, winSize, noiseThresh, maxEigenThresh);
}

VX_EXPORT void tensorOfDestructor(void *pObj) { delete static_cast<TensorOpticalFlow *>(pObj); }

// 0 on success.
VX_EXPORT int32_t tensorOfLoadFrame(void *pObj, uint32_t frameIdx, const uint16_t *frame) {
    return pObj != nullptr && static_cast<TensorOpticalFlow *>(pObj)->Load(frameIdx, frame) ? 0 : -1;
}

// Writes min(xLen, yLen, frameCount) displacements (pixels times factor) of the region at
// (ROIx, ROIy) against frame 0; 0 on success.
VX_EXPORT int32_t tensorOfTestDisplacement(void *pObj, uint32_t ROIx, uint32_t ROIy, double factor, double *x,
                                           uint32_t xLen, double *y, uint32_t yLen) {
    if (pObj == nullptr || x == nullptr || y == nullptr)
        return -1;
    return static_cast<TensorOpticalFlow *>(pObj)->Displacement(ROIx, ROIy, factor, x, xLen, y, yLen) ? 0 : -1;
}
