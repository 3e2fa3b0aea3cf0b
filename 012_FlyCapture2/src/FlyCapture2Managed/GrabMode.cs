/*
 * Grab modes; DropFrames is 0 and thus the default, and Unspecified is 2.
 */
namespace FlyCapture2Managed
{
	public enum GrabMode
	{
		Unspecified = 2,
		BufferFrames = 1,
		DropFrames = 0
	}
}
