// Stand-in for the small setting objects of an OpenLayers.Base subsystem: its clock, start trigger,
// reference trigger and voltage range. They hold what the code sets; the clock frequency paces the
// simulated buffers.
namespace OpenLayers.Base
{
    public class Clock
    {
        public double Frequency { get; set; } = 1000.0;
    }

    public class Trigger
    {
        public TriggerType TriggerType { get; set; }
        public TriggerType PreTriggerSource { get; set; }
        public double Level { get; set; }
        public int ThresholdTriggerChannel { get; set; }
    }

    public class ReferenceTrigger
    {
        public ReferenceTriggerType TriggerType { get; set; }
        public double Level { get; set; }
        public int ThresholdTriggerChannel { get; set; }
        public int PostTriggerScanCount { get; set; }
    }

    public class Range
    {
        public Range(double low, double high)
        {
            Low = low;
            High = high;
        }

        public double Low { get; }
        public double High { get; }
    }
}
