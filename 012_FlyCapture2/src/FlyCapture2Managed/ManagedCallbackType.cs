/*
 * Callback event kinds; BusReset is 0 and so the default.
 */
namespace FlyCapture2Managed
{
	public enum ManagedCallbackType
	{
		Removal = 2,
		Arrival = 1,
		BusReset = 0
	}
}
