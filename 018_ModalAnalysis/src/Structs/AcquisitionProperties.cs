using System;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The camera settings a project acquires with: its model, image orientation and format,
    /// gains and brightness, the frequency range wanted, and the display thresholds of the live
    /// image (Threshold*) and of the recordings (RecThreshold*), SetBy holding a ThresholdSetMode (Default
    /// until they are set: the panes keep their full range).
    /// </summary>
    [Serializable]
    public class AcquisitionProperties
    {
        public CameraType CameraType { get; set; }
        public FrameOrientation FrameOrientation { get; set; } = FrameOrientation.Identity;
        public bool WideImageFormat { get; set; }
        public AnalogGain AnalogGain { get; set; }
        public double GainPercent { get; set; }
        public double BrightnessPercent { get; set; }
        public double Fmax_Value { get; set; }
        public int ThresholdLow { get; set; }
        public int ThresholdHigh { get; set; }
        public int ThresholdSetBy { get; set; } = (int)LorraRex.ThresholdSetMode.Default;
        public int RecThresholdLow { get; set; }
        public int RecThresholdHigh { get; set; }
        public int RecThresholdSetBy { get; set; } = (int)LorraRex.ThresholdSetMode.Default;
    }
}
