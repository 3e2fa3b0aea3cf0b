// Stand-in for OpenLayers.Base.OlBuffer and BufferQueue: a buffer of interleaved samples (one per
// channel in the list, scan after scan) kept as volts, and the queue of buffers a subsystem works
// through. GetDataAsVolts returns one channel's samples in volts (times the channel's amplifier gain);
// the callers scale volts to their sensor's units themselves (the DT9837A classes divide the force by
// the hammer's V/N and compare their trigger level in volts).
using System.Collections.Generic;

namespace OpenLayers.Base
{
    public class OlBuffer
    {
        readonly SubsystemBase _subsystem;

        public OlBuffer(int bufferSizeInSamples, SubsystemBase subsystem)
        {
            _subsystem = subsystem;
            Data = new double[bufferSizeInSamples];
        }

        internal double[] Data { get; }

        public int BufferSizeInSamples { get { return Data.Length; } }

        public int ValidSamples { get; internal set; }

        public double[] GetDataAsVolts(ChannelListEntry entry)
        {
            ChannelList list = _subsystem.ChannelList;
            int position = list.IndexOf(entry);
            if (position < 0)
            {
                throw new OlException("Channel " + entry.PhysicalChannelNumber + " is not in the channel list");
            }
            int channels = list.Count;
            var volts = new double[ValidSamples / channels];
            for (int s = 0; s < volts.Length; s++)
            {
                volts[s] = Data[s * channels + position] * entry.Gain;
            }
            return volts;
        }

        public void PutDataAsVolts(ChannelListEntry entry, double[] volts)
        {
            ChannelList list = _subsystem.ChannelList;
            int position = list.IndexOf(entry);
            int channels = list.Count;
            for (int s = 0; s < volts.Length && s * channels + position < Data.Length; s++)
            {
                Data[s * channels + position] = volts[s];
            }
            ValidSamples = Data.Length;
        }

        /// <summary>Fills a buffer of a single-channel list.</summary>
        public void PutDataAsVolts(double[] volts)
        {
            if (_subsystem.ChannelList.Count != 1)
            {
                throw new OlException("The channel list holds more than one channel");
            }
            System.Array.Copy(volts, Data, System.Math.Min(volts.Length, Data.Length));
            ValidSamples = Data.Length;
        }
    }

    public class BufferQueue
    {
        readonly Queue<OlBuffer> _queue = new Queue<OlBuffer>();

        public int QueuedCount { get { lock (_queue) { return _queue.Count; } } }

        public void QueueBuffer(OlBuffer buffer)
        {
            lock (_queue)
            {
                _queue.Enqueue(buffer);
            }
        }

        public void FreeAllQueuedBuffers()
        {
            lock (_queue)
            {
                _queue.Clear();
            }
        }

        internal OlBuffer Peek()
        {
            lock (_queue)
            {
                return _queue.Count > 0 ? _queue.Peek() : null;
            }
        }

        internal OlBuffer Take()
        {
            lock (_queue)
            {
                return _queue.Count > 0 ? _queue.Dequeue() : null;
            }
        }
    }
}
