// Stand-in for OpenLayers.Base.SubsystemBase: the settings every simulated subsystem stores, its
// channel list and buffer queue, and the run loop. Once started, the loop takes one queued buffer at a
// time, hands it to the subclass (Begin), waits until the clock has produced (or consumed) its scans
// while the subclass keeps pace with the clock (Pace), lets the subclass fill it, and raises
// BufferDoneEvent; an empty queue raises QueueDoneEvent and ends the run, Stop ends it at once
// and raises QueueStoppedEvent.
using System;
using System.Diagnostics;
using System.Threading;

namespace OpenLayers.Base
{
    public abstract class SubsystemBase
    {
        readonly object _runLock = new object();
        Thread _thread;
        volatile bool _running;
        bool _configured;

        internal SubsystemBase(Device device, SubsystemType type, int channels)
        {
            Device = device;
            SubsystemType = type;
            SupportedChannels = new SupportedChannels(type, channels);
            ChannelList = new ChannelList(SupportedChannels);
            BufferQueue = new BufferQueue();
            Clock = new Clock();
            Trigger = new Trigger();
        }

        public event BufferDoneHandler BufferDoneEvent;
        public event QueueDoneHandler QueueDoneEvent;
        public event QueueStoppedHandler QueueStoppedEvent;
        public event IOCompleteHandler IOCompleteEvent;
        public event DriverRunTimeErrorEventHandler DriverRunTimeErrorEvent;

        public Device Device { get; }
        public SubsystemType SubsystemType { get; }
        public int Element { get { return 0; } }
        public SupportedChannels SupportedChannels { get; }
        public ChannelList ChannelList { get; }
        public BufferQueue BufferQueue { get; }
        public Clock Clock { get; }
        public Trigger Trigger { get; }
        public SynchronizationModes SynchronizationMode { get; set; }
        public DataFlow DataFlow { get; set; }
        public bool SynchronousBufferDone { get; set; }
        public bool IsRunning { get { return _running; } }

        /// <summary>Stopwatch ticks at scan 0 of the current run.</summary>
        internal long StartTicks { get; private set; }

        /// <summary>
        /// Checks the settings as the board would: a channel in the list and a clock above zero.
        /// </summary>
        public void Config()
        {
            if (ChannelList.Count == 0)
            {
                throw new OlException("The channel list of " + this + " is empty");
            }
            if (!(Clock.Frequency > 0))
            {
                throw new OlException("Clock frequency " + Clock.Frequency + " Hz is not supported by " + this);
            }
            _configured = true;
        }

        internal void CheckConfigured()
        {
            if (!_configured)
            {
                throw new OlException(this + " is not configured");
            }
        }

        internal void Start(Stopwatch startClock)
        {
            lock (_runLock)
            {
                if (_running)
                {
                    throw new OlException(this + " is already running");
                }
                _running = true;
                StartTicks = Stopwatch.GetTimestamp() - startClock.ElapsedTicks;
                _thread = new Thread(() => Run(startClock)) { IsBackground = true, Name = ToString() };
                _thread.Start();
            }
        }

        public void Stop()
        {
            Thread thread;
            lock (_runLock)
            {
                if (!_running)
                {
                    return;
                }
                _running = false;
                thread = _thread;
            }
            if (thread != Thread.CurrentThread)
            {
                thread.Join();
            }
            QueueStoppedEvent?.Invoke(this, new GeneralEventArgs(this));
        }

        void Run(Stopwatch startClock)
        {
            long scansDone = 0;
            while (_running)
            {
                OlBuffer buffer = BufferQueue.Take();
                if (buffer == null)
                {
                    _running = false;
                    QueueDoneEvent?.Invoke(this, new GeneralEventArgs(this));
                    return;
                }
                int channels = ChannelList.Count;
                int scans = buffer.BufferSizeInSamples / channels;
                double due = (scansDone + scans) / Clock.Frequency;
                Begin(buffer, scansDone, scans, channels);
                while (_running && startClock.Elapsed.TotalSeconds < due)
                {
                    double now = startClock.Elapsed.TotalSeconds;
                    double next = Math.Min(due, Pace(now));
                    Thread.Sleep(Math.Max(1, Math.Min(20, (int)((next - now) * 1000))));
                }
                if (!_running)
                {
                    return;
                }
                Pace(due);
                Transfer(buffer, scansDone, scans, channels);
                scansDone += scans;
                BufferDoneEvent?.Invoke(this, new BufferDoneEventArgs(this, buffer));
            }
        }

        /// <summary>
        /// Called when the board takes the buffer whose first scan is firstScan.
        /// </summary>
        internal virtual void Begin(OlBuffer buffer, long firstScan, int scans, int channels)
        {
        }

        /// <summary>
        /// Does what falls due up to the time (seconds since scan 0); returns when the next thing falls due.
        /// </summary>
        internal virtual double Pace(double until)
        {
            return double.MaxValue;
        }

        /// <summary>
        /// Moves one buffer of scans starting at scan number firstScan between board and buffer.
        /// </summary>
        internal abstract void Transfer(OlBuffer buffer, long firstScan, int scans, int channels);

        public override string ToString()
        {
            return SubsystemType.ToString();
        }
    }
}
