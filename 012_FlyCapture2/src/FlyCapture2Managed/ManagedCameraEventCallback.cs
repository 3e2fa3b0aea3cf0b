/*
 * Managed delegate taking a ManagedEventCallbackData value, with no unmanaged calling-convention
 * attribute.
 */
namespace FlyCapture2Managed
{
	public delegate void ManagedCameraEventCallback(ManagedEventCallbackData data);
}
