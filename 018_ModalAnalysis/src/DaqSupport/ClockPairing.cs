/*
 * Holds one matched set of rates: the requested and achieved frame rate, the upsample factor, and
 * the ADC and DAC rates. The constructor sets all of them together, public setters can change them
 * later, and the class computes nothing itself.
 */
namespace ModalAnalysis.DaqSupport
{
    public class ClockPairing
    {
        public ClockPairing(double upsampleFactor, double requestedFramerate, double actualFramerate, double adcRate, double dacRate)
        {
            UpsampleFactor = upsampleFactor;
            RequestedFramerate = requestedFramerate;
            ActualFramerate = actualFramerate;
            AdcRate = adcRate;
            DacRate = dacRate;
        }

        public double AdcRate { get; set; }
        public double DacRate { get; set; }
        public double RequestedFramerate { get; set; }
        public double ActualFramerate { get; set; }
        public double UpsampleFactor { get; set; }
    }
}
