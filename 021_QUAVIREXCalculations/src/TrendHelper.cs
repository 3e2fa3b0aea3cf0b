/*
 * Prepares trend data for display: it scales trend values into the chosen amplitude mode and unit
 * system, and builds the matching axis label. Both methods pass rotational sources through
 * unchanged. They skip the mode step for SPL and band calculations, or when the amplitude unit has
 * no entry in unitModes.
 */
using System;

using QUAVIREX.Common;

namespace QUAVIREX.Calculations
{
    public static class TrendHelper
    {
        #region Modifications
        /// <summary>
        /// Rotational sources return the same array instance; every other path returns a new array.
        /// </summary>
        public static float[] ConvertTrendForDisplay(float[] arTrend, enAmplitudeUnits sourceAmpUnits, enCalculationType paramType, enUnitSystem unitSystem, enUnitMode[] unitModes)
        {
            // no modification is required for source rotational units
            if (sourceAmpUnits == enAmplitudeUnits.Un_Array_ROTA || sourceAmpUnits == enAmplitudeUnits.Un_Array_RPM)
            {
                return arTrend;
            }

            // do amplitude conversion
            float ampConv = 1.0f;
            if (paramType != enCalculationType.Un_Calc_SPL
             && paramType != enCalculationType.Un_Calc_Bands
             && (int)sourceAmpUnits < unitModes.Length)
            {
                // RMS scales by 0.7071, zero-peak by 1. Any other mode scales by 2.
                if (unitModes[(int)sourceAmpUnits] == enUnitMode.Un_UnitMode_RMS)
                {
                    ampConv = 0.7071f;
                }
                else if (unitModes[(int)sourceAmpUnits] == enUnitMode.Un_UnitMode_Zero_Peak)
                {
                    ampConv = 1.0f;
                }
                else
                {
                    ampConv = 2.0f;
                }
            }

            float unitConv = 1.0f;
            // Only the metric system applies a unit factor; any other unit system keeps 1.0. Under
            // metric, any amplitude unit other than displacement, velocity or acceleration throws.
            if (unitSystem == enUnitSystem.Un_UnitSystem_Metric)
            {
                switch (sourceAmpUnits)
                {
                    case enAmplitudeUnits.Un_Array_Displacement:
                        unitConv = 25.4f;
                        break;
                    case enAmplitudeUnits.Un_Array_Velocity:
                        unitConv = 25.4f;
                        break;
                    case enAmplitudeUnits.Un_Array_Acceleration:
                        unitConv = 1.0f;
                        break;
                    default:
                        throw new Exception("ConvertSpecForDisplay - invalid AmpDisplayUnit");
                }
            }
            // Example: metric velocity in RMS gives 25.4 * 0.7071 ≈ 17.96, so a trend value of 0.5
            // is shown as about 8.98.
            unitConv *= ampConv;

            float[] arConv = new float[arTrend.Length];
            for (int i = 0; i < arTrend.Length; ++i)
            {
                arConv[i] = arTrend[i] * unitConv;
            }
            return arConv;
        }
        #endregion // Modifications

        #region Information
        /// <summary>
        /// Only Un_Array_ROTA returns the caller's string. RPM falls through and can receive a mode
        /// prefix plus "RPM", with no unit-system suffix.
        /// </summary>
        public static string TrendAmpUnitString(bool bShort, enCalculationType paramType, enAmplitudeUnits sourceAmpUnits, string strUnits, enUnitMode[] unitModes, enUnitSystem unitSystem)
        {
            // no modification is required for source rotational units
            if (sourceAmpUnits == enAmplitudeUnits.Un_Array_ROTA)
            {
                return strUnits;
            }

            // Built in three parts: an optional mode prefix with a trailing space, the quantity
            // name (short or long form), then a bracketed unit for the English or metric system.
            string strUnit = string.Empty;
            if ((sourceAmpUnits != enAmplitudeUnits.Un_Array_ROTA) && (int)sourceAmpUnits < unitModes.Length)
            {
                if (paramType != enCalculationType.Un_Calc_SPL
                    && paramType != enCalculationType.Un_Calc_Bands)
                {
                    // we always want calculation mode units
                    strUnit += SharedPlotHelper.GetUnitModeDisplayString(unitModes[(int)sourceAmpUnits]) + " ";
                }
            }

            // now v/s/a
            if (sourceAmpUnits == enAmplitudeUnits.Un_Array_Displacement)
            {
                strUnit += bShort ? "Disp" : "Displacement";
            }
            else if (sourceAmpUnits == enAmplitudeUnits.Un_Array_Velocity)
            {
                strUnit += bShort ? "Vel" : "Velocity";
            }
            else if (sourceAmpUnits == enAmplitudeUnits.Un_Array_Acceleration)
            {
                strUnit += bShort ? "Accel" : "Acceleration";
            }
            else if (sourceAmpUnits == enAmplitudeUnits.Un_Array_RPM)
            {
                strUnit += "RPM";
            }

            // unit system
            if (unitSystem == enUnitSystem.Un_UnitSystem_English)
            {
                if (sourceAmpUnits == enAmplitudeUnits.Un_Array_Displacement)
                {
                    strUnit += " (mils)";
                }
                else if (sourceAmpUnits == enAmplitudeUnits.Un_Array_Velocity)
                {
                    strUnit += " (in/sec)";
                }
                else if (sourceAmpUnits == enAmplitudeUnits.Un_Array_Acceleration)
                {
                    strUnit += " (G's)";
                }
            }
            else if (unitSystem == enUnitSystem.Un_UnitSystem_Metric)
            {
                if (sourceAmpUnits == enAmplitudeUnits.Un_Array_Displacement)
                {
                    strUnit += " (microns)";
                }
                else if (sourceAmpUnits == enAmplitudeUnits.Un_Array_Velocity)
                {
                    strUnit += " (mm/sec)";
                }
                else if (sourceAmpUnits == enAmplitudeUnits.Un_Array_Acceleration)
                {
                    strUnit += " (G's)";
                }
            }
            // Example: short form, metric velocity gives the mode display string, a space, then
            // "Vel (mm/sec)". Unit systems other than English and metric get no bracketed suffix.
            return strUnit;
        }
        #endregion // Information
    }
}
