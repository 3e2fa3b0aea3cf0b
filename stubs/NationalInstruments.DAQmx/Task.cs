// Stand-in for NationalInstruments.DAQmx.Task: a simulated task holding its channels, timing and
// stream. Starting it starts its sample clock (a stopwatch); the readers and writers of its stream
// count samples against that clock. Stopping ends the run: pending reads and writes are dropped.
using System;
using System.Diagnostics;

namespace NationalInstruments.DAQmx
{
    public class Task : IDisposable
    {
        readonly object _lock = new object();
        Stopwatch _clock;

        public Task() : this("")
        {
        }

        public Task(string name)
        {
            Name = name;
            AIChannels = new AIChannelCollection();
            AOChannels = new AOChannelCollection(this);
            COChannels = new COChannelCollection();
            CIChannels = new CIChannelCollection();
            Timing = new Timing();
            Stream = new DaqStream(this);
        }

        public string Name { get; }
        public AIChannelCollection AIChannels { get; }
        public AOChannelCollection AOChannels { get; }
        public COChannelCollection COChannels { get; }
        public CIChannelCollection CIChannels { get; }
        public Timing Timing { get; }
        public DaqStream Stream { get; }
        public bool IsDone { get { return _clock == null; } }

        int ChannelCount
        {
            get { return AIChannels.Count + AOChannels.Count + COChannels.Count + CIChannels.Count; }
        }

        /// <summary>
        /// Verify and Commit check that the task has a channel; Start and Stop run or end it.
        /// </summary>
        public void Control(TaskAction action)
        {
            switch (action)
            {
                case TaskAction.Start:
                    Start();
                    break;
                case TaskAction.Stop:
                case TaskAction.Abort:
                    Stop();
                    break;
                default:
                    if (ChannelCount == 0)
                    {
                        throw new DaqException("Task contains no channels: " + Name, -200478);
                    }
                    break;
            }
        }

        public void Start()
        {
            Control(TaskAction.Verify);
            lock (_lock)
            {
                if (_clock == null)
                {
                    Stream.Restart();
                    _clock = Stopwatch.StartNew();
                    StartTicks = Stopwatch.GetTimestamp();
                }
            }
            SimulatedChassis.Started(this);
        }

        public void Stop()
        {
            SimulatedChassis.Stopping(this);
            lock (_lock)
            {
                if (_clock != null)
                {
                    StopTicks = Stopwatch.GetTimestamp();
                }
                _clock = null;
            }
        }

        public void Dispose()
        {
            Stop();
            SimulatedChassis.Disposed(this);
        }

        /// <summary>The time (Stopwatch ticks) of the last start.</summary>
        internal long StartTicks { get; private set; }

        /// <summary>The time (Stopwatch ticks) of the last stop.</summary>
        internal long StopTicks { get; private set; }

        internal Stopwatch RunClock
        {
            get { lock (_lock) { return _clock; } }
        }

        /// <summary>
        /// Samples per channel the sample clock has produced since the start, or -1 when stopped.
        /// </summary>
        internal double SamplesClocked(Stopwatch run)
        {
            Stopwatch clock = RunClock;
            return clock == null || clock != run ? -1 : clock.Elapsed.TotalSeconds * Timing.SampleClockRate;
        }
    }
}
