/*
 * Talks to one Bluetooth LE sensor, identified by a device id. It can pair the sensor and watches
 * for it being unpaired. It writes the sampling configuration and collects three axes of paged
 * sample data through GATT notifications. ConfigureAsync must succeed before any read, because it
 * fetches the device, the services and every characteristic that the read, temperature and battery
 * methods use. A read enables notifications for the selected axes and writes to the reading queue
 * characteristic to start acquisition, then blocks on per-axis events that the notification
 * handler sets when the last page arrives. Pages land in shared per-axis byte buffers and page
 * lists, small gaps are re-requested one page at a time, and the bytes are then converted to
 * floats.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Storage.Streams;

namespace QUAVIREX.ConnectSens
{
    /// <summary>
    /// Owns the device connection, the pairing watcher and the wait handles; Dispose releases the
    /// watcher, the three completion events and the device.
    /// </summary>
    public class ConnectSens : IDisposable
    {
        /// <summary>
        /// Target settings: ConfigureAsyncInternal writes all of them whenever the sensor reports
        /// any different value, and GModeDesired is also passed to ConvertFromQFormat on every
        /// read.
        /// </summary>
        private const GMode GModeDesired = GMode.G32;
        private const FreqMode FreqModeDesired = FreqMode.Hz6400;
        private const NumSamples NumSamplesDesired = NumSamples.Samples6400;
        private const int ReadRateDesired = 1;
        private readonly string _deviceId;
        /// <summary>
        /// Fetched lazily by PairAsync or UnpairAsync, and disposed and fetched again on every
        /// configuration attempt.
        /// </summary>
        private BluetoothLEDevice? _device = null;
        /// <summary>
        /// Created at most once by StartPairingWatcher and kept until Dispose.
        /// </summary>
        private DeviceWatcher? _pairingWatcher = null;

        /// <summary>
        /// The services and characteristics below stay null until ConfigureAsyncInternal fetches
        /// them; each new configuration replaces them with new objects.
        /// </summary>
        private GattDeviceService? _configService = null;
        private GattCharacteristic? _configCharacteristic = null;

        private GattDeviceService? _dataService = null;
        private GattCharacteristic? _xAxisDataCharacteristic = null;
        private GattCharacteristic? _xAxisPageCharacteristic = null;
        private GattCharacteristic? _yAxisDataCharacteristic = null;
        private GattCharacteristic? _yAxisPageCharacteristic = null;
        private GattCharacteristic? _zAxisDataCharacteristic = null;
        private GattCharacteristic? _zAxisPageCharacteristic = null;

        private GattDeviceService? _statusService = null;
        private GattCharacteristic? _readingQueCharacteristic = null;
        private GattCharacteristic? _statusCharacteristic = null;
        private GattCharacteristic? _temperatureCharacteristic = null;
        private GattCharacteristic? _batteryCharacteristic = null;

        private readonly bool _shouldPair;

        /// <summary>
        /// Taken from the config data during configuration, and read again after each acquisition
        /// is triggered.
        /// </summary>
        public ushort LastCalibratedFS { get; private set; }
        /// <summary>
        /// Holds the device id until a configuration read replaces it with the serial number from
        /// the config data.
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// The value -1 is a sentinel meaning the current characteristics have no notification
        /// setup yet, so the next read configures all three axes.
        /// </summary>
        private AxisDataMask _lastAxisDataMask = (AxisDataMask)(-1);
        /// <summary>
        /// Slots 0, 1 and 2 hold X, Y and Z bytes; each is cleared to null at the start of a read
        /// and allocated when that axis's first packet arrives.
        /// </summary>
        private readonly byte[][] _sensorData = new byte[3][];
        /// <summary>
        /// Set when an axis receives page MaxPageNumber, or set up front when the axis is not
        /// selected; reset at the start of a read for each selected axis.
        /// </summary>
        private readonly ManualResetEvent _xAxisDataComplete = new ManualResetEvent(false);
        private readonly ManualResetEvent _yAxisDataComplete = new ManualResetEvent(false);
        private readonly ManualResetEvent _zAxisDataComplete = new ManualResetEvent(false);
        public bool IsConfigured { get; set; }

        /// <summary>
        /// Pages are numbered from 0; page 52 signals completion, while the missing-page scan
        /// covers 0 through 51 because Enumerable.Range(0, 52) excludes 52.
        /// </summary>
        private const uint MaxPageNumber = 52;
        /// <summary>
        /// Page numbers seen in the current read, with no duplicates, cleared before each
        /// acquisition is triggered.
        /// </summary>
        private readonly List<int> _xAxisPagesReceived = new List<int>();
        private readonly List<int> _yAxisPagesReceived = new List<int>();
        private readonly List<int> _zAxisPagesReceived = new List<int>();

        /// <summary>
        /// 0xFF means no re-request is outstanding; ProcessSensorData compares each incoming page
        /// number against this value.
        /// </summary>
        private byte _missingPageNumber = 0xFF;
        /// <summary>
        /// Set by ProcessSensorData when the page named in _missingPageNumber arrives;
        /// RequestMissingPages waits on it.
        /// </summary>
        private readonly ManualResetEvent _missingPageEvent = new ManualResetEvent(false);

        public ConnectSens(string deviceId, bool shouldPair = true)
        {
            // Rejects null, empty and whitespace ids before any Bluetooth call is made with them.
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                throw new ArgumentException("deviceId cannot be NULL or whitespace");
            }

            // SerialNumber starts as the device id so it is never null before configuration.
            SerialNumber = _deviceId = deviceId;
            _shouldPair = shouldPair;
        }

        public void Dispose()
        {
            if (_pairingWatcher != null)
            {
                _pairingWatcher.Removed -= PairingWatcher_Removed;
                // Stop is only valid on a running watcher, so a watcher that has already stopped
                // is left alone.
                if (_pairingWatcher.Status != DeviceWatcherStatus.Stopped)
                {
                    _pairingWatcher.Stop();
                }
                _pairingWatcher = null;
            }

            _xAxisDataComplete?.Dispose();
            _yAxisDataComplete?.Dispose();
            _zAxisDataComplete?.Dispose();

            _device?.Dispose();
        }

        /// <summary>
        /// Raised on the watcher's callback thread when the watcher reports that this device id
        /// left the set of paired devices.
        /// </summary>
        public event EventHandler? Unpaired;

        /// <summary>
        /// Returns true when the device ends up paired; it returns false without trying when
        /// pairing is disabled at construction and forcePair is false.
        /// </summary>
        public async Task<bool> PairAsync(bool forcePair = false)
        {
            if (_device == null)
            {
                _device = await BluetoothLEHelpers.GetBluetoothLEDeviceAsync(_deviceId);
            }

            StartPairingWatcher();

            // An already paired device succeeds even when this instance may not pair.
            if (_device.DeviceInformation.Pairing.IsPaired)
            {
                return true;
            }

            if (!_shouldPair && !forcePair)
            {
                return false;
            }

            // The result counts as success only for the Paired status; any other status, such as a
            // refusal, yields false.
            var result = await _device.DeviceInformation.Pairing.PairAsync();
            return result.Status == DevicePairingResultStatus.Paired;
        }

        /// <summary>
        /// Mirrors PairAsync: returns true when already unpaired, false when pairing is disabled
        /// and not forced, otherwise whether the unpair result is Unpaired.
        /// </summary>
        public async Task<bool> UnpairAsync(bool forceUnpair = false)
        {
            if (_device == null)
            {
                _device = await BluetoothLEHelpers.GetBluetoothLEDeviceAsync(_deviceId);
            }

            StartPairingWatcher();

            if (!_device.DeviceInformation.Pairing.IsPaired)
            {
                return true;
            }

            if (!_shouldPair && !forceUnpair)
            {
                return false;
            }

            var result = await _device.DeviceInformation.Pairing.UnpairAsync();
            return result.Status == DeviceUnpairingResultStatus.Unpaired;
        }

        /// <summary>
        /// Asks the helper for the ids of paired devices and looks for this device's id in that
        /// list.
        /// </summary>
        public async Task<bool> IsPairedAsync()
        {
            StartPairingWatcher();

            var pairedDeviceIds = await BluetoothLEHelpers.GetPairedDeviceIdsAsync(string.Empty);
            // Ids are compared ordinally and ignoring case, the same rule PairingWatcher_Removed
            // uses.
            return pairedDeviceIds.Contains(_deviceId, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Makes at most two attempts. Exceptions from the first attempt are logged and swallowed,
        /// but exceptions from the retry reach the caller. Example: the first attempt throws "Could
        /// not pair device", so the retry runs; if that throws too, the exception propagates.
        /// </summary>
        public async Task<bool> ConfigureAsync()
        {
            var configured = false;
            try
            {
                configured = await ConfigureAsyncInternal();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"{nameof(ConfigureAsync)}() received {nameof(ConfigureAsyncInternal)}() exception '{e.Message}'");
            }

            // This often fails the first time, so retry one more time.
            if (!configured)
            {
                System.Diagnostics.Trace.WriteLine($"{nameof(ConfigureAsync)}() is retrying {nameof(ConfigureAsyncInternal)}()");
                configured = await ConfigureAsyncInternal();
            }
            return configured;
        }

        private async Task<bool> ConfigureAsyncInternal()
        {
            bool configured;
            try
            {
                // To start over, dispose of existing objects
                _configService?.Dispose();

                // The old device is disposed before a new one is fetched, so every attempt begins
                // with a fresh connection object.
                _device?.Dispose();

                _device = await BluetoothLEHelpers.GetBluetoothLEDeviceAsync(_deviceId);

                StartPairingWatcher();

                // _device is already set here, so PairAsync only checks or starts pairing; a
                // failure throws and ends this attempt.
                if (_shouldPair && !await PairAsync())
                {
                    throw new Exception("Could not pair device");
                }

                _configService = await BluetoothLEHelpers.GetGattDeviceServiceAsync(_device, Constants.ParametricsServiceUuid);
                _configCharacteristic = await BluetoothLEHelpers.GetGattCharacteristicAsync(_configService, Constants.ConfigDataCharacteristicUuid);

                var configData = await BluetoothLEHelpers.ReadCharacteristicValueAsync(_configCharacteristic);
                // When the read returns null, nothing is written and SerialNumber and
                // LastCalibratedFS keep their earlier values.
                if (configData != null)
                {
                    var configDataIn = Helpers.ByteArrayToStructure<ConfigDataIn>(configData);
                    LastCalibratedFS = configDataIn.CalibratedFS;
                    SerialNumber = configDataIn.SerialNumber.ToString();

                    // Set desired readrate and configuration
                    if (configDataIn.ReadRate != ReadRateDesired ||
                        configDataIn.Coupling != (byte)Coupling.AC ||
                        configDataIn.NumSamples != (uint)NumSamplesDesired ||
                        configDataIn.FreqMode != (byte)FreqModeDesired ||
                        configDataIn.GMode != (byte)GModeDesired)
                    {
                        configData = Helpers.StructureToByteArray(new ConfigDataOut()
                        {
                            ReadRate = ReadRateDesired,
                            GMode = (byte)GModeDesired,
                            Coupling = (byte)Coupling.AC,
                            FreqMode = (byte)FreqModeDesired,
                            NumSamples = (uint)NumSamplesDesired,
                        });
                        await BluetoothLEHelpers.WriteCharacteristicValueAsync(_configCharacteristic, configData);
                    }
                }

                // New characteristics have no notifications or handlers yet, so the next read sets up all axes.
                _lastAxisDataMask = (AxisDataMask)(-1);

                _dataService = await BluetoothLEHelpers.GetGattDeviceServiceAsync(_device, Constants.DataServiceUuid);

                _xAxisDataCharacteristic = await BluetoothLEHelpers.GetGattCharacteristicAsync(_dataService, Constants.XAxisDataCharacteristicUuid);
                _xAxisPageCharacteristic = await BluetoothLEHelpers.GetGattCharacteristicAsync(_dataService, Constants.XAxisPageCharacteristicUuid);

                _yAxisDataCharacteristic = await BluetoothLEHelpers.GetGattCharacteristicAsync(_dataService, Constants.YAxisDataCharacteristicUuid);
                _yAxisPageCharacteristic = await BluetoothLEHelpers.GetGattCharacteristicAsync(_dataService, Constants.YAxisPageCharacteristicUuid);

                _zAxisDataCharacteristic = await BluetoothLEHelpers.GetGattCharacteristicAsync(_dataService, Constants.ZAxisDataCharacteristicUuid);
                _zAxisPageCharacteristic = await BluetoothLEHelpers.GetGattCharacteristicAsync(_dataService, Constants.ZAxisPageCharacteristicUuid);

                _statusService = await BluetoothLEHelpers.GetGattDeviceServiceAsync(_device, Constants.StatusServiceUuid);

                _readingQueCharacteristic = await BluetoothLEHelpers.GetGattCharacteristicAsync(_statusService, Constants.ReadingQueCharacteristicUuid);
                _statusCharacteristic = await BluetoothLEHelpers.GetGattCharacteristicAsync(_statusService, Constants.StatusCharacteristicUuid);

                // Temperature comes from the data service, while battery comes from the status
                // service.
                _temperatureCharacteristic = await BluetoothLEHelpers.GetGattCharacteristicAsync(_dataService, Constants.TempCharacteristicUuid);
                _batteryCharacteristic = await BluetoothLEHelpers.GetGattCharacteristicAsync(_statusService, Constants.BatteryCharacteristicUuid);

                // More info at https://learn.microsoft.com/en-us/windows/uwp/devices-sensors/gatt-sessions

                // Get the current GattSession and its properties such as CanMaintainConnection and MaxPduSize
                var gattSession = await GattSession.FromDeviceIdAsync(_device.BluetoothDeviceId);
                System.Diagnostics.Trace.WriteLine($"GattSession CanMaintainConnection={gattSession.CanMaintainConnection} MaxPduSize={gattSession.MaxPduSize}");

                // Get current connection parameters of BluetoothLEDevice
                var connectionParameters = _device.GetConnectionParameters();
                System.Diagnostics.Trace.WriteLine($"BluetoothLEConnectionParameters ConnectionInterval={connectionParameters.ConnectionInterval} ConnectionLatency={connectionParameters.ConnectionLatency} LinkTimeout={connectionParameters.LinkTimeout}");

                // Request preferred Bluetooth LE connection parameters from the peripheral
                var requestPreferredConnectionParametersStatus = _device.RequestPreferredConnectionParameters(BluetoothLEPreferredConnectionParameters.Balanced);
                System.Diagnostics.Trace.WriteLine($"RequestPreferredConnectionParameters(Balanced) Status={requestPreferredConnectionParametersStatus.Status}");

                // Nothing in this class resets IsConfigured to false.
                IsConfigured = true;
                configured = true;
            }
            catch (Exception)
            {
                // Passes any failure up to ConfigureAsync, which decides whether to retry.
                throw;
            }

            return configured;
        }

        private void StartPairingWatcher()
        {
            // Guard so that repeated calls from pairing and configuration share one watcher and
            // one handler subscription.
            if (_pairingWatcher != null)
            {
                return;
            }

            // The selector matches paired LE devices, so Removed fires when a device leaves that
            // set.
            _pairingWatcher = DeviceInformation.CreateWatcher(BluetoothLEDevice.GetDeviceSelectorFromPairingState(true));
            _pairingWatcher.Removed += PairingWatcher_Removed;
            _pairingWatcher.Start();
        }

        private void PairingWatcher_Removed(DeviceWatcher sender, DeviceInformationUpdate args)
        {
            // The watcher reports every paired LE device, so only this instance's id raises
            // Unpaired.
            if (string.Equals(args.Id, _deviceId, StringComparison.OrdinalIgnoreCase))
            {
                Unpaired?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns three arrays in X, Y, Z order. Axes not in the mask are converted from whatever
        /// their buffer slot holds after the read.
        /// </summary>
        public async Task<float[][]> ReadSensorDataAsync(AxisDataMask axisDataMask)
        {
            // This default of three empty arrays is returned only if the first attempt throws and
            // all three completion events are still set.
            var sensorData = new float[][] { Array.Empty<float>(), Array.Empty<float>(), Array.Empty<float>() };
            try
            {
                sensorData = await ReadSensorDataAsyncInternal(axisDataMask);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($@"{nameof(ReadSensorDataAsync)}({axisDataMask}) received {nameof(ReadSensorDataAsyncInternal)}({axisDataMask}) exception '{e.Message}'");
            }

            // This sometimes fails, so retry one more time.
            if (_xAxisDataComplete.WaitOne(0) == false ||
                _yAxisDataComplete.WaitOne(0) == false ||
                _zAxisDataComplete.WaitOne(0) == false)
            {
                System.Diagnostics.Trace.WriteLine($"{nameof(ReadSensorDataAsync)}({axisDataMask}) is retrying {nameof(ReadSensorDataAsyncInternal)}({axisDataMask})");
                sensorData = await ReadSensorDataAsyncInternal(axisDataMask);
            }
            return sensorData;
        }

        private async Task<float[][]> ReadSensorDataAsyncInternal(AxisDataMask axisDataMask)
        {
            System.Diagnostics.Trace.WriteLine($"{nameof(ReadSensorDataAsync)}({axisDataMask})");

            // A one-byte nonzero value means the sensor reports an acquisition still queued, so
            // this read stops before touching any state.
            var value = await BluetoothLEHelpers.ReadCharacteristicValueAsync(_readingQueCharacteristic);
            if (value != null && value.Length == 1 && value[0] != 0)
            {
                throw new InvalidOperationException("A read operation is already in progress");
            }

            // Notifications are changed only for axes whose selection differs from the previous
            // read. A mask of -1 means no read has happened since configuration, so all three axes get set up.
            if (_lastAxisDataMask == (AxisDataMask)(-1) || (_lastAxisDataMask & AxisDataMask.X) != (axisDataMask & AxisDataMask.X))
            {
                await ConfigureAxisNotification(AxisDataMask.X, axisDataMask, _xAxisDataCharacteristic, _xAxisPageCharacteristic);
            }

            if (_lastAxisDataMask == (AxisDataMask)(-1) || (_lastAxisDataMask & AxisDataMask.Y) != (axisDataMask & AxisDataMask.Y))
            {
                await ConfigureAxisNotification(AxisDataMask.Y, axisDataMask, _yAxisDataCharacteristic, _yAxisPageCharacteristic);
            }

            if (_lastAxisDataMask == (AxisDataMask)(-1) || (_lastAxisDataMask & AxisDataMask.Z) != (axisDataMask & AxisDataMask.Z))
            {
                await ConfigureAxisNotification(AxisDataMask.Z, axisDataMask, _zAxisDataCharacteristic, _zAxisPageCharacteristic);
            }

            // If not selected per axisDataMask
            if ((axisDataMask & AxisDataMask.X) != AxisDataMask.X)
            {
                // Mark axis data as complete even before it's read
                _xAxisDataComplete.Set();
            }
            else
            {
                // Reset here so AxisDataComplete blocks until this read delivers the axis's last
                // page.
                _xAxisDataComplete.Reset();
            }

            if ((axisDataMask & AxisDataMask.Y) != AxisDataMask.Y)
            {
                // Mark axis data as complete even before it's read
                _yAxisDataComplete.Set();
            }
            else
            {
                _yAxisDataComplete.Reset();
            }

            if ((axisDataMask & AxisDataMask.Z) != AxisDataMask.Z)
            {
                // Mark axis data as complete even before it's read
                _zAxisDataComplete.Set();
            }
            else
            {
                _zAxisDataComplete.Reset();
            }

            // Recorded before acquisition so the next read compares against this selection even if
            // this one times out.
            _lastAxisDataMask = axisDataMask;

            // Clearing must come before the trigger write, because notifications can start as soon
            // as it lands; null slots make ProcessSensorData allocate fresh buffers.
            Array.Clear(_sensorData, 0, _sensorData.Length);
            _xAxisPagesReceived.Clear();
            _yAxisPagesReceived.Clear();
            _zAxisPagesReceived.Clear();

            // This triggers notification data
            await BluetoothLEHelpers.WriteCharacteristicValueAsync(_readingQueCharacteristic, new byte[1] { 1 });

            // See if calibrated FS changed during data acquisition
            value = await BluetoothLEHelpers.ReadCharacteristicValueAsync(_configCharacteristic);
            if (value != null)
            {
                var configDataIn = Helpers.ByteArrayToStructure<ConfigDataIn>(value);
                LastCalibratedFS = configDataIn.CalibratedFS;
            }

            // Each event is waited on in turn for up to 30 seconds, and All stops at the first
            // timeout, so the wait can exceed 30 seconds overall.
            if (AxisDataComplete(TimeSpan.FromSeconds(30)))
            {
                var missingXAxisPages = GetMissingPagesList(AxisDataMask.X, axisDataMask, _xAxisPagesReceived);
                var missingYAxisPages = GetMissingPagesList(AxisDataMask.Y, axisDataMask, _yAxisPagesReceived);
                var missingZAxisPages = GetMissingPagesList(AxisDataMask.Z, axisDataMask, _zAxisPagesReceived);

                var totalMissingPages = missingXAxisPages.Count + missingYAxisPages.Count + missingZAxisPages.Count;
                // Example: X is missing pages 3 and 7, and Y and Z are missing none, so the total
                // is 2 and both pages are re-requested; 16 or more missing pages are only logged.
                if (totalMissingPages > 0 && totalMissingPages <= 15)
                {
                    await RequestMissingPages(AxisDataMask.X, missingXAxisPages, _xAxisPageCharacteristic);
                    await RequestMissingPages(AxisDataMask.Y, missingYAxisPages, _yAxisPageCharacteristic);
                    await RequestMissingPages(AxisDataMask.Z, missingZAxisPages, _zAxisPageCharacteristic);
                }
                else if (totalMissingPages > 15)
                {
                    System.Diagnostics.Trace.WriteLine($"Missing {totalMissingPages} pages; skipping re-requests");
                }
            }
            else // Read status in case we timed-out
            {
                value = await BluetoothLEHelpers.ReadCharacteristicValueAsync(_statusCharacteristic);
                // Only a nine-byte status is logged, and only its last byte.
                if (value != null && value.Length == 9)
                {
                    System.Diagnostics.Trace.WriteLine($"Timed out getting data, status=0x{value[8]:X2}");
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Timed out getting data, status unavailable");
                }
            }

            // A slot stays null when its axis received no packet during this read.
            var sensorDataX = Helpers.ConvertFromQFormat(_sensorData[0], GModeDesired);
            var sensorDataY = Helpers.ConvertFromQFormat(_sensorData[1], GModeDesired);
            var sensorDataZ = Helpers.ConvertFromQFormat(_sensorData[2], GModeDesired);

            return new float[][] { sensorDataX, sensorDataY, sensorDataZ };
        }

        /// <summary>
        /// For a selected axis it returns pages 0 through 51 not yet received; for an unselected
        /// axis it returns an empty list. Example: received {0, 1, 3} gives 2, 4, 5 … 51.
        /// </summary>
        private static List<int> GetMissingPagesList(AxisDataMask axisDataSelected, AxisDataMask axisDataMask, List<int> axisPagesReceived)
        {
            var missingAxisPages = new List<int>();
            if ((axisDataMask & axisDataSelected) == axisDataSelected)
            {
                missingAxisPages = Enumerable.Range(0, (int)MaxPageNumber)
                                             .Except(axisPagesReceived)
                                             .ToList();
            }
            return missingAxisPages;
        }

        /// <summary>
        /// Re-requests pages one at a time, each blocking the thread for up to 2 seconds. A failure
        /// on one page is logged and the loop moves on to the next.
        /// </summary>
        private async Task RequestMissingPages(AxisDataMask axisDataSelected, List<int> missingPages, GattCharacteristic? axisPageCharacteristic)
        {
            foreach (var missingPage in missingPages)
            {
                try
                {
                    System.Diagnostics.Trace.WriteLine($"Requesting missing page {missingPage} for axis {axisDataSelected}");
                    // The page number is stored before the write, so the data handler can match
                    // the reply as soon as it arrives.
                    _missingPageNumber = (byte)missingPage;

                    // Reset before the write so that a set left over from an earlier page cannot
                    // satisfy this wait.
                    _missingPageEvent.Reset();
                    await BluetoothLEHelpers.WriteCharacteristicValueAsync(axisPageCharacteristic, new byte[1] { (byte)missingPage });

                    // Wait for response
                    if (!_missingPageEvent.WaitOne(2000))
                    {
                        System.Diagnostics.Trace.WriteLine($"Gave up waiting on missing page {missingPage} for axis {axisDataSelected}");
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine($"Exception processing missing page {missingPage} for axis {axisDataSelected}: {e.Message}");
                }
            }
            // Restores the no-request sentinel so later pages arriving during normal reads do not
            // set the event.
            _missingPageNumber = 0xFF;
            _missingPageEvent.Reset();
        }

        /// <summary>
        /// Writes the client configuration descriptor of both the axis's data and page
        /// characteristics: Notify when the axis is in the mask, None otherwise.
        /// </summary>
        private async Task ConfigureAxisNotification(AxisDataMask axisDataSelected, AxisDataMask axisDataMask,
                                                     GattCharacteristic? axisDataCharacteristic, GattCharacteristic? axisPageCharacteristic)
        {
            if ((axisDataMask & axisDataSelected) == axisDataSelected)
            {
                // Enable notification handler
                var authenticationStatus = await axisDataCharacteristic.WriteClientCharacteristicConfigurationDescriptorWithResultAsync(
                    GattClientCharacteristicConfigurationDescriptorValue.Notify);
                // The handler is attached only when the descriptor write succeeds; otherwise no
                // data arrives for this axis and its wait times out.
                if (authenticationStatus.Status == GattCommunicationStatus.Success)
                {
                    axisDataCharacteristic.ValueChanged += AxisDataCharacteristicValueChanged;
                }

                var pageAuthenticationStatus = await axisPageCharacteristic.WriteClientCharacteristicConfigurationDescriptorWithResultAsync(
                    GattClientCharacteristicConfigurationDescriptorValue.Notify);
                if (pageAuthenticationStatus.Status == GattCommunicationStatus.Success)
                {
                    axisPageCharacteristic.ValueChanged += AxisPageCharacteristicValueChanged;
                }
            }
            else
            {
                // Disable notification handler
                var authenticationStatus = await axisDataCharacteristic.WriteClientCharacteristicConfigurationDescriptorWithResultAsync(
                    GattClientCharacteristicConfigurationDescriptorValue.None);
                // The handler is detached only after the sensor accepts the None write.
                if (authenticationStatus.Status == GattCommunicationStatus.Success)
                {
                    axisDataCharacteristic.ValueChanged -= AxisDataCharacteristicValueChanged;
                }

                var pageAuthenticationStatus = await axisPageCharacteristic.WriteClientCharacteristicConfigurationDescriptorWithResultAsync(
                    GattClientCharacteristicConfigurationDescriptorValue.None);
                if (pageAuthenticationStatus.Status == GattCommunicationStatus.Success)
                {
                    axisPageCharacteristic.ValueChanged -= AxisPageCharacteristicValueChanged;
                }
            }
        }

        /// <summary>
        /// One handler serves all three data characteristics; the sender's UUID selects the buffer
        /// slot, page list and completion event.
        /// </summary>
        private void AxisDataCharacteristicValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            var characteristicValue = args.CharacteristicValue;
            if (characteristicValue != null)
            {
                if (sender.Uuid == Constants.XAxisDataCharacteristicUuid)
                {
                    ProcessSensorData(characteristicValue, ref _sensorData[0], AxisDataMask.X, _xAxisPagesReceived, _xAxisDataComplete);
                }
                else if (sender.Uuid == Constants.YAxisDataCharacteristicUuid)
                {
                    ProcessSensorData(characteristicValue, ref _sensorData[1], AxisDataMask.Y, _yAxisPagesReceived, _yAxisDataComplete);
                }
                else if (sender.Uuid == Constants.ZAxisDataCharacteristicUuid)
                {
                    ProcessSensorData(characteristicValue, ref _sensorData[2], AxisDataMask.Z, _zAxisPagesReceived, _zAxisDataComplete);
                }
            }
        }

        /// <summary>
        /// Page notifications are only logged by their first byte; they feed no buffer or event.
        /// </summary>
        private void AxisPageCharacteristicValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            var characteristicValue = args.CharacteristicValue;
            if (characteristicValue != null)
            {
                var data = characteristicValue.ToArray();
                if (data.Length == 0)
                {
                    return;
                }

                if (sender.Uuid == Constants.XAxisPageCharacteristicUuid)
                {
                    System.Diagnostics.Trace.WriteLine($"AxisPageCharacteristicValueChanged X:{data[0]}");
                }
                else if (sender.Uuid == Constants.YAxisPageCharacteristicUuid)
                {
                    System.Diagnostics.Trace.WriteLine($"AxisPageCharacteristicValueChanged Y:{data[0]}");
                }
                else if (sender.Uuid == Constants.ZAxisPageCharacteristicUuid)
                {
                    System.Diagnostics.Trace.WriteLine($"AxisPageCharacteristicValueChanged Z:{data[0]}");
                }
            }
        }

        /// <summary>
        /// Copies one packet's payload into the axis buffer at page × payload length and records
        /// the page. When page MaxPageNumber arrives it sets the completion event, and it signals
        /// the missing-page wait when the page matches. The ref parameter lets the lazy allocation
        /// be stored back into _sensorData.
        /// </summary>
        private void ProcessSensorData(IBuffer characteristicValue, ref byte[] sensorData, AxisDataMask axisDataMask, List<int> pagesReceived, ManualResetEvent dataCompleteEvent)
        {
            var data = characteristicValue.ToArray();
            // A packet needs two header bytes; shorter packets are dropped without recording a
            // page.
            if (data.Length < 2)
            {
                return;
            }

            if (sensorData == null)
            {
                // Each axis buffer holds 12800 bytes; later packets are clipped to this size.
                sensorData = new byte[12800];
            }

            // Page number
            var pageNumber = (short)(data[0] | (data[1] << 8));
            // The check uses long so the product cannot overflow. Example: with a 242-byte
            // payload, page 53 gives 12826 > 12800 and the packet is ignored.
            if (pageNumber < 0 || (long)pageNumber * (data.Length - 2) > sensorData.Length)
            {
                System.Diagnostics.Trace.WriteLine($"{nameof(ProcessSensorData)}({axisDataMask}) ignoring out-of-range page number {pageNumber}");
                return;
            }
            // The page-0 branch gives the same 0 the formula would, so every page's offset is page
            // × payload length, assuming all packets in a read share one payload length.
            var dataWriteIndex = (pageNumber == 0 ? 0 : (pageNumber * (data.Length - 2)));

            // Example: page 52 with a 242-byte payload writes at 12584; 12584 + 242 = 12826 is not
            // below 12800, so the else branch copies only the remaining 216 bytes.
            if (sensorData.Length > dataWriteIndex + (data.Length - 2))
            {
                Buffer.BlockCopy(data, 2, sensorData, dataWriteIndex, data.Length - 2);
            }
            else // Remaining number of bytes [sensorData.Length - dataWriteIndex] is less than (data.Length - 2)
            {
                Buffer.BlockCopy(data, 2, sensorData, dataWriteIndex, sensorData.Length - dataWriteIndex);
            }

            // A page that arrives again, such as a re-requested one, overwrites its bytes but is
            // counted once.
            if (!pagesReceived.Contains(pageNumber))
            {
                pagesReceived.Add(pageNumber);
            }

            if (pageNumber == MaxPageNumber)
            {
                System.Diagnostics.Trace.WriteLine($"{nameof(ProcessSensorData)}({axisDataMask}) max page number {MaxPageNumber} received");
                // The count check only affects logging; completion is signalled even when earlier
                // pages are missing, and GetMissingPagesList finds those gaps afterwards.
                if (pagesReceived.Count == MaxPageNumber + 1)
                {
                    System.Diagnostics.Trace.WriteLine($"{nameof(ProcessSensorData)}({axisDataMask}) complete with total pages received {pagesReceived.Count}");
                }

                dataCompleteEvent.Set();
            }

            // Matches on the page number alone, so a reply on any axis with this page number ends
            // the current wait.
            if (pageNumber == _missingPageNumber)
            {
                _missingPageEvent.Set();
            }
        }

        /// <summary>
        /// Requires a completed configuration; throws if the characteristic is missing or the reply
        /// is not exactly one byte.
        /// </summary>
        public async Task<double> GetTemperatureAsync()
        {
            if (_temperatureCharacteristic == null)
            {
                throw new InvalidOperationException("Temperature characteristic is not initialized");
            }

            var value = await BluetoothLEHelpers.ReadCharacteristicValueAsync(_temperatureCharacteristic);
            if (value == null || value.Length != 1)
            {
                throw new InvalidOperationException("Invalid temperature data received");
            }

            // The single unsigned byte is returned as is, with no scaling, so the range is 0 to
            // 255.
            return Convert.ToDouble(value[0]);
        }

        /// <summary>
        /// Same contract as GetTemperatureAsync: one raw byte from the battery characteristic,
        /// returned unscaled.
        /// </summary>
        public async Task<double> GetBatteryLevelAsync()
        {
            if (_batteryCharacteristic == null)
            {
                throw new InvalidOperationException("Battery characteristic is not initialized");
            }

            var value = await BluetoothLEHelpers.ReadCharacteristicValueAsync(_batteryCharacteristic);
            if (value == null || value.Length != 1)
            {
                throw new InvalidOperationException("Invalid battery data received\"");
            }

            return Convert.ToDouble(value[0]);
        }

        public async Task<bool> IsBluetoothEnabledAsync()
        {
            return await BluetoothLEHelpers.IsBluetoothEnabledAsync();
        }

        /// <summary>
        /// Returns true only if all three events are set; unselected axes pass at once because
        /// their events were set before acquisition.
        /// </summary>
        private bool AxisDataComplete(TimeSpan timeSpan) => new ManualResetEvent[] { _xAxisDataComplete, _yAxisDataComplete, _zAxisDataComplete }.All(handle => handle.WaitOne(timeSpan));
    }
}
