// Stand-in for the setting enums of OpenLayers.Base that the DT9837A code sets: they are stored by the
// simulated subsystems as given. CouplingType.Dc is the spelling 004 ModalPropertiesExt uses for DC.
namespace OpenLayers.Base
{
    public enum SubsystemType { AnalogInput, AnalogOutput }

    public enum ExcitationCurrentSource { Disabled, Internal, External }

    public enum CouplingType { DC, AC, Dc = DC }

    public enum SynchronizationModes { None, Master, Slave }

    public enum DataFlow { Continuous, SingleValue, ContinuousPreTrigger, ContinuousPrePostTrigger }

    public enum TriggerType { Software, TTLPos, TTLNeg, ThresholdPos, ThresholdNeg }

    public enum ReferenceTriggerType { None, Software, TTLPos, TTLNeg, ThresholdPos, ThresholdNeg }
}
