// Stand-in for the calls of the camera maker's wrapper that only ManagedCamera has (the other half
// of 015's partial ManagedCamera): connecting to a simulated camera and its Format7 settings.
using System;

namespace FlyCapture2Managed
{
    public partial class ManagedCamera
    {
        public override void Connect(ManagedMELREMEXGuid mgdMELREMEXGuid)
        {
            m_device = SimulatedCameraBus.Find(mgdMELREMEXGuid);
        }

        public Format7Info GetFormat7Info(Mode mode, ref bool supported)
        {
            _ = Device;
            return SimulatedCamera.GetFormat7Info(mode, ref supported);
        }

        public void GetFormat7Configuration(Format7ImageSettings imageSettings, ref uint packetSize, ref float percentage)
        {
            Device.GetFormat7Configuration(imageSettings, ref packetSize, ref percentage);
        }

        public Format7PacketInfo ValidateFormat7Settings(Format7ImageSettings imageSettings, ref bool settingsAreValid)
        {
            _ = Device;
            return SimulatedCamera.ValidateFormat7Settings(imageSettings, ref settingsAreValid);
        }

        public void SetFormat7Configuration(Format7ImageSettings imageSettings, uint packetSize)
        {
            Device.SetFormat7Configuration(imageSettings, packetSize);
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
