// Stand-in for Emgu.CV.DenseOpticalFlowExtensions: Calc on any dense optical flow algorithm.
namespace Emgu.CV
{
    public static class DenseOpticalFlowExtensions
    {
        public static void Calc(this IDenseOpticalFlow opticalFlow, IInputArray i0, IInputArray i1, IInputOutputArray flow) => opticalFlow.CalcFlow(i0, i1, flow);
    }
}
