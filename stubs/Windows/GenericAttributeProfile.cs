// Stand-in for Windows.Devices.Bluetooth.GenericAttributeProfile: the simulated sensor's services
// and characteristics. Reads and writes go to the sensor (SimulatedSensor); a characteristic whose
// client configuration is set to Notify raises ValueChanged with each value the sensor sends.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus { Success, Unreachable, ProtocolError, AccessDenied }

    public enum GattWriteOption { WriteWithResponse, WriteWithoutResponse }

    public enum GattClientCharacteristicConfigurationDescriptorValue { None, Notify, Indicate }

    public class GattDeviceServicesResult
    {
        public IReadOnlyList<GattDeviceService> Services { get; internal set; }

        public GattCommunicationStatus Status { get; internal set; }
    }

    public class GattCharacteristicsResult
    {
        public IReadOnlyList<GattCharacteristic> Characteristics { get; internal set; }

        public GattCommunicationStatus Status { get; internal set; }
    }

    public class GattReadResult
    {
        public GattCommunicationStatus Status { get; internal set; }

        public IBuffer Value { get; internal set; }
    }

    public class GattWriteResult
    {
        public GattCommunicationStatus Status { get; internal set; }
    }

    public class GattValueChangedEventArgs
    {
        public IBuffer CharacteristicValue { get; internal set; }

        public DateTimeOffset Timestamp { get; internal set; }
    }

    public class GattDeviceService : IDisposable
    {
        internal GattDeviceService(Guid uuid, IEnumerable<GattCharacteristic> characteristics)
        {
            Uuid = uuid;
            Characteristics = characteristics.ToList();
        }

        internal readonly List<GattCharacteristic> Characteristics;

        public Guid Uuid { get; }

        public IAsyncOperation<DeviceAccessStatus> RequestAccessAsync() => new AsyncOperation<DeviceAccessStatus>(DeviceAccessStatus.Allowed);

        public IAsyncOperation<GattCharacteristicsResult> GetCharacteristicsForUuidAsync(Guid characteristicUuid, BluetoothCacheMode cacheMode) =>
            new AsyncOperation<GattCharacteristicsResult>(new GattCharacteristicsResult { Characteristics = Characteristics.Where(c => c.Uuid == characteristicUuid).ToList(), Status = GattCommunicationStatus.Success });

        public void Dispose() { }
    }

    public class GattCharacteristic
    {
        internal GattCharacteristic(Guid uuid) { Uuid = uuid; }

        public Guid Uuid { get; }

        internal bool Notifying { get; private set; }

        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        public IAsyncOperation<GattReadResult> ReadValueAsync(BluetoothCacheMode cacheMode)
        {
            byte[] value = SimulatedSensor.Instance.Read(Uuid);
            return new AsyncOperation<GattReadResult>(new GattReadResult
            {
                Status = value != null ? GattCommunicationStatus.Success : GattCommunicationStatus.ProtocolError,
                Value = value != null ? new ByteBuffer(value) : null
            });
        }

        public IAsyncOperation<GattCommunicationStatus> WriteValueAsync(IBuffer value, GattWriteOption writeOption) =>
            new AsyncOperation<GattCommunicationStatus>(SimulatedSensor.Instance.Write(Uuid, ((ByteBuffer)value).Bytes) ? GattCommunicationStatus.Success : GattCommunicationStatus.ProtocolError);

        public IAsyncOperation<GattWriteResult> WriteClientCharacteristicConfigurationDescriptorWithResultAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            Notifying = clientCharacteristicConfigurationDescriptorValue != GattClientCharacteristicConfigurationDescriptorValue.None;
            return new AsyncOperation<GattWriteResult>(new GattWriteResult { Status = GattCommunicationStatus.Success });
        }

        internal void Notify(byte[] value)
        {
            if (Notifying)
            {
                ValueChanged?.Invoke(this, new GattValueChangedEventArgs { CharacteristicValue = new ByteBuffer(value), Timestamp = DateTimeOffset.Now });
            }
        }
    }

    public class GattSession : IDisposable
    {
        public bool CanMaintainConnection { get; private set; }

        public ushort MaxPduSize { get; private set; }

        public static IAsyncOperation<GattSession> FromDeviceIdAsync(BluetoothDeviceId deviceId) =>
            new AsyncOperation<GattSession>(new GattSession { CanMaintainConnection = true, MaxPduSize = 247 });

        public void Dispose() { }
    }
}
