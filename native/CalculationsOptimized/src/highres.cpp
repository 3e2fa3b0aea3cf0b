// High-resolution optical flow of libCalculationsOptimized (021 DisplacementHighResCalcs):
// pyramidal Lucas-Kanade feature tracking on 16-bit grey frames, at sub-pixel precision.
//  CreateHighResFlow() -> handle; Init(handle, width, height, winSize, numLevels, numIterations,
//    threshold): window (pixels, odd), pyramid levels, iterations per level and the step (pixels)
//    below which an iteration stops. Returns 0.
//  Calc(handle, prev, next, width, height, numFeatures, prevPoints, nextPoints): points are packed
//    {float x, y} pairs; nextPoints receives the tracked positions (a point that cannot be
//    tracked keeps its previous position). Returns 0, or 1 on bad arguments / frame size other
//    than Init's.
//  GetCorners(handle, frame, width, height, numCorners, cornersOut, useSubpixel): Shi-Tomasi
//    corners (minimum eigenvalue of the 3x3 structure tensor, 1% quality level, one pixel apart),
//    strongest first, optionally refined to sub-pixel; returns the number written.
#include "common.h"
#include <algorithm>
#include <cmath>

namespace {
struct Image {
    int w = 0, h = 0;
    std::vector<float> px;
    float at(int x, int y) const {
        x = std::min(std::max(x, 0), w - 1);
        y = std::min(std::max(y, 0), h - 1);
        return px[(size_t)y * w + x];
    }
    float bilinear(float x, float y) const {
        int x0 = (int)std::floor(x), y0 = (int)std::floor(y);
        float fx = x - x0, fy = y - y0;
        return (1 - fy) * ((1 - fx) * at(x0, y0) + fx * at(x0 + 1, y0)) +
               fy * ((1 - fx) * at(x0, y0 + 1) + fx * at(x0 + 1, y0 + 1));
    }
};

Image FromU16(const uint16_t *p, int w, int h) {
    Image im;
    im.w = w;
    im.h = h;
    im.px.assign(p, p + (size_t)w * h);
    return im;
}

Image Down(const Image &s) {
    Image d;
    d.w = std::max(1, s.w / 2);
    d.h = std::max(1, s.h / 2);
    d.px.resize((size_t)d.w * d.h);
    for (int y = 0; y < d.h; y++)
        for (int x = 0; x < d.w; x++) {
            // 1-2-1 smoothing then decimation
            float acc = 0;
            const float k[3] = {0.25f, 0.5f, 0.25f};
            for (int j = -1; j <= 1; j++)
                for (int i = -1; i <= 1; i++) acc += k[i + 1] * k[j + 1] * s.at(2 * x + i, 2 * y + j);
            d.px[(size_t)y * d.w + x] = acc;
        }
    return d;
}

struct HighResFlow {
    int width = 0, height = 0, winSize = 15, numLevels = 3, numIterations = 20;
    float threshold = 0.01f;
};
}  // namespace

CO_EXPORT void *CreateHighResFlow() { return new HighResFlow(); }

CO_EXPORT int Init(void *handle, int width, int height, int winSize, int numLevels, int numIterations,
                   float threshold) {
    HighResFlow *f = static_cast<HighResFlow *>(handle);
    if (!f || width <= 0 || height <= 0) return 1;
    f->width = width;
    f->height = height;
    f->winSize = std::max(3, winSize);
    f->numLevels = std::max(1, numLevels);
    f->numIterations = std::max(1, numIterations);
    f->threshold = threshold > 0 ? threshold : 0.01f;
    return 0;
}

