using System;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// How each sample is acquired: its length after the trigger (seconds) and the share recorded
    /// before it (percent), the force that triggers it (N, or lbf in US units), the number of
    /// samples averaged, the DAQ channels of the force (stimulus) and the reference accelerometer
    /// (-1 for none), and the DAQ's sample rate.
    /// </summary>
    [Serializable]
    public class DataAcquisition
    {
        public double SampleDuration { get; set; }
        public double PreTriggerPercent { get; set; }
        public double TriggerLevel { get; set; }
        public int NumberOfAverages { get; set; }
        public int StimulusChannelNumber { get; set; }
        public int ReferenceChannelNumber { get; set; } = -1;
        public double AnalysisSampleRate { get; set; }
    }
}
