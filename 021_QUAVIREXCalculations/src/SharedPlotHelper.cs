/*
 * Maps a unit mode to its short plot label: Pk for peak, Pk-Pk for peak-to-peak, and RMS for any
 * other value.
 */
using QUAVIREX.Common;

namespace QUAVIREX.Calculations
{
    public class SharedPlotHelper
    {
        public static string GetUnitModeDisplayString(enUnitMode unitMode)
        {
            if (unitMode == enUnitMode.Peak)
            {
                return "Pk";
            }
            if (unitMode == enUnitMode.PeakToPeak)
            {
                return "Pk-Pk";
            }
            return "RMS";
        }
    }
}
