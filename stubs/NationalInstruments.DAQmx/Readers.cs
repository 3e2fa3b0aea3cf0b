// Stand-in for the readers of NationalInstruments.DAQmx. AnalogMultiChannelReader starts the task if
// it is not running (as a DAQmx read does) and completes a read once the sample clock has produced the
// samples asked for, filled with the simulated signal of each channel in its units; the callback runs
// on a worker thread, or on the caller's synchronization context when SynchronizeCallbacks is set. A
// read still pending when the task stops is dropped. CounterSingleChannelReader reads the edge count.
using System;
using System.Diagnostics;
using System.Threading;

namespace NationalInstruments.DAQmx
{
    internal class DaqAsyncResult : IAsyncResult
    {
        readonly ManualResetEvent _done = new ManualResetEvent(false);

        internal DaqAsyncResult(object state)
        {
            AsyncState = state;
        }

        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle { get { return _done; } }
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get; private set; }
        internal object Result { get; private set; }

        internal void Complete(object result, AsyncCallback callback, SynchronizationContext context)
        {
            Result = result;
            IsCompleted = true;
            _done.Set();
            if (callback == null)
            {
                return;
            }
            if (context != null)
            {
                context.Post(_ => callback(this), null);
            }
            else
            {
                callback(this);
            }
        }

        internal static object End(IAsyncResult asyncResult)
        {
            var result = (DaqAsyncResult)asyncResult;
            result._done.WaitOne();
            return result.Result;
        }

        /// <summary>Runs work on a background thread.</summary>
        internal static void Run(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }
    }

    public class AnalogMultiChannelReader
    {
        readonly DaqStream _stream;

        public AnalogMultiChannelReader(DaqStream stream)
        {
            _stream = stream;
        }

        public bool SynchronizeCallbacks { get; set; }

        public IAsyncResult BeginReadMultiSample(int samplesPerChannel, AsyncCallback callback, object state)
        {
            Task task = _stream.Task;
            task.Start();
            Stopwatch run = task.RunClock;
            long first = _stream.ReserveRead(samplesPerChannel);
            SynchronizationContext context = SynchronizeCallbacks ? SynchronizationContext.Current : null;
            var result = new DaqAsyncResult(state);
            DaqAsyncResult.Run(() =>
            {
                while (true)
                {
                    double clocked = task.SamplesClocked(run);
                    if (clocked < 0)
                    {
                        return;
                    }
                    if (clocked >= first + samplesPerChannel)
                    {
                        break;
                    }
                    Thread.Sleep(Math.Max(1, Math.Min(20, (int)((first + samplesPerChannel - clocked) / task.Timing.SampleClockRate * 1000))));
                }
                result.Complete(Generate(task, first, samplesPerChannel), callback, context);
            });
            return result;
        }

        static double[,] Generate(Task task, long first, int samples)
        {
            var data = new double[task.AIChannels.Count, samples];
            for (int c = 0; c < task.AIChannels.Count; c++)
            {
                AIChannel channel = task.AIChannels[c];
                for (int s = 0; s < samples; s++)
                {
                    data[c, s] = channel.Scale(SimulatedChassis.Volts(task, channel.Number, first + s));
                }
            }
            return data;
        }

        public double[,] EndReadMultiSample(IAsyncResult asyncResult)
        {
            return (double[,])DaqAsyncResult.End(asyncResult);
        }

        public AnalogWaveform<double>[] EndReadWaveform(IAsyncResult asyncResult)
        {
            double[,] data = EndReadMultiSample(asyncResult);
            var waveforms = new AnalogWaveform<double>[data.GetLength(0)];
            for (int c = 0; c < waveforms.Length; c++)
            {
                var samples = new double[data.GetLength(1)];
                for (int s = 0; s < samples.Length; s++)
                {
                    samples[s] = data[c, s];
                }
                waveforms[c] = new AnalogWaveform<double>(samples);
            }
            return waveforms;
        }
    }

    public class CounterSingleChannelReader
    {
        readonly DaqStream _stream;

        public CounterSingleChannelReader(DaqStream stream)
        {
            _stream = stream;
        }

        /// <summary>The edges counted since the task started (SimulatedChassis.Edges).</summary>
        public uint ReadSingleSampleUInt32()
        {
            Task task = _stream.Task;
            CIChannel channel = task.CIChannels[0];
            uint edges = SimulatedChassis.Edges(task.RunClock);
            return channel.Direction == CICountEdgesCountDirection.Down ? channel.InitialCount - edges : channel.InitialCount + edges;
        }
    }
}
