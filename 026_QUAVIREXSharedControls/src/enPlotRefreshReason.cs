/*
 * Three refresh reasons, implicitly numbered 0 to 2 in declaration order.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enPlotRefreshReason
    {
        VolatileChanged,
        ColorChanged,
        DisplayNameChanged,
    }
}
