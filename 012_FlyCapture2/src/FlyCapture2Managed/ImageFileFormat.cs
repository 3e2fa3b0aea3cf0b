/*
 * File formats numbered 0 to 7; FromFileExtension, at -1, sits below that range.
 */
namespace FlyCapture2Managed
{
	public enum ImageFileFormat
	{
		Raw = 7,
		Png = 6,
		Tiff = 5,
		Jpeg2000 = 4,
		Jpeg = 3,
		Bmp = 2,
		Ppm = 1,
		Pgm = 0,
		FromFileExtension = -1
	}
}
