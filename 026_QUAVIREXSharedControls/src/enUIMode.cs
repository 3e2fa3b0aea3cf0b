/*
 * Two UI modes: Desktop, the zero default, and Touch 1.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enUIMode
    {
        Desktop,
        Touch,
    }
}
