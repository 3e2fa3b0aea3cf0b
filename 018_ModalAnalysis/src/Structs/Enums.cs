using System;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The acquisition device a project uses. IRIS_MA stands for "no usable DAQ device": the
    /// camera alone acquires; DaqInitDlg calls the same state NONE. The NI chassis models that the
    /// Acquire and Configure panes test for are names of their own; DaqHardware reports only
    /// NI923X_3X, QUAVIREX_2108 and IRIS_MA.
    /// </summary>
    public enum DaqHW
    {
        IRIS_MA = 0,
        NONE = IRIS_MA,
        NI923X_3X,
        QUAVIREX_2108,
        NiDaqMx9185,
        NiDaq9174,
        NiDaqMxUsb,
        ADC08
    }

    /// <summary>
    /// How the structure is excited: a hammer impact, a shaker driven from the DAQ output or the
    /// sound card, or its own operation (no measured force). The Explorer's message "Impact" opens
    /// a Hammer project, so the impact spellings share one value, as do the shaker ones. The
    /// coherence map serves hand-struck (Manual) and shaker-driven (Automatic) projects, the two
    /// that measure a force; Playback (recorded DAQ playback) and Rover have values of their own.
    /// The order of the names makes Mono's ToString give Impact and Shaker.
    /// </summary>
    public enum InputMode
    {
        Hammer = 0,
        HAMMER = Hammer,
        Impact = Hammer,
        Manual = Hammer,
        SHAKER = 1,
        Shaker = SHAKER,
        External_Shaker = SHAKER,
        Automatic = SHAKER,
        Operational = 2,
        OPERATIONAL = Operational,
        Playback = 3,
        Rover = 4
    }

    /// <summary>
    /// The camera a project was configured with. FeedManager names a high-speed Fastec FastecHS and
    /// the frame-size tables call it Fastec; a mono Iris MA is IrisMA, IRIS_MA or Iris_MA_Mono, and
    /// PhantomSlow in the frame-size tables (whose table follows the camera's speed mode); the
    /// Configure pane names a Point Grey camera Analog (its lens set and wide format).
    /// </summary>
    public enum CameraType
    {
        Unset = 0,
        IRIS_MA = 1,
        IrisMA = IRIS_MA,
        Iris_MA_Mono = IRIS_MA,
        Iris_MA_Stereo,
        PointGrey,
        Analog = PointGrey,
        PointGreyColor,
        Fastec,
        FastecHS = Fastec,
        FastecIL,
        Fastec_3D,
        PDV2,
        PDV3,
        PDV4,
        Phantom,
        PhantomSlow = IRIS_MA
    }

    /// <summary>
    /// Role of a DAQ channel: Force (INPUT) takes the trigger (hammer or shaker force), Ref
    /// (REFERENCE) the reference accelerometer; an AVAILABLE channel fills whichever role is still
    /// unset.
    /// </summary>
    public enum ChannelType
    {
        AVAILABLE = 0,
        Force,
        INPUT = Force,
        Ref,
        REFERENCE = Ref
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

    /// <summary>
    /// What a channel's sensor measures: a force (hammer or shaker load cell, mV/N) or an
    /// acceleration (mV/g).
    /// </summary>
    public enum SensorType
    {
        Force = 0,
        Accelerometer
    }

    /// <summary>
    /// Kind of measurement location. The order matters: OpenProjectByName drops every location
    /// above eMeasurementLocation (the COMPLEMENTARY mirror items). The force input is a DAQ
    /// location (Input, INPUT, Sensor1, Meterpoint), the reference accelerometer another
    /// (MOTION_REFERENCE, Referencepoint); a camera ROI is an optical one.
    /// </summary>
    public enum ItemType
    {
        Input = 0,
        INPUT = Input,
        Sensor1 = Input,
        Meterpoint = Input,
        DaqMeasurementLocation = Input,
        MOTION_REFERENCE = 1,
        Referencepoint = MOTION_REFERENCE,
        MeasurementLocation = 2,
        eMeasurementLocation = MeasurementLocation,
        OpticalMeasurementLocation = MeasurementLocation,
        OpticalItem = MeasurementLocation,
        Optical = MeasurementLocation,
        MEASSPOT = MeasurementLocation,
        COMPLEMENTARY = 3
    }

    /// <summary>
    /// Axis of a measurement. X, Y and Z carry the two-bit codes that the selector's "Select All"
    /// menus use (OneZero, ZeroOne, OneOne); a DAQ channel's measurement is Scalar. Each axis's
    /// names are declared so that Mono's ToString gives the plain one (measurement names end in it).
    /// </summary>
    public enum Orientation
    {
        Unknown = 0,
        Y_AXIS = 1,
        Y = Y_AXIS,
        ZeroOne = Y_AXIS,
        X_AXIS = 2,
        X = X_AXIS,
        OneZero = X_AXIS,
        Z_AXIS = 3,
        Z = Z_AXIS,
        OneOne = Z_AXIS,
        Scalar = 4
    }

    /// <summary>
    /// Rotation or flip of the camera image. The rotation helpers and the flip helpers switch over
    /// different names, so each name within a switch has its own value; Normal is NotRotated, and a
    /// 180° flip is the 180° rotation. The image as the camera gives it is Identity, what both
    /// helpers map the common unrotated orientation to (FlippedVertical in the flip helpers); a
    /// recording's enFrameOrientation is the value less one.
    /// </summary>
    public enum FrameOrientation
    {
        NotRotated = 0,
        Normal = NotRotated,
        Identity = 1,
        RotateClockwise = 2,
        Rotate180 = 3,
        Flipped180 = Rotate180,
        RotateCounterClockwise = 4,
        FlippedVertical = Identity,
        FlippedHorizontal = RotateClockwise,
        FlippedDiagonal = RotateCounterClockwise
    }

    /// <summary>
    /// Where a measurement location's ROI was drawn: on the live camera image or on a stored
    /// recording.
    /// </summary>
    public enum ImageSourceType
    {
        LiveVideo = 0,
        LIVE_FEED = LiveVideo,
        StoredAcquisition = 1,
        Recording = StoredAcquisition,
        RECORDING = StoredAcquisition,
        File = StoredAcquisition
    }

    public enum ImageFormat
    {
        Eight_bit = 0,
        Twelve_bit
    }

    /// <summary>
    /// Unit of a location's camera distance: one above enDistanceUnits (English is ft, Metric m),
    /// so that 0 means not set.
    /// </summary>
    public enum DistanceUnit
    {
        Unspecified = 0,
        English = 1,
        Metric = 2
    }

    public enum AnalogGain
    {
        off = 0,
        GainOne,
        GainTwo
    }

    /// <summary>
    /// What changed on a measurement location, gathered per location by MeasLocChangeManager. A
    /// location that was added, re-tracked (its ROI resized) or re-scaled (its distance) needs its
    /// optical data computed again.
    /// </summary>
    [Flags]
    public enum enMeasLocChangeType
    {
        None = 0,
        Added = 1,
        New = Added,
        Created = Added,
        Add = Added,
        LOC_ADDED = Added,
        Deleted = 2,
        Remove = Deleted,
        LOC_DELETED = Deleted,
        Name = 4,
        UI_RENAMED = Name,
        Tracking = 8,
        Size = Tracking,
        TransformChanged = 16,
        Distance = TransformChanged,
        Axis = 32,
        AcqCompleteSet = 64,
        LOC_DENOMINATOR_CHANGED = 128,
        mlactChanReassigned = 256
    }

    /// <summary>
    /// The shaker excitation signals that ship with the program (ExtractShakerExcitationResource);
    /// UNKNOWN (None) means a user-defined .wav file.
    /// </summary>
    public enum enExcitationResource
    {
        UNKNOWN = 0,
        Unknown = UNKNOWN,
        None = UNKNOWN,
        CHIRP,
        CHIRP_LINEAR,
        CHIRP_LINEAR_10,
        NOISE
    }

    /// <summary>
    /// Window on the force (input) records. USER_DEFINED (Force, Custom) is a force window of
    /// InputWindowParameter percent, the one the waveform plot overlays (BARTLETT); FORCE is the
    /// same window offered to shaker projects; POWER_CONSTRAINT leaves the record as it is.
    /// </summary>
    public enum InputWindowType
    {
        UNKNOWN = 0,
        None = UNKNOWN,
        POWER_CONSTRAINT = 1,
        USER_DEFINED = 2,
        Force = USER_DEFINED,
        Custom = USER_DEFINED,
        BARTLETT = USER_DEFINED,
        FORCE = 3
    }

    /// <summary>
    /// Window on the response records. EXPONENTIAL decays to OutputWindowParameter percent at the
    /// record end; INPUT_TYPE_DERIVED applies the input window; Uniform (NoDamping) none.
    /// </summary>
    public enum OutputWindowType
    {
        UNKNOWN = 0,
        INPUT_TYPE_DERIVED = 1,
        EXPONENTIAL = 2,
        Exponential = EXPONENTIAL,
        USER_DEFINED = 3,
        Uniform = 4,
        NoDamping = Uniform
    }

    /// <summary>
    /// Where a mode shape came from: picked by the user, found on the aligned data, or found by
    /// the curve fit (OpenLayers) of the derived measurements.
    /// </summary>
    public enum ModeShapeSource
    {
        UserDefined = 0,
        Aligned,
        OpenLayers
    }

    public enum enStabilityPlotType
    {
        Stability = 0,
        CurveFit
    }

    /// <summary>
    /// Which plot the Acquire pane shows live.
    /// </summary>
    public enum PlotPreference
    {
        WaveForm = 0,
        Freq_Phase,
        Coherence
    }

    /// <summary>
    /// State of the application, which decides the action buttons and menus that are enabled.
    /// </summary>
    public enum AppState
    {
        CloseProject = 0,
        NewProject,
        Configure,
        Acquire,
        Analyze,
        Export,
        Running,
        ReadyToRun,
        ReadyToExportData
    }
}
