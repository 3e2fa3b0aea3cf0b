namespace DriverControlLibrary
{
    /// <summary>
    /// Kind of camera device whose driver is switched; InvalidDevice marks a Device not yet filled.
    /// </summary>
    enum DeviceType
    {
        InvalidDevice
    }
}
