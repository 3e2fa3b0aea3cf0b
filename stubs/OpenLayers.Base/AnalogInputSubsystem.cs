// Stand-in for OpenLayers.Base.AnalogInputSubsystem: the DT9837A's 8 input channels, simulated. Each
// buffer is filled, scan by scan, with the generated signal of every channel in the list at the time
// of that scan (scan number / clock frequency).
namespace OpenLayers.Base
{
    public class AnalogInputSubsystem : SubsystemBase
    {
        internal AnalogInputSubsystem(Device device) : base(device, SubsystemType.AnalogInput, 8)
        {
            ReferenceTrigger = new ReferenceTrigger();
        }

        public ReferenceTrigger ReferenceTrigger { get; }

        internal override void Transfer(OlBuffer buffer, long firstScan, int scans, int channels)
        {
            double[] data = buffer.Data;
            for (int s = 0; s < scans; s++)
            {
                double t = (firstScan + s) / Clock.Frequency;
                for (int c = 0; c < channels; c++)
                {
                    data[s * channels + c] = SimulatedSignal.Volts(ChannelList[c].PhysicalChannelNumber, t);
                }
            }
            buffer.ValidSamples = scans * channels;
        }
    }
}
