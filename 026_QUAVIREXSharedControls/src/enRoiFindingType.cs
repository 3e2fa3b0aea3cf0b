/*
 * Three finding types: None is 0 and the default, then Minimum 1 and Maximum 2.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enRoiFindingType
    {
        None,
        Minimum,
        Maximum
    }
}
