// Video stabilisation (StaticOpenCVInvoke / StabilizeOpenCV / ImageStabilization in 021): one
// stabiliser per process, driven by CreateVideoStab -> AddVideoStabRoi* -> InitializeVideoStab ->
// DoWork(progress) -> CheckForErrors -> DestroyVideoStab. Source and destination are chunk
// recordings (name.quavirex + name/name_NNNN.div) read and written through native/DBAccess.
//
// Motion: Shi-Tomasi corners of each frame (inside the ROIs when some are given) tracked into the
// next frame with pyramidal Lucas-Kanade (OpenCV), fitted by RANSAC with the configured model
// (0 translation, 1-4 similarity, 5 affine, 6 homography; OpenCV videostab's MotionModel
// numbers). The chained frame-to-frame motions give the camera path; it is smoothed with a
// Gaussian of the configured radius (stdev sqrt(radius) unless set) and every frame is warped
// by smoothed * path^-1, so jitter faster than the window is removed. Progress reports 150
// (computing), 200 (performing) and percentages; 300 when the selected regions carry no
// trackable features (CheckForErrors then returns 1).
#include "dbaccess.h"
#include "vision.h"

#include <opencv2/calib3d.hpp>
#include <opencv2/imgproc.hpp>
#include <opencv2/video/tracking.hpp>

#include <atomic>
#include <cmath>
#include <cstdio>
#include <memory>
#include <vector>

extern "C" {
void *ReadHeaderFile(const char *, dba::HeaderFileInfo *, const char *, intptr_t *);
void *CreateHeaderFile(const char *, dba::HeaderFileInfo, const char *, intptr_t *);
uint8_t CloseHeaderFile(void *);
uint8_t UpdateHeaderFile(void *, uint32_t);
void *OpenImageChunkReadOnly(const char *);
void *CreateImageChunk(const char *);
uint8_t ReadImageUnsafe(void *, uint32_t, uint8_t *, uint32_t, int64_t *, uint32_t *);
uint8_t AddImage(void *, const uint8_t *, uint32_t, uint32_t, int64_t, uint32_t);
uint8_t CloseImageChunkUnsafe(void *);
}

namespace {

#pragma pack(push, 1)
// StabilizeOpenCV.VideoStabilizeConfig, Pack = 1, bools as one byte.
struct StabConfig {
    int32_t model;
    uint8_t lin_prog_motion_est;
    int32_t subset;
    float thresh, outlier_ratio, min_inlier_ratio;
    int32_t nkps, extra_kps;
    uint8_t loc_outlier_reject, feature_masks, save_motions, load_motions;
    int32_t radius;
    float stdev;
    uint8_t lin_prog_stab;
    float lps_trim_ratio, lps_w1, lps_w2, lps_w3, lps_w4;
    uint8_t deblur;
    float deblur_sens;
    uint8_t est_trim;
    float trim_ratio;
    uint8_t incl_constr;
    int32_t border_mode;
    uint8_t mosaic;
    float mosaic_stdev;
    uint8_t motion_inpaint;
    float mi_dist_thresh;
    int32_t color_inpaint;
    float ci_radius;
    uint8_t wobble_suppress;
    int32_t ws_period, ws_model, ws_subset;
    float ws_thresh, ws_outlier_ratio, ws_min_inlier_ratio;
    int32_t ws_nkps, ws_extra_kps;
    uint8_t ws_loc_outlier_reject, ws_lp, save_motions2, load_motions2, gpu;
};
#pragma pack(pop)
static_assert(sizeof(StabConfig) == 133, "Marshal.SizeOf(VideoStabilizeConfig) under Mono");

const float kAutoFloat = 3.4028235E+38f;

// A chunk recording opened for reading or writing.
struct Recording {
    std::string header, dir, base;
    dba::HeaderFileInfo info{};
    void *hdr = nullptr;
    void *chunk = nullptr;
    int chunkIdx = -1;

