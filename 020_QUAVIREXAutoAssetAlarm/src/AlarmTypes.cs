namespace QUAVIREX.AutoAssetAlarm
{
    /// <summary>
    /// Type of asset being modeled
    /// </summary>
    public enum enAssetType
    {
        /// <summary>
        /// Motor asset
        /// </summary>
        Motor,

        /// <summary>
        /// Pump asset
        /// </summary>
        Pump,

        /// <summary>
        /// Pipe asset
        /// </summary>
        Pipe,

        /// <summary>
        /// Unknown/unsupported asset
        /// </summary>
        Unknown,
        // names that callers use: an alias shares its member's value, the others have their own
        DirtyLens = 4,
        GasTurbine = 5,
        NA = 6,
    }

    /// <summary>
    /// Bearing types employed by modeled assets
    /// </summary>
    public enum enBearingType
    {
        /// <summary>
        /// Ball or roller bearings
        /// </summary>
        RollingElement,

        /// <summary>
        /// Sleeve or plain bearings
        /// </summary>
        Sleeve
    }

    /// <summary>
    /// Types of vibration alarms
    /// </summary>
    public enum AlarmType
    {
        /// <summary>
        /// When higher than normal - for maintenance purposes
        /// </summary>
        Alert,

        /// <summary>
        /// When higher than alert - urgent maintenance
        /// </summary>
        Fault,

        /// <summary>
        /// When not alert or fault
        /// </summary>
        Normal,

        /// <summary>
        /// No alarm type assigned
        /// </summary>
        None,
        // names that callers use: an alias shares its member's value, the others have their own
        LocalizedObject = Normal,
        OK = Normal,
    }

    /// <summary>
    /// Vibration categories as defined by ISO standard
    /// </summary>
    /// <remarks>Refer to assets/AlarmGenerationAlgorithms.md for additional algorithm information</remarks>
    public enum enVibrationCategory
    {
        /// <summary>
        /// Smooth - 0.3 min / 2.8 mm/s max
        /// </summary>
        Smooth,

        /// <summary>
        /// Moderate - 1.8 min / 7.1 mm/s max
        /// </summary>
        Moderate,

        /// <summary>
        /// Rough - 4.5 min / 18 mm/s max
        /// </summary>
        Rough
    }

    /// <summary>
    /// Alarm limit types
    /// </summary>
    public enum enLimitType
    {
        /// <summary>
        /// Alert limit for ISO categories
        /// </summary>
        Alert,

        /// <summary>
        /// Fault limit for ISO categories
        /// </summary>
        Fault,
    }

    /// <summary>
    /// Types of alarm-generation calculations
    /// </summary>
    public enum enCalculationType
    {
        /// <summary>
        /// Calculation ISO-standard overall level based on vibration spectrum
        /// </summary>
        SpectrumOverall,

        /// <summary>
        /// Calculate peak of absolute max of waveform
        /// </summary>
        WaveformMaxPk,

        /// <summary>
        /// Calculate weighted 1x and 3x amplitudes for E-I 3160 model
        /// </summary>
        PipingEI3160,
        // names that callers use: an alias shares its member's value, the others have their own
        AverageMaxInClass = 3,
        Peak = WaveformMaxPk,
        Spectral = SpectrumOverall,
    }

    /// <summary>
    /// Types of Vibration (disp, vel, accel) that always applies to general spectrum
    /// </summary>
    public enum MeasurementType
    {
        /// <summary>
        /// Displacement spectrum type
        /// </summary>
        Displacement,

        /// <summary>
        /// Velocity spectrum type
        /// </summary>
        Velocity,

        /// <summary>
        /// RMS values, which the map scaling halves (AutoAssetAlarm, ObjectAlarm)
        /// </summary>
        RMS
    }

    /// <summary>
    /// Tri-axial directions that always applies to general spectrum
    /// </summary>
    public enum DirectionType
    {
        /// <summary>
        /// All directions - appropriate for X,Y,Z (velocity/disp), Direct (disp),BV (disp/velocity)
        /// </summary>
        All,

        /// <summary>
        /// X axis only
        /// </summary>
        X,

        /// <summary>
        /// Y axis only
        /// </summary>
        Y,
        // names that callers use: an alias shares its member's value, the others have their own
        Magnitude = 3,
    }

    /// <summary>
    /// All spatial filtering types that always applies to general spectrum
    /// For Graphical Segmentation: used for image pre-filtering before edge detection
    /// </summary>
    public enum SpatialFilteringType
    {
        /// <summary>
        /// No spatial filtering performed
        /// </summary>
        None,

        /// <summary>
        /// Averaging spatial filter using square kernel
        /// </summary>
        Average,

        /// <summary>
        /// Gaussian spatial filter (3x3 or 5x5 kernels for optimal performance)
        /// </summary>
        Gaussian,

        /// <summary>
        /// Median blur filter using 3x3 kernel (good for salt and pepper noise)
        /// </summary>
        Median,
        // names that callers use: an alias shares its member's value, the others have their own
        AlarmPeakProcedure = 4,
        GridAveraging = 5,
    }

    /// <summary>
    /// Types of composites of measurement values of asset to be used to derive alarm limits
    /// </summary>
    public enum CompositeType
    {
        /// <summary>
        /// Uses max of vibration data
        /// </summary>
        AbsoluteMax,

        /// <summary>
        /// Uses mean of measurement values plus a specified number of standard deviations
        /// </summary>
        StdDevAboveMean, // includes number of standard deviations as a parameter

        /// <summary>
        /// Uses median of measurement values plus a specified multiple of median
        /// </summary>
        Median, // includes fractional multiple        

        /// <summary>
        /// Uses a quantile range and multiple of the difference between max and min quantiles
        /// </summary>
        InterQuartileRange, // includes quantile range and multiple of the width between the quantiles       
        // names that callers use: an alias shares its member's value, the others have their own
        Maximum = AbsoluteMax,
        Root30Median = 4,
    }

    /// <summary>
    /// Types of object creation modes for automatic vs manual / interactive determination of objects (asset boundaries)
    /// </summary>
    public enum enObjectCreationType
    {
        /// <summary>
        /// User is guided to draw a box around the assets of interest - the box provided as input to segmentation algorithm
        /// </summary>
        InteractiveSegmentation,

        /// <summary>
        /// Machine learning model used to detect the assets - user not involved
        /// </summary>
        AutomaticSegmentation,
        // names that callers use: an alias shares its member's value, the others have their own
        AI = 2,
        Manual = 3,
    }

    /// <summary>
    /// Calculation to determine whether alarm threshold has been suggested based on baseline or asset type defaults table
    /// or whether user explicitly set the alarm threshold
    /// </summary>
    public enum enAlarmThresholdSuggestionState
    {
        /// <summary>
        /// No suggestion has been made for the alarm threshold yet but user is able to trigger a suggestion
        /// </summary>
        NeverSuggested,

        /// <summary>
        /// System suggested alarm threshold through an explicit user action
        /// </summary>
        AlgorithmSuggested,

        /// <summary>
        /// User manually set alarm threshold - system suggestion states are changed to manually set
        /// </summary>
        UserModified,
        // names that callers use: an alias shares its member's value, the others have their own
        Completed = 3,
        Modified = UserModified,
        Suggested = AlgorithmSuggested,
    }

    /// <summary>
    /// Structure containing details of an alarm
    /// </summary>
    public class AlarmMeasurement
    {
        /// <summary>
        /// Type of alarm (Alert, Fault, Normal)
        /// </summary>
        public AlarmType Alarm { get; }       
        
        /// <summary>
        /// Measurement units of alarm (e.g., displacement, velocity)
        /// </summary>
        public MeasurementType Measurement { get; }
        
        /// <summary>
        /// Direction (or technique) of measurement (z, x, y, direct, bv)
        /// </summary>
        public DirectionType Direction { get; }
        
        /// <summary>
        /// Type of calculation used to generate alarm value
        /// </summary>
        public enCalculationType Calculation { get; } = enCalculationType.WaveformMaxPk;

        /// <summary>
        /// Type of composite calculation used to derive final alarm values from base measured alarm values (e.g., each image's alarm values)
        /// </summary>
        public CompositeType Composite { get; }

        /// <summary>
        /// Measured parameter of a composite calculation type (e.g., number of std deviations above mean)
        /// </summary>
        public float CompositeParam { get; }  // e.g. number of std deviations above mean, fraction above median, etc.

        /// <summary>
        /// Specified type of spatial filtering to perform
        /// </summary>
        public SpatialFilteringType SpatialFilter { get; }

        /// <summary>
        /// Kernel size for spatial filtering operations (must be 3 or 5 for optimal performance)
        /// </summary>
        public int SpatialFilterKernel { get; } = 3;

        /// <summary>
        /// Alarm threshold for the measurement
        /// </summary>
        public float Threshold { get; }

        /// <summary>
        /// First FFT line for spectral work (as above this is 0 based index where first spectrum line index is 0 - note there is no zero freq line. 
        /// Value of -1 represents an unspecified/unused setting whereby lines will be auto-determined if there is a subsequent override (else whole spectrum)</summary>
        public int SpectraStartBin { get; } = -1;

        /// <summary>
        /// Last FFT line for spectral work (as above, -1 represents unspecified). If StartBin is specified then EndBin can still be unspecified - defaulting to max half line
        /// </summary>
        public int SpectraEndBin { get; } = -1;
        
        /// <summary>
        /// Creates an instance of an object describing alarm details
        /// </summary>
        /// <param name="alarm"><see cref="AlarmType"/> Type of alarm (Alert | Fault)</param>
        /// <param name="measurement"><see cref="MeasurementType"/> Type of measurement (displacement | velocity)</param>
        /// <param name="direction"><see cref="DirectionType"/> Direction of measurement (e.g., z-along shaft | x,y orthogonals</param>
        /// <param name="calculation"><see cref="enCalculationType"/> Type of calculation for generating alarm values</param>
        /// <param name="threshold">Actual alarm value</param>
        /// <param name="spatialFilter"><see cref="SpatialFilteringType"/> Type of spatial filtering to perform (defaults to None)</param>
        /// <param name="spatialFilterKernel">Kernel size for spatial filtering (must be 3 or 5, defaults to 3)</param>
        /// <param name="compositeType"><see cref="CompositeType"/> Method used to create composites of images (e.g., median across spatially derived images)</param>
        /// <param name="compositeParameter">(Optional :: Not Required for AbsoluteMax type) Parameter argument for calculating composite from images (e.g., for StdDevAboveMean this would be number of std devs for InterQuartileRange it might be a width fraction beyond each quantile)</param>
        /// <param name="spectraStartBin">First FFT spectral bin for work (if not for all line, up-to the specified EndLine)</param>
        /// <param name="spectraEndBin">Last FFT spectral bin for work (as above, defaults to max half FFT line, -1 indicates no override)</param>
        public AlarmMeasurement(AlarmType alarm, MeasurementType measurement, DirectionType direction, enCalculationType calculation, float threshold, 
            SpatialFilteringType spatialFilter = SpatialFilteringType.None, int spatialFilterKernel = 3, 
            CompositeType compositeType = CompositeType.AbsoluteMax, float compositeParameter = 0.0f, int spectraStartBin = -1, int spectraEndBin = -1)
        {
            // All properties are get-only and set only here, so an AlarmMeasurement cannot change
            // after it is built. No argument is checked, so callers must pass consistent values
            // themselves.
            Alarm = alarm;
            Measurement = measurement;
            Direction = direction;
            // This assignment always replaces the WaveformMaxPk initializer on the property,
            // because this is the only constructor. That default never reaches a caller, and
            // changing it alone changes nothing.
            Calculation = calculation;
            // Threshold is stored exactly as given: no range, sign or unit check is made here. Its
            // meaning depends on the Measurement and Calculation it is paired with.
            Threshold = threshold;
            // SpatialFilter and Composite defaults come from the optional parameters, not from
            // property initializers. To change what callers get by default, edit the parameter
            // list.
            SpatialFilter = spatialFilter;
            // The documented rule that the kernel must be 3 or 5 is not enforced here. Any int,
            // including zero or an even value, is stored as passed. The property's own initializer
            // of 3 is always overwritten, so only the parameter default matters.
            SpatialFilterKernel = spatialFilterKernel;
            // With the AbsoluteMax default the composite parameter is not needed. For the other
            // composite types, the stored CompositeParam carries their number of standard
            // deviations, fraction or width multiple.
            Composite = compositeType;
            // A default of 0.0f means StdDevAboveMean adds no deviations and Median adds no
            // multiple unless the caller sets this. Negative values are not rejected.
            CompositeParam = compositeParameter;
            // -1 is the "unspecified" marker for both bins, and it is stored unchanged. Code
            // reading these must treat -1 specially rather than use it as an index. Start and end
            // are not checked against each other or against the spectrum length.
            SpectraStartBin = spectraStartBin;
            // The end bin can stay -1 while the start bin is set. A start greater than the end is
            // accepted as well.
            SpectraEndBin = spectraEndBin;
        }
    }
}
