// Stand-in for the calls of the camera maker's wrapper that only ManagedGigECamera has (the other
// half of 015's partial ManagedGigECamera): connecting to a simulated GigE camera, its GVCP
// register store and packet-size discovery.
using System;

namespace FlyCapture2Managed
{
    public partial class ManagedGigECamera
    {
        public override void Connect(ManagedMELREMEXGuid mgdMELREMEXGuid)
        {
            SimulatedCamera device = SimulatedCameraBus.Find(mgdMELREMEXGuid);
            if (!device.IsGigE)
            {
                throw new FC2Exception(ErrorType.InvalidParameter, "The camera is not a GigE camera.");
            }
            m_device = device;
        }

        public uint ReadGVCPRegister(uint address)
        {
            SimulatedCamera device = Device;
            lock (device.Sync)
            {
                uint value;
                device.GvcpRegisters.TryGetValue(address, out value);
                return value;
            }
        }

        public void WriteGVCPRegister(uint address, uint value, bool broadcast)
        {
            SimulatedCamera device = Device;
            lock (device.Sync)
            {
                device.GvcpRegisters[address] = value;
            }
        }

        // The largest packet that passes between host and camera.
        public uint DiscoverGigEPacketSize()
        {
            _ = Device;
            return SimulatedCamera.MaxGigEPacketSize;
        }

        private void Destroy()
        {
            Disconnect();
        }

        private void ReleaseUnmanaged()
        {
        }
    }
}
