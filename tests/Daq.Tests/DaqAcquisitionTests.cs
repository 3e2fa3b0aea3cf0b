using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using RecordingViewer;
using RecordingViewer.ModalRevised;
using Xunit;

namespace Daq.Tests
{
    // The simulated boards strike the hammer (channel 0) with a 1 V half-sine (the NI chassis first at 0.1 s, the DT9837A at 1 s) and every half
    // second after, and put a 0.5 V sine on the other channels.
    public class DaqAcquisitionTests
    {
        const int Triggered = 1;    // DaqHardware.AcqMessage.Triggered, as reported to the worker

        [Fact]
        public void DT9837A_AcquiresTheTriggeredBlockAtTheFrameRatesAdcClock()
        {
            var daq = new DT9837A();
            Assert.True(daq.Init());
            var states = new List<ModalAcqState>();
            daq.SetDelegates(s => states.Add(s));
            // 100 fps runs the ADC at 6 kHz; 2048 samples after a 0.5 N trigger plus 10 % history.
            Assert.True(daq.Configure(6000.0, 100.0, 2048, 0.5, 10.0, 1.0, 1.0));

            List<int> messages = Acquire(daq.AcquireData, out double seconds);

            List<double[]> data = daq.GetData();    // force, sync, accelerometer, volts
            Assert.All(data, channel => Assert.Equal(2048 + 204, channel.Length));
            Assert.Equal(204, Array.FindIndex(data[0], x => x > 0.5));
            Assert.InRange(data[2].Max(), 0.45, 0.5);
            Assert.True(seconds >= 2048 / 6000.0);
            Assert.Contains(Triggered, messages);
            Assert.Equal(new List<ModalAcqState> { ModalAcqState.Running, ModalAcqState.Complete }, states);
        }

        [Fact]
        public void DT9837A_AcquiresFewerSamplesThanTheTriggerBlockHoldsAfterTheStrike()
        {
            var daq = new DT9837A();
            Assert.True(daq.Init());
            daq.SetDelegates(s => { });
            // 100 samples after the trigger plus 10 % history: the strike's own block holds more than 100 after it.
            Assert.True(daq.Configure(6000.0, 100.0, 100, 0.5, 10.0, 1.0, 1.0));

            Acquire(daq.AcquireData, out double seconds);

            List<double[]> data = daq.GetData();
            Assert.All(data, channel => Assert.Equal(100 + 10, channel.Length));
            Assert.Equal(10, Array.FindIndex(data[0], x => x > 0.5));
        }

        [Fact]
        public void NI923X_AcquiresTheTriggeredBlockAtTheSampleRate()
        {
            var daq = new NI923X();
            Assert.True(daq.Init());
            daq.SetDelegates(s => { });
            // Hammer 2.25 mV/N, accelerometer 100 mV/g: the 0.5 level meets the strike at 0.5 V.
            Assert.True(daq.Configure(10240.0, 240.0, 4096, 0.5, 10.0, 0.00225, 0.1));

            List<int> messages = Acquire(daq.AcquireData, out double seconds);

            List<double[]> data = daq.GetData();    // force in N, acceleration in g
            Assert.Equal(2, data.Count);
            Assert.All(data, channel => Assert.Equal(4096 + 409, channel.Length));
            Assert.Equal(409, Array.FindIndex(data[0], x => x > 0.5 / 0.00225));
            Assert.InRange(data[1].Max(), 4.5, 5.0);
            Assert.True(seconds >= 4096 / 10240.0);
            Assert.Contains(Triggered, messages);
        }

        [Fact]
        public void NoDevice_InitReportsFailure()
        {
            Environment.SetEnvironmentVariable("QUAVIREX_DAQ_NODEVICE", "1");
            try
            {
                Assert.False(new DT9837A().Init());
                Assert.False(new NI923X().Init());
            }
            finally
            {
                Environment.SetEnvironmentVariable("QUAVIREX_DAQ_NODEVICE", null);
            }
        }

        static List<int> Acquire(Action<BackgroundWorker> acquireData, out double seconds)
        {
            var messages = new List<int>();
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.ProgressChanged += (s, e) => { lock (messages) messages.Add(e.ProgressPercentage); };
            Stopwatch watch = Stopwatch.StartNew();
            System.Threading.Tasks.Task run = System.Threading.Tasks.Task.Run(() => acquireData(worker));
            Assert.True(run.Wait(TimeSpan.FromSeconds(20)), "The acquisition did not complete");
            seconds = watch.Elapsed.TotalSeconds;
            lock (messages)
            {
                return new List<int>(messages);
            }
        }
    }
}
