using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ModalAnalysis;
using ModalAnalysis.DaqSupport;
using QUAVIREX.Modal.Structs;
using Xunit;

namespace Daq.Tests
{
    // 018 acquires through its DaqHardware singleton, which finds the simulated NI chassis first; the
    // test stands in for Content_Acquire, the IDaqAcquire that 018 hands to AcquireData.
    public class ModalDaqHardwareTests : IDaqAcquire
    {
        readonly List<AcqMessage> _messages = new List<AcqMessage>();

        [Fact]
        public void DaqHardware_AcquiresTheSampleDurationAtTheFrameRatesAdcClock()
        {
            var project = new ModalProjectStruct { InputMode = InputMode.Impact, RequestedFramerate = 240.0 };
            DaqHardware daq = DaqHardware.Instance;
            Assert.Equal(DaqHW.NI923X_3X, daq.Init(project));
            daq.SetDelegates((state, triggered, trigIdx) => { });
            // As Content_Acquire configures it: the frame rate's ADC clock, samples = 0.5 s x rate,
            // a 0.5 V trigger on a 2.25 mV/N hammer, 100 mV/g accelerometer, 10 % pretrigger.
            double rate = daq.GetADCClockFrequency(project.RequestedFramerate);
            int samples = (int)(0.5 * rate);
            Assert.True(daq.Configure(rate, samples, 0.5, 10.0, 0.00225, 0.1));

            daq.AcquireData(this, false);

            List<double[]> data = daq.GetData();    // force, accelerometer, sync
            daq.Dispose();
            Assert.Equal(3, data.Count);
            Assert.All(data, channel => Assert.Equal(samples + (int)(0.1 * samples), channel.Length));
            Assert.Equal(new List<AcqMessage> { AcqMessage.Started, AcqMessage.Triggered, AcqMessage.Completed }, _messages);
        }

        [Fact]
        public void DaqHardware_ASampleEndingInTheTriggeringBlock_KeepsThePretriggerBeforeTheStrike()
        {
            var project = new ModalProjectStruct { InputMode = InputMode.Impact, RequestedFramerate = 240.0 };
            DaqHardware daq = DaqHardware.Instance;
            Assert.Equal(DaqHW.NI923X_3X, daq.Init(project));
            daq.SetDelegates((state, triggered, trigIdx) => { });
            // 512 samples end well within the 2048-sample block that holds the strike at 0.1 s.
            int samples = 512;
            Assert.True(daq.Configure(daq.GetADCClockFrequency(project.RequestedFramerate), samples, 0.5, 10.0, 0.00225, 0.1));

            daq.AcquireData(this, false);

            List<double[]> data = daq.GetData();    // force in N, accelerometer, sync
            daq.Dispose();
            Assert.Equal(samples + samples / 10, data[0].Length);
            Assert.Equal(samples / 10, Array.FindIndex(data[0], x => x > 0.5 / 0.00225));
        }

        [Fact]
        public void DT9837A_ASampleEndingInTheTriggeringBuffer_CompletesWithThePretriggerBeforeTheStrike()
        {
            var daq = new DT9837A();
            Assert.True(daq.Init(100.0));
            daq.SetDelegates((state, triggered, trigIdx) => { });
            daq.ChannelConfigArray = new[] { new DT9837A.ChannelConfig(), new DT9837A.ChannelConfig(), new DT9837A.ChannelConfig(), new DT9837A.ChannelConfig() };
            // 100 samples end within the 1024-scan buffer that holds the strike at 1 s.
            int samples = 100;
            Assert.True(daq.Configure(daq.GetADCClockFrequency(100.0), samples, 0.5, 10.0, 1.0, 1.0));

            Assert.True(Task.Run(() => daq.AcquireData(this, false)).Wait(TimeSpan.FromSeconds(20)), "The acquisition did not complete");

            List<double[]> data = daq.GetData();    // force, sync, accelerometer, volts
            Assert.Equal(samples + samples / 10, data[0].Length);
            Assert.Equal(samples / 10, Array.FindIndex(data[0], x => x > 0.5));
        }

        public bool DaqAcquireCancelRequested => false;

        public void CancelDaqAcquire() { }

        public void DaqAcquireProgress(AcqMessage msg)
        {
            lock (_messages) _messages.Add(msg);
        }
    }
}
