namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Alert and fault limits of one measurement (waveform or spectrum, displacement or velocity)
    /// of a segmented object. A limit of 0 means "not set".
    /// </summary>
    public class SegmentedObjectAlarmLimits
    {
        public SegmentedObjectAlarmLimits() { }

        public SegmentedObjectAlarmLimits(double alert, double fault)
        {
            Alert = alert;
            Fault = fault;
        }

        public double Alert { get; set; }

        public double Fault { get; set; }
    }
}
