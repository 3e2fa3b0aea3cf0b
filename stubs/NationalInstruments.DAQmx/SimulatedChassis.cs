// Part of the NationalInstruments.DAQmx stand-in (no counterpart in the real library): the simulated
// cDAQ chassis. It resolves physical channel names ("ADC1/ai0", "DIO1/ctr1") against its modules and
// gives the signal each input measures, in volts at time t since the task started: ai0, the hammer,
// fires a 5 ms half-sine strike of 1 V every half second (the first at 0.1 s) and is 0 V between
// strikes; every other input carries a 0.5 V sine of 10 Hz times (channel + 1); the tachometer turns
// at 20 pulses a second. A counter output timed by the analog input's sample clock is the cameras'
// frame clock: on the bench it is wired to ai2 (5 V high, 0 V low) and to the edge counter, which then
// counts its rising edges instead of the tachometer's. With QUAVIREX_DAQ_NODEVICE=1 in the environment
// no module is present.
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

        const int FrameClockInput = 2;
        static readonly object FrameClockLock = new object();
        static Task _sampleClock;           // the running analog input task, whose clock times the frame clock
        static COChannel _frameClock;       // the frame clock's pulse channel, armed or running; null when none
        static double _frameClockEnd = double.MaxValue;   // the sample at which it stopped

        /// <summary>A task has started: an analog input's clock, or a frame clock armed on it.</summary>
        internal static void Started(Task task)
        {
            lock (FrameClockLock)
            {
                if (task.AIChannels.Count > 0)
                {
                    _sampleClock = task;
                }
                if (task.COChannels.Count > 0 && task.COChannels[0].SourceTerminal.EndsWith("ai/SampleClock"))
                {
                    _frameClock = task.COChannels[0];
                    _frameClockEnd = double.MaxValue;
                }
            }
        }

        /// <summary>A task has stopped: a frame clock stops at the sample its clock has reached.</summary>
        internal static void Stopped(Task task)
        {
            Task clock;
            lock (FrameClockLock)
            {
                if (_frameClock == null || task.COChannels.Count == 0 || task.COChannels[0] != _frameClock)
                {
                    return;
                }
                clock = _sampleClock;
            }
            System.Diagnostics.Stopwatch run = clock?.RunClock;
            double end = run == null ? 0 : Math.Max(0, clock.SamplesClocked(run));
            lock (FrameClockLock)
            {
                _frameClockEnd = end;
            }
        }

        /// <summary>The frame clock's volts on ai2 at the given sample of its clock; null when not wired.</summary>
        internal static double? FrameClockVolts(Task task, int channel, long sample)
        {
            lock (FrameClockLock)
            {
                if (channel != FrameClockInput || _frameClock == null || task != _sampleClock)
                {
                    return null;
                }
                int period = _frameClock.LowTicks + _frameClock.HighTicks;
                return sample < _frameClockEnd && sample % period >= _frameClock.LowTicks ? 5.0 : 0.0;
            }
        }

        /// <summary>The frame clock's rising edges so far (it starts low); null when none is armed.</summary>
        internal static uint? FrameClockEdges()
        {
            Task clock;
            COChannel frameClock;
            double end;
            lock (FrameClockLock)
            {
                clock = _sampleClock;
                frameClock = _frameClock;
                end = _frameClockEnd;
            }
            if (frameClock == null)
            {
                return null;
            }
            System.Diagnostics.Stopwatch run = clock?.RunClock;
            double samples = end != double.MaxValue ? end : run == null ? 0 : Math.Max(0, clock.SamplesClocked(run));
            int period = frameClock.LowTicks + frameClock.HighTicks;
            return samples <= frameClock.LowTicks ? 0u : (uint)((samples - frameClock.LowTicks - 1) / period) + 1;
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