    explicit Recording(const std::string &path) : header(path) {
        std::string p = path;
        size_t slash = p.find_last_of('/');
        std::string folder = slash == std::string::npos ? "" : p.substr(0, slash + 1);
        std::string file = slash == std::string::npos ? p : p.substr(slash + 1);
        size_t dot = file.find_last_of('.');
        base = dot == std::string::npos ? file : file.substr(0, dot);
        dir = folder + base;
    }
    ~Recording() {
        if (chunk != nullptr)
            CloseImageChunkUnsafe(chunk);
        if (hdr != nullptr)
            CloseHeaderFile(hdr);
    }
    std::string Chunk(int k) const {
        char num[32];
        std::snprintf(num, sizeof(num), "_%04d.div", k + 1);
        return dir + "/" + base + num;
    }
    uint32_t FrameBytes() const { return (uint32_t)dba::FormatBytes((uint64_t)info.imageWidth * info.imageHeight, info.imageFormat); }

    bool Read(uint32_t i, std::vector<uint8_t> &buf, int64_t &ts, uint32_t &us) {
        const int k = (int)(i / info.numImagesEachFile);
        if (k != chunkIdx) {
            if (chunk != nullptr)
                CloseImageChunkUnsafe(chunk);
            chunk = OpenImageChunkReadOnly(Chunk(k).c_str());
            chunkIdx = k;
        }
        buf.resize(FrameBytes());
        return chunk != nullptr &&
               ReadImageUnsafe(chunk, i % info.numImagesEachFile, buf.data(), (uint32_t)buf.size(), &ts, &us) == 0;
    }
    bool Write(uint32_t i, const std::vector<uint8_t> &buf, int64_t ts, uint32_t us) {
        const int k = (int)(i / info.numImagesEachFile);
        if (k != chunkIdx) {
            if (chunk != nullptr)
                CloseImageChunkUnsafe(chunk);
            chunk = CreateImageChunk(Chunk(k).c_str());
            chunkIdx = k;
        }
        return chunk != nullptr && AddImage(chunk, buf.data(), (uint32_t)buf.size(), i, ts, us) == 0;
    }
};

// Frame bytes (8-bit, 12-bit packed or 16-bit) to a Mat of 8U or 16U (12-bit values), and back.
cv::Mat Unpack(const std::vector<uint8_t> &b, int w, int h, int format) {
    if (format == 0)
        return cv::Mat(h, w, CV_8U, const_cast<uint8_t *>(b.data())).clone();
    cv::Mat m(h, w, CV_16U);
    for (size_t p = 0; p < (size_t)w * h; p++)
        m.at<uint16_t>((int)(p / w), (int)(p % w)) =
            format == 1 ? dba::Get12(b.data(), p) : reinterpret_cast<const uint16_t *>(b.data())[p];
    return m;
}

void Pack(const cv::Mat &m, std::vector<uint8_t> &b, int format) {
    const size_t n = (size_t)m.rows * m.cols;
    for (size_t p = 0; p < n; p++) {
        const int r = (int)(p / m.cols), c = (int)(p % m.cols);
        if (format == 0)
            b[p] = m.at<uint8_t>(r, c);
        else if (format == 1)
            dba::Put12(b.data(), p, m.at<uint16_t>(r, c));
        else
            reinterpret_cast<uint16_t *>(b.data())[p] = m.at<uint16_t>(r, c);
    }
}

cv::Mat Gray8(const cv::Mat &m) {
    if (m.depth() == CV_8U)
        return m;
    double maxv;
    cv::minMaxLoc(m, nullptr, &maxv);
    cv::Mat g;
    m.convertTo(g, CV_8U, maxv > 4095 ? 255.0 / 65535.0 : 255.0 / 4095.0);
    return g;
}

class VideoStab {
public:
    VideoStab(const std::string &src, const std::string &dst, const StabConfig *cfg) : src_(src), dst_(dst) {
        if (cfg != nullptr) {
            model_ = cfg->model;
            radius_ = cfg->radius;
            stdev_ = cfg->stdev;
            nkps_ = cfg->nkps;
            borderReplicate_ = cfg->border_mode == 1;
        }
    }

    void AddRoi(int x, int y, int w, int h) { rois_.emplace_back(x, y, w, h); }

