/*
 * PCIe link speeds, with Unknown at -1 below the two named rates.
 */
namespace FlyCapture2Managed
{
	public enum PCIeBusSpeed
	{
		Speed_5_0 = 1,
		Speed_2_5 = 0,
		Unknown = -1
	}
}
