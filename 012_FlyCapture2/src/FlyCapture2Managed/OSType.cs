/*
 * Operating system kinds; WindowsX86 is 0, and UnknownOS comes last at 5.
 */
namespace FlyCapture2Managed
{
	public enum OSType
	{
		UnknownOS = 5,
		Mac = 4,
		LinuxX64 = 3,
		LinuxX86 = 2,
		WindowsX64 = 1,
		WindowsX86 = 0
	}
}
