/*
 * Driver kinds, grouped by name as Ieee1394 at 0 to 4, Usb at 5 to 7 and GigE at 8 to 10; Unknown
 * is -1.
 */
namespace FlyCapture2Managed
{
	public enum DriverType
	{
		GigE_Pro = 10,
		GigE_Filter = 9,
		GigE_None = 8,
		Usb3_Pro = 7,
		Usb_Cam = 6,
		Usb_None = 5,
		Ieee1394_Raw1394 = 4,
		Ieee1394_Video1394 = 3,
		Ieee1394_Juju = 2,
		Ieee1394_Pro = 1,
		Ieee1394_Cam = 0,
		Unknown = -1
	}
}
