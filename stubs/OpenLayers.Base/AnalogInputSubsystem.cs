// Stand-in for OpenLayers.Base.AnalogInputSubsystem: the DT9837A's 8 input channels, simulated. Each
// buffer is filled, scan by scan, with the generated signal of every channel in the list at the time
// of that scan (scan number / clock frequency); channel 7 reads back what the output subsystem played
// then. Before the buffer is handed back, the output's frame clock has gone out on the cable up to the
// buffer's last scan, so a camera has had every trigger the readback shows. When the board takes a
// buffer, the hammer strikes within it go out to the cameras' target (HammerCable.cs).
using System;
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

        /// <summary>
        /// The board takes a buffer: the hammer strikes that fall within its scans go out on the hammer cable.
        /// </summary>
        internal override void Begin(OlBuffer buffer, long firstScan, int scans, int channels)
        {
            double from = firstScan / Clock.Frequency, to = (firstScan + scans) / Clock.Frequency;
            double first = Math.Max(0.0, Math.Ceiling((from - SimulatedSignal.StrikeStart) / SimulatedSignal.StrikePeriod));
            for (double t = SimulatedSignal.StrikeStart + first * SimulatedSignal.StrikePeriod; t < to; t += SimulatedSignal.StrikePeriod)
            {
                HammerCable.Strike(StartTicks + (long)(t * Stopwatch.Frequency));
            }
        }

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
