/*
 * Byte order flag; LittleEndian is 0 and so the default.
 */
namespace FlyCapture2Managed
{
	public enum ByteOrder
	{
		BigEndian = 1,
		LittleEndian = 0
	}
}
