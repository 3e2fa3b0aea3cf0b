/*
 * Declares ImageEventCallback, a managed delegate that receives a ManagedImage.
 */
using FlyCapture2;

namespace FlyCapture2Managed
{
    public delegate void ImageEventCallback(ManagedImage image);
}
