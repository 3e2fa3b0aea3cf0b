/*
 * Camera properties numbered 0 to 17 without gaps; Unspecified takes the next value, 18.
 */
namespace FlyCapture2Managed
{
	public enum PropertyType
	{
		Unspecified = 18,
		Temperature = 17,
		FrameRate = 16,
		Gain = 13,
		Shutter = 12,
		Tilt = 11,
		Pan = 10,
		Zoom = 9,
		Focus = 8,
		Iris = 7,
		Gamma = 6,
		Saturation = 5,
		Hue = 4,
		WhiteBalance = 3,
		Sharpness = 2,
		AutoExposure = 1,
		Brightness = 0,
		TriggerDelay = 15,
		TriggerMode = 14
	}
}
