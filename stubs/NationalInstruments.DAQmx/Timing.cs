// Stand-in for NationalInstruments.DAQmx.Timing: the sample clock settings of a simulated task. The
// simulated clock runs at exactly the rate asked for.
namespace NationalInstruments.DAQmx
{
    public class Timing
    {
        public double SampleClockRate { get; set; } = 1000.0;
        public string SampleClockSource { get; set; } = "";
        public SampleClockActiveEdge SampleClockActiveEdge { get; set; }
        public SampleQuantityMode SampleQuantityMode { get; set; }
        public long SamplesPerChannel { get; set; }
        public long SampleClockTimebaseDivisor { get; set; } = 256;

        public void ConfigureSampleClock(string signalSource, double rate, SampleClockActiveEdge activeEdge, SampleQuantityMode sampleMode)
        {
            ConfigureSampleClock(signalSource, rate, activeEdge, sampleMode, 1000);
        }

        public void ConfigureSampleClock(string signalSource, double rate, SampleClockActiveEdge activeEdge, SampleQuantityMode sampleMode, int samplesPerChannel)
        {
            if (!(rate > 0))
            {
                throw new DaqException("Sample clock rate must be greater than zero: " + rate, -200077);
            }
            SampleClockSource = signalSource;
            SampleClockRate = rate;
            SampleClockActiveEdge = activeEdge;
            SampleQuantityMode = sampleMode;
            SamplesPerChannel = samplesPerChannel;
        }

        public void ConfigureImplicit(SampleQuantityMode sampleMode)
        {
            SampleQuantityMode = sampleMode;
        }
    }
}
