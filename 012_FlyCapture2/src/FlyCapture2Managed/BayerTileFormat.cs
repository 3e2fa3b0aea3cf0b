/*
 * Bayer tile orders; None is 0 and so the default, and the four tile orders take values 1 to 4.
 */
namespace FlyCapture2Managed
{
	public enum BayerTileFormat
	{
		None = 0,
		BGGR = 4,
		GBRG = 3,
		GRBG = 2,
		RGGB = 1
	}
}
