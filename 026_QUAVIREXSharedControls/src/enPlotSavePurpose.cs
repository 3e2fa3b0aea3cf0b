/*
 * Two save purposes: SimpleSave, the zero default, and SendToReport 1.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enPlotSavePurpose
    {
        SimpleSave,
        SendToReport,
    }
}
