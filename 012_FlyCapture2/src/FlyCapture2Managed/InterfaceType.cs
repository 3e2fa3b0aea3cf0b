/*
 * Interface kinds numbered 0 to 3, with Unknown placed after them at 4.
 */
namespace FlyCapture2Managed
{
	public enum InterfaceType
	{
		GigE = 3,
		Usb3 = 2,
		Usb2 = 1,
		Ieee1394 = 0,
		Unknown = 4
	}
}
