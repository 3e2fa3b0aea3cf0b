/*
 * Converts frequencies between hertz and cycles per minute for display and back, and returns the
 * matching unit label from resources; any unit other than CPM passes through unchanged.
 */
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public class FreqUtility
    {
        public  static double ConvertToDisplayFreqUnits(double freq, enFreqUnits units, out string dispUnits)
        {
            dispUnits = GetFreqDisplayString(units);
            return ConvertToDisplayFreqUnits(freq, units);
        }

        public static double ConvertToDisplayFreqUnits(double freq, enFreqUnits units)
        {
            // CPM is sixty times hertz: 2.5 Hz displays as 150, and ConvertFromDisplayFreqUnits
            // maps 150 back to 2.5.
            if (units == enFreqUnits.CPM)
                return freq*60;
            return freq;
        }
        public static float ConvertFromDisplayFreqUnits(float freq, enFreqUnits units)
        {
            if (units == enFreqUnits.CPM)
                return freq/60;
            return freq;
        }
        public static string GetFreqDisplayString(enFreqUnits units)
        {
            if (units == enFreqUnits.CPM)
                return Properties.Resources.ID_CPM;
            return Properties.Resources.ID_Hz;
        }
    }
}
