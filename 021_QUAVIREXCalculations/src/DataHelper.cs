/*
 * Maps a unit mode to its display label: PK gives "Pk", PK_PK gives "Pk-Pk", and every other value
 * falls back to "RMS".
 */
using QUAVIREX.Common;

namespace QUAVIREX.Calculations
{
    public static class DataHelper
    {
        public static string GetUnitModeDisplayString(enUnitMode unitMode)
        {
            if (unitMode == enUnitMode.PK)
            {
                return "Pk";
            }

            if (unitMode == enUnitMode.PK_PK)
            {
                return "Pk-Pk";
            }

            return "RMS";
        }
    }
}
