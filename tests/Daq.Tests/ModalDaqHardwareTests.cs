using System.Collections.Generic;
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

        public bool DaqAcquireCancelRequested => false;

        public void CancelDaqAcquire() { }

        public void DaqAcquireProgress(AcqMessage msg)
        {
            lock (_messages) _messages.Add(msg);
        }
    }
}
