/*
 * Picks the display string for an amplitude unit from the resource strings. Acceleration and RPM
 * have one string each, velocity and displacement use the imperial string only for the imperial
 * system and the metric string otherwise, and any other unit returns the caller's unitString
 * unchanged.
 */
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    public class UnitStringHelper
    {
        public static string GetDisplayString(enAmplitudeUnits ampUnits, string unitString, enUnitSystem unitSystem)
        {
            if (ampUnits == enAmplitudeUnits.acc)
            {
                return Resources.UnitString_Acc;
            }
            else if (ampUnits == enAmplitudeUnits.vel)
            {
                if (unitSystem == enUnitSystem.imperial)
                {
                    return Resources.UnitString_Vel_Imperial;
                }
                else
                {
                    return Resources.UnitString_Vel_Metric;
                }
            }
            else if (ampUnits == enAmplitudeUnits.disp)
            {
                if (unitSystem == enUnitSystem.imperial)
                {
                    return Resources.UnitString_Disp_Imperial;
                }
                else
                {
                    return Resources.UnitString_Disp_Metric;
                }
            }
            else if (ampUnits == enAmplitudeUnits.rpm)
            {
                return Resources.UnitString_RPM;
            }

            // Any unit not matched above keeps the text the caller passed in, which may be null.
            return unitString;
        }
    }
}
