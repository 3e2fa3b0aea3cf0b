// Stand-in for the analog writers of NationalInstruments.DAQmx. A write puts its samples into the
// task's output buffer; when the buffer has no room it waits for the running sample clock to drain it
// (a synchronous write to a stopped task with a full buffer throws). An asynchronous write completes,
// and calls back on a worker thread, once its samples are in the buffer; it is dropped if the task
// stops first. The last samples a single-channel writer wrote are kept for the bench (SimulatedChassis).
using System;
using System.Diagnostics;
using System.Threading;

namespace NationalInstruments.DAQmx
{
    internal static class OutputBuffer
    {
        /// <summary>Waits until the samples fit into the output buffer; false if the task stopped meanwhile.</summary>
        internal static bool Write(DaqStream stream, int samples, bool waitForStart)
        {
            Task task = stream.Task;
            Stopwatch run = task.RunClock;
            while (true)
            {
                if (run == null && waitForStart)
                {
                    run = task.RunClock;
                }
                double clocked = run == null ? 0 : task.SamplesClocked(run);
                if (clocked < 0)
                {
                    return false;
                }
                if (stream.TryWrite(samples, clocked))
                {
                    return true;
                }
                if (run == null && !waitForStart)
                {
                    throw new DaqException("The output buffer has no room for " + samples + " samples and the task is not running", -200292);
                }
                Thread.Sleep(10);
            }
        }
    }

    public class AnalogMultiChannelWriter
    {
        readonly DaqStream _stream;

        public AnalogMultiChannelWriter(DaqStream stream)
        {
            _stream = stream;
        }

        public bool SynchronizeCallbacks { get; set; }

        public void WriteMultiSample(bool autoStart, double[,] data)
        {
            OutputBuffer.Write(_stream, data.GetLength(1), false);
            if (autoStart)
            {
                _stream.Task.Start();
            }
        }

        public IAsyncResult BeginWriteMultiSample(bool autoStart, double[,] data, AsyncCallback callback, object state)
        {
            SynchronizationContext context = SynchronizeCallbacks ? SynchronizationContext.Current : null;
            var result = new DaqAsyncResult(state);
            DaqAsyncResult.Run(() =>
            {
                if (OutputBuffer.Write(_stream, data.GetLength(1), true))
                {
                    result.Complete(null, callback, context);
                }
            });
            if (autoStart)
            {
                _stream.Task.Start();
            }
            return result;
        }

        public void EndWrite(IAsyncResult asyncResult)
        {
            DaqAsyncResult.End(asyncResult);
        }
    }

    public class AnalogSingleChannelWriter
    {
        readonly DaqStream _stream;

        public AnalogSingleChannelWriter(DaqStream stream)
        {
            _stream = stream;
        }

        public bool SynchronizeCallbacks { get; set; }

        public void WriteMultiSample(bool autoStart, double[] data)
        {
            OutputBuffer.Write(_stream, data.Length, false);
            _stream.Written = data;
            if (autoStart)
            {
                _stream.Task.Start();
            }
        }
    }
}
