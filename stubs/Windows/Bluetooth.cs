// Stand-in for Windows.Devices.Bluetooth: the Bluetooth LE device is the simulated sensor
// (SimulatedSensor), found by its id; its GATT services are looked up by UUID.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothCacheMode { Cached, Uncached }

    public enum BluetoothLEPreferredConnectionParametersRequestStatus { Unspecified, Success, DeviceNotAvailable, AccessDenied }

    public class BluetoothDeviceId
    {
        public string Id { get; internal set; }
    }

    public class BluetoothLEConnectionParameters
    {
        public ushort ConnectionInterval { get; internal set; }

        public ushort ConnectionLatency { get; internal set; }

        public ushort LinkTimeout { get; internal set; }
    }

    public class BluetoothLEPreferredConnectionParameters
    {
        public static BluetoothLEPreferredConnectionParameters Balanced { get; } = new BluetoothLEPreferredConnectionParameters();
    }

    public class BluetoothLEPreferredConnectionParametersRequest : IDisposable
    {
        public BluetoothLEPreferredConnectionParametersRequestStatus Status { get; internal set; }

        public void Dispose() { }
    }

    public class BluetoothLEDevice : IDisposable
    {
        private BluetoothLEDevice() { }

        public DeviceInformation DeviceInformation { get; } = new DeviceInformation();

        public BluetoothDeviceId BluetoothDeviceId { get; } = new BluetoothDeviceId { Id = SimulatedSensor.Instance.Id };

        /// <summary>
        /// The sensor for its id; null for any other id, as for a device that is not there.
        /// </summary>
        public static IAsyncOperation<BluetoothLEDevice> FromIdAsync(string deviceId) =>
            new AsyncOperation<BluetoothLEDevice>(deviceId == SimulatedSensor.Instance.Id ? new BluetoothLEDevice() : null);

        public static string GetDeviceSelectorFromPairingState(bool pairingState) =>
            "System.Devices.Aep.ProtocolId:=\"{bb7bb05e-5972-42b5-94fc-76eaa7084d49}\" AND System.Devices.Aep.IsPaired:=" + (pairingState ? "System.StructuredQueryType.Boolean#True" : "System.StructuredQueryType.Boolean#False");

        public IAsyncOperation<GattDeviceServicesResult> GetGattServicesForUuidAsync(Guid serviceUuid, BluetoothCacheMode cacheMode)
        {
            var services = SimulatedSensor.Instance.Services.Where(s => s.Uuid == serviceUuid).ToList();
            return new AsyncOperation<GattDeviceServicesResult>(new GattDeviceServicesResult { Services = services, Status = GattCommunicationStatus.Success });
        }

        public BluetoothLEConnectionParameters GetConnectionParameters() =>
            new BluetoothLEConnectionParameters { ConnectionInterval = 24, ConnectionLatency = 0, LinkTimeout = 500 };

        public BluetoothLEPreferredConnectionParametersRequest RequestPreferredConnectionParameters(BluetoothLEPreferredConnectionParameters preferredConnectionParameters) =>
            new BluetoothLEPreferredConnectionParametersRequest { Status = BluetoothLEPreferredConnectionParametersRequestStatus.Success };

        public void Dispose() { }
    }
}
