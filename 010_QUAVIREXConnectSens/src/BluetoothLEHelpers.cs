/*
 * Wraps the Windows Bluetooth LE APIs in a chain of async steps. A device id becomes a device, a
 * device plus a service Guid becomes a service the app may use, and a service plus a
 * characteristic Guid becomes a characteristic that can be read or written as raw bytes. Each step
 * checks its arguments and throws instead of returning null, so a caller can pass one step's
 * result straight into the next. Two separate helpers check whether the Bluetooth radio is on and
 * list paired LE device ids, which can feed the first step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Storage.Streams;

using System.Runtime.CompilerServices;
using Windows.Devices.Radios;

namespace QUAVIREX.ConnectSens
{
    /// <summary>
    /// Holds no state, so call order comes only from each method needing the previous method's
    /// result as input.
    /// </summary>
    public static class BluetoothLEHelpers
    {
        public static async Task<BluetoothLEDevice> GetBluetoothLEDeviceAsync(string deviceId)
        {
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                throw new System.ArgumentException("deviceId cannot be NULL or whitespace");
            }

            // The result can be null when no sensor matches the id; that case throws so the
            // caller always gets a usable device.
            BluetoothLEDevice bluetoothLeDevice = await BluetoothLEDevice.FromIdAsync(deviceId);
            if (bluetoothLeDevice == null)
            {
                throw new System.Exception($"BluetoothLEDevice {deviceId} was not found");
            }
            return bluetoothLeDevice;
        }

        public static async Task<GattDeviceService> GetGattDeviceServiceAsync(
            BluetoothLEDevice bluetoothLeDevice,
            System.Guid serviceUuid )
        {
            if( bluetoothLeDevice == null )
            {
                throw new System.ArgumentNullException( nameof( bluetoothLeDevice ) );
            }

            if( serviceUuid == System.Guid.Empty )
            {
                throw new System.ArgumentException( "serviceUuid cannot be an empty Guid" );
            }

            // Uncached mode queries the device itself instead of the system cache, so services
            // changed since the last connection are found, at the cost of a radio round trip.
            GattDeviceServicesResult servicesResults = await bluetoothLeDevice.GetGattServicesForUuidAsync(
                serviceUuid,
                BluetoothCacheMode.Uncached );

            // If several services share the Guid, only the first is used. Access is requested for
            // that one alone, and a denial throws its own exception instead of falling through to
            // the not-found one.
            if (servicesResults != null && servicesResults.Services.Any())
            {
                GattDeviceService gattService = servicesResults.Services.First() ;
                var access = await gattService.RequestAccessAsync();
                if (access == DeviceAccessStatus.Allowed)
                {
                    return gattService;
                }
                else
                {
                    throw new System.Exception($"Access denied for GattService {serviceUuid}");
                }
            }
            throw new System.Exception($"GattService {serviceUuid} was not found");
        }

        /// <summary>
        /// Gets the first GattCharacteristic for the given Guid.
        /// Throws System.Exception if doesn't exist.
        /// Useful for retrieving characteristics when the number in the GattService is variable.
        /// </summary>
        /// <param name="gattDeviceService">GattDeviceService object.
        /// Use BluetoothLEHelpers.GetGattDeviceServiceAsync( BluetoothLEDevice bluetoothLeDevice, Guid serviceUuid ) to retrieve it.</param>
        /// <param name="characteristicUuid">Guid pointing to GattCharacteristic</param>
        /// <returns>GattCharacteristic object.</returns>
        public static async Task<GattCharacteristic> GetGattCharacteristicAsync(
            GattDeviceService gattDeviceService,
            System.Guid characteristicUuid )
        {
            if( gattDeviceService == null )
            {
                throw new System.ArgumentNullException( nameof( gattDeviceService ) );
            }

            if( characteristicUuid == System.Guid.Empty )
            {
                throw new System.ArgumentException( "characteristicUuid cannot be an empty Guid" );
            }

            // Also uncached, for the same reason as the service lookup, so a characteristic added
            // since the last connection can still be found.
            GattCharacteristicsResult characteristicsResult = await gattDeviceService.GetCharacteristicsForUuidAsync(
                characteristicUuid,
                BluetoothCacheMode.Uncached );

            if( characteristicsResult != null && characteristicsResult.Characteristics.Any() )
            {
                return characteristicsResult.Characteristics.First();
            }
            throw new System.Exception($"GattCharacteristic {characteristicUuid} was not found");
        }

        public static async Task<byte[]> ReadCharacteristicValueAsync(
            GattCharacteristic characteristic)
        {
            if( characteristic == null )
            {
                throw new System.ArgumentNullException( nameof( characteristic ) );
            }

            // The status is checked before Value is touched. A failed read never reaches the
            // reader, and its status goes into the exception text.
            GattReadResult bytesRead = await characteristic.ReadValueAsync( BluetoothCacheMode.Uncached );
            if ( bytesRead.Status == GattCommunicationStatus.Success )
            {
                DataReader dataReader = DataReader.FromBuffer( bytesRead.Value );
                // Right after FromBuffer nothing has been consumed, so this length is the whole
                // value and every byte is copied out. A zero-length value gives an empty array,
                // not an exception.
                var data = new byte[dataReader.UnconsumedBufferLength];
                dataReader.ReadBytes( data );
                return data;
            }
            throw new System.Exception($"Error reading characteristic {characteristic.Uuid} value. Status: {bytesRead.Status}");
        }

        public static async Task WriteCharacteristicValueAsync(
            GattCharacteristic characteristic,
            byte[] dataToWrite)
        {
            if( characteristic == null )
            {
                throw new System.ArgumentNullException( nameof( characteristic ) );
            }
            if( dataToWrite == null )
            {
                throw new System.ArgumentNullException( nameof( dataToWrite ) );
            }

            // DetachBuffer hands the written bytes to the call as a buffer. An empty array passes
            // the null check and writes a zero-length value.
            var dataWriter = new DataWriter();
            dataWriter.WriteBytes(dataToWrite);
            // With WriteWithoutResponse the device sends no acknowledgement, so Success here
            // reflects the local send, not that the device accepted the bytes.
            var status = await characteristic.WriteValueAsync(dataWriter.DetachBuffer(), GattWriteOption.WriteWithoutResponse );
            if( status != GattCommunicationStatus.Success )
            {
                throw new System.Exception($"Error writing characteristic {characteristic.Uuid} value. Status: {status}");
            }
        }


        public static async Task<bool> IsBluetoothEnabledAsync()
        {
            var radios = await Radio.GetRadiosAsync();
            // Only the first Bluetooth radio is checked. Having no Bluetooth radio returns false,
            // the same as a radio that is off.
            var bluetoothRadio = radios.FirstOrDefault(radio => radio.Kind == RadioKind.Bluetooth);
            return bluetoothRadio != null && bluetoothRadio.State == RadioState.On;
        }


        public static async Task<List<string>> GetPairedDeviceIdsAsync(string filter = "CTC WS300")
        {
            // The selector limits results to LE devices already paired with this machine.
            var devices = await DeviceInformation.FindAllAsync( BluetoothLEDevice.GetDeviceSelectorFromPairingState( true ) );
            // A blank filter returns every paired id. Otherwise string.Contains is an ordinal,
            // case-sensitive substring test: filter "AB" keeps a device named "xAB1" but drops one
            // named "xab1". With no argument, the default filter applies.
            var pairedDevices = string.IsNullOrWhiteSpace( filter )
                ? devices.Select( x => x.Id ).ToList()
                : devices.Where( p => p.Name.Contains( filter ) ).Select( x => x.Id ).ToList();

            return pairedDevices;
        }
    }
}
