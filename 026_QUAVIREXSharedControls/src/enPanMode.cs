/*
 * Two pan modes: PanTilt, the zero default, and Image 1.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enPanMode
    {
        PanTilt,
        Image,
    }
}
