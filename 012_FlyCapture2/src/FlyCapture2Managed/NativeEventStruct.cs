/*
 * Public struct that carries a raw pointer to an EventOptions value; reading the field requires an
 * unsafe context.
 */
using FlyCapture2;

namespace FlyCapture2Managed
{
	public struct NativeEventStruct
	{
		public unsafe EventOptions* ptr;
	}
}
