/*
 * Groups six independent public enAmplitudeUnits fields. As a struct it is copied on assignment,
 * and default(structAmpUnits) sets every field to the enum's zero value.
 */
namespace QUAVIREX.Shared.Controls
{
    public struct structAmpUnits
    {
        public QUAVIREX.Common.enAmplitudeUnits dispWfrmAmpUnits;
        public QUAVIREX.Common.enAmplitudeUnits accelWfrmAmpUnits;
        public QUAVIREX.Common.enAmplitudeUnits dispSpecAmpUnits;
        public QUAVIREX.Common.enAmplitudeUnits accelSpecAmpUnits;
        public QUAVIREX.Common.enAmplitudeUnits transAmpUnits;
        public QUAVIREX.Common.enAmplitudeUnits pathAmpUnits;
    }
}
