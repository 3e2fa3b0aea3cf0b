/*
 * Four save options pairing current or all plots with two content choices, valued 0 to 3.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enSaveImageType
    {
        CurrentPlot_VibPlotOnly,
        CurrentPlot_IncludeAsset,
        AllPlot_VibPlotOnly,
        AllPlot_IncludeAsset,
    }
}
