/*
 * Pixel formats as bit values, mostly single powers of two. Some combine bits: PixelFormatBgr is
 * int.MinValue plus 8. PixelFormatRgb and PixelFormatRgb8 share 134217728, so ToString on that
 * value prints only one of the two names. NumberOfPixelFormats, 20, counts the other members.
 */
namespace FlyCapture2Managed
{
	public enum PixelFormat
	{
		NumberOfPixelFormats = 20,
		PixelFormat422Yuv8Jpeg = 1073741825,
		PixelFormatBgru16 = 33554434,
		PixelFormatBgr16 = 33554433,
		PixelFormatRgbu = 1073741826,
		PixelFormatRgb = 134217728,
		PixelFormatBgru = 1073741832,
		PixelFormatMono12 = 1048576,
		PixelFormatRaw12 = 524288,
		PixelFormatMono16 = 67108864,
		PixelFormatRgb16 = 33554432,
		PixelFormatSignedMono16 = 16777216,
		PixelFormatSignedRgb16 = 8388608,
		PixelFormatRaw16 = 2097152,
		PixelFormatBgr = -2147483640,
		PixelFormatMono8 = -2147483648,
		PixelFormat411Yuv8 = 1073741824,
		PixelFormat422Yuv8 = 536870912,
		PixelFormat444Yuv8 = 268435456,
		PixelFormatRgb8 = 134217728,
		PixelFormatRaw8 = 4194304
	}
}
