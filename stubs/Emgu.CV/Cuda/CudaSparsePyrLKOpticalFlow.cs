// Stand-in for Emgu.CV.Cuda.CudaSparsePyrLKOpticalFlow: sparse pyramidal Lucas-Kanade flow, computed on the CPU
// by OpenCvSharp's Cv2.CalcOpticalFlowPyrLK (there is no CUDA device here).
using System.Drawing;
using Emgu.Util;

namespace Emgu.CV.Cuda
{
    public class CudaSparsePyrLKOpticalFlow : UnmanagedObject
    {
        private readonly Size _winSize;
        private readonly int _maxLevel, _iters;
        private readonly bool _useInitialFlow;

        public CudaSparsePyrLKOpticalFlow(Size winSize, int maxLevel = 3, int iters = 30, bool useInitialFlow = false)
        {
            _winSize = winSize; _maxLevel = maxLevel; _iters = iters; _useInitialFlow = useInitialFlow;
        }

        public void Calc(IInputArray prevImg, IInputArray nextImg, IInputArray prevPts, IInputOutputArray nextPts, IOutputArray status, IOutputArray err = null)
        {
            var next = Arr.Out(nextPts);
            OpenCvSharp.Cv2.CalcOpticalFlowPyrLK(Arr.InA(prevImg), Arr.InA(nextImg), Arr.InA(prevPts), next, Arr.Out(status), err == null ? new OpenCvSharp.Mat() : Arr.Out(err),
                Arr.Cv(_winSize), _maxLevel, new OpenCvSharp.TermCriteria(OpenCvSharp.CriteriaTypes.Count | OpenCvSharp.CriteriaTypes.Eps, _iters, 0.01),
                _useInitialFlow ? OpenCvSharp.OpticalFlowFlags.UseInitialFlow : OpenCvSharp.OpticalFlowFlags.None);
            Arr.Done(nextPts); Arr.Done(status); Arr.Done(err);
        }

        protected override void DisposeObject() { }
    }
}
