namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// One input channel of the project's DAQ device, as DaqHardware.SetDaqChannels configures it.
    /// </summary>
    public class DaqChannel
    {
        /// <summary>
        /// Zero-based input of the device.
        /// </summary>
        public int ChannelNumber { get; set; }
        public ChannelType ChannelType { get; set; }
        public CurrentSource CurrentSource { get; set; }
        public CouplingMode CouplingMode { get; set; }

        /// <summary>
        /// Millivolts per unit (mV/N for a hammer, mV/g for an accelerometer).
        /// </summary>
        public double Sensitivity { get; set; }
        public double Offset { get; set; }
    }
}
