using System;
using System.Linq;
using System.Threading.Tasks;
using QUAVIREX.ConnectSens;
using Xunit;

namespace ConnectSens.Tests
{
    public class ConnectSensTests
    {
        [Fact]
        public async Task ConnectsToTheSensorAndReadsTheThreeAxes()
        {
            var ids = await BluetoothLEHelpers.GetPairedDeviceIdsAsync(string.Empty);
            Assert.Empty(ids);

            string id = (await Windows.Devices.Enumeration.DeviceInformation.FindAllAsync(
                Windows.Devices.Bluetooth.BluetoothLEDevice.GetDeviceSelectorFromPairingState(false))).Single().Id;
            using (var sensor = new QUAVIREX.ConnectSens.ConnectSens(id))
            {
                Assert.True(await sensor.ConfigureAsync());
                Assert.True(await sensor.IsPairedAsync());

                float[][] data = await sensor.ReadSensorDataAsync(AxisDataMask.X | AxisDataMask.Y | AxisDataMask.Z);

                // 6400 samples per axis at 32 g, peaks of the sensor's 1, 0.5 and 0.25 g tones.
                Assert.All(data, axis => Assert.Equal(6400, axis.Length));
                Assert.Equal(1.0, data[0].Max(), 2);
                Assert.Equal(0.5, data[1].Max(), 2);
                Assert.Equal(0.25, data[2].Max(), 2);
                Assert.Equal(87, await sensor.GetBatteryLevelAsync());
            }
        }
    }
}
