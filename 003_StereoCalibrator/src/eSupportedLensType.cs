/*
 * Three supported lens types, each pinned to an explicit integer from 0 to 2.
 */
namespace StereoCalibrator
{
    public enum eSupportedLensType
    {
        Lens12mm = 0,
        Lens25mm = 1,
        Lens50mm = 2,
    }
}
