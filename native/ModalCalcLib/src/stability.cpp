// Stability diagram (LSCF / "poly-reference least-squares complex frequency" common-denominator
// fit) shared by libModalCalcLib and libModalCalculations.
//
// For every model order n the FRFs H_o(w_k) are fitted as B_o(z)/A(z), z = exp(i w_k) (w in
// radians per sample), with real polynomial coefficients, A monic of degree n. The numerators
// are eliminated (reduced normal equations), so the denominator solves
//   sum_o (T_o - S_o' R^-1 S_o) a = 0,   a_n = 1,
// where R, S_o, T_o are the real parts of the Toeplitz sums of exp(i w m), -H_o exp(i w m) and
// |H_o|^2 exp(i w m). The poles are the roots z_r of A; s_r = ln z_r is the continuous pole per
// sample, frequency |s_r| / 2pi (fraction of fs), damping -Re(s_r) / |s_r|. Only physical poles
// are kept (Im s > 0, 0 < damping < 1, frequency inside the fitted band).
//
// Each pole is compared with the nearest pole of the previous order: 'f' frequency within
// toleranceFreq, 'd' also damping within toleranceDamping, 's' 'd' for repeatedPoles orders in a
// row, 'o' otherwise. The 's' poles of all orders are grouped by frequency (relative spread
// tolerance); a group met in at least repeatedPoles orders is a selected mode (mean frequency
// and damping). frfm is the first FRF rebuilt from the selected modes by least squares
// (residues of 1/(iw - s) and 1/(iw - conj s), plus upper and lower residual terms).
#include "stability.h"
#include "proto_writer.h"
#include <algorithm>
#include <cmath>
#include <cstdlib>
#include <fstream>
#include <sys/stat.h>

