/*
 * Pairs one Device with one Driver, both created in their empty default state, and carries a
 * nested list of Driver lists.
 */
using System.Collections.Generic;

namespace DriverControlLibrary
{
    class DeviceElement
    {
        public DeviceElement()
        {
            m_device = new Device();
            m_driver = new Driver();
        }

        private Device m_device;
        public Device device
        {
            get { return m_device; }
            set { m_device = value; }
        }

        private Driver m_driver;
        public Driver driver
        {
            get { return m_driver; }
            set { m_driver = value; }
        }

        /// <summary>
        /// The constructor leaves this null, unlike device and driver, so code reading list must
        /// handle null until it is assigned.
        /// </summary>
        private List<List<Driver>> m_availableDrivers;

        public List<List<Driver>> list
        {
            get { return m_availableDrivers; }
            set { m_availableDrivers = value; }
        }


    }
}
