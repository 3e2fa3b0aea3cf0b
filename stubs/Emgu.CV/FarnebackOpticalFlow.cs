// Stand-in for Emgu.CV.FarnebackOpticalFlow: Farneback dense optical flow with its parameters, computed by
// OpenCvSharp's Cv2.CalcOpticalFlowFarneback.
using Emgu.CV.CvEnum;
using Emgu.Util;

namespace Emgu.CV
{
    public class FarnebackOpticalFlow : UnmanagedObject, IDenseOpticalFlow
    {
        private readonly int _numLevels, _winSize, _numIters, _polyN;
        private readonly double _pyrScale, _polySigma;
        private readonly OpticalflowFarnebackFlag _flags;

        public FarnebackOpticalFlow(int numLevels = 5, double pyrScale = 0.5, bool fastPyramids = false, int winSize = 13, int numIters = 10, int polyN = 5, double polySigma = 1.1, OpticalflowFarnebackFlag flags = OpticalflowFarnebackFlag.Default)
        {
            _numLevels = numLevels; _pyrScale = pyrScale; _winSize = winSize; _numIters = numIters; _polyN = polyN; _polySigma = polySigma; _flags = flags;
        }

        public void CalcFlow(IInputArray i0, IInputArray i1, IInputOutputArray flow)
        {
            var f = Arr.Out(flow);
            OpenCvSharp.Cv2.CalcOpticalFlowFarneback(Arr.InA(i0), Arr.InA(i1), f, _pyrScale, _numLevels, _winSize, _numIters, _polyN, _polySigma, (OpenCvSharp.OpticalFlowFlags)_flags);
            Arr.Done(flow);
        }

        protected override void DisposeObject() { }
    }
}
