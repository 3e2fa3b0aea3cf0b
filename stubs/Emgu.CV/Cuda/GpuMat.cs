// Stand-in for Emgu.CV.Cuda.GpuMat: a device matrix; with no CUDA device it holds its data in a host OpenCvSharp
// Mat, and upload / download are copies.
using System;
using Emgu.CV.CvEnum;
using Emgu.Util;

namespace Emgu.CV.Cuda
{
    public class GpuMat : UnmanagedObject, IInputOutputArray
    {
        internal OpenCvSharp.Mat M;

        public GpuMat() { M = new OpenCvSharp.Mat(); }

        public GpuMat(IInputArray arr) { M = Arr.In(arr).Clone(); }

        public GpuMat(int rows, int cols, DepthType depthType, int channels, bool continuous = true) { M = new OpenCvSharp.Mat(rows, cols, Arr.Type(depthType, channels)); }

        public override IntPtr Ptr => M.CvPtr;
        internal override OpenCvSharp.Mat CvIn() => M;

        public void ConvertTo(IOutputArray dst, DepthType rtype, double scale = 1, double shift = 0)
        {
            M.ConvertTo(Arr.Out(dst), (OpenCvSharp.MatType)(int)rtype, scale, shift);
            Arr.Done(dst);
        }

        public void Download(IOutputArray arr)
        {
            M.CopyTo(Arr.Out(arr));
            Arr.Done(arr);
        }

        public Mat ToMat() => new Mat(M.Clone());

        protected override void DisposeObject() => M.Dispose();
    }
}
