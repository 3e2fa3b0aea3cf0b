/*
 * Declares two int-backed enums whose members count up from zero, each ending with a member whose
 * value equals the number of members before it.
 */
namespace FlyCapture2Managed
{
	public enum StatisticsChannel : int
	{
		Grey = 0,
		Red,
		Green,
		Blue,
		Hue,
		Saturation,
		Lightness,
		/// <summary>
		/// Value 7: Grey is 0 and the six channels after it take 1 to 6.
		/// </summary>
		NumberOfStatisticsChannels,
	}

	public enum VideoMode : int
	{
		VideoMode160x120Yuv444 = 0,
		VideoMode320x240Yuv422,
		VideoMode640x480Yuv411,
		VideoMode640x480Yuv422,
		VideoMode640x480Rgb,
		VideoMode640x480Y8,
		VideoMode640x480Y16,
		VideoMode800x600Yuv422,
		VideoMode800x600Rgb,
		VideoMode800x600Y8,
		VideoMode800x600Y16,
		VideoMode1024x768Yuv422,
		VideoMode1024x768Rgb,
		VideoMode1024x768Y8,
		VideoMode1024x768Y16,
		VideoMode1280x960Yuv422,
		VideoMode1280x960Rgb,
		VideoMode1280x960Y8,
		VideoMode1280x960Y16,
		VideoMode1600x1200Yuv422,
		VideoMode1600x1200Rgb,
		VideoMode1600x1200Y8,
		VideoMode1600x1200Y16,
		VideoModeFormat7,
		/// <summary>
		/// Value 24, since the members from VideoMode160x120Yuv444 (0) through VideoModeFormat7
		/// (23) number twenty-four.
		/// </summary>
		NumberOfVideoModes
	}
}
