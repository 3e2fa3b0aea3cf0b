/*
 * Two series kinds: Primary, the zero default, and Overlay 1.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enSeriesType
    {
        Primary,
        Overlay,
    }
}
