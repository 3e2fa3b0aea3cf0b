// Stand-in for Windows.Devices.Enumeration: device information, pairing and a watcher over the
// simulated sensor (SimulatedSensor). Pairing and unpairing change its paired state; a watcher on
// the paired-devices selector reports Removed when the sensor is unpaired.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Bluetooth;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public enum DeviceAccessStatus { Unspecified, Allowed, DeniedByUser, DeniedBySystem }

    public enum DevicePairingResultStatus { Paired, NotReadyToPair, NotPaired, AlreadyPaired, Failed = 19 }

    public enum DeviceUnpairingResultStatus { Unpaired, AlreadyUnpaired, OperationAlreadyInProgress, AccessDenied, Failed }

    public enum DeviceWatcherStatus { Created, Started, EnumerationCompleted, Stopping, Stopped, Aborted }

    public class DevicePairingResult
    {
        public DevicePairingResultStatus Status { get; internal set; }
    }

    public class DeviceUnpairingResult
    {
        public DeviceUnpairingResultStatus Status { get; internal set; }
    }

    public class DeviceInformationUpdate
    {
        public string Id { get; internal set; }
    }

    public class DeviceInformationPairing
    {
        public bool IsPaired => SimulatedSensor.Instance.IsPaired;

        public IAsyncOperation<DevicePairingResult> PairAsync()
        {
            SimulatedSensor.Instance.SetPaired(true);
            return new AsyncOperation<DevicePairingResult>(new DevicePairingResult { Status = DevicePairingResultStatus.Paired });
        }

        public IAsyncOperation<DeviceUnpairingResult> UnpairAsync()
        {
            SimulatedSensor.Instance.SetPaired(false);
            return new AsyncOperation<DeviceUnpairingResult>(new DeviceUnpairingResult { Status = DeviceUnpairingResultStatus.Unpaired });
        }
    }

    public class DeviceInformation
    {
        public string Id => SimulatedSensor.Instance.Id;

        public string Name => SimulatedSensor.Instance.Name;

        public DeviceInformationPairing Pairing { get; } = new DeviceInformationPairing();

        /// <summary>
        /// The sensor, when it matches the selector (the paired or unpaired state it names).
        /// </summary>
        public static IAsyncOperation<IReadOnlyList<DeviceInformation>> FindAllAsync(string aqsFilter)
        {
            var found = new List<DeviceInformation>();
            if (aqsFilter == BluetoothLEDevice.GetDeviceSelectorFromPairingState(SimulatedSensor.Instance.IsPaired))
            {
                found.Add(new DeviceInformation());
            }
            return new AsyncOperation<IReadOnlyList<DeviceInformation>>(found);
        }

        public static DeviceWatcher CreateWatcher(string aqsFilter) => new DeviceWatcher(aqsFilter);
    }

    public class DeviceWatcher
    {
        private readonly string _selector;

        internal DeviceWatcher(string selector) { _selector = selector; }

        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed;

        public DeviceWatcherStatus Status { get; private set; } = DeviceWatcherStatus.Created;

        public void Start()
        {
            Status = DeviceWatcherStatus.Started;
            SimulatedSensor.Instance.PairingChanged += OnPairingChanged;
        }

        public void Stop()
        {
            SimulatedSensor.Instance.PairingChanged -= OnPairingChanged;
            Status = DeviceWatcherStatus.Stopped;
        }

        private void OnPairingChanged(bool paired)
        {
            // A watcher on paired devices loses the sensor when it is unpaired, and the reverse.
            if (_selector == BluetoothLEDevice.GetDeviceSelectorFromPairingState(!paired))
            {
                Removed?.Invoke(this, new DeviceInformationUpdate { Id = SimulatedSensor.Instance.Id });
            }
        }
    }
}
