namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// A modal project: here only the acquisition settings that DaqHardware reads and writes back
    /// when it picks the device.
    /// </summary>
    public class ModalProjectStruct
    {
        public InputMode InputMode { get; set; }
        public CameraType CameraType { get; set; }
        public DaqHW DaqHwType { get; set; }

        /// <summary>
        /// The camera frame rate asked for; the device sets ActualFramerate to the rate its clocks
        /// reach and UpsampleFactor to the ADC samples per frame.
        /// </summary>
        public double RequestedFramerate { get; set; }
        public double ActualFramerate { get; set; }
        public double UpsampleFactor { get; set; }
    }
}
