using System;
using System.Collections.Generic;
using QUAVIREX.Common;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// Everything a modal project keeps in its project file (.mdl): how it acquires (camera, DAQ,
    /// excitation, windows), its measurement locations with their optical data, the acquired
    /// samples' DAQ records, the derived measurements and mode shapes, and the calculation
    /// settings. A new project starts from SetDefaults; CopyModalTemplate reads one back to clone a
    /// project.
    /// </summary>
    [Serializable]
    public class ModalTemplate
    {
        /// <summary>
        /// Version of this layout of the template; a file written by a later one may hold what
        /// this program can't read (ModalProjectStruct.CheckTemplateVersion).
        /// </summary>
        public const string TemplateVersion = "1.0";

        public string Name { get; set; }
        public string Version { get; set; } = TemplateVersion;
        public int CalculationVersion { get; set; }

        public InputMode InputMode { get; set; }
        public AcquisitionType AcquisitionType { get; set; } = AcquisitionType.SINGLE;
        public AcquisitionProperties AcquisitionProperties { get; set; } = new AcquisitionProperties();
        public DataAcquisition DataAcquisitionConfiguration { get; set; } = new DataAcquisition();
        public DaqDevice DaqDevice { get; set; } = new DaqDevice();
        public DaqHW DaqHwType { get; set; }
        public WindowProperties WindowProperties { get; set; } = new WindowProperties();
        public ShakerProperties ShakerProperties { get; set; } = new ShakerProperties();
        public StabilityProperties StabilityProperties { get; set; } = new StabilityProperties();
        public PlotProperties PlotProperties { get; set; } = new PlotProperties();

        /// <summary>
        /// Camera distance and lens that new measurement locations start with.
        /// </summary>
        public double DefaultDistance { get; set; }
        public DistanceUnit DistanceUnit { get; set; }
        public double FocalLength { get; set; }

        /// <summary>
        /// Frame rate the DAQ's clocks reached, and its ADC samples per frame.
        /// </summary>
        public double ActualFramerate { get; set; }
        public double UpsampleFactor { get; set; } = 1;

        public List<MeasurementLocationStruct> MeasurementLocations { get; set; } = new List<MeasurementLocationStruct>();

        /// <summary>
        /// The acquired samples, in acquisition order.
        /// </summary>
        public List<ModalRecord> ModalDataContainer { get; set; } = new List<ModalRecord>();
        public bool AcquisitionComplete { get; set; }

        /// <summary>
        /// Earliest trigger frame of the samples; aligned data starts every sample at its own
        /// trigger frame less this.
        /// </summary>
        public int MinTriggerFrame { get; set; }
        public bool HaveAlignedData { get; set; }

        public List<DerivedMeasurement> DerivedMeasurements { get; set; } = new List<DerivedMeasurement>();
        public List<ModeShape> ModeShapes { get; set; } = new List<ModeShape>();
        public List<ModeShape> AlignedModeShapes { get; set; } = new List<ModeShape>();

        /// <summary>
        /// The measurement an operational project divides its responses by.
        /// </summary>
        public MeasurementStruct OperationalDenominator { get; set; }

        /// <summary>
        /// Coherence map preferences (XML) of this project.
        /// </summary>
        public string CoherenceMapSettings { get; set; }

        public bool PolarCalcs { get; set; }
        public bool FilterFRF { get; set; }
        public bool JointFit { get; set; }
        public bool ApplyWindowToWfrmPlots { get; set; }

        /// <summary>
        /// A new project of the given kind: a half-second sample (10 % before the trigger, a
        /// 20 N / 5 lbf hammer trigger), 5 averages, Fmax at the line frequency (a frame rate of
        /// twice it), for impacts a 20 % force window (past the trigger at 10 %) and an
        /// exponential window to 10 %, and the force input (and the shaker signal) on DAQ channel
        /// 0 for the kinds that measure a force, the reference accelerometer on channel 1.
        /// </summary>
        public void SetDefaults(InputMode inputMode, enUnitSystem unitSystem, int lineFreq)
        {
            InputMode = inputMode;
            CalculationVersion = ModalProjectStruct.CurrentCalculationVersion;
            AcquisitionType = AcquisitionType.SINGLE;

            AcquisitionProperties = new AcquisitionProperties();
            AcquisitionProperties.CameraType = CameraType.Unset;
            AcquisitionProperties.FrameOrientation = FrameOrientation.Identity;
            AcquisitionProperties.GainPercent = 0;
            AcquisitionProperties.BrightnessPercent = 50;
            AcquisitionProperties.Fmax_Value = lineFreq;

            bool measuresForce = inputMode != InputMode.Operational;
            DataAcquisitionConfiguration = new DataAcquisition();
            DataAcquisitionConfiguration.SampleDuration = 0.5;
            DataAcquisitionConfiguration.PreTriggerPercent = 10;
            DataAcquisitionConfiguration.TriggerLevel = unitSystem == enUnitSystem.US ? 5.0 : 20.0;
            DataAcquisitionConfiguration.NumberOfAverages = 5;
            DataAcquisitionConfiguration.StimulusChannelNumber = measuresForce ? 0 : -1;
            DataAcquisitionConfiguration.ReferenceChannelNumber = 1;

            // Channel 0 takes the force, channel 1 the reference accelerometer once it is enabled
            // (a MOTION_REFERENCE location), of the four; the channels are indexed by their numbers.
            DaqDevice = new DaqDevice();
            MeasurementLocations = new List<MeasurementLocationStruct>();
            DaqChannel force = new DaqChannel(Guid.NewGuid().ToString(), "Force", 0, ChannelType.AVAILABLE);
            force.SetDefaults(measuresForce ? ChannelType.INPUT : ChannelType.AVAILABLE, unitSystem, inputMode);
            DaqDevice.Channels.Add(force);
            DaqChannel reference = new DaqChannel(Guid.NewGuid().ToString(), "Reference", 1, ChannelType.AVAILABLE);
            reference.SetDefaults(ChannelType.AVAILABLE, unitSystem, inputMode);
            DaqDevice.Channels.Add(reference);
            // The boards' other two inputs stay free; DaqHardware takes them as the DT9837A's
            // auxiliary channels.
            for (int number = 2; number < 4; number++)
            {
                DaqChannel spare = new DaqChannel(Guid.NewGuid().ToString(), "Aux " + (number - 1), number, ChannelType.AVAILABLE);
                spare.SetDefaults(ChannelType.AVAILABLE, unitSystem, inputMode);
                DaqDevice.Channels.Add(spare);
            }
            DaqDevice.NumberOfChannels = DaqDevice.Channels.Count;
            if (measuresForce)
            {
                MeasurementLocations.Add(new MeasurementLocationStruct(Guid.NewGuid().ToString(),
                    inputMode == InputMode.Impact ? "Hammer" : "Force", ItemType.Input, AcquisitionType));
            }

            WindowProperties = new WindowProperties();
            WindowProperties.InputWindowType = inputMode == InputMode.Impact ? InputWindowType.USER_DEFINED : InputWindowType.POWER_CONSTRAINT;
            WindowProperties.InputWindowParameter = 20;
            WindowProperties.OutputWindowType = inputMode == InputMode.Impact ? OutputWindowType.EXPONENTIAL : OutputWindowType.INPUT_TYPE_DERIVED;
            WindowProperties.OutputWindowParameter = 10;

            ShakerProperties = new ShakerProperties();
            if (inputMode == InputMode.Shaker)
                ShakerProperties.ExcitationResource = enExcitationResource.CHIRP;

            StabilityProperties = new StabilityProperties();
            StabilityProperties.SetDefaults(2.0 * lineFreq);
            PlotProperties = new PlotProperties();

            DefaultDistance = unitSystem == enUnitSystem.US ? 10 : 3;
            DistanceUnit = unitSystem == enUnitSystem.US ? DistanceUnit.English : DistanceUnit.Metric;
            FocalLength = 50;
        }
    }
}
