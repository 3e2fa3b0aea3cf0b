// Part of the NationalInstruments.DAQmx stand-in (no counterpart in the real library): the simulated
// cDAQ chassis. It resolves physical channel names ("ADC1/ai0", "DIO1/ctr1") against its modules and
// gives the signal each input measures, in volts at time t since the task started: ai0, the hammer,
// fires a 5 ms half-sine strike of 1 V every half second (the first at 0.1 s) and is 0 V between
// strikes; every other input carries a 0.5 V sine of 10 Hz times (channel + 1); the tachometer turns
// at 20 pulses a second. With QUAVIREX_DAQ_NODEVICE=1 in the environment no module is present.
using System;
using System.Linq;

namespace NationalInstruments.DAQmx
{
    internal static class SimulatedChassis
    {
        static readonly string[] Modules = { "cDAQ1", "ADC1", "DAC1", "AI1", "AO1", "DIO1" };
        internal const double StrikePeriod = 0.5, StrikeStart = 0.1, StrikeLength = 0.005, TachRate = 20.0;

        static bool NoDevice
        {
            get { return Environment.GetEnvironmentVariable("QUAVIREX_DAQ_NODEVICE") == "1"; }
        }

        /// <summary>
        /// Checks that the physical channel exists on a present module and returns its number, as in
        /// "ADC1/ai1" for the kind "ai" giving 1.
        /// </summary>
        internal static int Resolve(string physicalChannel, string kind, int count)
        {
            string[] parts = physicalChannel.TrimStart('/').Split('/');
            if (NoDevice || parts.Length != 2 || !Modules.Contains(parts[0]))
            {
                throw new DaqException("Device identifier is invalid: " + physicalChannel, -200220);
            }
            int number;
            if (!parts[1].StartsWith(kind) || !int.TryParse(parts[1].Substring(kind.Length), out number) || number < 0 || number >= count)
            {
                throw new DaqException("Physical channel does not exist on this device: " + physicalChannel, -200170);
            }
            return number;
        }

        internal static double Volts(int channel, double t)
        {
            if (channel == 0)
            {
                double since = (t - StrikeStart) % StrikePeriod;
                return t >= StrikeStart && since < StrikeLength ? Math.Sin(Math.PI * since / StrikeLength) : 0.0;
            }
            return 0.5 * Math.Sin(2 * Math.PI * 10.0 * (channel + 1) * t);
        }
    }
}
