// Stand-in for the setting enums of NationalInstruments.DAQmx that the NI923X code passes: the
// simulated tasks store them, and the units enums choose how a channel's volts are scaled.
namespace NationalInstruments.DAQmx
{
    public enum AITerminalConfiguration { Differential, Rse, Nrse, Pseudodifferential }
    public enum AIExcitationSource { Internal, External, None }
    public enum AIForceUnits { Newtons, Pounds, KilogramForce }
    public enum AIForceIepeSensorSensitivityUnits { MillivoltsPerNewton, MillivoltsPerPound }
    public enum AIAccelerometerSensitivityUnits { MillivoltsPerG, VoltsPerG }
    public enum AIAccelerationUnits { G, MetersPerSecondSquared, InchesPerSecondSquared }
    public enum AIVoltageUnits { Volts }
    public enum AOVoltageUnits { Volts }
    public enum SampleClockActiveEdge { Rising, Falling }
    public enum SampleQuantityMode { FiniteSamples, ContinuousSamples, HardwareTimedSinglePoint }
    public enum TaskAction { Start, Stop, Verify, Commit, Reserve, Unreserve, Abort }
    public enum WriteRegenerationMode { AllowRegeneration, DoNotAllowRegeneration }
    public enum COPulseIdleState { Low, High }
    public enum CICountEdgesActiveEdge { Rising, Falling }
    public enum CICountEdgesCountDirection { Up, Down, ExternallyControlled }
}