CO_EXPORT int Calc(void *handle, const uint16_t *pPrev, const uint16_t *pNext, int width, int height,
                   int numFeatures, const float *prevPoints, float *nextPoints) {
    HighResFlow *f = static_cast<HighResFlow *>(handle);
    if (!f || !pPrev || !pNext || !prevPoints || !nextPoints || width != f->width || height != f->height) return 1;
    std::vector<Image> P{FromU16(pPrev, width, height)}, N{FromU16(pNext, width, height)};
    for (int l = 1; l < f->numLevels && P.back().w >= 2 * f->winSize && P.back().h >= 2 * f->winSize; l++) {
        P.push_back(Down(P.back()));
        N.push_back(Down(N.back()));
    }
    int levels = (int)P.size();
    int half = f->winSize / 2;
    for (int p = 0; p < numFeatures; p++) {
        float x0 = prevPoints[2 * p], y0 = prevPoints[2 * p + 1];
        float gx = 0, gy = 0;  // flow guess at the current level
        bool ok = true;
        for (int l = levels - 1; l >= 0 && ok; l--) {
            const Image &I = P[l], &J = N[l];
            float s = 1.0f / (1 << l);
            float px = x0 * s, py = y0 * s;
            // Gradient matrix of the template window
            double gxx = 0, gxy = 0, gyy = 0;
            std::vector<float> ix, iy, iv;
            for (int j = -half; j <= half; j++)
                for (int i = -half; i <= half; i++) {
                    float x = px + i, y = py + j;
                    float dx = 0.5f * (I.bilinear(x + 1, y) - I.bilinear(x - 1, y));
                    float dy = 0.5f * (I.bilinear(x, y + 1) - I.bilinear(x, y - 1));
                    ix.push_back(dx);
                    iy.push_back(dy);
                    iv.push_back(I.bilinear(x, y));
                    gxx += dx * dx;
                    gxy += dx * dy;
                    gyy += dy * dy;
                }
            double det = gxx * gyy - gxy * gxy;
            if (det < 1e-9 * (gxx + gyy) * (gxx + gyy) || det <= 0) { ok = false; break; }
            float vx = 0, vy = 0;
            for (int it = 0; it < f->numIterations; it++) {
                double bx = 0, by = 0;
                int idx = 0;
                for (int j = -half; j <= half; j++)
                    for (int i = -half; i <= half; i++, idx++) {
                        float diff = iv[idx] - J.bilinear(px + i + gx + vx, py + j + gy + vy);
                        bx += diff * ix[idx];
                        by += diff * iy[idx];
                    }
                float ex = (float)((gyy * bx - gxy * by) / det);
                float ey = (float)((gxx * by - gxy * bx) / det);
                vx += ex;
                vy += ey;
                if (std::fabs(ex) + std::fabs(ey) < f->threshold) break;
            }
            gx += vx;
            gy += vy;
            if (l > 0) { gx *= 2; gy *= 2; }
        }
        float nx = x0 + gx, ny = y0 + gy;
        if (!ok || !std::isfinite(nx) || !std::isfinite(ny)) { nx = x0; ny = y0; }
        nextPoints[2 * p] = nx;
        nextPoints[2 * p + 1] = ny;
    }
    return 0;
}

CO_EXPORT int GetCorners(void * /*handle*/, const uint16_t *frame, int width, int height, int numCorners,
                         float *cornersOut, int32_t useSubpixel) {
    if (!frame || !cornersOut || width < 5 || height < 5 || numCorners <= 0) return 0;
    Image I = FromU16(frame, width, height);
    std::vector<float> resp((size_t)width * height, 0.0f);
    float best = 0;
    for (int y = 2; y < height - 2; y++)
        for (int x = 2; x < width - 2; x++) {
            double a = 0, b = 0, c = 0;
            for (int j = -1; j <= 1; j++)
                for (int i = -1; i <= 1; i++) {
                    double dx = 0.5 * (I.at(x + i + 1, y + j) - I.at(x + i - 1, y + j));
                    double dy = 0.5 * (I.at(x + i, y + j + 1) - I.at(x + i, y + j - 1));
                    a += dx * dx; b += dx * dy; c += dy * dy;
                }
            float e = (float)(0.5 * (a + c - std::sqrt((a - c) * (a - c) + 4 * b * b)));
            resp[(size_t)y * width + x] = e;
            best = std::max(best, e);
        }
    if (best <= 0) return 0;
    struct C { float r; int x, y; };
    std::vector<C> cand;
    for (int y = 2; y < height - 2; y++)
        for (int x = 2; x < width - 2; x++) {
            float r = resp[(size_t)y * width + x];
            if (r < 0.01f * best) continue;
            bool isMax = true;
            for (int j = -1; j <= 1 && isMax; j++)
                for (int i = -1; i <= 1; i++)
                    if ((i || j) && resp[(size_t)(y + j) * width + x + i] > r) { isMax = false; break; }
            if (isMax) cand.push_back({r, x, y});
        }
    std::sort(cand.begin(), cand.end(), [](const C &l, const C &r) { return l.r > r.r; });
    int n = std::min((int)cand.size(), numCorners);
    for (int k = 0; k < n; k++) {
        float fx = (float)cand[k].x, fy = (float)cand[k].y;
        if (useSubpixel) {
            // Parabola through the response on each axis
            auto R = [&](int x, int y) { return resp[(size_t)y * width + x]; };
            int x = cand[k].x, y = cand[k].y;
            float dxx = R(x - 1, y) - 2 * R(x, y) + R(x + 1, y);
            float dyy = R(x, y - 1) - 2 * R(x, y) + R(x, y + 1);
            if (dxx < 0) fx += 0.5f * (R(x - 1, y) - R(x + 1, y)) / dxx;
            if (dyy < 0) fy += 0.5f * (R(x, y - 1) - R(x, y + 1)) / dyy;
        }
        cornersOut[2 * k] = fx;
        cornersOut[2 * k + 1] = fy;
    }
    return n;
}
