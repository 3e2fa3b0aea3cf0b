// Stand-in for OpenLayers.Base.AnalogOutputSubsystem: the DT9837A's output channel (+/-10 V). The
// simulated board consumes each queued buffer at the clock rate; the values go nowhere.
namespace OpenLayers.Base
{
    public class AnalogOutputSubsystem : SubsystemBase
    {
        internal AnalogOutputSubsystem(Device device) : base(device, SubsystemType.AnalogOutput, 1)
        {
            VoltageRange = new Range(-10.0, 10.0);
        }

        public Range VoltageRange { get; }

        public bool WrapSingleBuffer { get; set; }

        internal override void Transfer(OlBuffer buffer, long firstScan, int scans, int channels)
        {
        }
    }
}
