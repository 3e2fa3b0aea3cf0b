// Stand-in for OpenLayers.Base.AnalogInputSubsystem: the DT9837A's 8 input channels, simulated. Each
// buffer is filled, scan by scan, with the generated signal of every channel in the list at the time
// of that scan (scan number / clock frequency); channel 7 reads back what the output subsystem played
// then. Before the buffer is handed back, the output's frame clock has gone out on the cable up to the
// buffer's last scan, so a camera has had every trigger the readback shows.
using System.Diagnostics;

namespace OpenLayers.Base
{
    public class AnalogInputSubsystem : SubsystemBase
    {
        const int ReadbackChannel = 7;

        internal AnalogInputSubsystem(Device device) : base(device, SubsystemType.AnalogInput, 8)
        {
            ReferenceTrigger = new ReferenceTrigger();
        }

        public ReferenceTrigger ReferenceTrigger { get; }

        internal override void Transfer(OlBuffer buffer, long firstScan, int scans, int channels)
        {
            AnalogOutputSubsystem output = Device.Output;
            if (output != null && output.IsRunning)
            {
                output.Pace((StartTicks - output.StartTicks) / (double)Stopwatch.Frequency + (firstScan + scans) / Clock.Frequency);
            }
            double[] data = buffer.Data;
            for (int s = 0; s < scans; s++)
            {
                double t = (firstScan + s) / Clock.Frequency;
                for (int c = 0; c < channels; c++)
                {
                    int channel = ChannelList[c].PhysicalChannelNumber;
                    data[s * channels + c] = channel != ReadbackChannel ? SimulatedSignal.Volts(channel, t)
                        : output != null ? output.ReadBack(StartTicks + (long)(t * Stopwatch.Frequency)) : 0.0;
                }
            }
            buffer.ValidSamples = scans * channels;
        }
    }
}
