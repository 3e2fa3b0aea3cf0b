/*
 * Four modes, valued Full 0, Frequency 1, Linear 2, NonLinear 3.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enMotMapMode
    {
        Full,
        Frequency,
        Linear,
        NonLinear,
    }
}
