using System;

namespace Hierarchy
{
    /// <summary>
    /// Represents root of Monitoring Device hierarchy.
    /// </summary>
    public class DeviceRoot
    {
        /// <summary>
        /// Create Folder instance for root node of the device hierarchy.
        /// </summary>
        /// <param name="dbID">index of project database to which the root will be associated.</param>
        /// <returns>Folder instance to act as the device hierarchy root</returns>
        public static Folder GetRoot(int dbID)
        {
            // A fresh Guid is generated on every call, so two roots built for the same database
            // never share an identity and cannot be matched by Id.
            return new Folder("Monitoring Devices", string.Empty, Guid.NewGuid(), dbID, enItemType.DeviceRoot);
        }
    }
}
