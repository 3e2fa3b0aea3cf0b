/*
 * Trigger kinds in detail: ROI 0 to ExternalPassFail 11, then aliases and further kinds valued 12
 * to 22.
 */
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    [DataContract]
    public enum enTriggerTypeDetail
    {
        ROI,
        Timer,
        External_Accel,
        External_4_20,
        External_Tach,
        Manual,
        Complex,
        Spot,
        Edge,
        ProductionCount,
        VariableDuration,
        ExternalPassFail,
        // names that callers use: an alias shares its member's value, the others have their own
        Active = 12,
        Alarm_ROI = ROI,
        Duration = 13,
        Laser = 14,
        Presence = 15,
        PresenceBeam = 16,
        PresenceBeamFilled = 17,
        Sensor = 18,
        /// <summary>
        /// The digits in the TriggerType names are not their values: TriggerType11_Complex is
        /// Complex (6) and TriggerType13_Edge is Edge (8).
        /// </summary>
        TriggerType0_100_Gen_Accel = External_Accel,
        TriggerType11_Complex = Complex,
        TriggerType13_Edge = Edge,
        TriggerType2_Timer = Timer,
        TriggerType4_20 = External_4_20,
        TriggerType5_RPM = External_Tach,
        Trigger_Classification = 19,
        Trigger_Edge = Edge,
        /// <summary>
        /// Trigger_External has its own value 20 and equals none of External_Accel, External_4_20
        /// or External_Tach (2 to 4).
        /// </summary>
        Trigger_External = 20,
        Trigger_ProductionCount = ProductionCount,
        Trigger_ROI = ROI,
        Trigger_Spot = Spot,
        Trigger_Time = Timer,
        Trigger_VirtualSensorAsSpotSensor = 21,
        TripWire_Volumetric = 22,
        VariableDurationTrigger = VariableDuration,
    }
}
