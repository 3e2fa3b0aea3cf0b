/*
 * Video modes 0 to 22 are fixed sizes, ordered by rising resolution and then by encoding, and
 * VideoModeFormat7 is 23. NumberOfVideoModes is 24, the count of all members before it, so it can
 * serve as an exclusive loop bound or an array length.
 */
namespace FlyCapture2Managed
{
	public enum VideoMode
	{
		NumberOfVideoModes = 24,
		VideoModeFormat7 = 23,
		VideoMode1600x1200Y16 = 22,
		VideoMode1600x1200Y8 = 21,
		VideoMode1600x1200Rgb = 20,
		VideoMode1600x1200Yuv422 = 19,
		VideoMode1280x960Y16 = 18,
		VideoMode1280x960Y8 = 17,
		VideoMode1280x960Rgb = 16,
		VideoMode1280x960Yuv422 = 15,
		VideoMode1024x768Y16 = 14,
		VideoMode1024x768Y8 = 13,
		VideoMode1024x768Rgb = 12,
		VideoMode1024x768Yuv422 = 11,
		VideoMode800x600Y16 = 10,
		VideoMode800x600Y8 = 9,
		VideoMode800x600Rgb = 8,
		VideoMode800x600Yuv422 = 7,
		VideoMode640x480Y16 = 6,
		VideoMode640x480Y8 = 5,
		VideoMode640x480Rgb = 4,
		VideoMode640x480Yuv422 = 3,
		VideoMode640x480Yuv411 = 2,
		VideoMode320x240Yuv422 = 1,
		VideoMode160x120Yuv444 = 0
	}
}
