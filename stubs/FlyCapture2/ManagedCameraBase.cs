// Stand-in for the camera calls of the camera maker's wrapper (the other half of 015's partial
// ManagedCameraBase): every call goes to the simulated camera in SimulatedCameraBus.cs that the
// wrapper is connected to.
using System;

namespace FlyCapture2Managed
{
    public abstract partial class ManagedCameraBase
    {
        internal SimulatedCamera m_device;

        internal SimulatedCamera Device
        {
            get
            {
                if (m_device == null)
                {
                    throw new FC2Exception(ErrorType.NotConnected, "Camera is not connected.");
                }
                return m_device;
            }
        }

        public bool IsConnected()
        {
            return m_device != null;
        }

        public void Disconnect()
        {
            if (m_device != null)
            {
                m_device.StopCapture();
                m_device = null;
            }
        }

        public CameraInfo GetCameraInfo()
        {
            return Device.Info;
        }

        public FC2Config GetConfiguration()
        {
            return Device.Configuration;
        }

        public void SetConfiguration(FC2Config config)
        {
            Device.Configuration = config;
        }

        public EmbeddedImageInfo GetEmbeddedImageInfo()
        {
            return Device.EmbeddedImageInfo;
        }

        public void SetEmbeddedImageInfo(EmbeddedImageInfo info)
        {
            Device.EmbeddedImageInfo = info;
        }

        public CameraProperty GetProperty(PropertyType propertyType)
        {
            return Device.GetProperty(propertyType);
        }

        public virtual void SetProperty(CameraProperty camProperty, bool broadcast)
        {
            Device.SetProperty(camProperty);
        }

        public CameraPropertyInfo GetPropertyInfo(PropertyType propertyType)
        {
            return Device.GetPropertyInfo(propertyType);
        }

        public virtual void WriteRegister(uint address, uint value, bool broadcast)
        {
            SimulatedCamera device = Device;
            lock (device.Sync)
            {
                device.Registers[address] = value;
            }
        }

        public TriggerMode GetTriggerMode()
        {
            return Device.GetTriggerMode();
        }

        public void SetTriggerMode(TriggerMode triggerMode)
        {
            Device.SetTriggerMode(triggerMode);
        }

        public TriggerModeInfo GetTriggerModeInfo()
        {
            _ = Device;
            return SimulatedCamera.GetTriggerModeInfo();
        }

        public StrobeControl GetStrobe(uint source)
        {
            return Device.GetStrobe(source);
        }

        public void SetStrobe(StrobeControl strobe)
        {
            Device.SetStrobe(strobe);
        }

        public StrobeInfo GetStrobeInfo(uint source)
        {
            return Device.GetStrobeInfo(source);
        }

        public void StartCapture()
        {
            Device.StartCapture();
        }

        public void StopCapture()
        {
            Device.StopCapture();
        }

        public void FireSoftwareTrigger(bool broadcast)
        {
            Device.FireSoftwareTrigger();
        }

        // Waits for the next frame and fills the image with it (see SimulatedCamera.WaitForFrame).
        public void RetrieveBuffer(ManagedImage image)
        {
            SimulatedCamera device = Device;
            Format7ImageSettings geometry;
            uint frameCounter;
            double frameTime = device.WaitForFrame(out geometry, out frameCounter);
            image.Fill(geometry, device.StopwatchTicks(frameTime), device.MakeTimeStamp(frameTime));
        }
    }
}
