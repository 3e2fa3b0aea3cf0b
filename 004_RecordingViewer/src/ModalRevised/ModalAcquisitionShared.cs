namespace RecordingViewer.ModalRevised
{
    // These declarations are those of ModalAcquisition.cs, which is still out of the build (it waits
    // for ModalDataContainer and LightweightImage). The DAQ classes and FunctionGenerator need them
    // now: when ModalAcquisition.cs comes in, this file goes.

    /// <summary>
    /// Acquisition either still in progress or finished.
    /// </summary>
    public enum ModalAcqState { Running, Complete };

    public delegate void ModalAcquisitionStateDelegate(ModalAcqState state);

    /// <summary>
    /// Waveform generator type.
    /// </summary>
    enum WavegenType { Sine, Ramp, Square, TTLClock }
}
