// Spectral helpers shared by the motion map and TensorSpectrumManaged: per-frequency amplitude
// and phase of a 2-D motion from the spectra of its x and y components.
#pragma once

#include <cmath>
#include <complex>

namespace vx {

using cf = std::complex<float>;

// measType: 0 displacement, 1 velocity. direction: 0 vector, 1 x, 2 y (TensorSpectrumManaged's
// enums, also used by the motion map's callers).
enum { MEAS_DISPLACEMENT = 0, MEAS_VELOCITY = 1 };
enum { DIR_VECTOR = 0, DIR_X = 1, DIR_Y = 2 };

// Magnitude of the motion at one frequency: |X| or |Y|, or for the vector the major semi-axis of
// the motion ellipse, sqrt of the larger eigenvalue of the 2x2 spectral tensor
// [[XX*, XY*], [YX*, YY*]] (the amplitude along the direction the point moves most).
inline float TensorMagnitude(cf X, cf Y, unsigned direction) {
    if (direction == DIR_X)
        return std::abs(X);
    if (direction == DIR_Y)
        return std::abs(Y);
    const float a = std::norm(X), c = std::norm(Y);
    const float b2 = std::norm(X * std::conj(Y));
    const float h = 0.5f * (a - c);
    return std::sqrt(std::max(0.0f, 0.5f * (a + c) + std::sqrt(h * h + b2)));
}

// Phase (radians, -pi..pi) of the component along the direction; for the vector, of the larger
// component.
inline float TensorPhase(cf X, cf Y, unsigned direction) {
    if (direction == DIR_X)
        return std::arg(X);
    if (direction == DIR_Y)
        return std::arg(Y);
    return std::norm(X) >= std::norm(Y) ? std::arg(X) : std::arg(Y);
}

// Single-sided amplitude of bin k of an M-point DFT (0-peak), times 2*pi*f for velocity, with
// f = k * rate / M (rate in Hz, or 1 for cycles per frame).
inline float Scale(unsigned k, unsigned M, unsigned measType, float rate) {
    float s = (k == 0 || 2 * k == M) ? 1.0f / M : 2.0f / M;
    if (measType == MEAS_VELOCITY)
        s *= 2.0f * (float)M_PI * (float)k * rate / (float)M;
    return s;
}

} // namespace vx
