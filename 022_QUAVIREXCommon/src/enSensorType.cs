/*
 * Serializable sensor kinds: ROI 0 through ProductionCount 8, then further kinds, some aliasing
 * earlier members and the rest valued 9 to 23.
 */
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
    [DataContract]
    public enum enSensorType
    {
        [EnumMember]
        ROI,
        [EnumMember]
        Timer,
        [EnumMember]
        Digiducer,
        [EnumMember]
        mA420,
        [EnumMember]
        Tachometer,
        [EnumMember]
        SignalConditioner,
        [EnumMember]
        Spot,
        [EnumMember]
        Edge,
        [EnumMember]
        ProductionCount,
        // names that callers use: an alias shares its member's value, the others have their own
        [EnumMember]
        Accelerometer = 9,
        [EnumMember]
        BorescopeAccelerometer = 10,
        [EnumMember]
        Classification = 11,
        [EnumMember]
        ClipOn = 12,
        [EnumMember]
        Current4To20mA = mA420,
        [EnumMember]
        External = 13,
        [EnumMember]
        HotSpot = Spot,
        /// <summary>
        /// 14 and 16 are skipped, so ProcessTemperature is 15 and ShockPulse 17.
        /// </summary>
        [EnumMember]
        ProcessTemperature = 15,
        [EnumMember]
        Produce = ProductionCount,
        [EnumMember]
        ShockPulse = 17,
        [EnumMember]
        Speed_Tach = Tachometer,
        [EnumMember]
        TachSensor = Tachometer,
        [EnumMember]
        Thermocouple = 18,
        [EnumMember]
        TimerSensor = Timer,
        [EnumMember]
        Undefined = 19,
        /// <summary>
        /// Virtual refers forward to VirtualSensor and so equals 22, while Virtual in
        /// ReferenceSensorType is 0; casting between the two enums does not carry the meaning
        /// across, nor does it for Spot, which is 6 here and 3 there.
        /// </summary>
        [EnumMember]
        Virtual = VirtualSensor,
        [EnumMember]
        Virtual2 = 20,
        [EnumMember]
        Virtual3 = 21,
        [EnumMember]
        VirtualSensor = 22,
        [EnumMember]
        Wireless_Runtime_Performance_Analyzer = 23,
    }
}
