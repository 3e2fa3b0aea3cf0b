// Calculations: the FFT descriptor that 021 PhaseCalculations, MotionMap/RecCubeCalcs_Uncal,
// Filtering/*_MKL, 026 FabricateFilterCalcs and 004 (StereoDisplacement, FabricateProcessing,
// PhaseMapProcessingDlg, FabricateDlg, ModalAnalysis, ModalPlotDlg) call.
//
// MKLCreateDescriptor(count) prepares one complex single-precision FFT of length count (the C#
// MKL_Complex8 is {float real; float imag}); it replaces any descriptor made before. The forward
// transform is out of place and scaled by 1/count, so the callers' "|X[k]| * 2" is the amplitude
// of a sine (FabricateProcessing rebuilds pixels as mean + sum mag*cos(...)). The backward
// transform is in place and unscaled, so forward then backward returns the signal
// (Bandpass/BandstopFilterWaveform_MKL). Execution only reads the plan, so several threads may
// run transforms at once (FabricateProcessing's Parallel.For); creating/destroying is not
// meant to overlap with them. Return codes: 0 success, 1 no descriptor / bad argument.
#include <fftw3.h>
#include <complex>
#include <cstring>
#include <mutex>

#define CALC_EXPORT extern "C" __attribute__((visibility("default")))

namespace {
struct Descriptor {
    int n = 0;
    fftwf_plan forward = nullptr;   // out of place
    fftwf_plan backward = nullptr;  // in place
};

Descriptor g_desc;
std::mutex g_planMutex;  // FFTW planning is not thread safe

void Release() {
    if (g_desc.forward) fftwf_destroy_plan(g_desc.forward);
    if (g_desc.backward) fftwf_destroy_plan(g_desc.backward);
    g_desc = Descriptor();
}
}  // namespace

CALC_EXPORT int MKLCreateDescriptor(int count) {
    std::lock_guard<std::mutex> lock(g_planMutex);
    Release();
    if (count <= 0) return 1;
    fftwf_complex *a = fftwf_alloc_complex(count);
    fftwf_complex *b = fftwf_alloc_complex(count);
    // Unaligned: the C# side hands in pinned managed arrays.
    unsigned flags = FFTW_ESTIMATE | FFTW_UNALIGNED;
    g_desc.forward = fftwf_plan_dft_1d(count, a, b, FFTW_FORWARD, flags);
    g_desc.backward = fftwf_plan_dft_1d(count, a, a, FFTW_BACKWARD, flags);
    fftwf_free(a);
    fftwf_free(b);
    g_desc.n = count;
    return (g_desc.forward && g_desc.backward) ? 0 : 1;
}

CALC_EXPORT int MKLDestroyDescriptor() {
    std::lock_guard<std::mutex> lock(g_planMutex);
    Release();
    return 0;
}

CALC_EXPORT int MKLExecuteFFT_Forward(void *input, void *output) {
    if (!g_desc.forward || !input || !output) return 1;
    fftwf_complex *in = static_cast<fftwf_complex *>(input);
    fftwf_complex *out = static_cast<fftwf_complex *>(output);
    if (in == out) {
        // The plan is out of place: transform a copy when the caller passes one buffer.
        fftwf_complex *tmp = fftwf_alloc_complex(g_desc.n);
        std::memcpy(tmp, in, sizeof(fftwf_complex) * g_desc.n);
        fftwf_execute_dft(g_desc.forward, tmp, out);
        fftwf_free(tmp);
    } else {
        fftwf_execute_dft(g_desc.forward, in, out);
    }
    const float scale = 1.0f / g_desc.n;
    for (int i = 0; i < g_desc.n; i++) {
        out[i][0] *= scale;
        out[i][1] *= scale;
    }
    return 0;
}

CALC_EXPORT int MKLExecuteFFT_Backward(void *output) {
    if (!g_desc.backward || !output) return 1;
    fftwf_complex *io = static_cast<fftwf_complex *>(output);
    fftwf_execute_dft(g_desc.backward, io, io);
    return 0;
}
