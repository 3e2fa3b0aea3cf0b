// Stand-in for Emgu.CV.Cuda.CudaInvoke: there is no CUDA device here, so HasCuda is false and the callers take
// their CPU paths. The arithmetic members still do their work on the CPU (OpenCvSharp Cv2) on GpuMat's host Mat.
using Emgu.CV.CvEnum;

namespace Emgu.CV.Cuda
{
    public static class CudaInvoke
    {
        public static bool HasCuda => false;

        public static void Add(IInputArray a, IInputArray b, IOutputArray c, IInputArray mask = null, DepthType depthType = DepthType.Default)
            => CvInvoke.Add(a, b, c, mask, depthType);

        public static void Subtract(IInputArray a, IInputArray b, IOutputArray c, IInputArray mask = null, DepthType depthType = DepthType.Default)
            => CvInvoke.Subtract(a, b, c, mask, depthType);

        public static void Multiply(IInputArray a, IInputArray b, IOutputArray c, double scale = 1, DepthType depthType = DepthType.Default)
            => CvInvoke.Multiply(a, b, c, scale, depthType);

        public static int CountNonZero(IInputArray src) => CvInvoke.CountNonZero(src);
    }
}