    int Init() {
        in_.reset(new Recording(src_));
        intptr_t status = 0;
        in_->hdr = ReadHeaderFile(src_.c_str(), &in_->info, "v3.0", &status);
        if (in_->hdr == nullptr || in_->info.capFormat != 0 || in_->info.numImagesEachFile == 0 ||
            dba::FormatBytes(1, in_->info.imageFormat) == 0) {
            error_ = 2;
            return -1;
        }
        return 0;
    }

    void Run(void (*progress)(int)) {
        auto report = [&](int v) {
            if (progress != nullptr)
                progress(v);
        };
        if (in_ == nullptr || in_->hdr == nullptr) {
            error_ = 2;
            return;
        }
        const int w = in_->info.imageWidth, h = in_->info.imageHeight, fmt = in_->info.imageFormat;
        const uint32_t n = in_->info.totalNumImages;
        report(150);
        // Camera path: path[i] maps frame 0 coordinates into frame i.
        std::vector<cv::Mat> path(n);
        cv::Mat mask;
        if (!rois_.empty()) {
            mask = cv::Mat::zeros(h, w, CV_8U);
            for (const cv::Rect &r : rois_)
                mask(r & cv::Rect(0, 0, w, h)).setTo(255);
        }
        std::vector<uint8_t> buf;
        int64_t ts;
        uint32_t us;
        cv::Mat prev;
        for (uint32_t i = 0; i < n; i++) {
            if (cancel_)
                return;
            if (!in_->Read(i, buf, ts, us)) {
                error_ = 2;
                return;
            }
            cv::Mat g = Gray8(Unpack(buf, w, h, fmt));
            if (i == 0) {
                path[0] = cv::Mat::eye(3, 3, CV_64F);
            } else {
                cv::Mat m;
                if (!Estimate(prev, g, mask, m)) {
                    if (!rois_.empty()) {
                        error_ = 1;
                        report(300);
                        return;
                    }
                    m = cv::Mat::eye(3, 3, CV_64F);
                }
                path[i] = m * path[i - 1];
            }
            prev = g;
            report((int)(50.0 * (i + 1) / n));
        }
        // Gaussian smoothing of the path.
        const int radius = std::max(0, radius_);
        const double sd = (stdev_ >= kAutoFloat || stdev_ <= 0) ? std::sqrt((double)std::max(1, radius)) : stdev_;
        report(200);
        out_.reset(new Recording(dst_));
        dba::HeaderFileInfo info = in_->info;
        info.stabilized = 1;
        intptr_t status = 0;
        out_->info = info;
        out_->hdr = CreateHeaderFile(dst_.c_str(), info, out_->dir.c_str(), &status);
        if (out_->hdr == nullptr) {
            error_ = 2;
            return;
        }
        for (uint32_t i = 0; i < n; i++) {
            if (cancel_)
                return;
            cv::Mat s = cv::Mat::zeros(3, 3, CV_64F);
            double wsum = 0;
            for (int k = -radius; k <= radius; k++) {
                const int j = (int)i + k;
                if (j < 0 || j >= (int)n)
                    continue;
                const double wk = std::exp(-0.5 * k * k / (sd * sd));
                s += path[j] * wk;
                wsum += wk;
            }
            s /= wsum;
            // Frame i's pixel at path[i] * p goes to smoothed * p.
            cv::Mat warp = s * path[i].inv();
            if (!in_->Read(i, buf, ts, us)) {
                error_ = 2;
                return;
            }
            cv::Mat frame = Unpack(buf, w, h, fmt), outFrame;
            const int border = borderReplicate_ ? cv::BORDER_REPLICATE : cv::BORDER_CONSTANT;
            if (model_ == 6)
                cv::warpPerspective(frame, outFrame, warp, frame.size(), cv::INTER_LINEAR, border);
            else
                cv::warpAffine(frame, outFrame, warp.rowRange(0, 2), frame.size(), cv::INTER_LINEAR, border);
            Pack(outFrame, buf, fmt);
            if (!out_->Write(i, buf, ts, us)) {
                error_ = 2;
                return;
            }
            report(50 + (int)(50.0 * (i + 1) / n));
        }
        UpdateHeaderFile(out_->hdr, n);
        out_.reset(); // closes the files
    }

