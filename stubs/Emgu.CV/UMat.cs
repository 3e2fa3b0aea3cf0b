// Stand-in for Emgu.CV.UMat: OpenCV's transparent-API matrix. There is no OpenCL device here, so it holds an
// OpenCvSharp Mat like Mat does.
using System;
using Emgu.Util;

namespace Emgu.CV
{
    public class UMat : UnmanagedObject, IInputOutputArray
    {
        public enum Usage { Default = 0, AllocateHostMemory = 1, AllocateDeviceMemory = 2, AllocateSharedMemory = 4 }

        internal OpenCvSharp.Mat M;

        public UMat() { M = new OpenCvSharp.Mat(); }
        internal UMat(OpenCvSharp.Mat shared) { M = new OpenCvSharp.Mat(shared, new OpenCvSharp.Rect(0, 0, shared.Cols, shared.Rows)); }
        internal UMat(OpenCvSharp.Mat owned, bool own) { M = owned; }

        public override IntPtr Ptr => M.CvPtr;
        internal override OpenCvSharp.Mat CvIn() => M;

        public Image<TColor, TDepth> ToImage<TColor, TDepth>() where TColor : struct, IColor where TDepth : new() => Image<TColor, TDepth>.FromMat(M);

        protected override void DisposeObject() => M.Dispose();
    }
}
