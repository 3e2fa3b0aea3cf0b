// Stand-in for Emgu.CV.IDenseOpticalFlow: a dense optical flow algorithm that DenseOpticalFlowExtensions.Calc runs.
namespace Emgu.CV
{
    public interface IDenseOpticalFlow
    {
        /// <summary>Computes the flow from i0 to i1 into flow (two float channels).</summary>
        void CalcFlow(IInputArray i0, IInputArray i1, IInputOutputArray flow);
    }
}
