// Stand-in for the bus-manager calls of the camera maker's wrapper (the other half of 015's
// partial ManagedBusManager): enumeration, GUID lookups, bus callbacks, GigE discovery and IP
// forcing, all answered by the simulated bus in SimulatedCameraBus.cs.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace FlyCapture2Managed
{
    public partial class ManagedBusManager
    {
        private readonly List<IntPtr> m_callbackHandles = new List<IntPtr>();

        public ManagedBusManager()
        {
            m_callbackDelegates = new List<EnumCallback>();
        }

        public uint GetNumOfCameras()
        {
            return (uint)SimulatedCameraBus.Cameras.Count;
        }

        public ManagedMELREMEXGuid GetCameraFromIndex(uint index)
        {
            return CameraAt(index).Guid;
        }

        public uint GetCameraSerialNumberFromIndex(uint index)
        {
            return CameraAt(index).SerialNumber;
        }

        public ManagedMELREMEXGuid GetCameraFromSerialNumber(uint serialNumber)
        {
            foreach (SimulatedCamera camera in SimulatedCameraBus.Cameras)
            {
                if (camera.SerialNumber == serialNumber)
                {
                    return camera.Guid;
                }
            }
            throw new FC2Exception(ErrorType.NotFound, "No camera with this serial number on the bus.");
        }

        public InterfaceType GetInterfaceTypeFromGuid(ManagedMELREMEXGuid guid)
        {
            return SimulatedCameraBus.Find(guid).IsGigE ? InterfaceType.GigE : InterfaceType.Usb3;
        }

        public bool IsCameraControlable(ManagedMELREMEXGuid guid)
        {
            SimulatedCameraBus.Find(guid);
            return true;
        }

        public void RescanBus()
        {
            SimulatedCameraBus.Rescan();
        }

        public IntPtr RegisterCallback(EnumCallback enumCallback, ManagedCallbackType callbackType, IntPtr parameter)
        {
            m_hCallbackDelegate = enumCallback;
            m_callbackDelegates.Add(enumCallback);
            IntPtr handle = SimulatedCameraBus.Register(enumCallback, callbackType, parameter);
            m_callbackHandles.Add(handle);
            return handle;
        }

        public void UnregisterCallback(IntPtr handle)
        {
            SimulatedCameraBus.Unregister(handle);
            m_callbackHandles.Remove(handle);
        }

        public static CameraInfo[] DiscoverGigECameras()
        {
            List<CameraInfo> found = new List<CameraInfo>();
            foreach (SimulatedCamera camera in SimulatedCameraBus.Cameras)
            {
                if (camera.IsGigE)
                {
                    found.Add(camera.Info);
                }
            }
            return found.ToArray();
        }

        public static void ForceIPAddressToCamera(PhysicalAddress macAddress, IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultGateway)
        {
            SimulatedCamera camera = SimulatedCameraBus.FindByMac(macAddress);
            lock (camera.Sync)
            {
                camera.IpAddress = ipAddress;
                camera.SubnetMask = subnetMask;
                camera.DefaultGateway = defaultGateway;
            }
        }

        public static void ForceAllIPAddressesAutomatically()
        {
            ForceAutomatically(null);
        }

        public static void ForceAllIPAddressesAutomatically(uint serialNumber)
        {
            ForceAutomatically(serialNumber);
        }

        // The simulated cameras sit on the loopback network: each gets a free address there.
        private static void ForceAutomatically(uint? serialNumber)
        {
            int index = 0;
            foreach (SimulatedCamera camera in SimulatedCameraBus.Cameras)
            {
                if (!camera.IsGigE)
                {
                    continue;
                }
                index++;
                if (serialNumber.HasValue && camera.SerialNumber != serialNumber.Value)
                {
                    continue;
                }
                lock (camera.Sync)
                {
                    camera.IpAddress = new IPAddress(new byte[] { 127, 0, 1, (byte)index });
                    camera.SubnetMask = new IPAddress(new byte[] { 255, 0, 0, 0 });
                    camera.DefaultGateway = new IPAddress(new byte[] { 0, 0, 0, 0 });
                }
            }
        }

        private static SimulatedCamera CameraAt(uint index)
        {
            List<SimulatedCamera> cameras = SimulatedCameraBus.Cameras;
            if (index >= cameras.Count)
            {
                throw new FC2Exception(ErrorType.NotFound, "Camera index is out of range.");
            }
            return cameras[(int)index];
        }

        private void Destroy()
        {
            foreach (IntPtr handle in m_callbackHandles)
            {
                SimulatedCameraBus.Unregister(handle);
            }
            m_callbackHandles.Clear();
        }

        private void ReleaseUnmanaged()
        {
        }
    }
}
