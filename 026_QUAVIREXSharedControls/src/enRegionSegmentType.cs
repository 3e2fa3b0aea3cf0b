/*
 * Three segment shapes: Circle 0, Square 1, Quadrilateral 2.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enRegionSegmentType
    {
        Circle,
        Square,
        Quadrilateral,
    }
}
