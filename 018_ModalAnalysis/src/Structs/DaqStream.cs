using System;
using System.Collections.Generic;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The DAQ record of one sample: each input channel's volts by channel number, at the
    /// project's AnalysisSampleRate, and the camera's sync (one pulse per frame) on the same clock.
    /// TriggerFrame is the recording frame at which the DAQ record starts (DaqSampleAlignment),
    /// -1 until it is known.
    /// </summary>
    [Serializable]
    public class DaqStream
    {
        public Dictionary<int, double[]> Data { get; set; } = new Dictionary<int, double[]>();
        public double[] Sync { get; set; }
        public int TriggerFrame { get; set; } = -1;
    }
}
