// Part of the NationalInstruments.DAQmx stand-in (no counterpart in the real library): the simulated
// cDAQ chassis and the bench wired to it. It resolves physical channel names ("ADC1/ai0", "DIO1/ctr1")
// against its modules and gives the signal each input measures, in volts at time t since the task
// started: ai0, the hammer, fires a 5 ms half-sine strike of 1 V every half second (the first at 0.1 s)
// and is 0 V between strikes; every other input carries a 0.5 V sine of 10 Hz times (channel + 1); the
// tachometer turns at 20 pulses a second. With QUAVIREX_DAQ_NODEVICE=1 in the environment no module is
// present.
// The bench: a shaker amplifier on AO1/ao0 (while a task holds that channel the shaker, not the
// hammer, excites the structure, and its load cell on ai0 gives the volts the output plays); a pulse
// train of a counter output clocked by the analog input's sample clock ("/cDAQ1/ai/SampleClock") is
// the cameras' frame clock: it goes to the sync input ai2 (5 V high), to the edge counter and, through
// the cable of the FlyCapture2 stand-in (an Action<long, bool> in the AppDomain's data under
// FrameClockCable, called with the time in Stopwatch ticks and the level of each edge), to the
// cameras' trigger input. The cameras' target knows strikes alone (an Action<long> of their times under
// HammerCable): the shaker's drive, as it starts to play, sets it ringing as a strike would.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace NationalInstruments.DAQmx
{
    internal static class SimulatedChassis
    {
        static readonly string[] Modules = { "cDAQ1", "ADC1", "DAC1", "AI1", "AO1", "DIO1" };
        internal const double StrikePeriod = 0.5, StrikeStart = 0.1, StrikeLength = 0.005, TachRate = 20.0;
        const string ShakerOutput = "AO1/ao0", FrameClockSource = "ai/SampleClock", FrameClockCable = "SimulatedBench.FrameClockCable",
            HammerCable = "SimulatedBench.HammerCable";
        const int SyncInput = 2;

        static readonly object s_lock = new object();
        static Task s_input, s_frameClock, s_shaker;
        static long s_frameClockEnd = long.MaxValue;       // the input's sample at which the frame clock stopped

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

        /// <summary>The volts of an input of the task at its sample number since the start.</summary>
        internal static double Volts(Task task, int channel, long sample)
        {
            double rate = task.Timing.SampleClockRate;
            lock (s_lock)
            {
                if (channel == 0 && s_shaker != null)
                {
                    return ShakerVolts(task.StartTicks + (long)(sample / rate * Stopwatch.Frequency));
                }
                if (channel == SyncInput && task == s_input && s_frameClock != null)
                {
                    COChannel co = s_frameClock.COChannels[0];
                    return sample < s_frameClockEnd && sample % (co.LowTicks + co.HighTicks) >= co.LowTicks ? 5.0 : 0.0;
                }
            }
            return Volts(channel, sample / rate);
        }

        /// <summary>The shaker's output at the time given: what the output task plays since its start, 0 V before and after.</summary>
        static double ShakerVolts(long ticks)
        {
            double[] played = s_shaker.Stream.Written;
            if (played == null || s_shaker.RunClock == null && s_shaker.StartTicks == 0)
            {
                return 0.0;
            }
            double index = (ticks - s_shaker.StartTicks) / (double)Stopwatch.Frequency * s_shaker.Timing.SampleClockRate;
            return index >= 0 && index < played.Length && (s_shaker.RunClock != null || ticks < s_shaker.StopTicks) ? played[(int)index] : 0.0;
        }

        /// <summary>The edges an edge counter has counted: the frame clock's rising edges, else the tachometer's pulses.</summary>
        internal static uint Edges(Stopwatch run)
        {
            lock (s_lock)
            {
                Stopwatch input = s_input?.RunClock;
                if (s_frameClock != null && input != null)
                {
                    COChannel co = s_frameClock.COChannels[0];
                    long samples = Math.Min((long)s_input.SamplesClocked(input), s_frameClockEnd);
                    return samples <= co.LowTicks ? 0u : (uint)((samples - co.LowTicks - 1) / (co.LowTicks + co.HighTicks) + 1);
                }
            }
            return run == null ? 0u : (uint)(run.Elapsed.TotalSeconds * TachRate);
        }

        internal static void OutputWired(Task task, string physicalChannel)
        {
            if (physicalChannel.TrimStart('/') == ShakerOutput)
            {
                lock (s_lock)
                {
                    s_shaker = task;
                }
            }
        }

        internal static void Started(Task task)
        {
            lock (s_lock)
            {
                if (task.AIChannels.Count > 0)
                {
                    s_input = task;
                }
                double[] drive = task == s_shaker ? task.Stream.Written : null;
                int first = drive == null ? -1 : Array.FindIndex(drive, v => Math.Abs(v) > 0.05);
                if (first >= 0)
                {
                    (AppDomain.CurrentDomain.GetData(HammerCable) as Action<long>)?.Invoke(task.StartTicks + (long)(first / task.Timing.SampleClockRate * Stopwatch.Frequency));
                }
                if (task.COChannels.Count > 0 && task.COChannels[0].Source.EndsWith(FrameClockSource))
                {
                    s_frameClock = task;
                    s_frameClockEnd = long.MaxValue;
                    new Thread(() => DriveCable(task, task.RunClock)) { IsBackground = true, Name = "SimulatedChassis.FrameClock" }.Start();
                }
            }
        }

        internal static void Stopping(Task task)
        {
            lock (s_lock)
            {
                Stopwatch input = s_input?.RunClock;
                if (task == s_frameClock && task.RunClock != null && input != null)
                {
                    s_frameClockEnd = (long)s_input.SamplesClocked(input);
                }
            }
        }

        internal static void Disposed(Task task)
        {
            lock (s_lock)
            {
                if (task == s_shaker)
                {
                    s_shaker = null;
                }
                if (task == s_frameClock)
                {
                    s_frameClock = null;
                }
                if (task == s_input)
                {
                    s_input = null;
                }
            }
        }

        /// <summary>
        /// While the frame clock runs, sends each of its edges down the cameras' cable as the input's
        /// sample clock reaches it.
        /// </summary>
        static void DriveCable(Task frameClock, Stopwatch run)
        {
            COChannel co = frameClock.COChannels[0];
            int period = co.LowTicks + co.HighTicks;
            Stopwatch counted = null;
            long edge = 0;
            while (frameClock.RunClock == run)
            {
                Task input;
                lock (s_lock)
                {
                    input = s_input;
                }
                Stopwatch inputRun = input?.RunClock;
                if (inputRun != counted)
                {
                    counted = inputRun;
                    edge = 0;
                }
                if (inputRun != null && input.StartTicks >= frameClock.StartTicks)
                {
                    double clocked = input.SamplesClocked(inputRun);
                    double rate = input.Timing.SampleClockRate;
                    while (edge * period + co.LowTicks <= clocked && frameClock.RunClock == run)
                    {
                        long rise = input.StartTicks + (long)((edge * period + co.LowTicks) / rate * Stopwatch.Frequency);
                        long fall = input.StartTicks + (long)((edge + 1) * period / rate * Stopwatch.Frequency);
                        Action<long, bool> cable = AppDomain.CurrentDomain.GetData(FrameClockCable) as Action<long, bool>;
                        cable?.Invoke(rise, true);
                        cable?.Invoke(fall, false);
                        edge++;
                    }
                }
                Thread.Sleep(1);
            }
        }
    }
}
