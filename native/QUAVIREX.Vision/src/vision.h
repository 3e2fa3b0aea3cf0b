// QUAVIREX.Vision: the product's native image library. Written from the C# declarations in
// 021_QUAVIREXCalculations (PyramidAmplification.cs, MotionMap/TensorMotionMapManaged.cs,
// TensorSpectrumManaged.cs, StaticOpenCVInvoke.cs, StereoHelperExt.cs) and 004_RecordingViewer
// (RecordingViewer.cs LosslessEncoder, LosslessDecoder.cs, TensorOpticalFlowManaged.cs), and from
// their callers.
//
// All exports are plain C; on x64 Linux StdCall and Cdecl are the same convention. Handles given
// to C# are pointers to the classes of each file. A C# `bool` return is a 4-byte BOOL, so those
// functions return int32_t. LPWStr strings arrive as UTF-16 (Mono), StringBuilder as UTF-8.
#pragma once

#include <cstdint>
#include <string>

#include <opencv2/core.hpp>

#define VX_EXPORT extern "C" __attribute__((visibility("default")))

namespace vx {

// A UTF-16 string from C# (LPWStr) as a UTF-8 std::string.
std::string Utf8(const char16_t *s);

// A header over the pixels of a cv::Mat* handed over by C# (Emgu's Mat.Ptr; here OpenCvSharp's
// cv::Mat from its own statically linked OpenCV 4.13). Only the plain data members are read
// (flags, dims, rows, cols, data, step[0]), never a method or the allocator of the other
// OpenCV, so the result shares the pixels without touching the other library's reference count.
// A null pointer or an empty/non-2-D Mat gives an empty Mat.
cv::Mat ForeignMat(const void *matPtr);

} // namespace vx
