/*
 * Five ROI actions, valued Remove 0 through ReplaceNoCalc 4 in order.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enRoiAction
    {
        Remove,
        RemainRecalc,
        RemainNoRecalc,
        ReplaceCalc,
        ReplaceNoCalc,
    }
}
