namespace DriverControlLibrary
{
    /// <summary>
    /// Bus a device is attached through; InvalidInterface marks a Device not yet filled.
    /// </summary>
    enum InterfaceType
    {
        InvalidInterface
    }
}
