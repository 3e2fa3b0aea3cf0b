/*
 * Speeds 0 to 11 run from S100 to GigE_10000Base_T; Fastest, Any and Unknown (-1) sit outside that
 * range.
 */
namespace FlyCapture2Managed
{
	public enum BusSpeed
	{
		Any = 13,
		Fastest = 12,
		GigE_10000Base_T = 11,
		GigE_1000Base_T = 10,
		GigE_100Base_T = 9,
		GigE_10Base_T = 8,
		S5000 = 7,
		S3200 = 6,
		S1600 = 5,
		S800 = 4,
		S480 = 3,
		S400 = 2,
		S200 = 1,
		S100 = 0,
		Unknown = -1
	}
}
