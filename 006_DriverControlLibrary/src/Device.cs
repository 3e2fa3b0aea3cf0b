/*
 * Holds one device's name, instance ID, device type and interface type as freely settable
 * properties, with no validation or derived state.
 */
namespace DriverControlLibrary
{
    class Device
    {
        /// <summary>
        /// The default state has null strings and the Invalid members of both enums, marking a
        /// Device whose fields have not been filled.
        /// </summary>
        public Device()
        {
            m_name = null;
            m_instanceId = null;
            m_devType = DeviceType.InvalidDevice;
            m_interfaceType = InterfaceType.InvalidInterface;
        }

        /// <summary>
        /// Arguments are stored exactly as passed, so null or empty strings and Invalid enum values
        /// are accepted.
        /// </summary>
        public Device(string name, string instanceId , DeviceType devType , InterfaceType interfaceType)
        {
            m_name = name;
            m_instanceId = instanceId;
            m_devType = devType;
            m_interfaceType = interfaceType;
        }

        private string m_name;
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private string m_instanceId;
        public string InstanceId
        {
            get { return m_instanceId; }
            set { m_instanceId = value; }
        }

        private DeviceType m_devType;
        public DeviceType DevType
        {
            get { return m_devType; }
            set { m_devType = value; }
        }

        private InterfaceType m_interfaceType;
        public InterfaceType InterfaceType
        {
            get { return m_interfaceType; }
            set { m_interfaceType = value; }
        }

    }
}
