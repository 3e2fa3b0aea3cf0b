namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The acquisition device a project uses. IRIS_MA stands for "no usable DAQ device": the
    /// camera alone acquires; DaqInitDlg calls the same state NONE.
    /// </summary>
    public enum DaqHW
    {
        IRIS_MA = 0,
        NONE = IRIS_MA,
        NI923X_3X,
        QUAVIREX_2108
    }

    /// <summary>
    /// How the structure is excited: a hammer impact, or a shaker driven from the DAQ output.
    /// </summary>
    public enum InputMode
    {
        Impact = 0,
        External_Shaker
    }

    public enum CameraType
    {
        Unset = 0,
        IRIS_MA
    }

    /// <summary>
    /// Role of a DAQ channel: Force takes the trigger (hammer), Ref the reference sensor; an
    /// AVAILABLE channel fills whichever role is still unset.
    /// </summary>
    public enum ChannelType
    {
        AVAILABLE = 0,
        Force,
        Ref
    }

    /// <summary>
    /// IEPE excitation current of a channel.
    /// </summary>
    public enum CurrentSource
    {
        Off = 0,
        On_Continuous,
        On_Intermittent
    }

    public enum CouplingMode
    {
        AC = 0,
        DC,
        Auto
    }
}
