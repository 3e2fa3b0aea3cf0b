using ImageAccess;

namespace RecordingViewer.ModalRevised
{
    /// <summary>
    /// Acquisition either still in progress or finished.
    /// </summary>
    public enum ModalAcqState { Running, Complete, Active = Running };

    /// <summary>
    /// Allows you to change AcquisitionWindow changes
    /// </summary>
    /// <param name="settings"></param>
    public delegate void ModalAcqSettingsChangedDelegate(ModalAcqSettings settings);

    /// <summary>
    /// Hands the images from one triggered capture to the listener.
    /// </summary>
    public delegate void TriggeredCaptureDelegate(LightweightImage[] lwi);

    public delegate void ModalAcquisitionStateDelegate(ModalAcqState state);

    /// <summary>
    /// The flag says whether to keep the data at the given index.
    /// </summary>
    public delegate void ModalAcqKeepDataDelegate(bool keepData, int index);

    /// <summary>
    /// Sends responses to Viewer
    /// </summary>
    /// <param name="mdc"></param>
    public delegate void ModalAcqWindowChangedDelegate(ModalDataContainer mdc);

    /// <summary>
    /// Waveform generator type.
    /// </summary>
    enum WavegenType { Sine, Ramp, Square, TTLClock }

    /// <summary>
    /// Axis that modal data is taken along.
    /// </summary>
    public enum eModalOrientation { X, Y }
    public enum eAspectRatio
    {
        AR_1920x1080,
        AR_1280x7200,
        AR_960x540,
        AR_640x360,
        AR_480x270
    }

}
