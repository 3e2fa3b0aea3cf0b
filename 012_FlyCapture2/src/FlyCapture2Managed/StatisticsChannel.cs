/*
 * Statistics channels numbered 0 to 6, with Grey first; NumberOfStatisticsChannels is 7, their
 * count.
 */
namespace FlyCapture2Managed
{
	public enum StatisticsChannel
	{
		NumberOfStatisticsChannels = 7,
		Lightness = 6,
		Saturation = 5,
		Hue = 4,
		Grey = 0,
		Blue = 3,
		Green = 2,
		Red = 1
	}
}
