// Stand-in for NationalInstruments.DAQmx.DaqStream: the data stream of a simulated task. It counts the
// input samples handed out since the start and the output samples written into an output buffer of
// the configured size, which the sample clock drains.
namespace NationalInstruments.DAQmx
{
    public class DaqStream
    {
        readonly object _lock = new object();
        long _readPosition;
        long _written;

        internal DaqStream(Task task)
        {
            Task = task;
        }

        public Task Task { get; }
        public WriteRegenerationMode WriteRegenerationMode { get; set; }
        public int OutputBufferSize { get; private set; }

        /// <summary>The samples last written to a single output channel, played from the task's start.</summary>
        internal double[] Written { get; set; }

        public void ConfigureOutputBuffer(int samplesPerChannel)
        {
            OutputBufferSize = samplesPerChannel;
        }

        internal void Restart()
        {
            lock (_lock)
            {
                _readPosition = 0;
                _written = 0;
            }
        }

        /// <summary>Takes the next samples per channel for one read and returns the first one's number.</summary>
        internal long ReserveRead(int samples)
        {
            lock (_lock)
            {
                long first = _readPosition;
                _readPosition += samples;
                return first;
            }
        }

        /// <summary>
        /// Puts samples into the output buffer if the clock has drained room for them (clocked is the
        /// number of samples generated so far).
        /// </summary>
        internal bool TryWrite(int samples, double clocked)
        {
            lock (_lock)
            {
                if (OutputBufferSize > 0 && _written + samples - clocked > OutputBufferSize)
                {
                    return false;
                }
                _written += samples;
                return true;
            }
        }
    }
}
