// The one Bluetooth LE device the Windows stand-in knows: a wireless tri-axial vibration sensor
// ("CTC WS300" family) with the GATT table 010 QUAVIREX.ConnectSens talks to. It keeps a
// configuration (read as 18 bytes, written as 8), and when 1 is written to its reading queue it
// measures a steady vibration (X 1 g at 100 Hz, Y 0.5 g at 250 Hz, Z 0.25 g at 50 Hz) and sends
// each axis whose data characteristic notifies as pages 0..52 of 244 bytes (little-endian
// 16-bit samples in the Q format of its g range, after a 2-byte page number). Writing a page
// number to an axis' page characteristic sends that page again.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Windows.Devices
{
    internal class SimulatedSensor
    {
        public static readonly SimulatedSensor Instance = new SimulatedSensor();

        private const int PagePayload = 244;
        private const int LastPage = 52;

        public readonly string Id = "BluetoothLE#BluetoothLE00:1a:7d:da:71:13-c0:ff:ee:00:30:01";
        public readonly string Name = "CTC WS300 Simulated";
        public readonly List<GattDeviceService> Services;

        public bool IsPaired { get; private set; }

        public event Action<bool> PairingChanged;

        private readonly uint _serialNumber = 300001;
        private byte _readRate = 0, _gMode = 0, _freqMode = 0, _coupling = 1;
        private uint _numSamples = 1600;
        private readonly Dictionary<int, GattCharacteristic> _chars = new Dictionary<int, GattCharacteristic>();
        private readonly Dictionary<int, byte[]> _axisData = new Dictionary<int, byte[]>();

        private static Guid Uuid(int id) => Guid.Parse(string.Format("9082{0}-5B49-42CB-9683-3A68B834786F", id));

        private SimulatedSensor()
        {
            foreach (int id in new[] { 9501, 9502, 9601, 9602, 9603, 9604, 9605, 9606, 9607, 9701, 9702, 9703 })
            {
                _chars[id] = new GattCharacteristic(Uuid(id));
            }
            Services = new List<GattDeviceService>
            {
                new GattDeviceService(Uuid(9500), new[] { _chars[9501], _chars[9502] }),
                new GattDeviceService(Uuid(9600), Enumerable.Range(9601, 7).Select(i => _chars[i])),
                new GattDeviceService(Uuid(9700), new[] { _chars[9701], _chars[9702], _chars[9703] }),
            };
        }

        public void SetPaired(bool paired)
        {
            if (IsPaired != paired)
            {
                IsPaired = paired;
                PairingChanged?.Invoke(paired);
            }
        }

        private int IdOf(Guid uuid) => _chars.First(c => c.Value.Uuid == uuid).Key;

        public byte[] Read(Guid uuid)
        {
            switch (IdOf(uuid))
            {
                case 9501:
                    // SerialNumber, ReadRate, GMode, FreqMode, Coupling, ReadPeriod, NumSamples, CalibratedFS, FMax
                    var config = new List<byte>();
                    config.AddRange(BitConverter.GetBytes(_serialNumber));
                    config.AddRange(new[] { _readRate, _gMode, _freqMode, _coupling });
                    config.AddRange(BitConverter.GetBytes((ushort)60));
                    config.AddRange(BitConverter.GetBytes(_numSamples));
                    config.AddRange(BitConverter.GetBytes((ushort)(8 << _gMode)));
                    config.AddRange(BitConverter.GetBytes((ushort)(SampleRate / 2.56)));
                    return config.ToArray();
                case 9502: return new byte[] { 1, 0 };
                case 9602: return new byte[] { 24 };          // temperature, deg C
                case 9701: return new byte[9];                 // status: all clear
                case 9702: return new byte[] { 87 };          // battery, percent
                case 9703: return new byte[] { 0 };           // no reading in progress
                default: return null;
            }
        }

        public bool Write(Guid uuid, byte[] value)
        {
            int id = IdOf(uuid);
            if (id == 9501 && value.Length == 8)
            {
                _readRate = value[0];
                _gMode = value[1];
                _freqMode = value[2];
                _coupling = value[3];
                _numSamples = BitConverter.ToUInt32(value, 4);
                return true;
            }
            if (id == 9703 && value.Length == 1 && value[0] == 1)
            {
                Measure();
                Task.Run(() =>
                {
                    foreach (int axis in new[] { 9604, 9606, 9601 })
                    {
                        for (int page = 0; page <= LastPage; page++)
                        {
                            SendPage(axis, page);
                        }
                    }
                });
                return true;
            }
            if ((id == 9603 || id == 9605 || id == 9607) && value.Length == 1)
            {
                int axis = id - 2;
                Task.Run(() => SendPage(axis, value[0]));
                return true;
            }
            return false;
        }

        private double SampleRate => 400 << _freqMode;

        private void Measure()
        {
            var tones = new Dictionary<int, (double g, double hz)> { { 9604, (1.0, 100) }, { 9606, (0.5, 250) }, { 9601, (0.25, 50) } };
            double counts = Math.Pow(2, 12 - _gMode);
            foreach (var tone in tones)
            {
                byte[] data = new byte[_numSamples * 2];
                for (int i = 0; i < _numSamples; i++)
                {
                    short sample = (short)Math.Round(tone.Value.g * counts * Math.Sin(2 * Math.PI * tone.Value.hz * i / SampleRate));
                    data[2 * i] = (byte)sample;
                    data[2 * i + 1] = (byte)(sample >> 8);
                }
                _axisData[tone.Key] = data;
            }
        }

        private void SendPage(int axis, int page)
        {
            if (!_axisData.TryGetValue(axis, out byte[] data))
            {
                return;
            }
            byte[] value = new byte[2 + PagePayload];
            value[0] = (byte)page;
            value[1] = (byte)(page >> 8);
            int start = page * PagePayload;
            if (start < data.Length)
            {
                Array.Copy(data, start, value, 2, Math.Min(PagePayload, data.Length - start));
            }
            _chars[axis].Notify(value);
        }
    }
}