    void Cancel() { cancel_ = true; }
    int Error() const { return error_; }

private:
    // Motion of `b` against `a` as a 3x3 matrix (a's point p is at m * p in b).
    bool Estimate(const cv::Mat &a, const cv::Mat &b, const cv::Mat &mask, cv::Mat &m) const {
        std::vector<cv::Point2f> pa, pb, ga, gb;
        cv::goodFeaturesToTrack(a, pa, nkps_ > 0 ? nkps_ : 1000, 0.01, 5, mask);
        if (pa.size() < 4)
            return false;
        std::vector<uchar> st;
        std::vector<float> err;
        cv::calcOpticalFlowPyrLK(a, b, pa, pb, st, err, cv::Size(21, 21), 3);
        for (size_t i = 0; i < pa.size(); i++)
            if (st[i]) {
                ga.push_back(pa[i]);
                gb.push_back(pb[i]);
            }
        if (ga.size() < 4)
            return false;
        m = cv::Mat::eye(3, 3, CV_64F);
        if (model_ <= 0) {
            std::vector<float> dx, dy;
            for (size_t i = 0; i < ga.size(); i++) {
                dx.push_back(gb[i].x - ga[i].x);
                dy.push_back(gb[i].y - ga[i].y);
            }
            std::nth_element(dx.begin(), dx.begin() + dx.size() / 2, dx.end());
            std::nth_element(dy.begin(), dy.begin() + dy.size() / 2, dy.end());
            m.at<double>(0, 2) = dx[dx.size() / 2];
            m.at<double>(1, 2) = dy[dy.size() / 2];
            return true;
        }
        cv::Mat e;
        if (model_ == 6)
            e = cv::findHomography(ga, gb, cv::RANSAC, 1.0);
        else if (model_ == 5)
            e = cv::estimateAffine2D(ga, gb, cv::noArray(), cv::RANSAC, 1.0);
        else
            e = cv::estimateAffinePartial2D(ga, gb, cv::noArray(), cv::RANSAC, 1.0);
        if (e.empty())
            return false;
        e.convertTo(e, CV_64F);
        e.copyTo(m.rowRange(0, e.rows));
        return true;
    }

    std::string src_, dst_;
    int model_ = 0, radius_ = 15, nkps_ = 1000;
    float stdev_ = kAutoFloat;
    bool borderReplicate_ = false;
    std::vector<cv::Rect> rois_;
    std::unique_ptr<Recording> in_, out_;
    std::atomic<bool> cancel_{false};
    int error_ = 0;
};

std::unique_ptr<VideoStab> g_stab;

std::string Path(const char *s) {
    std::string p = s != nullptr ? s : "";
    for (char &c : p)
        if (c == '\\')
            c = '/';
    return p;
}

} // namespace

// 0 when the stabiliser was created (pConfig may be null: defaults).
VX_EXPORT int32_t CreateVideoStab(const char *srcName, const char *dstName, const void *pConfig) {
    if (srcName == nullptr || dstName == nullptr)
        return -1;
    g_stab.reset(new VideoStab(Path(srcName), Path(dstName), static_cast<const StabConfig *>(pConfig)));
    return 0;
}

VX_EXPORT int32_t AddVideoStabRoi(int x, int y, int width, int height) {
    if (g_stab == nullptr)
        return -1;
    g_stab->AddRoi(x, y, width, height);
    return 0;
}

VX_EXPORT int32_t InitializeVideoStab() { return g_stab != nullptr ? g_stab->Init() : -1; }

VX_EXPORT int32_t DestroyVideoStab() {
    g_stab.reset();
    return 0;
}

VX_EXPORT void DoWork(void (*progressCallback)(int)) {
    if (g_stab != nullptr)
        g_stab->Run(progressCallback);
}

VX_EXPORT void CancelVideoStab() {
    if (g_stab != nullptr)
        g_stab->Cancel();
}

// 0 after a good run, 1 when the selected regions could not be used, 2 for a file error.
VX_EXPORT int32_t CheckForErrors() { return g_stab != nullptr ? g_stab->Error() : 0; }

// No CUDA device here.
VX_EXPORT int32_t GetComputeCapability() { return 0; }
