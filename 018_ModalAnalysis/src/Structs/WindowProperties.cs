using System;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The windows applied to each sample before its spectra are taken: the force window's
    /// percent of the record on the input, the exponential window's end level (percent) on the
    /// response.
    /// </summary>
    [Serializable]
    public class WindowProperties
    {
        public InputWindowType InputWindowType { get; set; }
        public double InputWindowParameter { get; set; }
        public OutputWindowType OutputWindowType { get; set; }
        public double OutputWindowParameter { get; set; }
    }
}
