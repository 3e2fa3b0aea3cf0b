namespace IxveTo.Sdk
{
    /// <summary>
    /// Hardware resources of the camera's computer, as reported by the camera server.
    /// </summary>
    public class CameraResources
    {
        public string ProcessorModel { get; set; }

        public ulong HostMemoryBytes { get; set; }

        public string NucModel { get; set; }

        public string CameraHeadSsdModel { get; set; }

        public bool CameraHeadSsdProbed { get; set; }
    }
}
