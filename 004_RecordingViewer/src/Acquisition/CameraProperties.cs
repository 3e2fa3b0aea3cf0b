namespace QUAVIREX_Acquisition
{
    /// <summary>
    /// The rate and shutter that a camera reports back after they were set (old modal form).
    /// </summary>
    public class CameraProperties
    {
        public float FramerateSet { get; set; }
        public float Shutter { get; set; }
    }
}
