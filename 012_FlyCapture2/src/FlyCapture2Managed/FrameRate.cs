/*
 * Fixed frame rates numbered 0 to 8; NumberOfFrameRates is 9, which equals their count.
 */
namespace FlyCapture2Managed
{
	public enum FrameRate
	{
		NumberOfFrameRates = 9,
		FrameRateFormat7 = 8,
		FrameRate240 = 7,
		FrameRate120 = 6,
		FrameRate60 = 5,
		FrameRate30 = 4,
		FrameRate15 = 3,
		FrameRate7_5 = 2,
		FrameRate3_75 = 1,
		FrameRate1_875 = 0
	}
}
