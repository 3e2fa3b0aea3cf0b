namespace Hierarchy
{
    /// <summary>
    /// Image list slots of the setup tree's devices. Each member is the matching slot of the small
    /// hierarchy image list: generic devices, Edge (Basler) devices and spot (Edge pan-tilt) devices.
    /// </summary>
    public static class ImageLib
    {
        public enum ImageIndex
        {
            SETUP_DEVICE_CONNECTED = enSmallHierarchyImageIndexes.Device_Connected,
            SETUP_DEVICE_DISCONNECTED = enSmallHierarchyImageIndexes.Device_Disconnected,
            SETUP_DEVICE_MONITORING = enSmallHierarchyImageIndexes.Device_Monitoring,
            SETUP_BASLER_CONNECTED = enSmallHierarchyImageIndexes.Edge_Connected,
            SETUP_BASLER_DISCONNECTED = enSmallHierarchyImageIndexes.Edge_Disconnected,
            SETUP_BASLER_MONITORING = enSmallHierarchyImageIndexes.Edge_Monitoring,
            SETUP_SPOTDEVICE_CONNECTED = enSmallHierarchyImageIndexes.EdgePT_Connected,
            SETUP_SPOTDEVICE_DISCONNECTED = enSmallHierarchyImageIndexes.EdgePT_Disconnected,
            SETUP_SPOTDEVICE_MONITORING = enSmallHierarchyImageIndexes.EdgePT_Monitoring
        }
    }
}
