// Stereo matching for StereoHelperExt (021): dense 8-bit left/right images of equal size.
// Matching is normalised cross-correlation (OpenCV matchTemplate) refined to sub-pixel by a
// parabola through the peak; feature pairs come from Shi-Tomasi corners of the left image
// matched the same way. showFeatures/showMatches ask for a debug window, which is not shown here.
#include "vision.h"

#include <opencv2/imgproc.hpp>

#include <algorithm>
#include <cmath>
#include <vector>

namespace {

const int kHalf = 15;        // template half size (31 x 31)
const double kMinScore = 0.6; // weakest correlation taken as a match

double Sub(float a, float b, float c) {
    const double den = a - 2.0 * b + c;
    return std::abs(den) > 1e-9 ? 0.5 * (a - c) / den : 0.0;
}

// The position in `right` matching the template of `left` centred on (x, y), searched in the
// rows y +- band; false when the correlation is weak or the template leaves the image.
bool Match(const cv::Mat &left, const cv::Mat &right, int x, int y, int band, cv::Point2d &out, double *score = nullptr) {
    cv::Rect t(x - kHalf, y - kHalf, 2 * kHalf + 1, 2 * kHalf + 1);
    if ((t & cv::Rect(0, 0, left.cols, left.rows)) != t)
        return false;
    cv::Rect s(0, std::max(0, t.y - band), right.cols, 0);
    s.height = std::min(right.rows, t.y + t.height + band) - s.y;
    if (s.height < t.height)
        return false;
    cv::Mat res;
    cv::matchTemplate(right(s), left(t), res, cv::TM_CCOEFF_NORMED);
    double maxv;
    cv::Point p;
    cv::minMaxLoc(res, nullptr, &maxv, nullptr, &p);
    if (score != nullptr)
        *score = maxv;
    if (!(maxv >= kMinScore))
        return false;
    double dx = 0, dy = 0;
    if (p.x > 0 && p.x < res.cols - 1)
        dx = Sub(res.at<float>(p.y, p.x - 1), res.at<float>(p.y, p.x), res.at<float>(p.y, p.x + 1));
    if (p.y > 0 && p.y < res.rows - 1)
        dy = Sub(res.at<float>(p.y - 1, p.x), res.at<float>(p.y, p.x), res.at<float>(p.y + 1, p.x));
    out = cv::Point2d(s.x + p.x + dx + kHalf, s.y + p.y + dy + kHalf);
    return true;
}

} // namespace

// The right-image point of the left-image point (left_x, left_y): 0 on success.
VX_EXPORT int32_t GetStereoMatch(const uint8_t *pLeftImg, const uint8_t *pRightImg, int width, int height, int left_x,
                                 int left_y, double *right_x, double *right_y, int /*showFeatures*/) {
    if (pLeftImg == nullptr || pRightImg == nullptr || right_x == nullptr || right_y == nullptr)
        return -1;
    cv::Mat l(height, width, CV_8U, const_cast<uint8_t *>(pLeftImg)), r(height, width, CV_8U, const_cast<uint8_t *>(pRightImg));
    cv::Point2d p;
    if (!Match(l, r, left_x, left_y, height / 8, p))
        return 1;
    *right_x = p.x;
    *right_y = p.y;
    return 0;
}

// The shift (left minus right position) of the best-textured point in the columns
// roi_x .. roi_x + roi_width of the left image: 0 on success, 1 when nothing matches.
VX_EXPORT int32_t GetBestSparseMatchInROI(const uint8_t *pLeftImg, const uint8_t *pRightImg, int width, int height,
                                          int roi_x, int roi_width, double *right_x, double *right_y,
                                          int /*showFeatures*/) {
    if (pLeftImg == nullptr || pRightImg == nullptr || right_x == nullptr || right_y == nullptr)
        return 1;
    cv::Mat l(height, width, CV_8U, const_cast<uint8_t *>(pLeftImg)), r(height, width, CV_8U, const_cast<uint8_t *>(pRightImg));
    cv::Rect roi(roi_x, 0, roi_width, height);
    roi &= cv::Rect(kHalf, kHalf, width - 2 * kHalf, height - 2 * kHalf);
    if (roi.area() <= 0)
        return 1;
    std::vector<cv::Point2f> corners;
    cv::goodFeaturesToTrack(l(roi), corners, 16, 0.01, 5);
    double best = -1;
    for (const cv::Point2f &c : corners) {
        cv::Point2d p;
        double score;
        const int x = (int)std::lround(c.x) + roi.x, y = (int)std::lround(c.y) + roi.y;
        if (Match(l, r, x, y, height, p, &score) && score > best) {
            best = score;
            *right_x = x - p.x;
            *right_y = y - p.y;
        }
    }
    return best >= 0 ? 0 : 1;
}

// Up to 16 matched feature pairs (float x, y each) of the two images: 0 on success.
VX_EXPORT int32_t findBestCorrespondences(const uint8_t *pLeftImg, const uint8_t *pRightImg, int width, int height,
                                          int *numFound, float *leftFeatures, float *rightFeatures, int /*showMatches*/) {
    if (pLeftImg == nullptr || pRightImg == nullptr || numFound == nullptr || leftFeatures == nullptr ||
        rightFeatures == nullptr)
        return -1;
    *numFound = 0;
    cv::Mat l(height, width, CV_8U, const_cast<uint8_t *>(pLeftImg)), r(height, width, CV_8U, const_cast<uint8_t *>(pRightImg));
    std::vector<cv::Point2f> corners;
    cv::goodFeaturesToTrack(l, corners, 64, 0.01, 8);
    struct Pair { double score; cv::Point2f a; cv::Point2d b; };
    std::vector<Pair> pairs;
    for (const cv::Point2f &c : corners) {
        cv::Point2d p;
        double score;
        if (Match(l, r, (int)std::lround(c.x), (int)std::lround(c.y), height / 8, p, &score))
            pairs.push_back({score, c, p});
    }
    std::sort(pairs.begin(), pairs.end(), [](const Pair &a, const Pair &b) { return a.score > b.score; });
    const int n = std::min<int>(16, (int)pairs.size());
    for (int i = 0; i < n; i++) {
        leftFeatures[2 * i] = pairs[i].a.x;
        leftFeatures[2 * i + 1] = pairs[i].a.y;
        rightFeatures[2 * i] = (float)pairs[i].b.x;
        rightFeatures[2 * i + 1] = (float)pairs[i].b.y;
    }
    *numFound = n;
    return 0;
}