namespace stab {
namespace {

// Gaussian elimination with partial pivoting on a dense system; returns false when singular.
template <typename T>
bool Solve(std::vector<std::vector<T>> A, std::vector<T> &b) {
    size_t n = b.size();
    for (size_t c = 0; c < n; c++) {
        size_t p = c;
        for (size_t r = c + 1; r < n; r++)
            if (std::abs(A[r][c]) > std::abs(A[p][c])) p = r;
        if (std::abs(A[p][c]) == 0.0) return false;
        std::swap(A[c], A[p]);
        std::swap(b[c], b[p]);
        for (size_t r = c + 1; r < n; r++) {
            T f = A[r][c] / A[c][c];
            if (f == T(0)) continue;
            for (size_t k = c; k < n; k++) A[r][k] -= f * A[c][k];
            b[r] -= f * b[c];
        }
    }
    for (size_t c = n; c-- > 0;) {
        T acc = b[c];
        for (size_t k = c + 1; k < n; k++) acc -= A[c][k] * b[k];
        b[c] = acc / A[c][c];
    }
    return true;
}

// Roots of sum_j c[j] z^j (c.back() != 0) by the Aberth-Ehrlich iteration.
std::vector<cd> Roots(const std::vector<double> &c) {
    int n = (int)c.size() - 1;
    std::vector<cd> z(n);
    if (n <= 0) return z;
    double bound = 0;
    for (int j = 0; j < n; j++) bound = std::max(bound, std::fabs(c[j] / c[n]));
    double r = std::min(1.0 + bound, 1.0);
    for (int i = 0; i < n; i++) z[i] = std::polar(r, 2 * M_PI * i / n + 0.4);
    auto eval = [&](cd x, cd &p, cd &dp) {
        p = c[n];
        dp = 0;
        for (int j = n - 1; j >= 0; j--) {
            dp = dp * x + p;
            p = p * x + c[j];
        }
    };
    for (int it = 0; it < 1000; it++) {
        double maxStep = 0;
        for (int i = 0; i < n; i++) {
            cd p, dp;
            eval(z[i], p, dp);
            if (std::abs(p) == 0.0) continue;
            cd ratio = p / dp;
            cd sum = 0;
            for (int j = 0; j < n; j++)
                if (j != i) sum += 1.0 / (z[i] - z[j]);
            cd step = ratio / (1.0 - ratio * sum);
            if (!std::isfinite(step.real()) || !std::isfinite(step.imag())) continue;
            z[i] -= step;
            maxStep = std::max(maxStep, std::abs(step) / std::max(1.0, std::abs(z[i])));
        }
        if (maxStep < 1e-14) break;
    }
    return z;
}

struct Pole {
    double freq;     // fraction of fs
    double damping;  // fraction of critical
    cd s;            // per sample
    char symbol = 'o';
    int run = 1;     // orders in a row stable in frequency and damping
};

struct OrderPoles {
    int order;
    std::vector<Pole> poles;
};

std::vector<cd> RebuildFrf(const std::vector<double> &w, const std::vector<cd> &h, const std::vector<Pole> &modes) {
    size_t nb = 2 * modes.size() + 2;
    size_t nf = w.size();
    auto basis = [&](size_t k, size_t b) -> cd {
        cd iw(0, w[k]);
        if (b < 2 * modes.size()) {
            const Pole &p = modes[b / 2];
            cd s = (b % 2) ? std::conj(p.s) : p.s;
            return 1.0 / (iw - s);
        }
        if (b == 2 * modes.size()) return 1.0;
        double ww = std::max(std::fabs(w[k]), 1e-9);
        return -1.0 / (ww * ww);
    };
    std::vector<std::vector<cd>> A(nb, std::vector<cd>(nb, 0.0));
    std::vector<cd> rhs(nb, 0.0);
    for (size_t k = 0; k < nf; k++)
        for (size_t r = 0; r < nb; r++) {
            cd br = std::conj(basis(k, r));
            rhs[r] += br * h[k];
            for (size_t c = 0; c < nb; c++) A[r][c] += br * basis(k, c);
        }
    double tr = 0;
    for (size_t r = 0; r < nb; r++) tr += std::abs(A[r][r]);
    for (size_t r = 0; r < nb; r++) A[r][r] += 1e-12 * tr / nb;
    std::vector<cd> out(nf, 0.0);
    if (!Solve(A, rhs)) return out;
    for (size_t k = 0; k < nf; k++)
        for (size_t b = 0; b < nb; b++) out[k] += basis(k, b) * rhs[b];
    return out;
}
}  // namespace

std::string DocumentsQuavirexPath(const std::string &name) {
    const char *home = std::getenv("userprofile");
    if (!home || !*home) home = std::getenv("USERPROFILE");
    if (!home || !*home) home = std::getenv("HOME");
    std::string dir = std::string(home ? home : ".") + "/Documents";
    mkdir(dir.c_str(), 0777);
    dir += "/QUAVIREX";
    mkdir(dir.c_str(), 0777);
    return dir + "/" + name;
}

int ComputeStabilityFile(const std::string &filename, const std::vector<double> &w,
                         const std::vector<std::vector<cd>> &outputs, const Options &optIn) {
    Options opt = optIn;
    size_t nf = w.size();
    if (filename.empty() || nf < 4 || outputs.empty()) return 1;
    for (const auto &o : outputs)
        if (o.size() != nf) return 1;
    if (opt.startOrder < 1) opt.startOrder = 1;
    if (opt.endOrder < opt.startOrder) opt.endOrder = opt.startOrder;
    if (opt.toleranceFreq <= 0) opt.toleranceFreq = 0.01;
    if (opt.toleranceDamping <= 0) opt.toleranceDamping = 0.05;
    if (opt.tolerance <= 0) opt.tolerance = opt.toleranceFreq;
    if (opt.repeatedPoles < 1) opt.repeatedPoles = 1;
    int nmax = opt.endOrder;
    // The fitted band: poles outside it are not physical for this data.
    double wLo = *std::min_element(w.begin(), w.end()), wHi = *std::max_element(w.begin(), w.end());

    // Toeplitz sums for lags 0..nmax (R and T symmetric, S for lags -nmax..nmax).
    std::vector<double> r(nmax + 1, 0.0);
    std::vector<std::vector<double>> t(outputs.size(), std::vector<double>(nmax + 1, 0.0));
    std::vector<std::vector<double>> s(outputs.size(), std::vector<double>(2 * nmax + 1, 0.0));
    for (size_t k = 0; k < nf; k++)
        for (int m = -nmax; m <= nmax; m++) {
            cd e = std::polar(1.0, w[k] * m);
            if (m >= 0) r[m] += e.real();
            for (size_t o = 0; o < outputs.size(); o++) {
                cd h = outputs[o][k];
                s[o][m + nmax] += (-h * e).real();
                if (m >= 0) t[o][m] += std::norm(h) * e.real();
            }
        }

    std::vector<OrderPoles> chart;
    for (int n = opt.startOrder; n <= opt.endOrder; n++) {
        int sz = n + 1;
        std::vector<std::vector<double>> R(sz, std::vector<double>(sz));
        for (int j = 0; j < sz; j++)
            for (int l = 0; l < sz; l++) R[j][l] = r[std::abs(l - j)];
        double tr = 0;
        for (int j = 0; j < sz; j++) tr += R[j][j];
        for (int j = 0; j < sz; j++) R[j][j] += 1e-10 * tr / sz;
        std::vector<std::vector<double>> M(sz, std::vector<double>(sz, 0.0));
        bool ok = true;
        for (size_t o = 0; o < outputs.size() && ok; o++) {
            // S_o[j][l] = s[l - j]; M += T_o - S_o' R^-1 S_o
            std::vector<std::vector<double>> RinvS(sz, std::vector<double>(sz));
            for (int l = 0; l < sz && ok; l++) {
                std::vector<double> col(sz);
                for (int j = 0; j < sz; j++) col[j] = s[o][l - j + nmax];
                ok = Solve(R, col);
                for (int j = 0; j < sz; j++) RinvS[j][l] = col[j];
            }
            for (int a = 0; a < sz; a++)
                for (int b = 0; b < sz; b++) {
                    double acc = t[o][std::abs(b - a)];
                    for (int j = 0; j < sz; j++) acc -= s[o][a - j + nmax] * RinvS[j][b];
                    M[a][b] += acc;
                }
        }
        if (!ok) continue;
        std::vector<std::vector<double>> Mr(n, std::vector<double>(n));
        std::vector<double> rhs(n);
        for (int a = 0; a < n; a++) {
            for (int b = 0; b < n; b++) Mr[a][b] = M[a][b];
            rhs[a] = -M[a][n];
        }
        if (!Solve(Mr, rhs)) continue;
        std::vector<double> coef(rhs);
        coef.push_back(1.0);
        OrderPoles op{n, {}};
        for (cd z : Roots(coef)) {
            if (std::abs(z) >= 1.0 || std::abs(z) == 0.0) continue;
            cd sp = std::log(z);
            if (sp.imag() <= 0) continue;
            double wn = std::abs(sp);
            double zeta = -sp.real() / wn;
            if (!(zeta > 0 && zeta < 1) || wn < wLo || wn > wHi) continue;
            op.poles.push_back(Pole{wn / (2 * M_PI), zeta, sp});
        }
        std::sort(op.poles.begin(), op.poles.end(), [](const Pole &a, const Pole &b) { return a.freq < b.freq; });
        if (!chart.empty()) {
            for (Pole &p : op.poles) {
                const Pole *best = nullptr;
                for (const Pole &q : chart.back().poles)
                    if (!best || std::fabs(q.freq - p.freq) < std::fabs(best->freq - p.freq)) best = &q;
                if (!best) continue;
                bool fOk = std::fabs(p.freq - best->freq) <= opt.toleranceFreq * best->freq;
                bool dOk = std::fabs(p.damping - best->damping) <= opt.toleranceDamping * best->damping;
                if (fOk && dOk) {
                    p.run = best->run + 1;
                    p.symbol = (p.run >= std::max(2, opt.repeatedPoles)) ? 's' : 'd';
                } else if (fOk) {
                    p.symbol = 'f';
                }
            }
        }
        chart.push_back(op);
    }

    // Group the 's' poles of all orders by frequency.
    std::vector<Pole> stable;
    for (const auto &op : chart)
        for (const Pole &p : op.poles)
            if (p.symbol == 's') stable.push_back(p);
    std::sort(stable.begin(), stable.end(), [](const Pole &a, const Pole &b) { return a.freq < b.freq; });
    std::vector<Pole> modes;
    for (size_t i = 0; i < stable.size();) {
        size_t j = i + 1;
        while (j < stable.size() && stable[j].freq - stable[i].freq <= opt.tolerance * stable[i].freq) j++;
        if ((int)(j - i) >= opt.repeatedPoles || (int)(j - i) >= (int)chart.size() / 2) {
            Pole m{0, 0, 0.0};
            for (size_t k = i; k < j; k++) { m.freq += stable[k].freq; m.damping += stable[k].damping; m.s += stable[k].s; }
            m.freq /= (j - i);
            m.damping /= (j - i);
            m.s /= (double)(j - i);
            modes.push_back(m);
        }
        i = j;
    }

    std::vector<cd> frfm = RebuildFrf(w, outputs[0], modes);

    pb::Writer file;
    for (const auto &op : chart) {
        pb::Writer info;
        info.Varint(1, (uint64_t)(int64_t)op.order);
        for (int f = 2; f <= 5; f++) {
            const char sym = "??osdf"[f];
            std::vector<double> v;
            for (const Pole &p : op.poles)
                if (p.symbol == sym) v.push_back(p.freq);
            info.PackedDoubles(f, v);
        }
        file.Message(1, info);
    }
    for (int field = 2; field <= 3; field++) {
        const std::vector<cd> &src = field == 2 ? outputs[0] : frfm;
        for (const cd &c : src) {
            pb::Writer cm;
            cm.Double(1, c.real());
            cm.Double(2, c.imag());
            file.Message(field, cm);
        }
    }
    std::vector<double> fr, dm;
    for (const Pole &m : modes) { fr.push_back(m.freq); dm.push_back(m.damping); }
    file.PackedDoubles(4, fr);
    file.PackedDoubles(5, dm);

    std::ofstream out(filename, std::ios::binary | std::ios::trunc);
    if (!out) return 1;
    out.write(reinterpret_cast<const char *>(file.bytes.data()), (std::streamsize)file.bytes.size());
    return out.good() ? 0 : 1;
}
}  // namespace stab
