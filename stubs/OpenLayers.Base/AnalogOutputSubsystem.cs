// Stand-in for OpenLayers.Base.AnalogOutputSubsystem: the DT9837A's output channel (+/-10 V). The
// simulated board plays each queued buffer at the clock rate. Channel 0 drives the bench's frame clock
// cable (FrameClockCable.cs): each change of its TTL level goes to the cable when its scan is played.
// Input channel 7 reads the played output back (ReadBack).
using System.Collections.Generic;
using System.Diagnostics;

namespace OpenLayers.Base
{
    public class AnalogOutputSubsystem : SubsystemBase
    {
        readonly object _outputLock = new object();
        readonly Queue<KeyValuePair<double, bool>> _changes = new Queue<KeyValuePair<double, bool>>();
        double[] _playing, _played;     // channel 0 of the buffer being played and of the one before
        long _playingFirst, _playedFirst;
        bool _high;

        internal AnalogOutputSubsystem(Device device) : base(device, SubsystemType.AnalogOutput, 1)
        {
            VoltageRange = new Range(-10.0, 10.0);
        }

        public Range VoltageRange { get; }

        public bool WrapSingleBuffer { get; set; }

        internal override void Begin(OlBuffer buffer, long firstScan, int scans, int channels)
        {
            lock (_outputLock)
            {
                if (firstScan == 0)
                {
                    _playing = null;
                    _changes.Clear();
                }
                _played = _playing;
                _playedFirst = _playingFirst;
                _playing = new double[scans];
                _playingFirst = firstScan;
                for (int s = 0; s < scans; s++)
                {
                    _playing[s] = buffer.Data[s * channels];
                    bool high = _playing[s] > FrameClockCable.TtlThreshold;
                    if (high != _high)
                    {
                        _high = high;
                        _changes.Enqueue(new KeyValuePair<double, bool>((firstScan + s) / Clock.Frequency, high));
                    }
                }
            }
        }

        internal override double Pace(double until)
        {
            lock (_outputLock)
            {
                while (_changes.Count > 0 && _changes.Peek().Key <= until)
                {
                    KeyValuePair<double, bool> change = _changes.Dequeue();
                    FrameClockCable.Drive(StartTicks + (long)(change.Key * Stopwatch.Frequency), change.Value);
                }
                return _changes.Count > 0 ? _changes.Peek().Key : double.MaxValue;
            }
        }

        /// <summary>
        /// The output of channel 0 at the time given in Stopwatch ticks: the buffer played then, or the
        /// next queued one (the board holds it already), else the level the output holds.
        /// </summary>
        internal double ReadBack(long ticks)
        {
            lock (_outputLock)
            {
                long scan = (long)((ticks - StartTicks) * Clock.Frequency / Stopwatch.Frequency + 0.01);     // a tick's rounding is not a scan
                if (_playing != null && scan >= _playingFirst + _playing.Length)
                {
                    OlBuffer next = BufferQueue.Peek();
                    long index = (scan - _playingFirst - _playing.Length) * ChannelList.Count;
                    if (next != null && index < next.Data.Length)
                    {
                        return next.Data[index];
                    }
                }
                if (_playing != null && scan >= _playingFirst && scan < _playingFirst + _playing.Length)
                {
                    return _playing[scan - _playingFirst];
                }
                if (_played != null && scan >= _playedFirst && scan < _playedFirst + _played.Length)
                {
                    return _played[scan - _playedFirst];
                }
                return _playing != null && scan >= _playingFirst ? _playing[_playing.Length - 1] : 0.0;
            }
        }

        internal override void Transfer(OlBuffer buffer, long firstScan, int scans, int channels)
        {
        }
    }
}
