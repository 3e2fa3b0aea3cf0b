// Stand-in for the utility call of the camera maker's wrapper that callers use (the other half of
// 015's partial ManagedUtilities): the driver name of a simulated camera.
using System;

namespace FlyCapture2Managed
{
    public partial class ManagedUtilities
    {
        public static string GetDriverDeviceName(ManagedMELREMEXGuid guid)
        {
            return SimulatedCameraBus.Find(guid).Info.driverName;
        }
    }
}
