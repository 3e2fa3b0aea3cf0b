/*
 * Named timeout values; Infinite and Unspecified are negative, and None is 0.
 */
namespace FlyCapture2Managed
{
	public enum GrabTimeout
	{
		Unspecified = -2,
		Infinite = -1,
		None = 0
	}
}
