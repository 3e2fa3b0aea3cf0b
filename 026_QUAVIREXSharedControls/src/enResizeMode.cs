/*
 * Compass directions N to NW take 0 to 7 clockwise, p0 to p3 take 8 to 11, and None is 12.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enResizeMode
    {
        N,
        NE,
        E,
        SE,
        S,
        SW,
        W,
        NW,
        p0,
        p1,
        p2,
        p3,
        None,
    }
}
