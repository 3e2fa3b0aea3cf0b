using System;
using QUAVIREX.Common;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// One input channel of the project's DAQ device, as DaqHardware.SetDaqChannels configures it.
    /// </summary>
    [Serializable]
    public class DaqChannel
    {
        public DaqChannel(string id, string name, int channelNumber, ChannelType channelType)
        {
            Id = id;
            Name = name;
            ChannelNumber = channelNumber;
            ChannelType = channelType;
        }

        public string Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Zero-based input of the device.
        /// </summary>
        public int ChannelNumber { get; set; }
        public ChannelType ChannelType { get; set; }
        public SensorType SensorType { get; set; }
        public CurrentSource CurrentSource { get; set; }
        public CouplingMode CouplingMode { get; set; }

        /// <summary>
        /// Millivolts per unit: per N (per lbf in US units) for a force sensor, per g for an
        /// accelerometer.
        /// </summary>
        public double Sensitivity { get; set; }
        public double Offset { get; set; }

        /// <summary>
        /// Takes on a role with its usual sensor: the force input a load cell (a 2.25 mV/N,
        /// 10 mV/lbf impact hammer; a 22.5 mV/N, 100 mV/lbf shaker load cell), the reference a
        /// 100 mV/g accelerometer, both IEPE powered and AC coupled.
        /// </summary>
        public void SetDefaults(ChannelType channelType, enUnitSystem unitSystem, InputMode inputMode = InputMode.Impact)
        {
            ChannelType = channelType;
            CurrentSource = CurrentSource.On_Continuous;
            CouplingMode = CouplingMode.AC;
            Offset = 0;
            if (channelType == ChannelType.REFERENCE)
            {
                SensorType = SensorType.Accelerometer;
                Sensitivity = 100.0;
            }
            else
            {
                SensorType = SensorType.Force;
                double perLbf = inputMode == InputMode.Shaker ? 100.0 : 10.0;
                Sensitivity = unitSystem == enUnitSystem.US ? perLbf : perLbf / 4.448222;
            }
        }
    }
}
