/*
 * Bandwidth allocation states; Off is 0, so it is the default value.
 */
namespace FlyCapture2Managed
{
	public enum BandwidthAllocation
	{
		Unspecified = 3,
		Unsupported = 2,
		On = 1,
		Off = 0
	}
}
