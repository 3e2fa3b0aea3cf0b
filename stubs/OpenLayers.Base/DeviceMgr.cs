// Stand-in for OpenLayers.Base.DeviceMgr: lists the boards present. The simulation has one DT9837A,
// named "DT9837A(00)"; with QUAVIREX_DAQ_NODEVICE=1 in the environment it lists none.
using System;

namespace OpenLayers.Base
{
    public class DeviceMgr
    {
        internal const string SimulatedDeviceName = "DT9837A(00)";
        static readonly DeviceMgr _instance = new DeviceMgr();
        Device _device;

        public static DeviceMgr Get()
        {
            return _instance;
        }

        internal static bool NoDevice
        {
            get { return Environment.GetEnvironmentVariable("QUAVIREX_DAQ_NODEVICE") == "1"; }
        }

        public string[] GetDeviceNames()
        {
            return NoDevice ? new string[0] : new[] { SimulatedDeviceName };
        }

        public Device GetDevice(string name)
        {
            if (NoDevice || name != SimulatedDeviceName)
            {
                throw new OlException("Device " + name + " not found");
            }
            return _device ?? (_device = new Device(name));
        }
    }
}
