/*
 * GigE property selectors, numbered 0 to 3 with Heartbeat at 0.
 */
namespace FlyCapture2Managed
{
	public enum GigEPropertyType
	{
		PacketDelay = 3,
		PacketSize = 2,
		HeartbeatTimeout = 1,
		Heartbeat = 0
	}
}
