// Stand-in for ScottPlot 4's ScottPlot.PixelPadding: the fixed space in pixels between the control's
// edges and the data area, given to Plot.ManualDataArea.
namespace ScottPlot
{
    public struct PixelPadding
    {
        public float Left;
        public float Right;
        public float Bottom;
        public float Top;

        public PixelPadding(float left, float right, float bottom, float top)
        {
            Left = left;
            Right = right;
            Bottom = bottom;
            Top = top;
        }
    }
}
